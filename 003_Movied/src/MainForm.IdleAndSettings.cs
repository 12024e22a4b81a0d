/*
 * Keeps the main form in step with language, settings and idle-time jobs. ApplySettings stores the
 * changed setting's name in the static theName, which the name helpers compare against. It then
 * collects flags such as switchForms, refreshControls, refreshGrids, adjustOdd and forViews, and
 * runs the costly refreshes once at its end. ProcessSettings sends incoming name/value pairs
 * either to Fonts or to AppConfig.SetItem. Application_Idle runs under the InTime.Sync lock and
 * works through queued jobs in a fixed priority. WndProc and OnKeyUp forward mouse messages to the
 * list and toggle the main menu from the Alt key.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

internal partial class MainForm : MainBase
{
	/// <summary>
	/// Appends a separator and then a menu item named menuName to the end of the menu; both are
	/// handed back so callers can move them or add children.
	/// </summary>
	private static void AddLastItems(ContextMenuEx menu, out MenuItemEx menuItem, out MenuItemEx separator, string menuName)
	{
		separator = menu.AddSeparator();
		menuItem = menu.AddWithParent("MenuItems", menuName);
	}

	/// <summary>
	/// Reuses AddLastItems and then moves both entries to the top. Because the separator is set to
	/// index 0 first and the item afterwards, the item ends up above the separator under the usual
	/// menu Index behaviour.
	/// </summary>
	private static void AddMenuItems(ContextMenuEx menu, out MenuItemEx menuItem, out MenuItemEx separator, string menuName)
	{
		AddLastItems(menu, out menuItem, out separator, menuName);
		separator.Index = 0;
		menuItem.Index = 0;
	}

	private static void AddOpenItems(ContextMenuEx menu, out MenuItemEx menuItem, out MenuItemEx separator)
	{
		// The item is given a "Lines" child before SetPopup is called, so the popup is set up with
		// that child already in place.
		AddMenuItems(menu, out menuItem, out separator, "IOpens");
		menuItem.AddWithParent("Lines");
		MenuItemEx.SetPopup(menuItem);
	}

	private static void AddSiteItems(ContextMenuEx menu, out MenuItemEx menuItem, out MenuItemEx separator, string menuName)
	{
		// Works like AddOpenItems but keeps the pair at the end of the menu and adds an "InSiteID"
		// child instead.
		AddLastItems(menu, out menuItem, out separator, menuName);
		menuItem.AddWithParent("InSiteID");
		MenuItemEx.SetPopup(menuItem);
	}

	public void ApplyLanguage()
	{
		// Until the form has loaded there are no menus or views to relabel.
		if (!isLoaded)
		{
			return;
		}
		// The standalone menu object is relabelled here only while it is not attached as the
		// form's Menu.
		if (base.Menu == null)
		{
			menu.ApplyLanguage();
		}
		// View tables and templates are only relabelled once data is ready; each view table goes
		// through ViewTables_ApplyChange.
		if (MainBase.readyFor)
		{
			string[] viewTables = VideoDatabase.ViewTables;
			foreach (string setName in viewTables)
			{
				ViewTables_ApplyChange(setName);
			}
			Templates.RefreshLanguage();
		}
		// SetMenuItems runs before the per-menu ApplyLanguage calls, so any items it rebuilds are
		// translated as well.
		SetMenuItems();
		MenuItemEx.ApplyLanguage(menuLang);
		MenuItemEx.ApplyLanguage(menuList);
		MenuItemEx.ApplyLanguage(mainMenuD);
		MenuItemEx.ApplyLanguage(mainMenuV);
		MenuItemEx.ApplyLanguage(mainMenuF);
		MenuItemEx.ApplyLanguage(mainMenuT);
		MenuItemEx.ApplyLanguage(mainMenuH);
		MenuItemEx.ApplyLanguage(dataMenuO);
		MenuItemEx.ApplyLanguage(viewMenuL);
		MenuItemEx.ApplyLanguage(opensMenu);
		MenuItemEx.ApplyLanguage(showsMenu);
		MenuItemEx.ApplyLanguage(filesMenu);
		MenuItemEx.ApplyLanguage(filmsView);
		MenuItemEx.ApplyLanguage(himenView);
		MenuItemEx.ApplyLanguage(fimenView);
		MenuItemEx.ApplyLanguage(movieSites);
		MenuItemEx.ApplyLanguage(videoSites);
		MenuItemEx.ApplyLanguage(fdoneSites);
		MenuItemEx.ApplyLanguage(fseenSites);
		MenuItemEx.ApplyLanguage(himenSites);
		MenuItemEx.ApplyLanguage(itemView.ContextMenu);
		// After relabelling, the current item, list info and status texts are redrawn so that
		// their captions use the new language.
		EnsureVisible();
		List_ShowCurrentItem();
		SetItemStateChar();
		SetItemsListInfo();
		SetItemStateInfo();
		MainBase.ShowCurrentInfo();
	}

	private void SetFormTitle()
	{
		// Nothing is set until the form is prepared.
		if (prepared)
		{
			bool isDataReady = IsDataReady;
			// When visual styles are off the title gets a leading space. With data loaded the
			// title starts from the database name, otherwise from the "Movied" caption.
			string oldTitile = (Application.RenderWithVisualStyles ? null : " ") + (isDataReady ? MainBase.config.DatabaseName : Strings.GetCaption("Movied"));
			if (isDataReady)
			{
				string txt = oldTitile;
				oldTitile = Common.AddNext(oldTitile, movieName, Strings.GetCaption("Title_F"));
				oldTitile = Common.AddNext(oldTitile, videoName, Strings.GetCaption("Title_V"));
				oldTitile = Common.AddNext(oldTitile, personName, Strings.GetCaption("Title_P"));
				// If none of the movie, video or person names changed the title, a period is
				// appended so the bare database name still reads as a title.
				if (txt == oldTitile)
				{
					oldTitile += ".";
				}
			}
			// A pending PrevTime is shown once in the title and then cleared to MinValue, so later
			// title updates leave it out.
			if (!Common.IsEmpty(Program.PrevTime))
			{
				oldTitile = Common.Spaced(oldTitile, Strings.GetForInfo("PrevTime", Common.ToShortString(Program.PrevTime)));
				Program.PrevTime = DateTime.MinValue;
			}
			base.Text = oldTitile;
		}
	}

	private void Application_Idle(object obj, EventArgs ea)
	{
		// Timed callbacks sync on the same object, so idle work and those callbacks never run at
		// the same time; the finally block always releases the lock, including on the early
		// returns.
		Monitor.Enter(InTime.Sync);
		try
		{
			bool isActive = MainBase.isActive;
			infoLine.Update();
			// A pending focus return goes to the view list only while the form is active;
			// otherwise the return counter is reset.
			if (MainBase.returnFocus)
			{
				MainBase.returnFocus = false;
				if (!isActive)
				{
					MainBase.returnCount = 0;
				}
				else
				{
					viewList.Focus(explicitly: false);
				}
			}
			else
			{
				viewList.isToReturnFocus = false;
			}
			if (resfreshItem)
			{
				resfreshItem = false;
				DataItem_RefreshUpdated();
			}
			if (MainBase.showCurrent)
			{
				MainBase.showCurrent = false;
				MainBase.ShowCurrentInfo();
			}
			// On the first active idle pass the chameleon colours are prepared in full. Later
			// passes flagged through inChameleon reapply them through
			// ApplySettings("ForChameleon").
			if (isActive && (inChameleon || !firstPrepared))
			{
				inChameleon = false;
				if (!firstPrepared)
				{
					PrepareChameleon(refresh: true);
				}
				else
				{
					ApplySettings("ForChameleon");
				}
				firstPrepared = true;
			}
			// Only the first list whose bit is set among the six is filled per idle pass, and the
			// method returns straight away. While any of those bits remains set, the rest of the
			// idle work is skipped.
			if (SetAllItems != 0)
			{
				for (int j = 0; j < 6; j++)
				{
					if (Common.HasBit(SetAllItems, j))
					{
						System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
						// The list's return value is written back into bit j, so whether the list
						// is visited again on the next pass depends on what SetAllItems reports.
						SetAllItems = Common.SetBit(SetAllItems, j, listViews[j].SetAllItems(32));
						return;
					}
				}
			}
			// Backup, path import and the remaining work are exclusive, so only one of them runs
			// per idle pass, with backup first.
			if (backupDatabase)
			{
				backupDatabase = false;
				database.SaveBackFile(showInfo: false);
			}
			else if (importPaths != null)
			{
				ImportPaths(importPaths);
			}
			else
			{
				ItemView iv = itemView;
				// Steps through the current item's images in a cycle; a single image or none does
				// nothing.
				if (showNextImage)
				{
					showNextImage = false;
					string[] images = currentItem.Images;
					int count = Common.ItemsCount(images);
					if (count >= 2)
					{
						int index = iv.ImageIndex + 1;
						// Example: with 3 images and ImageIndex 2, index becomes 3, which is not
						// below 3, so it wraps to image 0.
						iv.ImagePath = images[iv.ImageIndex = ((index < count) ? index : 0)];
						PrepareImageIn(1);
					}
				}
				else
				{
					// With ActiveColor on and no wait pending, the form colour is saved before the
					// system colours are applied. If that call returns true, a wait time is set
					// and this pass ends.
					if (AppConfig.ActiveColor && Common.IsEmpty(waitForSystem))
					{
						formColor = AppConfig.FormColor;
						if (AppConfig.SetSystemColors(forAll: false))
						{
							waitForSystem = Common.GetInTime(999);
							return;
						}
					}
					// Once the wait time has passed, it is cleared to MaxValue and the colours are
					// applied again. A changed form colour flags a chameleon pass for the next
					// idle call; an unchanged colour only refreshes the open forms.
					if (DateTime.Now > waitForSystem)
					{
						waitForSystem = DateTime.MaxValue;
						AppConfig.SetSystemColors(forAll: false);
						if (formColor != AppConfig.FormColor)
						{
							inChameleon = true;
						}
						else
						{
							BaseForm.RefreshForms(full: false);
							return;
						}
					}
					// showInfo is raised by ProcessSettings when InfoFormFont changes, and it
					// shows the folder info here. When there is no such request, an inactive form
					// stops here.
					if (showInfo)
					{
						showInfo = false;
						Common.ShowInfo("InFolder", Paths.ApplicationPath);
					}
					else if (!isActive)
					{
						return;
					}
					iv.UpdateOnIdle();
					SetItemsCopyInfo();
					string path = copiedName;
					// While a copy is running, its progress message is repeated at most once per
					// GetInTime(15000) interval.
					if (path != null)
					{
						if (showCopied < DateTime.Now)
						{
							MainBase.ShowInfoItem("IsCopying", path, targetFolder, true);
							showCopied = Common.GetInTime(15000);
						}
					}
					else
					{
						// Adding 0 through Interlocked reads the shared counter atomically. A
						// value of -1 means there is nothing to report, and resetting it to -1
						// after the message shows the finished count only once.
						int count2 = Interlocked.Add(ref copiedCount, 0);
						if (count2 >= 0)
						{
							Interlocked.Exchange(ref copiedCount, -1);
							Common.ShowInfo("CopiedCount", count2);
						}
					}
				}
			}
		}
		finally
		{
			Monitor.Exit(InTime.Sync);
		}
	}

	private static bool IsThisName(string name)
	{
		// Unlike the helpers below, this overload defers the null-name case to Common.IsThisName.
		return Common.IsThisName(theName, name);
	}

	/// <summary>
	/// A null theName counts as a match, so passes that apply all settings take every prefix
	/// branch.
	/// </summary>
	private static bool NameStarts(string name)
	{
		string str = theName;
		if (str != null)
		{
			return str.StartsWith(name);
		}
		return true;
	}

	/// <summary>
	/// A null theName counts as a match, the same as in NameStarts.
	/// </summary>
	private static bool InThisName(string name)
	{
		string str = theName;
		if (str != null)
		{
			return str.IndexOf(name) >= 0;
		}
		return true;
	}

	private static bool IsThisName(string name1, string name2)
	{
		return Common.InTheNames(theName, null, name1, name2);
	}

	/// <summary>
	/// True when theName starts with either prefix; a null name matches.
	/// </summary>
	private static bool NameStarts(string name1, string name2)
	{
		if (!NameStarts(name1))
		{
			return NameStarts(name2);
		}
		return true;
	}

	/// <summary>
	/// Exact comparison against each name. A null theName returns true even when no names are
	/// given.
	/// </summary>
	private static bool IsThisName(params string[] names)
	{
		string str = theName;
		foreach (string name in names)
		{
			if (str == name)
			{
				return true;
			}
		}
		return str == null;
	}

	private void ToSetData(string name)
	{
		// Sizes are read only for settings that change the layout and only once data is ready.
		if (MainBase.readyFor && Common.InTheNames(name, "ShowViewer", "ShowFilters", "ActionItems"))
		{
			GetThisCaseSizes();
		}
	}

	private void ToggleData(string name)
	{
		// The sizes are captured before the value flips, so they reflect the layout as it was
		// before the toggle.
		ToSetData(name);
		AppConfig.ToggleData(name);
	}

	private void DataIsSet(string name)
	{
		// The change is reported in the info line unless reporting is locked or the setting is
		// BlackMode; null values are never shown.
		if (!LockShowData && !Common.IsThisName(name, "BlackMode"))
		{
			object value = AppConfig.GetData(name);
			if (value != null)
			{
				MainBase.ShowInfoData(null, name, value);
			}
		}
	}

	public void ApplySettings(string name)
	{
		// The name goes into the static theName, which stays set after the call. Two-name
		// IsThisName calls go to the (string, string) overload; three or more go to the params
		// one.
		ItemView iv = itemView;
		try
		{
			theName = name;
			Control refresh = null;
			bool switchForms = false;
			bool forViews = false;
			bool refreshControls = false;
			bool adjustOdd = false;
			bool refreshGrids = false;
			bool activeMode = MainBase.readyFor;
			// onColors, onMode and onCommon are worked out once, and both the colour branches and
			// the final refresh steps read them again. oldDarkMode holds BlackMode as it stands on
			// entry.
			bool onColors = NameStarts("TColor") || InThisName("Texture");
			bool onMode = IsThisName("BlackMode");
			bool onCommon = IsThisName("BackColor", "SetCommon");
			bool oldDarkMode = AppConfig.BlackMode;
			ViewList videoList = MainForm.videoList;
			ToolLine toolLine = MainForm.toolLine;
			ViewList viewList = MainForm.viewList;
			if (name == "CurrentInfo")
			{
				MainBase.ShowCurrentInfo();
			}
			if (name == "ShowPopup")
			{
				iv.SetShowPopup();
			}
			if (name == "ShowPhoto")
			{
				iv.SetShowPhoto();
			}
			if (name == "ShowCover")
			{
				iv.SetShowCover();
			}
			if (name == "ShowOther")
			{
				iv.SetShowOther();
			}
			if (name == "OtherName")
			{
				iv.SetOtherName();
			}
			if (name == "KeepItemView")
			{
				iv.KeepItemView();
			}
			if (name == "DontOpenDisks")
			{
				ResetFileSystem(1);
			}
			// The setting is recorded as BestPaneWidth with the current pane width. Only the local
			// name is replaced, so the later null check and DataIsSet see "BestPaneWidth", while
			// theName still holds "KeepBestWidth".
			if (name == "KeepBestWidth" && IsToSetBestWidth)
			{
				name = "BestPaneWidth";
				BestWidthIsSet = true;
				AppSettings.BestPaneWidth = ItemViewWidth;
			}
			if (IsThisName("DesignParts"))
			{
				iv.InDebugMode = !AppSettings.DesignParts;
			}
			if (IsThisName("InfoInFilms", "InfoInVideo"))
			{
				iv.ShowPartLine();
			}
			if (IsThisName("Languages"))
			{
				ShowLanguages();
			}
			if (IsThisName("ShowToolbar"))
			{
				toolLine.Visible = AppSettings.ShowToolbar;
			}
			if (IsThisName("ShowStatusbar"))
			{
				infoLine.Visible = AppSettings.ShowStatusbar;
			}
			if (IsThisName("ShowLetters"))
			{
				listView.ShowLetters = AppSettings.ShowLetters;
			}
			if (IsThisName("ShowViewLine"))
			{
				iv.ShowViewLine = AppSettings.ShowViewLine;
			}
			if (IsThisName("ShowFilters"))
			{
				ShowFilters(turn: false);
			}
			if (IsThisName("ShowViewer"))
			{
				ShowBrowser(turn: false);
			}
			if (IsThisName("FilterButtons"))
			{
				FilterButtons(allFilters: true);
			}
			if (IsThisName("ListItemsTips"))
			{
				ListsItemsTips(allLists: true);
			}
			if (IsThisName("ListItemsPlus"))
			{
				ListsItemsPlus(allLists: true);
			}
			if (IsThisName("MovieListsMenu"))
			{
				MovieListsMenu();
			}
			if (IsThisName("VideoListsMenu"))
			{
				VideoListsMenu();
			}
			if (IsThisName("HimenListsMenu"))
			{
				HimenListsMenu();
			}
			if (IsThisName("MovieOpensMenu"))
			{
				MovieOpensMenu();
			}
			if (IsThisName("VideoOpensMenu"))
			{
				VideoOpensMenu();
			}
			if (IsThisName("HimenOpensMenu"))
			{
				HimenOpensMenu();
			}
			if (IsThisName("FDoneOpensMenu"))
			{
				FDoneOpensMenu();
			}
			if (IsThisName("FSeenOpensMenu"))
			{
				FSeenOpensMenu();
			}
			if (IsThisName("MovieFlagsMenu"))
			{
				MovieFlagsMenu();
			}
			if (IsThisName("VideoFlagsMenu"))
			{
				VideoFlagsMenu();
			}
			if (IsThisName("MovieSitesMenu"))
			{
				MovieSitesMenu();
			}
			if (IsThisName("VideoSitesMenu"))
			{
				VideoSitesMenu();
			}
			if (IsThisName("HimenSitesMenu"))
			{
				HimenSitesMenu();
			}
			if (IsThisName("FDoneSitesMenu"))
			{
				FDoneSitesMenu();
			}
			if (IsThisName("FSeenSitesMenu"))
			{
				FSeenSitesMenu();
			}
			if (IsThisName("MovieActorMenu"))
			{
				MovieActorMenu();
			}
			if (IsThisName("PersonListMenu"))
			{
				PersonListMenu();
			}
			if (IsThisName("SetButtonsSize"))
			{
				ButtonUp.CommonHeight = AppSettings.SetButtonsSize;
			}
			if (IsThisName("Hexadecimal"))
			{
				Specials.Hexadecimal = AppSettings.Hexadecimal;
			}
			if (IsThisName("ControlTips", "BalloonTips", "TipInactive"))
			{
				Common.SetToolTips();
			}
			if (IsThisName("SortRecentActors", "SortActorByWidth", "LocalPerson"))
			{
				RecentActors();
			}
			if (IsThisName("SortDatasiteItem", "SortWebsiteWidth"))
			{
				BuildSiteMenu((MenuItemEx)null);
				BuildItemMenu(null);
			}
			// Filter references are gathered once. Video, Fimen, FDone and FSeen are taken from
			// the list view's left panes by key and cast to their filter types.
			FilmsFilter filmsFilter = MainForm.filmsFilter;
			HimenFilter himenFilter = MainForm.himenFilter;
			VideoFilter videoFilter = (VideoFilter)listView.GetLeft("Video");
			FimenFilter fimenFilter = (FimenFilter)listView.GetLeft("Fimen");
			FDoneFilter fdoneFilter = (FDoneFilter)listView.GetLeft("FDone");
			FSeenFilter fseenFilter = (FSeenFilter)listView.GetLeft("FSeen");
			if (IsThisName("ForWholeWords"))
			{
				filmsFilter.WWords = AppSettings.ForWholeWords;
			}
			if (IsThisName("SecondRatings"))
			{
				filmsFilter.Second = AppSettings.SecondRatings;
			}
			if (IsThisName("PremiereDates"))
			{
				filmsFilter.PDates = AppSettings.PremiereDates;
			}
			if (IsThisName("ForDeathDates"))
			{
				himenFilter.DDates = AppSettings.ForDeathDates;
			}
			if (IsThisName("FilmsAnyVideo"))
			{
				filmsFilter.ShowHasAny = AppSettings.FilmsAnyVideo;
			}
			if (IsThisName("SyncedToVideo"))
			{
				filmsFilter.ShowSynced = AppSettings.SyncedToVideo;
			}
			if (IsThisName("SyncedToFilms"))
			{
				videoFilter.ShowSynced = AppSettings.SyncedToFilms;
			}
			if (IsThisName("CurrentHuman"))
			{
				fdoneFilter.ShowForHuman = AppSettings.CurrentHuman;
			}
			if (IsThisName("ShowGoneItems"))
			{
				himenFilter.ShowGoneItem = AppSettings.ShowGoneItems;
			}
			if (IsThisName("WithVideoInfo"))
			{
				videoFilter.ShowHasAny = AppSettings.WithVideoInfo;
			}
			if (IsThisName("WithHimenInfo"))
			{
				himenFilter.ShowHasAny = AppSettings.WithHimenInfo;
			}
			if (IsThisName("WithFimenInfo"))
			{
				fimenFilter.ShowHasAny = AppSettings.WithFimenInfo;
			}
			if (IsThisName("OnlyFirstSeen"))
			{
				fseenFilter.ShowOFSeen = AppSettings.OnlyFirstSeen;
			}
			if (IsThisName("OnlyLastSeen"))
			{
				fseenFilter.ShowOLSeen = AppSettings.OnlyLastSeen;
			}
			if (IsThisName("ShowVolumes"))
			{
				videoFilter.ShowVolumes = AppSettings.ShowVolumes;
			}
			if (IsThisName("VideoIn3D"))
			{
				videoFilter.ShowVideo3D = AppSettings.VideoIn3D;
			}
			if (IsThisName("FilmsAreSeen"))
			{
				filmsFilter.ShowIsSeen = AppSettings.FilmsAreSeen;
			}
			if (IsThisName("ToBeSeenFilm"))
			{
				// The filter's context menu is read before SetForSeen. IsSeen and BeSeen are shown
				// as opposites in both that menu and filmsMenu, and the movie template is rebuilt
				// only when a movie list is current.
				ContextMenu saveMenu = filmsFilter.ContextMenu;
				filmsFilter.SetForSeen(AppSettings.ToBeSeenFilm);
				MenuItemEx.Show(filmsMenu, "IsSeen", !AppSettings.ToBeSeenFilm);
				MenuItemEx.Show(filmsMenu, "BeSeen", AppSettings.ToBeSeenFilm);
				MenuItemEx.Show(saveMenu, "IsSeen", !AppSettings.ToBeSeenFilm);
				MenuItemEx.Show(saveMenu, "BeSeen", AppSettings.ToBeSeenFilm);
				if (CurrentListIsMovie)
				{
					RefreshTemplate(false);
				}
			}
			if (IsThisName("RemoveInVideo"))
			{
				RemoveTheInLists(forVideo: true);
			}
			if (IsThisName("RemoveInFilms"))
			{
				RemoveTheInLists(forVideo: false);
			}
			// Colour, layout and list refreshes below run only once data is ready; before that,
			// only the plain value copies above take effect.
			if (activeMode)
			{
				bool isChameleon = IsThisName("ForChameleon");
				// Settings that change the colour scheme set ForceRefresh, reapply the system
				// colours for all forms, and mark the controls and forms for the final refresh.
				if (onMode || onColors || (AppConfig.GradientSet && IsThisName("LightLeftUp")) || IsThisName("WhiteCorner") || (oldDarkMode && IsThisName("BlackMain")) || IsThisName("GradientSet", "SystemBack", "InEachForm", "ChamColor", "ActiveColor"))
				{
					refreshControls = true;
					switchForms = true;
					BaseForm.ForceRefresh = true;
					AppConfig.SetSystemColors(forAll: true);
				}
				// Base-colour changes prepare the chameleon colours, except on the ForChameleon
				// pass coming from Application_Idle. On that pass with InRightPane set, nextForm
				// is false, so no form, control or grid refresh follows.
				if (onCommon || onMode || onColors || isChameleon || IsThisName("BlackColor", "Chameleon") || (AppConfig.Chameleon && IsThisName("InRightPane")) || (oldDarkMode && IsThisName("DarkColor")) || (AppConfig.SetCommon && IsThisName("BaseColor")))
				{
					if (!isChameleon)
					{
						PrepareChameleon(refresh: false);
					}
					forViews = (SetViewBaseColor() && !isChameleon);
					bool nextForm = !isChameleon || !AppConfig.InRightPane;
					switchForms = nextForm;
					refreshControls = nextForm;
					refreshGrids = nextForm;
				}
				else if (NameStarts("ViewDegree", "Own") || IsThisName("ViewColor"))
				{
					forViews = SetViewBaseColor();
				}
				// adjustOdd queues the odd-row colour pass, which runs after the control refresh
				// unless haveReset clears it.
				if (IsThisName("SetOddColor", "DrawLineBack") || (oldDarkMode && IsThisName("ViewDegree3", "InDarkMode", "BlackColor")) || (AppSettings.SetOddColor && (onCommon || IsThisName("ByFormColor", "InLightMode", "BaseColor"))))
				{
					adjustOdd = true;
				}
				if (IsThisName("SetMaxWidths", "ShowPhotoSize", "ShowCoverSize") || (IsThisName("MaxCoverWidth", "MaxPhotoWidth") && AppSettings.SetMaxWidths))
				{
					iv.SetMaxWidths();
				}
				// These display options only need the current item redrawn, which happens through
				// forViews at the end.
				if (NameStarts("Ratings") || NameStarts("WithEmpty", "WithOscarI") || NameStarts("WithAwardI", "ShowFlagsI") || IsThisName("ForWidth", "SortInRight", "VideoPlayer", "AllAwardImages", "TitlesForView", "LongPremieres", "ShowTrailer", "CopyWithMedia", "WithFilmsTags", "ShowRated", "ShowShots", "ReverseIt"))
				{
					forViews = true;
				}
				if (IsThisName("SecondName"))
				{
					FillItems("Himen");
					FillItems("Fimen");
				}
				if (IsThisName("NewLegends"))
				{
					RefreshLanguage();
				}
				if (IsThisName("ForLinesColor"))
				{
					refresh = this;
				}
				if (IsThisName("SortWebsiteItems"))
				{
					BaseForm.RemoveForm("InDataSiteID");
					BaseForm.RemoveForm("DataSiteForm");
				}
				if (IsThisName("ListItemsInfo", "ListItemParts", "ItemInHistory", "InHistorySets", "HistoryInGroup", "StatusbarTips", "LastFileInTip"))
				{
					SetItemsListInfo();
					SetItemStateInfo();
				}
				if (IsThisName("InputInStates", "ShowDaytime", "DateInStates"))
				{
					SetInfoLineShows();
				}
				// Video counts are reset in the database, and the video list is redrawn only while
				// it shows those counts.
				if (IsThisName("AddVideoCount", "RoundBrackets"))
				{
					database.ResetVideoPlus();
					if (AppSettings.ShowVideoPlus)
					{
						videoList.RefreshItems();
					}
				}
				if (IsThisName("OpenViaHotKeys", "DisabledHotKeys"))
				{
					OpenListForm thisForm = (OpenListForm)BaseForm.GetForm("OpenListForm");
					if (Common.IsVisible(thisForm))
					{
						thisForm.KeyColor();
					}
				}
				if (IsThisName("GroupItems"))
				{
					GroupItems();
				}
				if (IsThisName("PushedGroup"))
				{
					SetPushedGroup();
				}
				// Relays out the six show lists so that a new button margin takes effect.
				if (NameStarts("ButtonMargin"))
				{
					for (int j = 0; j < 6; j++)
					{
						GetShowList(j).LayoutControls();
					}
				}
				if (IsThisName("WithEndingThe"))
				{
					RefreshListItems();
				}
				if (IsThisName("FilmTitleFrom"))
				{
					filmsList.RefreshItems();
				}
				if (IsThisName("TitlesInVideo"))
				{
					videoList.RefreshItems();
				}
				if (IsThisName("FilmTitleInVideo"))
				{
					videoList.RefreshItems();
				}
				// Redraws the hovered item using viewList.lvOver.
				if (NameStarts("UseOver", "LineOver"))
				{
					viewList.ShowOverItem();
					viewList.RedrawItem(viewList.lvOver, true);
				}
				if (NameStarts("UseLine", "UseGrad") || NameStarts("Gradient", "ItemLine"))
				{
					refresh = viewList;
				}
				if (NameStarts("UseItem", "NewItem"))
				{
					refreshGrids = true;
				}
				if (InThisName("CaptionColor"))
				{
					refresh = showList;
				}
				if (IsThisName("ForSingleLine"))
				{
					switchForms = true;
				}
				if (NameStarts("Rotate"))
				{
					PrepareImageIn(1);
					forViews = true;
				}
				if (IsThisName("DrawTopLine"))
				{
					switchForms = true;
					bool drawTopLine = AppConfig.DrawTopLine;
					ColorForm.DrawTopLine = drawTopLine;
					mainView.DrawTopLine = (drawTopLine || !longItemView || base.Menu != null);
				}
				if (IsThisName("CanLocalNames"))
				{
					BaseForm.RemoveForm("PersonsForm");
					BaseForm.RemoveForm("StudiosForm");
				}
			}
			// The low line is drawn only when StatusbarLine is on and either dark mode was off on
			// entry or a back texture is used.
			if (onMode || IsThisName("StatusbarLine", "BackTexture"))
			{
				mainView.DrawLowLine = (AppSettings.StatusbarLine && (!oldDarkMode || AppConfig.BackTexture));
			}
			if (onCommon || onMode || IsThisName("DarkColor", "ListsInDark", "GrayDarkText"))
			{
				switchForms = true;
				refreshControls = true;
			}
			// Before data is ready the alternative list is set without being shown and no history
			// is removed.
			if (IsThisName("ShowVideoPlus"))
			{
				if (activeMode)
				{
					Common.SetWaitCursor();
					RemoveFromHistory("Video");
				}
				videoList.ShowAlternative(AppSettings.ShowVideoPlus, show: activeMode);
			}
			// When FDone and Fimen are hidden while one of them is the current list, Films becomes
			// the current list so the view is not left on a hidden list. View sizes are not reset
			// while Caps Lock is on.
			if (IsThisName("ActionItems"))
			{
				BaseForm.RemoveForm("GetDataForm");
				bool activeItems = AppSettings.ActionItems;
				toolLine.ShowButton("FDone", activeItems);
				toolLine.ShowButton("Fimen", activeItems);
				MenuItemEx item = MenuItemEx.FindItem(menu, "View", false);
				MenuItemEx.Show(mainMenuV, "FDone", activeItems);
				MenuItemEx.Show(mainMenuV, "Fimen", activeItems);
				MenuItemEx.Show(item, "FDone", activeItems);
				MenuItemEx.Show(item, "Fimen", activeItems);
				if (!activeItems && (CurrentListIsFDone || CurrentListIsFimen))
				{
					ActivateItems("Films");
				}
				if (!Console.CapsLock)
				{
					SetViewSizes();
				}
			}
			// Controls are recoloured first. When haveReset is set afterwards, the separate
			// odd-row pass is dropped.
			if (refreshControls)
			{
				SetInModeColors();
				if (haveReset)
				{
					adjustOdd = false;
				}
			}
			if (refreshGrids)
			{
				ForEachListView(3);
			}
			if (adjustOdd)
			{
				ForEachListView(4);
			}
			// A null name means every setting is being applied, so the filter lists, system
			// colours and auto-complete words are rebuilt as well.
			if (name == null)
			{
				FilterForItem(allFilters: true);
				FilterCanOpen(allFilters: true);
				FilterAnyFlag(allFilters: true);
				FilterIdentif(allFilters: true);
				FilterInAward(allFilters: true);
				AppConfig.SetSystemColors(forAll: true);
				filmsFilter.AutoCompleteWords(null);
			}
			if (activeMode)
			{
				if (forViews)
				{
					List_ShowCurrentItem();
				}
				// A full form refresh takes precedence; otherwise only the single control chosen
				// above is repainted.
				if (switchForms)
				{
					BaseForm.RefreshForms(full: true);
				}
				else if (refresh != null)
				{
					refresh.Refresh();
				}
				// If colours changed without a control refresh, baseColor is cleared and
				// SetInModeColors is scheduled through InTime.
				if (onColors && !refreshControls)
				{
					baseColor = Color.Empty;
					InTime.SetToCall(SetInModeColors, 333, runInTime: true);
				}
				DataIsSet(name);
			}
			else if (!MainBase.configOK)
			{
				BaseForm.RefreshForms(full: true);
			}
		}
		catch (Exception ea)
		{
			Common.ShowException(ea);
		}
	}

	protected override bool ProcessSettings(string name, string item)
	{
		// Unless the name is ApplyValues itself, nothing is applied while ApplyValues is off, and
		// the listed names are never applied here.
		string[] skips = new string[4] { "AutoDetect", "RunMultiple", "DownloadIn", "CheckEvery" };
		if (name != "ApplyValues" && (!AppConfig.ApplyValues || Common.HasIn(skips, name)))
		{
			return false;
		}
		// Font settings are every name ending in "Font" except SystemFont, plus TypeInFilter.
		// After the font is stored, only the views that use that font are refreshed.
		if ((name.EndsWith("Font") && name != "SystemFont") || name == "TypeInFilter")
		{
			Fonts.SetFont(name, item);
			if (name == "IListsFont")
			{
				ForEachListView(2);
			}
			if (name == "LettersFont")
			{
				listView.RefreshLine();
			}
			if (name == "LeftPaneFont")
			{
				listView.SetFiltersFont();
			}
			// The folder info is shown on the next idle pass rather than here.
			if (name == "InfoFormFont")
			{
				showInfo = true;
			}
			if (Common.InTheNames(name, "CountFont", "CaptionFont"))
			{
				Caption.SetCaptionFonts(reset: true);
				showList.Refresh();
			}
			if (name == "MediaTextFont")
			{
				// Only an already open media form is updated; create is false, so none is opened.
				GetMediaInfo form = (GetMediaInfo)BaseForm.GetForm("GetMediaInfo", null, create: false);
				if (form != null)
				{
					form.SetFont();
				}
			}
			return true;
		}
		// Sizes are captured before AppConfig stores the new value; the return value tells the
		// caller whether it was applied.
		ToSetData(name);
		return AppConfig.SetItem(name, item);
	}

	protected override void WndProc(ref System.Windows.Forms.Message msg)
	{
		int msgId = msg.Msg;
		IntPtr wParam = msg.WParam;
		IntPtr lParam = msg.LParam;
		// While focus is inside the form, the two mouse messages are redirected to the view list
		// unless the pointer is over a focused item view or a shot is shown.
		if (base.ContainsFocus && (msgId == 526 || msgId == 522))
		{
			// x is the low 16 bits of lParam, and y comes from an arithmetic shift that keeps the
			// sign. Example: lParam 0x00C80064 gives x 100 and y 200.
			int val = unchecked((int)lParam.ToInt64());
			int xPos = val & 0xFFFF;
			ItemView iView = itemView;
			ViewList vList = viewList;
			Point pos = new Point(xPos, val >> 16);
			if (Common.IsNone && vList != null && !vList.Focused && !ShotIsShown && (!iView.ContainsFocus || !iView.RectangleToScreen(iView.ClientRectangle).Contains(pos)))
			{
				BaseForm.PostMessage(vList.Handle, msgId, wParam, lParam);
				return;
			}
		}
		// This message resets the file system only when lParam is non-zero and data is ready.
		if (msgId == 537 && lParam != IntPtr.Zero && MainBase.readyFor)
		{
			ResetFileSystem(0);
		}
		base.WndProc(ref msg);
	}

	private bool HideMenu()
	{
		// Returns true only when the menu was actually hidden by the toggle. inTurnMenu keeps it
		// from re-entering TurnMenu while a toggle is still running.
		if (inTurnMenu || base.Menu == null || !AppSettings.TurnMenu)
		{
			return false;
		}
		TurnMenu();
		return true;
	}

	protected override void TurnMenu()
	{
		inTurnMenu = true;
		// isMain is true when no menu is attached, so the call attaches the menu. When the menu is
		// removed, the current info is shown again, and the time of the toggle is stored.
		bool isMain = base.Menu == null;
		base.Menu = (isMain ? menu : null);
		mainView.DrawTopLine = (!longItemView || isMain || AppConfig.DrawTopLine);
		ShowButtons();
		if (!isMain)
		{
			MainBase.ShowCurrentInfo();
		}
		menuTurned = DateTime.Now;
		inTurnMenu = false;
	}

	public static void ClearAltKey()
	{
		// Once another key is pressed together with Alt, keyPlus is set, so releasing Alt does not
		// toggle the menu.
		if (altPlus && Common.IsAlt)
		{
			keyPlus = true;
		}
	}

	protected override void OnKeyUp(KeyEventArgs ea)
	{
		if (AllowDrop)
		{
			bool clear = ea.Modifiers == Keys.None;
			Keys key = ea.KeyCode;
			// A bare Alt release toggles the menu only if altPlus was set and no other key was
			// combined. Any key-up with modifiers marks keyPlus, and altPlus is cleared on every
			// key-up.
			if (AppSettings.TurnMenu)
			{
				if (clear)
				{
					if (altPlus && !keyPlus && key == Keys.Menu)
					{
						TurnMenu();
					}
					keyPlus = false;
				}
				else
				{
					keyPlus = true;
				}
				altPlus = false;
			}
			// Releasing Ctrl with no other modifiers hides the item help, with a mode taken from
			// ReleasedControl. The Ctrl timestamp is cleared in both cases.
			if (AppSettings.ShowWithControl && key == Keys.ControlKey && !Common.IsEmpty(timeCtrl))
			{
				if (clear)
				{
					viewList.HideItemHelp((byte)(AppSettings.ReleasedControl ? 3u : 4u));
				}
				timeCtrl = DateTime.MinValue;
			}
		}
		base.OnKeyUp(ea);
	}
}
