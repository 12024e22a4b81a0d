/*
 * An abstract tab control that fills its parent and builds its pages lazily. When its handle is
 * created and no tabs exist, CreatePages fills tabPages, and each page is added and then given its
 * controls and bindings. ApplyLanguage retitles the pages from "THeaders", so tabPages must
 * already be filled.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


	internal abstract class ItemPagesHolder : TabControl
	{
		internal ItemsPage[] tabPages;

		public abstract void CreatePages();

		public ItemPagesHolder(string name)
		{
			Name = name;
			HotTrack = true;
			ShowToolTips = true;
			Dock = DockStyle.Fill;
			ItemSize = new Size(0, 25);
		}
		public void ApplyLanguage()
		{
			string toolTip;

			foreach (ItemsPage page in tabPages)
			{
				page.Text = FileStrings.GetItemPart("THeaders", page.Name, out toolTip);
				page.ToolTipText = toolTip;
			}
		}
		protected override void OnHandleCreated(EventArgs ea)
		{
			base.OnHandleCreated(ea);

			if (TabPages.Count == 0) //for dispose
			{
				CreatePages();
				foreach (ItemsPage page in tabPages)
				{
					TabPages.Add(page);
					page.CreateControls(); //to call OnHandleCreated!
					page.BindControls();
				}
			}
		}
	}
