/*
 * A language-choosing dialog that lists language names, ordered by their width in the dialog font
 * with the widest first, and preselects the current language. Its check box is exposed as ForMenu.
 * A left double-click accepts the dialog, and Language reads the selected text back through the
 * list's name.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;



	internal class LanguageForm : OKCancelForm
	{
		public LanguageForm() : base("Language")
		{
			lightRight = true;
		}
		public bool ForMenu
		{
			get {return nextCheck.Checked;}
			set {nextCheck.Checked = value;}
		}
		public string Language
		{
			get {return Common.FindControl(this, "ListBox").Text;}
		}
		protected override void CreateControls()
		{
			itemsStep /= 2;

			checkNew = Keys.L;

			ListBox listBox;
			AddFillItem(listBox = new ListBox());

			AddLastItem(nextCheck = new NamedBox("Languages"));

			LetToBottom(listBox);
			listBox.Name = "ListBox";

			string language = Strings.Language;
			StringCollection languages = Languages.Names;

			// WidthComparer is shared static state, so it is put back to the menu font and
			// ascending order once the sort is done.
			WidthComparer.SetDialogFont(); WidthComparer.Descending = true;

			Array sorted = ArrayService.SortByWidth(languages, typeof(string));

			WidthComparer.SetMenuFont();  WidthComparer.Descending = false;

			listBox.MouseDoubleClick += ListBox_MouseDoubleClick;
			listBox.IntegralHeight = false;
			listBox.DataSource = sorted;

			if (languages.Contains(language))
			{
				listBox.SelectedItem = language;
			}
			Control focus;

			focused = (Control)(focus = listBox);
			SelectControl(focus);

			ClientSize = new System.Drawing.Size(212, 303);
			SetMinimumSize(0, 101);
			SetMaximumSize(101, 202);
		}
		private void ListBox_MouseDoubleClick(object sender, MouseEventArgs ea)
		{
			if (ea.Button == MouseButtons.Left)
			{
				DialogResult = DialogResult.OK;
			}
		}
	}
