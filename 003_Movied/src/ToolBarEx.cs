using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// ToolBarButton with more fields.
/// </summary>
public class ToolBarButtonEx : ToolBarButton
{
	/// <summary>
	/// Gets or sets the help text.
	/// </summary>
	/// <value>The help text.</value>
	public string HelpText;
	/// <summary>
	/// Gets or sets the tool text.
	/// </summary>
	/// <value>The tool text.</value>
	public string ToolText;
	/// <summary>
	/// Gets or sets the name of the group.
	/// </summary>
	/// <value>The name of the group.</value>
	public string GroupName;
	/// <summary>
	/// Gets or sets the drop down menu n.
	/// </summary>
	/// <value>The drop down menu n.</value>
	public Menu DropDownMenuN;
	/// <summary>
	/// Gets or sets the drop down menu s.
	/// </summary>
	/// <value>The drop down menu s.</value>
	public Menu DropDownMenuS;
	/// <summary>
	/// Gets or sets the drop down menu c.
	/// </summary>
	/// <value>The drop down menu c.</value>
	public Menu DropDownMenuC;
}

/// <summary>
/// Improved toolbar.
/// </summary>
public class ToolBarEx : ToolBar
{
	/// <summary>
	/// Delegate to prove a menu before it drops down.
	/// </summary>
	public ProveCallback ForButtonMenu;
	
	/// <summary>
	/// Gets or sets the bottom pixel of the button.
	/// </summary>
	/// <value>The bottom pixel.</value>
	public int BottomPixel = 2;
	internal string[] imagesNames;
	
	/// <summary>
	/// The mouse has left the toolbar
	/// </summary>
	public static EventCallback ToolBarLeaved;
	/// <summary>
	/// The mouse has entered the button
	/// </summary>
	public static StateCallback ButtonEntered;
	/// <summary>
	/// The button has been clicked
	/// </summary>
	public static NamedCallback ButtonClicked;

	/// <summary>
	/// Initializes a new instance of the <see cref="ToolBarEx"/> class.
	/// </summary>
	/// <param name="name">The name.</param>
	public ToolBarEx(string name)
	{
		Name = name;
		Divider = false;
		AutoSize = false;
		Wrappable = false;
		ResizeRedraw = true;
		DoubleBuffered = true;
		Appearance = ToolBarAppearance.Flat;
	}

	private ToolBarButtonEx GetButton(string name)
	{
		ToolBarButtonCollection buttons = Buttons;
		ToolBarButton button = buttons[name];
		
		if (button == null)
		{
			// Falls back to the name with its prefix removed, e.g. xxx1 -> xxx.
			button = buttons[name = BaseStrings.LastName(name)]; // xxx1, xxx2 -> xxx
		}

		if (button == null)
		{
			foreach (ToolBarButton item in buttons)
			{
				// Then matches any button whose own name reduces to the requested one.
				if (name == BaseStrings.LastName(item.Name)) // 1xxx -> xxx
				{
					button = item;
					break;
				}
			}
		}
		
		// Throws if a found button is not a ToolBarButtonEx; returns null when nothing matches.
		return (ToolBarButtonEx)button;
	}

	/// <summary>
	/// Sets the pushed.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="groupName">Name of the group.</param>
	public void SetPushed(string name, string groupName)
	{
		foreach (ToolBarButtonEx button in Buttons)
		{
			if (button.GroupName == groupName)
			{
				// Radio behaviour: within a group exactly the named button is pushed.
				button.Pushed = button.Name == name;
			}
		}
	}

	/// <summary>
	/// Sets the pushed.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="pushed">if set to <c>true</c> [pushed].</param>
	public void SetPushed(string name, bool pushed)
	{
		// No null check: an unknown name throws.
		GetButton(name).Pushed = pushed;
	}

	/// <summary>
	/// Sets the name of the group.
	/// </summary>
	/// <param name="groupName">Name of the group.</param>
	/// <param name="startIndex">The start index.</param>
	/// <param name="count">The count.</param>
	public void SetGroupName(string groupName, int startIndex, int count)
	{
		for (int index = 0; index < count; index++)
		{
			// Indexes imagesNames by position, so startIndex+count must stay within it.
			ToolBarButtonEx button = GetButton(imagesNames[startIndex + index]);
			
			if (button != null)
			{
				button.GroupName = groupName;
				button.Style = ToolBarButtonStyle.ToggleButton;
			}
		}
	}

	/// <summary>
	/// Enables the button.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="enabled">if set to <c>true</c> [enabled].</param>
	public void EnableButton(string name, bool enabled)
	{
		ToolBarButtonEx button = GetButton(name);
		
		if (button != null)
		{
			button.Enabled = enabled;
		}
	}

	/// <summary>
	/// Shows the button.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="visible">if set to <c>true</c> [visible].</param>
	public void ShowButton(string name, bool visible)
	{
		ToolBarButtonEx button = GetButton(name);
		
		if (button != null)
		{
			button.Visible = visible;
		}
	}

	/// <summary>
	/// Shows the buttons.
	/// </summary>
	/// <param name="start">The start.</param>
	/// <param name="count">The count.</param>
	/// <param name="visible">if set to <c>true</c> [visible].</param>
	public void ShowButtons(int start, int count, bool visible)
	{
		for (int index = start; index < start + count; index++)
		{
			Buttons[index].Visible = visible;
		}
	}

	/// <summary>
	/// Determines whether the named button is enabled.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <returns>
	/// 	<c>true</c> if the specified name is enabled; otherwise, <c>false</c>.
	/// </returns>
	public bool IsEnabled(string name)
	{
		ToolBarButtonEx button = GetButton(name);

		return (button != null) && button.Visible && button.Enabled;
	}

	/// <summary>
	/// Sets the button with menu.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="menuN">The menu N.</param>
	/// <param name="menuS">The menu S.</param>
	/// <param name="menuC">The menu C.</param>
	public void SetWithMenu(string name, Menu menuN, Menu menuS, Menu menuC)
	{
		ToolBarButtonEx button = GetButton(name);
		
		if (button != null)
		{
			button.DropDownMenuN = menuN;
			button.DropDownMenuS = menuS;
			button.DropDownMenuC = menuC;
			button.Style = ToolBarButtonStyle.DropDownButton;
		}
	}

	/// <summary>
	/// Sets the plus menu.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="menuS">The menu S.</param>
	/// <param name="menuC">The menu C.</param>
	public void SetPlusMenu(string name, Menu menuS, Menu menuC)
	{
		ToolBarButtonEx button = GetButton(name);
		
		if (button != null)
		{
			button.DropDownMenuS = menuS;
			button.DropDownMenuC = menuC;
		}
	}

    /// <summary>
    /// Raises the <see cref="System.Windows.Forms.ToolBar.ButtonDropDown"/> event.
    /// </summary>
    /// <param name="ea">A <see cref="System.Windows.Forms.ToolBarButtonClickEventArgs"/> that contains the event data.</param>
	protected override void OnButtonDropDown(ToolBarButtonClickEventArgs ea)
	{
		ToolBarButtonEx button = (ToolBarButtonEx)ea.Button;

		// Shift chooses the S menu and Control the C menu when set; otherwise the N menu is used.
		button.DropDownMenu = Common.IsShift && (button.DropDownMenuS != null) ? button.DropDownMenuS :
							  Common.IsControl && (button.DropDownMenuC != null) ? button.DropDownMenuC :
							  button.DropDownMenuN;

		if ((ForButtonMenu != null) && !ForButtonMenu(button.DropDownMenu))
		{
			// A rejected menu is cleared so no drop-down is shown.
			button.DropDownMenu = null; // to use popup proc direct
			return;
		}

		MenuItemEx.Menu_Popup(button.DropDownMenu, null);
	}

    /// <summary>
    /// Raises the MouseLeave event.
    /// </summary>
    /// <param name="ea">An <see cref="EventArgs" /> that contains the event data.</param>
	protected override void OnMouseLeave(EventArgs ea)
	{
		// Tag holds the hovered button; clearing it makes re-entry fire ButtonEntered again.
		Tag = null;
		Common.Callback(ToolBarLeaved);
	}

    /// <summary>
    /// Raises the MouseMove event.
    /// </summary>
    /// <param name="ea">A <see cref="T:System.Windows.Forms.MouseEventArgs" /> that contains the event data.</param>
	protected override void OnMouseMove(MouseEventArgs ea)
	{
		foreach (ToolBarButton button in Buttons)
		{
			if (button.Rectangle.Contains(ea.Location))
			{
				if (!object.ReferenceEquals(Tag, button))
				{
					// Fires only when the pointer moves onto a different button.
					Common.Callback(ButtonEntered, Tag = button);
				}

				break;
			}
		}
	}

    /// <summary>
    /// Raises the <see cref="System.Windows.Forms.ToolBar.ButtonClick"/> event.
    /// </summary>
    /// <param name="ea">A <see cref="System.Windows.Forms.ToolBarButtonClickEventArgs"/> that contains the event data.</param>
	protected override void OnButtonClick(ToolBarButtonClickEventArgs ea)
	{
		ToolBarButtonEx button = (ToolBarButtonEx)ea.Button;
		string groupName = button.GroupName;
		string name = button.Name;

		// The click is reported with the toolbar name combined with the button name.
		Common.Callback(ButtonClicked, BaseStrings.WholeName(Name, name));

		if (Common.NotEmpty(groupName))
		{
			SetPushed(name, groupName);
		}
	}
	
	/// <summary>
	/// Applies the language.
	/// </summary>
	public void ApplyLanguage()
	{
		foreach (ToolBarButtonEx button in Buttons)
		{
			string name;
			
			if (Common.NotEmpty(name = button.Name))
			{
				string text = FileStrings.GetValue(Name, name);
				
				if (Common.NotEmpty(text))
				{
					string wholeName;
					string help;

					BaseStrings.SetItemPart(name, text, out wholeName, out help);

					button.HelpText = help;
					button.ToolTipText = Strings.GetShownTip(button.ToolText = wholeName, false); // xxx.yyy
					
					MenuItemEx.ApplyLanguage(button.DropDownMenuN);
					MenuItemEx.ApplyLanguage(button.DropDownMenuS);
					MenuItemEx.ApplyLanguage(button.DropDownMenuC);
				}
			}
		}
	}

	/// <summary>
	/// Creates a toolbar.
	/// </summary>
	/// <param name="imagesName">Name of the images.</param>
	public void CreateButtons(string imagesName)
	{
		ImageList imageList = new ImageList();
		Bitmap normalImageStrip = Resources.GetBitmap(imagesName);
		int imageWidth;
		int imageHeight;

		// Images are square, each as wide as the strip is tall.
		imageWidth = imageHeight = normalImageStrip.Height;

		// Large tools apply only to the toolbar named "MainTool".
		bool largeTools = Program.LargeTools && (Name == "MainTool");
		// The top-left pixel of the strip is taken as the transparent colour.
		Color transparent = normalImageStrip.GetPixel(0, 0);

		if (!largeTools && Application.RenderWithVisualStyles)
		{
			int waste = Program.PrevWindows ? 1 : 2;

			// Padding of 1 or 2 pixels above and below, e.g. 16 + 2*2 = 20 with 2 pixels.
			imageHeight += waste * 2;

			Bitmap image = new Bitmap(normalImageStrip.Width, imageHeight, normalImageStrip.PixelFormat);

			using (Graphics graphics = Graphics.FromImage(image))
			{
				graphics.Clear(transparent);
				graphics.DrawImage(normalImageStrip, 0, waste);
				normalImageStrip = image;
			}
		}

		imageList.ImageSize = new Size(imageWidth, imageHeight);
		imageList.ColorDepth = ColorDepth.Depth32Bit;
		imageList.TransparentColor = transparent;
		imageList.Images.AddStrip(normalImageStrip);

		// Six pixels of button chrome plus the bottom margin.
		Height = imageHeight + 6 + BottomPixel;
		ImageList = imageList;

		int right = 0;
		ToolBarButtonEx button;
		int pending = 0;
		int added = 0;
		
		foreach (string name in FileStrings.GetStrings(Name))
		{
			if (Common.NotEmpty(name))
			{
				int imageIndex = Array.IndexOf(imagesNames, name);
				
				// Names without an image are skipped.
				if (imageIndex < 0)
				{
					continue;
				}

				button = new ToolBarButtonEx();
				button.ImageIndex = imageIndex;
				button.Name = name;

				added++;
			}
			else
			{
				// An empty name adds a separator only after a new button since the last one, so
				// repeated or leading separators are dropped; the separator itself also counts.
				if (added == pending)
				{
					continue;
				}

				button = new ToolBarButtonEx();
				button.Style = ToolBarButtonStyle.Separator;
				pending = added = added + 1;
			}

			Buttons.Add(button);
			right = button.Rectangle.Right;
		}

		if (largeTools)
		{
			ButtonSize = new Size(imageWidth + 4, imageHeight + 7);
			Height = imageHeight + 14;
		}

		// Width is fitted to the right edge of the last added button.
		Width = right;
		ApplyLanguage();
	}
}
