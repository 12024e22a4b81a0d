/*
 * Person page on HumenPage that adds local name, site URL and birth place items; birth place gets
 * a word list for completion that grows on each update. A "Lists" check item is laid over the same
 * spot as the additional lines item. ChangeView flips AppSettings.NameLists to show or hide it.
 * When shown, SetListsSizes sets the Lists width to secondItem's width, right-aligns it with
 * localName and narrows the additional item to its left. When hidden, the additional item
 * stretches back to localName's right edge. Resizes redo the sizing only while the Lists item is
 * visible.
 */
using System;
using System.Windows.Forms;

sealed class HimenPage : HumenPage
{
  InputItem birthPlace;

  public HimenPage(): base("Himen")
  {
  }

  protected override void SetPlusInMain()
  {
    string tableName = this.tableName;

    localName = AddTextItem("LocalName", tableName);
    AddLineItem(siteUrl = new PlaceItem("SiteUrl", tableName));
    birthPlace = AddTextItem("BirthPlace", tableName);

    // The value AutoComplete returns for the birth place box is registered back under
    // ACT.BirthPlace.
    VideoDatabase.SetAutoItems(ACT.BirthPlace, birthPlace.AutoComplete(VideoDatabase.GetAutoItems(ACT.BirthPlace)));
  }

  CheckItem nameLists;

  public override void CreateControls()
  {
    CreateControls("Person");
    SetInGroup(Pager.MainInfo);
    ItemsPage.NotLineLayout();

    LinesItem last = additional;

    nameLists = new CheckItem("Lists", "PersonLists", tableName);
    nameLists.SetVariableHeight();
    nameLists.TabIndex = 33;

    // The Lists item takes the additional item's top, parent, height and anchors, so it occupies
    // the same area until SetListsSizes narrows both.
    nameLists.Top = last.Top;
    nameLists.Parent = last.Parent;
    nameLists.Height = last.Height;
    nameLists.Anchor = last.Anchor;

    nameLists.Control.Height = last.Control.Height;
    nameLists.Control.Anchor = last.Control.Anchor;

    SetImageBox("ForLists", "Yellow");

    siteUrl.LabelCommand += ItemSites;
    SetResetData(localName);
    SetResetData(birthPlace);
    last.LabelCommand += MainForm.SetNamePattern;
  }

  public override void SetOptions()
  {
    base.SetOptions();
    additional.Pattern = AppSettings.PersonInfo;
    // The flip here is undone by the flip inside ChangeView, so NameLists keeps its value while
    // the layout is applied again.
    AppSettings.NameLists = !AppSettings.NameLists;
    ChangeView();
  }

  protected override void PersonIsChanged()
  {
    if (itemID != personID)
      SyncToItem(personID);
  }

  protected override void SetDataItem()
  {
    dataItem = PersonDataItem.FromDataRow(dataRow);
    HasItemSites();
  }

  public override void AddNewRecord()
  {
    personID = 0;
    base.AddNewRecord();
  }

  protected override void BeforeUpdate()
  {
    VideoDatabase database = DataPage.database;

    // Auto import runs only for a newly added row that has an item, and only when AutoHimen is on.
    if (isAdded && HasItem)
      if (database.AutoHimen)
        database.AutoImport(dataRow);

    // The birth place text is added to the completion list on every update, not only for new rows.
    VideoDatabase.AddAutoItem(ACT.BirthPlace, birthPlace.Text);
    base.BeforeUpdate();
  }

  public override void ChangeNext()
  {
    ChangeView();
  }

  public override void ChangeView()
  {
    CheckItem nameLists = this.nameLists;
    // Focus is read before the lists are hidden, so it can be handed to the additional item.
    bool focus = nameLists.Focused;

    LinesItem additional = this.additional;

    bool show = AppSettings.NameLists = !AppSettings.NameLists;
    nameLists.Visible = show;

    if (show)
    {
      // The right anchor is dropped so the additional item does not stretch under the lists on
      // resize.
      additional.Anchor &= ~AnchorStyles.Right;
      nameLists.Focus();
      SetListsSizes(true);
    }
    else
    {
      if (focus)
        additional.Focus();

      additional.Anchor |= AnchorStyles.Right;
      // With localName.Right 600 and additional.Left 10, the additional item becomes 590 wide.
      additional.Width = localName.Right - additional.Left;
    }
  }

  protected override void OnSizeChanged(EventArgs ea)
  {
    base.OnSizeChanged(ea);
    SetListsSizes(false);
  }

  private void SetListsSizes(bool force)
  {
    CheckItem nameLists = this.nameLists;

    // nameLists is null until CreateControls has run, and size changes can arrive before then.
    if (nameLists == null)
      return;

    if (!force && !nameLists.Visible)
      return;

    // With secondItem.Width 200, localName.Right 600, additional.Left 10 and itemsGapX 8, the
    // Lists item gets Left 400 and the additional item gets Width 382.
    nameLists.Width = secondItem.Width;
    nameLists.Left = localName.Right - nameLists.Width;

    additional.Width = nameLists.Left - additional.Left - itemsGapX;
  }
}
