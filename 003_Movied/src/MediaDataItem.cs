/// <summary>
/// Record of a media file attached to a film, keyed by MediaID and built either from a DataRow or
/// from a scanned FileItem through the base FillBaseItem. CopyNames holds just its open path when
/// it can be opened, and null otherwise.
/// </summary>
internal class MediaDataItem : MediaBaseItem
{
  public int MediaID, LanguageID;

  public static MediaDataItem FromDataRow(System.Data.DataRow dataRow)
  {
    return (MediaDataItem)DataTables.FromDataRow(new MediaDataItem(), dataRow);
  }

  public static MediaDataItem FromFileItem(FileItem file)
  {
    MediaDataItem item = new MediaDataItem();
    MediaBaseItem.FillBaseItem (item, file);
    return item;
  }

  public override bool	 Ordinal	  { get { return true; } }
  public override int	 ItemID		  { get { return MediaID; } }
  public override string GroupName	  { get { return "Media"; } }

  public string Name { get { return File; } }
  public override void Remove() { DataItem.database.RemoveMedia(MediaID); }
  public override System.Collections.Specialized.StringCollection CopyNames { get {
      return CanOpen ? Arrays.GetList(OpenPath) : null; } }
}
