/*
 * Wraps the native MediaInfo library through one shared handle. FindMediaPath finds and loads
 * MediaInfo.dll and creates the handle, GetInfo uses that handle to build a text report for a
 * file, and Dispose deletes it. FindMediaPath must succeed first; while no handle exists, GetInfo
 * returns null.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
static class MediaInfo
{
    static IntPtr handle;
    [DllImport("Kernel32.dll")]
    extern static bool SetDllDirectory(string path);
    [DllImport("MediaInfo.dll")]
    extern static IntPtr MediaInfo_New();
    [DllImport("MediaInfo.dll")]
    extern static void MediaInfo_Close(IntPtr handle);
    [DllImport("MediaInfo.dll")]
    extern static void MediaInfo_Delete(IntPtr handle);
    [DllImport("MediaInfo.dll")]
    extern static IntPtr MediaInfo_Inform(IntPtr handle, IntPtr plus);
    [DllImport("MediaInfo.dll", CharSet = CharSet.Unicode)]
    extern static int MediaInfo_Open(IntPtr handle, string path);
    public static bool IsOpen
    {
        get
        {
            return handle != IntPtr.Zero;
        }
    }
    public static void Dispose()
    {
        if (IsOpen)
            MediaInfo_Delete(handle);
    }
    public static string FindMediaPath(string folder, bool start)
    {
        bool empty = Common.IsEmpty(folder);
        // For an empty-string folder, Path.Combine gives the bare file name, which is looked up
        // relative to the current directory, and SetDllDirectory is skipped.
        if (File.Exists(Path.Combine(folder, "MediaInfo.dll")))
        {
            try
            {
                // SetDllDirectory runs before the first call into MediaInfo.dll, because the
                // library is loaded on that call and must be found in this folder. Load failures
                // are swallowed so the search can go on.
                if (!empty)
                    SetDllDirectory(folder);
                handle = MediaInfo_New();
                if (IsOpen)
                    return folder;
            }
            catch { }
        }
        if (empty || Directory.Exists(folder))
        {
            try
            {
                // Subfolders are searched depth-first with start set to false, so the Program
                // Files fallback below runs only from the top-level call. An empty folder means
                // the current directory.
                foreach (string folders in Directory.GetDirectories(empty ? Directory.GetCurrentDirectory() : folder))
                {
                    string path = FindMediaPath(folders, false);
                    if (path != null)
                        return path;
                }
            }
            catch { }
        }
        if (!start)
            return null;
        // Tries Program Files first, then the same path with " (x86)" appended. Returns null when
        // neither holds the library.
        folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        string full = FindMediaPath(folder, false);
        return full != null ? full : FindMediaPath(folder + " (x86)", false);
    }
    public static string GetInfo(string path)
    {
        try
        {
            if (IsOpen && File.Exists(path) && MediaInfo_Open(handle, path) != 0)
            {
                // Inform with a zero options pointer returns the report as UTF-16 text, which is
                // copied into a string before the file is closed. Any exception or failed open
                // gives null.
                string text = Marshal.PtrToStringUni(MediaInfo_Inform(handle, IntPtr.Zero));
                MediaInfo_Close(handle);
                return text;
            }
        }
        catch { }
        return null;
    }
}
