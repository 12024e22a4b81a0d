using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Provides file services
/// </summary>
public static class FileService
{
    /// <summary>
    /// Reads the specified file lines
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <returns></returns>
    public static StringCollection ReadLines(string filePath)
    {
        StringCollection result = new StringCollection();

        // A missing file and a read that fails part way both yield what was read so far, possibly
        // an empty collection; errors are swallowed.
        if (File.Exists(filePath))
        {
            StreamReader reader = null;

            try
            {
                reader = new StreamReader(filePath, Encoding.UTF8);
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    result.Add(line);
                }
            }
            catch { }

            // The reader is disposed outside the try, so it is released whether or not reading
            // threw.
            Common.Dispose(reader);
        }

        return result;
    }

    /// <summary>
    /// Writes the preamble.
    /// </summary>
    /// <param name="writer">The writer.</param>
    public static void WritePreamble(StreamWriter writer)
    {
        // StreamWriter opened with a path alone does not emit a byte order mark, so the UTF-8 BOM
        // is written by hand onto the base stream.
        byte[] preamble = Encoding.UTF8.GetPreamble();
        writer.BaseStream.Write(preamble, 0, preamble.Length);
    }

    /// <summary>
    /// Writes the lines.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="lines">The lines.</param>
    public static void WriteLines(string filePath, string lines)
    {
        WriteLines(filePath, lines, false);
    }

    /// <summary>
    /// Writes the lines.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="lines">The lines.</param>
    public static void WriteLines(string filePath, StringCollection lines)
    {
        WriteLines(filePath, Common.ToString(lines));
    }

    /// <summary>
    /// Writes the lines.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="lines">The lines.</param>
    /// <param name="append">if set to <c>true</c> [append].</param>
    public static void WriteLines(string filePath, string lines, bool append)
    {
        // The BOM goes in only at the start of a file: on overwrite, on a new file, or on an
        // existing empty one; appending to text already there must not insert it mid-file.
        bool addPreamble = !append || !File.Exists(filePath) || FileSystem.GetFileSize(filePath) == 0;
        StreamWriter writer = null;

        try
        {
            writer = new StreamWriter(filePath, append);

            if (addPreamble)
            {
                WritePreamble(writer);
            }

            writer.Write(lines);
        }
        catch { }

        Common.Dispose(writer);
    }
	
	/// <summary>
	/// Appends a line to the text.
	/// </summary>
	/// <param name="line">The line.</param>
	/// <param name="plus">The plus.</param>
	/// <returns></returns>
	public static string AddNextLine(string line, string plus)
	{
		return AddNextLine(line, plus, false);
	}

	/// <summary>
	/// Appends the next line to the text.
	/// </summary>
	/// <param name="line">The line.</param>
	/// <param name="plus">The plus.</param>
	/// <param name="plusTwo">if set to <c>true</c> [plus two].</param>
	/// <returns></returns>
	public static string AddNextLine(string line, string plus, bool plusTwo)
	{
		// Appending null adds nothing, so plusTwo only decides whether a blank line follows; with
		// line null the result is just plus and the break.
		return line + plus + "\r\n" + (plusTwo ? "\r\n" : null);
	}

	/// <summary>
	/// Saves the exception.
	/// </summary>
	/// <param name="ex">The ex.</param>
	public static void SaveException(Exception ex)
	{
		SaveMessage("Exceptions", AddNextLine(null, Common.ForNext(ex.GetType().Name, ex), true) + ex.StackTrace, true);
	}

	/// <summary>
	/// Saves the message.
	/// </summary>
	/// <param name="fileName">Name of the file.</param>
	/// <param name="message">The message.</param>
	/// <param name="header">if set to <c>true</c> [header].</param>
	public static void SaveMessage(string fileName, string message, bool header)
	{
		string text = null;
		string version = Application.ProductVersion;

		if (header)
		{
			// The header line is underlined with dashes of its own length, under a 92-dash rule
			// that separates entries.
			string symbols = "v. " + Common.ForNext(version, DateTime.Now.ToString("yyyy-MM-dd HH:mm"));

			text = AddNextLine(text, new string('-', 92));
			text = AddNextLine(text, symbols);
			text = AddNextLine(text, new string('-', symbols.Length));
		}

		// A name without an extension gets the product version and .txt, so "Exceptions" with
		// version 1.2 becomes "Exceptions_1.2.txt" and each version logs to its own file.
		string filePath = Paths.GetCommonPath(Path.HasExtension(fileName) ? fileName : fileName + "_" + version + ".txt");

		// Always appends, so the log grows and the BOM is written only when the file is first
		// created or empty.
		WriteLines(filePath, AddNextLine(text, message, true), true);
	}
}
