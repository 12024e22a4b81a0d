/// <summary>
/// Wraps one friend action record so list views can show it. Each display getter asks the shared
/// DataItem.database for names, flag lists, type text and photo paths instead of storing that text.
/// FromDataRow fills the fields from a DataRow, and Remove deletes the record by ActionID.
/// </summary>
internal class ActionDataItem : FilmDateItem
{
  public int ActionID, FriendID, VideoID, TypeID;
  public string  Action;
  /// <summary>
  /// Bit masks of the film and video flags this action assigned or removed; the F pair is read
  /// against FilmFlags and the V pair against VideoFlags.
  /// </summary>
  public int FAssigns, FRemoves, VAssigns, VRemoves;

  public string Film	 { get { return Title; } }
  public string Video	 { get { return DataItem.database.GetVideoName(VideoID); } }
  public string Friend	 { get { return DataItem.database.GetFriendName(FriendID); } }
  public string Media	 { get { return Video; } }
  public string TypeName { get { return DataItem.database.FromDictionary("ActionTypes", TypeID); } }
  public string FAssigned { get { return DataItem.database.GetFlagsList("FilmFlags", FAssigns); } }
  public string FRemoved  { get { return DataItem.database.GetFlagsList("FilmFlags", FRemoves); } }
  public string VAssigned { get { return DataItem.database.GetFlagsList("VideoFlags", VAssigns); } }
  public string VRemoved  { get { return DataItem.database.GetFlagsList("VideoFlags", VRemoves); } }
  public string Photo    { get { return Database.SetHumanPhotoPath("Friends", FriendID, Friend); } }
  /// <summary>
  /// True when any of the four masks has a bit set; for example, FAssigns 0 and VRemoves 4 OR to 4,
  /// so the result is true.
  /// </summary>
  public bool   HasFlags { get { return (FAssigns | VAssigns | FRemoves | VRemoves) != 0; } }

  public static ActionDataItem FromDataRow(System.Data.DataRow dataRow)
  {
    return (ActionDataItem)DataTables.FromDataRow(new ActionDataItem(), dataRow);
  }

  public override string ToString() { return Action; }
  public override int ItemID	  { get { return ActionID; } }
  public override string GroupName { get { return "FDone"; } }
  public override bool Ordinal	  { get { return true; } }
  public override void Remove() { DataItem.database.RemoveFDone(ActionID); }
  public override string Image	  { get { return Photo; } }
  public override int ImageID	  { get { return DataItem.database.GetDoneImageID(FriendID); } }
}
