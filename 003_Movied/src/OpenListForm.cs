/*
 * Edits the list of external programs used to open items, and builds the command line each one
 * gets. Two static Programs sets are kept. Working is loaded from and saved to POpen.mvl. Showing
 * is the copy being edited, and the open* arrays cache its columns. Show* properties read and
 * write those arrays at showIndex, while Open* properties read and write the editor controls.
 * GetCurrentItem pushes the editor into the arrays and refreshes the list row; SetCurrentItem
 * pulls the selected entry back, or blanks the editor for a new one. OK copies Showing into
 * Working and saves it, while Shift+Cancel copies Working back over Showing. GetLine expands
 * %-tokens in an argument template using a flags mask whose bits match the option boxes.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;

internal class OpenListForm : LeftListForm
{
    static Programs Showing = new Programs();
    internal static Programs Working = new Programs();

    static string[] openNames, openPaths, openArgms;
    static int[] openItems, openChars;
    /// <summary>
    /// Loads Working from disk, copies it into Showing, then caches Showing's column arrays for the
    /// Show* properties.
    /// </summary>
    static OpenListForm()
    {
        Programs save = Showing;
        Working.Load(Paths.GetInnerPath("POpen.mvl"));
        StuffList.Copy(Working, save);
        openNames = save.Names;
        openPaths = save.Paths;
        openArgms = save.Argms;
        openItems = save.Items;
        openChars = save.Chars;
    }

    public static void PepareNames()
    {
        // Looks up the friendly name of each stored program path, stopping at the first empty
        // path.
        foreach (string path in openPaths)
        {
            if (Common.IsEmpty(path))
                return;
            InRegistry.GetFriendName(path);
        }
    }

    /// <summary>
    /// Returns null when the program does not apply to this item, the item cannot be opened, or its
    /// file list is empty. Otherwise it returns openLine with each %p, %e, %d, %r, %a, %n or %t
    /// token replaced. The type letter comes from GroupName's first character through Common.From;
    /// with no item it is 'V' for a bare file path and '\0' otherwise.
    /// </summary>
    public static string GetLine(DataItem dataItem,
        string filePath, string openLine, int flags)
    {
        bool byPath = !Common.IsEmpty(filePath);
        OpenDataItem openItem = dataItem as OpenDataItem;
        string inLine = null;

        char item = (dataItem == null) ? (byPath ? 'V' :
            '\0') : Common.From(dataItem.GroupName);
        bool canMove = InMovie(flags);
        bool canVideo = InVideo(flags);
        bool canHimen = InHimen(flags);
        // The type checks run only when there is a file path or the entry is flagged for at least
        // one type. An 'F' item needs the movie flag unless its group is "Fimen", a 'V' item needs
        // the video flag and an 'H' item needs the himen flag.
        bool canType = (byPath || ((dataItem != null) &&
            (canMove || canVideo || canHimen)));
        bool cVideo = (item == 'V');
        bool cHimen = (item == 'H');
        bool cVideoHimen = (item == 'F') &&
            ((dataItem == null) || (dataItem.GroupName != "Fimen"));

        if (canType)
        {
            if ((cVideoHimen && !canMove) ||
                (cVideo && !canVideo) ||
                (cHimen && !canHimen))
                return null;
        }

        bool justVerb = true;
        int index = 0, len;
        bool forFiles = (cVideoHimen || cVideo || byPath) &&
            ByFiles(flags);
        while (true)
        {
            // Finds the next '%' followed by one of the letters in "pedrant". len receives that
            // letter's position in "pedrant", and the token is two characters long.
            int argp = Common.IndexOfAny(
                openLine, "pedrant", '%', index, out len);
            if (argp < 0)
            {
                // A template with no token at all gets "%a" (or "\"%a\"" when file paths are used
                // without quote flags) put in front, with a space before the rest unless it starts
                // with nothing, a space or '?'. For example, "-fs" becomes "\"%a\" -fs" with argp
                // 1. The loop ends on the next pass without a token.
                if (!justVerb || !canType)
                    break;
                item = Common.From(openLine);
                bool isQuotes = (forFiles && !IQuotes(flags));
                string quotes = isQuotes ? "\"%a\"" : "%a";
                switch (item)
                {
                case '\0':
                case ' ':
                case '?':
                    break;
                default:
                    quotes += " ";
                    break;
                }
                openLine = quotes + openLine;
                argp = isQuotes ? 1 : 0;
                len = "pedrant".IndexOf('a');
            }
            int clen = 2;

            justVerb = false;
            if (canType)
            {
                if (forFiles)
                {
                    if (!byPath)
                    {
                        if (openItem == null || !openItem.CanOpen)
                            return null;
                    }
                    // Characters after the token up to a space or backslash form a suffix appended
                    // to every path and removed with the token. For example, "%a.srt" turns into
                    // the path followed by ".srt".
                    int cend = argp + clen, cpos = cend;
                    while (cpos < openLine.Length)
                    {
                        item = openLine[cpos];
                        if (item == ' ' || item == '\\')
                            break;
                        cpos++;
                    }
                    int cc = cpos - cend;
                    clen += cc;
                    string plus = openLine.Substring(cend, cc);
                    item = ("pedrant")[len];
                    if (OneFile(flags))
                        inLine = IntoQuotes(dataItem, byPath ?
                            filePath : openItem.OpenPath, plus, flags, item);
                    else
                    {
                        // Multi-file mode takes the media paths or the video paths. Playlist mode
                        // writes them to one playlist file and passes its path; otherwise every
                        // path is quoted and joined with spaces.
                        StringCollection files = MediaIn(flags) ?
                            openItem.MediaPaths : openItem.VideoPaths;
                        if (Common.IsEmpty(files))
                            return null;
                        if (Playset(flags))
                        {
                            string writed = MainForm.WritePlaylist(
                                openItem.SafeName, files);
                            inLine = IntoQuotes(dataItem,
                                writed, plus, flags, item);
                        }
                        else
                        {
                            inLine = null;
                            StringEnumerator eFile =
                                files.GetEnumerator();
                            {
                                while (eFile.MoveNext())
                                {
                                    if (!Common.IsEmpty(inLine))
                                        inLine += " ";
                                    inLine += IntoQuotes(dataItem,
                                        eFile.Current, plus, flags, item);
                                }
                            }
                        }
                    }
                }
                else
                    inLine = IntoQuotes(dataItem, filePath, null, flags, 't');
            }
            // Scanning resumes after the inserted text, so a '%' inside a substituted path is
            // never expanded.
            index = argp + Common.Length(inLine);
            openLine = openLine.Remove(argp, clen);
            if (!Common.IsEmpty(inLine))
                openLine = openLine.Insert(argp, inLine);
        }
        return openLine;
    }
    static string IntoQuotes(DataItem dataItem, string path, string plus, int flags, char part)
    {
        // Letters: t gives the title, n the file name, e the extension, d the folder, p the title
        // and r a random name, both in the file's folder; any other letter, including a, keeps the
        // path. The suffix is added before quoting.
        string name = (dataItem != null) ? dataItem.CopyName :
            Path.GetFileNameWithoutExtension(path);
        switch (part)
        {
        case 't':
            path = name;
            break;
        case 'n':
            path = Path.GetFileName(path);
            break;
        case 'e':
            path = Path.GetExtension(path);
            break;
        case 'd':
            path = Path.GetDirectoryName(path);
            break;
        case 'p':
            path = Common.InSameFolder(path, name);
            break;
        case 'r':
            path = Common.InSameFolder(path, Path.GetRandomFileName());
            break;
        case 'o':
        case 'q':
        case 's':
            break;
        }
        return IntoQuotes(path + plus, flags);
    }
    static string IntoQuotes(string item, int flags)
    {
        // Quoting applies only with the quotes bit; the double-quote bit picks '"' over '\''.
        if (IQuotes(flags))
            item = Common.Enclose(item, DQuotes(flags) ? '"' : '\'');
        return item;
    }
    public bool MenuChar
    {
        get { return menuChar.Checked; }
        set { menuChar.Checked = value; }
    }
    public void KeyColor()
    {
        // Black when opening by hot keys is on, otherwise the configured disabled colour.
        openChar.ForeColor = AppSettings.OpenViaHotKeys ?
            Color.Black : AppSettings.DisabledHotKeys;
    }
    public OpenListForm() : base("OpenList")
    {
        prevIndex = -1;
    }
    public override void ApplyLanguage()
    {
        DataItem di = dataItem;
        string cap = Strings.GetCaption(Name);
        if (di != null)
        {
            // Items that cannot be opened get the "ForFiles" note in the caption, matching the
            // text TestIt shows.
            cap = Common.NextAnd(cap, di);
            if (!di.CanOpen)
                cap += Common.EnclosedSet(Strings.GetCaption("ForFiles"));
        }
        Text = cap;

        SetHotKey hotKey = openChar;
        ProgramItem path = openPath;
        openName.Width = path.textItem.Width;
        hotKey.Width = path.browse.Width - 2;
        hotKey.Left = rControl.Width - hotKey.Width;
        Strings.SetToolTip(hotKey, "OpenChar");
    }
    protected override void CreateControls()
    {
        base.CreateControls();

        ForControls ltri, rtri;
        lControl = ltri = new ForControls();
        rControl = rtri = new ForControls();

        LayoutForm.NotLineLayout();

        UserControl btri = items;
        CheckBox check = nextCheck = new NamedBox("MenuChar");
        menuChar = check;
        check.Parent = btri;
        checkNew = Keys.OemQuotes;
        check.CheckAlign = ContentAlignment.MiddleRight;
        check.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        check.Height = check.Width = baseSize + 2;
        check.Left = btri.Width - check.Width;

        StartIn(rtri);

        InputItem ii;
        openName = ii = AddTextItem("OpenName");
        ii.ContentAlign = HorizontalAlignment.Center;
        ii.GetLowerUpper = true;
        SetHotKey sh;
        openChar = sh = new SetHotKey();
        sh.Parent = items;
        sh.Top = ii.Control.Top;
        sh.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        AddLineItem(openPath = new ProgramItem("OpenPath", true));
        openArgs = AddTextItem("OpenArgs");

        forMovie = new NamedBox("ForMovie");
        forVideo = new NamedBox("ForVideo");
        forHimen = new NamedBox("ForHimen");
        useFiles = new NamedBox("UseFiles");
        onlyFile = new NamedBox("OnlyFile");
        addMedia = new NamedBox("AddMedia");
        playList = new NamedBox("PlayList");
        inQuotes = new NamedBox("InQuotes");
        inDouble = new NamedBox("InDouble");

        AddLineItem(new TriControls(forMovie, forVideo, forHimen, itemsStep));
        AddLineItem(new TriControls(useFiles, inQuotes, inDouble, itemsStep));
        AddLineItem(new TriControls(onlyFile, addMedia, playList, itemsStep));

        ltri.Height = rtri.Height = btri.Height;
        StartIn(ltri);

        ViewList view = listView;
        view.WithItemTip = true;
        view.CanMoveItem = true;
        view.CanSortList = false;
        string[] names = new string[] { "OpenName", "OpenPath", "OpenArgs", "OpenFlag", "OpenChar" };
        {
            HorizontalAlignment[] widths = new HorizontalAlignment[5];
            widths[4] = HorizontalAlignment.Center;
            AddListItem(names, widths);
        }

        StartIn(btri);

        AddFillItem(new TwoControls(ltri, rtri, baseSize, baseSize * 3));
        LayoutForm.SetToBottom(ltri);
        LayoutForm.SetToBottom(rtri);

        btnAppend = AddLeftButton("Append", Keys.A);
        btnInsert = AddLeftButton("Insert", Keys.I);
        btnRemove = AddLeftButton("Remove", Keys.D);
        AddButton("TestIt", Keys.T);

        foreach (CheckBox chk in Common.GetCheckBoxes(rtri))
            chk.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
        openPath.ItemChanged += new StateCallback(OpenPath_ItemChanged);

        SetClientSize(Program.LargeFonts ? 777 : 707, playList.Parent);
        view.MinWidth = Program.LargeFonts ? 120 : 110;

        changeHeight = true;
        SetMinSize(50);
    }
    protected override bool ProcessKey(Keys keyCode)
    {
        // Ctrl+R mirrors the Remove button, which is renamed Return while a new entry is being
        // edited. Alt+? toggles the program check, and Alt+. toggles hot-key opening.
        if (!hasAlt && hasControl && keyCode == Keys.R)
        {
            PerformClick(newItem ? "Return" : "Remove");
            return true;
        }
        if (isAlt)
        {
            if (keyCode == Keys.OemQuestion)
            {
                Common.LetChecked(openPath);
                return true;
            }
            if (keyCode == Keys.OemPeriod)
            {
                AppSettings.OpenViaHotKeys = !AppSettings.OpenViaHotKeys;
                KeyColor();
                return true;
            }
        }
        bool clear = (keyCode == Keys.Space);
        // Ctrl+Space clears the hot key; Alt plus any valid key except 5 assigns it. Stored
        // entries are updated at once, and a new entry keeps the key only in the editor until
        // inserted.
        if ((isControl && clear) ||
            (isAlt && keyCode != Keys.D5 &&
            SetHotKey.IsValid(keyCode)))
        {
            OpenChar = (int)(clear ? Keys.None : keyCode);
            if (!newItem)
                ShowChar = OpenChar;
            SetListViewItem();
            return true;
        }
        return base.ProcessKey(keyCode);
    }
    protected override bool ProceedOK()
    {
        // Commits pending edits first, so each button below sees the current values.
        GetCurrentItem();
        bool result = false;
        switch (clickedButton)
        {
        case "TestIt":
            string open = OpenPath;
            string file = GetLine(dataItem, null, OpenArgs, OpenItem);
            // Shift+TestIt launches the program when a path and a command line exist; otherwise
            // the command line is only shown.
            if (isShift && !Common.IsEmpty(open) && file != null)
                Program.StartProcess(open, file);
            else
                Common.ShowInfo("CommandLine",
                    open, (file != null || dataItem.CanOpen) ? file :
                    Strings.GetCaption("ForFiles"));
            break;
        case "OK":
            // OK on a new entry inserts it and keeps the dialog open. OK on an existing one saves,
            // and Shift+OK saves without closing.
            result = !newItem && !isShift;
            if (newItem)
                InsertItem(true);
            else
            {
                StuffList.Copy(Showing, Working);
                Working.Save(Paths.GetInnerPath("POpen.mvl"));
            }
            break;
        case "Return":
            ToPreviousItem();
            break;
        case "Remove":
            RemoveListItem();
            break;
        case "Append":
            InsertItem(true);
            break;
        case "Insert":
            InsertItem(false);
            break;
        }
        if (!newItem)
        {
            InListView();
            SetCurrentItem();
        }
        return result;
    }
    protected override bool ProceedCancel()
    {
        // While a new entry is being edited and entries exist, Cancel returns to the previous
        // entry instead of closing. Shift+Cancel restores Showing from Working and reloads the
        // list, keeping the dialog open.
        bool toPrev = newItem && (ItemsCount != 0);
        bool escape = (!isShift && !toPrev);
        if (toPrev)
            ToPreviousItem();
        else if (isShift && !escape)
        {
            StuffList.Copy(Working, Showing);
            ResetItems();
        }
        InListView();
        return escape;
    }
    protected override void ActivateSelected(object item)
    {
        PerformClick("TestIt");
    }
    protected override void FillItems()
    {
        showIndex = 0;
        // showIndex advances only when a row is added, so after the first empty name every later
        // call checks the same slot, and filling stops there. It ends at -1 so no entry is
        // current.
        for (int no = 0; no < openNames.Length; no++)
        {
            if (AddListViewItem())
                showIndex++;
        }
        showIndex = -1;
    }
    protected override bool DeleteListItem(int index)
    {
        if (index < 0)
            return false;
        Showing.RemoveFromList(index);
        return true;
    }
    protected override bool MoveInListItem(int index, bool down)
    {
        if (!DeleteListItem(index))
            return false;
        // Re-inserts the entry one slot up or down using the editor's values, which GetCurrentItem
        // keeps in step with the entry.
        Showing.Insert(showIndex = prevIndex =
            index + (down ? 1 : -1), OpenName,
            OpenPath, OpenArgs, OpenItem, OpenChar);
        return true;
    }
    void OpenPath_ItemChanged(object state)
    {
        // Naming an entry after its program only when the name box is empty keeps a user-typed
        // name.
        if (openName.IsEmpty)
            OpenName = openPath.ItemName;
        GetCurrentItem();
    }
    void CheckBox_CheckedChanged(object sender, EventArgs ea)
    {
        // Ignored while a selection is loaded or an entry moves, so those programmatic check
        // changes are not written back.
        if (!selectedChanged && !inMoving)
        {
            UpdateChecks();
            GetCurrentItem();
        }
    }
    void ToPreviousItem()
    {
        // Goes back to where an insert started, or to the last entry when appending.
        SelectedIndex = (prevIndex >= 0) ? prevIndex : ItemsCount - 1;
        listView.CanUnselect = false;
        SetCurrentItem();
        InListView();
    }
    /// <summary>
    /// Re-entry guard: changing Checked inside UpdateChecks raises CheckedChanged again.
    /// </summary>
    bool updateChecks;
    string ShowName
    {
        get { return openNames[showIndex]; }
        set { openNames[showIndex] = value; }
    }
    string ShowPath
    {
        get { return openPaths[showIndex]; }
        set { openPaths[showIndex] = value; }
    }
    string ShowArgs
    {
        get { return openArgms[showIndex]; }
        set { openArgms[showIndex] = value; }
    }
    int ShowItem
    {
        get { return openItems[showIndex]; }
        set { openItems[showIndex] = value; }
    }
    int ShowChar
    {
        get { return openChars[showIndex]; }
        set { openChars[showIndex] = value; }
    }
    string PathName { get { return InRegistry.GetFriendName(ShowPath); } }
    string CharChar { get { return Common.GetString(Convert.ToChar(ShowChar)); } }
    string OpenName
    {
        get { return openName.Text; }
        set { openName.Text = value; }
    }
    string OpenPath
    {
        get { return openPath.Item; }
        set { openPath.Item = value; }
    }
    string OpenArgs
    {
        get { return openArgs.Text; }
        set { openArgs.Text = value; }
    }
    int OpenChar
    {
        get { return openChar.Item; }
        set { openChar.Item = value; }
    }
    // on control
    int OpenItem
    {
        get { return Common.GetChecks(rControl); }
        set { Common.SetChecks(rControl, value); }
    }
    protected override void GetCurrentItem()
    {
        // New entries and indexes outside 0–63 are not written; 64 is also the list size limit in
        // SetCurrentItem.
        if (!newItem && (showIndex >= 0) && (showIndex < 64))
        {
            ShowName = OpenName;
            ShowPath = OpenPath;
            ShowArgs = OpenArgs;
            ShowChar = OpenChar;
            ShowItem = OpenItem;
            SetListViewItem();
        }
    }
    protected override void SetCurrentItem()
    {
        showIndex = SelectedIndex;
        // No selection means a new entry. insert is set when prevIndex marks a slot, and otherwise
        // the new entry is appended.
        bool isNew = (newItem = showIndex < 0);
        insert = (prevIndex >= 0);

        LineItem.InSetItems = true;
        if (isNew)
        {
            OpenName = null;
            OpenPath = null;
            OpenArgs = "%a";
            OpenChar = 0;
            // A new entry keeps only bit 0 of the option mask; every type and file option is
            // cleared.
            OpenItem &= 1;
            SelectControl(openName);
        }
        else
        {
            OpenName = ShowName;
            OpenPath = ShowPath;
            OpenArgs = ShowArgs;
            OpenChar = ShowChar;
            OpenItem = ShowItem;
        }

        bool limit = ItemsCount >= 64;
        Strings.ChangeName(btnRemove, isNew ? "Return" : "Remove");
        // At 64 entries both are disabled. While a new entry is pending, only the button for its
        // mode (append or insert) stays enabled to confirm it.
        btnAppend.Enabled = !limit && (!isNew || !insert);
        btnInsert.Enabled = !limit && (!isNew || insert);
        btnRemove.Visible = (!isNew || (ItemsCount != 0));
        LineItem.InSetItems = false;
        UpdateChecks();
    }
    void UpdateChecks()
    {
        if (updateChecks)
            return;
        updateChecks = true;

        CheckBox byFiles = useFiles;
        CheckBox onFile = onlyFile;
        CheckBox playset = playList;
        // Option dependencies: files need movie or video, double quotes need quotes, and one-file
        // needs files and no playlist. Media and playlist need files without one-file, and a
        // disabled box is also unchecked.
        if (!(byFiles.Enabled = forMovie.Checked || forVideo.Checked))
            byFiles.Checked = false;
        if (!(inDouble.Enabled = inQuotes.Checked))
            inDouble.Checked = false;
        if (!(onFile.Enabled = byFiles.Checked))
            onFile.Checked = false;

        bool more = (byFiles.Checked && !onFile.Checked);
        if (!(addMedia.Enabled = more))
            addMedia.Checked = false;
        if (!(playset.Enabled = more))
            playset.Checked = false;
        if (!(onFile.Enabled = byFiles.Checked && !playset.Checked))
            onFile.Checked = false;

        updateChecks = false;
    }
    void InsertItem(bool append)
    {
        ViewList list = listView;
        // From an existing entry this enters new-entry mode by clearing the selection and
        // remembering the slot. From a new entry with a name it inserts into Showing and selects
        // the new row.
        if ((list.CanUnselect = !newItem))
        {
            prevIndex = (append ? -1 : showIndex);
            SelectedIndex = -1;
        }
        else if (!openName.IsEmpty)
        {
            showIndex = Showing.Insert(prevIndex, OpenName,
                OpenPath, OpenArgs, OpenItem, OpenChar);
            AddListViewItem();
            list.SetColumnsWidth();
            SelectedIndex = showIndex;
        }
    }
    /// <summary>
    /// Bits 1–9 follow the order in which the nine option boxes are added in CreateControls.
    /// </summary>
    static bool InMovie(int item) { return Common.HasBit(item, 1); }
    static bool InVideo(int item) { return Common.HasBit(item, 2); }
    static bool InHimen(int item) { return Common.HasBit(item, 3); }
    static bool ByFiles(int item) { return Common.HasBit(item, 4); }
    static bool IQuotes(int item) { return Common.HasBit(item, 5); }
    static bool DQuotes(int item) { return Common.HasBit(item, 6); }
    static bool OneFile(int item) { return Common.HasBit(item, 7); }
    static bool MediaIn(int item) { return Common.HasBit(item, 8); }
    static bool Playset(int item) { return Common.HasBit(item, 9); }

    /// <summary>
    /// Joins the captions of the file-related options set in the mask.
    /// </summary>
    public string GetItemFlags(int openItem)
    {
        string line = null;
        if (ByFiles(openItem))
            line = Common.AddNext(line, useFiles.Text);
        if (OneFile(openItem))
            line = Common.AddNext(line, onlyFile.Text);
        if (MediaIn(openItem))
            line = Common.AddNext(line, addMedia.Text);
        if (Playset(openItem))
            line = Common.AddNext(line, playList.Text);
        return line;
    }
    /// <summary>
    /// Letter code for the list column: m, v, p, f, then d or q (double wins), o, a and u. For
    /// example, movie + files + quotes gives "mfq". "!" is added when Common.WrongPath rejects the
    /// path.
    /// </summary>
    string GetItemFlags()
    {
        string line = null;
        int item = ShowItem;
        if (InMovie(item))
            line += 'm';
        if (InVideo(item))
            line += 'v';
        if (InHimen(item))
            line += 'p';
        if (ByFiles(item))
            line += 'f';
        if (DQuotes(item))
            line += 'd';
        else if (IQuotes(item))
            line += 'q';
        if (OneFile(item))
            line += 'o';
        if (MediaIn(item))
            line += 'a';
        if (Playset(item))
            line += 'u';
        if (Common.WrongPath(ShowPath))
            line = Common.Spaced(line, "!");
        return line;
    }
    bool AddListViewItem()
    {
        int index = showIndex;
        // Rejects slots outside 0–63 and entries with no name; FillItems counts on this false
        // result.
        if (index < 0 || index > 63 || Common.IsEmpty(ShowName))
            return false;

        ListViewItem item = listView.InsertItem(index, ShowName);
        ViewList.AddSubItem(item, PathName);
        ViewList.AddSubItem(item, ShowArgs);
        ViewList.AddSubItem(item, GetItemFlags());
        ViewList.AddSubItem(item, CharChar);
        item.ToolTipText = ShowPath;
        return true;
    }
    void SetListViewItem()
    {
        if (!newItem)
        {
            ListViewItem item = listView[showIndex];
            if (item != null)
            {
                ViewList.SetSubItemText(item, 1, ShowName);
                ViewList.SetSubItemText(item, 2, PathName);
                ViewList.SetSubItemText(item, 3, ShowArgs);
                ViewList.SetSubItemText(item, 4, GetItemFlags());
                ViewList.SetSubItemText(item, 5, CharChar);
                item.ToolTipText = ShowPath;
            }
        }
    }
    ForControls lControl;
    ForControls rControl;
    Button btnAppend;
    Button btnInsert;
    Button btnRemove;

    InputItem openName, openArgs;
    SetHotKey openChar;
    ProgramItem openPath;
    CheckBox menuChar, forMovie, forVideo, forHimen;
    CheckBox useFiles, onlyFile, addMedia, playList;
    CheckBox inQuotes, inDouble;

    int showIndex, prevIndex;
    bool newItem, insert;
    internal DataItem dataItem;
}
