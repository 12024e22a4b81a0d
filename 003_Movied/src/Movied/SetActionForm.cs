/*
 * Form for one record of the Actions table: a name, an action type, a date with an optional time,
 * and four flag lists that assign or remove film and video flags. Picking a type copies its four
 * flag sets from the matching ActionTypes row and fills the name when it is blank. Clicking the
 * type label opens the SetActionType editor and reloads from the row it returns. Three sync rows
 * link the action to the current film, file and person.
 */
using System;
using System.Data;
using System.Windows.Forms;

internal class SetActionForm : SyncItemForm
{
// Data Members ======================================================

private CheckItem	aMovie;
private CheckItem	rMovie;
private CheckItem	aVideo;
private CheckItem	rVideo;

private ShowItem	showHuman;

private DateItem	actionDate;
private TimeItem	actionTime;
private ComboItem	actionType;

// Constructors ======================================================

public SetActionForm() : base("SetFDone")
{
}

// Protected Methods =================================================

protected override void CreateControls()
{
tableName = "Actions";
base.CreateControls();

itemName = AddTextItem("ItemName");

AddLineItem(actionType = new ComboItem("Type","ActionTypes"));
LayoutForm.NotLineLayout();

// From here on, half the step is used between rows, for the two three-column rows that each hold a
// date or time beside two flag lists.
itemsStep /= 2;
(aMovie = new CheckItem("FAssigns","FilmFlags")).VisibleCount = 5;
(rMovie = new CheckItem("FRemoves","FilmFlags")).VisibleCount = 5;
(aVideo = new CheckItem("VAssigns","VideoFlags")).VisibleCount = 5;
(rVideo = new CheckItem("VRemoves","VideoFlags")).VisibleCount = 5;
AddLineItem(new TriControls(actionDate = new DateItem("Date"),aMovie,rMovie,itemsStep));
AddLineItem(new TriControls(actionTime = new TimeItem("Time"),aVideo,rVideo,itemsStep));
LayoutForm.ForLineLayout();

AddLineItem(showMovie = new ShowItem("SyncFilm"));
AddLineItem(showVideo = new ShowItem("SyncFile"));
AddLineItem(showHuman = new ShowItem("SyncDone"));


actionType.LabelCommand += new StateCallback(ActionType_Clicked);
actionType.ComboBox.SelectedIndexChanged += new EventHandler(ActionType_Changed);

SetClientSize(416);
SetMinSize(11);
}

// Initializes Data Members
protected override void InitializeData()
{
base.InitializeData();

ItemName = null;
ActionType = 0;
actionTime.Time = Common.TimeOfDay;

MovieAssigns = 0;
MovieRemoves = 0;
VideoAssigns = 0;
VideoRemoves = 0;

// The person row is usable only when it already has text, so with no HumanName set it stays
// disabled.
showHuman.Enabled = !showHuman.IsEmpty;

actionDate.Checked = true;
actionTime.Checked = false;
}

// Tests if Controls OK and Proceed
protected override bool ProceedOK()
{
if (!CurrentMovie && !CurrentVideo)
	return false;

// Only the first missing field is stored in control, checked in this order: empty name, unchecked
// date, then type 0, which means none is chosen.
if (itemName.IsEmpty)
	control = itemName;
else
if (!actionDate.Checked)
	control = actionDate;
else
if (ActionType == 0)
	control = actionType;
else
if (!CurrentMovie && !CurrentVideo)
	return false;

return base.ProceedOK();
}

// Methods ===========================================================

private void ActionType_Clicked(object state)
{
int id = ActionType;

SetActionType action = (SetActionType) GetForm("SetActionType",Owner);
// With Control held or no type chosen, the editor gets a null row; otherwise it edits the row of
// the current type.
action.DataRow = !Common.IsControl && id > 0 ? LayoutForm.database.GetDataRow("ActionTypes",id) : null;

if (action.RequestValues())
	{
	// Other items showing ActionTypes are told of the change, and the returned id is selected. Its
	// flags are then loaded by calling the change handler directly.
	LineItem.ApplyChange("ActionTypes");

	ActionType = action.ItemID;
	ActionType_Changed(null,null);
	}
}

private void ActionType_Changed(object sender, EventArgs ea)
{
int id = ActionType;

// Type 0 means none, and the flag lists keep their current values.
if (id > 0)
	{
	DataRow dataRow = LayoutForm.database.GetDataRow("ActionTypes",id);

	MovieAssigns = DataTables.GetInt32(dataRow,"FAssigns");
	MovieRemoves = DataTables.GetInt32(dataRow,"FRemoves");
	VideoAssigns = DataTables.GetInt32(dataRow,"VAssigns");
	VideoRemoves = DataTables.GetInt32(dataRow,"VRemoves");

	if (itemName.IsEmpty)
		ItemName = actionType.Text;
	}
}

// Public Properties =================================================

public DateTime ActionDate
	{
	// Date item plus time of day: a time of 14:30 adds 14 hours 30 minutes to the date.
	get { return actionDate.Date + actionTime.Time; }
	set { actionDate.Date = value; actionTime.Time = value.TimeOfDay; }
	}

public int ActionType
	{
	get { return actionType.Value; }
	set { actionType.Value = value; }
	}

public bool CurrentHuman
	{
	get { return showHuman.Checked; }
	set { showHuman.Checked = value; }
	}

public string HumanName
	{
	set { showHuman.Text = value; }
	}

public int MovieAssigns
	{
	get { return aMovie.Value; }
	set { aMovie.Value = value; }
	}

public int MovieRemoves
	{
	get { return rMovie.Value; }
	set { rMovie.Value = value; }
	}

public int VideoAssigns
	{
	// Video flags read as 0 whenever no current video is linked, even if the lists show values.
	get { return CurrentVideo ? aVideo.Value : 0; }
	set { aVideo.Value = value; }
	}

public int VideoRemoves
	{
	get { return CurrentVideo ? rVideo.Value : 0; }
	set { rVideo.Value = value; }
	}

} // End of SetActionForm class
