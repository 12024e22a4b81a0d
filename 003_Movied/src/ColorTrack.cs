using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Set of colour sliders, one per scheme letter, that keep each other's gradients in step.
/// </summary>
public class ColorTrack : Panel, IColor
{
    private string colorNames;
    private ColorTrackBar[] tracks;
    public EventHandler ValueChanged;
    /// <summary>
    /// True while this panel itself changes the sliders, so their change events do not start
    /// another round of updates.
    /// </summary>
    private bool setValue;

    public Color Color
    {
        get
        {
            return IsRGB ? Color.FromArgb(GetValue('R'), GetValue('G'), GetValue('B')) :
                Colors.FromHLS(GetValue('H'), GetValue('L'), GetValue('S'));
        }
        set
        {
            // Guard is set before the loop so each slider's own change event does not rebuild the
            // others mid-update.
            setValue = true;

            foreach (ColorTrackBar track in tracks)
            {
                track.Color = value;
            }

            // Raised once after all sliders have the new color.
            if (ValueChanged != null)
            {
                ValueChanged(this, null);
            }

            setValue = false;
        }
    }

    public int GetValue(int index)
    {
        return GetTrack(index).Value;
    }

    public int GetValue(char name)
    {
        return GetValue(colorNames.IndexOf(name));
    }

    public ColorTrackBar GetTrack(int index)
    {
        return (index >= 0) && (index < Count) ? tracks[index] : null;
    }

    public ColorTrackBar GetTrack(char name)
    {
        return GetTrack(colorNames.IndexOf(name));
    }

    public int Count
    {
        get
        {
            return colorNames.Length;
        }
    }

    public bool IsRGB
    {
        get
        {
            return colorNames == "RGB";
        }
    }

    public ColorTrack(string names)
    {
        TabStop = false;
        colorNames = names;
        int count = Count;
        tracks = new ColorTrackBar[count];

        for (int i = 0; i < count; i ++)
        {
            ColorTrackBar track = tracks[i] = new ColorTrackBar(colorNames[i]);
            track.Parent = this;
            track.ValueChanged += ColorTrackBar_ValueChanged;
        }
    }

    #region Layout

    private void LayoutControls()
    {
        int width = Width;
        int height = Height;
        bool vertical = height > width;
        int count = Count;
        // Sliders share the short side equally, so any remainder stays unused.
        int each = (vertical ? width : height) / count;

        for (int i = 0; i < count; i ++)
        {
            ColorTrackBar track = tracks[i];

            if (vertical)
            {
                track.Width = each;
                track.Height = height;
                track.Left = each * i;
            }
            else
            {
                track.Width = width;
                track.Height = each;
                track.Top = each * i;
            }
        }
    }
    #endregion

    #region Overriden methods

    protected override void OnSizeChanged(EventArgs ea)
    {
        LayoutControls();
    }

    private void ColorTrackBar_ValueChanged(object sender, EventArgs ea)
    {
        // Skips events caused by the updates below or by the Color setter.
        if (!setValue)
        {
            setValue = true;
            ColorTrackBar track = (ColorTrackBar)sender;
            char scheme = track.Scheme;

            if (!IsRGB)
            {
                int value = track.Value;

                // Hue change redraws the lightness and saturation gradients; lightness and
                // saturation each redraw the other.
                if (scheme == 'H')
                {
                    GetTrack('L').Hue = value;
                    GetTrack('S').Hue = value;
                }

                if (scheme == 'S')
                {
                    GetTrack('L').Sat = value;
                }

                if (scheme == 'L')
                {
                    GetTrack('S').Lum = value;
                }
            }

            if (ValueChanged != null)
            {
                ValueChanged(this, null);
            }

            setValue = false;
        }
    }
    #endregion
}
