/*
 * A list column whose visibility is kept in Tag: null means visible. Hiding a column sets its
 * width to 0, and showing it sets the width to 60. The header text comes from Name.
 */
using System.Windows.Forms;

	// The ListView columns with the Name handling
	class ListViewColumn : ColumnHeader
	{
		public bool Visible
		{
			get
			{
				return Tag == null;
			}
			set
			{
				Tag = value ? null : "";
				Width = value ? 60 : 0;
			}
		}

		public ListViewColumn(string name)
		{
			Name = name;
			ApplyLanguage();
		}

		public void ApplyLanguage()
		{
			string name = Name;
			// Names shorter than four characters are shown as they are; longer ones are looked up
			// as list headings.
			Text = Common.IsEmpty(name) ? "" : name.Length < 4 ? name : BaseStrings.SetItemPart(Strings.GetListHead(name));
		}
	}
