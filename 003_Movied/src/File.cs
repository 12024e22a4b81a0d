/*
 * Edits website entries and the per-site identifiers of films and people, and turns a site's URL
 * template into a link for one item. DataSiteForm moves field values between its controls and the
 * current SiteDataItem. GetCurrentItem packs two RequestData check rows and three flags into
 * FindData, and SetCurrentItem unpacks them; item switches go through ShowCurrentItem, which calls
 * them in that order. An unsaved entry waits in nextItem until AddNew stores it, with prevItem
 * kept to return to. InDataSiteID lists a data item's ID per site, reloads when the sites table's
 * update time moves, and opens or copies links built by DataSiteForm.GetLine.
 */
using System;
using System.Collections;
using System.IO;
using System.Media;
using System.Windows.Forms;

/// <summary>
/// A titled text box for a URL template, with six check boxes to the right of the title whose
/// combined state Data reads and writes as one number.
/// </summary>
internal class RequestData : ForControls {
  private string name;

  private NamedBox nameTitle;
  private TextItem nameReqst;

  private NamedBox[] checks;

  public RequestData(string name) {
    this.name = name;

    nameReqst = new TextItem();
    nameReqst.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

    nameTitle = new NamedBox(name + "Title");

    UserControl cont = new UserControl();
    cont.Height = nameTitle.Height;

    TwoControls title =
      new TwoControls(nameTitle, cont, 0, -8);
    title.Parent = this;

    nameReqst.Parent = this;
    nameReqst.Top = title.Bottom + 2;
    nameReqst.Width = title.Width = this.Width;

    string[] names = { "PartUpper", "PartLower", "PartSpace",
                       "PartTrace", "PartUnder", "PartFPlus" };
    checks = new NamedBox[6];

    // h is both the width of each check box and the spacing between them: the title height less 8,
    // plus one pixel with large fonts.
    int h = nameTitle.Height - 8;
    if (Program.LargeFonts) h++;

    for (int i = 0; i < 6; i++) {
      CheckBox check = checks[i] = new NamedBox(names[i]);
      check.Width = h;
      check.Parent = cont;
      check.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
      check.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      // Boxes are laid out from the container's right edge. With h = 16 and a container 200 wide,
      // box 0 sits at 104 and box 5 at 184, and the right anchor keeps them there on resize.
      check.Left = cont.Width - h * (6 - i);

      check.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
    }

    this.Height = nameReqst.Bottom + 2;
  }

  public void ApplyLanguage() {
    Strings.SetToolTip(nameReqst, name + "Reqst");
  }

  public string Path {
    get { return nameReqst.Text; }
    set { nameReqst.Text = value; }
  }

  /// <summary>
  /// DataSiteForm stores the film row's value in the low 16 bits of FindData and the name row's
  /// value in the next 16.
  /// </summary>
  public int Data {
    get { return Common.GetChecks(this); }
    set { Common.SetChecks(this, value); }
  }

  /// <summary>
  /// Makes boxes 0–1 and boxes 2–4 behave as two exclusive groups, while box 5 is left out by i
  /// &lt; 5. Checking box 3 scans 2 to 4 and clears 2 and 4. Unchecking a box changes nothing, so a
  /// re-entry caused by ClearCheck sees an unchecked box and stops.
  /// </summary>
  private void CheckBox_CheckedChanged(object sender, EventArgs ea) {
    CheckBox check = (CheckBox)sender;
    int i = Array.IndexOf(checks, check);

    if (i < 5 && check.Checked) {

      bool upper = i < 2;
      i = (upper) ? 0 : 2;

      while (i < (upper ? 2 : 5)) {
        var other = checks[i];
        if (other != check) Common.ClearCheck(other);
        i++;
      }
    }
  }
}

internal class DataSiteForm : LeftListForm {
  protected Button setNew;
  protected Label siteInfo;

  protected TextItem filmFind;
  protected TextItem nameFind;

  protected CheckItem language;
  protected InputItem siteName;
  protected InputItem showName;
  protected PlaceItem sitePath;
  protected StarsItem userName;
  protected StarsItem password;

  protected RequestData filmPath;
  protected RequestData namePath;

  /// <summary>
  /// Sample items for the caption. Control+OK builds the line for nameItem when Shift is held and
  /// for filmItem otherwise.
  /// </summary>
  internal DataItem filmItem, nameItem;

  /// <summary>
  /// dataItem is the entry shown in the controls, nextItem is an unsaved new entry, and prevItem is
  /// the entry to go back to if the new one is abandoned.
  /// </summary>
  private ArrayList listInner;
  private SiteDataItem prevItem;
  private SiteDataItem dataItem;
  private SiteDataItem nextItem;

  #region GetLine

  /// <summary>
  /// Tries the exact-link template (FilmString/NameString) first. If that yields nothing, for
  /// example because it has no ID placeholder, it falls back to the search template.
  /// </summary>
  public static string GetLine(DataItem dataItem, SiteDataItem siteItem,
                               bool forView, bool force) {
    var line = GetLine(dataItem, siteItem, forView, force, true);
    return Common.IsEmpty(line) ? GetLine(dataItem, siteItem, forView, force, false) : line;
  }

  private static string GetLine(DataItem dataItem, SiteDataItem siteItem,
                                bool forView, bool force, bool unique) {
    // The given item is first resolved through the database, and that result decides whether this
    // is a film or a person.
    dataItem = LayoutForm.database.GetFilmItem(dataItem);

    string line;
    var filmItem = dataItem as FilmDataItem;
    var nameItem = dataItem as PersonDataItem;
    int p, f = (siteItem != null) ? siteItem.FindData : 0;
    int index;

    // No line without a usable site or a film/person item. Unless forced, a site flagged NotInView
    // (bit 30) gives nothing for view, and one flagged NotInMenu (bit 29) gives nothing otherwise.
    if (siteItem == null || siteItem.IsEmpty || filmItem == null && nameItem == null
      || !force && Common.HasBit(f, forView ? 30 : 29)) {
      return null;
    }

    // Brings the person flags down to the low half. Because >> on int is arithmetic, bit 31 (the
    // language check) still reads the same afterwards.
    if (filmItem == null) f >>= 16;

    if (unique) {
      line = (filmItem != null) ? siteItem.FilmString : siteItem.NameString;
    } else {
      line = (filmItem != null) ? siteItem.FilmSearch : siteItem.NameSearch;
    }

    // Read as (view and search and bit 0) or no '%' or shorter than two characters. Each of these
    // gives no line.
    if (forView && !unique && Common.HasBit(f, 0) ||
      !Common.HasIn(line, '%') || Common.Length(line) < 2) { return null; }

    // cut holds joiners that are removed together with an empty placeholder; sep holds URL
    // separators that limit how far that removal reaches.
    char[] cut = "&+_-".ToCharArray();
    char[] sep = "?%/:. ".ToCharArray();
    bool two = false;
    string one = null;
    int i = 0;

    #region cycle

    // Each match gives p, the position of a '%' placeholder from i onward, and index, the position
    // of its letter in the letter string.
    while ((p = Common.IndexOfAny(line, "cdbkistnloaupy", '%', i, out index)) >= 0) {
      one = null;

      // Index 13 is 'y', the film year or birth year; a year of 0 counts as empty.
      if (index == "cdbkistnloaupy".Length - 1) {
        int year = (filmItem != null) ? filmItem.Year : nameItem.YearOfBirth;
        //expected 0 in filmItem & nameItem => IsEmpty => remove '%y'
        if (year != 0) one = year.ToString();
      } else {
        one = GetItemString(dataItem, filmItem, nameItem,
                            siteItem, f, "cdbkistnloaupy"[index], unique);
      }

      // An empty value is removed together with a neighbouring joiner. For "s=Heat+%y" with no
      // year, p = 7: there is no joiner after it, so a = 9, and the joiner before it is at z = 6,
      // so "+%y" goes and "s=Heat" remains.
      if (Common.IsEmpty(one)) {
        int a = line.IndexOfAny(cut, p);
        int z = line.LastIndexOfAny(cut, p);
        int b = line.IndexOfAny(sep, p + 1);
        int y = (p > 0) ? line.LastIndexOfAny(sep, p - 1) : -1;

        // A joiner is only used if no separator lies between it and the placeholder; otherwise
        // only the two placeholder characters themselves are cut.
        if (z < 0 || y > 0 && z < y) z = p;
        if (a < 0 || b > 0 && a > b) a = (p + 2);

        p = z; line = line.Remove(z, a - p);
      } else {
        // Letters c, d, b, k, i and s are site IDs; an exact link needs at least one of them.
        if (index < 6) two = true;

        line = line.Remove(p, 2).Insert(p, one);
      }

      // Scanning resumes after the inserted text, so a '%' inside a title is never expanded.
      i = p + Common.Length(one);
    }

    #endregion

    if (unique) {
      // Without an ID the exact link is dropped, so the public GetLine tries the search template
      // instead.
      if (!two) return null;

      // A "link|next" line keeps the link before '|'. The part after it is made absolute and
      // added after a '|' only in view mode, where GetInSiteIDs reads it as the rate.
      if (line.IndexOf('|') > 0) {
        string[] siteSplit = InName.Split(line, '|');

        one = siteSplit[0];
        string inside = siteSplit[1];

        if (!Common.IsFullUrl(inside)) inside = siteItem.FullPath + inside;
        line = forView ? (one + "|" + inside) : one;
      }
    }

    // Relative results are put under the site's FullPath.
    return (Common.IsFullUrl(line) ? line : siteItem.FullPath + line).Trim();
  }

  /// <summary>
  /// Returns the value for one placeholder letter, or null if it is empty. findData holds the film
  /// or person flags already shifted to the low bits.
  /// </summary>
  private static string GetItemString(DataItem dataItem,
                                      FilmDataItem filmItem, PersonDataItem nameItem,
                                      SiteDataItem siteItem,
                                      int findData, char part, bool unique) {

    string temp = null;
    // In search mode every letter is text, so c, d, b, k, i and s fall to the default case and
    // give the title or person name.
    bool text = !unique || "cdbkis".IndexOf(part) < 0;

    if (text) {
      switch (part) {
        case 'a': temp = (filmItem != null) ? filmItem.Alternative
                                            : nameItem.Alternative;
                  break;
        case 'l': temp = (filmItem != null) ? filmItem.Local
                                            : nameItem.Local;
                  break;
        default:  temp = (filmItem != null) ? filmItem.Title
                                            : nameItem.PersonName;
                  break;
        case 'n': temp = (filmItem != null) ? filmItem.Other
                                            : nameItem.OtherName;
                  break;
        case 'o': temp = (filmItem != null) ? filmItem.Original
                                            : nameItem.Original;
                  break;
        // User name and password are inserted as they are, without the case and space changes
        // below.
        case 'u': temp = siteItem.UserName; text = false;
                  break;
        case 'p': temp = siteItem.Password; text = false;
                  break;
      }
    } else {
      object which;

      // In exact mode ID letters pick the site whose stored ID to read; i and s use the current
      // site's own ID.
      switch (part) {
        case 'd': which = "TMDb";
                  break;
        case 'b': which = "IMDb";
                  break;
        case 'k': which = "Kinopoisk";
                  break;
        case 'c': which = "Cinema";
                  break;
        default:  which = siteItem.SiteID;
                  break;
      }

      temp = LayoutForm.database.GetInSiteID(dataItem, which);
    }

    if (Common.IsEmpty(temp)) return null;

    if (text) {
      // Text in brackets is dropped, unless that would leave nothing.
      temp = Common.IfEmpty(InName.RemoveInBrackets(temp), temp);

      if (Common.HasBit(findData, 1)) {
        temp = temp.ToUpper();
      } else if (Common.HasBit(findData, 2)) {
        temp = temp.ToLower();
      }

      // Only one space replacement applies, checked in this order; '+' is used only when building
      // a search line.
      if (!unique && Common.HasBit(findData, 6)) {
        temp = Common.ReplaceAllEmpty(temp, '+');
      } else if (Common.HasBit(findData, 3)) {
        temp = Common.ReplaceAllEmpty(temp, (char)0);
      } else if (Common.HasBit(findData, 4)) {
        temp = Common.ReplaceAllEmpty(temp, '-');
      } else if (Common.HasBit(findData, 5)) {
        temp = Common.ReplaceAllEmpty(temp, '_');
      }

      // Bit 31 (the language check) converts search text with ToInvariant.
      if (!unique && Common.HasBit(findData, 31)) temp = Common.ToInvariant(temp);
    }

    return temp;
  }
  #endregion

  public DataSiteForm(): base("DataSite") {}

  protected override void CreateControls() {
    base.CreateControls();
    UserControl rowPart = new ForControls();
    UserControl infoPart = new ForControls();
    UserControl fieldPart = new ForControls();

    filmFind = new TextItem("FindFilm");
    nameFind = new TextItem("FindName");
    filmPath = new RequestData("Film");
    namePath = new RequestData("Name");

    LayoutForm.NotLineLayout();
    language = new CheckItem("Languages", "Languages");
    nextCheck = language.AddCheckBox("Invariant");
    checkNew = Keys.I;
    language.SetVariableHeight();

    // items is saved before StartIn changes the target, so the combined row can be added back to
    // it at the end.
    var commands = items;

    #region CreateDataForm
    StartIn(fieldPart);
    itemsStep = Program.LargeFonts ? 12 : 10;

    siteName = AddTextItem("SiteName");
    siteName.AddCheckBox("NotInView");

    showName = AddTextItem("ShowName");
    showName.AddCheckBox("NotInMenu");
    showName.GetLowerUpper = true;

    itemsStep = Program.LargeFonts ? 13 : 9;
    #endregion

    AddLineItem(sitePath = new PlaceItem("SitePath", null));

    #region last DataSite fields
    AddLineItem(new TwoControls(
      userName = new StarsItem("UserName"),
      password = new StarsItem("Password"), 4));

    // The language box is given the same height as the field block it sits beside.
    language.Height = fieldPart.Height = itemTop - itemsStep;

    userName.ShowHidden = false;
    #endregion

    #region Creating for search parameters
    StartIn(rowPart);
    #endregion

    #region AddTwoRow and siteInfo
    {
      AddLineItem(new TwoControls(fieldPart, language, baseSize));

      itemTop += 4;

      AddLineItem(new TwoControls(filmPath, namePath, baseSize));
      AddLineItem(new TwoControls(filmFind, nameFind, baseSize));

      infoPart.Height = rowPart.Height = itemTop - itemsStep;
    }

    StartIn(infoPart);

    #region siteInfo
    Label info = siteInfo = new Legend("SiteInfo", true);

    info.TextAlign = System.Drawing.ContentAlignment.TopRight;
    AddLineItem(info);

    info.Height = info.Left = itemTop = language.Control.Top;
    info.Width -= itemTop;
    #endregion

    #endregion

    AddListItem(new string[] { "SafeName", "BasePath", "HasItems" });
    listView.SetToolTips(Common.GetArray("SiteName", "ShowPath"), null);
    listView.MinWidth = 80;

    StartIn(commands);

    // The info legend and the field rows are placed side by side in the saved commands area.
    AddLineItem(new TwoControls(infoPart, rowPart, baseSize, -20));

    listView.SetSortItems(AppSettings.SortWebsiteItems);
    listView.LookForTable("DataSites", false);

    setNew = AddButton("SetNew", Keys.N);
    // Clicking either label toggles whether that field's text is masked.
    password.LabelCommand += new StateCallback(Password_ShowName);
    userName.LabelCommand += new StateCallback(Password_ShowName);

    SetClientSize(Program.LargeFonts ? 888 : 797, rowPart);
    SetMinSize(55);
    SetMaxSize(222);
  }

  #region ViewList
  protected override void InitializeData() {
    VideoDatabase database = Database.VDatabase;
    listView.CanMoveItem = database.CanSwapSites;

    // The site list is loaded only while no entry is current, that is on first use or after
    // ClearItems.
    if (dataItem == null) {
      listInner = database.GetDataSites();
      ListView_FillItems(false);
    }

    base.InitializeData();
  }

  public override void ClearItems() {
    prevItem = null;
    nextItem = null;
    dataItem = null;
    listView.ClearItems(true);
  }

  static void Password_ShowName(object control) {
    StarsItem star = (StarsItem)control;
    star.ShowHidden = !star.ShowHidden;
  }

  private void ListView_FillItems(bool forceSet) {
    ViewList list = listView;

    if (!forceSet && list.ItemsIsSet)
      list.ResetItems();
    else
      list.SetItems(listInner);

    // An empty list goes straight into new-entry mode.
    if (ItemsCount == 0) Button_Clicked("SetNew");
  }
  #endregion

  private bool NewItem {
    get { return NextIsCurrent; }
  }

  /// <summary>
  /// True while the shown entry is the unsaved new one.
  /// </summary>
  private bool NextIsCurrent {
    get { return (nextItem != null && nextItem == dataItem); }
  }

  /// <summary>
  /// Abandons the new entry: reselects and reshows prevItem, and stops the list from allowing no
  /// selection.
  /// </summary>
  private void ReturnToPrevious() {
    ViewList list = listView;

    list.SelectedDataItem = prevItem;

    list.CanUnselect = false;
    ShowCurrentItem(prevItem);
    InListView();
  }

  #region ShowCurrentItem/RefreshListItem
  private void ShowCurrentItem(SiteDataItem dataItem) {
    // Saves the controls into the old entry before switching. Passing null keeps the old entry
    // shown.
    GetCurrentItem();

    if (dataItem != null) {
      this.dataItem = dataItem;
      SetCurrentItem();
    }
  }

  private void RefreshListItem(SiteDataItem dataItem) {
    // The new entry is not in the list yet, so it has no row to refresh.
    if (!NewItem) listView.ResetItem(dataItem);
  }
  #endregion

  #region Get or Set Current Item
  protected override void GetCurrentItem() {
    SiteDataItem item = dataItem;
    if (item == null) return;

    item.SiteName = siteName.Text;
    item.ShowName = showName.Text;
    item.SitePath = sitePath.Text;
    item.UserName = userName.Text;
    item.Password = password.Text;

    item.LangData = language.Value;

    RequestData film = filmPath, name = namePath;

    item.FilmString = film.Path;
    item.NameString = name.Path;

    item.FilmSearch = filmFind.Text;
    item.NameSearch = nameFind.Text;

    // Layout: film checks in the low 16 bits, name checks shifted by 16, then bit 31 for the
    // language check, bit 30 for NotInView and bit 29 for NotInMenu. For example, film 0x0A, name
    // 0x04 and NotInView give 0x4004000A.
    int request = film.Data + (name.Data << 16);

    if (language.Checked) request |= Int32.MinValue;
    if (siteName.Checked) request |= 0x40000000;
    if (showName.Checked) request |= 0x20000000;

    // Bits 14 and 15 of the stored value are kept as they were.
    item.FindData = (item.FindData & 0xC000) | request;

    RefreshListItem(item);
  }

  protected override void SetCurrentItem() {
    RequestData film = filmPath, name = namePath;
    SiteDataItem item = dataItem;
    if (item == null) return;

    LineItem.InSetItems = true;

    siteName.Text = item.SiteName;
    showName.Text = item.ShowName;
    sitePath.Text = item.SitePath;
    userName.Text = item.UserName;
    password.Text = item.Password;

    language.Value = item.LangData;

    film.Path = item.FilmString;
    name.Path = item.NameString;

    filmFind.Text = item.FilmSearch;
    nameFind.Text = item.NameSearch;

    int found = item.FindData;

    language.Checked = Common.HasBit(found, 31);
    siteName.Checked = Common.HasBit(found, 30);
    showName.Checked = Common.HasBit(found, 29);

    // The film row gets the low 14 bits, so the two kept bits are left out.
    film.Data = (found & 0x3FFF);
    name.Data = (found >> 16);

    LineItem.InSetItems = false;

    item.hasToUpdate = true;
    RefreshListItem(item);
    siteInfo.Text = item.Language;
    // The button reads AddNew while the new entry is shown and SetNew otherwise.
    Strings.ChangeName(setNew, NextIsCurrent ? "AddNew" : "SetNew");
  }
  #endregion

  #region ViewList events
  protected override void SelectedChanged(object item) {
    ShowCurrentItem((SiteDataItem)item);
  }

  protected override void ActivateSelected(object item) {
    Program.OpenInBrowser(dataItem.ShowPath);
  }
  #endregion

  protected override bool ProceedOK() {
    GetCurrentItem(); //sets new data from controls to dataItem

    bool shift = Common.IsShift;

    SiteDataItem item = dataItem;
    VideoDatabase database = Database.VDatabase;

    // Shift chooses the person sample and no Shift the film sample; this only matters on the
    // Control path.
    DataItem found = shift ? nameItem : filmItem;
    string pressed = clickedButton;

    // A plain OK on a new entry stores it.
    if (pressed == "OK" && NewItem && BaseForm.isNone)
      pressed = "AddNew";

    switch (pressed) {
      case "Return"://esc for new:
                    //return to previous item
        ReturnToPrevious();
        break;
      case "SetNew"://adding a new item
        // An unsaved new entry is reused if one already exists.
        if (nextItem == null) nextItem = new SiteDataItem();

        prevItem = item;
        dataItem = nextItem;

        listView.CanUnselect = true;
        SelectedIndex = -1;
        break;
      case "AddNew": //A-OK writes another new
                     //to base
        if (!nextItem.IsEmpty) {
          listView.CanUnselect = false;
          database.SetNewDataSite(nextItem);
          nextItem = null;
        }
        break;
      default:
        // Control shows the full link for the sample item, forced past the hide flags. Shift or
        // Caps Lock also copies it.
        if (BaseForm.isControl) {
          if (found == null || item == null) break;

          string path = Common.GetUrlPath(GetLine(found, item, false, true));
          Common.ShowInfo("BrowserLine", found.ToString(), path);

          if (Common.IsShift || Console.CapsLock)
            MainBase.CopyToClipboard(path);

          break;
        }

        // A plain save writes the table and rebuilds site paths. With Shift the form stays on the
        // entry.
        database.UpdateDataItems("DataSites");
        database.FillSitePaths(true);
        if (!shift) return true;
        break;
    }

    // Every path except a plain save without Shift reloads the shown entry into the controls.
    if (!NextIsCurrent) InListView();
    SetCurrentItem();

    return false;
  }

  protected override bool ProceedCancel() {
    // Cancel on a new entry goes back to the previous one if any exist. Shift reloads the controls
    // and drops the edits.
    if (NewItem && ItemsCount != 0) ReturnToPrevious();
    else if (BaseForm.isShift) SetCurrentItem();
    else return true;

    InListView();
    return false;
  }

  protected override bool ProcessKey(Keys keyCode) {
    bool afterName = (keyCode == Keys.R);

    // Alt+R toggles NotInView and Alt+M toggles NotInMenu.
    if (BaseForm.isAlt) {
      if (afterName || keyCode == Keys.M) {
        Common.LetChecked(afterName ? siteName : showName);
        return true;
      }
    }

    if (!BaseForm.hasAlt && BaseForm.hasControl) {
      if (keyCode == Keys.F1) {
        Program.OpenFile(null, "Info Stuff\\DB. Web Sites.txt");
        return true;
      }

      string name = null;

      // Ctrl+T is OK, Ctrl+R is Return or Refresh, and Ctrl+A is AddNew or SetNew depending on
      // whether the new entry is shown.
      if (keyCode == Keys.T)
        name = "OK";
      else if (afterName)
        name = (NewItem) ? "Return" : "Refresh";
      else if (keyCode == Keys.A)
        name = (NewItem) ? "AddNew" : "SetNew";

      if (name != null) {
        PerformClick(name);
        return true;
      }
    }

    return base.ProcessKey(keyCode);
  }

  protected override bool MoveInListItem(int index, bool down) {
    int another = index + (down ? 1 : -1);

    // dataItem is cleared first, so the reselection below does not write the controls into an item
    // whose row has just been swapped.
    DataItem item = dataItem; dataItem = null;
    DataItem other = listView.GetDataItem(another);

    // The two rows trade contents; both items then reload from their new rows.
    VideoDatabase.Swap(item.DataRow, other.DataRow);

    item.Update();
    listView.ResetItem(item);
    other.Update();

    SelectedIndex = another;
    Database.VDatabase.FillSitePaths(true);
    return false;
  }

  protected override bool DeleteListItem(int index) {
    if (dataItem != null) {
      SiteDataItem itemSite = dataItem;

      // Confirmation is asked only when the entry has a show name.
      if (showName.IsEmpty || Common.AskFor("DeleteRow")) {
        VideoDatabase database = Database.VDatabase;
        database.RemoveDataRow("DataSites", itemSite.ItemID);
        database.FillSitePaths(true);
      }
    }

    return false;
  }

  public override void ApplyLanguage() {
    Strings.SetCaption(this, Common.NextTip(filmItem, nameItem));
  }
}

internal class InDataSiteID: ListDataForm {
  private int itemID;
  private string tableName;
  private DateTime lastUpdate;
  private ArrayList listItems;

  private InputItem inSiteID;

  private DataItem dataItem;
  private InSiteIDItem siteItem;

  public InDataSiteID(): base("InSiteID", Common.GetArray("InMenu")) {
    checkKey = Keys.M;
  }

  /// <summary>
  /// Has a side effect: it stores the latest update time, so it reports each change only once and a
  /// second read returns false.
  /// </summary>
  private bool SitesAreModified {
    get {
      var update = LayoutForm.database.GetLastUpdate("Sites");
      var found = lastUpdate < update;
      lastUpdate = update; return found;
    }
  }

  /// <summary>
  /// Prepares the form for one item and returns false if there are no sites. With openOnly, a
  /// repeat call for an unchanged list opens the link at once instead of showing the form.
  /// </summary>
  public bool ShowForItem(DataItem dataItem, bool openOnly) {
    var setup = Config.Current; bool changed = SitesAreModified;

    ViewList list = listView;
    // Clearing siteItem stops the reselection below from saving the input box into an entry of
    // another item.
    bool keepFocus = !changed && siteItem != null; siteItem = null;

    if (changed || this.dataItem != dataItem) {
      inSiteID.Text = null;

      this.dataItem = dataItem;
      tableName = dataItem.GroupName;
      itemID = dataItem.ItemID;

      list.SetItems(listItems = LayoutForm.database.GetInSiteIDs(dataItem));

      // The last site chosen for films or for people is selected again.
      int webSite = (tableName == "Films") ? setup.WebSiteFilm : setup.WebSiteName;
      if (webSite != 0) list.SelectedItemID = webSite;
    }

    if (!list.HasItems) return false;

    SelectedChanged(list.SelectedData);

    if (keepFocus) {
      if (openOnly) {
        ForInSiteLine(false);
        return false;
      }
    }

    // The list gets focus on a first or changed showing; otherwise the ID box does.
    focused = !keepFocus ? (Control)list : inSiteID;

    return RequestValues();
  }

  protected override void CreateControls() {
    base.CreateControls();
    changeHeight = true;

    SetLineLayout(105, 20, true);
    AddLastItem(inSiteID = new InputItem("InSite"));

    AddListItem(Common.GetArray("SafeName", "InSite"));
    listView.SetSortItems(AppSettings.SortWebsiteItems);
    
    AddButton("OpenWS", Keys.O);

    if (Program.LargeFonts)
      SetClientSize(415, 209);
    else
      SetClientSize(412, 198);

    SetMinSize(70);
  }

  protected override bool WithAltKey(Keys keyCode) {
    if (keyCode != Keys.I) return false;

    BaseForm.SelectControl(inSiteID);
    return true;
  }

  protected override void ActivateSelected(object item) {
    ForInSiteLine(false);
  }

  protected override bool ProceedOK() {
    Control down = listView; GetCurrentItem();
    bool askAgain = false;

    VideoDatabase database = Database.VDatabase;

    // OpenWS: with Shift it edits the sites and refreshes the list if they changed; with Alt it
    // copies the link; otherwise it opens the link and focus moves to the ID box.
    if (clickedButton == "OpenWS") { //View selected site
      if (BaseForm.isShift) {
        MainBase.TheForm.ShowDataSites();

        if (SitesAreModified)
          listView.SetItems(listItems = database.GetInSiteIDs(dataItem));
      } else if (Common.IsAlt) { //copy the site line
        ForInSiteLine(true);
      } else {
        ForInSiteLine(false);
        down = inSiteID;
      }
    } else {
      // Other buttons save all IDs; Shift skips asking again.
      askAgain = !BaseForm.isShift;
      database.SetInSiteIDs(dataItem, listItems);
    }

    if (!askAgain) {
      SetCurrentItem();
      BaseForm.SelectControl(down);
    }

    return askAgain;
  }

  protected override void SelectedChanged(object item) {
    ShowCurrentItem((InSiteIDItem)item);

    int webSite = listView.SelectedItemID;

    // The choice is remembered only while visible, so a selection made by ShowForItem before the
    // form shows is not stored.
    if (Visible && webSite != 0) {
      var setup = Config.Current;

      if (tableName == "Films")
        setup.WebSiteFilm = webSite;
      else
        setup.WebSiteName = webSite;
    }
  }

  private void ShowCurrentItem(InSiteIDItem siteItem) {
    GetCurrentItem();

    if (siteItem != null) {
      this.siteItem = siteItem;
      SetCurrentItem();
    }
  }

  protected override void GetCurrentItem() {
    InputItem box = inSiteID; var item = siteItem;

    if (item != null) {
      // The list row is redrawn only when the ID actually changed.
      bool refresh = !Common.SameNames(item.InSite, box.Text);
      item.InSite = box.Text;

      if (refresh) listView.ResetItem(item);
    }
  }

  protected override void SetCurrentItem() {
    LineItem.InSetItems = true;

    InputItem box = inSiteID; var item = siteItem;
    bool noUri = item == null;

    // With no site selected the box is empty and read-only.
    box.ReadOnly = noUri;
    box.Text = noUri ? null : item.InSite;

    LineItem.InSetItems = false;
  }

  public override void ApplyLanguage() {
    Strings.SetCaption(this, dataItem);
  }

  void ForInSiteLine(bool copy) {
    // The link is built for the selected site's entry, forced past its hide flags, as an exact
    // link without the view-only rate part.
    string site = DataSiteForm.GetLine(dataItem, (SiteDataItem)
                  LayoutForm.database.GetDataItem("DataSites", siteItem.SiteID),
                  false, true);

    if (copy) {
      MainBase.CopyToClipboard(site);
    } else
      Program.OpenInBrowser(site);
  }
}
