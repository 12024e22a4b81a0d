using System;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// StatusBarPanel with tip callback.
/// </summary>
public class StatusBarPanelEx : StatusBarPanel
{
	/// <summary>
	/// Initializes a new instance of the <see cref="StatusBarPanelEx"/> class.
	/// </summary>
	/// <param name="name">The name.</param>
	public StatusBarPanelEx(string name)
	{
		Name = name;
	}

	/// <summary>
	/// Normalize and set the tip text. Null = use default.
	/// </summary>
	/// <param name="text">The text.</param>
	public void SetTipText(string text)
	{
		string value = Strings.GetShownTip(text, true);

		if (!Common.SameNames(ToolTipText, value))
		{
			ToolTipText = value;
		}
	}
}

/// <summary>
/// StatusBar with event and menu callback.
/// </summary>
public class StatusBarEx : StatusBar
{
	private ContextMenu contextMenu;

	/// <summary>
	/// Gets or sets the context menu.
	/// </summary>
	/// <value>The context menu.</value>
	public override ContextMenu ContextMenu
	{
		get { return contextMenu; }
		set { contextMenu = value; }
	}
	
	/// <summary>
	/// Gets or sets the text.
	/// </summary>
	/// <value>The text.</value>
	public override string Text
	{
		// The leading space added by the setter is trimmed back off.
		get { return (ShowPanels ? GetPanel("Text").Text : base.Text).TrimStart(); }
		set
		{
			// A leading space keeps the text off the panel's left border.
			string data = " " + value;

			if (ShowPanels)
			{
				SetText("Text", data);
			}
			else
			{
				base.Text = data;
			}
		}
	}

	/// <summary>
	/// The panel has been left-clicked. Otherwise the menu event was used
	/// </summary>
	public StateCallback PanelClicked;
	/// <summary>
	/// Delegate to return the right context menu.
	/// </summary>
	public ResetCallback GetPanelMenu;

	/// <summary>
	/// Initializes a new instance of the <see cref="StatusBarEx"/> class.
	/// </summary>
	public StatusBarEx()
	{
		ShowPanels = true;
		SizingGrip = false;
		AddPanel("Text");
		AddPanel("Plus");
		AddPanel("List");
		AddPanel("Item");
		AddPanel("Info");
		AddPanel("Lang");
		AddPanel("Time");
		AddPanel("Date");
		UpdatePanels();
	}

	/// <summary>
	/// Sets if the panel is shown.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="show">if set to <c>true</c> [show].</param>
	public void ShowPanel(string name, bool show)
	{
		ShowPanel((StatusBarPanel)GetPanel(name), show);
	}

	/// <summary>
	/// Determines whether the named panel is shown.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <returns>
	/// 	<c>true</c> if the specified name is shown; otherwise, <c>false</c>.
	/// </returns>
	public bool IsShown(string name)
	{
		StatusBarPanel panel = Panels[name];

		// The Text panel is always shown; others are shown while they autosize to contents.
		return (panel != null) && ((panel.Name == "Text") ||
								   (panel.AutoSize == StatusBarPanelAutoSize.Contents));
	}

	/// <summary>
	/// Sets the text.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="text">The text.</param>
	public void SetText(string name, string text)
	{
		StatusBarPanelEx panel = GetPanel(name);

		if (!Common.TheSameName(panel.Text, text, CompareOptions.None))
		{
			// Empty text hides the panel, non-empty text shows it.
			ShowPanel(panel, !Common.IsEmpty(panel.Text = text));
		}
	}

	/// <summary>
	/// Sets the tip text.
	/// </summary>
	/// <param name="name">The name.</param>
	/// <param name="text">The text.</param>
	public void SetTipText(string name, string text)
	{
		GetPanel(name).SetTipText(text);
	}

	private StatusBarPanelEx GetPanel(string name)
	{
		if (!Panels.ContainsKey(name))
		{
			// Unknown names create a panel, so lookups never return null.
			return AddPanel(name);
		}

		return (StatusBarPanelEx)Panels[name];
	}

	private StatusBarPanelEx AddPanel(string name)
	{
		StatusBarPanelEx panel = new StatusBarPanelEx(name);

		// The first panel springs to fill spare width; others are hidden except Lang, Time and
		// Date.
		if (Panels.Count == 0)
		{
			panel.AutoSize = StatusBarPanelAutoSize.Spring;
			panel.BorderStyle = StatusBarPanelBorderStyle.None;
		}
		else
		{
			panel.MinWidth = 0;
			panel.Alignment = HorizontalAlignment.Center;
			ShowPanel(panel, Common.InTheNames(name, "Lang", "Time", "Date"));
		}

		Panels.Add(panel);
		
		return panel;
	}

	private void ShowPanel(StatusBarPanel panel, bool show)
	{
		if (panel.Name != "Text")
		{
			if (show)
			{
				panel.AutoSize = StatusBarPanelAutoSize.Contents;
			}
			else
			{
				panel.AutoSize = StatusBarPanelAutoSize.None;
				// Width zero hides the panel while keeping it in the collection.
				panel.Width = 0;
			}
		}
	}

    /// <summary>
    /// Raises the MouseDown event.
    /// </summary>
    /// <param name="ea">A <see cref="System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
	protected override void OnMouseDown(MouseEventArgs ea)
	{
		base.OnMouseDown(ea);
		// Tag marks a left button press, so OnPanelClick tells left clicks from others.
		Tag = ea.Button == MouseButtons.Left ? string.Empty : null;
	}

    /// <summary>
    /// Raises the <see cref="System.Windows.Forms.StatusBar.PanelClick"/> event.
    /// </summary>
    /// <param name="ea">A <see cref="System.Windows.Forms.StatusBarPanelClickEventArgs"/> that contains the event data.</param>
	protected override void OnPanelClick(StatusBarPanelClickEventArgs ea)
	{
		StatusBarPanel panel = ea.StatusBarPanel;

		if (Tag != null)
		{
			if (panel.Name == "Lang" && InputLanguageService.UseService)
			{
				if (Common.OShift)
				{
					InputLanguageService.ToDefault();
				}
				else if (Common.IsNone)
				{
					InputLanguageService.SetToNext();
				}
			}

			Common.Callback(PanelClicked, panel);
			UpdatePanels();
		}
		else
		{
			// Other buttons show the panel's own menu, or the stored context menu when it gives
			// none.
			ContextMenu menu = GetPanelMenu != null ? (ContextMenu)GetPanelMenu(panel) : null;

			base.ContextMenu = (menu != null ? menu : contextMenu);
		}

		base.OnPanelClick(ea);
	}

	/// <summary>
	/// Updates the panels.
	/// </summary>
	public void UpdatePanels()
	{
		DateTime now = DateTime.Now;

		if (IsShown("Date"))
		{
			SetText("Date", now.ToLongDateString());
		}

		if (IsShown("Time"))
		{
			SetText("Time", now.ToShortTimeString());
		}

		if (IsShown("Lang"))
		{
			// A "! " prefix warns that Caps Lock is on.
			SetText("Lang", (Console.CapsLock ? "! " : null) + Common.Capitalize(InputLanguage.CurrentInputLanguage.Culture.ThreeLetterISOLanguageName));
		}
	}
}
