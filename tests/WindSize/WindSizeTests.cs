extern alias WindSize;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using WindSizeForm = WindSize::MainForm;

public class WindSizeTests
{
    [Fact]
    public void WidthButtonSetsTheWidthAndKeepsTheHeight()
    {
        using (var form = new WindSizeForm())
        {
            form.Show();
            Size before = form.Size;
            var button = (Button)form.Controls[0].Controls["1024"];
            button.PerformClick();
            Application.DoEvents();
            Assert.Equal(before.Height, form.Size.Height);
            Assert.NotEqual(before.Width, form.Size.Width);
        }
    }
}
