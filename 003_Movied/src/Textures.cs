/*
 * A single shared list of texture folders, keyed by folder name, gathered from the user and the
 * common texture locations. The folder names are sorted into `folderNames`, and `GetFolderPath`
 * maps a name back to its full path.
 */
using System;
using System.IO;

public class Textures : FileList
{// The static part...
 public static Textures GetTextures(bool setNew)
 {// Makes a new setup when none exists yet or when asked to...
  // The shared instance is built on first use and rebuilt only when `setNew` is true.
  if (textures == null || setNew) textures = new Textures(); return textures;
 }

 private static Textures textures;

 //=====================================================

 public string GetFolderPath(string name)
 {return folders[name];}

 private readonly System.Collections.Specialized.NameValueCollection folders =
  new System.Collections.Specialized.NameValueCollection();
 internal readonly string[] folderNames;

 private Textures() : base("Textures", Local.ImageSearchPattern)
 {
  // The call with `true` runs first, so its folders win when a name appears in both locations.
  FillFolderList(true); FillFolderList(false);
  folderNames = folders.AllKeys; Array.Sort(folderNames);
 }

 private void FillFolderList(bool user)
 {string path = Paths.GetFolderFor("Textures", user);
  if (Directory.Exists(path))
   foreach (string folder in Directory.GetDirectories(path))
   {string name = Path.GetFileName(folder);
    // Only the first folder seen under a name is kept.
    if (folders[name] == null) folders.Add(name, folder);
  }}
}
