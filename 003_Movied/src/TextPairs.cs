/*
 * A file-backed store of "name = value" pairs held in a `NameValueCollection`. Keys are built from
 * a section and a name. Loading keeps non-pair lines found before the first pair and after the
 * last pair. Saving writes those lines back around the pairs, which are sorted and grouped by
 * section, with a UTF-8 preamble. Edits only set `changed`, and `SavePairs` writes only when it is
 * set. `GetString` can also match keys whose bracketed, comma-separated list names the section
 * asked for.
 */
using System;
using System.IO;
using System.Collections.Specialized;

public class TextPairs
{protected bool changed;
 protected string filePath;

 private StringCollection starting, ending;
 private NameValueCollection options = new NameValueCollection();

 public TextPairs(string filePath)
 {this.filePath = filePath;
  this.LoadPairs();
 }

 public bool HasItems
 {
  get {return options.Count != 0;}
 }

 public void ClearAll()
 {
  if (this.HasItems)
  {
   options.Clear(); changed = true;
  }
 }

 public void SetString(string prev, string name, string data)
 {string full = TextPairs.FullName(prev, name); string current = options[full];
  // Nothing changes when both values are empty or equal, so `changed` stays false.
  if (Common.BothEmpty(current, data) || current == data) return;
  // An empty value removes the key. `changed` is set after either branch, on the line below.
  if (Common.IsEmpty(data)) options.Remove(full);
  else options[full] = data; changed = true;
 }

 public string GetString(string prev, string name)
 {if (this.HasItems == true)
  {NameValueCollection options = this.options; string full = options[TextPairs.FullName(prev, name)];
   if (Common.IsEmpty(full) == false) return full;

   string diff;
   // Fallback lookup: when `prev` has name parts and its base name equals its prev name, each key
   // with that base name and the same last name is checked. Its bracketed text is split on commas,
   // and a key matches if any entry, joined to the base name, equals `prev`. Entries are checked
   // from last to first.
   string baseName = BaseStrings.BaseName(prev);
   if (BaseStrings.HasNameParts(prev)
    && baseName == BaseStrings.PrevName(prev))
    foreach (string one in options.AllKeys)
     if (baseName == BaseStrings.BaseName(one)
      && name     == BaseStrings.LastName(one))
      {int start = 0, length = 0; diff = Common.GetInBrackets(one, ref start, ref length, true);
       if (Common.IsEmpty(diff) == false)
       {string[] list = Common.Split(diff, ',');
        for (int loop = list.Length - 1; loop >= 0; loop--)
         if (BaseStrings.WholeName(baseName, list[loop].Trim()) == prev)
          return options[one];
	   } 
      }
  }
  return null;
 }

 public void Refresh()
 {this.SavePairs();
  options.Clear();
  this.LoadPairs();
 }

 private void LoadPairs()
 {if (File.Exists(this.filePath) == false) return;
  // `before` stays true until the first valid pair, so lines up to that point go into `starting`.
  bool before = true; StreamReader reader = null;
  this.ending = new StringCollection(); this.starting = new StringCollection();
  try
  {// 2017-11-23 Removing the preableship from the Options & CustomStrings files saved in Unicode...
   // A `StreamReader` opened this way detects and drops the UTF-8 byte order mark that `SavePairs`
   // writes.
   reader = new StreamReader(this.filePath);
   string data;
   while ((data = reader.ReadLine()) != null)
   {string path, text; bool valid;
    if (Settings.GetPair(data, out path, out text, out valid) == true && valid == true)
    {options.Add(path, text); before = false;
     // `ending` is reset at every pair, so it keeps only the lines after the last pair, and
     // non-pair lines between pairs are dropped.
     this.ending.Clear();
	}
    else if (before) starting.Add(data);
         else ending.Add(data);
  }} catch {}
  Common.Dispose(reader);
 }

 public void SavePairs()
 {if (changed == false) return; // Return if nothing to save...
  changed = false;
  bool noEnd = Common.StringListIsEmpty(ending), noStart = Common.StringListIsEmpty(starting);
  // With no pairs and no extra lines, the file is deleted instead of written.
  if (noEnd && noStart && this.HasItems == false)
  {Paths.DeleteFile(filePath, false); return;}
  StreamWriter writer = null;
  try
  {writer = new StreamWriter(filePath, false); Files.WritePreamble(writer);
   if (noStart == false) writer.Write(Common.ToString(starting));
   // Sorting once more, just in case it was added, while the options weren't loaded...
   string[] keys = options.AllKeys; Array.Sort(keys);
   string prev = null, next;
   foreach (string key in keys)
   {next = BaseStrings.PrevName(key);
    // A blank line separates sections: keys "A.x", "A.y", "B.z" get a blank line before "B.z".
    if (Common.IsEmpty(prev) == false && prev != next) writer.WriteLine();
    prev = next;
    writer.WriteLine(Common.AddNext(key, options[key], " = "));
   }
   if (noEnd == false) writer.Write(Common.ToString(ending));
  } catch {}
  Common.Dispose(writer);
 }

 /// <summary>
 /// An empty section or name becomes "Default", matching `Options.TestName`.
 /// </summary>
 private static string FullName(string prev, string name)
 {return BaseStrings.WholeName(Options.TestName(prev), Options.TestName(name));}
}
