using System;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Row or column of number boxes, one per letter of the scheme string, e.g. "RGB" or "HLS".
/// </summary>
public class ColorTextValue : Panel, IColor
{
    private string colorNames;
    private ColorTextBox[] values;
    public EventHandler ValueChanged;

    public int GetValue(int index)
    {
        return GetTextBox(index).Value;
    }

    public int GetValue(char name)
    {
        // A letter not in the scheme gives index -1, GetTextBox returns null and reading Value
        // then throws.
        return GetValue(colorNames.IndexOf(name));
    }

    public ColorTextBox GetTextBox(int index)
    {
        return (index >= 0) && (index < Count) ? values[index] : null;
    }

    public ColorTextBox GetTextBox(char name)
    {
        return GetTextBox(colorNames.IndexOf(name));
    }

    public bool IsRGB
    {
        get
        {
            // Any scheme other than exactly "RGB" is read as hue, lightness and saturation.
            return colorNames == "RGB";
        }
    }

    public int Count
    {
        get
        {
            return colorNames.Length;
        }
    }

    public ColorTextValue(string names)
    {
        TabStop = false;
        colorNames = names;
        int count = Count;
        values = new ColorTextBox[count];

        for (int i = 0; i < count; i ++)
        {
            ColorTextBox value = values[i] = new ColorTextBox(colorNames[i]);
            value.Parent = this;
            value.ValueChanged += TextBox_ValueChanged;
        }
    }

    private void TextBox_ValueChanged(object sender, EventArgs ea)
    {
        // Raised once for every box that changes, so setting Color can fire it several times.
        if (ValueChanged != null)
        {
            ValueChanged(this, null);
        }
    }

    public Color Color
    {
        get
        {
            return IsRGB ? Color.FromArgb(GetValue('R'), GetValue('G'), GetValue('B')) :
                Colors.FromHLS(GetValue('H'), GetValue('L'), GetValue('S'));
        }
        set
        {
            // Each box takes the part of the color its own letter picks.
            foreach (ColorTextBox box in values)
            {
                box.Color = value;
            }
        }
    }

    #region Layout

    private void LayoutControls()
    {
        int width = Width;
        int height = Height;
        // A panel taller than wide stacks boxes top to bottom; otherwise they sit side by side
        // along the bottom edge.
        bool vertical = height > width;
        int count = Count;
        int boxHeight = values[0].Height;
        int fontHeight = FontHeight;
        // Horizontal: width less one font height is split evenly; e.g. 200 wide, font 14, three
        // boxes gives 62 each.
        int each = vertical ? boxHeight : (width - fontHeight) / count;
        // Vertical spreads spare height over the gaps, dividing by count-1, so a single box
        // divides by zero; horizontal adds half a font height between boxes.
        int step = vertical ? boxHeight + (height - boxHeight * count) / (count - 1) : each + fontHeight / 2;

        for (int i = 0; i < count; i ++)
        {
            ColorTextBox value = values[i];

            if (vertical)
            {
                value.Left = 0;
                value.Width = width;
                value.Top = step * i;
            }
            else
            {
                value.Width = each;
                value.Left = step * i;
                value.Top = height - boxHeight;
            }
        }
    }

    #endregion

    #region Overriden methods

    protected override void OnSizeChanged(EventArgs ea)
    {
        LayoutControls();
    }
    #endregion
}
