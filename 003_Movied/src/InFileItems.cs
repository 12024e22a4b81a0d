/*
 * Keeps a table of item IDs mapped to dated text in a ".mvl" file under Paths.GetInnerPath.
 * SetItems or GetItems loads the table on first use. SetItems changes it in memory only, and
 * SaveItems writes the whole table back when something has changed.
 */
using System;
using System.Collections.Specialized;

internal class InFileItems
{
    /// <summary>
    /// Dates are written and parsed with the same invariant pattern, so the stored text reads back
    /// the same under any user culture.
    /// </summary>
    private static System.Globalization.DateTimeFormatInfo format = System.Globalization.DateTimeFormatInfo.InvariantInfo;

    private bool changed;

    private string fileName;

    private ListDictionary items;

    public InFileItems(string fileName)
    {
        this.fileName = fileName + ".mvl";
    }

    private ListDictionary ReadItems()
    {
        // The file is read once; later calls reuse the same dictionary until the object is
        // dropped.
        if (items == null)
        {
            items = new ListDictionary();
            foreach (string text in Files.ReadLines(Paths.GetInnerPath(fileName)))
            {
                if (!Common.IsEmpty(text) && Common.HasIn(text, '='))
                {
                    // Lines without '=' are skipped, and a key that repeats in the file makes
                    // ListDictionary.Add throw.
                    string[] array = InName.Split(text, '=');
                    items.Add(array[0], array[1]);
                }
            }
        }
        return items;
    }

    public void SaveItems()
    {
        if (items != null && changed)
        {
            StringCollection lines = new StringCollection();
            System.Collections.IDictionaryEnumerator enumerator = items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Each entry becomes one line of key, "\t= " and value, via Common.AddNext.
                lines.Add(Common.AddNext(enumerator.Key, enumerator.Value, "\t= "));
            }
            Files.WriteLines(Paths.GetInnerPath(fileName), lines);
            changed = false;
        }
    }

    public string SetItems(string itemID, string next)
    {
        string result = null;
        if (Common.NotEmpty(next))
        {
            ListDictionary listDictionary = ReadItems();
            // Remove comes first because Add throws when the key already exists, so this replaces
            // the entry.
            listDictionary.Remove(itemID);
            changed = true;
            listDictionary.Add(itemID, result = Common.NextTip(DateTime.UtcNow.ToString(format.ShortDatePattern, format), next));
        }
        return result;
    }

    public string GetItems(string itemID, bool old)
    {
        if (!Common.IsEmpty(itemID))
        {
            string text = (string)ReadItems()[itemID];
            if (text != null)
            {
                int num = Console.CapsLock ? AppSettings.DelayIn_2 : AppSettings.DelayIn_1;
                // Reads the date from the start of the stored text, cut at the first space, with
                // the same invariant short pattern that SetItems writes.
                DateTime date = DateTime.Parse(Common.Substring(text, text.IndexOf(' ')), format);
                DateTime dateTime = DateTime.UtcNow;
                if (dateTime.Hour < 8 && num != 0)
                {
                    num++;
                }
                // Example: with num = 3, an entry dated three or more days back returns null
                // unless old is true, and text containing ": -" is fresh only when old is set.
                if (old || (dateTime - date < TimeSpan.FromDays(num) && !text.Contains(": -")))
                {
                    return text;
                }
            }
        }
        return null;
    }
}
