/*
 * Tests make a new catalogue file in a temporary folder of their own, open it the way the program
 * does, write through VideoDatabase and check what reads back after closing and reopening. The
 * Open helper asserts each stage of opening, so a failed open stops the test before any data call.
 * Each test owns its folder and path. Dispose closes that path and deletes the folder, so no file
 * is shared between tests.
 */
extern alias Movied;
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;
using AccessDatabase = Movied::AccessDatabase;
using Database = Movied::Database;
using VideoDatabase = Movied::VideoDatabase;

// The catalogue file on the OleDb stand-in (stubs/OleDb over SQLite): a new file made from Movied.sql,
// opened as the program opens it (Database.Open and its worker thread), written and read back.
public class DataTests : IDisposable
{
    /// <summary>
    /// The Guid in "N" form (32 hex digits, no dashes) gives every test instance a folder of its
    /// own, so runs never meet each other's files.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "MoviedData" + Guid.NewGuid().ToString("N"));
    readonly string path;

    public DataTests()
    {
        Directory.CreateDirectory(folder);
        path = Path.Combine(folder, "Movied.mvd");
    }

    public void Dispose()
    {
        // Close must come before the delete, because an open connection can keep the file in use.
        // Dispose always calls it, even when the test never opened the path.
        Database.Close(path);
        Directory.Delete(folder, true);
    }

    static VideoDatabase Open(string path)
    {
        // Open only starts the opening and Join waits for it. IsOpen is the only check that the
        // path actually became the current catalogue, as FileThatIsNoDatabaseDoesNotOpen shows.
        Assert.True(Database.Open(path));
        Assert.True(Database.Join());
        Assert.True(Database.IsOpen(path));
        return Database.VDatabase;
    }

    static int AddGenre(VideoDatabase db, string name)
    {
        DataRow row = db.GetDataTable("Genres").NewRow();
        // The stored name and the local name get the same text, so the genre is found by either
        // one.
        row["GenreName"] = row["LocalName"] = name;
        int genreID = db.UpdateDataRow("Genres", row);
        // The genre dictionary is refreshed after the save, so later lookups by name, such as
        // GetFlagsFromList, see the new genre.
        db.UpdateDictionary("Genres");
        return genreID;
    }

    [Fact]
    public void NewDatabaseKeepsFilmAndPerson()
    {
        // The new-database job takes the file from NewDataForm's folder and name.
        using (var newData = new Movied::NewDataForm { ItemPath = folder, ItemText = "Movied" })
        {
            // FilePath is the folder joined with ItemText and the .mvd extension, which is exactly
            // the path the constructor built.
            Assert.Equal(path, newData.FilePath);
        }
        Assert.True(AccessDatabase.Create(path));
        VideoDatabase db = Open(path);
        AddGenre(db, "Horror");
        int filmID = db.AddTheFilm("Alien");
        DataRow film = db.GetFilmRow(filmID);
        film["Year"] = (short)1979;
        film["MeanRating"] = 8.5f;
        film["Genres"] = db.GetFlagsFromList("Genres", "Horror");
        film["Director"] = "Ridley Scott";
        // Saved under a culture with other date and time separators, the update times still read back.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // Only the save and the close run under the other culture. The finally block puts the old
        // culture back, so later code on this thread is not affected.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("fi-FI");
        int personID;
        try
        {
            db.UpdateTables();
            // Saving the Director text must have made a person row. Its ID is taken before Close
            // and compared with the film's director links after the reopen.
            personID = db.FindPerson("Ridley Scott", false);
            Database.Close(path);
        }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
        // The VideoDatabase object still exists after Close but reports itself closed. Open hands
        // back Database.VDatabase again.
        Assert.False(db.IsOpen);

        db = Open(path);
        film = db.GetFilmRow(filmID);
        Assert.Equal("Alien", film["Original"]);
        Assert.Equal((short)1979, film["Year"]);
        Assert.Equal(8.5f, film["MeanRating"]);
        // Genres is stored as a flag mask. GetFlagsList turns the mask back into the name
        // "Horror".
        Assert.Equal("Horror", db.GetFlagsList("Genres", (int)film["Genres"]));
        Assert.Equal("Ridley Scott", film["Director"]);
        Assert.True(personID > 0);
        Assert.Equal(new[] { personID }, db.GetFilmDirectorIDs(filmID));
    }

    [Fact]
    public void InsertReplacesTemporaryKeys()
    {
        Assert.True(AccessDatabase.Create(path));
        VideoDatabase db = Open(path);
        DataTable genres = db.GetDataTable("Genres");
        DataRow first = genres.NewRow(), second = genres.NewRow();
        first["GenreName"] = "Drama";
        second["GenreName"] = "Comedy";
        // With false, the row is only added to the table in memory. It gets a negative temporary
        // key until it is saved.
        db.UpdateDataRow("Genres", first, false);
        db.UpdateDataRow("Genres", second, false);
        Assert.True((int)first[0] < 0 && (int)second[0] < 0);

        // UpdateTable returns the number of rows written and replaces the temporary keys with the
        // file's keys in the order the rows were added: Drama 1, Comedy 2. The next genre saved
        // then gets 3.
        Assert.Equal(2, db.UpdateTable("Genres"));
        Assert.Equal(1, first[0]);
        Assert.Equal(2, second[0]);
        Assert.Equal(3, AddGenre(db, "War"));
    }

    [Fact]
    public void FailedSaveIsTriedOnceMoreThenGivenUp()
    {
        Assert.True(AccessDatabase.Create(path));
        VideoDatabase db = Open(path);
        DataRow row = db.GetDataTable("Genres").NewRow();
        row["GenreName"] = "Drama";
        db.UpdateDataRow("Genres", row, false);
        // A second connection to the same file drops the table behind the open database, so the
        // next write of Genres has to fail.
        AccessDatabase other = new AccessDatabase();
        Assert.True(other.Open(path, true));
        other.ExecuteScalar("DROP TABLE [Genres]");
        other.CloseConnection();

        Stopwatch watch = Stopwatch.StartNew();
        // 0 means nothing was saved. The time taken of at least 200 ms shows one wait before a
        // second try. The row stays Added with its negative key, so it can still be saved later.
        Assert.Equal(0, db.UpdateTable("Genres"));
        Assert.True(watch.ElapsedMilliseconds >= 200);
        Assert.Equal(DataRowState.Added, row.RowState);
        Assert.True((int)row[0] < 0);
    }

    [Fact]
    public void SamePathOpensOnce()
    {
        Assert.True(AccessDatabase.Create(path));
        Open(path);
        // A second Open of the path that is already open returns false and leaves that catalogue
        // open.
        Assert.False(Database.Open(path));
        Assert.True(Database.IsOpen(path));
    }

    [Fact]
    public void FileThatIsNoDatabaseDoesNotOpen()
    {
        string text = Path.Combine(folder, "Text.mvd");
        File.WriteAllText(text, "This is a text file and not a catalogue of films at all.");
        // CanOpen refuses both a file that is no database and a path that does not exist.
        Assert.False(Database.VDatabase.CanOpen(text));
        Assert.False(Database.VDatabase.CanOpen(Path.Combine(folder, "Missing.mvd")));
        // Open and Join still return true here, because they only report that the opening was
        // started and has finished. The failure shows only in IsOpen.
        Assert.True(Database.Open(text));
        Assert.True(Database.Join());
        Assert.False(Database.IsOpen(text));
        Assert.False(Database.VDatabase.IsOpen);
    }
}
