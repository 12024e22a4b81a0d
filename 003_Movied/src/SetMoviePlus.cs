/*
 * Edits the Short text of a Films row and saves it. This ProceedOK bypasses the base
 * minimum-length check.
 */
using System.Windows.Forms;

class SetMoviePlus: SetTextItem
{
    public SetMoviePlus(): base("MoviePlus", true) {}

    protected override void CreateControls()
    { baseControl.Name = tableName = "Films"; CreateControls("Short"); }

    protected override void InitializeData()
    {
        ItemText = GetString("Short");
        base.InitializeData();
    }

    protected override bool ProceedOK()
    {
        // Writes and saves without calling base.ProceedOK.
        dataRow["Short"] = ItemText; UpdateTable();
        return true;
    }
}
