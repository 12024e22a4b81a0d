/*
 * Shows database records (DataItem objects) as ListView rows in columns and adds sorting,
 * filtering, text and letter search, grouping by first letter, tooltips with item images, hover
 * highlighting, owner drawing and clipboard copy. Records flow from allItems (the source list)
 * into listItems, a cache of ListViewItems whose Tag is the record, and from there into Items,
 * with shownItems and dataItems kept in step with the rows on screen. SetItems, DoFiltering,
 * AddItem and UpdateItem change the rows, and each path ends in CountIsChanged, which regroups,
 * recolours and shows or hides the free page. CreateColumns has to run before most other members,
 * because the name, type and visibility arrays they index are filled there. LookForTable registers
 * the list for change notices and in the static table registry, and DestructList undoes both.
 */
using System;
using System.Data;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Collections;
using System.Collections.Specialized;

#pragma warning disable 0169, 0649, 1591

/// <summary>
/// Column-indexed arrays match the Columns collection one to one. Without CheckBoxes, CloneArray
/// shifts every array by one, so column 0 is an empty hidden slot and data starts at column 1.
/// </summary>
class ViewList : ListView
{
  /// <summary>
  /// Registry from table name to list, filled by LookForTable(inList) and emptied by DestructList,
  /// so the static GetNextSetItem and GetItemList overloads can reach a list by its table name.
  /// </summary>
  private static ListDictionary allViews = new ListDictionary();
  /// <summary>
  /// Lazily built ItemID list of the shown rows in row order. Every path that changes the rows
  /// (DoFiltering, SetItems, UpdateItem, DestructList) sets it to null, so the next GetItemList
  /// call rebuilds it.
  /// </summary>
  internal ArrayList getItems;
  private string[] itemNames;
  private bool[] itemShows;
  private string[] itemTypes;
  private string[] tipsNames;
  private bool[] tipsShows;
  private HorizontalAlignment[] itemAligns;
  private string name;
  private string tableName;
  /// <summary>
  /// Index of the first visible column, written only by SetColumnIndex with kind 0 or 1.
  /// </summary>
  private int firstColumn;
  /// <summary>
  /// Index of the "LocalName" column, or of "Local" when there is none, and -1 when neither exists.
  /// </summary>
  private int localIndex;
  private bool toolTips;
  private bool tipsPlus;
  private bool inSetItems;
  private bool inMove;
  private bool second;
  private bool localFirst;
  /// <summary>
  /// Column choice for the copy dialog, packed into one int. Bit i-1 selects column i, bits 16 and
  /// up hold the chosen sort column, and 0x100000 asks for the copied rows to be sorted.
  /// </summary>
  public int InColumns = 0;
  /// <summary>
  /// Separate comparer used only to sort the clipboard copy, so the list's own sort state stays as
  /// it is.
  /// </summary>
  private LVComparer lComparer;
  internal ArrayList sortedList;
  /// <summary>
  /// True only while CopyForColumns copies the visible columns as shown. It makes PrepareColumns
  /// false, so CopyFromColumn follows column visibility instead of the InColumns bits.
  /// </summary>
  private bool prepareVisible;
  /// <summary>
  /// One copy dialog is shared by all lists and created on first use.
  /// </summary>
  private static ListColumns inColumns;
  /// <summary>
  /// Finds the list registered under tableName and passes the call on; plus becomes the instance's
  /// find flag.
  /// </summary>
  public static int GetNextSetItem(string tableName, int delta, bool plus)
  {
    return ((ViewList)Common.GetItem(allViews, tableName)).GetNextSetItem(delta, plus);
  }
  public static ArrayList GetItemList(string tableName, out int index)
  {
    return ((ViewList)Common.GetItem(allViews, tableName)).GetItemList(out index);
  }
  /// <summary>
  /// Returns the cached ID list and puts the selected row index in index, which is -1 when no row
  /// is selected.
  /// </summary>
  public ArrayList GetItemList(out int index)
  {
    ArrayList getItems = this.getItems;
    if (getItems == null)
    {
      this.getItems = getItems = new ArrayList();
      foreach (ListViewItem listViewItem in Items)
        getItems.Add(GetDataItem(listViewItem).ItemID);
    }
    index = SelectedIndex;
    return getItems;
  }
  private int ColumnsCount
  {
    get { return Columns.Count; }
  }
  private bool LocalFirst
  {
    // True only when local-first is on, a local column exists and is visible, and it is not
    // already the first visible column.
    get { return localFirst && localIndex != firstColumn && IsColumnVisible(localIndex); }
  }
  /// <summary>
  /// Counts fully visible rows. For example, a client height of 200, a header of 23 and rows of 17
  /// pixels give 177 / 17 = 10.
  /// </summary>
  private int VisibleCount
  {
    // Under Mono a row added inside BeginUpdate has no height yet; it counts as one pixel.
    get { return (ClientSize.Height - HeaderHeight) / Math.Max(this[0].Bounds.Height, 1); }
  }
  /// <summary>
  /// The setter acts only when a local column exists and the value changes. Turning local-first on
  /// also resets the sort column so the local column takes first place; turning it off changes only
  /// the flag.
  /// </summary>
  public bool SetLocalFirst
  {
    get { return localIndex != -1 && localFirst; }
    set
    {
      if (localIndex != -1 && localFirst != value)
        if (localFirst = value) ResetSortColumn();
    }
  }
  public int FirstColumn
  {
    // The local column stands in for the first column whenever LocalFirst holds.
    get { return !LocalFirst ? firstColumn : localIndex; }
  }
  // For copy columns from list.
  private bool PrepareColumns
  {
    // True while a column choice from the copy dialog is pending and the visible columns are not
    // being copied.
    get { return !prepareVisible && InColumns != 0; }
  }
  private bool UseSortedItems
  {
    get { return PrepareColumns && (InColumns & 0x100000) != 0; }
  }
  /// <summary>
  /// Column i maps to bit i-1 of InColumns. For example, InColumns = 5 (binary 101) copies columns
  /// 1 and 3; in visible mode the column's visibility decides instead.
  /// </summary>
  private bool CopyFromColumn(int index)
  {
    bool prepareColumns = PrepareColumns;

    return prepareColumns && Common.HasBit(InColumns, index - 1) || !prepareColumns && IsColumnVisible(index);
  }
  /// <summary>
  /// Sorts the rows with the given comparer, then stores each row's new position in the Tag of its
  /// sub-item 3. Rows with fewer sub-items are skipped but still counted.
  /// </summary>
  private static void Sort(ArrayList list, LVComparer lComparer)
  {
    list.Sort(lComparer);
    IEnumerator newList = list.GetEnumerator();
    int nIndex = 0;
    while (newList.MoveNext())
    {
      ListViewItem.ListViewSubItem subItem = SubItem((ListViewItem)newList.Current, 3);
      if (subItem != null) subItem.Tag = nIndex;
      nIndex++;
    }
  }
  /// <summary>
  /// Shows the copy dialog preset from the current layout, then copies either the visible columns
  /// or the chosen ones, optionally in a separately sorted order.
  /// </summary>
  public void CopyForColumns()
  {
    int index, inColumns = 0;
    ListColumns listColumns = ViewList.inColumns;

    if (listColumns == null) ViewList.inColumns = listColumns = new ListColumns("CopyColumns", this);

    // Starts at 1 because column i is stored in bit i-1.
    for (index = 1; index < ColumnsCount; index++)
      if (IsColumnVisible(index)) inColumns |= 1 << index - 1;

    // For example, with columns 1 and 2 visible and SortColumn 3, this gives 3 | 2 << 16 |
    // 0x100000.
    listColumns.Visibles = inColumns | (SortColumn - 1) << 16 | 0x100000;
    listColumns.Previous = InColumns;
    listColumns.ForNames = itemNames;
    // Nothing is copied unless RequestValues returns true.
    if (listColumns.RequestValues())
    {
      inColumns = listColumns.Selected;
      // The "FromList" button or Shift copies exactly what is shown. prepareVisible is set only
      // for that one copy and cleared straight after.
      if (prepareVisible = listColumns.clickedButton == "FromList" || Common.IsShift)
      {
        CopyToClipboard();
        prepareVisible = false;
        return;
      }
      if (inColumns != 0)
      {
        // Packs the chosen columns, the chosen sort column and the sort-list flag into the format
        // described at InColumns.
        InColumns = inColumns | listColumns.InColumn << 16 | (listColumns.SortList ? 0x100000 : 0);
        // A copy of the shown rows is sorted by the lowest chosen column first. If ResetValues
        // accepts the chosen sort column, it is sorted again by that column.
        if (UseSortedItems)
        {
          LVComparer lComparer = this.lComparer;
          ArrayList sortedList = this.sortedList = (ArrayList)shownItems.Clone();
          if (lComparer == null) this.lComparer = lComparer = new LVComparer(this);
          // Finds the lowest set bit; inColumns is not zero here, so the loop ends. For example,
          // 12 (binary 1100) gives index 2, which is column 3.
          for (index = 0; !Common.HasBit(inColumns, index); index++)
            continue;
          lComparer.ResetValues(index + 1);
          Sort(sortedList, lComparer);
          if (lComparer.ResetValues(listColumns.InColumn + 1))
            sortedList.Sort(lComparer);
        }
        CopyToClipboard();
        // Drops the sorted copy once the text is on the clipboard.
        sortedList = null;
      }
    }
  }
  // For adding last items.
  public bool LastCases
  {
    get { return LastAdded || LastShown; }
  }
  /// <summary>
  /// Bit 7 requests showing only the last records, and bit 6 keeps them in source order instead of
  /// reversing them. Bits 0-5 count the rows to show in steps of four.
  /// </summary>
  public byte LastItems = 0;
  public bool LastAdded = false;
  public bool LastShown = false;
  public int ShowCount
  {
    // For example, LastItems = 0x85 gives (5 & 63) * 4 = 20 rows.
    get { return (LastItems & 63) * 4; }
  }
  /// <summary>
  /// Adds up to four older records in front of the newest block already shown, walking backwards
  /// through allItems, and stops once 256 rows are shown.
  /// </summary>
  public void AddToLast()
  {
    if (LastAdded && HasItems && ShowCount != 0)
    {
      int allCount = TotalCount;
      int addIndex = ItemsCount;
      // For example, with 1000 records and 20 rows shown, addCount is 4 and indices 979 down to
      // 976 are added. With 256 or more shown, addCount is zero or negative, the loop does not run
      // and nothing is reported.
      int addCount = Math.Min(4, Math.Min(256, allCount) - addIndex);
      if (addCount != 0)
      {
        int n = 1, count = 0;
        for (; n <= addCount; n++)
        {
          int index = allCount - addIndex - n;
          if (index < 0) break;
          if (AddItem(allItems[index], false) != null) count++;
        }
        ItemsWereAdded(count);
      }
    }
  }
  /// <summary>
  /// Sets bit 7 and reloads. SetItems clears bit 7 at its end, so each call affects one reload.
  /// </summary>
  public void ShowLastItems(byte lastItems)
  {
    if (ItemsIsSet)
    {
      this.LastItems = (byte)(lastItems | 128);
      ResetItems();
    }
  }
  // For increase-decrease minWidth.
  public int MinWidth = 0;
  // For sorting the list and for setting sortColumn for namselist
  public bool CanSortList = true;
  // For deleting in files "The", "An", "A".
  public bool RemoveThe = false;
  public bool InMainForm = false;
  public bool SetLastItem = false;
  public bool CanMoveItem = false;
  public bool CanDragDrop = false;
  public bool CanUnselect = false;
  public bool UseEnterKey = true;
  public bool SetNewColor = false;
  public bool SetOddColor = false;
  public bool EqualWidths = false;
  /// <summary>
  /// dataItems holds the Tags of the rows in Items; listItems caches a ListViewItem for every
  /// record ever built, whether shown or not; shownItems mirrors Items.
  /// </summary>
  internal ArrayList dataItems = new ArrayList();
  internal ArrayList listItems = new ArrayList();
  internal ArrayList shownItems = new ArrayList();
  private ToolTip toolTip = Common.CreateToolTip();
  /// <summary>
  /// Rows whose first-column text was cut with an ellipsis when drawn; ShowItemHelp puts their full
  /// text in front of the tooltip.
  /// </summary>
  private ArrayList ellipsed = new ArrayList();
  /// <summary>
  /// Called with (null, name) to start a filter pass, which returns true when a filter is active,
  /// then once per record, then with (null, null) to end the pass.
  /// </summary>
  public ApplyCallback FilterItems = null;
  public EventCallback CountChanged = null;
  public NamedCallback CheckPressed = null;
  public ValueCallback SetFilePath = null;
  public EventCallback SelectColumns = null;
  public StateCallback SelectedChanged = null;
  public ProveCallback ActivateTheItem = null;
  public StateCallback ShowSelectedItem = null;
  public StateCallback ActivateSelected = null;
  /// <summary>
  /// Turns on owner drawing according to the DrawLineBack setting and creates the comparer for the
  /// list's own sorting.
  /// </summary>
  public ViewList(string name)
  {
    this.name = name;

    LabelWrap = false;
    MultiSelect = false;
    HideSelection = false;
    DoubleBuffered = true;
    View = View.Details;
    BorderStyle = BorderStyle.None;
    DrawLineBack = AppSettings.DrawLineBack;
    UpdateExtendedStyles();
    lvComparer = new LVComparer(this);
    InputLanguages.AddToService(this); // For changing the languages.
  }
  // For copying the item-arrays.
  private Array CloneArray(Array oldArray)
  {
    // Empty input comes back as it is. Without CheckBoxes the copy is one longer and index 0 holds
    // the element type's default, which forms the empty leading slot.
    if (Common.IsEmpty(oldArray)) return oldArray;
    int indices = CheckBoxes ? 0 : 1;
    // The element type comes from the first element.
    Array newArray = Array.CreateInstance(oldArray.GetValue(0).GetType(), oldArray.Length + indices);

    oldArray.CopyTo(newArray, indices);

    return newArray;
  }
  // For creating the items.
  private ListViewItem NewItem(string text)
  {
    // Without checkboxes, the text goes into sub-item 1 and the item text stays empty, matching
    // the empty column 0.
    bool checkBoxes = CheckBoxes;
    ListViewItem lvItem = new ListViewItem(checkBoxes ? text : "");

    if (!checkBoxes) AddSubItem(lvItem, text);

    // Both the item and its sub-item 0 get an int Tag, the row count before the add, so
    // GetDataItem returns null for these rows.
    SubItem(lvItem, 0).Tag = lvItem.Tag = ItemsCount;

    return lvItem;
  }
  public ListViewItem AddItem(string text)
  {
    return Items.Add(NewItem(text));
  }
  public ListViewItem InsertItem(int index, string text)
  {
    return Items.Insert(index, NewItem(text));
  }
  // Carry the collection-array items to the columns.
  public void CreateColumns(string[] names, string[] types, bool[] shows, HorizontalAlignment[] aligns)
  {
    // All four arrays pass through CloneArray. shows, names and aligns are rebound to the shifted
    // copies, so the loop indexes match the column indexes.
    itemTypes = (string[])CloneArray(types);
    itemShows = shows = (bool[])CloneArray(shows);
    itemNames = names = (string[])CloneArray(names);
    itemAligns = aligns = (HorizontalAlignment[])CloneArray(aligns);
    for (int i = 0; i < names.Length; i++)
    {
      string type = GetItemType(i);
      LVColumn column = new LVColumn(names[i]);

      // Explicit aligns win. Otherwise text and name types align left, "Char" is centred and every
      // other type aligns right.
      column.TextAlign = aligns != null ? aligns[i] : Common.IsEmpty(type) || type == "String" || type == "FullName" ? HorizontalAlignment.Left
        : type == "Char" ? HorizontalAlignment.Center : HorizontalAlignment.Right;
      // Column 0 is hidden when there are no checkboxes, because it is only the empty slot.
      column.Visible = (shows == null || shows[i]) && (CheckBoxes || i != 0);
      Columns.Add(column);
    }
    localIndex = Array.IndexOf(names, "LocalName");
    if (localIndex == -1) localIndex = Array.IndexOf(names, "Local");

    // Sorting is enabled only when CanSortList is on and the list has a name.
    CanSort = CanSortList && name != null;
    ResetSortColumn();
    // The free page gets its column names and handlers only if it was assigned before this call.
    if (freePage != null)
    {
      freePage.SetItems(names);
      freePage.ButtonClick += new EventCallback(MakeFromPage);
      freePage.ToClosePage += new EventCallback(HideFromPage);
      freePage.DataChanged += new EventCallback(TextFromPage);
    }
  }
  /// <summary>
  /// Keeps the given arrays themselves; ResetColumns later writes new visibility into tipsShows in
  /// place.
  /// </summary>
  public void SetToolTips(string[] names, bool[] shows)
  {
    tipsNames = names;
    tipsShows = shows;
    toolTips = true;
  }
  /// <summary>
  /// Registers ItemIsChanged as the change callback for the table. inList also puts the list in the
  /// registry used by the static overloads.
  /// </summary>
  public void LookForTable(string tableName, bool inList)
  {
    Current.SetCallback(this.tableName = tableName, new NamedCallback(ItemIsChanged));
    if (inList) allViews[tableName] = this;
  }
  public void DestructList()
  {
    string tableName = this.tableName;
    ListDictionary allViews = ViewList.allViews;
    // The registry entry is removed only if it still points to this list, so a list registered
    // later under the same name keeps its entry.
    if (tableName != null)
    {
      if (allViews[tableName] == (object)this)
        allViews.Remove(tableName);
      Current.RemCallback(tableName, new NamedCallback(ItemIsChanged));
    }
    getItems = null;
  }
  /// <summary>
  /// A list whose control is no longer valid unregisters itself. Otherwise the changed item's ID is
  /// read from Current under the callback name.
  /// </summary>
  private void ItemIsChanged(string name)
  {
    if (!Common.IsValid(this))
    {
      DestructList();
      return;
    }
    UpdateItem(Current.GetInt32(name));
  }
  // For free-page.
  public bool HasFreePage
  {
    get { return Common.IsVisible(freePage); }
  }
  private bool HasFreeFind
  {
    get { return HasFreePage && freePage.PageName == "Find"; }
  }
  private bool ForFreePage
  {
    get { return HasFreePage && freePage.ContainsFocus; }
  }
  private bool letFreePage;
  /// <summary>
  /// Setting this shows or hides the free page at once through ShowFreePage.
  /// </summary>
  public bool LetFreePage
  {
    get { return letFreePage; }
    set
    {
      letFreePage = value;
      ShowFreePage();
    }
  }
  public string FilterSet
  {
    get { return freePage.ListText; }
    set { freePage.ListText = value; }
  }
  // For find-text page.
  internal FreePage freePage;
  internal TextItem freeFind;
  private TextItem findText;
  private Button findNext;
  private int inColumn;
  public bool ForFindText
  {
    get
    {
      TextItem findText = this.findText;
      // True when the free page shows the "Find" page and holds the focus, or when the find box or
      // its button is focused.
      return HasFreeFind && ForFreePage || Common.IsVisible(findText) && (findText.Focused || findNext.Focused);
    }
  }
  // For several uses.
  public override Color BackColor
  {
    // Only the setter is replaced; it gives the parent control the same colour.
    set { this.Parent.BackColor = base.BackColor = value; }
  }
  // For next or focus.
  public void MakeNext(bool withFocus)
  {
    // Acts in priority order: a focused free page is applied, a focused find control searches for
    // the next match, and without withFocus a visible find box searches next, or else a visible
    // free page is applied.
    TextItem findText = this.findText;
    if (ForFreePage)
    {
      MakeFromPage();
      return;
    }
    if (ForFindText)
    {
      FindText();
      return;
    }
    if (!withFocus)
    {
      if (Common.IsVisible(findText))
      {
        FindText(true, findText);
        return;
      }
      if (HasFreePage) MakeFromPage();
    }
  }
  // For free-page or find tools.
  public void ShowFreePage()
  {
    // The page appears only when it is allowed and there are more than two records. Otherwise it
    // is hidden while letFreePage keeps its value.
    if (letFreePage && TotalCount > 2)
    {
      if (!HasFreePage)
      {
        // The page takes space from the rows, so the selection's visibility is checked first and
        // restored afterwards.
        bool checkVisible = IsItemVisible();

        freePage.Visible = true;
        UpdateExtendedStyles();
        if (checkVisible) EnsureVisible();
      }
    }
    else
      HideFreePage(false);
  }
  public bool HideFreePage(bool setState)
  {
    if (HasFreePage)
    {
      bool checkVisible = IsItemVisible();
      int topIndex = TopItemIndex;
      // Moves the top row back by up to two rows. For example, a top index of 5 becomes 3, and 1
      // becomes 0.
      if (topIndex > 0) TopItemIndex = topIndex - (topIndex > 1 ? 2 : 1);

      bool hasFreeFind = HasFreeFind;

      freePage.Visible = false;
      if (setState) letFreePage = false;
      // Leaving a "Find" page notifies EndFinding.
      if (hasFreeFind) Common.Callback(EndFinding);
      if (checkVisible) EnsureVisible();

      Focus();
      return true;
    }
    return false;
  }
  // For necessary filter.
  public void MakeFromPage()
  {
    // Page column numbers leave out the empty slot, so one is added when there are no checkboxes,
    // and the page name chooses find, sort or filter.
    freeFind = null;

    FreePage freePage = this.freePage;
    int inColumn = freePage.InColumn;
    int itemType = freePage.ItemType;
    string pageName = freePage.PageName;

    if (!CheckBoxes) inColumn++;
    if (pageName == "Find") FindItems(true);
    if (pageName == "Sort") SortItems(inColumn, (SortOrder)itemType);
    if (pageName == "List") ListItems(inColumn, (ForFilter)itemType);
  }
  private void HideFromPage()
  {
    HideFreePage(true);
  }
  private void TextFromPage()
  {
    // Typing on the Find page searches from the first row, because next is false.
    freeFind = null;
    if (freePage.PageName == "Find") FindItems(false);
  }
  // For find-text control.
  private void FindItems(bool next)
  {
    // The column goes into the inColumn field that FindText searches. On "Aspect" columns typing
    // starts no search; only an explicit next does.
    FreePage freePage = this.freePage;

    inColumn = freePage.InColumn;
    freeFind = freePage.TextItem;
    if (!CheckBoxes) inColumn++;
    if (next || GetItemType(inColumn) != "Aspect") FindText(next, freeFind);
  }
  /// <summary>
  /// Filters records by comparing one column's text with the page's value. A plain run tests every
  /// cached record and shows the matches. Shift from the button tests only the shown rows. Ctrl
  /// from the button shows every cached record, and Ctrl with Shift does nothing.
  /// </summary>
  private void ListItems(int inColumn, ForFilter action)
  {
    string itemData = freePage.ItemData;

    string cases = itemData;
    bool copyItems = false;
    bool pasteItems = false;

    if (freePage.FromButton)
    {
      copyItems = Common.IsShift;
      pasteItems = Common.IsControl;
      if (pasteItems)
      {
        if (copyItems) return;
      }
    }

    ArrayList addItems = new ArrayList();
    ArrayList remItems = new ArrayList();
    ArrayList letItems = HoldFiltering();

    if (pasteItems)
      addItems = listItems;
    else
    {
      Common.SetWaitCursor();
      // For FA_NE every part of the text must differ, so the loops stop at the first equal part.
      // For every other action they stop at the first match.
      bool equal = action == ForFilter.FA_NE;
      // Actions at or below FA_EQ in the enum count as comparisons and go through fComparer.
      bool filter = action <= ForFilter.FA_EQ;
      // Columns below CanBeModified are split by Common.GetArray; the others are split into name
      // parts by InName.Split.
      bool canBeText = inColumn < CanBeModified;
      string type = GetItemType(inColumn);
      bool isRatio;
      if (isRatio = type == "Aspect")
        if (filter) itemData = MediaFileItem.ForRatio(itemData);
      bool isFrame;
      if (isFrame = type == "Frame")
        itemData = AppSettings.GetFrameString(itemData);
      // Dates are matched in short-date form. If non-empty input cannot be parsed, nothing is
      // filtered, and comparison actions also show the "OtherCase" hint.
      if (type == "Date")
      {
        itemData = Common.ToShortDateString(Converters.ParseDate(itemData));
        if (itemData == null && !Common.IsEmpty(cases))
        {
          itemData = cases;
          if (filter) Common.ShowInfo("OtherCase");
          return;
        }
      }

      bool isEmpty;
      // An empty value cannot be matched in "Aspect" or "Frame" columns, so the filter stops.
      if (isEmpty = Common.IsEmpty(itemData))
        if (isRatio || isFrame)
          return;

      if (filter && fComparer == null) fComparer = new LVComparer(this);
      // When conversion changed the value, the value actually used is shown.
      if (itemData != cases && itemData != null)
        MainBase.ShowInfoItem("FR_UseItem", itemData, null, true);
      string[] forStrings = null;
      // inStrings and forStrings are parallel arrays, and index j of one belongs to index j of the
      // other.
      string[] inStrings = isEmpty ? null : InName.Split(itemData, out forStrings);
      ArrayList fromItems = copyItems ? shownItems : listItems;

      foreach (ListViewItem lvItem in fromItems)
      {
        string text = GetItemText(lvItem, inColumn);
        bool textEmpty, forEmpty;
        // A record starts as matching only when both its text and the value are empty.
        bool contained = forEmpty = (textEmpty = Common.IsEmpty(text)) && isEmpty;
        // With an empty value or an empty text the actions decide directly. For example, FA_GT
        // with an empty value keeps every non-empty text, and FA_LE keeps every empty one; other
        // actions keep the both-empty result.
        if (isEmpty || textEmpty)
        {
          switch (action)
          {
            case ForFilter.FA_NE: contained = !forEmpty; break;
            case ForFilter.FA_LT: contained = !forEmpty && textEmpty; break;
            case ForFilter.FA_GT: contained = !forEmpty && !textEmpty; break;
            case ForFilter.FA_LE: contained = forEmpty || textEmpty; break;
            case ForFilter.FA_GE: contained = forEmpty || !textEmpty; break;
          }
        }
        else
        {
          string[] getStrings;
          string[] setStrings;
          if (canBeText)
          {
            getStrings = Common.GetArray(text);
            setStrings = Common.GetArray(text.Trim());
          }
          else
            getStrings = InName.Split(text, out setStrings);
          for (int k = 0; k < getStrings.Length; k++)
          {
            var getString = getStrings[k];
            var setString = setStrings[k];

            bool getEmpty = Common.IsEmpty(getString);
            for (int j = 0; j < inStrings.Length; j++)
            {
              string value = inStrings[j];
              var forString = forStrings[j];
              bool forNameEmpty = Common.IsEmpty(value);
              bool getSetEmpty = getEmpty && forNameEmpty;

              // Comparisons start from false. Other actions start from true when the value part is
              // empty, so an empty part matches any text part.
              contained = filter ? false : forNameEmpty;
              // Text actions skip empty text parts.
              if (!contained && (filter || !getEmpty))
              {
                // Two empty parts compare as equal (0) without calling the comparer.
                int compare = filter && !getSetEmpty ? fComparer.Compare(null, null, setString, forString, inColumn) : 0;
                switch (action)
                {
                  case ForFilter.FA_LT: contained = compare < 0; break;
                  case ForFilter.FA_GT: contained = compare > 0; break;
                  case ForFilter.FA_LE: contained = compare <= 0; break;
                  case ForFilter.FA_GE: contained = compare >= 0; break;
                  case ForFilter.FA_NE: contained = compare != 0; break;
                  case ForFilter.FA_EQ: contained = compare == 0; break;
                  case ForFilter.FA_SW: contained = Common.HasAsPrefix(getString, forString); break;
                  case ForFilter.FA_EW: contained = Common.HasAsSuffix(setString, forString); break;
                  case ForFilter.FA_HI:
                    {
                      // A one-character value, or one starting in upper case, is matched by exact
                      // case. Otherwise case, accents, kana type and character width are ignored.
                      var scase = value.Length == 1 || char.IsUpper(value, 0) ? CompareOptions.Ordinal
                        : CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
                      // A suffix match is also accepted when the compared part and the value
                      // differ in length.
                      contained = Common.HasInString(getString, value, scase) || value.Length != forString.Length
                        && Common.HasAsSuffix(setString, forString);
                      break;
                    }
                }
              }
              if (equal && !contained || !equal && contained) break;
            }
            if (equal && !contained || !equal && contained) break;
          }
        }
        if (contained)
          addItems.Add(lvItem);
        else
          remItems.Add(lvItem);
      }
    }
    // Shift copy-mode asks to remove the non-matching shown rows. Every other run asks to rebuild
    // from the matches.
    DoFiltering(addItems, remItems, letItems, pasteItems || !copyItems);
  }
  // For add-remove items.
  private LVComparer EnterAdding(bool update)
  {
    // Detaches the sorter so single adds do not sort again and again. LeaveAdding puts it back,
    // which sorts the rows once, and ends the update.
    LVComparer itemSorter = (LVComparer)ListViewItemSorter;
    ListViewItemSorter = null;

    if (update) BeginUpdate();
    return itemSorter;
  }
  private void LeaveAdding(LVComparer comparer)
  {
    ListViewItemSorter = comparer;
    EndUpdate();
  }
  // For add-remove shown-items or selected-items.
  private ArrayList HoldFiltering()
  {
    // The snapshot of shown rows makes the next filter add to the shown rows instead of replacing
    // them. There is none when every record is shown, Shift is down or NotNumLock is off.
    if (ShownItems == 0 || Common.IsShift || !AppConfig.NotNumLock) return null;
    return (ArrayList)shownItems.Clone();
  }
  private void DoFiltering(ArrayList addItems, ArrayList remItems, ArrayList letItems, bool addThem)
  {
    ListViewItem selectedItem = SelectedItem;
    ListViewItem topItem = base.TopItem;
    string infoItem = null;

    int count1 = addItems.Count;
    int count2 = remItems.Count;

    // Adding is chosen when asked for, when rows are kept, or when more rows would go than stay.
    // For example, 10 matches against 500 non-matches rebuilds with the 10 instead of removing
    // 500.
    if (addThem = addThem || letItems != null || count2 > count1)
    {
      // A result that would empty the list or change nothing shows a hint and leaves the rows as
      // they are.
      if (count1 == 0) infoItem = "FR_BeEmpty";
      if (Arrays.SameItems(addItems, shownItems)) infoItem = "FR_TheSame";
    }
    else
    {
      if (count2 == 0) infoItem = "FR_TheSame";
    }
    if (infoItem != null)
    {
      MainBase.ShowInfoItem(infoItem);
      return;
    }

    this.getItems = null;
    inSetItems = true;
    Common.SetWaitCursor();

    LVComparer comparer = null;

    // When nothing is kept, the list is cleared first and rebuilt from the additions.
    if (addThem)
    {
      comparer = EnterAdding(true);
      if (letItems == null) ClearItems(false);
    }
    else
    {
      BeginUpdate();
      // The selection moves forward, wrapping to row 0, until it reaches a row that stays.
      while (remItems.Contains(selectedItem))
      {
        int nextIndex = selectedItem.Index + 1;
        selectedItem = this[nextIndex < ItemsCount ? nextIndex : 0];
      }
      // The top row moves back to a row that stays; if it reaches row 0, it then moves forward
      // instead.
      while (remItems.Contains(topItem))
      {
        if (topItem.Index == 0) break;
        topItem = this[topItem.Index - 1];
      }
      while (remItems.Contains(topItem))
        topItem = this[topItem.Index + 1];
      // Scrolls to the top before removing; the chosen top row is set again after the update.
      TopItemIndex = 0;
    }
    foreach (ListViewItem lvItem in addThem ? addItems : remItems)
    {
      if (!addThem)
      {
        Items.Remove(lvItem);
        shownItems.Remove(lvItem);
        dataItems.Remove(lvItem.Tag);
      }
      else if (letItems == null || !letItems.Contains(lvItem))
      {
        Items.Add(lvItem);
        shownItems.Add(lvItem);
        dataItems.Add(lvItem.Tag);
      }
    }
    if (addThem)
      LeaveAdding(comparer);
    else
      EndUpdate();
    // Restores top row and selection. Setting SelectedIndex to itself selects row 0 when nothing
    // survives and unselecting is not allowed.
    TopItem = topItem;
    SelectedItem = selectedItem;
    SelectedIndex = SelectedIndex;
    CountIsChanged(addThem, true);
    Focus();

    // Only removals report a count here; additions are reported through the selection callbacks.
    if (!addThem) MainBase.ShowInfoItem("FR_Removed", count2);
    // else callbacks in OnSelectedIndexChanged.
    inSetItems = false;
  }
  public bool HideFindText()
  {
    TextItem findText = this.findText;
    // Returns false when the find box was not shown, so callers can tell whether anything was
    // hidden.
    if (!Common.IsVisible(findText)) return false;

    findText.Parent.Visible = false;
    Common.Callback(EndFinding);
    Focus();
    return true;
  }
  public static EventCallback EndFinding;
  public bool CanFindText = false;
  public void InitFindText()
  {
    InitFindText(FirstColumn);
  }
  /// <summary>
  /// Places a find box with a "&gt;" button over the header cell of the given column. It needs
  /// CanFindText and at least three rows, and the controls are built once and then reused.
  /// </summary>
  public void InitFindText(int column)
  {
    if (!CanFindText || ItemsCount < 3) return;

    Control findFrame = null;
    TextItem findText = this.findText;
    Button findNext = this.findNext;

    bool sameColumn = inColumn == column;
    bool textVisible = false;
    if (findText == null)
    {
      findFrame = new UserControl();
      findFrame.TabStop = false;
      findFrame.Parent = this.Parent;
      findFrame.BackColor = SystemColors.Control;
      findText = this.findText = new TextItem();
      findNext = this.findNext = new ButtonUp("FindNext");
      findText.AutoSize = false;
      findText.Parent = findFrame;
      findNext.Parent = findFrame;
      findNext.Text = ">";
      Strings.SetToolTip(findNext);
      findNext.Click += new EventHandler(FindNext_ClickButton);
      findText.TextChanged += new EventHandler(FindText_TextChanged);

      bool prevWindows = Program.PrevWindows;
      bool hasBorder = BorderStyle != BorderStyle.None;
      findFrame.Top = Top + (prevWindows ? 0 : hasBorder ? 2 : 1);
      // The frame sits just under the top border, and its height follows the header height minus
      // border allowances that depend on the Windows version.
      findNext.Height = findFrame.Height = findText.Height = HeaderHeight - (prevWindows ? 0 : hasBorder ? 2 : 3);
    }
    else
    {
      textVisible = Common.IsVisible(findText);
      findFrame = findText.Parent;
    }

    if (!textVisible || !sameColumn)
    {
      // The bounds of sub-item 0 span the whole row, so column 0 takes its width from the column
      // header instead.
      Rectangle r = GetSubItemRect(0, inColumn = column);
      if (column == 0) r.Width = GetColumn(0).Width;

      int width = r.Width;
      // The button is the header height plus two, but at most half the cell minus four. For
      // example, a cell width of 100 and a button height of 20 give a 22-pixel button and a
      // 77-pixel text box.
      int width1 = width / 2 - 4;
      int width2 = findNext.Height + 2;

      if (width2 > width1) width2 = width1;

      findFrame.Width = width;
      findNext.Width = width2;
      findText.Width = width - width2 - 1;
      findFrame.Left = Left + r.Left + 1;
      findNext.Left = findText.Right;

      // Moving to another column clears the old search text.
      if (!sameColumn) findText.Text = null;
    }
    if (!textVisible)
    {
      findFrame.Visible = true;
      findFrame.BringToFront();
    }
    findText.Focus();

    // The input language is chosen from the first row's text in the new column.
    if (!sameColumn)
      InputLanguages.SetFromContent(GetItemText(0, column));
  }

  /// <summary>
  /// Clears the pending focus return first so OnLostFocus does not pull focus back, then retries
  /// Select up to five more times.
  /// </summary>
  public bool Focus()
  {
    isToReturnFocus = false;
    Select();
    for (int n = 5; n != 0 && !Focused; n--) Select();

    return Focused;
  }
  /// <summary>
  /// An explicit call focuses the list only if it is not already focused. Otherwise nothing happens
  /// while the list or the find box holds focus, and focus goes to the last used find box if it is
  /// visible, else to the list.
  /// </summary>
  public bool Focus(bool explicitly)
  {
    bool hasFocus = Focused;
    if (explicitly) return !hasFocus && Focus();
    if (hasFocus || ForFindText) return false;

    if (!Common.IsVisible(textItem))
      Focus();
    else
      textItem.Focus();

    return true;
  }
  // For find-text callbacks.
  private void FindNext_ClickButton(object sender, EventArgs ea)
  {
    FindText(true, findText);
  }
  private void FindText_TextChanged(object sender, EventArgs ea)
  {
    FindText(false, findText);
  }
  /// <summary>
  /// The text box that was searched last; FindText() and Focus(bool) use it again.
  /// </summary>
  TextItem textItem;
  public void FindText()
  {
    FindText(true, textItem);
  }
  /// <summary>
  /// A leading space restricts matches to the start of the text. A single upper-case letter or
  /// digit, when typed, jumps by first letter; a single lower-case letter does nothing.
  /// </summary>
  private void FindText(bool next, TextItem textItem)
  {
    string findString = textItem.Text;

    if (Common.IsEmpty(findString) || !HasItems) return;
    if (GetItemType(inColumn) == "Aspect")
      findString = MediaFileItem.ForRatio(findString);
    char firstChar = findString[0];
    this.textItem = textItem;

    // Find in this case.
    bool starts = firstChar == ' ';
    findString = findString.TrimStart();

    // When press first-letter.
    if (!next && findString.Length == 1)
    {
      if (char.IsUpper(firstChar) || char.IsDigit(firstChar))
      {
        FindForLetter(firstChar, inColumn);
        return;
      }
    }
    else
    {
      bool back = false;
      // Next searches from the row after the selection, or the row before it with Shift, which
      // also searches backwards. Typing searches from row 0.
      int fromRow = next ? SelectedIndex + ((back = Common.IsShift) ? -1 : 1) : 0;

      ListViewItem fItem = FindItem(findString, fromRow, -1, back, starts);
      if (fItem != null)
      {
        SelectedItem = fItem;
        textItem.Focus();
      }
    }
  }
  /// <summary>
  /// Searches from next to last, then wraps around to search up to the row just before the start.
  /// For example, a forward search from 5 covers 5 to the end, then 0 to 4.
  /// </summary>
  private ListViewItem FindItem(string text, int next, int last, bool back, bool starts)
  {
    int f;
    int lastIndex = LastIndex;
    int delta = back ? -1 : 1;
    int nIndex = back ? lastIndex : 0;
    int eIndex = back ? 0 : lastIndex;

    if (next < 0 || next > lastIndex) next = nIndex;
    if (last < 0 || last > lastIndex) last = eIndex;

    // An upper-case first letter requires the match to start a word, and a trailing space requires
    // it to end one.
    bool upper = char.IsUpper(text[0]);
    bool endsSpace = text.EndsWith(" ");
    string find = text.Trim();
    int length = find.Length;
    bool oneLetter = length == 1;

    for (f = next; !back && f <= last || back && f >= last; f += delta)
    {
      string same = GetItemText(f, inColumn);
      // One-letter searches always use strict comparison.
      int index = Common.IndexOfItem(same, find, AppSettings.StrictCompare || oneLetter);

      // For example, "Star " matches "The Star Wars", where a space comes before and after the
      // match, but not "Starship", where 's' follows the match.
      if (index >= 0 && (index == 0 || !starts))
      {
        // A capital search must start a word.
        char p1 = !upper || index == 0 ? ' ' : same[index - 1];
        char p2 = !endsSpace || index + length == same.Length ? ' ' : same[index + length];
        if (p1 == ' ' || p1 == '-')
        {
          // A search ending in space must end a word.
          if (p2 == ' ' || p2 == '-')
            return this[f];
        }
      }
    }
    // The second pass runs only if the search did not start at the first row of its direction.
    return next == nIndex ? null : FindItem(text, nIndex, next - delta, back, starts);
  }
  public string FirstColumnItem(int index)
  {
    ListViewItem lvItem = this[index];

    DataItem dItem = GetDataItem(lvItem);
    int firstColumn = this.firstColumn;

    // Returns the text as shown, unless RemoveThe is on or a FullName column is shown in
    // second-name form; then the unaltered value is read from the record.
    return dItem == null || !RemoveThe && (!AppSettings.SecondName || GetItemType(firstColumn) != "FullName")
      ? GetSubItemText(lvItem, firstColumn)
      : GetValue(dItem, itemNames[firstColumn]);
  }
  // For necessary columns.
  public string GetItemText(int index, int column)
  {
    return GetItemText(this[index], column);
  }
  public string GetItemText(ListViewItem lvItem, int column)
  {
    // Hidden columns hold empty sub-item text (see SetItem), so their value comes from the record.
    if (!IsColumnVisible(column))
      return GetItemText(GetDataItem(lvItem), column);

    return GetSubItemText(lvItem, column);
  }
  public static ListViewItem.ListViewSubItem AddSubItem(ListViewItem lvItem, string text)
  {
    return lvItem.SubItems.Add(text);
  }
  public static ListViewItem.ListViewSubItem SubItem(ListViewItem item, int column)
  {
    // Returns null for a null item or a column out of range instead of throwing.
    if (item == null || column < 0 || column >= item.SubItems.Count) return null;
    return item.SubItems[column];
  }
  public static void SetSubItemText(ListViewItem item, int column, string text)
  {
    SubItem(item, column).Text = text;
  }
  public static string GetSubItemText(ListViewItem item, int column)
  {
    ListViewItem.ListViewSubItem lvSubItem = SubItem(item, column);
    return lvSubItem == null ? null : lvSubItem.Text;
  }
  private Rectangle GetSubItemRect(int index, int column)
  {
    ListViewItem.ListViewSubItem lvSubItem = SubItem(this[index], column);
    return lvSubItem == null ? Rectangle.Empty : lvSubItem.Bounds;
  }
  // For alternative items.
  private bool showAlt;
  /// <summary>
  /// Switching mode reloads the rows from the alternative or the original list when show is true.
  /// </summary>
  public void ShowAlternative(bool showAlt, bool show)
  {
    if (this.showAlt != showAlt)
    {
      this.showAlt = showAlt;

      ResetAltItems(show);
    }
  }
  public void ClearAltItems()
  {
    altItems = null;
    setItems = null;
    LastShown = false;
  }
  private void ResetAltItems(bool show)
  {
    // Only the "Video" table has an alternative list. The original list is kept in setItems while
    // the alternative one is shown.
    if (allItems == null) allItems = AllItems;

    if (showAlt && allItems != altItems)
    {
      setItems = AllItems;
      altItems = tableName == "Video" ? Database.VDatabase.GetVideoPlus() : null;
    }
    if (altItems != null)
      if (show) SetItems(showAlt ? altItems : setItems);
  }
  private ArrayList altItems;
  private ArrayList setItems;
  private ArrayList allItems;
  private ArrayList AllItems
  {
    // setItems takes precedence while the alternative list is on. Otherwise the records are read
    // from the database on first use and cached.
    get
    {
      if (setItems != null)
        return setItems;
      if (allItems == null)
        return allItems = tableName == null ? null : Database.VDatabase.GetDataItems(tableName);
      return allItems;
    }
  }
  public bool ItemsIsSet
  {
    get { return !Common.IsEmpty(allItems); }
  }
  // For set show items
  public void SetItems(ArrayList items)
  {
    SetItems(items, true);
  }
  /// <summary>
  /// Reloads the current records without rebuilding the texts of cached rows.
  /// </summary>
  public void ResetItems()
  {
    LastShown = false;
    if (ItemsIsSet) SetItems(allItems, false);
  }
  private void SetItems(ArrayList items, bool resetItems)
  {
    // Saves the top and selected record IDs, clears the rows, reuses or drops the cache, loads all
    // records or only the last ones, then restores selection and top row and notifies.
    this.getItems = null;
    inSetItems = true;

    if (HasItems && items != null)
    {
      LastShown = false;
      topDataItemID = TopItemID;
      currentItemID = SelectedItemID;
      // IDs differ between the original and the alternative list, so the records themselves are
      // kept and mapped back after loading.
      if (showAlt)
      {
        var allItems = AllItems;
        int index = FindItemIndex(currentItemID, false);
        currentItem = index >= 0 ? allItems[index] : null;
        index = FindItemIndex(topDataItemID, false);
        topDataItem = index >= 0 ? allItems[index] : null;
      }
    }
    else
    {
      // The nested call made when switching to the alternative list keeps the saved positions from
      // the outer call.
      if (!resetAltItems)
      {
        topDataItemID = 0;
        topDataItem = null;
        currentItemID = 0;
        currentItem = null;
      }
    }

    resetAltItems = false;
    int ones = Common.ItemsCount(items);
    // Rebuilds every cached row when asked to, when the source changed, or when its count no
    // longer matches; otherwise cached rows are reused through FindListItem.
    resetAllItems = resetItems || items == null || items != allItems || ones != TotalCount;
    ClearItems(resetAllItems);

    if (items != null)
    {
      bool resetAltItems = false;
      bool lastShown = LastShown;
      allItems = lastShown ? showAlt ? altItems : AllItems : items;
      if (showAlt)
      {
        // ResetAltItems calls SetItems again with the other list. resetAltItems tells that call to
        // keep the saved positions and makes this call skip its own loading.
        if (altItems == null || allItems != altItems)
          ResetAltItems(this.resetAltItems = resetAltItems = !lastShown);
      }
      if (!resetAltItems)
      {
        LVComparer lvComparer = this.lvComparer;
        var procValue = LastItems;

        if (ones != 0)
        {
          IList addItems = items;
          resetItemText = resetItems;
          // For example, 100 records with ShowCount 20 take records 80 to 99. Unless bit 6 is set
          // they are reversed, so record 99 comes first.
          if ((LastAdded = (procValue & 128) != 0))
          {
            int showCount = ShowCount;
            if (showCount == 0 || showCount > ones) showCount = ones;
            addItems = Array.CreateInstance(allItems[0].GetType(), showCount);
            items.CopyTo(ones - showCount, (Array)addItems, 0, showCount);
            if ((procValue & 64) == 0) Array.Reverse((Array)addItems);
          }
          // When only the last records are shown, the comparer does not sort, so their order
          // stays.
          lvComparer.SortItems = !LastCases;
          LVComparer itemSorter = EnterAdding(true);
          IEnumerator newItems = addItems.GetEnumerator();
          // A filter that is active at the start of the pass skips the records it rejects in
          // AddItem.
          fillterItems = FilterItems != null && FilterItems(null, name);

          while (newItems.MoveNext())
            AddItem((DataItem)newItems.Current, false);

          if (fillterItems) fillterItems = FilterItems(null, null);
          LeaveAdding(itemSorter);
        }
        if (HasItems)
        {
          if (showAlt)
          {
            if (currentItem != null) currentItemID = Database.VDatabase.FindVideoPlusItemID((VideoDataItem)currentItem);
            if (topDataItem != null) topDataItemID = Database.VDatabase.FindVideoPlusItemID((VideoDataItem)topDataItem);
          }
          if (currentItemID > 0) SelectedItemID = currentItemID;
          SelectedIndex = SelectedIndex;
          // Setting the top row may not land exactly, so it is set again up to four times until
          // the top row's ID matches.
          if (topDataItemID > 0 && GetItemIndex(topDataItemID) > 0)
          {
            for (int f = 0; f < 4 && TopItemID != topDataItemID; f++)
              TopItemID = topDataItemID;
          }
        }
        if (LastCases)
        {
          // Shown-last lists sort by column 0; last-added lists get no sort column and, unless bit
          // 6 is set, a descending order.
          lvComparer.Column = LastShown ? 0 : -1;

          if (LastAdded && (procValue & 64) == 0)
            lvComparer.Ascending = false;
        }
        CountIsChanged(!resetAllItems, true);
      }
    }
    else
      ClearAltItems();

    resetAllItems = false;
    resetItemText = false;
    inSetItems = false;
    // Clears the one-shot last-records request.
    this.LastItems &= 127;
  }
  public void CountIsChanged(bool force, bool groups)
  {
    Common.Callback(CountChanged);
    // Regroups only when asked, then recolours rows and updates the free page.
    if (groups) DoGroupItems();
    SetItemsColor(force, true);
    ShowFreePage();
  }
  public void FilterList(bool reset)
  {
    ArrayList letItems = HoldFiltering();

    // A reset with nothing to keep, while only part of the records is shown, reloads every record.
    if (reset && letItems == null && ShownItems != 0)
    {
      ResetItems();
      return;
    }

    if (FilterItems != null && FilterItems(null, name))
    {
      ArrayList remItems = new ArrayList();
      ArrayList addItems = new ArrayList();
      LastShown = false;
      LastAdded = false;
      // When every record is shown, the shown rows are filtered and failures are removed.
      // Otherwise every record is cached first (SetAllItems(-1) never counts down to zero) and the
      // matches are added.
      bool listedItems = HasItems && letItems == null;
      if (!listedItems) SetAllItems(-1);

      IList allItems = listedItems ? Items : (IList)listItems;

      foreach (ListViewItem listItem in allItems)
      {
        if (FilterItems(GetDataItem(listItem), name))
          addItems.Add(listItem);
        else if (listedItems)
          remItems.Add(listItem);
      }
      DoFiltering(addItems, remItems, letItems, false);
      FilterItems(null, null);
    }
  }
  private void ItemsWereAdded(int count)
  {
    // Nothing is reported when no row was added.
    if (count != 0)
    {
      CountIsChanged(true, true);
      MainBase.ShowInfoItem("WereAdded", count, null, true);
    }
  }
  // For recognize header-height.
  static int headerHeight;
  public static int HeaderHeight
  {
    // Until the first row is added, the header height is a fixed default for the Windows version;
    // AddItem then takes it from that row's top.
    get { return headerHeight == 0 ? Program.PrevWindows ? 21 : 23 : headerHeight; }
  }
  // For update in columns.
  public int CanBeModified = 0;
  private int topDataItemID;
  private int currentItemID;
  private object currentItem;
  private object topDataItem;
  private bool resetAltItems;
  private bool resetAllItems;
  private bool resetItemText;
  private bool fillterItems = false;
  public void RefreshItems() { RefreshItems(true, false); }
  public void ResetDataItem(int kind)
  {
    DataItem currentDataItem = SelectedDataItem;
    // Kind 0 always refreshes the row; other kinds refresh it only when the record's Reset reports
    // a change.
    if (currentDataItem != null && (kind == 0 || currentDataItem.Reset(kind)))
      ResetItem(currentDataItem);
  }
  public void ResetItem(DataItem dataItem)
  {
    ResetItem(GetItemIndex(dataItem));
  }
  private void ResetItem(int index)
  {
    // Column widths are rechecked only if some text changed.
    if (SetItem(this[index], false))
      ResetColumnsWidth();
  }
  private bool SetItem(ListViewItem lvItem, bool addItem)
  {
    return SetItem(lvItem, addItem, true, true);
  }
  /// <summary>
  /// Fills or updates the texts and tooltip of a row from its record and returns true if any text
  /// changed. Rows without a record are left alone.
  /// </summary>
  private bool SetItem(ListViewItem lvItem, bool addItem, bool show, bool tips)
  {
    DataItem dataItem = GetDataItem(lvItem);
    bool reset = false;

    if (lvItem == null || dataItem == null)
      return false;

    if (tips)
      lvItem.ToolTipText = GetToolTip(dataItem);

    if (addItem || show)
      for (int index = 0; index < itemNames.Length; index++)
      {
        // Hidden columns get empty text, and GetItemText(ListViewItem, int) reads them from the
        // record instead.
        string text = IsColumnVisible(index) ? GetItemText(dataItem, index) : "";
        if (index == 0)
        {
          if (addItem || lvItem.Text != text)
          {
            lvItem.Text = text;
            reset = true;
          }
        }
        else if (addItem)
        {
          // New rows have only sub-item 0, so appending in column order puts each text at its
          // column index.
          AddSubItem(lvItem, text);
          reset = true;
        }
        else
        {
          string itemText = GetSubItemText(lvItem, index);
          // BothEmpty treats null and "" as equal, so such rows are not rewritten.
          if (!Common.BothEmpty(itemText, text) && itemText != text)
          {
            SetSubItemText(lvItem, index, text);
            reset = true;
          }
        }
      }

    return reset;
  }
  public string GetItemText(DataItem dataItem, int index)
  {
    string itemName = itemNames[index];
    string text = GetValue(dataItem, itemName);

    // Only non-empty values in columns below CanBeModified are changed.
    if (index < CanBeModified && !Common.IsEmpty(text))
    {
      string itemType = GetItemType(index);

      if (itemType == "FullName")
      {
        // In second-name mode the last part comes first and the first part follows through the
        // SecondAtFirst format; names missing either part stay as they are.
        if (AppSettings.SecondName)
        {
          string firstPart, lastPart, middlePart;
          firstPart = InName.GetNameParts(text, out middlePart, out lastPart, false);
          if (!Common.HaveEmpty(firstPart, lastPart))
            text = lastPart + string.Format(AppSettings.SecondAtFirst, firstPart);
        }
      }
      else if (RemoveThe && itemType == "String" && Common.HasIn(MainForm.removeThe, itemName))
        text = AppSettings.EmptyStart(text, true);
    }
    return text;
  }
  public string RemoveEndingThe(string item, int column)
  {
    // The text after the last occurrence of the first ShowEndingThe character is trimmed and
    // lower-cased. If emptyNameStart contains it, the text is cut at that character; one at
    // position 0 does not count.
    if (RemoveThe && AppSettings.WithEndingThe && column < CanBeModified)
    {
      int startIndex = item.LastIndexOf(AppSettings.ShowEndingThe[0]);
      if (startIndex > 0)
      {
        string endPart = item.Substring(startIndex + 1).Trim();
        if (Common.HasIn(AppSettings.emptyNameStart, endPart.ToLower()))
          item = Common.Substring(item, startIndex);
      }
    }
    return item;
  }
  // For drag-drop computer files.
  internal static bool inDragFrom;
  private Point startPoint;
  // For sorting the list-items.
  private LVComparer lvComparer;
  private LVComparer fComparer;
  // For move item-position.
  public bool MoveItem(int index, bool down)
  {
    // inMove stops the selection change from raising SelectedChanged.
    if ((down && index < LastIndex) || (!down && index > 0))
    {
      int newIndex = index + (down ? 1 : -1);
      inMove = true;
      Items.Insert(newIndex, RemoveAt(index));
      SelectedIndex = newIndex;
      inMove = false;
      return true;
    }
    return false;
  }
  // For remove item from finding list.
  public void UpdateItem(bool setWidth)
  {
    // Without setWidth the hidden flag is cleared, so ResetColumnsWidth will not recompute widths
    // for this update.
    if (!setWidth) hidden = false;
    UpdateItem(SelectedItemID);
  }
  public void RemoveItem(int itemID)
  {
    // The row leaves the view, but its cached ListViewItem stays in listItems.
    ListViewItem removed = RemoveAt(GetItemIndex(itemID));

    if (removed != null)
    {
      shownItems.Remove(removed);
      dataItems.Remove(removed.Tag);
    }
  }
  public ListViewItem RemoveAt(int index)
  {
    ListViewItem lvItem = this[index];
    if (lvItem != null)
    {
      // When the visible row count equals the count left after removal, every remaining row fits,
      // so the list scrolls to the top. For example, removing one of 11 rows with 10 visible.
      int lastIndex = ItemsCount - 1;
      bool selected = SelectedIndex == index;
      if (VisibleCount == lastIndex) TopItemIndex = 0;
      Items.RemoveAt(index);
      // A removed selection passes to the row that takes its place, or to the one before when the
      // last row was removed.
      if (selected)
        SelectedIndex = index < lastIndex ? index : index - 1;
    }
    return lvItem;
  }
  // For refresh image and tool-tip pictures.
  private void RefreshItems(bool show, bool tips)
  {
    // Updates every cached row, shown or not, so hidden rows are current when they come back.
    ArrayList listItems = this.listItems;
    if (listItems.Count != 0)
    {
      BeginUpdate();
      Common.SetWaitCursor();
      foreach (ListViewItem lvItem in listItems)
        SetItem(lvItem, false, show, tips);
      EndUpdate();

      if (show) DoGroupItems();
    }
  }
  // For add items incrementally.
  private IEnumerator setAllItems;
  /// <summary>
  /// Caches rows for records not yet in listItems, count per call; a negative count never reaches
  /// zero and caches all. The enumerator is kept, so the next call continues where this one
  /// stopped. Returns false once the cache is complete.
  /// </summary>
  public bool SetAllItems(int count)
  {
    IEnumerator setAllItems = this.setAllItems;
    ArrayList allItems = this.allItems;
    if (allItems == null) allItems = AllItems;

    if (Common.ItemsCount(listItems) == Common.ItemsCount(allItems))
    {
      this.setAllItems = null;
      return false;
    }

    if (setAllItems == null) setAllItems = this.setAllItems = allItems.GetEnumerator();
    while (setAllItems.MoveNext())
    {
      DataItem dataItem = (DataItem)setAllItems.Current;
      if (FindListItem(dataItem) == null)
      {
        ListViewItem lvItem = new ListViewItem();
        lvItem.Tag = dataItem;
        listItems.Add(lvItem);
        SetItem(lvItem, true);
        if ((count = count - 1) == 0) break;
      }
    }
    return true;
  }
  private ListViewItem AddItem(object dataItem, bool force)
  {
    // Filtered-out records are skipped unless force is set.
    if (dataItem == null || !force && fillterItems && !FilterItems(dataItem, name))
      return null;

    // During a full rebuild every row is created anew instead of being found in the cache.
    ListViewItem lvItem = resetAllItems ? null : FindListItem(dataItem);
    bool newItem = lvItem == null;
    if (newItem)
    {
      lvItem = new ListViewItem();
      lvItem.Tag = dataItem;
      listItems.Add(lvItem);
    }
    if (newItem || resetItemText) SetItem(lvItem, newItem);

    // A row already shown is not added again and returns null.
    if (shownItems.Contains(lvItem)) return null;

    Items.Add(lvItem);
    shownItems.Add(lvItem);
    dataItems.Add(dataItem);
    // The first row added gives the real header height.
    if (headerHeight == 0) headerHeight = lvItem.Bounds.Top;
    return lvItem;
  }
  private void UpdateItem(int itemID)
  {
    // Reacts to a change notice. The "DeleteItem" and "ResetItem" flags in Current choose between
    // removing, redrawing, updating and adding the record.
    if (itemID <= 0) return;

    VideoDatabase database = Database.VDatabase;
    int index = FindItemIndex(itemID, false);
    int vIndex = GetItemIndex(itemID);
    bool lvExists = vIndex >= 0;
    bool found = index >= 0;
    ArrayList currentItems = AllItems;
    bool showVideo = setItems != null;
    object forItem = found ? currentItems[index] : null;
    bool deleteItem = Current.GetBoolean("DeleteItem");
    bool resetItem = Current.GetBoolean("ResetItem");

    if (found || lvExists)
      if (resetItem)
      {
        if (lvExists) ResetItem(vIndex);
      }
      else if (deleteItem)
      {
        if (found)
        {
          // A deleted record leaves the cache, the data lists and the source, and the alternative
          // list as well when it is shown.
          listItems.Remove(FindListItem(forItem));
          dataItems.Remove(forItem);
          currentItems.RemoveAt(index);
          if (showVideo) database.RemoveFromPlus((VideoDataItem)forItem);
        }
        if (lvExists) RemoveItem(itemID);
      }
      else
      {
        if (found)
        {
          ((DataItem)forItem).Update();
          if (showVideo) database.SetInVideoPlus((VideoDataItem)forItem);
        }
        if (lvExists)
        {
          ResetItem(vIndex);
          // Refreshes the details shown for the selected record.
          if (SelectedIndex == vIndex) ShowSelected(true);
        }
      }
    else if (!deleteItem && !resetItem)
    {
      try
      {
        DataItem dataItem = database.GetDataItem(tableName, itemID);
        if (dataItem != null)
        {
          bool update = false;
          // In alternative mode the record is merged into the alternative list. update reports
          // whether a new entry was made; otherwise the existing entry is refreshed.
          DataItem plusItem = showVideo ? database.AddToVideoPlus((VideoDataItem)(object)dataItem, ref update) : null;
          ListViewItem lvItem = !showAlt ? AddItem(dataItem, true) : update ? AddItem(plusItem, true) : GetListItem(plusItem);
          if (lvItem != null)
          {
            this.getItems = null;
            if (showAlt && !update)
            {
              if (plusItem != null) ResetItem(plusItem);
            }
            else
            {
              // New records can get the new-item colour, join their letter group and make the
              // widths adjust.
              if (SetNewColor) lvItem.ForeColor = colorN = NewItemColor;
              if (AddToGroup(lvItem, groupItems)) Common.Callback(GroupChanged);
              if (!EqualWidths)
                SetColumnsWidth();
            }
            SelectedItem = lvItem;
          }
        }
      }
      catch (Exception) { }
    }
    // The count changes only when a row was added or a record deleted.
    if (!lvExists || deleteItem)
      CountIsChanged(false, true);
  }
  // For columns event functionality.
  public void ResetColumns(string[] setNames, string[] tipNames, bool[] shownSets, bool[] shownTips, bool localFirst, bool same)
  {
    // Applies new column and tooltip visibility matched by name; same forces every entry to be
    // rewritten. Grouping is switched off while this runs and switched on again at the end, which
    // regroups once.
    int index, nIndex;
    bool shows;
    bool toShow = false;
    bool toTips = false;

    if (shownTips != null)
      for (index = 0; index < tipNames.Length; index++)
      {
        nIndex = Array.IndexOf(tipsNames, tipNames[index]);
        shows = shownTips[index];
        if (same || tipsShows[nIndex] != shows)
        {
          tipsShows[nIndex] = shows;
          toTips = true;
        }
      }
    int prevColumn = firstColumn;

    if (shownSets != null)
      for (index = 0; index < setNames.Length; index++)
      {
        nIndex = Array.IndexOf(itemNames, setNames[index]);
        shows = shownSets[index];
        if (same || itemShows[nIndex] != shows)
        {
          GetColumn(nIndex).Visible = itemShows[nIndex] = shows;
          toShow = true;
        }
      }
    // Recomputes the first visible column, so a change can be detected and the sort column reset.
    int oldColumn = SetColumnIndex(0);
    bool changeLocal = this.localFirst != localFirst && IsColumnVisible(localIndex);
    this.localFirst = localFirst;

    bool groupItems = this.groupItems;
    this.groupItems = false;
    if (changeLocal || oldColumn != prevColumn)
    {
      ResetSortColumn();
      if (!toShow) DoGroupItems();
    }
    if (toShow || toTips) RefreshItems(toShow, toTips);
    if (toShow)
    {
      SetColumnsWidth();
      if (!groupItems) EnsureVisible();
    }
    // Going through the property regroups the rows in a single update.
    if (groupItems) GroupItems = true;
  }
  // For copy to clipboard function.
  private void CopyToClipboard()
  {
    // Builds the clipboard text: an optional header line, optional row numbers, optional group
    // headings and one line per row. The local column comes first when local-first applies.
    string text = null;
    string itemText;
    int index;
    string separator = AppSettings.CopySeparator;
    bool ordinalNumbers = AppSettings.OrdinalNumbers;
    bool addLeadingZero = AppSettings.AddLeadingZero;
    bool copyHeader = AppSettings.CopyListHeader;
    string replace = Common.ForCell(separator);
    bool groupItems = this.groupItems;

    int localIndex = this.localIndex;
    bool frstLocal = !PrepareColumns && LocalFirst || localFirst && CopyFromColumn(localIndex);
    bool breakForGroups = !AppSettings.BreakForGroups ? false : groupItems;
    int ord_Row = 0, colCount = ColumnsCount;

    IList itemGroups;
    ListViewItemCollection itemColl = Items;
    IList itemList = !UseSortedItems ? (IList)itemColl : sortedList;
    // Row numbers are zero-padded to the width Common.GetSize gives for the row count.
    string numFormat = "D" + Common.GetSize(itemList.Count);
    // Dialog mode starts after the empty slot; otherwise copying starts at the first visible
    // column.
    int iniColumn = PrepareColumns ? 1 : SetColumnIndex(0);

    itemGroups = Groups;
    // When numbering restarts for each group, the padding follows the largest group.
    if (addLeadingZero && breakForGroups && ordinalNumbers)
    {
      int maxItems = 0;
      foreach (ListViewGroup lvGroup in itemGroups)
      {
        int forItems = lvGroup.Items.Count;
        if (forItems > maxItems)
          maxItems = forItems;
      }
      numFormat = "D" + Common.GetSize(maxItems);
    }

    int forVisible = 0;
    if (ordinalNumbers && copyHeader) text = AppSettings.OrdinalHeader;

    for (index = iniColumn; index < colCount; index++)
      if (CopyFromColumn(index))
      {
        if (copyHeader)
          text = Common.AddNext(text, GetColumn(index).Text, separator);
        forVisible++;
      }
    // Without grouping, one null group makes the loop run once over all rows.
    if (!groupItems) itemGroups = new ListViewGroup[] { null };

    foreach (ListViewGroup lvGroup in itemGroups)
    {
      if (groupItems)
      {
        if (breakForGroups) ord_Row = 0;
        if (AppSettings.GroupLineBreak)
        {
          if (text != null) text += "\r\n";
          if (AppSettings.SetGroupHeader)
          {
            if (ordinalNumbers) text += separator;
            text += lvGroup.Header;
          }
          // Pads a group heading line with separators to fill the copied columns.
          if (AppSettings.GroupSeparator)
            for (index = 0; index < forVisible - 1; index++) text += separator;
        }
      }
      foreach (ListViewItem lvItem in itemList)
      {
        // Rows keep their list or sorted order inside each group.
        if (!groupItems || lvItem.Group == lvGroup)
        {
          itemText = null;
          if (ordinalNumbers) itemText = (++ord_Row).ToString(addLeadingZero ? numFormat : "");
          if (frstLocal)
            itemText = GetCopyText(lvItem, localIndex, itemText, separator, replace);
          for (index = iniColumn; index < colCount; index++)
            if (!frstLocal || index != localIndex)
              itemText = GetCopyText(lvItem, index, itemText, separator, replace);

          text = Common.NextSet(text, itemText);
        }
      }
    }
    if (Common.SetToClipboard(text))
      MainBase.ShowInfoItem("IsCopied", Common.IfEmpty(FileStrings.GetItemPart("MainTool", name), FileStrings.GetItemPart("Controls", "List")), null, true);
  }
  private string GetCopyText(ListViewItem lvItem, int index, string item, string separator, string replace)
  {
    return !CopyFromColumn(index) ? item
      : Common.ForCell(item, GetItemText(lvItem, index), separator, replace);
  }
  /// <summary>
  /// In black mode a dark new-item colour is lightened so it stays readable.
  /// </summary>
  private Color NewItemColor
  {
    get
    {
      Color newColor = AppSettings.UseItemColor ? AppSettings.NewItemColor : AppConfig.GetBColor(AppConfig.BaseColor);
      return AppConfig.BlackMode && Colors.IsDarkColor(newColor) ? Colors.GetRelColor(newColor, 80) : newColor;
    }
  }
  /// <summary>
  /// Ending suspension applies the colours and widths that were held back.
  /// </summary>
  public bool SuspendShow
  {
    set
    {
      if (!(suspendShow = value))
      {
        SetItemsColor(false, true);
        SetColumnsWidth();
      }
    }
  }
  // For reset items color-contrast functions.
  public void ResetItemsColor(bool reset)
  {
    // Rows are recoloured only when asked or when the odd-row setting changed.
    bool setOddColor = AppSettings.SetMiniOdd;
    DrawLineBack = AppSettings.DrawLineBack;

    if (reset || SetOddColor != setOddColor)
    {
      SetOddColor = setOddColor;
      SetItemsColor(true, true);
    }
  }
  Color colorF;
  Color colorS;
  bool suspendShow;
  /// <summary>
  /// Paints alternating row backgrounds. With 5 rows, rows 1 and 3 get color1 and rows 0, 2 and 4
  /// get color2. Lists of fewer than two rows, suspended lists, and, unless forced, lists without
  /// odd colouring are skipped.
  /// </summary>
  public void SetItemsColor(bool force, bool reset)
  {
    if (suspendShow || ItemsCount < 2 || !force && !SetOddColor)
      return;

    Color color1, color2;
    color1 = color2 = BackColor;
    if (SetOddColor)
    {
      // Grouped lists are tinted only when sorted by the first column.
      if (!groupItems || SortColumn == FirstColumn)
      {
        bool darkMode = color1 != SystemColors.Window;
        int darkDegree = darkMode ? AppSettings.InDarkMode : AppSettings.InLightMode;
        // A negative degree swaps which rows carry the tint.
        bool selectColor = darkDegree < 0;
        darkDegree = Math.Abs(darkDegree);

        bool byFormColor = AppSettings.ByFormColor;
        if (!darkMode && !byFormColor) darkDegree = -darkDegree;

        // The tint comes from the form colour or from the list background; in dark mode it is
        // measured from black or from the background.
        Color miniOdd = byFormColor ? darkMode
          ? Colors.GetRelColor(color1, darkDegree)
          : Colors.GetLumColor(AppConfig.FormColor, 240 - (int)(darkDegree * 2.4f))
          : Colors.GetRelColor(darkMode ? Color.Black : color1, darkMode ? darkDegree * 3 / 2 : darkDegree);

        Color swapColors = color2;
        color1 = selectColor ? swapColors : miniOdd;
        color2 = selectColor ? miniOdd : swapColors;
      }
    }
    // Rows are repainted only when reset or when either colour moved by more than 2.
    if (reset || !Colors.Equals(colorF, color1, 2) || !Colors.Equals(colorS, color2, 2))
    {
      colorF = color1;
      colorS = color2;
      int itemIndex = 0;
      foreach (ListViewItem listItem in Items)
        listItem.BackColor = itemIndex++ % 2 != 0 ? color1 : color2;
    }
  }
  private Color colorN;
  public void SetNewItemsColor()
  {
    // Items that still carry the old new-item colour get the new one. An empty colorN means no
    // item was marked.
    Color oldColor = colorN;
    Color newColor = NewItemColor;
    if (SetNewColor && !Colors.IsEmpty(oldColor) && !Colors.Equals(oldColor, newColor, 2))
    {
      foreach (ListViewItem lvItem in listItems)
        if (lvItem.ForeColor == oldColor)
          lvItem.ForeColor = newColor;
      colorN = newColor;
    }
  }
  // For remember scroll-position when switch the filter.
  string isShown;
  bool groupItems;
  public EventCallback GroupChanged = null;
  /// <summary>
  /// Parallel lists: the group key at each index belongs to the ListViewGroup at the same index.
  /// </summary>
  private ArrayList letterKeys;
  private ArrayList letterGroups;
  private void ClearLetters()
  {
    if (letterKeys != null)
    {
      letterKeys.Clear();
      letterGroups.Clear();
    }
  }
  public void SetGroupItems(EventCallback groupChanged)
  {
    // Until this runs, the letter lists are null and every grouping method does nothing.
    letterKeys = new ArrayList();
    letterGroups = new ArrayList();
    GroupChanged += groupChanged;
  }
  public ArrayList Letters
  {
    get
    {
      // Sorts the keys and the groups together before returning the keys.
      Arrays.Sort(letterKeys, letterGroups);
      return letterKeys;
    }
  }
  public bool GroupItems
  {
    get { return groupItems; }
    set
    {
      if (groupItems != value)
      {
        groupItems = value;
        DoGroupItems(true);
      }
    }
  }
  private bool AddToGroup(ListViewItem lvItem, bool addItem)
  {
    // Finds or creates the group for the row's first letter and assigns the row to it when addItem
    // is set. Returns true if a new group was created.
    ArrayList keys = letterKeys;
    if (keys == null) return false;

    string key;
    string header;
    GetLetters(lvItem, out key, out header);

    ArrayList groups = letterGroups;
    int index = keys.IndexOf(key);
    bool newItem = index < 0;
    ListViewGroup group;

    if (newItem)
    {
      group = new ListViewGroup(key, header);
      groups.Add(group);
      keys.Add(key);
    }
    else
      group = (ListViewGroup)groups[index];

    if (addItem) lvItem.Group = group;

    return newItem;
  }
  private void GetLetters(ListViewItem lvItem, out string key, out string header)
  {
    // For example, "alien" gives key "A", "2001" gives "0" with header "0 - 9", empty text falls
    // into the digit group, and other characters give "+".
    string text = GetSubItemText(lvItem, FirstColumn);
    char c = text.Length == 0 ? '0' : text[0];

    if (Char.IsLetter(c))
    {
      key = header = new string(Char.ToUpper(c), 1);
      return;
    }
    if (Char.IsDigit(c))
    {
      key = "0";
      header = "0 - 9";
      return;
    }
    key = header = "+";
  }
  public void DoGroupItems()
  {
    DoGroupItems(false);
    SetColumnsWidth();
    Common.Callback(GroupChanged);
  }
  public void DoGroupItems(bool update)
  {
    // Without update the letters are rebuilt from the shown rows. With update the existing letters
    // are reused and the selection is kept across the change.
    if (!update) ClearLetters();
    ArrayList keys = letterKeys;
    ArrayList groups = letterGroups;

    if (keys == null || !HasItems) return;
    ListViewItem selectedItem = update ? EnterGrouping() : null;

    if (groupItems || !update)
    {
      if (keys.Count == 0)
        foreach (ListViewItem item in shownItems)
          AddToGroup(item, false);
      // Groups are sorted by key before they are added, so letters appear in order.
      if (groupItems && keys.Count != 0)
      {
        Arrays.Sort(keys, groups);
        ListViewGroup[] newGroups = new ListViewGroup[groups.Count];
        groups.CopyTo(newGroups);
        Groups.Clear();
        Groups.AddRange(newGroups);

        foreach (ListViewItem item in Items)
          AddToGroup(item, true);
      }
    }
    else
      Groups.Clear();

    if (update) LeaveGrouping(selectedItem);
  }
  /// <summary>
  /// Shows only the rows whose letter key is in letters; empty letters shows every letter again.
  /// Filtering always works on shownItems, so the shown-row list stays complete.
  /// </summary>
  public void ShowForGroups(string letters)
  {
    bool none = Common.IsEmpty(letters);
    bool empty = Common.IsEmpty(isShown);

    if (Common.IsEmpty(shownItems) || none && empty || isShown == letters) return;

    ArrayList replaceItems = new ArrayList();
    ArrayList removeItems = new ArrayList();
    ArrayList visibleItems = new ArrayList();
    Common.SetWaitCursor();
    ListViewItem selectedItem = EnterGrouping();

    if (none)
      visibleItems = shownItems;
    else foreach (ListViewItem item in shownItems)
      {
        string forKey;
        string header;
        GetLetters(item, out forKey, out header);
        char first = forKey[0];
        // Whether the row is on screen under the previous letter choice.
        bool contains = empty || Common.HasIn(isShown, first);
        bool show = none || Common.HasIn(letters, first);
        if (show != contains)
          (show ? replaceItems : removeItems).Add(item);
        if (show)
          visibleItems.Add(item);
      }
    // Clears and refills instead of removing rows one by one when every letter comes back or more
    // than a third of the rows would go. For example, 40 removals out of 90 rows rebuilds.
    if (none || removeItems.Count > ItemsCount / 3)
    {
      Items.Clear();
      replaceItems = visibleItems;
    }
    else
      foreach (ListViewItem item in removeItems)
        Items.Remove(item);

    if (replaceItems.Count != 0)
    {
      LVComparer pComparer = EnterAdding(false);
      foreach (ListViewItem item in replaceItems)
      {
        bool grouped = item.Group != null;
        // Keeps a re-added row's group in step with the current grouping state.
        if (grouped != groupItems)
        {
          if (grouped)
            item.Group = null;
          else
            AddToGroup(item, true);
        }
        Items.Add(item);
      }
      ListViewItemSorter = pComparer;
    }
    isShown = letters;

    LeaveGrouping(selectedItem);
    Cursor.Current = Cursors.Default;
  }
  // For others list items.
  private ListViewItem EnterGrouping()
  {
    // Returns the selection, which LeaveGrouping restores after the change and a recolour without
    // regrouping.
    BeginUpdate();
    ListViewItem selectedItem = SelectedItem;
    SelectedIndex = 0;
    return selectedItem;
  }

  private void LeaveGrouping(ListViewItem selectedItem)
  {
    EndUpdate();
    SelectedItem = selectedItem;
    CountIsChanged(true, false);
  }
  public void FindForLetter(string letter)
  {
    if (!Common.IsEmpty(letter))
      FindForLetter(letter[0]);
  }
  private void FindForLetter(char find)
  {
    FindForLetter(find, FirstColumn);
  }
  /// <summary>
  /// Searches from the row after the selection to the end, then wraps from row 0. When the selected
  /// row is visible and already starts with the letter, or SelectAtOnce is on, the match is
  /// selected; otherwise the match is only scrolled to the top unless it is already visible.
  /// </summary>
  private void FindForLetter(char find, int column)
  {
    if (HasItems)
    {
      find = char.ToUpper(find);
      int start = SelectedIndex;
      bool show = AppSettings.SelectAtOnce || column != FirstColumn ||
        IsItemVisible() && Common.StartsWith(GetItemText(start, column), find);
      if (!FindForLetter(find, column, ++start, ItemsCount, show))
        FindForLetter(find, column, 0, start, show);
    }
  }
  private bool FindForLetter(char find, int column, int index, int next, bool show)
  {
    for (; index < next; index++)
    {
      if (Common.StartsWith(GetItemText(index, column), find))
      {
        // In grouped lists the match is only brought into view and is not selected.
        if (groupItems)
          base.EnsureVisible(index);
        else
        {
          if (show || IsItemVisible(this[index]))
            SelectedIndex = index;
          else
            TopItemIndex = index;
        }
        return true;
      }
    }
    return false;
  }
  // For necessary tool-tips.
  public bool WithPlusTip
  {
    // Updates the help under the mouse at once if the list is focused.
    set
    {
      tipsPlus = value;
      if (Focused) InitItemHelp(1);
    }
  }
  public bool WithItemTip
  {
    get
    {
      // Item tips are on when set, or in the main form when the setting is on or Ctrl is down.
      return toolTips || InMainForm && (AppSettings.ListItemsHelp || Common.IsControl);
    }
    set
    {
      toolTips = value;
      if (Focused) InitItemHelp(1);
    }
  }
  /// <summary>
  /// Adds the record's extra text to the tip and returns the show time. For example, a 50-character
  /// tip with a limit of 40 raises the limit to 50 and the time from 3000 to 5000 ms.
  /// </summary>
  private int GetToolTipPlus(ListViewItem lvItem, ref string tipText)
  {
    int showTime = 3000;
    if (tipsPlus && lvItem != null)
    {
      string tipPlus = GetDataItem(lvItem).TipPlus;
      if (!Common.IsEmpty(tipPlus))
      {
        int minIfPlus = AppSettings.MaxInTipsPlus;
        if (!Common.IsEmpty(tipText))
        {
          if (minIfPlus < tipText.Length) minIfPlus = tipText.Length;
          tipText += '\n';
          showTime += 2000;
        }
        tipText = tipText + Common.ShortText(tipPlus, minIfPlus, 0);
      }
    }
    return showTime;
  }
  public string GetToolTip(DataItem dataItem)
  {
    string[] tipNames = tipsNames;
    bool[] tipShows = tipsShows;
    string toolTip = null;

    // Joins the values of the shown tip fields; without tipsShows every field counts.
    if (!Common.IsEmpty(tipNames))
      for (int index = 0; index < tipNames.Length; index++)
        if (tipShows == null || tipShows[index])
          toolTip = Common.NextTip(toolTip, GetValue(dataItem, tipNames[index]));

    return toolTip;
  }
  private ListViewItem GetItemAt(Point point)
  {
    // Mono's HitTest throws for a point left of or above the list, where .NET finds no item.
    ListViewHitTestInfo hit = ClientRectangle.Contains(point) ? HitTest(point) : null;
    return hit == null ? null : hit.Item;
  }
  private bool skipItemHelp;
  Point ptMouse;
  ListViewItem lvHover = null;
  ItemImage itemImage;
  internal ListViewItem lvOver = null;
  /// <summary>
  /// Kind 0 comes from hover, 3 from mouse movement and 1 from a settings change. The ToolTip
  /// object is the lock shared by this and the other help methods.
  /// </summary>
  public void InitItemHelp(int kind)
  {
    if (WithItemTip || InMainForm && AppSettings.ShowItemImage)
    {
      Monitor.Enter(toolTip);
      ListViewItem lvItem = GetItemAt(ptMouse = PointToClient(Control.MousePosition));
      // True when the mouse is over a different item than before.
      bool otherItem = lvHover != lvItem;
      bool hoverItem = lvItem != null;

      if (otherItem || kind != 0)
      {
        bool notToShow = kind == 3;
        if (otherItem || !hoverItem)
          HideItemHelp(kind != 0 && !notToShow ? 2 : hoverItem ? 1 : 0);

        if (hoverItem)
        {
          // Kind 3 only tracks the hovered row; otherwise one delayed ShowItemHelp is scheduled
          // unless one is already pending.
          if (!notToShow)
          {
            lvHover = lvItem;
            if (InTime.FindToCall(ShowItemHelp) == null)
              InTime.SetToCall(ShowItemHelp, AppSettings.ItemHelpDelay, true);
          }
        }
      }
      Monitor.Exit(toolTip);
    }
    else if (kind == 1)
      HideItemHelp(2);
  }
  /// <summary>
  /// Bit 0 asks for a text tip and bit 1 for an image. It is 0 when the mouse moved since
  /// InitItemHelp or no longer points at the hovered row.
  /// </summary>
  private int InItemHelp
  {
    get
    {
      int status = 0;
      ListViewItem lvItem = lvHover;
      Point point = PointToClient(Control.MousePosition);
      if (point == ptMouse && lvItem != null && lvItem == GetItemAt(point))
      {
        if (WithItemTip) status = 1;
        if (InMainForm && AppSettings.ShowItemImage && !Common.IsAlt && !Common.IsShift)
          if (Common.IsControl || !AppSettings.ShowWithControl)
            if (GetDataItem(lvItem).ImageID != 0) status |= 2;
      }
      return status;
    }
  }
  private void ShowItemHelp()
  {
    ToolTip toolTip = this.toolTip;
    Monitor.Enter(toolTip);

    try
    {
      // One-shot skip set by wheel selection, so a pending tip does not appear after scrolling.
      if (skipItemHelp)
      {
        skipItemHelp = false;
        return;
      }
      int status = InItemHelp;
      if (status == 0) return;

      ListViewItem lvItem = lvHover;
      bool ctrlIsDown = Common.IsControl;
      if (Common.HasBit(status, 0))
      {
        string toolTipText = lvItem.ToolTipText;
        int showTime = GetToolTipPlus(lvItem, ref toolTipText);

        // Rows cut off when drawn show their full first-column text in the tip.
        if (ellipsed.Contains(lvItem))
          toolTipText = Common.NextSet(SubItem(lvItem, FirstColumn).Text, toolTipText);
        bool emptyString = Common.IsEmpty(toolTipText);

        if (toolTips && AppConfig.ControlTips)
        {
          if (emptyString)
            toolTip.Hide(this);
          else if (!ctrlIsDown || toolTip.Tag == null)
          {
            Point p = Control.MousePosition;
            // The tip appears 20 pixels below the cursor, or 20 above it within 36 pixels of the
            // bottom of the virtual screen.
            p.Y += p.Y < SystemInformation.VirtualScreen.Height - 36 ? 20 : -20;
            toolTip.Show(Strings.GetShownTip(toolTipText, false), this, PointToClient(p), showTime);
          }
        }
        else
        {
          if (!emptyString)
          {
            // Without control tips the text goes to the status line, with each line break turned
            // into " | ".
            if (InMainForm && !toolTipText.Contains("\n")) toolTipText += " | ";
            toolTipText = toolTipText.Replace("\n", " | ");
          }
          MainBase.ShowInfoText(toolTipText);
        }
      }
      if (Common.HasBit(status, 1))
      {
        if (!AppSettings.ShowWithControl || ctrlIsDown && !Common.IsEmpty(MainForm.timeCtrl))
        {
          if (AppSettings.PlusForImage == 0 || ctrlIsDown)
            ShowDataItem();
          else
            InTime.SetToCall(ShowDataItem, AppSettings.PlusForImage);
        }
      }
      // The time of showing, which HideItemHelp compares against its 3.5 second limit.
      toolTip.Tag = DateTime.Now;
    }
    finally { Monitor.Exit(toolTip); }
  }
  /// <summary>
  /// Kind 0 hides only while Ctrl is up. Kind 3 delays hiding the image, kind 4 keeps it, and kind
  /// 2 also forgets the hovered row. Returns true if something was hidden within 3.5 s of being
  /// shown.
  /// </summary>
  public bool HideItemHelp(int kind)
  {
    bool did = false;
    ToolTip toolTip = this.toolTip;
    Monitor.Enter(toolTip);
    object start = toolTip.Tag;
    bool mainForm = InMainForm;
    bool ctrlIsUp = !Common.IsControl;

    if (start != null)
    {
      if (kind != 0 || ctrlIsUp)
      {
        InTime.SetToCall(ShowDataItem, 0);
        InTime.SetToCall(ShowItemHelp, 0, true);
        int imageTime = Math.Max(AppSettings.PlusForImage, 300);

        // May pass the current item to the main display instead, depending on the Ctrl timing and
        // the form.
        if (MainBase.HasToShowCurrent)
          if (ctrlIsUp && kind != 1)
            if (kind < 3 || DateTime.Now - MainForm.timeCtrl > TimeSpan.FromSeconds(2))
              if (mainForm && !MainForm.nextKey || !mainForm && !AppConfig.ControlTips)
              { MainBase.SetShowCurrent(imageTime); did = true; }

        if (kind == 3) InTime.SetToCall(hideItemImage, imageTime, false, true);
        else
        {
          toolTip.Hide(this);
          if (kind != 4 && HideItemImage(true)) did = true;
        }

        bool time = DateTime.Now - (DateTime)start < TimeSpan.FromMilliseconds(3500);

        // Tag is cleared when something was hidden or the tip was older than 3.5 s.
        if (did || !time) toolTip.Tag = null;
        if (kind == 2) lvHover = null;
        did = did && time;
      }
    }
    Monitor.Exit(toolTip);
    return did;
  }
  protected override void OnMouseHover(EventArgs ea)
  {
    base.OnMouseHover(ea);
    InitItemHelp(0);
  }
  protected override void OnMouseLeave(EventArgs ea)
  {
    base.OnMouseLeave(ea);
    HideItemHelp(2);
    HideOverItem();
  }
  private ItemImage ItemImage
  {
    get
    {
      if (itemImage == null)
        itemImage = new ItemImage(this.Parent);
      return itemImage;
    }
  }
  public void ShowDataItem()
  {
    // Shows the image only if the mouse is still on the hovered row, then schedules hiding it
    // after ShowImageTime.
    if (Common.HasBit(InItemHelp, 1))
    {
      ItemImage.ShowItem(GetDataItem(lvHover), this, false, AppSettings.ShowImageSize);
      InTime.SetToCall(hideItemImage, AppSettings.ShowImageTime);
    }
  }
  private void hideItemImage()
  {
    HideItemImage(false);
  }
  // For necessary show image.
  public bool HideItemImage(bool force)
  {
    // Hides the image unless Ctrl is held, which a forced call ignores. Returns true only if the
    // image was visible.
    Monitor.Enter(toolTip);
    try
    {
      if (force || !Common.IsControl)
      {
        if (!InMainForm || !MainBase.HasToShowCurrent) toolTip.Tag = null;
        ItemImage itemImage = this.itemImage;
        if (Common.IsVisible(itemImage))
        {
          itemImage.SendToBack();
          itemImage.Hide();
          return true;
        }
      }
    }
    finally { Monitor.Exit(toolTip); }
    return false;
  }
  public void CopyItemImage(bool save)
  {
    ItemImage.ShowItem(SelectedDataItem, null, save, AppSettings.CopyImageSize);
  }
  // For on-mouse item-over-color.
  private bool darkColor;
  internal void RedrawItem(ListViewItem lvItem, bool wait)
  {
    if (lvItem != null)
    {
      int index = lvItem.Index;
      if (index >= 0) RedrawItems(index, index, wait);
    }
  }
  public void HideOverItem()
  {
    ListViewItem lvOver = this.lvOver;

    // Clears the field before redrawing, so the row paints without the hover colour.
    this.lvOver = null;
    RedrawItem(lvOver, false);
  }
  public void ShowOverItem()
  {
    // The hover highlight needs the UseOverColor setting and no mouse button held.
    ListViewItem lvItem = AppSettings.UseOverColor && MouseButtons == 0 ? GetItemAt(PointToClient(Control.MousePosition)) : null;
    if (lvOver != lvItem)
    {
      HideOverItem();
      RedrawItem(lvOver = lvItem, true);
    }
  }
  private void ReturnSelected()
  {
    // Selects the last selected row again when unselecting is not allowed.
    if (HasItems && !CanUnselect && !HasSelected)
      SelectedItem = selectedItem;
  }
  // For clear-make list.
  public void ClearItems(bool all)
  {
    // With all set it also drops the source, the row cache, the caching enumerator and the
    // new-item colour.
    ListView.SelectedIndexCollection indexes = SelectedIndices;
    if (indexes != null) indexes.Clear();
    if (all)
    {
      allItems = null;
      listItems.Clear();
      setAllItems = null;
      colorN = Color.Empty;
    }
    Items.Clear();
    shownItems.Clear();
    dataItems.Clear();

    ClearLetters();
    isShown = null;
    GC.Collect();
  }
  private void MakeSelected(object item)
  {
    // Activates a selection that was already visible; one that had to be scrolled into view is
    // only shown. Enter passes null and Space passes the list itself to ActivateTheItem.
    if (!EnsureVisible())
      if (CanActivate)
        if (ActivateTheItem == null || ActivateTheItem(item))
        { ActivateItem(); return; }

    ShowSelected(true);
  }
  public void ShowSelected(bool visible)
  {
    HideItemHelp(2);
    if (Visible && HasSelected)
    {
      if (visible) EnsureVisible();
      if (ShowSelectedItem != null)
      {
        // The focus returns to the list after the shown item's browser takes it, if RefreshBrowser
        // is on.
        isToReturnFocus = Focused && AppSettings.RefreshBrowser;
        ShowSelectedItem(SelectedData);
      }
    }
  }
  private bool activateItem;
  private bool withAlt = false;
  private bool withShift = false;
  private bool withControl = false;
  private void ActivateItem()
  {
    // In the main form the Alt, Shift and Ctrl state is taken now and replayed 222 ms later in
    // ActivateHere.
    if (CanActivate)
    {
      if (InMainForm)
      {
        withAlt = Common.IsAlt;
        withShift = Common.IsShift;
        withControl = Common.IsControl;
        if (withControl && InMainForm && AppSettings.ShowWithControl) HideItemHelp(0);
        InTime.SetToCall(ActivateHere, 222);
        return;
      }
      ActivateSelected(SelectedData);
    }
  }
  private void ActivateHere()
  {
    if (CanActivate)
    {
      // Sets the modifier flags for the activation call only, then clears them.
      Common.isAlt = withAlt;
      Common.isShift = withShift;
      Common.isControl = withControl;
      ActivateSelected(SelectedData);
      Common.isControl = false;
      Common.isShift = false;
      Common.isAlt = false;
    }
  }
  // For use implisit counting of items.
  public ListViewItem this[int index]
  {
    get
    {
      // Returns null for any index out of range instead of throwing.
      if (index < 0 || index >= ItemsCount) return null;
      return Items[index];
    }
  }
  public int ItemsCount
  {
    get { return Items.Count; }
  }
  public int LastIndex
  {
    get { return ItemsCount - 1; }
  }
  public bool HasItems
  {
    get { return ItemsCount != 0; }
  }
  public bool CanActivate
  {
    get { return ActivateSelected != null && HasSelected; }
  }
  // For selecting items.
  public int TotalCount { get { return Common.ItemsCount(allItems); } }
  /// <summary>
  /// 0 means every record is shown, 1 filtered, 2 last added and 3 last shown.
  /// </summary>
  public int ShownItems
  {
    get
    {
      if (TotalCount != ItemsCount)
      {
        if (!LastShown)
          return !LastAdded ? 1 : 2;
        else
          return 3;
      }
      return 0;
    }
  }
  public bool HasSelected
  {
    get
    {
      ListView.SelectedIndexCollection indices = SelectedIndices;
      return indices != null && indices.Count != 0;
    }
  }
  public int SelectedIndex
  {
    get { return !HasSelected ? -1 : SelectedItem.Index; }
    // Out-of-range values clear the selection when unselecting is allowed; otherwise they select
    // row 0 if nothing is selected and keep any current selection.
    set
    {
      try
      {
        ListView.SelectedIndexCollection selectedIndices = SelectedIndices;
        if (selectedIndices != null && Created && HasItems)
        {
          if (value < 0 || value > LastIndex)
          {
            if (CanUnselect) selectedIndices.Clear();
            else if (!HasSelected) SelectedIndex = 0;
            return;
          }
          // Single selection is in force (MultiSelect is off), so adding an index replaces the old
          // selection.
          if (value != SelectedIndex) selectedIndices.Add(value);
          EnsureVisible();
        }
      }
      catch (Exception)
      {
      }
    }
  }
  public object SelectedData
  {
    get { return !HasSelected ? null : SelectedItem.Tag; }
  }
  public int SelectedItemID
  {
    get { return !HasSelected ? 0 : SelectedDataItem.ItemID; }
    set
    {
      if (value != 0 && value != SelectedItemID)
        SelectedIndex = GetItemIndex(value);
    }
  }
  public DataItem SelectedDataItem
  {
    get { return SelectedData as DataItem; }
    set
    {
      if (value != null && value != SelectedDataItem)
        SelectedIndex = GetItemIndex(value);
    }
  }
  public ListViewItem SelectedItem
  {
    get { return HasSelected ? SelectedItems[0] : null; }
    set
    {
      if (value != null && value != SelectedItem)
        SelectedIndex = Items.IndexOf(value);
    }
  }
  // For selecting item by name.
  public string SelectedName
  {
    // Tries an exact first-column match, then a prefix match, searching from the end when
    // SetLastItem is on. A value equal to the selected row's name changes nothing.
    set
    {
      int next, first, last;

      int vLength = Common.LastIndex(value);
      if (vLength < 0 || !HasItems || Common.SameNames(HasSelected ? FirstColumnItem(SelectedIndex) : null, value))
        return;
      if (SetLastItem)
      {
        next = -1;
        first = LastIndex;
        last = 0;
      }
      else
      {
        next = 1;
        last = LastIndex;
        first = 0;
      }
      if (vLength < 4)
        return;

      int index = first;
      do
      {
        if (Common.SameNames(FirstColumnItem(index), value))
        {
          SelectedIndex = index;
          return;
        }
        if (index == last)
          break;
        index += next;
      }
      while (true);

      index = first;
      do
      {
        if (Common.HasAsPrefix(FirstColumnItem(index), value))
        {
          SelectedIndex = index;
          return;
        }
        if (index == last)
          break;
        index += next;
      }
      while (true);

      // When the Common digit checks on the value pass, the search is retried with "0" inserted at
      // position vLength.
      if (Common.LastDigits(value) == 1 && Common.FromDigits(value) < vLength)
        SelectedName = value.Insert(vLength, "0");
    }
  }
  /// <summary>
  /// Returns 1 if the record was already selected, 2 if selected among the shown rows, 3 if added
  /// from the source because of force, and 0 otherwise.
  /// </summary>
  public int SelectItem(int itemID, bool force)
  {
    if (itemID > 0)
    {
      if (SelectedItemID == itemID) return 1;

      int index = GetItemIndex(itemID);
      if (index >= 0)
      {
        SelectedIndex = index;
        return 2;
      }
      if (force && ShownItems != 0)
      {
        if ((index = FindItemIndex(itemID, true)) >= 0)
        {
          SelectedItem = AddItem(allItems[index], false);
          ItemsWereAdded(1);
          return 3;
        }
      }
    }
    return 0;
  }
  private bool HasTopItem
  {
    // Grouped lists report no top row.
    get { return !groupItems && base.TopItem != null; }
  }
  private object TopData
  {
    get { return !HasTopItem ? null : base.TopItem.Tag; }
  }
  private int TopItemID
  {
    get { return !HasTopItem ? 0 : TopObject.ItemID; }
    set
    {
      if (value != TopItemID)
        TopItem = GetListItem(value);
    }
  }
  private DataItem TopObject
  {
    get { return TopData as DataItem; }
    set
    {
      if (value != TopObject)
        TopItem = GetListItem(value);
    }
  }
  private ListViewItem TopItem
  {
    set { TopItemIndex = value != null ? value.Index : 0; }
  }
  public int TopItemIndex
  {
    // Grouped lists report 0; without a top row the result is -1.
    get { return !groupItems || !HasItems ? !HasTopItem ? -1 : base.TopItem.Index : 0; }
    set { SetTopItemIndex(value, false); }
  }
  private void SetTopItemIndex(int index, bool corrected)
  {
    if (!HasItems) return;
    // Clamps to the row range; a list whose rows all fit always stays at row 0.
    AppConfig.InMinMaxValue(ref index, 0, LastIndex);
    // Mono's list scrolls to the top item even when all rows fit, leaving the rows above it out of
    // reach; such a list stays at its first row.
    if (ItemsCount <= VisibleCount) index = 0;
    if (index != TopItemIndex)
    {
      HideOverItem();

      try { base.TopItem = this[index]; }
      catch (Exception) { }
      int oldIndex = TopItemIndex;
      // One correction: if the list lands more than one row above the target, the target moves on
      // by the shortfall. For example, asking for 50 and landing on 46 asks for 54.
      if (oldIndex < index - 1 && !corrected)
      {
        SetTopItemIndex(index + index - oldIndex, true);
        return;
      }
      ShowOverItem();
    }
  }
  /// <summary>
  /// Places a far-away selection one row below the top before scrolling to it. For example, with 10
  /// rows visible, top 0 and selection 30 the top becomes 29; a selection within the first screen
  /// scrolls to 0. Returns true if scrolling was needed.
  /// </summary>
  public bool EnsureVisible()
  {
    int selectedIndex = SelectedIndex;
    if (selectedIndex >= 0 && !IsItemVisible())
    {
      int visibleCount = VisibleCount;
      int topIndex = TopItemIndex;

      if (selectedIndex < visibleCount)
        TopItemIndex = 0;
      else if (selectedIndex > topIndex + visibleCount + 1 || selectedIndex < topIndex - 1)
        TopItemIndex = selectedIndex - 1;

      base.EnsureVisible(selectedIndex);
      ShowOverItem();
      return true;
    }
    return false;
  }
  private bool IsItemVisible(ListViewItem item)
  {
    if (item != null)
    {
      Rectangle r = item.Bounds;
      // A row counts as visible only when it lies fully between the header and the bottom edge.
      if (r.Top >= HeaderHeight)
        return item.Bounds.Bottom <= ClientSize.Height;
    }
    return false;
  }
  private bool IsItemVisible()
  {
    return IsItemVisible(SelectedItem);
  }
  // For get item-data.
  public static DataItem GetDataItem(ListViewItem lvItem)
  {
    return lvItem != null ? lvItem.Tag as DataItem : null;
  }
  public DataItem GetDataItem(int index)
  {
    return GetDataItem(this[index]);
  }
  private ListViewItem GetListItem(int itemID)
  {
    return this[GetItemIndex(itemID)];
  }
  private ListViewItem GetListItem(DataItem dataItem)
  {
    return this[GetItemIndex(dataItem)];
  }
  public int GetItemIndex(DataItem dataItem)
  {
    foreach (ListViewItem lvItem in Items)
      if (GetDataItem(lvItem) == dataItem) return lvItem.Index;
    return -1;
  }
  public int GetItemIndex(int itemID)
  {
    foreach (ListViewItem lvItem in Items)
      if (GetDataItem(lvItem).ItemID == itemID) return lvItem.Index;
    return -1;
  }
  private ListViewItem FindListItem(object tagItem)
  {
    DataItem dItem = tagItem as DataItem;

    foreach (ListViewItem lvItem in listItems)
      if (dItem != null && DataItem.TheSame(dItem, GetDataItem(lvItem)) || dItem == null && lvItem.Tag.Equals(tagItem))
        return lvItem;
    return null;
  }
  public int FindItemIndex(int itemID, bool currentItems)
  {
    int index = 0;

    if (ItemsIsSet && itemID > 0)
    {
      // currentItems searches the allItems field; otherwise AllItems is searched, which means the
      // original list while the alternative list is on.
      IEnumerator items = (currentItems ? allItems : AllItems).GetEnumerator();
      while (items.MoveNext())
      {
        if (((DataItem)items.Current).ItemID == itemID) return index;
        index++;
      }
    }
    return -1;
  }
  // For languages apply.
  public void ApplyLanguage()
  {
    IEnumerator columns = Columns.GetEnumerator();
    while (columns.MoveNext()) ((LVColumn)columns.Current).ApplyLanguage();
    if (!EqualWidths) SetColumnsWidth();
  }
  public void DoScrollItems(bool down)
  {
    int topIndex = TopItemIndex;
    if (!down && topIndex > 0) topIndex--;
    if (down && topIndex < LastIndex) topIndex++;
    TopItemIndex = topIndex;
  }
  /// <summary>
  /// Delta 0 starts from the first row going forward and delta 2 from the last row going backward.
  /// Without find the target is only clamped. With find the first checked or new-coloured row is
  /// returned; the search wraps once and returns the selection when nothing is found.
  /// </summary>
  private int GetNextSetItem(int delta, bool find)
  {
    int selectedIndex = SelectedIndex;
    if (selectedIndex < 0) return -1;

    int index = selectedIndex + delta;
    int lastIndex = LastIndex;
    bool initItem = delta == 2 || delta == 0;
    if (initItem)
    {
      if (delta == 0)
      {
        delta = 1;
        index = 0;
      }
      else
      {
        delta = -1;
        index = lastIndex;
      }
    }
    if (!find)
    {
      AppConfig.InMinMaxValue(ref index, 0, lastIndex);
      return index;
    }
    ListViewItem lvItem;
    Color newItemColor = NewItemColor;
    while ((lvItem = this[index]) != null)
    {
      if (lvItem.Checked || lvItem.ForeColor == newItemColor)
        return index;
      index += delta;
    }
    // For example, selection 5, delta 1 and no marked row after it restarts from row 0 forward.
    if (!initItem)
      return GetNextSetItem(delta == 1 ? 0 : 2, true);

    return selectedIndex;
  }
  private void MoveToNextSetItem(bool down)
  {
    // Works only when rows can be marked: by checkboxes or by a new-item colour in use.
    if (HasItems && (CheckBoxes || !Colors.IsEmpty(colorN)))
      SelectedIndex = GetNextSetItem(down ? 1 : -1, true);
  }
  // For initialize-refresh list-columns.
  protected override void OnCreateControl()
  {
    base.OnCreateControl();
    // The SelectedIndex setter does nothing before the handle exists, so the selection is applied
    // again here.
    SelectedIndex = SelectedIndex;
  }
  protected override void OnMouseWheel(MouseEventArgs ea)
  {
    if (HasItems && Focused)
    {
      int lastIndex;
      // With Ctrl, or simple scrolling and no vertical scrollbar (widths within 8 pixels), the
      // wheel moves the selection one row against the sign of the wheel delta.
      if (Common.IsControl || AppSettings.SimpleScroll && Width - ClientSize.Width < 8)
      {
        InMouseWheel = true;
        if (IsItemVisible())
        {
          lastIndex = SelectedIndex - Math.Sign(ea.Delta);
          AppConfig.InMinMaxValue(ref lastIndex, 0, LastIndex);
          // A changed selection sets the one-shot skip so the pending tip is dropped.
          if (skipItemHelp = SelectedIndex != lastIndex)
            SelectedIndex = lastIndex;
        }
        else
        {
          skipItemHelp = true;
          HideItemHelp(0);
          EnsureVisible();
        }
      }
    }
    if (InMainForm) MainForm.ClearAltKey();
    base.OnMouseWheel(ea);
    InMouseWheel = false;
  }
  public bool InMouseWheel = false;
  // For skip message Alt + Enter.
  internal bool isToReturnFocus = false;
  private ListViewItem selectedItem;
  private bool focused;
  protected override bool IsInputKey(Keys keyData)
  {
    // Returning false leaves keys handled here to the default processing.
    if (InMainForm && MainForm.nextKey) return false;
    Keys mData = keyData & Keys.Modifiers;
    Keys kData = keyData & Keys.KeyCode;

    bool ksNone = mData == Keys.None;
    bool ksShif = mData == Keys.Shift;
    bool ksCtrl = mData == Keys.Control;
    bool ksAlt = (mData & Keys.Alt) != 0;
    bool ksShift = (mData & Keys.Shift) != 0;
    bool ksControl = (mData & Keys.Control) != 0;

    if (HasItems)
    {
      if (UseEnterKey && kData == Keys.Return)
      {
        MakeSelected(null); return false;
      }
      // Space activates and is kept as an input key; Enter activates without being kept.
      if (ksNone && kData == Keys.Space)
      {
        MakeSelected(this);
        return true;
      }
      if (!ksAlt)
      {
        if (ItemsCount > 1)
        {
          bool moveUp = kData == Keys.Up;
          bool moveDown = kData == Keys.Down;

          if (moveUp || moveDown)
          {
            if (ksShif)
            {
              // Shift with Up or Down jumps to the next marked row; focus returns to the list if
              // it is lost.
              isToReturnFocus = true;
              MoveToNextSetItem(moveDown);
              return false;
            }
            // Ctrl with Up or Down scrolls by one row and leaves the selection where it is.
            if (ksCtrl && !CanMoveItem)
            {
              if (AppSettings.ShowWithControl && InMainForm) HideItemHelp(0);
              DoScrollItems(moveDown);
              return false;
            }
          }
        }
        if (ksControl)
        {
          if (ksShift && !InMainForm && !PrepareColumns)
          {
            if (kData == Keys.L || kData == Keys.A)
            {
              CopyToClipboard();
              return false;
            }
          }
        }
      }
    }
    // Only unmodified keys reach the base check.
    if (ksNone)
      return base.IsInputKey(keyData);

    return false;
  }
  protected override void OnKeyPress(KeyPressEventArgs ea)
  {
    if (InMainForm && MainForm.nextKey) return;
    char keyChar = ea.KeyChar;

    if (Char.IsLetterOrDigit(keyChar) && !ea.Handled)
    {
      // Shift letters go to CheckPressed; unmodified letters and digits jump by first letter when
      // the first column is not 0.
      if (Common.OShift && CheckPressed != null)
      {
        CheckPressed(Common.GetString(keyChar));
        ea.Handled = true;
      }
      else
      if (Common.IsNone && FirstColumn != 0)
      {
        FindForLetter(keyChar);
        ea.Handled = true;
      }
    }
    base.OnKeyPress(ea);
  }
  protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs ea)
  {
    base.OnItemSelectionChanged(ea);
    // The keyboard focus rectangle follows the selected row.
    ea.Item.Focused = ea.IsSelected;
  }
  protected override void OnSelectedIndexChanged(EventArgs ea)
  {
    base.OnSelectedIndexChanged(ea);
    if (HasSelected)
    {
      // SelectedChanged is raised once per newly selected row and not while MoveItem runs.
      if (SelectedChanged != null && !inMove && SelectedItem != selectedItem)
      {
        SelectedChanged(SelectedData);
        selectedItem = SelectedItem;
        ShowSelected(true);
      }
    }
    else if (CanUnselect || !HasItems)
      selectedItem = null;
  }
  // For resizing the columns.
  private int prevWidth;
  public bool SizeIsChanged()
  {
    int width = ClientRectangle.Width;
    BaseForm form = FindForm() as BaseForm;
    // Tag is non-null while SetColumnsWidth runs, so width changes made there do not start another
    // resize. Only real width changes count.
    if (form != null && !form.inClosing && Tag == null && width > 0 && prevWidth != width && ColumnsCount != 0)
    {
      prevWidth = width;
      // Full layout is needed when columns are split or equal; otherwise only the first column
      // takes up the change.
      if (second || EqualWidths)
        SetColumnsWidth();
      else
        SetFirstColumnWidth();
      return true;
    }
    return false;
  }
  protected override void OnSizeChanged(EventArgs ea)
  {
    base.OnSizeChanged(ea);
    SizeIsChanged();
  }
  protected override void OnMouseMove(MouseEventArgs ea)
  {
    base.OnMouseMove(ea);
    if (ea.Button == MouseButtons.Left)
    {
      Point location = ea.Location;
      // Records the first point of a left-button move; a drag starts only after 6 pixels of
      // movement.
      if (!CanDragDrop) return;
      if (startPoint.IsEmpty)
      {
        startPoint = location;
        return;
      }
      if (Math.Abs(location.X - startPoint.X) < 6 && Math.Abs(location.Y - startPoint.Y) < 6) return;

      ListViewItem lvItem = SelectedItem;
      if (Common.IsNone && lvItem != null)
      {
        StringCollection files = null;
        if (SetFilePath != null)
        {
          string filePath = SetFilePath(lvItem);
          // Files come from SetFilePath or from the record's CopyNames.
          if (!Common.IsEmpty(filePath)) files = Arrays.GetList(filePath);
        }
        else
        {
          DataItem dataItem = GetDataItem(lvItem);
          if (dataItem != null) files = dataItem.CopyNames;
        }
        if (!Common.IsEmpty(files))
        {
          DataObject dataObject = new DataObject();
          dataObject.SetFileDropList(files);
          inDragFrom = true;
          DragDropEffects effects = DoDragDrop(dataObject, DragDropEffects.Copy);
          // Dropped files are recorded when the target took a copy or a move.
          if ((effects & (DragDropEffects.Copy | DragDropEffects.Move)) != 0)
            MainForm.AddToCopiedList(files);
          inDragFrom = false;
          return;
        }
      }
    }
    else
    {
      // Without a button held, the mouse only updates help and hover; the highlight follows at
      // once or after 20 ms.
      InitItemHelp(3);
      if (MainForm.SetAllItems == 0 && !Common.IsControl && !AppSettings.WaitsForOver)
      {
        ShowOverItem();
        return;
      }
      InTime.SetToCall(ShowOverItem, 20, true);
    }
  }
  protected override void OnGotFocus(EventArgs ea)
  {
    base.OnGotFocus(ea);
    InvalidateSelected();
  }
  protected override void OnLostFocus(EventArgs ea)
  {
    HideItemHelp(2);
    base.OnLostFocus(ea);
    // Takes the focus back when a focus return was requested.
    if (isToReturnFocus) Focus();
    isToReturnFocus = false;
    InvalidateSelected();
  }
  public bool CanSort
  {
    // A list can sort exactly when it has a sorter.
    get { return ListViewItemSorter != null; }
    set
    {
      if (CanSortList && value != CanSort)
      {
        if (value)
        {
          Sorting = SortOrder.Ascending;
          ListViewItemSorter = lvComparer;
        }
        else
        {
          Sorting = SortOrder.None;
          ListViewItemSorter = null;
        }
      }
    }
  }
  public int SortColumn
  {
    get { return lvComparer.Column; }
    set { lvComparer.Column = value; }
  }
  public void ResetSortColumn()
  {
    // Updates the first column and the local column's display position, then sorts by the first
    // column, or by none when sorting is off.
    SetColumnIndex(1);
    lvComparer.ResetValues(CanSort ? FirstColumn : -1);
  }
  public bool SetSortItems(bool canSort)
  {
    if (CanSort == canSort) return false;
    CanSort = canSort;
    ResetSortColumn();
    return true;
  }
  public bool SetSortItems(int column, SortOrder sortOrder)
  {
    // SortOrder.None leaves the comparer's direction unchanged.
    if (!CanSortList || !lvComparer.CanSort(column)) return false;
    SortColumn = column;
    if (sortOrder != SortOrder.None)
      lvComparer.Ascending = sortOrder == SortOrder.Ascending;
    CanSort = true;
    return true;
  }
  public void SortItems(int column, SortOrder sortOrder)
  {
    bool canSort = CanSort;

    // Column 0 means the first column. A column below -1 picks the nth visible column for -n; for
    // example, -2 picks the second.
    if (column == 0) column = FirstColumn;
    if (column < -1)
    {
      for (int i = 0; i < ColumnsCount; i++)
      {
        if (IsColumnVisible(i)) column++;
        if (column == 0)
        {
          column = i;
          break;
        }
      }
      if (column < 0) return;
    }

    if (SetSortItems(column, sortOrder))
    {
      BeginUpdate();
      Common.SetWaitCursor();
      // Sorts explicitly only when sorting was already on; otherwise attaching the sorter in
      // SetSortItems sorts the rows.
      if (canSort) base.Sort();
      string name = this.name;
      if (!Common.IsEmpty(name))
        Current.SetValue("Sort" + name, true);
      EnsureVisible();
      SetItemsColor(false, true);
      EndUpdate();
    }
  }
  // For columns event functionality.
  private bool selected;
  private int incolumn;
  protected override void OnColumnClick(ColumnClickEventArgs ea)
  {
    // Alt with Ctrl toggles column hints and Alt alone opens column selection. Ctrl opens the find
    // box, Shift on the first column switches to unsorted, and other modifiers sort descending.
    bool ctrlIsDown = Common.IsControl;
    if (Common.IsAlt)
    {
      if (InMainForm) MainForm.ClearAltKey();
      if (ctrlIsDown)
      {
        AppConfig.ToggleData("ListColumnTip");
        return;
      }
      Common.Callback(SelectColumns);
      return;
    }
    if (CanSortList && HasItems)
    {
      int column = ea.Column;
      if (ctrlIsDown)
      {
        InitFindText(column);
        return;
      }
      if (Common.IsShift && column == FirstColumn)
      {
        SortItems(-1, SortColumn == -1 ? SortOrder.None : freePage != null ? SortOrder.Descending : SortOrder.Ascending);
        return;
      }
      SortItems(column, Common.IsNone ? SortOrder.None : SortOrder.Descending);
    }
  }
  protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs ea)
  {
    // Headers are drawn by the default painter; this event is used only to show click hints on the
    // status line.
    ea.DrawDefault = true;
    string info = null;
    bool canSort, inside;
    int column = ea.ColumnIndex;
    Rectangle bounds = ea.Bounds;
    inside = bounds.Contains(PointToClient(Control.MousePosition));
    if (bounds.Width == 0 || !AppSettings.ListColumnTip || selected && column > incolumn && !inside)
      return;

    // Hint text changes only when the mouse enters or leaves, or moves to an earlier column.
    if (selected != inside || column < incolumn)
    {
      selected = inside;
      if (!inside)
      {
        incolumn = -1;
        info = "";
      }
      else
      {
        incolumn = column;
        canSort = CanSortList && lvComparer.CanSort(column);
        if (canSort) info = Strings.GetForInfo("LC_Click1");
        if (CanFindText && ItemsCount > 2)
          info = Common.ForName(info, Strings.GetForInfo("LC_Click2"));
        // Hint 3 is for the first column, hint 4 for the next visible column, and hint 5 when
        // column selection is available.
        int click = canSort && column == FirstColumn ? 3 : canSort && column == SetColumnIndex(2) ? 4 : SelectColumns != null ? 5 : 0;
        if (click != 0)
          info = Common.ForName(info, Strings.GetForInfo("LC_Click" + click));
      }
      if (info != null) MainBase.ShowInfoText(info);
    }
  }
  public LVColumn GetColumn(int index)
  {
    int count = ColumnsCount;
    // A too-high index returns the last column; a list without columns returns null.
    if (index >= count) index = count - 1;
    if (index < 0) return null;
    return (LVColumn)Columns[index];
  }
  private int SetColumnIndex(int kind)
  {
    // Kind 0 sets firstColumn, kind 1 also places the local column, and kind 2 finds the next
    // visible column after the first without changing state. Without a visible column the result
    // is 0.
    bool nextColumn = kind == 2;
    int count = ColumnsCount;
    int index = nextColumn ? firstColumn + 1 : 0;

    while (index < count && !IsColumnVisible(index)) index++;
    if (index >= count) index = 0;

    if (!nextColumn)
    {
      firstColumn = index;
      int localIndex = this.localIndex;
      if (kind == 1 && localIndex != -1)
        GetColumn(localIndex).DisplayIndex = LocalFirst ? 0 : localIndex;
    }
    return index;
  }
  public bool IsColumnVisible(int index)
  {
    if (index < 0) return false;
    bool[] shows = itemShows;
    // itemShows decides once CreateColumns has run; before that the column itself decides.
    if (shows == null) return GetColumn(index).Visible;
    return shows[index];
  }
  public string GetItemType(int index)
  {
    // Without types every column counts as "String", and -1 names the "Tag".
    if (itemTypes == null) return "String";
    if (index == -1) return "Tag";
    if (index < 0 || index >= itemTypes.Length) return null;
    return itemTypes[index];
  }
  private static string GetValue(DataItem dataItem, string name)
  {
    if (dataItem == null || name == null) return null;
    return Reflected.GetItemString(dataItem, name);
  }
  // For hiding item
  private bool hidden = false;
  public bool CheckColumns = false;
  public void ResetColumnsWidth()
  {
    if (CheckColumns && hidden) SetColumnsWidth();
  }
  private void SetFirstColumnWidth()
  {
    HideFindText();
    SetColumnsWidth(true);
  }
  public void SetColumnsWidth()
  {
    // Does nothing while display is suspended.
    if (suspendShow) return;

    hidden = false;
    // The non-null Tag makes SizeIsChanged ignore resizes caused here.
    Tag = "";
    BeginUpdate();
    if (EqualWidths)
    {
      int index;
      int width = ClientSize.Width;
      int total = 0;
      int visibles = 0;
      int lastVisible = 0;
      int count = ColumnsCount;
      for (index = 0; index < count; index++)
        if (IsColumnVisible(index))
        {
          visibles++;
          lastVisible = index;
        }
      for (index = 0; index < count; index++)
        if (IsColumnVisible(index))
          total += GetColumn(index).Width = index == lastVisible ? width - total : width / visibles;
    }
    else
    {
      SetColumnsWidth(false);
      SetFirstColumnWidth();
    }
    EndUpdate();
    Tag = null;
  }
  /// <summary>
  /// With first false, sizes the other visible columns to their content. With first true, the first
  /// column gets the remaining width, or shares it with the next visible column when below
  /// MinWidth.
  /// </summary>
  private void SetColumnsWidth(bool first)
  {
    int count = ColumnsCount;
    if (count < 0) return;

    int index = SetColumnIndex(0);
    LVColumn column;
    int mainColumn = FirstColumn;
    int othersWidth = 0;
    Graphics grfx = first ? null : CreateGraphics();

    for (; index < count; index++)
      if (index != mainColumn)
      {
        if (first)
          othersWidth += GetColumn(index).Width;
        else
          ResetWidth(index, grfx);
      }
    Common.Dispose(grfx);

    if (first)
    {
      int width = ClientSize.Width - othersWidth;
      if (second = width < MinWidth)
      {
        column = GetColumn(SetColumnIndex(2));
        // Before the list has its size the sum can be negative, which a column takes for its
        // autosize codes (-1, -2): it is held at zero then.
        int bothWidth = Math.Max(width + column.Width, 0);
        // For example, 80 pixels left and a 150-pixel next column give 230, so each gets 115; 231
        // gives 115 and 116.
        bool odd = bothWidth % 2 != 0;
        width = bothWidth / 2;
        column.Width = width;
        if (odd) width++;
      }
      column = GetColumn(mainColumn);
      if (column.Width != width) column.Width = width;
    }
  }
  private void ResetWidth(int column, Graphics grfx)
  {
    try
    {
      LVColumn lvColumn = GetColumn(column);
      if (lvColumn == null) return;
      if (!lvColumn.Visible)
      {
        lvColumn.Width = 0;
        return;
      }
      // Measures the header and every non-empty cell and adds the font height minus two as
      // padding.
      StringCollection texts = new StringCollection();
      texts.Add(lvColumn.Text);
      int width = 0;
      bool hasText = false;
      foreach (ListViewItem lvItem in Items)
      {
        string text = GetSubItemText(lvItem, column);
        if (!Common.IsEmpty(text))
        {
          hasText = true;
          texts.Add(text);
        }
      }
      if (hasText)
      {
        Font font = Font;
        foreach (string text in texts)
          width = Math.Max(width, Common.GetStringWidth(grfx, font, text, false));
        width += font.Height - 2;
      }
      else
        hidden = true;
      lvColumn.Width = width;
    }
    catch (Exception) { }
  }
  // For owner-drawn items.
  public bool DrawLineBack
  {
    set
    {
      // Owner drawing is turned off only for checkbox lists on older Windows; full-row selection
      // is used when not owner-drawn.
      bool ownerDraw = value && (!CheckBoxes || !Program.PrevWindows);
      FullRowSelect = !ownerDraw;
      OwnerDraw = ownerDraw;
    }
  }
  private static VisualStyleRenderer checkNormal;
  private static VisualStyleRenderer checkChecked;
  /// <summary>
  /// Paints only the row background; OnDrawSubItem draws the text afterwards and uses darkColor
  /// from here.
  /// </summary>
  protected override void OnDrawItem(DrawListViewItemEventArgs ea)
  {
    ListViewItem lvItem = ea.Item;
    Brush brush = null;
    bool darkMode;
    Color backColor = lvItem.BackColor;
    Color edgeColor = Color.Empty;
    Rectangle bounds = ea.Bounds;
    Graphics grfx = ea.Graphics;
    bool isSelected = lvItem.Selected;
    bool isOver = lvItem == lvOver;

    if (isSelected || isOver)
    {
      NextForm form = FindForm() as NextForm;
      darkMode = backColor != SystemColors.Window;
      bool useLine = darkMode ? AppSettings.UseLineBlack : AppSettings.UseLineLight;
      Color lineColor = useLine ? darkMode ? AppSettings.ItemLineBlack : AppSettings.ItemLineLight
        : darkMode || form.LightColor ? form.UsedBaseColor : Colors.GetLumColor(form.GetBaseColor(false), AppConfig.WhiteLists);
      int overDelta = darkMode ? -AppSettings.LineOverDark : AppSettings.LineOverLight;

      // Unfocused selected rows keep their background and show only the edge.
      if (Focused || isOver)
      {
        backColor = Colors.ModeColor(Colors.GetRelColor(lineColor, darkMode ? AppSettings.LineBackDark : AppSettings.LineBackLight), darkMode);
        if (!isSelected) backColor = Colors.GetRelColor(backColor, overDelta);
        if (AppSettings.GradientLine)
        {
          Color topColor = !darkMode ? Colors.GetRelColor(backColor, AppSettings.LineGradLight) : backColor;
          Color bottomColor = darkMode ? Colors.GetRelColor(backColor, -AppSettings.LineGradDark) : backColor;
          brush = new LinearGradientBrush(bounds, topColor, bottomColor, LinearGradientMode.Vertical);
        }
      }
      edgeColor = Colors.GetRelColor(lineColor, darkMode ? AppSettings.LineEdgeDark : -AppSettings.LineEdgeLight);
      if (!isSelected) edgeColor = Colors.GetRelColor(edgeColor, overDelta);
    }
    // A gradient brush is used only when set up above; otherwise a solid brush paints the
    // background.
    if (brush == null) brush = new SolidBrush(backColor);
    darkColor = Colors.IsDarkColor(backColor);
    grfx.FillRectangle(brush, bounds);
    brush.Dispose();

    if (!edgeColor.IsEmpty)
    {
      // The edge is drawn one pixel inside on each side and one pixel shorter.
      bounds.Inflate(-1, 0);
      bounds.Height -= 1;
      Pen pen = new Pen(edgeColor);
      grfx.DrawRectangle(pen, bounds);
      pen.Dispose();
    }
  }
  protected override void OnDrawSubItem(DrawListViewSubItemEventArgs ea)
  {
    StringFormat format;
    bool isChecked;
    ListViewItem lvItem = ea.Item;
    Graphics grfx = ea.Graphics;
    Rectangle bounds = ea.Bounds;
    Rectangle checkBounds;
    int size;

    // Column 0 of a checkbox list holds a square box as tall as the row, and the text moves right
    // by the box size minus four.
    if (CheckBoxes && ea.ColumnIndex == 0)
    {
      isChecked = lvItem.Checked;
      checkBounds = bounds;
      size = bounds.Height;
      bounds.Width -= size;
      bounds.X += size - 4;
      checkBounds.Width = size;
      checkBounds.Inflate(-2, -2);
      if (VisualStyleRenderer.IsSupported)
      {
        // The visual style renderers are created once and shared by every list.
        if (checkNormal == null)
        {
          checkNormal = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedNormal);
          checkChecked = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedNormal);
        }
        (isChecked ? checkChecked : checkNormal).DrawBackground(grfx, checkBounds);
      }
      else
        ControlPaint.DrawCheckBox(grfx, checkBounds, ButtonState.Flat | (isChecked ? ButtonState.Checked : ButtonState.Normal));
    }
    string text = ea.SubItem.Text;
    if (Common.IsEmpty(text)) return;

    // Text too wide for the cell is cut with an ellipsis.
    string shownText = Common.GetEllipses(grfx, Font, text, bounds.Width);
    format = Common.GetStringFormat(false);
    format.FormatFlags = StringFormatFlags.NoWrap;
    switch (ea.Header.TextAlign)
    {
      case HorizontalAlignment.Left:
        format.Alignment = StringAlignment.Near;
        bounds.X += 4;
        break;
      case HorizontalAlignment.Right:
        format.Alignment = StringAlignment.Far;
        bounds.X -= 4;
        break;
      case HorizontalAlignment.Center:
        format.Alignment = StringAlignment.Center;
        break;
    }
    if (Program.PrevWindows) bounds.Offset(0, -1);

    // Selected rows use white text on dark backgrounds and black on light ones.
    Brush brush = new SolidBrush(!lvItem.Selected ? ea.Item.ForeColor : darkColor ? Color.White : Color.Black);
    ea.Graphics.DrawString(shownText, Font, brush, bounds, format);
    format.Dispose();
    brush.Dispose();

    // Tracks which first-column texts are cut, unless the tooltip already repeats the whole text.
    if (WithItemTip && ea.ColumnIndex == FirstColumn && lvItem.ToolTipText != text)
    {
      ArrayList ellipsed = this.ellipsed;
      bool contains = ellipsed.Contains(lvItem);
      bool shortened = Common.EndsWith(shownText, '…');
      if (!contains && shortened)
      {
        ellipsed.Add(lvItem);
        return;
      }
      if (contains && !shortened)
        ellipsed.Remove(lvItem);
    }
  }
  private void InvalidateSelected()
  {
    // Skips while SetItems runs.
    if (!inSetItems)
    {
      ReturnSelected();
      int index = SelectedIndex;
      if (index >= 0) Invalidate(GetItemRect(index));
    }
  }
  protected override void OnMouseDown(MouseEventArgs ea)
  {
    if ((ea.Button & (MouseButtons.Middle | MouseButtons.XButton1 | MouseButtons.XButton2)) == 0)
    {
      // The pressed row is kept; a click on empty space keeps the selection unless unselecting is
      // allowed.
      ListViewItem lvItem = GetItemAt(ea.Location);
      lvItemDown = CanUnselect || lvItem != null ? lvItem : SelectedItem;
      // focused was taken on button-down before the click could move focus, so only a click on the
      // already selected row of a focused list can activate.
      bool activate = focused && ea.Button == MouseButtons.Left && lvItem != null && lvItem == SelectedItem;
      if (activate && Common.IsAlt)
      {
        // Alt-click on the selection toggles a hover setting and restores the selection shortly
        // after.
        InTime.SetToCall(ReturnSelected, 100, true);
        AppConfig.ToggleData(Common.IsShift ? "WaitsForOver" : "UseOverColor");
      }
      // Activation needs a double click or SecondActivate; lists without an activation handler
      // activate on one click.
      activateItem = activate && (!CanActivate || AppSettings.SecondActivate || ea.Clicks > 1);
      if (InMainForm) MainForm.ClearAltKey();
    }
    base.OnMouseDown(ea);
  }
  ListViewItem lvItemDown = null;
  protected override void OnMouseUp(MouseEventArgs ea)
  {
    // Middle and extra buttons open the context menu, unless the selection first had to be
    // scrolled into view.
    if ((ea.Button & (MouseButtons.Middle | MouseButtons.XButton1 | MouseButtons.XButton2)) != 0)
    {
      if (!EnsureVisible())
        MenuItemEx.ShowContextMenu(ContextMenu, this);
    }
    else
    {
      ListViewItem lvItem = GetItemAt(ea.Location);
      if (!inDragFrom)
      {
        bool canSelect = CanUnselect || lvItem != null;
        // Selects the pressed row only if the button is released over the same row.
        if (!canSelect || canSelect && lvItem == lvItemDown) SelectedItem = lvItemDown;
        if (activateItem)
        {
          if (CanActivate) ActivateItem();
          else if (CheckBoxes)
          {
            // A click right of the checkbox area (wider than the row height) toggles the check;
            // Alt prevents it.
            if (ea.X > lvItem.Bounds.Height && !Common.IsAlt)
              lvItem.Checked = !lvItem.Checked;
          }
        }
      }
      startPoint = Point.Empty;
      inDragFrom = false;
      lvItemDown = null;
    }
    base.OnMouseUp(ea);
  }
  // For scrolling messages.
  private int prevPos = 0;
  private int prevMsg = 8;
  private void CallBeVisible()
  {
    EnsureVisible();
  }
  /// <summary>
  /// Handles selected messages before the base ListView and ignores exceptions thrown on the way.
  /// </summary>
  protected override void WndProc(ref Message msg)
  {
    try
    {
      IntPtr wParam = msg.WParam;
      int message = msg.Msg;

      // Mouse-button down messages.
      if (message == 513 || message == 516 || message == 519)
        focused = Focused;
      // The list menu opens on the row pressed with the right button: Mono shows it before the
      // mouse-up that selects the row, after its ListView has cleared the selection.
      if (message == 123 && lvItemDown != null) SelectedItem = lvItemDown;

      // Mouse-wheel messages.
      if (message == 526 || message == 522)
      {
        int count = ItemsCount;
        if (count > 1)
        {
          // The wheel delta sits in the high word of wParam, so the whole value is negative
          // exactly when the delta is negative.
          bool down = unchecked((int)wParam.ToInt64()) < 0;
          int topIndex = TopItemIndex;
          bool showOver = groupItems;
          // The hover highlight is hidden only when the wheel will really scroll.
          if (!showOver)
          {
            int visibleCount = VisibleCount;
            if (visibleCount < count)
            {
              if (down && topIndex + visibleCount < count || !down && topIndex > 0)
              {
                HideOverItem();
                showOver = true;
              }
            }
          }
          // Shift with the wheel jumps between marked rows instead of scrolling.
          if (!Common.IsShift)
            base.WndProc(ref msg);
          else
            MoveToNextSetItem(down);
          if (showOver || topIndex != TopItemIndex) ShowOverItem();
          return;
        }
      }
      // Vertical-scroll message.
      if (message == 277)
      {
        // The scroll code is in the low word and the position in the high word.
        int param = wParam.ToInt32();
        int position = param >> 16;
        int code = param & 0xFFFF;
        // Code 5 after code 8 stores the position, code 4 after code 5 at the same position sets
        // prevPos to -1, and the next code 8 then scrolls the selection into view after 150 ms.
        if (code == 8 && prevPos == -1)
        {
          prevPos = 0;
          InTime.SetToCall(CallBeVisible, 150, true);
        }
        if (code == 5 && prevMsg == 8) prevPos = position;
        if (code == 4 && prevMsg == 5 && prevPos == position) prevPos = -1;
        prevMsg = code;
      }
      base.WndProc(ref msg);
    }
    catch (Exception) { }
  }
}
