using System;
using System.Windows.Forms;

public class CustomColors : ColorBoxes
{
    public CustomColors(int lines, int columns) : base(lines, columns)
    {
        // Custom color cells may be left empty.
        canEmpty = true;
    }

    #region Layout

    private void LayoutItems()
    {
        // Cells fill the panel evenly; a leftover of less than one cell stays blank.
        cellSizeY = Height / lines;
        cellSizeX = Width / columns;
    }
    #endregion

    #region Overriden methods

    protected override void OnSizeChanged(EventArgs ea)
    {
        base.OnSizeChanged(ea);
        LayoutItems();
        Refresh();
    }
    #endregion
}
