/*
 * Renames film titles through a form with case options in the proceed box and title kinds in the
 * collect box, all read from and stored to settings. The Rename button is shown only when
 * CanProceed holds, and the run is synchronous, with the corrected count shown in the info label.
 * DoVideoForm reuses this for video files in a chosen folder, allowing one title kind at a time
 * and storing the folder and extra options.
 */
using System;
using System.Windows.Forms;
using System.IO;

internal class DoNamesForm : ProceedForm {

 // Controls
 protected CheckGroup collectChecks;

 // Attributes
 protected virtual bool CanProceed { get {
  // A run needs no run in progress, either word-wise changes or the sentence option, and at least
  // one title kind.
  return !isProceeding && (ProceedThem || Common.GetControlCheck(this, "Sentence")) &&
   (Common.GetControlCheck(this, "Local") || Common.GetControlCheck(this, "Original") ||
   Common.GetControlCheck(this, "Alternative"));
 }}

 protected readonly string[] checkCNames = new string[] { "Sentence", "Local", "Original", "Alternative" };
 protected readonly string[] checkBNames = new string[] { "AsSentence", "InLocalTitles", "OriginalTitle", "InAlternative" };

 // Construction
 public DoNamesForm () : this(null) { }

 protected DoNamesForm (string[] checkNames) : base(null, Common.GetArray("Rename", "Exit"), checkNames, null) {
  baseControl.Name = "Collect"; Name = "Proceed"; Icon = Resources.GetIcon("Proceed");
  SetClientSize(720, collectBox); SetMinSize(101); SetMaxSize(303);
 } // DoNamesForm

 /// <summary>
 /// These static arrays hide the base fields; CreateControls copies them into the base before
 /// building, and the base builds its controls from the copies.
 /// </summary>
 protected new readonly static string[] checkPNames = new string[]
  { "ToUppCase", "UpperAlone", "UpperQuote", "ToLowCase" };
 protected new readonly static string[] checkANames = new string[]
  { "ToUpperCase", "AloneToUpper", "QuoteToUpper", "ToLowerCase" };
 protected new readonly static string[] inputPNames = new string[]
  { "LowerPrefx", "UpperChars", "ExceptNext", "LetInLower" };
 protected new readonly static string[] inputANames = new string[]
  { "LowCasePrefix", "SingleToUpper", "ExceptIfThese", "AsConjunction" };

 protected override void AfterProceedBox () { // Called by ProceedForm.CreateControls
  int gap = baseSize/2;
  ControlBox collect = collectBox;
  collect.AddControl(collectChecks = new CheckGroup(checkCNames, 4, gap, gap));
  AddLineItem(collect);
  // The proceed checkbox was created as "EachWord"; switching proceedName to "Rename" now routes
  // the Rename button to ProceedItems.
  proceedItems = buttons.GetButton(proceedName = "Rename");
  collectChecks.CheckChanged += new NamedCallback(UpdateView);
 } // AfterProceedBox


 protected override void CreateControls () {
  proceedName = "EachWord";
  base.checkPNames = DoNamesForm.checkPNames; base.checkANames = DoNamesForm.checkANames;
  base.inputPNames = DoNamesForm.inputPNames; base.inputANames = DoNamesForm.inputANames;
  base.CreateControls();
 } // CreateControls

 protected override void SetData () { // Called by OnVisibleChanged
  base.SetData();
  SetControlCheck(checkCNames, checkBNames);
  ProceedThem = AppSettings.InEachWord;
 } // SetData

 protected override void GetData () {
  base.GetData();
  AppSettings.InEachWord = ProceedThem;
  if (collectChanged || CollectThem) GetControlCheck(checkCNames, checkBNames);
 } // GetData

 public override void UpdateView (string name) {
  // Calls are ignored while SetData runs or the form is hidden.
  if (!canUpdate || !Visible) return;
  base.UpdateView(name);
  if (ProceedThem && name != "Folder") {
   // UpperAlone and UpperQuote depend on ToUppCase, the prefix and exception inputs also need
   // UpperAlone, and UpperChars is off when both UpperAlone and UpperQuote are checked.
   bool enabled = Common.GetControlCheck(this, "ToUppCase");
   bool andLowerQ = Common.GetControlCheck(this, "UpperQuote");
   bool andLowerA = Common.GetControlCheck(this, "UpperAlone");
   Common.SetControlEnabled(this, "UpperAlone", enabled);
   Common.SetControlEnabled(this, "UpperQuote", enabled);
   Common.SetParentEnabled(this, "LowerPrefx", enabled && andLowerA);
   Common.SetParentEnabled(this, "LetInLower", enabled);
   Common.SetParentEnabled(this, "ExceptNext", enabled && andLowerA);
   Common.SetParentEnabled(this, "UpperChars", enabled && (!andLowerQ || !andLowerA));
  } // if (ProceedThem && name != "Folder")
  proceedItems.Visible = CanProceed;
 } // UpdateView

 protected override void ProceedItems () {
  if (CanProceed) {
   GetData();
   ShowInfo(Strings.GetForInfo("Doing"));
   // The flag is set before the synchronous run, so UpdateView hides the button during it; the
   // message shows the count returned by ProceedThis.
   isProceeding = true;
   UpdateView(null);
   Common.SetWaitCursor();
   ShowInfo(Strings.GetMessage("Corrected", ProceedThis()));
   isProceeding = false;
   UpdateView(null);
  }
 } // ProceedItems

 protected virtual int ProceedThis () { return Database.VDatabase.ChangeFilmTitle(); }
} // DoNamesForm

internal class DoVideoForm : DoNamesForm {

 public bool ForCDRoms {
  get { return IsChecked; }
  set {IsChecked = value; }
 }
 public bool InPlaying {
  get { return GetChecked("InPlaying"); }
  set { SetChecked("InPlaying", value); }
 }

 public bool AddFilmYear { get { return Common.GetControlCheck(collectBox, "FilmsYear"); }
  set { Common.SetControlCheck(collectBox, "FilmsYear", value); }}

 // Construction
 public DoVideoForm () : base(Common.GetArray("ForCDRoms", "InPlaying")) { Name = "InVideo"; }

 bool inSetItems;

 protected override void BeforeInfoLabel () { // Called by ProceedForm.CreateControls
  // This array belongs to the instance, so nulling entry 1 affects only this form; SetData then
  // stops at it, and GetData skips it.
  checkBNames[1] = null; // no LocalTitle
  (folder = new InputItem("Folder")).asFolder = true;
 } // BeforeInfoLabel

 protected override void AfterProceedBox () {
  base.AfterProceedBox();
  ControlBox collect = collectBox;
  collect.SetCheckBox("FilmsYear", true);
  collect.SetCheckBox(collectName = "FromTitle");
 } // AfterProceedBox

 protected override bool ProcessKey (Keys keyCode) {
  if (isAlt && CollectThem) {
   switch (keyCode) {
    case Keys.Y: case Keys.NumPad3: case Keys.D3:
     AddFilmYear = !AddFilmYear; return true;
   }
  }
  return base.ProcessKey(keyCode);
 } // ProcessKey

 public override void UpdateView (string name) {
  base.UpdateView(name);
  buttons.GetCheck("InPlaying").Visible = CanProceed;
  // The run flag makes the folder read-only for the duration of a run.
  folder.ReadOnly = isProceeding;
  if (name != "Folder") {
   // The base call returns early while SetData runs, but this part still runs, so the stored title
   // kind gets checked. Only one of Local, Original and Alternative stays checked, because index
   // 0, Sentence, is ignored. For example, "Original" gives index 2 and checks only that box.
   // inSetItems stops the check changes from re-entering this code, and the name must match a
   // FilmTitle member.
   int i = Array.IndexOf(checkCNames, name);
   if (i > 0 && !inSetItems) { inSetItems = true;
    for (int j = 1; j < 4; j++) Common.SetControlCheck(collectChecks, checkCNames[j], j == i);
    AppSettings.TitleForVideo = (FilmTitle) Enum.Parse(typeof(FilmTitle), name);
    inSetItems = false;
   }
  }
 } // UpdateView

 protected override int ProceedThis () {
  // The folder saved by GetData is expanded to a full path, stored back, and passed with the
  // collect choice.
  return Database.VDatabase.ChangeVideoNames(folderPath = Paths.GetFullFolder(folderPath), CollectThem);
 } // ProceedThis

 protected override void SetData () {
  base.SetData();
  folder.Default = FolderPath = Config.Current.InVideoFolder;
  AddFilmYear = AppSettings.AddFilmYear; ForCDRoms = AppSettings.CorrectInCDRom;
  InPlaying = AppSettings.VideoInPlaying;
  UpdateView(AppSettings.TitleForVideo.ToString());
 } // SetData

 protected override void GetData () {
  base.GetData();
  string folderPath = FolderPath;
  // Only an existing folder is stored; otherwise the previous folderPath is kept for the run.
  if (Directory.Exists(folderPath)) Config.Current.InVideoFolder = this.folderPath = folderPath;
  AppSettings.AddFilmYear = AddFilmYear;
  AppSettings.CorrectInCDRom = ForCDRoms; AppSettings.VideoInPlaying = InPlaying;
 } // GetData

 // Properties
 protected override bool CanProceed { get {
  // An empty folder is accepted, and any other folder must exist.
  return !isProceeding && (ProceedThem || CollectThem) && (folder.IsEmpty || IsTruePath);
 }}
} // DoVideoForm
