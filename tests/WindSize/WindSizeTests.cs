/*
 * Tests the WindSize main form by driving it the way a user would and reading its state through
 * reflection on its private static fields. Each test calls Open, which resets those statics and
 * shows a new form. It then clicks preset buttons, sends shortcut keys through ProcessDialogKey or
 * sets control values. Finally it asserts on sizes, the caption, opacity or the ini file. Open
 * must run before Get reads any control field. Dispose unhooks and disposes the form, restores the
 * working directory and deletes the temp one.
 */
extern alias WindSize;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using WindSizeForm = WindSize::MainForm;

// Each test runs in a temp working directory, since WindSize.ini is read from and written to the current one.
public class WindSizeTests : IDisposable
{
    readonly string oldDirectory = Environment.CurrentDirectory;
    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so every test instance gets its own
    /// WindSize.ini.
    /// </summary>
    readonly string directory = Path.Combine(Path.GetTempPath(), "WindSizeTests" + Guid.NewGuid().ToString("N"));
    WindSizeForm form;

    public WindSizeTests()
    {
        Directory.CreateDirectory(directory);
        Environment.CurrentDirectory = directory;
    }

    public void Dispose()
    {
        Close();
        Environment.CurrentDirectory = oldDirectory;
        // The recursive delete also removes the WindSize.ini that tests write.
        Directory.Delete(directory, true);
    }

    // The form keeps its state in static fields; a new form starts as Main's first one would.
    void Open()
    {
        // The ini's last two lines can overwrite the preset arrays, so they are restored here
        // along with the first-run flag.
        Field("initiated").SetValue(null, false);
        Field("buttons").SetValue(null, new[] { "640", "688", "704", "720", "960", "1024", "1280", "1366", "1440", "1600" });
        Field("aspects").SetValue(null, new[] { "1:1", "5:4", "4:3", "16:11", "16:10", "16:9", "16:8", "16:7", "21:9", "16:6" });
        // Holds the numeric ratios in the same order as aspects; 16:8 appears as 2.0.
        Field("inSizes").SetValue(null, new[] { 1.0, 5.0 / 4, 4.0 / 3, 16.0 / 11, 16.0 / 10, 16.0 / 9, 2.0, 16.0 / 7, 21.0 / 9, 16.0 / 6 });
        form = new WindSizeForm();
        form.Show();
        // Lets pending window messages run before any test reads the form.
        Application.DoEvents();
    }

    void Close()
    {
        if (form != null)
        {
            // Idle is a static event. CreateDelegate builds a delegate equal to the form's own
            // handler, so the -= removes it and a disposed form is not called in later tests.
            Application.Idle -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "Application_Idle");
            form.Dispose();
            form = null;
        }
    }

    static FieldInfo Field(string name)
    {
        // GetField returns null for an unknown name, so a misspelt field fails in the caller.
        return typeof(WindSizeForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
    }

    static T Get<T>(string name)
    {
        return (T)Field(name).GetValue(null);
    }

    void Click(string name)
    {
        ((Button)Get<Control>("container").Controls[name]).PerformClick();
    }

    void Key(Keys keys)
    {
        // Calling ProcessDialogKey directly fires shortcuts without keyboard focus; its bool
        // result is ignored.
        typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { keys });
        Application.DoEvents();
    }

    /// <summary>
    /// Setting Value outside the box's Minimum or Maximum throws ArgumentOutOfRangeException.
    /// </summary>
    static int X { get { return (int)Get<NumericUpDown>("udSizeX").Value; } set { Get<NumericUpDown>("udSizeX").Value = value; } }
    static int Y { get { return (int)Get<NumericUpDown>("udSizeY").Value; } set { Get<NumericUpDown>("udSizeY").Value = value; } }

    [Fact]
    public void WidthButtonAndCtrlDigitSetTheWidthAndKeepTheHeight()
    {
        Open();
        int height = Y;
        Click("1024");
        Assert.Equal(1024, X);
        Assert.Equal(height, Y);
        // Ctrl+D0 selects the tenth width preset, 1600.
        Key(Keys.Control | Keys.D0);
        Assert.Equal(1600, X);
        Assert.Equal(height, Y);
    }

    [Fact]
    public void RatioButtonAndShiftDigitSetTheHeightFromTheWidth()
    {
        Open();
        Click("1280");
        Click("16:9");
        // 1280 / (16/9) = 720.
        Assert.Equal(720, Y);
        Key(Keys.Shift | Keys.D2);
        // Shift+D2 selects the second ratio, 5:4, so 1280 / 1.25 = 1024.
        Assert.Equal(1024, Y);
        Assert.Equal(1280, X);
        // A size past the box's cap shows the cap.
        Key(Keys.Control | Keys.D0);
        Key(Keys.Shift | Keys.D1);
        // Shift+D1 is 1:1, so the height becomes 1600 while the box is capped at 1080.
        Assert.Equal(1080, Y);
        Assert.StartsWith("Window : 1600 x 1600 ", form.Text);
    }

    [Fact]
    public void SizeBoxesSetAnExactSizeAndTheTrackBarTheOpacity()
    {
        Open();
        X = 1000;
        Y = 500;
        // 1000 / 500 = 2, which the caption shows as the 16 : 8 preset.
        Assert.Equal("Window : 1000 x 500 (16 : 8)", form.Text);
        Get<TrackBar>("opacity").Value = 50;
        Assert.Equal(0.5, form.Opacity);
        Assert.Equal("50", Get<Label>("label").Text);
    }

    [Fact]
    public void CheckBoxesKeepTheAspectAndSwitchToClientAndTransparent()
    {
        Open();
        X = 800;
        Y = 600;
        Get<CheckBox>("aspect").Checked = true;
        X = 400;
        // With the aspect kept, 400 × 600 / 800 = 300.
        Assert.Equal(300, Y);
        Get<CheckBox>("client").Checked = true;
        Assert.StartsWith("Client : ", form.Text);
        Assert.Equal(new Size(400, 300), form.ClientSize);
        Assert.True(Get<CheckBox>("transp").Visible);
        Get<CheckBox>("transp").Checked = true;
        Assert.Equal(Color.DimGray, form.TransparencyKey);
    }

    [Fact]
    public void AltArrowsResizeCtrlAltArrowsSnapAndAltHCentres()
    {
        Open();
        int width = X, height = Y;
        Key(Keys.Alt | Keys.Left);
        Key(Keys.Alt | Keys.Shift | Keys.Down);
        Assert.Equal(width - 1, X);
        // Holding Shift makes the step 8 pixels instead of 1.
        Assert.Equal(height + 8, Y);
        Key(Keys.Control | Keys.Alt | Keys.Up);
        Assert.Equal(SystemInformation.WorkingArea.Top, form.Top);
        Key(Keys.Alt | Keys.H);
        Rectangle area = SystemInformation.WorkingArea;
        // Integer halving allows a one-pixel difference between the centres.
        Assert.InRange(form.Top + form.Height / 2 - (area.Top + area.Height / 2), -1, 1);
        Assert.InRange(form.Left + form.Width / 2 - (area.Left + area.Width / 2), -1, 1);
    }

    [Fact]
    public void CtrlSSavesCtrlLAndEscLoadAndCloseSaves()
    {
        Open();
        Click("960");
        Get<TrackBar>("opacity").Value = 60;
        Key(Keys.Control | Keys.S);
        Assert.Equal("v 1.4", File.ReadAllLines("WindSize.ini")[0]);
        Click("1280");
        Get<TrackBar>("opacity").Value = 90;
        Key(Keys.Control | Keys.L);
        Assert.Equal(960, X);
        Assert.Equal(60, Get<TrackBar>("opacity").Value);
        Click("1280");
        // Escape reloads the saved 960, just as Ctrl+L does.
        Key(Keys.Escape);
        Assert.Equal(960, X);
        Click("1440");
        form.Location = new Point(30, 40);
        // Closing the form saves, so the next Open reads back 1440 and the location.
        form.Close();
        Close();
        Open();
        Assert.Equal(1440, X);
        Assert.Equal(new Point(30, 40), form.Location);
    }

    [Fact]
    public void IniLinesFiveAndSixReplaceThePresets()
    {
        // The last two lines give one width list and one ratio list, each replacing only the
        // leading presets.
        File.WriteAllLines("WindSize.ini", new[] { "v 1.4", "", "85", "False", "False", "False", "0, 0, 0, 0", "800, 900", "2:1" });
        Open();
        Assert.Equal("2 : 1", Get<Control>("container").Controls["2:1"].Text);
        Key(Keys.Control | Keys.D2);
        // Ctrl+D2 selects the second width, 900.
        Assert.Equal(900, X);
        Key(Keys.Shift | Keys.D1);
        // The first ratio is 2:1, so 900 / 2 = 450.
        Assert.Equal(450, Y);
        Key(Keys.Control | Keys.D3);
        // The third width was not replaced, so it stays 704.
        Assert.Equal(704, X);
    }

    [Fact]
    public void BadOrMissingIniKeepsTheDefaults()
    {
        Open();
        Assert.Equal(85, Get<TrackBar>("opacity").Value);
        // The version line does not match, so opacity stays at 85.
        File.WriteAllLines("WindSize.ini", new[] { "v 1.3", "", "40" });
        Key(Keys.Control | Keys.L);
        Assert.Equal(85, Get<TrackBar>("opacity").Value);
        // A bad line stops the load; the lines before it are kept.
        File.WriteAllLines("WindSize.ini", new[] { "v 1.4", "", "40", "maybe", "True" });
        Key(Keys.Control | Keys.L);
        // "maybe" is not a boolean, so 40 is applied and the later "True" is not.
        Assert.Equal(40, Get<TrackBar>("opacity").Value);
        Assert.False(Get<CheckBox>("transp").Checked);
    }
}
