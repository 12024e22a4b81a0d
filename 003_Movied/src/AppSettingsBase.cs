using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

public class AppSettingsBase
{
	protected static Type settingsType;
	
	// истина, если NumLock должен быть включён, но выключен
	public static bool NotNumLock
	{
		// Reports true only when the NumLock setting is on and the key is currently off, so
		// callers can switch it on.
		get { return ForNumLock && !Console.NumberLock; }
	}
	
	// состояния, фиксируемые в настройках
	
	// возвращает истина, если надпись может быть изменена
	public static bool EditLabel
	{
		get { return ( InCopyMode || InEditMode ) && Common.Both; }
	}
	
	// возвращает окраску, используемую в режиме текстуры
	public static Color ModeColor
	{
		// Throws if no colour is stored for the current texture name; check HasInMode first.
		get { return (Color) inMode[ TextureName ]; }
	}
	
	// возвращает истина, если используется режим текстуры
	public static bool HasInMode
	{
		// The key includes the mode suffix, so light and dark schemes keep separate texture
		// colours.
		get { return inMode.Contains( TextureName ); }
	}
	
	// возвращает цвет форм
	public static Color FormColor
	{
		get { return GetUsedColor( true ); }
	}
	
	// возвращает основной цвет
	public static Color BaseColor
	{
		get { return GetUsedColor( false ); }
	}
	
	// возвращает используемую окраску
	public static Color GetUsedColor( bool form )
	{
		// Without the common parameter set the system colour is used regardless of chameleon or
		// chosen colour.
		if ( SetCommon )
		{
			// A colour taken from the texture wins over every other source, but only when all
			// three conditions hold.
			if ( BackTexture && FromTexture && HasInMode )
			{
				return ModeColor;
			}
			// For forms with the chameleon in the right pane the chameleon is skipped and the
			// chosen or system colour is used instead.
			return Chameleon && ( !form || !InRightPane ) ?
				ChamColor_ : ( SetChosen ? CBaseColor : SystemColor );
		}
		return SystemColor;
	}
	
	// возвращает заливочный цвет окон
	public static Color GradColor
	{
		get { return GetWColor( FormColor, WhiteCorner ); }
	}
	
	// идентифицируют набор общих параметров
	public static bool SetCommon
	{
		// Each paired property reads and writes the light or dark field according to BlackMode, so
		// switching BlackMode switches every scheme value at once.
		get { return BlackMode ? CommonBlack : CommonLight; }
		set { if ( BlackMode ) CommonBlack = value; else CommonLight = value; }
	}
	
	// выбран основной цвет
	public static bool SetChosen
	{
		get { return BlackMode ? ChosenBlack : ChosenLight; }
		set { if ( BlackMode ) ChosenBlack = value; else ChosenLight = value; }
	}
	
	// идентифицирует химеллион
	public static bool Chameleon
	{
		get { return BlackMode ? ChangeBlack : ChangeLight; }
		set { if ( BlackMode ) ChangeBlack = value; else ChangeLight = value; }
	}
	
	// истина, если элементы меню без градиента
	public static bool SameColor
	{
		get { return BlackMode ? BlackMenu : LightMenu; }
		set { if ( BlackMode ) BlackMenu = value; else LightMenu = value; }
	}
	
	// истина, если в пункте с градиентом
	public static bool GradItems
	{
		get { return BlackMode ? DarkItems : LightItems; }
		set { if ( BlackMode ) DarkItems = value; else LightItems = value; }
	}
	
	// истина, если химеллион в правой части меню
	public static bool InRightPane
	{
		get { return BlackMode ? InRightBlack : InRightLight; }
		set { if ( BlackMode ) InRightBlack = value; else InRightLight = value; }
	}
	
	// выбранный основной цвет для тёмного и светлого режимов
	public static Color CBaseColor
	{
		get { return BlackMode ? BlackColor : LightColor; }
		set { if ( BlackMode ) BlackColor = value; else LightColor = value; }
	}
	
	// цвета меню и химеллионов
	public static Color MenuColor
	{
		get { return BlackMode ? ColorBlack : ColorLight; }
		set { if ( BlackMode ) ColorBlack = value; else ColorLight = value; }
	}
	public static Color ChamColor
	{
		get { return BlackMode ? BlackCham : LightCham; }
		set { if ( BlackMode ) BlackCham = value; else LightCham = value; }
	}
	public static Color ChamColor_
	{
		get { return BlackMode ? BlackCham_ : LightCham_; }
		set { if ( BlackMode ) BlackCham_ = value; else LightCham_ = value; }
	}
	
	// системная окраска
	public static Color SystemColor
	{
		get { return BlackMode ? SystemBlack : SystemLight; }
	}
	
	// системный тёмный и светлый цвета
	public static Color SystemBlack;
	public static Color SystemLight;
	
	private static string key;
	private static Color sysColor;
	
	// устанавливает основной цвет в соответствии со схемой Windows
	public static bool SetSystemColors( bool reset )
	{
		// The colour is read from the current user's DWM ColorizationColor value.
		string path = System.IO.Path.Combine(
			RegistryService.GetRegistryPath( "Microsoft", "Windows" ), "DWM" );
		object keyValue = RegistryService.GetKeyValue(
			Microsoft.Win32.Registry.CurrentUser, path, "ColorizationColor" );
		
		// The registry value carries its own alpha; it is forced to 255 so the accent colour is
		// opaque.
		Color color = keyValue != null ? Color.FromArgb( 255,
			Color.FromArgb( ( int ) keyValue ) ) : Color.Empty;
		
		if ( color.IsEmpty )
		{
			// Without a registry value the active caption colour is the fallback.
			color = SystemColors.ActiveCaption;
		}
		// Colours within a tolerance of 2 count as unchanged, which avoids recomputing on tiny
		// shifts.
		bool change = !Colors.Equal( color, sysColor, 2 );
		
		if ( change || reset )
		{
			// Hue values are reset to the current chameleon whenever the colour changes or a reset
			// is asked for, before the light and dark colours are derived.
			Colors.SetHueValues( ChamColor, BlackMode );
		}
		if ( change )
		{
			SystemLight = GetHueColor( color, false );
			SystemBlack = GetHueColor( color, true );
			sysColor = color;
		}
		return change;
	}
	
	// возвращает значение для указанной окраски
	public static Color GetHueColor( Color color, bool dark )
	{
		// When the requested scheme differs from the active one, hue values are switched to that
		// scheme's chameleon and restored afterwards, so shared state in Colors is left as the
		// active mode expects.
		bool change = dark != BlackMode;
		
		if ( change )
		{
			Colors.SetHueValues( dark ? BlackCham : LightCham, dark );
		}
		Color newColor = Colors.GetHueColor( color, dark );
		
		if ( change )
		{
			Colors.SetHueValues( ChamColor, BlackMode );
		}
		return newColor;
	}
	
	// возвращает относительные окраски
	public static Color GetBColor( Color color )
	{
		return Colors.GetRelColor( color, -70 );
	}
	public static Color GetWColor( Color color, bool white )
	{
		// A white corner lightens the window fill more, 98 against 80.
		return Colors.GetRelColor( color, white ? 98 : 80 );
	}
	
	// текущие наборы текстур
	private static ListDictionary bitmaps = new ListDictionary();
	
	// используется графическая текстура
	public static bool BackTexture
	{
		get { return BlackMode ? BlackTexture : LightTexture; }
		set { if ( BlackMode ) BlackTexture = value; else LightTexture = value; }
	}
	
	// окраска, определённая по текстуре
	public static bool FromTexture
	{
		get { return BlackMode ? TColorBlack : TColorLight; }
		set { if ( BlackMode ) TColorBlack = value; else TColorLight = value; }
	}
	
	// имя набора текстур
	public static string TexturesSet
	{
		get { return BlackMode ? BlackTextures : LightTextures; }
		set { if ( BlackMode ) BlackTextures = value; else LightTextures = value; }
	}
	
	// полное имя набора текстур с учётом режима
	public static string TextureName
	{
		// The mode letter is appended, e.g. set "Default" in dark mode gives "DefaultB".
		get { return TexturesSet + ( BlackMode ? 'B' : 'L' ); }
	}
    public static Color LastKeyColor {
	// Throws if no average colour is stored for the last key, i.e. before any texture has loaded.
	get { return ( Color ) colors[ key ]; }
    }
	
	// должна использоваться графическая текстура
	public static bool DrawTextured
	{
		get
		{
			return BackTexture && Common.GetItem( bitmaps, key ) != null;
		}
	}
	
	// последний цвет фона
	private static Color lastColor;
	
	// цвет текста для последнего фона
	public static Color ForTextColor
	{
		// Text is white on dark backgrounds and black on light ones, based on the last painted
		// background.
		get { return Colors.IsBlackness( lastColor ) ? Color.White : Color.Black; }
	}
	
	// цвет линий для последнего фона
	public static Color ForLineColor
	{
		get
		{
			// Lines are 30 lighter on dark backgrounds and 30 darker on light ones.
			return Colors.GetRelColor( lastColor,
				Colors.IsBlackness( lastColor ) ? 30 : -30 );
		}
	}
	
	// устанавливает цвет текста элемента
	public static void SetForeColor( Control control )
	{
		Color color = ForTextColor;
		
		if ( control.ForeColor != color )
		{
			control.ForeColor = color;
		}
	}
	
	// очищает коллекции
	public static void ClearTextures()
	{
		inMode.Clear();
		bitmaps.Clear();
		
		// Forces a collection so the released bitmaps free their memory at once.
		GC.Collect();
	}
	
	// устанавливает текстурную кисть
	public static Brush GetTextureBrush( string name )
	{
		Bitmap bitmap = GetTexture( name, false );
		TextureBrush textureBrush = null;
		
		if ( bitmap != null )
		{
			textureBrush = new TextureBrush( bitmap );
			// Flipped tiling keeps seams less visible between repeated tiles.
			textureBrush.WrapMode = WrapMode.TileFlipXY;
		}
		// Returns null when no texture is found; callers then fall back to a plain fill.
		return textureBrush;
	}
	
	// цвета из средних для текстур
	private static ListDictionary colors = new ListDictionary();
	
	// окраски, определённые по текстурам
	private static ListDictionary inMode = new ListDictionary();
	
	// возвращает набор текстур
	public static Bitmap GetTexture( string name, bool same )
	{
		string textures = TexturesSet;
		
		// The cache key joins the set and image name, so the same name in different sets is cached
		// separately.
		string bitKey = textures + name;
		
		Bitmap bitmap = ( Bitmap ) Common.GetItem( bitmaps, bitKey );
		
		if ( bitmap == null )
		{
			string filePath = null;
			
			Textures curTextures = Textures.GetTextures( false );
			
			bool inFolder = Common.HasIn( curTextures.folderNames, textures );
			
			// A set that is not a folder is a single image file cached under the set name alone.
			if ( !inFolder )
			{
				bitKey = textures;
				bitmap = ( Bitmap ) Common.GetItem( bitmaps, bitKey );
				
				if ( bitmap == null )
				{
					filePath = curTextures.GetFilePath( textures );
				}
			}
			else
			{
				// The fallback loads "BackA" in place of the missing named image.
				if ( same )
				{
					name = "BackA";
				}
				
				string folderPath = curTextures.GetFolderPath( textures );
				
				// The first existing file across the known image extensions is used.
				foreach( string ext in Local.ImageExtensions )
				{
					filePath = System.IO.Path.Combine( folderPath, name + ext );
					
					if ( File.Exists( filePath ) )
					{
						break;
					}
				}
			}
			
			if ( bitmap == null )
			{
				if ( File.Exists( filePath ) )
				{
					// The bitmap and its average colour are cached together under the same key, so
					// LastKeyColor stays valid for this key.
					bitmaps[ bitKey ] = bitmap = new Bitmap( filePath );
					colors[ bitKey ] = Colors.GetAverageColor( bitmap );
				}
				else if ( inFolder && !same )
				{
					// Retries once with "BackA"; the same flag stops further recursion.
					return GetTexture( name, true );
				}
			}
		}
		
		if (bitmap!=null)
		{
		    // The key only moves to a loaded bitmap, so LastKeyColor and DrawTextured refer to the
		    // last successful texture.
		    key = bitKey;
		    SetFromTexture( name );
		}
		return bitmap;
    }
	
	// устанавливает окраску по текстуре
	public static void SetFromTexture( string name )
	{
		if ( BackTexture )
		{
			// A null name means all base images are checked, using the first that has a stored
			// average colour.
			bool all = name == null;
			
			string textures = TexturesSet;
			
			string[] names = { "BackA", "MainF", "MainT" };
			
			// A colour already fixed for this texture and mode is never overwritten here.
			if ( !HasInMode )
			{
				if ( all || Common.HasIn( names, name ) )
				{
					Color color = Color.Empty;
					
					if ( all )
					{
						foreach( string curName in names )
						{
							object key = Common.GetItem( colors, textures + curName );
							
							if ( key != null )
							{
								color = ( Color ) key;
								break;
							}
						}
					}
					else
					{
						color = LastKeyColor;
					}
					
					if ( !color.IsEmpty )
					{
						inMode[ TextureName ] = GetHueColor( color, BlackMode );
					}
				}
			}
			
			if ( all && HasInMode )
			{
				// Only in the full pass does the chosen base colour take the texture colour.
				CBaseColor = ModeColor;
			}
		}
    }
	
	// закрашивает рабочую область с учётом текстурной кисти
	public static void PaintBackground( PaintEventArgs ea,
		Rectangle rect, Color color1, Color color2,
		LinearGradientMode mode, bool gradient, string name, bool state )
	{
		if ( Common.IsEmpty( rect ) )
		{
			return;
		}
		// The texture is used when BackTexture differs from the state flag, letting callers invert
		// the choice.
		Brush brush = BackTexture != state ? GetTextureBrush( name ) : null;
		
		if ( brush != null )
		{
			lastColor = LastKeyColor;
		}
		else if ( gradient )
		{
			brush = new LinearGradientBrush( rect, color1, color2, mode );
			// The mean of the two gradient ends stands for the background, e.g. R 200 and 100 give
			// 150.
			lastColor = Color.FromArgb( ( color1.R + color2.R ) / 2,
				( color1.G + color2.G ) / 2, ( color1.B + color2.B ) / 2 );
		}
		else
		{
			brush = new SolidBrush( color1 );
			lastColor = color1;
		}
		ea.Graphics.FillRectangle( brush, rect );
		// The brush is disposed here, including a texture brush made for this call.
		brush.Dispose();
	}
	
	// работа с общими параметрами
	
	// параметры приложения
	protected static NameValueCollection appSettings =
		ConfigurationManager.AppSettings;
	
	// данные изменились
	public static NamedCallback HasChanged;
	
	// проверка значений
	public static EventCallback TestValues;
	
	// включает или отключает данные
	public static void ToggleData( string name )
	{
		SetBoolean( name, !GetBoolean( name ) );
	}
	
	// возвращает состояние по имени
	public static object GetData( string name )
	{
		return Reflected.GetDataValue( settingsType, name );
	}
	
	// возвращает логическое состояние по имени
	public static bool GetBoolean( string name )
	{
		object key = GetData( name );
		// Missing or non-Boolean values read as false.
		return key != null && key is bool && ( bool ) key;
	}
	
	// включает или отключает параметры
	public static void SetBoolean( string name, bool data )
	{
		// Only Boolean members are set, so toggling a wrong-typed name does nothing.
		if ( GetDataType( name ) == "Boolean" )
		{
			SetData( name, data );
		}
	}
	
	// возвращает тип данных для имени
	public static string GetDataType( string name )
	{
		FieldInfo fieldInfo = Reflected.GetFieldInfo( settingsType, name );
		
		if ( fieldInfo != null )
		{
			return fieldInfo.FieldType.Name;
		}
		PropertyInfo propInfo = Reflected.GetPropertyInfo( settingsType, name );
		
		if ( propInfo != null )
		{
			return propInfo.PropertyType.Name;
		}
		return null;
	}
	
	// устанавливает состояние по имени
	public static void SetData( string name, object data )
	{
		string dataType = GetDataType( name );
		
		if ( dataType == null )
		{
			return;
		}
		
		object curData = GetData( name );
		bool set = true;
		
		if ( dataType == "Color" )
		{
			// Casts assume curData has the same type as data; a null or different type throws.
			set = ( Color ) curData != ( Color ) data;
		}
		else if ( dataType == "Boolean" )
		{
			set = ( bool ) curData != ( bool ) data;
		}
		else
		{
			IComparable comparer = curData as IComparable;
			
			if ( comparer != null )
			{
				set = comparer.CompareTo( data ) != 0;
			}
		}
		
		// Only a real change writes the value and raises HasChanged, so listeners are not
		// triggered for equal values.
		if ( set )
		{
			Reflected.SetDataValue( settingsType, name, data );
			Common.Callback( HasChanged, name );
		}
	}
	
	// устанавливает значение поля из строки
	protected static bool SetValue( FieldInfo fieldInfo, string item )
	{
		if ( fieldInfo != null && item != null )
		{
			try
			{
				// Types without a case keep the raw string.
				object format = item;
				
				Type fieldType = fieldInfo.FieldType;
				
				if ( fieldType.IsEnum )
				{
					format = Enum.Parse( fieldType, item, true );
				}
				switch ( fieldType.Name )
				{
					case "Boolean" :
						format = bool.Parse( item );
						break;
					case "Color" :
						format = Converters.ParseColor( item );
						break;
					case "Single" :
						format = Converters.ParseSingle( item );
						break;
					case "Int32" :
						format = Converters.ParseInt32( item );
						break;
				}
				
				if ( format != null )
				{
					// Settings are static, so the value is set with a null target.
					fieldInfo.SetValue( null, format );
					return true;
				}
			}
			catch {}
		}
		return false;
	}
	
	// возвращает значение по имени
	public static string GetValue( string name )
	{
		return appSettings[ name ];
	}
	
	// устанавливает состояние по имени
	public static bool SetValue( string name, string item )
	{
		if ( !SetValue( Reflected.GetFieldInfo( settingsType, name ), item ) )
		{
			return false;
		}
		// Values are clamped before listeners hear of the change.
		TestForValues();
		
		Common.Callback( HasChanged, name );
		return true;
	}
	
	// приводит значения к допустимым пределам
	public static void TestForValues()
	{
		InMinMaxValue( ref MenuBlack, -90, 90 );
		InMinMaxValue( ref MenuLight, -90, 90 );
		InMinMaxValue( ref LightGrad, -95, 95 );
		InMinMaxValue( ref BlackGrad, -95, 95 );
		InMinMaxValue( ref BrightBlack, 10, 90 );
		InMinMaxValue( ref GrayInBlack, 10, 90 );
		InMinMaxValue( ref BrightLight, 10, 90 );
		InMinMaxValue( ref GrayInLight, 10, 90 );
		InMinMaxValue( ref WhiteTexts, 30, 160 );
		InMinMaxValue( ref Brightness, 60, 180 );
		InMinMaxValue( ref WhiteLists, 120, 220 );
		
		BlackTextures = Common.IfEmpty( BlackTextures, "Default" );
		LightTextures = Common.IfEmpty( LightTextures, "Default" );
		
		Common.Callback( TestValues );
	}
	
	// ограничивает значение пределами
	public static void InMinMaxValue( ref int value, int minValue, int maxValue )
	{
		InMinMaxValue( ref value, minValue, maxValue, true );
	}
	public static void InMinMaxValue( ref int value, int minValue, int maxValue, bool ifZero )
	{
		// With ifZero false, a zero value is left alone as an unset marker, e.g. min 10 would
		// otherwise turn 0 into 10.
		if ( ifZero || value != 0 )
		{
			if ( value < minValue )
			{
				value = minValue;
			}
			if ( value > maxValue )
			{
				value = maxValue;
			}
		}
	}
	
	// устанавливает шрифт диалога
	public static void SetFont( Control control )
	{
		control.Font = Fonts.GetFont( "DialogFont", "Arial", Program.LargeFonts ? 8.25f : 9f );
	}

	// место хранения данных
	public static DataIn SaveInFolder = DataIn.AppData;
	
	public static bool AutoDetect = true;
	
	public static bool ApplyValues = true;
	
	// определяет необходимость сохранения исключений в файл
	public static bool SaveExceptions = true;
	
	public static bool NewLegends = true;
	
	// крупные пиктограммы в панели управления
	public static bool LargeTools = true;
	
	public static bool ControlTips = true;
	
	public static bool TipInactive = true;
	
	public static bool ToMainForm = true;
	
	public static bool OwnInfoForm = true;
	
	// центрировать формы
	public static bool CenterForms = true;
	public static bool AlignInClient = true;
	
	// использовать язык по умолчанию
	public static bool DefaultInput = true;
	
	// подкрашивать поля ввода
	public static bool ColoredInput = true;
	
	// исключить отмеченные поля из подкраски
	public static bool ExcludeInfos = true;
	
	// запоминать язык ввода для полей
	public static bool LanguageSet = true;
	
	// подбирать язык для поля ввода
	public static bool BoxLanguage = true;
	
	// устанавливать язык из содержимого текста
	public static bool FromContent = true;
	
	// показывать язык ввода в подсказке
	public static bool LanguageTip = true;
	
	// режим градиента
	public static bool GradientSet = true;
	
	public static bool LightLeftUp = true;
	
	// заливочный цвет окон
	public static bool ActiveColor = true;
	
	public static bool FromPhotos = true;
	
	// набор общих параметров
	public static bool CommonLight = true;
	public static bool CommonBlack = true;
	
	// окраска по текстуре
	public static bool TColorLight = true;
	public static bool TColorBlack = true;
	
	// одинаковый цвет окон и заливки меню
	public static bool LightMenu = true;
	public static bool BlackMenu = true;
	
	// градиент в пункте
	public static bool LightItems = true;
	
	public static bool LightEmpty = true;
	public static bool BlackEmpty = true;
	
	public static bool MenuItems = true;
	
	public static int KeepWatching = 7;

	// максимальная ширина кнопки со стрелкой
	public static int MaxButtonWidth = 120;
	
	// яркость и светлота для состояний
	public static int Brightness = 120;
	public static int WhiteTexts = 90;
	public static int WhiteLists = 170;
	
	// яркость и серость для тёмного и светлого режимов
	public static int BrightBlack = 50;
	public static int BrightLight = 50;
	public static int GrayInBlack = 50;
	public static int GrayInLight = 50;
	
	// темноватый химеллион
	public static int MenuBlack = 20;
	
	// степень темноты и светлоты заливочного цвета
	public static int LightGrad = 90;
	public static int BlackGrad = -60;
	
	// цвета меню
	public static Color ColorBlack = Color.DimGray;
	public static Color ColorLight = Color.Gainsboro;
	
	// основные цвета
	public static Color LightColor = Color.Gainsboro;
	public static Color BlackColor = Color.DimGray;
	
	// светлый и тёмный цвета химеллионов
	public static Color LightCham = Color.Gainsboro;
	public static Color BlackCham = Color.DarkOliveGreen;
	
	public static Color LightCham_ = Color.Gainsboro;
	public static Color BlackCham_ = Color.DimGray;
	
	// наборы текстур
	public static string BlackTextures;
	public static string LightTextures;
	
	public static Color ForPattern = Color.Gray;
	
	public static Color IfCapsLock = Color.WhiteSmoke;
	
	public static string DontOpenDisks;
	public static string DontRemove;
	public static string WebBrowser;
	
	public static Color ForLinesColor = SystemColors.ControlDark;
	
	public static Color ForSingleLine = SystemColors.ControlDark;
	
	public static bool ForNumLock;
	public static bool LargeFonts;
	public static bool AutoScaled;
	
	public static bool SystemPlus;
	
	// уменьшить или увеличить размеры окон
	public static bool UnlockSize;
	
	// изменение размеров клавишами
	public static bool SizeByKeys;
	
	// отображать съёмные диски
	public static bool InRemovable;
	
	// запуск нескольких окон
	public static bool RunMultiple;
	
	// показывать исключения
	public static bool ShowExceptions;
	
	public static int MenuLight;
	public static int ItemHeight;
	
	public static bool Languages;
    public static bool OwnBrowser;
    public static bool BrowserPath;
    public static bool CutByDelete;
    public static bool BalloonTips;
    public static bool InCopyMode;
    public static bool InEditMode;
    public static bool SaveDefault;

	// тёмный режим и параметры фона
	public static bool BlackMode;
	public static bool BlackMain;
	public static bool SystemBack;
	public static bool InEachForm;
	
	// в углу окна белый
	public static bool WhiteCorner;
	
	// включён химеллион
	public static bool ChangeLight;
	public static bool ChangeBlack;
	
	// выбран основной цвет
	public static bool ChosenLight;
	public static bool ChosenBlack;
	
	// в правой части светлого, тёмного меню химеллион
	public static bool InRightLight;
	public static bool InRightBlack;
	
	// верхняя линия и текстуры для светлого и тёмного режимов
	public static bool DrawTopLine;
	public static bool LightTexture;
	public static bool BlackTexture;
	
	public static bool DarkItems;
	
	public static bool SystemFont;
	public static bool LookInNetwork;
	public static bool WatchNetDisks;
}
