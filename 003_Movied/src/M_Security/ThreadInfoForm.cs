/*
 * A tool window centered on its owner, with a bordered label set through Info and one button. The
 * button's first click raises CancelClicked with the button's name through Common.Callback.
 * SetToExit then renames the button to "Close" and enables it, and a click on "Close" closes the
 * form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


	public class ThreadInfoForm : Form
	{
		private Button btnCancel;

		public NamedCallback CancelClicked;
		public ToolTip toolTip = Common.CreateToolTip();

		public ThreadInfoForm(string name, Form owner)
		{
			Label lblInfo = new Legend(null, true);
			Button btnCancel = this.btnCancel = new Button();

			int clientWidth = ClientSize.Width;
			int fontHeight;
			// With FontHeight 13, margin is 26, so the label is 26 high at (13,13) and the
			// button's top is 52.
			int margin = (fontHeight = FontHeight) * 2;

			btnCancel.Parent =
			lblInfo.Parent = this;

			lblInfo.Height = margin;
			lblInfo.Width = clientWidth - margin;
			lblInfo.Top =
			lblInfo.Left = fontHeight;
			lblInfo.BackColor = SystemColors.Window;
			lblInfo.BorderStyle = BorderStyle.FixedSingle;
			lblInfo.TextAlign = ContentAlignment.MiddleCenter;

			btnCancel.Top = margin * 2;
			btnCancel.Left = clientWidth - fontHeight - (btnCancel.Width = (clientWidth - margin) / 2);

			lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;

			btnCancel.Click += Cancel_Clicked;
			Strings.ChangeName(btnCancel, "Cancel", toolTip);

			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			// MinimumSize equals this size and MaximumSize keeps its height, so only the width can
			// grow, up to 555.
			ClientSize = new Size(333, btnCancel.Bottom + fontHeight);
			MaximumSize = new Size(555, Height);
			MinimumSize = Size;
			MaximizeBox =
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual; Common.CenterToForm(this, Owner = owner);
			Text = Strings.GetCaption(Name = name);
		}
		public bool CanCancel
		{
			get {return btnCancel.Enabled;}
			set {btnCancel.Enabled = value;}
		}
		private void Cancel_Clicked(object sender, EventArgs ea)
		{
			string name = btnCancel.Name;

			if (name == "Close") {Close(); return;}

			Common.Callback(CancelClicked, name); SetToExit();
		}
		public void SetToExit()
		{
			Strings.ChangeName(btnCancel, "Close", toolTip);
			CanCancel = true;
		}
		public string Info
		{
			// Controls[0] is lblInfo, because its Parent is set first in the chained assignment
			// above.
			set {try {Controls[0].Text = value;} catch {}}
		}
	}
