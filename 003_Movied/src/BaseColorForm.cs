/*
 * Base for small modal color dialogs. The constructor sets caption, font, scaling and a fixed
 * border with no taskbar entry, then lets the subclass build its controls. RequestValue shows the
 * dialog modally and reports whether it closed with OK. The key handler maps Enter or Space to OK,
 * Escape to Cancel, and Ctrl+C or Ctrl+Insert to copying Color.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


public abstract class BaseColorForm : Form
{
   protected abstract void CreateControls();
   public abstract Color Color { get; set; }

   protected BaseColorForm(string name)
   {
      // Assigns Name first and uses the same value to look up the caption.
      string caption = Strings.GetCaption(Name = name);
      if (Program.PrevWindows) caption = " " + caption;
      Text = caption;
      AppSettingsBase.SetFont(this);
      Program.AutoScaled(this);
      ResizeRedraw = true;
      StartPosition = FormStartPosition.Manual;
      FormBorderStyle = Program.LargeFonts ? FormBorderStyle.FixedSingle :
         FormBorderStyle.FixedToolWindow;
      MaximizeBox = MinimizeBox = ShowInTaskbar = ShowIcon = false;
      // Runs from the base constructor, so an override sees its own field initializers but nothing
      // set in the subclass constructor body.
      CreateControls();
   }
   public bool RequestValue()
   {
      DialogResult result = ShowDialog();
      return result == DialogResult.OK;
   }
   protected override bool ProcessDialogKey(Keys keyData)
   {
      Keys key = keyData & Keys.KeyCode;
      if (key == Keys.Return || key == Keys.Space)
      {
         Accept();
         return true;
      }
      else if (key == Keys.Escape)
      {
         DialogResult = DialogResult.Cancel;
         return true;
      }
      else if ((keyData & Keys.Modifiers) == Keys.Control)
      {
         if (key == Keys.Insert || key == Keys.C)
         {
            Common.SetToClipboard(Color);
            return true;
         }
      }
      return base.ProcessDialogKey(keyData);
   }
   protected override void OnPaint(PaintEventArgs ea)
   {
      if (AppSettingsBase.DrawTopLine)
      {
         Pen linePen = new Pen(AppSettingsBase.ForSingleLine);
         ea.Graphics.DrawLine(linePen, 0, 0, Width, 0);
         linePen.Dispose();
      }
   }
   protected void Accept()
      { DialogResult = DialogResult.OK; }
} // BaseColorForm
