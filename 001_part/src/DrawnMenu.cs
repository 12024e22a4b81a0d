/*
 * Menu item base that can draw itself with colors derived from MenuColor, gradient fills and a
 * check mark zone. All items share one font and row height, which InitMenuFont computes lazily.
 * Measuring reserves a left check zone and right padding, and drawing uses the same zone width.
 * Whether an item is owner-drawn is fixed at construction from SelfDrawnMenu, so that flag must be
 * set before menus are built.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

internal class DrawnMenu : MenuItem
{
	static Font itemsFont;
	static Font configFont;
	static int itemHeight;

	/// <summary>
	/// Read only when the font data is recomputed, so a change takes effect after ItemsFont is
	/// assigned again.
	/// </summary>
	public static int ItemHeight	= 0; // desired height (less its default or computed)
	public static int ItemRightZone	= 0; // additional right padding (or zero)

	public static Font ItemsFont
	{
		set
		{
			configFont = value;
			// Clearing the cached font makes InitMenuFont recompute both the font and the row
			// height on next use.
			itemsFont = null;
		}
		get
		{
			InitMenuFont();
			return itemsFont;
		}
	}

	/// <summary>
	/// Set once, to the row height, from the first non-separator item measured.
	/// </summary>
	static int ItemCheckZone	= 0; // allow Check mark (zero computed)

	public static bool SelfDrawnMenu;
	public static bool GradientSelect;
	public static bool SystemMenuFont;

	public static void InitMenuFont()
	{
		if (itemsFont == null)
		{
			if (configFont == null)
			{
				configFont = Fonts.GetFont("MenuItemsFont", "Arial", 9);
			}
			itemsFont = SystemMenuFont ? SystemInformation.MenuFont : configFont;

			// Example: a configured font 14 pixels high gives 21; with ItemHeight 0 the row height
			// becomes 24, while an ItemHeight of 30 is kept as is.
			int fontHeight = SystemMenuFont? SystemInformation.MenuHeight : itemsFont.Height * 3 / 2;
			itemHeight = ItemHeight;
			if (itemHeight < fontHeight)
			{
				itemHeight = fontHeight + 3;
			}
		}
	}

	public static int MenuLight = 75;
	public static int MenuDark = - 25;
	public static Color MenuColor = SystemColors.Control;

	public static Image CheckImage = Images.GetBitmap("MenuCheck");

	private string RemoveChars()
	{
		// Drops mnemonic ampersands but keeps doubled ones as a literal, so "Save && E&xit"
		// becomes "Save & Exit"; \x7F only holds the doubled pairs during the swap.
		return Text.Replace("&&", "\x7F").Replace("&", "").Replace("\x7F", "&");
	}

	protected override void OnMeasureItem(MeasureItemEventArgs ea)
	{
		if (SelfDrawnMenu)
		{
			string text = RemoveChars();
			if (IsSeparator(text))
			{
				ea.ItemWidth = ea.ItemHeight = 8;
				return;
			}
			// ItemsFont is read first, which also makes sure itemHeight is computed before the
			// next line uses it.
			ea.ItemWidth = (int)ea.Graphics.MeasureString(text, ItemsFont).Width + 10;
			ea.ItemHeight = itemHeight;
	
			if (ItemCheckZone == 0)
			{
				// Also overwrites ItemRightZone, so the right padding equals the row height. For
				// example, text 60 wide with height 24 yields 60 + 10 + 24 + 24 = 118.
				ItemRightZone = ItemCheckZone = itemHeight;
			}
			ea.ItemWidth += ItemCheckZone + ItemRightZone;
		}
		else
		{
			base.OnMeasureItem(ea);
		}
	}

	protected override void OnDrawItem(DrawItemEventArgs ea)
	{
		if (SelfDrawnMenu)
		{
			Rectangle bounds = ea.Bounds;
			Graphics graf = ea.Graphics;
			DrawItemState istate = ea.State;

			bool isSeparator = IsSeparator(RemoveChars());
			bool isChecked	= !isSeparator && (istate & DrawItemState.Checked)  != 0;
			bool isSelected	= !isSeparator && (istate & DrawItemState.Selected) != 0;
			bool isEnabled	= !isSeparator && (istate & (DrawItemState.Disabled | DrawItemState.Grayed)) == 0;

			Color menuColor = MenuColor;
			// Chooses whether MenuDark or MenuLight shifts the base color, and sets the sign of
			// most later offsets.
			bool UsualMenu = Colors.IsDarkColor(menuColor);

			int hue, lum, sat;
			Colors.ColorToHLS(menuColor, out hue, out lum, out sat);
			menuColor = Colors.GetRelColor(menuColor, UsualMenu? MenuDark: MenuLight);

			Color zc1, zc2, zc3;
				zc1 = Colors.GetRelColor(menuColor, UsualMenu?  20: -20);
				zc2 = Colors.GetRelColor(menuColor, UsualMenu?  12: -12);
				zc3 = Colors.GetRelColor(menuColor, UsualMenu?  40: -15);
			Color rel2 = menuColor;

			// Lightness is taken from MenuColor before the shift. Above 220, the border color is
			// rebuilt from the system highlight color when saturation is 8 or less.
			bool veryLight = lum > 220;
			if (veryLight) // very LIGHT!
			{
				zc2 = sat > 8? Colors.GetRelColor(zc2, -10) : Colors.GetRelColor(SystemColors.MenuHighlight, 70);
				if (isSelected)
				{
					if (isEnabled)
					{
						zc3 = zc2;
						rel2 = Colors.GetRelColor(zc2, 40);
					}
					zc1 = Colors.GetRelColor(zc2, -10);
				}
			}

			Pen border = new Pen(zc2);
			LinearGradientBrush gradient1 = null;
			Brush brush = null;

			if (isSelected && isEnabled)
			{
				if (GradientSelect)
				{
					// The swap keeps the brighter color at the top of the vertical gradient.
					if (zc3.GetBrightness() > rel2.GetBrightness())
					{
						Color t = rel2; rel2 = zc3; zc3 = t;
					}
					gradient1 = new LinearGradientBrush (bounds, rel2, zc3, LinearGradientMode.Vertical);
				}
				else
				{
					brush = new SolidBrush(Colors.GetRelColor(zc3, veryLight? 20: UsualMenu? 9: -9));
				}
			}
			else
			{
				// Unselected or disabled rows, separators included, get a horizontal gradient from
				// rel2 to zc3.
				gradient1 = new LinearGradientBrush (bounds, rel2, zc3, LinearGradientMode.Horizontal);
			}

			if (gradient1 != null)
			{
				gradient1.WrapMode = WrapMode.TileFlipXY;
				brush = gradient1;
			}

			graf.FillRectangle(brush, bounds);

			if (isSelected)
			{
				Pen bord = new Pen(zc1);
				// Shrunk by one pixel so the outline's right and bottom edges stay inside the
				// item.
				Rectangle rect = bounds; rect.Width--; rect.Height--;
				graf.DrawRectangle(bord, rect);
				bord.Dispose();
			}

			int xzone = ItemCheckZone;
			if (isChecked) // Checked
			{
				Image check = CheckImage;
				// Centers the check image inside the left check zone, whose width is
				// ItemCheckZone.
				int l = bounds.Left + (xzone - check.Width)/2;
				int t = bounds.Top + (bounds.Height - check.Height)/2;
				if (isEnabled)
				{
					graf.DrawImage(check, l, t);
				}
				else
				{
					ControlPaint.DrawImageDisabled(graf, check, l, t, rel2);
				}
			}

			bounds.X += xzone;
			bounds.Width -= xzone;
			// Vertical divider between the check zone and the text area.
			graf.DrawLine(border, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom);

			if (!isSeparator)
			{
				bounds.X += 6;
			}

			if (isSeparator)
			{
				int m = bounds.Top + bounds.Height / 2;
				graf.DrawLine(border, bounds.Left, m, bounds.Right, m);
			}
			else
			{
				// Text contrast is 55 when disabled, 99 when selected and 97 otherwise, applied
				// with the sign chosen by UsualMenu.
				int contrast = !isEnabled? 33+22 :
					isSelected? 66+33 : 97;
				Color textColor = Colors.GetRelColor(menuColor, UsualMenu? contrast: -contrast);
				if (!isEnabled)
				{
					textColor = Colors.ToGrayColor(textColor);
				}

				StringFormat frmt = new StringFormat();

				frmt.LineAlignment = StringAlignment.Center;
				Brush brush2 = new SolidBrush(textColor);
				Rectangle textRect = bounds;
				textRect.Height--;
				graf.DrawString(RemoveChars(), ItemsFont, brush2, textRect, frmt);
				brush2.Dispose();

				frmt.Dispose();
			}
			border.Dispose();
			// brush is never null here, because every branch above assigns either a solid or a
			// gradient brush.
			brush.Dispose();
		}
		else
		{
			base.OnDrawItem(ea);
		}
	}

	public DrawnMenu() : base()
	{
		OwnerDraw = SelfDrawnMenu;
	}

	public static bool IsSeparator(string name)
	{
		return Common.IsEmpty(name) || name == "-";
	}
}
