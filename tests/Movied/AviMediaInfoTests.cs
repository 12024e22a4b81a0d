extern alias Movied;
using System;
using System.IO;
using Xunit;
using MediaInfo = Movied::MediaInfo;

// The video information of a file as the file lists read it: MediaInfo picks the AVI reader by the
// extension, which reads the RIFF headers written here the way ffmpeg writes them.
public class AviMediaInfoTests : IDisposable
{
    readonly string directory = Path.Combine(Path.GetTempPath(), "AviMediaInfoTests" + Guid.NewGuid().ToString("N"));

    public AviMediaInfoTests()
    {
        Directory.CreateDirectory(directory);
    }

    public void Dispose()
    {
        Directory.Delete(directory, true);
    }

    // 320x240 XVID at 25 frames a second for 10 seconds, an MP3 stereo and a six-channel track.
    string WriteAvi(string riffType)
    {
        return Steps.WriteAvi(Path.Combine(directory, "clip.avi"), riffType, 250, new byte[300], new short[] { 0x55, 2 }, new short[] { 0x2000, 6 });
    }

    [Fact]
    public void ReadsFrameSizeRateLengthStreamsAndCodecs()
    {
        var info = new MediaInfo();
        Assert.True(info.ReadInfo(WriteAvi("AVI ")));
        Assert.Equal("320", info.GetInfo("Width"));
        Assert.Equal("240", info.GetInfo("Height"));
        Assert.Equal("320 x 240", info.GetInfo("Sides"));
        Assert.Equal("25", info.GetInfo("Frames"));
        Assert.Equal("00:00:10", info.GetInfo("Length"));
        Assert.Equal("3", info.GetInfo("Streams"));
        Assert.Equal("xvid", info.GetInfo("Video"));
        Assert.Equal("MP3", info.GetInfo("Audio"));
        Assert.Equal("85", info.GetInfo("AudioTag"));
        Assert.Equal("2", info.GetInfo("AudioCount"));
        Assert.Equal("6", info.GetInfo("Channels"));
        Assert.Equal("24", info.GetInfo("Colors"));
        Assert.False(info.NewMediaSize);
    }

    [Fact]
    public void OtherRiffFileIsNotRead()
    {
        Assert.False(new MediaInfo().ReadInfo(WriteAvi("WAVE")));
    }
}
