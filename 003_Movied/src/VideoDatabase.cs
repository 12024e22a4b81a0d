using System;
using System.IO;
using System.Data;
using System.Text;
using System.Drawing;
using System.Globalization;
using System.Collections;
using System.Collections.Specialized;

// The main database class

class VideoDatabase : DataTables, IDisposable {

    /// <summary>
    /// Exposes the DataSet built in the constructor and filled by the AccessDatabase; every table
    /// lookup in this class goes through it.
    /// </summary>
    public DataSet DataSet { get { return database.dataSet; } }

    /// <summary>
    /// Switches notification to Current and to the AccessDatabase together, so row changes are
    /// reported to listeners only while it is true. ProceedDatabase and Close turn it off around
    /// bulk work, and Open turns it on for the working database.
    /// </summary>
    public bool NotifyCurrent { set { Current.CanCallItems = database.NotifyCurrent = value; } }

    // All tables used in database
    private static readonly string[] Tables = { "Roles", "Genres", "Studios", "Sources", "Countries", "FilmLists",
      "FilmFlags", "DiskTypes", "PersonLists", "ActionTypes", "SeenPlaces", "PhotoPlaces", "AudioCodecs",
      "VideoCodecs", "SoundTypes", "MediaTypes", "MediaFlags", "VideoFlags", "VideoLists", "Languages", "Covers",
      "FShots", "Photos", "DataSites", "Volumes", "Folders", "Paths", "FilmMade", "FPhotos", "PPhotos", "PRoles", "Films",
      "Persons", "Friends", "Video", "Media", "Actions", "FilmSeen", "Tags", "DBInfo" };

    // Tables where user can add entries
    public static readonly string[] ViewTables = { "Tags", "Roles", "Genres", "Studios", "Sources", "Countries",
      "FilmLists", "FilmFlags", "VideoLists", "VideoFlags", "Volumes", "ActionTypes", "SeenPlaces", "PhotoPlaces",
      "AudioCodecs", "VideoCodecs", "PersonLists", "SoundTypes", "MediaTypes", "MediaFlags", "Languages", "DiskTypes" };

    // Tables where user cannot add entries
    public static readonly string[] ConstTables = { "Roles", "Volumes" };

    // For which tables should call FillSchema
    private static readonly string[] ListTables = {
      "DataSites", "FilmMade", "Persons", "Films", "PRoles", "PPhotos" };

    // List these tables too...
    private static readonly string[] PlusTables = { "Volumes", "Folders", "Paths", "Video", "Media",
      "Actions", "FilmSeen", "Friends", "FPhotos" };

    // Image columns for item tables
    private static readonly string[] ItemTables = { "Covers", "FShots", "Photos" };
    /// <summary>
    /// Parallel to ItemTables: entry i lists the columns read for table i at Open and selected
    /// again by UpdateItemTable. None of the lists names the Image column, whose bytes
    /// GetImageBytes fetches one row at a time.
    /// </summary>
    private static readonly string[][] ItemColumns = {
      new string[] { "CoverID", "FilmID", "FileSize", "FileCode" },
      new string[] { "FShotID", "FilmID", "FileSize", "FileCode" },
      new string[] { "PhotoID", "PlaceID", "Date", "Info", "FileSize", "FileCode" } };

    // Copy of tables used in database
    private static readonly string[] tableShort = { "Movie", "Video", "Media", "Himen", "Fimen", "FDone", "FSeen", "FMade", "Sites" };
    /// <summary>
    /// Parallel to tableShort, so MapTableName turns "Himen" into "Persons" or "FDone" into
    /// "Actions". NewDataItem also indexes its type array by position in this list, so the three
    /// lists must keep the same order.
    /// </summary>
    private static readonly string[] tableNames = { "Films", "Video", "Media", "Persons", "Friends", "Actions", "FilmSeen", "Studios", "DataSites" };

    // Role columns within the Films table
    public static readonly string[] ColumnNames = { "Studio", "Actors", "Composer", "Director", "Scenario", "Producer", "Operator", "Others" };

    // Object where we store data
    private AccessDatabase database;

    // Working database is open
    public bool WorkingDatabase;

    // Current database enabled
    private static VideoDatabase working;

    // Stuff to get and set of import/export database
    private static string[] HimenStuff_Images = Common.GetArray("PPhotos");
    /// <summary>
    /// Image link tables in the order of the null entries in FilmsStuff (Covers, then FShots);
    /// HimenStuff_Images covers the single null entry in HimenStuff. SetItemData consumes them in
    /// that order.
    /// </summary>
    private static string[] FilmsStuff_Images = Common.GetArray("Covers", "FShots");
    /// <summary>
    /// Default selections parallel to FilmsNames, 14 entries each; entry i tells IsToGetSetData
    /// whether FilmsNames[i] may be copied. The next array does the same for the 13 HimenNames.
    /// </summary>
    public static bool[] DefaultFilmsBools = { false, true, true, true, true, false, true, false, true, true, false, true, false, true };
    public static bool[] DefaultHimenBools = { true, true, true, true, true, true, true, false, true, true, true, true, true };
    /// <summary>
    /// Data names the user can switch on or off for import and export. A data name not found here
    /// is always copied, which is how Year or Original bypass the selection.
    /// </summary>
    public static readonly string[] FilmsNames = { "Tags", "Genres", "Scenario", "Operator", "Producer", "Covers", "Cover",
      "FShots", "FShot", "Lists", "Flags", "Others", "IsAdded", "InSite" };
    /// <summary>
    /// Person counterpart of FilmsNames; "Photos" is the data name GetDataMask derives for all
    /// photos of a person and "Photo" the one for the main PhotoID column.
    /// </summary>
    public static readonly string[] HimenNames = { "LocalName", "BirthPlace", "DateOfBirth", "DateOfDeath", "Filmography",
      "Biography", "Country", "Photos", "Photo", "Lists", "SiteUrl", "Additional", "InSite" };
    /// <summary>
    /// Column order that defines bit numbers for ItemData.HasStuff and the data masks: entry i is
    /// bit i, so only the first 32 entries have bits. A null entry stands for all images of the ID
    /// column that follows it (index 23 before CoverID at 24, index 25 before FShotID at 26).
    /// Entries from index 32 on, UserRating through Studio, are decided per row in GetSetItemData
    /// instead of by mask.
    /// </summary>
    private static readonly string[] FilmsStuff = {
      "Year", "Original", "Alternative", "LocalTitle", "Tags", "Lists",
      "Flags", "Genres", "Countries", "Plus", "Info", "Short", "Others",
      "Actors", "Scenario", "Operator", "Director", "Producer", "Composer",
      "Premiere", "LocalDate", "Production", "TotalMoney", null, "CoverID", null,
      "FShotID", "SiteUrl", "IsAdded", "InSite", "TrailerUrl", "MeanRating", "UserRating",
      "LocalMoney", "DVDRelease", "BRDRelease", "DVDIssue", "BRDIssue", "Studio" };

    /// <summary>
    /// Person column order for HasStuff bits; the null at index 10 stands for all photos of the
    /// PhotoID column at index 11. With 16 entries every column has a bit.
    /// </summary>
    private static readonly string[] HimenStuff = {
      "FirstName", "LastName", "Alternative", "LocalName", "Filmography", "Biography",
      "BirthPlace", "DateOfBirth", "DateOfDeath", "CountryID", null,
      "PhotoID", "SiteUrl", "Additional", "InSite", "Lists" };

    /// <summary>
    /// Read through GetThatDatabase: when set, genre, country and dictionary IDs are translated by
    /// name through each side's dictionaries instead of being copied as raw numbers.
    /// </summary>
    public bool TrueItems;
    /// <summary>
    /// MakeHimen and MakeFilms choose which tables ProceedDatabase walks; MakeHimen also makes
    /// GetSetItemData copy role columns as raw text instead of filtering them to persons that
    /// already exist.
    /// </summary>
    public bool MakeHimen;
    public bool MakeFilms;
    /// <summary>
    /// FilmsOnly and HimenOnly restrict an exchange to records that already have a match on the
    /// other side (see OnlyExisting).
    /// </summary>
    public bool FilmsOnly;
    public bool HimenOnly;
    /// <summary>
    /// AutoFilms and AutoHimen make AddTheFilm and AddNewPerson run AutoImport right after a new
    /// row is created.
    /// </summary>
    public bool AutoFilms;
    public bool AutoHimen;
    /// <summary>
    /// Bit masks over FilmsStuff and HimenStuff telling which columns may move. A FilmsMask of 0 on
    /// the other instance makes GetThatDatabase fall back to the calling instance's own settings.
    /// </summary>
    public int FilmsMask;
    public int HimenMask;
    public bool[] FilmsBools;
    public bool[] HimenBools;
    /// <summary>
    /// Lazily built ItemData lists for Films and Persons, sorted by row ID; Close drops them, and
    /// NewTargetData, AddTheFilm and AddNewPerson append to them only once they exist.
    /// </summary>
    private ArrayList movieItemsList;
    private ArrayList himenItemsList;
    /// <summary>
    /// Counterparts set by SetImportExport; CanToGetSet refuses a direction whose database is null.
    /// </summary>
    private VideoDatabase importDatabase;
    private VideoDatabase exportDatabase;

    // Column indexes
    private int volumeIndex, letterIndex, folderIndex, parentIndex, diskCodeIndex, diskTypeSet, fileNameIndex, folderIDIndex;
    /// <summary>
    /// Positions of the three title columns in Films, cached by FillNewColumns and used by every
    /// title getter.
    /// </summary>
    private int localIndex, originalIndex, alternativeIndex;
    /// <summary>
    /// Static column positions in Persons and PRoles, set only when the working database reads its
    /// tables, so every instance, import and export ones included, reads person and role rows with
    /// the working database's layout.
    /// </summary>
    private static int personFirstName, personLastName, personRoleIndex, personSelfIndex, personInfoIndex, personFilmIndex;

    // Volumes and drives of the last set and got paths
    private int setVolumeID;
    /// <summary>
    /// Results of the last BuildFolder call: the volume ID, disk type, volume name and drive code
    /// of the root a folder chain ended on. TheSameFolder, SetDataFolders, GetWorkingPath and
    /// CorrectMediaPath read them right after a GetFolder or GetPath call, so those calls must stay
    /// in order.
    /// </summary>
    internal int getVolumeID;
    internal int getDiskType;
    /// <summary>
    /// setDriveCode, setVolumeName and setVolumeID hold the volume last resolved by SetVolume from
    /// a real path; comparing them with the get* fields tells whether a stored folder lies on the
    /// same volume.
    /// </summary>
    internal string setDriveCode;
    internal string getDriveCode;
    internal string setVolumeName;
    internal string getVolumeName;

    /// <summary>
    /// Summary of one Films or Persons row used to pair records between two databases: three names,
    /// a code (the film year or a packed birth date), and HasStuff, a bit mask over FilmsStuff or
    /// HimenStuff marking which columns hold data. Equals drives ArrayList.IndexOf in FindItemData,
    /// BetterNext chooses between several matches, HasToGetSet and ToGetSet compare masks to find
    /// what must move, and CompareTo sorts lists by row ID.
    /// </summary>
    class ItemData : IComparable {
        public int ItemID,HasStuff;
        public DataRow DataRow;
        public string ItemName,NextName,FirdName;
        public int ItemCode;
        public bool ForFilms;
        /// <summary>
        /// Static switch read by Equals: false compares ItemName and NextName, true compares
        /// FirdName. FindItemData sets it around each search and resets it to false afterwards.
        /// </summary>
        public static bool LookInLocal;
        public ItemData(DataRow dataRow, int itemCode,
          string itemName, string nextName, string firdName)
        {
            ItemCode = itemCode;
            ItemName = itemName;
            NextName = nextName;
            FirdName = firdName;
            ItemID = GetItemID(DataRow = dataRow);
            // 14 sets bits 1 to 3 and 15 sets bits 0 to 3, which in FilmsStuff and HimenStuff are
            // the name columns. SetItemData overwrites this with the real per-column mask, but an
            // item made by NewTargetData keeps it, so a new target starts as having its names.
            HasStuff = (ForFilms = IsForFilms(dataRow)) ? 14 : 15;
            AutoClear();
        }
        /// <summary>
        /// Shallow copy sharing DataRow, so GetSetData can narrow HasStuff on the clone without
        /// touching the cached list entry.
        /// </summary>
        public ItemData Clone() { return (ItemData)MemberwiseClone(); }
        /// <summary>
        /// Common.RemoveEmptyChars is a static flag read during TheSameName; it is turned on only
        /// for films and reset to false afterwards, so person names always compare with it off.
        /// </summary>
        public bool SameNames(string source, string target) {
            Common.RemoveEmptyChars = ForFilms;
            bool result = TheSameName(source, target);
            Common.RemoveEmptyChars = false;
            return result;
        }
        /// <summary>
        /// Returns true when next fits this item better than prev. Example: this year 1999, prev
        /// 2001, next 1999; the codes differ and nextCode equals thisCode, so true. With equal or
        /// all-zero codes the decision falls to exact ItemName equality, then NextName, then
        /// FirdName; if still tied, an item without a code prefers the candidate with the larger
        /// code.
        /// </summary>
        public bool BetterNext(ItemData prev, ItemData next) {
            // In Existing film names selected by an index so if item
            // has not found by ID need to use this:
            int thisCode = ItemCode, prevCode = prev.ItemCode,
                nextCode = next.ItemCode;
            // The code decides only when this item has one and the candidates' codes differ; a
            // candidate whose code equals this one wins, otherwise the names decide.
            if (thisCode != 0 && nextCode != prevCode) {
                if (prevCode != 0 || nextCode != 0) {
                    if (prevCode == thisCode) return false;
                    if (nextCode == thisCode) return true;
                }
            }
            bool b = next.ItemName == ItemName, a = prev.ItemName == ItemName;
            if (a && !b) return false;
            if (b && !a) return true;
            b = next.NextName == NextName; a = prev.NextName == NextName;
            if (a && !b) return false;
            if (b && !a) return true;
            b = next.FirdName == FirdName; a = prev.FirdName == FirdName;
            if (a && !b) return false;
            if (b && !a) return true;
            return thisCode == 0 && nextCode > prevCode;
        }
        /// <summary>
        /// Drops name bits that duplicate another name, so a repeated title is not counted as data
        /// to transfer. Equal main and local names clear bits 1 and 3 for films or bit 3 for
        /// persons; an alternative equal to the main or the local name clears bit 2.
        /// </summary>
        public void AutoClear() {
            if (SameNames(ItemName, FirdName))
              HasStuff &= ~(ForFilms ? 1 << 1 | 1 << 3 : 1 << 3);
            if (SameNames(ItemName, NextName) ||
                SameNames(NextName, FirdName)) HasStuff &= ~(1 << 2);
        }
        /// <summary>
        /// Two items with different nonzero codes never match; when either code is 0 the names
        /// alone decide. The object passed in is assumed to be an ItemData.
        /// </summary>
        public override bool Equals(object obj) {
            var that = obj as ItemData;
            int thisCode = ItemCode, thatCode = that.ItemCode;
            if (thisCode != 0 && thatCode != 0 && thisCode != thatCode) return false; // All Items'IDs first
            // Main-name pass: any pairing of ItemName and NextName across the two items counts as
            // a match.
            if (!LookInLocal)
              return SameNames(ItemName, that.ItemName) ||
                SameNames(NextName, that.NextName) || SameNames(NextName, that.ItemName) ||
                SameNames(ItemName, that.NextName);
            // Local-name pass: FirdName against the other item's three names, plus ItemName
            // against the other's FirdName.
            return SameNames(FirdName, that.FirdName) ||
          SameNames(FirdName, that.ItemName) ||
          SameNames(FirdName, that.NextName) ||
          SameNames(ItemName, that.FirdName);
        }
        /// <summary>
        /// Object.Equals ends in the override above, so == compares by names and codes, not by
        /// reference.
        /// </summary>
        public static bool operator ==(ItemData item1, ItemData item2) { return Equals(item1, item2); }
        public static bool operator !=(ItemData item1, ItemData item2) { return !(item1 == item2); }

        /// <summary>
        /// Orders the pair by direction: on import the other item is the source, on export this one
        /// is.
        /// </summary>
        public bool HasToGetSet(bool import, ItemData that, int dataMask) {
            return HasToGetSet(import ? that : this, import ? this : that, dataMask);
        }
        public static bool HasToGetSet(ItemData source, ItemData target, int dataMask) {
            return ToGetSet(source, target, dataMask) != 0;
        }
        /// <summary>
        /// Bits the source has, the target lacks and the mask allows. Example: source 1011, target
        /// 0010, mask 1111 gives 1001.
        /// </summary>
        public static int ToGetSet(ItemData source, ItemData target, int dataMask) {
            return source.HasStuff & ~target.HasStuff & dataMask;
        }
        /// <summary>
        /// Indexes past 31 have no bit in a 32-bit mask, so they always pass here and are filtered
        /// by column content in GetSetItemData.
        /// </summary>
        public static bool IsToMove(int moveStuff, int index) {
            return index > 31 || Common.HasBit(moveStuff, index);
        }
        /// <summary>
        /// Sorting by ItemID keeps the cached lists in row-ID order.
        /// </summary>
        public int CompareTo(object that) { return ItemID - ((ItemData)that).ItemID; }
    }

    /// <summary>
    /// Sorted lists of known video and media folders, filled by SetDataFolders and AddFolderPath
    /// and searched when a stored file path no longer resolves.
    /// </summary>
    private StringCollection videoFolders = new StringCollection();
    private StringCollection mediaFolders = new StringCollection();
    /// <summary>
    /// When true GetWorkingPath also checks the playing folder; ChangeVideoNames and
    /// CorrectMediaPaths change it for their run and set it back to true.
    /// </summary>
    private bool lookInPlayingFolder = true;
    /// <summary>
    /// When false, AddImage skips its search for an identical stored image; ProceedDatabase turns
    /// it off during an exchange.
    /// </summary>
    private bool FindTheImage = true;

    /// <summary>
    /// FilmIsAdded is set by AddTheFilm once it creates a row; AddSameTitle makes AddTheFilm skip
    /// its FindFilm duplicate check.
    /// </summary>
    public bool FilmIsAdded = false;
    public bool AddSameTitle = false;
    /// <summary>
    /// Read and reset by ImageIsLarge; SetAsCover sets it to choose whether an oversized image
    /// shows a message.
    /// </summary>
    public static bool ShowImageIsLarge = false;

    /// <summary>
    /// Per-table ID-to-name dictionaries created on demand by GetDictionary and filled by
    /// UpdateDictionary.
    /// </summary>
    private ListDictionary dictionaries = new ListDictionary();
    /// <summary>
    /// Four parallel lists with one entry per data site of distinct full path, always added to
    /// together by AddDataSitePath.
    /// </summary>
    public StringCollection DataSitePaths = new StringCollection();
    public StringCollection DataSiteNames = new StringCollection();
    public StringCollection DataSiteShows = new StringCollection();
    public StringCollection DataSiteShown = new StringCollection();
    /// <summary>
    /// Cache of InSiteIDItem lists keyed by table initial and item ID, such as "F12"; cleared
    /// whenever the site list changes.
    /// </summary>
    private ListDictionary listLists = new ListDictionary();
    /// <summary>
    /// Cache of GetPersonFilms results per person ID; an entry is dropped whenever that person's
    /// roles change.
    /// </summary>
    private ListDictionary filmItems = new ListDictionary();
    /// <summary>
    /// Cached DataItem lists per table name, rebuilt by GetDataItems when their size no longer
    /// matches the table.
    /// </summary>
    private ListDictionary itemLists = new ListDictionary();

    /// <summary>
    /// Creates one empty DataTable per entry of Tables so every name is addressable before Open
    /// reads any data, and hooks ShowUpdated to run after each table write.
    /// </summary>
    public VideoDatabase() {
        database = new AccessDatabase();
        DataSet dataSet = database.dataSet = new DataSet("Movied");
        database.ShowUpdated += ShowUpdated;

        foreach (string tableName in Tables) dataSet.Tables.Add(tableName);
    }

    public DataTable GetDataTable(string tableName) {
        return DataSet.Tables[tableName];
    }

    public IEnumerator GetEnumerator(string tableName) {
        return GetEnumerator(GetDataTable(tableName));
    }

    public int IndexInTable(string tableName, string fieldName) {
        return IndexInTable(GetDataTable(tableName), fieldName);
    }

    public DataColumn GetDataColumn(string tableName, string columnName) {
        return GetDataTable(tableName).Columns[columnName];
    }

    public DateTime GetDateTime(string tableName, string fieldName, int itemID) {
        return GetDateTime(GetDataRow(tableName, itemID), fieldName);
    }

    public string GetString(string tableName, string fieldName, int itemID) {
        return GetString(GetDataRow(tableName, itemID), fieldName);
    }

    public string GetString(string tableName, int fieldIndex, int itemID) {
        return GetString(GetDataRow(tableName, itemID), fieldIndex);
    }

    public int GetInt32(string tableName, string fieldName, int itemID) {
        return GetInt32(GetDataRow(tableName, itemID), fieldName);
    }

    public DataRow GetDataRow(string tableName, int itemID) {
        return GetDataRow(GetDataTable(tableName), itemID);
    }

    public DataRow GetDataRow(string tableName, int fieldIndex, string item) {
        return GetDataRow(GetDataTable(tableName), fieldIndex, item);
    }

    public ArrayList GetDataRows(string tableName, int itemID) {
        return GetDataRows(tableName, 0, itemID);
    }

    public ArrayList GetDataRows(string tableName, string fieldName, int item) {
        return GetDataRows(tableName, IndexInTable(tableName, fieldName), item);
    }

    public ArrayList GetDataRows(string tableName, int fieldIndex, int item) { // Yes, int as FilmID 0 means All
        return GetDataRows(GetDataTable(tableName), fieldIndex, item, true);
    }

    /// <summary>
    /// Passing false makes the base method collect row IDs instead of rows; they are sorted before
    /// ToArrayIDs turns them into an array.
    /// </summary>
    public int[] GetItemIDs(string tableName, int fieldIndex, int itemID) {
        ArrayList items = GetDataRows(GetDataTable(tableName), fieldIndex, itemID, false);
        items.Sort();
        return ToArrayIDs(items);
    }

    /// <summary>
    /// IDs of every row with a nonzero ID, ascending; RemoveDirtyParts uses these as the owners
    /// whose linked rows stay.
    /// </summary>
    public ArrayList GetItemIDs(string tableName) {
        ArrayList items = new ArrayList();
        IEnumerator enumerator = GetEnumerator(tableName);
        while (enumerator.MoveNext()) {
            int itemID = GetItemID((DataRow)enumerator.Current);
            if (itemID != 0) items.Add(itemID);
        }
        Common.Dispose(enumerator);
        items.Sort();
        return items;
    }

    public void RemoveDataRow(string tableName, int itemID) {
        DeleteDataRow(GetDataRow(tableName, itemID));
    }

    /// <summary>
    /// Writes one int column, doing nothing when the row is missing. A Video change is written at
    /// once only while the grouped video list exists; other changes are left for a later write.
    /// </summary>
    public void SetTableValue(string tableName, int itemID,
        string valueName, int itemValue) {

        DataRow dataRow = GetDataRow(tableName, itemID);
        if (dataRow != null) {

            dataRow[valueName] = itemValue;
            if (VideoPlusIsSet && tableName == "Video") UpdateTable(tableName);
        }
    }

    private DataRow NewDataRow(string tableName) {
        return GetDataTable(tableName).NewRow();
    }

    /// <summary>
    /// While true, UpdateTable(name) does nothing and UpdateTables skips name correction and
    /// writing; exchanges and role edits set it to batch many row changes into one final write.
    /// </summary>
    public bool SuspendUpdate;

    /// <summary>
    /// Returns 0 without writing while suspended; otherwise maps short names such as "Movie" to
    /// real table names before writing.
    /// </summary>
    public int UpdateTable(string tableName) {
        return SuspendUpdate ? 0 : database.UpdateTable(MapTableName(tableName));
    }

    // Dirty code start

    public int UpdateTable(string tableName, DataRow dataRow) {
        // Writes even while SuspendUpdate is set and without mapping the name; callers take the
        // returned ID as the new row's key.
        database.UpdateTable(tableName);
        return GetItemID(dataRow);
    }

    // Dirty code finish

    public int UpdateDataRow(string tableName, DataRow dataRow) {
        return UpdateDataRow(tableName, dataRow, true);
    }

    /// <summary>
    /// Adds the row to its DataTable. With update false it is not written and 0 comes back, so
    /// callers passing !SuspendUpdate get no ID while suspended and rely on the final UpdateTables.
    /// </summary>
    public int UpdateDataRow(string tableName, DataRow dataRow, bool update) {
        GetDataTable(tableName).Rows.Add(dataRow);
        return update ? UpdateTable(tableName, dataRow) : 0;
    }

    /// <summary>
    /// Runs a full import (this receives from that) or export (that receives from this). Persons
    /// are handled before films; if copying films created persons through their role columns, those
    /// are counted as added and a second Persons pass fills their data. Updates, image
    /// deduplication and notifications stay off until the end, when everything is written at once.
    /// </summary>
    public void ProceedDatabase(bool import, VideoDatabase that,
        ref int changedFilms, ref int addedFilms,
        ref int changedHimen, ref int addedHimen)
    {
        // The receiving side, whose writes are suspended and whose AddImage skips the duplicate
        // search for the whole run.
        VideoDatabase thisDatabase = import ? this : that;
        thisDatabase.SuspendUpdate = true;
        thisDatabase.FindTheImage = false;
        NotifyCurrent = false;

        // Builds the site ID map so InSite values can be renumbered for the receiving database.
        SetConvertSites(that, import);

        if (that.MakeHimen) {
            ProceedHimenData(import, that, ref changedHimen, ref addedHimen);
        }
        if (that.MakeFilms) {
            // Counting Persons rows before and after the film pass is how this method learns that
            // role columns created persons.
            DataTable dataTable = thisDatabase.GetDataTable("Persons");
            int rowsCount = RowsCount(dataTable);
            if (ProceedItemsData(import, "Films", that,
                MovieItemsList, that.MovieItemsList, ref changedFilms, ref addedFilms)) {

                // Still suspended, UpdateTables only runs SetFromFilms, which turns the copied
                // role texts into PRoles rows and creates missing persons, so the count below
                // includes them.
                thisDatabase.UpdateTables();
                int newRowsCount = RowsCount(dataTable);
                if (newRowsCount > rowsCount) {
                    // Dirty code start
                    addedHimen += newRowsCount - rowsCount;
                    // Dropping the cached Persons DataItem list makes GetDataItems rebuild it with
                    // the new rows.
                    if (import) itemLists.Remove("Persons");
                    int newAdded = 0, newChanged = 0;
                    ProceedHimenData(import, that, ref newAdded, ref newChanged);
                    // Dirty code finish
                }
            }
        }

        // Restored before the final UpdateTables, which would otherwise skip writing.
        thisDatabase.SuspendUpdate = false;
        thisDatabase.FindTheImage = true;

        NotifyCurrent = true;
        thisDatabase.UpdateTables();
    }

    private bool ProceedHimenData(bool import, VideoDatabase that,
            ref int changed, ref int added) {

        return ProceedItemsData(import, "Persons", that,
            HimenItemsList, that.HimenItemsList, ref changed, ref added);
    }

    /// <summary>
    /// For each source item finds its match in the target list. A match with nothing to transfer is
    /// skipped; a missing match is created unless only existing records may change. The added and
    /// changed counters belong to the caller, and progress shows each time either crosses a
    /// multiple of ten. Returns whether anything was added or changed.
    /// </summary>
    private bool ProceedItemsData(bool import, string mainTable, VideoDatabase that,
        ArrayList thisItems, ArrayList thatItems, ref int changed, ref int added) {

        ArrayList sourceList, targetList; ItemData availData;

        bool modify = false, forFilms = mainTable == "Films";
        // Remainders of the running totals, so progress shows at the same points across several
        // calls: starting from added = 7, three more additions reach 10 and show.
        int addedInShowed = added % 10, changedInShowed = changed % 10;

        VideoDatabase thisDatabase;

        if (import) {
            sourceList = thatItems;
            targetList = thisItems;
            thisDatabase = this;
        } else {
            sourceList = thisItems;
            targetList = thatItems;
            thisDatabase = that;
        }

        // With only-existing mode and an empty target nothing can match, so the method ends at
        // once.
        bool onlyExisting = OnlyExisting(that, forFilms);
        bool emptyTargetList = Common.IsEmpty(targetList);

        if (emptyTargetList) {
            if (onlyExisting) return false; // There is nothing to do here...
        }

        // Dirty code start

        int dataMask = GetDataMask(that, forFilms);

        // The mask of copyable columns comes from the other instance's settings or, when its
        // FilmsMask is 0, from this one's.
        foreach (ItemData sourceItem in sourceList) {

            // FindItemData tries main names first and local names second.
            int availIndex = emptyTargetList ? -1 : FindItemData(targetList, sourceItem);
            bool exists = availIndex >= 0;

            if (exists) {
                availData = (ItemData)targetList[availIndex];
                // A match counts only if the source holds some allowed column the target lacks.
                if (!ItemData.HasToGetSet(sourceItem, availData, dataMask)) continue;
            }
            else {
                if (onlyExisting) continue;

                // A new target row is created from the source names and counted as added even if
                // no further column gets copied.
                availData = NewTargetData(thisDatabase, sourceItem);
                modify = true;
                ++added;
                addedInShowed++;
            }
            // Update is false, so GetSetItemData leaves writing to the caller; only existing
            // records count as changed.
            if (GetSetItemData(import, that, sourceItem, availData, false)) {
                if (exists) {
                    modify = true;
                    ++changed; changedInShowed++;
                }
            }
            // After showing, the counters restart from the totals' remainders.
            if (addedInShowed == 10 || changedInShowed == 10) {
                addedInShowed = added % 10;
                changedInShowed = changed % 10;
                MainBase.ShowInfoText(MainForm.AddedAndChanged(mainTable, added, changed));
            }
        }
        // An import that changed anything also drops the cached DataItem list for the table so it
        // is rebuilt from the new rows.
        MainBase.ShowInfoText(MainForm.AddedAndChanged(mainTable, added, changed));

        // Dirty code finish

        if (modify) if (import) itemLists.Remove(mainTable);
        return modify;
    }

    /// <summary>
    /// Strips a trailing "ID": "CoverID" becomes "Cover", while "Genres" stays as is.
    /// </summary>
    public static string GetDataName(string fieldName) {
        // Assuming we are in dictionary able to remove 'ID' postfix
        return fieldName.EndsWith("ID") ? Common.Substring(fieldName, fieldName.Length - 2) : fieldName;
    }

    // The table name getter
    public static string GetTableName(string fieldName) {
        // Builds a plural table name from a field name: "CoverID" gives "Cover" and then "Covers";
        // a name ending in "y" gets "ies" appended to Common.PrevString of it.
        string dataName = GetDataName(fieldName);
        return dataName.EndsWith("y") ? Common.PrevString(dataName) + "ies" : dataName + "s";
    }

    // Convert an array of bools into the 32-bit integer,
    // taking only names with IDs as int in the Stuff arrays
    public static int GetDataMask(bool[] bools, bool forFilms) {
        // Bit i is set when entry i of the Stuff array is allowed by the bools. For a null entry
        // the table name of the next column is checked, so FilmsStuff[23] tests "Covers"
        // (FilmsNames[5], default false) while FilmsStuff[24] "CoverID" tests "Cover" (index 6,
        // default true). Names missing from FilmsNames, such as "Year", are always allowed.
        string[] items = forFilms ? FilmsStuff : HimenStuff;
        int dataMask = 0;
        // Only 32 bits fit; film columns past index 31 are decided per row instead.
        for (int i = 0, n = Math.Min(32, items.Length); i < n; i++) {
            string fieldName = items[i];
            dataMask = Common.SetBit(dataMask, i,
              IsToGetSetData(bools, fieldName != null ? GetDataName(fieldName) :
                GetTableName(items[i + 1]), forFilms));
        }
        return dataMask;
    }

    /// <summary>
    /// Names absent from the names list are always allowed; listed ones follow the bool at the same
    /// index.
    /// </summary>
    private static bool IsToGetSetData(bool[] dataBools, string dataName, bool forFilms) {
        int index = Array.IndexOf<string>(forFilms ? FilmsNames : HimenNames, dataName);
        return index < 0 || dataBools[index];
    }

    /// <summary>
    /// Uses the bools of the other instance, or this instance's when the other's FilmsMask is 0.
    /// </summary>
    private bool IsToGetSetData(VideoDatabase that, string dataName, bool forFilms) {
        that = GetThatDatabase(that);
        return IsToGetSetData(forFilms ? that.FilmsBools : that.HimenBools, dataName, forFilms);
    }

    /// <summary>
    /// Clears the target's IsAdded bit when IsAdded is copyable, so the target counts as lacking it
    /// and the source's date is copied over the one AddTheFilm just set.
    /// </summary>
    private void ClearIsAdded(VideoDatabase that, ItemData targetItem) {
        int index = Array.IndexOf<string>(FilmsStuff, "IsAdded");
        if (targetItem.ForFilms && Common.HasBit(GetDataMask(that, true), index))
            targetItem.HasStuff = Common.SetBit(targetItem.HasStuff, index, false);
    }

    /// <summary>
    /// Copies one image from the sending side into the receiving one and returns the new image ID,
    /// or 0 when the source has no bytes. Photos go through AddPhoto, so a PPhotos link to the
    /// target person is made as well.
    /// </summary>
    private int GetSetImage(bool import, VideoDatabase that,
        string tableName, int imageID, int targetID) {

        VideoDatabase thisDatabase = import ? this : that,
                      thatDatabase = import ? that : this;
        byte[] bytes = thatDatabase.GetImageBytes(tableName, imageID);
        if (bytes != null) {
            if (tableName != "Photos")
                return thisDatabase.AddImage(tableName, targetID, bytes); // The ID will be corrected
            else return thisDatabase.AddPhoto("PPhotos", targetID, bytes); // The ID has linked personID
        }
        return 0;
    }

    // Dirty code start

    private bool GetSetItemData(bool import, VideoDatabase that, ItemData sourceItem, ItemData targetItem, bool update) {
        // Copies every column whose bit is in moveStuff, plus filled columns past index 31 that
        // the target still lacks, from the source row to the target row. Flag, list, dictionary
        // and InSite values are renumbered for the receiving database, studio and role texts are
        // reduced to existing entries, and image IDs are copied as new image rows. With update
        // true the receiving side's link tables and ItemData are refreshed and written. Returns
        // whether any copied column now holds data.
        DataRow sourceRow = sourceItem.DataRow,
            targetRow = targetItem.DataRow;
        string fieldName;
        int fieldID;
        VideoDatabase thisDatabase = import ? this : that,
                      thatDatabase = import ? that : this;
        bool forFilms = sourceItem.ForFilms;
        int dataMask = GetDataMask(that, forFilms),
            moveStuff = ItemData.ToGetSet(sourceItem, targetItem, dataMask);
        string[] sourceItems = forFilms ? FilmsStuff : HimenStuff;
        int dataCount = sourceItems.Length;
        // With no bits to move, only the films list (39 entries) can still have work in columns
        // past 31; the persons list fits in 32 bits and ends here.
        if (moveStuff == 0 && dataCount <= 32) return false; // else & 1 << dataCount means other columns
        int sourceID = sourceItem.ItemID, targetID = targetItem.ItemID;
        bool modify = false;
        // TrueItems of the settings instance decides whether IDs are translated by name.
        bool isTrue = GetThatDatabase(that).TrueItems;
        for (int index = 0; index < dataCount; index++) {
            // Bits past 31 always pass IsToMove.
            if (!ItemData.IsToMove(moveStuff, index)) continue;
            string field = fieldName = sourceItems[index];
            // A null entry means all images: the loop moves on to its ID column so the main image
            // is handled together with the extra ones, while field stays null to mark that case.
            if (field == null) fieldName = sourceItems[++index];
            // Columns past 31 are copied only when the source has data and the target has none, so
            // they never overwrite.
            if (index >= 32 && !(HasStuff(sourceRow, fieldName) &&
               (field == null || !HasStuff(targetRow, fieldName)))) continue;
            // The user's selection is checked again per column, by data name.
            if (!IsToGetSetData(that, GetDataName(fieldName), forFilms)) continue;
            if (!fieldName.EndsWith("ID")) {
                bool countriez, genres, flags, moreLists, tags;
                countriez = fieldName == "Countries";
                genres = fieldName == "Genres";
                flags = fieldName == "Flags";
                moreLists = fieldName == "Lists";
                tags = fieldName == "Tags";
                // These columns hold bit masks of dictionary IDs, which may differ between the two
                // databases.
                if (genres || countriez || flags || moreLists || tags) {
                    fieldID = GetInt32(sourceRow, fieldName);
                    // Flags and Lists go to the group tables, such as FilmFlags or PersonLists;
                    // Genres, Countries and Tags use their own table.
                    string flagsName = flags || moreLists ?
                        GetFlagsName(forFilms ? "Films" : "Himen", flags) : fieldName;
                    // With TrueItems, or always for flags, lists and tags, the mask is turned into
                    // names on the sending side and back into IDs on the receiving side; otherwise
                    // genre and country masks are copied as raw numbers.
                    targetRow[fieldName] = isTrue || !countriez && !genres ?
                        thisDatabase.GetFlagsFromList(flagsName,
                            thatDatabase.GetFlagsList(flagsName, fieldID)) :
                        (object)fieldID;
                    // Countries has a second mask, Countriez, for country IDs 33 to 64, renumbered
                    // the same way with a start offset of 32.
                    if (countriez) {
                        fieldID = GetInt32(sourceRow, "Countriez");
                        if (fieldID != 0) targetRow["Countriez"] = isTrue ?
                            thisDatabase.GetFlagsFromList(fieldName, // Countri'ez
                                thatDatabase.GetFlagsList(fieldName, 0, fieldID), 32, false) :
                            fieldID;
                    }
                } else if (fieldName == "InSite") {
                    // InSite keys are site IDs of the sending database; ConvertInSiteItems
                    // renumbers them through the site map and drops sites the receiver lacks.
                    targetRow[fieldName] = ConvertInSiteItems(GetString(sourceRow, fieldName), import);
                } else { // LocalMoney, etc
                    // Position in ColumnNames: 0 is Studio, 1 to 7 the role columns, -1 any other
                    // column.
                    int columnIndex = Array.IndexOf<string>(ColumnNames, fieldName);
                    // Studios are always linked by name; role texts are filtered to persons
                    // already present unless persons are transferred too, in which case they are
                    // copied raw.
                    if (columnIndex == 0 || columnIndex > 0 && !that.MakeHimen) {
                        string names = GetString(sourceRow, fieldName);
                        if (columnIndex == 0) thisDatabase.SetInStudio(targetRow, names);
                        else thisDatabase.SetExisting(targetRow, names, columnIndex);
                    } else targetRow[fieldName] = sourceRow[fieldName];
                }
            } else {
                // Columns ending in ID point into another table named from the field, such as
                // CoverID into Covers.
                string tableName = GetTableName(fieldName);
                if (Common.InTheNames(tableName, "FShots", "Covers", "Photos")) { // Key columns
                    fieldID = GetInt32(sourceRow, fieldName);
                    // Only an empty target image slot gets the main image; GetSetImage returns its
                    // new ID.
                    if (GetInt32(targetRow, fieldName) == 0) // The ID may be assigned when set empty images
                        targetRow[fieldName] = GetSetImage(import, that, tableName, fieldID, targetID);
                    // For the all-images bit every other image of the source item is added too; a
                    // person's photos are listed through PPhotos.
                    if (field == null && IsToGetSetData(that, tableName, forFilms)) {
                        int[] listPhotos = thatDatabase.GetImageIDs(tableName == "Photos" ? "PPhotos" : tableName, sourceID);
                        foreach (int photoID in listPhotos) {
                            if (photoID != fieldID) GetSetImage(import, that, tableName, photoID, targetID);
                        }
                    }
                } else if (isTrue) {
                    // Dictionary IDs are translated by name; an empty source name leaves the
                    // target column alone.
                    string sourceName = thatDatabase.FromDictionary(tableName, GetInt32(sourceRow, fieldName));
                    if (!Common.IsEmpty(sourceName)) {
                        targetRow[fieldName] = thisDatabase.GetDictionaryID(tableName, sourceName);
                    }
                } else targetRow[fieldName] = sourceRow[fieldName];
            }
            // A column counts only if the target ends up holding data in it.
            modify = modify || HasStuff(targetRow, fieldName);
        }
        if (modify) {
            // Refreshes the target ItemData's names, code and mask from the changed row, so later
            // matches against the cached list see the new values.
            if (update || import) thisDatabase.SetItemData(targetRow, targetItem);
            if (update) {
                // Films rebuild PRoles rows and studio links from their copied text; persons have
                // their name refreshed in the film role columns.
                if (forFilms) thisDatabase.SetFromFilms(targetRow, true);
                else thisDatabase.CorrectPerson(targetID);
                if (ItemData.HasToGetSet(sourceItem, targetItem, dataMask)) MainBase.ShowInfoItem("InImpExp");
                if (!SuspendUpdate) thisDatabase.UpdateTables();
            }
        }
        return modify;
    }

    /// <summary>
    /// Creates the record on the receiving side from the source names, taking missing alternative
    /// and local names from the main name, and wraps it in a new ItemData carrying the source's
    /// code. AutoAddCover is turned off around the creation so the new film does not pick up a
    /// cover file, and the previous setting is restored afterwards.
    /// </summary>
    private ItemData NewTargetData(VideoDatabase target, ItemData sourceItem) {
        DataRow sourceRow = sourceItem.DataRow;
        string sourceName = sourceItem.ItemName,
               sourceNext = Common.IfEmpty(sourceItem.NextName, sourceName),
               firdName = Common.IfEmpty(sourceItem.FirdName, sourceName);

        bool autoAddCover = AppSettings.AutoAddCover;
        AppSettings.AutoAddCover = false;
        // AddTheFilm with addItem false neither auto-imports nor adds to a list itself;
        // AddNewPerson gets the source's first and last names instead of splitting the full name
        // again.
        if (sourceItem.ForFilms) {
            sourceRow = target.AddTheFilm(sourceName, sourceNext, firdName, false);
        } else sourceRow = target.AddNewPerson(GetString(sourceRow, personFirstName),
          GetString(sourceRow, personLastName), sourceName, sourceNext, firdName);
        ItemData newData = new ItemData(
                sourceRow, sourceItem.ItemCode, sourceName, sourceNext, firdName);
        AppSettings.AutoAddCover = autoAddCover;

        // The new item joins the target list only when that list is already built; an unbuilt list
        // picks the row up when it is built.
        var listItems = newData.ForFilms ? target.movieItemsList : target.himenItemsList;
        if (listItems != null) listItems.Add(newData);
        return newData;
    }

    // Dirty code finish

    private void PrepareDataItems() {
        // Each list is built once and kept until Close; callers reach them through MovieItemsList
        // and HimenItemsList.
        if (movieItemsList == null) movieItemsList = PrepareDataItems("Films");
        if (himenItemsList == null) himenItemsList = PrepareDataItems("Persons");
    }

    /// <summary>
    /// Wraps every correct row in an ItemData and sorts the list by row ID.
    /// </summary>
    private ArrayList PrepareDataItems(string tableName) {
        IEnumerator enumerator = GetEnumerator(tableName); // Begin with first row
        ArrayList allItems = new ArrayList();
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            ItemData itemData = GetItemData(dataRow);
            if (itemData != null) allItems.Add(itemData);
        }
        Common.Dispose(enumerator);
        allItems.Sort();
        return allItems;
    }

    private static bool IsForFilms(DataRow dataRow) {
        return GetTableName(dataRow) == "Films";
    }

    /// <summary>
    /// True only for Films or Persons rows and only when the database for that direction has been
    /// set.
    /// </summary>
    private bool CanToGetSet(bool import, DataRow dataRow) {
        return (import && importDatabase != null || !import && exportDatabase != null) &&
            Common.InTheNames(GetTableName(dataRow), "Films", "Persons");
    }

    /// <summary>
    /// Rows that fail IsRowCorrect give null, which PrepareDataItems skips.
    /// </summary>
    private ItemData GetItemData(DataRow dataRow) {
        return // This assumed the Stuff init are correct or empty
        IsRowCorrect(dataRow) ? SetItemData(dataRow, null) : null;
    }

    /// <summary>
    /// Builds or refreshes an ItemData from a row: names, code, and the HasStuff mask of Stuff
    /// columns holding data. For the import database, or for the working database while only an
    /// export is set, InSite counts as data only if it names a site in the site map. A null Stuff
    /// entry gets its bit when its ID column has data and the item has more than one row in the
    /// image link table.
    /// </summary>
    private ItemData SetItemData(DataRow dataRow, ItemData itemData) {
        int itemCode;
        string itemName, nextName, firdName;
        bool forFilms = IsForFilms(dataRow);
        if (forFilms) {
            firdName = GetFilmLocal(dataRow);
            itemName = GetFilmOriginal(dataRow);
            nextName = GetFilmAlternative(dataRow);
            itemCode = Convert.ToInt32(GetItem(dataRow, "Year"));
        } else {
            nextName = GetAlternative(dataRow);
            firdName = GetLocalName(dataRow);
            itemName = GetFullName(dataRow);
            DateTime dateTime = GetDateTime(dataRow, "DateOfBirth");
            // Packs the birth date into one int: year shifted 9 bits, month 5, day in the low 5
            // bits. 1970-03-15 gives 1970×512 + 3×32 + 15 = 1008751; no date gives 0, which Equals
            // and BetterNext treat as unknown.
            itemCode = Common.IsEmpty(dateTime) ? 0 : dateTime.Year << 9 | dateTime.Month << 5 | dateTime.Day;
        }
        if (itemData != null) {
            itemData.ItemName = itemName;
            itemData.NextName = nextName;
            itemData.FirdName = firdName;
            itemData.ItemCode = itemCode;
        } else itemData = new ItemData(dataRow, itemCode, itemName, nextName, firdName);

        string[] genericItems = forFilms ? FilmsStuff : HimenStuff;
        string[] genericImages = forFilms ? FilmsStuff_Images : HimenStuff_Images;

        // Dirty code start
        VideoDatabase staticDatabase = working;
        // Depends on the static working database, set when the working instance opens.
        bool importDataBase = ReferenceEquals(this, staticDatabase.importDatabase);
        bool exportDataBase = ReferenceEquals(this, staticDatabase) &&
        staticDatabase.importDatabase == null && staticDatabase.exportDatabase != null;
        int hasDataMask = 0;
        int dataCount = Math.Min(32, genericItems.Length);
        int imageIndex;
        for (imageIndex = 0; imageIndex < dataCount; imageIndex++) {
            string fieldName = genericItems[imageIndex];
            if (fieldName != null && HasStuff(dataRow, fieldName)) {
                bool inSite = true;
                if (fieldName == "InSite") {
                    // One InSite entry whose site ID is a key of the site map is enough.
                    if (importDataBase || exportDataBase) {
                        inSite = false;
                        IDictionaryEnumerator siteEnumerator = (importDataBase ?
                        importSites : exportSites).GetEnumerator();
                        IDictionaryEnumerator sourceEnumerator =
                        GetPartItems(GetString(dataRow, fieldName)).GetEnumerator();
                        while (sourceEnumerator.MoveNext()) {
                            var siteID = (int)sourceEnumerator.Key;
                            // The site map is rescanned from its start for each InSite entry.
                            siteEnumerator.Reset();
                            while (siteEnumerator.MoveNext()) {
                                if (siteID == (int)siteEnumerator.Key) {
                                    inSite = true;
                                    break;
                                }
                            }
                            if (inSite) break;
                        }
                    }
                }
                if (inSite) hasDataMask |= 1 << imageIndex;
            }
        }
        // imageCount walks FilmsStuff_Images or HimenStuff_Images in step with the null entries.
        int imageCount = 0;
        for (imageIndex = 0; imageIndex < dataCount; imageIndex++) {
            if (genericItems[imageIndex] == null) {
                string fieldName = genericImages[imageCount++];
                // The bit needs the main image bit at the next index and at least two rows for
                // this item in the link table, so an item with a single linked image does not
                // count as having extra ones.
                if (ItemData.IsToMove(hasDataMask, imageIndex + 1) &&
                    GetDataRows(fieldName, 1, itemData.ItemID).Count > 1)
                    hasDataMask |= 1 << imageIndex;
            }
        }
        // Dirty code finish

        itemData.HasStuff = hasDataMask;
        // Applied after the mask is set, so duplicate names drop out of it.
        itemData.AutoClear();
        return itemData;
    }

    /// <summary>
    /// Building the lists on first access lets SetImportExport and ProceedDatabase request them
    /// from either instance.
    /// </summary>
    public ArrayList MovieItemsList {
        get { PrepareDataItems(); return movieItemsList; }
    }

    public ArrayList HimenItemsList {
        get { PrepareDataItems(); return himenItemsList; }
    }

    /// <summary>
    /// Tries main and alternative names first and local names only when nothing matched; -1 when
    /// neither pass finds a match.
    /// </summary>
    static int FindItemData(ArrayList thatItems, ItemData thisItem) {
        int foundIndex = FindItemData(thatItems, thisItem, false);
        if (foundIndex < 0) foundIndex = FindItemData(thatItems, thisItem, true);
        return foundIndex;
    }

    /// <summary>
    /// Takes the first match, then visits each later match and keeps whichever BetterNext prefers.
    /// </summary>
    static int FindItemData(ArrayList thatItems, ItemData thisItem, bool local) {
        ItemData.LookInLocal = local; // See Equals
        int currentIndex = thatItems.IndexOf(thisItem);
        if (currentIndex >= 0) {
            int nextIndex = currentIndex;
            // IndexOf restarts after the last hit, so every match is visited once.
            while ((nextIndex = thatItems.IndexOf(thisItem, nextIndex + 1)) > 0) {
                if (thisItem.BetterNext((ItemData)thatItems[currentIndex], (ItemData)thatItems[nextIndex])) currentIndex = nextIndex;
            }
        }
        ItemData.LookInLocal = false;
        return currentIndex;
    }

    /// <summary>
    /// Records the counterpart, builds the site map for that direction and prepares its item lists,
    /// so later HasToImport or ImportData calls find them ready.
    /// </summary>
    public void SetImportExport(bool import, VideoDatabase thatDatabase) {
        if (thatDatabase != null) {
            if (import) importDatabase = thatDatabase;
            else exportDatabase = thatDatabase;
            SetConvertSites(thatDatabase, import);
            thatDatabase.PrepareDataItems();
        }
    }

    private VideoDatabase GetThatDatabase(bool import) {
        return import ? importDatabase : exportDatabase;
    }

    /// <summary>
    /// A null argument stays null, which makes GetDataMask return 0 and OnlyExisting false.
    /// </summary>
    private VideoDatabase GetThatDatabase(VideoDatabase thatDatabase) { // When From thisDatabase
        return thatDatabase != null && thatDatabase.FilmsMask == 0 ? this : thatDatabase;
    }

    private int GetDataMask(VideoDatabase thatDatabase, bool forFilms) { // To Know What To Get And Set
        thatDatabase = GetThatDatabase(thatDatabase);
        return thatDatabase != null ? (forFilms ? thatDatabase.FilmsMask : thatDatabase.HimenMask) : 0;
    }

    /// <summary>
    /// True when the settings instance allows only matched records of this kind to change.
    /// </summary>
    private bool OnlyExisting(VideoDatabase thatDatabase, bool forFilms) {
        thatDatabase = GetThatDatabase(thatDatabase);
        return thatDatabase != null && (forFilms ? thatDatabase.FilmsOnly : thatDatabase.HimenOnly);
    }

    /// <summary>
    /// Uses the mask of the settings instance for the row's kind.
    /// </summary>
    private bool HasToGetSet(bool import, DataRow dataRow) {
        return HasToGetSet(import, dataRow, GetDataMask(GetThatDatabase(import), IsForFilms(dataRow)));
    }

    // Dirty code start

    private bool HasToGetSet(bool import, DataRow dataRow, int dataMask) {
        // Rows of other tables, or a direction without a database, are never exchanged.
        if (!CanToGetSet(import, dataRow)) return false;
        ItemData thisItem, thatItem; GetItemData(import, dataRow, out thisItem, out thatItem);
        bool exists = thatItem != null;
        // With a mask, a matched row needs something the source has and the target lacks, and an
        // unmatched row needs permission to create records; with mask 0 it only reports whether a
        // match exists, as CanToImport and CanToExport use it.
        return dataMask != 0 ? exists ?  thisItem.HasToGetSet(import, thatItem, dataMask) :
        !OnlyExisting(GetThatDatabase(import), IsForFilms(dataRow)) : exists;
    }

    /// <summary>
    /// Moves data for one row in one direction and writes it. A missing counterpart ends an import,
    /// but on export a new record is created unless only existing records may change. A nonzero
    /// mask restricts the source to those bits, as ImportCover does with the CoverID bit.
    /// </summary>
    private bool GetSetData(bool import, DataRow dataRow, int dataMask, bool autoClear)
    {
        if (!CanToGetSet(import, dataRow)) return false;
        ItemData thisItem, thatItem; GetItemData(import, dataRow, out thisItem, out thatItem);
        if (thatItem == null) {
            if (import || OnlyExisting(exportDatabase, thisItem.ForFilms)) return false;
            thatItem = NewTargetData(exportDatabase, thisItem);
        }
        ItemData sourceItem = import ? thatItem : thisItem,
            targetItem = import ? thisItem : thatItem;
        VideoDatabase that = GetThatDatabase(import);
        if (dataMask != 0) {
            // The clone keeps the cached source item's mask intact.
            sourceItem = sourceItem.Clone();
            sourceItem.HasStuff &= dataMask;
        } else if (autoClear) { // Add image
            // AutoImport only: the fresh row's duplicate names and its IsAdded date are not
            // treated as data, so the source's values are taken.
            targetItem.AutoClear();
            ClearIsAdded(that, targetItem);
        }
        return GetSetItemData(import, that, sourceItem, targetItem, true);
    }
    /// <summary>
    /// Looks the row up in the other instance's list; thatItem is null when there is no match.
    /// </summary>
    private void GetItemData(bool import, DataRow dataRow, out ItemData thisItem, out ItemData thatItem)
    {
        VideoDatabase that = GetThatDatabase(import);
        ArrayList items = IsForFilms(dataRow) ? that.MovieItemsList : that.HimenItemsList;
        int foundIndex = FindItemData(items, thisItem = GetItemData(dataRow));
        thatItem = foundIndex >= 0 ? (ItemData)items[foundIndex] : null;
    }

    public bool HasToImport(DataRow dataRow) {
        return HasToGetSet(true, dataRow);
    }

    public bool HasToExport(DataRow dataRow) {
        return HasToGetSet(false, dataRow);
    }

    public bool CanToImport(DataRow dataRow) {
        return HasToGetSet(true, dataRow, 0);
    }

    public bool CanToExport(DataRow dataRow) {
        return HasToGetSet(false, dataRow, 0);
    }

    public bool ImportData(DataRow dataRow) {
        return GetSetData(true, dataRow, 0, false);
    }

    // Dirty code finish

    public bool ExportData(DataRow dataRow) {
        return GetSetData(false, dataRow, 0, false);
    }

    public bool AutoImport(DataRow dataRow) {
        return GetSetData(true, dataRow, 0, true);
    }

    public bool ImportCover(DataRow dataRow) {
        // CoverID is FilmsStuff index 24, so the mask is 1 << 24 and only the main cover moves.
        return GetSetData(true, dataRow, 1 << Array.IndexOf<string>(FilmsStuff, "CoverID"), false);
    }

    // Now converters as in DataItem class

    private static string GetPartItems(SortedList wholeString) {

        // Joins positive keys that have nonempty values as key:value, separated by '\x7F'; values
        // lose any '\x7F' and trailing blanks. {3:"abc", 7:"x"} gives "3:abc" and "7:x" with
        // '\x7F' between them. An empty result stays null.
        string partString = null;

        IDictionaryEnumerator enumerator = wholeString.GetEnumerator();
        while (enumerator.MoveNext()) {
            int key = (int)enumerator.Key;
            string wantString = (string)enumerator.Value;
            if (key > 0 && !Common.IsEmpty(wantString)) {
                if (partString != null) partString += '\x7F';
                partString += key.ToString() + ':' + Common.Remove(wantString, '\x7F').TrimEnd();
            }
        }
        return partString;
    }

    private static SortedList GetPartItems(string wholeString) {
        SortedList partItems = new SortedList();
        if (!Common.IsEmpty(wholeString)) {
            // Reverses the joiner above: each '\x7F'-separated part is split at its first colon
            // into an int key and a value.
            foreach (string partItem in Common.Split(wholeString, '\x7F')) {
                int colonIndex = partItem.IndexOf(':');
                // Parts with no colon, or with the colon first, are skipped.
                if (colonIndex > 0) {
                    string wantString = partItem.Substring(colonIndex + 1);
                    // int.Parse throws a FormatException for a non-numeric key, and SortedList.Add
                    // throws an ArgumentException for a repeated key.
                    int sortKey = int.Parse(Common.Substring(partItem, colonIndex));
                    // Keys of 0 or below and empty values are dropped, as the joiner never writes
                    // them.
                    if (sortKey > 0 && !Common.IsEmpty(wantString)) partItems.Add(sortKey, wantString);
                }
            }
        }
        return partItems;
    }

    /// <summary>
    /// Reloads the DBInfo row and rebuilds the per-table last-update times from its Updates string,
    /// whose keys are positions in Tables, so Tables must keep its order for stored times to map to
    /// the right table. The newest time becomes the database's overall last update; with none, the
    /// current time is used.
    /// </summary>
    private void ReadDBInfo() {
        AccessDatabase thatDatabase = database;
        thatDatabase.ReadTable("DBInfo");
        DateTime time, lastUpdate = DateTime.MinValue;
        ListDictionary lastUpdates = thatDatabase.lastUpdates;
        lastUpdates.Clear();
        string updates = GetString(GetDataTable("DBInfo").Rows[0], "Updates");
        if (!Common.IsEmpty(updates)) {
            // The first character is skipped; UpdateDBInfo writes "!" there.
            IDictionaryEnumerator enumerator =
                GetPartItems(Common.NextString(updates)).GetEnumerator();
            DateTimeFormatInfo provider = DateTimeFormatInfo.InvariantInfo;
            while (enumerator.MoveNext()) {
                int key = (int)enumerator.Key;
                // Keys beyond the table list are ignored.
                if (key < Tables.Length) {
                    string wantString = (string)enumerator.Value;
                    // Parsed with the invariant culture, matching how UpdateDBInfo formats the
                    // times.
                    time = Common.IsEmpty(wantString) ? DateTime.MinValue
                      : DateTime.Parse(wantString, provider);
                    if (lastUpdate < time) lastUpdate = time;
                    lastUpdates[Tables[key]] = time;
                }
            }
        }
        // A database with no stored time gets now, so lastUpdate is never left empty after this
        // method.
        if (Common.IsEmpty(lastUpdate)) lastUpdates["DBInfo"] = lastUpdate = DateTime.Now;
        // General is getting, the specified is setting (in UpdateTables)
        thatDatabase.lastUpdate = lastUpdate;
    }

    /// <summary>
    /// Called by the AccessDatabase after writing a table: any table but DBInfo refreshes the
    /// stored times, and a DataSites write drops the InSite cache.
    /// </summary>
    private void ShowUpdated(string tableName) {
        if (tableName != "DBInfo") UpdateDBInfo(false);
        if (tableName == "DataSites") ClearSitesList();
    }

    /// <summary>
    /// Writes every table's last-update time into DBInfo.Updates, keyed by the table's position in
    /// Tables; the DBInfo position holds the creation date instead. Unforced calls are skipped
    /// during UpdateTables or while updates are suspended, since UpdateTables forces one call at
    /// its end.
    /// </summary>
    private void UpdateDBInfo(bool force) {

        if (!force) if (inUpdate || SuspendUpdate) return;
        DateTimeFormatInfo provider = DateTimeFormatInfo.InvariantInfo;
        SortedList listItems = new SortedList();
        for (int index = 0, n = Tables.Length; index < n; index++) {
            DateTime time = index < n - 1 ? GetLastUpdate(Tables[index]) : database.CreateDate;
            // Times use the invariant short date and short time patterns, so seconds are not kept;
            // empty times are left out.
            if (!Common.IsEmpty(time)) listItems[index] =
                 time.ToString(Common.Spaced(provider.ShortDatePattern, provider.ShortTimePattern), provider);
        }
        // The leading "!" is the character ReadDBInfo skips.
        GetDataTable("DBInfo").Rows[0]["Updates"] = "!" + GetPartItems(listItems);
        // The row is written only if the new string changed it.
        if (IsChanged("DBInfo")) UpdateTable("DBInfo");
    }

    /// <summary>
    /// Shows a date, or date and time when InfoWithTime is set.
    /// </summary>
    private string UpdateInfo(DateTime dateTime) {
        return AppSettings.InfoWithTime ? Common.ToShortString(dateTime) : Common.ToShortDateString(dateTime);
    }

    public string CreateDate { get { return UpdateInfo(database.CreateDate); } }

    public string LastUpdate { get { return UpdateInfo(database.lastUpdate); } }


    public string GetTableIsSaved(string name) {
        return UpdateInfo(GetLastUpdate(name));
    }

    /// <summary>
    /// Short names such as "Movie" are mapped first.
    /// </summary>
    public DateTime GetLastUpdate(string name) {
        return database.GetLastUpdate(MapTableName(name));
    }

    public int GetRowsCount(string name) {
        return RowsCount(GetDataTable(MapTableName(name)));
    }

    private bool isOpen;
    /// <summary>
    /// Path given to the last successful Open; SaveBackFile copies that file.
    /// </summary>
    internal string dataPath;

    public bool IsOpen { get { return isOpen; } }

    public bool CanOpen(string path) {
        return database.Open(path, false);
    }

    // Dirty code start

    private bool inOpen;

    /// <summary>
    /// Opens the file and loads tables in dependency order: image tables with their listed columns,
    /// dictionary tables together with their dictionaries, then Films, Persons and link tables; the
    /// Films role columns are filled only after PRoles and FilmMade are read. A re-entrant call
    /// returns false, and any exception is shown and leaves the database closed.
    /// </summary>
    public bool Open(string path) {
        if (inOpen) return false;
        AccessDatabase thatDatabase = database;
        if (thatDatabase.Open(path, true)) try {
            inOpen = true;

            // ReadDBInfo below always leaves lastUpdate set, so this is true on the first open of
            // an instance; the schema fill, the extra Films columns and the defaults happen once,
            // and adding the role columns a second time would throw.
            bool setScheme = Common.IsEmpty(thatDatabase.lastUpdate);
            if (setScheme) thatDatabase.FillSchema();

            dataPath = path;
            isOpen = true;

            // ItemTables and ItemColumns are parallel arrays.
            for (int i = 0; i < ItemTables.Length; i++) {
                thatDatabase.ReadTable(ItemTables[i], ItemColumns[i]);
            }

            // Each ViewTables table is read and turned into its ID-to-name dictionary right away.
            foreach (string tableName in ViewTables)
            {
                thatDatabase.ReadTable(tableName);
                UpdateDictionary(tableName);
            }

            ReadListTables();

            // Needs the Films title columns and the FilmMade and PRoles rows read just above.
            FillNewColumns(setScheme);
            ReadDBInfo();
            if (setScheme) SetDefaultValues();
            // Rebuilds the data site lists and, for the working database, both site maps.
            FillSitePaths(true);

            if (WorkingDatabase) {
                // Clearing the static roles flag makes the role auto-complete lists rebuild from
                // this database on next use.
                roles = false;
                // From here on SetItemData and PrepareRoles use this instance as the shared
                // working database.
                working = this;
                SetDataFolders();
                NotifyCurrent = true;
                // "DiskNames" is a mode of UpdateDictionary that lists Volumes with disk type
                // names.
                UpdateDictionary("DiskNames");
            }
        } catch (Exception failure) {
            Common.ShowException(failure);
            isOpen = false;
        }
        finally { inOpen = false; }

        return isOpen;
    }

    // Dirty code finish

    public void Dispose() { Close(); }

    /// <summary>
    /// Writes pending changes, then closes the connection and empties the tables and every cache
    /// built from them. Only the working database also clears its folder lists and grouped video
    /// list.
    /// </summary>
    public void Close() {
        if (isOpen) {
            NotifyCurrent = false;
            // Must run while isOpen is still true, because UpdateTables does nothing once it is
            // false.
            UpdateTables();
            isOpen = false;
            database.CloseConnection();
            movieItemsList = null;
            himenItemsList = null;
            DataSet.Clear(); // Not Dispose because PRoles
            if (WorkingDatabase) {
                videoFolders.Clear();
                mediaFolders.Clear();
                ClearVideoPlus();
            }
            itemLists.Clear();
            filmItems.Clear();
            ClearSitesList();
            GC.Collect();
        }
    }

    /// <summary>
    /// Gives each column the empty value of its type from Common.GetEmptyData as default, so new
    /// rows start filled; auto-increment keys and DateTime columns get no default.
    /// </summary>
    private void SetDefaultValues() {
        foreach (string tableName in Tables) {
            foreach (DataColumn column in GetDataTable(tableName).Columns) {
                Type dataType = column.DataType;
                if (!column.AutoIncrement && dataType != typeof(DateTime)) {
                    // The AutoIncrement column not in schema file yet
                    column.DefaultValue = Common.GetEmptyData(dataType);
                }
            }
        }
    }

    // Dirty code start

    private bool inUpdate;

    /// <summary>
    /// Syncs role text into PRoles, then, unless suspended, refreshes Films text from changed
    /// Studios and Persons rows and writes every changed table, DBInfo last. A flag stops re-entry
    /// from write callbacks, and a failing table does not stop the others.
    /// </summary>
    public void UpdateTables() {

        if (inUpdate || !isOpen) return;
        inUpdate = true;

        // Runs even while suspended: then every film is reconciled, otherwise only changed ones.
        SetFromFilms();

        if (!SuspendUpdate) {

            CorrectNames(null);

            foreach (string tableName in Tables) {
                if (tableName == "DBInfo") continue;
                try {
                    if (IsChanged(tableName)) UpdateTable(tableName);
                } catch { }
            }
            // Forced because the unforced call made after each table write is skipped while
            // inUpdate is set.
            UpdateDBInfo(true);
        }
        inUpdate = false;
    }

    /// <summary>
    /// Scans rows with IsRowChanged: states above 0 are reported to Current when it listens for
    /// this table, and states above 1 or below 0 mark the table as changed. Without a listener the
    /// scan stops at the first change; with one, every row is visited so each changed ID is
    /// reported.
    /// </summary>
    public bool IsChanged(string tableName) {
        bool result = false;
        int rowState;
        bool notifyItem = database.NotifyCurrent && Current.HasCallback(tableName, true);
        IEnumerator enumerator = GetEnumerator(tableName);
        while (enumerator.MoveNext()) {
            DataRow updateRow;
            rowState = IsRowChanged(updateRow = (DataRow)enumerator.Current);
            if (rowState > 0 && notifyItem) Current.SetValue(tableName, GetItemID(updateRow));
            if (rowState > 1 || rowState < 0) {
                result = true; if (!notifyItem) break;
            }
        }
        Common.Dispose(enumerator);
        return result;
    }

    // Because of this, we can't have the FilmRoles and film's columns sync

    private int RoleColumnInFilms(int roleID) {
        // ColumnNames order matches role IDs: 1 is Actors, 3 Director, 7 Others, while 0 would be
        // Studio.
        return IndexInTable("Films", ColumnNames[roleID]);
    }

    // The Films Table within Video Database has extra columns to place all roles there

    private void FillNewColumns(bool setScheme) {

        // Gives Films one string column per ColumnNames entry holding its studio and role names as
        // text, then fills each film's values from FilmMade and PRoles.
        DataTable filmsTable = GetDataTable("Films");
        // Added only on the first open of the instance, when the schema is filled.
        if (setScheme) foreach (string columnName in ColumnNames) {
            filmsTable.Columns.Add(columnName, typeof(string)).Caption = "";
        }

        localIndex = IndexInTable(filmsTable, "LocalTitle");
        originalIndex = IndexInTable(filmsTable, "Original");
        alternativeIndex = IndexInTable(filmsTable, "Alternative");

        int studioIndex = IndexInTable(filmsTable, "Studio");

        IEnumerator enumerator = GetEnumerator(filmsTable);
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            int itemID = GetItemID(dataRow);
            if (itemID > 0) {
                dataRow[studioIndex] = GetFilmStudio(itemID);
                // Roles 1 to 7; Studio was filled just above from FilmMade.
                for (int roleID = 1; roleID < 8; roleID++) {
                    dataRow[RoleColumnInFilms(roleID)] = GetInRole(itemID, roleID);
                }
                // Accepting the changes keeps these derived values from marking every film as
                // edited, so UpdateTables neither writes nor reconciles them.
                dataRow.AcceptChanges();
            }
        }
        Common.Dispose(enumerator);
    }

    /// <summary>
    /// Common.IsThisName decides from names whether Studios and Persons are corrected; UpdateTables
    /// passes null.
    /// </summary>
    public void CorrectNames(string names) {
        if (Common.IsThisName(names, "Studios"))
            CorrectNames("Studios", CorrectStudio);
        if (Common.IsThisName(names, "Persons"))
            CorrectNames("Persons", CorrectPerson);
    }
    /// <summary>
    /// Calls correct with the ID of every changed row.
    /// </summary>
    private void CorrectNames(string tableName, EntryCallback correct) {
        IEnumerator enumerator = GetEnumerator(tableName);
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            if (IsRowChanged(dataRow) > 0) correct(GetItemID(dataRow));
        }
        Common.Dispose(enumerator);
    }

    /// <summary>
    /// Writes only a different value, so unchanged films are not marked as modified.
    /// </summary>
    private void SetNewName(DataRow dataRow, int columnIndex, string newName) {
        string oldName = GetString(dataRow, columnIndex);
        if (oldName != newName) dataRow[columnIndex] = newName;
    }

    /// <summary>
    /// Rebuilds the Studio text of every film linked to this studio through FilmMade, whose column
    /// 1 holds the studio.
    /// </summary>
    public void CorrectStudio(int studioID) {
        DataTable dataTable = GetDataTable("Films");
        int studioIndex = IndexInTable(dataTable, "Studio");
        IEnumerator enumerator = GetDataRows("FilmMade", 1, studioID).GetEnumerator();
        while (enumerator.MoveNext()) {
            int filmID = GetItemID((DataRow)enumerator.Current);
            DataRow filmRow = GetDataRow(dataTable, filmID);
            if (filmRow != null) SetNewName(filmRow, studioIndex, GetFilmStudio(filmID));
        }
    }

    /// <summary>
    /// Rebuilds the role text of every film in which this person has a PRoles row, role by role.
    /// </summary>
    public void CorrectPerson(int personID) {
        DataTable dataTable = GetDataTable("Films");
        IEnumerator enumerator = GetDataRows("PRoles", personSelfIndex, personID).GetEnumerator();
        while (enumerator.MoveNext()) {
            DataRow personRow = (DataRow)enumerator.Current;
            int filmID = GetInt32(personRow, personFilmIndex);
            DataRow filmRow = GetDataRow(dataTable, filmID);
            if (filmRow != null) {
                int roleID = GetInt32(personRow, personRoleIndex);
                SetNewName(filmRow, RoleColumnInFilms(roleID), GetInRole(filmID, roleID));
            }
        }
    }

    /// <summary>
    /// Reconciles every film, forcing all of them while updates are suspended. Returns true when
    /// there is at least one film.
    /// </summary>
    public bool SetFromFilms() {
        IEnumerator enumerator = GetEnumerator("Films");
        bool result = false;
        while (enumerator.MoveNext()) {
            if (SetFromFilms((DataRow)enumerator.Current, SuspendUpdate))
                result = true;
        }
        Common.Dispose(enumerator);
        return result;
    }

    public bool SetFromFilms(DataRow dataRow, bool force) {
        // Unless forced, unchanged rows are skipped.
        if (!force && VideoDatabase.IsRowChanged(dataRow) <= 0) return false;
        int filmID = GetItemID(dataRow);
        // Each role column is compared with the text built from PRoles and the difference applied
        // to PRoles; an exception in one role only skips that role.
        for (int roleID = 1; roleID < 8; roleID++) {
            try {
                int columnIndex = RoleColumnInFilms(roleID);
                GetPlusForRoles(dataRow, GetString(dataRow, columnIndex),
                    GetInRole(filmID, roleID), columnIndex, filmID, roleID, true);
            } catch { }
        }
        return true;
    }

    /// <summary>
    /// Normalizes a role column's text and, when it differs from the text built from PRoles,
    /// removes PRoles rows for names no longer listed and adds rows for new names, creating persons
    /// when canAdd is true. Bracketed text after a name becomes the role info and is ignored when
    /// finding the person.
    /// </summary>
    private void GetPlusForRoles(DataRow dataRow, string namesNew, string namesOld, // Dirty code start
        int columnIndex, int filmID, int roleID, bool canAdd)
    {
        bool empty = Common.IsEmpty(namesNew),
          oldEmpty = Common.IsEmpty(namesOld);
        if (!empty) {
            // Line breaks become separators: "A\r\nB" becomes "A\nB" and then "A, B" before
            // Common.Normalize.
            string newNew = Common.Normalize(
            Common.Remove(namesNew, '\r').Replace("\n\n", "\n").Replace("\n", ", "));
            if (namesNew != newNew) {
                namesNew = newNew;
                // The normalized text is written back only when it changed.
                if (dataRow != null) dataRow[columnIndex] = namesNew;
            }
        }
        // Nothing to reconcile when both sides are empty.
        if (empty && oldEmpty) return;
        // If not changed, there is nothing to do with Roles and Films
        if (namesNew != namesOld) {
            bool suspendUpdate = SuspendUpdate;
            // Suspending keeps each PRoles addition from writing on its own; the caller's later
            // write saves them.
            SuspendUpdate = true;
            string[] listNew = empty ? null : InName.Split(namesNew),
                     listOld = oldEmpty ? null : InName.Split(namesOld);
            // Names are compared as whole entries, so changing only the bracket info removes the
            // role row and adds it again with the new info.
            if (!oldEmpty) foreach (string itemName in listOld) {
                    if (empty || !Common.HasIn(listNew, itemName)) {
                        RemoveInRole(filmID, InName.RemoveInBrackets(itemName), roleID);
                    }
                }
            if (!empty) foreach (string itemName in listNew) {
                    if (!Common.IsEmpty(itemName)) {
                        if (oldEmpty || !Common.HasIn(listOld, itemName)) {
                            string itemInfo, itemFull =
                              InName.RemoveInBrackets(itemName, out itemInfo, false);
                            AddNewInRole(filmID, itemFull, roleID, itemInfo, canAdd);
                        }
                    }
                }
            // The previous suspension state is restored, not simply cleared.
            SuspendUpdate = suspendUpdate;
        }
    }

    private static bool LocalNames {
        get { return AppSettings.LocalNames; }
        set { AppSettings.LocalNames = value; }
    }

    /// <summary>
    /// Title column chosen by FilmTitleFrom; any setting other than Original or Local uses the
    /// alternative title.
    /// </summary>
    private int TitleIndex {
        get {
            switch (AppSettings.FilmTitleFrom) {
                case FilmTitle.Original: return originalIndex;
                case FilmTitle.Local: return localIndex;
                default: return alternativeIndex;
            }
        }
    }

    /// <summary>
    /// The second title shown beside the main one: local, or original when the setting is Research.
    /// </summary>
    private int OtherIndex {
        get { return AppSettings.FilmTitleFrom != FilmTitle.Research ? localIndex : originalIndex; }
    }

    /// <summary>
    /// Dictionaries are created empty on first request; UpdateDictionary fills them.
    /// </summary>
    public ListDictionary GetDictionary(string name) {
        ListDictionary dictionary = (ListDictionary)dictionaries[name];
        if (dictionary == null) dictionaries.Add(name, dictionary = new ListDictionary());
        return dictionary;
    }
    public string FromDictionary(string tableName, int itemID) {
        return (string)Common.GetItem(GetDictionary(tableName), itemID);
    }

    public ListDictionary UpdateDictionary(string tableName) {
        return UpdateDictionary(tableName, GetDictionary(tableName), null);
    }

    /// <summary>
    /// With update true the four site lists are rebuilt from DataSites and, for the working
    /// database, both site maps too. Returns whether the lists were rebuilt now or grew since the
    /// last call, then remembers only whether this call rebuilt them.
    /// </summary>
    public bool FillSitePaths(bool update) {
        if (update) {
            ClearSitesList();
            DataSitePaths.Clear();
            DataSiteNames.Clear();
            DataSiteShows.Clear();
            DataSiteShown.Clear();
            IEnumerator enumerator = ForDataSites();
            while (enumerator.MoveNext())
                AddDataSitePath((SiteDataItem)enumerator.Current);
            if (WorkingDatabase) {
                SetConvertSites(importDatabase, true);
                SetConvertSites(exportDatabase, false);
            }
        }
        // Example: a call with true returns true and leaves the flag set, so the next call with
        // false also returns true and clears it.
        bool filled = update || updateSites;
        updateSites = update;
        return filled;
    }

    private bool updateSites;

    /// <summary>
    /// Writes the new site row at once to learn its ID, then adds its paths to the lists.
    /// </summary>
    public void SetNewDataSite(SiteDataItem item) {
        if (!item.IsEmpty) {
            DataRow dataRow = NewDataRow("DataSites");
            item.FillDataRow(dataRow);
            item.hasToUpdate = false;
            item.SiteID = UpdateDataRow("DataSites", dataRow);
            AddDataSitePath(item);
        }
    }

    /// <summary>
    /// Keeps the four lists in step; a site whose full path is already listed is skipped, and
    /// setting updateSites makes GetInSiteIDs drop its cached lists.
    /// </summary>
    private void AddDataSitePath(SiteDataItem item) {
        if (!item.IsEmpty) {
            string fullPath = item.FullPath, showPath = item.ShowPath;
            if (!DataSitePaths.Contains(fullPath)) {
                DataSitePaths.Add(fullPath);
                DataSiteShows.Add(showPath);
                DataSiteNames.Add(item.ShowName);
                DataSiteShown.Add(Common.PlusSet(showPath, item.Language));
                updateSites = true; // Values added to list
            }
        }
    }

    /// <summary>
    /// True when any data site has a film pattern (for films) or a name pattern (for persons).
    /// </summary>
    public bool CanSetItemIDs(bool forFilms) // DataItem needs it
    {
        bool result = false;
        IEnumerator enumerator = ForDataSites();
        while (enumerator.MoveNext()) {
            SiteDataItem dataItem = (SiteDataItem)enumerator.Current;
            if (forFilms && !Common.IsEmpty(dataItem.FilmString) ||
              !forFilms && !Common.IsEmpty(dataItem.NameString)) {
                result = true; break;
            }
        }
        return result;
    }

    /// <summary>
    /// True only when no correct film has any InSite entry, those entries being keyed by site ID.
    /// </summary>
    public bool CanSwapSites {
        get {
            bool result = true;
            IEnumerator enumerator = GetEnumerator("Films");
            while (enumerator.MoveNext()) {
                DataRow dataRow = (DataRow)enumerator.Current;
                if (IsRowCorrect(dataRow) && HasStuff(dataRow, "InSite")) {
                    result = false; break;
                }
            }
            Common.Dispose(enumerator);
            return result;
        }
    }

    /// <summary>
    /// Exchanges every value except auto-increment keys between two rows of one table, so each row
    /// keeps its ID and takes the other's content; the temporary row is never added to the table.
    /// </summary>
    public static void Swap(DataRow dataRow_1, DataRow dataRow_2) {
        DataTable dataTable = dataRow_1.Table;
        DataRow tempRow = dataTable.NewRow();
        IEnumerator enumerator = dataTable.Columns.GetEnumerator();
        while (enumerator.MoveNext()) {
            DataColumn column = (DataColumn)enumerator.Current;
            if (!column.AutoIncrement) {
                tempRow[column] = dataRow_1[column];
                dataRow_1[column] = dataRow_2[column];
                dataRow_2[column] = tempRow[column];
            }
        }
    }

    /// <summary>
    /// Fills an ID-to-name dictionary from a table's correct rows, using column 1 or the named
    /// field and, when that is column 1, column 2 as the local name; LocalNames picks which one is
    /// shown and each falls back to the other. In "DiskNames" mode Volumes are listed, a
    /// two-character volume name equal to its disk type's code is replaced by that type's name, and
    /// such entries go last, ordered by disk type.
    /// </summary>
    private ListDictionary UpdateDictionary(string tableName,
        ListDictionary dictionary, string fieldName)
    { // Based on 2 columns, first itemID, second - itemName
        if (dictionary == null) dictionary = new ListDictionary();
        else dictionary.Clear();
        if (isOpen) {
            DataRow dataRow;
            ListDictionary driveSets = null, driveCodes = null, driveTest = dictionary;
            ArrayList otherTypes = null, otherLetters = null;
            bool driveLetters = tableName == "DiskNames";
            if (driveLetters) {
                tableName = "Volumes";
                otherTypes = new ArrayList();
                otherLetters = new ArrayList();
                driveSets = new ListDictionary();
                driveCodes = new ListDictionary();
            }
            Type stringType = typeof(string);
            DataTable dataTable = GetDataTable(tableName);
            int fieldIndex = fieldName != null ? IndexInTable(tableName, fieldName) : 1;
            // Column 2 is used only together with column 1; any other named field has no local
            // counterpart.
            int otherIndex = fieldIndex == 1 ? 2 : 0; // ItemName or LocalName
            // Non-string columns give null names.
            bool fieldIsString = fieldIndex > 0 && GetItemType(dataTable, fieldIndex) == stringType;
            bool otherIsString = otherIndex > 0 && GetItemType(dataTable, otherIndex) == stringType;
            IEnumerator enumerator = GetEnumerator(dataTable);
            while (enumerator.MoveNext()) { dataRow = (DataRow)enumerator.Current;
                if (IsRowCorrect(dataRow)) {
                    string itemName = fieldIsString ? GetString(dataRow, fieldIndex) : null;
                    string localName = otherIsString ? GetString(dataRow, otherIndex) : null;
                    itemName = Common.IfEmpty(itemName, localName);
                    localName = Common.IfEmpty(localName, itemName);
                    string thisName = LocalNames ? localName : itemName;
                    object itemID = dataRow[0];
                    if (driveLetters) {
                        driveTest = driveSets;
                        // Only a two-character name can equal a disk code here.
                        if (thisName.Length == 2) {
                            int diskType = GetInt32(dataRow, diskTypeSet);
                            DataRow typeRow = GetDataRow("DiskTypes", diskType);
                            if (thisName == GetString(typeRow, diskCodeIndex)) {
                                thisName = GetString(typeRow, LocalNames ? 2 : 1);
                                driveTest = driveCodes;
                                otherTypes.Add(diskType);
                                otherLetters.Add(itemID);
                            }
                        }
                    }
                    // Rows go into driveSets, or into driveCodes when renamed; outside DiskNames
                    // mode driveTest is the result dictionary itself.
                    driveTest.Add(itemID, thisName);
                }
            }
            Common.Dispose(enumerator);
            if (driveLetters) {
                if (!Common.IsEmpty(driveSets)) {
                    // Named volumes are sorted by name only when IsToSortItems(null) says so;
                    // Array.Sort orders the names and moves the keys along with them.
                    if (IsToSortItems(null)) {
                        Array wholeNames = Arrays.ToStringArray(driveSets.Values);
                        Array sortKeys = Arrays.ToArray(driveSets.Keys, typeof(int));
                        Array.Sort(wholeNames, sortKeys);
                        foreach (var nextKey in sortKeys)
                          dictionary.Add(nextKey, driveSets[nextKey]);
                    } else {
                        IDictionaryEnumerator listOnly = driveSets.GetEnumerator();
                        while (listOnly.MoveNext()) dictionary.Add(listOnly.Key, listOnly.Value);
                    }
                }
                // Renamed drives are ordered by disk type ID, their keys moving with them.
                Arrays.Sort(otherTypes, otherLetters);
                foreach (var nextLetters in otherLetters) {
                    dictionary.Add(nextLetters, driveCodes[nextLetters]);
                }
            }
            else if (WorkingDatabase && tableName == "Volumes") FileSystem.Volumes = dictionary;
        }
        return dictionary;
    }

    /// <summary>
    /// null stands for the Volumes list of DiskNames. Other tables sort only when SortedLists is
    /// on, never for DiskTypes or Volumes, and then if the table is outside ViewTables or its
    /// ViewTables position is a set bit in SortedNames: "Genres" at position 2 sorts when bit 2 is
    /// set.
    /// </summary>
    public static bool IsToSortItems(string tableName) {
        bool mainTable = tableName == null;
        if (mainTable) {
            tableName = "Volumes"; // The only base table
        }
        int index = Array.IndexOf<string>(VideoDatabase.ViewTables, tableName);
        if (AppSettings.SortedLists) {
            if (mainTable || !Common.InTheNames(tableName, "DiskTypes", "Volumes"))
                return index < 0 || Common.HasBit(AppSettings.SortedNames, index);
        }
        return false;
    }

    /// <summary>
    /// "Films" with flags gives "FilmFlags", "Himen" without gives "PersonLists", and any other
    /// group keeps its name, such as "VideoFlags".
    /// </summary>
    public static string GetFlagsName(string groupName, bool flags) {
        return (groupName == "Films" ? "Film" : groupName == "Himen" ?
          "Person" : groupName) + (flags ? "Flags" : "Lists");
    }

    /// <summary>
    /// Converts the item mask to names, turns them into English names when local names are shown,
    /// and searches them for english.
    /// </summary>
    public bool ItemHasIn(string groupName, int items, string english, bool flags) {
        string tableName = GetFlagsName(groupName, flags);
        return Common.HasInString(GetInEnglish(tableName, GetFlagsList(tableName, items)), english);
    }

    /// <summary>
    /// Names without letters; when not full and award images are on, testAward leaves award items
    /// out.
    /// </summary>
    public string GetItemsList(string groupName, int items, bool flags, bool letters, bool full) {
        return GetFlagsList(GetFlagsName(groupName, flags), items, false,
    !full && (AppSettings.WithAwardItems && (AppSettings.WithAwardImage || AppSettings.WithOscarImage)), letters);
    }

    public int GetDictionaryID(string tableName, string itemString) {
        return GetDictionaryID(GetDictionary(tableName), itemString);
    }

    /// <summary>
    /// Linear search by name; 0 means not found.
    /// </summary>
    public static int GetDictionaryID(ListDictionary listValues, string itemString) {
        IDictionaryEnumerator enumerator = listValues.GetEnumerator();
        while (enumerator.MoveNext()) {
            int key = (int)enumerator.Key;
            if (TheSameName((string)enumerator.Value, itemString)) return key;
        }
        return 0; // Not found
    }

    public int GetFlagsFromList(string flagsName, string flagsList) {
        return GetFlagsFromList(flagsName, flagsList, false);
    }

    public int GetFlagsFromList(string flagsName, string flagsList, bool english) {
        return GetFlagsFromList(flagsName, flagsList, 0, english);
    }

    /// <summary>
    /// Splits a name list and sets one bit per found ID: ID k sets bit k − start − 1, and only IDs
    /// from start + 1 to start + 32 fit. With start 0, IDs 1 and 5 give bits 0 and 4, so 17; with
    /// start 32, ID 33 sets bit 0. Unknown names set nothing.
    /// </summary>
    public int GetFlagsFromList(string flagsName, string flagsList, int start, bool english)
    {
        int result = 0;
        if (Common.NotEmpty(flagsList)) {
            int thisID, next; string[] inList;
            ListDictionary listItems = GetDictionary(flagsName); // Assumed it's ready already
            foreach (string thisName in InName.Split(flagsList)) {
                // In English mode names are looked up in column 1 of the table, otherwise in the
                // dictionary shown to the user.
                thisID = english ? GetEnglishNameID(flagsName, thisName) : GetDictionaryID(listItems, thisName);
                if (thisID == 0) {
                    // Dirty code start
                    if (english)
                    {
                        inList = flagsName == "Countries" ? InCountries : flagsName == "Genres" ? InGenres : null;
                        if (inList != null)
                        {
                            next = Array.IndexOf<string>(inList, thisName);
                            // InGenres and InCountries hold name pairs: an even index takes the
                            // next entry and an odd one the previous, so "Sci-Fi" is retried as
                            // "Fiction" and "UK" as "Great Britain".
                            if (next >= 0) thisID = GetEnglishNameID(flagsName, inList[next + (next % 2 == 0 ? 1 : -1)]);
                        }
                    }
                    // Dirty code finish
                }
                // IDs outside this 32-wide window are ignored.
                if (thisID > start && thisID < start + 33)
                    result = Common.SetBit(result, thisID - start - 1, true);
            }
        }
        return result;
    }

    /// <summary>
    /// Pairs of equivalent English names, used only as a fallback by GetFlagsFromList.
    /// </summary>
    static readonly string[] InGenres = { "Sci-Fi", "Fiction", "Crime", "Detective", "War", "Military", "Music", "Musical" };
    static readonly string[] InCountries = { "United Kingdom", "Great Britain", "UK", "Great Britain" };

    // Need this to convert flags
    public string GetFlagsList(string flagsName, int flags) {
        return GetFlagsList(flagsName, flags, false);
    }

    public string GetFlagsList(string flagsName, int flags, bool english) {
        return GetFlagsList(flagsName, flags, english, false, false);
    }

    /// <summary>
    /// Joins names from the low mask (IDs 1 to 32) and the high mask (IDs 33 to 64), then sorts
    /// them unless neither SortInRight nor IsToSortItems asks for it.
    /// </summary>
    public string GetFlagsList(string flagsName, int flags, int flagz) {
        string result = Common.AddNext(GetFlagsList(flagsName, flags, 0, false, false, false),
            GetFlagsList(flagsName, flagz, 32, false, false, false));
        return !AppSettings.SortInRight && !IsToSortItems(flagsName) ? result : InName.SortNames(result);
    }

    public string GetFlagsList(string flagsName, int flags, bool english, bool testAward, bool letters) {
        return GetFlagsList(flagsName, flags, 0, english, testAward, letters);
    }

    /// <summary>
    /// Turns a mask into a name list by visiting IDs start + 1 to start + 32 present in the
    /// dictionary. In letters mode it instead returns one character per set item and visits every
    /// listed item, so the character picked for an item does not depend on which other items are
    /// set. testAward leaves out items whose English name contains one of the listed award names.
    /// </summary>
    public string GetFlagsList(string flagsName, int flags, int start,
    bool english, bool testAward, bool letters)
    {
        char driveLetter;
        int index, sortKey;
        string result = null, result2 = null, result3 = null;
        ListDictionary listItems = GetDictionary(flagsName); // Must be Filled Already
        if (flags != 0 && !Common.IsEmpty(listItems)) {
            for (int offset = 0; offset < 32; offset++) {
                // Placeholder when no better character is chosen: '…' before the first set item,
                // '.' after it.
                driveLetter = result2 == null ? '…' : '.';
                sortKey = start + offset + 1;
                if (listItems.Contains(sortKey)) {
                    bool inLetters = Common.HasBit(flags, offset);
                    // In letters mode unset items are still visited so their characters are
                    // reserved in result3.
                    if (letters || inLetters) {
                        string listName = english || testAward ? GetEnglishName(flagsName, sortKey) : null;
                        string currName = english ? listName : (string)listItems[sortKey];
                        if (letters && AppSettings.ShowFlagsItems) {
                            string finalName = AppSettings.EmptyStart(currName, false);
                            // When the character FileSystem.DriveLetter gives for the name is
                            // taken, the first letter after a space is tried, then each letter of
                            // the name in turn until an unused one is found.
                            if (Common.HasIn(result3, driveLetter = FileSystem.DriveLetter(finalName))) {
                                int nameLength = finalName.Length;
                                if ((index = finalName.IndexOf(' ') + 1) > 0 && index < nameLength)
                                    driveLetter = char.ToUpper(finalName[index]);
                                index = 0;
                                while (Common.HasIn(result3, driveLetter) && index < nameLength)
                                    driveLetter = char.ToUpper(finalName[index++]);
                            }
                        }
                        if (inLetters) {
                            // Award items are left out of the output only; their characters stay
                            // reserved.
                            if (!testAward || !Common.HasInString(listName, "Oscar", "Cannes",
                                "Globe", "MTV A", "MTV M", "Saturn"))
                            {
                                result = Common.AddNext(result, currName);
                                result2 = result2 + driveLetter;
                            }
                        }
                        result3 = result3 + driveLetter;
                    }
                }
            }
            if (letters) {
                // Without ShowFlagsItems the letter string is cut to 3 characters.
                if (!AppSettings.ShowFlagsItems && Common.Length(result2) > 3)
                    result2 = Common.Substring(result2, 3);
                return result2;
            } else if (!Common.IsEmpty(result)) {
                // Names are sorted when the table is set to sort, or for genres, countries,
                // languages and tags under SortInRight.
                if (IsToSortItems(flagsName) || AppSettings.SortInRight &&
                    Common.InTheNames(flagsName, "Genres", "Countries", "Languages", "Tags"))
                    result = InName.SortNames(result);
            }
        }
        return result;
    }

    /// <summary>
    /// With local names shown, converts them to IDs and back to English names; otherwise returns
    /// items unchanged.
    /// </summary>
    public string GetInEnglish(string tableName, string items) {
        return LocalNames && !Common.IsEmpty(items) ? GetFlagsList(tableName,
            GetFlagsFromList(tableName, items), true) : items;
    }

    public string GetEnglishName(string tableName, string item) {
        return LocalNames ? GetEnglishName(tableName, GetDictionaryID(tableName, item)) : item;
    }

    /// <summary>
    /// Column 1 holds the English name.
    /// </summary>
    public string GetEnglishName(string tableName, int itemID) {
        return GetString(GetDataRow(tableName, itemID), 1); // GetItemName
    }

    /// <summary>
    /// 0 when no row has that English name in column 1.
    /// </summary>
    public int GetEnglishNameID(string tableName, string item) {
        return GetItemID(GetDataRow(tableName, 1, item));
    }

    public int GetLanguages(string namesList, bool english) {
        return GetFlagsFromList("Languages", namesList, english);
    }

    public int GetCountries(string namesList, bool english) {
        return GetFlagsFromList("Countries", namesList, english);
    }

    public string GetLanguages(int flags, bool english) {
        return GetFlagsList("Languages", flags, english);
    }

    public string GetEnglishName(int langID) {
        return GetEnglishName("Languages", langID);
    }

    public int GetEnglishNameID(string lang) {
        return GetEnglishNameID("Languages", lang);
    }

    public string GetLanguages(int flags) {
        return GetLanguages(flags, false);
    }

    public int GetLanguages(string namesList) {
        return GetLanguages(namesList, false);
    }

    /// <summary>
    /// Maps a ';'-separated list of three-letter ISO codes to a language mask: each code is matched
    /// against neutral cultures' ThreeLetterISOLanguageName, the English name found is looked up in
    /// Languages, and IDs 1 to 32 set bits 0 to 31. "eng;fra" sets the bits of the English and
    /// French rows if those exist; unknown codes are ignored.
    /// </summary>
    public int GetIsoLanguages(string charsList) {
        int result = 0, langID;
        foreach (string twoChars in InName.Split(charsList, ';', true)) {
            string langName = null;
            foreach (CultureInfo cultureInfo in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
                if (cultureInfo.ThreeLetterISOLanguageName == twoChars) {
                    langName = Common.GetCultureName(cultureInfo.EnglishName);
                    break;
                }
            if (langName != null) {
                langID = GetEnglishNameID(langName);
                if (langID > 0 && langID < 33)
                    result = Common.SetBit(result, langID - 1, true);
            }
        }
        return result;
    }

    // Dirty code start

    public DataRow GetFilmRow(int filmID) {
        return GetDataRow("Films", filmID);
    }

    /// <summary>
    /// Null for film IDs of 0 or below.
    /// </summary>
    public string GetFilmString(string field, int filmID) {
        return filmID > 0 ? GetString("Films", field, filmID) : null;
    }

    private string GetFilmString(int field, int filmID) {
        return filmID > 0 ? GetString("Films", field, filmID) : null;
    }

    /// <summary>
    /// kind 0 reads SiteUrl and any other kind TrailerUrl; kind 2 takes part 1 of the trailer value
    /// and falls back to part 1 of SiteUrl when that is empty.
    /// </summary>
    public string GetFilmLink(int filmID, int kind) {
        string urlPath = GetFilmString(kind == 0 ? "SiteUrl" : "TrailerUrl", filmID);
        if (kind == 2) {
            urlPath = Common.GetItemPart(urlPath, 1);
            if (Common.IsEmpty(urlPath)) urlPath = Common.GetItemPart(GetFilmString("SiteUrl", filmID), 1);
        }
        return Common.GetUrlPath(urlPath);
    }

    public DateTime GetFilmIsAdded(int filmID) {
        return filmID > 0 ? GetDateTime("Films", "IsAdded", filmID) : DateTime.MinValue;
    }

    public string GetFilmTitle(int filmID) {
        return GetFilmString(TitleIndex, filmID);
    }

    public string GetFilmLocal(int filmID) {
        return GetFilmString(localIndex, filmID);
    }

    /// <summary>
    /// Explicit kinds pick their column; Other uses OtherIndex and the rest the configured title.
    /// </summary>
    public string GetFilmTitle(int filmID, VideoFilm kind) {
        int index;
        switch (kind) {
            case VideoFilm.Alternative: index = alternativeIndex; break;
            case VideoFilm.Original: index = originalIndex; break;
            case VideoFilm.Local: index = localIndex; break;
            default: index = kind == VideoFilm.Other ? OtherIndex : TitleIndex; break;
        }
        return GetFilmString(index, filmID);
    }

    /// <summary>
    /// Gives a second title different from the shown one: when the other title equals the main
    /// title, the original or alternative one is used instead, depending on FilmTitleFrom.
    /// </summary>
    public string GetFilmOther(int filmID) {
        DataRow filmRow = GetFilmRow(filmID);
        string title = GetString(filmRow, TitleIndex),
               other = GetString(filmRow, OtherIndex);
        return Common.TheSameName(title, other) ? GetString(filmRow,
        AppSettings.FilmTitleFrom == FilmTitle.Alternative ?
          originalIndex : alternativeIndex) : other;
    }

    private string GetFilmLocal(DataRow dataRow) {
        return GetString(dataRow, localIndex);
    }

    private string GetFilmOriginal(DataRow dataRow) {
        return GetString(dataRow, originalIndex);
    }

    private string GetFilmAlternative(DataRow dataRow) {
        return GetString(dataRow, alternativeIndex);
    }

    public int GetFilmCoverID(int itemID) {
        return GetInt32("Films", "CoverID", itemID);
    }

    public int GetDoneImageID(int itemID) {
        return GetInt32("Friends", "PhotoID", itemID);
    }

    public void SetItemLists(string tableName, int itemID, int listsIDs) {
        SetTableValue(MapTableName(tableName), itemID, "Lists", listsIDs);
    }

    public void SetItemFlags(string tableName, int itemID, int flagsIDs) {
        SetTableValue(MapTableName(tableName), itemID, "Flags", flagsIDs);
    }

    /// <summary>
    /// New flags are (old | add) &amp; ~remove: old 0101, add 0010 and remove 0100 give 0011.
    /// </summary>
    public void SetItemFlags(string tableName, int itemID, int addFlags, int remFlags) {
        tableName = MapTableName(tableName);
        SetTableValue(tableName, itemID, "Flags",
        (GetInt32(tableName, "Flags", itemID) | addFlags) & ~remFlags);
    }

    public bool IsVideoDVD(int videoID) {
        return GetInt32("Video", "TypeID", videoID) == 2;
    }

    public string GetVideoName(int videoID) {
        return videoID > 0 ? GetVideoItem(videoID, false).Name : null;
    }

    // Dirty code finish

    private string GetFullName(int itemID, string tableName) {
        return itemID > 0 ? GetFullName(GetDataRow(tableName, itemID)) : null;
    }

    private static string GetFullName(DataRow dataRow) {
        return GetFullName(GetString(dataRow, personFirstName), GetString(dataRow, personLastName));
    }

    /// <summary>
    /// localFirst is true when exactly one of other and LocalPerson is set, so other asks for the
    /// opposite of the usual name; an empty result falls back to the alternative name.
    /// </summary>
    private static string GetPersonName(DataRow dataRow, bool other) {
        bool localFirst = other != AppSettings.LocalPerson;
        string localName = GetLocalName(dataRow);
        string partName = localFirst && !Common.IsEmpty(localName) ?
        localName : GetFullName(dataRow);
        return Common.IsEmpty(partName) ? GetAlternative(dataRow) : partName;
    }

    private static string GetLocalName(DataRow dataRow) {
        return GetString(dataRow, "LocalName");
    }

    private static string GetAlternative(DataRow dataRow) {
        return GetString(dataRow, "Alternative");
    }

    private static string GetPersonName(DataRow dataRow) {
        return GetPersonName(dataRow, false);
    }

    public string GetFriendName(int itemID) {
        return GetFullName(itemID, "Friends");
    }

    public string GetPersonName(int itemID) {
        return GetPersonName(GetDataRow("Persons", itemID));
    }

    public string GetPersonOtherName(int itemID) {
        return GetPersonName(GetDataRow("Persons", itemID), true);
    }

    // Dirty code start

    public void ClearSitesList() {
        // Drops cached InSite lists so GetInSiteIDs rebuilds them.
        listLists.Clear();
    }

    public ArrayList GetDataSites() {
        return GetDataItems("DataSites");
    }

    /// <summary>
    /// Enumerates a copy, so the site list may change while callers iterate.
    /// </summary>
    public IEnumerator ForDataSites() {
        return ((ArrayList)GetDataSites().Clone()).GetEnumerator();
    }

    /// <summary>
    /// Returns one InSiteIDItem per data site where the item has an InSite value or the site has a
    /// pattern for this kind of item; the list is built once and cached per item until the site
    /// list changes.
    /// </summary>
    public ArrayList GetInSiteIDs(DataItem dataItem) {
        int itemID = dataItem.ItemID;
        if (updateSites) ClearSitesList();
        // The key is the table's first letter plus the ID, such as "F12" for film 12 or "P12" for
        // person 12.
        string tableName = MapTableName(dataItem.GroupName), key = tableName[0] + itemID.ToString();
        ArrayList dataItems = (ArrayList)listLists[key]; // Used All below to store SiteDataItems
        if (dataItems == null) {
            dataItems = new ArrayList();
            SortedList inSited = GetPartItems(GetString(tableName, "InSite", itemID));
            IEnumerator enumerator = ForDataSites();
            while (enumerator.MoveNext()) {
                SiteDataItem item = (SiteDataItem)enumerator.Current;
                int siteID = item.SiteID;
                var inSite = (string)inSited[siteID];
                // Sites with neither a stored value nor a pattern are left out.
                if (!Common.BothEmpty(inSite, tableName == "Films" ? item.FilmString : item.NameString)) {
                    var inSiteID = new InSiteIDItem(siteID, inSite) {
                        SiteName = item.SiteName,
                        ShowName = item.ShowName
                    };
                    dataItems.Add(inSiteID);
                }
            }
            listLists.Add(key, dataItems);
        }
        return dataItems;
    }

    /// <summary>
    /// Sets the value for the site with this name and saves the whole list; empty values and
    /// unknown site names change nothing.
    /// </summary>
    public void SetInSiteID(DataItem dataItem, string siteName, string itemID) {
        if (!Common.IsEmpty(itemID)) {
            ArrayList items = GetInSiteIDs(dataItem);
            IEnumerator enumerator = items.GetEnumerator();
            while (enumerator.MoveNext()) {
                var inSiteID = (InSiteIDItem)enumerator.Current;
                if (Common.SameNames(inSiteID.SiteName, siteName)) {
                    inSiteID.InSite = itemID;
                    SetInSiteIDs(dataItem, items);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fills an empty role column with only those names whose person already exists, keeping each
    /// name's bracket text; nothing is written when none exists or the column already has data.
    /// </summary>
    public void SetExisting(DataRow dataRow, string names, int roleID) {
        string columnName = ColumnNames[roleID];
        if (Common.NotEmpty(names) && !HasStuff(dataRow, columnName))
        {
            string[] nameList = InName.Split(names);
            names = null;
            foreach (string personName in nameList)
            {
                if (FindPerson(InName.RemoveInBrackets(personName), false) != 0) names = Common.AddNext(names, personName);
            }
            if (!Common.IsEmpty(names)) dataRow[columnName] = names;
        }
    }

    /// <summary>
    /// A string argument selects the site by name, anything else is cast to a site ID; null when no
    /// site matches.
    /// </summary>
    public string GetInSiteID(DataItem dataItem, object inSite) {
        string siteName = inSite as string;
        IEnumerator enumerator = GetInSiteIDs(dataItem).GetEnumerator();
        while (enumerator.MoveNext()) {
            var inSiteID = (InSiteIDItem)enumerator.Current;
            if (siteName != null && Common.SameNames(inSiteID.SiteName, siteName) ||
                siteName == null && inSiteID.SiteID == (int)inSite) return inSiteID.InSite;
        }
        return null;
    }

    public bool HasDataSite(string siteName) {
        bool result = false;
        IEnumerator enumerator = ForDataSites();
        while (enumerator.MoveNext()) {
            if (Common.SameNames(((SiteDataItem)enumerator.Current).SiteName, siteName)) {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Fills or refreshes the two rating columns of every film from the data sites: mean from the
    /// first value, user from the second, swapped under ReplaceIt. Only nonzero values that differ
    /// are stored, each counting once, so one film can add 2. Without either rating site a message
    /// shows and 0 is returned.
    /// </summary>
    public int RefreshRatings(bool force) {
        if (!HasDataSite("Kinopoisk") && !HasDataSite("IMDb")) {
            Common.ShowInfo("RatingsSite");
            return 0;
        }
        if (!AppSettings.Refresh_1 && !AppSettings.Refresh_2) return 0;
        int result = 0;
        IEnumerator enumerator = GetEnumerator("Films");
        MainBase.ShowInfoItem("Doing");
        DateTime startTime = DateTime.Now;
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            if (IsRowCorrect(dataRow)) {
                var mean = (float)GetItem(dataRow, "MeanRating");
                var user = (float)GetItem(dataRow, "UserRating");
                // Without force only zero ratings are refreshed.
                bool setMean = AppSettings.Refresh_1 && (force || mean == 0),
                     setUser = AppSettings.Refresh_2 && (force || user == 0);
                if (setMean || setUser) {
                    int itemID = GetItemID(dataRow);
                    FilmDataItem dataItem = GetFilmItem(itemID);
                    string info;
                    // The first value is returned and the second comes back in info.
                    var site1Value = AppSettings.GetRating(dataItem, 0, out info);
                    float site1Rating = Common.NotEmpty(site1Value) ?
                        Converters.ParseSingle(site1Value) : 0;
                    float site2Rating = Common.NotEmpty(info) ? Converters.ParseSingle(info) : 0;
                    if (AppSettings.ReplaceIt) {
                        var temporary = site1Rating;
                        site1Rating = site2Rating;
                        site2Rating = temporary;
                    }
                    if (setMean && site1Rating != 0 && site1Rating != mean) {
                        dataRow["MeanRating"] = dataItem.MeanRating = site1Rating;
                        ++result;
                    }
                    if (setUser && site2Rating != 0 && site2Rating != user) {
                        dataRow["UserRating"] = dataItem.UserRating = site2Rating;
                        ++result;
                    }
                    // Progress shows every 10 stored ratings.
                    if (result > 1 && result % 10 == 0)
                        MainBase.ShowInfoItem("Resetting", Convert.ToInt32((
                    DateTime.Now - startTime).TotalSeconds), result);
                }
            }
        }
        Common.Dispose(enumerator);
        MainBase.ShowInfoItem("Resetting", Convert.ToInt32(
            (DateTime.Now - startTime).TotalSeconds), result);
        // Films are written once at the end.
        if (result != 0) {
            UpdateTable("Films");
            AppSettings.SaveRatings();
        }
        return result;
    }

    // Dirty code finish

    private string GetInSiteIDs(ArrayList items) {
        // Builds the InSite string from items with a positive site ID, a value and a site still in
        // DataSites; null for an empty list.
        string result = null;
        if (!Common.IsEmpty(items)) {
            SortedList inSited = new SortedList();
            IEnumerator enumerator = items.GetEnumerator();
            while (enumerator.MoveNext()) {
                var inSiteID = (InSiteIDItem)enumerator.Current;
                if (inSiteID.SiteID > 0 && !Common.IsEmpty(inSiteID.InSite) &&
                    GetDataItem("DataSites", inSiteID.SiteID) != null)
                    inSited.Add(inSiteID.SiteID, inSiteID.InSite);
            }
            result = GetPartItems(inSited);
        }
        return result;
    }

    public void SetInSiteIDs(DataItem dataItem, ArrayList items) {
        DataRow dataRow = dataItem.DataRow;
        if (dataRow != null) {
            string inSite = GetInSiteIDs(items);
            // Written and saved only when the text differs.
            if (!Common.SameNames(GetString(dataRow, "InSite"), inSite)) {
                dataRow["InSite"] = inSite;
                UpdateTable(dataItem.GroupName);
            }
        }
    }

    /// <summary>
    /// Builds the static site map between the other database's DataSites IDs and this database's,
    /// matching sites by name: on import the other's ID is the key, on export this database's ID
    /// is. Sites without a namesake are left out, and a null database leaves the map untouched.
    /// </summary>
    private void SetConvertSites(VideoDatabase thatDatabase, bool import) {
        if (thatDatabase == null) return;
        ListDictionary siteKeys = import ? importSites : exportSites;
        // The map is shared by all instances, one per direction.
        siteKeys.Clear();
        IEnumerator enumerator = thatDatabase.GetEnumerator("DataSites");
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            string siteName = GetString(dataRow, "SiteName");
            IEnumerator keyEnumerator = ForDataSites();
            while (keyEnumerator.MoveNext()) {
                var siteItem = (SiteDataItem)keyEnumerator.Current;
                if (Common.SameNames(siteItem.SiteName, siteName)) {
                    int firstKey = GetItemID(dataRow), secondKey = siteItem.SiteID;
                    if (import) {
                        siteKeys.Add(firstKey, secondKey);
                    } else siteKeys.Add(secondKey, firstKey);
                    break;
                }
            }
        }
        Common.Dispose(enumerator);
    }

    /// <summary>
    /// Renumbers InSite keys through the site map, dropping unmapped sites. With the import map
    /// {4→2}, "4:a" and "9:b" joined give "2:a" alone. An empty map or source gives "" rather than
    /// null.
    /// </summary>
    private static string ConvertInSiteItems(string source, bool import) {
        ListDictionary siteKeys = import ? importSites : exportSites;
        if (siteKeys.Count == 0 || Common.IsEmpty(source)) return "";
        SortedList sourceList = GetPartItems(source), targetList = new SortedList();
        IDictionaryEnumerator enumerator = sourceList.GetEnumerator();
        while (enumerator.MoveNext()) {
            object key = Common.GetItem(siteKeys, enumerator.Key);
            if (key != null) targetList.Add(key, enumerator.Value);
        }
        return GetPartItems(targetList);
    }

    private static ListDictionary importSites = new ListDictionary();
    private static ListDictionary exportSites = new ListDictionary();

    /// <summary>
    /// Joins the names of all studios linked in FilmMade, local names from column 2 when
    /// LocalStudio is set, and sorts them.
    /// </summary>
    private string GetFilmStudio(int filmID) {
        string result = null;
        int indexInDataTable = AppSettings.LocalStudio ? 2 : 1;
        IEnumerator enumerator = GetDataRows("FilmMade", filmID).GetEnumerator();
        while (enumerator.MoveNext())
            result = Common.AddNext(result, GetString("Studios", indexInDataTable,
          GetInt32((DataRow)enumerator.Current, 1)));
        return InName.SortNames(result);
    }
    public void AddFilmStudio(int filmID, int studioID) {
        DataRow dataRow = NewDataRow("FilmMade");
        dataRow["FilmID"] = filmID;
        dataRow["StudioID"] = studioID;
        // Written at once unless updates are suspended.
        UpdateDataRow("FilmMade", dataRow, !SuspendUpdate);
    }
    /// <summary>
    /// Fills an empty Studio column by linking studios that already exist: names split on commas or
    /// slashes are looked up by column 1, then column 2, while prefixLength holds 10; it is set
    /// back to 0 afterwards.
    /// </summary>
    public void SetInStudio(DataRow filmRow, string names) {
        if (Common.NotEmpty(names) && !HasStuff(filmRow, "Studio")) {
            int filmID = GetItemID(filmRow);
            bool changed = false;
            string[] studioList = InName.Split(names.Replace("/", ","));
            prefixLength = 10;
            DataRow studioRow; DataTable studiosTable = GetDataTable("Studios");
            foreach (string studioName in studioList) {
                studioRow = GetDataRow(studiosTable,
                    1, studioName);
                if (studioRow == null) studioRow = GetDataRow(
                        studiosTable, 2, studioName);
                if (studioRow != null) {
                    AddFilmStudio(filmID, GetItemID(studioRow));
                    changed = true;
                }
            }
            // The text is rebuilt from FilmMade, so only linked studios appear.
            if (changed) filmRow["Studio"] = GetFilmStudio(filmID);
            prefixLength = 0;
        }
    }

    // List Getters for the producers
    public string[] GetOthers(int filmID) { return InName.Split(GetInRole(filmID, 7)); }
    public string[] GetActors(int filmID) { return InName.Split(GetInRole(filmID, 1)); }
    public string[] GetComposers(int filmID) { return InName.Split(GetInRole(filmID, 2)); }
    public string[] GetDirectors(int filmID) { return InName.Split(GetInRole(filmID, 3)); }
    public string[] GetScenarios(int filmID) { return InName.Split(GetInRole(filmID, 4)); }
    public string[] GetProducers(int filmID) { return InName.Split(GetInRole(filmID, 5)); }
    public string[] GetOperators(int filmID) { return InName.Split(GetInRole(filmID, 6)); }

    /// <summary>
    /// Info of the first PRoles row for this film, person and role; null if none.
    /// </summary>
    public string GetRoleInfo(int filmID, int personID, int roleID) {
        string personInfo = null;
        IEnumerator enumerator = GetEnumerator("PRoles");
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            if (PersonInRole(dataRow, filmID, personID, roleID, false)) {
                personInfo = GetString(dataRow, personInfoIndex);
                break;
            }
        }
        Common.Dispose(enumerator);
        return personInfo;
    }

    /// <summary>
    /// Film 0 or role 0 match any; exclude flips the role test, so role 1 with exclude matches
    /// every other role.
    /// </summary>
    private static bool PersonInRole(DataRow dataRow, int filmID, int roleID, bool exclude) {
        return IsRowCorrect(dataRow) && (filmID == 0 || GetInt32(dataRow,
        personFilmIndex) == filmID) && (roleID == 0 || (GetInt32(dataRow,
        personRoleIndex) == roleID) != exclude);
    }

    private static bool PersonInRole(DataRow dataRow, int filmID, int personID, int roleID, bool exclude) {
        return PersonInRole(dataRow, filmID, roleID, exclude) &&
          GetInt32(dataRow, personSelfIndex) == personID;
    }

    // Returns the IDs of the persons performed in the specified film with the given role
    public int[] PersonsInRole(int filmID, int roleID) {
        return ToArrayIDs(PersonsInRole(filmID, roleID, false));
    }

    /// <summary>
    /// Display names join the person's name and the row info with PlusSet; both lists are sorted by
    /// name together, so IDs come back in name order.
    /// </summary>
    public ArrayList PersonsInRole(int filmID, int roleID, bool names) {
        ArrayList personIDs = new ArrayList();
        ArrayList fullNames = new ArrayList();
        IEnumerator enumerator = GetEnumerator("PRoles");
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            if (PersonInRole(dataRow, filmID, roleID, false)) {
                int personID = GetInt32(dataRow, personSelfIndex);
                string fullName = Common.PlusSet(GetPersonName(personID), GetString(dataRow, personInfoIndex));
                fullNames.Add(fullName);
                personIDs.Add(personID);
            }
        }
        Common.Dispose(enumerator);
        Arrays.Sort(fullNames, personIDs);
        return names ? fullNames : personIDs;
    }

    /// <summary>
    /// Comma list in the form stored in the Films role columns, built from PRoles.
    /// </summary>
    public string GetInRole(int filmID, int roleID) {
        string result = null;
        IEnumerator enumerator = PersonsInRole(filmID, roleID, true).GetEnumerator();
        while (enumerator.MoveNext())
            result = Common.AddNext(result, enumerator.Current);
        return result;
    }

    private void AddNewInRole(int filmID, int personID, int roleID) {
        AddNewInRole(filmID, personID, roleID, null);
    }

    private void AddNewInRole(int filmID, string name, int roleID, string info, bool canAdd) {
        AddNewInRole(filmID, FindPerson(name, canAdd), roleID, info);
    }

    /// <summary>
    /// Adds a PRoles row unless one exists or any ID is 0; empty info is not stored. The person's
    /// film cache is dropped.
    /// </summary>
    private void AddNewInRole(int filmID, int personID, int roleID, string info) {
        if (personID != 0 && filmID != 0 && roleID != 0) {
            DataRow dataRow = FindInRole(filmID, personID, roleID);
            if (dataRow == null) {
                dataRow = NewDataRow("PRoles");
                dataRow[personFilmIndex] = filmID;
                dataRow[personRoleIndex] = roleID;
                dataRow[personSelfIndex] = personID;
                // Skip info if it has no data is to save some memory as well as speed
                if (!Common.IsEmpty(info)) dataRow[personInfoIndex] = info;
                UpdateDataRow("PRoles", dataRow, !SuspendUpdate);
                filmItems.Remove(personID);
            }
        }
    }

    private void RemoveInRole(int filmID, string name, int roleID) {
        RemoveInRole(filmID, FindPerson(name, false), roleID);
    }

    private void RemoveInRole(int filmID, int personID, int roleID) {
        DeleteDataRow(FindInRole(filmID, personID, roleID));
    }

    /// <summary>
    /// First PRoles row for the three IDs; person IDs of 0 or below give null, and film or role 0
    /// match any.
    /// </summary>
    private DataRow FindInRole(int filmID, int personID, int roleID) {
        DataRow result = null;
        if (personID > 0) {
            IEnumerator enumerator = GetEnumerator("PRoles");
            while (enumerator.MoveNext()) {
                DataRow dataRow = (DataRow)enumerator.Current;
                if (PersonInRole(dataRow, filmID, personID, roleID, false)) {
                    result = dataRow;
                    break;
                }
            }
            Common.Dispose(enumerator);
        }
        return result;
    }

    public bool PersonInFilm(int personID, int filmID) {
        return PersonInFilm(personID, filmID, 0);
    }

    public bool PersonInFilm(int personID, int filmID, int roleID) {
        return PersonInFilm(personID, filmID, roleID, false);
    }

    /// <summary>
    /// exclude true looks for a role other than roleID.
    /// </summary>
    public bool PersonInFilm(int personID, int filmID, int roleID, bool exclude) {
        bool result = false;
        if (personID > 0) {
            IEnumerator enumerator = GetEnumerator("PRoles");
            while (enumerator.MoveNext()) {
                DataRow dataRow = (DataRow)enumerator.Current;
                if (PersonInRole(dataRow, filmID, personID, roleID, exclude)) {
                    result = true;
                    break;
                }
            }
            Common.Dispose(enumerator);
        }
        return result;
    }

    /// <summary>
    /// Returns part kind of a cached set per person: 0 a bool per role ID 0 to 7, 1 film IDs and 2
    /// film titles, both sorted by title, 3 the title setting used. The set is rebuilt when missing
    /// or when the title setting changed; kind 2 under Common.IsControl builds the titles fresh
    /// without caching them.
    /// </summary>
    public Array GetPersonFilms(int personID, int kind) {
        if (personID == 0) return null; // 'Kind' Indicate the Returning Type...
        Array[] result; int filmID; ArrayList fullName, filmIDs;
        bool console = kind == 2 && Common.IsControl;
        FilmTitle filmTitleFrom = AppSettings.FilmTitleFrom;
        result = (Array[])filmItems[personID];
        if (result == null || console || (FilmTitle)result[3].GetValue(0) != filmTitleFrom) {
            filmIDs = new ArrayList();
            fullName = new ArrayList();
            bool[] personRoles = new bool[8];
            IEnumerator enumerator = GetEnumerator("PRoles");
            while (enumerator.MoveNext()) {
                DataRow dataRow = (DataRow)enumerator.Current;
                if (GetInt32(dataRow, personSelfIndex) == personID) {
                    filmID = GetInt32(dataRow, personFilmIndex); // Title for sorting
                    if (!filmIDs.Contains(filmID)) {
                        filmIDs.Add(filmID);
                        fullName.Add(GetFilmTitle(filmID));
                    }
                    // Role IDs index the 8-slot array directly.
                    personRoles[GetInt32(dataRow, personRoleIndex)] = true;
                }
            }
            Common.Dispose(enumerator);
            Arrays.Sort(fullName, filmIDs);
            Array fullNames = fullName.ToArray(typeof(string));
            if (console) return fullNames;
            filmItems[personID] = result = new Array[4];
            result[2] = fullNames;
            result[0] = personRoles;
            result[1] = ToArrayIDs(filmIDs);
            result[3] = new FilmTitle[] { filmTitleFrom };
        }
        return result[kind];
    }

    public string GetPersonFilms(int personID) {
        return InName.Join((string[])GetPersonFilms(personID, 2));
    }

    /// <summary>
    /// Names of roles 1 to 7 the person holds, from the Roles dictionary.
    /// </summary>
    public string GetPersonRoles(int personID) {
        string roles = null;
        bool[] personRoles = (bool[])GetPersonFilms(personID, 0);
        for (int roleID = 1; roleID < 8; roleID++) {
            if (personRoles[roleID]) roles = Common.AddNext(roles,
            FromDictionary("Roles", roleID));
        }
        return roles;
    }

    /// <summary>
    /// Matches a name against each person's "last first" order first, then "first last", local and
    /// alternative names. If nothing matches and canAdd is true, a person is created with the name
    /// split into parts. Returns 0 when no person is found or created.
    /// </summary>
    public int FindPerson(string name, bool canAdd) {
        DataRow personRow = null;
        IEnumerator enumerator = GetEnumerator("Persons");
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            if (IsRowCorrect(dataRow)) {
                string firstName = GetString(dataRow, personFirstName),
                        lastName = GetString(dataRow, personLastName);
                string fullName = GetFullName(firstName, lastName),
                       reversedName = GetFullName(lastName, firstName);
                if (TheSameName(name, reversedName)) {
                    personRow = dataRow;
                    name = fullName; // Write it down for sure
                    break;
                }
                if (TheSameName(name, fullName) || TheSameName(name, GetLocalName(dataRow)) ||
                    TheSameName(name, GetAlternative(dataRow))) {
                    personRow = dataRow;
                    break;
                }
            }
        }
        Common.Dispose(enumerator);
        if (personRow == null) if (canAdd) personRow = AddNewPerson(null, null, name, null, null);
        return personRow == null ? 0 : GetItemID(personRow);
    }

    public int[] GetFilmActorIDs(int filmID) { return PersonsInRole(filmID, 1); }
    public int[] GetFilmOtherIDs(int filmID) { return PersonsInRole(filmID, 7); }
    public int[] GetFilmComposerIDs(int filmID) { return PersonsInRole(filmID, 2); }
    public int[] GetFilmDirectorIDs(int filmID) { return PersonsInRole(filmID, 3); }
    public int[] GetFilmScenarioIDs(int filmID) { return PersonsInRole(filmID, 4); }
    public int[] GetFilmProducerIDs(int filmID) { return PersonsInRole(filmID, 5); }
    public int[] GetFilmOperatorIDs(int filmID) { return PersonsInRole(filmID, 6); }

    // Dirty code start

    private static readonly string[] filmTables = {
      "Video", "Media", "PRoles", "FilmMade", "FilmSeen", "Actions", "Covers", "FShots" };
    /// <summary>
    /// RemoveMovie relies on Video being the first entry of filmTables; RemovePerson and
    /// RemoveFriend treat list 0 of their tables as photo links.
    /// </summary>
    private static readonly string[] videoTables = { "Media", "Actions" };
    private static readonly string[] personTables = { "PPhotos", "PRoles" };
    private static readonly string[] friendTables = { "FPhotos", "Actions" };

    /// <summary>
    /// Column positions shared by image link tables: 0 the image ID, 1 the owner ID; AddImage
    /// writes the bytes at position 2.
    /// </summary>
    private static int linkImage = 0, linkOwner = 1, selfImage = 2;

    /// <summary>
    /// Image IDs linked to the owner through column 1, sorted.
    /// </summary>
    public int[] GetImageIDs(string tableName, int itemID) {
        return GetItemIDs(tableName, linkOwner, itemID);
    }

    public ArrayList GetImageSets(string tableName, int itemID) {
        var result = new ArrayList();
        result.AddRange(GetImageIDs(tableName, itemID));
        return result;
    }

    /// <summary>
    /// Renames video files to a cleaned name or, with fromTitle, the film's title, and updates
    /// their Paths rows. Only rooted, existing files are touched, optionally only under folder, and
    /// names InName.CanBeSerialName accepts are skipped. Returns how many were renamed.
    /// </summary>
    public int ChangeVideoNames(string folder, bool fromTitle) {
        int filmIndex = IndexInTable("Video", "FilmID");
        // Playing-folder lookup follows VideoInPlaying during the run and is set back to true
        // afterwards.
        lookInPlayingFolder = AppSettings.VideoInPlaying;
        IEnumerator enumerator = GetEnumerator("Video");
        int result = 0;
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            int pathID = 0;
            string workingPath = GetWorkingPath(GetPathToChange(dataRow, ref pathID), true);
            string oldPath = workingPath;
            if (workingPath != null && !InName.CanBeSerialName(Path.GetFileNameWithoutExtension(oldPath), false)) {
                if (Common.IsEmpty(folder) || Common.HasAsPrefix(oldPath, folder)) {
                    if (File.Exists(oldPath)) {
                        if (SetFileName(oldPath, GetVideoName(oldPath, fromTitle ?
                            GetInt32(dataRow, filmIndex) : 0), pathID, true, false)) {
                            ResetVideoItem(GetItemID(dataRow)); result++;
                        }
                    }
                }
            }
        }
        Common.Dispose(enumerator);
        if (result != 0) UpdateTable("Video");
        lookInPlayingFolder = true;
        return result;
    }

    /// <summary>
    /// Without a film the file name is cleaned by InName.ProceedName. With a film the configured
    /// title is used, and bracketed parts of the old name that contain digits are appended unless
    /// too long or already in the title. A year is added when AddFilmYear is set and the result has
    /// no bracket, or, for a full path, when another file with the new name already exists in that
    /// folder.
    /// </summary>
    public string GetVideoName(string filePath, int filmID) {
        string result;
        if (filmID == 0) result = InName.ProceedName(filePath, true, true);
        else {
            string brackets = null;
            DataRow dataRow = GetFilmRow(filmID);
            bool withYear = AppSettings.AddFilmYear;
            FilmTitle titleFor = AppSettings.TitleForVideo;
            int titleIndex = titleFor == FilmTitle.Original ? originalIndex :
                titleFor == FilmTitle.Local ? localIndex : alternativeIndex;
            result = ChangeFilmTitle(GetString(dataRow, titleIndex));
            int beginAt = 0, endAt = 0;
            bool exact = Path.IsPathRooted(filePath);
            string name = exact ? Path.GetFileNameWithoutExtension(filePath) : filePath;
            while ((brackets = Common.GetInBrackets(name, ref endAt, ref beginAt, false)) != null) {
                if (Common.HasDigit(brackets)) {
                    int length = brackets.Length;
                    if (length > AppSettings.MaxInBrackets || Common.HasInString(result, brackets)) continue;
                    // A four-character bracket for which Common.FromDigits gives 4 is dropped
                    // unless years are wanted.
                    if (withYear || length != 4 || Common.FromDigits(brackets) != 4)
                        result += Common.EnclosedSet(brackets);
                }
            }
            if (withYear && !Common.HasIn(result, '(') || exact && !Common.SameNames(name, result) &&
                File.Exists(Paths.InSameFolder(filePath, result)))
                result = GetWithYear(result, filmID, dataRow);
        }
        return result;
    }

    /// <summary>
    /// Paths.RenameFile reports through rename whether it renamed; the row gets the new name only
    /// if no Paths row already holds the new path.
    /// </summary>
    private bool SetFileName(string oldPath, string newName, int pathID, bool rename, bool forced) {
        string newPath = Paths.RenameFile(oldPath, newName, ref rename);
        if (rename || forced) {
            if (GetPath(newPath) == 0) {
                DataRow dataRow = GetDataRow("Paths", pathID);
                dataRow[fileNameIndex] = Path.GetFileName(newPath);
                UpdateTable("Paths");
                return true;
            }
        }
        return false;
    }

    public bool IsToChangeFileName(MediaBaseItem dataItem, string newName, bool rename, bool forced) {
        if (!SetFileName(dataItem.OpenPath, newName, dataItem.PathID, rename, forced)) return false;
        if (dataItem is MediaDataItem) dataItem.Reset();
        else ResetVideoItem(dataItem.ItemID);
        return true;
    }

    /// <summary>
    /// Recases the enabled title columns of every film; the non-short-circuit | changes each
    /// enabled column even after an earlier one already changed.
    /// </summary>
    public int ChangeFilmTitle() {
        if (AppSettings.AsSentence || AppSettings.InEachWord) {
            IEnumerator enumerator = GetEnumerator("Films");
            int result = 0;
            while (enumerator.MoveNext()) {
                DataRow dataRow = (DataRow)enumerator.Current;
                if (IsRowCorrect(dataRow) &&
                    (AppSettings.InLocalTitles && ChangeFilmTitle(dataRow, localIndex) |
                     AppSettings.OriginalTitle && ChangeFilmTitle(dataRow, originalIndex) |
                     AppSettings.InAlternative && ChangeFilmTitle(dataRow, alternativeIndex)))
                    result++;
            }
            Common.Dispose(enumerator);
            if (result != 0) UpdateTable("Films");
            return result;
        }
        return 0;
    }

    private bool ChangeFilmTitle(DataRow dataRow, int fieldIndex) {
        string title = GetString(dataRow, fieldIndex),
               newer = ChangeFilmTitle(title);
        if (title == newer) return false;
        dataRow[fieldIndex] = newer;
        return true;
    }

    /// <summary>
    /// Sentence case first, then each-word case, as the settings enable.
    /// </summary>
    public static string ChangeFilmTitle(string title) {
        if (AppSettings.AsSentence) title = InName.ToOtherCase(title, 1);
        return !AppSettings.InEachWord ? title : InName.ToOtherCase(title);
    }

    /// <summary>
    /// For each film with an image in fieldName, saves all its images from tableName; the main
    /// image is saved under the title and the others under the title plus ".01", ".02" in turn.
    /// </summary>
    public void ExportImages(string tableName, string fieldName, string folderPath, SaveAsImage saveImage) {
        IEnumerator enumerator = GetEnumerator("Films");
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            int imageID = GetInt32(dataRow, fieldName);
            if (imageID != 0) {
                string fullName = GetString(dataRow, TitleIndex),
                       otherName = GetString(dataRow, OtherIndex);
                int index = 0;
                foreach (int filmImage in GetItemIDs(tableName,
                IndexInTable(tableName, "FilmID"), GetItemID(dataRow))) {
                    SaveImage(folderPath, filmImage != imageID ?
                    fullName + string.Format(".{0:D2}", ++index) : fullName, otherName,
                    tableName, filmImage, saveImage); // Yes, The Cover Was With No Suffix
                }
            }
        }
        Common.Dispose(enumerator);
    }

    /// <summary>
    /// Same naming for person or friend photos; the other name falls back to the alternative name
    /// when empty or equal to the main name.
    /// </summary>
    public void ExportPhotos(string tableName, string tableLink, string folderPath, SaveAsImage saveImage) {
        IEnumerator enumerator = GetEnumerator(tableName);
        while (enumerator.MoveNext()) {
            string fullName, otherName = null;
            DataRow dataRow = (DataRow)enumerator.Current;
            int imageID = GetInt32(dataRow, "PhotoID");
            if (imageID != 0) {
                if (tableName == "Persons") {
                    fullName = GetPersonName(dataRow);
                    otherName = GetPersonName(dataRow, true);
                } else fullName = GetFullName(dataRow);
                if (Common.IsEmpty(otherName) || otherName == fullName)
                    otherName = GetAlternative(dataRow);
                int index = 0;
                foreach (int relImage in GetImageIDs(tableLink, GetItemID(dataRow)))
                    SaveImage(folderPath, relImage != imageID ?
                    fullName + string.Format(".{0:D2}", ++index) : fullName,
                    otherName, "Photos", relImage, saveImage); // Yes, The Cover Was With No Suffix
            }
        }
        Common.Dispose(enumerator);
    }

    /// <summary>
    /// Takes the film from the video when only the video is given, and writes the row at once,
    /// returning its ID.
    /// </summary>
    public int AddAction(string itemName, int filmID, int videoID, int friendID, int typeID, DateTime date,
    int fAssign, int fRemove, int vAssign, int vRemove) {
        DataRow dataRow = NewDataRow("Actions");
        if (filmID == 0 && videoID != 0)
            filmID = GetVideoFilm(videoID);
        dataRow["FilmID"] = filmID;
        dataRow["VideoID"] = videoID; dataRow["FriendID"] = friendID;
        dataRow["Action"] = itemName; dataRow["TypeID"] = typeID;
        dataRow["Date"] = date;
        dataRow["FAssigns"] = fAssign; dataRow["FRemoves"] = fRemove;
        dataRow["VAssigns"] = vAssign; dataRow["VRemoves"] = vRemove;
        return UpdateDataRow("Actions", dataRow);
    }

    /// <summary>
    /// True when the friend has an action matching every given filter: date range, film, video and
    /// type mask, where 0 or empty values mean any. With no filter at all it returns true without
    /// scanning.
    /// </summary>
    public bool ForFriend(int friendID, int filmID, int videoID, int types, DateTime fromDate, DateTime tillDate) {
        DataTable dataTable = GetDataTable("Actions");
        DataRow dataRow;
        bool fromNow = Common.IsEmpty(fromDate), tillNow = Common.IsEmpty(tillDate),
             inAllItems = videoID == 0, inAnyFilm = filmID == 0, allick = types == 0;
        bool result = false;
        if (allick && inAnyFilm && inAllItems && fromNow && tillNow) return true;
        IEnumerator enumerator = GetEnumerator(dataTable);
        int diIndex = IndexInTable(dataTable, "Date"),
            an1Index = IndexInTable(dataTable, "TypeID"),
            filmIndex = IndexInTable(dataTable, "FilmID"),
            videoIndex = IndexInTable(dataTable, "VideoID"),
            friendIndex = IndexInTable(dataTable, "FriendID");
        while (enumerator.MoveNext()) {
            dataRow = (DataRow)enumerator.Current;
            if (IsRowCorrect(dataRow)) {
                if (!fromNow || !tillNow) {
                    DateTime date = GetDateTime(dataRow, diIndex).Date;
                    // The lower bound always applies; the upper bound only when a till date is
                    // given.
                    if (date < fromDate || !tillNow && date > tillDate) continue;
                }
                if (GetInt32(dataRow, friendIndex) == friendID) {
                    if (inAnyFilm || GetInt32(dataRow, filmIndex) == filmID) {
                        if (inAllItems || GetInt32(dataRow, videoIndex) == videoID) {
                            if (allick || Common.HasFlag(types, GetInt32(dataRow, an1Index))) {
                                result = true; break;
                            }
                        }
                    }
                }
            }
        }
        Common.Dispose(enumerator);
        return result;
    }

    /// <summary>
    /// A numeric code is used as the ID itself; a missing row is created with the code as both
    /// names and the dictionary refreshed. Non-positive codes are returned without adding a row.
    /// </summary>
    public int GetAudioCodecID(string codecCode) {
        int codecID = Converters.ParseInt32(codecCode);
        if (codecID > 0 && GetDataRow("AudioCodecs", codecID) == null) {
            DataRow dataRow = NewDataRow("AudioCodecs");
            dataRow[1] = dataRow[2] = codecCode;
            dataRow[0] = codecID;
            UpdateDataRow("AudioCodecs", dataRow);
            UpdateDictionary("AudioCodecs");
        }
        return codecID;
    }

    /// <summary>
    /// Codes are normalized to four characters: shorter ones become "code", longer ones keep their
    /// first four. A match in column 3 gives its ID; otherwise a row is added only when canAdd is
    /// true.
    /// </summary>
    public int GetVideoCodecID(string codecCode, bool canAdd) {
        int result, codeLen = Common.Length(codecCode);
        if (codeLen == 0) return 0;
        if (codeLen < 4) codecCode = "code";
        if (codeLen > 4) codecCode = Common.Substring(codecCode, 4);
        DataRow dataRow = GetDataRow("VideoCodecs", 3, codecCode); // Ready PartCode
        if (dataRow != null) return GetItemID(dataRow);
        if (!canAdd) return 0;
        dataRow = NewDataRow("VideoCodecs");
        dataRow[1] = dataRow[2] = dataRow[3] = codecCode;
        result = UpdateDataRow("VideoCodecs", dataRow);
        UpdateDictionary("VideoCodecs"); return result;
    }

    /// <summary>
    /// Every instance reads ListTables; only the working database caches column positions and reads
    /// PlusTables, so the static person positions always come from the working database.
    /// </summary>
    private void ReadListTables() {

        AccessDatabase thatDatabase = database;

        foreach (string tableName in ListTables) thatDatabase.ReadTable(tableName);

        if (WorkingDatabase) {
        personLastName = IndexInTable("Persons", "LastName");
        personFirstName = IndexInTable("Persons", "FirstName");
        personFilmIndex = IndexInTable("PRoles", "FilmID");
        personRoleIndex = IndexInTable("PRoles", "RoleID");
        personSelfIndex = IndexInTable("PRoles", "PersonID");
        personInfoIndex = IndexInTable("PRoles", "Info");

        foreach (string tableName in PlusTables) thatDatabase.ReadTable(tableName);

        parentIndex = IndexInTable("Folders", "ParentID");
        folderIndex = IndexInTable("Folders", "FolderName");
        fileNameIndex = IndexInTable("Paths", "FileName");
        folderIDIndex = IndexInTable("Paths", "FolderID");

        volumeIndex = IndexInTable("Volumes", "VolumeName");
        diskTypeSet = IndexInTable("Volumes", "DiskTypeID");
        letterIndex = IndexInTable("Volumes", "VolumeLetters");
        diskCodeIndex = IndexInTable("DiskTypes", "DiskCode");
        }
    }

    /// <summary>
    /// Unknown names pass through unchanged.
    /// </summary>
    public static string MapTableName(string tableName) {
        int tableIndex = Array.IndexOf<string>(tableShort, tableName);
        return tableIndex < 0 ? tableName : tableNames[tableIndex];
    }

    /// <summary>
    /// The type list is parallel to tableNames, so the table must map into that list. A new person
    /// item also adds its birth place to auto-complete list 0.
    /// </summary>
    public static DataItem NewDataItem(string table, DataRow dataRow) {
        Type[] dataItems = { typeof(FilmDataItem), typeof(VideoDataItem), typeof(MediaDataItem), typeof(PersonDataItem),
            typeof(FriendDataItem), typeof(ActionDataItem), typeof(FilmSeenDataItem), typeof(StudioDataItem),typeof(SiteDataItem)};
        Type itemType = dataItems[Array.IndexOf<string>(tableNames, table = MapTableName(table))];
        DataItem dataItem = FromDataRow((DataItem)Activator.CreateInstance(itemType), dataRow);
        if (table == "Persons") { // See PersonDataItem()
            var partItem = (PersonDataItem)dataItem;
            AddAutoItem(0, partItem.BirthPlace);
        }
        return dataItem;
    }

    /// <summary>
    /// Seven auto-complete slots: autoItems holds lists set from outside, listItems the default
    /// collections created on demand. Slots 2 to 6 hold names of people with roles 2 to 6.
    /// </summary>
    private static IList[] autoItems = new IList[7];
    private static StringCollection[] listItems = new StringCollection[7];

    public static IList GetAutoItems(int index) {
        // Indexes above 1 need the role lists, so PrepareRoles runs first.
        if (index > 1) PrepareRoles();
        IList thisItems = autoItems[index],
            listCopy = listItems[index];
        return thisItems != null ? thisItems :
            listCopy ?? (listItems[index] = new StringCollection());
    }

    // Dirty code start
    public static void SetAutoItems(int index, IList items) {
        // Only replaces a slot that was already set.
        if (autoItems[index] != null) autoItems[index] = items;
    }

    public static void AddAutoItem(int index, string item) {
        if (!Common.IsEmpty(item)) {
            IList autoItems = GetAutoItems(index);
            // Indexes 0 and 1 split on '\x00', the others on commas; blanks and duplicates are
            // skipped.
            foreach (string autoItem in InName.Split(item, index < 2 ? '\x00' : ',')) {
                if (!Common.IsEmpty(autoItem) && !autoItems.Contains(autoItem))
                    autoItems.Add(autoItem);
            }
        }
    }

    private static bool roles;

    /// <summary>
    /// Fills slots 2 to 6 once per working database with the full and local names of every person
    /// holding roles 2 to 6, each person once per role. Open clears the roles flag.
    /// </summary>
    private static void PrepareRoles() {
        if (roles) return;
        roles = true;
        int roleID;
        DataRow dataRow;
        ArrayList[] peopleIDs = new ArrayList[5];
        VideoDatabase staticDatabase = working;
        IEnumerator enumerator = staticDatabase.GetEnumerator("PRoles");
        while (enumerator.MoveNext()) {
            dataRow = (DataRow)enumerator.Current;
            if (IsRowCorrect(dataRow)) {
                // Role 2 goes to list 0 of peopleIDs and later to auto-complete slot 2.
                roleID = GetInt32(dataRow, personRoleIndex) - 2;
                if (roleID >= 0 && roleID <= 4) {
                    ArrayList listIDs = peopleIDs[roleID];
                    if (listIDs == null) peopleIDs[roleID] = listIDs = new ArrayList();
                    int personID = GetInt32(dataRow, personSelfIndex);
                    if (!listIDs.Contains(personID)) listIDs.Add(personID);
                }
            }
        }
        for (roleID = 0; roleID < 5; roleID++) {
            ArrayList fullNames = peopleIDs[roleID];
            if (fullNames != null) {
                IList autoItems = GetAutoItems(roleID + 2);
                IEnumerator peopleEnumerator = fullNames.GetEnumerator();
                while (peopleEnumerator.MoveNext()) {
                    dataRow = staticDatabase.GetDataRow("Persons", (int)peopleEnumerator.Current);
                    autoItems.Add(GetFullName(dataRow));
                    autoItems.Add(GetLocalName(dataRow));
                }
            }
        }
        Common.Dispose(enumerator);
    }
    // Dirty code finish

    private ArrayList videoPlus;

    public FilmDataItem GetFilmItem(int filmID) {
        return (FilmDataItem)GetDataItem("Films", filmID);
    }

    public DataItem GetFilmItem(DataItem dataItem) {
        if (!(dataItem is FilmDataItem)) {
            var openItem = dataItem as OpenDataItem;
            if (openItem != null) return GetFilmItem(openItem.FilmID);
        }
        return dataItem;
    }

    /// <summary>
    /// Searches the cached list first, then builds an item from the row; the new item is cached
    /// only while notifications are off.
    /// </summary>
    public DataItem GetDataItem(string tableName, int itemID) {
        if (itemID > 0) {
            DataItem dataItem;
            // GetDataItems may rebuild the list when its size differs from the table.
            ArrayList items = GetDataItems(tableName = MapTableName(tableName));
            IEnumerator enumerator = items.GetEnumerator();
            while (enumerator.MoveNext()) {
                dataItem = (DataItem)enumerator.Current;
                if (dataItem.ItemID == itemID) return dataItem;
            }
            DataRow dataRow = GetDataRow(tableName, itemID);
            if (dataRow != null) {
                dataItem = NewDataItem(tableName, dataRow);
                if (!database.NotifyCurrent) items.Add(dataItem);
                return dataItem;
            }
        }
        return null;
    }

    public int FilmsCount { get { return GetItemsCount("Films"); } }
    public int NamesCount { get { return GetItemsCount("Himen"); } }

    public bool HasItems(string tableName) { return GetItemsCount(tableName) > 0; }
    public int GetItemsCount(string tableName) { return GetDataItems(tableName).Count; }

    public ArrayList GetDataItems(string tableName) {
        return GetDataItems(tableName, true);
    }

    /// <summary>
    /// Returns the cached, sorted list for a table, creating an empty one on first use. The list is
    /// rebuilt from all correct rows whenever its size differs from the table's row count; with
    /// force false a newly created list stays empty.
    /// </summary>
    private ArrayList GetDataItems(string tableName, bool force) {
        ArrayList items = (ArrayList)itemLists[tableName = MapTableName(tableName)];
        bool exists = items != null;
        if (!exists) itemLists[tableName] = items = new UniqueList();
        if (isOpen) {
            if (force || exists) {
                // A size mismatch triggers a full rebuild, so item objects are replaced rather
                // than updated.
                if (items.Count != GetRowsCount(tableName)) {
                    items.Clear();
                    IEnumerator enumerator = GetEnumerator(tableName);
                    while (enumerator.MoveNext()) {
                        DataRow dataRow = (DataRow)enumerator.Current;
                        if (IsRowCorrect(dataRow)) items.Add(NewDataItem(tableName, dataRow));
                    }
                    Common.Dispose(enumerator);
                    items.Sort();
                }
            }
        }
        return items;
    }

    /// <summary>
    /// Resets both the grouped item and the plain item for the video.
    /// </summary>
    public void ResetVideoItem(int itemID) {
        ResetDataItem(GetVideoItem(itemID, true));
        ResetDataItem(GetVideoItem(itemID, false));
    }

    public void ResetDataItems(string tableName) {
        ResetDataItems(GetDataItems(tableName, false));
    }

    private static void ResetDataItems(ArrayList dataItems) {
        IEnumerator enumerator = dataItems.GetEnumerator();
        while (enumerator.MoveNext()) ResetDataItem((DataItem)enumerator.Current);
    }

    private static void ResetDataItem(DataItem dataItem) {
        if (dataItem != null) dataItem.Reset();
    }

    public void ClearVideoPlus() {
        videoPlus = null;
    }

    /// <summary>
    /// The grouped video list exists only after GetVideoPlus built it; ClearVideoPlus and Close
    /// drop it.
    /// </summary>
    public bool VideoPlusIsSet { get { return videoPlus != null; } }

    public void ResetVideoPlus() {
        if (VideoPlusIsSet) ResetDataItems(videoPlus);
    }

    /// <summary>
    /// Resets the cached film item and tells Current.
    /// </summary>
    private void ResetFilmItem(int filmID) {
        ResetDataItem(GetFilmItem(filmID));
        Current.SetValue("ResetItem", "Films", filmID);
    }

    /// <summary>
    /// With plus the grouped list is searched, matching a group by its own ID or by any member ID.
    /// </summary>
    public VideoDataItem GetVideoItem(int itemID, bool plus) {
        if (itemID == 0) return null;
        if (plus) {
            ArrayList videos = GetVideoPlus();
            IEnumerator enumerator = videos.GetEnumerator();
            while (enumerator.MoveNext()) {
                var dataItem = (VideoDataItem)enumerator.Current;
                if (dataItem.ItemID == itemID || dataItem.Combined && (dataItem.ItemIDs).Contains(itemID))
                    return dataItem;
            }
            return null;
        } // The 'Plus' Item Has The Full Disk Image No Only the Title/Scene
        return (VideoDataItem)GetDataItem("Video", itemID);
    }

    public int FindVideoPlusItemID(VideoDataItem dataItem) {
        VideoDataItem plusItem = FindVideoPlusItem(dataItem);
        return plusItem == null ? 0 : plusItem.VideoID;
    }

    public VideoDataItem FindVideoPlusItem(VideoDataItem dataItem) {
        ArrayList items; bool forID, inList; int index;
        return FindVideoPlusItem(dataItem,
            out items, out forID, out inList, out index);
    }

    /// <summary>
    /// Finds the group of the same film that contains this video: sameID means it is the group's
    /// own video, inList that it is in the member list, and index is the group's position in
    /// videoPlus.
    /// </summary>
    private VideoDataItem FindVideoPlusItem(VideoDataItem dataItem,
    out ArrayList videos, out bool sameID, out bool inList, out int index)
    {
        index = 0; videos = null; inList = sameID = false;
        if (isOpen && VideoPlusIsSet) {
            int videoID = dataItem.VideoID;
            for (int i = 0; i < videoPlus.Count; i++) {
                var plusItem = (VideoDataItem)videoPlus[i];
                if (plusItem.FilmID == dataItem.FilmID) {
                    videos = plusItem.ItemIDs;
                    bool forItemID = plusItem.VideoID == videoID, contains = videos != null &&
                        videos.Contains(videoID);
                    if (forItemID || contains) {
                        sameID = forItemID; inList = contains;
                        index = i; return plusItem;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Adds a video to the grouped list: a non-DVD, non-unique video joins the first group of the
    /// same film with a different file, adding to its count, size and total length; otherwise it
    /// becomes a new group of count 1 and newItem is set. On the first merge the group's member
    /// lists start with its own video. Returns the group.
    /// </summary>
    public VideoDataItem AddToVideoPlus(VideoDataItem dataItem, ref bool newItem) {
        if (!isOpen || !VideoPlusIsSet) return null;
        if (!newItem) ResetFilmItem(dataItem.FilmID); // Need to recreate MediaLength
        VideoDataItem plusItem;
        TimeSpan thisTime = Converters.ParseTime(dataItem.MediaLength);
        decimal size = dataItem.MediaSize;
        if (!dataItem.VideoDVD && !dataItem.UniqueItem) {
            IEnumerator enumerator = videoPlus.GetEnumerator();
            while (enumerator.MoveNext()) {
                plusItem = (VideoDataItem)enumerator.Current;
                if (!plusItem.UniqueItem && plusItem.FilmID == dataItem.FilmID &&
                    !plusItem.VideoDVD && !Common.SameNames(plusItem.File, dataItem.File)) {
                    plusItem.Count++;
                    plusItem.Media += size;
                    plusItem.Total += thisTime;
                    if (plusItem.InPaths == null) {
                        plusItem.ItemIDs = new ArrayList {plusItem.VideoID};
                        plusItem.InPaths = Arrays.GetList(plusItem.FullPath);
                        plusItem.Lengths = Arrays.GetList(plusItem.MediaLength);
                    }
                    plusItem.Lengths.Add(dataItem.MediaLength);
                    plusItem.InPaths.Add(dataItem.FullPath);
                    plusItem.ItemIDs.Add(dataItem.VideoID);
                    plusItem.ResetInPlus();
                    return plusItem;
                }
            }
        }
        plusItem = (VideoDataItem)dataItem.Clone();
        plusItem.Total = thisTime;
        plusItem.Media = size;
        plusItem.Count = 1;
        videoPlus.Add(plusItem);
        newItem = true;
        return plusItem;
    }

    /// <summary>
    /// Takes a video out of its group. A member of a multi-video group is subtracted from the
    /// totals and removed from the parallel lists. If it was the group's own video, the group is
    /// rebuilt from a clone of the first remaining member carrying the totals, or dropped if that
    /// item cannot be found; a single video's group is removed. With one member left the member
    /// lists are cleared.
    /// </summary>
    public void RemoveFromPlus(VideoDataItem dataItem) {
        VideoDataItem plusItem, tailItem; ArrayList videos; bool sameID, inList; int index;
        plusItem = FindVideoPlusItem(dataItem, out videos, out sameID, out inList, out index);
        if (plusItem == null) return; ResetFilmItem(dataItem.FilmID);
        StringCollection lengths = plusItem.Lengths, paths = plusItem.InPaths;
        // inList means there are many of items in plus - changes are only in there
        if (inList) {
            plusItem.Total -= Converters.ParseTime(dataItem.MediaLength);
            plusItem.Media -= dataItem.MediaSize; plusItem.Count--;
            // The three lists are parallel, so the same position is removed from each.
            if (!Common.IsEmpty(videos)) { // Dirty code start
                int scene = videos.IndexOf(dataItem.ItemID);
                videos.RemoveAt(scene);
                lengths.RemoveAt(scene);
                paths.RemoveAt(scene);
            } // Dirty code finish
        }
        if (sameID) {
            if (inList) { // Dirty code start
                DataItem sceneItem = GetDataItem("Video", (int)videos[0]);
                if (sceneItem != null) {
                    tailItem = (VideoDataItem)sceneItem.Clone();
                    tailItem.Total = plusItem.Total;
                    tailItem.Media = plusItem.Media;
                    tailItem.Count = plusItem.Count;
                    tailItem.InPaths = paths;
                    tailItem.Lengths = lengths;
                    tailItem.ItemIDs = videos;
                    videoPlus[index] = plusItem = tailItem;
                } else {
                    videoPlus.RemoveAt(index);
                    return;
                }
            } else { // Remove the item completely
                videoPlus.RemoveAt(index);
                return;
            } // Dirty code finish
        }
        if (inList) {
            plusItem.ResetInPlus();
            if (videos.Count == 1) { // We are left for only 1 item
                plusItem.ItemIDs = null; plusItem.Lengths = null; plusItem.InPaths = null;
            }
        }
    }

    /// <summary>
    /// Refreshes the group holding this video and resets its film item.
    /// </summary>
    public void SetInVideoPlus(VideoDataItem dataItem) {
        VideoDataItem plusItem = FindVideoPlusItem(dataItem);
        if (plusItem != null) {
            plusItem.Update();
            ResetFilmItem(plusItem.FilmID);
        }
    }

    public void RemovePlusItem(VideoDataItem dataItem) {
        if (isOpen && VideoPlusIsSet) videoPlus.Remove(dataItem);
    }

    /// <summary>
    /// Builds the grouped list from all Video items on the first call after opening; afterwards
    /// returns it as is.
    /// </summary>
    public ArrayList GetVideoPlus() {
        if (isOpen && !VideoPlusIsSet) {
            videoPlus = new UniqueList();
            IEnumerator enumerator = GetDataItems("Video").GetEnumerator();
            while (enumerator.MoveNext()) {
                bool newItem = true;
                AddToVideoPlus((VideoDataItem)enumerator.Current, ref newItem);
            }
        }
        return videoPlus;
    }

    /// <summary>
    /// Copies every cached item back into its row, then writes the table.
    /// </summary>
    public void UpdateDataItems(string tableName) {
        IEnumerator enumerator = GetDataItems(tableName, false).GetEnumerator();
        while (enumerator.MoveNext()) ((DataItem)enumerator.Current).FillDataRow(); // No SaveDataRow()
        UpdateTable(tableName);
    }

    /// <summary>
    /// Rebuilds one role column of a film from PRoles and copies the value into the cached film
    /// item as well.
    /// </summary>
    private void SetInRole(int filmID, int roleID)
    {
        DataRow dataRow = GetFilmRow(filmID); if (dataRow == null) return;
        string columnName = ColumnNames[roleID]; DataItem dataItem = GetFilmItem(filmID);
        string newValues = GetInRole(filmID, roleID);
        dataRow[columnName] = newValues;
        if (dataItem != null) Reflected.SetItemString(dataItem, columnName, newValues);
    }

    /// <summary>
    /// Toggles a person's role in a film: an existing PRoles row is deleted, otherwise one is
    /// added; role 0 is treated as role 1.
    /// </summary>
    public void SwitchPerson(int filmID, int personID, int roleID) {
        if (filmID > 0 && personID > 0) {
            if (roleID == 0) roleID = 1;
            DataRow dataRow = FindInRole(filmID, personID, roleID);
            if (dataRow != null) DeleteDataRow(dataRow); else AddNewInRole(filmID, personID, roleID);
            filmItems.Remove(personID);
            SetInRole(filmID, roleID);
        }
    }

    /// <summary>
    /// Deletes a film with every row that refers to it: its videos with their media and actions
    /// first, then the rows of the other filmTables, then the film row.
    /// </summary>
    public void RemoveMovie(int itemID) {
        DataRow dataRow = GetFilmRow(itemID);
        if (dataRow != null) {
            ArrayList listLists = GetDataRows(filmTables, "FilmID", itemID);
            ArrayList videoIDs = (ArrayList)listLists[0];
            IEnumerator enumerator = videoIDs.GetEnumerator();
            while (enumerator.MoveNext()) RemoveVideo(GetItemID((DataRow)enumerator.Current));
            RemoveFromLists(listLists, false);
            DeleteDataRow(dataRow);
        }
    }

    public void RemoveVideo(int itemID) {
        DataRow dataRow = GetDataRow("Video", itemID);
        if (dataRow != null) {
            RemoveFromLists(GetDataRows(videoTables, "VideoID", itemID), false);
            DeleteDataRow(dataRow);
        }
    }

    /// <summary>
    /// Deletes a person, photos used by no one else, its PRoles rows and its film cache entry;
    /// films it appeared in get their role text rebuilt.
    /// </summary>
    public void RemovePerson(int itemID) {
        DataRow dataRow = GetDataRow("Persons", itemID);
        if (dataRow != null) {
            ArrayList listLists = GetDataRows(personTables, "PersonID", itemID);
            RemovePhotos((ArrayList)listLists[0], "PPhotos", "FPhotos", 0);
            RemoveFromLists(listLists, true);
            filmItems.Remove(itemID);
            DeleteDataRow(dataRow);
        }
    }

    public void RemoveFriend(int itemID) {
        DataRow dataRow = GetDataRow("Friends", itemID);
        if (dataRow != null) {
            ArrayList listLists = GetDataRows(friendTables, "FriendID", itemID);
            RemovePhotos((ArrayList)listLists[0], "FPhotos", "PPhotos", 0);
            RemoveFromLists(listLists, false);
            DeleteDataRow(dataRow);
        }
    }

    public void RemovePhoto(string tableName, int photoID, int itemID) {
        RemovePhotos(GetDataRows(tableName, photoID), tableName,
            tableName == "FPhotos" ? "PPhotos" : "FPhotos", itemID);
    }

    /// <summary>
    /// For each link row, the image in Photos is removed when this is its only link in its own
    /// table and it has no link in the other table. With a nonzero itemID the link row itself is
    /// deleted when it belongs to that owner.
    /// </summary>
    public void RemovePhotos(ArrayList listPhoto, string name, string next, int itemID) {
        IEnumerator enumerator = listPhoto.GetEnumerator();
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            int imageID = GetItemID(dataRow);
            if (GetDataRows(name, imageID).Count == 1 && GetDataRows(next, imageID).Count == 0)
                RemoveDataRow("Photos", imageID);
            if (itemID != 0 && GetInt32(dataRow, linkOwner) == itemID) DeleteDataRow(dataRow);
        }
    }

    public void RemoveMedia(int itemID) { RemoveDataRow("Media", itemID); }
    public void RemoveFDone(int itemID) { RemoveDataRow("Actions", itemID); }
    public void RemoveFSeen(int itemID) { RemoveDataRow("FilmSeen", itemID); }

    private ArrayList GetDataRows(string[] tableNames, string fieldName, int itemID) {
        ArrayList allLists = new ArrayList();
        foreach (string tableName in tableNames) allLists.Add(GetDataRows(tableName, fieldName, itemID));
        return allLists;
    }

    /// <summary>
    /// Deletes all rows of each list. For a person's PRoles rows the film and role of each deleted
    /// row are kept, and those films' role columns are rebuilt after the deletions, so the removed
    /// person no longer appears.
    /// </summary>
    private void RemoveFromLists(ArrayList listLists, bool forPersons) {
        IEnumerator enumerator = listLists.GetEnumerator();
        while (enumerator.MoveNext()) {
            var lists = (ArrayList)enumerator.Current;
            if (!Common.IsEmpty(lists)) {
                ArrayList filmsIDs = new ArrayList(), roleIDs = new ArrayList();
                bool fromRoles = forPersons && GetTableName((DataRow)lists[0]) == "PRoles";
                IEnumerator listEnumerator = lists.GetEnumerator();
                while (listEnumerator.MoveNext()) {
                    DataRow dataRow = (DataRow)listEnumerator.Current;
                    if (fromRoles) {
                        filmsIDs.Add(GetInt32(dataRow, personFilmIndex));
                        roleIDs.Add(GetInt32(dataRow, personRoleIndex));
                    }
                    DeleteDataRow(dataRow);
                }
                if (fromRoles) {
                    for (int modifiedFilm = 0; modifiedFilm < filmsIDs.Count; modifiedFilm++)
                        SetInRole((int)filmsIDs[modifiedFilm], (int)roleIDs[modifiedFilm]);
                }
            }
        }
    }

    // Dirty code finish

    public bool HasWordsInTags(string[] words, int tags = -1) {
        // tags 0 means no tags and -1 every tag; otherwise only tags whose ID is flagged in the
        // mask are checked. A word matches when it is a prefix of the abbreviation in column 2 or
        // the full name in column 1, or the other way round.
        if (tags == 0) return false;
        bool result = false;
        IEnumerator enumerator = GetEnumerator("Tags");
        while (!result && enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            if (IsRowCorrect(dataRow)) {
                if (tags == -1 || Common.HasFlag(tags, GetItemID(dataRow))) {
                    foreach (string word in words) {
                        string abbreviation = GetString(dataRow, 2), fullName = GetString(dataRow, 1);
                        if (Common.HasAsPrefix(abbreviation, word) || Common.HasAsPrefix(fullName, word) ||
                            Common.HasAsPrefix(word, abbreviation, fullName)) { result = true; break; }
                    }
                }
            }
        }
        Common.Dispose(enumerator);
        return result;
    }

    /// <summary>
    /// Searches all three titles, and the short description when WordsInShort is set.
    /// </summary>
    public bool HasWordsInFilm(string[] words, int filmID, bool wholeWords, bool strict = false) {
        DataRow dataRow = GetFilmRow(filmID);
        return Common.HasInArray(GetFilmLocal(dataRow), words, wholeWords, strict) ||
          Common.HasInArray(GetFilmOriginal(dataRow), words, wholeWords, strict) ||
          Common.HasInArray(GetFilmAlternative(dataRow), words, wholeWords, strict) ||
          AppSettings.WordsInShort && Common.HasInArray(GetString(dataRow, "Short"), words, wholeWords, strict);
    }

    public ArrayList GetMovieMedia(int itemID) { return GetMediaItems("FilmID", itemID); }
    public ArrayList GetVideoMedia(int itemID) { return GetMediaItems("VideoID", itemID); }
    public StringCollection GetMovieMediaPaths(int itemID) { return GetMediaPaths("FilmID", itemID); }
    public StringCollection GetVideoMediaPaths(int itemID) { return GetMediaPaths("VideoID", itemID); }

    private ArrayList GetMediaItems(string fieldName, int itemID) {
        return GetDataRows("Media", fieldName, itemID);
    }

    /// <summary>
    /// Resolved paths of the item's media files that exist, each listed once.
    /// </summary>
    private StringCollection GetMediaPaths(string fieldName, int itemID) {
        StringCollection result = new StringCollection();
        int mediaPathIndex = IndexInTable("Media", "PathID");
        IEnumerator enumerator = GetMediaItems(fieldName, itemID).GetEnumerator();
        while (enumerator.MoveNext()) {
            string mediaPath = GetWorkingPath(GetPath(GetInt32(
                (DataRow)enumerator.Current, mediaPathIndex)), false);
            if (FileSystem.FileExists(mediaPath) && !result.Contains(mediaPath)) result.Add(mediaPath);
        }
        return result;
    }

    public string GetSeenPlace(int placeID) {
        return FromDictionary("SeenPlaces", placeID);
    }

    public string GetPhotoPlace(int placeID) {
        return FromDictionary("PhotoPlaces", placeID);
    }

    /// <summary>
    /// Falls back to the name, column 1 under LocalNames and column 2 otherwise, when the place has
    /// no info.
    /// </summary>
    public string GetPlaceInfo(int placeID, bool photo) {
        string name = photo ? "PhotoPlaces" : "SeenPlaces",
               info = GetString(name, "Info", placeID);
        return Common.IsEmpty(info) ?
        GetString(name, LocalNames ? 1 : 2, placeID) : info;
    }

    public int GetFolderID(DataRow dataRow) {
        return GetInt32(dataRow, folderIDIndex);
    }

    public int GetFolderID(int pathID) {
        return GetFolderID(GetDataRow("Paths", pathID));
    }

    /// <summary>
    /// Combines the folder chain with the file name; building the folder also updates the get*
    /// volume fields.
    /// </summary>
    public string GetPath(int pathID) {
        DataRow dataRow = GetDataRow("Paths", pathID);
        return dataRow == null ? null : Paths.Combine(GetFolder(GetFolderID(dataRow)),
            GetString(dataRow, fileNameIndex));
    }

    /// <summary>
    /// Finds the Paths row for a real file path: the volume is resolved into the set* fields first,
    /// then rows with the same file name are checked for the same folder on the same volume. 0 when
    /// the volume is unknown or nothing matches.
    /// </summary>
    private int GetPath(string path) {
        if (SetDriveVolume(path) != 0) {
            IEnumerator enumerator = GetDataRows(GetDataTable("Paths"),
                fileNameIndex, Path.GetFileName(path), true).GetEnumerator();
            path = Path.GetDirectoryName(path);
            while (enumerator.MoveNext()) {
                DataRow dataRow = (DataRow)enumerator.Current;
                if (TheSameFolder(path, GetFolderID(dataRow))) return GetItemID(dataRow);
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the existing row's ID or adds a Paths row with its folder chain; 0 if the folder
    /// could not be recorded.
    /// </summary>
    public int SetPath(string filePath) {
        int pathID = GetPath(filePath);
        if (pathID == 0) {
            DataRow dataRow = NewDataRow("Paths");
            dataRow[fileNameIndex] = Path.GetFileName(filePath);
            if (SetFolderPath(dataRow, Path.GetDirectoryName(filePath), false))
                return UpdateDataRow("Paths", dataRow);
        }
        return pathID;
    }

    /// <summary>
    /// GetFolder sets getVolumeName as it builds the path, so the volume comparison sees the stored
    /// folder's own volume.
    /// </summary>
    private bool TheSameFolder(string folder, int folderID) {
        return TheSameName(folder, GetFolder(folderID)) && TheSameName(setVolumeName, getVolumeName);
    }

    private string GetFolder(int folderID) {
        string result = null;
        DataRow dataRow = GetDataRow("Folders", folderID);
        return dataRow == null ? null : BuildFolder(dataRow, ref result);
    }

    /// <summary>
    /// Returns the ID of the folder row for a path, creating missing rows up to the root. A root
    /// path such as "D:\" has no file name, so its own text becomes the name and its parent is the
    /// volume ID rather than a folder. Parents are created before children, so their rows come
    /// earlier in the table.
    /// </summary>
    public int SetFolder(string folderPath, bool setVolume) {
        if (setVolume) SetDriveVolume(folderPath);
        DataRow dataRow; bool empty;
        string folderName = Path.GetFileName(folderPath);
        if (empty = Common.IsEmpty(folderName)) folderName = folderPath; // Is path rooted?
        // With false the base method gives row IDs, each tested against path and volume.
        IEnumerator enumerator = GetDataRows(GetDataTable("Folders"),
            folderIndex, folderName, false).GetEnumerator();
        while (enumerator.MoveNext()) {
            int existingID = (int)enumerator.Current;
            if (TheSameFolder(folderPath, existingID)) return existingID;
        }
        dataRow = NewDataRow("Folders");
        dataRow[folderIndex] = folderName;
        // For "D:\Movies\Old" this recurses on "D:\Movies" and then on "D:\", whose parent becomes
        // setVolumeID.
        dataRow[parentIndex] = empty ? setVolumeID : SetFolder(Path.GetDirectoryName(folderPath), false);
        return UpdateDataRow("Folders", dataRow);
    }

    private bool SetFolderPath(DataRow dataRow, string folderPath, bool setVolume) {
        int folderID = SetFolder(folderPath, setVolume);
        if (folderID == 0) return false;
        dataRow[folderIDIndex] = folderID;
        return true;
    }

    public bool SetFolderPath(int pathID, string folderPath) {
        if (SetFolderPath(GetDataRow("Paths", pathID), folderPath, true)) {
            UpdateTable("Paths"); return true;
        }
        return false;
    }

    public void NewFolderName(int pathID, string folderName) {
        GetDataRow("Folders", GetFolderID(GetDataRow("Paths", pathID)))[folderIndex] = folderName;
        UpdateTable("Folders");
    }

    public string GetParentFolder(DataRow dataRow) {
        return GetFolder(GetInt32(dataRow, parentIndex));
    }

    /// <summary>
    /// Prepends folder names walking up the parents until the path is rooted; the root's parent is
    /// a Volumes ID, from which the get* fields are set and the drive letter recorded. A missing or
    /// incorrect row returns the path collected so far.
    /// </summary>
    private string BuildFolder(DataRow fromRow, ref string folder) {
        if (!IsRowCorrect(fromRow)) return folder; // Recursive function
        int parentID = GetInt32(fromRow, parentIndex);
        folder = Paths.Combine(GetString(fromRow, folderIndex), folder);
        if (!Path.IsPathRooted(folder)) {
            return BuildFolder(GetDataRow("Folders", parentID), ref folder); // Recursive
        }
        // Dirty code start:
        getVolumeName = null;
        DataRow typeRow = GetDataRow("Volumes", parentID);
        if (typeRow != null) {
            getVolumeID = parentID;
            getDiskType = GetInt32(typeRow, diskTypeSet);
            getVolumeName = GetString(typeRow, volumeIndex);
            getDriveCode = GetString("DiskTypes", diskCodeIndex, getDiskType);
            // Every resolved path adds its drive letter to the volume's letter list.
            SetLetter(typeRow, FileSystem.DriveLetter(folder));
        } // Dirty code finish
        return folder;
    }

    public string GetVolume(DataRow dataRow) {
        return GetString(GetDataRow("Volumes",
            GetInt32(dataRow, parentIndex)), volumeIndex);
    }

    public void NewVolumeName(int itemID, string volumeName) {
        GetDataRow("Volumes", itemID)[volumeIndex] = volumeName;
        UpdateTable("Volumes");
    }

    /// <summary>
    /// 0 when FileSystem gives no drive code for the path.
    /// </summary>
    public int SetDriveVolume(string realPath) {
        string driveCode;
        string setVolume = FileSystem.GetInVolume(realPath, out driveCode);
        return driveCode != null ? SetVolume(FileSystem.DriveLetter(realPath), setVolume,
            driveCode) : 0;
    }

    /// <summary>
    /// Records the drive code and the volume name, falling back to the code for an unnamed volume,
    /// and returns the volume ID.
    /// </summary>
    public int SetVolume(char letter, string volumeName, string driveCode) {
        setDriveCode = driveCode; return setVolumeID = SetVolume(letter,
        setVolumeName = Common.IfEmpty(volumeName, driveCode));
    }

    /// <summary>
    /// A known volume name gets the letter added; a new one gets a row with the letter and the disk
    /// type for setDriveCode, written at once.
    /// </summary>
    private int SetVolume(char letter, string volumeName) {
        DataRow dataRow = GetDataRow("Volumes", volumeIndex,
            volumeName = FileSystem.GetVolumeName(volumeName));
        if (dataRow != null) {
            SetLetter(dataRow, letter);
            return GetItemID(dataRow);
        }
        dataRow = NewDataRow("Volumes");
        dataRow[volumeIndex] = volumeName;
        dataRow[letterIndex] = Common.GetString(letter);
        dataRow[diskTypeSet] = GetDiskCodeID(setDriveCode);
        return UpdateDataRow("Volumes", dataRow);
    }

    private bool SetLetter(ref string letters, char letter) {
        if (Common.HasIn(letters, letter)) return false;
        string oneLetter = Common.GetString(letter); int font = Common.Length(letters);
        if (font == 0) letters = oneLetter;
        else {
            if (font == 16) {
                font--; letters = Common.PrevString(letters);
            }
            int index = 0;
            for (; index < font && letters[index] < letter; index++) { }
            letters = letters.Insert(index, oneLetter);
        }
        return true;
    }

    private void SetLetter(DataRow dataRow, char letter) {
        string letters = GetString(dataRow, letterIndex);
        if (SetLetter(ref letters, letter)) {
            dataRow[letterIndex] = letters;
            UpdateTable("Volumes", dataRow);
        }
    }

    private int GetDiskCodeID(string diskCode) {
        DataRow dataRow = GetDataRow("DiskTypes", diskCodeIndex, diskCode);
        return dataRow == null ? GetDiskCodeID("UF") : GetItemID(dataRow);
    }

    public StringCollection FindNewVideos() {
        var newPaths = new StringCollection();
        foreach (string thisPath in videoFolders) {
            string[] thosePaths = Paths.GetFilePaths(thisPath, null);
            foreach (string thatPath in thosePaths) {
                if (Local.IsVideoFile(thatPath) && !FileNameExist(Path.GetFileName(thatPath)))
                    newPaths.Add(thatPath);
            }
        }
        return newPaths;
    }

    private bool FileNameExist(string fileName) {
        bool result = false;
        IEnumerator enumerator = GetEnumerator("Paths");
        while (enumerator.MoveNext()) {
            if (Common.SameNames(GetString((DataRow)enumerator.Current, fileNameIndex), fileName)) {
                result = true; break;
            }
        }
        Common.Dispose(enumerator);
        return result;
    }

    public int FindTheVideo(VideoDataItem item) {
        DataRow dataRow; int result = 0, dataCode = item.MediaCode;
        IEnumerator enumerator = GetEnumerator("Video");
        int codeIndex = IndexInTable("Video", "MediaCode");
        int sizeIndex = IndexInTable("Video", "MediaSize");
        while (enumerator.MoveNext()) {
            dataRow = (DataRow)enumerator.Current;
            if (IsRowCorrect(dataRow) && dataCode == GetInt32(dataRow, codeIndex) &&
                item.MediaSize == (decimal)GetItem(dataRow, sizeIndex)) {
                if (dataCode != 0 || item.Date == GetDateTime(dataRow, "Date") &&
                    item.FrameWidth == (short)GetItem(dataRow, "FrameWidth") &&
                    item.FrameHeight == (short)GetItem(dataRow, "FrameHeight")) {
                    result = GetItemID(dataRow);
                    break;
                }
            }
        }
        Common.Dispose(enumerator);
        return result;
    }

    public int FindTheMedia(MediaBaseItem item) {
        DataRow dataRow; int result = 0;
        IEnumerator enumerator = GetEnumerator("Media");
        while (enumerator.MoveNext()) {
            dataRow = (DataRow)enumerator.Current;
            if (item.PathID == GetInt32(dataRow, "PathID")) {
                result = GetItemID(dataRow);
                break;
            }
        }
        Common.Dispose(enumerator);
        return result;
    }

    public int GetVideoFilm(int videoID) {
        return GetInt32("Video", "FilmID", videoID);
    }

    public int[] FindAllVideo(int filmID) {
        return ToArrayIDs(GetFilmItems("Video", filmID, true));
    }

    public int FindFirstVideo(int filmID) {
        return FindFilmItem("Video", filmID, false);
    }

    public int FindFirstAction(int filmID) {
        return FindFilmItem("Actions", filmID, false);
    }

    public int FindFirstSeen(int filmID) {
        return FindFilmItem("FilmSeen", filmID, false);
    }

    public FilmSeenDataItem LastSeenItem(int filmID) {
        return (FilmSeenDataItem)FindFilmItem("FilmSeen", filmID, true, false);
    }

    private int FindFilmItem(string tableName, int filmID, bool last) {
        object item = FindFilmItem(tableName, filmID, last, true);
        return item == null ? 0 : (int)item;
    }

    private object FindFilmItem(string tableName, int filmID, bool last, bool itemID) {
        ArrayList items = GetFilmItems(tableName, filmID, itemID);
        int count = items.Count;
        return count == 0 ? null : items[last ? count - 1 : 0];
    }

    private ArrayList GetFilmItems(string tableName, int filmID, bool itemID) {
        var dataItems = new ArrayList();
        IEnumerator enumerator = GetDataItems(tableName).GetEnumerator();
        while (enumerator.MoveNext()) { OpenDataItem dataItem = (OpenDataItem)enumerator.Current;
            if (dataItem.FilmID == filmID) dataItems.Add(itemID ? dataItem.ItemID : (object)dataItem);
        }
        return dataItems;
    }

    public StringCollection GetFolders(bool video) {
        return video ? videoFolders : mediaFolders;
    }

    public void ExtendFolders() {
        var parents = new StringCollection(); string parent;
        foreach (string folder in Arrays.ToArray(videoFolders)) {
            parent = Path.GetDirectoryName(folder);
            if (Common.Length(parent) > 3 && !parents.Contains(parent) &&
                !Common.EndsWith(Paths.GetAsSpecialName(parent), '|')) {
                parents.Add(parent);
                ExtendFolders(parent);
            }
        }
    }

    private void ExtendFolders(string parent) {
        if (!Common.HasInString(parent, "torrent")) {
            switch (Common.From(Path.GetFileName(parent))) {
                case '_': case 'z': break;
                default: if (Paths.GetFileCount(parent, null) != 0) {
                    AddFolderPath(parent, true);
                }
                break;
            }
            foreach (string child in Directory.GetDirectories(parent))
                ExtendFolders(child);
        }
    }

    public bool InFolders(string path, int kind) {
        bool console = kind == 2; StringEnumerator enumerator = GetFolders(kind != 0).GetEnumerator();
        while (enumerator.MoveNext()) { string folder = enumerator.Current;
            if (Common.HasAsPrefix(path, folder, 4) || console && Common.HasAsPrefix(path,
                        Path.GetDirectoryName(folder), 4)) return true;
        } return Common.AskFor("InFolder", console ? path : Path.GetDirectoryName(path));
    }

    public void SetDataFolders() {
        SetDataFolders("Video", videoFolders);
        SetDataFolders("Media", mediaFolders);
    }

    private void SetDataFolders(string tableName, StringCollection folders) {
        folders.Clear();
        if (!isOpen) return;
        DataTable pathsTable = GetDataTable("Paths");
        StringCollection missingFolders = new StringCollection();
        string folderPath; IEnumerator enumerator = GetEnumerator(tableName);
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            if (IsRowCorrect(dataRow)) {
                folderPath = GetFolder(GetFolderID(GetDataRow(pathsTable, GetInt32(dataRow, "PathID"))));
                if (!Common.IsEmpty(folderPath) && !folders.Contains(folderPath) && !missingFolders.Contains(folderPath)
                    && FileSystem.VolumeReady(getVolumeName)) {
                    bool exists = FileSystem.FolderExists(folderPath);
                    if (!exists) {
                        missingFolders.Add(folderPath);
                        exists = FileSystem.FolderExists(folderPath = GetRealPath(folderPath));
                    }
                    if (exists) AddFolderPath(folderPath, folders);
                }
            }
        }
        Common.Dispose(enumerator); Arrays.Sort(folders);
    }

    public void AddFolderPath(string folderPath, bool video) {
        AddFolderPath(folderPath, GetFolders(video));
    }

    private void AddFolderPath(string path, StringCollection folders) {
        if (!Common.IsEmpty(path) && !Config.Current.IsPlayingFolder(path)) { int index = 0;
            for (int count = folders.Count; index < count; index++) {
                int compare = string.Compare(path, folders[index], true);
                if (compare < 0) break;
                if (compare == 0) return;
            } folders.Insert(index, path);
        }
    }

    private string GetRealPath(string path) {
        FileSystem.GetRealPath(ref path, getVolumeName, getDriveCode);
        return path;
    }

    private string GetFromDataFolders(string filePath, bool video, bool once) {
        if (Common.IsEmpty(filePath)) return null;
        string justName = Path.GetFileName(filePath), 
               series = Path.GetFileNameWithoutExtension(filePath),
               folder = filePath, serial = justName;
        bool folderless = false; StringCollection parents = null;
        bool exact = Path.IsPathRooted(filePath);
        if (exact) for (; once || InName.CanBeSerialName(series, true); once = false) {
            folder = Path.GetDirectoryName(folder);
            series = Path.GetFileName(folder);
            if (Common.IsEmpty(series)) break;
            serial = Path.Combine(series, serial);
            if (parents == null) parents = new StringCollection();
            folderless = true;
        }
        StringEnumerator enumerator = GetFolders(video).GetEnumerator();
        while (enumerator.MoveNext()) { folder = enumerator.Current;
            if (folderless) {
                do { series = Path.GetFileName(folder);
                    folder = Path.GetDirectoryName(folder);
                } while (InName.CanBeSerialName(series, true));
                if (Common.IsEmpty(folder) || parents.Contains(folder)) continue;
                parents.Add(folder);
            }
            string wholePath = Path.Combine(folder, serial);
            if (FileSystem.FileExists(wholePath)) return wholePath;
        }
        if (exact && !once) {
            if (!folderless && Common.HasDigit(InName.RemoveInBrackets(series)))
                filePath = GetFromDataFolders(filePath, video, true);
            if (!FileSystem.FileExists(filePath)) {
                justName = FileSystem.InCDRomPath(justName);
                if (justName != null) return justName;
            }
        }
        return filePath;
    }

    public string GetWithYear(string name, int filmID, DataRow dataRow) {
        if (dataRow == null) dataRow = GetFilmRow(filmID);
        int year = Convert.ToInt32(GetItem(dataRow, "Year"));
        return year == 0 ? name : Common.PlusSet(name, year);
    }

    public bool FindFilmVideo(int filmID, bool withYear) {
        DataRow dataRow = GetFilmRow(filmID);
        string filmLocal = GetFilmLocal(dataRow),
               filmOriginal = GetFilmOriginal(dataRow),
               filmAlternative = GetFilmAlternative(dataRow);
        if (withYear) {
            if (!HasStuff(dataRow, "Year")) return false;
            filmOriginal = GetWithYear(filmOriginal, filmID, dataRow);
            filmAlternative = GetWithYear(filmAlternative, filmID, dataRow);
            filmLocal = GetWithYear(filmLocal, filmID, dataRow);
        }
        bool result = AddFilmVideo(filmOriginal, filmID) || !TheSameName(filmAlternative, filmOriginal) &&
            AddFilmVideo(filmAlternative, filmID) || !TheSameName(filmLocal, filmOriginal) &&
            !TheSameName(filmLocal, filmAlternative) && AddFilmVideo(filmLocal, filmID);
        return result || withYear ? result : FindFilmVideo(filmID, true);
    }

    private bool AddFilmVideo(string filmName, int filmID) {
        filmName = Paths.GetValidName(filmName);
        string filePath = GetFromDataFolders(filmName + ".avi", true, false);
        if (!Path.IsPathRooted(filePath)) filePath = GetFromDataFolders(filmName + ".mkv", true, false);
        if (Path.IsPathRooted(filePath)) { // Dirty code start
            try {
                VideoDataItem item = VideoDataItem.FromFileItem(filePath);
                return FindTheVideo(item) == 0 && AddNewVideo(item, filmID) > 0;
            } catch { } // Dirty code finish
        } return false;
    }

    public int AddFilmsVideo() {
        int result = 0;
        IEnumerator enumerator = GetEnumerator("Films");
        while (enumerator.MoveNext()) {
            int filmID = GetItemID((DataRow)enumerator.Current);
            if (filmID > 0 && FindFirstVideo(filmID) == 0 && FindFilmVideo(filmID, false)) result++;
        }
        Common.Dispose(enumerator);
        return result;
    }

    public string GetOpenFilmPath(int filmID, bool once) {
        string result = null; int[] videoIDs;
        if (filmID > 0) {
            videoIDs = FindAllVideo(filmID);
            foreach (int videoID in videoIDs) {
                string videoPath = GetOpenVideoPath(videoID);
                if (result == null) result = videoPath;
                if (once || FileSystem.FileExists(videoPath)) return videoPath;
            }
        }
        return result;
    }

    public string GetOpenVideoPath(int videoID) {
        return GetWorkingPath(GetPath(GetInt32("Video", "PathID", videoID)), true);
    }

    public string GetWorkingPath(string filePath, bool video) {
        return GetWorkingPath(filePath, getVolumeName, getDriveCode, video);
    }

    public string GetWorkingPath(string filePath, string volumeName, string driveCode, bool video) {
        if (Common.IsEmpty(filePath)) return null;
        if (!FileSystem.GetRealPath(ref filePath, volumeName, driveCode) || !FileSystem.FileExists(filePath)) {
            if (lookInPlayingFolder) {
                string playingFolder = Config.Current.InPlayingFolder(filePath, null);
                if (FileSystem.FileExists(playingFolder)) return playingFolder;
            }
            if (driveCode != "VD") return GetFromDataFolders(filePath, video, false);
        }
        return filePath;
    }

    private string GetPathToChange(DataRow dataRow, ref int pathID) {
        if (!IsRowCorrect(dataRow) || GetInt32(dataRow, "TypeID") == 2 ||
            !AppSettings.CorrectInCDRom && IsCDRom(GetInt32(dataRow, "DiskTypeID"))) return null;
        string filePath = GetPath(pathID = GetInt32(dataRow, "PathID"));
        return Path.IsPathRooted(filePath) && !AppSettings.IsPathFromDVD(filePath) ? filePath : null;
    }

    public static bool IsCDRom(int diskType) {
        return diskType == 12 || diskType >= 4 && diskType <= 8;
    }

    public bool CorrectMediaPath(DataRow dataRow, bool correct) {
        int pathID = 0;
        string filePath = GetPathToChange(dataRow, ref pathID);
        if (filePath == null) return false;
        bool fromVideo = GetTableName(dataRow) == "Video";
        if (correct && !lookInPlayingFolder && Common.HaveEmpty(getVolumeName, getDriveCode)) {
            if (fromVideo) RemoveVideo(GetItemID(dataRow));
            else DeleteDataRow(dataRow);
            return true;
        }
        if (FileSystem.PathNotExists(filePath, getVolumeName, getDriveCode)) {
            string revisedPath = GetFromDataFolders(filePath, fromVideo, false);
            if (!Common.SameNames(revisedPath, filePath) && FileSystem.FileExists(revisedPath)
                && SetDriveVolume(revisedPath) != 0) {
                if (!TheSameName(getDriveCode, setDriveCode) || !TheSameName(getVolumeName, setVolumeName)
                    || !TheSameName(filePath.Substring(3), revisedPath.Substring(3))) {
                    if (correct && SetFolderPath(pathID, Path.GetDirectoryName(revisedPath))) {
                        dataRow["DiskTypeID"] = GetDiskCodeID(setDriveCode);
                        Current.SetValue(GetTableName(dataRow), GetItemID(dataRow));
                    }
                    return true;
                }
            }
        }
        if (correct) {
            string realPath = GetRealPath(filePath);
            if (FileSystem.DriveLetter(realPath) != FileSystem.DriveLetter(filePath)) {
                SetFolderPath(pathID, Path.GetDirectoryName(realPath));
            }
        }
        return false;
    }

    private int CorrectMediaPaths(string tableName) {
        IEnumerator enumerator = GetEnumerator(tableName);
        int updated = 0;
        while (enumerator.MoveNext()) {
            if (CorrectMediaPath((DataRow)enumerator.Current, true)) updated++;
        }
        Common.Dispose(enumerator);
        return updated;
    }

    public void SaveBackFile(bool showInfo) {
        string dataPath = this.dataPath;
        string backFile = Paths.Combine(Paths.GetPrivatePath(Path.Combine("Backup Files", "Movied")),
            BaseStrings.WholeName(Path.GetFileName(dataPath), "bak"));
        if (FilmsCount > 4) {
            if (!File.Exists(backFile) || Paths.GetLastTime(dataPath) -
                Paths.GetLastTime(backFile) > TimeSpan.FromMinutes(5)) {
                try { Paths.CopyFile(dataPath, backFile); } catch { }
                if (showInfo) MainBase.ShowInfoItem("DataCopied", Paths.GetAsSpecialName(backFile));
            }
        }
    }

    public int CorrectMediaPaths() {
        int updated = 0;
        if (!Common.IsEmpty(videoFolders)) {
            SaveBackFile(true);
            lookInPlayingFolder = false;
            updated = CorrectMediaPaths("Video") + CorrectMediaPaths("Media");
            lookInPlayingFolder = true;
        }
        return updated;
    }

    public int RemoveDirtyParts() { // Dirty code start
        SaveBackFile(true);
        int removed = 0; DataRow dataRow;
        bool reset = false;
        ArrayList filmIDs = GetItemIDs("Films");
        removed += DeleteDataRows("Covers", filmIDs, 1, ref reset);
        removed += DeleteDataRows("FShots", filmIDs, 1, ref reset);
        filmIDs.Clear();
        removed += DeleteDataRows("PPhotos", GetItemIDs("Persons"), filmIDs, 1, 0, ref reset);
        removed += DeleteDataRows("FPhotos", GetItemIDs("Friends"), filmIDs, 1, 0, ref reset);
        removed += DeleteDataRows("Photos", filmIDs, 0, ref reset);
        filmIDs.Clear();
        ArrayList savedPaths = new ArrayList(), parentIDs = new ArrayList();
        CollectPaths(filmIDs, "Video"); CollectPaths(filmIDs, "Media");
        ListDictionary driveSaves = new ListDictionary();
        bool resetDirty = false, folderDirty = false, volumeDirty = false;
        removed += DeleteDataRows("Paths", filmIDs, savedPaths, 0, folderIDIndex, ref resetDirty);
        DataRowCollection folderRows = GetDataTable("Folders").Rows;
        for (int folder = folderRows.Count - 1; folder >= 0; folder--) {
            dataRow = folderRows[folder]; if (!IsRowCorrect(dataRow)) continue;
            string folderPath = null; BuildFolder(dataRow, ref folderPath);
            if (!Path.IsPathRooted(folderPath) || !savedPaths.Contains(
                GetItemID(dataRow))) {
                DeleteDataRow(dataRow); folderDirty = true; removed++;
            } else {
                int folderID = GetInt32(dataRow, parentIndex);
                if (Common.IsEmpty(Path.GetFileName(folderPath))) {
                    if (!parentIDs.Contains(folderID)) parentIDs.Add(folderID);
                    string letters = (string)driveSaves[folderID];
                    if (SetLetter(ref letters, FileSystem.DriveLetter(folderPath)))
                        driveSaves[folderID] = letters;
                } else if (!savedPaths.Contains(folderID)) savedPaths.Add(folderID);
            }
        } // All Parent Folders should have a Volume, others removed, Parents are Kept
        removed += DeleteDataRows("Folders", savedPaths, 0, ref folderDirty);
        if (!Console.CapsLock) removed += DeleteDataRows("Volumes", parentIDs, 0, ref volumeDirty);
        IDictionaryEnumerator enumerator = driveSaves.GetEnumerator();
        while (enumerator.MoveNext()) {
            dataRow = GetDataRow("Volumes", (int)enumerator.Key);
            if (dataRow == null) continue;
            var wholeLetters = (string)enumerator.Value;
            string zeroLetters = GetString(dataRow, letterIndex);
            if (wholeLetters != zeroLetters) {
                dataRow[letterIndex] = wholeLetters;
                volumeDirty = true;
            }
        }
        if (volumeDirty) {
            UpdateTable("Volumes"); UpdateDictionary("Volumes");
        }
        if (folderDirty) UpdateTable("Folders");
        if (folderDirty) SetDataFolders();
        return removed;
    } // Dirty code finish

    private void CollectPaths(ArrayList listPaths, string tableName) {
        int pathIDIndex = IndexInTable(tableName, "PathID");
        IEnumerator enumerator = GetEnumerator(tableName);
        while (enumerator.MoveNext()) {
            int pathID = GetInt32((DataRow)enumerator.Current, pathIDIndex);
            if (pathID != 0) listPaths.Add(pathID);
        }
        Common.Dispose(enumerator);
    }

    private int DeleteDataRows(string tableName, ArrayList listItems, int itemIndex, ref bool removed) {
        return DeleteDataRows(tableName, listItems, null, itemIndex, 0, ref removed);
    }

    private int DeleteDataRows(string tableName, ArrayList itemList, ArrayList plusList, int itemIndex,
        int plusIndex, ref bool removed) {
        IEnumerator enumerator = GetEnumerator(tableName);
        int result = 0;
        while (enumerator.MoveNext()) {
            DataRow dataRow = (DataRow)enumerator.Current;
            if (IsRowCorrect(dataRow)) {
                if (itemList.Contains(GetInt32(dataRow, itemIndex))) {
                    if (plusList != null) { int plusItem = GetInt32(dataRow, plusIndex);
                        if (!plusList.Contains(plusItem)) plusList.Add(plusItem);
                    }
                } else {
                    DeleteDataRow(dataRow);
                    removed = true; result++;
                }
            }
        }
        Common.Dispose(enumerator);
        return result;
    }

    public int CorrectVideoInfo(bool fileOnly) {
        SaveBackFile(true); IEnumerator enumerator = GetDataItems("Video").GetEnumerator();
        int updated = 0;
        while (enumerator.MoveNext()) {
            if (CorrectVideoInfo((VideoDataItem)enumerator.Current, fileOnly, 0)) updated++;
        }
        if (updated != 0) UpdateTable("Video"); return updated;
    }

    public bool CorrectVideoInfo(VideoDataItem item, bool fileOnly, int kind) {
        bool result = false;
        VideoDataItem plusItem, thisItem;
        DataRow dataRow;
        int dataID;
        if (item.Combined) { ArrayList items = item.ItemIDs;
            dataID = 0;
            for (; dataID < items.Count; dataID++) {
                if (CorrectVideoInfo(GetVideoItem((int)items[dataID], false), fileOnly, kind)) result = true;
            }
            if (result) ResetDataItem(item);
        } else if (item.CanOpen) {
            string filePath = item.OpenPath;
            FileItem fileItem = new FileItem(filePath); long fileSize;
            decimal itemSize = item.MediaSize;
            if (itemSize != (fileSize = fileItem.FileSize) || kind == 2 || Console.CapsLock) {
                result = true; dataID = item.ItemID; dataRow = item.DataRow;
                plusItem = GetVideoItem(dataID, true);
                thisItem = GetVideoItem(dataID, false);
                VideoDataItem forItem = ReferenceEquals(item, plusItem) ? thisItem : plusItem;
                if (fileOnly) {
                    dataRow["Date"] = item.Date = fileItem.Modified;
                    dataRow["MediaCode"] = item.MediaCode = 0;
                    dataRow["MediaSize"] = item.MediaSize = fileSize;
                } else {
                    TimeSpan itemLength = Converters.ParseTime(item.MediaLength);
                    VideoDataItem.FromFileItem(item, new MediaFileItem(filePath));
                    item.DiskTypeID = getDiskType;
                    DataTables.FillDataRow(item, dataRow);
                    string lengthString = item.MediaLength;
                    TimeSpan lengthItem = Converters.ParseTime(lengthString);
                    if (plusItem.Combined) { int itemIndex = plusItem.ItemIDs.IndexOf(dataID);
                        plusItem.Lengths[itemIndex] = lengthString;
                        plusItem.Total += lengthItem - itemLength;
                        plusItem.InPaths[itemIndex] = filePath;
                    } else plusItem.Total = lengthItem;
                }
                plusItem.Media += fileSize - itemSize;
                item.Reset(); forItem.Update();
            }
        }
        if (kind == 1) {
            if (result) {
                UpdateTable("Video"); ResetFilmItem(item.FilmID);
            }
        }
        return result;
    }

    private static string[] ItemTableColumns(string tableName) {
        return ItemColumns[Array.IndexOf<string>(ItemTables, tableName)];
    }

    public int UpdateItemTable(string tableName) {
        return database.UpdateTable(tableName, SqlStrings.SelectFromTable(tableName, ItemTableColumns(tableName)));
    }

    public Image GetImage(string tableName, int itemID, out byte[] bytes) {
        return Imaging.ToImage(bytes = GetImageBytes(tableName, itemID));
    }

    public byte[] GetImageBytes(string tableName, int itemID) {
        return (byte[])database.ExecuteScalar(SqlStrings.GetTableObject(tableName, "Image",
            GetDataColumn(GetDataTable(tableName), 0).ColumnName, itemID));
    }

    public string SaveImage(string folderPath, string imageName, string otherName, string tableName,
        int imageID, SaveAsImage saveImage) {

        byte[] bytes = GetImageBytes(tableName, imageID);
        bool addTitle = AppSettings.AddImageTitle, decrease = AppSettings.DecreaseSave;
        if (decrease || addTitle) {
            Image image = Imaging.ToImage(bytes);
            string sizeName = tableName == "Covers" ? "Cover" : tableName == "Photos" ? "Photo" : "Shots";
            int forWidth = (int)AppConfig.GetData("For" + sizeName + "Width"),
                setWidth = (int)AppConfig.GetData("Set" + sizeName + "Width");
            bytes = Imaging.GetBytes(bytes, ref image, forWidth, setWidth, decrease, addTitle);
            if (addTitle) {
                Imaging.SetImageTitle(image, otherName, imageName);
                byte[] newBytes = Imaging.ToBytes(image); if (newBytes != null) bytes = newBytes;
            } image.Dispose();
        }
        return saveImage(folderPath, imageName, bytes, AppSettings.OverwriteItems);
    }

    public int FindFilm(string filmTitle, bool next) {
        if (Common.IsEmpty(filmTitle)) return 0;
        int existingID = 0;
        Common.RemoveEmptyChars = next;
        IEnumerator enumerator = GetEnumerator("Films");
        while (enumerator.MoveNext()) { DataRow dataRow = (DataRow)enumerator.Current;
            if (IsRowCorrect(dataRow)) {
                if (TheSameName(GetFilmLocal(dataRow), filmTitle) ||
                    TheSameName(GetFilmOriginal(dataRow), filmTitle) ||
                    TheSameName(GetFilmAlternative(dataRow), filmTitle)) {
                    existingID = GetItemID(dataRow); break;
                }
            }

        } Common.Dispose(enumerator);
        Common.RemoveEmptyChars = false;
        return existingID == 0 && !next ? FindFilm(filmTitle, true) : existingID;
    }

    public int AddTheFilm(string filmTitle) {
        FilmIsAdded = false;
        int existingID = AddSameTitle ? 0 : FindFilm(filmTitle, false);
        return existingID == 0 ? GetItemID(AddTheFilm
            (filmTitle, null, null, true)) : existingID;
    }

    private DataRow AddTheFilm(string filmTitle, string alterTitle, string localTitle, bool addItem) {
        if (Common.IsEmpty(filmTitle = Common.Normalize(filmTitle))) return null;
        alterTitle = Common.Normalize(Common.IfEmpty(alterTitle, filmTitle));
        localTitle = Common.Normalize(Common.IfEmpty(localTitle, filmTitle));
        DataRow dataRow = NewDataRow("Films");
        dataRow[alternativeIndex] = alterTitle;
        dataRow[originalIndex] = filmTitle;
        dataRow[localIndex] = localTitle;
        dataRow["IsAdded"] = Common.ShortNow(true);
        int itemID = UpdateDataRow("Films", dataRow);
        if (addItem) {
            if ((AutoFilms && AutoImport(dataRow)) | AutoAddCover(dataRow, false)) {
                UpdateTable("Films");
                GetFilmItem(itemID).Update();
            }
            if (movieItemsList != null) movieItemsList.Add(GetItemData(dataRow));
        }
        FilmIsAdded = true; return dataRow;
    }

    public static string FindImageFile(string itemTitle) {
        string imagePath = null;
        if (!Common.IsEmpty(itemTitle)) {
            imagePath = Database.FindImageFile(itemTitle, 0);
            if (imagePath == null) {
                Common.RemoveEmptyChars = true;
                imagePath = Database.FindImageFile(itemTitle, 0);
                Common.RemoveEmptyChars = false;
            }
        }
        return imagePath;
    }

    public bool AutoAddCover(DataRow dataRow, bool showLarge) {
        if (AppSettings.AutoAddCover && GetInt32(dataRow, "CoverID") == 0) {
            string alterName = GetFilmAlternative(dataRow);
            string originalName = GetFilmOriginal(dataRow);
            string localName = GetFilmLocal(dataRow);
            string imagePath = FindImageFile(alterName);
            if (imagePath == null && !Common.SameNames(originalName, alterName))
                imagePath = FindImageFile(originalName);
            if (imagePath == null && !Common.SameNames(localName, alterName) && !Common.SameNames(localName, originalName))
                imagePath = FindImageFile(localName);
            if (imagePath != null) return SetAsCover(dataRow, imagePath, showLarge);
        }
        return false;
    }

    public bool SetAsCover(DataRow dataRow, string filePath, bool showLarge) {
        byte[] bytes = Files.ReadFile(filePath);
        bool result = false;
        if (!Common.IsEmpty(bytes)) {
            Image image = Imaging.ToImage(bytes);
            if (image.Height > image.Width) {
                if (AppSettings.StretchCovers) {
                    try {
                        bytes = Imaging.GetBytes(bytes, ref image, AppSettings.ForCoverWidth,
                            AppSettings.SetCoverWidth, AppSettings.DecreaseSize, true);
                    } catch { }
                }
                ShowImageIsLarge = showLarge;
                int coverID = GetInt32(dataRow, "CoverID");
                if (coverID > 0) { return SetImage("Covers", coverID, bytes); }
                if ((coverID = AddImage("Covers", GetItemID(dataRow), bytes)) != 0) {
                    dataRow["CoverID"] = coverID; result = true;
                }
            } image.Dispose();
        } return result;
    }

    private DataRow AddNewPerson(string firstName, string lastName, string fullName, string alterName, string localName) {
        if (Common.IsEmpty(fullName = Common.Normalize(fullName))) return null;
        bool onlyName = firstName == null;
        if (onlyName) InName.GetNameParts(fullName, out firstName, out lastName, true);
        localName = Common.Normalize(Common.IfEmpty(localName, fullName));
        alterName = Common.Normalize(Common.IfEmpty(alterName, fullName));
        DataRow dataRow = NewDataRow("Persons");
        dataRow[personFirstName] = firstName;
        dataRow[personLastName] = lastName;
        dataRow["Alternative"] = alterName;
        dataRow["LocalName"] = localName;
        int itemID = UpdateDataRow("Persons", dataRow);
        if (onlyName) {
            if (AutoHimen && AutoImport(dataRow)) {
                UpdateTable("Persons");
                GetDataItem("Persons", itemID).Update();
            }
            if (himenItemsList != null) himenItemsList.Add(GetItemData(dataRow));
        }
        return dataRow;
    }

    public int AddNewVideo(VideoDataItem item, int filmID) {
        AddFolderPath(item.Folder, videoFolders);
        DataRow dataRow = NewDataRow("Video");
        item.FilmID = filmID;
        item.FillDataRow(dataRow);
        return UpdateDataRow("Video", dataRow);
    }

    public int AddNewMedia(MediaDataItem item, int filmID, int videoID) {
        AddFolderPath(item.Folder, mediaFolders);
        DataRow dataRow = NewDataRow("Media");
        if (filmID == 0 && videoID > 0) filmID = GetVideoFilm(videoID);
        item.FilmID = filmID; item.VideoID = videoID;
        item.FillDataRow(dataRow);
        return UpdateDataRow("Media", dataRow);
    }

    private static bool ImageIsLarge(byte[] bytes) {
        int size = bytes.Length; bool result;
        if ((result = size > AppSettings.MaxImageSize * 1024) && ShowImageIsLarge) {
            Common.ShowInfo("LargeImage", size / 1024, AppSettings.MaxImageSize);
        } ShowImageIsLarge = false; return result;
    }

    public int AddImage(string tableName, int itemID, byte[] bytes) {
        DataRow dataRow; DataTable dataTable = GetDataTable(tableName); int itemTitle = 0;
        int fileSize = bytes.Length; int fileCode = Arrays.CalcBytes(bytes, 8192, false);
        int sizeIndex = IndexInTable(dataTable, "FileSize");
        int codeIndex = IndexInTable(dataTable, "FileCode");
        if (FindTheImage) {
            int ownerIndex = IndexInTable(dataTable, "FilmID");
            IEnumerator enumerator = GetEnumerator(dataTable);
            while (enumerator.MoveNext()) { dataRow = (DataRow)enumerator.Current;
                if (IsRowCorrect(dataRow) && GetInt32(dataRow, codeIndex) == fileCode &&
                    GetInt32(dataRow, sizeIndex) == fileSize) {
                    if (itemID == 0 || GetInt32(dataRow, ownerIndex) == itemID) {
                        itemTitle = GetItemID(dataRow); break;
                    }
                }
            } Common.Dispose(enumerator);
        } if (itemTitle != 0) return itemTitle;
        if (ImageIsLarge(bytes)) return 0;
        dataRow = NewDataRow(tableName);
        if (itemID != 0) dataRow[linkOwner] = itemID;
        dataRow[selfImage] = bytes;
        dataRow[sizeIndex] = fileSize;
        dataRow[codeIndex] = fileCode;
        return UpdateDataRow(tableName, dataRow);
    }

    public int AddPhoto(string tableName, int itemID, byte[] bytes) {
        int imageID = AddImage("Photos", 0, bytes);
        AddPhotoRow(itemID, imageID, tableName);
        return imageID;
    }

    public void AddPhotoRow(int itemID, int imageID, string tableName) {
        if (itemID > 0 && imageID > 0) {
            IEnumerator enumerator = GetDataRows(tableName, imageID).GetEnumerator();
            while (enumerator.MoveNext()) if (GetInt32((DataRow)enumerator.Current, 1) == itemID) return;
            DataRow dataRow = NewDataRow(tableName);
            dataRow[linkImage] = imageID; dataRow[linkOwner] = itemID;
            UpdateDataRow(tableName, dataRow);
        }
    }

    public bool GetPhotoInfo(int photoID, ref DateTime dateTime, ref string info, ref string place) {
        DataRow dataRow = GetDataRow("Photos", photoID); if (dataRow == null) return false;
        info = GetString(dataRow, "Info"); dateTime = GetDateTime(dataRow, "Date");
        int placeID = GetInt32(dataRow, "PlaceID");
        place = placeID > 0 ? GetPhotoPlace(placeID) : null; return true;
    }

    public bool SetImage(string tableName, int imageID, Image image, out byte[] bytes) {
        return SetImage(tableName, imageID, bytes = Imaging.ToBytes(image));
    }

    public bool SetImage(string tableName, int imageID, byte[] bytes) {
        if (ImageIsLarge(bytes)) return false;
        DataRow dataRow = GetDataRow(tableName, imageID);
        dataRow[selfImage] = bytes;
        dataRow["FileSize"] = bytes.Length;
        dataRow["FileCode"] = Arrays.CalcBytes(bytes, 8192, false);
        UpdateTable(tableName); return true;
    }
    // Dirty code finish
}
