/*
 * Tests drive the shared main window through its own commands and through private MainForm methods
 * called by name. The xUnit collection keeps them from running alongside other tests that use the
 * window. Each modal dialog is answered by the steps given to WithDialogs, and the returned
 * sequence lists the dialog class names in the order they appeared. Films are made directly in the
 * database by NewFilm. A test then selects items, runs a command and reads the data back after
 * window.Reopen. Static settings changed for a command (modifier flags, options, folders) are
 * reset in finally blocks, because the window, its database and these settings outlive each test.
 */
extern alias Movied;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;
using static Steps;

// Adding, editing and removing items from the main window's own commands, on the shared window's
// database. Each dialog that a command shows is answered in turn from a timer, with one harmless
// mistake where the dialog checks its values.
[Collection("Movied window")]
public class EditingTests : IDisposable
{
    readonly MoviedWindow window;
    /// <summary>
    /// Static so that the static helpers Select and QuickEdit can reach it. It is set again from
    /// the fixture in each constructor.
    /// </summary>
    static MainForm main;
    /// <summary>
    /// Always read through Database.VDatabase rather than kept, so it follows the database across
    /// reopening.
    /// </summary>
    static Movied::VideoDatabase Data { get { return Movied::Database.VDatabase; } }

    // Files to open, outside the folders that the database knows.
    readonly string imports = Path.Combine(Path.GetTempPath(), "EditingTests" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // A failed cleanup is ignored so that it cannot fail the test.
        try { Directory.Delete(imports, true); } catch { }
    }

    public EditingTests(MoviedWindow window)
    {
        Directory.CreateDirectory(imports);
        this.window = window;
        main = window.Form;
        // The lists select their items once they are on the screen.
        window.Load();
    }

    static void SetStatic(Type type, string name, object value)
    {
        // Reaches public or non-public static fields. If no field has that name, GetField returns
        // null and the call throws NullReferenceException.
        type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    static void PressText(Control parent, string text)
    {
        // Searches depth-first through nested containers for a Button whose text matches.
        foreach (Control control in parent.Controls)
        {
            if (control is Button && control.Text == text) { ((Button)control).PerformClick(); return; }
            PressText(control, text);
        }
    }

    /// <summary>
    /// Answers for the message dialogs, which the seen sequences list as InfoForm.
    /// </summary>
    static Action<Form> Yes = form => Press(form, "Yes");
    static Action<Form> No = form => Press(form, "No");
    static Action<Form> OK = form => Press(form, "OK");
    static DataRow[] Rows(string table)
    {
        // Select with no filter returns every row of the table in memory.
        return Data.GetDataTable(table).Select();
    }

    [Fact]
    public void AddVideoOfANewFilm()
    {
        string file = Path.Combine(imports, "Alien (1979).avi");
        File.WriteAllBytes(file, new byte[1024]);
        // The array is cast to object so that it is passed as one argument and not spread out as a
        // params list.
        var seen = WithDialogs(() => Call(main, "ImportPaths", (object)new[] { file }),
            Yes, // the file's folder is not one of the database's yet
            Step<Movied::SetVideoForm>(form => { form.FilmTitle = ""; OK(form); }), // an empty title is refused
            Step<Movied::SetVideoForm>(form => { Assert.True(form.Visible); form.FilmTitle = "Alien|1979"; OK(form); }),
            No); // no web info here
        // In order: the folder question, the refused empty title, the accepted title, then the
        // web-info question.
        Assert.Equal(new[] { "InfoForm", "SetVideoForm", "SetVideoForm", "InfoForm" }, seen);
        window.Reopen();
        // The title "Alien|1979" was split at the bar: Original is "Alien" and Year is 1979.
        DataRow film = Assert.Single(Rows("Films"), row => row["Original"] as string == "Alien");
        Assert.Equal((short)1979, film["Year"]);
        Assert.Single(Rows("Video"), row => (int)row["FilmID"] == (int)film["FilmID"]);
    }

    [Fact]
    public void QuickEditOfFilmPersonActionAndVideo()
    {
        int videoID, filmID = NewFilm("Quick Film", out videoID, out _);
        int personID = AddRow("Persons", "FirstName", "Ann", "LastName", "Quick");
        int actionID = AddRow("Actions", "FilmID", filmID, "Action", "Bought", "Date", DateTime.Today);
        int soundID = AddRow("SoundTypes", "TypeName", "Stereo", "LocalName", "Stereo");
        // The new sound type is applied before the dialog that picks it is built.
        Movied::LineItem.ApplyChange("SoundTypes");
        // RefreshItems with true reloads the lists, so Select can find the rows just added.
        Call(main, "RefreshItems", true);

        // Which dialog EditSelected shows depends on the list and on the flags, as the expected
        // form types show. On films, Alt alone edits the short line and Alt with Shift edits the
        // info.
        Select("Films", filmID);
        WithDialogs(() => QuickEdit(true, false, false),
            Step<Movied::SetMoviePlus>(form => { form.ItemText = "A short line"; OK(form); }));
        WithDialogs(() => QuickEdit(true, true, false),
            Step<Movied::SetMovieInfo>(form => { form.Info = "More about it"; OK(form); }));

        Select("Himen", personID);
        WithDialogs(() => QuickEdit(false, false, false),
            Step<Movied::SetHimanPlus>(form => { ((Movied::InputItem)Field<object>(form, "birthPlace")).Text = "Oslo"; OK(form); }));
        WithDialogs(() => QuickEdit(true, true, false),
            Step<Movied::SetHimanInfo>(form => { form.Info = "Plays the lead"; OK(form); }));

        // On the actions list, no modifier edits the action's name. The empty name is refused and
        // the dialog is shown again.
        Select("FDone", actionID);
        WithDialogs(() => QuickEdit(false, false, false),
            Step<Movied::SetActionName>(form => { form.ItemText = ""; OK(form); }), // an empty name is refused
            Step<Movied::SetActionName>(form => { form.ItemText = "Lent"; OK(form); }));
        WithDialogs(() => QuickEdit(true, true, false),
            Step<Movied::SetActionInfo>(form => { form.Info = "To a friend"; OK(form); }));

        Select("Video", videoID);
        WithDialogs(() => QuickEdit(true, false, false),
            Step<Movied::SetVideoPlus>(form => { form.ItemText = "Director's cut"; OK(form); }));
        WithDialogs(() => QuickEdit(true, true, false),
            Step<Movied::SetVideoInfo>(form => { form.Info = "From a DVD"; OK(form); }));
        // On the video list, Alt with Ctrl opens the sound type dialog. Its combo value is set to
        // the new type's ID.
        WithDialogs(() => QuickEdit(true, false, true),
            Step<Movied::SetSoundType>(form => { ((Movied::ComboItem)Field<object>(form, "soundType")).Value = soundID; OK(form); }));

        // Every field edited above is checked after the reopen.
        window.Reopen();
        Assert.Equal("A short line", Value<string>("Films", filmID, "Short"));
        Assert.Equal("More about it", Value<string>("Films", filmID, "Plus"));
        Assert.Equal("Oslo", Value<string>("Persons", personID, "BirthPlace"));
        Assert.Equal("Plays the lead", Value<string>("Persons", personID, "Additional"));
        Assert.Equal("Lent", Value<string>("Actions", actionID, "Action"));
        Assert.Equal("To a friend", Value<string>("Actions", actionID, "Info"));
        Assert.Equal("Director's cut", Value<string>("Video", videoID, "Plus"));
        Assert.Equal("From a DVD", Value<string>("Video", videoID, "Info"));
        Assert.Equal(soundID, Value<int>("Video", videoID, "SoundTypeID"));
    }

    [Fact]
    public void RenameTheFileOfAVideo()
    {
        int videoID; string file;
        NewFilm("Rename Film", out videoID, out file);
        Select("Video", videoID);
        // With no modifier on the video list, the command asks for a new file name.
        WithDialogs(() => QuickEdit(false, false, false),
            Step<Movied::SetFileName>(form => { form.NextText = ""; OK(form); }), // an empty name is refused
            Step<Movied::SetFileName>(form => { form.NextText = "Renamed Film"; OK(form); }));
        // Only the name was given: the file stays in its folder and keeps its .avi extension.
        string renamed = Path.Combine(Path.GetDirectoryName(file), "Renamed Film.avi");
        Assert.True(File.Exists(renamed));
        Assert.False(File.Exists(file));
        window.Reopen();
        // After the reopen, the video item's OpenPath points to the renamed file.
        Assert.Equal(renamed, ((Movied::VideoDataItem)Data.GetDataItem("Video", videoID)).OpenPath);
    }

    [Fact]
    public void RemoveItemsAndFiles()
    {
        int videoID, filmID = NewFilm("Removed Film", out videoID, out string file);
        int otherVideo, otherFilm = NewFilm("Dropped Film", out otherVideo, out string otherFile);
        // Rows and files are removed only where the options allow it.
        Movied::AppSettings.CanDeleteRows = Movied::AppSettings.RemoveStuff = true;
        Movied::Config.Current.RowsToDelete = 63;
        try
        {
            Select("Films", filmID);
            // RemoveIt on the film removes its rows, including its video row, but leaves the video
            // file on disk, as the checks below show.
            WithDialogs(() => window.Command("ListMenu.RemoveIt"), Yes);
            // The file of a video is deleted only by its own command.
            Select("Video", otherVideo);
            // DeleteIt on the other film's video also deletes that video's file.
            WithDialogs(() => window.Command("ListMenu.DeleteIt"), Yes);
        }
        finally
        {
            Movied::AppSettings.CanDeleteRows = Movied::AppSettings.RemoveStuff = false;
            Movied::Config.Current.RowsToDelete = 0;
        }
        window.Reopen();
        Assert.Null(Data.GetDataRow("Films", filmID));
        Assert.Null(Data.GetDataRow("Video", videoID));
        Assert.True(File.Exists(file));
        Assert.False(File.Exists(otherFile));
    }

    [Fact]
    public void PersonsAndStudiosOfAFilm()
    {
        int filmID = NewFilm("Cast Film", out _, out _);
        int actorID = AddRow("Persons", "FirstName", "Bo", "LastName", "Actor");
        int directorID = AddRow("Persons", "FirstName", "Di", "LastName", "Rector");
        int newcomerID = AddRow("Persons", "FirstName", "Ca", "LastName", "Newcomer");
        int studioID = AddRow("Studios", "StudioName", "Big Studio", "LocalName", "Big Studio");
        Call(main, "RefreshItems", true);

        // The current person goes in the current film as an actor, with Shift as its director.
        Select("Films", filmID);
        Select("Himen", actorID);
        // The first Person command links the selected person to the film as an actor (RoleID 1 in
        // the check below).
        Assert.True(window.Command("MenuItems.Person"));
        Select("Himen", directorID);
        // With isShift set, the same command links the person as director (RoleID 3).
        Movied::Common.isShift = true;
        try { Assert.True(window.Command("MenuItems.Person")); }
        finally { Movied::Common.isShift = false; }

        // With Ctrl on the films list the persons are picked in the list of all.
        Select("Films", filmID);
        Movied::Common.isControl = true;
        try
        {
            WithDialogs(() => window.Command("MenuItems.InFilm"), Step<Movied::PersonsForm>(form =>
            {
                foreach (ListViewItem item in form.listView.Items)
                    item.Checked |= ((Movied::DataItem)item.Tag).ItemID == newcomerID;
                OK(form);
            }));
        }
        finally { Movied::Common.isControl = false; }
        // The studios, as with Caps Lock on.
        WithDialogs(() => MainForm.SetFilmNames(filmID, null, false), Step<Movied::StudiosForm>(form =>
        {
            form.listView.Items[0].Checked = true;
            OK(form);
        }));

        window.Reopen();
        // Each role becomes a "person:role" string and both sides are sorted, so the order of the
        // rows does not matter.
        var roles = Rows("PRoles").Where(row => (int)row["FilmID"] == filmID)
            .Select(row => (int)row["PersonID"] + ":" + (int)row["RoleID"]).OrderBy(role => role);
        Assert.Equal(new[] { actorID + ":1", directorID + ":3", newcomerID + ":1" }.OrderBy(role => role), roles);
        Assert.Single(Rows("FilmMade"), row => (int)row["FilmID"] == filmID && (int)row["StudioID"] == studioID);
    }

    [Fact]
    public void ViewingsOfAFilm()
    {
        int filmID = NewFilm("Seen Film", out _, out _);
        Select("Films", filmID);
        WithDialogs(() => window.Command("MainTool.SetList"),
            Step<Movied::SetSeenForm>(form => { OK(form); }), // a viewing without a date is refused
            Step<Movied::SetSeenForm>(form => { form.Date = new DateTime(2020, 5, 1); ((Movied::DateItem)Field<object>(form, "date")).Checked = true; OK(form); }));
        window.Reopen();
        DataRow seen = Assert.Single(Rows("FilmSeen"), row => (int)row["FilmID"] == filmID);
        // Only the day part is compared.
        Assert.Equal(new DateTime(2020, 5, 1), ((DateTime)seen["Date"]).Date);
        Assert.True(Value<bool>("Films", filmID, "Seen"));

        // The seen mark is switched off and on from the list's menu.
        Select("Films", filmID);
        // The IsSeen command switches the mark off. UpdateTables writes the change before the
        // reopen.
        Assert.True(window.Command("MenuItems.IsSeen"));
        Data.UpdateTables();
        window.Reopen();
        Assert.False(Value<bool>("Films", filmID, "Seen"));
    }

    [Fact]
    public void AddAnActionToAFilm()
    {
        int filmID = NewFilm("Done Film", out _, out _);
        // The new action type has all four assign and remove fields at 0.
        int typeID = AddRow("ActionTypes", "TypeName", "Lent", "LocalName", "Lent", "FAssigns", 0, "FRemoves", 0, "VAssigns", 0, "VRemoves", 0);
        Movied::LineItem.ApplyChange("ActionTypes");
        Select("Films", filmID);
        int actionID = 0;
        // The lambda captures the ID that AddHaveDoneItem returns; it is checked to be non-zero
        // below.
        WithDialogs(() => actionID = MainForm.AddHaveDoneItem(true, false, false, false),
            Step<Movied::SetActionForm>(form => { OK(form); }), // an action without a name is refused
            Step<Movied::SetActionForm>(form => { form.ItemName = "Lent to Bo"; form.ActionType = typeID; OK(form); }));
        Assert.NotEqual(0, actionID);
        window.Reopen();
        Assert.Equal(filmID, Value<int>("Actions", actionID, "FilmID"));
        Assert.Equal("Lent to Bo", Value<string>("Actions", actionID, "Action"));
        Assert.Equal(typeID, Value<int>("Actions", actionID, "TypeID"));
    }

    [Fact]
    public void AddMediaFileToAFilm()
    {
        int videoID, filmID = NewFilm("Media Film", out videoID, out string video);
        // A subtitle file beside the video, with the same base name.
        string file = Path.ChangeExtension(video, ".srt");
        File.WriteAllText(file, "1\n00:00:01,000 --> 00:00:02,000\nHello\n");
        Select("Films", filmID);
        var seen = WithDialogs(() => Call(main, "ImportPaths", (object)new[] { file }),
            Yes, // the file's folder is not one of the media folders yet
            Step<Movied::SetMediaForm>(form => { form.ItemName = "Missing"; OK(form); }), // no such file
            Step<Movied::SetMediaForm>(form => { form.FilePath = file; form.CurrentMovie = true; OK(form); }));
        Assert.Equal(new[] { "InfoForm", "SetMediaForm", "SetMediaForm" }, seen);
        window.Reopen();
        DataRow media = Assert.Single(Rows("Media"), row => (int)row["FilmID"] == filmID);
        Assert.Equal(videoID, (int)media["VideoID"]);
    }

    [Fact]
    public void AddAFilmOfTheFilesInAFolder()
    {
        string folder = Path.Combine(imports, "Serial Parts");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, "Part 1.avi"), new byte[1024]);
        File.WriteAllBytes(Path.Combine(folder, "Part 2.avi"), new byte[1024]);
        var seen = WithDialogs(() => Call(main, "ImportPaths", (object)new[] { folder }),
            Yes, // the folder is not one of the database's yet
            Step<Movied::SetMovieForm>(form => { form.FilmTitle = ""; OK(form); }), // an empty title is refused
            Step<Movied::SetMovieForm>(form => { form.FilmTitle = "Folder Film"; OK(form); }),
            Yes, // add the two files found
            form => Press(form, "Close")); // what was added
        // In order: the folder question, the refused empty title, the accepted title, the question
        // whether to add the files found, and the summary closed with its Close button.
        Assert.Equal(new[] { "InfoForm", "SetMovieForm", "SetMovieForm", "InfoForm", "InfoForm" }, seen);
        window.Reopen();
        DataRow film = Assert.Single(Rows("Films"), row => row["Original"] as string == "Folder Film");
        // Both files found in the folder became videos of the one new film.
        Assert.Equal(2, Rows("Video").Count(row => (int)row["FilmID"] == (int)film["FilmID"]));
    }

    static void SaveImage(string path)
    {
        // A blank 30 by 40 PNG. Only a readable image is needed, not any particular picture.
        using (var bitmap = new System.Drawing.Bitmap(30, 40))
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
    }

    [Fact]
    public void CoversOfFilmsAndTheirExport()
    {
        // The film's menu finds its cover by its title in the covers folder.
        int autoID = NewFilm("Auto Cover", out _, out _);
        SaveImage(Path.Combine(imports, "Auto Cover.png"));
        string covers = Movied::Config.Current.CoverFolderIn;
        // The covers folder points to the import folder for this one command and is restored in
        // finally.
        Movied::Config.Current.CoverFolderIn = imports;
        Select("Films", autoID);
        try { WithDialogs(() => Assert.True(window.Command("MenuItems.ACover"))); }
        finally { Movied::Config.Current.CoverFolderIn = covers; }
        // An opened image becomes the cover of the selected film.
        int openedID = NewFilm("Opened Cover", out _, out _);
        string image = Path.Combine(imports, "Poster.png");
        SaveImage(image);
        Select("Films", openedID);
        // With a film selected, opening an image needs no dialog at all.
        WithDialogs(() => Call(main, "ImportPaths", (object)new[] { image }));
        window.Reopen();
        foreach (int filmID in new[] { autoID, openedID })
            Assert.Single(Rows("Covers"), row => (int)row["FilmID"] == filmID && (int)row["CoverID"] == Value<int>("Films", filmID, "CoverID"));

        // The covers are saved as image files in the folder chosen.
        string export = Path.Combine(window.Folder, "Export");
        Movied::Config.Current.CoverFolderEx = export;
        // The export dialog's OK button is found by its text anywhere in the form.
        WithDialogs(() => window.Command("MainMenu.Data.Images.Cover"), form => PressText(form, "OK"));
        // The exported files are named after the film titles.
        Assert.Contains("Auto Cover", Directory.GetFiles(export).Select(Path.GetFileNameWithoutExtension));
        Assert.Contains("Opened Cover", Directory.GetFiles(export).Select(Path.GetFileNameWithoutExtension));
    }

    [Fact]
    public void InfoOfAPersonsPhoto()
    {
        int personID = AddRow("Persons", "FirstName", "Pat", "LastName", "Photo");
        string image = Path.Combine(imports, "Pat.png");
        SaveImage(image);
        int photoID = Data.AddPhoto("PPhotos", personID, File.ReadAllBytes(image));
        // As a photo page of the cards asks for the info of a photo added in its photo box.
        var form = (Movied::SetPhotoForm)Movied::BaseForm.GetForm("SetPhotoForm");
        form.DataRow = Data.GetDataRow("Photos", photoID);
        form.Photo = System.Drawing.Image.FromFile(image);
        // RequestValues returns true once the dialog has been accepted with OK.
        WithDialogs(() => Assert.True(form.RequestValues()), Step<Movied::SetPhotoForm>(shown =>
        {
            // The dialog has exactly one photo box, and it shows the image that was handed in.
            Assert.NotNull(All<Movied::PhotoBox>(shown).Single().Image);
            shown.Info = "At home";
            shown.Date = new DateTime(2021, 6, 2);
            ((Movied::DateItem)Field<object>(shown, "date")).Checked = true;
            OK(shown);
        }));
        window.Reopen();
        Assert.Equal("At home", Value<string>("Photos", photoID, "Info"));
        Assert.Equal(new DateTime(2021, 6, 2), Value<DateTime>("Photos", photoID, "Date").Date);
        // AddPhoto has linked the photo to the person in PPhotos.
        Assert.Single(Rows("PPhotos"), row => (int)row["PersonID"] == personID && (int)row["PhotoID"] == photoID);
    }

    static IEnumerable<T> All<T>(Control parent) where T : Control
    {
        foreach (Control control in parent.Controls)
        {
            if (control is T) yield return (T)control;
            foreach (T found in All<T>(control)) yield return found;
        }
    }

    /// <summary>
    /// A film with one video file in a folder of its own, made through the database.
    /// </summary>
    int NewFilm(string title, out int videoID, out string file)
    {
        // Each title gets a folder of its own, so the files of different tests stay apart.
        string folder = Path.Combine(window.Folder, title);
        Directory.CreateDirectory(folder);
        file = Path.Combine(folder, title + ".avi");
        File.WriteAllBytes(file, new byte[1024]);
        int filmID = Data.AddTheFilm(title);
        Assert.True(Movied::Database.AddVideoItem(new Movied::MediaFileItem(file), filmID, out videoID, false, false));
        // The film is saved and the lists are refreshed, so Select can find the film and its
        // video.
        Data.UpdateTables();
        Call(main, "RefreshItems", true);
        return filmID;
    }

    static void Select(string list, int id)
    {
        // A non-zero result means the item was found and made current.
        Assert.NotEqual(0, Call(main, "ActivateTheItem", Data.GetDataItem(list, id)));
    }

    /// <summary>
    /// Runs what the EditItem command runs with the modifier keys held.
    /// </summary>
    static void QuickEdit(bool alt, bool shift, bool control)
    {
        // Setting alternative takes the place of holding Alt.
        SetStatic(typeof(Movied::MainBase), "alternative", alt);
        Movied::Common.isShift = shift;
        Movied::Common.isControl = control;
        try { Call(main, "EditSelected", false); }
        finally
        {
            // Reset in finally, so a failing dialog step does not leave the keys held for later
            // tests.
            SetStatic(typeof(Movied::MainBase), "alternative", false);
            Movied::Common.isShift = Movied::Common.isControl = false;
        }
    }

    static T Value<T>(string table, int id, string field)
    {
        // The cast throws if the field holds another type. A missing row makes the indexer call
        // throw.
        return (T)Data.GetDataRow(table, id)[field];
    }
}
