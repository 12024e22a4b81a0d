using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

/// <summary>Paths for the app,
/// both application and user ones.</summary>
public static class Paths {
  /// <summary>Gets the compressed long path name.</summary>
  [DllImport("Kernel32.dll", EntryPoint = "GetLongPathName")]
  private static extern int GetLongPathName(String path, StringBuilder name, int count);

  /// <summary>Root application path.</summary>
  public static String ApplicationPath;
  /// <summary>Common app folder path.</summary>
  public static String CommonAppFolder;
  /// <summary>The path to the "Inner Files" folder.</summary>
  public static String InnerFileFolder;
  /// <summary>The path to the Preferences file.</summary>
  public static String PreferencesPath;
  /// <summary>The path to the user data folder.</summary>
  public static String UserPrivatePath;
  /// <summary>Special environment folders.</summary>
  private static NameValueCollection folders;

  /// <summary>Initializes static members of the Paths class.</summary>
  static Paths() {
    folders = new NameValueCollection();
    int i;
    String path;
    NameValueCollection hash      = folders;
    Type    type      = typeof(Environment.SpecialFolder);
    ApplicationPath                = Path.GetDirectoryName(
      GetLongPathName(Application.ExecutablePath));
    String[] names    = Enum.GetNames(type);
    Environment.SpecialFolder[] 
             values    = (Environment.SpecialFolder[])Enum.GetValues(type);
    for (i = 0; i < names.Length; i++) {
      path            = Environment.GetFolderPath(values[i]);
      // Folders with no path on this machine are left out, so lookups for them return null.
      if (!Common.IsEmpty(path)) hash.Add(names[i], path);
      }
    if (AppConfig.InRemovable) {
      // Portable mode drops the videos folder, which points off the drive.
      hash["MyVideos"] = null;
      path = ApplicationPath;
      switch (AppConfig.SaveInFolder) {
        case DataIn.Parent:  path = Path.GetDirectoryName(path); break;
        // Portable data goes under "AppData" at the root of the app's own drive.
        case DataIn.AppData: path = Path.Combine(Path.GetPathRoot(path), "AppData");
          break;
        }
      }
    else {
      path = Common.IfEmpty(GetSpecialPath("MyDocuments"),
        GetSpecialPath("Personal"));
      if (hash["MyVideos"] == null) {
        hash["MyVideos"] = Common.InSameFolder(path, 
          "Videos"); }
      }
    UserPrivatePath        = path;
    hash.Add("Movied", 
      CommonAppFolder      = GetPrivatePath("Movied"));
    hash.Add("Movies", 
      GetPrivatePath("Movies"));
    // The preferences file name includes the fonts suffix, giving each font variant its own
    // preferences.
    PreferencesPath        = GetCommonPath("Movied" +
      Program.FontsSuffix + ".cfg");
    // Needs CommonAppFolder, which is set just above.
    InnerFileFolder = TestForFolder(GetCommonPath("Inner Files"));
    }

  /// <summary>Gets a special value for the environment folder.</summary>
  /// <param name="folderName">The environment folder's name.</param>
  /// <returns>Special path for the environment folder.</returns>
  public static String GetSpecialPath(String folderName) {
    return folders[folderName];
    }

  /// <summary>Gets actual value as a special path.</summary>
  /// <param name="name">A special name.</param>
  /// <returns>Actual value of the path if it exists.</returns>
  public static String GetAsSpecialPath(String name) {
    if (Common.StartsWith(name, '|') && Common.CountOf(name, '|') == 2) {
      // The search starts at index 2, so "|Name|rest" gives "Name" between the bars; an empty name
      // is skipped.
      int last = name.IndexOf('|', 2);
      if (last > 0) {
        String folderPath = GetSpecialPath(name.Substring(1, last-1));
        if (folderPath != null) folderPath += name.Substring(last+1);
        // Falls back to the given text when the folder is unknown or the result is not a valid
        // rooted path.
        if (IsValidPath(folderPath, true)) return folderPath;
        }
      }
    return name;
    }

  /// <summary>Gets a special name for the folder.</summary>
  /// <param name="folder">The folder.</param>
  /// <returns>The special name.</returns>
  public static String GetAsSpecialName(String folder) {
    int length = 0;
    String folderKey = null;
    int pathLength = Common.Length(folder);
    if (pathLength != 0) {
      String value;
      int len;
      foreach (String key in folders.AllKeys) {
        len = Common.Length(value = folders[key]);
        // Keeps the longest matching folder, so a nested special folder wins over its parent.
        if (length < len && pathLength >= len &&
          Common.HasAsPrefix(folder, value)) {
          length = len;
          folderKey = key;
          }
        }
      }
    // Turns the folder part into "|Key|", the form GetAsSpecialPath reads back.
    return folderKey == null ? folder :
     Common.Enclose(folderKey, '|') + folder.Substring(length);
    }

  /// <summary>Sees if the name is valid.</summary>
  /// <param name="name">The specified name.</param>
  /// <returns>If it is.</returns>
  public static bool IsValidName(String name) {
    return !Common.IsEmpty(name) && name.IndexOfAny(
      Path.GetInvalidFileNameChars()) < 0;
    }

  /// <summary>Sees if the path is valid.</summary>
  /// <param name="path">The specified path.</param>
  /// <param name="root">Is should be fully rooted.</param>
  /// <returns>If it is.</returns>
  public static bool IsValidPath(String path, bool root = true) {
    int length = Common.Length(path);
    // A rooted path needs more than two chars, so "C:" alone is rejected; 260 is the classic path
    // limit.
    return length > (root ? 2 : 0) &&
       length <= 260 &&
       path.IndexOfAny(Path.GetInvalidPathChars()) < 0 && (!root ||
      Path.IsPathRooted(path));
    }

  /// <summary>Converts a name to a valid one.</summary>
  /// <param name="name">The specified name.</param>
  /// <returns>The valid name.</returns>
  public static String GetValidName(String name) {
    char[] invalids = Path.GetInvalidFileNameChars();
    int i = name.IndexOfAny(invalids);
    if (i < 0) return name;
    StringBuilder sb = new StringBuilder(name);
    do {
      // Each invalid char becomes a dot, so "a:b" becomes "a.b".
      sb[i++] = '.';
      i = name.IndexOfAny(invalids, i);
      } while (i >= 0 && i < name.Length);
    return sb.ToString();
    }

  /// <summary>Gets the last path name.</summary>
  /// <param name="path">The full path.</param>
  /// <returns>The last path name.</returns>
  public static String GetLastName(String path) {
    return Common.IsEmpty(path) ? null : Path.GetFileName(
      Common.EndsWith(path, '\\') || Common.EndsWith(path, '/') ?
      Common.PrevString(path) : path);
    }

  /// <summary>Renames a file name (without extension).</summary>
  /// <param name="oldPath">The old path of the file.</param>
  /// <param name="newName">The new name of the file.</param>
  /// <returns>The new path.</returns>
  public static String RenameFile(String oldPath, String newName) {
    return Common.IsEmpty(newName) ? oldPath :
      InSameFolder(oldPath, newName);
    }

  /// <summary>Renames a file name in the same folder.</summary>
  /// <param name="oldPath">The old path of the file.</param>
  /// <param name="newName">The new name of the file.</param>
  /// <returns>The new path.</returns>
  public static String InSameFolder(String oldPath, String newName) {
    return Common.InSameFolder(oldPath, GetValidName(newName) +
      Path.GetExtension(oldPath));
    }

  /// <summary>Renames a file name (with extension).</summary>
  /// <param name="oldPath">The old path of the file.</param>
  /// <param name="newName">The new name of the file.</param>
  /// <param name="rename">If rename file as well.</param>
  /// <returns>The new path.</returns>
  public static String RenameFile(String oldPath, String newName,
    ref bool rename) {
    String	newPath = RenameFile(oldPath, newName);
    // A rename that changes only letter case targets an existing path on a case-insensitive disk,
    // yet still has to move.
    bool casingChange = String.Compare(oldPath, newPath, true) == 0 &&
      String.Compare(oldPath, newPath) != 0;
    bool oldExists = File.Exists(oldPath);
    bool newExists = File.Exists(newPath);
    if (rename) {
      bool test = oldExists;
      if (test) { test = casingChange || !newExists; }
      rename = test;
      if (test) {
        File.Move(oldPath, newPath);
        rename = WaitForPath(newPath, true, true);
        }
      }
    else rename = !oldExists && newExists;
    return newPath;
    }

  /// <summary>Gets the last access time of file.</summary>
  /// <param name="path">Path to the file.</param>
  /// <returns>Date of the last access.</returns>
  public static DateTime GetLastTime(String path) {
    // Takes whichever is later, since a copied file can be created after its last write.
    return Common.MaxDate(File.GetLastWriteTime(path),
      File.GetCreationTime(path));
    }

  /// <summary>If to default to inner files.</summary>
  public static bool InRemovable {
    get {return AppConfig.InRemovable ||
      !FileSystem.IsLocalDisk(ApplicationPath); }
    }

  /// <summary>Combines the path into inner file path.</summary>
  /// <param name="name">A file name.</param>
  /// <returns>An inner path to the file.</returns>
  public static String GetInnerPath(String name) {
    return Path.Combine(InnerFileFolder, name);
    }

  /// <summary>Combines the path into common data file path.</summary>
  /// <param name="name">A file name.</param>
  /// <returns>Common data path to the file.</returns>
  public static String GetCommonPath(String name) {
    return Path.Combine(CommonAppFolder, name);
    }

  /// <summary>Combines the path into user data file path.</summary>
  /// <param name="name">A file name.</param>
  /// <returns>User data path to the file.</returns>
  public static String GetPrivatePath(String name) {
    return TestForFolder(Path.Combine(UserPrivatePath, name));
    }

  /// <summary>Gets the folder path ending with a separator.</summary>
  /// <param name="folder">The path.</param>
  public static String GetFullFolder(String folder) {
    return Common.IsEmpty(folder) || Common.EndsWith(folder,
      '\\') ? folder : folder + "\\";
    }

  /// <summary>Gets the path as a part of an application folder.</summary>
  /// <param name="path">Relative path in the application folder.</param>
  /// <returns>The full path.</returns>
  public static String InApplicationFolder(String path) {
    return IsValidPath(path, false) ? Combine(ApplicationPath, path) : null;
    }

  /// <summary>Sees if these folders are the same.</summary>
  /// <param name="folder1">A folder.</param>
  /// <param name="folder2">Another folder.</param>
  /// <returns>If they are.</returns>
  public static bool TheSameFolder(String folder1, String folder2) {
    return Common.SameNames(GetFullFolder(folder1), GetFullFolder(folder2));
    }

  /// <summary>Gets the next path.</summary>
  /// <param name="filePath">File path.</param>
  /// <param name="plus">Separator char.</param>
  /// <returns>The new name.</returns>
  public static String GetNextFilePath(String filePath, char plus) {
    while (File.Exists(filePath)) {
      String name    = Path.GetFileNameWithoutExtension(filePath);
      int    digits  = Common.LastDigits(name);
      // A name like "movie_3" with '_' as separator becomes "movie_4"; "movie" becomes "movie_1".
      // The loop runs until a free name is found.
      int    length  = Common.Length(name);
      int    prev    = length - digits;
      if (digits != 0 && prev > 0 && name[prev-1] == plus) {
        int plusOne  = int.Parse(name.Substring(prev))+1;
        name         = Common.Substring(name, prev)+plusOne;
        }
      else {
        if (!Common.EndsWith(name, plus)) name += plus;
        name         = name + "1";
        }
      filePath       = RenameFile(filePath, name);
      }
    return filePath;
    }

  /// <summary>Removes empty folders including files, like thumbnails.</summary>
  /// <param name="path">Tested path.</param>
  /// <returns>If path is erased.</returns>
  public static bool RemoveEmpty(String path) {
    bool result = true;
    if (Directory.Exists(path)) {
      foreach (String subPath in Directory.GetDirectories(path)) {
        if (!RemoveEmpty(subPath)) result = false;
        }
      // Folders still holding normal files are kept; hidden, system and temporary ones are not
      // counted.
      result = result && GetFileCount(path, null) == 0 && RemoveFolder(path, true);
      }
    return result;
    }

  /// <summary>Deletes the folder without checking.</summary>
  /// <param name="folder">The specified folder.</param>
  public static void RemoveFolder(String folder) {
    if (Directory.Exists(folder)) RemoveFolder(folder, true);
    }

  /// <summary>Deletes the folder without checking.</summary>
  /// <param name="folder">The specified folder.</param>
  /// <param name="recursive">If delete subfolders.</param>
  /// <returns>If folder has been removed.</returns>
  public static bool RemoveFolder(String folder, bool recursive) {
    bool watching = FileSystem.Watching;
    bool result   = false;
    try {
      // Watching is paused during the delete and restored afterwards, even if Directory.Delete
      // throws.
      FileSystem.Watching = false;
      Directory.Delete(folder, recursive);
      result = WaitForPath(folder, false, false);
      }
    catch {}
    FileSystem.Watching = watching;
    return result;
    }

  /// <summary>Deletes the file.</summary>
  /// <param name="path">The file to delete.</param>
  /// <param name="show">If to show error message.</param>
  /// <returns>If successful.</returns>
  public static bool DeleteFile(String path, bool show) {
    try {
      if (File.Exists(path)) {
        File.Delete(path);
        WaitForPath(path, false, true);
        if (!FileSystem.Watching) FileSystem.RemoveFile(path);
        }
      return true;
      }
    catch(Exception exception) {
      if (show) {
        FileAttributes attributes = File.GetAttributes(path);
        if ((attributes & FileAttributes.ReadOnly) == 0) {
          InfoForm.ShowException(exception);
          }
        else if (InfoForm.AskFor(
          Common.NextSet(exception.Message, Strings.GetMessage("ReadOnly")))) {
          File.SetAttributes(path, attributes & ~FileAttributes.ReadOnly);
          // Retries once the read-only flag is cleared, which is why exceptions are only shown for
          // files that were not read-only.
          return DeleteFile(path, true);
          }
        }
      }
    return false;
    }

  /// <summary>Waits the path is as expected.</summary>
  /// <param name="path">The path to wait for.</param>
  /// <param name="exist">The value to expect.</param>
  /// <param name="file">If the path resolves to a file.</param>
  /// <returns>If successfull.</returns>
  public static bool WaitForPath(String path, bool exist, bool file) {
    int count = 0;
    while (count < 20 && 
      (file ? File.Exists(path) : Directory.Exists(path)) != exist) {
      Thread.Sleep(100);
      count++;
      }
    return count < 20;
    }

  /// <summary>Copies the file.</summary>
  /// <param name="sourcePath">The file to copy.</param>
  /// <param name="targetPath">Its new path.</param>
  /// <returns>If successful.</returns>
  public static bool CopyFile(String sourcePath, String targetPath) {
    if (File.Exists(sourcePath) && FileSystem.DriveIsReady(targetPath) &&
      !Common.SameNames(sourcePath, targetPath)) {
      TestForFolder(Path.GetDirectoryName(targetPath));
      File.Copy(sourcePath, targetPath, true);
      if (WaitForPath(targetPath, true, true)) {
        // Copies of read-only files are made writable so they can be overwritten or deleted later.
        new FileInfo(targetPath).IsReadOnly = false;
        return true;
        }
      }
    return false;
    }

  /// <summary>Copies the folder.</summary>
  /// <param name="sourcePath">The folder to copy.</param>
  /// <param name="targetPath">Its new path.</param>
  /// <returns>The number of files copied.</returns>
  public static int CopyFolder(String sourcePath, String targetPath) {
    int count = 0;
    if (FileSystem.FolderExists(sourcePath) &&
      FileSystem.DriveIsReady(targetPath) &&
      !TheSameFolder(sourcePath, targetPath)) {
      // The target is cleared first, so a folder copy replaces rather than merges.
      RemoveFolder(targetPath);
      Directory.CreateDirectory(targetPath);
      foreach (String subPath in Directory.GetDirectories(sourcePath)) {
        count += CopyFolder(subPath, Path.Combine(targetPath,
          Path.GetFileName(subPath)));
        }
      // An empty pattern lists every file, hidden and system ones included.
      String[] filePaths = GetFilePaths(sourcePath, "");
      foreach (String filePath in filePaths) {
        if (CopyFile(filePath, Path.Combine(targetPath,
          Path.GetFileName(filePath)))) count++;
        }
      }
    return count;
    }

  /// <summary>Combines the path with the folder name.</summary>
  /// <param name="path">The path itself; the base or directory.</param>
  /// <param name="name">The sub directory name, not a file name.</param>
  public static void CombineFolder(ref String path, String name) {
    path = TestForFolder(Combine(path, name));
    }

  /// <summary>Checks and combines the path with the sub path into full path.</summary>
  /// <param name="path">The path itself; the base or directory.</param>
  /// <param name="name">The name to combine.</param>
  public static String Combine(String path, String name) {
    if (Common.IsEmpty(name)) return path;
    if (Common.IsEmpty(path) || Path.IsPathRooted(name)) return name;
    String parent;
    while (true) {
      parent = Path.GetDirectoryName(path);
      // Each leading ".." climbs one folder; "..\\a" from "C:\\x\\y" gives "C:\\x\\a".
      if (name.StartsWith("..\\")) { name = name.Substring(3);
        path = parent; }
      else if (name.StartsWith("..")) { name = name.Substring(2);
        path = parent; }
      else if (name.StartsWith(".\\")) { name = name.Substring(2); }
      else if (name.StartsWith(".")) { name = Common.NextString(name); }
      else break;
      }
    return Path.Combine(path, name);
    }

  /// <summary>Corrects the path for the removable drive.</summary>
  /// <param name="path">The specified path.</param>
  /// <param name="load">If loading path.</param>
  /// <returns>The corrected path.</returns>
  public static String Correct(String path, bool load) {
    if (!Common.IsEmpty(path)) {
      path = load ? GetAsSpecialPath(path) : GetAsSpecialName(path);
      // Drive letters are stored as 'R' for the app drive and 'S' for the system drive, so paths
      // follow a portable drive to a new letter.
      if (InRemovable && IsValidPath(path, true)) {
        char systemChar = FileSystem.DriveLetter(
          Environment.SystemDirectory);
        char appChar    = FileSystem.DriveLetter(ApplicationPath);
        char pathChar   = FileSystem.DriveLetter(path);
        String name     = Common.NextString(path);
        if (load) {
          if (pathChar == 'R') path = appChar    + name;
          if (pathChar == 'S') path = systemChar + name;
          }
        else {
          if (pathChar == appChar   ) path = 'R' + name;
          else if (pathChar == systemChar) path = 'S' + name;
          }
        }
      }
    return path;
    }

  /// <summary>Checks the path for the folder.</summary>
  /// <param name="path">The specified path.</param>
  /// <returns>The corrected path.</returns>
  public static String TestForFolder(String path) {
    try {
      if (IsValidPath(path, true) && FileSystem.DriveIsReady(path) &&
        !Directory.Exists(path)) Directory.CreateDirectory(path);
      return path;
      }
    catch {
      // If a folder cannot be created, a folder of the same name under the common app folder is
      // used instead.
      String commonPath = GetCommonPath(Path.GetFileName(path));
      return Common.SameNames(commonPath, path) ? path : TestForFolder(commonPath);
      }
    }

  /// <summary>Checks the path with long file name.</summary>
  /// <param name="path">The specified path.</param>
  /// <returns>The corrected path.</returns>
  public static String GetLongPathName(String path) {
    if (IsValidPath(path, true)) {
      StringBuilder sb = new StringBuilder(272);
      int result = GetLongPathName(path, sb, 272);
      // Zero means failure and larger values mean the buffer was too small; either way the path is
      // kept as given.
      if (result != 0 && result <= 270) {
        // The drive letter is put back from the input, so its case matches what FileSystem
        // reports.
        sb[0] = FileSystem.DriveLetter(path);
        return sb.ToString();
        }
      }
    return path;
    }

  /// <summary>Checks if the file is normal.</summary>
  /// <param name="path">The specified path.</param>
  /// <returns>If it is.</returns>
  public static bool IsNormalFile(String path) {
    return (File.GetAttributes(path) & (FileAttributes.Hidden |
      FileAttributes.System | FileAttributes.Temporary)) == 0;
    }

  /// <summary>Gets a folder path for sub-folder.</summary>
  /// <param name="subFolder">The sub-folder.</param>
  /// <param name="user">If it is in the user folder.</param>
  /// <returns>The full path.</returns>
  public static String GetFolderFor(String subFolder, bool user) {
    return TestForFolder(Path.Combine(user ?
      CommonAppFolder : ApplicationPath, subFolder));
    }

  // ---------------------------
  // Navigation.
  // ---------------------------
  /// <summary>Gets file paths of the folder with search pattern for
  /// file names.</summary>
  /// <param name="folder">The current folder.</param>
  /// <param name="searchPattern">Normally, file name mask.</param>
  /// <returns>The sorted file paths.</returns>
  public static String[] GetFilePaths(String folder, String searchPattern) {
    StringCollection filePaths = new StringCollection();
    folder = TestForFolder(folder);
    foreach (String multiPattern in
      Common.Split(Common.IfEmpty(searchPattern, "*.*"), '|')) {
      foreach (String path in Directory.GetFiles(folder, multiPattern)) {
        if (!filePaths.Contains(path) && (searchPattern == "" ||
          IsNormalFile(path))) filePaths.Add(path);
        }
      }
    SortFilePaths(filePaths);
    return Arrays.ToArray(filePaths);
    }

  /// <summary>Gets file count of the folder with search pattern for
  /// file names.</summary>
  /// <param name="folder">The current folder.</param>
  /// <param name="searchPattern">Normally, file name mask.</param>
  /// <returns>The file count.</returns>
  public static int GetFileCount(String folder, String searchPattern) {
    return GetFilePaths(folder, searchPattern).Length;
    }

  /// <summary>Gets file names without extension if path list.</summary>
  /// <param name="filePaths">List of file paths.</param>
  /// <returns>List of file names.</returns>
  public static String[] GetFileNames(IList filePaths) {
    int count = filePaths.Count;
    String[] fileNames = new String[count];
    for (int i=0; i<count; i++) {
      fileNames[i] = Path.GetFileNameWithoutExtension((String)filePaths[i]);
      }
    return fileNames;
    }

  /// <summary>Sorts the lists of file paths and file names.</summary>
  /// <param name="filePaths">List of file paths.</param>
  public static void SortFilePaths(StringCollection filePaths) {
    if (Common.ToSort(filePaths)) {
      // Orders by name without extension, carrying the paths along.
      Arrays.Sort(GetFileNames(filePaths), filePaths);
      }
    }
  }
