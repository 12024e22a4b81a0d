/*
 * Edits records in four groups of data pages, each group an ItemPages tab control, switched from a
 * tool line whose Films, Video, Himen and Fimen buttons and Ctrl shortcuts call SelectGroup.
 * Changes to the shared Current values reach the pages through Current_IsChanged and ForPages. A
 * second tool line and the position label let the user step through the selected page's ViewList,
 * open the current item, or copy a film link between the Films and Video pages. Save, Undo and
 * Back act on the selected page, or with Shift on every page shown so far, through
 * ForEachDataPage. An item handed to EditItem waits in dataItem until OnLoad or the next
 * MoveToItem on its table selects it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

class CardsForm : TabPagesForm
{
    /// <summary>
    /// Shows the selected table's record number and count, formatted with forItem; a left click
    /// steps to the next record, a Ctrl+click to the previous one.
    /// </summary>
    private Label position;
    private ToolLine openItem;
    private DataItem dataItem;
    /// <summary>
    /// Set while Current_IsChanged pushes a change to the pages, so Current changes made in
    /// response to it are not handled a second time.
    /// </summary>
    private bool setCurrent;
    /// <summary>
    /// Passed to ForEachDataPage only for Undo, so the data table's changes are rejected before the
    /// page cancels its edit; Back leaves it out.
    /// </summary>
    private ForSaveData rejectChanges;
    /// <summary>
    /// Format taking the one-based position and the count; it must be set by ApplyLanguage before
    /// EnableMoveButtons runs, since string.Format rejects a null format.
    /// </summary>
    private string forItem;

    /// <summary>
    /// These values are read from Current on each access; the form keeps no copy of them.
    /// </summary>
    public int MovieID { get { return Current.GetInt32("MovieID"); } }
    public int VideoID { get { return Current.GetInt32("VideoID"); } }
    public int FriendID { get { return Current.GetInt32("FriendID"); } }
    public int PersonID { get { return Current.GetInt32("PersonID"); } }
    public int ActionID { get { return Current.GetInt32("ActionID"); } }
    public string MovieName { get { return Current.GetString("MovieName"); } }
    public string VideoName { get { return Current.GetString("VideoName"); } }
    public string PersonName { get { return Current.GetString("PersonName"); } }
    private DataPage SelectedData { get { return (DataPage)SelectedPage; } }
    public bool IsNewItem { get { return SelectedData.IsNewItem; } }
    /// <summary>
    /// While the SyncFilm check box is checked, EnableItemButtons keeps SetItem disabled.
    /// </summary>
    private bool SyncMovie { get { return buttons.Checked; } }

    private DataPage GetDataPage(int index, string name)
    {
        return (DataPage)tabControls[index].TabPages[name];
    }

    /// <summary>
    /// The group names fill the tabControls slots in this order in CreateControls, giving
    /// groupIndex 0 Films, 1 Video, 2 Himen, 3 Fimen.
    /// </summary>
    public CardsForm() : base("Cards", "Films", "Video", "Himen", "Fimen")
    {
        Icon = Resources.GetIcon("Cards");
        AllowDrop = true;
        groupName = "Films";
        rejectChanges = DataTables.RejectChanges;
    }
    
    /// <summary>
    /// The item stays in dataItem until OnLoad or MoveToItem selects it.
    /// </summary>
    public void EditItem(DataItem dataItem)
    {
        this.dataItem = dataItem;
        RequestValues();
    }
    
    protected override void CreateControls()
    {
        base.CreateControls();
        // openItem and this.toolLine must already exist here, as both are built in CreateToolBar;
        // the local toolLine is the OpenItem strip, this.toolLine the main one.
        ToolLine toolLine = openItem;
        UserControl baseControl = controls;
        Label position;
        
        this.position = position = new Label();
        position.Parent = baseControl;
        position.TextAlign = ContentAlignment.MiddleLeft;
        // Centres the label vertically in the strip, two pixels lower.
        position.Top = (baseControl.Height - position.Height) / 2 + 2;
        // The label fills the space left of both tool lines; with Left|Right anchoring it
        // stretches on resize while the right-anchored OpenItem strip stays beside the main tool
        // line.
        position.Width = baseControl.Width - this.toolLine.Width - toolLine.Width - 2;
        position.MouseClick += Position_Clicked;
        toolLine.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        position.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        toolLine.Left = this.toolLine.Left - toolLine.Width;
        toolLine.Parent = baseControl;
        
        // This slot order fixes the groupIndex values tested throughout the form.
        ItemPages[] tabControls = this.tabControls;
        tabControls[0] = new FilmsPages();
        tabControls[1] = new VideoPages();
        tabControls[2] = new HimenPages();
        tabControls[3] = new FimenPages();

        foreach (ItemPages pages in tabControls)
        {
            pages.Parent = this.baseControl;
            pages.SelectedIndexChanged += SelectedPageChanged;
        }
        TableButtons buttons;
        // The SyncFilm check box; its state is pushed to the pages by SyncItem_Changed and read
        // through SyncMovie.
        this.buttons = buttons = new TableButtons("SyncFilm");
        buttons.Parent = this.baseControl;
        buttons.ButtonClicked += Button_Clicked;
        buttons.CheckChanged += SyncItem_Changed;
    }

    /// <summary>
    /// Shows or hides the Fimen button by the ActionItems setting, counting it out of shownGroups
    /// when hidden, and moves both tool lines to stay right-aligned. With the button hidden the
    /// main line starts 24 pixels further right, and the OpenItem line follows 2 pixels to its
    /// left.
    /// </summary>
    public void SetActionItems()
    {
        ToolLine toolLine = this.toolLine;
        bool toShow = AppSettings.ActionItems;
        toolLine.ShowButton("Fimen", toShow);
        shownGroups = groupNames.Length;

        if (!toShow)
        {
            shownGroups--;
        }
        toolLine.Left = controls.Width + (toShow ? 0 : 24) - toolLine.Width;
        openItem.Left = toolLine.Left - openItem.Width - 2;
        
        // A hidden Fimen group cannot stay selected, so the form falls back to Films.
        if (groupIndex == 3)
        {
            SelectGroup("Films");
        }
    }
    
    /// <summary>
    /// Copies a film link between the Films and Video groups: GetFromPage picks the source page,
    /// its FilmID is read, and the page GetFromPage returns for the opposite shift is synced to it.
    /// Example: on the Films pages without Shift, the FilmID comes from the Video page and the
    /// Films page moves to that film. With Alt the FilmID is read from the Films page instead, and
    /// after confirmation the film link of the selected media page, or else the Video page, is
    /// cleared.
    /// </summary>
    private void SetItem_Clicked(bool shift)
    {
        bool alt = Common.IsAlt;
        // Holding Shift inverts the request, so Ctrl+. (shift true) pressed with Shift acts like
        // Ctrl+, (shift false).
        shift = Common.IsShift ^ shift;
        int index;
        string name;

        if (GetFromPage(out name, out index, shift))
        {
            if (alt)
            {
                index = 0;
                name = "Films";
            }
            
            int itemID = GetDataPage(index, name).GetItemID("FilmID");
            
            // Nothing happens when the source page has no film, that is a FilmID of 0 or less.
            if (itemID > 0)
            {
                if (alt)
                {
                    MediaBasePage page = SelectedData as MediaBasePage;
                    
                    if (page == null || !page.WithItem)
                    {
                        page = (MediaBasePage)GetDataPage(1, "Video");
                    }
                    if (page.WithItem && Common.AskFor("SetToFilm", page.currentName, MovieName))
                    {
                        page.ChangeFilmID(null);
                    }
                }
                else
                {
                    GetFromPage(out name, out index, !shift);
                    GetDataPage(index, name).SyncToItem("FilmID", itemID);
                }
                EnableItemButtons();
            }
        }
    }
    
    /// <summary>
    /// Returns false with no page outside the Films and Video groups. Otherwise it picks Video
    /// (index 1) on Films without shift or on Video with shift, and Films (index 0) in the other
    /// two cases, so shift false names the other group and shift true the current one.
    /// </summary>
    private bool GetFromPage(out string pageName, out int fromIndex, bool shift)
    {
        if (!FilmOrVideoPages)
        {
            pageName = null;
            fromIndex = 0;
            return false;
        }
        if (IsFilmsPages && !shift ||
            shift && IsVideoPages)
        {
            fromIndex = 1;
            pageName = "Video";
        }
        else
        {
            fromIndex = 0;
            pageName = "Films";
        }
        return true;
    }
    
    /// <summary>
    /// Goes back to page 0 from any Films or Himen page, but from Video or Fimen only when a page
    /// past index 1 is selected; &amp;&amp; binds before ||, so the index test applies only to the
    /// second pair.
    /// </summary>
    private void ToTheFirstPage()
    {
        string name = tabControl.Name;
        if (Common.InTheNames(name, "Films", "Himen") ||
            Common.InTheNames(name, "Video", "Fimen") && tabControl.SelectedIndex > 1)
        {
            ToThePage(0);
        }
    }

    private void ToThePage(int index)
    {
        if (tabControl.SelectedIndex != index)
        {
            tabControl.SelectedIndex = index;
        }
    }
    
    /// <summary>
    /// The selected page's edits are saved before the new record is added, and the buttons are then
    /// refreshed, which turns off the move buttons and NewItem for the new record.
    /// </summary>
    private void NewItem_Clicked()
    {
        ToTheFirstPage();
        DataPage selectedData = SelectedData;
        selectedData.SaveInPageEdit();
        selectedData.AddNewRecord();
        EnableItemButtons();
    }

    private void ForItem_Clicked(bool fromTool)
    {
        SelectedData.OpenCurrentItem(fromTool);
    }

    private void SyncItem_Changed(string name)
    {
        ForPages("SyncMovie", SyncMovie);
    }
    
    private void Position_Clicked(object sender, MouseEventArgs ea)
    {
        if (ea.Button == MouseButtons.Left)
        {
            MoveToItem(Common.IsControl ? -1 : +1);
        }
    }

    /// <summary>
    /// Records the new page name for IsMediaPage and IsActionPage. For Films and Himen (groups 0
    /// and 2) it stops there. For Fimen it first tells the main form which list to show, and for
    /// Video and Fimen it shows the check box only on the Media or FDone page and refreshes the
    /// tool buttons.
    /// </summary>
    private void SelectedPageChanged(object sender, EventArgs ea)
    {
        if (tabControl.SelectedTab != null)
        {
            pageName = SelectedName;

            switch (groupIndex)
            {
                case 0:
                case 2: return;
                case 3: SelectMainFormGroup(); break;
            }
            buttons.ShowCheck = IsMediaPage || IsActionPage;
            EnableToolButtons();
        }
    }
    
    /// <summary>
    /// Reacts only after loading, outside its own updates, and never to the Sender key itself.
    /// Every change sent by Cards counts, but from MainList only keys starting with Movie or
    /// Person. Sort keys refresh the move buttons only; ID and Name keys are pushed to the pages;
    /// every other key that passes refreshes the title.
    /// </summary>
    private void Current_IsChanged(string name)
    {
        string sender = Current.GetString("Sender");

        if (isLoaded && !setCurrent && name != "Sender")
        {
            if (sender == "Cards" || sender == "MainList" && Common.HasAsPrefix(name, "Movie", "Person"))
            {
                setCurrent = true;
                
                if (name.StartsWith("Sort"))
                {
                    EnableMoveButtons();
                }
                else
                {
                    if (name.EndsWith("ID") || name.EndsWith("Name"))
                    {
                        ForPages(name);
                        EnableItemButtons();
                    }
                    SetFormTitle();
                }
                setCurrent = false;
            }
        }
    }

    /// <summary>
    /// Pushes the name key and then the ID key for one kind of item, for example MovieName and then
    /// MovieID.
    /// </summary>
    private void SeForName(string name)
    {
        ForPages(name + "Name");
        ForPages(name + "ID");
    }
    
    protected override bool CreateToolBar()
    {
        ToolLine toolLine;
        this.toolLine = toolLine = new ToolLine("CardTool");
        toolLine.imagesNames = new string[]
        {
            "SetItem",
            "NewItem",
            "First",
            "Prev",
            "Next",
            "Last",
            "Films",
            "Video",
            "Himen",
            "Fimen"
        };
        toolLine.CreateButtons("CardBarImg");
        // The numbers 6 and 4 match the position and count of the four group buttons in
        // imagesNames, the ones ForSelectGroup pushes as the Pages group.
        toolLine.SetGroupName("Pages", 6, 4);
        
        ToolLine toolLine2;
        this.openItem = toolLine2 = new ToolLine("OpenItem");
        toolLine2.imagesNames = Common.GetArray("OpenItem");
        toolLine2.CreateButtons("OpenSetImg");
        
        return true;
    }

    protected override void EnableToolButtons()
    {
        openItem.ShowButton("OpenItem", CanOpenItemPages);
        EnableItemButtons();
    }

    private void EnableItemButtons()
    {
        int index;
        string name;

        // SetItem is enabled only for a saved record with SyncFilm off, in the Films or Video
        // group, when the other group's page, as chosen by GetFromPage without shift, has an item.
        toolLine.EnableButton("SetItem", !IsNewItem && !SyncMovie && FilmOrVideoPages && GetFromPage(out name, out index, false) && GetDataPage(index, name).HasItem);
        EnableMoveButtons();
        EnableOpenButton();
    }

    /// <summary>
    /// Enables navigation from the selected table's position in its ViewList and writes the
    /// position label. For a new record, index is set to count, so with 5 items the label gets 6
    /// and 5 and all four move buttons are off. For the first of 5 saved items, First and Prev are
    /// off while Next and Last are on.
    /// </summary>
    public void EnableMoveButtons()
    {
        ToolLine toolLine = this.toolLine;
        int index;
        IList list = ViewList.GetItemList(SelectedData.tableName, out index);
        int count = list.Count;
        bool notNew = !IsNewItem;
        
        if (!notNew)
        {
            index = count;
        }
        bool hasPrev = notNew && index > 0;
        bool hasNext = notNew && index < count - 1;
        
        toolLine.EnableButton("First", hasPrev);
        toolLine.EnableButton("Prev", hasPrev);
        toolLine.EnableButton("Next", hasNext);
        toolLine.EnableButton("Last", hasNext);
        toolLine.EnableButton("NewItem", notNew);
        position.Text = string.Format(forItem, index + 1, count);
    }

    /// <summary>
    /// Delta 0 means first, -1 previous, 1 next and 2 last, passed on to ViewList.GetNextSetItem
    /// together with the Shift state. Larger values, which ProcessKey sends for Alt+PageUp,
    /// PageDown, Left and Right, return false so the key is handled further on. A pending EditItem
    /// item for this table is jumped to once, whatever the delta. Otherwise true is returned even
    /// when no move was made.
    /// </summary>
    private bool MoveToItem(int delta)
    {
        if (delta > 2)
        {
            return false;
        } 
        DataItem dataItem = this.dataItem;
        string name = SelectedData.tableName;
        int itemID = 0;

        if (dataItem != null && VideoDatabase.MapTableName(dataItem.GroupName) == name)
        {
            itemID = dataItem.ItemID;
            this.dataItem = null;
        }
        else
        {
            int index;
            IList list = ViewList.GetItemList(name, out index);
            int newIndex = ViewList.GetNextSetItem(name, delta, Common.IsShift);

            if (newIndex >= 0 && newIndex != index)
            {
                // The list holds item IDs; a negative result or the current index leaves itemID at
                // 0, and nothing is synced.
                itemID = (int)list[newIndex];
            }
        }
        if (itemID != 0)
        {
            SelectedData.SyncToItem(itemID);
            EnableItemButtons();
        }
        return true;
    }
    
    private bool IsFilmsPages { get { return groupIndex == 0; } }
    private bool IsVideoPages { get { return groupIndex == 1; } }
    private bool IsMediaPage { get { return pageName == "Media"; } }
    private bool IsActionPage { get { return pageName == "FDone"; } }
    private bool FilmOrVideoPages { get { return IsFilmsPages || IsVideoPages; } }
    private bool CanOpenItemPages { get { return FilmOrVideoPages || IsActionPage; } }

    /// <summary>
    /// Whatever the name, only the Video page is told that its item changed.
    /// </summary>
    public override void UpdateView(string name)
    {
        GetDataPage(1, "Video").ItemIsChanged();
    }
    
    public void EnableOpenButton()
    {
        // Outside Films, Video and the FDone page, the OpenItem button is left as it is;
        // EnableToolButtons has already set ShowButton to false for it there.
        if (CanOpenItemPages)
        {
            openItem.EnableButton("OpenItem", !IsNewItem && SelectedData.CanOpenCurrentItem);
        }
    }
    
    /// <summary>
    /// Handles the static ToolLine.ButtonClicked event as well as shortcut tags from ProcessKey.
    /// The last part of the name is the tag, and a tag enabled in neither of this form's tool lines
    /// is ignored, so a disabled button also blocks its key.
    /// </summary>
    private void ToolButton_Clicked(string name)
    {
        string tag = BaseStrings.LastName(name);

        if (!toolLine.IsEnabled(tag) && !openItem.IsEnabled(tag))
        {
            return;
        }
        switch (tag)
        {
            case "First":   MoveToItem(0); break;
            case "Prev":    MoveToItem(-1); break;
            case "Next":    MoveToItem(1); break;
            case "Last":    MoveToItem(2); break;
            case "NewItem": NewItem_Clicked(); break;
            case "OpenItem":ForItem_Clicked(true); break;
            case "SetItem": SetItem_Clicked(false); break;
            // The remaining tags are the group buttons, Films to Fimen.
            default:        SelectGroup(tag); break;
        }
    }
    
    /// <summary>
    /// Maps names that are pages rather than groups: FSeen opens the FPlus page of Films, and FDone
    /// opens the FDone page of Fimen.
    /// </summary>
    protected override void ForSelectGroup(ref string groupName, ref string pageName)
    {
        if (groupName == "FSeen")
        {
            pageName = "FPlus";
            groupName = "Films";
        }
        else if (groupName == "FDone")
        {
            pageName = "FDone";
            groupName = "Fimen";
        }
    }

    /// <summary>
    /// After a group is selected, its button is pushed, the main form's list follows, and the check
    /// box shows only on the Media or FDone page.
    /// </summary>
    protected override void ForSelectGroup()
    {
        toolLine.SetPushed(groupName, "Pages");
        SelectMainFormGroup();
        buttons.ShowCheck = IsMediaPage || IsActionPage;
    }

    /// <summary>
    /// Only while visible: the main form shows the FDone list on that page, and the group's list
    /// otherwise.
    /// </summary>
    private void SelectMainFormGroup()
    {
        if (Visible)
        {
            MainBase.TheForm.CurrentList = IsActionPage ? pageName : groupName;
        }
    }

    private void EndDataPageEdit(DataPage dataPage)
    {
        dataPage.EndInPageEdit();
    }

    private void SaveDataPageEdit(DataPage dataPage)
    {
        dataPage.SaveInPageEdit();
    }

    private void CancelDataPageEdit(DataPage dataPage)
    {
        dataPage.CancelCurrentEdit();
    }
    
    /// <summary>
    /// With undo true (Undo, Ctrl+Shift+B) the data table's changes are also rejected before the
    /// edit is cancelled; with false (Back, Ctrl+B) only the edit is cancelled.
    /// </summary>
    private void UndoChanges(bool undo)
    {
        ForEachDataPage(CancelDataPageEdit, undo ? rejectChanges : null, false);
    }

    /// <summary>
    /// A new record is saved from the first page. With Shift, ForEachDataPage saves every page
    /// shown so far, and the database tables are then updated as well.
    /// </summary>
    private void SaveChanges()
    {
        if (IsNewItem)
        {
            ToTheFirstPage();
        }
        ForEachDataPage(SaveDataPageEdit, null, false);
        
        if (Common.IsShift)
        {
            Database.VDatabase.UpdateTables();
        }
        EnableItemButtons();
    }
    
    private void ForEachDataPage(ForDataPage pageMethod, ForSaveData dataMethod, bool forEach)
    {
        DataPage dataPage;

        // The data method (Undo's RejectChanges) comes before the page method, whose cancel of the
        // edit shows the row's values again on the page's controls.
        // Shift, or a caller asking for all pages, applies the action to every page that was ever
        // shown, otherwise only to the selected page.
        if (forEach || Common.IsShift)
        {
            foreach (ItemPages tabControl in tabControls)
            {
                foreach (ItemsPage itemsPage in tabControl.tabPages)
                {
                    dataPage = (DataPage)itemsPage;
                    
                    if (dataPage.WasVisible)
                    {
                        if (dataMethod != null)
                        {
                            dataMethod(dataPage.dataTable);
                        }
                        pageMethod(dataPage);
                        
                        if (!dataPage.Visible)
                        {
                            // A page that was shown earlier but is hidden now is marked as not
                            // visible, so later all-page passes skip it.
                            dataPage.WasVisible = false;
                        }
                    }
                }
            }
        }
        else
        {
            dataPage = SelectedData;
            if (dataMethod != null)
            {
                dataMethod(dataPage.dataTable);
            }
            pageMethod(dataPage);
        }
    }

    protected override void OnLoad(EventArgs ea)
    {
        groupName = MainBase.TheForm.CurrentList;
        base.OnLoad(ea);
        DataItem dataItem = this.dataItem;
        
        // Each kind with a nonzero ID in Current has its name and ID pushed to the pages before
        // the change callback is attached.
        if (MovieID != 0)  SeForName("Movie");
        if (VideoID != 0)  SeForName("Video");
        if (PersonID != 0) SeForName("Person");
        if (FriendID != 0) SeForName("Friend");
        if (ActionID != 0) SeForName("Action");

        Current.Callback += Current_IsChanged;
        ToolLine.ButtonClicked += ToolButton_Clicked;
        GetDataPage(1, "Video").ItemChanged += EnableOpenButton;
        GetDataPage(1, "Media").ItemChanged += EnableOpenButton;
        
        // A pending EditItem item is synced on the selected page unless it is an FSeen item or
        // already shown there. It is forgotten once it is an FSeen item or matches the selected
        // page; otherwise it stays for MoveToItem.
        if (dataItem != null)
        {
            bool fSeen = dataItem.FSeenItem;
            
            if (!fSeen && !DataItem.TheSame(dataItem, SelectedData.dataItem))
            {
                SelectedData.SyncToItem(dataItem.ItemID);
            }
            if (fSeen || DataItem.TheSame(dataItem, SelectedData.dataItem))
            {
                this.dataItem = null;
            }
        }
        Thread.CurrentThread.Priority = ThreadPriority.Normal;
        EnableToolButtons();
        SetFormTitle();
    }

    /// <summary>
    /// Detaches from Current and from the static ToolLine.ButtonClicked event, whose subscription
    /// would otherwise keep calling into this form, then ends the edit on every page shown so far.
    /// </summary>
    protected override void OnClosing(CancelEventArgs ea)
    {
        Current.Callback -= Current_IsChanged;
        ToolLine.ButtonClicked -= ToolButton_Clicked;

        // EndEdit
        ForEachDataPage(EndDataPageEdit, null, true);
        base.OnClosing(ea);
    }
    
    /// <summary>
    /// When the drag carries an image path, the Video group is switched to Films; then page 0 is
    /// selected in Himen or Fimen and page 1 in Films.
    /// </summary>
    protected override void OnDragOver(DragEventArgs ea)
    {
        base.OnDragOver(ea);
        
        if (Local.DroppedImagePath(ea) != null)
        {
            if (IsVideoPages)
            {
                SelectGroup("Films");
            }
            int index;

            if (groupIndex > 1)
            {
                index = 0;
            }
            else
            {
                index = 1;
            }
            ToThePage(index);
        }
    }

    protected override bool ProcessKey(Keys keyCode)
    {
        string toolTag = null;
        string button = null;
        DataPage page = SelectedData;
        ViewList viewList = page.listView;
        bool hasControl = BaseForm.hasControl;
        bool hasShift = BaseForm.hasShift;
        bool hasAlt = BaseForm.hasAlt;

        // With the focus inside a list that has items, Escape tries the list's Focus, HideFindText
        // and EnsureVisible in turn, and focuses the page's focus control only when all three
        // return false; the key then still goes to base.ProcessKey. Otherwise Escape means Back,
        // or Exit with Shift.
        if (keyCode == Keys.Escape)
        {
            if (!hasShift && viewList != null && viewList.HasItems && viewList.Parent.ContainsFocus)
            {
                if (!viewList.Focus(true) && !viewList.HideFindText() && !viewList.EnsureVisible())
                {
                    page.focusControl.Focus();
                }
            }
            else
            {
                button = hasShift ? "Exit" : "Back";
            }
        }
        if (keyCode == Keys.Return && hasShift)
        {
            button = "Exit";
        }
        if (hasShift)
        {
            if (hasAlt || hasControl)
            {
                if (viewList != null && keyCode == Keys.W)
                {
                    viewList.SetColumnsWidth();
                    return true;
                }
            }
        }
        if (hasAlt && !hasControl)
        {
            if (!hasShift && keyCode == Keys.F)
            {
                buttons.LetChecked();
                return true;
            }
            // Keys.PageUp to Keys.Down covers PageUp, PageDown, End, Home, Left, Up, Right and
            // Down; the four mapped to 3 make MoveToItem return false and fall through to the
            // checks below.
            if (keyCode >= Keys.PageUp && keyCode <= Keys.Down)
            {
                int index;

                switch (keyCode)
                {
                    case Keys.Down: index = 1; break;
                    case Keys.Up: index = -1; break;
                    case Keys.Home: index = 0; break;
                    case Keys.End: index = 2; break;
                    default: index = 3; break;
                }
                if (MoveToItem(index))
                {
                    return true;
                }
            }
        }
        if (!hasControl && !hasAlt && keyCode == Keys.F10)
        {
            MainBase.TheForm.ViewTables_ShowTable(null);
            return true;
        }
        if (hasControl && !hasAlt)
        {
            switch (keyCode)
            {
                case Keys.S: button = "Save"; break;
                case Keys.K: button = "Exit"; break;
                case Keys.F: toolTag = "Films"; break;
                case Keys.G: toolTag = "Video"; break;
                case Keys.H: toolTag = "Himen"; break;
                case Keys.J: toolTag = "Fimen"; break;
                case Keys.M: toolTag = "NewItem"; break;
                // Ctrl+B means Back; with Shift it is Undo, which also rejects data changes.
                case Keys.B: UndoChanges(hasShift); return true;
                case Keys.O:
                case Keys.P: ForItem_Clicked(false); return true;
                case Keys.Oemcomma: SetItem_Clicked(false); return true;
                case Keys.OemPeriod: SetItem_Clicked(true); return true;
                case Keys.OemQuestion:
                    if (viewList != null && viewList.Focus(false))
                    {
                        return true;
                    }
                    break;
                case Keys.R:
                    // Ctrl+Shift+R on a video page switches its read-only mode off.
                    VideoPage videoPage = SelectedPage as VideoPage;
                    
                    if (hasShift && videoPage != null)
                    {
                        videoPage.SetReadOnly(false);
                        return true;
                    }
                    break;
                case Keys.Delete:
                    if (page.DeleteInListItem(false))
                    {
                        return true;
                    }
                    break;
            }
        }
        // Buttons go through Button_Clicked and tags through ToolButton_Clicked; keys not mapped
        // here go to the base form.
        if (button != null)
        {
            Button_Clicked(button);
        }
        else if (toolTag != null)
        {
            ToolButton_Clicked(toolTag);
        }
        else
        {
            return base.ProcessKey(keyCode);
        }
        return true;
    }
    
    /// <summary>
    /// Undo and Back both cancel edits, but only Undo also rejects data changes.
    /// </summary>
    private void Button_Clicked(string name)
    {
        if (name == "Exit") Close();
        if (name == "Save") SaveChanges();
        if (name == "Undo") UndoChanges(true);
        if (name == "Back") UndoChanges(false);
    }

    /// <summary>
    /// Reloads the position format, its tooltip and the title for the current language.
    /// </summary>
    public void ApplyLanguage()
    {
        forItem = Strings.GetForInfo("ForItem");
        Strings.SetToolTip(position, "ForItem");
        SetFormTitle();
    }
    
    /// <summary>
    /// Starts from the form's caption and adds the current movie, video and person names, each with
    /// its own caption key.
    /// </summary>
    private void SetFormTitle()
    {
        string title = Strings.GetCaption(Name);
        
        title = title.AddNext(MovieName, Strings.GetCaption("Cards_F"));
        title = title.AddNext(VideoName, Strings.GetCaption("Cards_V"));
        Text =  title.AddNext(PersonName, Strings.GetCaption("Cards_P"));
    }
}
