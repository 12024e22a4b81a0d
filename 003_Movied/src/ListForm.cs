/*
 * Dialogs built on OKCancelForm. GetMediaInfo shows the media-info text for a file, either as
 * returned or regrouped into aligned columns or an HTML table. ListDataForm gives list-based
 * dialogs a shared cycle: clear and BeginUpdate, subclass FillItems, EndUpdate, then restore the
 * selection, and it routes Delete and Ctrl+Up/Down to virtual hooks. GetDataForm, GetInfoForm and
 * FindWordForm fill that list with recent databases, table row counts and found words. They keep
 * their state in AppSettings and Config.Current.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.IO;

/// <summary>
/// Keeps the last loaded text in infoText and its file in filePath, so showing the same path again
/// reuses the text instead of calling MediaInfoDll.
/// </summary>
class GetMediaInfo : OKCancelForm
{
protected TextItem info;
internal string infoText;
protected string filePath, showType;

public GetMediaInfo()
	: base("MediaInfo", Common.GetArray("WordWrap", "Changed"))
{
IsChecked = info.WordWrap = AppSettings.WordWrapped;
NamedBox changed = buttons.GetCheck("Changed");
changed.ThreeState = true;
// Maps the two settings onto three states: Enhancement off gives Unchecked, on with ChangedPlus
// gives Checked, on without it gives Indeterminate; Check_Changed reverses the mapping.
changed.CheckState = (!AppSettings.Enhancement)?CheckState.Unchecked:
		((AppSettings.ChangedPlus)?CheckState.Checked:CheckState.Indeterminate);
MaximumSize = Size.Empty;
}

protected override void CreateControls()
{
info = new TextItem();
info.ReadOnly = true;
info.Multiline = true;
info.WholeText = true;
info.ScrollBars = ScrollBars.Vertical;
AddButton("Copy", Keys.C);
listKeys["OK"] = Keys.O;
checkKey = Keys.W;
checkNew = Keys.M;

AddFillItem(focused = info);
SetClientSize(Program.LargeFonts? 777: 700, 400);
}

/// <summary>
/// Returns 0 when shown, 1 when GetInfo returned null, and 2 when the text equals "MediaInfo.dll";
/// in that case infoText is still replaced before returning.
/// </summary>
public int ShowInfo(string path)
{
string text = (path == filePath && !Common.IsEmpty(infoText))? infoText:
	MediaInfoDll.GetInfo(path, ref Config.Current.MediaInfoPath);
if (text == null) return 1;
infoText = text;

if (text == "MediaInfo.dll")
	return 2;

SetInfoText(text, false);
filePath = path;
string infoType = null;
BinaryReader reader = null;
// Only files whose extension compares equal to avi or mkv are opened and get their first four
// bytes read.
string anyExt = Common.NextString(Path.GetExtension(path));
bool isAvi = Common.SameNames(anyExt, "avi"), isMkv = Common.SameNames(anyExt, "mkv");
if (isAvi || isMkv)
	{
	try
		{
		reader = new TypeReader(path);
		uint mainType = reader.ReadUInt32();
		// Each value is the leading signature the code pairs with the other container, so the
		// caption is flagged only when the content does not match the extension; read errors leave
		// infoType null.
		if (!isAvi && mainType == 0x46464952) infoType = "avi";
		if (!isMkv && mainType == 0xA3DF451A) infoType = "mkv";
		if (infoType != null) infoType = Common.EnclosedSet(infoType);
		}
	catch {}
	Common.Dispose(reader);
	}
showType = infoType;
ApplyLanguage();
// ShowDialog runs only when the form is hidden, so calls from ProceedOK or Check_Changed inside
// the open dialog just replace the text.
if (!Common.IsVisible(this))
	ShowDialog();

return 0;
}

public void SetFont()
{
info.Font = Fonts.GetFont("MediaTextFont", "Lucida Console", 10F);
}

public override void ApplyLanguage()
{
Strings.SetCaption(this, Path.GetFileName(filePath) + showType);
}

protected override void InitializeData()
{
SetFont();
base.InitializeData();
}

protected override bool ProceedOK()
{
TextItem info = this.info;
// Copy with Shift copies the HTML rendering of the cached text; plain Copy takes the selection, or
// the whole box when nothing is selected. OK instead asks for another file and shows it in this
// same dialog.
if (clickedButton == "Copy")
	MainBase.CopyToClipboard(Common.IsShift? SetInfoText(infoText, true):
		Common.IfEmpty(info.SelectedText, info.Text));
else
	{
	string folderPath = Path.GetDirectoryName(filePath);
	ShowInfo(MainBase.GetOpenFilePath(ref Config.Current.VideoFilterIndex, ref folderPath));
	}

control = info;
return base.ProceedOK();
}

protected override void Check_Changed(string name)
{
if (name == "WordWrap")
	AppSettings.WordWrapped = info.WordWrap = IsChecked;
else
	{
	// Writes the three-state box back into both settings, then re-renders from the cached infoText
	// while the form is usable.
	var state = buttons.GetCheck("Changed").CheckState;
	AppSettings.Enhancement = (state != CheckState.Unchecked);
	AppSettings.ChangedPlus = (state == CheckState.Checked);
	if (Common.IsUsable(this)) ShowInfo(filePath);
	}

ReturnFocus();
}

/// <summary>
/// Shows the text unchanged unless Enhancement is on or HTML is requested. Otherwise it parses it
/// into sections and fields, using the table layout when ChangedPlus is set or for HTML, and
/// returns the string only for HTML.
/// </summary>
string SetInfoText(string text, bool html)
{
if (AppSettings.Enhancement || html)
	{
	int ind;
	StringCollection newLines = new StringCollection();
	bool added = false, inTable = AppSettings.ChangedPlus? true: html;
	NameValueCollection attrs = new NameValueCollection();
	string name = null;
	int maxLent = 0;
	foreach (string line in InName.Lines(text))
		{
		text = line.Trim();
		// The non-short-circuit & tests the previous line's blank state before storing the current
		// one, so a run of blank lines collapses to one: the first blank passes, the next blanks
		// are skipped.
		if (added & (added = Common.IsEmpty(text))) continue;
		if (Common.StartsWith(text, '-')) continue;
		if (!inTable) newLines.Add(text);
		if (added) continue;

		// Finds the first colon that has a non-space character before it; a colon after
		// whitespace, at index 0 or missing stops the search. For "Duration   : 1 h" the colon
		// after the spaces splits the name from the value. For "Time 10:20" the colon after '1' is
		// passed over, so with no other colon the line becomes a section header.
		for (ind = 0; ; ind++)
			{
			ind = text.IndexOf(':', ind);
			if (ind <= 0 || Char.IsWhiteSpace(text, ind-1)) break;
			}
		if (ind > 0)
			{
			string value = text.Substring(ind+1).Trim();
			string fullName = Common.Substring(text, ind).Trim();
			// Keys combine the current section name with the field name, so equal field names in
			// different sections stay separate; maxLent tracks the longest field name for padding.
			attrs.Add(BaseStrings.WholeName(name, fullName), value);
			maxLent = Math.Max(maxLent, fullName.Length);
			continue;
			}
		// A line with no separating colon starts a new section and is stored with an empty value,
		// which marks it as a header when the table is written.
		attrs.Add(name = text, "");
		if (!inTable) newLines.Add(new String('-', text.Length+1));
		}

	if (inTable)
		{
		if (html) newLines.Add("<table>");
		string hdrs = name = AppSettings.HeadersHtml;
		// With maxLent 12 this yields "{0,-12} : {1}", padding names left-aligned to 12
		// characters; the HTML form splits the same pattern into two cells at " : ".
		string fmt = "{0,-"+maxLent.ToString()+"} : {1}";
		string frmHtml = "<tr><td>"+fmt.Replace(" : ", " </td><td>: ")+"</td></tr>";
		// AllKeys lists each key once; NameValueCollection joins values added under a duplicate
		// key with commas.
		foreach (string item in attrs.AllKeys)
			{
			string value = attrs[item];
			if (Common.IsEmpty(value))
				{
				// Puts a spacer before every header but the first; in HTML mode the "<table>"
				// entry already makes the count 1.
				if (newLines.Count > 1)
					newLines.Add(html? "<tr><td>&nbsp;</td></tr>": "");
				newLines.Add(String.Format(html? hdrs: "{0}", item));
				if (!html) newLines.Add(new String('-', item.Length));
				continue;
				}

			newLines.Add(String.Format((html)? frmHtml: fmt, BaseStrings.NextName(item), value));
			}
		if (html) newLines.Add("</table>");
		newLines.Add("");
		}
	// HTML output is returned without touching the text box; the plain result goes into the box
	// and null is returned.
	text = Common.ToString(newLines);
	if (html) return text;
	}
info.Text = text;
return null;
}
}

/// <summary>
/// Base for dialogs centred on one ViewList. resetItems forces a refill on the next InitializeData.
/// SelectedName is applied once after a fill and then cleared. inMoving suppresses selection
/// reactions while rows are moved or deleted.
/// </summary>
class ListDataForm : OKCancelForm
{
protected ViewList listView;
 internal bool resetItems;
public string SelectedName;
protected bool selectedChanged, inMoving;

protected ListDataForm(string name) : this(name, null) {}

protected ListDataForm(string name, string[] checkNames)
	: base(name, checkNames) {}

protected void AddListItem(string[] names)
	{ AddListItem(names, (string[]) null); }

protected void AddListItem(string[] names, string[] types)
	{ AddListItem(names, types, null, null); }

protected void AddListItem(string[] names, HorizontalAlignment[] aligns)
	{ AddListItem(names, null, null, aligns); }

/// <summary>
/// Creates the columns and adds the list as the fill control with initial focus. When the dialog
/// holds just two controls and the other one is anchored to the bottom, the list is put first in
/// tab order.
/// </summary>
protected void AddListItem(string[] names, string[] types, bool[] shows,
							HorizontalAlignment[] aligns)
{
var listView = this.listView;
var items = this.items.Controls;
listView.CreateColumns(names, types, shows, aligns);

Control item;
AddFillItem(focused = listView);
if (items.Count == 2)
	{
	item = items[0];
	if ((item.Anchor & AnchorStyles.Bottom) != 0)
		{
		listView.TabIndex = 1;
		item.TabIndex = 2;
		}
	}

// Activation is wired only for lists without check boxes.
if (!listView.CheckBoxes)
	listView.ActivateSelected += ActivateSelected;
listView.SelectedChanged += ListView_SelectedChanged;
}

protected override void CreateControls()
{
listView = new ViewList(null);
listView.UseEnterKey = false;
listView.CheckColumns = true;
listView.BorderStyle = Styles.TextBoxStyle;
}

public override void UpdateView(string name)
{
SetCurrentItem();
}

public override void RefreshForm(bool force)
{
listView.ResetItemsColor(true);
base.RefreshForm(force);
}

protected override void InitializeData()
{
// Refills when the list is empty or resetItems is set; otherwise only the post-fill steps run,
// restoring the selection and column widths.
bool hasItems = ItemsCount != 0;
if (!hasItems || resetItems) ResetItems();
else if (hasItems) AfterFilled();
base.InitializeData();
}

protected override bool ProcessKey(Keys keyCode)
{
bool isNone = BaseForm.isNone; var listView = this.listView;
bool ret = (keyCode == Keys.Return);
bool esc = (keyCode == Keys.Escape && isNone);
// Shift+W with Ctrl or Alt refits the column widths.
if (keyCode == Keys.W && hasShift)
	if (hasControl || hasAlt)
		{
		listView.SetColumnsWidth();
		return true;
		}
if (listView.Focused)
	{
	// Return and Esc in the list are consumed when EnsureVisible returns true; Esc is also
	// consumed when HideFindText returns true.
	if (ret && listView.EnsureVisible()) return true;
	if (esc && (listView.EnsureVisible() || listView.HideFindText()))
		return true;
	int ind = SelectedIndex;
	if (ind >= 0)
		{
		if (isNone && keyCode == Keys.Delete)
			{ RemoveListItem(); return true; }
		if (isControl && listView.CanMoveItem)
			{
			bool down = (keyCode == Keys.Down);
			// && binds tighter than ||, so Up needs a row above and Down needs a row below; the
			// row moves only when MoveInListItem agrees.
			if (keyCode == Keys.Up && ind > 0 || down && ind < listView.LastIndex)
				{
				inMoving = true;
				if (MoveInListItem(ind, down))
					listView.MoveItem(ind, down);
				inMoving = false;
				return true;
				}
			}
		}
	}
else if (esc || ret && !hasAlt)
	{
	if (ret && listView.ForFindText) { listView.FindText(); return true; }
	if (esc) SetCurrentItem();
	else GetCurrentItem();
	InListView(); return true;
	}
return base.ProcessKey(keyCode);
}

/// <summary>
/// EndUpdate must follow FillItems to close the BeginUpdate started in BeforeFill before
/// AfterFilled touches the selection.
/// </summary>
protected virtual void ResetItems()
{
BeforeFill();
FillItems();
listView.EndUpdate();
AfterFilled();
}

protected void BeforeFill()
	{ var lw = this.listView; lw.ClearItems(true); lw.BeginUpdate(); }

protected void AfterFilled()
{
var listView = this.listView;
listView.ResetItemsColor(resetItems);
// Restores the requested row, otherwise selects the first row when none is selected, then clears
// SelectedName so it applies to one fill only.
if (ItemsCount != 0)
	{
	if (SelectedName != null)
		listView.SelectedName = SelectedName;
	if (SelectedIndex < 0)
		SelectedIndex = 0;
	listView.EnsureVisible();
	SelectedName = null;
	}
listView.SetColumnsWidth();
SetCurrentItem();
InListView();
}

protected void InListView() { SelectControl(this.listView); }

// for subclasses
protected int ItemsCount { get { return listView.ItemsCount; } }
protected ListViewItem SelectedItem { get { return listView.SelectedItem; } }

protected int SelectedIndex { get { return listView.SelectedIndex; }
	set { listView.SelectedIndex = value; } }

/// <summary>
/// Rows store their source index as an Int32 Tag; rows without one yield -1.
/// </summary>
protected int ItemIndex { get {
	var item = SelectedItem;
	var tag = (item != null)? item.Tag: null;
	return (tag is Int32)? (int) tag: -1; } }
// end subclasses

protected void ListView_SelectedChanged(object item)
{
// The flag is set only while the overridable handler runs.
selectedChanged = true;
SelectedChanged(item);
selectedChanged = false;
}

protected void RemoveListItem()
{
var listView = this.listView;
int ind = SelectedIndex;
if (ind >= 0)
	{
	inMoving = true;
	// The row leaves the list only when the subclass reports a deletion; the default hook returns
	// false.
	if (DeleteListItem(ind))
		{
		listView.RemoveAt(ind);
		SetCurrentItem();
		}
	inMoving = false;
	}
}

protected virtual void FillItems() {}
protected virtual void GetCurrentItem() {}
protected virtual void SetCurrentItem() {}

protected virtual void ActivateSelected(object item)
	{ AcceptButton.PerformClick(); }

protected virtual void SelectedChanged(object item)
{
// Skips changes raised during moves or deletes and null items; otherwise stores the editors and
// reloads them.
if (inMoving || item == null) return;
GetCurrentItem();
SetCurrentItem();
}

protected virtual bool DeleteListItem(int index) { return false; }

protected virtual bool MoveInListItem(int index, bool down) { return false; }

protected bool RemoveFromList(StuffList list)
{
// Removes the source entry addressed by the selected row's Tag, then renumbers the remaining tags.
int ind = ItemIndex;
if (ind < 0) return false;
list.RemoveFromList(ind);
ShiftItemsInList(ind);
return true;
}

protected void ShiftItemsInList(int setIndex)
{
// Every row must carry an int Tag. Removing source index 3 turns tags 4 and 5 into 3 and 4; the
// removed row keeps 3 until RemoveListItem drops it.
for (int i=0; i < ItemsCount; i++)
	{
	var item = listView[i];
	int ind = (int) item.Tag;
	if (ind > setIndex) item.Tag = ind-1;
	}
}
}

/// <summary>
/// Lists the recent databases in Config.Current.RecentMovied. Below the list it shows the selected
/// file's folder, a pair of mutually exclusive recent options and one check box per group, stored
/// in bit 7 of Config.Current.LastItems.
/// </summary>
class GetDataForm : ListDataForm
{
ArrayList checkBoxes = new ArrayList();
Label inFolder;
CheckBox prevCheck;
public string FilePath;

public GetDataForm() : base("LastData", Common.GetArray("OnStart"))
{
checkNew = Keys.R;
checkKey = Keys.S;
resetItems = true;
lightRight = true;
}

protected override void CreateControls()
{
base.CreateControls();
changeHeight = true;

Label inFolder;
CheckBox prevCheck;
prevCheck = this.prevCheck = new CheckBox();
var nextCheck = this.nextCheck = new CheckBox();
AddLastItem(this.inFolder = inFolder = new Legend(null, true));
string[] names = {"DBName", "Movied", "Created", "Modified"};
string[] types = {"String", "Int32", "Date", "Date"};
AddListItem(names, types);
AddButton("SetNew", Keys.N);
AddButton("OpenDB", Keys.O);

SetFont(inFolder);
int side = inFolder.Height, top = inFolder.Top,
	last = items.Width;
inFolder.TextAlign = ContentAlignment.MiddleLeft;
Array.Reverse(names = (string[]) MainForm.listNames.Clone());
// Boxes are laid out from the right edge leftwards as squares of the label's height, with an extra
// pixel after the fourth; the names are reversed so they read in list order from left to right.
// Fimen and FDone appear only when ActionItems is on.
foreach (string name in names)
	if (AppSettings.ActionItems || !Common.InTheNames(name, "Fimen", "FDone"))
		{
		NamedBox item = new NamedBox('L' + name);
		checkBoxes.Add(item);
		item.Parent = items;
		item.TabStop = false;
		item.CheckAlign = ContentAlignment.MiddleRight;
		last -= item.Width = item.Height = side;
		if (checkBoxes.Count == 4) last--;
		item.Top = top;
		item.Left = last;
		item.Anchor = AnchorStyles.None | AnchorStyles.Bottom | AnchorStyles.Right;
		}

prevCheck.Parent = items;
nextCheck.Parent = items;

nextCheck.Text = ":";
prevCheck.Top = nextCheck.Top = top;
// The recent pair sits left of the group boxes, and the folder label stops 8 pixels before them.
nextCheck.Left = last = last - side;
prevCheck.Left = last = last - side;
prevCheck.Height = nextCheck.Width = nextCheck.Height = side;
prevCheck.Width = side - 4;
nextCheck.Anchor = AnchorStyles.None | AnchorStyles.Bottom | AnchorStyles.Right;
prevCheck.Anchor = AnchorStyles.None | AnchorStyles.Bottom | AnchorStyles.Right;
nextCheck.CheckedChanged += Recent_CheckedChanged;
prevCheck.CheckedChanged += Recent_CheckedChanged;
inFolder.MouseClick += Folder_MouseClick;

inFolder.Width = last - inFolder.Left - 8;

if (Program.LargeFonts)
	SetClientSize(564, 128);
else SetClientSize(477, 124);
SetMinSize(0);
}

protected override void SelectedChanged(object item)
{
// item is an index into RecentMovied; null keeps FilePath and only refreshes the label. The
// tooltip shows the folder unless the full path fits in the label, in which case it shows the
// Alt-L hint.
if (item != null) FilePath = Config.Current.RecentMovied[(int) item];
bool validPath = Paths.IsValidPath(FilePath, true);
bool fullPath = AppSettings.DBFullPath || !validPath;
string folderPath = validPath? Path.GetDirectoryName(FilePath): null;
inFolder.Text = fullPath? folderPath: Paths.GetAsSpecialName(folderPath);
Strings.SetToolTipText(inFolder,
	(fullPath && inFolder.Width > Common.GetStringWidth(inFolder))?
		(Strings.GetToolTip("LastItems") + " (Alt-L) :"): folderPath);
}

/// <summary>
/// OK is accepted only for an existing file; other closes always pass.
/// </summary>
protected override bool ProceedOK()
	{ return !OkPressed || File.Exists(FilePath); }

protected override void FillItems()
{
inFolder.Text = FilePath = null;
Config config = Config.Current;
string[] paths = config.RecentMovied;
for (int i = 0; i < paths.Length; i++)
	{
	string path = paths[i];
	if (Common.IsEmpty(path)) continue;
	var lwi = listView.AddItem(Path.GetFileNameWithoutExtension(path));
	// MoviedMovies runs parallel to RecentMovied, so the count is read at the same index; a
	// missing file gets no date columns.
	ViewList.AddSubItem(lwi, Common.GetSpacedDigits(config.MoviedMovies[i].ToString()));
	if (!File.Exists(path)) continue;
	ViewList.AddSubItem(lwi, File.GetCreationTime(path).ToShortDateString());
	ViewList.AddSubItem(lwi, File.GetLastWriteTime(path).ToShortDateString());
	}
}

protected override bool DeleteListItem(int index)
{
// The first entry can be removed only while MainForm.DataIsReady is false.
if (index > 0 || index == 0 && !MainForm.DataIsReady)
	{
	Config.Current.RecentDatabases(index);
	ShiftItemsInList(index);
	return true;
	}
return false;
}

protected override bool WithAltKey(Keys keyCode)
{
if (keyCode == Keys.L) { SetVisibility(true); return true; }
if (keyCode == Keys.E) { Common.LetChecked(prevCheck); return true; }
// Char arithmetic gives the digit key for the box count; since '1' equals Keys.D1, six boxes give
// D6. Indexing by end minus the key maps Alt+1 to the last box added, which is the leftmost.
var end = (Keys)('1' + checkBoxes.Count-1);
if (keyCode >= Keys.D1 && keyCode <= end)
	{
	Common.LetChecked((CheckBox) checkBoxes[end - keyCode]);
	return true;
	}
return false;
}

void Folder_MouseClick(object sender, MouseEventArgs ea)
{
// With no modifiers a left click toggles the check boxes' visibility, Ctrl opens the folder, and
// Common.OShift flips between full and special-name paths.
if (ea.Button != MouseButtons.Left) return;
if (Common.IsNone) { SetVisibility(true); return; }
if (Common.IsControl)
	{
	Program.OpenFolder(Paths.GetAsSpecialPath(inFolder.Text));
	return;
	}
if (!Common.OShift) return;
AppSettings.DBFullPath = !AppSettings.DBFullPath;
SelectedChanged(null);
}

void Recent_CheckedChanged(object sender, EventArgs ea)
{
var prevCheck = this.prevCheck; var nextCheck = this.nextCheck;
var check = (CheckBox) sender;
if (check.Checked)
	{
	// Clearing the partner raises this handler again for it, so both settings are rewritten from
	// the final states.
	if (check == prevCheck) nextCheck.Checked = false;
	else prevCheck.Checked = false;
	}
AppSettings.FromRecent = prevCheck.Checked;
AppSettings.WithRecent = nextCheck.Checked;
SetVisibility(false);
}

public override void InSettings(bool apply)
{
var lastItems = Config.Current.LastItems;
foreach (CheckBox chk in checkBoxes)
	{
	int ind = CheckIndex(chk);
	byte b = lastItems[ind];
	// Bit 7 of each LastItems byte holds that group's check state; apply reads it into the box,
	// otherwise the box is written back.
	if (apply)
		chk.Checked = Common.HasBit(b, 7);
	else
		lastItems[ind] = Common.SetBit(b, 7, chk.Checked);
	}

if (apply)
	{
	IsChecked = AppSettings.RecentOnStart;
	SetVisibility(false);
	ApplyLanguage();
	return;
	}
AppSettings.RecentOnStart = IsChecked;
}

// change settings
void SetVisibility(bool change)
{
// Group boxes stay enabled only while either recent option is set.
if (change) AppSettings.LastChecks = !AppSettings.LastChecks;
foreach (CheckBox chk in checkBoxes)
	{
	chk.Visible = AppSettings.LastChecks;
	chk.Enabled = AppSettings.WithRecent || AppSettings.FromRecent;
	}
var prevCheck = this.prevCheck; var nextCheck = this.nextCheck;
prevCheck.Visible = nextCheck.Visible = AppSettings.LastChecks;
nextCheck.Checked = AppSettings.WithRecent;
prevCheck.Checked = AppSettings.FromRecent;
}

int CheckIndex(CheckBox checkBox)
	{ return MainForm.GroupIndex(Common.NextString(checkBox.Name)); }

public override void ApplyLanguage()
{
SelectedChanged(null); // for label inFolder

Strings.SetToolTip(nextCheck, "WithLasts");
Strings.SetToolTip(prevCheck, "FromLasts");

var items = this.items.Controls;
Control chk;
foreach (string name in MainForm.listNames)
	{
	chk = items['L' + name];
	// The number is the byte's low six bits shifted left by two, so a byte of 5 shows "(20)".
	if (chk != null) Strings.SetToolTipText(chk,
		FileStrings.GetItemPart("MainTool", name)+
			String.Format(" ({0})", (Config.Current.LastItems[MainForm.GroupIndex(name)] & 63) << 2));
	}
}
}

/// <summary>
/// Lists the database tables with row counts and saved state above a version line, and opens a
/// table or group in the main form on activation.
/// </summary>
class GetInfoForm : ListDataForm
{
ShowItem showItem;
bool withFilmTags;
string lastUpdate, dataPath;

public GetInfoForm() : base("DataInfo", Common.GetArray("ShowTime"))
	{ checkKey = Keys.T;}

protected override void CreateControls()
{
base.CreateControls();
RemoveOKButton();
SetLineLayout(90, 20, false);
itemTop = 0;
itemsStep /= 2;
changeHeight = true;

AddLineItem(showItem = new ShowItem("Version", false));
string[] names = {"DName", "Count", "Saved"};
string[] types = {"String", "Int32", "Date"};
AddListItem(names, types);
showItem.ContentAlign = ContentAlignment.MiddleRight;
showItem.LabelCommand += Database_Clicked;

bool largeFonts = Program.LargeFonts;
// The width is 343 with the time column and 282 without, plus 50 for large fonts; Check_Changed
// later adds or removes 40.
SetClientSize(((IsChecked = AppSettings.InfoWithTime)? 343: 282) +
	(largeFonts? 50: 0), largeFonts? 359: 345);
}

protected override void Check_Changed(string name)
{
if (AppSettings.InfoWithTime != IsChecked)
	{
	if (AppSettings.InfoWithTime = IsChecked) Width += 40;
	else Width -= 40;
	ResetItems();
	}
}

protected override void InitializeData()
{
var vDb = Database.VDatabase;
// Refills only when the update stamp, the database path or the tags setting differ from the values
// captured at the last fill.
resetItems = (lastUpdate != vDb.LastUpdate || dataPath != vDb.dataPath ||
	withFilmTags != AppSettings.WithFilmsTags);
base.InitializeData();
}

protected override void FillItems()
{
withFilmTags = AppSettings.WithFilmsTags;
var vDb = Database.VDatabase;
var items = FileStrings.GetStrings("Controls.DataInfo");
// The strings come in name/caption pairs: the extra i++ reads the name, and items[i] is then its
// caption, so each pass consumes two entries.
for (int i = 0; i < items.Count; i++)
	{
	string name = items[i++];
	if (name == "Version")
		{
		dataPath = vDb.dataPath;
		lastUpdate = vDb.LastUpdate;
		string value = vDb.CreateDate;
		if (!Common.IsEmpty(lastUpdate))
			value += "  -  " + lastUpdate;
		showItem.Text = value;
		continue;
		}

	if (!withFilmTags && name == "Tags")
		continue;

	int rows = vDb.GetRowsCount(name);
	// Tables that report a negative count are left out; the first subitem's Tag keeps the internal
	// name for ActivateSelected.
	if (rows < 0) continue;
	var lwi = listView.AddItem(items[i]);
	ViewList.SubItem(lwi, 0).Tag = name;
	ViewList.AddSubItem(lwi, rows.ToString());
	ViewList.AddSubItem(lwi, vDb.GetTableIsSaved(name));
	}
}

protected override void ActivateSelected(object item)
{
var main = MainBase.TheForm;
string name = (string) ViewList.SubItem(SelectedItem, 0).Tag;
// Known view tables open in the main form; group names activate that group and close this dialog.
if (Common.HasIn(VideoDatabase.ViewTables, name))
	main.ViewTables_ShowTable(name);
else if (MainForm.IsGroupName(name))
	{ main.ActivateItems(name); Close(); }
}

void Database_Clicked(object state)
{
// With no modifiers a click on the version line activates the selected row; otherwise sorting is
// turned off and the list refilled.
if (Common.IsNone)
	{ ActivateSelected(null); return; }
listView.CanSort = false;
ResetItems();
}

public override void ApplyLanguage()
{
if (LanguageChanged) ResetItems();
}
}

/// <summary>
/// Lists remembered search words with date, time, count and a sign, and lets the user add or remove
/// a selected entry's parts in the search text.
/// </summary>
class FindWordForm : ListDataForm
{
TextItem words;
bool wholeWords;
FoundWords foundWords;
public string Words { get { return words.Text; } set { words.Text = value; } }

public FindWordForm() : base("FindWord", Common.GetArray("InShort"))
{
checkKey = Keys.S; resetItems = true;
lightRight = true;
}

public bool ShowForWords(string items, bool whole)
{
foundWords = MainForm.GetFoundWords(whole);
IsChecked = AppSettings.WordsInShort;
// Refills when the whole-word mode changed or when FindNextItem differs from the number of rows;
// the sort state is saved separately for each mode.
resetItems = wholeWords != whole || foundWords.FindNextItem() != ItemsCount;
wholeWords = whole;
Words = items;
bool result = RequestValues();
bool sorted = listView.SortColumn != -1;
AppSettings.WordsInShort = IsChecked;
if (whole) AppSettings.SortWholeWords = sorted;
else AppSettings.SortPartialWords = sorted;
return result;
}

public override void ApplyLanguage()
{
Strings.SetToolTip(words, "FindWord");
Strings.SetCaption(this, Strings.GetCaption(wholeWords?"WholeSet":"PartsSet"));
}

protected override void CreateControls()
{
base.CreateControls();
changeHeight = true;

AddLastItem(words = new TextItem());
string[] names = {"Words", "InDate", "InTime", "Count", "Sign"};
string[] types = {"String", "Date", "Time", "Int32", "Char"};
AddListItem(names, types);

bool largeFonts = Program.LargeFonts;
SetClientSize((largeFonts)? 345: 342, (largeFonts)? 209: 198);
SetMinSize(0);
}

protected override void FillItems()
{
var listView = this.listView;
var words = this.foundWords;
if (!listView.SetSortItems(wholeWords? AppSettings.SortWholeWords:
		AppSettings.SortPartialWords))
	listView.ResetSortColumn();

ListViewItem lwi;
for (int i=0; i < words.Count; i++)
	{
	string item = words.Words[i];
	if (Common.IsEmpty(item)) continue;
	lwi = listView.AddItem(item);
	// The top bit of Times marks the "+" sign and the low 31 bits are the count, so 0x80000005
	// shows 5 and "+".
	uint number = words.Times[i];
	DateTime date = words.Dates[i];
	ViewList.AddSubItem(lwi, date.ToShortDateString());
	ViewList.AddSubItem(lwi, date.ToShortTimeString());
	ViewList.AddSubItem(lwi, (number & 0x7FFFFFFF).ToString());
	ViewList.AddSubItem(lwi, (number & 0x80000000) != 0? "+": null);
	}
}

protected override bool ProcessKey(Keys keyCode)
{
if (listView.Focused || hasControl)
	if (!hasAlt)
		{
		bool shift = hasShift;
		bool space = keyCode == Keys.Space;
		// In the list or with Ctrl held, and without Alt: Space gives 0, Ctrl+Space and the plus
		// keys give 1, Shift+Space and the minus keys give 2. Any other key gives 3 and falls
		// through, so Ctrl+Delete can clear the words.
		int addState = (!space || hasControl || shift)?
				(keyCode == Keys.Add || keyCode == Keys.Oemplus)? 1:
				(!space || shift)?
				(keyCode == Keys.Subtract || keyCode == Keys.OemMinus)? 2:
				(!space || !shift)? 3:
				2: 1: 0;
		if (addState != 3) { ForSelectedWords(addState); return true; }
		if (hasControl && keyCode == Keys.Delete)
			{ Words = null; return true; }
		}
return base.ProcessKey(keyCode);
}

protected override bool DeleteListItem(int index)
	{ return RemoveFromList(foundWords); }

protected override void SelectedChanged(object item)
{
// With Ctrl held, moving the selection other than by mouse wheel applies the row immediately in
// add mode.
if (!listView.InMouseWheel && Common.IsControl) ActivateSelected(item);
}

protected override void ActivateSelected(object item)
	{ ForSelectedWords(Common.IsShift? 2: Common.IsControl? 1: 0); }

void ForSelectedWords(int kind)
{
int i;
var data = listView.SelectedData; if (data == null) return;
// With an empty search the selected entry replaces it. Otherwise parts are matched by the
// true-flag splits but written from the false-flag splits, which share the same indexes. Kind 0
// toggles, 1 only adds and 2 only removes: current "a b" with entry "b c" and kind 0 gives a then
// c, joined by PartsSeparator.
string words = Words, words_i = foundWords.Words[(int) data], sep;
if (!Common.IsEmpty(words)) // searching
	{
	string[] finding = AppSettings.Separated(words_i, true),
		inText = AppSettings.Separated(words, true),
		found = AppSettings.Separated(words_i, false),
		lefts = AppSettings.Separated(words, false);
	sep = AppSettings.PartsSeparator;
	words_i = null;
	for (i = 0; i < finding.Length; i++)
		{
		int ind = Array.IndexOf(inText, finding[i]);
		bool contains = (ind >= 0);
		if (contains && kind != 1) lefts[ind] = null;
		if (!contains && kind != 2) words_i = Common.AddNext(words_i, found[i], sep);
		}
	words_i = Common.AddNext(Common.Join(sep, lefts), words_i, sep);
	}
Words = words_i;
}
}
