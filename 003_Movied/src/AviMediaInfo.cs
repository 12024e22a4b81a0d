using System.IO;

/// <summary>
/// Reads the RIFF headers of an AVI file: the main header gives the frame size and the stream
/// count, each stream header in the "hdrl" list gives the rate, length and codec of its stream.
/// </summary>
public class AviMediaInfo: VideoInfo, IMediaInfo
{
	private int frames, streams, channels, colors, audioCount;
	public int Frames { get { return frames; } }
	public int Streams { get { return streams; } }
	public int Channels { get { return channels; } }
	public int Colors { get { return colors; } }
	public int AudioCount { get { return audioCount; } }

	public AviMediaInfo()
	{
		extensions = Common.GetArray(".avi");
	}
	public override bool ReadInfo(BinaryReader reader)
	{
		if(!base.ReadInfo(reader))
			return false;
		// "RIFF", the file size and "AVI ", then the header list "LIST", its size and "hdrl".
		if(ReadFourCC(ReadInt32()) != "RIFF")
			return false;
		ReadInt32();
		if(ReadFourCC(ReadInt32()) != "AVI " || ReadFourCC(ReadInt32()) != "LIST")
			return false;
		long end = ReadInt32() + stream.Position;
		if(ReadFourCC(ReadInt32()) != "hdrl")
			return false;

		string vCodec = null;
		while(stream.Position + 8 <= end)
		{
			string name = ReadFourCC(ReadInt32());
			int size = ReadInt32();
			// Chunks are padded to an even size.
			long start = stream.Position, next = start + size + (size & 1);
			if(name == "avih")
			{
				// Microseconds per frame, bytes per second, padding, flags, total and initial
				// frames come before the stream count, the buffer size and the frame size.
				int microSec = ReadInt32();
				reader.ReadBytes(12);
				int total = ReadInt32();
				ReadInt32();
				streams = ReadInt32();
				ReadInt32();
				width = ReadInt32();
				height = ReadInt32();
				frames = GetFPS(microSec, 1, 1000000);
				PlayingLength = GetDuration(total, microSec, 1000000);
			}
			else if(name == "LIST" && ReadFourCC(ReadInt32()) == "strl" && ReadFourCC(ReadInt32()) == "strh")
			{
				int hsize = ReadInt32();
				string type = ReadFourCC(ReadInt32());
				string handler = ReadFourCC(ReadInt32());
				reader.ReadBytes(12);
				int scale = ReadInt32();
				int rate = ReadInt32();
				ReadInt32();
				int length = ReadInt32();
				// The stream format follows the stream header.
				stream.Seek(start + 12 + hsize + (hsize & 1), SeekOrigin.Begin);
				if(ReadFourCC(ReadInt32()) == "strf")
				{
					ReadInt32();
					if(type == "vids" && vCodec == null)
					{
						// BITMAPINFOHEADER: size, width, height, planes, bit count, compression.
						reader.ReadBytes(14);
						colors = reader.ReadInt16();
						vCodec = Common.IfEmpty(ReadFourCC(ReadInt32()), handler);
						if(rate != 0)
						{
							frames = GetFPS(scale, 1, rate);
							PlayingLength = GetDuration(length, scale, rate);
						}
					}
					if(type == "auds")
					{
						// WAVEFORMATEX: format tag, then channels; the first audio stream names the
						// codec.
						int tag = reader.ReadInt16();
						int chan = reader.ReadInt16();
						if(audioCount++ == 0)
							audioCodec = GetAudioCodec(audioTag = tag);
						if(channels < chan)
							channels = chan;
					}
				}
			}
			stream.Seek(next, SeekOrigin.Begin);
		}
		videoCodec = GetVideoCodec(vCodec, true);
		if(videoCodec == "code" && !Common.IsEmpty(vCodec))
			remarkInfo = Common.Spaced("V:", vCodec);
		GetStreamCRC();
		return true;
	}

	protected override void ClearValues()
	{
		base.ClearValues();
		frames = streams = channels = colors = audioCount = 0;
	}
}
