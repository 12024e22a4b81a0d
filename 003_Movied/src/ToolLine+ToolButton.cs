/*
 * Builds a flat toolbar from an image strip and a list of button names read through FileStrings.
 * Each ToolButton carries up to three drop-down menus chosen by Shift, Control or no modifier, an
 * optional group name that makes it behave like a radio toggle, and help text. Static callbacks
 * report leaving the bar, hovering a new button and clicking a button. imagesNames must be set
 * before CreateButtons, which builds the buttons and then applies the language texts.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

#region == ToolButton ==

public class ToolButton: ToolBarButton
{
	public Menu MenuN;
	public Menu MenuS;
	public Menu MenuC;

	public string HelpText;
	public string ItemText;
	public string GroupName;

} //- ToolButton

#endregion

#region == ToolLine ==

public class ToolLine: ToolBar
{
	#region -- Initialization --

	public ToolLine(string name)
	{
		Name = name;

		Divider = false;
		AutoSize = false;
		Wrappable = false;
		ResizeRedraw = true;
		DoubleBuffered = true;

		Appearance = ToolBarAppearance.Flat;
	}

	#endregion

	/// <summary>
	/// Extra pixels below the buttons that CreateButtons adds to the bar height.
	/// </summary>
	public int BottomPixel = 2;

	/// <summary>
	/// Button names in image-strip order; a name's index here is its image index.
	/// </summary>
	public string[] imagesNames;

	public static EventCallback ToolBarLeaved;
	public static StateCallback ButtonEntered;
	public static NamedCallback ButtonClicked;

	public ProveCallback ForButtonMenu;

	#region -- Button getting, setting & values --

	///<summary>get by SHORT name</summary>
	private ToolButton GetButton(string name)
	{
		// Tries the name as given, then its last part, then any button whose own last part
		// matches; returns null when none matches.
		var buttons = Buttons;

		var button = buttons[name]; if (button == null)
					 button = buttons[name = BaseStrings.LastName(name)]; if (button == null)
			foreach  (ToolButton item in buttons)
				if   (name == BaseStrings.LastName(item.Name))
					return item;

		return (ToolButton)button;
	}

	/// <summary>
	/// Only the named button in the group stays pushed and the rest are released.
	/// </summary>
	public void SetPushed(string name, string groupName)
	{		
		foreach (ToolButton button in Buttons)
			if (button.GroupName == groupName)
				button.Pushed = button.Name == name;
	}

	public void SetPushed(string name, bool pushed)
	{
		GetButton(name).Pushed = pushed;
	}

	public void SetGroupName(string groupName, int startIndex, int count)
	{
		for (int index = 0; index < count; index++)
		{
			var button = GetButton(imagesNames[startIndex + index]);

			if (button != null)
			{
				button.GroupName = groupName;
				button.Style = ToolBarButtonStyle.ToggleButton;
			}
		}
	}

	public void EnableButton(string name, bool enabled)
	{
		var button = GetButton(name); if (button != null) button.Enabled = enabled;
	}

	public void ShowButton(string name, bool visible)
	{
		var button = GetButton(name); if (button != null) button.Visible = visible;
	}

	/// <summary>
	/// Works by position, so separators count toward start and count.
	/// </summary>
	public void ShowButtons(int start, int count, bool visible)
	{
		for (int i = start; i < start + count; i++)
			Buttons[i].Visible = visible;
	}

	public bool IsEnabled(string name)
	{
		var button = GetButton(name);
		return button != null && button.Visible && button.Enabled;
	}

	#endregion
	#region -- Menus for buttons checking --

	public void SetWithMenu(string name, Menu menuN, Menu menuS, Menu menuC)
	{
		var button = GetButton(name);

		if (button != null)
		{
			button.MenuN = menuN; 
			button.MenuS = menuS; 
			button.MenuC = menuC;
 			button.Style  = ToolBarButtonStyle.DropDownButton;
		}
	}

	public void SetPlusMenu(string name, Menu menuS, Menu menuC)
	{
		var button = GetButton(name);

		if (button != null)
		{
			button.MenuS = menuS;
			button.MenuC = menuC;
		}
	}

	protected override void OnButtonDropDown(ToolBarButtonClickEventArgs ea)
	{
		var button = (ToolButton)ea.Button;
		var menuS  = button.MenuS;
		var menuC  = button.MenuC;

		// Shift picks MenuS and Control picks MenuC when they are set; otherwise MenuN is used. A
		// ForButtonMenu veto clears the drop-down and skips the base handler.
		var menu = Common.IsShift && menuS != null ? menuS : Common.IsControl && menuC != null ? menuC : button.MenuN;

		if (ForButtonMenu != null && !ForButtonMenu(menu))
		{
			button.DropDownMenu = null;
			return;
		}

		MenuItemEx.Menu_Popup(button.DropDownMenu = menu, null);
		// Mono's ToolBar shows the DropDownMenu here; Windows' shows it after this returns.
		base.OnButtonDropDown(ea);
	}

	protected override void OnMouseDown(MouseEventArgs ea)
	{
		// Mono's ToolBar calls OnButtonDropDown only when the button has a DropDownMenu at the press.
		foreach (ToolButton button in Buttons) if (button.MenuN != null) button.DropDownMenu = button.MenuN;

		base.OnMouseDown(ea);
	}

	#endregion

	#region -- Callbacks --

	protected override void OnMouseLeave(EventArgs ea)
	{
		// Clearing the hovered button lets re-entering that same button raise ButtonEntered again.
		Tag = null;
		
		Common.Callback(ToolBarLeaved);
	}

	protected override void OnMouseMove(MouseEventArgs ea)
	{
		foreach (ToolBarButton button in Buttons)
		{
			if (button.Rectangle.Contains(ea.Location))
			{
				// Tag holds the hovered button, so ButtonEntered fires only when the pointer moves
				// to a different one.
				if (!ReferenceEquals(Tag, button))
				{
					Common.Callback(ButtonEntered, Tag = button);
				}

				break;
			}
		}
	}

	protected override void OnButtonClick(ToolBarButtonClickEventArgs ea)
	{
		var button = (ToolButton)ea.Button;

		string group = button.GroupName;
		string name  = button.Name;

		// The name is passed qualified by the toolbar's own Name.
		Common.Callback(ButtonClicked, BaseStrings.WholeName(Name, name));

		if (Common.NotEmpty(group))
		{
			SetPushed(name, group);
		}
	}

	#endregion

	#region -- Language loading --

	public void ApplyLanguage()
	{
		foreach (ToolButton button in Buttons)
		{
			string name; if (Common.NotEmpty(name = button.Name))
			{
				// The entry, keyed by toolbar and button name, is split into shown text and help
				// text; the tooltip is derived from the text.
				string item = FileStrings.GetValue(Name, name);

				if (Common.NotEmpty(item))
				{
					string text, help;

					BaseStrings.SetItemPart(name, item, out text, out help);

					button.HelpText = help;

					button.ToolTipText = Strings.GetShownTip(button.ItemText = text, false);

					MenuItemEx.ApplyLanguage(button.MenuN);
					MenuItemEx.ApplyLanguage(button.MenuS);
					MenuItemEx.ApplyLanguage(button.MenuC);
				}
			}
		}
	}

	#endregion

	#region -- Create buttons & Fill Width --

	public void CreateButtons(string images)
	{
		var imageList = new ImageList();

		var bitmap = Resources.GetBitmap(images);

		int height = bitmap.Height; int imageHeight = height;

		bool embolden = Program.LargeTools && Name == "MainTool";
		bool render = !embolden && Application.RenderWithVisualStyles;

 		var transparent = bitmap.GetPixel(0, 0);

 		if (render)
 		{
 			// With visual styles, the strip is padded above and below by 1 or 2 pixels. A 16-pixel
 			// strip padded by 2 becomes 20 pixels high, with the images drawn at y = 2. Each image
 			// keeps the original strip height as its width.
 			int plus = Program.PrevWindows ? 1 : 2;

 			imageHeight += plus * 2;

 			var tempBitmap = new Bitmap(bitmap.Width, imageHeight, bitmap.PixelFormat);

 			var graphics = Graphics.FromImage(tempBitmap);

 			graphics.Clear(transparent);
 			graphics.DrawImage(bitmap, 0, plus);

 			bitmap = tempBitmap;

 			graphics.Dispose();
 		}

 		imageList.ImageSize = new Size(height, imageHeight);
 		imageList.ColorDepth = ColorDepth.Depth32Bit;
 		imageList.TransparentColor = transparent;
 		imageList.Images.AddStrip(bitmap);

		// For example, 20 + 6 + 2 gives a 28-pixel bar.
		Height = imageHeight + 6 + BottomPixel;

		ImageList = imageList;

		int width = 0;
		int separated = 0;
		int count = 0;

		foreach (string name in FileStrings.GetStrings(Name))
		{
			ToolButton button;

			if (Common.NotEmpty(name))
			{
				// Names not found in imagesNames get no button.
				int index = Array.IndexOf(imagesNames, name); if (index < 0) continue;

				button = new ToolButton();

				button.ImageIndex = index; 
				button.Name = name;
				count++;
			}
			else
			{
				// An empty name adds a separator only if a button came after the last separator,
				// so a leading or repeated separator is skipped; count and separated are equal
				// until the next button is added.
				if (count == separated) continue;

				button = new ToolButton();

				button.Style = ToolBarButtonStyle.Separator;
				separated = count = count + 1;
			}

			Buttons.Add(button);
			// The last button's right edge becomes the toolbar width.
			width = button.Rectangle.Right;
		}

		if (embolden)
		{
			ButtonSize = new Size(height + 4, imageHeight + 7);
			Height = imageHeight + 14;
		}

		Width = width;
		ApplyLanguage();
	}

	#endregion

} //- ToolLine

#endregion
