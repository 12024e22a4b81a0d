/*
 * Shows a checklist of list columns and reads back which ones the user ticked. The checked rows
 * travel as a bit mask through Selected. Behaviour depends on the form's Name. Under "CopyColumns"
 * it also offers a sort option with a column combo, plus Previous and Visibles presets packed into
 * one int. Under any other name it shows a plain column picker with a LocalFirst box. ForNames
 * must be set before items are filled, because FillItems builds both the rows and the combo
 * entries from that array in the same order.
 */
using System;
using System.Windows.Forms;
using System.Collections;

internal class ListColumns : ListDataForm
{
    /// <summary>
    /// Parent only supplies the owning form; a null parent leaves Owner unset.
    /// </summary>
    public ListColumns(string name, Control parent = null) : base(name)
    {
        if (parent != null)
            Owner = parent.FindForm();
    }
    internal string ListName;
    internal bool ForHelps;
    /// <summary>
    /// Packed preset: low 16 bits are the check mask, bits 16–19 the sort column and bit 20 the
    /// sort flag (see SetSelected).
    /// </summary>
    internal int Previous;
    internal int Visibles;

    /// <summary>
    /// Created only in CopyColumns mode, so InColumn and SortList are valid only there.
    /// </summary>
    ComboItem sortBy;
    string[] names;
    /// <summary>
    /// Last mask passed to the Selected setter; InitializeData re-applies it when nothing ends up
    /// checked.
    /// </summary>
    int selected;

    public int InColumn
    {
        get { return sortBy.Value; }
        set { sortBy.Value = value; }
    }
    public bool SortList
    {
        get { return sortBy.Checked; }
        set { sortBy.Checked = value; }
    }
    /// <summary>
    /// One bit per row index. For example, rows 0 and 2 checked give 1 | 4 = 5, and setting 5
    /// checks exactly those two rows.
    /// </summary>
    public int Selected
    {
        get
        {
            int result = 0;
            IEnumerator eList = listView.CheckedItems.GetEnumerator();
            while (eList.MoveNext())
                result |= 1 << ((ListViewItem)eList.Current).Index;
            return result;
        }
        set
        {
            IEnumerator eList = listView.Items.GetEnumerator();
            selected = value;
            while (eList.MoveNext())
            {
                ListViewItem item = (ListViewItem)eList.Current;
                item.Checked = Common.HasBit(value, item.Index);
            }
        }
    }
    public string[] ForNames
    {
        // The reset is flagged only when a different array reference arrives; passing the same
        // array again keeps the current rows.
        set { resetItems = !(names == value); names = value; }
    }

    bool CopyColumns { get { return Name == "CopyColumns"; } }
    /// <summary>
    /// Rows are re-translated from the raw column key kept in each first sub-item's Tag, and only
    /// when the language changed. In CopyColumns mode the combo is rebuilt too, with the chosen
    /// column saved first and restored afterwards so the rebuild does not lose it.
    /// </summary>
    public override void ApplyLanguage()
    {
        LayoutControls();
        SetFormTitle();
        if (!LanguageChanged)
            return;
        bool copyColumns = CopyColumns;
        int setPart = 0;
        if (copyColumns)
        {
            setPart = InColumn;
            sortBy.ClearItems();
        }
        for (int no = 0; no < ItemsCount; no++)
        {
            ListViewItem item = listView[no];
            string column = (string)ViewList.SubItem(item, 0).Tag;
            string main, rest;

            BaseStrings.SetItemPart(Strings.GetListHead(
                column), out main, out rest);
            ViewList.SetSubItemText(item, 0, main);
            ViewList.SetSubItemText(item, 1, rest);
            if (copyColumns)
                sortBy.AddItem(main);
        }
        if (copyColumns)
            InColumn = setPart;
        listView.SetColumnsWidth();
    }
    protected override void FillItems()
    {
        // Combo entries are added in the same order as list rows, so a combo index equals a row
        // index; SortBy relies on this.
        bool copyColumns = CopyColumns;
        if (copyColumns)
            sortBy.ClearItems();
        foreach (string column in names)
        {
            // Empty names get neither a row nor a combo entry.
            if (!Common.IsEmpty(column))
            {
                string main, rest;
                BaseStrings.SetItemPart(Strings.GetListHead(column), out main, out rest);
                ListViewItem item = listView.AddItem(main);
                ViewList.AddSubItem(item, rest);
                // The untranslated column key is kept so ApplyLanguage can re-derive both texts
                // later.
                ViewList.SubItem(item, 0).Tag = column;
                if (copyColumns)
                    sortBy.AddItem(main);
            }
        }
    }
    protected override void CreateControls()
    {
        base.CreateControls();
        changeHeight = true;

        bool columns = CopyColumns;
        if (columns)
        {
            // Turned on only while the ComboItem is built, so that item gets its own check box,
            // then turned back off.
            LineItem.CheckBoxes = true;
            SetLineLayout(130, 20, false);
            AddLastItem(sortBy = new ComboItem("InColumn"));
            nearNext = LineItem.SetNearItem("FromList", sortBy,
                new EventHandler(FromList));
            sortBy.ComboBox.SelectedIndexChanged += new EventHandler(SortBy);
            nearNext.Top -= 1;
            nearNext.Height += 2;
            LineItem.CheckBoxes = false;

            nextCheck = sortBy.checkBox;
            checkNew = Keys.S;
            AddButton("Previous");
            AddButton("Visibles");
        }
        else
        {
            baseControl.Name = "ShowColumns";
            AddCheckBox("LocalFirst");
            checkKey = Keys.L;
        }

        ViewList list = listView;
        list.CanSortList = false;
        list.CheckBoxes = true;
        AddListItem(Common.GetArray("Column", "Remark"));

        if (Program.LargeFonts)
            SetClientSize(470, columns ? 393 : 350);
        else
            SetClientSize(420, columns ? 373 : 333);
    }
    protected override void InitializeData()
    {
        base.InitializeData();
        // With no checks yet, CopyColumns mode loads the Previous preset if it is non-zero and
        // Visibles otherwise; the other mode restores the last mask given to Selected.
        if (Selected == 0)
        {
            if (CopyColumns)
                SetSelected(Previous != 0);
            else
                Selected = selected;
        }
        SetFormTitle();
    }
    void SortBy(object sender, EventArgs ea)
    {
        int inColumn = InColumn;
        // The combo's tooltip shows the second text of the row at the chosen index, or is cleared
        // when nothing is chosen (index below zero).
        Strings.SetToolTipText(sortBy.ComboBox, (inColumn >= 0) ?
            listView.GetItemText(inColumn, 1) : null);
    }
    void FromList(object sender, EventArgs ea)
    {
        Button_Clicked("FromList");
    }
    protected override bool ProceedOK()
    {
        string button = clickedButton;
        bool pre = (button == "Previous");
        // The preset buttons re-check the rows and move focus to the list, returning false so the
        // dialog stays open.
        if (pre || button == "Visibles")
        {
            SetSelected(pre);
            control = listView;
            return false;
        }
        if (button == "FromList")
            return CopyColumns;
        return base.ProceedOK();
    }
    protected override bool ProcessKey(Keys keyCode)
    {
        if (CopyColumns)
        {
            // With Ctrl or Alt held, P, L and M/V act as the Previous, FromList and Visibles
            // buttons; other keys go to the base handling.
            if (isControl || isAlt)
            {
                string button;
                switch (keyCode)
                {
                case Keys.P: button = "Previous"; break;
                case Keys.L: button = "FromList"; break;
                case Keys.M:
                case Keys.V:
                    button = "Visibles"; break;
                default:
                    button = null; break;
                }
                if (button != null)
                {
                    Button_Clicked(button);
                    return true;
                }
            }
        }
        return base.ProcessKey(keyCode);
    }
    protected override void LayoutControls()
    {
        base.LayoutControls();
        if (CopyColumns)
        {
            Control near = nearNext, cancel = GetButton("Cancel");
            int left = cancel.Left;
            // A zero Left means the Cancel button is not yet placed, so nothing is aligned.
            // Otherwise FromList takes Cancel's width and left edge, and the combo stretches up to
            // it, leaving half a font height of gap.
            if (left != 0)
            {
                near.Width = cancel.Width;
                near.Left = left;
                sortBy.Width = left - sortBy.Left - FontHeight / 2;
            }
        }
    }
    void SetSelected(bool prev)
    {
        if (CopyColumns)
        {
            // Worked example: 0x130005 gives Selected 5 (rows 0 and 2), SortList true (0x100000
            // set) and InColumn 3.
            int set = prev ? Previous : Visibles;
            Selected = set & 0xFFFF;
            SortList = ((set & 0x100000) != 0);
            InColumn = (set & 0x0F0000) >> 16;
        }
    }
    void SetFormTitle()
    {
        // No title change without ListName. ForHelps appends the "ForToolTips" caption.
        if (!Common.IsEmpty(ListName))
            Strings.SetCaption(this, Common.PlusSet(FileStrings.GetItemPart(
                "MainTool", ListName), ForHelps ? Strings.GetCaption(
                "ForToolTips") : null));
    }
}
