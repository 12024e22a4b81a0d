using System;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Form for list of files
/// </summary>
class FileListForm : ListDataForm {

  #region Fields

  //that is 0 for playing, 1 for shown, 2 for compare
  private Int32 inCase;

  //marker for target file
  private Boolean forPlaying;

  //actual list of files
  private FilesList filesList;

  //control buttons
  private Button btnOpenIt, btnRemove, btnFolder;

  //selectable source item
  private TextItem source;

  //replace mode, toggled with Alt-R
  public Boolean ReplaceItem;

  //time when we looked at list
  private DateTime Changed;

  #endregion

  #region Object constructor

  public FileListForm(Int32 inCase) : base("FileList") {
    // Only the playing list (case 0) treats the target path as the item's own file; shown and
    // compare lists use the source path.
    forPlaying = inCase == 0;
    // inCase is stored before the list is fetched, so ApplyLanguage and the rest of the form can
    // rely on it matching filesList.
    filesList = MainForm.GetFilesList(this.inCase = inCase);
  } // constructor

  #endregion

  #region Form overrides

  public override void ApplyLanguage() {
    Strings.SetCaption(this,
      Strings.GetCaption("In" + MainForm.fileNames[inCase]));
  } // ApplyLanguage

  protected override void CreateControls() {

    base.CreateControls();

    //make form always resizable
    changeHeight = true;

    //source folder
    AddLastItem(source = new TextItem());
    source.ReadOnly = true;

    //main list
    String[] listTags = new String[] {
      "ByName", "Volume", "InDate", "InTime"};
    String[] dataTypes = new String[] {
      "String", "String",
      "Date", "Time"
    };
    AddListItem(listTags, dataTypes);

    //behaviour
    ViewList view = listView;
    view.CanDragDrop = true;
    view.WithItemTip = true;
    view.SetLastItem = true;
    view.CanFindText = true;
    view.SetFilePath += SetFilePath;

    //buttons
    RemoveOKButton();
    AcceptButton = btnOpenIt =
      AddButton("OpenIt", Keys.O);
    btnRemove = AddButton("Remove", Keys.D);
    btnFolder = AddButton("Folder", Keys.F);
    SetContextMenu();

    //size
    SetClientSize(Program.LargeFonts ? 538 : 490, 330);
    SetMinSize(0);
  } // CreateControls

  protected override Boolean ProcessKey(Keys keyCode) {

    // Control shortcuts are honoured only without Alt, so Alt combinations reach the Alt-R check
    // and the base.
    if (!hasAlt && hasControl) {
      switch (keyCode) {
        case Keys.C:
          CopyItem();
          return true;
        case Keys.J:
          CopyPlay();
          return true;
        case Keys.P:
          OpenItem();
          return true;
      } // switch
    } // if control is pressed

    if (isAlt && keyCode == Keys.R) {
      MainBase.ShowInfoItem("ReplaceItem", ReplaceItem = !ReplaceItem);
      return true;
    } // if Alt-R

    return base.ProcessKey(keyCode);
  } // ProcessKey

  protected override Boolean ProceedOK() {
    switch (clickedButton) {

      case "OpenIt":
        OpenItem();
        break;

      case "Remove":
        RemoveListItem();
        break;

      case "Folder":
        Program.OpenFolder(InFolder);
        break;
    } // switch
    // A set DialogResult means OpenIt accepted the form while comparing, so the form closes
    // instead of staying open.
    if (DialogResult != DialogResult.None) {
      return true; //keep list opened if DialogResult is set
    } // if one of named buttons
    InListView();
    return false; //source is saved inside InListView
  } // ProceedOK

  protected override void InitializeData() {
    // Items are refilled only when the shared list changed after this form last filled itself;
    // otherwise the existing rows stay.
    resetItems = filesList.Changed > Changed;
    base.InitializeData();
  } // InitializeData

  protected override void FillItems() {

    //add all files
    ListViewItem item;
    String itemPath;
    Int32 index;
    FilesList files = filesList;
    ViewList view = listView;
    for (index = 0; index < files.Count; index++) {
      itemPath = files.Sources[index];
      if (!Common.IsEmpty(itemPath)) {
        String name = files.ItemName(index);
        item = view.AddItem(name);
        DateTime date = files.InDates[index];
        ViewList.AddSubItem(item, files.Volumes[index]);
        ViewList.AddSubItem(item, date.ToShortDateString());
        ViewList.AddSubItem(item, date.ToShortTimeString());
        // For names that can be serial names the tip shows the folder, since the name alone does
        // not tell where the file lives.
        item.ToolTipText = InName.CanBeSerialName(name, false) ?
          Path.GetDirectoryName(itemPath) :
          Path.GetFileName(itemPath);
        // The list index is kept in the last sub-item's tag because rows skip empty sources, so
        // row number and list index can differ.
        ViewList.SubItem(item, 3).Tag = index;
      } // if valid item
    } // for all found items

    //show last file
    if (ItemsCount > 0) {
      view.SelectedIndex = view.LastIndex;
    } // if last one is present

    //mark updated
    Changed = DateTime.Now;
  } // FillItems

  protected override Boolean DeleteListItem(Int32 index) {
    if (index < 0 || SelectedItem == null) {
      return false;
    } // if no selected
    // Taken before removal, because removing the file updates the list's own change time.
    Boolean oldTime = Changed > filesList.Changed;
    // Shift turns removal into a real delete; false keeps the base from dropping the row, which is
    // refreshed after the delete.
    if (Common.IsShift) {
      DeleteIt();
      return false;
    } // if really delete file
    if (! RemoveFromList(filesList)) {
      return false;
    } // if file is removed
    // If this form was already up to date, move its time past the removal so the next open does
    // not refill the list needlessly.
    if (oldTime) {
      Changed = DateTime.Now;
    } // if file were changed
    return true; //let base delete list item
  } // DeleteListItem

  #endregion

  #region Local routines

  private void SetContextMenu() {
    ContextMenuOne.SetContextMenu(listView,
      "CopyMenu").Popup += Menu_Popup;
    // The handler is attached to a shared event, so Menu_Click filters by the CopyMenu base name.
    MenuItemEx.ItemClicked += Menu_Click;
  } // SetContextMenu

  private void Menu_Popup(Object sender, EventArgs ea) {
    System.Collections.IEnumerator enumerator =
      MenuItemEx.GetEnumerator(sender);
    while (enumerator.MoveNext()) {
      MenuItem item = (MenuItem)enumerator.Current;
      String name = Strings.LastName(item);
      // Each menu entry is enabled by its own condition; unnamed entries stay enabled.
      item.Enabled = name == "CopyPlay" ?
        CanCopyPlay : name == "RemoveIt" ? SelectedIndex >= 0 :
        name == "DeleteIt" ? ItemFilePath != null :
        name == "PlayItem" || name == "CopyItem" ? SomeFilePath != null :
        name == "InFolder" ? Directory.Exists(InFolder) : true;
    } // foreach
  } // Menu_Popup

  private void Menu_Click(String name) {
    if (BaseStrings.BaseName(name) == "CopyMenu") {
      name = BaseStrings.LastName(name);
      if (name == "CopyItem") {
        CopyItem();
      } // copy name of selected file as string
      if (name == "CopyPlay") {
        CopyPlay();
      } // if there's copy not playing file
      if (name == "PlayItem") {
        OpenItem();
      } // if player or viewer has to be opened
      if (name == "DeleteIt") {
        DeleteIt();
      } // delete file (used with Shift)
      if (name == "RemoveIt") {
        RemoveListItem();
      } // if item has to be removed from list
      if (name == "InFolder") {
        Program.OpenFolder(InFolder);
      } // open folder
    } // if copy menu
  } // Menu_Click

  // copy full path+name as string for pasting
  private void CopyItem() {
    MainForm.CopyFileItem(SomeFilePath);
  } // CopyItem

  // copy source file to name and folder of target one (or play it)
  private void CopyPlay() {
    if (CanCopyPlay) {
      MainForm.CopyToPlay(Arrays.GetList(SourceFilePath));
    } // if there's source file
  } // CopyPlay

  //open selected file and close list when comparing
  private void OpenItem() {
    String path = SomeFilePath;
    if (path != null) {
      // Only in compare mode does a successful open also close the list.
      if (MainForm.OpenPath(null, path, !hasKey) && inCase == 2) {
        Accept();
      } // if opened while comparing
    } // if path is set
  } // OpenItem

  //Do that only after asking for it
  private void DeleteIt() {
    String path = ItemFilePath;
    if (path != null && Common.AskFor("DeleteFile", path)) {
      if (FileSystem.FolderExists(path)) {
        Paths.RemoveFolder(path);
      } else {
        Paths.DeleteFile(path, true);
      } // if
      // Short pause so the file system settles before the view is rebuilt.
      System.Threading.Thread.Sleep(500);
      UpdateView(null);
    } // if file is to be deleted
  } // DeleteIt

  //callback function for QuickPlay button
  private String SetFilePath(object state) {
    return SomeFilePath;
  } // SetFilePath

  //Get best file path (or null if nothing is found)
  private String GetFilePath(Boolean target) {
    String result;
    Int32 index = ItemIndex;
    if (index < 0) {
      return null;
    } // if selected item is unset
    FilesList files = filesList;
    String[] itemPaths = files.Sources;
    String[] targetPaths = files.Targets;
    result = target ? targetPaths[index] : itemPaths[index];
    if (Common.IsEmpty(result)) {
      return null;
    } // if not known
    // A stale path is looked up again, in the playing folder for targets or through the database
    // by volume for sources.
    if (! FileSystem.PathExists(result)) {
      result = target ? Config.Current.InPlayingFolder(result, null) :
        LayoutForm.database.GetWorkingPath(
        result, files.Volumes[index], null, true);
      if (! FileSystem.PathExists(result)) {
        return null;
      } // if path is updated
      // The found path is written back into the list so later lookups skip the search.
      if (target) {
        targetPaths[index] = result;
      } else {
        itemPaths[index] = result;
      } // if
    } // if file doesn't exist at this known path
    return result;
  } // GetFilePath

  private String TargetFilePath {
    get {return GetFilePath(true);}
  } // TargetFilePath

  private String SourceFilePath {
    get {return GetFilePath(false);}
  } // SourceFilePath

  private String ItemFilePath {
    get {return GetFilePath(forPlaying);}
  } // ItemFilePath

  //This one is for playing file path.
  private String SomeFilePath {
    get {
      // The target is preferred whenever it exists as a file, otherwise the source is used.
      return File.Exists(TargetFilePath) ? TargetFilePath : SourceFilePath;
    } // if target file can be played
  } // SomeFilePath

  //can file be copied to player (must be playing file at saved name)
  private Boolean CanCopyPlay {
    // Copying is offered only when no target file is found but the source file still exists.
    get {return TargetFilePath == null && SourceFilePath != null;}
  } // CanCopyPlay

  //path to folder where matched file is situated
  private String InFolder {
    get {
      Int32 index = ItemIndex;
      String path = ItemFilePath;
      if (path == null) {
        // With no file found, the playing list falls back to the play folder and other lists to
        // the stored source folder.
        return forPlaying ? Config.Current.PlayVideoFrom :
          index < 0 ? null : Path.GetDirectoryName(filesList.Sources[index]);
      } else {
        return Path.GetDirectoryName(path);
      } // if
    } // get
  } // InFolder

  // show currently selected item
  protected override void SetCurrentItem() {
    Int32 index = ItemIndex;
    Boolean hasSelected = index >= 0;
    String destination = Path.GetDirectoryName(SomeFilePath);
    String itemPath = index >= 0 ? filesList.Sources[index] : null;
    String itemFolder = Paths.IsValidPath(itemPath, true) ?
      Path.GetDirectoryName(itemPath) : null;
    // The tip shows the source folder and adds the destination folder only when the two differ.
    source.Text = Common.NextTip(itemFolder,
      Common.SameNames(itemFolder, destination) ? null : destination);
    btnFolder.Enabled = Directory.Exists(InFolder);
    // OpenIt needs some existing file to open; destination is null when none is found.
    btnOpenIt.Enabled = destination != null;
    btnRemove.Enabled = hasSelected;
  } // SetCurrentItem
  #endregion
} // FileListForm 
