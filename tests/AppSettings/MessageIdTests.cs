/*
 * Checks that the ids Messaging registers match what MainForm's window answers, by feeding one
 * setting through WndProc one message at a time.
 */
extern alias AppSettings;
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Settings = AppSettings::AppSettings;
using MainForm = AppSettings::MainForm;
using Messaging = AppSettings::Messaging;

// Another program sends a setting to AppSettings' window one character per registered message;
// the sender (Messaging) and the receiver (NextBase) must agree on the five ids.
public class MessageIdTests
{
    static IntPtr Send(Form form, string id, int index, int chr)
    {
        // Ids are read from Messaging's private fields and must lie in the registered-message
        // range. Result is read back from args because Message is passed by reference.
        int msg = (int)typeof(Messaging).GetField(id, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.InRange(msg, 0xC000, 0xFFFF);
        object[] args = { Message.Create(form.Handle, msg, (IntPtr)index, (IntPtr)chr) };
        typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        return ((Message)args[0]).Result;
    }

    [Fact]
    public void SettingSentCharacterByCharacterReachesTheWindow()
    {
        using (var form = new MainForm())
        {
            Messaging.MessageName = "AppSettings";
            Assert.Equal(form.Handle, Send(form, "definePost", 0, 0));
            // 11 and 5 are the lengths of "ApplyValues" and "False". ApplyValues is set back to
            // true afterwards for other tests.
            Send(form, "sendValues", 11, 5);
            foreach (char c in "ApplyValues") Send(form, "defineName", 0, c);
            foreach (char c in "False") Send(form, "setupValue", 0, c);
            Assert.Equal((IntPtr)1, Send(form, "processAll", 0, 0));
            Assert.False(Settings.ApplyValues);
            Settings.ApplyValues = true;
        }
    }
}
