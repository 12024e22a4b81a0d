/*
 * Holds one film record read from a DataRow and exposes it to the list and detail views.
 * DataTables.FromDataRow fills the plain fields. Most other properties either format those fields
 * through Common and AppSettings, or query the shared database by FilmID for credits, person IDs
 * and seen history. The IsSeen setter writes back into the row, and the cover helpers hand the row
 * itself to the database.
 */
using System;

internal class FilmDataItem : FilmBaseItem
{
  public string Original, Alternative;
  public string LocalTitle;
  public int FShotID, CoverID;
  public short Year;
  public DateTime IsAdded, Premiere, DVDIssue, BRDIssue;
  public DateTime LocalDate;
  public string Production, LocalMoney, TotalMoney;
  public string DVDRelease, BRDRelease;
  public float  MeanRating, UserRating;
  public string TrailerUrl, SiteUrl;
  public string Remarks;
  public string Short, Plus;
  public bool	Seen;
  /// <summary>
  /// Country passes Countries and Countriez together to the Countries flag lookup, so the country
  /// list is built from both masks.
  /// </summary>
  public int Tags, Genres, Countries, Countriez;
  public string Studio, Others, Actors, Composer, Director, Scenario, Producer, Operator;

  public string Country	     { get { return DataItem.database.GetFlagsList("Countries", Countries, Countriez); } }
  public string Genre	     { get { return DataItem.database.GetFlagsList("Genres", Genres); } }
  /// <summary>
  /// Returns the first non-empty entry of ISNexts, or "-" when every entry is empty or there are
  /// none.
  /// </summary>
  public string IRating	     { get { foreach (string field in ISNexts) if (!Common.IsEmpty(field)) return field; return "-"; } }
  public string Ratings	     { get { return Common.IfEmpty(AppSettings.GetRating(this, 2), "-"); } }
  public bool	IsSeen	     { get { return Seen; }
				// With Shift held and the main form not already in its seen-switch mode, the
				// change goes to SwitchIsSeen and the row is left as it was. Otherwise the new
				// value is stored in both the field and the row's Seen column.
				set { bool shifted = Common.IsShift;
				      if (shifted && !DataItem.mainForm.InIsSeen) { DataItem.mainForm.SwitchIsSeen(shifted); return; }
				      dataRow["Seen"] = (Seen = value); } }
  public string RatingMean   { get { return AppSettings.GetRating(MeanRating); } }
  public string RatingUser   { get { return AppSettings.GetRating(UserRating); } }
  public string Tag	     { get { return AppSettings.WithFilmsTags ? DataItem.database.GetFlagsList("Tags", Tags) : null; } }
  public string InfoTip	     { get { return AppSettings.NamesListForFilm ? ViewTip : ListTip; } }
  /// <summary>
  /// Falls back to the local release date when the premiere date is empty.
  /// </summary>
  public DateTime FPremiere  { get { return Common.IsEmpty(Premiere) ? LocalDate : Premiere; } }
  public bool	 HPremiere   { get { return !Common.IsEmpty(Premiere) || !Common.IsEmpty(LocalDate); } }
  public string TPremiere    { get { return GetPremieres(0); } }
  public string LPremiere    { get { return GetPremieres(1); } }
  /// <summary>
  /// Kind 0 joins the premiere and local dates with a line break and uses the long date format when
  /// LongPremieres is on. Any other kind joins them with a comma and never asks for the long
  /// format.
  /// </summary>
  public string GetPremieres(int kind) {
		      bool longDatePremieres = kind == 0 && AppSettings.LongPremieres;
		      return Common.AddNext(Common.ToDateString(Premiere, longDatePremieres),
			     Common.ToDateString(LocalDate, longDatePremieres), kind == 0 ? "\r\n" : ", ");
		    }
  /// <summary>
  /// Null when both production cost and total are empty. Otherwise Production, or "-" when only it
  /// is empty, is joined with TotalMoney by ForNext.
  /// </summary>
  public string MoneyPlus    { get { return Common.BothEmpty(Production, TotalMoney) ? null :
			      Common.ForNext(Common.IsEmpty(Production) ? "-" : Production, TotalMoney); } }
  /// <summary>
  /// True only when the alternative title matches neither the original nor the local title by
  /// TheSameName.
  /// </summary>
  public bool	AlterName    { get { return !Common.TheSameName(Alternative, Original) &&
					      !Common.TheSameName(Alternative, LocalTitle); } }
  public string IPlus	     { get { return Common.ReplaceQuotes(Plus); } }
  public string UrlSite	     { get { return Common.GetUrlPath(SiteUrl); } }
  public string UrlTrailer   { get { return Common.GetUrlPath(TrailerUrl); } }
  public string[] LOthers    { get { return DataItem.database.GetOthers(FilmID); } }
  public string[] LActors    { get { return DataItem.database.GetActors(FilmID); } }
  public string[] LComposer  { get { return DataItem.database.GetComposers(FilmID); } }
  public string[] LDirector  { get { return DataItem.database.GetDirectors(FilmID); } }
  public string[] LScenario  { get { return DataItem.database.GetScenarios(FilmID); } }
  public string[] LProducer  { get { return DataItem.database.GetProducers(FilmID); } }
  public string[] LOperator  { get { return DataItem.database.GetOperators(FilmID); } }
  public int[] ActorIDs	     { get { return DataItem.database.GetFilmActorIDs(FilmID); } }
  public int[] OtherIDs	     { get { return DataItem.database.GetFilmOtherIDs(FilmID); } }
  public int[] ComposerIDs   { get { return DataItem.database.GetFilmComposerIDs(FilmID); } }
  public int[] DirectorIDs   { get { return DataItem.database.GetFilmDirectorIDs(FilmID); } }
  public int[] ScenarioIDs   { get { return DataItem.database.GetFilmScenarioIDs(FilmID); } }
  public int[] ProducerIDs   { get { return DataItem.database.GetFilmProducerIDs(FilmID); } }
  public int[] OperatorIDs   { get { return DataItem.database.GetFilmOperatorIDs(FilmID); } }
  /// <summary>
  /// Sets the static DataTables.ExcludeItemID to this film's FShotID before reading Shots, so that
  /// lookup runs with the frame to exclude already set. Because the value is shared static state,
  /// the two steps must stay in this order.
  /// </summary>
  public string[] EShots     { get { DataTables.ExcludeItemID = FShotID; return Shots; } }
  public int[] EShotIDs      { get { DataTables.ExcludeItemID = FShotID; return ShotIDs; } }

  public static FilmDataItem FromDataRow(System.Data.DataRow dataRow)
  {
    return (FilmDataItem)DataTables.FromDataRow(new FilmDataItem(), dataRow);
  }

  public override string ToString()	 { return Title; }
  public override object PlusTip	 { get { return Year; } }
  public override string TipPlus	 { get { return Actors; } }
  public override int ItemID	  { get { return FilmID; } }
  public override string GroupName { get { return "Films"; } }
  public override int ImageID	  { get { return CoverID; } }
  public override void Remove() { DataItem.database.RemoveMovie(FilmID); }

  /// <summary>
  /// HaveSeen and LastSeen query the database on every read. The three properties below keep one
  /// result in a local, so each of them makes a single query.
  /// </summary>
  public bool HaveSeen  { get { return LastSeen != null; } }
  public FilmSeenDataItem LastSeen    { get { return DataItem.database.LastSeenItem(FilmID); } }
  /// <summary>
  /// Without a seen entry these give 0, DateTime.MinValue or null. SeenInfo shortens the info text
  /// through ShortText with 32 and 2.
  /// </summary>
  public int LFSeenID { get { FilmSeenDataItem seen = LastSeen; return seen == null ? 0 : seen.ItemID; } }
  public DateTime SeenDate { get { FilmSeenDataItem seen = LastSeen; return seen == null ? DateTime.MinValue : seen.Date; } }
  public string SeenInfo { get { FilmSeenDataItem seen = LastSeen; return seen == null ? null : Common.ShortText(seen.Info, 32, 2); } }

  /// <summary>
  /// Succeeds only when the database accepts the file and the item then reports an image through
  /// NoImage.
  /// </summary>
  public bool SetAsCover(string filePath) {
    return DataItem.database.SetAsCover(dataRow, filePath, true) && !NoImage;
  }

  /// <summary>
  /// Tries ImportCover first. Because of the short-circuit OR, AutoAddCover runs only when that
  /// returns false.
  /// </summary>
  public bool AutoAddCover() {
    return DataItem.database.ImportCover(dataRow) ||
	   DataItem.database.AutoAddCover(dataRow, true);
  }
}
