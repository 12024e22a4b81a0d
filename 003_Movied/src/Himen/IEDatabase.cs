/*
 * Opens a second VideoDatabase from a file and runs the main Database.VDatabase's ProceedDatabase
 * against it, with the ForImport flag and changed/added counters. All options are packed in one
 * int. Film group flags sit in bits 0–13 and himen group flags in bits 16–28. Single flags sit at
 * positions 14, 15, 29, 30 and 31. Writing GetSetData, FilmsBools or HimenBools rebuilds the group
 * masks. SetDatabase opens the file and calls ApplyValues, which pushes masks and flags to the
 * opened database. Options changed after opening reach it only through another ApplyValues call.
 */
using System;
using System.IO;


    #region Import Export Database

    internal class IEDatabase
    {
        private string dataPath;

        /// <summary>
        /// Film group flags use the low 14 bits of data (0x3FFF). Himen group flags use 13 bits
        /// (0x1FFF) shifted up by 16, so they occupy bits 16–28.
        /// </summary>
        private const int filmsBool = 0x3FFF;   //< film arrays bools (14 items) >//
        private const int himenBool = 0x1FFF;   //< himen arrays bools (13 items) >//

        /// <summary>
        /// Positions passed to Common.HasBit and Common.SetBit on data. Exists and AutoIn share a
        /// position (14 for films, 29 for himen), so setting one sets the other. ApplyValues reads
        /// the Exists flags when SetExists is true and the AutoIn flags otherwise.
        /// </summary>
        private const int existsFilms = 14;
        private const int autoInFilms = 14;
        private const int changeFilms = 15;

        private const int existsHimen = 29;
        private const int autoInHimen = 29;
        private const int changeHimen = 30;

        private const int trueInLists = 31;

        public bool ForImport;                  //< database for import
        public bool SetGroups;
        public bool SetExists;

        private VideoDatabase database;         //< stored database manadger
        private bool[] filmsBools;              //< settings for film arrays bools (14 items)
        private bool[] himenBools;              //< settings for himen arrays bools (13 items)

        /// <summary>
        /// Holds every option: both group bit ranges plus the single flags.
        /// </summary>
        private int data;                       //< bool settings
        private int filmsMask;                  //< mask of selected film groups
        private int himenMask;                  //< mask of selected himen groups


        /// <summary>
        /// Without SetExists the auto flags start true. Because they share positions with the
        /// Exists flags, ExistsFilms and ExistsHimen also read true.
        /// </summary>
        public IEDatabase(bool forImport, bool setGroups, bool setExists)
        {
            ForImport = forImport;
            SetGroups = setGroups;
            SetExists = setExists;

            filmsBools = new bool[14];
            himenBools = new bool[13];

            if (!SetExists)
            {
                this.AutoInFilms = true;
                this.AutoInHimen = true;
            }
        }


        public VideoDatabase VDatabase { get { return database; } }

        public bool HasDatabase { get { return this.database != null; } }

        /// <summary>
        /// Both counts need an opened database; with none, reading them throws
        /// NullReferenceException.
        /// </summary>
        public int MovieItemsCount { get { return this.database.MovieItemsList.Count; } }

        public int HimenItemsCount { get { return this.database.HimenItemsList.Count; } }

        
        public string DatabaseName
        { get { return Common.SetInSquare(Path.GetFileNameWithoutExtension(dataPath)); } }


        public int GetSetData
        {
            get { return data; }
            set
            {
                // Zero and an unchanged value are ignored, so GetSetData can never be set back to
                // 0 here and masks are rebuilt only on a real change.
                if (value != 0 && data != value)
                {
                    data = value; SetMasks();
                }
            }
        }

        public int FilmsMask { get { return this.filmsMask; } }

        public int HimenMask { get { return this.himenMask; } }

        public int FilmsBools
        {
            // Reads and writes only the film group bits, and rebuilds filmsMask on write. For
            // example, data 0x4003 with FilmsBools = 5 becomes 0x4005, keeping 0x4000, which lies
            // outside the 0x3FFF range.
            get { return GetFMaskValue(); }
            set { SetFMaskValue(value); SetFilmsMask(); }
        }

        public int HimenBools
        {
            get { return GetHMaskValue(); }
            // Himen bits are stored from bit 16 up. Data 0x00050000 reads as HimenBools 5. Writing
            // 3 clears 0x1FFF << 16 and then ORs in 0x00030000.
            set { SetHMaskValue(value); SetHimenMask(); }
        }

        public bool TrueInLists
        {
            get { return Common.HasBit(data, trueInLists); }
            set { data = Common.SetBit(data, trueInLists, value); }
        }

        public bool ExistsFilms
        {
            get { return Common.HasBit(data, existsFilms); }
            set { data = Common.SetBit(data, existsFilms, value); }
        }

        public bool ExistsHimen
        {
            get { return Common.HasBit(data, existsHimen); }
            set { data = Common.SetBit(data, existsHimen, value); }
        }

        public bool AutoInFilms
        {
            get { return Common.HasBit(data, autoInFilms); }
            set { data = Common.SetBit(data, autoInFilms, value); }
        }

        public bool AutoInHimen
        {
            get { return Common.HasBit(data, autoInHimen); }
            set { data = Common.SetBit(data, autoInHimen, value); }
        }

        public bool ChangeFilms
        {
            get { return Common.HasBit(data, changeFilms); }
            set { data = Common.SetBit(data, changeFilms, value); }
        }

        public bool ChangeHimen
        {
            get { return Common.HasBit(data, changeHimen); }
            set { data = Common.SetBit(data, changeHimen, value); }
        }


        /// <summary>
        /// Does nothing until SetDatabase has opened a database. After opening, call it again so
        /// option changes reach that database.
        /// </summary>
        public void ApplyValues()
        {
            if (database != null)
            {
                database.FilmsMask = this.FilmsMask;
                database.HimenMask = this.HimenMask;

                database.TrueItems = this.TrueInLists;

                if (SetExists)
                {
                    database.FilmsOnly = this.ExistsFilms;
                    database.HimenOnly = this.ExistsHimen;
                }
                else
                {
                    // Without SetExists, both only-flags on the opened database are forced true.
                    // The auto flags go to the main Database.VDatabase instead of the opened one.
                    database.FilmsOnly = true;
                    database.HimenOnly = true;
                    VideoDatabase vDatabase = Database.VDatabase;
                    vDatabase.AutoFilms = this.AutoInFilms;
                    vDatabase.AutoHimen = this.AutoInHimen;
                }

                // With SetGroups false both sides are always made. With SetGroups true, films are
                // made only if ChangeFilms is set and himen only if ChangeHimen is set.
                database.MakeFilms = !SetGroups || this.ChangeFilms;
                database.MakeHimen = !SetGroups || this.ChangeHimen;
            }
        }


        private void SetMasks()
{ SetFilmsMask(); SetHimenMask(); }

        private void SetFilmsMask()
        {
            // Arrays.SetArray fills the bool array from the packed bits, and
            // VideoDatabase.GetDataMask then turns that array into the stored mask. The second
            // argument is true for films and false for himen.
            Arrays.SetArray(filmsBools, this.FilmsBools);
            filmsMask = VideoDatabase.GetDataMask(filmsBools, true);
        }

        private void SetHimenMask()
        {
            Arrays.SetArray(himenBools, this.HimenBools);
            himenMask = VideoDatabase.GetDataMask(himenBools, false);
        }

        private int GetFMaskValue() { return data & filmsBool; }
        private int GetHMaskValue() { return (data >> 0x10) & himenBool; }

        private void SetFMaskValue(int value) { data &= ~filmsBool; data |= value; }
        private void SetHMaskValue(int value) { data &= ~(himenBool << 0x10); data |= value << 0x10; }


        public bool SetDatabase(string filePath)
        {
            try
            {
                MainBase.ShowInfoItem("Preparing");
                // Any database already held is closed before a new one is created.
                CloseDatabase();
                database = new VideoDatabase();

                if (database.Open(filePath))
                {
                    dataPath = filePath;

                    // The bool arrays are handed to the database before ApplyValues, so it gets
                    // the group selections along with the masks.
                    database.FilmsBools = this.filmsBools;
                    database.HimenBools = this.himenBools;

                    ApplyValues();

                    return true;
                }

            }
            catch (Exception exception) { Common.ShowException(exception); }

            // Reached when Open returns false or an exception was shown. Clearing the field makes
            // HasDatabase report false.
            database = null;
            return false;
        }

        public void CloseDatabase()
        {
            if (HasDatabase)
            {
                database.Close();

                database = null;
                dataPath = null;
            }
        }

        /// <summary>
        /// Counters are passed by ref so the main database's ProceedDatabase can report how many
        /// films and himen items it changed and added.
        /// </summary>
        public void ProceedDatabase(ref int changedFilms, ref int addedFilms,
            ref int changedHimen, ref int addedHimen)
        {
            Database.VDatabase.ProceedDatabase(this.ForImport, database,
                ref changedFilms, ref addedFilms, ref changedHimen, ref addedHimen);
        }

        public void CloseIfTheSame(string filePath)
        {
            // Closes only when filePath names the opened file according to Common.SameNames;
            // otherwise the database stays open.
            if (Common.SameNames(dataPath, filePath))
                CloseDatabase();
        }
    }

    #endregion
