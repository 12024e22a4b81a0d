/*
 * Builds a scrollable panel whose first child is a top-docked group box holding a centred label,
 * an optional icon on the left and an optional framed panel on the right that the caller's control
 * fills. Setting InfoText puts the text in the label and re-runs the layout. Each resize runs the
 * same layout with null, which keeps the label's current text but sizes the box for five rows.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class AboutGroup : ScrollableControl
{
  private Control pictureL;
  private Panel pictureR;

  public string InfoText
  {
    set { LayoutControls(value); }
  }

  public override string Text
  {
    // Controls[0] is the group box, because it is parented first; spaces pad the caption.
    set { Controls[0].Text = " " + value + " "; }
  }

  public AboutGroup(Icon image, Control controlMovie)
  {
    Font = Fonts.GetFont("Comic Sans MS", Program.LargeFonts ? 9 : 10);
    GroupBox groupHelp = new GroupBox();
    groupHelp.Parent = this;
    groupHelp.Name = "HelpInfo";
    groupHelp.Dock = DockStyle.Top;
    Label labelHelp = new Legend(null, false);
    labelHelp.Parent = groupHelp;
    labelHelp.TextAlign = ContentAlignment.MiddleCenter;
    // Optional elements
    if (controlMovie != null)
    {
      pictureR = new Panel();
      pictureR.Parent = groupHelp;
      pictureR.BorderStyle = BorderStyle.Fixed3D;
      controlMovie.Parent = pictureR;
      controlMovie.Dock = DockStyle.Fill;
    }
    if (image != null)
    {
      pictureL = new IconBox(image);
      // Added after the label, so the label stays box.Controls[0], which LayoutControls relies on.
      pictureL.Parent = Controls[0];
    }
    LayoutControls(null);
  }

  protected override void OnResize(EventArgs ea)
  {
    base.OnResize(ea);
    LayoutControls(null);
  }

  private void LayoutControls(string text)
  {
    Control image = pictureL;
    Panel picture = pictureR;
    Control box = Controls[0];
    Control label = box.Controls[0];
    if (text != null)
    {
      label.Text = text;
    }
    // Allows 13 pixels per text line plus two spare rows, or five rows for null, then adds the
    // box's frame overhead; "a\nb" gives 52 plus overhead.
    box.Height = 13 * (text != null ? Common.Split(text, '\n').Length + 2 : 5)
      + box.Height - box.DisplayRectangle.Height;
    // Content starts below the caption, at half the font height plus 4.
    int boxT = FontHeight / 2 + 4;
    int width = box.Width - 4;
    int boxH = box.Height - boxT - 4;
    if (image != null)
    {
      image.Top = boxT + (boxH - image.Height) / 2;
      image.Left = 16;
    }
    if (picture != null)
    {
      picture.Top = boxT;
      picture.Height = boxH;
      picture.Width = boxH;
      picture.Left = width - picture.Width;
    }
    label.Top = boxT + 4;
    label.Height = boxH - 8;
    label.Left = image != null ? image.Right : 0;
    // The label fills the span between the icon and the picture, or the box edges when either is
    // absent.
    label.Width = picture != null ? picture.Left - label.Left : width - label.Left;
  }

}

/*****************************************************************************/
