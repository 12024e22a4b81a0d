/*
 * Catalogs the HTML templates under the Templates folder and hands out the template objects that
 * render data items. The static constructor scans the folders once. It records each template file
 * under a dotted menu name, and each folder's Templates.mvt base file under that folder's dotted
 * name. SetItemName makes one file the active template for an item name and pairs it with the base
 * file of the nearest folder that has one; GetShownItem renders with the active template.
 * BaseTemplate and ItemTemplate objects are cached by folder name and by file path, so switching
 * back to a template reuses its object.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

internal static class Templates
{
    /// <summary>
    /// Counts the folders that added at least one template; when the count is exactly one,
    /// defaultName is set.
    /// </summary>
    private static int folderCount = 0;
    internal static string baseFolder, defaultName;

    /// <summary>
    /// Menu name to template file path, filled by the scan; the static field initializers run
    /// before the static constructor, so these collections exist when the scan starts.
    /// </summary>
    private static NameValueCollection namePaths = new NameValueCollection();
    /// <summary>
    /// Dotted folder name, or Templates for the root, to that folder's Templates.mvt path.
    /// </summary>
    private static NameValueCollection basePaths = new NameValueCollection();
    /// <summary>
    /// Item name to the base file path of its active template.
    /// </summary>
    private static NameValueCollection itemBases = new NameValueCollection();
    /// <summary>
    /// Item name to the file path of its active template.
    /// </summary>
    private static NameValueCollection itemPaths = new NameValueCollection();

    /// <summary>
    /// Active base and item templates per item name; GetShownItem and RefreshLanguage work on
    /// these.
    /// </summary>
    private static ListDictionary baseTemplates = new ListDictionary();
    private static ListDictionary itemTemplates = new ListDictionary();

    /// <summary>
    /// Caches keyed by folder name and by file path; they keep their objects when the active
    /// template changes.
    /// </summary>
    private static ListDictionary BaseTemplates = new ListDictionary();
    private static ListDictionary ItemTemplates = new ListDictionary();

    public static string GetShownPath(string groupName, int view)
    {
        return GetShownPath(groupName, view, 'z');
    }

    public static string GetShownItem(DataItem dataItem)
    {
        return GetShownItem(dataItem.GroupName, dataItem);
    }

    public static string GetShownItem(string groupName, DataItem dataItem)
    {
        ItemTemplate item = GetItemTemplate(groupName);
        // An item with no active template renders as null.
        return item == null ? null : item.PrepareForItem(dataItem);
    }

    public static string GetShownPath(string groupName, int view, char prefix)
    {
        string path = GetItemPath(groupName);
        // Output file sits beside the template: prefix, database name, underscore, one-based view
        // number. Example: view 0, prefix 'z' gives "z<db>_1.html". A group without a template
        // has none.
        return path == null ? null : Common.InSameFolder(path, prefix + Config.Current.DatabaseName + "_" + (view + 1) + ".html");
    }

    public static void RefreshTemplate(string itemName)
    {
        ItemTemplate item = GetItemTemplate(itemName);
        if (item != null)
        {
            item.PrepareAll();
        }
    }

    public static void RefreshLanguage()
    {
        // Only the active templates rebuild their labels.
        foreach (ItemTemplate item in itemTemplates.Values)
        {
            item.PrepareShownNames();
        }
    }

    public static bool IsActiveName(string fullName)
    {
        string folder = GetNamePath(fullName);
        // A name is active when its file is the one already set for its last name part.
        return folder == null ? false : folder == GetItemPath(BaseStrings.LastName(fullName));
    }

    public static void SetItemNames(string baseName)
    {
        foreach (string fullName in MenuNames)
        {
            if (BaseStrings.PrevName(fullName) == baseName)
            {
                SetItemName(fullName);
            }
        }
    }

    public static string SetItemName(string fullName)
    {
        string folder = GetNamePath(fullName);
        string name = BaseStrings.LastName(fullName);
        // Unknown names, and names whose file is already active, change nothing and return null.
        if (folder == null || IsActiveName(fullName))
        {
            return null;
        }
        NameValueCollection pathBases = basePaths;
        // The base file is taken from the name's parent, then from its grandparent, then from the
        // root Templates folder; fullName is reassigned to its parent here, so the second lookup
        // goes one level higher.
        string baseName = pathBases[fullName = BaseStrings.PrevName(fullName)];
        if (baseName == null)
        {
            baseName = pathBases[BaseStrings.PrevName(fullName)];
        }
        if (baseName == null)
        {
            baseName = pathBases["Templates"];
        }
        if (baseName != itemBases[name])
        {
            baseTemplates[name] = GetBaseTemplate(itemBases[name] = baseName); // base file must refresh before item
        }
        // Records the new path and takes the item template from the cache keyed by file path, or
        // creates it there.
        itemTemplates[name] = GetItemTemplate(name, itemPaths[name] = folder, (BaseTemplate)baseTemplates[name]);
        return name;
    }

    public static string GetItemPath(string name)
    {
        return itemPaths[name];
    }

    public static string GetNamePath(string name)
    {
        return namePaths[name];
    }

    public static string[] MenuNames
    {
        // Menu names in the order the scan added them.
        get { return namePaths.AllKeys; }
    }

    // set name / paths without base template
    static Templates()
    {
        // get first path
        SetFromFolder(baseFolder = Paths.GetFolderFor("Templates", false));
        // add all others
        foreach (string path in Directory.GetDirectories(baseFolder))
        {
            // When the root has a base file, its recursive scan has already covered these folders;
            // names already registered are skipped, so nothing is added twice.
            SetFromFolder(path);
        }
        if (folderCount == 1)
        {
            // namePaths[0] is the first file registered, and defaultName becomes the name of the
            // folder that holds it.
            defaultName = Path.GetFileName(Path.GetDirectoryName(namePaths[0]));
        }
    }

    // set name / path of base template and call for html files in folder
    private static void SetFromFolder(string folder)
    {
        string basePath = Path.Combine(folder, "Templates.mvt");
        if (File.Exists(basePath))
        {
            // Only folders that hold a Templates.mvt file are scanned.
            basePaths.Add(GetPathName(folder), basePath);
            AddFromFolder(folder);
        }
    }

    private static bool IsValidPath(string path)
    {
        char c = Common.From(Path.GetFileName(path));
        // A name must begin with a digit or an upper-case letter, as taken by Common.From, to be
        // scanned.
        return char.IsDigit(c) || char.IsUpper(c);
    }

    // set data for one folder
    private static void AddFromFolder(string folder)
    {
        if (!IsValidPath(folder))
        {
            return;
        }
        // Subfolders are handled first, depth first, before this folder's own files.
        foreach (string path in Directory.GetDirectories(folder))
        {
            AddFromFolder(path);
        }
        int skip = baseFolder.Length;
        // The root folder's own files are never registered.
        if (folder.Length == skip)
        {
            return;
        }
        int count = 0;
        string[] files = Paths.GetFilePaths(folder, "*.html|*.htm");
        foreach (string path in files)
        {
            // Paths are made relative to the root: Films/List.html gives folder Films and file
            // List.
            string fullPath = path.Substring(skip + 1);
            string folderPath = Path.GetDirectoryName(fullPath);
            string fileName = Path.GetFileNameWithoutExtension(fullPath);
            if (!IsValidPath(path) || Common.SameNames(fileName, "Zero") || Common.HasInString(fileName, "Shown"))
            {
                continue;
            }
            // A folder holding one Template file (the shown pages beside it not counted) is named
            // after the folder; other files after folder and file, with dots for separators.
            fullPath = Array.FindAll(files, IsValidPath).Length == 1 && Common.SameNames(fileName, "Template") ? folderPath : Path.Combine(folderPath, fileName);
            // Separators become dots, so Films/List.html is named Films.List; the first file
            // registered under a name keeps it.
            string name = fullPath.Replace(Path.DirectorySeparatorChar, '.');
            if (GetNamePath(name) == null)
            {
                namePaths.Add(name, path);
                count++;
            }
        }
        if (count > 0)
        {
            folderCount++;
        }
    }

    // get name of folder shown to user
    private static string GetPathName(string path)
    {
        // The root is named Templates, and a subfolder Sub/Deep is named Sub.Deep.
        return path.Length <= baseFolder.Length ? "Templates" : path.Substring(baseFolder.Length + 1).Replace(Path.DirectorySeparatorChar, '.');
    }

    // get template object
    private static ItemTemplate GetItemTemplate(string itemName)
    {
        return (ItemTemplate)Common.GetItem(itemTemplates, itemName);
    }

    // get base template for html files
    private static BaseTemplate GetBaseTemplate(string basePath)
    {
        ListDictionary baseTemplates = BaseTemplates;
        // One base template is shared by every item whose base file lives in the same folder.
        string folder = GetPathName(Path.GetDirectoryName(basePath));
        BaseTemplate template = (BaseTemplate)baseTemplates[folder];
        if (template == null)
        {
            baseTemplates[folder] = template = new BaseTemplate(basePaths[folder]);
        }
        return template;
    }

    // get template stored for html files
    private static ItemTemplate GetItemTemplate(string itemName, string filePath, BaseTemplate baseTemplate)
    {
        ListDictionary itemTemplates = ItemTemplates;
        // The cache is keyed by file path, so a file keeps the template object built for its first
        // request, with that request's item name and base template.
        ItemTemplate template = (ItemTemplate)itemTemplates[filePath];
        if (template == null)
        {
            itemTemplates[filePath] = template = new ItemTemplate(itemName, filePath, baseTemplate);
        }
        return template;
    }
}
