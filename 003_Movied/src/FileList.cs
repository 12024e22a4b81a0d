using System;
using System.Collections;

/// <summary>Representation of a lists of file names and file paths.</summary>
public class FileList {
  /// <summary>List of file names.</summary>
  internal readonly ArrayList fileNames   = new ArrayList();
  /// <summary>List of file paths.</summary>
  internal readonly ArrayList filePaths   = new ArrayList();

  /// <summary>Initializes a new instance of the FileList class.</summary>
  public FileList(String subFolder, String searchPattern) {
    // The user folder is read first, so a user file hides an application file with the same name.
    FillFileList(subFolder, searchPattern, true);
    FillFileList(subFolder, searchPattern, false);
    // Names and paths are sorted together so indexes stay paired.
    Arrays.Sort(fileNames, filePaths);
    }

  /// <summary>Fills the specified file uni-list for special ones.</summary>
  private void FillFileList(String subFolder, String searchPattern, bool user) {
    String[] paths = Paths.GetFilePaths(
      Paths.GetFolderFor(subFolder, user), searchPattern);
    int idx = 0;
    // GetFileNames keeps the order of paths, so idx points at the path of the current name.
    foreach(String name in Paths.GetFileNames(paths)) {
      if (!fileNames.Contains(name)) {
        fileNames.Add(name);
        filePaths.Add(paths[idx]);
        }
      idx++;
      }
    }

  /// <summary>Gets a file path for the name.</summary>
  /// <param name="name">A file name.</param>
  /// <returns>The corresponding path.</returns>
  public String GetFilePath(String name) {
    int idx = fileNames.IndexOf(name);
    return idx < 0 ? null : (String)filePaths[idx];
    }
  }
