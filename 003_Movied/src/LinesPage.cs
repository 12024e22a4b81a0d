/*
 * Pages that show one long text column of a record, either in an editable text box or as HTML in a
 * browser view. The text box is bound to the column named after the page in tableName. ChangeView
 * converts the current text to HTML and toggles the box; with Shift held it toggles keepView and
 * its icon instead. On an item change, unless keepView is set or the setting is Plain,
 * StartBigInfoBy picks editor or viewer. A hidden page stores that choice in setViewer for
 * OnVisibleChanged. Subclasses set the table and value names and follow the matching selected id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

abstract class LinesPage : DataPage
{
  protected LinesPage(string name): base(name)
  {
    // Each lines page keeps syncTable on.
    syncTable = true;
  }

  TextItem textBox;
  HtmlView htmlBox;

  public override void CreateControls()
  {
    base.CreateControls();

    TextItem text = textBox = new TextItem();
    HtmlView html = htmlBox = new HtmlView(null);

    const ScrollBars scrollBars = ScrollBars.Vertical;
    const int padding = 2;

    text.Multiline = true;
    text.AcceptsReturn = true;
    text.InsertWebLink = true;
    text.HideSelection = false;
    text.ScrollBars = scrollBars;
    text.Padding = new Padding(padding, padding, padding, padding);
    // The text box and the bordered panel with the HTML view both fill baseControl; hiding the
    // text box leaves the panel showing.
    text.Dock = DockStyle.Fill;
    text.Parent = baseControl;
    text.WordWrap = AppSettings.InfoWrapped;
    InputLanguages.AddToExclude(text);

    UserControl plain = new UserControl();
    plain.BorderStyle = BorderStyle.FixedSingle;
    plain.Dock = DockStyle.Fill;
    plain.Parent = baseControl;

    html.Parent = plain;
    html.Dock = DockStyle.Fill;

    text.Font = Fonts.GetFont("TextInfoFont", "Arial", 10.0f);
    setView = SetImageBox("ViewBox", "NewSea");
  }

  bool keepView;
  ImageBox setView;

  public override void BindControls()
  {
    // The binding path is built from the table name and the page's Name, so Info, Remarks,
    // Biography and Filmography each edit their own column.
    textBox.DataBindings.Add("Text",
      DataPage.database.DataSet, BaseStrings.WholeName(tableName, Name));
    base.BindControls();
  }

  public override void ChangeView()
  {
    if (Common.IsShift)
    {
      ChangePlus();
      return;
    }

    TextItem text = textBox;

    // The text is converted only when leaving the editor, so the viewer reflects unsaved edits.
    if (text.Visible)
      SetHtmlText(text.Text);

    text.Visible = !text.Visible;
    SetFocus();
  }

  public override void ChangePlus()
  {
    // The bitmap name follows the new keepView value: Yellow when set, NewSea when cleared.
    setView.Image = Resources.GetBitmap((keepView = !keepView) ? "Yellow" : "NewSea");
  }

  public override void ChangeNext()
  {
    TextItem text = textBox;
    // The wrap state is saved in the settings as well as applied.
    AppSettings.InfoWrapped = text.WordWrap = !text.WordWrap;
  }

  bool setViewer;

  internal override void ItemIsChanged()
  {
    base.ItemIsChanged();

    if (!setViewer)
    {
      // Switching is skipped when keepView is set or the setting is Plain; otherwise a hidden page
      // stores the request in setViewer instead of applying it.
      bool switchView = !keepView && AppSettings.StartBigInfoBy != StartInfo.Plain;
      if (switchView && !Visible)
        setViewer = true;
      else
        SetTextView(switchView);
    }
  }

  protected override void OnVisibleChanged(EventArgs ea)
  {
    if (Visible)
      if (setViewer)
      {
        setViewer = false;
        SetTextView(true);
      }
      else
        SetFocus();

    base.OnVisibleChanged(ea);
  }

  void SetHtmlText(string text)
  {
    SetHtmlText(text, false);
  }

  void SetTextView(bool setView)
  {
    SetHtmlText(GetItemString(Name), setView);
  }

  void SetHtmlText(string text, bool setView)
  {
    // After this call, text holds the converted output, and the HTML check below tests that
    // output.
    Common.TextToHtml(text, -1, ref text);
    htmlBox.DocumentText = text;

    if (setView)
    {
      TextItem textBox = this.textBox;
      // The text box is shown unless the setting is Viewer; with Editor it is shown only when the
      // text fails the HTML check.
      bool showViewer = AppSettings.StartBigInfoBy != StartInfo.Viewer &&
        (AppSettings.StartBigInfoBy != StartInfo.Editor || !Common.IsValidHtmlText(text, -1, true));
      // Visibility is assigned only when it actually changes.
      if (textBox.Visible != showViewer)
        textBox.Visible = showViewer;

      SetFocus();
    }
  }

  void SetFocus()
  {
    TextItem textBox = this.textBox;

    // Focus goes to the editor when it is showing, otherwise to the page itself.
    if (textBox.Visible)
      textBox.Focus();
    else
      Focus();
  }
}

class FLinesPage : LinesPage
{
  public FLinesPage(string name): base(name) {tableName = "Films"; valueName = "Movie";}

  protected override void MovieIsChanged()
  {
    // SyncToItem is called only when the selected film differs from the shown item.
    if (itemID != movieID)
      SyncToItem(movieID);
  }

  protected override void SetDataItem()
  {
    dataItem = FilmDataItem.FromDataRow(dataRow);
  }
}

class PLinesPage : LinesPage
{
  public PLinesPage(string name): base(name) {tableName = "Persons"; valueName = "Person";}

  protected override void PersonIsChanged()
  {
    if (itemID != personID)
      SyncToItem(personID);
  }

  protected override void SetDataItem()
  {
    dataItem = PersonDataItem.FromDataRow(dataRow);
  }
}

sealed class VRemsPage : LinesPage
{
  public VRemsPage(): base("Remarks") {tableName = valueName = "Video";}

  protected override void VideoIsChanged()
  {
    if (itemID != videoID)
      SyncToItem(videoID);
  }

  protected override void SetDataItem()
  {
    dataItem = VideoDataItem.FromDataRow(dataRow);
  }
}

sealed class PRemsPage : LinesPage
{
  public PRemsPage(): base("Remarks") {tableName = "Friends"; valueName = "Friend";}

  protected override void PersonIsChanged()
  {
    // This page compares and syncs against friendID on each person change.
    if (itemID != friendID)
      SyncToItem(friendID);
  }

  protected override void SetDataItem()
  {
    dataItem = FriendDataItem.FromDataRow(dataRow);
  }
}

/// <summary>
/// Each page name picks the bound column: Info and Remarks on Films, Remarks, Biography and
/// Filmography on Persons.
/// </summary>
sealed class FInfoPage : FLinesPage
{
  public FInfoPage(): base("Info") {}
}

sealed class FRemsPage : FLinesPage
{
  public FRemsPage(): base("Remarks") {}
}

sealed class HRemsPage : PLinesPage
{
  public HRemsPage(): base("Remarks") {}
}

sealed class BiogrPage : PLinesPage
{
  public BiogrPage(): base("Biography") {}
}

sealed class RolesPage : PLinesPage
{
  public RolesPage() : base("Filmography") {}
}
