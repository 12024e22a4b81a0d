/*
 * Base for dialogs that show a film name and a video name, each with a check, next to an editable
 * item name. On open, focus goes to nearNext when the item name is empty, and each show item is
 * disabled when it has no text. The V and F keys passed to WithAltKey act on the video and film
 * checks.
 */
using System.Windows.Forms;

abstract class SyncItemForm: SetDataForm
{
    protected InputItem itemName;
    protected ShowItem showMovie, showVideo;

    public SyncItemForm(string name): base(name) {}

    public string VideoName { set { showVideo.Text = value; } }

    public string MovieName { get { return showMovie.Text; } set { showMovie.Text = value; } }

    public string ItemName { get { return itemName.Text; } set { itemName.Text = value; } }

    public bool CurrentMovie { get { return LineItem.GetChecked(showMovie); }
                               set { LineItem.SetChecked(showMovie, value); } }

    public bool CurrentVideo { get { return LineItem.GetChecked(showVideo); }
                               set { LineItem.SetChecked(showVideo, value); } }

    protected override void CreateControls() { SetLineLayout(130, 10, true); }

    protected override void InitializeData()
    {
        InputItem itemName = this.itemName;
        ShowItem showMovie = this.showMovie, showVideo = this.showVideo;
        // itemName and nearNext may be null because subclasses need not create them.
        if (itemName != null && nearNext != null) focused = itemName.IsEmpty? nearNext: itemName;
        if (showMovie != null) showMovie.Enabled = !showMovie.IsEmpty;
        if (showVideo != null) showVideo.Enabled = !showVideo.IsEmpty;
        base.InitializeData();
    }

    protected override bool WithAltKey(Keys keyCode)
    {
        ShowItem item = keyCode == Keys.V? showVideo: keyCode == Keys.F? showMovie: null;
        // Other keys return false and are left unhandled.
        if (item != null) { Common.LetChecked(item); return true; }
        return false;
    }
}
