/*
 * Holds abstract dialog bases and one concrete list dialog. ProceedForm builds a line layout with
 * an optional folder input, an info label and a proceed box of check options and paired inputs.
 * Each time it becomes visible it loads those controls from stored settings, and it writes them
 * back on close or before a run. It tracks run state through flags and an InThread that an
 * Application.Idle handler polls until the thread reports ready. SelectsForm shows database items
 * in a checkable list whose checked state is read and written as name strings with bracketed info,
 * and StudiosForm fills it from the "Studios" table.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

internal abstract class ProceedForm : LayoutForm {

 // Data members
 protected InThread proceeder;
 protected string proceedName, collectName;
 protected string[] checkPNames, checkANames;
 protected string[] inputPNames, inputANames;

 // Consistent state
 protected bool toProceed;
 protected bool isProceeding, isProceeded, isCollected;
 protected bool proceedChanged, collectChanged;

 // Other state
 protected bool asked;
 protected string folderPath;

 // Controls
 protected Label info;
 protected Button browse;
 protected InputItem folder;
 protected Button proceedItems, executeItems;
 protected ControlBox proceedBox, collectBox;
 protected CheckGroup proceedChecks;
 protected TestVideoName testNames;

 protected bool canUpdate; // due to SetControlCheck in SetData

 // Properties
 public bool ProceedThem {
  get { return proceedBox.Checked; }
  set { proceedBox.Checked = value; }
 }
 public bool CollectThem {
  get { return collectBox.Checked; }
  set { collectBox.Checked = value; }
 }
 protected string FolderPath {
  get { return folder.ItemPath; }
  // A null value leaves the current path unchanged; any other value is stored in its long form.
  set { if (value != null) folder.ItemPath = Paths.GetLongPathName(value); }
 }
 protected bool SubFolders { get { return folder.Checked; } }
 protected bool IsTruePath { get { return FileSystem.FolderExists(FolderPath); } }

 // Construction
 protected ProceedForm (string formName, string[] buttonNames, string[] checkNames, InThread proceeder)
  : base(formName, formName, buttonNames, checkNames) {
  this.FormBorderStyle = FormBorderStyle.Sizable ;
  this.proceeder = proceeder;
  ClearState();
 } // ProceedForm

 protected override void CreateControls () {
  LayoutForm.ForLineLayout();
  LineItem.LabelWidth = 90;
  BeforeInfoLabel();
  InputItem item;
  // The folder input exists only if a subclass created it in BeforeInfoLabel, which runs just
  // above; without it there is no folder line and no browse button.
  if ((item = folder) != null) {
   AddLineItem(item);
   item.Control.TextChanged += new EventHandler(Folder_Changed);
   browse = LineItem.SetNearItem("ForFolder", item, new EventHandler(Browse_Click));
  }
  Label dash;
  // This label is the target of ShowInfo, and clicking it shows the initial info again with a kind
  // chosen by the modifier keys.
  info = dash = new Legend(null, true);
  dash.TextAlign = ContentAlignment.MiddleCenter;
  dash.BorderStyle = BorderStyle.FixedSingle;
  dash.BackColor = SystemColors.Window;
  AddLineItem(dash);
  BeforeInProceed();
  ControlBox proceed, collect;
  proceedBox = proceed = new ControlBox();
  collectBox = collect = new ControlBox();
  proceed.SetCheckBox(proceedName);
  collect.Width = proceed.Width = 400;
  int i = 0, gap = baseSize/2;
  proceed.AddControl(proceedChecks = new CheckGroup(checkPNames, 4, gap, gap));
  LineItem.LabelWidth = Program.LargeFonts? 110: 100;
  // Each pass consumes two names, so inputPNames needs an even length; four names give two rows,
  // pairing 0 with 1 and 2 with 3.
  while (i < inputPNames.Length)
   proceed.AddControl(new TwoControls(
    new InputItem(inputPNames[i++], true), new InputItem(inputPNames[i++], true), baseSize, -gap));
  AddLineItem(proceed);
  AfterProceedBox();
  // This runs after every control is added, so the recursive walk reaches all focusable controls
  // and hooks their focus into the info label.
  SetupControls(this);
  NamedCallback checkChanged = new NamedCallback(UpdateView);
  dash.Click += new EventHandler(Info_Click);
  proceedChecks.CheckChanged += checkChanged;
  proceed.CheckedChanged += checkChanged;
  collect.CheckedChanged += checkChanged;
 } // CreateControls

 protected void ClearState () {
  ProceedThem = CollectThem = false;
  // These flags are cleared after the checkbox setters, so any change marks raised through
  // UpdateView while resetting the boxes are discarded.
  proceedChanged = collectChanged = false;
  isProceeding = isProceeded = isCollected = false;
 } // ClearState

 protected virtual void SetData () {
  SetControlCheck(checkPNames, checkANames);
  // The inputs are filled in parallel from inputANames, so that array must be at least as long as
  // inputPNames; the text goes to the parent of each named control.
  for (int i = 0; i < inputPNames.Length; i++)
   Common.FindControl(this, inputPNames[i]).Parent.Text = (string) AppConfig.GetData(inputANames[i]);
 } // SetData

 protected virtual void GetData () {
  // Settings are saved only if the proceed box was toggled during this showing or is checked, so
  // unchanged options of an unchecked box keep their stored values.
  if (proceedChanged || ProceedThem) {
   GetControlCheck(checkPNames, checkANames);
   for (int i = 0; i < inputPNames.Length; i++)
    AppConfig.SetData(inputANames[i], Common.FindControl(this, inputPNames[i]).Parent.Text);
   AppConfig.TestForValues();
  }
 } // GetData

 protected virtual void ProceedItems () { }
 protected virtual void CollectItems () { }
 protected virtual void BeforeInfoLabel () { }
 protected virtual void BeforeInProceed () { }
 protected virtual void AfterProceedBox () { }

 /// <summary>
 /// Kind 0 comes from activation and updates, and kinds 1 to 3 come from info clicks. The text is
 /// chosen in steps: the checkbox of a pending step, then the thread's InfoText after a run when it
 /// has items, then a default message by form name, and for nonzero kinds the focused control's
 /// text. For example, with ProceedThem checked and nothing run yet, kind 0 returns the proceed
 /// checkbox text with its tooltip.
 /// </summary>
 protected virtual string GetInitialInfo (int kind) {
  string info = null, initInfo = this.info.Text;
  Control focus = focused;
  InThread proceeder = this.proceeder;
  Control proceedCheck = proceedBox.checkBox, collectCheck = collectBox.checkBox;
  if (ProceedThem && !isProceeded) info = GetControlText(proceedCheck);
  else if (CollectThem && !isCollected) info = GetControlText(collectCheck);
  if (proceeder != null && (isProceeded || isCollected)) {
   if ((info == null || kind == 3 || kind != 0 && info == initInfo) && proceeder.ItemsCount != 0)
    info = proceeder.InfoText;
  }
  // A form named "Collect" gets no default text, "Proceed" gets "ForFilms", and every other name
  // gets "InVideos".
  if (info == null || kind != 0 && info == initInfo) info = Name=="Collect"? null: Strings.GetMessage(Name=="Proceed"? "ForFilms": "InVideos");
  if (kind != 0 && (info == initInfo || info == null) && focus != proceedCheck && !(focus is Button) && focus != collectCheck)
   info = GetControlText(focus);
  return info;
 } // GetInitialInfo

 public override void UpdateView (string name) {
  InputItem folder = this.folder;
  if (name == collectName)  {
   collectChanged = true;
   ShowInitialInfo(0);
  }
  if (name == proceedBox.checkBox.Name) {
   proceedChanged = true;
   ShowInitialInfo(0);
  }
  if (name == "Folder") {
   // A folder text holding exactly one '|' is cleared.
   if (Common.CountOf(folder.Text, '|') == 1) folder.Text = null;
  }
 } // UpdateView

 public override void InSettings (bool apply) {
  if (apply) ShowInitialInfo(0);
 } // InSettings

 /// <summary>
 /// Settings are saved first so that GetNewName works with current values. The test window is
 /// created once, owned by this form and reused, and the clicked button name presets its check.
 /// </summary>
 protected virtual void WithShiftKey (string name) {
  GetData();
  TestVideoName testNames = this.testNames;
  if (testNames == null) {
   this.testNames = testNames = new TestVideoName(new NamesCallback(GetNewName));
   testNames.Owner = this;
  }
  testNames.ShowCheck = Name != "Proceed";
  testNames.IsChecked = name == "Proceed";
  testNames.Show();
 } // WithShiftKey

 protected string GetNewName (string name) {
  GetData();
  // Other forms use InName.ProceedName unless this is "InVideo" with collecting checked; "Proceed"
  // and that case use the film title change.
  if (Name != "Proceed" && !(Name == "InVideo" && CollectThem))
   return InName.ProceedName(name, testNames.IsChecked, ProceedThem);
  else return VideoDatabase.ChangeFilmTitle(name);
 } // GetNewName

 /// <summary>
 /// "Exit" is handled before the Shift test, so Shift with Exit reloads settings; with Shift, any
 /// other button opens the name test instead of running.
 /// </summary>
 protected override void Button_Clicked (string name) {
  if (name == "Exit") {
   ProceedClose();
   return;
  }
  if (Common.IsShift) {
   WithShiftKey(name);
   return;
  }
  if (name == proceedName) {
   ProceedItems();
   return;
  }
  if (name == collectName) CollectItems();
 } // Button_Clicked

 protected override void Check_Changed (string name) { UpdateView(name); }

 protected void Application_Idle (Object obj, EventArgs ea) {
  InThread proceeder = this.proceeder;
  // This runs on every idle pass but acts once: clearing IsReady makes later passes do nothing
  // until the thread reports ready again.
  if (isProceeding && proceeder != null && proceeder.IsReady) {      // to act only once
   isProceeding = false; proceeder.IsReady = false;
   string stage = null;
   if (toProceed) {
    isProceeded = true; stage = "Proceeded";
   }
   else if ((isCollected = proceeder.ItemsCount != 0))
    stage = "Collected";
   // A new delegate to the same method and target compares equal, so this removes the earlier
   // subscription.
   Application.Idle -= new EventHandler(Application_Idle);
   ShowInfo(proceeder.InfoText);
   UpdateView(stage);
  }
 } // Application_Idle

 protected override void OnActivated (EventArgs ea) {
  base.OnActivated(ea);
  ShowInitialInfo(0);
 } // OnActivated

 protected override void OnVisibleChanged (EventArgs ea) {
  base.OnVisibleChanged(ea);
  if (Visible) {
   // UpdateView is suppressed through canUpdate while SetData sets controls, and then it runs once
   // with null to refresh the whole view.
   LineItem.InSetItems = true;
   canUpdate = false;
   ClearState();
   SetData();
   canUpdate = true;
   UpdateView(null);
   LineItem.InSetItems = false;
  }
  else if (isProceeding) {
   isProceeding = false;
   InThread proceeder = this.proceeder;
   if (proceeder != null)
    try { proceeder.Interrupt(); } catch {}
   Application.Idle -= new EventHandler(Application_Idle);
  }
 } // OnVisibleChanged

 protected override bool ProcessKey (Keys keyCode) {
  if (keyCode == Keys.Escape) {
   // Escape closes the test window only when it is usable; otherwise the key goes to the base
   // handling.
   if (Common.IsUsable(testNames)) { testNames.Close(); return true; }
  }
  else if (isAlt) {
   switch (keyCode) {
    // With Alt held, P, 1 or numpad 1 toggles the proceed box, and C, 2 or numpad 2 toggles the
    // collect box.
    case Keys.P: case Keys.NumPad1: case Keys.D1:
     ProceedThem = !ProceedThem; return true;
    case Keys.C: case Keys.NumPad2: case Keys.D2:
     CollectThem = !CollectThem; return true;
   }
  }
  return base.ProcessKey(keyCode);
 } // ProcessKey

 private void ProceedClose () {
  // Shift reloads the stored settings and drops any edits; otherwise settings are saved, and the
  // form closes unless Control is held.
  if (Common.IsShift) SetData();
  else {
   GetData();
   if (!Common.IsControl) Close();
  }
 } // ProceedClose

 private void SetupControls (Control control) { // Setup controls that can get focus
  if (control is CheckBox || control is Button || control is TextBox)
   control.GotFocus += new EventHandler(Control_GotFocus);
  IEnumerator it = control.Controls.GetEnumerator();
  while (it.MoveNext()) SetupControls((Control) it.Current);
 } // SetupControls

 private void Browse_Click (Object sender, EventArgs ea) {
  string folderPath = FileSystem.ProceedForCDRom();
  if (folderPath != null) folder.Text = folderPath;
  else FolderPath = Name=="Collect"? MainBase.GetFolder(ref Config.Current.CollectFolder,
   "VideoFolder"): MainBase.GetFolder(ref Config.Current.InVideoFolder, "VideoFolder");
 } // Browse_Click

 protected string GetControlText (Control control) {
  if (control == null) return null;
  LineItem lineItem = control.Parent as LineItem;
  if (lineItem != null) control = lineItem.Named;
  // For a control inside a LineItem, the item's Named control supplies the text and tooltip, which
  // are joined by NextAnd.
  return Common.NextAnd(control.Text, toolTip.GetToolTip(control));
 } // GetControlText
 
 protected void Control_GotFocus (Object sender, EventArgs ea) {
  ShowInfo(GetControlText(focused = (Control) sender));
 } // Control_GotFocus

 protected void Folder_Changed (Object sender, EventArgs ea) { UpdateView("Folder"); }
 protected void Check_Changed (Object sender) { UpdateView(((Control) sender).Name); }

 private void Info_Click (Object sender, EventArgs ea) {
  // No modifier gives kind 1, Shift gives kind 2, and any other modifier gives kind 3, which
  // prefers the thread's InfoText.
  ShowInitialInfo(Common.IsNone? 1: Common.IsShift? 2: 3);
 } // Info_Click

 protected void ForLanguage (Control button, Control left) {
  if (button != null) {
   // The button fits its text plus baseSize and is right-aligned in items, and the left control is
   // shortened to stop 2 pixels before it. For example, with items 500 wide, text 60 and baseSize
   // 10, the button is 70 wide at 430, and a control at left 100 becomes 328 wide.
   button.Width = Common.GetStringWidth(button) + baseSize;
   button.Left = items.Width - button.Width;
   left.Width = button.Left - left.Left - 2;
  }
 } // ForLanguage

 public virtual void ApplyLanguage () {
  ForLanguage(browse, folder);
  ShowInitialInfo(0);
 } // ApplyLanguage

 protected void ShowInitialInfo (int kind) { ShowInfo(GetInitialInfo(kind)); }
 protected void ShowInfo (string text) { info.Text = text; }

 protected void SetControlCheck (string[] checkCNames, string[] checkANames) {
  for (int i = 0; i < checkCNames.Length; i++) {
   string name = checkANames[i];
   // Loading stops at the first empty settings name, so later entries are not loaded.
   if (Common.IsEmpty(name)) return;
   Common.SetControlCheck(this, checkCNames[i], AppConfig.GetBoolean(name));
  }
 } // SetControlCheck

 protected void GetControlCheck (string[] checkCNames, string[] checkANames) {
  for (int i = 0; i < checkCNames.Length; i++) {
   string name = checkANames[i];
   // Saving skips empty settings names and carries on with the rest.
   if (!Common.IsEmpty(name)) AppConfig.SetBoolean(name, Common.GetControlCheck(this, checkCNames[i]));
  }
 } // GetControlCheck
} // ProceedForm

/// <summary>
/// Dialog with a checkable list of database items, opened by ShowForItems; the given items string
/// is applied as checks whenever the data is initialized or reset.
/// </summary>
internal abstract class SelectsForm : OKCancelForm {

 protected string forItems;
 protected InputItem roleInfo;
 internal ViewList listView;
 protected string[] itemsNames, itemsTypes;

 // Construction and data

 protected SelectsForm (string name) : base(name, Common.GetArray("AddNames", "OnlyChecked")) {
  checkKey = Keys.A; checkNew = Keys.C;
 } // SelectsForm

 public bool ShowForItems (string items, bool reset) {
  ClearChecks();
  // The list is reloaded only when asked to or when it is empty, so checks and order can persist
  // between openings.
  if (reset || !listView.HasItems) SetAllItems(true);
  forItems = items;
  return RequestValues();
 } // ShowForItems

 protected void ResetItems () {
  CheckedList = forItems;
  ViewList listView = this.listView;
  listView.ResetItemsColor(AppSettings.SetMiniOdd);
  listView.EnsureVisible();
  ReturnFocus();
 } // ResetItems

 protected override void InitializeData () {
  base.InitializeData();
  ResetItems();
 } // InitializeData

 protected override void CreateControls () {
  ViewList listView = this.listView = new ViewList(this.Name);
  listView.EqualWidths = true;
  listView.CheckBoxes = true;
  listView.CreateColumns(itemsNames, itemsTypes, new bool[] { true, AppSettings.CanLocalNames }, null);
  listView.BorderStyle = Styles.TextBoxStyle;
  listView.CanFindText = true;
  listView.Dock = DockStyle.Fill;
  changeHeight = true;
  focused = listView;
 } // CreateControls

 protected override bool ProcessKey (Keys keyCode) {
  ViewList listView = this.listView;
  if (hasControl) {
   // With Control held, R or Q restores the initial checks, and C or Insert copies the selected
   // item's first column, or its second column with Shift.
   if (keyCode == Keys.R || keyCode == Keys.Q) {
    ResetItems();
    return true;
   }
   if (keyCode == Keys.C || keyCode == Keys.Insert) {
    MainBase.CopyToClipboard(ViewList.GetSubItemText(listView.SelectedItem, hasShift? 1: 0));
    return true;
   }
  }
  if (isNone && keyCode == Keys.Escape) {
   // Escape with no modifier is used by the first of EnsureVisible, focusing the list or hiding
   // find text that reports it acted.
   if (listView.EnsureVisible() || listView.Focus(true) || listView.HideFindText()) return true;
  }
  if (!hasAlt && keyCode == Keys.Return) {
   // Return opens the find text when it is not showing, and hides it otherwise.
   if (!listView.ForFindText) return listView.HideFindText();
   listView.FindText();
   return true;
  }
  if (isAlt && keyCode == Keys.S) keyCode = Keys.C;
  return base.ProcessKey(keyCode);
 } // ProcessKey

 protected override bool ProceedOK () {
  // With any modifier key held, the initial checks are restored and false is returned.
  if (isNone) return true;
  ResetItems();
  return false;
 } // ProceedOK

 public bool AddNames { get { return GetChecked("AddNames"); } }
 public bool OnlyChecked { get { return GetChecked("OnlyChecked"); } }

 public ArrayList CheckedIDs { get {
  ArrayList checkedIDs = new ArrayList();
  ListView.CheckedListViewItemCollection items = listView.CheckedItems;
  // Each item's Tag must be a DataItem, and the IDs come back sorted.
  for (int i = 0; i < items.Count; i++) checkedIDs.Add(((DataItem) items[i].Tag).ItemID);
  checkedIDs.Sort();
  return checkedIDs;
 }} // CheckedIDs

 public string[] CheckedNames { get {
  ListView.CheckedListViewItemCollection checkedItems = listView.CheckedItems;
  int count = checkedItems.Count;
  string[] checkedNames = new string[count];
  for (int i = 0; i < count; i++) {
   ListViewItem checkedItem = checkedItems[i];
   // Each entry joins the item's Tag with its info text, which is kept in the Name of its first
   // subitem.
   checkedNames[i] = Common.PlusSet(checkedItem.Tag, GetItemInfo(checkedItem));
  }
  Array.Sort(checkedNames);
  return checkedNames;
 }

 // Each member of the value is split into a bare name and its bracketed info. An item matches on
 // its text, then its second column, then its data item's NextName. Matched items are checked and
 // given the info, and all others are unchecked with their info cleared.
 set {
  string[] nullNames = null, checkedNames = null;
  ListViewItem selectedItem = null;
  ViewList listView = this.listView;
  if (!Common.StringListIsEmpty(value)) {
   int num = Common.ItemsCount(value); nullNames = new string[num]; checkedNames = new string[num];
   string[] members = Common.Trim(value, false); string info;
   for (int i = 0; i < num; i++) {
    nullNames[i] = InName.RemoveInBrackets(members[i], out info, false);
    checkedNames[i] = info;
   }
  }
  ListViewItem lvSelected = listView.SelectedItem;
  IEnumerator it = listView.Items.GetEnumerator();
  while (it.MoveNext()) {
   ListViewItem lvItem = (ListViewItem) it.Current;
   int nullIndex = 0; bool isChecked = false;
   if (nullNames != null) {
    nullIndex = Array.IndexOf(nullNames, lvItem.Text);
    if (nullIndex < 0) {
     string alsoName = ViewList.GetSubItemText(lvItem, 1);
     if (Common.IsEmpty(alsoName)) alsoName = ViewList.GetDataItem(lvItem).NextName;
     if (!Common.IsEmpty(alsoName)) nullIndex = Array.IndexOf(nullNames, alsoName);
    }
    isChecked = nullIndex >= 0;
   }
   // checkedNames is indexed only for checked items, so the default index 0 used when the value is
   // empty is never read.
   SetItemInfo(lvItem, (lvItem.Checked = isChecked)? checkedNames[nullIndex]: null);
   // The current selection is kept if it is checked, or else the first checked item is selected.
   // For example, with A and B checked and B selected, B stays; with nothing selected, A is
   // chosen.
   if (isChecked && (selectedItem == null || lvSelected == lvItem)) selectedItem = lvItem;
  }
  if (selectedItem != null)
   { listView.SelectedItem = selectedItem; InputItem roleInfo = this.roleInfo;
     if (roleInfo != null) { roleInfo.Tag = null; roleInfo.Text = GetItemInfo(selectedItem); }}
 }} // CheckedNames

 // Implementation of properties

 public string CheckedList {
  get { return InName.Join(CheckedNames); }
  set { CheckedNames = InName.Split(value); }
 } // CheckedList

 public void ClearChecks () { SetChecked("AddNames", false); SetChecked("OnlyChecked", false); }

 public override void ClearItems () { listView.ClearItems(true); ClearChecks(); }

 public virtual void SetAllItems (bool reset) {
  ViewList listView = this.listView;
  listView.SetOddColor = false;
  string name = this.Name;
  if (reset && name == "Studios") listView.SetSortItems(AppSettings.SortStudiosItems || VideoDatabase.IsToSortItems(name));
  listView.SetItems(database.GetDataItems(name));
  listView.ResetItemsColor(false);
 } // SetAllItems

 protected override void Check_Changed (string name) {
  if (name == "OnlyChecked" && Visible) {
   // The checked names are captured before the list changes, so turning the option off can reapply
   // them after a full reload.
   string[] checkedNames = CheckedNames;
   ViewList listView = this.listView;
   if (OnlyChecked) {
    listView.BeginUpdate();
    if (checkedNames.Length != 0) {
     // Items are removed from the end so that removals do not shift indices still to be visited.
     for (int i = listView.LastIndex; i >= 0; i--)
      if (!listView[i].Checked) listView.Items.RemoveAt(i);
     if (listView.SelectedIndex < 0) listView.SelectedIndex = 0;
    }
    else listView.ClearItems(false);
    listView.EnsureVisible();
    listView.EndUpdate();
   }
   else { SetAllItems(false); CheckedNames = checkedNames; }
   ReturnFocus();
  }
  base.Check_Changed(name);
 } // Check_Changed

 /// <summary>
 /// The first subitem's Name carries the bracketed info, which is not shown as column text.
 /// </summary>
 protected static string GetItemInfo (ListViewItem lvItem) { return ViewList.SubItem(lvItem, 0).Name; }
 protected static void SetItemInfo (ListViewItem lvItem, string infoText) { ViewList.SubItem(lvItem, 0).Name = infoText; }
} // SelectsForm

internal class StudiosForm : SelectsForm {

 public StudiosForm () : base("Studios") { }

 protected override void CreateControls () {
  itemsNames = Common.GetArray("StudioName", "LocalName");
  base.CreateControls();
  ViewList listView = this.listView;
  listView.Parent = items;
  listView.LookForTable("Studios", false);
  ClientSize = new Size(Program.LargeFonts? 494: 444, 398);
 } // CreateControls

 protected override void LayoutControls () {
  // The left zone is half the list width, but at least 180, or 200 with large fonts.
  LeftZoneWidth = Math.Max(Program.LargeFonts? 200: 180, listView.Width / 2);
 } // LayoutControls
} // StudiosForm
