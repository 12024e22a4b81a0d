extern alias Movied;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using AppSettings = Movied::AppSettings;
using MainForm = Movied::MainForm;
using static Steps;

// The jobs on media files from the main window: collect, media info, play, copy to the playing
// folder and the file lists, the other programs list, folder watching, the disc door. The files are
// written here in a temporary folder: AVI headers (the readers read only those) and a DVD's
// VIDEO_TS.IFO.
[Collection("Movied window")]
public class MediaFilesTests : IDisposable
{
    const BindingFlags Members = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    readonly MoviedWindow window;
    readonly string directory = Path.Combine(Path.GetTempPath(), "MediaFilesTests" + Guid.NewGuid().ToString("N"));

    public MediaFilesTests(MoviedWindow window)
    {
        this.window = window;
        Directory.CreateDirectory(directory);
    }

    public void Dispose()
    {
        try { Directory.Delete(directory, true); } catch { }
    }

    // An AVI of 320x240 XVID at 25 frames a second for 8 minutes, padded to a film's 101 MB (sparse).
    // The catalogue tells videos apart by their first bytes: each file gets its name in its junk.
    static string WriteAvi(string folder, string name)
    {
        Directory.CreateDirectory(folder);
        string path = Steps.WriteAvi(Path.Combine(folder, name), "AVI ", 12000, Encoding.ASCII.GetBytes(name));
        using (var file = File.OpenWrite(path))
            file.SetLength(101L * 1024 * 1024);
        return path;
    }

    // Closes the forms of the type T that show up, after giving them to look, until disposed.
    static Timer CloseWhenShown<T>(Action<T> look) where T : Form
    {
        var timer = new Timer { Interval = 200 };
        timer.Tick += (sender, ea) =>
        {
            foreach (Form open in Application.OpenForms)
                if (open is T && open.Visible)
                {
                    look((T)open);
                    open.Close();
                    return;
                }
        };
        timer.Start();
        return timer;
    }

    // The videos of a folder added to a new film, as a folder dropped on the window adds them.
    static int CollectIntoFilm(string folder, string title)
    {
        int filmID = Movied::Database.VDatabase.AddTheFilm(title);
        var collector = new Movied::MediaCollector();
        collector.CollectFilesForInfo(folder);
        using (CloseWhenShown<Movied::InfoForm>(info => { }))
            collector.AddCollectedFiles(filmID, false);
        return filmID;
    }

    static Movied::VideoDataItem VideoOf(string path)
    {
        foreach (Movied::VideoDataItem item in Movied::Database.VDatabase.GetDataItems("Video"))
            if (item.OpenPath == path) return item;
        return null;
    }

    [Fact]
    public void CollectReadsFrameSizeLengthAndCodecsIntoTheCatalogue()
    {
        string videos = Path.Combine(directory, "Videos");
        string path = WriteAvi(videos, "Metropolis 1927 (Restored).avi");
        var collector = new Movied::MediaCollector();
        collector.CollectFilesForInfo(videos);
        Assert.Equal(1, collector.ItemsCount);
        // The report of what was added is closed.
        using (CloseWhenShown<Movied::InfoForm>(info => { }))
            collector.AddCollectedFiles(0, false);

        var video = VideoOf(path);
        Assert.NotNull(video);
        Assert.Equal("320 x 240", video.Frame);
        Assert.Equal(25, video.Frames);
        Assert.Equal("00:08:00", video.Length);
        Assert.Equal("xvid", video.VideoCodec);
        // The year in the file name goes to the film, with another bracket after it too.
        Assert.Equal(1927, Movied::Database.VDatabase.GetFilmItem(video.FilmID).Year);
    }

    [Fact]
    public void APathGoesToTheLetterThatNowCarriesItsVolume()
    {
        // X: now holds another disc, and the volume "Films" is in Y:.
        var drives = Field<System.Collections.ArrayList>(typeof(Movied::FileSystem), "inDrives");
        Type type = typeof(Movied::FileSystem).GetNestedType("InDrive", Members);
        object Drive(char letter, string volume)
        {
            object drive = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            type.GetField("Letter").SetValue(drive, letter);
            type.GetField("Volume").SetValue(drive, volume);
            type.GetField("IsReady").SetValue(drive, true);
            return drive;
        }
        object x = Drive('X', "Other"), y = Drive('Y', "Films");
        drives.Add(x);
        drives.Add(y);
        try
        {
            string path = @"X:\Films\Metropolis.avi";
            Assert.True(Movied::FileSystem.GetRealPath(ref path, "Films"));
            Assert.Equal(@"Y:\Films\Metropolis.avi", path);
        }
        finally
        {
            drives.Remove(x);
            drives.Remove(y);
        }
    }

    [Fact]
    public void DiscReaderTakesTheVideoOfTheIfo()
    {
        // VIDEO_TS.IFO: "DVDVIDEO-VMG", regions (clear bits: 2), the menu's video (MPEG-2, PAL,
        // 16:9, 720 wide) and audio (AC-3).
        string folder = Path.Combine(directory, "VIDEO_TS");
        Directory.CreateDirectory(folder);
        var ifo = new byte[2048];
        Encoding.ASCII.GetBytes("DVDVIDEO-VMG").CopyTo(ifo, 0);
        ifo[35] = 0xFD;
        ifo[256] = 0x40 | 0x10 | 0x04;
        File.WriteAllBytes(Path.Combine(folder, "VIDEO_TS.IFO"), ifo);
        var item = new Movied::MediaFileItem(Path.Combine(folder, "VIDEO_TS.IFO"));
        Assert.Equal("720 x 405", item.FrameSides);
        Assert.Equal("16 : 9", item.FrameSized);
        Assert.Equal("mpg2", item.VideoCodec);
        Assert.Equal("AC3", item.AudioCodec);
        Assert.Equal("PAL (2)", item.Remark);
        Assert.Equal("25", item.FramesRate);
    }

    [Fact]
    public void MediaInfoShowsTheReportOfTheVideo()
    {
        string path = WriteAvi(Path.Combine(directory, "Faust"), "Faust.avi");
        CollectIntoFilm(Path.GetDirectoryName(path), "Faust");
        string report = null;
        Control[] line = null;
        // MediaInfo.dll (the stand-in over libmediainfo) is looked for from the program's folder.
        using (CloseWhenShown<Movied::GetMediaInfo>(form => { report = form.infoText; line = new[] { "Changed", "Copy", "OK", "Cancel" }.Select(name => Find(form, name)).ToArray(); }))
            MainForm.ShowMediaInfo(VideoOf(path));
        Assert.Contains("Audio Video Interleave", report);
        Assert.Contains("320 pixels", report);
        // The check boxes and the buttons stand side by side in the line below the report.
        for (int index = 1; index < line.Length; index++)
            Assert.True(line[index - 1].Right < line[index].Left, line[index].Name);
    }

    [Fact]
    public void PlayWritesThePlaylistStartsThePlayerAndKeepsThePartPlayed()
    {
        string folder = Path.Combine(directory, "Nosferatu");
        string part1 = WriteAvi(folder, "Nosferatu part 1.avi"), part2 = WriteAvi(folder, "Nosferatu part 2.avi");
        int filmID = CollectIntoFilm(folder, "Nosferatu");
        // The player named by the setting: a script that writes down what it is given.
        string player = Path.Combine(directory, "player.sh"), args = player + ".args";
        File.WriteAllText(player, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.args\"\n");
        System.Diagnostics.Process.Start("chmod", "+x " + player).WaitForExit();
        string saved = AppSettings.DefaultPlayer;
        bool playlist = AppSettings.CreatePlaylist;
        var started = typeof(MainForm).GetField("started", Members);
        // Plays the item and gives what the player got.
        Func<Movied::DataItem, string> play = item =>
        {
            File.Delete(args);
            // Starts closer than three seconds apart are dropped.
            started.SetValue(null, DateTime.MinValue);
            MainForm.PlayVideo(item, false);
            for (int i = 0; i < 50 && !File.Exists(args); i++) System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(100);
            return File.ReadAllText(args).Trim();
        };
        try
        {
            AppSettings.DefaultPlayer = player;
            AppSettings.CreatePlaylist = true;
            string m3u = play(Movied::Database.VDatabase.GetFilmItem(filmID));
            Assert.Equal(".m3u", Path.GetExtension(m3u));
            Assert.Equal(new[] { "#EXTM3U", part1, part2 }, File.ReadAllLines(m3u));

            // The second part played alone is kept in Played.mvi and played next for the film.
            Assert.Equal(part2, play(VideoOf(part2)));
            AppSettings.CreatePlaylist = false;
            Assert.Equal(part2, play(Movied::Database.VDatabase.GetFilmItem(filmID)));
        }
        finally
        {
            AppSettings.DefaultPlayer = saved;
            AppSettings.CreatePlaylist = playlist;
        }
    }

    [Fact]
    public void ACoverAddedToAWatchedFolderIsFound()
    {
        string covers = Path.Combine(directory, "Covers");
        Directory.CreateDirectory(covers);
        var config = Movied::Config.Current;
        string coverIn = config.CoverFolderIn, coverDB = config.CoverFolderDB;
        try
        {
            config.CoverFolderIn = config.CoverFolderDB = covers;
            Movied::Database.lastVideoPath = null;
            // The search keeps the folder's listing and watches the folder for new pictures.
            Assert.Null(Movied::Database.FindImageFile("Sunrise", 0));
            // Mono's watcher begins on a thread of its own.
            System.Threading.Thread.Sleep(1000);
            File.WriteAllBytes(Path.Combine(covers, "Sunrise.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            string found = null;
            for (int i = 0; i < 50 && found == null; i++)
            {
                System.Threading.Thread.Sleep(100);
                found = Movied::Database.FindImageFile("Sunrise", 0);
            }
            Assert.Equal(Path.Combine(covers, "Sunrise.jpg"), found);
        }
        finally
        {
            config.CoverFolderIn = coverIn;
            config.CoverFolderDB = coverDB;
        }
    }

    [Fact]
    public void CopyToPlayCopiesOnItsThreadIntoTheListOfPlayingFiles()
    {
        string source = Path.Combine(directory, "Videos", "Sunrise 1927.avi"), playing = Path.Combine(directory, "Playing");
        Directory.CreateDirectory(Path.GetDirectoryName(source));
        Directory.CreateDirectory(playing);
        File.WriteAllText(source, "a film");
        var config = Movied::Config.Current;
        config.CopiedPlaying = config.PlayingFolder = playing;

        // Only files of another drive are copied: here every path has the one root.
        string told = null;
        using (CloseWhenShown<Movied::InfoForm>(info => told = info.Text))
            MainForm.CopyToPlay(new StringCollection { source });
        Assert.NotNull(told);
        Assert.Empty(Directory.GetFiles(playing));

        // The copy itself, on its thread as CopyToPlay starts it.
        var paths = Activator.CreateInstance(typeof(MainForm).GetNestedType("CopyPaths", Members), playing, new StringCollection { source });
        Movied::Threading.RunInThread(o => Call(typeof(MainForm), "CopyFiles", o), paths).Join();
        string copy = Assert.Single(Directory.GetFiles(playing, "*", SearchOption.AllDirectories));
        Assert.Equal("a film", File.ReadAllText(copy));

        // The list of playing files has it, and shows it.
        Assert.Contains(source, MainForm.GetFilesList(0).Sources);
        bool shown = false;
        using (CloseWhenShown<Movied::FileListForm>(form => shown = true))
            Call(typeof(MainForm), "ShowFilesList", 0, false);
        Assert.True(shown);
    }

    [Fact]
    public void AProgramOfTheListIsStartedWithTheVideo()
    {
        string path = WriteAvi(Path.Combine(directory, "Tabu"), "Tabu.avi");
        CollectIntoFilm(Path.GetDirectoryName(path), "Tabu");
        string program = Path.Combine(directory, "recorder.sh"), args = program + ".args";
        File.WriteAllText(program, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.args\"\n");
        System.Diagnostics.Process.Start("chmod", "+x " + program).WaitForExit();
        // A program for videos given the file ("%a"; for videos, use files, only the file), as the
        // list's dialog adds it.
        var programs = Movied::OpenListForm.Working;
        int index = programs.Insert(-1, "Recorder", program, "%a", 4 | 16 | 128, 0);
        try
        {
            // The line the program gets for a video.
            Assert.Equal(path, Movied::OpenListForm.GetLine(VideoOf(path), null, programs.Argms[index], programs.Items[index]));
            // Opened from the list with no item chosen (the window's lists stay empty while it is
            // not shown), the program starts on an empty line.
            Assert.True((bool)Call(window.Form, "OpenFromList", index));
            for (int i = 0; i < 50 && !File.Exists(args); i++) System.Threading.Thread.Sleep(100);
            Assert.True(File.Exists(args));
        }
        finally
        {
            programs.RemoveFromList(index);
        }
    }

    [Fact]
    public void TheDiscDoorGoesToTheStandInAndStaysShut()
    {
        // There is no MCI device here: winmm's mciSendString (libwin32.so) refuses the open, so no
        // door command is sent and the door is not taken for open.
        var drive = new Movied::CDRomDrive(new DriveInfo("/"));
        Movied::CDRomDrive.OpenDoor(drive, 0);
        Assert.False(drive.IsOpen);
        Assert.False(Field<bool>(drive, "doorOpen"));
    }
}
