/*
 * Base for the program's windows that paints their background as a gradient chosen from AppConfig
 * settings and per-form flags. Per-form options are bits in viewState, kept as a "State" string
 * through Options. They apply only to forms that are not simple, have a menu and are not the main
 * form. The Vs* properties let a bit take effect only when SetViewState also holds.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public abstract class NextForm: Form {
	protected bool isInitiated, withoutMenu, simpleForm, gradiented, inBackward, lightRight;
	protected bool headerLine, bottomLine;
	protected Color backColor;
	protected int bottomSize = 52;

	/// <summary>
	/// Only bit 9 is set, so WithPosition reads true until a saved value replaces it.
	/// </summary>
	internal int viewState = 1 << 9;

	protected NextForm() {
		gradiented = true;
		ResizeRedraw = true;
	}
	public bool UseViewState { get { return GetBit(0); } set { SetBit(0, value); } }
	public bool IsSimpleForm { get { return GetBit(1); } set { SetBit(1, value); } }
	public bool IsSystemBack { get { return GetBit(2); } set { SetBit(2, value); } }
	public bool IsGradiented { get { return GetBit(3); } set { SetBit(3, value); } }
	public bool IsInBackward { get { return GetBit(4); } set { SetBit(4, value); } }
	public bool IsWhiteColor { get { return GetBit(5); } set { SetBit(5, value); } }
	public bool IsBaseColors { get { return GetBit(6); } set { SetBit(6, value); } }
	public bool IsLightColor { get { return GetBit(7); } set { SetBit(7, value); } }
	public bool WithPosition { get { return GetBit(9); } set { SetBit(9, value); } }
	public bool DrawTextured { get { return GetBit(11); } set { SetBit(11, value); } }
	protected bool VsSimpleForm { get { return SetViewState && IsSimpleForm; } }
	protected bool VsSystemBack { get { return SetViewState && IsSystemBack; } }
	protected bool VsGradiented { get { return SetViewState && IsGradiented; } }
	protected bool VsInBackward { get { return SetViewState && IsInBackward; } }
	protected bool VsWhiteColor { get { return SetViewState && IsWhiteColor; } }
	protected bool VsBaseColors { get { return SetViewState && IsBaseColors; } }
	protected bool VsLightColor { get { return SetViewState && IsLightColor; } }
	protected bool VsIsTextured { get { return SetViewState && DrawTextured; } }
	protected bool OwnViewState { get { return !simpleForm && !withoutMenu && !IsMainForm; } }
	protected bool VsFromSystem { get { return VsSystemBack || !AppConfig.SetCommon; } }
	protected bool SetViewState { get { return AppConfig.InEachForm && UseViewState && !SystemBack && !IsMainForm; } }
	protected bool SystemBack {
		get {//не рисует базовый фон! для картинки - заливку
			return !headerLine && !bottomLine && (simpleForm || AppConfig.SystemBack); 
		}
	} //простая форма или заднего фона
	protected bool Gradiented { get { return !SystemBack && (headerLine || bottomLine || AppConfig.GradientSet && gradiented); } }
	internal bool IsMainForm { get { return this == Program.TheForm || Name == "Movied" || GetType().Name == "MainForm"; } }

	/// <summary>
	/// Forms without their own view state read every bit as false and ignore writes.
	/// </summary>
	bool GetBit(int index) { return OwnViewState && Common.HasBit(viewState, index); }
	void SetBit(int index, bool bit) { if (OwnViewState) viewState = Common.SetBit(viewState, index, bit); }
	protected void SaveViewState() { 
		// Nothing is written before OnLoad has run once.
		if (isInitiated && OwnViewState) Options.SetFormString(this, "State", viewState.ToString()); 
	}
	protected void LoadViewState() {
		if (OwnViewState) {
			var prop = Options.GetFormString(this, "State");
			// An empty stored string keeps the current bits.
			if (!Common.IsEmpty(prop)) viewState = Converters.ParseInt32(prop);
		}
	}
	protected override void OnLoad(EventArgs ea) {
		base.OnLoad(ea);
		// The flag makes styles and transparency apply only once, even if OnLoad runs again.
		if (!isInitiated) {
			isInitiated = true;
			if (!UseWaitCursor) Styles.ApplyStyles(this);
			if (!simpleForm) Common.SetTransparent(this);
		}
	}
	protected bool SystemMode { get { return SystemBack || VsSimpleForm; } }
	protected bool SystemColor { get { return SystemMode || VsFromSystem; } }//рисует один и тот же цвет в двух частях
	public Color UsedBaseColor { get { return GetBaseColor(LightColor); } }
	/// <summary>
	/// AppConfig.FormColor depends on BlackMode, so the mode is flipped briefly to read the other
	/// mode's color and then restored before any return. For example, light true reads FormColor
	/// with BlackMode off into otherColor. That value is used only when the per-form base colors
	/// bit is active.
	/// </summary>
	public Color GetBaseColor(bool light) {
		var color  = AppConfig.FormColor;
		var black  = AppConfig.BlackMode;
		AppConfig.BlackMode = !light;
		var otherColor = AppConfig.FormColor;
		AppConfig.BlackMode = black;
		if (!IsMainForm) {
			if (!SystemColor) {//не системный цвет
				return VsBaseColors ? otherColor : (black && light) ? AppConfig.GetHueColor(color, false) : color;
			}
			return light ? AppConfig.SystemLight : AppConfig.SystemColor;
		}
		return color;
	}
	/// <summary>
	/// &amp;&amp; binds before ||, so BlackMain makes non-main forms light when black mode is on.
	/// </summary>
	public bool LightColor { get { return VsLightColor || !AppConfig.BlackMode || AppConfig.BlackMain && !IsMainForm; } }

	protected override void OnPaintBackground(PaintEventArgs ea) {
		var systemMode = SystemMode;
		// In system mode only the default background is painted. With a bottom line the default
		// fill covers the whole client area, and the gradient then covers only the bottom strip.
		if (systemMode || bottomLine) {
			base.OnPaintBackground(ea);
			if (systemMode) return;
		}
		var rect = ClientRectangle;
		if (Common.IsEmpty(rect)) return;
		if (headerLine) rect.Height = 40;
		else if (bottomLine) {
			// With a client height of 300 and the default bottomSize of 52, the strip spans Y 248
			// to 300.
			rect.Y = rect.Height - bottomSize;
			rect.Height = bottomSize;
		}
		Color color, color2;
		backColor = color = UsedBaseColor;
		color2 = AppConfig.GetWColor(color, AppConfig.WhiteCorner || VsWhiteColor || !LightColor && GetType() == typeof(SplashForm));
		var leftUp = headerLine || bottomLine || AppConfig.LightLeftUp;
		// The backward flags reverse the default direction, and lightRight allows the swap only
		// for a light color.
		if (inBackward || VsInBackward) leftUp = !leftUp;
		if (leftUp && (!lightRight || LightColor)) Colors.Swap(ref color, ref color2);
		// Header strips use a vertical gradient and every other case a diagonal one. The texture
		// key differs between the main form and other forms.
		AppConfig.PaintBack(ea, rect, color, color2, (headerLine ? LinearGradientMode.Vertical : LinearGradientMode.ForwardDiagonal), Gradiented || VsGradiented, IsMainForm ? "MainT" : "BackG", VsIsTextured);
		AppConfig.SetForeColor(this);
	}
}
