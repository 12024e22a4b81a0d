/*
 * A modal colour picker. It keeps six channel columns (H, L, S, R, G, B), a colour-name field, a
 * custom palette and a sample swatch showing one colour. Each column joins a three-digit number
 * box to a vertical gradient bar with a draggable thumb, and the bar keeps its colour in an
 * InColor. Any edit in a box, bar, name field or palette reaches ColorForm.ApplyColor. That method
 * rebuilds the colour from the cached H/L/S or R/G/B values and pushes the result back out to
 * every other control. Loops are stopped by the form's setValue flag and by setting a control's
 * Tag to "" while it is busy. The file also holds the text boxes the number boxes derive from: a
 * placeholder pattern, a Caps Lock tint, Ctrl shortcuts, and digit-only overwrite entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class ColorForm: EscapeForm
{
	public static bool DrawTopLine
	{
		set
		{
			// Both known-colour dialogs are static, so this padding change applies to every
			// ColorForm at once.
			sysColors.DockPadding.Top = webColors.DockPadding.Top = value? 1: 0;
		}
	}

	/// <summary>
	/// Created once and shared by all ColorForm instances; ShowKnownColors sets the Owner again on
	/// each use.
	/// </summary>
	private static SysColors sysColors = new SysColors();
	private static WebColors webColors = new WebColors();
	private Color color;
	private Button colorN;
	private NamedColor namedC;
	private ColorSample sample;
	private CustomColor custom;
	/// <summary>
	/// Cached channel values. A column edit changes one of them, the colour is rebuilt from its
	/// three-value group, and the other group is derived from the result.
	/// </summary>
	private int H, L, S, R, G, B;
	private string textPlus;
	/// <summary>
	/// Guards ApplyColor against re-entry. Pushing a colour into the columns, palette and name
	/// field raises their change events, which call ApplyColor again while this flag is still true.
	/// </summary>
	private bool setValue;

	static ColorForm() {
		DrawTopLine = AppConfig.DrawTopLine;
	}

	public Color Color
	{
		get
		{
			return Colors.GetKnown(color);
		}
		set
		{
			// Empty colours are ignored. Otherwise the value goes into the palette and ApplyColor
			// runs with the palette as sender, the same path a palette click takes.
			if (!Colors.IsEmpty(value))
			{
				CustomColor custom = this.custom;

				custom.Color =  Colors.GetKnown(value);
				ApplyColor(custom);
			}
		}
	}
	public Color[] CustomColors
	{
		get
		{
			return custom.CustomColors;
		}
	}
	private bool RGBScheme(ColorPart part)
	{
		// Example: the column at index 3, 4 or 5 maps to 'R', 'G' or 'B' and gives true; index 0
		// to 2 gives false.
		return Common.HasIn("RGB", GetScheme(part));
	}
	private char GetScheme(ColorPart part)
	{
		// The scheme is the part's position in parts, matching the "HLSRGB" order used by the
		// constructor. A part not in the array gives -1, and the string index then throws.
		return "HLSRGB"[Array.IndexOf(parts, part)];
	}

	/// <summary>
	/// Fixed order H, L, S, R, G, B; the index decides both a column's letter and its horizontal
	/// place.
	/// </summary>
	private ColorPart[] parts = new ColorPart[6];

	public ColorForm(): base()
	{
		Button ok = new ButtonUp("OK");
		Button cancel = new ButtonUp("Cancel");

		this.Name = "Color";
		simpleForm = true;
		FormBorderStyle = FormBorderStyle.FixedDialog;

		ColorSample sample = this.sample = new ColorSample();
		CustomColor custom = this.custom = new CustomColor(6, 6);
		NamedColor namedC = this.namedC = new NamedColor();
		colorN = new ButtonUp("SetColor");

		// One delegate is shared by the columns, the name field and palette clicks, so every
		// source ends in ApplyColor.
		StateCallback ItemChanged = new StateCallback(ApplyColor);

		custom.Parent = sample.Parent = this;
		colorN.Text = ">";
		for (int index = 0; index < 6; index++)
		{
			ColorPart part = new ColorPart("HLSRGB"[index]);

			parts[index] = part;
			part.Parent = this;
			part.ItemChanged += ItemChanged;
		}
		ok.Parent = cancel.Parent = namedC.Parent = colorN.Parent = this;
		namedC.Name = "ColorName";

		AcceptButton = ok;
		CancelButton = cancel;
		ok.DialogResult = DialogResult.OK;
		cancel.DialogResult = DialogResult.Cancel;
		ok.Click += new EventHandler(Button_Clicked);
		cancel.Click += new EventHandler(Button_Clicked);
		colorN.Click += new EventHandler(Name_Clicked);
		namedC.ColorChanged += ItemChanged;
		custom.ColorClicked += ItemChanged;
		// A double-click on a palette entry confirms the dialog through Accept.
		custom.DoubleClicked += new EventCallback(Accept);
		sample.Name = sample.Text = "Sample";
		sample.BorderStyle = BorderStyle.FixedSingle;

		// Example with FontHeight 13: fontHeight 17, deltaHeight 8, halfHeight 4, partWidth 34,
		// and column height 263 + 8 + button height.
		int fontHeight = FontHeight+ 4;
		int deltaHeight = fontHeight/ 2;
		int halfHeight = deltaHeight/ 2;
		int partWidth = fontHeight*2;
		int buttonHeight = ok.Height;
		int partHeight = 263+ deltaHeight+ buttonHeight;

		namedC.Top = colorN.Top = fontHeight;
		for (int index = 0; index < 6; index++)
		{
			ColorPart part = parts[index];

			part.Top = fontHeight;
			part.Width = partWidth;
			part.Height = partHeight;
			// The H/L/S columns start at fontHeight and the R/G/B columns at partWidth, then each
			// is shifted by partWidth*index. With the numbers above, the Left values are 17, 51,
			// 85, 136, 170, 204, which leaves a 17-pixel gap between S and R.
			part.Left = (index < 3)? fontHeight: partWidth;
			part.Left += partWidth* index;
		}

		int rightWidth = 159;

		// The right-hand column starts at 34*7 + 17 = 255, which is 17 pixels after the B column
		// ends at 238.
		namedC.Left = custom.Left = sample.Left = ok.Left = partWidth*7 + fontHeight;
		custom.Width = sample.Width = rightWidth;
		colorN.Height = namedC.Height;
		custom.Height = 153;
		// Needs custom.Width already set, because the name field's width is derived from it;
		// custom.Top below then depends on namedC.Bottom.
		LayoutControls();
		custom.Top = namedC.Bottom+ deltaHeight;
		sample.Top = custom.Bottom+ deltaHeight;
		// Stretches the sample down to two pixels above the bottom of the 263-pixel column area.
		sample.Height = fontHeight+ 263-sample.Top- 2;

		// OK and Cancel split the 159-pixel width with a halfHeight gap, e.g. (159 - 4) / 2 = 77
		// each.
		int halfWidth = (rightWidth-halfHeight)/2;

		ok.Width = cancel.Width = halfWidth;
		// The buttons are bottom-aligned with the columns, whose bottom edge is partHeight +
		// fontHeight.
		ok.Top = cancel.Top = partHeight+ fontHeight- ok.Height;
		cancel.Left = ok.Right + halfHeight;
		ClientSize = new Size(sample.Right+ fontHeight+ 4, ok.Bottom+ fontHeight);
		// Setting minimum and maximum to the same size makes the dialog non-resizable.
		MinimumSize = this.MaximumSize = Size;
	}
	public string TextPlus
	{
		set
		{
			textPlus = value;
			ApplyLanguage();
		}
	}
	public void ApplyLanguage()
	{
		LayoutControls();
		// The caption uses the colour current at the time of this call; ApplyColor does not
		// refresh it.
		Strings.SetCaption(this, Common.ForNext(textPlus, Colors.ToString(color)));
	}
	/// <summary>
	/// The '&gt;' button is sized to its text plus FontHeight, and the name field takes the rest of
	/// the palette width with a one-pixel gap. It runs again on a language change because the
	/// button text width can change.
	/// </summary>
	private void LayoutControls()
	{
		Button colorN = this.colorN;

		colorN.Width = Common.GetStringWidth(colorN)+ this.FontHeight;
		namedC.Width = custom.Width- colorN.Width- 1;
		colorN.Left = namedC.Right+ 1;
	}
	/// <summary>
	/// sender picks the input: a ColorPart changes one channel, an IColor source supplies a whole
	/// colour, and anything else keeps this.color.
	/// </summary>
	private void ApplyColor(object sender)
	{
		if (setValue) return;
		setValue = true;

		ColorPart part = sender as ColorPart;
		Color color = this.color;
		int value;
		bool hasScheme = part != null;
		bool rgbSchema = false;
		IColor getColor = sender as IColor;

		if (getColor != null)
		{
			color = getColor.Color;
		}
		if (hasScheme)
		{
			value = part.Value;

			char chr = GetScheme(part);

			if (rgbSchema = RGBScheme(part))
			{
				if (chr == 'R')
				{
					R = value;
				}
				else if (chr == 'G')
				{
					G = value;
				}
				else
				{
					B = value;
				}
					
				// Example: with R=200, G=10, B=10, moving the G column to 100 gives FromArgb(200,
				// 100, 10).
				color = Color.FromArgb(R, G, B);
			}
			else
			{
				if (chr == 'H')
				{
					H = value;
				}
				else if (chr == 'L')
				{
					L = value;
				}
				else
				{
					S = value;
				}
				// Built only from the cached H/L/S values, so R/G/B are not used here.
				color = Colors.FromHLS(H, L, S);
			}
		}
		if (!Colors.IsEmpty(color))
		{
			// Nothing is pushed out when the rebuilt colour equals the current one.
			if (this.color != color)
			{
				this.color = color;
				// A non-column source refreshes both groups. An RGB column refreshes only H/L/S,
				// and an HLS column refreshes only R/G/B, so the values the user is editing are
				// not rounded back through the other model.
				if (!hasScheme || rgbSchema)
				{
					Colors.ColorToHLS(color, out H, out L, out S);
				}
				if (!hasScheme || !rgbSchema)
				{
					R = color.R;
					G = color.G;
					B = color.B;
				}
				foreach (ColorPart colorPart in parts)
				{
					// full is true for every column when the sender is not a column. Otherwise it
					// is true only for the other scheme's columns; same-scheme columns get false
					// and move their thumb only on a large jump (see ColorBar.SetColor).
					colorPart.SetColor(color, !hasScheme || RGBScheme(colorPart) != rgbSchema);
				}
				{
					CustomColor custom = this.custom;

					// The palette is skipped when it sent the change. If SetCurrentColor reports
					// false, its current item is set to -1.
					if (sender != custom && !custom.SetCurrentColor(color, false))
					{
						custom.SetCurrentItem(-1);
					}
					if (sender != namedC)
					{
						namedC.Color = color;
					}
					sample.Color = color;
				}
			}
		}
		setValue = false;
	}
	private void Button_Clicked( object sender, EventArgs ea)
	{
		Button button = (Button) sender;

		if (ReferenceEquals(button, AcceptButton))
		{
			// On OK the confirmed colour is stored into the palette before the dialog result is
			// set.
			custom.Color = Color;
		}
		DialogResult = button.DialogResult;
	}
	private void Name_Clicked( object sender, EventArgs ea)
	{
		bool isShift = Common.IsShift;
		bool isControl = Common.IsControl;

		// Ctrl+Shift+click sets Transparent. Shift, or Ctrl while the colour is a system colour,
		// opens the system-colour list; otherwise the web-colour list opens.
		if (isControl)
		{
			if (isShift)
			{
				Color = Color.Transparent;
				return;
			}
		}
		ShowKnownColors(isShift || (isControl && color.IsSystemColor));
	}
	private void ShowKnownColors(bool showSystem)
	{
		ColorsForm form = showSystem? (ColorsForm) sysColors: webColors;

		form.Color = Color;
		form.Owner = this;

		Button button = colorN;

		// The list opens just beside and below the '>' button, with a smaller offset when
		// Program.PrevWindows is set.
		form.Location = PointToScreen(Program.PrevWindows?
			new Point(button.Right+ 1, button.Top+ 1):
			new Point(button.Right+ 6, button.Top+ 4)
			);
		// Only an OK result changes the colour, and it goes through the Color setter so it reaches
		// ApplyColor.
		if (form.ShowDialog() == DialogResult.OK)
		{
			Color = form.Color;
		}
	}
	protected override bool ProcessKey(Keys keyCode)
	{
		CustomColor custom = this.custom;

		// Alt+C focuses the palette, Alt+S and Alt+N open the system and web lists, and Alt+T sets
		// Transparent.
		if (isAlt)
		{
			if (keyCode == Keys.C)
			{
				SelectControl(custom);
				return true;
			}
			if (keyCode == Keys.S)
			{
				ShowKnownColors(true);
				return true;
			}
			if (keyCode == Keys.N)
			{
				ShowKnownColors(false);
				return true;
			}
			if (keyCode == Keys.T)
			{
				Color = Color.Transparent;
				return true;
			}
		}
		if (hasAlt)
		{
			if (!hasControl)
			{
				// Right or period opens a known-colour list, choosing the system list when Shift
				// is held.
				if (keyCode == Keys.Right || keyCode == Keys.OemPeriod)
				{
					ShowKnownColors(Common.IsShift);
					return true;
				}
			}
		}
		else
		{
			if (custom.Focused)
			{
				// Without Alt, keys go first to a focused palette; if it handles the key and now
				// holds a non-empty colour, the form applies it.
				if (custom.ProcessKey(keyCode))
				{
					if (!Colors.IsEmpty(custom.Color))
					{
						ApplyColor(custom);
					}
					return true;
				}
			}
		}
		return base.ProcessKey(keyCode);
	}
	protected override void OnVisibleChanged(EventArgs e)
	{
		base.OnVisibleChanged(e);
		if (Visible)
		{
			// Each time the dialog is shown, focus starts on the palette.
			SelectControl(custom);
		}
	}
}
/// <summary>
/// One channel column: a number box above the gradient bar, kept equal to each other, with a single
/// ItemChanged raised to the form.
/// </summary>
public class ColorPart: UserControl
{
	private ColorBox colorBox;
	private ColorBar colorBar;
	public StateCallback ItemChanged;

	public ColorPart(char scheme)
	{
		ColorBox colorBox;
		ColorBar colorBar;

		this.colorBox = colorBox = new ColorBox(scheme);
		this.colorBar = colorBar = new ColorBar(scheme);
		colorBox.ItemChanged += new StateCallback(Color_ItemChanged);
		colorBar.ItemChanged += new StateCallback(Color_ItemChanged);
		colorBox.Parent = this;
		colorBar.Parent = this;
	}
	protected override void OnSizeChanged(EventArgs ea)
	{
		// Places the box at the bottom and the bar above it with a half-line gap, both centred.
		// colorBar.Height goes through ColorBar's own Height setter, which rebuilds the gradient.
		base.OnSizeChanged(ea);

		int width = Width;
		int height = FontHeight+ 4;
		ColorBox colorBox = this.colorBox;
		ColorBar colorBar = this.colorBar;

		colorBox.Width = 2*height-6;
		colorBox.Top = Height-colorBox.Height;
		colorBar.Height = colorBox.Top- height/2;
		colorBar.Left = (width-colorBar.Width)/2;
		colorBox.Left = (width-colorBox.Width)/2;
	}
	public int Value
	{
		get
		{
			return colorBox.Value;
		}
	}
	private void Color_ItemChanged(object sender)
	{
		// Tag is the busy flag: null means idle. Copying a value into the other control raises its
		// ItemChanged again, and that nested call finds Tag set and returns.
		if (Tag == null)
		{
			Tag = "";
			{
				ColorBox colorBox = this.colorBox;
				ColorBar colorBar = this.colorBar;

				if (sender == colorBox)
				{
					colorBar.Value = colorBox.Value;
				}
				else
				{
					colorBox.Value = colorBar.Value;
				}
			}
			// The form is notified once per user edit, after box and bar agree.
			Common.Callback(ItemChanged, this);
			Tag = null;
		}
	}
	public void SetColor(Color color, bool full)
	{
		// With full false, Tag is set so the bar's change events are not mirrored or forwarded.
		// The box is then updated only if the bar repositioned its thumb. With full true, the
		// bar's event runs Color_ItemChanged, which mirrors the box; its forward to ApplyColor
		// returns at once because setValue is set.
		Tag = full? (string) null: "";
		if (colorBar.SetColor(color, full))
		{
			colorBox.Value = colorBar.Value;
		}
		Tag = null;
	}
}
/// <summary>
/// Holds one colour plus all six channel values; value mirrors the field named by scheme.
/// </summary>
public class InColor
{
	public Color color;
	public int value;
	public readonly char scheme;
	private readonly System.Reflection.FieldInfo fieldInfo;
	public int H, S, L;
	public int R, G, B;
	public int Minimum;
	public int Maximum;
	public StateCallback ItemChanged;

	public InColor(char scheme)
	{
		this.scheme = scheme;
		// R/G/B channels top out at 255 and H/L/S at 240; Minimum stays 0 unless set.
		Maximum = Common.HasIn("RGB", scheme)? 255: 240;
		// Looks up the public instance field whose name is Common.GetString(scheme), so Value can
		// read and write that one channel.
		fieldInfo = GetType().GetField(Common.GetString(scheme), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
	}
	public int Value
	{
		get
		{
			return value;
		}
		set
		{
			// The comparison happens before clamping, so an out-of-range value whose clamp equals
			// the current value still writes the field and fires ItemChanged.
			if (this.value != value)
			{
				if (value < Minimum)
				{
					value = Minimum;
				}
				if (value > Maximum)
				{
					value = Maximum;
				}
				// Writes only the scheme's channel field; color and the other channels are left as
				// they were.
				fieldInfo.SetValue(this, this.value = value);
				Common.Callback(ItemChanged, this);
			}
		}
	}
	public Color Color
	{
		get
		{
			return color;
		}
		set
		{
			if (color != value)
			{
				R = value.R;
				G = value.G;
				B = value.B;
				// Recomputes all six channels from the new colour, then reads value back from this
				// scheme's field. Example: scheme 'G' with colour (200, 100, 10) gives value 100.
				Colors.ColorToHLS(color = value, out H, out L, out S);
				this.value = (int) fieldInfo.GetValue(this);
				Common.Callback(ItemChanged, this);
			}
		}
	}
}
public class TextItem: TextBox
{
	public bool InEnglish;
	public bool WholeText;
	public bool InsertWebLink;
	public bool GetLowerUpper;
	public static ValueCallback GetSpecial;
	public static ValueCallback GetAsLower;
	public static ValueCallback GetAsUpper;
	public static NamedCallback SetAsPName;
	private string pattern;
	private Color colorBack;
	public StateCallback ItemChanged;

	public TextItem(): this(null)
	{
	}

	public bool InsertSpecial = true;

	public TextItem(string name)
	{
		Name = name;
		InputLanguages.AddToService(this);
	}
	public void SetSelected(int kind)
	{
		int length = this.SelectionLength;

		// Kinds: 0 puts the caret at the start; 1 and 2 collapse the selection to its start or
		// end. Other kinds put the caret at the start for read-only or multi-line text containing
		// '\n', and at the end otherwise. Only kinds 0 and 4 act with an empty selection.
		if (length != 0 || kind == 0 || kind == 4)
		{
			int start = this.SelectionStart;
			int newStart;

			switch (kind)
			{
			case 1:
				newStart = start;
				break;
			case 2:
				newStart = start+ length;
				break;
			default:
				if (kind == 0 || ReadOnly || (Multiline && Common.HasIn(base.Text, '\n')))
				{
					newStart = 0;
				}
				else
				{
					newStart = TextLength;
				}
				break;
			}
			Select(newStart, 0);
		}
	}
	public new void Focus()
	{
		this.Select();
		base.Focus();
	}
	public new bool ReadOnly
	{
		get
		{
			return base.ReadOnly;
		}
		set
		{
			// Setting read-only resets the background to the Window colour. When focused with the
			// input-language service in use, it fakes a focus loss or gain with null args; the
			// overrides treat null as a non-user event and skip the pattern handling.
			if (base.ReadOnly != value)
			{
				if (base.ReadOnly = value)
				{
					BackColor = SystemColors.Window;
				}
				if (Focused && InputLanguages.UseService)
				{
					if (value)
					{
						OnLostFocus(null);
					}
					else
					{
						OnGotFocus(null);
					}
				}
			}
		}
	}
	public AutoCompleteStringCollection AutoComplete(object item)
	{
		AutoCompleteMode = AutoCompleteMode.SuggestAppend;
		AutoCompleteSource = AutoCompleteSource.CustomSource;

		AutoCompleteStringCollection strings = AutoCompleteCustomSource;

		// An AutoCompleteStringCollection replaces the source, any other collection is sorted as
		// strings and appended, and anything else is cast to string and added.
		if (item is AutoCompleteStringCollection)
		{
			return AutoCompleteCustomSource = (AutoCompleteStringCollection) item;
		}
		System.Collections.ICollection iColl = item as System.Collections.ICollection;

		if (iColl != null)
		{
			strings.AddRange((string[]) Arrays.Sort(iColl, typeof(string)));
		}
		else
		{
			strings.Add((string) item);
		}
		return strings;
	}
	public string Pattern
	{
		get
		{
			string pattern = this.pattern;

			// Underscores in the stored pattern mark the caret position and are removed from the
			// displayed placeholder. Example: "ab_cd" shows as "abcd".
			return Common.IsEmpty(pattern)? null: Common.Remove(pattern, '_');
		}
		set
		{
			if (this.pattern != value)
			{
				// A box still showing the old placeholder is cleared first, so that text is not
				// kept as content.
				if (IsEmpty)
				{
					base.Text = "";
				}
				this.pattern = value;
				SetPatternText();
			}
		}
	}
	public override string Text
	{
		get
		{
			string text = FullText;
			char[] spaces = "\r\n\t, ".ToCharArray();

			// A text equal to the placeholder counts as empty.
			if (text == Pattern) return "";

			// Unless WholeText is set, CR, LF, tab, comma and space are trimmed (only from the end
			// for multi-line) before Common.Remove2Spaces.
			return WholeText? text: Common.Remove2Spaces(Multiline? text.TrimEnd(spaces): text.Trim(spaces));
		}
		set
		{
			if (base.Text != value)
			{
				base.Text = value;
				SetSelected(0);
			}
			SetPatternText();
		}
	}
	public string FullText
	{
		get
		{
			return base.Text;
		}
	}
	public bool IsEmpty
	{
		get
		{
			return Common.IsEmpty(Text);
		}
	}
	private bool SetPatternText()
	{
		string pattern = this.Pattern;

		// Returns false only when there is no pattern; OnGotFocus relies on this.
		if (pattern == null) return false;

		int index = -1;

		if (IsEmpty)
		{
			base.Text = pattern;
			// The caret goes to the underscore's place in the raw pattern; with no underscore, or
			// when real text is present, it goes to the end.
			index = this.pattern.IndexOf('_');
		}
		if (index < 0)
		{
			index = TextLength;
		}
		if (index >= 0)
		{
			this.Select(index, 0);
		}
		// Placeholder text uses AppConfig.ForPattern only while it is showing and the box is
		// unfocused.
		ForeColor = IsEmpty && !Focused? AppConfig.ForPattern: SystemColors.WindowText;
		return true;
	}
	private void TestCapsLock()
	{
		if (!ReadOnly)
		{
			bool focused = Focused;
			// colorBack saves the normal background; Color.Empty means it has not been captured
			// since focus was gained.
			bool notBusy = colorBack.IsEmpty;
			Color IfCaps = AppConfig.IfCapsLock;

			if (notBusy)
			{
				colorBack = BackColor;
			}
			bool caps = System.Console.CapsLock && !Colors.DontUse(IfCaps);

			if (focused)
			{
				// While focused, the check schedules itself again through InTime.SetToCall (360)
				// as long as Caps Lock is on, and once on the first call, to keep polling the key.
				if (caps || notBusy)
				{
					InTime.SetToCall(new EventCallback(TestCapsLock), 360, true);
				}
			}
			// Unfocused boxes get the Window colour; focused boxes get IfCapsLock while Caps Lock
			// is on, otherwise the saved colour.
			BackColor = !focused? SystemColors.Window: caps? IfCaps: colorBack;
		}
	}
	protected override void OnGotFocus(EventArgs ea)
	{
		if (ea != null)
		{
			// On a real focus gain, a fully selected non-pattern text is collapsed by kind 3
			// instead of staying selected.
			if (!SetPatternText() && !IsEmpty && SelectionLength == TextLength)
			{
				SetSelected(3);
			}
		}
		base.OnGotFocus(ea);
		// Reset so TestCapsLock captures the current background again.
		colorBack = Color.Empty;
		TestCapsLock();
	}
	protected override void OnLostFocus(EventArgs ea)
	{
		base.OnLostFocus(ea);
		TestCapsLock();
		if (ea != null)
		{
			SetPatternText();
		}
	}
	protected override bool IsInputKey(Keys keyData)
	{
		if (!IsEmpty)
		{
			int kind = 0;
			int start = this.SelectionStart;
			Keys key = keyData & Keys.KeyCode;
			Keys modif = keyData & Keys.Modifiers;
			int extra = TextLength- start;

			if (modif == Keys.None)
			{
				if (key == Keys.Escape)
				{
					if (SelectionLength != 0)
					{
						kind = 2;
					}
				}
				else if (extra == 0 && key == Keys.Right && AutoCompleteMode != AutoCompleteMode.None)
				{
					string atext = base.Text;

					AutoCompleteMode = AutoCompleteMode.None;
					AutoCompleteMode = AutoCompleteMode.SuggestAppend;
					base.Text = atext;
					kind = 4;
				}
			}
			if (AppConfig.CutByDelete)
			{
				// Ctrl+Delete cuts from the caret to the end, or the whole text when the caret is
				// already at the end, then shows the placeholder again if the box is now empty.
				if (modif == Keys.Control && key == Keys.Delete && !ReadOnly)
				{
					if (!Multiline || Pattern != null)
					{
						if (SelectionLength == 0)
						{
							if (extra == 0)
							{
								SelectAll();
							}
							else
							{
								this.Select(start, extra);
							}
						}
						Cut();
						if (IsEmpty)
						{
							SetPatternText();
						}
						return false;
					}
				}
			}
			if (modif == Keys.Alt && key == Keys.Back && CanUndo)
			{
				Undo();
				return true;
			}
			if (kind != 0)
			{
				SetSelected(kind);
				return true;
			}
		}
		return base.IsInputKey(keyData);
	}
	protected override bool ProcessDialogKey(Keys keyData)
	{
		Keys key = keyData & Keys.KeyCode;

		if (Common.IsControl)
		{
			int sellen = this.SelectionLength;
			bool isShift = Common.IsShift;
			char start = '\0';
			char end = '\0';

			if (key == Keys.A)
			{
				if (!IsEmpty)
				{
					this.SelectAll();
					return true;
				}
			}
			if (this.Enabled && !ReadOnly)
			{
				DateTime now = DateTime.Now;
				string selectedText = sellen == 0? null: this.SelectedText;

				if (!isShift && !IsEmpty)
				{
					// Ctrl+L/U with no selection, or Ctrl+N with more than one selected character,
					// go to the static callbacks. This happens only when the text is not a valid
					// special path and the base class did not handle the key.
					if ((sellen > 1 && key == Keys.N) || (sellen == 0 && GetLowerUpper && (key == Keys.L || key == Keys.U)))
					{
						if (!Paths.IsValidPath(Paths.GetAsSpecialPath(Text), true))
						{
							if (!base.ProcessDialogKey(keyData))
							{
								if (key == Keys.L)
								{
									GetAsLower(this);
								}
								else if (key == Keys.U)
								{
									GetAsUpper(this);
								}
								else
								{
									Common.Callback(SetAsPName, selectedText);
								}
							}
							return true;
						}
					}
				}
				switch (key)
				{
				case Keys.I:
					if (InsertSpecial)
					{
						string special = GetSpecial(this);

						if (!Common.IsEmpty(special))
						{
							if (this.Multiline)
							{
								// If the whole text is selected, the selection is collapsed first
								// so the special text is inserted rather than replacing
								// everything; single-line boxes insert nothing but still consume
								// the key.
								if (sellen == this.TextLength)
								{
									this.SelectionLength = 0;
								}
								this.SelectedText = special;
							}
						}
						return true;
					}
					break;
				case Keys.L:
					if (InsertWebLink)
					{
						if (isShift)
						{
							string text = FullText;
							int selectionStart = this.SelectionStart;
							// The text is edited in place by Common.InsertLink; the selection is
							// restored at the returned end with its old length.
							int selectionEnd = Common.InsertLink(ref text, selectionStart, selectionStart+sellen, false);

							base.Text = text;
							this.SelectionStart = selectionEnd;
							this.SelectionLength = sellen;
							return true;
						}
					}
					break;
				case Keys.D0:
				case Keys.D9:
					start = '(';
					end = ')';
					break;
				case Keys.OemOpenBrackets:
				case Keys.OemCloseBrackets:
					start = '[';
					end = ']';
					break;
				case Keys.OemQuotes:
					// An unshifted quote key gives a single quote only when the input language is
					// not InputLanguages.inputInOther; Shift gives double quotes.
					if (isShift || InputLanguage.CurrentInputLanguage != InputLanguages.inputInOther)
					{
						end = start = isShift? '"': '\'';
					}
					break;
				case Keys.D:
					SelectedText = isShift? now.ToLongDateString(): now.ToShortDateString();
					return true;
				case Keys.T:
					SelectedText = (now.Date + Common.ShortTime(now.TimeOfDay, false, isShift)).ToShortTimeString();
					return true;
				case Keys.Delete:
					// Swallowed here because IsInputKey already does the Ctrl+Delete cut.
					if (!isShift && AppConfig.CutByDelete)
					{
						if (!Multiline || Pattern != null)
						{
							return true;
						}
					}
					break;
				}
				if (start != '\0')
				{
					SelectedText = Common.Enclose(selectedText, start, end);
					// With no selection the pair is inserted and the caret steps back one place
					// into it.
					if (sellen == 0)
					{
						this.SelectionStart--;
					}
					return true;
				}
			}
		}
		return base.ProcessDialogKey(keyData);
	}
	protected override void OnTextChanged(EventArgs ea)
	{
		base.OnTextChanged(ea);
		Common.Callback(ItemChanged, this);
		if (!ReadOnly)
		{
			if (Focused)
			{
				var length = this.MaxLength;
				var extra = length-TextLength;

				// Shows the characters left in a tooltip once 8 or fewer remain. Example:
				// MaxLength 32 with 27 characters shows "5" for 1800 ms.
				if (length >= 8 && extra <= 8)
				{
					Strings.GetToolTip(this).Show(extra.ToString(), this, new Point(Width-8, 0), 1800);
				}
			}
		}
	}
}
public abstract class RangedBox: TextItem
{
	protected abstract bool InRange(char chr);

	public RangedBox(int max): base()
	{
		MaxLength = max;
		TextAlign = HorizontalAlignment.Center;
	}
	protected override bool IsInputKey(Keys keyData)
	{
		var key = keyData & Keys.KeyCode;

		// Only Delete, Backspace and unmodified Left/Right are input keys; others, such as Up and
		// Down, reach ProcessDialogKey.
		return key == Keys.Delete || key == Keys.Back || ((key == Keys.Right || key == Keys.Left) && (keyData & Keys.Modifiers) == 0);
	}
	protected override void OnKeyPress(KeyPressEventArgs ea)
	{
		if (InRange(ea.KeyChar))
		{
			int length = this.TextLength;

			// A full box switches to overwrite: a caret at the end moves back one place and one
			// character is selected. Example: "240" with the caret at the end, typing 5 gives
			// "245".
			if (length == MaxLength)
			{
				if (this.SelectionStart == length)
				{
					this.SelectionStart = length-1;
				}
				if (this.SelectionLength == 0)
				{
					this.SelectionLength = 1;
				}
			}
			base.OnKeyPress(ea);
		}
	}
}
public class NumberBox: RangedBox
{
	protected int minValue;
	protected int maxValue;

	public NumberBox(int maxLength, int minValue, int maxValue): base(maxLength)
	{
		this.minValue = minValue;
		this.maxValue = maxValue;
	}
	public int Value
	{
		set
		{
			AppConfig.InMinMaxValue(ref value, minValue, maxValue);

			int selectionStart = this.SelectionStart;

			// The clamped number replaces the text and the caret position is put back.
			Text = value.ToString();
			this.SelectionStart = selectionStart;
		}
		get
		{
			return Converters.ParseInt32(Text);
		}
	}
	protected override bool InRange(char chr)
	{
		return Char.IsDigit(chr);
	}
	protected override void OnMouseWheel(MouseEventArgs ea)
	{
		// Each wheel notch direction steps the value by Common.KeysPlus, then the setter clamps
		// it.
		Value += Math.Sign(ea.Delta)* Common.KeysPlus;
	}
	protected override bool ProcessDialogKey(Keys keyData)
	{
		int increment = Common.KeysPlus;
		Keys key = keyData & Keys.KeyCode;

		if (key == Keys.Down)
		{
			Value -= increment;
		}
		else if (key == Keys.Up)
		{
			Value += increment;
		}
		else
		{
			return base.ProcessDialogKey(keyData);
		}
		return true;
	}
	protected override void OnKeyDown(KeyEventArgs ea)
	{
		Keys key = ea.KeyCode;

		// Up and Down are kept from the base key handling; ProcessDialogKey steps the value for
		// them.
		if (key != Keys.Down && key != Keys.Up)
		{
			base.OnKeyDown(ea);
		}
	}
	protected override void OnTextChanged(EventArgs ea)
	{
		if (Tag == null)
		{
			Tag = "";
			// Writing the parsed value back normalises typed text to the clamped number, e.g.
			// "300" in a 0..240 box becomes "240". The Tag guard stops the inner text change from
			// recursing and leaves one notification.
			Value = Value;
			base.OnTextChanged(ea);
			Tag = null;
		}
	}
}
public class ColorBox: NumberBox
{
	/// <summary>
	/// Three digits, with a top of 255 for R/G/B and 240 for H/L/S.
	/// </summary>
	public ColorBox(char scheme): base(3, 0, Common.HasIn("RGB", scheme)? 255: 240)
	{
	}
}
/// <summary>
/// A vertical gradient for one channel: a 4-pixel-wide bitmap of Delta rows drawn 5 pixels from the
/// top, with a thumb whose position maps to the channel value.
/// </summary>
public class ColorBar: Panel
{
	private Bitmap bitmap;
	private InColor color;
	private TrackThumb thumb;
	public static bool DrawDarkLevel;
	public StateCallback ItemChanged;

	public ColorBar(char scheme)
	{
		this.color = new InColor(scheme);
		color.ItemChanged += new StateCallback(Color_ItemChanged);
		TrackThumb thumb = this.thumb = new TrackThumb();

		SetTrackThumb();
		thumb.Parent = this;
		thumb.MouseIsMove += new EventCallback(Thumb_MouseMove);
		thumb.MouseIsDown += new EventCallback(Thumb_MouseDown);
		this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);
	}

	protected override void OnPaint(PaintEventArgs ea)
	{
		Graphics grfx = ea.Graphics;
		int x;
		int y;
		int dark = 5;

		y = dark;
		x = (Width-4)/2;
		if (DrawDarkLevel)
		{
			if (color.scheme == 'L')
			{
				// With DrawDarkLevel set, the L bar gets a marker at AppConfig.Brightness on the
				// 0..240 scale. Example: Delta 250 and Brightness 120 give halfBar 125 and a line
				// at y 130.
				int halfBar = Delta*AppConfig.Brightness/240;
				int delta = 7;
				int y2, y3;
				int x2 = x-delta;
				int x3 = Width-x2-1;

				y2 = y3 = Delta-halfBar+dark;
				grfx.DrawLine(SystemPens.ControlDark, x2, y2, x3, y3);
			}
		}
		if (bitmap != null)
		{
			grfx.DrawImage(bitmap, x, y);
		}
	}
	public bool SetColor(Color value, bool thumb)
	{
		InColor color = this.color;

		if (color.Color != value)
		{
			int oldValue = Value;

			color.Color = value;
			// Only the L and S gradients depend on the current colour, so only they are redrawn;
			// the H and RGB gradients stay fixed.
			if (Common.HasIn("LS", color.scheme))
			{
				PrepareBitmap();
				Refresh();
			}

			int curValue = this.Value;

			// The thumb is moved when forced, or when the value changed and either lands on a
			// multiple of 40 or jumps by more than 36. Returns true only for an unforced move.
			if (thumb || (oldValue != curValue && (curValue%40 == 0 || Math.Abs(oldValue-curValue) > 36)))
			{
				SetThumb();
				return !thumb;
			}
		}
		return false;
	}
	public int Value
	{
		get
		{
			return color.Value;
		}
		set
		{
			if (color.Value != value)
			{
				color.Value = value;
				SetThumb();
			}
		}
	}
	/// <summary>
	/// Assignments through a ColorBar reference rebuild the gradient and re-centre the thumb;
	/// assignments through a Control reference skip that.
	/// </summary>
	public new int Height
	{
		set
		{
			base.Height = value;
			PrepareBitmap();
			SetTrackThumb();
		}
		get
		{
			return base.Height;
		}
	}
	public int Delta
	{
		get
		{
			return Height-10;
		}
	}
	private void PrepareBitmap()
	{
		Common.Dispose(bitmap);

		Graphics grfx = Graphics.FromImage(bitmap = new Bitmap(4, Delta, System.Drawing.Imaging.PixelFormat.Format24bppRgb));

		DrawBitmap(grfx, new Rectangle(0, 0, 4, Delta));
		grfx.Dispose();
	}
	private void DrawBitmap(Graphics grfx, Rectangle rectangle)
	{
		int value;
		Color color;
		InColor bar = this.color;
		int index;
		int Height = rectangle.Height;
		int x0 = 0;
		int y0 = 0;
		int x1 = rectangle.Width;
		int y1 = 0;

		for (index = 0; index < Height; index++)
		{
			char scheme = bar.scheme;
			int Maximum = bar.Maximum;

			// Row index counts from the top and the value is inverted, so the top row is the
			// maximum. Example: Height 250, Maximum 240, row 125 gives 240 - 120 = 120.
			value = Maximum*index/Height;
			if (scheme == 'S' && value == 0)
			{
				// For S, row 0's 0 becomes 1, so the top row of the saturation bar draws 239.
				value++;
			}
			y0 = y1 = index;
			value = Maximum-value;

			int H = bar.H;
			int L = bar.L;
			int S = bar.S;
			
			switch (scheme)
			{
			case 'L':
				color = Colors.FromHLS(H, value, S);
				break;
			case 'S':
				color = Colors.FromHLS(H, L, value);
				break;
			case 'R':
				color = Color.FromArgb(value, 0, 0);
				break;
			case 'G':
				color = Color.FromArgb(0, value, 0);
				break;
			case 'B':
				color = Color.FromArgb(0, 0, value);
				break;
			case 'H':
			default:
				// The hue bar uses fixed L 120 and S 240, whatever the current colour.
				color = Colors.FromHLS(value, 120, 240);
				break;
			}
			Pen pen = new Pen(color);

			grfx.DrawLine(pen, x0, y0, x1, y1);
			pen.Dispose();
		}
	}
	private void SetTrackThumb()
	{
		TrackThumb trackThumb = this.thumb;

		trackThumb.Left = (Width-trackThumb.Width)/2;
	}
	private int mousePos, startPos;

	private void Thumb_MouseDown()
	{
		// Records the screen Y and the thumb's start position; the move handler offsets from
		// these.
		mousePos = MousePosition.Y;
		startPos = thumb.Position;
	}
	private void Thumb_MouseMove()
	{
		int delta = MousePosition.Y-mousePos;

		if (delta != 0)
		{
			SetThumbPos(startPos+delta);
		}
	}
	private int thumbPos;

	private void SetThumbPos(int newPos)
	{
		int thumb = this.thumbPos;

		if (thumb != newPos)
		{
			thumb = newPos;
			if (thumb < 0) thumb = 0;

			int newDelta = Delta;

			if (thumb > newDelta) thumb = newDelta;
			this.thumb.Position = this.thumbPos = thumb;
			// The position is inverted (Delta minus position) before scaling, and setting the
			// value raises the bar's ItemChanged through InColor.
			color.Value = Common.Scale(newDelta-thumb, color.Maximum, newDelta);
		}
	}
	protected override void OnClick(EventArgs ea)
	{
		// Subtracts the 5-pixel offset at which the bitmap is drawn.
		SetThumbPos(PointToClient(MousePosition).Y-5);
	}
	private int GetPosition(int delta)
	{
		return Delta-delta;
	}
	private void SetThumb()
	{
		// The reverse mapping from value to position, which also keeps thumbPos in step for
		// SetThumbPos's comparison.
		thumb.Position = Delta-(thumbPos = Common.Scale(color.Value, Delta, color.Maximum));
	}
	private void Color_ItemChanged(object sender)
	{
		Common.Callback(ItemChanged, this);
	}
}
