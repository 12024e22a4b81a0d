/*
 * The test connects PhotoManager to a PhotoBox subclass, a PrevNext and a Label for the Covers
 * table of one film in a new file. It simulates drops and menu clicks, then checks the stored
 * image IDs, which image is shown and the size text. ResetImages loads a film's images and picks
 * the one to show. NewImageIsAdded fires once for each image stored. The application path,
 * language and icon extensions are set before the box is made.
 */
extern alias Movied;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;
using AccessDatabase = Movied::AccessDatabase;
using Database = Movied::Database;
using Local = Movied::Local;
using Paths = Movied::Paths;
using PhotoBox = Movied::PhotoBox;
using PhotoManager = Movied::PhotoManager;
using PrevNext = Movied::PrevNext;
using Strings = Movied::Strings;

// The cover box of a film's card page: images dropped on the box and added from its menu go into
// the film's Covers, and the previous/next buttons step through them.
public class PhotoManagerTests : IDisposable
{
    readonly string directory = Path.Combine(Path.GetTempPath(), "PhotoManagerTests" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Exposes the protected drop handler and the box's context menu to the test.
    /// </summary>
    class DropBox : PhotoBox
    {
        public DropBox() : base(true) { }

        public void Drop(string path)
        {
            var data = new DataObject(DataFormats.FileDrop, new[] { path });
            // The drop carries one file path as FileDrop data, with no keys held and position 0,
            // 0.
            OnDragDrop(new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        public void Command(string name)
        {
            // Looks only at top-level menu items and clicks each one whose name matches.
            foreach (MenuItem item in ContextMenu.MenuItems)
                if (item.Name == "PhotoMenu." + name)
                    item.PerformClick();
        }
    }

    public PhotoManagerTests()
    {
        Directory.CreateDirectory(directory);
    }

    public void Dispose()
    {
        // The database is closed so that the file can be deleted with the folder.
        Database.VDatabase.Close();
        Directory.Delete(directory, true);
    }

    string WriteImage(string name, int width, int height)
    {
        string path = Path.Combine(directory, name);
        using (var image = new Bitmap(width, height))
            image.Save(path, ImageFormat.Png);
        return path;
    }

    [Fact]
    public void AddsTwoCoversOfAFilmAndStepsThroughThem()
    {
        string path = Path.Combine(directory, "Films.mvd");
        Assert.True(AccessDatabase.Create(path));
        var database = Database.VDatabase;
        // Opened directly on VDatabase, so there is no worker thread and no Join here.
        Assert.True(database.Open(path));
        int filmID = database.AddTheFilm("Metropolis");
        // The language file lies beside Movied.exe, which the program takes for its folder.
        Paths.ApplicationPath = Path.GetDirectoryName(typeof(PhotoBox).Assembly.Location);
        Strings.Language = "English";
        Local.Ikons = new[] { ".png" };

        var box = new DropBox();
        var prevNext = new PrevNext();
        var info = new Label();
        var photos = new PhotoManager(box, prevNext, info, "Covers", "Covers");
        int added = 0;
        photos.NewImageIsAdded += () => added++;
        // 0 is passed as the default image ID. The film has no covers yet, so the box stays empty.
        photos.ResetImages(filmID, 0, "Metropolis");
        Assert.Null(box.Image);

        // A drop puts the image in the box and AddImage stores it. Two rounds raise the event
        // twice.
        box.Drop(WriteImage("front.png", 200, 280));
        box.Command("AddImage");
        box.Drop(WriteImage("back.png", 300, 210));
        box.Command("AddImage");
        Assert.Equal(2, added);
        int[] ids = database.GetImageIDs("Covers", filmID);
        Assert.Equal(2, ids.Length);
        // The image added last, ids[1], is the one shown.
        Assert.Equal(ids[1], photos.ImageID);

        // Shown again from the database, the default cover first.
        photos.ResetImages(filmID, ids[1], "Metropolis");
        Assert.Equal("300 x 210", info.Text);
        // One step forward shows ids[0], the 200 by 280 image, and the label follows.
        prevNext.SelectedIndex = prevNext.SelectedIndex + 1;
        Assert.Equal(ids[0], photos.ImageID);
        Assert.Equal(200, box.Image.Width);
        Assert.Equal("200 x 280", info.Text);
    }
}
