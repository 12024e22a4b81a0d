/*
 * Base for media and video file records that turns a stored PathID into a full path, volume name,
 * drive code, volume ID and disk type. GetPathVolume loads all five together on the first read of
 * any of them, taking the values the video database holds after GetPath. They stay loaded until
 * Reset or SetPathVolume clears fullPath. File, folder and extension views derive from FullPath,
 * and FillBaseItem copies a scanned file's date, size and path into a new item.
 */
using System;

internal class MediaBaseItem : OpenDataItem
{
  /// <summary>
  /// TypeID values; VideoDataItem picks typeVDVD for paths that AppSettings reports as coming from
  /// a DVD.
  /// </summary>
  protected const int   typeFilm = 1, typeVDVD = 2;
  public int VideoID, DiskTypeID;
  public int SourceID, TypeID, PathID;
  public DateTime Date;
  public decimal MediaSize;
  internal string fullPath;

  protected int	  diskType, volumeID;
  protected string diskCode;
  protected string volumeName;

  public string File	    { get { return System.IO.Path.GetFileNameWithoutExtension(FullPath); } }
  public string Folder	    { get { return System.IO.Path.GetDirectoryName(FullPath); } }
  public string FileName    { get { return System.IO.Path.GetFileName(FullPath); } }
  public string Extension   { get { return System.IO.Path.GetExtension(FullPath).ToLower(); } }
  public string FileType    { get { return InRegistry.GetContentName(Extension); } }
  public string MediaDate   { get { return Date.ToShortDateString(); } }
  public int DiskType	    { get { GetPathVolume(); return diskType; } }
  public int VolumeID	    { get { GetPathVolume(); return volumeID; } }
  public string FullPath    { get { GetPathVolume(); return fullPath; } }
  public string DiskCode    { get { GetPathVolume(); return diskCode; } }
  public string Volume	    {
    get { GetPathVolume(); return volumeName; }
    set { volumeName = value; }
  }
  /// <summary>
  /// True for the DVD item type, or when the full path is recognised as a DVD path.
  /// </summary>
  public bool	 VideoDVD   { get { return TypeID == typeVDVD || AppSettings.IsPathFromDVD(FullPath); } }
  public bool	 RDisk	    { get { return DiskTypeID == 9; } }
  public bool	 HDDVD	    { get { return DiskTypeID == 8; } }
  public bool	 BRDVD	    { get { return DiskTypeID == 12; } }
  public bool	 CDRom	    { get { return VideoDatabase.IsCDRom(DiskTypeID); } }

  /// <summary>
  /// CD-ROM items are never reported missing. Other items are missing when the path is not rooted
  /// or the file system check says it does not exist.
  /// </summary>
  public bool	 NoFile	      { get { return !CDRom && (!System.IO.Path.IsPathRooted(FullPath) ||
				  FileSystem.PathNotExists(FullPath, Volume, DiskCode)); } }
  public bool	 NoFileOpen   { get { return NoFile && CannotOpen; } }
  public bool	 ForDoPath    { get { return DataItem.database.CorrectMediaPath(dataRow, false); } }
  public bool	 NotDoPath    { get { return !ForDoPath; } }

  public string Disk	    { get { return DataItem.database.FromDictionary("DiskTypes", DiskTypeID); } }
  public string Source	    { get { return DataItem.database.FromDictionary("Sources", SourceID); } }
  /// <summary>
  /// When the volume name equals the drive code, the disk type name is shown instead of repeating
  /// the code.
  /// </summary>
  public string DiskName    { get { return Volume == DiskCode ? Disk : Volume; } }
  public string Film	    { get { return DataItem.database.GetFilmTitle(FilmID, AppSettings.TitlesInVideo); } }
  public string View	    { get { return DataItem.database.GetFilmTitle(FilmID, AppSettings.TitlesForView); } }

  public override void Reset() { fullPath = null; base.Reset(); }
  /// <summary>
  /// Calls SetPathVolume after the base update so the path fields are reloaded, not kept from
  /// before.
  /// </summary>
  public override void Update() { base.Update(); SetPathVolume(); }

  public bool FindMedia() {
    if (ResetPath()) return true;
    Common.ShowInfo("NoFileFound");
    return false;
  }

  /// <summary>
  /// Returns false when the database cannot correct the path. On success it refreshes the current
  /// list item in the main form.
  /// </summary>
  public bool ResetPath() {
    if (!DataItem.database.CorrectMediaPath(dataRow, true)) return false;
    DataItem.mainForm.List_ShowCurrentItem(); return true;
  }

  /// <summary>
  /// Runs only when SetMediaSize allows. It stores the shown size with its suffix and the size in
  /// GB, both computed from MediaSize.
  /// </summary>
  protected override void GetMediaSize() { if (SetMediaSize) {
    mediaSize = MediaFileItem.GetShownSize(toCopySize = (long)MediaSize, out sizeSuffix);
    mediaSizeGB = MediaFileItem.GetSizeInGB(toCopySize); } }

  public void SetPathVolume() { fullPath = null; GetPathVolume(); }
  private void GetPathVolume()
  {
    // An empty fullPath means the path data is not loaded. GetPath must run first, because the get
    // fields read next hold the values left by that call.
    if (Common.IsEmpty(fullPath)) {
      VideoDatabase database = Database.VDatabase;
      fullPath = database.GetPath(PathID); volumeName = database.getVolumeName;
      diskCode = database.getDriveCode; volumeID = database.getVolumeID; diskType = database.getDiskType;
    }
  }

  public static void FillBaseItem(MediaBaseItem item, FileItem file)
  {
    item.Date = file.Modified; item.MediaSize = file.FileSize;
    item.PathID = DataItem.database.SetPath(file.FullPath);
    // DiskType loads the path data for the PathID set just above. That load happens only while
    // fullPath is still empty, as it is on a newly created item.
    item.DiskTypeID = item.DiskType;
  }

  public override string ToString() { return File; }

  public override string OpenPath { get { return DataItem.database.GetWorkingPath(FullPath, Volume, DiskCode, IsVideo); } }
}
