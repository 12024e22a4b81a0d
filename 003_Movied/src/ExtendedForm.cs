/*
 * Every constructed form is kept in a static list guarded by its SyncRoot through the ForForms and
 * LetForms pair, so static helpers can find, reuse, close, repaint or relabel forms by type name.
 * Each instance loads and saves its bounds, its offset from a reference form and its view state
 * through Options. It stays invisible at zero opacity until it is first shown. Dialog keys go
 * through ProcessKey, which moves or sizes the window, opens commands or toggles settings by name.
 * Keys, clicks, moves and activation restart a timer that stops file system watching after an idle
 * period.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;


public class ExtendedForm : GradientForm
{

   /// <summary>
   /// Every ExtendedForm adds itself here in its constructor; access goes through ForForms, which
   /// takes the SyncRoot lock, and must end with LetForms to release it.
   /// </summary>
   private static ArrayList forms = new ArrayList();
   /// <summary>
   /// Set from the last dialog key and reset by ClearState, so FromKeyboard is true only while
   /// ProcessKey runs.
   /// </summary>
   protected static Keys keyCode = Keys.None;
   /// <summary>
   /// Becomes true once the main form or the whole application starts closing and is not reset
   /// here; every later closing then saves its bounds as final.
   /// </summary>
   internal static bool isClosing = false;

   [DllImport("user32.dll")]
   public static extern int PostMessage(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam);

   public static ExtendedForm GetForm(string typeName)
      { return GetForm(typeName, null); }
   public static ExtendedForm ForForm(string typeName)
      { return GetForm(typeName, null, false); }
   public static ExtendedForm GetForm(string typeName, Control owner)
      { return GetForm(typeName, owner, true); }
   private static void LetForms()
      { Monitor.Exit(forms.SyncRoot); }
   /// <summary>
   /// Takes the lock and returns an enumerator; the caller must call LetForms afterwards, and
   /// nested calls on the same thread work because Monitor locks are reentrant.
   /// </summary>
   private static IEnumerator ForForms()
   {
      Monitor.Enter(forms.SyncRoot);
      return forms.GetEnumerator();
   }
   /// <summary>
   /// With create false, returns the first valid form whose type name matches, whatever its owner.
   /// With create true, a match must already be owned by the form containing control, or its
   /// owner's name (or, without an owner, the name RemoveForm stored in Tag) must equal that form's
   /// name, and it is then reparented. If nothing matches, a new instance is created and adds
   /// itself to the list while the lock is still held.
   /// </summary>
   private static ExtendedForm GetForm(string typeName, Control control, bool create)
   {
      Form form = control == null ? null : control.FindForm();
      string name = Common.GetFormName(form);
      IEnumerator enumerator = ForForms();
      ExtendedForm result = null;
      while (enumerator.MoveNext())
      {
         result = (ExtendedForm) enumerator.Current;
         if (Common.IsValid(result))
         if (result.GetType().Name == typeName)
         {
            Form owner = result.Owner;
            if (owner == form || !create)
               break;
            if (name == (owner == null ? result.Tag as string : Common.GetFormName(owner)))
            {
               result.Owner = null;
               result.Owner = form;
               break;
            }
         }
         // Reached for every entry that did not break out, so result is null if the loop ends
         // without a match.
         result = null;
      }
      if (result == null)
      if (create)
      {
         // The type is looked up by typeName in the entry assembly, so it must be a name that
         // assembly can resolve.
         result = (ExtendedForm) Assembly.GetEntryAssembly().CreateInstance(typeName);
         result.Owner = form;
      }
      LetForms();
      return result;
   }
   /// <summary>
   /// Removes and disposes every form of the given type, one ForForm lookup at a time; forms it
   /// owned are detached and get its name in Tag, which GetForm later matches to reattach them to a
   /// form of that name.
   /// </summary>
   public static void RemoveForm(string typeName)
   {
      ExtendedForm form;
      // Holds the lock for the whole loop; each ForForm call re-enters it on the same thread.
      ForForms();
      while ((form = ForForm(typeName)) != null)
      {
         forms.Remove(form);
         string name = Common.GetFormName(form);
         foreach (Form ownedForm in form.OwnedForms)
         {
            ownedForm.Tag = name;
            ownedForm.Owner = null;
         }
         form.Dispose();
      }
      LetForms();
   }
   /// <summary>
   /// Closes owned forms first, depth first, then hides and closes this one; returns false without
   /// doing anything when the form is not usable.
   /// </summary>
   public static bool CloseForm(Form form)
   {
      if (!Common.IsUsable(form))
         return false;
      foreach (Form ownedForm in form.OwnedForms)
         CloseForm(ownedForm);
      form.Hide();
      form.Close();
      return true;
   }
   /// <summary>
   /// Closes every listed form except the main form and reports whether at least one was closed.
   /// </summary>
   public static bool CloseForms()
   {
      IEnumerator enumerator = ForForms();
      bool result = false;
      while (enumerator.MoveNext())
      {
         ExtendedForm form = (ExtendedForm) enumerator.Current;
         if (!form.IsMainForm)
         if (CloseForm(form))
            result = true;
      }
      LetForms();
      return result;
   }
   public static ProveCallback EditItemText = null;
   public static bool ForceRefresh = false;
   public static void ApplyFormsLanguage()
   {
      IEnumerator enumerator = ForForms();
      while (enumerator.MoveNext())
      {
         ExtendedForm form = (ExtendedForm) enumerator.Current;
         if (Common.IsValid(form))
            Strings.ApplyLanguage(form, form.toolTip);
      }
      LetForms();
   }
   /// <summary>
   /// Repaints visible forms, skipping the main form unless withMain is set; an exception ends the
   /// loop but the lock is still released, and ForceRefresh is cleared once RefreshForm has seen
   /// it.
   /// </summary>
   public static void RefreshForms(bool withMain)
   {
      IEnumerator enumerator = ForForms();
      try
      {
         while (enumerator.MoveNext())
         {
            ExtendedForm form = (ExtendedForm) enumerator.Current;
            if (Common.IsVisible(form))
               if (withMain || !form.IsMainForm)
                  form.RefreshForm(false);
         }
      } catch {}
      LetForms();
      ForceRefresh = false;
   }
   public static void ClearInForms()
   {
      IEnumerator enumerator = ForForms();
      while (enumerator.MoveNext())
      {
         ExtendedForm form = (ExtendedForm) enumerator.Current;
         // Same starting value as the viewState field initializer in GradientForm.
         form.viewState = 512;
         form.ClearBounds();
      }
      LetForms();
      Options.ClearOptions();
   }
   public static void ClearItemsIn(string typeName)
   {
      IEnumerator enumerator = ForForms();
      while (enumerator.MoveNext())
      {
         ExtendedForm form = (ExtendedForm) enumerator.Current;
         if (form.GetType().Name == typeName)
            form.ClearItems();
      }
      LetForms();
   }
   protected static void RefreshInterface()
      { SetInterface("Refresh"); }
   /// <summary>
   /// Switches the interface language and relabels every form; the name Refresh reloads the current
   /// language instead, and an empty name or the current language does nothing.
   /// </summary>
   protected static void SetInterface(string name)
   {
      if (Common.IsEmpty(name)) return;
      if (Strings.Language == name) return;
      if (name == "Refresh")
         Strings.RefreshCurrent();
      else
         Strings.Language = name;
      ApplyFormsLanguage();
   } // SetInterface

   public ToolTip toolTip = Common.CreateToolTip();
   protected bool centerForm;
   /// <summary>
   /// baseSize is the font height at construction and twoSizes is double that, so a font height of
   /// 13 gives 26.
   /// </summary>
   protected int baseSize;
   protected int twoSizes;
   /// <summary>
   /// Control that context menus are shown on; it defaults to the form itself, and WndProc calls
   /// TurnMenu instead when another control is set.
   /// </summary>
   protected Control menuShower;
   protected bool closeOnEscape;
   protected bool isLoaded;
   /// <summary>
   /// Turns true in EndPrepare, after which the form is opaque.
   /// </summary>
   protected bool prepared;
   /// <summary>
   /// When true on a show, OnVisibleChanged skips its centering or offset step.
   /// </summary>
   protected bool firstShown;
   protected bool inClosing;
   /// <summary>
   /// Last tested bounds and offset from the reference form, kept current by GetFormBounds and
   /// written by SaveBounds.
   /// </summary>
   private Rectangle formBounds;
   private Size formOffset;
   /// <summary>
   /// isRead makes LoadBounds run once; isSaved stops all further bound tracking after a final
   /// save.
   /// </summary>
   private bool isRead;
   private bool isSaved;
   protected ExtendedForm()
   {
      AppSettingsBase.SetFont(this);
      twoSizes = (baseSize = FontHeight) * 2;
      menuShower = this;
      MaximizeBox = false;
      Program.AutoScaled(this);
      // Registers the instance under the lock so the static helpers see every created form.
      ForForms();
      forms.Add(this);
      LetForms();
      Icon = Resources.GetIcon("Project");
      StartPosition = FormStartPosition.Manual;
   }
   /// <summary>
   /// True when forms should be placed relative to the visible main form; never true for the main
   /// form itself.
   /// </summary>
   private bool ToMainForm
      { get { return AppSettingsBase.ToMainForm && MainIsVisible && !IsMainForm; }}
   private bool CenterForm
      { get { return AppSettingsBase.CenterForms && centerForm && !WithPosition; }}
   protected static bool MainIsVisible
      { get { return Common.IsUsable(Program.TheForm); }}
   /// <summary>
   /// Shows modally, then tells the form to leave settings mode; OK and Yes both count as accepted.
   /// </summary>
   public bool RequestValues()
   {
      DialogResult result = ShowDialog();
      InAppSettings(false);
      return result == DialogResult.OK || result == DialogResult.Yes;
   }
   public bool Exit(bool exit)
      { return Exit(exit, false); }
   public virtual bool Exit(bool exit, bool restart)
      { return true; }
   public virtual void InAppSettings(bool apply)
      {}
   public virtual void ClearItems()
      {}
   /// <summary>
   /// backColor is the color last painted by GradientForm.OnPaintBackground, so a changed base
   /// color triggers a repaint even without force.
   /// </summary>
   public virtual void RefreshForm(bool force)
   {
      if (force || ForceRefresh || IsMainForm || backColor != UsedBaseColor)
      {
         Invalidate();
         Refresh();
      }
   }
   protected void SetFont(Control control)
      { control.Font = Font; }
   /// <summary>
   /// Runs once: makes the form opaque again and drops the transparency set in OnHandleCreated.
   /// </summary>
   protected void EndPrepare()
   {
      if (prepared) return;
      prepared = true;
      Opacity = 1.0;
      AllowTransparency = false;
   }
   /// <summary>
   /// Until EndPrepare runs the window is fully transparent, so positioning and styling before the
   /// first show are not seen; view state and bounds are read before the base handler runs.
   /// </summary>
   protected override void OnHandleCreated(System.EventArgs ea)
   {
      if (!prepared)
      {
         AllowTransparency = true;
         Opacity = 0.0;
      }
      if (!isLoaded)
      {
         LoadViewState();
         LoadBounds();
      }
      base.OnHandleCreated(ea);
   }
   protected override void OnLoad(System.EventArgs ea)
   {
      base.OnLoad(ea);
      if (isLoaded) return;
      isLoaded = true;
      Strings.ApplyLanguage(this, toolTip);
   }
   /// <summary>
   /// Activation rereads bounds, which does nothing after the first read, and restarts the watch
   /// timer.
   /// </summary>
   protected override void OnActivated(System.EventArgs ea)
   {
      base.OnActivated(ea);
      LoadBounds();
      KeepWatching();
   }
   /// <summary>
   /// On a show, positions the form if this is its first show, records bounds, attaches the form
   /// menu, enters settings mode and ends preparation.
   /// </summary>
   protected override void OnVisibleChanged(System.EventArgs ea)
   {
      if (Visible)
      {
         if (!firstShown)
         {
            if (CenterForm)
               Common.CenterForm(this);
            else if (ToMainForm)
               Common.OffsetForm(this, formOffset);
         }
         GetFormBounds();
         // firstShown becomes true only when the main form is not usable; while it is usable,
         // firstShown stays false, so the positioning step runs again on the next show and the
         // form menu is attached if the form has none.
         if (!(firstShown = !MainIsVisible))
         if (OwnViewState && ContextMenu == null)
            ContextMenuOne.SetContextMenu(this, "FormMenu");
         InAppSettings(true);
         EndPrepare();
      }
      base.OnVisibleChanged(ea);
   }
   /// <summary>
   /// Draws the optional one-pixel line across the top after the gradient, except on the main form.
   /// </summary>
   protected override void OnPaintBackground(PaintEventArgs ea)
   {
      base.OnPaintBackground(ea);
      if (IsMainForm) return;
      if (AppSettingsBase.DrawTopLine)
      {
         Graphics graphics = ea.Graphics;
         Pen linePen = new Pen(AppSettingsBase.ForSingleLine);
         graphics.DrawLine(linePen, 0, 0, ClientSize.Width, 0);
         linePen.Dispose();
      }
   }
   protected override void OnMove(System.EventArgs ea)
   {
      base.OnMove(ea);
      GetFormBounds();
   }
   protected override void OnSizeChanged(System.EventArgs ea)
   {
      base.OnSizeChanged(ea);
      GetFormBounds();
   }
   /// <summary>
   /// Closing the main form, or any application-wide close, sets the static isClosing, so this and
   /// every later form saves its bounds as final. For the main form, a false result from Exit
   /// cancels the close.
   /// </summary>
   protected override void OnFormClosing(FormClosingEventArgs ea)
   {
      CloseReason reason = ea.CloseReason;
      Form main = Program.TheForm;
      // Assignment inside the test: inClosing records whether this is the main form.
      if (inClosing = this == main)
         isClosing = true;
      if (Program.IsClosing || inClosing ||
         reason == CloseReason.WindowsShutDown ||
         reason == CloseReason.TaskManagerClosing ||
         reason == CloseReason.ApplicationExitCall ||
         reason == CloseReason.FormOwnerClosing && Owner == main)
         isClosing = true;
      SaveBounds(isClosing);
      SaveViewState();
      if (inClosing) ea.Cancel = !Exit(true);
      base.OnFormClosing(ea);
   }
   /// <summary>
   /// While the form has focus, the listed message codes restart the watch timer. For code 161 with
   /// WParam 2, the base handler runs first. Then, if the point was within 64 pixels of the left
   /// edge and the mouse is still there, the context menu is shown, or TurnMenu runs when there is
   /// no menu or another control shows menus.
   /// </summary>
   protected override void WndProc(ref Message msg)
   {
      int code = msg.Msg;
      bool caption = code == 161;
      if (ContainsFocus)
      if (caption || code >= 513 && code <= 526)
      {
         KeepWatching();
         if (caption)
         {
            if (msg.WParam.ToInt64() == 2)
            {
               try
               {
                  // The low 16 bits hold x and the bits above hold y, compared with
                  // Control.MousePosition in screen coordinates, so x1 is the distance from the
                  // form's left edge; if the parameter does not fit in an int, ToInt32 throws and
                  // the catch still passes the message on.
                  int lparam = msg.LParam.ToInt32();
                  int x = lparam & 0xFFFF;
                  int x1 = x - Left;
                  base.WndProc(ref msg);
                  if (x1 < 64)
                  if (Control.MousePosition == new Point(x, lparam >> 16))
                  {
                     ContextMenu menu = ContextMenu;
                     if (menu == null || menuShower != this)
                        TurnMenu();
                     else
                        ShowContextMenu(menu);
                  }
               }
               catch
               {
                  base.WndProc(ref msg);
               }
               // Returns so the message is not handled a second time below.
               return;
            }
         }
      }
      base.WndProc(ref msg);
   } // WndProc

   private void ClearBounds()
   {
      formOffset = Size.Empty;
      formBounds = Rectangle.Empty;
   }
   /// <summary>
   /// Skipped after a final save or while the form is unusable; the offset is recorded only for
   /// non-main forms with a usable reference form, e.g. a form at (300,200) with the reference at
   /// (100,50) gives (200,150).
   /// </summary>
   private void GetFormBounds()
   {
      if (isSaved) return;
      if (!Common.IsUsable(this)) return;
      KeepWatching();
      Form form = Common.AlignForm(this);
      formBounds = Common.TestBounds(this);
      if (!IsMainForm && Common.IsUsable(form))
         formOffset = (Size) Location - (Size) form.Location;
   }
   /// <summary>
   /// Runs once and only in the normal window state: reads the stored bounds and offset, tests the
   /// bounds, applies them if not empty, and centers the form when none were stored or centering is
   /// on.
   /// </summary>
   protected void LoadBounds()
   {
      if (isRead) return;
      if (!Common.IsNormal(this)) return;
      string defaultBounds = Options.GetFormDefaultValue(this);
      string offsetInForm = Options.GetFormString(this, "Offset");
      if (!Common.IsEmpty(defaultBounds))
         formBounds = Converters.ParseRectangle(defaultBounds);
      if (!Common.IsEmpty(offsetInForm))
         formOffset = Converters.ParseSize(offsetInForm);
      formBounds = Common.TestBounds(formBounds);
      // Empty bounds mark a first show, which centers the form here.
      firstShown = Common.IsEmpty(formBounds);
      if (!firstShown)
         Bounds = formBounds;
      if (firstShown || CenterForm)
         Common.CenterForm(this);
      isRead = true;
   }
   /// <summary>
   /// Does nothing after a final save, before OnLoad has initiated the form, or with no recorded
   /// bounds. Width is capped to the working area, so 2100 becomes 1920 on a 1920-wide area. A
   /// final save clears the bounds and blocks further saves and tracking.
   /// </summary>
   protected void SaveBounds(bool final)
   {
      if (isSaved || !isInitiated || Common.IsEmpty(formBounds)) return;
      int workWidth = SystemInformation.WorkingArea.Width;
      if (formBounds.Width > workWidth)
         formBounds.Width = workWidth;
      Options.SetFormDefaultValue(this, Converters.ToString(formBounds));
      Options.SetFormString(this, "Offset", Converters.ToString(formOffset));
      if (final)
      {
         ClearBounds();
         isSaved = true;
      }
   }
   private static void StopWatching()
      { FileSystem.Watching = false; }
   /// <summary>
   /// When the setting is non-zero and watching is on, schedules StopWatching after that many
   /// minutes; 5 gives 300000 milliseconds.
   /// </summary>
   public static void KeepWatching()
   {
      int minutes = AppSettingsBase.KeepWatching;
      if (minutes != 0) if (FileSystem.Watching)
         InTime.SetToCall(new EventCallback(StopWatching), minutes * 60 * 1000, true);
   }
   protected static bool FromKeyboard
      { get { return keyCode != Keys.None; }}
   protected static Keys keyMods;
   protected static bool hasAlt;
   protected static bool hasShift;
   protected static bool hasControl;
   protected static bool isAlt;
   protected static bool isShift;
   protected static bool isControl;
   protected static bool isNone;
   protected virtual void ClearState()
   {
      keyCode = Keys.None;
   }
   /// <summary>
   /// Splits keyData into the key code and the modifier bits and stores them in shared static flags
   /// that ProcessKey reads, then clears the key code. The is flags require exactly that one
   /// modifier; the has flags also allow other modifiers.
   /// </summary>
   protected override bool ProcessDialogKey(Keys keyData)
   {
      keyCode = (Keys) ((int) keyData & 0xFFFF);
      Keys key = (Keys) ((int) keyData & 0xFFFF);
      keyMods = (Keys) ((int) keyData & ~0xFFFF);
      Keys mods = (Keys) ((int) keyData & ~0xFFFF);
      isAlt = mods== Keys.Alt;
      isNone = mods == Keys.None;
      isShift = mods == Keys.Shift;
      isControl = mods == Keys.Control;
      hasAlt = (mods & Keys.Alt) != 0;
      hasShift = (mods & Keys.Shift) != 0;
      hasControl = (mods & Keys.Control) != 0;
      // Clear is treated as NumPad5, so it also reaches the Alt+5 placement branch.
      if (key == Keys.Clear) key = Keys.NumPad5;
      KeepWatching();
      bool result = ProcessKey(key);
      ClearState();
      return result || base.ProcessDialogKey(keyData);
   } // ProcessDialogKey
   /// <summary>
   /// Returns true when the key was consumed. Checks run in this order: Ctrl+Add is swallowed, the
   /// menu key or Alt+Space opens the context menu, Escape closes when closeOnEscape is set, then
   /// placement keys, then Alt toggles or commands without Alt.
   /// </summary>
   protected virtual bool ProcessKey(Keys keyCode)
   {
      Form main = Program.TheForm;
      bool isMain = IsMainForm;
      bool control = hasControl;
      bool shift = hasShift;
      bool alt = hasAlt;
      bool isAlt = ExtendedForm.isAlt;
      bool controlShift = shift && control;
      if (control && keyCode == Keys.Add) return true;
      if (keyCode == Keys.Apps || isAlt && keyCode == Keys.Space)
         return ShowContextMenu(ContextMenu);
      if (isNone && keyCode == Keys.Escape && closeOnEscape)
      {
         CloseForm(this);
         return true;
      }
      string proc = null;
      string name = Name;
      bool hasMain = MainIsVisible;
      bool isHelp = name == "QuickHelp";
      bool isIn = Common.InTheNames(name, "Options", "QuickIn");
      if (hasMain)
      if (!isMain) 
         if (isAlt)
            if (keyCode == Keys.NumPad5 || keyCode == Keys.D5)
            {
               if (isHelp)
                  Height = main.Height;
               Rectangle bounds = Common.AlignIn(this, main);
               int mainRight = main.Right;
               int mainTop = main.Top;
               int aWidth = bounds.Width;
               int height = Width;
               int top = Top;
               // height holds the current Width here. The width snaps to the aligned width when
               // within 80 pixels: aligned 400 and current 350 give 400, so the form is resized at
               // the aligned location, while current 300 keeps 300 and the top position decides.
               // Otherwise the form moves right of the main form, or is centered on it when
               // already there.
               int width = Math.Abs(aWidth - height) < 80 ? aWidth : height;
               if (width != height || (top != bounds.Top &&
                  top != mainTop || Bounds == Common.MoveInScreen(this, ScreenPosition.Center, main)))
               {
                  Bounds = new Rectangle(bounds.Location, new Size(width, Height));
               }
               else if (Right < mainRight)
                  Common.TestBounds(this, new Point(mainRight, mainTop));
               else
                  Common.CenterToForm(this, main);
               return true;
            }
      // With Ctrl+Alt and Caps Lock on, an arrow moves the form or changes its size by one pixel,
      // depending on settings; Up and Left shrink the size, Down and Right grow it.
      if (control)
         if (alt)
            if (Console.CapsLock && keyCode >= Keys.Left && keyCode <= Keys.Down)
            {
               Point loc = Location;
               Size size = Size;
               if (keyCode == Keys.Up)
               {
                  loc.Y--;
                  size.Height--;
               }
               if (keyCode == Keys.Left)
               {
                  loc.X--;
                  size.Width--;
               }
               if (keyCode == Keys.Down)
               {
                  loc.Y++;
                  size.Height++;
               }
               if (keyCode == Keys.Right)
               {
                  loc.X++;
                  size.Width++;
               }
               if (AppSettingsBase.SizeByKeys && AppSettingsBase.NotNumLock)
                  Size = size;
               else
                  Location = loc;
               return true;
            }
            else
            {
               // Number pad 1 to 9 map directly to a ScreenPosition value, so NumPad7 gives 7.
               // Navigation keys from PageUp to Down are parsed by name into MoveKeys and that
               // value is used as the position; Enum.Parse throws if MoveKeys lacks the key's
               // name.
               bool numPad = keyCode >= Keys.PageUp && keyCode <= Keys.Down;
               bool numKeys = keyCode >= Keys.NumPad1 && keyCode <= Keys.NumPad9;
               if (numKeys || numPad)
               {
                  Type type1 = typeof(MoveKeys);
                  Type type2 = typeof(ScreenPosition);
                  Common.MoveInScreen(this, (ScreenPosition) Enum.ToObject(type2,
                     numKeys ? (int) keyCode - (int) Keys.NumPad0 : (int)
                     Enum.Parse(type1, keyCode.ToString())));
                  return true;
               }
            }
      if (hasMain)
      if (alt) // Points: Routine ///////////////////////////////////////////////////////
      {
         if (!isMain && Console.CapsLock && keyCode == Keys.OemPeriod)
            proc = shift ? "BalloonTips" : "ControlTips";
         if (!simpleForm && !withoutMenu)
         {
            if (keyCode == Keys.OemOpenBrackets) proc = "CenterForms";
            if (keyCode == Keys.OemCloseBrackets)
               proc = shift ? "AlignInClient" : "ToMainForm";
            if (!isIn && !isMain && keyCode == Keys.O)
               proc = shift ? "ActiveColor" : "SystemBack";
            if (shift && keyCode == Keys.Q) proc = "SimpleScroll";
            if (isAlt && !isIn) switch (keyCode)
            {
               case Keys.E: proc = "Chameleon"; break;
               case Keys.M: proc = "SetCommon"; break;
               case Keys.K: proc = "BackTexture"; break;
               case Keys.U: proc = "BlackMode"; break;
               case Keys.R: proc = "LightLeftUp"; break;
               case Keys.W: if (!isMain) proc = "SameColor"; break;
               case Keys.P: if (isMain) proc = "InRightPane"; break;
            }
         }
      }
      else // NoAlt: Commands /////////////////////////////////////////////////////////
      {
         // F2 leaves settings mode while the called dialog runs and re-enters it afterwards.
         if (keyCode == Keys.F1)
         {
            if (controlShift) RunScreenSaver();
            else if (control) MainForm.ShowDatabaseInfo();
            else if (shift) Program.OpenReadMe();
            else if (!isHelp) MainForm.ShowQuickHelp();
            return true;
         }
         else if (!isIn && keyCode == Keys.F2)
         {
            InAppSettings(false);
            if (controlShift) MainFormBase.DefaultConfig();
            else if (shift) Program.OpenSettings();
            else if (control) MainForm.ShowQuickIn();
            else MainForm.ShowOptions();
            InAppSettings(true);
            return true;
         }
         else if (control && keyCode == Keys.Y)
         {
            if (shift) MainForm.RefreshLanguage();
            else if (!Common.InTheNames(name, "EditMode", "Language"))
               MainForm.SelectLanguage();
            return true;
         }
      }
      if (proc != null)
      {
         AppSettingsBase.ToggleData(proc);
         return true;
      }
      return false;
   } // ProcessKey
   protected virtual void TurnMenu()
      {}
   /// <summary>
   /// Shows the menu at the top-left corner of menuShower, and only when it has items.
   /// </summary>
   protected bool ShowContextMenu(ContextMenu menu)
   {
      if (menu != null && MenuItemEx.GetItemsCount(menu) > 0)
      {
         menu.Show(menuShower, Point.Empty);
         return true;
      }
      return false;
   }
   /// <summary>
   /// Posts the fixed message through PostMessage without waiting for it to be handled.
   /// </summary>
   public static void RunScreenSaver()
      { PostMessage(new IntPtr(0xFFFF), 274, new IntPtr(0xF140), IntPtr.Zero); }
   protected void ReturnFocus()
   {
      if (focused != null)
         SelectControl(focused);
   }
   public static void SelectControl(Control control)
   {
      control.Select();
      control.Focus();
   }
   protected void SetMinimumSize(int w)
      { SetMinimumSize(w, 0); }
   protected void SetMaximumSize(int w)
      { SetMaximumSize(w, 0); }
   /// <summary>
   /// Sets the limit only once, relative to the current size: size 500x300 with w 100 gives a
   /// minimum of 400x300. The maximum also stays unset when UnlockSize is on.
   /// </summary>
   protected void SetMinimumSize(int w, int h)
      { if (MinimumSize.IsEmpty) MinimumSize = Size - new Size(w, h); }
   protected void SetMaximumSize(int w, int h)
      { if (MaximumSize.IsEmpty && !AppSettingsBase.UnlockSize)
        MaximumSize = Size + new Size(w, h); }
   protected Control focused;
}
