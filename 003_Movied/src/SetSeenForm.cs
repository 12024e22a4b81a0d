/// <summary>
/// Диалог задания информации о просмотре фильма.
/// </summary>
class SetSeenForm: SetInfoForm
{
    public SetSeenForm(): base("SeenFilm") { tableName = "FilmSeen"; }

    protected override void CreateControls()
    {
        // A viewing must have a date; its places come from SeenPlaces, and a time item is shown.
        mustHaveDate = true; CreateControls("SeenPlaces", true);
        SetMinSize(Program.LargeFonts? 50: 65);
    }

    protected override bool ProceedOK()
    {
        if (!base.ProceedOK()) return false;
        // The row is linked to the shown film and saved only after the base has written date,
        // place and text.
        dataRow["FilmID"] = dataItem.ItemID; UpdateTable();
        return true;
    }
}
