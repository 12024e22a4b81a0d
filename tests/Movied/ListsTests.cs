extern alias Movied;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;
using static Steps;

// The six lists of the main window, browsing, history, columns, the preview and the dictionary
// tables, from the window's own commands, on films, videos, persons, friends, actions and viewings
// entered through the program's database calls before the window loads.
[Collection("Movied window")]
public class ListsTests
{
    readonly MoviedWindow window;
    static Movied::VideoDatabase Data { get { return Movied::Database.VDatabase; } }
    static int alien, heat, solaris, ann;

    public ListsTests(MoviedWindow window)
    {
        this.window = window;
        if (alien == 0)
        {
            alien = AddFilm("Alien", 1979, "Ridley Scott");
            heat = AddFilm("Heat", 1995, "Michael Mann");
            solaris = AddFilm("Solaris", 1972, "Andrei Tarkovsky");
            Data.FindPerson("Al Pacino", true);
            ann = AddRow("Friends", "FirstName", "Ann", "LastName", "Lee", "EMail", "ann@example.org");
            AddRow("Friends", "FirstName", "Bob", "LastName", "Roe");
            AddRow("Video", "FilmID", alien, "PathID", Data.SetPath(Path.Combine(window.Folder, "Alien.avi")), "TypeID", 1);
            AddRow("Video", "FilmID", heat, "PathID", Data.SetPath(Path.Combine(window.Folder, "Heat.mkv")), "TypeID", 1);
            Data.AddAction("Lent", heat, 0, ann, 0, new DateTime(2021, 3, 4), 0, 0, 0, 0);
            Data.AddAction("Given", alien, 0, ann, 0, new DateTime(2020, 1, 2), 0, 0, 0, 0);
            AddRow("FilmSeen", "FilmID", heat, "Date", new DateTime(2022, 7, 8));
            AddRow("FilmSeen", "FilmID", alien, "Date", new DateTime(2019, 5, 6));
            Data.UpdateTables();
            window.Load();
        }
    }

    static int AddFilm(string title, short year, string director)
    {
        int filmID = Data.AddTheFilm(title);
        DataRow film = Data.GetFilmRow(filmID);
        film["Year"] = year;
        film["Director"] = director;
        Data.UpdateTables();
        return filmID;
    }

    static Movied::ViewList List(string name)
    {
        return MainForm.listViews[Array.IndexOf(MainForm.listNames, name)];
    }

    static string[] Texts(string name, int column)
    {
        return List(name).Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
    }

    static void Select(string list, int itemID)
    {
        List(list).SelectedItemID = itemID;
        Application.DoEvents();
    }

    [Fact]
    public void CommandsSwitchTheListsOfTheDatabaseRows()
    {
        // The rows of each list's table (other tests may add viewings and sort the films).
        var tables = new[] { "Films", "Video", "Persons", "Friends", "Actions", "FilmSeen" };
        var names = new[] { new[] { "Alien", "Heat", "Solaris" }, new[] { "Alien", "Heat" },
            new[] { "Al Pacino", "Andrei Tarkovsky", "Michael Mann", "Ridley Scott" }, new[] { "Ann Lee", "Bob Roe" },
            new[] { "Alien", "Heat" }, new[] { "Alien", "Heat" } };
        for (int index = 0; index < 6; index++)
        {
            string name = MainForm.listNames[index];
            Assert.True(window.Command("MainTool." + name));
            Assert.Equal(name, window.Form.CurrentList);
            Assert.Equal(Data.GetDataTable(tables[index]).Rows.Count, List(name).Items.Count);
            Assert.Subset(Texts(name, 1).ToHashSet(), names[index].ToHashSet());
        }
        Assert.Equal(new[] { "Given", "Lent" }, Texts("FDone", 2).OrderBy(text => text));
        Assert.True(window.Command("MainMenu.View.Films"));
        Assert.Equal("Films", window.Form.CurrentList);
    }

    /// <summary>
    /// Runs what opens a menu, and gives the menu whose popup came and what was seen then; Mono's
    /// menu runs a loop of its own, which closes it.
    /// </summary>
    static Tuple<Menu, T> OnPopup<T>(Control owner, Menu[] menus, Action open, Func<T> seen)
    {
        Tuple<Menu, T> shown = null;
        EventHandler popup = (sender, ea) =>
        {
            shown = Tuple.Create((Menu)sender, seen());
            owner.BeginInvoke((Action)(() => Call(sender, "Hide")));
        };
        foreach (ContextMenu menu in menus.OfType<ContextMenu>()) menu.Popup += popup;
        try { open(); }
        finally { foreach (ContextMenu menu in menus.OfType<ContextMenu>()) menu.Popup -= popup; }
        return shown;
    }

    [Fact]
    public void RightButtonSelectsTheRowThatTheListMenuOpensOn()
    {
        window.Command("MainTool.Films");
        Select("Films", alien);
        var films = List("Films");
        Rectangle row = films.GetItemRect(films.GetItemIndex(solaris));
        var press = new MouseEventArgs(MouseButtons.Right, 1, row.X + 30, row.Y + 2, 0);
        Call(films, "OnMouseDown", press);
        // Mono's list sends WM_CONTEXTMENU before the mouse-up, after its ListView has cleared the
        // selection.
        films.SelectedIndices.Clear();
        var menu = Message.Create(films.Handle, 0x7B, films.Handle, IntPtr.Zero);
        var shown = OnPopup(films, new[] { films.ContextMenu }, () => typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(films, new object[] { menu }), () => films.SelectedItemID);
        Call(films, "OnMouseUp", press);
        Assert.Equal(solaris, shown.Item2);
        Assert.True(Movied::MenuItemEx.FindItem(films.ContextMenu, "EditItem").Enabled);
    }

    [Fact]
    public void ToolbarArrowsShowTheButtonsMenus()
    {
        window.Command("MainTool.Films");
        Select("Films", heat);
        var tool = Field<Movied::ToolLine>(typeof(MainForm), "toolLine");
        Func<string, Menu> arrow = name =>
        {
            var button = tool.Buttons.Cast<Movied::ToolButton>().Single(item => item.Name == name);
            var press = new MouseEventArgs(MouseButtons.Left, 1, button.Rectangle.Right - 4, button.Rectangle.Top + 4, 0);
            var shown = OnPopup(tool, new[] { button.MenuN, button.MenuS, button.MenuC }, () =>
            {
                Call(tool, "OnMouseDown", press);
                Call(tool, "OnMouseUp", press);
            }, () => 0);
            return shown == null ? null : shown.Item1;
        };
        Func<string, string, Menu> menu = (name, field) => Field<Menu>(tool.Buttons[name], field);
        Assert.Same(menu("Opens", "MenuN"), arrow("Opens"));
        Assert.Same(menu("Sites", "MenuN"), arrow("Sites"));
        Movied::Common.isControl = true;
        try { Assert.Same(menu("Sites", "MenuC"), arrow("Sites")); }
        finally { Movied::Common.isControl = false; }
    }

    [Fact]
    public void SetListAddsAViewingAndGroupGroupsTheList()
    {
        window.Command("MainTool.Films");
        Select("Films", solaris);
        new Movied::SetSeenForm();
        WithDialogs(() => Assert.True(window.Command("MainMenu.Data.SetList")), Step<Movied::SetSeenForm>(form =>
        {
            form.Date = new DateTime(2023, 1, 2);
            ((Button)form.AcceptButton).PerformClick();
        }));
        DataRow seen = Assert.Single(Data.GetDataTable("FilmSeen").Select("FilmID = " + solaris));
        Assert.Equal(new DateTime(2023, 1, 2), seen["Date"]);

        var films = List("Films");
        bool grouped = films.GroupItems;
        Assert.True(window.Command("MainTool.Group"));
        Assert.NotEqual(grouped, films.GroupItems);
        Assert.True(window.Command("MainMenu.View.Group"));
        Assert.Equal(grouped, films.GroupItems);
    }

    [Fact]
    public void ColumnClickSortsAndTheChooserSetsTheColumns()
    {
        window.Command("MainTool.Films");
        var films = List("Films");
        // A click on the Year header, as the list gets it.
        Call(films, "OnColumnClick", new ColumnClickEventArgs(2));
        Assert.Equal(new[] { "Solaris", "Alien", "Heat" }, Texts("Films", 1));

        // The chooser shows the columns of the list checked; Title and Year are kept, the rest hidden.
        int[] shown = Movied::Config.Current.ListBools;
        int columns = shown[0];
        try
        {
            new Movied::ListColumns("FromColumns");
            WithDialogs(() => Assert.True(window.Command("MainMenu.View.SColumns")), Step<Movied::ListColumns>(form =>
            {
                Assert.Equal(columns & 0xFFFF, form.Selected);
                form.Selected = 1 + 2;
                ((Button)form.AcceptButton).PerformClick();
            }));
            Assert.Equal(1 + 2, shown[0] & 0xFFFF);
            // Column 0 of the list is its hidden key column.
            Assert.True(films.IsColumnVisible(1) && films.IsColumnVisible(2));
            Assert.False(films.IsColumnVisible(3) || films.IsColumnVisible(8));
        }
        finally
        {
            // The settings are the user's.
            shown[0] = columns;
        }
    }

    [Fact]
    public void HistoryGoesBackAndForthAndItsMenuShowsAnItem()
    {
        window.Command("MainTool.Films");
        var history = Field<System.Collections.ArrayList>(typeof(MainForm), "historyList");
        history.Clear();
        foreach (int filmID in new[] { alien, heat, solaris })
        {
            Select("Films", filmID);
            // What the window runs InHistorySpan after a selection.
            Call(window.Form, "SetToHistory");
        }
        Assert.Equal(3, history.Count);
        Assert.Equal(2, Field<int>(typeof(MainForm), "historyIndex"));
        // Alt+Up and Alt+Down in the list: one step back, one forward.
        Call(window.Form, "MoveInHistory", -1, false);
        Assert.Equal(1, Field<int>(typeof(MainForm), "historyIndex"));
        Assert.Equal("Heat", CurrentTitle());
        Call(window.Form, "MoveInHistory", 1, false);
        Assert.Equal("Solaris", CurrentTitle());

        // The status bar's history menu lists the items; a click shows one again.
        var menu = (ContextMenu)Call(window.Form, "GetHistoryMenu");
        var items = menu.MenuItems.Cast<MenuItem>().Where(item => item.Tag is int).ToArray();
        Assert.Equal(new[] { "Alien", "Heat", "Solaris" }, items.Select(item => item.Text).OrderBy(text => text));
        items.Single(item => item.Text == "Alien").PerformClick();
        Assert.Equal(0, Field<int>(typeof(MainForm), "historyIndex"));
        Assert.Equal("Alien", CurrentTitle());
    }

    [Fact]
    public void RecentPersonsMenuSelectsAPersonAgain()
    {
        window.Command("MainTool.Himen");
        int pacino = Data.FindPerson("Al Pacino", false), scott = Data.FindPerson("Ridley Scott", false);
        Select("Himen", pacino);
        Select("Himen", scott);
        // The persons' menu of the persons list: the current one first, then the recent ones.
        var recent = Field<MenuItem>(typeof(MainForm), "personsList").MenuItems.Cast<MenuItem>().Where(item => item.Text != "-").ToArray();
        Assert.Equal(new[] { "Ridley Scott", "Al Pacino" }, recent.Take(2).Select(item => item.Text));
        recent[1].PerformClick();
        Assert.Equal(pacino, List("Himen").SelectedItemID);
    }

    static string CurrentTitle()
    {
        return ((Movied::DataItem)Field<object>(typeof(MainForm), "currentItem")).CopyName;
    }

    [Fact]
    public void SelectedFilmSetsItsVideoViewingAndAction()
    {
        window.Command("MainTool.Films");
        Select("Films", heat);
        Assert.True(window.Command("ListMenu.SetItems"));
        Assert.Equal(heat, ((Movied::OpenDataItem)List("Video").SelectedDataItem).FilmID);
        Assert.Equal(heat, ((Movied::OpenDataItem)List("FSeen").SelectedDataItem).FilmID);
        Assert.Equal(heat, ((Movied::OpenDataItem)List("FDone").SelectedDataItem).FilmID);
    }

    [Fact]
    public void PreviewShowsTheItemFromItsTemplate()
    {
        window.Command("MainTool.Films");
        Select("Films", alien);
        // The View, Templates menu; the set in use is kept in the user's settings, so the test starts
        // from the Default set.
        var templates = Movied::MenuItemEx.FindItem(Field<Menu>(typeof(MainForm), "menu"), "Templates");
        Func<string, string, MenuItem> item = (set, name) => templates.MenuItems.Cast<MenuItem>()
            .Single(menu => menu.Name.EndsWith("." + set)).MenuItems.Cast<MenuItem>().Single(menu => menu.Name.EndsWith("." + name));
        item("Default", "SetAllItems").PerformClick();
        var view = Field<Movied::ItemView>(typeof(MainForm), "itemView");
        string path = Movied::Templates.GetShownPath("Films", view.ViewIndex);
        string page = File.ReadAllText(path);
        Assert.Contains("<h3>Alien</h3>", page);
        Assert.Contains("<td>1979</td>", page);
        Assert.Contains("<td>Ridley Scott</td>", page);

        // Refresh template reads the changed template again and shows the item with it.
        string template = Movied::Templates.GetItemPath("Films"), text = File.ReadAllText(template);
        try
        {
            File.WriteAllText(template, text.Replace("<h3>", "<h2>").Replace("</h3>", "</h2>"));
            Assert.True(window.Command("MainMenu.Fill.Template"));
            Assert.Contains("<h2>Alien</h2>", File.ReadAllText(path));
        }
        finally
        {
            File.WriteAllText(template, text);
            window.Command("MainMenu.Fill.Template");
        }

        // The Brief set for all its items, then Default again for films; the page is written beside
        // the template in use.
        Func<string> shown = () => File.ReadAllText(Movied::Templates.GetShownPath("Films", view.ViewIndex));
        try
        {
            item("Brief", "SetAllItems").PerformClick();
            Assert.Contains("<h3>Alien (1979)</h3>", shown());
            Assert.True(Movied::Templates.IsActiveName("Brief.Himen"));
            item("Default", "Films").PerformClick();
            Assert.Contains("<h3>Alien</h3>", shown());
            Assert.True(Movied::Templates.IsActiveName("Brief.Himen"));
        }
        finally
        {
            item("Default", "SetAllItems").PerformClick();
        }
        Assert.True(Movied::Templates.IsActiveName("Default.Himen"));
    }

    [Fact]
    public void KeepBestHoldsThePreviewWidthAndSetWidthSwitchesMinimumSize()
    {
        bool keep = Movied::AppSettings.KeepBestWidth, minimum = Movied::AppSettings.SetMinSize;
        int width = Movied::AppSettings.BestPaneWidth;
        try
        {
            Movied::AppSettings.KeepBestWidth = false;
            // Keep best width keeps the preview's width, and Best width brings it back after the
            // window was widened.
            Assert.True(window.Command("MainMenu.View.Items.KeepBest"));
            Assert.True(Movied::AppSettings.KeepBestWidth);
            int best = MainForm.ItemViewWidth;
            Assert.Equal(best, Movied::AppSettings.BestPaneWidth);
            window.Form.Width += 100;
            Assert.Equal(best + 100, MainForm.ItemViewWidth);
            Assert.True(window.Command("MainMenu.View.BestView"));
            Assert.Equal(best, MainForm.ItemViewWidth);

            Assert.True(window.Command("MainMenu.Tool.Cards.SetWidth"));
            Assert.NotEqual(minimum, Movied::AppSettings.SetMinSize);
        }
        finally
        {
            Movied::AppSettings.KeepBestWidth = keep;
            Movied::AppSettings.SetMinSize = minimum;
            Movied::AppSettings.BestPaneWidth = width;
        }
    }

    static Control Find(Control parent, string name)
    {
        foreach (Control control in parent.Controls)
        {
            if (control.Name == name) return control;
            Control found = Find(control, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// In the tables form: adds a row of the name to the table in its grid and saves, renames it and
    /// saves again, as its Save button does.
    /// </summary>
    static void AddAndRename(Movied::TablesDataForm form, string table, string column, string name, string rename)
    {
        form.TableName = table;
        var grid = form.dataGrid;
        var rows = (DataTable)grid.DataSource;
        Assert.Equal(table, rows.TableName);
        DataRow row = rows.NewRow();
        row[column] = row["LocalName"] = name;
        rows.Rows.Add(row);
        ((Button)Find(form, "Save")).PerformClick();
        DataRow added = rows.Select().Single(shown => (string)shown[column] == name);
        added[column] = added["LocalName"] = rename;
        ((Button)Find(form, "Save")).PerformClick();
    }

    static object Scalar(string path, string sql)
    {
        var other = new Movied::AccessDatabase();
        Assert.True(other.Open(path, true));
        try { return other.ExecuteScalar(sql); }
        finally { other.CloseConnection(); }
    }

    [Fact]
    public void TablesAddAndRenameGenresCountriesAndStudios()
    {
        new Movied::TablesDataForm();
        WithDialogs(() => Assert.True(window.Command("MainMenu.Data.Tables")), Step<Movied::TablesDataForm>(form =>
        {
            // The buttons are laid out once they have their texts.
            Assert.Equal("Save", Find(form, "Save").Text);
            Assert.True(Find(form, "Save").Left > 0);
            AddAndRename(form, "Genres", "GenreName", "Horor", "Horror");
            AddAndRename(form, "Countries", "CountryName", "Frnace", "France");
            AddAndRename(form, "Studios", "StudioName", "Pixer", "Pixar");
            // Undo drops a row added after the save.
            var studios = (DataTable)form.dataGrid.DataSource;
            DataRow added = studios.NewRow();
            added["StudioName"] = added["LocalName"] = "Dreamworx";
            studios.Rows.Add(added);
            ((Button)Find(form, "Undo")).PerformClick();
            Assert.Equal(DataRowState.Detached, added.RowState);
            ((Button)Find(form, "Exit")).PerformClick();
        }));
        // Saved in the database file, as another connection reads it.
        Assert.Equal("Horror", Scalar(window.DataPath, "SELECT [GenreName] FROM [Genres]"));
        Assert.Equal("France", Scalar(window.DataPath, "SELECT [CountryName] FROM [Countries]"));
        Assert.Equal("Pixar", Scalar(window.DataPath, "SELECT [StudioName] FROM [Studios]"));

        // A click on the label of a field with a table opens the form on that table.
        WithDialogs(() => new Movied::ComboItem("Country", "Countries").WithTableClicked(), Step<Movied::TablesDataForm>(form =>
        {
            Assert.Equal("Countries", form.TableName);
            ((Button)Find(form, "Exit")).PerformClick();
        }));
    }

    /// <summary>
    /// In the tables form: types the text in the cell of the name in the row, as the grid's editing
    /// control takes it, then gives the keys to the form.
    /// </summary>
    static void TypeAndKey(Movied::TablesDataForm form, int row, string text, Keys keys)
    {
        var grid = form.dataGrid;
        grid.CurrentCell = grid[grid.Columns["SourceName"].Index, row];
        Assert.True(grid.BeginEdit(true));
        grid.EditingControl.Text = text;
        Call(form, "ProcessDialogKey", keys);
        Assert.False(grid.IsCurrentCellInEditMode);
    }

    [Fact]
    public void TablesSaveAndUndoKeysEndTheGridsEdit()
    {
        int dvd = AddRow("Sources", "SourceName", "DVD", "LocalName", "DVD");
        WithDialogs(() => Assert.True(window.Command("MainMenu.Data.Tables")), Step<Movied::TablesDataForm>(form =>
        {
            form.TableName = "Sources";
            DataView view = ((DataTable)form.dataGrid.DataSource).DefaultView;
            int row = Enumerable.Range(0, view.Count).First(index => (int)view[index]["SourceID"] == dvd);
            // Ctrl+S saves the name typed in its cell, also in the grid's new row; Ctrl+Shift+B drops it.
            TypeAndKey(form, row, "VHS", Keys.Control | Keys.S);
            TypeAndKey(form, row, "VCD", Keys.Control | Keys.Shift | Keys.B);
            TypeAndKey(form, form.dataGrid.NewRowIndex, "Blu-ray", Keys.Control | Keys.S);
            Press(form, "Exit");
        }));
        Assert.Equal("VHS", Scalar(window.DataPath, "SELECT [SourceName] FROM [Sources] WHERE [SourceID] = " + dvd));
        Assert.Equal(1L, Convert.ToInt64(Scalar(window.DataPath, "SELECT COUNT(*) FROM [Sources] WHERE [SourceName] = 'Blu-ray'")));
        Assert.Equal(0L, Convert.ToInt64(Scalar(window.DataPath, "SELECT COUNT(*) FROM [Sources] WHERE [SourceName] = 'VCD'")));
    }

    [Fact]
    public void FoldersFormRenamesTheFolderOfAVideo()
    {
        int pathID = (int)Data.GetDataTable("Video").Select("FilmID = " + alien)[0]["PathID"];
        int folderID = Data.GetFolderID(pathID);
        // As the media page of the cards opens it, on the folder of the item.
        var folders = (Movied::FoldersDataForm)Movied::BaseForm.GetForm("FoldersDataForm", window.Form);
        folders.SelectedFolder = folderID;
        WithDialogs(() => folders.RequestValues(), Step<Movied::FoldersDataForm>(form =>
        {
            Assert.Equal("Save", Find(form, "Save").Text);
            var rows = (DataTable)form.dataGrid.DataSource;
            rows.Select("FolderID = " + folderID)[0]["FolderName"] = "Films";
            ((Button)Find(form, "Save")).PerformClick();
            ((Button)Find(form, "Exit")).PerformClick();
        }));
        Assert.Equal(Path.Combine(Path.GetDirectoryName(window.Folder), "Films", "Alien.avi"), Data.GetPath(pathID));
        Assert.Equal("Films", Scalar(window.DataPath, "SELECT [FolderName] FROM [Folders] WHERE [FolderID] = " + folderID));
    }
}
