extern alias Movied;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;

// Movied's start with no database: a file that is not a database on the command line, the quick
// options and the open dialog closed. The window runs its message loop without data, then opens a
// database dropped on it.
public class NoDataStartTests
{
    [Fact]
    public void WindowWithoutDataRunsAndOpensADroppedDatabase()
    {
        string folder = Path.Combine(Path.GetTempPath(), "NoDataStart" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Movied::Paths.ApplicationPath = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
        Directory.SetCurrentDirectory(Movied::Paths.ApplicationPath);
        string junk = Path.Combine(folder, "Junk.mvd"), dataPath = Path.Combine(folder, "Films.mvd");
        File.WriteAllText(junk, "not a database");
        Assert.True(Movied::AccessDatabase.Create(dataPath));
        Assert.True(Movied::AppSettings.Init() && Movied::MainBase.Init());
        // As in MoviedWindow: a form opened first refuses the Application.Exit of the licence check.
        bool holdExit = false;
        var behind = new Form { ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = new Point(-2000, -2000) };
        behind.FormClosing += (sender, ea) => ea.Cancel = holdExit && ea.CloseReason == CloseReason.ApplicationExitCall;
        behind.Show();
        var dialogs = new Timer { Interval = 200 };
        dialogs.Tick += (sender, ea) =>
            Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Visible && form.Modal)?.Close();
        dialogs.Start();
        var window = new MainForm(new[] { junk });
        holdExit = true;
        window.Show();
        // The message loop's idle passes run without data.
        var context = new ApplicationContext();
        var stop = new Timer { Interval = 1500 };
        stop.Tick += (sender, ea) => { stop.Stop(); context.ExitThread(); };
        stop.Start();
        Application.Run(context);
        dialogs.Dispose();
        Assert.False(Movied::Database.IsOpen(dataPath));
        Assert.EndsWith(Movied::Strings.GetCaption("Movied"), window.Text);

        var flags = BindingFlags.Instance | BindingFlags.NonPublic;
        typeof(MainForm).GetMethod("OnDragDrop", flags).Invoke(window, new object[] {
            new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { dataPath }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
        MethodInfo idle = typeof(MainForm).GetMethod("Application_Idle", flags);
        for (int pass = 0; pass < 20; pass++)
            idle.Invoke(window, new object[] { null, EventArgs.Empty });
        Assert.True(Movied::Database.IsOpen(dataPath));
        Assert.StartsWith(Movied::Config.Current.DatabaseName, window.Text.Trim());
        window.Dispose();
        behind.Dispose();
        Movied::Database.Close(dataPath);
        try { Directory.Delete(folder, true); } catch { }
    }
}
