/*
 * Sorts and renames media files in place, collects their media information for the video database,
 * and provides the small UI controls this program uses. MediaCollector runs its work on a
 * background thread through InThread. The sort pass rebuilds each folder beside itself, moves the
 * renamed files into it and swaps it back under the old name, keeping a record of each rename so
 * the last batch can be undone. The info pass walks folders depth-first and fills `items` with
 * MediaFileItem objects, which AddCollectedFiles later writes to the database. The rest are
 * painting, splitter, browser and bit-flag helpers used by the main window.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

/// <summary>
/// Must be started through ProceedFolder, which sets the root folder that every later step reads;
/// the counters it keeps feed CountText while the thread runs.
/// </summary>
public class MediaCollector : InThread {

	/// <summary>
	/// Progress counters. spotsCount counts mirrored subfolders, filesCount counts moved files and
	/// infosCount counts collected items.
	/// </summary>
	private int filesCount, infosCount, spotsCount;
	private string folderPath;

	public bool MakeInSubfolders,  LookInSubfolders;
	public bool ProceedFilePaths, CollectFileInfos;

	/// <summary>
	/// Maps each original full path to the new file name of one sort run. `named` stacks these maps
	/// so UndoMoved can reverse the newest run first.
	/// </summary>
	internal NameValueCollection moved;
	internal Stack  named = new Stack();

	public MediaCollector() : base() { }

	public void ClearItems() {
		items.Clear();
		errorCount = filesCount = infosCount = spotsCount = 0;
	}

	/// <summary>
	/// Returns false without starting a thread when the resolved long path is not an existing
	/// folder.
	/// </summary>
	public bool ProceedFolder(string folderPath, Form owner) {
		this.folderPath = Paths.GetLongPathName(folderPath);
		if (!CanProceed)
			return false;

		ClearItems();
		RunInThread(new ThreadStart(ProceedInThread), owner);
		return true;
	}

	bool CanProceed	{ get { return FileSystem.FolderExists(folderPath);	} }

	/// <summary>
	/// Paths the user declined in WarnForFolder outside sort mode; ProceedForInfo skips them and
	/// their subfolders.
	/// </summary>
	static StringCollection
	min = new StringCollection();

	/// <summary>
	/// Returns true only in sort mode, when the user declines a matching folder, so the caller can
	/// stop. Outside sort mode a declined folder goes into `min` and its subfolders are not
	/// searched. A top-level call with init set and sort clear empties `min` first.
	/// </summary>
	public static bool WarnForFolder (string path, bool sort, bool init) {
		if (init && !sort)
			min.Clear();

		if (AppSettings.WarnForFolder)
		{
			string name = Path.GetFileName(path);
			foreach (string mask in InName.Split(AppSettings.WarningFolder)) {
				string fmask = mask;
				// An empty mask is skipped, and a one-character mask gets '?' added so it is
				// treated as a prefix mask.
				switch (Common.Length(fmask)) {
				  case 0:  continue;
				  case 1:  fmask += '?'; break;
				}
				// A mask ending in '?' or '*' is matched against the start of the folder name,
				// after PrevString drops its last character. Any other mask is matched anywhere in
				// the text: the full path on the first call, the folder name in recursive calls.
				bool lastMask = Common.EndsWith(fmask, '?') || Common.EndsWith(fmask, '*');
				if ((lastMask && Common.HasAsPrefix(name, Common.PrevString(fmask))) || (!lastMask && Common.HasInString(init ? path : name, fmask)))
					if (!Common.AskFor("InFolder", path)) {
						if (sort)
							return true;

						min.Add(path);
						// Clearing name stops the recursion below for a folder the user declined.
						name = null;  break;
					}
			}

			if (name != null)
			if (sort && AppSettings.MakeInSubfolders || !sort && AppSettings.LookInSubfolders)
			foreach (string pathD in Directory.GetDirectories(path))
				if (WarnForFolder(pathD, sort, false))
					return true;
		}
		return false;
	}

	void ProceedInThread() {
		 string rootPath = folderPath;
		 // A three-character path such as "D:\" is a drive root. There the subfolders are sorted
		 // one by one instead of the root itself being rebuilt.
		 bool noScan  = rootPath.Length == 3, proceeded = true;
		 if (ProceedFilePaths) {
			// The sort pass runs only for a drive root, when subfolder mirroring is on, or when
			// the folder holds files.
			if (noScan || MakeInSubfolders || Paths.GetFileCount(rootPath, null) != 0)
			{
				moved = new NameValueCollection();
				 string[] items;
				 if (noScan)
					 //filder, where "Program Files", "Windows" and so on are...
					 Array.Sort(items = Directory.GetDirectories(rootPath));
				 else
					items = Common.GetArray(rootPath);
				foreach(string folder in items)
					if (ProceedForSort(folder) == 0)
						proceeded = false;

				// Only a non-empty rename map is kept for undo.
				if (!Common.IsEmpty(moved))
					named.Push(moved);
			}
		}
		// The info pass is skipped once any folder failed to sort, and the state becomes Break.
		if (proceeded && CollectFileInfos)
			proceeded = Paths.WaitForPath(rootPath, true, false) && ProceedForInfo(rootPath);

		state = proceeded ? State.Finish : State.Break;
	}

	/// <summary>
	/// Returns 2 for recycle-bin paths, which are left alone, 1 on success and 0 on failure. A
	/// sibling folder is created by adding underscores until the name is free, for example
	/// "D:\Films_" or "D:\Films__". Files are moved into it, the emptied original is removed, and
	/// the sibling is renamed to the original name.
	/// </summary>
	int ProceedForSort (string folderPath) {
		string newPath = folderPath;
		if (newPath.EndsWith("\\"))
			 newPath = Common.PrevString(newPath);
		if (Common.HasInString(folderPath, "Recycle"))
			return 2;

		do newPath += '_';
		while (Directory.Exists(newPath));
		Directory.CreateDirectory(newPath);

		int result = 1;
		try {
			if (ProceedFoldersForSort(folderPath, newPath)) {
				// Cancelling is blocked while the original folder is removed and the sibling
				// renamed.
				canCancel = false;
				if (Paths.RemoveEmpty(folderPath) && Directory.Exists(newPath) && Paths.WaitForPath(folderPath, false, false))
						   Directory.Move(newPath, folderPath);
				else result = 0;
			} else
				  result = 0;
		} catch {
			result = 0;
		}
		canCancel = true;
		return result;
	}

	bool ProceedFoldersForSort (string sourcePath, string targetPath)
	{
		if (AbortTask)
			return false;
		bool result = true;

		// With MakeInSubfolders, each subfolder is recreated under the target in sorted order and
		// handled recursively before the files of this folder. Without it, only the files directly
		// in sourcePath are moved.
		if (MakeInSubfolders) {
			string[] foldersList;
			Array.Sort(foldersList = Directory.GetDirectories(sourcePath));
			string newPath;

			foreach (string folderPath in foldersList) {
				Directory.CreateDirectory(newPath = Path.Combine(targetPath, Path.GetFileName(folderPath)));
				if (!ProceedFoldersForSort(folderPath, newPath))
					result = false;
			}
			Interlocked.Exchange(ref spotsCount, spotsCount += foldersList.Length);

			if (AbortTask)
				return false;
		}
		if (!ProceedFilesForSort(sourcePath, targetPath))
			result = false;

		// The target is pruned only when every file and subfolder succeeded and the RemoveEmpty
		// setting is on.
		if (result && AppSettings.RemoveEmpty)
			Paths.RemoveEmpty(targetPath);

		return result;
	}

	bool ProceedFilesForSort(string sourcePath, string targetPath) {
		int fileCount = 0, filesNum = 0, i;
		 string[] filesList = Directory.GetFiles(sourcePath);
		if ((filesNum = filesList.Length) == 0)

		return true;
		bool result = true;

		string[] namelist = new string[filesNum];
		 // Parent mode applies to a folder below the root that has no subfolders. Its files are
		 // moved into the folder that contains it, not into the mirrored target.
		 bool next, parent = AppSettings.ParentFolder
				&& sourcePath.Length > folderPath.Length
				&& Directory.GetDirectories(sourcePath).Length == 0;

		i = 0;  next = parent;
		if (next)
			targetPath = Path.GetDirectoryName(sourcePath);

		for (; i < filesNum; i++)
			namelist[i] = InName.ProceedName(filesList[i], true, AppSettings.ProceedNames);
		// Sorting the processed names carries the file paths along in the same order, so files are
		// moved in name order.
		Array.Sort(namelist, filesList);

		for (i = 0; i < filesNum; i++) {
			try	{
				string file1 = filesList[i];
				if (AppSettings.RemoveFiles && Local.IsFileKindOf(file1, AppSettings.removeTypes))
					Paths.DeleteFile(file1, false);
				else {
					// The processed name keeps the original extension. GetNextFilePath is given '
					// ' so that a name already taken gets a different free path.
					string file2 = Paths.GetNextFilePath(Path.Combine(targetPath, namelist[i]) + Path.GetExtension(file1), ' ');
					File.Move(file1, file2);
					if (next || AppSettings.ProceedNames) {
						string nonpath = Path.GetFileName(file2);
						// In parent mode every move is recorded for undo. Otherwise a move is
						// recorded only when the file name actually changed.
						if (next || !Common.TheSameName(nonpath, Path.GetFileName(file1), true))
							moved.Add(file1, nonpath);
					}
				}
			} catch {
				// A failed file does not stop the loop. It is counted as an error and left out of
				// filesCount.
				result = false;  fileCount++;
			}
		}
		if (!next)
			Interlocked.Exchange(ref filesCount, filesCount += filesList.Length - fileCount);

		Interlocked.Exchange(ref errorCount, errorCount += fileCount);
		return result;
	}

	/// <summary>
	/// Undoes only the newest rename map. The prompt shows the number of stacked runs and the
	/// folder of the map's first file.
	/// </summary>
	public void UndoMoved() { 	Stack stack = named;
		 int items = Common.ItemsCount(stack);
		if (items == 0)
			  Common.ShowInfo("ZeroMoved");
		else {
			 NameValueCollection srcFiles = (NameValueCollection) stack.Peek();
			if (Common.AskFor("UndoMoved", items, Path.GetDirectoryName(srcFiles.GetKey(0))))
			{
				stack.Pop();  items = 0;
				// With Caps Lock on, the map is popped but no files are moved back, so the undo
				// record is dropped.
				if (!Console.CapsLock)
					foreach (string file in srcFiles.AllKeys) {
						string target = srcFiles[file];
						// The renamed file is looked for under its new name in the original file's
						// folder. If it is not there, the original folder is recreated before the
						// move back is tried.
						if (!File.Exists(target = Common.InSameFolder(file, target)))
							Directory.CreateDirectory(target = Path.GetDirectoryName(file));
						{
							try {
								File.Move(Common.InSameFolder(target, srcFiles[file]), file);
								items++;
							} catch {
							}
						}
					}
				// Reports how many files were moved back; files that fail to move are skipped
				// silently.
				Common.ShowInfo("Corrected", items);
			}
		}
	}

	/// <summary>
	/// Handles subfolders, in sorted order, before the folder's own files. A subfolder returning
	/// false, which happens when the task is aborted, stops the walk. Errors while listing
	/// subfolders are ignored.
	/// </summary>
	bool ProceedForInfo (string path) {
		if (AbortTask || !Directory.Exists(path))
			return false;

		if (min.Contains(path))
			return true;

		if (LookInSubfolders)
			try {
				string[] folders;
				Array.Sort(folders = Directory.GetDirectories(path));
				foreach (string folder in folders)
					if (!ProceedForInfo(folder))
						return false;
			} catch {
			}

		CollectFilesForInfo(path);
		return !AbortTask;
	}

	/// <summary>
	/// Does nothing for the folder Config reports as playing. An empty CollectTypes setting accepts
	/// every file. A file whose info cannot be read is skipped.
	/// </summary>
	public void CollectFilesForInfo(string folderPath) { if (!Config.Current.IsPlayingFolder(folderPath)) {
		foreach (string path in Paths.GetFilePaths(folderPath, null))
			try {
				bool empty = Common.IsEmpty(AppSettings.CollectTypes);
				if (empty || Local.IsFileKindOf(path, AppSettings.collectTypes))
				{
					items.Add(new MediaFileItem(path));
					Interlocked.Increment(ref infosCount);
				}

			} catch {
			}

		// Resets the counter to the real item count after the loop.
		Interlocked.Exchange(ref infosCount, ItemsCount);
	} }

	/// <summary>
	/// With filmID 0, items are filtered out when they are under 100 MB (104,857,600 bytes), look
	/// like series names, sit in a series-like folder, or play for less than 7 minutes. With a
	/// given filmID, every item is attached to that film.
	/// </summary>
	public void AddCollectedFiles(int filmID, bool newFilm) {
		VideoDatabase vd = Database.VDatabase;

		int namesCount = vd.NamesCount;
		int count1 = 0, filmCount = 0, count2 = 0, volume = 0, dirID;
		// Table updates are suspended for the batch. UpdateTables runs once at the end, and only
		// if some item passed the filter and set the drive volume.
		vd.SuspendUpdate = true;
		string info;

		foreach (MediaFileItem item in items) {
			TimeSpan stop;
			if (filmID == 0 && (
			 item.FileSize < 1024*1024*100
			 || InName.CanBeSerialName(item.Name, true)
			 || InName.CanBeSerialName(Path.GetFileName(item.Folder), false)
			 || TimeSpan.TryParse(item.PlayingLength, out stop) && stop.TotalMinutes < 7
			)) { count1++;  continue; }

			// The drive volume is set once, on the first item that is kept.
			if (volume == 0)
				volume = vd.SetDriveVolume(folderPath);

			if ((filmID != 0 || !Common.IsEmpty(item.FilmTitle))
			 && Database.AddVideoItem(item, filmID, out dirID, false, false)) {
				count2++;
				if (filmID == 0 && vd.FilmIsAdded)
					  filmCount++;
			}
		}
		vd.SuspendUpdate = false;
		if (volume != 0)
			vd.UpdateTables();

		// The number of new names is taken as the difference in NamesCount before and after the
		// batch.
		namesCount = vd.NamesCount - namesCount;
		info = Strings.GetForInfo("FilesCount", items.Count);
		if (count1 != 0)
			info = Common.ForName(info, Strings.GetMessage("WasSkipped", count1));

		info += "\n\n" + Strings.GetMessage("AddedVideo", count2, newFilm ? 1 : filmCount);
		if (namesCount != 0)
			info += "\n" + Strings.GetMessage("AddedNames", namesCount);

		InfoForm.ShowInfo(info);
		// Collected items are dropped once they have been reported.
		ClearItems();	GC.Collect();
	}

	/// <summary>
	/// Status text showing the counters and the seconds elapsed since startTime.
	/// </summary>
	public override string CountText { get {
		string info = null;
		if (ProceedFilePaths)
			info = string.Format(Strings.GetForInfo("Paths"), spotsCount, filesCount);
		if (CollectFileInfos)
			info = Common.AddNext(info, string.Format(Strings.GetForInfo("Infos"), infosCount));

		return " " + info + "; " + string.Format(Strings.GetForInfo("Seconds"), (DateTime.Now - startTime).TotalSeconds);
	} }
}

public class FileItem {

	public string Name, Folder, Extension;
	public DateTime Modified;
	public long FileSize;

	/// <summary>
	/// The path's name, extension, folder, write time and size are read once, here.
	/// </summary>
	public FileItem(string path) {
		Name = Path.GetFileNameWithoutExtension(this.path = path);
		Extension = Path.GetExtension(path);
		Folder = Path.GetDirectoryName(path);
		Modified = File.GetLastWriteTime(path);
		FileSize = FileSystem.GetFileSize(path);
	}

	string path;
	public string FullPath { get { return path; } }
}

public class MediaFileItem : FileItem {

	public int Year;
	public string FilmTitle, PlayingLength, StreamsCount, AudioTracks, FrameHeight, FrameWidth, FrameSized,
			FrameSides, FramesRate, VideoCodec, ColorDepth,
			AudioCodec, ChannelsCount, AudioTag, MediaCRC, Remark, Subtitles, AudioLang, TotalInfo;

	public MediaFileItem(string path) : base(path) {
		ReadInfo(path, false);
	}

	/// <summary>
	/// All text fields are cleared first, so any field not filled by MediaInfo stays empty. If
	/// reading fails with extensions respected, it retries once with ignoreExt true, and that
	/// second call cannot recurse again. Exceptions, including an int.Parse failure on the frame
	/// sizes, are shown through Common.ShowException.
	/// </summary>
	void ReadInfo(string path, bool ignoreExt) {
		VideoCodec =
		   ColorDepth =
		   PlayingLength =
		   AudioCodec =
		   ChannelsCount =
		   MediaCRC =
		   Remark =
		   Subtitles =
		   AudioLang =
		   TotalInfo =
		   StreamsCount =
		   AudioTracks =
		   FramesRate =
		   FrameHeight =
		   FrameWidth =
		   FrameSized =
		   FrameSides = "";
		FilmTitle = InName.ProceedName(Name, false, false, out Year);

		try {	MediaInfo locMedia = new MediaInfo();
			MediaInfo.IgnoreExt = ignoreExt = ignoreExt || AppSettings.DropFileExtension;
			if (locMedia.ReadInfo(path))
			{			Remark = locMedia.GetInfo("Remark");
						FrameHeight = locMedia.GetInfo("Height");
						FrameWidth = locMedia.GetInfo("Width");
						FrameSides = locMedia.GetInfo("Sides");
						AudioCodec = locMedia.GetInfo("Audio");
						VideoCodec = locMedia.GetInfo("Video");
						AudioTag = locMedia.GetInfo("AudioTag");
						MediaCRC = locMedia.GetInfo("MediaCRC");
						ColorDepth = locMedia.GetInfo("Colors");
						StreamsCount = locMedia.GetInfo("Streams");
						AudioTracks = locMedia.GetInfo("AudioCount");
						PlayingLength = locMedia.GetInfo("Length");
						FramesRate = locMedia.GetInfo("Frames");
						ChannelsCount = locMedia.GetInfo("Channels");
						Subtitles = locMedia.GetInfo("Subtitles");
						AudioLang = locMedia.GetInfo("AudioLang");
						TotalInfo = locMedia.GetInfo("TotalInfo");

						FrameSized = GetRatio(int.Parse(FrameWidth), int.Parse(FrameHeight));
						// A size reported by MediaInfo replaces the file-system size only when it
						// is present and not zero.
						if (locMedia.NewMediaSize) {
							string value = locMedia.GetInfo("MediaSize");
							long size = Common.IsEmpty(value) ? 0 : long.Parse(value);
							if (size != 0)
								FileSize  = size;
						}
			} else if (!ignoreExt)
				ReadInfo(path, true);
		}  catch (Exception ex) {	Common.ShowException(ex);	}
	}

	/// <summary>
	/// Parallel tables: shown[i] is the label for the ratio sides[i]. Note that "18:9" is stored as
	/// 2/1.
	/// </summary>
	static string[] shown = {"5:4", "4:3", "15:10", "16:10", "16:9", "18:9", "21:9", "22:9", "25:10", "24:9"};
	static double[] sides = {5/4d, 4/3d, 15/10d, 16/10d, 16/9d, 2/1d, 21/9d, 22/9d, 25/10d, 24/9d};

	/// <summary>
	/// Unifies ';' and '/' to ':' and snaps the result to the nearest label, so "4/3" becomes
	/// "4:3".
	/// </summary>
	public static string ForRatio(string ratio) {
		return GetRatio(GetRatio(ratio.Replace(';', ':').Replace('/', ':')));
	}

	public static double GetRatio(string ratio) {
		if (Common.HasIn(ratio, ':')) {
			string[] sizes = InName.Split(ratio, ':');
			return double.Parse(sizes[0]) / double.Parse(sizes[1]);
		}
		return Converters.ParseSingle(ratio);
	}

	/// <summary>
	/// A zero width or height gives null. For example, 1920x800 gives 2.4; its nearest entry is
	/// 22/9 (about 2.444, a difference of 0.044), so the label is "22:9".
	/// </summary>
	public static string GetRatio(int width, int height) {
			return (width == 0 || height == 0) ? null : GetRatio((double)width / height);
	}

	/// <summary>
	/// Ratios of 1 or less give null. The nearest table entry wins, and on a tie the earlier entry
	/// wins because the comparison is strict. SpacedAspect turns "16:9" into "16 : 9".
	/// </summary>
	public static string GetRatio(double ratio) {
		int j = 0;
		double val = 10;
		if (ratio <= 1)
			return null;

		for (int i = 0; i < sides.Length; i++) {
			double diff = Math.Abs(ratio - sides[i]);
			if (val > diff) {
				val = diff; j = i;
		}	}
		string result = shown[j];
		return !AppSettings.SpacedAspect ? result : result.Replace(":", " : ");
	}

	/// <summary>
	/// Any channel count other than 0, 1, 2 or 4 becomes "Stereo N.1" with N = channels - 1, so 6
	/// gives "Stereo 5.1".
	/// </summary>
	public static string GetSoundName (int channels) {
		return  channels == 4 ? "Quadro" :
				channels == 2 ? "Stereo" :
				channels == 1 ? "Mono" :
				channels == 0 ? null :
				"Stereo " + (channels - 1) + ".1";
	}

	public static string[] SizeStrings = {"Bytes", "KB", "MB", "GB"};

	/// <summary>
	/// Divides by 1,073,741,824 with ShowTrueKilobyte, otherwise by 1,000,000,000. For example,
	/// 4,700,000,000 bytes in decimal mode gives 4.70 with the fourth unit name, or "GB" if
	/// SizeStrings has fewer than four entries.
	/// </summary>
	public static string GetSizeInGB(long size) {
		return size == 0 ? null :
			Common.Spaced(string.Format("{0:F2}", size / (double)(AppSettings.ShowTrueKilobyte ? 1073741824 : 1000000000)),
				SizeStrings.Length < 4 ? "GB" : SizeStrings[3]);
	}

	/// <summary>
	/// Below 10 units the size is shown in bytes, from 10 squared units upward in the third unit,
	/// otherwise in the second. With decimal units, 9,999 stays in bytes, 50,000 gives 50 and
	/// 25,000,000 gives 25. Decimal mode also lowercases the unit name.
	/// </summary>
	public static string GetShownSize(long size, out string sizeString) {
		if (size == 0) {
			sizeString = null;
			return null;
		}

		int div = AppSettings.ShowTrueKilobyte ? 1024 : 1000;
		 if (size < div * 10)
			  div = 1;
			else
			if (size >= div * div * 10)
				div *= div;

		string tab = SizeStrings[div == 1 ? 0 : div > 1024 ? 2 : 1];
		 double tot = size / ((double) div);
		sizeString = AppSettings.ShowTrueKilobyte ? tab : tab.ToLower();
		string result = tot.ToString(Common.IfEmpty(AppSettings.FileSizeFormat, "F0"));
		return (AppSettings.ShowSpacedSize ? Common.GetSpacedDigits(result) : result);
	}
}

// Project specified classes

abstract class WithLine : UserControl {	protected
	bool drawTopLine, drawLowLine;

	/// <summary>
	/// Base for panels that draw one-pixel separators along their top and bottom edges.
	/// </summary>
	protected WithLine() : base() {
		TabStop = false;
	}

	protected override void OnPaint(PaintEventArgs ea) {
		 Graphics g = ea.Graphics;	Pen p;
		int  right = Width,
		lower = Height - 1;

		if (drawTopLine) {
			// The top line uses a separate color when textured drawing is on.
			p = new Pen(AppConfig.DrawTextured ? AppConfig.ForLineColor : AppConfig.ForLinesColor);
			g.DrawLine(p, 0, 0, right, 0);
			p.Dispose();
		}
		if (drawLowLine) {
			 p = new Pen(AppConfig.ForLinesColor);
			g.DrawLine(p, 0, lower, right, lower);
			p.Dispose();
		}
	}
}

class MainView : WithLine {

	public MainView() : base() {
		DrawTopLine = true;
	}

	/// <summary>
	/// The one-pixel dock padding keeps docked children from covering the drawn line. Padding
	/// changes only when the value changes.
	/// </summary>
	public bool DrawTopLine { set {
		if (drawTopLine != value)
			DockPadding.Top = (drawTopLine = value) ? 1 : 0;
		} }

	public bool DrawLowLine { set {
		if (drawLowLine != value)
			DockPadding.Bottom = (drawLowLine = value) ? 1 : 0;
		} }
}

class TSplitter : System.Windows.Forms.Splitter {

	public TSplitter() : base() {
		Width = 4;
		// Four-pixel splitter that can take a transparent background color.
		SetStyle(ControlStyles.SupportsTransparentBackColor, true);
	}
}

class NextLine : System.Windows.Forms.Splitter {

	public NextLine() : base() {
		Width = 4;
		BackColor = System.Drawing.SystemColors.Control;
	}

	/// <summary>
	/// Draws the two long edges: horizontal lines when docked at the bottom, vertical ones
	/// otherwise.
	/// </summary>
	protected override void OnPaint(PaintEventArgs ea)  {
		 Graphics g = ea.Graphics;	Pen p;
		int right = Width - 1, lower = Height - 1;
		// Draw lines
		p = new Pen(AppConfig.ForLinesColor);
		if (Dock == DockStyle.Bottom) {
			g.DrawLine(p, 0, 0, right, 0);
			g.DrawLine(p, 0, lower, right, lower);
		} else {
			g.DrawLine(p, 0, 0, 0, lower);
			g.DrawLine(p, right, 0, right, lower);
		}
		p.Dispose();
	}
}

class PartLine : NextLine {

	/// <summary>
	/// Kind 0 is a left-docked vertical splitter and any other kind a bottom-docked one. Each
	/// splitter is registered under its kind in a static list, so all splitters of one kind share
	/// one position.
	/// </summary>
	public PartLine (int kind) : base() {
		if (kind == 0) {
			 MinExtra = 333;
			 MinSize = Program.LargeTools ? 153 : 131;
			 Dock = DockStyle.Left;
		} else {
			 MinSize = 200;
			 MinExtra = 178;
			 Dock = DockStyle.Bottom;
		}
		splitters[kind].Add(this);
	}

	static int[]
	positions = new int[2];

	static ArrayList[]
	splitters = new ArrayList[] {new ArrayList(), new ArrayList()};

	/// <summary>
	/// Any splitter not registered as kind 0 counts as kind 1.
	/// </summary>
	static int GetKind(System.Windows.Forms.Splitter splitter)
		{	return !splitters[0].Contains(splitter) ? 1 : 0;	}

	public static int GetSplitPosition(int kind) {	return positions[kind];	}
	public static void SetSplitPosition(System.Windows.Forms.Splitter splitter) {
		splitter.SplitPosition = positions[GetKind(splitter)];	}
	public static void SetSplitPosition(int kind, int data) {
		SetSplitPositions(kind, null, data);
	}

	protected override void OnSplitterMoved(SplitterEventArgs ea)  {
		 base.OnSplitterMoved(ea);
		if (Visible)
			SetSplitPositions(GetKind(this), this, SplitPosition);
	}

	static bool inSetItems;

	/// <summary>
	/// Stores the position and pushes it to every other splitter of the same kind. inSetItems stops
	/// the nested OnSplitterMoved calls, raised by those assignments, from starting the loop again.
	/// </summary>
	static void SetSplitPositions(int kind, System.Windows.Forms.Splitter sender, int data) {
		if (!inSetItems) {
				   inSetItems = true;
			positions[kind] = data;
			foreach (System.Windows.Forms.Splitter part in splitters[kind])
				if (part != sender)
					part.SplitPosition = data;
				inSetItems = false;
}	}	}

class HtmlView : WebBrowser {
	public readonly CallObject CallObject;
	 internal string imagePath;
	 internal int ImageIndex;

	/// <summary>
	/// Only a named view gets a CallObject exposed to page scripts. Without one, DataItem reads
	/// null and ignores writes.
	/// </summary>
	public HtmlView (string name) : base() { Name = name;
		TabStop = false;  InDebugMode = false;
		AllowWebBrowserDrop = false;
		if (name != null)
			ObjectForScripting = (CallObject = new CallObject());

		SetStyle(ControlStyles.UserPaint
			| ControlStyles.ResizeRedraw
			| ControlStyles.AllPaintingInWmPaint
			| ControlStyles.DoubleBuffer
		, true);
	}

	/// <summary>
	/// True enables the context menu and shows script errors; false hides both.
	/// </summary>
	public bool InDebugMode { set {
		ScriptErrorsSuppressed =
		 !(IsWebBrowserContextMenuEnabled = value);
	} }

	public string DocumentPath { get {
			Uri documentUrl = Url;
			return documentUrl == null ? null : documentUrl.LocalPath;
	} set {
		// Navigating to another local file resets the image path and index.
		Navigate("file:///" + value);
		imagePath = null;  ImageIndex = 0;
	} }

	public string ImagePath { get {
		return imagePath;
	} set {
		// The field is updated even if the page script call fails.
		InvokeScript("SetImagePath", new object[1] {imagePath = value});
	} }

	public DataItem DataItem { get { return
		CallObject == null ? null :
		CallObject.CurrentItem as DataItem; }

		set { if (CallObject != null)
			CallObject.CurrentItem = value;
	} }

	/// <summary>
	/// Any failure, such as a missing document or script, returns false instead of throwing.
	/// </summary>
	public bool InvokeScript(string scriptName, params object[] args) {
		try {
			 Document.InvokeScript(scriptName, args);
		} catch {
			 return false;
		}
		return true;
	}

	protected override void OnNavigating(WebBrowserNavigatingEventArgs ea)
	{
		Uri uri = ea.Url;
		Form form = FindForm();
		// Navigation is intercepted only while the hosting form has focus. It is cancelled when
		// MainForm.OpenPath reports that it handled the link for the current item.
		if (uri != null && form.ContainsFocus) {
			if (form == MainBase.TheForm)
				MainBase.SetReturnFocus();
			ea.Cancel = MainForm.OpenPath(DataItem, uri, null, null);
		}
		base.OnNavigating(ea);
	}
}

class ItemState {
	/// <summary>
	/// 4095 sets bits 0 to 11, so every pending action except OnDeactivate (bit 12) starts as
	/// to-do.
	/// </summary>
	int itemState = 4095;

	  // Form caption
	public bool SetTitle     { get { return GetState(0); } set { SetState(0, value); } }
	  // Highlights
	public bool SetShowPopup { get { return GetState(1); } set { SetState(1, value); } }
	  // File infos
	public bool SetShowPhoto { get { return GetState(2); } set { SetState(2, value); } }
	  // external image
	public bool SetShowCover { get { return GetState(3); } set { SetState(3, value); } }
	// Ghost content, Programm, Document, Image, Media and Other folders
	public bool SetShowOther { get { return GetState(4); } set { SetState(4, value); } }
	// Ghost content, Programm, Document, Image, Media and Other names
	public bool SetOtherName { get { return GetState(5); } set { SetState(5, value); } }

	// Auto item view mode
	public bool KeepItemView { get { return GetState(6); } set { SetState(6, value); } }
	// Sizing line before right/bottom info
	public bool ShowPartLine { get { return GetState(7); } set { SetState(7, value); } }

// interface state
	// Main or item list column widths
	public bool SetMaxWidths { get { return GetState(8); } set { SetState(8, value); } }
	// Themes based foreground color
	public bool SetBaseColor { get { return GetState(9); } set { SetState(9, value); } }

	// Themes based background color
	public bool SetBackColor { get { return GetState(10 ); } set { SetState(10, value); } }
	// Explorer item under pointer style
	public bool SetHtmlMouse { get { return GetState(11); } set { SetState(11, value); } }
	// Need read form changes when it becomes inactive ...insert actions
	public bool OnDeactivate { get { return GetState(12); } set { SetState(12, value); } }

	/// <summary>
	/// True while any bit is set. Setting true restores 4095 and also clears bit 12; setting false
	/// clears every bit.
	/// </summary>
	public bool HasToDo {
		get { return itemState != 0; }
		set { itemState = value ? 4095 : 0; }
	}

	public bool GetState(int index) {
		return Common.HasBit(itemState, index);
	}

	public void SetState(int index, bool toDo) {
		itemState = Common.SetBit(itemState, index, toDo);
	}
}
