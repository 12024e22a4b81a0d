/*
 * Custom WinForms controls that draw themselves. Caption is a header bar that paints the control's
 * text, plus an optional count at the right whose area can be clicked. LRButton draws a left or
 * right chevron that reacts to hover and press. PrevNext combines two LRButtons and a label into a
 * pager: setting ItemsCount or calling SetTo changes selectedIndex, SetInfo wraps or clamps it and
 * updates the label, and only then is IndexChanged raised.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

class Caption : Control
{
	/// <summary>
	/// Static, so every Caption shares the same fonts; SetCaptionFonts(true) reloads them for all
	/// instances.
	/// </summary>
	private static Font fontCount, fontCaption;
	private int height, count;

	public static void SetCaptionFonts(bool reset) {
		if (reset || fontCount is null) {
			fontCount = Fonts.GetFont("CountFont", "Arial", 9f);
			fontCaption = Fonts.GetFont("CaptionFont");
			if (fontCaption is null)
				fontCaption = Fonts.GetFont("Arial", 10f, FontStyle.Bold);
		}
	}

	/// <summary>
	/// The strip at the right that holds the count, sized from the count font and the number of
	/// characters shown; for example, a font height of 15 and "1 234" (5 chars) give X = Width -
	/// (18*5)/2 - 5 = Width - 50.
	/// </summary>
	private Rectangle CountRect {
		get {
			Rectangle rect = ClientRectangle;
			rect.X = rect.Width - ((fontCount.Height + 3) * ShownCount.Length) / 2 - 5;
			return rect;
		}
	}

	public int CaptionHeight {
		set { if (height != value && value != 0) Height = height = value; }
	}

	/// <summary>
	/// The old area is invalidated before the change and the new one after, because the digit count
	/// can change the strip's width.
	/// </summary>
	public int Count {
		set {
			Invalidate( CountRect );
			count = value;
			Invalidate( CountRect );
		}
	}

	public string ShownCount {
		get { return Common.GetSpacedDigits( count.ToString() ); }
	}

	public override string Text {
		set {
			base.Text = value;
			Refresh();
		}
	}

	public Caption(string name) {
		SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		SetCaptionFonts(false);
		TabStop = false;
		// At construction the height field is still zero, so the height is the caption font height
		// plus 7.
		Name = name; Height = height != 0 ? height : (fontCaption.Height + 7);
	}

	protected override void OnPaintBackground(PaintEventArgs ea) {
		Color bColor = AppSettings.UseCaptionColor ? AppSettings.CaptionColor : AppConfig.GetBColor(AppConfig.FormColor),
			   fColor = AppConfig.GetWColor(AppSettings.UseCaptionColor ? AppSettings.CaptionColor : AppConfig.FormColor, false);
		AppConfig.PaintBack( ea, ClientRectangle, fColor, bColor, LinearGradientMode.BackwardDiagonal, true, "MainC", false );
		if (AppConfig.DrawTextured) {
			Pen pen = new Pen(AppConfig.ForLineColor);
			int hh1 = Height - 1;
			ea.Graphics.DrawLine(pen, 0, hh1, Width - 1, hh1);
			pen.Dispose();
		}
	}

	/// <summary>
	/// The text height is made even, then reduced by one when the back texture is on; for example
	/// 23 becomes 22 and then 21.
	/// </summary>
	protected override void OnPaint(PaintEventArgs ea) {
		Graphics graphics = ea.Graphics;
		Size sz = ClientSize;
		int wh = sz.Height; wh -= wh % 2;
		if (AppConfig.BackTexture)
			--wh;
		StringFormat sf = Common.GetStringFormat(false);
        Brush brush = new SolidBrush(Color.White);
		Rectangle hRect = new Rectangle(2, 0, sz.Width - 4, wh);
		graphics.DrawString(Text, fontCaption, brush, hRect, sf);
		// The count reuses the caption rectangle, aligned to the far side, and is skipped when it
		// is zero.
		if (count != 0) {
			sf.Alignment = StringAlignment.Far;
			Brush brushF = new SolidBrush(AppConfig.ForTextColor);
			graphics.DrawString(ShownCount, fontCount, brushF, hRect, sf);
			brushF.Dispose();
		}
		brush.Dispose(); sf.Dispose();
	}

	protected override void OnClick(EventArgs ea) {
		// A click that starts item text editing is consumed and not passed on.
		if ( !MainBase.EditItemText( this ) )
			base.OnClick( ea );
	}

    public StateCallback CountsClick;
	protected override void OnMouseClick(MouseEventArgs ea) {
		base.OnMouseClick(ea);
		// A left click reports to CountsClick whether it landed on the count strip.
		if (ea.Button == MouseButtons.Left)
			Common.Callback( CountsClick, CountRect.Contains( ea.Location ) );
	}
}
/// <summary>
/// A non-null Tag marks a left-pointing arrow; the constructor sets it to an empty string for that.
/// </summary>
class LRButton : UserControl
{
	protected bool mouseDown, mouseOver;
	public LRButton(bool toLeft) {
		TabStop = false;
		Cursor = Cursors.Hand;
		if (toLeft)
			Tag = "";
		SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
	}

	protected override void OnMouseEnter(EventArgs ea) {
		if (Enabled) {
			mouseOver = true;
			Refresh();
		}
	}

	protected override void OnMouseLeave(EventArgs ea) {
		if (Enabled) {
			mouseOver = false;
			Refresh();
		}
	}

	protected override void OnMouseDown(MouseEventArgs ea) {
		if (Enabled && ea.Button == MouseButtons.Left) {
			mouseDown = true;
			Refresh();
		}
	}

	protected override void OnMouseUp(MouseEventArgs ea) {
		if (Enabled && ea.Button == MouseButtons.Left) {
			mouseDown = false;
			Refresh();
		}
	}

	protected override void OnPaint(PaintEventArgs ea) {
		// Hovering over an enabled button gives a 2 px pen with square caps; pressing while
		// hovering also shifts the arrow 1 px in the direction it points.
		bool enable = Enabled, doDown = enable && mouseOver;
		Rectangle rect = ClientRectangle;
		Pen pen = new Pen(enable ? SystemColors.WindowText : SystemColors.GrayText, doDown ? 2 : 1);
		if (doDown)
			pen.StartCap = pen.EndCap = LineCap.Square;
		// Arrow half-height d is limited by the width, half the height and half the font height;
		// for example, 20x20 with FontHeight 13 gives min(16, 8) = 8, then min(8, 5) = 5, a 5x10
		// box at (7,5), so cy = 10.
		int w = rect.Width,
			h = rect.Height, d = Math.Min(w - 4, (h - 4) / 2);
			d = Math.Min(d, (FontHeight - 3) / 2);
		rect = new Rectangle(0, 0, d, d * 2);
		rect.Offset((w - d) / 2, h / 2 - d);
		int cy = (rect.Top + rect.Bottom) / 2;
		bool toLeft = Tag != null;
		if (doDown && mouseDown)
			rect.Offset(toLeft ? -1 : 1, 0);
		Point[] points = toLeft ?
			(new Point[] { new Point(rect.Right, rect.Top), new Point(rect.Left, cy), new Point(rect.Right, rect.Bottom) }) :
			(new Point[] { new Point(rect.Left, rect.Top), new Point(rect.Right, cy), new Point(rect.Left, rect.Bottom) });
		ea.Graphics.DrawLines(pen, points);
		pen.Dispose();
	}
}
class PrevNext : ForControls
{
	private Label showValues;
	private LRButton buttonPrev,
					 buttonNext;
	private int itemsCount, selectedIndex;

	public bool ShowValues {
		set { showValues.Visible = value; }
	}

	public int ItemsCount {
		// -2 marks a fresh count; SetInfo never leaves it in place, so setting this always moves
		// the selection to the first item (or -1 when empty) and raises IndexChanged.
		set { itemsCount = value; SetTo(-2); }
	}

	public int SelectedIndex {
		get { return selectedIndex; }
		set { SetTo(value); }
	}

	public bool ShowOnlyCount {
		// A non-null Tag makes SetInfo show only the item count.
		set { Tag = value ? "" : null; SetInfo(); }
	}

	public EventCallback IndexChanged;

	public PrevNext() {
		Height = 20;
		TabStop = false;
		LRButton prev = buttonPrev = new LRButton(true);
		LRButton next = buttonNext = new LRButton(false);
		Label centr = showValues = new Label();
		prev.Parent = this; next.Parent = this; centr.Parent = this;
		prev.Name = "Prev"; next.Name = "Next";
		centr.TextAlign = ContentAlignment.MiddleCenter;
		prev.Click += new EventHandler(Prev_Click);
		next.Click += new EventHandler(Next_Click);
		prev.DoubleClick += new EventHandler(Prev_Click);
		next.DoubleClick += new EventHandler(Next_Click);
		selectedIndex = -1; ShowValues = true; SetInfo();
	}

	protected override void LayoutControls() {
		Label centr = showValues;
		LRButton next = buttonNext, prev = buttonPrev;
		int height = ClientSize.Height,
			width = ClientSize.Width;
		// The buttons are squares of the client height, and the label overlaps each of them by 4
		// px.
		prev.Height = next.Height = prev.Width = next.Width = height;
		centr.Width = width - height * 2 + 8;
		centr.Height = height; centr.Left = height - 4;
		next.Left = width - height;
	}

	/// <summary>
	/// ShowOnlyCount runs SetInfo, so by the time IndexChanged fires, selectedIndex has already
	/// been wrapped into range.
	/// </summary>
	public void SetTo(int index) {
		if (selectedIndex != index) {
			selectedIndex = index;
			ShowOnlyCount = false;
			Common.Callback( IndexChanged );
		}
	}

	// Private methods
	private void Prev_Click(object sender, EventArgs ea) {
		// When Common.IsNone is false this jumps to the first item; otherwise it steps back one,
		// and stepping back from 0 gives -1, which SetInfo wraps to the last item.
		SetTo( !Common.IsNone ? 0 : selectedIndex - 1 );
	}

	private void Next_Click(object sender, EventArgs ea) {
		// Same as Prev_Click, but it jumps to the last item, and stepping past the last item wraps
		// to 0.
		SetTo( !Common.IsNone ? itemsCount - 1 : selectedIndex + 1 );
	}

	private void SetInfo() {
		int index = selectedIndex, maxI = itemsCount - 1;
		bool isNew = index == -2;
		// Apart from the -2 marker, out-of-range values wrap around; for example, with 5 items -1
		// becomes 4, shown as "5 : 5", and 5 becomes 0.
		if (index < 0) index = isNew ? 0 : maxI;
		if (index > maxI) index = isNew ? maxI : 0;
		// With no items the pager hides itself and the index ends at -1.
		if (Visible = maxI >= 0)
			showValues.Text = Tag != null ? itemsCount.ToString() :
				String.Format("{0} : {1}", index + 1, itemsCount);
		selectedIndex = index;
	}
}
