/*
 * Finds and loads the native MediaInfo library on first use, keeps one native handle in a static
 * field, and uses it to return a file's text report. GetInfo starts the search through the
 * recursive FindMedia. FindMedia tries the given folder, its subfolders and then Program Files
 * locations, setting the DLL directory before the first native call. Dispose deletes the handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

static class MediaInfoDll {
	[DllImport("Kernel32.dll")] static extern bool SetDllDirectory(string path);
	[DllImport("MediaInfo.dll")] static extern IntPtr MediaInfo_New();
	[DllImport("MediaInfo.dll")] static extern void MediaInfo_Close(IntPtr media);
	[DllImport("MediaInfo.dll")] static extern void MediaInfo_Delete(IntPtr media);
	[DllImport("MediaInfo.dll")] static extern IntPtr MediaInfo_Inform(IntPtr media, IntPtr plus);
	[DllImport("MediaInfo.dll")] static extern int MediaInfo_Open(IntPtr media, [MarshalAs(UnmanagedType.LPWStr)] string filePath);
	
	static IntPtr media;
	
	public static bool IsOpen { get { return media != IntPtr.Zero; } }
	
	public static void Dispose() {
		if (IsOpen) MediaInfo_Delete(media);
	}
	
	/// <summary>
	/// Returns the report, the library name when no handle exists, or null when the file is
	/// missing, cannot be opened or a native call throws. A failed search sets path to null, so
	/// later calls that pass it back skip the search.
	/// </summary>
	public static string GetInfo(string filePath, ref string path) {
		try {
			if (!IsOpen && path != null) path = FindMedia(path, true);
			if (!IsOpen) return "MediaInfo.dll";
			var media = MediaInfoDll.media;
			string info;
			// A zero result from MediaInfo_Open counts as failure. The handle is closed after each
			// report so it can be reused for the next file.
			if (File.Exists(filePath) && MediaInfo_Open(media, filePath) != 0) {
				info = Marshal.PtrToStringUni(MediaInfo_Inform(media, IntPtr.Zero));
				MediaInfo_Close(media);
				return info;
			}
		} catch {}
		return null;
	}

	/// <summary>
	/// start is true only for the top call, so the Program Files fallback runs once and not at
	/// every recursive level.
	/// </summary>
	static string FindMedia(string folder, bool start) {
		var empty = Common.IsEmpty(folder);
		if (File.Exists(Path.Combine(folder, "MediaInfo.dll"))) {
			try {
				// The directory must be set before MediaInfo_New, because the DLL is bound on that
				// first call. An empty folder means the file was found relative to the current
				// directory, and the default search order is left as is.
				if (!empty) SetDllDirectory(folder);
				media = MediaInfo_New();
				if (IsOpen) return folder;
			} catch {}
		}
		// An unreadable folder throws here, which ends the scan of that folder without failing the
		// whole search.
		if (empty || Directory.Exists(folder)) try {
			foreach (var dir in Directory.GetDirectories(empty ? Directory.GetCurrentDirectory() : folder)) {
				var res = FindMedia(dir, false);
				if (res != null) return res;
			}
		} catch {}
		if (start) {
			folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			var result = FindMedia(Common.PlusSet(folder, "x86"), false);
			return result ?? FindMedia(folder, false);
		}
		return null;
	}
}
