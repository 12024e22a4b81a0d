/*
 * Builds the filter panels shown beside the film and video lists: a UserControl with a caption, a
 * column of filter items and check boxes, and Reset and Apply buttons, which FilmsFilter,
 * CFilmFilter and VideoFilter fill through the abstract SetupControls hook that the base
 * constructor calls. Controls are stacked from the top, each one placed below prevControl. A
 * button or caption click ends in ClickButton. ClickButton empties the shared filters dictionary
 * and then either resets every item or lets FilterItems collect name and value pairs. Derived
 * FilterItems overrides add their own pairs first and then call the base, which raises FilterClick
 * with "Filter". SetTipText builds the caption tooltip from the view's counts and from bits stored
 * in the configuration for this list's group.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Text;
using System.Windows.Forms;


////////////////////////////////////////////////////////////////////////////////////////////////////////
//
// Панели с фильтрами таблиц и вообще
//
internal abstract class ShowList: UserControl
{	protected ComboItem filterLists;
	/// <summary>
	/// Optional flag line; when it exists and is displayed it supplies CheckedID and GetFlagID, and
	/// its value is stored in filters under "Flags".
	/// </summary>
	protected CheckItem filterFlags;
	/// <summary>
	/// Date range items; they stay null unless a panel calls SetupDateControls.
	/// </summary>
	protected DateItem filterFDate, filterTDate;
	/// <summary>
	/// Container for every added control; SetParent assigns it during construction, before
	/// SetupControls runs, and GetCheck looks check boxes up by name in its Controls.
	/// </summary>
	protected Control parent;
	protected Caption caption;
	internal Button buttonReset, buttonApply;
	public  ViewList viewList;
	/// <summary>
	/// Raised with "Filter" once FilterItems has filled filters, with "Reset" from a Shift reset
	/// that does not change flags, and with null from some caption clicks; it is invoked directly,
	/// so a handler must be attached first.
	/// </summary>
	public  NamedCallback FilterClick;
	/// <summary>
	/// Last control placed; the next control added goes below it.
	/// </summary>
	protected Control prevControl;
	/// <summary>
	/// Left margin of every added control: 6 px with small tools, otherwise 10; the default side
	/// margin of the buttons is derived from it.
	/// </summary>
	protected static readonly int gap = Program.SmallTools? 06: 10;

////////////////////////////////////////////////
//	Установка контролей видимыми, если надо >
//
protected	abstract	void	SetupControls();

/// <summary>
/// Each Show* setter shows or hides the check box with that name and clears it; a name with no
/// matching check box is ignored.
/// </summary>
public		bool		ShowHasAny {
set {	SetCheckVisible("HasAny", value);	}}
public		bool		ShowExists {
set {	SetCheckVisible("Exists", value);	}}
public		bool		ShowSynced {
set {	SetCheckVisible("SyncTL", value);	}}
public		bool		ShowWFlags {
set {	SetCheckVisible("WithFlag", value);	}}
public		bool		ShowAwards {
set {	SetCheckVisible("HasAward", value);	}}
public		bool		ShowToItem {
set {	SetCheckVisible("SyncItem", value);	}}
public		bool		ShowUnique {
set {	SetCheckVisible("UniqueID", value);	}}
public		bool		ShowImport {
set {	SetCheckVisible("HasImport", value);}}
public		bool		ShowExport {
set {	SetCheckVisible("HasExport", value);}}

////////////////////////////////////////////////////////////////////////////////
//	Проверка Id щелчка по группе и всей группы, если заданы для BaseForm.ListCM
//
public			int		CheckedID
{
// Returns 0 when the flag line is missing or not displayed.
get
{	CheckItem flagLine = filterFlags;
	return !Common.Displayed(flagLine)? 0: flagLine.CheckedID;
}
}

public			int		GetFlagID(int index)
{
	CheckItem flagLine = filterFlags;
	// A negative index returns the whole flag line value; an index of 0 or more returns that
	// item's ID; 0 when the line is not displayed.
	return !Common.Displayed(flagLine)? 0: index < 0? flagLine.Value: flagLine.GetItemID(index);
}

public			int		GetListID(int index)
{
	ComboItem listLine = filterLists;
	// Unlike GetFlagID, only a positive index reads an item ID; an index of 0 or less returns the
	// combo's current Value.
	return  !Common.Displayed(listLine)? 0: index > 0? listLine.GetItemID(index): listLine.Value;
}

////////////////////
//	Сгенерированная информация
//
internal	ListDictionary	filters		= new ListDictionary();

///////////////////
//	Установка размера шрифта
//
public static void SetFont(Control control)
{	control.Font= Fonts.GetFont("LeftPaneFont", "Arial", 9);
}

////////////////////
//	Размер заголовка
//
public int CaptionHeight
{
set
{	caption.CaptionHeight = value;
}
}

////////////////////////////////////////////////////////////////////////////////
//	Видимость кнопок "Сбросить" и "Применить"
//
public bool ShowButtons
{
// Both buttons always change together, and only the reset button is compared, so the two stay in
// the same state.
set
{	if (buttonReset.Visible != value)
		buttonReset.Visible = buttonApply.Visible = value;
}
}

////////////////////////////////////////////////////////////////////////////////
//	Контекстное меню заголовка
//
public override ContextMenu ContextMenu
{
// The panel exposes the caption's menu, which the constructor builds and prunes.
get
{	return caption.ContextMenu;
}
}


////////////////
//	Конструктор
//
protected ShowList (string name): base()
{	Name		= name;
	Caption a	= new Caption (name);		caption = a;
	buttonReset	= new ButtonUp();
	buttonApply	= new ButtonUp();
	// The shared "LeftMenu" is attached to the caption, and items that do not belong to this panel
	// are removed below.
	Menu cmnu	= ContextMenuOne.SetContextMenu(a, "LeftMenu");
// isVideo and isHimen are true when the name is anything but "Video" or "Himen", like notFDone and
// notFSeen; each true flag removes the menu items of that panel.
bool isVideo	= name != "Video";
bool isHimen	= name != "Himen";
bool notFDone	= name != "FDone";
bool notFSeen	= name != "FSeen";

	// Panels other than Films lose the film-only items; WithFlag remains for Video and FDone,
	// CanOpen for Video and FSeen, and the Himen items only for Himen. Films instead loses
	// SyncFilm.
	if (name != "Films")
	{	MenuItemEx.RemoveItem(cmnu, "Person");
		MenuItemEx.RemoveItem(cmnu, "HasAny");
		MenuItemEx.RemoveItem(cmnu, "IsSeen");
		MenuItemEx.RemoveItem(cmnu, "BeSeen");
		MenuItemEx.RemoveItem(cmnu, "SyncVL");
	if (isVideo)
	{	if (notFDone) MenuItemEx.RemoveItem(cmnu, "WithFlag");
		if (notFSeen) MenuItemEx.RemoveItem(cmnu, "CanOpen" );
	}
	if (isHimen)
	{	MenuItemEx.RemoveItem(cmnu, "Unique" );
		MenuItemEx.RemoveItem(cmnu, "Awards" );
		MenuItemEx.RemoveItem(cmnu, "HasExport");
		MenuItemEx.RemoveItem(cmnu, "HasImport");
	}	}
	else
		MenuItemEx.RemoveItem(cmnu, "SyncFilm");
	if (isVideo)
	{	MenuItemEx.RemoveItem(cmnu, "SyncFL" );
		MenuItemEx.RemoveItem(cmnu, "VideoInfo");
	}
	if (isHimen)
		MenuItemEx.RemoveItem(cmnu, "HimenInfo");
	if (notFDone)
		MenuItemEx.RemoveItem(cmnu, "TheHuman");
	if (notFSeen)
	{	MenuItemEx.RemoveItem(cmnu, "LSOnly");
		MenuItemEx.RemoveItem(cmnu, "FSOnly");
	}
	if (name != "Fimen")
		MenuItemEx.RemoveItem(cmnu, "FimenInfo");
	MenuItemEx.Normalize(cmnu, true);

	SetFont(this);
	// 153 px wide with large tools, otherwise 131, and 500 px tall; LayoutControls places the
	// buttons from this client size.
	Size = new Size(Program.LargeTools? 153: 131, 500);
	SetStyle(ControlStyles.UserPaint |
		ControlStyles.ResizeRedraw |
		ControlStyles.AllPaintingInWmPaint|
		ControlStyles.DoubleBuffer, true);
	UpdateStyles();
	// SetParent is virtual and must run before SetupControls, because AddNextControl,
	// CreateCheckBox and GetCheck all go through parent.
	SetParent();

	a.Parent	= parent;
	a.CountsClick	+= new StateCallback(Caption_Click);
	a.Top		= 0;
	a.Width		= ClientSize.Width;
	a.Anchor	= AnchorStyles.Top | AnchorStyles.Left |
			  AnchorStyles.Right;
	// Called from the base constructor, so a derived constructor body has not run yet; derived
	// field initializers, such as FilmsFilter's combo items, have already run, since C# runs them
	// before the base constructor.
	SetupControls();

	Button  rest	= buttonReset,
		edit	= buttonApply;
	rest.Name	= "Reset";
	edit.Name	= "Filter";
	// The buttons join parent after SetupControls, so they follow every filter control in its
	// Controls; LayoutControls sets their position.
	edit.Parent = rest.Parent = parent;
	rest.Anchor	= AnchorStyles.Bottom;
	edit.Anchor	= AnchorStyles.Bottom;

	// One handler serves both buttons and tells them apart by the names "Reset" and "Filter" set
	// above.
	rest.Click	+= new EventHandler(Button_Clicked);
	edit.Click	+= new EventHandler(Button_Clicked);
}

////////////
//	Родитель
//
protected virtual void SetParent()
{
	parent = this;
}

////////////////////////////////////////////////////////////////////////////////
//	Для контроля активности этой панели фильтров
//
protected override void OnMouseClick(MouseEventArgs ea)
{
	base.OnMouseClick(ea);
	// A left click on the panel itself while focus is outside it moves focus to the second child
	// control.
	if (ea.Button == MouseButtons.Left && ! ContainsFocus)
		BaseForm.SelectControl(Controls[1]);
}


////////////
//	Раскладка управляющих кнопок и подгонка размеров
//
public void LayoutControls()
{	Button  rest = buttonReset,
		edit = buttonApply;
	// Does nothing while buttonReset is still null.
	if  (rest != null)
	{
	// A margin of zero in the settings means unset and falls back to gap - 3 at the sides and 8 px
	// at the bottom.
	int sideGap	= AppSettings.ButtonMarginX;
	int outGap	= AppSettings.ButtonMarginY;
	if (sideGap == 0) sideGap =  gap - 3;
	if (outGap  == 0) outGap  =  8;
	int addGap	= Program.SmallTools? 1: 4;

		// Example: width 131, gap 10 and no settings give a side gap of 7 and addGap 4, so each
		// button is (131 - 14 - 4) / 2 = 56 px wide, Reset at x 7 and Apply at x 67, and both sit
		// 8 px above the bottom.
		rest.Top	= edit.Top = ClientSize.Height - rest.Height - outGap;
		rest.Width	= edit.Width = (ClientSize.Width - sideGap * 2 - addGap) / 2;
		rest.Left	= sideGap;
		edit.Left	= rest.Right + addGap;
	}
}

////////////////
//	Для SetLanguage
//
public void ApplyLanguage()
{
	// Rebuilds the caption tooltip in the current language; the short form is not needed here.
	SetTipText(out _);
}

////////////////
//	Для MainForm
//
public string SetTipText(out string inShort)
{	ViewList view	= viewList;
	Caption hidden	= caption;
	Config conf	= Config.Current;

	// The caption count is refreshed from the view before its ShownCount text is read.
	hidden.Count = view.ItemsCount;

	string	nextVC, clipName = null;
bool	anExClip;
char	listChar = '\0';
int	shown	= view.ShownItems;
string	shownV	= hidden.ShownCount;
// The localized "Captions" text is split by InName, and ShownItems picks the part for the current
// view mode; parts 2 and 3 are used again below for the period wording.
string[] partsC = InName.Split(Strings.GetToolTip("Captions"));
string	partCap = partsC[shown];
const string
t	= "Video";
	// Only the Video panel with ShowVideoPlus adds the state character of the alternate video
	// list; clipName receives that item's name.
	anExClip = Name == t && AppSettings.ShowVideoPlus;
	if	(anExClip)
		listChar = MainForm.GetItemStateChar(
		"MainMenu.View.Lists", "AltVideo", out clipName, true);
	// The short text starts with the first character of the chosen caption part.
	inShort = Common.GetString(partCap[0]);
	if	(anExClip)
		inShort	+= listChar;
	nextVC = Common.ForNext  (partCap, shownV);
	inShort = Common.ForNext  (inShort, shownV);

	// прочитать конфигурацию для данного списка
int groupIndex	=
	MainForm.GroupIndex(Name);
byte lastItem	=
	conf.LastItems	[groupIndex];
byte inLastLists	=
	conf.InLastLists;
bool isInLast	=
	Common.HasBit(inLastLists, groupIndex);
int  lastCount	=
	AppSettings.InLastCount;
// Bit 0x80 of the stored byte marks an active filter, and the low six bits times four give the
// period; e.g. 0x85 gives hasFilter true and prevMonth 5 << 2 = 20.
bool hasFilter	= !((lastItem & 0x80) == 0);
int  prevMonth	=  (lastItem & 0x3F) << 2;
int  allItems	= view.TotalCount;
// Membership in the "last lists" set wins and uses InLastCount; otherwise an active filter uses
// prevMonth; otherwise the period is 0.
int  setPeriod	=  isInLast?		lastCount:
		hasFilter? 		prevMonth:
		0;
string allCount;

	// Mode 0 adds no total; any other mode adds the grand total to both texts, e.g. " / 340".
	if  (	  shown != 0)
	{
#region +++ except "all lists" +++

	allCount =  " / " + allItems;
	nextVC += allCount;
	inShort += allCount;
#endregion
	}

bool wasForRecent = AppSettings.FromRecent;
// The period wording is added when the list is in the "last" set, or when it has a stored filter
// and either recent option is on.
bool asComboList = isInLast ||
		   hasFilter && (wasForRecent || AppSettings.WithRecent);
	// The bracketed suffix for the extra video list is the state character when the period wording
	// follows, otherwise the full item name.
	if (anExClip)
		nextVC +=
		Common.EnclosedSet(
		asComboList? Common.GetString(listChar): clipName);
	// Caption part 3 is used when the list is in the "last" set or FromRecent is on, otherwise
	// part 2.
	if (asComboList)
	{	nextVC =
		Common.NextSet(nextVC,
		Strings.GetToolTip("ForStart", partsC	[(isInLast || wasForRecent? 3: 2)],
						setPeriod));
	}
	// The full text becomes the caption tooltip and is also returned, while inShort carries the
	// compact form.
	Strings.SetToolTipText(hidden, nextVC);
	return	nextVC;
}

////////////
//	Вставка
//
void AddControl(Control control)
{
	control.Parent	= parent;
	prevControl	= control;
	// Every control placed through here starts at x = gap and becomes prevControl, so the order of
	// calls fixes the order from top to bottom.
	control.Left	= gap;
}

////////////
//	Вставка
//
protected void AddNextControl(Control control)
{	control.Top = (prevControl == null? this.caption.Bottom:
		prevControl.Bottom) + 10;
	// Leaves gap on both sides: with width 131 and gap 10 a control is 111 px wide and sits 10 px
	// below the previous control or below the caption.
	control.Width = parent.Width - gap * 2;

	AddControl(control);
}

////////////
//	Вставка
//
protected void AddNextControl(Control control, int shift)
{
	AddNextControl(control);
	// The extra shift is applied after the normal placement, so it moves only this control; later
	// controls follow its new bottom.
	control.Top += shift;
}

////////////
//	Вставка
//	CheckBox'а с соответствующей переходкой
//
protected NamedBox CreateCheckBox(string name)
{	NamedBox ret = new NamedBox(name);
	// Check boxes that follow another check box are packed 2 px apart, and anything else gets 10
	// px.
	ret.Top = prevControl == null? caption.Bottom + 10:
		prevControl.Bottom + (prevControl is CheckBox? 2: 10);
	ret.Anchor = AnchorStyles.Top | AnchorStyles.Left |
		AnchorStyles.Right;
	// Width is parent width - gap + 32, e.g. 131 - 10 + 32 = 153 px.
	ret.Width = parent.Width - gap + 32;
	AddControl(ret);
	return	ret;
}

/// <summary>
/// Both date items are stacked; a check name gives the from-date item an embedded check box.
/// </summary>
protected void SetupDateControls(string check)
{
	AddNextControl(filterFDate  = new DateItem("FromDate"));
	AddNextControl(filterTDate  = new DateItem("TillDate"));
	if (check != null)
		filterFDate.AddCheckBox(check);
}

/// <summary>
/// Import and export boxes are created hidden; ShowImport and ShowExport reveal them.
/// </summary>
protected void SetImportExportCheck()
{	SetCheckVisible(CreateTriState("HasImport"), false);
	SetCheckVisible(CreateTriState("HasExport"), false);
}

////////////
//	Текстовый и с тройным чекбоксом
//
protected NamedBox CreateTriState(string name)
{	NamedBox ret = CreateCheckBox(name);
	// The third state means no filter: SetFilter returns false for it, and the three-argument
	// AddFilterCheck adds nothing.
	ret.ThreeState = true;
	return	ret;
}

////////////
//	Вставка ComboItem со встроенным чекбоксом
//
protected static ComboItem CreateComboItem(string name,
					   string table,
					   string check)
{	ComboItem ret = new ComboItem(name, table);
	// An embedded check box is added only when a check name is given.
	if (!Common.IsEmpty(check))	ret.AddCheckBox(check);
	return	ret;
}
////////////
//	Вставка CheckItem со встроенным чекбоксом
//
protected static CheckItem  CreateCheckItem(string name,
				string table, string check)
{	CheckItem ret = new CheckItem(name, table);
	if (!Common.IsEmpty(check))	ret.AddCheckBox(check); return	ret;
}

////////////
//	Вызывается при установке панели поиска
//
protected override void OnHandleCreated(EventArgs ea)
{
	base.OnHandleCreated(ea);
	Common.SetTransparent(this);
}

////////
//
protected override void OnSizeChanged(EventArgs ea)
{
	base.OnSizeChanged(ea);
	// No layout while MainForm.inTurnMenu is set.
	if (!MainForm.inTurnMenu)
		LayoutControls();
}


//////////////////
// Реакция на разные щелчки в обертке-заголовке
//
private void Caption_Click(object state)
{	if (buttonReset.Visible || ! (bool) state)
		FilterClick(null);
	else
		ClickButton(Common.IsControl? "Filter": "Reset");
}
private void Button_Clicked(object sender, EventArgs ea)
{
	ClickButton(((Button)sender).Name);
}

////////////
//	Щелчок кнопки
//
public void ClickButton(string name)
{
	// The thread runs above normal priority only while the reset or filter work runs, then focus
	// goes back to its former place.
	Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
				// Emptied first so that no entry from an earlier apply remains; ListDictionary.Add
				// throws on a key that is already present.
				filters	.Clear();
	if (name == "Reset") ResetItems();
	else					FilterItems();

	Thread.CurrentThread.Priority = ThreadPriority.Normal;
	MainBase.SetReturnFocus();
}

////////////
// Установить значения фильтра по умолчанию
//
protected virtual void ResetItems()
{
	// Shift turns Reset into a bulk flag action or a "Reset" callback instead of clearing the
	// controls.
	if (Common.IsShift)
	{
	int fID = GetFlagID(-1);
	// CapsLock together with a non-zero flag value asks to change flags on every listed item.
	if (Console.CapsLock && fID != 0)
	{
	// NotNumLock chooses between setting and removing; setting uses the ID of the clicked flag
	// instead of the whole value.
	bool set	= AppConfig.NotNumLock;
		if (set)
			fID = CheckedID;
		if (Common.AskFor(set? "SetFlags": "RemFlags"))
		{
		// Every item in viewList.dataItems is changed, then the current item is redrawn; if the
		// question is declined nothing changes.
		foreach (DataItem item in viewList.dataItems)
		//	to change all
		if	(set)	item.SetInFlags(fID);
		else		item.LetInFlags(fID);
		MainBase.TheForm.List_ShowCurrentItem();
		return;
		}
	}
	else
		FilterClick("Reset");
	}
	else {
	// A plain reset empties each line item by its type: text to null, combos and check lines to 0,
	// dates to DateTime.MinValue.
	foreach (object gotlabel in parent.Controls)
	{	LineItem labelItem	= gotlabel as LineItem;
		CheckBox labelCheck	= gotlabel as CheckBox;
	if (labelItem != null)
	{
	InputItem			label	= gotlabel as InputItem;
	if (label	!= null)	label.Text	= null;
	ComboItem			list	= gotlabel as ComboItem;
	if (list	!= null)	list.Value	= 0;
	CheckItem			form	= gotlabel as CheckItem;
	if (form	!= null)	form.Value = form.VNext = 0;
	DateItem			date	= gotlabel as DateItem;
	if (date	!= null)	date.Value	= DateTime.MinValue;
		labelCheck = labelItem.checkBox;
	// An embedded check box is cleared only when its name starts with 'R' (such as "RList" or
	// "RFlag"); standalone check boxes are always cleared.
	if (labelCheck	!= null && !Common.StartsWith(labelCheck.Name, 'R'))
		labelCheck	= null;
	}
	if (labelCheck	!= null)
		Common.ClearCheck(labelCheck);
	}	}
}


////////////
// Проверка состояния
// Установить фильтр по умолчанию
//
public virtual void FilterItems	()
{
	// Runs after the additions of a derived override; each value is added only when its item
	// exists and is not empty.
	AddFilterValue(filterLists, "Lists");
	AddFilterValue(filterFlags, "Flags");
	AddFilterValue(filterFDate, "FromDate");
	AddFilterValue(filterTDate, "TillDate");

	// A single name is added only when the box is checked; a pair adds the first name when
	// checked, the second when unchecked, and nothing when indeterminate.
	AddFilterCheck("SyncItem", "ToItem");
	AddFilterCheck("HasAny",  "HStuff", "AStuff");
	AddFilterCheck("SyncTL",  "SyncIn", "SyncNo");
	AddFilterCheck("Exists",  "VExists","NExists");
	AddFilterCheck("HasAward","HAwards","NAwards");
	AddFilterCheck("WithFlag","HasFlag","AnyFlag");
	AddFilterCheck("UniqueID","HUnique","NUnique");
	AddFilterCheck("HasImport","ForImp", "NotImp");
	AddFilterCheck("HasExport","ForExp", "NotExp");

	// Fired only after every entry has been collected.
	FilterClick("Filter");
}

////////////
//	Вставка заполнения
//
protected void AddFilterCheck(string name)
{
	// Check-only entries store true as their value.
	AddFilter(name, true);
}

protected void AddFilter(string name, object item)
{
	filters.Add(name, item);
}

protected	CheckBox	GetCheck(string name)
{
	// Returns null when no control has that name or when it is not a CheckBox, and callers pass
	// that null on.
	return	parent.Controls[name] as CheckBox;
}

protected	bool		GetChecked(string check)
{
	return	Common.GetChecked(GetCheck(check));
}

protected	void		SetChecked(string check, bool state)
{
	Common.SetChecked(GetCheck(check), state);
}

protected	void		SetCheckVisible(string check, bool data)
{
	SetCheckVisible(GetCheck(check), data);
}

protected	void		AddFilterCheck(string check, string name)
{
	AddFilterCheck(GetCheck(check), name);
}

protected	void		AddFilterCheck(string check, string name, string undo)
{
	AddFilterCheck(GetCheck(check), name, undo);
}

protected	bool		SetFilter(string check)
{	CheckBox   button = GetCheck(check);
	// True only when the box exists and is not in the indeterminate state.
	return	!(button == null ||
		  button.CheckState == CheckState.Indeterminate);
}

protected	bool		AddFilterCheck(LineItem lineItem)
{
	// Returns false for a missing or empty item so that the caller skips its value; otherwise
	// true.
	if (lineItem == null || lineItem.IsEmpty)
		return	false;

	CheckBox checkBox = lineItem.checkBox;
	// The embedded box adds its own name as a check-only entry when it is checked and two-state,
	// and only once, which guards against a duplicate key.
	if (Common.GetChecked(checkBox) && !checkBox.ThreeState && !filters.Contains(checkBox.Name))
		AddFilterCheck(checkBox.Name);
	return true;
}

protected	void		AddFilterCheck(CheckBox checkBox, string name)
{
	if (Common.GetChecked(checkBox))
		AddFilterCheck(name);
}

////////
//	"name" если Checked, "undo" если Unchecked
//
protected	void		AddFilterCheck(CheckBox checkBox, string name,
						string undo)
{	if (checkBox != null)
	{	CheckState state = checkBox.CheckState;
	// Indeterminate matches neither branch and adds nothing.
	if (state == CheckState.Checked)
		AddFilterCheck(name);
	if (state == CheckState.Unchecked)
		AddFilterCheck(undo);
	}
}

////////////
//	Вставка текстового заполнения
//
protected	void		AddFilterValue(DateItem dateItem, string name)
{
	if (DateItem.DateIsSet(dateItem))
		AddFilter(name, dateItem.Date);
}

protected	void		AddFilterValue(InputItem textItem, string name)
{
	if (AddFilterCheck(textItem))
		AddFilter(name, textItem.Text);
}

protected	void		AddFilterValue(ComboItem listItem, string name)
{
	if (AddFilterCheck(listItem))
		AddFilter(name, listItem.Value);
}
protected	void		AddFilterValue(CheckItem listItem, string name)
{
	if (AddFilterCheck(listItem))
		AddFilter(name, listItem.Value);
}

protected	void		AddFilterValue(CheckItem listItem, string name,
					       string plus)
{
	if (AddFilterCheck(listItem))
	{	if (listItem.Value != 0)
			AddFilter(name, listItem.Value);
		// The second value goes under a separate key, e.g. "Countriez" or "Diskz", and each value
		// is skipped when it is 0.
		if (listItem.VNext != 0)
			AddFilter(plus, listItem.VNext);
}	}

////////////////
//	Установка содержимого чекбокса
//
protected	void		SetCheckVisible(CheckBox checkBox, bool state)
{	if (checkBox != null)
	{
		// UseMnemonic mirrors Visible and is what CorrectNextChecks reads; the box is cleared on
		// every change of visibility.
		checkBox.UseMnemonic = checkBox.Visible = state;
		Common.ClearCheck(checkBox);
	// Only boxes placed directly in parent shift the boxes after them.
	if (checkBox.Parent == parent)
		CorrectNextChecks(checkBox);
}	}

////////////////
//	Корректировка положения
//	следующих чек-боксов, при изменении подписи
//
protected	void		CorrectNextChecks(CheckBox checkBox)
{	Control.ControlCollection controls = parent.Controls;
int  last = controls.Count - 1;
// Search starts after this box and skips other controls up to the next CheckBox in
// parent.Controls.
int curr  = controls.IndexOf(checkBox) + 1;
	while (curr <= last && !(controls[curr] is CheckBox))
		curr++;

	if (curr <= last)
	{
	CheckBox inCheck = (CheckBox)controls[curr];
		// The next box goes 2 px below a shown box, or onto the top of a hidden one so that it
		// takes its place; the recursion then moves the rest of the chain.
		inCheck.Top = checkBox.UseMnemonic?
		checkBox.Bottom + 2: checkBox.Top;
		CorrectNextChecks(inCheck);
}	}


/////////////////////////////////////////////////////////////////////////////////////////
//	Рисование фона панели
//
protected override void OnPaintBackground(PaintEventArgs ea)
{	AppConfig.PaintBack(ea, ClientRectangle,
		AppConfig.GetWColor(AppConfig.FormColor, false),
		AppConfig.FormColor, LinearGradientMode.ForwardDiagonal, true,
		"MainF", false);
		// The fore color is applied after the gradient is painted.
		AppConfig.SetForeColor(this);
}
}
////////////////////////////////////////////////////////////////////////////////////////////////////////

////////////////////////////////////////////////////////////////////////////////////////////////////
//
// Фильтры фильмов, целых и любительских
//
////////////////////////////////////////////////////////////////////////////////////////////////////////
internal class FilmsFilter: ShowList
{
	private	ShownItem		filterYear, filterRate, filterWord;
	/// <summary>
	/// Invoked when the label of the word item is clicked.
	/// </summary>
	public	StateCallback		GetWords;

	/// <summary>
	/// These properties read and set the embedded check boxes of the word, from-date and rating
	/// items; filterFDate exists only when FromDateFilms is on.
	/// </summary>
	public	bool			WWords {
	get {	return LineItem.GetChecked (filterWord); }
	set {	LineItem.SetChecked(filterWord, value);	 }}
	public	bool			PDates {
	get {	return LineItem.GetChecked (filterFDate);}
	set {	LineItem.SetChecked(filterFDate, value); }}

	public	bool			Second {
	get {	return LineItem.GetChecked (filterRate); }
	set {	LineItem.SetChecked(filterRate, value);  }}
	public	int			Genre {
	get {	return filterGenre.Value;		 }}


	/// <summary>
	/// Both seen boxes are shown or hidden together.
	/// </summary>
	public	bool			ShowIsSeen {
	set {	SetCheckVisible("IsSeen",value);
		SetCheckVisible("BeSeen",value);
	}}
	/// <summary>
	/// Picks which seen box to rename and passes it the name of the other one.
	/// </summary>
	public	void			SetForSeen (bool toSee)
	{	string byName, byUndo;
		if (toSee)
		{	byName = "IsSeen";
			byUndo = "BeSeen";
		}
		else {
			byName = "BeSeen";
			byUndo = "IsSeen";
		}
	Control use = GetCheck(byName);
		Strings.ChangeName(use, byUndo);
	}

#region +++ Фильтры +++
/// <summary>
/// Built by field initializers, so they already exist when the base constructor calls
/// SetupControls.
/// </summary>
private	ComboItem			filterGenre	=
	ShowList.CreateComboItem("Genre",	"Genres",	"RMode");
private	CheckItem			filterMulti	=
	ShowList.CreateCheckItem("Genres",	"Genres",	"RMods");

private	ComboItem			filterTakes	=
	ShowList.CreateComboItem("Country",	"Countries",	"RPays");
private	CheckItem			filterParts	=
	ShowList.CreateCheckItem("Countries",	"Countries",	"RPays");

private	CheckItem			filterFTags	=
	ShowList.CreateCheckItem("Tags",	"Tags",		"RTags");
#endregion

/////////////
//	Конструктор
//
public FilmsFilter (): base("Films")	{	}


////////////////////////////////////////////////
//	Установка контролей видимыми, если надо >
//
protected override void SetupControls	()
{
// Counts the filter rows enabled in the settings; multi-row lists count as 2.
int  need = 0;

	if (AppSettings.FromDateFilms)
		SetupDateControls("PDate");

	filterLists	= ShowList.CreateComboItem("List"	, "FilmLists"	 , "RList");
CheckItem	genres=
		filterMulti;
CheckItem	countries=
		filterParts;
CheckItem	flagList=
		filterFlags	= ShowList.CreateCheckItem("Flags"	, "FilmFlags"	 , "RFlag");
ShownItem	wordsSub=
		filterWord	= new ShownItem("FWord");
		wordsSub.AddCheckBox("WWord");
		wordsSub.CheckedChanged += new StateCallback(AutoCompleteWords);
		wordsSub.LabelCommand	+= new StateCallback(Words_Clicked);
		// Line layout and label width are changed only around the creation of the year and rating
		// items and switched off again before later items.
		LineItem.LineLayout = true;
		LineItem.LabelWidth = 50;
		filterYear	= new ShownItem("FYear");
		LineItem.LabelWidth = Program.LargeFonts? 80: 75;
ShownItem	ratedSub=
		filterRate	= new ShownItem("FRating");
		ratedSub.AddCheckBox("URate");
		LineItem.LineLayout = false;
	if (AppSettings.WordsForFilms)			need++;
	if (AppSettings.FilmsWithYear)			need++;
	if (AppSettings.FilmsAreRated)			need++;
	if (AppSettings.GenresInFilms)			need++;
	if (AppSettings.SeveralGenres)			need += 2;
	if (AppSettings.FilmsInCountry)			need++;
	if (AppSettings.FilmsCountries)			need += 2;
	if (AppSettings.ShowFilmsLists)			need++;
	if (AppSettings.WithFlagsFilms)			need += 2;
bool isFilmTags	= AppSettings.WithFilmsTags &&
		  AppSettings.ShowFilmsTags;
	if (           isFilmTags)			need += 2;

	SetFont	(flagList);
	SetFont	(genres);
	SetFont (countries);
		// More than four rows shrink the lists to 4 visible lines, otherwise 6; e.g. SeveralGenres
		// plus WithFlagsFilms gives 4 and thus 6 lines, and adding FilmsWithYear gives 5 and thus
		// 4 lines.
		need = need > 4? 4: 6;
	// The flag list always shows 4 lines.
	flagList.VisibleCount = 4;
	genres.VisibleCount = need;
	countries.VisibleCount = need;

	SetFont (filterFTags);
	filterFTags.VisibleCount = need;

	// The order of these calls is the order of the items from top to bottom.
	if (AppSettings.ShowFilmsLists)		AddNextControl (filterLists);
	if (AppSettings.GenresInFilms)		AddNextControl (filterGenre);
	if (AppSettings.FilmsInCountry)		AddNextControl (filterTakes);

	if (AppSettings.SeveralGenres)		AddNextControl (genres);
	if (          isFilmTags)		AddNextControl (filterFTags);
	if (AppSettings.FilmsCountries)		AddNextControl (countries);

	if (AppSettings.WithFlagsFilms)		AddNextControl (flagList);
	if (AppSettings.WordsForFilms)		AddNextControl (wordsSub);

	if (AppSettings.FilmsWithYear)
		AddNextControl (filterYear);

	if (AppSettings.FilmsAreRated)
		AddNextControl (ratedSub);

	// Check boxes go below all items; SyncItem is the only two-state one.
	CreateCheckBox("SyncItem");
	CreateTriState("SyncTL");
	CreateTriState("HasAny");
	CreateTriState("HasAward");
	CreateTriState("UniqueID");
	CreateTriState("Exists");
	CreateTriState("IsSeen" );
	CreateTriState("WithFlag");
	SetImportExportCheck();
}

public void AutoCompleteWords(object state)
{	string setAPart = state as string;
	// A string is used as the completion text itself; otherwise the found words for the current
	// WWords state are used.
	filterWord.AutoComplete(setAPart == null?
		(object) MainForm.GetFoundWords(WWords).Words: setAPart);
}
void Words_Clicked (object state)
{	Common.Callback(GetWords, state);
}


/// <summary>
/// The film values are added first, then the base adds the shared values and raises FilterClick.
/// </summary>
public override void FilterItems()
{
	AddFilterValue(filterYear, "Year");
	AddFilterValue(filterWord, "Words");
	AddFilterValue(filterRate, "Rate");
	// From-date checked adds a check-only "PDate" entry.
	if (PDates) AddFilterCheck(	   "PDate");

	AddFilterValue(filterTakes, "Country");
	AddFilterValue(filterParts, "Countries", "Countriez");
	AddFilterValue(filterGenre, "Genre");
	AddFilterValue(filterMulti, "Genres");
	AddFilterValue(filterFTags, "FTags");

	// Both seen boxes map to the same pair of filter names.
	AddFilterCheck("IsSeen", "IsSeen", "UnSeen");
	AddFilterCheck("BeSeen", "IsSeen", "UnSeen");
	base.FilterItems();
}
}
////////////////////////////////////////////////////////////////////////////////////////////////////////
//
// Фильтры видеокассет и дисков
//
////////////////////////////////////////////////////////////////////////////////////////////////////////
internal abstract class CFilmFilter: ShowList
{
protected CFilmFilter (string name): base(name)	{	}

////////////////////////////////////////////////
//	Установка контролей видимыми, если надо >
//
protected	 override		void	SetupControls()
{
	// SyncItem is created only if no control of that name exists yet.
	if (GetCheck("SyncItem") == null)
		CreateCheckBox("SyncItem");
}
}


////////////////////////////////////////////////////////////////////////////////////////////////////////
//
// Фильтры видеокассет и дисков
//
////////////////////////////////////////////////////////////////////////////////////////////////////////
internal class VideoFilter: CFilmFilter
{	public	bool			ShowVideo3D {
	// A null box, when no codec or sound item exists, is ignored.
	set {	SetCheckVisible(checkVideo3D,		value); }}

	/// <summary>
	/// Reads and sets the embedded "Volumes" box of the disk-type line.
	/// </summary>
	public	bool			ShowVolumes {
	get {	return LineItem.GetChecked
					(filterDTypes);		}
	set {	LineItem.SetChecked
		(filterDTypes, value);			}}

#region +++ Фильтры +++
/// <summary>
/// Field initializers, ready before SetupControls runs.
/// </summary>
private	ComboItem			filterVCodec	=
	new ComboItem("VideoCodec", "VideoCodecs");
private	ComboItem			filterACodec	=
	new ComboItem("AudioCodec", "AudioCodecs");
private	ComboItem			filterTSound	=
	new ComboItem("Translated", "SoundTypes");
private	CheckItem			filterCodecs;
private	CheckItem			filterDTypes;
	    NamedBox			checkVideo3D;
#endregion

///////////////
//	Конструктор
//
public VideoFilter(): base("Video")
{
}



////////////////////////////////////////////////
//	Установка контролей видимыми, если надо >
//
protected override void SetupControls()
{	int  need = 0;
	// Video dates get no embedded check box.
	if (AppSettings.FromDateVideo)
		SetupDateControls(null);

	filterCodecs	= new CheckItem("VideoCodec", "VideoCodecs");
	filterLists	= ShowList.CreateComboItem("List"	, "VideoLists"	 , "RList");
CheckItem lineItem;
	filterFlags = lineItem=
	ShowList.CreateCheckItem("Flags", "VideoFlags", "RFlag");
	// The table follows the saved ShowVolumes setting, and the embedded box is named "Volumes".
	filterDTypes= 
	ShowList.CreateCheckItem("DiskTypes", AppSettings.ShowVolumes ?
				  "Volumes": "DiskTypes", "Volumes");
	if (AppSettings.ShowVideoList)	need++;
	if (AppSettings.SetVideoCodec)	need++;
	if (AppSettings.ForAudioCodec)	need++;
	if (AppSettings.WithSoundType)	need++;
	if (AppSettings.InVideoCodecs)	need += 2;
	if (AppSettings.WithFlagsVideo)	need += 2;

	SetFont (lineItem);
	SetFont (filterCodecs);
CheckItem lineType;
	SetFont (lineType = filterDTypes);
LineItem which;
		// The same rule as for films: more than four rows give 4 visible lines, otherwise 6.
		need = need > 4? 4: 6;
	lineItem.VisibleCount = 4;
	filterCodecs.VisibleCount = need;
	lineType.VisibleCount = need;

	// The three-state 3D box goes onto the first enabled item: video codec, then audio codec, then
	// sound type, then the codec list.
	which = AppSettings.  SetVideoCodec? filterVCodec:
		AppSettings.  ForAudioCodec? filterACodec:
		AppSettings.    WithSoundType? (LineItem) filterTSound:
		AppSettings.    InVideoCodecs? filterCodecs: null;
	if (which != null)
		(checkVideo3D = which.AddCheckBox
			("Video2D")).ThreeState= true;

	if (AppSettings.ShowVideoList)		AddNextControl (filterLists);
	if (AppSettings.  SetVideoCodec)	AddNextControl (filterVCodec);
	if (AppSettings.  ForAudioCodec)	AddNextControl (filterACodec);
	if (AppSettings.    WithSoundType)	AddNextControl (filterTSound);
	if (AppSettings.    InVideoCodecs)	AddNextControl (filterCodecs);

	// The disk-type line is always placed, whatever the settings.
	AddNextControl(filterDTypes);
	if (AppSettings.   WithFlagsVideo)	AddNextControl (lineItem);

	filterDTypes. CheckedChanged += new StateCallback
				(DTypes_CheckedChanged);
	// SyncTL is created before base.SetupControls, which then adds SyncItem below it.
	CreateTriState("SyncTL");
	base.SetupControls();
	CreateTriState("Exists");
	CreateTriState("HasAny");
	CreateTriState("WithFlag");
}

/// <summary>
/// A plain reset also clears the 3D box, which sits inside a line item and has no 'R' name; a Shift
/// reset leaves it alone.
/// </summary>
protected	override void ResetItems()
{
	if (!Common.IsShift)
		Common.ClearCheck(checkVideo3D);
	base.ResetItems();
}


////////////
//	Проверка состояния
//	Установить фильтр по умолчанию
//
public override void FilterItems()
{
	AddFilterValue(filterCodecs, "VideoCodecs");
	AddFilterValue(filterVCodec, "VideoCodec");
	AddFilterValue(filterACodec, "AudioCodec");
	AddFilterValue(filterTSound, "Translated");
	// Checked adds "Video3D", unchecked adds "Video2D", and indeterminate adds nothing.
	AddFilterCheck(checkVideo3D, "Video3D", "Video2D");
	AddFilterValue(filterDTypes, "Disks" , "Diskz" );

	base.FilterItems();
}
private	void	DTypes_CheckedChanged(object sender)
{
	 // Stores the box state in AppSettings.ShowVolumes and switches the table of the line to
	 // match.
	 filterDTypes.TableName = (
	AppSettings. ShowVolumes = ShowVolumes)? "Volumes":
			       	 	   	 "DiskTypes";
}
}
