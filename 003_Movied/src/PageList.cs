/*
 * Assembles one group's page. The item list fills the page, the filter panel is docked left, and
 * the letters line sits at the bottom. The free page, shot view and lower splitter start hidden.
 * Event wiring makes filter clicks refilter the list and rebuild the letters line, and letter
 * selections narrow or search the list. Check presses coming from the list toggle the matching
 * letter. The ShowShotView setter keeps the shot view and free page apart: showing one hides the
 * other.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


/**
 * PageList
 */

internal class PageList: UserControl
{
	/**
	 * Fields
	 */
	private ViewList itemList;
	private ShowList showList;
	private PageLine pageLine;
	private FreePage freePage;
	private PartLine leftPart;
	private PartLine downPart;
	internal ShotView shotView;

	/**
	 * ListView
	 */
	public ViewList ListView
	{
		get
		{
			return itemList;
		}
	}

	/**
	 * ShowList
	 */
	public ShowList ShowList
	{
		get
		{
			return showList;
		}
	}

	/**
	 * PageLine
	 */
	public PageLine PageLine
	{
		get
		{
			return pageLine;
		}
	}

	/**
	 * FreePage
	 */
	public FreePage FreePage
	{
		get
		{
			return freePage;
		}
	}

	/**
	 * HideFreePage
	 */
	public bool HideFreePage(bool setState)
	{
		return itemList.HideFreePage(setState);
	}

	/**
	 * ShowFreePage
	 */
	public void ShowFreePage()
	{
		FreePage pageView = freePage;
		ViewList itmList = itemList;
		// If the free page is already open it moves to the next items; otherwise the shot view and
		// find text close first.
		if (pageView.Visible)
		{
			pageView.NextItems(false);
		}
		else
		{
			HideShotView();
			itmList.HideFindText();
			itmList.LetFreePage = true;
		}
	}

	/**
	 * HideShotView
	 */
	public void HideShotView()
	{
		ShowShotView = false;
	}

	/**
	 * ShowShotView
	 */
	public bool ShowShotView
	{
		get
		{
			return shotView.Visible;
		}

		set
		{
			ViewList iList = itemList;
			// Only real changes act. Hiding resets the list's top item to 0, and showing hides the
			// free page without recording that as a user choice.
			if (ShowShotView != value)
			{
				if (!value)
				{
					iList.TopItemIndex = 0;
				}
				else
				{
					HideFreePage(false);
				}
				// The shot view and its splitter are shown or hidden together. On show the split
				// is placed and the list scrolled; on hide the item is stopped and the free page
				// reopened.
				if (shotView.Visible = downPart.Visible = value)
				{
					PartLine.SetSplitPosition(downPart);
					iList.DoScrollItems(false);
				}
				else
				{
					shotView.StopItem();
					iList.ShowFreePage();
				}
				iList.EnsureVisible();
			}
		}
	}

	/**
	 * PageList(String, ShowList) - Constructor
	 */
	public PageList(string name, ShowList showList)
	{
		this.showList = showList;
		ViewList ivList;
		PageLine plLine;
		FreePage pgPage;
		ShotView stView;
		// The filter panel receives the same list, so its filters act on it.
		ivList = showList.viewList = itemList    = new ViewList(name);
		plLine = pageLine   = new PageLine();
		pgPage = freePage   = new FreePage();
		stView = shotView   = new ShotView();
		showList.Dock = DockStyle.Left;
		ivList.Dock = DockStyle.Fill;
		leftPart = new PartLine(0);
		downPart = new PartLine(1);

		// Handlers
		stView.HideShotView += new EventCallback(HideShotView);

		// Controls
		ivList.Parent = this;
		pgPage.Parent = this;
		downPart.Parent = this;
		stView.Parent = this;
		leftPart.Parent = this;
		showList.Parent = this;
		plLine.Parent = this;

		// Initial
		stView.Visible = false;
		downPart.Visible = false;
		pgPage.Visible = false;
		ivList.freePage = pgPage;

		// Delegates
		showList.FilterClick += new NamedCallback(FilterItems);
		ivList.CountChanged += new EventCallback(ListCountChanged);
		ivList.CheckPressed += new NamedCallback(ListCheckPressed);
		plLine.LetterIsPressed += new NamedCallback(LetterIsPressed);
		plLine.RefreshLetters += new EventCallback(RefreshListGroup);
		plLine.SelectedChanged += new NamedCallback(SelectedIsChanged);

		/// Fonts
		ivList.Font = Fonts.GetFont("IListsFont", "Arial", 9F);
		// Whenever the list regroups, ListGroupChanged rebuilds the letters line.
		ivList.SetGroupItems(new EventCallback(ListGroupChanged));
	}

	/**
	 * FilterItems
	 */
	private void FilterItems(string name)
	{
		ViewList iList = itemList;
		if (name != null)
		{
			Common.SetWaitCursor();
			// Any button but "Filter" refilters with true; "Filter" held with Shift passes false.
			// A null name only refocuses the list.
			iList.FilterList(name != "Filter" || !Common.IsShift);
			Cursor.Current = Cursors.Default;
			// Refiltering can change the available letters, so the line is rebuilt.
			ListGroupChanged();
		}
		else
		{
			iList.Focus();
		}
	}

	/**
	 * SelectedIsChanged
	 */
	private void SelectedIsChanged(string letters)
	{
		ViewList list = itemList;
		// Letters chosen on the line restrict the list to those groups.
		list.ShowForGroups(letters);
		list.Focus(true);
	}

	/**
	 * LetterIsPressed
	 */
	private void LetterIsPressed(string letter)
	{
		ViewList list = itemList;
		list.FindForLetter(letter);
		list.Focus(true);
	}

	/**
	 * RefreshListGroup
	 */
	private void RefreshListGroup()
	{
		itemList.DoGroupItems();
	}

	/**
	 * ListCountChanged
	 */
	private void ListCountChanged()
	{
		showList.ApplyLanguage();
	}

	/**
	 * ListGroupChanged
	 */
	private void ListGroupChanged()
	{
		pageLine.SetItems(itemList.Letters);
	}

	/**
	 * ListCheckPressed
	 */
	private void ListCheckPressed(string name)
	{
		// A check press raised by the list toggles the letter of the same name.
		pageLine.PressCheck(name);
	}

	/**
	 * ShowFilters
	 */
	public void ShowFilters(bool show)
	{
		// The left splitter follows the panel only when HideSplitters is set.
		if (AppSettings.HideSplitters)
		{
			leftPart.Visible = show;
		}
		showList.Visible = show;
	}
}
