/*
 * Base for dialogs built around one multi-line Info box that can insert web links, sized for large
 * or normal fonts.
 */
using System.Windows.Forms;

/// <summary>
/// Диалог, ожидающий подтверждения установки строкового значения.
/// </summary>
abstract class SetLinesForm: SetDataForm
{
    protected LinesItem info;

    protected SetLinesForm(string name): base(name) {}

    protected override void CreateControls()
    {
        LayoutForm.NotLineLayout(); LinesItem item;

        // Subclasses that add lines first, such as SetPlaceForm, call this after their own items,
        // so Info comes last.
        AddLineItem(info = item = new LinesItem("Info"));
        item.InsertWebLink = true;
        bool bigFonts = Program.LargeFonts;
        item.ControlHeight = bigFonts? 136: 124;
        SetClientSize(bigFonts? 370: 333, item);
    }

    protected override void InitializeData()
    {
        // A new item starts on the first control, and an existing one starts on the Info text.
        focused = NewItem? items.Controls[0]: info;
        base.InitializeData();
    }

    public string Info
    { get { return info.Text; } set { info.Text = value; } }
}
