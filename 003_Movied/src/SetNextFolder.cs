/*
 * Edits a folder path in the second item, with the first item's text as a name. The SetFolder form
 * treats the first item as a folder name and lets the browse start from it; other forms allow a
 * new folder. OK needs the path's folder to exist.
 */
using System.Windows.Forms;

using IO = System.IO;

/// <summary>
/// Диалог установки имени папки или имени и адреса новой папки.
/// </summary>
class SetNextFolder: SetNextName
{
    public SetNextFolder(): this("SetFolder") {}

    public SetNextFolder(string name): base(name) {}

    public string ItemPath { get { return nextItem.ItemPath; } set { nextItem.ItemPath = value; } }

    protected override void CreateControls() { base.CreateControls(); SetupControls(); }

    protected void SetupControls()
    {
        // The mode depends on the form name, so subclasses such as NewDataForm get the other
        // settings.
        bool intoFolder = Name == "SetFolder";
        InputItem item = nextItem; SetBrowseButton(item);
        textItem.asFolder = intoFolder; item.canNew = !intoFolder; item.asFolder = true;
    }

    protected override void OnBrowseClick()
    {
        bool intoFolder = Name == "SetFolder"; string savePath = ItemPath;
        // When the path is invalid or does not exist, browsing starts from the name in the first
        // item instead.
        if (intoFolder && (!Paths.IsValidPath(savePath, true) || !IO.Directory.Exists(savePath)))
            savePath = ItemText;
        if (MainBase.GetFolder(ref savePath, !intoFolder) != null) ItemPath = savePath;
    }

    protected override bool ProceedOK()
    {
        // A missing folder marks the path item.
        if (!FileSystem.FolderExists(ItemPath)) control = nextItem;
        return base.ProceedOK();
    }
}
