/*
 * Base class for a labeled row made of a "named" label or check box and a value control, laid out
 * by static flags. It keeps a list of items tied to lookup tables so ApplyChange can refill them.
 * It binds the property named by BindingProperty, reached by reflection through Data, to a column
 * of the video database DataSet, and maps the control's null value to DBNull. Tag holds the last
 * recorded data, used to detect changes and to restore values, and Default is the fallback. Label
 * clicks run OnClickLabel overrides, then LabelCommand or the LabelClick table callback.
 * Subclasses call SetupControls in their constructor, which sets control and named.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

abstract class LineItem: ForControls
{
  public static bool LineLayout;
  public static bool CheckBoxes;
  public static bool WithChecks;
  public static bool LeftChecks;
  public static bool InSetItems;
  public static bool ShowLabels = true;
  public static int LabelWidth = 120;
  /// <summary>
  /// SetupControls adds each item that has a table name; ApplyChange walks this list.
  /// </summary>
  protected static ArrayList listTypeItems = new ArrayList();

  internal Control named;
  protected Control control;

  internal NamedBox checkBox;
  internal string bindingPath;

  protected string name;
  protected string tableName;
  public StateCallback CheckedChanged;

  public object Default;
  public StateCallback LabelCommand;
  public static NamedCallback LabelClick;

  // table dictionaries

  public static IDictionary UpdateDictionary(string tableName)
  {
    // Volume items read the DiskNames table.
    if (tableName == "Volumes")
      tableName = "DiskNames";
    VideoDatabase vDatabase = Database.VDatabase;
    // Once the main form is initiated, the dictionary is refreshed through UpdateDictionary;
    // before that, the stored one is read.
    return MainForm.initiated ? vDatabase.UpdateDictionary(tableName) :
      vDatabase.GetDictionary(tableName);
  }

  public static void ApplyChange(string tableName)
  {
    IDictionary items = UpdateDictionary(tableName);
    foreach (LineItem lineItem in listTypeItems)
    {
      // Only items bound to the changed table are refilled.
      if (lineItem.tableName == tableName)
        lineItem.SetItems(items);
    }
  }

  public static void SetNearItem(Control item, Control near)
  {
    item.Top = near.Top;
    item.Height = near.Height;
    item.Parent = near.Parent;
    // Buttons are made 1 px shorter beside a LineItem and 1 px taller beside a TextItem.
    if (item is Button)
    {
      if (near is LineItem)
        item.Height--;
      else if (near is TextItem)
        item.Height++;
    }

    // Keeps the neighbor's vertical anchors but pins the item to the right instead of the left.
    item.Anchor = (near.Anchor & ~AnchorStyles.Left) | AnchorStyles.Right;
  }

  public static Button SetNearItem(string name, Control near, EventHandler click)
  {
    Button button = new ButtonUp(name);
    SetNearItem(button, near);
    button.Click += click;
    return button;
  }

  public static void ForNearItem(Control item, Control near)
  {
    if (item is Button)
      item.Width = Common.GetStringWidth(item) + 14;
    item.Left = near.Parent.Width - item.Width;
    near.Width = item.Left - near.Left - 2;
  }

  public void Focus()
  {
    control.Focus();
  }

  protected LineItem(string name, string tableName, string bindingPath, bool addName)
  {
    this.name = name;
    this.tableName = tableName;
    // With addName, the item name is appended to the binding path as its last part.
    if (bindingPath != null && addName)
      bindingPath = BaseStrings.WholeName(bindingPath, name);
    this.bindingPath = bindingPath;
    DoubleBuffered = true;
  }

  protected virtual void Check_Changed(object sender, System.EventArgs ea)
  {
    Common.Callback(CheckedChanged, sender);
  }

  public bool ShowCheck
  {
    set
    {
      NamedBox box = checkBox;
      box.Visible = value;
      // The label is shifted only when the value control is not at the left edge, as in line
      // layout.
      if (control.Left != 0)
        named.Left = value ? box.Width : 0;
    }
  }

  public NamedBox AddCheckBox(string name)
  {
    return AddCheckBox(name, 0);
  }

  public NamedBox AddCheckBox(string name, int width)
  {
    return AddCheckBox(name, width, LineLayout, false);
  }

  public NamedBox AddCheckBox(string name, int width, bool left, bool force)
  {
    NamedBox namedBox = null;
    // A label is required, and a second box is added only with force; only the first box is stored
    // and wired to Check_Changed.
    if (named != null && (checkBox == null || force))
    {
      AddControl(namedBox = new NamedBox(name), left, width);
      if (checkBox == null)
        (checkBox = namedBox).CheckStateChanged += Check_Changed;
    }
    return namedBox;
  }

  public void AddControl(Control control, bool left, int width)
  {
    control.Parent = this;
    Control named = this.named;
    Label label = control as Label;
    CheckBox checkBox = control as CheckBox;

    control.Height = named.Height;
    // A width of 0 gives a check box a square of height minus 2 (18 for a 20 px row), and any
    // other control a third of the row.
    width = width != 0 ? width : checkBox != null ? control.Height - 2 : Width/3;
    control.Width = width;

    // On the left, the label moves right and narrows; otherwise the new control is right-anchored
    // and its width is taken from the label, or from the value control when that is a Label.
    if (LeftChecks || left)
    {
      named.Left += width;
      named.Width -= width;
    }
    else
    {
      control.Anchor = AnchorStyles.Top|AnchorStyles.Right;
      if (checkBox != null)
      {
        checkBox.CheckAlign = ContentAlignment.MiddleRight;
        checkBox.TextAlign = ContentAlignment.MiddleRight;
      }
      else if (label != null)
        label.TextAlign = ContentAlignment.TopRight;

      Control item = this.control is Label ? this.control : named;
      item.Width -= width;
      control.Left = item.Right;
    }
  }

  protected void SetClientSize()
  {
    // The row hugs the value control, with a 2 px bottom margin.
    ClientSize = new Size(control.Right, control.Bottom + 2);
  }

  public Control Named
  {
    get {return named;}
  }

  public Control Control
  {
    get {return control;}
  }

  public bool Checked
  {
    get
    {
      return Common.GetChecked(checkBox);
    }
    set
    {
      Common.SetChecked(checkBox, value);
    }
  }

  public override string Text
  {
    get
    {
      return control.Text;
    }
    set
    {
      control.Text = value;
      // Each text change may record the baseline in Tag.
      SetTagData();
    }
  }

  public string NamedName
  {
    get
    {
      Control named = this.named;
      return named == null ? null : named.Name;
    }
    set
    {
      Control named = this.named;
      if (named != null)
        named.Name = value;
    }
  }

  public int ControlHeight
  {
    set
    {
      control.Height = value;
      SetClientSize();
    }
  }

  public string TableName
  {
    set
    {
      tableName = value;
      ClearItems();
      ResetItems();
    }
  }

  public ContentAlignment TextAlign
  {
    set {Reflected.SetProperty(named, "TextAlign", value);}
  }

  public bool ReadOnly
  {
    get
    {
      // Controls without a ReadOnly property read as editable.
      object result = Reflected.GetProperty(control, "ReadOnly");
      return result != null && (bool)result;
    }
    set
    {
      Reflected.SetProperty(control, "ReadOnly", value);
      if (value)
      {
        // A read-only item drops its baseline and keeps a window-colored background.
        Tag = null;
        control.BackColor = SystemColors.Window;
      }
    }
  }

  public bool Enabled
  {
    set
    {
      Control control = this.control;
      Control named = this.named;
      // With a check-box label, only the check box is enabled or disabled.
      if (named is CheckBox)
        named.Enabled = value;
      else
      {
        control.Enabled = value;
        control.BackColor = SystemColors.Window;
      }
    }
  }

  public virtual bool IsEmpty
  {
    get
    {
      return Common.IsEmpty(Text);
    }
  }

  public static bool GetChecked(LineItem lineItem)
  {
    return lineItem != null && lineItem.Checked;
  }

  public static void SetChecked(LineItem lineItem, bool ch)
  {
    if (lineItem != null)
      lineItem.Checked = ch;
  }

  public virtual void ClearItems()
  {
  }

  public virtual void SetItems(IDictionary items)
  {
  }

  public void ResetItems()
  {
    SetItems(UpdateDictionary(tableName));
  }

  public bool InDefault
  {
    get
    {
      return Common.NotEmpty(Default);
    }
  }

  public bool IsChanged
  {
    get
    {
      if (IsEmpty)
        return false;

      object data = Data;
      // Empty items never count as changed; the others are changed when their data matches neither
      // Default nor Tag.
      return !object.Equals(data, Default) && !object.Equals(data, Tag);
    }
  }

  protected void SetTagData()
  {
    // Tag is recorded only when the item is editable, and then either during InSetItems, or for
    // non-empty text when there is no Tag yet or the item is bound. An unbound item keeps its
    // first value.
    if (!ReadOnly && (InSetItems || !IsEmpty && (Tag == null || bindingPath != null)))
      Tag = Data;
  }

  public void ResetDataValue(DataRow dataRow, bool clear)
  {
    foreach (Binding binding in DataBindings)
    {
      try
      {
        object nullValue = binding.NullValue;
        // Uses the row's original version unless clearing or no original exists, in which case
        // NullValue is used. DBNull becomes NullValue, and non-string values become strings when
        // NullValue is a string; a failing binding is skipped.
        object value = clear || !dataRow.HasVersion(DataRowVersion.Original) ?
          nullValue : dataRow[binding.BindingMemberInfo.BindingField, DataRowVersion.Original];

        Type type;
        if (value != null)
        {
          type = value.GetType();
          if (type == typeof(DBNull))
            value = nullValue;
          else if (type != typeof(string) && nullValue is string)
            value = value.ToString();
        }

        Reflected.SetProperty(this, binding.PropertyName, value);
      }
      catch {}
    }
  }

  // data

  public string Bind
  {
    get
    {
      return Text;
    }
    set
    {
      Text = value;
    }
  }

  public object Data
  {
    get
    {
      // Reflection on the property named by BindingProperty; for "Bind" this reaches Text.
      return Reflected.GetProperty(this, BindingProperty);
    }
    set
    {
      Reflected.SetProperty(this, BindingProperty, value);
    }
  }

  protected virtual string  BindingProperty
  {
    get {return "Bind";} // base for inputs
  }

  protected virtual object ControlNullValue
  {
    // The empty value of the bound property's type.
    get {return Common.GetEmptyData(Reflected.GetPropertyInfo(this, BindingProperty).PropertyType);}
  }

  protected virtual void BindControl()
  {
    BindControl(BindingProperty, bindingPath);
  }

  public Binding Binding
  {
    get {return DataBindings[BindingProperty];}
  }

  public void AddBinding(string propertyName, string dataName)
  {
    // Binds to a sibling column by replacing the last part of bindingPath with dataName.
    BindControl(propertyName, BaseStrings.WholeName(BaseStrings.PrevName(bindingPath), dataName));
  }

  public void BindControl(string propertyName, string dataPath)
  {
    if (!Common.HaveEmpty(propertyName, dataPath))
    {
      try
      {
        // Only one binding per property is added, and binding failures are ignored.
        if (DataBindings[propertyName] == null)
        {
          Binding binding = new Binding(propertyName, Database.VDatabase.DataSet, dataPath);
          binding.NullValue = ControlNullValue;
          binding.DataSourceNullValue = DBNull.Value;
          binding.Parse += ParseBinding;
          binding.Format += FormatBinding;

          DataBindings.Add(binding);
        }
      }
      catch {}
    }
  }

  protected virtual void FormatBinding(object sender, ConvertEventArgs ea)
  {
    Binding binding = (Binding)sender;
    // Reference compare against the DBNull.Value singleton.
    if (ea.Value == binding.DataSourceNullValue)
      ea.Value = binding.NullValue;
  }

  protected virtual void ParseBinding(object sender, ConvertEventArgs ea)
  {
    Binding binding = (Binding)sender;
    if (object.Equals(ea.Value, binding.NullValue))
      ea.Value = binding.DataSourceNullValue;
  }

  protected override void OnLoad(System.EventArgs ea)
  {
    base.OnLoad(ea);
    // Reads the stored dictionary directly, with the same Volumes-to-DiskNames mapping.
    if (tableName != null)
      SetItems(Database.VDatabase.GetDictionary(tableName == "Volumes" ? "DiskNames" : tableName));
    if (bindingPath != null)
      BindControl();
  }

  protected void SetupControls(Control control)
  {
    SetupControls(control, false);
  }

  protected void SetupControls(Control control, bool check)
  {
    if (tableName != null)
      listTypeItems.Add(this);

    int width = LabelWidth;
    check = check || CheckBoxes;
    this.control = control;
    Control named;
    // With check, the label is a NamedBox that becomes checkBox; otherwise it is a Legend.
    this.named = named = check ? (Control)new NamedBox(null) : new Legend(null, false);
    
    // In line layout, the row is widened to fit the label width plus 16 px.
    if (LineLayout && width > Width)
      Width = width + 16;
    int clientWidth = ClientSize.Width;

    bool named_visible = ShowLabels && name != null;
    if (named_visible)
    {
      named.Parent = this;
      if (LineLayout)
      {
        // Line layout puts the label left of the value at LabelWidth; otherwise the label sits
        // above a full-width value.
        named.Height = control.Height;
        named.Width = control.Left = width;
        control.Width = Width - width;
      }
      else
      {
        named.Width = clientWidth;
        named.Height = FontHeight + 6;
        control.Top = named.Bottom;
        control.Width = clientWidth;
        named.Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
      }
    
      NamedName = name;
    }
    else
      control.Width = clientWidth;

    control.Parent = this;
    control.Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;

    if (check)
      (checkBox = (NamedBox)named).CheckStateChanged += Check_Changed;
    else if (named_visible)
    {
      if (WithChecks)
        AddCheckBox(name);
      named.MouseClick += Label_MouseClick;
      TextAlign = LineLayout ? ContentAlignment.MiddleLeft : ContentAlignment.TopLeft;
    }

    SetClientSize();
  }

  //------------------------------------------------

  void Label_MouseClick(object sender, MouseEventArgs ea)
  {
    // Handles left clicks that EditItemText does not take: OnClickLabel first, then LabelCommand,
    // else the table callback.
    if (ea.Button == MouseButtons.Left && !MainBase.EditItemText(named) && !OnClickLabel())
    {
      if (LabelCommand != null)
        LabelCommand(this);
      else
        WithTableClicked();
    }
  }

  protected virtual bool OnClickLabel()
  {
    if (Common.IsNone)
      Focus();

    // Alt+Control restores data: to Tag if the data differs from it, else to Default if set, else
    // to the null value. Example: Tag "x" and data "y" give "x"; repeating with data "x" gives
    // Default.
    if (Common.IsAlt && Common.IsControl)
    {
      if (!ReadOnly)
      {
        // Unbound items may record their current data as Tag before it is compared.
        if (bindingPath == null)
          SetTagData(); // update data

        object oldData = Tag;
        object data = Data;
        object newData = oldData != null && !object.Equals(data, oldData) ?
          oldData : InDefault ? Default : ControlNullValue;
        if (!object.Equals(data, newData))
          Data = newData;
      }
      return true;
    }
    return false;
  }

  public void WithTableClicked()
  {
    if (tableName != null)
      Common.Callback(LabelClick, tableName);
  }
}
