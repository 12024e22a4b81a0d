/*
 * Thin WinForms subclasses that mostly set Name and defaults in their constructors. RadioBox,
 * ButtonUp and NamedBox pass each click to BaseForm.EditItemText first and run the normal click
 * only when it returns false. NamedCheck refits its width through Common.SetCheckWidth whenever
 * its font or text changes.
 */
using System;
using System.Windows.Forms;

//*>>-------------- Legend --------------<<*//
public class Legend: Label
{
 public Legend (string name, bool points)
  {
   AutoEllipsis = points;      //*# for '....'
   this.UseMnemonic = false;   //*# to not applay '&' to underscore
   this.Name = name ?? "";   //*# Mono keeps a null Name, and Controls[key] then fails
  }
}

//*>>-------------- RadioBox --------------<<*//

public class RadioBox: RadioButton
{
 public RadioBox (string name) {this.Name = name;}

 protected override void OnClick (EventArgs ea)
  {
   if (!BaseForm.EditItemText(this)) base.OnClick(ea);
  }
}

//*>>-------------- ButtonUp --------------<<*//

public class ButtonUp: Button
{
 /// <summary>
 /// Static and set once from Program.LargeFonts; LineControl also reads it for its own height and
 /// its button layout.
 /// </summary>
 public static int CommonHeight = (Program.LargeFonts ? 27 : 25);
 public ButtonUp() : this (null) {}
 
 public ButtonUp (string name)
  {
   this.Name = name;
   this.Height = CommonHeight;
  }

 protected override void OnClick (EventArgs ea)
  {
   if (!BaseForm.EditItemText(this)) base.OnClick(ea);
  }
}

//*>>-------------- NamedBox --------------<<*//

public class NamedBox: CheckBox
{
 public NamedBox (string name)
  {
   this.Name = name ?? "";   //*# as Legend
   this.AutoEllipsis = true;
  }

 protected override void OnClick (EventArgs ea)
  {
   if (!BaseForm.EditItemText(this)) base.OnClick(ea);
  }
}

public class NamedCheck: NamedBox
{
 public NamedCheck (string name) : base (name) {}
 protected override void OnFontChanged (EventArgs ea)
  {
   base.OnFontChanged (ea);
   SetSize();
  }

 protected void SetSize()
  {
   // Skipped when anchored to both left and right, since anchoring then sets the width, or when
   // there is no parent yet.
   if ((this.Anchor & (AnchorStyles.Left | AnchorStyles.Right)) != (AnchorStyles.Left | AnchorStyles.Right) &&
       this.Parent != null)
    {
     int wid = this.Width;
     int width = Common.SetCheckWidth (this);
     // When anchored right, Left moves by the width change so the right edge stays put: width 100
     // shrinking to 80 moves Left 20 to the right.
     if ((this.Anchor & AnchorStyles.Right) != 0) this.Left += wid - width;
    }
  }

 public override string Text
  {
   // Only the setter is overridden; the getter is inherited.
   set {base.Text = value;  SetSize();}
  }
}
