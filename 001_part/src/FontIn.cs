using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The font panel beside the list: a sample, the size and the font families. Apply chooses the
/// font shown in the sample, Reset goes back to the current value's font; a click on the sample
/// switches its white background.
/// </summary>
internal class FontIn : Panel
{
	/// <summary>
	/// Where the panel's content starts, level with the list view (set by MainForm).
	/// </summary>
	public static int FromTop;

	ListBox families = new ListBox();
	NumericUpDown size = new NumericUpDown();
	Label sample = new Label();
	Button apply = new Button(), reset = new Button();
	ToolTip toolTip = new ToolTip();
	Font font;
	string sampleText = AppSettings.FontsSampleText;
	bool whiteSample = AppSettings.WhiteSample;

	public event ItemSelected ItemSelected;

	public FontIn()
	{
		Width = 190;
		Panel buttons = new Panel();

		families.Parent = this;
		families.Dock = DockStyle.Fill;
		families.IntegralHeight = false;
		families.Sorted = true;
		foreach (FontFamily family in FontFamily.Families)
		{
			if (!families.Items.Contains(family.Name))
				families.Items.Add(family.Name);
		}
		families.SelectedIndexChanged += new EventHandler(Selection_Changed);

		size.Parent = this;
		size.Dock = DockStyle.Top;
		size.DecimalPlaces = 2;
		size.Minimum = 1;
		size.Maximum = 200;
		size.ValueChanged += new EventHandler(Selection_Changed);

		sample.Parent = this;
		sample.Dock = DockStyle.Top;
		sample.TextAlign = ContentAlignment.MiddleCenter;
		sample.Click += new EventHandler(Label_Click);

		buttons.Parent = this;
		buttons.Dock = DockStyle.Bottom;
		buttons.Height = apply.Height + 8;
		apply.Parent = reset.Parent = buttons;
		apply.FlatStyle = reset.FlatStyle = Styles.ButtonStyle;
		apply.Width = reset.Width = (Width - 12) / 2;
		apply.Location = new Point(4, 4);
		reset.Location = new Point(apply.Right + 4, 4);
		apply.Click += new EventHandler(Apply_Click);
		reset.Click += new EventHandler(Reset_Click);

		WhiteSample = whiteSample;
		FontsSampleText = sampleText;
	}

	/// <summary>
	/// The current value's font; the panel shows it until another is chosen.
	/// </summary>
	public new Font Font
	{
		get { return font; }
		set
		{
			font = value;
			Reset_Click(null, null);
		}
	}

	public bool WhiteSample
	{
		set
		{
			whiteSample = value;
			sample.BackColor = value ? Color.White : SystemColors.Control;
		}
	}

	/// <summary>
	/// With TwoSampleLines the sample is two lines high, so a long text wraps.
	/// </summary>
	public string FontsSampleText
	{
		set
		{
			sample.Text = sampleText = value;
			ShowSample();
		}
	}

	public void Label_Click(object sender, EventArgs ea)
	{
		WhiteSample = !whiteSample;
	}

	public void ApplyLanguage()
	{
		apply.Text = Strings.GetString("Apply");
		reset.Text = Strings.GetString("Reset");
		toolTip.SetToolTip(apply, Strings.GetShownTip(Strings.GetString("Tip_Apply")));
		toolTip.SetToolTip(reset, Strings.GetShownTip(Strings.GetString("Tip_Reset")));
	}

	Font Selected
	{
		get
		{
			if (font == null || families.SelectedIndex < 0)
				return font;
			return Fonts.GetFont((string)families.SelectedItem, (float)size.Value, font.Style);
		}
	}

	void ShowSample()
	{
		Font selected = Selected;
		if (selected != null)
			sample.Font = selected;
		sample.Height = sample.Font.Height * (AppSettings.TwoSampleLines ? 2 : 1) + 12;
	}

	void Selection_Changed(object sender, EventArgs ea)
	{
		ShowSample();
	}

	void Apply_Click(object sender, EventArgs ea)
	{
		Font selected = Selected;
		if (selected != null && ItemSelected != null)
			ItemSelected(selected);
	}

	void Reset_Click(object sender, EventArgs ea)
	{
		if (font == null)
			return;
		families.SelectedIndex = families.FindStringExact(font.FontFamily.Name);
		size.Value = Math.Max(size.Minimum, Math.Min(size.Maximum, (decimal)font.SizeInPoints));
		ShowSample();
	}

	protected override void OnVisibleChanged(EventArgs ea)
	{
		base.OnVisibleChanged(ea);
		Padding = new Padding(0, FromTop, 0, 0);
	}
}
