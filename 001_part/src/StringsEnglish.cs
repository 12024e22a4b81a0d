/*
 * Holds the English interface text as public static string fields: captions, status and dialog
 * messages, menu item names and the help lines shown as their tooltips. The fields are plain
 * mutable statics rather than constants, so other code reads them directly and can overwrite them
 * at run time. Several entries are composite format strings whose {0}, {1} and {2} placeholders
 * must get matching arguments from string.Format.
 */
using System.Windows.Forms;
// String resources for other modes

static class StringsEnglish
{
    /// <summary>
    /// Words shown for boolean values, Yes and No, instead of True and False.
    /// </summary>
    public static string True = "Yes";
    public static string False = "No";
    public static string Apply = "Apply";
    public static string Reset = "Reset";

    public static string Close = "Close";

    public static string Name = "Name";
    public static string Value = "Value";
    public static string Comments = "Comments";

    /// <summary>
    /// The leading and trailing spaces are part of the caption.
    /// </summary>
    public static string InfoBox = " Info ";
    public static string QuickHelp = "Quick help";
    public static string HelpSite = "Visit site";
    public static string HelpMail = "Write letter";

    /// <summary>
    /// Needs three format arguments, and each \n starts a new line, giving three lines in the info
    /// box.
    /// </summary>
    public static string InfoText = "AppSettings v. {0}\nCopyright © {1}\nEstonia. Tallinn. {2}";

    public static string Info = "Info";
    /// <summary>
    /// Takes one argument, shown in quotes; \n puts the save question on its own line.
    /// </summary>
    public static string Modified = "Values from '{0}' are modified.\nSave values?";
    public static string IsSetTo = "(Chosen: '{0}')";
    public static string SaveNew = "save 'new' values";
    public static string SaveOld = "save 'old' values";

    /// <summary>
    /// Current, Changed, Applied and LastPath each take one {0} argument, while IsChanged takes
    /// none.
    /// </summary>
    public static string Current = "Current: {0}";
    public static string IsChanged = "Done";
    public static string Changed = "Changed: {0}";
    public static string Applied = "Applied: {0}";
    /// <summary>
    /// Takes two arguments in the order shown: the text that failed and what it was checked as.
    /// </summary>
    public static string Validate = "Cannot validate '{0}' as '{1}'";
    public static string LastPath = "Last path: {0}";
    public static string InEditing = "Cannot apply while in editing";
    /// <summary>
    /// Takes one argument, shown in quotes; the text says the file is expected to be XML with an
    /// appSettings section.
    /// </summary>
    public static string CantRead = "Cannot read: '{0}' as xml file with <appSettings>";

    /// <summary>
    /// Tooltips for the Apply and Reset buttons when a font is being chosen.
    /// </summary>
    public static string Tip_Apply = "Apply selected font";
    public static string Tip_Reset = "Reset to current font";

    // Global items

    public static string[] ToolTips = new string[] { 
        /* 0 */ "Open file (Ctrl + O)", "Save file (Ctrl + S)", "Save file as … (Ctrl-Shift + S)", "Save copy as … (Shift + F12)", ""
        /* 5 */, "Save new (changed) items on exit (Ctrl + N)", "Restore current (Ctrl + R, Shift + Space)", "Restore all (Ctrl-Shift + R, Space)", "Apply current (Ctrl + A, Shift + Enter)", "Apply all (Ctrl-Shift + A, Enter)"
        /* A */, "Next changed (Ctrl + M)", ""
        /* C */, "Validate new (Ctrl + V)", "Color in one format (Ctrl-Shift + V)", "Color in html format (Ctrl + H)", ""
        /* G */, "Colors panel (Ctrl + C)", "Fonts panel (Ctrl + F)", "Set columns width (Ctrl + W)", ""
        /* K */, "Quick help (F1)", "Exit (Alt + F4)" };

    public static string OpenFile = "Open file";
    public static string SaveFileAs = "Save file as";
    public static string SaveCopyAs = "Save copy as";


    /// <summary>
    /// Uses the file dialog Filter format of description|pattern pairs, so a FilterIndex of 1
    /// selects the Config pair.
    /// </summary>
    public static string FileFilter = "Config|*.config|All files|*.*";


    /// <summary>
    /// Captions for the interface language menu; each language has a matching Help_ line below.
    /// </summary>
    public static string Language = "Interface";
    public static string Russian = "Russian";
    public static string English = "English";
    public static string French = "French";

   /// <summary>
   /// Option labels that share their names with Config fields; their tooltips are the Help_ strings
   /// further down.
   /// </summary>
   public static string SetValuesFont = "Own value font";
    public static string AlternativeFont = "Alternative font";
    public static string AddComments = "Comments in";
    public static string StartSpaces = "Start spaces";
    public static string EndSpaces = "End spaces";
    public static string CopyColors = "Copy colors";
    public static string SendValues = "Send values";
    public static string OnlyInInner = "Only for inner";
    public static string ForFontsAlso = "For fonts also";

    /// <summary>
    /// The ellipsis here is one … character, not three dots.
    /// </summary>
    public static string Help_Goodwill = "Goodwill sign … - visit the place";
    public static string VisitSite = "Open the site";
    public static string Goodwill = "Goodwill sign";
    public static string WriteLetter = "Write a letter to";

    public static string OpenSettings = "Open 'Settings'";
    public static string OpenReadMe = "Open 'Read Me'";
    public static string CloseProgram = "Close 'AppSettings'";

    // Tooltip

    public static string Help_SetValuesFont = "Set own font for value items (symbols) (Alt-V, Ctrl-Shift-C reset for current)";
    public static string Help_AlternativeFont = "Use for list view items alternative font (Alt-A)";
    public static string Help_AddComments = "Add item comments in the status line";
    public static string Help_StartSpaces = "Trim starting spaces if original does not have them";
    public static string Help_EndSpaces = "Trim ending spaces if original does not have them";
    public static string Help_SendValues = "Try to change values in the target programs, send messages (Alt-P)";
    public static string Help_OnlyInInner = "Try to change values only in the programs from inner list (Alt-I)";
    public static string Help_ForFontsAlso = "Try to change values also if config file ends with -LF, -SF (Alt-O)";
    public static string Help_CopyColors = "Copy colors to clipboard on one click in color panel";

    public static string Help_WriteLetter = "Write a letter to author";
    public static string Help_VisitSite = "Open author's website";

    /// <summary>
    /// Key names in parentheses are display text only.
    /// </summary>
    public static string Help_OpenSettings = "Open this application .config file (Shift-F2). Ctrl - Folder with .cfg";
    public static string Help_OpenReadMe = "Open localized 'Read Me' file (Ctrl|Shift-F1)";
    public static string Help_CloseProgram = "Close 'AppSettings' - exit this program (Alt-F4)";

    /// <summary>
    /// Tooltips for the language menu; the Ctrl-1, Ctrl-2 and Ctrl-3 order matches Russian, English
    /// and French.
    /// </summary>
    public static string Help_Language = "Interface language";
    public static string Help_Russian = "Russian interface (Ctrl-1)";
    public static string Help_English = "English interface (Ctrl-2)";
    public static string Help_French = "French interface (Ctrl-3)";
}
