/*
 * Renames a video file. While BaseForm.hasControl is set, key shortcuts fill the new name: R
 * copies the old name, V and F build a name from the database, Shift with F takes the film title,
 * and Y adds the year.
 */
using System.Windows.Forms;

using IO = System.IO;

/// <summary>
/// Диалог установки имени файла видеозаписи.
/// </summary>
class SetFileName: SetNextName
{
    public int FilmID;

    public SetFileName() : base("FileName") {}

    protected override bool ProcessKey(Keys keyCode)
    {
        VideoDatabase db = Database.VDatabase; int filmID = FilmID;
        bool fileName = keyCode == Keys.R, videoName =  keyCode == Keys.V, filmName = keyCode == Keys.F;
        bool yearName = keyCode == Keys.Y;

        if (BaseForm.hasControl && (fileName || videoName || filmName || yearName))
        {
            if (yearName)
            { string name = NextText; if (!Common.HasIn(name, '(')) NextText = db.GetWithYear(name, filmID, null); }
            else NextText = fileName ? ItemText :
                BaseForm.hasShift && filmName && filmID != 0 ? db.GetFilmTitle(filmID) :
                    db.GetVideoName(ItemText, videoName ? 0 : filmID);
            return true;
        }
        return base.ProcessKey(keyCode);
    }
}
