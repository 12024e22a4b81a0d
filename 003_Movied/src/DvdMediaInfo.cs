/*
 * Reads the header of a DVD .ifo file into video properties. ReadInfo lets the base class open the
 * stream and checks a four-byte marker. It then seeks to fixed offsets 35, 256 and 260 and decodes
 * flag bits into region, aspect, TV standard, MPEG version, frame size and audio codec. The title
 * comes from the disc's volume label, and the reported size is that of the whole folder.
 */
using System.IO;
using System;

public class DvdMediaInfo: VideoInfo, IMediaInfo
{
	public static NamesCallback Localized;

	private int frames, channels, colors;
	private string title, region, aspect, coding, standard;
	public string Title { get { return title; } }
	public string Region { get { return region; } }
	public string Aspect { get { return aspect; } }
	public string Coding { get { return coding; } }
	public string Standard { get { return standard; } }
	public int Colors { get { return colors; } }
	public int Frames { get { return frames; } }
	public int Channels { get { return channels; } }

	public DvdMediaInfo()
	{
		extensions = Common.GetArray(".ifo");
	}
	public override bool ReadInfo(BinaryReader reader)
	{
		if(!base.ReadInfo(reader))
			return false;
		// A file whose first four bytes don't give this value is rejected before any offset is
		// read.
		if(ReadInt32() != 0x56445644)
			return false;

		int ii;
		byte data0, data1;
		Stream fs = stream;

		fs.Seek(35, SeekOrigin.Begin);
		data0 = ReadByte();
		// Each clear bit adds a region: bit n clear means region n+1, so 0xFE yields region 1
		// alone, while a zero byte means no region is excluded.
		if(data0 != 0)
		{
			for(ii = 0; ii < 8; ii++)
				if((data0 & (1 << ii)) == 0)
					region = Common.AddNext(region, ii + 1);
		}
		else
			region = Common.IfEmpty(Localized("Region"), "All");
		title = GetVolumeName(filePath);

		fs.Seek(256, SeekOrigin.Begin);
		data0 = ReadByte();
		data1 = ReadByte();
		aspect = (data0 & 0xC) == 0 ? "4:3" : "16:9";
		standard = (data0 & 0x30) != 0 ? "PAL" : "NTSC";
		bool mpeg2 = (data0 & 0xC0) != 0;
		coding = mpeg2 ? "MPEG-2" : "MPEG-1";
		videoCodec = mpeg2 ? "mpg2" : "mpg1";
		remarkInfo = Common.PlusSet(standard, region);

		int psize = (data1 & 0x18) >> 3;
		// Bits 3 and 4 of the second byte pick the width, and the height follows the aspect: 720
		// wide gives 405 at 16:9 and 540 at 4:3.
		width = psize == 1 ? 704 : psize == 0 ? 720 : 352;
		height = aspect == "16:9" ? width * 9 / 16 : width * 3 / 4;
		frames = standard == "PAL" ? 25 : 30;

		fs.Seek(260, SeekOrigin.Begin);
		data0 = ReadByte();
		data1 = ReadByte();
		int coder = (data0 & 0xE0) >> 5;
		// The top three bits of the byte at offset 260 select the audio tag; any other value
		// leaves audioTag unchanged and skips the codec lookup.
		if(coder == 0)
			audioTag = 0x241; // 577
		if(coder == 6)
			audioTag = 0x08;
		if(audioTag != 0)
			audioCodec = GetAudioCodec(audioTag);
		channels = 6;
		colors = 24;
		return true;
	}

    public override bool NewMediaSize
    {
        get { return true; }
    }

    public long MediaSize
    {
        // Sums the folder holding the .ifo, so every file beside it is counted.
        get {  return FileSystem.GetFolderSize(Path.GetDirectoryName(filePath)); }
    }
	protected override void ClearValues()
	{
		base.ClearValues();
		frames = 0;
		title = region = aspect = coding = standard = null;
	}

	public static string GetVolumeName(string path)
	{
		if(!Paths.IsValidPath(path, true) || !FileSystem.IsCDRomPath(path))
			return null;
		string title = FileSystem.GetRealVolume(path);
		// An all-uppercase label is re-cased before the name is cleaned up.
		if(title.ToUpper() == title)
			title = InName.ToOtherCase(title, 2);
		return InName.ProceedName(title, false, false);
	}
}
