/*
 * Handles moving, deactivating and resizing of the main form, along with image copying and the
 * filter-button display. A move, a deactivation after preparation and a resize all hide the item
 * viewer through MouseOut. The resize handler works only when the form is active, the viewer is
 * shown and the width exceeds 600. The inSetWidth flag keeps that handler from running again while
 * it sets widths.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;

/// <summary>
/// Рабочая форма.
/// </summary>

internal partial class MainForm: MainBase
{
  #region Классы

  /// <summary>
  /// Папка назначения и пути копируемых файлов.
  /// </summary>
  private class CopyPaths
  {
    public string targetFolder;
    public StringCollection filePaths;

    public CopyPaths(string targetFolder, StringCollection filePaths)
    {
      this.filePaths = filePaths;
      this.targetFolder = targetFolder;
    }
  }

  #endregion

  #region Свойства

  /// <summary>
  /// Показать кнопки фильтра.
  /// </summary>
  private void ShowButtons()
  {
    // When a menu exists, the buttons stay shown only if the reset button is currently shown.
    if (AppSettings.FilterButtons && MainBase.config.ToShowButtons(currentGroup))
    {
      showList.ShowButtons = (this.Menu == null) || Common.IsShown(showList.buttonReset);
    }
  }

  /// <summary>
  /// Копировать изображение.
  /// </summary>
  /// <param name="save">Настоящее копирование в буфер обмена.</param>
  private static void CopyItemImage(bool save)
  {
    bool canCopy = SelectedItem != null;
    bool isViewed = canCopy && viewList.Focused;

    // While a shot is shown, the shot is copied unless the CopyItemImage setting is on and the
    // focused view list has a selection.
    if (ShotIsShown)
    {
      if (!AppSettings.CopyItemImage || !isViewed)
      {
        listView.CopyShotImage(save);
        return;
      }
    }

    if (canCopy)
    {
      viewList.CopyItemImage(save);
    }
  }

  /// <summary>
  /// Спрятать просмотрщик при оставлении мыши.
  /// </summary>
  /// <param name="sender">Компонент вызвавший событие.</param>
  /// <param name="ea">События.</param>
  private static void MouseOut(System.Object sender, System.EventArgs ea)
  {
    itemView.OnDeactivate();
  }

  protected override void OnMove(System.EventArgs ea)
  {
    base.OnMove(ea);

    if (isCreated)
    {
      MouseOut(null, null);
    }
  }

  protected override void OnDeactivate(EventArgs ea)
  {
    // A deactivation within two seconds of menuTurned calls TurnMenu again.
    if (Program.PrevWindows && DateTime.Now - menuTurned < TimeSpan.FromSeconds(2))
    {
      TurnMenu();
    }

    CanInTime(false);
    base.OnDeactivate(ea);

    if (prepared)
    {
      MouseOut(null, null);
    }
  }

  protected override void OnSizeChanged(System.EventArgs ea)
  {
    base.OnSizeChanged(ea);
    CanInTime(readyFor);

    if (isActive && !inSetWidth && !inTurnMenu && AppSettings.ShowViewer && Width > 600)
    {
      inSetWidth = true;
      bool shift = Common.IsShift;

      if (IsToSetBestWidth && !shift)
      {
        // The browser width is reset when it was already set, or when the best width is within 7
        // pixels of the view width. For example, with a best width of 300 and a view width of 295,
        // the difference of 5 passes.
        if (BestWidthIsSet || Math.Abs(AppSettings.BestPaneWidth - ItemViewWidth) < 8)
        {
          FullStatusText = null;
          SetBrowserWidth(true);
        }
      }
      splitter.SplitPosition = splitter.SplitPosition;

      // With Shift held, the automatic width reset above is skipped and the part width is shown
      // instead.
      if (shift)
      {
        ShowViewPartWidth(true);
      }
      MouseOut(null, null);
      inSetWidth = false;
    }
  }

  public static bool IsWSDataItem(DataItem dataItem)
  {
    return (dataItem != null) && IsWSGroupName(dataItem.GroupName);
  }

  public static bool IsWSGroupName(string groupName)
  {
    return Common.InTheNames(groupName, "Films", "Himen");
  }

  private static bool WSSelectedItem
  {
    get
    {
      return IsWSDataItem(database.GetFilmItem(SelectedItem));
    }
  }
  #endregion
}
