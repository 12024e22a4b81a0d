using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The colour panel beside the list: the known colours, each drawn as a sample with its name. A
/// click copies the name to the clipboard while CopyColors is on, else it chooses the colour; a
/// double click always chooses it.
/// </summary>
internal class TintIn : Panel
{
	ListBox list = new ListBox();

	public event ItemSelected ItemSelected;

	public TintIn()
	{
		Width = 170;
		list.Parent = this;
		list.Dock = DockStyle.Fill;
		list.IntegralHeight = false;
		list.DrawMode = DrawMode.OwnerDrawFixed;
		list.ItemHeight = list.Font.Height + 4;
		list.DrawItem += new DrawItemEventHandler(List_DrawItem);
		list.Click += new EventHandler(List_Click);
		list.DoubleClick += new EventHandler(List_DoubleClick);
		FillColors();
	}

	/// <summary>
	/// SortColors orders the web colours by hue and luminance, else they stay in their inner
	/// (KnownColor) order. InnerOrder keeps the system colours apart, after the web colours and in
	/// their inner order; without it they are sorted in among the others.
	/// </summary>
	void FillColors()
	{
		Config config = MainForm.config;
		ArrayList colors = new ArrayList(), system = new ArrayList();
		foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
		{
			Color color = Color.FromKnownColor(known);
			if (color.IsSystemColor && config.InnerOrder)
				system.Add(color);
			else
				colors.Add(color);
		}
		if (config.SortColors)
		{
			int[] keys = new int[colors.Count];
			for (int i = 0; i < keys.Length; i++)
			{
				int hue, lum, sat;
				Colors.ColorToHLS((Color)colors[i], out hue, out lum, out sat);
				// Greys (no saturation) go first, then by hue, each by luminance.
				keys[i] = ((sat == 0 ? 0 : hue + 1) << 16) + (lum << 8) + i;
			}
			object[] sorted = colors.ToArray();
			Array.Sort(keys, sorted);
			colors = new ArrayList(sorted);
		}
		colors.AddRange(system);
		list.Items.AddRange(colors.ToArray());
	}

	public Color Color
	{
		set
		{
			// The same named colour is preferred, then any with the same ARGB value.
			int index = list.Items.IndexOf(value);
			for (int i = 0; index < 0 && i < list.Items.Count; i++)
			{
				if (((Color)list.Items[i]).ToArgb() == value.ToArgb())
					index = i;
			}
			list.SelectedIndex = index;
		}
	}

	Color Selected
	{
		get { return (Color)list.SelectedItem; }
	}

	void List_Click(object sender, EventArgs ea)
	{
		if (list.SelectedIndex < 0)
			return;
		if (AppSettings.CopyColors)
			Clipboard.SetDataObject(DataTypes.ToString(Selected), true);
		else
			List_DoubleClick(sender, ea);
	}

	void List_DoubleClick(object sender, EventArgs ea)
	{
		if (list.SelectedIndex >= 0 && ItemSelected != null)
			ItemSelected(Selected);
	}

	void List_DrawItem(object sender, DrawItemEventArgs ea)
	{
		ea.DrawBackground();
		if (ea.Index < 0)
			return;
		Color color = (Color)list.Items[ea.Index];
		Rectangle bounds = ea.Bounds, sample = new Rectangle(bounds.Left + 2, bounds.Top + 2, 30, bounds.Height - 4);
		using (Brush brush = new SolidBrush(color))
			ea.Graphics.FillRectangle(brush, sample);
		ea.Graphics.DrawRectangle(SystemPens.ControlDark, sample);
		using (Brush brush = new SolidBrush(ea.ForeColor))
			ea.Graphics.DrawString(color.Name, ea.Font, brush, sample.Right + 4, bounds.Top + 2);
	}

	protected override void OnVisibleChanged(EventArgs ea)
	{
		base.OnVisibleChanged(ea);
		// The panel runs the full height beside the toolbar; its list starts level with the list view.
		Padding = new Padding(0, FontIn.FromTop, 0, 0);
	}
}
