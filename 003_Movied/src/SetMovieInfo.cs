/// <summary>
/// Диалог установки пояснения чего-либо.
/// </summary>
class SetMovieInfo: SetLinesForm
{
    /// <summary>
    /// The Films table name also names baseControl, and the box takes Plus, the field it loads and
    /// saves.
    /// </summary>
    public SetMovieInfo(): base("MovieInfo")
    { baseControl.Name = tableName = "Films"; info.NamedName = "Plus"; }

    protected override void InitializeData() { Info = GetString("Plus"); base.InitializeData(); }

    protected override bool ProceedOK()
    {
        // Saves with no checks.
        dataRow["Plus"] = Info; UpdateTable();
        return true;
    }
}
