/*
 * Base form for showing one database table in a DataGridView, with a help line, a row-count label
 * and Save/Undo/Back/Exit buttons. The table is fetched from Database.VDatabase through the
 * virtual TableName, and subclasses supply the help line through GetHelpText. Becoming visible
 * binds the grid and refreshes the columns, count and help; hiding unbinds it. Saving commits the
 * edits, and SaveTable fires the static callbacks only for a changed table.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
 using Cnst = System.Drawing.ContentAlignment;

internal abstract class TableDataForm: HolderForm
{
/// <summary>
/// Static hooks shared by all table forms, invoked with the table name after a changed table is
/// saved.
/// </summary>
public static NamedCallback UpdateTable;
public static NamedCallback ApplyChange;
protected Label helpText;
protected Label infoText;
protected string tableName;
protected TableButtons buttons;
internal DataGridView dataGrid;
protected DataRow dataRow;

// Methods
protected abstract string GetHelpText();

/// <summary>
/// A null tableName means the subclass chooses the table; the grid then keeps its new-row line and
/// recounts on RowsAdded. A fixed table allows no added rows and tracks dataRow on RowEnter.
/// </summary>
protected TableDataForm(string name, string tableName, string checkName) {
	            closeOnEscape = false;
lightRight = true;
Name = name;
this.tableName = tableName;
CreateControls(checkName);

var grid = dataGrid;
var config = Config.Current;
// A saved row-header width is applied only when it is not negative.
int width = name == "Tables" ? config.LeftWidth_T : config.LeftWidth_F;
if (width >= 0)
	grid.RowHeadersWidth = width;

grid.CellClick += new DataGridViewCellEventHandler(CellClick);
if (tableName != null)
	{
	grid.AllowUserToAddRows = false;
	grid.RowEnter += new DataGridViewCellEventHandler(RowEnter);
	}
else
	grid.RowsAdded += new DataGridViewRowsAddedEventHandler(RowsAdded);

SetMinSize(0);
SetMaxSize(222, 222);
}

public virtual void ApplyLanguage()
{
ResetColumns();
SetHelpText();
}

protected virtual void CreateControls(string checkName)
{
DataGridView grid = dataGrid = new DataGridView();
Control panel = new UserControl(), edit = new UserControl();
Label text = helpText = new Legend(null, true);
Label info = infoText = new Label();
TableButtons tab = buttons = new TableButtons(checkName);

panel.Height = Program.LargeFonts ? 24 : 22;
panel.Dock = DockStyle.Bottom;
text.Dock = DockStyle.Fill;
info.Dock = DockStyle.Right;

text.TextAlign = Cnst.BottomLeft;
info.TextAlign = Cnst.BottomRight;
info.Width = 30;

info.Parent = text.Parent = panel;
panel.Parent = grid.Parent = edit;
edit.Parent = baseControl;

// Only a fixed-table form parents the buttons here; a subclass without a fixed table places them
// itself.
if (tableName != null)
	tab.Parent = baseControl;

edit.Dock = DockStyle.Fill;
grid.Dock = DockStyle.Fill;
grid.MultiSelect = false;
grid.AllowUserToResizeRows = false;
grid.AllowUserToDeleteRows = false;
grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
tab.ButtonClicked += new NamedCallback(Button_Clicked);

focused = grid;
ClientSize = Program.LargeFonts ? new Size(393, 386) : new Size(340, 356);
}

public virtual string TableName
{
get
{
return tableName;
}
set
{
	tableName = value;
}
}

virtual protected string GetHelpTip()
{
return null;
}

protected void ShowCurrentTable()
{
dataGrid.DataSource = DataTable;
ResetColumns();
ShowCountInfo();
SetHelpText();
}

protected void SetHelpText()
{
string text = GetHelpText();
if (text != null)
	{
	Label label = helpText;
	label.Text = text;
	// When the whole text fits in the label, the tooltip shows the help tip; otherwise it shows
	// the full text.
	Strings.SetToolTipText(label, label.Width > Common.GetStringWidth(label) ? GetHelpTip() : text);
	}
}

protected void ShowCountInfo()
{
infoText.Text = DataTable.Rows.Count.ToString();
}

void RowsAdded(object sender, DataGridViewRowsAddedEventArgs ea)
{
ShowCountInfo();
}

void CellClick(object sender, DataGridViewCellEventArgs ea)
{
var grid = dataGrid;
// A click on the header row sorts by the first column when it hits the top-left corner or Shift is
// held.
if (ea.RowIndex == -1)
	if (ea.ColumnIndex == -1 || Common.IsShift)
		grid.Sort(grid.Columns[0], ListSortDirection.Ascending);
}

void RowEnter(object sender, DataGridViewCellEventArgs ea)
{
if (Visible)
	{
	int index = ea.RowIndex;
	DataGridViewRowCollection rows = dataGrid.Rows;
	// An index past the last row leaves dataRow null.
	dataRow = index < rows.Count ? GetDataRow(rows[index]) : null;
	SetHelpText();
	}
}

protected DataTable DataTable
{
get
{
return Database.VDatabase.GetDataTable(TableName);
}
}

protected static DataRow GetDataRow(DataGridViewRow rowView)
{
return rowView == null ? null : ((DataRowView)rowView.DataBoundItem).Row;
}

protected void ResetColumns()
{
DataGridViewColumnCollection columns = dataGrid.Columns;

string[] skipNames = {"Remark", "Info", "FAssigns", "VAssigns", "FRemoves", "VRemoves"};

var table = DataTable;
for (int index = 0; index < columns.Count; index++)
	{
	var column = columns[index];
	var name = column.Name;
	// AudioCodecs shows every column; other tables hide columns whose names end in "ID", names in
	// skipNames and auto-increment columns. Only visible columns get a header text.
	if (column.Visible = table.TableName == "AudioCodecs" || !name.EndsWith("ID") && !Common.HasIn(skipNames, name) && !DataTables.GetDataColumn(table, index).AutoIncrement)
		column.HeaderText = FileStrings.GetValue("CHeaders", name);
	}
}

public bool LocalNames
{
get
{
return buttons.Checked;
}
set
{
	buttons.Checked = value;
}
}

protected static void SaveTable(string tableName)
{
var vdb = Database.VDatabase;
// An unchanged table is skipped entirely, callbacks included.
if (vdb.IsChanged(tableName))
	{
	vdb.CorrectNames(tableName);
	Common.Callback(UpdateTable, tableName);
	Common.Callback(ApplyChange, tableName);
	}
}

virtual protected void Button_Clicked(string name)
{
DataGridView grid = dataGrid;

if (name == "Save")
	{
	// The cell edit and the binding edit are committed first, so IsChanged sees the latest values.
	grid.EndEdit();
	BindingContext[DataTable].EndCurrentEdit();
	SaveTable(TableName);
	ShowCountInfo();
	}

if (name == "Undo")
	{
	grid.CancelEdit();
	BindingContext[DataTable].CancelCurrentEdit();
	// Undo discards every change in the table, while Back cancels only the cell edit or else
	// reverts the current row.
	DataTables.RejectChanges(DataTable);
	ShowCountInfo();
	}

if (name == "Back")
	if (grid.IsCurrentCellInEditMode)
		grid.CancelEdit();
	else
		{
		DataRow dataRow = GetDataRow(grid.CurrentRow);
		if (dataRow != null)
			dataRow.RejectChanges();
		}

if (name == "Exit")
	Close();
}

protected void CopyToClipboard()
{
string copyText = null;
var grid = dataGrid;
var rows = grid.Rows;
var columns = grid.Columns;
var rc = rows.Count;
if (rc != 0)
	{
	var sep = AppSettings.CopySeparator;
	var rep = Common.ForCell(sep);
	int index = 0;
	// With Shift, the first line holds the visible column headers.
	if (BaseForm.hasShift)
		for (index = 0; index < columns.Count; index ++)
			{
			var column = columns[index];
			if (column.Visible)
				copyText = Common.AddNext(copyText, column.HeaderText, sep);
			}

	for (index = 0; index < rc; index ++)
		{
		var row = rows[index];
		// Stops at the new-row placeholder, so it is never copied.
		if (row.IsNewRow) break;
		var cells = row.Cells;
		string itemText = null;
		for (int next = 0; next < cells.Count; next ++)
			{
			var cell = cells[next];
			if (cell.Visible)
				itemText = Common.ForCell(itemText, cell.FormattedValue.ToString(), sep, rep);
			}

		copyText = Common.NextSet(copyText, itemText);
		}

	if (Common.SetToClipboard(copyText))
		MainBase.ShowInfoItem("IsCopied", FileStrings.GetItemPart("TableName", TableName));
	}
}

protected override bool ProcessKey(Keys keyCode)
{
// Alt+L toggles the local-names check.
if (BaseForm.isAlt && keyCode == Keys.L)
	{
	LocalNames = ! LocalNames;
	return true;
	}

string clickName = null;

// Ctrl without Alt: S saves, B goes back (Shift+B undoes), K exits, and A, C or L copy the visible
// cells.
if (!BaseForm.hasAlt && BaseForm.hasControl)
	switch (keyCode)
		{
		case Keys.S:
			clickName = "Save";
			break;
		case Keys.B:
			clickName = BaseForm.hasShift ? "Undo" : "Back";
			break;
		case Keys.K:
			clickName = "Exit";
			break;

		case Keys.A:
		case Keys.C:
		case Keys.L:
			CopyToClipboard();
			return true;

		}

if (keyCode == Keys.Escape)
	clickName = BaseForm.isNone ? "Back" : BaseForm.isShift ? "Exit" : null;

if (clickName != null)
	{
	Button_Clicked(clickName);
	return true;
	}

return base.ProcessKey(keyCode);
}

protected override void OnVisibleChanged(EventArgs ea)
{
base.OnVisibleChanged(ea);
if (Visible)
	{
	ShowCurrentTable();
	ReturnFocus();
	}
else
	dataGrid.DataSource = null;
}
}
