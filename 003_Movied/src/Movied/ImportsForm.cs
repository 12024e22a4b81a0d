/*
 * Dialog that edits the import or export options held by an IEDatabase for the films and himen
 * groups: whether each group is included, one extra option whose meaning depends on SetExists, and
 * a bit set picked in an ItemsList. The Database setter touches the group boxes, so it must run
 * after CreateControls and before InitializeData or ProceedOK, which read and write that object.
 * InitializeData copies database values into the controls, and ProceedOK writes them back and
 * calls ApplyValues only if nothing was refused.
 */
using System.Windows.Forms;

internal class ImportsForm : OKCancelForm
{
// Data Members ======================================================

private int filmsBools = 0;
private int himenBools = 0;

private ControlBox filmsBox;
private ControlBox himenBox;

private ItemsList listFilms;
private ItemsList listHimen;

private CheckBox  optionFilms;
private CheckBox  optionHimen;

private IEDatabase importExport;

// Contructors =======================================================

public ImportsForm() : base("SetData",Common.GetArray("TrueItems"))
{
checkKey = Keys.I;
}

// Public Methods ====================================================

public override void ApplyLanguage()
{
Strings.SetToolTip(listFilms,"FilmsParts");
Strings.SetToolTip(listHimen,"HimenParts");
}

// Properties ========================================================

int  FilmsBools { get { return listFilms.Value; } set { listFilms.Value = value; } }
int  HimenBools { get { return listHimen.Value; } set { listHimen.Value = value; } }

bool ChangeFilms { get { return filmsBox.Checked; } set { filmsBox.Checked = value; } }
bool ChangeHimen { get { return himenBox.Checked; } set { himenBox.Checked = value; } }

bool OptionFilms { get { return optionFilms.Checked; } set { optionFilms.Checked = value; } }
bool OptionHimen { get { return optionHimen.Checked; } set { optionHimen.Checked = value; } }

public IEDatabase Database
	{
	set
		{
		importExport = value;
		// The group check boxes are used only when the database allows choosing groups.
		filmsBox.UseCheck = himenBox.UseCheck = value.SetGroups;
		}
	}

// Protected Methods =================================================

protected override void CreateControls()
{
filmsBox = new ControlBox();
himenBox = new ControlBox();

filmsBox.SetCheckBox("Films");
himenBox.SetCheckBox("Himen");

filmsBox.AddControl(optionFilms = new NamedBox(null),8);
himenBox.AddControl(optionHimen = new NamedBox(null),8);

listFilms = new ItemsList("Controls.SetData");
listHimen = new ItemsList("Controls.SetData");

listFilms.SetValues(VideoDatabase.FilmsNames,VideoDatabase.DefaultFilmsBools);
listHimen.SetValues(VideoDatabase.HimenNames,VideoDatabase.DefaultHimenBools);

SetFont(listFilms);
SetFont(listHimen);

listFilms.VisibleCount = 14;
listHimen.VisibleCount = 14;

filmsBox.AddControl(listFilms);
himenBox.AddControl(listHimen);

AddLineItem(new TwoControls(filmsBox,himenBox,itemsStep));
SetClientSize(535,filmsBox.Bottom,2); 
}

// Initializes Form Data
protected override void InitializeData()
{
base.InitializeData();

IEDatabase db = importExport;

IsChecked = db.TrueInLists;

// Without group choice both groups count as selected, so in ProceedOK set0 and set1 stay true.
if (db.SetGroups)
	{
	ChangeFilms = db.ChangeFilms;
	ChangeHimen = db.ChangeHimen;
	}
else
	{
	ChangeFilms = true;
	ChangeHimen = true;
	}

// SetExists decides which pair of database flags the option boxes edit, and their labels are
// switched to match.
if (db.SetExists)
	{
	OptionFilms = db.ExistsFilms;
	OptionHimen = db.ExistsHimen;
	Strings.ChangeName(optionFilms,"ExistFilms");
	Strings.ChangeName(optionHimen,"ExistHimen");
	}
else
	{
	OptionFilms = db.AutoInFilms;
	OptionHimen = db.AutoInHimen;
	Strings.ChangeName(optionFilms,"AutoFilms");
	Strings.ChangeName(optionHimen,"AutoHimen");
	}
	
// Filled only while still zero, so the defaults are captured once and later database values never
// replace them.
if (filmsBools == 0) filmsBools = FilmsBools;
if (himenBools == 0) himenBools = HimenBools;

FilmsBools = db.FilmsBools != 0 ? db.FilmsBools : filmsBools;
HimenBools = db.HimenBools != 0 ? db.HimenBools : himenBools;
}

protected override bool ProceedOK()
{
IEDatabase db = importExport;
bool apply = true;

db.TrueInLists = IsChecked;

bool set0 = ChangeFilms;
bool set1 = ChangeHimen;
bool exist0 = OptionFilms;
bool exist1 = OptionHimen;

// apply turns false only when groups are selectable and both are unchecked. The group choice, the
// option flags and ApplyValues are then all skipped, though the bit sets below are still stored.
if (db.SetGroups && (apply = set0 || set1) == true)
	{
	db.ChangeFilms = set0;
	db.ChangeHimen = set1;
	}

if (apply)
	if (db.SetExists)
		{
		// A chosen group whose box is unchecked needs confirmation. For example, films chosen with
		// ExistFilms cleared puts the films part into the question, and a No answer stores no
		// exists flags and skips ApplyValues.
		bool over0 = set0 && !exist0;
		bool over1 = set1 && !exist1;

		if (over0 || over1)
			{
			string values = Common.AddNext
				   (over0 ? FileStrings.GetItemPart("CardTool","Films") : null,
				    over1 ? FileStrings.GetItemPart("CardTool","Himen") : null);

			apply = Common.AskFor((db.ForImport ? "Import" : "Export") + "Data",values);
			}

		if (apply)
			{
			db.ExistsFilms = exist0;
			db.ExistsHimen = exist1;
			}
		}  
	else
		{
		db.AutoInFilms = exist0;
		db.AutoInHimen = exist1;
		}

db.FilmsBools = FilmsBools;
db.HimenBools = HimenBools;

// A zero bit set is refused: the saved default goes back into both the database and the list, and
// ProceedOK returns false.
if (db.FilmsBools == 0) { FilmsBools = db.FilmsBools = filmsBools; apply = false; }
if (db.HimenBools == 0) { HimenBools = db.HimenBools = himenBools; apply = false; }

if (apply) db.ApplyValues();

return apply;
}

} // End of ImportsForm class
