/*
 * Item types for people, friends, studios and sites, filled from data rows. Each class supplies
 * its own ID and group name, and people and friends also name three views. Which name is shown is
 * picked from AppSettings flags. Person film data is fetched from the shared DataItem.database on
 * every access. SiteDataItem packs optional texts into '\x7F'-separated strings and compares sites
 * by unique ID, name or full path.
 */
using System;
using System.Data;


    #region Person Data Item

    internal class PersonDataItem : HumenBaseItem
    {
        public int PersonID;
        public string LocalName;
        public string BirthPlace;
        public string Filmography;
        public string Biography;
        public string SiteUrl;

        /// <summary>
        /// Creates an empty item and lets DataTables.FromDataRow fill it from the row. The result
        /// is cast back, so the cast throws unless the helper returns a PersonDataItem.
        /// </summary>
        public static PersonDataItem FromDataRow(DataRow dataRow)
        {
            PersonDataItem dataItem = new PersonDataItem();
            return (PersonDataItem)DataTables.FromDataRow(dataItem, dataRow);
        }

        public string Local { get { return this.LocalName; } }
        public string Original { get { return this.FullName; } }
        /// <summary>
        /// Local name, or AlterName when Common.IfEmpty finds the local name empty.
        /// </summary>
        public string LocalNEN
        { get { return Common.IfEmpty(this.Local, this.AlterName); }
        }
        /// <summary>
        /// Returns null instead of the local name when it matches AlterName according to
        /// Common.SameNames.
        /// </summary>
        public string LocalNAN
        {
            get
            {
                return Common.SameNames(this.Local, this.AlterName) ?
                     null : this.Local;
            }
        }

        public string InfoTip
        {
            // FilmsListForName switches the tip from ListTip to ViewTip.
            get { return !AppSettings.FilmsListForName ? this.ListTip : this.ViewTip; }
        }

        public string[] Films
        {
            // The second argument of GetPersonFilms selects the result shape: 2 is cast to film
            // names and 1 to film IDs. Each read queries the database again.
            get { return (string[])DataItem.database.GetPersonFilms(this.PersonID, 2); }
        }
        
        public int[] FilmIDs
        {
            get { return (int[])DataItem.database.GetPersonFilms(this.PersonID, 1); }
        }
        
        /// <summary>
        /// The one-argument overload returns the film names as a single string, which TipPlus also
        /// shows.
        /// </summary>
        public string FilmNames
        { get { return DataItem.database.GetPersonFilms(this.PersonID); } }
        
        public string InRoles
        { get { return DataItem.database.GetPersonRoles(this.PersonID); } }

        /// <summary>
        /// Counts by fetching the whole ID array, so each read is a database call.
        /// </summary>
        public int InCount { get { return this.FilmIDs.Length; } }

        public string PersonName
        {
            get
            {
                // LocalPerson swaps the two names. When it is set, PersonName shows the local name
                // and OtherName the full name; when it is not, the reverse.
                return !AppSettings.LocalPerson ?
                    this.FullName : this.LocalName;
            }
        }

        public string OtherName
        {
            get
            {
                return !AppSettings.LocalPerson ?
                    this.LocalName : this.FullName;
            }
        }

        public string UrlSite
        { get { return Common.GetUrlPath(this.SiteUrl); } }

        public override string TipPlus { get { return this.FilmNames; } }

        public override string Other { get { return this.OtherName; } }

        public override int ItemID { get { return this.PersonID; } }

        public override string GroupName { get { return "Himen"; } }

        public override string ViewName1 { get { return "NSet1"; } }

        public override string ViewName2 { get { return "NSet2"; } }

        public override string ViewName3 { get { return "NSet3"; } }

        /// <summary>
        /// With PersonPreview on, all three views are offered. With it off, view 1 needs a
        /// biography, view 2 needs a filmography, and view 3 is not offered.
        /// </summary>
        public override bool CanViewItem1
        { get { return AppSettings.PersonPreview || !Common.IsEmpty(this.Biography); } }

        public override bool CanViewItem2
        { get { return AppSettings.PersonPreview || !Common.IsEmpty(this.Filmography); } }

        public override bool CanViewItem3
        { get { return AppSettings.PersonPreview; } }

        public override string ToString() { return this.PersonName; }

        public override void Remove() { DataItem.database.RemovePerson(this.PersonID); }

        public string WhereBorn
        {
            get
            {
                // CountryFirst decides the order in which Common.AddNext joins the birth place and
                // the country.
                return !AppSettings.CountryFirst ?
                    Common.AddNext(this.BirthPlace, this.Country) :
                    Common.AddNext(this.Country, this.BirthPlace);
            }
        }
    }

    #endregion


    #region Friend Data Item

    internal class FriendDataItem : HumenBaseItem
    {
        public int FriendID;
        public string MobilePhone;
        public string HomePhone;
        public string Address;
        public string EMail;

        public static FriendDataItem FromDataRow(DataRow dataRow)
        {
            FriendDataItem dataItem = new FriendDataItem();
            return (FriendDataItem)DataTables.FromDataRow(dataItem, dataRow);
        }

        public override int ItemID { get { return this.FriendID; } }

        public override string GroupName { get { return "Fimen"; } }

        public override string ViewName1 { get { return "PSet1"; } }

        public override string ViewName2 { get { return "PSet2"; } }

        public override string ViewName3 { get { return "PSet3"; } }

        /// <summary>
        /// All three friend views depend only on FriendPreview, not on which fields are filled.
        /// </summary>
        public override bool CanViewItem1 { get { return AppSettings.FriendPreview; } }

        public override bool CanViewItem2 { get { return AppSettings.FriendPreview; } }

        public override bool CanViewItem3 { get { return AppSettings.FriendPreview; } }

        public override string ToString() { return this.FullName; }

        public override void Remove() { DataItem.database.RemoveFriend(this.FriendID); }

        public string WhereLive
        {
            get
            {
                // Same ordering rule as WhereBorn, applied to the address.
                return !AppSettings.CountryFirst ?
                    Common.AddNext(this.Address, this.Country) :
                    Common.AddNext(this.Country, this.Address);
            }
        }
    }

    #endregion


    #region Studio Data Item
    
    internal class StudioDataItem : DataItem
    {
        public int StudioID;
        public string LocalName;
        public string StudioName;

        /// <summary>
        /// LocalStudio swaps which name is the display name and which is NextName.
        /// </summary>
        public string DesignName
        { get { return !AppSettings.LocalStudio ? this.StudioName : this.LocalName; } }

        public override string NextName
        { get { return !AppSettings.LocalStudio ? this.LocalName : this.StudioName; } }

        public override int ItemID { get { return this.StudioID; } }

        public override string GroupName { get { return "FMade"; } }

        public override string ToString() { return this.DesignName; }
    }

    #endregion


    #region Site Data Items

    internal class SiteItem : DataItem
    {
        public int SiteID;
        public string SiteName;
        public string ShowName;

        public override string ToString() { return this.SafeName; }

        public override int ItemID { get { return this.SiteID; } }

        public override string GroupName { get { return "Sites"; } }

        /// <summary>
        /// ShowName when it is set, otherwise SiteName; also used as the ToString text.
        /// </summary>
        public string SafeName { get { return Common.IfEmpty(this.ShowName, this.SiteName); } }
    }


    /// <summary>
    /// Pairs a site ID with a site-specific value InSite; its name fields stay unset.
    /// </summary>
    internal class InSiteIDItem : SiteItem
    {
        public string InSite;

        public InSiteIDItem(int siteID, string inSite)
        {
            this.SiteID = siteID;
            this.InSite = inSite;
        }
    }


    internal class SiteDataItem : SiteItem
    {
        public int UniqueID;
        public string SitePath;
        public string UserName;
        public string Password;

        public int FilmData;
        public int Languages;
        public int PersonData;
        public int RequestFlags;

        public string PersonString;
        public string PersonSearch;
        public string FilmString;
        public string FilmSearch;

        public bool IsEmpty
        { get { return Common.HaveEmpty(this.SiteName, this.SitePath); } }

        /// <summary>
        /// LangData, NameData, FindData, NameString and NameSearch are aliases for Languages,
        /// PersonData, RequestFlags, PersonString and PersonSearch.
        /// </summary>
        public int LangData { get { return this.Languages; } set { this.Languages = value; } }

        public int NameData { get { return this.PersonData; } set { this.PersonData = value; } }

        public int FindData { get { return this.RequestFlags; } set { this.RequestFlags = value; } }

        public string NameString { get { return this.PersonString; } set { this.PersonString = value; } }

        public string NameSearch { get { return this.PersonSearch; } set { this.PersonSearch = value; } }

        /// <summary>
        /// SitePath may hold two parts joined by '|'. BasePath is the first part returned by
        /// InName.Split.
        /// </summary>
        public string BasePath
        { get { return InName.Split(this.SitePath, '|')[0]; } }

        public string FullPath
        { get { return Common.GetFullUrl(this.BasePath); } }

        public string ShowPath
        {
            get
            {
                string sitePath = this.SitePath;

                // A path without '|' is passed to Common.GetFullUrl unchanged.
                if (Common.HasIn(sitePath, '|'))
                {
                    string[] paths = InName.Split(sitePath, '|');

                    // A '/' goes between the parts only when the first part doesn't end with one
                    // and the second doesn't start with one. For example, "base|page" and
                    // "base/|page" both give "base/page".
                    sitePath = string.Join( // concatenate paths
                        Common.EndsWith(paths[0], '/') ||
                        Common.StartsWith(paths[1], '/') ? "" : "/", paths);
                }

                return Common.GetFullUrl(sitePath);
            }
        }


        public string SiteString
        {
            // Joins the three fields with '\x7F'; a null field becomes empty text.
            get { return this.ShowName + '\x7F' + this.UserName + '\x7F' + this.Password; }
            set
            {
                // Empty input, or input that doesn't split into exactly 3 parts, leaves all three
                // fields unchanged.
                if (!Common.IsEmpty(value))
                {
                    string[] items = Common.Split(value, '\x7F');

                    if (items.Length == 3)
                    {
                        this.ShowName = items[0];
                        this.UserName = items[1];
                        this.Password = items[2];
                    }
                }
            }
        }

        public string ItemString
        {
            get
            {
                return this.FilmString + '\x7F' + this.FilmSearch + '\x7F' +
                    this.NameString + '\x7F' + this.NameSearch;
            }
            set
            {
                if (!Common.IsEmpty(value))
                {
                    string[] items = Common.Split(value, '\x7F');

                    // Same rule as SiteString, with 4 parts: film string, film search, name string
                    // and name search. The last two write PersonString and PersonSearch through
                    // the aliases.
                    if (items.Length == 4)
                    {
                        this.FilmString = items[0];
                        this.FilmSearch = items[1];
                        this.NameString = items[2];
                        this.NameSearch = items[3];
                    }
                }
            }
        }


        public SiteDataItem()
        { }

        /// <summary>
        /// Fields not passed here keep their defaults; a UniqueID of 0 plays no part in Equals.
        /// </summary>
        public SiteDataItem(string name, string path, int uniqueID)
        {
            this.SiteName = name;
            this.SitePath = path;
            this.UniqueID = uniqueID;
        }

        /// <summary>
        /// Passes the Languages value to the database's GetLanguages to get its text.
        /// </summary>
        public string Language
        { get { return DataItem.database.GetLanguages(this.Languages); } }

        public override bool Equals(object obj)
        {
            SiteDataItem item = obj as SiteDataItem;

            // && binds tighter than ||, so two items are equal when they share a nonzero UniqueID,
            // the same SiteName or the same FullPath. Two zero IDs alone never match.
            return item != null && (item.UniqueID != 0 &&
                item.UniqueID == this.UniqueID || Common.
                SameNames(item.SiteName, this.SiteName) ||
                Common.SameNames(item.FullPath, this.FullPath));
        }

        public string HasItems
        {
            get
            {
                // Starts as null, so with no field set the result is null rather than empty text.
                // Each non-empty field appends its letter in a fixed order; for example, ShowName
                // and Password set give "sp".
                string items = null;

                if (!Common.IsEmpty(this.ShowName))
                    items += 's';

                if (!Common.IsEmpty(this.UserName))
                    items += 'u';

                if (!Common.IsEmpty(this.Password))
                    items += 'p';

                if (!Common.IsEmpty(this.FilmString))
                    items += 't';

                if (!Common.IsEmpty(this.FilmSearch))
                    items += 'f';

                if (!Common.IsEmpty(this.NameString))
                    items += 'n';

                if (!Common.IsEmpty(this.NameSearch))
                    items += 'm';

                return items;
            }
        }
    }

    #endregion
