/*
 * Form and control helpers for a help and about window. NextForm can paint a gradient header band
 * and border lines behind its controls, and on first load it makes children that share its
 * background transparent. HelpButtons spreads two links and a Close button across a row.
 * AboutGroup arranges a captioned group with an optional icon, a text label and a square animation
 * panel. LocalLink makes its whole text one link, and IconBox draws a fixed icon.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

internal class NextForm : Form
{
	/// <summary>
	/// Height of the gradient header band, painted only when gradiented is set.
	/// </summary>
	protected int headerSize;
	protected bool isInitiated;
	protected bool gradiented;

	public NextForm()
	{
		ResizeRedraw = true;
	}

	protected override void OnLoad(EventArgs ea)
	{
		base.OnLoad(ea);

		if (!isInitiated)
		{
			isInitiated = true;

			// Runs once per form; controls whose back color matches the form let the painted
			// background show through.
			foreach (Control control in Controls)
			{
				if (control.BackColor == this.BackColor)
				{
					// Some controls reject a transparent back color by throwing, and those simply
					// keep their color.
					try
					{
						control.BackColor = Color.Transparent;
					}
					catch{}
				}
			}
		}
	}

	protected override void OnPaintBackground(PaintEventArgs pea)
	{
		Rectangle form = this.ClientRectangle;
		int w = form.Width;

		// An empty client area is skipped because LinearGradientBrush rejects a rectangle with no
		// width or height.
		if (w <= 0 || form.Height <= 0)
		{
			return;
		}

		base.OnPaintBackground(pea);

		if (!gradiented)
		{
			return;
		}

		Graphics graf = pea.Graphics;
		Pen border;
		Brush brush;
		Color bkColor = this.BackColor;
		Color light = Colors.GetRelColor(bkColor, 80);
		int headerHeight;

		// From here on, form describes only the header band, while w keeps the full width.
		form.Height = headerHeight = headerSize;
		brush = new LinearGradientBrush (form, light, bkColor, LinearGradientMode.Vertical);
		border = new Pen(Colors.GetRelColor(bkColor, -10));

		graf.FillRectangle(brush, form);
		brush.Dispose();

		bool drwAny = AppSettings.DrawAnyLine;
		// DrawAnyLine outlines the whole client area and takes precedence over the single top
		// line.
		if (drwAny || AppSettings.DrawTopLine)
		{
			if (drwAny)
				graf.DrawRectangle(border, 0, 0, w - 1, ClientSize.Height - 1);
			else
				graf.DrawLine(border, 0, 0, w, 0);
		}
		graf.DrawLine(border, 0, headerHeight - 1, w, headerHeight - 1);
		border.Dispose();
	}
}

internal	class HelpButtons : Panel
{
	public HelpButtons()
	{
		Button btn = new Button();
		LocalLink linkMail = new LocalLink("HelpMail");
		LocalLink linkSite = new LocalLink("HelpSite");

		btn.Parent	= this;
		btn.Name	= "Close";

		int hh = btn.Height;
		Height = hh + 12;

		int top;
		// Height was just set to button height + 12, so the row sits at the bottom with 12 pixels
		// above it.
		top = ClientSize.Height - hh;

		btn.Top		= top;
		btn.Width	= 100;
		btn.Left	= ClientSize.Width - btn.Width;
		btn.Anchor	= AnchorStyles.Top | AnchorStyles.Right;
		btn.FlatStyle = Styles.ButtonStyle;

		linkSite.Parent		= this;
		linkSite.Top		= top;
		linkSite.Height		= hh;
		linkSite.TextAlign	= ContentAlignment.MiddleCenter;

		linkMail.Parent		= this;
		linkMail.Top		= top;
		linkMail.Height		= hh;
		linkMail.TextAlign	= ContentAlignment.MiddleLeft;

		LayoutControls();
	}

	public	void LayoutControls()
	{
		Control.ControlCollection list = Controls;

		// Setting Height in the constructor raises OnSizeChanged before both links exist, hence
		// this guard.
		if (list.Count < 3)
		{
			return;
		}
		Control btn		= list[0];
		Control linkMail= list[1];
		Control linkSite= list[2];


		// Splits the free width into three equal gaps: before the mail link, between the links,
		// and between the site link and the right-anchored button. Example: a width of 352, a
		// 100-pixel button and links of 80 and 90 give dx = 27, so the mail link is at 27 and the
		// site link at 134.
		int dx = (ClientSize.Width - btn.Width - linkMail.Width - linkSite.Width) / 3;

		linkMail.Left = dx;
		linkSite.Left = linkMail.Right + dx;
	}

	protected override void OnSizeChanged(EventArgs ea)
	{
		base.OnSizeChanged(ea);
		LayoutControls();
	}
}

internal	class AboutGroup : Panel
{
	Control		pictureL;
	Panel		pictureR;

	public override string Text
	{
		set
		{
			// Writes the group box caption, padded with a space on each side.
			this.Controls[0].Text = " " + value + " ";
		}
	}

	public AboutGroup(Icon image, Control controlMovie) : base()
	{
		this.Font	= Fonts.GetFont("Comic Sans MS", Program.LargeFonts? 9: 10);

		GroupBox	box = new GroupBox();
		Label		text;
		Panel		pict;

		box.Parent	= this;
		box.Name	= "InfoBox";
		box.Dock	= DockStyle.Top;
		box.FlatStyle = Styles.GroupStyle;

		text = new Label();
		text.Parent = box;
		text.TextAlign = ContentAlignment.MiddleCenter;

		pictureR = pict = new Panel();
		pict.Parent = box;
		pict.BorderStyle = BorderStyle.Fixed3D;

		controlMovie.Parent = pict;
		controlMovie.Dock = DockStyle.Fill;

		if (image != null)
		{
			pictureL	= new IconBox(image);
			pictureL.Parent	= box;
		}

		LayoutControls(null);
	}
	
	protected override void OnResize(EventArgs ea)
	{
		base.OnResize(ea);
		LayoutControls(null);
	}

	public	void LayoutControls(string text)
	{
		Control box = this.Controls[0];
		Control txt = box.Controls[0];
		Control pixL= pictureL;
		Panel   pixR= pictureR;
		int		dy;
		int		cx;
		int		cy;

		if (text != null)
		{
			txt.Text = text;
		}

		// Allows 13 pixels per label line plus two spare lines, or five lines when the label has
		// no text, plus the group box frame and caption. For example, three lines give 65 pixels
		// inside the frame.
		box.Height = 13 * ((txt.Text == null)? 5: txt.Text.Split("\n".ToCharArray()).Length + 2) + box.Height - box.DisplayRectangle.Height;

		// Content starts below the caption, about half a font height down.
		dy		= this.FontHeight/2 + 4;
		cx		= (box.ClientSize).Width  - 4;
		cy		= (box.ClientSize).Height - dy - 4;

		if (pixL != null)  { pixL.Top = dy + (cy - pixL.Height)/2; pixL.Left = 16; }
		// The animation panel is a square whose side is the content height, kept at the right
		// edge.
		if (pixR != null)  { pixR.Top = dy; pixR.Height = cy; pixR.Width = cy; pixR.Left = cx-pixR.Width; }
	
		txt.Top		= dy + 4;
		txt.Height	= cy - 8;
		txt.Left	= (pixL != null)? pixL.Right: 0;
		// The label fills the space between the icon and the animation panel.
		txt.Width	= (pixR != null)? pixR.Left - txt.Left: cx - txt.Left;
	}
}

internal	class LocalLink : LinkLabel
{
	public LocalLink(string name)
	{
		Name = name;
		this.Font = Fonts.GetFont("Comic Sans MS", 9);
		AutoSize = true;
		LinkBehavior = LinkBehavior.HoverUnderline;
	}

	public override string Text
	{
		set
		{
			base.Text = value;
			Links.Clear();
			// The whole text becomes one link, replaced each time the text changes.
			Links.Add(0, value.Length);
		}
	}

	protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs ea)
	{
		base.OnLinkClicked(ea);
		if (Name == "HelpMail")
		{
			Program.MailIn();
		}
		else
		{
			Program.ForInSite(0);
		}
	}
}

internal	class IconBox : Panel
{
	Icon icon;

	public IconBox(Icon icon) : base()
	{
		this.icon = icon;
		Width		= icon.Width;
		Height		= icon.Height;
	}

	protected override void OnPaint(PaintEventArgs ea)
	{
		base.OnPaint(ea);
		ea.Graphics.DrawIcon(icon, 0, 0);
	}
}
