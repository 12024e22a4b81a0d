/*
 * Stores and applies the program's settings. ConfigFile writes an object's fields to a binary file
 * after a leading version byte, and reads them back only when that byte is compatible. ConfigBase
 * declares per-instance option fields with their defaults. AppConfig keeps static counterparts of
 * these options, many of them as light/dark pairs chosen through BlackMode. It derives background,
 * text and line colors from the Windows colorization value and from cached texture bitmaps, and it
 * reads or writes options by name through reflection over inType. Converters turns strings into
 * numbers, dates and colors, trying several fallbacks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using System.Collections;

using System.Collections.Specialized;
using System.Configuration;

using System.Globalization;
using System.Runtime.InteropServices;

using System.Text;

using System.Security;
using System.Security.Cryptography;

using System.Resources;


using System.IO;

using system = System;


  #region ConfigFile

  /// <summary><para>Represents a class for storing a configuration of an application in the hidden file.</para>
  /// <para>Этот класс предназначен для хранения настроек программы в скрытом файле</para></summary>
  [StructLayout(LayoutKind.Sequential)]
  public abstract class ConfigFile
  {
    /// <summary>
    /// configVersion is the layout version this build writes; readedVersion is the byte found at
    /// the start of the last loaded file, which Partly and ToLoad compare against it.
    /// </summary>
    protected byte configVersion, readedVersion;
    /// <summary>
    /// Changed is stamped whenever list contents move or a load finishes; Loaded is set equal to it
    /// after a save or load, so the two times mark the last synchronised state.
    /// </summary>
    internal DateTime Changed, Loaded;

    protected ConfigFile()
    {
    }

    /// <summary>
    /// Rewrites each path in place through Paths.Correct, passing the load flag so paths can be
    /// adapted for loading or for saving.
    /// </summary>
    public static void Correct(string[] paths, bool load)
    {
      for (int i = 0; i < paths.Length; i++)
          paths[i] = Paths.Correct(paths[i], load);
    }

    /// <summary>
    /// Call order matters: Correct(false) prepares fields for writing, the version byte is written
    /// first, and Reflected.WriteFields writes the fields after it. Load reads the data back in
    /// that same order.
    /// </summary>
    public void Save(string filePath)
    {
      Correct(false);
      TypeWriter tw = null;
      // Any failure while writing is swallowed, so a partial or missing file is possible and no
      // error reaches the caller.
      try
      {
        tw = new TypeWriter(filePath);
        tw.Write(configVersion);
        Reflected.WriteFields(this, tw);
      }
      catch
      {
      }

      // Runs whether or not writing failed; tw is still null if the TypeWriter constructor threw.
      Common.Dispose(tw);
      Loaded = Changed;
      // The Correct(true) pass restores values for use after saving. It is skipped while the
      // program is closing, because the object will not be used again.
      if (!Program.IsClosing)
          Correct(true);
    }

    /// <summary>
    /// Returns true only when the file exists, its version byte passes ToLoad, and the
    /// Correct(true) override accepts the result. Read errors are swallowed, so fields keep
    /// whatever values they had reached.
    /// </summary>
    public bool Load(string filePath)
    {
      bool toLoad = false;
      if (File.Exists(filePath))
      {
        TypeReader tr = null;
        try
        {
          tr = new TypeReader(filePath);
          readedVersion = tr.ReadByte();
          // Assignment inside the condition: toLoad keeps the compatibility result so it can be
          // returned later.
          if (toLoad = ToLoad)
          {
            // Passes the InheritanceAttribute type to Reflected when the file is older than
            // configVersion, so the reader is told to handle only part of the fields. Otherwise it
            // passes null.
            Reflected.Partly = Partly ? typeof(InheritanceAttribute) : null;
            Reflected.ReadFields(this, tr);
          }
        }
        catch
        {
        }
        Common.Dispose(tr);
      }
      // Both stamps are set even when the file was missing or unreadable, so a fresh configuration
      // counts as unchanged.
      Loaded = Changed = DateTime.Now;
      // Correct(true) runs in every case, including a missing file, so an override can fill in
      // defaults before the result is decided.
      return Correct(true) ? toLoad : false;
    }

    /// <summary><para>Gets a value indicating whether to read only those data that are already saved in the file or to insert the missing fields with new default values.</para>
    /// <para>Получает значение, указывающее, читать ли только те данные, которые уже сохранены в файле или вставлять пропущенные поля с новыми значениями по умолчанию.</para></summary>
    [Browsable(false)]
    public virtual bool Partly
    {get {return readedVersion < configVersion;}}

    /// <summary>
    /// The high nibble of the version byte must match exactly. The low nibble must either match or
    /// be older than the current one. Example: with configVersion 0x12, a file byte of 0x12 loads
    /// fully and 0x11 loads partly, while 0x13 and 0x22 are not loaded at all.
    /// </summary>
    [Browsable(false)]
    private bool ToLoad
    {
      get
      {
        byte configure = configVersion, readed = readedVersion;
        return(readed & 0xf0) == (configure & 0xf0) && ((readed & 0xf) == (configure & 0xf) || Partly);
      }
    }

    #region Overridables

    /// <summary>
    /// Hook called with false before a save and with true after a load or save. Returning false
    /// from the load call makes Load report failure. The default accepts everything.
    /// </summary>
    protected virtual bool Correct(bool load)
    {return true;}

    /// <summary>
    /// Overwrites every element with empty and leaves the count unchanged. Nothing happens when
    /// Common.IsEmpty reports the list as empty.
    /// </summary>
    public static void EmptyArray(IList items, object empty)
    {
      if (!Common.IsEmpty(items))
          for (int i = 0; i < items.Count; i++)
              items[i] = empty;
    }

    /// <summary>
    /// Blanks every element of a string array with an empty string.
    /// </summary>
    public static void EmptyArray(string[] array)
    {
      EmptyArray(array, "");
    }

    /// <summary>
    /// Removes the element at index by shifting later elements one step left and putting empty in
    /// the freed last slot. The list keeps its length. Example: [a,b,c,d] with index 1 becomes
    /// [a,c,d,empty]. The list must have at least one element.
    /// </summary>
    protected void FromItemList(IList items, int index, object empty)
    {
      int count = items.Count - 1;
      for (int i = index; i < count; i++)
          items[i] = items[i + 1];

      Changed = DateTime.Now;
      items[count] = empty;
    }

    /// <summary>
    /// Inserts item at index by shifting elements one step right, so the last element falls off and
    /// the length stays fixed. Example: [a,b,c,d] with index 1 and x becomes [a,x,b,c].
    /// </summary>
    protected void IntoItemList(IList items, int index, object item)
    {
      for (int i = items.Count - 1; i > index; i--)
          items[i] = items[i - 1];

      Changed = DateTime.Now;
      items[index] = item;
    }

    #endregion
  }

  #endregion
  #region ConfigBase

  /// <summary><para>Represents a class for reading and saving a program configuration in a file that is the heir to the ConfigFile class</para>
  /// <para>Этот класс предназначен для последующего наследования классом, записывающим и сохраняющим данные о настройках программы в файле</para></summary>
  [StructLayout(LayoutKind.Sequential)]
  public abstract class ConfigBase : ConfigFile
  {
    /// <summary>
    /// Instance copies of the options that AppConfig also holds as static fields with the same
    /// names. Most options come in Light/Black pairs that the BlackMode flag selects between.
    /// </summary>
    public bool SaveExceptions = true;
    public bool ShowExceptions;
    public bool Languages;
    public bool OwnBrowser;
    public bool BrowserPath;
    public bool BalloonTips;
    public bool InCopyMode, InEditMode;

    public bool NewLegends = true, LargeTools = true;
    public bool ControlTips = true, TipInactive = true;
    public bool OwnInfoForm = true, CutByDelete;
    public bool ToMainForm = true, CenterForms = true;
    public bool AlignInClient = true, DefaultInput = true;
    public bool ColoredInput = true;
    public bool ExcludeInfos = true, LanguageSet = true;

    public bool BoxLanguage = true, FromContent = true;
    public bool LanguageTip = true, SaveDefault;
    public bool BlackMode, BlackMain, SystemBack, InEachForm;
    public bool WhiteCorner, GradientSet = true;
    public bool LightLeftUp = true, ActiveColor = true;
    public bool FromPhotos = true;
    public bool CommonLight = true, CommonBlack = true;
    public bool ChosenLight, ChosenBlack;
    public bool ChangeLight, ChangeBlack;
    public bool InRightLight, InRightBlack;
    public bool DrawTopLine, BlackTexture;
    public bool LightTexture;
    public bool TColorLight = true;
    public bool TColorBlack = true;
    public bool MenuItems = true, LightMenu = true;
    public bool BlackMenu = true;
    public bool LightEmpty = true;
    public bool BlackEmpty = true;
    public bool LightItems = true, DarkItems;
    public bool SystemFont;

    /// <summary>
    /// Numeric defaults match those in AppConfig, whose TestForValues clamps its own copies. For
    /// example, Brightness is kept within 60 to 180 and LightGrad within -95 to 95.
    /// </summary>
    public int MaxButtonWidth = 120, Brightness = 120, WhiteTexts = 90;
    public int WhiteLists = 170, BrightBlack = 50, GrayInBlack = 50;
    public int BrightLight = 50, GrayInLight = 50, MenuLight;
    public int MenuBlack = 20, LightGrad = 90, BlackGrad = -60;
    public int ItemHeight;

    public Color ColorLight = Color.Gainsboro;
    public Color ColorBlack = Color.DimGray;
    public Color LightColor = Color.Gainsboro;
    public Color BlackColor = Color.DimGray;
    public Color LightCham = Color.Gainsboro;
    public Color LightCham_ = Color.Gainsboro;
    public Color BlackCham = Color.DarkOliveGreen;
    public Color BlackCham_ = Color.DimGray;
    public Color ForPattern = Color.Gray;
    public Color IfCapsLock = Color.WhiteSmoke;
    public Color ForLinesColor = SystemColors.ControlDark;
    public Color ForSingleLine = SystemColors.ControlDark;

    public string Language, DontRemove;
    public string WebBrowser, BlackTextures, LightTextures;
    /// <summary>
    /// Holds 36 slots that all start as Color.Empty, the default value of the struct.
    /// </summary>
    public Color[] CommonColors = new Color[36];
    /// <summary>
    /// Six default pale colors, one slot per entry.
    /// </summary>
    public Color[] InputColors = new Color[]{Color.SeaShell, Color.Azure,
              Color.Honeydew, Color.Ivory, Color.Snow, Color.GhostWhite};

    protected ConfigBase()
    {
    }
  }

  #endregion
  #region AppConfig

  /// <summary><para>Represents a class for reading and saving a program configuration in a file.</para>
  /// <para>Этот класс предназначен для чтения и сохранения в файле данных настроек программы.</para></summary>
  public class AppConfig
  {
    /// <summary>
    /// Type whose static fields and properties GetData, SetData, SetItem and GetDataType resolve by
    /// name. It must be assigned before any of those calls.
    /// </summary>
    protected static Type inType;
    /// <summary>
    /// Bitmaps already loaded, keyed by texture set name plus image name, or by the set name alone
    /// for a single-file set.
    /// </summary>
    private static ListDictionary images = new ListDictionary();
    /// <summary>
    /// Average color of each cached bitmap, under the same key as in images.
    /// </summary>
    private static ListDictionary colors = new ListDictionary();
    /// <summary>
    /// Hue-adjusted base color derived from a texture, keyed by TextureName, so each set keeps
    /// separate light and dark entries.
    /// </summary>
    private static ListDictionary inMode = new ListDictionary();

    /// <summary>
    /// Text settings from the application config file, read by GetItem.
    /// </summary>
    protected static NameValueCollection items
      = ConfigurationManager.AppSettings;

    public static DataIn SaveInFolder = DataIn.AppData;
    public static bool AutoDetect = true;
    public static bool ApplyValues = true;
    public static bool SaveExceptions = true;
    public static bool NewLegends = true, LargeTools = true;
    public static bool ControlTips = true, TipInactive = true;
    public static bool ToMainForm = true, OwnInfoForm = true;
    public static bool CenterForms = true, AlignInClient = true;
    public static bool DefaultInput = true;
    public static bool ColoredInput = true, ExcludeInfos = true;
    public static bool LanguageSet = true, BoxLanguage = true;
    public static bool FromContent = true, LanguageTip = true;
    public static bool GradientSet = true, LightLeftUp = true;
    public static bool ActiveColor = true, FromPhotos = true;
    public static bool CommonLight = true, CommonBlack = true;
    public static bool TColorLight = true, TColorBlack = true;
    public static bool LightMenu = true, BlackMenu = true;
    public static bool LightItems = true,  LightEmpty = true;
    public static bool BlackEmpty = true, MenuItems = true;
    public static bool ForNumLock;
    /// <summary>
    /// True only when ForNumLock is set and Num Lock is currently off.
    /// </summary>
    public static bool NotNumLock
    {get {return ForNumLock && !Console.NumberLock;}}
    public static bool LargeFonts, AutoScaled, SystemPlus;
    public static bool UnlockSize, SizeByKeys, InRemovable;
    public static bool RunMultiple, ShowExceptions, Languages;
    public static bool OwnBrowser, BrowserPath, CutByDelete;
    public static bool BalloonTips, InCopyMode, InEditMode;
    public static bool LookInNetwork, WatchNetDisks, ExtendFolders;
    public static string DontOpenDisks, DontRemove, WebBrowser;

    public static bool SaveDefault, BlackMode, BlackMain, SystemBack;
    public static bool InEachForm, WhiteCorner;
    public static int KeepWatching = 7, MaxButtonWidth = 120;
    public static int Brightness = 120, WhiteTexts = 90;
    public static int WhiteLists = 170, BrightBlack = 50, BrightLight = 50;
    public static int GrayInBlack = 50, GrayInLight = 50;
    public static int MenuBlack = 20, LightGrad = 90, BlackGrad = -60;
    /// <summary>
    /// FormColor lightened through Colors.GetRelColor by 98 when WhiteCorner is set, otherwise by
    /// 80.
    /// </summary>
    public static Color GradColor {get {return GetWColor(FormColor, WhiteCorner);}}

    public static Color ColorBlack = Color.DimGray;
    public static Color ColorLight = Color.Gainsboro, LightColor = Color.Gainsboro;
    public static Color BlackColor = Color.DimGray;
    public static Color LightCham = Color.Gainsboro, LightCham_ = Color.Gainsboro;
    public static Color BlackCham = Color.DarkOliveGreen;
    public static Color BlackCham_ = Color.DimGray;
    public static Color ForPattern = Color.Gray, IfCapsLock = Color.WhiteSmoke;
    public static Color ForLinesColor = SystemColors.ControlDark;
    public static Color ForSingleLine = SystemColors.ControlDark;
    public static bool ChangeLight, ChangeBlack, ChosenLight, ChosenBlack;
    public static bool InRightLight, InRightBlack, DrawTopLine;
    public static string BlackTextures, LightTextures;
    public static bool LightTexture, BlackTexture, DarkItems;
    public static bool SystemFont;
    public static int MenuLight;
    public static int ItemHeight;

    /// <summary>
    /// Unboxing throws if TextureName has no entry in inMode, so check HasInMode before reading it.
    /// </summary>
    public static System.Drawing.Color ModeColor
    {get {return (Color)inMode[TextureName];}}
    public static bool HasInMode {get {return inMode.Contains(TextureName);}}

    public static Color FormColor {get {return GetUsedColor(true);}}
    public static Color BaseColor {get {return GetUsedColor(false);}}

    /// <summary>
    /// Decision order: if SetCommon is off, the system color is used. A texture-derived ModeColor
    /// wins when the texture, FromTexture and a cached entry are all present. Otherwise the
    /// chameleon color is used, unless form is true and InRightPane is set. After that comes the
    /// chosen CBaseColor, or failing that the system color.
    /// </summary>
    public static Color GetUsedColor(bool form)
    {
      if (SetCommon)
      {
        if (!BackTexture || !FromTexture || !HasInMode)
            return Chameleon && (!form || !InRightPane) ?
                   ChamColor_ : (SetChosen ? CBaseColor : SystemColor);
        return ModeColor;
      }
      return SystemColor;
    }

    #region Colors

    /// <summary>
    /// The properties in this region share one pattern: reading and writing go to the Black field
    /// while BlackMode is set, and to the Light field otherwise, so callers never pick the mode
    /// themselves.
    /// </summary>
    public static bool SetCommon
    {
      get {return BlackMode ? CommonBlack : CommonLight;}
      set
      {
        if (BlackMode)
            CommonBlack = value;
        else
            CommonLight = value;
      }
    }

    public static bool SetChosen
    {
      get {return BlackMode ? ChosenBlack : ChosenLight;}
      set
      {
        if (BlackMode)
            ChosenBlack = value;
        else
            ChosenLight = value;
      }
    }

    public static bool Chameleon
    {
      get {return BlackMode ? ChangeBlack : ChangeLight;}
      set
      {
        if (BlackMode)
            ChangeBlack = value;
        else
            ChangeLight = value;
      }
    }

    public static bool SameColor
    {
      get {return BlackMode ? BlackMenu : LightMenu;}
      set
      {
        if (BlackMode)
            BlackMenu = value;
        else
            LightMenu = value;
      }
    }

    public static bool GradItems
    {
      get {return BlackMode ? DarkItems : LightItems;}
      set
      {
        if (BlackMode)
            DarkItems = value;
        else
            LightItems = value;
      }
    }

    public static bool InRightPane
    {
      get {return BlackMode ? InRightBlack : InRightLight;}
      set
      {
        if (BlackMode)
            InRightBlack = value;
        else
            InRightLight = value;
      }
    }

    public static Color CBaseColor
    {
      get {return BlackMode ? BlackColor : LightColor;}
      set
      {
        if (BlackMode)
            BlackColor = value;
        else
            LightColor = value;
      }
    }

    public static Color MenuColor
    {
      get {return BlackMode ? ColorBlack : ColorLight;}
      set
      {
        if (BlackMode)
            ColorBlack = value;
        else
            ColorLight = value;
      }
    }

    public static Color ChamColor
    {
      get {return BlackMode ? BlackCham : LightCham;}
      set
      {
        if (BlackMode)
            BlackCham = value;
        else
            LightCham = value;
      }
    }

    public static Color ChamColor_
    {
      get {return BlackMode ? BlackCham_ : LightCham_;}
      set
      {
        if (BlackMode)
            BlackCham_ = value;
        else
            LightCham_ = value;
      }
    }

    /// <summary>
    /// Holds the mode's variant of the color that SetSystemColors last derived from the Windows
    /// colorization value.
    /// </summary>
    public static Color SystemColor {get {return BlackMode ? SystemBlack : SystemLight;}}

    /// <summary>
    /// The last raw colorization color seen, used to detect a change between calls.
    /// </summary>
    private static Color sysColor;
    public static Color SystemLight, SystemBlack;

    /// <summary>
    /// Reads the DWM ColorizationColor DWORD from the current user's registry and forces it opaque.
    /// It falls back to the active caption color when the value is absent. SystemLight and
    /// SystemBlack are recomputed only when the color differs from the previous one, and
    /// Colors.Equals is given 2 as its third argument. Returns whether a change occurred.
    /// </summary>
    public static bool SetSystemColors(bool forAll)
    {
      string path = Path.Combine(InRegistry.GetRegistryPath("Microsoft",
                                 "Windows"), "DWM");
      object value = InRegistry.GetKeyValue(Microsoft.Win32.Registry.CurrentUser,
                                            path, "ColorizationColor");
      Color color = (value != null) ? Color.FromArgb(255, Color.FromArgb((int)value)) :
                                                                   Color.Empty;
      if (color.IsEmpty) color = SystemColors.ActiveCaption;
      bool changed = !Colors.Equals(color, sysColor, 2);
      // Resets the hue state in Colors for the current mode. forAll forces this reset even when
      // the colorization color is unchanged.
      if (changed || forAll)
          Colors.SetHueValues(ChamColor, BlackMode);
      if (changed)
      {
        SystemLight = GetHueColor(color, false);
        SystemBlack = GetHueColor(color, true);
        sysColor = color;
      }
      return changed;
    }

    /// <summary>
    /// Colors keeps hue settings as shared state. When the requested mode differs from BlackMode,
    /// the other mode's chameleon color is loaded before computing, then the current mode's
    /// settings are restored, so later calls are unaffected.
    /// </summary>
    public static Color GetHueColor(Color color, bool dark)
    {
      bool changed = (dark != BlackMode);
      if (changed)
          Colors.SetHueValues(dark ? BlackCham : LightCham, dark);
      Color theColor = Colors.GetHueColor(color, dark);
      if (changed)
          Colors.SetHueValues(ChamColor, BlackMode);
      return theColor;
    }

    public static Color GetBColor(Color color)
    {
      // Darker variant of a color, shifted by -70 through Colors.GetRelColor.
      return Colors.GetRelColor(color, -70);
    }

    public static Color GetWColor(Color color, bool white)
    {
      return Colors.GetRelColor(color, white ? 98 : 80);
    }
    #endregion
    #region Textures

    public static bool BackTexture
    {
      get {return BlackMode ? BlackTexture : LightTexture;}
      set
      {
        if (BlackMode)
            BlackTexture = value;
        else
            LightTexture = value;
      }
    }

    public static bool FromTexture
    {
      get {return BlackMode ? TColorBlack : TColorLight;}
      set
      {
        if (BlackMode)
            TColorBlack = value;
        else
            TColorLight = value;
      }
    }

    public static string TexturesSet
    {
      get {return BlackMode ? BlackTextures : LightTextures;}
      set
      {
        if (BlackMode)
            BlackTextures = value;
        else
            LightTextures = value;
      }
    }

    /// <summary>
    /// Adds the mode letter to the set name, so a set named Default is stored as DefaultB in black
    /// mode and as DefaultL otherwise.
    /// </summary>
    public static string TextureName {get {return TexturesSet + (BlackMode ? 'B' : 'L');}}
    /// <summary>
    /// Average color of the bitmap most recently returned by GetTexture. Unboxing throws if no
    /// texture has been loaded yet.
    /// </summary>
    public static Color LastKeyColor {get {return (Color)colors[key];}}
    public static bool DrawTextured
    {get {return BackTexture && Common.GetItem(images, key) != null;}}

    /// <summary>
    /// Cache key of the last bitmap that GetTexture returned.
    /// </summary>
    private static string key;
    /// <summary>
    /// Approximate color of the last area painted by PaintBack, used to choose contrasting text and
    /// line colors.
    /// </summary>
    private static Color lastColor;
    /// <summary>
    /// Black text unless Colors.IsBlackness judges the painted background dark, in which case the
    /// text is white.
    /// </summary>
    public static Color ForTextColor
    {get {return (!Colors.IsBlackness(lastColor)) ? Color.Black : Color.White;}}

    public static Color ForLineColor
    {
      // Shifts the background color by 30 on a dark background and by -30 on a light one, so lines
      // stand out in either case.
      get {return Colors.GetRelColor(lastColor, Colors.IsBlackness(lastColor) ? 30 : -30);}
    }

    public static void SetForeColor(Control control)
    {
      Color color = ForTextColor;
      // Assigns the color only when it differs from the current one.
      if (control.ForeColor != color)
          control.ForeColor = color;
    }

    /// <summary>
    /// Wraps the texture bitmap in a brush that tiles with mirroring on both axes. Returns null
    /// when no bitmap is found. The caller owns the brush and must dispose it, as PaintBack does.
    /// </summary>
    public static Brush GetTexture(string name)
    {
      Bitmap bitmap = GetTexture(name, false);
      TextureBrush brush = null;
      if (bitmap != null)
      {
        brush = new TextureBrush(bitmap);
        brush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
      }
      return brush;
    }

    /// <summary>
    /// Looks in the images cache first. If the set name is not one of the texture folders, the set
    /// is treated as a single image cached under the set name. Otherwise the method tries name plus
    /// each extension in Local.Ikons within the set's folder. If no file exists, it retries once
    /// with same set, which loads BackA instead. That fallback image is cached under the originally
    /// requested key.
    /// </summary>
    public static Bitmap GetTexture(string name, bool same)
    {
      string folderName = TexturesSet;
      string texture = folderName + name;
      Bitmap bitmap = (Bitmap)Common.GetItem(images, texture);
      if (bitmap == null)
      {
        string path = null;
        Textures theTextures = Textures.GetTextures(false);
        bool contains = Common.HasIn(theTextures.folderNames, folderName);
        if (!contains)
        {
          // Rekeys to the set name alone, so every image name in a single-file set resolves to the
          // same bitmap.
          bitmap = (Bitmap)Common.GetItem(images, texture = folderName);
          if (bitmap == null)
              path = theTextures.GetFilePath(folderName);
        }
        else
        {
          if (same)
              name = "BackA";
          string folder = theTextures.GetFolderPath(folderName);
          foreach (string ikon in Local.Ikons)
          {
            path = Path.Combine(folder, name + ikon);
            if (File.Exists(path))
                break;
          }
        }

        if (bitmap == null)
        {
          if (File.Exists(path))
          {
            images[texture] = bitmap = new Bitmap(path);
            // Stores the average color next to the bitmap, so LastKeyColor and SetFromTexture can
            // use it without scanning pixels again.
            colors[texture] = Colors.AverageColor(bitmap);
          }
          else if (contains && !same)
              return GetTexture(name, true);
        }
      }
      if (bitmap != null)
      {
        // Records the key for LastKeyColor and DrawTextured, then updates the mode color from this
        // texture.
        key = texture;
        SetFromTexture(name);
      }
      return bitmap;
    }

    /// <summary>
    /// An empty name clears both caches and forces a collection. A null name derives the mode color
    /// from the first cached image among BackA, MainF and MainT, and copies it into CBaseColor. One
    /// of those three names uses the last loaded texture's average color. Other names change
    /// nothing, and nothing happens while BackTexture is off.
    /// </summary>
    public static void SetFromTexture(string name)
    {
      if (name == "")
      {
        inMode.Clear();
        images.Clear();
        GC.Collect();
        return;
      }

      if (BackTexture)
      {
        string folderName = TexturesSet;
        string[] names = {"BackA", "MainF", "MainT"};
        // Computes the entry only once per TextureName, so the first qualifying texture decides
        // the mode color until the cache is cleared.
        if (!HasInMode && (name == null || Common.HasIn(names, name)))
        {
          Color color = Color.Empty;
          if (name == null)
          {
            foreach (string item in names)
            {
              object value = Common.GetItem(colors, folderName + item);
              if (value != null)
              {
                color = (Color)value;
                break;
              }
            }
          }
          else
              color = LastKeyColor;
          if (!color.IsEmpty)
              inMode[TextureName] = GetHueColor(color, BlackMode);
        }
        if (name == null && HasInMode)
            CBaseColor = ModeColor;
      }
    }

    /// <summary>
    /// Fills rect with a texture, a gradient or a solid color, and records an approximate
    /// lastColor. For a gradient, lastColor is the channel midpoint: (200,100,0) and (100,50,0)
    /// give (150,75,0).
    /// </summary>
    public static void PaintBack(PaintEventArgs ea, Rectangle rect, Color color1, Color color2,
                                 System.Drawing.Drawing2D.LinearGradientMode mode,
                                 bool gradient, string name, bool state)
    {
      if (Common.IsEmpty(rect)) return;
      // A texture is requested only when BackTexture differs from state. If none is found, the
      // gradient or solid fill is used instead.
      Brush brush = (BackTexture != state) ? GetTexture(name) : null;
      if (brush != null)
          lastColor = LastKeyColor;
      else if (gradient)
      {
        brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, color1,
                              color2, mode);
        lastColor = Color.FromArgb((color1.R + color2.R) / 2,
                     (color1.G + color2.G) / 2, (color1.B + color2.B) / 2);
      }
      else
      {
        brush = new SolidBrush(color1);
        lastColor = color1;
      }
      ea.Graphics.FillRectangle(brush, rect);
      brush.Dispose();
    }
    #endregion
    #region Items

    /// <summary>
    /// Reads a static member of inType by name.
    /// </summary>
    public static object GetData(string name)
    {return Reflected.GetDataValue(inType, name);}

    public static bool GetBoolean(string name)
    {return Common.GetBoolean(GetData(name));}

    /// <summary>
    /// Has an effect only on Boolean members, because SetBoolean ignores every other type.
    /// </summary>
    public static void ToggleData(string name)
    {SetBoolean(name, !GetBoolean(name));}

    public static void SetBoolean(string name, bool data)
    {
      if (GetDataType(name) == "Boolean")
          SetData(name, data);
    }

    /// <summary>
    /// Returns the type name of the named field, or of the named property when no field matches.
    /// Returns null when neither exists.
    /// </summary>
    public static string GetDataType(string name)
    {
      System.Reflection.FieldInfo info = Reflected.GetFieldInfo(inType, name);
      if (info != null)
          return info.FieldType.Name;
      System.Reflection.PropertyInfo p = Reflected.GetPropertyInfo(inType, name);
      return (p != null) ? p.PropertyType.Name : null;
    }

    public static NamedCallback HasChanged;
    /// <summary>
    /// Writes only when the member exists and the new value differs from the current one, so
    /// HasChanged is raised only for real changes.
    /// </summary>
    public static void SetData(string name, object data)
    {
      if (GetDataType(name) != null && !Common.TheSame(GetData(name), data))
      {
        Reflected.SetDataValue(inType, name, data);
        Common.Callback(HasChanged, name);
      }
    }

    /// <summary>
    /// Converts text by the field's type: enums case-insensitively, then Boolean, Color, Single and
    /// Int32. Any other type receives the raw string. The field must be static, since the value is
    /// set on null. Parse or assignment errors return false. Unparsable colors and integers become
    /// Color.Empty and 0 rather than failing.
    /// </summary>
    protected static bool SetItem(System.Reflection.FieldInfo fieldInfo, string item)
    {
      if (fieldInfo != null && item != null)
      {
        try
        {
          object value = item;
          Type type = fieldInfo.FieldType;
          if (type.IsEnum)
              value = Enum.Parse(type, item, true);

          switch (type.Name)
          {
            case ("Boolean") : value = Boolean.Parse(item);
            break; case ("Color")   : value = Converters.ParseColor(item);
            break; case ("Single")  : value = Converters.ParseSingle(item);
            break; case ("Int32")   : value = Converters.ParseInt32(item);
            break;
          }

          if (value != null)
          {
            fieldInfo.SetValue(null, value);
            return true;
          }
        }
        catch
        {
        }
      }
      return false;
    }

    public static string GetItem(string name)
    {return items[name];}

    /// <summary>
    /// After a successful write, every range is clamped and the change is announced. A failed write
    /// returns false and raises nothing.
    /// </summary>
    public static bool SetItem(string name, string item)
    {
      if (!SetItem(Reflected.GetFieldInfo(inType, name), item))
          return false;
      TestForValues();
      Common.Callback(HasChanged, name);
      return true;
    }

    public static EventCallback TestValues;
    /// <summary>
    /// Pulls the numeric options back into their allowed ranges, gives either texture set the name
    /// Default when it is empty, and then invokes the TestValues callback for further checks.
    /// </summary>
    public static void TestForValues()
    {
      InMinMaxValue(ref MenuBlack, -90, 90);
      InMinMaxValue(ref MenuLight, -90, 90);
      InMinMaxValue(ref LightGrad, -95, 95);
      InMinMaxValue(ref BlackGrad, -95, 95);
      InMinMaxValue(ref BrightBlack, 10, 90);
      InMinMaxValue(ref GrayInBlack, 10, 90);
      InMinMaxValue(ref BrightLight, 10, 90);
      InMinMaxValue(ref GrayInLight, 10, 90);
      InMinMaxValue(ref WhiteTexts, 30, 160);
      InMinMaxValue(ref Brightness, 60, 180);
      InMinMaxValue(ref WhiteLists, 120, 220);

      BlackTextures = Common.IfEmpty(BlackTextures, "Default");
      LightTextures = Common.IfEmpty(LightTextures, "Default");

      Common.Callback(TestValues);
    }

    public static void InMinMaxValue(ref int data, int minValue, int maxValue)
    {
      InMinMaxValue(ref data, minValue, maxValue, true);
    }

    /// <summary>
    /// When zero is false, a value of 0 is left alone as unset. Example: with range 10 to 90, a
    /// value of 0 stays 0 when zero is false but becomes 10 when zero is true, and 95 becomes 90 in
    /// both cases.
    /// </summary>
    public static void InMinMaxValue(ref int data, int minValue,
                                     int maxValue, bool zero)
    {
      if (zero || data != 0)
      {
        if (data < minValue) data = minValue;
        if (data > maxValue) data = maxValue;
      }
    }

    public static void SetFont(Control control)
    {
      // Uses a smaller size of 8.25 when Program.LargeFonts is set, and 9 otherwise.
      control.Font = Fonts.GetFont("DialogFont", "Arial",
                                    Program.LargeFonts ? 8.25f : 9.0f);
    }
    #endregion
  }
  #endregion
  #region Converters

  public static class Converters
  {
    /// <summary>
    /// Converts through the string's IConvertible implementation with the given culture. Any
    /// failure returns null.
    /// </summary>
    public static object ConvertFrom(IFormatProvider format, Type type, string data)
    {
      try
      {
        return ((IConvertible)data).ToType(type, format);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Strings come back unchanged, even when empty. For other types, empty text gives null and
    /// colors use ParseColor. Otherwise the current culture, current UI culture, invariant culture
    /// and installed UI culture are tried in that order, and the first successful parse wins.
    /// </summary>
    public static object ConvertFrom(Type type, string data)
    {
      if (type == typeof(string))
          return data;
      if (Common.IsEmpty(data))
          return null;
      if (type == typeof(Color))
          return ParseColor(data);
      object value = ConvertFrom(CultureInfo.CurrentCulture, type, data);
      if (value == null) value = ConvertFrom(CultureInfo.CurrentUICulture, type, data);
      if (value == null) value = ConvertFrom(CultureInfo.InvariantCulture, type, data);
      if (value == null) value = ConvertFrom(CultureInfo.InstalledUICulture, type, data);
      return value;
    }

    /// <summary>
    /// Falls back to DateTime.TryParse, which leaves DateTime.MinValue when the text cannot be
    /// parsed.
    /// </summary>
    public static DateTime ParseDate(string data)
    {
      object value = ConvertFrom(typeof(DateTime), data);
      if (value != null)
          return (DateTime)value;
      DateTime date;
      DateTime.TryParse(data, out date);
      return date;
    }

    /// <summary>
    /// Keeps only digits, plus a minus sign when signed is set and the minus comes before every
    /// other kept character. Example: "-1 2a3" gives "-123" and "12-3" gives "123". Null or empty
    /// text is returned unchanged.
    /// </summary>
    private static string ToInteger(string item, bool signed)
    {
      if (Common.IsEmpty(item)) return item;
      StringBuilder sb = new StringBuilder(16);
      char char0;
      foreach (char item1 in item)
          if (Char.IsDigit(char0 = item1) || (signed && char0 == '-'))
          {
            sb.Append(char0);
            signed = false;
          }
      return sb.ToString();
    }

    public static int ParseInt32(string item)
    {
      // Returns 0 when the filtered text is empty or does not fit in an int.
      int.TryParse(ToInteger(item, true), out int value);
      return value;
    }

    public static uint ParseUInt32(string item)
    {
      // The minus sign is never kept here, so "-5" parses as 5.
      uint.TryParse(ToInteger(item, false), out uint value);
      return value;
    }

    public static TimeSpan ParseTime(string item)
    {
      // Returns TimeSpan.Zero when the text cannot be parsed.
      TimeSpan.TryParse(item, out TimeSpan time);
      return time;
    }

    public static float ParseSingle(string item)
    {
      try
      {
        // Commas become dots and spaces are removed before an invariant parse, so "1,5" gives 1.5.
        // "1,234.5" becomes "1.234.5", fails to parse and returns 0.
        return (float)SingleConverter.ConvertFromInvariantString((Common.RemoveSpaces(Common.Replace(item, ',', '.'))));
      }
      catch
      {
        return 0.0f;
      }

    }

    private static ColorConverter ColorConverter = new ColorConverter();

    /// <summary>
    /// Returns Color.Empty when the text cannot be parsed.
    /// </summary>
    public static Color ParseColor(string item)
    {
      TryParseColor(item, out Color result);
      return result;
    }
    private static SingleConverter SingleConverter = new SingleConverter();
    /// <summary>
    /// The literal "Empty" succeeds and yields Color.Empty. Empty text and text starting with RGB
    /// fail. Otherwise the text is tried as a known color name, then as HTML notation, then through
    /// ColorConverter with the invariant culture. Any exception leaves Color.Empty.
    /// </summary>
    public static bool TryParseColor(string item, out Color result)
    {
      bool e = item == "Empty";
      Color color = Color.Empty;
      if (!e && !(Common.IsEmpty(item) || Common.HasAsPrefix(item, "RGB")))
          try
          {
            color = Color.FromName(item);
            if (!color.IsKnownColor)
                try
                {
                  color = ColorTranslator.FromHtml(item);
                }
                catch
                {
                  color = (Color)ColorConverter.ConvertFromInvariantString(item);
                }
          }
          catch
          {
            color = Color.Empty;
          }
      result = color;
      return e || color != Color.Empty;
    }

    public static string ToString(float item)
    {return SingleConverter.ConvertToInvariantString(item);}

    /// <summary>
    /// A named color is written by its name. Other colors are written in HTML notation, which
    /// ParseColor reads back through ColorTranslator.FromHtml.
    /// </summary>
    public static string ToString(Color item)
    {
      return item.IsNamedColor ? item.Name : (!item.IsKnownColor
                    ? (!item.IsSystemColor ? ColorTranslator.ToHtml(item)
  : ColorConverter.ConvertToInvariantString(item)) : item.ToKnownColor().ToString());
    }
  }
  #endregion
