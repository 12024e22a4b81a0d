using System.Windows.Forms;

    class TransSplitter : Splitter
    {
        public TransSplitter()
        {
            this.Width = 4;

            // Allow this splitter to be transparent
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
    }
