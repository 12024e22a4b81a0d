extern alias Movied;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

// What the Movied tests do on the program's forms and data, written once for all of them: find a
// control, press a button, answer the dialogs that a command shows, reach a member that the
// program keeps to itself, add a row, write an AVI file.
static class Steps
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static Control Find(Control parent, Func<Control, bool> match)
    {
        foreach (Control control in parent.Controls)
        {
            if (match(control)) return control;
            Control found = Find(control, match);
            if (found != null) return found;
        }
        return null;
    }

    public static Control Find(Control parent, string name)
    {
        return Find(parent, control => control.Name == name);
    }

    public static void Press(Control parent, string button)
    {
        ((Button)Find(parent, control => control is Button && control.Name == button)).PerformClick();
    }

    /// <summary>
    /// Runs the command while a timer answers each modal dialog on top with the next step; a dialog
    /// left with no step is closed. Fails when a step is not taken. Gives the dialogs' type names.
    /// </summary>
    public static List<string> WithDialogs(Action run, params Action<Form>[] steps)
    {
        var seen = new List<string>();
        var queue = new Queue<Action<Form>>(steps);
        Exception error = null;
        var timer = new Timer { Interval = 150 };
        timer.Tick += (sender, ea) =>
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Visible && form.Modal);
            if (top == null) return;
            seen.Add(top.GetType().Name);
            if (queue.Count == 0) { top.Close(); return; }
            try { queue.Dequeue()(top); }
            catch (Exception e) { error = error ?? e; queue.Clear(); top.Close(); }
        };
        timer.Start();
        try { run(); }
        finally { timer.Dispose(); }
        if (error != null) throw error;
        Assert.Empty(queue);
        return seen;
    }

    /// <summary>
    /// A step for WithDialogs that takes a dialog of the type T.
    /// </summary>
    public static Action<Form> Step<T>(Action<T> action) where T : Form
    {
        return form => action(Assert.IsType<T>(form));
    }

    /// <summary>
    /// Calls the method of that name whose parameters take the values: of the object, or for a
    /// type its static one.
    /// </summary>
    public static object Call(object target, string name, params object[] values)
    {
        Type type = target as Type ?? target.GetType();
        return type.GetMethods(Any).First(method => method.Name == name && method.GetParameters().Length == values.Length
                && method.GetParameters().Zip(values, (parameter, value) => value == null || parameter.ParameterType.IsInstanceOfType(value)).All(takes => takes))
            .Invoke(target is Type ? null : target, values);
    }

    /// <summary>
    /// The value of the field of that name: of the object or one of its base classes, or for a type
    /// its static one.
    /// </summary>
    public static T Field<T>(object owner, string name)
    {
        for (Type type = owner as Type ?? owner.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, Any);
            if (field != null) return (T)field.GetValue(owner is Type ? null : owner);
        }
        throw new MissingFieldException(name);
    }

    /// <summary>
    /// Adds a row of the given column names and values to the table and saves it; gives its key.
    /// </summary>
    public static int AddRow(string table, params object[] namesAndValues)
    {
        Movied::VideoDatabase data = Movied::Database.VDatabase;
        DataRow row = data.GetDataTable(table).NewRow();
        for (int index = 0; index < namesAndValues.Length; index += 2)
            row[(string)namesAndValues[index]] = namesAndValues[index + 1];
        return data.UpdateDataRow(table, row);
    }

    static void Chunk(BinaryWriter w, string id, Action<BinaryWriter> body)
    {
        var data = new MemoryStream();
        body(new BinaryWriter(data));
        w.Write(Encoding.ASCII.GetBytes(id));
        w.Write((int)data.Length);
        w.Write(data.ToArray());
    }

    static void List(BinaryWriter w, string type, Action<BinaryWriter> body)
    {
        Chunk(w, "LIST", l => { l.Write(Encoding.ASCII.GetBytes(type)); body(l); });
    }

    static void StreamHeader(BinaryWriter s, string type, string handler, int scale, int rate, int length)
    {
        Chunk(s, "strh", h =>
        {
            h.Write(Encoding.ASCII.GetBytes(type)); h.Write(Encoding.ASCII.GetBytes(handler));
            h.Write(new byte[12]); h.Write(scale); h.Write(rate); h.Write(0); h.Write(length);
            h.Write(new byte[24]);
        });
    }

    /// <summary>
    /// Writes the RIFF headers of an AVI the way ffmpeg writes them: 320x240 XVID at 25 frames a
    /// second, then an MP3-style stream for each audio tag and channel count, and the junk bytes.
    /// </summary>
    public static string WriteAvi(string path, string riffType, int frames, byte[] junk, params short[][] audio)
    {
        using (var w = new BinaryWriter(File.Create(path)))
            Chunk(w, "RIFF", r =>
            {
                r.Write(Encoding.ASCII.GetBytes(riffType));
                List(r, "hdrl", l =>
                {
                    Chunk(l, "avih", a =>
                    {
                        a.Write(40000); a.Write(new byte[12]); a.Write(frames); a.Write(0); a.Write(1 + audio.Length); a.Write(0);
                        a.Write(320); a.Write(240); a.Write(new byte[16]);
                    });
                    List(l, "strl", s =>
                    {
                        StreamHeader(s, "vids", "XVID", 1, 25, frames);
                        Chunk(s, "strf", f =>
                        {
                            f.Write(40); f.Write(320); f.Write(240); f.Write((short)1); f.Write((short)24);
                            f.Write(Encoding.ASCII.GetBytes("XVID")); f.Write(new byte[20]);
                        });
                    });
                    foreach (short[] track in audio)
                        List(l, "strl", s =>
                        {
                            StreamHeader(s, "auds", "\0\0\0\0", 1152, 44100, frames * 43 / 25);
                            Chunk(s, "strf", f => { f.Write(track[0]); f.Write(track[1]); f.Write(new byte[14]); });
                        });
                });
                Chunk(r, "JUNK", j => j.Write(junk));
                List(r, "movi", m => { });
            });
        return path;
    }
}
