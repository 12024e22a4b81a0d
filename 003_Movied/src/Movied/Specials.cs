/*
 * Character picker built from three controls. InLetter shows one character enlarged, with its code
 * as a tooltip, and copies it to the clipboard on click. Specials is a grid of characters drawn in
 * fixed-size cells: a grid of several lines is filled with consecutive codes from 160, while a
 * one-line grid serves as a recent list that accepts inserts and removals. SetSpecial hosts a text
 * box, a 7 by 32 grid, a 32-slot recent row and the enlarged letter. Selecting a cell updates the
 * letter, and applying it types the character into the text box and moves it to the front of the
 * recent row.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

class InLetter : UserControl
{
// Data Members ======================================================

private string	bigSymbol;

public ToolTip	toolTip;
public char	showChar = '\0';

// Properties ========================================================

public char ShowChar
	{
	// Repaints and refreshes the tooltip so both follow the new character.
	set { showChar = value;	Invalidate(); SetTipText(); }
	}

// Constructors=======================================================

public InLetter()
{
BackColor = Color.White;

SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,true);
}

// Public Methods ====================================================

public void ApplyLanguage()
{
bigSymbol = Strings.GetToolTip("BigSymbol");
SetTipText();
}

public void SetTipText()
{
// The tooltip is fetched on first use. A zero character shows the general hint instead of a code.
if (toolTip == null) toolTip = Strings.GetToolTip(this);
Strings.SetToolTipText(toolTip,this,showChar == 0 ? bigSymbol : Specials.GetTipText(showChar) );
}

protected override void OnPaintBackground(PaintEventArgs ea)
{
Graphics grfx = ea.Graphics;
Rectangle rect = ClientRectangle;
Brush brush = new SolidBrush(ForeColor);

grfx.Clear(BackColor);

// DrawRectangle draws one pixel beyond width and height, so the extra shrink keeps the silver
// frame inside the client area.
rect.Inflate(-1,-1);
rect.Width -= 1;
rect.Height -= 1;

Pen pen = new Pen(Color.Silver);

grfx.DrawRectangle(pen,rect);

// Upper-case letters move 2 pixels down and lower-case letters 1 pixel up inside the frame; other
// characters stay centered.
if (Char.IsUpper(showChar)) rect.Y += 2;
if (Char.IsLower(showChar)) rect.Y -= 1;

StringFormat strFormat = Common.GetStringFormat(true);
Font font = Fonts.GetFont("LetterFont","Arial",Program.LargeFonts ? 16f : 20f);

grfx.DrawString(Common.GetString(showChar),font,brush,rect,strFormat);

pen.Dispose();
strFormat.Dispose();
brush.Dispose();
}

protected override void OnClick(EventArgs ea)
{
// Zero or unassigned characters copy nothing. With Control held, the code text is copied instead
// of the character.
if (!Specials.NotAssigned(showChar))
	if (!Common.IsControl)
		Common.SetToClipboard(showChar);
	else
		Common.SetToClipboard(Specials.GetTipText(showChar));
}

} // End of InLetter class

class Specials : Boxes
{
// Data Members ======================================================

private static readonly Font SpecialFont;

public static readonly int CellSizeX;
public static readonly int CellSizeY;

private static int plusIndex = 0;
private static string notAssigned;
public  static bool Hexadecimal = false;

private char[] chars;
public StateCallback ApplyCurrent;
public StateCallback ResetCurrent;

// Static Methods ====================================================

// Tests if Char Not Assigned
public static bool NotAssigned(char chr)
{
return chr == 0 || Char.GetUnicodeCategory(chr) == UnicodeCategory.OtherNotAssigned;
}

// Get Tips Text
public static string GetTipText(char chr)
{
// Four-digit code: 'A' gives 0041 in hexadecimal or 0065 in decimal. An unassigned code gets the
// notAssigned text appended.
string tips = Convert.ToInt32(chr).ToString(Hexadecimal ? "X4" : "D4");
return NotAssigned(chr) ? tips + Common.EnclosedSet(notAssigned) : tips;
}

// Constructors ======================================================

// Static Constructor
static Specials()
{
SpecialFont = Fonts.GetFont("SpecialFont");

if (SpecialFont == null)
	SpecialFont = Fonts.GetFont("Arial",10f,FontStyle.Bold); 

// Cells fit the font with 10 pixels to spare: a font height of 16 gives cells 26 high and 22 wide.
CellSizeY = SpecialFont.Height + 10;
CellSizeX = SpecialFont.Height*3/4 + 10;
}

// Constructor
public Specials(int lines, int columns) : base(lines,columns)
{
gap = -1;

cellSizeY = CellSizeY;
cellSizeX = CellSizeX;

CurrColor = Color.Blue;
BackColor = Color.White;
RectColor = Color.Silver;

// Cells plus 3 pixels, so 7 lines of 26-pixel cells give a height of 185.
Height = cellSizeY*lines + 3;
Width = cellSizeX*columns + 3;

chars = new char[count];

// Only multi-line grids are filled; a one-line grid starts with every slot 0, which counts as
// empty.
if (lines > 1) SetSpecials(chars,160);
}

// Public Methods ====================================================

public void ApplyLanguage()
{
notAssigned = Strings.GetToolTip("NAssigned");
}

public static void SetSpecials(char[] chars, int offset)
{
for (int i = 0; i < chars.Length; i++)
	{
	char chr = Convert.ToChar(offset + i);

	// plusIndex is static, so the four spares are handed out once per process, in order. Each
	// replaces an unassigned, whitespace or soft-hyphen code until they run out, after which such
	// codes are kept. If the first call starts at 160, code 160 (a no-break space) becomes '@' and
	// 173 (soft hyphen) becomes the next spare.
	if (plusIndex < "@…€‰".Length)
		if (NotAssigned(chr) || Char.IsWhiteSpace(chr) || chr == '\xAD')
			{
			string spares = "@…€‰";
			chr = spares[plusIndex++]; 
			}

	chars[i] = chr;
	}
}

// Public Properties =================================================

public char[] Chars
	{
	get { return chars; }
	// Compares references: assigning a different array repaints, while reassigning the same one
	// does nothing.
	set { if (chars != value) { chars = value; Invalidate(); } }
	}

/// <summary>
/// Removal is allowed only in the one-line recent grid and only while a current item exists.
/// </summary>
private bool CanRemoveItem { get { return lines == 1 && !(currentItem < 0); } }

public char SelectedChar { get { return currentItem < 0 ? '\0' : chars[currentItem]; } }

// Protected Methods =============================================

private void ResetCurrentItem()
{
Common.Callback(ResetCurrent,this);
}

private void ApplyCurrentItem()
{
// Control plus apply on the recent row removes the item. Otherwise the owner's ApplyCurrent runs,
// and then ResetCurrent so the enlarged letter follows the selection.
if (Common.IsControl && CanRemoveItem)
	RemoveAt(currentItem,true);
else
	{
	Common.Callback(ApplyCurrent,this);

	ResetCurrentItem();
	}
}

private void RemoveAt(int index, bool invalidate)
{
if(index >= 0)
	{
	// Shifts later slots left and clears the last one: removing index 0 from a,b,c,0 gives
	// b,c,0,0.
	int stop = count - 1;
	for (; index < stop; index++) chars[index] = chars[index + 1];

	chars[stop] = '\0';

	if (invalidate)
		{
		Invalidate();
		ResetCurrentItem();
		}
	}
}

public bool InsertChar(int index, char chr)
{
char[] chars = this.chars;

int itemExist = Array.IndexOf(chars,chr);

// A negative index means insert at the current item, or at slot 0 when there is none, and a
// character already present is refused.
if (index < 0)
	{
	if (itemExist >= 0) return false;

	if ((index = currentItem) < 0) index = 0;
	}

// If the character is already in the target slot, nothing changes. Otherwise any existing copy is
// removed first, so the character moves instead of being duplicated.
if (itemExist == index) return false;

if (itemExist >= 0) RemoveAt(itemExist,false);

// Finds the first empty slot, or the last slot when the row is full, so a full row loses its last
// character. Inserting z at 0 into x,y,0 gives z,x,y.
for (itemExist = 0; itemExist < count - 1; itemExist++)
	if (chars[itemExist] == 0) break;

// An index past the used part is clamped to the first empty slot, where no shift is needed.
if (index > itemExist) index = itemExist; else

for (; itemExist > index; itemExist--) chars[itemExist] = chars[itemExist - 1];

chars[index] = chr;

Invalidate();

return true;
}

public bool ProcessKey(Keys keyCode)
{
bool back = keyCode == Keys.Back;

if (CanRemoveItem)
	if (back || keyCode == Keys.Delete)
		{
		// Backspace removes the item left of the current one; Delete removes the current one.
		if (back && currentItem > 0) --currentItem;
		RemoveAt(currentItem,true);

		return true;
		}

return base.ProcessKey(keyCode);
}

public override void SetCurrentItem(int index)
{
base.SetCurrentItem(index);
ResetCurrentItem(); 
}

protected override void OnDoubleClick()
{
ApplyCurrentItem();
}

protected override void OnLeftClick()
{
// Clicking the current cell again applies it; clicking another cell only selects it.
if (mouseItem == currentItem)
	ApplyCurrentItem();
else
	SetCurrentItem(mouseItem);
}

protected override string GetToolTip(int item)
{
return AppSettings.ShowLetterTip ? GetTipText(chars[item]) : null;
}

protected override void PaintContent(Graphics grfx, int item)
{
char chr = chars[item];

// Empty slots hold 0, count as unassigned and are left blank.
if (!NotAssigned(chr))
	{
	StringFormat format = Common.GetStringFormat(true);

	grfx.DrawString(Common.GetString(chr),SpecialFont,Brushes.Black,GetItemBounds(item),format);

	format.Dispose();
	}
}

} // End of Specials class

class SetSpecial : OKCancelForm
{
// Data Members ======================================================

private TextItem textBox;
private InLetter specialOne;
private Specials specialAll;
private Specials specialSet;

       internal TextBox targetItem;

public char[] chars_1;
public char[] chars_2;
public char[] chars_R;

// Constructors ======================================================

public SetSpecial() : base("SetSpecial",Common.GetArray("OtherSet","HexInTip"))
{
checkKey = Keys.A;
checkNew = Keys.H;

lightRight = true;

FormBorderStyle = FormBorderStyle.FixedToolWindow;
}

// Public Properties =================================================

public bool OtherCharSet
	{
	get { return IsChecked; }
	set { IsChecked = value; }
	}

public bool Hexadecimal
	{
	get { return GetChecked("HexInTip"); }
	set { SetChecked("HexInTip",value); }
	}

public string SpecialText { get { return textBox.Text; } }

public Color SelectSpecial { set { specialAll.CurrColor = value; specialAll.DrawCurrentItem(); } }

public Color RecentlyUsed { set { specialSet.CurrColor = value; specialSet.DrawCurrentItem(); } }

public string RecentChars
	{
	get
	{
	  System.Text.StringBuilder builder = new System.Text.StringBuilder(32);

	  for (int i = 0; i < 32; i++)
		{
		char chr = chars_R[i];
		if (chr == 0) break;

		builder.Append(chr);
		}

	  return builder.ToString();
	}
	// Copies at most 32 characters over the start of chars_R; the getter reads up to the first
	// zero.
	set { for (int i = 0, lng = Math.Min(value.Length,32); i < lng; i++) chars_R[i] = value[i]; }
	}

// Protected Methods =================================================

protected override void CreateControls()
{
textBox = new TextItem();
specialOne = new InLetter();
specialAll = new Specials(7,32);
specialSet = new Specials(1,32);

itemsStep += 2; 

AddLineItem(textBox);
AddLineItem(specialAll);
AddLineItem(specialSet);

textBox.InsertSpecial = false;

specialSet.CurrColor = Color.Gray;

SetClientSize(32*Specials.CellSizeX + twoSizes + 3,specialSet);

textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
// A text box 29 cells wide leaves room for the enlarged letter, which is two cells plus 3 pixels
// wide, aligned to the grid's right edge and as tall as the space above the grid.
textBox.Width = 29*Specials.CellSizeX;

specialOne.Parent = items;
specialOne.Height = specialAll.Top;
specialOne.Width = 2*Specials.CellSizeX + 3;
specialOne.Left = specialAll.Right - specialOne.Width;
specialOne.Anchor = AnchorStyles.Top | AnchorStyles.Right;
specialOne.TabStop = false;

specialAll.TabStop = false;
specialSet.TabStop = false;

// chars_1 and chars_R are the grids' own arrays, so changes made through the grids show in them.
// chars_2 is a second set of 224 codes from 912, which the OtherSet check swaps into the big grid.
chars_1 = specialAll.Chars;

chars_2 = new char[224];
chars_R = specialSet.Chars;

Specials.SetSpecials(chars_2,912);

AddButton("ShowMore",Keys.O);

OtherCharSet = AppSettings.OtherCharSet;
Hexadecimal = Specials.Hexadecimal = AppSettings.Hexadecimal;

StateCallback apply = new StateCallback(Specials_ApplyCurrent);
StateCallback reset = new StateCallback(Specials_ResetCurrent);

specialAll.ApplyCurrent += apply;
specialAll.ResetCurrent += reset;

specialSet.ApplyCurrent += apply;
specialSet.ResetCurrent += reset;
}

protected override void OnMouseWheel(MouseEventArgs ea)
{
bool back = ea.Delta > 0;
bool shift = Common.IsShift;
Specials special = shift ? specialSet : specialAll;

// The wheel moves the big grid up or down. With Shift it moves the recent row sideways, and with
// Control it moves the big grid sideways: wheel forward with Shift sends Right to the recent row.
special.ProcessKey( shift || Common.IsControl
                    ? back ? Keys.Right : Keys.Left : (back ? Keys.Up : Keys.Down) );
}

protected override bool ProcessKey(Keys keyCode)
{
// Alt shortcuts, without Control, with Shift directing them to the recent row. Grid navigation is
// tried first; then Enter applies the selected character, Delete or D clears the clipboard, and
// Insert or C handles copying.
if (!hasControl && hasAlt)
	{
	bool shift = hasShift;
	Specials special = shift ? specialSet : specialAll;

	if (special.ProcessKey(keyCode)) return true;

	if (keyCode == Keys.Return)
		{
		Specials_ApplyCurrent(special);

		return true;
		}
	else
	if (keyCode == Keys.Delete || keyCode == Keys.D)
		{
		Common.ClearClipboard();

		return true;
		}
	else
	if (keyCode == Keys.Insert || keyCode == Keys.C)
		{
		char chr = Common.CharFromClipboard();

		// With Shift, a character on the clipboard is inserted into the recent row at its current
		// slot. Without Shift, with no clipboard character, or when the insert is refused, the
		// selected character is copied to the clipboard instead.
		if ( chr == 0  ||  !shift  ||  !specialSet.InsertChar(-1,chr) )
			{
			chr = special.SelectedChar;

			if (chr != 0) Common.SetToClipboard(chr);
			}

		return true;
		}
	else
	if (shift && keyCode == Keys.H)
		{
		AppConfig.ToggleData("ShowLetterTip");

		return true;
		}
	}

return base.ProcessKey(keyCode);
}

// Initializes Form Data
protected override void InitializeData()
{
TextItem textBox = this.textBox;

// Only a target with fewer than 88 characters on a single line is edited here. Its text and
// selection are copied in, and ProceedOK copies them back.
if (ForTargetItem)
	SetSameText(this.targetItem,textBox);
else
	textBox.Text = null;

SetSpecialColors();

base.InitializeData();
}

protected override void Check_Changed(string name)
{
if (name == "HexInTip")
	{
	AppSettings.Hexadecimal = Specials.Hexadecimal = Hexadecimal;

	specialOne.SetTipText();
	}
else
	{
	// Stores the setting, swaps the big grid's characters, then refreshes the enlarged letter for
	// the selection.
	specialAll.Chars = (AppSettings.OtherCharSet = OtherCharSet) ? chars_2 : chars_1;

	Specials_ResetCurrent(specialAll);
	}
}

protected override bool ProceedOK()
{
if (clickedButton == "ShowMore")
	{
	// ShowMore starts one of two configured programs, chosen by isShift, and returns false.
	Program.StartProcess(isShift ? AppSettings.OnScreenKeys : AppSettings.CharacterMap,null);

	return false;
	}

TextItem textBox = this.textBox;

if (textBox.IsEmpty) return false;

if (ForTargetItem)
	{
	SetSameText(textBox,this.targetItem);
	// Cleared after copying back, so the next opening starts again from the target's text.
	textBox.Text = null;
	}

return true;
}

private void Specials_ResetCurrent(object send)
{
Specials special = (Specials)send;
char chr = special.SelectedChar;

// The enlarged letter changes only for an assigned character, so an empty slot leaves the previous
// one shown.
if (!Specials.NotAssigned(chr)) specialOne.ShowChar = chr;
}

private void Specials_ApplyCurrent(object send)
{
Specials special = (Specials)send;
char chr = special.SelectedChar;

if (!Specials.NotAssigned(chr))
	{
	textBox.SelectedText = Common.GetString(chr);

	// A pick from the big grid is also placed at the front of the recent row, moving it there if
	// it is already present.
	if (special != specialSet) specialSet.InsertChar(0,chr);
	}
}

private bool ForTargetItem
	{
	get { return targetItem != null && targetItem.Text.Length < 88 && targetItem.Lines.Length < 2; }
	}

private static void SetSameText (TextBox source, TextBox target)
{
target.Text = source.Text;
target.SelectionStart = source.SelectionStart;
target.SelectionLength = source.SelectionLength;
}

public override void RefreshForm(bool force)
{
base.RefreshForm(force);
SetSpecialColors();
}

public void SetSpecialColors()
{
Color baseColor = UsedBaseColor;
bool isDarkColor = Colors.IsDarkColor(baseColor);
bool notUsed = SystemColor || VsBaseColors;

// With system or VS base colors, or when the matching setting asks for it, the configured colors
// are used. Otherwise both colors derive from the base color: lighter for dark bases (60 and 40),
// darker for light ones (-20 and -40).
RecentlyUsed = notUsed || AppSettings.UseLastColor ? AppSettings.RecentlyUsed
                                                   : Colors.GetRelColor(baseColor,isDarkColor ? 60 : -20);

SelectSpecial = notUsed || AppSettings.UseCharColor ? AppSettings.SelectSpecial
                                                    : Colors.GetRelColor(baseColor,isDarkColor ? 40 : -40);
}

} // End of SetSpecial class
