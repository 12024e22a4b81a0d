/*
 * Builds one PageList per group name and keeps that page's parts in parallel arrays indexed by
 * group. Those parts are the filter panel, item list, letters line, free page and shot view. The
 * constructor fills six filter slots by index, so names needs at least six entries. Members that
 * take a name map it through MainForm.GroupIndex to an array slot. Activate shows one page and
 * records its page, line and view, which the members working on the active page then use. The
 * free-page members loop over the first six groups.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;


/**
 * ItemList
 */
internal class ItemList: Control
{
	/**
	 * Fields
	 */
	private PageList[] pageLists;
	private ShowList[] showLists;
	private PageLine[] pageLines;
	private FreePage[] freePages;
	private ShotView[] shotViews;
	private ShotView   activeView;
	private string     activeName;
	private PageList   activePage;
	private PageLine   activeLine;
	internal ViewList[] viewLists;

	/**
	 * ItemList ( String[] ) - Constructor
	 */
	public ItemList(string[] names)
	{
		int count = names.Length;
		LineItem.LineLayout = false;
		showLists  = new ShowList[count];
		viewLists  = new ViewList[count];
		pageLines  = new PageLine[count];
		pageLists  = new PageList[count];
		freePages  = new FreePage[count];
		shotViews  = new ShotView[count];
		showLists[0] = new FilmsFilter();
		showLists[1] = new VideoFilter();
		showLists[2] = new HimenFilter();
		showLists[3] = new FimenFilter();
		showLists[4] = new FDoneFilter();
		showLists[5] = new FSeenFilter();
		// Create and set handlers
		for (int ind = 0; ind < count; ind++)
		{
			PageList pgList = new PageList(names[ind], showLists[ind]);
			pgList.Dock = DockStyle.Fill;
			pgList.Parent = this;
			pageLists[ind] = pgList;
			viewLists[ind] = pgList.ListView;
			pageLines[ind] = pgList.PageLine;
			freePages[ind] = pgList.FreePage;
			shotViews[ind] = pgList.shotView;
			// Every filter panel starts from its reset state.
			showLists[ind].ClickButton("Reset");
			// Groups 2 and 3 get no list context menu. The others get "ListMenu" without PlayItem
			// (group 0) or ShowItem (others), and then drop preview-related items depending on
			// PreviewInMenu.
			if (ind < 2 || ind > 3)
			{
				ContextMenuOne m = ContextMenuOne.SetContextMenu(viewLists[ind], "ListMenu");
				if (ind == 0)
				{
					MenuItemEx.RemoveItem(m, "PlayItem");
				}
				else
				{
					MenuItemEx.RemoveItem(m, "ShowItem");
				}
				if (AppSettings.PreviewInMenu)
				{
					MenuItemEx.RemoveItem(m, "DeleteIt");
					if (ind == 0)
					{
						MenuItemEx.RemoveItem(m, "DropFile");
					}
					if (ind == 1)
					{
						MenuItemEx.RemoveItem(m, "TPreview");
						MenuItemEx.RemoveItem(m, "FilmInfo");
					}
				}
				else
				{
					MenuItemEx.RemoveItem(m, "IPreview");
					MenuItemEx.RemoveItem(m, "DropFile");
				}
			}
		}
	}

	/**
	 * SetFiltersFont
	 */
	public void SetFiltersFont()
	{
		foreach (ShowList list in showLists)
		{
			ShowList.SetFont(list);
		}
	}

	/**
	 * ClearFilters
	 */
	public void ClearFilters()
	{
		foreach (ShowList list in showLists)
		{
			list.ClickButton("Reset");
		}
	}

	/**
	 * GetFilters
	 */
	public ListDictionary GetFilters(string name)
	{
		return GetLeft(name).filters;
	}

	/**
	 * SetItems
	 */
	public void SetItems(string name, ArrayList items)
	{
		PageList page  = GetPage(name);
		// After loading the items, the filter panel's caption height follows the list header and
		// its labels are refreshed.
		page.ListView.SetItems(items);
		ShowList list  = page.ShowList;
		list.CaptionHeight = ViewList.HeaderHeight;
		list.ApplyLanguage();
	}

	/**
	 * GetItemsCount
	 */
	public int GetItemsCount(string name)
	{
		return GetList(name).ItemsCount;
	}

	/**
	 * Activate
	 */
	public void Activate(string name)
	{
		PageList page;
		// The active name and page are stored first, so ViewList and ShowList resolve to this
		// group from now on.
		activePage = page = GetPage(activeName = name);
		ViewList list = page.ListView;
		page.Visible = true;
		page.BringToFront();
		list.ShowSelected(false);
		activeLine = page.PageLine;
		activeView = page.shotView;
		foreach (PageList pageOne in pageLists)
		{
			// Every other page is hidden, leaving exactly this one visible.
			if (pageOne != page) pageOne.Visible = false;
		}
		list.Focus(true);
	}

	/**
	 * ShowFilters
	 */
	public void ShowFilters(bool show)
	{
		foreach (PageList pageOne in pageLists)
		{
			pageOne.ShowFilters(show);
		}
	}

	/**
	 * GroupLetters
	 */
	public bool GroupLetters
	{
		get
		{
			// Activate must have run before the letter members below, since they use activeLine.
			return activeLine.GroupItems;
		}

		set
		{
			activeLine.GroupItems = value;
		}
	}

	/**
	 * OtherLetters
	 */
	public bool OtherLetters
	{
		get
		{
			return activeLine.OtherGroup;
		}

		set
		{
			activeLine.OtherGroup = value;
		}
	}

	/**
	 * ShowLetters
	 */
	public bool ShowLetters
	{
		set
		{
			foreach (PageLine line in pageLines)
			{
				line.Visible = value;
			}
		}
	}

	/**
	 * RefreshLine
	 */
	public void RefreshLine()
	{
		activeLine.Refresh();
	}

	/**
	 * PressClear
	 */
	public void PressClear()
	{
		activeLine.PressClear();
	}

	/**
	 * PushFreePage
	 */
	public void PushFreePage()
	{
		// A toggle: if the active page's free page was hidden nothing more happens; otherwise it
		// is shown or advanced.
		if (!HideFreePage())
			ShowFreePage();
	}

	/**
	 * ShowFreePage
	 */
	public void ShowFreePage()
	{
		if (activePage != null)
			activePage.ShowFreePage();
	}

	/**
	 * HideFreePage
	 */
	public bool HideFreePage()
	{
		return activePage != null && activePage.HideFreePage(true);
	}

	/**
	 * SetFreePageIndices
	 */
	public void SetFreePageIndices(int[] indices)
	{
		const int count = 6;
		for (int ind = 0; ind < count; ind++)
		{
			// A null array clears each list's getItems instead of restoring free-page selections;
			// otherwise entries 0 to 5 are applied to the matching groups.
			if (indices == null)
				viewLists[ind].getItems = null;
			else
				freePages[ind].SelectedIndices = indices[ind];
		}
	}

	/**
	 * GetFreePageIndices
	 */
	public void GetFreePageIndices(int[] indices)
	{
		const int count = 6;
		for (int ind = 0; ind < count; ind++)
		{
			indices[ind] = freePages[ind].SelectedIndices;
		}
	}

	/**
	 * FreePageVisibles
	 */
	public int FreePageVisibles
	{
		get
		{
			int visibles = 0;
			const int count = 6;
			for (int ind = 0; ind < count; ind++)
			{
				// Packs each of groups 0 to 5's LetFreePage flags into the bit position of its
				// index; the setter reads the same positions back.
				visibles = Common.SetBit(visibles, ind, viewLists[ind].LetFreePage);
			}
			return visibles;
		}

		set
		{
			const int count = 6;
			for (int ind = 0; ind < count; ind++)
			{
				viewLists[ind].LetFreePage = Common.HasBit(value, ind);
			}
		}
	}

	/**
	 * ViewList
	 */
	public ViewList ViewList
	{
		get
		{
			return GetList(activeName);
		}
	}

	/**
	 * ShowList
	 */
	public ShowList ShowList
	{
		get
		{
			return GetLeft(activeName);
		}
	}

	/**
	 * ShowShotView
	 */
	public bool ShowShotView
	{
		get
		{
			return activePage != null && activePage.ShowShotView;
		}

		set
		{
			if (activePage != null)
			{
				activePage.ShowShotView = value;
			}
		}
	}

	/**
	 * ShutShotViews
	 */
	public void ShutShotViews()
	{
		foreach (PageList page in pageLists)
		{
			page.HideShotView();
		}
	}

	/**
	 * RefreshShotItem
	 */
	public void RefreshShotItem(bool template)
	{
		if (activeView != null)
			activeView.RefreshItem(template);
	}

	/**
	 * CopyShotImage
	 */
	public void CopyShotImage(bool save)
	{
		if (activeView != null)
			activeView.CopyShotImage(save);
	}

	/**
	 * ShowItem
	 */
	public void ShowItem(DataItem dataItem)
	{
		if (activeView != null)
		{
			activeView.ShowItem(dataItem, dataItem.ViewName3);
			// Showing an item also opens the shot view pane of the active page.
			ShowShotView = true;
		}
	}

	/**
	 * ShowItem(DataItem, bool)
	 */
	public void ShowItem(DataItem dataItem, bool second)
	{
		if (activeView != null)
		{
			activeView.ShowItem(dataItem, second);
			ShowShotView = true;
		}
	}

	/**
	 * CanShowItem
	 */
	public bool CanShowItem(DataItem dataItem, bool second)
	{
		return activeView != null
			&& activeView.CanShowItem(dataItem, second);
	}

	/**
	 * GetList
	 */
	public ViewList GetList(string name)
	{
		return (ViewList)GetFromLists(name, viewLists);
	}

	/**
	 * GetPage
	 */
	public PageList GetPage(string name)
	{
		return (PageList)GetFromLists(name, pageLists);
	}

	/**
	 * GetLeft
	 */
	public ShowList GetLeft(string name)
	{
		return (ShowList)GetFromLists(name, showLists);
	}

	/**
	 * GetFromLists
	 */
	private object GetFromLists(string name, Array list)
	{
		// A negative group index, meaning an unknown name, yields null.
		int index = MainForm.GroupIndex(name);
		if (index >= 0)
			return list.GetValue(index);
		return null;
	}
}
