/*
 * Person filter whose optional controls depend on AppSettings flags: the dates, list, role and
 * country only appear when their flag is set, while year and the tri-states are always added.
 * FilterItems adds year, dates, gone/movie checks, country and role to the filter before the base
 * filtering runs.
 */
using System.Windows.Forms;
using System.Collections.Generic;

class HimenFilter : CFilmFilter
{
	private ShownItem filterYear = new ShownItem("FYear");
	private ComboItem filterInRole = ShowList.CreateComboItem("InRole", "Roles", "RRole");
	private ComboItem filterCountry = ShowList.CreateComboItem("Country", "Countries", "RPays");
	public HimenFilter() : base( "Himen") { }

	protected override void SetupControls() {
		if (AppSettings.TillDateNames)
			SetupDateControls(AppSettings.ShowGoneItems ? "DDate" : null);
		// The list combo is always created and assigned, but it is only placed on the form when
		// OnlyInListPerson is set.
		filterLists = ShowList.CreateComboItem("List", "PersonLists", "RList");
		if (AppSettings.OnlyInListPerson)
			AddNextControl(filterLists);
		if (AppSettings.PersonsRolesList)
			AddNextControl(filterInRole);
		if (AppSettings.PersonsCountries)
			AddNextControl(filterCountry);
		AddNextControl(filterYear);
		base.SetupControls();
		CreateTriState("HasAward");
		CreateTriState("UniqueID");
		CreateTriState("Movies");
		CreateTriState("HasAny");
		CreateTriState("IsGone");
		SetImportExportCheck();
	}

	public bool DDates {
		get { return LineItem.GetChecked(filterFDate); }
		set { LineItem.SetChecked(filterFDate, value); }
	}

	public int InRole {
		get { return filterInRole.Value; }
	}

	public bool ShowGoneItem {
		set { SetCheckVisible("IsGone", value); }
	}

	// CFilmFilter
	public override void FilterItems() {
		AddFilterValue(filterYear, "Year");
		if (DDates)
			AddFilterCheck("DDate");
		ComboItem InRoles = filterInRole;
		// When SetFilter for Movies returns true, the role is reset to 0 and SyncItem is unchecked
		// before the role value is read.
		if (SetFilter("Movies")) {
			InRoles.Value = 0;
			SetChecked("SyncItem", false);
		}
		AddFilterCheck("IsGone", "IsGone", "UnGone");
		AddFilterCheck("Movies", "AMovie", "NMovie");
		AddFilterValue(filterCountry, "Country");
		AddFilterValue(InRoles, "InRole");
		base.FilterItems();
	}
}
