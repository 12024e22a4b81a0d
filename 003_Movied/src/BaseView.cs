using System.Windows.Forms;

class BaseView : UserControl
{
    /// <summary>
    /// Empty base for views; nothing is set here.
    /// </summary>
    public BaseView()
    {
    }
}
