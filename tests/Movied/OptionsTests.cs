extern alias Movied;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using AppConfig = Movied::AppConfig;
using AppSettings = Movied::AppSettings;
using Common = Movied::Common;
using MainBase = Movied::MainBase;
using MainForm = Movied::MainForm;
using Paths = Movied::Paths;
using static Steps;

// Options, the setting toggles of the menus, language, settings files, the Settings editor, the .mvd
// extension, colours and help, from the main window's commands.
[Collection("Movied window")]
public class OptionsTests : IDisposable
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    readonly MoviedWindow window;
    readonly string preferences = Paths.PreferencesPath;
    readonly string folder = Path.Combine(Path.GetTempPath(), "OptionsTests" + Guid.NewGuid().ToString("N"));

    public OptionsTests(MoviedWindow window)
    {
        this.window = window;
        // The preferences that the options save go to a temporary file here.
        Directory.CreateDirectory(folder);
        Paths.PreferencesPath = Path.Combine(folder, "Movied-SF.cfg");
    }

    public void Dispose()
    {
        Paths.PreferencesPath = preferences;
        try { Directory.Delete(folder, true); } catch { }
    }

    /// <summary>
    /// Runs the command while a timer hands the modal form of type T, once shown, to the answer
    /// (and closes it, should the answer leave it open).
    /// </summary>
    bool Answer<T>(Func<bool> command, Action<T> answer) where T : Form
    {
        bool shown = false;
        var timer = new Timer { Interval = 200 };
        timer.Tick += (sender, ea) =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(open => open.Visible);
            if (form != null)
            {
                if (shown)
                {
                    form.Close();
                    return;
                }
                shown = true;
                answer(form);
            }
        };
        timer.Start();
        command();
        timer.Dispose();
        return shown;
    }

    static void Click(Control form, string name)
    {
        Call(Common.FindControl(form, name), "OnClick", EventArgs.Empty);
    }

    [Fact]
    public void OptionsApplyAChangedOptionAndKeepItAfterARestart()
    {
        bool before = AppSettings.RemoveStuff;
        // GetForm makes forms from the entry assembly, here the test runner: this one is made first.
        new Movied::OptionsForm();
        try
        {
            int pages = 0;
            Assert.True(Answer<Movied::OptionsForm>(() => window.Command("MainMenu.Tool.Options"), form =>
            {
                // The pages are made as the form is shown (Mono tells of the first page's selection then).
                pages = ((TabControl)Common.FindControl(form, "Common")).TabCount;
                ((CheckBox)Common.FindControl(form, "DeleteFile")).Checked = !before;
                Click(form, "OK");
            }));
            Assert.Equal(5, pages);
            Assert.Equal(!before, AppSettings.RemoveStuff);
            Assert.True(File.Exists(Paths.PreferencesPath));

            // A restart reads the preferences again.
            AppSettings.RemoveStuff = before;
            Call(typeof(MainBase), "LoadConfig", Paths.PreferencesPath);
            Assert.Equal(!before, AppSettings.RemoveStuff);
        }
        finally
        {
            AppSettings.RemoveStuff = before;
        }
    }

    [Fact]
    public void QuickOptionsKeepThePlayersParameters()
    {
        string before = AppSettings.DefParams;
        new Movied::BaseOptions();
        try
        {
            // The players are named without a folder (wmplayer): their names are looked for on PATH.
            Assert.True(Answer<Movied::BaseOptions>(() => Call(typeof(MainForm), "ShowQuickIn") == null, form =>
            {
                Field<Control>(form, "defParams").Text = "/fullscreen";
                Click(form, "OK");
            }));
            Assert.Equal("/fullscreen", AppSettings.DefParams);
        }
        finally
        {
            AppSettings.DefParams = before;
        }
    }

    [Fact]
    public void MenuTogglesSwitchTheirSettingsAndShowThemChecked()
    {
        bool before = AppConfig.GetBoolean("SystemFont");
        Assert.True(window.Command("MainMenu.Tool.SysFont"));
        Assert.Equal(!before, AppConfig.GetBoolean("SystemFont"));
        Assert.True(window.Command("MainMenu.Tool.SysFont"));
        Assert.Equal(before, AppConfig.GetBoolean("SystemFont"));

        // The menu item's check shows the setting; LockSize shows UnlockSize inverted.
        var item = new MenuItem();
        Assert.True((bool)Call(window.Form, "ForAppField", "SysFont", item));
        Assert.Equal(before, item.Checked);
        Assert.True((bool)Call(window.Form, "ForAppField", "LockSize", item));
        Assert.Equal(!AppConfig.GetBoolean("UnlockSize"), item.Checked);
        // A name that is no setting is not taken.
        Assert.False((bool)Call(window.Form, "ForAppField", "NoSuchToggle", item));
    }

    [Fact]
    public void LanguageOffersTheLanguagesFoundAndSetsTheChosenOne()
    {
        new Movied::SetLanguage();
        // SelectLanguage shows the dialog on a start without a loaded configuration, or once the
        // window is loaded.
        FieldInfo configOK = typeof(MainBase).GetField("configOK", Any);
        object wasOK = configOK.GetValue(null);
        configOK.SetValue(null, false);
        try
        {
            string[] offered = null;
            Assert.True(Answer<Movied::SetLanguage>(() => window.Command("MainMenu.Tool.Language"), form =>
            {
                var list = (ListBox)Common.FindControl(form, "ListBox");
                offered = list.Items.Cast<string>().ToArray();
                list.SelectedItem = "English";
                Click(form, "OK");
            }));
            Assert.Contains("English", offered);
            Assert.Equal("English", Movied::Strings.Language);
        }
        finally
        {
            configOK.SetValue(null, wasOK);
        }
    }

    [Fact]
    public void LanguagesInTheMenuSwapTheFirstToolsItemBothWays()
    {
        window.Load();
        new Movied::SetLanguage();
        var tools = Movied::MenuItemEx.FindItem(Field<Menu>(typeof(MainForm), "menu"), "Tool");
        bool before = AppConfig.Languages;
        // Ticked, the languages stand first in Tools; cleared, the Open with menu does, and only there.
        foreach (bool languages in new[] { !before, before })
        {
            Assert.True(Answer<Movied::SetLanguage>(() => window.Command("MainMenu.Tool.Language"), form =>
            {
                ((CheckBox)Common.FindControl(form, "Languages")).Checked = languages;
                Click(form, "OK");
            }));
            Assert.Equal(languages ? "MainMenu.Tool.Interface" : "MenuItems.IOpens", tools.MenuItems[0].Name);
            Assert.Equal("MainMenu.Tool.Settings", tools.MenuItems[tools.MenuItems.Count - 1].Name);
        }
    }

    [Fact]
    public void SettingsFilesAreSavedAndLoaded()
    {
        string path = Path.Combine(folder, "Saved.cfg");
        bool before = AppConfig.GetBoolean("SystemFont");
        try
        {
            Call(window.Form, "SaveConfig", path);
            Assert.True(File.Exists(path));
            AppConfig.SetBoolean("SystemFont", !before);
            Call(typeof(MainBase), "LoadConfig", path);
            Assert.Equal(before, AppConfig.GetBoolean("SystemFont"));

            // A file that is no configuration changes nothing.
            File.WriteAllText(path, "no configuration");
            AppConfig.SetBoolean("SystemFont", !before);
            Call(typeof(MainBase), "LoadConfig", path);
            Assert.Equal(!before, AppConfig.GetBoolean("SystemFont"));
        }
        finally
        {
            AppConfig.SetBoolean("SystemFont", before);
        }
    }

    [Fact]
    public void SettingsEditorIsBuiltWhereOpenSettingsLooksForIt()
    {
        // Movied's own build folder (the test's copy of Movied.exe has none beside it).
        string bin = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
        string movied = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", "..", "003_Movied", "bin",
            Path.GetFileName(Path.GetDirectoryName(bin)), Path.GetFileName(bin)));
        Assert.True(File.Exists(Path.Combine(movied, "Movied.exe")));
        Assert.True(File.Exists(Common.InSameFolder(movied, Path.Combine("AppSettings", "AppSettings.exe"))));
    }

    [Fact]
    public void ExtensionAssociatesMvdFilesWithMovied()
    {
        string[] keys = { ".mvd", "mvdfile", @"Applications\Movied.exe", "Applications" };
        bool[] had = keys.Select(key => { using (var k = Registry.ClassesRoot.OpenSubKey(key)) return k != null; }).ToArray();
        try
        {
            // A check before the extension is associated leaves the extension's key to be written.
            Movied::InRegistry.IsAssociated(".mvd");
            Assert.True(window.Command("MainMenu.Fill.Extension"));
            Assert.True(Movied::InRegistry.IsAssociated(".mvd"));
            using (var extension = Registry.ClassesRoot.OpenSubKey(".mvd"))
                Assert.Equal("mvdfile", (string)extension?.GetValue(null));
            using (var command = Registry.ClassesRoot.OpenSubKey(@"Applications\Movied.exe\shell\Open\command"))
                Assert.Contains("\"%l\"", (string)command.GetValue(null));
        }
        finally
        {
            for (int i = 0; i < keys.Length; i++)
                if (!had[i]) Registry.ClassesRoot.DeleteSubKeyTree(keys[i], false);
        }
    }

    [Fact]
    public void ColourIsChosenInTheColourForm()
    {
        new Movied::ColorForm();
        var control = new Control();
        Color chosen = Color.Empty;
        Color[] common = (Color[])Movied::Config.Current.CommonColors.Clone();
        try
        {
            Assert.True(Answer<Movied::ColorForm>(() =>
                (chosen = Movied::ColorItem.SelectColor(control, Color.Gainsboro, "Base colour")) != Color.Empty, form =>
            {
                form.Color = Color.Red;
                Click(form, "OK");
            }));
            Assert.Equal(Color.Red.ToArgb(), chosen.ToArgb());
            // The custom colours, with the chosen one, are kept in the configuration.
            Assert.Contains(Movied::Config.Current.CommonColors, color => color.ToArgb() == Color.Red.ToArgb());

            // A cancelled choice gives no colour.
            Assert.True(Answer<Movied::ColorForm>(() =>
                (chosen = Movied::ColorItem.SelectColor(control, Color.Gainsboro, null)) == Color.Empty,
                form => Click(form, "Cancel")));
            Assert.Equal(Color.Empty, chosen);
        }
        finally
        {
            Array.Copy(common, Movied::Config.Current.CommonColors, common.Length);
        }
    }

    [Fact]
    public void QuickHelpIsShown()
    {
        new Movied::QuickHelp();
        bool shown = Answer<Movied::QuickHelp>(() => window.Command("MainMenu.Help.QuickHelp"), form => form.Close());
        // Beside a shown main window the help is not modal.
        Form open = Application.OpenForms.OfType<Movied::QuickHelp>().FirstOrDefault(form => form.Visible);
        if (open != null)
        {
            shown = true;
            open.Close();
        }
        Assert.True(shown);
    }
}

// Exit, on a window of its own: it saves the lists, the options and the files and closes the databases.
public class ExitTests : IDisposable
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    readonly string preferences = Paths.PreferencesPath;
    readonly string folder = Path.Combine(Path.GetTempPath(), "ExitTests" + Guid.NewGuid().ToString("N"));

    public ExitTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Paths.PreferencesPath = preferences;
        try { Directory.Delete(folder, true); } catch { }
    }

    [Fact]
    public void ExitSavesTheOptionsAndClosesTheDatabase()
    {
        Paths.ApplicationPath = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
        Directory.SetCurrentDirectory(Paths.ApplicationPath);
        string path = Path.Combine(folder, "Films.mvd");
        Assert.True(Movied::AccessDatabase.Create(path));
        // Main's start is made once a process (its intro window stays open behind the licence check).
        if (Movied::MenuItemEx.CheckImage == null)
            Assert.True(AppSettings.Init() && MainBase.Init());
        // A window that earlier tests loaded, or closed, leaves its marks: this one starts anew.
        MainBase.readyFor = false;
        var form = new MainForm(new[] { path });
        typeof(MainBase).GetMethod("SetExit", Any).Invoke(form, new object[] { false });
        Movied::Program.IsClosing = false;
        // The preferences that the exit saves go to a temporary file here.
        Paths.PreferencesPath = Path.Combine(folder, "Movied-SF.cfg");
        // The MediaInfo handle that the exit lets go is kept for the other tests.
        FieldInfo media = typeof(Movied::MediaInfoDll).GetField("media", Any);
        object handle = media.GetValue(null);
        media.SetValue(null, IntPtr.Zero);
        try
        {
            Assert.True(Movied::Database.IsOpen(path));
            // Exit(false) does all that the Exit command does but end the message loop.
            form.Exit(false, false);
            Assert.False(Movied::Database.IsOpen(path));
            Assert.True(File.Exists(Paths.PreferencesPath));
            Assert.True(form.IsDisposed);
        }
        finally
        {
            media.SetValue(null, handle);
            typeof(MainBase).GetMethod("SetExit", Any).Invoke(form, new object[] { false });
            Movied::Program.IsClosing = false;
            Movied::FileSystem.Reset(true);
            Movied::Database.Close(path);
        }
    }
}
