/*
 * Stands in for MessageBox: ShowInfo, AskFor and ShowException all go through Show, which uses
 * this form modally when AppConfig.OwnInfoForm is set and MessageBox.Show otherwise. The
 * constructor builds a legend that fills baseControl, an empty bottom strip and a LineControl
 * holding the buttons and any check boxes. OnLoad then measures the text to size and center the
 * form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

public class InfoForm: HolderForm
{
 /// <summary>
 /// Shared by the constructor, OnLoad and the check-box accessors.
 /// </summary>
 protected LineControl buttons;

 public static void ShowInfo (string text)
  {
   Show (text, "Info", MessageBoxButtons.OK);
  }
 public static bool AskFor (string text)
  {
   // Only Yes gives true; No or closing the dialog gives false.
   return (Show (text, "Info", MessageBoxButtons.YesNo) == DialogResult.Yes);
  }
 public static void ShowException (Exception ex)
  {
   Show (ex.Message, "Exception", MessageBoxButtons.OK);
  }
 private static DialogResult Show (string text, string name, MessageBoxButtons buttons)
  {
   string caption = Strings.GetCaption(name);

   if (AppConfig.OwnInfoForm)
     return new InfoForm (text, caption, buttons, null).ShowDialog();
   else
     return MessageBox.Show (text, caption, buttons);
  }

 public bool GetChecked (string name) {return buttons.GetChecked(name);}
 public void SetChecked (string name, bool value) {buttons.SetChecked(name, value);}

 public InfoForm (string text, string caption,
                  MessageBoxButtons kind, string[] checks)
  {
   Owner = BaseForm.ActiveForm;
   Text = caption;
   viewState = 0;
   bottomLine = true;
   withoutMenu = true;

   Label legend = new Legend(null, false);
   legend.Dock = DockStyle.Fill;
   legend.Parent = baseControl;
   legend.UseCompatibleTextRendering = Program.PrevWindows;
   legend.Font = Fonts.GetFont("InfoFormFont", "Segoe UI", 10);
   legend.Text = text;
   // Text with line breaks is left-aligned; a single line is centered.
   legend.TextAlign = Common.HasIn(text, '\n') ? ContentAlignment.MiddleLeft
                                               : ContentAlignment.MiddleCenter;

   UserControl lines = new UserControl();
   lines.Dock = DockStyle.Bottom;
   lines.Parent = baseControl;
   lines.Height = baseSize;
   lines.TabStop = false;

   bool yesNo = (kind == MessageBoxButtons.YesNo);
   bool okCan = (kind == MessageBoxButtons.OKCancel);
   string[] bs = yesNo ? Common.GetArray("Yes", "No") :
                 okCan ? Common.GetArray("OK", "Cancel")
                       : Common.GetArray("Close");

   buttons = new LineControl(null, bs, checks);
   buttons.ButtonsWidth = 80;
   buttons.Parent = baseControl;
   // Enter triggers the first button; Esc triggers the second for two-button kinds, otherwise the
   // same Close button, so both keys close the form.
   AcceptButton = buttons.GetButton(bs[0]);
   CancelButton = buttons.GetButton(bs[(yesNo || okCan) ? 1 : 0]);
   FormBorderStyle = FormBorderStyle.FixedSingle;
   BackColor = SystemColors.Window;
   focused = buttons;
  }

 protected override void OnLoad (System.EventArgs ea)
  {
   base.OnLoad (ea);
   LineControl buttons = this.buttons;
   Control check = buttons.checkBox;
   // Relies on the legend being the first child of baseControl.
   Control legend = baseControl.Controls[0];
   int twoSide = twoSizes;
   Graphics context = legend.CreateGraphics();
   Size textSize = Common.GetSize (context, legend.Font, legend.Text, false, new Size(twoSide, 0));
   context.Dispose();
   int clientWidth  = textSize.Width + twoSide;

   // Equal Accept and Cancel buttons mean a single Close button, needing 120; two buttons need
   // 220, plus room for each check box.
   int minWidth = (AcceptButton == CancelButton ? 120 : 220);
   if (check != null) minWidth += check.Width + twoSide;
   if (buttons.forCheck) minWidth += buttons.Controls[1].Width + twoSide;

   // Clamped to the main form width less three margins, or to 777 when the main form is hidden;
   // with text 500 wide and twoSide 10, clientWidth starts at 510.
   AppConfig.InMinMaxValue(ref clientWidth, minWidth, BaseForm.MainIsVisible ? Program.TheForm.Width - twoSide*3 : 777);
   ClientSize = new Size (clientWidth + twoSide, textSize.Height + bottomSize + twoSide*2);
   Common.CenterForm (this);
  }
}
