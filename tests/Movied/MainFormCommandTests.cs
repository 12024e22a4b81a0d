extern alias Movied;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;

// The commands of the main window, as the toolbar, the menus and the keys give them to
// ProcessCommand, after the start that Main makes behind Program.Init (the licence check): the
// settings, MainBase.Init and the main form with a new database on its command line.
public class MainFormCommandTests : IDisposable
{
    readonly string directory = Path.Combine(Path.GetTempPath(), "MainFormCommandTests" + Guid.NewGuid().ToString("N"));

    public MainFormCommandTests()
    {
        Directory.CreateDirectory(directory);
    }

    public void Dispose()
    {
        try { Directory.Delete(directory, true); } catch { }
    }

    static bool ProcessCommand(MainForm form, string name)
    {
        return (bool)typeof(MainForm).GetMethod("ProcessCommand", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(form, new object[] { name });
    }

    [Fact]
    public void CommandNamesReachTheirHandlers()
    {
        // The program's folder is the one of Movied.exe, not the test runner's, as Program.Init
        // makes it the current one.
        Movied::Paths.ApplicationPath = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
        Directory.SetCurrentDirectory(Movied::Paths.ApplicationPath);
        string path = Path.Combine(directory, "Films.mvd");
        Assert.True(Movied::AccessDatabase.Create(path));
        Assert.True(Movied::AppSettings.Init() && Movied::MainBase.Init());
        var form = new MainForm(new[] { path });
        try
        {
            // The database on the command line is open and read before the form is shown.
            Assert.True(MainForm.DataIsReady);

            // Toolbar buttons named after the lists switch the current list.
            Assert.True(ProcessCommand(form, "MainTool.Films"));
            Assert.Equal("Films", form.CurrentList);
            Assert.True(ProcessCommand(form, "MainTool.FSeen"));
            Assert.Equal("FSeen", form.CurrentList);

            // NewData opens the new-database dialog; it is closed here unanswered. GetForm makes
            // forms from the entry assembly, here the test runner, so this one is made beforehand.
            new Movied::NewDataForm();
            bool shown = false;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, ea) =>
            {
                foreach (Form open in Application.OpenForms)
                    if (open is Movied::NewDataForm && open.Visible)
                    {
                        timer.Stop();
                        shown = true;
                        open.Close();
                        break;
                    }
            };
            timer.Start();
            Assert.True(ProcessCommand(form, "MainTool.NewData"));
            timer.Dispose();
            Assert.True(shown);

            // A name that nothing knows is not taken.
            Assert.False(ProcessCommand(form, "MainTool.NoSuchCommand"));
        }
        finally
        {
            Movied::Database.Close(path);
        }
    }
}
