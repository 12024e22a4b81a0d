/*
 * Keeps a fixed-size history of source, target, volume and date entries in StuffList's parallel
 * arrays. AddToList merges a repeat of a recent entry instead of adding a duplicate, and LastItem
 * formats the newest entry.
 */
using System;

//*> FilesList - list of files
public class FilesList: StuffList
{
 public string[] Sources;  //*# sources path
 public string[] Targets;  //*# incoming path, result path of converting
 public string[] Volumes;  //*# or unc pathinfo.CutInfo
 public DateTime[] InDates;//*# date added to list

 public FilesList (int count) : base(count)
  {
   // A 256-slot list gets config version 49 and any other size 50; ItemName also treats the 256
   // size specially.
   configVersion = (byte)(count == 256 ? 49 : 50);

   SetArrays();
  }

 protected override bool Correct (bool load)
  {
   Correct (Sources, load);
   Correct (Targets, load);
   return true;
  }

 public void AddToList (string source, string target, string volume, bool replace)
  {
   if (target == null) target = "";
   DateTime time = Common.ShortNow(false);
   int last;

   // Scans backward for an entry on the same volume with the same paths, added within 48 hours
   // when replace is set or within 1 hour otherwise.
   for (int item = last = count - 1; item >= 0; item--)
     if (Volumes[item] == volume)
       if ((time - InDates[item]) < TimeSpan.FromHours(replace ? 48 : 1) &&
           Common.SamePaths (Sources[item], source) &&
           Common.SamePaths (Targets[item], target))
        {
         // If the match is already the newest entry, it is updated in place; otherwise it is
         // removed and re-added below, so it becomes the newest.
         if (item == last || item == FindNextItem() - 1)
          {
           Sources[item] = source;
           Targets[item] = target;
           Changed = InDates[item] = time;
           return;
          }

         RemoveFromList (item);
         break;
        }

   Add (source, target, volume, time);
  }

 public string ItemName (int index)
  {
   string name = Targets[index];
   bool transl = false;

   // Falls back to a film title taken from the source path when there is no target, or always for
   // a 256-slot list.
   if (Common.IsEmpty(name) || count == 256) return MainForm.GetFilmTitle (Sources[index], false,ref transl);
   return name;
  }

 public string LastItem
  {
   get
    {
     int first = FindNextItem();
     
     // FindNextItem gives the first empty slot: 0 means an empty list, and -1 means a full list
     // whose newest entry is at count-1.
     if (first == 0) return null;
     if (first < 0) first = count;
     first--;

     return Common.ForNext (InDates[first].ToShortDateString(), ItemName (first));
    }
  }
}
