using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Base for fixed-size dialogs: no maximize or minimize box and no taskbar button.
/// </summary>
public abstract class OrdinalForm : ExtendedForm
{
    protected OrdinalForm()
    {
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
    }

    /// <summary>
    /// Width-only overloads pass a zero height, so only the width is subtracted or added.
    /// </summary>
    protected void SetMinimumSize(int width)
    {
        SetMinimumSize(new Size(width, 0));
    }

    protected void SetMaximumSize(int width)
    {
        SetMaximumSize(new Size(width, 0));
    }

    /// <summary>
    /// Each of these only sets a limit when none is set yet, so a limit chosen earlier is kept.
    /// </summary>
    protected void SetMinimumSize()
    {
        if (MinimumSize.IsEmpty)
        {
            MinimumSize = Size;
        }
    }

    protected void SetMaximumSize()
    {
        if (MaximumSize.IsEmpty)
        {
            MaximumSize = Size;
        }
    }

    protected void SetMinimumSize(Size size)
    {
        if (MinimumSize.IsEmpty)
        {
            // Minimum is the current size shrunk by the given margin; e.g. 400x300 less (100,0)
            // gives 300x300.
            MinimumSize = Size - size;
        }
    }

    protected void SetMaximumSize(Size size)
    {
        if (MaximumSize.IsEmpty)
        {
            MaximumSize = Size + size;
        }
    }
}
