/*
 * Wraps the Windows registry for per-user settings and for file-type associations under
 * HKEY_CLASSES_ROOT. Reads and writes go through GetKeyValue and SetKeyValue, which swallow
 * exceptions, so a failure gives null or does nothing. Program display names, content names and
 * extension class names are looked up once and kept in static dictionaries for the life of the
 * process. To associate an extension, GetExtension(extension, true) first makes the extension key
 * point to a class name, and SetCommand then writes a verb and its command under that class.
 */
using System;
using System.IO;

using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Specialized;

using Microsoft.Win32;

public static class InRegistry
{
	#region -- Registry Path --

	public static RegistryKey SetCUKey(string path)
	{
		return Registry.CurrentUser.CreateSubKey(path);
	}

	public static RegistryKey SetCRKey(string path)
	{
		return Registry.ClassesRoot.CreateSubKey(path);
	}

	/// <summary>
	/// Read-only; returns null when the subkey does not exist.
	/// </summary>
	public static RegistryKey GetCRKey(string path)
	{
		return Registry.ClassesRoot.OpenSubKey(path, false);
	}

	public static string GetRegistryPath(string firmName, string appName)
	{
		return Common.CombinePath("Software", firmName, appName);
	}

	public static string GetRegistryPath(string appName)
	{
		return GetRegistryPath("Alrotor'S.oftware", appName);
	}

	#endregion
	#region -- Registry Path default--

	/// <summary>
	/// Writes Paths.ApplicationPath as the default value of Software\firm\app under
	/// HKEY_CURRENT_USER; the null path makes SetKeyValue write on the created key itself without
	/// disposing it.
	/// </summary>
	public static void SetRegistryPath(string appName)
	{
		SetDefaultValue(SetCUKey(GetRegistryPath(appName)), null, Paths.ApplicationPath);
	}

	#endregion

	#region -- Keys' values --

	public static string GetDefaultValue(RegistryKey key)
	{
		return (string)key.GetValue(null);
	}

	public static string GetDefaultValue(RegistryKey key, string path)
	{
		return (string)GetKeyValue(key, path, null);
	}

	/// <summary>
	/// With a subpath, the subkey is opened read-only and disposed afterwards; with a null path,
	/// the value is read from key itself and key stays open. A missing subkey or any exception
	/// yields null.
	/// </summary>
	public static object GetKeyValue(RegistryKey key, string path, string name)
	{
		try
		{
			if (!Common.IsEmpty(path))
				key = key.OpenSubKey(path, false);

			return key == null ? null : key.GetValue(name);
		}
		catch { return null; }
		finally { if (path != null) Common.Dispose(key); }
	}

	/// <summary>
	/// Any failure is ignored, so callers cannot tell whether the write happened.
	/// </summary>
	public static void SetKeyValue(RegistryKey key, string path, string name, string data)
	{
		try
		{
			if (!Common.IsEmpty(path))
				key = key.CreateSubKey(path);

			key.SetValue(name, data);
		}
		catch {}
		finally { if (path != null) Common.Dispose(key); }
	}

	public static void SetDefaultValue(RegistryKey key, string path, string data)
	{
		SetKeyValue(key, path, null, data);
	}

	#endregion

	#region -- Names for extensions --

	private static ListDictionary friendlyNames = new ListDictionary();
	private static ListDictionary contentNames = new ListDictionary();
	private static ListDictionary contentTypes = new ListDictionary();
	private static ListDictionary extensionNames = new ListDictionary();

	public static string GetFriendName(string filePath)
	{
		return GetFriendName(ref filePath);
	}

	/// <summary>
	/// Only a path that is not rooted and does not exist is searched: first the registered
	/// Applications\&lt;name&gt;\shell\open\command, then each PATH folder. fullPath is replaced
	/// only when a file is found there.
	/// </summary>
	public static string GetFriendName(ref string fullPath)
	{
		string fileName = fullPath;
		string shortName = Path.GetFileName(fileName);

		if (Common.HaveEmpty(fileName, shortName))
			return fileName;

		string content = Path.Combine("Applications", shortName);

		string action = Common.CombinePath(content, "shell", "open");

		if (!Path.IsPathRooted(fileName) && !File.Exists(fileName))
		{
			string path = GetDefaultValue(Registry.ClassesRoot, Path.Combine(action, "command"));

			if (!Common.IsEmpty(path))
				fileName = Common.From(path) != '"' ? path : path.Substring(1, path.IndexOf('"', 1) - 1);

			if (!File.Exists(fileName))
			{
				string[] pathFolders = Common.Split(Environment.GetEnvironmentVariable("PATH"), Path.PathSeparator);

				foreach (string folder in pathFolders)
				{
					fileName = Path.Combine(folder, shortName);

					if (File.Exists(fileName))
						break;
				}
			}

			if (File.Exists(fileName))
				fullPath = fileName;
		}

		ListDictionary contents = friendlyNames;

		// Name sources in order: the Applications key default, the open verb's label unless it
		// starts with "open", the file's description or product name, and finally the file name
		// without extension, trimmed and cached.
		string name = (string)Common.GetItem(contents, shortName);

		if (name == null)
		{
			name = GetDefaultValue(Registry.ClassesRoot, content);

			if (Common.IsEmpty(name))
			{
				string value = GetDefaultValue(Registry.ClassesRoot, action);

				if (!Common.IsEmpty(value) && !Common.HasAsPrefix(value, "open"))
					name = value;

				if (Common.IsEmpty(name) && File.Exists(fileName))
				{
					var fileInfo = FileVersionInfo.GetVersionInfo(fileName);

					if (fileInfo != null)
						name = Common.IfEmpty(fileInfo.FileDescription, fileInfo.ProductName);
				}
			}

			contents[shortName] = name = Common.IfEmpty(name, Path.GetFileNameWithoutExtension(shortName)).Trim();
		}

		return name;
	}

	#endregion
	#region -- Names for extensions --

	/// <summary>
	/// "TXT" and ".Txt" both give ".txt"; empty input gives null.
	/// </summary>
	public static string CorrectExtension(string extension)
	{
		if (Common.IsEmpty(extension))
			return null;

		if (Common.From(extension) != '.')
			extension = "." + extension;

		return extension.ToLower();
	}

	/// <summary>
	/// Follows .ext to its class name and takes that class key's default value as the description.
	/// If there is none, a name is built from the extension in upper case plus " File". The
	/// enclosed extension is appended unless it is already present.
	/// </summary>
	public static string GetContentName(string extension)
	{
		if ((extension = CorrectExtension(extension)) == null)
			return null;

		string content = (string)Common.GetItem(contentNames, extension);

		if (content == null)
		{
			RegistryKey readed = null;

			try
			{
				readed = GetCRKey(extension);

				if (readed != null)
				{
					string value = GetDefaultValue(readed);

					if (!Common.IsEmpty(value))
					{
						RegistryKey typed = GetCRKey(value);

						if (typed != null)
						{
							content = GetDefaultValue(typed);
							typed.Close();
						}
					}
				}
			}
			catch { }

			Common.Dispose(readed);

			if (Common.IsEmpty(content))
				content = Common.NextString(extension).ToUpper() + " File";

			string encloded = Common.EncloseName(extension);

			if (!content.Contains(encloded))
				 content = Common.Spaced(content, encloded);

			contentNames.Add(extension, content);
		}

		return content;
	}

	public static string GetExtension(string extension) { return GetExtension(extension, false); }

	/// <summary>
	/// When the extension key is missing and create is false, the default "&lt;ext&gt;file" name is
	/// returned uncached, so a later call can still find a key written meanwhile. With create true,
	/// that name is written to the registry and cached.
	/// </summary>
	public static string GetExtension(string extension, bool create)
	{
		if ((extension = CorrectExtension(extension)) == null)
			return null;

		string name = (string)Common.GetItem(extensionNames, extension);

		if (name == null)
		{
			name = Common.NextString(extension) + "file";

			RegistryKey app = GetCRKey(extension); 

			if (app != null)
			{
				string value = GetDefaultValue(app);
				app.Close();

				if (!Common.IsEmpty(value))
					name = value;
			}
			else if (create)
				SetDefaultValue(Registry.ClassesRoot, extension, name);
			else
				return name;

			extensionNames.Add(extension, name);
		}

		return name;
	}

	#endregion

	#region -- Get & Set by extension --

	/// <summary>
	/// True only when the class key has a shell subkey holding at least one verb.
	/// </summary>
	public static bool IsAssociated(string extension)
	{
		bool associated = false;
		RegistryKey key = GetCRKey(GetExtension(extension));

		if (key != null)
		{
			RegistryKey shell = key.OpenSubKey("shell");

			if (shell != null)
			{
				associated = !Common.IsEmpty(shell.GetSubKeyNames());
				shell.Close();
			}
			key.Close();
		}

		return associated;
	}

	/// <summary>
	/// canSet reports that the class key could be opened or created. The default value is written,
	/// and true returned, only when the current default is empty.
	/// </summary>
	public static bool SetExtension(string extension, string name, out bool canSet)
	{
		canSet = false;
		bool changed = false;
		RegistryKey key = null;

		try
		{
			key = SetCRKey(GetExtension(extension, true));
 
			if (key != null)
			{
				canSet = true;
				string currentValue = GetDefaultValue(key);

				if (Common.IsEmpty(currentValue) && currentValue != name)
				{
					key.SetValue(null, name);

					changed = true;
				}
			}
		}
		catch { }

		Common.Dispose(key);

		return changed;
	}

	public static void AssociateIt(string extension)
	{
		SetCommand(GetExtension(extension), "Open with " + Application.ProductName, null, true);
	}

	/// <summary>
	/// Spaces become underscores in the verb key, e.g. "Open with X" gives shell\Open_with_X.
	/// Nothing is written if that verb already exists. Otherwise the verb gets action as its label
	/// and a command made of the enclosed long executable path, an enclosed %l and any option. With
	/// setDefault it also becomes the class's default verb.
	/// </summary>
	public static void SetCommand(string path, string action, string option, bool setDefault)
	{
		string verb = action.Replace(' ', '_');
		string subPath = Common.CombinePath(path, "shell", verb);

		try
		{
			RegistryKey key = GetCRKey(subPath);

			if (key == null)
			{
				key = SetCRKey(subPath);
				key.SetValue(null, action);
				string value = Common.Spaced(Common.Enclose(Paths.GetLongPathName(Application.ExecutablePath)), Common.Enclose("%l"));
				if (option != null) value = Common.Spaced(value, option);

				SetDefaultValue(key, "command", value);

				if (setDefault)
				{
					RegistryKey app = SetCRKey(path);
					SetDefaultValue(app, "shell", verb);
					app.Close();
				}
			}

			Common.Dispose(key);
		}
		catch {}
	}

	#endregion

} //- InRegistry
