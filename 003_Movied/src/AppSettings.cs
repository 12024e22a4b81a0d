/*
 * Holds the program's settings as public static fields, gives them defaults in the static
 * constructor, and turns several text settings into ready-to-use arrays. Init hooks PostChanging
 * and TestForValue into the AppConfig callbacks, copies stored values into every public static
 * field found by reflection, then normalizes and clamps them. PostChanging rebuilds the parsed
 * arrays and the Local file-type lists for the setting whose name it is given. Paired properties
 * read and write the dark or light variant of a setting according to AppConfig.BlackMode. The
 * rating helpers fetch scores from Kinopoisk or OMDb, cache raw OMDb responses per request in
 * received, and keep formatted rating text in two InFileItems stores that SaveRatings writes out.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;

/// <summary>
/// Derives from AppConfig, whose static members (BlackMode, SetCommon, items, GetItem, SetItem,
/// InMinMaxValue and the HasChanged and TestValues callbacks) this class uses without declaring
/// them.
/// </summary>
class AppSettings: AppConfig
{
 // Main
  public static bool   TurnMenu;
  public static bool   ShowToolbar;
  public static bool   ShowStatusbar;
  public static bool   StatusbarTips;
  public static bool   StatusbarLine;
  public static bool   LargeIntro;
  public static bool   StartupSet;
 // Files
  public static bool   RemoveEmpty;
  public static bool   ParentFolder;
  public static bool   RemoveFiles;
  public static bool   ProceedNames;
  /// <summary>
  /// Raw list separated by commas or spaces; PostChanging normalizes it in place through
  /// GetExtensions and keeps the split result in collectTypes.
  /// </summary>
  public static string CollectTypes;  // List of file extensions
  /// <summary>
  /// Normalized the same way as CollectTypes; the split result goes to removeTypes.
  /// </summary>
  public static string RemoveTypes;   // List of file extensions
  /// <summary>
  /// Pipe-separated list; PostChanging splits it into removeAllFrom with InName.Split and the flag
  /// true.
  /// </summary>
  public static string RemoveAllFrom; // List of strings
  /// <summary>
  /// Pipe-separated like RemoveAllFrom; its split result goes to removeStrings.
  /// </summary>
  public static string RemoveStrings; // List of strings
  public static string ChangeStrings;
  public static string ReplaceChars;
  public static string AsConjunction;
  public static string SingleToUpper;
  public static string ExceptIfThese;
  public static string LowCasePrefix;
  public static string IfFollowedBy;
  public static bool   LeadingDigits;
  public static bool   WithFollowed;
  public static bool   ToUpperCase;
  public static bool   ToLowerCase;
  public static bool   SentenceCase;
  public static bool   QuoteToUpper;
  public static bool   FirstToUpper;
  public static bool   PointToSpace;
  public static bool   AloneToUpper;
  /// <summary>
  /// Gets no default in the constructor; TestForValue sets it to the middle character of
  /// FrameSizeFormat, and GetFrameString uses it as the separator between width and height.
  /// </summary>
  public static char   FrameSizeChar;
  /// <summary>
  /// Trimmed in TestForValue. Its middle character must be the width and height separator, because
  /// FrameSizeChar is taken from index Length/2.
  /// </summary>
  public static string FrameSizeFormat;
  /// <summary>
  /// Numeric format string passed to float.ToString in GetRating(float); with the default F1, a
  /// rating of 7.844 shows as 7.8.
  /// </summary>
  public static string RatingFormat;
  public static string FileSizeFormat;
  public static bool   DropFileExtension;
  public static bool   LookInSubfolders;
  public static bool   MakeInSubfolders;
  public static bool   ShowSizeSuffix;
  public static bool   ShowSpacedSize;
  public static bool   ShowTrueKilobyte;
  public static bool   WarnForFolder;
  public static string WarningFolder;
  public static bool   SpeedUpInData;
  public static bool   BackupOnOpen;
  public static bool   RemoveYear;
  public static bool   RemoveBrackets;
  public static bool   KeepItemView;
  public static bool   LongItemView;
  public static bool   HideSplitters;
  public static bool   ShowFilters;
  public static bool   ShowLetters;
  public static bool   ShowViewer;
  public static bool   SetToLastItem;
  public static bool   ShowViewLine;
  public static bool   InfoInFilms;
  public static bool   InfoInVideo;
  public static bool   InfoWithTime;
  public static bool   PushedGroup;
  public static bool   SetMinSize;
  public static bool   ShowViewWidth;
  public static bool   KeepBestWidth;
  public static bool   ActionItems;
  public static bool   SelectItems;
  public static bool   SetLastGroup;
  public static bool   SpacedAspect;
  public static bool   ShowGoneItems;
  public static bool   ShowFilmsLists;
  public static bool   WordsForFilms;
  public static bool   FilmsWithYear;
  public static bool   FilmsAnyVideo;
  public static bool   GenresInFilms;
  public static bool   SeveralGenres;
  public static bool   FilmsInCountry;
  public static bool   FilmsCountries;
  public static bool   FilmsAreRated;
  public static bool   SecondRatings;
  public static bool   FilmsAreSeen;
  public static bool   ToBeSeenFilm;
  public static bool   OnlyFirstSeen;
  public static bool   OnlyLastSeen;
  public static bool   SyncedToVideo;
  public static bool   SyncedToFilms;
  public static bool   FromDateFilms;
  public static bool   FromDateVideo;
  public static bool   TillDateNames;
  public static bool   PremiereDates;
  public static bool   ForDeathDates;
  public static bool   ShowVolumes;
  public static bool   WithVideoInfo;
  public static bool   WithHimenInfo;
  public static bool   WithFimenInfo;
  public static bool   InVideoCodecs;
  public static bool   WithSoundType;
  public static bool   ForAudioCodec;
  public static bool   ForVideoCodec;
  public static bool   WithFlagsFilms;
  public static bool   WithFlagsVideo;
  public static bool   ShowVideoList;
  public static bool   PersonsCountries;
  public static bool   OnlyInListPerson;
  public static bool   PersonsRolesList;
  public static bool   CurrentHuman;
  public static bool   InEachWord;
  public static bool   AsSentence;
  public static bool   AddFilmYear;
  public static bool   InAlternative;
  public static bool   OriginalTitle;
  public static bool   InLocalTitles;
  public static bool   WritePreviews;
  public static bool   PreviewInMenu;
  public static bool   FriendPreview;
  public static bool   PersonPreview;
  public static bool   ProgramsHotKey;
  public static bool   OpenViaHotKeys;
  public static bool   SortHistoryMenu;
  public static bool   SaveHistory;
  public static bool   InHistorySets;
  public static bool   ItemInHistory;
  public static bool   HistoryInGroup;
  public static bool   KeepForHistory;
  public static bool   AddClearHistory;
  public static bool   DeleteInHistory;
  public static bool   SortRecentActors;
  public static bool   SortDatasiteItem;
  public static bool   MovieActorMenu;
  public static bool   MovieSitesMenu;
  public static bool   VideoSitesMenu;
  public static bool   FSeenSitesMenu;
  public static bool   FDoneSitesMenu;
  public static bool   HimenSitesMenu;
  public static bool   MovieOpensMenu;
  public static bool   VideoOpensMenu;
  public static bool   FDoneOpensMenu;
  public static bool   FSeenOpensMenu;
  public static bool   HimenListsMenu;
  public static bool   MovieListsMenu;
  public static bool   VideoListsMenu;
  public static bool   MovieFlagsMenu;
  public static bool   VideoFlagsMenu;
  public static bool   HimenOpensMenu;
  public static bool   PersonListMenu;
  public static bool   SortProgramsList;
  public static bool   SortStudiosItems;
  public static bool   SortWebsiteItems;
  public static bool   SortOpensVisible;
  public static bool   SortWebsiteWidth;
  public static bool   SortActorByWidth;
  public static bool   SortPartialWords;
  public static bool   SortWholeWords;
  public static bool   SecondName;
  public static bool   LocalNames;
  public static bool   LocalStudio;
  public static bool   LocalPerson;
  public static bool   LongPremieres;
  public static bool   SortInRight;
  public static bool   SortedLists;
  public static int    SortedNames;
  public static bool   WordsInShort;
  public static bool   ForWholeWords;
  public static bool   TextItemsTips;
  public static bool   LastFileInTip;
  public static bool   ListItemParts;
  public static bool   ListItemsInfo;
  public static bool   ListItemsTips;
  public static bool   ListItemsHelp;
  public static bool   ListItemsPlus;
  public static bool   ListColumnTip;
  public static bool   InputInStates;
  public static bool   DateInStates;
  public static bool   ShowDaytime;
  public static bool   CurrentInfo;
  public static bool   SortByLastName;
  public static bool   SortDescending;
  public static bool   SelectAtOnce;
  public static bool   SimpleScroll;
  public static bool   RightChecks;
  public static bool   CenterRights;
  public static bool   CanLocalNames;
  public static bool   ShowAtBottom;
  public static bool   CountryFirst;
  public static bool   RemoveStuff;
  public static bool   PromptDelete;
  public static bool   PromptToDelete;
  public static bool   CanDeleteRows;
  public static bool   Hexadecimal;
  public static bool   OtherCharSet;
  public static bool   ShowLetterTip;
  public static bool   VideoPlayer;
  public static bool   ShowTrailer;
  public static bool   LastChecks;
  public static bool   DBFullPath;
  public static bool   FromRecent;
  public static bool   WithRecent;
 // Images
  public static bool ShowRated;
  public static bool ShowOther;
  public static bool OtherName;
  public static bool ShowPopup;
  public static bool ShowPhoto;
  public static bool ShowCover;
  public static bool ShowShots;
  public static bool RotateCover;
  public static bool RotatePhoto;
  public static bool RotateColor;
  public static bool AutoAddCover;
  public static bool RefreshBrowser;
  public static bool WithEmptyCover;
  public static bool WithEmptyPhoto;
  public static bool WithAwardItems;
  public static bool WithOscarImage;
  public static bool WithAwardImage;
  public static bool AllAwardImages;
  public static bool ShowFlagsItems;
  public static bool ByAssociated;
  public static bool SecondActivate;
  public static bool PlayOnActivate;
  public static bool SpaceActivates;
  public static bool ClearPlaylists;
  public static bool CreatePlaylist;
  public static int  ShowPhotoSize;
  public static int  ShowCoverSize;
  /// <summary>
  /// BestViewWidth and NextViewWidth are the two values behind BestPaneWidth; TestForValue clamps
  /// both to 312..992.
  /// </summary>
  public static int  BestViewWidth;
  public static int  NextViewWidth;
  public static int  MaxCoverWidth;
  public static int  MaxPhotoWidth;
  public static bool SetMaxWidths;
  public static bool DecreaseSave;
  public static bool ExportImages;
  public static bool DecreaseSize;
  public static bool StretchItems;
  public static bool StretchShots;
  public static bool StretchCovers;
  public static bool StretchPhotos;
  public static bool AddImageTitle;
  public static bool ResetValues;
  public static bool ShowSwitch;
  public static bool ShowOthers;
  public static bool VideoIn3D;
  public static bool ShowMusic;
  public static bool FilmLists;
  public static bool NameLists;
  public static bool FileLists;
  public static bool WFilmTags;
  public static bool DisksIssues;
  public static bool DisksProfits;
  public static bool DisksInTotal;
  public static bool VideoQuality;
  public static bool ShowRatings;
  public static bool ClearImages;
 // Others
  public static bool WordWrapped;
  public static bool ByMediaInfo;
  public static bool InfoWrapped;
  public static bool Enhancement;
  public static bool ChangedPlus;
  public static bool CopyWithMedia;
  public static bool DontAskImport;
  public static bool DontAskFolders;
  public static bool DontAskForCopy;
  public static bool DontAskCorrect;
  public static bool CopyFilesMenu;
  public static bool DontCopyPaths;
  public static bool CopyListHeader;
  public static bool GroupLineBreak;
  public static bool SetGroupHeader;
  public static bool GroupSeparator;
  public static bool BreakForGroups;
  public static bool OrdinalNumbers;
  public static bool AddLeadingZero;
  public static bool DateFilmAdded;
  public static bool ShowCopySize;
  public static bool FilterButtons;
  public static bool ByNextFilename;
  public static bool OverwriteItems;
  public static bool ShowIntroForm;
  public static bool ShowLastCover;
  public static bool WithEndingThe;
  public static bool RemoveInFilms;
  public static bool ShowVideoPlus;
  public static bool AddVideoCount;
  public static bool RoundBrackets;
  public static bool RemoveInVideo;
  public static bool StrictCompare;
  public static bool RecentOnStart;
  public static bool CorrectInCDRom;
  public static bool VideoInPlaying;
  public static bool FilmTitleInVideo;
  public static bool NamesListForFilm;
  public static bool FilmsListForName;
  public static bool WithFilmsTags;
  public static bool ShowFilmsTags;
  public static bool WordsWithTags;
  public static bool ReleasedControl;
  public static bool ShowWithControl;
  public static bool CopyItemImage;
  public static bool SaveItemImage;
  public static bool ShowItemImage;
  public static bool ChameleonEdge;
  public static int ImageEdgeLight;
  public static int ImageEdgeDark;
  public static int ShowImageTime;
  public static int ShowImageSize;
  public static int CopyImageSize;
  public static int ItemHelpDelay;
  public static int PlusForImage;
  public static float CoverInHeight;
  public static int SetCoverWidth;
  public static int SetPhotoWidth;
  public static int SetShotsWidth;
  public static int ForCoverWidth;
  public static int ForPhotoWidth;
  public static int ForShotsWidth;
  public static int ViewDegree1;
  public static int ViewDegree2;
  public static int ViewDegree3;
  public static int ListsInDark;
  public static int InLastCount;
  public static int MaxImageSize;
  /// <summary>
  /// Years below this count as unknown in GetMovieInfo and are left out of the request;
  /// TestForValue keeps it within 1900..1950.
  /// </summary>
  public static int MinimumYear;
  public static int ShowCoverSpan;
  public static int ShowPhotoSpan;
  public static int WaitDataTimeout;
  public static int MaxInTipsPlus;
  public static int MaxInInfoPlus;
  public static int MaxInBrackets;
  public static int MaximumRating;
  public static int MaximumQuality;
  public static int SetButtonsSize;
  public static int ButtonMarginY;
  public static int ButtonMarginX;
  public static int RightAtBottom;
  public static int ToBeSeparated;
  public static int TemporarySpan;
  public static int InHistorySpan;
  public static int ViewControls;
  public static int FindOutRight;
  public static bool FindOutBack;
  public static Color FindOutColor;
  public static bool DesignParts;
  public static bool SetViewColor;
  public static bool UseCharColor;
  public static bool UseLastColor;
  public static bool UseItemLight;
  public static bool UseItemBlack;
  public static bool DrawLineBack;
  public static bool UseGradLight;
  public static bool UseGradDark;
  public static bool UseOverLight;
  public static bool UseOverBlack;
  public static bool WaitsForOver;
  public static bool UseLineLight;
  public static bool UseLineBlack;
  public static bool OwnViewColor;
  public static bool OwnDarkColor;
  public static bool SetCaptionLight;
  public static bool SetCaptionBlack;
  public static bool GrayDarkText;
  public static bool ByLightColor;
  public static bool ByDarkColor;
  public static bool SetLightOdd;
  public static bool SetDarkOdd;
  public static bool SetMiniOdd;
  public static int InDarkMode;
  public static int InLightMode;
  public static int LineBackLight;
  public static int LineEdgeLight;
  public static int LineGradLight;
  public static int LineOverLight;
  public static int LineOverDark;
  public static int LineGradDark;
  public static int LineEdgeDark;
  public static int LineBackDark;
  public static Color UsedViewColor;
  public static Color DarkViewColor;
  public static Color ItemLineLight;
  public static Color ItemLineBlack;
  public static Color CaptionLight;
  public static Color CaptionBlack;
  public static Color SelectSpecial;
  public static Color RecentlyUsed;
  public static Color NewItemBlack;
  public static Color NewItemLight;
  public static Color NoInSiteItems;
  public static Color DisabledHotKeys;
  public static StartInfo StartBigInfoBy;
  public static VideoFilm TitlesInVideo;
  public static VideoFilm TitlesForView;
  public static FilmTitle FilmTitleFrom;
  public static FilmTitle TitleForVideo;
 // ageMemo
  public static bool   RatingsTip;
  public static bool   SetRatings;
  /// <summary>
  /// Ratings_1 and Ratings_2 decide whether the first and the second entry appear in the kind 2
  /// tooltip built by GetRating.
  /// </summary>
  public static bool   Ratings_1, Ratings_2, Refresh_1, Refresh_2;
  public static int    DelayIn_1, DelayIn_2;
  public static bool   ReplaceIt;
  /// <summary>
  /// When set, the kind 2 tooltip of GetRating uses full site names and shows the two rating
  /// entries in swapped order.
  /// </summary>
  public static bool   ReverseIt;
  /// <summary>
  /// Template for the Kinopoisk rating request; {0} receives the film's Kinopoisk ID, and any '+'
  /// is turned into '&amp;' before the request.
  /// </summary>
  public static string KP_Ratings;
  /// <summary>
  /// Template for the OMDb request; '+' stands for '&amp;' and is swapped in GetMovieInfo, which
  /// fills {0} with the title, {1} with the year, {2} with the IMDb ID and {3} with a lowercase
  /// true or false.
  /// </summary>
  public static string OMDb_Info;
  public static bool   InWebInfo;
  public static bool   InfoInWeb;
  public static bool   IMDbRate2;
  public static bool   RatingsSet;
  /// <summary>
  /// Tomatoes or InTomatoes turns on the {3} flag of the OMDb request; InTomatoes alone also makes
  /// GetRating prefer OMDb over Kinopoisk when the database has an IMDb site.
  /// </summary>
  public static bool   Tomatoes;
  public static bool   InTomatoes;
  public static bool   SaveCover;
  public static bool   FilmShort;
  public static bool   FilmInWeb;
 // Templates
  public static string VideoTypes;
  public static string MediaTypes;
  public static string ImageTypes;
  public static string FilesTypes;
  public static string PlaysTypes;
  public static string PersonInfo;
  public static string ShowEndingThe;
  public static string SecondAtFirst;
  public static string ImagePartFormat;
  /// <summary>
  /// TestForValue keeps this only when it is exactly three characters after trimming, otherwise it
  /// resets it to =+&gt;.
  /// </summary>
  public static string ChecksPlus;
  public static string OrdinalHeader;
  /// <summary>
  /// Stored with its escapes already resolved by Common.GetEscapes; ItemsSeparator exposes it with
  /// Common.SetEscapes applied.
  /// </summary>
  public static string CopySeparator;
  /// <summary>
  /// Common.From turns this into the split separators used by Separated; TestForValue refills it
  /// with a comma when it is empty.
  /// </summary>
  public static string PartsSeparator;
  public static string RepeatSeparator;
  /// <summary>
  /// Comma-separated unit names; PostChanging hands them to MediaFileItem.SizeStrings only when the
  /// split gives more than two entries.
  /// </summary>
  public static string SizeSuffixes;
  public static string PrefixByNames;
  /// <summary>
  /// Leading words that EmptyStart strips from titles; PostChanging splits them into emptyNameStart
  /// and restores the built-in list when the setting is empty.
  /// </summary>
  public static string TheEmptyStart;
  /// <summary>
  /// Format for a group header row; TestForValue turns '(' and ')' into '&lt;' and '&gt;', so the
  /// stored value may use parentheses.
  /// </summary>
  public static string HeadersHtml;
  /// <summary>
  /// Name fragments, lowercased by TestForValue, that make IsPathFromDVD return true.
  /// </summary>
  public static string DontShowParts;
  public static string DefaultDVD;
  public static string DefaultPlayer;
  public static string AnotherPlayer;
  public static string ClickingPlayer;
  public static string DvdParams;
  public static string DefParams;
  public static string AnyParams;
  public static string OnScreenKeys;
  public static string CharacterMap;
/* #region Constructor */
  static AppSettings()
  {
   // Switches
    TurnMenu          = true;
    // Fields not assigned in this constructor keep the default of false, 0, null or Color.Empty
    // until Init loads stored values over them.
    ShowToolbar       = true;
    ShowStatusbar     = true;
    StatusbarTips     = true;
    RemoveFiles       = true;
    ProceedNames      = true;
    // These raw lists become the parsed arrays only when PostChanging runs, not here.
    CollectTypes      = "avi,mkv";
    RemoveTypes       = "url,lnk,tmp,ini";
    RemoveAllFrom     = "DivX|XviD|H.26|DVD|BDR|HDR|HDTV|WWW";
    RemoveStrings     = "[HQ]";
    ChangeStrings     = " _ " + "|" + "_";
    ReplaceChars      = " - " + "|" + " ";
    AsConjunction     = "ll,ve,or,and";
    SingleToUpper     = "i";
    WithFollowed      = true;
    ToUpperCase       = true;
    PointToSpace      = true;
    AloneToUpper      = true;
    // The middle character of this format, the 'x', becomes FrameSizeChar in TestForValue.
    FrameSizeFormat   = "{0} x {1}";
    RatingFormat      = "F1";
    FileSizeFormat    = "F0";
    MakeInSubfolders  = true;
    ShowSpacedSize    = true;
    ShowTrueKilobyte  = true;
    WarnForFolder     = true;
    WarningFolder     = "load,play,_?";
    BackupOnOpen      = true;
    RemoveYear        = true;
    RemoveBrackets    = true;
    KeepItemView      = true;
    LongItemView      = true;
    HideSplitters     = true;
    ShowFilters       = true;
    ShowLetters       = true;
    ShowViewer        = true;
    SetToLastItem     = true;
    InfoInFilms       = true;
    InfoInVideo       = true;
    KeepBestWidth     = true;
    ActionItems       = true;
    SelectItems       = true;
    SetLastGroup      = true;
    SpacedAspect      = true;
    ShowGoneItems     = true;
    ShowFilmsLists    = true;
    WordsForFilms     = true;
    FilmsWithYear     = true;
    FilmsAnyVideo     = true;
    GenresInFilms     = true;
    WithHimenInfo     = true;
    WithFimenInfo     = true;
    ForAudioCodec     = true;
    ForVideoCodec     = true;
    WithFlagsFilms    = true;
    WithFlagsVideo    = true;
    PersonsCountries  = true;
    OnlyInListPerson  = true;
    PersonsRolesList  = true;
    CurrentHuman      = true;
    InEachWord        = true;
    AsSentence        = true;
    InAlternative     = true;
    OriginalTitle     = true;
    InLocalTitles     = true;
    WritePreviews     = true;
    PreviewInMenu     = true;
    SaveHistory       = true;
    InHistorySets     = true;
    ItemInHistory     = true;
    HistoryInGroup    = true;
    KeepForHistory    = true;
    AddClearHistory   = true;
    DeleteInHistory   = true;
    SortRecentActors  = true;
    SortDatasiteItem  = true;
    MovieActorMenu    = true;
    MovieSitesMenu    = true;
    VideoSitesMenu    = true;
    FSeenSitesMenu    = true;
    FDoneSitesMenu    = true;
    HimenSitesMenu    = true;
    MovieOpensMenu    = true;
    VideoOpensMenu    = true;
    FDoneOpensMenu    = true;
    FSeenOpensMenu    = true;
    HimenListsMenu    = true;
    SortWebsiteWidth  = true;
    SortActorByWidth  = true;
    LongPremieres     = true;
    SortInRight       = true;
    ForWholeWords     = true;
    TextItemsTips     = true;
    ListItemsTips     = true;
    ListItemsHelp     = true;
    ListItemsPlus     = true;
    ListColumnTip     = true;
    InputInStates     = true;
    DateInStates      = true;
    ShowDaytime       = true;
    CurrentInfo       = true;
    SortByLastName    = true;
    CanLocalNames     = true;
    ShowAtBottom      = true;
    PromptDelete      = true;
    PromptToDelete    = true;
    ShowLetterTip     = true;
    ShowTrailer       = true;
    LastChecks        = true;
    ShowOther         = true;
    OtherName         = true;
    ShowPopup         = true;
    ShowPhoto         = true;
    ShowCover         = true;
    ShowShots         = true;
    RotateCover       = true;
    AutoAddCover      = true;
    RefreshBrowser    = true;
    WithEmptyCover    = true;
    WithEmptyPhoto    = true;
    WithAwardItems    = true;
    WithOscarImage    = true;
    WithAwardImage    = true;
    PlayOnActivate    = true;
    SpaceActivates    = true;
    ClearPlaylists    = true;
    CreatePlaylist    = true;
    // Each numeric default here that TestForValue clamps already lies inside its clamp range, so
    // loading no stored values leaves it unchanged.
    ShowPhotoSize     = 120;
    ShowCoverSize     = 120;
    BestViewWidth     = 342;
    NextViewWidth     = 372;
    MaxCoverWidth     = 360;
    MaxPhotoWidth     = 360;
    ExportImages      = true;
    DecreaseSize      = true;
    StretchItems      = true;
    StretchShots      = true;
    StretchCovers     = true;
    StretchPhotos     = true;
    AddImageTitle     = true;
    ResetValues       = true;
    ShowSwitch        = true;
    ShowOthers        = true;
    InfoWrapped       = true;
    Enhancement       = true;
    ChangedPlus       = true;
    DontCopyPaths     = true;
    CopyListHeader    = true;
    GroupLineBreak    = true;
    SetGroupHeader    = true;
    GroupSeparator    = true;
    DateFilmAdded     = true;
    ShowCopySize      = true;
    FilterButtons     = true;
    ByNextFilename    = true;
    OverwriteItems    = true;
    ShowIntroForm     = true;
    ShowLastCover     = true;
    WithEndingThe     = true;
    RemoveInFilms     = true;
    ShowVideoPlus     = true;
    AddVideoCount     = true;
    ReleasedControl   = true;
    ShowWithControl   = true;
    ShowItemImage     = true;
    ChameleonEdge     = true;
    ImageEdgeLight    = 20;
    ShowImageTime     = 5000;
    ShowImageSize     = 158;
    CopyImageSize     = 158;
    ItemHelpDelay     = 700;
    PlusForImage      = 300;
    CoverInHeight     = 1.4F;
    SetCoverWidth     = 330;
    SetPhotoWidth     = 330;
    SetShotsWidth     = 330;
    ForCoverWidth     = 360;
    ForPhotoWidth     = 360;
    ForShotsWidth     = 360;
    ViewDegree1       = 30;
    ViewDegree2       = 50;
    ViewDegree3       = 75;
    ListsInDark       = 90;
    InLastCount       = 128;
    MaxImageSize      = 256;
    // Equals the lower clamp bound, so by default any year from 1900 on is sent to OMDb.
    MinimumYear       = 1900;
    ShowCoverSpan     = 10;
    ShowPhotoSpan     = 10;
    WaitDataTimeout   = 40;
    MaxInTipsPlus     = 50;
    MaxInInfoPlus     = 50;
    MaxInBrackets     = 11;
    MaximumRating     = 10;
    MaximumQuality    = 10;
    SetButtonsSize    = 25;
    ButtonMarginY     = 8;
    RightAtBottom     = 8;
    ToBeSeparated     = 24;
    TemporarySpan     = 5;
    InHistorySpan     = 2000;
    ViewControls      = 64;
    FindOutRight      = 64;
    FindOutBack       = true;
    FindOutColor      = Color.Black;
    DesignParts       = true;
    SetViewColor      = true;
    UseCharColor      = true;
    UseLastColor      = true;
    UseItemLight      = true;
    UseItemBlack      = true;
    DrawLineBack      = true;
    UseGradLight      = true;
    UseGradDark       = true;
    UseOverLight      = true;
    UseOverBlack      = true;
    ByLightColor      = true;
    ByDarkColor       = true;
    InDarkMode        = 6;
    InLightMode       = 6;
    LineBackLight     = 5;
    LineEdgeLight     = 30;
    LineGradLight     = 50;
    LineOverLight     = 60;
    LineOverDark      = 40;
    LineGradDark      = 50;
    LineEdgeDark      = 30;
    LineBackDark      = 5;
    UsedViewColor     = Color.Gainsboro;
    DarkViewColor     = Color.DimGray;
    ItemLineLight     = Color.AntiqueWhite;
    ItemLineBlack     = Color.SaddleBrown;
    CaptionLight      = Color.DarkSlateGray;
    CaptionBlack      = Color.DarkSlateGray;
    SelectSpecial     = Color.Blue;
    RecentlyUsed      = Color.Gray;
    NewItemBlack      = Color.Teal;
    NewItemLight      = Color.Navy;
    NoInSiteItems     = Color.Navy;
    DisabledHotKeys   = Color.Firebrick;
    StartBigInfoBy    = StartInfo.Auto;
    TitlesInVideo     = VideoFilm.Title;
    TitlesForView     = VideoFilm.Local;
    FilmTitleFrom     = FilmTitle.Alternative;
    TitleForVideo     = FilmTitle.Alternative;
   // ageMemo
    RatingsTip        = true;
    SetRatings        = true;
    Ratings_1         = true;
    Ratings_2         = true;
    Refresh_1         = true;
    Refresh_2         = true;
    DelayIn_1         = 30;
    DelayIn_2         = 15;
    // A '+' in this template becomes '&' at request time, the same way as in the OMDb template.
    KP_Ratings        = "https://rating.kinopoisk.ru/{0}.xml";
    // Each parameter after the title is a separate '+' piece, so GetMovieInfo can drop the year
    // and the ID. With neither one known, it cuts the template just before '+y=' and sends only
    // the title.
    OMDb_Info         = "http://www.omdbapi.com/?t={0}"
                      +             "+y={1}"
                      +             "+i={2}"
                      +             "+plot=short"
                      +             "+tomatoes={3}";
    InWebInfo         = true;
    InfoInWeb         = true;
    IMDbRate2         = true;
    RatingsSet        = true;
    FilmInWeb         = true;
   // Templates
    VideoTypes        = "avi, divx, flv, ifo, mkv, m1v, m2v, m4v, mpg, mp2, mp4, swf, wmv";
    // Comma- and space-separated lists; GetExtensions in PostChanging rewrites each as
    // comma-separated extensions with a leading dot and stores the array in a Local field.
    MediaTypes        = "doc, docx, pdf, rtf, txt, idx, psb, sub, srt, ass, ssa, smi";
    ImageTypes        = "jpg, png, gif, jpeg";
    FilesTypes        = "reg";
    PlaysTypes        = "m3u";
    PersonInfo        = "";
    ShowEndingThe     = ", {0}";
    SecondAtFirst     = ", {0}";
    // The chained assignment sets all three to empty text, so the ToLower call in TestForValue
    // finds a string in ExceptIfThese.
    IfFollowedBy      = LowCasePrefix = ExceptIfThese = "";
    // Used with a part number: D5 pads it to five digits, so 7 gives .00007.
    ImagePartFormat   = ".{0:D5}";
    ChecksPlus        = "=+>";
    OrdinalHeader     = "№";
    CopySeparator     = ";";
    PartsSeparator    = ",";
    RepeatSeparator   = ", ";
    // PostChanging splits these four names, more than the two needed for MediaFileItem.SizeStrings
    // to be replaced.
    SizeSuffixes      = "Bytes, KB, MB, GB";
    PrefixByNames     = "season, episode";
    // The same list PostChanging falls back to when TheEmptyStart is cleared. In a title, the
    // entries that end in a letter must be followed by a space, while l' matches directly.
    TheEmptyStart     = "the,das,le,la,les,a,un,une,l'";
    HeadersHtml       = "<tr><td><b><u>{0}</u></b></td></tr>";
    DontShowParts     = "video_ts, vts_";
    // The three parameter templates share one value through chained assignment.
    DvdParams = DefParams = AnyParams = "%a";
    // Inherited AppConfig settings get their defaults here; DontOpenDisks and DontRemove both
    // start empty.
    AppConfig.DontOpenDisks =
    AppConfig.DontRemove = "";
    DefaultDVD = DefaultPlayer = AnotherPlayer = ClickingPlayer = "wmplayer.exe";
    OnScreenKeys        = "osk.exe";
    CharacterMap        = "charmap.exe";
    AppConfig.WebBrowser = "IExplore.exe";
    AppConfig.BlackTextures = AppConfig.LightTextures = "Default";
   // Files dictionaries
    kinoRatings = new InFileItems("Ratings");
    // Two separate persistent stores: kinoRatings for Kinopoisk rating text keyed by Kinopoisk ID,
    // and omdbRatings for OMDb rating text keyed by the IMDb ID as the database holds it.
    omdbRatings = new InFileItems("RatedIn");
    // Cache of parsed OMDb responses for the current session, keyed by the full request text and
    // filled only with successful responses.
    received = new ListDictionary();
  }
/* #endregion Constructor */
/* #region Parsed strings */
  internal static string[] removeTypes;     // List of file extensions
  /// <summary>
  /// Parsed arrays that PostChanging builds from the string settings above; each stays null until
  /// PostChanging has handled its setting.
  /// </summary>
  internal static string[] collectTypes;    // List of file extensions
  internal static string[] emptyNameStart;
  internal static string[] asConjunctions;
  internal static string[] removeStrings;   // List of strings
  internal static string[] removeAllFrom;   // List of strings
  /// <summary>
  /// Normalizes an extension list in place and returns it split. Commas and spaces act as
  /// separators: runs of them collapse into one comma, and each item gets a leading dot. Example:
  /// "avi,  mkv" becomes ".avi,.mkv". When the trimmed list is empty, ifEmpty is used instead.
  /// </summary>
  static string[] GetExtensions(ref string extensions, string ifEmpty)
  {
   string chars   = Common.IfEmpty(extensions.Trim(), ifEmpty);
   int    length  = chars.Length;
   // An empty text (both inputs empty) skips the loop and is split as it is.
   if (length != 0)
   {
    bool   atFirst = true;
    bool     skip  = false;
    var   builder  = new System.Text.StringBuilder(length);
    foreach (var c in chars)
    {
      // atFirst is true at the start and after each separator, so a separator seen while it is
      // true is dropped; this trims leading separators and collapses repeats.
      skip  = (c == ',') || (c == ' ');
      if (atFirst && skip) continue;
      // The dot is added only before the first character of an item, so ".avi" stays as it is and
      // "avi" becomes ".avi".
      if (atFirst && c != '.')
      {
       builder.Append('.');
      }
      // A kept separator is always written as a comma, so spaces between items become commas.
      builder.Append(skip ? ',' : c);
      atFirst = skip;
    }
    chars = builder.ToString();
   }
   // The assignment to the ref parameter writes the normalized list back into the setting, so its
   // later saved form is the cleaned one.
   return Common.Split(extensions = chars, ',');
  }
  /// <summary>
  /// Moves a leading article listed in emptyNameStart off the front of text; only the first
  /// matching prefix is handled. Example: with ending true, WithEndingThe on and the default
  /// ShowEndingThe, "the matrix" loses "the ", the rest goes through Common.Capitalize, and ", "
  /// plus the capitalized prefix is appended.
  /// </summary>
  public static string EmptyStart(string text, bool ending)
  {
   int    length = Common.Length(text), empty;
   string start;
   int    count;
   foreach (string pref in emptyNameStart)
   {
    empty = Common.Length(pref);
    // A prefix that is empty or at least as long as the text is skipped, so the title is never
    // reduced to nothing.
    if (empty == 0 || length <= empty) continue;
    // A prefix that ends in a letter or digit must be followed by a space, so "the" does not match
    // "theatre"; a prefix ending in another character, such as "l'", is matched as it is.
    start = char.IsLetterOrDigit(pref, empty - 1) ? pref + " " : pref;
    count = start.Length;
    // The length check is repeated after the space is added, since "the " may now be as long as
    // the text.
    if (count < length && Common.HasAsPrefix(text, start))
    {
     text = Common.Capitalize(text.Substring(count).Trim());
     // Without the ending flag, or with WithEndingThe off, the article is simply dropped.
     if (!ending || !WithEndingThe) break;
     text += string.Format(ShowEndingThe, Common.Capitalize(pref)); break;
    }
   }
   return text;
  }
  public static bool WithMedia(ICollection paths)
  {
   // True when there is something to copy and either CopyWithMedia is set or Caps Lock is on at
   // the moment of the call.
   return (CopyWithMedia || Console.CapsLock) && !Common.IsEmpty(paths);
  }
  public static bool CanPlayFile(string path)
  {
   // A null path is rejected before the lookup; a file type index of 2 and one of -2 both count.
   return path != null && Math.Abs(Local.GetFileTypeIndex(path)) == 2;
  }
  public static bool SetVideoCodec
  {
    // True only when ForVideoCodec is on and InVideoCodecs is off.
    get { return ForVideoCodec && !InVideoCodecs; }
  }
/* #endregion */
/* #region WhenSetting */
  public static int BestPaneWidth
  {
    // Reads and writes the same one of the two width fields, chosen by
    // Config.Current.NextSizesCase, so the other case keeps its own width.
    get { return !Config.Current.NextSizesCase ? BestViewWidth : NextViewWidth; }
    set { if (Config.Current.NextSizesCase) NextViewWidth = value;
          else                              BestViewWidth = value;
        }
  }
 // older color schemas
  public static bool SetCaptionColor
  {
    // This property and the paired ones after it use the dark field when AppConfig.BlackMode is on
    // and the light field otherwise. A write changes only the field of the current mode, so
    // switching modes brings back the other stored value without any copying.
    get { return  AppConfig.BlackMode ? SetCaptionBlack : SetCaptionLight; }
    set {if      (AppConfig.BlackMode)  SetCaptionBlack = value;
         else                           SetCaptionLight = value;
        }
  }
  public static bool UseItemColor
  {
    get { return  AppConfig.BlackMode ? UseItemBlack: UseItemLight; }
    set {if      (AppConfig.BlackMode)  UseItemBlack = value;
         else                           UseItemLight = value;
        }
  }
  public static bool UseOverColor
  {
    get { return AppConfig.BlackMode ? UseOverBlack : UseOverLight; }
    set {if    (AppConfig.BlackMode)  UseOverBlack = value;
         else                         UseOverLight = value;
        }
  }
  public static bool UseLineColor
  {
    get { return AppConfig.BlackMode ? UseLineBlack : UseLineLight; }
    set {if    (AppConfig.BlackMode)  UseLineBlack = value;
         else                         UseLineLight = value;
        }
  }
  public static bool GradientLine
  {
    get { return AppConfig.BlackMode ? UseGradDark : UseGradLight; }
    set {if    (AppConfig.BlackMode)  UseGradDark = value;
         else                         UseGradLight = value;
        }
  }
  public static bool SetOddColor
  {
    get { return AppConfig.BlackMode ? SetDarkOdd : SetLightOdd; }
    set {if    (AppConfig.BlackMode)  SetDarkOdd = value;
         else                         SetLightOdd = value;
        }
  }
  public static bool ByFormColor
  {
    get { return  AppConfig.BlackMode ? ByDarkColor : ByLightColor; }
    set {if      (AppConfig.BlackMode)  ByDarkColor = value;
         else                           ByLightColor = value;
        }
  }
// newer color schemas
  public static  bool ColorView
  {
    get { return  AppConfig.BlackMode ? OwnDarkColor : OwnViewColor; }
    set {if      (AppConfig.BlackMode)  OwnDarkColor = value;
         else                           OwnViewColor = value;
        }
  }
  public static Color ViewColor
  {
    get { return  AppConfig.BlackMode ? DarkViewColor : UsedViewColor; }
    set {if      (AppConfig.BlackMode)  DarkViewColor = value;
         else                           UsedViewColor = value;
        }
  }
  public static Color CaptionColor
  {
    get { return  AppConfig.BlackMode ? CaptionBlack : CaptionLight; }
    set {if      (AppConfig.BlackMode)  CaptionBlack = value;
         else                           CaptionLight = value;
        }
  }
  public static Color NewItemColor
  {
    get { return  AppConfig.BlackMode ? NewItemBlack : NewItemLight; }
    set {if      (AppConfig.BlackMode)  NewItemBlack = value;
         else                           NewItemLight = value;
        }
  }
  public static Color ItemLineColor
  {
    get { return  AppConfig.BlackMode ? ItemLineBlack : ItemLineLight; }
    set {if      (AppConfig.BlackMode)  ItemLineBlack = value;
         else                           ItemLineLight = value;
        }
  }
/* #endregion */
/* #region AfterSetting */
// older color schemas
  public static bool SetBaseColor  { get { return AppConfig.SetCommon && SetViewColor; } }
  /// <summary>
  /// The caption color applies only when SetCaptionColor is on for the current mode and
  /// AppConfig.Chameleon is off.
  /// </summary>
  public static bool UseCaptionColor { get { return SetCaptionColor && !AppConfig.Chameleon;     } }
// newer color schemas
  public static  Color MainPaneColor { get
  {
    // Returns AppConfig.BaseColor while SetBaseColor holds (AppConfig.SetCommon together with
    // SetViewColor); otherwise returns AppConfig.SystemColor.
    return SetBaseColor ? AppConfig.BaseColor : AppConfig.SystemColor;
  } }
  public static  Color ViewPaneColor { get
  {
   // The view pane gets its own color only when SetBaseColor holds and ColorView is on for the
   // current mode; in every other case it matches the main pane.
   return SetBaseColor && ColorView ? ViewColor : MainPaneColor;
  } }
// others
  public static string ItemsSeparator
  {
   // The getter shows CopySeparator with escapes set, and the setter resolves escapes before
   // storing, so the stored value always stays in resolved form.
   get { return Common.SetEscapes(CopySeparator );  }
   set { CopySeparator =  Common.GetEscapes(value); }
  }
  public static string[] Separated(string words, bool toLower = false)
  {
   // Splits words on the characters Common.From takes from PartsSeparator; toLower is passed
   // through to InName.Split.
   return InName.Split(words, Common.From(PartsSeparator), toLower);
  }
  /// <summary>
  /// Turns a frame size into its display form. Both '*' and 'x' are replaced by FrameSizeChar; if
  /// the result then has no spaces and contains that character, the character is wrapped in spaces
  /// through Common.Enclose. With the default format, "720*576" becomes "720 x 576", while "720 x
  /// 576" already has spaces and is left alone.
  /// </summary>
  public static string GetFrameString(string item)
  {
   char  juncture = FrameSizeChar;
   item = item.Replace('*', juncture).Replace('x', juncture);
   return Common.HasSpaces(item) || !Common.HasIn(item, juncture) ? item
     : item.Replace(Common.GetString(juncture), Common.Enclose(Common.GetString(juncture),' '));
  }
  /// <summary>
  /// Reports whether a path belongs to a DVD structure: any .ifo file, or a name containing one of
  /// the DontShowParts fragments. Example: "D:\VIDEO_TS\VTS_01_1.VOB" is lowercased, is not .ifo,
  /// and is rooted, so only "vts_01_1" is checked, and that contains "vts_".
  /// </summary>
  public static bool IsPathFromDVD(string path)
  {
    if (!Common.IsEmpty(path))
    {
      if (Path.GetExtension(path = path.ToLower()) == ".ifo") return true;
      // For a rooted path only the file name without its extension is tested, so folder names
      // cannot match; a relative path is tested whole.
      if (Path.IsPathRooted(path))
      {
        path = Path.GetFileNameWithoutExtension(path);
      }
      // TestForValue has already lowercased DontShowParts, so its fragments compare against the
      // lowercased path.
      foreach     (string dont in InName.Split(DontShowParts, true))
      {
        if (Common.HasInString(path, dont)) return true;
      }
    }
    return false;
  }
  public static string GetRating(float rating)
  {
   // A rating of zero means none and gives empty text; otherwise RatingFormat applies, so 7.844
   // with F1 gives "7.8".
   return rating == 0f ? ""  : rating.ToString(RatingFormat);
  }
  public static string GetRating(FilmDataItem dataItem, int kind)
  {
   // Overload that discards the second rating.
   string next; return  GetRating(dataItem, kind,out next);
  }
  /// <summary>
  /// Gets the cached or freshly fetched rating text and returns one part of it, chosen by kind.
  /// Kind 2 builds a tooltip and returns null when RatingsTip is off. Kind 0 returns the number
  /// from the first entry and puts the second in next; any other kind swaps the two.
  /// </summary>
  public static string GetRating(FilmDataItem dataItem, int kind, out string next)
  {
   next = null; if (kind == 2 && !RatingsTip) return null;
   VideoDatabase dbase = Database.VDatabase;
   // OMDb is used when InTomatoes is on and the database has an IMDb site; otherwise Kinopoisk is
   // used if that site exists; with neither, the method returns null.
   string items = InTomatoes && dbase.HasDataSite("IMDb") ? OmdbRatings(dataItem) :
                    dbase.HasDataSite("Kinopoisk")        ? KinoRatings(dataItem) : null;
   if   (items == null) return null;
   // The text must split into at least two parts on '|'; index 1 is taken as the first rating
   // entry, and index 2, when present, as the second.
   string[] strings = InName.Split(items,'|'); string tip = strings[1];
         string second = strings.Length > 2 ? strings[2] : null;
   if    (kind == 2)
   { // replace sites' names by abbreviations
     // With ReverseIt, the abbreviations KP, RT and IM are expanded to full names and the two
     // entries swap places; without it, Kinopoisk and Tomatoes are shortened to KP and RT.
     if (ReverseIt) { tip = tip.Replace("KP","Kinopoisk").Replace("RT", "Tomatoes").Replace("IM","IMDb");
                      string str = tip; tip = second; second = str;
                    } else tip = tip.Replace("Kinopoisk", "KP").Replace("Tomatoes", "RT");
     // Each entry is kept only if its Ratings_1 or Ratings_2 switch is on; Common.NextSet joins
     // what remains before Strings.GetShownTip formats it.
     return Strings.GetShownTip(Common.NextSet(Ratings_1 ? tip : null, Ratings_2 ? second : null), false);
   }
   // next and the return value come from the same split, so the two numbers always belong to the
   // same lookup.
   next = ParseRaiting(kind == 0 ? second : tip);
   return ParseRaiting(kind == 0 ? tip : second);
  }
  /// <summary>
  /// Takes the number out of a rating entry: it starts two characters after the first colon and
  /// runs up to the next space, which must exist. For an entry shaped like "KP: 7.844 (1 974 631)",
  /// the colon is at index 2, so the number starts at 4 and ends before the space at 9, giving
  /// "7.844". Empty input gives null.
  /// </summary>
  private static string ParseRaiting(string item)
  {
   if (Common.IsEmpty(item)) return null;
   int    colon = item.IndexOf( ':' ) + 2;
   int    space = item.IndexOf(' ', colon);
   return item.Substring(colon, space - colon);
  }
  public static void SaveRatings()
  {
   // Writes both rating stores through InFileItems.SaveItems.
   kinoRatings.SaveItems();
   omdbRatings.SaveItems();
  }
  /// <summary>
  /// Store of Kinopoisk rating text keyed by Kinopoisk ID, created in the static constructor.
  /// </summary>
  static  InFileItems kinoRatings;
  /// <summary>Кинопоиск</summary>
  private static string KinoRatings(FilmDataItem dataItem)
  {
   // Returns null when the film has no Kinopoisk ID and returns the stored text when GetItems(id,
   // false) has it. Otherwise it downloads, parses and saves new text with SetItems. If the
   // download or parse fails, or yields no entries, it asks GetItems(id, true) instead.
   InFileItems fileItems = kinoRatings; string kinoID, items, text;
   if (Common.IsEmpty(kinoID = Database.VDatabase.GetInSiteID(dataItem, "Kinopoisk"))) return null;
   if (   (items = fileItems.GetItems(kinoID, false)) != null) return items;
   XmlTextReader reader = null;
   try
   {
    // The request is made only after the cache misses, and the response is parsed only if it
    // starts with an XML declaration; the arguments 5000 and 2 go to Common.DownloadString.
    if ((text = Common.DownloadString(
                           string.Format(KP_Ratings.Replace('+','&'), kinoID), 5000, 2)) != null
                            && text.StartsWith("<?xml"))
    { // https://rating.kinopoisk.ru/1337260.xml
      // <rating kp_rating="7.844" kp_rating_num_vote="1974631"
      //         imdb_rating="7.90" imdb_rating_num_vote="1151177"
      //         rating_await="" rating_await_num_vote="0"/>
      reader = new XmlTextReader(new StringReader(text));
      // With no XmlResolver and DTDs ignored, the reader does not load anything the document
      // refers to.
      reader.XmlResolver = null; reader.DtdProcessing = DtdProcessing.Ignore;
      reader.WhitespaceHandling = WhitespaceHandling.None; reader.Normalization = true;
      while  (reader.Read())
      {
        if  (reader.NodeType != XmlNodeType.Element) continue;
        // Only elements whose name ends in _rating count, and each such element is one rating
        // source.
        string source = reader.Name; if (!source.EndsWith("_rating")) continue;
        // The source is the part of the name before the first underscore, uppercased: kp_rating
        // gives KP, and imdb_rating gives IMDB, which the next line turns into IMDb.
        source = Common.Substring(source, source.IndexOf('_')).ToUpper();
        if (source  == "IMDB") source = "IMDb";
        // The num_vote attribute is read first; Read then moves to the element's content node,
        // whose Value is the rating.
        string votes = reader.GetAttribute("num_vote"); reader.Read();
        // A missing or zero rating, and likewise a missing or zero vote count, is shown as "-".
        string rating = reader.Value; if (!Common.NotEmpty(rating) || rating == "0") rating = "-";
               votes = !Common.NotEmpty(votes)|| votes == "0" ? "-" : votes;
        // Each source is appended to items through Common.NextTip as the source name with its
        // rating and the digit-spaced vote count in brackets.
        items  = Common.NextTip(items,
         Common.ForNext(source, Common.Spaced(rating, Common.EncloseName(Common.GetSpacedDigits(votes))))); // "0.0 (- votes)"
      }
    }
   }
   catch { items = null; }
   Common.Dispose(reader);
   // Any exception clears items, so a failed fetch falls back to GetItems with the flag true.
   return items == null ? fileItems.GetItems(kinoID, true) : fileItems.SetItems(kinoID, items);
  }
  /// <summary>
  /// Store of OMDb rating text keyed by IMDb ID; GetMovieInfo fills it, not OmdbRatings.
  /// </summary>
  static InFileItems omdbRatings;
  /// <summary>OMDb</summary>
  private static string OmdbRatings(FilmDataItem dataItem)
  {
   // Prefers the stored text. On a miss, GetMovieInfo runs for its side effect of storing new text
   // in omdbRatings, and the store is read again with the flag set to true only when that call
   // returned null.
   VideoDatabase db = Database.VDatabase;
   string imdbID = db.GetInSiteID(dataItem, "IMDb");
   string items  = Common.IsEmpty(imdbID) ? null : omdbRatings.GetItems(imdbID, false);
   return items ?? omdbRatings.GetItems(imdbID, GetMovieInfo(dataItem, false, imdbID) == null);
  }
  /// <summary>OMDb</summary>
  static ListDictionary received;
  /// <summary>
  /// Looks a film up on OMDb and returns the response fields, or null after any failure, declined
  /// prompt or exception. On the way it may fill in the film's missing year and IMDb ID, and it
  /// stores rating text in omdbRatings. askYear decides whether the user is asked before a found
  /// year is written.
  /// </summary>
  public static NameValueCollection GetMovieInfo(FilmDataItem dataItem, bool askYear, string imdbID)
  {
  try
  { NameValueCollection output;
    short dataYear = dataItem.Year;
    // A year below MinimumYear counts as unknown and is left out of the request.
    string dataRow = dataYear < MinimumYear ? null : dataYear.ToString();
    string source  = OMDb_Info; // Получение источника
    if   (Common.IsEmpty(source)) return null;
    VideoDatabase db   = Database.VDatabase;
    // A null imdbID means the ID is read from the database; an empty one is kept and treated as
    // unknown.
    if   (imdbID      == null) imdbID = db.GetInSiteID(dataItem, "IMDb");
    bool withoutYear   = Common.IsEmpty(dataRow);
    bool withoutID     = Common.IsEmpty(imdbID);
    // With neither year nor ID known, the template is cut just before "+y=", so only the
    // parameters before it remain.
    bool withOld       = withoutYear && withoutID; source = withOld ? Common.Substring(source, source.IndexOf("+y=")) : source;
    ListDictionary list = received;
         // After each '+' becomes '&', {2} gets the ID with a tt prefix added if it is missing,
         // and {3} gets "true" or "false". Example: title Alien, no year, ID 123 and both tomato
         // flags off give "...t=Alien&y=&i=tt123&plot=short&tomatoes=false" before the empty year
         // key is removed.
         source = string.Format(source.Replace('+', '&'),
                    dataItem.Original, dataRow,
                  withoutID ?  null  : imdbID.StartsWith("tt") ? imdbID : "tt" + imdbID,
                 (Tomatoes  || InTomatoes).ToString().ToLower()
                 );
    // Removing just the key joins the neighbouring parameters: "&y=&i=tt123" becomes "&i=tt123".
    if (withoutYear) source = source.Replace("&y=", ""); // исключение из запроса года
    if (withoutID  ) source = source.Replace("&i=", ""); // исключение из запроса ссылки
    // Responses are cached per full request text in received; a response is added only after it
    // has parsed and its Response field was "True".
    if ((output = (NameValueCollection)Common.GetItem(list, source)) == null)
    {  output = ParseJSON(Common.DownloadString(source, 5000, 7));
       if (Common.IsEmpty(output) || output["Response"] != "True") return null;
      list.Add(source, output);
    }
    dataRow = output["Year"]; string fromData = output["Title"];
    // When the returned title differs from the film's original title, the user must confirm the
    // match; a confirmed match skips the separate question about the year.
    if (!Common.TheSameName(dataItem.Original, fromData)) // Неизвестный фильм
    {
      if (!Common.AskFor("AskForFilm", fromData, dataRow)) return null;
      askYear = false;
    }
    // Only a film whose year was unknown takes the year from the response.
    if (withoutYear  && Common.NotEmpty(dataRow)) // Есть год в источнике
    {
      if (askYear && !Common.AskFor("AskForYear", dataRow)) return null;
      // The Year text is cut with Common.FromDigits before Convert.ToInt16; text that is still not
      // a number throws, and the outer catch returns null.
      dataItem.DataRow["Year"] = dataItem.Year = Convert.ToInt16(Common.Substring(dataRow, Common.FromDigits(dataRow)));
    }
   // read and save IMDb ID
    if (withoutID && Common.NotEmpty(imdbID = output["imdbID"])) // Выделение ссылки из информации
    {
      // The ID is stored without its first two characters, dropping the tt prefix, and imdbID
      // keeps that shortened form for the steps below.
      db.SetInSiteID(dataItem, "IMDb", imdbID = imdbID.Substring(2)); // Замена ссылки на фильме
      // When the year was missing too, a second lookup runs with the new ID and with any year just
      // set. That call has an ID, so it cannot recurse again, and its result replaces this one
      // when it is not null.
      if(withoutYear)   // Обновлённая информация
      {
        NameValueCollection onceAgain = GetMovieInfo(dataItem, false, imdbID);
        if (onceAgain != null) return onceAgain;
      }
    }
  // read write ageRating
    string imdb = output["imdbRating" ]  , toma = output["tomatoRating"];
    bool         hasToma = Common.NotEmpty(toma), hasImdb = Common.NotEmpty(imdb);
    // Ratings are stored only when an IMDb ID is known and at least one of the two ratings is
    // present.
    if (!Common.IsEmpty(imdbID) && (hasImdb || hasToma))
    {
     string imdv = output["imdbVotes"  ], tomv = output["tomatoReviews"]; // votes
     // Vote counts lose their commas and get digit spacing; a missing count shows as "-".
     imdv = Common.NotEmpty(imdv) ? Common.GetSpacedDigits(Common.Remove(imdv, ',')) : "-";
     tomv = Common.NotEmpty(tomv) ? Common.GetSpacedDigits(Common.Remove(tomv, ',')) : "-";
     string tom = Common.ForNext("RT"  , Common.Spaced(hasToma ? toma : "-", Common.EncloseName(tomv)));
     string imd = Common.ForNext("IMDb", Common.Spaced(hasImdb ? imdb : "-", Common.EncloseName(imdv)));
     // Stored as the RT entry followed by the IMDb entry, the order in which GetRating reads them
     // as first and second.
     omdbRatings.SetItems(imdbID, Common.NextTip(tom, imd));
    }
    return output;
   } catch { return null; }
  }
  /// <summary>
  /// Minimal reader for flat JSON. It returns null for empty text or for text whose first character
  /// is not '{'. Otherwise it returns the string-valued pairs found before the last '}'.
  /// </summary>
  public static NameValueCollection ParseJSON(string text)
  {
    NameValueCollection output = null;
    if   (!Common.IsEmpty(text))
    { int   bookmark = text.IndexOf('{');
      // Only text whose very first character is '{' is parsed, so leading whitespace also gives
      // null.
      if   (bookmark == 0)
      {         output = new NameValueCollection();
        int     lastKeyChar = text.LastIndexOf('}');
        string  key, val;
        int     skipIndex = 0;
        while  (bookmark  < lastKeyChar) // '{' ... '}'
        {       key = Common.GetInChars(text, ref bookmark, ref skipIndex, '"');
          if (key    == null) break; // '"' .. '"'
                // The character after the key position chooses the delimiter for the value; at the
                // end of the text it falls back to '"'.
                char delimiter = bookmark < lastKeyChar ? text[bookmark+1] : '"';
               val = Common.GetInChars(text, ref bookmark, ref skipIndex, delimiter);
          if (val    == null) break;
          // Only values read with '"' as their delimiter are added, so other values are passed
          // over. A repeated key is appended to the same NameValueCollection entry rather than
          // replacing it.
          if (delimiter == '"') output.Add(key, val);
        }
      }
    }
    return output;
  }
/* #endregion */
   public AppSettings() {}
  /// <summary>
  /// Wires up settings handling and applies stored values; it always returns true.
  /// </summary>
  public static bool Init ()
  {
                  inType = typeof(AppSettings);
       HasChanged += new NamedCallback(PostChanging);
      TestValues  += new EventCallback(TestForValue);
     // Stored values are applied only when the base items collection has entries; otherwise the
     // constructor defaults stay.
     if (Common.ItemsCount(items) != 0)
     {
     // FlattenHierarchy also includes the public static fields inherited from AppConfig, so those
     // settings load the same way. The loop body is only SetItem, and TestForValues runs once
     // after all fields are set.
     foreach (FieldInfo field in inType.GetFields(BindingFlags.Static   | BindingFlags.Public |
                                                  BindingFlags.FlattenHierarchy))
       SetItem(field, GetItem(field.Name)); TestForValues();
     }
     // Called with a null name after loading and outside the if, so it runs even when nothing was
     // stored.
     PostChanging(null);
   return true;
  }
  /// <summary>
  /// Rebuilds the derived values for the setting whose name is given, with each block guarded by
  /// Common.IsThisName on that name. Several blocks also write the cleaned or defaulted text back
  /// into the setting.
  /// </summary>
  private static void PostChanging(string name)
  {
     // RemoveTypes and CollectTypes have no fallback list, so an empty setting stays empty.
     if(Common.IsThisName(name,      "RemoveTypes"))
        removeTypes  = GetExtensions(ref     RemoveTypes, ""                  );
     if(Common.IsThisName(name,      "CollectTypes"))
        collectTypes = GetExtensions(ref     CollectTypes, ""                 );
     if(Common.IsThisName(name,      "RemoveAllFrom"))
        removeAllFrom = InName.Split(        RemoveAllFrom, '|', true        );
     if(Common.IsThisName(name,      "RemoveStrings"))
        removeStrings = InName.Split(        RemoveStrings, '|', true        );
     // An empty article list or conjunction list is reset to the built-in one before InName.Words
     // splits it.
     if(Common.IsThisName(name,      "TheEmptyStart")) emptyNameStart =
        InName.Words(               TheEmptyStart = Common.IfEmpty(TheEmptyStart,
                                                  "the,das,le,la,les,a,un,une,l'"));
     if(Common.IsThisName(name,      "AsConjunction")) asConjunctions =
        InName.Words(               AsConjunction = Common.IfEmpty(AsConjunction,
                                                  "ll,ve,or,and"                ));
     // The file-type lists feed the Local fields, each with its own fallback when empty, such as
     // reg for FilesTypes and avi, mkv, ifo for VideoTypes.
     if(Common.IsThisName(name,      "FilesTypes"   )) Local.Stuff = GetExtensions
                                                      (ref     FilesTypes, "reg" );
     if(Common.IsThisName(name,      "PlaysTypes"   )) Local.Plays = GetExtensions
                                                      (ref     PlaysTypes, "m3u" );
     if(Common.IsThisName(name,      "MediaTypes"   )) Local.Media = GetExtensions
                                                      (ref     MediaTypes, "srt" );
     if(Common.IsThisName(name,      "ImageTypes"   )) Local.Ikons = GetExtensions
                                                      (ref     ImageTypes, "jpg, png");
     if(Common.IsThisName(name,      "VideoTypes"   )) Local.Video = GetExtensions
                                                      (ref     VideoTypes,"avi, mkv, ifo");
     if(Common.IsThisName(name,      "SizeSuffixes" ))
     { string[] strings = InName.Split(SizeSuffixes =
                                Common.IfEmpty(SizeSuffixes,
                                               "Bytes, KB, MB, GB"           ));
       // With two or fewer names, the previous MediaFileItem.SizeStrings stay in use, although the
       // setting keeps its shorter text.
       if (strings.Length  > 2) MediaFileItem.SizeStrings = strings;
     }
  }
  /// <summary>
  /// Hooked to TestValues in Init. It normalizes the text settings and passes each numeric field,
  /// by ref, to InMinMaxValue with its lower and upper bound.
  /// </summary>
  private static void TestForValue()
  {
     // InRemovable is reset to false on every check.
     AppConfig.InRemovable = false;
     SingleToUpper   = SingleToUpper.ToLower();
     ExceptIfThese   = ExceptIfThese.ToLower();
     // PersonInfo and CopySeparator have their escapes resolved with Common.GetEscapes.
     PersonInfo      = Common.GetEscapes(PersonInfo);
     CopySeparator   = Common.GetEscapes(CopySeparator);
     // Empty texts fall back to their built-in defaults; PrefixByNames and DontShowParts are
     // lowercased as well.
     PartsSeparator  = Common.IfEmpty    (PartsSeparator, ",");
     ShowEndingThe   = Common.IfEmpty    (ShowEndingThe, ", {0}");
     SecondAtFirst   = Common.IfEmpty    (SecondAtFirst, ", {0}");
     PrefixByNames   = Common.IfEmpty    (PrefixByNames, "season, episode").ToLower();
     DontShowParts   = Common.IfEmpty    (DontShowParts, "video_ts, vts_" ).ToLower();
     WarningFolder   = Common.IfEmpty    (WarningFolder, "load,play,_?"    );
     string frame    = Common.IfEmpty    (FrameSizeFormat, "{0} x {1}").Trim();
     // FrameSizeChar is the middle character of the trimmed format: for "{0} x {1}", length 9
     // gives index 4, the 'x'.
     FrameSizeChar   = frame[frame.Length/2]; FrameSizeFormat = frame;
     // Parentheses become angle brackets first; then an empty value is replaced by the default
     // row.
     HeadersHtml     = Common.IfEmpty    (HeadersHtml.Replace('(','<').Replace(')','>'),
                                          "<tr><td><b><u>{0}</u></b></td></tr>");
     string cplus    = ChecksPlus.Trim();
     // Any other length, including an empty value, restores the default three characters.
     ChecksPlus      = cplus.Length == 3 ? cplus : "=+>";
// Check Values
     InMinMaxValue(ref InDarkMode, -50, 50); InMinMaxValue(ref InLightMode, -50, 50);
// Check Values
     InMinMaxValue(ref LineOverDark   , 10, 90); InMinMaxValue(ref LineOverLight   , 10, 90);
     InMinMaxValue(ref MaxInTipsPlus  , 30, 90); InMinMaxValue(ref MaxInInfoPlus   , 30, 90);
     InMinMaxValue(ref MaximumRating  ,  3,100); InMinMaxValue(ref MaximumQuality  ,  3,100);
     // MinimumYear stays within 1900..1950, which bounds the years GetMovieInfo treats as known.
     InMinMaxValue(ref MinimumYear    ,1900,1950);
     InMinMaxValue(ref AppConfig.MaxButtonWidth,  80,300);
     InMinMaxValue(ref BestViewWidth  ,312,992); InMinMaxValue(ref NextViewWidth   ,312,992);
     InMinMaxValue(ref MaxCoverWidth  ,300,990); InMinMaxValue(ref MaxPhotoWidth   ,300,990);
     InMinMaxValue(ref ShowPhotoSize  ,100,500); InMinMaxValue(ref ShowCoverSize   ,100,500);
     InMinMaxValue(ref SetPhotoWidth  ,250,990); InMinMaxValue(ref SetCoverWidth   ,250,990);
     InMinMaxValue(ref SetShotsWidth  ,250,990); InMinMaxValue(ref ShowImageSize   ,108,608);
     InMinMaxValue(ref CopyImageSize  ,108,908); InMinMaxValue(ref MaxImageSize    , 64,1024);
     // The lower bound for each of these three widths is the matching Set...Width, which is
     // clamped just above, so these calls must stay after those clamps.
     InMinMaxValue(ref ForCoverWidth  ,SetCoverWidth,990);
     InMinMaxValue(ref ForPhotoWidth  ,SetPhotoWidth,990);
     InMinMaxValue(ref ForShotsWidth  ,SetShotsWidth,990);
     InMinMaxValue(ref TemporarySpan  ,  3,10); InMinMaxValue(ref WaitDataTimeout  , 20, 180);
     InMinMaxValue(ref InHistorySpan  ,1000,9900);
     InMinMaxValue(ref ShowImageTime  ,3000,9900);
     InMinMaxValue(ref ViewDegree1    ,   10, 95); InMinMaxValue(ref ViewDegree2   , 10,  95);
     InMinMaxValue(ref ViewDegree3    ,   10, 95); InMinMaxValue(ref ListsInDark   , 30, 100);
  }
}
