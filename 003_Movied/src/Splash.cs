/*
 * Shows a splash dialog with the product name, version, build date and either an image from disk
 * or two RibbonInSky controls. ShowSplash blocks on ShowDialog, so HideSplash is called from
 * another thread and marshals Dispose onto the dialog's thread through Invoke. The constructor
 * picks a random layout: image side, border, cut-out region shape, and where a ColorLine sweep is
 * placed. The rectangles and points it computes are kept in fields that OnPaint reads to draw
 * frames and text. Dispose sets isClosed so later paints draw nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public class SplashForm : NextForm
{
    /// <summary>
    /// The single open splash, set by ShowSplash and cleared by HideSplash.
    /// </summary>
    private static Form splash;

    /// <summary>
    /// Guards against releasing the owned fonts and images twice, and stops OnPaint after they are
    /// gone.
    /// </summary>
    private bool isClosed;

    private ColorLine colorLine;

    private Control movie_1, movie_2;

    private Image theIcon, theImage;

    private Font fontProduct, fontVersion;

    private bool withBorder, largeSize;

    private string product, version, verDate;

    private Rectangle rectFrame, rectImage, rectName, rectEdge;

    private Point[] points;

    private bool angleImage, smallImage;

    public static void ShowSplash(string imagePath, bool setLarge)
    {
        SplashForm sp = new SplashForm(imagePath, setLarge);
        splash = sp;
        sp.ShowDialog();

        // Both here and in HideSplash, Program.IsToShow decides whether closing the splash ends
        // the application.
        if (!Program.IsToShow) Application.Exit();
    }

    public static void HideSplash()
    {
        if (splash != null)
        {
            try
            {
                // Invoke runs Dispose on the thread that owns the form, and any failure, such as
                // an already disposed form, is swallowed.
                splash.Invoke(new EventCallback(splash.Dispose));
            }
            catch
            {
            }
        }

        if (!Program.IsToShow) Application.Exit();

        // Cleared even when Invoke failed, so a second call does nothing.
        splash = null;
    }

    protected override void WndProc(ref Message msg)
    {
        base.WndProc(ref msg);

        if (msg.Msg == 0x84) // WM_NCHITTEST
        {
            if (msg.Result.ToInt32() == 1) // =HTCLIENT
            {
                int n = msg.LParam.ToInt32();
                // LParam packs screen x in the low 16 bits and y in the high 16 bits.
                Point pos = PointToClient(new Point(n & 0xFFFF, n >> 16));
                Rectangle r = theImage != null ? rectImage : rectName;

                // Reporting caption for the image area, or the name area when there is no image,
                // lets the user drag the window by it.
                if (r.Contains(pos)) // =HTCAPTION
                {
                    msg.Result = new IntPtr(2);
                }
            }
        }
    }

    public SplashForm(string imagePath, bool setLarge)
    {
        ShowInTaskbar = false;
        ControlBox = false;
        ShowIcon = false;
        UseWaitCursor = true;
        Name = "Movied";

        // largeSize also follows system large fonts, but setLarge below only enlarges the fonts
        // when large fonts are off.
        bool large = largeSize = setLarge || Program.LargeFonts;
        int margin = large ? 14 : 10, sx;
        Point[] pt;
        Rectangle r, rt;

        setLarge = setLarge && !Program.LargeFonts;
        Image image = null;

        try
        {
            // The image is skipped when the file is missing, when Randoms.NextOneFrom(21) is true
            // or when loading throws, and the animated ribbons are used instead.
            if (System.IO.File.Exists(imagePath) && !Randoms.NextOneFrom(21))
            {
                image = new Bitmap(imagePath);
            }
        }
        catch
        {
        }

        Control movie1 = null, movie2 = null;
        int imgHeight, imgWidth;

        if (image == null)
        {
            movie1 = new RibbonInSky();
            movie2 = new RibbonInSky();
            // The ribbons get a 300x420 image slot, so the layout math below works the same as for
            // a real image.
            imgHeight = 420;
            imgWidth = 300;
        }
        else
        {
            imgHeight = image.Height;
            imgWidth = image.Width;
        }

        theImage = image;
        Icon = Resources.GetIcon("Project");
        theIcon = Resources.GetIcon("Project", large ? 48 : 32).ToBitmap();
        gradiented = withBorder = Randoms.NextBoolean;
        bool onTheRight = Randoms.NextBoolean;
        inBackward = (AppConfig.BlackMode && (onTheRight != AppConfig.LightLeftUp)) ||
        (!AppConfig.BlackMode && Randoms.NextBoolean);
        simpleForm = !withBorder;
        product = Application.ProductName;
        version = Application.ProductVersion;
        verDate = System.IO.File.GetLastWriteTimeUtc(Application.ExecutablePath).ToLongDateString();

        fontVersion = new Font("Arial", setLarge ? 12 : 10.5f);
        fontProduct = new Font("Comic Sans MS", setLarge ? 34 : 30);

        // The image is scaled to a fixed height and a fixed text width is added. Example: 300x420
        // in small mode gives 175*300/420 + 200 = 325 by 210.
        ClientSize = large ? new Size(210 * imgWidth / imgHeight + 260, 270) :
        new Size(175 * imgWidth / imgHeight + 200, 210);
        FormBorderStyle = withBorder ? FormBorderStyle.None : FormBorderStyle.FixedSingle;
        StartPosition = FormStartPosition.CenterScreen;

        rectEdge = r = ClientRectangle;
        rectName = rectImage = Rectangle.Inflate(r, -(margin), -(margin));
        // Both areas start as the inset client rectangle. The image keeps its aspect at the inner
        // height, and the name takes the rest minus one margin. Example 325x210, margin 10: image
        // width 300*190/420 = 135, name width 305 - 145 = 160.
        rectImage.Width = imgWidth * rectImage.Height / imgHeight;
        rectName.Width -= rectImage.Width + margin;

        if (onTheRight)
        {
            // Puts the image flush with the right margin: 10 + 325 - 20 - 135 = 180, so its right
            // edge is 315.
            rectImage.X += r.Width - margin * 2 - rectImage.Width;
        }
        else
        {
            rectName.X += rectImage.Width + margin;
        }

        // rectFrame keeps the image bounds before any inset, for the frame drawn in OnPaint.
        rectFrame = rectImage;

        if (withBorder)
        {
            angleImage = onTheRight && Randoms.NextBoolean;
            smallImage = !angleImage && Randoms.NextBoolean;

            if (angleImage || smallImage)
            {
                sx = Randoms.NextBoolean ? 2 : 4;

                // GraphicsPath fills by the alternate rule, so each nested shape toggles whether
                // an area belongs to the window region.
                GraphicsPath gp = new GraphicsPath();
                gp.AddRectangle(r);

                if (smallImage)
                {
                    rectImage.Inflate(-sx, -sx);
                    // Outer, frame and inset image rectangles nest, leaving a transparent ring sx
                    // pixels wide around the image.
                    gp.AddRectangle(rectFrame);
                    gp.AddRectangle(rectImage);
                }
                else
                {
                    // The polygon runs from the form's edge along the image's top, inner side and
                    // bottom to the bottom corner, so that area is cut out of the window.
                    points = pt = new Point[5];

                    int x1 = rectImage.Left;
                    int x2 = rectImage.Right;
                    int y2 = rectImage.Bottom;
                    int x = r.Right;
                    int y = r.Bottom;

                    if (onTheRight)
                    {
                        pt[0] = new Point(x, 0);
                        pt[1] = new Point(x1, 0);
                        pt[2] = new Point(x1, y2);
                        pt[3] = new Point(x2, y2);
                        pt[4] = new Point(x, y);
                    }
                    else
                    {
                        pt[0] = new Point(0, 0);
                        pt[1] = new Point(x2, 0);
                        pt[2] = new Point(x2, y2);
                        pt[3] = new Point(x1, y2);
                        pt[4] = new Point(0, y);
                    }

                    gp.AddPolygon(pt);

                    x = sx / 2;

                    if (x != 0)
                    {
                        // Inflate shrinks the image by sx on each side and by x top and bottom.
                        // Moving Y back up keeps the top edge and raises the bottom by 2x.
                        rectImage.Inflate(-sx, -x);
                        rectImage.Y -= x;
                    }

                    // Adding the shrunk image again fills it back in inside the cut-out.
                    gp.AddRectangle(rectImage);

                    if (onTheRight)
                    {
                        // After the region is built, these points move one pixel left so that
                        // OnPaint's lines at r.Right land on the last visible column; pt[0] is not
                        // drawn.
                        pt[1].X -= 1;
                        pt[2].X -= 1;
                        pt[3].X -= 1;
                        pt[4].X -= 1;
                    }
                }

                Region = new Region(gp);
            }
        }

        if (movie1 != null)
        {
            movie1.Parent = this;
            movie2.Parent = this;

            rt = rectImage;
            // The two ribbons split the image area into top and bottom halves.
            rt.Height >>= 1;
            movie1.Bounds = rt;
            rt.Y += rt.Height;
            movie2.Bounds = rt;
            movie_1 = movie1;
            movie_2 = movie2;
        }

        // Sometimes the sweeping line is a 1-pixel strip along the top or bottom edge, always the
        // bottom with an angled image. Otherwise it underlines the product name, inset 16 or 24
        // pixels on each side.
        if (withBorder && Randoms.NextOneFrom(7))
        {
            r = rectEdge;
            r.Height = 1;

            if (angleImage || Randoms.NextBoolean)
            {
                r.Y = rectEdge.Bottom - 1;
            }
        }
        else
        {
            r = rectName;
            r.Height = large ? 3 : 2;
            r.Width -= 1;
            r.Inflate(setLarge ? -24 : -16, 0);
            r.Y += fontProduct.Height - (large ? 8 : 7);
        }

        colorLine = new ColorLine
        {
            BackColor = Color.Teal,
            ForeColor = Color.Aqua,
            Bounds = r,
            Parent = this
        };
    }

    protected override void Dispose(bool disposing)
    {
        if (!isClosed)
        {
            if (disposing)
            {
                isClosed = true;
                Common.Dispose(movie_1);
                Common.Dispose(movie_2);
                Common.Dispose(theIcon);
                Common.Dispose(theImage);
                Common.Dispose(fontProduct);
                Common.Dispose(fontVersion);
            }
        }

        base.Dispose(disposing);
    }

    protected override void OnPaint(PaintEventArgs ea)
    {
        if (isClosed)
        {
            return;
        }

        // Stock pens and brushes are shared and are not disposed here; only the StringFormat is.
        Pen pen = Pens.Teal;
        Graphics grfx = ea.Graphics;
        Point[] pt = points;
        StringFormat sf = new StringFormat();
        sf.Alignment = StringAlignment.Center;
        Rectangle r = rectImage, rect = rectFrame, rn = rectName;
        bool large = largeSize;

        if (withBorder)
        {
            grfx.DrawRectangle(pen, 0, 0, rectEdge.Width - 1, rectEdge.Height - 1);
        }

        if (smallImage)
        {
            grfx.DrawRectangle(pen, rect.X - 1, rect.Y - 1, rect.Width + 1, rect.Height + 1);
        }
        else if (angleImage)
        {
            grfx.DrawLine(pen, pt[1], pt[2]);
            grfx.DrawLine(pen, pt[2], pt[3]);
            grfx.DrawLine(pen, pt[3], pt[4]);
        }

        if (theImage != null)
        {
            grfx.DrawImage(theImage, r);
        }

        grfx.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);

        r = rn;
        int n = fontProduct.Height;

        // A thick underline pushes the version block and icon further down.
        if (colorLine != null && colorLine.Height > 1)
        {
            n += large ? 8 : 4;
        }

        // The version area is half of the name height left after the title, less a gap, placed at
        // the bottom of rectName. The version is drawn at its top, and the date at its bottom
        // through LineAlignment.Far.
        r.Height = ((rn.Height - n) >> 1) - (large ? 16 : 10);
        r.Y += rn.Height - r.Height + 2;
        Rectangle rt = rn;
        rt.Y -= 4;

        Brush brush = Brushes.Teal;
        Brush b = Brushes.DarkSlateGray;

        grfx.DrawString(product, fontProduct, brush, rt, sf);

        if (theIcon != null)
        {
            // Centres the 48- or 32-pixel icon by subtracting half its size. Its y is 1.5 times n
            // from the top of the form.
            grfx.DrawImage(theIcon, rn.X + (rn.Width >> 1) - (large ? 24 : 16),
            (n * 3 >> 1) + (large ? 4 : 0));
        }

        grfx.DrawString("v. " + version, fontVersion, b, r, sf);
        sf.LineAlignment = StringAlignment.Far;
        grfx.DrawString(verDate, fontVersion, b, r, sf);
        sf.Dispose();
    }
}

/// <summary>
/// Draws a teal strip with a gradient band that sweeps along its longer side in 3 seconds, then
/// pauses 3 seconds and repeats. The timer starts on the first background paint, and each tick
/// repaints only when the band has moved.
/// </summary>
internal class ColorLine : Control
{
    private Timer timer;

    private int position;

    private bool isPaused;

    private DateTime start;

    private DateTime pause;

    public ColorLine()
    {
        DoubleBuffered = true;
        timer = new Timer();
        timer.Interval = 20;
        timer.Tick += new EventHandler(Timer_Tick);
    }

    private void Timer_Tick(object sender, EventArgs ea)
    {
        if (Common.IsVisible(this))
        {
            if (isPaused)
            {
                // After the pause, the sweep restarts from position 0.
                if (DateTime.Now - pause > TimeSpan.FromSeconds(3))
                {
                    start = DateTime.Now;
                    position = 0;
                    isPaused = false;
                }
                return;
            }

            int n;
            Size sz = ClientSize;
            n = Math.Max(sz.Width, ClientSize.Height);

            // Position grows in proportion to elapsed time, so the band crosses the full length in
            // 3000 ms. Example: length 200 after 1500 ms gives 100.
            int pos = (int)((DateTime.Now - start).TotalMilliseconds * n) / 3000;

            if (position != pos)
            {
                position = pos;
                Refresh();
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            timer.Stop();
        }

        base.Dispose(disposing);
    }

    protected override void OnPaintBackground(PaintEventArgs ea)
    {
        Rectangle r = ClientRectangle;

        if (Common.IsEmpty(r))
        {
            return;
        }

        Graphics grfx = ea.Graphics;
        grfx.Clear(BackColor);

        // The first paint starts the timer already paused, so the first sweep begins 3 seconds
        // after the strip appears.
        if (!timer.Enabled)
        {
            pause = DateTime.Now;
            isPaused = true;
            timer.Start();
        }

        if (position > 0)
        {
            LinearGradientMode mode;
            int width = r.Width, height = r.Height;

            Rectangle rect;

            if (width < height)
            {
                mode = LinearGradientMode.Vertical;
                r.Height = height / 3;
                // The band is a third of the length long and trails behind position, so it enters
                // from before the start.
                r.Y = position - r.Height;
                rect = r;
                rect.Height >>= 1;

                // Once the band's near edge passes the far end, it is fully out of view and the
                // 3-second pause begins.
                if (r.Y > height)
                {
                    isPaused = true;
                    pause = DateTime.Now;
                    return;
                }
            }
            else
            {
                r.Width = width / 3;
                mode = LinearGradientMode.Horizontal;
                r.X = position - r.Width;
                rect = r;
                rect.Width >>= 1;

                if (r.X > width)
                {
                    isPaused = true;
                    pause = DateTime.Now;
                    return;
                }
            }

            LinearGradientBrush brush = new LinearGradientBrush(rect, BackColor, ForeColor, mode);
            // The gradient covers half the band and TileFlipXY mirrors it, so the colour goes from
            // back to fore and back again.
            brush.WrapMode = WrapMode.TileFlipXY;
            grfx.FillRectangle(brush, r);
            brush.Dispose();
        }
    }
}
