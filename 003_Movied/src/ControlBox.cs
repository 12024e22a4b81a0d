/*
 * Builds a framed panel whose group box fills the control and stacks added controls top to bottom.
 * Each control is stretched to the inner width minus a margin on both sides, and the panel grows
 * to fit the last one. An optional left check box enables or disables the whole group through
 * UpdateView, and an optional right check box follows that state. SetCheckBox(name) must run
 * before UseCheck or Checked, because both read the left box.
 */
using System;
using System.Drawing;

using System.Windows.Forms;

// ControlBox

internal class ControlBox : UserControl {

  private	static int	baseSize = Program.GetSize(14);

  /// <summary>
  /// Running top offset for the next added control, starting below the group box's inner top edge.
  /// </summary>
  private	int	fromTop = Program.GetSize(4);

  public	int	FromLeft {
    get { return DisplayRectangle.Left + baseSize; }
  }

  private	GroupBox	groupBox;

  public	NamedCallback	CheckedChanged;

  internal	NamedBox	checkBox, rightBox;

  public ControlBox() {
    GroupBox	gb;
    groupBox = gb = new GroupBox();
    gb.TabIndex = 3;
    gb.Parent = this; gb.Dock = DockStyle.Fill;
    fromTop += gb.DisplayRectangle.Top;
  }

  public void	AddControl(Control control) {
    AddControl(control, 14);
  }

  public void	AddControl(Control control, int stepSize) {
    Rectangle	r = groupBox.DisplayRectangle;
    int		dw = baseSize;
    control.Parent = groupBox;
    control.Top = fromTop;
    control.Left = r.Left + dw;
    control.Width = r.Width - dw * 2;
    control.Anchor |= AnchorStyles.Right;
    // Advances by this control's height plus the scaled gap, so the next control starts below it.
    fromTop += control.Height + Program.GetSize(stepSize);
    Height = control.Bottom + dw;
  }

  public CheckBox SetCheckBox(string name) {
    return SetCheckBox(name, false);
  }

  public CheckBox SetCheckBox(string name, bool right) {
    NamedBox	check = new NamedCheck(name);
    check.Parent = this;
    check.BringToFront();
    check.TabIndex = right ? 2 : 1;
    // A negative top places the check box slightly above the panel's top edge.
    check.Top = Program.LargeFonts ?   -2 : -3;
    check.TextAlign = ContentAlignment.MiddleCenter;
    if (right) {
      check.CheckAlign = ContentAlignment.MiddleRight;
      check.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      check.Left = Right - check.Width; rightBox = check;
    } else { check.CheckedChanged += Check_Changed; checkBox = check; }
    return check;
  }

  public bool	UseCheck {
    set		{ checkBox.Enabled = value; UpdateView(); }
  }

  public bool	Checked {
    get		{ return Common.GetChecked(checkBox); }
    set		{ Common.SetChecked(checkBox, value); UpdateView(); }
  }

  private void Check_Changed(object sender, EventArgs ea) {
    Common.Callback(CheckedChanged, checkBox.Name);
    UpdateView();
  }

  private void UpdateView() {
    GroupBox	gb = groupBox;
    NamedBox	check = checkBox;
    NamedBox	right = rightBox;
    // The group is disabled only when the left box is visible, enabled and unchecked.
    gb.Enabled = !Common.IsVisible(check) ||
		 !check.Enabled || Checked;
    if (right != null) right.Enabled = gb.Enabled;
  }
}
