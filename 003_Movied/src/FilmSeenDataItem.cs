/// <summary>
/// Wraps one viewing record of a film, keyed by SeenID and filled from a DataRow by FromDataRow.
/// The place is looked up by PlaceID, and PlaceText prefers the place info text, falling back to
/// the place name when that is empty. The item shows in lists as its short date.
/// </summary>
internal class FilmSeenDataItem : FilmDateItem
{
  public int SeenID, PlaceID;

  public string Film     { get { return Title; } }
  public string Place    { get { return DataItem.database.GetSeenPlace(PlaceID); } }
  public string PlaceText { get { return Common.IfEmpty(PlaceInfo, Place); } }
  public string PlaceInfo { get { return DataItem.database.GetPlaceInfo(PlaceID, false); } }

  public static FilmSeenDataItem FromDataRow(System.Data.DataRow dataRow)
  {
    return (FilmSeenDataItem)DataTables.FromDataRow(new FilmSeenDataItem(), dataRow);
  }

  public override string ToString() { return ShortDate; }
  public override int ItemID	  { get { return SeenID; } }
  public override string GroupName { get { return "FSeen"; } }
  public override bool Ordinal	  { get { return true; } }
  public override void Remove() { DataItem.database.RemoveFSeen(SeenID); }
}
