/*
 * Asks for a film name and a year. The year item sits beside the name box and carries a WebInfo
 * check, which is shown only when AppSettings.InfoInWeb is set. Each open clears the name and the
 * year.
 */
using System.Windows.Forms;

/// <summary>
/// Диалог установки наименования фильма.
/// </summary>
class SetFilmName: SetTextItem
{
    protected YearItem yearItem;

    public SetFilmName(): base("SetMovie", true) {}

    public int FilmYear
    { get { return yearItem.Value; } set { yearItem.Value = value; } }

    public bool InWebInfo
    { get { return yearItem.Checked; } set { yearItem.Checked = value; } }

    protected override void CreateControls()
    {
        // A labelWidth of -1 makes SetTextItem.CreateControls use NotLineLayout instead of a
        // labelled line.
        labelWidth = -1; CreateControls("FilmName");

        InputItem textItem = this.textItem; YearItem yearItem; Control near, nearTo;
        this.yearItem = yearItem = new YearItem("FilmYear", null); yearItem.Width = 70;

        // The year item is placed next to the name box instead of on its own line.
        near = yearItem; nearTo = textItem; LineItem.SetNearItem(near, nearTo); LineItem.ForNearItem(yearItem, textItem);
        AddCheckBox("SameName"); checkKey = Keys.A;
        nextCheck = yearItem.AddCheckBox("WebInfo"); checkNew = Keys.W;
    }

    protected override void InitializeData()
    { yearItem.ShowCheck = AppSettings.InfoInWeb; FilmYear = 0; ItemText = null; base.InitializeData(); }
}
