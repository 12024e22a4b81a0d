/*
 * Reads and writes Windows registry values under the current user and classes root, and derives
 * display names for programs and file extensions from them. GetKeyValue and SetKeyValue open or
 * create a subkey when a path is given, and release it in their finally blocks; the other helpers
 * build on them. Program, content and extension names are cached in static ListDictionary maps, so
 * repeat lookups skip the registry and cached entries are never refreshed. The association helpers
 * take the extension's class name from GetExtensionName and write shell verbs under that class
 * key.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

public static class RegistryService
{
    /// <summary>
    /// Keyed by bare file name, not full path, so two programs with the same file name share one
    /// cached friendly name.
    /// </summary>
    static ListDictionary friendlyNames = new ListDictionary();
    /// <summary>
    /// Keyed by the normalized extension from CorrectExtension, for example ".txt".
    /// </summary>
    static ListDictionary contentNames = new ListDictionary();
    static ListDictionary contentTypes = new ListDictionary();
    /// <summary>
    /// Extension to class-name map; it only gains entries once the extension key exists or has just
    /// been created.
    /// </summary>
    static ListDictionary extensionNames = new ListDictionary();

    /// <summary>
    /// CreateSubKey opens the key for writing, creating it if absent; the caller owns the returned
    /// key and must close it.
    /// </summary>
    public static RegistryKey SetCurrentUserSubKey(string keyPath)
    {
        return Registry.CurrentUser.CreateSubKey(keyPath);
    }

    public static RegistryKey SetClassesRootSubKey(string keyPath)
    {
        return Registry.ClassesRoot.CreateSubKey(keyPath);
    }

    /// <summary>
    /// Opens a subkey relative to the current key.
    /// </summary>
    /// <param name="keyPath">The key path.</param>
    /// <returns></returns>
    public static RegistryKey GetClassesRootSubKey(string keyPath)
    {
        return Registry.ClassesRoot.OpenSubKey(keyPath, false);
    }

    public static string GetRegistryPath(string firmName, string appName)
    {
        return Common.CombinePath("Software", firmName, appName);
    }

    public static string AppRegistryPath(string appName)
    {
        return GetRegistryPath("Alrotor'S.oftware", appName);
    }

    public static void SetApplicationPath(string appName)
    {
        RegistryService.SetDefaultValue(RegistryService.SetCurrentUserSubKey(AppRegistryPath(appName)), null, Paths.ApplicationPath);
    }

    public static string GetDefaultValue(RegistryKey regKey)
    {
        // Passing null reads the key's unnamed default value; the cast throws if that value is not
        // a string.
        return (string)regKey.GetValue(null);
    }

    public static string GetDefaultValue(RegistryKey key, string path)
    {
        return (string)RegistryService.GetKeyValue(key, path, null);
    }

    public static object GetKeyValue(RegistryKey key, string path, string name)
    {
        // A non-empty path replaces key with a read-only subkey. A missing subkey or any exception
        // yields null instead of throwing.
        try
        {
            if (!Common.IsEmpty(path))
            {
                key = key.OpenSubKey(path, false);
            }

            return key != null ? key.GetValue(name) : null;
        }
        catch
        {
            return null;
        }
        finally
        {
            // Whenever a path argument is passed, the key held at this point is disposed, so the
            // subkey opened above never outlives the call.
            if (path != null)
            {
                Common.Dispose(key);
            }
        }
    }

    public static void SetKeyValue(RegistryKey key, string path, string name, string data)
    {
        // Mirrors GetKeyValue but uses CreateSubKey, so missing keys are created. Write failures,
        // such as missing rights, are silently ignored.
        try
        {
            if (!Common.IsEmpty(path))
            {
                key = key.CreateSubKey(path);
            }

            key.SetValue(name, data);
        }
        catch { }
        finally
        {
            if (path != null)
            {
                Common.Dispose(key);
            }
        }
    }

    /// <summary>
    /// Sets the default value.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="path">The path.</param>
    /// <param name="data">The data.</param>
    public static void SetDefaultValue(RegistryKey key, string path, string data)
    {
        SetKeyValue(key, path, null, data);
    }

    /// <summary>
    /// Gets the name of the file friendly.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <returns></returns>
    public static string GetProgramFriendName(string filePath)
    {
        return GetProgramFriendName(ref filePath);
    }

    /// <summary>
    /// Gets the name of the file friendly.
    /// </summary>
    /// <param name="fullPath">The full path.</param>
    /// <returns></returns>
    public static string GetProgramFriendName(ref string fullPath)
    {
        // Works on a copy so that fullPath is only replaced when a real file is found.
        string filePath = fullPath;
        string fileName = Path.GetFileName(filePath);

        if (Common.HaveEmpty(filePath, fileName))
        {
            return filePath;
        }

        string applications = Path.Combine("Applications", fileName);
        string shellOpen = Common.CombinePath(applications, "shell", "open");

        // A bare name such as "app.exe" is resolved first through the
        // Applications\app.exe\shell\open\command default value and then through the PATH
        // directories.
        if (!Path.IsPathRooted(filePath) && !File.Exists(filePath))
        {
            string commandLine = GetDefaultValue(Registry.ClassesRoot, Path.Combine(shellOpen, "command"));

            if (!Common.IsEmpty(commandLine))
            {
                // A quoted command such as "C:\x\app.exe" "%l" yields the text between the first
                // two quotes, C:\x\app.exe; an unquoted command is used whole.
                filePath = (Common.From(commandLine) != '"') ? commandLine : commandLine.Substring(1, commandLine.IndexOf('"', 1) - 1);
            }

            if (!File.Exists(filePath))
            {
                // If no directory holds the file, filePath is left as the last candidate tried,
                // which is why existence is checked again below.
                string[] paths = Common.Split(Environment.GetEnvironmentVariable("path"), ';');

                foreach (string path in paths)
                {
                    filePath = Path.Combine(path, fileName);

                    if (File.Exists(filePath))
                    {
                        break;
                    }
                }
            }

            if (File.Exists(filePath))
            {
                fullPath = filePath;
            }
        }

        string friendName = (string)Common.GetItem(friendlyNames, fileName);

        if (friendName == null)
        {
            // Name sources in priority order: the Applications key's default, then the open verb's
            // default unless it has an "open" prefix, then FileDescription or ProductName from the
            // file's version info, and finally the file name without its extension.
            friendName = GetDefaultValue(Registry.ClassesRoot, applications);

            if (Common.IsEmpty(friendName))
            {
                string oldName = GetDefaultValue(Registry.ClassesRoot, shellOpen);

                if (!Common.IsEmpty(oldName) && !Common.HasAsPrefix(oldName, "open"))
                {
                    friendName = oldName;
                }

                if (Common.IsEmpty(friendName) && File.Exists(filePath))
                {
                    FileVersionInfo info = FileVersionInfo.GetVersionInfo(filePath);

                    if (info != null)
                    {
                        friendName = Common.IfEmpty(info.FileDescription, info.ProductName);
                    }
                }
            }

            // The trimmed result is cached even when it came only from the fallback, so later
            // registry changes are not seen.
            friendlyNames[fileName] = friendName = Common.IfEmpty(friendName, Path.GetFileNameWithoutExtension(fileName)).Trim();
        }

        return friendName;
    }

    /// <summary>
    /// Corrects the extension.
    /// </summary>
    /// <param name="extension">The extension.</param>
    /// <returns></returns>
    public static string CorrectExtension(string extension)
    {
        // Normalizes to a leading dot and lower case: "TXT" and ".Txt" both become ".txt"; empty
        // input gives null.
        if (Common.IsEmpty(extension))
        {
            return null;
        }

        if (Common.From(extension) != '.')
        {
            extension = "." + extension;
        }

        return extension.ToLower();
    }

    /// <summary>
    /// Gets the name of the content.
    /// </summary>
    /// <param name="extension">The extension.</param>
    /// <returns></returns>
    public static string GetContentName(string extension)
    {
        if ((extension = CorrectExtension(extension)) == null)
        {
            return null;
        }

        // The description is found in two hops: the extension key's default value names a class
        // key, and that class key's default value is the text.
        string name = (string)Common.GetItem(contentNames, extension);

        if (name == null)
        {
            RegistryKey keyExtension = null;

            try
            {
                keyExtension = GetClassesRootSubKey(extension);

                if (keyExtension != null)
                {
                    string keyName = GetDefaultValue(keyExtension);

                    if (!Common.IsEmpty(keyName))
                    {
                        RegistryKey keyDefaultName = GetClassesRootSubKey(keyName);

                        if (keyDefaultName != null)
                        {
                            name = GetDefaultValue(keyDefaultName);
                            keyDefaultName.Close();
                        }
                    }
                }
            }
            catch { } // for no rights case

            Common.Dispose(keyExtension);

            if (Common.IsEmpty(name))
            {
                name = Common.NextString(extension).ToUpper() + " File";
            }

            // The enclosed extension is appended unless the name already contains it, so every
            // cached name shows its extension.
            string symbol = Common.EncloseName(extension);

            if (!name.Contains(symbol))
            {
                name = Common.Spaced(name, symbol);
            }

            // Add cannot collide here because the cache lookup above returned null for this
            // extension.
            contentNames.Add(extension, name);
        }

        return name;
    }

    /// <summary>
    /// Gets the name of the extension.
    /// </summary>
    /// <param name="extension">The extension.</param>
    /// <returns></returns>
    public static string GetExtensionName(string extension)
    {
        return GetExtensionName(extension, false);
    }

    /// <summary>
    /// Gets the name of the extension.
    /// </summary>
    /// <param name="extension">The extension.</param>
    /// <param name="create">if set to <c>true</c> [create].</param>
    /// <returns></returns>
    public static string GetExtensionName(string extension, bool create)
    {
        if ((extension = CorrectExtension(extension)) == null)
        {
            return null;
        }

        string name = (string)Common.GetItem(extensionNames, extension);

        if (name == null)
        {
            // Fallback class name built from the extension plus "file"; it is used when the
            // extension key has no default value.
            name = Common.NextString(extension) + "file";

            RegistryKey extKey = GetClassesRootSubKey(extension);

            if (extKey != null)
            {
                string keyName = GetDefaultValue(extKey);

                extKey.Close();

                if (!Common.IsEmpty(keyName))
                {
                    name = keyName;
                }
            }
            else if (create)
            {
                // With create set, a missing extension key is written with the fallback name as
                // its class, so later association steps have a key to work under.
                SetDefaultValue(Registry.ClassesRoot, extension, name);
            }
            else
            {
                // Returned without caching, so a later call with create set can still write the
                // key.
                return name;
            }

            extensionNames.Add(extension, name);
        }

        return name;
    }

    /// <summary>
    /// Determines whether the extension has a set command.
    /// </summary>
    /// <param name="extension">The extension.</param>
    /// <returns>
    /// 	<c>true</c> if the extension has a set command; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsAssociated(string extension)
    {
        bool result = false;
        RegistryKey keyName = GetClassesRootSubKey(GetExtensionName(extension));

        if (keyName != null)
        {
            RegistryKey keyShell = keyName.OpenSubKey("shell");

            if (keyShell != null)
            {
                result = !Common.IsEmpty(keyShell.GetSubKeyNames());
                keyShell.Close();
            }

            keyName.Close();
        }

        return result;
    }

    /// <summary>
    /// Sets the name of the extension.
    /// </summary>
    /// <param name="extension">The extension.</param>
    /// <param name="name">The name.</param>
    /// <param name="canSet">if set to <c>true</c> [can set].</param>
    /// <returns></returns>
    public static bool SetExtensionName(string extension, string name, out bool canSet)
    {
        canSet = false;

        bool result = false;
        RegistryKey keyName = null;

        try
        {
            // GetExtensionName with create set ensures the extension maps to a class; the class
            // key itself is then opened or created.
            keyName = SetClassesRootSubKey(GetExtensionName(extension, true));

            if (keyName != null)
            {
                canSet = true;

                string currName = GetDefaultValue(keyName);

                // Writes only when the class has no description yet, so an existing description is
                // never overwritten; the method returns true only when it wrote one.
                if (Common.IsEmpty(currName) && (currName != name))
                {
                    keyName.SetValue(null, name);
                    result = true;
                }
            }
        }
        catch { }

        Common.Dispose(keyName);
       
        return result;
    }

    /// <summary>
    /// Associates the extension.
    /// </summary>
    /// <param name="extension">The extension.</param>
    public static void AssociateIt(string extension)
    {
        // Adds an "Open with" verb named after the product and makes it the class's default shell
        // action.
        SetCommand(GetExtensionName(extension), "Open with " + Application.ProductName, null, true);
    }

    /// <summary>
    /// Sets the command.
    /// </summary>
    /// <param name="keyPath">The key path.</param>
    /// <param name="action">The action.</param>
    /// <param name="option">The option.</param>
    /// <param name="setDefault">if set to <c>true</c> [set default].</param>
    public static void SetCommand(string keyPath, string action, string option, bool setDefault)
    {
        // Spaces become underscores for the verb key name: "Open with X" is stored under
        // keyPath\shell\Open_with_X, while the spaced text becomes its display value.
        string name = action.Replace(' ', '_');
        string pathName = Common.CombinePath(keyPath, "shell", name);

        try
        {
            RegistryKey keyName = GetClassesRootSubKey(pathName);

            // An existing verb key is left untouched, so repeated calls neither rewrite the
            // command nor change the default verb.
            if (keyName == null)
            {
                keyName = SetClassesRootSubKey(pathName);
                keyName.SetValue(null, action);

                // The command quotes the program path and the file placeholder; any option is
                // appended after a space.
                string keyValue = '"' + Paths.FullProgramPath + "\" \"%l\"";

                if (option != null)
                {
                    keyValue = Common.Spaced(keyValue, option);
                }

                SetDefaultValue(keyName, "command", keyValue);

                if (setDefault)
                {
                    RegistryKey keyDef = SetClassesRootSubKey(keyPath);

                    // Setting keyPath\shell's default value to the verb name makes that verb the
                    // default action.
                    SetDefaultValue(keyDef, "shell", name);
                    keyDef.Close();
                }
            }

            Common.Dispose(keyName);
        }
        catch { }
    }
}
