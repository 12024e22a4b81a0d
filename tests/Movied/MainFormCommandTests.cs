extern alias Movied;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;

// The commands of the main window, as the toolbar, the menus and the keys give them to
// ProcessCommand, after the start that Main makes behind Program.Init (the licence check).
[Collection("Movied window")]
public class MainFormCommandTests
{
    readonly MoviedWindow window;

    public MainFormCommandTests(MoviedWindow window)
    {
        this.window = window;
    }

    [Fact]
    public void CommandNamesReachTheirHandlers()
    {
        // The database on the command line is open and read before the form is shown.
        Assert.True(MainForm.DataIsReady);

        // Toolbar buttons named after the lists switch the current list.
        Assert.True(window.Command("MainTool.Films"));
        Assert.Equal("Films", window.Form.CurrentList);
        Assert.True(window.Command("MainTool.FSeen"));
        Assert.Equal("FSeen", window.Form.CurrentList);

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
        Assert.True(window.Command("MainTool.NewData"));
        timer.Dispose();
        Assert.True(shown);

        // A name that nothing knows is not taken.
        Assert.False(window.Command("MainTool.NoSuchCommand"));
    }
}
