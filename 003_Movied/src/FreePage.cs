/*
 * Builds a bottom-docked filter bar made of three stacked panels, Sort, Find and List, of which
 * one is shown at a time. Each InColumn panel has a drop-down of column names, a drop-down of enum
 * names (not on Find), a text box (not on Sort) and a make button. It reports clicks and text
 * edits through callbacks that pass the panel itself. FreePage subscribes to every panel in
 * SetItems, records the panel that raised an event as current, and then fires its own
 * parameterless callbacks, so that its getters read from that panel. SetItems only stores the
 * lists; the drop-downs are filled by ApplyLanguage, so that call must come after it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// One filter panel whose parts depend on the name passed in: "Find" gets no type drop-down, "Sort"
/// gets no text box, and "List" gets both plus a fixed-width font for the types.
/// </summary>
class InColumn : UserControl
{
    string name;
    string[] names;
    string[] types;
    /// <summary>
    /// Masking with 126 makes the value even and at most 126. It is both the width and the height
    /// of the square side button drawn at the top right, and also the strip reserved for it in the
    /// layout.
    /// </summary>
    static readonly int rightSide = AppSettings.RightAtBottom & 126;
    /// <summary>
    /// Set only while ButtonClick runs, so a handler shared with DataChanged can tell a button
    /// press from a text edit.
    /// </summary>
    public bool FromButton;

    public StateCallback ButtonClick;
    public StateCallback DataChanged;

    ComboBox theNames;
    ComboBox theTypes;
    ButtonUp doButton;
    public TextItem TextItem;

    /// <summary>
    /// Index into the drop-down, not into the names array; it is -1 when nothing is selected.
    /// </summary>
    public int ForIndex { get { return theNames.SelectedIndex; } }

    public int PreferredHeight { get { return theNames.Height + 6; } }

    public string ItemData
    {
        get
        {
            TextItem textItem = TextItem;
            return textItem == null ? null : textItem.Text;
        }
        set
        {
            TextItem textItem = TextItem;
            if (textItem != null) textItem.Text = value;
        }
    }

    public int ItemType
    {
        // Returns -1 on the Find panel, which has no type drop-down.
        get { return theTypes == null ? -1 : theTypes.SelectedIndex; }
    }

    #region construction

    public InColumn(string name)
    {
        this.name = name;
        Visible = false;
        ResizeRedraw = true;
        Name = "Free" + name;
        Dock = DockStyle.Fill;

        theNames = new DropDown();
        theNames.Parent = this;
        theNames.SelectedIndexChanged += SelectedIndexChanged;

        // The names and the button exist on every panel; the type drop-down and the text box are
        // optional, and later code checks them for null.
        if (name != "Find")
        {
            theTypes = new DropDown();
            theTypes.Parent = this;

            if (name == "List")
                theTypes.Font = Fonts.GetFont("TypeInFilter", "Courier", 9f);
        }

        if (name != "Sort")
        {
            TextItem = new TextItem();
            TextItem.Parent = this;
            TextItem.AutoSize = false;

            // Only the Find panel raises DataChanged, so it reacts while the user types; the other
            // panels act only through the button.
            if (name == "Find")
                TextItem.TextChanged += Item_TextChanged;
        }

        doButton = new ButtonUp("FreeMake");
        doButton.Parent = this;
        doButton.Click += Button_Clicked;

        AppConfig.SetFont(this);
    }

    #endregion

    #region set items

    public void ApplyLanguage()
    {
        // Refills both drop-downs from the stored lists through the current language's text
        // lookups, keeping the selections; it does nothing useful before SetItems has stored the
        // lists.
        FillComboBox(theNames, names, Strings.GetListHead);
        if (theTypes != null)
        {
            FillComboBox(theTypes, types, Strings.GetItemText);
        }
    }

    public void SetItems(string[] names)
    {
        // A null first entry becomes empty, so FillComboBox leaves it out. The array is shared
        // with the other panels, so this change is seen by all of them.
        if (names[0] == null) names[0] = "";
        this.names = names;
        if (theTypes != null)
            types = Enum.GetNames(name == "Sort" ?
                typeof(SortOrder) : typeof(ForFilter));
    }

    public int SelectedIndices
    {
        get
        {
            ComboBox theTypes = this.theTypes;
            // Packs both selections into one int: the name index uses the low 4 bits and the type
            // index the bits above them. For example, name 3 and type 2 give 3 + (2 << 4) = 35,
            // and the setter splits 35 back into 35 & 15 = 3 and 35 >> 4 = 2.
            return theNames.SelectedIndex +
      (theTypes == null ? 0 : theTypes.SelectedIndex << 4);

        }
        set
        {
            ComboBox theTypes = this.theTypes;
            theNames.SelectedIndex = value & 15;
            if (theTypes != null) theTypes.SelectedIndex = value >> 4;
        }
    }

    public void SetFocus()
    {
        // Focuses the text box when the panel has one (Find, List), otherwise the name drop-down
        // (Sort).
        TextItem textItem = TextItem;
        if (textItem != null)
            textItem.Focus();
        else
            theNames.Focus();
    }

    #endregion

    #region event handlers
    void Button_Clicked(object sender, EventArgs ea)
    {
        // The flag is reset after the callback returns, so it is true only during the synchronous
        // call.
        FromButton = true;
        Common.Callback(ButtonClick, this);
        FromButton = false;
    }

    void Item_TextChanged(object sender, EventArgs ea)
    {
        Common.Callback(DataChanged, this);
    }

    void SelectedIndexChanged(object sender, EventArgs ea)
    {
        // The +1 matches a names array whose first entry is empty and so was left out of the
        // drop-down by FillComboBox; drop-down index n then maps to names[n + 1].
        Strings.SetToolTipText(theNames, string.Format("{0}: {1}",
            Strings.GetToolTip("InColumn"),
            FileStrings.GetHelpPart("LHeaders", names[ForIndex + 1])));
    }

    protected override void OnMouseClick(MouseEventArgs ea)
    {
        base.OnMouseClick(ea);
        // Only left clicks inside the right strip count: clicks in the top square (Y up to
        // rightSide) close the page, and clicks below it switch to the next panel.
        if (ea.Button == MouseButtons.Left && ea.X > Width - rightSide)
        {
            // Requires the panel to be hosted directly in a FreePage; any other parent makes the
            // cast throw.
            FreePage parent = (FreePage)(object)Parent;
            if (ea.Y > rightSide)
                parent.NextItems(true);
            else
                parent.HideItems(this);
        }
    }

    #endregion

    #region event overrides

    protected override void OnFontChanged(EventArgs ea)
    {
        base.OnFontChanged(ea);
        LayoutControls();
    }

    protected override void OnSizeChanged(EventArgs ea)
    {
        base.OnSizeChanged(ea);
        LayoutControls();
    }

    protected override void OnPaint(PaintEventArgs ea)
    {
        #region draw around side button:

        Graphics gr = ea.Graphics;
        Pen pen = SystemPens.ControlDark;
        int width = Width, x, y;
        // x is the left edge of the side square and y its height. The two diagonals draw a cross
        // inside it, and the third line closes it at the bottom.
        x = width - (y = rightSide);
        gr.DrawLine(pen, x + 2, 2, width - 2, y - 2);
        gr.DrawLine(pen, width - 2, 2, x + 2, y - 2);
        gr.DrawLine(pen, x, y, width, y);

        #endregion
        #region draw around top line:

        gr.DrawLine(pen, 0, 0, width, 0);
        // Separates the panel from the area above and draws the divider along the full height at
        // the start of the right strip.
        gr.DrawLine(pen, x, 0, x, Height);

        #endregion
    }

    #endregion

    #region helper functions

    static void FillComboBox(ComboBox combo, string[] names,
        NamesCallback callback)
    {
        // Items.Clear resets the selection, so the old index is saved and put back afterwards; -1
        // or 0 both become 0, so a filled list always has a selection.
        int index = combo.SelectedIndex;
        combo.Items.Clear();
        foreach (string name in names)
        {
            if (!Common.IsEmpty(name))
                combo.Items.Add(BaseStrings.SetItemPart(callback(name)));
        }
        combo.SelectedIndex = index > 0 ? index : 0;
    }

    void LayoutControls()
    {
        ComboBox theTypes = this.theTypes;
        TextItem theItem = TextItem;
        ComboBox theNames = this.theNames;
        ButtonUp doButton = this.doButton;

        Rectangle rect = ClientRectangle;
        if (Common.IsEmpty(rect)) return;

        // Worked example: a client height of 27 gives h = 26; with a drop-down height of 21, top =
        // 5 / 2 + 1 = 3, and because 5 is odd the next line makes it 4. The name drop-down takes w
        // / 3 + 8 pixels starting at x = 2.
        int w = rect.Width, h = rect.Height - 1,
        theHeight = theNames.Height, top = (h - theHeight) / 2 + 1,
        viewWidth, pathWidth;

        if ((h - theHeight) % 2 != 0) top++;

        theNames.Top = top; theNames.Left = 2;
        theNames.Width = w / 3 + 8;

        doButton.Width = theHeight + 2;
        doButton.Top = 2; doButton.Height = h - 2;
        // The button sits just left of the side strip. With w = 300 and rightSide = 20, a 23-pixel
        // button starts at 256, the names end at 110, viewWidth = 140 and pathWidth = 29.
        doButton.Left = w - doButton.Width - rightSide - 1;
        viewWidth = doButton.Left - 6 - theNames.Right;
        pathWidth = viewWidth - theNames.Width - 3;

        bool hasTypes = !(theTypes == null),
            hasItem = !(theItem == null);

        if (hasTypes)
        {
            theTypes.Top = top;
            theTypes.Height = theHeight;
            theTypes.Left = theNames.Right + 3;
            // With both parts present, the type drop-down takes the narrow remainder next to the
            // names and the text box gets the width of the names, right-aligned to the button; a
            // single part alone fills the whole viewWidth.
            theTypes.Width = hasItem ? pathWidth : viewWidth;
        }

        if (hasItem)
        {
            theItem.Top = top;
            theItem.Height = theHeight - 1;
            theItem.Width = hasTypes ? theNames.Width : viewWidth;
            theItem.Left = doButton.Left - 3 - theItem.Width;
        }
    }

    #endregion
}

/// <summary>
/// Host for the three panels; inColumn is the panel currently shown and the one all pass-through
/// properties read.
/// </summary>
class FreePage : Control
{
    InColumn inColumn;
    InColumn[] inColumns;

    public EventCallback ButtonClick;
    public EventCallback DataChanged;
    public EventCallback ToClosePage;

    #region construction

    public FreePage()
    {
        TabStop = false;
        Name = "FreePage";
        Dock = DockStyle.Bottom;

        string[] columnNames = new string[] { "Sort", "Find", "List" };
        InColumn[] columns = inColumns = new InColumn[3];
        for (int n = 0; n < 3; n++)
            Controls.Add(columns[n] = new InColumn(columnNames[n]));
        // Panels are built hidden; the page takes its height from the Sort panel and starts with
        // it showing.
        Height = (inColumn = columns[0]).PreferredHeight;
        inColumn.Visible = true;
    }

    public void SetItems(string[] names)
    {
        foreach (InColumn column in inColumns)
        {
            column.SetItems(names);
            // Handlers are added on every call, so each call adds one more subscription per panel.
            column.DataChanged += Text_Changed;
            column.ButtonClick += Button_Clicked;
        }
    }

    #endregion

    #region public methods

    public int InColumn { get { return inColumn.ForIndex; } }

    public int ItemType { get { return inColumn.ItemType; } }

    public string ItemData { get { return inColumn.ItemData; } }

    public bool FromButton { get { return inColumn.FromButton; } }

    public TextItem TextItem { get { return inColumn.TextItem; } }

    /// <summary>
    /// Panel names are "Free" plus the panel name, so skipping 4 characters gives "Sort", "Find" or
    /// "List".
    /// </summary>
    public string PageName { get { return inColumn.Name.Substring(4); } }

    public string ListText
    {
        // Always reads the List panel (index 2), whichever panel is showing.
        get { return inColumns[2].ItemData; }
        set { inColumns[2].ItemData = value; }
    }

    public void NextItems(bool next)
    {
        // With next false, the panels switch only when the current one holds focus; otherwise
        // focus just returns to it. The order cycles Sort, Find, List and back to Sort.
        if (next || inColumn.ContainsFocus)
        {
            int pos = Array.IndexOf(inColumns, inColumn) + 1;
            if (pos > 2)
                pos = 0;
            InColumn next_Column = inColumns[pos];
            next_Column.Visible = true;
            inColumn.Visible = false;
            inColumn = next_Column;
        }
        inColumn.SetFocus();
    }

    public void HideItems(InColumn inColumn)
    {
        // The clicked panel becomes current before the close request, so handlers read its values.
        // When nobody handles ToClosePage, the page hides itself.
        this.inColumn = inColumn;
        if (ToClosePage != null)
            ToClosePage();
        else
            Visible = false;
    }

    public int SelectedIndices
    {
        get
        {
            int index = 0, bits = 0;
            foreach (InColumn column in inColumns)
            {
                // Each panel's packed value goes into its own byte: Sort in bits 0–7, Find in
                // 8–15, List in 16–23. For example, 35, 2 and 17 give 35 | 2 << 8 | 17 << 16.
                index |= column.SelectedIndices << (bits++ * 8);
            }
            return index;
        }
        set
        {
            foreach (InColumn column in inColumns)
            {
                // Takes the low byte for each panel in the same order, then shifts the next byte
                // down.
                column.SelectedIndices = (value & 255);
                value >>= 8;
            }
        }
    }

    #endregion

    #region event handlers

    void Text_Changed(object sender)
    {
        if (DataChanged != null)
        {
            // The sender becomes current only when someone listens, so ItemData and the other
            // getters then describe the panel that raised the event.
            inColumn = (InColumn)sender;
            DataChanged();
        }
    }

    void Button_Clicked(object sender)
    {
        if (ButtonClick != null)
        {
            inColumn = (InColumn)sender;
            ButtonClick();
        }
    }

    #endregion
}
