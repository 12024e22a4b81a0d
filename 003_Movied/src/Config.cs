/*
 * Holds the application's settings as one large object of public fields with defaults, together
 * with the logic that computes path defaults, adjusts values around loading and saving, and
 * derives folders from them. The constructor builds a complete default set, makes itself the
 * shared instance that Current returns, and then raises ConfigChanged, so each new Config replaces
 * the previous one. Correct, an override of the base class, rejects loaded data whose ending
 * marker differs from version by building fresh defaults; otherwise it passes each string field
 * through Paths.Correct and re-runs the playing-folder setters. The copied, playing and
 * exported-image folders are each paired with a volume string that their property getters hand to
 * FileSystem.GetRealPath, and the playing-folder helpers choose between two folders based on that
 * result. Many byte and int fields are bit masks, read and written by small method pairs through
 * Common.HasBit and Common.SetBit.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout fixes the field order as declared, so reordering or inserting fields changes
/// the marshalled layout.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
class Config: ConfigBase
{
  /// <summary>
  /// Stamped into ending by Correct and compared with it on load; a load whose ending differs is
  /// rejected and replaced by defaults.
  /// </summary>
  const int version = 6;

  #region Local data

  /// <summary>
  /// Shared instance, reassigned by every constructor call; it stays null only until the first
  /// Config is built.
  /// </summary>
  static Config current;

  /// <summary>
  /// Invoked through Common.Callback at the end of each constructor, after current already points
  /// to the new instance, so handlers that read Current see the fresh settings.
  /// </summary>
  static public EventCallback ConfigChanged;

  /// <summary>
  /// Reports false unconditionally; what the flag means is decided by the base class.
  /// </summary>
  public override bool Partly
  {
    get
    {
      return false;
    }
  }

  /// <summary>
  /// When no instance exists yet, the getter builds one; its constructor stores itself in current,
  /// so later reads return that same object rather than another new one.
  /// </summary>
  static public Config Current
  {
    get
    {
      if (current == null)
      {
        return new Config();
      }

      return current;
    }
  }

  #endregion

  #region For all users

  #region Folders

  /// <summary>
  /// Full path of the open database file; set through SetDatabasePath, whose folder part also
  /// drives DBaseFolderIn and the exported folders.
  /// </summary>
  public string   DatabasePath;
  public string   DBaseFolderIn;
  public string   DBaseImportIn;
  public string   DBaseExportIn;
  public string   CoverFolderDB;
  public string   CoverFolderIn;
  public string   ShotsFolderIn;
  public string   VideoFolderIn;
  public string   MediaFolderIn;
  public string   StuffFolderIn;
  public string   FilesFolderIn;
  public string   PhotoFolderIn;
  public string   ImageFolderIn;
  public string   ListsFolderIn;
  public string   PrefrFolderIn;
  public string   PrefrFilePath;
  public string   SListFilePath;
  public string   PListFilePath;

  /// <summary>
  /// Exported-image folders, all under an Exported folder beside the database; SetDatabasePath
  /// recomputes them together.
  /// </summary>
  public string   CoverFolderEx;
  public string   ShotsFolderEx;
  public string   PhotoFolderEx;
  public string   ImageFolderEx;
  public string   CardsFolderEx;

  /// <summary>
  /// Backing fields for CopiedPlaying and PlayingFolder; each path is paired with a volume string
  /// that the getters pass to FileSystem.GetRealPath and the setters recompute.
  /// </summary>
  public string   copiedPlaying;
  public string   playingFolder;
  public string   copiedDVolume;
  public string   playingVolume;

  /// <summary>
  /// Backing fields for CoverImagesEx and PhotoImagesEx, each paired with its own volume string in
  /// the same way.
  /// </summary>
  public string   coverImagesEx;
  public string   photoImagesEx;
  public string   coversDVolume;
  public string   photosDVolume;
  public string   SavePlaylists;

  public string   ProgramFolder;
  public string   CollectFolder;
  public string   InVideoFolder;

  public string   DatabaseItems;

  public string   LastCoverPath;
  public string   MediaInfoPath;

  public string   PictureFolder;
  public string   AnyFileFolder;
  public string   TemplatesBase;

  public int      FilterIndex = 1;
  public int      VideoFilterIndex = 1;
  public int      MediaFilterIndex = 2;
  public int      ImageFilterIndex = 3;
  public int      DBaseFilterIndex = 4;
  public int      PrefrFilterIndex = 5;
  public int      ProgrFilterIndex = 6;
  public int      ListsFilterIndex = 7;
  public int      StuffFilterIndex = 8;
  public int      FilesFilterIndex = 9;

  public bool     MakeInSubfolders = true;
  public bool     ParentFolder;

  public bool     RemoveEmpty;

  #endregion

  #region Options

  public bool     ProceedNames = true;
  public bool     RemoveFiles = true;
  public bool     PointToSpace = true;
  public bool     AloneToUpper = true;
  public bool     ToUpperCase = true;
  public bool     ToLowerCase;
  public bool     SentenceCase;
  public bool     QuoteToUpper;
  public bool     FirstToUpper;
  public bool     LeadingDigits;
  public bool     WithFollowed = true;
  public bool     RemoveBrackets = true;
  public bool     RemoveYear = true;

  public bool     WarnForFolder = true;
  public string   WarningFolder = "load,play,_?";

  public string   RemoveTypes = "url,lnk,tmp,ini";

  /// <summary>
  /// These lists are stored as single strings with the separators shown; like every other string
  /// field, they also pass through Paths.Correct in Correct.
  /// </summary>
  public string   RemoveAllFrom = "DivX|XviD|H.26|DVD|BDR|HDR|HDTV|WWW";
  public string   RemoveStrings = "[HQ]";
  public string   ChangeStrings = " _ |_";
  public string   ReplaceChars = " - | ";

  public string   AsConjunction = "ll,ve,or,and";
  public string   SingleToUpper = "i";

  public string   ExceptIfThese;
  public string   LowCasePrefix;
  public string   IfFollowedBy;

  public bool     InEachWord = true;
  public bool     AsSentence = true;
  public bool     InAlternative = true;
  public bool     OriginalTitle = true;
  public bool     InLocalTitles = true;

  public string   CollectTypes = "avi,mkv";

  public bool     CorrectInCDRom;
  public bool     VideoInPlaying;
  public bool     LookInSubfolders;

  public bool     DropFileExtension;

  public bool     LocalNames;
  public bool     LocalStudio;
  public bool     LocalPerson;
  public bool     ClearImages;
  public bool     RemoveStuff;

  public bool     PromptDelete = true;
  public bool     BackupOnOpen = true;
  public bool     SpeedUpInData;

  #endregion

  #region Dataviews

  public bool     AutoAddCover = true;
  public bool     CanLocalNames = true;
  public bool     SortInRight = true;
  public bool     SortedLists;
  public bool     CanDeleteRows;
  public bool     PromptToDelete = true;
  public bool     OverwriteItems = true;
  public bool     ByNextFilename = true;
  public bool     SetAwardsItems = true;

  public bool     DontCopyPaths = true;
  public bool     CopyWithMedia;

  public bool     DontAskForCopy;
  public bool     DontAskCorrect;

  public int      SortedNames;

  /// <summary>
  /// Masks queried by DeleteForRows and PromptForRows; RowsToDelete starts at 0, so none of its
  /// bits is set until it is changed.
  /// </summary>
  public int      RowsToDelete;
  public int      RowsToPrompt = 63;

  /// <summary>
  /// The constructor overwrites all six widths from the screen-dependent base size, so these fields
  /// start at 0 only until then.
  /// </summary>
  public int      SetCoverWidth;
  public int      SetPhotoWidth;
  public int      SetShotsWidth;
  public int      ForCoverWidth;
  public int      ForPhotoWidth;
  public int      ForShotsWidth;

  public int      MaximumRating = 10;
  public int      MaximumQuality = 10;
  public int      WaitDataTimeout = 40;
  public int      MaxImageSize = 256;
  public int      MinimumYear = 1900;

  public VideoFilm TitlesInVideo;
  public VideoFilm TitlesForView = VideoFilm.Local;
  public FilmTitle FilmTitleFrom = FilmTitle.Alternative;
  public FilmTitle TitleForVideo = FilmTitle.Alternative;

  #endregion

  #region Interface

  public bool     ShowViewer = true;
  public bool     ShowToolbar = true;
  public bool     ShowFilters = true;
  public bool     ShowLetters = true;
  public bool     ShowStatusbar = true;

  public bool     StatusbarTips = true;
  public bool     StatusbarLine;
  public bool     SetMinSize;
  public bool     WordWrapped;
  public bool     Enhancement = true;

  public bool     ChangedPlus = true;
  public bool     HideSplitters = true;
  public bool     ShowGoneItems = true;
  public bool     SaveHistory = true;
  public bool     ActionItems = true;

  public bool     PushedGroup;

  public bool     Hexadecimal;
  public bool     OtherCharSet;
  public bool     OtherCheckSet;

  public bool     UseCharColor = true;
  public bool     UseLastColor = true;

  public bool     SpacedAspect = true;
  public bool     ShowSpacedSize = true;
  public bool     ShowSizeSuffix;

  public bool     ShowTrueKilobyte = true;

  public bool     AddClearHistory = true;
  public bool     SortHistoryMenu;

  public bool     ListItemsInfo;
  public bool     ListItemParts;

  public bool     SecondActivate;
  public bool     PlayOnActivate = true;
  public bool     SpaceActivates = true;

  public bool     InHistorySets = true;
  public bool     ItemInHistory = true;

  public bool     InputInStates = true;
  public bool     DateInStates = true;
  public bool     ShowDaytime = true;

  public bool     CreatePlaylist = true;
  public bool     ClearPlaylists = true;

  public bool     InfoWithTime;
  public bool     ByAssociated;
  public bool     LastChecks = true;
  public bool     WithRecent;
  public bool     DBFullPath;

  public bool     LargeIntro;

  public byte     LeftButtons = 255;
  /// <summary>
  /// Mask read and written by the two ToReplaceItem overloads.
  /// </summary>
  public byte     ReplaceItem = 4;

  public int      TemporarySpan = 5;
  public int      InHistorySpan = 2000;
  public int      ItemHelpDelay = 700;
  public int      PlusForImage  = 300;

  public int      ToBeSeparated = 24;

  public int      SetButtonsSize = 25;
  public int      ButtonMarginY = 8;
  public int      ButtonMarginX;

  public int      ShowFilesCase;

  public DateTime PlaylistsClear;

  #endregion

  #region Data Viewer

  public bool     RefreshBrowser = true;

  public bool     ShowCover = true;
  public bool     ShowPhoto = true;
  public bool     ShowPopup = true;

  public bool     ShowOther = true;
  public bool     OtherName = true;
  public bool     ShowTrailer = true;
  public bool     VideoPlayer;

  public bool     ShowViewLine;
  public bool     SetToLastItem = true;
  public bool     KeepItemView = true;
  public bool     LongItemView = true;
  public bool     SetViewColor = true;
  public bool     OwnViewColor;
  public bool     OwnDarkColor;

  public bool     DateFilmAdded = true;
  public bool     ShowCopySize = true;
  public bool     LongPremieres = true;

  public bool     WithAwardItems = true;
  public bool     WithOscarImage = true;
  public bool     WithAwardImage = true;
  public bool     AllAwardImages;

  public bool     ShowFlagsItems;
  public bool     ShowViewWidth;
  public bool     SetMaxWidths;
  public bool     WithEmptyPhoto = true;
  public bool     WithEmptyCover = true;
  public bool     KeepBestWidth = true;
  public bool     HistoryInGroup = true;
  public bool     KeepForHistory = true;

  public bool     DesignParts = true;
  public int      BestViewWidth;
  public int      MaxCoverWidth;
  public int      MaxPhotoWidth;

  public int      ShowPhotoSize = 120;
  public int      ShowCoverSize = 120;
  public int      MaxInInfoPlus = 50;

  public int      ViewDegree1 = 30;
  public int      ViewDegree2 = 50;
  public int      ViewDegree3 = 75;

  public int      ListsInDark = 90;
  public string   ViewState;

  /// <summary>
  /// Byte masks handled by the ToShow method pairs below; the values shown are their initial bit
  /// patterns.
  /// </summary>
  public byte     ShowButtons = 255;
  public byte     CurrentItem = 60;
  public byte     WithAnyFlag = 16;

  public byte     HasUniqueID = 4;
  public byte     CanOpenItem = 35;
  public byte     HasAnyAward;

  #endregion

  #region Data Browser

  public bool     SetCaptionLight;
  public bool     SetCaptionBlack;

  public bool     FilterButtons = true;

  public bool     ShowFilmsLists = true;
  public bool     WithFlagsFilms = true;
  public bool     GenresInFilms = true;
  public bool     SeveralGenres;
  public bool     ShowFilmsTags;
  public bool     WithFilmsTags;
  public bool     WordsForFilms = true;
  public bool     FilmsWithYear = true;
  public bool     FilmsAnyVideo = true;
  public bool     ForWholeWords = true;
  public bool     WordsInShort;

  public bool     FilmsAreRated;
  public bool     SecondRatings;

  public bool     FilmsAreSeen;
  public bool     OnlyLastSeen;
  public bool     OnlyFirstSeen;

  public bool     FilmsInCountry;
  public bool     FilmsCountries;

  public bool     SyncedToVideo;
  public bool     SyncedToFilms;
  public bool     FromDateFilms;
  public bool     FromDateVideo;

  public bool     TillDateNames;
  public bool     OnlyInListPerson = true;
  public bool     PersonsRolesList = true;
  public bool     PersonsCountries = true;
  public bool     PremiereDates;
  public bool     ForDeathDates;

  public bool     ShowVideoList;
  public bool     InVideoCodecs;
  public bool     ForVideoCodec = true;
  public bool     WithFlagsVideo = true;
  public bool     WithVideoInfo;
  public bool     ForAudioCodec = true;
  public bool     WithSoundType;
  public bool     ShowVolumes;

  public bool     WithHimenInfo = true;
  public bool     WithFimenInfo = true;
  public bool     CurrentHuman = true;

  public bool     ResetValues = true;
  public bool     ShowSwitch = true;
  public bool     ShowOthers = true;

  public bool     ShowMusic;
  public bool     FilmLists;
  public bool     NameLists;
  public bool     FileLists;
  public bool     WFilmTags;

  public bool     DisksIssues;
  public bool     DisksProfits;
  public bool     DisksInTotal;

  #endregion

  #region Data Dialogs

  public bool     DecreaseSave;
  public bool     DecreaseSize = true;

  public bool     ExportImages = true;
  public bool     AddImageTitle = true;

  public bool     StretchItems = true;
  public bool     StretchShots = true;
  public bool     StretchCovers = true;
  public bool     StretchPhotos = true;

  public bool     ByMediaInfo;

  #endregion

  #region Win Forms

  #region Dialog

  public bool     CenterRights;
  public bool     RightChecks;

  public bool     ShowRatings;

  public bool     VideoIn3D;

  public StartInfo StartBigInfoBy;

  public bool     FilmTitleInVideo;

  public bool     NamesListForFilm;
  public bool     FilmsListForName;

  public bool     SortDescending;
  public bool     SortByLastName = true;

  #endregion

  #region BigInfo

  public bool     ListItemsTips = true;
  public bool     ListItemsPlus = true;
  public bool     ShowVideoPlus = true;
  public bool     AddVideoCount = true;
  public bool     RoundBrackets;
  public bool     RemoveInVideo;
  public bool     RemoveInFilms = true;
  public bool     WithEndingThe = true;
  public bool     CurrentInfo = true;

  public bool     UseItemLight = true;
  public bool     UseItemBlack = true;

  public bool     ByLightColor = true;
  public bool     ByDarkColor = true;

  public bool     DrawLineBack = true;
  public bool     UseGradDark = true;
  public bool     UseGradLight = true;
  public bool     UseLineLight;
  public bool     UseLineBlack;

  public bool     GrayDarkText;

  public bool     SetLightOdd;
  public bool     SetDarkOdd;

  public bool     SimpleScroll;
  public bool     SelectAtOnce;

  public bool     CountryFirst;
  public bool     SecondName;

  public int      LineEdgeLight = 30;
  public int      LineGradLight = 50;
  public int      LineBackLight = 5;

  public int      LineEdgeDark = 30;
  public int      LineGradDark = 50;
  public int      LineBackDark = 5;

  public int      InLightMode = 6;
  public int      InDarkMode = 6;
  public int      MaxInTipsPlus = 50;
  public int      MaxInBrackets = 11;
  public int      RightAtBottom = 8;
  public int      ShowInBottom = 7;

  public int      FindOutRight = 64;
  public Color    FindOutColor = Color.Black;
  public bool     FindOutBack = true;

  public byte     ListItemTip = 63;
  public byte     ListPlusTip = 5;
  public byte     FirstLocals;

  public bool     CopyListHeader = true;
  public bool     BreakForGroups;
  public bool     GroupLineBreak = true;
  public bool     SetGroupHeader = true;
  public bool     GroupSeparator = true;
  public bool     OrdinalNumbers;
  public bool     AddLeadingZero;
  public bool     ShowAtBottom = true;

  public string   CopySeparator = ";";
  public string   OrdinalHeader = "№";

  #endregion

  #region Form

  public bool     FriendPreview;
  public bool     PersonPreview;

  public bool     PreviewInMenu = true;
  public bool     WritePreviews = true;

  public bool     SortRecentActors = true;
  public bool     SortDatasiteItem = true;
  public bool     SortActorByWidth = true;
  public bool     SortWebsiteWidth = true;
  public bool     SortProgramsList;
  public bool     SortOpensVisible;
  public bool     SortStudiosItems;
  public bool     SortWebsiteItems;
  public bool     SortPartialWords;
  public bool     SortWholeWords;

  public bool     ProgramsHotKey;
  public bool     OpenViaHotKeys;

  public bool     CopyFilesMenu;

  public bool     MovieFlagsMenu;
  public bool     VideoFlagsMenu;
  public bool     MovieListsMenu;
  public bool     VideoListsMenu;
  public bool     HimenListsMenu = true;
  public bool     MovieActorMenu = true;
  public bool     MovieSitesMenu = true;
  public bool     VideoSitesMenu = true;
  public bool     HimenSitesMenu = true;
  public bool     FDoneSitesMenu = true;
  public bool     FSeenSitesMenu = true;
  public bool     MovieOpensMenu = true;
  public bool     VideoOpensMenu = true;
  public bool     FDoneOpensMenu = true;
  public bool     FSeenOpensMenu = true;
  public bool     PersonListMenu;
  public bool     HimenOpensMenu;

  public bool     RecentOnStart;

  #endregion

  public bool     ShowIntroForm = true;

  public bool     ShowLastCover = true;

  public bool     SetLastGroup = true;

  public bool     SelectItems = true;

  public byte     CurrentGroup;

  public byte     HasToImport = 4;
  public byte     HasToExport = 4;

  public bool     DontAskImport;

  public bool     StrictCompare;

  #endregion

  public Color    UsedViewColor = Color.Gainsboro;
  public Color    DarkViewColor = Color.DimGray;
  public Color    ItemLineLight = Color.AntiqueWhite;
  public Color    ItemLineBlack = Color.SaddleBrown;
  public Color    NewItemLight = Color.Navy;
  public Color    NewItemBlack = Color.Teal;
  public Color    CaptionLight = Color.DarkSlateGray;
  public Color    CaptionBlack = Color.DarkSlateGray;
  public Color    NoInSiteItems = Color.Navy;
  public Color    DisabledHotKeys = Color.Firebrick;

  public Color    SelectSpecial = Color.Blue;
  public Color    RecentlyUsed  = Color.Gray;

  #endregion

  #region Texts and values

  #region Prefrs and Dialogs

  public string   RecentChars;

  public string   ChecksPlus = "=+>";

  public string   SizeSuffixes = "Bytes, KB, MB, GB";
  /// <summary>
  /// Composite format for an image part number: 7 becomes ".00007".
  /// </summary>
  public string   ImagePartFormat = ".{0:D5}";

  /// <summary>
  /// With 720 and 576 this gives "720 x 576"; FileSizeFormat F0 prints whole numbers and
  /// RatingFormat F1 one decimal, so 7.46 shows as 7.5.
  /// </summary>
  public string   FrameSizeFormat = "{0} x {1}";
  public string   FileSizeFormat = "F0";
  public string   RatingFormat = "F1";

  public string   PartsSeparator = ",";
  public string   RepeatSeparator = ", ";

  public string   SecondAtFirst;
  public string   ShowEndingThe;

  #endregion

  #region Information in fields

  public string   TheEmptyStart = "the,das,le,la,les,a,un,une,l'";

  #endregion

  #region Datasite and Database

  public string   VideoTypes = "avi, divx, flv, ifo, mkv, m1v, m2v, m4v, mpg, mp2, mp4, swf, wmv";
  public string   MediaTypes = "doc, docx, pdf, rtf, txt, idx, psb, sub, srt, ass, ssa, smi";
  public string   ImageTypes = "jpg, png, gif, jpeg";

  public string   PlaysTypes = "m3u";
  public string   FilesTypes = "reg";

  #endregion

  #region Others
  public string   PersonInfo;
  public string   OnScreenKeys = "osk.exe";
  public string   CharacterMap = "charmap.exe";

  public string   DontShowParts = "video_ts, vts_";

  public string   DefaultDVD;
  public string   DefaultPlayer;
  public string   AnotherPlayer;
  public string   ClickingPlayer;
  public string   DvdParams;
  public string   DefParams;
  public string   AnyParams;
  #endregion

  #endregion

  #region Win Forms

  /// <summary>
  /// Fixed-size arrays whose lengths come only from these initializers, so code that indexes them
  /// must stay within these bounds; of these, the constructor passes only the three string arrays
  /// to ConfigFile.EmptyArray.
  /// </summary>
  public string[] TemplateList = new string[20];
  /// <summary>
  /// RecentMovied and MoviedMovies are parallel: RecentDatabases always edits both at the same
  /// index, so entry i of the counts belongs to entry i of the paths.
  /// </summary>
  public string[] RecentMovied = new string[8];
  public int[]    MoviedMovies = new int[8];
  public int[]    RecentActors = new int[12];

  public int[]    FreeIndices = new int[6];
  public int[]    LastItemIDs = new int[6];

  public int[]    ListBools = new int[6];
  public int[]    InColumns = new int[6];

  public int[]    ThisSplits = new int[8];
  public int[]    ThisWidths = new int[16];

  public int[]    ViewSplits = new int[16];

  public int[]    GetSetIEWP = new int[4];
  public int[]    GetSetIEWS = new int[4];

  public int[]    HistoryIDs = new int[32];

  public string[] InFilters = new string[6];

  /// <summary>
  /// Indexed by ItemKind; the constructor sets the Items, Films and Videos slots to 8, and any
  /// other slot stays 0.
  /// </summary>
  public byte[]   LastItems = new byte[6];

  #region BigInfo
  public bool     ShowItemImage = true;
  public bool     ChameleonEdge = true;

  public bool     ShowWithControl = true;
  public bool     ReleasedControl = true;

  public bool     CopyItemImage;
  public bool     SaveItemImage;

  public int      ShowImageTime = 5000;
  public int      ShowImageSize = 158;

  public int      ImageEdgeDark;
  public int      ImageEdgeLight = 20;

  public bool     WordsWithTags;

  public string   PrefixByNames = "season, episode";

  public bool     ShowLetterTip = true;
  public bool     LastFileInTip;

  public bool     TextItemsTips = true;
  public bool     AddFilmYear;

  public int      WebSiteFilm;
  public int      WebSiteName;
  #endregion

  #region Data Browser

  public int      LeftWidth_T = -1;
  public int      LeftWidth_F = -1;
  #endregion

  public bool     UnlockSize;
  public bool     StartupSet;

  public bool     DeleteInHistory = true;

  public string   RegFilePath;

  #region Dialog

  public bool     ShowRated;
  public bool     RatingsTip = true;

  public bool     SetRatings = true;
  public bool     Refresh_1 = true;
  public bool     Refresh_2 = true;
  public bool     ReplaceIt;
  public bool     ReverseIt;
  public bool     Ratings_1 = true;
  public bool     Ratings_2 = true;
  public string   KP_Ratings = "https://rating.kinopoisk.ru/{0}.xml";

  public int      DelayIn_1 = 30;
  public int      DelayIn_2 = 15;

  public bool     RotateCover = true;
  public bool     RotatePhoto;
  public bool     RotateColor;

  public int      ShowCoverSpan = 10;
  public int      ShowPhotoSpan = 10;

  public string   OMDb_Info = "http://www.omdbapi.com/?t={0}+y={1}+i={2}+plot=short+tomatoes={3}";

  public bool     InfoInWeb = true;
  public bool     IMDbRate2 = true;

  public bool     RatingsSet = true;
  public bool     InTomatoes;
  public bool     FilmShort;
  public bool     SaveCover;
  #endregion

  #endregion

  public float    CoverInHeight = 1.4F;

  public bool     DontAskFolders;

  public bool     FilmInWeb = true;
  public bool     FromRecent;

  public byte     InLastLists;
  public int      InLastCount = 128;

  public bool     InWebInfo = true;
  public bool     SetMiniOdd;

  public int      KeepWatching = 7;
  public bool     SizeByKeys;

  /// <summary>
  /// {0} is the header text, placed in a bold, underlined cell of its own table row.
  /// </summary>
  public string   HeadersHtml = "<tr><td><b><u>{0}</u></b></td></tr>";
  public bool     InfoWrapped = true;

  public string   DontOpenDisks;
  public bool     LookInNetwork;
  public bool     WatchNetDisks;

  public bool     ListColumnTip = true;
  public bool     WaitsForOver;
  public bool     UseOverLight = true;
  public bool     UseOverBlack = true;
  public int      LineOverDark = 40;
  public int      LineOverLight = 60;

  public bool[]   ShowLinkIn = new bool[4];
  public string[] OpenLinkIn = new string[4];
  public string[] LinkParams = new string[4];

  public bool     ListItemsHelp = true;
  public int      CopyImageSize = 158;
  public bool     ToBeSeenFilm;

  public string   SiteLink;
  public string   MailLink = "author@catalog-mail.example";

  public bool     InfoInFilms = true;
  public bool     InfoInVideo = true;
  public bool     ForNumLock;
  public bool     Tomatoes;
  public bool     ExtendFolders;
  public bool     VideoQuality;
  public bool     ShowShots = true;
  public bool     NextSizesCase;

  public int      NextViewWidth;

  /// <summary>
  /// Sentinel kept as the last field: Correct sets it to version, and on load it rejects the data
  /// when the stored byte differs.
  /// </summary>
  public byte     ending;

  /// <summary>
  /// Fills every default that needs computing, in an order that matters: the database folders must
  /// be set before SetDatabasePath reads DBaseFolderIn, and the Movies-based folders before the
  /// CombineFolder calls rewrite them.
  /// </summary>
  public Config()
  {
      // configVersion belongs to the base class; it is stamped with this class's version.
      configVersion = version;

      // All four database-related folders start at the shared application-data folder.
      DBaseImportIn
          = DBaseExportIn
          = PrefrFolderIn
          = DBaseFolderIn
          = Paths.CommonAppFolder;

      ListsFolderIn = Paths.InnerFileFolder;

      // Passing null makes SetDatabasePath build the default Movied.mvd path in DBaseFolderIn and
      // the Exported subfolders beside it.
      SetDatabasePath(null);

      // Eleven folders share one private Movies path at first; the CombineFolder calls below give
      // ten of them a named subfolder, while StuffFolderIn keeps the plain path.
      copiedPlaying
          = playingFolder
          = CoverFolderIn
          = VideoFolderIn
          = ShotsFolderIn
          = MediaFolderIn
          = PhotoFolderIn
          = ImageFolderIn
          = FilesFolderIn
          = StuffFolderIn
          = SavePlaylists
          = Paths.GetPrivatePath("Movies");

      // Base image width: 330 on wide screens, otherwise 300.
      int size = Program.WideScreen ? 330 : 300;

      SetCoverWidth
          = SetPhotoWidth
          = SetShotsWidth
          = size;

      // With size 300 the For and Max widths become 330; with 330 they become 360.
      ForCoverWidth
          = ForPhotoWidth
          = ForShotsWidth
          = MaxCoverWidth
          = MaxPhotoWidth
          = size + 30;

      // BestViewWidth is size + 12, and NextViewWidth is 30 more: 312 and 342 for size 300, 342
      // and 372 for 330.
      NextViewWidth
          = (BestViewWidth = size + 12) + 30;

      // Each call rewrites its field through ref, combining the named subfolder onto the Movies
      // path set above.
      Paths.CombineFolder(  ref MediaFolderIn, "Media"    );
      Paths.CombineFolder(  ref VideoFolderIn, "Videos"   );
      Paths.CombineFolder(  ref CoverFolderIn, "Covers"   );
      Paths.CombineFolder(  ref ShotsFolderIn, "FShots"   );
      Paths.CombineFolder(  ref PhotoFolderIn, "Photos"   );
      Paths.CombineFolder(  ref ImageFolderIn, "People"   );
      Paths.CombineFolder(ref copiedPlaying, "Copied"   );
      Paths.CombineFolder(ref playingFolder, "Playing"  );
      Paths.CombineFolder(ref FilesFolderIn, "Trailers" );
      Paths.CombineFolder(ref SavePlaylists, "Playlists");

      // When the user's video folder is available, it replaces the Videos subfolder just built; a
      // null result leaves that default in place.
      string xPath = Paths.GetSpecialPath(@"MyVideos");

      if (xPath != null)
      {
          VideoFolderIn = xPath;
      }

      // Copied after the override above, so both follow whichever video folder was kept.
      InVideoFolder =
      CollectFolder = VideoFolderIn;
      CoverFolderDB = CoverFolderIn;

      // These file paths are fixed here from the folders already chosen; changing PrefrFolderIn or
      // ListsFolderIn later does not move them.
      PrefrFilePath = Path.Combine(PrefrFolderIn, "Movied.cfg");
      SListFilePath = Path.Combine(ListsFolderIn, "WSites.mvl");
      PListFilePath = Path.Combine(ListsFolderIn, "POpen.mvl");
      // An empty MediaInfo.dll folder is searched for from the program's folder (MediaInfoDll).
      MediaInfoPath = "";

      // The chained assignment goes through the CoverImagesEx and PhotoImagesEx setters, which
      // ignore a folder that does not exist. PictureFolder still receives the value, because an
      // assignment expression yields the assigned value rather than rereading the property.
      PictureFolder =
      CoverImagesEx = PhotoImagesEx = Paths.GetSpecialPath(@"MyPictures");

      ProgramFolder = Environment.
                      GetFolderPath(Environment.SpecialFolder.ProgramFiles);

      // Only the three string arrays are passed; the int and byte arrays keep their zero slots.
      ConfigFile.EmptyArray(RecentMovied );
      ConfigFile.EmptyArray(TemplateList );
      ConfigFile.EmptyArray(InFilters    );

      LastItems[ (int)ItemKind.Items  ] = 8;
      LastItems[ (int)ItemKind.Films  ] = 8;
      LastItems[ (int)ItemKind.Videos ] = 8;

      // Every player entry starts with the same program name, and each parameter string below with
      // %a.
      DefaultDVD =
      DefaultPlayer =
      AnotherPlayer = ClickingPlayer = "wmplayer.exe";

      DvdParams = DefParams = AnyParams = "%a";

      SecondAtFirst = ShowEndingThe = ", {0}";

      // BlackTextures, LightTextures and WebBrowser are base-class settings that get their
      // defaults here.
      BlackTextures =
      LightTextures = "Default";

      WebBrowser = @"IExplore.exe";

      // The loop bound comes from OpenLinkIn.Length, so LinkParams must be at least as long;
      // ShowLinkIn stays all false.
      for (int xi = 0; xi < OpenLinkIn.Length; xi++)
      {
          OpenLinkIn[xi] = @"IExplore.exe";
          LinkParams[xi] = "%a";
      }

      // Runs the playing-folder setters so that copiedDVolume and playingVolume are filled for
      // folders that already exist.
      ResetPlayingFolders();

      // Setting current near the end means Current hands out only a fully initialised object, and
      // the callback that follows sees it.
      current = this;

      Common.Callback(ConfigChanged);
  }

  /// <summary>
  /// Returns false and installs fresh defaults when loaded data carries the wrong ending marker;
  /// otherwise it adjusts string fields in place and returns true.
  /// </summary>
  protected override bool Correct(bool load)
  {
    // When load is false the check is skipped, and ending is simply stamped below.
    if (load && ending != version)
    {
      // The new object is not kept here; its constructor makes it Current and raises
      // ConfigChanged, and that is what replaces the rejected settings.
      new Config();

      return false;
    }

    ending = version;

    // The field loop below tests for the type name String, so it skips string arrays; RecentMovied
    // gets its own correction here, and the other string arrays are not corrected.
    ConfigFile.Correct(RecentMovied, load);

    // Walks every field reported by Reflected.GetFields and casts each item to FieldInfo.
    var xFields = Reflected.GetFields(this);

    while (xFields.MoveNext())
    {
    FieldInfo xField = (FieldInfo)xFields.Current;

    // Comparing type names lets plain string fields through and skips string[] (named String[]),
    // Color, numbers and all other types.
    if (xField.FieldType.Name != "String")
    {
      continue;
    }

    string xPath = (string)xField.GetValue(this);
    // A value is written back only when the returned string differs in content, since != on two
    // strings compares text, not references.
    string xNew  = Paths.Correct(xPath, load);

    if (xNew != xPath)
    {
      xField.SetValue(this, xNew);
    }
    }

    // After a load, the setters recompute the volumes for the restored playing folders; a folder
    // that no longer exists keeps its old volume.
    if (load)
    {
    ResetPlayingFolders();
    }

    return true;
  }

  #region Computed values
  /// <summary>
  /// Per-database folder beside the database: DBaseFolderIn C:\Data with DatabasePath
  /// C:\Data\Movied.mvd gives C:\Data\_Movied.
  /// </summary>
  public string DBImagesFolder
  {
    get
    {
    return Paths.Combine(DBaseFolderIn, "_" + DatabaseName);
    }
  }

  /// <summary>
  /// A named subfolder of DBImagesFolder; for example, Covers inside the _Movied folder above.
  /// </summary>
  public string GetStuffFolder(string name)
  {
    return Paths.Combine(DBImagesFolder, name);
  }

  /// <summary>
  /// File name without its folder or extension, so Movied.mvd yields Movied; a null DatabasePath
  /// gives null.
  /// </summary>
  public string DatabaseName
  {
    get
    {
    return Path.GetFileNameWithoutExtension(DatabasePath);
    }
  }
  #endregion

  /// <summary>
  /// Sets the database file and keeps DBaseFolderIn and the exported folders in step with that
  /// file's folder.
  /// </summary>
  public void SetDatabasePath(string filePath)
  {
    string xFolder;

    if (filePath != null)
    {
       DatabasePath = filePath;

    xFolder = Path.GetDirectoryName(filePath);
    }
    else
    {
       // With null, the default file Movied.mvd in the current DBaseFolderIn is used, and xFolder
       // is that folder.
       DatabasePath = Path.Combine(
                     (xFolder = DBaseFolderIn), "Movied.mvd");
    }

    // Export folders are rebuilt in the null case and whenever the new file lives in a different
    // folder; a file in the same folder leaves the existing export paths untouched.
    if (filePath == null || !Paths.TheSameFolder(DBaseFolderIn, xFolder))
    {
    // Each statement is split across lines: CoverFolderEx, PhotoFolderEx, ShotsFolderEx,
    // ImageFolderEx and CardsFolderEx become Covers, Photos, FShots, People and Cards under
    // folder\Exported. For D:\Db\New.mvd, CoverFolderEx is D:\Db\Exported\Covers.
    string xPath = Paths.Combine(xFolder, "Exported"); CoverFolderEx =
           Paths.Combine(xPath, "Covers"  ); PhotoFolderEx =
           Paths.Combine(xPath, "Photos"  ); ShotsFolderEx =
           Paths.Combine(xPath, "FShots"  ); ImageFolderEx =
           Paths.Combine(xPath, "People"  ); CardsFolderEx =
           Paths.Combine(xPath, "Cards"   );

    // DBaseFolderIn moves to the new folder only after TheSameFolder has compared against its old
    // value.
    DBaseFolderIn = xFolder;
    }
  }

  /// <summary>
  /// Negative indexes, such as the -1 that Array.IndexOf returns for an unknown path, change
  /// nothing; otherwise the same index goes to FromItemList for both parallel arrays, with an empty
  /// string and 0 as the values passed.
  /// </summary>
  public void RecentDatabases(int index)
  {
    if (index < 0)
    {
    return;
    }

    FromItemList(RecentMovied, index, ""); FromItemList(MoviedMovies,
                                                        index, 0);
  }

  public void RecentDatabases(string filePath, int count)
  {
    // Empty paths are ignored, so neither array changes.
    if (Common.IsEmpty(filePath))
    {
    return;
    }

    // Looks up the path and passes its position to the index overload first, so an existing entry
    // is handled there before the path and its count are put at position 0. Array.IndexOf matches
    // exact text only, so paths that differ in letter case count as different.
    var xList = RecentMovied; RecentDatabases(Array.IndexOf(xList,
                                                            filePath));
    IntoItemList(xList, 0, filePath); IntoItemList(MoviedMovies,
                                                   0, count);
  }

  public bool HasDatabases
  {
    get
    {
    // True when RecentMovied holds any entry, as judged by Common.StringListIsEmpty.
    return !Common.StringListIsEmpty(RecentMovied);
    }
  }

  public bool UseLastItems
  {
    get
    {
    // Compares the stored DatabaseItems name with the current DatabasePath through
    // Common.SameNames.
    return Common.SameNames(DatabaseItems, DatabasePath);
    }
  }

  #region Methods

  /// <summary>
  /// Each mask reader passes its field and the index to Common.HasBit; the matching two-argument
  /// writer below stores Common.SetBit's result in that same field, so the reads and writes for one
  /// group always share a single field.
  /// </summary>
  public bool DeleteForRows(int index)
  {
    return Common.HasBit(RowsToDelete, index);
  }

  public bool PromptForRows(int index)
  {
    return Common.HasBit(RowsToPrompt, index);
  }

  public bool ToReplaceItem(int inCase)
  {
    return Common.HasBit(ReplaceItem, inCase);
  }

  public bool ToShowButtons(int groupIndex)
  {
    return Common.HasBit(ShowButtons, groupIndex);
  }

  public bool ToShowForItem(int groupIndex)
  {
    return Common.HasBit(CurrentItem, groupIndex);
  }

  public bool ToShowCanOpen(int groupIndex)
  {
    return Common.HasBit(CanOpenItem, groupIndex);
  }

  public bool ToShowAnyFlag(int groupIndex)
  {
    return Common.HasBit(WithAnyFlag, groupIndex);
  }

  public bool ToShowImports(int groupIndex)
  {
    return Common.HasBit(HasToImport, groupIndex);
  }

  public bool ToShowExports(int groupIndex)
  {
    return Common.HasBit(HasToExport, groupIndex);
  }

  public bool ToShowItemTip(int groupIndex)
  {
    return Common.HasBit(ListItemTip, groupIndex);
  }

  public bool ToShowPlusTip(int groupIndex)
  {
    return Common.HasBit(ListPlusTip, groupIndex);
  }

  public bool ToShowAsFirst(int groupIndex)
  {
    return Common.HasBit(FirstLocals, groupIndex);
  }

  public bool ToShowInAward(int groupIndex)
  {
    return Common.HasBit(HasAnyAward, groupIndex);
  }

  public bool ToShowIdentif(int groupIndex)
  {
    return Common.HasBit(HasUniqueID, groupIndex);
  }

  public void ToShowButtons(int groupIndex, bool show)
  {
    // The mask is passed by value, so the result must be assigned back for the change to take
    // effect; the same holds for every writer below.
    ShowButtons = Common.SetBit(ShowButtons,
                                groupIndex, show);
  }

  public void ToShowForItem(int groupIndex, bool show)
  {
    CurrentItem = Common.SetBit(CurrentItem,
                                groupIndex, show);
  }

  public void ToShowCanOpen(int groupIndex, bool show)
  {
    CanOpenItem = Common.SetBit(CanOpenItem,
                                groupIndex, show);
  }

  public void ToShowAnyFlag(int groupIndex, bool show)
  {
    WithAnyFlag = Common.SetBit(WithAnyFlag,
                                groupIndex, show);
  }

  public void ToShowImports(int groupIndex, bool show)
  {
    HasToImport = Common.SetBit(HasToImport,
                                groupIndex, show);
  }

  public void ToShowExports(int groupIndex, bool show)
  {
    HasToExport = Common.SetBit(HasToExport,
                                groupIndex, show);
  }

  public void ToShowItemTip(int groupIndex, bool show)
  {
    ListItemTip = Common.SetBit(ListItemTip,
                                groupIndex, show);
  }

  public void ToShowPlusTip(int groupIndex, bool show)
  {
    ListPlusTip = Common.SetBit(ListPlusTip,
                                groupIndex, show);
  }

  public void ToShowAsFirst(int groupIndex, bool show)
  {
    FirstLocals = Common.SetBit(FirstLocals,
                                groupIndex, show);
  }

  public void ToShowInAward(int groupIndex, bool show)
  {
    HasAnyAward = Common.SetBit(HasAnyAward,
                                groupIndex, show);
  }

  public void ToShowIdentif(int groupIndex, bool show)
  {
    HasUniqueID = Common.SetBit(HasUniqueID,
                                groupIndex, show);
  }

  public void ToReplaceItem(int inCase, bool replace)
  {
    ReplaceItem = Common.SetBit(ReplaceItem, inCase, replace);
  }

  /// <summary>
  /// The index selects one of six names; 2 gives CardsFolderEx\Persons, and an index outside 0 to 5
  /// throws IndexOutOfRangeException.
  /// </summary>
  public string GetCardsFolder(int index)
  {
    string[] xNames = { "Films", "Videos", "Persons",
                        "People", "Done", "Shown"  };

    return Paths.Combine(CardsFolderEx, xNames[index]);
  }

  #endregion

  #region Path properties

  public string CoverImagesEx
  {
    get
        {
        // Before returning, refreshes coverImagesEx through FileSystem.GetRealPath with the stored
        // volume; because the field is passed by ref, it may change here.
        FileSystem.GetRealPath(ref coverImagesEx, coversDVolume);

        return coverImagesEx;
        }

    set
        {
        // A folder that does not exist is silently ignored, leaving both the path and
        // coversDVolume as they were; an existing one is stored, and its volume is recorded
        // through FileSystem.GetInVolume.
        if (Directory.Exists(value))
        {
          coversDVolume = FileSystem.GetInVolume(coverImagesEx = value);
        }
        }
  }

  /// <summary>
  /// Same pattern as CoverImagesEx, for photo images and photosDVolume.
  /// </summary>
  public string PhotoImagesEx
  {
    get
        {
        FileSystem.GetRealPath(ref photoImagesEx, photosDVolume);

        return photoImagesEx;
        }

    set
        {
        if (Directory.Exists(value))
        {
          photosDVolume = FileSystem.GetInVolume(photoImagesEx = value);
        }
        }
  }

  public string CopiedPlaying
  {
    get
        {
        FileSystem.GetRealPath(ref copiedPlaying, copiedDVolume);

        return copiedPlaying;
        }
    set
        {
        if (Directory.Exists(value))
        {
          // Unlike the image folders, this setter records the volume through
          // FileSystem.AddToWatch.
          copiedDVolume = FileSystem.AddToWatch(copiedPlaying = value);
        }
        }
  }

  /// <summary>
  /// Same pattern as CopiedPlaying, for the playing folder and playingVolume.
  /// </summary>
  public string PlayingFolder
  {
    get
        {
        FileSystem.GetRealPath(ref playingFolder, playingVolume);

        return playingFolder;
        }
    set
        {
        if (Directory.Exists(value))
        {
          playingVolume = FileSystem.AddToWatch(playingFolder = value);
        }
        }
  }

  /// <summary>
  /// Prefers the copied folder, falls back to the playing folder, and is null when ReadyToCopy
  /// finds neither. ReadyToCopy has already refreshed the fields through ref, so the raw fields are
  /// returned.
  /// </summary>
  public string PlayVideoFrom
  {
    get
            {
            if (!ReadyToCopy(1))
            {
              if (!ReadyToCopy(2))
            {
              return null;
            }

            return playingFolder;
            }

            return copiedPlaying;
            }
  }
  #endregion

  #region Test properties

  public bool ReadyToCopy(int cases)
  {
    // Bit 1 selects the copied folder and bit 2 the playing folder; with cases 3, the playing
    // folder is tried only when the copied one fails, because || stops at the first true. Each
    // test calls FileSystem.GetRealPath, which can update the field through ref.
    return ((cases & 1) != 0 &&
             FileSystem.GetRealPath(ref copiedPlaying, copiedDVolume))
    ||
          ((cases & 2) != 0 &&
             FileSystem.GetRealPath(ref playingFolder, playingVolume));
  }

  public bool IsPlayingFolder(string folderPath)
  {
  // && binds tighter than ||, so each side needs a non-empty folder, a successful ReadyToCopy for
  // it and a TheSameFolder match; the empty check runs first and keeps GetRealPath from being
  // called on an empty field.
  return !Common.IsEmpty(copiedPlaying) && ReadyToCopy(1) &&
             Paths.TheSameFolder(folderPath,  copiedPlaying)
         ||
         !Common.IsEmpty(playingFolder) && ReadyToCopy(2) &&
             Paths.TheSameFolder(folderPath, playingFolder);
  }

  /// <summary>
  /// Builds the target path for a film file inside a playing folder, or returns null when no folder
  /// is available.
  /// </summary>
  public string InPlayingFolder(string path, string folder)
  {
  // An empty folder argument switches to PlayVideoFrom and is the only case that enables the
  // fallback further down.
  bool together = Common.IsEmpty(folder);

  if (together)
  {
    folder = PlayVideoFrom;
  }

  // Covers an empty path and also the case where PlayVideoFrom returned null.
  if (Common.HaveEmpty(path, folder))
  {
    return null;
  }

  // noYear is needed for GetFilmTitle's ref parameter but is not used afterwards.
  bool noYear = false; string title =
        MainForm.GetFilmTitle(path, true, ref noYear);

  // A file with a real extension that is not a DVD path becomes folder\title plus its original
  // extension; otherwise the result is folder\<name of the file's parent folder>\title. For
  // X\Set\a.avi, the first form gives folder\title.avi.
  path = Path.Combine(folder, !Common.NoTrueExtension(path) &&
                  !AppSettings.IsPathFromDVD(path) ?
                  title + Path.GetExtension(path) : Path.Combine(
                  Path.GetFileName(Path.GetDirectoryName(path)), title));

  // Fallback: when the copied folder was chosen automatically, the file is not there, and the
  // playing folder is ready, the call repeats for playingFolder. That call receives a non-empty
  // folder, so together is false there and it cannot recurse again.
  if (together && folder != playingFolder &&
      !FileSystem.FileExists(path) && ReadyToCopy(2))
  {
    return InPlayingFolder(path, playingFolder);
  }

  return path;
  }

  public void ResetPlayingFolders()
  {
    // Assigns each field to its own property, so the setter re-checks that the folder exists and,
    // if it does, re-registers it with FileSystem.AddToWatch and updates its volume; a missing
    // folder keeps its previous volume.
    CopiedPlaying = copiedPlaying;
     PlayingFolder = playingFolder;
  }
  #endregion
}
