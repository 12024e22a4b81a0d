/*
 * Static helpers that copy collections into typed arrays, sort arrays and string lists, pack bool
 * arrays into int bit masks and back, and add up bytes into a number. In the sort overloads the
 * key array drives `Array.Sort(keys, items)`, so each dependent array or list is reordered to
 * match its keys. The width-based overloads share the single `WidthComparer` in `ByWidthComparer`.
 * The key-based sorts do nothing unless `Common.ToSort` accepts the keys.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;

public static class Arrays
{
 /// <summary>
 /// The array is created with `itemType` so callers can cast the result, as `ToStringArray` does
 /// with `string[]`; `CopyTo` throws if an item can't be stored as that type.
 /// </summary>
 public static Array ToArray(ICollection list, Type itemType)
 {Array array = Array.CreateInstance(itemType, list.Count);
  list.CopyTo(array, 0); return array;
 }

 public static string[] ToStringArray(ICollection list)
 {return (string[]) ToArray(list, typeof(string));}

 public static string[] ToArray(StringCollection list)
 {return ToStringArray(list);}

 public static StringCollection GetList(string item)
 {StringCollection list = new StringCollection();
  if (Common.IsEmpty(item) == false) list.Add(item);
  return list;
 }

 public static StringCollection Add(StringCollection a, StringCollection b)
 {if (Common.IsEmpty(b) == false)
  {string[] list = new string[b.Count]; b.CopyTo(list, 0);
   a.AddRange(list);
  }
  return a;
 }

 public static int SetArray(bool[] array)
 {int data = 0;
  for (int loop = 0; loop < array.Length; loop++)
   if (array[loop]) data = Common.SetBit(data, loop, true);
  return data;
 }

 /// <summary>
 /// This is the inverse of the overload above: each element gets the bit at its own index. `data`
 /// is returned unchanged, and a null or empty array is left alone.
 /// </summary>
 public static int SetArray(bool[] array, int data)
 {if (Common.IsEmpty(array) == false)
   for (int loop = 0; loop < array.Length; loop++)
    array[loop] = Common.HasBit(data, loop);
  return data;
 }

 public static void Sort(Array keys, params Array[] arrays)
 {if (Common.ToSort(keys) == true)
  {
   // Each dependent array is sorted against its own clone of the keys, so the keys keep their
   // first order until every array has followed it.
   foreach (Array array in arrays)
    if (array != null)
     Array.Sort((Array) keys.Clone(), array);
   // The keys are sorted last; sorting them first would leave nothing to reorder the other arrays
   // by.
   Array.Sort(keys);
  }
 }

 public static void Sort(ArrayList keys, ArrayList list)
 {if (list != null && Common.ToSort(keys) == true)
  {Array array = list.ToArray();
   // The items are sorted through array copies and written back into `list`; the key list is then
   // sorted on its own with `keys.Sort()`.
   Array.Sort(keys.ToArray(), array); list.Clear();
   list.AddRange(array); keys.Sort();
  }
 }

 public static void Sort(Array keys, StringCollection list)
 {if (Common.ToSort(keys) == true)
  {Array array = Arrays.ToArray(list, typeof(string));
   // Here `keys` itself is sorted in place, and `list` is rebuilt from the reordered copy.
   Array.Sort(keys, array); Fill(list, array);
  }
 }

 public static Array Sort(ICollection list, Type itemType)
 {Array array = Arrays.ToArray(list, itemType); Array.Sort(array);
  return array;
 }

 public static void Sort(StringCollection list)
 {if (Common.ToSort(list) == true)
  Arrays.Fill(list, Arrays.Sort(list, typeof(string)));
 }

 public static void Fill(StringCollection list, Array array)
 {list.Clear(); list.AddRange((string[]) array);}

 public static IComparer ByWidthComparer = new WidthComparer();

 public static void SortByWidth(Array keys, Array items)
 {Array.Sort(keys, items, ByWidthComparer);}

 public static Array SortByWidth(ICollection list, Type itemType)
 {Array keys = Arrays.ToArray(list, itemType); Array.Sort(keys, ByWidthComparer);
  return keys;
 }

 public static void SortByWidth(Array keys, Array items, Array nexts)
 {Array.Sort((Array) keys.Clone(), items, ByWidthComparer);
  Array.Sort(keys, nexts, ByWidthComparer);
 }

 public static void Clear(Array array)
 {if (array != null) Array.Clear(array, 0, array.Length);}

 public static void Copy(Array source, Array target)
 {Array.Copy(source, target, source.Length);}

 public static bool SameItems(ArrayList a, ArrayList b)
 {if (a.Count != b.Count) return false;
  // Only presence is checked, not how often an item occurs: [x, x, y] and [x, y, y] count as the
  // same.
  foreach (object one in a) if (b.Contains(one) == false) return false;
  return true;
 }

 public static int CalcBytes(byte[] bytes, int count, bool zero)
 {int value = 0;
  int size = bytes.Length;
  // A zero, negative or too-large count means the whole array.
  if (count <= 0 || count > size) count = size;
  for (int loop = 0; loop < count; loop++)
   value += bytes[loop] << (loop % 24);
  // When `zero` is false and the sum is 0, the sum is retried over the first half, for example
  // counts 8, 4, 2, 1; it stops once half the count is 0.
  if (!zero && value == 0 && count / 2 > 0) return CalcBytes(bytes, count / 2, zero);
  return value;
 }
}
