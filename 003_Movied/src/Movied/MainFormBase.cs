/*
 * Holds the main form's static state and services: moving settings between Config fields and
 * AppSettingsBase, menu handling, status-bar messages, and file and folder dialogs. Init copies
 * the current settings into Config.Current, then loads the preferences file or offers a .cfg file,
 * and may start the splash screen on a thread. The menu handlers pass item names to SetPartNames,
 * which splits them into parts and turns the held modifier keys into flags for ProcessCommand
 * overrides; ClearState resets them. Status text reaches TheForm.StatusText only once readyFor is
 * set, and InTime timers bring back the current info.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;



	/// <summary>
	/// Provides the base class for the main form.
	/// </summary>
	internal abstract class MainFormBase : SettingsForm
	{
		/// <summary>
		/// The status helpers below use this only after readyFor is true.
		/// </summary>
		public static MainForm TheForm;

		internal static bool readyFor;
		protected static bool configOK;
		/// <summary>
		/// Set to Config.Current whenever ConfigChanged fires. The dialog helpers pass its folder
		/// and filter fields by ref, so the user's choices are kept.
		/// </summary>
		protected static Config config;

		protected static Menu parentMenu;
		protected static bool menuIsItem;
		protected static MenuItemEx menuItem;

		public static bool isActive;
		protected static bool isCreated;
		protected static bool inExiting;

		protected static DateTime lastShown;

		/// <summary>
		/// SetShowCurrent schedules this same delegate, and HasToShowCurrent looks it up.
		/// </summary>
		protected static EventCallback setToShowCurrent;

		internal static bool returnFocus;

		protected static bool showCurrent;
		/// <summary>
		/// Counts down the remaining retries of SetToReturnFocus; SetReturnFocus restarts it at 5.
		/// </summary>
		protected static int returnCount;

		protected static string thisName;
		protected static string baseName;
		protected static string nextName;
		protected static string lastName;
		protected static string prevName;
		protected static string prevLast;
		protected static string menuName;
		protected static string menuPrev;
		protected static string menuLast;

		/// <summary>
		/// SetPartNames computes these flags and ClearState resets them. nextControl and
		/// fromAnyMenu stay set between SetPartNames calls.
		/// </summary>
		protected static bool fromToolBar;
		protected static bool fromAnyMenu;
		protected static bool alternative;
		protected static bool shiftValues;
		protected static bool withControl;

		public static bool menuControl;
		protected static bool toolControl;
		protected static bool nextControl;
		protected static bool byShiftCtrl;
		protected static bool withCtrlAlt;

		/// <summary>
		/// Sets the full status text.
		/// </summary>
		internal abstract string FullStatusText
		{
			set;
		}

		/// <summary>
		/// Gets the current information text.
		/// </summary>
		internal abstract string CurrentInfo
		{
			get;
		}

		/// <summary>
		/// Gets or sets the status text.
		/// </summary>
		internal abstract string StatusText
		{
			get;
			set;
		}

		protected abstract void SetMenuItemState(MenuItemEx menuItem);

		/// <summary>
		/// The handlers are attached before the Config is created, so a ConfigChanged raised during
		/// that creation already updates config.
		/// </summary>
		static MainFormBase()
		{
			ExtendedForm.EditItemText += EditItemText;
			Config.ConfigChanged += ConfigChanged;

			new Config();

			setToShowCurrent = SetToShowCurrent;
		}
		/// <summary>
		/// Settings are copied into Config.Current first, so without a preferences file
		/// config.Language comes from the current settings. Always returns true.
		/// </summary>
		public static bool Init()
		{
			GetPreferences();

			if (File.Exists(Paths.PreferencesPath))
			{
				LoadConfig(Paths.PreferencesPath);
			}
			else
			{
				Strings.Language = config.Language;

				// The question is asked only when the common folder holds at least one .cfg file.
				if (Paths.GetFileCount(Paths.CommonAppFolder, "*.cfg") > 0 && Common.AskFor("LoadFile"))
				{
					LoadConfigFile();
				}
			}

			if (Program.LargeFonts)
			{
				// Large tool images need large fonts, the LargeTools setting and visual styles;
				// otherwise small ones are used.
				bool wanted = AppSettingsBase.LargeTools &&
					Application.RenderWithVisualStyles;

				Program.LargeTools = wanted;
				Program.SmallTools = !wanted;
			}
			AppSettingsBase.SetSystemColors(true);

			if (AppSettings.ShowIntroForm)
			{
				// The splash is shown only if a configuration was loaded or the database file
				// exists.
				if (configOK || File.Exists(config.DatabasePath))
				{
					Threading.RunInThread(ShowSplash);
				}
			}

			MenuItemEx.CheckImage = Resources.GetBitmap("MenuCheck");

			Threading.RunInThread(OpenListForm.PepareNames);

			FileSystem.Reset (true); //to get the CD drive name
			return true;
		}
		/// <summary>
		/// Uses the last cover if that option is on and the file exists; File.Exists(null) is
		/// false. Otherwise it picks a random image from the "Covers" stuff folder, or from the
		/// cover input folder when that gives none.
		/// </summary>
		public static void ShowSplash()
		{
			Config config = Config.Current;

			string splashPath = AppSettings.ShowLastCover ? config.LastCoverPath : null;

			if (!File.Exists(splashPath))
			{
				string[] filePaths = Database.GetImageFiles
					(config.GetStuffFolder("Covers"));

				if (Common.IsEmpty(filePaths))
				{
					filePaths = Database.GetImageFiles(config.CoverFolderIn);
				}
				int count = filePaths.Length;

				if (count > 0)
				{
					splashPath = filePaths [Randoms.NextExclude(count)];
				}
			}
			// >= binds tighter than ==, so the flag is true when LargeIntro differs from "screen
			// at least 900 high". For example, LargeIntro true gives true at height 768 and false
			// at 1080.
			SplashForm.ShowSplash(splashPath, !(AppSettings.LargeIntro ==
				Program.ScreenHeight >= 900));
		}
		private static void ConfigChanged() //to get from DatabaseSessions
		{
			config = Config.Current;
		}
		/// <summary>
		/// The reverse of LoadConfig: each field from Reflected.GetFields takes the AppSettingsBase
		/// value stored under its name, and fields with no stored value keep theirs.
		/// </summary>
		protected static void GetPreferences()
		{
			Config config = Config.Current;

			config.Language = Strings.Language;

			config.ViewState = CallObject.ViewState;

			if (InputLanguageService.UseService)
			{
				InputLanguageService.CollectColors(false);
				ArrayService.Copy (InputLanguageService.UsedColors,
					config.InputColors);
			}
			IEnumerator fields = Reflected.GetFields(config);

			while (fields.MoveNext())
			{
				FieldInfo field = (FieldInfo)fields.Current;
				object setting = AppSettingsBase.GetData(field.Name);

				if (setting != null)
				{
					field.SetValue(config, setting);
				}
			}
		}
		protected MainFormBase() : base("Movied")
		{
			ResizeRedraw = false;
			KeyPreview = true; //to manage from the keyboard

			ClearState();
		}
		/// <summary>
		/// True for this form's main menu, a context menu of this form, or a menu whose base name
		/// is MainMenu or FormMenu; &amp;&amp; binds before ||.
		/// </summary>
		private bool IsThisMenu(Menu menu)
		{
			string menuName = BaseStrings.BaseName (menu.Name);

			return Menu != null && menu.GetMainMenu() == Menu ||
				MenuItemEx.GetForm (menu) == this || //contextMenu
				menuName == "MainMenu" || menuName == "FormMenu";
		}
		/// <summary>
		/// Returns false when label editing is off, or when an edit was declined outside copy mode.
		/// Otherwise it returns true, even when neither mode is set or an exception is swallowed.
		/// </summary>
		public static bool EditItemText(object sender)
		{
			if (!AppSettingsBase.EditLabel) return false;

			try
			{
				Control Ctrl = (Control)sender;
				bool inCopyMode = AppSettingsBase.InCopyMode;

				if (inCopyMode)
				{
					CopyToClipboard(Ctrl.Text);
				}
				if (AppSettingsBase.InEditMode &&
					!EditLabelForm.EditLabel(null, Ctrl) && !inCopyMode)
				{
					return false;
				}
			}
			catch {}
			return true;
		}
		/// <summary>
		/// Follows the same rules as EditItemText; MenuChosen runs the command only when this
		/// returns false.
		/// </summary>
		public static bool EditMenuItem(MenuItemEx menuItem)
		{
			if (!AppSettingsBase.EditLabel) return false;

			try
			{
				bool inCopyMode = AppSettingsBase.InCopyMode;

				if (inCopyMode)
				{
					CopyToClipboard(menuItem.Text);
				}
				if (AppSettingsBase.InEditMode &&
					!EditLabelForm.EditLabel(menuItem, null) && !inCopyMode)
				{
					return false;
				}
			}
			catch {}
			return true;
		}
		public static void CopyToClipboard(string item)
		{
			if (Common.SetToClipboard(item))
			{
				ShowInfoItem("IsCopied", item);
			}
		}
		/// <summary>
		/// fromAnyMenu is raised first so that SetPartNames, reached through ProcessCommand, treats
		/// the command as coming from a menu.
		/// </summary>
		protected void MenuChosen(object sender)
		{
			fromAnyMenu = true;
			menuItem = (MenuItemEx)sender;

			if (!EditMenuItem(menuItem) && IsThisMenu (menuItem))
			{
				ProcessCommand (menuItem.Name);
			}
			fromAnyMenu = false;
		}
		/// <summary>
		/// Menus of other forms only get a placeholder name. For a named context menu, its help or
		/// path text goes to the status bar unless it is empty or equals the name. Each item's
		/// names are then set before its state: on the "Interface" menu, the item whose last name
		/// part is the current language is checked.
		/// </summary>
		protected virtual void MenuPopup(object sender)
		{
			Menu menu = (Menu)sender;

			if (!IsThisMenu (menu))
			{
				SetPartNames("SomeMenu"); //to be determined later

				return;
			}
			// This local menuName hides the static field of the same name.
			string menuName = menu.Name, menuText, menuHelp, menuPath;

			if (menuName != null && menu is ContextMenu)
			{
				Strings.GetMenuItem(menuName, out menuHelp, out menuPath);

				menuText = Common.IfEmpty (menuPath, menuHelp);

				if (!Common.IsEmpty(menuText) && menuText != menuName)
				{
					FullStatusText = menuText;
				}
			}
			bool onTopStripe = false;

			if (menuIsItem = !(menu as MenuItemEx == null))
			{
				onTopStripe = BaseStrings.IsThisName (menuName, "Interface");
			}
			IEnumerator controls = MenuItemEx.GetEnumerator(menu);

			while (controls.MoveNext())
			{
				MenuItemEx control = (MenuItemEx)controls.Current;

				if (MenuItemEx.IsSeparator(control))
				{
					continue;
				}
				SetPartNames (control.Name);

				if (onTopStripe)
				{
					control.Checked = lastName == Strings.Language;
				}
				else
				{
					SetMenuItemState(control);
				}
			}
		}
		protected virtual void MenuSelected(object sender)
		{
			MenuItemEx menuItem = (MenuItemEx)sender;

			SetPartNames(menuItem.Name);

			FullStatusText = GetMenuHelpText(menuItem);
		}
		protected virtual string GetMenuHelpText(MenuItemEx menuItem)
		{
			return menuItem.HelpText;
		}
		public static void DefaultConfig()
		{
			if (Common.AskFor("Defaults"))
			{
				LoadConfig(null);
				MainForm.SelectLanguage();
				DefaultSettings(true);
			}
		}
		/// <summary>
		/// The offered proportion toggles: a CoverInHeight of 1.4 proposes 1.5, and any other value
		/// proposes 1.4. It is stored only if accepted, the other answers are stored directly, and
		/// non-wide screens get a BestViewWidth of 312.
		/// </summary>
		public static void DefaultSettings(bool quick)
		{
			float height = AppSettings.CoverInHeight;
			float factor = height == 1.4F ? 1.5F : 1.4F;

			if (Common.AskFor(null, "Proportion", height, factor,
			    Common.GetArray("AutoCovers"),
				Common.GetArray("AutoAddCover")))
			{
				AppSettings.CoverInHeight = factor;
			}
			AppSettings.FilmTitleInVideo = Common.AskFor (null, "ForVideo", null, null,
				Common.GetArray("ToBeSeen"),
				Common.GetArray("ToBeSeenFilm"));

			if (!Program.WideScreen)
			{
				AppSettings.BestViewWidth = 312;
			}
			string[] ScriptCover = Common.GetArray("SaveCover", "FilmShort");
			AppSettings.InTomatoes = Common.AskFor("Ratings", "InTomatoes", null, null,
				ScriptCover, ScriptCover);

			if (quick)
			{
				MainForm.ShowQuickIn();
			}
		}
		protected static void LoadConfigFile()
		{
			string cfgPath = GetOpenFilePath(ref config.PrefrFilterIndex,
				ref config.PrefrFolderIn);

			if (cfgPath != null)
			{
				LoadConfig(cfgPath);
			}
		}
		/// <summary>
		/// A null path starts from a new default Config and counts as success. A file is loaded
		/// into Config.Current, and a failed load returns before any setting changes. Each non-null
		/// field is then copied into AppSettingsBase under its name.
		/// </summary>
		protected static void LoadConfig(string filePath)
		{
			Config Prefer;

			if (configOK = filePath == null)
			{
				Prefer = new Config ();
			}
			else
			{
				Prefer = Config.Current;

				if (!(configOK = Prefer.Load (filePath))) return;
			}
			Strings.Language = Prefer.Language;

			CallObject.ViewState = Prefer.ViewState;

			IEnumerator fields = Reflected.GetFields(Prefer);

			while (fields.MoveNext())
			{
				FieldInfo field = (FieldInfo)fields.Current;
				object setting = field.GetValue(Prefer);

				if (setting != null)
				{
					AppSettingsBase.SetData(field.Name, setting);
				}
			}
			if (Common.IsEmpty (AppSettings.PersonInfo))
			{
				AppSettings.PersonInfo = Strings.GetItemText("PersonInfo");
			}
			if (InputLanguageService.UseService &&
				!Prefer.InputColors[0].IsEmpty) //if set
			{
				ArrayService.Copy (Prefer.InputColors,
					InputLanguageService.UsedColors);

				InputLanguageService.CollectColors(true);
			}
			AppSettingsBase.TestForValues();

			if (filePath != null) //config not default
			{
				ExtendedForm.ApplyFormsLanguage();

				if (Prefer.SetBreaking) DefaultSettings(true);
			}
		}
		/// <summary>
		/// Does nothing before the form is created or without a path. Settings are gathered,
		/// derived forms add theirs through CollectPreferences, and config is saved; any exception
		/// is swallowed.
		/// </summary>
		protected void SaveConfig(string filePath)
		{
			if (isCreated && filePath != null)
			{
				try
				{
					GetPreferences();
					CollectPreferences();

					config.Save(filePath);
				}
				catch {}
			}
		}
		public void SaveThePreferences()
		{
			SaveConfig(Paths.PreferencesPath);
		}
		protected virtual void CollectPreferences() {}
		/// <summary>
		/// Skipped when InRemovable is set. The default file is named after the last part of
		/// Options.BasePath, so "A\\B" gives "B.reg". RegEdit /s /e silently exports that key under
		/// HKEY_CURRENT_USER, and the path is stored in config.RegFilePath before RegEdit starts.
		/// </summary>
		public void ExportRegFile()
		{
			if (!AppSettingsBase.InRemovable)
			{
				Config config = Config.Current;

				string regPath = Common.IfEmpty(config.RegFilePath,
					Paths.GetCommonPath(Path.GetFileName(Options.BasePath) + ".reg"));

				regPath = GetSaveFilePath(regPath, config.StuffFilterIndex);

				if (regPath != null)
				{
					if (Program.StartProcess("RegEdit.exe", string.Format
					    ("/s /e \"{0}\" \"{1}\"", config.RegFilePath =
						regPath, "HKEY_CURRENT_USER\\" + Options.BasePath)))
					{
						ShowInfoItem("Done");
					}
				}
			}
		}
		/// <summary>
		/// The start folder is a local copy of the common app folder, so no config folder changes.
		/// RegEdit /s silently merges the chosen file.
		/// </summary>
		public void ImportRegFile()
		{
			if (!AppSettingsBase.InRemovable)
			{
				Config config = Config.Current;

				string commonFolder = Paths.CommonAppFolder;
				string regPath = Common.IfEmpty(config.RegFilePath,
					Paths.GetCommonPath(Path.GetFileName(Options.BasePath) + ".reg"));

				regPath = GetOpenFilePath(ref config.StuffFilterIndex,
					ref commonFolder, regPath);

				if (regPath != null)
				{
					if (Program.StartProcess ("RegEdit.exe", string.Format
						("/s \"{0}\"", config.RegFilePath = regPath)))
					{
						ShowInfoItem ("Done");
					}
				}
			}
		}
		/// <summary>
		/// Synchronized locks on the instance. If the form exists and the state changes, the new
		/// state is stored and setExit is returned; otherwise the result is !setExit. So a call
		/// with true returns true only when it actually switches into exiting.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected bool SetExitSignal(bool setExit)
		{
			if (isCreated && setExit != inExiting)
			{
				InTime.stopInTime = setExit ? 3 : 1;
				isActive = !setExit;
				inExiting = setExit;

				return setExit;
			}
			return !setExit;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing) Exit (false);

			base.Dispose(disposing); //important
		}
		public static void ShowInfoItem(string name)
		{
			ShowInfoItem(name, null);
		}

		public static void ShowInfoItem(string name, object item)
		{
			ShowInfoItem(name, item, null);
		}
		public static void ShowInfoText(string text)
		{
			ShowInfoText(text, false);
		}

		public static void ShowInfoItem(string name, object item1, object item2)
		{
			ShowInfoItem (name, item1, item2, false); //when from Menu
		}
		/// <summary>
		/// A null name shows nothing. A text with a line break is cut at its first CR or LF through
		/// Common.Substring and gets " …"; a break at index 0 leaves the text whole.
		/// </summary>
		public static void ShowInfoItem(string name, object item1, object item2, bool keep)
		{
			if (name != null)
			{
				string text = Strings.GetInfoItem(name, item1, item2);
				int i = text.IndexOfAny("\r\n".ToCharArray());

				if (i > 0) //cut if long message
				{
					text = Common.Substring(text, i) + " …";
				}
				ShowInfoText(text, keep);
			}
		}
		public static void ShowInfoData(string look, string name, object data)
		{
			// The label is the name with spaces inserted when look is null, otherwise the part
			// looked up under look. It is joined with the data and shown with keep set.
			ShowInfoText(Common.ForNext (look == null ?
				CommonName.InsertSpaces(name) :
				FileStrings.GetItemPart(look, name),
					Strings.GetItem(data)), true);
		}
		/// <summary>
		/// Empty text does not blank the bar: it schedules an immediate show-current call and sets
		/// showCurrent. Tabs become spaces. With keep, lastShown is MinValue while StatusText is
		/// set and the current time afterwards.
		/// </summary>
		public static void ShowInfoText(string text, bool keep)
		{
			if (readyFor) //no initial values shown if opened a list from itself
			{
				if (Common.IsEmpty(text)) //not showing a blank text
				{
					SetShowCurrent(0);

					SetToShowCurrent();
				}
				else
				{
					if (keep) lastShown = DateTime.MinValue;

					TheForm.StatusText = text.Replace('\t', ' ');

					if (keep) lastShown = DateTime.Now;
				}
			}
		}
		public static void ShowCurrentInfo()
		{
			if (readyFor && !showCurrent &&
			    !HasToShowCurrent)
			{
				TheForm.StatusText = TheForm.CurrentInfo;
			}
		}
		public static void SetShowCurrent(int msec)
		{
			InTime.SetToCall(setToShowCurrent, msec, true, true); //last - for replace
		}
		public static bool HasToShowCurrent
		{
			get {return InTime.FindToCall(setToShowCurrent) != null;}
		}
		public static void SetToShowCurrent() //manually to show
		{
			showCurrent = true;
		}
		/// <summary>
		/// Each call sets returnFocus and, while returnCount was at least 0 before its decrement,
		/// schedules itself again in 90 ms. Starting from SetReturnFocus's 5, this gives seven
		/// calls with six reschedules, leaving returnCount at -2.
		/// </summary>
		public static void SetToReturnFocus()
		{
			returnFocus = true;

			if ((returnCount--) >= 0) //limitation
			{
				InTime.SetToCall(SetToReturnFocus, 90);
			}
		}
		public static void SetReturnFocus()
		{
			if (isActive && returnCount <= 0)
			{
				returnCount = 5;

				SetToReturnFocus();
			}
		}
		/// <summary>
		/// These wrappers pass config fields by ref, so the filter and folder chosen in the dialog
		/// are written back into config.
		/// </summary>
		public static string GetOpenDBasePath()
		{
			return GetOpenFilePath(ref config.DBaseFilterIndex,
				ref config.DBaseFolderIn);
		}
		public static string GetForImportPath()
		{
			return GetOpenFilePath(ref config.DBaseFilterIndex,
				ref config.DBaseImportIn);
		}
		public static string GetForExportPath()
		{
			return GetOpenFilePath(ref config.DBaseFilterIndex,
				ref config.DBaseExportIn);
		}
		public static string GetSaveSListPath()
		{
			return GetSaveFilePath(ref config.SListFilePath,
				config.ListsFilterIndex);
		}
		public static string GetSavePrefrPath()
		{
			return GetSaveFilePath(ref config.PrefrFilePath,
				config.PrefrFilterIndex);
		}
		public static string GetSaveDBasePath(ref string savePath)
		{
			return GetSaveFilePath (ref savePath, config.DBaseFilterIndex);
		}
		public static string GetSaveFilePath(ref string filePath, int filterIndex)
		{
			string savePath = GetSaveFilePath (filePath, filterIndex);

			if (savePath != null)
			{
				filePath = savePath;
			}
			return savePath;
		}
		public static string GetOpenFilePath(ref int filterIndex, ref string initialFolder)
		{
			return GetOpenFilePath(ref filterIndex, ref initialFolder, null);
		}
		/// <summary>
		/// For a path not on a CD drive, the dialog starts in its folder with only the file name.
		/// On a CD drive the full path is given as the file name. Returns null on cancel.
		/// </summary>
		public static string GetSaveFilePath(string filePath, int filterIndex)
		{
			SaveFileDialog fileDialog = (SaveFileDialog)Local.GetFileDialog(false);
			string fileName = Path.GetFileName(filePath);

			if (!FileSystem.IsCDRomDrive(filePath))
			{
				fileDialog.InitialDirectory = Path.GetDirectoryName(filePath);
				filePath = fileName;
			}
			InputLanguageService.SetFromContent(fileName);

			fileDialog.FilterIndex = filterIndex;
			fileDialog.FileName = filePath;

			if (fileDialog.ShowDialog() != DialogResult.OK)
			{
				return null;
			}
			return fileDialog.FileName;
		}
		public static string GetOpenFilePath(ref int filterIndex, ref string initialFolder, string filePath)
		{
			OpenFileDialog fileDialog = (OpenFileDialog)Local.GetFileDialog(true);

			fileDialog.FilterIndex = filterIndex;

			string initialPart = initialFolder;

			// GetProgramFriendName may rewrite the given path. Its file name, with the returned
			// banner added when it does not already start with it, goes into the title in square
			// brackets. An existing file is preselected and its folder is used.
			if (!Common.IsEmpty(filePath))
			{
				string banner = RegistryService.GetProgramFriendName(ref filePath);
				string fileName = Path.GetFileName(filePath);

				InputLanguageService.SetFromContent(fileName);

				if (File.Exists(filePath))
				{
					fileDialog.FileName = fileName;
					initialPart = Path.GetDirectoryName(filePath);
				}

				if (!fileName.StartsWith(banner))
				{
					fileName = Common.ForNext (fileName, banner);
				}
				fileDialog.Title = Common.Spaced
					(fileDialog.Title, Common.SetInSquare (fileName));
			}
			// On a ready drive the start folder moves up to its nearest existing parent; otherwise
			// it is dropped and AnyFileFolder is used.
			if (FileSystem.DriveIsReady(initialPart)) //CD-ROM fix
			{
				while (!Directory.Exists(initialPart))
				{
					initialPart = Path.GetDirectoryName(initialPart);
				}
			}
			else
			{
				initialPart = null;
			}
			fileDialog.InitialDirectory = Common.IfEmpty(initialPart, config.AnyFileFolder);
			filePath = null; //keep if any error

			// On OK the filter index is written back, and so is the folder unless it is on a CD
			// drive. AnyFileFolder is remembered only when there was no start folder. Cancel
			// returns null and leaves the ref values unchanged.
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{
				filterIndex = fileDialog.FilterIndex;
				filePath = fileDialog.FileName;

				if (!FileSystem.IsCDRomDrive(filePath))
				{
					initialFolder = Path.GetDirectoryName(filePath);

					if (Common.IsEmpty(initialPart))
					{
						config.AnyFileFolder = initialFolder;
					}
				}
			}
			fileDialog.FileName = null;

			return filePath;
		}
		public static string RequestForFolder(ref string folderPath, string name)
		{
			return RequestForFolder(ref folderPath, false, name);
		}
		public static string RequestForFolder(ref string folderPath, bool canNew)
		{
			return RequestForFolder(ref folderPath, canNew, "SetFolder");
		}
		/// <summary>
		/// An invalid path is cleared, so both the browser and the message get null; with canNew
		/// the folder goes to Paths.TestForFolder. folderPath changes only on OK.
		/// </summary>
		public static string RequestForFolder(ref string folderPath, bool canNew, string name)
		{
			if (!Paths.IsValidFilePath (folderPath, true)) //may be relative
			{
				folderPath = null;
			}
			else if (canNew)
			{
				Paths.TestForFolder(folderPath);
			}
			FolderBrowserDialog folderBrowser = Local.FolderBrowser;

			folderBrowser.SelectedPath = folderPath;
			folderBrowser.ShowNewFolderButton = canNew;
			folderBrowser.Description = Strings.GetMessage(name, folderPath);

			if (folderBrowser.ShowDialog() != DialogResult.OK)
			{
				return null;
			}
			return folderPath = folderBrowser.SelectedPath;
		}
		/// <summary>
		/// menuItem is cleared before SetPartNames so the parent menu names come out empty.
		/// SetPartNames also recomputes the flags from the keys held now, so every flag is reset
		/// after it, including the sticky nextControl.
		/// </summary>
		protected override void ClearState()
		{
			base.ClearState();

			menuItem = null;

			SetPartNames("");
			fromToolBar = false;
			fromAnyMenu = false;
			alternative = false; //Alt+, or RightCtrl+
			shiftValues = false; //reverses ShowRated by Shift
			withControl = false; //reverse values for some controls
			toolControl = false;
			menuControl = false;
			nextControl = false; //together with shift(Shift+Ctrl+,)
			byShiftCtrl = false;
			withCtrlAlt = false;
		}
		/// <summary>
		/// Sets the part names.
		/// </summary>
		protected static void SetPartNames(string name)
		{
			thisName = name;

			// A name with parts is split into base, next, previous and last parts. Any other name
			// is kept whole as lastName and the rest are blanked, so fromToolBar stays false.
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
				prevLast =
				prevName =
				nextName =
				baseName = "";
			}

			// The menu names come from the parent of menuItem, the last chosen item, not from
			// name.
			parentMenu = menuItem != null ? menuItem.Parent : null;
			menuName = parentMenu != null ? parentMenu.Name : "";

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
			// For example, Ctrl+Shift on a "MainTool" button sets toolControl, nextControl and
			// byShiftCtrl.
			fromAnyMenu = fromAnyMenu || Common.HasInString(baseName, "Menu");

			toolControl = fromToolBar && withControl;
			menuControl = fromAnyMenu && withControl;
			nextControl = nextControl || toolControl || menuControl;
			byShiftCtrl = nextControl && shiftValues;
			withCtrlAlt = nextControl && alternative;
		}
		/// <summary>
		/// The base only records the name parts and returns false; derived forms override it.
		/// </summary>
		protected virtual bool ProcessCommand(string name)
		{
			SetPartNames (name);
			return false;
		} //in some Forms
	}
