/*
 * Parses INI-style text files into sections, storing each section's entries as a flat list that
 * alternates name and value, and resolves dotted names against them. Settings reads one file;
 * SettingsList keeps one Settings per file in a folder, indexed by its Name entry; Languages is
 * the single list built from the Languages folder. BaseStrings supplies helpers for dotted names
 * and for splitting item and help text. FileStrings looks values up in the static Settings,
 * walking parent sections, and then lets entries in the current Language's update file replace
 * them.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;


public class Settings
{
	protected string path;

	protected string name;

	public string Name
	{
		get
		{
			return name;
		}
	}

	protected string next = "|";

	public string Next
	{
		get
		{
			return next;
		}
	}

	protected string nameSection;

	/// <summary>
	/// Parallel to sectionNames: the pairs of the section at index i sit at index i.
	/// </summary>
	protected ArrayList sectionPairs = new ArrayList();

	protected StringCollection sectionNames = new StringCollection();

	/// <summary>
	/// Holds every entry of every section, with each name qualified by its section, for example
	/// "Main.Title", alternating with its value; it is what an empty section name returns.
	/// </summary>
	protected StringCollection fullNameList = new StringCollection();

	protected Settings(string path, string nameSection)
	{
		// nameSection is set before parsing because Update compares each section with it to
		// capture Name and Next.
		this.nameSection = nameSection;
		Update(this.path = path);
	}

	/// <summary>
	/// Assigns each reflected field whose name appears as a key in the section, converting the text
	/// to the field's type; fields without a key keep their values.
	/// </summary>
	public void GetOptions(string name)
	{
		StringCollection pairs = GetPairs(name);
		IEnumerator enumerator = Reflected.GetFields(this);
		while(enumerator.MoveNext())
		{
			FieldInfo field = (FieldInfo)enumerator.Current;
			string text = GetString(pairs, field.Name);
			if(text != null)
			{
				Reflected.SetField(this, field, Converters.ConvertFrom(field.FieldType, text));
			}
		}
	}

	public StringCollection GetPairs(string section)
	{
		int index;
		if(Common.IsEmpty(section))
		{
			return fullNameList;
		}
		index = sectionNames.IndexOf(section);
		if(index >= 0)
		{
			return (StringCollection)sectionPairs[index];
		}
		// Unknown sections give null.
		return null;
	}

	public static string GetString(StringCollection pairs, string name)
	{
		return BaseStrings.GetAssociated(pairs, name);
	}

	public static bool GetPair(string line, out string name, out string data, out bool pair)
	{
		pair = false;
		name = null;
		data = null;

		// Drops everything after ';', so "Title = Movie ; note" yields name "Title" and data
		// "Movie".
		int commentIndex = line.IndexOf(';');
		string theLine = (commentIndex < 0) ? line : Common.Substring(line, commentIndex);
		theLine = theLine.TrimEnd(null);
		int pos;
		if(theLine == "")
		{
			return false;
		}
		// pos must be above 0, so "=x" has no name and is not a pair.
		if((pair = ((pos = theLine.IndexOf('=')) > 0)))
		{
			name = Common.Substring(theLine, pos).Trim();
			data = theLine.Substring(pos + 1).Trim();
		}
		else if(theLine == "-")
		{
			// A lone "-" becomes a pair with "-" as both name and value.
			name = data = "-";
			pair = true;
		}
		// A pair with an empty name or value gives false; any other non-blank line gives true with
		// pair false, which Update treats as the start of a text block.
		return pair ? !Common.HaveEmpty(name, data) : true;
	}

	public virtual void Update()
	{
		Update(path);
	}

	public void Update(string path)
	{
		// A null path keeps the data already parsed.
		if(path == null)
		{
			return;
		}

		StringBuilder sb = null;
		StringCollection pairs = null;
		string newName = null;
		StringCollection theNames = sectionNames;
		StringCollection theFull = fullNameList;
		theNames.Clear();
		sectionPairs.Clear();
		foreach(string text1 in Files.ReadLines(path))
		{
			string text = text1.TrimEnd(null);
			char first = (text.Length != 0) ? text[0] : ' ';
			// Only a ';' in the first column marks a whole-line comment.
			if(first == ';')
			{
				continue;
			}
			if(first == '[')
			{
				int pos = text.IndexOf(']');
				// A header closes the pending text block into the previous section; "[]" sets
				// pairs to null, so lines up to the next header are dropped.
				if(pos > 0)
				{
					AddWholeText(sb, pairs);
					newName = text.Substring(1, pos - 1);
					if(newName.Length != 0)
					{
						theNames.Add(newName);
						sectionPairs.Add(pairs = new StringCollection());
					}
					else
					{
						pairs = null;
						newName = null;
					}
					sb = null;
					continue;
				}
			}
			// Once a text block starts, every following line, whether blank or containing '=', is
			// appended until the next header and later stored under "$Text".
			if(sb != null)
			{
				sb.Append('\n');
				sb.Append(text.Trim());
				continue;
			}

			string name, data;
			bool pair;
			// Lines before the first header are ignored because pairs is still null.
			if((pairs != null) && GetPair(text, out name, out data, out pair))
			{
				if(pair)
				{
					data = Common.TrimQuotes(data);
					// "$File" loads a file relative to this one and stores its whole content as
					// "$Text"; read errors are ignored.
					if(name == "$File")
					{
						StreamReader file = null;
						try
						{
							file = new StreamReader(Common.InSameFolder(path, data));
							AddWholeText(file.ReadToEnd(), pairs);
						}
						catch
						{
						}
						Common.Dispose(file);
					}
					else
					{
						pairs.Add(name);
						pairs.Add(Common.GetEscapes(data));
					}
					// Name and Next come from the section named nameSection, taken after quote
					// trimming but before escape processing.
					if(newName == nameSection)
					{
						if(name == "Name")
						{
							this.name = data;
						}
						if(name == "Next")
						{
							next = data;
						}
					}
				}
				else
				{
					sb = new StringBuilder(text.Trim());
				}
			}
		}
		// Flushes a text block that is still open at the end of the file.
		AddWholeText(sb, pairs);

		theFull.Clear();
		// A section name that appears twice is listed twice, but GetPairs returns the first one's
		// pairs both times.
		foreach(string section in theNames)
		{
			pairs = GetPairs(section);
			for(int i = 0; i < pairs.Count;)
			{
				// Qualifies each name with its section, so "Main" and "Title" give "Main.Title".
				theFull.Add(BaseStrings.WholeName(section, pairs[i++]));
				theFull.Add(pairs[i++]);
			}
		}
	}

	private static void AddWholeText(StringBuilder text, StringCollection pairs)
	{
		if(text != null)
		{
			AddWholeText(text.ToString(), pairs);
		}
	}

	private static void AddWholeText(string text, StringCollection pairs)
	{
		// Skips null or empty text and sections dropped by "[]".
		if((text != null) && (text.Length != 0) && (pairs != null))
		{
			pairs.Add("$Text");
			pairs.Add(text);
		}
	}
}

public abstract class SettingsList
{
	internal ArrayList settingsList = new ArrayList();
	internal StringCollection names = new StringCollection();

	protected abstract Settings NewSettings(string path);

	protected SettingsList(string folderName, string searchPattern)
	{
		FileList fileList = new FileList(folderName, searchPattern);
		IEnumerator enumerator = fileList.filePaths.GetEnumerator();
		while(enumerator.MoveNext())
		{
			// Files without a Name entry are left out, which keeps names and settingsList parallel
			// by index.
			Settings settings = NewSettings((string)enumerator.Current);
			string name = settings.Name;
			if(name != null)
			{
				names.Add(name);
				settingsList.Add(settings);
			}
		}
	}

	protected Settings GetSettings(string name, bool refresh)
	{
		int index = names.IndexOf(name);
		if(index < 0)
		{
			return null;
		}
		Settings settings = (Settings)settingsList[index];
		if(refresh)
		{
			// With refresh set, the file is reread before it is returned.
			settings.Update();
		}
		return settings;
    }
}

public class Language : Settings
{
	private TextPairs newLegends;
	public string NewItemsPath;

	public Language(string path) : base(path, "Language")
	{
		// New legends live beside the language file, so "English.lng" pairs with "English.upd".
		newLegends = new TextPairs(NewItemsPath = System.IO.Path.ChangeExtension(path, ".upd"));
	}

	public override void Update()
	{
		base.Update();
		newLegends.Refresh();
	}

	public void ClearNewItems()
	{
		newLegends.ClearAll();
	}

	public void SaveNewLegends()
	{
		newLegends.SavePairs();
	}

	public bool HasNewItems
	{
		get
		{
			return newLegends.HasItems;
		}
	}

	public string GetNewLegend(string prev, string name)
	{
		return newLegends.GetString(prev, name);
	}

	public void SetNewLegend(string prev, string name, string item)
	{
		newLegends.SetString(prev, name, item);
	}
}

public class Languages : SettingsList
{
	/// <summary>
	/// Built once, when the type is first used, from the *.lng files in the Languages folder.
	/// </summary>
	private static Languages languages = new Languages();

	private Languages() : base("Languages", "*.lng")
	{
	}

	public static Language GetLanguage(string name, bool refresh)
	{
		return (Language)languages.GetSettings(name, refresh);
	}

	public static StringCollection Names
	{
		get
		{
			return languages.names;
		}
	}

	public static void SaveNewLegends()
	{
		ArrayList list = languages.settingsList;
		for(int i = 0; i < list.Count; i++)
		{
			((Language)list[i]).SaveNewLegends();
		}
	}

	protected override Settings NewSettings(string path)
	{
		return new Language(path);
	}
}

public abstract class BaseStrings
{
	protected static string SettingsNext = "|";

	public static string AddNextHelp(string item, string help)
	{
		return Common.AddNext(item, help, Common.Enclose(SettingsNext, ' '));
	}

	public static string BaseName(string prev, string name)
	{
		string baseName = BaseStrings.BaseName(name);
		// Leaves name unchanged when its first part is already prev, as with ("Main",
		// "Main.Title"); otherwise joins the two with a dot.
		return (prev == baseName) ? name : BaseStrings.WholeName(prev, name);
	}

	public static string LastName(string prev, string name)
	{
		string baseName = BaseStrings.LastName(prev);
		// Returns prev unchanged when its last part already equals name.
		return (name == baseName) ? prev : BaseStrings.WholeName(prev, name);
	}

	public static string WholeName(string prev, string name)
	{
		return Common.AddNext(prev, name, ".");
	}

	public static bool HasNameParts(string name)
	{
		return !Common.IsEmpty(name) && Common.HasIn(name, '.');
	}

	public static bool GetNextPoint(string name, out int pointIndex)
	{
		pointIndex = (name == null) ? -1 : name.IndexOf('.');
		return pointIndex >= 0;
	}

	public static bool GetLastPoint(string name, out int pointIndex)
	{
		pointIndex = (name == null) ? -1 : name.LastIndexOf('.');
		return pointIndex >= 0;
	}

	/// <summary>
	/// For "A.B.C", BaseName gives "A", PrevName "A.B", NextName "B.C" and LastName "C"; a name
	/// without a dot is returned whole.
	/// </summary>
	public static string BaseName(string name)
	{
		int pos;
		if(!BaseStrings.GetNextPoint(name, out pos))
		{
			return name;
		}
		return Common.Substring(name, pos);
	}

	public static string PrevName(string name)
	{
		int pos;
		if(!BaseStrings.GetLastPoint(name, out pos))
		{
			return name;
		}
		return Common.Substring(name, pos);
	}

	public static string NextName(string name)
	{
		int pos;
		if(!BaseStrings.GetNextPoint(name, out pos))
		{
			return name;
		}
		return name.Substring(pos = pos + 1);
	}

	public static string LastName(string name)
	{
		int pos;
		if(!BaseStrings.GetLastPoint(name, out pos))
		{
			return name;
		}
		return name.Substring(pos = pos + 1);
	}

	public static string NextName(string fullName, string name)
	{
		// Walks the segments and returns what follows the one equal to name, so ("A.B.C", "B")
		// gives "C"; it gives null when no segment matches.
		string next = BaseStrings.NextName(fullName);
		if(BaseStrings.BaseName(fullName) == name)
		{
			return next;
		}
		if(next == fullName)
		{
			return null;
		}
		return BaseStrings.NextName(next, name);
	}

	public static string FromName(string fullName, string name)
	{
		// Returns the remainder starting at the matching segment, so ("A.B.C", "B") gives "B.C";
		// the first segment is never tested, so ("A.B.C", "A") gives null.
		string next = BaseStrings.NextName(fullName);
		if(BaseStrings.BaseName(next) == name)
		{
			return next;
		}
		if(next == fullName)
		{
			return null;
		}
		return BaseStrings.FromName(next, name);
	}

	public static bool IsThisName(string fullName, string name)
	{
		return (BaseStrings.LastName(fullName) == name);
	}

	public static bool HasTheParent(string fullName, string name)
	{
		// Tests every segment except the last, so "A.B.C" has parents "A" and "B" but not "C".
		for(; BaseStrings.HasNameParts(fullName); fullName = BaseStrings.NextName(fullName))
		{
			if(BaseStrings.BaseName(fullName) == name)
			{
				return true;
			}
		}
		return false;
	}

	protected static int NextPartIndex(string item)
	{
		// An empty item or an empty separator gives -1.
		if(Common.HaveEmpty(BaseStrings.SettingsNext, item))
		{
			return -1;
		}
		return item.IndexOf(BaseStrings.SettingsNext);
	}

	public static string SetItemPart(string item)
	{
		string text, text1;
		return BaseStrings.SetItemPart(item, out text, out text1);
	}

	public static string SetItemPart(string item, out string itemText, out string helpText)
	{
		return BaseStrings.SetItemPart(item, item, out itemText, out helpText);
	}

	public static string SetItemPart(string name, string item, out string itemText, out string helpText)
	{
		helpText = null;
		itemText = Common.IfEmpty(item, BaseStrings.LastName(name));
		int pos;
		// Splits at the first separator, so "Open | Opens a file" gives item "Open" and help
		// "Opens a file"; without a separator, itemText is item or, if item is empty, the last
		// part of name.
		if((pos = BaseStrings.NextPartIndex(item)) >= 0)
		{
			itemText = Common.TrimSpacesQuotes(Common.Substring(item, pos));
			helpText = Common.TrimSpacesQuotes(item.Substring(pos = pos + 1));
		}
		return itemText;
	}

	public static string GetAssociated(StringCollection names, string name)
	{
		int index = -1;
		if((name != null) && !Common.IsEmpty(names))
		{
			ArrayList list = ArrayList.Adapter(names);
			// Values sit at odd indexes, so a match there is skipped and the search resumes; in
			// ["A","B","B","x"], "B" is found at 1 and then at 2, giving "x".
			do
			{
				index = list.IndexOf(name, index = index + 1);
			}
			while((index > 0) && ((index % 2) != 0));
		}
		return (index < 0) ? null : names[index + 1];
	}
}

public abstract class FileStrings : BaseStrings
{
	internal static Settings Settings;
	protected static Language language;
	internal static string SettingsName = "";

	public static StringCollection GetStrings(string section)
	{
		// Settings must be assigned first, or this throws NullReferenceException.
		return Settings.GetPairs(section);
	}

	public static string GetString(string name)
	{
		return GetValue((string)null, name);
	}

	public static string GetItemPart(string section, string name)
	{
		string ignored;
		return GetItemPart(section, name, out ignored);
	}

	public static string GetHelpPart(string section, string name)
	{
		string itemHelp;
		GetItemPart(section, name, out itemHelp);
		return itemHelp;
	}

	public static string GetItemPart(string section, string name, out string itemHelp)
	{
		string itemText;
		return BaseStrings.SetItemPart(GetValue(section, name), out itemText, out itemHelp);
	}

	public static string GetValue(string section, string name)
	{
		// The first pass reads only the file (prev null); the second passes that value as prev so
		// an update-file entry can replace it, falling back to the file value when the result is
		// empty.
		string baseValue = GetValue(section, name, null, true);
		string value = GetValue(section, name, baseValue, true);
		return Common.IfEmpty(value, baseValue);
	}

	protected static string GetValue(string section, string parent, string name)
	{
		string baseValue = GetValue(section, parent, name, null);
		string value = GetValue(section, parent, name, baseValue);
		return Common.IfEmpty(value, baseValue);
	}

	private static string GetValue(string section, string parent, string name, string prev)
	{
		if(Common.IsEmpty(name))
		{
			return name;
		}
		string value = null;

		// Tries section joined with each part of parent from last to first, so section "Form" and
		// parent "Panel.Button" try "Form.Button" and then "Form.Panel"; the loop stops once a
		// value is found or PrevName no longer shortens parent.
		for(string curName = null; Common.IsEmpty(value) && (!Common.IsEmpty(parent) && curName != parent); parent = BaseStrings.PrevName(parent))
		{
			value = GetValue(BaseStrings.LastName(section, curName = BaseStrings.LastName(parent)), name, prev, false);
		}
		return Common.IsEmpty(value) ? GetValue(section, name, prev, true) : value;
	}

	private static string GetValue(string section, string name, string prev, bool fromParent)
	{
		if(Common.IsEmpty(name))
		{
			return name;
		}
		string value = GetFromSection(section, name, prev);
		// With fromParent, an empty result is retried in the enclosing section, so "Main.Dialog"
		// is followed by "Main".
		return (fromParent && Common.IsEmpty(value) && BaseStrings.HasNameParts(section)) ? GetValue(BaseStrings.PrevName(section), name, prev, true) : value;
	}

	private static string GetFromSection(string section, string name, string prev)
	{
		if(prev == null)
		{
			return BaseStrings.GetAssociated(GetStrings(section), name);
		}
		// When new legends are disabled or the file value is empty, the file value passed as prev
		// is returned unchanged.
		if(AppConfig.NewLegends && (language != null) && language.HasNewItems && !Common.IsEmpty(prev))
		{
			string fromNew = null;
			// With no section, a dotted name is split, so "Main.Title" is looked up as section
			// "Main" and name "Title".
			if(Common.IsEmpty(section) && BaseStrings.HasNameParts(name))
			{
				section = BaseStrings.PrevName(name);
				name = BaseStrings.LastName(name);
			}

			if(!Common.HaveEmpty(section, name))
			{
				fromNew = GetNewLegend(section, name);
				// Keeps the file value's help text when the new legend has none, so file "Open |
				// Opens a file" with new legend "Ouvrir" gives "Ouvrir" followed by the separator
				// and "Opens a file".
				if(!Common.IsEmpty(fromNew) && (BaseStrings.NextPartIndex(fromNew) < 0) && (BaseStrings.NextPartIndex(prev) >= 0))
				{
					string item, help;
					BaseStrings.SetItemPart(name, prev, out item, out help);
					fromNew = BaseStrings.AddNextHelp(fromNew, help);
				}
			}
			return fromNew;
		}
		return prev;
	}

	public static bool OpenNewItems()
	{
		// Needs a current language; it opens that language's update file in Notepad.
		return Program.OpenFile("notepad.exe", language.NewItemsPath);
	}

	public static void ClearNewItems()
	{
		language.ClearNewItems();
	}

	public static string GetNewLegend(string prev, string name)
	{
		return language.GetNewLegend(prev, name);
	}

	public static void SetNewLegend(string prev, string name, string item)
	{
		language.SetNewLegend(prev, name, item);
	}
}
