using System.Windows.Forms;

public class AsLegend : Label
{
    /// <summary>
    /// The label text is not set here; only the control name is.
    /// </summary>
    public AsLegend(string name)
    {
        Name = name;
    }
}
