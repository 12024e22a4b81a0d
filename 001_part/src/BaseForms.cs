/*
 * Provides form bases that keep each form's screen rectangle in the registry under its type name
 * plus Program.WholeSuffix, and a help window built on them. BaseForm restores the rectangle on
 * load, or centers the form when none is stored. It records the rectangle on each move or resize
 * while the form is visible and in Normal state, and writes it when the form is disposed.
 * EscapeForm hides the form instead of closing it until the program itself closes. With
 * AppSettings.MovingKeys on, Ctrl with numpad keys, or Ctrl+Alt with navigation keys, snaps a form
 * to a screen position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

internal	class BaseForm : NextForm
{
	/// <summary>
	/// Last rectangle seen in Normal state; Rectangle.Empty means nothing new has been recorded
	/// since the previous write.
	/// </summary>
	protected Rectangle formBounds;
	/// <summary>
	/// Cleared by a final save, after which neither tracking nor saving happens again.
	/// </summary>
	protected bool saveBounds = true;

	protected BaseForm() : base()
	{
		Program.AutoScaled(this);
		StartPosition = FormStartPosition.Manual;
	}
	
	protected override void OnLoad(EventArgs ea)
	{
		base.OnLoad(ea);
		LoadBounds();
	}

	protected override void OnMove(EventArgs ea)
	{
		base.OnMove(ea);
		// сразу после открытия формы не надо запоминать её позицию
		GetBounds();
	}

	protected override void OnSizeChanged(EventArgs ea)
	{
		base.OnSizeChanged(ea);
		// сразу после открытия формы не надо запоминать её размеры
		GetBounds();
	}

	protected override void Dispose(bool disposing)
	{
		// A final save, so moves caused by teardown are no longer recorded.
		SaveBounds(true);
		base.Dispose(disposing);
	}

	protected void GetBounds()
	{
		// сразу после открытия формы не надо запоминать её позицию
		if (saveBounds && Common.IsVisible(this) && (WindowState == FormWindowState.Normal))
		{
			formBounds = Bounds;
		}
	}

	protected void LoadBounds()
	{
		if (saveBounds)
		{
			// A null result means this form type has never been saved.
			string size = InRegistry.GetString(GetType().Name + Program.WholeSuffix);
			if (size == null)
			{
				Common.MoveInScreen(this, ScreenPosition.Center);
				return;
			}
			RectangleConverter rectConverter = new RectangleConverter();
			// Sets formBounds too, so a form closed without being moved still writes back the same
			// rectangle.
			Bounds = formBounds = (Rectangle)rectConverter.ConvertFromInvariantString(size);
		}
	}

	protected void SaveBounds(bool final)
	{
		// при вызове SaveBounds из Dispose() нет смысла туда-сюда провоцировать событие LocationChanged...
		if (saveBounds && !formBounds.IsEmpty)
		{
			if (final)
			{
				saveBounds = false;
			}

			RectangleConverter rectConverter = new RectangleConverter();

			InRegistry.SetString(GetType().Name + Program.WholeSuffix, rectConverter.ConvertToInvariantString(formBounds));
			formBounds = Rectangle.Empty;
		}
	}

	protected override bool ProcessDialogKey(Keys keyData)
	{
		Keys key = keyData & Keys.KeyCode, mod = keyData & Keys.Modifiers;

		if (key == Keys.Clear) key = Keys.NumPad5; // for case NumLock off

		// Only Ctrl combinations reach MoveByKeys; if it declines, processing goes on to the
		// Escape check and then the base handling.
		if ((mod & Keys.Control) != 0 && MoveByKeys(key, mod))
		{
			return true;
		}

		// Plain Escape on any EscapeForm goes through Close, which EscapeForm turns into hiding
		// unless the program is closing.
		if (mod == 0 && key == Keys.Escape && this is EscapeForm)
		{
			Close();
			return true;
		}

		return base.ProcessDialogKey(keyData);
	}

	protected	bool MoveByKeys(Keys keyCode, Keys keyMods)
	{
		// NumPad1 to NumPad9 map directly to ScreenPosition values 1 to 9; for example, NumPad7
		// gives 7.
		bool prep = (keyCode >= Keys.NumPad1) && (keyCode <= Keys.NumPad9);
		// PageUp through Down form a contiguous Keys range and count only with Alt held. Their
		// names are looked up in MoveKeys, so each must exist there under the same name or
		// Enum.Parse throws.
		bool prep2 = (keyCode >= Keys.PageUp) && (keyCode <= Keys.Down) && ((keyMods & Keys.Alt) != 0);
		if (AppSettings.MovingKeys && (prep || prep2))
		{
			Common.MoveInScreen(this, (ScreenPosition)Enum.ToObject(typeof(ScreenPosition),
				prep? (int)keyCode - (int)Keys.NumPad0: (int)(MoveKeys)Enum.Parse(typeof(MoveKeys), keyCode.ToString())));
			return true;
		}
		return false;
	}
}

internal	abstract class EscapeForm : BaseForm
{
	protected EscapeForm() : base()
	{
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
	}

	protected override void OnClosing(CancelEventArgs ea)
	{
		// Closing the main form marks the whole program as closing, so this call and later
		// OnClosing calls really close.
		if (ReferenceEquals(this, Program.MainForm))
		{
			Program.IsClosing = true;
		}

		// Otherwise a visible form is only hidden and can be shown again with its controls intact.
		if (!Program.IsClosing && Common.IsVisible(this))
		{
			ea.Cancel = true;
			Visible = false;
		}

		// The save is final only when the program is closing; after a hide, the form's rectangle
		// is still tracked.
		SaveBounds(Program.IsClosing);
		base.OnClosing(ea);
	}
}

internal	class QuickHelp : EscapeForm
{
	public QuickHelp(Form owner) : base()
	{
		Owner = owner;
		this.Name = "QuickHelp";
		AboutGroup	about = new AboutGroup(new Icon(Icons.GetIcon("Project"), 48, 48), new RibbonInSky());
		TextBox		text = new TextBox();
		HelpButtons	panel = new HelpButtons();

		text.Parent		= this;
		text.Anchor		= AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		text.WordWrap	= true;
		text.Multiline	= true;
		text.ReadOnly	= true;
		text.BackColor	= SystemColors.Window;
		text.ScrollBars = ScrollBars.Vertical;
		text.Font		= Fonts.GetFont("Arial", 9);

		about.Parent	= this;
		about.Anchor	= AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

		panel.Parent	= this;
		panel.Anchor	= AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		// HelpButtons creates its Close button first, so index 0 is that button; it also becomes
		// the Escape target.
		Button button = (Button)panel.Controls[0];
		button.Click	+= new EventHandler(Cancel_Click);
		CancelButton	= button;

		// init
		Strings.AssignStrings(this);
		// MinimumSize and MaximumSize are measured from the outer Size that results from this
		// client size.
		ClientSize		= Program.LargeFonts? new Size(490, 570): new Size(390, 520);
		MinimumSize	= Size - new Size(22, 222);
		MaximumSize	= Size + new Size(222, 333);

		FormBorderStyle	= FormBorderStyle.SizableToolWindow;
	}

	private void LayoutControls()
	{
		// The indices follow the order in which the constructor parented the controls: text box,
		// about group, button panel. Reordering that code breaks these casts.
		Control text  = Controls[0];
		Control box   = Controls[1];
		Control panel = Controls[2];
		const int border = 19;
		const int step = 6;

		box.Top = box.Left = text.Left = panel.Left = border;
		box.Height = 102;
		// With the small layout, a client width of 390 gives 390 - 2*19 = 352 for all three
		// controls.
		box.Width = text.Width = panel.Width = ClientSize.Width - border * 2;
		panel.Top = ClientSize.Height - border - panel.Height;
		text.Top = box.Bottom;
		text.Height = panel.Top-step - text.Top;
	}

	public	void ApplyLanguage()
	{
		Text = "AppSettings. " + Strings.GetString("QuickHelp");
		HelpButtons panel = (HelpButtons)Controls[2];
		AboutGroup about = (AboutGroup)Controls[1];
		TextBox memo = (TextBox)Controls[0];

		panel.LayoutControls();
		about.LayoutControls(string.Format(Strings.GetString("InfoText"), 
			Application.ProductVersion, "Chris Sample", "02.2018"));

		// The resource named by the current language is a format string, and its lines are split
		// on newline characters only.
		memo.Lines = string.Format(Resources.GetString(Strings.Language),
			"Chris Sample", "02.2018", typeof(Object).Assembly.GetName().Version).Split("\n".ToCharArray());
		// Puts the caret at the start with no selection, so the text is not shown highlighted.
		memo.Select(0, 0);
	}

	void Cancel_Click(object sender, EventArgs ea)
	{
		Close();
	}

	protected override void OnResize(EventArgs ea)
	{
		base.OnResize(ea);
		LayoutControls();
	}
}
