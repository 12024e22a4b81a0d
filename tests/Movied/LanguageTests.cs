extern alias Movied;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;
using static Steps;

// The texts that the forms, pages, lists and menus look up in Languages/English.lng.
[Collection("Movied window")]
public class LanguageTests
{
    readonly MoviedWindow window;

    public LanguageTests(MoviedWindow window)
    {
        this.window = window;
    }

    /// <summary>
    /// The named labels, check boxes, buttons, tab pages and column headers left without text. Group
    /// frames, and check boxes as narrow as a square (their name is a tip), show no text.
    /// </summary>
    static IEnumerable<string> Blanks(Control parent)
    {
        foreach (Control control in parent.Controls)
        {
            bool square = control is CheckBox && control.Width < control.Height * 2;
            if ((control is Label || control is ButtonBase || control is TabPage) && !square
                && !string.IsNullOrEmpty(control.Name) && string.IsNullOrWhiteSpace(control.Text))
                yield return parent.FindForm()?.Name + ": " + control.Name;
            if (control is ListView)
                foreach (ColumnHeader column in ((ListView)control).Columns)
                    if (!string.IsNullOrEmpty(column.Name) && string.IsNullOrWhiteSpace(column.Text))
                        yield return parent.FindForm()?.Name + ": column " + column.Name;
            if (control is TabControl)
                foreach (TabPage page in ((TabControl)control).TabPages.Cast<TabPage>().ToList())
                {
                    // A page makes its controls as it is first shown.
                    ((TabControl)control).SelectedTab = page;
                    Application.DoEvents();
                }
            foreach (string blank in Blanks(control))
                yield return blank;
        }
    }

    static IEnumerable<string> Blanks(Menu menu)
    {
        foreach (MenuItem item in menu.MenuItems)
            if (string.IsNullOrWhiteSpace(item.Text)) yield return "menu " + item.Name;
            else foreach (string blank in Blanks(item)) yield return blank;
    }

    [Fact]
    public void FormsPagesListsAndMenusShowTheirTexts()
    {
        window.Load();
        var blanks = new List<string>();
        Action<Form> check = form =>
        {
            if (string.IsNullOrWhiteSpace(form.Text)) blanks.Add("caption " + form.Name);
            blanks.AddRange(Blanks(form));
            form.Close();
        };
        foreach (string list in new[] { "Films", "Video", "Himen", "Fimen", "FDone", "FSeen" })
            window.Command("MainTool." + list);
        window.Command("MainTool.Filter");
        blanks.AddRange(Blanks(window.Form));
        blanks.AddRange(Blanks(Field<Menu>(typeof(MainForm), "menu")));
        // GetForm makes forms from the entry assembly, here the test runner: each is made first.
        new Movied::OptionsForm();
        WithDialogs(() => window.Command("MainMenu.Tool.Options"), check);
        new Movied::ListColumns("FromColumns");
        WithDialogs(() => window.Command("MainMenu.View.SColumns"), check);
        new Movied::TablesDataForm();
        WithDialogs(() => window.Command("MainMenu.Data.Tables"), check);
        new Movied::GetDataForm();
        WithDialogs(() => window.Command("MainTool.OpenNew"), check);
        new Movied::GetInfoForm();
        WithDialogs(() => Call(typeof(MainForm), "ShowDatabaseInfo"), check);
        // Find words as the filter panel's Words line opens it.
        WithDialogs(() => new Movied::FindWordForm().ShowForWords("", false), check);
        foreach (Type type in new[] { typeof(Movied::GetMediaInfo), typeof(Movied::OpenListForm),
            typeof(Movied::SetFileName), typeof(Movied::DoVideoForm), typeof(Movied::SetMovieForm), typeof(Movied::StudiosForm) })
            using (var form = (Form)Activator.CreateInstance(type))
            {
                form.Show();
                Application.DoEvents();
                check(form);
            }
        // The Cards editor's pages, as ShowCards shows them behind the licence check.
        int filmID = Movied::Database.VDatabase.AddTheFilm("Language Cards");
        Movied::Database.VDatabase.UpdateTables();
        CardsTests.Cards(Movied::Database.VDatabase.GetDataItem("Films", filmID), cards => blanks.AddRange(Blanks(cards)));
        Assert.Equal("", string.Join(", ", blanks.Distinct()));
    }
}
