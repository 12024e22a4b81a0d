/*
 * A text box that shows a color as text and parses typed text back, storing the known-color form
 * and firing ColorChanged on each text that parses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class NamedColor : TextItem, IColor {

    public StateCallback ColorChanged;

    private Color color;

    public NamedColor()
    {
        TextAlign = HorizontalAlignment.Center;
    }

    public Color Color {
        get {
            return color;
        }
        set {
            // Only the text is set here; the color field is updated when OnTextChanged parses that
            // text.
            Text = Converters.ToString(Colors.GetKnown(value));
        }
    }

    protected override void OnTextChanged(EventArgs ea)
    {
        Color col;
        if (Converters.TryParseColor(Text, out col)) {
            color = Colors.GetKnown(col);
            Common.Callback(ColorChanged, this);
        }
    }
}
