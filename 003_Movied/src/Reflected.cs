/*
 * Reflection helpers to invoke methods and get or set fields and properties by name, on an
 * object's public instance members or a type's public static members. Failures give null or do
 * nothing. `WriteFields` and `ReadFields` turn an object's public instance fields into a binary
 * record and back. Fields are taken from the most basic type down and encoded by their type name,
 * so both sides rely on the same field order and types. Arrays have no length prefix, so the
 * existing array's length decides how many elements are read. Setting `Partly` before a read stops
 * it at the first field marked with that attribute; the read resets `Partly` to null afterwards.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

public static class Reflected
{
 private const BindingFlags bindItem = BindingFlags.Instance | BindingFlags.Public;
 /// <summary>
 /// `FlattenHierarchy` lets static lookups find public static members inherited from base types.
 /// </summary>
 private const BindingFlags bindType = BindingFlags.Static   | BindingFlags.Public | BindingFlags.FlattenHierarchy;

 /// <summary>
 /// Attribute type that cuts `ReadFields` short; it is cleared after every read.
 /// </summary>
 public static Type Partly;

 //______________________________________________________ Methods ___

 public static object Invoke(object unit, string name)
 {return Reflected.Invoke(unit, name, null);}

 public static object Invoke(object unit, string name, object data)
 {
  // Wraps the value as the only argument. A bare null literal binds to the `params object[]`
  // overload instead, since `object[]` is the more specific type, so a parameterless method gets
  // no arguments.
  return Reflected.Invoke(unit, name, new object[] {data});
 }

/// <summary>
/// Returns the method's result, or null when `unit` or `name` is null, no public instance method
/// matches, or the call throws; a void method also yields null.
/// </summary>
public static object Invoke(object unit, string name, params object[] data)
 {MethodInfo info = (unit == null) || (name == null) ? null :
  unit.GetType().GetMethod(name, Reflected.bindItem);
  if (info != null)
   try {return info.Invoke(unit, data);} catch {}
  return null;
 }

 //____________________________________________________ Properties ___

 public static object GetProperty(object unit, string name)
 {return GetProperty(unit, Reflected.GetPropertyInfo(unit, name));}

 public static object GetProperty(object unit, PropertyInfo info)
 {
  // A missing or write-only property, or a getter that throws, gives null.
  if (info != null && info.CanRead)
   try {return info.GetValue(unit, null);} catch {}
  return null;
 }

 public static void SetProperty(object unit, string name, object data)
 {SetProperty(unit, GetPropertyInfo(unit, name), data);}

 public static void SetProperty(object unit, PropertyInfo info, object data)
 {if (info != null && info.CanWrite)
  {
   try
   {if (data == null || data == DBNull.Value) // 2009-05-24: Preventing: 'Null object cannot be converted to a value type'...
     data = Common.GetEmptyData(info.PropertyType); 
    // Write-only or read-only checks aside, setter exceptions are swallowed.
    info.SetValue(unit, data, null);
   }
   catch {}
  }
 }

 public static PropertyInfo GetPropertyInfo(Type type, string name)
 {return (type == null) || (name == null) ? null : type.GetProperty(name, Reflected.bindType);}

 public static PropertyInfo GetPropertyInfo(object unit, string name)
 {return (unit == null) || (name == null) ? null :
  unit.GetType().GetProperty(name, Reflected.bindItem);
 }

 //_____________________________________________________ Fields ___

 public static object GetField(object unit, string name)
 {return Reflected.GetField(unit, Reflected.GetFieldInfo(unit, name));}

 public static object GetField(object unit, FieldInfo info)
 {
  if (info != null)
   try {return info.GetValue(unit);} catch {}
  return null;
 }

 public static void SetField(object unit, string name, object data)
 {SetField(unit, GetFieldInfo(unit, name), data);}

 public static void SetField(object unit, FieldInfo info, object data)
 {
  // Null data is never written and readonly fields are skipped, so a field can't be cleared
  // through this method.
  if (info != null && data != null && !info.IsInitOnly)
   try {info.SetValue(unit, data);} catch {}
 }

 public static FieldInfo GetFieldInfo(Type type, string name)
 {return (type == null) || (name == null) ? null : type.GetField(name, Reflected.bindType);}

 public static FieldInfo GetFieldInfo(object unit, string name)
 {return (unit == null) || (name == null) ? null :
  unit.GetType().GetField(name, Reflected.bindItem);
 }

 public static IEnumerator GetFields(object unit)
 {ArrayList list = new ArrayList();
  ArrayList bases = new ArrayList();

  // The type chain is collected from the runtime type up, excluding `object`, then walked in
  // reverse so base-class fields come first; `DeclaredOnly` keeps each field from appearing twice.
  for (Type type = unit.GetType(); type != typeof(object); type = type.BaseType)
   bases.Add(type);
  for (int loop = bases.Count - 1; loop >= 0; loop--)
   list.AddRange(((Type) bases[loop]).GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public));

  return list.GetEnumerator();
 }

 //=====================================================

 public static string GetItemString(object unit, string name)
 {return GetDataString(GetItemValue(unit, name));}

 public static string GetDataString(object data)
 {
  // `DateTime` becomes a short date, a `string[]` is joined, and an empty array gives null.
  if (Common.NotEmpty(data))
  {if (data is DateTime) return Common.ToShortDateString(((DateTime) data));
   string[] list = data as string[];
   if (list != null)
    if (list.Length == 0) return null; else return Common.ToString(list);
   return data.ToString();
  }
  // A bool that `Common.NotEmpty` rejects still yields "False" rather than null.
  if (data is bool) return bool.FalseString;
  return null;
 }

 //=====================================================
 public static object GetItemValue(object unit, string name)
 {FieldInfo info = GetFieldInfo(unit, name);
  // A field wins over a property of the same name, as in the setters below.
  if (info != null) return GetField(unit, info);
  return GetProperty(unit, name);
 }

 public static void SetItemValue(object unit, string name, object data)
 {FieldInfo info = GetFieldInfo(unit, name);
  if (info != null) SetField(unit, info, data);
  else SetProperty(unit, name, data);
 }

 public static void SetItemString(object unit, string name, string data)
 {
  FieldInfo info = GetFieldInfo(unit, name);
  // The text is converted to the member's declared type before it is stored.
  if (info != null) SetField(unit, info, Converters.ConvertFrom(info.FieldType, data));
  else
  {PropertyInfo info2 = GetPropertyInfo(unit, name);
   if (info2 != null) SetProperty(unit, info2, Converters.ConvertFrom(info2.PropertyType, data));
  }
 }

 public static object GetDataValue(Type type, string name)
 {FieldInfo info = GetFieldInfo(type, name);
  // A null instance selects the static member found by `bindType`.
  return info != null ? GetField(null, info) : GetProperty(null, GetPropertyInfo(type, name));
 }

 public static void SetDataValue(Type type, string name, object data)
 {FieldInfo info = GetFieldInfo(type, name);
  if (info != null) SetField(null, info, data);
  else SetProperty(null, GetPropertyInfo(type, name), data);
 }

 public static ArrayList GetProperties(Type type)
 {ArrayList list = new ArrayList();
  foreach (PropertyInfo info in type.GetProperties(Reflected.bindType))
   list.Add(info.GetValue(null, null));
  return list;
 }

 //=====================================================

 public static void ReadFields(object unit, BinaryReader reader)
 {
  try
  {Type partly = Reflected.Partly, type;
   IEnumerator items = Reflected.GetFields(unit);
   while (items.MoveNext())
   {FieldInfo info = (FieldInfo) items.Current;
    // Reading stops when the stream is exhausted, so a shorter record leaves the remaining fields
    // at their current values.
    if (reader.BaseStream.Position >= reader.BaseStream.Length ||
     (partly != null && info.IsDefined(partly, false))) break;
    type = info.FieldType;
    if (type.IsArray)
    {Array array = (Array) info.GetValue(unit);
     if (array != null)
     {int size = array.Length; string name = type.GetElementType().Name;
      for (int loop = 0; loop < size; loop++)
       array.SetValue(ReadValue(reader, name), loop);
	 }
    }
    else
    {bool isEnum = type.IsEnum;
     // Enums are read as their underlying integer type and converted back with `Enum.ToObject`.
     object data = ReadValue(reader, isEnum ? Enum.GetUnderlyingType(type).Name : type.Name);
     // Unknown type names read nothing and return null, so the field keeps its value and the
     // stream stays aligned with the writer, which also skips them.
     if (data != null) info.SetValue(unit, isEnum ? Enum.ToObject(type, data) : data);
   }}
  }
  catch {}
  finally
  {Reflected.Partly = null;}
 }

 private static object ReadValue(BinaryReader reader, string typeName)
 {switch (typeName)
  {
   case "Boolean":  return reader.ReadBoolean();
   case "String":   return reader.ReadString();
   case "Single":   return reader.ReadSingle ();
   case "UInt16":   return reader.ReadUInt16();
   case "Int16":    return reader.ReadInt16  ();
   case "UInt32":   return reader.ReadUInt32();
   case "Int32":    return reader.ReadInt32  ();
   case "Byte":     return reader.ReadByte   ();
   case "Char":     return reader.ReadChar   ();
   // A colour takes two Int32 values, the ARGB value then the `KnownColor` number, in the order
   // `WriteValue` writes them.
   case "Color":    return Common.GetColor(reader.ReadInt32(), reader.ReadInt32());
   case "DateTime": return Reflected.ReadDateTime(reader);
  }
  return null;
 }

 public static void WriteFields(object unit, BinaryWriter writer)
 {try
  {IEnumerator items = Reflected.GetFields(unit);
   while (items.MoveNext())
   {FieldInfo info = (FieldInfo) items.Current;
    Type type = info.FieldType; object data = info.GetValue(unit);
    if (type.IsArray)
    {Array array = (Array) data; int size = array == null ? 0 : array.Length;
     string name = type.GetElementType().Name;
     for (int loop = 0; loop < size; loop++)
	  Reflected.WriteValue(writer, name, array.GetValue(loop));
    }
    else
    {if (type.IsEnum) type = Enum.GetUnderlyingType(type);
     Reflected.WriteValue(writer, type.Name, data);
   }}
  }
  catch {}
 }

 private static void WriteValue(BinaryWriter writer, string typeName, object data)
 {
  switch (typeName)
  {
   case "Boolean":  writer.Write(         (bool) data  ); break;
   // A null string is written as empty, so it reads back as "" rather than null.
   case "String":   writer.Write(data == null ? string.Empty : (string) data); break;
   case "Single":   writer.Write(        (float) data  ); break;
   // UInt16 and Int16 take two bytes each, as ReadValue reads them.
   case "UInt16":   writer.Write(       (ushort) data  ); break;
   case "Int16":    writer.Write(        (short) data  ); break;
   case "UInt32":   writer.Write(         (uint) data  ); break;
   case "Int32":    writer.Write(          (int) data  ); break;
   case "Byte":     writer.Write(        (byte) data  ); break;
   case "Char":     writer.Write(        (char) data  ); break;
   case "Color":    writer.Write(      ((Color) data  ).ToArgb());
                    writer.Write((int) ((Color) data  ).ToKnownColor()); break;
   // `DateTime` is stored as Int64 ticks, which `ReadDateTime` reads back.
   case "DateTime": writer.Write( ((DateTime)data).Ticks);          break;
  }
 }

 public static DateTime ReadDateTime(BinaryReader reader)
 {long ticks = reader.ReadInt64();
  // Ticks outside the `DateTime` range, for example from a damaged record, give `MinValue` instead
  // of throwing.
  return ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks ? DateTime.MinValue : new DateTime(ticks);
 }

 public static InputLanguage ReadLanguage(BinaryReader reader)
 {return InputLanguage.FromCulture(new CultureInfo(reader.ReadInt32()));}

 public static void WriteLanguage(BinaryWriter writer, InputLanguage item)
 {writer.Write(item.Culture.LCID);}
}
