extern alias Movied;
using System.Windows.Forms;
using Xunit;
using MainForm = Movied::MainForm;
using static Steps;

// What the main window is built from besides code: the embedded art, the language file with its
// menus and toolbar, and the preview templates, as Main's start behind Program.Init finds them.
[Collection("Movied window")]
public class WindowResourcesTests
{
    public WindowResourcesTests(MoviedWindow window)
    {
    }

    [Fact]
    public void WindowIsBuiltFromTheLanguageFileAndArt()
    {
        Assert.Equal("English", Movied::Strings.Language);
        Assert.NotNull(Movied::MenuItemEx.CheckImage);

        // The toolbar strip is cut into one square image per name, and the buttons come from
        // [MainTool] with their texts as tips.
        var toolLine = Field<ToolBar>(typeof(MainForm), "toolLine");
        Assert.Equal(17, toolLine.ImageList.Images.Count);
        Assert.Equal(21, toolLine.Buttons.Count);
        Assert.Equal("NewData", toolLine.Buttons[0].Name);
        Assert.Contains("Films", toolLine.Buttons[6].ToolTipText);

        // The main menu and a list menu are filled from their sections, submenus included.
        var menu = new Movied::MainMenuOne();
        Assert.Equal(6, menu.MenuItems.Count);
        Assert.Equal("&Data", menu.MenuItems[0].Text);
        var open = Movied::MenuItemEx.FindMenu(menu, "Open");
        Assert.Equal("&Media", open.MenuItems[0].Text);
        Assert.NotEmpty(new Movied::ContextMenuOne("ListMenu").MenuItems);
    }

    [Fact]
    public void PreviewShowsTheFieldsOfAnItem()
    {
        var database = Movied::Database.VDatabase;
        database.AddTheFilm("Alien");
        foreach (Movied::DataItem item in database.GetDataItems("Films"))
        {
            string page = Movied::Templates.GetShownItem(item);
            // Label from [ItemView.Films], value from the item; a line with an empty value is left out.
            Assert.Contains("<td>Original title</td><td>Alien</td>", page);
            Assert.DoesNotContain("%V_", page);
            Assert.DoesNotContain("Year", page);
        }
    }
}
