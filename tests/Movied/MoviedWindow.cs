extern alias Movied;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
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
        typeof(MainForm).GetMethod("ClearState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, null);
        return (bool)typeof(MainForm).GetMethod("ProcessCommand", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Form, new object[] { name });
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
