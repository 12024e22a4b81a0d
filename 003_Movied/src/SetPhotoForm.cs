/*
 * Edits a photo's date, place and text on the left half of the form, while a PhotoBox fills the
 * right half. Records go to the Photos table and places come from PhotoPlaces.
 */
using Control = System.Windows.Forms.Control;
using UserControl = System.Windows.Forms.UserControl;
using DockStyle = System.Windows.Forms.DockStyle;
using Image = System.Drawing.Image;

/// <summary>
/// Диалог задания информации о фото: дата, место, описание.
/// </summary>
class SetPhotoForm: SetInfoForm
{
    private PhotoBox photo;

    public SetPhotoForm(): base("SetPhoto") { tableName = "Photos"; }

    public Image Photo { set { photo.Image = value; } }

    protected override void CreateControls()
    {
        changeHeight = true;
        UserControl left = new UserControl(), right = new UserControl();
        TwoControls template;
        // Two panels fill the remaining height and stay stretched to the bottom.
        AddLineItem(template = new TwoControls(left, right, itemsStep, -itemsStep*2));
        left.Height = right.Height = template.Height = items.Height - template.Top;
        LayoutForm.SetToBottom(left); LayoutForm.SetToBottom(template); LayoutForm.SetToBottom(right);
        photo = new PhotoBox(false) { Dock = DockStyle.Fill, Parent = right };

        // Resetting itemTop and pointing items at the left panel makes the base CreateControls put
        // its lines inside that panel.
        itemTop = 0; this.items = left; CreateControls("PhotoPlaces", false);
        // The info box is stretched to the panel's bottom edge.
        info.Height = items.Height - info.Top; LayoutForm.SetToBottom(info);
        if(Program.LargeFonts) SetClientSize(648, 325);
        else SetClientSize(538, 285); SetMinSize(0);
    }

    protected override bool ProceedOK()
    {
        if(!base.ProceedOK()) return false;
        // After the base fills the row's fields, the Photos item table is saved through the
        // database rather than through UpdateTable.
        LayoutForm.database.UpdateItemTable("Photos");
        return true;
    }
}
