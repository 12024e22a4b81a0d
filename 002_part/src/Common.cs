/*
 * Shared helpers for the rest of the program: string checks and joins that accept null, a splitter
 * for "name : value" lines, HLS color changes done through Shlwapi, and window placement that
 * keeps a form inside the primary screen's working area. The string helpers build on each other:
 * Trim and Length accept null, so IsEmpty, Substring and AddNext do not throw on a null string.
 * Placement runs MoveInScreen, then TestBounds, then InBounds, and every step measures against the
 * same enlarged working area.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
static class Common
{
    [DllImport("Shlwapi.dll")]
    public static extern int ColorHLSToRGB(short hue, short lum, short sat);
    [DllImport("Shlwapi.dll")]
    public static extern void ColorRGBToHLS(int rgb, out int hue, out int lum, out int sat);
    [DllImport("Shlwapi.dll")]
    public static extern int ColorAdjustLuma(int rgb, int data, bool plus);
    public static string Trim(string str)
    {
        return str == null ? str : str.Trim();
    }
    public static int Length(string str)
    {
        return str == null ? 0 : str.Length;
    }
    public static bool IsEmpty(string str)
    {
        return Length(Trim(str)) == 0;
    }
    public static bool TheSame(string a, string b)
    {
        return string.Compare(a, b, true) == 0;
    }
    /// <summary>
    /// Cuts the string to its first count characters and trims it. A negative count, or a string no
    /// longer than count, is only trimmed, so Substring(" mp4 ", -1) gives "mp4" and a null string
    /// stays null.
    /// </summary>
    public static string Substring(string str, int count)
    {
        return Trim(count < 0 || Length(str) <= count ? str : str.Substring(0, count));
    }
    /// <summary>
    /// Appends next after prev with plus between them. A blank next is skipped and a blank prev is
    /// dropped: AddNext(null, "mp4", ",") gives "mp4", then AddNext("mp4", "mkv", ",") gives
    /// "mp4,mkv".
    /// </summary>
    public static string AddNext(string prev, string next, string plus)
    {
        if (!IsEmpty(next))
            return IsEmpty(prev) ? next : (prev + plus + next);
        return prev;
    }
    /// <summary>
    /// Splits "name&lt;chr&gt;data" after cutting at the remark character; the name ends at the first
    /// separator after whitespace ("Format   : AVC", "key = value"), one with no whitespace before it is
    /// skipped, and one at index 0 gives no name. size keeps the longest name seen.
    /// </summary>
    public static bool GetParts(string line, char chr, char rem, out string name, out string data, ref int size)
    {
        name = data = null;
        // IndexOf returns -1 when there is no remark, and Substring treats that as keeping the
        // whole line. A remark at index 0 leaves an empty line, so no parts are found. A null line
        // throws here.
        line = Substring(line, line.IndexOf(rem));
        int n;
        // Each pass searches from n. A hit that follows a non-space character becomes n, and n++
        // resumes the search just after it. In "a:b : c" the colon at 1 is skipped and the one at
        // 4 is kept, giving name "a:b" and data "c". A miss (-1) or a hit at 0 ends the loop with
        // n not above 0.
        for (n = 0; ; n++)
        {
            int m = line.IndexOf(chr, n);
            if ((n = m) <= 0 || char.IsWhiteSpace(line, n - 1))
                break;
        }
        if (n > 0)
        {
            name = Substring(line, n);
            data = line.Substring(n + 1).Trim();
            // size grows even when data turns out blank and the method returns false.
            size = Math.Max(size, name.Length);
        }
        return !IsEmpty(data);
    }

    public static bool IsEmpty(Color color)
    {
        // A ToArgb value of zero is transparent black, and it is treated as empty just like
        // Color.Empty.
        return color.IsEmpty || color.ToArgb() == 0;
    }
    public static Color HueColor(Color color, int hue)
    {
        // ToArgb puts blue in the low byte, where Shlwapi reads red. FromRGB reads that byte back
        // as blue, so the channels come out in the order they went in, and the result is always
        // opaque.
        int rgb = color.ToArgb();
        int h, l, s;
        ColorRGBToHLS(rgb, out h, out l, out s);
        // Keeps the luminance and replaces the hue. Saturation is raised to at least 24, so a gray
        // input still shows the new hue.
        return FromRGB(ColorHLSToRGB((short)hue, (short)l, (short)Math.Max(s, 24)));
    }
    public static Color LumColor(Color color, int lum)
    {
        int rgb = color.ToArgb();
        int h, l, s;
        ColorRGBToHLS(rgb, out h, out l, out s);
        // Keeps the hue, sets the luminance, and keeps saturation at 4 or more.
        return FromRGB(ColorHLSToRGB((short)h, (short)lum, (short)Math.Max(s, 4)));
    }
    public static Color ColorAdjustLuma(Color color, int data)
    {
        // The step is multiplied by ten before Shlwapi applies it.
        return FromRGB(ColorAdjustLuma(color.ToArgb(), data * 10, true));
    }
    static Color FromRGB(int rgb)
    {
        byte[] bytes = BitConverter.GetBytes(rgb);
        return Color.FromArgb(bytes[2], bytes[1], bytes[0]);
    }

    public static bool HasShift
    {
        get
        {
            // Reads the live keyboard state, so the result reflects Shift at the moment of the
            // call, for example inside a click handler.
            return (Control.ModifierKeys & Keys.Shift) != 0;
        }
    }
    public static Rectangle InBounds(Form form)
    {
        Rectangle bounds = SystemInformation.WorkingArea;
        Version v = Environment.OSVersion.Version;
        // When the reported version has major 6 or more and minor 2 or more, the area grows by the
        // form's frame. With Width 816 and ClientSize.Width 800, wide is 14, so bounds becomes 14
        // wider and 7 taller and starts 7 further left.
        if (v.Major >= 6 && v.Minor >= 2)
        {
            int wide = form.Width - form.ClientSize.Width - 2;
            bounds.Width += wide;
            wide /= 2;
            bounds.Height += wide;
            bounds.X -= wide;
        }
        return bounds;
    }
    public static Rectangle TestBounds(Form form, Rectangle full)
    {
        // Top and left are pushed inside first, then the size is shrunk, and only then are right
        // and bottom pulled back. Shrinking before that last step keeps env.Right - full.Width
        // from landing left of env.Left.
        Rectangle env = InBounds(form);
        if (full.Top < env.Top) full.Y = env.Top;
        if (full.Left < env.Left) full.X = env.Left;
        if (full.Width > env.Width) full.Width = env.Width;
        if (full.Height > env.Height) full.Height = env.Height;
        if (full.Right > env.Right) full.X = env.Right - full.Width;
        if (full.Bottom > env.Bottom) full.Y = env.Bottom - full.Height;
        return full;
    }
    public static void MoveInScreen(Form form, ScreenPosition move, bool full)
    {
        Rectangle rect = form.Bounds;
        Rectangle env = InBounds(form);
        int ix = rect.Left, iy = rect.Top;
        int lx = env.Left, ty = env.Top;
        // rx and by are the positions that put the form's right or bottom edge on the working
        // area's edge.
        int rx = env.Right - rect.Width, by = env.Bottom - rect.Height;
        int xm = 0, ym = 0;
        int xs = ix, ys = iy;
        // A value outside these cases leaves the position as it is, and TestBounds still clamps
        // it.
        switch (move)
        {
            case ScreenPosition.Top:
                iy = ty;
                ym = -1;
                break;
            case ScreenPosition.Left:
                ix = lx;
                xm = -1;
                break;
            case ScreenPosition.Right:
                ix = rx;
                xm = 1;
                break;
            case ScreenPosition.Bottom:
                iy = by;
                ym = 1;
                break;
            case ScreenPosition.LeftTop:
                ix = lx;
                iy = ty;
                xm = -1;
                ym = -1;
                break;
            case ScreenPosition.RightTop:
                ix = rx;
                iy = ty;
                xm = 1;
                ym = -1;
                break;
            case ScreenPosition.LeftBottom:
                ix = lx;
                iy = by;
                xm = -1;
                ym = 1;
                break;
            case ScreenPosition.RightBottom:
                ix = rx;
                iy = by;
                xm = 1;
                ym = 1;
                break;
            // Center halves rx and by. xm and ym stay 0, so no stepping applies.
            case ScreenPosition.Center:
                ix = rx / 2;
                iy = by / 2;
                break;
        }
        // Without full, each moving axis steps one 8-pixel cell from the current corner instead of
        // jumping to the edge. Left 100 moving right gives (12 + 1) * 8 = 104, and moving left
        // gives 88. TestBounds then keeps the step inside the area.
        if (!full && move != ScreenPosition.Center)
        {
            if (xm != 0)
                ix = (xs / 8 + xm) * 8;
            if (ym != 0)
                iy = (ys / 8 + ym) * 8;
        }
        rect.Location = new Point(ix, iy);
        form.Bounds = TestBounds(form, rect);
    }

}
