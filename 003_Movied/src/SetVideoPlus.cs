/*
 * Edits the Plus text of a Video row and saves it without the base minimum-length check.
 */
using System.Windows.Forms;

class SetVideoPlus: SetTextItem
{
    public SetVideoPlus(): base("VideoPlus", true) {}

    protected override void CreateControls()
    { baseControl.Name = tableName = "Video"; CreateControls("Plus"); }

    protected override void InitializeData()
    {
        ItemText = GetString("Plus");
        base.InitializeData();
    }

    protected override bool ProceedOK()
    {
        // Writes and saves without calling base.ProceedOK.
        dataRow["Plus"] = ItemText; UpdateTable();
        return true;
    }
}
