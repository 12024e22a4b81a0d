using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;

/// <summary>
/// Common options and buttons for layout form
/// </summary>
internal abstract class LayoutForm: HolderForm
{
	protected UserControl items;
	protected bool changeHeight;
	protected LineControl buttons;
	internal string clickedButton;
	protected int itemTop;
	protected int itemBottom;
	protected int itemsStep;
	protected CheckBox nextCheck; // right of selected left check box
	protected string[] leftChecks;
	protected Keys checkKey, checkNew; // keys for accelerators
	public bool ShowCheck { set { buttons.ShowCheck = value; } }
	protected int LeftZoneWidth { set { buttons.LeftZoneWidth = value; } }
	public bool IsChecked { get { return buttons.Checked; } set { buttons.Checked = value; } }
	private ArrayList leftButtons = new ArrayList();
	protected ListDictionary listKeys = new ListDictionary(); // key code from button name, after Ctrl and/or Alt

	///<summary>
	///<para>Sets properties of the form, creates buttons</para>
	///<para>Устанавливает свойства формы, создает кнопки</para>
	///</summary>
	protected LayoutForm(string name, string buttonsName, string[] buttonNames, string[] checkNames)
	{
		// Must be set before LineControl is built below, which takes the check names.
		leftChecks = checkNames;
		// Runs before any control exists, so overrides can prepare fields that CreateControls then
		// uses.
		BeforeCreation();
		KeyPreview = true;
		buttons = new LineControl(buttonsName, buttonNames, leftChecks);
		buttons.ButtonClicked += new NamedCallback(Button_Clicked);
		buttons.CheckChanged += new NamedCallback(Check_Changed);
		items = new UserControl();
		items.Parent = baseControl;
		buttons.Parent = baseControl;
		items.Dock = DockStyle.Fill;
		itemTop = 4;
		itemsStep = baseSize;
		itemBottom = items.Height;
		Name = items.Name = baseControl.Name = name;
		// Called from the base constructor, so derived field initializers have run but derived
		// constructor bodies have not.
		CreateControls();
	}

	/// <summary>
	/// Visual Control item. The Menu and Statusbar are exception.
	/// </summary>
	protected virtual void CreateControls()
	{
	}

	///<summary>
	///<para>Applies small width for labels and any radio box groups</para>
	///<para>Использует отпроченную ширину названий и групп "радио"</para>
	///</summary>
	protected static void NotLineLayout()
	{
		LineItem.LineLayout = false;
	}

	///<summary>
	///<para>Applies long width for labels and narrow columns for radio box groups</para>
	///<para>Использует расширенную ширину названий и групп "радио"</para>
	///</summary>
	protected static void ForLineLayout()
	{
		LineItem.LineLayout = true;
	}

	///<summary>
	///<para>Sets and selects the left zone width based on "LargeFonts" option</para>
	///<para>Устанавливает и выделяет ширину левой зоны в зависимости от опции "LargeFonts"</para>
	///</summary>
	/// <param name="width">width for regular screen</param>
	/// <param name="plus">increment for large screen</param>
	protected void SetInLeftZone(int width, int plus)
	{
		LeftZoneWidth = Program.LargeFonts ? width + plus : width;
	}

	///<summary>
	///<para>Behaves like ForLineLayout, and in conjunction with SetInLeftZone. Sets and selects the left zone width.</para>
	///<para>Выполняет также, как ForLineLayout, и совместно с SetInLeftZone. Устанавливает и выделяет ширину левой зоны.</para>
	///</summary>
	/// <param name="width">width for regular screen</param>
	/// <param name="plus">increment for large screen</param>
	/// <param name="left">call SetInLeftZone</param>
	protected void SetLineLayout(int width, int plus, bool left = true)
	{
		ForLineLayout();
		if (left)
			SetInLeftZone(width, plus);
		LineItem.LabelWidth = Program.LargeFonts ? width + plus : width;
	}

	/// <summary>
	/// Begins to work with new control for the line items.
	/// Usually means setting of the new page in options dialog
	/// </summary>
	/// <param name="control">Page itself</param>
	protected void StartIn(UserControl control)
	{
		itemTop = 0;
		items = control; // something else instead default
		itemBottom = items.Height;
	}

	/// <summary>
	/// Resets size of a control to fit in available space
	/// </summary>
	/// <param name="control">The control itself</param>
	protected void LetToBottom(Control control)
	{
		// Stretches the control down to the current bottom limit set by AddLastItem calls.
		control.Height = itemBottom - control.Top;
	}

	/// <summary>
	/// Sets some properties for a control after its creating
	/// </summary>
	/// <param name="control">Control to configure</param>
	protected void SetLineItem(Control control)
	{
		if (focused == null)
			focused = control;
		control.Parent = items;
		control.Width = items.Width;
		// Step of 5 leaves room between tab stops, such as the browse button that takes TabIndex +
		// 1.
		control.TabIndex = items.Controls.Count * 5;
		control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
	}

	/// <summary>
	/// Sets control to last line of a column
	/// </summary>
	/// <param name="control">A control to add</param>
	protected void AddLastItem(Control control)
	{
		SetLineItem(control);
		control.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
		// Items placed from the bottom move itemBottom up, so later fill items stop above them.
		control.Top = itemBottom - control.Height; // last line or more
		itemBottom = control.Top - itemsStep;
	}

	/// <summary>
	/// Adds control to next line of a column
	/// </summary>
	/// <param name="control">A control to add</param>
	protected void AddLineItem(Control control)
	{
		SetLineItem(control);
		control.Top = itemTop;
		itemTop += control.Height + itemsStep;
	}

	/// <summary>
	/// Adds control to next line of a column and resizes it to take all available space in column
	/// </summary>
	/// <param name="control">A control to add</param>
	protected void AddFillItem(Control control)
	{
		// Order matters: the control must be placed before its height is stretched to itemBottom.
		AddLineItem(control);
		SetToBottom(control);
		LetToBottom(control);
	}

	/// <summary>
	/// Creates an item with label and text input control on the right side and adds it to next line of a column
	/// </summary>
	/// <param name="name">Data name. Will be used also as name for the label</param>
	/// <returns>A control to access its value. Also added</returns>
	protected InputItem AddTextItem(string name)
	{
		InputItem item = new InputItem(name);
		AddLineItem(item);
		return item;
	}

	/// <summary>
	/// Sets control to move with bottom border of a form
	/// </summary>
	/// <param name="control">Control to move</param>
	protected static void SetToBottom(Control control)
	{
		control.Anchor |= AnchorStyles.Bottom;
	}

	/// <summary>
	/// Sets ClientSize of form in depending on size of last control on a panel
	/// </summary>
	/// <param name="width">Width of the form's client space</param>
	/// <param name="last">Last control of a panel</param>
	protected void SetClientSize(int width, Control last)
	{
		SetClientSize(width, last.Bottom);
	}

	/// <summary>
	/// Sets ClientSize of form in height containing all of panel
	/// </summary>
	/// <param name="width">Width of the form's client space</param>
	/// <param name="bottom">Bottom of a panel</param>
	protected void SetClientSize(int width, int bottom)
	{
		SetClientSize(width, bottom, 0);
	}

	/// <summary>
	/// Sets ClientSize of form by predefined common values
	/// </summary>
	/// <param name="width">Width of the form's client space</param>
	protected void SetClientSize(int width)
	{
		// Subtracts the step added after the last line, so no trailing gap is counted.
		SetClientSize(width, itemTop - itemsStep);
	}

	/// <summary>
	/// Sets ClientSize of form
	/// </summary>
	/// <param name="width">Width of the form's client space</param>
	/// <param name="bottom">Bottom of a panel</param>
	/// <param name="plus">Extra-height of the client space</param>
	protected void SetClientSize(int width, int bottom, int plus)
	{
		// Client height adds the button row, twoSizes and 3 pixels of margin to the content
		// bottom.
		ClientSize = new Size(width, bottom + buttons.Height + twoSizes + 3 + plus);
	}

	/// <summary>
	/// Adds a check box to lower part of the form to the right side
	/// </summary>
	/// <param name="name">Check box key and text</param>
	protected void AddCheckBox(string name)
	{ 
		buttons.AddCheckBox(name);
	}

	/// <summary>
	/// Adds a button to lower part of the form to the right side
	/// </summary>
	/// <param name="name">Button key and text</param>
	/// <returns>Button itself</returns>
	protected Button AddButton(string name)
	{ 
		return buttons.AddButton(name);
	}

	/// <summary>
	/// Gets state of check box from the form
	/// </summary>
	/// <param name="name">Check box's key and text</param>
	public bool GetChecked(string name)
	{
		return buttons.GetChecked(name);
	}

	/// <summary>
	/// Sets state of check box for the form
	/// </summary>
	/// <param name="name">Check box's key and text</param>
	/// <param name="value">Check value</param>
	public void SetChecked(string name, bool value)
	{ 
		buttons.SetChecked(name, value);
	}

	/// <summary>
	/// Adds a button to the form
	/// </summary>
	/// <param name="name">Button key and text</param>
	/// <param name="keyCode">Value to process after Ctrl and/or Alt only is pressed</param>
	/// <returns>Button itself</returns>
	protected Button AddButton(string name, Keys keyCode)
	{ 
		// Ctrl plus this key clicks the button by name in ProcessKey.
		listKeys[name] = keyCode;
		return AddButton(name);
	}

	/// <summary>
	/// Gets a button from the form
	/// </summary>
	/// <param name="name">Button's key and text</param>
	/// <returns>Button itself</returns>
	protected Button GetButton(string name)
	{ // also from left buttons
		Button result = buttons.GetButton(name);
		if (result != null)
			return result;
		foreach (Button button in leftButtons)
			if (button.Name == name)
				return button;
		return null;
	}

	/// <summary>
	/// Performs for a button controll
	/// </summary>
	/// <param name="name">Button's key and text</param>
	protected void PerformClick(string name)
	{ 
		Button button = GetButton(name);
		if (button != null)
			button.PerformClick();
	}

	/// <summary>
	/// Handles a check box action by user. Dummy.
	/// </summary>
	/// <param name="name">A check box key and text</param>
	protected virtual void Check_Changed(string name)
	{
	}

	/// <summary>
	/// Handles a button action by user
	/// </summary>
	/// <param name="name">Button's key and text</param>
	protected virtual void Button_Clicked(string name)
	{
		clickedButton = name;
	}

	/// <summary>
	/// Adds a button to the form to upper left corner
	/// </summary>
	/// <param name="name">Button key and text</param>
	/// <param name="keyCode">Value to process after Ctrl and/or Alt only is pressed</param>
	/// <returns>Button itself</returns>
	protected Button AddLeftButton(string name, Keys keyCode)
	{
		UserControl control = baseControl;
		ArrayList list = leftButtons;
		Button button = new ButtonUp(name); // left button
		button.Parent = control;
		button.Width = AppConfig.MaxButtonWidth;
		button.Top = control.Height - button.Height;
		button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		button.Click += buttons.Button_Clicked;
		// Left buttons keep the lowest child indexes, in the order they were added.
		control.Controls.SetChildIndex(button, list.Count);
		list.Add(button);
		if (keyCode != Keys.None) 
			listKeys[name] = keyCode;
		return button;
	}

	/// <summary>
	/// Sets size and positions of buttons for the form
	/// </summary>
	protected virtual void LayoutControls()
	{
		int leftButtons = this.leftButtons.Count;
		if (leftButtons != 0)
		{ // center buttons inside left zone
			int step = baseSize / 2;
			// For example, a 230 zone, baseSize 20 and 3 buttons: step 10, width (230-20-20)/3 =
			// 63, capped by MaxButtonWidth.
			int buttonWidth = (buttons.LeftZoneWidth - baseSize - step * (leftButtons - 1)) / leftButtons;
			if (buttonWidth > AppConfig.MaxButtonWidth)
				buttonWidth = AppConfig.MaxButtonWidth;
			for (int ind = 0; ind < leftButtons; ind++)
			{
				Button button = (Button)(this.leftButtons[ind]);
				button.Width = buttonWidth;
				button.Left = (buttonWidth + step) * ind;
			}
		}
	}

	/// <summary>
	/// Changes the elements' placement after changing the form's size
	/// </summary>
	protected override void OnSizeChanged(EventArgs ea)
	{
		base.OnSizeChanged(ea);
		LayoutControls();
	}

	/// <summary>
	/// Adds special processing for the key down handling
	/// </summary>
	/// <param name="ea">Keys that are pressed</param>
	protected override void OnKeyDown(KeyEventArgs ea)
	{
		if (ea.Control || ea.Alt)
		{
			// Ctrl+Enter or Alt+Enter accepts even when a multiline box would take a plain Enter.
			if (ea.KeyCode == Keys.Return && AcceptButton != null)
			{
				ea.Handled = true;
				AcceptButton.PerformClick();
			}
		}
		base.OnKeyDown(ea);
	}

	/// <summary>
	/// Handles Alt and one more key by children form here
	/// </summary>
	/// <param name="keyCode">One key to press in addition to Alt</param>
	/// <returns>Whether this key is present in list for child</returns>
	protected virtual bool WithAltKey(Keys keyCode)
	{
		return false;
	}

	/// <summary>
	/// Handles the key down action. Private modifier is not allowed.
	/// </summary>
	/// <param name="keyCode">The key pressed</param>
	protected override bool ProcessKey(Keys keyCode)
	{
		if (isAlt)
		{
			LineControl buttons = this.buttons;
			if (keyCode == checkKey)
			{ // next check box
				buttons.LetChecked();
				return true;
			}
			if (keyCode == checkNew)
			{ // looking for check box
				string[] checks = leftChecks;
				CheckBox check;
				if (nextCheck == null)
					check = Common.ItemsCount(checks) <= 1 ? null : buttons.GetCheck(checks[1]);
				else
					check = nextCheck;
				Common.LetChecked(check);
				return true;
			}
			if (WithAltKey(keyCode))
				return true;
		}
		// Ctrl alone, without Alt, searches the key list; the first match wins.
		if (!hasAlt && hasControl)
		{ // order does not matter
			IDictionaryEnumerator iterator = listKeys.GetEnumerator();
			while (iterator.MoveNext())
				if ((Keys)(iterator.Value) == keyCode)
				{
					PerformClick((string)(iterator.Key));
					return true;
				}
		}
		return base.ProcessKey(keyCode);
	}

	/// <summary>
	/// Called just after call by constructor of base object
	/// </summary>
	protected virtual void BeforeCreation()
	{
	}

	/// <summary>
	/// Interface to work with data
	/// </summary>
	protected static VideoDatabase database = Database.VDatabase;
}

/// <summary>
/// Some options for form with OK and Cancel buttons. Appear by Esc and language change.
/// </summary>
internal abstract class OKCancelForm: LayoutForm
{
	protected Control control; // wrong control
	private string language; // language
	protected Control nearNext, nearLeft; // next and previous controls for browsing button

	/// <summary>
	/// Sets message box buttons. Useful for simple forms.
	/// </summary>
	/// <param name="name">Key name</param>
	protected OKCancelForm(string name): this(name, null)
	{
	}

	/// <summary>
	/// Sets message box buttons. Useful for simple forms.
	/// </summary>
	/// <param name="name">Key name</param>
	/// <param name="checkNames">Left check boxes</param>
    protected OKCancelForm(string name, string[] checkNames): base(name, null, Common.GetArray("OK", "Cancel"), checkNames)
	{
        // Height limits are set only when a derived form asks for it through changeHeight; 0
        // otherwise.
        int height = changeHeight ? (Program.LargeFonts ? 140 : 133) : 0;
		SetMinSize(101, height);
        SetMaxSize(202, height);
		// Derived forms may have set their own buttons in CreateControls, which already ran.
		if (AcceptButton == null)
			AcceptButton = GetButton("OK");
		if (CancelButton == null)
			CancelButton = GetButton("Cancel");
		// Mono closes a modal form as soon as a button hands it a result, before ProceedOK may
		// refuse it: the OK button hands none, Button_Clicked sets the result. (GetInfoForm has
		// removed its OK button.)
		Button okButton = GetButton("OK");
		if (okButton != null)
			okButton.DialogResult = DialogResult.None;
		language = Strings.Language;
		// Escape does not close the form unless a derived form turns it on.
		closeOnEscape = false; // explicitly at first
	}

	/// <summary>
	/// Remove OK button from form's buttons. Cancel button becomes an accept button
	/// </summary>
	protected void RemoveOKButton()
	{
		AcceptButton = CancelButton;
		buttons.Controls.RemoveByKey("OK");
	}

	/// <summary>
	/// Whether last button was selected by user
	/// </summary>
	public bool OkPressed
	{ 
		get
		{
			string button = clickedButton;
			// A form whose accept button was remapped, as by RemoveOKButton, counts that button as
			// OK.
			return button == "OK" || button == ((Button)AcceptButton).Name; 
		}
	}

	/// <summary>
	/// Handles a button action by user. Closes window here when true is returned.
	/// </summary>
	/// <param name="name">Button's key and text</param>
	protected override void Button_Clicked(string name)
	{
		if (name == null)
			return;
        control = null;
        isControl = Common.IsControl;
        isShift = Common.IsShift;
        // Modifier states are captured before ProceedOK or ProceedCancel can show a message box
        // that changes them.
        isNone = Common.IsNone; // so before possible message box
        base.Button_Clicked(name);
		DialogResult result = DialogResult.None;
		if (Common.InTheNames(name, "Cancel", "Exit", "Close", ((Button)CancelButton).Name))
		{
			if (ProceedCancel())
				result = DialogResult.Cancel;
		}
		else
		{
			if (ProceedOK())
				result = DialogResult.OK;
		}
		// DialogResult None keeps the dialog open; modal dialogs close by setting the result,
		// modeless ones by CloseForm.
		DialogResult = result;
		if (result != DialogResult.None && !Modal)
			CloseForm(this);
	}

	/// <summary>
	/// Confirms clicked Cancel/Exit/Close button. Dummy.
	/// </summary>
	/// <returns>Whether to accept</returns>
	protected virtual bool ProceedCancel()
	{
		return true;
	}

	/// <summary>
	/// Confirms clicked OK button
	/// </summary>
	/// <returns>Whether to accept</returns>
	protected virtual bool ProceedOK()
	{
		// A derived check sets control to the invalid field; it gets focus and OK is refused.
		if (control != null)
		{
			SelectControl(control);
			return false;
		}
        return true;
	}

	/// <summary>
	/// Sets form data and activities
	/// </summary>
	/// <param name="ea">Flags of show and hide action</param>
	protected override void OnVisibleChanged(EventArgs ea)
	{
		base.OnVisibleChanged(ea);
		if (Visible)
		{
            // InSetItems stays set while data loads so change handlers can skip the programmatic
            // updates.
            LineItem.InSetItems = true;
            InitializeData();
            // discovering delay for setting of controls gotfocus event handler
	        InTime.SetToCall(new EventCallback(ReturnFocus), 200, true);
            LineItem.InSetItems = false;
		}
	}

    /// <summary>
    /// Initializes apply language and focus. Also - form's data.
    /// </summary>
    protected virtual void InitializeData()
    {
        ApplyLanguage(); 
        ReturnFocus();
        Activate();
    }

	/// <summary>
	/// Whether current was changed after previous call
	/// </summary>
	protected bool LanguageChanged
	{ 
		get
		{
			// Reading this property also stores the current language, so a second read returns
			// false.
			string currentName = Strings.Language;
			string formerName = language;
			language = currentName;
			return formerName != currentName;
		}
	}

    /// <summary>
    /// Applies matching the visual item placement after restoring language
    /// </summary>
    public virtual void ApplyLanguage()
    {
        Control left = nearLeft;
        if (left != null)
            LineItem.ForNearItem(nearNext, left);
    }

    /// <summary>
    /// Sets how a file or a folder can be browsed
    /// </summary>
    /// <param name="nearLeft">The open to the left</param>
	protected void SetBrowseButton(Control nearLeft)
	{
		nearNext = LineItem.SetNearItem("Browse", this.nearLeft = nearLeft, new EventHandler(Browse_Click));
		// The browse button follows its field in tab order.
		nearNext.TabIndex = nearLeft.TabIndex + 1;
	}

	/// <summary>
	/// Handles the browse button click
	/// </summary>
	private void Browse_Click(Object sender, EventArgs ea)
	{
        OnBrowseClick();
	}

    /// <summary>
    /// Browse dirctory or file. Dummy.
    /// </summary>
    protected virtual void OnBrowseClick()
    {
    }
}

///<summary>
///<para>Represents a dialog for base directories</para>
///<para>Диалог для исходных папок и плееров</para>
///</summary>
internal class BaseOptions: OKCancelForm
{
	private bool inSetItems;
	private FolderItem playingIn;
	private FolderItem playsFrom;
	private FolderItem coverFrom;
	private ProgramItem dvdPlayer, defPlayer, anyPlayer;
	private InputItem dvdParams, defParams, anyParams;

	///<summary>
	///<para>Creates the form's visual part</para>
	///<para>Создаёт видимую часть формы</para>
	///</summary>
	public BaseOptions(): base("QuickIn", Common.GetArray("BlackMode", "Chameleon"))
	{
		checkKey = Keys.U;
		checkNew = Keys.E;
		// Renamed after construction; the name is compared elsewhere.
		baseControl.Name = "Common"; // used to compare
		ChangeView();
	}

	///<summary>
	///<para>Creates the form's controls when called first time.</para>
	///<para>Создаёт элементы управления при первом вызове.</para>
	///</summary>
	protected override void CreateControls()
	{
		SetLineLayout(120, 20, false);
		bool large = Program.LargeFonts;
		LeftZoneWidth = large ? 240 : 230;
		AddLineItem(playingIn = new FolderItem("PlayingIn"));
		AddLineItem(playsFrom = new FolderItem("PlaysFrom"));
		AddLineItem(coverFrom = new FolderItem("CoverFrom"));
		// Player and parameter rows share the same lines; ChangeView shows one set at a time.
		int top = itemTop;
		AddLineItem(dvdPlayer = new ProgramItem("DVDPlayer"));
		AddLineItem(defPlayer = new ProgramItem("DefPlayer"));
		AddLineItem(anyPlayer = new ProgramItem("AnyPlayer"));
		dvdPlayer.BrowseName = defPlayer.BrowseName = anyPlayer.BrowseName = "Player";
		// Rewinds so the parameter rows overlay the player rows.
		itemTop = top;
		dvdParams = AddTextItem("DVDParams");
		defParams = AddTextItem("DefParams");
		anyParams = AddTextItem("AnyParams");
		SetClientSize(large ? 665 : 578);
	}

	///<summary>
	///<para>Sets the form's controls using Config</para>
	///<para>Устанавливает свойства элементов управления формы, используя Config</para>
	///</summary>
	protected override void InitializeData()
	{
		base.InitializeData();
		// Blocks Check_Changed while the check boxes are set from the stored values.
		inSetItems = true;
		Config config = Config.Current;
		FolderItem moveFrom = playingIn, 
			fromFolder = playsFrom, 
			coverFolder = coverFrom; // all before GetList implicitly
		// Default keeps the loaded path, which IsChanged later compares against.
		moveFrom.Default = (moveFrom.ItemPath = config.CopiedPlaying);
		fromFolder.Default = (fromFolder.ItemPath = config.PlayingFolder);
		coverFolder.Default = (coverFolder.ItemPath = config.CoverFolderIn);
		dvdPlayer.FilePath = AppSettings.DefaultDVD;
		defPlayer.FilePath = AppSettings.DefaultPlayer;
		anyPlayer.FilePath = AppSettings.AnotherPlayer;
		anyPlayer.Default = (defPlayer.Default = (dvdPlayer.Default = AppSettings.ClickingPlayer));
		dvdParams.Text = AppSettings.DvdParams;
		defParams.Text = AppSettings.DefParams;
		anyParams.Text = AppSettings.AnyParams;
		// "BlackMode" "Chameleon" options after control set
		IsChecked = AppConfig.BlackMode;
		SetChecked("Chameleon", AppConfig.Chameleon);
		inSetItems = false;
	}

	///<summary>
	///<para>Handles check box "BlackMode" action by user</para>
	///<para>Обрабатывает действия пользователя с херкбоксом "BlackMode"</para>
	///</summary>
    /// <param name="name">Check box kay</param>
    protected override void Check_Changed(string name)
    {
        if (!inSetItems)
        {
			inSetItems = true;
            // The control already holds the new state, so it is copied into the setting.
            bool beforeBlack = GetChecked(name);
            bool isBlack = name == "BlackMode";
            if (isBlack)
                AppConfig.BlackMode = beforeBlack;
            else
                AppConfig.Chameleon = beforeBlack;
            // Before the main form exists only this dialog is repainted.
            if (!MainBase.isCreated)
                Invalidate();
            else
                MainBase.TheForm.ApplySettings(name); // colors, cards, image
            // "BlackMode" "Chameleon" options before control set
            if (isBlack)
                SetChecked("Chameleon", AppConfig.Chameleon);
			inSetItems = false;
        }
    }

	///<summary>
	///<para>Sets properties when OK button is clicked.</para>
	///<para>Устанавливает свойства при нажатии кнопки OK.</para>
	///</summary>
	protected override bool ProceedOK()
    {
        bool needRefresh = false;
		Config config = Config.Current;
		FolderItem coverItem = coverFrom;
		// An invalid cover folder stops OK before anything else is stored and focuses that field.
		if (!OptionPage.TestForFolder(coverItem, ref config.CoverFolderIn))
		{
			control = coverItem;
			return base.ProceedOK();
		}
        FolderItem moveFrom = playingIn, fromFolder = playsFrom; // GetList performs here
        AppSettings.DvdParams = dvdParams.Text;
        AppSettings.DefParams = defParams.Text;
        AppSettings.AnyParams = anyParams.Text;
        AppSettings.DefaultDVD = dvdPlayer.FilePath;
        AppSettings.DefaultPlayer = defPlayer.FilePath;
        AppSettings.AnotherPlayer = anyPlayer.FilePath;
		if (config.CopiedPlaying != moveFrom.ItemPath)
		{
			config.CopiedPlaying = moveFrom.ItemPath;
			needRefresh = true; // lists, texts, controls
		}
		if (config.PlayingFolder != fromFolder.ItemPath)
		{
			config.PlayingFolder = fromFolder.ItemPath;
			needRefresh = true; // lists, texts, controls
		}
		// The picture folder falls back to the cover folder only while it is empty.
		if (Common.IsEmpty(config.PictureFolder) && coverItem.IsChanged)
            config.PictureFolder = config.CoverFolderIn;
		// The current item is shown again only after a path change and once the main form is
		// ready.
		if (needRefresh && MainForm.initiated)
			MainBase.TheForm.List_ShowCurrentItem();
		return base.ProceedOK();
	}

	/// <summary>
	/// Handles Alt or Control and one more key by current form itself
	/// </summary>
	/// <param name="keyCode">One more key to press</param>
	/// <returns>Whether to handle the event</returns>
	protected override bool ProcessKey(Keys keyCode)
	{
		bool pKey = keyCode == Keys.P;
		// Alt+P, Ctrl+P, Ctrl+E and Ctrl+Q all switch between the player and parameter rows.
		if (isAlt && pKey != false || isControl && (pKey || keyCode == Keys.E || keyCode == Keys.Q))
        {
			ChangeView();
			return true;
		}
		return base.ProcessKey(keyCode);
	}

	private void ChangeView()
	{
		ProgramItem item = dvdPlayer, def = defPlayer, any = anyPlayer;
		bool dvd = item.Visible;
		// The two row sets always have opposite visibility.
		item.Visible = def.Visible = any.Visible = !dvd;
		dvdParams.Visible = defParams.Visible = anyParams.Visible = dvd;
	}
}

///<summary>
///<para>Represents the options dialog</para>
///<para>Диалог опций программы</para>
///</summary>
internal class OptionsForm: TabPagesForm
{
	///<summary>
	///<para>Creates the form's visual part</para>
	///<para>Создаёт видимую часть формы</para>
	///</summary>
	public OptionsForm() : base("Options", Common.GetArray("Common"))
	{
		CancelButton = buttons.GetButton("Cancel");
		AcceptButton = buttons.GetButton("OK");
		Icon = Resources.GetIcon("Options");
	}

	///<summary>
	///<para>Creates the form's controls when called first time.</para>
	///<para>Создаёт элементы управления при первом вызове.</para>
	///</summary>
	protected override void CreateControls()
	{
		base.CreateControls();
		ItemPages pages = tabControls[0] = new CommonPages();
		pages.Parent = baseControl;
		pages.SelectedIndexChanged += SelectedPageChanged;
		// Replaces the button line made by the base constructor with Apply, OK and Cancel plus a
		// Restart check.
		buttons = new LineControl(null, new string[]{"Apply", "OK", "Cancel"}, Common.GetArray("Restart"));
		buttons.Parent = baseControl;
		buttons.ButtonClicked += Button_Clicked;
	}

	/// <summary>
	/// Sets Config using pages' controls
	/// </summary>
	/// <returns>Whether all values are valid</returns>
	private bool GetOptions()
	{
		bool result = true;
		Common.SetWaitCursor();
		ItemPages pages = null;
		OptionPage wrongPage = null, wrongPageInner;
		foreach (ItemsPage page in tabControls[0].tabPages)
		{
			wrongPageInner = (OptionPage)page;
			// Only pages that were shown are read; pages never opened keep their config values.
			if (wrongPageInner.WasVisible && !wrongPageInner.GetOptions())
			{
				// Every page is still read; only the first failing one is selected afterwards.
				if (wrongPage == null && tabControl.Visible)
				{ // GetOptions is performed for all items
					wrongPage = wrongPageInner;
					pages = this.tabControl;
				}
				result = false;
			}
		}
		AppConfig.TestForValues();
		OptionPage.ForSettings(true);
		if (wrongPage != null)
			pages.SelectedTab = wrongPage;
		return result;
	}

	/// <summary>
	/// Handles tab changing
	/// </summary>
	private void SelectedPageChanged(Object sender, EventArgs ea)
	{
		if (tabControl.SelectedTab != null)
		{
			pageName = SelectedName;
			EnableToolButtons();
		}
	}

	/// <summary>
	/// Handles click on any button
	/// </summary>
	/// <param name="name">Button name or null</param>
	private void Button_Clicked(string name)
	{
		MainForm main = MainBase.TheForm;
		if (name == "Cancel")
		{
			// Cancel discards pending page settings without reading the pages.
			OptionPage.ForSettings(false);
			Close();
			return;
		}
		// Any invalid page keeps the dialog open and saves nothing.
		if (GetOptions())
		{
			main.SavePreferences();
			if (name == "OK")
			{
				Close();
				// The Restart check makes OK exit and restart the program after saving.
				if (buttons.Checked)
					main.Exit(true, true);
			}
			else
			{
				OptionPage.ForSettings(false);
				// Apply keeps the dialog open and refreshes the pages with the new values.
				ForPages(null, true);
			}
		}
	}

	/// <summary>
	/// Handles Alt or Control and one more key by current form itself
	/// </summary>
	/// <param name="keyCode">One more key to press</param>
	/// <returns>Whether to handle the event</returns>
	protected override bool ProcessKey(Keys keyCode)
	{
		ValuesPage valuesPage = SelectedPage as ValuesPage;
		if (hasControl && valuesPage != null)
		{
			if (keyCode == Keys.P)
				valuesPage.ChangeArgs();
			if (keyCode == Keys.O)
				valuesPage.NextLinkKind();
		}
		if (isAlt || isControl)
		{
			if (keyCode == Keys.A)
			{
				// Alt+A toggles the Restart check; Ctrl+A applies.
				if (isAlt)
					buttons.LetChecked();
				else
					Button_Clicked("Apply");
				return true;
			}
		}
		return base.ProcessKey(keyCode);
	}
}
