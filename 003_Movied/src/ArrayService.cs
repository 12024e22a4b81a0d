using System;
using System.Collections;
using System.Collections.Specialized;

public static class ArrayService
{
    public static IComparer ByWidthComparer = new WidthComparer();

    /// <summary>
    /// Converts to array.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <param name="itemType">Type of the item.</param>
    /// <returns></returns>
    public static Array ToArray(ICollection list, Type itemType)
    {
        // Throws if an element cannot be stored as itemType.
        Array result = Array.CreateInstance(itemType, list.Count);
        list.CopyTo(result, 0);

        return result;
    }

    /// <summary>
    /// Converts to stringarray.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <returns></returns>
    public static string[] ToStringArray(ICollection list)
    {
        return (string[])ToArray(list, typeof(string));
    }

    /// <summary>
    /// Return the list as an array of strings.
    /// </summary>
    /// <param name="list">The list.</param>
    public static string[] ToArray(StringCollection list)
    {
        return ToStringArray(list);
    }

    /// <summary>
    /// Creates an arraylist from an array.
    /// </summary>
    /// <param name="array">The array.</param>
    /// <returns></returns>
    public static ArrayList ToArrayList(Array array)
    {
        ArrayList list = new ArrayList();

        list.AddRange(array);

        return list;
    }

    /// <summary>
    /// Return one item as a list.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns></returns>
    public static StringCollection GetList(string item)
    {
        StringCollection list = new StringCollection();

        // An empty or null item gives an empty list rather than a list holding one blank entry.
        if (!Common.IsEmpty(item))
        {
            list.Add(item);
        }

        return list;
    }

    /// <summary>
    /// Append the string collection b to the string collection a.
    /// </summary>
    /// <param name="a">List A</param>
    /// <param name="b">List B</param>
    /// <returns></returns>
    public static StringCollection AddToCollection(StringCollection a, StringCollection b)
    {
        if (!Common.IsEmpty(b))
        {
            string[] bs = new string[b.Count];

            b.CopyTo(bs, 0);
            // Items of b are appended to a itself, so a is changed and also returned; a null or
            // empty b leaves a untouched.
            a.AddRange(bs);
        }

        return a;
    }

    /// <summary>
    /// Combines the collections a and b to one collection.
    /// </summary>
    /// <param name="a">List A</param>
    /// <param name="b">List B</param>
    /// <returns></returns>
    public static StringCollection CombineCollections(StringCollection a, StringCollection b)
    {
        // Starting from a new collection leaves both inputs unchanged.
        return AddToCollection(AddToCollection(new StringCollection(), a), b);
    }

    public static int GetAsInt32(bool[] array)
    {
        int data = 0;

        // Only the first 32 flags fit; a shift count of 32 or more wraps modulo 32 in C#, so
        // longer arrays overwrite low bits.
        for (int index = 0; index < array.Length; index++)
        {
            if (array[index])
            {
                data |= 1 << index;
            }
        }

        return data;
    }

    /// <summary>
    /// Fills the given array from the bits of data and returns data unchanged; index 0 is the
    /// lowest bit.
    /// </summary>
    public static int GetAsArray(bool[] array, int data)
    {
        if (!Common.IsEmpty(array))
        {
            for (int index = 0; index < array.Length; index++)
            {
                array[index] = (data & (1 << index)) != 0;
            }
        }

        return data;
    }

    /// <summary>
    /// Nothings to the sort.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <returns></returns>
    public static bool NothingToSort(ICollection list)
    {
        return (list == null) || (list.Count < 2);
    }

    /// <summary>
    /// Sorts the specified keys.
    /// </summary>
    /// <param name="keys">The keys.</param>
    /// <param name="arrays">The arrays.</param>
    public static void Sort(Array keys, params Array[] arrays)
    {
        if (!NothingToSort(keys))
        {
            foreach (Array array in arrays)
            {
                if (array != null)
                {
                    // Each paired array is sorted against a fresh copy of the keys, so the keys
                    // keep their order until every array is reordered; the keys are sorted last.
                    Array.Sort((Array)keys.Clone(), array);
                }
            }

            Array.Sort(keys);
        }
    }

    /// <summary>
    /// Sorts the specified keys.
    /// </summary>
    /// <param name="keys">The keys.</param>
    /// <param name="arrays">The arrays.</param>
    public static void Sort(ArrayList keys, params ArrayList[] arrays)
    {
        if (!NothingToSort(keys))
        {
            Array cloneArray;

            foreach (ArrayList arrayList in arrays)
            {
                if (arrayList != null)
                {
                    cloneArray = arrayList.ToArray();
                    // keys.ToArray() is a copy, so the keys list stays unsorted until every paired
                    // list is rebuilt from its sorted copy.
                    Array.Sort(keys.ToArray(), cloneArray);

                    arrayList.Clear();
                    arrayList.AddRange(cloneArray);
                }
            }

            keys.Sort();
        }
    }

    public static void Sort(ArrayList keys, ArrayList data)
    {
        Sort(keys, new ArrayList[] { data });
    }

    /// <summary>
    /// Fills the specified list.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <param name="array">The array.</param>
    public static void FillList(StringCollection list, Array array)
    {
        list.Clear();
        // The cast requires a string array; any other element type throws.
        list.AddRange((string[])array);
    }

    /// <summary>
    /// Sorts the specified list.
    /// </summary>
    /// <param name="list">The list.</param>
    public static void Sort(StringCollection list)
    {
        if (!NothingToSort(list))
        {
            FillList(list, Sort(list, typeof(string)));
        }
    }

    /// <summary>
    /// Sorts the specified list.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <param name="itemType">Type of the item.</param>
    /// <returns></returns>
    public static Array Sort(ICollection list, Type itemType)
    {
        Array array = ToArray(list, itemType);

        Array.Sort(array);

        return array;
    }

    /// <summary>
    /// Sorts the specified keys.
    /// </summary>
    /// <param name="keys">The keys.</param>
    /// <param name="list">The list.</param>
    public static void Sort(Array keys, StringCollection list)
    {
        if (!NothingToSort(keys))
        {
            Array array = ToArray(list, typeof(string));

            // Keys and list are reordered together; the list must have at least as many items as
            // the keys.
            Array.Sort(keys, array);
            FillList(list, array);
        }
    }

    public static void SortByWidth(Array keys, Array items)
    {
        Array.Sort(keys, items, ByWidthComparer);
    }

    public static Array SortByWidth(ICollection list, Type itemType)
    {
        Array array = ToArray(list, itemType);

        Array.Sort(array, ByWidthComparer);

        return array;
    }

    public static void SortByWidth(Array keys, Array items, Array nexts)
    {
        // items is sorted against a copy so keys are still in original order when they then sort
        // nexts.
        Array.Sort((Array)keys.Clone(), items, ByWidthComparer);
        Array.Sort(keys, nexts, ByWidthComparer);
    }

    /// <summary>
    /// Clears the specified array.
    /// </summary>
    /// <param name="array">The array.</param>
    public static void Clear(Array array)
    {
        if (array != null)
        {
            Array.Clear(array, 0, array.Length);
        }
    }

    public static void Copy(Array source, Array target)
    {
        Array.Copy(source, target, source.Length);
    }

    /// <summary>
    /// Compares two list to see if they contain the same items,
    /// but not necessarily in the same position.
    /// </summary>
    /// <param name="a">The a.</param>
    /// <param name="b">The b.</param>
    /// <returns>true if they are equal</returns>
    public static bool SameItems(ArrayList a, ArrayList b)
    {
        // Counts are compared but duplicates are not: [x, x, y] and [x, y, y] count as the same.
        if (a.Count != b.Count)
        {
            return false;
        }

        foreach (object item in a)
        {
            if (!b.Contains(item))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Return whether the two arrays are equal.
    /// </summary>
    /// <param name="array1">The array1.</param>
    /// <param name="array2">The array2.</param>
    /// <param name="sameLength">if set to <c>true</c> [same length].</param>
    /// <returns></returns>
    public static bool Equals(byte[] array1, byte[] array2, bool sameLength)
    {

        // With sameLength false, array2 only needs to be at least as long as array1.
        return (!sameLength || (array1.Length == array2.Length)) && Equals(array1, array2, array1.Length);
    }

    /// <summary>
    /// Return whether the two arrays are equal.
    /// </summary>
    /// <param name="array1">The array1.</param>
    /// <param name="array2">The array2.</param>
    /// <param name="count">The count.</param>
    /// <returns></returns>
    public static bool Equals(byte[] array1, byte[] array2, int count)
    {
        // The same reference, including two nulls, is always equal.
        if (!object.ReferenceEquals(array1, array2))
        {
            if ((array1 == null) || (array2 == null) || (array1.Length < count) || (array2.Length < count))
            {
                return false;
            }

            for (int index = 0; index < count; index++)
            {
                if (array1[index] != array2[index])
                {
                    return false;
                }
            }
        }

        return true;
    }

    public static int CalcBytesCRC(byte[] bytes, int count, bool zero)
    {
        int result = 0;
        int length = bytes.Length;

        // A count of zero, negative or beyond the array means the whole array.
        if ((count <= 0) || (count > length))
        {
            count = length;
        }

        for (int index = 0; index < count; index++)
        {
            // Each byte is shifted by its index mod 24, so byte 25 is shifted by 1; the sum may
            // overflow and wrap silently.
            result += bytes[index] << index % 24;
        }

        // When zero results are not wanted, the sum is retried on half the bytes; retries stop
        // once fewer than two bytes remain, and zero is then returned.
        if (!zero && (result == 0) && (count > 1))
        {
            return CalcBytesCRC(bytes, count / 2, zero);
        }

        return result;
    }
}
