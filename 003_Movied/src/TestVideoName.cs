/*
 * Checks a video name. The user types or browses for a file name in the first box, and OK passes
 * it to the callback and shows the result read-only in the second box. ProceedOK always returns
 * false after showing the result.
 */
using System.Windows.Forms;
using SD = System.Diagnostics;
using IO = System.IO;

/// <summary>
/// Диалог проверки имени видеозаписи.
/// </summary>
class TestVideoName: SetNextName
{
    private NamesCallback callback;

    public TestVideoName(NamesCallback callback) : base("TestVideo") { this.callback = callback; }

    protected override void BeforeCreation()
    {
        leftChecks = Common.GetArray("FileName");
    }

    protected override void CreateControls()
    {
        checkKey = Keys.F; base.CreateControls();
        // The roles are swapped from SetNextName: the first box is editable and the result box is
        // read-only.
        nextItem.ReadOnly = true; InputItem textItem = this.textItem;
        textItem.ReadOnly = false; SetBrowseButton(textItem);
    }

    protected override void OnBrowseClick()
    {
        Config config = Config.Current;
        // The chosen filter and folder are kept in Config.Current for the next browse.
        string path = MainBase.GetOpenFilePath(ref config.VideoFilterIndex, ref config.VideoFolderIn);
        // Only the file name, without folder or extension, is kept.
        if (path != null) ItemText = IO.Path.GetFileNameWithoutExtension(path);
    }

    protected override bool ProceedOK()
    {
        string name = ItemText;
        // An empty name leaves the result unchanged.
        if (!Common.IsEmpty(name)) NextText = callback(name);
        return false;
    }
}
