/*
 * Paints form backgrounds as a gradient from the current base color, over the whole client area, a
 * 40-pixel header or a bottom strip, or leaves painting to the system. Per-form view options are
 * bits of viewState, which is read and written only for forms with their own view state and is
 * loaded from and saved to Options under State. These options apply only when SetViewState allows.
 * GetBaseColor and LightColor combine them with global settings to choose the colors that
 * OnPaintBackground uses.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


public class GradientForm : Form
{

   /// <summary>
   /// Set once in OnLoad; bounds and view state are saved only after it.
   /// </summary>
   protected bool isInitiated;
   protected bool withoutMenu;
   protected bool inBackward;
   protected bool lightRight;
   protected bool headerLine;
   protected bool bottomLine;
   protected bool simpleForm;

   /// <summary>
   /// Color of the last painted background; ExtendedForm.RefreshForm compares it with the current
   /// base color.
   /// </summary>
   protected Color backColor;
   protected bool gradiented = true;
   protected int bottomSize = 52;
   protected int viewState = 512;
   protected GradientForm()
   {
      ResizeRedraw = true;
   }
   /// <summary>
   /// Each flag is one viewState bit; for forms without their own view state they read false and
   /// writes are ignored.
   /// </summary>
   public bool UseViewState
      { get { return GetBit(0); } set { SetBit(0, value); } }
   public bool IsSimpleForm
      { get { return GetBit(1); } set { SetBit(1, value); } }
   public bool IsSystemBack
      { get { return GetBit(2); } set { SetBit(2, value); } }
   public bool IsGradiented
      { get { return GetBit(3); } set { SetBit(3, value); } }
   public bool IsInBackward
      { get { return GetBit(4); } set { SetBit(4, value); } }
   public bool IsWhiteColor
      { get { return GetBit(5); } set { SetBit(5, value); } }
   public bool IsBaseColors
      { get { return GetBit(6); } set { SetBit(6, value); } }
   public bool IsLightColor
      { get { return GetBit(7); } set { SetBit(7, value); } }
   public bool WithPosition
      { get { return GetBit(9); } set { SetBit(9, value); } }
   public bool DrawTextured
      { get { return GetBit(11); } set { SetBit(11, value); } }
   /// <summary>
   /// The Vs flags count only when SetViewState is true.
   /// </summary>
   protected bool VsSimpleForm
      { get { return SetViewState && IsSimpleForm; }}
   protected bool VsSystemBack
      { get { return SetViewState && IsSystemBack; }}
   protected bool VsGradiented
      { get { return SetViewState && IsGradiented; }}
   protected bool VsInBackward
      { get { return SetViewState && IsInBackward; }}
   protected bool VsWhiteColor
      { get { return SetViewState && IsWhiteColor; }}
   protected bool VsBaseColors
      { get { return SetViewState && IsBaseColors; }}
   protected bool VsLightColor
      { get { return SetViewState && IsLightColor; }}
   protected bool VsIsTextured
      { get { return SetViewState && DrawTextured; }}
   /// <summary>
   /// Own view state requires a non-simple form with a menu that is not the main form.
   /// </summary>
   protected bool OwnViewState
      { get { return !simpleForm && !withoutMenu && !IsMainForm; }}
   protected bool VsFromSystem
      { get { return VsSystemBack || !AppSettingsBase.SetCommon; }}
   protected bool SystemBack
      { get { return !headerLine && !bottomLine && (simpleForm || AppSettingsBase.SystemBack); }}
   /// <summary>
   /// True only when the per-form setting is on, this form uses its view state, and it is neither
   /// system-painted nor the main form.
   /// </summary>
   protected bool SetViewState
      { get { return AppSettingsBase.InEachForm && UseViewState && (!SystemBack && !IsMainForm); }}
   protected bool Gradiented
      { get { return !SystemBack && (headerLine || bottomLine || AppSettingsBase.GradientSet && gradiented); }}
   /// <summary>
   /// The main form is recognized by reference, by name or by type name.
   /// </summary>
   protected bool IsMainForm
      { get { return this == Program.TheForm || Name == "Movied" || GetType().Name == "MainForm"; }}
   private bool GetBit(int index)
      { return OwnViewState && Common.HasBit(viewState, index); }
   private void SetBit(int index, bool bit)
      { if (OwnViewState) viewState = Common.SetBit(viewState, index, bit); }
   protected void SaveViewState()
   {
      if (isInitiated && OwnViewState) Options.SetFormString(this, "State", viewState.ToString());
   }
   /// <summary>
   /// Keeps the current value when nothing is stored.
   /// </summary>
   protected void LoadViewState()
   {
      if (OwnViewState)
      {
         string value = Options.GetFormString(this, "State");
         if (!Common.IsEmpty(value))
            viewState = Converters.ParseInt32(value);
      }
   }
   protected override void OnLoad(System.EventArgs ea)
   {
      base.OnLoad(ea);
      if (isInitiated) return;
      isInitiated = true;
      CommonStyles.ApplyStyles(this);
      if (!simpleForm) Common.SetTransparent(this);
   }
   protected bool SystemMode
      { get { return SystemBack || VsSimpleForm; }}
   protected bool SystemColor
      { get { return SystemMode || VsFromSystem; }}
   public Color UsedBaseColor
      { get { return GetBaseColor(LightColor); }}
   /// <summary>
   /// Reads FormColor twice: once as set, and once with BlackMode set to the opposite of light,
   /// restoring the setting before any return. The main form always gets the plain FormColor.
   /// Others get system colors in system mode, the second reading when base colors are chosen, or a
   /// hue variant in black mode when light is requested.
   /// </summary>
   public Color GetBaseColor(bool light)
   {
      Color color = AppSettingsBase.FormColor;
      bool normal = AppSettingsBase.BlackMode;
      AppSettingsBase.BlackMode = !light;
      Color lightColor = AppSettingsBase.FormColor;
      AppSettingsBase.BlackMode = normal;
      if (!IsMainForm)
      {
         if (!SystemColor)
         {
            if (!VsBaseColors)
               return normal && light ? AppSettingsBase.GetHueColor(color, false) : color;
            else
               return lightColor;
         }
         else if (!light)
            return AppSettingsBase.SystemColor;
         else
            return AppSettingsBase.SystemLight;
      }
      else
         return color;
   }
   /// <summary>
   /// Light unless black mode is on, except for forms with the light option and, when BlackMain is
   /// set, for non-main forms.
   /// </summary>
   public bool LightColor
      { get { return VsLightColor || !AppSettingsBase.BlackMode || AppSettingsBase.BlackMain && !IsMainForm; }}
   /// <summary>
   /// System mode paints only the system background. With a bottom line, the system background is
   /// painted and the gradient covers the bottom bottomSize pixels, e.g. client height 300 with 52
   /// starts at y 248. A header line limits the gradient to the top 40 pixels.
   /// </summary>
   protected override void OnPaintBackground(PaintEventArgs ea)
   {
      bool systemMode = SystemMode;
      if (systemMode || bottomLine)
      {
         base.OnPaintBackground(ea);
         if (systemMode) return;
      }
      Rectangle rect = ClientRectangle;
      if (Common.IsEmpty(rect)) return;
      if (headerLine) rect.Height = 40;
      else if (bottomLine)
      {
         rect.Y = rect.Height - bottomSize;
         rect.Height = bottomSize;
      }
      Color color = backColor = UsedBaseColor;
      Color endColor = AppSettingsBase.GetWColor(color,
         AppSettingsBase.WhiteCorner || VsWhiteColor || !LightColor && GetType() == typeof(SplashForm));
      bool leftUp = headerLine || bottomLine || AppSettingsBase.LightLeftUp;
      // Either backward option flips the direction chosen above.
      if (inBackward || VsInBackward)
         leftUp = !leftUp;
      // Swapping reverses the gradient; with lightRight set, it happens only when LightColor is
      // true.
      if (leftUp && (!lightRight || LightColor))
         Colors.SwapColors(ref color, ref endColor);
      AppSettingsBase.PaintBackground(ea, rect, color, endColor,
         headerLine ? LinearGradientMode.Vertical : LinearGradientMode.ForwardDiagonal,
         Gradiented || VsGradiented, IsMainForm ? "MainT" : "BackG", VsIsTextured);
      AppSettingsBase.SetForeColor(this);
   }
} // GradientForm
