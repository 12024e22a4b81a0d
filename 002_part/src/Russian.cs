/// <summary>
/// Holds the Russian UI texts as public static string fields. When Russian is chosen, Program reads
/// every public static field by reflection and passes its name and value to MainForm.SetTypeField.
/// A field's name is therefore its key, and renaming one changes which MainForm entry receives it.
/// Associated keeps a {0} placeholder for a value filled in by the code that formats it. CannotMake
/// uses \n for a line break. The ToolTip texts name keyboard shortcuts and the alternate action
/// done with Shift held.
/// </summary>
static class Russian
  {
  public static string Copied = "Скопировано";
  public static string NewFile = "Открыть файл";
  public static string Caption = "Медиа Инфо";
  public static string FindDll = "MediaInfo.dll не найдена";
  public static string Associated = "Выполнено для: {0}";
  public static string CannotMake = "Не могу выполнить.\nЗапустите как администратор";

  public static string Filter_Video = "Видео файлы";
  public static string Filter_Audio = "Аудио файлы";
  public static string Filter_Media = "Медиа Инфо";
  public static string Filter_Files = "Вce файлы";

  public static string Control_ToPrev = "Прежние";
  public static string Control_MakeIt = "Выполнить";
  public static string Control_Exit = "Выйти";
  public static string Control_Open = "Открыть";
  public static string Control_Copy = "Скопировать";
  public static string Control_Plus = "Изменённый";
  public static string Control_Wrap = "Переносить";

  public static string ToolTip_ForAll = "Отметить все. Shift - Убрать";
  public static string ToolTip_BoxAll = "Разделённые запятой расширения";
  public static string ToolTip_SetAll = "Вписать набранные расширения";

  public static string ToolTip_ToPrev = "На прежние значения. Shift - Текущие";
  public static string ToolTip_MakeIt = "Ассоциировать или убрать. Shift - Запомнить";
  public static string ToolTip_Exit = "Выйти из программы (Alt-F4). Shift - Перезапустить";
  public static string ToolTip_Open = "Открыть файл для инфо (Ctrl-O). Shift - Ассоциировать";
  public static string ToolTip_Copy = "Скопировать в буфер обмена (Ctrl-C). Shift - Html";
  public static string ToolTip_Wrap = "Длинные строки на следующую строку (Alt-W)";
  public static string ToolTip_Plus = "Изменить оригинальный текст Media Info (Alt-M)";
  }
