/*
 * Runs MediaInfoPlus's form against small WAV files written on the spot. Start repeats the
 * program's start-up, and the helpers reach its keys, drops and buttons through reflection and
 * control positions. Tests check the info text, caption, copying, text views, ini file, registry
 * associations and language switch. Modal dialogs are closed by timers that tick inside the modal
 * loop. Registry keys and static fields that a test changes are put back in a finally block.
 */
extern alias MediaInfoPlus;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using AppSettings = MediaInfoPlus::AppSettings;
using MainForm = MediaInfoPlus::MainForm;
using MediaInfo = MediaInfoPlus::MediaInfo;
using Registered = MediaInfoPlus::Registered;

public class MediaInfoPlusTests
{
    static readonly string folder = Path.Combine(Path.GetTempPath(), "MediaInfoPlusTests");

    // What Program.Main does before it makes the form: the program's folder as the working one, its
    // settings, and MediaInfo.dll found there.
    static MainForm Start(params string[] args)
    {
        // Deleting MediaInfo.ini makes each start read the defaults. The library path is looked up
        // only while the library isn't open, and FindMediaPath must then return an empty string.
        Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(MainForm).Assembly.Location));
        File.Delete("MediaInfo.ini");
        AppSettings.LoadValues(false);
        if (!MediaInfo.IsOpen)
            Assert.Equal("", MediaInfo.FindMediaPath(AppSettings.GetString("LibraryPath"), true));
        var form = new MainForm(args);
        form.Show();
        Application.DoEvents();
        return form;
    }

    // A second of 8 kHz mono 16-bit PCM, as a WAV file.
    static string Wave(string name)
    {
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, name);
        using (var writer = new BinaryWriter(File.Create(path)))
        {
            int count = 8000;
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after this field: 4 bytes of "WAVE", 24 of fmt
            // chunk, 8 of data header and 2 per sample.
            writer.Write(36 + count * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // The fmt chunk: 16 bytes long, format 1 (PCM), one channel, 8000 samples a second,
            // 16000 bytes a second (8000 × 2), 2 bytes per frame, 16 bits.
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(8000);
            writer.Write(16000);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(count * 2);
            // A 440 Hz sine at 8000, about a quarter of the 16-bit range.
            for (int n = 0; n < count; n++)
                writer.Write((short)(Math.Sin(n * 2 * Math.PI * 440 / 8000) * 8000));
        }
        return path;
    }

    static TextBox Box(MainForm form)
    {
        // The info box is the first child of the form's second control, so a change in layout
        // order breaks every test.
        return (TextBox)form.Controls[1].Controls[0];
    }

    static bool Key(MainForm form, Keys keys)
    {
        // ProcessDialogKey returns true when the form handled the key.
        return (bool)typeof(MainForm).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(form, new object[] { keys });
    }

    static void Drop(MainForm form, params string[] files)
    {
        var data = new DataObject(DataFormats.FileDrop, files);
        typeof(MainForm).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(form, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
    }

    static void Press(Control parent, string text)
    {
        // Clicks every Button with that text anywhere below parent, searching inside each
        // non-button control.
        foreach (Control control in parent.Controls)
            if (control is Button && control.Text == text)
                ((Button)control).PerformClick();
            else
                Press(control, text);
    }

    [Fact]
    public void OpensAFileFromTheCommandLineOrDroppedAndNothingForAMissingOne()
    {
        string tone = Wave("tone.wav"), drop = Wave("drop.wav");
        using (var form = Start(tone))
        {
            string text = Box(form).Text;
            Assert.Contains("Wave", text);
            Assert.Contains("Duration", text);
            Assert.Contains("1 s", text);
            Assert.EndsWith("tone.wav", form.Text);

            // Two files dropped at once are ignored and the text stays the same; a single dropped
            // file is opened.
            Drop(form, drop, tone);
            Assert.Equal(text, Box(form).Text);
            Drop(form, drop);
            Assert.Contains("drop.wav", Box(form).Text);
            Assert.EndsWith("drop.wav", form.Text);
        }
        // A path that doesn't exist leaves the text empty.
        using (var form = Start(Path.Combine(folder, "missing.wav")))
            Assert.Equal("", Box(form).Text);
    }

    [Fact]
    public void ShowsTheSignatureTypeOfAFileWithTheWrongExtension()
    {
        string wav = Wave("tone.wav"), mkv = Path.Combine(folder, "riff.mkv");
        File.Copy(wav, mkv, true);
        // The file is RIFF inside but named .mkv, so the caption adds, in brackets, the type found
        // from its contents.
        using (var form = Start(mkv))
            Assert.EndsWith("riff.mkv (avi)", form.Text);
    }

    [Fact]
    public void CopiesTheSelectionOrAllTextAndHtmlWithShift()
    {
        using (var form = Start(Wave("tone.wav")))
        {
            var copy = (Button)form.Controls[2].Controls["Copy"];
            TextBox box = Box(form);
            // The first 7 characters are the "General" header. With nothing selected, Copy takes
            // the whole text.
            box.Select(0, 7);
            copy.PerformClick();
            Assert.Equal("General", Clipboard.GetText());
            box.Select(0, 0);
            copy.PerformClick();
            Assert.Equal(box.Text, Clipboard.GetText());

            // With true, SetInfoText builds an HTML table: section names bold and underlined, each
            // name and value in two cells.
            string html = MainForm.SetInfoText(MediaInfo.GetInfo(Path.Combine(folder, "tone.wav")), true);
            Assert.StartsWith("<table>\r\n<tr><td><b><u>General</u></b></td></tr>\r\n", html);
            Assert.Matches("<tr><td>Format +</td><td>: Wave</td></tr>", html);
        }
    }

    [Fact]
    public void WordWrapAndTheThreeChangedViews()
    {
        string wav = Wave("tone.wav");
        using (var form = Start(wav))
        {
            TextBox box = Box(form);
            // Alt+W turns word wrap on and keeps it as WordWrapped.
            Assert.True(Key(form, Keys.Alt | Keys.W));
            Assert.True(box.WordWrap);
            Assert.True(AppSettings.GetState("WordWrapped"));

            // Checked at first: re-laid-out, each section underlined to its length, names padded to one width.
            string[] lines = box.Lines;
            // The header underline is as long as "General", 7 dashes, where the library's view
            // uses 8.
            Assert.Equal(new[] { "General", "-------" }, new[] { lines[0], lines[1] });
            Assert.Matches(@"^Format +: Wave$", Array.Find(lines, line => line.StartsWith("Format ")));

            // Indeterminate: the library's lines, each header underlined one longer.
            Key(form, Keys.Alt | Keys.M);
            // Alt+M steps the three-state view to indeterminate here, and to unchecked on the next
            // press.
            Assert.False(AppSettings.GetState("ChangedPlus"));
            Assert.Equal("--------", box.Lines[1]);

            // Unchecked: the library's raw text.
            Key(form, Keys.Alt | Keys.M);
            Assert.False(AppSettings.GetState("Enhancement"));
            // Line endings are normalized on both sides before the texts are compared.
            Assert.Equal(MediaInfo.GetInfo(wav).Replace("\r\n", "\n"), box.Text.Replace("\r\n", "\n"));
        }
    }

    [Fact]
    public void AssociationPanelChecksFillsResetsAndMakesTheShellVerbs()
    {
        // Both extensions must exist under HKEY_CLASSES_ROOT. A type without a key, such as nokey
        // below, is dropped.
        foreach (string ext in new[] { "mipa", "mipb" })
            Registry.ClassesRoot.CreateSubKey("." + ext).Close();
        try
        {
            using (var form = Start())
            {
                // As Shift+Open makes it for the audio types.
                var panel = new Registered("A") { Parent = form.Controls[0] };
                // Bits has one bit per checked type: both checked is 3, and the one type left
                // alone is 1.
                panel.SetTypes("mipa,mipb", 0, 0);
                form.Controls[0].Visible = true;
                var buttons = panel.Controls;
                Assert.Equal(0, panel.Bits);

                ((Button)buttons["ForAll"]).PerformClick();
                Assert.Equal(3, panel.Bits);

                buttons["BoxAll"].Text = "mipb,nokey";
                ((Button)buttons["SetAll"]).PerformClick();
                Assert.Equal("mipb", panel.Exts);
                Assert.Equal(1, panel.Bits);

                ((Button)buttons["ToPrev"]).PerformClick();
                Assert.Equal("mipa,mipb", panel.Exts);
                Assert.Equal(0, panel.Bits);

                ((Button)buttons["ForAll"]).PerformClick();
                // MakeIt shows a modal box, and this timer closes it from inside the box's loop.
                var timer = new Timer { Interval = 300 };
                timer.Tick += (sender, ea) =>
                {
                    foreach (Form open in Application.OpenForms)
                        if (open.Modal)
                        {
                            open.Close();
                            timer.Stop();
                            break;
                        }
                };
                timer.Start();
                ((Button)buttons["MakeIt"]).PerformClick();
                timer.Dispose();

                // MakeIt stores the types and their bits as AExtensions and AAssociated. Each
                // command ends with a quoted %l argument.
                Assert.Equal("mipa,mipb", AppSettings.GetString("AExtensions"));
                Assert.Equal("3", AppSettings.GetString("AAssociated"));
                using (var command = Registry.ClassesRoot.OpenSubKey(MainForm.GetPath("mipb") + "\\command"))
                    Assert.EndsWith("\" \"%l\"", (string)command.GetValue(null));
                Assert.True(MainForm.Registered("mipa", false));
            }
        }
        finally
        {
            // Associate with bits 0 undoes the association before the keys are deleted.
            MainForm.Associate("mipa,mipb", 0);
            foreach (string ext in new[] { "mipa", "mipb" })
            {
                Registry.ClassesRoot.DeleteSubKeyTree("." + ext, false);
                Registry.ClassesRoot.DeleteSubKeyTree(ext + "file", false);
            }
        }
    }

    [Fact]
    public void CtrlSSavesCtrlDReloadsAndShiftTakesTheDefaults()
    {
        using (var form = Start())
        {
            AppSettings.SetString("VExtensions", "mp4");
            // Ctrl+S saves the values to MediaInfo.ini and Ctrl+D reads them back. With Shift,
            // Ctrl+D takes the defaults, and Ctrl+S writes the defaults instead of the current
            // ogv.
            Assert.True(Key(form, Keys.Control | Keys.S));
            Assert.Contains("VExtensions = mp4", File.ReadAllText("MediaInfo.ini"));

            AppSettings.SetString("VExtensions", "ogv");
            Key(form, Keys.Control | Keys.D);
            Assert.Equal("mp4", AppSettings.GetString("VExtensions"));

            Key(form, Keys.Control | Keys.Shift | Keys.D);
            Assert.Equal("avi,mkv", AppSettings.GetString("VExtensions"));
            AppSettings.SetString("VExtensions", "ogv");
            Key(form, Keys.Control | Keys.Shift | Keys.S);
            Assert.Contains("VExtensions = avi,mkv", File.ReadAllText("MediaInfo.ini"));
        }
    }

    [Fact]
    public void AltTogglesTheColourDialogAndAltArrowsMoveTheWindow()
    {
        using (var form = Start())
        {
            // Alt+E flips RealFileExt and Alt+U flips UseDarkMode, both starting from the values a
            // fresh ini gives.
            Assert.True(Key(form, Keys.Alt | Keys.E));
            Assert.False(AppSettings.GetState("RealFileExt"));
            Key(form, Keys.Alt | Keys.U);
            Assert.True(AppSettings.GetState("UseDarkMode"));

            // The colour dialog, taken with OK, keeps the chosen luma for the dark mode.
            AppSettings.SetString("InBlackLuma", "10");
            var timer = new Timer { Interval = 300 };
            timer.Tick += (sender, ea) =>
            {
                foreach (Form open in Application.OpenForms)
                    if (open.Modal)
                    {
                        timer.Stop();
                        Press(open, "OK");
                        break;
                    }
            };
            timer.Start();
            // Alt+C blocks in the colour dialog until the timer presses OK; the dialog then sets
            // InBlackLuma to something other than 10.
            Assert.True(Key(form, Keys.Alt | Keys.C));
            timer.Dispose();
            Assert.NotEqual("10", AppSettings.GetString("InBlackLuma"));

            form.Location = new Point(100, 100);
            // Alt+Right moves the window 4 pixels right, and Alt+Up moves it 12 pixels up.
            Assert.True(Key(form, Keys.Alt | Keys.Right));
            Assert.Equal(new Point(104, 100), form.Location);
            Key(form, Keys.Alt | Keys.Up);
            Assert.Equal(new Point(104, 88), form.Location);
        }
    }

    [Fact]
    public void SetLanguageInTheIniSwitchesTheTexts()
    {
        // Every public static field of MainForm is saved here and written back in finally, since
        // the language switch overwrites them for the whole process.
        FieldInfo[] fields = typeof(MainForm).GetFields(BindingFlags.Public | BindingFlags.Static);
        var saved = new object[fields.Length];
        for (int n = 0; n < fields.Length; n++)
            saved[n] = fields[n].GetValue(null);
        try
        {
            foreach (string language in new[] { "Russian", "French" })
            {
                // Starting and closing a form sets the working folder and deletes the old ini, so
                // the ini written next is the only one read.
                Start().Dispose();
                File.WriteAllText("MediaInfo.ini", "SetLanguage = " + language + "\r\n");
                AppSettings.LoadValues(false);
                Assert.Equal(language, AppSettings.GetString("SetLanguage"));

                // Program.Main copies the language's fields over MainForm's by name.
                Type lang = typeof(MainForm).Assembly.GetType(language);
                // Each language is a type named after it in the same assembly, and every one of
                // its public static fields must have a MainForm field of the same name.
                foreach (FieldInfo field in lang.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    Assert.NotNull(typeof(MainForm).GetField(field.Name));
                    MainForm.SetTypeField(field.Name, field.GetValue(null));
                }
                // A new form shows the Open button text of the chosen language.
                using (var form = new MainForm(new string[0]))
                    Assert.Equal(lang.GetField("Control_Open").GetValue(null), form.Controls[2].Controls["Open"].Text);
            }
        }
        finally
        {
            for (int n = 0; n < fields.Length; n++)
                fields[n].SetValue(null, saved[n]);
        }
    }
}
