 /*
  * Loads the program's preferences from the application config file into public static fields, and
  * provides the parsing, font caching, path and startup services built on them. The AppSettings
  * static constructor walks its own public fields by reflection and converts each matching config
  * string through DataTypes, so a field keeps its default when its key is absent or unparsable.
  * DataTypes shares a font cache with Fonts. Paths derives the storage folders from the loaded
  * settings, and Program.Main uses both before it starts the main form. Because AppSettings is
  * static, the config is read on its first use, before any setting is returned.
  */
 using System;
 using System.Collections.Specialized;
 using System.ComponentModel;
 using System.Configuration;
 using System.Diagnostics;
 using System.IO;
 using System.Reflection;
 using System.Runtime.InteropServices;
 using System.Drawing;
 using System.Windows.Forms;


 /// <summary>
 /// Every public static field doubles as a config key: its exact name is looked up in appSettings,
 /// so renaming a field changes the key it reads. Only string, Color, int, bool and enum fields are
 /// converted; fields of other types keep their defaults.
 /// </summary>
 static class AppSettings
 {
  /// <summary>
  /// Kept after startup so GetValue can read font keys, which are not fields, whenever they are
  /// needed.
  /// </summary>
  private static NameValueCollection appSettings;

  // Program section:
  public static bool
   LargeFonts = false,
    AutoScaled = false,
   SystemPlus = false,
     InRemovable = false,
    RunMultiple = false,
      AssociateIt = false,
      RelativePaths = true,
    ApplyValues = true,
    AutoDetect = true;
  /// <summary>
  /// Paths reads this only when InRemovable is set, to choose where preferences are stored.
  /// </summary>
  public static DataIn
   SavingFolder = DataIn.Program;

  // Menus section:
  public static bool
    DrawAnyLine = false,
    DrawTopLine = false,
   SelfDrawnMenu = true,
   GradientSelect = true,
   SystemMenuFont = false;
  /// <summary>
  /// MenuItemHeight starts at zero unless the config supplies a value.
  /// </summary>
  public static int
   MenuItemHeight,
   MenuLightFrom = 120,
   MenuLightPlus = 75,
   MenuDarkPlus = -25;
  public static Color
   MenuBaseColor = SystemColors.Control;
  public static bool
   LanguageMenu = true,
    ShowExtension = true,
   MovingKeys = true,
   FolderBrowser = true,
  FullStatusLine = false;

  // Changes section:
  public static bool
   AddComments = true,
   ShowIsSetTo = true,
   WhiteSample = true,
   ColorsGroup = true,
   SaveChanged = true,
   ValidateNew = true;

  // Values section:
  public static bool
   FormatColor = true,
   IsHtmlColor = true,
   ColorPanel = true,
   FontsPanel = true,
   CopyColors = true;

  // Items section:
  public static bool
    ShowEnums = true,
    ShowSymbols = true,
   StartSpaces = true,
     EndSpaces = true;

  // Inner section:
  public static bool
   CanChange = true,
   SendValues = true,
   OnlyInInner = true;

  // Fonts section:
  public static bool
   ForFontsAlso = false,
   TwoSampleLines = false,
   ListGridLines = false,
    SetValuesFont = false,
    AlternativeFont = false,
     SetItemsFont = true,
   ModifyItemName = true,
    ModifyForDigit = true,
    ModifyForUpper = true,
    ModifyForLower = true,
    ModifyForCodes = true;
  public static int
   MovingStep = 16,
   MaxValueWidth = 160;
  public static Color
   ListBackColor = Color.White,
     ItemNameColor = Color.Black,
     OldValueColor = Color.Black,
     NewValueColor = Color.Red,
     CommentsColor = Color.DarkGreen,
     ItemIsChanged = Color.MediumBlue;

  // Strings section:
  public static string
   CodesExtension = "list",
   InFormatMember = "data",
   OldValueFormat = " (data)",
   CommentsFormat = "  [data]",
   FileNameFormat = " - [data]",
   IsChangedFormat = " | data",
   EnumChars = "_-",
   NameChars = "",
   EnumStarts = "one from:",
   UseFontLink ="used font:",
   UseAsSize = "Size",
   UseAsFont = "Font",
   UseAsColor = "Color",
   UseAsFolder = "Folder",
         UseAsSymbols = "Symbols",
   ForAsSymbols = "separat,delimit",
   ProgramCaption = "- AppSettings",
   FontsSampleText = "AaBbCc 12345";
  /// <summary>
  /// Each property turns a display template into a composite format string; with the default
  /// InFormatMember "data", OldValueFormat " (data)" becomes " ({0})".
  /// </summary>
  public static string OldValue_ { get { return GetFormat(OldValueFormat); } }
  public static string Comments_ { get { return GetFormat(CommentsFormat); } }
  public static string FileName_ { get { return GetFormat(FileNameFormat); } }
  public static string IsChanged_ { get { return GetFormat(IsChangedFormat); } }

  /// <summary>
  /// Every occurrence of InFormatMember is replaced, so a template that contains it twice yields
  /// two {0} slots, and one that lacks it yields none, in which case string.Format ignores its
  /// argument.
  /// </summary>
  public static string GetFormat(string format) { return format.Replace(InFormatMember, "{0}"); }

  static AppSettings()
  {
   appSettings = ConfigurationManager.AppSettings;
   // An empty collection skips reflection entirely, leaving the compiled defaults.
   if( appSettings.Count != 0 )
    {
     // Static|Public|DeclaredOnly returns fields only, not properties such as OldValue_, so the
     // format properties are never treated as keys.
     FieldInfo[] fieldInfos = typeof(AppSettings).GetFields(BindingFlags.Static|BindingFlags.Public|BindingFlags.DeclaredOnly);
      // A missing key gives null, and SetValue ignores it.
      foreach( FieldInfo fieldInfo in fieldInfos ) SetValue(fieldInfo, appSettings[fieldInfo.Name]);
    }
   // Drive detection runs after the config values are applied, so a config with AutoDetect false
   // or InRemovable true skips the check; detection can only turn InRemovable on.
   if( AutoDetect && !InRemovable )
    InRemovable = new DriveInfo(Application.ExecutablePath).DriveType == DriveType.Removable;
  }

  public static FieldInfo GetFieldInfo(string name) { return Reflected.GetFieldInfo(typeof(AppSettings), name); }
  public static object GetField(string name) { return Reflected.GetField(typeof(AppSettings), name); }
  /// <summary>
  /// Writes through the shared reflection helper, then copies the setting to Messaging if Messaging
  /// keeps its own copy of it.
  /// </summary>
  public static void SetField(string name, object value)
  {
   Reflected.SetField(typeof(AppSettings), name, value);
   PostChanging(name);
  }

  /// <summary>
  /// PostChanging runs even when the conversion failed and was swallowed, so Messaging then
  /// receives the unchanged value.
  /// </summary>
  public static void SetValue(string name, string value)
  {
   SetValue(GetFieldInfo(name), value);
   PostChanging(name);
  }
  /// <summary>
  /// Only OnlyInInner and ForFontsAlso are copied to Messaging; any other setting that Messaging
  /// needs at runtime requires its own case here.
  /// </summary>
  private static void PostChanging(string name)
  {
   switch(name)
    {
      case "OnlyInInner": Messaging.OnlySupported = OnlyInInner; break;
     case "ForFontsAlso": Messaging.ForFontsAlso = ForFontsAlso; break;
    }
  }

  /// <summary>
  /// Converts the text according to the field's declared type and stores it in the static field; a
  /// null field or null value returns without changing anything.
  /// </summary>
  public static void SetValue(FieldInfo fieldInfo, string value)
  {
   if( fieldInfo == null || value == null ) return;

   // Any parse or assignment error is swallowed, so the field keeps its previous value.
   try{
        Type type = fieldInfo.FieldType; object obj = null;
        // Enum names match case-insensitively, so "appdata" sets DataIn.AppData.
        if( type.IsEnum ) obj = Enum.Parse(type, value, true);
        else switch(type.Name)
              {
                case "String":  obj = value; break;
                case "Color":   obj = DataTypes.ParseColor(value); break;
                case "Int32":   obj = DataTypes.ParseInteger(value); break;
                case "Boolean": obj = DataTypes.ParseBoolean(value); break;
               }
        // Types outside the switch leave obj null, so those fields are skipped silently.
        if( obj != null ) fieldInfo.SetValue(null, obj);
       }
   catch{}
  }

  /// <summary>
  /// Reads a font key straight from the config rather than from a field; font is left as passed
  /// when the key is missing or fails to parse, so the caller's value serves as the fallback.
  /// </summary>
  public static void GetValue(string key, ref Font font)
  {
   try{
       string name = appSettings[key];
       if( name != null ) font = DataTypes.ParseFont(name);
      } 
   catch
    {
    }
  }
 }

 /// <summary>
 /// Converts between setting text and values with invariant-culture converters, so the config text
 /// reads the same under any locale.
 /// </summary>
 static class DataTypes
 {
  private static SizeConverter sizeConverter = new SizeConverter();
  private static FontConverter fontConverter = new FontConverter();
  private static ColorConverter colorConverter = new ColorConverter();
  private static Int32Converter int32Converter = new Int32Converter();
  private static SingleConverter singleConverter = new SingleConverter();
  private static BooleanConverter booleanConverter = new BooleanConverter();

  public static string ToString(Font value) { return fontConverter.ConvertToInvariantString(value); }
  public static string ToString(float value) { return singleConverter.ConvertToInvariantString(value); }

  /// <summary>
  /// The checks run in order: named colors first (Color.Red gives "Red"), then HTML hex for
  /// non-system colors when IsHtmlColor is on (an opaque unnamed red gives "#FF0000"), and
  /// otherwise the converter's invariant text.
  /// </summary>
  public static string ToString(Color value)
  {
   if( value.IsNamedColor ) return value.Name;
   if( value.IsKnownColor ) return "" + value.ToKnownColor();
   if( !value.IsSystemColor && AppSettings.IsHtmlColor ) return ColorTranslator.ToHtml(value);
   return colorConverter.ConvertToInvariantString(value);
  }

  public static Size ParseSize(string value) { return (Size)sizeConverter.ConvertFromInvariantString(value); }

  /// <summary>
  /// Looks up the exact text in the Fonts cache first, so the same string always returns the same
  /// Font instance. New fonts are cached under that text, which shares its key space with
  /// Fonts.GetFont keys such as "Arial, 9pt".
  /// </summary>
  public static Font ParseFont(string value)
  {
   Font font = Fonts.GetCreatedFont(value);
   if( font != null ) return font;

   font = (Font)fontConverter.ConvertFromInvariantString(value);
   if( font != null ) Fonts.AddCreatedFont(value, font);
   return font;
  }

  public static int ParseInteger(string value) { return (int)int32Converter.ConvertFromInvariantString(value); }
  public static float ParseSingle(string value) { return (float)singleConverter.ConvertFromInvariantString(value); }
  /// <summary>
  /// Boolean.TryParse accepts "true" and "false" in any case; anything else goes to
  /// BooleanConverter, which throws on text it cannot read, and callers such as SetValue catch
  /// that.
  /// </summary>
  public static bool ParseBoolean(string value)
  {
   bool result;
   if( !Boolean.TryParse(value, out result) )
    return (bool)booleanConverter.ConvertFromInvariantString(value);
   return result;
  }

  public static Color ParseColor(string value) { return ParseColor(value, false); }
  public static Color ParseColorHtml(string value) { return ColorTranslator.FromHtml(value); } // Can sometimes throw bad exeptions
  public static Color ParseColorCommon(string value) { return (Color)colorConverter.ConvertFromInvariantString(value); }
  /// <summary>
  /// A color name like "Red" wins first. Otherwise the format preferred by IsHtmlColor is tried,
  /// and when strict is false the other format serves as a fallback. When strict is true, the first
  /// format's exception is rethrown.
  /// </summary>
  public static Color ParseColor(string value, bool strict)
  {
   Color color = Color.FromName(value);
   if( color.IsKnownColor ) return color;

   if( AppSettings.IsHtmlColor )
    {
     try{ return ParseColorHtml(value); } catch{ if( !strict ) return ParseColorCommon(value); throw; }
    }
   else
    {
     try{ return ParseColorCommon(value); } catch{ if( !strict ) return ParseColorHtml(value); throw; }
    }
  }

  /// <summary>
  /// Tests only the shape of the text, without creating a font: it needs a digit right before the
  /// first "pt" and a comma after position zero. "Arial, 9pt" passes; "9pt" fails for lack of a
  /// comma; "Script, 9pt" fails because its first "pt" is inside the name.
  /// </summary>
  public static bool CanParseFont(string text)
  {
   int pos = text.IndexOf("pt");
   return pos > 0 && char.IsDigit(text, pos-1) && text.IndexOf(',') > 0;
  }
  public static bool CanParseSize(string text) { try{ ParseSize(text);    return true; } catch{ return false; } }
  public static bool CanParseInteger(string text) { try{ ParseInteger(text); return true; } catch{ return false; } }
  public static bool CanParseSingle(string text) { try{ ParseSingle(text);  return true; } catch{ return false; } }
  /// <summary>
  /// Unlike the other CanParse methods, this one does not call its Parse counterpart.
  /// </summary>
  public static bool CanParseBoolean(string text)
  {
   bool result;
   return Boolean.TryParse(text, out result);
  }
  /// <summary>
  /// Strict checking applies only when FormatColor is also on; otherwise either color format is
  /// accepted.
  /// </summary>
  public static bool CanParseColor(string text, bool strict) { try{ ParseColor(text, (strict && AppSettings.FormatColor)); return true; } catch{ return false; } }
 }

 /// <summary>
 /// Two caches: listFonts is keyed by the font's descriptive text, and listNamed by the setting
 /// item name. Cached fonts are never replaced or disposed, so every caller shares the same
 /// instances.
 /// </summary>
 static class Fonts
 {
  private static ListDictionary listFonts = new ListDictionary();
  private static ListDictionary listNamed = new ListDictionary();

  /// <summary>
  /// Looks in order at the item cache, then the config key named item, then a font built from name
  /// and size. The result is remembered under item, so later config changes to that key are not
  /// picked up.
  /// </summary>
  public static Font GetFont(string item, string name, float size)
  {
   Font font = (Font)listNamed[item];
   if( font == null ) AppSettings.GetValue(item, ref font);
   if( font == null ) font = GetFont(name, size);
   if( !listNamed.Contains(item) ) listNamed.Add(item, font);
   return font;
  }

  public static Font GetFont(string name, float size) { return GetFont(name, size, FontStyle.Regular); }
  /// <summary>
  /// The key for ("Tahoma", 8.25f, Bold) is "Tahoma, 8.25pt, style=Bold"; a regular style adds
  /// nothing. This is the same shape as FontConverter text, so ParseFont and GetFont can reuse each
  /// other's entries.
  /// </summary>
  public static Font GetFont(string name, float size, FontStyle style) { string key = name + ", " + DataTypes.ToString(size) + "pt";
                                                                         if( style != FontStyle.Regular ) key += ", style=" + style;
                                                                         if( listFonts.Contains(key) ) return (Font)listFonts[key];
                                                                         Font font = new Font(name, size, style);
                                                                         listFonts.Add(key, font);
                                                                         return font;
                                                                       }
  /// <summary>
  /// The first font stored under a key wins; later ones are not kept.
  /// </summary>
  public static void AddCreatedFont(string key, Font font) { if( !listFonts.Contains(key) ) listFonts.Add(key, font); }
  public static Font GetCreatedFont(string key) { return (Font)listFonts[key]; }
 }

 static class Icons
 {
  /// <summary>
  /// The resource name is resolved relative to the namespace of the given type.
  /// </summary>
  public static Icon GetIcon(string name) { return new Icon(typeof(Icons), name); }
 }

 static class Images
 {
  public static Bitmap GetBitmap(string name) { return new Bitmap(typeof(Images), name); }
 }

 static class Resources
 {
  /// <summary>
  /// Reads the AppSettings resource set embedded in this assembly.
  /// </summary>
  private static System.Resources.ResourceManager resources = new System.Resources.ResourceManager
                                                               ("AppSettings", Assembly.GetExecutingAssembly());

  public static string GetString(string name) { return resources.GetString(name); }
 }

 static class Paths
 {
  [DllImport("Kernel32.dll")]
  private static extern int GetLongPathName(string fileName, System.Text.StringBuilder longName, int capacity);

  public static bool FirstTime;
  public static string FullProgramPath, ApplicationPath, PreferencesPath, CommonAppFolder;

  /// <summary>
  /// Builds the program and preference paths. It depends on AppSettings.InRemovable and
  /// SavingFolder, and on Program.FontsSuffix as it stands when Paths is first used.
  /// </summary>
  static Paths()
  {
   // The same capacity of 260 is passed to GetLongPathName, so a longer path does not fit.
   System.Text.StringBuilder longName = new System.Text.StringBuilder(260);

   // Expands short 8.3 names to their long form.
   GetLongPathName(Application.ExecutablePath, longName, 260);

   // Upper-cases the drive letter, so "c:\..." becomes "C:\...".
   longName[0] = Char.ToUpper(longName[0]);

   FullProgramPath = longName.ToString();
   string applicationPath = ApplicationPath = Path.GetDirectoryName(FullProgramPath);

   string commonAppFolder;

   // On a removable drive, preferences stay on that drive: AppData puts them in
   // AppData\AppSettings at the drive root, Program puts them in the program folder, and any other
   // value puts them in its parent. Elsewhere they go to the parent of
   // Application.UserAppDataPath.
   if( AppSettings.InRemovable )
    {
     string availableAppFolder = Path.Combine(Path.Combine(Path.GetPathRoot(applicationPath), "AppData"), "AppSettings");
     commonAppFolder = AppSettings.SavingFolder == DataIn.AppData ? availableAppFolder
                                                                :(AppSettings.SavingFolder == DataIn.Program ? applicationPath
                                                                                                              : Path.GetDirectoryName(applicationPath));
    }
   else commonAppFolder = Path.GetDirectoryName(Application.UserAppDataPath);

   if( !Directory.Exists(CommonAppFolder = commonAppFolder) ) Directory.CreateDirectory(commonAppFolder);

   // The file name carries FontsSuffix, so each font mode has its own preferences, such as
   // AppSettings-LF.cfg; FirstTime is true while that file does not exist.
   FirstTime = !File.Exists(PreferencesPath = Path.Combine(commonAppFolder, "AppSettings" + Program.FontsSuffix + ".cfg"));
  }

  /// <summary>
  /// Resolves name against path. A rooted name or an empty path returns name unchanged, and an
  /// empty name returns path. Each leading ".." moves path up one folder and "." segments are
  /// dropped, so ("C:\A\B", "..\..\x.cfg") gives "C:\x.cfg".
  /// </summary>
  public static string Combine(string path, string name)
  {
   if( Common.IsEmpty(path) || Path.IsPathRooted(name) ) return name;
   if( Common.IsEmpty(name) ) return path;

   while(true)
    {
     if( name.StartsWith("..\\") ){ name = name.Substring(3); path = Path.GetDirectoryName(path); }
     else if(name.StartsWith("..")){ name = name.Substring(2); path = Path.GetDirectoryName(path); }
     else if(name.StartsWith(".\\")){ name = name.Substring(2); }
     else if(name.StartsWith(".")){ name = name.Substring(1); }
     else break;
    }

   return Path.Combine(path, name);
  }
 }

 static class Program
 {
  [DllImport("User32.dll")]
  private static extern IntPtr FindWindow(string className, string caption);
  [DllImport("User32.dll")]
  private static extern void SetForegroundWindow(IntPtr hWnd);
  [DllImport("User32.dll")]
  private static extern bool IsIconic(IntPtr hWnd);
  [DllImport("User32.dll")]
  private static extern void ShowWindow(IntPtr hWnd, int cmdShow);

  public const string ProgramName = "AppSettings";
  private static string filePath, fileTitle;
  public static bool IsClosing = false, LargeFonts = false, PrevWindows, NextWindows;
  public static MainForm MainForm = null;
  public static int[] CustomColors =
                                     {16777215, 16777215, 16777215, 16777215,
                                      16777215, 16777215, 16777215, 16777215,
                                      16777215, 16777215, 16777215, 16777215,
                                      16777215, 16777215, 16777215, 16777215};
  private static string[] links = null;

  public static string FontsSuffix { get { return LargeFonts ? "-LF" : "-SF"; } }
  /// <summary>
  /// Adds the primary screen size, for example "-SF_1920x1080".
  /// </summary>
  public static string WholeSuffix { get { Size displaySize = SystemInformation.PrimaryMonitorSize;
                                           return FontsSuffix + "_" + displaySize.Width + "x" + displaySize.Height; } }

  /// <summary>
  /// Acts only when AutoScaled is on and SystemPlus or large fonts apply. SystemPlus chooses DPI
  /// scaling and large fonts alone choose font scaling; otherwise the form's mode stays as
  /// designed.
  /// </summary>
  public static void AutoScaled(Form form)
  {
   bool large = AppSettings.SystemPlus;
   if( AppSettings.AutoScaled && (large || LargeFonts) )
    form.AutoScaleMode = large ? AutoScaleMode.Dpi : AutoScaleMode.Font;
  }

  static Program()
  {
   // PrevWindows is set for major versions below 6, and NextWindows for major 6 or above with
   // minor 2 or more; 6.2 sets NextWindows, while 6.1 sets neither.
   Version version = Environment.OSVersion.Version;
    int vMajor = version.Major; PrevWindows = (vMajor < 6);
                                NextWindows = (vMajor > 5 && version.Minor >= 2);
   // With styles rendering, buttons switch to system drawing and check boxes to standard drawing
   // before any form applies Styles.
   Application.EnableVisualStyles();
   if( Application.RenderWithVisualStyles )
    {
     Styles.ButtonStyle = FlatStyle.System;
     Styles.CheckStyle = FlatStyle.Standard;
    }
  }

  public static string FilePath
  {
   get { return filePath; }
   // Setting the path also derives the caption title, with or without the extension according to
   // ShowExtension; an empty path clears the title.
   set { fileTitle = Common.IsEmpty(filePath = value) ? null : AppSettings.ShowExtension ? Path.GetFileName(value) : Path.GetFileNameWithoutExtension(value); }
  }
  /// <summary>
  /// The default caption with the file "app.exe.config" gives "- AppSettings - [app.exe.config]".
  /// </summary>
  public static string MainCaption { get { return AppSettings.ProgramCaption + (fileTitle == null ? null : string.Format(AppSettings.FileName_, fileTitle)); } }
  /// <summary>
  /// Strips two extensions, so "C:\x\app.exe.config" gives "app".
  /// </summary>
  public static string MessageName { get { return Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(filePath)); } }

  public static void ShowMenuHelp(string name) { MainForm.StatusText("Help_" + name); }
  public static void ClearMenuHelp(string name) { if( !MainForm.IsToToggle(name) ) MainForm.StatusText(); }

  public static void SetApplicationDirectory()
  {
   Directory.SetCurrentDirectory(Paths.ApplicationPath);
  }

  /// <summary>
  /// The startup order matters: take the command-line file, fix the font mode (possibly relaunching
  /// through the reloader), run the single-instance check, and only then create the main form.
  /// </summary>
  [STAThread]
  public static void Main(string[] args)
  {
   if( args.Length != 0 )
    {
     string fileName = args[0];
     // A relative argument that does not exist from the current folder is retried from the program
     // folder.
     if( !File.Exists(fileName) ) SetApplicationDirectory();
     if( File.Exists(fileName) ) FilePath = Path.GetFullPath(fileName);
    }
   // Without SystemPlus, a default font taller than 13 pixels counts as large fonts; with
   // SystemPlus, the configured value is used as is.
   LargeFonts = AppSettings.SystemPlus ? AppSettings.LargeFonts : (Control.DefaultFont.Height > 13);

   bool haveOpen = (filePath != null);

   string key = ProgramName;
   // A mismatch between the configured and the detected mode triggers at most one relaunch. The
   // registry value under ProgramName marks that a relaunch was already attempted, and if it is
   // set, a message is shown instead.
   if( AppSettings.LargeFonts != LargeFonts )
    {
     if( Common.IsEmpty(InRegistry.GetString(key)) )
      {
       SetApplicationDirectory();
       InRegistry.SetString(key, key);
       if( haveOpen ) InRegistry.SetString("Open", filePath);

       Process.Start("AS_Reloader.exe", ProgramName); // Reload yourself
       return;
      }
     else MessageBox.Show("Assign write access to the program folder", ProgramName);
    }

   // A file handed over through the registry before a relaunch is restored here, and both handoff
   // values are then set to null.
   if( !haveOpen ) filePath = InRegistry.GetString("Open");
   InRegistry.SetString("Open", null);
   InRegistry.SetString(key, null);

   if( !AppSettings.RunMultiple )
    {
     // Another instance is found by the exact caption it would show, so only a window for the same
     // file is brought to the front.
     IntPtr hWnd = FindWindow(null, MainCaption);
     if( hWnd != IntPtr.Zero ){ SetForegroundWindow(hWnd); if( IsIconic(hWnd) ) ShowWindow(hWnd, 9); return; }
    }

   SetApplicationDirectory();

   // A false result ends startup before any window is created.
   if( !MainForm.InitProgram() ) return;

   // Add association:
   if( AppSettings.AssociateIt ) AssociateIt();
   // The program folder is recorded in the registry only when not running from a removable drive.
   if( !AppSettings.InRemovable ) InRegistry.SetString(null, Paths.ApplicationPath);

   Application.ApplicationExit += new EventHandler(ApplicationExit);
   Microsoft.Win32.SystemEvents.SessionEnding += new Microsoft.Win32.SessionEndingEventHandler(SessionEnding);
   Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ThreadException);
   AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);

   Application.Run(MainForm = new MainForm());
  }
  /// <summary>
  /// SessionEnding calls Application.Exit, so a logoff also passes through this handler.
  /// </summary>
  private static void ApplicationExit(object sender, EventArgs ea)
  {
   MainForm.Exit(false);
  }
  private static void SessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs ea)
  {
   Application.Exit();
  }
  /// <summary>
  /// Exceptions on the UI thread are only shown, and the program keeps running.
  /// </summary>
  private static void ThreadException(object sender, System.Threading.ThreadExceptionEventArgs ea)
  {
   MessageBox.Show(ea.Exception.Message, ProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
  }
  /// <summary>
  /// Only terminating or out-of-memory exceptions request an exit; all others are ignored here.
  /// </summary>
  private static void UnhandledException(object sender, UnhandledExceptionEventArgs ea)
  {
   if( ea.IsTerminating || ea.ExceptionObject is OutOfMemoryException ) Application.Exit();
  }

  /// <summary>
  /// Adds or removes an "Open with" verb under the file class of .config to match AssociateIt. The
  /// verb name replaces spaces with underscores, and the command passes the quoted program path
  /// plus "%l" as the file argument.
  /// </summary>
  public static void AssociateIt()
  {
   Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.ClassesRoot; string extension, action;
    string application = "Open with " + Application.ProductName;
   string shellName = (extension = ExtensionName(".config")) + "\\shell\\" + (action = application.Replace(' ', '_'));
   Microsoft.Win32.RegistryKey shellKey = root.OpenSubKey(shellName), commandKey;
   Microsoft.Win32.RegistryKey extensionKey, shellsKey;
   if( AppSettings.AssociateIt && shellKey == null )
    {
     extensionKey = OpenOrCreate(root, extension);
     shellsKey = OpenOrCreate(extensionKey, "shell");
     shellKey = OpenOrCreate(shellsKey, action);
     shellKey.SetValue(null, application);
     commandKey = OpenOrCreate(shellKey, "command");
     commandKey.SetValue(null, "\"" + Paths.FullProgramPath + "\" \"%l\"");

     commandKey.Close();
     shellsKey.Close();
     extensionKey.Close();
    }
   if( !AppSettings.AssociateIt && shellKey != null )
    {
     extensionKey = OpenOrCreate(root, extension);
     shellsKey = OpenOrCreate(extensionKey, "shell");
     shellsKey.DeleteSubKeyTree(action);

     shellsKey.Close();
     extensionKey.Close();
    }

   if( shellKey != null ) shellKey.Close();
  }
  /// <summary>
  /// Opens the subkey writable so values can be set, creating it when missing; the caller must
  /// close the returned key.
  /// </summary>
  private static Microsoft.Win32.RegistryKey OpenOrCreate(Microsoft.Win32.RegistryKey key, string subKey)
  {
   Microsoft.Win32.RegistryKey subkey = key.OpenSubKey(subKey, true);
   return subkey == null ? key.CreateSubKey(subKey) : subkey;
  }
  /// <summary>
  /// Returns the file class that the extension's default value names. When there is none, it writes
  /// one built from the extension, so ".config" becomes "configfile". The extension key itself is
  /// created if absent.
  /// </summary>
  private static string ExtensionName(string extension)
  {
   if( extension[0] != '.' ) extension = '.' + extension;

   Microsoft.Win32.RegistryKey extensionKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(extension);
   string baseSubkey = (string)extensionKey.GetValue(null);
   if( Common.IsEmpty(baseSubkey) )
    {
     baseSubkey = extension.Substring(1) + "file";
     extensionKey.SetValue(null, baseSubkey);
    }
   extensionKey.Close();

   return baseSubkey;
  }

  /// <summary>
  /// Quotes the path so that spaces survive; start failures are ignored.
  /// </summary>
  public static void OpenProcess(string path) { try{ Process.Start("\"" + path + "\""); }catch{} }

  /// <summary>
  /// Adds "mailto:" when the mail link lacks it, and appends a fixed subject.
  /// </summary>
  public static void MailIn() { string ml = GetItem(1) + "?subject=AppSettings"; OpenProcess(ml.StartsWith("mailto:") ? ml : "mailto:" + ml); }
  /// <summary>
  /// Only French and Russian are passed on, and every other language becomes English. Query
  /// parameters are added only after a successful download this run; kind 0 sends the program name
  /// and any other kind sends Registration.
  /// </summary>
  public static void ForInSite(int kind)
  {
   string str = GetItem(0);
   if( string.IsNullOrEmpty(str) ) MessageBox.Show("So... Site is closed", ProgramName);
   else{ string lang = Strings.Language; if( lang != "French" && lang != "Russian" ) lang = "English";
         OpenProcess(links == null ? str : string.Format(str + "?Lang={0}&Name={1}", lang, kind == 0 ? ProgramName : "Registration")); }
  }
  /// <summary>
  /// A failed download leaves links null, so the next call tries again while the stored config
  /// links stay in use. The first line replaces SiteLink only if it is an absolute http or https
  /// address, and the second line replaces MailLink.
  /// </summary>
  private static string GetItem(int kind)
  {
   Config configuration = MainForm.config;
   if( links == null ) // Download again
    {
     try{
         System.Net.WebClient wc = new System.Net.WebClient();
         System.Text.Encoding code = System.Text.Encoding.GetEncoding(1251);
         byte[] bytes = code.GetBytes("—‹‹ЏЊЕРР›ђњЊС\u0098ђђ\u0098“љСњђ’РЉњАћЉ‹—ЉЊљЌВПЩљ‡ЏђЌ‹В›ђ€‘“ђћ›Щ–›ВПЅЗПЖ”ОЋЖ–·И“љ•µП±єО±љє‹¬««ѕ");
         // Every byte is flipped with 0xFF, and the result, read in code page 1251, is the address
         // passed to DownloadString.
         for( int pos = 0; pos < bytes.Length; ++pos ) bytes[pos] ^= 0xFF;
         string source = wc.DownloadString(code.GetString(bytes));
         if( !string.IsNullOrEmpty(source) )
          {
           // Splitting on "\n" alone leaves any carriage returns in place, and Trim below removes
           // them.
           links = source.Split("\n".ToCharArray());
           string site = links[0].Trim();
           if( IsWebLink(site) ) configuration.SiteLink = site;
           if( links.Length > 1 ) configuration.MailLink = links[1].Trim();
          }
        } catch{}
    }
   return kind == 0 ? configuration.SiteLink : configuration.MailLink;
  }
  private static bool IsWebLink(string link)
  {
   Uri uri;
   return Uri.TryCreate(link, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
  }
 }

 static class Styles
 {
  public static FlatStyle
   CheckStyle = FlatStyle.Flat,
   ButtonStyle = FlatStyle.Popup,
   GroupStyle = FlatStyle.Standard;

  /// <summary>
  /// Recurses into child controls first, so every descendant is styled. Only Button, CheckBox and
  /// GroupBox change, using the current Styles fields, which Program's static constructor may
  /// already have switched.
  /// </summary>
  public static void ApplyStyles(Control control)
  {
   foreach( Control child in control.Controls ) ApplyStyles(child);

   Button button = control as Button; if( button != null ){ button.FlatStyle = ButtonStyle; return; }
   CheckBox check = control as CheckBox; if( check != null ){ check.FlatStyle = CheckStyle; return; }
   GroupBox group = control as GroupBox; if( group != null ){ group.FlatStyle = GroupStyle; return; }
  }
 }
