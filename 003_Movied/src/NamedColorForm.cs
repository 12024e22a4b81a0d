using System;
using System.Drawing;
using System.Windows.Forms;

public class NamedColorForm : BaseColorForm
{
    public override Color Color
    {
        get
        {
            return colors.Color;
        }
        set
        {
            // The list selection and the name label always get the same color.
            colors.Color = colorName.Color = value;
        }
    }

    private ColorLabel colorName = new ColorLabel();
    private ScrollableControl container = new ScrollableControl();
    private NamedColors colors = new NamedColors();

    public NamedColorForm() : base("SetColors")
    {
    }

    protected override void CreateControls()
    {
        container.AutoScroll = true;
        container.Dock = DockStyle.Fill;
        colorName.Dock = DockStyle.Bottom;
        container.Parent = this;
        colorName.Parent = this;
        // Width leaves room for the vertical scroll bar so the color list is never clipped
        // sideways.
        ClientSize = new Size(colors.Width + SystemInformation.VerticalScrollBarWidth, 233 + colorName.Height);
        container.AutoScrollMinSize = new Size(0, 233 - colors.Height);
        colors.Parent = container;
        colorName.Click += ColorName_Click;
        colors.ColorClicked += Color_Clicked;
    }

    private void Color_Clicked(Color color)
    {
        Accept();
    }

    private void ColorName_Click(object sender, EventArgs ea)
    {
        EnsureVisible();
    }

    public void EnsureVisible()
    {
        // No selection means nothing to scroll to.
        if (!Colors.IsEmpty(Color))
        {
            // AutoScrollPosition is negative when scrolled, so its negation is the top visible
            // pixel.
            int start = -container.AutoScrollPosition.Y;
            int size = container.ClientRectangle.Height;
            Rectangle rectangle = colors.GetCurrentItemBounds();
            int beginY = rectangle.Y;
            int endY = beginY + rectangle.Height;

            if ((beginY < start) || (endY > (start + size)))
            {
                int middle = size / 2;
                int bottom = - container.AutoScrollMinSize.Height;
                // Selected item near the top scrolls to the top, far down to the bottom, anything
                // else to halfway.
                int pos = beginY < middle ? 0 : endY > middle * 3 ? bottom : bottom / 2;
                container.AutoScrollPosition = new Point(0, pos);
            }
        }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);

        if (Visible)
        {
            // Runs each time the form shows so the current color is in view at once.
            EnsureVisible();
        }
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        if (colors.ProcessKey(keyData))
        {
            // Keys that move the selection also update the label and scroll the item into view.
            colorName.Color = colors.Color;
            EnsureVisible();
            return true;
        }
        return base.ProcessDialogKey(keyData);
    }
}
