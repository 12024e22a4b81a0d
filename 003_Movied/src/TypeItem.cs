/*
 * Lays out a field row with a caption beside or above an input control, anchors both to the row
 * width, and routes caption clicks. The caption is a Legend, or a NamedBox when check boxes are
 * wanted. Subclasses hand their control to SetupControls, which also registers rows that have a
 * table name in LineItem.listTypeItems. A left click on the caption first tries inline editing and
 * then OnClickLabel. If neither handles it, the click goes to LabelCommand, or failing that to the
 * shared LabelClick with the table name.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

abstract class TypeItem: LineItem
{

   public StateCallback LabelCommand;
   public static NamedCallback LabelClick;

   protected TypeItem(string name, string tableName, string bindingPath, bool addName)
      : base(name, tableName, bindingPath, addName)
   { }

   protected void SetupControls(Control control)
   {
      SetupControls(control, false);
   }

   protected void SetupControls(Control control, bool check)
   {
      if (tableName != null)
         LineItem.listTypeItems.Add(this);

      int width = LineItem.LabelWidth;
      // The global CheckBoxes setting forces a check-box caption even when the caller passed
      // false.
      check = check || LineItem.CheckBoxes;

      this.control = control;

      Control label = named = !check ?
         (Control)new Legend(null, false) : new NamedBox(null);

      if (LineItem.LineLayout && width > Width)
         Width = width + 16;

      int lineHeight = FontHeight;
      int clientWidth = ClientWidth;
      bool setLabel = LineItem.ShowLabels && name != null;

      if (setLabel)
      {
         label.Parent = this;
         if (LineItem.LineLayout)
         {
            label.Height = control.Height;
            // In line layout the label fills a left column of LabelWidth and the control takes the
            // rest. Otherwise the label has its own line, six pixels taller than the font, and the
            // control goes below it.
            control.Left = label.Width = width;
            control.Width = Width - width;
         }
         else
         {
            label.Width = clientWidth;
            label.Height = lineHeight + 6;
            control.Top = label.Bottom;
            control.Width = clientWidth;
            label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
         }
         NamedName = name;
      }
      else
      {
         control.Width = clientWidth;
      }

      control.Parent = this;
      control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

      if (check)
      {
         // The cast holds because check was true when the label was created.
         checkBox = (NamedBox)label;
         checkBox.CheckStateChanged += OnCheckChanged;
      }
      else if (setLabel)
      {
         if (LineItem.WithChecks)
            AddCheckBox(name);

         label.MouseClick += Label_MouseClick;
         TextAlign = LineItem.LineLayout ?
            ContentAlignment.MiddleLeft : ContentAlignment.TopLeft;
      }

      SetClientSize();
   }

   void Label_MouseClick(object sender, MouseEventArgs ea)
   {
      if (ea.Button == MouseButtons.Left &&
         !MainFormBase.EditItemText(named) && !OnClickLabel())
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

      if (Common.IsAlt && Common.IsControl)
      {
         if (!ReadOnly)
         {
            object value;
            Control ctrl = BindingControl;
            string name = BindingProperty;
            // Ctrl+Alt click toggles the bound property: the first click saves its value in Tag
            // and sets ControlNullValue, and the next click restores the saved value and clears
            // Tag. It returns true even when read-only, so no label command runs.
            if (Tag != null)
            {
               value = Tag;
               Tag = null;
            }
            else
            {
               value = ControlNullValue;
               Tag = Reflected.GetProperty(ctrl, name);
            }
            Reflected.SetProperty(ctrl, name, value);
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
