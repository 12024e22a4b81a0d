/*
 * Shows the Folders table and, for the selected row, a help line giving its base folder. For a
 * root entry that is its volume; otherwise it is the parent folder, flagged when the combined path
 * is not found and extended with the real location when that lies on another drive. Left-clicking
 * the help line picks a new base folder and stores it in the row's ParentID.
 */
using System;
using System.Data;
using System.Windows.Forms;

internal class FoldersDataForm: TableDataForm
{
string basePath;
int selected;

public FoldersDataForm(): base("Folders", "Folders", null)
{
helpText.MouseUp  += new MouseEventHandler(HelpText_MouseUp);
}

public int SelectedFolder
{
set
{
// The ID is applied only the next time the form becomes visible.
selected = value;
}
}

protected override void OnVisibleChanged(EventArgs ea)
{
base.OnVisibleChanged(ea);

if (Visible && selected > 0)
	{
	var grid =  dataGrid;
	DataGridViewRowCollection rows = grid.Rows;
	// Searches the rows linearly by item ID and makes column 2 of the match current.
	for (int ind = 0; ind < rows.Count; ind ++)
		{
		var dgviRow = rows[ind];
		if (DataTables.GetItemID(GetDataRow(dgviRow)) == selected)
			{
			grid.CurrentCell = dgviRow.Cells[2];
			dgviRow.Selected = true;
			break;
			}
		}
	}
}

public override void ApplyLanguage()
{
Strings.SetToolTip(helpText, "BaseFolder");
base.ApplyLanguage();
}

protected override string GetHelpTip()
{
return Strings.GetToolTip("BaseFolder");
}

protected override string GetHelpText()
{
// Reset first, so a click after a root row or an invalid row does nothing.
basePath = null;

DataRow row = dataRow;
VideoDatabase db = Database.VDatabase;

if (! DataTables.IsRowCorrect(row))
	return null;

string file = DataTables.GetString(row, "FolderName");
// A row counts as a root when FolderName has no file-name part, as with "C:\".
bool isRoot = Common.IsEmpty(System.IO.Path.GetFileName(file));

string path = isRoot ?
	db.GetVolume(row) :
	db.GetParentFolder(row);

if (!isRoot && !Common.IsEmpty(path))
	{
	string volume;
	var code = Common.IfEmpty(db.getVolumeName, volume = db.getDriveCode);
	var test = System.IO.Path.Combine(basePath = path, file);
	if (FileSystem.PathNotExists(test, code, volume))
		path = Common.NextTip(path, "!");
	else
		if (FileSystem.GetRealPath(ref test, code, volume))
			if (test[0] != path[0])
				path += Common.InSquareSet(System.IO.Path.GetDirectoryName(test));

	path = Common.NextTip(code, path);
	}

return Strings.GetForInfo("BaseFolder", path);
}

void HelpText_MouseUp(object sender, MouseEventArgs ea)
{
if (ea.Button == MouseButtons.Left)
	{
	if (basePath != null && MainBase.GetFolder(ref basePath, false) != null)
		{
		// SetFolder returns the folder's ID, which becomes the row's parent before the help line
		// is rebuilt.
		dataRow["ParentID"] = Database.VDatabase.SetFolder
			(basePath, true);
		SetHelpText();
		}
	}
}
}
