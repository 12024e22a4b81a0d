/*
 * Classifies paths by extension lists and builds file-dialog filters from those same lists.
 * IsFileKindOf is the shared test behind the kind checks and GetFileTypeIndex. GetSearchPattern
 * turns an extension list into the wildcard text used by ImageSearchPattern and by the dialog
 * filter. One open and one save dialog are created on first use and reused, and their title and
 * filter are reset on each request.
 */
using System;
using System.IO;
using System.Windows.Forms;

public class Local: Strings {
    public static string[] Video, Media, Ikons, Plays, Stuff;
    public static string[] Prefr = Common.GetArray(".cfg"), DBase = Common.GetArray(".mvd");

    public static bool IsVideoFile(string filePath) {
        return IsFileKindOf(filePath, Video) || Common.IsVideoFile(filePath);
    }

    public static bool IsImageFile(string filePath) {
        return IsFileKindOf(filePath, Ikons) || Common.IsImageFile(filePath);
    }

    /// <summary>
    /// Path.GetExtension keeps the leading dot and is lowered here, so lists must hold lowercase
    /// entries in the same form; a path without an extension never matches.
    /// </summary>
    public static bool IsFileKindOf(string filePath, string[] extensions) {
        return !Common.IsEmpty(filePath) && Path.HasExtension(filePath)
          && Common.HasIn(extensions, Path.GetExtension(filePath).ToLower());
    }

    public static string DroppedImagePath(DragEventArgs ea) {
        string[] filePaths = Common.DroppedPaths(ea);
        if (filePaths != null && filePaths.Length == 1) {
            string filePath = filePaths[0];
            if (IsImageFile(filePath))
                return filePath;
        }
        return null;
    }

    /// <summary>
    /// Checks run in a fixed order and the first match wins, so a path whose extension is in
    /// several lists gets the earliest code; a directory only gets 5 when no extension test
    /// matched, and -1 means nothing matched.
    /// </summary>
    public static int GetFileTypeIndex(string filePath) {
        if (IsFileKindOf(filePath, DBase))
            return 0;
        if (IsFileKindOf(filePath, Prefr))
            return 1;
        if (IsFileKindOf(filePath, Plays))
            return -2;
        if (IsFileKindOf(filePath, Media))
            return 3;
        if (IsVideoFile(filePath))
            return 2;
        if (IsImageFile(filePath))
            return 4;
        if (Directory.Exists(filePath))
            return 5;
        return -1;
    }

    public static string ImageSearchPattern {
        get { return GetSearchPattern(Ikons); }
    }

    /// <summary>
    /// For example, {".jpg", "png"} gives "*.jpg;*.png", since a dot is added only when missing; an
    /// empty list leaves the result null.
    /// </summary>
    public static string GetSearchPattern(string[] extensions) {
        string pattern = null;
        foreach (string ext in extensions) {
            if (pattern != null)
                pattern += ";";
            pattern += "*";
            if (!Common.StartsWith(ext, '.'))
                pattern += ".";
            pattern += ext;
        }
        return pattern;
    }

    static OpenFileDialog openFileDialog;
    static SaveFileDialog saveFileDialog;
    public static FileDialog GetFileDialog(bool open) {
        FileDialog dialog;
        if (open) {
            if (openFileDialog == null)
                openFileDialog = new OpenFileDialog();
            dialog = openFileDialog;
        } else {
            if (saveFileDialog == null)
                saveFileDialog = new SaveFileDialog();
            dialog = saveFileDialog;
        }
        dialog.Title = GetCaption(open? "OpenFile": "SaveFile");
        // Each call appends to the text returned by the call inside it, so the innermost Video
        // entry comes first and the all-files entry last; groups whose lists are empty are left
        // out.
        dialog.Filter = AddToFilter("Files", Common.GetArray(".*"),
          AddToFilter("Stuff", Stuff, 
          AddToFilter("Lists", Common.GetArray(".mvl"),
          AddToFilter("Progr", Common.GetArray(".exe"),
          AddToFilter("Prefr", Prefr, 
          AddToFilter("DBase", DBase,
          AddToFilter("Image", Ikons,
          AddToFilter("Media", Media,
          AddToFilter("Video", Video, null)))))))));
        dialog.RestoreDirectory = true;
        return dialog;
    }

    private static string AddToFilter(string name, string[] types, string filterText) {
        if (!Common.IsEmpty(types)) {
            if (filterText != null)
                filterText += "|";
            filterText += GetText(name) + "|" + GetSearchPattern(types);
        }
        return filterText;
    }
}
