/*
 * Provides the WinForms input controls that forms build on: browse items for a program file or a
 * colour, multiline text, date and time pickers, numeric spinners for ratings and years, combo
 * boxes, checked lists, grouped check boxes and radio buttons, a masked text box and a clickable
 * image. Most items wrap one inner control, hand it to SetupControls and expose a typed Value.
 * After a Value is set they call SetTagData. They name a BindingProperty so data binding reads and
 * writes that typed value. Settings that persist between uses, such as the program folder and the
 * common custom colours, live in Config.Current. Checked lists pack their checked state into
 * integer bit masks, which callers combine into wider ints or bytes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

///////////////////////////////////////////////////////////////////////////////////////

internal class ProgramItem : FilesItem
{
  public ProgramItem( string name )
    : this( name, false ) {}

  /// <summary>
  /// The base receives null as its second argument, and showFile is turned off for this item.
  /// </summary>
  public ProgramItem( string name, bool withCheck )
    : base( name, null, withCheck )
  {
    showFile = false;
    BrowseName = "OpenBy";
    ContentAlign = HorizontalAlignment.Center;
  }

  /// <summary>
  /// The filter index and folder are passed by ref, so whatever the dialog ends on is written back
  /// into Config.Current and the next browse starts there. isShown is always reported as true.
  /// </summary>
  public override bool BrowseForItem( out bool isShown )
  {
    Config config = Config.Current;

    isShown = true;
    return BrowseForItem( ref config.ProgrFilterIndex, ref config.ProgramFolder );
  }

  /// <summary>
  /// Base handling runs first. When the base does not take the click, Ctrl without Shift calls
  /// SwitchPaths and the click counts as handled; any other click returns false.
  /// </summary>
  protected override bool OnClickLabel()
  {
    if( base.OnClickLabel() )
      return true;

    if( Common.IsControl && !Common.IsShift )
    {
      SwitchPaths(); return true;
    }

    return false;
  }
}
///////////////////////////////////////////////////////////////////////////////////////

internal class ColorItem : BrowseItem
{
  /// <summary>
  /// Holds the last colour accepted by the Color setter; that setter never stores an empty colour.
  /// </summary>
  private Color color;
  /// <summary>
  /// Forwarded as the darkLevel argument of SelectColor when the user browses.
  /// </summary>
  public bool DrawDarkLevel;
  private ForColor colorBox;

  public ColorItem( string name )
    : base( name, null )
  {
    // The text is read-only, so the colour name it shows comes from the Color setter. The swatch
    // is anchored top-right so it moves together with the browse button.
    ReadOnly = true;
    textItem.Name = "ColorName";
    BrowseName = "Colour";
    ContentAlign = HorizontalAlignment.Center;

    colorBox = new ForColor();
    colorBox.Parent = this;
    colorBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
  }
  /// <summary>
  /// After the base has laid out the browse button, the swatch is made square at the button's
  /// height and placed 2 px to its left, and the text box ends 3 px before the swatch. Example:
  /// browse at Left 200 with Height 20 gives a 20×20 swatch at Left 178; a text box at Left 10 gets
  /// Width 165.
  /// </summary>
  public override void ApplyLanguage()
  {
    base.ApplyLanguage();

    var colorBox = this.colorBox;
    var textItem = this.textItem;

    colorBox.Width = colorBox.Height = browse.Height;
    colorBox.Left = browse.Left - colorBox.Width - 2;
    textItem.Width = colorBox.Left - textItem.Left - 3;
  }
  public Color Color
  {
    get { return( color ); }
    // Equal or empty colours are ignored, so assigning Color.Empty keeps the previous colour.
    // Otherwise the text and the swatch are updated together.
    set
    {
      if( color != value && !Colors.IsEmpty( value ) )
      {
        textItem.Text = Converters.ToString( value );
        colorBox.Color = color = value;
      }
    }
  }
  /// <summary>
  /// Returns Color.Empty when the dialog is cancelled. The dialog's custom colours are preloaded
  /// from config.CommonColors after Colors.Arrange. They are copied back only when textPlus is
  /// non-null or Shift is held, so other calls leave the shared palette unchanged.
  /// </summary>
  public static Color SelectColor( Control control, Color color,
    string textPlus, bool darkLevel = false )
  {
    Config config = Config.Current;
    ColorForm form = (ColorForm) BaseForm.GetForm(
      "ColorForm", control );

    Arrays.Copy( Colors.Arrange(
      config.CommonColors ), form.CustomColors );

    form.Color     = color;
    form.TextPlus  = textPlus;
    // ColorBar.DrawDarkLevel is static, so it is set again on every call to match the caller's
    // request.
    ColorBar.DrawDarkLevel = darkLevel;

    color = form.RequestValues() ? form.Color : Color.Empty;

    if( textPlus != null || Common.IsShift )
    {
      Arrays.Copy( Colors.Arrange(
        form.CustomColors ), config.CommonColors );
    }

    return color;
  }
  /// <summary>
  /// Named.Text is passed as textPlus, so custom colours are saved whenever it is non-null. A
  /// cancelled dialog leaves the old colour in place because the setter skips empty values, and the
  /// method then returns false.
  /// </summary>
  public override bool BrowseForItem( out bool isShown )
  {
    Color color = SelectColor( this, Color, Named.Text, DrawDarkLevel );

    isShown = true; Color = color;
    return !Colors.IsEmpty( color );
  }
}
///////////////////////////////////////////////////////////////////////////////////////

internal class ForColor : Control
{
  /// <summary>
  /// UserPaint with double buffering lets OnPaintBackground draw the whole swatch without flicker.
  /// TabStop is off so Tab skips it.
  /// </summary>
  public ForColor()
  {
    TabStop = false; SetStyle( ControlStyles.UserPaint |
      ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
  }
  private Color color;
  public Color Color
  {
    // Write-only. Refresh repaints at once, but only when the colour actually changes.
    set { if( color != value ) { color = value; Refresh(); } }
  }
  /// <summary>
  /// All drawing happens here. An empty colour is shown as white, and the border is drawn at
  /// Width-1 and Height-1 so its right and bottom edges fall inside the control.
  /// </summary>
  protected override void OnPaintBackground( PaintEventArgs ea )
  {
    Graphics g = ea.Graphics;
    g.Clear( Colors.IsEmpty( color ) ? Color.White : color );
    g.DrawRectangle( Pens.DimGray, 0, 0, Width - 1, Height - 1 );
  }
}
///////////////////////////////////////////////////////////////////////////////////////

internal class LinesItem : InputItem
{
  public LinesItem( string name )
    : this( name, (string) null ) {}

  public LinesItem( string name, string bindingPath )
    : base( name, bindingPath )
  {
    TextItem text = textItem;

    text.Multiline    = true;
    text.AcceptsReturn= true;
    text.HideSelection= false;
    text.ScrollBars   = ScrollBars.Vertical;
    // The font is set before Lines = 3 because Lines computes its height from textItem.Font.
    text.Font = Fonts.GetFont( "TextPlusFont", "Tahoma", 10 );
    Lines = 3;
  }
  /// <summary>
  /// Sets the height to whole text lines plus one pixel each; for example, a font height of 16 and
  /// 3 lines gives ControlHeight 51.
  /// </summary>
  public int Lines
  {
    set { ControlHeight = (textItem.Font.Height + 1) * value; }
  }
  /// <summary>
  /// Declared with new rather than override, so only callers typed as LinesItem reach this setter.
  /// It makes the inner control fill from its Top down to the new bottom and anchors it to the
  /// bottom so it stretches with later resizes.
  /// </summary>
  public new int Height
  {
    get { return( base.Height ); }
    set
    {
      base.Height = value; Control control = this.control;

      control.Height = value - control.Top;
      control.Anchor |= AnchorStyles.Bottom;
    }
  }
}
///////////////////////////////////////////////////////////////////////////////////////

internal class DateItem : LineItem
{
  /// <summary>
  /// Null-safe: true only for an existing item whose check box is ticked.
  /// </summary>
  public static bool DateIsSet( DateItem dateItem )
  {
    return( dateItem != null && dateItem.Checked );
  }
  public DateItem( string name )
    : this( name, (string) null ) {}

  /// <summary>
  /// The picker shows a check box so the user can leave the date unset. LostFocus goes through
  /// ValueChanged, which raises DateChanged only while the item is checked. ShowFullDate = true
  /// selects the Short format.
  /// </summary>
  public DateItem( string name, string bindingPath )
    : base( name, null, bindingPath, true )
  {
    DateTimePicker control;

    dateTime = control = new DateTimePicker();
    SetupControls( control );

    control.LostFocus  += new EventHandler( ValueChanged );
    control.ShowCheckBox = true; ShowFullDate = true;
  }
  public void SetDates( DateTime min, DateTime max )
  {
    MinDate = min; MaxDate = max;
  }
  public DateTime MinDate
  {
    set { dateTime.MinDate = value; }
  }
  public DateTime MaxDate
  {
    set { dateTime.MaxDate = value; }
  }
  /// <summary>
  /// Value reads DateTime.MinValue while unchecked, so an unchecked item is treated as empty.
  /// </summary>
  public override bool IsEmpty
  {
    get { return( Common.IsEmpty( Value ) ); }
  }
  public DateTimePickerFormat Format
  {
    get { return( dateTime.Format ); }
    set
    {
      dateTime.Format = value;
    }
  }
  public bool ShowLongDate
  {
    get { return( Format == DateTimePickerFormat.Long ); }
    set { Format = value ? DateTimePickerFormat.Long  : DateTimePickerFormat.Short; }
  }
  /// <summary>
  /// ShowFullDate means the Short format and ShowLongDate means Long. Setting any of these flags to
  /// false falls back to Short, except ShowFullDate, which falls back to Long.
  /// </summary>
  public bool ShowFullDate
  {
    get { return( Format == DateTimePickerFormat.Short ); }
    set { Format = value ? DateTimePickerFormat.Short : DateTimePickerFormat.Long; }
  }
  public bool ShowOnlyTime
  {
    get { return( Format == DateTimePickerFormat.Time ); }
    set { Format = value ? DateTimePickerFormat.Time  : DateTimePickerFormat.Short; }
  }
  /// <summary>
  /// True for the Long and Short formats, false for Time and Custom.
  /// </summary>
  public bool ShowOnlyDate
  {
    get { return( ShowLongDate || ShowFullDate ); }
  }
  public bool Checked
  {
    get { return( dateTime.Checked ); }
    // The assignment is the condition, so ticking the box raises DateChanged and unticking it
    // raises nothing.
    set { if( dateTime.Checked = value ) ValueIsChanged(); }
  }
  /// <summary>
  /// Drops the time part on both get and set. The setter goes through Value, so the range check
  /// there still applies.
  /// </summary>
  public DateTime Date
  {
    get { return( Value.Date ); }
    set { Value = value.Date; }
  }
  /// <summary>
  /// Reads zero while unchecked. Writing zero clears the item through MinValue; any other span is
  /// added to today, so 1 h 30 m becomes today at 01:30.
  /// </summary>
  public TimeSpan Time
  {
    get
    {
      return( Checked ? Common.ShortTime( Value.TimeOfDay ) : TimeSpan.Zero );
    }
    set
    {
      Value = value == TimeSpan.Zero ? DateTime.MinValue : DateTime.Today + value;
    }
  }
  /// <summary>
  /// Reads MinValue while unchecked. A written value is kept and checked only when it is non-empty
  /// and lies strictly between MinDate and MaxDate, so a value equal to MinDate counts as unset.
  /// Otherwise the picker shows today for date-only formats, or now for other formats, and is
  /// unchecked.
  /// </summary>
  public DateTime Value
  {
    get { return( Checked ? dateTime.Value : DateTime.MinValue ); }
    set
    {
      DateTimePicker dateTime = this.dateTime;
      bool check = !Common.IsEmpty( value ) && value > dateTime.MinDate
        && value < dateTime.MaxDate;

      dateTime.Value   = check ? value : ShowOnlyDate ? DateTime.Today : DateTime.Now;
      dateTime.Checked = check;
      SetTagData();
    }
  }
  /// <summary>
  /// This is the bound property. It yields a TimeSpan for the Time format, a date-only DateTime for
  /// date formats, and the full DateTime otherwise. An unchecked item yields DBNull.Value, so the
  /// bound field receives a null. Any non-DateTime input, including DBNull, clears the item.
  /// </summary>
  public object Item
  {
    get
    {
      return( Checked ? (ShowOnlyTime ? (object) Time :
        ShowOnlyDate ? (object) Date : Value) : DBNull.Value );
    }
    set
    {
      if( value is DateTime ) {
        DateTime dateTime = (DateTime) value;

        Value = ShowOnlyDate ? dateTime.Date : dateTime;
      }
      else
        Value = DateTime.MinValue;
    }
  }
  protected override string BindingProperty
  {
    get { return( "Item" ); }
  }
  protected override object ControlNullValue
  {
    get { return( DateTime.MinValue ); }
  }
  /// <summary>
  /// LostFocus handler; a change made in the picker is announced only when the box is ticked.
  /// </summary>
  private void ValueChanged( object sender, EventArgs ea )
  {
    if( Checked ) ValueIsChanged();
  }
  private void ValueIsChanged()
  {
    Common.Callback( DateChanged );
  }
  public EventCallback DateChanged;
  protected DateTimePicker dateTime;
}
///////////////////////////////////////////////////////////////////////////////

internal class TimeItem : DateItem
{
  /// <summary>
  /// Time format with spin buttons in place of the drop-down calendar.
  /// </summary>
  public TimeItem( string name )
    : base( name )
  {
    ShowOnlyTime = true;
    dateTime.ShowUpDown = true;
  }
  /// <summary>
  /// Each time an unchecked item becomes visible, it is preloaded with the current time. The Time
  /// setter ticks the box when the time is in range, so Checked is reset to false afterwards and
  /// the item stays empty. Unticking raises no DateChanged.
  /// </summary>
  protected override void OnVisibleChanged( EventArgs ea )
  {
    if( Visible && !Checked )
    { Time = Common.TimeOfDay; Checked = false; }
  }
}
///////////////////////////////////////////////////////////////////////////////

internal class ShowItem : LineItem
{
  private Label label;

  public ShowItem( string name )
    : this( name, true ) {}

  /// <summary>
  /// A Legend label is shown in place of an editor. The check argument is passed to SetupControls
  /// and also decides whether the item takes part in tabbing.
  /// </summary>
  public ShowItem( string name, bool check )
    : base( name, null, null, false ) { SetupControls( label = new Legend( null, true ), check );
      ContentAlign = ContentAlignment.MiddleLeft; TabStop = check; }
  public ContentAlignment ContentAlign
  {
    set { label.TextAlign = value; }
  }
  /// <summary>
  /// The same text goes to the base and to the label's tooltip, so text cut off by the label can
  /// still be read.
  /// </summary>
  public override string Text
  {
    set { Strings.SetToolTipText( label, base.Text = value ); }
  }
}
///////////////////////////////////////////////////////////////////////////////

internal class UpDnItem : LineItem
{
  public UpDnItem( string name )
    : this( name, (string) null ) {}

  public UpDnItem( string name, string bindingPath )
    : base( name, null, bindingPath, true )
  {
    SetupControls( upDown = new UpDownItem() ); SetClientSize();
  }
  /// <summary>
  /// Goes through IntValue, where any value at or below Minimum reads back as 0.
  /// </summary>
  public int Value
  {
    get { return( upDown.IntValue ); }
    set { upDown.IntValue = value; SetTagData(); }
  }
  public float FloatValue
  {
    get { return( upDown.FloatValue ); }
    set { upDown.FloatValue = value; SetTagData(); }
  }
  public int  Maximum
  {
    set { upDown.Maximum = value; }
  }
  public int  Minimum
  {
    set { upDown.Minimum = value; }
  }
  public int  Increment
  {
    set { upDown.Increment = value; }
  }
  /// <summary>
  /// Maximum is set before Minimum.
  /// </summary>
  public void SetMinMax( int min, int max )
  {
    Maximum = max; Minimum = min;
  }
  /// <summary>
  /// Picks the step from the upper bound: above 1000 gives 100, above 100 gives 10, above 10 gives
  /// 5, otherwise 1. For example, 0–250 steps by 10, 0–1000 also by 10, and 1–10 by 1.
  /// </summary>
  public void SetValues( int min, int max )
  {
    SetValues( min, max, max > 1000 ? 100 : max > 100 ? 10 : max > 10 ? 5 : 1 );
  }
  public void SetValues( int min, int max, int inc )
  {
    SetMinMax( min, max ); Increment = inc;
  }
  protected override string BindingProperty
  {
    get { return( "Value" ); }
  }
  /// <summary>
  /// The minimum itself counts as no value, matching IntValue returning 0 there.
  /// </summary>
  public override bool IsEmpty
  {
    get { return( Common.IsEmpty( Text ) || Value <= upDown.Minimum ); }
  }
  protected UpDownItem upDown;
}
///////////////////////////////////////////////////////////////////////////////

internal class RateItem : UpDnItem
{
  public RateItem( string name, string bindingPath )
    : base( name, bindingPath )
  {
    // DecimalPlaces is the integer parsed from Common.NextString(AppSettings.RatingFormat). The
    // step is one unit of the last shown place: decimal(1,0,0,false,2) is 0.01 and scale 1 gives
    // 0.1. Two or more places step by 0.01, and zero places step by 1.
    int dp = upDown.DecimalPlaces =
      int.Parse( Common.NextString( AppSettings.RatingFormat ) );

    upDown.Increment = dp >= 2 ? new decimal( 1, 0, 0, false, 2 ) :
      dp == 1 ? new decimal( 1, 0, 0, false, 1 ) : new decimal( 1 );
  }
  /// <summary>
  /// The float value is bound so that decimal ratings survive binding.
  /// </summary>
  protected override string BindingProperty
  {
    get { return( "FloatValue" ); }
  }
}
///////////////////////////////////////////////////////////////////////////////

internal class YearItem : UpDnItem
{
  /// <summary>
  /// Allows years from AppSettings.MinimumYear up to three years past the current year.
  /// </summary>
  public YearItem( string name, string bindingPath )
    : base( name, bindingPath ) { Minimum = AppSettings.MinimumYear;
      Maximum = DateTime.Today.Year + 3; }

  /// <summary>
  /// When Common.Both is false, Shift sets last year and Ctrl alone sets the current year, then
  /// focus moves to the item. Other clicks go to the base.
  /// </summary>
  protected override bool OnClickLabel()
  {
    bool shift = Common.IsShift;

    if( !Common.Both && (Common.IsControl || shift) )
    {
      int year = DateTime.Today.Year;
      Value = shift ? year - 1 : year; Focus(); return true;
    }

    return( base.OnClickLabel() );
  }
}
///////////////////////////////////////////////////////////////////////////////

internal class UpDownItem : NumericUpDown
{
  /// <summary>
  /// Whichever of the first two child controls is a TextBox.
  /// </summary>
  private TextBox textBox;

  public UpDownItem()
  {
    textBox = this.Controls[ 1 ] as TextBox ??
      this.Controls[ 0 ] as TextBox;

    TextAlign = HorizontalAlignment.Center;
  }
  public bool ReadOnly
  {
    // Keeps the Window background, because a read-only TextBox would otherwise show a grey one.
    set
    {
      textBox.ReadOnly = value;
      textBox.BackColor = SystemColors.Window;
    }
  }
  /// <summary>
  /// Minimum is used as the no-value marker. Reading at or below Minimum returns 0, and writing at
  /// or below it stores Minimum. Example: with Minimum 1900, writing 0 shows 1900 and reads back as
  /// 0. The int cast drops any fraction.
  /// </summary>
  public int IntValue
  {
    get
    {
      int value = (int) Value;
      return value <= (int) Minimum ? 0 : value;
    }
    set
    {
      Value = value > (int) Minimum ? value : Minimum;
    }
  }
  /// <summary>
  /// Same no-value rule as IntValue, applied to float and decimal values.
  /// </summary>
  public float FloatValue
  {
    get
    {
      float value = (float) Value;
      return value <= (float) Minimum ? 0 : value;
    }
    set
    {
      Value = value > (float) Minimum ? (decimal) value : Minimum;
    }
  }
}
///////////////////////////////////////////////////////////////////////////////

internal class ComboItem : LineItem
{
  /// <summary>
  /// Reads and writes the selection through ObjectItem's combo-box helpers, then refreshes the tag
  /// data.
  /// </summary>
  public int Value
  {
    get
    {
      return( ObjectItem.GetComboBoxValue( comboBox ) );
    }
    set
    {
      ObjectItem.SetComboBoxValue( comboBox, value );
      SetTagData();
    }
  }
  public override bool IsEmpty
  {
    get { return( Value <= 0 ); }
  }
  public object DataSource
  {
    set { comboBox.DataSource = value; }
  }
  public object SelectedItem
  {
    get { return( comboBox.SelectedItem ); }
    set { comboBox.SelectedItem = value; }
  }
  public ComboBox ComboBox
  {
    get { return( comboBox ); }
  }
  private ComboBox.ObjectCollection Items
  {
    get { return( comboBox.Items ); }
  }
  public ComboItem( string name )
    : this( name, (string) null ) {}

  public ComboItem( string name, string tableName )
    : this( name, tableName, (string) null ) {}

  public ComboItem( string name, string tableName, string bindingPath )
    : base( name, tableName, bindingPath, true )
  {
    SetupControls( comboBox = new DropDown() );
  }
  protected override string BindingProperty
  {
    get { return( "Value" ); }
  }
  /// <summary>
  /// Appends "ID" unless the path already ends with it, for example Country becomes CountryID, so
  /// the combo binds to the key column.
  /// </summary>
  protected override void BindControl()
  {
    if( !bindingPath.EndsWith( "ID" ) )
      bindingPath += "ID";

    base.BindControl();
  }
  public override void SetItems( System.Collections.IDictionary items )
  {
    SetItems( items, true );
  }
  /// <summary>
  /// The current selection is remembered only if the list already had items. ClearItems resets
  /// sorting for this table before the new items are added. The saved Value is written back at the
  /// end, so the previous choice survives a reload.
  /// </summary>
  public void SetItems( System.Collections.IDictionary items, bool withAll )
  {
    int value = Items.Count > 0 ? Value : 0;
    ClearItems();

    foreach( object objectItem in ObjectItem.ToObjectList( items, withAll ) )
      AddItem( objectItem );

    Value = value;
  }
  public void AddItem( object item )
  {
    Items.Add( item );
  }
  public override void ClearItems()
  {
    Items.Clear(); comboBox.Sorted = VideoDatabase.IsToSortItems( tableName );
  }
  /// <summary>
  /// Returns 0 for an index outside the list, such as -1 when nothing is selected. Items must be
  /// ObjectItem instances.
  /// </summary>
  public int GetItemID( int index )
  {
    var items = Items; return( index < 0 || index >= items.Count ?
      0 : ((ObjectItem) items[ index ]).ItemID );
  }
  protected ComboBox comboBox;
}
///////////////////////////////////////////////////////////////////////////////

internal class CheckItem : LineItem
{
  public CheckItem()
    : this( null, null ) {}

  public CheckItem( string name, string tableName )
    : this( name, tableName, null ) {}

  public CheckItem( string name, string tableName, string bindingPath )
    : base( name, tableName, bindingPath, true )
  {
    // The list has no section name, so one click toggles an item.
    SetupControls( listBox = new ItemsList( null ) );
  }
  public int VisibleCount
  {
    set { listBox.VisibleCount = value; SetClientSize(); }
  }
  public SelectionMode SelectionMode
  {
    set { listBox.SelectionMode = value; }
  }
  private CheckedListBox.ObjectCollection Items
  {
    get { return( listBox.Items ); }
  }
  /// <summary>
  /// Turns off integral height so the list's height is not rounded to whole rows, then lets it fill
  /// down to the bottom and stretch with the item.
  /// </summary>
  public void SetVariableHeight()
  {
    ItemsList list = listBox;

    list.IntegralHeight = false;
    list.Anchor |= AnchorStyles.Bottom;
    list.Height = Height - list.Top;
  }
  public int Value
  {
    get { return( listBox.Value ); }
    set { listBox.Value = value; SetTagData(); }
  }
  public int VNext
  {
    get { return( listBox.VNext ); }
    set { listBox.VNext = value; }
  }
  /// <summary>
  /// Empty only when neither mask has a positive value.
  /// </summary>
  public override bool IsEmpty
  {
    get { return( Value <= 0 && VNext <= 0 ); }
  }
  public override void ClearItems()
  {
    Items.Clear(); listBox.Sorted = VideoDatabase.IsToSortItems( tableName );
  }
  public override void SetItems( System.Collections.IDictionary items )
  {
    SetItems( ObjectItem.ToObjectList( items, false ) );
  }
  /// <summary>
  /// The previous Value is restored when the new list has entries; an empty list restores 0.
  /// </summary>
  public void SetItems( System.Collections.ICollection list )
  {
    int value = list.Count > 0 ? Value : 0;
    ClearItems();

    foreach( object item in list )
      Items.Add( item );

    Value = value;
  }
  /// <summary>
  /// Item names are built under a section made from BaseStrings.WholeName("Controls", …) of this
  /// control's full parent name.
  /// </summary>
  public void SetNames( System.Collections.IList names )
  {
    SetItems( ObjectItem.ToNamesList(
      BaseStrings.WholeName( "Controls", Strings.GetFullParentName( this ) ),
      names ));
  }
  public int GetItemID( int index )
  {
    var items = Items; return( index < 0 || index >= items.Count ?
      0 : ((ObjectItem) items[ index ]).ItemID );
  }
  /// <summary>
  /// Finds the lowest set bit of Value. For example, 0b0100 stops at index 2 and returns that
  /// item's ID. When Value is 0 the loop runs to count, and GetItemID returns 0.
  /// </summary>
  public int CheckedID
  {
    get
    {
      int index, value = Value, count = Items.Count;

      for( index = 0; index < count && (value & 1) == 0; index++, value >>= 1 );
      return( GetItemID( index ) );
    }
  }
  protected override string BindingProperty
  {
    get { return( "Value" ); }
  }
  /// <summary>
  /// Appends "s", for example Genre becomes Genres, before binding the mask.
  /// </summary>
  protected override void BindControl()
  {
    if( !bindingPath.EndsWith( "s" ) )
      bindingPath += "s";

    base.BindControl();
  }
  protected ItemsList listBox;
}
///////////////////////////////////////////////////////////////////////////////

internal class ItemsList : CheckedListBox
{
  public ItemsList( string sectionName )
  {
    this.sectionName = sectionName;
    // Without a section, one click checks an item. Sectioned lists fill their items from localized
    // names.
    CheckOnClick = sectionName == null;
  }
  /// <summary>
  /// Goes through ObjectItem's checked-list helpers with the flag set to true; Value uses the same
  /// helpers with the flag false.
  /// </summary>
  public int VNext
  {
    get { return( ObjectItem.GetCheckedListValue( this, true ) ); }
    set { ObjectItem.SetCheckedListValue( this, value, true ); SetValueToolTip(); }
  }
  /// <summary>
  /// Passes through Arrays.SetArray with Bools in both directions.
  /// </summary>
  public int Value
  {
    get { return( Arrays.SetArray( Bools, GetValue() ) ); }
    set { SetValue( Arrays.SetArray( Bools, value ) ); }
  }
  private int GetValue()
  {
    return( ObjectItem.GetCheckedListValue( this, false ) );
  }
  private void SetValue( int value )
  {
    ObjectItem.SetCheckedListValue( this, value, false ); SetValueToolTip();
  }
  public int VisibleCount
  {
    // Integral height is disabled while the exact height is applied and restored afterwards. For
    // example, an ItemHeight of 16 and 5 rows gives a client height of 80.
    set
    {
      IntegralHeight = false;
      ClientSize = new Size( ClientSize.Width, ItemHeight * value );
      IntegralHeight = true;
    }
  }
  public void SetValues( string[] names, bool[] bools )
  {
    Names = names; Bools = bools; SetValues();
  }
  /// <summary>
  /// For sectioned lists, the checked mask is read before the items are cleared, the items are
  /// rebuilt in the new language, and the mask is reapplied if it was nonzero. A zero mask keeps
  /// the Bools defaults that SetValues applied.
  /// </summary>
  public void ApplyLanguage()
  {
    if( !Common.IsEmpty( sectionName ) )
    {
      int value = GetValue(); Items.Clear(); SetValues();
      if( value != 0 ) SetValue( value );
    }
    else
      SetValueToolTip();
  }
  /// <summary>
  /// Adds nothing unless both a section and names exist. Each localized name is checked only when
  /// Bools exists and is true at the same index.
  /// </summary>
  private void SetValues()
  {
    string[] names = Names;
    bool     bools = !Common.IsEmpty( Bools );

    if( !Common.IsEmpty( sectionName ) && !Common.IsEmpty( names ) )
    {
      var items = ObjectItem.ToNamesList( sectionName, names );

      for( int index = 0; index < names.Length; index++ )
      {
        Items.Add( items[ index ], bools && Bools[ index ] );
      }

      SetValueToolTip();
    }
  }
  /// <summary>
  /// ItemCheck fires before CheckedItems includes the change, so the tooltip refresh is deferred
  /// through InTime.SetToCall.
  /// </summary>
  protected override void OnItemCheck( ItemCheckEventArgs ea )
  {
    base.OnItemCheck( ea );
    if( ValueToolTip ) InTime.SetToCall( new EventCallback( SetValueToolTip ), 256, true );
  }
  protected override void OnVisibleChanged( EventArgs ea )
  {
    if( Visible ) SetValueToolTip();
  }
  /// <summary>
  /// Joins the checked items with Common.AddNext. When nothing is checked, the localized "All" text
  /// is shown.
  /// </summary>
  protected void SetValueToolTip()
  {
    if( ValueToolTip )
    {
      string toolTip = null;

      foreach( object item in CheckedItems )
        toolTip = Common.AddNext( toolTip, item );

      Strings.SetToolTipText( this, Common.IfEmpty( toolTip,
        Strings.GetItemText( "All" ) ) );
    }
  }
  /// <summary>
  /// Effective only while enabled and while the client area is more than 8 px narrower than the
  /// control.
  /// </summary>
  public bool   ValueToolTip
  {
    get { return( valueToolTip && ClientSize.Width < Width - 8 ); }
    set { valueToolTip = value; }
  }
  private bool valueToolTip = true;
  private string sectionName;
  public bool[] Bools;
  public string[] Names;
}
///////////////////////////////////////////////////////////////////////////////

internal class LastItems : ForControls
{
  /// <summary>
  /// Two square check boxes are placed from x = 2. The read-only spinner, stepping by 4 up to 252,
  /// is right-anchored, and the panel takes its height from the spinner.
  /// </summary>
  public LastItems()
  {
    int itemLeft = 2;
    checkLast  = CreateCheck( "LastItems", ref itemLeft );
    checkSort  = CreateCheck( "SortItems", ref itemLeft );
    var showCount = this.showCount = new UpDownItem();

    showCount.Width  = 50;
    showCount.Parent = this;
    showCount.Increment = 4;
    showCount.Maximum = 252;
    showCount.ReadOnly = true;
    showCount.Name   = "ShowCount";
    showCount.Left = ClientSize.Width - showCount.Width;
    showCount.Anchor = AnchorStyles.Top | AnchorStyles.Right;

    AppConfig.SetFont( showCount ); Height = showCount.Height;
  }
  /// <summary>
  /// Makes the box square and moves itemLeft past it. With a height of 17, boxes land at 2 and 19.
  /// </summary>
  private NamedBox CreateCheck( string name, ref int itemLeft )
  {
    NamedBox check = new NamedBox( name );
    var first = this;

    check.Left = itemLeft;
    check.Parent = first;

    itemLeft += (check.Width = check.Height);
    return check;
  }
  public void ApplyLanguage()
  {
    Strings.SetToolTip( showCount );
    Strings.SetToolTip( checkLast );
    Strings.SetToolTip( checkSort );
  }
  /// <summary>
  /// Packs into one byte: bits 0–5 hold the count divided by 4, bit 6 holds sort and bit 7 holds
  /// last. Example: count 40 with sort on gives 10 | 0x40 = 0x4A. A count of 42 stores as 10 and
  /// reads back as 40, and 252 fits as 63.
  /// </summary>
  public byte Items
  {
    get
    {
      byte value = (byte) (showCount.IntValue >> 2);

      if( checkSort.Checked ) value |= 0x40;
      if( checkLast.Checked ) value |= 0x80;

      return( value );
    }
    set
    {
      checkLast.Checked = (value & 0x80) != 0;
      checkSort.Checked = (value & 0x40) != 0;
      showCount.IntValue = (value & 0x3F) << 2;
    }
  }
  private  CheckBox      checkLast;
  private  CheckBox      checkSort;
  internal UpDownItem    showCount;
}
///////////////////////////////////////////////////////////////////////////////

internal class ListItems : ForControls
{
  /// <summary>
  /// Two sectioned lists sit under a name label, and the last-items panel starts hidden. With
  /// withCheck, a square box is placed at the label's right and the label is shortened to make
  /// room.
  /// </summary>
  public ListItems( string name, bool withCheck )
  {
    ClientSize = new Size( 100, 100 );

    AddControl( listShown = new ItemsList( "LHeaders" ) );
    AddControl( listHelps = new ItemsList( "LHeaders" ) );
    AddControl( lastItems = new LastItems() );
    AddControl( labelName = new Legend( name, false ) );

    Legend label    = labelName;
    label.Height    = FontHeight + 4;
    label.MouseClick += new MouseEventHandler( Label_MouseClick );

    ItemsList shown = listShown;
    ItemsList helps = listHelps;

    shown.Top       = label.Height;
    shown.IntegralHeight = false;
    helps.IntegralHeight = false;
    lastItems.Visible = false;

    if( withCheck )
    {
      NamedBox check = checkBox = new NamedBox( "LocalFirst" );

      check.Parent      = this;
      check.CheckAlign  = ContentAlignment.MiddleRight;
      check.Width        = check.Height = label.Height;
      check.Anchor      = AnchorStyles.Top | AnchorStyles.Right;
      label.Width      -= check.Width;
      check.Left        = label.Right;
    }
  }
  internal Legend        labelName;
  internal NamedBox      checkBox;
  internal LastItems     lastItems;
  internal ItemsList     listShown;
  internal ItemsList     listHelps;
  public StateCallback LabelClicked;
  public string[] ShownNames { get { return listShown.Names; } }
  public string[] HelpsNames { get { return listHelps.Names; } }
  public bool   Checked
  {
    get { return( Common.GetChecked( checkBox ) ); }
    set { Common.SetChecked( checkBox, value ); }
  }
  /// <summary>
  /// The shown mask is held in the low 16 bits and the helps mask in the high bits. For example,
  /// shown 5 and helps 3 give 0x00030005. The shown mask must fit in 16 bits.
  /// </summary>
  public int      Value
  {
    get { return( ShownValue | HelpsValue << 16 ); }
    set { ShownValue = value & 0xFFFF; HelpsValue = value >> 16; }
  }
  public int      ShownValue
  {
    get { return( listShown.Value ); }
    set { listShown.Value = value; }
  }
  public int      HelpsValue
  {
    get { return( listHelps.Value ); }
    set { listHelps.Value = value; }
  }
  public bool     ShowItems
  {
    get { return( lastItems.Visible ); }
    set
    {
      // Focus is read before the visibility change. If the panel had focus, it moves to the
      // spinner when showing or to the shown list when hiding.
      bool focused = this.ContainsFocus;
      lastItems.Visible = value; LayoutControls();

      if( focused ) (value ? (Control)lastItems.showCount : listShown).Focus();
    }
  }
  public void SetValues( string[] shownNames, string[] helpsNames,
    bool[] shownBools, bool[] helpsBools )
  {
    listShown.SetValues( shownNames, shownBools );
    listHelps.SetValues( helpsNames, helpsBools );
  }
  /// <summary>
  /// The space below the label is split into two equal lists with an 8 px gap. Example: Height 208
  /// and shown.Top 20 give 90 each, with helps at 118. A visible 22 px panel cuts helps to 65 and
  /// sits at 186.
  /// </summary>
  protected override void LayoutControls()
  {
    var items  = lastItems;
    var shown  = listShown;
    var helps  = listHelps;

    helps.Height = shown.Height = (Height - shown.Top - 8) / 2;
    helps.Top = shown.Bottom + 8;

    if( items.Visible )
    {
      helps.Height -= items.Height + 3; items.Top = Height - items.Height;
    }
  }
  /// <summary>
  /// A left click with Ctrl resets a list's checks to its Bools defaults, the helps list when Shift
  /// is held as well. A plain left click raises LabelClicked with this panel.
  /// </summary>
  private void Label_MouseClick( Object sender, MouseEventArgs ea )
  {
    if( ea.Button == MouseButtons.Left )
    {
      if( Common.IsControl )
      {
        ItemsList list = Common.IsShift ? listHelps : listShown;
        for( int index = 0; index < list.Items.Count; index++ )
          list.SetItemChecked( index, list.Bools[ index ] );
      }
      else
        Common.Callback( LabelClicked, this ); }
  }
}
///////////////////////////////////////////////////////////////////////////////

internal class CheckGroup : ForControls
{
  public NamedCallback CheckChanged;

  /// <summary>
  /// Each name becomes a check box, and changes are reported through CheckChanged with the box's
  /// Name.
  /// </summary>
  public CheckGroup( string[] names, int repeatCount, int deltaX, int deltaY )
  {
    this.deltaX = deltaX;
    this.deltaY = deltaY;
    this.repeatCount = repeatCount;

    foreach( string name in names )
    {
      NamedBox check = new NamedBox( name );

      check.Parent = this;
      check.CheckStateChanged += new EventHandler( CheckedChanged );
    }
  }
  private void CheckedChanged( Object sender, EventArgs ea )
  {
    Common.Callback( CheckChanged, ((Control)sender).Name );
  }
  /// <summary>
  /// Lays the boxes out in rows of repeatCount columns. With Width 300, 2 columns and deltaX 10,
  /// each cell is 145 wide and index 3 sits at Left 155 on row 1. Every row uses the first box's
  /// height, and the panel height ends at the last box.
  /// </summary>
  protected override void LayoutControls()
  {
    var controls    = this.Controls;
    int index, repeat = repeatCount;
    Control control = null;
    int count       = controls.Count;

    if( count == 0 ) return;

    int cw  = (ClientSize.Width - deltaX * (repeat - 1)) / repeat;
    int ch  = controls[ 0 ].Height;

    for( index = 0; index < count; index++ )
    {
      control = controls[ index ];
      control.Width = cw;
      control.Left = index % repeat * (cw + deltaX);
      control.Top = index / repeat * (ch + deltaY) + 1;

      // With two columns and AppSettings.RightChecks, boxes in the second column put the text and
      // the check on the right.
      if( AppSettings.RightChecks && repeat == 2 && index % 2 != 0 )
      {
        var second = (CheckBox) control;
        second.TextAlign = ContentAlignment.MiddleRight;
        second.CheckAlign = ContentAlignment.MiddleRight;
      }
    }

    Height = control.Bottom + 1;
  }
  private int repeatCount;
  private int deltaY;
  private int deltaX;
}
///////////////////////////////////////////////////////////////////////////////

internal class RadioGroup : ForControls
{
  public NamedCallback ValueChanged;

  /// <summary>
  /// Tag serves as the orientation flag: non-null means vertical. At least one name is required,
  /// since layout reads buttons[0].
  /// </summary>
  public RadioGroup( string[] names, bool vertical, int delta )
  {
    this.delta    = delta;
    this.Tag      = vertical ? "" : null;

    int length    = names.Length;
    buttons       = new RadioButton[ length ];

    for( int index = 0; index < length; index++ )
    {
      RadioButton button = buttons[ index ] = new RadioBox( names[ index ] );

      button.Parent   = this;
      button.CheckedChanged += new EventHandler( CheckedChanged );
    }

    LayoutControls(); SetHeight( 2 );
  }
  /// <summary>
  /// Sets the height to the last button's bottom plus 1 plus plus, and returns it.
  /// </summary>
  public int SetHeight( int plus )
  {
    return( Height = buttons[ buttons.Length - 1 ].Bottom + 1 + plus );
  }
  public bool Vertical
  {
    set { this.Tag = value ? "" : null; LayoutControls(); }
  }
  public int Value
  {
    // Returns the index of the first checked button, or -1 if none is checked.
    get
    {
      for( int index = 0; index < buttons.Length; index++ )
        if( buttons[ index ].Checked ) return( index );

      return -1;
    }
    set
    {
      buttons[ value ].Checked = true;
    }
  }
  /// <summary>
  /// CheckedChanged also fires on the button being unchecked. Filtering for the checked one raises
  /// ValueChanged once, passing the group's Name.
  /// </summary>
  private void CheckedChanged( Object sender, EventArgs ea )
  {
    if( ((RadioButton) sender).Checked ) Common.Callback( ValueChanged, Name );
  }
  /// <summary>
  /// Vertical buttons take the full width and stack every bh + delta pixels. Horizontal buttons
  /// share the width; for example, 300 px with 3 buttons and delta 6 gives width 96 at Lefts 0, 102
  /// and 204.
  /// </summary>
  protected override void LayoutControls()
  {
    var buttons = this.buttons;
    int index, length = buttons.Length, w = ClientSize.Width;
    bool vertical = Tag != null;
    int bh = buttons[ 0 ].Height;
    int cw = vertical ? w : (w - delta * (length - 1)) / length;
    RadioButton button;

    for( index = 0; index < length; index++ )
    {
      button = buttons[ index ];
      button.Width = cw;

      if( vertical ) // top / bottom
      {
        button.Left = 0;
        button.Top = index * (bh + delta);
        button.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      }
      else // left / right
      {
        button.Top = 0;
        button.Left = index * (cw + delta);
        button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      }
    }
  }
  private int delta;
  private RadioButton[] buttons;
}
///////////////////////////////////////////////////////////////////////////////

internal class StarsItem : InputItem
{
  /// <summary>
  /// Input is masked with the system password character unless ShowHidden is turned off.
  /// </summary>
  public StarsItem( string name )
    : base( name ) { ShowHidden = true; }

  public bool ShowHidden
  {
    get { return( textItem.UseSystemPasswordChar ); }
    set { textItem.UseSystemPasswordChar = value; }
  }
}
///////////////////////////////////////////////////////////////////////////////

internal class ImageBox : PictureBox
{
  /// <summary>
  /// The box takes its size from the bitmap. CausesValidation is off, so clicking the image does
  /// not make the focused control validate.
  /// </summary>
  public ImageBox( string name, string imageName )
  {
    this.Name  = name;
    CausesValidation = false;
    Bitmap bmp = Resources.GetBitmap( imageName );
    Image img = bmp;

    Image = bmp; Height = img.Height; Width = img.Width;
  }
  /// <summary>
  /// When MainBase.EditItemText takes the click, neither ImageClicked nor the base Click event
  /// runs.
  /// </summary>
  protected override void OnClick( EventArgs ea )
  {
    if( !MainBase.EditItemText( this ) )
    {
      Common.Callback( ImageClicked ); base.OnClick( ea );
    }
  }
  public EventCallback ImageClicked;
}
///////////////////////////////////////////////////////////////////////////////
