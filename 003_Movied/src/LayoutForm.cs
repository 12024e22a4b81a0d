// Delegates

public delegate bool CanDoCallback (string name) ;
/// <summary>
/// Takes a color to apply.
/// </summary>
public delegate void ColorCallback (System.Drawing.Color color) ;
/// <summary>
/// Writes a value of the named type, returning a success flag.
/// </summary>
public delegate bool WriteTypeField (System.IO.BinaryWriter writer, string typeName, object value) ;
/// <summary>
/// Reads back a value of the named type.
/// </summary>
public delegate object ReadTypeField (System.IO.BinaryReader reader, string typeName) ;
