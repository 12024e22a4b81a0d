/*
 * Builds a labeled text input line on LineItem, with variants for constant, centered, mail, web
 * place, folder and file values. InputItem owns a TextItem, takes its maximum length from the
 * bound string column, shows the label's tooltip in the main form's status or info area on focus,
 * and handles modifier-key clicks on the label. Folder paths are shown in special-name form unless
 * FullPath is set, and ItemPath converts in both directions. FilesItem keeps the real path in
 * filePath along with a previous path, and switches the box between a name view, an editable full
 * path and an arguments line. SelectItem runs the type's BrowseForItem and raises ItemChanged
 * after a successful pick.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;

class InputItem: LineItem
{
  internal TextItem textItem;

  public StateCallback ItemChanged;

  internal bool asFolder, asPath, canNew;

  //----------------------------------
  // methods
  public InputItem(string name): this(name, null)
  {
  }

  public InputItem(string name, bool fullText): this(name, null)
  {
    // Runs after the chained constructor has created textItem.
    textItem.WholeText = fullText;
  }

  public InputItem(string name, string bindingPath): base(name, null, bindingPath, true)
  {
    TextItem textItem;
    this.textItem = textItem = new TextItem(); // control;
    SetupControls(textItem);
  
    if (bindingPath != null)
    {
      // The limit is copied only for string columns with a positive MaxLength; other columns keep
      // the text box default.
      DataColumn dataColumn = Database.VDatabase.GetDataColumn(bindingPath, this.name);
      if (dataColumn != null && dataColumn.DataType == typeof(string) && dataColumn.MaxLength > 0)
        textItem.MaxLength = dataColumn.MaxLength;
    }

    // The focus handlers show the label's tooltip while the box has focus and clear it afterward.
    textItem.LostFocus += Control_LostFocus;
    textItem.GotFocus += Control_GotFocus;
  }

  //----------------------------------
  // Public properties

  public string FullText
  {
    get {return textItem.FullText;}
  }

  public bool GetLowerUpper
  {
    set {textItem.GetLowerUpper = value;}
  }

  public bool InsertWebLink
  {
    set {textItem.InsertWebLink = value;}
  }

  public HorizontalAlignment ContentAlign
  {
    set {textItem.TextAlign = value;}
  }

  public string Pattern
  {
    get {return textItem.Pattern;}
    set {textItem.Pattern = value;}
  }

  public string TextBoxTip
  {
    set
    {
      // An empty item or empty value falls back to the label's own tooltip.
      Strings.SetToolTipText(textItem, IsEmpty || Common.IsEmpty(value) ?
        Strings.GetToolTipText(named) : value);
    }
  }

  //----------------------------------
  void Control_GotFocus(object sender, EventArgs ea)
  {
    Control named = this.named;
    if (named != null && MainBase.readyFor && AppSettings.TextItemsTips && Common.IsShown(control))
    {
      string text = Strings.GetToolTipText(named);
      if (!Common.IsEmpty(text))
      {
        MainForm form = MainBase.TheForm;
        // Tips over 100 characters, or items on a form other than the main one, go to the main
        // form's status text for 2000 ms times TemporarySpan; shorter tips go to the info area.
        if (text.Length > 100 || FindForm() != form)
        {
          form.FullStatusText = text;
          MainBase.SetShowCurrent(2000 * AppSettings.TemporarySpan);
        }
        else
          MainBase.ShowInfoText(text, true);
      }
    }
  }

  void Control_LostFocus(object sender, EventArgs ea)
  {
    if (named != null && AppSettings.TextItemsTips)
      MainBase.ShowInfoText(null);
  }

  public string DefaultPath
  {
    get
    {
      return Default as string;
    }
  }

  public bool FullPath
  {
    get
    {
      return asPath;
    }
    set
    {
      asPath = value;
      // Assigning ItemPath again shows the same path in the newly chosen form.
      ItemPath = ItemPath;
    }
  }

  // special instead path for text
  public string ItemPath
  {
    get
    {
      // Empty text reads back as the default path, so an empty field still yields a usable path.
      return IsEmpty ? DefaultPath : Paths.GetAsSpecialPath(Text);
    }
    set
    {
      // The box shows the raw path only in full-path mode, while the tooltip always gets the value
      // as passed.
      Text = asPath ? value : Paths.GetAsSpecialName(value);
      TextBoxTip = value;
    }
  }

  public bool SelectItem()
  {
    bool isShown;
    // The return value tells whether a picker was shown, not whether a pick was made; ItemChanged
    // fires only for a made pick.
    bool done = BrowseForItem(out isShown);
    if (done)
      Common.Callback(ItemChanged, this);
    return isShown;
  }

  public virtual void ApplyLanguage()
  {
    // Folders shown by special name refresh their tooltip to the current path.
    if (asFolder && !asPath)
      TextBoxTip = ItemPath;
  }

  public AutoCompleteStringCollection AutoComplete(object item)
  {
    return textItem.AutoComplete(item);
  }

  protected override bool OnClickLabel()
  {
    if (base.OnClickLabel())
      return true;

    bool simple = LabelCommand == null;

    // A click with no modifier browses when no label command is set or the item is unbound.
    if (Common.IsNone && (simple || bindingPath == null))
      return SelectItem();

    if (simple)
    {
      // With Common.Both, the folder is opened instead.
      if (Common.Both)
        return OpenFolder();

      if (asFolder && !Common.IsAlt)
      {
        // Shift toggles full-path display and Control restores the default if one exists. The
        // click counts as handled even when neither applies.
        if (Common.IsShift)
          FullPath = !FullPath;
        if (Common.IsControl && InDefault)
          ItemPath = DefaultPath;
        return true;
      }
    }
    return false;
  }

  protected virtual bool OpenFolder()
  {
    return asFolder && Program.OpenFolder(ItemPath);
  }

  // default for folders and files
  public virtual bool BrowseForItem(out bool isShown)
  {
    // Only folder items open a picker; the others report nothing shown and return false.
    if (isShown = asFolder)
    {
      string filePath = ItemPath;
      // GetFolder updates filePath by reference; a non-null result means the choice was accepted.
      if (MainBase.GetFolder(ref filePath, canNew) != null)
      {
        ItemPath = filePath;
        return true;
      }
    }
    return false;
  }

  protected override string BindingProperty
  {
    get
    {
      // Folders bind through ItemPath, so the data gets the path form, not the displayed special
      // name.
      return asFolder ? "ItemPath" : "Bind";
    }
  }
}

class ConstItem: InputItem
{
  public ConstItem(string name): base(name)
  {
    ReadOnly = true;
  }
}

class ShownItem: InputItem
{
  public ShownItem(string name): this(name, null)
  {
  }

  public ShownItem(string name, string bindingPath): base(name, bindingPath)
  {
    ContentAlign = HorizontalAlignment.Center;
  }
}

class EMailItem: InputItem
{
  public EMailItem(string name, string bindingPath) : base(name, bindingPath)
  {
  }

  protected override bool OnClickLabel()
  {
    // Control-click on a non-empty item passes its text to Program.MailIn.
    if (Common.IsControl && !IsEmpty)
      return Program.MailIn(Text);

    return base.OnClickLabel();
  }
}

class PlaceItem: InputItem
{
  public PlaceItem(string name, string bindingPath): base(name, bindingPath)
  {
  }

  public string Item
  {
    get {return Text;}
    set {Text = TextBoxTip = value;}
  }

  protected override string BindingProperty
  {
    get {return "Item";}
  }

  protected override bool OnClickLabel()
  {
    bool bound = bindingPath != null;
    // A bound place opens on a plain click and an unbound one on Control-click, and only when the
    // text is non-empty.
    if (!IsEmpty && (bound && Common.IsNone || !bound && Common.IsControl))
      return Program.OpenInBrowser(Text);
    return base.OnClickLabel();
  }
}

class BrowseItem: InputItem
{
  internal Button browse;

  public string BrowseName
  {
    set {browse.Name = value;}
  }

  public BrowseItem(string name, string bindingPath): base(name, bindingPath)
  {
    // The Browse button sits to the right of the text box; ApplyLanguage resizes it to fit its
    // caption.
    browse = SetNearItem("Browse", textItem, Browse_Click);
  }

  public override void ApplyLanguage()
  {
    base.ApplyLanguage();
    ForNearItem(browse, textItem);
  }

  private void Browse_Click(object sender, EventArgs ea)
  {
    SelectItem();
  }
}

class FolderItem: BrowseItem
{
  public FolderItem(string name): base(name, null)
  {
    // canNew is passed to GetFolder when browsing.
    canNew = asFolder = true;
    BrowseName = "Folder";
  }
}

class FilesItem: BrowseItem
{
  protected bool showPath, showFile, pathMode;
  protected string filePath, prevPath;

  protected bool showArgs;
  protected string argsLine;

  public FilesItem(string name, string bindingPath, bool withCheck):
    base(name, bindingPath)
  {
    showFile = true;
    // The box starts read-only and becomes editable only in path or arguments view.
    ReadOnly = true;
    // withCheck adds a ShowPath check box that drives ShowPath through Check_Changed.
    if (pathMode = withCheck)
      AddCheckBox("ShowPath");
  }

  public string Item
  {
    get
    {
      // In path view the text may have been edited, so it is read back through ItemPath; otherwise
      // the stored filePath is returned.
      return showPath ? ItemPath : filePath;
    }
    set
    {
      // The last non-empty path is kept for SwitchPaths.
      if (!Common.IsEmpty(filePath))
        prevPath = filePath;
      filePath = value;
      bool path = showPath;
      string name = ItemName;
      // Path view shows the full value with the name as tooltip; name view does the reverse.
      Text = path ? value : name;
      TextBoxTip = !path ? value : name;
    }
  }

  public string ArgsLine
  {
    get
    {
      // While arguments are shown, the box text is the live arguments line.
      return showArgs ? Text : argsLine;
    }
    set
    {
      argsLine = value;
      if (showArgs)
        Text = value;
    }
  }

  // only for files, not for videos
  public bool ShowArgs
  {
    get
    {
      return showArgs;
    }
    set
    {
      bool path = showPath;
      if (showArgs != value)
      {
        showArgs = value;
        if (value)
        {
          // Any edited path is saved before the text is replaced by the arguments.
          if (path)
            filePath = Item; 
          if (ContainsFocus)
            Focus();
          ReadOnly = false;
          Text = argsLine;
          ContentAlign = HorizontalAlignment.Left;
        }
        else
        {
          argsLine = Text;
          // Leaving arguments view saves the typed arguments and restores the earlier path or name
          // view.
          ShowPath = path;
        }
      }
    }
  }

  public bool ShowPath
  {
    get
    {
      return showPath;
    }
    set
    {
      if (!showArgs)
      {
        if (value && ContainsFocus)
          Focus();
        // Leaving path view pulls the edited text into filePath before the text is replaced.
        if (!value && showPath != value)
          filePath = Item; 
        ContentAlign = value || showFile ? HorizontalAlignment.Left : HorizontalAlignment.Center;
        ReadOnly = !(showPath = value);
        if (pathMode)
          Checked = value;
        // Assigning FilePath goes through the Item setter, which would overwrite prevPath with the
        // same path, so the previous path is saved and put back.
        string keptPath = prevPath;
        FilePath = filePath;
        prevPath = keptPath;
      }
    }
  }

  public void SwitchPaths()
  {
    if (!showArgs)
    {
      string prevPath = this.prevPath;
      string defPath = DefaultPath;
      // Example: with filePath "a" and prevPath "b" this picks "b". If prevPath is empty or equal,
      // it picks the default when that is set and differs; otherwise null, which FilePath ignores.
      FilePath = !Common.IsEmpty(prevPath) && filePath != prevPath ? prevPath :
        InDefault && filePath != defPath ? defPath : null;
    }
  }

  public string ItemName
  {
    get
    {
      // filePath can hold two parts. Each is reduced to its last name, or to the InRegistry
      // friendly name when showFile is off, and the two are joined again by NextTip.
      string path0 = Common.GetItemPart(filePath, 0);
      string path1 = Common.GetItemPart(filePath, 1);
  
      if (showFile)
      {
        path0 = Paths.GetLastName(path0);
        path1 = Paths.GetLastName(path1);
      }
      else
      {
        path0 = InRegistry.GetFriendName(path0);
        path1 = InRegistry.GetFriendName(path1);
      }

      return Common.NextTip(path0, path1);
    }
  }

  public string FilePath
  {
    get {return Item;}
    // Empty values are ignored, so the current path is kept.
    set {if (!Common.IsEmpty(value)) Item = value;}
  }

  public string InFolder
  {
    get
    {
      string filePath = Common.GetItemPart(FilePath, 0);
      // Gives the folder of the first path part, or null when that part is not a valid path.
      return !Paths.IsValidPath(filePath, true) ? null : Path.GetDirectoryName(filePath);
    }
  }

  public override bool BrowseForItem(out bool isShown)
  {
    Config config = Config.Current;
    isShown = true;
    // The filter index and start folder live in Config.Current and are updated by reference.
    return BrowseForItem(ref config.FilesFilterIndex, ref config.FilesFolderIn);
  }

  protected override bool OpenFolder()
  {
    return Program.OpenFolder(InFolder);
  }

  // from videos also
  protected bool BrowseForItem(ref int filterIndex, ref string filesFolder)
  {
    string folder = InFolder;
    // If the current file's folder is missing, the last folder used for files is tried.
    if (!Directory.Exists(folder))
      folder = filesFolder;

    string sPath = FilePath;
    string sPath0 = Common.GetItemPart(sPath, 0);
    string sPath1 = Common.GetItemPart(sPath, 1);
    // An invalid first part is not offered as the initial file.
    if (!Paths.IsValidPath(sPath0, true))
      sPath0 = null;

    string filePath = MainBase.GetOpenFilePath(ref filterIndex, ref folder, sPath0);
    // A cancelled or nonexistent pick leaves the item unchanged.
    if (!File.Exists(filePath))
      return false;

    // The picked file replaces the first part, and any second part is kept.
    FilePath = Common.NextTip(filePath, sPath1);
    filesFolder = folder;
    ShowPath = false;
    return true;
  }

  protected override bool OnClickLabel()
  {
    if (base.OnClickLabel())
      return true;

    // With Common.OShift, the click toggles between path and name view.
    if (Common.OShift)
    {
      ShowPath = !ShowPath;
      return true;
    }
    return false;
  }

  protected override void Check_Changed(object sender, EventArgs ea)
  {
    base.Check_Changed(sender, ea);
    if (pathMode)
      ShowPath = Checked;
  }

  protected override string BindingProperty
  {
    get
    {
      return "Item";
    }
  }
}
