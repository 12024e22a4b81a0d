/*
 * Fills an HTML template file with one data item's values in two stages. PrepareAll reads the file
 * and calls PrepareShownNames, which runs the names pass: it finds the label placeholders in the
 * raw lines and replaces each with a written or shown name. The result is kept in theLines, and
 * the value placeholders and method calls are then found in it. PrepareForItem runs the value pass
 * on a fresh copy of theLines for each item: it fills in values, repeats lines for list values and
 * drops lines whose value is empty. Both passes share the lines buffer and the replaced list, so
 * PrepareToFound must reset them before each PrepareForFound.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

internal class ItemTemplate
{
    /// <summary>
    /// Number of lines read from the template file; it bounds the line scan in FindAddString.
    /// </summary>
    private int linesCount;
    /// <summary>
    /// Working buffer of linesCount entries: PrepareToFound copies a source into it,
    /// PrepareForFound edits it in place, and a null entry marks a dropped line.
    /// </summary>
    private string[] lines;
    private string path;
    private string itemName;
    private BaseTemplate baseTemplate;
    /// <summary>
    /// Template file lines as read, trimmed in place when TrimAnyLine is set; they are the source
    /// of the names pass.
    /// </summary>
    private System.Collections.Specialized.StringCollection allLines;

    #region static methods

    // get what has the ID added
    private static string GetRepeatPairs(string name)
    {
        // For a repeated list name, gives the sibling properties whose entries run in step with
        // it; PrepareForFound reads each sibling named on the line and puts its entry at the same
        // index into each repeated copy. Any other name gives null, so the line gets no sibling
        // lists.
        switch (name)
        {
            case "ISNames":
                return "ISPaths,ISNexts";
            case "ISPaths":
                return "ISNames,ISNexts";
            case "ISNexts":
                return "ISNames,ISPaths";
            case "LVItems":
                return "LVNames,LVPaths,LVSpans";
            case "LVNames":
                return "LVItems,LVSpans,LVPaths";
            case "LVPaths":
                return "LVItems,LVNames,LVSpans";
            case "LVSpans":
                return "LVItems,LVNames,LVPaths";
            default:
                return null;
        }
    }

    // get what has the IDs as a property
    private static string GetRepeatIDs(string name)
    {
        // The IS names share one ID property and the LV names share another; any other name is
        // reshaped with Common.NextString and Common.PrevString, and IDs is then appended.
        if (Common.InTheNames(name, "ISNames", "ISPaths", "ISNexts"))
        {
            return "ISPaths";
        }
        else if (Common.InTheNames(name, "LVNames", "LVPaths", "LVSpans", "LVItems"))
        {
            return "LVItems";
        }
        else
        {
            if (name.StartsWith("L"))
            {
                name = Common.NextString(name);
            }
            if (name.EndsWith("s"))
            {
                name = Common.PrevString(name);
            }
            return name + "IDs";
        }
    }

    /// <summary>
    /// Position and length of a placeholder found in a line; in the replaced list the same shape
    /// records where a replacement went and how much longer, or if negative shorter, it made the
    /// line.
    /// </summary>
    private class FoundItem
    {
        public int Line;
        public int Column;
        public int Length;

        public FoundItem(int line, int column, int length)
        {
            this.Line = line;
            this.Column = column;
            this.Length = length;
        }
    }

    #endregion

    /// <summary>
    /// Alternative wordings from GetWrittenName for a name's True and False values, keyed by name.
    /// </summary>
    private NameValueCollection yesNames = new NameValueCollection();
    private NameValueCollection notNames = new NameValueCollection();
    /// <summary>
    /// Template lines after the names pass has replaced the labels; each PrepareForItem starts from
    /// a copy of them, and the foundItems positions refer to them.
    /// </summary>
    private StringCollection theLines = new System.Collections.Specialized.StringCollection();
    /// <summary>
    /// Names already searched in the current pass, so a name listed twice in the pairs is searched
    /// only once.
    /// </summary>
    private StringCollection allNames = new System.Collections.Specialized.StringCollection();
    /// <summary>
    /// Names whose value came out empty for the current item; their lines and the lines of their
    /// labels are dropped.
    /// </summary>
    private StringCollection toRemove = new System.Collections.Specialized.StringCollection();
    /// <summary>
    /// FoundItem entries for replacements already made in the current copy, used by CorrectColumn
    /// to shift later positions.
    /// </summary>
    private ArrayList replaced = new ArrayList();
    /// <summary>
    /// Label positions in allLines, keyed by name plus a digit 0 to 9 in order of discovery.
    /// </summary>
    private ListDictionary foundNames = new ListDictionary();
    /// <summary>
    /// Value and method-call positions in theLines, keyed the same way.
    /// </summary>
    private ListDictionary foundItems = new ListDictionary();

    /// <summary>
    /// The index of each entry selects its branch in PrepareForFound, so the order must not change.
    /// Every name is ten characters long, and the 10 and 12 offsets that cut out the argument rely
    /// on this.
    /// </summary>
    private static readonly string[] methods = new string[] { "HasOneFrom", "HasAnyFrom", "NotOneFrom", "NotAnyFrom", "IShortForm", "IShortTime", "AsLongDate", "GetWeekday" };

    // three set names followed by the item they belong to
    private static readonly string[] itemSets = new string[] { "FSet1", "FSet2", "FSet3", "Films", "VSet1", "VSet2", "VSet3", "Video", "NSet1", "NSet2", "NSet3", "Himen", "PSet1", "PSet2", "PSet3", "Fimen" };

    public ItemTemplate(string itemName, string path, BaseTemplate baseTemplate)
    {
        this.path = path;
        this.itemName = itemName;
        this.baseTemplate = baseTemplate;
        // Sets come in groups of four, and a set name is replaced by the item name that follows
        // it, so FSet2 becomes Films; other names stay as given.
        for (int i = 0; i < itemSets.Length; i += 4)
        {
            if (itemName == itemSets[i] || itemName == itemSets[i + 1] || itemName == itemSets[i + 2])
            {
                this.itemName = itemSets[i + 3];
                break;
            }
        }
        // Loads the file at once, so the template is ready before its first use.
        PrepareAll();
    }

    private static bool HasFilmBase(string itemName)
    {
        return Common.InTheNames(itemName, "Films", "FDone", "FSeen");
    }

    private static bool HasOpenItem(string itemName)
    {
        return itemName == "Video" || HasFilmBase(itemName);
    }

    public void PrepareAll()
    {
        theLines.Clear();
        // Reading the file again discards any earlier trimming and replacements.
        this.allLines = Files.ReadLines(this.path);
        // Every later copy into lines assumes its source has exactly this many entries.
        this.lines = new string[linesCount = allLines.Count];
        PrepareShownNames();
    }

    public void PrepareShownNames()
    {
        int i;
        string prefix = this.itemName;
        BaseTemplate template = this.baseTemplate;
        // Pair lists from the base template, in this order: the common Items set, the item's own
        // set, then FBase for film items and IOpen for Video and film items. The entries alternate
        // between the name a find is stored under and the name handed to GetFullName.
        StringCollection repeats = Arrays.Add(Arrays.Add(new System.Collections.Specialized.StringCollection(), template.GetPairs("Items")), template.GetPairs(prefix));
        if (HasFilmBase(prefix))
        {
            Arrays.Add(repeats, template.GetPairs("FBase"));
        }
        if (HasOpenItem(prefix))
        {
            Arrays.Add(repeats, template.GetPairs("IOpen"));
        }
        foundNames.Clear();
        foundItems.Clear();
        if (Common.IsEmpty(repeats))
        {
            // might be valid
            return;
        }
        // from file all up to second line of each pair
        allNames.Clear();
        i = 0;
        while (i < repeats.Count)
        {
            // Names pass: finds each label placeholder in the raw lines; the two increments use up
            // one pair per call.
            FindAddString(repeats[i++], repeats[i++], false);
        }
        // Copies the raw lines into the buffer and, since there is no data item, replaces each
        // label with its written or shown name.
        PrepareToFound(allLines);
        PrepareForFound(null);
        // from template lines for values found
        theLines.Clear();
        // The labelled template becomes the base for every later item.
        theLines.AddRange(lines);
        // prepare for found name
        allNames.Clear();
        i = 0;
        while (i < repeats.Count)
        {
            // Value pass: finds the value placeholders, this time in the labelled lines.
            FindAddString(repeats[i++], repeats[i++], true);
        }
        foreach (string name in methods)
        {
            // Method calls are searched for by their name followed by an opening parenthesis.
            FindAddString(name, name, true);
        }
        yesNames.Clear();
        notNames.Clear();
        // Collects the yes and not wordings for every name used as a value, so True and False can
        // be replaced later; Common.PrevString turns a key back into its name, as PrepareForFound
        // also does.
        foreach (string name in foundItems.Keys)
        {
            prefix = Common.PrevString(name);
            if (yesNames[prefix] == null)
            {
                GetWrittenName(prefix);
            }
        }
    }

    private void AddFoundItem(ListDictionary items, string name, FoundItem item)
    {
        // Keys run from name0 to name9 and the first free one is taken, so a name found more than
        // ten times keeps only its first ten positions.
        for (int i = 0; i < 10; i++)
        {
            string key = name + i;
            if (!items.Contains(key))
            {
                items.Add(key, item);
                return;
            }
        }
    }

    private void FindAddString(string name, string used, bool forValue)
    {
        if (allNames.Contains(name))
        {
            return;
        }
        allNames.Add(name);
        int thisLineCount = 0;
        int thisColumn = 0;
        StringCollection lineStrings = forValue ? theLines : allLines;
        bool isMethod = forValue && Common.HasIn(methods, name);
        ListDictionary foundItems = forValue ? this.foundItems : foundNames;
        // Methods are matched on their call text; other names are matched on the full placeholder
        // text that the base template builds for the pass.
        string fn = isMethod ? name + '(' : baseTemplate.GetFullName(used, forValue);
        while (thisLineCount < linesCount)
        {
            // With TrimAnyLine set, the names pass trims the raw lines themselves, so the recorded
            // positions and all later copies refer to trimmed text.
            if (baseTemplate.TrimAnyLine && !forValue)
            {
                lineStrings[thisLineCount] = lineStrings[thisLineCount].Trim();
            }
            string stringThisLine = lineStrings[thisLineCount];
            // Searching again from one past each hit finds every occurrence on a line, overlapping
            // ones included; a miss moves to the next line and back to column 0.
            thisColumn = stringThisLine.IndexOf(fn, thisColumn);
            if (thisColumn >= 0)
            {
                // For a call, the length runs through the next closing parenthesis: in x
                // HasOneFrom(a,b) the call starts at column 2 and the parenthesis is at 16, so the
                // length is 15.
                int length = isMethod ? stringThisLine.IndexOf(')', thisColumn) - thisColumn + 1 : fn.Length;
                AddFoundItem(foundItems, name, new FoundItem(thisLineCount, thisColumn++, length));
            }
            else
            {
                thisLineCount++;
                thisColumn = 0;
            }
        }
    }

    private void RemoveEmptyNames()
    {
        ListDictionary names = this.foundNames;
        foreach (string name in toRemove)
        {
            // Drops every label line of each empty name, stopping at the first numbered key that
            // is missing.
            for (int i = 0; i < 10; i++)
            {
                string key = name + i;
                if (!names.Contains(key))
                {
                    break;
                }
                lines[((FoundItem)names[key]).Line] = null;
            }
        }
    }

    public string PrepareForItem(DataItem dataItem)
    {
        // Each item starts from a fresh copy of the labelled lines. Values must be filled in
        // before RemoveEmptyNames, because only then is it known which labels belong to empty
        // names.
        PrepareToFound(theLines);
        PrepareForFound(dataItem);
        RemoveEmptyNames();
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        foreach (string line in lines)
        {
            // With RemoveEmpty set, dropped and empty lines are skipped; otherwise each one still
            // ends with CRLF, and a null line adds only the line break.
            if (!baseTemplate.RemoveEmpty || !Common.IsEmpty(line))
            {
                result.Append(line);
                result.Append("\r\n");
            }
        }
        return result.ToString();
    }

    private string GetWrittenName(string name)
    {
        string yes, not;
        // Asks the base template how the item words this name. When SetItemPart splits the wording
        // into yes and not parts, both are stored for boolean values, and null tells the caller to
        // fall back to GetShownName.
        string wName = baseTemplate.GetWriteName(itemName, name);
        BaseStrings.SetItemPart(name, wName, out yes, out not);
        if (not == null)
        {
            return wName;
        }
        else
        {
            yesNames.Add(name, yes);
            notNames.Add(name, not);
            return null;
        }
    }

    public static string GetShownName(string groupName, string name, bool helpText)
    {
        // Seen is looked up under one of two keys, chosen by the ToBeSeenFilm setting.
        if (name == "Seen")
        {
            name = AppSettings.ToBeSeenFilm ? "BeSeen" : "IsSeen";
        }
        // The lookup falls back from the group's own ItemView section to FBase for film groups,
        // then IOpen for Video and film groups, then the shared Items section, and last the
        // group's Controls section; if none has a value, the name itself is shown.
        string nameValue = FileStrings.GetValue(BaseStrings.WholeName("ItemView", groupName), name);
        if (Common.IsEmpty(nameValue) && HasFilmBase(groupName))
        {
            nameValue = FileStrings.GetValue(BaseStrings.WholeName("ItemView", "FBase"), name);
        }
        if (Common.IsEmpty(nameValue) && HasOpenItem(groupName))
        {
            nameValue = FileStrings.GetValue(BaseStrings.WholeName("ItemView", "IOpen"), name);
        }
        if (Common.IsEmpty(nameValue))
        {
            nameValue = FileStrings.GetValue(BaseStrings.WholeName("ItemView", "Items"), name);
        }
        if (Common.IsEmpty(nameValue))
        {
            nameValue = FileStrings.GetValue(BaseStrings.WholeName("Controls", groupName), name);
        }
        if (Common.IsEmpty(nameValue))
        {
            return name;
        }
        string partFirst, partNext;
        // A stored value may hold a caption and a help text; the help text is returned only when
        // it is asked for and present, otherwise the caption.
        BaseStrings.SetItemPart(nameValue, out partFirst, out partNext);
        if (helpText && !Common.IsEmpty(partNext))
        {
            return partNext;
        }
        return partFirst;
    }

    private int CorrectColumn(int line, int column)
    {
        // Adds the length change of every earlier replacement that lies to the left of the
        // position on the same line. Example: a 6-character placeholder at column 1 replaced by 10
        // characters records +4, so a placeholder found at column 8 is now at column 12.
        foreach (FoundItem foundItem in replaced)
        {
            if (line == foundItem.Line && column > foundItem.Column)
            {
                column += foundItem.Length;
            }
        }
        return column;
    }

    private void PrepareToFound(StringCollection forLines)
    {
        // Resets the per-pass state before PrepareForFound; the source must have as many entries
        // as lines.
        replaced.Clear();
        toRemove.Clear();
        forLines.CopyTo(lines, 0);
    }

    private string GetNextString(string item, string show, int index)
    {
        // Looks at the character just before the insertion point. If it is a single quote, single
        // quotes in the text become double quotes, and the reverse after a double quote, so the
        // inserted text does not close the quoted value; at index 0 nothing changes.
        char start = index > 0 ? show[index - 1] : '-';
        switch (start)
        {
            case '\'':
                return item.Replace('\'', '"');
            case '"':
                return item.Replace('"', '\'');
            default:
                return item;
        }
    }

    // replace ShortText and other methods
    // remove text with empty name
    // replace names for the item
    // replace names by yes
    // replace names or methods by repeated data
    private void PrepareForFound(DataItem dataItem)
    {
        BaseTemplate template = this.baseTemplate;
        string[] lines = this.lines;
        bool forItem = dataItem != null;
        // Without an item this is the names pass over foundNames; with an item it is the value
        // pass over foundItems.
        IDictionaryEnumerator enumerator = (forItem ? foundItems : foundNames).GetEnumerator();
        while (enumerator.MoveNext())
        {
            FoundItem found = (FoundItem)enumerator.Value;
            string name = Common.PrevString((string)enumerator.Key);
            int lineNumber = found.Line;
            // Positions were recorded before any replacement, so insertions made earlier on the
            // same line must be allowed for.
            int column = CorrectColumn(lineNumber, found.Column);
            // Once a name has proved empty, every later occurrence of it drops its line too.
            if (toRemove.Contains(name))
            {
                lines[lineNumber] = null;
            }
            string lineString = lines[lineNumber];
            if (lineString == null) // line was blanked
            {
                continue;
            }
            string newString = null;
            bool isMethod = false;
            int length = found.Length;
            if (forItem)
            {
                int indexMethod = Array.IndexOf(methods, name); // -1 if not
                isMethod = (indexMethod >= 0);
                if (isMethod)
                {
                    // Skips the ten-character method name and the opening parenthesis, and
                    // subtracting 12 leaves only the argument. For HasOneFrom(a,b) at column 2
                    // with length 15, the argument starts at 13 and is 3 characters long: a,b.
                    int startIndex = column + 10 + 1;
                    int substringLength = length - 12;
                    // The bound requires at least one character after the argument; otherwise the
                    // call is handled like an empty field value.
                    if (substringLength > 0 && startIndex + substringLength < lineString.Length)
                    {
                        string parameter = lineString.Substring(startIndex, substringLength);
                        string text;
                        switch (indexMethod)
                        {
                            // The cases follow the order of the methods array; the four test
                            // methods give the template's show or hide text.
                            case 7:
                                text = dataItem.GetWeekday(parameter);
                                break;
                            case 6:
                                text = dataItem.GetLongDate(parameter);
                                break;
                            case 5:
                                text = dataItem.GetShortTime(parameter);
                                break;
                            case 4:
                                text = dataItem.GetShortText(parameter);
                                break;
                            case 3:
                                text = dataItem.NotAnyFrom(parameter) ? template.BooleanShow : template.BooleanHide;
                                break;
                            case 2:
                                text = dataItem.NotOneFrom(parameter) ? template.BooleanShow : template.BooleanHide;
                                break;
                            case 1:
                                text = dataItem.HasAnyFrom(parameter) ? template.BooleanShow : template.BooleanHide;
                                break;
                            default:
                                text = dataItem.HasOneFrom(parameter) ? template.BooleanShow : template.BooleanHide;
                                break;
                        }
                        newString = text;
                    }
                    else
                    {
                        isMethod = false;
                    }
                }
                else
                {
                    // Any other name is read from the data item by that name through
                    // Reflected.GetItemString.
                    newString = Reflected.GetItemString(dataItem, name);
                }
            }
            else
            {
                // Names pass: uses the item's written name, or else the shown name from the
                // language strings.
                newString = GetWrittenName(name);
                if (Common.IsEmpty(newString))
                {
                    newString = GetShownName(itemName, name, false);
                }
            }
            if (Common.IsEmpty(newString))
            {
                // An empty field value drops its line and marks the name, so its labels and later
                // occurrences go too; an empty method result or an empty label leaves the line as
                // it is.
                if (forItem && !isMethod)
                {
                    toRemove.Add(name);
                    lines[lineNumber] = null;
                }
            }
            else
            {
                lineString = lineString.Remove(column, length);
                // A value of - or _ stands for empty text: the placeholder is removed but the line
                // stays.
                if (Common.InTheNames(newString, "-", "_"))
                {
                    newString = "";
                }
                if (forItem)
                {
                    newString = GetNextString(newString, lineString, column);
                    string[] pieces = InName.Lines(newString);
                    int length1 = pieces.Length;
                    bool idWanted = lineString.Contains("(ID)");
                    bool idQuoted = lineString.Contains("'ID'");
                    bool idDoubleQuoted = lineString.Contains("\"ID\"");
                    bool idIsWanted = idWanted || idQuoted || idDoubleQuoted;
                    // The name is used as it is when it starts with L, E or I, or when the value
                    // has one piece and the line asks for no ID; otherwise its L form is looked up
                    // among the repeated names.
                    string nameWithID = Common.StartsWith(name, 'L') || Common.StartsWith(name, 'E') || Common.StartsWith(name, 'I') || length1 == 1 && !idIsWanted
                        ? name : 'L' + name;
                    int index = Array.IndexOf(BaseTemplate.RepeatedNames, nameWithID);
                    // A repeated name turns the line into one copy per non-empty piece, joined by
                    // a separator.
                    if (index >= 0) // a repeated name
                    {
                        string newString1 = null;
                        //--- get separator
                        string separator = template.RepeatedValues[index];
                        if (separator == null)
                        {
                            // Without a separator from the template, the first four repeated names
                            // are joined with nothing and the rest with the RepeatSeparator
                            // setting.
                            separator = index < 4 ? "" : AppSettings.RepeatSeparator;
                        }
                        if (separator == "\t" || separator == "\\t")
                        {
                            int min; int max;
                            // A tab leaves the choice to the pieces: when Common.WithSameLength
                            // holds, its reported minimum is above ToBeSeparated and its maximum
                            // is at most 7, each piece goes on its own line; otherwise they are
                            // joined by a comma and a space.
                            separator = Common.WithSameLength(pieces, out min, out max) && min > AppSettings.ToBeSeparated && max <= 7 ? "\n" : ", ";
                        }
                        // Line breaks in the separator become HTML line breaks.
                        separator = separator.Replace("\n", "<br/>");
                        bool withSeparator = !Common.IsEmpty(separator);
                        //--- get IDs
                        int[] iDs = idIsWanted ? (int[])Reflected.GetProperty(dataItem, GetRepeatIDs(name)) : null;
                        int iDCount = iDs != null ? iDs.Length : 0;
                        //--- get lists of values
                        string[] lists = InName.Split(GetRepeatPairs(name));
                        ListDictionary namesLists = null;
                        if (lists != null)
                        {
                            namesLists = new ListDictionary();
                            foreach (string listName in lists)
                            {
                                if (lineString.Contains(listName))
                                {
                                    // A sibling list is read only when its name appears on the
                                    // line.
                                    namesLists[listName] = Reflected.GetProperty(dataItem, listName);
                                }
                            }
                        }
                        //--- get pieces for lines
                        for (int ind = 0; ind < length1; ind++)
                        {
                            string piece = pieces[ind];
                            if (!Common.IsEmpty(piece))
                            {
                                if (withSeparator && newString1 != null)
                                {
                                    newString1 += separator;
                                }
                                // Each piece gets a whole copy of the line, with the piece in the
                                // placeholder's place.
                                string pieceString = lineString.Insert(column, piece);
                                if (idIsWanted && ind < iDCount)
                                {
                                    int pieceID = iDs[ind];
                                    if (idWanted)
                                    {
                                        pieceString = pieceString.Replace("(ID)", string.Format("({0})", pieceID));
                                    }
                                    if (idQuoted)
                                    {
                                        pieceString = pieceString.Replace("'ID'", string.Format("'{0}'", pieceID));
                                    }
                                    if (idDoubleQuoted)
                                    {
                                        pieceString = pieceString.Replace("\"ID\"", string.Format("\"{0}\"", pieceID));
                                    }
                                }
                                if (namesLists != null)
                                {
                                    foreach (string listName in namesLists.Keys)
                                    {
                                        IList pieceList = (IList)namesLists[listName];
                                        string pieceValue = pieceList[ind].ToString();
                                        int pieceIndex;
                                        // remove as needed
                                        while ((pieceIndex = pieceString.IndexOf(listName)) > 0)
                                        {
                                            // Each sibling name in the copy is replaced by that
                                            // list's entry at the piece's index, with the same
                                            // quote swap as the value.
                                            pieceString = pieceString.Remove(pieceIndex, listName.Length).Insert(pieceIndex, GetNextString(pieceValue, pieceString, pieceIndex));
                                        }
                                    }
                                }
                                if (ind > 0)
                                {
                                    // Copies after the first are trimmed, so the separator joins
                                    // them without indentation.
                                    pieceString = pieceString.Trim();
                                }
                                newString1 += pieceString;
                            }
                        }
                        // The line becomes the joined copies, and it stays null if no piece was
                        // non-empty; this path records nothing in replaced.
                        lines[lineNumber] = newString1;
                        continue;
                    }
                    // change values in the name string
                    bool newValue = newString == "True";
                    if (newValue || newString == "False")
                    {
                        // True and False become the name's yes or not wording. Failing that,
                        // NameBoolean gives BooleanName or nothing, ShowBoolean gives the show or
                        // hide text, and otherwise the localized True or False is used.
                        newString = (newValue ? yesNames : notNames)[name];
                        if (newString == null)
                        {
                            newString =
                              template.NameBoolean ? newValue ? template.BooleanName : "" :
                              template.ShowBoolean ? newValue ? template.BooleanShow : template.BooleanHide :
                              Strings.GetItemText(newValue ? "True" : "False");
                        }
                    }
                    // When Common.TextToHtml does not convert the text at this spot, each CRLF
                    // pair is written as the character reference &#10;.
                    if (!Common.TextToHtml(lineString, column, ref newString))
                    {
                        newString = newString.Replace("\r\n", "&#10;");
                    }
                }
                // insert newString
                lines[lineNumber] = lineString.Insert(column, newString);
                // Records the length change, so CorrectColumn can shift the placeholders further
                // right on this line.
                replaced.Add(new FoundItem(lineNumber, column, newString.Length - length));
            }
        }
    }
}
