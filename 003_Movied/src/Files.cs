/*
 * Text and binary file helpers. Lines are read and written as UTF-8, and a byte order mark is
 * written only when a file is started fresh. Messages and exceptions are appended to log files
 * under `Paths.GetCommonPath`. `Decompress` inflates one file into another, and `ReadFile` loads a
 * whole file into bytes. Read and write errors are swallowed, so callers get partial lines, no
 * write or null, except in `Decompress`, where they propagate.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using System.Collections.Specialized;

public static class Files
{
 public static StringCollection ReadLines(string filePath)
 {StringCollection lines = new StringCollection();
 // Read all the lines of a textfile into a StringCollection.
  if (File.Exists(filePath))
  {StreamReader reader = null;
   try
   {// 2024-03-19 Will ensure that Japanese & other Unicode text will be displayed correctly.
	// Note that a 'UTF-8 file header' is always prepended, please look below.
	reader = new StreamReader(filePath, Encoding.UTF8);
    string line;
    while ((line = reader.ReadLine()) != null)
	 lines.Add(line);
   }
   catch {}
   // The reader is disposed outside the try, so it is closed even after a caught failure; lines
   // read before the failure are kept.
   Common.Dispose(reader);
  }
  return lines;
 }

 public static void WritePreamble(StreamWriter writer)
 {// 2024-03-19 Adding the UTF-8 byte marker at the beginning of the file....
  byte[] preamble = Encoding.UTF8.GetPreamble();
  writer.BaseStream.Write(preamble, 0, preamble.Length);
 }

 public static void WriteLines(string filePath, string lines)
 {Files.WriteLines(filePath, lines, false);}

 public static void WriteLines(string filePath, StringCollection lines)
 {Files.WriteLines(filePath, Common.ToString(lines));}

 public static void WriteLines(string filePath, string lines, bool append)
 {// 2024-03-19 Will ensure that Japanese & other Unicode text will be displayed correctly...
  // The marker is written only when the file is overwritten, missing or empty, so appending never
  // puts a marker in the middle of the text.
  bool writePreamble = !append || !File.Exists(filePath) || FileSystem.GetFileSize(filePath) == 0;
  StreamWriter writer = null;
  try
  {writer = new StreamWriter(filePath, append);
   // The preamble goes straight to the base stream because `StreamWriter(path, append)` writes
   // UTF-8 without one.
   if (writePreamble) Files.WritePreamble(writer);
   writer.Write(lines);
  }
  catch {}
  Common.Dispose(writer);
 }


 public static string AddNextLine(string line, string plus)
 {return Files.AddNextLine(line, plus, false);}

 /// <summary>
 /// A null `plus` or null last part adds nothing, so `AddNextLine("a", "b")` gives "a" + "b" +
 /// CRLF, and `plusTwo` adds a blank line after it.
 /// </summary>
 public static string AddNextLine(string line, string plus, bool plusTwo)
 {return line + plus + "\r\n" + (plusTwo ? "\r\n" : null);}


 /// <summary>
 /// Each entry holds the exception type and message, then a blank line, then the stack trace, under
 /// a header.
 /// </summary>
 public static void SaveException(Exception ex)
 {Files.SaveMessage("Exceptions", Files.AddNextLine(Common.ForNext(ex.GetType().Name, ex.Message), null, true) + ex.StackTrace, true);}

 public static void SaveMessage(string fileName, string message, bool header)
 {// 2009-04-02: Exceptions are identified by the version...
  string msg = null;
  string ver = Application.ProductVersion;
  if (header)
  {string head = "v. " + Common.ForNext(ver, DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
   // The header is a 92-dash rule, the version and time line, and an underline as long as that
   // line.
   msg = Files.AddNextLine(msg, new string('-', 92));
   msg = Files.AddNextLine(msg,   head);
   msg = Files.AddNextLine(msg,   new string('-', head.Length));
  }
  // A name without an extension gets "_" + product version + ".txt", so each version logs to its
  // own file; the text is always appended.
  Files.WriteLines(Paths.GetCommonPath(
   Path.HasExtension(fileName) ? fileName : fileName + "_" + ver + ".txt"), Files.AddNextLine(msg, message, true), true);
 }

 public static void Decompress(string sourcePath, string targetPath)
 {Stream source = null, target = null;
  try
  {source = new Decompress(sourcePath); target = new FileWriter(targetPath);
   // Copies in 4096-byte blocks and stops after the first read that returns fewer bytes than a
   // full block.
   byte[] bytes; int blockSize = 4096; bytes = new byte[blockSize];
   int count; do
   {count = source.Read(bytes, 0, blockSize); target.Write(bytes, 0, count);}
   while (count == blockSize);
  }
  finally
  {
   // Both streams are closed in `finally`, the target first, even when the copy throws.
   Common.Dispose(target); Common.Dispose(source);
  }
 }

 public static byte[] ReadFile(string path)
 {byte[] bytes;
  FileReader reader = null;
  // The buffer is sized from the file length; any failure leaves the result null.
  try {reader = new FileReader(path); bytes = new byte[(int) reader.Length]; reader.Read(bytes);}
  catch {bytes = null;}
  finally {Common.Dispose(reader);}
  return bytes;
 }
}
