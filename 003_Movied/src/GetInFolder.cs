/*
 * Edits a single folder path in a text item; its browse button opens a folder picker, and a
 * non-null result replaces the text.
 */
using System.Windows.Forms;

using IO = System.IO;

class GetInFolder: SetTextItem
{
    public GetInFolder(): base("InFolder", false) {}

    protected override void CreateControls()
    {
        CreateControls("InFolder"); SetBrowseButton(textItem);
    }

    protected override void OnBrowseClick()
    {
        string path = ItemText;
        if ((path = MainBase.GetFolder(ref path, false))!=null) ItemText = path;
    }
}
