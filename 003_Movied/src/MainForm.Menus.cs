/*
 * Sets up the main form's menus. SetMenuState runs once per menu item and sets whether it is
 * enabled and checked. It matches the item's name parts (lastName, baseName, prevName, prevLast,
 * thisName) against command names and reads settings, config, the current film or file and the
 * database. Some submenus are built when SetMenuState reaches their parent, so they follow the
 * current selection: program opens, web sites and copy entries. Static helpers fill the
 * dictionary, flag and recent actor submenus and switch submenu visibility, each paired with its
 * separator. ForAppField and ForFormMenu return true once they have handled an item, and the
 * caller then returns at once.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using Keys = System.Windows.Forms.Keys;

/// <summary>Menus in Main form.</summary>
partial class MainForm
{
	#region For Items

	/// <summary>Set menu items state.</summary>
	/// <param name="menuItem">Menu item for current list.</param>
	protected override void SetMenuState(MenuItemEx menuItem)
	{
		// Items under lastsMenu are left as they are. None of the settings below apply to them.
		if (menuItem.Parent == lastsMenu) return;
		// By default the item is enabled and unchecked. Each branch overrides only what it needs,
		// and the two values are written to the item at the end. An early return skips that write,
		// because a helper has already set the item.
		bool state = true, check = false;
		int index = currentGroup;
		string last = lastName, name = baseName, prev = prevName, item = prevLast;
		Config cfg = Config.Current;
		bool shift = Common.IsShift;
		var film = currentFilm;
		bool inGrid = (SelectedItem != null);
		var vdb = database;
		// Dictionary and actor entries are named by their numeric ID (see AddToMenu), so value
		// holds that ID. The branches below treat 0 as no ID.
		int value = Converters.ParseInt32(last);
		// Under Templates, DesignParts shows a setting and SetAllItems always stays unchecked. Any
		// other entry is checked when its template name is the active one.
		if (BaseStrings.HasTheParent(thisName, "Templates"))
		{
			if (last == "DesignParts")
				check = AppSettings.DesignParts;
			else if (last != "SetAllItems")
				check = Templates.IsActiveName(BaseStrings.NextName(thisName, "Templates"));
		}
		else if (name == "IFlags")
		{
			// Flag IDs start at 1 and map to bit ID-1. For example, flag 3 tests bit 2 of the
			// film's or file's Flags.
			if (inGrid && value != 0)
			{
				if (CurrentListIsMovie)
					check = Common.HasBit(film.Flags, value - 1);
				if (CurrentListIsVideo)
					check = Common.HasBit(currentFile.Flags, value - 1);
			}
		}
		else if (name == "InList")
		{
			if (inGrid && value != 0)
			{
				// The row's Lists value may be null. In that case the entry stays unchecked,
				// otherwise it is cast to int and tested with the same ID-1 bit rule.
				var flags = SelectedItem.GetItemValue("Lists");
				check = (flags != null ? Common.HasBit((int)flags, value - 1) : false);
			}
		}
		else if (name == "Actors")
		{
			// Checks the actor entry when that person is linked to the current movieID. This runs
			// only when a film is current and the entry has a nonzero ID.
			if (film != null && value != 0)
				check = vdb.PersonInFilm(value, movieID, 1);
		}
		else if (item == "IOpens")
		{
			// The Lines entry shows the hot key setting. The open programs menu is rebuilt here
			// only when menuIsItem is false.
			if (last == "Lines")
			{
				check = AppSettings.OpenViaHotKeys;
				if (!menuIsItem)
					BuildOpenMenu(menuItem);
			}
		}
		else if (last == "IOpens")
			BuildOpenMenu((MenuItemEx)menuItem.MenuItems[0]);
		else if (Common.InTheNames(last, "OpenSite", "FSites", "ISites", "PSites"))
		{
			// The assignment is intended. The entry is enabled from WSSelectedItem, and its first
			// child is filled with the item's sites only when that is true.
			if (state = WSSelectedItem)
				BuildItemMenu((MenuItemEx)menuItem.MenuItems[0]);
		}
		else if (item == "OpenSite")
		{
			// The InSiteID entry rebuilds itself only when it sits directly in itemsMenu.
			if ((last == "InSiteID") && (menuItem.Parent == itemsMenu))
				BuildItemMenu(menuItem);
		}
		else if (item == "WebSites")
		{
			if (last == "TheSites")
				BuildSiteMenu(menuItem);
		}
		else if (BaseStrings.IsThisName(item, "IWeb"))
		{
			// The web data entries are enabled only when data is ready. Sort options show their
			// settings as check marks.
			switch (last)
			{
			case "WebSites":
			case "DSImport":
				state = DataIsReady;
				break;
			case "DSExport":
				// Holding Shift enables export even when the DataSites table has no items.
				state = DataIsReady && ((shift) || vdb.HasItems("DataSites"));
				break;
			case "SortMenu": check = AppSettings.SortDatasiteItem; break;
			case "ForWidth": check = AppSettings.SortWebsiteWidth; break;
			}
		}
		else if (name == "MenuItems")
		{
			switch (last)
			{
			case "BeSeen":
			// Enabled only when a film is current, and then checked from its Seen flag.
			case "IsSeen": if (state = (film != null)) check = film.Seen; break;
			case "IFlags":
			case "Actors":
			// These parent entries are enabled only when a grid row is selected and they have
			// children.
			case "InList": state = inGrid ? (menuItem.ItemsCount != 0) : false; break;
			case "QView1": state = CanShowItem(1); break;
			case "QView2": state = CanShowItem(2); break;
			case "PQView":
			case "FQView": state = HasForPreview; break;
			case "QClose": state = ShotIsShown; break;
			case "ACover": state = inGrid; break;
			case "Export": state = CanToExport; break;
			case "Import": state = CanToImport; break;
			case "SetImp": state = Database.HasDatabase(0); break;
			case "SetExp": state = Database.HasDatabase(1); break;
			case "InFilm":
			case "Person":
				// Both IDs must be positive. The entry is then checked when the person is linked
				// to the film, using the same PersonInFilm query as the Actors branch.
				state = (inGrid && movieID > 0 && (personID > 0));
				check = (state && vdb.PersonInFilm(personID, movieID, 1));
				break;
			}
		}
		else if (name == "ListMenu")
		{
			switch (last)
			{
			case "ShowItem": state = CanPlayItem || FilmHasClip || FilmHasLink || FilmHasSite; break;
			case "PlayFilm":
			case "PlayItem": state = CanPlayItem; break;
			case "FilmSite": state = FilmHasSite; break;
			case "FilmClip": state = FilmHasClip; break;
			case "FilmLink": state = FilmHasLink; break;
			case "SetItems": state = HasOpenItem; break;
			case "DropFile":
			case "DeleteIt": state = CanDeleteFile; break;
			// Shift switches RemoveIt to the file-deletion rule, so the entry is enabled when the
			// file can be deleted rather than the item.
			case "RemoveIt": state = (shift) ? CanDeleteFile : CanDeleteItem; break;
			case "VPreview": state = CanShowItem(1); break;
			case "TPreview": state = CanShowItem(2); break;
			case "FilmInfo": state = CanShowItem(3); break;
			case "ShutView": state = ShotIsShown; break;
			case "IPreview": state = HasForPreview; break;
			case "EditItem": state = inGrid; break;
			case "InFolder": state = CanOpenItem; break;
			// The copy submenus are rebuilt on each state pass, so they always list the current
			// row's files.
			case "CopyItem": state = inGrid; BuildCopyMenu(menuItem); break;
			case "CopyPlay": state = CanCopyToPlay; BuildCopyMenu(menuItem); break;
			}
		}
		else if (name == "StateMenu" || name == "FilesMenu")
		{
			// A true result means ForAppField has already set the item, so the final
			// Enabled/Checked write is skipped.
			if (ForAppField(last, menuItem)) return;
		}
		else if (name == "LeftMenu")
		{
			if (ForAppField(last, menuItem)) return;
			switch (last)
			{
			// Each check reads a per-group display option, with currentGroup as the index.
			case "ShowButtons": check = cfg.ToShowButtons(index); break;
			case "Person":
			case "SyncFilm": check = cfg.ToShowForItem(index); break;
			case "WithFlag": check = cfg.ToShowAnyFlag(index); break;
			case "CanOpen": check = cfg.ToShowCanOpen(index); break;
			case "HasImport": check = cfg.ToShowImports(index); break;
			case "HasExport": check = cfg.ToShowExports(index); break;
			case "Unique": check = cfg.ToShowIdentif(index); break;
			case "Awards": check = cfg.ToShowInAward(index); break;
			}
		}
		else if (name == "ItemMenu")
		{
			if (ForAppField(last, menuItem)) return;
		}
		else if (name == "FormMenu" || BaseStrings.IsThisName(prev, "Coloring"))
		{
			// With showItem set to true, ForFormMenu only shows the form's current property value
			// and does not toggle it.
			if (ForFormMenu(last, menuItem, true) || ForAppField(last, menuItem)) return;
			if (last == "ThisForm") state = AppConfig.InEachForm;
		}
		else if (BaseStrings.IsThisName(prev, "Cards"))
		{
			if (ForAppField(last, menuItem)) return;
		}
		else if (BaseStrings.IsThisName(prev, "InOptions"))
		{
			if (ForAppField(last, menuItem)) return;
		}
		else if (BaseStrings.IsThisName(prev, "Open")) return;
		else if (item == "View" && IsGroupName(last))
			check = ((currentList == last));
		else if (ForAppField(last, menuItem)) return;
		else
		{
			switch (last)
			{
			case "InButtons": check = WithLeftButtons; break;
			case "BestView": state = WillSetBestWidth; break;
			case "Viewer": check = AppSettings.ShowViewer; break;
			case "Filter": check = AppSettings.ShowFilters; break;
			case "OverLine": check = AppSettings.UseOverColor; state = AppSettings.DrawLineBack; break;
			case "GradLine": check = AppSettings.GradientLine; state = AppSettings.DrawLineBack; break;
			case "InColumn": check = AppSettings.ShowAtBottom; break;
			case "FilesUp": check = AppConfig.ExtendFolders; break;
			case "ItemsTip": check = cfg.ToShowItemTip(index); break;
			// Enabled only for groups 0 to 2. The check mark is read only in that range.
			case "PlusTips": if (state = (index < 3)) check = cfg.ToShowPlusTip(index); break;
			case "Refresh":
			case "Correct":
			case "Removes":
			case "InFilms":
			case "SetList": state = IsDataReady; break;
			case "Selected": state = inGrid; break;
			case "Group": check = viewList.GroupItems; break;
			case "WatchIt": check = FileSystem.Watching; break;
			case "Extension": state = !Paths.InRemovable; break;
			default:
				// Any other name is looked up in AppConfig. If its data parses as a boolean, that
				// value becomes the check mark, otherwise the entry stays unchecked.
				bool cfgBit; if (Common.GetBoolean(AppConfig.GetData(last), out cfgBit)) check = cfgBit;
				break;
			}
		}
		menuItem.Enabled = state;
		// Parent items never get a check mark.
		if (!menuItem.IsParent) menuItem.Checked = check;
	}

	/// <summary>Check commands in menu or set menu.</summary>
	/// <param name="lastName">Menu item command.</param>
	/// <param name="menuItem">Menu item in list.</param>
	/// <param name="showItem">Only show menu.</param>
	/// <returns>Need to return.</returns>
	bool ForFormMenu(string lastName, MenuItem menuItem, bool showItem = false)
	{
		// Maps a form command to a boolean property name on the form that owns the menu. Unknown
		// commands leave propName null and return false.
		string propName = null;
		switch (lastName)
		{
		case "SelfBack":   propName = "UseViewState"; break;
		case "LightCol":   propName = "IsLightColor"; break;
		case "BaseCols":   propName = "IsBaseColors"; break;
		case "GradMode":   propName = "IsGradiented"; break;
		case "UseWhite":   propName = "IsWhiteColor"; break;
		case "Backward":   propName = "IsInBackward"; break;
		case "SystBack":   propName = "IsSystemBack"; break;
		case "SystMode":   propName = "IsSimpleForm"; break;
		case "Position":   propName = "WithPosition"; break;
		case "Textured":   propName = "DrawTextured"; break;
		}
		if (propName != null)
		{
			var form = MenuItemEx.GetMenuForm(menuItem);
			if (form != null)
			{
				// Reads the property by reflection and casts it to bool. With showItem set it only
				// updates the check mark. Otherwise it writes the inverted value and redraws the
				// form.
				bool check = (bool)Reflected.GetProperty(form, propName);
				if (showItem) menuItem.Checked = check;
				else { Reflected.SetProperty(form, propName, !check); form.RefreshForm(true); }
				return true;
			}
		}
		// Also reached when no owning form is found, so the caller goes on with its own handling.
		return false;
	}

	#endregion

	#region Tune Menu

	/// <summary>Tune main view menu.</summary>
	static void CorrectMainViewMenu(Menu menu)
	{
		// The Templates submenu is filled only when Templates.defaultName is null. Otherwise it is
		// hidden, and if it is the first entry, the separator right after it is hidden too.
		var fmtItem = MenuItemEx.FindItem(menu, "Templates");
		if (fmtItem != null)
		{
			if (Templates.defaultName == null)
			{
				var strings = FileStrings.GetStrings("Templates");
				foreach (string name in Templates.MenuNames)
					fmtItem.AddFullName(name).Tag = strings.IndexOf(BaseStrings.LastName(name)) / 2;
				AdjustMenu(fmtItem);
				fmtItem.Popup += MenuItemEx.Menu_Popup;
				fmtItem.Add(BaseStrings.WholeName(fmtItem.Name, "DesignParts"), true);
			}
			else
			{
				fmtItem.Visible = false;
				if (fmtItem.Index == 0)
				{
					var item = MenuItemEx.FindItem(fmtItem, 1);
					if (MenuItemEx.IsSeparator(item)) item.Visible = false;
				}
			}
		}
		// LockSize is removed when the default font is shorter than 16 pixels, unless
		// AppConfig.UnlockSize is set.
		if ((System.Windows.Forms.Control.DefaultFont.Height < 16) && !AppConfig.UnlockSize)
			MenuItemEx.RemoveItem(menu, "LockSize");
	}

	/// <summary>Adding separators in menu subitems.</summary>
	static void AdjustMenu(MenuItemEx menuItem)
	{
		// Walks the tree recursively. Each parent is sorted, and one with more than six children
		// gets a separator moved to position 6. With 9 children, for example, that gives six
		// entries, a separator and three more.
		bool noSub = true;
		IEnumerator items = MenuItemEx.GetEnumerator(menuItem);
		while (items.MoveNext())
		{
			var item = (MenuItemEx)items.Current;
			if (item.IsParent)
			{
				noSub = false;
				MenuItemEx.SortItems(item, false);
				if (item.ItemsCount > 6)
					item.AddSeparator().Index = 6;
				AdjustMenu(item);
				MenuItemEx.SetPopup(item);
			}
		}
		// A menu whose children are all leaves, with at least two of them, gets a SetAllItems
		// entry at the end.
		if (noSub && menuItem.ItemsCount > 1)
			menuItem.Add(BaseStrings.WholeName(BaseStrings.FromName(menuItem.Name, "Templates"), "SetAllItems"), true);
	}


	/// <summary>Set main menu items state.</summary>
	static void SetMenuItems()
	{
		ApplyListMenuItems(null);
		RecentActors();
	}

	/// <summary>Tuning last actors menus.</summary>
	static void RecentActors()
	{
		// Moves personID to the front of the recent list. With [5,8,2,9] and person 2 the result
		// is [2,5,8,9]. A person not in the list starts the shift from the last slot, so [5,8,2,9]
		// with person 7 becomes [7,5,8,2].
		if (IsDataReady && (personID != 0))
		{
			var actors = config.RecentActors;
			int count = actors.Length, index = (count - 1);

			for (int i = 0; i < count; i++)
				if (actors[i] == personID) { index = i; break; }
			while (index > 0)
				actors[index] = actors[--index];
			actors[0] = personID;
			
			if (AppSettings.SortRecentActors)
			{
				var items = personItems;
				var names = personNames;

				// Fills personItems and personNames in parallel from the reordered list. It then
				// sorts the names together with the IDs, by text width or alphabetically.
				for (int i = 0; i < count; names[i] = database.GetPersonName(items[i] = actors[i]), i++) ;
				if (AppSettings.SortActorByWidth)
					Arrays.SortByWidth(names, items);
				else
					Array.Sort(names, items);
			}
		}
		RecentPersons();
	}

	#region By Names

	/// <summary>Tuning actors menus.</summary>
	static void RecentPersons()
	{
		RecentPersons(movieActors);
		RecentPersons(personsList);
	}

	/// <summary>Load actors menu.</summary>
	/// <param name="menuItem">Actors menu.</param>
	static void RecentPersons(MenuItemEx menuItem)
	{
		// Clears the menu first, so it ends up empty when data is not ready.
		MenuItemEx.ClearItems(menuItem);
		if (IsDataReady)
		{
			// The current person comes first. A separator is added only once, between that person
			// and the others. Zero IDs and a repeat of the current person are skipped.
			bool first = (personID != 0);
			if (first) ActorToMenu(menuItem, personID);
			// Uses the sorted ID array when sorting is on, otherwise the recency order from
			// config.
			int[] array = AppSettings.SortRecentActors ? personItems : config.RecentActors;
			foreach (int itemID in array)
			{
				if ((itemID != 0) && (itemID != personID))
				{
					if (first) menuItem.AddSeparator();
					ActorToMenu(menuItem, itemID);
					first = false;
				}
			}
			MenuItemEx.SetPopup(menuItem);
		}
	}
	
	#endregion

	#region Main Menu Items

	/// <summary>Select menu in main menu.</summary>
	static void MovieActorMenu()
	{
		movieActors.Visible = AppSettings.MovieActorMenu;
	}

	/// <summary>Select menu in main menu.</summary>
	static void MovieListsMenu()
	{
		var menuItem = movieLists;
		// Acts only when the setting differs from the current visibility. The opens submenu is
		// then updated, because it is shown only while the lists submenu is hidden.
		if (AppSettings.MovieListsMenu != menuItem.Visible)
		{
			fListsSeparator.Visible = menuItem.Visible = AppSettings.MovieListsMenu;
			MovieOpensMenu();
		}
	}

	/// <summary>Select menu in main menu.</summary>
	static void VideoListsMenu()
	{
		var menuItem = videoLists;
		if (AppSettings.VideoListsMenu != menuItem.Visible)
		{
			vListsSeparator.Visible = menuItem.Visible = AppSettings.VideoListsMenu;
			VideoOpensMenu();
		}
	}

	/// <summary>Select menu in main menu.</summary>
	static void HimenListsMenu()
	{
		var menuItem = himenLists;
		if (AppSettings.HimenListsMenu != menuItem.Visible)
		{
			hListsSeparator.Visible = menuItem.Visible = AppSettings.HimenListsMenu;
			HimenOpensMenu();
		}
	}

	/// <summary>Select menu in main menu.</summary>
	static void MovieFlagsMenu()
	{
		var menuItem = movieFlags;
		if (AppSettings.MovieFlagsMenu != menuItem.Visible)
		{
			// Changing the flags submenu also updates the sites submenu. The sites submenu is
			// shown only while the flags submenu is hidden.
			fFlagsSeparator.Visible = menuItem.Visible = AppSettings.MovieFlagsMenu;
			MovieSitesMenu();
		}
	}

	/// <summary>Select menu in main menu.</summary>
	static void VideoFlagsMenu()
	{
		var menuItem = videoFlags;
		if (AppSettings.VideoFlagsMenu != menuItem.Visible)
		{
			vFlagsSeparator.Visible = menuItem.Visible = AppSettings.VideoFlagsMenu;
			VideoSitesMenu();
		}
	}

	/// <summary>Select film opens submenu in main menu.</summary>
	static void MovieOpensMenu()
	{
		// The opens submenu and its separator are shown only when enabled and the lists submenu is
		// off, so the two never show together.
		fOpensSeparator.Visible = movieOpens.Visible = AppSettings.MovieOpensMenu && !AppSettings.MovieListsMenu;
	}

	/// <summary>Select videos opens submenu in main menu.</summary>
	static void VideoOpensMenu()
	{
		vOpensSeparator.Visible = videoOpens.Visible = AppSettings.VideoOpensMenu && !AppSettings.VideoListsMenu;
	}

	/// <summary>Select himen opens submenu in main menu.</summary>
	static void HimenOpensMenu()
	{
		hOpensSeparator.Visible = himenOpens.Visible = AppSettings.HimenOpensMenu && !AppSettings.HimenListsMenu;
	}
	
	/// <summary>Select seen opens submenu in film menu.</summary>
	static void FSeenOpensMenu()
	{
		sOpensSeparator.Visible = fseenOpens.Visible = AppSettings.FSeenOpensMenu;
	}

	/// <summary>Select done opens submenu in film menu.</summary>
	static void FDoneOpensMenu()
	{
		dOpensSeparator.Visible = fdoneOpens.Visible = AppSettings.FDoneOpensMenu;
	}

	/// <summary>Select sites submenu in main menu.</summary>
	static void MovieSitesMenu()
	{
		// The sites submenu is shown only when enabled and the flags submenu is off.
		fSitesSeparator.Visible = movieSites.Visible = AppSettings.MovieSitesMenu && !AppSettings.MovieFlagsMenu;
	}

	/// <summary>Select sites submenu in main menu.</summary>
	static void VideoSitesMenu()
	{
		vSitesSeparator.Visible = videoSites.Visible = AppSettings.VideoSitesMenu && !AppSettings.VideoFlagsMenu;
	}

	/// <summary>Select sites submenu in film menu.</summary>
	static void FDoneSitesMenu()
	{
		dSitesSeparator.Visible = fdoneSites.Visible = AppSettings.FDoneSitesMenu;
	}

	/// <summary>Select sites submenu in film menu.</summary>
	static void FSeenSitesMenu()
	{
		sSitesSeparator.Visible = fseenSites.Visible = AppSettings.FSeenSitesMenu;
	}

	/// <summary>Select sites submenu in himen menu.</summary>
	static void HimenSitesMenu()
	{
		hSitesSeparator.Visible = himenSites.Visible = AppSettings.HimenSitesMenu;
		// The separator below the persons submenu depends on both settings, so it is recalculated
		// here.
		HimenSeparator();
	}

	/// <summary>Select persons submenu in himen menu.</summary>
	static void PersonListMenu()
	{
		personsList.Visible = AppSettings.PersonListMenu;
		HimenSeparator();
	}

	/// <summary>Select separator after persons submenu in himen menu.</summary>
	static void HimenSeparator()
	{
		// Shown only when the persons submenu is visible and the sites submenu below it is not.
		hNamesSeparator.Visible = AppSettings.PersonListMenu && !AppSettings.HimenSitesMenu;
	}

	/// <summary>Apply sub dictionaries.</summary>
	static void ApplyListMenuItems(string tableName)
	{
		// Stores the table name in theName, which IsThisName reads. Each dictionary submenu is
		// then rebuilt only when IsThisName matches its table.
		theName = tableName;
		if (IsThisName("FilmLists")) SetDictionaryMenu(movieLists, "FilmLists");
		if (IsThisName("FilmFlags")) SetDictionaryMenu(movieFlags, "FilmFlags");
		if (IsThisName("VideoFlags")) SetDictionaryMenu(videoFlags, "VideoFlags");
		if (IsThisName("VideoLists")) SetDictionaryMenu(videoLists, "VideoLists");
		if (IsThisName("PersonLists")) SetDictionaryMenu(himenLists, "PersonLists");
	}

	#endregion

	#region In Sub Menu

	/// <summary>Adding items to dictionary submenu.</summary>
	/// <param name="menuItem">Menu for adding items.</param>
	/// <param name="tableName">Dictionary name.</param>
	static void SetDictionaryMenu(MenuItemEx menuItem, string tableName)
	{
		// Rebuilds the submenu from the database dictionary. Keys are cast to int, and key 0 is
		// skipped.
		MenuItemEx.ClearItems(menuItem);
		var idtb = database.GetDictionary(tableName);
		IDictionaryEnumerator idtw = idtb.GetEnumerator();
		while (idtw.MoveNext())
		{
			int itemID = (int)idtw.Key;
			if (itemID != 0)
				AddToMenu(menuItem, itemID, (string)idtw.Value);
		}
		MenuItemEx.SetPopup(menuItem);
	}

	/// <summary>Add item to recent actors menu.</summary>
	/// <param name="menuItem">Menu for adding items.</param>
	/// <param name="personID">Actor to add.</param>
	static void ActorToMenu(MenuItemEx menuItem, int personID)
	{
		AddToMenu(menuItem, personID, database.GetPersonName(personID));
	}

	/// <summary>Add one item to some.</summary>
	/// <param name="menuItem">Menu for adding item.</param>
	/// <param name="itemID">Item identifier.</param>
	/// <param name="itemText">Item text.</param>
	static void AddToMenu(MenuItemEx menuItem, int itemID, string itemText)
	{
		// Entries need a positive ID and non-empty text. Each entry is named with the ID as text
		// so that SetMenuState can parse it back, and the ID is also kept in Tag.
		if (itemID > 0 && !Common.IsEmpty(itemText))
		{
			var item = menuItem.AddWithParent(Strings.LastName(menuItem), itemID.ToString());
			item.Text = itemText;
			item.Tag = itemID;
		}
	}

	#endregion

	#region Sub Menu Items

	/// <summary>Clear current item flag in table.</summary>
	/// <param name="flags">Dictionary item for flag.</param>
	bool ClearItemFlags(int flags)
	{
		// Returns true only when flags is nonzero, SyncCurrentItems succeeds and a row is
		// selected.
		if (flags != 0 && SyncCurrentItems())
		{
			var item = SelectedItem;
			if (item != null)
			{
				item.LetInFlags(flags);
				return true;
			}
		}
		return false;
	}

	/// <summary>Set current item flag in table.</summary>
	/// <param name="itemID">Dictionary item for flag.</param>
	bool ResetItemFlags(int itemID)
	{
		// Sets the flag on the selected row and redraws that row. It needs a positive ID and a
		// successful sync.
		if (itemID > 0 && SyncCurrentItems())
		{
			var item = SelectedItem;
			if (item != null)
			{
				item.SetInFlags(itemID);
				List_ShowCurrentItem();
				return true;
			}
		}
		return false;
	}

	/// <summary>Set current item flag in table.</summary>
	/// <param name="itemID">Dictionary item for list.</param>
	bool ResetItemLists(int itemID)
	{
		// Same rule as ResetItemFlags, but updates the row's list membership.
		if (itemID > 0 && SyncCurrentItems())
		{
			var item = SelectedItem;
			if (item != null)
			{
				item.SetInLists(itemID);
				List_ShowCurrentItem();
				return true;
			}
		}
		return false;
	}

	#endregion

	#endregion

	#region Export Import Menu

	/// <summary>Set import and export items visible.</summary>
	static void SetImportExport()
	{
		SetImportExport(filmsMenu);
		SetImportExport(himenMenu);
		// Import and export filters are applied only after the form has been created.
		if (isCreated)
		{
			FilterImports(true);
			FilterExports(true);
		}
	}

	/// <summary>Set import and export items visible.</summary>
	/// <param name="menu">Films or actors menu.</param>
	static void SetImportExport(ContextMenuEx menu)
	{
		if (menu != null)
		{
			// Database 0 controls the import entries and database 1 the export entries, the same
			// mapping SetMenuState uses for SetImp and SetExp.
			bool hasImp = Database.HasDatabase(0), hasExp = Database.HasDatabase(1);
			MenuItemEx.Show(menu, "Import", hasImp);
			MenuItemEx.Show(menu, "SetImp", hasImp);
			MenuItemEx.Show(menu, "Export", hasExp);
			MenuItemEx.Show(menu, "SetExp", hasExp);
			// Follows the layout from AddImportExport, where a separator comes before SetImp and
			// another before Export.
			MenuItemEx.Prev(menu, "SetImp", hasImp);
			MenuItemEx.Prev(menu, "Export", hasExp);
		}
	}

	/// <summary>Make import and export menus for list.</summary>
	/// <param name="menu">Films or actors menu.</param>
	static void AddImportExport(ContextMenuEx menu)
	{
		// Adds two groups, each after a separator: SetImp and Import, then Export and SetExp.
		// SetImportExport later shows or hides these entries.
		menu.AddSeparator();
		menu.AddWithParent("MenuItems", "SetImp");
		menu.AddWithParent("MenuItems", "Import");
		menu.AddSeparator();
		menu.AddWithParent("MenuItems", "Export");
		menu.AddWithParent("MenuItems", "SetExp");
	}

	/// <summary>Sorting by config.</summary>
	/// <param name="menu">Menu to sort.</param>
	/// <param name="sort">Sorting is needed.</param>
	/// <param name="byWidth">Sort by text width.</param> 
	static void SortMenu(Menu menu, bool sort, bool byWidth)
	{
		if (sort) MenuItemEx.SortItems(menu, 2, byWidth);
	} 

	#endregion

	#region Sites and Items

	/// <summary>Building sites for submenu.</summary>
	/// <param name="menuSites">List of rebuilding menus.</param>
	/// <param name="itemSites">Menu to build.</param>
	/// <param name="callback">Callback function.</param>
	/// <param name="force">Force adding menu.</param>
	static void BuildSiteMenu(ArrayList menuSites, MenuItemEx itemSites, ValueCallback callback, bool force)
	{
		// menuSites records every menu built so far. With a null target and force set, each
		// recorded menu is rebuilt.
		var vdb = database;
		if (itemSites == null)
		{
			if (force)
				foreach (MenuItemEx item in menuSites) BuildSiteMenu(menuSites, item, callback, true);
		}
		else
		{
			// A menu not seen before is recorded and always built. A known menu is rebuilt only
			// when forced or when FillSitePaths reports a change.
			bool musthave = !menuSites.Contains(itemSites);
			if (musthave) menuSites.Add(itemSites);
			if (IsDataReady && (force || musthave || vdb.FillSitePaths(false)))
			{
				Menu menu = MenuItemEx.SetItem(itemSites);
				StringCollection strings = vdb.DataSiteNames;
				// With no site names the method returns early. Sorting and the rebuild of the
				// other menus are then skipped.
				if (Common.IsEmpty(strings)) return;
				for (int index = 0, iy = 0; index < strings.Count; index++)
				{
					string name = strings[index];
					// A callback supplies the text for each site index, otherwise the stored shown
					// name is used. Entries with an empty name or text are skipped.
					string show = (callback != null ? callback(index) : vdb.DataSiteShown[index]);
					if (!Common.HaveEmpty(name, show))
					{
						// iy counts only the entries added, so a separator goes before the 1st,
						// 4th, 7th and later visible entries.
						if (iy % 3 == 0) MenuItemEx.AddSeparator(menu);
						var item = MenuItemEx.AsText(menu, name);
						item.HelpText = show;
						// The Tag is the index into DataSiteNames, not the visible position. This
						// stays true after sorting.
						item.Tag = index;
						iy += 1;
					}
				}
				if (!force)
					foreach (MenuItemEx item in menuSites) if (item != itemSites) BuildSiteMenu(menuSites, item, callback, true);
				SortMenu(menu, AppSettings.SortDatasiteItem, AppSettings.SortWebsiteWidth);
			}
		}
	}

	/// <summary>Building sites for submenu.</summary>
	/// <param name="itemSites">Menu to build.</param>
	static void BuildSiteMenu(MenuItemEx itemSites)
	{
		// A null menu means a forced rebuild of every recorded site menu.
		BuildSiteMenu(menuSites, itemSites, null, itemSites == null);
	}

	/// <summary>Building current item sites for submenu.</summary>
	/// <param name="itemSites">Menu to build.</param>
	static void BuildItemMenu(MenuItemEx itemSites)
	{
		// Nothing is built for the Fimen list. Other lists use the menuItems registry and InSite
		// text, and the build is always forced.
		if (CurrentListIsFimen) return;
		BuildSiteMenu(menuItems, itemSites, InSite, true);
	}

	/// <summary>Text for gettings site ID.</summary>
	/// <param name="data">Data site ID.</param>
	/// <returns>Text in site or null.</returns>
	static string InSite(object data)
	{
		// The index comes from the site loop. An index past the site list returns null, and that
		// entry is then skipped.
		int i = (int)data;
		var sites = database.GetDataSites();
		return i >= sites.Count ? null :
				DataSiteForm.GetLine(SelectedItem, (SiteDataItem)sites[i], false, false);
	}

	/// <summary>Update when network state changed.</summary>
	static void WebState(object sender, NetworkAvailabilityEventArgs ea)
	{
		Program.WebON = ea.IsAvailable;
		// A film item shown with ratings is marked for refresh, because the rating part depends on
		// the web being available.
		if (AppSettings.ShowRated && (currentItem is FilmDataItem))
			resfreshItem = true;
	}

	/// <summary>Get Data sites array and In sites array.</summary>
	/// <param name="isNames">Sites names.</param>
	/// <param name="isPaths">Sites paths.</param>
	/// <param name="isNexts">Sites rates.</param>
	public static void GetInSiteIDs(DataItem dataItem, out string[] isNames, out string[] isPaths, out string[] isNexts)
	{
		// Builds three parallel arrays, one slot per site: shown name, path and rate part. Sites
		// with an empty shown name or an empty line are skipped.
		var aList = new ArrayList(); string path;
		var pList = new ArrayList();
		var nList = new ArrayList();
		var vdb = database;
		IEnumerator sites = vdb.ForDataSites();
		while (sites.MoveNext())
		{
			var data = (SiteDataItem)sites.Current;
			string show; if (Common.IsEmpty(show = data.ShowName)) continue;
			path = DataSiteForm.GetLine(dataItem, data, true, false);
			if (!Common.IsEmpty(path))
			{
				string next = "";
				// A line like "a|b" is split into path "a" and rate part "b". The rate part is
				// kept only when ratings are shown and the web check passes, otherwise it stays
				// empty. A '|' at position 0 does not split the line.
				if (path.IndexOf('|') > 0)
				{
					string[] props = Common.Split(path, '|');
					path = props[0];
					if (AppSettings.ShowRated && Program.CheckWeb(false))
						next = props[1];
				}
				nList.Add(Common.GetUrlPath(next));
				pList.Add(Common.GetUrlPath(path));
				aList.Add(show);
			}
		}
		isNames = Arrays.ToStringArray(aList);
		isPaths = Arrays.ToStringArray(pList);
		isNexts = Arrays.ToStringArray(nList);
		// All three arrays are passed to the sort together, by text width or by name.
		if (AppSettings.SortDatasiteItem)
		{
			if (AppSettings.SortWebsiteWidth)
				Arrays.SortByWidth(isNames, isPaths, isNexts);
			else
				Arrays.Sort(isNames, isPaths, isNexts);
		}
	}

	#endregion

	#region Open Programs

	/// <summary>
	/// An entry can be opened only with a non-empty program path and non-null arguments. An empty
	/// argument string is allowed.
	/// </summary>
	static bool IsValidToOpen(string path, string args)
	{
		return (!Common.IsEmpty(path) && args != null);
	}

	/// <summary>Feel menu for programms open.</summary>
	/// <param name="menuItem">Menu item for editing.</param>
	static void BuildOpenMenu(MenuItemEx menuItem)
	{
		// Builds the open programs submenu from OpenListForm.Working. Entries with an empty name
		// or failing IsValidToOpen are skipped, and a separator comes before every third added
		// entry.
		string label;
		int index = 0, count = 0;
		var open = OpenListForm.Working;
		var menu = MenuItemEx.SetItem(menuItem);
		var names = open.Names;
		for (; index < names.Length; index++)
		{
			var name = names[index];
			if (Common.IsEmpty(name)) continue;
			var progPath = open.Paths[index];
			var progArgs = open.Argms[index];
			int itemFlag = open.Items[index];
			// With Caps Lock on, the arguments are empty, so the program is listed and started
			// without the item's arguments.
			var args = System.Console.CapsLock ? "" : OpenListForm.GetLine(SelectedItem, null, progArgs, itemFlag);
			if (!IsValidToOpen(progPath, args)) continue;
			if ((count % 3) == 0) MenuItemEx.AddSeparator(menu);
			// The parameter is reused for each new entry, while menu still holds the submenu.
			menuItem = MenuItemEx.AsText(menu, name);
			// The path is passed by ref to GetFriendName, so it may change before WrongPath checks
			// it. A path that fails the check gets a "-" marker in the label.
			label = InRegistry.GetFriendName(ref progPath);
			if (Common.WrongPath(progPath)) label += Common.EnclosedSet("-");
			if (!Common.IsEmpty(args))
			{
				label = Common.NextTip(label, progArgs);
				label = Common.NextTip(label, ((OpenListForm)(BaseForm.GetForm("OpenListForm"))).GetItemFlags(itemFlag));
			}
			// A nonzero hot key char is shown in the tip when hot keys are on, and after a tab in
			// the entry text when ProgramsHotKey is set.
			int hot = open.Chars[index];
			if (hot != 0)
			{
				char key = Convert.ToChar(hot);
				if (AppSettings.OpenViaHotKeys) label += " | Ctrl-Alt + " + key;
				if (AppSettings.ProgramsHotKey) menuItem.Text = menuItem.Text + "\t" + key;
			}
			// The Tag keeps the index into the open lists, so OpenFromList starts the same program
			// even after sorting.
			menuItem.Tag = index;
			count += 1;
			menuItem.HelpText = label;
		}
		SortMenu(menu, AppSettings.SortProgramsList, AppSettings.SortOpensVisible);
	}

	/// <summary>Open program by DblClick or in other way.</summary>
	/// <param name="index">Program index.</param>
	/// <returns>Success result.</returns>
	bool OpenFromList(int index)
	{
		var open = OpenListForm.Working;
		string progPath = open.Paths[index];
		// Applies the same Caps Lock and argument rules as BuildOpenMenu. A bad path or a failed
		// start shows CannotOpen and returns false. An entry that fails IsValidToOpen returns
		// false with no message.
		string args = System.Console.CapsLock ? "" : OpenListForm.GetLine(SelectedItem, null, open.Argms[index], open.Items[index]);
		if (IsValidToOpen(progPath, args))
		{
			if (!Common.WrongPath(progPath) && Program.StartProcess(progPath, args))
				return true;
			MainBase.ShowInfoItem("CannotOpen", progPath);
		}
		return false;
	}

	#endregion

	#region Copy Menu

	/// <summary>Copy menu items for currint item.</summary>
	/// <param name="menu">Copy menu.</param>
	void BuildCopyMenu(Menu menu)
	{
		MenuItemEx.ClearItems(menu);
		// Filled only when the setting is on, a row is selected, and Shift is not held unless
		// Control is held too.
		if (AppSettings.CopyFilesMenu && (!Common.IsShift || Common.IsControl) && SelectedItem != null) PrepareCopyMenu(menu);
	}

	/// <summary>Copy menu items for one selected item in grid.</summary>
	/// <param name="menu">Copy menu.</param>
	bool BuildCopyMenu(ref ContextMenu menu)
	{
		if (SelectedItem == null) return false;
		// Replaces the caller's menu with a new ContextMenuEx of the same name. The result is
		// whether that menu was shown.
		menu = new ContextMenuEx(menu.Name);
		PrepareCopyMenu(menu);
		return ShowContextMenu(menu);
	}

	/// <summary>Add items to copy menu.</summary>
	/// <param name="menu">Copy menu.</param>
	void PrepareCopyMenu(Menu menu)
	{
		var item = SelectedItem;
		// For Russian, the FileName and CopyPath entries swap order.
		bool russian = Strings.Language == "Russian";
		var list = item.CopyNames;
		int count = Common.ItemsCount(list);
		bool multy = (count > 1);
		if (multy) MenuItemEx.AddWithParent(menu, "AllFiles");
		// The CopyItem menu gets the full set of entries. Any other copy menu is filled only when
		// the row has more than one file, and otherwise stays empty.
		if (Strings.LastName(menu) == "CopyItem")
		{
			if (multy) MenuItemEx.AddSeparator(menu);
			if (!Common.IsEmpty(item.OpenPath) && CurrentListIsVideo)
			{
				MenuItemEx.AddWithParent(menu, russian ? "FileName" : "CopyPath");
				MenuItemEx.AddWithParent(menu, russian ? "CopyPath" : "FileName");
				MenuItemEx.AddSeparator(menu);
			}
			if (!Common.IsEmpty(item.CopyName)) MenuItemEx.AddWithParent(menu, "CopyName");
			if (!Common.IsEmpty(item.NextName)) MenuItemEx.AddWithParent(menu, "NextName");
			bool film = (item is FilmDataItem);
			// Films get NameList and persons get FilmList. Other item types get neither.
			if (film || (item is PersonDataItem)) MenuItemEx.AddWithParent(menu, film ? "NameList" : "FilmList");
			if (item.HasOneFrom("Info"))
			{
				MenuItemEx.AddSeparator(menu);
				MenuItemEx.AddWithParent(menu, "ItemInfo");
			}
		}
		else if (!multy) return;
		// Each copy file is listed by its name without extension, with the full path as help text.
		// For example, "dir/clip.avi" is listed as "clip".
		if (count != 0)
		{
			MenuItemEx.AddSeparator(menu);
			foreach (var name in list)
				MenuItemEx.AsText(menu, Path.GetFileNameWithoutExtension(name)).HelpText = name;
		}
	} 

	#endregion

	/// <summary>List menu items from film list.</summary>
	/// <param name="menu">Context menu.</param>
	/// <param name="menuItem">Films list menu.</param>
	/// <param name="separator">Menu separator.</param>
	static void AddListItems(ContextMenuEx menu, out MenuItemEx menuItem, out MenuItemEx separator)
	{
		// Uses the "InList" name, which the InList branch of SetMenuState checks against each
		// row's Lists bits.
		AddMenuItems(menu, out menuItem, out separator, "InList");
	}
}
