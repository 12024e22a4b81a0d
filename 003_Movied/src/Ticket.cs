/*
 * Binary reader and writer opened on a path through FileReader and FileWriter streams.
 */
using System.IO;

//*>>-------------- Universal reader --------------<<*//
public class TypeReader: BinaryReader
{
 public TypeReader (string path) : base(new FileReader(path)) {}
}

//*>>-------------- Universal writer --------------<<*//
public class TypeWriter: BinaryWriter
{
 public TypeWriter (string path) : base(new FileWriter(path)) {}
}
