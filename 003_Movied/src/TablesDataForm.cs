/*
 * Lets the user pick one of the view tables from a list on the left and edit it in the grid
 * inherited from TableDataForm. TableName maps the list selection back into tableNames through
 * ObjectItem.GetItemIndex, and helpTexts holds the help lines by list position. The splitter width
 * is saved to Options. changedTables is cleared when the form is shown and rebuilt from the
 * database's change state when it is hidden.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using Cnst = System.Drawing.ContentAlignment;

internal class TablesDataForm: TableDataForm
{
string[] tableNames, constNames;
internal ListBox listBox;
StringCollection helpTexts;
public ArrayList changedTables = new ArrayList();

public TablesDataForm(): base("Tables", null, "Local")
{
helpTexts = new StringCollection();

tableNames = VideoDatabase.ViewTables;
constNames = VideoDatabase.ConstTables;

FillItems();
}

public int Checked
{
get
{
return ObjectItem.GetCheckedListValue((CheckedListBox)listBox, false);
}
	set
	{
	ObjectItem.SetCheckedListValue((CheckedListBox)listBox, value, false);
	}
}

public void FillItems()
{
// The selection is remembered before the refill and restored afterwards.
int index = SelectedIndex;

ListBox.ObjectCollection items = listBox.Items;
items.Clear();
helpTexts.Clear();
int num = 0;

foreach (string tableName in tableNames)
	{
	// num counts every table, including a skipped Tags entry.
	num ++;
	string helpName, helpText, itemText = FileStrings.GetValue("TableName", tableName);
	BaseStrings.SetItemPart(tableName, itemText, out helpName, out helpText);

	// The help text is added only with its item, so helpTexts stays aligned with the list
	// positions.
	if (AppSettings.WithFilmsTags || tableName != "Tags")
		{
		items.Add(new ObjectItem(num, helpName));
		helpTexts.Add(helpText);
		}
	}

if (index >= 0)
	SelectedIndex = index;
}

public override void ApplyLanguage()
{
FillItems();
ShowCurrentTable();

Strings.SetToolTip(listBox, "Tables");
base.ApplyLanguage();
}

protected override void CreateControls(string checkName)
{
base.CreateControls(checkName);

TSplitter split = new TSplitter();
// A CheckedListBox is created only when SortedLists is on; Checked casts to that type.
ListBox list = listBox = AppSettings.SortedLists ?
	(ListBox)new CheckedListBox() :
	new ListBox();

TableButtons tab = buttons;
split.Parent = baseControl;
tab.Parent = list.Parent = baseControl;

int width = Program.LargeFonts ? 160 : 140;

split.Dock = DockStyle.Left;
split.MinSize = 120;
split.MinExtra = 300;

// A saved splitter position overrides the default width of 160 or 140.
int splitter = Options.GetInt32("DataSplitter");
if (splitter != 0)
	split.SplitPosition = width = splitter;

list.IntegralHeight = false;
list.Dock = DockStyle.Left;
list.Width = tab.LeftZoneWidth = width;

split.SplitterMoved += new SplitterEventHandler(SplitterMoved);
list.SelectedIndexChanged += new EventHandler(SelectedIndexChanged);

ClientSize = Program.LargeFonts ? new Size(520, 434) : new Size(470, 400);
}
public override string TableName
{
get
{
return GetTableName(SelectedIndex);
}
set
{
// An empty name selects the first table only when nothing is selected yet.
if (Common.IsEmpty(value))
	{
	if (SelectedIndex < 0)
		SelectedIndex = 0;
	return;
	}

// A name not in the list leaves the selection unchanged.
for (int index = 0; index < TablesCount; index ++)
	if (GetTableName(index) == value)
		{
		SelectedIndex = index;
		break;
		}
}
}

string GetTableName(int index)
{
return index < 0 ? null : tableNames[ObjectItem.GetItemIndex(listBox, index)];
}

protected override string GetHelpText()
{
return SelectedIndex < 0 ? null : helpTexts[SelectedIndex];
}
protected override void OnVisibleChanged(EventArgs ea)
{
base.OnVisibleChanged(ea);
if (Visible)
	changedTables.Clear();
else
	if (! Program.IsClosing)
		BuildChangedTables();
}
protected override void Button_Clicked(string name)
{
base.Button_Clicked(name);
if (name == "Save")
	{
	// Records the saved table; with Shift, every table is also passed to SaveTable, which skips
	// the unchanged ones.
	changedTables.Add(TableName);
	if (Common.IsShift)
		foreach (string tableName in tableNames)
			SaveTable(tableName);
	}
}

protected override bool ProcessKey(Keys keyCode)
{
bool keyUp = keyCode == Keys.Up;
bool keyDown = keyCode == Keys.Down;
bool keyLeft = keyCode == Keys.Left;
bool keyRight = keyCode == Keys.Right;

if (BaseForm.hasAlt && ! BaseForm.hasControl)
	{
	if (keyUp || keyDown)
		{
		// Alt+Up or Alt+Down moves one table; with Shift it moves by the whole count, which the
		// clamp in ToNextTable turns into the first or last table.
		ToNextTable((keyUp ? -1 : 1) * (BaseForm.hasShift ? TablesCount : 1));
		return true;
		}

	if ((keyLeft || keyRight) && ! BaseForm.hasShift)
	{
	// Alt+Left focuses the list and Alt+Right focuses the grid.
	Control next = keyLeft ? (Control)listBox : dataGrid;
	BaseForm.SelectControl(next);
	return true;
	}
	}

return base.ProcessKey(keyCode);
}

protected void BuildChangedTables()
{
var table = changedTables;
foreach (string tableName in tableNames)
	{
	// Adds each table that is now changed and removes each one that no longer is.
	bool has = table.Contains(tableName);
	if (Database.VDatabase.IsChanged(tableName))
		{ if (!has) table.Add(tableName); }
	else
		if (has) table.Remove(tableName);
	}
}

void SplitterMoved(object sender, SplitterEventArgs ea)
{
Options.SetInt32("DataSplitter", buttons.LeftZoneWidth = ea.X);
}

void SelectedIndexChanged(object sender, EventArgs ea)
{
ShowCurrentTable();

if (constNames != null)
	dataGrid.AllowUserToAddRows = ! Common.HasIn(constNames, TableName);
}

int TablesCount
{
get
{
return listBox.Items.Count;
}
}
int SelectedIndex
{
get
{
return listBox.SelectedIndex;
}
set
{
listBox.SelectedIndex = value;
}
}

void ToNextTable(int delta)
{
int index = SelectedIndex + delta;
// For example, a delta of -10 from index 3 is clamped to 0, and an unchanged index skips the
// assignment.
AppConfig.InMinMaxValue(ref index, 0, TablesCount - 1);
if (SelectedIndex != index)
	SelectedIndex = index;
}
}
