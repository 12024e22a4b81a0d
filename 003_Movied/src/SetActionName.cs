/// <summary>
/// Диалог наименования вида архива.
/// </summary>
class SetActionName: SetTextItem
{
    public SetActionName(): base("SetAction", true) {}

    protected override void CreateControls()
    {
        tableName = "Actions"; baseControl.Name = "FDone"; CreateControls("Action");
    }

    /// <summary>
    /// The box is filled from the row's Action field on every open.
    /// </summary>
    protected override void InitializeData() { ItemText = GetString("Action"); base.InitializeData(); }

    protected override bool ProceedOK()
    {
        // The Action field is written and the Actions table saved only when the base length check
        // passes.
        if (!base.ProceedOK()) return false;
        dataRow["Action"] = ItemText; UpdateTable();
        return true;
    }
}
