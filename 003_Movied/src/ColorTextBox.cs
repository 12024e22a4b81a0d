using System;
using System.Windows.Forms;
using System.Drawing;

public class ColorTextBox : TextItem
{
    private ColorPart color;
    public EventHandler ValueChanged;

    /// <summary>
    /// The scheme letter picks which part of the color this box edits.
    /// </summary>
    public ColorTextBox(char scheme)
    {
        color = new ColorPart(scheme);
        color.ValueChanged += Color_ValueIsChanged;
        TextAlign = HorizontalAlignment.Center;
    }

    private bool CanParse
    {
        get
        {
            try
            {
                int.Parse(Text);
                // Accepts only up to three characters, matching the three-digit form written by
                // GetValue.
                return Text.Length < 4;
            }
            catch
            {
                // Partly typed or empty text is ignored rather than reported.
                return false;
            }
        }
    }

    public int Value
    {
        get
        {
            return color.Value;
        }
        set
        {
            color.Value = value;
            GetValue();
        }
    }

    public Color Color
    {
        get
        {
            return color.Color;
        }
        set
        {
            color.Color = value;
            GetValue();
        }
    }

    public char Scheme
    {
        get
        {
            return color.Scheme;
        }
    }

    #region Overriden methods

    protected override bool ProcessDialogKey(Keys keyData)
    {
        // Keys the color part handles also rewrite the text so it matches the new value.
        if (color.ProcessKey(keyData))
        {
            GetValue();
            return true;
        }
        return base.ProcessDialogKey(keyData);
    }

    private void Color_ValueIsChanged(object sender, EventArgs ea)
    {
        if (ValueChanged != null)
        {
            ValueChanged(this, null);
        }
    }

    protected override void OnTextChanged(EventArgs ea)
    {
        if (CanParse)
        {
            // Writing Text from GetValue lands here again and stores the same value back.
            color.Value = int.Parse(Text);
        }
    }
    #endregion

    #region Set value

    private void GetValue()
    {
        // Always three digits with leading zeros, e.g. 7 shows as "007".
        Text = color.Value.ToString("D3");
    }
    #endregion
}
