/*
 * A bottom-docked strip that turns a list of names into a row of Check buttons and keeps their
 * checked state consistent. SetItems rebuilds the row, reusing item buttons cached by name. It
 * optionally adds clear and group buttons (plusChecks) and an "other" button when there are more
 * than maxInSet items. The inSetItems flag suppresses callbacks during the rebuild. Item buttons
 * report through Item_Changed and Item_Pressed, and the extra buttons through Plus_Changed and
 * Plus_Pressed. These adjust the selection, then raise SelectedChanged with GetChecks,
 * LetterIsPressed or RefreshLetters. In letters mode the selection is a string of symbols;
 * otherwise it is a single checked name.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;


/**
 * View features: radio boxes for categories navigation
 */

internal abstract class CheckLine: WithLine
{
	/**
	 * Fields
	 */
	protected int                      minWidth;
	protected int                      maxWidth;
	/// <summary>
	/// Item count above which an "other" button is added and the buttons are split into two groups,
	/// only one of which is shown.
	/// </summary>
	protected int                      maxInSet;
	/// <summary>
	/// Width reserved for the "other" button when plusChecks is off.
	/// </summary>
	protected int                      chkWidth;
	protected bool                     inSetItems;
	protected bool                     plusChecks;
	/// <summary>
	/// Letters mode: items become letter buttons and several may be checked at once. Otherwise
	/// items are KeepCheck buttons that behave like radio buttons.
	/// </summary>
	protected bool                     lettersBox;
	/// <summary>
	/// The item checked most recently during a multi-selection; turning grouping off trims the
	/// selection back to it.
	/// </summary>
	protected string                   lastCheck;
	protected string                   otherName;
	/// <summary>
	/// Item buttons cached by name, so a name that reappears in a later SetItems reuses the same
	/// control and handlers; the extra buttons live in their own fields.
	/// </summary>
	protected ListDictionary           checks = new ListDictionary();
	protected Check                    checkClear;
	protected Check                    checkGroup;
	protected Check                    checkOther;
	private static ToolTip             toolTip;
	public EventCallback               RefreshLetters;
	public NamedCallback               SelectedChanged;
	public NamedCallback               LetterIsPressed;

	/**
	 * Constructor
	*/
	static CheckLine()
	{
		// One tooltip is shared by every line, shown after an 1800 ms delay.
		toolTip = Common.CreateToolTip();
		toolTip.InitialDelay = 1800;
	}

	public CheckLine()
	{
		drawTopLine = true;
		Height = Program.LargeFonts ? 23 : 21;
		Dock = DockStyle.Bottom;
		SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
			| ControlStyles.AllPaintingInWmPaint
			| ControlStyles.DoubleBuffer, true);
	}

	/**
	 * GroupItems
	 */
	public bool GroupItems
	{
		get
		{
			Check check = checkGroup;
			return Common.Displayed(check) && check.Checked;
		}

		set
		{
			Check check = checkGroup;
			if (Common.Displayed(check))
			{
				check.Checked = value;
			}
		}
	}

	/**
	 * OtherGroup
	 */
	public bool OtherGroup
	{
		get
		{
			Check check = checkOther;
			return Common.Displayed(check) && check.Checked;
		}

		set
		{
			Check check = checkOther;
			if (Common.Displayed(check))
			{
				check.Checked = value;
			}
		}
	}

	/**
	 * HasChecked
	 */
	public bool HasChecked
	{
		get
		{
			return !Common.IsEmpty(GetChecks());
		}
	}

	/**
	 * Item_Pressed
	 */
	private void Item_Pressed(string checkName)
	{
		Common.Callback(LetterIsPressed, checkName);
	}

	/**
	 * Item_Changed
	 */
	private void Item_Changed(string checkName)
	{
		// When an item becomes checked, the other letter and digit items are cleared. Letters mode
		// is the exception: with grouping on or Control held, the check is added to the selection
		// and remembered in lastCheck instead.
		if (!inSetItems)
		{
			if (GetCheck(checkName).Checked)
			{
				if (!lettersBox || !GroupItems && !Common.IsControl)
				{
					ClearChecks(checkName);
				}
				else
				{
					lastCheck = checkName;
				}
			}
			SelectedIsChanged();
		}
	}

	/**
	 * Plus_Pressed
	 */
	private void Plus_Pressed(string checkName)
	{
		if (!inSetItems)
		{
			// Extra buttons toggle when pressed without modifiers, so this runs only with Shift or
			// Control held. Control on the clear button asks the owner to regroup; otherwise it
			// clears any selection.
			if (checkName == checkClear.CheckName)
			{
				if (Common.IsControl)
				{
					RefreshLetters.Invoke();
				}
				else if (HasChecked)
				{
					ClearChecks(null);
				}
				SelectedIsChanged();
				return;
			}
			if (Common.IsShift)
			{
				// Shift on the group button flips the SelectAtOnce setting.
				AppConfig.ToggleData("SelectAtOnce");
			}
		}
	}

	/**
	 * Plus_Changed
	 */
	private void Plus_Changed(string checkName)
	{
		if (!inSetItems)
		{
			Check checkOne = checkClear;
			if (checkName == checkOne.CheckName)
			{
				// The clear button's checked state becomes the shared Check.ChecksOnly flag, and
				// only while that button is displayed.
				Check.ChecksOnly = Common.Displayed(checkOne) && checkOne.Checked;
				return;
			}
			if (checkName == checkGroup.CheckName)
			{
				// Turning grouping off while a multi-selection exists keeps only lastCheck and
				// reports the new selection.
				if (!GroupItems && !Common.IsEmpty(lastCheck))
				{
					ClearChecks(lastCheck);
					SelectedIsChanged();
					lastCheck = null;
					return;
				}
			}
			else
			{
				// Toggling the "other" button swaps which group LayoutControls shows.
				LayoutControls();
			}
		}
	}

	/**
	 * SelectedIsChanged
	 */
	private void SelectedIsChanged()
	{
		Common.Callback(SelectedChanged, GetChecks());
	}

	/**
	 * PressClear
	 */
	public void PressClear()
	{
		Check check = checkClear;
		if (check.IsVisible)
		{
			check.PressCheck(false);
		}
	}

	/**
	 * PressCheck
	 */
	public void PressCheck(string checkName)
	{
		Check check = GetCheck(checkName);
		if (check != null)
		{
			// While the line is hidden any known item can be toggled; while shown, only those in
			// the visible group.
			if (!Visible || check.IsVisible)
			{
				check.Checked = !check.Checked;
			}
		}
	}

	/*
	 * SetChecks
	 */
	public void SetChecks(string letters)
	{
		// Only adds checks: each button whose symbol appears in letters is checked silently, and
		// none is unchecked.
		foreach (Check chk in Controls)
		{
			if (Common.HasIn(letters, chk.Symbol))
			{
				chk.SetChecked(true);
			}
		}
	}

	/*
	 * SetChecked
	 */
	public void SetChecked(string checkName)
	{
		foreach (Check chk in Controls)
		{
			// Radio-style and silent: exactly the named button ends up checked, extra buttons
			// included.
			chk.SetChecked(chk.CheckName == checkName);
		}
	}

	/**
	 * GetChecks
	 */
	public string GetChecks()
	{
		// Example: in letters mode with A and C checked, this returns "AC" in Controls order, or
		// an empty string if none are checked. Otherwise it returns the first checked CheckName,
		// or null.
		StringBuilder sb = lettersBox ? new StringBuilder() : null;
		foreach (Check chk in Controls)
		{
			if (chk.Checked)
			{
				if (!lettersBox)
				{
					return chk.CheckName;
				}
				if (chk.IsLetterOrDigit)
				{
					sb.Append(chk.Symbol);
				}
			}
		}
		return lettersBox ? sb.ToString() : null;
	}

	/**
	 * ClearChecks
	 */
	public void ClearChecks(string exceptName)
	{
		foreach (Check chk in Controls)
		{
			// Only letter and digit buttons are touched, so the extra buttons keep their state;
			// exceptName stays or becomes checked.
			if (chk.IsLetterOrDigit)
			{
				chk.SetChecked(chk.CheckName == exceptName);
			}
		}
		lastCheck = Common.IfEmpty(exceptName, null);
	}

	/**
	 * SetItems
	 */
	public void SetItems(IList items)
	{
		SetItems(items, items.Count);
	}

	/**
	 * SetItems
	 */
	public void SetItems(ICollection names, int count)
	{
		// With fewer than two names the line is left empty.
		ClearChecks(null);
		Controls.Clear();
		if (count >= 2)
		{
			inSetItems = true;
			Check chk;
			string texts = AppSettings.ChecksPlus;
			// The clear and group buttons need more than two names; they are created once and
			// labelled from the first two characters of AppSettings.ChecksPlus.
			if (plusChecks && count > 2)
			{
				Check chk1 = checkClear;
				Check chk2 = checkGroup;
				if (chk1 == null)
				{
					chk1 = new Check(Common.GetString(texts[0]));
					chk2 = new Check(Common.GetString(texts[1]));
					chk1.CheckChanged += new NamedCallback(Plus_Changed);
					chk2.CheckChanged += new NamedCallback(Plus_Changed);
					chk1.CheckPressed += new NamedCallback(Plus_Pressed);
					chk2.CheckPressed += new NamedCallback(Plus_Pressed);
				}
				AddCheck(checkClear = chk1);
				AddCheck(checkGroup = chk2);
			}
			if (otherName != null && count > maxInSet)
			{
				chk = checkOther;
				if (chk == null)
				{
					chk = new Check(Common.GetString(texts[2]));
					chk.CheckChanged += new NamedCallback(Plus_Changed);
				}
				AddCheck(checkOther = chk);
			}
			foreach (string chkName in names)
			{
				chk = GetCheck(chkName);
				if (chk == null)
				{
					chk = new Check(chkName);
					chk.TheButton = lettersBox;
					// In letters mode items are letter buttons; otherwise KeepCheck makes them
					// stay checked once chosen.
					chk.KeepCheck = !lettersBox;
					chk.CheckPressed += new NamedCallback(Item_Pressed);
					chk.CheckChanged += new NamedCallback(Item_Changed);
					//
					checks.Add(chkName, chk);
				}
				AddCheck(chk);
			}
			ApplyLanguage();
			LayoutControls();
			inSetItems = false;
		}
	}

	/**
	 * AddCheck
	 */
	private void AddCheck(Check check)
	{
		ControlCollection list = Controls;
		list.Add(check);
		// Pins each button to the end of Controls, so Controls order equals add order: extras
		// first, then items in the order given.
		list.SetChildIndex(check, list.Count - 1);
	}

	/**
	 * GetCheck
	 */
	internal Check GetCheck(string name)
	{
		return (Check)Common.GetItem(checks, name);
	}

	/**
	 * LayoutControls
	 */
	protected void LayoutControls()
	{
		Check ch;
		int nn;
		int count, visCount, width, onCount;
		ControlCollection list = Controls;
		count = list.Count;
		if (count == 0) return;
		// First, count visible
		bool tooMany = count > maxInSet + (plusChecks ? 3 : 1);
		int countMain = 0;
		int countRest = 0;
		if (tooMany)
		{
			for (nn = 0; nn < count; nn++)
			{
				ch = (Check)list[nn];
				if (lettersBox)
				{
					char c = ch.Symbol;
					// Symbols up to 'Z' go to the main group and symbols outside 'A'..'Z' to the
					// rest, so digits and symbols below 'A' count in both groups.
					if (c <= 'Z') countMain++;
					if (c > 'Z' || c < 'A') countRest++;
				}
				else
				{
					if (countMain < maxInSet)
					{
						countMain++;
					}
					else
					{
						countRest++;
					}
				}
			}
		}
		onCount = tooMany ? OtherGroup ? countRest : countMain : count;
		int easySize = this.ClientSize.Width;
		// Example without plus buttons and no grouping: a width of 300 and 3 buttons give (300 -
		// 3) / 3 = 99, one pixel per button being left for gaps; minWidth and maxWidth then clamp
		// it.
		width = plusChecks ? easySize / onCount : (easySize - onCount - (tooMany ? chkWidth : 0)) / onCount;
		int height = this.ClientSize.Height - 3;
		bool manyCtrls = maxWidth != 0 && width > maxWidth;
		if (manyCtrls) width = maxWidth;
		bool fewCtrls = minWidth != 0 && width < minWidth;
		if (fewCtrls) width = minWidth;
		int prevCount = 0;
		int rightSpace = this.ClientSize.Width;
		int lefterSpace = easySize - width;
		// Unless clamped in letters mode, width is recomputed after each button from the space
		// left, spreading rounding remainders across the row.
		bool fixedSide = !lettersBox || manyCtrls || fewCtrls;
		// Items are placed right to left from the right edge; clear sits at 0, group at width and
		// other at twice the width (or 0).
		for (nn = count - 1; nn >= 0; nn--)
		{
			ch = (Check)list[nn];
			Boolean isVisible = true;
			if (tooMany)
			{
				char c = lettersBox ? ch.Symbol : '\0';
				if (lettersBox)
				{
					isVisible = OtherGroup && (c > 'Z' || c < 'A') ||
						!OtherGroup && c <= 'Z';
				}
				else
				{
					isVisible = OtherGroup && nn >= maxInSet
						|| !OtherGroup && nn < maxInSet;
				}
			}
			ch.IsVisible = isVisible;
			if (isVisible)
			{
				if (!lettersBox) lefterSpace--;
				ch.Top = 2;
				ch.Height = height;
				ch.Left = ch == checkClear ? 0 : ch == checkGroup ? width
					: ch != checkOther ? lefterSpace : plusChecks ? width * 2 : 0;
				ch.Width = plusChecks || ch != checkOther ? width : chkWidth;
				rightSpace -= width;
				if (!fixedSide) width = rightSpace / (onCount - prevCount);
				lefterSpace -= width;
				prevCount++;
			}
			else
			{
				// Hidden buttons are parked past the right edge.
				ch.Left = this.ClientSize.Width;
			}
		}
	}

	/**
	 * OnSizeChanged
	 */
	protected override void OnSizeChanged(EventArgs ea)
	{
		base.OnSizeChanged(ea);
		LayoutControls();
		if (Visible) Invalidate();
	}

	/**
	 * OnPaintBackground
	 */
	protected override void OnPaintBackground(PaintEventArgs ea)
	{
		AppConfig.PaintBack(ea, ClientRectangle,
			AppConfig.GradColor, AppConfig.FormColor,
			LinearGradientMode.Vertical, true, "MainL", false);
		AppConfig.SetForeColor(this);
	}

	/**
	 * ApplyLanguage
	 */
	public void ApplyLanguage()
	{
		Check chk = checkOther;
		ToolTip tip = toolTip;
		if (plusChecks)
		{
			Strings.SetToolTip(tip, checkClear, "ClearChecks");
			Strings.SetToolTip(tip, checkGroup, "GroupChecks");
		}
		if (chk != null)
		{
			Strings.SetToolTip(tip, chk, otherName);
		}
	}

	/**
	 * SetText
	 */
	public void SetText(string checkName, string text)
	{
		Check chk = GetCheck(checkName);
		if (chk.Text != text)
		{
			chk.Text = text;
			chk.Refresh();
			// Refresh repaints immediately, so DrawnText already holds the new text; the full text
			// becomes a tooltip only when it was trimmed.
			Strings.SetToolTipText(toolTip, chk, Common.EllipsesEnd(chk.DrawnText) != 0 ? text : null);
		}
	}
}
