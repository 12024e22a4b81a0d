/*
 * Turns a movie title or file name into a display name. It strips configured junk strings, handles
 * bracketed groups and years, leading numbering, dots, string replacements, trailing characters
 * and spacing, and then applies the configured letter-case rules. The case rules look up a list of
 * person names that is loaded from FNames.mvi when the class is first used. AddPersonFullName adds
 * to that list in memory, and SavePersonNames writes it back sorted, but only after something was
 * added. The class also has helpers to split and join comma lists, split a full name into first
 * and last parts, and spot serial-like names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.IO;

    static class CommonName
    {
        /// <summary>
        /// Shared by IsPersonName, AddPersonFullName and SavePersonNames; it is read once, when the
        /// class is initialized.
        /// </summary>
        private static StringCollection personNames = FileService.ReadLines(Paths.GetInnerPath("FNames.mvi"));
        /// <summary>
        /// Set by AddPersonFullName and cleared by SavePersonNames, so the file is rewritten only
        /// after a change.
        /// </summary>
        private static bool namesWereAdded;

        public static string ProceedName(string fileName, bool forFile, bool proceedNames)
        {
            int year;
            return ProceedName(fileName, forFile, proceedNames, out year);
        }

        /// <summary>
        /// The steps run in a fixed order: early exit, junk removal, brackets and year, leading
        /// digits, dots, replacements, empty brackets, trailing characters, spacing, case. year
        /// stays 0 unless a bracketed year is found, which only happens for titles (forFile false).
        /// </summary>
        public static string ProceedName(string itemName, bool forFile, bool proceedNames, out int year)
        {
            string name = forFile ? Common.GetFileNameWithoutExtension(itemName) : itemName;
            year = 0;

            // File.Exists is checked against the full itemName, not the stripped name.
            if (Common.IsEmpty(name) || forFile && (!proceedNames || File.Exists(itemName) && !Paths.IsNormalFile(itemName)))
            {
                return name;
            }
            // The first pass removes only the matched string; the second cuts from the match to
            // the end of the name.
            name = RemoveDummies(name, AppSettings.arrayRemoveStrings, false);
            name = RemoveDummies(name, AppSettings.arrayRemoveAllFrom, true);
            string inBracket;
            if (forFile)
            {
                name = EncloseYear(name);
            }
            else
            {
                int begin = 0, start = 0, yearMin = AppSettings.MinimumYear;
                // When GetInBrackets reports start 0, everything from begin onwards is dropped and
                // the scan ends.
                while ((inBracket = Common.GetInBrackets(name, ref start, ref begin, false)) != null)
                {
                    if (start == 0)
                    {
                        name = name.Remove(begin);
                        break;
                    }
                    inBracket = inBracket.Trim();
                    int length = inBracket.Length, found;
                    // A group counts as a year if its last four or first four characters parse as
                    // a number above MinimumYear; for example, with a minimum below 1999,
                    // "Remastered 1999" matches on its last four characters.
                    bool isYear = length >= 4 && int.TryParse(inBracket.Substring(length - 4), out found) && found > yearMin
                        || int.TryParse(Common.Substring(inBracket, 4), out found) && found > yearMin;
                    if (isYear) year = found;
                    // Only groups shorter than 12 characters are removed. These are years when
                    // RemoveYear is set, groups without '-' when RemoveBrackets is set, and short
                    // "CD "/"DVD" tags such as "CD 1".
                    if (length < 12 && (AppSettings.RemoveYear && isYear
                        || AppSettings.RemoveBrackets && !Common.HasIn(inBracket, '-')
                        || length < 6 && Common.HasAsPrefix(inBracket, "CD ", "DVD")))
                    {
                        name = name.Remove(begin, start - begin);
                        // Resetting start to begin makes the scan continue at the same spot in the
                        // shortened name.
                        start = begin;
                    }
                }
            }

            bool followedWith = AppSettings.WithFollowed;
            name = AppSettings.LeadingDigits
                ? RemoveLeadingDigits(name, followedWith, AppSettings.IfFollowedBy)
                : followedWith ? UpdateLeadingDigits(name) : name;
            // Dots are turned into spaces only in names without spaces, e.g. "Some.Film" becomes
            // "Some Film".
            if (AppSettings.PointToSpace && !Common.HasSpaces(name))
            {
                name = PointToSpace(name);
            }
            name = ReplaceStrings(name, AppSettings.ChangeStrings, AppSettings.ReplaceChars);
            // Only empty pairs such as "()" left behind by earlier steps are removed here; the
            // returned content is ignored.
            name = RemoveInBrackets(name, out inBracket, true);
            // Titles (forFile false) also lose trailing '+' and '-'.
            name = RemoveLastChars(name, !forFile);

            // Remove duplicated, leading and trailing spaces
            name = Common.Normalize(name);

            if (proceedNames)
            {
                if (AppSettings.SentenceCase)
                {
                    // Sentence case runs before the general case pass, which then applies the
                    // configured flags on top.
                    name = ToOtherCase(name, 1);
                }
                name = ToOtherCase(name);
            }
            else if (AppSettings.FirstToUpper || !forFile)
            {
                name = Common.Capitalize(name, true);
            }
            return name;
        }

        /// <summary>
        /// Returns the first-name part. For "Aaa Bb Ccc" with wholeName set, the short middle "Bb"
        /// joins the last name: firstName "Aaa", lastName "Bb Ccc". A middle "Bbbb" (longer than 3
        /// characters, or ending with '.') joins the first name instead, giving lastName "Ccc".
        /// </summary>
        public static string GetNameParts(string fullName, out string firstName, out string lastName, bool wholeName)
        {
            fullName = Common.Remove2Spaces(fullName);
            if (Common.IsEmpty(fullName))
            {
                return firstName = lastName = "";
            }
            // Junior suffixes in both Latin and Cyrillic spelling are stripped before splitting.
            fullName = Common.RemoveSuffix(fullName, " Jr.", " Мл.", " J.", " М.");
            int index = fullName.IndexOf(' '), lastIndex;
            if (index <= 0)
            {
                // A single word becomes both firstName and lastName.
                return lastName = firstName = fullName;
            }
            lastIndex = fullName.LastIndexOf(' ');
            if (wholeName && index != lastIndex)
            {
                string middle = fullName.Substring(index, lastIndex - index).Trim();
                if (middle.Length > 3 || Common.EndsWith(middle, '.'))
                {
                    index = lastIndex;
                }
                else
                {
                    lastIndex = index;
                }
            }
            firstName = Common.Substring(fullName, index);
            lastName = fullName.Substring(lastIndex + 1);
            return Common.Substring(fullName, lastIndex);
        }

        /// <summary>
        /// The name must contain a digit. It qualifies if it starts with any configured prefix;
        /// otherwise, when digits is set, it also qualifies if AfterDigits finds text after a short
        /// spaced numbering.
        /// </summary>
        public static bool CanBeSerialName(string name, bool digits)
        {
            if (!Common.NotEmpty(name) || !Common.HasDigit(name))
            {
                return false;
            }
            foreach (string text in Split(AppSettings.PrefixByNames))
            {
                if (Common.HasAsPrefix(name, text))
                {
                    return true;
                }
            }
            return digits ? AfterDigits(name, true, false, null) > 1 : false;
        }

        public static string SortNames(string names)
        {
            if (Common.IsEmpty(names))
            {
                return names;
            }
            // Array.Sort uses the default culture-aware string order.
            string[] items = Split(names);
            Array.Sort(items);
            return Join(items);
        }

        public static string Join(string[] names)
        {
            return string.Join(", ", names);
        }

        public static string[] Split(string names)
        {
            return Split(names, false);
        }

        public static string[] Lines(string lines)
        {
            return Split(lines, '\n');
        }

        public static string[] Words(string names)
        {
            // Uses commas if there are any, otherwise spaces; the pieces are lower-cased.
            return Split(names, Common.HasIn(names, ',') ? ',' : ' ', true);
        }

        public static string[] Split(string names, bool toLower)
        {
            return Split(names, ',', toLower);
        }

        public static string[] Split(string names, char delimiter)
        {
            return Split(names, delimiter, false);
        }

        public static string[] Split(string names, char delimiter, bool toLower)
        {
            // null gives null; each piece is trimmed and lower-cased when toLower is set.
            return names == null ? null : Common.Trim(Common.Split(names, delimiter), toLower);
        }

        public static string[] Split(string names, out string[] plusItems)
        {
            // ';' is the delimiter when present, otherwise ','.
            string[] items = Common.Split(names, Common.HasIn(names, ';') ? ';' : ',');
            plusItems = new string[items.Length];
            for (int i = 0; i < items.Length; ++i)
            {
                string item = items[i];
                if (Common.IsEmpty(item))
                {
                    plusItems[i] = item;
                    continue;
                }
                // plusItems gets fully trimmed copies while items keep trailing spaces; empty
                // entries stay as they are in both arrays.
                plusItems[i] = item.Trim();
                items[i] = item.TrimStart();
            }
            return items;
        }

        public static string RemoveInBrackets(string name)
        {
            string inBracket;
            return RemoveInBrackets(name, out inBracket, false);
        }

        /// <summary>
        /// Removes every bracket group, or only empty ones when emptyOnly is set. inBracket gets
        /// the trimmed content of the last removed group, or null if none was removed.
        /// </summary>
        public static string RemoveInBrackets(string name, out string inBracket, bool emptyOnly)
        {
            int begin = 0, start = 0;
            inBracket = null;

            string subString;
            while ((subString = Common.GetInBrackets(name, ref start, ref begin, false)) != null)
            {
                if (start == 0)
                {
                    name = name.Remove(begin);
                    break;
                }
                if (!emptyOnly || subString == "")
                {
                    name = name.Remove(begin, start - begin);
                    inBracket = subString.Trim();
                    start = begin;
                }
            }

            return name.Trim();
        }

        /// <summary>
        /// If index is on an opening prev character, it moves just past the matching next
        /// character; an unclosed group moves it to the end of the string.
        /// </summary>
        private static int NextNotEnclosed(string name, int index, char prev, char next)
        {
            int length = name.Length;
            if (index < length && name[index] == prev)
            {
                while (index < length && name[index] != next)
                {
                    ++index;
                }
                if (index < length)
                {
                    ++index;
                }
            }
            return index;
        }

        /// <summary>
        /// From index 2, looks for four digits that are not inside ( ) or [ ] and lie between 1900
        /// and the current year, and wraps the first such match, e.g. "Film 1999 720p" becomes
        /// "Film (1999) 720p". Each failed digit test still advances i, and a year out of range
        /// skips all four digits.
        /// </summary>
        private static string EncloseYear(string name)
        {
            for (int i = 2, last = name.Length - 4; i <= last; )
            {
                i = NextNotEnclosed(name, i, '(', ')');
                i = NextNotEnclosed(name, i, '[', ']');
                if (i > last)
                {
                    break;
                }
                if (!char.IsDigit(name, i++) || !char.IsDigit(name, i++) ||
                    !char.IsDigit(name, i++) || !char.IsDigit(name, i++))
                {
                    continue;
                }
                i -= 4;
                int year = int.Parse(name.Substring(i, 4));
                if (year <= DateTime.Today.Year && year >= 1900)
                {
                    StringBuilder nb = new StringBuilder(name);
                    nb.Insert(i + 4, ')');
                    nb.Insert(i, '(');
                    return nb.ToString();
                }
                i += 4;
            }
            return name;
        }

        /// <summary>
        /// Walks backwards so that a space inserted into chars never shifts positions still to be
        /// visited. The loop stops at index 2, so the first two characters are never split. For
        /// "MyFilm2", a space goes before '2', and 'F' becomes "f" with a space before it: "My film
        /// 2".
        /// </summary>
        public static string InsertSpaces(string name)
        {
            bool changed = false;
            int length = name.Length;
            StringBuilder chars = new StringBuilder(name, length + 5);
            int last = length - 1;
            for (int i = last; i > 1; --i)
            {
                char current = name[i], prev = name[i - 1];
                bool cutNow = char.IsDigit(current), cutPrev = char.IsDigit(prev);
                bool currUpper = char.IsUpper(current), prevUpper = char.IsUpper(prev);
                // These two flags are true for characters that are neither letters nor digits.
                bool currLetter = !char.IsLetterOrDigit(current), prevLetter = !char.IsLetterOrDigit(prev);
                bool cutThis = false;

                if (currUpper)
                {
                    cutThis = !prevLetter && !prevUpper;
                    if (!prevUpper && i != last && !char.IsUpper(name, i + 1))
                    {
                        chars[i] = char.ToLower(name[i]);
                        changed = true;
                    }
                }

                if (cutNow && !cutPrev && !prevLetter || cutPrev && !cutNow && !currLetter)
                {
                    cutThis = true;
                }

                if (cutThis)
                {
                    chars.Insert(i, ' ');
                    changed = true;
                }
            }
            return (changed ? chars.ToString() : name).Replace('_', ' ');
        }

        private static bool HasLowerAndUpper(string name)
        {
            bool hasLower = false, hasUpper = false;
            for (int i = 0, len = Common.Length(name); i < len; ++i)
            {
                if (char.IsLower(name, i))
                {
                    hasLower = true;
                }
                if (char.IsUpper(name, i))
                {
                    hasUpper = true;
                }
                if (hasLower && hasUpper)
                {
                    return true;
                }
            }
            return false;
        }

        public static string ToOtherCase(string name, byte kind)
        {
            // Kind 1 (sentence case) leaves names that use only one case unchanged. Otherwise the
            // name is lower-cased and re-cased with upper and first set.
            return kind != 1 || HasLowerAndUpper(name) ? ToOtherCase(name.ToLower(), true, true, false, false, false, kind) : name;
        }

        public static string ToOtherCase(string name)
        {
            return ToOtherCase(name, AppSettings.ToUpperCase, AppSettings.FirstToUpper, 
                AppSettings.AloneToUpper, AppSettings.QuoteToUpper, AppSettings.ToLowerCase, 0);
        }

        /// <summary>
        /// Only letters that start a word (previous character not a letter or digit) are changed.
        /// kind 1 never lowers a letter here, because the input is already lower-case, so only the
        /// first word, words after '.' or ':', forced letters and known person names become
        /// upper-case.
        /// </summary>
        private static string ToOtherCase(string name, bool upper, bool first, bool alone, bool quote, bool single, byte kind)
        {
            int fState = Common.FirstLetter(name);
            if (fState < 0)
            {
                return name;
            }

            string exLists = AppSettings.SingleToUpper.Trim();
            string exFC = exLists, exLC = exLists;
            char prev = fState > 0 ? name[fState - 1] : ' ';
            string lcPrefix = AppSettings.LowCasePrefix;
            string exceptThis = AppSettings.ExceptIfThese;
            // SingleToUpper is split at its first separator into two letter lists; without a
            // separator, both lists hold the whole string.
            int index = exFC.IndexOfAny("-,;. ".ToCharArray());
            if (index != -1)
            {
                exLC = Common.Substring(exFC, index).Trim();
                exFC = exFC.Substring(++index).Trim();
            }
            bool lcpIsEmpty = Common.IsEmpty(lcPrefix);
            bool exIsEmpty = Common.IsEmpty(exceptThis);
            bool exLCIsEmpty = Common.IsEmpty(exLC);
            bool exFCIsEmpty = Common.IsEmpty(exFC);
            StringBuilder nb = new StringBuilder(name);
            for (int i = fState, last = name.Length - 1; i <= last; ++i)
            {
                char next = i < last ? name[i + 1] : ' ';
                char current = name[i];

                if (char.IsLetter(current) && !char.IsLetterOrDigit(prev))
                {
                    char chr = char.ToLower(current);

                    bool afterSpace = prev == ' ';
                    bool beforeSpace = next == ' ';
                    bool afterQuote = Common.IsSingleQuote(prev);
                    bool beforeQuote = Common.IsEndingQuote(next);
                    bool beforeSign = char.IsLetterOrDigit(next);

                    bool spacedOne = afterSpace && beforeSpace;
                    bool spacedTwo = afterSpace && beforeQuote;
                    bool quotedOne = afterQuote && beforeSpace;
                    bool quotedTwo = afterQuote && beforeSign && i > 2 &&
                        char.IsLetterOrDigit(name[i - 2]) && char.IsLetterOrDigit(name[i - 3]);
                    bool isSeparate = (afterSpace || afterQuote) && beforeSign &&
                        Common.HasIn(AppSettings.asConjunctions, Common.NextWord(name, i).ToLower());
                    // Capitalizes a word start if: a letter after a space and before an ending
                    // quote appears in the second list (or quote is set); or a lone spaced letter
                    // has alone set and is not excluded by LowCasePrefix or ExceptIfThese; or,
                    // when alone is off, it is in the first list.
                    bool forceCommon = spacedTwo && (quote || !exFCIsEmpty && Common.HasIn(exFC, chr)) ||
                        spacedOne && alone && (lcpIsEmpty || !Common.HasIn(lcPrefix, prev)) && (exIsEmpty || !Common.HasIn(exceptThis, chr)) ||
                        !alone && (!exLCIsEmpty && Common.HasIn(exLC, chr));

                    bool toLower = false;
                    if (!first && !forceCommon)
                    {
                        bool isPersonName = beforeSign && !isSeparate && IsPersonName(name, i);
                        // A known person name counts as a first word, so it is capitalized.
                        first = isPersonName;
                        toLower = !isPersonName && (isSeparate || quotedOne || quotedTwo || spacedOne || kind == 1);
                    }
                    if (toLower)
                    {
                        if (i != fState && kind == 0)
                        {
                            // A one-letter word is lowered only when single is set.
                            if (single || beforeSign)
                            {
                                nb[i] = chr;
                            }
                        }
                    }
                    else if (first || forceCommon || upper)
                    {
                        nb[i] = char.ToUpper(current);
                    }
                }

                // After '.' or ':' the next word is treated as a first word; a following space is
                // skipped, so prev is still a space for that word.
                first = i < last && (current == '.' || current == ':');
                if (first && next == ' ')
                {
                    current = next;
                    ++i;
                }
                prev = current;
            }
            return nb.ToString();
        }

        private static bool IsRightPrevForPoint(string str, int pointIndex)
        {
            // Dots after digits or upper-case letters are kept, so "3.5" and "U.S" stay as they
            // are.
            return pointIndex > 0 && !char.IsDigit(str, --pointIndex) && (!char.IsLetter(str, pointIndex) || !char.IsUpper(str, pointIndex));
        }

        private static bool IsInvalidLastChar(string str, int lastIndex, bool forTitle)
        {
            char lastChar = str[lastIndex], prevChar = str[lastIndex - 1];
            // An ending of "..." is kept, because a dot after another dot is not invalid.
            if ("([{ ,".IndexOf(lastChar) >= 0 || forTitle && (lastChar == '+' || lastChar == '-') ||
                lastChar == '.' && prevChar != '.' && !char.IsUpper(prevChar))
            {
                return true;
            }
            return false;
        }

        private static string RemoveLastChars(string name, bool forTitle)
        {
            int lastIndex = name.Length;
            // Always keeps at least one character.
            while (lastIndex > 1 && IsInvalidLastChar(name, lastIndex - 1, forTitle))
            {
                --lastIndex;
            }
            return Common.Substring(name, lastIndex);
        }

        private static string PointToSpace(string name)
        {
            StringBuilder nb = null;
            int index = 0, length = name.Length;
            // Leading digits and one dot right after them are left in place, so a "12." prefix
            // keeps its dot.
            index = Common.FromDigits(name);
            if (index != 0 && index < length && name[index] == '.')
            {
                ++index;
            }
            // The scan stops three characters from the end, so dots among the last two characters
            // are never changed.
            while (index <= length - 3)
            {
                char current = name[index];
                if (current == '.' && IsRightPrevForPoint(name, index))
                {
                    if (name[index + 1] == '.' && name[index + 2] == '.')
                    {
                        index += 2;
                    }
                    else
                    {
                        // The builder is only created on the first change; otherwise the original
                        // string is returned.
                        if (nb == null)
                        {
                            nb = new StringBuilder(name);
                        }
                        nb[index] = ' ';
                    }
                }
                ++index;
            }
            return nb == null ? name : nb.ToString();
        }

        /// <summary>
        /// Returns the index of the text that follows a one- or two-digit prefix and its
        /// separators, or -1. With spaced set, a space must come before the text; with nexts unset,
        /// a dot or dash must. With nexts set, the first character after the digits must be in
        /// chars, or must not be whitespace when chars is empty. If the digits end at index 2, "01
        /// - Title" gives 5.
        /// </summary>
        private static int AfterDigits(string name, bool spaced, bool nexts, string chars)
        {
            int len = Common.Length(name), index = Common.FromDigits(name);
            if (len > 2 && index > 0 && index < 3)
            {
                bool dot = false, dash = false, space = false;
                bool empty = Common.IsEmpty(chars), found = !nexts;
                while (index < len)
                {
                    char next = name[index];
                    bool isSpace = char.IsWhiteSpace(next);
                    if (!found)
                    {
                        if (empty && isSpace || !empty && chars.IndexOf(next) < 0)
                        {
                            break;
                        }
                        found = true;
                    }
                    else if (isSpace)
                    {
                        space = true;
                    }
                    else if (!dash && next == '-')
                    {
                        dash = true;
                    }
                    else if (!dot && next == '.')
                    {
                        dot = true;
                    }
                    else if (!space && spaced || !nexts && !dot && !dash)
                    {
                        return -1;
                    }
                    else
                    {
                        return index;
                    }
                    ++index;
                }
            }
            return -1;
        }

        private static string UpdateLeadingDigits(string name)
        {
            int index = AfterDigits(name, false, false, null);
            // Needs exactly two leading digits and a non-digit at the found index; Common.ForName
            // then gets the digits and the rest.
            if (index >= 2 && char.IsDigit(name, 1) && !char.IsDigit(name, index))
            {
                return Common.ForName(Common.Substring(name, 2), name.Substring(index));
            }
            return name;
        }

        private static string RemoveLeadingDigits(string name, bool nexts, string chars)
        {
            int index = AfterDigits(name, true, nexts, chars);
            // For "01 - Title" this leaves "Title".
            return index > 1 ? name.Substring(index) : name;
        }

        private static string ReplaceStrings(string name, string prev, string next)
        {
            if (Common.IsEmpty(prev))
            {
                return name;
            }
            StringBuilder w = new StringBuilder(name);
            // Old and new strings are paired by position in '|' lists; an old string without a
            // partner is deleted. Replacements run in order, so later pairs see the results of
            // earlier ones.
            string[] prevs = Common.Split(prev, '|'), nexts = Common.Split(next, '|');
            int count = prevs.Length, recount = nexts.Length;
            for (int i = 0; i < count; ++i)
            {
                w.Replace(prevs[i], i < recount ? nexts[i] : "");
            }
            return w.ToString();
        }

        private static string RemoveDummies(string name, string[] dummies, bool allFrom)
        {
            if (Common.IsEmpty(name) || Common.StringListIsEmpty(dummies))
            {
                return name;
            }
            StringBuilder nb = new StringBuilder(name);
            string nameLower = name.ToLower();
            foreach (string dummy in dummies)
            {
                if (!Common.IsEmpty(dummy))
                {
                    // Matching uses a lower-cased copy, so only lower-case entries can match. Each
                    // entry removes only its first occurrence, and the copy and the builder are
                    // cut in step so their indices stay aligned.
                    int found = nameLower.IndexOf(dummy);
                    if (found >= 0)
                    {
                        var iLen = allFrom ? nameLower.Length - found : dummy.Length;
                        nameLower = nameLower.Remove(found, iLen);
                        nb.Remove(found, iLen);
                    }
                }
            }
            return nb.ToString();
        }

        // Methods for dealing with person names
        private static bool IsPersonName(string line, int index)
        {
            // Compares the word at index with each stored name in turn using Common.SameNames.
            if (personNames.Count > 0)
            {
                string first = Common.NextWord(line, index);
                foreach (string name in personNames)
                {
                    if (Common.SameNames(name, first))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static int AddPersonFullName(string fullName)
        {
            int added = 0;
            // Words are capitalized; empty words, initials ending with '.' and names already
            // stored are skipped. Returns how many were added.
            foreach (string name in CommonName.Split(fullName, ' '))
            {
                string text = Common.Capitalize(name.Trim());
                if (Common.NotEmpty(text) && !Common.EndsWith(text, '.') && !personNames.Contains(text))
                {
                    personNames.Add(text);
                    namesWereAdded = true;
                    ++added;
                }
            }
            return added;
        }

        public static void SavePersonNames()
        {
            // Sorts the list and clears the flag before writing the file.
            if (namesWereAdded)
            {
                ArrayService.Sort(personNames);
                namesWereAdded = false;
                FileService.WriteLines(Paths.GetInnerPath("FNames.mvi"), personNames);
            }
        }
    }
