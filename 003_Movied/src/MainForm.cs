/*
 * Handles the main window's database, list and dialog commands for a film and video catalogue. It
 * opens databases, keeps the film, seen, video and action lists selecting the same film, and
 * styles the list views. It imports and exports web-site definitions, fills empty film fields from
 * web lookups and downloads posters. It also runs the column, seen-record, action and name
 * pickers, and toggles per-group list filters, with helpers that compare filter operators. Most
 * commands share one pattern: fetch a cached form with GetForm, fill its fields, call
 * RequestValues, and on true write the results back to the static database, config and
 * current-item fields, then refresh the lists.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Net;

internal partial class MainForm: MainBase
{
    #region Database Management

    /// <summary>
    /// Picks the list to show: the current list if one is set, otherwise the last used group when
    /// both settings allow it, otherwise "Films". For example, with no current list and
    /// SetLastGroup off, "Films" is used. When load is true the status, title and menus are left
    /// for the caller to refresh.
    /// </summary>
    private void ActivateItems(bool load)
    {
        string listName = currentList != null ? currentList:
            AppSettings.SetLastGroup && config.UseLastItems ?
            listNames[config.CurrentGroup] : "Films";

        // The current list is cleared before the string overload runs, and a list name with no
        // items in the database falls back to "Films".
        currentList = null;
        ActivateItems(database.HasItems(listName) ? listName : "Films");
        if (!load) {
            SetItemStateInfo();
            SetFormTitle();
            SetMenuItems();
        }
    }

    /// <summary>
    /// Makes every list other than the one on screen select the entries for the selected item's
    /// film. Items that are not OpenDataItem, or whose FilmID is 0 or less, change nothing.
    /// </summary>
    private static void SetItems(string groupName)
    {
        VideoDatabase database = Database.VDatabase;
        OpenDataItem dataItem = SelectedItem as OpenDataItem;

        if (dataItem == null) {
            return;
        }

        int filmID = dataItem.FilmID;

        if (filmID > 0) {
            bool allCases = Common.Both;
            // otherCase limits syncing to one list. A null groupName, or one equal to currentList,
            // syncs every non-current list. For example, groupName "Video" while "Films" is shown
            // touches only the video list.
            bool otherCase = groupName != null && groupName != currentList;

            if (!CurrentListIsMovie) {
                if (!otherCase || groupName == "Films") {
                    filmsList.SelectItem(filmID, allCases);
                }
            }
            if (!CurrentListIsFSeen) {
                if (!otherCase || groupName == "FSeen") {
                    // The seen, video and action lists hold their own rows, so the film ID is
                    // first mapped through the database to the first matching row of that table.
                    fseenList.SelectItem(database.FindFirstSeen(filmID), allCases);
                }
            }
            if (!CurrentListIsVideo) {
                if (!otherCase || groupName == "Video") {
                    videoList.SelectItem(database.FindFirstVideo(filmID), allCases);
                }
            }
            if (!CurrentListIsFDone) {
                if (!otherCase || groupName == "FDone") {
                    fdoneList.SelectItem(database.FindFirstAction(filmID), allCases);
                }
            }

            // Scrolls the list on screen so its selection is visible after the other lists have
            // changed.
            viewList.EnsureVisible();
        }
    }

    /// <summary>
    /// Stores the film count in slot 0 of config.MoviedMovies, and only when data is loaded.
    /// RecentDatabases calls this before a database switch, so the count saved is the outgoing
    /// database's.
    /// </summary>
    private static void LastMoviedCount()
    {
        if (IsDataReady) {
            config.MoviedMovies[0] = database.FilmsCount;
        }
    }

    #endregion

    #region List Views Styles

    /// <summary>
    /// Applies one change to every list view, chosen by kind. 0 and 1 bracket a bulk change: 0 sets
    /// SuspendShow and 1 clears it, and both mark SetNewColor on lists that have items. 2 reloads
    /// the list font, 3 recolors new items, and 4 applies line, odd-row and fore and back colors.
    /// Any other value does nothing.
    /// </summary>
    private static void ForEachListView(int kind)
    {
        Color backColor = SystemColors.Window;
        Color foreColor = SystemColors.WindowText;

        // In dark mode the back color is baseColor darkened by ViewDegree3. The text is plain
        // white when ListsInDark is 99 or more. With GrayDarkText it is white shifted by
        // ListsInDark minus 100, so 80 gives -20. Otherwise it is baseColor shifted by
        // ListsInDark.
        if (blackMode) {
            backColor = Colors.GetRelColor(baseColor, -AppSettings.ViewDegree3);
            foreColor = AppSettings.ListsInDark >= 99 ? Color.White :
                AppSettings.GrayDarkText ? Colors.GetRelColor(Color.White, AppSettings.ListsInDark - 100) :
                Colors.GetRelColor(baseColor, AppSettings.ListsInDark);
        }

        foreach (ViewList theList in listViews) {
            // Kinds 0 and 1 share this branch, so the only difference between them is the
            // SuspendShow value.
            if (kind < 2) {
                theList.SetNewColor = theList.ItemsCount != 0;
                theList.SuspendShow = kind == 0;
            }
            if (kind == 2) {
                theList.Font = Fonts.GetFont("IListsFont");
            }
            if (kind == 3) {
                theList.SetNewItemsColor();
            }
            if (kind == 4) {
                theList.DrawLineBack = AppSettings.DrawLineBack;
                theList.SetOddColor = AppSettings.SetOddColor;

                theList.ForeColor = foreColor;
                theList.BackColor = backColor;
                theList.SetItemsColor(true, false);
            }
        }
    }

    #endregion

    #region MenuFile

    /// <summary>
    /// Shows the recent-databases dialog and acts on the button that closed it: create a new
    /// database, browse for one, or open the chosen path.
    /// </summary>
    private void RecentDatabases()
    {
        GetDataForm getDataForm = (GetDataForm) GetForm("GetDataForm");

        // The dialog gets its own taskbar button while readyFor is false, since no main list is
        // ready yet.
        getDataForm.ShowInTaskbar = !readyFor;

        LastMoviedCount();

        if (getDataForm.RequestValues()) {
            string clickedButton = getDataForm.clickedButton;
            if (clickedButton == "SetNew") {
                OpenNewDatabase();
            } else if (clickedButton == "OpenDB") {
                OpenTheDatabase();
            } else {
                OpenDatabase(getDataForm.FilePath);
            }
        } else if (!DataIsReady) {
            OpenNewDatabase();
        }
        SetItemsListInfo();
    }

    #endregion

    #region MenuEdit

    /// <summary>
    /// Runs the files dialog for the current movie. When created is true, the list views are
    /// suspended around it with kinds 0 and 1, and the selected item is refreshed afterwards.
    /// </summary>
    private void ProceedFiles(bool created)
    {
        if (created) {
            ForEachListView(0);
        }

        DoFilesForm doFilesForm = (DoFilesForm) GetForm("DoFilesForm");
        doFilesForm.movieName = movieName;
        doFilesForm.movieID = movieID;

        doFilesForm.RequestValues();

        if (created) {
            ForEachListView(1);
            SelectedItem_Update();
        }
    }

    /// <summary>
    /// Opens the video dialog or the names dialog, but only when TestIsOpen confirms a database is
    /// open.
    /// </summary>
    private static void ProceedItems(bool video)
    {
        if (TestIsOpen()) {
            GetForm(video ? "DoVideoForm" : "DoNamesForm").RequestValues();
        }
    }

    public static void ShowDatabaseInfo()
    {
        if (TestIsOpen()) {
            BaseForm GetInfo = GetForm("GetInfoForm");
            // The info form is only requested when it is not already showing, so a second call
            // does not open it again.
            if (!GetInfo.Visible) { GetInfo.RequestValues(); }
        }
    }

    /// <summary>
    /// Opens the quick help form. While the main form is hidden it goes through RequestValues and
    /// returns. Otherwise it is shown if needed and brought to the front.
    /// </summary>
    public static void ShowQuickHelp()
    {
        BaseForm quickHelp = GetForm("QuickHelp");

        if (!MainIsVisible) { quickHelp.RequestValues(); return; }
        if (!quickHelp.Visible) { quickHelp.Show(); }
        quickHelp.Activate();
    }

    #endregion

    #region MenuView

    /// <summary>
    /// Shows the web-sites dialog for the current person and movie. If no sites are stored, the
    /// user is first offered an import from file.
    /// </summary>
    public void ShowDataSites()
    {
        // A dbi of -1 selects the main database. When configOK is false and the import is
        // declined, the help text about web sites is opened.
        IsToImportSites(-1, !configOK);

        VideoDatabase backupData = Database.VDatabase;
        DataSiteForm dataSiteForm = (DataSiteForm) GetForm("DataSiteForm");

        dataSiteForm.nameItem = backupData.GetDataItem("Himen", personID);
        dataSiteForm.filmItem = backupData.GetFilmItem(movieID);

        // When the dialog returns false and Control is held, sites are imported from a file into
        // the main database.
        if (!dataSiteForm.RequestValues()) {
            if (Common.IsControl) {
                ImportDataSites(null);
            }
        }
        List_ShowCurrentItem();
    }

    /// <summary>
    /// Opens the site-ID form for an item. The item type picks the config key that holds the form's
    /// checkbox state, such as "MovieSitesMenu" for a film.
    /// </summary>
    public void ShowInSiteIDs(DataItem dataItem, bool openSite = false)
    {
        string viewInfo =
            dataItem is  FilmDataItem ? "MovieSitesMenu" :
            dataItem is VideoDataItem ? "VideoSitesMenu" :
            dataItem is PersonDataItem ? "HimenSitesMenu" :
            dataItem is ActionDataItem ? "FDoneSitesMenu" :
            dataItem is FilmSeenDataItem ? "FSeenSitesMenu" : null;

        VideoDatabase backupData = Database.VDatabase;
        // The item is swapped for the film item the database returns for it, before IsWSDataItem
        // decides whether the form can be used.
        dataItem = backupData.GetFilmItem(dataItem);

        if (!IsWSDataItem(dataItem)) {
            return;
        }
        // With no site definitions stored, the sites dialog runs first so that there is something
        // to pick from.
        if (!backupData.HasItems("DataSites")) {
            ShowDataSites();
        }

        InDataSiteID inDataSiteID = (InDataSiteID) GetForm("InDataSiteID", ActiveForm);

        bool backValue = inDataSiteID.IsChecked = AppConfig.GetBoolean(viewInfo);

        if (inDataSiteID.ShowForItem(dataItem, openSite)) {
            List_ShowCurrentItem();
        }

        bool newValue = inDataSiteID.IsChecked;

        // The checkbox setting is written back only when the user changed it.
        if (backValue != newValue) {
            AppConfig.SetBoolean(viewInfo, newValue);
        }
    }

    /// <summary>
    /// Offers to import sites when the chosen database has none. Returns the import's result when
    /// the offer is taken, and true in every other case, including when it is declined.
    /// </summary>
    private bool IsToImportSites(int dbi, bool info)
    {
        // In C#, -1 % 2 is -1, not 1, so -1 needs its own test. Even indexes and -1 use the main
        // database, and odd ones use Database.DBase(dbi). For example, 2 gives the main database
        // and 3 gives DBase(3).
        VideoDatabase backupData = dbi % 2 == 0 || dbi == -1 ? database : Database.DBase(dbi).VDatabase;

        if (!backupData.HasItems("DataSites")) {
            if (Common.AskFor("ImportSites")) {
                return ImportDataSites(backupData);
            }
            if (info) {
                Program.OpenFile(null, @"Info Stuff\DB. Web Sites.txt");
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the site definitions to a file the user picks. Returns at once if no path is chosen.
    /// </summary>
    private void ExportDataSites()
    {
        string fileName = GetSaveSListPath();
        if (fileName == null) {
            return;
        }

        DataSites dataSites = new DataSites();

        SiteDataItem dataItem;
        int index = 0;

        IEnumerator dataSource = Database.VDatabase.ForDataSites();
        while (dataSource.MoveNext()) {
            dataItem = (SiteDataItem) dataSource.Current;

            // Empty sites are skipped without using a slot, so index counts exported sites and is
            // the number reported.
            if (!dataItem.IsEmpty) {
                dataSites.Names[index] = dataItem.SiteName;
                dataSites.Paths[index] = dataItem.SitePath;
                dataSites.UnIDs[index] = dataItem.UniqueID;

                dataSites.Langs[index] = dataItem.LangData;
                dataSites.DFilm[index] = dataItem.FilmData;
                dataSites.DName[index] = dataItem.NameData;
                dataSites.DFind[index] = dataItem.FindData;
                dataSites.Sites[index] = dataItem.SiteString;
                dataSites.Items[index] = dataItem.ItemString;

                // The DataSites arrays hold at most Count entries, so further sites are dropped
                // once they are full.
                if (++index >= dataSites.Count) {
                    break;
                }
            }
        }
        dataSites.Save(fileName);

        ShowInfoItem("Exported", index);
    }

    /// <summary>
    /// Loads site definitions from a file into the given database, or into the main database when
    /// it is null. Returns false only when the file prompt is cancelled. A file that fails to load
    /// still returns true and reports 0 imported.
    /// </summary>
    private bool ImportDataSites(VideoDatabase database)
    {
        // The parameter hides the static field of the same name, so the field is reached through
        // the class name.
        if (database == null) {
            database = MainForm.database;
        }

        ArrayList dataList = database.GetDataSites();
        DataSites dataSites = new DataSites();

        string filePath = GetOpenFilePath(ref config.ListsFilterIndex, ref config.ListsFolderIn);
        if (filePath == null) {
            return false;
        }

        SiteDataItem dataItem;
        int index, result = 0;

        if (dataSites.Load(filePath)) {
            for (index = 0; index < dataSites.Count; index++) {
                dataItem = new SiteDataItem(dataSites.Names[index], dataSites.Paths[index], dataSites.UnIDs[index]);
                // A site is added only if it is non-empty and not already in dataList.
                // ArrayList.Contains compares with Equals.
                if (!dataItem.IsEmpty && !dataList.Contains(dataItem)) {
                    dataItem.FilmData = dataSites.DFilm[index];
                    dataItem.NameData = dataSites.DName[index];

                    dataItem.LangData = dataSites.Langs[index];
                    dataItem.FindData = dataSites.DFind[index];
                    dataItem.SiteString = dataSites.Sites[index];
                    dataItem.ItemString = dataSites.Items[index];

                    database.SetNewDataSite(dataItem);
                    // New sites are also added to dataList, so a site repeated later in the same
                    // file is skipped.
                    dataList.Add(dataItem);
                    result++;
                }
            }
            // Site paths are rebuilt only when at least one site was added.
            if (result != 0) {
                database.FillSitePaths(true);
            }
        }
        ShowInfoItem("Imported", result);
        return true;
    }

    /// <summary>
    /// Fills empty fields of a film row from a web lookup. Returns false when web info is turned
    /// off, when no film is given, or when the lookup returns nothing. A status message is shown in
    /// the last two cases and on success.
    /// </summary>
    public static bool GetWebInfo(FilmDataItem filmItem)
    {
        if (!AppSettings.InfoInWeb || filmItem == null) {
            return false;
        }

        VideoDatabase database = Database.VDatabase;
        Common.SetWaitCursor();

        string data;
        DataRow dataRow;

        // The wait cursor covers only this lookup and is reset right after it, before the row is
        // changed.
        NameValueCollection webInfo = AppSettings.GetMovieInfo(filmItem, true, null);
        string strKey = "DataMissed";
        object value = null;

        Cursor.Current = Cursors.Default;

        if (webInfo != null) {
            strKey = "DataAreGot";
            dataRow = filmItem.DataRow;

            #region Plot, Plus, Title, Genres, Countries, Cover, InStudio

            // Each field is written only when the row has nothing there yet, so values entered by
            // hand are never replaced. Plot and website also need their own settings turned on.
            if (AppSettings.FilmShort && !DataTables.HasStuff(dataRow, "Plus")) {
                if (Common.NotEmpty(data = webInfo["Plot"])) {
                    dataRow["Plus"] = data;
                }
            }
            if (AppSettings.FilmInWeb && !DataTables.HasStuff(dataRow, "SiteUrl")) {
                if (Common.NotEmpty(data = webInfo["Website"])) {
                    dataRow["SiteUrl"] = data;
                }
            }
            if (!DataTables.HasStuff(dataRow, "Genres")) {
                if (Common.NotEmpty(data = webInfo["Genre"])) {
                    dataRow["Genres"] = database.GetFlagsFromList("Genres", data, true);
                }
            }
            if (!DataTables.HasStuff(dataRow, "Countries")) {
                if (Common.NotEmpty(data = webInfo["Country"])) {
                    dataRow["Countries"] = database.GetFlagsFromList("Countries", data, 0, true);
                    // The same country text is turned into two flag values, with offsets 0 and 32,
                    // stored in Countries and Countriez.
                    dataRow["Countriez"] = database.GetFlagsFromList("Countries", data, 32, true);
                }
            }

            // Directors, actors and the production company are passed to the database as they
            // come, and it handles links to existing entries.
            database.SetExisting(dataRow, webInfo["Director"], (int) ExistKind.FilmMake);
            database.SetExisting(dataRow, webInfo["Actors"], (int) ExistKind.FilmCast);
            database.SetInStudio(dataRow, webInfo["Production"]);

            #endregion

            #region Ratings, Poster

            // By default the IMDb rating goes to MeanRating, and the tomato rating goes to
            // UserRating only when InTomatoes is on. IMDbRate2 swaps them, so IMDb moves to
            // UserRating and MeanRating gets the tomato rating or nothing.
            if (AppSettings.RatingsSet) {
                string rate1 = webInfo["imdbRating"];
                string rate2 = webInfo["tomatoRating"];

                string field1 = rate1;
                string field2 = AppSettings.InTomatoes ? rate2 : null;

                if (AppSettings.IMDbRate2) {
                    field1 = field2; field2 = rate1;
                }
                if (Common.NotEmpty(field1) && !DataTables.HasStuff(dataRow, "MeanRating")) {
                    dataRow["MeanRating"] = Converters.ParseSingle(field1);
                }
                if (Common.NotEmpty(field2) && !DataTables.HasStuff(dataRow, "UserRating")) {
                    dataRow["UserRating"] = Converters.ParseSingle(field2);
                }
            }

            // Once a poster link exists, the message at least reports that the link was copied. A
            // successful download changes it below.
            if (Common.NotEmpty(data = webInfo["Poster"])) {
                strKey = "LinkCopied";

                if (Local.IsImageFile(data)) {
                    int width, coverWidth = AppSettings.ForCoverWidth;

                    // The digits just before the file extension are taken as a width. For example,
                    // with ForCoverWidth 600, "poster_300.jpg" has 3 digits, 300 is less than 600,
                    // and the link becomes "poster_600.jpg". Only runs of 3 or 4 digits below the
                    // cover width are replaced.
                    int charIndex = data.Length - Path.GetExtension(data).Length;
                    int charCount = Common.LastDigits(Common.Substring(data, charIndex));

                    int digitsIndex = charIndex - charCount;

                    if (charCount > 2 && charCount < 5 &&
                        Int32.TryParse(data.Substring(digitsIndex, charCount), out width) && width < coverWidth) {
                        data = data.Remove(digitsIndex, charCount).Insert(digitsIndex, coverWidth.ToString());
                    }
                }
                // The poster is saved only when SaveCover is on and the film has no CoverID. The
                // file goes to the next unused path in the picture folder, based on the title.
                if (AppSettings.SaveCover && !DataTables.HasStuff(dataRow, "CoverID")) {
                    WebClient downClient = null;
                    string moviePosterPath = Paths.GetNextFilePath(
                        Database.GetImagePath(config.PictureFolder, filmItem.Title), ' ');
                    // A failed download is ignored and the message stays "LinkCopied". The client
                    // is disposed either way, and the clipboard gets the local path on success and
                    // the link otherwise.
                    try {
                        downClient = new WebClient();
                        downClient.DownloadFile(data, moviePosterPath);
                        strKey = "ImageSaved"; value = Paths.GetAsSpecialPath(data = moviePosterPath);
                    }
                    catch {
                    } Common.Dispose(downClient);
                } Common.SetToClipboard(data);
            }

            #endregion
        }
        ShowInfoItem(strKey, value);
        return webInfo != null;
    }

    /// <summary>
    /// Runs the options dialog. Modifier keys are read after it closes: Shift alone opens the
    /// settings, and Shift with Control calls DefaultConfig. Neither happens while the program is
    /// exiting.
    /// </summary>
    public static void ShowOptions()
    {
        GetForm("OptionsForm").RequestValues();

        if (!inExiting && Common.IsShift) {
            if (Common.IsControl) {
                DefaultConfig();
            } else {
                Program.OpenSettings();
            }
        }
    }

    /// <summary>
    /// Runs the quick options dialog. Once readyFor is set, Shift afterwards opens the settings and
    /// Control opens the full options dialog.
    /// </summary>
    public static void ShowQuickIn()
    {
        GetForm("BaseOptions").RequestValues();

        if (readyFor) {
            if (Common.IsShift) {
                Program.OpenSettings();
            }
            else if (Common.IsControl) {
                ShowOptions();
            }
        }
    }

    #endregion

    #region Lower Lists

    /// <summary>
    /// Runs the open-with list for the selected item, passing in the programs hot key. The key the
    /// form returns is saved back to the settings.
    /// </summary>
    private static void ShowOpensList()
    {
        OpenListForm openListForm = (OpenListForm) GetForm("OpenListForm");
        openListForm.MenuChar = AppSettings.ProgramsHotKey;

        openListForm.dataItem = SelectedItem;
        openListForm.KeyColor();
        openListForm.RequestValues();

        AppSettings.ProgramsHotKey = openListForm.MenuChar;
    }

    // Files Lists
    public static FilesList GetFilesList(int inCase)
    {
        // Each files list is built and loaded on first use, then cached in fileLists. Index 2
        // holds 512 entries and the others hold 256.
        FilesList filesList = fileLists[inCase];
        if (filesList == null) {
            filesList = fileLists[inCase] = new FilesList(inCase != 2 ? 256 : 512);
            filesList.Load(GetFilesPath(inCase));
        }
        return filesList;
    }

    /// <summary>
    /// The list file is fileNames[inCase] with ".mvl", inside the program's inner path.
    /// </summary>
    private static string GetFilesPath(int inCase)
    {
        return Paths.GetInnerPath(fileNames[inCase] + ".mvl");
    }

    private static void ShowFilesList()
    {
        // Chooses the files list from the modifier keys: Both or Alt gives 2, Control gives 1, and
        // no key gives 0.
        ShowFilesList(Common.Both || Common.IsAlt ? 2 : Common.IsControl ? 1 : 0, false);
    }

    /// <summary>
    /// Shows a files list preselecting the current item's name. With replace set, it only toggles
    /// that list's replace-item setting, reports the new value and returns.
    /// </summary>
    private static void ShowFilesList(int inCase, bool replace)
    {
        Config config = Config.Current;

        if (replace) {
            bool newItem = !config.ToReplaceItem(inCase);

            config.ToReplaceItem(inCase, newItem);
            ShowInfoItem("ReplaceItem", newItem);
            return;
        }

        // A case above 2 opens list 2 in copy mode, which also adds the item's path to the copied
        // list.
        if (replace = inCase > 2) {
            inCase = 2;
        }

        // One FileListForm per case is created on first use and reused after that.
        FileListForm fileListForm = listFiles[inCase];
        if (fileListForm == null) {
            fileListForm = listFiles[inCase] = new FileListForm(inCase);
        }

        OpenDataItem dataItem = CurrentItem as OpenDataItem;
        if (dataItem == null) {
            dataItem = SelectedItem as OpenDataItem;
        }
        // Caps Lock skips preselection. The item is the current item when it is an OpenDataItem,
        // otherwise the selected one.
        if (!Console.CapsLock && dataItem != null) {
            VideoDataItem videoItem = dataItem as VideoDataItem;

            string path = GetPlayPath(dataItem, false);
            if (path != null) {
                bool hasName = false;
                string item = GetFilmTitle(path, false, ref hasName);

                // For DVD paths, and for combined videos whose path has no title, the item's
                // SafeName is used because the file name cannot identify it.
                bool withDisk = AppSettings.IsPathFromDVD(item) || !hasName && videoItem != null && videoItem.Combined;
                if (withDisk) {
                    item = dataItem.SafeName;
                }
                // The copied-list entry is the path with ">" followed by the name when withDisk
                // applies, or ">" alone otherwise.
                if (replace) {
                    AddToCopiedList(path, ">" + (withDisk ? item : null));
                }
                fileListForm.SelectedName = item;
            }
        }
        // The form starts with the stored replace setting. Afterwards the setting and
        // ShowFilesCase are saved from what the form holds.
        ShowInfoItem("ReplaceItem", fileListForm.ReplaceItem = config.ToReplaceItem(inCase));
        fileListForm.RequestValues();

        config.ToReplaceItem(config.ShowFilesCase = inCase, fileListForm.ReplaceItem);
        if (!AppSettings.StatusbarTips) {
            SetItemStateInfo();
        }
    }

    // Found Words
    private static void GetWords(object state)
    {
        // With no modifier key, the list item's words are edited in the word finder and written
        // back if accepted. With one modifier, Shift toggles "WordsWithTags" and the others toggle
        // "WithFilmsTags". Both does nothing.
        if (Common.IsNone) {
            ShownItem listItem = (ShownItem) state;
            FindWordForm findWordForm = (FindWordForm) GetForm("FindWordForm");

            if (findWordForm.ShowForWords(listItem.Text, listItem.Checked)) {
                listItem.Text = findWordForm.Words;
            }
        } else if (!Common.Both) {
            AppConfig.ToggleData(Common.IsShift ? "WordsWithTags" : "WithFilmsTags");
        }
    }

    /// <summary>
    /// Whole-word and partial-word lists are separate instances, each loaded once from its own file
    /// and cached.
    /// </summary>
    public static FoundWords GetFoundWords(bool wholeWords)
    {
        FoundWords foundWords = wholeWords ? foundWhole : foundParts;

        if (foundWords == null) {
            foundWords = new FoundWords();
            foundWords.Load(GetWords(wholeWords));

            if (wholeWords) {
                foundWhole = foundWords;
            } else {
                foundParts = foundWords;
            }
        }
        return foundWords;
    }

    private static string GetWords(bool wholeWords = false)
    {
        return Paths.GetInnerPath(wholeWords ? "FoundW.mvl" : "FoundP.mvl");
    }

    #endregion

    #region View Lists

    // Show / Hide Items
    private static void ShowColumns()
    {
        // Edits which columns, or with Shift which tips, the current group shows. The form
        // instance is created once and reused.
        ListColumns listColumns = inColumns;
        if (listColumns == null) {
            listColumns = inColumns = new ListColumns("FromColumns");
        }

        Config config = Config.Current;

        int inCase = currentGroup;
        // ListBools packs two 16-bit masks per group: columns in the low half and tips in the high
        // half. For example, 0x00030005 has column mask 5 and tip mask 3.
        int sMarks = config.ListBools[inCase];

        string[] itemNames = showNames[inCase];
        string[] tipsList = tipsNames[inCase];

        ViewList viewList = MainForm.viewList;

        bool isShift = Common.IsShift;
        // The first-item checkbox is offered only when editing columns and only for groups whose
        // listCheck is set.
        bool others = !isShift && listCheck[inCase];

        listColumns.ForNames = isShift ? tipsList : itemNames;
        listColumns.Selected = isShift ? sMarks >> 16 : sMarks & 0xFFFF;

        if (listColumns.ShowCheck = others) {
            listColumns.IsChecked = viewList.SetLocalFirst;
        }
        listColumns.ListName = currentList;
        listColumns.ForHelps = isShift;

        int listInfo;
        bool withTips;

        if (listColumns.RequestValues()) {
            listInfo = listColumns.Selected;
            // An empty selection is ignored, so a list always keeps at least one column or tip.
            if (listInfo == 0) {
                return;
            }

            bool[] sortBools, helpBools;

            if (isShift) {
                sortBools = null; helpBools = new bool[tipsList.Length];
                Arrays.SetArray(helpBools, listInfo);

                // Only the edited half changes. For example, 0x00030005 with new tip mask 7
                // becomes 0x00070005. In the else branch, -65536 is 0xFFFF0000, which keeps the
                // tip half while the column mask is replaced.
                sMarks &= 0xFFFF; sMarks |= listInfo << 16;
            } else {
                helpBools = null; sortBools = new bool[itemNames.Length];
                Arrays.SetArray(sortBools, listInfo);

                sMarks &= -65536; sMarks |= listInfo;
            }

            withTips = others && listColumns.IsChecked;
            config.ToShowAsFirst(inCase, withTips);

            config.ListBools[inCase] = sMarks;
            // In tip mode the list keeps its own SetLocalFirst value. In column mode the checkbox
            // result is applied.
            viewList.ResetColumns(itemNames, tipsList, sortBools, helpBools,
                isShift ? viewList.SetLocalFirst : withTips, false);
        }
    }

    #endregion

    #region View Lists > Items

    /// <summary>
    /// Sets the label pattern for person info, but only while a modifier other than Control is
    /// held. Alt uses the default text from Strings, Shift uses the label's full text, and any
    /// other key keeps the current setting. The label text is cleared afterwards.
    /// </summary>
    public static void SetNamePattern(object sender)
    {
        if (!Common.IsControl && !Common.IsNone) {
            LinesItem labelItem = (LinesItem) sender;
            string itemName = Common.IsAlt ? Strings.GetItemText("PersonInfo") :
                Common.IsShift ? labelItem.FullText : AppSettings.PersonInfo;

            AppSettings.PersonInfo = itemName;
            labelItem.Pattern = itemName;

            labelItem.Text = null;
        }
    }

    #endregion

    #region Pictures

    public static bool ChangePathName(MediaBaseItem dataItem)
    {
        // fileExists is true when the file exists on a non-CD path, so it can be renamed on disk; a
        // missing file (with a notice) or a CD path gives false.
        bool fileExists = !IsCDRomDisk(dataItem) && !Program.FileNotExists(dataItem.OpenPath);
        // Caps Lock allows a rename that changes only the stored name, even when the file is
        // missing or on CD.
        bool withAlias = Console.CapsLock;

        if (fileExists || withAlias) {
            SetFileName setFileName = (SetFileName) GetForm("SetFileName", ActiveForm);

            setFileName.ItemText = setFileName.NextText = dataItem.File;
            setFileName.FilmID = dataItem.FilmID;

            if (setFileName.RequestValues()) {
                // The database decides whether the new name is applied. Only then is the file path
                // registered with FileSystem and true returned.
                if (database.IsToChangeFileName(dataItem, setFileName.NextText, fileExists, withAlias)) {
                    if (fileExists) {
                        FileSystem.AddNewFile(dataItem.OpenPath);
                    }
                    // A renamed video also refreshes videoName and the window title, which shows
                    // it.
                    if (dataItem is VideoDataItem) {
                        videoName = dataItem.ToString();
                        TheForm.SetFormTitle();
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true for items on a CD path and shows a notice, so callers can stop before changing
    /// files.
    /// </summary>
    public static bool IsCDRomDisk(MediaBaseItem dataItem)
    {
        if (FileSystem.IsCDRomPath(dataItem.OpenPath)) {
            Common.ShowInfo("CDRomName");
            return true;
        }
        return false;
    }

    #endregion

    #region Items > Cards

    /// <summary>
    /// Opens the cards editor for an item, but only with data loaded and after the trial check. The
    /// thread priority is raised while it runs.
    /// </summary>
    private void ShowCards(DataItem dataItem)
    {
        if (!IsDataReady || !Program.TestTrial()) {
            return;
        }

        Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
        CardsForm cardsForm = new CardsForm();

        cardsForm.SetActionItems();
        cardsForm.EditItem(dataItem);

        // Once editing ends, tables are saved and the form is dropped from the cache. The title,
        // selection and list pages are refreshed, then a garbage collection runs.
        database.UpdateTables();
        RemoveForm("CardsForm");

        SetFormTitle();
        SelectedItem_Update();

        listView.RefreshShotItem(false);
        listView.SetFreePageIndices(null);

        GC.Collect();
    }

    #endregion

    #region Items > Seen, Did

    /// <summary>
    /// Adds a seen record for a film, or edits the current one. With newItem true the current film
    /// is used, otherwise the current item if it is a film.
    /// </summary>
    private void SetHaveSeenItem(bool newItem)
    {
        FilmSeenDataItem seenItem = currentSeen;
        FilmDataItem filmItem = newItem ? currentFilm : CurrentItem as FilmDataItem;

        // An existing seen row is used when editing, or when adding with Shift held. For example,
        // editing with currentSeen null finds the film by movieID.
        bool withRow = seenItem != null && (!newItem || Common.IsShift);

        if (filmItem == null) {
            filmItem = database.GetFilmItem(withRow ? seenItem.FilmID : movieID);
        }
        if (filmItem == null) {
            filmItem = currentFilm;
        }
        if (filmItem == null) {
            return;
        }

        SetSeenForm setSeenForm = (SetSeenForm) GetForm("SetSeenForm", ActiveForm);
        // The form edits the seen row only when editing an existing one. Adding always starts from
        // an empty row.
        setSeenForm.DataRow = withRow && !newItem ? seenItem.DataRow : null;
        setSeenForm.dataItem = filmItem;

        if (setSeenForm.RequestValues()) {
            // After accepting with no seen row involved, only the film's IsSeen flag is set, to
            // the opposite of ToBeSeenFilm.
            if (!withRow) {
                filmItem.IsSeen = !AppSettings.ToBeSeenFilm;
            }
            else if (!newItem) {
                seenItem.Update();
            }
        }
        List_ShowCurrentItem();
    }

    // Actor Actions
    public static int AddHaveDoneItem(bool syncMovie, bool syncVideo, bool syncFimen, bool selected)
    {
        // Records an action linked to the current movie, video and friend. Returns 0 when none of
        // movie and video is set, when the form is cancelled, or when no film can be found.
        int filmID = movieID;
        int videoID = MainForm.videoID;

        if (filmID == 0 && videoID == 0) {
            return 0;
        }

        SetActionForm setActionForm = (SetActionForm) GetForm("SetActionForm", ActiveForm);

        ActionDataItem actionItem = SelectedItem as ActionDataItem;
        string film = movieName;

        // With selected true and an action item selected, its film replaces the current movie as
        // the default.
        if (selected && actionItem != null) {
            film = actionItem.Title;
            filmID = actionItem.FilmID;
        }

        // The person toggle starts on only when a friend is set. The user can change all three
        // toggles in the form.
        setActionForm.CurrentHuman = syncFimen && friendID != 0;
        setActionForm.CurrentVideo = syncVideo;
        setActionForm.CurrentMovie = syncMovie;

        setActionForm.HumanName = friendName;
        setActionForm.VideoName = videoName;
        setActionForm.MovieName = film;

        setActionForm.DataRow = null;
        if (!setActionForm.RequestValues()) {
            return 0;
        }

        syncMovie = setActionForm.CurrentMovie;
        syncVideo = setActionForm.CurrentVideo;
        syncFimen = setActionForm.CurrentHuman;

        VideoDatabase database = Database.VDatabase;

        if (!syncVideo) {
            videoID = 0;
        }
        // With the movie toggle off, the film comes from the video when that toggle is on. For
        // example, video 12 gives filmID from GetVideoFilm(12). Otherwise filmID is 0 and the
        // action is refused.
        if (!syncMovie) {
            filmID = syncVideo ? database.GetVideoFilm(videoID) : 0;
        }

        if (filmID == 0) {
            Common.ShowInfo("FilmOrVideo");
            return 0;
        }
        return database.AddAction(setActionForm.ItemName, filmID, videoID,
            syncFimen ? friendID : 0, setActionForm.ActionType, setActionForm.ActionDate,
            setActionForm.MovieAssigns, setActionForm.MovieRemoves,
            setActionForm.VideoAssigns, setActionForm.VideoRemoves);
    }

    #endregion

    /// <summary>
    /// Picks actor or studio names for a film, either into an input box or into the film's row.
    /// Returns false when a modifier is held for an input, or when the Persons or Studios table is
    /// empty.
    /// </summary>
    public static bool SetFilmNames(int filmID, InputItem inputItem, bool forPersons)
    {
        VideoDatabase database = Database.VDatabase;
        bool fromInput = inputItem != null;

        if ((!Common.IsNone && fromInput) || !database.HasItems(forPersons ? "Persons" : "Studios")) {
            return false;
        }

        SelectsForm selectsForm = (SelectsForm) GetForm(
            forPersons ? "PersonsForm" : "StudiosForm", ActiveForm);

        // With an input, the text comes from the box and there is no row. Otherwise it is the film
        // row's Actors or Studio field.
        DataRow dataRow = fromInput ? null : database.GetFilmRow(filmID);

        string field = forPersons ? "Actors" : "Studio";
        string text = fromInput ? inputItem.Text : DataTables.GetString(dataRow, field), selected = text;

        // A cancelled picker returns true for an input and false for a row.
        if (!selectsForm.ShowForItems(selected, forPersons)) {
            return fromInput;
        }

        // With AddNames on and existing text, checked names are appended. A name is left out if
        // the text already contains it, even as part of a longer name. Otherwise the text becomes
        // the checked list.
        if (selectsForm.AddNames && !Common.IsEmpty(selected)) {
            foreach (string name in selectsForm.CheckedNames) {
                if (!text.Contains(name)) {
                    text = Common.AddNext(text, name);
                }
            }
        }
        else {
            text = selectsForm.CheckedList;
        }

        if (text != selected) {
            if (fromInput) {
                inputItem.Text = text;
            } else {
                dataRow[field] = text;
            }

            // For studios, the film's studio links are rebuilt: all current FilmMade rows are
            // deleted, then one row is added for each checked ID.
            if (!forPersons) {
                ArrayList idList = selectsForm.CheckedIDs;
                ArrayList curList = database.GetDataRows("FilmMade", filmID);

                for (int index = 0; index < curList.Count; index++) {
                    DataTables.DeleteDataRow((DataRow) curList[index]);
                }
                for (int index = 0; index < idList.Count; index++) {
                    database.AddFilmStudio(filmID, (int) idList[index]);
                }
                database.UpdateTable("FilmMade");
            }
        }

        // An input gets focus back. A row change is saved to the tables and the selected item is
        // refreshed.
        if (fromInput) {
            inputItem.Focus();
        }
        else {
            database.UpdateTables();
            TheForm.SelectedItem_Update();
        } return true;
    }

    #region Filtering

    // With Exposed Properties
    private static void FilterImports(bool allFilters = false)
    {
        // Each Filter method works the same way over the six groups 0 to 5. With allFilters false
        // it flips only the current group's stored setting and applies it. With allFilters true it
        // applies every group's stored setting without flipping any.
        Config config = Config.Current;

        for (int index = 0; index < 6; index++) {
            if (allFilters || index == currentGroup) {
                if (!allFilters) {
                    config.ToShowImports(index, !config.ToShowImports(index));
                }
                // Imports show only when the database has imports, whatever the group setting.
                GetShowList(index).ShowImport = Database.HasImport && config.ToShowImports(index);
            }
        }
    }

    private static void FilterExports(bool allFilters = false)
    {
        Config config = Config.Current;

        for (int index = 0; index < 6; index++) {
            if (allFilters || index == currentGroup) {
                if (!allFilters) {
                    config.ToShowExports(index, !config.ToShowExports(index));
                }
                // Exports show only when the database has exports, whatever the group setting.
                GetShowList(index).ShowExport = Database.HasExport && config.ToShowExports(index);
            }
        }
    }

    private static void FilterIdentif(bool allFilters = false)
    {
        Config config = Config.Current;

        for (int index = 0; index < 6; index++) {
            if (allFilters || index == currentGroup) {
                if (!allFilters) {
                    config.ToShowIdentif(index, !config.ToShowIdentif(index));
                }
                GetShowList(index).ShowUnique = config.ToShowIdentif(index);
            }
        }
    }

    private static void FilterInAward(bool allFilters = false)
    {
        Config config = Config.Current;

        for (int index = 0; index < 6; index++) {
            if (allFilters || index == currentGroup) {
                if (!allFilters) {
                    config.ToShowInAward(index, !config.ToShowInAward(index));
                }
                GetShowList(index).ShowAwards = config.ToShowInAward(index);
            }
        }
    }

    private static void FilterAnyFlag(bool allFilters = false)
    {
        Config config = Config.Current;

        for (int index = 0; index < 6; index++) {
            if (allFilters || index == currentGroup) {
                if (!allFilters) {
                    config.ToShowAnyFlag(index, !config.ToShowAnyFlag(index));
                }
                GetShowList(index).ShowWFlags = config.ToShowAnyFlag(index);
            }
        }
    }

    private static void FilterForItem(bool allFilters = false)
    {
        Config config = Config.Current;

        for (int index = 0; index < 6; index++) {
            if (allFilters || index == currentGroup) {
                if (!allFilters) {
                    config.ToShowForItem(index, !config.ToShowForItem(index));
                }
                GetShowList(index).ShowToItem = config.ToShowForItem(index);
            }
        }
    }

    private static void FilterCanOpen(bool allFilters = false)
    {
        Config config = Config.Current;

        for (int index = 0; index < 6; index++) {
            if (allFilters || index == currentGroup) {
                if (!allFilters) {
                    config.ToShowCanOpen(index, !config.ToShowCanOpen(index));
                }
                GetShowList(index).ShowExists = config.ToShowCanOpen(index);
            }
        }
    }

    private static void FilterButtons(bool allFilters = false)
    {
        Config config = Config.Current;

        for (int index = 0; index < 6; index++) {
            if (allFilters || index == currentGroup) {
                if (!allFilters) {
                    config.ToShowButtons(index, !config.ToShowButtons(index));
                }
                // Buttons show only when the global FilterButtons setting is on as well.
                GetShowList(index).ShowButtons = AppSettings.FilterButtons && config.ToShowButtons(index);
            }
        }
    }

    #endregion

    /// <summary>
    /// Item tips follow the same toggle-or-apply pattern as the filters, but a toggle is also
    /// reported. The global ListItemsTips setting has to be on for tips to show.
    /// </summary>
    private static void ListsItemsTips(bool allLists = false)
    {
        for (int index = 0; index < 6; index++) {
            if (allLists || index == currentGroup) {
                bool withTips = config.ToShowItemTip(index);

                if (!allLists) {
                    withTips = !withTips;
                    config.ToShowItemTip(index, withTips);

                    ShowInfoData(@"MainMenu.View.Lists", "ItemsTip", withTips);
                }
                listViews[index].WithItemTip = AppSettings.ListItemsTips && withTips;
            }
        }
    }

    /// <summary>
    /// The plus tips work like the item tips, gated by the global ListItemsPlus setting.
    /// </summary>
    private static void ListsItemsPlus(bool allLists = false)
    {
        for (int index = 0; index < 6; index++) {
            if (allLists || index == currentGroup) {
                bool withTips = config.ToShowPlusTip(index);

                if (!allLists) {
                    withTips = !withTips;
                    config.ToShowPlusTip(index, withTips);

                    ShowInfoData(@"MainMenu.View.Lists", "PlusTips", withTips);
                }
                listViews[index].WithPlusTip = AppSettings.ListItemsPlus && withTips;
            }
        }
    }

    /// <summary>
    /// The operator flags follow SetWithValues' order "=!&gt;&lt;", so [0] is '=', [1] '!', [2]
    /// '&gt;' and [3] '&lt;'. Not-equal is '!' or "&lt;&gt;", and &gt;= and &lt;= need '=' with
    /// '&gt;' or '&lt;'.
    /// </summary>
    private static bool NE(bool[] operations) { return operations[1] || (operations[2] && operations[3]); }
    private static bool GE(bool[] operations) { return operations[0] && operations[2]; }
    private static bool LE(bool[] operations) { return operations[0] && operations[3]; }
    private static bool GT(bool[] operations) { return operations[2]; }
    private static bool LT(bool[] operations) { return operations[3]; }

    /// <summary>
    /// Returns true when the row value item meets the filter operators against data. Without
    /// operators only equality matches. For example, "&gt;=5" matches 7 and not 4, and "!5" matches
    /// 4 and not 5.
    /// </summary>
    private static bool AddComparable(int data, int item, bool hasOperations, bool[] operations)
    {
        if (hasOperations || item != data) {
            if (!NE(operations) || item == data) {
                if (!GE(operations) || item < data) {
                    if (!LE(operations) || item > data) {
                        if (!GT(operations) || item <= data) {
                            return LT(operations) && item < data;
                        }
                    }
                }
            }
        } return true;
    }

    private static bool AddComparable(float data, float item, bool hasOperations, bool[] operations)
    {
        if (hasOperations || item != data) {
            if (!NE(operations) || item == data) {
                // The negated tests send a NaN row value on down the chain, so it is not counted
                // as >= or <=.
                if (!GE(operations) || !(item >= data)) {
                    if (!LE(operations) || !(item <= data)) {
                        if (!GT(operations) || !(item > data)) {
                            return LT(operations) && item < data;
                        }
                    }
                }
            }
        } return true;
    }

    /// <summary>
    /// new DateTime throws when a borrowed part makes the date invalid, so the day is kept within
    /// the month. For example, a 29 February row date moved into a non-leap filter year becomes 28
    /// February.
    /// </summary>
    private static DateTime InMonth(int year, int month, int day)
    {
        return new DateTime(year, month, Math.Min(day, DateTime.DaysInMonth(year, month)));
    }

    /// <summary>
    /// Compares a row date with a filter date under the same operator rules. An empty row date
    /// never matches.
    /// </summary>
    private static bool AddComparable(DateTime data, DateTime item, bool hasOperations, bool[] operations)
    {
        if (Common.IsEmpty(item)) {
            return false;
        }

        // Each flag copies the year, month or day from the filter date into the row date, so that
        // part drops out. For example, filter 2020-03-15 and row 2001-03-20 with the year flag set
        // compare 2020-03-20, which matches ">".
        if (compareYearY) {
            item = InMonth(data.Year, item.Month, item.Day);
        }
        if (compareYearM) {
            item = InMonth(item.Year, data.Month, item.Day);
        }
        if (compareYearD) {
            item = InMonth(item.Year, item.Month, data.Day);
        }

        int result = item.CompareTo(data);
        if (hasOperations || result != 0) {
            if (!NE(operations) || result == 0) {
                if (!GE(operations) || result < 0) {
                    if (!LE(operations) || result > 0) {
                        if (!GT(operations) || result <= 0) {
                            return LT(operations) && result < 0;
                        }
                    }
                }
            }
        } return true;
    }

    private static bool AddItemValue(int itemID, int data)
    {
        return itemID == data;
    }

    private static bool AddFlagValue(int itemID, int data)
    {
        return Common.HasFlag(data, itemID);
    }

    private static bool AddFlagValue(int flags, int data, bool reverse)
    {
        // Matches when the two values share no bits and reverse is true, or share a bit and
        // reverse is false. For example, 5 and 4 share bit 4, so this matches only with reverse
        // false.
        return ((flags & data) == 0) == reverse;
    }

    /// <summary>
    /// True when setP is set and the item is absent, or when setM is set and it is present.
    /// </summary>
    private static bool NotInItem(bool setP, bool setM, bool inItem)
    {
        return (setP && !inItem) || (setM && inItem);
    }

    private static bool NotInItem(bool setP, bool setM, string text)
    {
        // The arguments are swapped and emptiness is passed in, which cancels out. For example,
        // setM with "abc" gives true and setP with an empty string gives true.
        return NotInItem(setM, setP, Common.IsEmpty(text));
    }

    /// <summary>
    /// The date part must lie within fromDate and tillDate, both ends included. Empty dates never
    /// match.
    /// </summary>
    private static bool AddItemValue(DateTime date)
    {
        return !Common.IsEmpty(date) && date.Date >= fromDate && date.Date <= tillDate;
    }

    /// <summary>
    /// An empty list means no restriction, so every ID passes.
    /// </summary>
    private static bool HasInList(ArrayList list, int itemID)
    {
        return list.Count == 0 || list.Contains(itemID);
    }

    private static bool InFilters(string name, ref int data)
    {
        // Stores the filter's integer value, or 0 if the name is missing, and returns whether it
        // is non-zero. A stored 0 counts the same as a missing filter.
        return (data = FromInt32(name)) != 0;
    }

    private static int FromInt32(string name)
    {
        return InFilters(name) ? (int) filters[name] : 0;
    }

    private static bool InFilters(string name)
    {
        return filters.Contains(name);
    }

    /// <summary>
    /// Removes the first '=', '!', '&gt;' and '&lt;' from the filter text and records each in with,
    /// which needs at least four slots. item becomes true when any of '!', '&gt;' or '&lt;' was
    /// found. For example, "&gt;= 5" gives with {true, false, true, false}, item true, and returns
    /// "5".
    /// </summary>
    private static string SetWithValues(string filter, bool[] with, out bool item)
    {
        item = false;
        for (int index = 0; index < "=!><".Length; index++) {
            int charIndex = filter.IndexOf("=!><"[index]);

            if ((with[index] = charIndex >= 0)) {
                filter = filter.Remove(charIndex, 1);
                if (index != 0) {
                    item = true;
                }
            }
        }
        return Common.RemoveSpaces(filter);
    }


    /// <summary>
    /// Starts from the current movie and person IDs, then uses the current item's own ID when it is
    /// a film or a person.
    /// </summary>
    private static void GetCurrentIDs(out int filmID, out int nameID)
    {
        DataItem dataItem = currentItem;
        filmID = movieID; nameID = personID;

        if (dataItem != null)
        {
            if (dataItem is FilmDataItem) filmID = dataItem.ItemID;
            if (dataItem is PersonDataItem) nameID = dataItem.ItemID;
        }
    }
}
