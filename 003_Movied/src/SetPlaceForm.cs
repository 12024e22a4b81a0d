/*
 * Edits one place row in the table given to the constructor: a place name, a local name and text.
 * These are read and written by column index 1, 2 and 3. When one name is empty, it is filled from
 * the other, and each must be at most 32 characters.
 */
using System.Windows.Forms;
using System.Data;

using IO = System.IO;

class SetPlaceForm: SetLinesForm
{
    private InputItem place, local;

    public SetPlaceForm(string tableName, Form owner): base("SetPlace")
    { this.tableName = tableName; Owner = owner; }

    protected override void CreateControls()
    {
        SetLineLayout(80, 20);
        place = AddTextItem("PlaceName"); local = AddTextItem("LocalName");
        base.CreateControls();
        SetMinSize(Program.LargeFonts? 68: 81);
    }

    protected override void InitializeData()
    {
        base.InitializeData();
        InputItem place = this.place, local = this.local;
        if (NewItem) { place.Text = null; local.Text = null; Info = null; return; }

        // Columns are read by position, so columns 1 to 3 of the table must hold place, local name
        // and text.
        place.Text = GetString(1); local.Text = GetString(2);
        Info = GetString(3);
    }

    protected override bool ProceedOK()
    {
        InputItem place = this.place, local = this.local;
        string placeText = place.Text, localText = local.Text;
        bool placeIsEmpty = Common.IsEmpty(placeText), localIsEmpty = Common.IsEmpty(localText);

        // Example: an empty place and a local name of Home give Home in both boxes.
        if (placeIsEmpty && !localIsEmpty) place.Text = placeText = localText;
        if (localIsEmpty && !placeIsEmpty) local.Text = localText = placeText;

        // Both empty, or a place longer than 32 characters, marks the place box and skips the
        // write.
        if (placeIsEmpty && localIsEmpty || placeText.Length > 32) control = place;
        else if (localText.Length > 32) control = local;
        else
        {
            DataRow dataRow = SetDataRow();
            dataRow[1] = placeText; dataRow[2] = localText; dataRow[3] = Info; UpdateTable();
        }
        return base.ProceedOK();
    }
}
