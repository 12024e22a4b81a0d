using System;
using System.Windows.Forms;
using System.Drawing;

//*>>-------------- LineControl --------------<<*//

public class LineControl: UserControl
{
 public int ButtonsWidth;  //*# set specific button width (0 - auto)
 public bool ExtendLZone;  //*# set flag to extend compensating in leftZone space

 protected int leftZone;

 //* int LeftZoneWidth: - get left one width or set customized one (if radio inside)
 public int LeftZoneWidth {
  get {return leftZone;}
  set {leftZone = value; LayoutControls();}
 }

 //* bool ShowCheck {set;} - set if check box will be visible
 public bool ShowCheck {set {if (checkBox != null) checkBox.Visible = value;}}

 //* bool Checked {set;} - get or set check box state
 public bool Checked {
  get {return Common.GetChecked(checkBox);}
  set {Common.SetChecked (checkBox, value);}
 }
 //* bool GetChecked (string name);
 public bool GetChecked (string name) {return Common.GetChecked (GetCheck (name));}

 //* void SetChecked (string name, wool value) - access to check boxes items
 public void SetChecked (string name, bool value) {Common.SetChecked (GetCheck (name), value);}

 //* void LetChecked() - switch between checkBox and progressBar
 public void LetChecked() {Common.LetChecked(checkBox);}

 /// <summary>
 /// The first box added becomes checkBox at child index 0. A second box goes to index 1 and sets
 /// forCheck; any further box also goes to index 1.
 /// </summary>
 internal NamedBox checkBox;  //*# name cross-changes with checkBox
 internal bool forCheck;
 public NamedCallback CheckChanged;
 public NamedCallback ButtonClicked;

 //*> Button GetButton (string name: access to line control buttons
 public Button GetButton (string name)
  {
   return this.Controls[name] as Button;
  }

 //*> NamedBox GetCheck (string name) - get check button by name
 public NamedBox GetCheck (string name)
  {
   return this.Controls[name] as NamedBox;
  }

 //*> LineControl (string name, string[] buttons, string checkName) - add in line controls
 //*> buttons with texts names; checkName is name of check box or 'progress'
 //*> if button text is enum, like 'DialogResult.Yes', button start correspond action
 public LineControl (string name, string[] buttons, string[] checks)
  {
   this.Name = name;
   ExtendLZone =  true;
   this.Dock = DockStyle.Bottom;
   this.Height = this.FontHeight + ButtonUp.CommonHeight;

   if (checks != null)
     foreach (string n in checks) AddCheckBox(n);

   if (buttons != null)
     foreach (string b in buttons) AddButton(b);

   // Tag is set only after the constructor's controls are added. Buttons added while Tag is null
   // keep their order of adding; buttons added later go in before the existing buttons.
   this.Tag = "";
  }

 //*> void AddCheckBox (string name) - add check box to leftCorner
 public void AddCheckBox (string name)
  {
   // Only the first box is a NamedCheck, which resizes itself to fit its text.
   if (name != null) AddControl(checkBox != null ? (NamedBox)new NamedBox(null) : (NamedBox)new NamedCheck(null), name);
  }

 //*> Button AddButton (string name) - add button to line control, with startup next if
 //*> name is enum of DialogResult, for example 'ButtonExit'
 public Button AddButton (string name)
  {
   return (Button)AddControl (new ButtonUp(), name);
  }

 //*> Control AddControl (Control control, string name) - add not name, layout
 protected Control AddControl (Control control, string name)
  {
   Control.ControlCollection coll = this.Controls;

   NamedBox box = control as NamedBox;
   Button button = control as Button;

   int ins = coll.Count;
   bool some = (checkBox != null);

   if (button != null)
    {
     button.Click += new EventHandler (Button_Clicked);
     // Names that are not DialogResult values throw, and the button is left without a result.
     try  {button.DialogResult = (DialogResult)Enum.Parse (typeof(DialogResult), name, true);}
     catch {}
     // Index 0, 1 or 2 places a new button after however many check boxes are in front.
     if (Tag != null) ins = (!some ? 0 : (!forCheck ? 1 : 2));
    }

   if (box != null)
    {
     if (!some)
      {
       ins = 0;
       checkBox = box;
      }
     else
      {
       ins = 1;
       forCheck = true;
       box.TextAlign = ContentAlignment.MiddleRight;
       box.CheckAlign = ContentAlignment.MiddleRight;
      }

     box.CheckStateChanged += new EventHandler (Check_Changed);
    }

   control.Name = name;
   coll.Add (control);
   coll.SetChildIndex(control, ins);
   return control;
  }

 protected override void OnSizeChanged (EventArgs ea)
  {
   base.OnSizeChanged (ea);
   LayoutControls();
  }

 private void Check_Changed (object sender, EventArgs ea)
  {
   Common.Callback (CheckChanged, ((Control)sender).Name);
  }

 //*> void Button_Clicked (object sender, EventArgs ea) - event parameters to button name
 public void Button_Clicked (object sender, EventArgs ea)
  {
   Common.Callback (ButtonClicked, ((Control)sender).Name);
  }
 
 //*> void ApplyLanguage() - this call on chage language, replace error(stretch) text in button
 public void ApplyLanguage()
  {
   LayoutControls();
  }

 //*> void LayoutControls() - place buttons one step from right to left
 //*> margins sets leftCorner(for check), size sets width of buttons
 public void LayoutControls()
  {
   int leftZone = this.leftZone;
   Control ctrl, check = checkBox;
   int width;
   int fullWidth = this.Width;
   bool rightAw;
   
   int maxBtnWidth = AppConfig.MaxButtonWidth;
   Control.ControlCollection coll = this.Controls;
   int btnHeight = ButtonUp.CommonHeight;
   int count = coll.Count;
   
   // Layout waits until the strip has a parent and its first control has text.
   if (count == 0 || this.Parent == null || Common.IsEmpty (coll[0].Text)) return;

   bool forCheck = this.forCheck;
   // Buttons are all controls except the check boxes: none, one, or two when forCheck.
   int btnCount = count - (!forCheck ? (check == null ? 0 : 1) : 2);
   
   int checkWidth = check != null ? check.Width : 0;
   int fontHeight = this.FontHeight;
   int margin = fontHeight/2;
   int borShift = forCheck ? fontHeight*2/3 : 0;

   int availWidth = fullWidth - margin*(btnCount-1) - borShift;
   
   // A fixed ButtonsWidth, or auto widths over the cap, right-aligns the buttons. For example, a
   // width of 400, three buttons and margin 8 give (400-16)/3 = 128 each when there is no left
   // zone.
   if (rightAw = (ButtonsWidth != 0)) width = ButtonsWidth;
   else
    {
     if (leftZone == 0 && check != null && !forCheck)
      {
       leftZone = checkWidth + margin;
       int add = (Program.LargeFonts ? 120 : 100);
       // The auto left zone for a single check box is at least 100, or 120 with large fonts.
       if (leftZone < add) leftZone = add;
      }
     
     width = btnCount == 0 ? 0 : (availWidth - leftZone) / btnCount;
     if (rightAw = (width > maxBtnWidth)) width = maxBtnWidth;
    }

   if (rightAw && ExtendLZone)
     if (leftZone != 0 || check != null)
       leftZone = availWidth - width * btnCount;

   int btnCounter = 0;

   for (int ind = 0; ind < count; ind++)
    {
     ctrl = coll[ind];
     ctrl.TabIndex = ind;
     
     if (ctrl is Button)
      {
       ctrl.Height = btnHeight;
       btnCounter++;

       ctrl.Width = width;
       // When auto-sized, the first of several buttons starts after the left zone; all others are
       // stacked from the right edge with a margin between them.
       ctrl.Left = btnCounter == 1 && !rightAw && btnCount > 1 ? leftZone + borShift :
                   fullWidth - (btnCount - btnCounter)*(width + margin) - width;
      }
     else
      {
       // The height is rounded down to an even number so the box can be centred vertically.
       ctrl.Height = (btnHeight - btnHeight%2);
       int cw = Common.SetCheckWidth (ctrl);
       
       if (ctrl != check)
        {
         int inter = leftZone - checkWidth;
         // If the second check box is wider than the gap left of the first, each gives up half of
         // the overflow.
         if (cw > inter)
          {
           int half = (cw-inter)/2;
           checkBox.Width = checkWidth - half;
           ctrl.Width = cw - half;
          }
         ctrl.Left = leftZone - ctrl.Width;
        }
      }

     ctrl.Top = this.Height - ctrl.Height;
    }
  }
}
