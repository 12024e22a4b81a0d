/*
 * Help window with an About header (icon and animated RibbonInSky), a read-only help text and a
 * bottom row of links, a Close button and an optional menu button. ApplyLanguage fills the header
 * and the text from FileStrings. It finds the text box, header and button row by their index in
 * baseControl.Controls, so the order in which the constructor adds them matters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class QuickHelp: HolderForm
{
	public QuickHelp()
	{
		simpleForm = true;
		centerForm = false;
		Name = "QuickHelp";

		About about = new About(Resources.GetIcon("Project", 48), new RibbonInSky());
		// The text box is added first, so it is index 0, and as the Fill control it takes the room
		// left after the later Top and Bottom controls dock.
		TextBox textBox = new TextBox();
		textBox.Parent = baseControl;
		textBox.Dock = DockStyle.Fill;
		textBox.Multiline = true;
		textBox.ReadOnly = true;
		textBox.BackColor = SystemColors.Window;
		textBox.ScrollBars = ScrollBars.Vertical;
		textBox.Font = Fonts.GetFont("HelpInfoFont", "Arial", 9);

		about.Parent = baseControl;
		about.Dock = DockStyle.Top;
		about.Height = 102;
		
		// MainIsVisible decides whether the menu button is shown; when it is false, contextMenu
		// stays null and so does the form's ContextMenu.
		HelpButtons helpButtons = new HelpButtons(MainIsVisible);
		helpButtons.Parent = baseControl;
		helpButtons.Dock = DockStyle.Bottom;
		ContextMenu = helpButtons.contextMenu;

		// Controls[0] of HelpButtons is the Close button because it is parented first.
		Control closeButton = helpButtons.Controls[0];
		closeButton.Name = "Close";
		closeButton.Click += new EventHandler(Cancel_Click);
		ClientSize = (Program.LargeFonts ? new Size(485, 525) : new Size(385, 535));
		SetMinSize(22, 222);
		SetMaxSize(222, 333);
	}

	/// <summary>
	/// Lays out the link row again, which spaces the links by their current widths.
	/// </summary>
	public void ApplyLanguage()
	{
		Control.ControlCollection controls = baseControl.Controls;

		((HelpButtons)controls[2]).LayoutControls();

		TextBox textBox = (TextBox)controls[0];
		((About)controls[1]).InfoText = string.Format(FileStrings.GetValue("HelpInfo", "$Text"), Application.ProductVersion, "Alex Sample", "11.2018");
		// The help text is split on '\n' into lines; the last format argument is the version of
		// the assembly holding System.Version.
		textBox.Lines = Common.Split(string.Format(FileStrings.GetValue("HelpText", "$Text"), "Alex Sample", "11.2018", typeof(System.Version).Assembly.GetName().Version), '\n');
		// Select(0, 0) puts the caret at the start with nothing selected.
		textBox.Select(0, 0);
	}

	private void Cancel_Click(object sender, EventArgs ea)
	{
		Hide();
	}

	protected override void OnVisibleChanged(EventArgs ea)
	{
		base.OnVisibleChanged(ea);
		if (Visible)
		{
			baseControl.Controls[0].Focus();
		}
	}

	/// <summary>
	/// F1 opens the help menu only when isNone is set; other keys go to the base handling.
	/// </summary>
	protected override bool ProcessKey(Keys keyCode)
	{
		if (keyCode == Keys.F1 && isNone)
		{
			ShowContextMenu(ContextMenu);
			return true;
		}
		return base.ProcessKey(keyCode);
	}
}

/// <summary>
/// Header: a group box (Controls[0]) holding a centred label, an optional framed square panel on
/// the right that hosts the given control, and an optional icon on the left.
/// </summary>
internal class About: UserControl
{
	private Control pictureL;
	private Panel pictureR;

	public string InfoText
	{
		set
		{
			LayoutControls(value);
		}
	}

	/// <summary>
	/// Pads the group box caption with one space on each side.
	/// </summary>
	public override string Text
	{
		set
		{
			Controls[0].Text = " " + value + " ";
		}
	}

	public About(Icon image, Control control)
	{
		Font = Fonts.GetFont("Comic Sans MS", (Program.LargeFonts ? 9 : 10));
		GroupBox groupBox = new GroupBox();
		groupBox.Parent = this;
		groupBox.Name = "HelpInfo";
		groupBox.Dock = DockStyle.Top;
		Label label = new Legend(null, false);
		label.Parent = groupBox;
		label.TextAlign = ContentAlignment.MiddleCenter;

		if (control != null)
		{
			Panel parent;
			pictureR = parent = new Panel();
			parent.Parent = groupBox;
			parent.BorderStyle = BorderStyle.Fixed3D;

			control.Dock = DockStyle.Fill;
			control.Parent = parent;
		}
		if (image != null)
		{
			pictureL = new IconBox(image);
			pictureL.Parent = Controls[0];
		}
		LayoutControls(null);
	}

	protected override void OnResize(EventArgs ea)
	{
		base.OnResize(ea);
		LayoutControls(null);
	}

	/// <summary>
	/// Sets the group box height to 13 pixels per text row plus two rows (five rows when text is
	/// null) plus its frame; a three-line text gives 65 plus Height minus DisplayRectangle.Height.
	/// The local height then holds the usable width and width the usable inner height. The panel
	/// becomes a square of that side at the right edge, the icon is centred vertically 16 pixels
	/// from the left, and the label fills the span between them.
	/// </summary>
	private void LayoutControls(string text)
	{
		Control control = pictureL;
		Panel panel = pictureR;

		Control parent = Controls[0];
		Control label = parent.Controls[0];

		if (text != null)
		{
			label.Text = text;
		}
		parent.Height = 13 * (text != null ? Common.Split(text, '\n').Length + 2 : 5) + parent.Height - parent.DisplayRectangle.Height;

		int top = FontHeight / 2 + 4;
		int height = parent.Width - 4;
		int width = parent.Height - top - 4;
		if (control != null)
		{
			control.Top = top + (width - control.Height) / 2;
			control.Left = 16;
		}
		if (panel != null)
		{
			panel.Top = top;
			panel.Height = width;
			panel.Width = width;
			panel.Left = height - panel.Width;
		}
		label.Top = top + 4;
		label.Height = width - 8;
		label.Left = ((control == null) ? 0 : control.Right);
		label.Width = ((panel == null) ? height - label.Left : panel.Left - label.Left);
	}
}

/// <summary>
/// Auto-sized link label whose whole text is one link; Name picks the action: "HelpMail" opens
/// mail, any other name opens the site.
/// </summary>
public class LocalLink: LinkLabel
{
	public LocalLink(string name)
	{
		Name = name;
		Font = Fonts.GetFont("Comic Sans MS", 9);
		AutoSize = true;
		LinkBehavior = LinkBehavior.HoverUnderline;
	}

	public override string Text
	{
		set
		{
			base.Text = value;
			// Clearing first leaves a single link that covers the new text.
			Links.Clear();
			Links.Add(0, value.Length);
		}
	}

	protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs ea)
	{
		base.OnLinkClicked(ea);
		if (Name == "HelpMail")
		{
			Program.MailIn(null);
		}
		else
		{
			Program.ForInSite(0);
		}
	}
}

/// <summary>
/// Bottom row whose Controls are, in order, Close, the menu button, the site link and the mail
/// link; LayoutControls relies on that order.
/// </summary>
public class HelpButtons: Panel
{
	public ContextMenuEx contextMenu;

	public HelpButtons(bool plus)
	{
		Control	buttonPlus = new ButtonUp();
		Control	buttonClose = new ButtonUp("Close");
		LocalLink linkLabel1 = new LocalLink("HelpSite");
		LocalLink linkLabel2 = new LocalLink("HelpMail");

		buttonClose.Parent = this;
		buttonPlus.Parent = this;

		int height = buttonClose.Height;
		Height = height + 12;

		buttonClose.Anchor = AnchorStyles.Right | AnchorStyles.Top;

		buttonClose.Left = Width - (buttonClose.Width = 100);
		buttonClose.Top = 12;

		// Width 0 first, so a hidden menu button adds nothing to the width sums in LayoutControls.
		buttonPlus.Width = 0;

		// Assigns Visible and tests it. When shown, the button is a square at the right edge and
		// Close shrinks by its width, so Close (left at Width - 100) ends where the menu button
		// starts.
		if(buttonPlus.Visible = plus)
		{
			buttonPlus.Text = ">";
			buttonPlus.Top = 12;
			buttonPlus.Left = Width - (buttonPlus.Width = buttonPlus.Height);
			buttonClose.Width -= buttonPlus.Width;
			buttonPlus.Click += new EventHandler(Button_Clicked);
			buttonPlus.Anchor = AnchorStyles.Right | AnchorStyles.Top;
			contextMenu = new ContextMenuOne("MainMenu.Help");
			MenuItemEx.RemoveItem(contextMenu, "QuickHelp");
		}
		linkLabel1.Parent = this;
		linkLabel2.Parent = this;

		linkLabel1.Top = linkLabel2.Top = 12;
		linkLabel1.Height = linkLabel2.Height = height;
		linkLabel2.TextAlign = ContentAlignment.MiddleLeft;
		linkLabel1.TextAlign = ContentAlignment.MiddleCenter;
	}

	public void LayoutControls()
	{
		Control.ControlCollection controls = this.Controls;
		// Returns while the constructor is still adding controls: setting Height raises
		// OnSizeChanged before the links exist.
		if (controls.Count < 4)
		{
			return;
		}

		Control cT = controls[3];
		Control cB = controls[2];
		Control cS = controls[1];
		Control cM = controls[0];

		// The free width after all four controls is split into three equal gaps around the two
		// links; e.g. ClientSize 400 and widths 100, 0, 60, 60 give shift 60, the site link at 60
		// and the mail link at 180.
		int shift = (ClientSize.Width - cM.Width - cS.Width - cB.Width - cT.Width) / 3;
		cB.Left = shift;
		cT.Left = cB.Right + shift;
	}

	protected override void OnSizeChanged(EventArgs ea)
	{
		base.OnSizeChanged(ea);
		LayoutControls();
	}

	private void Button_Clicked(object obj, EventArgs ea)
	{
		// The menu opens at the top-right corner of the menu button, Controls[1].
		Control control = Controls[1];
		contextMenu.Show(this, new Point(control.Right, control.Top));
	}
}

/// <summary>
/// Panel sized to its icon, which is kept in Tag and painted at the origin.
/// </summary>
public class IconBox: Panel
{
	public IconBox(Icon icon)
	{
		Tag = icon;
		Width = icon.Width;
		Height = icon.Height;
	}

	protected override void OnPaint(PaintEventArgs ea)
	{
		ea.Graphics.DrawIcon((Icon)Tag, 0, 0);
	}
}
