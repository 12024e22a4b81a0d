extern alias Movied;
using System;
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

    public MoviedWindow()
    {
        Directory.CreateDirectory(Folder);
        // The program's folder is the one of Movied.exe, not the test runner's, as Program.Init makes it
        // the current one.
        Movied::Paths.ApplicationPath = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
        Directory.SetCurrentDirectory(Movied::Paths.ApplicationPath);
        DataPath = Path.Combine(Folder, "Films.mvd");
        Assert.True(Movied::AccessDatabase.Create(DataPath));
        Assert.True(Movied::AppSettings.Init() && Movied::MainBase.Init());
        Form = new MainForm(new[] { DataPath });
    }

    /// <summary>
    /// Gives a command's name to the window's ProcessCommand, as the menus, the toolbar and the keys do.
    /// </summary>
    public bool Command(string name)
    {
        return (bool)typeof(MainForm).GetMethod("ProcessCommand", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Form, new object[] { name });
    }

    public void Dispose()
    {
        Form.Dispose();
        Movied::Database.Close(DataPath);
        try { Directory.Delete(Folder, true); } catch { }
    }
}

[CollectionDefinition("Movied window")]
public class MoviedWindowCollection : ICollectionFixture<MoviedWindow>
{
}
