using System;
using System.Windows.Forms;

/// <summary>
/// Texts of the interface in the current language, read by name from the public static fields of
/// StringsRussian, StringsEnglish or StringsFrench.
/// </summary>
internal static class Strings
{
    /// <summary>
    /// In the order of Ctrl-1, Ctrl-2, Ctrl-3; the names are also the keys of the QuickHelp texts.
    /// </summary>
    public static readonly string[] Languages = { "Russian", "English", "French" };
    private static readonly Type[] tables = { typeof(StringsRussian), typeof(StringsEnglish), typeof(StringsFrench) };
    private static string language = "English";
    private static Type table = typeof(StringsEnglish);

    /// <summary>
    /// A name that is not one of Languages (say, a culture name from the first start) gives English.
    /// </summary>
    public static string Language {
        get { return language; }
        set {
            int index = Array.IndexOf(Languages, value);
            if (index < 0) {
                index = 1;
            }
            language = Languages[index];
            table = tables[index];
        }
    }

    public static object GetField(string name) {
        return Common.IsEmpty(name) ? null : Reflected.GetField(table, name);
    }

    /// <summary>
    /// Text that is no key (a path, a ready message) comes back as it is.
    /// </summary>
    public static string GetString(string name) {
        string text = GetField(name) as string;
        return text != null ? text : name;
    }

    public static string GetString(string name, object item) {
        return string.Format(GetString(name), item);
    }

    public static string GetString(string name, object item1, object item2) {
        return string.Format(GetString(name), item1, item2);
    }

    public static string GetShownTip(string tip) {
        if (Common.IsEmpty(tip)) {
            return null;
        }
        // Without visual styles the tip gets a margin on each side.
        if (Program.PrevWindows || !Application.RenderWithVisualStyles) {
            tip = " " + tip + " ";
        }
        return tip;
    }

    /// <summary>
    /// Gives each named control (children first) the text under its name; a QuickHelp then fills
    /// its caption and help text.
    /// </summary>
    public static void AssignStrings(Control control) {
        foreach (Control child in control.Controls) {
            AssignStrings(child);
        }
        string text = GetField(control.Name) as string;
        if (text != null) {
            control.Text = text;
        }
        QuickHelp quickHelp = control as QuickHelp;
        if (quickHelp != null) {
            quickHelp.ApplyLanguage();
        }
    }
}

/// <summary>
/// A column caption: the name of a string, shown in the current language.
/// </summary>
internal class Name
{
    private string name;

    private Name(string name) {
        this.name = name;
    }

    public static explicit operator Name(string name) {
        return new Name(name);
    }

    public override string ToString() {
        return Strings.GetString(name);
    }
}
