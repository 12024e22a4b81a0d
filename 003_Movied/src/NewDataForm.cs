/*
 * Asks for the name and folder of a new archive file and joins them into a path ending in .mvd,
 * with check boxes for empty tables and a list option. ProceedOK always checks the folder first.
 * Only when OK was pressed does it check the name, an existing file and free space, and when all
 * of these pass it calls Paths.TestForFolder on the folder.
 */
using System.Windows.Forms;

using IO = System.IO;

/// <summary>
/// Диалог установки имени и папки нового архива.
/// </summary>
class NewDataForm: SetNextFolder
{
    public NewDataForm(): base("NewData") { SetInLeftZone(242, 30); }

    /// <summary>
    /// Example: folder C:\Data and name Films give C:\Data\Films.mvd.
    /// </summary>
    public string FilePath { get { return IO.Path.Combine(ItemPath, ItemText + ".mvd"); } }

    public bool EmptyTables { get { return IsChecked; } }

    public bool AwardsItems
    { get { return GetChecked("WithList"); } set { SetChecked("WithList", value); } }

    protected override void CreateControls()
    {
        labelWidth = 90; CreateControls("FileName", "FilePath");
        AddCheckBox("EmptyOne"); checkKey = Keys.T;
        AddCheckBox("WithList"); checkNew = Keys.P; nextCheck = buttons.GetCheck("WithList");
        // SetNextName makes the name box read-only, so it is reopened here. With minLength 4, both
        // the name and the folder text must have at least four characters.
        AddButton("Open", Keys.O); textItem.ReadOnly = false; minLength = 4;
        SetClientSize(Program.LargeFonts? 665: 578);
        SetupControls();
    }

    protected override bool ProceedOK()
    {
        string savePath = ItemPath; string filePath = FilePath; InputItem textItem = this.textItem;
        long freeSpace, minGBytes;

        // An invalid folder marks the folder item even when OK was not pressed.
        if (!Paths.IsValidPath(savePath, true)) control = nextItem;
        else if (OkPressed)
        {
            if (!Paths.IsValidName(ItemText)) control = textItem;
            else if (IO.File.Exists(filePath)) { Common.ShowInfo("FileAExists", filePath); control = textItem; }
            else if ((freeSpace = FileSystem.GetFreeSpace(savePath)) < (minGBytes = 8))
            { Common.ShowInfo("MinFreeSize", minGBytes, freeSpace); control = nextItem; }
            else Paths.TestForFolder(savePath);
        }
        return base.ProceedOK();
    }
}
