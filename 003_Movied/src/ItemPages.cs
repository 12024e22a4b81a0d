using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Закладки.
/// </summary>

internal abstract class ItemPages: TabControl
{

  #region Поля

  internal ItemsPage[] tabPages;
  bool inCreatePages;

  #endregion

  #region Методы

  public ItemPages(System.String name): base()
  {
    Name = name;
    HotTrack = true;
    ShowToolTips = true;
    Dock = DockStyle.Fill;
    ItemSize = new Size(0, 25);
  }

  public abstract void CreatePages();

  public void ApplyLanguage()
  {
    foreach (ItemsPage page in tabPages)
    {
      page.Text = FileStrings.GetItemPart("THeaders", page.Name, out string toolTipText);
      page.ToolTipText = toolTipText;
    }
  }

  protected override void OnCreateControl()
  {
    base.OnCreateControl();

    // Pages are built only once, when the control is first created (not in OnHandleCreated, where
    // Mono creates no children yet, so the pages' items would bind after BindControls).
    if (TabPages.Count == 0)
    {
      CreatePages();
      inCreatePages = true;
      foreach (ItemsPage page in tabPages)
      {
        // The page is added before CreateControls because its ClientSize is read there to size
        // baseControl.
        TabPages.Add(page);
        page.CreateControls();
        page.BindControls();
      }
      inCreatePages = false;
    }
  }

  protected override void OnSelectedIndexChanged(System.EventArgs ea)
  {
    // Mono selects the first page as it is added above, before the pages have their controls and
    // the form its current tab control; .NET tells of no change there.
    if (!inCreatePages) base.OnSelectedIndexChanged(ea);
  }
  #endregion
}
