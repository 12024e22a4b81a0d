/*
 * Draws a grid of color cells, selected with the mouse or the keyboard, and keeps one current cell
 * marked by an outline. Boxes turns grid positions into pixel rectangles and back, and sends key,
 * wheel and mouse input into a shared current index and hovered index. It leaves cell colors,
 * content, tooltips and click handling to virtual hooks. ColorBoxes fills those hooks from a color
 * array and adds a shared color dialog, letter search and callbacks. CustomColor sizes its cells
 * to fit the control, and NamedColors lays out a fixed 20-by-7 grid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

/// <summary>
/// Cells are numbered row by row, so index = line * columns + column, and count = lines * columns
/// is fixed at construction. cellSizeX and cellSizeY are left at zero here, so a subclass must set
/// them before painting or hit testing gives useful results.
/// </summary>
public abstract class Boxes : UserControl {
    protected int count;
    protected int lines;
    protected int columns;

    /// <summary>
    /// Both hold a cell index, or -1 for none. mouseItem is the last cell the pointer was over and
    /// is what clicks act on; currentItem is the highlighted cell that keys move.
    /// </summary>
    protected int mouseItem;
    protected int currentItem;

    /// <summary>
    /// Gap shrinks each cell's drawn rectangle by this many pixels per side, and the current-cell
    /// outline is drawn in that margin.
    /// </summary>
    protected int gap;
    protected int cellSizeX;
    protected int cellSizeY;

    /// <summary>
    /// Set on a mouse press over a valid cell and cleared on every release, so a click needs a
    /// press and a release with the same button.
    /// </summary>
    protected bool leftDown;
    protected bool rightDown;

    public Color RectColor = Color.Gray;
    public Color CurrColor = Color.Black;
    public ToolTip toolTip = Common.CreateToolTip();

    protected Boxes(int lines, int columns)
    {
        gap = 2;

        this.lines = lines;
        this.columns = columns;

        count = lines * columns;

        currentItem = -1;
        mouseItem = -1;

        // Double buffering with user paint avoids flicker, because every repaint refills the whole
        // grid.
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                 ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.DoubleBuffer, true);
    }

    public bool HasSelected {
        get {
            return currentItem >= 0;
        }
    }

    /// <summary>
    /// Redraws the selection outline by passing the current index back through SetCurrentItem, for
    /// use after a cell's color changes.
    /// </summary>
    public void DrawCurrentItem()
    {
        if (HasSelected) {
            SetCurrentItem(currentItem);
        }
    }

    protected int GetIndex(int line, int column)
    {
        return line * columns + column;
    }

    /// <summary>
    /// When the control is visible it draws at once with its own Graphics instead of waiting for a
    /// repaint, so the old outline is erased and the new one drawn before the index is stored.
    /// </summary>
    public virtual void SetCurrentItem(int index)
    {
        if (Visible) {
            Graphics grfx = CreateGraphics();
            DrawCurrentItem(grfx, index);
            grfx.Dispose();
        }
        currentItem = index;
    }

    /// <summary>
    /// Returns true only when the key moved the selection, so callers can tell a handled move from
    /// an unhandled key.
    /// </summary>
    public bool ProcessKey(Keys keyCode)
    {
        // This range of Keys covers PageUp, PageDown, End, Home and the four arrow keys.
        if (keyCode >= Keys.PageUp && keyCode <= Keys.Down) {
            int item = currentItem;
            int line = -1;
            int column = -1;
            if (item >= 0 && item < count) {
                column = item % columns;
                line = item / columns;
            }
            int rightColumn = columns - 1;
            int bottomLine = lines - 1;
            switch (keyCode) {
            case Keys.End:
                column = rightColumn;
                break;
            case Keys.Home:
                column = 0;
                break;
            case Keys.Left:
                column--;
                break;
            case Keys.Right:
                column++;
                break;
            case Keys.Up:
                line--;
                break;
            case Keys.Down:
                line++;
                break;
            case Keys.PageUp:
                line = 0;
                break;
            case Keys.PageDown:
                line = bottomLine;
                break;
            }
            if (line < 0) {
                line = bottomLine;
            }
            if (line > bottomLine) {
                line = 0;
            }
            if (column < 0) {
                column = rightColumn;
            }
            if (column > rightColumn) {
                column = 0;
            }
            // CanMoveTo can refuse the target, and then the selection stays where it was and false
            // is returned.
            item = GetIndex(line, column);
            if (CanMoveTo(item)) {
                SetCurrentItem(item);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The wheel only moves the selection while Shift or Ctrl is held: Shift moves left or right,
    /// Ctrl moves up or down, and a positive delta means Right or Up.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs ea)
    {
        bool shift = Common.IsShift;
        if (shift || Common.IsControl) {
            bool up = ea.Delta > 0;
            ProcessKey(shift ? up ? Keys.Right : Keys.Left : up ? Keys.Up : Keys.Down);
        }
    }

    /// <summary>
    /// All cells are painted first and the outline last, so no cell fill covers the highlight.
    /// </summary>
    protected override void OnPaint(PaintEventArgs ea)
    {
        Graphics grfx = ea.Graphics;
        for (int i = 0; i < count; i++) {
            PaintItem(grfx, i);
        }
        if (HasSelected) {
            DrawCurrentItem(grfx, true);
        }
    }

    /// <summary>
    /// The old outline must be erased while currentItem still points at it, because the bool
    /// overload reads currentItem; the assignment inside the condition then switches to the new
    /// cell. An index of -1 only erases.
    /// </summary>
    protected void DrawCurrentItem(Graphics grfx, int index)
    {
        if (HasSelected && currentItem != index) {
            DrawCurrentItem(grfx, false);
        }
        if ((currentItem = index) != -1) {
            DrawCurrentItem(grfx, true);
        }
    }

    /// <summary>
    /// The cell rectangle is inflated by gap so the outline falls in the margin around the fill.
    /// When erasing it is drawn in BackColor, or in RectColor when gap is zero, since the outline
    /// then lies on the cell border.
    /// </summary>
    protected void DrawCurrentItem(Graphics grfx, bool current)
    {
        if (current) {
            PaintItem(grfx, currentItem);
        }
        int w = gap;
        Rectangle rect = GetItemBounds(currentItem);
        Pen pen = new Pen(current ? CurrColor : w == 0 ? RectColor : this.BackColor);
        rect.Inflate(w, w);
        grfx.DrawRectangle(pen, rect);
        pen.Dispose();
    }

    /// <summary>
    /// Cells with no color are filled white, and their border is drawn in RectColor before any
    /// content is added.
    /// </summary>
    private void PaintItem(Graphics grfx, int item)
    {
        if (item >= 0) {
            Color color = GetItemColor(item);
            Rectangle rect = GetItemBounds(item);
            Pen pen = new Pen(RectColor);
            Brush box = new SolidBrush(Colors.IsEmpty(color) ? Color.White : color);
            grfx.FillRectangle(box, rect);
            grfx.DrawRectangle(pen, rect);
            PaintContent(grfx, item);
            pen.Dispose();
            box.Dispose();
        }
    }

    public Rectangle GetCurrentItemBounds()
    {
        return GetItemBounds(currentItem);
    }

    public Rectangle GetItemBounds(int item)
    {
        return GetItemBounds(item / columns, item % columns);
    }

    private Rectangle GetItemBounds(int line, int column)
    {
        int w = gap;
        int X = cellSizeX;
        int Y = cellSizeY;
        Rectangle rect = new Rectangle(1 + column * X, 1 + line * Y, X, Y);
        if (w > 0) {
            rect.Inflate(-w, -w);
        }
        return rect;
    }

    /// <summary>
    /// Hit testing inverts the layout formula and then checks the shrunk bounds. A point in the gap
    /// margin or outside the grid returns -1.
    /// </summary>
    private int FindRectangle(int x, int y)
    {
        int line = (y - 1) / (cellSizeY);
        int column = (x - 1) / (cellSizeX);
        if (line >= 0 && line < lines && column >= 0 && column < columns) {
            if (GetItemBounds(line, column).Contains(x, y)) {
                return GetIndex(line, column);
            }
        }
        return -1;
    }

    protected bool IsMouseItemOk {
        get {
            int i = mouseItem;
            return (i >= 0 && i < count);
        }
    }

    /// <summary>
    /// The click hooks run only when the pointer was last over a valid cell and the same button was
    /// pressed there.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs ea)
    {
        if (IsMouseItemOk) {
            if (leftDown && ea.Button == MouseButtons.Left) {
                OnLeftClick();
            }
            if (rightDown && ea.Button == MouseButtons.Right) {
                OnRightClick();
            }
        }
        leftDown = false;
        rightDown = false;
    }

    protected override void OnMouseDown(MouseEventArgs ea)
    {
        if (IsMouseItemOk) {
            leftDown = ea.Button == MouseButtons.Left;
            rightDown = ea.Button == MouseButtons.Right;
        }
    }

    protected override void OnDoubleClick(EventArgs ea)
    {
        if (IsMouseItemOk) {
            leftDown = false;
            rightDown = false;
            OnDoubleClick();
        }
    }

    /// <summary>
    /// Only a change of hovered cell resets the tooltip text. Moving onto a gap or off the grid
    /// clears the tooltip but leaves mouseItem at the last cell.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs mea)
    {

        int x = mea.X;
        int y = mea.Y;
        int item = FindRectangle(x, y);
        ToolTip tt = toolTip;
        if (item >= 0 && item < count) {
            if (mouseItem != item) {
                Strings.SetToolTipText(tt, this, GetToolTip(mouseItem = item));
            }
        } else {
            tt.SetToolTip(this, null);
        }
    }

    protected virtual void OnLeftClick()
    {}

    protected virtual void OnRightClick()
    {}

    protected virtual void OnDoubleClick()
    {}

    /// <summary>
    /// The default allows every cell; overrides decide which cells keyboard moves may land on.
    /// </summary>
    protected virtual bool CanMoveTo(int index)
    {
        return true;
    }

    protected virtual string GetToolTip(int item)
    {
        return null;
    }

    protected virtual Color GetItemColor(int item)
    {
        return Color.White;
    }

    protected virtual void PaintContent(Graphics grfx, int item)
    {}
}

/// <summary>
/// Holds one color per cell; Color.Empty marks an unused cell. Selection, dialog picks and clicks
/// all end in SetCurrentColor or SetCurrentItem on this array.
/// </summary>
public abstract class ColorBoxes : Boxes, IColor {

    protected bool showDialog;
    protected bool canEmpty;

    /// <summary>
    /// One dialog is shared by every ColorBoxes instance and is created the first time it is
    /// needed.
    /// </summary>
    private static ColorDialog colorDialog;

    protected Color[] colors;

    /// <summary>
    /// ColorClicked fires after a non-empty color is chosen by click or dialog; DoubleClicked fires
    /// when a non-empty current cell is double-clicked.
    /// </summary>
    public StateCallback ColorClicked;
    public EventCallback DoubleClicked;

    public Color[] CustomColors {
        get {
            return colors;
        }
    }

    public ColorBoxes(int lines, int columns) : base(lines, columns)
    {
        showDialog = true;
        colors = new Color[count];
    }

    public Color Color {
        get {
            if (!HasSelected) {
                return Color.Empty;
            }
            return colors[currentItem];
        }
        set {
            SetCurrentColor(value, true);
        }
    }

    /// <summary>
    /// A color already in the grid is simply selected. Otherwise, when final is true, it is written
    /// into the first empty cell and selected. With 16 cells of which cells 0 to 2 are filled, the
    /// new color goes into cell 3.
    /// </summary>
    public bool SetCurrentColor(Color color, bool final)
    {
        int index;
        int lastIndex = count;

        for (index = 0; index < lastIndex; index++) {
            if (Colors.Equals(GetItemColor(index), color)) {
                SetCurrentItem(index);
                return true;
            }
        }
        // A grid of exactly 140 cells, the size NamedColors builds, never gets a new color
        // written, so an unmatched color there returns false.
        if (final && lastIndex != 140) {
            for (index = 0; index < lastIndex; index++) {
                if (!CanMoveTo(index)) {
                    break;
                }
            }
            // When no cell is empty the loop ends at count, which is clamped to the last cell, so
            // that cell is overwritten.
            int last = lastIndex - 1;
            if (index > last) {
                index = last;
            }
            colors[index] = color;
            SetCurrentItem(index);
            return true;
        }
        return false;
    }

    protected override bool CanMoveTo(int index)
    {
        return !Colors.IsEmpty(GetItemColor(index));
    }

    protected override Color GetItemColor(int index)
    {
        return colors[index];
    }

    /// <summary>
    /// Delete clears the current cell only when canEmpty is set. Return opens the dialog only with
    /// Ctrl held and the dialog enabled.
    /// </summary>
    public bool ProcessKey(Keys keyCode)
    {
        bool queryMode = showDialog && Common.IsControl;
        if (keyCode == Keys.Delete && canEmpty && HasSelected) {
            colors[currentItem] = Color.Empty;
            DrawCurrentItem();
            return true;
        }
        if (keyCode == Keys.Return) {
            if (queryMode) {
                ShowDialog(Color, false);
                return true;
            }
        }
        // Navigation keys always count as handled. A move that fails because the target cell is
        // empty can instead open the dialog when Ctrl is held.
        if (keyCode >= Keys.PageUp && keyCode <= Keys.Down) {
            if (!base.ProcessKey(keyCode)) {
                if (queryMode) {
                    ShowDialog(false);
                }
            }
            return true;
        }
        // Letter keys first search onward from the current cell and then wrap round from the far
        // end. The modifier-free key code is needed, because a value with Ctrl or Shift bits falls
        // outside A to Z.
        if (keyCode >= Keys.A && keyCode <= Keys.Z) {
            char chr = Convert.ToChar(keyCode);
            return FindColor(chr, false) || FindColor(chr, true);
        }
        return false;
    }

    /// <summary>
    /// Shift reverses the direction. The first pass runs from next to the current cell toward the
    /// end; the second starts at the opposite end and stops before the current cell. The bound
    /// index itself is not tested in either pass.
    /// </summary>
    private bool FindColor(char chr, bool next)
    {
        bool shift = Common.IsShift;
        int step = shift ? -1 : +1;
        int start = currentItem + step;
        int last = count - 1;
        int bound = shift ? 0 : last;
        if (next) {
            bound = currentItem;
            start = shift ? last : 0;
        }
        for (int index = start; index != bound && index >= 0 && index <= last; index += step) {
            Color color = GetItemColor(index);
            if (Common.From(color.Name) == chr) {
                SetCurrentItem(index);
                return true;
            }
        }
        return false;
    }

    protected void ColorSelected()
    {
        if (!Colors.IsEmpty(Color)) {
            Common.Callback(ColorClicked, this);
        }
    }

    protected override void OnDoubleClick()
    {
        if (!Colors.IsEmpty(Color)) {
            Common.Callback(DoubleClicked);
        }
    }

    /// <summary>
    /// Right click either opens the dialog to place a color in the hovered cell, or copies that
    /// cell's tooltip text to the clipboard.
    /// </summary>
    protected override void OnRightClick()
    {
        if (showDialog) {
            ShowDialog(true);
        } else {
            Common.SetToClipboard(toolTip.GetToolTip(this));
        }
    }

    /// <summary>
    /// Clicking an empty cell opens the dialog instead of selecting the cell, since an empty cell
    /// cannot be current.
    /// </summary>
    protected override void OnLeftClick()
    {
        int item = mouseItem;
        Color color = colors[item];
        if (Colors.IsEmpty(color)) {
            ShowDialog(false);
        } else {
            SetCurrentItem(item);
            ColorSelected();
        }
    }

    /// <summary>
    /// Known colors show their name before the hex value, for example "Red (#FF0000)". Empty cells
    /// show "Empty".
    /// </summary>
    protected override string GetToolTip(int item)
    {
        Color color = colors[item];
        String value = "#" + color.R.ToString("X2") +
                             color.G.ToString("X2") +
                             color.B.ToString("X2");
        if (!Colors.IsEmpty(color)) {
            return color.IsKnownColor ? color.Name + " (" + value + ")" : value;
        }
        return "Empty";
    }

    /// <summary>
    /// Seeds the dialog with the hovered cell's color, if there is a valid one.
    /// </summary>
    private bool ShowDialog(bool setIt)
    {
        return ShowDialog(IsMouseItemOk ? colors[mouseItem] : Color.Empty, setIt);
    }

    /// <summary>
    /// Returns false without showing anything when the dialog is disabled for this grid.
    /// </summary>
    private bool ShowDialog(Color color, bool setIt)
    {
        if (!showDialog) {
            return false;
        }
        ColorDialog dialog = colorDialog;
        if (dialog == null) {
            colorDialog = dialog = new ColorDialog();
            dialog.AnyColor = true;
            dialog.FullOpen = true;
        }
        if (!Colors.IsEmpty(color)) {
            dialog.Color = color;
        }
        if (dialog.ShowDialog() == DialogResult.OK) {
            color = dialog.Color;
            // The SetCurrentColor call inside the condition already selects a matching cell when
            // one exists. Only an unmatched pick with setIt goes into the hovered cell; any other
            // pick is placed by SetCurrentColor with final set.
            if (setIt && IsMouseItemOk && !SetCurrentColor(color, false)) {
                int item = mouseItem;
                colors[item] = (color);
                SetCurrentItem(item);
            } else {
                SetCurrentColor(color, true);
            }
            ColorSelected();
            return true;
        }
        return false;
    }
}

/// <summary>
/// Cell size follows the control size, and cells may be cleared with Delete.
/// </summary>
public class CustomColor : ColorBoxes {

    public CustomColor(int lines, int columns) : base(lines, columns)
    {
        canEmpty = true;
    }

    /// <summary>
    /// Integer division leaves any leftover pixels unused at the right and bottom. Refresh repaints
    /// the grid at the new cell size.
    /// </summary>
    protected override void OnSizeChanged(EventArgs ea)
    {
        base.OnSizeChanged(ea);
        cellSizeX = Width / columns;
        cellSizeY = Height / lines;
        Refresh();
    }

    protected override void OnLostFocus(EventArgs ea)
    {
        base.OnLostFocus(ea);
        DrawFocused();
    }

    protected override void OnGotFocus(EventArgs ea)
    {
        base.OnGotFocus(ea);
        DrawFocused();
    }

    protected override void OnPaintBackground(PaintEventArgs ea)
    {
        base.OnPaintBackground(ea);
        DrawFocused(ea.Graphics);
    }

    protected override void OnLeftClick()
    {
        Focus();
        base.OnLeftClick();
    }

    private void DrawFocused()
    {
        Graphics grfx = CreateGraphics();
        DrawFocused(grfx);
        grfx.Dispose();
    }

    /// <summary>
    /// The focus mark is a dotted line along the bottom edge with 9-pixel ticks up each side. It is
    /// drawn in BackColor to erase it when focus is lost.
    /// </summary>
    private void DrawFocused(Graphics grfx)
    {
        Pen pen = new Pen(Focused ? Color.Black : BackColor);
        int cw = Width - 1;
        int ch = Height - 1;
        pen.DashStyle = DashStyle.Dot;
        grfx.DrawLine(pen, 0, ch, cw, ch);
        grfx.DrawLine(pen, 0, ch, 0, ch - 9);
        grfx.DrawLine(pen, cw, ch, cw, ch - 9);
        pen.Dispose();
    }
}

/// <summary>
/// A fixed 20-by-7 grid with no dialog. Its cell size depends on the large-font setting, and the
/// control is sized to fit the whole grid.
/// </summary>
class NamedColors : ColorBoxes {

    public NamedColors() : base(20, 7)
    {
        BackColor = Color.White;
        showDialog = false;
        cellSizeX = cellSizeY = Program.LargeFonts ? 25 : 23;

        int i = 0;
        int j;

        Color[] sorted = new Color[140];
        Byte[] map = new byte[140] {
           7, 40, 50, 24, 122,  68,  46,  80, 116,  28,
          25, 35, 90,112,  31,  23,  97,  51, 130,  95,
          27, 11,108, 98,  44,  22,  21,  19,  42,  29,
          49,119,125, 56,  89, 121,  99,  26,  85, 128,
          34, 37,113,118, 139,  71,  13,  82,  38, 100,

         129, 48, 77, 41,   9,  83,  55,  12,  61,  33,
          39, 10, 79, 15, 107,  14,  81,  36,  30,  45,
         132,135, 52, 88, 123, 124, 105,  16,  94, 138,
         133, 72,115, 54,  64,  93,  58,  76,  20,  86,
         101,114,  6, 102,  87,   2,  73, 134, 117,   8,

           5,127, 63, 84, 110,  32,   1,  66,  67, 111,
          17, 69, 70,106,  62, 103, 104,  74, 109,  92,
          78, 18,  3, 65,  59, 131, 120,  96,  75,  53,
           0, 47, 60,126,  43,  57,  91,   4, 137, 136
        };

        // Copies the web color list into sorted, skipping Transparent, and packs the rest from
        // index 0.
        for (j = 0; j < Colors.webColors.Count; j++) {
            Color color = (Color)Colors.webColors[j];
            if (color != Color.Transparent) {
                sorted[i++] = color;
            }
        }

        // Each of the 140 cells takes the collected color whose position map gives for that cell,
        // so map fixes the order shown in the grid.
        for (i = 0; i < 140; i++) {
            colors[i] = sorted[map[i]];
        }
        ClientSize = new Size(cellSizeX * columns + 3, cellSizeY * lines + 3);
    }
}
