/*
 * Refreshes the item viewer after template changes, builds the help tip for each menu item, maps
 * toggle menu names to boolean settings, and opens or plays items and links. GetMenuHelp starts
 * from the base help text, adds a context value such as a folder path, file name or database
 * title, then appends the current value of a related setting. ForAppField turns a menu name into
 * an AppConfig key and either toggles that key or shows it as a check mark. Playback runs from
 * PlayVideo through GetPlayPath to the two path-based OpenPath overloads, and WritePlaylist writes
 * an m3u file when an item has several video files. GetPlayPath shares a lazily created
 * played-pairs store, and the final OpenPath shares the started timestamp.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

partial class MainForm : MainBase
{
	/// <summary>
	/// When next is false, the item's image file is refreshed, the item is updated and the list's
	/// template is reloaded before the viewer is marked. When next is true only the viewer is
	/// redrawn. The shot list is refreshed whenever data is ready, even if the viewer is hidden or
	/// there is no current item.
	/// </summary>
	private void RefreshTemplate(bool next = false)
	{
		if (IsDataReady)
		{
			DataItem dataItem = currentItem;
			if (AppSettings.ShowViewer && dataItem != null)
			{
				if (!next)
				{
					Database.RefreshImageFile = true;
					dataItem.Update();
					Templates.RefreshTemplate(currentList);
				}
				itemView.SetToRefresh();
				// Blocks the calling thread for 100 ms between marking the viewer for refresh and
				// showing the current item again.
				Thread.Sleep(100);
				List_ShowCurrentItem();
			}
			listView.RefreshShotItem(true);
		}
	}
	/// <summary>
	/// Does nothing when next is true and the base name has not changed. Otherwise it stores the
	/// name in the config, hands it to Templates and empties the stored template list unless keep
	/// is set. Only the next path refreshes the view, and it does so with RefreshTemplate(true), so
	/// the item is not updated.
	/// </summary>
	private void SetAllTemplates(string name, bool next, bool keep)
	{
		Config config = Config.Current;
		if (!next || config.TemplatesBase != name)
		{
			Templates.SetItemNames(config.TemplatesBase = name);
			if (!keep)
			{
				ConfigFile.EmptyArray(config.TemplateList);
			}
			if (next)
			{
				RefreshTemplate(true);
			}
		}
	}
	/// <summary>
	/// Maps a menu item name to a configured folder. Unknown names return null, which GetMenuHelp
	/// treats as empty, so no path is shown.
	/// </summary>
	static string GetFolderPath(string name)
	{
		Config config = Config.Current;
		switch (name)
		{
		case "Media":
			return config.MediaFolderIn;
		case "Lists":
			return config.SavePlaylists;
		case "Cover":
			return config.CoverFolderIn;
		case "Shots":
			return config.ShotsFolderIn;
		case "Himen":
			return config.PhotoFolderIn;
		case "Fimen":
			return config.ImageFolderIn;
		case "Copied":
			return config.CopiedPlaying;
		case "ToPlay":
			return config.PlayingFolder;
		case "Current":
			return config.DBaseFolderIn;
		case "HtmlSet":
			return Templates.baseFolder;
		case "Program":
			return Paths.ApplicationPath;
		default:
			return null;
		}
	}
	/// <summary>
	/// Resets the viewer colour and the shot cookies, then reports whether empty images are shown
	/// for the current list kind: WithEmptyPhoto for a human list, WithEmptyCover otherwise.
	/// </summary>
	static bool SetViewBaseColor()
	{
		itemView.SetBaseColor();
		ShotView.ResetCookies();
		bool label = CurrentListIsHuman;
		return !label && AppSettings.WithEmptyCover || label && AppSettings.WithEmptyPhoto;
	}
	public static void RefreshLanguage()
	{
		BaseForm.SetInterface();
		itemView.SetToRefresh();
		ShowInfoItem("ILanguage");
	}
	/// <summary>
	/// item is a context value placed into the help text, data is an AppConfig key whose value is
	/// appended, temp is a value that is already resolved, and config is the last file passed to
	/// NextTip. The branches below fill these according to the parent menu (edit), the previous
	/// menu (prev) and the item name (lastName).
	/// </summary>
	protected override string GetMenuHelp(MenuItemEx menuItem)
	{
		if (MenuItemEx.IsSeparator(menuItem)) return null;
		string name = base.GetMenuHelp(menuItem);

		string item = null;
		string data = null;

		string lastName = MainBase.lastName;
		string edit = baseName;
		string prev = prevName;
		string config = null;
		object temp = null;

		DataItem dataItem = SelectedItem;
		VideoDatabase database = MainForm.database;
		OpenDataItem dataObj = dataItem as OpenDataItem;

		// In person menus lastName holds a numeric row. A nonzero parsed value replaces the whole
		// help text with the person's other name, and a zero result leaves the base text.
		if (Common.InTheNames(edit, "Actors", "Himens"))
		{
			int row = Converters.ParseInt32(lastName);
			if (row != 0)
			{
				name = database.GetPersonOtherName(row);
			}
		}
		else if (BaseStrings.IsThisName(prev, "Open"))
		{
			string value = GetFolderPath(lastName);
			if (!Common.IsEmpty(value))
			{
				item = Paths.GetAsSpecialName(value);
				// For these three folders only the path is shown. For the other folders the path
				// is followed by a not-exists note or by the number of files in the folder.
				if (!Common.InTheNames(lastName, "Current", "Program", "HtmlSet"))
				{
					item = Common.ForName(item, !Directory.Exists(value) ?
						Strings.GetForInfo("DNotExists") :
						Strings.GetForInfo("FilesCount",
						Paths.GetFileCount(value, null)));
				}
			}
		}
		else if (BaseStrings.IsThisName(prev, "CopyItem"))
		{
			switch (lastName)
			{
			case "FileName":
				item = currentFile.File;
				break;
			case "CopyPath":
				item = dataItem.OpenPath;
				break;
			case "CopyName":
				item = dataItem.CopyName;
				break;
			case "NextName":
				item = dataItem.NextName;
				break;
			case "ItemInfo":
				item = dataItem.GetItemString("Info");
				break;
			}
			// With Caps Lock on, the copy names are shown as valid file names. For openable items
			// a hint naming Shift and the year part is also appended.
			if (Console.CapsLock && Common.InTheNames(
				lastName, "CopyName", "NextName"))
			{
				item = Paths.GetValidName(item);
				if (dataObj != null)
				{
					item = Common.PlusSet(item,
						Common.NextAnd("Shift",
						FileStrings.GetItemPart("Controls.Films", "Year")));
				}
			}
		}
		else if (edit == "ListMenu")
		{
			if (dataObj != null && Common.InTheNames(lastName, "PlayItem", "PlayFilm"))
			{
				item = dataObj.PlayPath;
			}
			FilmBaseItem filmObj = dataItem as FilmBaseItem;
			if (filmObj != null && lastName.StartsWith("Film"))
			{
				item = filmObj.GetItemString(lastName);
			}
		}
		else if (edit == "MenuItems")
		{
			if (lastName == "InFilm" && movieID > 0)
			{
				item = database.GetFilmTitle(movieID);
			}
			if (lastName == "Person" && personID > 0)
			{
				item = database.GetPersonName(personID);
			}
		}
		else if (edit == "FilesMenu" && lastName != "LastFiles")
		{
			// ToBeShown gives 0, Clipboard gives 1 and any other name gives 2. The same index
			// selects both the replace value and the files list whose last entry is shown.
			int i = lastName == "ToBeShown" ? 0 : lastName == "Clipboard" ? 1 : 2;
			temp = MainBase.config.ToReplaceItem(i);
			if (AppSettings.LastFileInTip)
			{
				config = GetFilesList(i).LastItem;
			}
		}
		// Runs only when no context value was found. Export and import items show a database name.
		// The other cases name the setting whose current value is appended, and many of them are
		// the alternate keys that ForAppField toggles when space is true.
		if (item == null) switch (lastName)
			{
			case "DSExport":
				data = "Tomatoes";
				break;
			case "DSImport":
				data = "ReplaceIt";
				break;
			case "SetExp":
			case "Export":
				item = Database.DatabaseName(1);
				break;
			case "SetImp":
				item = Database.DatabaseName(0);
				break;
			case "Import":
				item = Database.DatabaseName(0);
				if (edit == "MainMenu") data = "ReplaceIt";
				break;
			case "WatchIt":
				item = FileSystem.DriveLetters;
				data = "KeepWatching";
				break;
			case "QVideo":
				data = "ShowSwitch";
				break;
			case "InTags":
				data = "WordsWithTags";
				break;
			case "FilesUp":
				data = "ExtendFolders";
				break;
			case "WithCover":
				data = "ShowShots";
				break;
			case "SetWidth":
				data = "SizeByKeys";
				break;
			case "ShowRated":
				data = "RatingsTip";
				break;
			case "ShowPopup":
				data = "RotateColor";
				break;
			case "ShowCover":
				data = "RotateCover";
				break;
			case "ShowPhoto":
				data = "RotatePhoto";
				break;
			case "InColor":
				data = "GradItems";
				break;
			case "InfoForm":
				data = "ForNumLock";
				break;
			case "IntroForm":
				data = "StartupSet";
				break;
			case "Chameleon":
				data = "SetCommon";
				break;
			case "OddColor":
				data = "SetMiniOdd";
				break;
			case "SystDraw":
				data = "ActiveColor";
				break;
			case "Decrease":
				data = "ExportImages";
				break;
			case "Images":
				data = "DecreaseSave";
				break;
			case "Correct":
				data = "CorrectInCDRom";
				break;
			case "Removes":
				data = "DontAskCorrect";
				break;
			case "CopyPlay":
				data = "DontAskForCopy";
				break;
			case "CopyItem":
				data = "DontCopyPaths";
				break;
			case "InCopied":
				data = "CopyWithMedia";
				break;
			case "CreateList":
				data = "ClearPlaylists";
				break;
			case "GroupTable":
				data = "CopySeparator";
				break;
			case "ForAwards":
				data = "AllAwardImages";
				break;
			case "HoverTips":
				data = "BalloonTips";
				break;
			case "Associated":
				data = "ByMediaInfo";
				break;
			case "AltTitle":
				data = "AddVideoCount";
				break;
			case "AltVideo":
				data = "RoundBrackets";
				break;
			case "StateInfo":
				data = "TextItemsTips";
				break;
			case "StateItem":
				data = "InHistorySets";
				break;
			case "ImageTip":
				data = "ChameleonEdge";
				break;
			case "ForImage":
				data = "SaveItemImage";
				break;
			case "CtrlOnly":
				data = "ReleasedControl";
				break;
			case "HClear":
				data = "DeleteInHistory";
				break;
			case "InSiteID":
			case "SortMenu":
				data = "SortWebsiteItems";
				break;
			case "ShowTips":
				data = "ListColumnTip";
				break;
			case "TipsPlus":
				data = "ListItemsHelp";
				break;
			case "OverLine":
				data = "WaitsForOver";
				break;
			case "NetDisk":
				data = "WatchNetDisks";
				break;
			case "TheSites":
				data = "InfoInWeb";
				break;
			case "ICLock":
				data = "CutByDelete";
				break;
			}
		// found is true when a value is already resolved or a setting key was chosen. havePos is
		// true when the text has a {0} placeholder.
		bool found = temp != null || !Common.IsEmpty(data);
		bool havePos = name != null && name.Contains("{0}");
		if (item != null)
		{
			// The item fills {0} only when no setting value follows. Otherwise it is appended,
			// with a space after a trailing '.' or ':'. When both exist, the placeholder is kept
			// for the setting value and the item is appended instead.
			name = havePos && !found ? String.Format(name, item) :
				Common.EndsWith(name, '.') || Common.EndsWith(name, ':') ?
				Common.Spaced(name, item) : Common.ForName(name, item);
		}
		if (found)
		{
			// The setting is looked up only if the FilesMenu branch did not already supply a
			// value. A null result leaves the text unchanged. A text ending in '.' or ')' without
			// a placeholder gets no value appended.
			if (temp == null) temp = AppConfig.GetData(data);
			if (temp != null)
			{
				temp = Strings.GetItem(temp);
				if (havePos)
				{
					name = String.Format(name, temp);
				}
				else if (!Common.EndsWith(name, '.') && !Common.EndsWith(name, ')'))
				{
					name = Common.EndsWith(name, '-') ?
						Common.Spaced(name, temp) : Common.PlusSet(name, temp);
				}
			}
		}
		// config holds the last file only for FilesMenu items when LastFileInTip is on.
		return Common.NextTip(name, config);
	}
	/// <summary>
	/// Returns true when lastName names a known setting. Without a menu item the setting is
	/// toggled. With one, only its check mark is updated. space picks the alternate key for several
	/// names; for example, Chameleon toggles SetCommon when space is true and Chameleon otherwise.
	/// </summary>
	bool ForAppField(string lastName, MenuItem menuItem = null)
	{
		string data = null;
		bool lock_ = false;
		// space requires shiftValues and fromAnyMenu, and it is never true when a menu item is
		// passed in, so check marks always show the primary key.
		bool space = MainBase.shiftValues && menuItem == null && MainBase.fromAnyMenu;
		DataItem dataItem = CurrentItem;

		switch (lastName)
		{
		case "ShowOther" :
		case "Languages" :
		case "OtherName" :
			data = lastName;
			break;
		case "TrailerIn" :
			data = "ShowTrailer";
			break;
		case "ShowVideo" :
			data = "VideoPlayer";
			break;
		case "SortItems" :
			data = "SortInRight";
			break;
		case "KeepItems" :
			data = "KeepItemView";
			break;
		case "KeepGroup" :
			data = "HistoryInGroup";
			break;
		case "WithPhoto" :
			data = "WithEmptyPhoto";
			break;
		case "KeepBest" :
			data = "KeepBestWidth";
			break;
		case "RefreshIt" :
			data = "RefreshBrowser";
			break;

		case "Chameleon" :
			data = space ? "SetCommon" : lastName;
			break;
		case "ShowCover" :
			data = space ? "RotateCover" : lastName;
			break;
		case "ShowPhoto" :
			data = space ? "RotatePhoto" : lastName;
			break;
		case "ShowPopup" :
			data = space ? "RotateColor" : lastName;
			break;
		case "ShowRated" :
			data = space ? "RatingsTip" : "ShowRated";
			break;
		case "WithCover" :
			data = space ? "ShowShots" : "WithEmptyCover";
			break;
		case "SystDraw" :
			data = space ? "ActiveColor" : "SystemBack";
			break;
		case "Textures" :
			data = space ? "FromTexture" : "BackTexture";
			break;
		case "DarkBack" :
			data = "BlackMode";
			break;
		case "MainOnly" :
			data = "BlackMain";
			break;
		case "GradBack" :
			data = "GradientSet";
			break;
		case "InLeftUp" :
			data = "LightLeftUp";
			break;
		case "ForWhite" :
			data = "WhiteCorner";
			break;
		case "EachForm" :
			data = "InEachForm";
			break;
		case "StateView" :
			data = "ShowViewWidth";
			break;
		case "StateTips" :
			data = "StatusbarTips";
			break;
		case "StateHave" :
			data = "ListItemParts";
			break;
		case "StateList" :
			data = "ListItemsInfo";
			break;
		case "StateLang" :
			data = "InputInStates";
			break;
		case "StateDate" :
			data = "DateInStates";
			break;
		case "StateTime" :
			data = "ShowDaytime";
			break;
		case "StateItem" :
			data = space ? "InHistorySets" : "ItemInHistory";
			break;
		case "StateInfo" :
			data = space ? "TextItemsTips" : "CurrentInfo";
			break;
		case "LastFiles" :
			data = "LastFileInTip";
			break;
		case "VideoInfo" :
			data = "WithVideoInfo";
			break;
		case "HimenInfo" :
			data = "WithHimenInfo";
			break;
		case "FimenInfo" :
			data = "WithFimenInfo";
			break;

		case "AllButtons" :
			data = "FilterButtons";
			break;
		case "BeSeen" :
		case "IsSeen" :
			data = space ? "ToBeSeenFilm" : "FilmsAreSeen";
			break;
		case "FSOnly" :
			data = "OnlyFirstSeen";
			break;
		case "LSOnly" :
			data = "OnlyLastSeen";
			break;
		case "HasAny" :
			data = "FilmsAnyVideo";
			break;
		case "SyncVL" :
			data = "SyncedToVideo";
			break;
		case "SyncFL" :
			data = "SyncedToFilms";
			break;
		case "TheHuman" :
			data = "CurrentHuman";
			break;
		case "TextBoxLng" :
			data = "BoxLanguage";
			break;
		case "SaveInputs" :
			data = "LanguageSet";
			break;
		case "DefaultLng" :
			data = "DefaultInput";
			break;
		case "TheInVideo" :
			data = "RemoveInVideo";
			break;
		case "TheInFilms" :
			data = "RemoveInFilms";
			break;
		case "TheAsFinal" :
			data = "WithEndingThe";
			break;
		case "ByLastName" :
			data = "SortByLastName";
			break;
		case "Descending" :
			data = "SortDescending";
			break;
		case "LastCover" :
			data = "ShowLastCover";
			break;
		case "LastGroup" :
			data = "SetLastGroup";
			break;
		case "LastItems" :
			data = "SelectItems";
			break;

		case "InfoForm" :
			data = space ? "ForNumLock" : "OwnInfoForm";
			break;
		case "IntroForm" :
			data = space ? "StartupSet" : "ShowIntroForm";
			break;
		case "Associated" :
			data = space ? "ByMediaInfo" : "ByAssociated";
			break;
		case "CreateList" :
			data = space ? "ClearPlaylists" : "CreatePlaylist";
			break;

		case "Format" :
			data = "VideoIn3D";
			break;
		case "Others" :
			data = "ShowOthers";
			break;
		case "Clicks" :
			data = "ResetValues";
			break;
		case "Colors" :
			data = "ExcludeInfos";
			break;
		case "DiskIn" :
			data = "DisksInTotal";
			break;
		case "QVideo" :
			data = space ? "ShowSwitch" : "VideoQuality";
			break;
		case "InTags" :
			data = space ? "WordsWithTags" : "WithFilmsTags";
			break;
		case "OwnMenu" :
			data = "MenuItems";
			break;
		case "SysFont" :
			data = "SystemFont";
			break;
		case "SDone" :
			data = "ActionItems";
			break;
		case "Toolbar" :
			data = "ShowToolbar";
			break;
		case "Statusbar" :
			data = "ShowStatusbar";
			break;
		case "Letter" :
			data = "ShowLetters";
			break;
		case "LineIn" :
			data = "ShowViewLine";
			break;
		case "DrawLine" :
			data = "DrawLineBack";
			break;
		case "FromPhoto" :
			data = "FromPhotos";
			break;
		case "RightPane" :
			data = "InRightPane";
			break;
		case "BaseForm" :
			data = "ByFormColor";
			break;
		case "LockSize" :
			data = "UnlockSize";
			// UnlockSize stores the inverse of the menu's meaning. lock_ flips the check mark so
			// it is set when the size is locked.
			lock_ = true;
			break;
		case "SetWidth" :
			data = space ? "SizeByKeys" : "SetMinSize";
			break;
		case "AltTitle" :
			data = space ? "AddVideoCount" : "FilmTitleInVideo";
			break;
		case "AltVideo" :
			data = space ? "RoundBrackets" : "ShowVideoPlus";
			break;
		case "OddColor" :
			data = space ? "SetMiniOdd" : "SetOddColor";
			break;
		case "InColor" :
			data = space ? "GradItems" : "SameColor";
			break;

		case "SaveExcept" :
			data = "SaveExceptions";
			break;
		case "ShowExcept" :
			data = "ShowExceptions";
			break;
		case "WithNumber" :
			data = "OrdinalNumbers";
			break;
		case "ZeroFormat" :
			data = "AddLeadingZero";
			break;
		case "ListHeader" :
			data = "CopyListHeader";
			break;
		case "ClearGroup" :
			data = "BreakForGroups";
			break;
		case "GroupBreak" :
			data = "GroupLineBreak";
			break;
		case "GroupNames" :
			data = "SetGroupHeader";
			break;
		case "GroupTable" :
			data = "GroupSeparator";
			break;
		case "ForAwards" :
			data = space ? "AllAwardImages" : "WithAwardItems";
			break;
		case "HoverTips" :
			data = space ? "BalloonTips" : "ControlTips";
			break;
		case "ShowTips" :
			data = space ? "ListColumnTip" : "ListItemsTips";
			break;
		case "TipsPlus" :
			data = space ? "ListItemsHelp" : "ListItemsPlus";
			break;
		case "ImageTip" :
			data = space ? "ChameleonEdge" : "ShowItemImage";
			break;
		case "ForImage" :
			data = space ? "SaveItemImage" : "CopyItemImage";
			break;
		case "CtrlOnly" :
			data = space ? "ReleasedControl" : "ShowWithControl";
			break;
		case "NetDisk" :
			data = space ? "WatchNetDisks" : "LookInNetwork";
			break;
		case "Decrease" :
			data = space ? "ExportImages" : "DecreaseSave";
			break;

		case "AddTitle" :
			data = "AddImageTitle";
			break;
		case "NextFName" :
			data = "ByNextFilename";
			break;
		case "Overwrite" :
			data = "OverwriteItems";
			break;

		case "QuickInfo" :
			// FilmDataItem is tested first. For any other item type the menu item is hidden and
			// data stays null, so the method returns false.
			bool film = dataItem is FilmDataItem, ok = dataItem is VideoDataItem;
			if (menuItem != null) menuItem.Visible = film || ok;
			data = film ? "InfoInFilms" : ok ? "InfoInVideo" : null;
			break;
		}
		if (data != null)
		{
			if (menuItem == null)
			{
				ToggleData(data);
			}
			else
			{
				// XOR with lock_ inverts only the LockSize entry. Every other key is shown as
				// stored.
				menuItem.Checked = AppConfig.GetBoolean(data) ^ lock_;
			}
			return true;
		}
		return false;
	}
	#region MENU GROUP
	/// <summary>
	/// flag codes: 4 means no item or path, 3 means the item cannot open, 0 means success, 1 means
	/// MediaInfo.exe failed to start, and 2 comes from the form's ShowInfo. On 2 the method
	/// switches to the external tool and calls itself again. The second call takes the external
	/// branch, so it cannot return 2 and the recursion ends. Any other nonzero code shows a
	/// file-not-found message.
	/// </summary>
	public static void ShowMediaInfo(DataItem dataItem)
	{
		string path = dataItem == null ? null : dataItem.OpenPath;
		int flag = path == null ? 4 : dataItem.CannotOpen ? 3 :
			Console.CapsLock || AppSettings.ByMediaInfo
			? Program.OpenProcess("MediaInfo.exe", path) ? 0 : 1
			: ((GetMediaInfo) BaseForm.GetForm("GetMediaInfo",
			BaseForm.ActiveForm)).ShowInfo(path);
		if (flag != 0)
		{
			if (flag == 2)
			{
				AppSettings.ByMediaInfo = true;
				ShowMediaInfo(dataItem);
			}
			else
			{
				ShowInfoItem(
					flag == 4 ? "NTrueItem" : flag == 1 ? "Error" : "FNotFound",
					Path.GetFileName(path));
			}
		}
	}
	static void PlayVideo()
	{
		// The selected item is played when it can be opened, otherwise the current item.
		PlayVideo(CanOpenItem ? SelectedItem : currentItem, MainBase.fromToolBar);
	}
	public static void PlayVideo(int videoID)
	{
		PlayVideo(database.GetDataItem("Video", videoID), true);
	}
	public static void PlayVideo(DataItem dataItem, bool fromTool)
	{
		// Shift selects the DVD drive path in GetPlayPath. The alternate player is allowed when
		// nextControl is set, or when the call comes from the toolbar and Ctrl is held.
		OpenPath(dataItem, GetPlayPath(dataItem as OpenDataItem, Common.IsShift),
			nextControl || fromTool && Common.IsControl);
	}
	/// <summary>
	/// Starts from the DVD drive when Shift is held for a non-media item, otherwise from the item's
	/// open path. For non-DVD paths with several video files, a playlist is written when
	/// CreatePlaylist is on. Otherwise the played store maps the film id in section "s" to the
	/// video id played last. For example, a stored "42" makes video 42's path the result. With Caps
	/// Lock on, an existing entry is reset to "".
	/// </summary>
	public static string GetPlayPath(OpenDataItem openItem, bool shift)
	{
		TextPairs played = MainForm.played;
		int key;
		string idString;
		string value = null;
		string fileName = null;
		bool dvd = openItem is MediaDataItem;
		if (!dvd)
		{
			if (shift)
			{
				value = FileSystem.VideoDVDPath(false, false);
			}
		}
		if (value == null)
		{
			if (openItem == null)
			{
				return null;
			}
			value = openItem.OpenPath;
		}
		if (!dvd && !AppSettings.IsPathFromDVD(value))
		{
			bool sort;
			StringCollection paths = openItem.VideoPaths;
			if ((sort = Common.ToSort(paths)) && AppSettings.CreatePlaylist)
			{
				fileName = WritePlaylist(openItem.SafeName, paths);
			}
			else
			{
				// The played store is loaded from Played.mvi on first use and kept in a static
				// field for later calls.
				if (played == null)
				{
					MainForm.played = played =
						new TextPairs(Paths.GetInnerPath("Played.mvi"));
				}
				key = openItem.FilmID;
				string keyString = key.ToString();
				idString = played.GetString("s", keyString);
				if (sort)
				{
					if (Console.CapsLock)
					{
						if (idString != null)
						{
							idString = "";
						}
					}
					else
					{
						key = Converters.ParseInt32(idString);
						if (key > 0)
						{
							openItem = database.GetVideoItem(key, false);
							if (openItem != null)
							{
								fileName = openItem.OpenPath;
							}
						}
					}
				}
				else if (openItem is VideoDataItem)
				{
					// A video item is recorded only when its film already has an entry or has
					// several copies. Its own id is stored unless it is the film's first video,
					// which is stored as "".
					if (idString != null ||
						Common.ToSort(Database.GetCopyMoviePaths(key)))
					{
						key = openItem.ItemID;
						idString = openItem.FirstID != key ? key.ToString() : "";
					}
				}
				// The store is saved only when an entry was set or changed, so a film with no
				// entry and a single copy writes nothing.
				if (idString != null)
				{
					played.SetString("s", keyString, idString);
					played.SavePairs();
				}
			}
		}
		return Common.IfEmpty(fileName, value);
	}
	/// <summary>
	/// Handles link clicks. javascript and about links are refused. Seven custom schemes map to
	/// modes 0 to 6, and any other scheme maps to -1. Playable files and the play and open modes go
	/// to the player path. Modes 0 to 3 may use the program configured for that mode. Everything
	/// else opens in the browser. Exceptions are swallowed and the method returns true.
	/// </summary>
	public static bool OpenPath(DataItem item, Uri uri, string path, string scheme)
	{
		int mode;
		bool file;
		bool browser;
		bool play;

		try
		{
			if (uri == null)
			{
				uri = new UriBuilder(path).Uri;
			}
			if (scheme == null)
			{
				scheme = uri.Scheme;
			}
			if (Common.InTheNames(scheme, "javascript", "about"))
			{
				return false;
			}
			mode =
				scheme == "item" ? 0 :
				scheme == "site" ? 1 :
				scheme == "clip" ? 2 :
				scheme == "link" ? 3 :
				scheme == "open" ? 4 :
				scheme == "play" ? 5 :
				scheme == "path" ? 6 : -1;
			if (mode >= 0 && path == null)
			{
				// Each custom scheme plus its colon is five characters long. For example,
				// "play:C:\a.avi" becomes "C:\a.avi" before it is parsed again.
				uri = new UriBuilder(uri.ToString().Substring(5)).Uri;
			}
			file = uri.IsFile;
			path = !file ? uri.AbsoluteUri : uri.LocalPath;
			browser = mode == 4;
			play = mode == 5;
			if (file || play)
			{
				play = play || AppSettings.CanPlayFile(path);
				// A file without a custom scheme that is not playable is refused rather than sent
				// to the browser.
				if (mode < 0 && !play)
				{
					return false;
				}
				if (play || browser)
				{
					OpenPath(item, path, true);
					return true;
				}
			}
			if (mode >= 0 && mode < 4)
			{
				Config config = Config.Current;
				if (config.ShowLinkIn[mode])
				{
					// When the configured program fails, a file link still counts as handled. A
					// non-file link falls through to the browser.
					if (OpenPath(item, config.OpenLinkIn[mode], path,
						config.LinkParams[mode], file, false) || file)
					{
						return true;
					}
				}
			}
			Program.OpenInBrowser(path);
		}
		catch {}
		return true;
	}
	/// <summary>
	/// Returns false for a null path or a missing file. An invalid program path refuses non-file
	/// targets, while files continue with no program and no argument template. An empty template
	/// passes the quoted path as the only argument.
	/// </summary>
	static bool OpenPath(DataItem item, string show, string path, string args,
		bool file, bool play)
	{
		if (path == null || file && Program.FileNotExists(path))
			return false;

		if (Common.WrongPath(show))
		{
			if (!file) return false;
			else
			{
				show = null;
				args = null;
			}
		}
		if (!CurrentListIsHuman) ShutView();
		args = Common.IsEmpty(args) ? Common.Enclose(path) :
			OpenListForm.GetLine(item, path, args, play ? 246 : 158);

		DateTime now = DateTime.Now;
		// Allows at most one start in three seconds. started is updated before the start, so a
		// failed start also blocks further attempts for three seconds.
		if (now - started > TimeSpan.FromSeconds(3))
		{
			started = now;
			if (Program.StartProcess(show, args))
			{
				// Only playable files are added to the copied list. DVD paths get the item's name
				// after a leading space.
				if (file && AppSettings.CanPlayFile(path))
				{
					item = item as OpenDataItem;
					bool dvd = item != null && AppSettings.IsPathFromDVD(path);
					AddToCopiedList(path, dvd ? " " + item.SafeName : null);
				}
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Chooses the player. Ctrl with nextControl selects the other player. Shift or a DVD path
	/// selects the DVD player. An unassociated extension, or ByAssociated off without Alt, selects
	/// the default player. Otherwise show stays null. When the extension is unassociated and the
	/// chosen player path is wrong, the clicking player is used with no arguments.
	/// </summary>
	public static bool OpenPath(DataItem item, string path, bool nextControl)
	{
		string show = null;
		string args = null;
		bool file = true;

		ClearAltKey();
		if (AppSettings.CanPlayFile(path))
		{
			bool asoc = InRegistry.IsAssociated(Path.GetExtension(path));
			if (Common.IsControl && nextControl != false)
			{
				show = AppSettings.AnotherPlayer;
				args = AppSettings.AnyParams;
			}
			else if (Common.IsShift || AppSettings.IsPathFromDVD(path))
			{
				show = AppSettings.DefaultDVD;
				args = AppSettings.DvdParams;
			}
			else if (!asoc || !AppSettings.ByAssociated && !Common.IsAlt)
			{
				show = AppSettings.DefaultPlayer;
				args = AppSettings.DefParams;
			}
			if (!asoc && Common.WrongPath(show))
			{
				show = AppSettings.ClickingPlayer;
				args = null;
			}
		}
		return OpenPath(item, show, path, args, file && Paths.IsValidPath(path, true), true);
	}
	public static string WritePlaylist(string title, StringCollection paths)
	{
		return WritePlaylist(title, paths, false);
	}
	/// <summary>
	/// Returns null for no paths. For a single path it returns that path's working path without
	/// writing a file. Otherwise it writes an m3u named after the title, with bracketed parts
	/// removed, into the playlists folder.
	/// </summary>
	private static string WritePlaylist(string title, StringCollection paths,
		bool nextTime)
	{
		int size = Common.ItemsCount(paths);
		if (size == 0)
		{
			return null;
		}
		String value = database.GetWorkingPath(paths[0], true);
		string fileName;
		StreamWriter writer = null;
		string folder = MainBase.config.SavePlaylists;
		if (size == 1)
		{
			return value;
		}
		// The whole playlists folder is removed at most once a week. For example, a clear eight
		// days ago triggers a new clear and resets the timestamp.
		if (AppSettings.ClearPlaylists &&
			DateTime.Now - MainBase.config.PlaylistsClear > TimeSpan.FromDays(7))
		{
			MainBase.config.PlaylistsClear = DateTime.Now;
			Paths.RemoveFolder(folder);
		}
		fileName = Paths.Combine(Paths.TestForFolder(folder),
			InName.RemoveInBrackets(title)) + ".m3u";
		if (nextTime)
		{
			// On the retry, a free numbered variant of the name is chosen instead of reusing the
			// file that failed.
			fileName = Paths.GetNextFilePath(fileName, ' ');
		}
		try
		{
			writer = new StreamWriter(fileName, false, Encoding.UTF8);
			writer.WriteLine("#EXTM3U");
			foreach (string item in paths)
			{
				writer.WriteLine(database.GetWorkingPath(item, true));
			}
		}
		catch
		{
			// A write failure retries once with the next file name. A second failure returns the
			// first item's working path. The finally block disposes the writer on both returns.
			return nextTime ? value : WritePlaylist(title, paths, true);
		}
		finally
		{
			Common.Dispose(writer);
		}
		// Waits for the new file before returning its name to the player.
		Paths.WaitForPath(fileName, true, true);
		return fileName;
	}
	#endregion
}
