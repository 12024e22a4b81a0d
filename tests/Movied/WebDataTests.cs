/*
 * Each test gets a new instance, so the constructor starts a Python stub for that test, reads its
 * port from the stub's first output line, and points the OMDb and Kinopoisk settings, picture
 * folder and browser at it. Set keeps every setting's earlier value in settings, and Dispose
 * writes those values back, removes all data sites and stops the stub. AddSite, AddFilm and AddRow
 * put rows into the database. WithDialogs answers the modal forms a command opens, and Opened
 * reads the address that the browser script recorded.
 */
extern alias Movied;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using AppSettings = Movied::AppSettings;
using MainForm = Movied::MainForm;
using Timer = System.Windows.Forms.Timer;
using static Steps;

// The data sites, the items' IDs on them and the film data and ratings from the web, on the shared
// window's database. The web services are stubs/webdata/webdata.py on 127.0.0.1, answering from a
// data file of films made here; the browser is a script that records the address it is given.
[Collection("Movied window")]
public class WebDataTests : IDisposable
{
    readonly MoviedWindow window;
    /// <summary>
    /// Holds films.txt, the browser script, its opened record, posters saved through PictureFolder,
    /// and WSites.mvl; Dispose deletes it.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "WebDataTests" + Guid.NewGuid().ToString("N"));
    readonly Process server;
    readonly string site;
    // Fresh IDs each run, so that the program's ratings caches (Ratings.mvl, RatedIn.mvl) never answer.
    readonly string imdbID = "tt" + new Random().Next(1000000, 9999999), kinoID = new Random().Next(100000, 999999).ToString();
    /// <summary>
    /// Filled by Set before it overwrites a setting, keyed by the setting's name.
    /// </summary>
    readonly Dictionary<string, object> settings = new Dictionary<string, object>();
    /// <summary>
    /// These configuration values are read as the instance is made and restored by Dispose, since
    /// the tests overwrite them.
    /// </summary>
    readonly bool ownBrowser = Movied::AppConfig.OwnBrowser;
    readonly string webBrowser = Movied::AppConfig.WebBrowser, pictures = Movied::Config.Current.PictureFolder,
        listsFolder = Movied::Config.Current.ListsFolderIn, listPath = Movied::Config.Current.SListFilePath;
    /// <summary>
    /// A property rather than a field, so each use reads the program's database as it stands at
    /// that moment.
    /// </summary>
    static Movied::VideoDatabase Data { get { return Movied::Database.VDatabase; } }

    public WebDataTests(MoviedWindow window)
    {
        this.window = window;
        window.Load();
        Directory.CreateDirectory(folder);
        // Records are blocks of "Key: value" lines with a blank line between them. The second
        // Ronin differs from the first only in year and ID.
        File.WriteAllText(Path.Combine(folder, "films.txt"),
            "Title: Ronin\nYear: 1998\nimdbID: " + imdbID + "\nGenre: Crime, Drama\nCountry: USA\nPlot: A job in Paris.\n" +
            "Website: http://127.0.0.1:1/ronin\nimdbRating: 7.2\nimdbVotes: 212,345\ntomatoRating: 6.8\ntomatoReviews: 80\n" +
            "Kinopoisk: " + kinoID + "\nkpRating: 7.6\nkpVotes: 54321\nPoster: ronin_SX300.jpg\n\n" +
            "Title: Ronin\nYear: 2004\nimdbID: tt0000001\nGenre: Drama\n");
        // Climbs from the test assembly's folder until a parent holds stubs/webdata/webdata.py; if
        // none does, root becomes null and Path.Combine throws.
        string root = Path.GetDirectoryName(typeof(WebDataTests).Assembly.Location);
        while (!File.Exists(Path.Combine(root, "stubs", "webdata", "webdata.py"))) root = Path.GetDirectoryName(root);
        // Standard output is redirected so that the port the stub announces can be read below.
        server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" \"{1}\"",
            Path.Combine(root, "stubs", "webdata", "webdata.py"), Path.Combine(folder, "films.txt")))
            { UseShellExecute = false, RedirectStandardOutput = true });
        site = "http://127.0.0.1:" + server.StandardOutput.ReadLine();

        // Both templates keep their placeholders, which the program fills for each request.
        Set("OMDb_Info", site + "/?t={0}+y={1}+i={2}+plot=short+tomatoes={3}");
        Set("KP_Ratings", site + "/{0}.xml");
        Set("ImageTypes", "jpg, png");
        Set("InfoInWeb", true); Set("SaveCover", true); Set("FilmShort", true); Set("FilmInWeb", true);
        // ForCoverWidth 360 is what the poster check in the film data test expects as the saved
        // image's width.
        Set("RatingsSet", true); Set("IMDbRate2", true); Set("InTomatoes", false); Set("ForCoverWidth", 360);
        Movied::Config.Current.PictureFolder = folder;
        // The script appends its arguments as one line to opened, and chmod makes it runnable
        // before OwnBrowser and WebBrowser route links to it.
        File.WriteAllText(Path.Combine(folder, "browser"), "#!/bin/sh\necho \"$@\" >> \"" + Path.Combine(folder, "opened") + "\"\n");
        Process.Start("chmod", "+x \"" + Path.Combine(folder, "browser") + "\"").WaitForExit();
        Movied::AppConfig.OwnBrowser = true;
        Movied::AppConfig.WebBrowser = Path.Combine(folder, "browser");
    }

    /// <summary>
    /// Records the current value before the new one, so Dispose can write it back.
    /// </summary>
    void Set(string name, object value)
    {
        settings[name] = AppSettings.GetData(name);
        AppSettings.SetData(name, value);
    }

    public void Dispose()
    {
        // Each site is removed by its SiteID, then UpdateTable saves the table, so the next test
        // starts with no sites.
        foreach (Movied::SiteDataItem item in Data.GetDataSites().ToArray()) Data.RemoveDataRow("DataSites", item.SiteID);
        Data.UpdateTable("DataSites");
        Data.FillSitePaths(true);
        foreach (var setting in settings) AppSettings.SetData(setting.Key, setting.Value);
        Movied::AppConfig.OwnBrowser = ownBrowser;
        Movied::AppConfig.WebBrowser = webBrowser;
        Movied::Config.Current.PictureFolder = pictures;
        Movied::Config.Current.ListsFolderIn = listsFolder;
        Movied::Config.Current.SListFilePath = listPath;
        // WaitForExit lets the stub end before the folder it reads from is deleted.
        server.Kill();
        server.WaitForExit();
        server.Dispose();
        try { Directory.Delete(folder, true); } catch { }
    }

    /// <summary>
    /// The path is appended to the stub's base address, so links built from the site point at the
    /// stub.
    /// </summary>
    Movied::SiteDataItem AddSite(string name, string path, string filmString, string filmSearch)
    {
        var item = new Movied::SiteDataItem(name, site + path, 0) { FilmString = filmString, FilmSearch = filmSearch };
        Data.SetNewDataSite(item);
        return item;
    }

    /// <summary>
    /// Year is set on the stored row and saved before GetFilmItem builds the item, so the item
    /// carries the year.
    /// </summary>
    static Movied::FilmDataItem AddFilm(string title, short year)
    {
        int filmID = Data.AddTheFilm(title);
        Data.GetFilmRow(filmID)["Year"] = year;
        Data.UpdateTables();
        return Data.GetFilmItem(filmID);
    }

    static void RemoveFilm(Movied::FilmDataItem film)
    {
        Data.RemoveDataRow("Films", film.FilmID);
        Data.UpdateTable("Films");
    }

    /// <summary>
    /// Runs the command while a timer gives each modal form on top, in turn, to the next step whose
    /// form it is; forms no step waits for are closed after a while, so that nothing hangs.
    /// </summary>
    static void WithDialogs(Action run, params Tuple<Func<Form, bool>, Action<Form>>[] steps)
    {
        // Unlike Steps.WithDialogs, steps are picked by a predicate on the top form instead of the
        // order alone.
        var queue = new Queue<Tuple<Func<Form, bool>, Action<Form>>>(steps);
        int idle = 0;
        var timer = new Timer { Interval = 150 };
        timer.Tick += (sender, ea) =>
        {
            // Forms in OpenForms stand in the order they opened, so the last visible modal one is
            // the innermost dialog.
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Visible && form.Modal);
            if (top == null) return;
            // A form the next step does not match raises idle; on the eleventh such tick since the
            // last step or close (about 1.65 seconds at 150 ms), it is closed.
            if (queue.Count != 0 && queue.Peek().Item1(top)) { idle = 0; queue.Dequeue().Item2(top); }
            else if (++idle > 10) { idle = 0; top.Close(); }
        };
        timer.Start();
        try { run(); }
        finally { timer.Dispose(); }
        // A step that no form matched is left in the queue and fails the test here.
        Assert.Empty(queue);
    }

    static Tuple<Func<Form, bool>, Action<Form>> On<T>(Action<T> step) where T : Form
    {
        return Tuple.Create<Func<Form, bool>, Action<Form>>(form => form is T, form => step((T)form));
    }

    // Mono's own file dialog: the name is typed and the dialog's accepting button clicked.
    static Tuple<Func<Form, bool>, Action<Form>> OnFile(string name)
    {
        // Any modal form that is not one of the program's BaseForm types is taken as the file
        // dialog.
        return Tuple.Create<Func<Form, bool>, Action<Form>>(form => !(form is Movied::BaseForm), form =>
        {
            Controls(form).OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = name;
            // The ampersand of a mnemonic is stripped, so "&Save" and "&Open" match too.
            Controls(form).OfType<Button>().First(button => button.Text.Replace("&", "") == "Save" || button.Text.Replace("&", "") == "Open").PerformClick();
        });
    }

    static IEnumerable<Control> Controls(Control parent)
    {
        // Depth first, each control before its children, so the LINQ queries above reach controls
        // nested at any depth.
        foreach (Control control in parent.Controls)
        {
            yield return control;
            foreach (Control inner in Controls(control)) yield return inner;
        }
    }

    // A click on the item of that name in the window's main menu, as the user gives it.
    void ClickMenu(string name)
    {
        // The delegate is declared null first so that the lambda can call itself for submenus; a
        // name found nowhere leaves null and PerformClick throws.
        Func<Menu, MenuItem> find = null;
        find = menu => menu.MenuItems.Cast<MenuItem>().Select(item => item.Name == name ? item : find(item)).FirstOrDefault(item => item != null);
        find(Field<Menu>(typeof(MainForm), "menu")).PerformClick();
    }

    static void Select(Movied::ViewList list, string siteName)
    {
        // First throws when no item carries that site name.
        list.SelectedIndex = Enumerable.Range(0, list.ItemsCount).First(index => ((Movied::SiteItem)list.GetDataItem(index)).SiteName == siteName);
    }

    static void Fill(Movied::DataSiteForm form, string name, string path, string filmString)
    {
        Field<Control>(form, "siteName").Text = name;
        Field<Control>(form, "sitePath").Text = path;
        Field<Movied::RequestData>(form, "filmPath").Path = filmString;
    }

    string Opened()
    {
        // Polls for up to 50 × 100 ms, five seconds in all, then waits 100 ms more so the script
        // has finished its write; a file that never appears makes ReadAllText throw.
        string opened = Path.Combine(folder, "opened");
        for (int wait = 0; wait < 50 && !File.Exists(opened); wait++) Thread.Sleep(100);
        Thread.Sleep(100);
        return File.ReadAllText(opened).Trim();
    }

    [Fact]
    public void DataSitesAreAddedEditedRemovedExportedAndImported()
    {
        Assert.Empty(Data.GetDataSites());
        new Movied::DataSiteForm();
        // With no sites the window asks to import them (closed: no), then the empty list starts a
        // new site; the second site, added last, is the one shown and edited.
        WithDialogs(() => ClickMenu("MainMenu.IWeb.WebSites.TheSites"),
            On<Movied::InfoForm>(form => form.Close()),
            On<Movied::DataSiteForm>(form => { Fill(form, "IMDb", site + "/imdb/", "title/%b/"); Press(form, "AddNew"); }),
            On<Movied::DataSiteForm>(form => { Press(form, "SetNew"); Fill(form, "Kinopoisk", site + "/kp/", "film/%k/"); Press(form, "AddNew"); }),
            On<Movied::DataSiteForm>(form => { Field<Control>(form, "showName").Text = "KP"; Press(form, "OK"); }));
        // Sorted, since only which sites exist is checked, not their order.
        Assert.Equal(new[] { "IMDb", "Kinopoisk" }, Data.GetDataSites().Cast<Movied::SiteDataItem>().Select(item => item.SiteName).OrderBy(name => name));
        DataRow kinopoisk = Data.GetDataTable("DataSites").Select("SiteName = 'Kinopoisk'").Single();
        // ShowName is "KP" because the last step renamed the site shown, Kinopoisk.
        Assert.Equal(new object[] { "KP", site + "/kp/", "film/%k/" }, new[] { kinopoisk["ShowName"], kinopoisk["SitePath"], kinopoisk["FilmString"] });

        // The list goes to WSites.mvl; a removed site comes back from it, and the one still there is not doubled.
        Movied::Config.Current.SListFilePath = Path.Combine(folder, "WSites.mvl");
        Movied::Config.Current.ListsFolderIn = folder;
        WithDialogs(() => ClickMenu("MainMenu.IWeb.DSExport"), OnFile("WSites.mvl"));
        Assert.True(File.Exists(Path.Combine(folder, "WSites.mvl")));
        // Kinopoisk, still the one shown, is removed on the delete key's question (yes).
        WithDialogs(() => ClickMenu("MainMenu.IWeb.WebSites.TheSites"),
            On<Movied::DataSiteForm>(form => form.BeginInvoke((Action)(() =>
                Call(form, "DeleteListItem", 0)))),
            On<Movied::InfoForm>(form => ((Button)form.AcceptButton).PerformClick()),
            On<Movied::DataSiteForm>(form => Press(form, "OK")));
        Assert.Equal("IMDb", Assert.Single(Data.GetDataSites().Cast<Movied::SiteDataItem>()).SiteName);
        WithDialogs(() => ClickMenu("MainMenu.IWeb.DSImport"), OnFile("WSites.mvl"));
        // Two rows: Kinopoisk back from the file and IMDb not added twice.
        Assert.Equal(2, Data.GetDataSites().Count);
        var back = Data.GetDataSites().Cast<Movied::SiteDataItem>().Single(item => item.SiteName == "Kinopoisk");
        Assert.Equal(new[] { "KP", site + "/kp/", "film/%k/" }, new[] { back.ShowName, back.SitePath, back.FilmString });
    }

    [Fact]
    public void SiteIDsAreKeptAndOpenTheItemOnItsSite()
    {
        AddSite("IMDb", "/imdb/", "title/%b/", "find?q=%t");
        AddSite("Kinopoisk", "/kp/", "film/%k/", null);
        var film = AddFilm("Ronin", 1998);
        try
        {
            new Movied::InDataSiteID().Owner = Movied::BaseForm.ActiveForm;
            // The ID typed for Kinopoisk is kept with OK; opened again, the site's link with it goes to the browser.
            WithDialogs(() => window.Form.ShowInSiteIDs(film),
                On<Movied::InDataSiteID>(form =>
                {
                    Select(Field<Movied::ViewList>(form, "listView"), "Kinopoisk");
                    Field<Control>(form, "inSiteID").Text = "409";
                    Press(form, "OK");
                }));
            Assert.Equal("409", Data.GetInSiteID(film, "Kinopoisk"));
            WithDialogs(() => window.Form.ShowInSiteIDs(film),
                On<Movied::InDataSiteID>(form => { Select(Field<Movied::ViewList>(form, "listView"), "Kinopoisk"); Press(form, "OpenWS"); }),
                On<Movied::InDataSiteID>(form => Press(form, "Cancel")));
            // The link is the site path plus FilmString with %k replaced: "/kp/" and "film/409/".
            Assert.Equal(site + "/kp/film/409/", Opened());
        }
        finally { RemoveFilm(film); }
    }

    [Fact]
    public void SiteLinksUseTheItemsIDOrElseItsSearch()
    {
        var imdb = AddSite("IMDb", "/imdb/", "title/%b/", "find?q=%t&y=%y&s=%u");
        var film = AddFilm("Ronin", 1998);
        try
        {
            // Without an ID the search line is used, and a placeholder with no value is cut with its joiner.
            Assert.Equal(site + "/imdb/find?q=Ronin&y=1998", Movied::DataSiteForm.GetLine(film, imdb, false, false));
            var byID = AddSite("Films", "/films/", "%b/", "find?q=%t");
            // This site's FilmString needs %b, and the film has no ID for it yet, so the search
            // line is used.
            Assert.Equal(site + "/films/find?q=Ronin", Movied::DataSiteForm.GetLine(film, byID, false, false));
            Data.SetInSiteID(film, "IMDb", "0122690");
            // With an IMDb ID stored, the FilmString wins: "title/%b/" becomes "title/0122690/".
            Assert.Equal(site + "/imdb/title/0122690/", Movied::DataSiteForm.GetLine(film, imdb, false, false));
        }
        finally { RemoveFilm(film); }
    }

    [Fact]
    public void FilmDataFromTheWebFillTheFilmAndAnUnknownTitleLeavesIt()
    {
        AddSite("IMDb", "/imdb/", "title/%b/", null);
        // Genres and countries are added first so that the film's names can be turned into flags.
        foreach (string genre in new[] { "Crime", "Drama" }) AddRow("Genres", "GenreName", genre);
        AddRow("Countries", "CountryName", "USA");
        var film = AddFilm("Ronin", 1998);
        var other = AddFilm("Nothing Such", 2001);
        try
        {
            // Found by title and year; the IMDb ID is kept without its "tt".
            Assert.True(MainForm.GetWebInfo(film));
            DataRow row = film.DataRow;
            // Flags computed from the same names as films.txt give the values the film row must
            // now hold.
            int genres = Data.GetFlagsFromList("Genres", "Crime, Drama", true);
            Assert.Equal(new[] { genres, Data.GetFlagsFromList("Countries", "USA", true) }, new[] { Convert.ToInt32(row["Genres"]), Convert.ToInt32(row["Countries"]) });
            Assert.NotEqual(0, genres);
            // UserRating holds imdbRating, 7.2, as a float.
            Assert.Equal(new object[] { "A job in Paris.", "http://127.0.0.1:1/ronin", 7.2f },
                new[] { row["Plus"], row["SiteUrl"], row["UserRating"] });
            Assert.Equal(imdbID.Substring(2), Data.GetInSiteID(film, "IMDb"));
            // The poster is asked in the cover width (SX360 in place of SX300) and saved under the title.
            using (var poster = Image.FromFile(Path.Combine(folder, "Ronin.jpg")))
                Assert.Equal(360, poster.Width);

            // A title the stub has no record for gives false and leaves the film's genres and IMDb
            // ID unset.
            Assert.False(MainForm.GetWebInfo(other));
            Assert.Equal(0, Convert.ToInt32(other.DataRow["Genres"]));
            Assert.Null(Data.GetInSiteID(other, "IMDb"));
        }
        finally { RemoveFilm(film); RemoveFilm(other); }
    }

    [Fact]
    public void RatingTipsComeFromKinopoiskOrOmdb()
    {
        AddSite("IMDb", "/imdb/", "title/%b/", null);
        AddSite("Kinopoisk", "/kp/", "film/%k/", null);
        var film = AddFilm("Ronin", 1998);
        try
        {
            // With no Kinopoisk ID stored, no rating is found.
            Assert.Null(AppSettings.GetRating(film, 0));
            Data.SetInSiteID(film, "Kinopoisk", kinoID);
            string next;
            // 7.6 is kpRating and 7.2 imdbRating from the stub's first record, reached by the
            // fresh kinoID.
            Assert.Equal("7.6", AppSettings.GetRating(film, 0, out next));
            Assert.Equal("7.2", next);
            // With tomatoes on and an IMDb site, OMDb is asked by the film's IMDb ID.
            Set("InTomatoes", true);
            Data.SetInSiteID(film, "IMDb", imdbID.Substring(2));
            // Now the first rating is tomatoRating, 6.8, looked up by the stored IMDb ID.
            Assert.Equal("6.8", AppSettings.GetRating(film, 0, out next));
            Assert.Equal("7.2", next);
        }
        finally { RemoveFilm(film); }
    }

    /// <summary>
    /// Calls in this class resolve here rather than to Steps.AddRow, since the class's own members
    /// are found before the using static import; a value already in the table is not added again.
    /// </summary>
    static void AddRow(string table, string column, string value)
    {
        if (Data.GetDataTable(table).Select(column + " = '" + value + "'").Length != 0) return;
        DataRow row = Data.GetDataTable(table).NewRow();
        row[column] = value;
        Data.UpdateDataRow(table, row);
    }
}
