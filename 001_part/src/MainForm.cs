/*
 * Builds and drives the main window of an editor for configuration files: it loads preferences
 * into a shared Config, docks a list, a toolbar, a status bar and colour and font panels, and
 * routes keys, menus and toolbar clicks to file and item commands. Toolbar buttons are bound by
 * name through reflection, so each button tag maps to a method, a bool property, or a "Can" + tag
 * property that the idle handler reads to enable it. Toggle settings live in AppSettings and are
 * mirrored into Config, which is written back to the preferences file on exit. InitProgram must
 * run before the form is shown, and CreateControls runs from OnLoad before the idle handler is
 * attached.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using App = System.Windows.Forms.Application;

class MainForm : NextBase {
	/// <summary>
	/// Seeds config from AppSettings first, then overwrites it from the preferences file unless
	/// Paths.FirstTime is set. Each non-null config field is then copied back into AppSettings, so
	/// loaded preferences take effect before any form exists.
	/// </summary>
	public static bool InitProgram() {
		GetPreferences(false);
		if(!Paths.FirstTime) {
			LoadPreferences();
		}
		Config config = MainForm.config;
		Strings.Language = config.Language;
		IEnumerator iEnumerator = config.GetFields();
		while(iEnumerator.MoveNext()) {
			FieldInfo fieldInfo = (FieldInfo)iEnumerator.Current;
			object property = fieldInfo.GetValue(config);
			if(property != null) {
				AppSettings.SetField(fieldInfo.Name, property);
			}
		}
		SetDrawnMenu(true);
		return true;
	}
	/// <summary>
	/// Button tags in toolbar order, where an empty string is a separator. SetToolTips looks up
	/// each tooltip by the tag's position in this array, so the ToolTips strings must follow the
	/// same order, with the separators counted.
	/// </summary>
	private static string[] toolButtons = new string[] {
		"OpenFile", "SaveFile",
		"SaveFileAs", "SaveCopyAs", "", "SaveChanged", 
		"RestoreItem", "RestoreAll", "ApplyItem", "ApplyAll", "NextModified", "", 
		"ValidateNew", "FormatColor", "IsHtmlColor", "",
		"ColorPanel", "FontsPanel", "SetColumns", "",
		"QuickHelp", "Exit"
	};
	/// <summary>
	/// Names that MenuItem_Click and PostChanging treat as bool AppSettings fields to flip.
	/// </summary>
	private static string[] toToggle = new string[] {
		"AddComments",
		"SetValuesFont", "AlternativeFont", "EndSpaces", "StartSpaces", "CopyColors",
		"SendValues", "OnlyInInner", "ForFontsAlso",  "RelativePaths", "MovingKeys", "FolderBrowser",
		"ShowSymbols", "ShowEnums"
	};
	/// <summary>
	/// Shared settings record. Its field names match AppSettings fields, and InitProgram and
	/// GetPreferences copy values between the two by those names.
	/// </summary>
	internal static Config config = new Config();

	private static OpenFileDialog  openFileDialog;
	private static SaveFileDialog  saveFileDialog;

	private ToolBarEx toolBar = new ToolBarEx();
	private StatusBarEx statusBar = new StatusBarEx();
	private string filePath;
	public static bool LockStatusText;
	private ListViewPlus listView = new ListViewPlus();
	private TintIn tintIn = new TintIn();
	private FontIn fontIn = new FontIn();

	/// <summary>
	/// Set once by Exit(bool), so preferences are saved only once, and from then on the idle
	/// handler stops touching the UI.
	/// </summary>
	private static bool wasExit;
	private static QuickHelp quickHelp;

	/// <summary>
	/// Height is client area plus, with FullStatusLine, the status bar. MaximumSize reuses the
	/// current Height, which also equals the minimum, so the window can only be resized
	/// horizontally.
	/// </summary>
	public MainForm() : base("AppSettings") {
		gradiented = true;
		headerSize = toolBar.Height + 4;
		Text = Program.MainCaption;
		Icon = Icons.GetIcon("Project");
		statusBar.PanelClick += new StatusBarPanelClickEventHandler(StatusBarClick);
		ClientSize = new Size(792, 527 + (AppSettings.FullStatusLine ? statusBar.Height : 0));
		MinimumSize = Size;
		MaximumSize = new Size(SystemInformation.PrimaryMonitorMaximizedWindowSize.Width, Height);
		AllowDrop = true;
	}

	/// <summary>
	/// Offers a copy effect only when exactly one file is dragged, so a multi-file drag shows no
	/// drop cursor.
	/// </summary>
	protected override void OnDragOver(DragEventArgs dea) {
		base.OnDragOver(dea);

		if(dea.Data.GetDataPresent(DataFormats.FileDrop)) {
			string[] ss = (string[])dea.Data.GetData(DataFormats.FileDrop);
			if(ss.Length == 1) {
				dea.Effect = DragDropEffects.Copy;
			}
		}
	}

	protected override void OnDragDrop(DragEventArgs dea) {
		base.OnDragDrop(dea);
		if(dea.Data.GetDataPresent(DataFormats.FileDrop)) {
			string[] ss = (string[])dea.Data.GetData(DataFormats.FileDrop);
			LoadFile(ss[0], true);
		}
	}

	/// <summary>
	/// On each idle pass, refreshes the status text unless a message is locked in place. Each push
	/// button is enabled from the property named "Can" + tag. A null result leaves the button
	/// enabled, and a non-bool result disables it.
	/// </summary>
	private void Application_Idle(object obj, EventArgs ea) {
		if(wasExit) return;
		if(!LockStatusText) {
			StatusText();
		}
		ToolBarEx tb;
		lock(tb = toolBar) {
			IEnumerator ie = toolBar.Buttons.GetEnumerator();
			while(ie.MoveNext()) {
				ToolBarButton tbb = (ToolBarButton)ie.Current;
				if(tbb.Style == ToolBarButtonStyle.PushButton) {
					 object p = Reflected.GetProperty(this, "Can" + (string)tbb.Tag);
					tbb.Enabled = p == null || (p is bool && (bool)p);
				}
			}
		}
		statusBar.UpdateDate();
	}

	private void SetToolTips() {
		string[] ss = Strings.GetField("ToolTips") as string[];
		IEnumerator ie = toolBar.Buttons.GetEnumerator();

		while(ie.MoveNext()) {
			ToolBarButton tbb = (ToolBarButton)ie.Current;
			if(tbb.Style != ToolBarButtonStyle.Separator) {
				// Tags are found in toolButtons by position, and that index selects the tooltip,
				// which is why the two arrays must stay aligned.
				tbb.ToolTipText = Strings.GetShownTip(ss[Array.IndexOf(toolButtons, tbb.Tag)]);
			}
		}
	}

	public void StatusInfo(string name, object item) {
		statusBar.Info = Strings.GetString(name, item);
	}

	public void StatusPlus(string name, object item) {
		statusBar.Plus = Strings.GetString(name, item);
	}

	public void StatusText(string name, object item) {
		StatusText(Strings.GetString(name, item));
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void StatusText(string text) {
		LockStatusText = false;
		statusBar.Text = Strings.GetString(text);
	}

	/// <summary>
	/// Default status line: the selected item's details, else the last file path, else blank.
	/// </summary>
	public void StatusText() {
		ListViewPlus lv = listView;
		if(lv.HasSelected) {
			lv.ShowCurrentInfo();
		}
		else if(config.FileName != "") {
			StatusText("LastPath", config.FileName);
		}
		else {
			StatusText("");
		}
	}

	void StatusBarClick(object sender, StatusBarPanelClickEventArgs ea) {
		string name = ea.StatusBarPanel.Name;

		if(ea.Button == MouseButtons.Left && name == "Text") {
			InCascade();
		}
	}


	/// <summary>
	/// Handles Escape and clicks on the Text panel by running one step of a cascade. Each step is
	/// tried in turn, and the first that reports true stops it: close quick help, leave an edit in
	/// progress, focus the list, scroll to the selection, hide the find box. The context menu opens
	/// only when no step applied.
	/// </summary>
	private void InCascade() {
		ListViewPlus lv = listView;

		if(!CloseQuickHelp() && !ListViewPlus.InEditing && !lv.FocusList() && !lv.EnsureVisible() && !ListViewPlus.HideFindBox()) {
			ShowContextMenu();
		}
	}

	/// <summary>
	/// Flips a bool property on this form by name and syncs the matching toolbar button. Colour
	/// toggles are ignored unless AppSettings.ColorsGroup is on, because CreateControls hides those
	/// buttons in that case.
	/// </summary>
	private void SwitchToggle(string name, bool forColor) {
		if(forColor && AppSettings.ColorsGroup || !forColor) {
			bool value = !(bool)Reflected.GetProperty(this, name);
			Reflected.SetProperty(this, name, value);
			ShowValue(name, value);
			ToolBarEx tb;
			lock(tb = toolBar) {
				toolBar.SetPushed(name, value);
			}
		}
	}

	public static bool IsToToggle(string name) {
		return Array.IndexOf(toToggle, name) >= 0;
	}

	/// <summary>
	/// Flips an AppSettings field directly, rather than a form property, then runs PostChanging so
	/// fonts, columns or the window redraw to match.
	/// </summary>
	private void ToggleItem(string name) {
		bool value = !(bool)AppSettings.GetField(name);
		AppSettings.SetField(name, value);
		ShowValue(name, value);
		PostChanging(name);
	}

	private void ShowValue(string name, bool value) {
		StatusText(Common.ModifyName(name, true, true, true) + ": " + value);
		// Keeps the toggle message visible until the next explicit StatusText call, so the idle
		// handler does not replace it.
		LockStatusText = true;
	}

	protected override void OnLoad(EventArgs ea) {
		base.OnLoad(ea);

		// Controls must exist before a file is loaded into the list. A command-line path that
		// fails to load is cleared. Without one, a remembered last file that no longer exists is
		// forgotten, so OpenLast and the dialogs do not point at it.
		CreateControls();
		Config config = MainForm.config;
		if(Program.FilePath != null) {
			if(!LoadFile(Program.FilePath, false)) {
				Program.FilePath = null;
			}
		}
		else if(config.FileName != "" && !File.Exists(config.FileName)) {
			config.FileName = "";
		}
		DrawnMenu.InitMenuFont();
		SetContextMenu(listView);
		SetContextMenu(toolBar);
		SetContextMenu(fontIn);
		ApplyLanguage();
		// The idle handler is attached last, after the controls it updates are in place.
		App.Idle += new EventHandler(Application_Idle);
	}

	protected override void OnClosing(CancelEventArgs ea) {
		// Closing is cancelled only when the user picks Cancel in the unsaved-changes prompt.
		ea.Cancel = !CanGiveUp;
		base.OnClosing(ea);
	}

	protected override bool ProcessDialogKey(Keys keyData) {
		ListViewPlus lv = listView;
		Keys key = keyData & Keys.KeyCode;
		Keys modifiers = keyData & Keys.Modifiers;
		bool none = modifiers == Keys.None;
		bool shift = (modifiers & Keys.Shift) != 0;
		bool control = (modifiers & Keys.Control) != 0;
		 // Maps D1, D2 and D3 to 0, 1 and 2, and every other key to -1. With Ctrl or Alt the value
		 // selects a language index, and with Ctrl+Shift a column to search. For example, Ctrl+2
		 // selects the language at index 1.
		 int digit = key > Keys.D0 && key < Keys.D4 ? key - Keys.D1 : -1;

		// Return is always consumed, and it searches again only when it came from the find box.
		if(key == Keys.Return) {
			if(ListViewPlus.FromFindBox) {
				lv.FindNext();
			}
			return true;
		}
		else if(key == Keys.F3) {
			if(shift && control) {
				lv.FocusFind();
			}
			else {
				lv.FindNext();
			}
			return true;
		}
		else if(key == Keys.F1) {
			if(none) {
				QuickHelp();
			}
			else {
				OpenReadMe();
			}
			return true;
		}
		else if(!none && key == Keys.F2) {
			OpenSettings(false);
			return true;
		}
		else if(key == Keys.Apps) {
			ShowContextMenu();
			return true;
		}
		else if((modifiers & Keys.Alt) == 0) {
			// Ctrl+Shift shortcuts are checked here. A combination not matched below falls through
			// to the later branches, where modifiers no longer equal Control or Alt alone, and
			// ends at the base handler.
			if(control && key == Keys.M) {
				NextModified();
				return true;
			}
			else if(shift) {
				if(!control) {
					if(key == Keys.F12) {
						SaveCopyAs();
						return true;
					}
				}
				else {
					// Font and value linking shortcuts act only when item fonts are enabled and
					// the list has linked font and value items. The key is still consumed when
					// they do nothing.
					bool linkedItems = AppSettings.SetItemsFont && lv.HasLinkedItems;

					if(digit >= 0) {
						lv.FindInColumn(digit);
						return true;
					}
					switch(key) {
					case Keys.S:
						SaveFileAs();
						return true;
					case Keys.O:
						OpenLast();
						return true;
					case Keys.F:
						if(linkedItems) {
							// F tries font-for-value before value-for-font, and L tries them in
							// the reverse order. The selection is scrolled into view only if one
							// of them moved it.
							if(lv.ShowFontForValue() || lv.ShowValueForFont()) {
								ShowCurrent();
							}
						}
						return true;
					case Keys.L:
						if(linkedItems) {
							if(lv.ShowValueForFont() || lv.ShowFontForValue()) {
								ShowCurrent();
							}
						}
						return true;
					case Keys.C:
						if(linkedItems && AppSettings.SetValuesFont) {
							lv.SetValueFont(lv.current);
							SetColumns();
						}
						return true;
					case Keys.V:
						SwitchToggle("FormatColor", true);
						return true;
					case Keys.P:
						lv.ApplyAllValues();
						return true;
					}
				}
			}
		}
		if(modifiers == Keys.Control) {
			if(digit >= 0) {
				SetInterface(Strings.Languages[digit]);
				return true;
			}
			switch(key) {
			case Keys.V:
				SwitchToggle("ValidateNew", true);
				break;
			case Keys.H:
				SwitchToggle("IsHtmlColor", true);
				break;
			case Keys.C:
				SwitchToggle("ColorPanel", false);
				break;
			case Keys.F:
				SwitchToggle("FontsPanel", false);
				break;
			case Keys.N:
				SwitchToggle("SaveChanged", false);
				break;
			case Keys.G:
				ShowCurrent();
				break;
			case Keys.W:
				SetColumns();
				break;
			case Keys.O:
				OpenFile();
				break;
			case Keys.S:
				SaveFile();
				break;
			case Keys.P:
				lv.ApplyValue();
				break;
			case Keys.F12:
				SaveCopyAs();
				break;
			default:
				return base.ProcessDialogKey(keyData);
			}
			return true;
		}
		else if(modifiers == Keys.Alt) {
			// Alt shortcuts either set name, meaning a toggle applied after the switch, or act
			// directly. ShowEnums and ShowSymbols also re-evaluate the current item's type, since
			// they change how items are classified.
			bool relative = false;
			string name = null;

			if(digit >= 0) {
				SetInterface(Strings.Languages[digit]);
				return true;
			}
			switch(key) {
			case Keys.M:
				name = "MovingKeys";
				break;
			case Keys.F:
				name = "FolderBrowser";
				break;
			case Keys.R:
				name = "RelativePaths";
				break;
			case Keys.P:
				name = "SendValues";
				break;
			case Keys.I:
				name = "OnlyInInner";
				break;
			case Keys.O:
				name = "ForFontsAlso";
				break;
			case Keys.V:
				name = "SetValuesFont";
				break;
			case Keys.A:
				name = "AlternativeFont";
				break;
			case Keys.E:
				name = "ShowEnums";
				relative = true;
				break;
			case Keys.S:
				name = "ShowSymbols";
				relative = true;
				break;
			case Keys.B:
				fontIn.Label_Click(null, null);
				break;
			case Keys.Space:
				ShowContextMenu();
				break;
			case Keys.F4:
				Exit();
				break;
			case Keys.Up:
				MoveForm(0, -1);
				break;
			case Keys.Down:
				MoveForm(0, 1);
				break;
			case Keys.Left:
				MoveForm(-1, 0);
				break;
			case Keys.Right:
				MoveForm(1, 0);
				break;
			case Keys.PageUp:
			case Keys.PageDown:
			case Keys.End:
			case Keys.Home:
				MoveByKeys(key, modifiers);
				break;
			default:
				return base.ProcessDialogKey(keyData);
			}
			if(name != null) {
				ToggleItem(name);
				if(relative) {
					lv.SetCurrentItemType();
				}
			}
			return true;
		}
		else if(none) {
			if(key == Keys.F12) {
				SaveFile();
				return true;
			}
			else if(key == Keys.Escape) {
				InCascade();
				return true;
			}
		}
		return base.ProcessDialogKey(keyData);
	}

	private void ShowContextMenu() {
		listView.ContextMenu.Show(this, Point.Empty);
	}

	/// <summary>
	/// Moves the window one grid step and snaps it to multiples of MovingStep. For example, with X
	/// = 130 and a step of 50, moving right gives (130 / 50 + 1) * 50 = 150, and moving left gives
	/// 50. Common.TestForBounds applies the result.
	/// </summary>
	private void MoveForm(int dx, int dy) {
		if(!AppSettings.MovingKeys) {
			return;
		}
		Rectangle rc = Bounds;
		int step = AppSettings.MovingStep;

		if(dx != 0) {
			rc.X = (rc.X / step + dx) * step;
		}
		if(dy != 0) {
			rc.Y = (rc.Y / step + dy) * step;
		}
		Common.TestForBounds(this, rc);
	}

	/// <summary>
	/// Pushes menu drawing settings from AppSettings. Item height, self-drawn mode and system font
	/// are set only at start-up (init), while the colour and gradient settings are also refreshed
	/// when they change at run time.
	/// </summary>
	private static void SetDrawnMenu(bool init) {
		if(init) {
			DrawnMenu.ItemHeight = AppSettings.MenuItemHeight;
			DrawnMenu.SelfDrawnMenu = AppSettings.SelfDrawnMenu;
			DrawnMenu.SystemMenuFont = AppSettings.SystemMenuFont;
		}
		Colors.LightFrom = AppSettings.MenuLightFrom;
		DrawnMenu.MenuDark = AppSettings.MenuDarkPlus;
		DrawnMenu.MenuLight = AppSettings.MenuLightPlus;
		DrawnMenu.MenuColor = AppSettings.MenuBaseColor;
		DrawnMenu.GradientSelect = AppSettings.GradientSelect;
	}

	/// <summary>
	/// Builds a control's context menu. With LanguageMenu on, it first adds a language submenu with
	/// one radio item per language. In the main list, null entries are separators, and index counts
	/// them to number the groups: group 0, the font toggles, needs SetItemsFont, and group 2, the
	/// value-sending toggles, needs CanChange. A skipped group's trailing separator is skipped with
	/// it, because the check runs before index advances.
	/// </summary>
	private void SetContextMenu(Control control) {
		int index = 0;
		ContextMenuEx cm;

		if(AppSettings.LanguageMenu) {
			EventHandler eh = new EventHandler(Language_Selected);
			cm = ContextMenuEx.GetContextMenu(control, false);
			MenuItemEx mix = cm.Add("Language");
			mix.Popup += new EventHandler(LanguageMenu_Popup);
			foreach(string language in Strings.Languages) {
				mix.Add(language, eh).RadioCheck = true;
			}
		}
		cm = ContextMenuEx.GetContextMenu(control, true);
		cm.Popup += new EventHandler(ContextMenu_Popup);

		EventHandler handler = new EventHandler(MenuItem_Click);

		foreach(string name in new string[] {
				"SetValuesFont", "AlternativeFont", null,
				"AddComments", "StartSpaces", "EndSpaces", "CopyColors", null,
				"SendValues", "OnlyInInner", "ForFontsAlso", null,
				"VisitSite", "Goodwill", "WriteLetter", null,
				"OpenSettings", "OpenReadMe", null,
				"CloseProgram"
			}) {
			if((index != 0 || AppSettings.SetItemsFont) && (index != 2 || AppSettings.CanChange)) {
				cm.Add(name, handler);
			}
			if(name == null) {
				++index;
			}
		}
	}

	/// <summary>
	/// Before the menu opens, ticks each item whose name matches a bool AppSettings field.
	/// SetValuesFont is also disabled when the list has no linked items.
	/// </summary>
	private void ContextMenu_Popup(object sender, EventArgs ea) {
		IEnumerator ie = ((Menu)sender).MenuItems.GetEnumerator();
		while(ie.MoveNext()) {
			MenuItemEx mi = (MenuItemEx)ie.Current;
			string name = mi.Name;
			if(!DrawnMenu.IsSeparator(name)) {
				object checkObject = AppSettings.GetField(name);
				if(checkObject != null && checkObject is bool) {
					mi.Checked = (bool)checkObject;
					if(name == "SetValuesFont") {
						mi.Enabled = listView.HasLinkedItems;
					}
				}
			}
		}
	}

	/// <summary>
	/// Toggle names are flipped first. The switch then handles command names, and any other name
	/// does nothing further.
	/// </summary>
	private void MenuItem_Click(object sender, EventArgs ea) {
		string name = ((MenuItemEx)sender).Name;
		if(IsToToggle(name)) {
			ToggleItem(name);
		}
		switch(name) {
		case "CloseProgram":
			Exit();
			break;
		case "OpenReadMe":
			OpenReadMe();
			break;
		case "OpenSettings":
			OpenSettings(true);
			break;
		case "WriteLetter":
			Program.MailIn();
			break;
		case "VisitSite":
			Program.ForInSite(0);
			break;
		case "Goodwill":
			Program.ForInSite(1);
			break;
		}
	}

	private void LanguageMenu_Popup(object sender, EventArgs ea) {
		Menu menu = (Menu)sender;
		IEnumerator ie = ((Menu)sender).MenuItems.GetEnumerator();
		while(ie.MoveNext()) {
			MenuItemEx mi = (MenuItemEx)ie.Current;
			mi.Checked = mi.Name == Strings.Language;
		}
	}

	private void Language_Selected(object sender, EventArgs ea) {
		SetInterface(((MenuItemEx)sender).Name);
	}

	/// <summary>
	/// Reapplying text is skipped when the language is unchanged.
	/// </summary>
	private void SetInterface(string name) {
		if(Strings.Language != name) {
			Strings.Language = name;
			ApplyLanguage();
		}
	}

	/// <summary>
	/// Refreshes every language-dependent text: menus, count messages, dialog filters, column
	/// names, the font panel, tooltips and, if it exists, the quick help window.
	/// </summary>
	public void ApplyLanguage() {
		ListViewPlus lv = listView;

		ApplyLanguageForMenu(toolBar);
		ApplyLanguageForMenu(lv);
		lv.ShowChangedCountInfo();
		lv.ShowAppliedCountInfo();
		SetFileDialog(saveFileDialog);
		SetFileDialog(openFileDialog);
		lv.ApplyColumnNames();
		fontIn.ApplyLanguage();
		SetToolTips();
		if(Common.IsValid(quickHelp)) {
			Strings.AssignStrings(quickHelp);
		}
	}

	private void ApplyLanguageForMenu(Control control) {
		ContextMenuEx cm = control.ContextMenu as ContextMenuEx;
		if(cm != null) {
			cm.ApplyLanguage();
		}
	}

	/// <summary>
	/// Applies one setting sent from outside. ApplyValues itself is always stored, and every other
	/// setting is ignored while it is off. Colour-typed fields are stored and repainted by group.
	/// Names in the list below are refused with false, any other name is stored and then dispatched
	/// to the control it affects, and the fallback is PostChanging.
	/// </summary>
	protected override bool ProcessSettings(string name, string value) {
		if(name == "ApplyValues") {
			AppSettings.SetValue(name, value);
			return true;
		}
		if(!AppSettings.ApplyValues) {
			return false;
		}
		ListViewPlus lv = listView;
		FieldInfo fieldInfo = AppSettings.GetFieldInfo(name);
		if(fieldInfo != null && fieldInfo.FieldType.Name == "Color") {
			AppSettings.SetValue(name, value);
			if(name == "ItemIsChanged" || name == "NewValueColor") {
				lv.ApplyItemColors(true);
			}
			else if(name == "MenuBaseColor") {
				SetDrawnMenu(false);
			}
			else {
				lv.ApplyBaseColors(true);
			}
			return true;
		}

		string[] names = {
			"LargeFonts", "AutoDetect", "RunMultiple", "AutoScaled",
			"SystemPlus", "LanguageMenu", "CanChange", "FullStatusLine", "ColorsGroup"
		};
		// TwoSampleLines shares a case with FontsSampleText and only reassigns the sample text,
		// which presumably makes the font panel redraw its samples.
		if(Array.IndexOf(names, name) < 0) {
			AppSettings.SetValue(name, value);
			switch(name) {
			case "WhiteSample":
				fontIn.WhiteSample = AppSettings.WhiteSample;
				break;
			case "ListGridLines":
				lv.GridLines = AppSettings.ListGridLines;
				break;
			case "TwoSampleLines":
			case "FontsSampleText":
				fontIn.FontsSampleText = AppSettings.FontsSampleText;
				break;
			case "AssociateIt":
				Program.AssociateIt();
				break;

			case "MenuLightFrom":
			case "MenuLightPlus":
			case "MenuDarkPlus":
			case "MenuBaseColor":
			case "GradientSelect":
				SetDrawnMenu(false);
				break;
			case "MenuItemsFont":
				DrawnMenu.ItemsFont = DataTypes.ParseFont(value);
				break;
			default:
				PostChanging(name);
				break;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Side effects after a setting changes. Font toggles reassign list fonts and refit columns
	/// only while SetItemsFont is on, and SetValuesFont does so only when linked items exist. The
	/// two line settings repaint the form.
	/// </summary>
	private void PostChanging(string name) {
		if(IsToToggle(name)) {
			ListViewPlus lv = listView;
			if(AppSettings.SetItemsFont) {
				if(name == "AlternativeFont") {
					lv.AssignItemsFont();
					lv.AssignValuesFont();
					SetColumns();
				}
				if(name == "SetValuesFont" && lv.HasLinkedItems) {
					lv.AssignValuesFont();
					SetColumns();
				}
			}
		}
		if(name == "DrawTopLine" || name == "DrawAnyLine") {
			Invalidate();
		}
	}

	/// <summary>
	/// The drive letter is translated after loading and before saving, so Config always holds the
	/// form stored in the preferences file while it is on disk.
	/// </summary>
	static void LoadPreferences() {
		config.Load(Paths.PreferencesPath);
		SaveLoadConfig(true);
	}

	static void SavePreferences() {
		SaveLoadConfig(false);
		config.Save(Paths.PreferencesPath);
	}

	private static void SaveLoadConfig(bool load) {
		if(AppSettings.InRemovable) {
			TheSameDisk(ref config.FileName, load);
			TheSameDisk(ref config.InitialDirectory, load);
		}
	}

	/// <summary>
	/// For a portable install (InRemovable), a rooted path on the application's own drive is saved
	/// with the letter R and restored to the current drive on load. For example, with the app on
	/// E:, "E:\cfg\a.config" is saved as "R:\cfg\a.config" and loads as "F:\cfg\a.config" if the
	/// app later runs from F:. Paths on C: are left alone when the app is also on C:. A saved path
	/// on another drive is left unchanged.
	/// </summary>
	private static void TheSameDisk(ref string path, bool load) {
		if(path.Length != 0 && Path.IsPathRooted(path)) {
			char a = char.ToUpper(path[0]);
			char b = char.ToUpper(Paths.ApplicationPath[0]);
			if(a == 'C' && b == 'C') {
				return;
			}
			string part = path.Substring(1);
			if(load) {
				if(a == 'R') {
					path = b + part;
				}
			}
			else {
				if(a == b) {
					path = 'R' + part;
				}
			}
		}
	}

	/// <summary>
	/// Copies every non-null AppSettings field with a matching name into config, along with the
	/// current language. Outside exit it also pushes the item-name formatting flags to ListViewEx.
	/// </summary>
	static void GetPreferences(bool exit) {
		Config config = MainForm.config;
		config.Language = Strings.Language;
		IEnumerator iEnumerator = config.GetFields();
		while(iEnumerator.MoveNext()) {
			FieldInfo fieldInfo = (FieldInfo)iEnumerator.Current;
			object property = AppSettings.GetField(fieldInfo.Name);
			if(property != null) 
			{
				 fieldInfo.SetValue(config, property);
			}
		}
		if(!exit) {
			ListViewEx.ModifyItemName  = AppSettings.ModifyItemName;
			ListViewEx.ModifyForLower = AppSettings.ModifyForLower;
			ListViewEx.ModifyForDigit = AppSettings.ModifyForDigit;
			ListViewEx.ModifyForUpper = AppSettings.ModifyForUpper;
		}
	}

	/// <summary>
	/// Holding Shift turns Save into Save As. A plain save writes to the open file and applies
	/// pending edits according to SaveChanged.
	/// </summary>
	public void SaveFile() {
		if(Common.IsShift) {
			SaveFileAs();
		}
		else if (CanSaveFile) {
			SaveFile(filePath, SaveChanged, false);
		}
	}

	public void SaveFileAs() {
		if(CanSaveFileAs) {
			SaveFileDialog sfd = CreateSaveDialog();

			sfd.Title = Strings.GetString("SaveFileAs");
			if(sfd.ShowDialog() == DialogResult.OK) {

				TestExtension(sfd);
				// The chosen path becomes the open file, the remembered last file and the
				// program's path, so the caption and later saves follow it.
				Program.FilePath = config.FileName = filePath = sfd.FileName;
				SaveFile(filePath, SaveChanged, false);
				Text = Program.MainCaption;
				StatusText(filePath);
				LockStatusText = true;
			}
			GetFromFileDialog(sfd);
		}
	}

	public void SaveCopyAs() {
		if(CanSaveCopyAs) {
			SaveFileDialog sfd = CreateSaveDialog();

			sfd.Title = Strings.GetString("SaveCopyAs");
			if(sfd.ShowDialog() == DialogResult.OK) {

				TestExtension(sfd);
				// Writes to another file without changing filePath. The copy flag keeps the
				// applied count and restores list state afterwards.
				SaveFile(sfd.FileName, SaveChanged, true);
			}
			GetFromFileDialog(sfd);
		}
	}

	/// <summary>
	/// Holding Shift reopens the last file instead of showing the dialog. The dialog's folder and
	/// filter are stored even after Cancel.
	/// </summary>
	public void OpenFile() {
		if(Common.IsShift) {
			OpenLast();
		}
		else {
			OpenFileDialog ofd = CreateOpenDialog();

			ofd.Title = Strings.GetString("OpenFile");
			if(ofd.ShowDialog() == DialogResult.OK) {
				LoadFile(ofd.FileName, true);
			}
			GetFromFileDialog(ofd);
		}
	}

	public void ApplyItem() {
		if(IsItemChanged) {
			listView.ApplyItem();
		}
	}

	public void RestoreItem() {
		if(IsItemChanged) {
			listView.RestoreItem();
		}
	}

	public void ApplyAll() {
		if(HasChanged) {
			listView.ApplyAllItems();
		}
	}

	public void RestoreAll() {
		if(HasChanged) {
			listView.RestoreAllItems();
		}
	}

	public void ShowCurrent() {
		if(CanShowCurrent) {
			listView.EnsureVisible();
		}
	}

	public void NextModified() {
		if(CanNextModified) {
			listView.NextModified();
		}
	}
	
	public void SetColumns() {
		ListViewPlus lv = listView;

		lv.SetColumnsMinWidth();
		lv.SetLastColumnWidth();
	}

	public void Exit() {
		if(CanGiveUp) {
			Exit(true);
		}
	}

	/// <summary>
	/// This and the following bool properties are looked up by name, from toolbar toggles and
	/// SwitchToggle, and only forward to AppSettings.
	/// </summary>
	public bool SaveChanged {
		set {
			AppSettings.SaveChanged = value;
		}
		get {
			return AppSettings.SaveChanged;
		}
	}

	public bool ValidateNew {
		set {
			AppSettings.ValidateNew = value;
		}
		get {
			return AppSettings.ValidateNew;
		}
	}

	public bool FormatColor {
		set {
			AppSettings.FormatColor = value;
		}
		get {
			return AppSettings.FormatColor;
		}
	}

	public bool IsHtmlColor {
		set {
			AppSettings.IsHtmlColor = value;
		}
		get {
			return AppSettings.IsHtmlColor;
		}
	}

	/// <summary>
	/// The colour panel is shown or hidden at once only when the selected item is a colour.
	/// Otherwise only the setting changes.
	/// </summary>
	public bool ColorPanel {
		set {
			AppSettings.ColorPanel = value;
			if(listView.CurrentIsColor) {
				tintIn.Visible = value;
			}
		}
		get {
			return AppSettings.ColorPanel;
		}
	}

	public bool FontsPanel {
		set {
			AppSettings.FontsPanel = value;
			if(listView.CurrentIsFont) {
				fontIn.Visible = value;
			}
		}
		get {
			return AppSettings.FontsPanel;
		}
	}

	private bool HasChanged {
		get {
			return listView.IsItemsChanged;
		}
	}

	private bool IsItemChanged {
		get {
			return listView.IsItemChanged();
		}
	}

	/// <summary>
	/// Counts as modified with unapplied edits or with applied changes not yet saved. SaveFile
	/// resets appliedCount after a real save.
	/// </summary>
	private bool IsModified {
		get {
			return HasChanged || listView.appliedCount != 0;
		}
	}

	/// <summary>
	/// The Can* properties are found by the idle handler through "Can" + button tag. Save As and
	/// Save Copy As need an open file, just as Save does.
	/// </summary>
	public bool CanSaveFile {
		get {
			return !Common.IsEmpty(filePath);
		}
	}

	public bool CanSaveFileAs {
		get {
			return CanSaveFile;
		}
	}

	public bool CanSaveCopyAs {
		get {
			return CanSaveFile;
		}
	}

	public bool CanApplyAll {
		get {
			return HasChanged;
		}
	}

	public bool CanApplyItem {
		get {
			return IsItemChanged;
		}
	}

	/// <summary>
	/// Enabled when a changed item exists other than the current one. For example, with
	/// changedCount 1 and the current item changed, there is nowhere to go, so the result is false.
	/// </summary>
	public bool CanNextModified {
		get {
			return HasChanged && (listView.changedCount > 1 || !IsItemChanged);
		}
	}

	public bool CanRestoreAll {
		get {
			return HasChanged;
		}
	}

	public bool CanRestoreItem {
		get {
			return IsItemChanged;
		}
	}

	public bool CanShowCurrent {
		get {
			return listView.HasSelected && !listView.IsItemVisible();
		}
	}

	/// <summary>
	/// When reopening the file that is already open, the selection index is kept and restored after
	/// the reload. For a different file, index stays -1 and nothing is selected.
	/// </summary>
	public void OpenLast() {
		string lastPath = config.FileName;

		if(!Common.IsEmpty(lastPath)) {
			ListViewPlus lv = listView;
			int index = filePath == lastPath ? lv.SelectedIndex : -1;

			LoadFile(lastPath, false);
			if(filePath != null && index != -1) {
				lv.SelectedIndex = index;
				ShowCurrent();
			}
		}
	}

	/// <summary>
	/// testPrev first asks whether to give up unsaved changes. A read failure shows CantRead, and
	/// the status message is locked in either case. An exception in reading is swallowed and leaves
	/// loaded false, and the cursor is restored afterwards.
	/// </summary>
	private bool LoadFile(string path, bool testPrev) {
		bool loaded = false;

		if(!testPrev || CanGiveUp) {
			if(!Common.IsEmpty(path) && File.Exists(path)) {
				ListViewPlus lv = listView;
				Cursor.Current = Cursors.WaitCursor;
				ListViewPlus.HideFindBox();
				try {
					if(lv.ReadConfig(path)) {
						Program.FilePath = config.FileName = filePath = path;
						Text = Program.MainCaption;
						Messaging.MessageName = Program.MessageName;
						StatusText(path + " : " + lv.Items.Count);
						loaded = true;
					}
					else {
						StatusText("CantRead", path);
					}
					LockStatusText = true;
				}
				catch {
				}
				Cursor.Current = Cursors.Arrow;
			}
		}
		return loaded;
	}

	/// <summary>
	/// With newItems, pending edits are applied before writing. For a copy with pending edits,
	/// PrepareToCopy and RestoreFromCopy wrap the apply and write, so the working list is restored
	/// afterwards. Only a real save clears the applied count, which IsModified depends on.
	/// </summary>
	private void SaveFile(string path, bool newItems, bool copy) {
		ListViewPlus lv = listView;
		if(Common.IsEmpty(path)) return;

		if(!lv.CanInConfig(path)) return;

		Cursor.Current = Cursors.WaitCursor;
		bool hasChanged = newItems && HasChanged;
		bool deepCopy = hasChanged && copy;

		if(deepCopy) {
			lv.PrepareToCopy();
		}
		if(hasChanged) {
			lv.ApplyAllItems();
		}
		lv.WriteConfig(path);
		if(deepCopy) {
			lv.RestoreFromCopy();
		}
		if(!copy) {
			lv.ClearAppliedCount();
		}
		Cursor.Current = Cursors.Arrow;
	}

	/// <summary>
	/// Returns true at once with no file or no changes. Otherwise it asks Yes/No/Cancel: Yes saves,
	/// No discards, and only Cancel blocks the caller.
	/// </summary>
	public bool CanGiveUp {
		get {
			if(filePath == null || !IsModified) {
				return true;
			}
			string text = Strings.GetString("Modified", Path.GetFileName(filePath));
			if(AppSettings.ShowIsSetTo) {
				text += "\n\n" + Strings.GetString("IsSetTo", Strings.GetString(SaveChanged ? "SaveNew" : "SaveOld"));
			}
			DialogResult dialogResult = MessageBox.Show(text, Strings.GetString("Info"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if(dialogResult == DialogResult.Yes) {
				SaveFile();
			}
			return dialogResult != DialogResult.Cancel;
		}
	}
	
	/// <summary>
	/// Runs once, guarded by wasExit. It marks the program as closing and saves preferences. With
	/// exit, it quits the application, or restarts it if Shift is held.
	/// </summary>
	public static void Exit(bool exit) {
		if(wasExit) return;
		wasExit = true;
		Program.IsClosing = true;
		GetPreferences(true);
		SavePreferences();
		if(exit) {
			if(Common.IsShift) {
				App.Restart();
			}
			else {
				App.Exit();
			}
		}
	}

	/// <summary>
	/// Each dialog is created once and reused. ForFileDialog refreshes its filter, folder and file
	/// name before every use.
	/// </summary>
	private static OpenFileDialog CreateOpenDialog() {
		OpenFileDialog ofd = openFileDialog;
		if(ofd == null) {
			openFileDialog = ofd = new OpenFileDialog();
		}
		ForFileDialog(ofd);
		return ofd;
	}

	private static SaveFileDialog CreateSaveDialog() {
		SaveFileDialog sfd = saveFileDialog;
		if(sfd == null) {
			saveFileDialog = sfd = new SaveFileDialog();
		}
		ForFileDialog(sfd);
		return sfd;
	}

	private static void SetFileDialog(FileDialog dialog) {
		if(dialog != null) {
			dialog.Filter = Strings.GetString("FileFilter");
		}
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so ".config" is appended when the first filter is chosen
	/// and the name lacks it, or whenever the name ends in ".exe". For example, "app.exe" becomes
	/// "app.exe.config" under any filter.
	/// </summary>
	private static void TestExtension(FileDialog dialog) {
		string name = dialog.FileName.ToLower();

		if(!name.EndsWith(".config") && dialog.FilterIndex == 1 || name.EndsWith(".exe")) {
			dialog.FileName += ".config";
		}
	}

	/// <summary>
	/// Picks the start folder in order: the last file's folder if it exists, which also prefills
	/// the file name, then the remembered InitialDirectory, then the application's folder.
	/// </summary>
	private static void ForFileDialog(FileDialog dialog) {
		SetFileDialog(dialog);

		Config config = MainForm.config;
		string path = config.FileName;
		string dir = "";

		if(!Common.IsEmpty(path)) {
			dir = Path.GetDirectoryName(path);
			if(Directory.Exists(dir)) {
				dialog.FileName = Path.GetFileName(path);
			}
			else {
				dir = "";
			}
		}
		if(dir == "") {
			dir = config.InitialDirectory;
		}
		if(dir == "" || !Directory.Exists(dir)) {
			dir = Path.GetDirectoryName(Paths.ApplicationPath);
		}
		dialog.FilterIndex = config.FilterIndex;
		dialog.InitialDirectory = dir;
		dialog.DefaultExt = ".config";
	}

	private static void GetFromFileDialog(FileDialog dialog) {
		config.FilterIndex = dialog.FilterIndex;
		config.InitialDirectory =  dialog.InitialDirectory;
	}

	private static bool OpenFile(string filePath) {
		Program.SetApplicationDirectory();
		if(!File.Exists(filePath)) {
			return false;
		}
		Program.OpenProcess(filePath);
		return true;
	}

	/// <summary>
	/// Falls back to the English read-me when none exists for the current language.
	/// </summary>
	private static void OpenReadMe() {
		string path = ReadMePath(Strings.Language);
		if(!OpenFile(path)) {
			OpenFile(ReadMePath("English"));
		}
	}

	private static string ReadMePath(string language) {
		return "AppSettings. Read Me. " + language + ".txt";
	}

	/// <summary>
	/// From the menu, Ctrl opens the common application folder and Shift opens the application
	/// path. From F2 with a modifier, Ctrl opens the common folder. Otherwise the program's own
	/// AppSettings.exe.config is loaded for editing, after the unsaved-changes prompt.
	/// </summary>
	private void OpenSettings(bool menu) {
		bool control = Common.IsControl;
		string path = Paths.ApplicationPath;

		if(!menu && control || menu && (control || Common.IsShift)) {
			Program.OpenProcess(control ? Paths.CommonAppFolder : path);
		}
		else {
			LoadFile(Path.Combine(path, "AppSettings.exe.config"), true);
		}
	}

	private static bool CloseForm(Form form) {
		if(Common.IsVisible(form)) {
			form.Close();
			return true;
		}
		return false;
	}

	private static bool CloseQuickHelp() {
		return CloseForm(quickHelp);
	}

	/// <summary>
	/// Reuses one quick help window, creating a new one only when the old one is missing or
	/// invalid, and brings it to the front.
	/// </summary>
	public void QuickHelp() {
		QuickHelp qh = quickHelp;
		if(!Common.IsValid(qh)) {
			qh = quickHelp = new QuickHelp(this);
		}
		if(!qh.Visible) { 
			qh.Show();
		}
		qh.Activate();
	}

	/// <summary>
	/// Push buttons call the method named by their tag, and toggle buttons assign their pressed
	/// state to the property of that name. Each tag therefore needs a matching member on this form.
	/// </summary>
	private void ToolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs ea) {
		ToolBarButton toolBarButton = ea.Button;
		string name = (string)toolBarButton.Tag;
		if(toolBarButton.Style == ToolBarButtonStyle.PushButton) {
			Reflected.InvokeMethod(this, name);
		}
		else if(toolBarButton.Style == ToolBarButtonStyle.ToggleButton) {
			Reflected.SetProperty(this, name, toolBarButton.Pushed);
		}
	}

	/// <summary>
	/// Builds the layout and wires the panels into the list. The status bar gets its parent either
	/// before or after the right-docked panels, depending on FullStatusLine, which changes its
	/// place in the docking order.
	/// </summary>
	private void CreateControls() {
		Program.MainForm = this;
		ListViewPlus lv = listView;
		ToolBarEx tb = toolBar;
		UserControl uc = new UserControl();
		TintIn tintInPar = tintIn;
		FontIn fontInPar = fontIn;

		lv.Parent = this;
		lv.Dock = DockStyle.Fill;
		lv.maxWidths = new int[] {0, AppSettings.MaxValueWidth, 0};
		tb.Parent = this;
		tb.ButtonNames = toolButtons;
		// Read against the 18 non-empty names in toolButtons, in order, the true flags fall on
		// SaveChanged and on ValidateNew through FontsPanel, which are the bool properties set as
		// toggles. The ShowButtons false entries fall on ValidateNew, FormatColor and IsHtmlColor.
		tb.ShowAsCheck = new bool[] {
			false, false, false, false, true, false, false, false, false, false, 
			true, true, true, true, true,  false, false, false 
		};
		if(!AppSettings.ColorsGroup) {
			tb.ShowButtons = new bool[] {
				true, true, true, true,  true, true, true, true, true, true, 
				false, false, false,  true, true,  true, true,  true
			};
		}
		tb.CreateButtons();
		uc.TabStop = false;
		uc.Parent = this;
		uc.Dock = DockStyle.Top;
		uc.Height = 4;
		uc.BackColor = Color.Transparent;
		if(!AppSettings.FullStatusLine) {
			statusBar.Parent = this;
		}
		tintInPar.Parent = this;
		tintInPar.Visible = false;
		tintInPar.Dock = DockStyle.Right;
		// Set from the list's position before the font panel is parented.
		FontIn.FromTop = lv.Top - 1;
		fontInPar.Parent = this;
		fontInPar.Visible = false;
		fontInPar.Dock = DockStyle.Right;
		lv.FontsPanel = fontInPar;
		lv.ColorPanel = tintInPar;
		if(AppSettings.FullStatusLine) {
			statusBar.Parent = this;
		}
		// Toggle buttons start pressed to match their current property values.
		IEnumerator iEnumerator = tb.Buttons.GetEnumerator();
		while(iEnumerator.MoveNext()) {
			ToolBarButton button = (ToolBarButton)iEnumerator.Current;
			if(button.Style == ToolBarButtonStyle.ToggleButton) {
				button.Pushed = (bool)Reflected.GetProperty(this, (string)button.Tag);
			}
		}
		tb.ButtonClick += new ToolBarButtonClickEventHandler(ToolBar_ButtonClick);
	}
}
