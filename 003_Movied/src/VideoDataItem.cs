/*
 * Record of a video file with its stream, codec, language and rating data, built from a DataRow or
 * from a scanned MediaFileItem. One item can also stand for a combined entry of several videos:
 * the plus fields hold their IDs, paths, lengths and totals, and a Count above one makes the item
 * Combined. SetPlusItems, run by Reset, Update and ResetInPlus, sets the combined display name,
 * size and length. Copy, delete, remove, open path and media checks then act on every member video
 * rather than one.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

internal class VideoDataItem : MediaBaseItem
{
  public int MediaCode;
  public short FrameWidth, FrameHeight;
  public int SoundTypeID, VideoCodecID, AudioCodecID;
  public int Subtitles, Sounds;
  /// <summary>
  /// StreamCount packs two values: the low five bits hold the stream count and the top three the
  /// audio track count. BitSet bits 6 and 7 hold the 3D and unique flags.
  /// </summary>
  public byte StreamCount, Channels, Colors, Frames, BitSet;
  public float VRate, ARate;
  public string Plus;
  public string Remarks;

  /// <summary>
  /// Example: StreamCount 67 (binary 010 00011) gives Streams 3 and ATracks 2.
  /// </summary>
  public byte Streams	    { get { return (byte)(StreamCount & 31); } }
  public byte ATracks	    { get { return (byte)(StreamCount >> 5); } }
  public bool Video3D	    { get { return Common.HasBit(BitSet, 6); }
			      set { SetBitSet(6, value); } }
  public bool UniqueItem    { get { return Common.HasBit(BitSet, 7); }
			      set { SetBitSet(7, value); } }
  public string MediaLength;
  public string Length	  { get { return MediaLength; } }
  public string Aspect	  { get { return MediaFileItem.GetRatio(FrameWidth, FrameHeight); } }
  /// <summary>
  /// Null when either dimension is 0, so a frame size shows only when both are known.
  /// </summary>
  public string Frame	  { get { return FrameWidth == 0 || FrameHeight == 0 ? null :
				 String.Format(AppSettings.FrameSizeFormat, FrameWidth, FrameHeight); } }

  public string VPlayer	  { get { return PlayPath; } }
  public string IPlus	  { get { return Common.ReplaceQuotes(Plus); } }
  public string Sound	  { get { return DataItem.database.GetLanguages(Sounds); } }
  public string Subtitle  { get { return DataItem.database.GetLanguages(Subtitles); } }
  public string SoundName { get { return MediaFileItem.GetSoundName(Channels); } }
  public string SoundType { get { return DataItem.database.FromDictionary("SoundTypes", SoundTypeID); } }
  public string AudioCodec { get { return DataItem.database.FromDictionary("AudioCodecs", AudioCodecID); } }
  public string VideoCodec { get { return DataItem.database.FromDictionary("VideoCodecs", VideoCodecID); } }
  public string Video  { get { return Common.Join(", ", VideoCodec, Frames, Colors, Streams); } }
  public string Audio  { get { return Common.Join(", ", AudioCodec, SoundName, SoundType); } }
  public string RatedVideo { get { return AppSettings.GetRating(VRate); } }
  public string RatedAudio { get { return AppSettings.GetRating(ARate); } }

  public static VideoDataItem FromDataRow(System.Data.DataRow dataRow)
  {
    return (VideoDataItem)DataTables.FromDataRow(new VideoDataItem(), dataRow);
  }

  public static VideoDataItem FromFileItem(string filePath)
  {
    return VideoDataItem.FromFileItem(new MediaFileItem(filePath));
  }

  public static VideoDataItem FromFileItem(MediaFileItem file)
  {
    return FromFileItem(new VideoDataItem(), file);
  }

  /// <summary>
  /// Fills an existing item from scanned file data. Each numeric string is parsed only when not
  /// empty, and existing Plus and Info text is kept over the file's. Int32, Int16 and byte Parse
  /// throw on text that is not a number in their range.
  /// </summary>
  public static VideoDataItem FromFileItem(VideoDataItem item, MediaFileItem file)
  {
    MediaBaseItem.FillBaseItem (item, file);
    item.MediaLength = file.PlayingLength;
    item.Plus = Common.IfEmpty(item.Plus, file.Remark);
    item.Info = Common.IfEmpty(item.Info, file.TotalInfo);
    // Derived from FullPath, which resolves from the PathID that FillBaseItem has just set.
    item.TypeID	= AppSettings.IsPathFromDVD(item.FullPath) ? typeVDVD : typeFilm;
    if (!Common.IsEmpty(file.MediaCRC)) item.MediaCode = Int32.Parse(file.MediaCRC);
    if (!Common.IsEmpty(file.FrameWidth)) item.FrameWidth = Int16.Parse(file.FrameWidth);
    if (!Common.IsEmpty(file.FrameHeight)) item.FrameHeight = Int16.Parse(file.FrameHeight);
    if (!Common.IsEmpty(file.AudioTag))  item.AudioCodecID = DataItem.database.GetAudioCodecID(file.AudioTag);
    if (!Common.IsEmpty(file.VideoCodec)) item.VideoCodecID = DataItem.database.GetVideoCodecID(file.VideoCodec, true);

    if (!Common.IsEmpty(file.StreamsCount)) item.StreamCount = byte.Parse(file.StreamsCount);
    // Audio tracks are capped at 7 to fit three bits and shifted into the top of StreamCount; for
    // example, 2 tracks over 3 streams gives 3 | 64 = 67. This must follow the stream count line,
    // which overwrites the whole byte.
    if (!Common.IsEmpty(file.AudioTracks)) item.StreamCount |= (byte)(Math.Min(7, Int32.Parse(file.AudioTracks)) << 5);
    if (!Common.IsEmpty(file.ChannelsCount)) item.Channels	= byte.Parse(file.ChannelsCount);
    if (!Common.IsEmpty(file.ColorDepth)) item.Colors	= byte.Parse(file.ColorDepth);
    if (!Common.IsEmpty(file.FramesRate)) item.Frames	= byte.Parse(file.FramesRate);
    // Only when Plus is still empty and the audio codec ID is 0 or 9999 does the raw audio tag
    // become Plus, and then only when the tag is neither empty nor the text 9999.
    if (Common.IsEmpty(item.Plus))
      if (item.AudioCodecID == 0 || item.AudioCodecID == 9999)
	if (!Common.IsEmpty(file.AudioTag) && file.AudioTag != "9999") item.Plus = file.AudioTag;
    if (!Common.IsEmpty(file.AudioLang)) item.Sounds = DataItem.database.GetIsoLanguages(file.AudioLang);
    if (!Common.IsEmpty(file.Subtitles)) item.Subtitles = DataItem.database.GetIsoLanguages(file.Subtitles);
    return item;
  }

  /// <summary>
  /// Sets or clears the bit in BitSet and, when the item is bound to a row, writes the byte back to
  /// its BitSet column.
  /// </summary>
  private void SetBitSet(int index, bool data) {
    BitSet = Common.SetBit(BitSet, index, data);
    if (dataRow != null) dataRow["BitSet"] = BitSet;
  }

  public override string ToString()	 { return Name; }
  public override int ItemID	  { get { return VideoID; } }
  public override string GroupName { get { return "Video"; } }

  public override string ViewName1    { get { return "VSet1"; } }
  public override string ViewName2    { get { return "VSet2"; } }
  public override object PlusTip      { get { return SizeInGB; } }
  public override string TipPlus      { get { return Common.NextTip(Video, Audio); } }
  public override object NextTip      { get { return Common.AddNext(MediaDate, SizeInGB, "  "); } }
  /// <summary>
  /// A combined item returns the Item text set by SetPlusItems, and a video DVD returns the film
  /// title.
  /// </summary>
  public string Name {
    get {
      if (Item != null) return Item;
      string film = Film;
      if (VideoDVD) return film;
      string name = File;
      bool titleInFile = AppSettings.FilmTitleInVideo;
      // Applies only to a combined database entry with ShowVideoPlus off. When film titles stand
      // for file names and the name has a digit, the title gets the name's last digits appended.
      // Otherwise, a name that looks like a serial part is joined to the title by ForName.
      if (!AppSettings.ShowVideoPlus && DataItem.database.GetVideoItem(ItemID, true).Combined) {
	if (titleInFile && Common.HasDigit(name)) {
	  // Scans back to just after the last digit; for example, "Part12a" stops with l at 6.
	  // name.Substring(l - c, c) then takes the c characters ending there, such as "12" when c is
	  // 2.
	  int l; for (l = Common.Length(name); l > 0 && !Char.IsDigit(name, l - 1); l--);
	  int c = Common.LastDigits(Common.Substring(name, l)); return film + Common.EnclosedSet(name.Substring(l - c, c));
	} else if (InName.CanBeSerialName(name, true))
	  return Common.ForName(film, name);
      }
      return titleInFile ? film : name;
    }
  }

  public bool Combined	    { get { return Count > 1; } }
  public override void Copy()  { Database.CopyPaths(CopyNames); }
  public override void Delete() { Database.DeletePaths(CopyNames); }
  /// <summary>
  /// A combined item removes its plus entry first, then removes each member video by ID.
  /// </summary>
  public override void Remove() { if (Combined) {
      DataItem.database.RemovePlusItem(this);
      for (int ix = 0; ix < ItemIDs.Count; ix++) DataItem.database.RemoveVideo((int)ItemIDs[ix]);
    } else DataItem.database.RemoveVideo(VideoID); }
  /// <summary>
  /// Combined items check the media paths of all member videos, while a single item checks only its
  /// own.
  /// </summary>
  public override bool WithMedia { get { return Combined ? !Common.IsEmpty(Database.GetVideoMediaPaths(ItemIDs)) :
				      !Common.IsEmpty(DataItem.database.GetVideoMedia(VideoID)); } }

  public override string OpenPath {
    get {
      string openPath = base.OpenPath;
      // When the database is open and a combined item's own path does not exist, the first member
      // with a different path that exists is returned. If there is none, the original path is
      // returned.
      if (DataItem.database.IsOpen && Combined && !FileSystem.FileExists(openPath))
	for (int ix = 0; ix < ItemIDs.Count; ix++) {
	  VideoDataItem dataItem = DataItem.database.GetVideoItem((int)ItemIDs[ix], false);
	  if (dataItem != null) {
	    string videoPath = dataItem.OpenPath;
	    if (videoPath != openPath && FileSystem.FileExists(videoPath)) return videoPath;
	  }
	}
      return openPath; } }

  public override System.Collections.Specialized.StringCollection CopyNames { get {
    // Rebuilt only when SetCopyNames allows. A combined item gathers the copy paths of all members
    // and adds their media paths when WithMedia allows; a single item takes its own.
    if (SetCopyNames) {
      if (Combined) {
	ArrayList itemIDs = ItemIDs; copyNames = new StringCollection();
	Database.GetCopyVideoPaths(itemIDs, copyNames);
	if (AppSettings.WithMedia(copyNames)) Arrays.Add(copyNames, Database.GetVideoMediaPaths(itemIDs));
      } else copyNames = Database.GetCopyVideoPaths(VideoID);
    } return copyNames; } }
  /// <summary>
  /// The kind passed to SetPlusItems decides when Media replaces the size and Total the length: 0
  /// never, 1 only for a combined item, 2 whenever Media is nonzero.
  /// </summary>
  public override void Reset()  { base.Reset(); SetPlusItems(0); }
  public override void Update() { base.Update(); SetPlusItems(1); }
  public void	       ResetInPlus() { base.Reset(); SetPlusItems(2); }

  public int LVCount	 { get { return PrepareItems() ? Count : 0; } }
  public int[] LVItems	 { get { return PrepareItems() ? videoItems : null;  } }
  public string[] LVSpans{ get { return PrepareItems() ? videoSpans : null; } }
  public string[] LVNames{ get { return PrepareItems() ? videoNames : null; } }
  public string[] LVPaths{ get { return PrepareItems() ? videoPaths : null; } }
  /// <summary>
  /// Builds the member arrays only for combined items, and once per SetPlusItems, which clears
  /// videoItems. The paths, lengths and IDs are passed to the sort together with the file names.
  /// </summary>
  private bool PrepareItems()
  {
    if (videoItems == null && Combined) {
      videoPaths = Arrays.ToArray(InPaths);
      videoSpans = Arrays.ToArray(Lengths);
      videoNames = Paths.GetFileNames(InPaths);
      videoItems = DataTables.ToArrayIDs(ItemIDs);
      Arrays.Sort(videoNames, new Array[] {
	videoPaths, videoSpans, videoItems
      });
    }
    // False for a single item, whose videoItems stays null, and for an empty ID list; the LV
    // properties then give 0 or null.
    return !Common.IsEmpty(videoItems);
  }
#region plusFields
  /// <summary>
  /// Describe a combined entry: the member paths, lengths and IDs, the summed time and size, the
  /// member count and the display name.
  /// </summary>
  public System.Collections.Specialized.StringCollection InPaths, Lengths;
  public ArrayList ItemIDs;
  public TimeSpan Total;
  public decimal Media;
  public int Count;
  public string Item;
  int[] videoItems;
  string[] videoNames, videoSpans, videoPaths;

  /// <summary>
  /// Clears the member arrays so PrepareItems rebuilds them. For a combined item, Item becomes the
  /// film title, with the count in round or square brackets when AddVideoCount is on (for example,
  /// the title followed by 3 in brackets). Otherwise Item is null, so Name works out a name itself.
  /// </summary>
  private void SetPlusItems(int kind) {
    videoItems = null;
    bool combined = Combined;
    if (Media != 0 && (kind == 2 || kind == 1 && combined)) {
      MediaSize = Media; MediaLength = Total.ToString();
    }
    if (combined) {
      Item = Film;
      if (AppSettings.AddVideoCount) {
	string count = Count.ToString();
	Item += AppSettings.RoundBrackets ? Common.EnclosedSet(count) : Common.InSquareSet(count);
      }
    } else Item = null;
  }
#endregion
}
