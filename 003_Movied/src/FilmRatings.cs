/*
 * Keeps a rating string per film ID in a key=value text file that is loaded on first use and
 * written back only after a change. SetRatings stores the new text together with today's invariant
 * short date. GetRatings returns an entry only while that date is recent enough, or always when
 * old is set.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;

class FilmRatings
{
	private bool changed;
	private string fileName;
	private ListDictionary ratings;

	static DateTimeFormatInfo format = DateTimeFormatInfo.InvariantInfo;

	public FilmRatings(string fileName)
	{
		this.fileName = fileName;
	}

	ListDictionary ReadRatings()
	{
		if (ratings == null)
		{
			ratings = new ListDictionary();
			// The file is read once and then cached, so later changes to the file itself are not
			// seen.
			foreach (string line in Files.ReadLines(Paths.GetInnerPath(fileName)))
			{
				if (!Common.IsEmpty(line) && Common.HasIn(line, '='))
				{
					string[] items = InName.Split(line, '=');
					ratings.Add(items[0], items[1]);
				}
			}
		}
		return ratings;
	}

	public void SaveRatings()
	{
		if (ratings != null && changed)
		{
			StringCollection rates = new StringCollection();
			foreach (DictionaryEntry current in ratings)
				rates.Add(Common.AddNext(current.Key, current.Value, "\t= "));

			Files.WriteLines(Paths.GetInnerPath(fileName), rates);
			changed = false;
		}
	}

	public string SetRatings(string filmID, string next)
	{
		string news = null;
		if (Common.NotEmpty(next))
		{
			ListDictionary rates = ReadRatings();
			// The old entry is removed first because ListDictionary.Add throws on an existing key;
			// an empty next leaves the entry as it is and returns null.
			rates.Remove(filmID);
			changed = true;
			rates.Add(filmID, news = Common.NextTip(DateTime.UtcNow.ToString(format.ShortDatePattern, format), next));
		}
		return news;
	}

	public string GetRatings(string filmID, bool old)
	{
		if (!Common.IsEmpty(filmID))
		{
			ListDictionary rates = ReadRatings();
			string rate = (string)rates[filmID];
			if (rate != null)
			{
				int delayIn = Console.CapsLock ? AppSettings.DelayIn_2 : AppSettings.DelayIn_1;
				DateTime prev = DateTime.Parse(
					Common.Substring(rate, rate.IndexOf(' ')), format);
				DateTime now = DateTime.UtcNow;
				// Before 08:00 UTC the window grows by one day, so a delay of 3 becomes 4; a zero
				// delay stays zero.
				if (now.Hour < 8 && delayIn != 0)
					++delayIn;

				if (old || now - prev < TimeSpan.FromDays(delayIn))
					return rate;
			}
		}
		return null;
	}
}
