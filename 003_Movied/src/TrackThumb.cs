/*
 * A small slider thumb 18 wide and 10 high, whose Position is its Top coordinate. It paints a
 * horizontal gradient whose color reflects hover and press states. A left press raises
 * MouseIsDown, and pointer moves while the left button is held raise MouseIsMove, so the owner can
 * move the thumb.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

public class TrackThumb : Control {

    public const int largeSide =  18;
    public const int smallSide =  10;
    public const int deltaSide =   9;
    public const int shiftSide =   5;

    public EventCallback MouseIsMove;
    public EventCallback MouseIsDown;

    private bool mouseOver;
    private bool mouseDown;

    public TrackThumb()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        TabStop = false;
        ClientSize = new Size(largeSide, smallSide);
    }

    public int Position {
        set {
            Top = value;
        }
        get {
            return Top;
        }
    }

    protected override void OnPaintBackground(PaintEventArgs ea)
    {
        Rectangle rect = ClientRectangle;
        // An empty client rectangle is skipped, since a gradient brush cannot be built on zero
        // size.
        if (Common.IsEmpty(rect)) return;

        Graphics grfx = ea.Graphics;

        // Width and height are reduced by one so the border rectangle stays inside the control.
        rect.Width -= 1;
        rect.Height -= 1;

        Color hoverColor = Color.FromArgb(200, 0, 200, 200);
        // Pressed uses a color derived from the hover color with Colors.GetRelColor, hover uses
        // the translucent hover color, and idle uses Gainsboro.
        Color thumbColor = mouseDown ? Colors.GetRelColor(hoverColor, -5) : mouseOver ? hoverColor : Color.Gainsboro;
        Brush box = new LinearGradientBrush(rect, Color.White, thumbColor, LinearGradientMode.Horizontal);
        grfx.FillRectangle(box, rect);
        box.Dispose();

        Pen p = new Pen(Color.FromArgb(200, 127, 127, 127));
        grfx.DrawRectangle(p, rect);
        p.Dispose();
    }

    protected override void OnMouseEnter(EventArgs ea)
    {
        mouseOver = true;
        Refresh();
    }

    protected override void OnMouseLeave(EventArgs ea)
    {
        mouseOver = false;
        Refresh();
    }

    protected override void OnMouseMove(MouseEventArgs ea)
    {
        // Moves are reported only between a left press and the release.
        if (mouseDown) {
            Common.Callback(MouseIsMove);
        }
    }

    protected override void OnMouseUp(MouseEventArgs ea)
    {
        if (ea.Button == MouseButtons.Left) {
            mouseDown = false;
            Refresh();
        }
    }

    protected override void OnMouseDown(MouseEventArgs ea)
    {
        if (ea.Button == MouseButtons.Left) {
            mouseDown = true;
            Refresh();
            Common.Callback(MouseIsDown);
        }
    }
}
