/*
 * Base for dialogs that edit one text item. labelWidth picks the layout, and minLength is the
 * shortest text OK accepts unless the item is read-only.
 */
using System.Windows.Forms;

abstract class SetTextItem: SetDataForm
{
    protected int minLength = 1, labelWidth;
    protected InputItem textItem;

    public string ItemText { get { return textItem.Text; } set { textItem.Text = value; } }

    public SetTextItem(string name, bool lu): base(name) { textItem.GetLowerUpper = lu; }

    protected void CreateControls(string itemName)
    {
        int labelWidth = this.labelWidth;
        // Example: a labelWidth of -1 gives no line layout, 0 gives width 80, and 120 gives 120.
        if (labelWidth < 0) LayoutForm.NotLineLayout(); else SetLineLayout(labelWidth != 0 ? labelWidth : 80, 20);
        textItem = AddTextItem(itemName);
        SetClientSize(497);
    }

    protected override bool ProceedOK()
    {
        InputItem item = textItem;
        // A read-only item is never checked, so a displayed old name can be empty.
        if (!item.ReadOnly && ItemText.Length < minLength) control = item;
        return base.ProceedOK();
    }
}
