using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Form for main window: its fields, controls, database and command dispatch
/// </summary>
partial class MainForm : MainBase
{
	#region lists
	/// <summary>
	///  Group names of the six lists, in the order of ItemList's filters and the config arrays
	/// </summary>
	internal static readonly string[] listNames = { "Films", "Video", "Himen", "Fimen", "FDone", "FSeen" };

	/// <summary>
	///  Columns of the lists (data item members), their types and the columns shown by default
	/// </summary>
	internal static readonly string[][] showNames = {
		new string[] { "Title", "Year", "Original", "Local", "Genre", "Country", "Director", "RatingMean", "IsAdded" },
		new string[] { "Name", "Film", "Length", "Frame", "Aspect", "VideoCodec", "AudioCodec", "Sound", "Volume", "MediaDate" },
		new string[] { "FullName", "Local", "YearOfBirth", "YearOfDeath", "Country", "BirthPlace" },
		new string[] { "FullName", "Country", "MobilePhone", "EMail" },
		new string[] { "Film", "Action", "TypeName", "Friend", "Date" },
		new string[] { "Film", "Place", "Date" } };
	static readonly string[][] showTypes = {
		new string[] { "String", "Int32", "String", "String", "String", "String", "String", "Single", "Date" },
		new string[] { "String", "String", "Time", "Frame", "Aspect", "String", "String", "String", "String", "Date" },
		new string[] { "FullName", "String", "Int32", "Int32", "String", "String" },
		new string[] { "FullName", "String", "String", "String" },
		new string[] { "String", "String", "String", "String", "Date" },
		new string[] { "String", "String", "Date" } };
	internal static readonly bool[][] showBools = {
		new bool[] { true, true, true, false, false, false, false, true, false },
		new bool[] { true, false, true, true, false, false, false, false, false, true },
		new bool[] { true, true, true, false, false, false },
		new bool[] { true, true, false, false },
		new bool[] { true, true, false, true, true },
		new bool[] { true, true, true } };

	/// <summary>
	///  Members shown in the item tips of the lists, and those shown by default
	/// </summary>
	internal static readonly string[][] tipsNames = {
		new string[] { "Alternative", "Director", "Actors", "Genre", "Country", "Studio" },
		new string[] { "FullPath", "Video", "Audio", "SizeInGB", "Subtitle" },
		new string[] { "Alternative", "DateOfBirth", "DateOfDeath", "Country", "Additional" },
		new string[] { "Address", "HomePhone", "Additional" },
		new string[] { "Video", "Time", "FAssigned", "FRemoved", "SInfo" },
		new string[] { "Time", "Week", "SInfo" } };
	internal static readonly bool[][] tipsBools = {
		new bool[] { true, true, true, false, false, false },
		new bool[] { true, true, true, false, false },
		new bool[] { true, true, true, false, false },
		new bool[] { true, true, false },
		new bool[] { true, true, false, false, true },
		new bool[] { true, false, true } };

	/// <summary>
	///  Lists with a local name column, which may be shown first
	/// </summary>
	internal static readonly bool[] listCheck = { true, false, true, false, false, false };

	/// <summary>
	///  Columns from the start of each list (the hidden column 0 counted) whose text may be changed
	///  for showing: full names and the leading "The"
	/// </summary>
	static readonly int[] columns = { 4, 3, 2, 2, 2, 2 };

	/// <summary>
	///  Columns where the leading "The" can be removed
	/// </summary>
	internal static readonly string[] removeThe = { "Title", "Original", "Film", "Name" };

	/// <summary>
	///  Names of the files lists: to be shown, in the clipboard and were shown
	/// </summary>
	internal static readonly string[] fileNames = { "ToBeShown", "Clipboard", "WereShown" };

	static ItemList listView;
	internal static ViewList[] listViews;
	static ViewList viewList, filmsList, videoList, himenList, fdoneList, fseenList;
	static ShowList showList;
	static FilmsFilter filmsFilter;
	static HimenFilter himenFilter;
	static int currentGroup;
	static string currentList;
	#endregion

	#region controls
	static ToolLine toolLine;
	static InfoLine infoLine;
	static NextLine splitter;
	static ItemView itemView;
	static MainView mainView, leftView;
	static UserControl leftPart;
	static bool longItemView;

	static MainMenuOne menu;
	static ContextMenuOne mainMenuV, mainMenuD, mainMenuF, mainMenuT, mainMenuH;
	static ContextMenuOne dataMenuO, viewMenuI, viewMenuL, showsMenu, filmsView, himenView, fimenView;
	static ContextMenuOne opensMenu, sitesMenu, itemsMenu, filesMenu;
	static ContextMenu copysMenu, playsMenu;
	static ContextMenuEx lastsMenu, filmsMenu, himenMenu;
	static MenuItemEx menuTool, menuLang, menuList;
	static MenuItemEx movieActors, personsList;
	static MenuItemEx movieLists, videoLists, himenLists, movieFlags, videoFlags;
	static MenuItemEx movieOpens, videoOpens, himenOpens, fdoneOpens, fseenOpens;
	static MenuItemEx movieSites, videoSites, himenSites, fdoneSites, fseenSites;
	static MenuItemEx fListsSeparator, vListsSeparator, hListsSeparator, fFlagsSeparator, vFlagsSeparator;
	static MenuItemEx fOpensSeparator, vOpensSeparator, hOpensSeparator, dOpensSeparator, sOpensSeparator;
	static MenuItemEx fSitesSeparator, vSitesSeparator, hSitesSeparator, dSitesSeparator, sSitesSeparator;
	static MenuItemEx hNamesSeparator;
	static ArrayList menuSites = new ArrayList(), menuItems = new ArrayList();

	static SetSpecial setSpecial;
	static ListColumns inColumns;
	static FileListForm[] listFiles = new FileListForm[3];
	static FilesList[] fileLists = new FilesList[3];
	static FoundWords foundParts, foundWhole;
	static MediaCollector mediaCollector;
	static TextPairs played;
	#endregion

	#region current
	/// <summary>
	///  The database of the main window
	/// </summary>
	static VideoDatabase database = Database.VDatabase;

	static DataItem currentItem;
	static int movieID, videoID, personID, friendID, actionID, fseenID;
	static string movieName, videoName, personName, friendName, actionName, fseenName;

	static ArrayList historyList = new ArrayList(), historyPrev;
	static int historyIndex = -1;
	static bool keepHistory, lockHistory, reflectMove;
	static string prevItem, nextItem;

	static int[] personItems = new int[12];
	static string[] personNames = new string[12];
	static string theName;
	static string[] importPaths;
	static string folder;
	static bool many;

	/// <summary>
	///  Set while all films get their seen state, so a film does not hand the switch back
	/// </summary>
	internal bool InIsSeen;
	#endregion

	#region states
	/// <summary>
	///  The database is read and its lists can be filled
	/// </summary>
	static bool IsDataReady;

	/// <summary>
	///  Wait for the database being read, then tell whether it is ready
	/// </summary>
	internal static bool DataIsReady
	{
		get
		{
			WaitForData();
			return IsDataReady;
		}
	}

	internal static bool initiated, nextKey, inTurnMenu, LockShowData, SetCopySize;
	internal static int SetAllItems;
	internal static long copySize;
	internal static DateTime timeCtrl;

	static bool keyPlus, altPlus, inSetWidth, BestWidthIsSet, backupDatabase, resfreshItem;
	static bool firstPrepared, inChameleon, showNextImage, showInfo, haveReset;
	static bool blackMode, grayBlack, withFilmTags;
	static int listsDark;
	static Color baseColor, formColor;
	static DateTime waitForSystem, menuTurned, showCopied, started;
	static string fullText, copyHelp, copiedName, targetFolder;
	static int copiedCount = -1, copyTasks;

	static char cPlay, cClip, cLink, cSite, cImpt, cExpt;
	static string sPlus, sPlay, sClip, sLink, sSite, sImpt, sExpt;
	static string tInfo, tHave, tList, tItem, tLang, tTime, tDate;
	#endregion

	#region filters
	/// <summary>
	///  Criteria of the filter pass being run, read from the filter pane of its list
	/// </summary>
	static ListDictionary filters;
	static string quickCase;
	static bool skipFilters, capsLock;
	static uint isAdded;
	static bool[] filterItems = new bool[6];
	static int[] forItemFlag = new int[6], forItemList = new int[6];
	static ArrayList listFilms = new ArrayList(), listVideo = new ArrayList();

	static bool withoutLists, withoutFlags, forItemFlags, forItemLists;
	static int inFlags, inLists, inTypes;
	static bool reverseTags, reversePays, reverseMods, reverseMode, reverseRole, reverseSeat;
	static bool syncInList, syncNoList, syncWithItem, hasFlags, anyFlags, viExists, vnExists;
	static bool hasUnique, notUnique, hasAwards, notAwards;
	static bool hasToImport, hasToExport, noForImport, noForExport;
	static bool itemHasStuff, itemAnyStuff, currentVideo, currentHuman, filtersTypes;
	static bool compareDates, compareYears, compareYearF, compareYearD, compareYearM, compareYearY;
	static bool compareRates, yearOperations, rateOperations, userRate;
	static bool[] withYear = new bool[4], withRate = new bool[4];
	static int usedYear;
	static float usedRate;
	static DateTime usedDate, fromDate, tillDate;

	static bool byFilmGenres, forFilmGenre, showFilmTags, withInTitles, wordWithTags, inWholeWords;
	static int iGenres, inGenre, inFTags;
	static string inWords;
	static string[] inTitle;
	static int isBuilt, inBuild;
	static bool forCountries, forCountriez, premiereDate, inUnSeenFilm, inIsSeenFilm;

	static bool isVideoCodec, inVideoCodec, inAudioCodec, inTranslated;
	static int iVCodec, inCodec, iACodec, iTSound;
	static bool filtersDisks, filtersDiskz, only3DFormat, only2DFormat, disksVolumes;
	static int inDisks, inDiskz;

	static bool usingCountry, inRolePerson, forGoneItems, notGoneItems, withanyMovie, withoutMovie, forDeathDate;
	static int country, forRole;

	static bool forSeenPlace, withanyPlace, withoutPlace, forFirst, onlyLast;
	static int inPlace;
	#endregion

	#region database
	/// <summary>
	///  Wait for the worker thread that reads the database, and mark the data ready when the
	///  current database is open
	/// </summary>
	static void WaitForData()
	{
		Database.Join();
		IsDataReady = Database.IsOpen(Config.Current.DatabasePath);
	}

	/// <summary>
	///  Is a database open and read
	/// </summary>
	/// <returns>The data is ready</returns>
	internal static bool TestIsOpen()
	{
		return DataIsReady;
	}

	/// <summary>
	///  Open the last database, or when it is missing and ask is set the one chosen in the open
	///  dialog
	/// </summary>
	/// <param name="ask">Show the open dialog for a missing file</param>
	/// <returns>Is the database ready</returns>
	bool OpenDatabase(bool ask)
	{
		string filePath = Config.Current.DatabasePath;
		if (File.Exists(filePath))
			return OpenDatabase(filePath);
		return ask && OpenTheDatabase();
	}

	/// <summary>
	///  Open the database file, read it in the worker thread and make it the current one
	/// </summary>
	/// <param name="filePath">Path of the database file</param>
	/// <returns>Is the database ready</returns>
	bool OpenDatabase(string filePath)
	{
		// A file that is not a database is refused before the current one is closed.
		if (!File.Exists(filePath) || !Database.CanOpen(filePath))
			return false;
		if (!Database.IsOpen(filePath))
		{
			CloseDatabase();
			Config.Current.SetDatabasePath(filePath);
			Database.Open(filePath);
			// At start OnLoad fills the lists; a database opened later refills them at once.
			if (readyFor)
			{
				AfterDataReading();
				ActivateItems(false);
			}
		}
		return DataIsReady;
	}

	/// <summary>
	///  Open the database chosen in the open dialog
	/// </summary>
	/// <returns>Is the database ready</returns>
	bool OpenTheDatabase()
	{
		string filePath = GetOpenDBasePath();
		return filePath != null && OpenDatabase(filePath);
	}

	/// <summary>
	///  Create a new database with the name and folder given in the form and open it
	/// </summary>
	/// <returns>Is the new database ready</returns>
	bool OpenNewDatabase()
	{
		Config config = Config.Current;
		var newDataForm = (NewDataForm)GetForm("NewDataForm");
		if (Common.IsEmpty(newDataForm.ItemPath))
			newDataForm.ItemPath = config.DBaseFolderIn;
		if (Common.IsEmpty(newDataForm.ItemText))
			newDataForm.ItemText = config.DatabaseName;
		newDataForm.AwardsItems = config.SetAwardsItems;
		if (!newDataForm.RequestValues())
			return false;
		// The Open button of the form opens an existing database instead.
		if (newDataForm.clickedButton == "Open")
			return OpenTheDatabase();
		config.SetAwardsItems = newDataForm.AwardsItems;
		string filePath = newDataForm.FilePath;
		return AccessDatabase.Create(filePath) && OpenDatabase(filePath);
	}

	/// <summary>
	///  Close the current database, keeping its films count for the recent list
	/// </summary>
	static void CloseDatabase()
	{
		if (IsDataReady)
			LastMoviedCount();
		IsDataReady = false;
		// The history holds items of this database only.
		historyList.Clear();
		historyPrev = null;
		historyIndex = -1;
		currentItem = null;
		// The film, video and person that the title names are of this database too.
		movieID = videoID = personID = 0;
		movieName = videoName = personName = null;
		Database.Close(Config.Current.DatabasePath);
	}

	/// <summary>
	///  Fill the lists from the database just read and restore the items of the last session
	/// </summary>
	void AfterDataReading()
	{
		Config config = Config.Current;
		WaitForData();
		bool ready = IsDataReady, lastItems = ready && config.UseLastItems;
		// Without data the lists are emptied.
		for (int index = 0; index < 6; index++)
		{
			FillItems(listNames[index]);
			if (lastItems)
				listViews[index].SelectedItemID = config.LastItemIDs[index];
		}
		if (ready)
		{
			// The items hidden by filters are added to the lists when idle.
			SetAllItems = 63;
			if (lastItems)
			{
				// Stored by ForPreferences as the item ID with the group in the top two bits.
				foreach (int ids in config.HistoryIDs)
				{
					DataItem dataItem = ids == 0 ? null :
						database.GetDataItem(listNames[(int)((uint)ids >> 30)], ids & ((1 << 30) - 1));
					if (dataItem != null)
						historyIndex = historyList.Add(dataItem);
				}
			}
			config.RecentDatabases(config.DatabasePath, database.FilmsCount);
			backupDatabase = true;
		}
		initiated = true;
		SetButtonsState();
		SetImportExport();
		SetMenuItems();
	}

	/// <summary>
	///  Fill the list of the group with the items of its table
	/// </summary>
	/// <param name="name">Group name of the list</param>
	static void FillItems(string name)
	{
		listView.SetItems(name, IsDataReady ? database.GetDataItems(name) : null);
	}

	/// <summary>
	///  Fill again the current list, or every list, from the database
	/// </summary>
	/// <param name="all">For all lists</param>
	void RefreshItems(bool all)
	{
		if (!IsDataReady)
			return;
		Common.SetWaitCursor();
		for (int index = 0; index < 6; index++)
		{
			if (all || index == currentGroup)
				FillItems(listNames[index]);
		}
		SetAllItems = 63;
		List_ShowCurrentItem();
	}

	/// <summary>
	///  Attach a database to import from (index 0) or export to (1) and set its options
	/// </summary>
	/// <param name="index">Index of the import or export database</param>
	public void SetImportExport(int index)
	{
		string filePath = index == 0 ? GetForImportPath() : GetForExportPath();
		if (filePath != null && !Database.IsOpen(filePath) && Database.SetDatabase(index, filePath))
		{
			Database.SetDatabase(index);
			SetImportExport();
			SetDataOptions(index);
		}
	}

	/// <summary>
	///  Show the options of the import (0) or export (1) database
	/// </summary>
	/// <param name="index">Index of the import or export database</param>
	static void SetDataOptions(int index)
	{
		if (!Database.HasDatabase(index))
			return;
		var importsForm = (ImportsForm)GetForm("ImportsForm");
		importsForm.Database = Database.DBase(index);
		importsForm.RequestValues();
	}

	/// <summary>
	///  Export the images of the database to the folder chosen by the user
	/// </summary>
	/// <param name="name">Name of the folder request</param>
	/// <param name="folderPath">Config field with the folder</param>
	/// <param name="exportImages">Export of one kind of images</param>
	void ExportImages(string name, ref string folderPath, NamedCallback exportImages)
	{
		if (IsDataReady && GetFolder(ref folderPath, true, name) != null)
		{
			Common.SetWaitCursor();
			exportImages(folderPath);
			ShowInfoItem("Done");
		}
	}

	/// <summary>
	///  Text for the progress of import and export
	/// </summary>
	/// <param name="tableName">Table of the items</param>
	/// <param name="added">Count of added items</param>
	/// <param name="changed">Count of changed items</param>
	/// <returns>Info text</returns>
	public static string AddedAndChanged(string tableName, int added, int changed)
	{
		return Common.ForNext(FileStrings.GetItemPart("MainTool", tableName),
			Strings.GetForInfo("AddedChanged", added, changed));
	}

	/// <summary>
	///  Prepare the cards editor after the start, so that it shows quickly later
	/// </summary>
	static void SetupCards()
	{
		if (IsDataReady && !inExiting && GetForm("CardsForm", null, false) == null)
		{
			new CardsForm();
			RemoveForm("CardsForm");
		}
	}

	/// <summary>
	///  Record the time of this successful start
	/// </summary>
	static void EndTiming()
	{
		Options.SetString("Z1", DateTime.Now.ToString());
	}
	#endregion

	#region commands
	/// <summary>
	///  Route a command of the menus, the toolbar and the keys: first by the parent menu or group
	///  (ProcessForView), then by the names that only the main window knows
	/// </summary>
	/// <param name="name">Full name of the command</param>
	/// <returns>Is the command known</returns>
	protected override bool ProcessCommand(string name)
	{
		base.ProcessCommand(name);
		if (ProcessForView(name))
			return true;

		string rName = lastName;
		switch (rName)
		{
		case "NewData": OpenNewDatabase(); return true;
		case "OpenNew": RecentDatabases(); return true;
		case "Options":
			if (withControl) ShowQuickIn();
			else ShowOptions();
			return true;
		case "QuickHelp":
			if (byShiftCtrl) RunScreenSaver();
			else if (withControl) ShowDatabaseInfo();
			else if (shiftValues) Program.OpenReadMe();
			else ShowQuickHelp();
			return true;
		case "Language":
			if (shiftValues) RefreshLanguage();
			else SelectLanguage();
			return true;
		case "Collect":
			if (shiftValues) ProceedItems(true);
			else if (withControl) ProceedItems(false);
			else ProceedFiles(false);
			return true;
		case "SetList": SetHaveSeenItem(true); return true;
		case "Cards": EditSelected(true); return true;
		case "Tables": ViewTables_ShowTable(null); return true;
		case "ForDVD":
			string path = FileSystem.VideoDVDPath(false, false);
			if (path != null) OpenPath(null, path, nextControl);
			return true;
		case "SetItems": SetItems(null); return true;
		case "SetImp": SetImportExport(0); return true;
		case "SetExp": SetImportExport(1); return true;
		case "Import": ImportItemData(); return true;
		case "Export": ExportItemData(); return true;
		}
		// Any other name of a setting switches it.
		bool value;
		if (Common.GetBoolean(AppConfig.GetData(rName), out value))
		{
			ToggleData(rName);
			return true;
		}
		return false;
	}
	#endregion
}
