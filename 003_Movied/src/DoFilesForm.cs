/*
 * Lets the user either proceed the files of a chosen folder or collect its media files for the
 * database, through one static MediaCollector shared by every instance of the form. SetData loads
 * the saved settings into the controls, and GetData writes them back. ProceedFolder reads those
 * settings, configures the collector, sets the running flags and hands the folder to the
 * collector. UpdateView then derives which buttons and options are visible or enabled from those
 * flags and the check states. After a collection, the Collected button adds the files, and the
 * Proceeded button opens the folder or undoes the moves.
 */
using System;
using System.IO;
using System.Windows.Forms;


internal class DoFilesForm: ProceedForm
{
/// <summary>
/// Static, so the collected items and the undo data stay alive between form instances; the same
/// object is also passed to the base constructor.
/// </summary>
static MediaCollector mediaCollector = new MediaCollector();
/// <summary>
/// Parallel to checkANames and handed to the base in CreateControls; UpdateView depends on the
/// order, enabling the entries from index 4 onward only when "FileName" is checked.
/// </summary>
static readonly string[] checkPNames = {
	"DelFiles", "ToParent", "DelEmpty", "FileName", "ForDigits", "DFollowed",
	"PtToSpace", "FirstCase", "ToUppCase", "UpperAlone", "UpperQuote", "ToLowCase"};
static readonly string[] checkANames = {
	"RemoveFiles", "ParentFolder", "RemoveEmpty", "ProceedNames", "LeadingDigits", "WithFollowed",
	"PointToSpace", "SentenceCase", "ToUpperCase", "AloneToUpper", "QuoteToUpper", "ToLowerCase"};

/// <summary>
/// UpdateView ties every entry from index 1 onward to "FileName", so "TypesToDel" at index 0
/// follows only "DelFiles".
/// </summary>
static readonly string[] inputPNames = {
	"TypesToDel", "FollowedBy", "DelStrings", "FromString", "GetStrings", "SetStrings", "LowerPrefx", "UpperChars", "ExceptNext", "LetInLower"};
static readonly string[] inputANames = {
	"RemoveTypes", "IfFollowedBy", "RemoveStrings", "RemoveAllFrom", "ChangeStrings", "ReplaceChars", "LowCasePrefix", "SingleToUpper", "ExceptIfThese", "AsConjunction"};

Button covers;
InputItem typeExtens;
NamedBox ignoreExts, subfolders, inOneMovie, canAddSame;

internal int movieID = 0;
internal string movieName = null;

/// <summary>
/// Cached image counts, where 0 means not yet read; count_1 comes from ImagesCount(true) and
/// count_2 from ImagesCount(false).
/// </summary>
static int count_1 = 0, count_2 = 0;

// Construction --------------------------------------------------------------
public DoFilesForm(): base("Collect", new string[] { "Proceed", "Execute", "Exit" },
	Common.GetArray("AddSame", "InMovie"), mediaCollector) { SetClientSize(720, collectBox); }

// Properties --------------------------------------------------------------
bool CanCollect {
	get { return !isProceeding &&  CollectThem && IsTruePath; }
	}

bool CanProceed {
	// A three-character path, such as a drive root like C:\, can be proceeded only when SubFolders
	// is on.
	get { return !isProceeding && ProceedThem && IsTruePath && (SubFolders || FolderPath.Length != 3); }
	}

// Methods --------------------------------------------------------------
protected override void BeforeInfoLabel() {
InputItem item;
folder = item = new InputItem("Folder");
item.asFolder = true;
item.AddCheckBox("InFolders");
item.CheckedChanged += new StateCallback(Check_Changed);
}

protected override void BeforeInProceed()
{
// Places the covers button beside the info label.
covers = LineItem.SetNearItem("ForCovers", info, new EventHandler(Covers_Click));
}

protected override void AfterProceedBox()
{
  int sep = baseSize / 2;
  ControlBox box = collectBox;

  typeExtens = new InputItem ("TypeExtens");
  ignoreExts = new NamedBox ("IgnoreExts");
  subfolders = new NamedBox ("Subfolders");

  box.SetCheckBox("Collect");
  AddLineItem(box);

  box.AddControl(new TwoControls(
	new TwoControls(ignoreExts, subfolders, sep, sep), typeExtens, baseSize, -sep));

  // The buttons are built by the base, so these lookups only fetch existing controls.
  LineControl groupBox = buttons;
  proceedItems = groupBox.GetButton (proceedName);
  executeItems = groupBox.GetButton ("Execute");
  canAddSame = groupBox.GetCheck ("AddSame");
  inOneMovie = groupBox.GetCheck ("InMovie");
}

protected override void CreateControls()
{
proceedName = "Proceed"; collectName = "Collect";
// The arrays are assigned before base.CreateControls runs, so they are already in place while it
// executes.
base.checkPNames = checkPNames;
base.checkANames = checkANames;
base.inputPNames = inputPNames;
base.inputANames = inputANames;
base.CreateControls();
}

void Covers_Click(object sender, EventArgs ea)
{
// Shift picks the database cover folder and recounts kind 2; a plain click picks CoverFolderIn and
// kind 1. GetFolder takes the config field by ref, and a null result changes nothing.
bool shift = Common.IsShift;
Config config = Config.Current;
string path = shift ?
	MainBase.GetFolder(ref config.CoverFolderDB, "CoverFolder") :
	MainBase.GetFolder(ref config.CoverFolderIn, "CoverFolder");

if (path is string)
	{
	AppSettings.AutoAddCover = true;
	SetCounts(shift ? 2 : 1);
	}

// Kind 2 makes GetInitialInfo always rebuild the covers text.
ShowInitialInfo(2);
}

/// <summary>
/// Kind 1 or 2 forces a re-read of that count, and any other kind fills only the counts that are
/// still 0. For example, SetCounts(2) with count_1 == 0 reads both counts.
/// </summary>
static void SetCounts(int kind)
{
if (kind == 1 || count_1 == 0)
	count_1 = Database.ImagesCount(true);

if (kind == 2 || count_2 == 0)
	count_2 = Database.ImagesCount(false);
}

protected override void SetData()
{
base.SetData();
InputItem box = folder;
box.Checked = AppSettings.MakeInSubfolders;
box.Default = FolderPath = Config.Current.CollectFolder;
ignoreExts.Checked = AppSettings.DropFileExtension;
subfolders.Checked = AppSettings.LookInSubfolders;
typeExtens.Text = AppSettings.CollectTypes;

// AddSame and InMovie never carry over from an earlier showing.
Common.ClearCheck(canAddSame);
Common.ClearCheck(inOneMovie);

// A null name matches no specific control, so every dependent state is refreshed.
UpdateView(null);
ApplyLanguage();
}

protected override void GetData()
{
base.GetData();
bool collectAll = CollectThem;

var path = FolderPath;
// Only an existing directory is stored; otherwise folderPath keeps its previous value.
if (Directory.Exists(path))
	Config.Current.CollectFolder = folderPath = path;
AppSettings.MakeInSubfolders = SubFolders;
// The collect settings are saved only when the Collect section changed or is checked.
if (collectChanged || collectAll)
	{
	AppSettings.LookInSubfolders = subfolders.Checked;
	AppSettings.DropFileExtension = ignoreExts.Checked;
	AppConfig.SetData("CollectTypes", typeExtens.Text);
	}

AppConfig.TestForValues();
}

public override void UpdateView(string name)
{
if (!canUpdate || !Visible)
	return;

base.UpdateView(name);

bool proceed = CanProceed;
bool collect = CanCollect;
bool collected = isCollected;

Button cmd = proceedItems;

// The assignment sets Visible, and the label is renamed only when the button shows; Proceed takes
// priority over Collect.
if (cmd.Visible = proceed || collect)
	Strings.ChangeName(cmd, proceed ? "Proceed" : "Collect", toolTip);

cmd = executeItems;
// Execute appears after a collection, or after a proceed when the folder box still names the
// folder that was proceeded.
if (cmd.Visible = collected || isProceeded && IsTruePath && Paths.TheSameFolder(folderPath, FolderPath))
	Strings.ChangeName(cmd, collected ? "Collected" : "Proceeded", toolTip);

folder.ReadOnly = isProceeding;

if (name == "Folder")
	return;

if (ProceedThem)
	{
	// Toggling FileName or the proceed section enables or disables all the name options together.
	if (Common.IsThisName(name, "FileName") || Common.IsThisName(name, proceedName))
		{
		bool enabled = Common.GetControlCheck(this, "FileName");
		for (int ind = 1; ind < inputPNames.Length; ind ++)
			Common.SetParentEnabled(this, inputPNames[ind], enabled);
		for (int ind = 4; ind < checkPNames.Length; ind ++)
			Common.SetControlEnabled(this, checkPNames[ind], enabled);
		}

	bool alone = Common.GetControlCheck(this, "UpperAlone");
	bool toUpper = Common.GetControlCheck(this, "ToUppCase") && Common.GetControlCheck(this, "FileName");
	bool quote = Common.GetControlCheck(this, "UpperQuote") && Common.GetControlCheck(this, "FileName");
	bool digits = Common.GetControlCheck(this, "ForDigits") && Common.GetControlCheck(this, "DFollowed") && Common.GetControlCheck(this, "FileName");

	Common.SetControlEnabled(this, "UpperAlone", toUpper);
	Common.SetControlEnabled(this, "UpperQuote", toUpper);
	Common.SetParentEnabled(this, "FollowedBy", digits);
	Common.SetParentEnabled(this, "LetInLower", toUpper);
	Common.SetParentEnabled(this, "LowerPrefx", toUpper && alone);
	// UpperChars is disabled when UpperQuote and UpperAlone are both on.
	Common.SetParentEnabled(this, "UpperChars", toUpper && ! (quote && alone));
	Common.SetParentEnabled(this, "ExceptNext", toUpper && alone);
	Common.SetParentEnabled(this, "TypesToDel", Common.GetControlCheck(this, "DelFiles"));
	}

// Turning InFolders off disables Subfolders and clears its check.
if (Common.IsThisName(name, "InFolders"))
	if (! (subfolders.Enabled = SubFolders))
		Common.ClearCheck(subfolders);

// AddSame and InMovie exclude each other, since each hides while the other is checked; InMovie
// also needs movieName.
canAddSame.Visible = collected && ! inOneMovie.Checked;
inOneMovie.Visible = collected && ! canAddSame.Checked && movieName is string;

if (name == "Collected")
	SetCounts(0);
}

protected override string GetInitialInfo(int kind)
{
string text = base.GetInitialInfo(kind);
// The base text is replaced when it is null, when kind is 2, or when a non-zero kind would repeat
// the current info.
if (text == null || kind == 2 || kind != 0 && text == info.Text)
	{
	int count1 = count_1, count2 = count_2;
	text = Common.Spaced(Strings.GetMessage("ForCollect"),
						 Strings.GetMessage("FilmCovers", Paths.GetAsSpecialName(Config.Current.CoverFolderIn)));

	if (count1 != 0 || count2 != 0)
		text = Common.Spaced(text,
							 Strings.GetMessage("AutoCovers", count1, count2, AppSettings.AutoAddCover));
	}

return text;
}

protected override void ProceedItems()
{
ProceedFolder(true);
}

protected override void CollectItems()
{
ProceedFolder(false);
}

void ProceedFolder(bool toProceed)
{
// && binds tighter than ||, so a collection also requires MainForm.TestIsOpen().
if (toProceed && CanProceed || !toProceed && CanCollect && MainForm.TestIsOpen())
	{
	GetData();
	// A true result from WarnForFolder abandons the run before any state changes.
	if (MediaCollector.WarnForFolder(folderPath, toProceed, true))
		return;

	var collector = mediaCollector;

	// The full path is stored so that the later TheSameFolder comparison in UpdateView uses it.
	folderPath = Paths.GetFullFolder(folderPath);

	collector.ProceedFilePaths = toProceed;
	collector.CollectFileInfos = !toProceed;
	collector.MakeInSubfolders = AppSettings.MakeInSubfolders;
	collector.LookInSubfolders = AppSettings.LookInSubfolders;

	// The flags are set before UpdateView, so the buttons hide and the folder box becomes
	// read-only while the run is active.
	isProceeding = true;
	this.toProceed = toProceed;
	isProceeded = false;
	isCollected = false;
	UpdateView(null);
	if (toProceed)
		FileSystem.Watching = false;
	collector.ProceedFolder(folderPath, this);

	Application.Idle += new EventHandler(Application_Idle);
	}
}

protected override void Button_Clicked(string name)
{
if (name == "Proceeded")
	UseProceeded(Common.IsShift);
else
	if (name == "Collected")
		UseCollected(false);
	else
		base.Button_Clicked(name);
}

protected override void WithShiftKey(string name)
{
// Ctrl+Shift on Proceed undoes the moves, and on Collect it shows the previous collection again.
if (Common.IsControl)
	{
	if (name == "Proceed")
		UseProceeded(true);
	if (name == "Collect")
		UseCollected(true);
	}
else
	base.WithShiftKey(name);
}

protected override bool WithAltKey(Keys keyCode)
{
if (keyCode == Keys.Back)
	{
	UseProceeded(true);
	return true;
	}

return false;
}

void UseProceeded(bool undo)
{
if (undo)
	mediaCollector.UndoMoved();
else
	Program.OpenFolder(folderPath);
}

void UseCollected(bool prev)
{
MediaCollector collectors = mediaCollector;
if (prev)
	{
	// The previous collection is restored only when the collector still holds items;
	// UpdateView("Collected") also refills the image counts.
	if (!isCollected)
		if (isCollected = ! (collectors.ItemsCount == 0))
			{
			UpdateView("Collected");
			ShowInfo(collectors.InfoText);
			}
	}
else
	{
	// The import offer and the covers question come at most once per form; declining the covers
	// question selects the covers button and abandons the add.
	if (! asked)
		{
		asked = true;
		if (!Database.HasImport && Common.WithDont("ImportFrom", "DontAskImport", null))
			MainBase.TheForm.SetImportExport(0);
		if (!AppSettings.DontAskFolders)
			{
			SetCounts(0);
			if (! Common.AskFor(null, "WithCovers", count_1, count_2, Common.GetArray(
					"DontShow", "AutoCovers"), Common.GetArray("DontAskFolders", "AutoAddCover")))
				{
				BaseForm.SelectControl(covers);
				return;
				}
			}
		}

	Common.SetWaitCursor();
	NamedBox sameBox = canAddSame;
	NamedBox oneBox = inOneMovie;
	Database.VDatabase.AddSameTitle = sameBox.Visible && sameBox.Checked;
	// The files go to movieID only when a movie name exists and InMovie is visible and checked;
	// otherwise 0 is passed.
	collectors.AddCollectedFiles(movieName != null && oneBox.Visible && oneBox.Checked ? movieID : 0, false);
	// Clearing the flag hides Execute again after the add.
	isCollected = false;
	UpdateView(null);
	}
}

protected override void LayoutControls()
{
LeftZoneWidth = baseControl.Width / 2 - baseSize;

base.LayoutControls();
}

public override void ApplyLanguage()
{
base.ApplyLanguage();
ForLanguage (covers, info);
Strings.SetToolTipText(inOneMovie, Strings.GetToolTip("InMovie", movieName, null));
}
}
