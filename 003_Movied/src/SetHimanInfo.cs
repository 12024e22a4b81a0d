/*
 * Edits the Additional text of a Persons row; the info box follows AppSettings.PersonInfo as its
 * pattern, and a label click calls MainForm.SetNamePattern.
 */
using System.Windows.Forms;

class SetHimanInfo: SetLinesForm
{
    public SetHimanInfo(): base("NamesInfo")
    {
        LinesItem info = this.info; info.NamedName = "Additional";
        baseControl.Name = "Himen"; tableName = "Persons";
        info.LabelCommand += new StateCallback(MainForm.SetNamePattern);
    }

    protected override void InitializeData()
    {
        info.Pattern = AppSettings.PersonInfo; Info = GetString("Additional");
        base.InitializeData();
    }

    protected override bool ProceedOK()
    {
        // Saves the text with no checks.
        dataRow["Additional"] = Info; UpdateTable();
        return true;
    }
}
