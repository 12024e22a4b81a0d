using System;
using System.Collections.Specialized;
using System.Text;

internal static class InName
{
	/// <summary>
	/// Обработка имени файла или названия видеозаписи:
	/// удаляет расширения, длинные программно создаваемые имена, заменяет знаком пробела '_', тире
	/// между названием и годом, группирует буквы, обводит год в скобки и т.п. Использует правила введ. в параметрах
	/// </summary>
	/// <param name="fileName">имя файла, для обработке не сохранится</param>
	/// <param name="forFile">для файла или названия видео</param>
	/// <param name="proceedNames">использовать дополнительные правила обработки</param>
	public static string ProceedName(string fileName, bool forFile = true, bool proceedNames = true)
	{
		int year;
		return ProceedName(fileName, forFile, proceedNames, out year);
	}

	/// <summary>
	/// Обработка имени файла или названия видеозаписи:
	/// удаляет расширения, длинные программно создаваемые имена, заменяет знаком пробела '_', тире
	/// между названием и годом, группирует буквы, обводит год в скобки и т.п. Использует правила введ. в параметрах
	/// </summary>
	/// <param name="itemName">имя для обработки, при необходимости обрабатывается расширение</param>
	/// <param name="forFile">для файла или названия видео</param>
	/// <param name="proceedNames">использовать дополнительные правила обработки</param>
	/// <param name="year">поиск года в имени, если найден, то возвращается его значение</param>
	public static string ProceedName(string itemName, bool forFile, bool proceedNames, out int year)
	{
		// для файла выделяем имя без расширения
		string name = (forFile) ? Common.GetFileNameWithoutExtension(itemName) : itemName;

		year = 0;
		// пустые имена, обработка файлов только при соответствии правилам и не обычные файлы пропускаем
		if ((Common.IsEmpty(name)) || ((forFile) && ((!proceedNames) || ((System.IO.File.Exists(itemName)) &&
			(!Paths.IsNormalFile(itemName))))))
			return name;

		// удаляем ненужные подстроки
		name = RemoveDummies(name, AppSettings.removeStrings, false);
		name = RemoveDummies(name, AppSettings.removeAllFrom, true);
		// под доп. условием точки заменяем знаком пробела
		if ((!forFile) || (AppSettings.PointToSpace))
		{
			if (!Common.HasSpaces(name))
				name = PointToSpace(name);
		}

		// заключаем отдельный год в скобки
		name = EncloseYear(name);

		string inBracket;
		if (!forFile)
		{
			// удаляем скобки и их содержимое (для не файлов) по параметрам
			int lastIndex = 0, index = 0;
			int minYear = AppSettings.MinimumYear;
			while ((inBracket = Common.GetInBrackets(name, ref index, ref lastIndex, false)) != null)
			{
				// найдены скобки без окончания обнуляем остальное
				if (index == 0)
				{
					name = name.Remove(lastIndex);
					break;
				}
				// удаляем скобки и их содержимое со схожим годом
				inBracket = inBracket.Trim();
				int len = inBracket.Length, found;
				bool isYear = ((len >= 4) && (int.TryParse(inBracket.Substring(len - 4), out found)) && (found > minYear)) ||
					((int.TryParse(Common.Substring(inBracket, 4), out found)) && (found > minYear));
				if (isYear)
					year = found;
				if ((len < 12) && ((AppSettings.RemoveYear && (isYear)) || (AppSettings.RemoveBrackets &&
					(!Common.HasIn(inBracket, '-')) || ((len < 6) && Common.HasAsPrefix(inBracket, "CD ", "DVD")))))
				{
					name = name.Remove(lastIndex, index - lastIndex);
					index = lastIndex;
				}
			}
		}

		// обрабатываем ведущие цифры
		name = (AppSettings.LeadingDigits) ? IfLeadingDigits(name, AppSettings.WithFollowed, AppSettings.IfFollowedBy) :
			(AppSettings.WithFollowed) ? IfLeadingDigits(name) : name;

		// заменяем как указано
		name = ReplaceStrings(name, AppSettings.ChangeStrings, AppSettings.ReplaceChars);

		// в конце удаляем последние скобки без окончания (при необходимости), удаляем скобки с пустым содержимым,
		// лишние пробелы между словами, обрезает лишние пробелы, нулевые и запрещенные нестандартными именами в конце строки
		// и переводим в верхний регистр прописными первые буквы слов (если установлен флаг или не для файла)
		name = RemoveInBrackets(name, out inBracket, true);
		name = RemoveLastChars(name, !forFile);
		name = Common.Normalize(name);
		if (proceedNames)
		{
			// сначала, если необходимо, как в предложении
			if (AppSettings.SentenceCase)
				name = ToOtherCase(name, 1);

			// затем - по основным параметрам
			name = ToOtherCase(name);
		}
		else
		if ((AppSettings.FirstToUpper) || (!forFile))
			name = Common.Capitalize(name, true);

		return name;
	}

	// получает часть имени из полного, если составное - только часть первого
	public static string GetNameParts(string fullName, out string firstName, out string lastName, bool wholeName)
	{
		// заменяем двойной пробел на одинарный
		fullName = Common.Remove2Spaces(fullName);

		// если пусто - ничего не возвращаем
		if (Common.IsEmpty(fullName))
			return firstName = lastName = "";

		// удаляем строковые суффиксы
		fullName = Common.RemoveSuffix(fullName, " Jr.", " Мл.", " J.", " М.");

		// в первом и последнем пробеле делим на части
		int i = fullName.IndexOf(' '), j = fullName.LastIndexOf(' ');
		if (i <= 0)
			return lastName = firstName = fullName;

		// проверяем вторую часть (для 3-сложных), если не инициал
		if ((wholeName) && (i != j))
		{
			string second = fullName.Substring(i, j - i).Trim();
			if ((second.Length > 3) || (Common.EndsWith(second, '.')))
				i = j;
			else
				j = i;
		}
		firstName = Common.Substring(fullName, i);
		lastName = fullName.Substring(j + 1);
		return Common.Substring(fullName, j);
	}

	private const string NAMES_FILE_NAME = "FNames.mvi";
	private static StringCollection personNames;
	private static bool isAdded;

	static InName()
	{
		personNames = Files.ReadLines(Paths.GetInnerPath(NAMES_FILE_NAME));
	}

	private static bool IsPersonName(string line, int index)
	{
		// ищем следующее слово среди хранимых имен
		if (personNames.Count != 0)
		{
			string nextWord = Common.NextWord(line, index);
			StringEnumerator enumerator = personNames.GetEnumerator();
			while (enumerator.MoveNext())
			if (Common.SameNames(enumerator.Current, nextWord))
				return true;
		}
		return false;
	}

	// добавляет строку с полным именем, так пустые будут удалены, а разделены - будут приведены к одному виду
	public static int AddPersonName(string fullName)
	{
		int added = 0;
		foreach (string item in Split(fullName, ' '))
		{
			string name = Common.Capitalize(item.Trim());
			if ((Common.NotEmpty(name)) && (!Common.EndsWith(name, '.')) && (!personNames.Contains(name)))
			{
				personNames.Add(name);
				isAdded = true;
				++added;
			}
		}
		return added;
	}

	// сохраняет новые имена в файле
	public static void SavePersonNames()
	{
		if (isAdded)
		{
			Arrays.Sort(personNames);
			isAdded = false;
			Files.WriteLines(Paths.GetInnerPath(NAMES_FILE_NAME), personNames);
		}
	}

	/// <summary>
	/// Имеет ли строка формах для серии: цифры и разделители
	/// </summary>
	public static bool CanBeSerialName(string name, bool digits)
	{
		// требуется не пустая строка
		if (!Common.NotEmpty(name))
			return false;

		// проверяем если найдены приставки для серий
		int length = name.Length;
		foreach (string pref in Split(AppSettings.PrefixByNames))
		{
			int prefLen = pref.Length;
			if ((prefLen < length) && (!char.IsLetterOrDigit(name, prefLen)) && (Common.HasAsPrefix(name, pref)))
				return true;
		}

		// по цифрам и только если остальные проверки вернули false
		return (digits) ? (AfterDigits(name, true, false, null) > 1) : false;
	}

	/// <summary>
	/// Сортирует пронумерованные в строке с запятой как разделителем имена
	/// </summary>
	public static string SortNames(string names)
	{
		// нет строки
		if (Common.IsEmpty(names))
			return names;

		// сортим
		string[] actorList = Split(names);
		Array.Sort(actorList);

		// обратно в строку
		return Join(actorList);
	}

	/// <summary>
	/// Соединяет строки передаваемые в массиве строк через запятую и
	/// возвращает объединенную строку без пустых
	/// </summary>
	public static string Join(string[] names)
	{
		return string.Join(", ", names);
	}

	/// <summary>
	/// Разделение строки с запятой как разделителем и удаляет пропуски
	/// </summary>
	public static string[] Split(string names)
	{
		return Split(names, false);
	}

	/// <summary>
	/// Разделение строки с символом новой строки '\n' как разделителем,
	/// завершающий символ возврата каретки игнорируется
	/// </summary>
	public static string[] Lines(string lines)
	{
		return Split(lines, '\n');
	}

	/// <summary>
	/// Разделение строки с запятой в основе, если её нет - пробелы, удаляет ненужные
	/// знаки препинания, изменяет буквы в нижний регистр (как определено в параметрах)
	/// </summary>
	public static string[] Words(string names)
	{
		return Split(names, (Common.HasIn(names, ',')) ? ',' : ' ', true);
	}

	/// <summary>
	/// Разделение строки с запятой как разделителем и удаляет пропуски
	/// </summary>
	public static string[] Split(string names, bool toLower)
	{
		return Split(names, ',', toLower);
	}

	/// <summary>
	/// Разделение строки подстроку по указанному знаку и удаление пропусков
	/// </summary>
	public static string[] Split(string names, char delimiter)
	{
		return Split(names, delimiter, false);
	}

	/// <summary>
	/// Разделение строки и приведение в нижний регистр
	/// </summary>
	public static string[] Split(string names, char delimiter, bool toLower)
	{
		return (names != null) ? Common.Trim(Common.Split(names, delimiter), toLower) : null;
	}

	/// <summary>
	/// Делит строку по запятой, при наличии - точке с запятой
	/// </summary>
	/// <param name="plusItems">пустые строки на основе деленной,
	/// для точки с запятой только часть до точки с запятой</param>
	public static string[] Split(string names, out string[] plusItems)
	{
		// отделяем, при наличии, по точке с запятой
		string[] items = Common.Split(names, (Common.HasIn(names, ';')) ? ';' : ',');

		// делим каждую часть по запятой (без точки с запятой)
		plusItems = new string[items.Length];
		for (int i = 0; i < items.Length; ++i)
		{
			// очищаем и передаем в возвращаемую pluses строку с пустыми
			string item = items[i];
			if (!Common.IsEmpty(item))
			{
				plusItems[i] = item.Trim();
				items[i] = item.TrimStart();
			}
			else
				plusItems[i] = item;
		}
		return items;
	}

	/// <summary>
	/// Удаляет последнюю строку в скобках (за исключением полностью пустой)
	/// </summary>
	public static string RemoveInBrackets(string name)
	{
		string inBracket;
		return RemoveInBrackets(name, out inBracket, false);
	}

	/// <summary>
	/// Удаляет последнюю строку в скобках и возвращает ее содержимое,
	/// без удаления можно выделить только полностью пустую
	/// </summary>
	public static string RemoveInBrackets(string name, out string inBracket, bool emptyOnly)
	{
		int lastIndex = 0, index = 0;
		inBracket = null;

		// ищем в скобках, до последней
		string found;
		while ((found = Common.GetInBrackets(name, ref index, ref lastIndex, false)) != null)
		{
			// найдены скобки без окончания обнуляем остальное
			if (index == 0)
			{
				name = name.Remove(lastIndex);
				break;
			}
			// удаляем скобки и их содержимое с годом из значения
			if ((!emptyOnly) || (found == ""))
			{
				name = name.Remove(lastIndex, index - lastIndex);
				inBracket = found.Trim();
				index = lastIndex;
			}
		}
		return name.Trim();
	}

	// на основе index (или далее) получает индекс первого не внутри скобок: prev - если внутрь последней
	// next - если первая в последней
	private static int NextNotEnclosed(string name, int index, char prev, char next)
	{
		int count = name.Length;
		if ((index < count) && (name[index] == prev))
		{
			for (; (index < count) && (name[index] != next); ++index);
			if (index < count)
				++index;
		}
		return index;
	}

	// добавление скобок к отдельному году в имени (скобки не учитывая)
	private static string EncloseYear(string name)
	{
		// ищем с 3-го знака до 4-го с конца
		for (int index = 2, last = name.Length - 4; index <= last; )
		{
			// переносим за скобки если внутри
			index = NextNotEnclosed(name, index, '(', ')');
			index = NextNotEnclosed(name, index, '[', ']');
			if (index > last)
				break;

			int digits = 0;
			char last1 = name[index - 1];
			// пропускаем если предыдущий символ - тире
			if (last1 != '-')
			{
				// сколько цифр после первой (само по себе особое)
				while (index + digits < name.Length && char.IsDigit(name, index + digits))
					++digits;

				if (digits == 4)
				{
					// проверяем год на диапазон с 1900 по текущий год (включительно)
					int year = int.Parse(name.Substring(index, 4));
					if ((year <= DateTime.Today.Year) && (year >= 1900))
					{
						StringBuilder builder = new StringBuilder(name);

						// ставим закрывающую скобку
						builder.Insert(index + 4, ')');

						// перед первой цифрой открывающую скобку
						builder.Insert(index, '(');

						// ставим пробелы, если перед годом был пробел или слово
						if (char.IsLetter(last1))
							builder.Insert(index, ' ');
						else
							builder[index - 1] = ' ';

						return builder.ToString();
					}
				}
			}

			// сдвигаем на количество цифр
			index += digits + 1;
		}
		return name;
	}

	// добавление пробелов между словами, записанными слитно в стиле CamelCase (главное правило: первая заглавная)
	public static string InsertSpaces(string name)
	{
		// флаг, что строки будут отличаться
		bool changed = false;
		int count = name.Length;
		StringBuilder builder = new StringBuilder(name, count + 5);

		// проходим по имени, проверяя каждый символ
		for (int i = count - 1, last = count - 1; i > 1; i--)
		{
			// текущий и предыдущий символ
			char ch0 = name[i];
			char ch1 = name[i - 1];

			// условия: букв цифра или больше заглавная при следующей строчной
			bool digit0 = char.IsDigit(ch0);
			bool digit1 = char.IsDigit(ch1);
			bool upper0 = char.IsUpper(ch0);
			bool upper1 = char.IsUpper(ch1);
			bool notLetter0 = !char.IsLetterOrDigit(ch0);
			bool notLetter1 = !char.IsLetterOrDigit(ch1);
			bool insert = false;

			// перед заглавной после строчной буквы или цифры вставляем пробел
			if (upper0)
			{
				insert = (!notLetter1) && (!upper1);
				if (!upper1)
				{
					// следующий не большой и не последний - делаем его строчной
					if ((i != last) && (!char.IsUpper(name, i + 1)))
					{
						builder[i] = char.ToLower(name[i]);
						changed = true;
					}
				}
			}

			// переходы с цифр на не цифры и обратно всегда вставляем пробелы
			if (((digit0) && (!digit1) && (!notLetter1)) || ((digit1) && (!digit0) && (!notLetter0)))
				insert = true;

			// если есть вставка
			if (insert)
			{
				builder.Insert(i, ' ');
				changed = true;
			}
		}

		// подчеркивания заменяем на пробелы
		return ((changed) ? builder.ToString() : name).Replace('_', ' ');
	}

	/// <summary>
	/// Разные варианты использования правил как слова в начале предложений или особое
	/// </summary>
	/// <param name="kind">0 - по обычным правилам, 1 - как в предложении
	/// (если буквы одного регистра - не обрабатывается)</param>
	public static string ToOtherCase(string name, byte kind)
	{
		// при применении второго по умолчанию, если маленьких букв нет (все большие)
		// или больших букв нет (все маленькие) - не работаем вообще
		if (kind == 1)
		{
			bool small = false;
			bool large = false;
			for (int i = 0, length = Common.Length(name); i < length; ++i)
			{
				if (char.IsLower(name, i))
					small = true;
				if (char.IsUpper(name, i))
					large = true;
				if (small && large)
					break;
			}
			if ((!small) || (!large))
				return name;
		}

		// переводим в нижний регистр и обрабатываем с заглавной первой буквой
		return ToOtherCase(name.ToLower(), true, true, false, false, false, kind);
	}

	/// <summary>
	/// Изменение регистра букв по основным параметрам
	/// </summary>
	public static string ToOtherCase(string name)
	{
		return ToOtherCase(name, AppSettings.ToUpperCase, AppSettings.FirstToUpper, AppSettings.AloneToUpper,
			AppSettings.QuoteToUpper, AppSettings.ToLowerCase, 0);
	}

	// изменение регистра начальных букв слов: upper - разрешены заглавные, first - первое слово заглавной,
	// alone - отдельные буквы заглавными, quote - буквы перед кавычкой заглавными, single - строчными и отдельные буквы
	private static string ToOtherCase(string name, bool upper, bool first, bool alone, bool quote, bool single, byte kind)
	{
		int last = name.Length - 1;
		int start = Common.FirstLetter(name);
		if (start < 0)
			return name;

		// буквы для заглавных: до разделителя - отдельные, после - перед кавычкой
		string lowPrefix = AppSettings.LowCasePrefix;
		string exceptions = AppSettings.ExceptIfThese;
		string singles = AppSettings.SingleToUpper.Trim();
		string aloneChars = singles, quotedChars = singles;
		int delimiter = singles.IndexOfAny("-,;. ".ToCharArray());
		if (delimiter != -1)
		{
			aloneChars = Common.Substring(singles, delimiter).Trim();
			quotedChars = singles.Substring(delimiter + 1).Trim();
		}
		bool noPrefix = Common.IsEmpty(lowPrefix);
		bool noExceptions = Common.IsEmpty(exceptions);
		bool noAlone = Common.IsEmpty(aloneChars);
		bool noQuoted = Common.IsEmpty(quotedChars);

		char prev = (start > 0) ? name[start - 1] : ' ';
		StringBuilder builder = new StringBuilder(name);
		for (int index = start; index <= last; )
		{
			char next = (index < last) ? name[index + 1] : ' ';
			char ch = name[index];
			bool spaceBefore = (prev == ' ');
			bool spaceAfter = (next == ' ');
			// начало слова
			if ((char.IsLetter(ch)) && (!char.IsLetterOrDigit(prev)))
			{
				char lower = char.ToLower(ch);
				bool quoteBefore = Common.IsSingleQuote(prev);
				bool quoteAfter = Common.IsEndingQuote(next);
				bool letterAfter = char.IsLetterOrDigit(next);
				bool aloneLetter = (spaceBefore) && (spaceAfter);
				bool quotedLetter = (spaceBefore) && (quoteAfter);
				bool afterQuote = (quoteBefore) && (spaceAfter);

				// римские цифры переводим в верхний регистр целиком
				int romanEnd = index;
				while ((romanEnd <= last) && ("IVXLCDM".IndexOf(char.ToUpper(name[romanEnd])) >= 0))
					++romanEnd;
				if ((romanEnd > last) || ((!char.IsLetter(name, romanEnd)) &&
					((romanEnd - index > 1) || (!Common.IsSingleQuote(name[romanEnd])))))
				{
					for (; index < romanEnd; ++index)
						builder[index] = char.ToUpper(name[index]);
					if (index <= last)
						ch = name[index];
					++index;
					prev = ch;
					continue;
				}

				// кавычка внутри слова и союзы
				bool inWord = (quoteBefore) && (letterAfter) && (index > 2) &&
					(char.IsLetterOrDigit(name[index - 2])) && (char.IsLetterOrDigit(name[index - 3]));
				bool conjunction = ((spaceBefore) || (quoteBefore)) && (letterAfter) &&
					(Common.HasIn(AppSettings.asConjunctions, Common.NextWord(name, index).ToLower()));
				// отдельные буквы и буквы перед кавычкой
				bool toUpper = ((quotedLetter) && ((quote) || ((!noQuoted) && (Common.HasIn(quotedChars, lower))))) ||
					((aloneLetter) && (((alone) && ((noPrefix) || (!Common.HasIn(lowPrefix, prev))) &&
					((noExceptions) || (!Common.HasIn(exceptions, lower)))) ||
					((!alone) && (!noAlone) && (Common.HasIn(aloneChars, lower)))));

				bool toLower = false;
				if ((!first) && (!toUpper))
				{
					// имена пишем с заглавной
					first = (letterAfter) && (!conjunction) && (IsPersonName(name, index));
					toLower = (!first) && ((conjunction) || (afterQuote) || (inWord) || (aloneLetter) || (kind == 1));
				}
				if (toLower)
				{
					if ((index != start) && (kind == 0) && ((single) || (letterAfter)))
						builder[index] = lower;
				}
				else
				if ((upper) && ((first) || (toUpper)))
					builder[index] = char.ToUpper(ch);
			}

			// после точки, двоеточия или тире после пробела - начало предложения
			first = (index < last) && ((ch == '.') || (ch == ':') || ((ch == '-') && (spaceBefore)));
			if ((first) && (next == ' '))
			{
				ch = next;
				++index;
			}
			++index;
			prev = ch;
		}
		return builder.ToString();
	}

	// проверка последнего символа для изменения регистра
	private static bool IsInvalidLastChar(string str, int lastIndex, bool forTitle)
	{
		// текущий и предыдущий символ
		char last = str[lastIndex], prev = str[lastIndex - 1];

		// при соответствии возвращаем истину сразу
		if ("([{ ,".IndexOf(last) >= 0)
			return true;

		// для заголовка также тире и плюс, для всех - одиночная точка
		return ((forTitle) && ((last == '-') || (last == '+'))) ||
			((last == '.') && (prev != '.') && (!char.IsUpper(prev)));
	}

	// пропускаем недопустимые символы в конце (только недопустимые в конце слова)
	private static string RemoveLastChars(string name, bool forTitle)
	{
		// оставляем до первого значимого - недопустимые в конце слова
		int lastIndex = name.Length;
		for (; (lastIndex > 1) && (IsInvalidLastChar(name, lastIndex - 1, forTitle)); --lastIndex);
		return Common.Substring(name, lastIndex);
	}

	// заменяем точки на пробелы - пропускаем ведущие цифры и два последних знака,
	// если перед точкой не цифра и не заглавная буква, заменяем на пробел
	private static string PointToSpace(string name)
	{
		StringBuilder builder = null;
		char ch;
		int index = Common.FromDigits(name);
		int length = name.Length;
		if ((index != 0) && (index < length) && (name[index] == '.'))
			++index;
		bool replace = false;
		// ищем символы требующие замены (не до последних)
		for (; index <= length - 3; ++index)
		{
			ch = name[index];
			if ((char.IsLower(ch)) || (!char.IsLetterOrDigit(ch)))
				replace = true;
			if (ch == '.')
			{
				// при наличии в имени точки проверяем предыдущий символ
				// для 2-го не должны быть большие, для 1-го - не цифры
				if (index != 0)
				{
					ch = name[index - 1];
					if ((!char.IsDigit(ch)) &&
						((!char.IsLetter(ch)) || (!char.IsUpper(ch))))
					{
						// если следующие 2-е также точки (для многоточия) - оставляем их
						if ((name[index + 1] == '.') && (name[index + 2] == '.'))
						{
							index += 2;
						}
						else
						{
							// заменяем точку на пробел
							if (builder == null)
								builder = new StringBuilder(name);
							builder[index] = ' ';
						}
					}
				}
			}
		}

		// возвращаем копию или исходное при отсутствии заменяемых точек
		return ((!replace) || (builder == null)) ? name : builder.ToString();
	}

	// определяет условия для стандартной обработки цифровых приставок вначале строки и 2-х последующих
	private static int AfterDigits(string name, bool spaced, bool nexts, string chars)
	{
		char ch;
		int index = Common.FromDigits(name);
		bool dot = false, hyphen = false, space = false;

		// строка длиннее двух, с одной или двумя ведущими цифрами, иначе -1
		int count = Common.Length(name);
		if ((count > 2) && (index > 0) && (index < 3))
		{
			// умолчание для разделителей и прохождение первых нечисловых символов
			bool oldDelimiters = Common.IsEmpty(chars);
			bool beforeIgnore = !nexts;
			for (; index < count; index++)
			{
				ch = name[index];
				bool isSpace = char.IsWhiteSpace(ch);
				if (!beforeIgnore)
				{
					// или разделители сторонние или умолчания (не разделители и не пробелы) или
					// дальше цифры или строка выше, но не стандартная - False
					if (((oldDelimiters) && (isSpace)) || ((!oldDelimiters) && (chars.IndexOf(ch) < 0)))
						return -1;
					beforeIgnore = true;
				}
				else
				if (isSpace)
					space = true;
				else
				if ((!hyphen) && (ch == '-'))
					hyphen = true;
				else
				if ((!dot) && (ch == '.'))
					dot = true;
				else
				{
					// на первом значимом символе: без нужного пробела или без разделителей - -1, иначе его индекс
					return ((spaced) && (!space)) || (((!nexts) || (!beforeIgnore)) && ((nexts) || ((!dot) && (!hyphen)))) ?
						-1 : index;
				}
			}
		}
		return -1;
	}

	// обработка ведущих цифр в имени по умолчанию
	private static string IfLeadingDigits(string name)
	{
		// определяем есть ли при наличии подходящего условия (а не наличия цифр)
		int index = AfterDigits(name, false, false, null);
		return ((index >= 2) && (char.IsDigit(name, 1)) && (!char.IsDigit(name, index))) ?
			Common.ForName(Common.Substring(name, 2), name.Substring(index)) : name;
	}

	// обработка ведущих цифр в имени возможно за числом тире и точка и по имеющимся разделителям
	// (или без них)
	private static string IfLeadingDigits(string name, bool nexts, string chars)
	{
		// определяем есть ли при наличии подходящего условия (а не наличия цифр)
		int index = AfterDigits(name, true, nexts, chars);
		return (index > 1) ? name.Substring(index) : name;
	}

	// замена по списку
	private static string ReplaceStrings(string name, string prev, string next)
	{
		if (Common.IsEmpty(prev))
			return name;
		StringBuilder builder = new StringBuilder(name);
		string[] arPrev = Common.Split(prev, '|'), arNext = Common.Split(next, '|');
		int i;
		int prevLen = arPrev.Length, nextLen = arNext.Length;
		for (i = 0; i < prevLen; ++i)
			builder.Replace(arPrev[i], (i < nextLen) ? arNext[i] : "");
		return builder.ToString();
	}

	// удаляет слова заданные в параметр
	private static string RemoveDummies(string name, string[] dummies, bool allFrom)
	{
		// если список ненужных нет или имя пусто
		if ((Common.IsEmpty(name)) || (Common.StringListIsEmpty(dummies)))
			return name;

		StringBuilder builder = new StringBuilder(name);
		string nameLower = name.ToLower();
		// ищем не пустые ненужные с учетом регистра
		foreach (string dummy in dummies)
		{
			if (!Common.IsEmpty(dummy))
			{
				// находим и удаляем с учетом обеих переменных и смещением найденного
				int i = nameLower.IndexOf(dummy);
				if (i >= 0)
				{
					// если нужно - до конца
					int len = (allFrom) ? (nameLower.Length - i) : (dummy.Length);
					nameLower = nameLower.Remove(i, len);
					builder.Remove(i, len);
				}
			}
		}
		return builder.ToString();
	}
}
