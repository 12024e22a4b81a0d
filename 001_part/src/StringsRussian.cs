/*
 * Holds the Russian interface texts as public static string fields. When Strings.Language is
 * "Russian" (index 0 of Strings.Languages), Strings.GetField reads these fields by name through
 * reflection. Strings.GetString hands the name itself back when no such field exists, so a renamed
 * or missing field shows its key instead of a translation. Strings.AssignStrings sets a control's
 * Text from the field named like the control. Placeholders such as {0} are filled by the GetString
 * overloads through string.Format.
 */
using System.Windows.Forms;
// String resources for other modes

static class StringsRussian
{
    /// <summary>
    /// Interface texts in Russian, under the same names as StringsEnglish.
    /// </summary>
    public static string True = "Да";
    public static string False = "Нет";
    /// <summary>
    /// FontIn.ApplyLanguage reads these two keys for its Apply and Reset buttons, so the field
    /// names must stay exactly "Apply" and "Reset".
    /// </summary>
    public static string Apply = "Применить";
    public static string Reset = "Вернуть";

    public static string Close = "Закрыть";

    /// <summary>
    /// A Name caption made from one of these keys calls GetString in ToString, so it shows this
    /// text in whatever language is current at that moment.
    /// </summary>
    public static string Name = "Имя";
    public static string Value = "Значение";
    public static string Comments = "Комментарий";

    public static string InfoBox = " Информация ";
    public static string QuickHelp = "Краткая справка";
    public static string HelpSite = "Посетить сайт";
    public static string HelpMail = "Написать письмо";

    /// <summary>
    /// Has three format items ({0} to {2}); string.Format throws a FormatException when it is given
    /// fewer arguments than the highest index needs.
    /// </summary>
    public static string InfoText = "AppSettings v. {0}\nCopyright © {1}\nЭстония. Таллин. {2}";

    public static string Info = "Информация";
    /// <summary>
    /// The item given to GetString(name, item) fills {0}, and \n splits the message into two lines.
    /// </summary>
    public static string Modified = "Значения из '{0}' изменены.\nСохранить значения?";
    public static string IsSetTo = "(Выбрано: '{0}')";
    public static string SaveNew = "сохранять 'новые' значения";
    public static string SaveOld = "сохранять 'старые' значения";

    public static string Current = "Текущая: {0}";
    public static string IsChanged = "Сделано";
    public static string Changed = "Изменено: {0}";
    public static string Applied = "Применено: {0}";
    /// <summary>
    /// Filled by GetString(name, item1, item2): for example, "abc" and "Int32" give "'abc' не
    /// подходит как значение типа 'Int32'".
    /// </summary>
    public static string Validate = "'{0}' не подходит как значение типа '{1}'";
    public static string LastPath = "Последний: {0}";
    public static string InEditing = "Нельзя применить во время правки";
    public static string CantRead = "Не удалось прочесть '{0}' как xml-файл с <appSettings>";

    /// <summary>
    /// FontIn passes these through GetShownTip, which adds a space on each side when visual styles
    /// are off.
    /// </summary>
    public static string Tip_Apply = "Применить выбранный шрифт";
    public static string Tip_Reset = "Вернуть текущий шрифт";

    // Global items

    public static string[] ToolTips = new string[] { 
        /* 0 */ "Открыть файл (Ctrl + O)", "Сохранить файл (Ctrl + S)", "Сохранить файл как … (Ctrl-Shift + S)", "Сохранить копию как … (Shift + F12)", ""
        /* 5 */, "Сохранять новые (изменённые) значения при выходе (Ctrl + N)", "Вернуть текущее (Ctrl + R, Shift + Space)", "Вернуть все (Ctrl-Shift + R, Space)", "Применить текущее (Ctrl + A, Shift + Enter)", "Применить все (Ctrl-Shift + A, Enter)"
        /* A */, "Следующее изменённое (Ctrl + M)", ""
        /* C */, "Проверять новые (Ctrl + V)", "Цвет в одном формате (Ctrl-Shift + V)", "Цвет в формате html (Ctrl + H)", ""
        /* G */, "Панель цветов (Ctrl + C)", "Панель шрифтов (Ctrl + F)", "Ширина колонок (Ctrl + W)", ""
        /* K */, "Краткая справка (F1)", "Выход (Alt + F4)" };

    public static string OpenFile = "Открыть файл";
    public static string SaveFileAs = "Сохранить файл как";
    public static string SaveCopyAs = "Сохранить копию как";

    /// <summary>
    /// Written as description|pattern pairs, the form a Windows Forms file dialog Filter takes; it
    /// holds two entries here.
    /// </summary>
    public static string FileFilter = "Настройки|*.config|Все файлы|*.*";

    public static string Language = "Интерфейс";
    /// <summary>
    /// These field names equal the entries of Strings.Languages, so each language name read as a
    /// key gives its caption in this language.
    /// </summary>
    public static string Russian = "Русский";
    public static string English = "Английский";
    public static string French = "Французский";

    /// <summary>
    /// A control named like one of these fields gets this text from AssignStrings; after its
    /// children are done, the control's own Text is set.
    /// </summary>
    public static string SetValuesFont = "Свой шрифт значений";
    public static string AlternativeFont = "Другой шрифт";
    public static string AddComments = "Комментарии в строке";
    public static string StartSpaces = "Начальные пробелы";
    public static string EndSpaces = "Конечные пробелы";
    public static string CopyColors = "Копировать цвета";
    public static string SendValues = "Посылать значения";
    public static string OnlyInInner = "Только для своих";
    public static string ForFontsAlso = "И для шрифтов";

    public static string Help_Goodwill = "Знак доброй воли … - посетить место";
    public static string VisitSite = "Открыть сайт";
    public static string Goodwill = "Знак доброй воли";
    public static string WriteLetter = "Написать письмо";

    public static string OpenSettings = "Открыть 'Settings'";
    public static string OpenReadMe = "Открыть 'Read Me'";
    public static string CloseProgram = "Закрыть 'AppSettings'";

    // Tooltip

    public static string Help_SetValuesFont = "Свой шрифт для значений (символов) (Alt-V, Ctrl-Shift-C - для текущего)";
    /// <summary>
    /// Each help text sits under its caption's field name with "Help_" in front.
    /// </summary>
    public static string Help_AlternativeFont = "Другой шрифт для элементов списка (Alt-A)";
    public static string Help_AddComments = "Добавлять комментарии элементов в строку состояния";
    public static string Help_StartSpaces = "Убирать начальные пробелы, если их нет в исходном значении";
    public static string Help_EndSpaces = "Убирать конечные пробелы, если их нет в исходном значении";
    public static string Help_SendValues = "Пытаться менять значения в целевых программах, посылать сообщения (Alt-P)";
    public static string Help_OnlyInInner = "Менять значения только в программах из внутреннего списка (Alt-I)";
    public static string Help_ForFontsAlso = "Менять значения и тогда, когда config-файл кончается на -LF, -SF (Alt-O)";
    public static string Help_CopyColors = "Копировать цвет в буфер обмена одним щелчком в панели цветов";

    public static string Help_WriteLetter = "Написать письмо автору";
    public static string Help_VisitSite = "Открыть сайт автора";

    public static string Help_OpenSettings = "Открыть .config-файл этой программы (Shift-F2). Ctrl - папка с .cfg";
    public static string Help_OpenReadMe = "Открыть файл 'Read Me' на своём языке (Ctrl|Shift-F1)";
    public static string Help_CloseProgram = "Закрыть 'AppSettings' - выйти из программы (Alt-F4)";

    public static string Help_Language = "Язык интерфейса";
    public static string Help_Russian = "Русский интерфейс (Ctrl-1)";
    public static string Help_English = "Английский интерфейс (Ctrl-2)";
    public static string Help_French = "Французский интерфейс (Ctrl-3)";
}
