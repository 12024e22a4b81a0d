/*
 * Receives named settings from another window one character per message. The message ids are
 * registered under baseName. One message clears two shared buffers, two others append the
 * character in lParam to the name or the value, and _ProcessAll passes both strings to
 * ProcessSettings. Callers must clear first, then send the characters, then send _ProcessAll;
 * _DefinePost answers with this window's handle.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

internal abstract class NextBase: BaseForm
{
	[DllImport("User32.dll")]
	private static extern int RegisterWindowMessage(string name);

	/// <summary>
	/// The ids are static, so each new instance registers them again under its own baseName.
	/// </summary>
	private static int definePost;
	private static int sendValues;
	private static int defineName;
	private static int setupValue;
	private static int processAll;

	protected abstract bool ProcessSettings(string name, string item);

	protected NextBase(string baseName)
	{
		definePost = RegisterWindowMessage(baseName + "_DefinePost");
		sendValues = RegisterWindowMessage(baseName + "_SendValues");
		defineName = RegisterWindowMessage(baseName + "_DefineName");
		setupValue = RegisterWindowMessage(baseName + "_SetupValue");
		processAll = RegisterWindowMessage(baseName + "_ProcessAll");
	}

	private static StringBuilder name = new StringBuilder();
	private static StringBuilder item = new StringBuilder();

	protected override void WndProc(ref Message msg)
	{
		StringBuilder name2 = name;
		StringBuilder item2 = item;
		int msg2 = msg.Msg;
		// The append and clear messages report 1 in msg.Result; _ProcessAll reports 1 or 0, and
		// also 0 when ProcessSettings throws.
		int num = 1;
		IntPtr lParam = msg.LParam;
		if (msg2 == definePost)
		{
			msg.Result = Handle;
			return;
		}
		if (msg2 == defineName)
		{
			name2.Append((char)(int)lParam);
		}
		else if (msg2 == setupValue)
		{
			item2.Append((char)(int)lParam);
		}
		else if (msg2 == sendValues)
		{
			name2.Length = 0;
			item2.Length = 0;
		}
		else if (msg2 == processAll)
		{
			try
			{
				num = (ProcessSettings(name2.ToString(), item2.ToString()) ? 1 : 0);
			}
			catch
			{
				num = 0;
			}
		}
		else
		{
			base.WndProc(ref msg);
			return;
		}
		msg.Result = new IntPtr(num);
	}
}
