/*
 * Main window of a media information viewer. It shows, in a read-only text box, the text that
 * MediaInfo returns for a file, which comes from the command line, the open dialog or a
 * drag-and-drop. The constructor adds three children in a fixed order: a hidden SelfPainted panel,
 * the info panel and the button panel. Later code reaches them as Controls [0], [1] and [2].
 * User-visible strings are public static fields that are looked up by prefix and name through
 * reflection. The static PaintBack paints both this form and SelfPainted, and it caches a gradient
 * colour pair until ResetColor clears it.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using Registry = Microsoft.Win32.Registry;
using CheckKeys = System.Collections.Specialized.StringCollection;

internal class MainForm : Form
	{
	/// <summary>
	/// Native SendMessage, used only by SetTextBoxIndent to send a raw message to the text box
	/// handle.
	/// </summary>
	[DllImport("User32.dll")]
	static extern IntPtr SendMessage (IntPtr hWnd, Int32 message, IntPtr wParam, IntPtr lParam);

	// Non-translated strings
	public static string Copied	= "Copied"		;
	/// <summary>
	/// These fields are read by name through GetString, and SetTypeField can overwrite them, so
	/// renaming a field breaks every lookup that builds its name.
	/// </summary>
	public static string NewFile	= "Open file"		;
	public static string Caption	= "Media Info"		;
	public static string FindDll	= "MediaInfo.dll is not found";
	public static string Associated	= "Done for: {0}";
	public static string CannotMake	= "Cannot make it.\nRun as administrator";

	/// <summary>
	/// AddToFilter reads these as "Filter_" + name, so the Video, Audio, Media and Files suffixes
	/// must match the names passed there.
	/// </summary>
	public static string Filter_Video	= "Video files"		;
	public static string Filter_Audio	= "Audio files"		;
	public static string Filter_Media	= "Media Info"		;
	public static string Filter_Files = "All files";

	/// <summary>
	/// SetControl builds the names "Control_" + name and "ToolTip_" + name from the control name,
	/// so each button or check box needs both fields.
	/// </summary>
	public static string Control_ForAll	= "+"		;
	public static string Control_SetAll	= ">"		;
	public static string Control_MakeIt	= "Make it"	;
	public static string Control_ToPrev	= "Previous"	;

	public static string Control_Exit	= "Exit"	;
	public static string Control_Open	= "Open"	;
	public static string Control_Copy	= "Copy"	;
	public static string Control_Plus	= "Changed"	;
	public static string Control_Wrap	= "Word wrap"	;

	public static string ToolTip_ForAll	= "Set for all. Shift - Clear"	;
	public static string ToolTip_BoxAll	= "Comma separated extensions"	;
	public static string ToolTip_SetAll	= "Fill from typed extensions"	;
	public static string ToolTip_ToPrev	= "Reset to previous. Shift - Associated"	;
	public static string ToolTip_MakeIt	= "Associate or remove. Shift - Remember"	;

	public static string ToolTip_Exit	= "Exit from program (Alt-F4). Shift - Restart"	;
	public static string ToolTip_Open	= "Open file for info (Ctrl-O). Shift - Associate"	;
	public static string ToolTip_Copy	= "Copy into clipboard (Ctrl-C). Shift - Html"		;
	public static string ToolTip_Wrap	= "Long lines - to the next line (Alt-W)"		;
	public static string ToolTip_Plus	= "Show modified media info text (Alt-M)"		;

	/// <summary>
	/// Shared random source used only to pick a hue offset in PaintBack when random colours are
	/// enabled.
	/// </summary>
	static Random random = new Random (DateTime.Now.Millisecond);

	// Main instances
	static bool			isDone;

	/// <summary>
	/// All UI state is static, so PaintBack, ShowText and SetInfoText can be called from other
	/// classes without an instance; only one form can use it at a time.
	/// </summary>
	static ToolTip		toolTip;
	static TextBox			textBox;
	static ColorDialog		colorDialog;
	/// <summary>
	/// Created lazily on the first Open. Ctrl-D sets it back to null so that the filter is rebuilt
	/// from the reloaded extension lists.
	/// </summary>
	internal static OpenFileDialog	fileDialog;

	// Variable constants
	static Color backColor, nextColor;
	/// <summary>
	/// Running x position for placing buttons from right to left in SetControl; zero means no
	/// control has been placed yet.
	/// </summary>
	static int right;
	/// <summary>
	/// showType holds a detected real file type until the next background paint shows it; filePath
	/// and infoText cache the last shown file and its raw MediaInfo text.
	/// </summary>
	static string showType, filePath, infoText;

	/// <summary>
	/// Ends the program once. OnClosing calls this again when Application.Exit closes the form, and
	/// isDone stops a second save and dispose.
	/// </summary>
	public static void Exit (bool restart)
	{
		if (isDone)
			return;

		isDone = true;
		AppSettings.SaveValues (false);
		MediaInfo.Dispose ();

		// A restart happens only when the caller allows it and Shift is held at that moment;
		// otherwise the application exits.
		if (restart && Common.HasShift)
			Application.Restart ();
		else
			Application.Exit ();
	}

	/// <summary>
	/// Returns the value of the public static string field with the given name, or null when no
	/// such field exists.
	/// </summary>
	static string GetString (string name)
	{
		var fld = typeof (MainForm).GetField (name,
			System.Reflection.BindingFlags.Public |
			System.Reflection.BindingFlags.Static);
		return fld == null ? null : (string) fld.GetValue (null);
	}

	/// <summary>
	/// Sets a public static field of this class by name and ignores unknown names, so settings can
	/// replace the display strings.
	/// </summary>
	public static void SetTypeField (string name, object data)
	{
		var fld = typeof (MainForm).GetField (name,
			System.Reflection.BindingFlags.Public |
			System.Reflection.BindingFlags.Static);
		if (fld != null) fld.SetValue (null, data);
	}

	/// <summary>
	/// Builds the window. The order of the Parent assignments fixes Controls [0] as the hidden
	/// association panel, [1] as the text panel and [2] as the button panel.
	/// </summary>
	public MainForm (string[] args)
	{
		SetStyle (ControlStyles.ResizeRedraw | ControlStyles.UserPaint |
			ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

		Icon = new Icon (GetType (), "Project");
		Font = AppSettings.GetFont ("GeneralFont", "Arial", 9);

		// A default font taller than 13 pixels selects the wider sizes used for the panel, the
		// buttons and the form limits.
		bool isLarge = DefaultFont.Height > 13;
		var boxInfo = textBox = new TextBox ();
		var panel = new UserControl ();
		int marginAll = FontHeight;
		DockPadding.All = marginAll;
		toolTip = new ToolTip { ShowAlways = true };

		// Hidden panel that a Shift+Open later fills with the video and audio Registered controls;
		// Escape and ShowInfo hide it again.
		var back = new SelfPainted {
			BorderStyle	= BorderStyle.FixedSingle,
			Parent		= this,
			Visible		= false,
			Bounds		= new Rectangle (marginAll, marginAll, isLarge ? 460 : 420, 300),
		};

		// Info panel
		var control = new UserControl { Parent = this };
		boxInfo.Parent = control;
		boxInfo.ReadOnly = boxInfo.Multiline = true;
		control.Dock = DockStyle.Fill;
		boxInfo.Dock = DockStyle.Fill;
		boxInfo.ScrollBars = ScrollBars.Vertical;
		boxInfo.Font = AppSettings.GetFont ("TextBoxFont", "Lucida Console", 10);
		boxInfo.BackColor = SystemColors.Window;

		// Button panel
		panel.BackColor = Color.Transparent;
		// With marginAll equal to FontHeight and each button FontHeight + 12 high, AddControl
		// leaves a gap of FontHeight above the buttons. For example, FontHeight 15 gives a panel
		// 42 high and a top of 15.
		panel.Height	= marginAll * 2 + 12;
		panel.Dock	= DockStyle.Bottom;
		panel.Parent	= this;
		// The panel must already be the third child, because SetControl adds to Controls [2]. The
		// first control is anchored left and the rest fill from the right: Exit, Open, Copy, then
		// Plus.
		var checkWrap	= AddCheckBox ("Wrap");
		CancelButton	= AddButton ("Exit");
		AcceptButton	= AddButton ("Open");
		AddButton ("Copy");
		var checkPlus	= AddCheckBox ("Plus");
		checkPlus.TextAlign = checkPlus.CheckAlign = ContentAlignment.MiddleRight;
		checkPlus.ThreeState = true;

		// Set main variables
		boxInfo.WordWrap	= checkWrap.Checked = AppSettings.GetState ("WordWrapped");
		// Two flags make three states: Enhancement off gives Unchecked, Enhancement with
		// ChangedPlus gives Checked, and Enhancement alone gives Indeterminate.
		checkPlus.CheckState	=	!AppSettings.GetState ("Enhancement") ? CheckState.Unchecked :
						 AppSettings.GetState ("ChangedPlus") ? CheckState.Checked : CheckState.Indeterminate;

		string size = AppSettings.GetString ("MFormBounds");

		// When no bounds are stored the form is centred at a default size; otherwise the stored
		// invariant rectangle string is parsed and passed through Common.TestBounds.
		if (Common.IsEmpty (size)) {
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = isLarge ? new Size (777, 500) : new Size (700, 450);
		} else {
			StartPosition = FormStartPosition.Manual;
			Bounds = Common.TestBounds (this,
				(Rectangle) new RectangleConverter ().ConvertFromInvariantString (size));
		}

		MinimumSize = isLarge ? new Size (680, 500) : new Size (600, 450);

		// Show media info dialog
		ShowInfo (args.Length == 0 ? null : args [0]);
		// AllowDrop also acts as the "constructed" flag. State_Changed ignores events until it is
		// true, so setting the initial check states above writes no settings and reloads nothing.
		AllowDrop = true;
	}

	protected override void OnSizeChanged (EventArgs ea)
	{
		base.OnSizeChanged (ea);
		GetFormBounds ();
	}

	/// <summary>
	/// Handles both check boxes. Wrap stores and applies word wrap, then sets the text box margin
	/// again. Plus stores its three-state value as two flags and redraws the current file.
	/// </summary>
	void State_Changed (object sender, EventArgs ea)
	{
		var check = (CheckBox) sender;

		if (!AllowDrop)
			return;

		var txtbox = textBox;

		if (check.Name == "Wrap") {
			AppSettings.SetState ("WordWrapped", txtbox.WordWrap = check.Checked);
			SetTextBoxIndent ();
		} else {
			var state = check.CheckState;
			AppSettings.SetState ("Enhancement", state != CheckState.Unchecked);
			AppSettings.SetState ("ChangedPlus", state == CheckState.Checked);
			ShowInfo (filePath);
		}

		txtbox.Focus ();
	}

	/// <summary>
	/// Handles the Exit, Open and Copy buttons. A null sender means a boot-time call to locate
	/// MediaInfo.dll, which is treated as Open without Shift.
	/// </summary>
	internal void Button_Clicked (object sender, EventArgs ea)
	{
		var txtbox = textBox;
		Registered videoTypes, audioTypes;
		OpenFileDialog dial = fileDialog;

		bool isBoot = sender == null;
		string name = isBoot ? "Open" : ((Control) sender).Name;

		// Exit (true) may restart on Shift, and execution still falls through the name checks
		// below, none of which match "Exit".
		if (name == "Exit") Exit (true);
		bool hasShift = Common.HasShift;

		if (name == "Copy") {
			// Copy all text to clipboard
			string text = hasShift ? SetInfoText (infoText, true) :
				txtbox.SelectionLength != 0 ? txtbox.SelectedText : txtbox.Text;

			// With Shift the copied text is the HTML table built from infoText; otherwise it is
			// the selection, or the whole text when nothing is selected.
			if (!Common.IsEmpty (text)) {
				Clipboard.SetText (text);
				ShowText ("Copied", true);
			}

			txtbox.Focus ();
		}

		if (name == "Open")
		{
			// Open new file and show info
			int index = 3;

			// Find types for dialog title
			bool emptyV, emptyA;
			// index starts at 3, the position of the Media entry among Video, Audio, Media and
			// Files in the 1-based filter. Each missing extension list removes one earlier entry:
			// with no audio list the filter is Video|Media|Files and index becomes 2.
			string typesV = AppSettings.GetString ("VExtensions");
			string typesA = AppSettings.GetString ("AExtensions");

			// A list shorter than three characters counts as empty and becomes "", which makes
			// AddToFilter skip it.
			if (emptyV = Common.Length (typesV) < 3) {
				index --;
				typesV = "";
			}

			if (emptyA = Common.Length (typesA) < 3) {
				index --;
				typesA = "";
			}

			// Shift+Open shows the association panel instead of a dialog. The two Registered
			// controls are created on first use and reused afterwards.
			if (hasShift && !isBoot) {
				// Make controls or update types
				var pairPanel = Controls [0];
				var pairControls = pairPanel.Controls;

				if (pairControls.Count == 0) {
					// Controls for media association
					Size size = pairPanel.ClientSize;
					int midGap = FontHeight / 2;
					int center = size.Width / 2;
					videoTypes = new Registered ("V");
					audioTypes = new Registered ("A");

					// Each half is center + midGap wide and audio starts at center - midGap, so
					// the two halves overlap by one FontHeight in the middle.
					audioTypes.Left = center - midGap;
					videoTypes.Size = audioTypes.Size = new Size (center + midGap, size.Height);
					audioTypes.Parent = videoTypes.Parent = pairPanel;
				} else {
					videoTypes = (Registered) pairControls [0];
					audioTypes = (Registered) pairControls [1];
				}

				// An empty list always gets association bits 0, whatever value was stored.
				videoTypes.SetTypes (typesV, !emptyV ? AppSettings.GetInt32 ("VAssociated") : 0, 0);
				audioTypes.SetTypes (typesA, !emptyA ? AppSettings.GetInt32 ("AAssociated") : 0, 0);
				pairPanel.Visible = true;
				pairPanel.Focus ();

				return;
			}

			// Filter entries are added in the order Video, Audio, Media, Files. That order is what
			// the boot-time index above relies on.
			if (dial == null) {
				string filter = null;

				dial = fileDialog = new OpenFileDialog ();
				filter = AddToFilter ("Video", typesV, filter);
				filter = AddToFilter ("Audio", typesA, filter);
				filter = AddToFilter ("Media", "MediaInfo.dll", filter);
				filter = AddToFilter ("Files", null, filter);
				dial.RestoreDirectory = true;
				dial.Filter = filter;
			}

			// At boot the dialog is preset to look for MediaInfo.dll under Program Files with the
			// Media filter; otherwise it restores the last filter, file and folder.
			if (isBoot) {
				dial.Title		= FindDll;
				dial.FilterIndex	= index;
				dial.FileName		= "MediaInfo.dll";
				dial.InitialDirectory	= Environment.GetFolderPath (Environment.SpecialFolder.ProgramFiles);
			} else {
				dial.Title		= NewFile;
				dial.FilterIndex	= AppSettings.GetInt32 ("FilterIndex");
				dial.FileName		= filePath;
				dial.InitialDirectory	= AppSettings.GetString ("FilesFolder");
			}

			if (dial.ShowDialog () == DialogResult.OK) {
				string path = dial.FileName;

				// Picking MediaInfo.dll, even outside boot, stores its folder as the library path
				// instead of showing info for it.
				if (isBoot || Common.TheSame (Path.GetFileName (path), "MediaInfo.dll")) {
					string dir = MediaInfo.FindMediaPath (Path.GetDirectoryName (path), true);

					if (dir != null)
						AppSettings.SetString ("LibraryPath", dir);
				} else {
					// Open chosen file with media info
					AppSettings.SetString ("FilterIndex", dial.FilterIndex.ToString ());
					ShowInfo (path);
				}
			}

			txtbox.Focus ();
		}
	}

	/// <summary>
	/// Builds the registry path of this program's shell verb for an extension. It reads the default
	/// value of HKCR\.ext as the ProgID and falls back to ext + "file": "mkv" with no ProgID gives
	/// mkvfile\shell\ProductName. Returns null when .ext does not exist.
	/// </summary>
	public static string GetPath (string ext)
	{
		var root	= Registry.ClassesRoot.OpenSubKey ("." + ext, false);
		if (root == null) return null;
		string progid	= (string) root.GetValue (null);
		root.Close ();

		return Path.Combine (Common.IsEmpty (progid) ? ext + "file" : progid,
			"shell\\" + Application.ProductName);
	}

	/// <summary>
	/// Reports whether the shell verb key exists and, when delete is true, removes the whole
	/// subtree as well.
	/// </summary>
	public static bool Registered (string ext, bool delete)
	{
		string path	= GetPath (ext);
		var registry	= Registry.ClassesRoot;
		var sub		= path == null ? null : registry.OpenSubKey (path, false);
		if (sub == null) return false;
		sub.Close ();

		if (delete)
			registry.DeleteSubKeyTree (path);

		return true;
	}

	/// <summary>
	/// Bit i of bits decides extension i of the comma list: set means register the verb, clear
	/// means remove it. For "avi,mkv" with bits 2, avi is removed and mkv is registered with the
	/// command "exe path" "%l".
	/// </summary>
	public static bool Associate (string types, int bits)
	{
		if (Common.IsEmpty (types))
			return true;

		string[] exts = types.Split (",".ToCharArray ());

		for (int i = 0; i < exts.Length; i ++) {
			RegistryKey path = null,
				    comm = null;

			string ext = exts [i];
			try {
				// The shift count of 1 << i uses only its low five bits, so only the first 32
				// extensions get distinct bits.
				if ((bits & (1 << i)) == 0) {
					Registered (ext, true);
				} else {
					path = Registry.ClassesRoot.CreateSubKey (GetPath (ext));
					comm = path.CreateSubKey ("command");
					comm.SetValue (null, '"' + Application.ExecutablePath + "\" \"%l\"");
				}
			} catch {
				// The first failure stops the loop and returns false, leaving later extensions
				// unchanged; finally still closes any keys that were opened.
				return false;
			} finally {
				if (comm != null)
					comm.Close ();

				if (path != null)
					path.Close ();
			}
		}

		return true;
	}

	/// <summary>
	/// Appends one "label|pattern" pair to a dialog filter string. A null list gives *.*, a list
	/// containing a dot is used as is, and "avi,mkv" becomes *.avi;*.mkv. An empty list adds
	/// nothing.
	/// </summary>
	static string AddToFilter (string name, string types, string filter)
	{
		if (types != "") {
			string extensions = types == null ? "*.*" :
				types.Contains (".") ? types : null;

			if (extensions == null) {
				var exts = types.Split (",".ToCharArray ());

				foreach (var ext in exts) {
					if (extensions != null) extensions += ";";
					extensions += "*." + ext;
				}
			}

			// A separating bar is needed only when the filter already has entries.
			if (filter != null) filter += '|';

			filter += GetString ("Filter_" + name) + '|' + extensions;
		}

		return filter;
	}

	protected override void OnHandleCreated (EventArgs ea)
	{
		// Tag stays null until the form is first visible. Until then the window is fully
		// transparent, so it does not appear before it is ready.
		if (Tag == null) {
			AllowTransparency = true;
			Opacity = 0.0;
		}

		base.OnHandleCreated (ea);
	}

	protected override void OnLoad (EventArgs ea)
	{
		// Hides the form while Tag is null. OnVisibleChanged later sets Tag and restores full
		// opacity once the form becomes visible.
		if (Tag == null)
			Visible = false;

		SetTextBoxIndent ();
		base.OnLoad (ea);
	}

	protected override void OnVisibleChanged (EventArgs ea)
	{
		base.OnVisibleChanged (ea);

		// Make transparency dissapper
		if (Visible && Tag == null) {
			// Setting Tag makes this one-time: later visibility changes and handle re-creation
			// leave opacity alone.
			Tag = "";
			Opacity = 1.0;
			AllowTransparency = false;
		}
	}

	protected override void OnActivated (EventArgs ea)
	{
		base.OnActivated (ea);
		textBox.Focus ();
	}

	/// <summary>
	/// Accepts only a drop of exactly one file; any other drop gives null, so OnDragOver shows no
	/// copy effect.
	/// </summary>
	static string GetDragAndDropPath (DragEventArgs ea)
	{
		string[] data = ea.Data.GetDataPresent (DataFormats.FileDrop) ?
			(string[]) ea.Data.GetData (DataFormats.FileDrop) : null;

		return (data == null || data.Length != 1) ? null : data [0];
	}

	protected override void OnDragOver (DragEventArgs ea)
	{
		base.OnDragOver (ea);

		if (GetDragAndDropPath (ea) != null)
			ea.Effect = DragDropEffects.Copy;
	}

	protected override void OnDragDrop (DragEventArgs ea)
	{
		base.OnDragDrop (ea);
		ShowInfo (GetDragAndDropPath (ea));
		Activate ();
	}

	protected override void OnMove (EventArgs ea)
	{
		base.OnMove (ea);
		GetFormBounds ();
	}

	protected override void OnClosing (CancelEventArgs ea)
	{
		Exit (true);
		base.OnClosing (ea);
	}

	/// <summary>
	/// Keyboard shortcuts. Escape goes back step by step; function keys, Ctrl and Alt combinations
	/// run commands; anything unhandled goes to the base class.
	/// </summary>
	protected override bool ProcessDialogKey (Keys keyData)
	{
		// Shortcuts
		string name;
		ColorDialog dialog;
		Keys code = keyData & Keys.KeyCode, keys = keyData & Keys.Modifiers;

		// Exclude numerpad-5 as OemClear
		if (code == Keys.Clear)
			code = Keys.NumPad5;

		var txtbox = textBox;
		var pairPanel = Controls [0];

		// Escape first hides the association panel, then clears a selection, then focuses the text
		// box, and only then falls through to normal Escape handling.
		if (code == Keys.Escape) { // Go back - hide, select, focus, false
			if (pairPanel.Visible)
				pairPanel.Visible = false;
			else
			if (txtbox.SelectionLength != 0)
				txtbox.SelectionLength = 0;
			else
			if (!txtbox.Focused)
				txtbox.Focus ();
			else
				return base.ProcessDialogKey (keyData);

			return true;
		}

		// Only keys at or above Space are checked, so keys such as Tab and Enter go straight to
		// the base handling.
		if (code >= Keys.Space) {
			bool isCaps = (keys & Keys.Shift  ) != 0;
			bool isCtrl = (keys & Keys.Control) != 0;

			// Non-shift / control ones
			switch (code) {
			case Keys.F4: Exit (true); return true;
			case Keys.F1: Program.OpenProcess ("MediaInfo.txt"); return true;
			case Keys.F2: Program.OpenProcess ("MediaInfo.ini"); return true;
			case Keys.F3: Program.OpenProcess (Path.GetDirectoryName (Application.ExecutablePath)); return true;
			}

			// The button panel; its controls are found by the names given in SetControl.
			var foundControls = Controls [2].Controls;

			// Ctrl ones
			if (isCtrl) { 
				// Ctrl-S saves and Ctrl-D loads settings, with Shift passed through to
				// AppSettings. Both end by recomputing the colours and showing the colour setting.
				if (code == Keys.S || code == Keys.D) {
					if (code == Keys.S)
						AppSettings.SaveValues (isCaps);
					else {
						AppSettings.LoadValues (isCaps);
						fileDialog = null;
					}

					ResetColor (true);
					return true;
				}

				if ((name =	code == Keys.O ? "Open" :
						code == Keys.C ? "Copy" : null) != null)
				{
					// Reopen with new settings or refresh
					((Button) foundControls [name]).PerformClick ();
					return true;
				}
			}

			// Alt ones - on concrete controls
			if (keys == Keys.Alt) {
				bool isDark = AppSettings.GetState ("UseDarkMode");

				if ((name =	code == Keys.W ? "Wrap"			:
						code == Keys.M ? "Plus"			:
						code == Keys.E ? "RealFileExt"		:
						code == Keys.T ? "TopLeftEdge"		:
						code == Keys.U ? "UseDarkMode"		:
						code == Keys.A ? "ActiveColor"		:
						code == Keys.R ? "RunMultiple"		:
						code == Keys.O ? (isDark ? "RandomBlack" : "RandomLight") : null) != null)
				{
					// Change settings
					var chek = foundControls [name] as CheckBox;

					if (chek != null) {
						CheckState checkState = chek.CheckState;
						// Cycles a check box from Unchecked to Checked, then to Indeterminate when
						// it is three-state, then back to Unchecked. Changing the state raises
						// State_Changed, which stores the setting.
						chek.CheckState = checkState == CheckState.Unchecked ? CheckState.Checked :
							checkState == CheckState.Checked && chek.ThreeState ? CheckState.Indeterminate : CheckState.Unchecked;
					} else {
						// Names without a check box are plain flags. After toggling, RunMultiple
						// is saved immediately, TopLeftEdge sets the margin again, and the rest
						// trigger a colour recompute.
						AppSettings.SetState (name, !AppSettings.GetState (name));

						if (name == "RunMultiple")
							AppSettings.SaveValues (false);
						else
						if (name == "TopLeftEdge")
							SetTextBoxIndent ();
						else
							ResetColor (false);

						ShowHelp (name);
					}

					return true;
				}

				// Font and help color dialogs
				if (code == Keys.C) 
				{
					// The colour dialog is created once and reused. It starts from the current
					// back colour.
					if ((dialog = colorDialog) == null)
						dialog = colorDialog = new ColorDialog { FullOpen = true, AnyColor = true };

					dialog.Color = backColor;

					if (dialog.ShowDialog (this) == DialogResult.OK) {
						Color color = dialog.Color;

						if (!Common.IsEmpty (color)) {
							// In ActiveColor mode only the luminance of the chosen colour is kept,
							// because the hue comes from the system colour; otherwise the whole
							// colour is stored as an invariant string.
							if (AppSettings.GetState ("ActiveColor")) {
								int h, l, s;

								Common.ColorRGBToHLS (color.ToArgb (), out h, out l, out s);
								AppSettings.SetString (isDark ? "InBlackLuma" : "InLightLuma", l.ToString ());
							} else
								AppSettings.SetString (isDark ? "InBlackMode" : "InLightMode",
									new ColorConverter ().ConvertToInvariantString (color));

							ResetColor (true);
						}
					}

					return true;
				}

				// Reset to the previous HLS
				if (code == Keys.N) {
					// Alt-N only clears the cached colour, so the saved settings are read again
					// and a new random hue is drawn if that option is on.
					ResetColor (false);
					return true;
				}
			}

			// Moving with numPad arrows but also alt
			bool isArrow	= code >= Keys.PageUp && code <= Keys.Down;
			// NumPad1 to NumPad9 map directly to positions 1 to 9, while arrow and page keys are
			// converted by parsing their name in MoveKeys. Ctrl is passed to MoveInScreen as an
			// extra option.
			bool isNumLock	= code >= Keys.NumPad1 && code <= Keys.NumPad9;

			if ((keys & Keys.Alt) != 0 && (isNumLock || isArrow)) {
				Common.MoveInScreen (this, (ScreenPosition) Enum.ToObject (typeof (ScreenPosition),
					isNumLock ? (int) code - (int) Keys.NumPad1 + 1 : (int) Enum.Parse (typeof (MoveKeys), code.ToString ())),
					isCtrl);
				return true;
			}
		}

		return base.ProcessDialogKey (keyData);
	}

	/// <summary>
	/// Emptying backColor makes the next PaintBack compute the colours again; Refresh forces that
	/// paint at once.
	/// </summary>
	void ResetColor (bool help)
	{
		// Reset current color
		backColor = Color.Empty;
		Refresh ();

		if (help) ShowHelp ("ActiveColor");
	}

	protected override void OnPaintBackground (PaintEventArgs ea)
	{
		// Check here, they're static
		bool isInactive = Common.IsEmpty (nextColor);

		// isInactive is read before PaintBack because PaintBack fills nextColor. Shown code never
		// clears nextColor, so help appears only on the first paint when no file is loaded. A
		// pending real-type note is shown once and then dropped.
		if (PaintBack (ClientRectangle, ea.Graphics)) {
			if (showType != null)
				ShowText (showType, false);

			// Show loaded file type and reset it
			showType = null;

			// Show help if no file with either color
			if (isInactive && Common.IsEmpty (filePath))
				ShowHelp ("ActiveColor");
		}
	}

	/// <summary>
	/// Paints a diagonal gradient into rect and returns false, without painting, after Exit or for
	/// an empty rectangle. Colours are computed only when backColor is empty and are then reused by
	/// every later paint, including SelfPainted ones.
	/// </summary>
	public static bool PaintBack (Rectangle rect, Graphics grfx)
	{
		// Paint background, for all my dialogs too, public rect only
		Color color = backColor;

		if (isDone || rect.Width == 0 || rect.Height == 0)
			return false;

		RegistryKey reg;
		object value;

		if (Common.IsEmpty (color)) {
			bool dark = AppSettings.GetState ("UseDarkMode");

			if (AppSettings.GetState ("ActiveColor")) {
				// Windows colors
				if ((reg = Registry.CurrentUser.OpenSubKey
					("Software\\Microsoft\\Windows\\DWM", false)) != null)
				{
					// The system colorization value is read as an int ARGB, and alpha is forced to
					// 255 so the gradient is opaque.
					if ((value = reg.GetValue ("ColorizationColor")) != null)
						color = Color.FromArgb (255, Color.FromArgb ((int) value));

					reg.Close ();
				}

				color = Common.IsEmpty (color) ?
					SystemColors.ActiveCaption : color;

				// The luminance stored from the Alt-C dialog is applied to the system colour,
				// separately for dark and light mode.
				color = Common.LumColor (color, AppSettings.GetInt32 (dark ? "InBlackLuma" : "InLightLuma"));
			} else {
				// Ini colors
				string html = AppSettings.GetString (dark ? "InBlackMode" : "InLightMode");
				// Default colour when the setting is empty or cannot be parsed. A stored value is
				// tried as a known colour name, then as HTML, then through ColorConverter; if all
				// of these fail the default stays.
				color = dark ? Color.Gray : Color.Linen;

				if (!Common.IsEmpty (html)) {
					Color initial = Color.FromName (html);

					if (initial.IsKnownColor)
						color = initial;
					else
					try {
						try {
							color = ColorTranslator.FromHtml (html);
						} catch {
							color = (Color) new ColorConverter ().ConvertFromInvariantString (html);
						}
					} catch {
					}
				}

				// To make it colorful
				if (AppSettings.GetState (dark ? "RandomBlack" : "RandomLight"))
					color = Common.HueColor (color, random.Next (0, 240));

				// SystemColors.Control is the final fallback if the colour is still empty.
				color = Common.IsEmpty (color) ? SystemColors.Control : color;
			}

			// Create and save gradient color pair
			nextColor = Common.ColorAdjustLuma (backColor = color, 80);

			// The second colour is the first with its luminance adjusted by 80. For a back colour
			// brighter than 0.55 the pair is swapped, which changes which end of the gradient the
			// adjusted colour is on.
			if (backColor.GetBrightness () > 0.55) {
				color = backColor;
				backColor = nextColor;
				nextColor = color;
			}
		}

		// Paint with gradient from primary to next color
		var brush = new LinearGradientBrush (rect, backColor, nextColor, LinearGradientMode.ForwardDiagonal);
		grfx.FillRectangle (brush, rect);
		brush.Dispose ();
		return true;
	}

	/// <summary>
	/// Gives a control its name, its text from Control_ + name and its tooltip from ToolTip_ +
	/// name. The name is assigned before the text lookup that uses it.
	/// </summary>
	public static void SetControl (Control control, string name)
	{
		// Set tool tip and text
		toolTip.SetToolTip (control, GetString ("ToolTip_" + name));
		control.Text = GetString ("Control_" + (control.Name = name));
	}

	void AddControl (Control parent, Control control, string name)
	{
		SetControl (control, name);

		control.Parent	= parent;
		// Bottom-aligns the control in its parent with a height of FontHeight + 12.
		control.Top	= parent.Height - (control.Height = FontHeight + 12);
	}

	Button AddButton (string name)
	{
		return (Button) SetControl (new Button (), name);
	}

	CheckBox AddCheckBox (string name)
	{
		return (CheckBox) SetControl (new CheckBox (), name);
	}

	/// <summary>
	/// Adds a button or check box to the button panel. The first control is anchored left. Each
	/// later one is placed right to left from the panel's right edge with a FontHeight gap: with
	/// width 800, a 100-wide Exit gets Left 700, and the next control ends at 700 - FontHeight.
	/// </summary>
	Control SetControl (ButtonBase control, string name)
	{
		var	check	= control as CheckBox;
		var 	panel	= Controls [2];

		AddControl (panel, control, name);
		bool isLarge	= DefaultFont.Height > 13;

		if (check == null) {
			control.Width	= isLarge ? 110 : 100;
			control.Click	+= new EventHandler (Button_Clicked);
		} else {
			check.Top += 1;
			check.Width = isLarge ? 130 : 120;
			check.CheckStateChanged += new EventHandler (State_Changed);
		}

		if (right == 0) {
			// First
			control.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			right = panel.Width;
		} else {
			control.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			control.Left = right = right - control.Width;
			right -= FontHeight;
		}

		return control;
	}

	/// <summary>
	/// Shows the setting name with its current stored value, joined by " : ".
	/// </summary>
	static void ShowHelp (string name)
	{
		ShowText (Common.AddNext (name, AppSettings.GetString (name), " : "), false);
	}

	/// <summary>
	/// Shows a 3-second tooltip just above and left of the text box; when named is true, name is a
	/// string-field name to look up.
	/// </summary>
	static void ShowText (string name, bool named)
	{
		toolTip.Show (named ? GetString (name) : name, textBox, new Point (-12, -12), 3000);
	}

	/// <summary>
	/// Loads and shows info for a path and sets the window title. A null path only updates the
	/// title from the current file.
	/// </summary>
	void ShowInfo (string path)
	{
		string type	= null;
		BinaryReader rdr= null;

		if (path != null) {
			// Update media info control
			bool theSame	= path == filePath && !Common.IsEmpty (infoText);
			string text	= theSame ? infoText : MediaInfo.GetInfo (path);

			// Always hide full pare control as msc settings are changed
			Controls [0].Visible = false;

			// Empty MediaInfo text leaves the previous file, text and folder unchanged.
			if (!Common.IsEmpty (text)) {
				// Show and save text and path
				SetInfoText (infoText = text, false);
				AppSettings.SetString ("FilesFolder", Path.GetDirectoryName (filePath = path));

				// Check the real file type by its signature
				if (AppSettings.GetState ("RealFileExt")) {
					string ext = Path.GetExtension (path).TrimStart ('.');
					bool ckAvi = Common.TheSame (ext, "avi");
					bool ckMkv = Common.TheSame (ext, "mkv");

					// Only .avi and .mkv files are checked. A type is reported only when the first
					// four bytes match the other format, so an .mkv file with the RIFF signature
					// gets " (avi)".
					if (ckAvi || ckMkv) {
						try {
							var stream = new FileStream (path, FileMode.Open, FileAccess.Read, FileShare.Read);
							// The four bytes are read as a little-endian uint. A short or
							// unreadable file throws and is silently skipped, and no type is
							// reported.
							uint bits = (rdr = new BinaryReader (stream)).ReadUInt32 ();

							// RIFF and EBML signatures
							if (!ckAvi && bits == 0x46464952)
								type = "avi";

							if (!ckMkv && bits == 0xA3DF451A)
								type = "mkv";

							// Show the type if any
							if (!theSame)
								showType = type;

							if (type != null) type = string.Format (" ({0})", type);
						} catch {
						}

						if (rdr != null) rdr.Close ();
					}
				}

				// Reset color for reason
				if (!theSame)
					ResetColor (false);
			}
		}

		// Title is the caption plus ". " and the file name, plus any detected type in parentheses.
		Text = Common.AddNext (Caption, Path.GetFileName (filePath), ". ") + type;
	}

	/// <summary>
	/// Rebuilds MediaInfo text. With html it returns an HTML table and leaves the text box alone;
	/// otherwise it writes the result into the text box and returns null. Plain text goes through
	/// unchanged unless Enhancement is set.
	/// </summary>
	public static string SetInfoText (string text, bool html)
	{
		if (Common.IsEmpty (text)) return null;

		// Process text if needed
		if (AppSettings.GetState ("Enhancement") || html) {
			// "first" collects the output lines; "keys" maps "section.name" to value and holds ""
			// for a section header. NameValueCollection joins the values of a repeated key with a
			// comma.
			CheckKeys first = new CheckKeys ();
			NameValueCollection keys = new NameValueCollection ();
			bool changed = AppSettings.GetState ("ChangedPlus") || html;
			string header = null;
			bool isEmpty = false;
			int nameMax = 0;

			// First parse
			foreach (string line in text.Split ("\n".ToCharArray ()))
			{
				text = line.Trim ();
				bool empty = Common.IsEmpty (text);

				// A line is skipped only when it and the line before it are both empty, so runs of
				// blank lines collapse to one.
				if (!(isEmpty & (isEmpty = empty))) {
					// Lines starting with '-' are dropped, so old underlines are never copied;
					// headers get a new underline one character longer than the header.
					if (empty || text [0] != '-') {
						if (!changed) first.Add (text);

						if (!isEmpty) {
							string name, value;

							// GetParts splits at the colon and widens nameMax to the longest name.
							// For example "Width : 1 920" under the header "Video" is stored as
							// key "Video.Width".
							if (Common.GetParts (text, ':', '\0', out name, out value, ref nameMax)) {
								keys.Add (Common.AddNext (header, name, "."), value);
							} else {
								// Not with colon and not empty
								keys.Add (header = text, "");

								if (!changed)
									first.Add (new string ('-', text.Length + 1));
							}
						}
					}
				}
			}

			// Changed mode rebuilds everything from keys, padding names to nameMax. With nameMax
			// 10 the format is "{0,-10} : {1}", and in the HTML row the colon starts the second
			// cell.
			if (changed) {
				if (html) first.Add ("<table>");

				header = AppSettings.GetString ("SectionHtml");
				string format = "{0,-" + nameMax.ToString () + "} : {1}";
				string lines = "<tr><td>" + format.Replace (" : ", " </td><td>: ") + "</td></tr>";

				foreach (string key in keys.AllKeys) {
					text = keys [key];
					int pos;

					if (Common.IsEmpty (text)) {
						// A blank separator goes before each section except the first; in HTML the
						// opening <table> line is already counted, so the check is Count > 1.
						if (first.Count > 1) first.Add (html ? "<tr><td>&nbsp;</td></tr>" : "");
						first.Add (string.Format (html ? header : "{0}", key));
						if (!html) first.Add (new string ('-', key.Length));
					} else {
						// The section prefix is removed up to the first dot, so only the field
						// name is shown.
						first.Add (string.Format (html ? lines :
							format, (pos = key.IndexOf ('.')) < 0 ? key : key.Substring (pos + 1), text));
					}
				}

				if (html) first.Add ("</table>");
				first.Add ("");
			}

			string[] texts = new string [first.Count];
			first.CopyTo (texts, 0);
			text = string.Join ("\r\n", texts);
			if (html) return text;
		}

		textBox.Text = text;
		textBox.Select (0, 0);
		return null;
	}

	/// <summary>
	/// Saves bounds only in the normal window state, so minimised or maximised bounds never replace
	/// the restore size.
	/// </summary>
	void GetFormBounds ()
	{
		if (WindowState == FormWindowState.Normal)
			AppSettings.SetString ("MFormBounds", new RectangleConverter ().ConvertToInvariantString (Bounds));
	}

	// Indent of display text in text box from its border
	public static void SetTextBoxIndent ()
	{
		// Acts only when TopLeftEdge is set; turning the option off sends nothing.
		if (AppSettings.GetState ("TopLeftEdge"))
			SendMessage (textBox.Handle, 0xD3, new IntPtr (1), new IntPtr (2));
	}
	}

// Form for back painting of finding controls in format V & A
internal class SelfPainted : UserControl
	{
	/// <summary>
	/// Panel used for the hidden association area; it paints its background through
	/// MainForm.PaintBack so it matches the form's gradient and colour cache.
	/// </summary>
	public SelfPainted ()
	{
		SetStyle (ControlStyles.UserPaint | ControlStyles.DoubleBuffer |
			ControlStyles.AllPaintingInWmPaint, true);
	}

	protected override void OnPaintBackground (PaintEventArgs ea)
	{
		MainForm.PaintBack (ClientRectangle, ea.Graphics);
	}
}
