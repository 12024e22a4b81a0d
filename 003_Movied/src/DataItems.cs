/*
 * Models one list entry backed by a DataRow, reading and writing its fields by name through
 * Reflected and keeping row and object in step. Cached values are dropped by the virtual Reset,
 * which each subclass in the chain OpenDataItem, FilmBaseItem, FilmDateItem extends before calling
 * its base. Reset(kind) compares the item's last reset time with the shared IsChanged stamp to
 * decide whether those caches must go. List and flag membership are bit masks written back to the
 * database on every change, and award entries found in them decide which award text or image is
 * shown. DrawItem paints the item as a tile with image, caption and optional subject line.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;

using System.Windows.Forms;

// DataItem

internal class DataItem : IComparable {

  #region Properties

  /// <summary>
  /// Both are read once, when the class is first initialized, so every item shares the form and
  /// database present at that moment.
  /// </summary>
  protected	static MainForm		mainForm = MainBase.TheForm;
  protected	static VideoDatabase	database = Database.VDatabase;

  protected	bool		withMedia;
  protected	DateTime	ResetTime;
  /// <summary>
  /// Shared stamp of the last global change; an item whose ResetTime is older is treated as stale
  /// by Reset(1).
  /// </summary>
  public	static DateTime	IsChanged;
  public	static EventCallback	RefreshUpdated;

  protected	DataRow		dataRow;
  internal	bool		hasToUpdate;

  #endregion

  #region IComparable Members

  public object	Clone() {
    return MemberwiseClone();
  }

  public int	CompareTo(object that) {
    // Orders by ItemID ascending; the argument must be a DataItem, or the cast throws.
    return ItemID - ((DataItem) that).ItemID;
  }

  #endregion

  #region Reset Members

  /// <summary>
  /// Kind 0 only records the time and media mode and returns true, leaving caches intact. Kind 1
  /// returns false when the item was reset after IsChanged and the media setting is unchanged, and
  /// otherwise clears caches. Any other kind always clears them. The local withMedia shadows the
  /// field and can be true only for OpenDataItem and its subclasses.
  /// </summary>
  public bool	Reset(int kind) {
    bool	withMedia = this is OpenDataItem &&
			    AppSettings.WithMedia(FileStrings.GetStrings(null));
    if (kind == 1 && ResetTime >= IsChanged && this.withMedia == withMedia)
			return false;
    this.withMedia = withMedia;
    ResetTime = DateTime.Now;
    if (kind != 0) Reset();
    return true;
  }

  public virtual void	Reset() {
    ResetTime = DateTime.Now;
  }

  public virtual void	Update() {
    // Clears caches first, then reloads the fields from the current row.
    Reset();
    DataTables.FromDataRow(this, dataRow);
  }

  public virtual void	Refresh() {
    Common.Callback(RefreshUpdated);
  }

  #endregion

  #region Data Members

  public DataRow DataRow {
    get		{ return dataRow; }
    set		{ dataRow = value; }
  }

  public bool	IsRowCorrect {
    get		{ return DataTables.IsRowCorrect(dataRow); }
  }

  public DataRow FillDataRow(DataRow dataRow) {
    return DataTables.FillDataRow(this, dataRow);
  }

  public void	FillDataRow() {
    // Writes the fields to the row only when marked dirty; the flag is cleared either way.
    if (hasToUpdate) FillDataRow(dataRow);
    hasToUpdate = false;
  }

  private int	isCount;
  private string[]	isNames;
  private string[]	isPaths;
  private string[]	isNexts;

  public string[]	ISNames {
    get {
      GetInSiteIDs();
      return isNames;
    }
  }

  public string[]	ISPaths {
    get {
      GetInSiteIDs();
      return isPaths;
    }
  }

  public bool	InSites {
    get		{ return !Common.IsEmpty(ISNames); }
  }

  public bool	SiteIDs {
    get		{ return DataTables.HasStuff(dataRow, "InSite"); }
  }

  private void	GetInSiteIDs() {
    // Refreshes the three site arrays on the first call, then on every fifth call for Films or
    // every third call otherwise; between refreshes the cached arrays are returned. Each read of
    // ISNames, ISPaths or ISNexts counts as a call, so reading all three once advances the counter
    // by three. Example: for Films, calls 0, 5 and 10 fetch.
    int	num = GroupName == "Films" ? 5 : 3;
    if (isCount % num == 0)
	MainForm.GetInSiteIDs(this, out isNames, out isPaths, out isNexts);
    isCount++;
  }

  public string[]	ISNexts {
    get {
      GetInSiteIDs();
      return isNexts;
    }
  }

  public void	SetItemString(string name, string data) {
    // Updates the row and then the matching member, keeping both in step.
    DataTables.SetDataItem(dataRow, name, data);
    Reflected.SetItemString(this, name, data);
  }

  public void	SetItemValue(string name, object data) {
    DataTables.SetDataItem(dataRow, name, data);
    Reflected.SetItemValue(this, name, data);
  }

  public bool	NotEmptyIn(string name) {
    return Common.NotEmpty(GetItemValue(name));
  }

  public bool	HasAnyFrom(string names) {
    return HasValues(names, true);
  }

  public bool	HasOneFrom(string names) {
    return HasValues(names, false);
  }

  public bool	NotOneFrom(string names) {
    return !HasOneFrom(names);
  }

  public bool	NotAnyFrom(string names) {
    return !HasAnyFrom(names);
  }

  /// <summary>
  /// With any set, returns true at the first non-empty name and false if none is found. Otherwise
  /// returns false at the first empty name and true if all are filled. Empty input returns !any.
  /// </summary>
  public bool	HasValues(string names, bool any) {
    foreach (string name in InName.Split(Common.TrimQuotes(names))) {
      bool b = NotEmptyIn(name);
      if (any == b) return b;
    }
    return !any;
  }

  public object	GetItemValue(string name) {
    return Reflected.GetItemValue(this, name);
  }

  public string	GetItemString(string name) {
    return Reflected.GetItemString(this, name);
  }

  public DateTime	GetDateItem(string name) {
    // Unboxes the value, so a null or non-DateTime value throws.
    return (DateTime) GetItemValue(name);
  }

  public string	GetShortTime(string name) {
    return Common.ToShortTimeString(GetDateItem(name));
  }

  public string	GetLongDate(string name) {
    return Common.ToLongDateString(GetDateItem(name));
  }

  public string	GetWeekday(string name) {
    return Common.Weekday(GetDateItem(name));
  }

  public string	GetShortText(string name) {
    return Common.ShortText(GetItemString(name), AppSettings.MaxInInfoPlus, 1);
  }

  public string	ShortInfo {
    get		{ return GetShortText("Info"); }
  }

  #endregion

  #region Item Actions

  public bool	FSeenItem {
    get		{ return GroupName == "FSeen"; }
  }

  public virtual void	Copy() {}

  public virtual void	Delete() {}

  public virtual void	Remove() {}

  public void	EditItem() {
    mainForm.EditItem(this, !FSeenItem);
  }

  #endregion

  #region In Lists and Flags

  public void	SetInLists(int index) {
    // Toggles the bit for a 1-based index, since subtraction binds tighter than shift: index 3
    // gives 1 << 2, bit value 4. The field is updated before the new mask is stored.
    database.SetItemLists(GroupName, ItemID, Lists ^= 1 << index - 1);
  }

  public void	SetInFlags(int index) {
    // Same toggle as SetInLists, applied to Flags.
    database.SetItemFlags(GroupName, ItemID, Flags ^= 1 << index - 1);
  }

  public int	Lists;
  public int	Flags;

  public void	LetInFlags(int items) {
    int	value = Flags;
    // Clears the given bits, and writes to the database only if at least one of them was set.
    if ((value & items) != 0)
	database.SetItemFlags(GroupName, ItemID, Flags = value & ~items);
  }

  public string	Flag {
    // The first flag tells flags from lists, the second is set only by the S variants and the
    // third only by the F variants.
    get		{ return database.GetItemsList(GroupName, Flags, true,
						false, false); }
  }

  public string	List {
    get		{ return database.GetItemsList(GroupName, Lists, false,
						false, false); }
  }

  public string	FFlag {
    get		{ return database.GetItemsList(GroupName, Flags, true,
						false, true); }
  }

  public string	FList {
    get		{ return database.GetItemsList(GroupName, Lists, false,
						false, true); }
  }

  public string	SFlag {
    get		{ return database.GetItemsList(GroupName, Flags, true,
						true, false); }
  }

  public string	SList {
    get		{ return database.GetItemsList(GroupName, Lists, false,
						true, false); }
  }

  public bool	HasFlags {
    get		{ return !Common.IsEmpty(Flag); }
  }

  public bool	HasLists {
    get		{ return !Common.IsEmpty(List); }
  }

  public bool	WithOscar {
    get		{ return AppSettings.WithAwardItems && ItemHasIn("Oscar"); }
  }

  public bool	WithGlobe {
    get		{ return AppSettings.WithAwardItems && ItemHasIn("Globe"); }
  }

  public bool	WinCannes {
    get		{ return AppSettings.WithAwardItems && ItemHasIn("Cannes"); }
  }

  public bool	WinSaturn {
    get		{ return AppSettings.WithAwardItems && ItemHasIn("Saturn"); }
  }

  public bool	WithMtvAw {
    get		{ return AppSettings.WithAwardItems &&
			 (ItemHasIn("MTV A") || ItemHasIn("MTV M")); }
  }

  public bool	ShowOscar {
    get		{ return AppSettings.WithOscarImage && WithOscar; }
  }

  public bool	SetCannes {
    get		{ return AppSettings.WithAwardImage && WinCannes; }
  }

  public bool	ShowGlobe {
    get		{ return AppSettings.WithAwardImage && WithGlobe; }
  }

  public bool	ShowMtvAw {
    get		{ return AppSettings.WithAwardImage && WithMtvAw; }
  }

  public bool	ShowRings {
    get		{ return AppSettings.WithAwardImage && WinSaturn; }
  }

  public bool	ForGlobes {
    // Without AllAwardImages only one secondary award image is chosen, by priority Cannes, Globe,
    // MTV, Saturn: each is suppressed when a higher one shows. The Oscar image is decided
    // separately.
    get		{ return ShowGlobe && (AppSettings.AllAwardImages ||
				       !SetCannes); }
  }

  public bool	ForMtvMov {
    get		{ return ShowMtvAw && (AppSettings.AllAwardImages ||
				       !SetCannes && !ShowGlobe); }
  }

  public bool	ForSaturn {
    get		{ return ShowRings && (AppSettings.AllAwardImages ||
				       !SetCannes && !ShowGlobe && !ShowMtvAw); }
  }

  public string	OscarsSet {
    get		{ return ShowAward(ShowOscar, "Oscar"); }
  }

  public string	CannesSet {
    get		{ return ShowAward(SetCannes, "Canne"); }
  }

  public string	GlobesSet {
    get		{ return ShowAward(ForGlobes, "Globe"); }
  }

  public string	MtvMovSet {
    get		{ return ShowAward(ForMtvMov, "MtvAw"); }
  }

  public string	SaturnSet {
    get		{ return ShowAward(ForSaturn, "Satur"); }
  }

  public string	HasAwards {
    get {
      // Builds the combined award text in fixed order Oscar, Cannes, Globe, MTV, Saturn, and
      // returns null when none apply.
      string	awards = WithOscar ? Strings.GetItemText("Oscar") : null;
      if (WinCannes) awards = Common.AddNext(awards,
					     Strings.GetItemText("Canne"));
      if (WithGlobe) awards = Common.AddNext(awards,
					     Strings.GetItemText("Globe"));
      if (WithMtvAw) awards = Common.AddNext(awards,
					     Strings.GetItemText("MtvAw"));
      if (WinSaturn) awards = Common.AddNext(awards,
					     Strings.GetItemText("Satur"));
      return awards;
    }
  }

  private string	ShowAward(bool show, string name) {
    // With every award image enabled, each award returns its own name; otherwise each shown award
    // returns the full combined text.
    if (!show) return null;
    return !AppSettings.WithAwardImage || !AppSettings.AllAwardImages ?
			HasAwards : Strings.GetItemText(name);
  }

  public bool	ItemHasIn(string item) {
    // True when either the query against Flags or the query against Lists finds the item.
    return HasInFlag(item) || HasInList(item);
  }

  public bool	HasInList(string item) {
    return database.ItemHasIn(GroupName, Flags, item, true);
  }

  public bool	HasInFlag(string item) {
    return database.ItemHasIn(GroupName, Lists, item, false);
  }

  #endregion

  #region Virtual Members

  /// <summary>
  /// Defaults for items with no identity or images; subclasses override what they support.
  /// CompareTo and TheSame rely on ItemID and GroupName.
  /// </summary>
  public virtual int	ItemID {
    get		{ return 0; }
  }

  public virtual int	ImageID {
    get		{ return 0; }
  }

  public virtual string	Image {
    get		{ return null; }
  }

  public virtual string	GroupName {
    get		{ return null; }
  }

  public virtual int[]	ImageIDs {
    get		{ return null; }
  }

  public virtual string[]	Images {
    get		{ return null; }
  }

  public virtual bool	CanViewItem1 {
    get		{ return false; }
  }

  public virtual bool	CanViewItem2 {
    get		{ return false; }
  }

  public virtual bool	CanViewItem3 {
    get		{ return false; }
  }

  public virtual string	ViewName1 {
    get		{ return null; }
  }

  public virtual string	ViewName2 {
    get		{ return null; }
  }

  public virtual string	ViewName3 {
    get		{ return null; }
  }

  public virtual string	TipPlus {
    get		{ return null; }
  }

  public virtual object	PlusTip {
    get		{ return null; }
  }

  public virtual object	NextTip {
    get		{ return PlusTip; }
  }

  public virtual string	CopyName {
    get		{ return ToString(); }
  }

  public virtual string	NextName {
    get		{ return CopyName; }
  }

  public virtual bool	Ordinal {
    get		{ return false; }
  }

  public virtual bool	WithMedia {
    get		{ return false; }
  }

  public bool	CopyMedia {
    get		{ return AppSettings.WithMedia(CopyNames); }
  }

  public string	ItemTip {
    get		{ return GetItemTip(true, false); }
  }

  public string	NameTip {
    get		{ return GetItemTip(false, false); }
  }

  public string	ListTip {
    get		{ return MainForm.InListTip(this); }
  }

  public string	ViewTip {
    get		{ return Common.ShortText(TipPlus, 96, 0); }
  }

  public string	GetItemTip(bool next, bool draw) {
    // next picks NextName over CopyName; draw picks NextTip and the NextSet join, otherwise
    // PlusTip joined by PlusSet.
    string	name = next ? NextName : CopyName;
    string	tip = Reflected.GetDataString(draw ? NextTip : PlusTip);
    return !draw ? Common.PlusSet(name, tip) : Common.NextSet(name, tip);
  }

  public virtual string	OpenPath {
    get		{ return null; }
  }

  public virtual StringCollection	CopyNames {
    get		{ return null; }
  }

  public bool	CannotOpen {
    get		{ return !CanOpen; }
  }

  public bool	CannotCopy {
    get		{ return !CanCopy; }
  }

  public bool	CanCopy {
    get		{ return !Common.IsEmpty(CopyNames); }
  }

  public bool	CanOpen {
    get		{ return FileSystem.FileExists(OpenPath); }
  }

  public string	SafeName {
    get		{ return Paths.GetValidName(CopyName); }
  }

  public bool	NoImage {
    // An ImageID of 0 means no image, which also makes Bitmap null.
    get		{ return ImageID == 0; }
  }

  #endregion

  #region Import and Export

  public bool	CanToImport {
    get		{ return database.CanToImport(dataRow); }
  }

  public bool	HasToImport {
    get		{ return database.HasToImport(dataRow); }
  }

  public bool	CanToExport {
    get		{ return database.CanToExport(dataRow); }
  }

  public bool	HasToExport {
    get		{ return database.HasToExport(dataRow); }
  }

  public bool	HasToImpExp {
    get		{ return HasToImport || HasToExport; }
  }

  public void	ImportData() {
    // Reloads the item only when ImportData returns true.
    if (database.ImportData(dataRow)) Update();
  }

  public void	ExportData() {
    database.ExportData(dataRow);
  }

  #endregion

  #region Equality

  public override bool	Equals(object obj) {
    DataItem	item = obj as DataItem;
    return TheSame(this, item);
  }

  public static bool	TheSame(DataItem item1, DataItem item2) {
    // Items are equal when they are the same reference, or both are non-null with equal GroupName
    // and ItemID, so items of different subclasses can compare equal.
    return object.ReferenceEquals(item1, item2) ||
	   item1 != null && item2 != null &&
	   item1.GroupName == item2.GroupName &&
	   item1.ItemID == item2.ItemID;
  }

  #endregion

  #region Images

  public Bitmap Bitmap {
    // Loads a new Bitmap from the image path on every read; the caller owns it and must dispose
    // it, as DrawItem does.
    get		{ return NoImage ? null : new Bitmap(Image); }
  }

  public void	DrawItem(Graphics grfx, Font font, Rectangle rect, bool show) {
    // Nothing is drawn for an empty rectangle.
    if (Common.IsEmpty(rect)) return;
    Bitmap	itemImage = Bitmap;
    bool	blackMode = AppConfig.BlackMode;
    string	itemTip = GetItemTip(show, true);
    StringFormat	format = Common.GetStringFormat(true);
    if (show) {
      grfx.Clear(blackMode ? Color.Black : Color.White);
      // The frame is one pixel smaller because DrawRectangle covers width plus one pixel.
      Rectangle	frame = rect; --frame.Height; --frame.Width;
      // With ChameleonEdge and an image, the edge comes from the image's average hue, otherwise
      // from BaseColor. The shift is ImageEdgeDark in black mode and the negated ImageEdgeLight
      // otherwise.
      Color	edge = Colors.GetRelColor(!AppSettings.ChameleonEdge ||
			itemImage == null ? AppConfig.BaseColor :
			Colors.GetHueColor(Colors.AverageColor(itemImage),
					   blackMode),
			blackMode ? AppSettings.ImageEdgeDark :
				   -AppSettings.ImageEdgeLight);
      Pen	pen = new Pen(edge);
      grfx.DrawRectangle(pen, frame); pen.Dispose();
    }
    // Keeps a 4-pixel margin on every side.
    rect.Inflate(-4, -4);
    if (itemImage != null) {
      // The picture keeps the rectangle's width and takes a height scaled from the image's height
      // and width; the text area then starts 4 pixels below it.
      Rectangle	picture = rect; picture.Height =
			Common.Scale(picture.Width,
				     itemImage.Height, itemImage.Width);
      grfx.DrawImage(itemImage, picture); itemImage.Dispose();
      int	dy = picture.Height + 4; rect.Y += dy; rect.Height -= dy;
    }
    Brush	brush = new SolidBrush(blackMode ? Color.White : Color.Black);
    if (Common.HasIn(itemTip, '\n')) {
      // A tip with a line break is split: the first line stays the centered tip and the second is
      // a subject drawn along the bottom.
      string[]	words = InName.Lines(itemTip);
      string	subject = words[1]; itemTip = words[0];
      int	lineDY = font.Height + 1;
      int	tipDY = (int) grfx.MeasureString(itemTip, font,
						rect.Size, format).Height;
      // The subject is drawn only when more than one line of space remains beside the tip.
      // Afterwards the area is shortened by one line so the centered tip sits above it. A
      // single-line tip also trims 3 pixels first, a taller one 1.
      if (rect.Height - tipDY > lineDY) {
	format.LineAlignment = StringAlignment.Far;
	rect.Height -= tipDY <= lineDY ? 3 : 1;
	grfx.DrawString(subject, font, brush, rect, format);
	rect.Height -= lineDY;
      }
    }
    format.LineAlignment = StringAlignment.Center;
    grfx.DrawString(itemTip, font, brush, rect, format);
    brush.Dispose(); format.Dispose();
  }

  #endregion
} // DataItem

// OpenDataItem

internal class OpenDataItem : DataItem {

  public	int	FilmID;
  public	string	Info;
  /// <summary>
  /// 0 means not looked up yet; FirstID fills it together with videoItem. A lookup that returns 0
  /// is repeated on every read.
  /// </summary>
  protected	int	firstID;
  protected	VideoDataItem	videoItem;
  protected	StringCollection	copyNames;
  /// <summary>
  /// Filled together by GetMediaSize; a null mediaSize marks them as not computed.
  /// </summary>
  protected	string	mediaSize, sizeSuffix, mediaSizeGB;
  protected	long	toCopySize;

  #region Title Members

  public string	Title {
    get		{ return database.GetFilmTitle(FilmID); }
  }

  public string	Other {
    get		{ return database.GetFilmOther(FilmID); }
  }

  public string	Local {
    get		{ return database.GetFilmLocal(FilmID); }
  }

  public override string	CopyName {
    get		{ return Title; }
  }

  public override string	NextName {
    get		{ return Other; }
  }

  #endregion

  #region Player Members

  public string	Open {
    get		{ return Common.GetWebPath(OpenPath); }
  }

  public string	Play {
    get		{ return Common.GetWebPath(PlayPath); }
  }

  public string	PlayPath {
    get		{ return MainForm.GetPlayPath(this, false); }
  }

  public string	VideoOpen {
    get		{ return !AppSettings.VideoPlayer ? null : Open; }
  }

  public string	VideoPath {
    get		{ string	path = AppSettings.VideoPlayer ? OpenPath : null;
		  return !FileSystem.FileExists(path) ? null : path; }
  }

  public string	VideoFlags {
    // NoVideo reads FirstID, which loads videoItem before it is used here.
    get		{ return !NoVideo ? videoItem.Flag : null; }
  }

  public string	InVideoTip {
    get		{ return Common.PlusSet(FileVolume, VideoFlags); }
  }

  public string	FileVolume {
    get		{ return !InVideo ? OpenVolume : videoItem.DiskName; }
  }

  public string	OpenVolume {
    get		{ return !CanOpen ? null :
			 FileSystem.GetInVolume(OpenPath); }
  }

  public bool	IsVideo {
    get		{ return GetType() == typeof(VideoDataItem); }
  }

  public bool	InVideo {
    // True when a video record exists but no file can be opened, so FileVolume then shows the
    // video's disk name.
    get		{ return !NoVideo && !CanOpen; }
  }

  public bool	NoVideo {
    get		{ return FirstID == 0; }
  }

  public void	FindVideo() {
    if (!database.FindFilmVideo(FilmID, false)) Common.ShowInfo("NoFilmVideo");
  }

  public void	OpenVideo() {
    // Non-video items play unless Caps Lock is on; in that case the linked video record is shown
    // instead.
    if (IsVideo || !Console.CapsLock) MainForm.PlayVideo(this, true);
    else mainForm.ShowSelectedItem(
		     Database.GetShowItem("Video", FirstID));
  }

  #endregion

  #region Media Copying Members

  public string[]	CopyPaths {
    get		{ IList	paths = CopyNames;
		  return Common.IsEmpty(paths) ? null :
						Arrays.ToStringArray(paths); }
  }

  /// <summary>
  /// Temporarily switches the global CopyWithMedia setting and clears the cache to compute paths
  /// for the other mode, then restores both. It returns the item's list unchanged when it is empty
  /// or null.
  /// </summary>
  public StringCollection	GetCopyPaths(bool withMedia) {
    StringCollection	firstPaths = CopyNames;
    if (Common.IsEmpty(firstPaths)) return firstPaths;
    bool	mediaAll = AppSettings.CopyWithMedia;
    AppSettings.CopyWithMedia = withMedia;
    // Clearing the cache makes the next CopyNames read reload it through Reset(0) under the
    // switched setting.
    copyNames = null;
    StringCollection	collection = CopyNames;
    AppSettings.CopyWithMedia = mediaAll;
    copyNames = firstPaths;
    return collection;
  }

  public StringCollection	VideoPaths {
    get		{ return GetCopyPaths(false); }
  }

  public StringCollection	MediaPaths {
    get		{ return GetCopyPaths(true); }
  }

  public bool	WithSize {
    get		{ return !Common.IsEmpty(CopySize); }
  }

  public bool	HasMedia {
    // Only reports whether sizes were computed; it does not trigger GetMediaSize itself.
    get		{ return !SetMediaSize; }
  }

  public string	Size {
    get		{ GetMediaSize(); return mediaSize; }
  }

  public string	SizeIn {
    get		{ GetMediaSize(); return sizeSuffix; }
  }

  public string	SizeInGB {
    get		{ GetMediaSize(); return mediaSizeGB; }
  }

  public string	CopySize {
    get		{ return !AppSettings.ShowCopySize ? null : Size; }
  }

  public string	CopySizeIn {
    get		{ return !AppSettings.ShowCopySize ? null : SizeIn; }
  }

  public string	CopySizeSet {
    get		{ return !AppSettings.ShowCopySize ? null : ShownSize; }
  }

  public long	ToCopySize {
    get		{ GetMediaSize();
		  // Sizes are computed even when ShowCopySize is off; only the returned value is 0.
		  return !AppSettings.ShowCopySize ? 0 : toCopySize; }
  }

  public string	ShownSize {
    get		{ GetMediaSize();
		  return !HasMedia ? null :
				Common.Spaced(mediaSize, sizeSuffix); }
  }

  public override StringCollection	CopyNames {
    // SetCopyNames calls Reset(0) when the cache is empty, which always reloads. Otherwise it
    // calls Reset(1), which reloads only after a global change and then also clears firstID,
    // mediaSize and any subclass caches through the virtual Reset.
    get		{ if (SetCopyNames)
			copyNames = Database.GetCopyMoviePaths(FilmID);
		  return copyNames; }
  }

  protected bool	SetMediaSize {
    get		{ return mediaSize == null; }
  }

  protected bool	SetCopyNames {
    get		{ return Reset(copyNames == null ? 0 : 1); }
  }

  public int	FirstID {
    // The inner assignment stores the found ID before the video item is loaded from it.
    get		{ if (firstID == 0)
			videoItem = database.GetVideoItem(
					firstID = database.FindFirstVideo(
								FilmID), false);
		  return firstID; }
  }

  protected virtual void	GetMediaSize() {
    // One database call fills mediaSize and sizeSuffix and returns the total stored in toCopySize,
    // and that total gives the GB text.
    if (SetMediaSize)
	mediaSizeGB = MediaFileItem.GetSizeInGB(toCopySize =
			Database.GetMediaSize(CopyNames,
					      out mediaSize, out sizeSuffix));
  }

  #endregion

  #region Virtual Members

  public override string	Image {
    get		{ return Cover; }
  }

  public override int	ImageID {
    get		{ return database.GetFilmCoverID(FilmID); }
  }

  public string	Cover {
    get		{ return Database.SetCoverPath(FilmID, Title); }
  }

  public override int[]	ImageIDs {
    get		{ return database.GetImageIDs("Covers", FilmID); }
  }

  public override string[]	Images {
    get		{ return Database.SetImagePaths("Covers",
						FilmID, Title); }
  }

  public string	FShot {
    get		{ return !AppSettings.ShowShots ? null :
			 Database.SetFShotPath(FilmID, Title); }
  }

  public int[]	ShotIDs {
    get		{ return !AppSettings.ShowShots ? null :
			 database.GetImageIDs("FShots", FilmID); }
  }

  public string[]	Shots {
    get		{ return !AppSettings.ShowShots ? null :
			 Database.SetImagePaths("FShots",
						FilmID, Title); }
  }

  public override string	OpenPath {
    get		{ return database.GetOpenFilmPath(FilmID, false); }
  }

  public override bool	CanViewItem1 {
    get		{ return ViewName1 != null && CanOpen; }
  }

  #endregion

  public override void	Reset() {
    // Clears the lazy caches so the next read reloads them, then stamps the reset time.
    firstID = 0; mediaSize = null; copyNames = null;
    base.Reset();
  }
} // OpenDataItem

// FilmBaseItem

internal class FilmBaseItem : OpenDataItem {

  /// <summary>
  /// Lazy caches where null means not loaded; a null result from the database is fetched again on
  /// the next read.
  /// </summary>
  private string	filmInfo, filmSite, filmClip, filmLink;

  /// <summary>
  /// MaxValue marks the added date as not yet loaded.
  /// </summary>
  private DateTime	filmIsAdded = DateTime.MaxValue;

  public string	FilmSite {
    get		{ return filmSite == null ? filmSite =
			 database.GetFilmLink(FilmID, 0) : filmSite; }
  }

  public string	FilmClip {
    get		{ return filmClip == null ? filmClip =
			 database.GetFilmLink(FilmID, 1) : filmClip; }
  }

  public string	FilmLink {
    get		{ return filmLink == null ? filmLink =
			 database.GetFilmLink(FilmID, 2) : filmLink; }
  }

  public string	FilmInfo {
    get		{ return filmInfo == null ? filmInfo =
			 database.GetFilmString("Info",
						FilmID) : filmInfo; }
  }

  public string	ClipPath {
    get		{ return !AppSettings.ShowTrailer || !PlayClip ? null :
			  FilmClip; }
  }

  public string	ClipOpen {
    get		{ return !AppSettings.ShowTrailer ? null : OpenClip; }
  }

  public bool	PlayClip {
    get		{ return AppSettings.CanPlayFile(FilmClip); }
  }

  public string	OpenClip {
    get		{ return Common.GetWebPath(FilmClip); }
  }

  public bool	HasClip {
    get		{ return !Common.IsEmpty(FilmClip); }
  }

  public bool	HasSite {
    get		{ return !Common.IsEmpty(FilmSite); }
  }

  public bool	HasLink {
    get		{ return !Common.IsEmpty(FilmLink); }
  }

  public string	Trailer {
    // PlayClip is evaluated first and reads FilmClip, which fills the filmClip field returned
    // here.
    get		{ return !PlayClip ? null : filmClip; }
  }

  public string	VPlayer {
    get		{ return PlayPath; }
  }

  public string FilmSize {
    get		{ return Size; }
  }

  public override string	ViewName1 {
    get		{ return "FSet1"; }
  }

  public override string	ViewName2 {
    get		{ return "FSet2"; }
  }

  public override string	ViewName3 {
    get		{ return "FSet3"; }
  }

  public override bool	CanViewItem2 {
    get		{ return PlayClip; }
  }

  public override bool	CanViewItem3 {
    get		{ return !Common.IsEmpty(FilmInfo); }
  }

  public override bool	WithMedia {
    get		{ return !Common.IsEmpty(database.GetMovieMedia(FilmID)); }
  }

  public override void	Copy() {
    Database.CopyDeleteMovie(FilmID, true);
  }

  public override void	Delete() {
    Database.CopyDeleteMovie(FilmID, false);
  }

  public bool	WithIsAdded {
    get		{ return AppSettings.DateFilmAdded &&
			 !Common.IsEmpty(FilmIsAdded); }
  }

  public bool	WithAddInfo {
    get		{ return WithIsAdded || WithSize; }
  }

  public string	IsAddedLong {
    get		{ return !WithIsAdded ? null :
				FilmIsAdded.ToLongDateString(); }
  }

  public string	IsAddedDate {
    get		{ return !WithIsAdded ? null :
				FilmIsAdded.ToShortDateString(); }
  }

  public string	IsAddedWeek {
    get		{ return !WithIsAdded ? null :
				Common.Weekday(FilmIsAdded); }
  }

  public string	IsAddedTime {
    get		{ return !WithIsAdded ? null :
				Common.ToShortTimeString(FilmIsAdded); }
  }

  public DateTime	FilmIsAdded {
    get		{ return filmIsAdded == DateTime.MaxValue ?
		  filmIsAdded = database.GetFilmIsAdded(FilmID) : filmIsAdded; }
  }

  public override void	Reset() {
    // Clears this level's caches, then lets OpenDataItem clear its own.
    filmInfo = filmSite = filmLink = filmClip = null;
    filmIsAdded = DateTime.MaxValue;
    base.Reset();
  }
} // FilmBaseItem

// FilmDateItem

internal class FilmDateItem : FilmBaseItem {

  public	DateTime	Date;

  public string	Week {
    get		{ return Common.Weekday(Date); }
  }

  public string	Time {
    get		{ return Common.ToShortTimeString(Date); }
  }

  public string	LongDate {
    get		{ return Common.ToLongDateString(Date); }
  }

  public string	ShortDate {
    get		{ return Common.ToShortDateString(Date); }
  }

  public string	SInfo {
    get		{ return GetShortText("Info"); }
  }

  #region Properties

  public override object	PlusTip {
    // The short form of Date is the tip text joined to the name in ItemTip and NameTip.
    get		{ return Common.ToShortString(Date); }
  }

  #endregion
} // FilmDateItem
