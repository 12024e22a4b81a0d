using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;


#pragma warning disable CA1416

/// <summary>
/// Form for main window
/// </summary>
partial class MainForm : MainBase
{
	#region editcards
	/// <summary>
	///  Import opened or dropped paths by their file types
	/// </summary>
	/// <param name="paths">Paths of files and folders to import</param>
	void ImportPaths(string[] paths)
	{
		// Clear first so a drag from our own list, or a run with nothing deferred, leaves no
		// earlier deferred paths behind.
		importPaths = null;
		bool withData = DataIsReady;
		// A drag that started in one of our own lists and dropped back on the form imports
		// nothing.
		if (ViewList.inDragFrom)
			return;

		// With no database open there is nowhere to put films, videos or covers, so those paths
		// are kept and handed back through importPaths. Config and database paths still run at
		// once.
		ArrayList others = withData ? null : new ArrayList();
		int pathsCount;
		// many stays set for the whole loop so the per-file steps can tell a batch from a single
		// open. It is reset before the method returns.
		if ((many = (pathsCount = paths.Length) > 1))
			Array.Sort(Paths.GetFileNames(paths), paths);
		foreach (string currentPath in paths)
		{
			int index;
			// Unknown types (index below zero) and paths that no longer exist are skipped without
			// a message.
			if ((index = Local.GetFileTypeIndex(currentPath)) < 0
				|| !(File.Exists(currentPath) || Directory.Exists(currentPath)))
				continue;

			bool video = (index == 2), image = (index == 4);
			// Type indexes 0 and 1 are database and config files. Those can be opened even before
			// data is ready, and everything above them is deferred.
			if (!withData && index > 1)
				others.Add(currentPath);
			else
			{
				if (!many)
				{
					// Only a single opened video or image first activates the matching item. In a
					// batch that would switch the selection for every file.
					if (withData && (video || image))
					{
						// Cleared before activation so the activation does not count as the user's
						// own choice. ShowMediaForm clears the same flag.
						if (video)
							isActive = false;
						ActivateItem(currentPath, video, true);
					}
				}
				if (index == 0)
					OpenDatabase(currentPath);
				else if (index == 1)
				{
					// Saves the current preferences before the new config replaces them in memory.
					SavePreferences();
					LoadConfig(currentPath);
				}
				else if (index == 5)
					ImportFilmFiles(currentPath);
				else if (image)
					ImportImageFile(currentPath);
				else
					ImportMediaFile(currentPath, video);
			}
		}
		// importPaths stays null when nothing was deferred. It gets an array only when at least
		// one path waits for data.
		if (!Common.IsEmpty(others))
			importPaths = Arrays.ToStringArray(others);
		many = false;
	}
	#endregion
	#region medias
	/// <summary>
	///  Alias for database.AddItem
	/// </summary>
	/// <param name="setVideoForm"></param>
	/// <param name="videoID">Output ID of added item</param>
	/// <returns>Is added successfully</returns>
	public static bool AddVideoItem(SetVideoForm setVideoForm, out int videoID)
	{
		string title = setVideoForm.FilmTitle;
		bool current = setVideoForm.CurrentMovie;
		var item = new MediaFileItem(setVideoForm.FilePath);
		// The typed title and year are used only when the file goes to a new film. With
		// CurrentMovie set, the file joins movieID and keeps its own name.
		if (!current && !Common.IsEmpty(title))
		{
			item.Year = setVideoForm.FilmYear;
			item.FilmTitle = title;
		}
		var database = Database.VDatabase;
		// The same-title choice from the form is stored on the shared database before the add
		// call, which reads it there.
		database.AddSameTitle = setVideoForm.AddSameTitle;
		if (!Database.AddVideoItem(item, current ? movieID : 0, out videoID,
			setVideoForm.UniqueItem, AppSettings.InWebInfo))
		{
			// When the add fails but videoID is positive, that ID belongs to an existing record.
			// The user is told its name. A zero ID means the add failed for another reason, and no
			// message is shown.
			if (videoID > 0)
				Common.ShowInfo("VideoExists", database.GetVideoName(videoID));
			return false;
		}
		return true;
	}
	#endregion

	/// <summary>
	///  Make the film title from the path, with parent folders for serial parts
	/// </summary>
	/// <param name="path">Path of the file or folder</param>
	/// <param name="inPath">Keep brackets and join parts as path</param>
	/// <param name="serial">Set when the title is a part of a serial</param>
	/// <returns>Title of the film</returns>
	public static string GetFilmTitle(string path, bool inPath, ref bool serial)
	{
		// Only the last path segment is looked at on each level. Recursion walks up one folder per
		// serial-like segment.
		string title = Common.GetFileNameWithoutExtension(path);
		if (!inPath)
			title = InName.RemoveInBrackets(title);
		// A name ending in digits that looks like a season or part, for example "Season 2", gets
		// its parent folder's title put in front. "Show\Season 2" gives "Show. Season 2", or
		// "Show\Season 2" when inPath is set.
		if (Common.LastDigits(title) != 0 && (InName.CanBeSerialName(title, false)
			|| Common.HasAsPrefix(title, "Season", "Сезон") || Common.HasAsPrefix(title, "Saison", "Stagione")))
		{
			// Set on every serial level. The caller has to pass false in, because this method
			// never clears it.
			serial = true;
			title = Common.AddNext(GetFilmTitle(Path.GetDirectoryName(path), inPath, ref serial),
				title, inPath ? "\\" : ". ");
		}
		return title;
	}

	/// <summary>
	///  Show form to import additional media files to the film as movie
	/// </summary>
	/// <param name="folder">Folder with additional files</param>
	void ImportFilmFiles(string folder)
	{
		var database = MainForm.database;
		var mediaCollector = MainForm.mediaCollector;
		// The folder must lie inside the database's known folders, checked here with kind 2.
		// Otherwise nothing is shown.
		if (!DataIsReady || !database.InFolders(folder, 2))
			return;

		var setMediaForm = (SetMovieForm)GetForm("SetMovieForm");
		int filmID, mediaCount;

		bool serial = false;
		// Preselects an existing film with the derived title, so movieName below may already point
		// to it.
		FindFilmItem(setMediaForm.FilmTitle = GetFilmTitle(folder, false, ref serial));
		// The earlier CurrentMovie choice is kept only while the same movie is still current. A
		// switch to another film clears it.
		setMediaForm.CurrentMovie = setMediaForm.CurrentMovie && setMediaForm.MovieName == movieName;
		setMediaForm.MovieName = movieName;
		setMediaForm.FolderName = folder;
		bool serie;
		if (setMediaForm.RequestValues())
		{
			folder = setMediaForm.FolderName;
			if (mediaCollector == null)
				mediaCollector = (MainForm.mediaCollector = new MediaCollector());
			// Old results are cleared before collecting, so the count below covers only this
			// folder.
			mediaCollector.ClearItems();
			mediaCollector.CollectFilesForInfo(folder);
			// Zero collected files stops here with a notice. Otherwise the user confirms the count
			// before anything is written.
			if ((mediaCount = mediaCollector.ItemsCount) == 0)
				Common.ShowInfo("NoFilmVideo");
			else if (Common.AskFor("Collected", mediaCount))
			{
				Common.SetWaitCursor();
				database.AddSameTitle = setMediaForm.AddSameTitle;
				// Switches to the films list before the adds, so viewList.UpdateItem below
				// refreshes that list.
				CurrentList = "Films";
				if (setMediaForm.CurrentMovie)
				{
					filmID = movieID;
					// Files added to the current movie never mark a new serie. Only a film created
					// by AddTheFilm can set it.
					serie = false;
				}
				else
				{
					// Remembers the folder for the database before the film is created.
					Database.lastVideoPath = folder;
					filmID = database.AddTheFilm(setMediaForm.FilmTitle);
					serie = database.FilmIsAdded;
				}
				mediaCollector.AddCollectedFiles(filmID, serie);
				viewList.UpdateItem(true);
			}
		}
	}

	/// <summary>
	///  Activate item with the current film and set image file as its cover
	/// </summary>
	/// <param name="filePath">Opened image file</param>
	/// <returns>Is new cover set in the current film</returns>
	bool ImportImageFile(string filePath)
	{
		FilmDataItem filmData = currentFilm;
		// With a cover already present, the user is asked first. A refusal or no selected film
		// leaves the cover unchanged.
		if (filmData != null && (CanSetCover
			|| Common.AskFor("CoverExists", Path.GetFileName(filePath))))
		{
			if (filmData.SetAsCover(filePath))
			{
				SelectedItem_Update();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	///  Create and show form to get item of media file
	/// </summary>
	/// <param name="filePath">Opened file or null for adding</param>
	/// <param name="video">Opened video format</param>
	/// <returns>Is item added/updated to film/video</returns>
	bool ImportMediaFile(string filePath, bool video)
	{
		bool onOpen = filePath != null;
		// A non-video file needs a current video or movie to attach to. Opened files must lie in
		// the database folders: kind 1 for video, 0 for other media.
		if (!DataIsReady || (!video && videoID == 0 && movieID == 0)
			|| onOpen && !database.InFolders(filePath, video ? 1 : 0))
			return false;

		var setMediaForm = (SetFilesForm)GetForm(video ? "SetVideoForm" : "SetMediaForm",
			ActiveForm);
		if (ShowMediaForm(setMediaForm, filePath, video))
		{
			int videoId = 0;
			filePath = setMediaForm.FilePath;
			if (video)
			{
				// The user may have picked a non-video file in the video form. It is retried once
				// as a plain media file, and that call cannot loop back because video is then
				// false.
				if (!Local.IsVideoFile(filePath))
					return ImportMediaFile(filePath, false);

				if (!AddVideoItem((SetVideoForm)setMediaForm, out videoId))
				{
					// For a duplicate during a batch of opened files, the existing video is not
					// selected, so the batch is not interrupted. The method goes on to select the
					// film.
					if (videoId > 0 && (!many || !onOpen))
					{
						videoList.SelectItem(videoId, true);
						ActivateItems("Video");
						return false;
					}
				}
				// This reads the videoID field, not the local videoId filled by AddVideoItem.
				int filmID = database.GetVideoFilm(videoID);
				if (filmID != movieID)
					filmsList.SelectItem(filmID, true);
				// Groups above 1 are the people and history lists. The films list is brought
				// forward so the selection can be seen.
				if (currentGroup > 1)
					ActivateItems("Films");
				SelectedItem_Update();
				return true;
			}
			if (!Database.AddMediaItem(new FileItem(filePath),
				setMediaForm.CurrentMovie ? movieID : 0, setMediaForm.CurrentVideo ? videoID : 0, out videoId))
				Common.ShowInfo("MediaExists");
		}
		return false;
	}

	/// <summary>
	///  Find and select or create and select item with the film title
	/// </summary>
	/// <param name="filmName">Title of the film for search</param>
	/// <returns>Is film item selected</returns>
	bool FindFilmItem(string filmName)
	{
		int filmID = database.FindFilm(filmName, false);
		// The selection and active list change only when a different film is found. Returns false
		// when the film is already selected, too.
		if (filmID != 0 && filmsList.SelectedItemID != filmID)
		{
			filmsList.SelectItem(filmID, true);
			ActivateItems("Films");
			return true;
		}
		return false;
	}

	/// <summary>
	///  Show form to add or update media item with opened file and database path/movie
	/// </summary>
	/// <param name="setMediaForm">To set the form properties as needed</param>
	/// <param name="filePath">Opened file or null for open origin</param>
	/// <param name="video">Is video or media file</param>
	/// <returns>Is form applyed by user with checking of the file</returns>
	bool ShowMediaForm(SetFilesForm setMediaForm, string filePath, bool video)
	{
		bool add = filePath == null;
		// Holding Control on open counts as already found, which skips the title search and binds
		// the file to the current movie.
		bool found = !add && Common.IsControl;
		if (!add && !File.Exists(filePath))
			return false;

		string bestTitle = null;

		isActive = false;
		string fileTitle = Path.GetFileNameWithoutExtension(filePath);
		if (video && !found && !add) // search for the film with title proceeded from the fname
			found = FindFilmItem(bestTitle = InName.ProceedName(fileTitle, false, false));

		// Otherwise the earlier CurrentMovie is kept only when the movie is unchanged and the
		// first 7 characters of item and file name match.
		setMediaForm.CurrentMovie = found || (!add && setMediaForm.CurrentMovie
			&& setMediaForm.MovieName == movieName
			&& Common.SamePrefix(setMediaForm.ItemName, fileTitle, 7));
		if (video && !found && !add)
			bestTitle = ActivateItem(filePath, true, !setMediaForm.CurrentMovie);

		setMediaForm.NewItem = true;
		setMediaForm.FilePath = filePath;
		setMediaForm.ShowSameTitle = video;
		setMediaForm.MovieName = movieName;
		if (video)
		{
			// Files from a DVD get no unique option, and their title comes from the disc volume
			// name. An empty volume name falls back to bestTitle below.
			if (!((setMediaForm as SetVideoForm).ShowUnique = add || !AppSettings.IsPathFromDVD(filePath)))
				setMediaForm.FilmTitle = DvdMediaInfo.GetVolumeName(filePath);
			if (Common.IsEmpty(setMediaForm.FilmTitle))
				setMediaForm.FilmTitle = bestTitle;
		}
		else
		{
			setMediaForm.CurrentVideo = true;
			setMediaForm.VideoName = videoName;
		}

		// A confirmed form still fails when the chosen file has gone missing.
		return setMediaForm.RequestValues() && setMediaForm.FileExists;
	}
	#region construct
	/// <summary>
	///  Create main window with parameters
	/// </summary>
	/// <param name="args">System parameters</param>
	public MainForm(string[] args)
	{
		headerLine = true;
		Program.TheForm = this;
		TheForm = this;
		Config config = Config.Current;
		MenuItemEx.OwnerDrawItems = AppConfig.MenuItems;
		MenuItemEx.SystemMenuFont = AppConfig.SystemFont;
		InputLanguages.LoadLanguages(Paths.GetInnerPath("InputLn.mvi"));
		longItemView = AppSettings.LongItemView; // show ItemView
		var listView = MainForm.listView = new ItemList(listNames);
		// Any command-line arguments count as the old start. Then paths are imported and switches
		// below are read.
		bool oldStyle = args.Length != 0; // Old start
		bool onlyRecent = false, onlyOpen = false;
		if (oldStyle || configOK || File.Exists(config.DatabasePath))
		{
			if (AppSettings.StartupSet)
			{
				bool alt = Common.isAlt;
				// Alt without Control, or Control without Alt, only sets the recent list for this
				// start. Both or neither fall to onlyOpen.
				if ((onlyRecent = (alt != Common.isControl)))
					AppSettings.WithRecent = alt;
				else
					onlyOpen = alt;
			}
		}
		else
		{ // New Start
			SelectLanguage();
			ShowQuickHelp();
			// First run: settings, sites and file scanning happen only when a new database was
			// really created and no config had loaded.
			if (OpenNewDatabase() && !configOK)
			{
				DefaultSettings(false);
				ShowDataSites();
				// Notifications are held during the first file scan and turned back on right
				// after.
				database.NotifyCurrent = false;
				ProceedFiles(false);
				database.NotifyCurrent = true;
				ShowQuickIn();
				SetupExtensions(false);
			}
		}

		if (oldStyle)
		{
			foreach (string arg in args)
			{
				// Two-character switches are acted on only while no database is ready. So the
				// first o, n or r that opens data stops the later ones.
				if (!DataIsReady && Common.StartsWith(arg, '/') && arg.Length == 2)
				{
					switch (char.ToLower(arg[1]))
					{
					case 'm': continue;
					case 'p': continue; // old parameter
					case 'q': continue;
					case 'o': OpenTheDatabase(); continue;
					case 'n': OpenNewDatabase(); continue;
					case 'r': RecentDatabases(); continue;
					case 'l': AppSettings.WithRecent = true; continue;
					case 'f': AppSettings.WithRecent = false; continue;
					}
				}
			}
			// All arguments, switches included, go to ImportPaths. Those with no known file type
			// are skipped there.
			ImportPaths(args);
		}
		if (!DataIsReady)
		{
			if (!configOK)
				ShowQuickIn();
			// The recent list is shown when the Alt/Control choice does not flip the saved start
			// preference. Otherwise the open dialog is used.
			if (config.HasDatabases && !onlyRecent && AppSettings.RecentOnStart != onlyOpen)
				RecentDatabases();
			else
				OpenDatabase(true);
		}

		var toolLine = MainForm.toolLine = new ToolLine("MainTool");
		toolLine.imagesNames = new string[] { // from ToolBarImg
			"NewData", "Options", "Collect",
			"Filter", "Films", "Video", "Himen", "Fimen", "FDone", "FSeen",
			"SetList", "Group", "Play", "Cards", "Viewer", "Opens", "Sites" };

		// The toolbar's bottom margin is 1 pixel in the long item view and 2 otherwise.
		toolLine.BottomPixel = longItemView ? 1 : 2;
		toolLine.CreateButtons("ToolBarImg");
		// Buttons 4 to 6 form the "Lists" group. The image names above have to keep this order.
		toolLine.SetGroupName("Lists", 4, 6);

		// A disabled, transparent 1-pixel strip docked on top, placed with the toolbar.
		var topStrip = new UserControl()
		{
			BackColor = Color.Transparent,
			Dock = DockStyle.Top,
			Enabled = false,
			Height = 1
		};

		var infoLine = MainForm.infoLine = new InfoLine();

		var splitter = MainForm.splitter = new NextLine();
		var itemView = MainForm.itemView = new ItemView();
		var mainView = MainForm.mainView = new MainView();
		var leftView = MainForm.leftView = new MainView();
		var leftPart = MainForm.leftPart = new UserControl();

		mainView.DrawTopLine = AppConfig.DrawTopLine || !longItemView;
		splitter.Dock = DockStyle.Left;
		itemView.Dock = DockStyle.Fill;
		mainView.Dock = DockStyle.Fill;
		mainView.Parent = this;
		itemView.Parent = mainView;
		splitter.Parent = mainView;

		if (longItemView)
		{ // Full width, preview on form
			// The left part's width is also the splitter's minimum, so the list cannot be dragged
			// narrower than the toolbar needs.
			leftPart.Width = splitter.MinSize =
				Program.LargeTools ? (AppSettings.ActionItems ? 588 : 572)
					: (AppSettings.ActionItems ? 504 : 508);
			listView.Dock = DockStyle.Fill;
			leftView.Dock = DockStyle.Fill;
			leftPart.Dock = DockStyle.Left;
			leftPart.Parent = mainView;
#pragma warning disable CS8634, CS8370 // UserControl and MainView on Control
			topStrip.Parent = toolLine.Parent = (leftView.Parent = leftPart);
			listView.Parent = leftView;
		}
		else
		{ // Width of list and previews on toolbar
			listView.Width = splitter.MinSize = Program.LargeTools ? 586 : 502;
			listView.Dock = DockStyle.Left;
			mainView.Dock = DockStyle.Fill;
			listView.Parent = mainView;
			toolLine.Parent = this;
			topStrip.Parent = this;
#pragma warning restore CS8634, CS8370 // UserControl and MainView on Control
		}
		infoLine.Parent = this;
		// The splitter keeps at least 276 pixels for the item view.
		splitter.MinExtra = 276;

		infoLine.PanelClicked += StatusBar_Clicked;
		splitter.SplitterMoved += SplitterMoved;

		// Six lists, indexed like listNames, showBools, tipsBools and the config arrays. All of
		// them must stay the same length.
		for (int ind = 0; ind < 6; ind++)
		{
			var shows = showBools[ind];
			var tips = tipsBools[ind];
			int cols = config.ListBools[ind];
			// The low 16 bits hold the shown columns and the high 16 bits the tooltips. Zero means
			// unset, so the defaults are packed back into config.
			if (0 != cols)
			{
				Arrays.SetArray(shows, cols & 0xffff);
				Arrays.SetArray(tips, cols >> 0x10);
			}
			else
				config.ListBools[ind] = Arrays.SetArray(shows) | (Arrays.SetArray(tips) << 16);

			if (config.InColumns[ind] == 0)
				config.InColumns[ind] = Arrays.SetArray(shows);

			string name = listNames[ind];
			var list = listView.GetList(name);
			string list1 = VideoDatabase.MapTableName(name);
			list.MinWidth = 150;
			list.InMainForm = true;
			list.CanDragDrop = true;
			list.SetNewColor = true;
			list.CanFindText = true;
			list.CanBeModified = columns[ind];
			list.CreateColumns(showNames[ind], showTypes[ind], shows, null);
			list.SetToolTips(tipsNames[ind], tips);
			list.InColumns = config.InColumns[ind];
			list.FilterSet = config.InFilters[ind];
			list.SetLocalFirst = config.ToShowAsFirst(ind);
			// The Actions table has a different second argument from all the others.
			list.LookForTable(list1, list1 != "Actions");

			list.SelectedChanged += List_SelectedChanged;
			list.ActivateTheItem += List_ActivateTheItem;
			list.ShowSelectedItem += List_ShowSelectedItem;
			list.ActivateSelected += List_ActivateSelected;
			list.CountChanged += SetItemsListInfo;
			list.FilterItems += List_FilterItems;
			list.SelectColumns += ShowColumns;
			list.MouseEnter += MouseOut;
		}
		CallObject.SelectDataItem += ShowSelectedItem;
		filmsFilter = (FilmsFilter)listView.GetLeft("Films");
		himenFilter = (HimenFilter)listView.GetLeft("Himen");
		var lists = listViews = listView.viewLists;
		filmsList = lists[0];
		videoList = lists[1];
		himenList = lists[2];
		// Index 3 gets no field of its own here.
		fdoneList = lists[4];
		fseenList = lists[5];
		filmsFilter.GetWords += GetWords;

		mainMenuV = ContextMenuOne.SetContextMenu(this, "MainMenu.View");
		mainMenuD = new ContextMenuOne("MainMenu.Data");
		mainMenuF = new ContextMenuOne("MainMenu.Fill");
		mainMenuT = new ContextMenuOne("MainMenu.Tool");
		mainMenuH = new ContextMenuOne("MainMenu.Help");
		dataMenuO = new ContextMenuOne("MainMenu.Data.Open");
		viewMenuI = new ContextMenuOne("MainMenu.View.Items");
		viewMenuL = new ContextMenuOne("MainMenu.View.Lists");
		showsMenu = new ContextMenuOne("ListMenu.ShowItem");
		filmsView = new ContextMenuOne("ListMenu.IPreview");
		himenView = new ContextMenuOne("MenuItems.PQView");
		fimenView = new ContextMenuOne("MenuItems.FQView");
		opensMenu = new ContextMenuOne("MenuItems.IOpens");
		copysMenu = new ContextMenuEx("ListMenu.CopyItem");
		playsMenu = new ContextMenuEx("ListMenu.CopyPlay");
		sitesMenu = new ContextMenuOne("MainMenu.IWeb.WebSites");
		itemsMenu = new ContextMenuOne("MainMenu.IWeb.OpenSite");
		filesMenu = new ContextMenuOne("FilesMenu");
		lastsMenu = new ContextMenuEx();

		infoLine.GetPanelMenu += GetPanelMenu;
		itemView.ContextMenu = new ContextMenuOne("ItemMenu");
		ContextMenuOne.SetContextMenu(infoLine, "StateMenu");
		toolLine.SetWithMenu("Opens", new ContextMenuOne("MenuItems.IOpens"), null, null);
		toolLine.SetWithMenu("Sites", new ContextMenuOne("MainMenu.IWeb"), itemsMenu, sitesMenu);
		toolLine.ForButtonMenu += Button_ShowMenu;

		string[] templates = config.TemplateList;
		bool editable = false, inTemplate = false;
		var templateName = Common.IfEmpty(Common.IfEmpty(Templates.defaultName, config.TemplatesBase),
			"Default");
		foreach (string templ in templates)
		{
			if (Common.IsEmpty(templ))
				editable = true;
			else if (Templates.GetNamePath(templ) != null)
				inTemplate = true;
		}
		if (editable)
			SetAllTemplates(templateName, false, inTemplate);
		if (inTemplate)
		{
			foreach (string templ in templates)
			{
				if (!Common.IsEmpty(templ))
					Templates.SetItemName(templ);
			}
		}

		itemView.SelectedChanged += ItemView_SelectedChanged;
		itemView.EmptyPath = Paths.InApplicationFolder("Templates\\Common\\Zero.html");

		// When exiting was started during start-up, the global handlers and the window size are
		// not set.
		if (inExiting)
			return;

		TableDataForm.UpdateTable += ViewTables_UpdateTable;
		TableDataForm.ApplyChange += ViewTables_ApplyChange;
		ToolLine.ButtonEntered += Button_Entered;
		ToolLine.ButtonClicked += Button_Clicked;
		ToolLine.ToolBarLeaved += ToolBar_Leaved;

		TextItem.GetSpecial += TextItem_GetSpecial;
		TextItem.GetAsLower += TextItem_GetAsLower;
		TextItem.GetAsUpper += TextItem_GetAsUpper;
		TextItem.SetAsPName += TextItem_SetAsPName;
		ViewList.EndFinding += ViewList_AddHistory;
		Current.Callback += Current_IsChanged;
		DvdMediaInfo.Localized += Strings.GetItemText;
		MenuItemEx.MenuClose += MainBase.ShowCurrentInfo;
		MenuItemEx.ItemAbout += Menu_About;
		MenuItemEx.ItemCommand += Menu_Click;
		MenuItemEx.MenuPopup += Menu_Popup;

		// 906x600 with large tools, 853x570 on wide screens, and 800x570 otherwise.
		Size = Program.LargeTools ? new Size(906, 600) : Program.WideScreen
			? new Size(853, 570) : new Size(800, 570);
		MaximumSize = SystemInformation.PrimaryMonitorMaximizedWindowSize;
		isCreated = true;
		return;
	}
	#endregion

	/// <summary>
	///  Associate program with database extension in windows registry
	/// </summary>
	static bool SetupExtensions(bool force)
	{
		try
		{
			// The non-short-circuit | always calls SetExtension. force then lets an existing
			// association through, but the commands are written only when done is true.
			if (!Paths.InRemovable && InRegistry.SetExtension(".mvd", "Movied Database", out bool done) | force)
			{
				if (done)
				{
					string path = Path.Combine("Applications", "Movied.exe");
					InRegistry.SetCommand(path, "Open", null, true);
					InRegistry.SetCommand(path, "Recent", "/l", false);
					InRegistry.SetCommand(path, "Fullset", "/f", false);
					var key = InRegistry.SetCRKey(Path.Combine(path, "SupportedTypes"));
#pragma warning disable CA1416
					key.SetValue(".mvd", "");
					key.Close();
#pragma warning restore CA1416
					InRegistry.AssociateIt(".mvd");
					return true;
				}
			}
		}
		catch // for sure
		{ }
		return false;
	}
	#region actions
	/// <summary>
	///  Set enable/disable state for left buttons in the toolbar
	/// </summary>
	static void SetButtonsState()
	{
		bool ready = IsDataReady;
		var toolLine = MainForm.toolLine;
		toolLine.EnableButton("Group", ready);
		toolLine.EnableButton("Cards", ready);
		toolLine.EnableButton("SetList", ready);
	}

	/// <summary>
	///  Toggle left buttons state
	/// </summary>
	static void SwitchLeftButtons()
	{
		WithLeftButtons = !WithLeftButtons;
		ShowLeftButtons();
	}

	/// <summary>
	///  Show/hide left buttons
	/// </summary>
	static void ShowLeftButtons() => toolLine.ShowButtons(0, 5, WithLeftButtons);

	void ToolBar_Leaved()
	{
		SetShowCurrent(1000);
	}

	/// <summary>
	///  Default processing for always clickable toolbar buttons
	/// </summary>
	/// <param name="name">Name of the clicked button</param>
	void Button_Clicked(string name)
	{
		ClearState();
		ProcessCommand(name);
	}

	/// <summary>
	///  ToolButton entered, show its tip in the status line
	/// </summary>
	/// <param name="sender">Entered button</param>
	void Button_Entered(object sender)
	{
		showCurrent = false;
		SetShowCurrent(0);
		var button = (ToolButton)sender;
		string name;
		if (Common.NotEmpty(name = button.Name))
		{
			FullStatusText = button.HelpText;
			if (name == "Play")
				button.ToolTipText = Strings.GetShownTip(Common.PlusSet(button.ItemText,
				    FileSystem.CDRomVolumes), false);
		}
	}

	/// <summary>
	///  Allow to show a submenu for the selected item
	/// </summary>
	/// <param name="send">Called item</param>
	/// <returns>Is allowed to call submenu</returns>
	bool Button_ShowMenu(object send)
	{
		// The site-item submenu needs a selected item. Every other menu is always allowed.
		return WSSelectedItem || !ReferenceEquals(send, itemsMenu);
	}
	#endregion
	#region internals
	/// <summary>
	/// Is films showing in the main window as ViewList
	/// </summary>
	internal static bool CurrentListIsMovie => currentGroup == 0;

	/// <summary>
	/// Is videos showing in the main window as ViewList
	/// </summary>
	internal static bool CurrentListIsVideo => currentGroup == 1;

	/// <summary>
	/// Is himens showing in the main window as ViewList
	/// </summary>
	internal static bool CurrentListIsHimen => currentGroup == 2;

	/// <summary>
	/// Is filmogs showing in the main window as ViewList
	/// </summary>
	internal static bool CurrentListIsFimen => currentGroup == 3;

	/// <summary>
	/// Is filmdones showing in the main window as ViewList
	/// </summary>
	internal static bool CurrentListIsFDone => currentGroup == 4;

	/// <summary>
	/// Is filmseens showing in the main window as ViewList
	/// </summary>
	internal static bool CurrentListIsFSeen => currentGroup == 5;

	/// <summary>
	///  Is a film currently showing in ItemView
	/// </summary>
	static DataItem CurrentItem => !Common.IsVisible(itemView) ? SelectedItem : currentItem;

	/// <summary>
	///  Last selected item in the list view
	/// </summary>
	static DataItem SelectedItem => viewList == null ? null : viewList.SelectedDataItem;

	/// <summary>
	///  Is the currently selected item the film title
	/// </summary>
	static FilmDataItem currentFilm => (SelectedItem as FilmDataItem);

	/// <summary>
	///  Is the currently selected item the video file
	/// </summary>
	static VideoDataItem currentFile => (SelectedItem as VideoDataItem);

	/// <summary>
	///  Is the currently selected item the himen 
	/// </summary>
	static PersonDataItem currentName => (SelectedItem as PersonDataItem);
	#endregion

	/// <summary>
	/// Is the filmseen list
	/// </summary>
	static FilmSeenDataItem currentSeen => (SelectedItem as FilmSeenDataItem);

	/// <summary>
	/// Is the himen-like list
	/// </summary>
	static bool CurrentListIsHuman => CurrentListIsHimen || CurrentListIsFimen;

	/// <summary>
	///  Is the name of one of the possible lists
	/// </summary>
	/// <param name="name">Checked value</param>
	public static bool IsGroupName(string name) => GroupIndex(name) >= 0;

	/// <summary>
	///  Is the name of one of the possible lists
	/// </summary>
	/// <param name="name">Checked value</param>
	public static int GroupIndex(string name) => Array.IndexOf(listNames, name);

	/// <summary>
	///  Get ViewList by its group name
	/// </summary>
	/// <param name="name">Name of the list</param>
	public static ViewList GetViewList(string name) => listViews[GroupIndex(name)];

	/// <summary>
	///  Get showed list by its name index in the array
	/// </summary>
	/// <param name="index">Index in the list names array</param>
	/// <returns>Requested list</returns>
	public static ShowList GetShowList(int index) => listView.GetLeft(listNames[index]);

	/// <summary>
	///  Set colors for item view and all lists
	/// </summary>
	static void SetInModeColors()
	{
		// Colours are rebuilt only on first use or when a colour setting changed since the last
		// run. haveReset tells later callers which case it was.
		bool reset = !readyFor || blackMode != AppConfig.BlackMode || baseColor != AppConfig.BaseColor
			|| listsDark != AppSettings.ListsInDark || grayBlack != AppSettings.GrayDarkText;
		haveReset = reset;
		if (reset)
		{
			var itemView = MainForm.itemView;
			grayBlack = AppSettings.GrayDarkText;
			listsDark = AppSettings.ListsInDark;
			blackMode = AppConfig.BlackMode;
			baseColor = AppConfig.BaseColor;
			if (AppSettings.ShowViewLine)
				Database.SetImagePath(null, null, 0, null);
			Database.SetImageLine();
			itemView.SetBackColor();
			ShotView.ResetCookies();
			ForEachListView(4);
			itemView.SetToRefresh();
		}
	}

	private static void RemoveTheInList(ViewList viewList, bool removeThe)
	{
		// The list is refreshed only when the setting actually changed.
		if (viewList.RemoveThe != removeThe)
		{
			viewList.RemoveThe = removeThe;
			viewList.RefreshItems();
		}
	}

	private static void RemoveTheInLists(bool forVideo)
	{
		if (forVideo)
			RemoveTheInList(videoList, AppSettings.RemoveInVideo);
		else
		{
			bool removeThe = AppSettings.RemoveInFilms;
			RemoveTheInList(filmsList, removeThe);
			RemoveTheInList(fdoneList, removeThe);
			RemoveTheInList(fseenList, removeThe);
		}
	}

	private static void RefreshListItems()
	{
		if (AppSettings.RemoveInVideo)
			videoList.RefreshItems();
		if (AppSettings.RemoveInFilms)
		{
			filmsList.RefreshItems();
			fdoneList.RefreshItems();
			fseenList.RefreshItems();
		}
	}
}
