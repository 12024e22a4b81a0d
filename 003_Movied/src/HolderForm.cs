/*
 * Base form whose content goes into baseControl, a UserControl inset by baseSize and anchored on
 * all sides so it grows with the form.
 */
using System.Windows.Forms;

public abstract class HolderForm: EscapeForm
{
	protected UserControl baseControl;

	protected HolderForm()
	{
		centerForm = true;
		FormBorderStyle = FormBorderStyle.SizableToolWindow;
		UserControl parent;
		baseControl = parent = new UserControl();
		parent.Parent = this;
		parent.Top = parent.Left = baseSize;
		parent.Width = ClientSize.Width - twoSizes;
		parent.Height = ClientSize.Height - twoSizes;
		parent.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
	}
}
