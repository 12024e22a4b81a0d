/*
 * Base window class that registers every constructed form in a static list guarded by a monitor.
 * Static helpers find, create, refresh, clear or dispose forms by type name while holding that
 * lock through ForForms and LetForms pairs. Each form restores its saved bounds and offset from
 * Options when its handle is created, tracks them on move and resize, and writes them back while
 * closing. Dialog keys are split into static modifier flags that ProcessKey reads to move or align
 * the form, open helper windows, or toggle named settings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

//------------------------------------------------------------------------------

public class BaseForm : NextForm {

  /// <summary>
  /// Used by RunScreenSaver to post a system command without waiting for it to be handled.
  /// </summary>
  [DllImport("User32.dll")]
	public static extern int PostMessage(IntPtr hWnd, int nMsg,
		IntPtr wParam, IntPtr lParam);

  public static BaseForm GetForm(string typeName) {
    return GetForm(typeName, null);
  }

  public static BaseForm GetForm(string typeName, Control owner) {
    return GetForm(typeName, owner, true);
  }

  /// <summary>
  /// Releases the lock taken by ForForms; it must run on the same thread, once for each ForForms
  /// call.
  /// </summary>
  protected static void LetForms() {
    Monitor.Exit(items.SyncRoot);
  }

  /// <summary>
  /// Takes the list lock and hands back an enumerator over it. Because Monitor is reentrant,
  /// GetForm can call this while RemoveForm already holds the lock.
  /// </summary>
  protected static IEnumerator ForForms() {
    Monitor.Enter(items.SyncRoot);
    return items.GetEnumerator();
  }

  /// <summary>
  /// Returns the first valid form of the named type whose owner matches, or any such form when
  /// create is false. A form whose owner differs is re-parented only when the recorded owner name
  /// matches the new owner's name. For an orphan, that recorded name is the Tag set by RemoveForm.
  /// Without a match, a new instance is created only when create is true. form is reset to null at
  /// the end of each pass that does not break, so it is non-null after the loop only on a match.
  /// </summary>
  protected static BaseForm GetForm(string typeName, Control control,
                                                                 bool create) {
    var owner = control == null ? null : control.FindForm();
    var name = Common.GetFormName(owner);
    var items = ForForms();
    BaseForm form = null;
    while (items.MoveNext()) {
      form = (BaseForm)items.Current;
      if (Common.IsValid(form) && form.GetType().Name == typeName) {
        var lastOwner = form.Owner;
        if (lastOwner == owner || !create)
          break;
        if (name == (lastOwner == null?form.Tag as string:Common.GetFormName(lastOwner))) {
          form.Owner = null;
          form.Owner = owner;
          break;
        }
      }
      form = null;
    }
    if (form == null) {
      if (create) {
        // The type name must be resolvable in the program's assembly (the entry one when it runs
        // alone); CreateInstance returns null for an unknown name, and the cast then yields null.
        form = (BaseForm)typeof(BaseForm).Assembly.CreateInstance(typeName);
        form.Owner = owner;
      }
    }
    LetForms();
    return form;
  }

  /// <summary>
  /// The lock is held across the whole loop. Each found form is taken out of the list, so the next
  /// GetForm call finds the following one. Owned forms keep their owner's name in Tag, which lets
  /// GetForm reattach them later to an owner with the same name. Forms that Common.IsValid rejects
  /// are not matched, so they stay in the list.
  /// </summary>
  public static void RemoveForm(string typeName) {
    ForForms();
    BaseForm form;
    while ((form = GetForm(typeName, null, false)) != null) {
      items.Remove(form);
      var name = Common.GetFormName(form);
      foreach (Form owned in form.OwnedForms) {
        owned.Tag = name;
        owned.Owner = null;
      }
      form.Dispose();
    }
    LetForms();
  }

  /// <summary>
  /// Closes owned forms first, depth first, then hides and closes this one. Returns false without
  /// doing anything when Common.IsUsable rejects the form.
  /// </summary>
  public static bool CloseForm(Form form) {
    if (!Common.IsUsable(form))
      return false;
    foreach (Form owned in form.OwnedForms)
      CloseForm(owned);
    form.Hide();
    form.Close();
    return true;
  }

  /// <summary>
  /// Reapplies the current language strings and tooltips to every valid registered form.
  /// </summary>
  public static void RefreshForms() {
    var items = ForForms();
    while (items.MoveNext()) {
      var form = (BaseForm)items.Current;
      if (Common.IsValid(form))
        Strings.ApplyLanguage(form, form.toolTip);
    }
    LetForms();
  }

  /// <summary>
  /// Repaints visible forms that are not simple; the main form only when full is set.
  /// Exceptions from a form stop the pass but still release the lock and clear ForceRefresh.
  /// </summary>
  public static void RefreshForms(bool full) {
    var items = ForForms();
    try {
      while (items.MoveNext()) {
        BaseForm form = (BaseForm)items.Current;
        if (Common.IsVisible(form) && !form.simpleForm) {
          if (full || !form.IsMainForm)
            form.RefreshForm(false);
        }
      }
    }
    catch {
    }
    LetForms();
    // Cleared only after the pass, so a global force request makes RefreshForm repaint every form
    // in this one pass.
    ForceRefresh = false;
  }

  /// <summary>
  /// Unlike the other helpers, this matches by runtime type name alone, without the Common.IsValid
  /// check.
  /// </summary>
  public static void ClearItemsIn(string typeName) {
    var items = ForForms();
    while (items.MoveNext()) {
      var form = (BaseForm)items.Current;
      if (form.GetType().Name == typeName)
        form.ClearItems();
    }
    LetForms();
  }

  /// <summary>
  /// Scans open forms from last to first, so the most recently opened modal form wins. Without a
  /// modal form it returns the program's main form, and falls back to the framework's active form
  /// when that is null.
  /// </summary>
  public static Form ActiveForm {
    get {
      Form form;
      var forms = Application.OpenForms;
      for (var i = forms.Count - 1; i >= 0; --i) {
        form = forms[i];
        if (form.Modal)
          return form;
      }
      form = Program.TheForm;
      return form == null ?Form.ActiveForm :form;
	}
  }

  protected static void SetInterface() {
    SetInterface("Refresh");
  }

  /// <summary>
  /// "Refresh" means reload the current language rather than switch to a new one. An empty name, or
  /// one equal to the current language, changes nothing. Otherwise every registered form is
  /// relabelled.
  /// </summary>
  protected static void SetInterface(string name) {
    if (!Common.IsEmpty(name) && Strings.Language != name) {
      if (name == "Refresh")
        Strings.RefreshCurrent();
      else
        Strings.Language = name;
      RefreshForms();
    }
  }

  //----------------------------------------------------------------------------

  public ToolTip toolTip = Common.CreateToolTip();

  /// <summary>
  /// The font is set before FontHeight is read, so baseSize reflects the configured font. menuS
  /// defaults to the form itself as the anchor for context menus. Manual start position leaves
  /// placement to LoadBounds and the centering code.
  /// </summary>
  protected BaseForm() {
    AppConfig.SetFont(this);
    twoSizes = (baseSize = FontHeight) * 2;
    menuS = this;
    MaximizeBox = false;
    Program.AutoScaled(this);
    ForForms();
    items.Add(this);
    LetForms();
    Icon = Resources.GetIcon("Project");
    StartPosition = FormStartPosition.Manual;
  }

  //----------------------------------------------------------------------------

  bool ToMainForm {
    // True only for a non-main form, when aligning to the main form is configured and the main
    // form is usable.
    get { return AppConfig.ToMainForm && MainIsVisible && !IsMainForm; }
  }

  bool CenterForm {
    get { return AppConfig.CenterForms && centerForm && !WithPosition; }
  }

  new protected static bool MainIsVisible {
    get { return Common.IsUsable(Program.TheForm); }
  }

  //----------------------------------------------------------------------------

  protected void Accept() {
    DialogResult = DialogResult.OK;
  }

  /// <summary>
  /// InSettings(false) runs whatever the dialog result; both OK and Yes count as accepted.
  /// </summary>
  public bool RequestValues() {
    var result = ShowDialog();
    InSettings(false);
    return result == DialogResult.OK || result == DialogResult.Yes;
  }


  public bool Exit(bool exit) {
    return Exit(exit, false);
  }

  /// <summary>
  /// OnFormClosing consults this for the main form only and cancels the close when it returns
  /// false.
  /// </summary>
  public virtual bool Exit(bool exit, bool restart) {
    return true;
  }

  //----------------------------------------------------------------------------

  public virtual void InSettings(bool apply) {
  }

  public virtual void UpdateView(string name) {
  }

  //----------------------------------------------------------------------------

  public virtual void ClearItems() {
  }

  /// <summary>
  /// Repaints when forced, when ForceRefresh is set, for the main form, or when backColor differs
  /// from UsedBaseColor.
  /// </summary>
  public virtual void RefreshForm(bool force) {
    if (force || ForceRefresh || IsMainForm || backColor != UsedBaseColor) {
      Invalidate();
      Refresh();
    }
  }

  protected void SetFont(Control control) {
    control.Font = Font;
  }

  //----------------------------------------------------------------------------

  protected void EndPrepare() {
    // Runs once, on the first visible change, and undoes the zero opacity set in OnHandleCreated.
    if (!prepared) {
      prepared = true;
      Opacity = 1d;
      AllowTransparency = false;
    }
  }

  /// <summary>
  /// Until EndPrepare runs, the window is created fully transparent so it is not seen before its
  /// bounds are applied. View state and bounds load before the base call and only until OnLoad
  /// marks the form loaded. inClosing is reset so a recreated handle can go through closing again.
  /// </summary>
  protected override void OnHandleCreated(EventArgs ea) {
    if (!prepared) {
      AllowTransparency = true;
      Opacity = 0d;
    }
    if (!isLoaded) {
      LoadViewState();
      LoadBounds();
    }
    inClosing = false;
    base.OnHandleCreated(ea);
  }

  protected override void OnLoad(EventArgs ea) {
    base.OnLoad(ea);
    if (!isLoaded) {
      isLoaded = true;
      Strings.ApplyLanguage(this, toolTip);
    }
  }

  internal bool inClosing;
  internal bool isLoaded;
  internal bool firstShown;

  /// <summary>
  /// LoadBounds does nothing after its first successful read, so activation mostly just schedules
  /// the watch timeout.
  /// </summary>
  protected override void OnActivated(EventArgs ea) {
    base.OnActivated(ea);
    LoadBounds();
    KeepWatching();
  }

  protected override void OnVisibleChanged(EventArgs ea) {
    if (Visible) {
      // Positioning happens only on a show where firstShown is false. LoadBounds sets firstShown
      // when it has already centered the form for lack of saved bounds.
      if (!firstShown) {
        if (CenterForm) {
          Common.CenterForm(this);
        } else if (ToMainForm) {
          var form = Common.AlignForm(this);
          // Places the form at the aligned form's location plus the stored offset.
          if (Common.IsUsable(form))
            Common.TestBounds(this, form.Location + formOffset);
        }
      }
      GetFormBounds();
      // firstShown becomes true only while the main form is not usable. In that case positioning
      // is repeated on the next show, and the form menu is not attached.
      if (!(firstShown = !MainIsVisible) && OwnViewState && ContextMenu == null)
        ContextMenuOne.SetContextMenu(this, "FormMenu");
      InSettings(true);
      EndPrepare();
    }
    base.OnVisibleChanged(ea);
  }

  protected override void OnPaintBackground(PaintEventArgs ea) {
    base.OnPaintBackground(ea);
    // Draws a one-pixel line across the top of the client area for non-main forms when that option
    // is on.
    if (!IsMainForm && AppConfig.DrawTopLine) {
      Graphics graphics = ea.Graphics;
      Pen pen = new Pen(AppConfig.ForSingleLine);
      graphics.DrawLine(pen, 0, 0, ClientSize.Width, 0);
      pen.Dispose();
    }
  }

  protected override void OnMove(EventArgs ea) {
    base.OnMove(ea);
    GetFormBounds();
  }

  protected override void OnSizeChanged(EventArgs ea) {
    base.OnSizeChanged(ea);
    GetFormBounds();
  }

  protected override void OnClosing(CancelEventArgs ea) {
    base.OnClosing(ea);
  }

  protected override void OnFormClosing(FormClosingEventArgs ea) {
    // inClosing guards against re-entry while the close is in progress.
    if (!inClosing) {
      inClosing = true;
      var isMain = IsMainForm;
      var reason = ea.CloseReason;
      if (Program.IsClosing || isMain ||
          reason == CloseReason.WindowsShutDown ||
          reason == CloseReason.TaskManagerClosing ||
          reason == CloseReason.ApplicationExitCall ||
          reason == CloseReason.FormOwnerClosing && Owner == Program.TheForm) {
        // Only the main form asks Exit. If Exit declines, the close is cancelled and inClosing is
        // cleared so a later attempt runs the check again.
        if (isMain) {
          if (ea.Cancel = !Exit(true))
            inClosing = false;
        }
      }
      // Bounds are saved even when the close was cancelled. The save is final only while the
      // program is closing.
      SaveBounds(Program.IsClosing);
      SaveViewState();
    }
    base.OnFormClosing(ea);
  }

  protected override void WndProc(ref Message msg) {
    var id = msg.Msg;
    // 0xA1 is a non-client left-button press. The range 0x201 to 0x20E covers the client mouse
    // messages. Any of these restarts the watch timeout while the form holds focus.
    var isMenu = id == 0xA1;
    if (ContainsFocus && (isMenu || id >= 0x201 && id <= 0x20e)) {
      KeepWatching();
      if (isMenu) {
        // Hit-test 2 is the caption. LParam packs the screen x in the low word and y in the high
        // word.
        if (msg.WParam.ToInt64() == 2) {
          int coord, x, delta;
          ContextMenu menu;
          try {
            coord = msg.LParam.ToInt32();
            x = coord & 0xffff;
            delta = x - Left;
            base.WndProc(ref msg);
            // The base call runs the caption's drag loop first. If the press was within 64 pixels
            // of the left edge and the mouse did not move, it counts as a menu click. For example,
            // with Left at 100, a click at x 130 gives a delta of 30.
            if (delta < 64 && Control.MousePosition == new Point(x, coord >> 16)) {
              menu = ContextMenu;
              if (menu == null || menuS != this)
                TurnMenu();
              else
                ShowContextMenu(menu);
            }
          }
          catch {
            base.WndProc(ref msg);
          }
          // Returns here so the message is not passed to the base handler a second time.
          return;
        }
      }
    }
    base.WndProc(ref msg);
  }

  //----------------------------------------------------------------------------

  public void ClearBounds() {
    formOffset = Size.Empty;
    formBounds = Rectangle.Empty;
  }

  void GetFormBounds() {
    // Stops once a final save has set isSaved. The offset is kept relative to the align form: a
    // form at 300,200 with the align form at 100,100 stores 200,100.
    if (!isSaved && Common.IsUsable(this)) {
      KeepWatching();
      Form align = Common.AlignForm(this);
      formBounds = Common.TestBounds(this);
      if (!IsMainForm && Common.IsUsable(align))
        formOffset = (Size)Location - (Size)align.Location;
    }
  }

  protected void LoadBounds() {
    // Reads saved bounds once, and only in the normal window state, from invariant strings such as
    // "10, 20, 400, 300".
    if (!isRead && Common.IsNormal(this)) {
      var boundsString = Options.GetFormString(this, null);
      var offsetString = Options.GetFormString(this, "Offset");
      if (!Common.IsEmpty(offsetString))
        formOffset = (Size)SizeConverter.ConvertFromInvariantString(offsetString);
      if (!Common.IsEmpty(boundsString))
        formBounds = (Rectangle)RectangleConverter.ConvertFromInvariantString(boundsString);
      // TestBounds fits the saved rectangle to the working area. An empty result means nothing
      // usable, so firstShown is set and the form is centered instead.
      if ((firstShown = Common.IsEmpty(
                        formBounds = Common.TestBounds(this, formBounds,
                                     SystemInformation.WorkingArea))) == false)
        Bounds = formBounds;
      if (firstShown || CenterForm)
        Common.CenterForm(this);
      isRead = true;
    }
  }

  protected void SaveBounds(bool final) {
    // isInitiated must be set and the bounds non-empty. The width is capped at the working area
    // width, so 2000 becomes 1920 on a 1920-pixel area.
    if (!isSaved && isInitiated && !Common.IsEmpty(formBounds)) {
      var width = SystemInformation.WorkingArea.Width;
      if (formBounds.Width > width)
        formBounds.Width = width;
      Options.SetFormString(this, "Offset",
                            SizeConverter.ConvertToInvariantString(formOffset));
      Options.SetFormString(this, null,
                            RectangleConverter.ConvertToInvariantString(formBounds));
      // A final save clears the stored bounds and sets isSaved, which freezes GetFormBounds and
      // stops any further saves.
      if (final) {
        ClearBounds();
        isSaved = true;
      }
    }
  }

  //----------------------------------------------------------------------------

  private static void StopWatching() {
    FileSystem.Watching = false;
  }

  public static void KeepWatching() {
    var minutes = AppConfig.KeepWatching;
    // Zero minutes disables this. For example, 5 minutes schedules StopWatching after 300000 ms.
    // It is scheduled only while watching is on.
    if (minutes != 0 && FileSystem.Watching) {
      InTime.SetToCall(new EventCallback(StopWatching), minutes * 60 * 1000, true);
    }
  }

  //----------------------------------------------------------------------------

  protected bool centerForm;
  protected int baseSize;
  protected int twoSizes;
  protected Control menuS;
  protected bool closeOnEscape;
  protected bool prepared;
  private Rectangle formBounds;
  private Size formOffset;
  private bool isRead;
  private bool isSaved;
  protected static bool hasKey;
  protected static bool hasAlt;
  protected static bool hasShift;
  protected static bool hasControl;
  protected static bool isAlt;
  protected static bool isShift;
  protected static bool isControl;
  protected static bool isNone;
  protected Control focused;

  protected virtual void ClearState() {
    hasKey = false;
  }

  /// <summary>
  /// State is cleared both before and after ProcessKey, so hasKey is true only while the key is
  /// being handled.
  /// </summary>
  protected override bool ProcessDialogKey(Keys keyData) {
    ClearState();
    hasKey = true;
    var keyCode = keyData & Keys.KeyCode;
    var modifiers = keyData & Keys.Modifiers;
    isAlt = modifiers == Keys.Alt;
    isNone = modifiers == Keys.None;
    isShift = modifiers == Keys.Shift;
    isControl = modifiers == Keys.Control;
    hasAlt = (modifiers & Keys.Alt) != 0;
    hasShift = (modifiers & Keys.Shift) != 0;
    hasControl = (modifiers & Keys.Control) != 0;
    // Keys.Clear is what numpad 5 sends with Num Lock off, so it is treated as NumPad5.
    if (keyCode == Keys.Clear)
      keyCode = Keys.NumPad5;
    KeepWatching();
    var success = ProcessKey(keyCode);
    ClearState();
    return success || base.ProcessDialogKey(keyData);
  }

  /// <summary>
  /// Checks run in a fixed order, and the first match returns. The order is Ctrl+Add, menu keys,
  /// Escape, Alt+5 alignment, Ctrl+Alt moves, then hotkeys that need a usable main form. Alt
  /// combinations only pick a setting name, which is toggled at the end.
  /// </summary>
  protected virtual bool ProcessKey(Keys keyCode) {
    string data = null;
    Form form = Program.TheForm;
    var withShift = hasShift;
    var withControl = hasControl;
    var withBoth = withShift && withControl;
    var withAlt = hasAlt;
    var alone = isAlt;
    if (withControl && keyCode == Keys.Add)
      return true;
    if (keyCode == Keys.Apps || alone && keyCode == Keys.Space)
      return ShowContextMenu(ContextMenu);
    if (isNone && keyCode == Keys.Escape && closeOnEscape) {
      CloseForm(this);
      return true;
    }
    var name = Name;
    bool isQuick = name == "QuickHelp";
    bool noHotkey = Common.InTheNames(name, "Options", "QuickIn");
    bool isMain = IsMainForm;
    bool isVisible = MainIsVisible;
    if (isVisible && !isMain) {
      if (alone && (keyCode == Keys.NumPad5 || keyCode == Keys.D5)) {
        if (isQuick)
          Height = form.Height;
        Rectangle align = Common.AlignIn(this, form);
        Rectangle inbound = Common.InBounds(this, Bounds, true);
        Rectangle alignIn = Common.InBounds(form, form.Bounds, true);
        int alignWidth = align.Width;
        int widthIn = inbound.Width;
        // The width snaps to the aligned width when within 80 pixels. With an aligned width of
        // 600, a width of 650 becomes 600, while 700 stays.
        int width = Math.Abs(alignWidth - widthIn) < 80?alignWidth:widthIn;
        int right = alignIn.Right;
        int alignTop = alignIn.Top;
        int top = inbound.Top;
        // Each press steps through three placements. It snaps to the aligned rectangle when the
        // width or top is off, or when the bounds equal what MoveInScreen gives for centering on
        // the main form. Otherwise it moves the form beside the main form's right edge, or else
        // centers it on the main form.
        if (width != widthIn || (top != align.Top && top != alignTop) || Bounds == Common.MoveInScreen(this, OnScreen.Center, form))
          Bounds = Common.InBounds(this, new Rectangle(align.Location, new Size(width, inbound.Height)), false);
        else if (inbound.Right < right)
          Common.TestBounds(this, new Point(right - (inbound.Left - Left), alignTop));
        else
          Common.CenterToForm(this, form);
        return true;
      }
    }
    if (withControl) {
      if (withAlt) {
        // With Caps Lock on, the arrows nudge the form by one pixel. Whether the size or the
        // location changes depends on the two config flags.
        if (Console.CapsLock &&
              keyCode >= Keys.Left && keyCode <= Keys.Down) {
          Point location = Location;
          Size size = Size;
          if (keyCode == Keys.Up) {
            --location.Y;
            --size.Height;
          }
          if (keyCode == Keys.Left) {
            --location.X;
            --size.Width;
          }
          if (keyCode == Keys.Down) {
            ++location.Y;
            ++size.Height;
          }
          if (keyCode == Keys.Right) {
            ++location.X;
            ++size.Width;
          }
          if (AppConfig.SizeByKeys && AppConfig.NotNumLock)
            Size = size;
          else
            Location = location;
          return true;
        }
        bool numPad = keyCode >= Keys.NumPad1 && keyCode <= Keys.NumPad9;
        if (numPad || keyCode >= Keys.PageUp && keyCode <= Keys.Down) {
          // A numpad digit maps directly to that OnScreen value, so NumPad7 gives 7. The other
          // navigation keys are mapped through the MoveKeys member of the same name.
          Common.MoveInScreen(this, (OnScreen)Enum.ToObject(typeof(OnScreen),
             numPad ? (int)keyCode - (int)Keys.NumPad0 :
               (int)Enum.Parse(typeof(MoveKeys), keyCode.ToString())));
          return true;
        }
      }
    }
    if (isVisible) {
      if (withAlt) {
        if (!isMain && Console.CapsLock && keyCode == Keys.OemPeriod)
          data = withShift ? "BalloonTips" : "ControlTips";
        if (!simpleForm && !withoutMenu) {
          if (keyCode == Keys.OemOpenBrackets)
            data = "CenterForms";
          if (keyCode == Keys.OemCloseBrackets)
            data = withShift ? "AlignInClient" : "ToMainForm";
          if (!noHotkey && !isMain && keyCode == Keys.O)
            data = withShift ? "ActiveColor" : "SystemBack";
          if (withShift && keyCode == Keys.Q)
            data = "SimpleScroll";
          if (alone && !noHotkey) {
            switch (keyCode) {
              case Keys.E:
                data = "Chameleon";
                break;
              case Keys.K:
                data = "BackTexture";
                break;
              case Keys.M:
                data = "SetCommon";
                break;
              case Keys.U:
                data = "BlackMode";
                break;
              case Keys.R:
                data = "LightLeftUp";
                break;
              case Keys.W:
                if (!isMain)
                  data = "SameColor";
                break;
              case Keys.P:
                if (isMain)
                  data = "InRightPane";
                break;
            }
          }
        }
      } else {
        // F1 and its modifier variants run only while the main form is usable.
        if (keyCode == Keys.F1) {
          if (withBoth)
            RunScreenSaver();
          else if (withControl)
            MainForm.ShowDatabaseInfo();
          else if (withShift)
            Program.OpenReadMe();
          else if (!isQuick)
            MainForm.ShowQuickHelp();
          return true;
        }
        if (!noHotkey && keyCode == Keys.F2) {
          // Settings are pulled before and re-applied after the helper window, whichever one
          // opens.
          InSettings(false);
          if (withBoth)
            MainBase.DefaultConfig();
          else if (withShift)
            Program.OpenSettings();
          else if (withControl)
            MainForm.ShowQuickIn();
          else
            MainForm.ShowOptions();
          InSettings(true);
          return true;
        }
        if (withControl && keyCode == Keys.Y) {
          if (withShift)
            MainForm.RefreshLanguage();
          else if (!Common.InTheNames(name, "EditMode", "Language"))
            MainForm.SelectLanguage();
          return true;
        }
      }
    }
    if (data != null) {
      AppConfig.ToggleData(data);
      return true;
    }
    return false;
  }

  protected virtual void TurnMenu() {
  }

  protected bool ShowContextMenu(ContextMenu menu) {
    // Menus open anchored on menuS, not necessarily on the form.
    return MenuItemEx.ShowContextMenu(menu, menuS);
  }

  //----------------------------------------------------------------------------

  public static void RunScreenSaver() {
		// Broadcasts the system screen-saver command (0xF140) as a WM_SYSCOMMAND to all top-level
		// windows.
		PostMessage(new IntPtr(0xffff), 0x112, new IntPtr(0xF140), IntPtr.Zero);
	}

  //----------------------------------------------------------------------------

  protected void ReturnFocus() {
    // Restores focus to the control stored in focused, if any.
    if (focused != null)
      SelectControl(focused);
  }

  public static void SelectControl(Control control) {
    control.Select();
    control.Focus();
  }

  //----------------------------------------------------------------------------

  public static ProveCallback EditItemText;
  /// <summary>
  /// A global request to repaint every form during the next RefreshForms(bool) pass.
  /// </summary>
  public static bool ForceRefresh;

  /// <summary>
  /// Registry of constructed forms. Every access goes through ForForms, which locks its SyncRoot.
  /// </summary>
  private static ArrayList items = new ArrayList();

  /// <summary>
  /// Shared converters that read and write bounds and offsets as invariant strings.
  /// </summary>
  private static RectangleConverter RectangleConverter = new RectangleConverter();
  private static SizeConverter SizeConverter = new SizeConverter();

 //---------------------------------------------------------------------------

  protected void SetMinSize(int w) {
     SetMinSize(w, 0);
  }

  protected void SetMaxSize(int w) {
     SetMaxSize(w, 0);
  }

  protected void SetMinSize(int w, int h) {
     // Applied only when no minimum is set yet. With a current size of 400x300 and w 50, the
     // minimum becomes 350x300.
     if (MinimumSize.IsEmpty)
        MinimumSize = Size - new Size(w, h);
  }

  protected void SetMaxSize(int w, int h) {
     // Skipped when a maximum already exists or size unlocking is configured.
     if (MaximumSize.IsEmpty && !AppConfig.UnlockSize)
        MaximumSize = Size + new Size(w, h);
  }

}
