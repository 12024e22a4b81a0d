/*
 * Receives a name and a value from another window one character per message, through five
 * registered messages prefixed with the base name. The sender gets the handle with DefinePost,
 * then resets the buffers with SendValues. It sends characters with DefineName and SetupValue, and
 * finishes with ProcessAll. ProcessAll returns 1 when ProcessSettings succeeds and 0 on false or
 * an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Array = System.Array;
using String = System.String;

/*****************************************************************************/

public abstract class SettingsForm : ExtendedForm
{
  [DllImport("User32.dll")]
  private static extern int RegisterWindowMessage(String name);

  /// <summary>
  /// These are static, so the last constructed form's base name sets the ids; the same string
  /// always yields the same system-wide id.
  /// </summary>
  private static int definePost, sendValues, defineName, setupValue, processAll;

  /// <summary>
  /// The buffers are static and shared by every instance.
  /// </summary>
  private static StringBuilder name = new StringBuilder();
  private static StringBuilder item = new StringBuilder();

  protected abstract bool ProcessSettings(string name, string item);

  protected SettingsForm(string baseName)
  {
    definePost = RegisterWindowMessage(baseName + "_DefinePost");
    sendValues = RegisterWindowMessage(baseName + "_SendValues");
    defineName = RegisterWindowMessage(baseName + "_DefineName");
    setupValue = RegisterWindowMessage(baseName + "_SetupValue");
    processAll = RegisterWindowMessage(baseName + "_ProcessAll");
  }

  protected override void WndProc(ref Message msg)
  {
    StringBuilder name = SettingsForm.name;
    StringBuilder item = SettingsForm.item;
    int message = msg.Msg;
    int result = 1;
    IntPtr lParam = msg.LParam;
    if (message == definePost)
    {
      // Replies with this window's handle so the sender can address later messages to it.
      msg.Result = Handle;
      return;
    }
    else if (message == defineName) name.Append((char)(int)lParam);
    else if (message == setupValue) item.Append((char)(int)lParam);
    else if (message == sendValues)
    {
      name.Length = 0;
      item.Length = 0;
      // Capacities come from lParam for the value and wParam for the name.
      item.Capacity = lParam.ToInt32();
      name.Capacity = msg.WParam.ToInt32();
    }
    else if (message == processAll)
    {
      try
      {
        result = ProcessSettings(name.ToString(), item.ToString()) ? 1 : 0;
      }
      catch
      {
        result = 0;
      }
    }
    else
    {
      // Returns early so the base result is not overwritten with 1.
      base.WndProc(ref msg);
      return;
    }
    msg.Result = new IntPtr(result);
  }

}
