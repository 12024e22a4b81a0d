using System.Windows.Forms;

///<summary>
///<para>Represents the part of the options dialog</para>
///<para>Содержит часть диалога опций програмы</para>
///</summary>
internal class InListPage: OptionPage
{
	private ListItems[] listItems;

	/// <summary>
	/// Shows columns for tree list view
	/// </summary>
	private static ListColumns inColumns; // View items columns list for activity change

	///<summary>
	///<para>Returns the page to be constructed</para>
	///<para>Возвращает страницу для конструирования</para>
	///</summary>
	public InListPage() : base("InList")
	{
	}

	/// <summary>
	/// Creates the page's controls.
	/// </summary>
	public override void CreateControls()
	{
		base.CreateControls();
		// Six lists are fixed here; MainForm.listNames, listCheck, showNames, tipsNames,
		// showBools, tipsBools, listViews, and Config.ListBools and LastItems must all hold at
		// least six entries.
		ListItems[] items = listItems = new ListItems[6];
		for (int ind = 0; ind < 6; ind++)
		{
			items[ind] = new ListItems(MainForm.listNames[ind], MainForm.listCheck[ind]);
			// Clicking a list label opens the column chooser for that list.
			items[ind].LabelClicked += new StateCallback(ShowForColumns);
		}
		// Three columns of two list boxes each, with an 8-pixel gap.
		TwoControls leftPart = new TwoControls(items[0], items[1], 8);
		TwoControls middlePart = new TwoControls(items[2], items[3], 8);
		TwoControls rightPart = new TwoControls(items[4], items[5], 8);
		TriControls tricontrol = new TriControls(leftPart, middlePart, rightPart, 8);
		for (int ind = 0; ind < 6; ind++)
		{
			items[ind].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
			items[ind].SetValues(MainForm.showNames[ind], MainForm.tipsNames[ind], MainForm.showBools[ind], MainForm.tipsBools[ind]);
		}
		leftPart.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
		middlePart.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
		rightPart.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
		tricontrol.Dock = DockStyle.Fill;
		tricontrol.Parent = baseControl;
		SetImageBox("ShowLasts", "Yellow");
	}

	///<summary>
	///<para>Sets page's controls using Config</para>
	///<para>Устанавливает свойства элементов управления страницы, используя Config</para>
	///</summary>
	public override void SetOptions()
	{
		Config config = Config.Current;
		for(int ind=0; ind<6; ind++)
		{
			ListItems item = listItems[ind];
			// Zero leaves the control's own default value in place.
			int value = config.ListBools[ind]; // more than zero
			if (value != 0)
				item.Value = value;
			item.Checked = config.ToShowAsFirst(ind);
			item.lastItems.Items = config.LastItems[ind];
		}
	}

	///<summary>
	///<para>Sets Config using page's controls</para>
	///<para>Устанавливает Config, используя свойства элементов управления страницы</para>
	///</summary>
	public override bool GetOptions()
	{
		bool result = true;
		Config config = Config.Current;
		for (int ind = 0; ind < 6; ind++)
		{
			ListItems item = listItems[ind];
			ViewList view = MainForm.listViews[ind];
			int oldValue = config.ListBools[ind]; // more than zero
			int newValue = item.Value; // more than zero

			bool refresh = false; // refreshing is not necessary
			// The low 16 bits hold the shown columns and the high bits the help columns.
			int newShownBools = newValue & 0xFFFF;
			int newHelpsBools = newValue >> 16;
			// Both halves must have at least one column chosen; otherwise the old value is put
			// back and the page reports failure.
			if (newShownBools != 0 && newHelpsBools != 0)
			{
				config.ListBools[ind] = newValue;
				bool okLocalFirst = item.Checked;
				// Columns are rebuilt only for a list that has a view and whose columns or
				// local-first flag changed.
				refresh |= (view != null && (oldValue != newValue || view.SetLocalFirst != okLocalFirst)); 
				if (refresh)
				{ // changing at least for one column
					int oldShownBools = oldValue & 0xFFFF;
					int oldHelpsBools = oldValue >> 16;
					config.ToShowAsFirst(ind, okLocalFirst);
					// A null column set tells ResetColumns that half was unchanged.
					view.ResetColumns(item.ShownNames, item.HelpsNames, 
						newShownBools != oldShownBools ? item.listShown.Bools : null, 
						newHelpsBools != oldHelpsBools ? item.listHelps.Bools : null, okLocalFirst, true);
				}
			}
			else
			{
				item.Value = oldValue;
				result = false;
			}
			// The last items are stored even when the column value was rejected.
			config.LastItems[ind] = item.lastItems.Items;
		}
		return result;
	}

	/// <summary>
	/// Changes name and/or help text for the list View Mode item
	/// </summary>
	/// <param name="sender">Item to be processed</param>
	private void ShowForColumns(object sender)
	{
		// One chooser window is kept for all pages and created on first use.
		ListColumns window = inColumns;
		if (window == null)
			inColumns = window = new ListColumns("ShowColumns", this);
		ListItems item = (ListItems)sender;
		// With Shift held, the chooser edits help columns instead of shown columns.
		bool okHelp = Common.IsShift;
		if (okHelp)
		{
			window.ForNames = item.HelpsNames;
			window.Selected = item.HelpsValue;
		}
		else
		{
			window.ForNames = item.ShownNames;
			window.Selected = item.ShownValue;
		}
		// The extra check box is offered only for shown columns and only when the item has one.
		bool okCheck = !okHelp && item.checkBox != null; // if need present check box also
		if (window.ShowCheck = okCheck)
			window.IsChecked = item.Checked;
		window.ListName = item.labelName.Name;
		window.ForHelps = okHelp;
		if (window.RequestValues())
		{
			if (okCheck)
				item.Checked = window.IsChecked;
			if (okHelp)
				item.HelpsValue = window.Selected;
			else
				item.ShownValue = window.Selected;
		}
	}

	///<summary>
	///<para>Changes the page's view</para>
	///<para>Изменяет вид страницы</para>
	///</summary>
	public override void ChangeView()
	{
		foreach (ListItems item in listItems)
			item.ShowItems = !item.ShowItems;
	}
}
