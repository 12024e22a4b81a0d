/*
 * Orders objects by the drawn width of their `ToString` text in a shared font, the menu font by
 * default. Ties fall back to `string.Compare`, and the static `Descending` flag reverses the
 * result.
 */
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

public class WidthComparer : IComparer
{
 private static Graphics grfx;
 internal static Font font;
 public static bool Descending;

 public static void SetMenuFont()
 {
  WidthComparer.font = 
   MenuItemEx.ItemsFont;
 }

 public int Compare(object obj1, object obj2)
 {if (obj1 == obj2) return 0;
  // Null sorts before any object.
  if (obj1 == null) return -1;
  if (obj2 == null) return +1;
  if (WidthComparer.font == null) WidthComparer.SetMenuFont();
  // A hidden control supplies a `Graphics` for measuring, created once and kept in a static field.
  if (grfx == null)
  {Control control = new Control(); control.CreateControl();
   grfx = control.CreateGraphics();
  }
  string text1 = obj1.ToString(), text2 = obj2.ToString();
  // The result is the width difference: texts 40 and 55 wide give -15, so the first text sorts
  // earlier.
  int width = Common.GetStringWidth(grfx, WidthComparer.font,
   text1, true) - Common.GetStringWidth(grfx, WidthComparer.font, text2, true);
  if (width == 0) width = string.Compare(text1, text2);
  if (Descending == false) return width;
  return -width;
 }
}
