/*
 * Builds context menus from named items whose captions come from the string tables and whose
 * selection drives menu help. Non-separator items report their Name to Program.ShowMenuHelp when
 * highlighted and to Program.ClearMenuHelp when clicked. ApplyLanguage walks the item tree
 * recursively and falls back to the Name when no translation exists.
 */
using System;
using System.Windows.Forms;

internal class MenuItemEx : DrawnMenu
{
	public MenuItemEx(string name, EventHandler onClick)
	{
		Click += onClick;

		// Null, empty and "-" names become separators with no name and no help handlers.
		if (IsSeparator(name))
		{
			Text = "-";
			Name = null;
		}
		else
		{
			Name = name;
			Click += new EventHandler(MenuItem_Click);
			Select += new EventHandler(MenuItem_Select);
		}
	}

	public MenuItemEx Add(string name, EventHandler onClick)
	{
		return Add(this, name, onClick);
	}

	public static MenuItemEx Add(Menu menu, string name, EventHandler onClick)
	{
		var item = new MenuItemEx(name, onClick);
		menu.MenuItems.Add(item);
		return item;
	}

	protected override void OnSelect(EventArgs ea)
	{
		base.OnSelect(ea);
		if (IsParent)
		{
			// Raises Popup for a submenu parent as soon as it is highlighted.
			OnPopup(null);
		}
	}

	static void MenuItem_Select(object sender, EventArgs ea)
	{
		Program.ShowMenuHelp(((MenuItemEx)sender).Name);
	}

	static void MenuItem_Click(object sender, EventArgs ea)
	{
		Program.ClearMenuHelp(((MenuItemEx)sender).Name);
	}

	public void ApplyLanguage()
	{
		if (!IsSeparator(Name))
		{
			string ss = Strings.GetString(Name);
			Text = !Common.IsEmpty(ss)? ss: Name;
			ApplyLanguage(MenuItems);
		}
	}

	public static void ApplyLanguage(Menu.MenuItemCollection menuItems)
	{
		// Every item must be a MenuItemEx, or the implicit cast in foreach throws.
		foreach (MenuItemEx item in menuItems)
		{
			item.ApplyLanguage();
		}
	}

	public static void ApplyLanguage(Menu menu)
	{
		ApplyLanguage(menu.MenuItems);
	}
}

internal class ContextMenuEx : ContextMenu
{
	public static ContextMenuEx GetContextMenu(Control control, bool separated)
	{
		// An existing menu of another type makes this cast throw. When a menu already exists and
		// separated is set, a separator is appended before the caller adds more items.
		ContextMenuEx result = (ContextMenuEx)control.ContextMenu;
		if (result == null)
		{
			control.ContextMenu = result = new ContextMenuEx();
		}
		else if (separated)
		{
			result.Add(null);
		}
		return result;
	}

	public MenuItemEx Add(string name)
	{
		return Add(name, null);
	}

	public MenuItemEx Add(string name, EventHandler onClick)
	{
		return MenuItemEx.Add(this, name, onClick);
	}

	public void ApplyLanguage()
	{
		MenuItemEx.ApplyLanguage(this);
	}
}
