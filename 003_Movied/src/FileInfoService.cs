using System.IO;
using System.Threading;

public static class FileInfoService
{
    #region Folder size

    /// <summary>
    /// Sums files directly in the folder, not in subfolders; a missing folder gives 0.
    /// </summary>
    public static long GetFolderSize(string folderPath)
    {
        long size = 0;

        if (Directory.Exists(folderPath))
        {
            string[] files = Directory.GetFiles(folderPath);

            foreach (string file in files)
            {
                size += new FileInfo(file).Length;
            }
        }
        return size;
    }
    #endregion

    #region Volume name

    public static string GetRealVolumeName(string folderPath)
    {
        DriveInfo driveInfo = new DriveInfo(folderPath);
        return driveInfo.VolumeLabel;
    }

    public static string GetVolumeName(string folderPath, out string driveCode)
    {
        DriveInfo driveInfo = new DriveInfo(folderPath);

        // A drive not ready gives null for both the name and the code.
        if (Paths.DriveIsReady(driveInfo))
        {
            return GetVolumeName(driveInfo, out driveCode);
        }
        driveCode = null;
        return null;
    }

    public static string GetVolumeName(DriveInfo driveInfo, out string driveCode)
    {
        driveCode = GetDriveCode(driveInfo);
        string name = driveInfo.VolumeLabel;

        // Discs and unlabelled drives are named by drive code, since a disc label does not
        // identify one drive.
        if (driveInfo.DriveType == DriveType.CDRom || Common.IsEmpty(name))
        {
            return driveCode;
        }

        // All-capital labels are changed case through CommonName.ToOtherLowerCase.
        if (name.ToUpper() == name)
        {
            name = CommonName.ToOtherLowerCase(name);
        }

        if (name.Length > 32)
        {
            // Names longer than 32 characters are cut to 32.
            name = name.Substring(0, 32);
        }
        return name;
    }

    public static string GetVolumeName(string folderPath)
    {
        string ignoredDriveCode;
        return GetVolumeName(folderPath, out ignoredDriveCode);
    }

    public static string GetVolumeName(DriveInfo driveInfo)
    {
        string ignoredDriveCode;
        return GetVolumeName(driveInfo, out ignoredDriveCode);
    }
    #endregion

    #region Drive code

    public static string GetDriveCode(string folderPath)
    {
        return GetDriveCode(new DriveInfo(folderPath));
    }

    public static DriveType GetDriveType(string path)
    {
        return new DriveInfo(path).DriveType;
    }

    public static bool IsRemovable(string path)
    {
        return GetDriveType(path) == DriveType.Removable;
    }

    public static bool IsCDRomDrive(string path)
    {
        return GetDriveType(path) == DriveType.CDRom;
    }

    public static string GetDriveCode(DriveInfo driveInfo)
    {
        // Drive types not handled below keep this code.
        string driveCode = "UF";
        char ch = driveInfo.Name[0];

        switch (driveInfo.DriveType)
        {
            case DriveType.Removable:
                driveCode = "RD";
                break;

            case DriveType.Network:
                driveCode = "ND";
                break;

            case DriveType.Ram:
                driveCode = "MD";
                break;

            case DriveType.Fixed:
                // Fixed drives: letter D, letter C and any other letter each have their own code.
                driveCode = ch == 'D' ? "LD" : ch == 'C' ? "SD" : "FD";
                break;

            case DriveType.CDRom:

                // A tray with no disc keeps the default code, since its size and format can't be
                // read.
                if (driveInfo.IsReady)
                {
                    long size = driveInfo.TotalSize;
                    // Non-UDF discs are coded by size: under 1 GiB, under 10 GiB, or larger; UDF
                    // discs by the video disc test.
                    driveCode = driveInfo.DriveFormat != "UDF" ? size < 1073741824 ? "CD" : size < 10737418240 ?
                        "DD" : "BD" : AppSettings.IsVideoDisk(driveInfo.Name) ? "VD" : "DD";
                }
                break;
        }
        return driveCode;
    }
    #endregion

    #region Load and save breaking

    public static bool BreakFinding(string path)
    {
        // Returns true, meaning don't search, for empty or relative paths or a path of over three
        // characters that already exists.
        return Common.IsEmpty(path) || !Path.IsPathRooted(path) || (path.Length > 3 ? Paths.PathExists(path) : false);
    }

    public static bool IsReady(ref string path, string volumeName)
    {
        // The path is swapped for its found location first, so the caller gets the moved path even
        // when the check fails.
        path = GetPath(path, volumeName);
        return Paths.DriveIsReady(path) && Common.TheSameName(GetVolumeName(path), volumeName);
    }

    public static string GetPath(string path, string volumeName)
    {
        return GetPath(path, volumeName, null);
    }

    public static string GetPath(string path, string volumeName, string driveCode)
    {
        bool ignoredNotExists = false;
        return GetPath(path, volumeName, driveCode, ref ignoredNotExists);
    }

    public static string GetPath(string path, string volumeName, string driveCode, ref bool notExists)
    {
        // True when no drive code or no volume name is given.
        bool code = Common.IsEmpty(driveCode);
        bool name = Common.IsEmpty(volumeName);

        // Nothing to match on, or nothing to look for: the path comes back unchanged.
        if ((code && name) || BreakFinding(path))
        {
            return path;
        }
        DriveInfo[] driveInfos = DriveInfo.GetDrives();

        if (name)
        {
            // Without a volume name, labels are compared with the drive code instead.
            volumeName = driveCode;
        }
        bool nameFound = false;

        foreach (DriveInfo driveInfo in driveInfos)
        {
            try
            {
                if (Paths.DriveIsReady(driveInfo))
                {
                    bool sameName = Common.TheSameName(driveInfo.VolumeLabel, volumeName);

                    if (sameName)
                    {
                        nameFound = true;
                    }

                    // A drive matches by label, or by kind when a drive code was given.
                    if (sameName || !code && Common.TheSameName(GetDriveCode(driveInfo), driveCode))
                    {
                        // Keeps the rest of the path and puts in the found drive's letter.
                        string newPath = driveInfo.Name[0] + Paths.GetPathNextName(path);

                        // A match whose file is absent is skipped and the search goes on.
                        if (Paths.PathExists(newPath))
                        {
                            return newPath;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        if (nameFound)
        {
            // The named volume is present but the file is not on it.
            notExists = true;
        }
        return path;
    }

    public static bool NotExists(string filePath, string volumeName, string driveCode)
    {
        if (BreakFinding(filePath))
        {
            return false;
        }

        bool notExists = false;
        GetPath(filePath, volumeName, driveCode, ref notExists);

        if (notExists)
        {
            return true;
        }

        DriveInfo driveInfo = new DriveInfo(filePath);
        // Also absent when the path's own fixed drive carries the expected name, since the search
        // found no other copy.
        return Paths.DriveIsReady(driveInfo) && (driveInfo.DriveType == DriveType.Fixed && Common.TheSameName(GetVolumeName(driveInfo), volumeName));
    }
    #endregion

    #region CD
    #region Files

    public static string GetCDRomPath(string partialPath)
    {
        bool hasRoot = Path.IsPathRooted(partialPath);

        if (hasRoot && File.Exists(partialPath))
        {
            return partialPath;
        }

        if (hasRoot)
        {
            // Drops the "X:\" root so the rest can be tried on each optical drive.
            partialPath = partialPath.Substring(3);
        }
        string result = null;
        DriveInfo[] driveInfos = DriveInfo.GetDrives();

        foreach (DriveInfo driveInfo in driveInfos)
        {
            if (driveInfo.IsReady && (driveInfo.DriveType == DriveType.CDRom))
            {
                result = driveInfo.Name + partialPath;

                if (File.Exists(result))
                {
                    break;
                }
            }
        }
        // When no drive has the file, this is the last optical drive tried; with none ready it is
        // null.
        return result;
    }
    #endregion

    #region Properties

    private static CDRomDrive cdRom;
    private static string cdRomName;
    /// <summary>
    /// The first optical drive found when the class loads is the one used from then on.
    /// </summary>
    static FileInfoService()
    {
        DriveInfo driveInfo = null;
        DriveInfo[] driveInfos = DriveInfo.GetDrives();

        foreach (DriveInfo drive in driveInfos)
        {
            if ((driveInfo == null) && (drive.DriveType == DriveType.CDRom))
            {
                driveInfo = drive;
            }
        }

        if (driveInfo != null)
        {
            cdRom = new CDRomDrive(driveInfo);
            cdRomName = cdRom.Name;
        }
    }

    public static CDRomDrive CDRomDrive
    {
        get
        {
            return cdRom;
        }
    }

    public static string CDRomName
    {
        get
        {
            return cdRomName;
        }
    }

    public static bool HasCDRom
    {
        get
        {
            return cdRom != null;
        }
    }
    #endregion

    #region Call CD functions

    public static void OpenDoor()
    {
        if (HasCDRom)
        {
            cdRom.OpenDoor();
        }
    }

    public static void ShutDoor()
    {
        if (HasCDRom)
        {
            cdRom.ShutDoor();
        }
    }

    public static void TurnDoor()
    {
        if (HasCDRom)
        {
            cdRom.TurnDoor();
        }
    }
    #endregion
    #endregion

    #region Misc

    #region ProceedForClick

    public static bool ProceedForClick()
    {
        bool shiftIsDown = Common.IsShift;
        bool controlIsDown = Common.IsControl;

        // Shift, Control or both pick shut, open or toggle, run on another thread so the click
        // isn't held up.
        if (shiftIsDown || controlIsDown)
        {
            if (HasCDRom)
            {
                ThreadStart procedure = controlIsDown && shiftIsDown ? new ThreadStart(TurnDoor) :
                    controlIsDown ? new ThreadStart(OpenDoor) : new ThreadStart(ShutDoor);
                Threading.RunInThread(procedure);
                return true;
            }
        }
        // False when no key is held or no optical drive exists, so the normal click goes ahead.
        return false;
    }
    #endregion
    #endregion
}
