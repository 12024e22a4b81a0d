/// <summary>
/// Диалог установки пояснения чего-либо.
/// </summary>
class SetVideoInfo: SetLinesForm
{
    /// <summary>
    /// The Video table also names baseControl.
    /// </summary>
    public SetVideoInfo(): base("VideoInfo")
    { baseControl.Name = tableName = "Video"; }

    protected override void InitializeData() { Info = GetString("Info"); base.InitializeData(); }

    protected override bool ProceedOK()
    {
        // Writes the Info field and saves with no checks.
        dataRow["Info"] = Info; UpdateTable();
        return true;
    }
}
