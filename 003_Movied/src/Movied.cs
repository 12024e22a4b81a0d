/*
 * Starts the application by recording modifier keys held at launch, picking control styles and
 * installing exception handlers. It then initializes settings, program and main base in turn. The
 * main form runs only if every step succeeds and the form was created.
 */
using System;


using System.Resources;
using System.Threading;

using System.Windows.Forms;

// Movied

internal static class Movied {
  [STAThread]
  public static void	Main(string[] args) {
    // These snapshots are available during initialization and cleared once the form exists.
    Common.isAlt = Common.IsAlt;
    Common.isShift = Common.IsShift;
    Common.isControl = Common.IsControl;
    Application.EnableVisualStyles();
    if (Application.RenderWithVisualStyles) {
      Styles.ButtonStyle = FlatStyle.System;
      Styles.CheckStyle = FlatStyle.Standard;
      Styles.GroupStyle = FlatStyle.Standard;
      Styles.ComboStyle = FlatStyle.Standard;
      Styles.ListBoxStyle = BorderStyle.Fixed3D;
      Styles.TextBoxStyle = BorderStyle.Fixed3D;
    }
    Application.ThreadException += ThreadException;
    AppDomain.CurrentDomain.UnhandledException += UnhandledException;
    // Each step runs only if the previous one returned true.
    if (!AppSettings.Init() || !Program.Init(args) || !MainBase.Init()) return;
    MainForm	mainForm = new MainForm(args);
    Common.isControl = Common.isShift = Common.isAlt = false;
    if (MainBase.isCreated) Application.Run(mainForm);
  }

  private static void	ThreadException(object sender,
				ThreadExceptionEventArgs ea) {
    Common.ShowException(ea.Exception);
  }

  private static void	UnhandledException(object sender,
				UnhandledExceptionEventArgs ea) {
  }
} // Movied
