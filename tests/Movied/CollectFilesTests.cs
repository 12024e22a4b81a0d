extern alias Movied;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using DoFilesForm = Movied::DoFilesForm;
using ProceedForm = Movied::ProceedForm;
using static Steps;

// Collect files (F3, the toolbar's Collect): the dialog that the main window opens by its name reads
// the video files of a folder on a worker thread, and "Collected" adds them to the database.
[Collection("Movied window")]
public class CollectFilesTests
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    readonly MoviedWindow window;

    public CollectFilesTests(MoviedWindow window)
    {
        this.window = window;
    }

    static void Click(DoFilesForm form, string name)
    {
        Call(form, "Button_Clicked", name);
    }

    static bool State(DoFilesForm form, string name)
    {
        return Field<bool>(form, name);
    }

    [Fact]
    public void CollectAddsTheVideoFilesOfAFolder()
    {
        string videos = Path.Combine(window.Folder, "Videos");
        Directory.CreateDirectory(videos);
        // Files under 100 MB are not taken for films; this one is sparse.
        using (var file = File.Create(Path.Combine(videos, "Metropolis (1927).avi")))
            file.SetLength(101L * 1024 * 1024);
        File.WriteAllText(Path.Combine(videos, "Metropolis.txt"), "not a video");
        Movied::AppConfig.SetItem("CollectTypes", "avi, mkv");
        Movied::AppConfig.SetItem("DontAskFolders", "True");
        Movied::AppConfig.SetItem("DontAskImport", "False");
        int before = Movied::Database.VDatabase.GetDataItems("Video").Count;

        int stage = 0;
        var timer = new Timer { Interval = 200 };
        timer.Tick += (sender, ea) =>
        {
            // The question whether to import from another database is answered No, and the report
            // of what was added is closed.
            foreach (Form open in Application.OpenForms)
                if (open is Movied::InfoForm && open.Modal) { open.Close(); return; }
            foreach (Form open in Application.OpenForms)
            {
                var dialog = open as DoFilesForm;
                if (dialog == null || !dialog.Modal) continue;
                if (stage == 0)
                {
                    typeof(ProceedForm).GetProperty("FolderPath", Members).SetValue(dialog, videos);
                    dialog.CollectThem = true;
                    Click(dialog, "Collect");
                    stage = 1;
                }
                else if (stage == 1 && !State(dialog, "isProceeding"))
                {
                    // Read; "Collected" is there only when files were found.
                    stage = 2;
                    if (State(dialog, "isCollected"))
                        dialog.BeginInvoke((Action)(() => { Click(dialog, "Collected"); stage = 3; }));
                    else stage = 3;
                }
                else if (stage == 3)
                {
                    timer.Stop();
                    dialog.Close();
                }
                return;
            }
        };
        timer.Start();
        Assert.True(window.Command("MainTool.Collect"));
        timer.Dispose();

        var added = Movied::Database.VDatabase.GetDataItems("Video");
        Assert.Equal(before + 1, added.Count);
        Assert.Contains("Metropolis", ((Movied::VideoDataItem)added[added.Count - 1]).Name);
    }
}
