using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;

/// <summary>Functionality for input languages in a box.</summary>
public static class InputLanguages {
  /// <summary>If to use this service.</summary>
  public static readonly bool UseService;
  /// <summary>All the forms.</summary>
  private static readonly ArrayList listForms;
  /// <summary>Controls excluded from coloring.</summary>
  private static readonly ArrayList listExcept;
  /// <summary>Controls and their letest languages.</summary>
  private static readonly ListDictionary controls;
  /// <summary>If full names are given for input languages.</summary>
  internal static readonly bool FullNames;
  /// <summary>The color for each input name.</summary>
  internal static readonly ListDictionary colors;
  /// <summary>Equal "English" input language.</summary>
  internal static readonly InputLanguage inputEnglish;
  /// <summary>Equal "Russian" input language.</summary>
  internal static readonly InputLanguage inputRussian;
  /// <summary>Equal any other input language that is not "English".</summary>
  internal static readonly InputLanguage inputInOther;
  /// <summary>Yellow-like and Cyan-like.</summary>
  public static Color[] UsedColors = {
    Color.SeaShell, Color.Azure, Color.Honeydew,
    Color.Ivory, Color.Snow, Color.GhostWhite };
  /// <summary>The current text box.</summary>
  private static TextBox textBox;
  /// <summary>The tool tip text of the current text box.</summary>
  private static String tipText;
  /// <summary>Saved input languages by control names.</summary>
  private static ListDictionary listInputs;
  /// <summary>If saved input languages were changed.</summary>
  private static bool changed;

  /// <summary>Gets the input color.</summary>
  /// <param name="name">Input name.</param>
  /// <returns>Its color.</returns>
  public static Color GetLangColor(string name) {
    return (Color)colors[name];
  }

  /// <summary>Sets the input color.</summary>
  /// <param name="name">Input name.</param>
  /// <param name="color">Its color.</param>
  public static void SetLangColor(string name, Color color) {
    colors[name] = color;
  }

  /// <summary>Sets next input language.</summary>
  public static void SetToNext() {
    // Only switches when the current language is found among the installed ones; with none or one
    // installed, nothing changes.
    InputLanguageCollection list = InputLanguage.InstalledInputLanguages;
    int count = list.Count;
    for (int i = 0; i < count; i++) {
      if (list[i].Equals(InputLanguage.CurrentInputLanguage)) {
        // Wraps from the last installed language back to the first, so with three languages index
        // 2 goes to 0.
        InputLanguage.CurrentInputLanguage =
          list[(i >= count - 1) ? 0 : ++i];
        return;
      }
    }
  }

  /// <summary>If the current textbox should be used.</summary>
  private static bool UseTextBox {
    get {return textBox != null && !textBox.ReadOnly; }
  }

  /// <summary>Saves the controls's input language.</summary>
  private static void SaveLanguage() {
    // Read-only boxes and a lost focus leave the saved languages untouched.
    if (UseTextBox) {
      String saveName = GetSaveName(textBox);
      if (!Common.IsEmpty(saveName)) {
        InputLanguage inputLanguage = InputLanguage.CurrentInputLanguage;
        // Marks the list as changed only on a real difference, so a plain refocus never forces a
        // rewrite of the file.
        if (!Object.Equals(inputLanguage, GetLanguage(saveName))) {
          listInputs[saveName] = inputLanguage;
          changed = true;
          }
        }
      }
    }

  /// <summary>Gets an input language for the control.</summary>
  /// <param name="name">Control name.</param>
  /// <returns>Its input language.</returns>
  private static InputLanguage GetLanguage(String name) {
    return (InputLanguage)Common.GetItem(listInputs, name);
    }

  /// <summary>Loads input languages for controls.</summary>
  /// <param name="filePath">Input language file path.</param>
  public static void LoadLanguages(String filePath) {
    // The file holds pairs of a save name and a language, read until the stream ends; a bad or
    // cut-off record stops loading but keeps the pairs read before it.
    if (UseService && AppConfig.LanguageSet && File.Exists(filePath)) {
      TypeReader reader = null;
      try {
        reader = new TypeReader(filePath);
        Stream stream = reader.BaseStream;
        while (stream.Position < stream.Length) {
          listInputs[reader.ReadString()] = Reflected.ReadLanguage(reader);
          }
        }
      catch {}
      // Runs after the catch as well, so the reader is released on failure too.
      Common.Dispose(reader);
      // What was just loaded matches the file, so nothing is pending to save.
      changed = false;
      }
    }

  /// <summary>Saves the input languages.</summary>
  /// <param name="filePath">Input language file path.</param>
  public static void SaveLanguages(String filePath) {
    // Nothing is written unless a language changed since the last load or save.
    if (!UseService || !AppConfig.LanguageSet || !changed) return;
    TypeWriter writer = null;
    try {
      writer = new TypeWriter(filePath);
      IDictionaryEnumerator e = listInputs.GetEnumerator();
      InputLanguage defaultLanguage = InputLanguage.DefaultInputLanguage;
      while (e.MoveNext()) {
        String name = (String)e.Key;
        InputLanguage inputLanguage = GetLanguage(name);
        // Entries that only repeat the default language are dropped when default input is on and
        // saving defaults is off; they come back through the default anyway.
        if (inputLanguage != defaultLanguage ||
          !AppConfig.DefaultInput || AppConfig.SaveDefault) {
          writer.Write(name);
          Reflected.WriteLanguage(writer, inputLanguage);
          }
        }
      }
    catch {}
    Common.Dispose(writer);
    // Cleared even when writing failed, so a failed save is not retried on the next call.
    changed = false;
    }

  /// <summary>Gets the save name for the control.</summary>
  /// <param name="control">The specified control.</param>
  /// <returns>Its save name.</returns>
  private static String GetSaveName(Control control) {
    String saveName = null;
    if (control != null) {
      Control parent = control.Parent;
      // Falls back to the parent's name, so the parent must not be null once the control has no
      // name of its own.
      String name = Common.IfEmpty(control.Name, parent.Name);
      if (Common.IsEmpty(name)) {
        LineItem lineItem = parent as LineItem;
        if (lineItem != null) name = lineItem.NamedName;
        }
      if (!Common.IsEmpty(name)) {
        // Joins the form name and the control name, so boxes with the same name on different forms
        // keep separate languages.
        saveName = BaseStrings.WholeName(
          Common.GetFormName(control.FindForm()), name);
        }
      }
    return saveName;
    }

  static InputLanguages() {
    listInputs = new ListDictionary();
    InputLanguageCollection list = InputLanguage.InstalledInputLanguages;
    int count = list.Count;
    // With one installed language there is nothing to switch or colour, so the lists, colours and
    // the three reference languages stay null.
    if (!(UseService = (count > 1))) return;
    listForms = new ArrayList();
    listExcept = new ArrayList();
    colors = new ListDictionary();
    controls = new ListDictionary();

    ArrayList names = new ArrayList();
    bool full = false;
    for (int i = 0; i < count; i++) {
      InputLanguage inputLanguage = list[i];
      String name = GetInputName(inputLanguage);
      // A repeated culture name means two layouts share a language, so names must also carry the
      // layout to be told apart.
      if (names.Contains(name)) full = true;
      if (inputEnglish == null && name == "English") {
        inputEnglish = inputLanguage; }
      else if (inputRussian == null && name == "Russian") {
        inputRussian = inputLanguage; }
      else if (inputInOther == null) {
        inputInOther = inputLanguage; }
      names.Add(name);
      }
    // Choosing the language from content needs English to be installed.
    if (inputEnglish == null) AppConfig.FromContent = false;
    FullNames = full;

    // Runs after FullNames is set, so colours are keyed by the same names GetInputName returns
    // later.
    CollectColors(true);
    }

  /// <summary>Collects up-to-date colors.</summary>
  /// <param name="init">If collects initial colors.</param>
  public static void CollectColors(bool init) {
    InputLanguageCollection list = InputLanguage.InstalledInputLanguages;
    Color[] defaultColors = UsedColors;
    // Only the first installed languages get a colour, one per entry of UsedColors; with six
    // colours a seventh language stays uncoloured.
    for (int i = 0; i < list.Count && i < defaultColors.Length; i++) {
      String name = GetInputName(list[i]);
      if (init) {
        SetLangColor(name, defaultColors[i]); }
      else {
        // Copies user-chosen colours back into UsedColors so they can be stored as defaults.
        defaultColors[i] = GetLangColor(name);
        }
      }
    }

  /// <summary>Excludes the control from input coloring.</summary>
  /// <param name="control">The control to exclude.</param>
  public static void AddToExclude(Control control) {
    if (UseService && !listExcept.Contains(control)) {
      listExcept.Add(control);
      }
    }

  /// <summary>Adds the specified control to this service.</summary>
  /// <param name="control">The control to add.</param>
  public static void AddToService(Control control) {
    if (UseService) {
      control.GotFocus  += new EventHandler(Control_GotFocus);
      control.LostFocus += new EventHandler(Control_LostFocus);
      // Add throws if the same control is registered twice.
      controls.Add(control, null);
      }
    }

  /// <summary>Sets the language for the text box.</summary>
  /// <param name="text">The specified text.</param>
  /// <returns>If language is set.</returns>
  public static bool SetFromContent(String text) {
    if (!UseService || Common.IsEmpty(text)) return false;
    bool hasEnglish = false, hasRussian = false, hasOther = false;
    InputLanguage inputLanguage = null;
    CharEnumerator e = text.GetEnumerator();
    while (e.MoveNext()) {
      char chr = Char.ToUpper(e.Current);
      if (Char.IsLetter(chr)) {
        // Upper-casing first lets one range test cover both cases of Latin and Cyrillic letters.
        if (chr >= 'A' && chr <= 'Z') { hasEnglish = true;
          } else if (chr >= 'А' && chr <= 'Я') { hasRussian = true;
          } else { hasOther = true; }
        }
      }
    // Russian is first in priority, English last.
    if (hasRussian) { inputLanguage = inputRussian;
      } else if (hasOther) { inputLanguage = inputInOther;
      } else if(hasEnglish) { inputLanguage = inputEnglish; }
    if (inputLanguage != null) {
      InputLanguage.CurrentInputLanguage = inputLanguage;
      return true;
      }
    return false;
    }

  /// <summary>Is executed when control got focus.</summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="ea">An EventArgs that contains the event data.</param>
  private static void Control_GotFocus(Object sender, EventArgs ea) {
    // The box is only tracked when colouring or tips are on; otherwise textBox stays null and
    // SetForControl does nothing.
    TextBox box = textBox = UseService && (AppConfig.ColoredInput || 
      AppConfig.LanguageTip) ? sender as TextBox : null;
    if (UseTextBox) {
      Form form = box.FindForm();
      // Each form is hooked once, so language changes are heard without adding duplicate handlers.
      if (form != null && !listForms.Contains(form)) {
        form.InputLanguageChanged +=
          new InputLanguageChangedEventHandler(InputLanguageChanged);
        listForms.Add(form);
        }
      // Keeps the box's own tip so it can be put back on leaving, since SetForControl replaces it
      // with the language name.
      tipText = AppConfig.LanguageTip ? Strings.GetToolTipText(box) : null;
      }
    if (AppConfig.BoxLanguage) {
      // Content wins; otherwise the language last used in this session comes first, then the saved
      // one, then the system default.
      if (box == null || !AppConfig.FromContent ||
        !SetFromContent(box.Text)) {
        InputLanguage inputLanguage = (InputLanguage)controls[sender];
        if (inputLanguage == null && AppConfig.LanguageSet) {
          inputLanguage = GetLanguage(GetSaveName(sender as Control));
          }
        if (inputLanguage == null && AppConfig.DefaultInput) {
          inputLanguage = InputLanguage.DefaultInputLanguage;
          }
        if (inputLanguage != null) {
          InputLanguage.CurrentInputLanguage = inputLanguage;
          }
        }
      }
    SetForControl();
    }

  /// <summary>Is executed when control lost focus.</summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="ea">An EventArgs that contains the event data.</param>
  private static void Control_LostFocus(Object sender, EventArgs ea) {
    InputLanguage inputLanguage = InputLanguage.CurrentInputLanguage;
    TextBox box = textBox;
    // Remembered for every registered control, even ones that are not text boxes.
    controls[sender] = inputLanguage;
    if (box != null && box == sender) {
      SaveLanguage();
      // The background and tip are reset before the tracked box is cleared, so the language colour
      // never stays on an unfocused box.
      box.BackColor = SystemColors.Window;
      if (!Common.IsEmpty(tipText)) {
        Strings.SetToolTipText(box, tipText);
        }
      }
    textBox = null;
    tipText = null;
    }

  /// <summary>Is executed when form input language changed.</summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="ea">An InputLanguageChangedEventArgs that contains the 
  /// event data.</param>
  private static void InputLanguageChanged(
    Object sender, InputLanguageChangedEventArgs ea) {
    if (AppConfig.ColoredInput || AppConfig.LanguageTip) SetForControl();
    // Stores the new language for the focused box right away instead of waiting for focus to
    // leave.
    SaveLanguage();
    }

  /// <summary>Gets the input language name for any culture.</summary>
  /// <param name="inputLanguage">The input language.</param>
  /// <returns>Its name.</returns>
  public static String GetInputName(InputLanguage inputLanguage) {
    String eName = Common.GetCultureName(inputLanguage.Culture.EnglishName);
    // With full names "English" can gain a layout suffix, so callers compare with StartsWith.
    return FullNames ? Common.PlusSet(eName, inputLanguage.LayoutName) : eName;
    }

  /// <summary>Sets the current text box's input language.</summary>
  public static void SetForControl() {
    if (!UseTextBox) return;
    TextBox box = textBox;
    String inputName = GetInputName(InputLanguage.CurrentInputLanguage);
    TextItem textItem = box as TextItem;
    bool inEnglish = AppConfig.FromContent && textItem != null &&
      textItem.InEnglish;
    // A box flagged English is switched to English, and the change event then recolours it;
    // returning here skips painting with the old language.
    if (inEnglish && !inputName.StartsWith("English")) {
      InputLanguage.CurrentInputLanguage = inputEnglish;
      return;
      }
    if (AppConfig.LanguageTip && !inEnglish) {
      Strings.SetToolTipText(box, inputName);
      }
    if (AppConfig.ColoredInput && colors.Contains(inputName)) {
      // Excluded boxes keep their colour only while ExcludeInfos is on.
      if (!AppConfig.ExcludeInfos || !listExcept.Contains(box)) {
        box.BackColor = GetLangColor(inputName);
        }
      }
    }
  }
