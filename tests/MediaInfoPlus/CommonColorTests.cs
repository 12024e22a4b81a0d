extern alias MediaInfoPlus;
using System.Drawing;
using Xunit;
using Common = MediaInfoPlus::Common;

// The window's gradient comes from Common's colour functions, which go through Shlwapi (libwin32.so here)
// on the 0-240 HLS scale.
public class CommonColorTests
{
    [Fact]
    public void ColoursKeepHueAndSaturationThroughHLS()
    {
        Color orange = Color.FromArgb(255, 128, 0), grey = Color.FromArgb(128, 128, 128);

        // A saturated colour at its own luminance comes back unchanged; lightened by half, it keeps its hue.
        Assert.Equal(orange.ToArgb(), Common.LumColor(orange, 120).ToArgb());
        Assert.Equal(Color.FromArgb(255, 191, 128).ToArgb(), Common.ColorAdjustLuma(orange, 50).ToArgb());
        // A grey stays grey when lightened, and takes a hue only through HueColor's saturation floor.
        Assert.Equal(Color.FromArgb(191, 191, 191).ToArgb(), Common.ColorAdjustLuma(grey, 50).ToArgb());
        Assert.Equal(Color.FromArgb(115, 115, 140).ToArgb(), Common.HueColor(grey, 0).ToArgb());
    }
}
