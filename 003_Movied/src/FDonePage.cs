/*
 * Builds a data page over the Actions table in two groups. The main group holds the action name,
 * four read-only rows (type, film, video, friend), four flag check lists, read-only date and time
 * boxes, and a "SyncDone" check box. The second group holds an Info lines item and a list view of
 * actions. ItemIsChanged copies the current ActionDataItem into those boxes and selects it in the
 * list, or clears them when there is no item. The sync flags narrow both the list filter and the
 * data filter to the selected film, video or friend. Changes to these refill the list through
 * ResetListItems.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

sealed class FDonePage : DataPage
{
  const int flagLines = 4;

  InputItem name, type, movie, video, friend;
  NamedBox syncFimen;
  ShownItem date, time;

  public FDonePage(): base("FDone")
  {
  }

  public override void CreateControls()
  {
    valueName = "Action";
    // The one table name string is kept in actions and passed to every bound item created below.
    string actions = tableName = "Actions";
    const int pager = 3;
    CreateControls(new Size(12, -6), pager, "MainInfo", "InfoPlus");
    int gapX = itemsGapX;
    // The text item and the four ConstItem rows are added while line layout is on; it is switched
    // off before the check lists are built.
    ItemsPage.ForLineLayout();

    NewInGroup(Pager.MainInfo);

    name = AddTextItem("Action", actions);
    AddLineItem(type = new ConstItem("Type"));
    AddLineItem(movie = new ConstItem("Film"));
    AddLineItem(video = new ConstItem("Video"));
    AddLineItem(friend = new ConstItem("Friend"));

    ItemsPage.NotLineLayout();

    // Both film lists read from the same FilmFlags source; the first is bound to FAssigns and the
    // second to FRemoves, whatever their variable names say.
    CheckItem movieFlags = new CheckItem("FAssigns", "FilmFlags", actions);
    CheckItem filmFlags = new CheckItem("FRemoves", "FilmFlags", actions);

    // Labels are off only while the two video lists are built, and ShowLabels goes back to true so
    // later items keep their labels.
    LineItem.ShowLabels = false;

    CheckItem videoFlags = new CheckItem("VAssigns", "VideoFlags", actions);
    CheckItem friendFlags = new CheckItem("VRemoves", "VideoFlags", actions);

    LineItem.ShowLabels = true;
    movieFlags.VisibleCount = filmFlags.VisibleCount = videoFlags.VisibleCount = friendFlags.VisibleCount = flagLines;

    filmFlags.SelectionMode = movieFlags.SelectionMode =
      friendFlags.SelectionMode = videoFlags.SelectionMode = SelectionMode.None;

    // Each margin container copies its neighbour lists' height so the three controls of a row
    // match; fieldMargins later holds date and time, linkMargins the two sync boxes.
    ForControls fieldMargins = new ForControls();
    fieldMargins.Height = movieFlags.Height;
    ForControls linkMargins = new ForControls();
    linkMargins.Height = videoFlags.Height;

    // The video row is added before the film row; tab indices 33 and 32 give the tab order
    // regardless of adding order.
    AddLastItem(new TriControls(videoFlags, friendFlags, linkMargins, gapX)).TabIndex = 33;
    AddLastItem(new TriControls(movieFlags, filmFlags, fieldMargins, gapX)).TabIndex = 32;

    date = new ShownItem("Date");
    time = new ShownItem("Time");
    date.Dock = DockStyle.Top;
    time.Dock = DockStyle.Bottom;
    // Date sits at the top and time at the bottom of the column beside the film lists.
    time.Parent = date.Parent = fieldMargins;
    date.TextAlign = time.TextAlign = ContentAlignment.TopCenter;
    date.ReadOnly = time.ReadOnly = true;

    syncFimen = new NamedBox("SyncDone");
    syncFimen.Parent = linkMargins;
    // This call must come before the lines below, which take their position from syncVideo.
    CreateVideoCheck(linkMargins);

    syncFimen.Left = syncVideo.Left;
    syncFimen.Width = syncVideo.Width;
    syncFimen.Anchor = syncVideo.Anchor;
    // syncFimen sits one itemsStep above syncVideo; with syncVideo.Top 60, itemsStep 6 and height
    // 20 its Top is 34.
    syncFimen.Top = syncVideo.Top - itemsStep - syncFimen.Height;
    syncFimen.CheckAlign = syncFimen.TextAlign = ContentAlignment.MiddleRight;
    // Checked is set before the handler is attached, so the initial value does not raise
    // CheckedChanged.
    syncFimen.Checked = true;
    syncFimen.CheckedChanged += CheckedChanged;

    ItemsPage.NotLineLayout();

    NewInGroup(Pager.InfoPlus);

    LinesItem last;
    AddLastItem(last = new LinesItem("Info", actions));

    string table = "Actions";
    string[] columns = Common.GetArray("Action", "Date");
    string[] names = Common.GetArray("String", "Date");
    CreateListView(table, columns, names, "TypeName", "Friend", "Film", "Time");

    listView.FilterItems += ListView_FilterItems;

    SetListViewMenu(ListViewMenu.Flags, false);

    focusControl = last;

    SetResetData(last);
    last.TabIndex = 33;
    // A click on the name label may create a new action; Name_Clicked decides when.
    name.LabelCommand += Name_Clicked;
  }

  protected override void SetDataItem()
  {
    dataItem = ActionDataItem.FromDataRow(dataRow);
  }

  protected override void ActionIsChanged()
  {
    // The page only moves to the new action when that action is present in the list (index 0 or
    // more) and is not already current.
    if (itemID != actionID)
      if (listView.GetItemIndex(actionID) >= 0)
        SyncToItem(actionID);
  }

  internal override void ItemIsChanged()
  {
    ViewList listView = this.listView;
    base.ItemIsChanged();

    if (!NotItem)
    {
      ActionDataItem item = (ActionDataItem)dataItem;

      listView.SelectedItemID = itemID;

      date.Text  = item.ShortDate;
      type.Text  = item.TypeName;
      time.Text  = item.Time;
      movie.Text  = item.Film;
      video.Text = item.Video;
      friend.Text = item.Friend;
    }
    else
    {
      SetEmptyValues();
      listView.SelectedIndex = -1;
    }

    // actionID records the shown item, so a later ActionIsChanged with the same id does nothing;
    // the name is read-only when there is no item.
    actionID = itemID;
    name.ReadOnly = NotItem;
  }

  public override void AddNewRecord()
  {
    // A returned id of 0 means nothing was added, and the page is left unchanged.
    int id = MainForm.AddHaveDoneItem(SyncMovie, SyncVideo, SyncFimen, false);

    if (id != 0)
    {
      // The list is refilled first so the new id can be found, then the page syncs to it and
      // refreshes the boxes.
      ListView_FillItems(false);
      SyncToItem(actionID = id);
      ItemIsChanged();
      DataPage.SetItemValue("Sort", true);
    }
  }

  void Name_Clicked(object control)
  {
    // && binds tighter than ||, so this adds when there is no current item, or when Ctrl is held
    // without Alt.
    if (!WithItem || Common.IsControl && !Common.IsAlt)
      AddNewRecord();
  }

  bool ListView_FilterItems(object item, string listName)
  {
    // A null entry always passes the filter.
    if (item == null)
      return true;
    ActionDataItem actionItem = (ActionDataItem)item;
    // Each clause filters only when its sync flag is on; with SyncVideo on and videoID 7, an
    // action with VideoID 5 is hidden.
    return (!SyncMovie || actionItem.FilmID == movieID) &&
      (!SyncVideo || actionItem.VideoID == videoID) &&
      (!SyncFimen || actionItem.FriendID == friendID);
  }

  protected override void SyncIsChanged()
  {
    ResetListItems();
  }

  protected override void MovieIsChanged()
  {
    if (SyncMovie)
      ResetListItems();
  }

  protected override void VideoIsChanged()
  {
    if (SyncVideo)
      ResetListItems();
  }

  protected override void FriendIsChanged()
  {
    if (SyncFimen)
      ResetListItems();
  }

  void ResetListItems()
  {
    // Refilling is skipped when no film, video or friend is selected.
    if (movieID > 0 || videoID > 0 || friendID > 0)
      base.SyncIsChanged();
  }

  void SetEmptyValues()
  {
    // type is checked for all six boxes, since CreateControls assigns all of them; before that,
    // nothing is cleared.
    if (type != null)
    {
      type.Text  = null;
      date.Text  = null;
      time.Text  = null;
      movie.Text  = null;
      video.Text = null;
      friend.Text = null;
    }
  }

  bool SyncFimen
  {
    // It counts as on only while a friend is selected, so an unselected friend never narrows the
    // list or the data.
    get {return syncFimen.Checked && friendID > 0;}
    set {syncFimen.Checked = value;}
  }

  protected override void SetDataFilter(bool setIt)
  {
    // Only the video and friend conditions are added here, before the base filter is applied.
    if (SyncVideo)
      AddDataFilter("VideoID", videoID);
    if (SyncFimen)
      AddDataFilter("FriendID", friendID);

    base.SetDataFilter(setIt);
  }
}
