/*
 * Handles the main form's viewing side. It follows changes to the current item, shows or hides the
 * viewer and filter panes, and restores window width and splitter positions for each layout. It
 * also runs copy, delete, edit, cover and file-watch commands on the selected item. Layout sizes
 * live in config arrays indexed by ShowCase, so GetThisCaseSizes saves them before any setting
 * that changes the case is flipped, and SetMinimumSize, SetCurrentSize and SetViewSplitPosition
 * then restore them for the new case. Copying to the playing folder is checked and confirmed on
 * the calling thread, and the copy itself runs in CopyFiles on another thread. Progress is shared
 * through copyTasks, copiedCount and copiedName, guarded by InTime.Sync and Interlocked.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

/// <summary>
/// Блок функционала главной формы,
/// относящийся к просмотру и просматриваемому
/// </summary>
internal partial class MainForm : MainBase
{
	//----------------------------------------------

	private void Current_IsChanged(string name)
	{
		// A name ending in "Title" updates the stored movie, video or person name and the caption;
		// any other Title name returns at once.
		if (name.EndsWith("Title"))
		{
			string value = Current.GetString(name);
			if (name.StartsWith("Movie")) movieName = value;
			else if (name.StartsWith("Video")) videoName = value;
			else if (name.StartsWith("Person")) personName = value;
			else return;
			SetFormTitle();
		}
		// Changes reported by the main list itself are skipped here.
		if (name.EndsWith("ID") && (Current.GetString("Sender") != "MainList")) {
			// Cutting the two characters of "ID" leaves the prefix the switch below tests, so
			// "MovieID" gives "Movie".
			string label = Common.Substring(name, name.Length - 2);
			int id = Current.GetInt32(name);
			// Each case returns if the ID equals the one the form already holds. Otherwise it maps
			// the prefix to the group name of its list: Movie to Films, Person to Himen, Friend to
			// Fimen, Action to FDone; Video and FSeen keep theirs.
			switch (label)
			{
				case "Movie": if (id == movieID) return; label = "Films"; break;
				case "Video": if (id == videoID) return; break;
				case "Person": if (id == personID) return; label = "Himen"; break;
				case "Friend": if (id == friendID) return; label = "Fimen"; break;
				case "Action": if (id == actionID) return; label = "FDone"; break;
				case "FSeen": if (id == fseenID) return; break;
			}
			// Only known group names with a positive ID move that list's selection.
			if (IsGroupName(label) && (id > 0)) GetViewList(label).SelectedItemID = id;
		}
	}

	private static void ShutView() { listView.ShowShotView = false; }
	private static void ShutViews() { listView.ShutShotViews(); }
	private static bool ShotIsShown { get { return listView.ShowShotView; } }
	/// <summary>
	/// True when a shot view is open or the selected item sets any of its CanViewItem1 to
	/// CanViewItem3 values.
	/// </summary>
	private static bool HasForPreview { get { return ShotIsShown || CanShowItem(1) || CanShowItem(2) || CanShowItem(3); } }

	private static bool CanShowItem(bool second)
	{
		DataItem dataItem = SelectedItem;
		return dataItem != null && listView.CanShowItem(dataItem, second);
	}

	private static bool CanShowItem(int index)
	{
		DataItem dataItem = SelectedItem;
		// Reads the boolean item value named "CanViewItem" plus the index, for example
		// "CanViewItem2".
		return dataItem != null && (bool)dataItem.GetItemValue("CanViewItem" + index);
	}

	/// <summary>
	/// Tries the first view, then falls back once to the second. If the second cannot be shown
	/// either, the shot view is closed. A false first attempt returns the second attempt's result.
	/// </summary>
	private bool ViewItem(bool second = false)
	{
		bool result = CanShowItem(second);
		if (!result) {
			if (second) ShutView();
			else return ViewItem(true);
		}
		else listView.ShowItem(SelectedItem, second);
		EnsureVisible();
		return result;
	}

	/// <summary>
	/// With turn false nothing is toggled; the current ShowViewer state is just re-applied. With
	/// turn true, the modifier flags are checked first and send the command to other actions.
	/// </summary>
	private void ShowBrowser(bool turn)
	{
		if (turn) {
			if (byShiftCtrl) {
				if (!ShotIsShown) {
					if (!ViewItem(false)) ViewItem(true);
				}
				else ShutView();
				return;
			}
			if (shiftValues) {
				RefreshTemplate(false);
				return;
			}
			if (nextControl) {
				ShowMediaInfo(CurrentItem);
				return;
			}
			// Sizes are saved before ShowViewer flips, because the flip changes ShowCase and so
			// the slots that LastSaved* read and write.
			GetThisCaseSizes();
			AppSettings.ShowViewer = !AppSettings.ShowViewer;
		}
		bool isChecked = AppSettings.ShowViewer;
		if (!isChecked) SetMinimumSize();
		// isCreated is cleared while re-docking when the viewer is being hidden, and set again
		// after the dock change.
		isCreated = isChecked;
		Control.ControlCollection mainControls = mainView.Controls;
		Control control = (!longItemView ? (Control)listView : (Control)leftPart);
		// Moves the list, or the left part in long item view, two child positions up when showing
		// and down when hiding, because docking order follows child order.
		mainControls.SetChildIndex(control, mainControls.GetChildIndex(control) + (isChecked ? 2 : -2));
		control.Dock = isChecked ? DockStyle.Left : DockStyle.Fill;
		isCreated = true;
		Splitter split = splitter;
		// With HideSplitters the splitter exists only beside the viewer; otherwise it stays
		// visible and is docked right when the viewer is off.
		if (AppSettings.HideSplitters) split.Visible = isChecked;
		else split.Dock = isChecked ? DockStyle.Left : DockStyle.Right;
		// The assignment inside the condition sets the viewer's visibility, and layout is
		// refreshed only when it becomes visible.
		if (itemView.Visible = isChecked)
		{
			SetMinimumSize();
			SetViewSplitPosition();
			List_ShowCurrentItem();
		}
		ShowLeftButtons();
	}

	/// <summary>
	/// Same routing as ShowBrowser: nextControl filters the items, shiftValues toggles the filter
	/// buttons, and a plain toggle saves the sizes before ShowFilters flips.
	/// </summary>
	private void ShowFilters(bool turn)
	{
		if (turn)
		{
			if (nextControl) {
				FilterItems("Filter", shiftValues);
				return;
			}
			if (shiftValues) {
				AppSettings.FilterButtons = !AppSettings.FilterButtons;
				FilterButtons(true);
				return;
			}
			GetThisCaseSizes();
			AppSettings.ShowFilters = !AppSettings.ShowFilters;
		}
		listView.ShowFilters(AppSettings.ShowFilters);
		SetViewSizes();
	}

	/// <summary>
	/// Each of these reads and writes the config slot for the current layout case; the main split
	/// uses case kind 0, width and item-view split use kind 1.
	/// </summary>
	private static int LastSavedSplit { get { return config.ThisSplits[ShowCase(0)]; } set { config.ThisSplits[ShowCase(0)] = value; } }
	private static int LastSavedWidth { get { return config.ThisWidths[ShowCase(1)]; } set { config.ThisWidths[ShowCase(1)] = value; } }
	private static int LastSavedIView { get { return config.ViewSplits[ShowCase(1)]; } set { config.ViewSplits[ShowCase(1)] = value; } }

	private static bool WillSetBestWidth { get { return AppSettings.ShowViewer && !(AppSettings.BestPaneWidth == ItemViewWidth); } }
	/// <summary>
	/// One bit of config.LeftButtons per kind-2 case.
	/// </summary>
	private static bool WithLeftButtons { get { return Common.HasBit(config.LeftButtons,ShowCase(2)); } set { config.LeftButtons = Common.SetBit(config.LeftButtons,ShowCase(2),value); } }

	/// <summary>
	/// Builds the slot index. Filters add 1 and ActionItems add 2 for kind 0 or 4 otherwise. For
	/// kinds 1 and 2, a shown viewer sets bit 2, and kind 1 adds 8 with NextSizesCase. Example with
	/// everything on: kind 0 gives 1+2=3, kind 1 gives 1|2+8+4=15, kind 2 gives 3+4=7.
	/// </summary>
	private static int ShowCase(int kind)
	{
		int n = (AppSettings.ShowFilters ? 1 : 0);
		if (kind != 0)
		{
			if (AppSettings.ShowViewer) n |= 2;
			if (config.NextSizesCase && (kind == 1)) n += 8;
		}
		if (AppSettings.ActionItems) n += (kind == 0 ? 2 : 4);
		return n;
	}

	/// <summary>
	/// Turning min size off needs no key, but turning it on needs shift. A plain call while min
	/// size is already off flips NextSizesCase instead, which moves width and item-view split to
	/// the +8 slots.
	/// </summary>
	private void TurnCurrentSize(bool shift)
	{
		GetThisCaseSizes();
		bool isChecked = !AppSettings.SetMinSize;
		if (shift || (isChecked == false))
		{
			AppSettings.SetMinSize = isChecked;
			DataIsSet("SetMinSize");
		}
		else Config.Current.NextSizesCase = !Config.Current.NextSizesCase;
		SetCurrentSize();
		SetViewSplitPosition();
	}

	private void GetThisCaseSizes()
	{
		// Width and main split are saved only outside min-size mode, so the forced minimum never
		// overwrites the user's sizes; the item-view split is saved always.
		if (!AppSettings.SetMinSize) {
			LastSavedWidth = Width;
			if (AppSettings.ShowViewer) LastSavedSplit = splitter.SplitPosition;
		}
		LastSavedIView = PartLine.GetSplitPosition(1);
	}

	private void SetViewSizes()
	{
		SetMinimumSize();
		SetMinItemPart();
		SetBestMinWidth();
		ShowLeftButtons();
	}

	private void SetCurrentSize()
	{
		if (readyFor)
		{
			int w = LastSavedWidth;
			// A saved width of 0 means none was stored for this case yet.
			if (AppSettings.SetMinSize || (w == 0))
				 SetMinimumWidth();
			else Width = w;
			SetItemSplitPosition();
		}
	}

	/// <summary>
	/// Picks the minimum form width in pixels from the viewer, filter and action settings and the
	/// tool size; the height is fixed at 555. Example: small tools, filters and viewer, no actions
	/// gives 735, or 727 with PrevWindows.
	/// </summary>
	private void SetMinimumSize()
	{
		int w;
		bool viewer = AppSettings.ShowViewer;
		bool actions = AppSettings.ActionItems;
		bool filter = AppSettings.ShowFilters;
		bool both = filter && viewer;
		if (Program.LargeTools)
		{
			int wPB, wA, wV, wF;
			if (Program.PrevWindows) { wPB =  792; wA =  602; wV =  587; wF =  527; }
			else { wPB =  796; wA =  606; wV =  596; wF =  492; }
			w = (both ? (actions ?  906 :  896) :
				(viewer ? (actions ? wPB : wPB) :
				(filter ? (actions ?  wA :  wV) : wF)));
		}
		else
		{
			w = (both ? (actions ? 800 : 735) :
				(viewer ? (actions ? 632 : 669) :
				(filter ? (actions ? 520 : 454) : 454)));
			if (Program.PrevWindows) w -= 8;
		}
		MinimumSize = new Size(w, 555);
		// Re-applied so the form width follows the new minimum or the saved width.
		SetCurrentSize();
	}

	/// <summary>
	/// Sets the splitter's minimum from filters, actions and tool size, 2 pixels less outside long
	/// item view, then re-applies the split. Example: small tools, no filters, actions gives 335,
	/// then 333.
	/// </summary>
	private static void SetMinItemPart()
	{
		int size;
		bool actions = AppSettings.ActionItems;
		bool filter = AppSettings.ShowFilters;
		int mA, mV, wFA;
		if (Program.PrevWindows) { mA =  586; mV =  570; wFA =  473; }
		else { mA =  588; mV =  578; wFA =  474; }
		size = Program.LargeTools
			? (filter ? (actions ?  mA :  mV) : (actions ? wFA : wFA))
			: (filter ? (actions ? 504 : 438) : (actions ?  335 :  372));
		if (!longItemView) size -= 2;
		splitter.MinSize = size;
		SetViewSplitPosition();
	}

	private static void SetItemSplitPosition()
	{
		if (readyFor) PartLine.SetSplitPosition(1, LastSavedIView);
	}

	private static void SetViewSplitPosition()
	{
		if (readyFor)
		{
			int saved = LastSavedSplit;
			Splitter split = splitter;
			// Falls back to MinSize in min-size mode, when nothing is saved, or when the saved
			// value is under the minimum: a saved 400 with MinSize 438 gives 438.
			split.SplitPosition = (AppSettings.SetMinSize || (saved == 0) || (saved < split.MinSize) ? split.MinSize : saved);
		}
	}

	/// <summary>
	/// Refreshes BestWidthIsSet and, when enabled or forced, shows the viewer width; returns
	/// whether it was shown.
	/// </summary>
	private bool ShowViewPartWidth(bool force)
	{
		if (readyFor && AppSettings.ShowViewer)
		{
			BestWidthIsSet = !WillSetBestWidth;
			if (AppSettings.ShowViewWidth || force)
			{
				ShowInfoItem("ViewWidth",ItemViewWidth,AppSettings.KeepBestWidth);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Client width of the item view minus the system's vertical scroll bar width.
	/// </summary>
	public static int ItemViewWidth { get { return itemView.ClientSize.Width - SystemInformation.VerticalScrollBarWidth; } }

	private static bool IsToSetBestWidth { get { return AppSettings.KeepBestWidth && WillSetBestWidth; } }

	/// <summary>
	/// MinimumSize and Width hide the base members so inSetWidth is raised during code-driven
	/// resizes and SplitterMoved ignores them. Calls made through a base-type reference bypass
	/// these.
	/// </summary>
	public new Size MinimumSize
	{
		get { return base.MinimumSize; }
		set
		{
			inSetWidth = true;
			base.MinimumSize = value;
			inSetWidth = false;
		}
	}

	public new int Width
	{
		get { return base.Width; }
		set
		{
			inSetWidth = true;
			base.Width = value;
			inSetWidth = false;
		}
	}

	private void SetMinimumWidth()
	{
		if (!readyFor) return;
		Splitter split = splitter;
		// view is how many pixels the splitter sits beyond its minimum.
		int view = (AppSettings.ShowViewer ? split.SplitPosition - split.MinSize : 0);
		if (view == 0)
		{
			Width = MinimumSize.Width;
			return;
		}
		// Example: SplitPosition 600 with MinSize 504 gives view 96, so the split goes to 504 and
		// the form loses 96 pixels.
		split.SplitPosition = split.MinSize;
		Width -= view;
	}

	private void SetBestMinWidth()
	{
		// Only for a case with no saved width, outside min-size mode, when KeepBestWidth is on and
		// the viewer is off its best width.
		if (!AppSettings.SetMinSize && IsToSetBestWidth && (LastSavedWidth == 0))
			SetBrowserWidth(false);
	}

	private void SetBrowserWidth(bool forSplitter = false)
	{
		if (AppSettings.ShowViewer)
		{
			int width = AppSettings.BestPaneWidth;
			// Positive offset means the viewer is narrower than BestPaneWidth.
			int offset = width - ItemViewWidth;
			if (offset != 0)
			{
				// For the splitter, or with Caps Lock on, the splitter absorbs the offset first
				// and the new sizes are saved.
				if (forSplitter || Console.CapsLock)
				{
					splitter.SplitPosition -= offset;
					GetThisCaseSizes();
				}
				// Recomputed because the splitter move may already have closed the gap.
				offset = width - ItemViewWidth;
				if (!forSplitter && (offset != 0))
				{
					int max;
					if (offset > 0)
					{
						max = Program.ScreenSX;
						if (max > Width)
						{
							// Grows only up to the screen width: best 500, viewer 450, form 900,
							// screen 920 gives 20 more pixels.
							Width += Math.Min(offset, max - Width);
							Common.TestBounds(this);
						}
					}
					else
					{
						max = MinimumSize.Width;
						if (Width > max)
							Width -= Math.Min(-offset, Width - max);
					}
					ShowViewPartWidth(true);
				}
			}
		}
	}

	private void SplitterMoved(object sender, SplitterEventArgs ea)
	{
		if (!inSetWidth)
			ShowViewPartWidth(false);
	}

	public static bool MayDeleteRows(int index)
	{
		return AppSettings.CanDeleteRows && config.DeleteForRows(index);
	}

	public static bool AskDeleteRows(int index, bool simple)
	{
		// simple picks the single-row question; with no prompt configured the deletion goes ahead.
		if (AppSettings.PromptDelete && config.PromptForRows(index))
			 return Common.AskFor(simple ? "DeleteRow" : "DeleteRows");
		else return true;
	}

	private static bool CanOpenPath(string filePath)
	{
		return !Common.IsEmpty(filePath) && (filePath.StartsWith("http://") || FileSystem.FileExists(filePath));
	}

	private static bool HasOpenItem { get { return SelectedItem is OpenDataItem; } }
	private static bool CanCopyItem { get { return CanPlayItem && SelectedItem.CanCopy; } }
	private static bool CanCopyToPlay { get { return CanCopyItem && config.ReadyToCopy(3); } }
	/// <summary>
	/// Playing needs an open item whose path can be opened; copying further needs the item's
	/// CanCopy, and copy-to-play also needs ReadyToCopy(3).
	/// </summary>
	private static bool CanPlayItem { get { return HasOpenItem && CanOpenPath(SelectedItem.OpenPath); } }
	private static bool CanOpenItem { get { DataItem dataItem = SelectedItem; return dataItem != null && dataItem.CanOpen; } }
	private static bool CanDeleteFile { get { return AppSettings.RemoveStuff && CanCopyItem; } }
	private static bool CanDeleteItem { get { return MayDeleteRows(currentGroup) && (SelectedItem != null); } }
	/// <summary>
	/// Needs shift with the menu control and an openable item; DontCopyPaths blocks this unless
	/// copySize is 0.
	/// </summary>
	private static bool IsToCopyPath { get { return shiftValues && menuControl && CanOpenItem && (!AppSettings.DontCopyPaths || (copySize == 0)); } }

	private static bool FilmHasSite { get { FilmBaseItem item = SelectedItem as FilmBaseItem; return (item != null) && item.HasSite; } }
	private static bool FilmHasClip { get { FilmBaseItem item = SelectedItem as FilmBaseItem; return (item != null) && item.HasClip; } }
	private static bool FilmHasLink { get { FilmBaseItem item = SelectedItem as FilmBaseItem; return (item != null) && item.HasLink; } }

	private static void CopyFileName()
	{
		VideoDataItem fileItem = currentFile;
		if (fileItem != null) CopyToClipboard(fileItem.File);
	}

	private static void CopyItemPath()
	{
		DataItem dataItem = SelectedItem;
		if (dataItem != null) CopyToClipboard(dataItem.OpenPath);
	}

	private static void CopyItemName(bool other)
	{
		DataItem dataItem = SelectedItem;
		if (dataItem != null)
		{
			string name = (other ? dataItem.NextName : dataItem.CopyName);
			// With Caps Lock the name is made a valid file name, and shift from a menu on an open
			// item appends the film's year.
			if (Console.CapsLock)
			{
				name = Paths.GetValidName(name);
				OpenDataItem item = dataItem as OpenDataItem;
				if (fromAnyMenu && Common.IsShift && (item != null))
					name = database.GetWithYear(name, item.FilmID, null);
			}
			CopyToClipboard(name);
		}
	}

	private static void CopyForItems() 
	{
		DataItem dataItem = SelectedItem;
		if (dataItem != null)
		{
			// Priority: path copy first, then the item's own copy when shift is off, then the name
			// when shift is on or copySize is 0, else a notice.
			if (IsToCopyPath) CopyItemPath();
			else if (!shiftValues && CanCopyItem) dataItem.Copy();
			else if (shiftValues || (copySize == 0)) CopyItemName(false);
			else ShowInfoItem("CannotCopy");
		}
	}

	public static void CopyFileItem(string filePath)
	{
		// kind 0 for no modifier, 1 for shift, 2 for shift with control.
		CopyFileItem(filePath, Common.IsShift ? (Common.IsControl ? 2 : 1) : 0, false);
	}

	private static void CopyFromList(MenuItemEx menuItem, bool playing)
	{
		string filePath = menuItem.HelpText;
		// Path copying wins; playing, no shift or the menu control give a file copy; only shift
		// alone gives kind 1.
		int kind = IsToCopyPath ? 2 : (playing || !shiftValues || menuControl ? 0 : 1);
		CopyFileItem(filePath, kind, playing);
	}
	
	private static void CopyFileItem(string filePath, int kind, bool playing)
	{
		if (filePath != null)
		{
			// 0 copies the file itself, or sends it to play; 2 copies the full path as text; any
			// other kind copies the bare name, so "D:\Films\A.mkv" gives "A".
			switch (kind)
			{
				case 0:
					StringCollection filePaths = Arrays.GetList(filePath);
					if (playing)
						CopyToPlay(filePaths);
					else Database.CopyPaths(filePaths);
					break;
				case 2:
					CopyToClipboard(filePath);
					break;
				default:
					CopyToClipboard(Path.GetFileNameWithoutExtension(filePath));
					break;
			}
		}
	}

	private static void CopyToPlay()
	{
		CopyToPlay(SelectedItem.CopyNames);
	}

	/// <summary>
	/// Removes entries from the given collection in place. Shift swaps the folders: the target
	/// becomes PlayingFolder and paths under CopiedPlaying are skipped; otherwise the target is
	/// PlayVideoFrom and paths under PlayingFolder are skipped.
	/// </summary>
	public static void CopyToPlay(StringCollection filePaths)
	{
		int count = Common.ItemsCount(filePaths);
		Config Config = Config.Current;
		if (count == 0) return;
		string playingFolder;
		string copiedFolder = Config.CopiedPlaying;
		string folderPath = Config.PlayingFolder;
		bool playAlter = Common.IsShift;
		if (!Config.ReadyToCopy(playAlter ? 2 : 3))
		{
			// The notice names the folder that is not ready with its volume in brackets.
			Common.ShowInfo("NoDiskReady", playAlter ? folderPath + Common.InSquareSet(Config.playingVolume) : copiedFolder + Common.InSquareSet(Config.copiedDVolume));
			return;
		}
		if (playAlter)
		{
			playingFolder = folderPath;
			folderPath = copiedFolder;
		}
		else playingFolder = Config.PlayVideoFrom;
		// Walks backwards so RemoveAt does not shift entries still to be visited. It drops paths
		// under the skip folder and paths already on the target's drive.
		for (int index = count - 1; index >= 0; index--)
		{
			string filePath = filePaths[index];
			if (Common.HasAsPrefix(filePath, folderPath) || (FileSystem.DriveLetter(playingFolder) == FileSystem.DriveLetter(filePath)))
			{
				filePaths.RemoveAt(index);
				count--;
			}
		}
		if (count == 0)
		{
			Common.ShowInfo("WillNotCopy");
			return;
		}
		string mediaPath, mediaName;
		long size = Database.GetMediaSize(filePaths, out mediaPath, out mediaName);
		if (size != 0)
		{
			// The question is skipped only when both folders match and either DontAskForCopy is
			// set or the command came from a menu. A single folder is shown as "…", otherwise the
			// count.
			if ((copiedFolder != playingFolder) || (!AppSettings.DontAskForCopy && !fromAnyMenu))
				if (!Common.AskFor("DoCopyFiles", (count == 1) && Directory.Exists(filePaths[0]) ? "…" : (object)count, Paths.GetAsSpecialName(playingFolder))) return;
			long sx = FileSystem.GetFreeSpace(playingFolder);
			// Bytes become whole mebibytes plus one before comparing with the free space:
			// 1610612736 bytes gives 1537.
			size = (size / (1024L*1024L)) + 1;
			if (size > sx)
			{
				InfoForm.ShowInfo(Strings.GetMessage("MinFreeSize", size, Common.Substring(playingFolder, 2), sx));
				return;
			}
			// The copy runs on another thread with the checked target folder and the remaining
			// paths.
			Threading.RunInThread(new ParameterizedThreadStart(CopyFiles), new CopyPaths(Paths.TestForFolder(playingFolder), filePaths));
		}
	}

	private static void RemoveCopyPaths()
	{
		StringCollection list = Common.FilesFromClipboard();
		if (!Common.IsEmpty(list))
		{
			// Clipboard files are removed from list 1 and the clipboard is cleared.
			FilesList filesList = GetFilesList(1);
			foreach (string filePath in list)
				filesList.RemoveFromList(filePath);
			Common.ClearClipboard();
			SetItemsCopyInfo();
		}

	}

	public static void AddToCopiedList(StringCollection filePaths)
	{
		foreach (string srcPath in filePaths)
			AddToCopiedList(srcPath, "");
	}

	/// <summary>
	/// Synchronized on a static method locks the type, so the copy thread and UI calls add one
	/// entry at a time.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public static void AddToCopiedList(string source, string target)
	{
		if (Paths.IsValidPath(source, true))
		{
			// The first character of target picks the list: null or a space- or '>'-prefixed
			// target gives 2, else an empty one 1, else 0. '>' also stores the volume as "AD", and
			// prefixed targets pass on only what follows the prefix.
			char prefix = Common.From(target);
			bool isAdded = (prefix == '>');
			bool isNext = ((prefix == ' ') || isAdded);
			int option = (target == null || isNext ? 2 : (Common.IsEmpty(target) ? 1 : 0));
			GetFilesList(option).AddToList(source,
				isNext ? Common.NextString(target) : target,
				isAdded ? "AD" : FileSystem.GetInVolume(source),
				config.ToReplaceItem(option)
			);
			// The status line is refreshed only for lists 1 and 2 when statusbar tips are off.
			if (!AppSettings.StatusbarTips && (option != 0))
				SetItemStateInfo();
		}
	}

	/// <summary>
	/// Runs on a worker thread. Paths for which config gives no target are skipped.
	/// </summary>
	private static void CopyFiles(object state)
	{
		CopyPaths item = (CopyPaths)state;
		bool start = true;
		foreach (string filePath in item.filePaths)
		{
			string copyPath = config.InPlayingFolder(filePath, item.targetFolder);
			if (Common.IsEmpty(copyPath)) continue;
			bool isFolder = Directory.Exists(filePath);
			// targetFolder and copiedName are shared with other threads, so they change only under
			// InTime.Sync; names after the first get "…" appended.
			Monitor.Enter(InTime.Sync);
			targetFolder = Path.GetDirectoryName(copyPath);
			// The task counts itself once, on its first file; the first concurrent task resets
			// copiedCount.
			if (start)
			{
				if (Interlocked.Increment(ref copyTasks) == 1)
					copiedCount = 0;
				start = false;
			}
			copiedName = Common.AddNext((isFolder ? filePath : Path.GetFileName(filePath)), copiedName != null ? "…" : null);
			Monitor.Exit(InTime.Sync);
			try
			{
				// Folders add the count Paths.CopyFolder returns. Files are copied only when the
				// target is missing, then recorded with their target in the copied list.
				if (isFolder) Interlocked.Add(ref copiedCount, Paths.CopyFolder(filePath, copyPath));
				else if (!File.Exists(copyPath))
				{
					if (Paths.CopyFile(filePath, copyPath))
						Interlocked.Increment(ref copiedCount);
					AddToCopiedList(filePath, copyPath);
				}
			}
			catch {}
		}
		// The last task to finish clears copiedName; a task that skipped every path never counted
		// itself and touches nothing.
		if (!start && (Interlocked.Decrement(ref copyTasks) == 0))
		{
			Monitor.Enter(InTime.Sync);
			copiedName = null;
			Monitor.Exit(InTime.Sync);
		}
	}

	private void DeleteFiles()
	{
		if (SyncCurrentItems() && CanDeleteFile)
		{
			SelectedItem.Delete();
			SelectedItem_Update();
		}
	}

	private void DeleteItems()
	{
		if (SyncCurrentItems() && CanDeleteItem)
		{
			DataItem dataItem = SelectedItem;
			if ((dataItem != null) && AskDeleteRows(currentGroup, dataItem.Ordinal))
			{
				VideoDatabase Database = database;
				bool isPerson = (dataItem is PersonDataItem);
				// The film item is looked up before Remove, while the row still exists, and reset
				// once the tables are updated.
				DataItem playItem = ((dataItem is FilmDataItem) ? null : Database.GetFilmItem(dataItem));
				RemoveFromHistory(dataItem);
				UpdateHistoryList();
				dataItem.Remove();
				Database.UpdateTables();
				if (isPerson) RecentPersons();
				if (playItem != null) playItem.Reset();
			}
		}
	}

	private void SelectedItem_Update()
	{
		DataItem dataItem = SelectedItem;
		if (dataItem != null)
		{
			// The image flag is raised before Update.
			Database.RefreshImageFile = true;
			dataItem.Update();
			SelectedItem_Changed();
		}
	}

	private void SelectedItem_Changed()
	{
		DataItem dataItem = SelectedItem;
		if (dataItem != null)
		{
			currentItem = dataItem;
			viewList.ResetDataItem(0);
			List_ShowCurrentItem();
			SetItemStateInfo();
		}
	}

	private void FileSystem_Changed(string folder)
	{
		// A null folder reports the watch state only. Otherwise a refresh is flagged for the
		// current item when the folder is a database folder, a playing folder while copiedCount
		// (read atomically by adding zero) is negative, or the item's own folder.
		if (folder == null)
			 FilesWatching(1);
		else
		{
			DataItem dataItem = CurrentItem;
			if (dataItem != null)
			{
				if (database.GetFolders(true).Contains(folder) ||
					((Interlocked.Add(ref copiedCount, 0) < 0) && config.IsPlayingFolder(folder)) ||
					Common.SameNames(Path.GetDirectoryName(dataItem.OpenPath), folder))
						resfreshItem = true;
			}
		}
	}

	/// <summary>
	/// Bit 0 of items goes to FileSystem.Reset, bit 1 refreshes the items, bit 2 asks to extend the
	/// folders even when the result is not 1. Returns true after extending, otherwise only when
	/// data is ready and the reset changed something.
	/// </summary>
	public bool ResetFileSystem(int items)
	{
		VideoDatabase db = database;
		if (!prepared) return false;
		if (AllowDrop) Thread.Sleep(222);
		int result = FileSystem.Reset(Common.HasBit(items,0));
		config.ResetPlayingFolders();
		bool ready = IsDataReady;
		// Extending also needs Caps Lock or AppConfig.ExtendFolders.
		bool extend = ready && ((result == 1) || Common.HasBit(items,2)) && (Console.CapsLock || AppConfig.ExtendFolders);
		if (result != 0)
		{
			if (ready)
			{
				if (result == 1)
				{
					db.SetDataFolders();
					DataItem.IsChanged = DateTime.Now;
				}
				if (Common.HasBit(items,1))
					RefreshItems(true);
			}
			// Kind 3 skips the refresh in FilesWatching, because DataItem_RefreshUpdated runs
			// after ExtendFolders below.
			FilesWatching(extend ? 3 : 2);
		}
		if (extend)
		{
			db.ExtendFolders();
			DataItem_RefreshUpdated();
			return true;
		}
		else return ready && (result != 0);
	}

	private void ToggleLastShown()
	{
		int group = currentGroup;
		Config Config = Config.Current;
		byte config = Config.InLastLists;
		// One bit per group in InLastLists.
		bool enable = !Common.HasBit(config, group);
		Config.InLastLists = Common.SetBit(config, group, enable);
		ShowInfoItem("LastShown", enable, AppSettings.InLastCount);
		SetItemsListInfo();
	}

	private void FilesWatching(int kind)
	{
		bool watching = FileSystem.Watching;
		// Kind 0 flips watching; kinds 1 to 3 report it, with a "FileSystem" prefix above 1, and
		// refresh the items except for kind 3.
		if (kind == 0)
			 FileSystem.Watching = !watching;
		else
		{
			if (kind != 3)
				DataItem_RefreshUpdated();
			if (AllowDrop)
			{
				string info = Strings.GetForInfo("WatchThem", watching, FileSystem.DriveLetters);
				if (!AppSettings.StatusbarTips)
					infoLine.SetTipText("Time", info);
				ShowInfoText(Common.ForName(kind > 1 ? Strings.GetForInfo("FileSystem") : null, info));
			}
		}
	}

	private void SwitchFGenre()
	{
		SyncCurrentItems();
		int index = filmsFilter.Genre;
		FilmDataItem item = currentFilm;
		if ((index > 0) && (item != null))
		{
			// Genre n toggles bit n-1 in both the item and its row: genre 3 XORs with 4.
			item.DataRow["Genres"] = item.Genres = (item.Genres ^ (1 << (index-1)));
			List_ShowCurrentItem();
		}
	}

	public void SwitchIsSeen(bool edit)
	{
		// InIsSeen stays set while the seen state changes.
		InIsSeen = true;
		SyncCurrentItems();
		FilmDataItem item = currentFilm;
		// An edit request, or an existing seen record, opens the seen editor; otherwise the film's
		// IsSeen flag just flips.
		if (edit || (currentSeen != null))
			SetHaveSeenItem(false);
		else
		{
			item.IsSeen = !item.IsSeen;
			List_ShowCurrentItem();
		}
		InIsSeen = false;
	}

	private void SwitchPersonInFilm(int personID, int inRole = 0)
	{
		if (SyncCurrentItems() && (movieID > 0) && (personID > 0))
		{
			// An unset role becomes 3 with shift, else 1.
			if (inRole == 0) inRole = (Common.IsShift ? 3 : 1);
			database.SwitchPerson(movieID, personID, inRole);
			filmsList.UpdateItem(false);
			himenList.UpdateItem(false);
		}
	}

	private void FindNewCover()
	{
		// Passed by ref so the dialog's filter and folder are kept in config.
		string path = GetOpenFilePath(ref config.ImageFilterIndex, ref config.CoverFolderIn);
		if ((path != null) && currentFilm.SetAsCover(path))
			SelectedItem_Update();
	}

	private void AutoSetCover()
	{
		if (!SyncCurrentItems()) return;
		// A film without a cover tries the automatic cover first, then a notice and the file
		// dialog.
		if (CanSetCover)
		{
			if (currentFilm.AutoAddCover())
				 SelectedItem_Update();
			else { ShowInfoItem("NoCoverFile"); FindNewCover(); }
			return;
		}
		Config Config = Config.Current;
		DataItem dataItem = SelectedItem;
		string dataPath = dataItem.Image;
		FilmDataItem filmItem = dataItem as FilmDataItem;
		HumenBaseItem humenItem = dataItem as HumenBaseItem;
		bool dataHumen = (humenItem != null);
		if (!Database.IsEmptyImage(dataPath) && (dataHumen || (filmItem != null)))
		{
			// Otherwise an existing film or person image is exported, named from SafeName with the
			// image's extension, into the last folder used for its kind or else PictureFolder.
			string fileName = dataItem.SafeName + Path.GetExtension(dataPath);
			string folder = dataHumen ? Config.PhotoImagesEx : Config.CoverImagesEx;
			folder = Common.IfEmpty(folder, Config.PictureFolder);
			string path = Path.Combine(folder, fileName);
			bool saveData;
			// Caps Lock inverts ExportImages: with it on, Caps Lock makes a plain file copy.
			ShowInfoData(null, "ExportImages", saveData = AppSettings.ExportImages ^ Console.CapsLock);
			if ((path = GetSaveFilePath(path, Config.ImageFilterIndex)) != null)
			{
				folder = Path.GetDirectoryName(path);
				if (dataHumen)
					 Config.PhotoImagesEx = folder;
				else Config.CoverImagesEx = folder;
				bool done;
				if (saveData)
				{
					done = ((path = database.SaveImage(folder, Path.GetFileNameWithoutExtension(path),
						dataItem.NextName, dataHumen ? "Photos" : "Covers", dataHumen ? humenItem.PhotoID : filmItem.CoverID, new SaveAsImage(Database.SaveImage))) != null);
				}
				else done = Paths.CopyFile(dataPath, path);
				if (done)
				{
					ShowInfoItem(saveData ? "IsSaved" : "IsCopied",Path.GetFileName(path));
					// On success the target folder is put on the clipboard.
					Common.SetToClipboard(folder);
				}
			}
		}
	}

	private static bool CanToImport { get { DataItem item = SelectedItem; return (item != null) && item.HasToImport; } }
	private static bool CanToExport { get { DataItem item = SelectedItem; return (item != null) && item.HasToExport; } }
	private static bool CanSetCover { get { FilmDataItem item = currentFilm; return (item != null) && (item.CoverID == 0); } }

	private void ExportItemData()
	{
		if (SyncCurrentItems() && CanToExport)
		{
			SelectedItem.ExportData();
			SelectedItem_Changed();
		}
	}

	private void ImportItemData()
	{
		if (SyncCurrentItems() && CanToImport)
		{
			SelectedItem.ImportData();
			SelectedItem_Changed();
		}
	}

	private void DataItem_RefreshUpdated()
	{
		// Resets the films list's slot 1, then updates the selected item or redraws the current
		// one, and lets an active BaseForm update its view.
		filmsList.ResetDataItem(1);
		if (CurrentIsSelected)
			 SelectedItem_Update();
		else List_ShowCurrentItem();
		BaseForm base_ = ActiveForm as BaseForm;
		if (base_ != null)
			base_.UpdateView(null);
	}

	public void EditCurrent(bool showCards)
	{
		EditItem(CurrentItem, showCards);
		List_ShowCurrentItem();
	}

	public void EditSelected(bool showCards)
	{
		EditItem(SelectedItem, showCards);
		List_ShowCurrentItem();
	}

	public void EditItem(DataItem dataItem, bool showCards)
	{
		if (dataItem != null)
		{
			// An item that is not the selected current one is activated and selected first.
			if (!CurrentIsSelected)
			{
				ActivateTheItem(dataItem);
				List_ShowSelectedItem(dataItem, false, false);
			}
			if (!showCards)
			{
				string form = null;
				bool shift = Common.IsShift;
				bool control = Common.IsControl;
				// other is true for alternative mode with shift or control, or for shift from a
				// menu or key.
				bool other = (alternative && (shift || control)) || (shift && (fromAnyMenu || hasKey));
				if (CurrentListIsFSeen) SetHaveSeenItem(false);
				if (CurrentListIsHimen) form = other ? "SetHimanInfo" : "SetHimanPlus";
				if (CurrentListIsFDone) form = other ? "SetActionInfo" : "SetActionName";
				if (CurrentListIsMovie)
				{
					if (alternative)
					{
						if (control) { SetFilmNames(movieID, null, !Console.CapsLock); return; }
						else form = other ? "SetMovieInfo" : "SetMoviePlus";
					}
					else SetHaveSeenItem(false);
				}
				if (CurrentListIsVideo)
				{
					VideoDataItem fileItem = currentFile;
					// For a video from a menu with control: a missing file opens the cards;
					// otherwise, after a question that can be turned off, the video info is
					// corrected and the result shown.
					if (fromAnyMenu && control)
					{
						if (Program.FileNotExists(fileItem.OpenPath))
							{ ShowCards(dataItem); return; }
						if (Common.WithDont("CorrectIt","DontAskCorrect",shift))
							ShowInfoItem("Corrected",(resfreshItem = database.CorrectVideoInfo(fileItem,shift,1)));
						return;
					}
					if (alternative)
					{
						form = shift ? "SetVideoInfo" : (control ? "SetSoundType" : "SetVideoPlus");
					}
					else
					{
						// Shift opens SetVideoPlus only when control differs from fromToolBar;
						// otherwise the file's path name is changed.
						if (shift && (control != fromToolBar))
							form = "SetVideoPlus"; else
						ChangePathName(fileItem);
					}
				}
				if (form != null)
					((SetDataForm)GetForm(form)).ShowForItem(dataItem);
				return;
			}
			// Before cards are shown, the FDone and FSeen lists switch to the Films list.
			if (CurrentListIsFDone || CurrentListIsFSeen) SetItems("Films");
		}
		ShowCards(dataItem);
	}

	//----------------------------------------------

}
