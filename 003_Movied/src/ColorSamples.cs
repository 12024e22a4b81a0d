/*
 * Shows a single color and offers a few ways to view it. ColorSample is a panel whose Color setter
 * stores the value and recolors through SetColor. Right click toggles between a filled background
 * and the color drawn as text. Ctrl with left click cycles the gradient mode, or in text mode
 * flips the background between black and white; a plain left click copies the color to the
 * clipboard. ColorLabel shows a color as text and draws a line along its top edge.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

public class ColorSample : Panel, IColor {
    private Color color;
    /// <summary>
    /// backMode 0 shows a plain fill, 1 a vertical white-to-color gradient, and 2 a diagonal one.
    /// </summary>
    private byte backMode;
    private bool showText;
    private bool blackBack;
    private bool leftDown, rightDown;
    public new Color Color {
        set {
            color = value;
            SetColor();
        }
        get {
            return color;
        }
    }

    public ColorSample()
    {
        Font = Fonts.GetFont("Comic Sans MS", 14);
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
    }

    protected override void OnPaintBackground(PaintEventArgs ea)
    {
        // The gradient is used only for the fill view, and is skipped when the background is
        // white.
        if (!showText && backMode != 0 && BackColor != Color.White) {
            Rectangle rect = ClientRectangle;
            Brush box = new LinearGradientBrush(rect, Color.White, color,
                    backMode == 1 ? LinearGradientMode.Vertical : LinearGradientMode.ForwardDiagonal);
            ea.Graphics.FillRectangle(box, rect);
            box.Dispose();
        } else {
            base.OnPaintBackground(ea);
        }
    }

    protected override void OnPaint(PaintEventArgs ea)
    {
        if (showText) {
            Brush textBrush = new SolidBrush(color);
            StringFormat format = Common.GetStringFormat(true);
            ea.Graphics.DrawString(Text, Font, textBrush, ClientRectangle, format);
            textBrush.Dispose();
            format.Dispose();
        }
    }

    private void SetColor()
    {
        // In fill view the background is the color itself; in text view it is black or white so
        // the colored text stands out.
        BackColor = !showText ? Color :
                    blackBack ? Color.Black : Color.White;
        Refresh();
    }

    protected override void OnMouseUp(MouseEventArgs ea)
    {
        if (rightDown && ea.Button == MouseButtons.Right) {
            rightDown = false;
            showText = !showText;
            SetColor();
        }
        if (leftDown && ea.Button == MouseButtons.Left) {
            leftDown = false;
            if (Common.IsControl) {
                if (showText) {
                    blackBack = !blackBack;
                    SetColor();
                } else {
                    // Cycles 0, 1, 2, 0; only a repaint is needed, since BackColor is unchanged.
                    if (++backMode > 2) {
                        backMode = 0;
                    }
                    Refresh();
                }
            } else {
                Common.SetToClipboard(Color);
            }
        }
    }

    protected override void OnMouseDown(MouseEventArgs ea)
    {
        leftDown = ea.Button == MouseButtons.Left;
        rightDown = ea.Button == MouseButtons.Right;
    }
}

public class ColorLabel : Label {

    public ColorLabel()
    {
        BackColor = SystemColors.Window;
        ForeColor = SystemColors.WindowText;
        TextAlign = ContentAlignment.MiddleCenter;
    }

    protected override void OnPaint(PaintEventArgs ea)
    {
        base.OnPaint(ea);
        ea.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
    }

    public Color Color {
        set {
            Text = Colors.ToString(value);
        }
    }
}
