using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

/// <summary>
/// Программный главный класс клиентских программ "Я смотрел"
/// </summary>
partial class MainForm : MainBase
{
#region Обновление

	/// <summary>
	/// Обновить сведения о текущих элементах
	/// </summary>
	static void SetItemStateInfo()
	{
		if (!TheForm.AllowDrop) return;
		InfoLine bar = infoLine;
		string tip = null;
		string text = null;
		DataItem item = currentItem, next;
		VideoDataItem video = currentFile;
		// Действия в списках
		if (AppSettings.ListItemParts)
		{
			if ((next = SelectedItem) != null)
			{
				if (CanPlayItem) { text += cPlay; tip = Common.AddNext(tip, sPlay); }
				if (FilmHasClip) { text += cClip; tip = Common.AddNext(tip, sClip); }
				if (FilmHasLink) { text += cLink; tip = Common.AddNext(tip, sLink); }
				if (next.NotEmptyIn("SiteUrl")) { text += cSite; tip = Common.AddNext(tip, sSite); }
				if (CanToImport) { text += cImpt; tip = Common.AddNext(tip, sImpt); }
				if (CanToExport) { text += cExpt; tip = Common.AddNext(tip, sExpt); }
				if (!AppSettings.ShowVideoPlus && video != null && video.UniqueItem) text += '!';
				tip = Common.Spaced(sPlus, tip);
			}
			if (AppSettings.StatusbarTips && video != null) tip = tHave;
			bar.SetTipText("Plus", tip);
			bar.SetText("Plus", text);
		}
		// История операций
		if (AppSettings.ItemInHistory)
		{
			tip = null;
			if (AppSettings.StatusbarTips) tip = tItem;
			else if (AppSettings.InHistorySets)
			{
				GetHistoryMenu();
				bool lastnull = Common.IsEmpty(nextItem);
				if (!lastnull && !Common.IsEmpty(prevItem))
				{
					// The dot marks the direction of the next click: forward when moves are
					// reflected or no position is set, otherwise backward.
					if (reflectMove || historyIndex < 0) nextItem += " ·";
					else prevItem += " ·";
				}
				else if (AppSettings.HistoryInGroup && AppSettings.ShowViewer && item != null)
				{
					// When there is no next name, the previous one moves into its place, and the
					// group name takes the previous slot.
					if (lastnull) nextItem = prevItem;
					prevItem = FileStrings.GetItemPart("MainTool", item.GroupName) + '.';
				}
				tip = Common.NextSet(prevItem, nextItem);
			}
			bar.SetTipText("Item", tip);
			// Индекс при перемещениях и число элементов в текущей группе
			int shown, count;
			int records = GetInHistoryGroup(out shown, out count);
			// Text is empty when the history or the group count is zero. The "shown : records"
			// form appears only when the current item is in history and the position differs from
			// the totals.
			text = (count == 0 || records == 0) ? null :
				(historyList.Contains(item) && shown != 0 && (records != shown || records != count) ?
					String.Format("{0} : {1}", shown, records) : records.ToString());
			if (lockHistory) text = Common.Spaced(text, "!");
			bar.SetText("Item", text);
		}
		toolLine.EnableButton("Play", CanPlayItem || (item != null && item.CanOpen));
		// Информация о состояниях
		string iLang, iTime, iDate;
		if (AppSettings.StatusbarTips)
		{
			tip = tInfo;
			int iIndex = 0;
			iLang = tLang;
			iTime = tTime;
			iDate = tDate;
			// The loop skips 3 lines, or 4 when there is a current video. iIndex then points at
			// the start of the line that comes next.
			for (int index = video == null ? 3 : 4; index != 0; --index)
				iIndex = tip.IndexOf('\n', iIndex) + 1;
			// This removes that single line along with its newline. The tip text must have at
			// least that many lines.
			text = tip.Remove(iIndex, tip.IndexOf('\n', iIndex) - iIndex + 1);
		}
		else
		{
			text = null;
			iLang = null;
			int cases = config.ShowFilesCase;
			iDate = FileStrings.GetItemPart("FilesMenu",
				cases == 0 ? "ToBeShown" : cases == 1 ? "Clipboard" : "WereShown");
			if (AppSettings.LastFileInTip)
				iDate = Common.NextSet(iDate, GetFilesList(cases).LastItem);
			iTime = Strings.GetForInfo("WatchThem", FileSystem.Watching, FileSystem.DriveLetters);
		}
		bar.SetTipText("Text", text);
		bar.SetTipText("Lang", iLang);
		bar.SetTipText("Time", iTime);
		bar.SetTipText("Date", iDate);
		SetInfoLineShows();
	}

	/// <summary>
	/// Обновить сведения о клипбоардовских файлах
	/// </summary>
	static void SetItemsCopyInfo()
	{
		StringCollection files = Common.FilesFromClipboard();
		int count = Common.ItemsCount(files);
		string tip = null, info, text = null;
		if (count != 0)
		{
			if (SetCopySize || copySize != 0)
			{
				string extensions;
				long size = Database.GetMediaSize(files, out info, out extensions);
				if (SetCopySize)				// Общий размер выбранных файлов
				{
					// SetCopySize is a one-shot request. Later calls only check whether the total
					// size has changed.
					SetCopySize = false;
					copySize = size;
					tip = Common.ForNext(count, MediaFileItem.GetSizeInGB(size));
					info = Common.Spaced(info, extensions);
					text = Common.ForNext(count, info);
					foreach (string name in files) tip = Common.NextSet(tip, Path.GetFileName(name));
					ShowInfoItem("IsCopied", info);
				}
				else if (copySize == size)
				{
					// When the size is unchanged, the function returns early and leaves the panel
					// as it is.
					return;
				}
			}
		}
		else copySize = 0;
		// The panel is redrawn only when the tip changes.
		if (copyHelp != tip)
		{
			infoLine.SetText("Info", text);
			infoLine.SetTipText("Info", copyHelp = tip);
		}
	}

	/// <summary>
	/// Обработать щелчок в полосе состояний
	/// </summary>
	void StatusBar_Clicked(object state)
	{
		string command = null;
		// The modifier keys are read before ClearAltKey, which would otherwise change what this
		// handler sees.
		bool isAlt = Common.IsAlt, isShift = Common.IsShift, isControl = Common.IsControl,
			expLists = isControl ? false : isShift, doFilms = isControl && !isShift,
			bothKeys = isControl && isShift, filmVideo = CurrentListIsVideo;
		ClearAltKey();
		switch (((StatusBarPanel)state).Name)
		{
		  case "Text":				// Подсказки списков и ширина просмотра
			if (isAlt)
			{
				if (expLists) command = "ListItemsTips";
				else if (doFilms) command = "ListItemsPlus";
				else ListsItemsTips(false);
			}
			else if (bothKeys) command = filmVideo ? "ShowVideoPlus" : "ListItemsHelp";
			else if (expLists) command = "KeepBestWidth";
			else if (doFilms) command = "ShowViewWidth";
			else ShowViewPartWidth(false);
			break;
		  case "Plus":				// Дополнительные действия
			if (expLists) CollectVideoItem();
			break;
		  case "List":				// Показ и обновление списка
			if (Common.IsNone) ShutView();
			else
			{
				if (bothKeys) RefreshItems(true);
				else if (filmVideo && !isAlt) command = expLists ? "ShowVideoPlus" : "FilmTitleInVideo";
			}
			break;
		  case "Item":				// Ссылки перехода по истории
			if (isAlt && expLists)
			{
				if (historyIndex == -1) AddToHistory(null);
				else RemoveFromHistory(CurrentItem);
				UpdateHistoryList();
			}
			else if (isAlt) { if (isControl) ClearHistoryList(true); else command = "SortHistoryMenu"; }
			else if (doFilms) { lockHistory = !lockHistory; SetItemStateInfo(); return; }
			else
			{
				if (expLists && AppSettings.KeepForHistory)
				{
					reflectMove = !reflectMove;
					// Once the direction is flipped, expLists is cleared, so the move that follows
					// goes back rather than forward.
					expLists = false;
				}
				// Both keys give 3, which jumps to the start or the end. Shift gives 1 (forward),
				// and no key gives -1 (back).
				MoveInHistory(bothKeys ? 3 : expLists ? 1 : -1, true);
			}
			break;
		  case "Info":				// Скопированные файлы
			if (doFilms) RemoveCopyPaths();
			if (!isControl) ShowFilesList(1, false);
			break;
		  case "Lang":				// Экранная клавиатура
			if (bothKeys) Program.StartProcess(AppSettings.OnScreenKeys, null);
			break;
		  case "Time":				// Активность изображений и цветовой палитры
			if (isAlt) PrepareImageIn(2);
			else
			{
				if (bothKeys) FilesWatching(0);
				else if (doFilms) command = "BlackMode";
				else if (expLists) command = "StatusbarTips";
			}
			break;
		  case "Date":				// Списки файлов
			if (isShift || isControl) ShowFilesList();
			else ShowFilesList(isAlt ? 3 : config.ShowFilesCase, false);
			break;
		}
		ToggleData(command);
	}

	/// <summary>
	/// Текст текущего информационного состояния
	/// </summary>
	internal override string StatusText
	{
		get
		{
			return infoLine.Text;
		}
		set
		{
			ShowInStatusPanel(true, value);
		}
	}

	/// <summary>
	/// Установить полный текст неполного показа
	/// </summary>
	internal override string FullStatusText
	{
		set
		{
			ShowInStatusPanel(false, value);
		}
	}

	/// <summary>
	/// Обновить полный текст неполного показа
	/// </summary>
	static void ShowFullText()
	{
		if (fullText != null) ShowInStatusPanel(false, fullText);
	}

	/// <summary>
	/// Показать в строке состояния
	/// </summary>
	/// <param name="show">показать панели вывода</param>
	/// <param name="text">отображаемый текст</param>
	static void ShowInStatusPanel(bool show, string text)
	{
		// TemporarySpan counts half-seconds. A value of 4 gives 2000 ms.
		int spanBetween = 500 * AppSettings.TemporarySpan;
		if (!Common.IsEmpty(lastShown) &&
		  Convert.ToInt32((DateTime.Now - lastShown).TotalMilliseconds) < spanBetween)
		{
			if (!show)
			{
				fullText = text;
				InTime.SetToCall(new EventCallback(ShowFullText), spanBetween);
				return;
			}
			SetShowCurrent(spanBetween);
			return;
		}
		InfoLine statusBar = infoLine;
		if (statusBar.ShowPanels != show) statusBar.ShowPanels = show;
		statusBar.Text = text;
		// After a new message is shown, it stays for twice the span, so 4 gives 4000 ms.
		spanBetween <<= 1;
		if (show) SetShowCurrent(spanBetween);
	}

	/// <summary>
	/// Имя текущего выбранного элемента
	/// </summary>
	internal override string CurrentInfo
	{
		get
		{
			return AppSettings.CurrentInfo && SelectedItem != null ?
				viewList.SelectedItem.ToolTipText : null;
		}
	}

#endregion

#region Список элементов

	/// <summary>
	/// Текущее имя активного списка
	/// </summary>
	public string CurrentList
	{
		get
		{
			return currentList;
		}
		set
		{
			// Setting the same list again does nothing.
			if (currentList != value) ActivateItems(value);
		}
	}

	/// <summary>
	/// Сделать выбранный элемент видимым
	/// </summary>
	void EnsureVisible()
	{
		if (viewList != null)
		{
			viewList.EnsureVisible();
			SetReturnFocus();
		}
	}

	/// <summary>
	/// Отобразить элементы текущего списка
	/// </summary>
	/// <param name="name">текущее имя списка</param>
	public void ActivateItems(string name)
	{
		ItemList itemList = listView;
		ViewList viewList = MainForm.viewList;
		if (currentList != name)
		{
			SetShowCurrent(100);
			currentGroup = GroupIndex(name);
			toolLine.SetPushed(name, "Lists");
			itemList.Activate(currentList = name);

			ContextMenu more1, more2;
			menuS = MainForm.viewList = itemList.ViewList;
			showList = itemList.ShowList;
			SetItemStateInfo();
			SetItemsListInfo();
			SetPushedGroup();
			ShowButtons();
			if (CurrentListIsVideo) { more1 = null; more2 = null; }
			else if (CurrentListIsHimen) { more1 = himenView; more2 = himenView; }
			else if (CurrentListIsFimen) { more1 = fimenView; more2 = fimenView; }
			else { more1 = filmsView; more2 = showsMenu; }
			toolLine.SetPlusMenu("Opens", more2, more1);
		}
		else if (viewList.HasItems)
		{
			if (alternative && fromToolBar)
			{
				// Обработка загрузки последних элементов списка
				Common.SetWaitCursor();
				byte cases = config.LastItems[currentGroup];
				// Shift, or last-items mode without Control, resets the list. It shows the last
				// items only when bit 0x80 is set and the list was last shown that way.
				if (shiftValues || (viewList.LastCases && !withControl))
				{
					skipFilters = shiftValues;
					if ((cases & 0x80) == 0 || shiftValues || !viewList.LastShown)
						viewList.ResetItems();
					else viewList.ShowLastItems((byte)(cases & 192));
				}
				else
				{
					if (withControl)
					{
						int count = viewList.ItemsCount;
						// The cap is 0x3f * 4 = 252, the most that six bits can hold after the
						// shift by 2.
						if (count > 0x3f * 4) count = 0x3f * 4;
						// The high two bits of cases are kept, and the low six hold the item count
						// divided by 4. 100 items are stored as 25.
						cases = (byte)((cases & 192) | (count >> 2));
					}
					viewList.ShowLastItems(cases);
				}
			}
			else if (HasBothItems && !CurrentIsSelected)
			{
				string groupSels = SelectedItem.GroupName;
				string groupCurs = currentItem.GroupName;
				bool sameGroup = groupCurs == name;
				// When the groups differ and one of them is this list, the current item is
				// activated if it belongs here. Otherwise the Control key decides.
				if ((groupCurs != groupSels) && (sameGroup || groupSels == name) ?
					sameGroup : withControl)
					ActivateCurrent();
				else List_ShowSelectedItem();
			}
			EnsureVisible();
		}
	}

	/// <summary>
	/// Активизировать текущий элемент
	/// </summary>
	void ActivateCurrent()
	{
		ActivateTheItem(CurrentItem);
	}

	/// <summary>
	/// Синхронизировать текущие сведения с выбранными
	/// </summary>
	/// <returns>индикатор переключения</returns>
	bool SyncCurrentItems()
	{
		return SyncCurrentItems(false);
	}

	/// <summary>
	/// Синхронизировать текущие сведения с выбранными
	/// </summary>
	/// <param name="play">индикатор запуска</param>
	/// <returns>индикатор переключения</returns>
	bool SyncCurrentItems(bool play)
	{
		// Nothing needs syncing when there are not two items or they are already the same. This
		// returns true.
		if (!HasBothItems || CurrentIsSelected) return true;
		DataItem selItem = SelectedItem, curItem = currentItem;
		if (!play && selItem.GroupName != curItem.GroupName)
		{
			List_ShowSelectedItem();
			return false;
		}
		bool canOpenCur = curItem.CanOpen, canOpenSel = selItem.CanOpen;
		// The selected item is used when opened from a menu, or when playing and only the selected
		// item can be opened. Otherwise the current item is used.
		DataItem test = fromAnyMenu || (play && canOpenSel != false && !canOpenCur) ? selItem : curItem;
		if (ActivateTheItem(test) == 0)
		{
			// The current item is kept when it can be opened and the selected one cannot.
			if (play && !canOpenSel) { if (canOpenCur) return true; }
			ActivateTheItem(selItem);
		}
		// The result is true only when playing and exactly one of the two items can be opened.
		return play && canOpenSel ^ canOpenCur;
	}

	/// <summary>
	/// Установить всплывающую подсказку в пункт списка
	/// </summary>
	/// <param name="dataItem">текущий выбранный в данный момент</param>
	public static string InListTip(DataItem dataItem)
	{
		return GetViewList(dataItem.GroupName).GetToolTip(dataItem);
	}

	/// <summary>
	/// Активизировать выбранный в данный момент
	/// </summary>
	/// <param name="dataItem">текущий выбранный в данный момент</param>
	public int ActivateTheItem(DataItem dataItem)
	{
		int index = 0;
		if (dataItem != null)
		{
			string groupName = dataItem.GroupName;
			ViewList viewList = GetViewList(groupName);
			// The list switches only when the item was found, which gives a non-zero index.
			if ((index = viewList.SelectItem(dataItem.ItemID, true)) != 0)
			  if (currentList != groupName) ActivateItems(groupName);
		}
		return index;
	}

#endregion

#region История просмотров

	/// <summary>
	/// Дополнить настройки клиентских программ перед сохранением
	/// </summary>
	protected override void ForPreferences()
	{
		Config config = Config.Current;
		LastMoviedCount();
		GetThisCaseSizes();
		config.DatabaseItems = config.DatabasePath;
		if (setSpecial != null) config.RecentChars = setSpecial.RecentChars;
		Options.SetInt32("LeftSplitter", PartLine.GetSplitPosition(0));
		Options.SetInt32("ViewSplitter", PartLine.GetSplitPosition(1));
		// Запись последних параметров начального окна
		StringCollection outs = inExiting ? new StringCollection() : null;
		for (int group = 0; group < 6; ++group)
		{
			ViewList viewList = listViews[group];
			config.InColumns[group] = viewList.InColumns;
			config.InFilters[group] = viewList.FilterSet;
			config.LastItemIDs[group] = viewList.SelectedItemID;
			if (outs != null)
			{
				string lasts = "";
				byte cases = config.LastItems[group];
				if (Common.HasBit(config.InLastLists, group) || (config.FromRecent && (cases & 0x80) != 0))
				{
					int index;
					ArrayList viewItems = viewList.GetItemList(out index);
					int counts = viewItems.Count, lastCount = Math.Min(counts,
						Common.HasBit(config.InLastLists, group) ? AppSettings.InLastCount : (cases & 0x3f) << 2);
					// Nothing is written when the window already covers the whole list. An empty
					// string is then added for the group, so each group still has one line.
					if (lastCount < viewList.TotalCount)
					{
						// The saved window is centred on the selected index. With 50 items, 20 to
						// keep and index 30, it starts at 20.
						int first = index < lastCount ? 0 : index - lastCount / 2;
						// The window is shifted back so it never runs past the end. With index 45
						// it would start at 35, which becomes 30.
						if (first + lastCount > counts) first = counts - lastCount;
						for (int count = 0; count < lastCount; ++count)
							lasts = Common.Spaced(lasts, viewItems[first + count]);
					}
				}
				outs.Add(lasts);
			}
		}
		if (outs != null) Files.WriteLines(Paths.GetInnerPath("OnStart.mvi"), outs);
		listView.GetFreePageIndices(config.FreeIndices);
		config.ShowInBottom = listView.FreePageVisibles;
		FilmsFilter setFilter = filmsFilter;
		config.ForWholeWords = setFilter.WWords;
		config.SecondRatings = setFilter.Second;
		config.PremiereDates = setFilter.PDates;
		config.ForDeathDates = himenFilter.DDates;
		int current = currentGroup;
		if (current == 2 && personID > 0 && AppSettings.ShowLastCover)
		{
			int[] ids = (int[])(object)database.GetPersonFilms(personID, 1);
			int count = ids.Length;
			if (count != 0)
			{
				string cover = database.GetFilmItem(ids[Randoms.NextExclude(count)]).Cover;
			}
		}
		if (Database.LastCoverPath != null)
			config.LastCoverPath = Database.LastCoverPath;
		// Only groups 0–2 are saved as the start group. Any other group saves as 0.
		config.CurrentGroup = current > 2 ? (byte)0 : (byte)current;
		int[] lists = config.HistoryIDs;
		int size = lists.Length;
		// This clears the stored IDs first, so slots not reached by the loop stay zero.
		Arrays.Clear(lists);
		// The walk runs from the newest history entry to the oldest, matching the backward fill of
		// the array.
		for (int index = LastInHistory; index >= 0; --index)
		{
			DataItem dataItem = GetInHistory(index);
			int itemID = dataItem.ItemID;
			int group = GroupIndex(dataItem.GroupName);
			// Only groups 0–2 with an ID below 2^30 − 1 are stored, because the group goes into
			// the top two bits. Group 1 with ID 5 gives 0x40000005.
			if (group < 3 && itemID < (1 << 30) - 1)
				if (--size >= 0) lists[size] = itemID | (group << 30);
				else break;
		}
	}

	/// <summary>
	/// Выдать последний индекс в истории
	/// </summary>
	static int LastInHistory
	{
		get
		{
			return historyList.Count - 1;
		}
	}

	/// <summary>
	/// Обновить историю операциями в полосе состояний
	/// </summary>
	static void UpdateHistoryList()
	{
		if (AppSettings.ItemInHistory) SetItemStateInfo();
	}

	/// <summary>
	/// Сохранить историю операций в предыдущем варианте
	/// </summary>
	static bool SaveHistoryList()
	{
		// Only histories with more than two entries are worth keeping as the previous copy.
		if (LastInHistory > 1)
		{
			historyPrev = (ArrayList)historyList.Clone();
			ShowInfoItem("InHistory", historyList.Count);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Восстановить историю операций из предыдущего варианта
	/// </summary>
	static bool PrevHistoryList()
	{
		if (!Common.IsEmpty(historyPrev))
		{
			// The position is found before the list is replaced, and it is -1 if the current item
			// is absent.
			historyIndex = historyPrev.IndexOf(CurrentItem);
			historyList = (ArrayList)historyPrev.Clone();
			ShowInfoItem("ToHistory", historyList.Count);
			UpdateHistoryList();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Очистить историю выборов и элементов
	/// </summary>
	/// <param name="next">не производить запись в истории</param>
	static void ClearHistoryList(bool next)
	{
		if (LastInHistory < 0) return;
		bool capsLock = Console.CapsLock;
		// Without Caps Lock, a history of two entries or fewer is not saved. If an earlier saved
		// copy exists, it is restored instead of clearing.
		if (next && !capsLock && !SaveHistoryList() && PrevHistoryList()) return;
		DataItem item = CurrentItem;
		// With Caps Lock, only entries from the current item's group are removed.
		if (next && capsLock && item != null) RemoveFromHistory(item.GroupName);
		else
		{
			historyList.Clear();
			historyIndex = -1;
		}
		if (next)
		{
			if (!capsLock)
			{
				// After clearing, the selections in the other lists are added back, and then the
				// current item is added last.
				if (himenList.SelectedIndex > 0) AddToHistory(himenList.SelectedDataItem);
				if (videoList.SelectedIndex > 0) AddToHistory(videoList.SelectedDataItem);
				if (filmsList.SelectedIndex > 0) AddToHistory(filmsList.SelectedDataItem);
			}
			AddToHistory(null);
		}
		else historyPrev = null;
		UpdateHistoryList();
	}

	/// <summary>
	/// Выдать данные в истории
	/// </summary>
	static DataItem GetInHistory(int index)
	{
		return (DataItem)historyList[index];
	}

	/// <summary>
	/// Удалить строку в истории из группы
	/// </summary>
	/// <param name="item">выбранный элемент</param>
	static void RemoveFromHistory(DataItem item)
	{
		RemoveFromHistory(historyList.IndexOf(item));
	}

	/// <summary>
	/// Удалить строку в истории по индексу
	/// </summary>
	/// <param name="index">выбранные данные с индексом</param>
	static void RemoveFromHistory(int index)
	{
		if (0 <= index && index <= LastInHistory)
		{
			historyList.RemoveAt(index);
			// Removal shifts later entries down. The position index follows its item, or becomes
			// -1 when that item itself is removed.
			if (index < historyIndex) --historyIndex;
			else if (index == historyIndex) historyIndex = -1;
		}
	}

	/// <summary>
	/// Удалить строку в истории из группы
	/// </summary>
	/// <param name="groupName">отделяемая часть группы</param>
	static void RemoveFromHistory(string groupName)
	{
		// The loop goes backwards, so removing entries does not shift those still to be checked.
		for (int index = LastInHistory; index >= 0; --index)
		{
			if (GetInHistory(index).GroupName == groupName)
				RemoveFromHistory(index);
		}
		UpdateHistoryList();
	}

	/// <summary>
	/// Проверить с записью в истории
	/// </summary>
	static void ViewList_AddHistory()
	{
		if (CurrentIsSelected) SetToHistory();
	}

	/// <summary>
	/// Записать текущий в историю
	/// </summary>
	static void SetToHistory()
	{
		if (AddToHistory(null)) UpdateHistoryList();
	}

	/// <summary>
	/// Добавить выбранный элемент в историю
	/// </summary>
	/// <param name="item">выбранный элемент или null</param>
	static bool AddToHistory(DataItem item)
	{
		// Nothing is recorded while history is locked, during a history move, or while the list is
		// in find-text mode.
		if (lockHistory || keepHistory || (viewList != null && viewList.ForFindText))
			return false;
		if (item == null) item = CurrentItem;
		// Removing before adding keeps each item in history only once, at the newest end.
		RemoveFromHistory(item);
		if (item.IsRowCorrect) historyIndex = historyList.Add(item);
		return true;
	}

	/// <summary>
	/// Выдать число элементов истории в текущей группе
	/// </summary>
	/// <param name="shown">число просмотренных</param>
	/// <param name="count">общее число в истории</param>
	static int GetInHistoryGroup(out int shown, out int count)
	{
		shown = 0;
		int records = 0;
		count = historyList.Count;
		for (int index = 0; index < count; ++index)
		{
			if (ValidInGroup(index))
			{
				if (index <= historyIndex) ++shown;
				++records;
			}
		}
		return records;
	}

	/// <summary>
	/// Проверить счётчиком в группе
	/// </summary>
	/// <param name="index">нужный индекс</param>
	/// <returns>признак валидности</returns>
	static bool ValidInGroup(int index)
	{
		DataItem dataItem = GetInHistory(index), curItem;
		if (dataItem != null && dataItem.IsRowCorrect)
			if (AppSettings.HistoryInGroup)
				return (curItem = CurrentItem) != null &&
				curItem.GroupName == dataItem.GroupName;
			else return true;
		return false;
	}

	/// <summary>
	/// Переместить позицию в истории
	/// </summary>
	/// <param name="delta">смещение по истории</param>
	/// <param name="click">индикатор щелчка</param>
	void MoveInHistory(int delta, bool click)
	{
		MoveInHistory(historyIndex, delta, click);
	}

	/// <summary>
	/// Переместить последнюю позицию в истории
	/// </summary>
	/// <param name="fromIndex">текущий индекс в истории</param>
	/// <param name="delta">смещение по истории</param>
	/// <param name="click">индикатор щелчка</param>
	void MoveInHistory(int fromIndex, int delta, bool click)
	{
		int lastIndex = LastInHistory;
		// Moving needs at least two history entries.
		if (lastIndex < 1) return;
		bool relative = delta == 3;
		int index;
		// Разрядка для всего списка перемещений относительно последнего
		if (click && (relative || delta == -1))
		{
			int shown, count, all = GetInHistoryGroup(out shown, out count);
			// A relative jump goes to the last entry while the position is in the first half,
			// otherwise to the first. With 3 of 8 shown, it goes to the last.
			if (relative) delta = shown <= all / 2 ? 2 : 0;
			else if (AppSettings.KeepForHistory)
			{
				// At either end of the group the direction reverses, so repeated plain clicks go
				// back and forth through the history.
				if (shown == 1) reflectMove = true;
				if (shown == all) reflectMove = false;
				if (reflectMove) delta = 1;
			}
		}
		else reflectMove = delta == 1;
		switch (delta)
		{
			case 2:
				index = lastIndex;
				break;
			case 0:
				index = 0;
				break;
			default:
				index = fromIndex + delta;
				break;
		}
		// An index of -2 comes from moving back with no position set. It wraps to the newest
		// entry.
		if (index == -2) index = lastIndex;
		if (0 <= index && index <= lastIndex && index != historyIndex)
		{
			if (!ValidInGroup(index))
			{
				// When an entry is outside the current group, the search steps on from it. A jump
				// to the start turns into forward steps, and a jump to the end into backward
				// steps.
				if (delta == 0) delta = 1;
				if (delta == 2) delta = -1;
				// The recursion ends because each step moves the index, and indexes out of range
				// stop it.
				MoveInHistory(index, delta, click);
				return;
			}
			ShowInHistory(index, false, true);
		}
	}

	/// <summary>
	/// Перейти по индексу истории
	/// </summary>
	/// <param name="index">новый индекс в списке истории</param>
	/// <param name="activate">активизировать элемент</param>
	/// <param name="within">не записывать историю</param>
	void ShowInHistory(int index, bool activate, bool within)
	{
		// Задать параметры
		keepHistory = within;
		DataItem item = GetInHistory(historyIndex = index);
		// Определить сведения
		if (!activate || ActivateTheItem(item) <= 1)
		  if (AppSettings.ShowViewer) List_ShowSelectedItem(item, false, false);
		// Обновить панель состояний
		UpdateHistoryList();
		// Перевести режим исключения из истории
		keepHistory = false;
	}

	/// <summary>
	/// Выдать меню для панелей состояния
	/// </summary>
	/// <param name="sender">объект события</param>
	/// <returns>искомое меню или null</returns>
	static object GetPanelMenu(object sender)
	{
		string panel = ((StatusBarPanel)sender).Name;
		if (panel == "Time") return dataMenuO;
		if (panel == "Date") return filesMenu;
		if (panel == "List") return viewMenuL;
		if (panel == "Item")
		{
			InTimeData timer;
			// A pending history record is carried out now, so the menu includes the current item.
			if ((timer = InTime.FindToCall(
			  new EventCallback(SetToHistory))) != null) timer.CallMethod();
			return GetHistoryMenu();
		}
		return null;
	}

	/// <summary>
	/// Обновить историю быстрого просмотра
	/// </summary>
	/// <returns>полученное меню</returns>
	static ContextMenu GetHistoryMenu()
	{
		prevItem = null;
		nextItem = null;
		ContextMenuEx menu = lastsMenu;
		MenuItemEx.ClearItems(menu);
		MenuItemEx item;
		int max = LastInHistory, index;
		bool after = false, addClear;
		addClear = AppSettings.AddClearHistory && !((max = LastInHistory) < 0);
		// The loop goes from the newest entry to the oldest. Each menu item is inserted at
		// position 0, so the newest ends up at the bottom.
		for (index = 0; max >= 0; --max)
		{
			if (ValidInGroup(max))
			{
				DataItem dataItem = GetInHistory(max);
				string text = dataItem.CopyName;
				bool sameItem = IsTheCurrent(dataItem);
				if (historyIndex >= 0)
				{
					if (after)
					{
						if (prevItem == null) prevItem = text;
					}
					else if (!sameItem) nextItem = text;
					// The current item sets historyIndex to its actual position. Names after it
					// become the previous link, and the last differing name before it becomes the
					// next link.
					if (sameItem) { after = true; historyIndex = max; }
				}
				else if (nextItem == null) nextItem = text; else prevItem = text;
				// At most 12 entries are listed, with a separator after every 3.
				if (index < 12)
				{
					if (index != 0 && index % 3 == 0) menu.AddSeparator().Index = 0;
					item = menu.AsText(text);
					item.Tag = max;
					item.Index = 0;
					item.HelpText = InListTip(dataItem);
					item.Checked = sameItem;
					++index;
				}
				else if (historyIndex >= 0 && prevItem != null) break;
			}
		}
		// The menu is returned only when it has entries. The clear command is not counted as one.
		if (MenuItemEx.LastIndex(menu) > (addClear ? -1 : 0))
		{
			if (((!Common.IsControl || BaseForm.hasKey) && AppSettings.SortHistoryMenu) ||
				(!Common.IsNone && !BaseForm.hasKey))
				MenuItemEx.SortItems(menu, Common.IsShift);
			if (addClear)
			{
				menu.AddSeparator();
				menu.AddWithParent("MenuItems", "HClear");
			}
			return menu;
		}
		return null;
	}

	/// <summary>
	/// Проверить с текущей записью
	/// </summary>
	/// <param name="dataItem">проверяемый элемент</param>
	/// <returns>признак согласия</returns>
	static bool IsTheCurrent(object dataItem)
	{
		return DataItem.TheSame((DataItem)dataItem, CurrentItem);
	}

	/// <summary>
	/// Имеется текущий элемент, отличный от выбранного
	/// </summary>
	static bool HasBothItems
	{
		get
		{
			return currentItem != null && SelectedItem != null;
		}
	}

	/// <summary>
	/// Текущий выбран в настоящий момент
	/// </summary>
	static bool CurrentIsSelected
	{
		get
		{
			return HasBothItems && IsTheCurrent(SelectedItem);
		}
	}

	/// <summary>
	/// Показать выбранный пункт из меню
	/// </summary>
	/// <param name="item">искомый</param>
	public void ShowSelectedItem(object item)
	{
		if (Common.IsControl && !CurrentIsSelected) ActivateCurrent();
		else if (Common.IsShift || IsTheCurrent(item))
			ActivateTheItem((DataItem)item);
		else List_ShowSelectedItem(item, false, false);
		SetReturnFocus();
	}

	/// <summary>
	/// Обновить данные текущим
	/// </summary>
	public void List_ShowCurrentItem()
	{
		List_ShowCurrentItem(false);
	}

	/// <summary>
	/// Обновить текущий элемент с проверкой равенства
	/// </summary>
	/// <param name="item">элемент для проверки</param>
	void List_ShowCurrentItem(object item)
	{
		if (IsTheCurrent(item)) List_ShowCurrentItem();
	}

	/// <summary>
	/// Обновить данные на новый выбор
	/// </summary>
	void List_ShowSelectedItem()
	{
		List_ShowSelectedItem(SelectedItem, false, true);
	}

	/// <summary>
	/// Обновить данные на новый выбор
	/// </summary>
	/// <param name="item">текущий элемент</param>
	void List_ShowSelectedItem(object item)
	{
		List_ShowSelectedItem(item, true);
	}

	/// <summary>
	/// Обновить текущий для режима просмотра
	/// </summary>
	/// <param name="inListOnly">сравнить с только с текущим списком</param>
	void List_ShowCurrentItem(bool inListOnly)
	{
		List_ShowSelectedItem(CurrentItem, inListOnly, true);
	}

	/// <summary>
	/// Обновить данные для режима просмотра
	/// </summary>
	/// <param name="item">текущий элемент</param>
	/// <param name="canCurrent">обновить текущий для текущего</param>
	void List_ShowSelectedItem(object item, bool canCurrent)
	{
		List_ShowSelectedItem(item, true, canCurrent);
	}

	/// <summary>
	/// Обновить данные для режима просмотра
	/// </summary>
	/// <param name="item">текущий элемент</param>
	/// <param name="inListOnly">сравнить с только с текущим списком</param>
	/// <param name="canCurrent">обновить текущий для текущего</param>
	void List_ShowSelectedItem(object item, bool inListOnly, bool canCurrent)
	{
		// Nothing happens before initialisation or for a null item. Showing the current item again
		// is skipped unless canCurrent is set.
		if (!initiated || item == null || (!canCurrent && IsTheCurrent(item))) return;
		DataItem dataItem = (DataItem)item;
		if (inListOnly && dataItem.GroupName != currentList) return;
		// Recording is deferred by InHistorySpan, so items passed over quickly are not added to
		// history.
		if (!ReferenceEquals(currentItem, dataItem) && !keepHistory)
			InTime.SetToCall(new EventCallback(SetToHistory), AppSettings.InHistorySpan);
		currentItem = dataItem;
		if (AppSettings.ShowViewer)
		{
			ItemView viewer = itemView;
			string pagePath = Templates.GetShownPath(currentList, viewer.ViewIndex);
			string templatePage = Templates.GetShownItem(dataItem);
			if (pagePath != null && templatePage != null)
			{
				Files.WriteLines(pagePath, templatePage);
				viewer.CurrentItem = dataItem;
				viewer.DocumentPath = pagePath;
				PrepareImageIn(0);
				// GC.Collect runs after each page is shown.
				GC.Collect();
			}
			else viewer.SetEmptyPath();
			SetReturnFocus();
		}
		SetItemStateInfo();
		ShowCurrentInfo();
	}

	/// <summary>
	/// Подготовить таймер изменения цветовой палитры окна
	/// </summary>
	static void PrepareChameleon()
	{
		if (isActive) PrepareChameleon(true); else PrepareImageIn(0);
	}

	/// <summary>
	/// Подготовить таймер для вывода фотографий
	/// </summary>
	/// <param name="kind">тип выполнения</param>
	static void PrepareImageIn(int kind)
	{
		DataItem dataItem = currentItem;
		if (dataItem == null || !AppSettings.ShowViewer ||
			(firstPrepared && !MainIsVisible)) return;
		int group = GroupIndex(dataItem.GroupName);
		EventCallback callPaint = new EventCallback(ShowNextImage);
		bool rotate;
		// Groups 0 and 1 rotate covers. Groups 2 and 3 rotate photos, and groups 4 and above never
		// rotate.
		bool cover = group < 2;
		if (kind == 2)
		{
			// Kind 2 toggles rotation. It is on only when no image timer is pending.
			ShowInfoItem("ForRotate", (rotate = InTime.FindToCall(callPaint) == null));
		}
		else
		{
			if (firstPrepared && AppConfig.Chameleon)
				if (kind == 0 || AppSettings.RotateColor)
					InTime.SetToCall(new EventCallback(PrepareChameleon), 555);
			rotate = isActive && group < 4 && (cover ?
				AppSettings.RotateCover : AppSettings.RotatePhoto);
			if (kind == 0)
			{
				if (rotate)
				{
					int[] images = dataItem.ImageIDs;
					// Rotation needs more than one image. The index starts at the item's own image
					// unless a path is already shown.
					if ((rotate = Common.ItemsCount(images) > 1) && itemView.ImagePath == null)
						itemView.ImageIndex = Array.IndexOf<int>(images, dataItem.ImageID);
				}
			}
		}
		// The delay multiplier is 200 for a toggle and 1000 otherwise, times the span setting. A
		// span of 5 gives 1000 ms or 5000 ms.
		InTime.SetToCall(callPaint, ! rotate ? 0 :
			(kind == 2 ? 200 : 1000) * (cover ? AppSettings.ShowCoverSpan : AppSettings.ShowPhotoSpan));
	}

	/// <summary>
	/// Отметить показ следующего изображения
	/// </summary>
	static void ShowNextImage()
	{
		DataItem dataItem = currentItem;
		if (MainIsVisible && dataItem != null &&
			GroupIndex(dataItem.GroupName) < 4)
			showNextImage = true;
	}

	/// <summary>
	/// Обработать настройку цветовой палитры
	/// </summary>
	/// <param name="refresh">обновить сразу</param>
	static void PrepareChameleon(bool refresh)
	{
		DataItem dataItem = currentItem;
		if (!AppSettings.ShowViewer || !AppConfig.Chameleon || dataItem == null ||
			(!AppConfig.FromPhotos && dataItem is HumenBaseItem)) return;
		string filePath = Common.IfEmpty(itemView.ImagePath, dataItem.Image);
		if (Database.IsEmptyImage(filePath)) return;
		// The bitmap is disposed right after averaging, which releases the image file.
		Bitmap bmp = new Bitmap(filePath);
		Color average = Colors.GetHueColor(
			Colors.AverageColor(bmp), AppConfig.BlackMode);
		bmp.Dispose();
		// The colour changes only when it differs by more than a tolerance of 2, or on the first
		// preparation.
		if (!firstPrepared || !Colors.Equals(average, AppConfig.ChamColor_, 2))
		{
			AppConfig.ChamColor_ = average;
			if (refresh) inChameleon = true;
		}
	}

#endregion

#region Текстовые аналоги

	/// <summary>
	/// Выдать выбранный из специальных знаков или null
	/// </summary>
	/// <param name="send">элемент ввода или null</param>
	static string TextItem_GetSpecial(object send)
	{
		SetSpecial setForm = setSpecial;
		if (setForm == null)
		{
			setForm = setSpecial = new SetSpecial();
			setForm.RecentChars = config.RecentChars;
		}
		// The sender must be a TextBox. The dialog instance is created once and then reused.
		setForm.targetItem = (TextBox)send;
		return setForm.RequestValues() ? setForm.SpecialText : null;
	}

	/// <summary>
	/// Переписать в строчные
	/// </summary>
	/// <param name="send">элемент ввода или null</param>
	static string TextItem_GetAsLower(object send)
	{
		TextItem text = send as TextItem;
		text.Text = InName.ToOtherCase(text.Text, 1);
		return null;
	}

	/// <summary>
	/// Переписать в прописные
	/// </summary>
	/// <param name="send">элемент ввода или null</param>
	static string TextItem_GetAsUpper(object send)
	{
		TextItem text = send as TextItem;
		text.Text = InName.ToOtherCase(text.Text, 2);
		return null;
	}

	/// <summary>
	/// Занести текст в справочник имён
	/// </summary>
	/// <param name="text">проверяемый на</param>
	static void TextItem_SetAsPName(string text)
	{
		// Удалить ненужную запятую
		ShowInfoItem("AddedCount", InName.AddPersonName(Common.Remove(text, ',').Trim()));
	}

	/// <summary>
	/// Задать значения объекта из списка
	/// </summary>
	/// <param name="name">имя</param>
	/// <param name="itemName">значение</param>
	/// <param name="itemID">идентификатор</param>
	static void SetItemValues(string name, string itemName, int itemID)
	{
		Current.SetValue("Sender", "MainList");
		Current.SetValue(name + "Name", itemName);
		Current.SetValue(name + "ID", itemID);
	}

	/// <summary>
	/// Активировать выбранный объект
	/// </summary>
	/// <param name="send">объект отображения</param>
	bool List_ActivateTheItem(object item)
	{
		// Activation needs Alt or the current item to be selected. A specific item also requires
		// SpaceActivates.
		return (Common.IsAlt || CurrentIsSelected) &&
			(item == null || AppSettings.SpaceActivates);
	}

	/// <summary>
	/// Активировать выбранный объект
	/// </summary>
	/// <param name="send">объект отображения</param>
	void List_ActivateSelected(object item)
	{
		if (Common.IsAlt && !CurrentIsSelected) ActivateCurrent();
		else
		{
			nextControl = Common.IsControl;
			viewList.ResetDataItem(1);
			// This plays when it can and PlayOnActivate is set, and otherwise opens cards.
			ProcessCommand(CanPlayItem && AppSettings.PlayOnActivate ? "Play" : "Cards");
		}
	}

	/// <summary>
	/// Проверить изменённое значение
	/// </summary>
	/// <param name="item">элемент данных</param>
	void List_SelectedChanged(object item)
	{
		DataItem dataItem = (DataItem)item;
		string itemName = null;
		int itemID = dataItem.ItemID;
		string name = dataItem.ToString();
		bool someOne = false;
		// Dependent values are updated on every change only before setup is finished, or while the
		// form is active.
		bool eachItem = !prepared || !initiated || isActive;
		if (item is FilmDataItem)
		{
			movieName = name;
			movieID = itemID;
			someOne = true;
			itemName = "Movie";
		}
		if (item is VideoDataItem)
		{
			videoName = name;
			videoID = itemID;
			someOne = true;
			itemName = "Video";
		}
		if (item is PersonDataItem)
		{
			personName = name;
			personID = itemID;
			someOne = true;
			itemName = "Person";
			if (eachItem) RecentActors();
		}
		// Seen films record their name and ID but do not set item values or the title.
		if (item is FilmSeenDataItem) { fseenName = name; fseenID = itemID; }
		if (item is ActionDataItem)
		{
			actionName = name;
			actionID = itemID;
			itemName = "Action";
		}
		if (item is FriendDataItem)
		{
			friendName = name;
			friendID = itemID;
			itemName = "Friend";
		}
		if (itemName != null) { if (eachItem) SetItemValues(itemName, name, itemID); }
		if (someOne) SetFormTitle();
	}
#endregion
}
