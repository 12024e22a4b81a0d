/*
 * Wraps list entries with integer IDs and lays out rows of Windows Forms controls. ObjectItem
 * pairs an ID with a display object, so combo boxes and checked list boxes can turn a selection
 * into an ID, and checked items into a 32-bit mask. The mask holds either the low 32 bits or, with
 * next, the upper 32. DropDown is a fixed drop-down list that ignores indexes past its end.
 * ForControls is a base user control that runs LayoutControls again whenever its parent or size
 * changes, and TwoControls and TriControls split that width among two or three child controls.
 */
using System;
using System.Collections;
using System.Windows.Forms;

class ObjectItem
{
  public object Item;
  public int ItemID;

  public ObjectItem(int itemID, object item)
  {
    ItemID = itemID;
    Item = item;
  }

  public override string ToString()
  {
    return Common.ToString(Item);
  }

  /// <summary>
  /// Each name becomes the part that FileStrings returns for the section; empty or null names give
  /// an empty list.
  /// </summary>
  public static ArrayList ToNamesList(string section, IList names)
  {
    ArrayList items = new ArrayList();
    if (!Common.IsEmpty(names))
      foreach (string name in names)
        items.Add(FileStrings.GetItemPart(section, name));
    return items;
  }

  public static ArrayList ToObjectList(IDictionary items, bool withAll)
  {
    ArrayList objectList = new ArrayList();
    if (!Common.IsEmpty(items))
    {
      foreach (DictionaryEntry item in items)
      {
        int itemID = (int)item.Key;
        // Key 0 is skipped because ID 0 is kept for the "All" entry, which is inserted at the head
        // when withAll is set.
        if (itemID != 0)
          objectList.Add(new ObjectItem(itemID, item.Value));
      }
    }
    if (withAll)
      objectList.Insert(0, new ObjectItem(0, Strings.GetItemText("All")));
    return objectList;
  }

  public static int GetComboBoxValue(ComboBox comboBox)
  {
    ObjectItem objectItem = comboBox.SelectedItem as ObjectItem;
    // Plain items fall back to SelectedIndex, which is -1 when nothing is selected.
    return objectItem == null ? comboBox.SelectedIndex : objectItem.ItemID;
  }

  public static int GetItemIndex(ListBox listBox, int index)
  {
    ObjectItem objectItem = listBox.Items[index] as ObjectItem;
    // ObjectItem IDs count bits from 1, so ID 1 maps to bit 0; plain items use their position in
    // the list.
    return objectItem == null ? index : objectItem.ItemID - 1;
  }

  public static void SetComboBoxValue(ComboBox comboBox, int data)
  {
    ComboBox.ObjectCollection items = comboBox.Items;
    if (!Common.IsEmpty(items) && data >= 0)
    {
      // The first item decides the mode: search by ID over ObjectItems, or set the index directly
      // otherwise. A negative data value or an empty list selects nothing.
      if (items[0] is ObjectItem)
      {
        foreach (ObjectItem item in items)
          if (item.ItemID == data)
          {
            comboBox.SelectedItem = item;
            break;
          }
      }
      else
        comboBox.SelectedIndex = data;
    }
  }

  public static void SetCheckedListValue(CheckedListBox listBox, int data, bool next)
  {
    for (int index = 0; index < listBox.Items.Count; ++index)
    {
      int itemIndex = ObjectItem.GetItemIndex(listBox, index);
      // With next, the items stand for bits 32 to 63 of a 64-bit set, so ID 35 gives index 34 and
      // then bit 2 of data.
      if (next)
        itemIndex -= 32;
      // The unsigned compare rejects negative indexes and indexes of 32 or more in one test, so
      // items that belong to the other half are left untouched.
      if ((uint)itemIndex < 32U)
        listBox.SetItemChecked(index, Common.HasBit(data, itemIndex));
    }
  }

  public static int GetCheckedListValue(CheckedListBox listBox, bool next)
  {
    int num = 0;
    for (int index = 0; index < listBox.Items.Count; ++index)
    {
      if (listBox.GetItemChecked(index))
      {
        int itemIndex = ObjectItem.GetItemIndex(listBox, index);
        if (next)
          itemIndex -= 32;
        if ((uint)itemIndex < 32U)
          num |= 1 << itemIndex;
      }
    }
    return num;
  }
}

class DropDown: ComboBox
{
  public DropDown()
  {
    MaxDropDownItems = 17;
    DropDownStyle = ComboBoxStyle.DropDownList;
  }

  /// <summary>
  /// Values past the last item are dropped instead of throwing; other values, including -1, go to
  /// the base setter.
  /// </summary>
  public override int SelectedIndex
  {
    set
    {
      if (value >= Items.Count)
        return;
      base.SelectedIndex = value;
    }
  }
}

public class ForControls : UserControl
{
  public ForControls()
  {
    AppConfig.SetFont(this);
    Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
  }

  protected void AddControl(Control control)
  {
    control.Parent = this;
    control.Width = ClientSize.Width;
    control.Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
  }

  protected override void OnParentChanged(System.EventArgs ea)
  {
    base.OnParentChanged(ea);
    // Layout runs when the control is attached, so child widths match the parent's final size.
    LayoutControls();
  }

  protected override void OnSizeChanged(System.EventArgs ea)
  {
    base.OnSizeChanged(ea);
    // While detached, size changes are ignored; the next parent change lays the control out.
    if (Parent == null)
      return;
    LayoutControls();
  }

  protected virtual void LayoutControls()
  {
  }
}

class TwoControls: ForControls
{
  int delta, shift;

  internal Control itemL, itemR;

  public TwoControls(Control itemL, Control itemR, int delta):
    this(itemL, itemR, delta, 0)
  {
  }

  public TwoControls(Control itemL, Control itemR, int delta, int shift)
  {
    this.delta = delta;
    this.shift = shift;

    this.itemL = itemL;
    this.itemR = itemR;
    itemL.Parent = this;
    itemR.Parent = this;

    // The row is as tall as its taller child; the children keep their own Top.
    Height = Math.Max(itemL.Height, itemR.Height);
  }

  protected override void LayoutControls()
  {
    int width = Width;
    // delta is the gap between the two controls, and shift moves the split to the right. Example:
    // width 300, delta 10, shift 5 gives delta2 145, a left width of 150, and a right width of 140
    // placed at x 160.
    int delta2 = (width - delta)/2;
    Control item = itemR;
    itemL.Width = delta2 + shift;
    item.Width = delta2 - shift;
    item.Left = width - item.Width;
  }
}

class TriControls: ForControls
{
  int delta;
  Control item1, item2, item3;

  public TriControls(Control item1, Control item2, Control item3, int delta)
  {
    this.delta = delta;
    this.item1 = item1;
    this.item2 = item2;
    this.item3 = item3;
    item1.Parent = this;
    item2.Parent = this;
    item3.Parent = this;
    Height = Math.Max(Math.Max(item1.Height, item2.Height), item3.Height);
  }

  protected override void LayoutControls()
  {
    int width = Width;
    Control item = item3;
    item1.Width = item2.Width = item.Width =
      (width - delta*2)/3;
    item2.Left = item1.Right + delta;
    item.Left = width - item.Width;
  }
}
