/*
 * Lets the user pick the program language from a list, with a check box read through ForMenu.
 * Language names are sorted by drawn width in the dialog font, widest first, and the current
 * language is selected when it is in the list. A left double-click accepts.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Диалог с выбором: язык работы с программой.
/// </summary>
class SetLanguage: OKCancelForm
{
    public SetLanguage(): base("Language") { lightRight = true; }

    public bool ForMenu
    { get { return nextCheck.Checked; } set { nextCheck.Checked = value; } }

    /// <summary>
    /// The list is found by the name ListBox given to it in CreateControls.
    /// </summary>
    public string Language
    { get { return Common.FindControl(this, "ListBox").Text; } }

    protected override void CreateControls()
    {
        itemsStep /= 2; checkNew = Keys.L;

        ListBox list;
        AddFillItem(list = new ListBox()); AddLastItem(nextCheck = new NamedBox("Languages"));
        LetToBottom(list);
        list.Name = "ListBox";

        string currentLang = Strings.Language;
        StringCollection names = Languages.Names;
        // WidthComparer settings are static, so descending order and the dialog font apply only to
        // this sort. Afterwards they are set back to the menu font and ascending order.
        WidthComparer.Descending = true;
        WidthComparer.font = Fonts.GetFont("DialogFont");
        Array orderedNames = Arrays.SortByWidth(names, typeof(string));
        WidthComparer.SetMenuFont();
        WidthComparer.Descending = false;

        list.MouseDoubleClick += new MouseEventHandler(ListBox_MouseDoubleClick);
        list.IntegralHeight = false; list.DataSource = orderedNames;
        // The current language is preselected only when it is in the list, so an unknown name
        // leaves the list's default selection.
        if (names.Contains(currentLang)) list.SelectedItem = currentLang;

        SelectControl(focused = list); this.ClientSize = new Size(212, 303);
        // The form's size is limited between these minimum and maximum settings.
        SetMinSize(0, 101); SetMaxSize(101, 202);
    }

    private void ListBox_MouseDoubleClick(object sender, MouseEventArgs ea)
    {
        if (ea.Button == MouseButtons.Left) Accept();
    }
}
