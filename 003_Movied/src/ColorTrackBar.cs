using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// One slider drawn as a gradient bar with a movable thumb; vertical when taller than wide.
/// </summary>
public class ColorTrackBar : Panel
{
    /// <summary>
    /// Thickness in pixels of the gradient bar.
    /// </summary>
    private const int barSize = 4;
    private TrackThumb thumb = new TrackThumb();
    private ColorPart color;
    private Bitmap bitmap;
    /// <summary>
    /// Shared by every slider: when set, lightness sliders draw a mark at the brightness setting.
    /// </summary>
    public static bool DrawDarkLevel = false;
    public EventHandler ValueChanged;
    /// <summary>
    /// Screen mouse coordinate and thumb position noted when a drag starts; moves are measured from
    /// them.
    /// </summary>
    private int mousePos;
    private int startPos;
    private int thumbPos;

    public ColorTrackBar(char scheme)
    {
        color = new ColorPart(scheme);
        color.ValueChanged += Color_ValueIsChanged;
        thumb.Parent = this;
        TabStop = false;
        SetTrackThumb();
        thumb.MouseIsMove += Thumb_MouseIsMove;
        thumb.MouseIsDown += Thumb_MouseIsDown;
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
    }

    #region Paint

    protected override void OnPaint(PaintEventArgs pea)
    {
        base.OnPaint(pea);
        Graphics grfx = pea.Graphics;
        int x, y;
        // The bar starts five pixels in from the end, matching the five-pixel margins on each side
        // inside Delta.
        int arrowSize = 5;

        if (IsVertical)
        {
            y = arrowSize;
            x = (Width - barSize) / 2;
        }
        else
        {
            x = arrowSize;
            y = (Height - barSize) / 2;
        }

        if (DrawDarkLevel && (color.scheme == 'L'))
        {
            int left, top, right, bottom;
            // Scales brightness from 0-240 to the bar length; e.g. 120 on a 190-pixel bar gives
            // 95.
            int position = AppSettingsBase.Brightness * Delta / 240;
            int lineLength = 7;

            if (IsVertical)
            {
                // Vertical bars run from the top down to zero, so the position is counted back
                // from the far end.
                top = bottom = Delta - position + arrowSize;
                left = x - lineLength;
                right = Width - left - 1;
            }
            else
            {
                left = right = position + arrowSize;
                top = y - lineLength;
                bottom = Height - top - 1;
            }
            grfx.DrawLine(SystemPens.ControlDark, left, top, right, bottom);
        }
        // The bitmap is built in PrepareBitmap; painting before any size is set would meet a null
        // bitmap.
        grfx.DrawImage(bitmap, x, y);
    }
    #endregion

    #region Set value

    public int Value
    {
        get
        {
            return color.Value;
        }
        set
        {
            color.Value = value;
            GetValue();
        }
    }

    public Color Color
    {
        get
        {
            return color.Color;
        }
        set
        {
            color.Color = value;
            GetColor();
        }
    }

    public char Scheme
    {
        get
        {
            return color.Scheme;
        }
    }

    public int Hue
    {
        set
        {
            color.Hue = value;
            // Saturation and lightness gradients depend on the other parts, so they are redrawn;
            // hue and RGB bars are not.
            NewParts();
        }
    }

    public int Lum
    {
        set
        {
            color.Lum = value;
            NewParts();
        }
    }

    public int Sat
    {
        set
        {
            color.Sat = value;
            NewParts();
        }
    }

    public int Delta
    {
        get
        {
            // Usable bar length: the long side less five pixels at each end, e.g. 200 high gives
            // 190.
            return Side - 10;
        }
    }

    public int Side
    {
        get
        {
            return IsVertical ? Height : Width;
        }
    }

    /// <summary>
    /// Hiding Size, Width and Height rebuilds the bitmap when set through this class; a resize by
    /// layout or via a Control reference skips it.
    /// </summary>
    public new Size Size
    {
        set
        {
            base.Size = value;
            PrepareBitmap();
            SetTrackThumb();
            SetThumb();
        }

        get
        {
            return base.Size;
        }
    }

    public new int Width
    {
        set
        {
            base.Width = value;
            // Width only changes bar length when horizontal; the thumb is always re-centred across
            // the bar.
            if (!IsVertical)
            {
                PrepareBitmap();
            }
            SetTrackThumb();
            SetThumb();
        }

        get
        {
            return base.Width;
        }
    }

    public new int Height
    {
        set
        {
            base.Height = value;
            if (IsVertical)
            {
                PrepareBitmap();
            }
            SetTrackThumb();
            SetThumb();
        }

        get
        {
            return base.Height;
        }
    }

    public bool IsVertical
    {
        get
        {
            return Height > Width;
        }
    }
    #endregion

    #region Bitmap

    private void PrepareBitmap()
    {
        // The old bitmap is released before a new one replaces it on each resize.
        if (bitmap != null)
        {
            bitmap.Dispose();
        }
        // Bar length is Delta, so a side of ten pixels or less gives a zero or negative size and
        // the Bitmap constructor throws.
        bitmap = IsVertical ? new Bitmap(barSize, Delta, PixelFormat.Format24bppRgb) :
            new Bitmap(Delta, barSize, PixelFormat.Format24bppRgb);
        Rectangle bitmapRectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
        Graphics bitmapGraphics = Graphics.FromImage(bitmap);
        DrawBitmap(bitmapGraphics, bitmapRectangle);
        bitmapGraphics.Dispose();
    }

    private void DrawBitmap(Graphics grfx, Rectangle rectangle)
    {
        int width = rectangle.Width;
        int height = rectangle.Height;
        bool vertical = height > width;
        int side;
        int x1 = 0, y1 = 0, x2 = 0, y2 = 0;

        if (vertical)
        {
            side = height;
            x1 = 0;
            x2 = width;
        }
        else
        {
            side = width;
            y1 = 0;
            y2 = height;
        }

        for (int i = 0; i < side; i ++)
        {
            char scheme = color.Scheme;
            int maximum = color.maximum;
            int hue = color.H;
            int lum = color.L;
            int sat = color.S;
            // Maps pixel i onto 0..maximum; e.g. maximum 240, 190 pixels, i=95 gives 120.
            int value = maximum * i / side;

            if (scheme == 'S')
            {
                if (value == 0)
                {
                    // The zero saturation step is raised to one.
                    value ++;
                }
            }

            if (vertical)
            {
                y2 = y1 = i;
                // Vertical bars run from maximum at the top down to zero at the bottom.
                value = maximum - value;
            }
            else
            {
                x2 = x1 = i;
            }

            Pen pen;

            switch (scheme)
            {
                case 'L':
                    pen = new Pen(Colors.FromHLS(hue, value, sat));
                    break;

                case 'S':
                    pen = new Pen(Colors.FromHLS(hue, lum, value));
                    break;

                case 'R':
                    pen = new Pen(Color.FromArgb(value, 0, 0));
                    break;

                case 'G':
                    pen = new Pen(Color.FromArgb(0, value, 0));
                    break;

                case 'B':
                    pen = new Pen(Color.FromArgb(0, 0, value));
                    break;

                default:
                    // Hue bar is drawn at lightness 120 and saturation 240 whatever the current
                    // color.
                    pen = new Pen(Colors.FromHLS(value, 120, 240));
                    break;
            }

            grfx.DrawLine(pen, x1, y1, x2, y2);
            pen.Dispose();
        }
    }
    #endregion

    #region Position thumb

    private void SetTrackThumb()
    {
        thumb.IsVertical = IsVertical;

        if (IsVertical)
        {
            thumb.Left = (Width - thumb.Width) / 2;
        }
        else
        {
            thumb.Top = (Height - thumb.Height) / 2;
        }
    }

    private int GetPosition(int delta)
    {
        // Vertical sliders count from the bottom, so a pixel position is flipped against Delta.
        return IsVertical ? Delta - delta : delta;
    }

    private int MousePos
    {
        get
        {
            // Screen coordinates; only differences against the drag start are used.
            return IsVertical ? MousePosition.Y : MousePosition.X;
        }
    }

    private int ThumbPos
    {
        set
        {
            // Stores the value-based position and shows it flipped for vertical bars.
            thumb.Position = GetPosition(thumbPos = value);
        }
    }
    #endregion

    #region Events
    #region Event Thumb_MouseIsDown

    private void Thumb_MouseIsDown()
    {
        mousePos = MousePos;
        startPos = thumb.Position;
    }
    #endregion

    #region Event Thumb_MouseIsMove

    private void Thumb_MouseIsMove()
    {
        int movement = MousePos - mousePos;

        if (movement != 0)
        {
            // The drag is relative to where it began, so the thumb keeps its offset under the
            // cursor.
            SetThumbPos(startPos + movement);
        }
    }
    #endregion

    #region Event overriden OnClick

    protected override void OnClick(EventArgs ea)
    {
        Point at = PointToClient(new Point(MousePosition.X, MousePosition.Y));
        // Centres the thumb on the click by pulling back the five-pixel margin.
        SetThumbPos((IsVertical ? at.Y : at.X) - 5);
    }
    #endregion

    #region Event thumb position changed

    private void SetThumbPos(int newPos)
    {
        // Repeat positions are dropped, so only real moves change the value.
        if (thumbPos != newPos)
        {
            thumbPos = newPos;
            int minimum = 0;
            int maximum = Delta;

            // Keeps the thumb inside 0..Delta so the value stays within range.
            if (thumbPos < minimum)
            {
                thumbPos = minimum;
            }
            if (thumbPos > maximum)
            {
                thumbPos = maximum;
            }
            thumb.Position = thumbPos;
            SetValue();
        }
    }

    #endregion

    #region Event value is changed

    private void Color_ValueIsChanged(object sender, EventArgs ea)
    {
        if (ValueChanged != null)
        {
            ValueChanged(this, null);
        }
    }
    #endregion
    #endregion

    #region Value set

    private void SetValue()
    {
        GetThumb();
    }

    private void GetValue()
    {
        SetThumb();
    }

    private void GetColor()
    {
        NewParts();
        SetThumb();
    }

    private void GetThumb()
    {
        // Pixel to value; e.g. position 95 of 190 with maximum 240 gives 120.
        color.Value = (GetPosition(thumbPos) * color.Maximum) / Delta;
    }

    private void SetThumb()
    {
        // Value to pixel, the reverse of GetThumb; integer division can shift a value by one on a
        // round trip.
        ThumbPos = color.Value * Delta / color.Maximum;
    }

    #region Refresh bitmap

    private void NewParts()
    {
        if (!color.IsRGB && (color.Scheme != 'H'))
        {
            PrepareBitmap();
            Refresh();
        }
    }
    #endregion
    #endregion
}
