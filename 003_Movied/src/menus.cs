#region Using directives

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Specialized;

#endregion

public class MenuItemEx: MenuItem
{
	public string HelpText = null;

	public static StateCallback MenuPopup;
	public static EventCallback MenuClose;
	public static StateCallback ItemAbout;
	public static NamedCallback ItemClicked;
	public static StateCallback ItemCommand;

	public static StateCallback ColorDialogChanged;

    private static Font itemsFont = null;
    private static int itemHeight;
    public static Font ItemsFont
    {
        get
        {
    	    Font font = itemsFont;
            if (font == null)
            {
                bool system = SystemMenuFont;
                // The font and itemHeight are computed once, on first access; itemHeight is only
                // valid after ItemsFont has been read.
                font = itemsFont = system ? SystemInformation.MenuFont : Fonts.GetFont("MenuFont", "Arial", 9);
                // The custom font needs at least one and a half times its height per row; for
                // example, a 14-pixel font gives a minimum of 21.
                int min = system ? SystemInformation.MenuHeight : Common.Scale(font.Height, 3, 2);
                int val = AppConfig.ItemHeight;
                // A configured height below the minimum is replaced by the minimum plus 3, not by
                // the minimum alone.
                itemHeight = val < min ? min + 3 : val;
            }
            return font;
        }
    }

    private static int CheckZone = 0;
	public static int RightZone = 0;
	public static bool OwnerDrawItems = false;
    public static bool SystemMenuFont = false;
    public static Image CheckImage;

    private string GetNextText(out string show)
    {
        string text = this.Text;
        // Names with parts are resource-backed, so their text has its ampersands removed entirely;
        // other text only collapses the escaped "&&" back into one "&".
        text = BaseStrings.HasNameParts(this.Name) ? Common.RemoveAmper(text) : text.Replace("&&", "&");
        string[] parts = Common.Split(text, '\t');
        bool more = parts.Length > 1;
        // Text after the first tab is the shortcut, drawn right-aligned; null means there is none.
        text = more ? parts[1] : null;
        show = parts[0];
        return text;
    }

    static ListDictionary baseColors = new ListDictionary();

    protected static Color SetBaseColor(Object sender)
    {
        Menu menu = (Menu)sender;
        BaseForm form = GetMenuForm(menu);
        bool main = menu.GetMainMenu() == menu;
        // Without a form, black mode applies as configured.
        bool light = !AppConfig.BlackMode || form != null && form.LightColor != AppConfig.BlackMode;
        Color color = main ? SystemColors.Control : (form != null && (!light && AppConfig.LightMenu || light && AppConfig.SameColor)) ? form.UsedBaseColor : light ? AppConfig.MenuColor : AppConfig.ColorLight;
        // The color is cached per menu so OnDrawItem reuses the value set on popup rather than
        // computing it for every item.
        baseColors[menu] = color;
        return color;
    }

	protected override void OnMeasureItem(MeasureItemEventArgs ea)
	{
		if (!OwnerDrawItems)
		{
			base.OnMeasureItem(ea);
			return;
		}
		if (IsSeparator(this))
		{
			ea.ItemWidth = ea.ItemHeight = 8;
			return;
		}
		string show;
		string text = GetNextText(out show);
		ea.ItemWidth = (int)ea.Graphics.MeasureString(show, ItemsFont).Width + 10;
		ea.ItemHeight = itemHeight;
		if (GetMainMenu() != Parent)
		{
            // The check column and the right margin are both fixed to the item height the first
            // time a submenu item is measured, and are shared by all menus after that.
            if (CheckZone == 0)
            {
        		RightZone = CheckZone = itemHeight;
            }
			if (text != null)
			{
				// The extra 16 pixels leave a gap before the right-aligned shortcut text that
				// follows the tab.
				ea.ItemWidth += 16;
			}
			ea.ItemWidth += CheckZone + RightZone;
		}
	}

	protected override void OnDrawItem(DrawItemEventArgs ea)
	{
		if (!OwnerDrawItems)
		{
			base.OnDrawItem(ea);
			return;
		}
		Rectangle rect = ea.Bounds;
		if (Common.IsEmpty(rect))
		{
			return;
		}
		bool sep = IsSeparator(this);
		bool disabled = !sep && !Enabled;
		bool selected = !sep && (ea.State & DrawItemState.Selected) != 0;
		bool check = !sep && Checked;

		Menu menu = Parent;
        BaseForm form = GetMenuForm(menu);
        bool main = GetMainMenu() == menu;
		object brush = Common.GetItem(baseColors, menu);
        Color baseColor = brush != null ? (Color)brush : SetBaseColor(menu);

		// Without a form, only the base color decides whether items outside the main menu are dark.
		bool dark = !main && (form == null || !form.LightColor) && Colors.IsDarkColor(baseColor);
		if (!main)
		{
			baseColor = Colors.GetRelColor(baseColor, dark ? AppConfig.MenuBlack : AppConfig.MenuLight);
		}
		int mono = disabled ? (dark ? AppConfig.BrightBlack : AppConfig.BrightLight) : (selected ? 99 : 97);
		Color front = Colors.GetRelColor(baseColor, dark ? mono : -mono);
		if (disabled)
		{
			front = Colors.Grayed(front, dark ? AppConfig.GrayInBlack : AppConfig.GrayInLight);
		}
		int black = AppConfig.BlackGrad;
		int light = AppConfig.LightGrad;
		Color separ = Colors.GetRelColor(baseColor, dark ? -black/ 8 : -light / 8);
		Color altcolor = Colors.GetRelColor(baseColor, dark ? black * 3 / 8 : light * 3 / 8);
		Color backcolor1 = baseColor;
		Color backcolor2 = baseColor;
		if (!main)
		{
			int h, l, s;
			Colors.ColorToHLS(backcolor2, out h, out l, out s);
			// On very light backgrounds (lightness above 210) the accent color is darkened, or
			// taken from the system highlight when the background is nearly gray, so that the
			// selection stays visible.
			if (l > 210)
			{
				altcolor = s > 8 ? Colors.GetRelColor(altcolor, -10) : Colors.GetRelColor(SystemColors.MenuHighlight, 70);
				if (selected)
				{
					separ = Colors.GetRelColor(altcolor, -10);
					if (!disabled)
					{
						backcolor2 = altcolor;
					}
				}
			}
		}

		Brush back1 = null;
        LinearGradientBrush lback1 = null;
		Pen altpen = new Pen(altcolor);
		Brush fore = sep ? null : new SolidBrush(front);
		Font ifont = ItemsFont;

		if (main)
		{
			if (selected)
			{
				lback1 = new System.Drawing.Drawing2D.LinearGradientBrush(rect, baseColor, Colors.GetRelColor(baseColor, AppConfig.BlackMode ? -16 : -12), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
			}
			else
			{
				back1 = new SolidBrush(baseColor);
			}
		}
		else
		{
			backcolor1 = Colors.GetRelColor(backcolor2, dark ? black : light);
			if (selected && (!disabled || !(dark ? AppConfig.BlackEmpty : AppConfig.LightEmpty)))
			{
				if (dark ? AppConfig.DarkItems : AppConfig.LightItems)
				{
					// The brighter color is always placed first, so the vertical gradient runs
					// from light to dark whatever the sign of the configured offsets.
					if (backcolor2.GetBrightness() > backcolor1.GetBrightness())
					{
						Colors.Swap(ref backcolor1, ref backcolor2);
					}
					lback1 = new LinearGradientBrush(rect, backcolor1, backcolor2, LinearGradientMode.Vertical);
				}
				else
				{
					back1 = new SolidBrush(Colors.GetRelColor(backcolor2, dark ? black * 4 / 8 : light * 4 / 8));
				}
			}
			else
			{
				lback1 = new LinearGradientBrush(rect, backcolor1, backcolor2, LinearGradientMode.Horizontal);
			}
		}

		if (lback1 != null)
		{
			// TileFlipXY keeps the gradient from showing a seam line at the edge of the rectangle.
			lback1.WrapMode = WrapMode.TileFlipXY;
			back1 = lback1;
		}

		Graphics graph = ea.Graphics;
		graph.FillRectangle(back1, rect);
		if (selected)
		{
			Pen pen = new Pen(main ? Colors.GetRelColor(baseColor, -24) : separ);
			Rectangle sel = rect;
			// DrawRectangle draws one pixel beyond the width and height, so the frame is shrunk to
			// stay inside the item bounds.
			sel.Width -= 1;
			sel.Height -= 1;
			graph.DrawRectangle(pen, sel);
			pen.Dispose();
		}
		if (!main)
		{
			int width = CheckZone;
			if (check)
			{
				Image img = CheckImage;
				int left = rect.Left + (width - img.Width) / 2;
				int top = rect.Top + (rect.Height - img.Height) / 2;
				if (disabled)
				{
					ControlPaint.DrawImageDisabled(graph, img, left, top, backcolor1);
				}
				else
				{
					graph.DrawImage(img, left, top);
				}
			}
			// The text area starts after the check column, which is bordered by a vertical line.
			rect.X += width;
			rect.Width -= width;
			graph.DrawLine(altpen, rect.Left, rect.Top, rect.Left, rect.Bottom);
			if (!sep)
			{
				rect.X += 6;
			}
		}
		if (sep)
		{
			if (!main)
			{
				int y = rect.Top + rect.Height / 2;
				graph.DrawLine(altpen, rect.Left, y, rect.Right, y);
			}
			else
			{
				int x = rect.Left + rect.Width / 2;
				graph.DrawLine(altpen, x, rect.Top, x, rect.Bottom);
			}
		}
		else
		{
			string show;
			string text = GetNextText(out show);
			StringFormat format = Common.GetStringFormat(main);
			rect.Height -= 1;
			graph.DrawString(show, ifont, fore, rect, format);
			if (text != null)
			{
				rect.Width -= 16;
				format.Alignment = StringAlignment.Far;
				graph.DrawString(text, ifont, fore, rect, format);
			}
			format.Dispose();
		}

		Common.Dispose(altpen);
		Common.Dispose(back1);
		Common.Dispose(fore);
	}

	public MenuItemEx(string name)
		: this(name, (EventHandler)null)
	{
	}

	public MenuItemEx(string name, EventHandler onClick)
	{
		// The caller's handler is attached first, so it runs before Menu_Click raises the shared
		// callbacks.
		Click += onClick;
		this.Text = this.Name = name;
		// Name must be set before ApplyLanguage, which looks the text up by name.
		this.ApplyLanguage();
		Click += Menu_Click;
		Select += Menu_About;
		if (OwnerDrawItems)
		{
			OwnerDraw = true;
		}
	}

	public MenuItemEx AddSeparator()
	{
		return AddSeparator(this);
	}

	public MenuItemEx AsText(string text)
	{
		return AsText(this, text);
	}

	public MenuItemEx Add(string name, bool prev)
	{
		if (prev)
		{
			this.AddSeparator();
		}
		return this.Add(name, (EventHandler)null);
	}

	public MenuItemEx Add(string name, EventHandler onClick)
	{
		return Add(this, name, onClick);
	}

	public MenuItemEx AddWithParent(string name)
	{
		return this.AddWithParent(this.Name, name);
	}

	public MenuItemEx AddWithParent(string parent, string name)
	{
		return this.AddWithParent(parent, name, (EventHandler)null);
	}

	public MenuItemEx AddWithParent(string parent, string name, EventHandler onClick)
	{
		return this.Add(BaseStrings.WholeName(parent, name), onClick);
	}

	public MenuItemEx AddFullName(string fullName)
	{
		string name = BaseStrings.BaseName(fullName);
		string next = BaseStrings.NextName(fullName);
		// A full name with no more parts is the last level; otherwise the rest of the path is
		// added under the item that was found or created.
		bool last = name == fullName;
		fullName = BaseStrings.WholeName(this.Name, name);
		MenuItemEx item = this.FindItem(name, false);
		if (item == null)
		{
			item = this.Add(fullName, false);
		}
		else if (last && item.IsParent)
		{
        	item = this.Add(fullName, true);
		}
		return last ? item : item.AddFullName(next);
	}

	public MenuItemEx FindItem(string name, bool inner)
	{
		return FindItem(this, name, inner);
	}

    public int ItemsCount
    {
        get { return MenuItemEx.GetItemsCount(this); }
    }

	public static bool IsSeparator(string name)
	{
		return name == "-";
	}

	public static bool IsSeparator(MenuItem menuItem)
	{
		return menuItem != null && IsSeparator(menuItem.Name);
	}

	public static bool IsSeparator(Menu menu, int index)
	{
		int count = MenuItemEx.GetItemsCount(menu);
		// An index outside the list counts as a separator, so the Normalize checks at both ends
		// need no extra bounds tests.
		return index < 0 || index >= count || IsSeparator(menu.MenuItems[index]);
	}

	public static MenuItemEx AddSeparator(Menu menu)
	{
		return Add(menu, "-");
	}

	public static MenuItemEx Add(Menu menu, string name)
	{
		return Add(menu, name, (EventHandler)null);
	}

	public static MenuItemEx AsText(Menu menu, string text)
	{
		MenuItemEx item = MenuItemEx.Add(menu, (string)null);
		item.Text = text.Replace("&", "&&");
		return item;
	}

	public static MenuItemEx AddWithParent(Menu menu, string name)
	{
		return MenuItemEx.Add(menu, BaseStrings.WholeName(menu.Name, name));
	}

	public static MenuItemEx Add(Menu menu, string name, EventHandler onClick)
	{
		MenuItemEx menuItem = new MenuItemEx(name, onClick);
		menu.MenuItems.Add(menuItem);
		return menuItem;
	}

	public static MenuItemEx AddAndFill(Menu menu, string wholeName)
	{
        MenuItemEx newMenu = Add(menu, wholeName);
        FillItems(newMenu, wholeName);
        return newMenu;
	}

	public static void FillItems(Menu menu, string menuName)
	{
		StringCollection strings = FileStrings.GetStrings(menuName);
		if (strings != null)
		{
			int i = 0;
			string name;
			string text;

			while (i < strings.Count)
			{
				name = strings[i++];
				// Resource strings come in name and text pairs; an odd count throws on the last
				// read.
				text = strings[i++];
				if (IsSeparator(name) || IsSeparator(text))
				{
					AddSeparator(menu);
					continue;
				}
				// Each item is filled recursively from the resource named by its full name, so
				// nested submenus come from their own string lists.
				AddAndFill(menu, BaseStrings.WholeName(menuName, name));
			}
			MenuItem menuItem = menu as MenuItem;
			if (menuItem != null)
			{
				menuItem.Popup += Menu_Popup;
			}
		}
	}

	public static Form GetForm(Menu menu)
	{
		Control control = GetControl(menu);
		if (control != null)
		{
			return control is Form ? (Form)control : control.FindForm();
		}
		return Program.TheForm;
	}

	public static Control GetControl(Menu menu)
	{
		MainMenu mainMenu = menu.GetMainMenu();
		if (mainMenu != null)
		{
			return mainMenu.GetForm();
		}
		ContextMenu contextMenu = menu.GetContextMenu();
		return contextMenu.SourceControl;
	}

	public static BaseForm GetMenuForm(Menu menu)
    {
        return GetForm(menu) as BaseForm;
    }

	protected override void OnSelect(EventArgs ea)
	{
		base.OnSelect(ea);
		if (this.IsParent)
		{
			OnPopup(null);
		}
	}

	public static IEnumerator GetEnumerator(Object menu)
	{
		// A copy: a popup may rebuild the menu that it goes through, which Mono's collection refuses.
		return new ArrayList(((Menu)menu).MenuItems).GetEnumerator();
	}

	public static void Show(Menu menu, string name, bool state)
	{
		MenuItemEx menuItem = MenuItemEx.FindItem(menu, name, false);
		if (menuItem != null)
		{
			menuItem.Visible = state;
		}
	}

	public static void Prev(Menu menu, string name, bool state)
	{
		MenuItem menuItem = FindItem(MenuItemEx.FindItem(menu, name), -1);
		if (menuItem != null)
		{
			menuItem.Visible = state;
		}
	}

	public static MenuItem FindItem(MenuItem menuItem, int plus)
	{
		if (menuItem == null)
		{
			return null;
		}
		int index = menuItem.Index + plus;
		Menu menu = menuItem.Parent;
		return index >= 0 && index < MenuItemEx.GetItemsCount(menu) ? menu.MenuItems[index] : null;
	}

	public static MenuItemEx FindMenu(Menu menu, string name)
	{
		return MenuItemEx.FindItem(menu, name, true, true);
	}

	public static MenuItemEx FindItem(Menu menu, string name)
	{
		return MenuItemEx.FindItem(menu, name, true);
	}

	public static MenuItemEx FindItem(Menu menu, string name, bool inner)
	{
        return FindItem(menu, name, inner, false);
	}

	public static MenuItemEx FindItem(Menu menu, string name, bool inner, bool subMenu)
	{
		IEnumerator enumerator = GetEnumerator(menu);
		while (enumerator.MoveNext())
		{
			MenuItem menuItem = (MenuItem)enumerator.Current;
			string itemName = menuItem.Name;
			if (BaseStrings.IsThisName(itemName, name))
			{
                if (!subMenu || menuItem.IsParent)
                {
                    return (MenuItemEx)menuItem;
                }
			}
			if (inner)
			{
				MenuItemEx menuEx = MenuItemEx.FindItem(menuItem, name, inner, subMenu);
				if (menuEx != null)
				{
					return menuEx;
				}
			}
		}
		return null;
	}

	public static void Normalize(Menu menu)
	{
		// Going from the end backwards keeps the lower indexes valid while items are removed.
		for (int i = LastIndex(menu); i >= 0; i--)
		{
			if (IsSeparator(menu, i))
			{
				menu.MenuItems.RemoveAt(i);
			}
		}
	}

	public static void Normalize(Menu menu, bool alone)
	{
		int last = LastIndex(menu);
		for (int i = last; i >= 0; i--)
		{
			if (IsSeparator(menu, i))
			{
				// This removes separators at either end and doubled separators; with alone set, it
				// also removes a separator that stands between separators two places away.
				if (i == last || i == 0 || i > 0 && (IsSeparator(menu, i - 1) || alone && IsSeparator(menu, i - 2) && IsSeparator(menu, i + 2)))
				{
					menu.MenuItems.RemoveAt(i);
				}
			}
		}
	}

	public static void RemoveItem(Menu menu, string menuName, string itemName)
	{
		MenuItemEx menuEx = FindMenu(menu, menuName);
		if (menuEx != null)
		{
			MenuItemEx.RemoveItem(menuEx, itemName);
		}
	}

	public static void RemoveItem(Menu menu, string itemName)
	{
		// The search starts again after every removal, so every match at any depth is removed.
		for (MenuItemEx menuItem = FindItem(menu, itemName); menuItem != null; menuItem = FindItem(menu, itemName))
		{
			Menu mainMenu = menuItem.Parent;
			if (mainMenu != null)
			{
				mainMenu.MenuItems.Remove(menuItem);
			    Normalize(mainMenu, false);
			}
		}
	}

	public static void Correct(Menu menu, string itemName, StringCollection names)
	{
		MenuItemEx parent = FindMenu(menu, itemName);
		if (parent != null && parent.IsParent)
		{
			Menu.MenuItemCollection menuItems = parent.MenuItems;
			// The first item's name gives the prefix for the new items; the first two items are
			// kept whatever the names contain.
			itemName = BaseStrings.PrevName(menuItems[0].Name);
			string pureName;
			for (int i = LastIndex(parent); i > 1; i--)
			{
				pureName = Strings.LastName(menuItems[i]);
				if (!names.Contains(pureName))
				{
					menuItems.RemoveAt(i);
				}
			}
			StringEnumerator enumerator = names.GetEnumerator();
			while (enumerator.MoveNext())
			{
				pureName = enumerator.Current;
				if (parent.FindItem(pureName, false) == null)
				{
					parent.Add(BaseStrings.WholeName(itemName, pureName), false);
				}
			}
		}
	}

	public static int GetItemsCount(Menu menu)
	{
        return menu.MenuItems.Count;
	}

	public static int LastIndex(Menu menu)
	{
		return GetItemsCount(menu) - 1;
	}

	public static int GetItems(Menu menu, int startIndex, out int firstSeparator, out string[] texts, out MenuItem[] items)
	{
		Menu.MenuItemCollection menuItems = menu.MenuItems;
		int itemsCount = menuItems.Count - startIndex;
        items = new MenuItem[itemsCount];
        texts = new string[itemsCount];
        int i;
		int count = 0;
        firstSeparator = 0;
		for (i = 0; i < itemsCount; i++)
		{
			MenuItem menuItem = menuItems[startIndex + i];
			if (IsSeparator(menuItem))
			{
                if (count == 0)
                {
                    firstSeparator = i;
                }
				count++;
			}
			// Texts and items run in parallel arrays so that Array.Sort can reorder the items by
			// their texts.
			texts[i] = menuItem.Text;
            items[i] = menuItem;
		}
		return count;
	}

	public static Menu SetItem(MenuItem menuItem)
	{
		Menu menu = menuItem.Parent;
		ClearItems(menu);
		menu.MenuItems.Add(menuItem);
		return menu;
	}

	public static void ClearItems(Menu menu)
	{
		menu.MenuItems.Clear();
	}

    public static void SortItems(Menu menu, bool byWidth)
    {
        MenuItemEx.SortItems(menu, 0, byWidth);
    }

	public static void SortItems(Menu menu, int startIndex, bool byWidth)
	{
        if (MenuItemEx.GetItemsCount(menu) - startIndex < 2)
        {
            return;
        }
        int i, firstSeparator, maxFirst, realCount;
        string[] texts;
        MenuItem[] items;
        int count = MenuItemEx.GetItems(menu, startIndex, out firstSeparator, out texts, out items);
        int itemsCount = items.Length;
        // Sorting is skipped when fewer than two real items remain after the separators are
        // counted.
        if (itemsCount - count < 2)
        {
            return;
        }
		if (byWidth)
		{
			Arrays.SortByWidth(texts, items);
		}
		else
		{
			Array.Sort(texts, items);
		}
        for (i = 0; i < itemsCount; i++)
		{
			// Removing at startIndex again and again clears the whole tail, since the later items
			// shift down.
			menu.MenuItems.RemoveAt(startIndex);
		}
        i = 0;
        realCount = 0;
        for (; i < itemsCount; i++)
        {
            MenuItem menuItem = items[i];
            if (!IsSeparator(menuItem))
            {
        	    if (count != 0)
        	    {
                    // The old separators are dropped, and a new one is added before every third
                    // item from the first separator's position; for example, with firstSeparator
                    // 2, separators come before the sorted items numbered 2, 5 and 8.
                    maxFirst = realCount - firstSeparator;
        			if (maxFirst >= 0 && maxFirst % 3 == 0)
        			{
        				AddSeparator(menu);
        			}
    			}
    			menu.MenuItems.Add(menuItem);
    			realCount++;
    		}
		}
	}

    public static bool ShowContextMenu(ContextMenu menu, Control shower)
    {
        if (menu != null && MenuItemEx.GetItemsCount(menu) != 0)
        {
			menu.Show(shower, Point.Empty);
			return true;
		}
		return false;
    }

	public static void Menu_About(Object sender, EventArgs ea)
	{
        Common.Callback(ItemAbout, sender);
	}

	public static void Menu_Close(Object sender, EventArgs ea)
	{
        Common.Callback(MenuClose);
	}

	public static void Menu_Popup(Object sender, EventArgs ea)
	{
		Common.Callback(MenuPopup, sender);
        if (OwnerDrawItems)
        {
            SetBaseColor(sender);
        }
	}

	public static void Menu_Click(Object sender, EventArgs ea)
	{
		Common.Callback(ItemClicked, ((MenuItemEx)sender).Name);
		Common.Callback(ItemCommand, sender);
	}

	public static void SetPopup(MenuItem menuItem)
	{
		if (menuItem.IsParent)
		{
			// Removing the handler before adding it again keeps it from being attached twice when
			// SetItems runs more than once.
			menuItem.Popup -= Menu_Popup;
			menuItem.Popup += Menu_Popup;
		}
	}
	
	public static void SetItems(Menu menu)
	{
		IEnumerator enumerator = GetEnumerator(menu);
		while (enumerator.MoveNext())
		{
			MenuItem menuItem = (MenuItem)enumerator.Current;
			menuItem.Select -= Menu_About;
			menuItem.Select += Menu_About;
			if (menuItem.IsParent)
			{
				SetPopup(menuItem);
				MenuItemEx.SetItems(menuItem);
            }
            else
            {
				menuItem.Click -= Menu_Click;
				menuItem.Click += Menu_Click;
			}
		}
	}

	public void ApplyLanguage()
	{
		if (!IsSeparator(this) && BaseStrings.HasNameParts(this.Name))
		{
            string text, help;
			Strings.GetMenuItem(this.Name, out text, out help);
			HelpText = help;
			this.Text = text;
			SetLanguage(this);
		}
	}

	public static void ApplyLanguage(Menu menu)
	{
		if (menu != null)
		{
			MenuItemEx menuItem = menu as MenuItemEx;
			if (menuItem != null)
			{
				// Only a top-level item translates itself here.
				if (menuItem.Parent == null)
				{ menuItem.ApplyLanguage(); }
			}
			else
			{
				SetLanguage(menu);
			}
		}
	}

	private static void SetLanguage(Menu menu)
	{
		IEnumerator enumerator = GetEnumerator(menu);
		while (enumerator.MoveNext())
		{
			((MenuItemEx)enumerator.Current).ApplyLanguage();
		}
	}
}

public class ContextMenuEx: ContextMenu
{
	public ContextMenuEx()
		: this(null)
	{ }

    public ContextMenuEx(string name)
	{
		this.Name = name;
		Popup += MenuItemEx.Menu_Popup;
		Collapse += MenuItemEx.Menu_Close;
	}

	public MenuItemEx AddSeparator()
	{
		return Add("-",  null);
	}

	public MenuItemEx AsText(string text)
	{
		return MenuItemEx.AsText(this, text);
	}

	public MenuItemEx Add(string name, EventHandler onClick)
	{
		return MenuItemEx.Add(this, name, onClick);
	}

	public MenuItemEx AddWithParent(string parent, string name)
	{
		return AddWithParent(parent, name, null);
	}

	public MenuItemEx AddWithParent(string parent, string name, EventHandler onClick)
	{
		return Add(BaseStrings.WholeName(parent, name), onClick);
	}

	public void ApplyLanguage()
	{
		MenuItemEx.ApplyLanguage(this);
	}
}

public class ContextMenuOne: ContextMenuEx
{
    public static ContextMenuOne SetContextMenu(Control control, string name)
    {
        ContextMenuOne menu = new ContextMenuOne(name);
        control.ContextMenu = menu;
        return menu;
    }

    public ContextMenuOne(string name)
        : base(name)
    {
        MenuItemEx.FillItems(this, name);
        MenuItemEx.Normalize(this, false);
		MenuItemEx.SetItems(this);
    }
}

public class MainMenuEx : MainMenu
{
	public void ApplyLanguage()
	{
		MenuItemEx.ApplyLanguage(this);
	}

	protected MainMenuEx()
	{
	    Collapse += MenuItemEx.Menu_Close;
	}
}

public class MainMenuOne: MainMenuEx
{
	public MainMenuOne()
	{
		MenuItemEx.FillItems(this, "MainMenu");
	}
}

//--------------------------------------------------------------------------------

public class InTimeData
{
	public DateTime Time;
	public EventCallback Callback;

	public bool Done
	{
		get { return Common.IsEmpty(Time); }
	}

	public InTimeData(DateTime time, EventCallback callback)
	{
		Time = time;
		Callback = callback;
	}

	public void CallMethod()
	{
		// Time is set to MaxValue before the callback runs, so a sweep never fires the entry again
		// unless SetToCall gives it a new time, including from inside the callback.
		Time = DateTime.MaxValue;
		Callback();
	}
}

public static class InTime
{
    private static readonly ArrayList list = new ArrayList();
	private static readonly ArrayList doit = new ArrayList();
    public static readonly System.Windows.Forms.Timer Sync;
	internal static int stopInTime = 0;
    static InTime()
    {
		// A Windows Forms timer ticks on the UI thread, so the callbacks run there.
		System.Windows.Forms.Timer timer = Sync = new System.Windows.Forms.Timer();
		timer.Interval = 90;
        timer.Tick += Timer_Tick;
        timer.Start();
    }

    private static void Timer_Tick(Object sender, EventArgs ea)
    {
		System.Windows.Forms.Timer localSync;
		// Sync is copied to a local so the same object is passed to Enter and Exit.
		Monitor.Enter(localSync = Sync);
		try
		{
			int stop = stopInTime;
			// Stop level 3 skips all callbacks; 2 runs only the run-in-time list; 1 also runs only
			// that list, then resets to 0 so the next tick runs both lists again.
			if (!Program.IsClosing && stop != 3)
			{
				FindToCall(doit, null, false);
				if (stop == 2)
				{
					return;
				}
				else if (stop == 1)
				{
					stopInTime = 0;
					return;
				}
				FindToCall(list, null, false);
			}
		}
		finally
		{
    		Monitor.Exit(localSync);
		}
    }

	public static void SetToCall(EventCallback callback, int msecs)
	{
		SetToCall(callback, msecs, false);
	}

	public static InTimeData FindToCall(EventCallback callback)
	{
		InTimeData result = FindToCall(doit, callback, false);
		if (result != null)
		{
			return result;
		}
		return FindToCall(list, callback, false);
	}

    private static InTimeData FindToCall(ArrayList list, EventCallback callback, bool any)
    {
		System.Windows.Forms.Timer localSync;
		Monitor.Enter(localSync = Sync);
		try
		{
            IEnumerator enumerator;
			InTimeData inTimeData;
			for (enumerator = list.GetEnumerator(); enumerator.MoveNext(); )
			{
				inTimeData = (InTimeData)enumerator.Current;
				// A null callback means a timer sweep: at most one due entry fires per list per
				// tick, so several due callbacks are spread over successive ticks of 90 ms.
				if (callback == null)
				{
					if (DateTime.Now > inTimeData.Time)
					{
						inTimeData.CallMethod();
						break;
					}
					continue;
				}
                // With any false, entries whose Done property is true are skipped; SetToCall
                // passes true so that such an entry is reused and no duplicate is added.
                if (inTimeData.Callback == callback && (any || !inTimeData.Done))
                {
                    return inTimeData; 
                }
            }
		}
		finally
		{
			Monitor.Exit(localSync);
		}
		return null;
    }

	public static void SetToCall(EventCallback callback, int msecs, bool runInTime)
	{
		SetToCall(callback, msecs, runInTime, false);
	}

	public static void SetToCall(EventCallback callback, int msecs, bool runInTime, bool breakTime)
	{
		// Monitor locks are re-entrant, so the nested FindToCall can take the same lock on Sync
		// while this method holds it.
		Monitor.Enter(Sync);
        bool many = msecs > 0;
		ArrayList current = runInTime ? doit : list;
        DateTime setTime = many ? Common.GetInTime(msecs) : DateTime.MaxValue;
        InTimeData saved = FindToCall(current, callback, true);
        if (saved != null)
        {
			// An existing entry is only moved later, never earlier, unless breakTime is set, the
			// entry is done, or msecs is zero or less; zero or less sets MaxValue, which leaves
			// the entry unscheduled.
			if (saved.Done || !many || breakTime || saved.Time < setTime)
			{
				saved.Time = setTime;
			}
        }
		else if (many)
		{
			current.Add(new InTimeData(setTime, callback));
		}
		Monitor.Exit(Sync);
	}
}

//----------------------------------------------

public static class Threading
{
	public static Thread RunInThread(ParameterizedThreadStart threadStart, Object data)
	{
		Thread thread = new Thread(threadStart);
		// STA is set before Start, since the apartment state cannot change once the thread runs;
		// background threads do not keep the process alive when it exits.
		thread.TrySetApartmentState(System.Threading.ApartmentState.STA);
		thread.IsBackground = true;
		thread.Start(data);
		return thread;
	}

	public static Thread RunInThread(ThreadStart threadStart)
	{
		Thread thread = new Thread(threadStart);
		thread.TrySetApartmentState(System.Threading.ApartmentState.STA);
		thread.IsBackground = true;
		thread.Start();
		return thread;
	}
}
