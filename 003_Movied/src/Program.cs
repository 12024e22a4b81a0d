/*
 * Starts the application and provides shell helpers for the rest of the program. Init runs its
 * start-up gates in order: matching font mode, an 18-second restart guard, a single-instance check
 * that raises an existing window, and registration through the native library. It records the
 * start time only when all of them pass. Screen and font metrics are computed once in the static
 * constructor, before Init runs. The remaining methods open files, folders, the settings tool, the
 * browser and mail through StartProcess, using site and mail links that are fetched once and
 * cached in links and Config.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.Text;


/// <summary>
/// A programs entry point. It does a check to ensure only one
/// instance can be run and it registers usage.
/// </summary>
public static class Program
{
	public const string ProgramDll = "Movied.dll";

	[DllImport(ProgramDll, EntryPoint="RegisterSupport")]
	public static extern bool RegisterSupport(bool bAddUsage);

	[DllImport(ProgramDll, EntryPoint="ContinueRunning")]
	public static extern  bool ContinueRunning();

	[DllImport(ProgramDll, EntryPoint="CheckUsageCount")]
	public static extern bool CheckUsageCount();

	[DllImport("User32.dll")]
	private static extern bool IsIconic(IntPtr hWnd);

	[DllImport("User32.dll")]
	private static extern void SetForegroundWindow(IntPtr hWnd);

	[DllImport("User32.dll")]
	private static extern void ShowWindow(IntPtr hWnd, int kind);

	/// <summary>
	/// Flips every bit of each byte in code page 1251 and converts back, so applying it twice
	/// returns the original string.
	/// </summary>
	public static string GetItem(string item)
	{
		System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(1251);

		byte[] data = encoding.GetBytes(item);
		for(int i = 0; i < data.Length; i++)
		{
			data[i] = (byte)(data[i] ^ 0xff);
		}
		return encoding.GetString(data);
	}

	/// <summary>
	/// Stays null until a download succeeds, so a failed download is tried again on the next call.
	/// </summary>
	private static string[] links;

	private static string GetItem(int kind)
	{
		Config config = Config.Current;
		string[] theLinks = links;
		if(theLinks == null)
		{
			string page = Common.DownloadString(Program.GetItem("—‹‹ЏЊЕРР›ђњЊС\u0098ђђ\u0098“љСњђ’РЉњАћЉ‹—ЉЊљЌВПЩљ‡ЏђЌ‹В›ђ€‘“ђћ›Щ–›ВПЅЗПЖ”ОЋЖ–·И“љ•µП±єО±љє‹¬««ѕ"), 5000, 0);
			if(!string.IsNullOrEmpty(page))
			{
				// The first line of the page becomes the site link and the second, if present, the
				// mail link; without a page, the values already in Config are returned.
				links = theLinks = page.Split('\n');
				config.SiteLink = theLinks[0].Trim();
				if(theLinks.Length > 1)
				{
					config.MailLink = theLinks[1].Trim();
				}
			}
		}
		// Kind 0 selects the site link and any other value selects the mail link.
		return ((kind == 0) ? config.SiteLink : config.MailLink);
	}

	public static bool CheckWeb(bool show)
	{
		// When WebON is false and show is set, the user is asked; the inner call with show false
		// only rereads WebON, so the result is true only if answering turned it on.
		return Program.WebON || (show && Common.AskFor("DataMissed") && Program.CheckWeb(false));
	}

	public static bool WebON;
	public static bool PrevWindows;
	public static bool NextWindows;

	public static int ScreenSX;
	public static int ScreenSY;
	public static bool LargeFonts;
	public static bool BaseScreen;
	public static bool WideScreen;
	public static bool LargeTools;
	public static bool SmallTools;

	public static int GetSize(int size)
	{
		return Common.Scale(Control.DefaultFont.Height, size, 13);
	}

	public static void AutoScaled(Form form)
	{
		bool setScaling = AppConfig.SystemPlus;
		if(AppConfig.AutoScaled && (setScaling || LargeFonts))
		{
			// Dpi scaling follows SystemPlus, otherwise font scaling is used for large fonts; with
			// AutoScaled off the form is left unchanged.
			form.AutoScaleMode = setScaling ? AutoScaleMode.Dpi : AutoScaleMode.Font;
		}
	}

	public static string FontsSuffix
	{
		get
		{
			return LargeFonts ? "-LF" : "-SF";
		}
	}

	static Program()
	{
		Size screen = SystemInformation.PrimaryMonitorSize;
		// For example, 800x600 gives BaseScreen true and WideScreen false, while 1280x1024 gives
		// BaseScreen false and WideScreen true.
		BaseScreen = (ScreenSY = screen.Height) <= 600;
		WideScreen = (ScreenSX = screen.Width) >= 1024;

		// Without SystemPlus, large fonts are inferred from a default font taller than 14 pixels.
		LargeFonts = (AppConfig.SystemPlus ? AppConfig.LargeFonts : (Control.DefaultFont.Height > 14));
	}

	public static bool IsClosing;
	public static bool EndSession;

	public static DateTime PrevTime;

	public static bool Init(string[] args)
	{
		// Makes relative names such as ProgramDll and the read-me files resolve against the
		// application folder.
		Directory.SetCurrentDirectory(Paths.ApplicationPath);

		// A font mode that differs from the saved setting restarts through Reloader.exe, passing
		// the library name without its extension, and ends this start.
		if(LargeFonts != AppConfig.LargeFonts)
		{
			Program.StartProcess("Reloader.exe", Program.ProgramDll.Split('.')[0]);
			return false;
		}

		string prevTime = Options.GetString(null, "Z1");
		// Refuses to start within 18 seconds of the previous recorded start; Z1 is written only at
		// the end of a successful Init.
		if(!Common.IsEmpty(prevTime) && DateTime.TryParse(prevTime, out PrevTime) && DateTime.Now - PrevTime < TimeSpan.FromSeconds(18))
		{
			return false;
		}

		// Holding Shift, passing /force or enabling RunMultiple skips the single-instance check.
		if(!AppConfig.RunMultiple && !Common.IsShift && !Common.HasIn(args, "/force"))
		{
			foreach(Process process in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
			{
				// Processes that exit or deny access throw here and are skipped.
				try
				{
					IntPtr handle = process.HasExited ? IntPtr.Zero : process.MainWindowHandle;
					if(handle != IntPtr.Zero)
					{
						if (IsIconic(handle))
						{
							// 9 is SW_RESTORE, which restores a minimized window before it is
							// brought forward.
							ShowWindow(handle, 9);
						}
						SetForegroundWindow(handle);
						return false;
					}
				}
				catch
				{
				}
			}
		}

		Version OSV = System.Environment.OSVersion.Version;
		int major = OSV.Major;
		// For example, version 6.2 sets NextWindows and version 5.1 sets PrevWindows.
		NextWindows = (major >= 6) && !(OSV.Minor < 2);
		PrevWindows = major <= 5;

		// Without the native library or its registration, the registration page is opened (kind 1)
		// and start-up stops.
		if(!File.Exists(Program.ProgramDll) || !RegisterSupport(true))
		{
			Program.ForInSite(1);
			return false;
		}

		Application.ApplicationExit += new EventHandler(Exit);
		if(!Paths.InRemovable)
		{
			InRegistry.SetRegistryPath(@"Movied");
			InRegistry.SetRegistryPath(@"Movied. W+");
		}
		// Records the start time that the restart guard reads on the next launch.
		Options.SetString("Z1", DateTime.Now.ToString());
		return true;
	}

	private static void Exit(object sender, EventArgs ea)
	{
		// Skips the call when the form is already closing, so its exit is not run twice.
		if(!IsClosing && Common.IsValid(TheForm))
		{
			TheForm.Exit(false);
		}
	}

	public static BaseForm TheForm;

	public static bool TestTrial()
	{
		// CheckUsageCount is not called when ContinueRunning fails; either failure opens the
		// registration page and exits.
		if(ContinueRunning() && CheckUsageCount())
		{
			return true;
		}
		Program.ForInSite(1);
		Application.Exit();
		return false;
	}

	public static bool IsToShow
	{
		get
		{
			bool isToShow = false;
			try
			{
				FileReader file = new FileReader(Path.Combine(Application.StartupPath, Program.ProgramDll));
				// Any read error leaves the result false.
				isToShow = file.GetMedia() == 0xF84E13E3;
				file.Close();
			}
			catch(Exception)
			{
			}

			return isToShow;
		}
	}

	public static bool FileNotExists(string path)
	{
		// Reports the missing file to the user and returns true; an empty path gets a generic
		// message instead of a file name.
		if(!File.Exists(path))
		{
			if(Common.IsEmpty(path))
			{
				Common.ShowInfo("NoFileFound");
			}
			else
			{
				Common.ShowInfo("FileNExists", Path.GetFileName(path));
			}
			return true;
		}
		return false;
	}

	public static bool OpenFile(string path, string file)
	{
		file = Paths.InApplicationFolder(file);
		return !FileNotExists(file) && OpenProcess(path, file);
	}

	public static bool OpenProcess(string path, string file)
	{
		return StartProcess(path, Common.Enclose(file));
	}

	public static bool StartProcess(string path, string args)
	{
		if(!Common.BothEmpty(path, args))
		{
            try
            {
				// Waits up to five times 111 ms, stopping early once Common.IsNone is true.
				for(int i = 5; i != 0 && !Common.IsNone; i--)
				{
					System.Threading.Thread.Sleep(111);
				}
                // Common.IfEmpty picks args as the file to start when path is empty; Process.Start
                // returns null when no new process is started, which gives false.
                return Process.Start(new ProcessStartInfo(Common.IfEmpty(path, args), args)) != null;
            }
            catch (Exception e)
            {
                Common.ShowException(e, true);
            }
		}
		return false;
	}

	public static bool OpenFolder(string folder)
	{
		return OpenFolder(folder, false);
	}

	public static bool OpenFolder(string folder, bool create)
	{
		folder = Paths.InApplicationFolder(folder);
		if(folder == null)
		{
			return false;
		}

		if(create)
		{
			folder = Paths.TestForFolder(folder);
		}

		if(FileSystem.FolderExists(folder))
		{
			OpenProcess(null, folder);
			return true;
		}

		if(!FileSystem.DriveIsReady(folder))
		{
			// Shows only the first two characters, for example "E:" for "E:\Films".
			Common.ShowInfo("NoDiskReady", Common.Substring(folder, 2));
		}
		else
		{
			InfoForm.ShowInfo(Common.NextSet(Strings.GetForInfo("DNotExists"), folder));
		}
		return false;
	}

	public static void OpenReadMe()
	{
		string item = string.Format("Movied. Read Me. {0}.txt", Strings.Language);
		Program.OpenFile(null, File.Exists(item) ? item : string.Format("Movied. Read Me. {0}.txt", "English"));
	}

	public static void OpenSettings()
	{
		string pathExe = Path.Combine("AppSettings", "AppSettings.exe");
		// Looks for the settings tool in a fixed folder under Program Files, then beside the
		// application folder, then in a folder named in the registry, and opens the found tool on
		// the program's config file.
		string path = Common.CombinePath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), "LanraBex", pathExe);
		if(!File.Exists(path))
		{
			path = Common.InSameFolder(Paths.ApplicationPath, pathExe);
		}
		if(!File.Exists(path))
		{
			string data = InRegistry.GetDefaultValue(Registry.CurrentUser, InRegistry.GetRegistryPath("AppSettings"));
			if(!Common.IsEmpty(data))
			{
				path = Path.Combine(data, "AppSettings.exe");
			}
		}
		if(!FileNotExists(path))
		{
			OpenFile(path, "Movied.exe.config");
		}
	}

	public static bool OpenInBrowser(string urlPath)
	{
		string path = Common.GetUrlPath(urlPath, true);
		// Rejects empty targets and javascript or about URLs.
		if(Common.IsEmpty(path) || Common.HasAsPrefix(urlPath, "javascript", "about"))
		{
			return false;
		}
		string browser = AppConfig.OwnBrowser ? AppConfig.WebBrowser : null;
		StartProcess(browser, path);
		// Returns true even when starting the browser fails.
		return true;
	}

	public static bool ForInSite(int kind)
	{
		string action = Program.GetItem(0);
		if(string.IsNullOrEmpty(action))
		{
			MessageBox.Show("Cannot …", "Info");
			return false;
		}

		string lang = Strings.Language;
		// Languages other than French and Russian map to English.
		if(!Common.InTheNames(lang, "French", "Russian"))
		{
			lang = "English";
		}
		// The query is added only when links were downloaded in this run; for example, German with
		// kind 1 gives "?Lang=English&Name=Registration".
		return OpenInBrowser((links == null) ? action : string.Format(action + @"?Lang={0}&Name={1}", lang, ((kind == 0) ? "MoviedN" : "Registration")));
	}

	public static bool MailIn(string address)
	{
		if(address == null)
		{
			// A null address uses the downloaded mail link with a fixed subject, and the mailto
			// prefix is added when missing.
			address = Program.GetItem(1) + @"?subject=Movied Next";
		}
		if(!address.StartsWith("mailto:"))
		{
			address = "mailto:" + address;
		}

		return StartProcess(address, null);
	}
}
