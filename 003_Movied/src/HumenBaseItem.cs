/*
 * Base for person and friend records, sharing names, birth and death dates, country and photos.
 * The tables used depend on whether the instance is a PersonDataItem: persons use PPhotos and
 * Persons, others use FPhotos and Friends. Photo IDs are cached in a private field unless
 * DataTables.ExcludeItemID is set, and Reset clears that cache.
 */
using System;

internal class HumenBaseItem : DataItem
{
  public string LastName, FirstName, Alternative;
  public DateTime DateOfBirth, DateOfDeath;
  public string Additional, Remarks;
  public int CountryID;
  public int PhotoID;
  private int[] photoIDs;

  public string InCountry     { get { return Country; } }
  public string AlterName     { get { return Alternative; } }
  public bool	IsPerson      { get { return this is PersonDataItem; } }

  public string Info	      { get { return Additional; } set { Additional = value; } }
  public string Country	      { get { return DataItem.database.FromDictionary("Countries", CountryID); } }
  /// <summary>
  /// An empty date gives year 0, so a missing birth or death date yields 0 rather than a real year.
  /// </summary>
  public int YearOfBirth      { get { return Common.IsEmpty(DateOfBirth) ? 0 : DateOfBirth.Year; } }
  public int YearOfDeath      { get { return Common.IsEmpty(DateOfDeath) ? 0 : DateOfDeath.Year; } }
  public string FullName      { get { return DataTables.GetFullName(FirstName, LastName); } }

  public virtual string Other { get { return Alternative; } }
  public override string NextName { get { return Other; } }
  public override object PlusTip  { get { return DateOfBirth; } }
  public override object NextTip  { get { return Common.NextAnd(Reflected.GetDataString(DateOfBirth), Reflected.GetDataString(DateOfDeath)); } }

  /// <summary>
  /// When ExcludeItemID is above zero, the IDs are queried fresh and never stored, so a filtered
  /// list does not enter the cache. Otherwise the first read queries and caches the array, and
  /// later reads return the stored one.
  /// </summary>
  public int[] PhotoIDs { get { int[] photoIDs = this.photoIDs; bool excluded = DataTables.ExcludeItemID > 0;
    if (!excluded && photoIDs != null) return photoIDs;
      photoIDs = DataItem.database.GetImageIDs (IsPerson ? "PPhotos" : "FPhotos", ItemID);
    if (!excluded) this.photoIDs = photoIDs; return photoIDs; } }
  public string[] Photos { get {
    return Database.SetHumanPhotoPaths(IsPerson ? "PPhotos" : "FPhotos", ItemID, FullName); } }
  public string Photo { get { return Database.SetHumanPhotoPath(IsPerson ? "Persons" : "Friends", ItemID, FullName); } }

  /// <summary>
  /// Counts the IDs EPhotoIDs returns, which is zero or more when it gives null.
  /// </summary>
  public int EPCount { get { return Common.ItemsCount(EPhotoIDs); } }
  public string[] EPhotos { get {
    // With fewer than two photos there are no extra ones to show, so the result is null. Unless
    // photos rotate, the current PhotoID is set as the item to exclude before Photos is read.
    if (PhotoIDs.Length < 2) return null; if (!AppSettings.RotatePhoto) DataTables.ExcludeItemID = PhotoID; return Photos; } }
  public int[] EPhotoIDs { get {
    if (PhotoIDs.Length < 2) return null; if (!AppSettings.RotatePhoto) DataTables.ExcludeItemID = PhotoID; return PhotoIDs; } }

  public override string Image	    { get { return Photo; } }
  public override int ImageID	    { get { return PhotoID; } }
  public override int[] ImageIDs    { get { return PhotoIDs; } }
  public override string[] Images   { get { return Photos; } }

  /// <summary>
  /// Drops the cached photo IDs so the next PhotoIDs read queries the database again.
  /// </summary>
  public override void Reset() {
    photoIDs = null; base.Reset();
  }
}
