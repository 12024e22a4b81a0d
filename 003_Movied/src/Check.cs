/*
 * An owner-drawn, transparent, double-buffered button that acts as either a toggle or a push
 * button. Which one depends on the TheButton and KeepCheck flags its owner sets and on the Shift
 * and Control state at press time. Mouse handlers track hover and press state for painting. A
 * left-button release over the control runs PressCheck, which either flips Checked (raising
 * CheckChanged with CheckName) or raises CheckPressed. Nothing is painted until the owner sets
 * IsVisible.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


/**
 *  A check or letter group button
 */

internal class Check: Control
{
	/**
	 * Fields
	 */
	private bool    mouseOver;
	private bool    mouseDown;
	private bool    isChecked;
	/// <summary>
	/// Shared by every Check; the owning line copies its clear button's checked state here, and it
	/// reverses which modifier turns a letter-button press into a toggle.
	/// </summary>
	public static bool  ChecksOnly;
	public NamedCallback CheckChanged;
	public NamedCallback CheckPressed;
	internal String CheckName;
	/// <summary>
	/// Holds the text last painted, possibly shortened with an ellipsis; the owner reads it to
	/// decide whether a tooltip is needed.
	/// </summary>
	internal String DrawnText;
	internal bool   TheButton;
	internal bool   KeepCheck;
	/// <summary>
	/// Set by the owner's layout pass; while false, OnPaint draws nothing.
	/// </summary>
	internal bool   IsVisible;

	/**
	 * Constructor
	 */
	public Check(String name)
	{
		SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
			| ControlStyles.SupportsTransparentBackColor
			| ControlStyles.AllPaintingInWmPaint
			| ControlStyles.DoubleBuffer, true);
		BackColor   = Color.Transparent;
		TabStop     = false;
		CheckName   = name;
		Text        = name;
	}

	/**
	 * IsLetterOrDigit
	 */
	public bool IsLetterOrDigit
	{
		get
		{
			return char.IsLetterOrDigit(Symbol);
		}
	}

	/**
	 * Symbol
	 */
	public char Symbol
	{
		get
		{
			return Common.From(Text);
		}
	}


	/**
	 * Checked
	 */
	public bool Checked
	{
		get
		{
			return isChecked;
		}

		set
		{
			// CheckChanged is raised only on a real change, so setting the same value twice
			// notifies once.
			if (SetChecked(value))
			{
				Common.Callback(CheckChanged, CheckName);
			}
		}
	}

	/**
	 * SetChecked
	 */
	public bool SetChecked(bool data)
	{
		// Changes state and repaints without any callback; owners use it for bulk updates that
		// must not trigger selection logic.
		if (isChecked != data)
		{
			isChecked = data;
			Refresh();
			return true;
		}
		return false;
	}

	/*
	 * PushButton
	 */
	public void PushButton()
	{
		Refresh();
		Common.Callback(CheckPressed, CheckName);
	}

	/**
	 * PressCheck
	 */
	public void PressCheck(bool refresh)
	{
		// Consider keys, shift and ctrl extend the selection
		bool shift    = Common.IsShift;           // Shift
		bool noalt    = !shift && !Common.IsControl;
		bool keep     = KeepCheck;
		bool thebut   = TheButton; // Letters
		// Example: an unchecked letter button (TheButton set, KeepCheck clear) with no modifier
		// and ChecksOnly false matches no term, so it is pushed; with Shift held the last term
		// matches and it toggles. A checked KeepCheck button never matches, so pressing it leaves
		// it checked.
		bool extend   = Checked ? noalt && !keep
			: keep
			|| noalt && !thebut
			|| !shift && thebut && ChecksOnly
			|| shift && thebut && !ChecksOnly;
		if (extend)
		{
			Checked = !Checked;
		}
		else
		{
			// A KeepCheck button that is not toggled raises nothing and only repaints when asked.
			if (keep) {
				if (refresh) Refresh();
				return;
			}
			PushButton();
		}
	}

	/**
	 * OnMouseEnter
	 */
	protected override void OnMouseEnter(EventArgs ea)
	{
		mouseOver = true;
		Refresh();
	}

	/**
	 * OnMouseLeave
	 */
	protected override void OnMouseLeave(EventArgs ea)
	{
		mouseOver = false;
		Refresh();
	}

	/**
	 * OnMouseDown
	 */
	protected override void OnMouseDown(MouseEventArgs ea)
	{
		base.OnMouseDown(ea);
		// Requiring mouseOver keeps a press that began elsewhere from arming this button.
		if (mouseOver && ea.Button == MouseButtons.Left)
		{
			mouseDown = true;
			Refresh();
		}
	}

	/**
	 * OnMouseUp
	 */
	protected override void OnMouseUp(MouseEventArgs ea)
	{
		base.OnMouseUp(ea);
		// Acts only on a left release of a press that began here, with the pointer still over the
		// control.
		if (mouseOver && mouseDown && ea.Button == MouseButtons.Left)
		{
			mouseDown = false;
			PressCheck(true);
		}
	}

	/**
	 * OnPaint
	 */
	protected override void OnPaint(PaintEventArgs ea)
	{
		Rectangle rect = ClientRectangle;
		if (!IsVisible || Common.IsEmpty(rect)) return;

		Graphics gr = ea.Graphics;
		Pen pen;
		string text = Text;
		if (isChecked || mouseOver)
		{
			AppConfig.PaintBack(ea, rect,
				AppConfig.FormColor, AppConfig.GradColor,
				LinearGradientMode.Vertical, true, "MainP", false);
			if (isChecked || AppConfig.DrawTextured)
			{
				pen = new Pen(AppConfig.ForLineColor);
				gr.DrawRectangle(pen, 0, 0, rect.Width - 1, rect.Height - 1);
				pen.Dispose();
			}
			if (mouseDown)
			{
				// Shifting the text rectangle down one pixel gives the pressed look.
				rect.Offset(0, 1);
			}
		}
		if (!Common.IsEmpty(text))
		{
			StringFormat fmt = Common.GetStringFormat(true);
			Font font = Fonts.GetFont("LettersFont", "Tahoma", 8);
			// Text longer than 14 characters is trimmed to the width minus 4 pixels.
			if (text.Length > 14)
			{
				text = Common.GetEllipses(gr, font, text, rect.Width - 4);
			}
			Brush brush = new SolidBrush(AppConfig.ForTextColor);
			// DrawnText records exactly what was drawn, so the owner can detect trimming.
			gr.DrawString(DrawnText = text, font, brush, rect, fmt);
			fmt.Dispose();
			brush.Dispose();
		}
	}
}
