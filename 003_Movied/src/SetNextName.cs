/*
 * Shows an old name read-only beside a new name to edit, using the base text item as the old-name
 * box. OK needs the new name to be at least minLength long.
 */
using System.Windows.Forms;

class SetNextName: SetTextItem
{
    protected InputItem nextItem;

    public SetNextName(string name): base(name, true)
    {
        baseControl.Name = "NextName"; InputItem nextItem = this.nextItem;
        nextItem.GetLowerUpper = true;
        // Focus starts on the new name only while the old name is read-only; forms that reopen it,
        // as NewDataForm does, keep the default.
        if (textItem.ReadOnly) focused = nextItem;
    }

    public string NextText { get { return nextItem.Text; } set { nextItem.Text = value; } }

    protected override void CreateControls()
    { CreateControls("OldName", "NewName"); }

    protected void CreateControls(string prevName, string nextName)
    {
        InputItem textItem;
        // The base text item becomes the old-name box, and a second box is added for the new name.
        CreateControls(prevName); this.nextItem = textItem = AddTextItem(nextName);
        this.textItem.ReadOnly = true; SetClientSize(475);
    }

    protected override bool ProceedOK()
    {
        // An empty new name fails this check with the default minLength of 1.
        if (NextText.Length < minLength) control = nextItem;
        return base.ProceedOK();
    }
}
