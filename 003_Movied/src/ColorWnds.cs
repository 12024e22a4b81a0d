/*
 * Provides two colour-picking dialogs on a shared base form, each building its controls in
 * CreateControls. WebColorsForm scrolls a grid of named colours above a label showing the current
 * one. Clicking a colour accepts, clicking the label scrolls the selection into view, and keys go
 * to the grid first. SysColorsForm fills the form with a colour list that accepts on double-click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Byte = System.Byte;
using Int32 = System.Int32;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

/*****************************************************************************/

public class WebColorsForm : BaseColorForm
{
  private NamedColors colors;
  private ColorLabel colorName;
  private ScrollableControl container;

  override public Color Color
  {
    get { return colors.Color; }
    set
    {
      colors.Color = value;
      // Reads the colour back from the grid, so the label shows the value the grid actually holds.
      colorName.Color = colors.Color;
    }
  }

  public WebColorsForm() : base("SetColors")
  {
  }

  protected override void CreateControls()
  {
    NamedColors colors = this.colors = new NamedColors();
    ColorLabel colorName = this.colorName = new ColorLabel();
    ScrollableControl container = this.container = new ScrollableControl();
    // Ten rows of 25 or 23 pixels plus 3.
    int height = (Program.LargeFonts ? 25 : 23) * 10 + 3;
    #region Placement
    container.Dock = DockStyle.Fill;
    colorName.Dock = DockStyle.Bottom;
    container.Parent = this;
    colorName.Parent = this;
    colors.Parent = container;
    container.AutoScroll = true;
    container.AutoScrollMinSize = new Size(0, height - colors.Height);
    // Widens by a scroll bar so the bar does not cover the grid.
    ClientSize = new Size(colors.Width + SystemInformation.VerticalScrollBarWidth,
      height + colorName.Height);
    #endregion
    #region Event Handlers
    colorName.Click += new EventHandler(ColorName_Click);
    colors.ColorClicked += new StateCallback(Color_Clicked);
    #endregion
  }

  private void Color_Clicked(object sender)
  {
    Accept();
  }

  private void ColorName_Click(object sender, EventArgs ea)
  {
    EnsureVisible();
  }

  public void EnsureVisible()
  {
    if (Colors.IsEmpty(Color)) return;
    // Make sure the selected color is visible.
    ScrollableControl control = this.container;
    // AutoScrollPosition.Y is negative when scrolled, so negating gives the current offset.
    int top = -control.AutoScrollPosition.Y;
    int height = control.ClientRectangle.Height;
    Rectangle r = colors.GetCurrentItemBounds();
    int y = r.Y;
    int bottom = y + r.Height;
    if (y < top || bottom > top + height)
    {
      int mid = height / 2;
      int max = -control.AutoScrollMinSize.Height;
      // Picks one of three positions: 0 when the item starts in the upper half of the view, max
      // when it ends below 1.5 views, otherwise max/2. With height 200, y 50 picks 0.
      int newTop =
        y < mid ? 0 :
        bottom > mid * 3 ? max :
        max / 2;
      if (newTop != top)
      {
        control.AutoScrollPosition = new Point(0, newTop);
      }
    }
  }

  protected override void OnVisibleChanged(EventArgs e)
  {
    base.OnVisibleChanged(e);
    if (Visible) EnsureVisible();
  }

  protected override bool ProcessDialogKey(Keys keyData)
  {
    // When the grid uses the key, the label and scroll are synced; other keys take the normal
    // dialog path.
    if (this.colors.ProcessKey(keyData))
    {
      this.colorName.Color = this.colors.Color;
      EnsureVisible();
      return true;
    }
    else return base.ProcessDialogKey(keyData);
  }

}

/*****************************************************************************/

class SysColorsForm : BaseColorForm
{
  private ColorList colors;

  override public Color Color
  {
    get { return colors.Color; }
    set { colors.Color = value; }
  }
  
  public SysColorsForm() : base("SysColors")
  {
  }

  protected override void CreateControls()
  {
    ColorList colors = this.colors = new ColorList();
    #region Placement
    colors.Parent = this;
    colors.Dock = DockStyle.Fill;
    #endregion
    #region Event Handlers
    colors.DoubleClicked += new EventCallback(Accept);
    #endregion
    // Fourteen items tall, plus 1 pixel.
    ClientSize = new Size(Program.LargeFonts ? 202 : 180, 14 * colors.ItemHeight + 1);
  }

}

/*****************************************************************************/
