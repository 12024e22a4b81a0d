/*
 * Builds two data-entry pages for film records on a shared base that ties each page's current row
 * to the movie selected elsewhere. FilmsBase keeps a typed FilmDataItem next to dataItem, re-syncs
 * when movieID and itemID differ, and clears movieID before adding a row. FilmsPage lays out
 * titles, crew, dates, flags and cast in four groups, wires label commands for web lookups and
 * name lists, and swaps alternative control sets by AppSettings flags. FPlusPage shows ratings,
 * money and release data plus a list of viewing records for the current film, edited through a
 * separate form. Both pages copy currentName into movieName after an item change or update.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable IDE0060

internal abstract class FilmsBase : DataPage
{
	/// <summary>
	/// Same object as dataItem, since SetDataItem assigns both at once, so film-specific members
	/// need no cast.
	/// </summary>
	protected FilmDataItem? filmItem;

	public FilmsBase( string name ) : base( name )
	{
		valueName = "Movie";

		syncTable = true;
	}

	/// <summary>
	/// Sets the first two label column widths, larger under large fonts; both pages call it first
	/// in CreateControls, before any item is added.
	/// </summary>
	protected void SetInWidths()
	{
		bool large = Program.LargeFonts;

		int[] widths = labelWidths!;

		widths[0] = large ? 115 : 100;
		widths[1] = large ? 96 : 90;
	}

	protected override void MovieIsChanged()
	{
		// Re-syncs only when the page's row differs from movieID, so an already matching page
		// skips SyncToItem.
		if( itemID != movieID )
		{
			SyncToItem( movieID );
		}
	}

	protected override void SetDataItem()
	{
		dataItem = filmItem = FilmDataItem.FromDataRow( dataRow );
	}

	protected bool Names_SetValues( object control )
	{
		// The third argument is true only on the "Films" page and false on FPlus; callers fall
		// back to ResetData or the Studios table when this returns false.
		return MainForm.SetFilmNames( itemID, (InputItem)control,
			Name == "Films" );
	}

	public override void AddNewRecord()
	{
		// movieID is zeroed before the base adds the row, so the page no longer points at the
		// previously selected movie.
		movieID = 0; base.AddNewRecord();
	}
}

internal class FilmsPage : FilmsBase
{
	private InputItem? scenario, producer;
	private InputItem? composer, operater, localName, originalName;
	private InputItem? alternativeName, shortInfo;

	/// <summary>
	/// inTags stays null unless AppSettings.WithFilmsTags, which SetOptions and ChangeLast check
	/// before touching it.
	/// </summary>
	private CheckItem? inTags;
	private CheckItem? filmFlags, filmLists, genres, countries;

	private DateItem? premiere, spotDate;
	private DateItem? dvdIssue;
	private DateItem? bluIssue;

	private NamedBox? haveSeen;
	private NamedBox? showOthers;

	private System.Windows.Forms.Label? withOthers;

	private LinesItem? actors, others, filmInfo;

	/// <summary>
	/// Alternative date pairs; SetOptions shows only one of them, chosen by
	/// AppSettings.DisksIssues.
	/// </summary>
	private System.Windows.Forms.Control? set1, set2;
	private YearItem? year;

	public FilmsPage() : base( "Films" ) {}

	public override void CreateControls()
	{
		SetInWidths();

		string table = tableName!;

		CreateControls( new Size( 12, -6 ), GB_MIPL, new[] { "MainInfo", "InfoPlus" } );

		ForLineLayout();
		NewInGroup( 0 );

		( originalName = AddTextItem( "Original", table ) ).GetLowerUpper = true;
		( alternativeName = AddTextItem( "Alternative", table ) ).GetLowerUpper = true;
		( localName = AddTextItem( "LocalTitle", table ) ).GetLowerUpper = true;
		NotLineLayout();
		( shortInfo = AddTextItem( "Short", table ) ).GetLowerUpper = true;

		// The seen check box rides on the short-info row at half pair width; BindControls binds it
		// to Films.Seen.
		haveSeen = shortInfo.AddCheckBox( AppSettings.ToBeSeenFilm
			? "ToSeen" : "SeenIt", pairWidth/2 );

		ForLineLayout();
		NewInGroup( 1 );
		// Scenario/producer and composer/operator are placed between GetThisTop and SetThisTop;
		// SetMusicVisibility shows only one of these pairs at a time.
		GetThisTop();

		scenario  = AddTextItem( "Scenario", table );
		producer  = AddTextItem( "Producer", table );

		SetThisTop();

		composer = AddTextItem( "Composer", table );
		operater = AddTextItem( "Operator", table );

		AddTextItem( "Director", table );
		NotLineLayout();

		YearItem yearItem;

		year = yearItem = new( "Year", table );

		DateItem date1 = new( "DVDIssue", table ),
			date2 = new( "BRDIssue", table ),
			date3 = new( "Premiere", table ),
			date4 = new( "LocalDate", table );

		dvdIssue = date1; bluIssue = date2;
		premiere = date3; spotDate = date4;

		ForPairItem( yearItem );

		yearItem.AddCheckBox( "WebInfo" );

		Control pairControl, dataControl2;

		// Swaps which date joins premiere in set1: with DisksInTotal set1 is premiere+DVD and set2
		// local+BRD, otherwise set1 is premiere+local and set2 DVD+BRD.
		if( AppSettings.DisksInTotal )
		{
			pairControl = date1;
			dataControl2 = date4;
		}
		else
		{
			dataControl2 = date1;
			pairControl = date4;
		}

		GetThisTop();
		AddPairItem( set1 = new TwoControls( date3, pairControl, itemsGapX ) );
		SetThisTop();
		AddPairItem( set2 = new TwoControls( dataControl2, date2, itemsGapX ) );

		SetImageBox( "BRD_DVD_I", "Yellow" );
		SetImageBox( "ForRoles", "NewSea", false, 1 );

		// Every date picker runs from 1 January of MinimumYear to 730 days after today.
		DateTime min = new DateTime( AppSettings.MinimumYear, 1, 1 ),
			yyy = DateTime.Today + TimeSpan.FromDays(730);

		date1.SetDates( min, yyy );
		date2.SetDates( min, yyy );
		date3.SetDates( min, yyy );
		date4.SetDates( min, yyy );

		NewInGroup( 2 );

		if( AppSettings.WithFilmsTags )
		{
			// Without the tags setting, null is passed to SetFlagsLists in place of the tags item.
			inTags = new( "Tags", "Tags", table );
		}

		SetFlagsLists( "FilmFlags", "FilmLists",
			countries = new CheckItem( "Countries", "Countries", table ),
			genres = new CheckItem( "Genres", "Genres", table ),
			inTags, "TagGenre", 8, out filmFlags, out filmLists );

		NewInGroup( 3 );

		actors = new( "Actors", table );
		others = new( "Others", table );

		// The legend and check box are placed by hand on itemGroup, anchored top-right and 4
		// pixels above itemTop; their Left is set later in ApplyLanguage.
		withOthers = new Legend( "WithOthers", false ) { Width = 20 };
		showOthers = new NamedCheck( "ShowOthers" );

		Label label = withOthers;
		NamedBox box = showOthers;

		ContentAlignment ca;

		label.TextAlign = box.TextAlign = ca = ContentAlignment.MiddleRight;
		box.CheckAlign = ca;

		// The box loses 2 pixels and the legend is 2 pixels shorter still.
		box.Height -= 2; label.Height = box.Height - 2;

		label.Anchor = box.Anchor = AnchorStyles.Top | AnchorStyles.Right;

		box.Parent = label.Parent = itemGroup;
		label.Top = box.Top = itemTop - 4;

		GetThisTop();
		AddLineItem( actors );

		SetThisTop();
		AddLineItem( others );

		AddLastItem( filmInfo = new LinesItem( "Plus", table ) );

		SetHasMedia( filmInfo );
		filmInfo.InsertWebLink = true;

		// With false it wires label commands and role auto-completion; BeforeUpdate calls it with
		// true to refresh tooltips and auto lists.
		SetForInRole( false );

		SetResetData( date1 ); SetResetData( date2 );
		SetResetData( date3 ); SetResetData( date4 );
		SetResetData( filmInfo ); SetResetData( shortInfo );
		SetResetData( localName ); SetResetData( alternativeName );
		SetResetData( yearItem );

		originalName.LabelCommand += Film_GetValues;

		date3.DateChanged += Premiere_Changed;

		box.CheckedChanged += Others_Checked;
	}

	public void ApplyLanguage()
	{
		// Right-aligns the box and overlaps the legend by 8 pixels: group width 600, inGroupLeft
		// 10, box width 100 gives box Left 490 and legend Left 478.
		showOthers!.Left = itemGroup!.Width - inGroupLeft - showOthers.Width;
		withOthers!.Left = showOthers.Left - withOthers.Width + 8;
	}

	private void Film_GetValues( object control )
	{
		FilmDataItem? item = filmItem;

		// With web info enabled and Ctrl held, fetches web data for a saved film; an unsaved or
		// missing item only shows a message, and otherwise the field is reset.
		if( AppSettings.InfoInWeb && Common.IsControl )
		{
			if( item == null || IsNewRow )
			{
				Common.ShowInfo( "SaveData" ); return;
			}

			// Pending edits are committed before the row is copied into the item, so the lookup
			// sees current values.
			EndCurrentEdit();

			DataTables.FromDataRow( item, dataRow! );

			if( MainForm.GetWebInfo( item ) ) HasItemSites();

			return;
		}

		ResetData( control );
	}

	private void Persons_SetValues( object sender )
	{
		LineItem person = (LineItem)sender;

		// Shift on a filled person field selects the first person found in that role, the role
		// being the field name's index in ColumnNames; otherwise the names list is tried and the
		// field reset if that fails.
		if( Common.OShift && !person.IsEmpty )
		{
			var items = database!.PersonsInRole( itemID,
				Array.IndexOf( VideoDatabase.ColumnNames, person.NamedName ), false );

			if( items.Count != 0 )
			{
				SetItemValue( "PersonID", items[0] ); return;
			}
		}

		if( !Names_SetValues( person ) ) ResetData( person );
	}

	private void Premiere_Changed()
	{
		YearItem yearItem = year!;
		DateItem date = premiere!;

		// Year is filled only while it is at or below MinimumYear and the premiere is checked:
		// minimum 1900, year 1900, premiere in 2021 gives year 2021.
		if( yearItem.Value <= AppSettings.MinimumYear && date.Checked )
		{
			yearItem.Value = date.Date.Year;
		}
	}

	private void Others_Checked( object? sender, EventArgs ea )
	{
		// One assignment shows the others list and hides actors, or the reverse.
		actors!.Visible = !( others!.Visible = showOthers!.Checked );
	}

	public override void BindControls()
	{
		countries!.AddBinding( "VNext", "Countriez" );

		haveSeen!.DataBindings.Add( nameof(NamedBox.Checked),
			database!.DataSet, "Films.Seen" );

		base.BindControls();
	}

	internal override void ItemIsChanged()
	{
		base.ItemIsChanged();

		if( NotItem )
		{
			// Without an item all four date checks are cleared.
			dvdIssue!.Checked = bluIssue!.Checked =
			premiere!.Checked = spotDate!.Checked = false;
		}

		// Runs after every item change, which also refreshes tooltips through SetForInRole(true).
		BeforeUpdate();
	}

	private void SetForInRole( bool next )
	{
		// Walks column indices 1 to 7; only 2 to 6 count as roles with auto-complete lists, and
		// each control's parent is its InputItem.
		for( int n = 1; n < 8; n++ )
		{
			bool isRole = n > 1 && n < 7;

			string name = VideoDatabase.ColumnNames[n];
			InputItem item = (InputItem)Common.FindControl( this, name )!.Parent!;

			if( next )
			{
				if( isRole )
				{
					VideoDatabase.AddAutoItem( n, item.Text );
				}

				string help = FileStrings.GetHelpPart( "Controls.Films", name );

				if( item.IsEmpty )
				{
					// An empty field gets the help text cut at its last period by
					// Common.Substring.
					help = Common.Substring( help, help.LastIndexOf('.') );
				}

				Strings.SetToolTipText( item.Control, help );
				Strings.SetToolTipText( item.Named, help );
			}
			else
			{
				item.LabelCommand += Persons_SetValues;

				if( isRole ) VideoDatabase.SetAutoItems( n,
					item.AutoComplete( VideoDatabase.GetAutoItems(n) ) );
			}
		}
	}

	protected override void SetReadOnly( int kind )
	{
		base.SetReadOnly( kind );

		YearItem? yearItem = year;

		if( yearItem != null )
		{
			// Titles are read-only when there is no item, unless a new row is being entered.
			localName!.ReadOnly = originalName!.ReadOnly =
			alternativeName!.ReadOnly = NotItem && !IsNewRow;

			// The year check appears only for new items with InfoInWeb, starts from InWebInfo, and
			// BeforeUpdate writes its state back.
			yearItem.ShowCheck = IsNewItem && AppSettings.InfoInWeb;

			if( IsNewItem && AppSettings.InfoInWeb )
			{
				yearItem.Checked = AppSettings.InWebInfo;
			}

			withOthers!.Visible = AppSettings.ShowOthers && !others!.IsEmpty;
		}
	}

	protected override void BeforeUpdate()
	{
		if( AddedRow )
		{
			isAdded = true;

			// Runs once per added row, when IsAdded is still empty: stamps the time and copies a
			// title into the empty title fields.
			if( Common.IsEmpty( GetDateTime("IsAdded") ) )
			{
				SetItem( "IsAdded", Common.ShortNow(true) );

				bool localEmpty = localName!.IsEmpty,
					originalEmpty = originalName!.IsEmpty,
					alternativeEmpty = alternativeName!.IsEmpty;

				// Fires only when some titles are empty and some are not; original wins over
				// alternative, then local. Original "X" with the others empty fills both with the
				// normalized "X".
				if( localEmpty != originalEmpty ||
					localEmpty != alternativeEmpty )
				{
					string newName = !originalEmpty ? originalName.Text :
						( alternativeEmpty ? localName.Text : alternativeName.Text );

					newName = Common.Normalize( newName );

					if( localEmpty ) SetItem( "LocalTitle", newName );

					if( originalEmpty ) SetItem( "Original", newName );

					if( alternativeEmpty ) SetItem( "Alternative", newName );
				}
			}
		}
		else if( isAdded && HasItem )
		{
			isAdded = false;

			FilmDataItem filmItem = this.filmItem!;

			filmItem.AutoAddCover();

			// InWebInfo takes the check state even when false; GetWebInfo runs only when true.
			if( ( AppSettings.InWebInfo = year!.Checked ) &&
				MainForm.GetWebInfo( filmItem ) ) HasItemSites();
		}

		movieName = currentName;

		SetForInRole( true );
	}

	public override void SetOptions()
	{
		base.SetOptions();

		// Each options refresh hides the others list and clears its check box, so actors show
		// again.
		others!.Visible = false;

		Common.ClearCheck( showOthers );
		showOthers!.Visible = AppSettings.ShowOthers;

		filmLists!.Visible = AppSettings.FilmLists;
		filmFlags!.Visible = !AppSettings.FilmLists;

		if( AppSettings.WithFilmsTags )
		{
			inTags!.Visible = AppSettings.WFilmTags;
			genres!.Visible = !AppSettings.WFilmTags;
		}

		set1!.Visible = !AppSettings.DisksIssues;
		set2!.Visible = AppSettings.DisksIssues;

		SetMusicVisibility();
	}

	public override void ChangeView()
	{
		AppSettings.DisksIssues = !AppSettings.DisksIssues;

		FoursPage.SwitchVisible( set1!, set2! );
	}

	public override void ChangePlus()
	{
		AppSettings.ShowMusic = !AppSettings.ShowMusic;

		SetMusicVisibility();
	}

	public override void ChangeNext()
	{
		AppSettings.FilmLists = !AppSettings.FilmLists;

		FoursPage.SwitchVisible( filmFlags!, filmLists! );
	}

	public override void ChangeLast()
	{
		// Toggles between genres and tags when tags exist, otherwise flips the show-others check.
		if( AppSettings.WithFilmsTags )
		{
			AppSettings.WFilmTags = !AppSettings.WFilmTags;

			FoursPage.SwitchVisible( genres!, inTags! );
		}
		else
		{
			Common.LetChecked( showOthers );
		}
	}

	private void SetMusicVisibility()
	{
		composer!.Visible = operater!.Visible = AppSettings.ShowMusic;
		scenario!.Visible = producer!.Visible = !AppSettings.ShowMusic;
	}
}

internal class FPlusPage : FilmsBase
{
	private LinesItem? seenInfo;
	private FilesItem? trailer;
	private InputItem? studio;

	private Control? ratings;
	private Control? set1, set2;
	private ImageBox? setView;

	private RateItem? avgRating, usrRating;

	public FPlusPage() : base( "FPlus" ) {}

	public override void CreateControls()
	{
		SetInWidths();

		// The page reads and binds the Films table.
		tableName = "Films";

		CreateControls( new Size( 12, -6 ), GB_MIP2, new[] { "MainInfo", "InfoPlus", "HaveSeen" } );

		int gap = itemsGapX;

		ForLineLayout();
		NewInGroup( 0 );
		GetThisTop();

		( studio = AddTextItem( "Studio", tableName ) ).ReadOnly = true;
		SetThisTop();

		avgRating = new RateItem( "MeanRating", tableName );
		usrRating = new RateItem( "UserRating", tableName );

		RateItem ratingItem = usrRating!;

		ratingItem.TextAlign = ContentAlignment.MiddleCenter;
		AddLineItem( ratings = new TwoControls( avgRating, ratingItem, 2 ) );

		setView = SetImageBox( "RateBox", "NewSea", false, 1 );

		AddLineItem( siteUrl = new PlaceItem( "SiteUrl", tableName ) );
		AddLineItem( trailer = new FilesItem( "TrailerUrl", tableName, false ) );

		FilesItem trailerItem = trailer!;

		ItemsPage.NotLineLayout();

		ShownItem year, total, local, dvd, bru;
		year = new ShownItem( "Production", tableName );
		total = new ShownItem( "TotalMoney", tableName );
		local = new ShownItem( "LocalMoney", tableName );
		dvd = new ShownItem( "DVDRelease", tableName );
		bru = new ShownItem( "BRDRelease", tableName );

		ForPairItem( year );

		Control disks, profits;

		// Same swap as on the Films page: with DisksInTotal set1 is total+DVD and set2 local+BRD,
		// otherwise set1 total+local and set2 DVD+BRD.
		if( AppSettings.DisksInTotal )
		{
			disks = dvd;
			profits = local;
		}
		else
		{
			profits = dvd;
			disks = local;
		}

		GetThisTop();

		AddPairItem( set1 = new TwoControls( total, disks, gap ) );
		SetThisTop();
		AddPairItem( set2 = new TwoControls( profits, bru, gap ) );

		SetImageBox( "BRD_DVD_R", "Yellow" );
		CreatePhotoItems();

		NewInGroup( 2 );
		ItemsPage.NotLineLayout();

		seenInfo = new LinesItem( "Info" );
		seenInfo.ReadOnly = true;

		AddLastItem( seenInfo );

		// Viewing records with Place and Date columns, sorted by the date column ascending and
		// filtered to the current film.
		ViewList viewList = CreateListView(
			"FilmSeen",
			new[] { "Place", "Date" },
			new[] { "String", "Date" },
			new[] { "Time", "SInfo" } );

		viewList.SelectedChanged += ListView_SelectedChanged;
		viewList.FilterItems += ListView_FilterItems;

		viewList.SetSortItems( 1, SortOrder.Ascending );
		SetListViewMenu( 5, false );

		// Focus starts in the info box; the list comes before it in tab order.
		focusControl = seenInfo;
		viewList.TabIndex = 1;
		seenInfo.TabIndex = 2;

		SetResetData( total ); SetResetData( local );
		SetResetData( bru ); SetResetData( dvd );
		SetResetData( trailerItem ); SetResetData( year );

		avgRating.LabelCommand += Ratings_SetValues;
		ratingItem.LabelCommand += Ratings_SetValues;
		studio.LabelCommand += Studios_SetValues;
		seenInfo.LabelCommand += HaveSeen_DefineItem;

		itemGroup!.Click += ItemGroup_Click;

		trailerItem.LabelCommand += Trailer_Clicked;
		siteUrl.LabelCommand += ItemSites;
	}

	private void ItemGroup_Click( object? sender, EventArgs ea )
	{
		SetHaveSeenItem();
	}

	private void HaveSeen_DefineItem( object control )
	{
		SetHaveSeenItem();
	}

	private void SetHaveSeenItem()
	{
		if( HasItem )
		{
			FilmDataItem item = filmItem!;
			ViewList viewList = listView!;

			SetSeenForm setForm = (SetSeenForm)BaseForm.GetForm(
				"SetSeenForm", this )!;

			FilmSeenDataItem? seenItem = (FilmSeenDataItem?)
				viewList.SelectedDataItem;

			setForm.dataItem = item;
			// With Ctrl held or nothing selected the form gets no row and makes a new record;
			// otherwise it edits the selected viewing row.
			setForm.DataRow = Common.IsControl || seenItem == null ? null :
				database!.GetDataRow( "FilmSeen",
					seenItem.SeenID );

			if( setForm.RequestValues() )
			{
				ListView_FillItems( true );

				// The first recorded viewing marks the film as seen, in both the row and the item,
				// after committing pending edits.
				if( viewList.HasItems && !item.Seen )
				{
					EndCurrentEdit();

					SetItem( "Seen", item.Seen = true );
				}
			}
		}
	}

	private bool ListView_FilterItems( object? item, string listName )
	{
		// A null item passes; others pass only when their FilmID matches the current film, and
		// none pass without an item.
		return item == null || HasItem &&
			( (FilmSeenDataItem)item ).FilmID == itemID;
	}

	private void ListView_SelectedChanged( object? item )
	{
		seenInfo!.Text = item == null ? null :
			( (FilmSeenDataItem)item ).Info;
	}

	private void Trailer_Clicked( object sender )
	{
		// Shift does nothing; an empty field opens a chooser. Ctrl opens part 1 of the trailer as
		// a link, falling back to part 1 of the site URL, and otherwise part 0 opens as a clip.
		if( !Common.IsShift )
		{
			FilesItem trailerItem = trailer!;

			if( trailerItem.IsEmpty )
			{
				trailerItem.SelectItem();
			}
			else
			{
				bool first = Common.IsControl;

				string? link = Common.GetItemPart( trailerItem.Item, first ? 1 : 0 );

				if( first && Common.IsEmpty( link ) )
				{
					link = Common.GetItemPart( siteUrl!.Item, 1 );
				}

				if( !Common.IsEmpty( link ) )
				{
					MainForm.OpenPath( dataItem, null, link, first ? "link" : "clip" );
				}
			}
		}
	}

	private void Ratings_SetValues( object control )
	{
		if( AppSettings.SetRatings && Common.IsControl )
		{
			// Shift picks rating source 1 instead of 0; a message is shown either way, but the
			// text changes only when a rating came back.
			string rating = AppSettings.GetRating( filmItem!, Common.IsShift ? 1 : 0 );

			MainBase.ShowInfoItem( Common.IsEmpty( rating ) ? "DataMissed" : "DataAreGot" );

			if( Common.NotEmpty( rating ) )
			{
				( (Control)control ).Text = rating;
			}
		}
		else
		{
			ResetData( control );
		}
	}

	private void Studios_SetValues( object control )
	{
		// Alt without Ctrl only toggles studio sorting; a failed names lookup or Shift opens the
		// Studios table, otherwise the field is reset.
		if( Common.IsAlt && !Common.IsControl )
		{
			AppConfig.ToggleData( "SortStudiosItems" );
			return;
		}

		if( !Names_SetValues( control ) || Common.OShift )
		{
			MainBase.TheForm!.ViewTables_ShowTable( "Studios" );
		}
		else
		{
			ResetData( control );
		}
	}

	internal override void ItemIsChanged()
	{
		base.ItemIsChanged();

		seenInfo!.Text = null;
		ViewList viewList = listView!;

		if( HasItem )
		{
			// The list is refilled for the current film or emptied, then the info box follows
			// whatever stays selected.
			ListView_FillItems( false );
		}
		else
		{
			viewList.ClearItems( true );
		}

		ListView_SelectedChanged( viewList.SelectedDataItem );

		movieName = currentName;
	}

	protected override void SetReadOnly( int kind )
	{
		base.SetReadOnly( kind );

		FilesItem trailerItem = trailer!;

		// Kind 1 hides the trailer path; kind 2 refreshes sites and shows the path only for a
		// saved item with no trailer URL.
		if( kind == 1 )
		{
			trailerItem.ShowPath = false;
		}

		if( kind == 2 )
		{
			HasItemSites();
			trailerItem.ShowPath = WithItem && !IsNewItem && Common.IsEmpty(
				GetItemString("TrailerUrl") );
		}
	}

	public override void SetOptions()
	{
		base.SetOptions();

		avgRating!.Maximum = usrRating!.Maximum =
			AppSettings.MaximumRating;

		studio!.Visible = !AppSettings.ShowRatings;
		ratings!.Visible = AppSettings.ShowRatings;

		set1!.Visible = !AppSettings.DisksProfits;
		set2!.Visible = AppSettings.DisksProfits;

		setView!.Visible = AppSettings.ShowSwitch;
	}

	public override void ChangeView()
	{
		AppSettings.DisksProfits = !AppSettings.DisksProfits;

		FoursPage.SwitchVisible( set1!, set2! );
	}

	public override void ChangePlus()
	{
		AppSettings.ShowRatings = !AppSettings.ShowRatings;

		FoursPage.SwitchVisible( studio!, ratings! );
	}

	public override void ChangeNext()
	{
		// Without an image type item nothing happens; otherwise it is set to 1 for covers and 0
		// otherwise.
		if( imageType != null )
		{
			imageType.Value = ForCovers ? 1 : 0;
		}
	}
}
