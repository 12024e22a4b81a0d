/// <summary>
/// Диалог установки пояснения вида архива.
/// </summary>
class SetActionInfo: SetLinesForm
{
    public SetActionInfo(): base("SetAction")
    { baseControl.Name = "FDone"; tableName = "Actions"; }

    /// <summary>
    /// Info is loaded before the base step, so the text is in place when SetLinesForm picks the
    /// focused control.
    /// </summary>
    protected override void InitializeData() { Info = GetString("Info"); base.InitializeData(); }

    protected override bool ProceedOK()
    {
        // Writes the text into the Actions row and saves it, accepting with no further checks.
        dataRow["Info"] = Info; UpdateTable();
        return true;
    }
}
