using System;
using System.Drawing;
using System.Collections.Specialized;

/// <summary>Functionality related to fonts used in the app.</summary>
public static class Fonts {
  /// <summary>Converter for fonts.</summary>
  private static FontConverter FontConverter =
    new FontConverter();
  /// <summary>Font instances by names.</summary>
  private static ListDictionary listFonts = new ListDictionary();
  /// <summary>Created fonts by font names.</summary>
  private static ListDictionary listNamed = new ListDictionary();

  /// <summary>Sets a font for the specified name.</summary>
  /// <param name="name">The name to use.</param>
  /// <param name="item">The conversion string to use.</param>
  public static void SetFont(String name, String item) {
    Font font = GetCreated(item, true);
    if (font != null) listNamed[name] = font;
    }

  /// <summary>Gets a font of the specified name.</summary>
  /// <param name="name">Font name.</param>
  /// <returns>The found font.</returns>
  public static Font GetFont(String name) {
    ListDictionary hash = listNamed;
    if (hash.Contains(name)) return (Font)hash[name];
    // A missing or empty setting leaves null here, which is cached, so later calls return null
    // without checking again.
    Font font = GetCreated(AppConfig.GetItem(name), true);
    hash[name] = font;
    return font;
    }

  /// <summary>Gets the font of the size, style, and family.</summary>
  /// <param name="name">Font name.</param>
  /// <param name="fontName">Family name.</param>
  /// <param name="size">Pt size.</param>
  /// <returns>The found font.</returns>
  public static Font GetFont(String name, String fontName,
    float size) {
    Font font = GetFont(name);
    return font == null ? GetFont(fontName, size) : font;
    }


  /// <summary>Gets the font of the size.</summary>
  /// <param name="name">Family name.</param>
  /// <param name="size">Pt size.</param>
  /// <returns>The found font.</returns>
  public static Font GetFont(String name, float size) {
    return GetFont(name, size, FontStyle.Regular);
    }

  /// <summary>Gets the font of the size and style.</summary>
  /// <param name="name">Family name.</param>
  /// <param name="size">Pt size.</param>
  /// <param name="style">Font style.</param>
  /// <returns>The found font.</returns>
  public static Font GetFont(String name, float size, FontStyle style) {
    Font result;
    // The key has the form of a converter string, so GetCreated and ConvertFromInvariantString
    // share one cache.
    String key  = Common.AddNext(name,
      Converters.ToString(size))+"pt";
    if (style != 0) key = Common.AddNext(key, "style=" + style);
    if ((result = GetCreated(key, false)) == null) {
      // Fonts are cached and never disposed, so callers share them and must not dispose them.
      listFonts.Add(key, result = new Font(name, size, style));
      }
    return result;
    }

  /// <summary>Gets an intended font.</summary>
  /// <param name="item">The conversion string to use.</param>
  /// <param name="create">If it should create the font.</param>
  /// <returns>A newly created font, if necessary.</returns>
  public static Font GetCreated(String item, bool create) {
    if (Common.IsEmpty(item)) return null;
    ListDictionary hash = listFonts;
    Font font = (Font)hash[item];
    if (font == null) {
      if (create) hash.Add(item, font = 
        (Font)FontConverter.ConvertFromInvariantString(item));
      }
    return font;
    }
  }
