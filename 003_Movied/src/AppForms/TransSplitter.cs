using System.Windows.Forms;

namespace AppForms
{
    class TransSplitter : Splitter
    {
        public TransSplitter()
        {
            this.Width = 4;

            // Allow this splitter to be transparent
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
    }
}
