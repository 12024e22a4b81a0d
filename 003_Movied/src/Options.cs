/*
 * A settings store for the whole program, backed either by a current-user registry key or, when
 * `AppConfig.InRemovable` is set, by a `TextPairs` file. The static constructor picks the backend
 * once. Each public call then routes to it with a section name (`prev`) and a value name. Dotted
 * names are split into section and last part, and an empty section becomes "Default".
 * `SaveOptions` writes only the text store.
 */
using System.IO;
using Microsoft.Win32;

public static class Options
{private static TextPairs inText;
 private static RegistryKey Base;
 public  static string BasePath;
 /// <summary>
 /// The field initializer runs before the static constructor body, so the flag is already set when
 /// the backend is chosen.
 /// </summary>
 private static bool registry = !AppConfig.InRemovable;

 static Options()
 {// 2008-05-22: Replacing separate 1.3.5.5, 1.3.5.0 & 1.3.5 options by a single storage...
  if (registry)
  {string masterKey = InRegistry.GetRegistryPath(System.Windows.Forms.Application.ProductName);
   // The key path includes `FontsSuffix` and the screen size, such as "Forms…_1920x1080", so each
   // font and screen setup keeps its own form settings.
   BasePath = Path.Combine(masterKey, "Forms" + Program.FontsSuffix + "_" + Program.ScreenSX + 'x' + Program.ScreenSY);
   Base = InRegistry.SetCUKey(BasePath);
  }
  else inText = new TextPairs(Paths.GetInnerPath("Options.mvr"));
 }

 private static string PrevName(string name)
 {return BaseStrings.HasNameParts(name) ? BaseStrings.PrevName(name) : null;}

 /// <summary>
 /// A name with parts is split so its last part is the value name and the rest is the section; a
 /// plain name has a null section.
 /// </summary>
 public static void SetString(string name, string data)
 {Options.SetString(PrevName(name), BaseStrings.LastName(name), data);}

 /// <summary>
 /// The whole name is passed on, so `SetString` splits it the same way `GetInt32` does.
 /// </summary>
 public static void SetInt32(string name, int data)
 {Options.SetString(name, data.ToString());}

 public static int GetInt32(string name)
 {return Converters.ParseInt32(Options.GetString(PrevName(name), BaseStrings.LastName(name)));}

 public static string GetString(string prev, string name)
 {return registry ? (string) InRegistry.GetKeyValue(Base, Options.TestName(prev), name) : inText.GetString(prev, name);}

 public static void SetString(string prev, string name, string data)
 {if (registry) InRegistry.SetKeyValue(Base, TestName(prev), name, data);
  else inText.SetString(prev, name, data);
 }

 /// <summary>
 /// In the registry the whole subtree is deleted, the stale handle closed and an empty key
 /// recreated, so later calls still have a valid `Base`. The text store only clears its pairs and
 /// is rewritten on the next save.
 /// </summary>
 public static void ClearOptions()
 {if (registry) {Registry.CurrentUser.DeleteSubKeyTree(BasePath); Base.Close(); Base = InRegistry.SetCUKey(BasePath);}
  else inText.ClearAll();
 }

 /// <summary>
 /// A null or empty section name maps to "Default" for both backends.
 /// </summary>
 public static string TestName(string name)
 {return Common.IfEmpty(name, "Default");}

 public static void SaveOptions() {if (inText != null) inText.SavePairs();}

 public static string GetFormString(System.Windows.Forms.Form form, string name)
 {return Options.GetString(Common.GetSaveName(form), name);}

 public static void SetFormString(System.Windows.Forms.Form form, string name, string data)
 {Options.SetString(Common.GetSaveName(form), name, data);}
}
