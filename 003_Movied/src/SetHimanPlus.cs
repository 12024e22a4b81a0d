/*
 * Edits a person's birth place, country and birth date on one line of three controls, then writes
 * them to the Persons row and saves it.
 */
using System.Windows.Forms;
using System.Data;

class SetHimanPlus: SetDataForm
{
    private ComboItem country;
    private DateItem birthDate;
    private InputItem birthPlace;

    public SetHimanPlus(): base("NamesPlus")
    { baseControl.Name = "Humen"; items.Name = "Himen"; tableName = "Persons"; }

    protected override void CreateControls()
    {
        LayoutForm.NotLineLayout();
        AddLineItem(new TriControls(
            birthPlace = new InputItem("BirthPlace"),
            country = new ComboItem("Country", "Countries"),
            birthDate = new DateItem("DateOfBirth"), itemsStep/2 + 2
          ));
        SetClientSize(484);
    }

    protected override void InitializeData()
    {
        InputItem birthPlace = this.birthPlace;
        country.Value = GetInt32("CountryID");
        birthPlace.Text = GetString("BirthPlace");
        birthDate.Value = GetDateTime("DateOfBirth");
        // The birth place box gets auto-complete items from list 0, and what AutoComplete returns
        // is stored back as list 0.
        VideoDatabase.SetAutoItems(0, birthPlace.AutoComplete(VideoDatabase.GetAutoItems(0)));

        // Focus goes to birth place when it is empty, otherwise to birth date when that is empty,
        // and to country when both are filled.
        focused = !birthPlace.IsEmpty ? (!birthDate.IsEmpty ? (Control)country : birthDate) : (Control)birthPlace;
        base.InitializeData();
    }

    protected override bool ProceedOK()
    {
        // The entered place is added to auto-complete list 0 before the row is written.
        string place; VideoDatabase.AddAutoItem(0, place = birthPlace.Text);
        DataRow dataRow = this.dataRow; dataRow["CountryID"] = country.Value;
        dataRow["BirthPlace"] = place; dataRow["DateOfBirth"] = birthDate.Item;
        UpdateTable();
        return true;
    }
}
