/*
 * Acts as the program's single gateway to the video database: one shared VideoDatabase plus four
 * IEDatabase slots, of which slots 0 and 1 act as the import and export side. Open starts a
 * background thread that opens a file. Abort, Close and IsOpen coordinate with that thread through
 * the wasOpen collection, which is also the lock for the current path, the aborted list and the
 * in-progress flag. Image helpers turn stored image IDs into files on disk, reusing existing files
 * and drawing a gradient placeholder for a missing cover or photo. FindImageFile matches film
 * titles to files through a per-folder cache that file-system changes clear, and the remaining
 * methods collect video and media paths for the clipboard, deleting or sizing.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data.OleDb;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;

internal static class Database
{
    /// <summary>
    /// DBase indexes this array directly, so any index outside 0 to 3 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static IEDatabase[] ieDBs = new IEDatabase[4];
    public static readonly VideoDatabase VDatabase = new VideoDatabase();

    static Database()
    {
        VDatabase.WorkingDatabase = true;
        for (int i = 0; i < 4; i++)
        {
            // The flags follow the index: slot 0 gets (true, false, false), slot 1 (false, false,
            // true), slot 2 (true, true, true) and slot 3 (false, true, true).
            ieDBs[i] = new IEDatabase(i % 2 == 0, i >= 2, i != 0);
        }
        // Every file-system change notification drops cached folder listings through RemoveFolder,
        // so FindImageFile reads a changed folder again.
        FileSystem.IsChanged += RemoveFolder;
    }

    public static IEDatabase DBase(int index)
    {
        return ieDBs[index];
    }

    public static bool HasImport
    {
        get { return HasDatabase(0); }
    }

    public static bool HasExport
    {
        get { return HasDatabase(1); }
    }

    public static void CloseDatabase(int index)
    {
        DBase(index).CloseDatabase();
    }

    public static bool HasDatabase(int index)
    {
        return DBase(index).HasDatabase;
    }

    public static string DatabaseName(int index)
    {
        return DBase(index).DatabaseName;
    }

    public static void SetDatabase(int index)
    {
        // Attaches the slot's own VideoDatabase to the shared one and passes whether this is the
        // import slot, index 0.
        VDatabase.SetImportExport(index == 0, DBase(index).VDatabase);
    }

    public static bool SetDatabase(int index, string filePath)
    {
        // Only a path that the slot accepted is recorded in wasOpen, and from then on CanOpen
        // accepts it without asking VDatabase.
        if (DBase(index).SetDatabase(filePath))
        {
            AddOpen(filePath); return true;
        }
        return false;
    }

    public static int GetVideoCodec(string name)
    {
        return VDatabase.GetVideoCodecID(name, false);
    }

    public static int GetAudioCodec(string name)
    {
        return VDatabase.GetDictionaryID("AudioCodecs", name);
    }

    public static string GetAudioCodec(int codec)
    {
        return VDatabase.FromDictionary("AudioCodecs", codec);
    }

    public static bool CanOpen(string filePath)
    {
        return WasOpen(filePath) || VDatabase.CanOpen(filePath);
    }

    public static bool Open(string path)
    {
        // The check and the setting of inOpening share one lock, so two callers cannot both start
        // an opening. A path that is already open, or any call made while another opening runs,
        // returns false and starts no thread.
        lock (wasOpen) { if (inOpening || IsOpen(path)) { return false; } inOpening = true; }
        for (int i = 0; i < 2; i++)
        {
            // Before the shared database changes, the import and export slots each let go of the
            // same file and are attached to VDatabase again.
            DBase(i).CloseIfTheSame(path); SetDatabase(i);
        }
        // Only the most recently started thread is kept, and Join waits on that one.
        thread = Threading.RunInThread(InThread, path);
        return true;
    }

    public static bool Join()
    {
        // True when the opening thread has finished or finishes within WaitDataTimeout seconds.
        // False if no opening was ever started or the wait runs out, so a setting of 30 waits up
        // to 30000 ms.
        return thread != null && (!thread.IsAlive || thread.Join(AppSettings.WaitDataTimeout * 1000));
    }

    /// <summary>
    /// Holds paths accepted by SetDatabase or opened by InThread, each stored once. The same object
    /// is the lock that guards data, inOpening and aborted.
    /// </summary>
    private static StringCollection wasOpen = new StringCollection();

    private static bool WasOpen(string path)
    {
        StringCollection open = wasOpen;
        lock (open)
        {
            return open.Contains(path);
        }
    }

    private static void AddOpen(string path)
    {
        StringCollection open = wasOpen;
        lock (open)
        {
            // Monitor locks are re-entrant, so calling WasOpen while this thread already holds the
            // lock does not deadlock.
            if (!WasOpen(path))
            {
                open.Add(path);
            }
        }
    }

    /// <summary>
    /// Paths whose pending opening is thrown away when InThread finishes loading them.
    /// </summary>
    private static StringCollection aborted = new StringCollection();
    private static Thread thread;
    /// <summary>
    /// Path of the database currently open in VDatabase, or null. IsOpen compares against it.
    /// </summary>
    private static string data;
    private static bool inOpening;

    /// <summary>
    /// Runs on the worker thread started by Open and receives the path as its state object.
    /// </summary>
    private static void InThread(object state)
    {
        VideoDatabase vDB = VDatabase;
        StringCollection open = wasOpen;
        Monitor.Enter(open);
        // Priority is raised when the setting asks for it, or when a previous database is still
        // recorded in data.
        if (AppSettings.SpeedUpInData || data != null)
        {
            Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
        }
        // Clearing data under the lock makes IsOpen report false for every path while the new file
        // loads.
        data = null; inOpening = true;
        Monitor.Exit(open);
        string path = (string)state;
        // The load runs outside the lock, so callers of Abort, IsOpen and Close are not blocked
        // during a slow open.
        bool opened = vDB.Open(path);
        Thread.CurrentThread.Priority = ThreadPriority.Normal;
        Monitor.Enter(open);
        StringCollection abo = aborted;
        // If Abort named this path during the load, the freshly opened database is closed again
        // and the request is used up, so the opening counts as failed.
        if (abo.Contains(path))
        {
            if (opened)
            {
                vDB.Close();
            }
            abo.Remove(path);
            opened = false;
        }
        if (opened)
        {
            // Network availability is sampled only when no path has been recorded in wasOpen yet.
            if (open.Count == 0)
            {
                Program.WebON = NetworkInterface.GetIsNetworkAvailable();
            }
            // Sets data and records the path in one step; AddOpen re-enters the lock this thread
            // already holds.
            AddOpen(data = path);
        }
        // Reset on every outcome so that the next Open can proceed.
        inOpening = false;
        Monitor.Exit(open);
    }

    public static bool Abort(string path)
    {
        // A path that is already open cannot be aborted, and the method returns false. Otherwise
        // the path is queued once in aborted and true is returned, for InThread to act on when its
        // load ends.
        if (IsOpen(path))
        {
            return false;
        }
        StringCollection abo = aborted, open = wasOpen;
        Monitor.Enter(open);
        if (!abo.Contains(path)) { abo.Add(path); }
        Monitor.Exit(open);
        return true;
    }

    public static void Close(string path)
    {
        // Closes only when the path matches the current data; any other path is ignored.
        if (IsOpen(path))
        {
            StringCollection open = wasOpen;
            Monitor.Enter(open);
            VDatabase.Close(); data = null;
            Monitor.Exit(open);
        }
    }

    public static bool IsOpen(string path)
    {
        lock (wasOpen)
        {
            // The path and data must both be non-empty before their names are compared, so nothing
            // counts as open while data is null.
            return !Common.HaveEmpty(path, data) && Common.SameNames(path, data);
        }
    }

    public static DataItem GetShowItem(string itemGroup, int itemID)
    {
        DataItem showItem = null;
        VideoDatabase vDB = VDatabase;
        // Video items first try the fuller video form controlled by ShowVideoPlus. A null result,
        // and every other group, falls back to the generic item lookup.
        if (itemGroup == "Video")
        {
            showItem = vDB.GetVideoItem(itemID, AppSettings.ShowVideoPlus);
        }
        return showItem ?? vDB.GetDataItem(itemGroup, itemID);
    }

    /// <summary>
    /// Checks a viewing against the FilmSeen rows of the same film, reading each row's date from
    /// column 2. Kind 2 asks whether there is more than one row; kind 0 is true only when no row is
    /// earlier than seenItem.Date, and kind 1 only when no row is later. With rows on day 1 and day
    /// 5 and seenItem on day 5, kind 0 gives false and kind 1 true. Any other kind gives true.
    /// </summary>
    public static bool ForOnlyOne(FilmSeenDataItem seenItem, int kind)
    {
        ArrayList rows = VDatabase.GetDataRows("FilmSeen", 1, seenItem.FilmID);
        if (kind == 2) { return rows.Count > 1; }
        DateTime seen = seenItem.Date;
        foreach (System.Data.DataRow row in rows)
        {
            DateTime then = DataTables.GetDateTime(row, 2);
            if ((kind == 0 && (then < seen)) || (kind == 1 && (then > seen))) { return false; }
        }
        return true;
    }

    public static void ExportCovers(string folderPath)
    {
        // Each export passes the overwriting SaveImage overload as the writer, so files of the
        // same name are replaced.
        VDatabase.ExportImages("Covers", "CoverID", folderPath, SaveImage);
    }

    public static void ExportFShots(string folderPath)
    {
        VDatabase.ExportImages("FShots", "FShotID", folderPath, SaveImage);
    }

    public static void ExportPPhotos(string folderPath)
    {
        VDatabase.ExportPhotos("Persons", "PPhotos", folderPath, SaveImage);
    }

    public static void ExportFPhotos(string folderPath)
    {
        VDatabase.ExportPhotos("Friends", "FPhotos", folderPath, SaveImage);
    }

    private static string GetImageName(string itemTitle, int imageID)
    {
        // Builds the file name from the cleaned title followed by the image ID formatted through
        // ImagePartFormat. SetImagePath both searches for and writes files under this name.
        return Paths.GetValidName(itemTitle) + string.Format(AppSettings.ImagePartFormat, imageID);
    }

    public static bool IsEmptyImage(string imagePath)
    {
        if (!Common.IsEmpty(imagePath))
        {
            string name = Path.GetFileName(imagePath);
            // True for a null or empty path and for names starting with NI. or _NI. These match
            // the title NI that SetImagePath gives placeholders, with or without the underscore
            // its fallback save adds.
            if (!name.StartsWith("NI.")) { return name.StartsWith("_NI."); }
        }
        return true;
    }

    public static string SetCoverPath(int itemID, string filmTitle)
    {
        string path = SetImagePath("Films", "Covers", "CoverID", itemID, filmTitle);
        // LastCoverPath follows only real covers, never placeholders or missing ones.
        if (!IsEmptyImage(path)) { LastCoverPath = path; } return path;
    }

    public static string SetFShotPath(int itemID, string filmTitle)
    {
        return SetImagePath("Films", "FShots", "FShotID", itemID, filmTitle);
    }

    public static string[] SetImagePaths(string tableName, int filmID, string filmTitle)
    {
        // Owner table and image table share one name here, so that name selects both the image IDs
        // and the stuff folder.
        return SetItemImagesPath(tableName, tableName, filmID, filmTitle);
    }

    public static string SetHumanPhotoPath(string tableName, int itemID, string humanName)
    {
        return SetImagePath(tableName, "Photos", "PhotoID", itemID, humanName);
    }

    public static string[] SetHumanPhotoPaths(string tableName, int itemID, string humanName)
    {
        return SetItemImagesPath(tableName, "Photos", itemID, humanName);
    }

    private static string[] SetItemImagesPath(string tableSets, string tableName, int itemID, string itemTitle)
    {
        int[] ids = VDatabase.GetImageIDs(tableSets, itemID); int leng = ids.Length;
        // Returns null rather than an empty array when the item has no image IDs. Single entries
        // can still be null where an ID yields no image.
        if (leng == 0) { return null; } string[] itemPaths = new string[leng];
        // The folder is looked up once and shared by every ID of the item.
        string imagesFolder = Config.Current.GetStuffFolder(tableName);
        for (int i = 0; i < leng; i++)
        {
            itemPaths[i] = SetImagePath(itemTitle, tableName, ids[i], imagesFolder);
        }
        return itemPaths;
    }

    private static string SetImagePath(string ownerTable, string imageTable, string fieldName, int itemID, string itemTitle)
    {
        // A non-positive item ID has no owner row to read, so there is no path.
        if (itemID <= 0) { return null; }
        // Reads the image ID stored in the owner row's field, such as a film's CoverID, and
        // resolves it like any other image.
        return SetImagePath
            (itemTitle, imageTable, VDatabase.GetInt32(ownerTable, fieldName, itemID), Config.Current.GetStuffFolder(imageTable));
    }

    /// <summary>
    /// Path of the last real cover resolved by SetCoverPath.
    /// </summary>
    public static string LastCoverPath;

    /// <summary>
    /// One-shot request: the next SetImagePath call that gets past its ID check skips the search
    /// for an existing file and writes the file again, then clears the flag.
    /// </summary>
    public static bool RefreshImageFile;

    public static string SetImagePath(string itemTitle, string imageTable, int imageID, string folder)
    {
        // A zero image ID yields a placeholder only for Covers or Photos, and only when the
        // matching setting is on. Every other non-positive ID returns null.
        bool empty = (imageID == 0) &&
            ((imageTable == "Covers" && AppSettings.WithEmptyCover) ||
             (imageTable == "Photos" && AppSettings.WithEmptyPhoto));
        if (imageID <= 0 && !empty) { return null; }
        itemTitle = empty ? "NI" : Paths.GetValidName(itemTitle);
        string path = null; byte[] bytes;
        string name = GetImageName(itemTitle, imageID);

        // Placeholders are never searched for, so they are drawn again on every call. The flag is
        // cleared before the search, so it applies to this call only.
        bool search = !empty && !RefreshImageFile; RefreshImageFile = false;
        if (search)
        {
            // Any extension matches, so an image saved earlier in another format is reused; the
            // first file listed wins.
            string[] files = Paths.GetFilePaths(folder, GetImageName(itemTitle, imageID) + ".*");
            if (files.Length > 0) { return files[0]; }
        }

        // The placeholder is a vertical gradient from black or white (by BlackMode) to the view
        // pane colour. It is MaxCoverWidth wide and CoverInHeight times that width tall, so 300
        // and 1.5 give 300 by 450, and it goes into the database images folder.
        if (empty)
        {
            int width = AppSettings.MaxCoverWidth;
            folder = Config.Current.DBImagesFolder;
            bytes = Imaging.GetImage(width, Convert.ToInt32
                (AppSettings.CoverInHeight * width), AppConfig.BlackMode ? Color.Black : Color.White,
                AppSettings.ViewPaneColor, LinearGradientMode.Vertical);
        }
        else { bytes = VDatabase.GetImageBytes(imageTable, imageID); }
        // If the first write throws, the bytes are written again under the same name with a
        // leading underscore. An exception from that second write reaches the caller.
        try { path = SaveImage(folder, name, bytes); }
        catch { path = SaveImage(folder, "_" + name, bytes); }
        return path;
    }

    public static string GetImagePath(string folder, string imageName)
    {
        // Makes sure the folder exists through Paths.TestForFolder and always gives the file a
        // .jpg extension, whatever the bytes hold.
        return Path.Combine(Paths.TestForFolder(folder), Paths.GetValidName(imageName) + ".jpg");
    }

    private static string SaveImage(string folder, string imageName, byte[] bytes)
    {
        return SaveImage(folder, imageName, bytes, true);
    }

    public static string SaveImage(string folder, string imageName, byte[] bytes, bool overwrite)
    {
        // Null or empty bytes write nothing and return null.
        if (Common.IsEmpty(bytes)) { return null; }
        string path = GetImagePath(folder, imageName);
        // Without overwrite, ByNextFilename picks a fresh name beside an existing file. If that
        // setting is off, an existing file is left untouched and its path is returned.
        if (!overwrite && AppSettings.ByNextFilename && File.Exists(path))
        { path = Paths.GetNextFilePath(path, ' '); }
        if (overwrite || !File.Exists(path))
        {
            using (FileWriter writer = new FileWriter(path)) { writer.Write(bytes); }
        }
        return path;
    }

    /// <summary>
    /// Draws a 2-pixel-high horizontal gradient line: grey to near-black in BlackMode, grey to
    /// white otherwise. Its width comes from ItemViewWidth through Common.Scale with 8 and 10, and
    /// it is written as LineC.jpg into both template folders.
    /// </summary>
    public static void SetImageLine()
    {
        Color color1, color2; if (AppConfig.BlackMode)
        { color1 = Color.FromArgb(148, 148, 148); color2 = Color.FromArgb(24, 24, 24); }
        else { color1 = Color.FromArgb(168, 168, 168); color2 = Color.White; }
        byte[] bytes = Imaging.GetImage(Common.Scale(MainForm.ItemViewWidth, 8, 10), 2, color1, color2,
            LinearGradientMode.Horizontal);
        // Denied access on the first folder skips the second and shows the NoAccess message. Other
        // exceptions propagate.
        try
        {
            SaveImage(Paths.InApplicationFolder(@"Templates\Default"), "LineC", bytes);
            SaveImage(Paths.InApplicationFolder("Templates"), "LineC", bytes);
        }
        catch (UnauthorizedAccessException) { Common.ShowInfo("NoAccess"); }
    }

    /// <summary>
    /// Adds a video file under a film and creates the film when filmID is 0. A video that is
    /// already known leaves videoID set to the found ID and returns false. True means a film with a
    /// positive ID was reached and the add was attempted, with videoID holding AddNewVideo's
    /// result.
    /// </summary>
    public static bool AddVideoItem(MediaFileItem item, int filmID, out int videoID, bool unique, bool getInfo)
    {
        VideoDataItem videoItem = VideoDataItem.FromFileItem(item);
        VideoDatabase vDB = VDatabase; videoID = vDB.FindTheVideo(videoItem);
        if (videoID == 0)
        {
            bool newFilm = filmID == 0;
            // For a new film, lastVideoPath is remembered so that FindImageFile can look for a
            // cover next to this video.
            if (newFilm)
            { lastVideoPath = videoItem.FullPath; filmID = vDB.AddTheFilm(item.FilmTitle); }
            if (filmID > 0)
            {
                FilmDataItem film = vDB.GetFilmItem(filmID); int year;
                if (newFilm)
                {
                    // The year is stored only when above MinimumYear, and it is written both to
                    // the table row and to the film item.
                    year = item.Year; if (year > AppSettings.MinimumYear)
                    { vDB.GetFilmRow(filmID)["Year"] = film.Year = Convert.ToInt16(year); }                    
                    if (getInfo) { MainForm.GetWebInfo(film); }
                }
                FileSystem.AddNewFile(item.FullPath); videoItem.UniqueItem = unique;
                // The first ID is read before the new video is added. For a non-unique video it
                // becomes the current Video value.
                int firstVideoID = film.FirstID;
                if ((videoID = vDB.AddNewVideo(videoItem, filmID)) > 0)
                {
                    if (!unique) { Current.SetValue("Video", firstVideoID); }
                }
                // Resetting and refreshing the film item makes its data include the added video.
                film.Reset(); film.Refresh(); return true;
            }
        }
        return false;
    }

    public static bool AddMediaItem(FileItem item, int filmID, int videoID, out int mediaID)
    {
        MediaDataItem mediaItem = MediaDataItem.FromFileItem(item);
        VideoDatabase vDB = VDatabase; mediaID = vDB.FindTheMedia(mediaItem);
        if (mediaID == 0)
        {
            // True only when the media was not already found and AddNewMedia returns a positive
            // ID. mediaID holds the found or the new ID.
            return (mediaID = vDB.AddNewMedia(mediaItem, filmID, videoID)) > 0;
        }
        return false;
    }

    /// <summary>
    /// Looks for a film's cover in stages and stops at the first hit: next to the last added video,
    /// in the incoming cover folder, in the database cover folder, and then, for part 0 only, with
    /// shortened forms of the title. Part selects the match: 0 for containment either way, 1 for
    /// prefix, 2 for suffix.
    /// </summary>
    public static string FindImageFile(string filmTitle, int part)
    {
        string filePath = null;
        string filePathD = lastVideoPath;
        string lowTitle = Paths.GetValidName(filmTitle.Trim().ToLower());
        // Only part 0 calls consult lastVideoPath. The recursive shortened-title calls use part 1
        // or 2, so they skip both this stage and the final fallback.
        if (part == 0 && filePathD != null)
        {
            if (File.Exists(filePathD))
            {
                // Tries the video's own base name with .jpg first, then with .png.
                filePath = Path.ChangeExtension(filePathD, ".jpg");
                if (File.Exists(filePath)) { return filePath; }
                filePath = Path.ChangeExtension(filePathD, ".png");
                if (File.Exists(filePath)) { return filePath; }
            }
            // When lastVideoPath names a folder, that folder is searched; otherwise the file's
            // parent folder is searched.
            filePath = FindImageFile(
                lowTitle, Directory.Exists(filePathD) ? filePathD : Path.GetDirectoryName(filePathD), 0);
            if (filePath != null) { return filePath; }
        }

        // When Common.FromDigits reports the whole length of the title, matching switches to
        // prefixes.
        int leng = lowTitle.Length; if (Common.FromDigits(lowTitle) == leng) { part = 1; }
        Config cfg = Config.Current; string srcDB = cfg.CoverFolderDB, srcIn = cfg.CoverFolderIn;
        // A cover folder whose path contains a backslash followed by an underscore is always
        // searched by prefix.
        bool trIn = srcIn.Contains(@"\_"), trDB = srcDB.Contains(@"\_");
        filePath = FindImageFile(lowTitle, srcIn, trIn ? 1 : part);
        if (filePath == null && !Common.SameNames(srcDB, srcIn))
        {
            // The database folder is skipped when it names the same folder as the incoming one. It
            // is also skipped for suffix requests when it is an underscore folder.
            if (part != 2 || !trDB)
            { filePath = FindImageFile(lowTitle, srcDB, trDB ? 1 : part); }
        }
        if (filePath == null && part == 0)
        {
            // Common.FirstLetter gives an offset into the title. A positive offset with more than
            // 8 characters after it retries by suffix, using the title from that offset.
            int first = Common.FirstLetter(lowTitle);
            if (first > 0)
            {
                if (leng - first > 8)
                { filePath = FindImageFile(lowTitle.Substring(first), 2); }
            }
            else if (leng > 12)
            {
                // For titles over 12 characters, last is the length minus 8 but at least 12. The
                // first try passes it to Common.Substring with prefix matching, and the second
                // uses the final last characters as a suffix. A 30-character title gives 22, so
                // the suffix starts at index 8; a 15-character title gives 12, starting at index
                // 3.
                int last = Math.Max(leng - 8, 12);
                filePath = FindImageFile(Common.Substring(lowTitle, last), 1);
                if (filePath == null) { filePath = FindImageFile(lowTitle.Substring(leng - last), 2); }
            }
        }
        return filePath;
    }

    /// <summary>
    /// Handles FileSystem.IsChanged: null clears the whole cache, while a folder drops only its own
    /// listing.
    /// </summary>
    private static void RemoveFolder(string folder)
    {
        ListDictionary dict = folders;
        if (folder == null) { dict.Clear(); } else if (dict.Contains(folder)) { dict.Remove(folder); }
    }

    /// <summary>
    /// Matches an already lowered and cleaned title against the image files of one folder and
    /// returns a path or null.
    /// </summary>
    private static string FindImageFile(string lowTitle, string folder, int part)
    {
        if (!FileSystem.FolderExists(folder)) { return null; }
        int leng = lowTitle.Length; NameValueCollection files = (NameValueCollection)Common.GetItem(folders, folder);
        if (files == null)
        {
            string[] paths = GetImageFiles(folder);
            files = new NameValueCollection();
            // Files are keyed by name without extension, so a .jpg and a .png of the same name
            // share a key and the one listed later wins. NameValueCollection compares keys without
            // case by default.
            foreach (string path in paths) { files[Path.GetFileNameWithoutExtension(path)] = path; }
            // Only part 0 listings are cached, together with a watcher whose changes clear them.
            // Part 1 and 2 lookups read the folder afresh unless a part 0 search has already
            // cached it.
            if (part == 0) { folders[folder] = files; FileSystem.AddWatcher(folder, "*.jpg"); }
        }
        if (Common.IsEmpty(files)) { return null; }
        StringCollection coll = new StringCollection();
        foreach (string key in files.AllKeys)
        {
            // An exact name match ends the search at once. Otherwise keys are gathered by prefix,
            // by suffix, or by containment in either direction, depending on part.
            if (Common.SameNames(key, lowTitle)) { return files[key]; }
            else if ((part == 1 && Common.HasAsPrefix(key, lowTitle)) ||
                (part == 2 && Common.HasAsSuffix(key, lowTitle)) ||
                (part == 0 && (Common.HasInString(key, lowTitle) || Common.HasInString(lowTitle, key))))
            { coll.Add(key); }
        }
        if (coll.Count == 0) { return null; }
        string file = null;
        // minDiff starts at 256, so a key whose length differs from the title's by 256 or more is
        // never chosen.
        int minDiff = 256, numLeng = 0;
        foreach (string key in coll)
        {
            int len = key.Length, diff = Math.Abs(len - leng);
            // Picks the candidate whose length is closest to the title's; on a tie the first one
            // gathered stays.
            if (minDiff > diff) { minDiff = diff; numLeng = Math.Min(leng, len); file = files[key]; }
        }
        // Rejects a weak match when the gap exceeds 8, the shorter length is not the full title,
        // and it is under 12. A 20-character title with an 11-character key gives gap 9 and
        // shorter 11, so null. A 10-character title inside a 20-character key passes because the
        // shorter length is the full title.
        if (minDiff > 8 && numLeng != leng && numLeng < 12) { return null; }
        return file;
    }

    public static int ImagesCount(bool inFolder)
    {
        Config cfg = Config.Current;
        // inFolder selects the incoming cover folder, otherwise the database cover folder.
        return GetImageFiles(inFolder ? cfg.CoverFolderIn : cfg.CoverFolderDB).Length;
    }

    public static string[] GetImageFiles(string folder)
    {
        return Paths.GetFilePaths(folder, "*.jpg|*.png");
    }

    /// <summary>
    /// Maps a folder path to a NameValueCollection of image name to path, and is cleared through
    /// RemoveFolder.
    /// </summary>
    private static ListDictionary folders = new ListDictionary();

    /// <summary>
    /// Set by AddVideoItem when it creates a film and read by FindImageFile.
    /// </summary>
    internal static string lastVideoPath;

    private static void GetVideoMediaPaths(int videoID, StringCollection paths)
    {
        GetCopyMediaPaths(VDatabase.GetVideoMediaPaths(videoID), paths);
    }

    /// <summary>
    /// Adds a video's path for copying only when the file exists; a DVD video contributes its
    /// folder instead of the file. Media paths follow only when withMedia is set and
    /// AppSettings.WithMedia approves the current list.
    /// </summary>
    private static void GetCopyVideoPaths(int videoID, StringCollection paths, bool withMedia)
    {
        if (videoID > 0)
        {
            VideoDatabase vDB = VDatabase; string path = vDB.GetOpenVideoPath(videoID);
            if (FileSystem.FileExists(path))
            {
                if (vDB.IsVideoDVD(videoID))
                { path = Path.GetDirectoryName(path); }
                if (!paths.Contains(path)) { paths.Add(path); }
                // Sorting happens before media are added, so media entries stay after the video
                // paths.
                Paths.SortFilePaths(paths);
                if (withMedia && AppSettings.WithMedia(paths))
                { GetVideoMediaPaths(videoID, paths); }
            }
        }
    }

    private static void GetCopyMoviePaths(int filmID, StringCollection paths)
    {
        if (filmID > 0)
        {
            VideoDatabase vDB = VDatabase;
            // Videos of the film go through the list overload, which adds no media per video; the
            // film's own media are added afterwards.
            GetCopyVideoPaths(vDB.FindAllVideo(filmID), paths);
            if (AppSettings.WithMedia(paths))
            {
                GetCopyMediaPaths(vDB.GetMovieMediaPaths(filmID), paths);
            }
        }
    }

    private static void GetCopyMediaPaths(StringCollection mediaList, StringCollection paths)
    {
        if (mediaList.Count != 0)
        {
            StringCollection mList = new StringCollection();
            foreach (string path in mediaList)
            {
                // Only media not already listed are taken. They are sorted among themselves and
                // then added to paths through Arrays.Add.
                if (!paths.Contains(path)) { mList.Add(path); }
            }
            Paths.SortFilePaths(mList); Arrays.Add(paths, mList);
        }
    }

    public static void GetCopyVideoPaths(IList videoList, StringCollection paths)
    {
        foreach (int videoID in videoList)
        {
            bool isDVD = VDatabase.IsVideoDVD(videoID);
            // A DVD video is used only while the list is still empty, and once it adds its folder
            // the loop stops. So [file A, DVD B, file C] yields A and C, while [DVD B, file A]
            // yields only B's folder when B exists on disk.
            if (!isDVD || paths.Count == 0)
            {
                GetCopyVideoPaths(videoID, paths, false);
                if (isDVD && paths.Count != 0) { break; }
            }
        }
        Paths.SortFilePaths(paths);
    }

    public static StringCollection GetVideoMediaPaths(ArrayList videoList)
    {
        StringCollection paths = new StringCollection();
        foreach (int videoID in videoList) { GetVideoMediaPaths(videoID, paths); }
        Paths.SortFilePaths(paths);
        return paths;
    }

    public static StringCollection GetCopyMoviePaths(int movieID)
    {
        StringCollection paths = new StringCollection();
        GetCopyMoviePaths(movieID, paths);
        return paths;
    }

    public static StringCollection GetCopyVideoPaths(int videoID)
    {
        StringCollection paths = new StringCollection();
        GetCopyVideoPaths(videoID, paths, true);
        return paths;
    }

    public static void CopyDeleteMovie(int filmID, bool copy)
    {
        StringCollection paths = GetCopyMoviePaths(filmID);
        if (copy) { CopyPaths(paths); } else { DeletePaths(paths); }
    }

    public static void CopyPaths(StringCollection list)
    {
        // Existing clipboard files are kept only when menuControl is set and a copy size is
        // recorded. Otherwise the list starts empty and replaces the clipboard.
        StringCollection paths = MainBase.menuControl && MainForm.copySize != 0L ?
            Common.FilesFromClipboard() : new StringCollection();
        bool shift = Common.IsShift;
        foreach (string path in list)
        {
            bool has = paths.Contains(path);
            // Holding Shift removes each given path from the clipboard set and from the copied
            // list; without Shift, each path not yet present is added to both.
            if (shift)
            {
                if (has) { paths.Remove(path); MainForm.GetFilesList(1).RemoveFromList(path); }
            }
            else if (!has) { paths.Add(path); MainForm.AddToCopiedList(path, ""); }
        }
        // An empty result clears the clipboard. Clipboard errors are swallowed, and SetCopySize is
        // then left unset.
        try { if (paths.Count == 0) { Common.ClearClipboard(); } else { Common.SetToClipboard(paths); } MainForm.SetCopySize = true; }
        catch { }
    }

    public static void DeletePaths(StringCollection paths)
    {
        if (!Common.IsEmpty(paths))
        {
            int leng = paths.Count; string path = paths[0];
            // A folder is treated as a folder only when it is the sole path. The confirmation then
            // shows that folder path, otherwise the number of paths.
            bool isDir = leng == 1 && Directory.Exists(path);
            // Nothing is deleted unless RemoveStuff is on, and the prompt appears only when
            // PromptDelete is set.
            if (AppSettings.RemoveStuff &&
                (!AppSettings.PromptDelete ||
                Common.AskFor("DeleteFiles", isDir ? path + @"\…" : (object)leng)))
            {
                if (isDir) { Paths.RemoveFolder(path); }
                else
                {
                    foreach (string file in paths) { Paths.DeleteFile(file, true); }
                }
            }
        }
    }

    public static long GetMediaSize(StringCollection paths, out string sizeString, out string sizeSuffix)
    {
        // Totals the sizes of files and folders on ready drives and skips any path that throws.
        // With null or empty paths, 0 is returned and both strings stay null.
        long size = 0L; sizeString = sizeSuffix = null;
        if (!Common.IsEmpty(paths))
        {
            foreach (string path in paths)
            {
                if (FileSystem.DriveIsReady(path))
                {
                    try
                    {
                        if (FileSystem.FolderExists(path)) { size += FileSystem.GetFolderSize(path); }
                        else if (FileSystem.FileExists(path)) { size += FileSystem.GetFileSize(path); }
                    }
                    catch { }
                }
            }
            sizeString = MediaFileItem.GetShownSize(size, out sizeSuffix);
        }
        return size;
    }
}

/// <summary>
/// An ArrayList whose Add returns the index of an equal item already present instead of adding it
/// again. Adding a, b and then a returns 0, 1 and 0.
/// </summary>
internal class UniqueList : ArrayList
{
    public override int Add(object item)
    {
        return base.Contains(item) ? base.IndexOf(item) : base.Add(item);
    }
}
