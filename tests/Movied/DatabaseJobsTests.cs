extern alias Movied;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;
using static Steps;

// Movied's database jobs from the main window's own commands, on databases made in a temporary
// folder: new, open (dropped, recent list), info, backup, export and import of an item with a
// second database, maintenance. Each test opens the shared window's database again at its end.
[Collection("Movied window")]
public class DatabaseJobsTests : IDisposable
{
    readonly MoviedWindow window;
    readonly string folder = Path.Combine(Path.GetTempPath(), "DatabaseJobsTests" + Guid.NewGuid().ToString("N"));
    static Movied::VideoDatabase Data { get { return Movied::Database.VDatabase; } }
    static Movied::Config Config { get { return Movied::Config.Current; } }

    public DatabaseJobsTests(MoviedWindow window)
    {
        this.window = window;
        Directory.CreateDirectory(folder);
        window.Load();
    }

    public void Dispose()
    {
        for (int index = 0; index < 2; index++)
        {
            Movied::Database.CloseDatabase(index);
            Movied::Database.SetDatabase(index);
        }
        window.Drop(window.DataPath);
        try { Directory.Delete(folder, true); } catch { }
    }

    string NewData(string name)
    {
        string path = Path.Combine(folder, name + ".mvd");
        Assert.True(Movied::AccessDatabase.Create(path));
        return path;
    }

    /// <summary>
    /// Presses the button after the timer's tick, for a button whose work shows the next dialog.
    /// </summary>
    static void Later(Form form, string button)
    {
        form.BeginInvoke((Action)(() => Press(form, button)));
    }

    static int AddFilm(string title, params string[] persons)
    {
        int filmID = Data.AddTheFilm(title);
        foreach (string person in persons)
            Data.SwitchPerson(filmID, Data.FindPerson(person, true), 1);
        Data.UpdateTables();
        return filmID;
    }

    [Fact]
    public void NewDataCreatesTheDatabaseAndOpensIt()
    {
        string path = Path.Combine(folder, "Second.mvd");
        WithDialogs(() => window.Command("MainTool.NewData"), form =>
        {
            var newData = Assert.IsType<Movied::NewDataForm>(form);
            newData.ItemPath = folder;
            // An empty name is refused: the form stays.
            newData.ItemText = "";
            Press(newData, "OK");
            Assert.True(newData.Visible);
            Assert.False(File.Exists(Path.Combine(folder, ".mvd")));
            newData.ItemText = "Second";
            Press(newData, "OK");
        });
        Assert.True(File.Exists(path));
        Assert.Equal(path, Config.DatabasePath);
        Assert.True(MainForm.DataIsReady);
        Assert.Contains("Second", window.Form.Text);
        Assert.Equal(0, Data.FilmsCount);
    }

    [Fact]
    public void DroppedDatabaseIsOpenedAndAFileThatIsNoneIsRefused()
    {
        string other = NewData("Other"), junk = Path.Combine(folder, "Junk.mvd");
        File.WriteAllText(junk, "not a database");
        window.Drop(other);
        Assert.Equal(other, Config.DatabasePath);
        AddFilm("Brazil");
        window.Command("MainTool.Films");
        var films = MainForm.listViews[0];
        Assert.Equal(1, films.ItemsCount);
        Assert.Contains("Other - Brazil", window.Form.Text);

        // A database without films has none of the last one's in the title.
        window.Drop(NewData("Empty"));
        Assert.DoesNotContain("Brazil", window.Form.Text);
        window.Drop(other);

        // The file that is not a database leaves the open one as it is.
        window.Drop(junk);
        Assert.Equal(other, Config.DatabasePath);
        Assert.True(MainForm.DataIsReady);
        Assert.Equal(1, Data.FilmsCount);

        // The lists change with the database.
        window.Drop(window.DataPath);
        Assert.Equal(window.DataPath, Config.DatabasePath);
        Assert.Equal(Data.FilmsCount, films.ItemsCount);
        Assert.Equal(0, Data.FindFilm("Brazil", false));
    }

    [Fact]
    public void RecentListOpensTheChosenDatabaseAndKeepsEight()
    {
        string[] paths = Enumerable.Range(0, 9).Select(index => NewData("Recent" + index)).ToArray();
        foreach (string path in paths.Take(2))
            window.Drop(path);
        window.Drop(window.DataPath);

        // F11: the recent list, newest first; the row chosen is opened.
        WithDialogs(() => window.Command("MainTool.OpenNew"), form =>
        {
            var recent = Assert.IsType<Movied::GetDataForm>(form);
            var list = (ListView)Find(recent, control => control is ListView);
            Assert.Equal(new[] { "Films", "Recent1", "Recent0" }, list.Items.Cast<ListViewItem>().Take(3).Select(item => item.SubItems[1].Text));
            recent.FilePath = paths[0];
            Press(recent, "OK");
        });
        Assert.Equal(paths[0], Config.DatabasePath);
        Assert.True(MainForm.DataIsReady);

        // Eight entries at most, a path only once, the latest first.
        string[] recentPaths = (string[])Config.RecentMovied.Clone();
        int[] counts = (int[])Config.MoviedMovies.Clone();
        try
        {
            foreach (string path in paths)
                Config.RecentDatabases(path, 1);
            Config.RecentDatabases(paths[4], 2);
            Assert.Equal(8, Config.RecentMovied.Length);
            Assert.Equal(new[] { paths[4], paths[8], paths[7], paths[6], paths[5], paths[3], paths[2], paths[1] }, Config.RecentMovied);
            Assert.Equal(2, Config.MoviedMovies[0]);
        }
        finally
        {
            recentPaths.CopyTo(Config.RecentMovied, 0);
            counts.CopyTo(Config.MoviedMovies, 0);
        }
    }

    [Fact]
    public void DatabaseInfoShowsTheCounts()
    {
        window.Drop(NewData("Info"));
        AddFilm("Alien", "Ridley Scott", "Sigourney Weaver");
        var rows = new Dictionary<string, string>();
        // Ctrl+F1 (QuickHelp with Control) runs ShowDatabaseInfo.
        WithDialogs(MainForm.ShowDatabaseInfo, form =>
        {
            Assert.IsType<Movied::GetInfoForm>(form);
            foreach (ListViewItem item in ((ListView)Find(form, control => control is ListView)).Items)
                rows[item.SubItems[1].Text] = item.SubItems[2].Text;
            form.Close();
        });
        Assert.Equal("1", rows["Films"]);
        Assert.Equal("2", rows["Persons"]);
        Assert.Equal("0", rows["Videos"]);
    }

    [Fact]
    public void OpenedDatabaseIsBackedUpWithMoreThanFourFilms()
    {
        string path = NewData("Backup" + Guid.NewGuid().ToString("N"));
        string backup = Path.Combine(Movied::Paths.GetPrivatePath(Path.Combine("Backup Files", "Movied")),
            Path.GetFileName(path) + ".bak");
        try
        {
            window.Drop(path);
            foreach (string title in new[] { "Alien", "Brazil", "Casablanca", "Dune" })
                AddFilm(title);
            window.Drop(window.DataPath);
            window.Drop(path);
            Assert.False(File.Exists(backup));

            AddFilm("Eraserhead");
            window.Drop(window.DataPath);
            window.Drop(path);
            Assert.True(File.Exists(backup));
        }
        finally
        {
            File.Delete(backup);
        }
    }

    [Fact]
    public void FilmWithItsPersonsIsExportedAndImportedIntoAThird()
    {
        string export = NewData("Export"), third = NewData("Third");
        window.Drop(NewData("First"));
        int filmID = AddFilm("Eraserhead", "David Lynch");
        window.Command("MainTool.Films");

        // Export to: the database is attached as SetImportExport does after its open dialog, then
        // its options (overwriting films and persons is confirmed).
        Assert.True(Movied::Database.SetDatabase(1, export));
        Movied::Database.SetDatabase(1);
        WithDialogs(() => window.Command("MenuItems.SetExp"), form => Later(form, "OK"), form => Press(form, "Yes"));
        MainForm.listViews[0].SelectedItemID = filmID;
        window.Command("MainMenu.Data.Export");
        Movied::VideoDatabase exported = Movied::Database.DBase(1).VDatabase;
        int exportedID = exported.FindFilm("Eraserhead", false);
        Assert.NotEqual(0, exportedID);
        Assert.Contains("David Lynch", exported.GetInRole(exportedID, 1));

        // Import from it into a third database that has the film without persons.
        Movied::Database.CloseDatabase(1);
        window.Drop(third);
        filmID = AddFilm("Eraserhead");
        window.Command("MainTool.Films");
        Assert.True(Movied::Database.SetDatabase(0, export));
        Movied::Database.SetDatabase(0);
        WithDialogs(() => window.Command("MenuItems.SetImp"), form => Press(form, "OK"));
        MainForm.listViews[0].SelectedItemID = filmID;
        window.Command("MainMenu.Data.Import");
        Assert.Contains("David Lynch", Data.GetInRole(filmID, 1));
    }

    [Fact]
    public void MaintenanceRemovesDirtyPartsAndForgetsWindowPlaces()
    {
        window.Drop(NewData("Dirty"));
        AddFilm("Alien");
        // A cover of a film that is not there.
        Data.AddImage("Covers", 999, new byte[] { 1, 2, 3 });
        Data.UpdateTables();
        Assert.Single(Data.GetDataTable("Covers").Select());
        WithDialogs(() => window.Command("MainMenu.Data.Removes"), form => form.Close());
        Assert.Empty(Data.GetDataTable("Covers").Select());
        Assert.Equal(1, Data.FilmsCount);

        Movied::Options.SetInt32("LeftSplitter", 123);
        WithDialogs(() => window.Command("MainMenu.Data.ClearAll"), form => Press(form, "Yes"));
        Assert.Equal(0, Movied::Options.GetInt32("LeftSplitter"));
        // The options are kept again after they were cleared.
        Movied::Options.SetInt32("LeftSplitter", 77);
        Assert.Equal(77, Movied::Options.GetInt32("LeftSplitter"));
    }

    [Fact]
    public void CorrectFindsAMovedVideoInAnotherKnownFolder()
    {
        window.Drop(NewData("Moved"));
        string from = Path.Combine(folder, "A"), to = Path.Combine(folder, "B"), file = Path.Combine(from, "Moved (2001).avi");
        Directory.CreateDirectory(from);
        Directory.CreateDirectory(to);
        File.WriteAllBytes(file, new byte[1024]);
        int videoID;
        Assert.True(Movied::Database.AddVideoItem(new Movied::MediaFileItem(file), AddFilm("Moved"), out videoID, false, false));
        Data.AddFolderPath(from, true);
        Data.AddFolderPath(to, true);
        Data.UpdateTables();
        File.Move(file, Path.Combine(to, "Moved (2001).avi"));
        // The file system is read again first (its listing of the folder still holds the file).
        window.Command("MainMenu.Fill.FilesUp");
        WithDialogs(() => window.Command("MainMenu.Data.Correct"), form => form.Close());
        Assert.Equal(Path.Combine(to, "Moved (2001).avi"), Data.GetPath((int)Data.GetDataRow("Video", videoID)["PathID"]));
    }
}
