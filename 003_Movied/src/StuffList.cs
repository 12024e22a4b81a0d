using System;
using System.IO;
using System.Reflection;
using System.Collections;

//*> StuffList - base storage class
public class StuffList: ConfigFile
{
 protected int count;
 protected ArrayList arrays = new ArrayList();
 protected ArrayList values = new ArrayList();

 //*> StuffList (int count)
 protected StuffList (int count)
  {
   this.count = count;
  }

 //*> int Count - get count of lists
 public int Count {get {return count;}}

 protected Array GetArray (int index)
  {
   return (Array)arrays[index];
  }

 //*> void SetArrays() - init lists
 protected void SetArrays()
  {
   // Column order follows the order of the array fields as returned by reflection; Insert takes
   // its items in that same order.
   IEnumerator fieldlist = Reflected.GetFields (this);

   while (fieldlist.MoveNext())
    {
     FieldInfo field = (FieldInfo)fieldlist.Current;
     Type type = field.FieldType;
     if (type.IsArray)
      {
       Type el = type.GetElementType();
       object empty = Common.GetEmptyData(el);
       Array arr = Array.CreateInstance (el, count);

       arrays.Add(arr);
       values.Add(empty);

       field.SetValue (this, arr);
       // Each column is filled with its type's empty value; an empty slot in the first column
       // marks free space.
       EmptyArray (arr, empty);
      }
    }
  }

 //*> void Add (params object[] items) - Add lists to top
 protected void Add (params object[] items)
  {
   Insert (-1, items);
  }

 /*> int Insert (int place, params object[] items) - Insert lists into some place
       place = -1 means top
  */
 protected int Insert (int place, params object[] items)
  {
   int loopLength = arrays.Count;

   // A call with the wrong number of items, or whose first item is the empty value, changes
   // nothing and returns place unchanged.
   if (items.Length != loopLength || object.Equals(items[0], values[0]))
     return place;

   if (place < 0) place = FindNextItem();

   // When there is no free slot, the oldest row at 0 is dropped and the new item goes into the
   // last row, so the list behaves as a fixed-size queue.
   if (place < 0)
    {
     RemoveFromList(0);
     place = count - 1;
    }

   for (int list = 0; list < loopLength; list++)
     IntoItemList (GetArray(list), place, items[list]);

   return place;
  }

 //*> int FindNextItem() - find top item int
 public int FindNextItem()
  {
   // Index of the first empty slot in the first column, or -1 when the list is full.
   return Array.IndexOf (GetArray(0), values[0]);
  }

 //*> void RemoveFromList (object item) - remove item from last added
 public void RemoveFromList (object item)
  {
   RemoveFromList (Array.LastIndexOf((Array)arrays[0], item));
  }

 //*> void RemoveFromList (int place) - remove item from place
 public void RemoveFromList (int place)
  {
   // Out-of-range places, including -1 from a failed search, are ignored.
   if (place < 0 || place >= count) return;

   for (int index = 0; index < arrays.Count; index++)
     FromItemList (GetArray(index), place, values[index]);
  }

 //*> void Save (StuffList stuff, string path) - save lists if changed
 public static void Save (StuffList stuff, string path)
  {
   if (stuff == null) return;
   // Writes only when changed since loading, or when the file does not yet exist.
   if (stuff.Changed > stuff.Loaded || !File.Exists(path)) stuff.Save(path);
  }

 //*> void Copy (StuffList source, StuffList target) - copy all arrays
 public static void Copy (StuffList source, StuffList target)
  {
   target.Changed = DateTime.Now;

   ArrayList arrays = source.arrays;
   for (int index = 0; index < arrays.Count; index++)
     Arrays.Copy ((Array)arrays[index], (Array)target.arrays[index]);
  }
}
