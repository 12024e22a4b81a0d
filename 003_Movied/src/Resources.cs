/*
 * Loads embedded icons and bitmaps by resource name relative to the namespace of `Resources`, and
 * can size an icon as a square.
 */
using System.Drawing;
using System.Windows.Forms;

public static class Resources
{
 public static Icon GetIcon(string name)
 {return new Icon(typeof(Resources), name);}

 public static Bitmap GetBitmap(string name)
 {return new Bitmap(typeof(Resources), name);}

 public static Icon GetIcon(string name, int side)
 {return new Icon(GetIcon(name), side, side);}
}
