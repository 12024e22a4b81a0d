extern alias Movied;
using System;
using System.IO;
using System.Text;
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

    static void Chunk(BinaryWriter w, string id, Action<BinaryWriter> body)
    {
        var data = new MemoryStream();
        body(new BinaryWriter(data));
        w.Write(Encoding.ASCII.GetBytes(id));
        w.Write((int)data.Length);
        w.Write(data.ToArray());
    }

    static void List(BinaryWriter w, string type, Action<BinaryWriter> body)
    {
        Chunk(w, "LIST", l => { l.Write(Encoding.ASCII.GetBytes(type)); body(l); });
    }

    static void StreamHeader(BinaryWriter s, string type, string handler, int scale, int rate, int length)
    {
        Chunk(s, "strh", h =>
        {
            h.Write(Encoding.ASCII.GetBytes(type)); h.Write(Encoding.ASCII.GetBytes(handler));
            h.Write(new byte[12]); h.Write(scale); h.Write(rate); h.Write(0); h.Write(length);
            h.Write(new byte[24]);
        });
    }

    // 320x240 XVID at 25 frames a second for 10 seconds, an MP3 stereo and a six-channel track.
    string WriteAvi(string riffType)
    {
        string path = Path.Combine(directory, "clip.avi");
        using (var w = new BinaryWriter(File.Create(path)))
            Chunk(w, "RIFF", r =>
            {
                r.Write(Encoding.ASCII.GetBytes(riffType));
                List(r, "hdrl", l =>
                {
                    Chunk(l, "avih", a =>
                    {
                        a.Write(40000); a.Write(new byte[12]); a.Write(250); a.Write(0); a.Write(3); a.Write(0);
                        a.Write(320); a.Write(240); a.Write(new byte[16]);
                    });
                    List(l, "strl", s =>
                    {
                        StreamHeader(s, "vids", "XVID", 1, 25, 250);
                        Chunk(s, "strf", f =>
                        {
                            f.Write(40); f.Write(320); f.Write(240); f.Write((short)1); f.Write((short)24);
                            f.Write(Encoding.ASCII.GetBytes("XVID")); f.Write(new byte[20]);
                        });
                    });
                    foreach (var audio in new[] { new short[] { 0x55, 2 }, new short[] { 0x2000, 6 } })
                        List(l, "strl", s =>
                        {
                            StreamHeader(s, "auds", "\0\0\0\0", 1152, 44100, 430);
                            Chunk(s, "strf", f => { f.Write(audio[0]); f.Write(audio[1]); f.Write(new byte[14]); });
                        });
                });
                Chunk(r, "JUNK", j => j.Write(new byte[300]));
                List(r, "movi", m => { });
            });
        return path;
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
