/*
 * Keeps every setting as a string in one name-value collection. The static constructor fills it
 * with defaults and then overlays values from MediaInfo.ini. The file is a relative path, so it
 * resolves against the current directory, and only names that already have a default are taken
 * from it. Typed getters parse the stored strings on each call, and SaveValues writes every known
 * key back.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Specialized;

static class AppSettings
  {
  #region For database

  /// <summary>
  /// Keys come only from InitValues, so a lookup of any other name returns null.
  /// </summary>
  static NameValueCollection appSettings;

  static AppSettings()
    {
    appSettings = new NameValueCollection();
    // Runs on the first use of the class, so the current directory must already point to the ini
    // folder by then.
    LoadValues(false);
    }

  public static void SetState(string name, bool data)
    {
    SetString(name, data.ToString());
    }

  public static string GetString(string name)
    {
    return (appSettings[name]);
    }

  public static void SetString(string name, string data)
    {
    appSettings[name] = data;
    }

  public static int GetInt32(string name)
    {
    // Int32.Parse throws on null or non-numeric text. For example, "FilterIndex" stored as "1"
    // returns 1.
    return (Int32.Parse(GetString(name)));
    }

  public static bool GetState(string name)
    {
    // Accepts the "True"/"False" text that SetState writes through bool.ToString.
    return (Boolean.Parse(GetString(name)));
    }

  public static Font GetFont(string name, string font, float size)
    {
    string data = GetString(name);

    // A stored string such as "Arial, 9pt" goes through FontConverter with invariant culture. An
    // empty one falls back to a new font of the given family and size.
    if (!Common.IsEmpty(data))
      return ((Font) new FontConverter().ConvertFromInvariantString(data));
    else
      return (new Font(font, size));
    }

  #endregion

  /// <summary>
  /// Resets all known keys, and this set of names decides what LoadValues accepts and what
  /// SaveValues writes.
  /// </summary>
  public static void InitValues()
    {
    SetString("RunMultiple", "False");
    SetString("WordWrapped", "False");
    SetString("Enhancement", "True");
    SetString("ChangedPlus", "True");
    SetString("RealFileExt", "True");
    SetString("TopLeftEdge", "True");
    SetString("ActiveColor", "True");
    SetString("UseDarkMode", "False");
    SetString("RandomBlack", "False");
    SetString("RandomLight", "False");
    SetString("InBlackMode", "Gray");
    SetString("InLightMode", "Linen");
    SetString("InBlackLuma", "100");
    SetString("InLightLuma", "200");
    SetString("GeneralFont", "Arial, 9pt");
    SetString("TextBoxFont", "Lucida Console, 10pt");
    SetString("MFormBounds", "");
    SetString("FilterIndex", "1");
    SetString("VExtensions", "avi,mkv");
    SetString("AExtensions", "mp3,wav");
    SetString("VAssociated", "3");
    SetString("AAssociated", "0");
    SetString("SetLanguage", "");
    SetString("SectionHtml", "<tr><td><b><u>{0}</u></b></td></tr>");
    SetString("FilesFolder", "");
    SetString("LibraryPath", "");
    }

  public static void LoadValues(bool useDefault)
    {
    // Defaults go in first, so names missing from the file keep their default values.
    InitValues();

    if (useDefault || !File.Exists("MediaInfo.ini"))
      return;

    StreamReader reader = null;

    try
      {
      int I = 0;
      reader = new StreamReader("MediaInfo.ini");
      string s, name, data;

      // Each line that Common.GetParts splits into a name and a value overwrites that setting, but
      // only if the name is already known.
      while ((s = reader.ReadLine()) != null)
        if (Common.GetParts(s, '=', ';', out name, out data, ref I))
          if (GetString(name) != null)
            SetString(name, data);

      }
    catch {}

    // Reached after any exception too, so values read before a failure stay in place.
    if (reader != null)
      reader.Close();
    }

  public static void SaveValues(bool useDefault)
    {
    // With useDefault set, the defaults are written instead of the current values.
    if (useDefault)
      InitValues();

    StreamWriter writer = null;

    try
      {
      int I = 0;
      writer = new StreamWriter("MediaInfo.ini");
      
      foreach (string s in appSettings.AllKeys)
        {
        // A blank line goes before the 1st, 3rd, 5th and later entries. The file therefore starts
        // with a blank line and groups settings in pairs.
        if (I++ % 2 == 0)
          writer.WriteLine();

        writer.WriteLine(s + " = " + GetString(s));
        }
      }
    catch {}

    if (writer != null)
      writer.Close();
    }
  }
