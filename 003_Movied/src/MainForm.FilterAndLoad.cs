/*
 * Filters the film, video, person, friend, action and seen lists, opens the tables dialog, shuts
 * the program down and sets up the main form on load. Filtering runs in two phases through
 * List_FilterItems: a call with a null item and a list name runs PrepareFilterItems, which copies
 * the current filter values into static fields, and each later call tests one item against those
 * fields. QuickFilter sets quickCase for a single pass so that each item takes one quick test
 * instead of the full set. ViewTables_ShowTable sends changed table names through
 * ViewTables_ApplyChange. OnLoad builds the menus, sets readyFor and subscribes to system events;
 * Exit saves state and closes the databases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

using Microsoft.Win32;

internal partial class MainForm : MainBase {

  /// <summary>
  /// Clears listItems first so IDs from an earlier filter pass do not remain, then adds the FilmID
  /// of every entry in viewList.dataItems; an entry that is not an OpenDataItem makes the cast
  /// throw InvalidCastException.
  /// </summary>
  private static void GetFilmIDs(ArrayList listItems, ViewList viewList) { // id видео списка
    listItems.Clear(); IEnumerator dataItems = viewList.dataItems.GetEnumerator(); while (dataItems.MoveNext()) listItems.Add(((OpenDataItem)dataItems.Current).FilmID); }

#region Filter

  /// <summary>
  /// Opens the GetInFolder dialog filled with path. Only when the user confirms and the edited path
  /// passes Paths.IsValidPath is it stored in the static folder field and the "Folder" quick filter
  /// run; on cancel or an invalid path it returns false.
  /// </summary>
  public static bool QuickFolder(string path) { // быстрый фильтр по папке
    GetInFolder folderPath = (GetInFolder)GetForm("GetInFolder", ActiveForm);
    folderPath.ItemText = path; if (!folderPath.RequestValues()) return false; path = folderPath.ItemText;
    if (Paths.IsValidPath(path)) { folder = path; QuickFilter("Folder"); return true; } return false; }

  /// <summary>
  /// Runs a one-pass filter only when it fits the current state. "ToItem" needs a non-zero ID from
  /// the other side (nameID in the film list, filmID elsewhere). "SyncIn" needs GetInHistoryGroup
  /// to return more than 1. "FTypes" and "Folder" need the video list to be current. "Images"
  /// passes with no condition. Because of short-circuiting, GetInHistoryGroup is called, and
  /// overwrites both IDs, only for "SyncIn".
  /// </summary>
  private static void QuickFilter(string name) { // быстрый фильтр
    int filmID, nameID; bool filmsListUse = CurrentListIsMovie; GetCurrentIDs(out filmID, out nameID);
    if ((name == "ToItem" && (filmsListUse ? nameID : filmID) != 0) ||
      (name == "SyncIn" && GetInHistoryGroup(out filmID, out nameID) > 1) ||
        (CurrentListIsVideo && (name == "FTypes" || name == "Folder") || name == "Images")) {
      // quickCase is set before the pass and cleared right after it, so List_FilterItems takes its
      // quick branch only during this pass. FilterItems catches every exception, so the reset is
      // always reached.
      quickCase = name; ShowInfoText(Common.ForNext(Strings.GetForInfo("QFiltered"), Strings.GetForInfo("QF_" + name)));
      FilterItems("Filter", viewList.LastCases); quickCase = null; } }
    
  /// <summary>
  /// Clicks the named filter button of the list. Common.isShift carries the current flag into the
  /// click and is set back to false afterwards, even when the click throws, because the catch is
  /// empty.
  /// </summary>
  private static void FilterItems(string name, bool current = false) { // действие фильтра
    try { Common.isShift = current; listView.ShowList.ClickButton(name); } 
    catch { } Common.isShift = false; }
    
  /// <summary>
  /// A pending skipFilters request suppresses exactly one preparation: the flag is cleared and
  /// false is returned. Otherwise the group's filter table is loaded and the current FilmID and
  /// NameID are stored in it, so List_FilterItems can read them back by name. A quick pass returns
  /// true right after that. Otherwise each filter key is decoded into a static field.
  /// </summary>
  private static bool PrepareFilterItems(string name, bool quick) { // подготовка фильтра
    if (skipFilters) { skipFilters = false; return false; } filters = listView.GetFilters(name);
    int mid, mids, id; int w = GroupIndex(name); string y; bool b, d, c, m = false;
    GetCurrentIDs(out mid, out mids); filters["FilmID"] = mid; filters["NameID"] = mids;
    // A count of 2 means the table holds only the two ID entries just stored, so no user filter is
    // active; quick is false here, so false is returned and the list is left unfiltered.
    if (quick || filters.Count == 2) return quick;
    withoutLists = InFilters("RList"); withoutFlags = InFilters("RFlag"); forItemFlags = InFilters("Flags", ref inFlags); forItemLists = InFilters("Lists", ref inLists);
    // The slot for this group keeps the chosen flags and lists, or 0 when the matching "without"
    // option is on.
    forItemFlag[w] = withoutFlags ? 0 : inFlags; forItemList[w] = withoutLists ? 0 : inLists;
    reverseTags = InFilters("RTags"); reversePays = InFilters("RPays"); reverseMods = InFilters("RMods");    
    reverseMode = InFilters("RMode"); reverseRole = InFilters("RRole"); reverseSeat = InFilters("RSeat");
    syncInList = InFilters("SyncIn"); syncNoList = InFilters("SyncNo"); hasFlags = InFilters("HasFlag"); anyFlags = InFilters("AnyFlag"); viExists = InFilters("VExists"); vnExists = InFilters("NExists");
    hasUnique = InFilters("HUnique"); notUnique = InFilters("NUnique"); hasAwards = InFilters("HAwards"); notAwards = InFilters("NAwards");
    hasToImport = InFilters("ForImp"); hasToExport = InFilters("ForExp"); noForImport = InFilters("NotImp"); noForExport = InFilters("NotExp");
    itemHasStuff = InFilters("HStuff"); itemAnyStuff = InFilters("AStuff"); currentVideo = InFilters("Video"); syncWithItem = InFilters("ToItem");
    // A missing bound defaults to DateTime.MinValue or DateTime.MaxValue, so a range set on one
    // side only still gives a test on both ends.
    bool lowDate = InFilters("FromDate"); bool highDate = InFilters("TillDate"); compareDates = lowDate || highDate; fromDate = lowDate ? (DateTime)filters["FromDate"] : DateTime.MinValue;
    tillDate = highDate ? (DateTime)filters["TillDate"] : DateTime.MaxValue; filtersTypes = InFilters("Types", ref inTypes);
    compareYearF = false; string s; char t;
    // The year text is split by SetWithValues into a value and yearOperations, and each '?'
    // becomes '*' so both wildcards are handled alike. e counts date separators, a is the first
    // wildcard position and u is the larger of the two digit-run counts.
    if (compareYears = InFilters("Year")) { 
      y = SetWithValues((string)filters["Year"], withYear, out yearOperations).Replace('?', '*');
      int e = Common.CountOf(y, '.') + Common.CountOf(y, '/') + Common.CountOf(y, '-');
      int a = y.IndexOf('*');
      int u = Math.Max(Common.FromDigits(y), Common.LastDigits(y));
      b = a < 0; bool start = e == 0; bool ends = e == 2;
      // Only a plain four-digit number such as "1999", with no wildcard and no separator, is
      // compared as an integer year. Any other text falls through to building a date.
      compareYears = b && start && u == 4 && int.TryParse(y, out usedYear);
      if (!compareYears) {
        // c marks a missing year part and d a missing day part; both are recomputed below when the
        // text has two separators and a wildcard.
        c = !ends && u < 4; d = start || (!c && !ends);
        string z = DateTime.Now.Year.ToString();
        // A full date with wildcards: c is set when no separator follows the last '*', and d when
        // none comes before the first. For "15.05.*", a and l are both 6, so c is true and d is
        // false. m stays false and the '*' is replaced by the current year, giving "15.05."
        // followed by that year.
        if (!b && ends) {
          int l = y.LastIndexOf('*');
          bool g = l != a;
          char[] separators = "./-".ToCharArray();
          c = y.IndexOfAny(separators, l) < 0; d = y.LastIndexOfAny(separators, a) < 0;
          m = g ? (!d || !c) : (!d && !c); if (d || m)
            y = y.Replace('*', '1');
          if (c)
            y = y.Replace("*", z); } 
        else {
          // Without separators, today's short date string is used only to choose the separator
          // character. Then d prepends day "1" and c appends the current year, so a missing day
          // becomes 1 and a missing year becomes this year.
          s = start ? DateTime.Today.ToShortDateString() : y;
          t = Common.HasIn(s, '.') ? '.' : (Common.HasIn(s, '/') ? '/' : '-');
          if (d) y = string.Concat("1", t, y);
          if (c) y = string.Concat(y, t, z); }
        // The date test is enabled only when the built text parses to a non-empty date. The d, m
        // and c flags are kept in compareYearD, compareYearM and compareYearY.
        DateTime r = Converters.ParseDate(y);
        if (compareYearF = !Common.IsEmpty(r)) usedDate = r;
        compareYearD = d; compareYearM = m; compareYearY = c; }
      } 
      
    if (name == "Films") {
      byFilmGenres = InFilters("Genres", ref iGenres); forFilmGenre = InFilters("Genre", ref inGenre); showFilmTags = InFilters("FTags", ref inFTags); 
      // inTitle is the word filter text split into separate words, and inWords keeps the raw text
      // for the word history written at the end of the pass.
      inTitle = (withInTitles = InFilters("Words")) ? AppSettings.Separated(inWords = (string)filters["Words"]) : null;
      // The tag fallback for word search is enabled only when no tag filter is active and the
      // database reports the words among its tags.
      wordWithTags = !showFilmTags && withInTitles && AppSettings.WordsWithTags && database.HasWordsInTags(inTitle);
      isBuilt = FromInt32("Countries"); inBuild = FromInt32("Countriez"); id = FromInt32("Country");
      // A single country ID is split across two 32-bit masks. IDs 1 to 32 go into isBuilt, and IDs
      // from 33 go into inBuild less 32, so ID 40 is set as 8 in inBuild. An ID of 0 adds nothing.
      if (id != 0) { if (id <= 32) isBuilt = Common.SetFlag(isBuilt, id); if (id >= 33) inBuild = Common.SetFlag(inBuild, id - 32); }
      forCountries = isBuilt != 0; forCountriez = inBuild != 0; inWholeWords = InFilters("WWord"); premiereDate = InFilters("PDate"); 
      inUnSeenFilm = InFilters("UnSeen"); inIsSeenFilm = InFilters("IsSeen"); 
      if (compareRates = InFilters("Rate")) { 
        y = SetWithValues((string)filters["Rate"], withRate, out rateOperations);
        // Rate text that does not parse as a float becomes 0.0.
        if (!float.TryParse(y, out usedRate)) usedRate = 0.0F; userRate = InFilters("URate"); }
      // The sync filters on films compare against the film IDs currently in the video list, so
      // those IDs are gathered once here rather than for each item.
      if (syncInList || syncNoList) GetFilmIDs(listVideo, videoList); }
      
    if (name == "Video") { 
      isVideoCodec = InFilters("VideoCodec", ref iVCodec); inVideoCodec = InFilters("VideoCodecs", ref inCodec);
      inAudioCodec = InFilters("AudioCodec", ref iACodec); inTranslated = InFilters("Translated", ref iTSound);
      filtersDisks = InFilters("Disks", ref inDisks); filtersDiskz = InFilters("Diskz", ref inDiskz);
      only3DFormat = InFilters("Video3D"); only2DFormat = InFilters("Video2D"); disksVolumes = InFilters("Volumes");
      // The video side of the same sync takes its IDs from the films list.
      if (syncInList || syncNoList) GetFilmIDs(listFilms, filmsList); }

    if (name == "Himen") {
      usingCountry = InFilters("Country", ref country); inRolePerson = InFilters("InRole", ref forRole);
      forGoneItems = InFilters("IsGone"); notGoneItems = InFilters("UnGone");
      withanyMovie = InFilters("AMovie"); withoutMovie = InFilters("NMovie"); forDeathDate = InFilters("DDate"); }

    if (name == "FSeen") {
      forSeenPlace = InFilters("Place", ref inPlace);
      withanyPlace = InFilters("APlace"); withoutPlace = InFilters("NPlace");
      forFirst = InFilters("FSOnly"); onlyLast = InFilters("LSOnly");  }

    if (name == "FDone") {
      currentHuman = InFilters("Human"); }
    return true; }

  /// <summary>
  /// Called with a null item, this marks the edges of a pass. A null name ends the pass and records
  /// the searched words, but only when the word filter is the only one in the table (3 entries, or
  /// 4 with whole words). A named list starts the pass: isAdded is reset and the result of
  /// PrepareFilterItems is stored for that group. For any other item it returns whether the item
  /// passes.
  /// </summary>
  private bool List_FilterItems(object item, string name) {
    if (!IsDataReady) return false; DataItem di = (DataItem)item;
    VideoDatabase data = database;
    FilmDataItem mdi = item as FilmDataItem;
    VideoDataItem vdi = item as VideoDataItem;
    PersonDataItem hdi = item as PersonDataItem;
    string quicker = quickCase;
    if (item == null) {
      // The Caps Lock state is read once per pass and changes several tests. Import and export use
      // the CanTo values instead of the HasTo values, "Images" uses ImageIDs, and "FTypes" looks
      // for ".mkv" instead of ".avi".
      capsLock = Console.CapsLock; if (name == null) {
        if (withInTitles && !Common.IsEmpty(inWords) && (filters.Count == (inWholeWords ? 4 : 3))) {
          // The top bit of isAdded is set before the counter is passed with the words to
          // AddToList.
          if (AppSettings.WordsInShort) isAdded |= 0x80000000;
          GetFoundWords(inWholeWords).AddToList(inWords, isAdded); filmsFilter.AutoCompleteWords(inWords); }; return false; }
      isAdded = 0; return (filterItems[GroupIndex(name)] = PrepareFilterItems(name, quicker != null)); }
    int s = di.ItemID, id, ids; 
    OpenDataItem adi = item as OpenDataItem;
    // ids1 is the item's FilmID for an OpenDataItem, and 0 for any other item.
    int ids1 = adi == null ? 0 : adi.FilmID;
    id = FromInt32("FilmID");
    ids = FromInt32("NameID");
    switch (quicker) {
      case null: 
        // The list test rejects an item when its match result equals withoutLists. In other words,
        // a match is rejected in "without" mode and a non-match is rejected otherwise.
        if (forItemLists && AddFlagValue(inLists, di.Lists) == withoutLists ||
          forItemFlags && !AddFlagValue(inFlags, di.Flags, withoutFlags)) return false;
        if (NotInItem(hasUnique, notUnique, di.SiteIDs)) return false;
        if ((hasToImport || noForImport) && NotInItem(hasToImport, noForImport, capsLock ? di.CanToImport : di.HasToImport) ||
            (hasToExport || noForExport) && NotInItem(hasToExport, noForExport, capsLock ? di.CanToExport : di.HasToExport)) return false;
        if (viExists || vnExists) { if (NotInItem(viExists, vnExists, di.CanOpen)) return false; }
        switch (name) {
          case "Films":
            if (byFilmGenres && !AddFlagValue(iGenres, mdi.Genres, reverseMods)) return false;
            if (forFilmGenre && AddFlagValue(inGenre, mdi.Genres) == reverseMode) return false;
            // When either country mask is active, an item passes if at least one active mask
            // matches; it is rejected only when every active mask fails.
            if ((forCountries || forCountriez) && (!forCountries || !AddFlagValue(isBuilt, mdi.Countries, reversePays)) && 
            (!forCountriez || !AddFlagValue(inBuild, mdi.Countriez, reversePays))) return false;
            // Each comparison runs only when it is enabled. premiereDate chooses between the
            // premiere date and the added date for the range, and userRate chooses between the
            // user rating and the mean rating.
            if (compareYears && !AddComparable(usedYear, mdi.Year, yearOperations, withYear) || 
              compareDates && !AddItemValue(premiereDate ? mdi.FPremiere : mdi.IsAdded) ||
              compareYearF && !AddComparable(usedDate, mdi.FPremiere, yearOperations, withYear) ||
              compareRates && !AddComparable(usedRate, userRate ? mdi.UserRating : mdi.MeanRating, rateOperations, withRate)) return false;
            if ((syncInList || syncNoList) && NotInItem(syncInList, syncNoList, HasInList(listVideo, ids1)) ||
              (hasAwards || notAwards) && NotInItem(hasAwards, notAwards, di.HasAwards)) return false;
            int itemTags = mdi.Tags;
            // A film fails the word filter only when its title does not match and the tag fallback
            // (when enabled) also finds no words in its tags.
            if (syncWithItem && ids != 0 && !data.PersonInFilm(ids, ids1) ||
              withInTitles && !data.HasWordsInFilm(inTitle, ids1, inWholeWords) && !(wordWithTags && data.HasWordsInTags(inTitle, itemTags))) return false;
            if (showFilmTags && !AddFlagValue(inFTags, itemTags, reverseTags)) return false;    
            if (NotInItem(hasFlags, anyFlags, mdi.HasFlags) || NotInItem(inIsSeenFilm, inUnSeenFilm, mdi.Seen) || NotInItem(itemAnyStuff, itemHasStuff, mdi.NoVideo)) return false; break;
          case "Video":
            bool hvisible3D = vdi.Video3D; 
            if (only3DFormat && !hvisible3D || only2DFormat && hvisible3D) return false;
            if (compareDates && !AddItemValue(vdi.Date) || syncWithItem && !AddItemValue(id, ids1) || 
            isVideoCodec && !AddItemValue(iVCodec, vdi.VideoCodecID) || 
            inVideoCodec && !AddFlagValue(vdi.VideoCodecID, inCodec) ||
            inAudioCodec && !AddItemValue(iACodec, vdi.AudioCodecID) ||
            inTranslated && !AddItemValue(iTSound, vdi.SoundTypeID)) return false;
            if ((syncInList || syncNoList) && NotInItem(syncInList, syncNoList, HasInList(listFilms, ids1))) return false;
            // The disk filter uses the same two-mask split as countries. disksVolumes chooses the
            // volume ID or the disk type ID; values up to 32 are tested in inDisks and values from
            // 33 in inDiskz less 32. The item is rejected only when no applicable mask matches.
            if (filtersDisks || filtersDiskz) {
              int disk = disksVolumes ? vdi.VolumeID : vdi.DiskTypeID;
              if ((!filtersDisks || disk >= 33 || !AddFlagValue(disk, inDisks)) &&
              (!filtersDiskz || disk <= 32 || !AddFlagValue(disk - 32, inDiskz))) return false; }
            if (NotInItem(itemHasStuff, itemAnyStuff, vdi.Info) || NotInItem(hasFlags, anyFlags, vdi.HasFlags)) return false; break;
          case "Himen":
            // Comparing the country match with reversePays rejects matching persons in reverse
            // mode and non-matching persons otherwise.
            if (usingCountry && (country == hdi.CountryID) == reversePays || 
            compareYears && !AddComparable(usedYear, hdi.YearOfBirth, yearOperations, withYear) ||
            compareYearF && !AddComparable(usedDate, hdi.DateOfBirth, yearOperations, withYear) || 
            compareDates && !AddItemValue(forDeathDate ? hdi.DateOfDeath : hdi.DateOfBirth)) return false;
            if ((withanyMovie || withoutMovie) && NotInItem(withanyMovie, withoutMovie, data.PersonInFilm(hdi.PersonID, 0))) return false;
            // The role test passes the person's own ItemID, and it passes the film ID only when
            // the sync-with-item option is on.
            if ((inRolePerson || syncWithItem) && !data.PersonInFilm(s, syncWithItem ? id : 0, forRole, reverseRole)) return false;
            if ((hasAwards || notAwards) && NotInItem(hasAwards, notAwards, di.HasAwards)) return false;
            if (NotInItem(notGoneItems, forGoneItems, Common.IsEmpty(hdi.DateOfDeath)) || NotInItem(itemHasStuff, itemAnyStuff, hdi.Additional)) return false; break;
          case "Fimen":
            if (!data.ForFriend(s, syncWithItem ? id : 0, currentVideo ? videoID : 0, filtersTypes ? inTypes : 0, fromDate, tillDate) ||
              NotInItem(itemHasStuff, itemAnyStuff, ((FriendDataItem)item).Additional)) return false; break;
          case "FDone":
            ActionDataItem adi2 = (ActionDataItem)item; if (compareDates && !AddItemValue(adi2.Date) || syncWithItem && !AddItemValue(id, ids1) ||
              filtersTypes && !AddFlagValue(adi2.TypeID, inTypes) || currentVideo && !AddItemValue(videoID, adi2.VideoID) ||
              currentHuman && !AddItemValue(friendID, adi2.FriendID) ||
              NotInItem(itemHasStuff, itemAnyStuff, adi2.Info) || NotInItem(hasFlags, anyFlags, adi2.HasFlags)) return false; break;
          case "FSeen":
            FilmSeenDataItem fsi = (FilmSeenDataItem)item;        
            if (syncWithItem && !AddItemValue(id, ids1) || compareDates && !AddItemValue(fsi.Date) ||
              forSeenPlace && (inPlace == fsi.PlaceID) == reverseSeat || 
              (forFirst || onlyLast) && !Database.ForOnlyOne(fsi, forFirst && onlyLast ? 2 : onlyLast ? 1 : 0) ||
              NotInItem(itemHasStuff, itemAnyStuff, fsi.Info) || NotInItem(withoutPlace, withanyPlace, fsi.PlaceID == 0)) return false;
              break; }
        break;
      // The quick cases return directly, so items that pass them are not counted in isAdded.
      case "Images":
        return capsLock ? Common.ToSort(di.ImageIDs) : di.NoImage;
      case "Folder":
        string fullPath = vdi.FullPath; name = folder;
        // A rooted folder must be a prefix of the file's full path; a relative one only has to
        // appear somewhere in the path.
        return System.IO.Path.IsPathRooted(name) ? Common.HasAsPrefix(fullPath, name) : Common.HasInString(fullPath, name);
      case "SyncIn":
        return historyList.Contains(di);
      case "FTypes":
        return vdi.Extension == (capsLock ? ".mkv" : ".avi");
      // "ToItem" ties the item to the current selection in the other list: the person with the
      // film, the film with the person, a friend with the film, or, for video, an equal FilmID.
      default:
        if (CurrentListIsMovie) return data.PersonInFilm(ids, s);
        if (CurrentListIsHimen) return data.PersonInFilm(s, id);
        if (CurrentListIsFimen) return data.ForFriend(s, id, 0, 0, DateTime.MinValue, DateTime.MaxValue);
        return id == ids1; }
    // isAdded counts the items that pass the full filter in this pass.
    isAdded++; return true; }

#endregion

#region ViewTables
  /// <summary>
  /// Holding Alt suppresses everything. With Control held on the active form, the table name
  /// triggers an in-place action instead of the dialog: "Roles" always switches the role, while the
  /// list, flag and genre resets happen only without Shift. With no modifier, and for "Volumes" or
  /// "Studios" in any case, the tables dialog opens, owned by the cards form when that form is
  /// usable.
  /// </summary>
  public void ViewTables_ShowTable(string name) { 
    if (!IsDataReady || Common.IsAlt) return;
    int index;
    if (!Common.IsEmpty(name) && isActive && Common.IsControl) { if (name == "Roles") SwitchPersonInFilm(personID, himenFilter.InRole); 
      if (!Common.IsShift) {
        if (Common.InTheNames(name, "FilmLists", "VideoLists", "PersonLists"))
          ResetItemLists(showList.GetListID(0));
        if (Common.InTheNames(name, "FilmFlags", "VideoFlags"))
          ResetItemFlags(showList.CheckedID);
        if (name == "Genres") SwitchFGenre(); } }
    else if (Common.IsNone || Common.InTheNames(name, "Volumes", "Studios")) {       
      if (name == "DataSites") { ShowDataSites(); return; }
      Form cards = GetForm("CardsForm", null, false);
      TablesDataForm cv = (TablesDataForm)GetForm("TablesDataForm", Common.IsUsable(cards) ? cards : this);
      // The dialog items are refilled only when the film tags setting has changed since the last
      // opening.
      if (withFilmTags != AppSettings.WithFilmsTags) { withFilmTags = AppSettings.WithFilmsTags; cv.FillItems(); }
      bool isChecked = cv.listBox is CheckedListBox;
      bool hasNames = cv.LocalNames = AppSettings.LocalNames;
      if (isChecked) cv.Checked = AppSettings.SortedNames;
      try { 
        cv.TableName = name; cv.RequestValues(); config.LeftWidth_T = cv.dataGrid.RowHeadersWidth; }
    catch (Exception ex) { Common.ShowException(ex); }
      IList names = VideoDatabase.ViewTables; ArrayList changed = cv.changedTables;
      // When the local names setting was toggled, every table is reprocessed, not just the changed
      // ones.
      AppSettings.LocalNames = cv.LocalNames; bool hasChanged = !(hasNames == AppSettings.LocalNames);
      if (isChecked) {
        if (!hasChanged) {
          // The XOR of the old and new SortedNames masks leaves only the toggled bits, and bit
          // index i stands for names[i]. From 0b0101 to 0b0110 the XOR is 0b0011, so tables 0 and
          // 1 are added once each.
          int xChecked = AppSettings.SortedNames ^ cv.Checked;
          // послать измененные имена
          for (index = 0; index < names.Count; index++) {
            if (Common.HasBit(xChecked, index)) {
              name = (string)names[index]; if (!changed.Contains(name)) changed.Add(name); } } }
        AppSettings.SortedNames = cv.Checked; }
      ViewTables_ApplyChange(hasChanged ? names : changed, true); } }
  
  static void ViewTables_UpdateTable(string tableName) {
    database.UpdateTable(tableName); }
    
  /// <summary>
  /// With update set, names are corrected before each table is reloaded. The LineItem refresh runs
  /// only once loading has set readyFor, while the list menus are rebuilt for every name.
  /// </summary>
  static void ViewTables_ApplyChange(IList tableNames, bool update) {
    IEnumerator en = tableNames.GetEnumerator(); VideoDatabase db = Database.VDatabase;
    while (en.MoveNext()) {
      string tableName = (string)en.Current;
      if (update) {
        db.CorrectNames(tableName);
        db.UpdateTable(tableName); }
      if (readyFor) ViewTables_ApplyChange(tableName); 
      ApplyListMenuItems(tableName); } }

  static void ViewTables_ApplyChange(string tableName) {
    LineItem.ApplyChange(tableName); }
#endregion

  // EXIT

  void SessionEnding(object sender, SessionEndingEventArgs ea) {
    // EndSession is set before Exit runs, so Exit neither asks about copies nor restarts. The
    // shutdown is cancelled when Exit returns false, and EndSession then keeps Exit's result.
    Program.EndSession = true; ea.Cancel = !(Program.EndSession = Exit(true)); }
  
  public override bool Exit(bool exit, bool restart) {
    // When SetExit(true) reports false, the method returns true at once and does nothing else.
    if (!SetExit(true)) return true; 
    // A restart is only possible outside a session end, when it was asked for or Shift is held.
    bool isEnded = Program.EndSession; restart = !isEnded && (restart || Common.IsShift);
    // Adding 0 with Interlocked reads copyTasks atomically. While copies are running, a session
    // end or a refusal from the user calls SetExit(false) and the exit is abandoned.
    if (exit && Interlocked.Add(ref copyTasks, 0) != 0) {
      if (isEnded || !Common.AskFor("InCopyFiles")) return SetExit(false); } 
    Program.IsClosing = true; Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
    InputLanguages.SaveLanguages(Paths.GetInnerPath("InputLn.mvi"));
    AppSettings.SaveRatings(); InName.SavePersonNames();
    // The loop runs three times: databases 0 and 1 are closed, and file lists 0 to 2 are saved.
    for (int i = 0; i < 3; i++) {
      if (i < 2) Database.CloseDatabase(i);
      StuffList.Save(fileLists[i], GetFilesPath(i)); }
    StuffList.Save(foundParts, GetWords()); StuffList.Save(foundWhole, GetWords(true));
    Languages.SaveNewLegends();
    SavePreferences(); CloseDatabase(); FileSystem.CloseIt();  
    // Close is called only when the form is not already closing; Options are saved after it.
    MediaInfoDll.Dispose(); if (!inClosing) Close();
    Options.SetString("Z2", DateTime.Now.ToString()); Options.SaveOptions();
    // The application restarts or exits only when exit was asked for; base.Exit runs in both
    // cases.
    if (exit) { if (restart) Application.Restart(); else Application.Exit(); }
    return base.Exit(exit, restart); }
    
  protected override void OnHandleCreated(EventArgs ea) { // навешивание запуска после
    // WaitForData starts only after the base handler, once the window handle exists.
    base.OnHandleCreated(ea); 
    WaitForData(); }
  
  // LOAD
  
  protected override void OnLoad(EventArgs ea) {
    // The films, video, action and seen menus come from their lists, while the person menu and the
    // menu of listViews[3] are created here. Every menu is filled before base.OnLoad runs.
    Config c = Config.Current;
    ContextMenuEx hm = new ContextMenuEx(); himenList.ContextMenu = himenMenu = hm;
    ContextMenuEx fm; filmsMenu = fm = (ContextMenuEx)filmsList.ContextMenu;
    ContextMenuEx vm = (ContextMenuEx)videoList.ContextMenu;
    ContextMenuEx dm = (ContextMenuEx)fdoneList.ContextMenu;
    ContextMenuEx sm = (ContextMenuEx)fseenList.ContextMenu;
    fm.AddWithParent("MenuItems", "ACover");
    AddImportExport(fm); fm.AddSeparator();
    fm.AddWithParent("MenuItems", "BeSeen");
    fm.AddWithParent("MenuItems", "Person");
    fm.AddWithParent("MenuItems", "IsSeen");
    movieActors = fm.AddWithParent("MenuItems", "Actors"); // актеры
    hm.AddWithParent("ListMenu", "RemoveIt");
    hm.AddWithParent("ListMenu", "EditItem");
    hm.AddWithParent("MenuItems", "InFilm");
    if (AppSettings.PreviewInMenu) MenuItemEx.AddAndFill(hm, "MenuItems.PQView");
    AddImportExport(hm);
    AddSiteItems(hm, out himenSites, out hSitesSeparator, "PSites");
    AddLastItems(hm, out personsList, out hNamesSeparator, "Himens");
    ContextMenuEx mz;
    listViews[3].ContextMenu = mz = new ContextMenuEx();
    mz.AddWithParent("ListMenu", "RemoveIt");
    if (AppSettings.PreviewInMenu && AppSettings.FriendPreview) MenuItemEx.AddAndFill(mz, "MenuItems.FQView");
    AddListItems(fm, out movieLists, out fListsSeparator);
    AddListItems(vm, out videoLists, out vListsSeparator);
    AddListItems(hm, out himenLists, out hListsSeparator);
    AddOpenItems(fm, out movieOpens, out fOpensSeparator);
    AddOpenItems(vm, out videoOpens, out vOpensSeparator);
    AddOpenItems(hm, out himenOpens, out hOpensSeparator);
    AddOpenItems(dm, out fdoneOpens, out dOpensSeparator);
    AddOpenItems(sm, out fseenOpens, out sOpensSeparator);
    AddLastItems(fm, out movieFlags, out fFlagsSeparator, "IFlags");
    AddLastItems(vm, out videoFlags, out vFlagsSeparator, "IFlags");
    AddSiteItems(fm, out movieSites, out fSitesSeparator, "FSites");
    AddSiteItems(vm, out videoSites, out vSitesSeparator, "ISites");
    AddSiteItems(dm, out fdoneSites, out dSitesSeparator, "ISites");
    AddSiteItems(sm, out fseenSites, out sSitesSeparator, "ISites");
    MainMenuOne cm = menu = new MainMenuOne();
    CorrectMainViewMenu(cm);
    CorrectLanguageMenu(cm);
    CorrectInOptionMenu(cm);
    CorrectMainViewMenu(mainMenuV); 
    CorrectLanguageMenu(mainMenuT); 
    CorrectInOptionMenu(mainMenuT);
    // Recent actors are cleared when last-items use is turned off.
    if (!c.UseLastItems) Arrays.Clear(c.RecentActors);
    base.OnLoad(ea);
    Activate(); 
    ApplySettings(null);
    // readyFor is set only after the data is read. OnActivated and ViewTables_ApplyChange depend
    // on it.
    AfterDataReading(); readyFor = true;
    SetViewSplitPosition(); SetItemSplitPosition();
    PartLine.SetSplitPosition(0, Options.GetInt32("LeftSplitter"));
    PartLine.SetSplitPosition(1, Options.GetInt32("ViewSplitter"));
    listView.SetFreePageIndices(c.FreeIndices); // ссылки на страницы
    if (AppSettings.ShowAtBottom) listView.FreePageVisibles = c.ShowInBottom;
    LineItem.LabelClick += ViewTables_ShowTable; // click HEADER
    DataItem.RefreshUpdated += DataItem_RefreshUpdated;
    if (Program.WideScreen && (firstShown || !configOK)) SetBrowserWidth(false);
    ActivateItems(true); // отображение первого списка
    itemView.SetToRefresh(); SetReturnFocus();
    CanInTime(true); Activate(); configOK = true;
    Common.TestBounds(this);
    // SetupCards is scheduled through InTime with the value 420000.
    InTime.SetToCall(SetupCards, 420000);
    SplashForm.HideSplash(); NetworkChange.NetworkAvailabilityChanged += WebState;
    itemView.Refresh(); EndPrepare(); SetFormTitle(); EndTiming();
    // The system, file-system, settings and idle handlers are attached only at the end, so none of
    // them fires while the form is still being set up.
    GC.Collect(); SystemEvents.SessionEnding += SessionEnding; 
    FileSystem.IsChanged += FileSystem_Changed;
    AppConfig.HasChanged += ApplySettings;
    Application.Idle += Application_Idle;
    InTime.SetToCall(Activate, 2000); 
    // The form is shown only after every step above has run.
    AllowDrop = true; Visible = true;
    }
    
  protected override void OnActivated(EventArgs ea) {
    // Before readyFor is set, each activation hides the form again, and OnLoad shows it at the
    // end. Afterwards, activation resets the key-state flags and the cursor.
    if (readyFor) { showCopied = Common.GetInTime(3000); if (itemView.ContainsFocus) SetReturnFocus(); Cursor.Current = Cursors.Default; altPlus = false; keyPlus = false; } else Visible = false; 
    base.OnActivated(ea); showCurrent = initiated; CanInTime(readyFor);
    }
    
  /// <summary>
  /// isActive and InTime.stopInTime are updated together under the InTime.Sync lock. stopInTime
  /// becomes 1 when the form is active and in its normal state, and 2 otherwise.
  /// </summary>
  void CanInTime(bool active) {
    Monitor.Enter(InTime.Sync); bool active1 = active && Common.IsNormal(this); isActive = active1;
    InTime.stopInTime = active1 ? 1 : 2; Monitor.Exit(InTime.Sync); }
    
  /// <summary>
  /// Returns null when nothing was dropped, when the drag started in a ViewList, or when the first
  /// path has no known file type; only the first path is checked.
  /// </summary>
  private static string[] DroppedPaths(DragEventArgs ea) { string[] ss = Common.DroppedPaths(ea);
    if (ss == null || ViewList.inDragFrom || Local.GetFileTypeIndex(ss[0]) < 0) return null; return ss; }
    
  protected override void OnDragOver(DragEventArgs ea) { 
    base.OnDragOver(ea); 
    if (DroppedPaths(ea) != null) ea.Effect = DragDropEffects.Copy; }
    
  /// <summary>
  /// Before the dropped paths are stored in importPaths, each open form other than the main one is
  /// closed, and the code waits 500 ms if any of them closed.
  /// </summary>
  protected override void OnDragDrop(DragEventArgs ea) {
    base.OnDragDrop(ea); string[] ss = DroppedPaths(ea);
    if (!Common.IsEmpty(ss)) {
      IEnumerator en = ForForms(); bool hasClosed = false; while (en.MoveNext()) {
        BaseForm h = (BaseForm)en.Current; if (!h.IsMainForm && CloseForm(h)) hasClosed = true; } LetForms();
      if (hasClosed) Thread.Sleep(500); Activate();
      importPaths = ss; } }

  /// <summary>
  /// Selects by the processed file name in the video list, the films list or both. When the video
  /// selection changes, the video list is activated. When video was not requested, the films list
  /// is activated. When video was requested and its selection stayed the same, no list is
  /// activated.
  /// </summary>
  string ActivateItem(string path, bool video, bool films) { ViewList v = videoList;
    // выбор по имени файла
    ListViewItem li = v.SelectedItem; string name = InName.ProceedName(System.IO.Path.GetFileNameWithoutExtension(path));
    if (video) v.SelectedName = name; 
    if (films) filmsList.SelectedName = name;  
    bool hasChanged = !ReferenceEquals(li, v.SelectedItem);
    if (!video || hasChanged) ActivateItems(hasChanged ? "Video" : "Films");
    return name; } // выбор элемента по пути
  }
