/*
 * Shows small fixed color picker windows that return a choice through DialogResult. ColorsForm
 * sets up the window, calls the subclass's CreateControls last in its constructor, and maps Return
 * or Space to OK, Escape to Cancel, and Ctrl+C or Ctrl+Insert to copying the color. WebColors puts
 * a NamedColors grid in a scrolling panel with a label under it and keeps the current cell
 * scrolled into view. SysColors shows an owner-drawn list of system colors.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public abstract class ColorsForm : Form {

    protected ColorsForm(String name)
    {
        String title = Strings.GetCaption(Name = name);
        Text = Program.PrevWindows ? " " + title : title;
        AppConfig.SetFont(this);
        Program.AutoScaled(this);
        ResizeRedraw = true;
        StartPosition = FormStartPosition.Manual;
        FormBorderStyle = Program.LargeFonts ? FormBorderStyle.FixedSingle : FormBorderStyle.FixedToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        // CreateControls runs from this base constructor, so subclasses must create their controls
        // there and not in their own constructors.
        CreateControls();
    }

    public abstract Color Color {
        get;
        set;
    }

    protected abstract void CreateControls();

    protected override bool ProcessDialogKey(Keys keyData)
    {
        Keys key = keyData & Keys.KeyCode;
        if (key == Keys.Return || key == Keys.Space) {
            Accept();
            return true;
        }
        if (key == Keys.Escape) {
            DialogResult = DialogResult.Cancel;
            return true;
        }
        // The copy shortcut needs Ctrl alone; Ctrl+Shift+C passes through to the base handling.
        if ((keyData & Keys.Modifiers) == Keys.Control) {
            if (key == Keys.Insert || key == Keys.C) {
                Common.SetToClipboard(Color);
                return true;
            }
        }
        return base.ProcessDialogKey(keyData);
    }

    protected override void OnPaint(PaintEventArgs ea)
    {
        if (AppConfig.DrawTopLine) {
            Pen forLine = new Pen(AppConfig.ForSingleLine);
            ea.Graphics.DrawLine(forLine, 0, 0, Width, 0);
            forLine.Dispose();
        }
    }

    protected void Accept()
    {
        DialogResult = DialogResult.OK;
    }
}

public class WebColors : ColorsForm {
    private NamedColors colors;
    private ColorLabel colorName;
    private ScrollableControl container;

    /// <summary>
    /// Setting the color selects a matching cell if one exists, since this 140-cell grid never
    /// stores new colors. The label then shows whichever cell is selected.
    /// </summary>
    public override Color Color {
        get {
            return colors.Color;
        }
        set {
            colors.Color = value;
            colorName.Color = colors.Color;
        }
    }

    public WebColors() : base("SetColors")
    {}

    protected override void CreateControls()
    {
        // The visible area is ten rows of the twenty, plus 3 pixels, so the grid scrolls
        // vertically.
        int height = ((Program.LargeFonts ? 25 : 23) * 10) + 3;
        NamedColors colorSrc = colors = new NamedColors();
        ColorLabel label = colorName = new ColorLabel();
        ScrollableControl holder = container = new ScrollableControl();
        label.Dock = DockStyle.Bottom;
        holder.Dock = DockStyle.Fill;
        holder.Parent = this;
        label.Parent = this;
        colorSrc.Parent = holder;
        holder.AutoScroll = true;
        holder.AutoScrollMinSize = new Size(0, height - colorSrc.Height);
        // The window is widened by the scroll bar width so the bar does not cover the last column.
        ClientSize = new Size(colorSrc.Width + SystemInformation.VerticalScrollBarWidth, height + label.Height);
        label.Click += new EventHandler(ColorName_Click);
        colorSrc.ColorClicked += new StateCallback(Color_Clicked);
    }

    private void Color_Clicked(Object sender)
    {
        Accept();
    }

    private void ColorName_Click(Object sender, EventArgs ea)
    {
        EnsureVisible();
    }

    /// <summary>
    /// Scrolls only when the current cell is partly or fully outside the viewport. top is the
    /// scrolled offset, since AutoScrollPosition reads as negative.
    /// </summary>
    public void EnsureVisible()
    {
        if (Colors.IsEmpty(Color)) return;
        ScrollableControl sc = container;
        int top = -sc.AutoScrollPosition.Y;
        int height = sc.ClientRectangle.Height;
        Rectangle rect = colors.GetCurrentItemBounds();
        int aY = rect.Y;
        int bY = aY + rect.Height;
        if (aY < top || bY > top + height) {
            int vScroll = -sc.AutoScrollMinSize.Height;
            int forCenter = height / 2;
            // Only three scroll positions are used: the top, half of vScroll, or the full vScroll.
            // With a 233-pixel viewport (forCenter 116), a cell running from y 187 to 206 is
            // neither above 116 nor below 348, so it gets vScroll / 2.
            int yScroll = (aY < forCenter) ? 0 : (bY > (forCenter * 3)) ? vScroll : vScroll / 2;
            if (yScroll != top) {
                sc.AutoScrollPosition = new Point(0, yScroll);
            }
        }
    }

    protected override void OnVisibleChanged(EventArgs ea)
    {
        base.OnVisibleChanged(ea);
        if (Visible) {
            EnsureVisible();
        }
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        // The grid sees the key first, so letters and navigation keys move the selection. Return
        // and Space are not handled by the grid and reach the base, which accepts the dialog.
        if (colors.ProcessKey(keyData)) {
            colorName.Color = colors.Color;
            EnsureVisible();
            return true;
        } else {
            return base.ProcessDialogKey(keyData);
        }
    }
}

class SysColors : ColorsForm {
    private ColorList colors;

    public override Color Color {
        get {
            return colors.Color;
        }
        set {
            colors.Color = value;
        }
    }

    public SysColors() : base("SysColors")
    {}

    protected override void CreateControls()
    {
        ColorList colorList = colors = new ColorList();
        colorList.Parent = this;
        colorList.Dock = DockStyle.Fill;
        colorList.DoubleClicked += new EventCallback(Accept);
        // The window is sized to show fourteen list rows.
        ClientSize = new Size(Program.LargeFonts ? 202 : 180, 14 * colorList.ItemHeight + 1);
    }
}

class ColorList : ListBox {
    protected bool isDown;
    protected int downSelected;

    public EventCallback DoubleClicked;

    public ColorList()
    {
        IntegralHeight = false;
        BorderStyle = BorderStyle.None;
        DrawMode = DrawMode.OwnerDrawFixed;
        foreach (Color color in Colors.sysColors) {
            Items.Add(color);
        }
    }

    public Color Color {
        get {
            return SelectedItem == null ? Color.Empty : (Color)SelectedItem;
        }
        set {
            SelectedItem = value;
        }
    }

    /// <summary>
    /// Each row is the font height plus 4 pixels, leaving room for the swatch border.
    /// </summary>
    public override int ItemHeight {
        get {
            return FontHeight + 4;
        }
        set {
            base.ItemHeight = value;
        }
    }

    protected override void OnMouseDown(MouseEventArgs ea)
    {
        // Compares the selection at this press with the one recorded at the previous press. A
        // press on an unchanged selection makes the next release raise DoubleClicked.
        int index = SelectedIndex;
        isDown = downSelected == index;
        downSelected = index;
    }

    protected override void OnMouseUp(MouseEventArgs ea)
    {
        if (isDown) {
            Common.Callback(DoubleClicked);
        }
    }

    protected override void OnDrawItem(DrawItemEventArgs ea)
    {
        Graphics grfx = ea.Graphics;

        StringFormat format = Common.GetStringFormat(false);
        format.FormatFlags = StringFormatFlags.NoWrap;

        Brush back = new SolidBrush(ea.BackColor);
        Brush fore = new SolidBrush(ea.ForeColor);

        Color color = (Color)Items[ea.Index];
        Brush sample = new SolidBrush(color);

        // The swatch is 20 pixels wide and inset 1 by 2 pixels from the row. The name starts at x
        // 24, and the background is refilled one pixel below the row top.
        Rectangle rect = ea.Bounds;
        Rectangle clrRec = rect;
        clrRec.Inflate(-1, -2);
        clrRec.Width = 20;
        Rectangle texRec = rect;
        texRec.X = 24;
        texRec.Width -= 24;
        Rectangle remRec = texRec;
        remRec.Height -= 1;
        remRec.Y += 1;

        grfx.FillRectangle(sample, clrRec);
        grfx.DrawRectangle(Pens.Black, clrRec);
        grfx.FillRectangle(back, remRec);
        grfx.DrawString(color.Name, ea.Font, fore, texRec, format);

        sample.Dispose();
        back.Dispose();
        fore.Dispose();
        format.Dispose();
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        Keys key = keyData & Keys.KeyCode;
        // A letter selects the first color whose name gives that character through Common.From. If
        // the current color already matches, the key is consumed and the selection does not move.
        if (key >= Keys.A && key <= Keys.Z) {
            char chr = Convert.ToChar(key);
            if (Common.From(Color.Name) == chr)
                return true;
            foreach (Color color in Items) {
                if (Common.From(color.Name) == chr) {
                    Color = color;
                    return true;
                }
            }
        }
        return base.ProcessDialogKey(keyData);
    }
}
