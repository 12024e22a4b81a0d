/*
 * Drives the AppSettings editor end to end through one shared MainForm. AppSettingsRun builds the
 * form lazily, the way the program starts. Its helpers reach private members by reflection to
 * press keys, pick rows, type into the in-place editor and answer message boxes. Most tests open a
 * fresh copy of the Tool config, so edits made by earlier tests don't carry over. Static state
 * such as the language or a toggle is set back by the test that changed it. The fixture class
 * closes the form once the test class ends.
 */
extern alias AppSettings;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Config = AppSettings::Config;
using Editors = AppSettings::Editors;
using FontIn = AppSettings::FontIn;
using ListViewPlus = AppSettings::ListViewPlus;
using MainForm = AppSettings::MainForm;
using Paths = AppSettings::Paths;
using Program = AppSettings::Program;
using Settings = AppSettings::AppSettings;
using Strings = AppSettings::Strings;
using TintIn = AppSettings::TintIn;

// One MainForm for all the tests, made as Main makes it (the file from the command line, InitProgram, the
// form): the list's in-place editors and find box are static and belong to the first form. Its preferences
// go to a temp folder.
static class AppSettingsRun
{
    /// <summary>
    /// DeclaredOnly limits each lookup to one type, which is why Call and Get walk up BaseType
    /// themselves. Static lets a Type passed as obj reach static members.
    /// </summary>
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "AppSettingsTests");
    /// <summary>
    /// Nine keys give nine rows. The tests find rows by spaced names such as "Show toolbar" for
    /// ShowToolbar. Several value types and the find tests depend on the trailing comments.
    /// </summary>
    public const string Tool =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <startup>
    <supportedRuntime version=""v4.0"" sku="".NETFramework,Version=v4.8"" />
  </startup>
  <!-- Settings of Tool -->
  <appSettings>
    <add key=""ShowToolbar"" value=""True"" /> <!-- Show the toolbar -->
    <add key=""ViewMode"" value=""Details"" /> <!-- View mode, one from: List, Details, Icons -->

    <!-- Look -->
    <add key=""BackColor"" value=""#FFEEDD"" /> <!-- Back color of the list -->
    <add key=""ListFont"" value=""Arial, 9pt"" /> <!-- Font of the list -->
    <add key=""DataFolder"" value="".\Data"" /> <!-- Folder of the data -->
    <add key=""MaxCount"" value=""25"" />
    <add key=""Ratio"" value=""1.5"" />
    <add key=""Delimiter"" value=""25"" /> <!-- separator of the fields -->
    <add key=""Title"" value=""My tool"" /> <!-- Caption text -->
  </appSettings>
</configuration>
";
    static MainForm form;
    /// <summary>
    /// Counts the files written, so each Write gets a new name: Tool1.exe.config, Tool2.exe.config
    /// and so on.
    /// </summary>
    static int files;
    public static string StartCaption, StartFile;
    public static int StartCount;

    public static MainForm Form
    {
        get
        {
            // The form is built once; this first access also wipes files left behind by an earlier
            // run.
            if (form == null)
            {
                if (Directory.Exists(Dir))
                    Directory.Delete(Dir, true);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
                // As in Main, the file path is set before InitProgram and the form, so the form
                // opens this file at start.
                Program.FilePath = StartFile = Write(Tool);
                MainForm.InitProgram();
                form = new MainForm();
                form.Show();
                // Lets the form finish loading before the caption and row count are taken. Later
                // tests open other files, so these first values are kept for
                // OpensTheFileFromTheCommandLine.
                Application.DoEvents();
                StartCaption = form.Text;
                StartCount = List.Items.Count;
            }
            return form;
        }
    }

    public static ListViewPlus List { get { return (ListViewPlus)Get(Form, "listView"); } }

    /// <summary>
    /// Ends as the program ends (no more idle work, the preferences saved), so no form of it stays open.
    /// </summary>
    public static void Close()
    {
        if (form == null)
            return;
        // Exit(false) runs the program's shutdown. quickHelp is a static field, disposed only when
        // it is set. form is cleared so that the next Form access builds a new one.
        MainForm.Exit(false);
        Form help = (Form)Get(typeof(MainForm), "quickHelp");
        if (help != null)
            help.Dispose();
        form.Dispose();
        form = null;
    }

    public static string Write(string text)
    {
        Directory.CreateDirectory(Dir);
        string path = Path.Combine(Dir, "Tool" + ++files + ".exe.config");
        File.WriteAllText(path, text);
        return path;
    }

    public static string Open()
    {
        string path = Write(Tool);
        Assert.True((bool)Call(Form, "LoadFile", path, false));
        return path;
    }

    public static object Call(object obj, string name, params object[] args)
    {
        for (Type type = obj as Type ?? obj.GetType(); type != null; type = type.BaseType)
        {
            // Matches by name and argument count only and takes the first match, so overloads with
            // the same count can't be told apart. Static methods are invoked with no target.
            MethodInfo method = type.GetMethods(All).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
            if (method != null)
                return method.Invoke(method.IsStatic ? null : obj, args);
        }
        // Reached only when no type in the chain declares a matching method.
        throw new MissingMethodException(name);
    }

    public static object Get(object obj, string name)
    {
        for (Type type = obj as Type ?? obj.GetType(); type != null; type = type.BaseType)
        {
            // The same base-type walk as Call, but for fields. A static field is read with no
            // target, so a Type can stand in for obj.
            FieldInfo field = type.GetField(name, All);
            if (field != null)
                return field.GetValue(field.IsStatic ? null : obj);
        }
        throw new MissingFieldException(name);
    }

    /// <summary>
    /// Each key helper pumps messages afterwards, so work the key posts is done before the test
    /// checks. Key goes through the form's dialog-key handling, and ListKey through the list's
    /// IsInputKey, where the tests rely on the list acting on the key. EditorKey goes through the
    /// editors' shared KeyUp handler, with no sender.
    /// </summary>
    public static void Key(Keys keys) { Call(Form, "ProcessDialogKey", keys); Application.DoEvents(); }
    public static void ListKey(Keys keys) { Call(List, "IsInputKey", keys); Application.DoEvents(); }
    public static void EditorKey(Keys keys) { Call(typeof(Editors), "Control_KeyUp", null, new KeyEventArgs(keys)); Application.DoEvents(); }

    /// <summary>
    /// First throws InvalidOperationException when no row has that name. Value reads the second
    /// column, the value.
    /// </summary>
    public static ListViewItem Item(string text) { return List.Items.Cast<ListViewItem>().First(i => i.Text == text); }
    public static string Value(string text) { return Item(text).SubItems[1].Text; }

    public static void Select(string text)
    {
        // Moving the selection lets the side panels follow it once messages are pumped.
        List.SelectedIndex = Item(text).Index;
        Application.DoEvents();
    }

    /// <summary>
    /// inPlace is static on ListViewPlus, so there is one current editor shared by every list.
    /// </summary>
    public static Control Editor { get { return (Control)Get(typeof(ListViewPlus), "inPlace"); } }

    /// <summary>
    /// Edits the selected value in place: Return opens the editor, the text is typed, Return accepts.
    /// </summary>
    public static void Edit(string text, string value)
    {
        Select(text);
        ListKey(Keys.Return);
        Editor.Text = value;
        // The key-up of a letter stands for the typing; Return then accepts the text set above.
        EditorKey(Keys.A);
        EditorKey(Keys.Return);
    }

    /// <summary>
    /// Answers the next message box with the given button.
    /// </summary>
    public static void Answer(DialogResult result)
    {
        // Must be called before the call that shows the box. That call blocks in a modal loop, and
        // this timer still ticks there every 200 ms. Setting DialogResult on the modal form closes
        // it, and the timer stops after the first box.
        Timer timer = new Timer();
        timer.Interval = 200;
        timer.Tick += delegate
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (box != null)
            {
                timer.Stop();
                box.DialogResult = result;
            }
        };
        timer.Start();
    }
}

public class AppSettingsForm : IDisposable
{
    /// <summary>
    /// Touching Form builds the shared form before the first test of the class; Dispose closes it
    /// after the last.
    /// </summary>
    public AppSettingsForm() { Assert.NotNull(AppSettingsRun.Form); }
    public void Dispose() { AppSettingsRun.Close(); }
}

public class AppSettingsTests : IClassFixture<AppSettingsForm>
{
    static MainForm Form { get { return AppSettingsRun.Form; } }
    static ListViewPlus List { get { return AppSettingsRun.List; } }

    [Fact]
    public void OpensTheFileFromTheCommandLine()
    {
        Assert.NotNull(Form);
        // The caption names the file given on the command line, and 9 is one row per key in Tool.
        Assert.Equal("- AppSettings - [" + Path.GetFileName(AppSettingsRun.StartFile) + "]", AppSettingsRun.StartCaption);
        Assert.Equal(9, AppSettingsRun.StartCount);
    }

    [Fact]
    public void OpensTheLastFileAndADroppedFile()
    {
        string last = AppSettingsRun.Write(AppSettingsRun.Tool.Replace("My tool", "Last"));
        // Ctrl+Shift+O opens the file remembered in the preferences, set here to a file whose
        // Title differs.
        MainForm.config.FileName = last;
        AppSettingsRun.Key(Keys.Control | Keys.Shift | Keys.O);
        Assert.Equal("Last", AppSettingsRun.Value("Title"));
        Assert.Equal(last, Program.FilePath);

        string dropped = AppSettingsRun.Write(AppSettingsRun.Tool.Replace("My tool", "Dropped"));
        DataObject data = new DataObject(DataFormats.FileDrop, new string[] { dropped });
        // The drop is simulated by calling OnDragDrop with a file list.
        AppSettingsRun.Call(Form, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        Assert.Equal("Dropped", AppSettingsRun.Value("Title"));
    }

    [Fact]
    public void SaveWritesTheNewValueAndKeepsLayoutAndComments()
    {
        string path = AppSettingsRun.Open();
        AppSettingsRun.Edit("Title", "New title");
        Form.SaveFile();
        string expected = AppSettingsRun.Tool.Replace("My tool", "New title");
        // The whole text must match, with only the edited value changed. A byte order mark that
        // the save may write is trimmed first.
        Assert.Equal(expected, File.ReadAllText(path).TrimStart('\uFEFF'));
    }

    [Fact]
    public void SaveCopyWritesTheChangesAndLeavesTheOpenFileModified()
    {
        string path = AppSettingsRun.Open();
        AppSettingsRun.Edit("Title", "Copied");
        string copy = Path.Combine(AppSettingsRun.Dir, "Copy.exe.config");
        // The two true arguments make this a copy. The copy gets the edit, the open file stays as
        // written, and its row stays counted as changed.
        AppSettingsRun.Call(Form, "SaveFile", copy, true, true);
        Assert.Contains("value=\"Copied\"", File.ReadAllText(copy));
        Assert.Equal(AppSettingsRun.Tool, File.ReadAllText(path));
        Assert.Equal(1, List.changedCount);
        Assert.Equal("Copied", AppSettingsRun.Value("Title"));
    }

    [Fact]
    public void EditsInPlaceByTheValuesType()
    {
        AppSettingsRun.Open();
        AppSettingsRun.Select("View mode");
        AppSettingsRun.ListKey(Keys.Return);
        // The editor follows the row's type: the comment's "one from:" list becomes the combo
        // box's items.
        ComboBox fromBox = Assert.IsType<AppSettings::InPlaceOneFrom>(AppSettingsRun.Editor);
        // Beside the list, on its parent: Mono shows no child of a ListView over its items.
        Assert.Same(List.Parent, fromBox.Parent);
        Assert.Equal(new[] { "List", "Details", "Icons" }, fromBox.Items.Cast<string>());
        fromBox.SelectedIndex = 2;
        AppSettingsRun.EditorKey(Keys.A);
        AppSettingsRun.EditorKey(Keys.Return);
        Assert.Equal("Icons", AppSettingsRun.Value("View mode"));

        AppSettingsRun.Select("Show toolbar");
        AppSettingsRun.ListKey(Keys.Return);
        Assert.IsType<AppSettings::InPlaceBoolean>(AppSettingsRun.Editor);
        AppSettingsRun.EditorKey(Keys.Escape);
        // Escape leaves editing.
        Assert.False(ListViewPlus.InEditing);

        // Shift+Escape brings back the old value and keeps the editor open.
        AppSettingsRun.Select("Back color");
        AppSettingsRun.ListKey(Keys.Return);
        Control box = Assert.IsType<AppSettings::InPlaceEditBox>(AppSettingsRun.Editor);
        box.Text = "Blue";
        AppSettingsRun.EditorKey(Keys.Escape | Keys.Shift);
        Assert.Equal("#FFEEDD", box.Text);
        Assert.True(ListViewPlus.InEditing);
        AppSettingsRun.EditorKey(Keys.Escape);

        // A value that is not of the item's type is refused.
        AppSettingsRun.Edit("Max count", "many");
        // Max count is an Integer, so "many" leaves the old 25 while "30" is taken.
        Assert.Equal("25", AppSettingsRun.Value("Max count"));
        AppSettingsRun.Edit("Max count", "30");
        Assert.Equal("30", AppSettingsRun.Value("Max count"));
    }

    [Fact]
    public void F2EditsTheSelectedRow()
    {
        // F2 goes as the message loop sends it, through the list's key checks and on to the list,
        // where Mono's type-ahead takes its key code for "q".
        string path = AppSettingsRun.Write(AppSettingsRun.Tool.Replace("Title", "Quote"));
        Assert.True((bool)AppSettingsRun.Call(Form, "LoadFile", path, false));
        AppSettingsRun.Select("Max count");
        // The message is built by hand. If the list's pre-processing doesn't report it handled, it
        // goes on to the list's WndProc, as the message loop would pass it.
        Message key = Message.Create(List.Handle, 0x100, (IntPtr)Keys.F2, IntPtr.Zero);
        if (List.PreProcessControlMessage(ref key) != PreProcessControlState.MessageProcessed)
            AppSettingsRun.Call(List, "WndProc", key);
        AppSettingsRun.Editor.Text = "30";
        AppSettingsRun.EditorKey(Keys.A);
        AppSettingsRun.EditorKey(Keys.Return);
        // The key name Quote starts with q. Had the type-ahead moved the selection, the edit would
        // have landed on Quote instead of Max count.
        Assert.Equal("30", AppSettingsRun.Value("Max count"));
        Assert.Equal("My tool", AppSettingsRun.Value("Quote"));
    }

    [Fact]
    public void ColourAndFontPanelsSetTheValue()
    {
        AppSettingsRun.Open();
        TintIn tintIn = (TintIn)AppSettingsRun.Get(Form, "tintIn");
        FontIn fontIn = (FontIn)AppSettingsRun.Get(Form, "fontIn");

        AppSettingsRun.Select("Back color");
        Assert.True(tintIn.Visible);
        ListBox colors = (ListBox)tintIn.Controls[0];
        // A double-click on a colour in the panel writes that colour's name into the value.
        colors.SelectedIndex = colors.Items.IndexOf(System.Drawing.Color.Red);
        AppSettingsRun.Call(colors, "OnDoubleClick", EventArgs.Empty);
        Assert.Equal("Red", AppSettingsRun.Value("Back color"));

        // Selecting the font row swaps the panels, and Apply writes the font with the chosen size.
        AppSettingsRun.Select("List font");
        Assert.True(fontIn.Visible);
        Assert.False(tintIn.Visible);
        NumericUpDown size = fontIn.Controls.OfType<NumericUpDown>().Single();
        size.Value = 12;
        Button apply = fontIn.Controls.OfType<Panel>().Single().Controls.OfType<Button>().First(b => b.Text == "Apply");
        apply.PerformClick();
        Assert.EndsWith(", 12pt", AppSettingsRun.Value("List font"));
    }

    [Fact]
    public void AppliesRestoresAndFindsTheNextChanged()
    {
        AppSettingsRun.Open();
        AppSettingsRun.Edit("Title", "One");
        AppSettingsRun.Edit("Max count", "1");
        AppSettingsRun.Select("Show toolbar");
        // From Show toolbar, the next changed row in file order is Max count. Once it is restored
        // only Title is still changed, so ApplyAll applies that one row.
        Form.NextModified();
        Assert.Equal("Max count", List.SelectedItem.Text);
        Form.RestoreItem();
        Assert.Equal("25", AppSettingsRun.Value("Max count"));
        Form.NextModified();
        Assert.Equal("Title", List.SelectedItem.Text);
        Form.ApplyAll();
        Assert.Equal(0, List.changedCount);
        Assert.Equal(1, List.appliedCount);
    }

    [Fact]
    public void FindsInAColumnAndF3FindsTheNext()
    {
        AppSettingsRun.Open();
        AppSettingsRun.Select("Show toolbar");
        // Ctrl+Shift+3 opens the find box on a column. "list" lands on View mode, whose only
        // "List" is in its comment in Tool, so matching ignores case. F3 moves on to Back color,
        // the next row containing it.
        AppSettingsRun.Key(Keys.Control | Keys.Shift | Keys.D3);
        Control findBox = (Control)AppSettingsRun.Get(typeof(ListViewPlus), "findBox");
        Assert.True(findBox.Visible);
        // The box covers the header above the first item: what is typed in it can be seen.
        Assert.True(findBox.Height > 10, "find box height " + findBox.Height);
        findBox.Text = "list";
        Assert.Equal("View mode", List.SelectedItem.Text);
        AppSettingsRun.Key(Keys.F3);
        Assert.Equal("Back color", List.SelectedItem.Text);
        // A trailing space finds a whole word, also after the text's first word; spaces alone find nothing.
        AppSettingsRun.Select("Show toolbar");
        // Ctrl+Shift+1 searches the name column instead.
        AppSettingsRun.Key(Keys.Control | Keys.Shift | Keys.D1);
        findBox.Text = "color ";
        Assert.Equal("Back color", List.SelectedItem.Text);
        findBox.Text = "   ";
        Assert.Equal("Back color", List.SelectedItem.Text);
        // Escape goes back to the list first, then hides the find box.
        AppSettingsRun.Key(Keys.Escape);
        AppSettingsRun.Key(Keys.Escape);
        Assert.False(findBox.Visible);
    }

    [Fact]
    public void SortsByAColumnAndBackToTheFileOrder()
    {
        AppSettingsRun.Open();
        // Column 0 sorts by name; clicking column 2 brings back the file's own order, as in Tool.
        AppSettingsRun.Call(List, "OnColumnClick", new ColumnClickEventArgs(0));
        Assert.Equal(new[] { "Back color", "Data folder", "Delimiter", "List font" }, List.Items.Cast<ListViewItem>().Take(4).Select(i => i.Text));
        AppSettingsRun.Call(List, "OnColumnClick", new ColumnClickEventArgs(2));
        Assert.Equal(new[] { "Show toolbar", "View mode", "Back color", "List font" }, List.Items.Cast<ListViewItem>().Take(4).Select(i => i.Text));
    }

    [Fact]
    public void ClipboardKeysCopyTheNameAndPasteTheValue()
    {
        AppSettingsRun.Open();
        AppSettingsRun.Select("Title");
        // Ctrl+Insert copies the row's name and Shift+Insert pastes the clipboard text as the
        // value. SetDataObject with true keeps the data on the clipboard after the application
        // exits.
        AppSettingsRun.ListKey(Keys.Control | Keys.Insert);
        Assert.Equal("Title", Clipboard.GetText());
        Clipboard.SetDataObject("Pasted", true);
        AppSettingsRun.ListKey(Keys.Shift | Keys.Insert);
        Assert.Equal("Pasted", AppSettingsRun.Value("Title"));
    }

    [Fact]
    public void TogglesFromKeysToolbarAndContextMenu()
    {
        AppSettingsRun.Open();
        bool panel = Settings.ColorPanel;
        // Here Ctrl+C toggles the colour panel preference. The toolbar button's Pushed state
        // follows the preference. The click takes the new state from Pushed, which is why Pushed
        // is set first.
        AppSettingsRun.Key(Keys.Control | Keys.C);
        Assert.Equal(!panel, Settings.ColorPanel);
        ToolBar toolBar = (ToolBar)AppSettingsRun.Get(Form, "toolBar");
        ToolBarButton button = toolBar.Buttons.Cast<ToolBarButton>().First(b => (string)b.Tag == "ColorPanel");
        Assert.Equal(!panel, button.Pushed);
        button.Pushed = panel;
        AppSettingsRun.Call(Form, "ToolBar_ButtonClick", toolBar, new ToolBarButtonClickEventArgs(button));
        Assert.Equal(panel, Settings.ColorPanel);

        bool comments = Settings.AddComments;
        MenuItem item = List.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Name == "AddComments");
        // Each click toggles AddComments, so two clicks leave the shared preference as it was.
        item.PerformClick();
        Assert.Equal(!comments, Settings.AddComments);
        item.PerformClick();
        Assert.Equal(comments, Settings.AddComments);
    }

    [Fact]
    public void CtrlDigitSwitchesTheLanguage()
    {
        AppSettingsRun.Open();
        // Ctrl+1, Ctrl+3 and Ctrl+2 pick Russian, French and English. The test ends on English
        // because other tests match English texts.
        AppSettingsRun.Key(Keys.Control | Keys.D1);
        Assert.Equal("Russian", Strings.Language);
        Assert.Equal("Имя", List.Columns[0].Text);
        AppSettingsRun.Key(Keys.Control | Keys.D3);
        Assert.Equal("Nom", List.Columns[0].Text);
        AppSettingsRun.Key(Keys.Control | Keys.D2);
        Assert.Equal("Name", List.Columns[0].Text);
    }

    [Fact]
    public void F1ShowsTheQuickHelp()
    {
        AppSettingsRun.Key(Keys.F1);
        Form help = (Form)AppSettingsRun.Get(typeof(MainForm), "quickHelp");
        // quickHelp is a static field of MainForm, which AppSettingsRun.Close also disposes.
        Assert.True(help.Visible);
        Assert.Equal("AppSettings. Quick help", help.Text);
        Assert.Contains("CLR " + typeof(object).Assembly.GetName().Version, help.Controls[0].Text);
        help.Close();
        Assert.False(help.Visible);
    }

    [Fact]
    public void ExitAsksToSaveAModifiedFile()
    {
        string path = AppSettingsRun.Open();
        AppSettingsRun.Edit("Title", "Saved on exit");
        // Each answer is queued before CanGiveUp shows its box. Cancel keeps the modified file
        // open and gives false; Yes saves and gives true. The last call has no answer queued, so
        // it passes only because a saved file asks nothing.
        AppSettingsRun.Answer(DialogResult.Cancel);
        Assert.False(Form.CanGiveUp);
        AppSettingsRun.Answer(DialogResult.Yes);
        Assert.True(Form.CanGiveUp);
        Assert.Contains("value=\"Saved on exit\"", File.ReadAllText(path));
        Assert.True(Form.CanGiveUp);
    }

    [Fact]
    public void PreferencesAreSavedOnExitAndReadAtStart()
    {
        AppSettingsRun.Open();
        AppSettingsRun.Key(Keys.Control | Keys.D3);
        try
        {
            // Exit(false) saves the preferences, which are read back here from PreferencesPath.
            // InitProgram then reads them again, standing in for the next start.
            MainForm.Exit(false);
            Config config = new Config();
            config.Load(Paths.PreferencesPath);
            Assert.Equal("French", config.Language);
            Assert.Equal(Program.FilePath, config.FileName);

            // The next start finds the file.
            Strings.Language = "English";
            Paths.FirstTime = false;
            MainForm.InitProgram();
            Assert.Equal("French", Strings.Language);
        }
        finally
        {
            // Undoes the exit: the private wasExit and Program.IsClosing are cleared so the shared
            // form keeps working, and Ctrl+2 brings back English.
            typeof(MainForm).GetField("wasExit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Program.IsClosing = false;
            AppSettingsRun.Key(Keys.Control | Keys.D2);
        }
    }

    [Fact]
    public void AssociatesConfigFilesUnderClassesRoot()
    {
        Assert.NotNull(Form);
        Settings.AssociateIt = true;
        // Writes under HKEY_CLASSES_ROOT, so the test needs rights there. The shell key is found
        // through the file type that .config names.
        Program.AssociateIt();
        string shell = (string)Registry.ClassesRoot.OpenSubKey(".config").GetValue(null) + "\\shell";
        Assert.Equal("open_with_appsettings", OpenWith(shell).ToLowerInvariant());

        Settings.AssociateIt = false;
        Program.AssociateIt();
        Assert.Null(OpenWith(shell));
    }

    // The shell action whose command starts this program.
    static string OpenWith(string shell)
    {
        // Returns null when no action's command contains the program's full path.
        RegistryKey key = Registry.ClassesRoot.OpenSubKey(shell);
        return key.GetSubKeyNames().FirstOrDefault(name =>
            ((string)key.OpenSubKey(name + "\\command").GetValue(null)).Contains(Paths.FullProgramPath));
    }

    // The rules the jobs rest on.

    [Fact]
    public void ValueTypeComesFromTheValueTheNameAndTheComment()
    {
        AppSettingsRun.Open();
        foreach (string[] pair in new[] {
            new[] { "Show toolbar", "Boolean" }, new[] { "View mode", "Enum" }, new[] { "Back color", "Color" },
            new[] { "List font", "Font" }, new[] { "Data folder", "Folder" }, new[] { "Max count", "Integer" },
            new[] { "Ratio", "Single" }, new[] { "Delimiter", "String" }, new[] { "Title", "String" } })
        {
            AppSettingsRun.Select(pair[0]);
            // itemType holds the type of the selected row. Delimiter's value 25 looks like a
            // number, yet the row is a String, so something beyond the value decides; Ratio's 1.5
            // gives Single.
            Assert.Equal(pair[1], AppSettingsRun.Get(List, "itemType").ToString());
        }
    }

    [Fact]
    public void AnUnchangedFileIsWrittenBackAsItWasRead()
    {
        string path = AppSettingsRun.Open();
        Form.SaveFile();
        // Saving with no edits must give back the exact text that was read.
        Assert.Equal(AppSettingsRun.Tool, File.ReadAllText(path).TrimStart('\uFEFF'));
    }

    [Fact]
    public void RestoreGoesBackToTheLastAppliedValue()
    {
        AppSettingsRun.Open();
        AppSettingsRun.Edit("Title", "Applied");
        // ApplyItem makes "Applied" the restore point. RestoreAll then drops the later edit and
        // leaves no row counted as changed.
        Form.ApplyItem();
        AppSettingsRun.Edit("Title", "Edited");
        Form.RestoreAll();
        Assert.Equal("Applied", AppSettingsRun.Value("Title"));
        Assert.Equal(0, List.changedCount);
    }
}
