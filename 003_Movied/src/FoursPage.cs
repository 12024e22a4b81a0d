using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Закладка с группами. Общие закладки.
/// </summary>

internal abstract class FoursPage: ItemsPage
{

  #region Поля

  protected const int MainGroup = 0;
  protected const int InfoGroup = 1;
  protected const int PlusGroup = 2;
  protected const int LastGroup = 3;

  protected const int GB_MIPL = 0x0F;           // Main, Info, Plus, Last.
  protected const int GB_MI_L = 0x0B;           // Main, Info, Last.
  protected const int GB_M_PL = 0x0D;           // Main, Plus, Last.
  protected const int GB_MI__ = 0x03;           // Main, Info.
  protected const int GB_MIP_ = 0x07;           // Main, Info, Plus.
  /// <summary>
  /// GB_MIP1 equals GB_MIP_; bit 0x10000 in GB_MIP2 lies outside every bit tested in this class.
  /// </summary>
  protected const int GB_MIP1 = 0x07;           // Main, Info, Plus.
  protected const int GB_MIP2 = 0x10007;        // Main, Info, Plus.

  protected const int FP_MIP2 = 0x10007;        // Main, Info, Plus.

  protected int inGroup = 0;                    // Группирующий для элемента.
  protected Control itemGroup;                  // Текущая группа для размещения элементов.

  /// <summary>
  /// Indexes follow MainGroup..LastGroup: 0 top left, 1 top right, 2 bottom left, 3 bottom right.
  /// </summary>
  protected Control[] holders = new Control[4]; // Группирующие.
  protected int[] itemTops = new int[4];        // Верт. координаты.
  protected int[] itemBottoms = new int[4];     // Верт. координаты.

  protected int[] labelWidths =                 // Ширина окна для имени по группам.
  {
    105, 75, 105, 75
  };

  private int groups = 0;                       // Набор групп.
  private Size leftTop;                         // Смещение границ основной группы.

  #endregion

  #region Методы

  protected FoursPage(System.String name): base(name)
  {
  }

  /// <summary>
  /// Сделать группу текущей.
  /// </summary>
  /// <param name="inGroup">Индекс.</param>
  protected void SetInGroup(System.Int32 inGroup)
  {
    Control control;
    // Selecting a group that was not created is ignored and keeps the previous current group.
    if ((control = holders[inGroup]) == null)
    {
      return;
    }
    bool holder = (control is ItemHolder);
    this.inGroup = inGroup;
    itemGroup = control;

    itemBottom = itemBottoms[inGroup];
    itemTop = itemTops[inGroup];

    int baseSize = this.baseSize;
    // A captioned group needs 8 extra pixels for its caption text, an uncaptioned one only 2.
    inGroupTop = holder ? 0 : Common.IsEmpty(control.Name) ? baseSize + 2 : baseSize + 8;
    inGroupBottom = holder ? control.Height : control.Height - baseSize;
    inGroupLeft = inGroupRight = holder ? 0 : baseSize;

    // For a frame of 13 and a group 400 wide: item width 374, pairs start at 118 and are 269 wide
    // in group 0.
    itemWidth = control.Width - inGroupLeft - inGroupRight;
    // The label width is also stored globally in LineItem, so it must be set before items of this
    // group are made.
    int labelWidth = LineItem.LabelWidth = labelWidths[inGroup];
    pairLeft = inGroupLeft + labelWidth;
    pairWidth = itemWidth - labelWidth;
  }

  /// <summary>
  /// Сделать группу текущей с начальными координатами.
  /// </summary>
  /// <param name="inGroup">Индекс.</param>
  protected void NewInGroup(System.Int32 inGroup)
  {
    if (holders[inGroup] != null)
    {
      SetInGroup(inGroup);
      // Resets the top and bottom cursors that SetInGroup restored, so layout restarts at the
      // group edges.
      itemTops[inGroup] = itemTop = inGroupTop;
      itemBottoms[inGroup] = itemBottom = inGroupBottom;
    }
  }

  /// <summary>
  /// Установить основные координаты элемента из пары.
  /// </summary>
  /// <param name="control">Элемент.</param>
  protected void ForPairItem(Control control)
  {
    control.Parent = itemGroup;
    control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
    control.Top = itemTop;
    control.Left = inGroupLeft;
    // The label fills its column minus the horizontal gap and one pixel, leaving space before the
    // paired field.
    control.Width = LineItem.LabelWidth - itemsGapX - 1;
  }

  /// <summary>
  /// Установить основные координаты последнего элемента из пары.
  /// </summary>
  /// <param name="control">Элемент.</param>
  protected void ForLastPair(Control control)
  {
    ForPairItem(control);
    // Places the label level with a field that AddLastPair put at the current bottom; call it
    // before that field is added.
    control.Top = itemBottom - control.Height;
  }

  /// <summary>
  /// Левая координата для элемента в паре.
  /// </summary>
  /// <param name="control">Элемент.</param>
  protected void SetPairItem(Control control)
  {
    control.Left = pairLeft;
    control.Width = pairWidth;
  }

  /// <summary>
  /// Левая координата для отдельного элемента.
  /// </summary>
  /// <param name="control">Элемент.</param>
  protected void SetLineItem(Control control)
  {
    control.Left = inGroupLeft;
    control.Width = itemWidth;
  }

  /// <summary>
  /// Добавить в текущую группу элемент наверх.
  /// </summary>
  /// <param name="control">Элемент.</param>
  protected void AddTopItem(Control control)
  {
    control.Parent = itemGroup;
    control.Top = itemTop;
    // The cursor is saved per group so SetInGroup can switch groups and continue where it left
    // off.
    itemTops[inGroup] = itemTop = itemTop + control.Height + itemsStep;
  }

  /// <summary>
  /// Добавить в текущую группу элемент вниз.
  /// </summary>
  /// <param name="control">Элемент.</param>
  protected void AddBottomItem(Control control)
  {
    control.Parent = itemGroup;
    control.Top = itemBottom - control.Height;
    // Bottom items stack upward; the bottom cursor moves above each one by the vertical step.
    itemBottoms[inGroup] = itemBottom = control.Top - itemsStep;
    control.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
  }

  /// <summary>
  /// Добавить в текущую группу отдельный элемент наверх.
  /// </summary>
  /// <param name="control">Элемент.</param>
  protected void AddLineItem(Control control)
  {
    SetLineItem(control);
    AddTopItem(control);
  }

  /// <summary>
  /// Добавить в текущую группу элемент из пары наверх.
  /// </summary>
  /// <param name="control">Элемент.</param>
  protected void AddPairItem(Control control)
  {
    SetPairItem(control);
    AddTopItem(control);
  }

  /// <summary>
  /// Добавить в текущую группу элемент из пары вниз.
  /// </summary>
  /// <param name="control">Элемент.</param>
  /// <returns></returns>
  protected Control AddLastPair(Control control)
  {
    SetPairItem(control);
    AddBottomItem(control);
    return control;
  }

  /// <summary>
  /// Добавить в текущую группу отдельный элемент вниз.
  /// </summary>
  /// <param name="control">Элемент.</param>
  /// <returns></returns>
  protected Control AddLastItem(Control control)
  {
    SetLineItem(control);
    AddBottomItem(control);
    return control;
  }

  /// <summary>
  /// Добавить в текущую группу отдельный элемент до упора.
  /// </summary>
  /// <param name="control">Элемент.</param>
  protected void AddFillItem(Control control)
  {
    SetLineItem(control);
    // Uses all space left between the top and bottom cursors, so add bottom items first.
    control.Height = itemBottom - itemTop;
    AddTopItem(control);
  }

  /// <summary>
  /// Добавить InputItem в текущую группу.
  /// </summary>
  /// <param name="name">Имя.</param>
  /// <param name="binding">Свойства для связывания со списком.</param>
  /// <returns></returns>
  protected InputItem AddTextItem(System.String name, System.String binding = null)
  {
    InputItem changedTextItem;
    AddLineItem(changedTextItem = new InputItem(name, binding));
    return changedTextItem;
  }

  /// <summary>
  /// Добавить UpDnItem-ы в текущую группу.
  /// </summary>
  /// <param name="item_1">UpDn-1.</param>
  /// <param name="name_1">Имя-1.</param>
  /// <param name="item_2">UpDn-2.</param>
  /// <param name="name_2">Имя-2.</param>
  /// <returns></returns>
  protected TwoControls AddUpDnItem(out UpDnItem item_1, System.String name_1, out UpDnItem item_2, System.String name_2)
  {
    TwoControls upDnItem;
    AddLineItem(upDnItem = new TwoControls(item_1 = new UpDnItem(name_1), item_2 = new UpDnItem(name_2), itemsStep));
    return upDnItem;
  }

  /// <summary>
  /// Добавить InputItem-ы в текущую группу.
  /// </summary>
  /// <param name="item_1">InputItem-1.</param>
  /// <param name="name_1">Имя-1.</param>
  /// <param name="full_1">true для полной ширины InputItem-1.</param>
  /// <param name="item_2">InputItem-2.</param>
  /// <param name="name_2">Имя-2.</param>
  /// <param name="full_2">true для полной ширины InputItem-2.</param>
  /// <returns></returns>
  protected TwoControls AddTextItem(out InputItem item_1, System.String name_1, System.Boolean full_1, out InputItem item_2, System.String name_2, System.Boolean full_2)
  {
    TwoControls textItem;
    AddLineItem(textItem = new TwoControls(item_1 = new InputItem(name_1, full_1), item_2 = new InputItem(name_2, full_2), itemsStep));
    return textItem;
  }

  /// <summary>
  /// Картиночка.
  /// </summary>
  /// <param name="name">Имя.</param>
  /// <param name="image">Название.</param>
  protected ImageBox SetImageBox(System.String name, System.String image)
  {
    return SetImageBox(name, image, true, 0);
  }

  /// <summary>
  /// Картиночка.
  /// </summary>
  /// <param name="name">Имя.</param>
  /// <param name="image">Название изображения.</param>
  /// <param name="down">Вниз для низа.</param>
  /// <param name="method">Метод по нажатию.</param>
  protected ImageBox SetImageBox(System.String name, System.String image, System.Boolean down, System.Int32 method)
  {
    // Without a current group the image goes on the page itself, with a smaller bottom margin.
    Control control = (itemGroup == null) ? this : itemGroup;
    ImageBox imageBox = new ImageBox(name, image);

    if (down)
    {
      imageBox.Top = control.Height - imageBox.Height - ((control == this) ? 2 : 5);
      imageBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    }
    else
    {
      imageBox.Top = control.DisplayRectangle.Y - 6;
      imageBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
    }
    imageBox.Left = control.Width - 3 - imageBox.Width;

    // 0 View, 1 Plus, 2 Next; every other value goes to ChangeLast.
    imageBox.ImageClicked += method switch
    {
      (2) => new EventCallback(ChangeNext),
      (1) => new EventCallback(ChangePlus),
      (0) => new EventCallback(ChangeView),
      _ => new EventCallback(ChangeLast),
    };

    imageBox.Parent = control;
    return imageBox;
  }

  /// <summary>
  /// Свичет для пары.
  /// </summary>
  /// <param name="set_1">Набор-1.</param>
  /// <param name="set_2">Набор-2.</param>
  protected static void SwitchVisible(Control set_1, Control set_2)
  {
    bool visible = set_1.ContainsFocus || set_2.ContainsFocus;
    // Shows set_1 when set_2 was visible or both had the same visibility, else shows set_2; focus
    // follows only if either had it.
    bool swap = set_2.Visible || (set_2.Visible == set_1.Visible);

    set_1.Visible = swap;
    set_2.Visible = !swap;

    if (visible)
    {
      if (swap)
      {
        set_1.Focus();
        return;
      }
      set_2.Focus();
    }
  }

  /// <summary>
  /// Подтвердить вертикальную координату.
  /// </summary>
  protected void GetThisTop()
  {
    // Pairs with SetThisTop to lay out several controls from the same vertical position.
    prevTop = itemTop;
  }

  /// <summary>
  /// Установить вертикальную координату.
  /// </summary>
  protected void SetThisTop()
  {
    itemTop = prevTop;
  }

  /// <summary>
  /// Создать управление внутри закладки.
  /// Вариант компоновки элементов по группам.
  /// </summary>
  /// <param name="leftTop">Смещение границ основной группы по ширине и высоте.</param>
  /// <param name="groups">Набор групп по битам.</param>
  /// <param name="groupNames">Группы и имена для групп.</param>
  public void CreateControls(Size leftTop, System.Int32 groups, params System.String[] groupNames)
  {
    base.CreateControls();
    System.String name;

    for (int inGroup = 0; inGroup < 4; inGroup++)
    {
      // Missing names produce null names, giving uncaptioned groups.
      name = (inGroup < groupNames.Length) ? groupNames[inGroup] : null;

      if (Common.HasBit(groups, inGroup))
      {
        // Bits 0-3 create the groups; bits 4-7 make the matching group a frameless ItemHolder.
        holders[inGroup] = Common.HasBit(groups, inGroup + 4) ? (Control) new ItemHolder(name) : new ItemGroup(name);
        holders[inGroup].Parent = baseControl;
      }
    }
    this.leftTop = leftTop;
    this.groups = groups;
    LayoutControls();
  }

  /// <summary>
  /// Расположить группы.
  /// </summary>
  private void LayoutControls()
  {
    // No groups means nothing to lay out; this also covers size changes before CreateControls.
    if (groups == 0)
    {
      return;
    }

    int inGroup;
    Control control;
    Control[] holders = this.holders;

    int baseHeight = baseControl.Height;
    int baseWidth = baseControl.Width;

    int baseSize = this.baseSize;
    int gapSize = baseSize - 8;

    // leftTop shifts the split from the middle; for width 600, frame 13, shift 0: main 293 wide,
    // right column 294 at left 306.
    int M_width = (baseWidth - baseSize) / 2 + leftTop.Width;
    int M_height = (baseHeight - gapSize) / 2 + leftTop.Height;

    int P_width = baseWidth - M_width - baseSize;
    int P_height = baseHeight - M_height - gapSize;

    for (inGroup = 0; inGroup < 4; inGroup++)
    {
      bool le = (inGroup % 2) == 0;
      bool to = (inGroup < 2);

      if ((control = holders[inGroup]) != null)
      {
        control.Top = to ? 0 : M_height + gapSize;
        control.Left = le ? 0 : M_width + baseSize;
        control.Width = le ? M_width : P_width;
        control.Height = to ? M_height : P_height;
      }
    }
    // Missing neighbours let the main group span the full width or height; group 0 must exist
    // whenever groups is non-zero.
    if (holders[InfoGroup] == null)
    {
      holders[MainGroup].Width = baseWidth;
    }
    if (holders[PlusGroup] == null)
    {
      holders[MainGroup].Height = baseHeight;
    }
    if (holders[LastGroup] == null)
    {
      // Bit 0x100 stretches the bottom-left group across; otherwise the top-right group gets the
      // full height. The chosen holder must exist.
      if ((groups & 0x100) != 0)
      {
        holders[PlusGroup].Width = baseWidth;
      }
      else
      {
        holders[InfoGroup].Height = baseHeight;
      }
    }
  }

  protected override void OnSizeChanged(System.EventArgs ea)
  {
    base.OnSizeChanged(ea);
    // Groups are positioned by hand rather than anchored, so they are recomputed on every resize.
    LayoutControls();
  }
  #endregion
}
