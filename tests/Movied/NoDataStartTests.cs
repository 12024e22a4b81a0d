extern alias Movied;
using System;
using System.IO;
using System.Linq;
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
        var dialogs = new Timer { Interval = 200 };
        dialogs.Tick += (sender, ea) =>
            Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Visible && form.Modal)?.Close();
        dialogs.Start();
        using (var window = new MoviedWindow(folder =>
        {
            string junk = Path.Combine(folder, "Junk.mvd");
            File.WriteAllText(junk, "not a database");
            return new[] { junk };
        }))
        {
            dialogs.Dispose();
            window.Load();
            // The message loop's idle passes run without data.
            var context = new ApplicationContext();
            var stop = new Timer { Interval = 1500 };
            stop.Tick += (sender, ea) => { stop.Stop(); context.ExitThread(); };
            stop.Start();
            Application.Run(context);
            Assert.False(Movied::Database.IsOpen(window.DataPath));
            Assert.EndsWith(Movied::Strings.GetCaption("Movied"), window.Form.Text);

            window.Drop(window.DataPath);
            Assert.True(Movied::Database.IsOpen(window.DataPath));
            Assert.StartsWith(Movied::Config.Current.DatabaseName, window.Form.Text.Trim());
        }
    }
}
