using System;
using System.IO;
using System.Collections;

/// <summary>
/// Walks the EBML tree of a Matroska file, reading only the INFO and TRACKS elements of the first
/// top-level element after the header.
/// </summary>
public class MkvMediaInfo: VideoInfo, IMediaInfo
{
	/// <summary>
	/// One EBML element: ID bytes, payload length, payload start offset and, once read, the payload
	/// itself.
	/// </summary>
	private class EbmlData
	{
		public byte[] SegID;
		public byte[] Bytes;
		public long Count;
		public long DRead;
		
		public bool IsKindOf(byte segID)
		{
			byte[] toTest = SegID;
			return toTest.Length == 1 && toTest[0] == segID;
		}
		public bool IsKindOf(byte[] segID)
		{
			byte[] toTest = SegID;
			if(!object.ReferenceEquals(toTest, segID))
			{
				if(toTest == null || segID == null || toTest.Length != segID.Length)
					return false;
				for(int index = 0; index < toTest.Length; index++)
					if(toTest[index] != segID[index])
						return false;
			}
			return true;
		}
	}
	private int cTracks, cLength;
	private string vNames;
	private int vFrames;
	private int xSize, ySize;
	private string vCodecCode, vCodecName, vCodecNames;
	private string aNames, aLanguages;
	private int aTracks;
	private int aChan;
	private string aCodecCode, aCodecName, aCodecNames;
	private string sNames, sLanguages;
	private string sCodecCode, sCodecName, sCodecNames;

	protected override void ClearValues()
	{
		base.ClearValues();
		cTracks = aTracks = cLength = vFrames = xSize = ySize = aChan = 0;
		aCodecNames = vCodecNames = sCodecNames = aLanguages = sLanguages = vNames = aNames = sNames = null;
		vCodecCode = vCodecName = aCodecCode = aCodecName = sCodecCode = sCodecName = null;
	}
	public int Frames { get { return vFrames; } }
	public int Streams { get { return cTracks; } }
	public int Channels { get { return aChan; } }
	public int AudioCount { get { return aTracks; } }
	public string AudioLang { get { return aLanguages; } }
	public string TotalInfo
	{
		get
		{
			string result = AddInfo(null, "A:", aNames, aCodecNames, aCodecName);
			return AddInfo(result, "S:", sNames, sCodecNames, sCodecName);
		}
	}
	private string AddInfo(string info, string pref, string next, string plus, string name)
	{
		next = Common.IfEmpty(next, plus);
		return !Common.IsEmpty(next) && !next.Contains(name) && !remarkInfo.Contains(next) ? Common.NextSet(info, Common.Spaced(pref, next)) : info;
	}
	public string Subtitles { get { return sLanguages; } }
	
	public MkvMediaInfo()
	{
		extensions = Common.GetArray(".mkv");
	}
	public override bool ReadInfo(BinaryReader reader)
	{
		if(!base.ReadInfo(reader)) return false;

		// Byte $1A, $45, $DF, $A3 define start of EBML (and subsequent) data
		EbmlData ebml;
		ArrayList defList;
		// The header element is skipped whole; reading then continues with the element that
		// follows it.
		if(ReadEbml(new byte[] { 0x1a, 0x45, 0xdf, 0xa3 }) == null)
			return false;
		ebml = this.ReadEbml();
		// L1 Byte $15, $49, $A9, $66 define start of INFO element
		// L1 Byte $16, $54, $AE, $6B define start of TRACKS element
		byte[] infoID = { 0x15, 0x49, 0xa9, 0x66 };
		byte[] tracksID = { 0x16, 0x54, 0xAE, 0x6B };
		EbmlData info = FindEbml(ebml, infoID);
		EbmlData tracks = FindEbml(ebml, tracksID);
		
		// Size element within the INFO element		
		if(info != null)
		{
			double length = 0;
			// Default timecode scale when the file gives none, used as the duration unit.
			long scale = 1000000;
			defList = ReadEbml(info);
			// L2 Bytes $44, $89 define start of DURATION element
			// L2 Bytes $2A, $D7, $B1 define start of size of TIMECODESCALE element
			byte[] durationID = { 0x44, 0x89 };
			byte[] scaleID = { 0x2a, 0xd7, 0xb1 };
			for(int index = 0; index < defList.Count; index++)
			{
				ebml = (EbmlData)defList[index];
				if(ebml.IsKindOf(scaleID))
					scale = GetInt64(ebml); 
				if(ebml.IsKindOf(durationID))
					length = GetFloat(ebml); 
			}

			// Specified length in milliseconds
			if(length != 0)
				cLength = GetDuration(length, scale, 1000000000);
		}

		// Size element within the TRACKS element	
		if(tracks != null)
		{
            // L2 Bytes $54, $B0, $YY define start of DISPLAYWIDTH element
            // L2 Bytes $54, $BA, $YY define start of DISPLAYHEIGHT element
            // L2 Bytes $54, $B2, $YY define start of DISPLAYUNIT element
            // L2 Bytes $53, $6E, $YY define start of NAME element
            // L2 Bytes $25, $86, $88, $YY define start of CODEC element
            // L2 Bytes $23, $31, $4F, $YY define start of FRAMECOUNT element
            // L2 Bytes $23, $E3, $83, $YY define start of FRAMEINTERVAL element
            // L2 Bytes $22, $B5, $9C, $YY define start of LANGUAGE element
            // L2 Bytes $AE defines start of TRACK element
            // L3 BYTES $83  defines TRACKTYPE element 
            // L3 BYTES $E0  defines VIDEO element 
            // L3 BYTES $E1  defines AUDIO element 
            // L4 BYTES $B0  defines PIXELWIDTH element 
            // L4 BYTES $BA  defines PIXELHEIGHT element 
            byte[] widthID = { 0x54, 0xB0 };
			byte[] heightID = { 0x54, 0xBA };
			byte[] unitID = { 0x54, 0xB2 };
			byte[] codecID = { 0x25, 0x86, 0x88 };
			byte[] nameID = { 0x53, 0x6E };
			byte[] countID = { 0x23, 0x31, 0x4F }; // Hz (Number of frames)
			byte[] ivalID = { 0x23, 0xE3, 0x83 }; // Nanoseconds (Time between frames)
			byte[] languageID = { 0x22, 0xB5, 0x9C };

			ArrayList trackList = ReadEbml(tracks);
			for(int index = 0; index < trackList.Count; index++)
			{
				ebml = (EbmlData)trackList[index];

				// Only TrackEntry children are examined; other children of TRACKS are ignored.
				if (ebml.IsKindOf(0xAE)) // track
				{
					int trackType = 0;
					// Stays 1 when absent so the rate division cannot be by zero.
					double ivalVal = 1;
					long countVal = 0;
					string codec = null;
					string cname = null;
					string clang = null;
					string cname2 = null;
					defList = ReadEbml(ebml);
					for (int j = 0; j < defList.Count; j++)
					{
						ebml = (EbmlData)defList[j];
						if (ebml.IsKindOf(0x83))
						{
							trackType = GetInt32(ebml);
						}
						else if (ebml.IsKindOf(ivalID))
						{
							countVal = GetInt64(ebml);
						}
						else if (ebml.IsKindOf(countID))
						{
							ivalVal = GetFloat(ebml);
						}
						else if (ebml.IsKindOf(0x86))
						{
							codec = GetString(ebml);
						}
						else if (ebml.IsKindOf(languageID))
						{
							clang = GetString(ebml);
						}
						else if (ebml.IsKindOf(nameID))
						{
							cname2 = GetString(ebml);
						}
						else if (ebml.IsKindOf(codecID))
						{
							cname = GetString(ebml);
						}
						else if (ebml.IsKindOf(0xE0)) // Video
						{
							int pixWidth = 0, dispWidth = 0;
							int pixHeight = 0, dispHeight = 0;
							int dispUnit = 0;
							ArrayList blocks = ReadEbml(ebml);
							for (int k = 0; k < blocks.Count; k++)
							{
								ebml = (EbmlData)blocks[k];
								if (ebml.IsKindOf(0xB0))
									pixWidth = GetInt32(ebml);
								else if (ebml.IsKindOf(0xBA))
									pixHeight = GetInt32(ebml);
								else if (ebml.IsKindOf(widthID))
									dispWidth = GetInt32(ebml);
								else if (ebml.IsKindOf(heightID))
									dispHeight = GetInt32(ebml);
								else if (ebml.IsKindOf(unitID))
									dispUnit = GetInt32(ebml);
							}
							// Only the first video track sets the size; display size is used when
							// it is in pixels and larger than the coded size.
							if (xSize == 0)
								xSize = dispWidth != 0 && dispUnit == 0 && dispWidth > pixWidth ? dispWidth : pixWidth;
							if (ySize == 0)
								ySize = dispHeight != 0 && dispUnit == 0 && dispHeight > pixHeight ? dispHeight : pixHeight;
						}
						else if (ebml.IsKindOf(0xE1)) // Audio
						{
							int currChan = 0;
							ArrayList blocks = ReadEbml(ebml);
							for (int k = 0; k < blocks.Count; k++)
							{
								ebml = (EbmlData)blocks[k];
								if (ebml.IsKindOf(0x9F))
									currChan = GetInt32(ebml);
							}
							// Keeps the highest channel count across all audio tracks.
							if (aChan < currChan)
								aChan = currChan;
						}
					}
					cTracks++;
					if (trackType == 1)
					{
						// Only names with a colon at index 4 are treated as carrying a codec tag
						// after the colon.
						if (cname2 != null && cname2.Length > 4 && cname2[4]== ':')
						{
							AddName(ref vNames, cname2);
							string cclang = Common.Substring(cname2, 4);
							if (vCodecCode == null && IsKnownVideoCodec(cclang))
									vCodecCode = cclang;
						}
						if (vFrames == 0)
						{
							if (countVal != 0)
							{
								vFrames = GetFPS(countVal, ivalVal, 1000000000);
							}
						}
						SetCodecs(codec, cname, ref vCodecCode, ref vCodecName, ref vCodecNames);
					}
					if (trackType == 2) // 0x02	Audio
					{
						aTracks++;
						AddName(ref aNames, cname2);
						AddName(ref aLanguages, clang);
						SetCodecs(codec, cname, ref aCodecCode, ref aCodecName, ref aCodecNames);
					}
					if (trackType == 0x11)
					{
						AddName(ref sNames, cname2);
						AddName(ref sLanguages, clang);
						SetCodecs(codec, cname, ref sCodecCode, ref sCodecName, ref sCodecNames);
					}
				}
			}
		}

		width = xSize;
		height = ySize;
		PlayingLength = cLength;
		videoCodec = GetVideoCodec(vCodecCode, true);
		audioTag = GetAudioCode(audioCodec = GetAudioCodec(aCodecCode));
		// The first matching case wins, so unknown audio outranks unknown video, subtitles and
		// plain video names.
		remarkInfo = audioTag == 9999 && !Common.IsEmpty(aCodecNames) ? Common.Spaced("A:", aCodecNames) :
			videoCodec == "code" && !Common.IsEmpty(vCodecNames) ? Common.Spaced("V:", vCodecNames) :
			sNames != null && !Common.IsEmpty(sCodecNames) ? Common.Spaced("S:", sCodecNames) :
			!Common.IsEmpty(vNames) ? Common.Spaced("V:", vNames) : "";
		GetStreamCRC();
		return true;
	}
	
	// ---------------------------------------------
	// Read EMBL data.
	// data = ReadEbml();
	private ArrayList ReadEbml(EbmlData ebml) 
	{
		Stream fs = stream;
		// Jumps to the payload of the given element; the end is its start plus its length.
		long end = (fs.Position = ebml.DRead) + ebml.Count;
		ArrayList list = new ArrayList();
		do
		{
			ebml = ReadEbml();
			list.Add(ebml);
			// A child longer than what is left of its parent is cut at the parent end, and a
			// payload past int range is cut to int.MaxValue.
			long count = Math.Min(ebml.Count, Math.Max(end - fs.Position, 0));
			// Reading the payload leaves the stream at the next sibling.
			ebml.Bytes = reader.ReadBytes((int)Math.Min(count, int.MaxValue));
		} while (fs.Position < end);
		return list;
	}
	// ---------------------------------------------
	// Find EBML data with specified element ID.
	private EbmlData FindEbml(EbmlData ebml, byte[] segID) 
	{
		Stream fs = stream;
		long end = (fs.Position = ebml.DRead) + ebml.Count;
		do
		{
			ebml = ReadEbml();
			if (ebml.IsKindOf(segID))
				return ebml;
			// Skips the payload of a non-matching element.
			fs.Seek(ebml.Count, SeekOrigin.Current);
		} while (fs.Position < end);
		return null;
	}
	// ---------------------------------------------
	// Read EBML data.
	// data = ReadEbml();
	private EbmlData ReadEbml() 
	{
		EbmlData ebml = new EbmlData();
		ebml.SegID = ReadVInt(true); // true - ID, false - data count
		long count = GetInt64(ReadVInt(false));
		long left = Math.Max(stream.Length - stream.Position, 0);
		// A negative size or one past the end of the stream is clamped to the bytes left, so
		// corrupt sizes cannot seek beyond the file.
		ebml.Count = count < 0 || count > left ? left : count;
		ebml.DRead = stream.Position;
		return ebml;
	}
	// ---------------------------------------------
	// Read EBML data.
	// data = ReadEbml(new byte[] { 0x1a, 0x45, 0xdf, 0xa3 });
	private EbmlData ReadEbml(byte[] segID) 
	{
		EbmlData ebml = ReadEbml();
		if (!ebml.IsKindOf(segID))
			return null;
		stream.Seek(ebml.Count, SeekOrigin.Current);
		return ebml;
	}
	// ---------------------------------------------
	// Reads variable size integer for EMBL segment IDs and data counts
	private byte[] ReadVInt(bool asID) 
	{
		byte data = reader.ReadByte(); // read first byte
		int size = GetSize(data); // check size of variable size int
		// leading byte contains ID if segment ids are being parsed, otherwise,
		// variable size bits need to be removed.
		if(!asID) data &= (byte)~ (1 << (8 - size));
		byte[] data2 = new byte[size];
		data2[0] = data;
		for(int index = 1; index < size; index++)
			data2[index] = reader.ReadByte(); 
		return data2;
	}
	// ---------------------------------------------
	// Get size of variable int, in bytes
	private static int GetSize(byte data) 
	{
		int cnt;
		// Counts leading zero bits; 0x81 gives 1 byte, 0x40 gives 2, 0x1A gives 4.
		for (cnt = 0; cnt <= 8 && (data & (1 << (7 - cnt))) == 0; cnt++);
		return cnt + 1;
	}
	// ---------------------------------------------
	// Reverse big-endian bytes to little-endian
	private static byte[] ToLittle(byte[] setValue, int size) 
	{
		int cnt = setValue.Length;
		// Result is padded to the target width; extra input bytes beyond size would overflow it.
		byte[] getValue = new byte[size];	
		for(int index = 0; index < cnt; index++) 
			getValue[cnt - 1 - index] = setValue[index];
		return getValue;	
	}
	// ---------------------------------------------
	private static string GetString(EbmlData ebml)
	{
		return GetString(ebml.Bytes);
	}
	private static long GetInt64(EbmlData ebml)
	{
		return GetInt64(ebml.Bytes);
	}
	private static int GetInt32(EbmlData ebml)
	{
		return GetInt32(ebml.Bytes);
	}
	private static double GetFloat(EbmlData ebml)
	{
		return GetFloat(ebml.Bytes);
	}
	private static int GetInt32(byte[] bytes)
	{
		return BitConverter.ToInt32(ToLittle(bytes, 4), 0);
	}
	private static long GetInt64(byte[] bytes)
	{
		return BitConverter.ToInt64(ToLittle(bytes, 8), 0);
	}
	private static float GetSingle(byte[] bytes)
	{
		return BitConverter.ToSingle(ToLittle(bytes, 4), 0); 
	}
	private static double GetDouble(byte[] bytes)
	{
		return BitConverter.ToDouble(ToLittle(bytes, 8), 0);
	}
	private static double GetFloat(byte[] bytes)
	{
		// A four-byte payload is a single, anything else is read as a double.
		return bytes.Length == 4 ? GetSingle(bytes) :
			GetDouble(bytes);
	}
	private static void AddName(ref string array, string name)
	{
		// Skips empty, "und" and repeated entries; list is separated by "; ".
		if(!Common.IsEmpty(name) && name != "und" && !Common.HasInString(array, name))
		{
			if(array != null)
				array += "; ";
			array += name;
		}
	}
	private static string GetCodecFull(string name)
	{
		return Common.IsEmpty(name) ? null :
			name.Substring(name[1] == '_' ? 2 : 0);
	}
	private static string GetCodecCode(string name)
	{
		if(Common.IsEmpty(name)) return null;
		int length = name.Length;
		// Short names are returned whole, otherwise the leading letters and digits after the
		// prefix.
		if(length < 5) return name;
		int index0 = name[1] == '_' ? 2 : 0;
		int index1 = index0;
		for(; index1 < length; index1++)
			if(!Char.IsLetterOrDigit(name, index1))
				break;
		return name.Substring(index0, index1 - index0);
	}
	private static void SetCodecs(string codec, string cname,
		ref string codecCode, ref string codecName, ref string codecNames)
	{
		// The codec ID is preferred for the code, the codec name for the display name.
		string curCode = GetCodecCode(codec != null ? codec : cname);
		string curName = GetCodecFull(cname != null ? cname : codec);
		if(codecCode == null)
			codecCode = curCode;
		if(codecName == null)
			codecName = curName;
		AddName(ref codecNames, curName);
	}
}
