using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Fields are saved and loaded in their declared order by reflection, so adding, removing or
/// reordering fields changes the file layout and needs a new configVersion.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
class Config
{
    /// <summary>
    /// A file whose first byte differs is ignored whole and the defaults stay.
    /// </summary>
    const byte configVersion = 1; // First byte of config

    public string Language = Common.CurrentCultureName;
    public string FileName, InitialDirectory;
    public int FilterIndex = 1;

    public bool SaveChanged = true; // Save changed on exit

    public bool ValidateNew = true; // Validate new
    public bool FormatColor = true; // Format 'color' - if no, then the color will be directly 'as is'
    public bool IsHtmlColor = true; // Color in html format - color with leading '#'; no, one format (number digit)
    public bool ColorPanel = true;  // Show color panel
    public bool FontsPanel = true;  // Show fonts panel

    public bool AddComments = true; // Add item comments in the status line
    public bool StartSpaces = true; // Trim starting spaces if original does not have them
    public bool EndSpaces = true;   // Trim ending spaces  if original does not have them
    public bool SortColors = true;
    public bool InnerOrder = true;
    public bool CopyColors = true;  // Copy colors to clipboard on click

    public bool SetValuesFont = false; // Set own font for value items (symbols)
    public bool AlternativeFont = false; // Use for list view items alternative font

    public bool SendValues = true; // Try to change values in the target programs

    public bool OnlyInInner = true; // Try to change values only in the programs from inner list
    public bool ForFontsAlso = false; // Try to change values also if config file ends with -LF, -SF

    /// <summary>
    /// The default depends on the Windows version found by Program.
    /// </summary>
    public bool SelfDrawnMenu = Program.PrevWindows; // Self drawn menu items
    public bool GradientSelect = true; // Not simple selection on items - but gradient

    public bool SystemMenuFont = false;
    public int MenuItemHeight = 0;

    public int MenuLightFrom = 120;

    public int MenuLightPlus = 75;
    public int MenuDarkPlus = -25;

    public Color MenuBaseColor = SystemColors.Control;

    public int MaxValueWidth = 160;

    public bool DrawAnyLine = false;
    public bool DrawTopLine = false;

    // AboutBox data

    public string MailLink = "author@mail.example";
    public string SiteLink;

    public bool TwoSampleLines;

    public Config()
    {
        SiteLink = FileName = InitialDirectory = "";
    }

    /// <summary>
    /// Only public instance fields declared here are taken; constants and static fields are left
    /// out.
    /// </summary>
    public IEnumerator GetFields()
    {
        return GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public).GetEnumerator();
    }

    /// <summary>
    /// Any read error is swallowed: fields read before the failure keep their loaded values and the
    /// rest keep their defaults.
    /// </summary>
    public void Load(string fileName)
    {
        FileReader fr = null;

        try
        {
            fr = new FileReader(fileName);

            byte configVer = fr.ReadByte();
            if (configVer != configVersion) // old versions are of different length
                return;

            IEnumerator fields = GetFields();
            while (fields.MoveNext())
            {
                FieldInfo fi = (FieldInfo)fields.Current;
                Type type = fi.FieldType;
                object value = null;

                // Dispatch by type name; a field of any other type is skipped both here and in
                // Save, so it is never stored.
                switch (type.Name)
                {
                    case "Boolean":
                        value = fr.ReadBoolean();
                        break;
                    case "String":
                        value = fr.ReadString();
                        break;
                    case "Int32":
                        value = fr.ReadInt32();
                        break;
                    case "Color":
                        // A color takes two Int32 values, ARGB then known-color number, in the
                        // order Save writes them.
                        value = Common.GetColor(fr.ReadInt32(), fr.ReadInt32());
                        break;
                    default:
                        continue;
                }

                if (value != null)
                    fi.SetValue (this, value);
            }
        }
        catch { }
        finally
        {
            if (fr != null)
                fr.Close();
        }
    }

    /// <summary>
    /// Write errors are swallowed as well, so a partly written file can be left behind; Load still
    /// reads it until the first failure.
    /// </summary>
    public void Save(string fileName)
    {
        FileWriter fw = null;

        try
        {
            fw = new FileWriter(fileName);

            fw.Write(configVersion);

            IEnumerator fields = GetFields();
            while (fields.MoveNext())
            {
                FieldInfo fi = (FieldInfo)fields.Current;
                object value = fi.GetValue(this);
                Type type = fi.FieldType;

                switch (type.Name)
                {
                    case "String":
                        // A null string is written as empty, so after reloading it comes back as
                        // "" and not null.
                        fw.Write(value == null ? "" : (string)value);
                        break;
                    case "Boolean":
                        fw.Write((bool)value);
                        break;
                    case "Int32":
                        fw.Write((int)value);
                        break;
                    case "Color":
                        Color color = (Color)value;
                        fw.Write(color.ToArgb());
                        // The known-color number goes beside the ARGB value so a system color can
                        // be restored by name, not as a fixed shade.
                        fw.Write((int)color.ToKnownColor());
                        break;
                    default:
                        continue;
                }
            }
        }
        catch { }
        finally
        {
            if (fw != null)
                fw.Close();
        }
    }
}

class FileWriter : BinaryWriter
{
    /// <summary>
    /// FileMode.Create truncates an existing file.
    /// </summary>
    public FileWriter(string path)
        : base(new FileStream(path, FileMode.Create, FileAccess.Write))
    {
    }
}

class FileReader : BinaryReader
{
    public FileReader(string path)
        : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
    {
    }
}

static class Messaging
{
    // Messaging interprogram communication

    static string messageName; // Except those that called me
    static  int definePost, sendValues, defineName, setupValue, processAll;
    public static bool Broadcasted;
    static  bool forFonts, fromInners, breakMessage;
    public static bool ForFontsAlso;
    /// <summary>
    /// 0xFFFF is HWND_BROADCAST in the Windows API; it also serves as the marker that a message
    /// goes to all top-level windows.
    /// </summary>
    static readonly IntPtr broadcasted = new IntPtr(0xFFFF);
    static  IntPtr windowHandle = broadcasted;

    const int respondBroadcasted = 3, respondNoMessaging = 2; // Responses to 'DefinePost'

    public static bool OnlySupported = true; // Internal running mode to use only supported programs - message based apps

    static string[] supportedPrograms = new string[] { "Movied", "FMovied", "Sudoku", "AppSettings", "Active Keys", "Russian Keys" }; // Enable search for these only

    public static bool WasResponsed
    { // Last message response
        get { return !Broadcasted && windowHandle != broadcasted; }
    }

    /// <summary>
    /// A name ending in "-LF" or "-SF" loses those three characters, so all five message ids are
    /// registered for the base name only; for example, "Movied-LF" registers "Movied_DefinePost"
    /// and the other four.
    /// </summary>
    public static string MessageName
    {
        set
        {
            forFonts = value.EndsWith("-LF") || value.EndsWith("-SF");
            if (forFonts)
                value = value.Substring(0, value.Length - 3);
            fromInners = Array.IndexOf(supportedPrograms, value) >= 0;

            string postfix = value;
            definePost = RegisterWindowMessage(postfix + "_DefinePost");
            sendValues = RegisterWindowMessage(postfix + "_SendValues");
            defineName = RegisterWindowMessage(postfix + "_DefineName");
            setupValue = RegisterWindowMessage(postfix + "_SetupValue");
            processAll = RegisterWindowMessage(postfix + "_ProcessAll");
            messageName = value;  // With no suffix
        }
    }

    public static bool SendMessages
    {
        get {
            return messageName != null && (!forFonts || ForFontsAlso) &&
                (fromInners || !OnlySupported);
        }
    }

    /// <summary>
    /// Protocol order: find the window, send both lengths, then the name and the value one
    /// character at a time, then ask it to process. Each step must return nonzero or the chain
    /// stops.
    /// </summary>
    public static bool SendMessage(string name, string item)
    { // Value changed - 'item' value item // & that name
        if (!SendMessages)
            return false;

        return DefinePost() && SendValues(name, item) && SendMessage(defineName, name) 
            && SendMessage(setupValue, item) && ProcessAll(); 
    }

    static bool SendValues(string name, string item)
    {
        return SendMessage(sendValues, (IntPtr)name.Length, (IntPtr)item.Length);
    }

    /// <summary>
    /// Each message carries the index in wParam and the character code in lParam; an empty string
    /// sends nothing and counts as success.
    /// </summary>
    static bool SendMessage(int message, string item)
    { // String one letter by letter
        for (int i = 0; i < item.Length; i++)
            if (!SendMessage(message, (IntPtr)i, (IntPtr)(int)item[i]))
                return false;
        return true;
    }

    static bool ProcessAll()
    {
        return SendMessage(processAll, IntPtr.Zero, IntPtr.Zero);
    }

    static bool SendMessage(int message, IntPtr wParam, IntPtr lParam)
    {
        return SendMessage(windowHandle, message, wParam, lParam) != IntPtr.Zero;
    }

    static IntPtr SendMessage(IntPtr hWnd, int message)
    {
        return SendMessage(hWnd, message, IntPtr.Zero, IntPtr.Zero);
    }

    /// <summary>
    /// Order of search: main windows of processes with that name, then a caption with dashes around
    /// the name, then the plain name. The first window that gives a known reply ends the search.
    /// </summary>
    static void FindWindow()
    { // Message must by sent to the window with the exact name and itself (no more than one such window)
        windowHandle = IntPtr.Zero;

        if (!Broadcasted)
        {
            Process[] processes = Process.GetProcessesByName(messageName);
            if (processes.Length > 0)
            {
                foreach (Process process in processes)
                    if (IsRightWindow(process.MainWindowHandle))
                        return;

                if (IsRightWindow(FindWindow("- " + messageName + " -")) // Means I was AppSettings from Program
                    || IsRightWindow(FindWindow(messageName)))
                    return;
            }
        }

        // Outside the inner list, a target that is not found falls back to broadcast; inside it,
        // the handle stays zero and sending is refused.
        if (!fromInners)
            windowHandle = broadcasted;
    }

    static IntPtr FindWindow(string caption)
    {
        return FindWindow(null, caption);
    }

    /// <summary>
    /// The reply to DefinePost decides the mode: its own handle means direct sending, 3 means
    /// broadcast, 2 stops messaging; any other reply means it is not a target.
    /// </summary>
    static bool IsRightWindow(IntPtr hWindow)
    {
        if (hWindow != IntPtr.Zero)
        {
            IntPtr response = SendMessage(hWindow, definePost);
            if (response == hWindow)
                windowHandle = hWindow; // Enough
            else if (response == (IntPtr)respondBroadcasted)
                windowHandle = broadcasted; // Continue, maybe window is found later
            else if (response == (IntPtr)respondNoMessaging)
                breakMessage = true;
            else
                return false;
            return true;
        }
        return false;
    }

    static bool DefinePost()
    { // By 'Broadcasted' or a 'NoMessaging'

        // Reset before each search, because only a reply of 2 sets it.
        breakMessage = false;
        FindWindow();
        return !breakMessage && windowHandle != IntPtr.Zero; // IntPtr.Zero = NotResponds or No Window
    }

    [DllImport("User32.dll")]
     static extern int RegisterWindowMessage(string name);

    [DllImport("User32.dll")]
     static extern IntPtr SendMessage(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam);

    [DllImport("User32.dll")]
     static extern void PostMessage(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam);

    [DllImport("User32.dll")]
     static extern IntPtr FindWindow(string className, string caption); // Class Name is null always

}

delegate void Callback();

delegate void ItemSelected(object item);

enum MoveKeys
{
    End = 1, Down = 2, PageDown = 3, Next = 3
    , Left = 4, Right = 6
    , Home = 7, Up = 8, PageUp = 9, Prior = 9
}

enum ScreenPosition
{
    Top = 8, Left = 4, Right = 6, Bottom = 2
    , LeftTop = 7, RightTop = 9, LeftBottom = 1, RightBottom = 3
    , Center = 5
}

internal enum DataIn { Parent, Program, AppData }
