/*
 * Thin `FileStream` subclasses: a reader that opens an existing file read-only while others may
 * still read it, a writer that creates or overwrites a file, and a `DeflateStream` that inflates a
 * file through such a reader.
 */
using System.IO;
using System.IO.Compression;

public class FileReader : FileStream
{
 public FileReader(string path) : base(path, FileMode.Open, FileAccess.Read, FileShare.Read)
 {
 }

 public int Read(byte[] bytes)
 {return Read(bytes, bytes.Length);}

 public int Read(byte[] bytes, int plus)
 {
  return this.Read(bytes, 0, plus);
 }

 public uint GetMedia()
 {
  // The whole file is read into one buffer sized from its length.
  int size = (int) this.Length; byte[] array = new byte[size];
  size = this.Read(array, size);
  // A read count outside the buffer is replaced by the full buffer length.
  if (size < 0 || size > array.Length) size = array.Length;
  // The bytes are summed with the same index-modulo-24 shift as `Arrays.CalcBytes`, but into a
  // uint.
  uint value = 0; for (int loop = 0; loop < size; loop++) value += ((uint) array[loop]) << (loop % 24);
  return value;
 } 
}
 
public class FileWriter : FileStream
{
 public FileWriter(string path) : base(path, FileMode.Create, FileAccess.Write)
 {
 }

 public void Write(byte[] bytes)
 {Write(bytes, 0, bytes.Length);}
}

public class Decompress : DeflateStream
{
 public Decompress(string path) : base(new FileReader(path), CompressionMode.Decompress)
 {
 }
}
