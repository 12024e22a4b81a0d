/*
 * Keeps a static inventory of the machine's drives and answers path questions (free space,
 * readiness, drive type, volume name) by matching a path's drive letter against it. Reset rebuilds
 * the inventory from DriveInfo.GetDrives, and InDrive gives each drive a two-letter code and a
 * volume name. A cache of lower-cased file paths per folder is filled on demand and kept current
 * by FileSystemWatcher instances keyed by lower-cased folder path. While watching is on,
 * FileExists answers from that cache, and changes are reported through the IsChanged callback.
 * CDRomDrive sends MCI command strings through winmm to open or shut the tray of the first CD-ROM
 * drive that Reset finds.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


//|--------------------------------------------------------------------

public static class FileSystem
{
    //|----------------------------------------------------------------

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static int Reset(bool reset)
    {
        // A null actives marks the closed state that CloseIt sets, and Reset creates it again.
        if (actives == null) { actives = new StringCollection(); }
        ArrayList now = inDrives;
        ArrayList was = exDrives;
        // The previous kept list is copied only when not resetting, so that the new scan can be
        // compared with it; with reset true the method returns before old is read.
        ArrayList old = reset ? null : (ArrayList) now.Clone();
        // The old count of excluded drives is kept for the final comparison that returns 2.
        int count = was.Count;
        was.Clear();
        now.Clear();

        string spec = null;
        // The first part of AppConfig.DontOpenDisks holds drive entries; the optional second part,
        // split on commas, goes to InDrive as names to test against volume labels.
        string[] elements = Common.Split(AppConfig.DontOpenDisks, '|');
        string[] types = elements.Length > 1 ? Common.Split(elements[1], ',') : null;
        string[] names = InName.Split(elements[0]);

        if (!Common.StringListIsEmpty(names))
        {
            StringBuilder b = new StringBuilder();

            foreach (string name in names)
            {
                // An entry longer than one character is appended upper-cased. Otherwise the
                // do-while appends every letter from the first part's drive letter to the last
                // part's, at least one, so "D-F" adds DEF.
                string[] nm = InName.Split(name, '-');
                string nmi = nm[0];
                if (nmi.Length > 1) { b.Append(nmi.ToUpper()); }
                else
                {
                    char from = FileSystem.DriveLetter(nmi);
                    char to = FileSystem.DriveLetter(nm[nm.Length - 1]);
                    do { b.Append(from++); } while (from <= to);
                }
            }
            // spec is the string of excluded letters; InDrive marks a drive "ED" when its letter
            // appears in it.
            spec = b.ToString();
        }

        foreach (DriveInfo drive in DriveInfo.GetDrives())
        {
            InDrive aDrive = new InDrive(drive, spec, types);

            // A drive whose letter is already in this scan's excluded list is skipped.
            if (FileSystem.GetInList(aDrive, was) == null)
            {
                // Codes NR and ED always go to the excluded list, and so does ND unless
                // AppConfig.LookInNetwork is set, which passes null in its place.
                if (Common.InTheNames(aDrive.InCode, "NR", "ED", AppConfig.LookInNetwork ? null : "ND"))
                { was.Add(aDrive); }
                else
                {
                    bool isCDRom;
                    // CD-ROM drives are kept even when empty, so that a disc being inserted shows
                    // up as a readiness change. isCDRom is assigned before the || can
                    // short-circuit.
                    if ((isCDRom = aDrive.IsCDRom) || aDrive.IsReady) { now.Add(aDrive); }
                    // Only the first CD-ROM drive gets a CDRomDrive, and later rescans never
                    // replace it.
                    if (cdRom == null && isCDRom) { cdRom = new CDRomDrive(drive); }
                }
            }
        }
        // DriveLetters is built from the ready letters of both the kept and the excluded drives.
        DriveLetters = Common.NextAnd
        (
            GetLetters(now),
            GetLetters(was)
        );

        // A reset replaces the file cache with an empty one and returns 1 without comparing. This
        // also lets FillFiles store listings and stops GetForPath from adding drives.
        if (reset)
        {
            files = new ListDictionary();
            return 1;
        }

        // Returns 1 when a kept drive is new or its readiness flipped, for example a disc put into
        // an empty tray.
        IEnumerator e = now.GetEnumerator();
        while (e.MoveNext())
        {
            InDrive aDrive = (InDrive) e.Current;
            InDrive bDrive = FileSystem.GetInList(aDrive, old);

            if (bDrive == null || bDrive.IsReady != aDrive.IsReady) { return 1; }
        }

        // Also returns 1 when a drive kept before is gone now.
        e = old.GetEnumerator();
        while (e.MoveNext())
        {
            if (FileSystem.GetInList((InDrive) e.Current, now) == null) { return 1; }
        }

        // Returns 0 when nothing changed, or 2 when only the number of excluded drives differs.
        return count == was.Count ? 0 : 2;
    }

    //|-----------------------------------------------------------------

    static ArrayList GetInDrive(string volume, string code, bool ready)
    {
        // Collects the kept drives whose Volume matches by Common.SameNames, limited to ready
        // drives when ready is set and to one code unless code is null. The list is empty when
        // nothing matches.
        ArrayList result = new ArrayList();
        IEnumerator e = inDrives.GetEnumerator();
        while (e.MoveNext())
        {
            InDrive drive = (InDrive) e.Current;
            if (Common.SameNames(drive.Volume, volume))
            {
                if (!ready || drive.IsReady)
                {
                    if (code == null || drive.InCode == code)
                    { result.Add(drive); }
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Matches by drive letter only. A null drive gives null; otherwise list must not be null.
    /// </summary>
    static FileSystem.InDrive GetInList
    (
        FileSystem.InDrive  drive,
        ArrayList           list
    )
    {
        if (drive != null)
        {
            IEnumerator e = list.GetEnumerator();
            while (e.MoveNext())
            {
                InDrive aDrive = (InDrive) e.Current;
                if (aDrive.Letter == drive.Letter) { return aDrive; }
            }
        }
        return null;
    }

    /// <summary>
    /// When no kept drive has the path's letter and the file cache does not exist yet (before the
    /// first Reset(true)), an InDrive is built from the path and appended to inDrives. If the
    /// DriveInfo constructor throws, null is returned.
    /// </summary>
    static FileSystem.InDrive GetForPath(string realPath)
    {
        if (!Common.IsEmpty(realPath))
        {
            IEnumerator e = inDrives.GetEnumerator();
            while (e.MoveNext())
            {
                InDrive aDrive = (InDrive) e.Current;
                if (aDrive.Letter == DriveLetter(realPath)) { return aDrive; }
            }

            if (files == null)
            {
                try
                {
                    InDrive aDrive = new InDrive(new DriveInfo(realPath), null, null);
                    inDrives.Add(aDrive);
                    return aDrive;
                }
                catch {}
            }
        }

        return null;
    }

    /// <summary>
    /// Only ready drives count. Letters of non-CD drives and of CD drives are collected apart and
    /// passed to Common.ForNext with the non-CD letters first.
    /// </summary>
    static string GetLetters(ArrayList drives)
    {
        StringBuilder cd = new StringBuilder();
        StringBuilder rd = new StringBuilder();

        IEnumerator e = drives.GetEnumerator();
        while (e.MoveNext())
        {
            InDrive aDrive = (InDrive) e.Current;
            if (aDrive.IsReady) { (aDrive.IsCDRom ? cd : rd).Append(aDrive.Letter); }
        }

        return Common.ForNext(rd, cd);
    }

    //|-----------------------------------------------------------------

    public static char DriveLetter(string path) { return char.ToUpper(Common.From(path)); }

    /// <summary>
    /// With a null file name, InCDRomPath joins the labels of all ready CD drives.
    /// </summary>
    public static string CDRomVolumes { get { return InCDRomPath(null); } }


    /// <summary>
    /// With part set, this returns the relative DVD-Video path that InDrive tests on each disc;
    /// otherwise it returns the full path on the first ready CD drive holding it, or null.
    /// </summary>
    public static string VideoDVDPath(bool info, bool part)
    {
        //---------------------------

        string path = "VIDEO_TS\\VIDEO_TS.IFO";
        return part ? path : InCDRomPath(path);
    }


    static string InCDRomPath(char letter, string fileName)
    {
        return Common.AddNext(letter, fileName, ":\\");
    }

    /// <summary>
    /// Has two modes: a null fileName collects labels, while any other name returns the first ready
    /// CD drive's path where that file exists, or null.
    /// </summary>
    public static string InCDRomPath(string fileName)
    {
        string path = null;

        //---------------------------

        IEnumerator e = inDrives.GetEnumerator();
        while (e.MoveNext())
        {
            InDrive aDrive = (InDrive) e.Current;
            if (aDrive.IsCDRom && aDrive.IsReady)
            {
                if (fileName == null) { path = Common.AddNext(path, aDrive.VLabel); }
                else
                {
                    string drivePath = InCDRomPath(aDrive.Letter, fileName);
                    if (File.Exists(drivePath)) { return drivePath; }
                }
            }
        }

        return path;
    }

    //|-----------------------------------------------------------------

    public static long GetFreeSpace(string path)
    {
        // Gives free space in whole megabytes, truncated (5,000,000,000 bytes gives 4768). It
        // gives 0 for an unknown or not-ready drive.
        FileSystem.InDrive drive = GetForPath(path);

        //---------------------------

        return drive == null || !drive.IsReady ? 0
        : drive.DriveInfo.TotalFreeSpace / (1024*1024);
    }

    /// <summary>
    /// volumeName must not be null. An empty name becomes "UD", one character becomes "D" plus it
    /// upper-cased, and two characters become upper case.
    /// </summary>
    public static string GetVolumeName(string volumeName)
    {
        int nlen = volumeName.Length;
        string upVolume = volumeName.ToUpper();

        if (nlen < 1) { volumeName = "UD"; }
        else
        {
            if (nlen < 2) { volumeName = "D" + upVolume; }
            else
            {
                if (nlen < 3) { volumeName = upVolume; }
                else
                {
                    // Longer labels that are already all upper case, with no digit and none of - .
                    // _ or space, are lower-cased and passed to Common.Capitalize.
                    if (upVolume == volumeName &&
                    !Common.HasDigit(volumeName) &&
                    volumeName.IndexOfAny("-._ ".ToCharArray()) < 0)
                    { volumeName = Common.Capitalize(volumeName.ToLower()); }

                    // nlen is the original length, so a label over 32 characters is cut by
                    // Common.Substring whether or not it was recased.
                    if (nlen > 32) { volumeName = Common.Substring(volumeName, 32); }
                }
            }
        }

        return volumeName;
    }


    /// <summary>
    /// Gives the raw volume label, not the normalized Volume; null when the drive is unknown.
    /// </summary>
    public static string GetRealVolume(string realPath)
    {
        FileSystem.InDrive drive = GetForPath(realPath);

        //---------------------------

        return drive == null ? null : drive.VLabel;
    }


    public static bool ThisDriveType(string realPath, DriveType driveType)
    {
        FileSystem.InDrive drive = GetForPath(realPath);

        //---------------------------

        return drive != null && drive.DriveType == driveType;
    }


    public static bool IsCDRomPath(string realPath)
    {
        return ThisDriveType(realPath, DriveType.CDRom);
    }


    public static bool IsRemovable(string realPath)
    {
        return ThisDriveType(realPath, DriveType.Removable);
    }


    /// <summary>
    /// A ready fixed drive counts as local when it is the system drive (SD), is coded LD, or has no
    /// label.
    /// </summary>
    public static bool IsLocalDisk(string realPath)
    {
        FileSystem.InDrive drive = GetForPath(realPath);

        //---------------------------

        return drive != null
        && drive.DriveType == DriveType.Fixed
        && drive.IsReady
        && (drive.InCode == "SD" || drive.InCode == "LD" || Common.IsEmpty(drive.VLabel));
    }


    /// <summary>
    /// True when at least one kept, ready drive carries the volume.
    /// </summary>
    public static bool VolumeReady(string volume)
    {
        return GetInDrive(volume, null, true).Count != 0;
    }


    public static bool DriveIsReady(string realPath)
    {
        FileSystem.InDrive drive = GetForPath(realPath);

        //---------------------------

        return drive != null && drive.IsReady;
    }


    public static string GetInVolume(string realPath) { string code; return GetInVolume(realPath, out code); }

    /// <summary>
    /// Both results are null when the path's drive is not in the inventory.
    /// </summary>
    public static string GetInVolume(string realPath, out string code)
    {
        FileSystem.InDrive drive = GetForPath(realPath);

        //---------------------------

        if (drive == null) { code = null; return null; }

        code = drive.InCode;
        return drive.Volume;
    }


    /// <summary>
    /// True only when the volume's drive is found and ready but the path, rewritten to that drive,
    /// does not exist. The rewrite stays local to this call.
    /// </summary>
    public static bool PathNotExists(string path, string volume, string code)
    {
        return GetRealPath(ref path, volume, code) && !PathExists(path);
    }

    public static bool GetRealPath(ref string path, string volume, string code)
    {
        if (!Common.IsEmpty(path))
        {
            // Readiness is not required here, so a known volume on a not-ready drive still sets
            // the letter.
            ArrayList drives = GetInDrive(volume, code, false);

            //---------------------------

            FileSystem.InDrive drive = FileSystem.GetForPath(path);
            // The path keeps its own letter if that drive carries the wanted volume. Otherwise a
            // single matching volume elsewhere wins, and only when there is none is the path's own
            // drive used.
            FileSystem.InDrive here = FileSystem.GetInList(drive, drives);
            if (here == null && drives.Count == 1) { here = (FileSystem.InDrive) drives[0]; }
            if (here == null) { here = drive; }

            if (here != null)
            {
                // When the chosen drive has another letter, the path becomes that letter followed
                // by Common.NextString(path). A stored path can then follow a volume that now has
                // a different letter.
                if (here.Letter != FileSystem.DriveLetter(path))
                { path = here.Letter + Common.NextString(path); }

                // The path may have been rewritten even when this returns false.
                return here.IsReady;
            }
        }

        return false;
    }

    //|-----------------------------------------------------------------

    public static bool GetRealPath(ref string path, string volume) { return FileSystem.GetRealPath(ref path, volume, null); }

    //|-----------------------------------------------------------------

    public static long GetFileSize(string file) { return new FileInfo(file).Length; }


    /// <summary>
    /// Adds up file lengths recursively through all subfolders. It gives 0 when the folder does not
    /// exist or its drive is not ready.
    /// </summary>
    public static long GetFolderSize(string folder)
    {
        long bytes = 0;

        //---------------------------

        if (FolderExists(folder))
        {
            foreach (string aFile in Directory.GetFiles(folder))
            { bytes = bytes + GetFileSize(aFile); }

            foreach (string aFolder in Directory.GetDirectories(folder))
            { bytes = bytes + GetFolderSize(aFolder); }
        }

        return bytes;
    }

    //|-----------------------------------------------------------------

    public static ListDictionary Volumes { set { volumes = value; } }

    //|-----------------------------------------------------------------


    static bool IsToWatchVolume(string folder, bool any)
    {
        // False when closed, when the drive is unknown, or for a network drive unless
        // AppConfig.WatchNetDisks is set.
        if (actives != null)
        {
            InDrive drive = GetForPath(folder);
            if (drive != null && (AppConfig.WatchNetDisks || drive.DriveType != DriveType.Network))
            {
                string volume;
                // A specific filter (any false), an empty volumes map, or an active volume passes
                // at once; volume is only read after the short-circuit reaches it.
                if (!any || Common.IsEmpty(volumes) || actives.Contains(volume = drive.Volume)) { return true; }

                // Otherwise the drive's volume must equal one of the map's values.
                IDictionaryEnumerator e = volumes.GetEnumerator();
                while (e.MoveNext())
                {
                    if (Common.SameNames((string) e.Value, volume)) { return true; }
                }
            }
        }

        return false;
    }


    //|-----------------------------------------------------------------

    public static string AddToWatch(string folder) { return AddToWatch(folder, GetInVolume(folder)); }

    /// <summary>
    /// Does nothing when closed or when the folder is missing. Otherwise it marks the volume active
    /// and sets up a "*.*" listing for the folder, and returns volume in every case.
    /// </summary>
    public static string AddToWatch(string folder, string volume)
    {
        StringCollection strings = actives;

        //---------------------------

        if (strings != null && FolderExists(folder))
        {
            if (!strings.Contains(volume)) { strings.Add(volume); }

            AddWatcher(folder, "*.*");
        }

        return volume;
    }


//|-----------------------------------------------------------------

    public static bool PathExists(string path)
    {
        return FileExists(path) || FolderExists(path);
    }


    /// <summary>
    /// Drive readiness is checked before Directory.Exists, so a not-ready drive gives false without
    /// being touched.
    /// </summary>
    public static bool FolderExists(string path)
    {
        return Paths.IsValidPath(path, true) && DriveIsReady(path) && Directory.Exists(path);
    }


    /// <summary>
    /// While watching, the answer comes from the cached listing of the parent folder. With rem set
    /// the cache is only read; otherwise AddWatcher fills it and may add a watcher, and returns the
    /// lower-cased key.
    /// </summary>
    static bool FileExists(string path, bool rem)
    {
        if (!DriveIsReady(path)) { return false; }

        if (watching && Paths.IsValidPath(path, true))
        {
            string fld = Path.GetDirectoryName(path);
            if (!Directory.Exists(fld)) { return false; }
            
            StringCollection strings = GetInFiles(rem ? fld.ToLower() : AddWatcher(fld, "*.*"));
            // Listings hold lower-cased full paths, so the lookup ignores case.
            if (strings != null) { return strings.Contains(path.ToLower()); }
        }

        // Used when not watching, or when the folder has no listing (cache not created yet, or the
        // listing read failed).
        return File.Exists(path);
    }


    public static bool FileExists(string realPath) { return FileExists(realPath, false); }

    //|-----------------------------------------------------------------

    public static void RemoveFile(string realPath) { FileSystem.AddRemFile(realPath, true); }

    public static void AddNewFile(string realPath) { FileSystem.AddRemFile(realPath, false); }


    /// <summary>
    /// Brings the cache up to date when the program itself adds or removes a file. While watching,
    /// it acts only when the file's cached presence equals rem: a removal needs the file still
    /// listed, an addition needs it absent.
    /// </summary>
    static void AddRemFile(string path, bool rem)
    {
        if (Paths.IsValidPath(path, true))
        {
            if (!FileSystem.watching || (FileSystem.FileExists(path, rem) == rem))
            {
                string fld = Path.GetDirectoryName(path);

                path = path.ToLower();
                StringCollection coll = FileSystem.GetInFiles(fld.ToLower());

                if (coll != null)
                {
                    if (rem) { coll.Remove(path); }
                    else { coll.Add(path); }

                    // Without watchers no event would report the change, so IsChanged is called
                    // here with the folder.
                    if (!FileSystem.watching) { Common.Callback(FileSystem.IsChanged, fld); }
                }
            }
        }
    }

    //|-----------------------------------------------------------------

    public static bool Watching
    {
        get { return watching; }
        set
        {
            // Only a real change refreshes: Refresh turns every watcher's events on or off. Unless
            // closed, IsChanged is then called with a null path.
            if (watching != value)
            {
                watching = value;
                FileSystem.Refresh();

                if (actives != null) { Common.Callback(IsChanged, null); }
            }
        }
    }

    //|-----------------------------------------------------------------

    public static void CloseIt() { actives = null; Watching = false; }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public static void Refresh()
    {
        // With no watchers there is nothing to refresh.
        ListDictionary coll = watchers;     if (Common.IsEmpty(coll)) { return; }
        bool reset = actives == null;
        IDictionaryEnumerator e = coll.GetEnumerator();
        StringCollection remove = reset ? null : new StringCollection();

        while (e.MoveNext())
        {
            FileSystemWatcher watcher = (FileSystemWatcher) e.Value;

            string wpath = watcher.Path;
            // "*.*" watchers back the file-listing cache; others carry a specific filter.
            bool all = watcher.Filter == "*.*";
            // A watcher stays when not closed, its folder exists, and IsToWatchVolume still
            // accepts its volume.
            bool itIs = !reset && FileSystem.FolderExists(wpath) && IsToWatchVolume(wpath, all);

            // Kept listing watchers reload their folder while watching; dropped ones are queued by
            // lower-cased path.
            if (itIs)
            { if (watching && all) { FillFiles(wpath);} }
            else { if (!reset) { remove.Add(wpath.ToLower()); } }

            watcher.EnableRaisingEvents = itIs && watching;
        }

        // Removal waits until after the loop because changing a ListDictionary invalidates its
        // enumerator. The folder's cached listing goes with the watcher.
        if (!reset)
        {
            StringEnumerator it =remove.GetEnumerator();
            while (it.MoveNext())
            {
                string key = it.Current;

                coll.Remove(key);
                if (FileSystem.files != null) { FileSystem.files.Remove(key); }
            }
        }
    }


    /// <summary>
    /// The lower-cased key is returned even when the folder does not exist.
    /// </summary>
    public static string AddWatcher(string folder, string filter)
    {
        string lower = folder.ToLower();

        //---------------------------

        if (FileSystem.FolderExists(folder))
        {
            bool all = filter == "*.*";
            ListDictionary coll = watchers;

            // The listing is read once, when the folder has none yet.
            if (all && FileSystem.GetInFiles(lower) == null) { FileSystem.FillFiles(folder); }

            // A watcher is created only when AddWatchers is set or the filter is specific, none
            // exists for this key, and the volume is accepted.
            if ((AddWatchers || !all) && (!coll.Contains(lower) && IsToWatchVolume(folder, all)))
            {
                FileSystemWatcher watcher = new FileSystemWatcher(folder, filter);
                watcher.Renamed += new RenamedEventHandler(FileSystem.FileSystem_Changed);
                watcher.Changed += new FileSystemEventHandler(FileSystem.FileSystem_Changed);
                watcher.Created += new FileSystemEventHandler(FileSystem.FileSystem_Changed);
                watcher.Deleted += new FileSystemEventHandler(FileSystem.FileSystem_Changed);
                // Only name changes of files and folders are reported, not content writes.
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
                watcher.EnableRaisingEvents = FileSystem.watching;
                coll.Add(lower, watcher);
            }
        }

        return lower;
    }

    /// <summary>
    /// Does nothing before Reset(true) creates the cache. Only files directly in the folder are
    /// listed. On any error the entry is removed, so lookups fall back to File.Exists.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    static void FillFiles(string folder)
    {
        ListDictionary coll = files;
        if (coll != null)
        {
            string key = folder.ToLower();
            try
            {
                StringCollection strings = new StringCollection();
                foreach (string path in Directory.GetFiles(folder))
                { strings.Add(path.ToLower()); }

                coll[key] = strings;
            }
            catch { coll.Remove(key); }
        }
    }

    /// <summary>
    /// Looked up through Common.GetItem; callers treat null as no cached listing.
    /// </summary>
    static StringCollection GetInFiles(string folder)
    {
        return (StringCollection) Common.GetItem(files, folder);
    }


    /// <summary>
    /// Handles all four watcher events. The whole listing is reloaded instead of applying the one
    /// changed name, and IsChanged receives the watched folder, not the file path.
    /// </summary>
    static void FileSystem_Changed(object sender, FileSystemEventArgs ea)
    {
        FileSystemWatcher watcher = (FileSystemWatcher) sender;
        string path = watcher.Path;

        //-------------------

        if (watcher.Filter == "*.*") { FillFiles(path); }
        Common.Callback(IsChanged, path);
    }

    //|----------------------------------------------------------------

    public static string ProceedForCDRom()
    {
        // Ctrl with Shift toggles the tray, Ctrl alone opens it, Shift alone shuts it. Without a
        // modifier or a CD drive, null is returned.
        bool shift = Common.IsShift;
        bool control = Common.IsControl;
        CDRomDrive cdRom = FileSystem.cdRom;

        //---------------------------

        if (cdRom == null || (!shift && !control)) { return null; }

        ThreadStart ts = control
        ?
        (shift
        ? new ThreadStart(FileSystem.TurnDoor)
        : new ThreadStart(FileSystem.OpenDoor))
        : new ThreadStart(FileSystem.ShutDoor);

        // The tray command runs on another thread, so the drive name comes back before the door
        // moves.
        Threading.RunInThread(ts);
        return cdRom.Name;
    }

    /// <summary>
    /// Kinds 0, 1 and 2 mean open, shut and toggle in CDRomDrive.OpenDoor.
    /// </summary>
    static void OpenDoor() { CDRomDrive.OpenDoor(cdRom, 0); }

    static void ShutDoor() { CDRomDrive.OpenDoor(cdRom, 1); }

    static void TurnDoor() { CDRomDrive.OpenDoor(cdRom, 2); }

    //|----------------------------------------------------------------

    public static string DriveLetters;

    /// <summary>
    /// Kept drives, either ready or CD. GetForPath can also append to it.
    /// </summary>
    static ArrayList      inDrives      = new ArrayList();
    static ArrayList      exDrives      = new ArrayList();
    /// <summary>
    /// Map whose values are volume names that IsToWatchVolume accepts for listing watchers.
    /// </summary>
    static ListDictionary volumes;
    /// <summary>
    /// Volumes whose folders are watched; null means closed.
    /// </summary>
    static StringCollection actives;

    /// <summary>
    /// Watchers keyed by lower-cased folder path.
    /// </summary>
    static ListDictionary watchers = new ListDictionary();
    /// <summary>
    /// Maps a lower-cased folder to a StringCollection of its lower-cased file paths; null until
    /// Reset(true).
    /// </summary>
    static ListDictionary files;
    static bool watching = true;
    /// <summary>
    /// While false, "*.*" folders get a cached listing but no watcher.
    /// </summary>
    public static bool AddWatchers = false;
    public static NamedCallback IsChanged;
    internal static CDRomDrive cdRom;

    //|----------------------------------------------------------------

    class InDrive
    {
        public char Letter;
        
        /// <summary>
        /// Two-letter category: ED for excluded, NR for no root, MD for RAM, ND for network, RD for
        /// removable, CD, DD, BD or VD for discs, SD, LD or FD for fixed drives, UF otherwise. It
        /// stays null for a drive that is not ready.
        /// </summary>
        public string InCode;
        /// <summary>
        /// Set to the code itself, or to the normalized label for a labelled non-CD drive.
        /// </summary>
        public string Volume;
        /// <summary>
        /// The raw label, read only for ready drives not already excluded by letter.
        /// </summary>
        public string VLabel;
        
        public bool IsReady;
        public bool IsCDRom;

        public DriveType DriveType;
        public DriveInfo  DriveInfo;
        //|------------------------------------------------------------

        public InDrive(DriveInfo drive, string letters, string[] names)
        {
            //---------------------------

            try
            {
                // Every field is set inside the try. A failure part way leaves the rest at
                // defaults, with InCode null.
                DriveInfo = drive;

                //-----------------------

                DriveType driveType = DriveType = drive.DriveType;
                char letter = Letter = FileSystem.DriveLetter(drive.Name);

                bool isCDRom = IsCDRom = driveType == DriveType.CDRom;
                bool isReady = IsReady = drive.IsReady;

                // Letter exclusion comes before the readiness check, so such drives get no label.
                if (Common.HasIn(letters, letter)) { InCode = "ED"; return; }

                //-----------------------------

                if (isReady)
                {
                    if (driveType == DriveType.NoRootDirectory) { InCode = "NR"; return; }

                    string vName = VLabel = drive.VolumeLabel;

                    // A label matching one of the configured names excludes the drive.
                    if (names != null && Common.HasInArray(vName, names, false, true))
                    { InCode = "ED"; return; }

                    if (Common.HasInString(vName, "modem")) { InCode = "ED"; return; }
                    const long MIN_SIZE = 1024*1024*320;    // 320 Mb
                    long size = drive.TotalSize;
                    // Drives under 335,544,320 bytes are excluded; a 256 MB stick becomes ED.
                    if (size < MIN_SIZE) { InCode = "ED"; return; }

                    bool noVName = Common.IsEmpty(vName);

                    string inCode =
                    driveType == DriveType.Ram       ? "MD" :
                    driveType == DriveType.Network   ? "ND" :
                    driveType == DriveType.Removable ? "RD" : "UF";
                    

                    // A disc holding VIDEO_TS\VIDEO_TS.IFO is VD. Otherwise it is sorted by total
                    // size: over 10,737,418,240 bytes is BD, under 1,073,741,824 is CD, else DD. A
                    // 700 MB disc is CD and a 4.7 GB disc is DD.
                    if (isCDRom)
                    {
                        inCode = System.IO.File.Exists(
                            FileSystem.InCDRomPath(
                                letter,
                                FileSystem.VideoDVDPath(
                                    true,
                                    true)))
                            ? "VD"
                            : size > 10737418240L
                            ? "BD"
                            : size < 1073741824L
                                ? "CD"
                                : "DD";
                    }

                    // A fixed drive is SD when it holds the system directory, LD when its letter
                    // is E or lower or it has no label, and FD otherwise.
                    if (driveType == DriveType.Fixed)
                    { inCode = letter == FileSystem.DriveLetter(Environment.SystemDirectory) ? "SD" : letter <= 'E' || noVName ? "LD" : "FD"; }

                    // Unlabelled drives and discs share their code as volume name, so they match
                    // by category.
                    InCode = Volume = inCode;
                    if (!isCDRom && !noVName) { Volume = GetVolumeName(vName); }
                }
            }
            catch {}
        }
    }
}

//|--------------------------------------------------------------------

public class CDRomDrive: IDisposable
{
    //|----------------------------------------------------------------

    DriveInfo drive;
    /// <summary>
    /// MCI alias while the device is open; null means closed.
    /// </summary>
    string    alias;

    public  string Name;

    public bool IsOpen { get { return alias != null; } }

    /// <summary>
    /// The door state last set through OpenDoor.
    /// </summary>
    bool doorOpen;

    //|----------------------------------------------------------------

    public CDRomDrive(DriveInfo drive)
    {
        Name = drive.Name;
        this.drive = drive;
    }

    /// <summary>
    /// alias is set before DoIt so that the nested Open call sees IsOpen and appends the alias to
    /// the open command. The MCI open uses Common.Substring(Name, 2) as the device, and failure
    /// clears alias again.
    /// </summary>
    void Open()
    {
        if (!IsOpen)
        {
            alias = "Drive" + FileSystem.DriveLetter(Name);
            if (!DoIt("open " + Common.Substring(Name, 2) + " type cdaudio alias")) { alias = null; }
        }
    }


    /// <summary>
    /// Sends "close" with the alias, then clears it even if the command failed.
    /// </summary>
    void Close()
    {
        if (IsOpen) { DoIt("close"); }
        alias = null;
    }


    /// <summary>
    /// The finalizer and Dispose both end in Close.
    /// </summary>
    ~CDRomDrive() { Close(); }


    public void Dispose() { Close(); }


    /// <summary>
    /// Toggle (kind 2) shuts the door only when it is believed open and the drive is not ready;
    /// otherwise it opens. The MCI device is closed after each command.
    /// </summary>
    public static void OpenDoor(CDRomDrive cdRom, int kind)
    {
        if (cdRom != null)
        {
            if (kind == 2) { kind = cdRom.doorOpen && !cdRom.drive.IsReady ? 1 : 0; }

            bool isOpen = cdRom.SetInfo(Common.Spaced("door", kind == 0 ? "open" : "closed"));
            // doorOpen records the state reached when the command succeeded, and the opposite when
            // it failed.
            cdRom.doorOpen = kind == 0 ? isOpen : !isOpen;

            cdRom.Close();
        }
    }


    /// <summary>
    /// The command string is the action followed by the alias, which GetString gets after opening
    /// the device.
    /// </summary>
    public bool DoIt(String action) { return SetString(GetString(action)); }

    public bool SetInfo(String info) { return SetString(GetString("set", info)); }


    String GetString(String str) { Open(); return Common.Spaced(str, alias); }

    String GetString(String str, String plus) { return Common.Spaced(GetString(str), plus); }

    /// <summary>
    /// True only when the device is open and mciSendString returns 0; no reply buffer is passed.
    /// </summary>
    bool SetString(String command) { return IsOpen && mciSendString(command, null, 0, IntPtr.Zero) == 0; }


    [DllImport("winmm.dll", CharSet = CharSet.Auto)]
    static extern int mciSendString(String command, StringBuilder str, int size, IntPtr hWnd);

};
