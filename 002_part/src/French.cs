/// <summary>
/// Holds the program's French user-facing text as public static fields: the caption, message texts,
/// file-dialog filter names, button captions and tooltips. The suffixes after Control_ and
/// ToolTip_, such as ToPrev or BoxAll, match the control names that Registered passes to
/// MainForm.SetControl. The "Shift -" part of a tooltip names the other action taken while Shift is
/// held.
/// </summary>
static class French
{
    public static string Copied = "On est copié";
    public static string NewFile = "Ouvrir le fichier";
    public static string Caption = "Media Info";
    public static string FindDll = "MediaInfo.dll n'est pas trouvé";
    /// <summary>
    /// The {0} placeholder is filled through string.Format, and the \n in CannotMake splits that
    /// message over two lines.
    /// </summary>
    public static string Associated = "On est accompli pour : {0}";
    public static string CannotMake = "On ne peut pas accomplir.\nUtilisez \"Run as administrator\"";
    public static string Filter_Video = "Les fichiers de vidéo";
    public static string Filter_Audio = "Les fichiers d'audio";
    public static string Filter_Files = "Tous les fichiers";
    public static string Filter_Media = "Media Info";
    public static string Control_ToPrev = "Rétablir";
    public static string Control_MakeIt = "Accomplir";
    public static string Control_Exit = "Fermer";
    public static string Control_Open = "Ouvrir";
    public static string Control_Copy = "Copier";
    public static string Control_Plus = "Changé";
    public static string Control_Wrap = "Couper";
    public static string ToolTip_ForAll = "Marquer toutes. Shift - Enlever";
    public static string ToolTip_BoxAll = "Extensions séparées par virgule";
    public static string ToolTip_SetAll = "Remplir par extensions écrites";
    /// <summary>
    /// In Registered, Shift on ToPrev checks the listed extensions for which MainForm.Registered
    /// returns true. Shift on MakeIt saves the settings without associating and without showing a
    /// message.
    /// </summary>
    public static string ToolTip_ToPrev = "Rétablir les précédentes. Shift - Associées";
    public static string ToolTip_MakeIt = "Associer ou enlever. Shift - Garder";
    public static string ToolTip_Exit = "Fermer le programme (Alt-F4). Shift - Relancer";
    public static string ToolTip_Open = "Ouvrir le fichier pour info (Ctrl-O). Shift - Associer";
    public static string ToolTip_Copy = "Copier au lieu de l'échange (Ctrl-C). Shift - Html";
    public static string ToolTip_Wrap = "Les lignes longues à la ligne suivante (Alt-W)";
    public static string ToolTip_Plus = "Changer le texte original du Media Info (Alt-M)";
}
