/*
 * Builds a status bar of named InfoPane panels. The Text panel stretches to fill the bar, and
 * every other panel is collapsed to zero width until it is given non-blank text. A left click on a
 * panel runs the PanelClicked callback and refreshes the date, time and language panels. A right
 * click shows the menu returned by GetPanelMenu for that panel.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

#region == InfoPane ==

public class InfoPane: StatusBarPanel
{
	public InfoPane(string name)
	{
		Name = name;
	}

	public void SetTipText(string text)
	{
		string tip = Strings.GetShownTip(text, true);

		if (!Common.SameNames(ToolTipText, tip))
			ToolTipText = tip;
	}

} //- InfoPane

#endregion

#region == InfoLine ==

public class InfoLine: StatusBar
{
	#region -- ContextMenu property --

	private ContextMenu contextMenu;

	/// <summary>
	/// The menu is only kept in a field and not passed to the base, so the base's menu is set
	/// solely by OnPanelClick on right clicks.
	/// </summary>
	public override ContextMenu ContextMenu
	{
		get { return contextMenu; }
		set { contextMenu = value; }
	}

	#endregion
	#region -- Public text property & Callbacks --

	public StateCallback PanelClicked;
	public ResetCallback GetPanelMenu;
	
	/// <summary>
	/// A space is prepended on set and trimmed on get: setting "Ready" stores " Ready", and Text
	/// returns "Ready".
	/// </summary>
	public override string Text 
	{ 
		get { return (ShowPanels ? GetPanel("Text").Text : base.Text).TrimStart(); }

		set 
		{ 
			if (!Common.TheSameName(Text, value, CompareOptions.None))
			{
				value = ' '.ToString() + value;

				if (ShowPanels) SetText("Text", value);
				else		  base.Text = value;
			}
		}
    }

	#endregion

	#region -- Initialization --

	public InfoLine()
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
	}

	#endregion

	#region -- Panel Getting, Setting & Values --

	public void Show(string name, bool show)
	{
		Show(GetPanel(name), show);
	}

	/// <summary>
	/// The Text panel always counts as shown; other panels count only while Show sizes them by
	/// contents.
	/// </summary>
	public bool IsShown(string name)
	{
		var panel = Panels[name]; return panel != null && (panel.Name == "Text" || panel.AutoSize == StatusBarPanelAutoSize.Contents);
	}

	public void SetText(string name, string text)
	{
		var panel = GetPanel(name);

		if (!Common.TheSameName(panel.Text, text, CompareOptions.None))
		{
			bool show = !Common.IsEmpty(Common.Trim(panel.Text = text));

			Show(panel, show);
		}
	}

	public void SetTipText(string name, string text)
	{
		GetPanel(name).SetTipText(text);
	}

	private InfoPane GetPanel(string name)
	{
		return Panels.ContainsKey(name) ? (InfoPane)Panels[name] : AddPanel(name);
	}

	private InfoPane AddPanel(string name)
	{
		var panel = new InfoPane(name);

		// The first panel added, Text in the constructor, springs to fill the bar. Later panels
		// start hidden except Lang, Time and Date.
		if (Panels.Count == 0)
		{
			panel.AutoSize = StatusBarPanelAutoSize.Spring;
			panel.BorderStyle = StatusBarPanelBorderStyle.None;
		}
		else 
		{
			panel.MinWidth = 0;
			panel.Alignment = HorizontalAlignment.Center;

			Show(panel, Common.InTheNames(name, "Lang", "Time", "Date"));
		}

		Panels.Add(panel);

		return panel;
	}

	private void Show(StatusBarPanel panel, bool show)
	{
		if (panel.Name != "Text")
		{
			if (show)
			{
				panel.AutoSize = StatusBarPanelAutoSize.Contents;
			}
			else
			{
				// Hiding sets the width to zero, which the MinWidth of 0 set in AddPanel allows;
				// the Text panel is never resized.
				panel.AutoSize = StatusBarPanelAutoSize.None; panel.Width = 0;
			}
		}
	}

	#endregion

	#region -- Click with left & right buttons --

	protected override void OnMouseDown(MouseEventArgs ea)
	{
		base.OnMouseDown(ea);
		// Tag records for OnPanelClick which button was pressed: an empty string for left, null
		// for any other.
		Tag = ea.Button == MouseButtons.Left ? "" : null;
	}

	protected override void OnPanelClick(StatusBarPanelClickEventArgs ea)
	{
		var panel = ea.StatusBarPanel;

		if (Tag != null)
		{
			// On the Lang panel, Shift restores the default input language and no modifier moves
			// to the next one.
			if (panel.Name == "Lang" && InputLanguages.UseService)
			{
				if (Common.OShift)
				{
					InputLanguage.CurrentInputLanguage = InputLanguage.DefaultInputLanguage;
				}
				else if (Common.IsNone)
				{
					InputLanguages.SetToNext();
				}
			}

			Common.Callback(PanelClicked, panel);

			Update();
		}
		else
		{
			var menu = (ContextMenu)GetPanelMenu(panel); base.ContextMenu = menu != null ? menu : contextMenu;
		}

		base.OnPanelClick(ea);
	}

	#endregion

	public void Update()
	{
		var time = DateTime.Now;

		if (IsShown("Date"))
			SetText("Date", time.ToLongDateString());

		if (IsShown("Time"))
			SetText("Time", time.ToShortTimeString());

		if (IsShown("Lang"))
		{
			var language = InputLanguage.CurrentInputLanguage;

			// The text is prefixed with "! " while Caps Lock is on, otherwise with "? " when
			// AppConfig.NotNumLock is set.
			SetText("Lang", (Console.CapsLock ? "! " : AppConfig.NotNumLock ? "? " : null) + Common.Capitalize(language.Culture.ThreeLetterISOLanguageName));

			if (InputLanguages.FullNames) SetTipText("Lang", InputLanguages.GetInputName(language));
		}
	}

} //- InfoLine

#endregion
