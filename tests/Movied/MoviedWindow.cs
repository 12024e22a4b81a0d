extern alias Movied;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;

// Movied's start as Main makes it behind Program.Init (the licence check, which stays in force): the
// settings, MainBase.Init and the main form with a new database in a temporary folder on its command
// line. The tests of the collection "Movied window" share the one window.
public class MoviedWindow : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "MoviedWindow" + Guid.NewGuid().ToString("N"));
    public readonly string DataPath;
    internal readonly MainForm Form;
    readonly Form behind;
    bool holdExit;

    public MoviedWindow() : this(null)
    {
    }

    /// <param name="args">The command line; without one, the path of the new database.</param>
    internal MoviedWindow(Func<string, string[]> args)
    {
        Directory.CreateDirectory(Folder);
        // The program's folder is the one of Movied.exe, not the test runner's, as Program.Init makes it
        // the current one.
        Movied::Paths.ApplicationPath = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
        Directory.SetCurrentDirectory(Movied::Paths.ApplicationPath);
        DataPath = Path.Combine(Folder, "Films.mvd");
        Assert.True(Movied::AccessDatabase.Create(DataPath));
        Assert.True(Movied::AppSettings.Init() && Movied::MainBase.Init());
        // Opened before the window, so that it is the first that Application.Exit asks (see Load).
        behind = new Form { ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = new Point(-2000, -2000) };
        behind.FormClosing += (sender, ea) => ea.Cancel = holdExit && ea.CloseReason == CloseReason.ApplicationExitCall;
        behind.Show();
        Form = new MainForm(args == null ? new[] { DataPath } : args(Folder));
    }

    /// <summary>
    /// Gives a command's name to the window's ProcessCommand, as the menus, the toolbar and the keys do.
    /// </summary>
    public bool Command(string name)
    {
        // The keys and the toolbar first clear what the last menu click left (its item, the keys).
        Steps.Call(Form, "ClearState");
        return (bool)Steps.Call(Form, "ProcessCommand", name);
    }

    /// <summary>
    /// Shows the window as Main's Application.Run does: OnLoad builds the menus and fills the lists
    /// from the database. OnLoad ends at the licence check (HideSplash, and the intro's thread,
    /// call Application.Exit without Movied.dll); from here on the form opened before the window
    /// refuses that call, so the tests go on behind the check.
    /// </summary>
    public void Load()
    {
        holdExit = true;
        if (!Form.Visible)
            Form.Show();
        Application.DoEvents();
    }

    /// <summary>
    /// Drops the file on the window, then lets the window's idle handler do its work (the import
    /// of the dropped paths, the backup after an open) as the message loop would.
    /// </summary>
    public void Drop(string path)
    {
        var data = new DataObject(DataFormats.FileDrop, new[] { path });
        Steps.Call(Form, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        for (int pass = 0; pass < 50 && (Steps.Field<string[]>(typeof(MainForm), "importPaths") != null
            || Steps.Field<bool>(typeof(MainForm), "backupDatabase")); pass++)
            Steps.Call(Form, "Application_Idle", null, EventArgs.Empty);
    }

    /// <summary>
    /// Closes the database and opens it again through the window's own path, then fills the lists
    /// again as the loaded window does.
    /// </summary>
    public void Reopen()
    {
        Steps.Call(typeof(MainForm), "CloseDatabase");
        Assert.True((bool)Steps.Call(Form, "OpenDatabase", DataPath));
        Steps.Call(Form, "RefreshItems", true);
    }

    public void Dispose()
    {
        Form.Dispose();
        behind.Dispose();
        Movied::Database.Close(DataPath);
        try { Directory.Delete(Folder, true); } catch { }
    }
}

[CollectionDefinition("Movied window")]
public class MoviedWindowCollection : ICollectionFixture<MoviedWindow>
{
}
