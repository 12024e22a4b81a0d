/*
 * A details-mode ListView base that adds rows with optionally rewritten names, sizes columns to
 * their content, keeps the selected row scrolled into view, colors single columns and sorts when a
 * header is clicked. Subclasses fill the columns and maxWidths arrays before ApplyColumnNames or
 * SetColumnsMinWidth run. Rows are padded with AddLastColumnItems, then SetColumnsMinWidth sizes
 * every column and SetLastColumnWidth hands the remaining client width to the last one, so that
 * order matters.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

class ListViewEx: ListView
{
	/// <summary>
	/// Static, so shared by every instance; AddItem calls Common.ModifyName only when
	/// ModifyItemName is set and the digit or upper flag is set, so ModifyForLower alone triggers
	/// nothing.
	/// </summary>
	public static bool ModifyItemName = true, ModifyForDigit = true, ModifyForUpper = true, ModifyForLower = true;

	protected Name[] columns;
	/// <summary>
	/// Indexed per column in SetColumnsMinWidth, so it needs at least ColumnsCount entries; a value
	/// of zero or less means no cap.
	/// </summary>
	internal int[] maxWidths;
	
	protected ListViewEx()
	{
		View = View.Details;
		FullRowSelect = true;
		DoubleBuffered = true; 
		HideSelection = false;
		MultiSelect = false;
		LabelWrap = false;
		BorderStyle = BorderStyle.None;
	}

	public int ItemsCount{
		get{
			return Items.Count;
		}
	}
	public int ColumnsCount{
		get{
			return Columns.Count;
		}
	}

	public void ApplyColumnNames()
	{
		for(int i = 0; i < columns.Length; i++)
		{
			Columns[i].Text = columns[i].ToString();
		}
		SetColumnsMinWidth();
		SetLastColumnWidth();
	}

	public virtual ListViewItem AddItem(string text)
	{
		if(ModifyItemName && (ModifyForDigit || ModifyForUpper))
		{
			text = Common.ModifyName(text, ModifyForDigit, ModifyForUpper, ModifyForLower);
		}
		// ItemsCount, read before Add, is the index the new row takes.
		return Items.Add(new ListViewItemEx(text, ItemsCount));
	}
	public ListViewItem.ListViewSubItem AddSubItem(ListViewItem lvItem, string subItem)
	{
		// A null cell is stored as an empty string so later Text reads never see null.
		return lvItem.SubItems.Add(subItem != null ? subItem : "");
	}

	public void SetLastColumnWidth()
	{
		BeginUpdate();
		// Needs at least one column, since last would be -1 otherwise.
		int subWidth = 0, last = ColumnsCount - 1;
		ListView.ColumnHeaderCollection columns = Columns;
		for(int i = 0; i < last; i++)
		{
			subWidth += columns[i].Width;
		}
		// Example: client width 500 with earlier columns of 120 and 200 gives the last column 180.
		columns[last].Width = ClientSize.Width - subWidth;
		EndUpdate();
	}
	public void SetColumnsMinWidth()
	{
		int i, j;

		Graphics g = CreateGraphics();
		for(i = 0; i < ColumnsCount; i++)
		{
			StringCollection strs = new StringCollection();
			ColumnHeader column = Columns[i];
			strs.Add(column.Text);
			bool notEmpty = false;
			ListViewItem item;
			string subItem;
			for(j = 0; j < ItemsCount; j++)
			{
				item = Items[j];
				if(i < item.SubItems.Count)
				{
					subItem = item.SubItems[i].Text;
					if(!Common.IsEmpty(subItem))
					{
						notEmpty = true;
						strs.Add(subItem);
					}
				}
			}
			// The first column is always sized; any other column whose cells are all empty
			// collapses to 0, else gets the widest measured text of header and cells plus
			// FontHeight as padding.
			int minWidth = i == 0 || notEmpty ? Common.GetMaxWidth(strs, g, Font) + FontHeight : 0;
			int maxWidth = maxWidths[i];
			// Example: measured 300 with maxWidths 200 gives 200.
			if(maxWidth > 0 && minWidth > maxWidth)
			{
				minWidth = maxWidth;
			}
			column.Width = minWidth;
		}
		g.Dispose();
	}

	public void AddLastColumnItems()
	{
		int lastColumn = ColumnsCount;
		for(int i = 0; i < ItemsCount; i++)
		{
			ListViewItem item = Items[i];
			// Pads every row to one cell per column, counting the row text as cell 0, so later
			// cell indexing finds each column.
			while(item.SubItems.Count < lastColumn)
			{
				item.SubItems.Add("");
			}
		}
	}

	public bool HasSelected{
		get{
			return !(SelectedItems.Count == 0);
		}
	}
	public int SelectedIndex{
		get{
			if(!HasSelected)
			{
				return -1;
			}
			return SelectedIndices[0];
		}
		set{
			// Indices at or past ItemsCount and re-selecting the current index are ignored.
			if(value < ItemsCount && value != SelectedIndex)
			{
				SelectedItem = Items[value];
			}
		}
	}
	public ListViewItem SelectedItem{
		get{
			if(!HasSelected)
			{
				return null;
			}
			return SelectedItems[0];
		}
		set{
			if(value == null)
			{
				return;
			}
			value.Selected = true;
			value.Focused = true;
			EnsureVisible();
		}
	}

	public bool EnsureVisible()
	{
		int index = SelectedIndex;
		if(index >= 0)
		{
			Rectangle rect = Items[index].Bounds;
			// Rows above the top visible row or below the client area count as off-screen.
			bool top = rect.Top < TopItem.Bounds.Top, bottom = rect.Bottom > ClientSize.Height;
			if(top || bottom)
			{
				// One neighbour is scrolled in as margin: a selected row 5 below the bottom
				// scrolls to row 6, clamped at the list ends.
				if(top && index > 0)
				{
					index --;
				}
				if(bottom && index < ItemsCount - 1)
				{
					index ++;
				}
				EnsureVisible(index);
				return true;
			}
		}
		return false;
	}
	public bool IsItemVisible()
	{
		ListViewItem item = SelectedItem;
		if(item != null)
		{
			Rectangle rect = item.Bounds;
			if(rect.Top >= TopItem.Bounds.Top)
			{
				return item.Bounds.Bottom <= ClientSize.Height;
			}
		}
		return false;
	}

	public void SetColumnForeColor(int column, Color color)
	{
		SetColumnColors(column, color, Color.Empty);
	}
	public void SetColumnColors(int column, Color fore, Color back)
	{
		for(int i = 0; i < ItemsCount; i++)
		{
			ListViewItem item = Items[i];
			if(column < item.SubItems.Count)
			{
				ListViewItem.ListViewSubItem subItem = item.SubItems[column];
				// Color.Empty leaves that color unchanged, which is how SetColumnForeColor touches
				// only the foreground.
				if(back != Color.Empty)
				{
					subItem.BackColor = back;
				}
				if(fore != Color.Empty)
				{
					subItem.ForeColor = fore;;
				}
			}
		}
	}

	public bool CanSort{
		set{
			// The comparer is created once and kept, so its column and direction persist across
			// toggles; false detaches it.
			if(value && lvComparer == null)
			{
				lvComparer = new LVComparer();
			}
			ListViewItemSorter = value ? (IComparer)lvComparer : null;
		}
	}

	protected LVComparer lvComparer;
	protected override void OnColumnClick(ColumnClickEventArgs ea)
	{
		int column = ea.Column;
		
		if(Common.IsControl)
		{
			// FindInColumn does nothing in this class and is meant for overrides.
			FindInColumn(column);
			return;
		}
		
		CanSort = true;
		if(Common.IsShift && column == 0)
		{
			column = -1;
		}
		// Clicking the same column again flips the direction; a different column starts ascending.
		lvComparer.Ascending = (lvComparer.Column == column ? !lvComparer.Ascending : true);
		lvComparer.Column = column;
		Sort();
		EnsureVisible();
	}

	public virtual void FindInColumn(int column)
	{
	}
}
