/*
 * An options page that lays out three groups of check boxes, each group paired with a short-name
 * array, a second name array and a bool array. The first group is always shown. The second and
 * third groups are toggled against each other by Config.OtherCheckSet, both at creation and in
 * ChangeView. SetOptions and GetOptions pass each group's three arrays to SetChecks and GetChecks.
 * GetOptions always reports success.
 */
using System.Drawing;

///<summary>
///<para>Represents the part of the options dialog</para>
///<para>Содержит часть диалога опций програмы</para>
///</summary>
internal class OthersPage : OptionPage
{
	private CheckGroup checkGroup1, checkGroup2, checkGroup3;

	///<summary>
	///<para>Returns the page to be constructed</para>
	///<para>Возвращает страницу для конструирования</para>
	///</summary>
	public OthersPage() : base("Others")
	{
	}

	/// <summary>
	/// Creates the page's controls.
	/// </summary>
	public override void CreateControls()
	{
		// An empty size and an empty name array go to the base overload before the groups are
		// added below.
		CreateControls(Size.Empty, GB_MI__, new string[0]);
		// Division binds before subtraction, so an itemsStep of 20 gives 20/2-4 = 6, or 8 with
		// large fonts.
		int columnWidth = itemsStep / 2-4;
		if (Program.LargeFonts)
		{
			columnWidth += 2;
			// Index 15 of both group-two arrays (VSplitters and HideSplitters) is overwritten in
			// place. These arrays are static, so the change lasts for every later use of this
			// class in the process.
			checkANames_2[15] = checkCNames_2[15] = "LargeTools";
		}
		NewInGroup(0);
		AddFillItem(checkGroup1 = new CheckGroup(checkCNames_1, 2, columnWidth, columnWidth));
		NewInGroup(1);
		SetImageBox("NextGroup", "Yellow");
		GetThisTop();
		// Groups two and three are added between GetThisTop and SetThisTop. They are meant to
		// share one spot, since only one of them is made visible.
		AddFillItem(checkGroup2 = new CheckGroup(checkCNames_2, 2, columnWidth, columnWidth));
		SetThisTop();
		AddFillItem(checkGroup3 = new CheckGroup(checkCNames_3, 2, columnWidth, columnWidth));
		// Visibility follows the stored flag, so the page opens on whichever group was last
		// chosen.
		bool second = Config.Current.OtherCheckSet;
		checkGroup3.Visible = second;
		checkGroup2.Visible = !second;
	}

	///<summary>
	///<para>Changes the page's view</para>
	///<para>Изменяет вид страницы</para>
	///</summary>
	public override void ChangeView()
	{
		Config config = Config.Current;
		// The assignment both flips the flag in Config and yields the new value, so the toggle is
		// remembered after the dialog closes.
		bool second = (config.OtherCheckSet = !config.OtherCheckSet);
		checkGroup3.Visible = second;
		checkGroup2.Visible = !second;
	}

	///<summary>
	///<para>Sets page's controls using Config</para>
	///<para>Устанавливает свойства элементов управления страницы, используя Config</para>
	///</summary>
	public override void SetOptions()
	{
		SetChecks(checkCNames_1, checkANames_1, checkValues_1);
		SetChecks(checkCNames_2, checkANames_2, checkValues_2);
		SetChecks(checkCNames_3, checkANames_3, checkValues_3);
	}

	///<summary>
	///<para>Sets Config using page's controls</para>
	///<para>Устанавливает Config, используя свойства элементов управления страницы</para>
	///</summary>
	public override bool GetOptions()
	{
		GetChecks(checkCNames_1, checkANames_1, checkValues_1);
		GetChecks(checkCNames_2, checkANames_2, checkValues_2);
		GetChecks(checkCNames_3, checkANames_3, checkValues_3);
		// No check box value is rejected here, so this page never blocks OK or Apply.
		return true;
	}

	/// <summary>
	/// Each short-name array lines up index for index with the matching second name array below.
	/// Each group has 28 entries, and any edit must keep both arrays the same length and order.
	/// </summary>
	private static readonly string[] checkCNames_1 = new string[]     {"CenterForm", "IntoClient", "FilmsTags", "SortLists", "OnlyInList",
		"DateFilms", "FromCountry", "InCountries", "FilmsGenre", "FilmGenres",
		"FilmsWords", "FilmsYears", "FilmsRated", "FilmsFlags", "VideosList",
		"VideosFlag", "VideoCodec", "WithCodecs", "AudioCodec", "Translated",
		"DateVideo", "DateNames", "PersonList", "IsGoneItem", "PersonRole",
		"PersonBorn", "LocalNames", "SecondName"};

	private static readonly string[] checkANames_1 = new string[]     {"CenterForms", "AlignInClient", "ShowFilmsTags", "SortedLists", "ShowFilmsLists",
		"FromDateFilms", "FilmsInCountry", "FilmsCountries", "GenresInFilms", "SeveralGenres",
		"WordsForFilms", "FilmsWithYear", "FilmsAreRated", "WithFlagsFilms", "ShowVideoList",
		"WithFlagsVideo", "ForVideoCodec", "InVideoCodecs", "ForAudioCodec", "WithSoundType",
		"FromDateVideo", "TillDateNames", "OnlyInListPerson", "ShowGoneItems", "PersonsRolesList",
		"PersonsCountries", "CanLocalNames", "SecondName"};

	private static readonly string[] checkCNames_2 = new string[]     {"AutoCovers", "ReduceBytes", "ShowStretch", "ResizePhoto", "ResizeCover",
		"ResizeShots", "SpacedRatio", "MaxWidths", "SpacedSize", "SizeSuffix", "TrueKBytes",
		"CopyMedia", "FCopySize", "DateAdded", "LongViewer", "VSplitters", "ToLastItem", "OpenedCount",
		"DoubleClick", "SecondClick", "GrayInDark", "ActiveSpace", "FromContent", "SaveDefault",
		"TLightBack", "TBlackBack", "ShowFlagsI", "WithAwardI" };

	private static readonly string[] checkANames_2 = new string[]     {"AutoAddCover", "DecreaseSize", "StretchItems", "StretchPhotos", "StretchCovers",
		"StretchShots", "SpacedAspect", "SetMaxWidths", "ShowSpacedSize", "ShowSizeSuffix", "ShowTrueKilobyte",
		"CopyWithMedia", "ShowCopySize", "DateFilmAdded", "LongItemView", "HideSplitters", "SetToLastItem", "OpenedCounts",
		"PlayOnActivate", "SecondActivate", "GrayDarkText", "SpaceActivates", "FromContent", "SaveDefault",
		"TColorLight", "TColorBlack", "ShowFlagsItems", "WithAwardImage" };

	private static readonly string[] checkCNames_3 = new string[]     {"MovieOpens", "VideoOpens", "FSeenOpens", "FDoneOpens", "HimenOpens", "HimenLists",
		"MovieLists", "MovieFlags", "VideoLists", "VideoFlags", "RecentName", "MovieActor", "SortActors",
		"ActorWidth", "SortOthers", "OtherWidth", "PreviewMenu", "WriteOutput", "QuickFimens", "QuickPerson",
		"MenuForCopy", "DontForCopy", "StatusLine", "NewLegends", "BackupData", "DataImages", "InCopyMode",
		"InEditMode" };

	private static readonly string[] checkANames_3 = new string[]     {"MovieOpensMenu", "VideoOpensMenu", "FSeenOpensMenu", "FDoneOpensMenu", "HimenOpensMenu", "HimenListsMenu",
		"MovieListsMenu", "MovieFlagsMenu", "VideoListsMenu", "VideoFlagsMenu", "PersonListMenu", "MovieActorMenu",
		"SortRecentActors", "SortActorByWidth", "SortProgramsList", "SortOpensVisible", "PreviewInMenu", "WritePreviews",
		"FriendPreview", "PersonPreview", "CopyFilesMenu", "DontCopyPaths", "StatusbarLine", "NewLegends",
		"BackupOnOpen", "ClearImages", "InCopyMode", "InEditMode" };

	/// <summary>
	/// These arrays are sized from the second name arrays and hold one flag per check box. Being
	/// static, they are shared by every instance of this page.
	/// </summary>
	private static bool[] checkValues_1 = new bool[checkANames_1.Length];
	private static bool[] checkValues_2 = new bool[checkANames_2.Length];
	private static bool[] checkValues_3 = new bool[checkANames_3.Length];
}
