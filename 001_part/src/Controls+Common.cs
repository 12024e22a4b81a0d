/*
 * Supports in-place editing of named values in a list: hidden editor controls, a toolbar and
 * status bar, registry string storage, a list-view sorter, reflection helpers, French interface
 * texts, and layout and caption utilities. The static Editors class holds the one active editor.
 * Each editor registers itself when constructed, StartEditing shows it, and key or focus events
 * end it, raising Accepted when the value is taken. InPlaceEditBox adds a browse button that opens
 * a shared font, color or folder dialog, picked by the last Set…Editor call.
 * Common.ModifyForFilePath loads a table of text replacements that ModifyName then applies when it
 * turns identifiers into readable captions.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Configuration;
using Microsoft.Win32;

using Thread = System.Threading.Thread;
using Settings = System.Configuration.ClientSettingsSection;

#pragma warning disable 1591

/// <summary>
/// Keeps the state of a single editing session in static fields, so only one editor in the program
/// can be open at a time.
/// </summary>
internal static class Editors
{
    /// <summary>
    /// Set once a session has ended by accept or cancel, so a focus loss that follows does not
    /// raise Accepted a second time.
    /// </summary>
    private static bool isEnded;
    /// <summary>
    /// Stays false until the first key release in a session, so that release can never accept the
    /// edit.
    /// </summary>
    private static bool isEdited;
    private static Control control;
    private static Control focused;

    /// <summary>
    /// While true, losing focus leaves the session open.
    /// </summary>
    public static bool KeepInEdit;

    /// <summary>
    /// Raised on Shift+Escape with the editor as sender; the session stays open.
    /// </summary>
    public static EventHandler Previous;

    /// <summary>
    /// Raised with the editor as sender just before it is hidden, and only when the session ends
    /// with acceptance.
    /// </summary>
    public static EventHandler Accepted;

    /// <summary>
    /// A composite editor such as InPlaceEditBox has its text box as its first child, so focus and
    /// key handling go to that child; a control with no children handles them itself.
    /// </summary>
    private static Control GetFocusControl(Control control) {
        return control.HasChildren ? control.Controls[0] : control;
    }

    /// <summary>
    /// Called from the constructor of each in-place editor here, so every editor starts hidden with
    /// its key and focus events already hooked.
    /// </summary>
    public static void AddToEditors(Control control) {
        control.Visible = false;
        control = GetFocusControl(control);
        control.KeyUp += new KeyEventHandler(Control_KeyUp);
        control.LostFocus += new EventHandler(Control_LostFocus);
        // When the focus control itself has a button as its second child, that button's focus loss
        // goes to the same handler.
        if (control.Controls.Count > 1 && control.Controls[1] is Button) {
            control.Controls[1].LostFocus += new EventHandler(Control_LostFocus);
        }
    }

    /// <summary>
    /// Any open session is closed first without raising Accepted, and then the flags are reset for
    /// the new one.
    /// </summary>
    public static void StartEditing(Control control) {
        EndEditing();
        Editors.isEnded = false;
        Editors.isEdited = false;
        control.Visible = true;
        Editors.control = control;
        // The editor may sit beside the edited control, so the one that had the focus takes it back.
        focused = control.FindForm().ActiveControl;
        // Focus goes to the inner text box of a composite editor rather than to its container.
        GetFocusControl(control).Focus();
    }

    /// <summary>
    /// A session is open while the last started editor is visible, so hiding the editor is what
    /// closes it.
    /// </summary>
    public static bool InEditing {
        get { return control != null && control.Visible; }
    }

    /// <summary>
    /// Ends the session only when focus has left the whole editor, not when it moves between the
    /// editor's own children; AcceptOnLeave decides whether leaving counts as accept or cancel.
    /// </summary>
    private static void Control_LostFocus(object sender, EventArgs ea) {
        if (InEditing && !KeepInEdit) {
            if (!control.ContainsFocus) {
                EndEditing(!isEnded && AcceptOnLeave);
            }
        }
    }

    /// <summary>
    /// Return accepts only from the second key release of a session onward. Escape cancels, while
    /// Shift+Escape raises Previous and keeps editing. isEdited is set after the checks, so the
    /// first release only arms Return.
    /// </summary>
    private static void Control_KeyUp(object sender, KeyEventArgs ea) {
        Keys code = ea.KeyCode;
        if (code == Keys.Return && isEdited) {
            AcceptEditing();
        }
        if (code == Keys.Escape) {
            if (ea.Modifiers == Keys.Shift) {
                RestoreItem();
            } else {
                CancelEditing();
            }
        }
        isEdited = true;
    }

    public static void AcceptEditing() {
        EndEditing(true);
    }

    public static void CancelEditing() {
        EndEditing(false);
    }

    /// <summary>
    /// isEnded is set before Accepted is raised. If a handler moves the focus, the LostFocus that
    /// follows then calls EndEditing(false), which only hides the editor and does not accept again.
    /// </summary>
    private static void EndEditing(bool accept) {
        if (InEditing) {
            isEnded = true;
            if (accept && Accepted != null) {
                Accepted(control, EventArgs.Empty);
            }
            EndEditing();
        }
    }

    private static void RestoreItem() {
        if (Previous != null) {
            Previous(control, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Closes the session without raising Accepted. Focus returns to the control recorded by
    /// StartEditing, or to the editor's parent when none was recorded.
    /// </summary>
    public static void EndEditing() {
        if (InEditing) {
            // Hidden before the edited control takes focus, so the LostFocus that follows finds
            // InEditing false and does nothing.
            control.Visible = false;
            (focused != null ? focused : control.Parent).Focus();
        }
    }

    /// <summary>
    /// Whether a session ended by losing focus is accepted (the default) or cancelled.
    /// </summary>
    public static bool AcceptOnLeave = true;
}

internal class InPlaceTextBox : TextBox
{
    public InPlaceTextBox() {
        Editors.AddToEditors(this);
    }
}

/// <summary>
/// DropDownList style lets the user pick only listed items and not type free text.
/// </summary>
internal class InPlaceListBox : ComboBox
{
    public InPlaceListBox() {
        this.DropDownStyle = ComboBoxStyle.DropDownList;
        Editors.AddToEditors(this);
    }
}

internal class InPlaceOneFrom : InPlaceListBox
{
    public InPlaceOneFrom() { }

    /// <summary>
    /// Every space is removed before splitting on commas, so "Red, Dark Blue" gives the items "Red"
    /// and "DarkBlue".
    /// </summary>
    public string ItemList {
        set {
            ComboBox.ObjectCollection items = this.Items;
            items.Clear();
            items.AddRange(value.Replace(" ", "").Split(','));
        }
    }
}

internal class InPlaceBoolean : InPlaceListBox
{
    public InPlaceBoolean() {
        // These are fixed invariant texts, not the localized True and False strings.
        this.Items.Add("True");
        this.Items.Add("False");
    }
}

/// <summary>
/// A borderless text box and a push button inside one bordered control. The button runs ClickButton
/// when it is set, and otherwise opens the dialog chosen by the static editor field.
/// </summary>
internal class InPlaceEditBox : UserControl
{
    [DllImport("User32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Static, so the last Set…Editor call on any instance decides which dialog the button of every
    /// instance opens.
    /// </summary>
    private static object editor;
    private static FontDialog fontDialog = new FontDialog();
    private static ColorDialog colorDialog = new ColorDialog();
    private static FolderBrowserDialog folderDialog = new FolderBrowserDialog();

    static InPlaceEditBox() {
        colorDialog.AnyColor = true;
        colorDialog.FullOpen = true;
    }

    /// <summary>
    /// ChangedText runs on every change of the inner text. ClickButton, when set, replaces the
    /// built-in dialog handling completely.
    /// </summary>
    public ThreadStart ChangedText;
    public ThreadStart ClickButton;

    private TextBox textBox;

    /// <summary>
    /// The text box is added first and fills whatever space the top strip and the right-docked
    /// button leave free.
    /// </summary>
    public InPlaceEditBox(string buttonText) {
        TabStop = false;

        textBox = new TextBox();
        textBox.Parent = this;
        textBox.AutoSize = false;
        textBox.Dock = DockStyle.Fill;
        textBox.BorderStyle = BorderStyle.None;
        BorderStyle = BorderStyle.FixedSingle;

        // A button text of ">" selects a different height for the padding strip.
        bool is2 = buttonText == ">";

        Control bar = new Control();
        bar.Dock = DockStyle.Top;
        bar.Enabled = false;
        bar.Parent = this;
        // Strip height is 2 for ">" and 1 otherwise when Program.PrevWindows is set. Without it,
        // the height is 1 for ">" with LargeFonts and 3 in every other case, so "..." on a current
        // system gets a 3-pixel strip.
        bar.Height = Program.PrevWindows ? (is2 ? 2 : 1) :
            Program.LargeFonts && is2 ? 1 : 3;
        // The strip and the control take the text box's back color, so the padding looks like part
        // of the field.
        BackColor = bar.BackColor = textBox.BackColor;

        Button button = new Button();
        button.Parent = this;
        button.Text = buttonText;
        button.Dock = DockStyle.Right;
        button.FlatStyle = FlatStyle.System;
        button.Click += new EventHandler(Button_Click);
        // The button is its measured text width plus 8 pixels; a text measuring 12 pixels gives a
        // 20-pixel button.
        button.Width = Common.GetStringWidth(button, buttonText) + 8;

        textBox.TextChanged += new EventHandler(TextBox_TextChanged);
        // Registered as a whole, so the text box, being its first child, receives the key and
        // focus handling.
        Editors.AddToEditors(this);
    }

    public void SetFontEditor() {
        editor = fontDialog;
    }

    public void SetColorEditor() {
        editor = colorDialog;
    }

    public void SetFolderEditor() {
        editor = folderDialog;
    }

    public override string Text {
        get { return textBox.Text; }
        set { textBox.Text = value; }
    }

    private void TextBox_TextChanged(object sender, EventArgs ea) {
        if (ChangedText != null) {
            ChangedText();
        }
    }

    /// <summary>
    /// Hides Control.Focus so that callers focus the inner text box.
    /// </summary>
    public new bool Focus() {
        return textBox.Focus();
    }

    /// <summary>
    /// After the dialog, focus goes back to the text box so the editing session stays in this
    /// editor.
    /// </summary>
    private void Button_Click(object sender, EventArgs ea) {
        if (ClickButton != null) {
            ClickButton();
            return;
        }

        string str = this.Text;
        FontDialog fntd = fontDialog;
        ColorDialog cold = colorDialog;
        FolderBrowserDialog fold = folderDialog;

        if (editor == fntd) {
            // The current text is parsed as the starting font, and an accepted font is written
            // back in DataTypes text form.
            fntd.Font = DataTypes.ParseFont(str);
            if (fntd.ShowDialog() == DialogResult.OK) {
                Text = DataTypes.ToString(fntd.Font);
            }
        } else if (editor == cold) {
            // Shift+click writes "Transparent" without opening the dialog.
            if (Common.IsShift) {
                Text = "Transparent";
            } else {
                cold.CustomColors = Program.CustomColors;
                // When the current text does not parse, the dialog keeps the color it showed last.
                try {
                    cold.Color = DataTypes.ParseColor(str);
                } catch { }
                if (cold.ShowDialog() == DialogResult.OK) {
                    Text = DataTypes.ToString(cold.Color);
                }
                // Custom colors are saved back even when the dialog is cancelled.
                Program.CustomColors = cold.CustomColors;
            }
        } else if (editor == fold) {
            // The start folder is the current text resolved against the folder of
            // Program.FilePath, and the same path goes to Strings.GetString with the "Current" key
            // for the dialog description.
            fold.Description = Strings.GetString("Current", fold.SelectedPath = Paths.Combine(
                Path.GetDirectoryName(Program.FilePath), str));
            if (fold.ShowDialog() == DialogResult.OK) {
                // The result is made relative when the old text began with "." or
                // AppSettings.RelativePaths is set, and kept absolute otherwise.
                Text = str.StartsWith(".") || AppSettings.RelativePaths ?
                    ListViewPlus.GetRelativePath(fold.SelectedPath) : fold.SelectedPath;
            }
        }
        Focus();
    }

    protected override void OnLoad(EventArgs ea) {
        base.OnLoad(ea);
        SendMessage(textBox.Handle, 0xD3, (IntPtr)1, (IntPtr)3);
    }
}

/// <summary>
/// ButtonNames, ShowButtons and ShowAsCheck must be assigned before CreateButtons runs, because it
/// reads all three.
/// </summary>
internal class ToolBarEx : ToolBar
{
    /// <summary>
    /// Blank entries mark separators. Every other entry indexes ShowButtons, ShowAsCheck and the
    /// image strip by its position among the non-blank names.
    /// </summary>
    public string[] ButtonNames;
    public bool[] ShowButtons;
    public bool[] ShowAsCheck;

    public ToolBarEx() {
        Bitmap bm = Images.GetBitmap("ToolbarNew");
        ImageList il = new ImageList();
        int height, old;
        height = old = bm.Height;

        // The top-left pixel of the strip is taken as the background and the transparent color.
        Color clr = bm.GetPixel(0, 0);
        // Each image is padded by d pixels above and below, so a 16-pixel strip becomes 20 pixels
        // high when d is 2.
        int d = Program.PrevWindows ? 1 : 2;
        height += d * 2;
        Bitmap bmNew = new Bitmap(bm.Width, height, bm.PixelFormat);
        Graphics gs = Graphics.FromImage(bmNew);
        gs.Clear(clr);
        gs.DrawImage(bm, 0, d);
        gs.Dispose();
        bm = bmNew;

        // Each image is as wide as the original strip height, so a strip 16 high and 160 wide
        // yields ten 16×20 images.
        il.ImageSize = new Size(old, height);
        il.ColorDepth = ColorDepth.Depth32Bit;
        il.TransparentColor = clr;
        il.Images.AddStrip(bm);

        this.Appearance = ToolBarAppearance.Flat;
        this.Wrappable = false;
        this.Divider = false;
        this.ImageList = il;
        this.AutoSize = false;
        // The bar is 11 pixels taller than the padded images: 20-pixel images give a 31-pixel bar.
        this.Height = height + 10 + 1;
    }

    /// <summary>
    /// counter grows with each visible button and each separator, and min records counter at the
    /// last separator. A blank entry is styled as a separator only if a visible button came after
    /// the previous one. For "Open", "", "", "Save" all shown, the first blank becomes a separator
    /// and the second gets no separator style; a leading blank never does.
    /// </summary>
    public void CreateButtons() {
        int index, counter, min;
        index = counter = min = 0;

        string[] names = this.ButtonNames;
        foreach (string name in names) {
            ToolBarButton tbb = new ToolBarButton();
            if (Common.IsEmpty(name)) {
                if (min != counter) {
                    min = ++counter;
                    tbb.Style = ToolBarButtonStyle.Separator;
                }
            } else {
                tbb.Tag = name;
                tbb.ImageIndex = index;
                if (ShowAsCheck[index]) {
                    tbb.Style = ToolBarButtonStyle.ToggleButton;
                }
                // A hidden button still uses an image index, so later names keep their positions,
                // but it does not advance counter.
                if (ShowButtons != null && !ShowButtons[index]) {
                    tbb.Visible = false;
                } else {
                    ++counter;
                }
                ++index;
            }
            Buttons.Add(tbb);
        }
    }

    /// <summary>
    /// Sets the pushed state of every button whose Tag equals the name.
    /// </summary>
    public void SetPushed(string name, bool pushed) {
        IEnumerator enm = this.Buttons.GetEnumerator();
        while (enm.MoveNext()) {
            ToolBarButton button = (ToolBarButton)enm.Current;
            if (name == (string)button.Tag) {
                button.Pushed = pushed;
            }
        }
    }
}

/// <summary>
/// Five named panels: "Text" stretches to fill the bar, and the rest size to their content and are
/// centered.
/// </summary>
internal class StatusBarEx : StatusBar
{
    public StatusBarEx() {
        ShowPanels = true;
        SizingGrip = false;
        AddPanel("Text");
        AddPanel("Plus");
        AddPanel("Info");
        AddPanel("Time");
        AddPanel("Date");
    }

    public override string Text {
        set {
            // A leading space keeps the text off the bar's edge.
            Panels["Text"].Text = " " + value;
        }
    }

    public string Info {
        set {
            Panels["Info"].Text = value;
        }
    }

    public string Plus {
        set {
            Panels["Plus"].Text = value;
        }
    }

    /// <summary>
    /// Starts at -1 so the first UpdateDate always writes the date and time. Later calls rewrite
    /// them only when the minute changes, so frequent calls cost little.
    /// </summary>
    private int minute = -1;

    public void UpdateDate() {
        DateTime dt = DateTime.Now;
        int minute = dt.Minute;

        if (this.minute != minute) {
            Panels["Date"].Text = dt.ToLongDateString();
            Panels["Time"].Text = dt.ToShortTimeString();
            this.minute = minute;
        }
    }

    private void AddPanel(string name) {
        StatusBarPanel sbp = new StatusBarPanel();
        if (name == "Text") {
            sbp.AutoSize = StatusBarPanelAutoSize.Spring;
            sbp.BorderStyle = StatusBarPanelBorderStyle.None;
        } else {
            sbp.AutoSize = StatusBarPanelAutoSize.Contents;
            sbp.Alignment = HorizontalAlignment.Center;
        }
        Panels.Add(sbp);
        // The name set here is what the Panels[...] lookups in the setters use.
        sbp.Name = name;
    }
}

/// <summary>
/// Stores string values under one fixed key in the current user's registry hive.
/// </summary>
internal static class InRegistry
{
    private const string MyRegistryKey = "Software\\Alrotor'S.oftware\\AppSettings";

    /// <summary>
    /// CreateSubKey creates the key when it is missing. A null value deletes the entry, and only if
    /// it exists.
    /// </summary>
    public static void SetString(string name, string data) {
        RegistryKey key = Registry.CurrentUser.CreateSubKey(MyRegistryKey);
        if (data != null) {
            key.SetValue(name, data);
        } else {
            if (key.GetValue(name) != null) {
                key.DeleteValue(name);
            }
        }
        key.Close();
    }

    /// <summary>
    /// Returns null when the key or the value is missing. A stored value that is not a string makes
    /// the cast throw.
    /// </summary>
    public static string GetString(string name) {
        object value = null;
        RegistryKey key = Registry.CurrentUser.OpenSubKey(MyRegistryKey);
        if (key != null) {
            value = key.GetValue(name);
            key.Close();
        }
        return (string)value;
    }
}

/// <summary>
/// French interface texts: labels, format strings whose {0}, {1} and {2} placeholders are filled by
/// the caller, tooltips, dialog titles and help lines.
/// </summary>
internal static class StringsFrench
{
    public static string
        True = "Oui",
        False = "Non",
        Apply = "Adapter",
        Reset = "Restaurer",
        Close = "Fermer",
        Name = "Nom",
        Value = "Valeur",
        Comments = "Annotation",
        InfoBox = " l'Info ",
        QuickHelp = "l'Info brève",
        HelpSite = "Ouvrir le site …",
        HelpMail = "Écrire la lettre …",
        InfoText = "AppSettings v. {0}\nCopyright © {1}\nEstonie. Tallinn. {2}",
        Info = "l'Info",
        Modified = "Les valeurs de ' {0} ' sont changées.\nGarder-les ?",
        IsSetTo = "(Est établi : '{0}')",
        SaveNew = "Garder les valeurs 'nouvelles' ",
        SaveOld = "Garder les valeurs 'vieux' ",
        Current = "Courant : {0}",
        IsChanged = "Est fait",
        Applied = "Est changé : {0}",
        Changed = "Des changements : {0}",
        Validate = "'{0}' ne convient pas pour la valeur du type '{1}'",
        CantRead = "On ne réussit pas à lire '{0}' comme xml-fichier avec <appSettings>",
        LastPath = "Le dernier : {0}",
        InEditing = "Fermez la fenêtre de l'édition",
        Font = "Caractères",
        Size = "Dimension",
        Color = "Couleur",
        Folder = "Dossier",
        Integer = "Entier",
        Boolean = "Logique",
        Single = "Le nombre réel",
        Tip_Apply = "Appliquer caractères choisies",
        Tip_Reset = "Restaurer caractères initiales";

    public static string[]
        ToolTips = new string[] {
            "Ouvrir le fichier (Ctrl + O)",
            "Garder le fichier (Ctrl + S)",
            "Garder le fichier comme … (Ctrl-Shift + S)",
            "Garder la copie comme … (Shift + F12)",
            "",
            "Garder les valeurs nouvelles à la sortie (Ctrl + N)",
            "Restaurer la valeur courante (Ctrl + R, Shift + Space)",
            "Restaurer tous (Ctrl-Shift + R, Space)",
            "Changer la courante (Ctrl + A, Shift + Enter)",
            "Changer tous (Ctrl-Shift + A, Enter)",
            "La changée suivante (Ctrl + M)",
            "",
            "Contrôler les valeurs (Ctrl + V)",
            "La couleur dans un format (Ctrl-Shift + V)",
            "La couleur dans format html (Ctrl + H)",
            "",
            "Montrer les Couleurs (Ctrl + C)",
            "Montrer les Caractères (Ctrl + F)",
            "Les nouveaux largeurs des colonnes (Ctrl + W)",
            "",
            "L'aide (F1)",
            "Sortir (Alt + F4)"
        };

    /// <summary>
    /// FileFilter follows the file-dialog filter format, alternating a description and a pattern
    /// separated by "|".
    /// </summary>
    public static string
        // Dialogs
        OpenFile = "Choisissez le fichier",
        SaveFileAs = "Garder le fichier",
        SaveCopyAs = "Garder la copie",
        FileFilter = "Les réglages - |*.config|Tous les fichiers|*.*",
        // Help-strings
        Language = "l'Interface",
        Russian = "Russe",
        English = "Anglais",
        French = "Français",
        SetValuesFont = "La police fixée",
        AlternativeFont = "La police alternative",
        AddComments = "Commentaires à l'info",
        StartSpaces = "Les espaces du début",
        EndSpaces = "Les espaces de la fin",
        SendValues = "Les nouvelles valeurs",
        OnlyInInner = "Seulement à la liste",
        ForFontsAlso = "Et pour la police",
        CopyColors = "Copier la couleur par …",
        VisitSite = "Visiter le site",
        Goodwill = "Signe de bon",
        WriteLetter = "Écrire la lettre",
        Help_Goodwill = "Signe de bon gré … - visiter la place",
        OpenSettings = "Ouvrir 'Settings'",
        OpenReadMe = "Ouvrir 'Read Me'",
        CloseProgram = "Fermer 'AppSettings'",
        Help_SetValuesFont = "Établir pour les valeurs (symboles) la police de caractères fixée (Alt-V)",
        Help_AlternativeFont = "Établir pour la liste (les éléments et le titre) la police alternative (Alt-A)",
        Help_AddComments = "Ajouter les commentaires des éléments dans la ligne de l'aide",
        Help_StartSpaces = "Enlever les espaces du début, si la signification originale ne les a pas",
        Help_EndSpaces = "Enlever les espaces de la fin, si la signification originale ne les a pas",
        Help_SendValues = "Tenter de changer les valeurs dans le programme de but, envoyer les messages (Alt-P)",
        Help_OnlyInInner = "Envoyer les messages sur le changement seulement aux programmes de la liste (Alt-I)",
        Help_ForFontsAlso = "Envoyer les messages sur le changement aussi si config-fichier se termine par -LF, -SF (Alt-O)",
        Help_CopyColors = "Copier la couleur au lieu de l'échange par click dans le panneau de la couleur",
        Help_VisitSite = "Ouvrir le site web de l'auteur",
        Help_WriteLetter = "Écrire la lettre à l'auteur",
        Help_OpenSettings = "Ouvrir config-fichier pour l'application donnée (Shift-F2). Ctrl - Dossier avec .cfg",
        Help_OpenReadMe = "Ouvrir le fichier localisé 'Read Me' (Ctrl|Shift-F1)",
        Help_CloseProgram = "Fermer 'AppSettings' - sortir de l'application (Alt-F4)",
        Help_Language = "l'Interface …",
        Help_Russian = "l'Interface du programme - russe (Ctrl-1)",
        Help_English = "l'Interface du programme - anglaise (Ctrl-2)",
        Help_French = "l'Interface du programme - française (Ctrl-3)"
    ;
}

/// <summary>
/// Remembers the position an item was created with, so LVComparer can fall back to that original
/// order.
/// </summary>
internal class ListViewItemEx : ListViewItem
{
    public readonly int InnerIndex;

    public ListViewItemEx(string item, int index)
        : base(item) {
        InnerIndex = index;
    }
}

/// <summary>
/// Column starts at -1, which sorts by original position.
/// </summary>
internal class LVComparer : IComparer
{
    private int column = -1;

    public int Column {
        get { return column; }
        set { column = value; }
    }

    private bool ascending = true;

    public bool Ascending {
        get { return ascending; }
        set { ascending = value; }
    }

    public LVComparer() { }

    /// <summary>
    /// Pairs that are not both ListViewItem compare equal. The comparison casts to ListViewItemEx
    /// when it falls back to InnerIndex, and negates the result for descending order.
    /// </summary>
    public int Compare(object obj1, object obj2) {
        int ret = 0;

        ListViewItem item1 = obj1 as ListViewItem;
        ListViewItem item2 = obj2 as ListViewItem;
        if (item1 != null && item2 != null) {
            int count = Math.Min(item1.SubItems.Count, item2.SubItems.Count);
            if (count == 0) {
                return 0;
            }
            int col = this.column;
            // With three shared subitems, Column 2 (the last) sorts by InnerIndex while Column 1
            // compares texts. Column -1 with inner indexes 3 and 5 returns -2.
            if (col < 0 || col >= count || col == (count - 1)) {
                ret = ((ListViewItemEx)item1).InnerIndex - ((ListViewItemEx)item2).InnerIndex;
            }
            if (ret == 0) {
                ret = string.Compare(item1.SubItems[col].Text, item2.SubItems[col].Text);
            }
            if (!this.ascending) {
                ret = -ret;
            }
        }
        return ret;
    }
}

/// <summary>
/// Every wrapper swallows all exceptions, including a missing member, whose null info makes the
/// call fail. Getters then return null and setters do nothing.
/// </summary>
internal static class Reflected
{
    /// <summary>
    /// IgnoreCase lets "text" find Text. Only public instance members match.
    /// </summary>
    const BindingFlags objectBinding = BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance;

    public static object InvokeMethod(object obj, string name) {
        try {
            return GetMethodInfo(obj, name).Invoke(obj, null);
        } catch { }
        return null;
    }

    public static void SetProperty(object obj, string name, object value) {
        try {
            GetPropertyInfo(obj, name).SetValue(obj, value, null);
        } catch { }
    }

    public static object GetProperty(object obj, string name) {
        try {
            return GetPropertyInfo(obj, name).GetValue(obj, null);
        } catch { }
        return null;
    }

    public static void SetField(Type type, string name, object value) {
        try {
            GetFieldInfo(type, name).SetValue(null, value);
        } catch { }
    }

    public static object GetField(Type type, string name) {
        try {
            return GetFieldInfo(type, name).GetValue(null);
        } catch { }
        return null;
    }

    public static PropertyInfo GetPropertyInfo(object obj, string name) {
        return obj.GetType().GetProperty(name, objectBinding);
    }

    public static MethodInfo GetMethodInfo(object obj, string name) {
        return obj.GetType().GetMethod(name, objectBinding);
    }

    public static FieldInfo GetFieldInfo(Type type, string name) {
        // Only public static fields declared directly on the type match; inherited ones do not.
        return type.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase);
    }
}

internal static class Common
{
    public static DateTime GetInTime(int msecs) {
        return DateTime.Now + TimeSpan.FromMilliseconds(msecs);
    }

    /// <summary>
    /// With Program.NextWindows and a bordered form, the rectangle grows by the frame width minus
    /// 2, and half of that is added to the height and taken off X. A form 516 wide with a 500-wide
    /// client gives dif 14: width +14, height +7, X -7.
    /// </summary>
    public static Rectangle InBounds(Form form, Rectangle rect) {
        if (Program.NextWindows && form.FormBorderStyle != FormBorderStyle.None) {
            int dif = form.Width - form.ClientSize.Width - 2;
            rect.Width += dif;
            dif /= 2;
            rect.Height += dif;
            rect.X -= dif;
        }
        return rect;
    }

    /// <summary>
    /// Moves the form so that rect lies inside the adjusted working area, keeping its size. A rect
    /// at X 1000 and 200 wide in a working area ending at 1024 moves to X 824. An empty rect places
    /// the form at its own location, (0,0).
    /// </summary>
    public static void TestForBounds(Form form, Rectangle rect) {
        if (!rect.IsEmpty) {
            Rectangle rectWork = InBounds(form, SystemInformation.WorkingArea);
            if (rect.X < rectWork.X) rect.X = rectWork.X;
            if (rect.Y < rectWork.Y) rect.Y = rectWork.Y;
            if (rect.Top < rectWork.Top) rect.Y = rectWork.Top;
            if (rect.Left < rectWork.Left) rect.X = rectWork.Left;
            if (rect.Right > rectWork.Right) rect.X = rectWork.Right - rect.Width;
            if (rect.Bottom > rectWork.Bottom) rect.Y = rectWork.Bottom - rect.Height;
        }
        form.Location = rect.Location;
    }

    /// <summary>
    /// Positions are the limits where the form still fits inside the working area. With a working
    /// area 1024 wide starting at 0 and a form 400 wide, xmax is 624, so Right gives 624 and Center
    /// gives 312.
    /// </summary>
    public static void MoveInScreen(Form form, ScreenPosition move) {
        Rectangle rect = form.Bounds;
        Rectangle rectWork = InBounds(form, SystemInformation.WorkingArea);
        int x = rect.Left, y = rect.Top;

        int xmin = rectWork.Left, ymin = rectWork.Top;
        int xmax = rectWork.Right - rect.Width,
            ymax = rectWork.Bottom - rect.Height;

        switch (move) {
        case ScreenPosition.Top: y = ymin; break;
        case ScreenPosition.Left: x = xmin; break;
        case ScreenPosition.Right: x = xmax; break;
        case ScreenPosition.Bottom: y = ymax; break;

        case ScreenPosition.LeftTop: x = xmin; y = ymin; break;
        case ScreenPosition.RightTop: x = xmax; y = ymin; break;
        case ScreenPosition.LeftBottom: x = xmin; y = ymax; break;
        case ScreenPosition.RightBottom: x = xmax; y = ymax; break;

        case ScreenPosition.Center: x = xmax / 2; y = ymax / 2; break;
        }

        form.Location = new Point(x, y);
    }

    public static bool IsEmpty(string str) {
        // A string of only whitespace counts as empty.
        return str == null || str.Trim().Length == 0;
    }

    public static int GetStringWidth(Control control, string text) {
        Graphics grfx = control.CreateGraphics();
        int width = GetStringWidth(text, grfx, control.Font);
        grfx.Dispose();
        return width;
    }

    public static int GetStringWidth(string str, Graphics grfx, Font font) {
        // Blank text measures 0. Convert.ToInt32 rounds the float width to the nearest integer,
        // with halves going to the even neighbour.
        return IsEmpty(str) ? 0 : Convert.ToInt32(grfx.MeasureString(str, font).Width);
    }

    /// <summary>
    /// Returns 0 for an empty list.
    /// </summary>
    public static int GetMaxWidth(StringCollection list, Graphics grfx, Font font) {
        int width = 0;

        StringEnumerator enm = list.GetEnumerator();
        while (enm.MoveNext()) {
            width = Math.Max(width, GetStringWidth(enm.Current, grfx, font));
        }
        return width;
    }

    public static bool IsVisible(Control control) {
        return IsValid(control) && control.Visible;
    }

    public static bool IsValid(Control control) {
        return control != null && !control.Disposing && !control.IsDisposed;
    }

    public static string CurrentCultureName {
        get {
            string name = System.Globalization.CultureInfo.CurrentCulture.EnglishName;
            int index = name.IndexOf('(');
            // Cuts the region part, and index - 1 also drops the space before "(": "French
            // (France)" gives "French".
            return index > 0 ? name.Substring(0, index - 1) : name;
        }
    }

    public static bool IsShift {
        get { return (Control.ModifierKeys & Keys.Shift) != 0; }
    }

    public static bool IsControl {
        get { return (Control.ModifierKeys & Keys.Control) != 0; }
    }

    /// <summary>
    /// A defined KnownColor value wins. Otherwise the first known color with the same ARGB is
    /// returned so it keeps its name, and failing that a plain ARGB color.
    /// </summary>
    public static Color GetColor(int clrInt32, int clrKnown) {
        if (Enum.IsDefined(typeof(KnownColor), clrKnown)) {
            return Color.FromKnownColor((KnownColor)clrKnown);
        }

        KnownColor[] known = (KnownColor[])Enum.GetValues(typeof(KnownColor));
        foreach (KnownColor kc in known) {
            Color clr = Color.FromKnownColor(kc);
            if (clrInt32 == clr.ToArgb()) {
                return clr;
            }
        }
        return Color.FromArgb(clrInt32);
    }

    /// <summary>
    /// Filled in pairs from the codes file: the even index holds the text to find, the odd index
    /// its replacement. listLowerCase holds the same entries in lowercase at the same indexes.
    /// </summary>
    public static StringCollection listCodeNames = new StringCollection();
    public static StringCollection listLowerCase = new StringCollection();

    /// <summary>
    /// True only after a loaded table holds at least one pair.
    /// </summary>
    public static bool ModifyForCodes;

    /// <summary>
    /// Walks the name backwards, so a space inserted into sb never shifts the positions still to be
    /// visited. index stops at 2, so no space is ever put before the second character. The builder
    /// is given room for some insertions.
    /// </summary>
    public static string ModifyName(string name, bool forDigit, bool forUpper, bool toLower) {
        int index, length;
        length = name.Length - 1;
        bool modified = false;
        StringBuilder sb = new StringBuilder(name, length + 7);

        for (index = length; index > 1; index--) {
            char chr = name[index];
            char chr1 = name[index - 1];

            bool dig = char.IsDigit(chr);
            bool dig1 = char.IsDigit(chr1);
            bool upp = char.IsUpper(chr);
            bool upp1 = char.IsUpper(chr1);
            bool chk = !char.IsLetterOrDigit(chr);
            bool chk1 = !char.IsLetterOrDigit(chr1);

            bool space = false;
            // A space goes before an uppercase letter that follows a lowercase letter or digit.
            // With toLower, the letter is also lowered unless it is the last character or the next
            // one is uppercase: "fontSize" becomes "font size", while "useURL" becomes "use URL".
            if (forUpper) {
                if (upp) {
                    space = !chk1 && !upp1;
                    if (toLower && !upp1 && index != length && !char.IsUpper(name, index + 1)) {
                        sb[index] = char.ToLower(name[index]);
                        modified = true;
                    }
                }
            }
            // A space goes between a digit and a letter in either order, but not next to
            // punctuation: "item2" becomes "item 2".
            if (forDigit) {
                if (dig && !dig1 && !chk1 ||
                    dig1 && !dig && !chk) {
                    space = true;
                }
            }
            if (space) {
                sb.Insert(index, ' ');
                modified = true;
            }
        }

        if (ModifyForCodes) {
            string str = sb.ToString().ToLower();
            // Steps through the pairs. The search text gets a trailing space unless either entry
            // already ends with one, which matches whole leading words. A pair is skipped when its
            // replacement already starts at the found position. With the pair "bg"/"background",
            // "bg color" becomes "background color"; the removal uses s0.Length, so the space
            // after it stays.
            for (index = 0, length = listCodeNames.Count - 1; index < length; index += 2) {
                string s0 = listLowerCase[index];
                string s1 = listLowerCase[index + 1];
                int pos = str.IndexOf(!s0.EndsWith(" ") && !s1.EndsWith(" ") ? (s0 + ' ') : s0);
                if (pos >= 0) {
                    if (s1.Length == 0 || pos != str.IndexOf(s1)) {
                        sb.Remove(pos, s0.Length);
                        sb.Insert(pos, listCodeNames[index + 1]);
                        str = sb.ToString().ToLower();
                    }
                }
            }
            // Set whenever the table is active, so the builder's text is returned.
            modified = true;
        }
        // Underscores become spaces in every result.
        return (modified ? sb.ToString() : name).Replace('_', ' ');
    }

    /// <summary>
    /// Returns the first file with the codes extension whose base name starts fileName, so a file
    /// whose base name is App matches a request for an AppTool file. Returns null when none
    /// matches.
    /// </summary>
    public static string GetFileName(string folder, string fileName) {
        string searchPattern = "*." + AppSettings.CodesExtension;
        string[] files = Directory.GetFiles(folder, searchPattern);
        foreach (string file in files) {
            if (fileName.StartsWith(Path.GetFileNameWithoutExtension(file))) {
                return file;
            }
        }
        return null;
    }

    /// <summary>
    /// Assigning a config file path loads the replacement table for it. The feature stays off while
    /// the file loads and comes back on only if at least one pair was read. The lookup tries the
    /// exact name beside the config file, then in the application folder, then prefix matches in
    /// those two folders. "Tool.exe.config" gives the base name "Tool".
    /// </summary>
    public static string ModifyForFilePath {
        set {
            if (ModifyForCodes = AppSettings.ModifyForCodes) {
                ModifyForCodes = false;
                string str = Path.GetFileNameWithoutExtension(value);
                int ind = str.IndexOf(".exe");
                if (ind > 0) {
                    str = str.Substring(0, ind);
                }
                string file = str + '.' + AppSettings.CodesExtension;
                string filePath = Paths.ApplicationPath;
                string fileDir = Path.GetDirectoryName(value);
                string fileCodes = Path.Combine(fileDir, file);
                if (!File.Exists(fileCodes)) {
                    fileCodes = Path.Combine(filePath, file);
                }
                if (!File.Exists(fileCodes)) {
                    fileCodes = GetFileName(fileDir, file);
                    if (fileCodes == null) {
                        fileCodes = GetFileName(filePath, file);
                    }
                }
                // When no codes file is found, the previous table stays in the lists but
                // ModifyForCodes stays false.
                if (fileCodes != null && File.Exists(fileCodes)) {
                    listCodeNames.Clear();
                    listLowerCase.Clear();
                    try {
                        using (StreamReader sr = new StreamReader(fileCodes)) {
                            string line;
                            while ((line = sr.ReadLine()) != null) {
                                // Empty lines and lines starting with ';' are skipped. The split
                                // is at the first tab, or else at the first comma, and trailing
                                // '|' and ',' are trimmed from both halves, so "bg,background"
                                // gives the pair "bg" and "background". A line with nothing before
                                // the separator is ignored.
                                if (line.Length != 0 && line[0] != ';') {
                                    int index = line.IndexOf('\t');
                                    if (index < 0) {
                                        index = line.IndexOf(',');
                                    }
                                    if (index > 0) {
                                        string s1 = line.Substring(0, index).TrimEnd(new char[] { '|', ',' });
                                        string s2 = line.Substring(index + 1).TrimEnd(new char[] { '|', ',' });
                                        listCodeNames.Add(s1);
                                        listCodeNames.Add(s2);
                                        listLowerCase.Add(s1.ToLower());
                                        listLowerCase.Add(s2.ToLower());
                                    }
                                }
                            }
                        }
                    } catch { }
                    // A read error partway through keeps the pairs read so far, and the flag
                    // follows their count.
                    ModifyForCodes = listCodeNames.Count > 1;
                }
            }
        }
    }
}
