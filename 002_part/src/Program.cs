/*
 * Starts the program. Main sets the working directory to the executable's folder and, when run
 * without arguments, may hand focus to an already running instance and exit. It may also record
 * that folder in the registry. It then picks a UI language and copies that language's strings into
 * MainForm. Next it locates the media library, and it exits with a message if the library cannot
 * be opened. Finally it runs the main form, with a session-ending hook that calls MainForm.Exit.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using Microsoft.Win32;

static class Program
  {
  [STAThread]
  public static void Main(string[] args)
    {
    string path;
    // Must come before AppSettings is first touched, so MediaInfo.ini and MediaInfo.txt resolve
    // next to the executable.
    Directory.SetCurrentDirectory(path = Path.GetDirectoryName(Application.ExecutablePath));
    Type lang = null;
    bool empty = false;

    if (args.Length == 0)
      {
      // Holding Shift skips the single-instance check, as does the RunMultiple setting.
      if (!Common.HasShift)
      if (!AppSettings.GetState("RunMultiple"))
        {
        Thread.Sleep(200);

        // The list includes this process, but it has no main window yet, so only another
        // instance's window is activated. Errors for any one process are ignored.
        foreach (Process proc in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
          try
            {
            IntPtr hWnd = proc.HasExited ? IntPtr.Zero : proc.MainWindowHandle;

            if (hWnd != IntPtr.Zero)
              {
              // A minimized window is restored first with show command 9.
              if (IsIconic(hWnd))
                ShowWindow(hWnd, 9);

              SetForegroundWindow(hWnd);
              // This instance ends without showing its own form.
              return;
              }
            }
          catch {}
        }

      // Проверяет, является ли текущий диск фиксированным и не содержит ли метки тома

      DriveInfo drive = new DriveInfo(path);
        
      // The path is recorded only on a fixed drive with no volume label, or on the drive matching
      // the start of the system directory.
      if (drive.DriveType == DriveType.Fixed)          
        if (String.IsNullOrEmpty(drive.VolumeLabel) || Common.TheSame(drive.Name, Common.Substring(Environment.SystemDirectory, 3)))
          {
          RegistryKey soft = Registry.CurrentUser.CreateSubKey("Software\\Sample Vendor\\MediaInfo Plus");
          // Remembers whether no path was stored before, which later decides whether MediaInfo.txt
          // is opened.
          empty = Common.IsEmpty((string) soft.GetValue(null));
          soft.SetValue(null, path);
          soft.Close();
          }
      }

    // Проверка поддержки языка, иначе английский по умолчанию

    string language = CultureInfo.CurrentCulture.EnglishName;
    // A parenthesis after the name gives the cut index for Common.Substring, applied before the
    // comparisons below.
    int I = language.IndexOf('(');

    if (I > 0)
      language = Common.Substring(language, I);

    string gotlanguage = AppSettings.GetString("SetLanguage");

    // An explicit "English" keeps the built-in strings. Otherwise the stored setting wins over the
    // culture name.
    if (gotlanguage != "English")
      {
      Type r = typeof(Russian);
      Type f = typeof(French);

      lang = 
        gotlanguage == "French"? f: gotlanguage == "Russian"? r:
        language == "French" ? f: language == "Russian" ? r: null; 
      }

    if (lang != null)
      {
      // Each public static field is passed to MainForm by name, so the names must match MainForm's
      // fields.
      foreach (FieldInfo field in lang.GetFields(BindingFlags.Public|BindingFlags.Static))
        MainForm.SetTypeField(field.Name, field.GetValue(null));
      }

    Application.EnableVisualStyles();

    string filePath = MediaInfo.FindMediaPath(AppSettings.GetString("LibraryPath"), true);

    MainForm form = new MainForm(args);

    // A null result means no library path was found, so the form's button handler is called to let
    // the library be opened.
    if (filePath == null)
      {
      form.Button_Clicked(null, null);

      if (!MediaInfo.IsOpen)
        {
        // Only reached when the library still is not open, and the program then exits.
        MessageBox.Show(MainForm.FindDll, MainForm.Caption);
          
        if (empty)
          OpenProcess("MediaInfo.txt");

        return;
        }
      }
    else
      {
      // Stores the found path so SaveValues keeps it.
      AppSettings.SetString("LibraryPath", filePath);
      }

      // Необходимо для сохранения настроек при закрытии Windows

      Microsoft.Win32.SystemEvents.SessionEnding += new SessionEndingEventHandler(SessionEnding);
      // Blocks until the main form closes.
      Application.Run(form);
      }

  static void SessionEnding(object sender, SessionEndingEventArgs ea)
    {
    MainForm.Exit(false);
    }

  /// <summary>
  /// Errors from Process.Start, for example a missing file, are ignored.
  /// </summary>
  public static void OpenProcess(string path)
    {
    try
      {
      Process.Start(path);
      }
    catch {}
    }

  /// <summary>
  /// These user32 imports check, restore and focus another instance's window.
  /// </summary>
  [DllImport("User32.dll")]
  private static extern bool IsIconic(IntPtr hWnd);

  [DllImport("User32.dll")]
  private static extern void SetForegroundWindow(IntPtr hWnd);

  [DllImport("User32.dll")]
  private static extern void ShowWindow(IntPtr hWnd, int cmdShow);
  }
