using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Страница закладки.
/// </summary>

internal abstract class ItemsPage: TabPage
{

  #region Поля

  protected UserControl baseControl = new UserControl();// Область для элементов.
  protected int baseSize;                               // Ширина рамки в пикселах.

  protected int prevTop;                                // Предыдущая верт. координата.

  protected int pairLeft;                               // Левая координата элемента пары.
  protected int pairWidth;                              // Ширина элемента пары.

  protected int itemTop;                                // Текущая верт. координата.
  protected int itemWidth;                              // Ширина отдельного элемента.
  protected int itemsStep = 0;                          // Верт. шаг между элементами.
  protected int itemBottom;                             // Нижняя верт. координата.

  protected int itemsGapX = 0;                          // Расстояние между компонентами.

  protected int inGroupTop;                             // Координаты внутри группирующего.
  protected int inGroupLeft;                            // Координаты внутри группирующего.
  protected int inGroupRight;                           // Координаты внутри группирующего.
  protected int inGroupBottom;                          // Координаты внутри группирующего.

  public bool IsChanged;                                // Были сделаны изменения.
  public bool WasVisible;                               // Операции с видимостью.

  #endregion

  #region Методы

  protected ItemsPage(System.String name): base()
  {
    Name = name;
    ResizeRedraw = true;
    DockPadding.Top = 2;
    ForeColor = SystemColors.WindowText;
    UseVisualStyleBackColor = Application.RenderWithVisualStyles;
  }

  public virtual void CreateControls()
  {
    // With fonts 13 or 15 the step is 9 or 11 and the gap 6 or 7.
    int fontSize = Program.LargeFonts ? 15 : 13;
    baseSize = fontSize;
    itemsStep = fontSize - 4;
    itemsGapX = fontSize / 2;

    baseControl.Parent = this;
    baseControl.Top = baseControl.Left = baseSize;
    baseControl.Width = ClientSize.Width - baseSize * 2;
    baseControl.Height = ClientSize.Height - baseSize * 2;
    baseControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
  }

  public virtual void BindControls() { }

  public virtual void SetOptions() { }

  public virtual void SetInVisible() { }

  public virtual void GetInVisible() { }

  public virtual void ChangeView() { }

  public virtual void ChangePlus() { }

  public virtual void ChangeNext() { }

  public virtual void ChangeLast() { }

  /// <summary>
  /// Без линейной компоновки.
  /// </summary>
  protected static void NotLineLayout()
  {
    LineItem.LineLayout = false;
  }

  /// <summary>
  /// С линейной компоновкой.
  /// </summary>
  protected static void ForLineLayout()
  {
    LineItem.LineLayout = true;
  }

  protected override void OnVisibleChanged(System.EventArgs ea)
  {
    base.OnVisibleChanged(ea);

    // baseSize stays zero until CreateControls runs, so visibility changes before the controls
    // exist are ignored.
    if (baseSize != 0)
    {
      if (Visible)
      {
        SetInVisible();
        WasVisible = true;
      }
      else
      {
        GetInVisible();
      }
    }
  }
  #endregion
}
