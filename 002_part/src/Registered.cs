/*
 * A panel that lists file extensions in a checked list and lets the user choose which of them to
 * associate. SetTypes fills the list from a comma-separated string and a bit mask, and Exts and
 * Bits read it back. Button_Clicked sends three buttons to SetTypes. For MakeIt, it saves both
 * values under keys prefixed by the constructor's plus string and calls MainForm.Associate.
 * OnParentChanged sizes and places the children once the panel is attached.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
class Registered : UserControl
{
    public Registered(string plus)
    {
        Button ToPrev = new Button();
        Button MakeIt = new Button();
        Button SetAll = new Button();
        Button ForAll = new Button();
        TextBox BoxAll = new TextBox();
        MainForm.SetControl(ToPrev, "ToPrev");
        MainForm.SetControl(MakeIt, "MakeIt");
        MainForm.SetControl(ForAll, "ForAll");
        MainForm.SetControl(SetAll, "SetAll");
        MainForm.SetControl(BoxAll, "BoxAll");

        EventHandler click = new EventHandler(Button_Clicked);
        ForAll.Click += click;
        SetAll.Click += click;
        ToPrev.Click += click;
        MakeIt.Click += click;
        CheckedListBox CheckTypes = new CheckedListBox();
        CheckTypes.IntegralHeight = false;
        // The setters in the chained assignment run from the right, so the children are indexed 0
        // ForAll, 1 BoxAll, 2 SetAll, 3 CheckTypes, 4 ToPrev, 5 MakeIt. The other members reach
        // them only by these indices.
        ForAll.Parent = this;
        MakeIt.Parent = ToPrev.Parent = CheckTypes.Parent = SetAll.Parent =
        BoxAll.Parent = this;
        SetAll.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        ToPrev.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        MakeIt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        BoxAll.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        CheckTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        BackColor = Color.Transparent;
        // Tag keeps the prefix that MakeIt puts on its settings keys.
        Tag = plus;
    }
    public string Exts
    {
        get
        {
            // Joins every item, checked or not, with commas. The result is null when the list is
            // empty.
            CheckedListBox.ObjectCollection items = ((CheckedListBox)Controls[3]).Items;
            string values = null;
            for (int n = 0; n < items.Count; n++)
                values = Common.AddNext(values, (string)items[n], ",");
            return values;
        }
    }
    public int Bits
    {
        get
        {
            CheckedListBox.CheckedIndexCollection indices = ((CheckedListBox)Controls[3]).CheckedIndices;
            int bits = 0;
            for (int n = 0; n < indices.Count; n++)
                bits |= 1 << indices[n];
            return bits;
        }
    }
    public void SetTypes(string types, int data, int kind)     // kind -1 from bits, 0 from reg, 1 all, 2 string, 3 local, 4 unique
    {
        int n;
        string type;
        Control.ControlCollection controls = Controls;
        CheckedListBox checks = (CheckedListBox)controls[3];
        CheckedListBox.ObjectCollection items = checks.Items;
        Control text = controls[1];
        bool isAll = kind == 2;
        bool oneType = kind == 4;
        ArrayList wasChecked = new ArrayList();
        // Kind 0 stores the given types and mask in the Tags of the text box and the list, and
        // kind 3 later reads them back to restore that state.
        if (kind == 0)
        {
            checks.Tag = data;
            text.Tag = types;
        }
        if (kind == 3)
        {
            types = (string)text.Tag;
            data = (int)checks.Tag;
        }
        // Kind 2 takes what was typed in the text box and remembers the checked items, so entries
        // already checked stay checked after the refill.
        if (isAll)
        {
            types = text.Text;
            wasChecked.AddRange(checks.CheckedItems);
        }
        items.Clear();
        // With no types, the list stays cleared and the text box keeps its old text.
        if (Common.IsEmpty(types))
            return;
        // Dots become commas: ".mp4.mkv" gives ",mp4,mkv" and the parts "", "mp4", "mkv". The ",,"
        // replacement runs only once, so blank parts can remain; the loop below skips them.
        types = types.Replace('.', ',').Replace(",,", ",");
        string[] parts = types.Split(",".ToCharArray());
        for (n = 0; n < parts.Length; n++)
        {
            type = parts[n];
            // Blank and repeated parts are skipped, and so are types for which MainForm.GetPath
            // returns null.
            if (!Common.IsEmpty(type) && !items.Contains(type) && MainForm.GetPath(type) != null)
            {
                // The bit comes from the part's position n, counting skipped parts: in ",mp4,mkv",
                // mp4 uses bit 1 and mkv uses bit 2. A data value of -1 has every bit set, so all
                // items come out checked.
                int bit = 1 << n;
                if ((isAll && wasChecked.Contains(type)) || (oneType && MainForm.Registered(type, false)))
                    data |= bit;
                items.Add(type, (data & bit) == 0 ? false : true);
            }
        }
        // The normalized comma form is written back into the text box.
        text.Text = types;
    }
    void Button_Clicked(object sender, EventArgs ea)
    {
        // Exts and Bits are read before anything changes, so MakeIt saves the list as it was shown
        // at the click.
        string exts = Exts;
        int bits = Bits;
        bool shift = Common.HasShift;
        switch (((Control)sender).Name)
        {
            case "ToPrev":
                // With Shift, the list is refilled from its current items, and the ones
                // MainForm.Registered reports are checked. Without Shift, the state stored by the
                // last kind 0 call is restored.
                SetTypes(shift ? exts : null, 0, shift ? 4 : 3);
                return;
            case "MakeIt":
                string plus = (string)Tag;
                bool empty = Common.IsEmpty(exts);
                string saveKey = plus + "Extensions";
                // An empty list is saved as "-". A changed extension string clears
                // MainForm.fileDialog.
                string ext = empty ? "-" : exts;
                string was = AppSettings.GetString(saveKey);
                AppSettings.SetString(plus + "Associated", bits.ToString());
                AppSettings.SetString(saveKey, ext);
                if (was != ext)
                    MainForm.fileDialog = null;     // new filters
                // Shift saves without associating and without showing a message.
                if (!empty && !shift)
                    MessageBox.Show(
                    MainForm.Associate(exts, bits) ?
                    string.Format(MainForm.Associated, exts) :
                    MainForm.CannotMake, MainForm.Caption);
                return;
            case "SetAll":
                SetTypes(null, 0, 2);
                return;
            case "ForAll":
                // Checks all (-1) or, with Shift, none (0) of the current extensions. Kind 1
                // stores nothing in the Tags.
                SetTypes(exts, shift ? 0 : -1, 1);
                return;
        }
    }
    /// <summary>
    /// Lays out the children from the current ClientSize each time the parent changes. After that,
    /// the anchors set in the constructor keep them in place as the panel resizes.
    /// </summary>
    protected override void OnParentChanged(EventArgs ea)
    {
        Control.ControlCollection controls = Controls;
        // The layout uses the font height as its unit. With FontHeight 13 and a 300 x 400 client
        // area, the list is 274 wide. The bottom-row children, indices 4 and 5, are each (274 - 6)
        // / 2 = 134 wide, at Left 13 and 153, ending 13 from the right edge, with Top 364 and
        // Height 23.
        int ints = FontHeight;
        int half = ints / 2;
        Control checks = controls[3];
        Control text = controls[1];
        Control ForAll = controls[4];
        Control SetAll = controls[5];
        Control ToPrev = controls[0];
        Control MakeIt = controls[2];
        // In the top row, indices 0 and 2 are made atZero wide, at the left and right edges.
        // atZero is the taller of index 0 and the text box, measured before resizing. The text box
        // sits between them with about half / 2 of space on each side.
        int atZero = Math.Max(ToPrev.Height, text.Height);
        Size size = ClientSize;
        int height = size.Height;
        int width = size.Width;
        MakeIt.Top = ToPrev.Top = text.Top = ForAll.Left =
        checks.Left = ToPrev.Left = ints;
        ToPrev.Width = MakeIt.Width = text.Height = atZero;
        // Height is atZero plus one when the default font is taller than 13, and atZero minus one
        // otherwise.
        ToPrev.Height = MakeIt.Height = atZero + (Control.DefaultFont.Height > 13 ? 1 : -1);
        SetAll.Height = ForAll.Height = ints + 10;
        ForAll.Top = SetAll.Top = height - ints - ints - 10;
        // The list starts half below the top row and ends half above the bottom row.
        checks.Top = ints + atZero + half;
        checks.Width = width - ints * 2;
        ForAll.Width = SetAll.Width = (checks.Width - half) / 2;
        checks.Height = ForAll.Top - checks.Top - half;
        MakeIt.Left = width - ints - atZero;
        SetAll.Left = ForAll.Right + half;
        text.Left = ints + atZero + half / 2;
        text.Width = width - (atZero + ints) * 2 - half;
    }
}
