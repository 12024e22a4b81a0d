/*
 * Base class for the main window: it holds the static state that the rest of the application
 * shares, namely the current Config, a command context built from the name of the clicked item,
 * and the timing of status-bar messages. Startup runs through the static constructor (which wires
 * handlers and creates a Config) and then Init, which applies a preferences file or offers to load
 * a .cfg file. Settings travel by reflection, matching Config field names to AppConfig keys.
 * GetPreferences copies AppConfig into Config before saving, and LoadConfig copies a loaded Config
 * back into AppConfig. Menu clicks and popups pass item names through SetPartNames, whose flags
 * the derived ProcessCommand and SetMenuState read.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;

internal abstract  class MainBase : NextBase
{
  /// <summary>
  /// Target of every status write made by ShowInfoText and ShowCurrentInfo, which only write once
  /// readyFor is true.
  /// </summary>
  public static MainForm  TheForm;
  /// <summary>
  /// Gate for all status-bar output in this class; nothing in this class sets it.
  /// </summary>
  internal static bool  readyFor;
  /// <summary>
  /// True after LoadConfig applies defaults (null path) or a successful load, and false after a
  /// failed load; Init uses it to decide on the splash.
  /// </summary>
  protected static bool  configOK;
  /// <summary>
  /// Assigned only in ConfigChanged; the dialog helpers read and write its folder and filter-index
  /// fields by ref, so the user's choices persist in it.
  /// </summary>
  protected static Config  config;
  protected static Menu  parentMenu;
  protected static bool  menuIsItem;
  /// <summary>
  /// Last clicked menu item, set in Menu_Click and cleared by ClearState; SetPartNames derives
  /// parentMenu and the menu* names from it.
  /// </summary>
  protected static MenuItemEx  menuItem;
  /// <summary>
  /// ClearState runs here so the first command starts with every context flag false.
  /// </summary>
  protected MainBase() : base("Movied")
{
        ResizeRedraw = false;
        KeyPreview = true;
        ClearState();
        return;
}

  /// <summary>
  /// isActive and inExiting change together in SetExit; isCreated, set outside this class, gates
  /// both SetExit and SaveConfig.
  /// </summary>
  internal static bool  isActive;
  internal static bool  isCreated;
  internal static bool  inExiting;
  /// <summary>
  /// The ConfigChanged handler is the only place that assigns the static config, so it is
  /// subscribed before a Config is constructed and before Init reads config.
  /// </summary>
  static MainBase()
{
        folderBrowser = new FolderBrowserDialog();
        BaseForm.EditItemText += EditItemText;
        Config.ConfigChanged += ConfigChanged;
        new Config();
        // The delegate is cached so that SetShowCurrent schedules, and HasToShowCurrent searches
        // for, the same instance.
        setToShowCurrent = SetToShowCurrent;
        return;
}

  /// <summary>
  /// GetPreferences runs first so that Config already holds the current AppConfig values. A saved
  /// preferences file overrides them. Without that file, the user is asked to load a .cfg file only
  /// when the common folder holds at least one. The method always returns true.
  /// </summary>
  public static bool  Init()
{
        GetPreferences();
        if (System.IO.File.Exists(Paths.PreferencesPath))
        {
          LoadConfig(Paths.PreferencesPath);
        }
        else
        {
          Strings.Language = config.Language;
          if (Paths.GetFileCount(Paths.CommonAppFolder, "*.cfg") != 0 && Common.AskFor("LoadFile"))
          {
            LoadConfig();
          }
        }
        if (Program.LargeFonts)
        {
          // Large tool images are used only when large fonts, the LargeTools setting and visual
          // styles all apply; SmallTools is set to the opposite.
          bool largeTools = AppConfig.LargeTools && System.Windows.Forms.Application.RenderWithVisualStyles;
          Program.LargeTools = largeTools;
          Program.SmallTools = (largeTools == false);
        }
        AppConfig.SetSystemColors(true);
        if (AppSettings.ShowIntroForm)
        {
          // The splash runs on its own thread, and only when a configuration was applied or the
          // database file already exists.
          if (configOK || System.IO.File.Exists(config.DatabasePath))
          {
            Threading.RunInThread(ShowSplash);
          }
        }
        MenuItemEx.CheckImage = Resources.GetBitmap("MenuCheck");
        Threading.RunInThread(OpenListForm.PepareNames);
        FileSystem.Reset(true);
        return true;
}


  /// <summary>
  /// Prefers the last cover when that setting is on and the file exists. Otherwise it picks a
  /// random image from the Covers stuff folder, falling back to the cover input folder. If both
  /// folders are empty, fullPath stays null or keeps the missing last-cover path.
  /// </summary>
  public static void  ShowSplash()
{
        Config config = Config.Current;
        string fullPath = (AppSettings.ShowLastCover ? config.LastCoverPath : null);
        if (System.IO.File.Exists(fullPath) == false)
        {
          string[] list = Database.GetImageFiles(config.GetStuffFolder("Covers"));
          if (Common.IsEmpty(list))
          {
            list = Database.GetImageFiles(config.CoverFolderIn);
          }
          int count = list.Length;
          if (count != 0)
          {
            fullPath = list[Randoms.NextExclude(count)];
          }
        }
        // The flag is true when LargeIntro disagrees with a screen height of at least 900. For
        // example, LargeIntro true on a 1080-pixel screen passes false, and on a 768-pixel screen
        // passes true.
        SplashForm.ShowSplash(fullPath, ((AppSettings.LargeIntro == (Program.ScreenSY >= 900)) == false));
        return;
}


  private static void  ConfigChanged()
{
        config = Config.Current;
        return;
}


  /// <summary>
  /// Fills the Config from the live settings. Each reflected field takes the AppConfig value stored
  /// under the field's own name, and a null value leaves the field unchanged. Input-language colors
  /// are copied only when that service is in use.
  /// </summary>
  protected static void  GetPreferences()
{
        Config config = Config.Current;
        config.Language = Strings.Language;
        config.ViewState = CallObject.ViewState;
        if (InputLanguages.UseService)
        {
          InputLanguages.CollectColors(false);
          Arrays.Copy(InputLanguages.UsedColors, config.InputColors);
        }
        IEnumerator enu = Reflected.GetFields(config);
        while (enu.MoveNext())
        {
          FieldInfo field = (FieldInfo) enu.Current;
          object val = AppConfig.GetData(field.Name);
          if (val != null)
          {
            field.SetValue(config, val);
          }
        }
        return;
}


  /// <summary>
  /// Written by Menu_About and Menu_Popup with menu help text; derived forms decide how it is
  /// displayed.
  /// </summary>
  internal abstract  string FullStatusText
{
set;
}


  /// <summary>
  /// A menu counts as this form's own when it belongs to this form's main menu, when MenuItemEx
  /// maps it to this form, or when its base name is MainMenu or FormMenu.
  /// </summary>
  private bool  IsThisMenu(Menu menu)
{
        string name = BaseStrings.BaseName(menu.Name);
        return((Menu != null && (object) menu.GetMainMenu() == Menu) || MenuItemEx.GetForm(menu) == this || name == "MainMenu" || name == "FormMenu");
}


  /// <summary>
  /// Acts only when Common.Both holds. In copy mode it copies the menu item's text, or the
  /// control's text when no item is given. Edit mode can also claim the item. A true result tells
  /// Menu_Click that the click was consumed, so no command runs.
  /// </summary>
  public static bool  EditItemText(MenuItemEx menuItem, Control control)
{
        bool result = false;
        if (Common.Both)
        {
          if (result = AppConfig.InCopyMode)
          {
            CopyToClipboard(menuItem != null ? menuItem.Text : control.Text);
          }
          if (AppConfig.InEditMode)
          {
            result |= EditLabelForm.EditItemText(menuItem, control);
          }
        }
        return result;
}


  public static bool  EditItemText(object sender)
{
        // A sender that is not a Control makes the cast throw InvalidCastException.
        return EditItemText(null, (Control) sender);
}


  public static void  CopyToClipboard(string item)
{
        // The "IsCopied" message appears only when the clipboard write reports success.
        if (Common.SetToClipboard(item))
        {
          ShowInfoItem("IsCopied", item);
        }
        return;
}


  protected void  Menu_About(object sender)
{
        MenuItemEx menuItem = (MenuItemEx) sender;
        // Part names are set before GetMenuHelp so that overrides can read the context derived
        // from this item.
        SetPartNames(menuItem.Name);
        FullStatusText = GetMenuHelp(menuItem);
        return;
}


  protected virtual string  GetMenuHelp(MenuItemEx menuItem)
{
        return menuItem.HelpText;
}


  protected void  Menu_Click(object sender)
{
        ClearState();
        MenuItemEx clicked;
        // The item is stored in the static menuItem before ProcessCommand calls SetPartNames,
        // which needs it to find the parent menu.
        menuItem = clicked = (MenuItemEx) sender;
        if (EditItemText(clicked, null) == false && IsThisMenu(clicked))
        {
          // SetPartNames only ORs into fromAnyMenu, so setting it here keeps the click marked as
          // coming from a menu.
          fromAnyMenu = true;
          ProcessCommand(clicked.Name);
        }
        return;
}


  /// <summary>
  /// A menu that is not this form's own only resets the part names. A named context menu shows its
  /// help text, or else its help name, unless that equals the menu name. Each non-separator item
  /// then gets its part names and a checked or enabled state.
  /// </summary>
  protected void  Menu_Popup(object sender)
{
        Menu menu = (Menu) sender;
        if (IsThisMenu(menu) == false)
        {
          SetPartNames("SomeMenu");
          return;
        }
        string menuName = menu.Name;
        if (menuName != null && menu is ContextMenu)
        {
          string helpName;
          string helpText;
          Strings.GetMenuItem(menuName, out helpName, out helpText);
          string name = Common.IfEmpty(helpText, helpName);
          if (Common.IsEmpty(name) == false && name != menuName)
          {
            FullStatusText = name;
          }
        }
        bool isInterface;
        // Records whether the popup is a submenu item rather than a top-level or context menu;
        // only such an item can be the Interface language menu.
        if (menuIsItem = menu is MenuItemEx)
        {
          isInterface = BaseStrings.IsThisName(menuName, "Interface");
        }
        else
        {
          isInterface = false;
        }
        IEnumerator enu = MenuItemEx.GetEnumerator(menu);
        while (enu.MoveNext())
        {
          MenuItemEx item = (MenuItemEx) enu.Current;
          if (MenuItemEx.IsSeparator(item) == false)
          {
            SetPartNames(item.Name);
            if (isInterface)
            {
              // In the language menu, the one item checked is the one whose last name part equals
              // the current language.
              item.Checked = lastName == Strings.Language;
            }
            else
            {
              SetMenuState(item);
            }
          }
        }
        return;
}


  protected abstract void  ForPreferences();


  public static void  DefaultConfig()
{
        // After confirmation, LoadConfig(null) pushes a fresh default Config into AppConfig, then
        // the language and the quick settings are chosen again.
        if (Common.AskFor("Defaults"))
        {
          LoadConfig(null);
          MainForm.SelectLanguage();
          DefaultSettings(true);
        }
        return;
}


  public static void  DefaultSettings(bool quick = true)
{
        float val = AppSettings.CoverInHeight;
        // The proposal toggles between two proportions. A current value of 1.4 proposes 1.5, and
        // any other value, 1.5 included, proposes 1.4. The new value is stored only if the user
        // agrees.
        float next = val == 1.4f ? 1.5f : 1.4f;
        if (Common.AskFor(null, "Proportion", val, next, Common.GetArray("AutoCovers"), Common.GetArray("AutoAddCover")))
        {
          AppSettings.CoverInHeight = next;
        }
        AppSettings.FilmTitleInVideo = Common.AskFor(null, "ForVideo", null, null, Common.GetArray("ToBeSeen"), Common.GetArray("ToBeSeenFilm"));
        if (Program.WideScreen == false)
        {
          // Only a narrow screen forces the best view width to 312.
          AppSettings.BestViewWidth = 312;
        }
        string[] get = Common.GetArray("SaveCover", "FilmShort");
        AppSettings.InTomatoes = Common.AskFor("Ratings", "InTomatoes", null, null, get, get);
        if (quick)
        {
          MainForm.ShowQuickIn();
        }
        return;
}


  protected abstract void  SetMenuState(MenuItemEx menuItem);


  protected static void  LoadConfig()
{
        // The prefs filter index and folder are passed by ref, so the user's choice is remembered
        // in config; cancelling loads nothing.
        string path = GetOpenFilePath(ref config.PrefrFilterIndex, ref config.PrefrFolderIn);
        if (path != null)
        {
          LoadConfig(path);
        }
        return;
}


  /// <summary>
  /// A null path applies a new default Config and sets configOK. Otherwise the file loads into
  /// Config.Current, and a failed load returns early with configOK false and nothing applied.
  /// Non-null fields are then copied into AppConfig by name, the reverse of GetPreferences.
  /// </summary>
  protected static void  LoadConfig(string filePath)
{
        Config currentConfig;
        if ((configOK = filePath == null))
        {
          currentConfig = new Config();
        }
        else
        {
          currentConfig = Config.Current;
          if ((configOK = currentConfig.Load(filePath)) == false)
          {
            return;
          }
        }
        Strings.Language = currentConfig.Language;
        CallObject.ViewState = currentConfig.ViewState;
        IEnumerator enu = Reflected.GetFields(currentConfig);
        while (enu.MoveNext())
        {
          FieldInfo field = (FieldInfo) enu.Current;
          object val = field.GetValue(currentConfig);
          if (val != null)
          {
            AppConfig.SetData(field.Name, val);
          }
        }
        if (Common.IsEmpty(AppSettings.PersonInfo))
        {
          AppSettings.PersonInfo = Strings.GetItemText("PersonInfo");
        }
        if (InputLanguages.UseService)
        {
          // Colors are applied only when the first stored color is not Color.Empty, which treats
          // an unset array as no saved colors.
          if (currentConfig.InputColors[0].IsEmpty == false)
          {
            Arrays.Copy(currentConfig.InputColors, InputLanguages.UsedColors);
            InputLanguages.CollectColors(true);
          }
        }
        AppConfig.TestForValues();
        // Only a real file refreshes the open forms, and a file marked Partly also asks the quick
        // default questions.
        if (filePath != null)
        {
          BaseForm.RefreshForms();
          if (currentConfig.Partly)
          {
            DefaultSettings(true);
          }
        }
        return;
}


  /// <summary>
  /// Saves only after the form is created and when a path is given. AppConfig values are gathered
  /// first, derived forms then add their own, and the static config is written. Every exception is
  /// swallowed, so a failed save is silent.
  /// </summary>
  protected void  SaveConfig(string filePath)
{
        if (isCreated && filePath != null)
        {
          try
          {
            GetPreferences();
            ForPreferences();
            config.Save(filePath);
          }
          catch
          {
          }
        }
        return;
}


  public void  SavePreferences()
{
        SaveConfig(Paths.PreferencesPath);
        return;
}


  /// <summary>
  /// Skipped when running from removable media. The default file is the last segment of
  /// Options.BasePath plus ".reg" in the common folder; for example, a base path ending in "Movied"
  /// gives "Movied.reg". RegFilePath is updated to the chosen path before RegEdit runs, whether or
  /// not the export succeeds.
  /// </summary>
  public void  ExportRegFile()
{
        if (AppConfig.InRemovable == false)
        {
          Config config = Config.Current;
          string value = Common.IfEmpty(config.RegFilePath, Paths.GetCommonPath(System.IO.Path.GetFileName(Options.BasePath) + ".reg"));
          if (((value = GetSaveFilePath(value, config.StuffFilterIndex))) != null)
          {
            // /s runs RegEdit silently, and /e exports the HKEY_CURRENT_USER key under
            // Options.BasePath to the chosen file.
            if (Program.StartProcess("RegEdit.exe", $"/s /e \"{((config.RegFilePath = value))}\" \"HKEY_CURRENT_USER\\{Options.BasePath}\""))
            {
              ShowInfoItem("Done");
            }
          }
        }
        return;
}


  public void  ImportRegFile()
{
        if (AppConfig.InRemovable == false)
        {
          Config config = Config.Current;
          // The folder is local, so any change that GetOpenFilePath makes through ref is
          // discarded; the common app folder is the start each time.
          string folder = Paths.CommonAppFolder;
          string value = Common.IfEmpty(config.RegFilePath, Paths.GetCommonPath(System.IO.Path.GetFileName(Options.BasePath) + ".reg"));
          if (((value = GetOpenFilePath(ref config.StuffFilterIndex, ref folder, value))) != null)
          {
            // /s imports the chosen .reg file without RegEdit's confirmation prompt.
            if (Program.StartProcess("RegEdit.exe", $"/s \"{((config.RegFilePath = value))}\""))
            {
              ShowInfoItem("Done");
            }
          }
        }
        return;
}


  /// <summary>
  /// Synchronized on the instance. State changes only when the form is created and the request
  /// differs from inExiting. An exit request sets stopInTime to 3, and a cancellation sets it to 1.
  /// Otherwise the call returns !setExit; for example, SetExit(true) while already exiting returns
  /// false.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] protected bool  SetExit(bool setExit)
{
        if (isCreated && setExit != inExiting)
        {
          InTime.stopInTime = (setExit ? 3 : 1);
          isActive = setExit == false;
          return inExiting = setExit;
        }
        return setExit == false;
}


  protected override void  Dispose(bool disposing)
{
        if (disposing)
        {
          // Exit(false) runs only on explicit disposal, and it runs before the base form is
          // disposed.
          Exit(false);
        }
        base.Dispose(disposing);
        return;
}


  public static void  ShowInfoItem(string name)
{
        ShowInfoItem(name, null);
        return;
}


  public static void  ShowInfoItem(string name, object item)
{
        ShowInfoItem(name, item, null);
        return;
}


  public static void  ShowInfoText(string text)
{
        ShowInfoText(text, false);
        return;
}


  public static void  ShowInfoItem(string name, object item1, object item2)
{
        ShowInfoItem(name, item1, item2, false);
        return;
}


  /// <summary>
  /// A null name shows nothing. Text with a line break after its first character is cut at the
  /// first CR or LF through Common.Substring and ends with " …". A break at index 0, or no break at
  /// all, leaves the text whole.
  /// </summary>
  public static void  ShowInfoItem(string name, object item1, object item2, bool keep)
{
        if (name != null)
        {
          string text = Strings.GetForInfo(name, item1, item2);
          int atNL = text.IndexOfAny("\r\n".ToCharArray());
          if (atNL > 0)
          {
            text = Common.Substring(text, atNL) + " …";
          }
          ShowInfoText(text, keep);
        }
        return;
}


  public static void  ShowInfoData(string look, string name, object data)
{
        // The label comes from FileStrings when look is given; otherwise it is the name with
        // spaces inserted. The message is always kept.
        string text = Common.ForNext((look != null ? FileStrings.GetItemPart(look, name) : InName.InsertSpaces(name)), Strings.GetItem(data));
        ShowInfoText(text, true);
        return;
}


  /// <summary>
  /// Empty text schedules the current-info display immediately and raises showCurrent. For kept
  /// text, lastShown is MinValue during the StatusText write and the current time after it, so the
  /// setter can tell a kept message apart. Tabs become spaces.
  /// </summary>
  public static void  ShowInfoText(string text, bool keep)
{
        if (readyFor)
        {
          if (Common.IsEmpty(text))
          {
            SetShowCurrent(0);
            SetToShowCurrent();
          }
          else
          {
            if (keep)
            {
              lastShown = DateTime.MinValue;
            }
            TheForm.StatusText = text.Replace('\t', ' ');
            if (keep)
            {
              lastShown = DateTime.Now;
            }
          }
        }
        return;
}


  public static void  ShowCurrentInfo()
{
        // The current info is written only when no display is flagged or scheduled.
        if (readyFor && showCurrent == false && HasToShowCurrent == false)
        {
          TheForm.StatusText = TheForm.CurrentInfo;
        }
        return;
}


  /// <summary>
  /// Written only by ShowInfoText for kept messages, which bracket their write with MinValue and
  /// then the current time.
  /// </summary>
  protected static DateTime  lastShown;
  internal abstract  string CurrentInfo
{
get;
}


  internal abstract  string StatusText
{
get;
set;
}


  protected static EventCallback  setToShowCurrent;
  public static void  SetShowCurrent(int msec)
{
        // The delay is in milliseconds; SetShowCurrent(0), as ShowInfoText uses it, asks for the
        // earliest call.
        InTime.SetToCall(setToShowCurrent, msec, true, true);
        return;
}


  public static bool  HasToShowCurrent
{
get {
        // True while InTime still holds a pending call of the cached delegate.
        return ((InTime.FindToCall(setToShowCurrent) != null));
}
}


  public static void  SetToShowCurrent()
{
        // Only raises the flag. ShowCurrentInfo does nothing while it is set, and nothing in this
        // class clears it.
        showCurrent = true;
        return;
}


  protected static bool  showCurrent;
  internal static bool  returnFocus;
  protected static int  returnCount;
  /// <summary>
  /// Each call sets returnFocus and decrements the counter, and the method reschedules itself every
  /// 90 ms while the counter stays at zero or above. Starting from 7, it runs eight times, the
  /// counter ending at -1.
  /// </summary>
  public static void  SetToReturnFocus()
{
        returnFocus = true;
        if ((returnCount = returnCount - 1) >= 0)
        {
          InTime.SetToCall(SetToReturnFocus, 90);
        }
        return;
}


  public static void  SetReturnFocus()
{
        // A new sequence starts only while the form is active and no earlier sequence is still
        // counting.
        if (isActive && returnCount <= 0)
        {
          returnCount = 7;
          SetToReturnFocus();
        }
        return;
}


  public static string  GetOpenDBasePath()
{
        // The three database pickers share one filter index but remember separate folders.
        return GetOpenFilePath(ref config.DBaseFilterIndex, ref config.DBaseFolderIn);
}


  public static string  GetForImportPath()
{
        return GetOpenFilePath(ref config.DBaseFilterIndex, ref config.DBaseImportIn);
}


  public static string  GetForExportPath()
{
        return GetOpenFilePath(ref config.DBaseFilterIndex, ref config.DBaseExportIn);
}


  public static string  GetSaveSListPath()
{
        // The chosen path is written back into the config field, and a cancel leaves it unchanged.
        return GetSaveFilePath(ref config.SListFilePath, config.ListsFilterIndex);
}


  public static string  GetSavePrefrPath()
{
        return GetSaveFilePath(ref config.PrefrFilePath, config.PrefrFilterIndex);
}


  public static string  GetSaveDBasePath(ref string savePath)
{
        return GetSaveFilePath(ref savePath, config.DBaseFilterIndex);
}


  public static string  GetSaveFilePath(ref string filePath, int filterIndex)
{
        string file = GetSaveFilePath(filePath, filterIndex);
        if (file != null)
        {
          filePath = file;
        }
        return file;
}


  public static string  GetOpenFilePath(ref int filterIndex, ref string initialFolder)
{
        return GetOpenFilePath(ref filterIndex, ref initialFolder, null);
}


  /// <summary>
  /// Unless the path is on a CD-ROM, the dialog opens in the file's folder with only the name
  /// filled in. On a CD-ROM, the full path becomes the file name instead. Returns null on cancel.
  /// </summary>
  public static string  GetSaveFilePath(string filePath, int filterIndex)
{
        SaveFileDialog saveFileDialog = (SaveFileDialog) Local.GetFileDialog(false);
        string fileName = System.IO.Path.GetFileName(filePath);
        if (FileSystem.IsCDRomPath(filePath) == false)
        {
          saveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(filePath);
          filePath = fileName;
        }
        InputLanguages.SetFromContent(fileName);
        saveFileDialog.FilterIndex = filterIndex;
        saveFileDialog.FileName = filePath;
        if (saveFileDialog.ShowDialog() != DialogResult.OK)
        {
          return null;
        }
        return saveFileDialog.FileName;
}


  /// <summary>
  /// With a file path, the registry friendly name (which may also rewrite filePath) is shown in
  /// brackets in the title. The start folder is the file's folder when its drive is ready, else
  /// initialFolder, walked up to an existing ancestor. A drive that is not ready falls back to
  /// AnyFileFolder.
  /// </summary>
  public static string  GetOpenFilePath(ref int filterIndex, ref string initialFolder, string filePath)
{
        OpenFileDialog openFileDialog = (OpenFileDialog) Local.GetFileDialog(true);
        openFileDialog.FilterIndex = filterIndex;
        string dirPath = initialFolder;
        if (Common.IsEmpty(filePath) == false)
        {
          string friendName = InRegistry.GetFriendName(ref filePath);
          string fileName = System.IO.Path.GetFileName(filePath);
          InputLanguages.SetFromContent(fileName);
          openFileDialog.FileName = fileName;
          if (FileSystem.DriveIsReady(filePath))
          {
            dirPath = System.IO.Path.GetDirectoryName(filePath);
          }
          if (fileName.StartsWith(friendName) == false)
          {
            fileName = Common.ForNext(fileName, friendName);
          }
          openFileDialog.Title = Common.Spaced(openFileDialog.Title, Common.SetInSquare(fileName));
        }
        if (FileSystem.DriveIsReady(dirPath))
        {
          while (System.IO.Directory.Exists(dirPath) == false)
          {
            dirPath = System.IO.Path.GetDirectoryName(dirPath);
          }
        }
        else
        {
          dirPath = null;
        }
        openFileDialog.InitialDirectory = Common.IfEmpty(dirPath, config.AnyFileFolder);
        filePath = null;
        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
          // After OK, the filter index and folder are returned by ref, except for CD-ROM paths.
          // AnyFileFolder is remembered only when no start folder was known.
          filterIndex = openFileDialog.FilterIndex;
          filePath = openFileDialog.FileName;
          if (FileSystem.IsCDRomPath(filePath) == false)
          {
            initialFolder = System.IO.Path.GetDirectoryName(filePath);
            if (Common.IsEmpty(dirPath))
            {
              config.AnyFileFolder = initialFolder;
            }
          }
        }
        // The file name is cleared so the dialog from Local.GetFileDialog opens without it next
        // time.
        openFileDialog.FileName = null;
        return filePath;
}


  public static string  GetFolder(ref string folderPath, string name)
{
        return GetFolder(ref folderPath, false, name);
}


  public static string  GetFolder(ref string folderPath, bool canNew)
{
        return GetFolder(ref folderPath, canNew, "SetFolder");
}


  /// <summary>
  /// An invalid path is replaced by null so the dialog opens at its default. The description comes
  /// from the message named by name, filled with the path. On OK, the selection is stored in
  /// folderPath and returned; cancel returns null and leaves folderPath as adjusted here.
  /// </summary>
  public static string  GetFolder(ref string folderPath, bool canNew, string name)
{
        FolderBrowserDialog folderBrowserDialog = folderBrowser;
        if (Paths.IsValidPath(folderPath, true))
        {
          if (canNew)
          {
            Paths.TestForFolder(folderPath);
          }
        }
        else
        {
          folderPath = null;
        }
        folderBrowserDialog.SelectedPath = folderPath;
        folderBrowserDialog.ShowNewFolderButton = canNew;
        folderBrowserDialog.Description = Strings.GetMessage(name, folderPath);
        if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
        {
          return null;
        }
        return ((folderPath = folderBrowserDialog.SelectedPath));
}


  /// <summary>
  /// SetPartNames("") reads the current modifier keys, so every flag is reset after it. nextControl
  /// and fromAnyMenu must be cleared here because SetPartNames only ORs into them.
  /// </summary>
  protected override void  ClearState()
{
        base.ClearState();
        menuItem = null;
        SetPartNames("");
        fromToolBar = false;
        fromAnyMenu = false;
        alternative = false;
        shiftValues = false;
        withControl = false;
        toolControl = false;
        menuControl = false;
        nextControl = false;
        byShiftCtrl = false;
        withCtrlAlt = false;
        return;
}


  /// <summary>
  /// Splits a command or item name into parts with BaseStrings. A name without parts becomes
  /// lastName, with the other parts empty. Key state is then turned into context flags; for
  /// example, Ctrl+Shift on a menu item sets withControl, menuControl, nextControl and byShiftCtrl.
  /// </summary>
  protected static void SetPartNames(string name)
{
        string prev;
        thisName = name;
        if (BaseStrings.HasNameParts(name))
        {
          baseName = BaseStrings.BaseName(name);
          nextName = BaseStrings.NextName(name);
          prevName = BaseStrings.PrevName(name);
          lastName = BaseStrings.LastName(name);
          prevLast = BaseStrings.LastName(prevName);
        }
        else
        {
          lastName = name;
          prev = "";
          prevLast = prev;
          prevName = prev;
          nextName = prev;
          baseName = prev;
        }
        parentMenu = (menuItem != null ? menuItem.Parent : null);
        menuName = (parentMenu != null ? parentMenu.Name : "");
        if (BaseStrings.HasNameParts(menuName))
        {
          menuPrev = BaseStrings.PrevName(menuName);
          menuLast = BaseStrings.LastName(menuName);
        }
        else
        {
          menuLast = menuName;
          menuPrev = "";
        }
        alternative = Common.IsAlt;
        shiftValues = Common.IsShift;
        withControl = Common.IsControl;
        fromToolBar = baseName == "MainTool";
        fromAnyMenu = fromAnyMenu || Common.HasInString(baseName, "Menu");
        toolControl = fromToolBar && withControl;
        menuControl = fromAnyMenu && withControl;
        // nextControl stays true for later calls, such as the items of a popup, until ClearState
        // resets it.
        byShiftCtrl = (nextControl |= toolControl || menuControl) && shiftValues;
        withCtrlAlt = nextControl && alternative;
        return;
}


  protected static string  thisName;
  protected static string  baseName;
  protected static string  nextName;
  protected static string  lastName;
  protected static string  prevName;
  protected static string  prevLast;
  protected static string  menuName;
  protected static string  menuPrev;
  protected static string  menuLast;
  protected static bool  fromToolBar;
  protected static bool  fromAnyMenu;
  protected static bool  alternative;
  protected static bool  shiftValues;
  protected static bool  withControl;
  public static bool  menuControl;
  protected static bool  toolControl;
  protected static bool  nextControl;
  protected static bool  byShiftCtrl;
  protected static bool  withCtrlAlt;
  /// <summary>
  /// The base version only records the part names and reports the command as unhandled; derived
  /// forms handle the commands.
  /// </summary>
  protected virtual bool  ProcessCommand(string name)
{
        SetPartNames(name);
        return false;
}


  /// <summary>
  /// One folder dialog is created in the static constructor and reused by every GetFolder call.
  /// </summary>
  private static FolderBrowserDialog  folderBrowser;
}
