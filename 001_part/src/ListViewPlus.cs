/*
 * Shows configuration items as a three-column list of name, value and comments, and keeps a
 * baseline value per item, read through GetValue, so that an item whose shown value differs from
 * it counts as changed. On each selection change the value is classified as a type, and that type
 * chooses one of several in-place editors. These editors, and a find box, are static, so all lists
 * share them; the one being edited is held in inPlace and placed over the value column on the
 * list's parent. Accepted edits are validated, written to the value column and optionally sent as
 * messages. Apply writes them into the item's XML node, and Restore copies the baseline back. The
 * changed and applied counters are kept in step with item colors and shown in the main form's
 * status bar.
 */
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Specialized;

    internal class ListViewPlus : XmlListView
    {
        /// <summary>
        /// Windows message codes; WndProc reacts to the two scroll messages by moving an open
        /// editor.
        /// </summary>
        protected const int WM_HSCROLL = 0x0114, WM_VSCROLL = 0x0115, WM_MSWHEEL = 0x020A;
        protected static Font alternFont, commonFont;
        /// <summary>
        /// Maps an item whose comments name a font item to that font item's ListViewItem; it is
        /// static, so every list shares it, and CollectItemsFont fills it.
        /// </summary>
        protected static ListDictionary linkedItems = new ListDictionary();
        protected FontIn fontsPanel;
        protected TintIn colorPanel;
        /// <summary>
        /// The editors are shared by every instance; SelectEditControl picks one per edit and
        /// stores it in inPlace.
        /// </summary>
        protected static InPlaceEditBox editBox = new InPlaceEditBox("...");
        protected static InPlaceTextBox textBox = new InPlaceTextBox();
        protected static InPlaceBoolean listBox = new InPlaceBoolean();
        protected static InPlaceOneFrom fromBox = new InPlaceOneFrom();
        protected static InPlaceEditBox findBox = new InPlaceEditBox(">");
        /// <summary>
        /// Column the find box sits over and searches; it is static, so a search keeps the column
        /// last used by any list.
        /// </summary>
        protected static int inColumn;
        internal ListViewItem current;
        protected ItemType itemType;
        /// <summary>
        /// isChanged holds the result of the last sent message and is cleared by ShowCurrentItem;
        /// isDown and isNext track a click so that a click on the current item toggles editing.
        /// </summary>
        protected bool isChanged, isDown, isNext;
        protected static Control inPlace;
        internal int appliedCount, changedCount;
        protected enum ItemType : byte { String, Size, Font, Enum, Color, Folder, Single, Boolean, Integer };
        static ListViewPlus()
        { commonFont = Fonts.GetFont("ListViewFont", "Arial", 9.00f);
          alternFont = Fonts.GetFont("ListAlterFont", "Arial", 10.00f); }
        /// <summary>
        /// Every instance subscribes to the shared find box, so each list receives its button and
        /// text events.
        /// </summary>
        public ListViewPlus()
        { if (AppSettings.SetItemsFont) AssignItemsFont();
          findBox.ClickButton += new ThreadStart(FindText_ClickButton);
          findBox.ChangedText += new ThreadStart(FindText_TextChanged);
          GridLines = AppSettings.ListGridLines;
          ShowItemToolTips = true;
          ApplyBaseColors(false); }
        /// <summary>
        /// ApplyItemColors gets false because this method already wraps the update in
        /// BeginUpdate/EndUpdate.
        /// </summary>
        public void ApplyBaseColors(bool forItems)
        { BeginUpdate();
          BackColor = AppSettings.ListBackColor;
          SetColumnForeColor(0, AppSettings.ItemNameColor);
          SetColumnForeColor(1, AppSettings.OldValueColor);
          SetColumnForeColor(2, AppSettings.CommentsColor);
          if (forItems) ApplyItemColors(false);
          EndUpdate(); }
        /// <summary>
        /// Only changed items are recolored; unchanged items keep the column colors set by
        /// ApplyBaseColors.
        /// </summary>
        public void ApplyItemColors(bool update)
        { if (this.changedCount >= 0)
          { if (update) this.BeginUpdate();
            foreach (ListViewItem item in this.Items)
              if (this.IsItemChanged(item))
              { item.SubItems[0].ForeColor = AppSettings.ItemIsChanged;
                item.SubItems[1].ForeColor = AppSettings.NewValueColor; } 
            if (update) this.EndUpdate(); } }
        /// <summary>
        /// Each created control subscribes to the static Editors events, which drive the Previous
        /// and Accepted handlers below.
        /// </summary>
        protected override void OnCreateControl() { base.OnCreateControl();
          ShowChangedCountInfo();
          ShowAppliedCountInfo();
          Editors.Previous += new EventHandler(Editors_Previous);
          Editors.Accepted += new EventHandler(Editors_Accepted); }
        /// <summary>
        /// Writes to the main form's status line, then sets its LockStatusText flag.
        /// </summary>
        protected static void StatusText(string text)
        { Program.MainForm.StatusText(text);
          MainForm.LockStatusText = true; }
        /// <summary>
        /// Each assignment subscribes Item_Selected to the new panel, so picking a font or color
        /// there sets the current item's value.
        /// </summary>
        public FontIn FontsPanel
        { get { return fontsPanel; }
          set { fontsPanel = value; fontsPanel.ItemSelected += new ItemSelected(Item_Selected); } }
        public TintIn ColorPanel
        { get { return colorPanel; }
          set { colorPanel = value; colorPanel.ItemSelected += new ItemSelected(Item_Selected); } }
        /// <summary>
        /// The item is cast to Color whenever it is not a Font; the value goes through the
        /// CurrentValue setter, so it is validated and the changed marking is updated.
        /// </summary>
        protected void Item_Selected(object item)
        { if (!InEditing) CurrentValue = item is Font ? DataTypes.ToString((Font)item) : DataTypes.ToString((Color)item);
          else StatusText("InEditing"); }
        public static bool ShowFindBox { get { return findBox.Visible; } }
        public static bool FromFindBox { get { return ShowFindBox && findBox.ContainsFocus; } }
        public static bool HideFindBox() { if (!ShowFindBox) return false; findBox.Visible = false; return true; }
        /// <summary>
        /// With the find box open this searches onward; otherwise it opens the box over the last
        /// used column.
        /// </summary>
        public void FindNext() { if (ShowFindBox) FindText(true); else FindInColumn(inColumn); }
        public void FocusFind() { if (ShowFindBox) findBox.Focus(); else FindInColumn(inColumn); }
        /// <summary>
        /// True only when the list had no focus and taking focus succeeded.
        /// </summary>
        public bool FocusList() { return !Focused && Focus(); }
        public override ListViewItem AddItem(string text)
        { InPlaceEditBox box = findBox;
          ListViewItem item = base.AddItem(text);
          // The find box is parented once, to the list's parent, and sits over the header above
          // the first item. Its height depends on the item bounds, which is why it is sized where
          // it is placed (inside ReadConfig's BeginUpdate the bounds are empty).
          if (box.Parent == null) { box.Parent = Parent; box.Top = Top + 2; }
          return item; }
        /// <summary>
        /// Needs at least one item, because bounds come from Items[0]. The box lives on the list's
        /// parent, so list offsets are added. Width is the value cell minus 1 for column 1, the
        /// column width for column 0, and the saved value width plus 20 for other columns. Height
        /// fills the header area above the top item.
        /// </summary>
        protected void PlaceFindBox(int column)
        { Rectangle rect = Items[0].SubItems[inColumn = column].Bounds;
          findBox.Width = column == 1 ? rect.Width - 1 : (column == 0 ? Columns[0].Width : maxWidths[1] + 20);
          findBox.Left = Left + rect.Left + 1;
          findBox.Height = TopItem.Bounds.Top - (Program.PrevWindows ? 1 : 3); }
        /// <summary>
        /// A column index of -1 means the name column. Moving to another column clears the text and
        /// hides the box first, so it is redrawn at its new place.
        /// </summary>
        public override void FindInColumn(int column)
        { if (ItemsCount == 0) return;
          if (column == -1) column = 0;
          bool change = inColumn != column;
          InPlaceEditBox box = findBox;
          if (ShowFindBox) { if (change) box.Visible = false; }  // отчего-то update()/invalidate() не выполняет полной задачи - приходится скрывать
          if (change) box.Text = null;
          PlaceFindBox(column);
          box.BringToFront();
          box.Visible = true;
          box.Focus(); }
        protected void FindText_ClickButton() { FindText(true); }
        protected void FindText_TextChanged() { FindText(false); }
        /// <summary>
        /// goon is true for "find next" (button or FindNext) and false while typing. Typing
        /// searches from the selected item itself, so the selection stays while it still matches.
        /// Shift with goon searches backward. A trailing space in the box asks for whole-word
        /// matches. Example: 10 items, 7 selected, forward: the first scan covers 8 to 9. If it
        /// fails it returns -1, which becomes the second scan's stop index, so the wrap scan covers
        /// 0 to 9 in full.
        /// </summary>
        protected void FindText(bool goon)
        { string find = findBox.Text;
          if (Common.IsEmpty(find)) { FocusFind(); return; }
          int insel = SelectedIndex;
          int plus, last, wrap, count = ItemsCount;
          if (insel == -1) insel = 0;
          if (goon && Common.IsShift)
          { plus = -1; last = -1; wrap = count - 1; }
          else
          { plus = 1; last = count; wrap = 0; }
          if (goon) insel += plus;
          bool whole = find.EndsWith(" ");
          find = find.Trim();
          if (find.Length == 0) return;
          insel = FindText(find, insel, last, plus, whole);
          if (insel < 0)
          insel = FindText(find, wrap, insel,  plus, whole);
          if (insel >= 0) SelectedIndex = insel; }
        /// <summary>
        /// Scans from index in steps of plus (1 or -1) and stops before last, so one call never
        /// wraps. A match must start a word: at position 0 or after a space. It must also end at the
        /// text's end or before a space. Returns -1 when nothing matches.
        /// </summary>
        protected int FindText(string find, int index, int last, int plus, bool whole)
        { ListViewItemCollection items = Items;
          for (; index >= 0 && index < items.Count && index != last; index += plus)
          { string text = items[index].SubItems[inColumn].Text;
            // A search text starting with an uppercase letter matches case-sensitively; otherwise
            // case is ignored, so "port" finds "PORT" while "Port" finds only "Port".
            int first = text.IndexOf(find, char.IsUpper(find, 0) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            int final = first + find.Length;
            if (first >= 0)
            if (!whole || ((final == text.Length || text[final] == ' ') &&
                           (first == 0 || text[first - 1] == ' ')))
                return index; }
          return -1; }
        /// <summary>
        /// Taking the focus back ends any in-place edit.
        /// </summary>
        protected override void OnGotFocus(EventArgs ea) { CancelEditing(); }
        protected void ActivateItem() { if (!InEditing) BeginEditing(); else CancelEditing(); }
        /// <summary>
        /// The order of tests decides the type. A value like "True" is Boolean before any name
        /// keyword is checked. Symbols items stay String even with numeric values. Integer is tried
        /// before Single, so "12" is Integer and "1.5" is Single. With no selection the type is
        /// String.
        /// </summary>
        public void SetCurrentItemType()
        { ListViewItem item = current = SelectedItem;
          if (item == null) { itemType = ItemType.String; return; }
          string value = GetItemValue(item);
          itemType = DataTypes.CanParseBoolean (value) ? ItemType.Boolean :
              ItemIsColor  (item) ? ItemType.Color   : ItemIsSize   (item) ? ItemType.Size   :
              ItemIsFont   (item) ? ItemType.Font    : ItemIsEnum   (item) ? ItemType.Enum   :
              ItemIsFolder (item) ? ItemType.Folder  : ItemIsSymbols(item) ? ItemType.String :
              DataTypes.CanParseInteger  (value) ? ItemType.Integer :
              DataTypes.CanParseSingle   (value) ? ItemType.Single  : ItemType.String; }
        /// <summary>
        /// Hides a font or color panel that does not fit the new item, loads the value into a panel
        /// that does, ignoring parse failures, and shows that panel only when settings allow it and
        /// it was hidden.
        /// </summary>
        protected void ShowCurrentItem()
        { if (current != null)
          { bool isFont = CurrentIsFont, isColor = CurrentIsColor;
            FontIn font = fontsPanel;
            TintIn tint = colorPanel;
            bool showFont = font.Visible, showColor = tint.Visible;
            if (showFont && !isFont) font.Visible = false;
            if (showColor && !isColor) tint.Visible = false;
            try
            { if (isFont)  font.Font  = DataTypes.ParseFont(CurrentValue);
              if (isColor) tint.Color = DataTypes.ParseColor(CurrentValue); }
            catch { }
            if (isColor && AppSettings.ColorPanel && !showColor) tint.Visible = true;
            if (isFont  && AppSettings.FontsPanel && !showFont ) font.Visible = true; }
          ShowCurrentInfo();
          isChanged = false; }
        /// <summary>
        /// Builds "Name: value", then adds the baseline when it differs, the comments when enabled,
        /// and the changed notice when the last send set isChanged and Messaging.WasResponsed.
        /// </summary>
        public void ShowCurrentInfo()
        { ListViewItem item = this.current;
          string text = null;
          if (item != null)
          { string value = CurrentValue;
            string vold  = GetValue(item);
            text = item.Text + ": " + value;
            if (vold != value) text += string.Format(AppSettings.OldValue_, vold);
            if (AppSettings.AddComments)
            { string comments = GetComments(item);
              if (!Common.IsEmpty(comments)) text += string.Format(AppSettings.Comments_, comments); } }
          if (isChanged && Messaging.WasResponsed) text += string.Format(AppSettings.IsChanged_, Strings.GetString("IsChanged"));
          StatusText(text); }
        /// <summary>
        /// Only widths of columns 0 and 1 are handled. For the value column the saved width has a
        /// floor of 120: dragging it to 80 stores 120 in maxWidths[1] and AppSettings while the
        /// column itself stays at 80.
        /// </summary>
        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs ea)
        { base.OnColumnWidthChanged(ea);
          if ( ItemsCount == 0 || inReadig ) return;
          int col = ea.ColumnIndex;
          if (col == 1)
          { if (InEditing) SetEditControlBounds();
            AppSettings.MaxValueWidth = maxWidths[1] = Math.Max(120, Columns[1].Width); }
          if (col != 2)
          { if (ShowFindBox) PlaceFindBox(inColumn);
            SetLastColumnWidth(); } }
        protected override void OnSelectedIndexChanged(EventArgs ea)
        { base.OnSelectedIndexChanged(ea);
          SetCurrentItemType();
          ShowCurrentItem(); }
        protected override void OnSizeChanged(EventArgs ea)
        { base.OnSizeChanged(ea);
          SetLastColumnWidth(); }
        /// <summary>
        /// Actions run here and true is returned, which stops further key handling. Unmodified
        /// F2/Space/Enter begin an edit. Shift+Enter and Ctrl+A apply, and adding the other
        /// modifier applies all. Shift+Space and Ctrl+R restore, and adding the other modifier
        /// restores all. Insert with Ctrl copies the item name, with Shift pastes a clipboard
        /// string as the value, and with no or other modifiers copies the shown name. Alt+Backspace
        /// restores.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        { Keys code = keyData & Keys.KeyCode, mode = keyData & Keys.Modifiers;
          bool shift = (keyData & Keys.Shift) != 0, ctrl = (keyData & Keys.Control) != 0;
          if ((keyData & Keys.Alt) == 0)
          { if ((keyData & Keys.Modifiers) == 0)
            { if (code == Keys.F2 || code == Keys.Space || code == Keys.Return) { BeginEditing(); return true; } }
            if (shift)
            { if (code == Keys.Return) { if (!ctrl) ApplyItem();   else ApplyAllItems();   return true; } 
              if (code == Keys.Space)  { if (!ctrl) RestoreItem(); else RestoreAllItems(); return true; } }
            if (ctrl)
            { if (code == Keys.A) { if (!shift) ApplyItem();   else ApplyAllItems();   return true; } 
              if (code == Keys.R) { if (!shift) RestoreItem(); else RestoreAllItems(); return true; } }
            if (code == Keys.Insert)
            { ListViewItem item = current;
              if (item != null)
              { if (mode == Keys.Control)
                      Clipboard.SetDataObject(GetItemName(item), true);
                else if (mode == Keys.Shift)
                { IDataObject data = Clipboard.GetDataObject();
                  bool text = data.GetDataPresent(typeof(string));
                  if  (text)
                       CurrentValue = (string)data.GetData(typeof(string)); }
                else
                       Clipboard.SetDataObject(item.Text, true); }
              return true; } }
          if (mode == Keys.Alt && code == Keys.Back) { RestoreItem(); return true; }
          return base.IsInputKey(keyData); }
        // F2 has begun the edit above; under Mono the list's type-ahead would take its key code for "q".
        protected override void OnKeyDown(KeyEventArgs ea) { ea.Handled = ea.KeyData == Keys.F2; base.OnKeyDown(ea); }
        /// <summary>
        /// isNext flips on repeated clicks of the current item: the first click sets it and the
        /// mouse-up starts an edit; the second clears it, so that click does nothing. A click
        /// elsewhere clears it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs ea)
        { isDown = true;
          isNext = !isNext && GetItemAt(ea.X, ea.Y) == current; }
        /// <summary>
        /// Middle and extra buttons open the context menu at the list's corner when EnsureVisible
        /// returns false.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs ea)
        { if (isDown)
          { if ((ea.Button & (MouseButtons.Middle | MouseButtons.XButton1 | MouseButtons.XButton2)) != 0)
            { if (!EnsureVisible())
                ContextMenu.Show(this, Point.Empty); }
            else if (isNext && ea.Button == MouseButtons.Left) ActivateItem();
          isDown = false; } }
        /// <summary>
        /// The chosen editor is started only when its rectangle lies within the visible area.
        /// </summary>
        protected void BeginEditing()
        { if (!InEditing && current != null)
          { SelectEditControl();
            if (SetEditControlBounds()) Editors.StartEditing(inPlace); } }
        /// <summary>
        /// Covers the value column and grows 2 px up and down: item bounds at Y=40 with height 17
        /// give Y=38 with height 21. The top item is pinned to one pixel above its top, and the
        /// last item is lifted 2 px when it would pass the client bottom.
        /// </summary>
        protected Rectangle GetControlBounds()
        { ListViewItem item = current;
          Rectangle rect = item.Bounds;
          rect.X = Columns[0].Width;
          rect.Width = Columns[1].Width;
          rect.Inflate(0, 2);
          if (item.Index == TopItem.Index) rect.Y = TopItem.Bounds.Top - 1; else
          if (item.Index == ItemsCount - 1) { if (rect.Bottom > ClientSize.Height) rect.Offset(0, - 2); }
          return rect; }
        /// <summary>
        /// The rectangle is offset by the list's Location because editors are parented to the
        /// list's parent. An item scrolled out of view ends the edit.
        /// </summary>
        protected bool SetEditControlBounds()
        { Rectangle rect = GetControlBounds();
          if (rect.Top >= TopItem.Bounds.Top - 1 && rect.Bottom <= ClientSize.Height) { rect.Offset(Location); inPlace.Bounds = rect; return true; }
          CancelEditing(); return false; }
        protected void CancelEditing() { if (InEditing) { Editors.EndEditing(); inPlace = null; } }
        /// <summary>
        /// inPlace stays set after a failed start, so visibility is also checked.
        /// </summary>
        public static bool InEditing { get { return inPlace != null && inPlace.Visible; } }
        protected override void OnMouseWheel(MouseEventArgs e) { CancelEditing(); }
        /// <summary>
        /// Base handling runs first so that item bounds are already scrolled when the editor is
        /// moved.
        /// </summary>
        protected override void WndProc(ref Message msg)
        { base.WndProc(ref msg);
          if (msg.Msg == WM_VSCROLL || msg.Msg == WM_HSCROLL)
          if (InEditing) SetEditControlBounds(); }

        /// <summary>
        /// An empty value counts as a folder. Otherwise the value must have no invalid path
        /// characters and start with '.', start with a backslash, or be rooted: "C:\Temp" passes,
        /// "temp" does not.
        /// </summary>
        protected bool CanBeFolder(string item)
        { if (!Common.IsEmpty(item))
          { char c = item[0];
            if (item.IndexOfAny(Path.GetInvalidPathChars()) < 0 &&
                (c == '.' || c == '\\' || Path.IsPathRooted(item))) return true;
            return false; }
          return true; }
        /// <summary>
        /// The size, font, color and folder tests each need a parsable value, the setting's keyword
        /// in the name or comments, and no separator in the comments.
        /// </summary>
        protected bool ItemIsSize(ListViewItem item)
        { return DataTypes.CanParseSize(GetItemValue(item)) && HasInItem(item, AppSettings.UseAsSize) && !HasSeparator(item); }
        protected bool ItemIsFont(ListViewItem item)
        { return DataTypes.CanParseFont(GetItemValue(item)) && HasInItem(item, AppSettings.UseAsFont) && !HasSeparator(item); }
        protected bool ItemIsColor(ListViewItem item)
        { return DataTypes.CanParseColor(GetItemValue(item), false) && HasInItem(item, AppSettings.UseAsColor) && !HasSeparator(item); }
        protected bool ItemIsFolder(ListViewItem item)
        { return CanBeFolder(GetItemValue(item)) && HasInItem(item, AppSettings.UseAsFolder) && !HasSeparator(item); }
        /// <summary>
        /// The value is searched as a substring of the enum list, so "Lo" is accepted inside "Low,
        /// High".
        /// </summary>
        protected bool ItemIsEnum(ListViewItem item)
        { return AppSettings.ShowEnums && HasInComments(item, AppSettings.EnumStarts, false) && GetEnumPart(item).IndexOf(GetItemValue(item)) >= 0; }
        /// <summary>
        /// &amp;&amp; binds before ||, so an item with a separator counts as symbols even when
        /// ShowSymbols is off.
        /// </summary>
        protected bool ItemIsSymbols(ListViewItem item)
        { return AppSettings.ShowSymbols && HasInItem(item, AppSettings.UseAsSymbols) || HasSeparator(item); }
        /// <summary>
        /// Only the first case-insensitive occurrence is checked. Unless part is set, it must not
        /// be followed by a letter or digit: "Color" fails in "Colors ..." but passes in "Color:
        /// ...".
        /// </summary>
        protected bool HasInComments(ListViewItem item, string text, bool part)
        { string comments = GetComments(item);
          int start = comments.IndexOf(text, StringComparison.OrdinalIgnoreCase);
          if (start < 0) return false;
          int final = start + text.Length;
          return final == comments.Length || part || !char.IsLetterOrDigit(comments, final); }
        protected bool HasInItem(ListViewItem item, string text)
        { return item.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 || HasInComments(item, text, false); }
        /// <summary>
        /// Each comma-separated entry of ForAsSymbols is matched as a plain substring.
        /// </summary>
        protected bool HasSeparator(ListViewItem item)
        { foreach (string text in AppSettings.ForAsSymbols.Split(",".ToCharArray())) if (HasInComments(item, text, true)) return true;
          return false; }
        protected string GetComments(ListViewItem item) { return item.SubItems[2].Text; }
        /// <summary>
        /// Callers use this only after HasInComments has found partStarts. The result starts at the
        /// first letter or digit after it and runs through letters, digits, spaces, nameChars and,
        /// when canMultiple, commas. With partStarts "Values:", comments "Values: Low, High. Rest"
        /// give "Low, High".
        /// </summary>
        protected string GetCommentsPart(ListViewItem item, string partStarts, string nameChars, bool canMultiple)
        { string comments = GetComments(item);
          int start = comments.IndexOf(partStarts, StringComparison.OrdinalIgnoreCase) + partStarts.Length;
          int i = start, d = comments.Length;
          for (; i < d && char.IsWhiteSpace(comments, i); i++) ;
          if (i == d || !char.IsLetterOrDigit(comments, i)) return "";
          for (; i < d;  i++)
          { char last = comments[ i ];
            if (!(char.IsLetterOrDigit(last) || char.IsWhiteSpace(last) || nameChars.IndexOf(last) >= 0 ||
            (canMultiple && last == ','))) break; }
          return comments.Substring (start, i - start).Trim(); }
        protected string GetFontPart(ListViewItem item) { return GetCommentsPart(item, AppSettings.UseFontLink, AppSettings.NameChars, false); }
        protected string GetEnumPart(ListViewItem item) { return GetCommentsPart(item, AppSettings.EnumStarts, AppSettings.EnumChars, true); }
        public bool HasLinkedItems { get { return linkedItems.Count != 0; } }
        /// <summary>
        /// With SetValuesFont on, the item's value is drawn in the font held by its linked font
        /// item; otherwise the alternative or common list font is used.
        /// </summary>
        public void SetValueFont(ListViewItem item)
        { item.SubItems[1].Font = AppSettings.SetValuesFont ? DataTypes.ParseFont(GetItemValue((ListViewItem)linkedItems[item])) :
           AppSettings.AlternativeFont ? alternFont : commonFont; }
        public void AssignItemsFont() { Font = AppSettings.AlternativeFont ? alternFont : commonFont; }
        public void AssignValuesFont() { foreach (ListViewItem item in linkedItems.Keys)  SetValueFont(item);  }
        public bool ShowFontForValue() { ListViewItem item = current;
            if (linkedItems.Contains(item)) { SelectedItem = (ListViewItem)linkedItems[item]; return true; } return false; }
        /// <summary>
        /// Finds the first item linked to the current font item and selects it.
        /// </summary>
        public bool ShowValueForFont() { foreach (ListViewItem item in linkedItems.Keys)
            if (linkedItems[item] == current) { SelectedItem = item; return true; } return false; }
        /// <summary>
        /// Links an item whose comments hold UseFontLink followed by an item name, found by shown
        /// text or GetItemName, when that item has the font type.
        /// </summary>
        protected void CollectItemsFont()
        { foreach (ListViewItem item in Items)
          if (HasInComments(item, AppSettings.UseFontLink, false))
          { ListViewItem font = GetItemByName(GetFontPart(item));
            if (font != null && ItemIsFont(font)) linkedItems.Add(item, font); } }
        /// <summary>
        /// The changed state is read before and after the write, and MarkAsChanged runs only when
        /// it flips. Editing an already changed item again does not count twice, and editing it
        /// back to the baseline takes one off the count.
        /// </summary>
        protected string CurrentValue
        { get { return GetItemValue(current); }
          set { bool changed = IsItemChanged();
               if (SetCurrentValue(value) && changed != IsItemChanged()) MarkAsChanged(current); } }
        public bool CurrentIsFont  { get { return itemType == ItemType.Font;  } }
        public bool CurrentIsColor { get { return itemType == ItemType.Color; } }
        /// <summary>
        /// Boolean uses the list box and Enum uses the one-from box filled from the comments.
        /// Color, font and browsable folders use the edit box in the matching mode, and anything
        /// else uses the text box. The control is only prepared here; Editors.StartEditing shows
        /// it.
        /// </summary>
        protected void SelectEditControl()
        { Control control = null;
          switch (itemType)
          { case ItemType.Boolean : control = listBox; break;
            case ItemType.Enum    : control = fromBox; fromBox.ItemList = GetEnumPart(current); break;
            default:
             InPlaceEditBox box = editBox;
             if (CurrentIsColor) { control = box; box.SetColorEditor(); }
             else if (CurrentIsFont) { control = box; box.SetFontEditor(); }
             else if (itemType == ItemType.Folder && AppSettings.FolderBrowser) { control = box; box.SetFolderEditor(); } break; }
          if (control == null) control = textBox;
          // On the list's parent, as the find box: Mono keeps a child of a ListView under its items.
          control.Parent = Parent;
          control.BringToFront();
          control.Text = CurrentValue;
          inPlace = control; }
        /// <summary>
        /// Puts the baseline value back into the open editor.
        /// </summary>
        protected void Editors_Previous(object sender, EventArgs ea) { inPlace.Text = GetValue(current); }
        /// <summary>
        /// Spaces are trimmed unless the current value already has them: with EndSpaces on, value
        /// "abc" turns typed "abc  " into "abc", while value "abc " keeps trailing spaces.
        /// Unchanged text is not written.
        /// </summary>
        protected void Editors_Accepted(object sender, EventArgs ea)
        { if (InEditing)
            { string value = CurrentValue, text = inPlace.Text;
              if (AppSettings.EndSpaces && !value.EndsWith(" "))
                  text = text.TrimEnd();
              if (AppSettings.StartSpaces && !value.StartsWith(" "))
                  text = text.TrimStart();
              if (value != text)
                  AcceptAsCurrent(text); } }
        /// <summary>
        /// When validation fails the editor stays open and the status line shows the reason.
        /// </summary>
        protected void AcceptAsCurrent(string item) { bool changed = IsItemChanged();
          if (SetCurrentValue(item))
          { CancelEditing();
            ShowCurrentItem();
            if (changed != IsItemChanged()) MarkAsChanged(current); } }
        public bool ReadConfig(string path)
        { CancelEditing();
          if (!base.ReadConfig(path)) return false;
          if (FontsPanel.Visible) FontsPanel.Visible = false;
          if (ColorPanel.Visible) ColorPanel.Visible = false;
          current = null;
          ClearChangedCount();
          ClearAppliedCount();
          if (AppSettings.SetItemsFont)
          { CollectItemsFont();
            AssignValuesFont(); }
          return true; }
        protected string GetItemValue(ListViewItem item) { return item.SubItems[1].Text; }
        /// <summary>
        /// Matches the shown text or the name from GetItemName; the first match wins, and null or
        /// empty names give null.
        /// </summary>
        protected ListViewItem GetItemByName(string itemName)
        { if (!Common.IsEmpty(itemName))
            foreach (ListViewItem item in Items)
              if (item.Text == itemName || GetItemName(item) == itemName) return item;
          return null; }
        public void ApplyValue() { ListViewItem item = current; if (item != null) ApplyValue(item); }
        public void ApplyAllValues() { foreach (ListViewItem item in Items) if (IsItemChanged(item)) ApplyValue(item); }
        /// <summary>
        /// Sends only when both settings allow it. Any item other than "ApplyValues" is held back
        /// when an applyValues item exists and its value is not exactly "True". The send result
        /// goes to isChanged and the status line.
        /// </summary>
        protected void ApplyValue(ListViewItem item)
        { if (AppSettings.CanChange && AppSettings.SendValues)
          { string name = GetItemName(item);
            if (name != "ApplyValues")
            { if (applyValues != null && GetItemValue(applyValues) != "True") return; }
            isChanged = Messaging.SendMessage(name, GetItemValue(item));
            if (item == current) ShowCurrentInfo(); } }
        /// <summary>
        /// Expects a current item. Validation may rewrite the text (a Single gets ".0"), and
        /// folders may become relative, before the value column is set and sent. Colors and counts
        /// are left to the callers.
        /// </summary>
        protected bool SetCurrentValue(string item)
        { if (AppSettings.ValidateNew && !ValidateCurrentItem(ref item))
          { StatusText(Strings.GetString("Validate", item, Strings.GetString(itemType.ToString())));
            return false; }
          if (AppSettings.RelativePaths && itemType == ItemType.Folder)
              item = GetRelativePath(item);
          current.SubItems[1].Text = item;
          ApplyValue();
          return true; }
        /// <summary>
        /// Cuts one trailing backslash and compares the lowercased start with the program's
        /// directory: with the program in C:\App, "C:\App\Data\" becomes ".\Data".
        /// </summary>
        public static string GetRelativePath(string item)
        { if (item.EndsWith("\\")) item = item.Substring(0, item.Length - 1);
          string lastPath = item.ToLower();
          string programPath = Path.GetDirectoryName(Program.FilePath).ToLower();
          if (lastPath.Length >= programPath.Length && lastPath.StartsWith(programPath))
              item = "." + item.Substring(programPath.Length);
          return item; }
        /// <summary>
        /// String and Enum accept anything. A Single without a dot gets ".0" appended, so "3" is
        /// stored as "3.0" through the ref parameter.
        /// </summary>
        protected bool ValidateCurrentItem(ref string item)
        { switch (itemType)
          { case ItemType.Font:     return DataTypes.CanParseFont   ( item);
            case ItemType.Size:     return DataTypes.CanParseSize   ( item);
            case ItemType.Boolean:  return DataTypes.CanParseBoolean( item);
            case ItemType.Integer:  return DataTypes.CanParseInteger( item);
            case ItemType.Color:    return DataTypes.CanParseColor  ( item, true);
            case ItemType.Folder:   return CanBeFolder(item);
            case ItemType.Single:
              int i = item.IndexOf('.');
              if (i < 0) item += ".0";
              return DataTypes.CanParseSingle(item); }
          return true;  }
        public void ApplyItem()   { ListViewItem item = current; if (item != null) ApplyItem(item); }
        public void ApplyAllItems() { foreach (ListViewItem item in Items) ApplyItem(item); }
        /// <summary>
        /// Writes the value into the node's "value" attribute. When forCopy is set, the status,
        /// colors and counters are left untouched.
        /// </summary>
        protected void ApplyItem(ListViewItem item)
        { if (IsItemChanged(item))
          { GetItemNode(item).GetAttributeNode("value").Value = GetItemValue(item);
            if (!forCopy)
            { if (item == current) ShowCurrentInfo();
              ClearChanged(item);
              appliedCount++;
              ShowAppliedCountInfo(); } } }
        public void RestoreItem()   { ListViewItem item = current; if (item != null) RestoreItem(item); }
        public void RestoreAllItems() { foreach (ListViewItem item in Items) RestoreItem(item); }
        /// <summary>
        /// Copies the baseline back, sends it, refreshes the view if current, and resets the colors
        /// and count.
        /// </summary>
        protected void RestoreItem(ListViewItem item)
        { if (IsItemChanged(item))
          { item.SubItems[1].Text = GetValue(item);
            ApplyValue(item);
            if (item == current) ShowCurrentItem();
            ClearChanged(item); } }
        /// <summary>
        /// Shift reverses the direction. The search starts next to the selection and, when nothing
        /// is found, wraps once from the first item, or from the last when going backward. With 5
        /// items, 3 selected and Shift held, it checks 2 to 0, then 4 to 0.
        /// </summary>
        public void NextModified()
        { int plus = Common.IsShift ? -1 : 1;
          if (!NextModified(SelectedIndex + plus, plus)) NextModified(0, plus); }
        protected bool NextModified(int fromIndex, int plus)
        { int last = ItemsCount - 1;
          if (fromIndex == 0 && plus < 0) fromIndex = last;
          for (int i = fromIndex; i >= 0 && i <= last; i += plus) if (IsItemChanged(Items[i]))
          { SelectedIndex = i;
            EnsureVisible();
            return true; }
          return false; }
        public bool IsItemsChanged
        { get { foreach (ListViewItem item in Items) if (IsItemChanged(item)) return true;
                return false; } }
        /// <summary>
        /// False with no selection.
        /// </summary>
        public bool IsItemChanged() { return HasSelected && IsItemChanged(current); }
        protected bool    IsItemChanged(ListViewItem item) { return GetValue(item) != GetItemValue(item); }
        /// <summary>
        /// Called only when the changed state has flipped, so the counter moves by one either way.
        /// </summary>
        protected void MarkAsChanged(ListViewItem item)
        { bool changed = IsItemChanged(item);
          item.SubItems[0].ForeColor = changed ? AppSettings.ItemIsChanged : AppSettings.ItemNameColor;
          item.SubItems[1].ForeColor = changed ? AppSettings.NewValueColor : AppSettings.OldValueColor;
          if (changed) changedCount++; else changedCount--; ShowChangedCountInfo(); }
        /// <summary>
        /// Decrements without checking; ApplyItem and RestoreItem call it only for changed items.
        /// </summary>
        protected void    ClearChanged(ListViewItem item)
        { item.SubItems[0].ForeColor = AppSettings.ItemNameColor;
          item.SubItems[1].ForeColor = AppSettings.OldValueColor;
          changedCount--; ShowChangedCountInfo(); }
        public void ClearChangedCount() { changedCount = 0; ShowChangedCountInfo(); }
        public void ClearAppliedCount() { appliedCount = 0; ShowAppliedCountInfo(); }
        public void ShowChangedCountInfo() { Program.MainForm.StatusInfo("Changed", changedCount); }
        public void ShowAppliedCountInfo() { Program.MainForm.StatusPlus("Applied", appliedCount); }
    }
