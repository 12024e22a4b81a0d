/*
 * Asks for a new name for a save path. The box shows the file name without its extension, and
 * SavePath returns the stored path renamed through Paths.RenameFile. Browsing picks a new path,
 * and OK requires a valid name.
 */
using System.Windows.Forms;

using IO = System.IO;

/// <summary>
/// Диалог установки данных, связанных с именем.
/// </summary>
class SetNextData: SetNextName
{
    protected string savePath;

    public SetNextData(): base("SaveData") {}

    public string SavePath
    { get { return Paths.RenameFile(savePath, NextText); }
      // Setting the path stores it whole but shows only its name, so reading SavePath back applies
      // any edit of the name.
      set { NextText = IO.Path.GetFileNameWithoutExtension(savePath = value); } }

    protected override void CreateControls() { base.CreateControls(); SetBrowseButton(nextItem); }

    protected override void OnBrowseClick()
    {
        // An empty result leaves the stored path unchanged.
        string path = MainBase.GetSaveDBasePath(ref savePath); if (!Common.IsEmpty(path)) SavePath = path;
    }

    protected override bool ProceedOK()
    {
        if (!Paths.IsValidName(NextText)) control = nextItem;
        return base.ProceedOK();
    }
}
