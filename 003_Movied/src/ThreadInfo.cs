/*
 * A small owned tool window that shows a status text in a bordered label, with a Cancel button
 * that reports through CancelClicked on its first press and then turns into a Close button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class ThreadInfo : Form
{
    public ToolTip toolTip = Common.CreateToolTip();

    private Button btnCancel;
    public NamedCallback CancelClicked;

    public ThreadInfo(string name, Form owner)
    {
        Label label = new Legend(null, true);
        // Layout is measured in font heights: the label is two high, placed one height in from the
        // top left, and the button sits four heights down with half the inner width, one height
        // from the right edge. Width here is the default client width, and the anchors carry both
        // controls when ClientSize is set to 333 below.
        int width = ClientSize.Width, height = FontHeight, height2 = height * 2;
        
        btnCancel = new Button();
        label.Parent = this;
        btnCancel.Parent = this;

        label.Height = height2;
        label.Width = width - height2;
        label.Top = label.Left = height;
        label.BackColor = SystemColors.Window;
        label.BorderStyle = BorderStyle.FixedSingle;
        label.TextAlign = ContentAlignment.MiddleCenter;
        btnCancel.Top = height2 * 2;
        btnCancel.Left = width - height - (btnCancel.Width = (width - height2) / 2);
        label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        btnCancel.Click += Cancel_Clicked;
        Strings.ChangeName(btnCancel, "Cancel", toolTip);
        
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        ClientSize = new Size(333, btnCancel.Bottom + height);
        // Minimum and maximum share the height, so the window can only be widened, from its
        // initial size up to 555.
        MaximumSize = new Size(555, Height);
        MinimumSize = Size;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        Common.CenterToForm(this, Owner = owner);
        Text = Strings.GetCaption(Name = name);
    }
    
    public bool CanCancel
    {
        get { return btnCancel.Enabled; }
        set { btnCancel.Enabled = value; }
    }
    
    /// <summary>
    /// The first press calls CancelClicked with the button's name and switches the button to Close;
    /// the next press closes the window.
    /// </summary>
    private void Cancel_Clicked(object sender, EventArgs ea)
    {
        string name = btnCancel.Name;
        
        if (name == "Close")
        {
            Close();
        }
        else
        {
            Common.Callback(CancelClicked, name);
            SetToExit();
        }
    }

    public void SetToExit()
    {
        Strings.ChangeName(btnCancel, "Close", toolTip);
        CanCancel = true;
    }
    
    /// <summary>
    /// Controls[0] is the label, whose parent was set before the button's. The text is set only
    /// while the window is visible, and any exception is ignored.
    /// </summary>
    public string Info
    {
        set
        {
            try
            {
                if (Common.IsVisible(this))
                {
                    Controls[0].Text = value;
                }
            }
            catch {}
        }
    }
}
