/*
 * Asks for a web address of at least 16 characters, prefilled from the clipboard when it holds a
 * full URL that is not an existing folder.
 */
using System.Windows.Forms;

using IO = System.IO;

class SetFromHttp: SetTextItem
{
    public SetFromHttp(): base("FromHttp", false) {}

    protected override void CreateControls()
    {
        CreateControls("HttpPath"); minLength = 16;
    }

    protected override void InitializeData()
    {
        string text = Clipboard.GetText(), oldText = ItemText;
        ItemText = Common.IsFullUrl(text) && !IO.Directory.Exists(text) ? text : null;
        // The clipboard then gets the box's previous text.
        Common.SetToClipboard(oldText);
        base.InitializeData();
    }
}
