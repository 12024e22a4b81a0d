extern alias Movied;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;
using static Steps;

// Search and filters of the main window from its own commands, on films of several years, genres,
// countries, ratings, seen and unseen, entered through the program's database calls: the filter
// panel, the quick filters and the filter buttons, the search words.
[Collection("Movied window")]
public class FiltersTests : IDisposable
{
    readonly MoviedWindow window;
    static Movied::VideoDatabase Data { get { return Movied::Database.VDatabase; } }
    static int alien, heat, solaris, brazil, amelie, comedy;

    public FiltersTests(MoviedWindow window)
    {
        this.window = window;
        if (alien == 0)
        {
            foreach (string genre in new[] { "Horror", "Crime", "Drama", "Comedy" })
                comedy = AddRow("Genres", "GenreName", genre, "LocalName", genre);
            foreach (string country in new[] { "USA", "USSR", "UK", "France" })
                AddRow("Countries", "CountryName", country, "LocalName", country);
            AddRow("FilmFlags", "FlagName", "Oscar", "LocalName", "Oscar");
            Data.UpdateDictionary("Genres"); Data.UpdateDictionary("Countries"); Data.UpdateDictionary("FilmFlags");
            alien = AddFilm("Alien", 1979, "Horror", "USA", 8.5f, true, new DateTime(1979, 5, 25));
            heat = AddFilm("Heat", 1995, "Crime", "USA", 8.3f, false, new DateTime(1995, 12, 15));
            solaris = AddFilm("Solaris", 1972, "Drama", "USSR", 8.1f, true, new DateTime(1972, 2, 29));
            brazil = AddFilm("Brazil", 1985, "Comedy", "UK", 7.9f, false, new DateTime(1985, 2, 20));
            amelie = AddFilm("Amelie", 2001, "Comedy", "France", 8.3f, true, new DateTime(2001, 4, 25));
            Data.GetFilmRow(amelie)["Flags"] = Data.GetFlagsFromList("FilmFlags", "Oscar");
            Data.GetFilmRow(alien)["CoverID"] = 1;
            AddRow("Video", "FilmID", heat, "PathID", Data.SetPath(Path.Combine(window.Folder, "A", "Heat.mkv")), "TypeID", 1);
            AddRow("Video", "FilmID", alien, "PathID", Data.SetPath(Path.Combine(window.Folder, "B", "Alien.avi")), "TypeID", 1);
            Data.UpdateTables();
            window.Load();
        }
        window.Command("MainTool.Films");
        // The word line searches whole words at first (ForWholeWords): "lar" is a part of a word.
        Movied::AppConfig.SetItem("ForWholeWords", "False");
    }

    public void Dispose()
    {
        Movied::AppConfig.SetItem("ForWholeWords", "True");
        window.Command("LeftMenu.ResetLeft");
        window.Command("LeftMenu.ResetList");
    }

    static int AddFilm(string title, short year, string genre, string country, float rating, bool seen, DateTime premiere)
    {
        int filmID = Data.AddTheFilm(title);
        DataRow film = Data.GetFilmRow(filmID);
        film["Year"] = year;
        film["Genres"] = Data.GetFlagsFromList("Genres", genre);
        film["Countries"] = Data.GetFlagsFromList("Countries", country);
        film["MeanRating"] = rating;
        film["Seen"] = seen;
        film["Premiere"] = premiere;
        Data.UpdateTables();
        return filmID;
    }

    static Movied::FilmsFilter Panel { get { return Field<Movied::FilmsFilter>(typeof(MainForm), "filmsFilter"); } }

    internal static T Item<T>(string name) { return Field<T>(Panel, name); }

    static CheckBox Check(string name)
    {
        return (CheckBox)Call(Panel, "GetCheck", name);
    }

    static int[] Shown(int list = 0)
    {
        return MainForm.listViews[list].dataItems.Cast<Movied::OpenDataItem>().Select(item => item.FilmID).OrderBy(id => id).ToArray();
    }

    /// <summary>
    /// Sets one filter line of the panel, runs the filter command, gives the films shown, and
    /// clears the panel again.
    /// </summary>
    int[] Filter(Action set)
    {
        window.Command("LeftMenu.ResetLeft");
        // The rating line is on the panel only with the option FilmsAreRated (off at first), and
        // the reset clears the lines on the panel.
        Item<Movied::InputItem>("filterRate").Text = null;
        set();
        window.Command("LeftMenu.FilterList");
        return Shown();
    }

    [Fact]
    public void FilterPanelNarrowsTheFilmsAndResetGivesThemBack()
    {
        int[] all = { alien, heat, solaris, brazil, amelie };
        Assert.Equal(all, Shown());
        // F4 shows and hides the filter panel.
        bool shown = Movied::AppSettings.ShowFilters;
        window.Command("MainTool.Filter");
        Assert.NotEqual(shown, Movied::AppSettings.ShowFilters);
        window.Command("MainTool.Filter");
        Assert.Equal(shown, Movied::AppSettings.ShowFilters);

        Assert.Equal(new[] { alien }, Filter(() => Item<Movied::InputItem>("filterYear").Text = "1979"));
        Assert.Equal(new[] { heat, amelie }, Filter(() => Item<Movied::InputItem>("filterYear").Text = ">1990"));
        Assert.Equal(new[] { alien, solaris, brazil }, Filter(() => Item<Movied::InputItem>("filterYear").Text = "<=1985"));
        Assert.Equal(new[] { alien, heat, amelie }, Filter(() => Item<Movied::InputItem>("filterRate").Text = ">8.2"));
        Assert.Equal(new[] { brazil, amelie }, Filter(() => Item<Movied::ComboItem>("filterGenre").Value = comedy));
        Assert.Equal(new[] { alien, solaris, amelie }, Filter(() => Check("IsSeen").CheckState = CheckState.Checked));
        Assert.Equal(new[] { heat, brazil }, Filter(() => Check("IsSeen").CheckState = CheckState.Unchecked));
        // The awards line is shown from the panel's menu.
        bool awards = Check("HasAward").Visible;
        window.Command("LeftMenu.Awards");
        Assert.NotEqual(awards, Check("HasAward").Visible);
        Assert.Equal(new[] { amelie }, Filter(() => Check("HasAward").CheckState = CheckState.Checked));
        window.Command("LeftMenu.Awards");
        Assert.Equal(new[] { solaris }, Filter(() => Item<Movied::InputItem>("filterWord").Text = "lar"));
        // A date in the year line compares the premiere.
        Assert.Equal(new[] { heat, brazil, amelie }, Filter(() => Item<Movied::InputItem>("filterYear").Text = ">=1985-02-20"));

        // ResetLeft clears the panel and leaves the list as it is, ResetList (Shift) shows the
        // whole list again; the key Z does both.
        window.Command("LeftMenu.ResetLeft");
        Assert.Equal(new[] { heat, brazil, amelie }, Shown());
        window.Command("LeftMenu.ResetList");
        Assert.Equal(all, Shown());
        // A month and day compare in the filter's year: 29 February of a leap year in one that has none.
        Assert.Equal(new[] { solaris, brazil }, Filter(() => Item<Movied::InputItem>("filterYear").Text = "<03-01"));
    }

    /// <summary>
    /// Gives the keys to the window as Windows Forms does with a key press.
    /// </summary>
    bool Key(Keys keys)
    {
        return (bool)Call(window.Form, "ProcessDialogKey", keys);
    }

    [Fact]
    public void QuickFiltersAndFilterButtons()
    {
        // Ctrl+- shows the films without an image, ResetList shows them all again.
        Assert.True(Key(Keys.Control | Keys.OemMinus));
        Assert.Equal(new[] { heat, solaris, brazil, amelie }, Shown());
        window.Command("LeftMenu.ResetList");
        Assert.Equal(5, Shown().Length);

        // On the video list: the files of one type (.avi), the files in a folder asked for.
        window.Command("MainTool.Video");
        int[] videos = Shown(1);
        Assert.Equal(2, videos.Length);
        Assert.True(Key(Keys.Control | Keys.Multiply));
        Assert.Equal(new[] { alien }, Shown(1));
        window.Command("LeftMenu.ResetList");
        Assert.Equal(videos, Shown(1));
        new Movied::GetInFolder();
        WithDialogs(() => Assert.True(MainForm.QuickFolder(window.Folder)), Step<Movied::GetInFolder>(form =>
        {
            form.ItemText = Path.Combine(window.Folder, "A");
            Press(form, "OK");
        }));
        Assert.Equal(new[] { heat }, Shown(1));
        window.Command("LeftMenu.ResetList");
        window.Command("MainTool.Films");

        // The buttons of the filter panel and its lines for the current item and the flags come
        // and go with their commands.
        Movied::ShowList panel = Panel;
        var buttons = Field<Button>(panel, "buttonReset");
        bool button = buttons.Visible, forItem = Check("SyncItem").Visible, anyFlag = Check("WithFlag").Visible;
        window.Command("LeftMenu.ShowButtons");
        window.Command("LeftMenu.SyncFilm");
        window.Command("LeftMenu.WithFlag");
        Assert.Equal(new[] { !button, !forItem, !anyFlag }, new[] { buttons.Visible, Check("SyncItem").Visible, Check("WithFlag").Visible });
        window.Command("LeftMenu.ShowButtons");
        window.Command("LeftMenu.SyncFilm");
        window.Command("LeftMenu.WithFlag");
        Assert.Equal(new[] { button, forItem, anyFlag }, new[] { buttons.Visible, Check("SyncItem").Visible, Check("WithFlag").Visible });
    }

    [Fact]
    public void FindTextInTheListAndSearchWordsOfferedAgain()
    {
        // Ctrl+F without a selected film opens the find box on the list; its text selects the
        // first film that has it in the title, its button the next.
        Movied::ViewList films = MainForm.listViews[0];
        films.SelectedItems.Clear();
        Assert.True(Key(Keys.Control | Keys.F));
        var find = Field<TextBox>(films, "findText");
        Assert.True(find.Visible);
        find.Text = "li";
        int[] titles = { alien, solaris, amelie };
        int first = ((Movied::OpenDataItem)films.SelectedDataItem).FilmID;
        Assert.Contains(first, titles);
        (Field<Button>(films, "findNext")).PerformClick();
        int next = ((Movied::OpenDataItem)films.SelectedDataItem).FilmID;
        Assert.Contains(next, titles);
        Assert.NotEqual(first, next);
        films.HideFindText();

        // A word searched alone in the titles is kept: the word line offers it again and the
        // list of searched words shows it; found twice, it is kept once.
        for (int pass = 0; pass < 2; pass++)
            Assert.Equal(new[] { solaris }, Filter(() => Item<Movied::InputItem>("filterWord").Text = "olar"));
        Assert.Single(MainForm.GetFoundWords(false).Words, "olar");
        var wordLine = Item<Movied::InputItem>("filterWord");
        Assert.Contains("olar", (Field<TextBox>(wordLine, "textItem")).AutoCompleteCustomSource.Cast<string>());
        new Movied::FindWordForm();
        string[] offered = null;
        WithDialogs(() => Call(typeof(MainForm), "GetWords", wordLine), Step<Movied::FindWordForm>(form =>
        {
            offered = (Field<Movied::ViewList>(form, "listView")).Items.Cast<ListViewItem>()
                .SelectMany(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text)).ToArray();
            form.Close();
        }));
        Assert.Contains("olar", offered);
    }

    [Fact]
    public void EmptySearchAndYearOutOfRangeLeaveTheList()
    {
        // An empty search adds no filter: the filter gives the whole list and keeps no word. A
        // year that is none is dropped, and every film passes.
        int words = MainForm.GetFoundWords(false).Words.Count(word => word != null);
        Assert.Equal(new[] { alien }, Filter(() => Item<Movied::InputItem>("filterYear").Text = "1979"));
        Assert.Equal(5, Filter(() => Item<Movied::InputItem>("filterWord").Text = "").Length);
        Assert.Equal(words, MainForm.GetFoundWords(false).Words.Count(word => word != null));
        Assert.Equal(new[] { alien }, Filter(() => Item<Movied::InputItem>("filterYear").Text = "1979"));
        Assert.Equal(5, Filter(() => Item<Movied::InputItem>("filterYear").Text = "123456").Length);
    }
}

// Movied started on a database that holds films: its lists are filled before the window is shown.
public class FilterAtStartTests
{
    [Fact]
    public void FilterOnAFilteredListShowsEveryFilmThatFits()
    {
        var films = new[] { ("A", 1979), ("B", 1995), ("C", 1972), ("D", 1985), ("E", 2001), ("F", 1995) };
        using (var window = new MoviedWindow(folder =>
        {
            string path = Path.Combine(folder, "Films.mvd");
            Assert.True(Movied::Database.Open(path) && Movied::Database.Join());
            foreach (var (title, year) in films) Movied::Database.VDatabase.GetFilmRow(Movied::Database.VDatabase.AddTheFilm(title))["Year"] = (short)year;
            Movied::Database.VDatabase.UpdateTables();
            Movied::Database.Close(path);
            return new[] { path };
        }))
        {
            window.Load();
            Movied::ViewList list = MainForm.listViews[0];
            list.Items[1].Selected = true;
            Application.DoEvents();
            var year = FiltersTests.Item<Movied::InputItem>("filterYear");
            // B, the selected film, leaves the list with the first filter and is the first row that
            // the second adds (under Mono with no height yet, as the lists were filled unshown).
            year.Text = "<1990";
            window.Command("LeftMenu.FilterList");
            Application.DoEvents();
            Assert.Equal(3, list.Items.Count);
            year.Text = "1995";
            window.Command("LeftMenu.FilterList");
            Application.DoEvents();
            Assert.Equal(2, list.Items.Count);
            // All five films fit: the list shows them from its first row, not from the last top item.
            year.Text = "<2000";
            window.Command("LeftMenu.FilterList");
            Application.DoEvents();
            Assert.Same(list.Items[0], list.TopItem);
        }
    }
}
