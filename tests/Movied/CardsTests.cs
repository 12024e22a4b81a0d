extern alias Movied;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using CardsForm = Movied::CardsForm;
using DataPage = Movied::DataPage;
using static Steps;

// The Cards editor as ShowCards runs it behind the licence check (Program.TestTrial stays in
// force): CardsForm with SetActionItems and EditItem on the selected item, then UpdateTables.
[Collection("Movied window")]
public class CardsTests : IDisposable
{
    readonly MoviedWindow window;
    readonly string folder = Path.Combine(Path.GetTempPath(), "CardsTests" + Guid.NewGuid().ToString("N"));
    static Movied::VideoDatabase Data { get { return Movied::Database.VDatabase; } }

    public CardsTests(MoviedWindow window)
    {
        this.window = window;
        Directory.CreateDirectory(folder);
        window.Load();
    }

    public void Dispose()
    {
        try { Directory.Delete(folder, true); } catch { }
    }

    /// <summary>
    /// Runs what ShowCards runs after the licence check, with each step done on the shown form from
    /// a timer; the form is closed after the last step.
    /// </summary>
    internal static void Cards(Movied::DataItem item, params Action<CardsForm>[] steps)
    {
        Exception error = null;
        int step = 0;
        CardsForm cards = new CardsForm();
        var timer = new Timer { Interval = 100 };
        timer.Tick += (sender, ea) =>
        {
            if (!cards.Visible) return;
            // No step asks for a dialog: one that comes is closed and fails the test.
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && f != cards);
            if (dialog != null) { error = error ?? new Exception("Dialog " + dialog.GetType().Name + ": " + dialog.Text); dialog.Close(); return; }
            try { if (step < steps.Length) steps[step++](cards); else cards.Close(); }
            catch (Exception e) { error = error ?? e; step = steps.Length; cards.Close(); }
        };
        timer.Start();
        try
        {
            cards.SetActionItems();
            cards.EditItem(item);
            Data.UpdateTables();
        }
        finally { timer.Dispose(); }
        if (error != null) throw error;
    }

    static DataPage Page(CardsForm cards) { return (DataPage)cards.SelectedPage; }
    static DataRow Row(CardsForm cards) { return Page(cards).DataRowView.Row; }

    static void Tool(CardsForm cards, string name) { Call(cards, "ToolButton_Clicked", name); }
    static void Button(CardsForm cards, string name) { Call(cards, "Button_Clicked", name); }

    /// <summary>
    /// Types into the page's item bound to the field and leaves it, as a user does.
    /// </summary>
    static void Type(CardsForm cards, string field, string text)
    {
        Control item = Bound(Page(cards), field);
        Assert.NotNull(item);
        item.Text = text;
        foreach (Binding binding in item.DataBindings) binding.WriteValue();
    }

    static Control Bound(Control parent, string field)
    {
        return Find(parent, control => control.DataBindings.Cast<Binding>().Any(b => b.BindingMemberInfo.BindingField == field));
    }

    static void ToPage(CardsForm cards, string name)
    {
        var tabs = (TabControl)cards.SelectedPage.Parent;
        tabs.SelectTab(name);
        Application.DoEvents();
    }

    [Fact]
    public void EditsFilmsAndPersonsAndSavesThem()
    {
        int alpha = Data.AddTheFilm("Cards Alpha"), beta = Data.AddTheFilm("Cards Beta"), gamma = Data.AddTheFilm("Cards Gamma");
        Data.UpdateTables();
        int personID = 0;

        Cards(Data.GetDataItem("Films", beta),
            cards => Assert.Equal("Cards Beta", Row(cards)["Original"]),
            cards => { Tool(cards, "Next"); Assert.NotEqual("Cards Beta", Row(cards)["Original"]); },
            cards => { Tool(cards, "Prev"); Assert.Equal("Cards Beta", Row(cards)["Original"]); Assert.Matches(@"\d+ of \d+", Field<Control>(cards, "position").Text); },
            cards => { Type(cards, "Original", "Cards Beta Two"); ToPage(cards, "Remarks"); Type(cards, "Remarks", "Seen twice"); },
            cards => Button(cards, "Save"),
            cards => { Tool(cards, "Himen"); Tool(cards, "NewItem"); Assert.True(cards.IsNewItem); },
            cards => { Type(cards, "FirstName", "Nina"); Type(cards, "LastName", "Cards"); Button(cards, "Save"); },
            cards => { personID = cards.PersonID; Assert.Equal("Nina", Row(cards)["FirstName"]); Assert.True(personID > 0); },
            // Back on the films, the list the main window had.
            cards => Tool(cards, "Films"));

        window.Reopen();
        DataRow film = Data.GetDataRow("Films", beta);
        Assert.Equal("Cards Beta Two", film["Original"]);
        Assert.Equal("Seen twice", film["Remarks"]);
        Assert.Equal(1, Data.GetDataTable("Persons").Select("FirstName = 'Nina' AND LastName = 'Cards'").Length);
    }

    [Fact]
    public void PageRules()
    {
        int filmID = Data.AddTheFilm("Cards Rules");
        Data.UpdateTables();
        DataRow film = Data.GetDataRow("Films", filmID);

        // A new film asks the web for its data when the settings say so: not here.
        bool inWeb = Movied::AppSettings.InfoInWeb;
        Movied::AppSettings.InfoInWeb = false;
        try
        {
            Cards(Data.GetDataItem("Films", filmID),
                // A changed field marks the row changed once the page ends its edit.
                cards => { Type(cards, "Original", "Cards Rules Two"); Page(cards).EndCurrentEdit(); Assert.Equal(DataRowState.Modified, film.RowState); },
                // Back drops the edit of a row that is not yet ended.
                cards => { Type(cards, "Original", "Dropped"); Button(cards, "Back"); Assert.Equal("Cards Rules Two", Row(cards)["Original"]); Assert.Equal("Cards Rules Two", Bound(Page(cards), "Original").Text); },
                // Undo gives back the saved values.
                cards => { Button(cards, "Undo"); Assert.Equal("Cards Rules", Row(cards)["Original"]); Assert.Equal("Cards Rules", Bound(Page(cards), "Original").Text); },
                // A new record has no key until it is saved, and gets its key from the database then.
                cards => { Tool(cards, "NewItem"); Assert.True(cards.IsNewItem); Type(cards, "Original", "Cards Added"); },
                cards => { Button(cards, "Save"); Assert.False(cards.IsNewItem); Assert.True(cards.MovieID > filmID); Assert.Equal("Cards Added", Row(cards)["Original"]); },
                // Leaving with an unsaved new record drops it.
                cards => { Tool(cards, "NewItem"); Type(cards, "Original", "Cards Left"); });
        }
        finally { Movied::AppSettings.InfoInWeb = inWeb; }

        Assert.Equal("Cards Rules", Data.GetDataRow("Films", filmID)["Original"]);
        Assert.Single(Data.GetDataTable("Films").Select("Original = 'Cards Added'"));
        Assert.Empty(Data.GetDataTable("Films").Select("Original = 'Cards Left'"));
    }

    [Fact]
    public void VideoAndFriendPagesSave()
    {
        string file = Path.Combine(folder, "Cards Video (1999).avi");
        File.WriteAllBytes(file, new byte[2048]);
        int filmID = Data.AddTheFilm("Cards Video"), videoID;
        Assert.True(Movied::Database.AddVideoItem(new Movied::MediaFileItem(file), filmID, out videoID, false, false));
        Data.UpdateTables();

        Cards(Data.GetDataItem("Films", filmID),
            cards => { Tool(cards, "Video"); Type(cards, "FrameWidth", "640"); Type(cards, "Info", "Cut"); },
            cards => { ToPage(cards, "Remarks"); Type(cards, "Remarks", "Copied"); Button(cards, "Save"); },
            cards => { Tool(cards, "Fimen"); Tool(cards, "NewItem"); Type(cards, "FirstName", "Ann"); Type(cards, "EMail", "ann@example.org"); },
            cards => { Button(cards, "Save"); Assert.False(cards.IsNewItem); },
            cards => Tool(cards, "Films"));

        window.Reopen();
        DataRow video = Data.GetDataRow("Video", videoID);
        Assert.Equal(640, Convert.ToInt32(video["FrameWidth"]));
        Assert.Equal("Cut", video["Info"]);
        Assert.Equal("Copied", video["Remarks"]);
        Assert.Single(Data.GetDataTable("Friends").Select("FirstName = 'Ann' AND EMail = 'ann@example.org'"));
    }

    [Fact]
    public void PhotoBoxTakesImagesOnlyForASavedRecord()
    {
        string image = Path.Combine(folder, "Photo.png");
        using (var bitmap = new Bitmap(60, 80))
            bitmap.Save(image, System.Drawing.Imaging.ImageFormat.Png);
        Func<CardsForm, DragDropEffects> dragEnter = cards =>
        {
            Control box = Find(Page(cards), control => control is Movied::PhotoBox);
            var ea = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { image }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
            Call(box, "OnDragEnter", ea);
            return ea.Effect;
        };
        int filmID = Data.AddTheFilm("Cards Photo");
        Data.UpdateTables();

        Cards(Data.GetDataItem("Films", filmID),
            cards => { Tool(cards, "Himen"); Tool(cards, "NewItem"); Type(cards, "FirstName", "Photo"); Assert.Equal(DragDropEffects.None, dragEnter(cards)); },
            cards => { Button(cards, "Save"); Assert.Equal(DragDropEffects.Copy, dragEnter(cards)); },
            cards => Tool(cards, "Films"));
    }
}
