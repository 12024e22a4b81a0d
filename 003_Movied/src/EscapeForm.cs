/*
 * Secondary window base: Escape closes it, it stays off the taskbar, and it hides instead of
 * closing unless modal or exiting.
 */
using System.Windows.Forms;

abstract public class EscapeForm : BaseForm {

  protected EscapeForm() {
    closeOnEscape = true;
    MinimizeBox = false;
    ShowInTaskbar = false;
  }

  protected override void OnFormClosing(FormClosingEventArgs ea) {
    base.OnFormClosing(ea);
    if (!Program.IsClosing && !Modal) {
      ea.Cancel = true;
      Hide();
    }
  }

}
