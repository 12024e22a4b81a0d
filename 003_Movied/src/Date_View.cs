/*
 * Date-based film filters. FDateFilter hosts its controls in a fill-docked UserControl and creates
 * the date controls without an extra check. FSeenFilter adds a place combo and seen checks.
 * FActsFilter adds an action-type list and sync checks, shared by FDoneFilter and FimenFilter.
 */
using System.Windows.Forms;

class FDateFilter : CFilmFilter
{
	public FDateFilter(string name) : base(name) { }

	/// <summary>
	/// The new UserControl becomes the parent for every control added later, so it must exist
	/// before the date controls are set up.
	/// </summary>
	protected override void SetParent() {
		UserControl acts;
		parent = acts = new UserControl();
		acts.Parent = this;
		acts.Name = "FActs";
		acts.Dock = DockStyle.Fill;
		SetupDateControls(null);
	}
}
class FSeenFilter : FDateFilter
{
	/// <summary>
	/// filterPlace is added before the base controls, so it appears first.
	/// </summary>
	private ComboItem filterPlace = ShowList.CreateComboItem("Place", "SeenPlaces", "RSeat");
	public FSeenFilter() : base("FSeen") { }

	public int Place { set { filterPlace.Value = value; } }

	public bool ShowOFSeen {
		set { SetCheckVisible("FSOnly", value); }
	}

	public bool ShowOLSeen {
		set { SetCheckVisible("LSOnly", value); }
	}

	protected override void SetupControls() {
		AddNextControl(filterPlace);
		base.SetupControls();
		CreateCheckBox("FSOnly");
		CreateCheckBox("LSOnly");
		CreateTriState("Places");
		CreateTriState("Exists");
		CreateTriState("HasAny");
	}

	public override void FilterItems() {
		// When SetFilter for Places returns true, the place combo is reset to 0 before its value
		// is added to the filter.
		if (SetFilter("Places"))
			Place = 0;
		AddFilterCheck("FSOnly", "FSOnly");
		AddFilterCheck("LSOnly", "LSOnly");
		AddFilterCheck("Places", "APlace", "NPlace");
		AddFilterValue(filterPlace, "Place");
		base.FilterItems();
	}
}
abstract class FActsFilter : FDateFilter
{
	protected CheckItem filterActions = new CheckItem("Actions", "ActionTypes");
	public FActsFilter(string name) : base(name) { }

	public bool ShowForHuman {
		set { SetCheckVisible("SyncDone", value); }
	}

	protected override void SetupControls() {
		ShowList.SetFont(filterActions);
		filterActions.VisibleCount = 6;
		AddNextControl(filterActions);
		// FimenFilter passes "Fimen" as its name, so only the other subclasses get the SyncDone
		// check; AddFilterCheck for it still runs in FilterItems.
		if (Name != "Fimen")
			CreateCheckBox("SyncDone");
		base.SetupControls();
		CreateCheckBox("SyncFile");
		CreateTriState("HasAny");
	}

	public override void FilterItems() {
		AddFilterCheck("SyncFile", "Video");
		AddFilterCheck("SyncDone", "Human");
		AddFilterValue(filterActions, "Types");
		base.FilterItems();
	}
}
class FDoneFilter : FActsFilter
{
	public FDoneFilter() : base("FDone") { }

	protected override void SetupControls() {
		base.SetupControls();
		// WithFlag is created after the shared controls, so it follows them.
		CreateTriState("WithFlag");
	}
}
class FimenFilter : FActsFilter
{
	public FimenFilter() : base("Fimen") { }
}
