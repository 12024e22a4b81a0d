/*
 * Looks up localized text by section and name for controls, captions, tool tips, messages and menu
 * items, and applies it to live controls. ApplyLanguage walks a control tree and resolves each
 * control's text and tip through GetControlItems and the tool-tip helpers. It then hands off to
 * context menus, main menus and any ApplyLanguage method the control defines. Language and
 * SetLanguage choose the language by swapping the statics every lookup reads, and calls with
 * origin set read with AppConfig.NewLegends switched off.
 */
using System;
using System.Windows.Forms;

public class Strings: FileStrings {
    public static string LastName(Menu item) {
        return LastName(item.Name);
    }

    public static string GetText(string name) {
        return GetValue("Controls", name);
    }

    public static string GetCaption(string name) {
        return GetValue("Captions", name);
    }

    public static string GetToolTip(string name) {
        return GetValue("ToolTips", name);
    }

    public static string GetMessage(string name) {
        return GetValue("Messages", name);
    }

    public static string GetForInfo(string name) {
        return GetValue("InfoItem", name);
    }

    public static string GetItemText(string name) {
        return GetValue("ItemText", name);
    }

    public static string GetListHead(string name) {
        return GetValue("LHeaders", name);
    }

    /// <summary>
    /// bool.ToString yields "True" or "False", which are looked up under ItemText so flags appear
    /// as words; any other value passes through unchanged.
    /// </summary>
    public static object GetItem(object item) {
        if (item is bool)
            return GetItemText(item.ToString());
        return item;
    }

    public static string GetMessage(string name, object item) {
        return GetMessage(name, item, null);
    }

    public static string GetForInfo(string name, object item) {
        return GetForInfo(name, item, null);
    }

    public static string GetToolTip(string name, object item1, object item2) {
        return String.Format(GetToolTip(name), item1, item2);
    }

    public static string GetMessage(string name, object item1, object item2) {
        return GetMessage(name, item1, item2, null);
    }

    public static string GetForInfo(string name, object item1, object item2) {
        return String.Format(GetForInfo(name), GetItem(item1), GetItem(item2));
    }

    public static string GetMessage(string name, object item1, object item2, object item3) {
        return String.Format(GetMessage(name), GetItem(item1), GetItem(item2), GetItem(item3));
    }

    public static void GetMenuItem(string name, out string itemText, out string helpText) {
        GetMenuItem(name, out itemText, out helpText, false);
    }

    /// <summary>
    /// When the full name has no value, the last name part is looked up under the names produced by
    /// BaseName and NextName in turn. The loop stops at the first non-empty value or when no parts
    /// remain, and the name reached is then split by SetItemPart.
    /// </summary>
    public static void GetMenuItem(string name, out string itemText, out string helpText, bool origin) {
        if (origin)
            SetToOriginal();
        string p = GetString(name);
        string n = LastName(name);
        while (Common.IsEmpty(p) && HasNameParts(name)) {
            p = GetValue(BaseName(name), n);
            name = NextName(name);
        }
        SetItemPart(name, p, out itemText, out helpText);
        if (origin)
            SetToDefault();
    }

    public static string GetToolTip(string name, bool origin) {
        if (origin)
            SetToOriginal();
        string t = GetToolTip(name);
        if (origin)
            SetToDefault();
        return t;
    }

    static ToolTip toolTip = Common.CreateToolTip();
    static bool newLegends = AppConfig.NewLegends;

    public static void SetToolTip(Control control) {
        if (control != null)
            SetToolTip(control, control.Name);
    }

    public static void SetToolTip(Control control, string name) {
        SetToolTipText(control, GetToolTip(name));
    }

    public static void SetToolTip(ToolTip toolTip, Control control, string name) {
        SetToolTipText(toolTip, control, GetToolTip(name));
    }

    public static void SetToolTipText(Control control, string text) {
        SetToolTipText(GetToolTip(control), control, text);
    }

    public static void SetToolTipText(ToolTip toolTip, Control control, string helpText) {
        if (toolTip == null || control == null)
            return;
        try {
            helpText = GetShownTip(helpText, false);
            toolTip.SetToolTip(control, helpText);
            // A label that is the Named part of a LineItem shares its tip with the item's Control,
            // so hovering either shows the same text.
            if (control is Label) {
                LineItem item = control.Parent as LineItem;
                if (item != null && control == item.Named)
                    toolTip.SetToolTip(item.Control, helpText);
            }
        } catch {}
    }

    public static ToolTip GetToolTip(Control control) {
        // The form's toolTip field is read by name through Reflected.GetField; when that yields no
        // ToolTip the shared static one is used.
        ToolTip toolTip = Reflected.GetField(control.FindForm(), "toolTip") as ToolTip;
        if (toolTip == null)
            return Strings.toolTip;
        return toolTip;
    }

    public static string GetToolTipText(Control control) {
        ToolTip toolTip = GetToolTip(control);
        string helpText = toolTip.GetToolTip(control);
        if (helpText == null && toolTip != Strings.toolTip)
            return Strings.toolTip.GetToolTip(control);
        return helpText;
    }

    public static string GetShownTip(string helpText, bool amper) {
        if (Common.IsEmpty(helpText))
            return null;
        // Collapsing first and then doubling keeps already escaped text from being doubled twice:
        // "A && B & C" becomes "A & B & C" and then "A && B && C".
        if (amper)
            helpText = helpText.Replace("&&", "&").Replace("&", "&&");
        // With older Windows or without visual styles the text is wrapped in spaces by
        // Common.Enclose, line by line when it has several lines.
        if (Program.PrevWindows || !Application.RenderWithVisualStyles) {
            if (!Common.HasIn(helpText, '\n'))
                helpText = Common.Enclose(helpText, ' ');
            else {
                string[] lines = InName.Lines(helpText);
                for (int i = lines.Length - 1; i >= 0; i --)
                    lines[i] = Common.Enclose(lines[i], ' ');
                helpText = Common.ToString(lines);
            }
        }
        return helpText;
    }

    public static void SetCaption(Form form, object next) {
        form.Text = Common.ForName(GetCaption(form.Name), next);
    }

    public static void ApplyLanguage(Control control, ToolTip toolTip) {
        ApplyLanguage(control, toolTip, null);
    }

    public static void ApplyLanguage(Control control, ToolTip toolTip, string parentName) {
        if (!Common.IsValid(control))
            return;
        if (Common.IsEmpty(parentName))
            parentName = GetFullParentName(control);
        if (toolTip == null)
            toolTip = GetToolTip(control);
        string name = control.Name;
        // With no language loaded yet, assigning null makes the Language setter pick the user's
        // language or fall back to English.
        if (Common.IsEmpty(SettingsName))
            Language = null;
        // Children are handled before the control itself, each with this control's name joined to
        // the parent path so that their keys are qualified by where they sit.
        foreach (Control c in control.Controls)
            ApplyLanguage(c, toolTip, LastName(parentName, name));
        string itemText, helpText;
        bool form = GetControlItems(control, parentName, out itemText, out helpText, false);
        if (!Common.IsEmpty(name)) {
            if (Common.IsEmpty(helpText))
                helpText = GetToolTip(name);
            // Tips containing a {0} placeholder are format templates that need arguments, so they
            // are not set here.
            if (!Common.IsEmpty(helpText) && !Common.HasInString(helpText, "{0}"))
                SetToolTipText(toolTip, control, helpText);
            // Text is not overwritten on text boxes and list controls, where Text holds the user's
            // content or selection; a failing assignment is ignored.
            if (!Common.IsEmpty(itemText) && !(control is TextBoxBase)
              && !(control is ListControl))
                try {
                    control.Text = itemText;
                } catch {}
        }
        ContextMenuEx menu = control.ContextMenu as ContextMenuEx;
        if (menu != null)
            menu.ApplyLanguage();
        if (form) {
            MainMenuEx mainMenu = ((Form) control).Menu as MainMenuEx;
            if (mainMenu != null)
                mainMenu.ApplyLanguage();
        }
        Reflected.Invoke(control, "ApplyLanguage");
    }

    private static void SetToDefault() {
        AppConfig.NewLegends = newLegends;
    }

    /// <summary>
    /// Saves the current NewLegends value into newLegends before clearing it, so SetToDefault can
    /// restore it; each call must be followed by SetToDefault before another SetToOriginal.
    /// </summary>
    private static void SetToOriginal() {
        newLegends = AppConfig.NewLegends;
        AppConfig.NewLegends = false;
    }

    /// <summary>
    /// Forms take their text from the Captions section, with a leading space under older Windows,
    /// and get no help text. Other controls read the Controls section keyed by parent path and
    /// name. The return value only says whether the control is a Form, even when no text was found.
    /// </summary>
    public static bool GetControlItems(Control control, string parentName, out string itemText, out string helpText, bool origin) {
        string name = control.Name;
        bool form = control is Form;
        itemText = null;
        helpText = null;
        if (!Common.IsEmpty(name)) {
            if (origin)
                SetToOriginal();
            string p = form? GetCaption(name): GetValue("Controls", parentName, name);
            if (!Common.IsEmpty(p))
                if (form)
                    itemText = (Program.PrevWindows? " ": null) + p;
                else
                    SetItemPart(name, p, out itemText, out helpText);
            if (origin)
                SetToDefault();
        }
        return form;
    }

    public static string GetFullParentName(Control control) {
        string name = null;
        // Parents are visited from nearest to outermost, and each is combined by BaseName with the
        // name built so far; a control without a parent yields null.
        for (Control p = control.Parent; p != null; p = p.Parent)
            name = BaseName(p.Name, name);
        return name;
    }

    public static void ChangeName(Control control, string name) {
        ChangeName(control, name, null);
    }

    public static void ChangeName(Control control, string name, ToolTip toolTip) {
        if (control != null && control.Name != name) {
            control.Name = name;
            ApplyLanguage(control, toolTip);
        }
    }

    public static string Language {
        get { return SettingsName; }
        // An empty value tries the user's language, then the user's language name, then English,
        // stopping at the first that loads.
        set {
            if (!Common.IsEmpty(value))
                SetLanguage(value, false);
            else
                if (!SetLanguage(Common.UserLanguage, false)
                  && !SetLanguage(Common.UserLanguageName, false))
                    SetLanguage("English", false);
        }
    }

    public static bool RefreshCurrent() {
        return SetLanguage(Language, true);
    }

    public static bool SetLanguage(string langName, bool refresh) {
        // Reselecting the current language does nothing unless refresh is set, which
        // RefreshCurrent uses to reload it.
        if (langName == Strings.SettingsName && !refresh)
            return true;
        Language lang = Languages.GetLanguage(langName, refresh);
        // An unknown language leaves all current settings untouched; otherwise the four statics
        // are updated together so that lookups see one consistent language.
        if (lang == null)
            return false;
        FileStrings.Settings = lang;
        FileStrings.SettingsName = langName;
        BaseStrings.SettingsNext = lang.Next;
        FileStrings.language = lang;
        return true;
    }
}
