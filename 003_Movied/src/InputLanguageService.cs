/*
 * Chooses, remembers and shows the keyboard input language for registered text controls. The
 * static constructor reads the installed languages, sorts them by name and gives the first ones a
 * colour from UsedColors. Controls added through AddToService get focus handlers. On focus the
 * language is set from the text content, from the language last used in that control, from the
 * language saved under its form and control name, or from the default language. On leaving focus
 * the language is stored. LoadLanguages and SaveLanguages keep the per-name languages in a file
 * between runs.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

public static class InputLanguageService
{
	private static readonly InputLanguageCollection languages;
	
	// возвращает количество языков ввода
	public static readonly int Count;
	
	// возвращает истина, если используется функционал
	public static readonly bool UseService;
	
	// истина, если установлено ровно два языка ввода
	public static readonly bool SetToOther;
	
	// цвет для языка
	public static Color GetLangColor( string name )
	{
		return ( Color ) listNames[ name ];
	}
	public static void SetLangColor( string name, Color color )
	{
		listNames[ name ] = color;
		
		SetForControl();
	}
	
	// устанавливает язык ввода по умолчанию
	public static void ToDefault()
	{
		InputLanguage.CurrentInputLanguage = InputLanguage.DefaultInputLanguage;
	}
	
	// переключает язык ввода
	public static void SetToNext()
	{
		// UseService is tested in the loop condition, so with fewer than two languages nothing is
		// switched.
		for ( int i = 0; UseService && i < Count; i++ )
		{
			if ( inputLanguages[ i ]
				.Equals( InputLanguage.CurrentInputLanguage ) )
			{
				InputLanguage[] inputs = inputLanguages;
				// Wraps to the first language after the last one: with Count 3 and i = 2 the index
				// becomes 0, with i = 0 it becomes 1.
				InputLanguage.CurrentInputLanguage =
					inputs[ i >= Count - 1 ? 0 : ++i ];
				break;
			}
		}
	}

	/// <summary>
	/// Installed languages sorted by their names; CollectColors matches colours to them by
	/// position.
	/// </summary>
	private static readonly InputLanguage[] inputLanguages;
	
	private static readonly InputLanguage inputEnglish;
	private static readonly InputLanguage inputInOther;
	
	// истина, если нужны полные имена языков
	private static readonly bool fullNames;
	
	/// <summary>
	/// Forms whose InputLanguageChanged is already hooked, so each form gets the handler only once.
	/// </summary>
	private static readonly ArrayList listForms;
	private static readonly ArrayList listExcept;
	
	/// <summary>
	/// Maps each registered control to the language it had when it last lost focus during this run.
	/// </summary>
	private static readonly ListDictionary listControls;
	/// <summary>
	/// Maps a language name from GetInputName to its background colour.
	/// </summary>
	internal static readonly ListDictionary listNames;
	
	// цвета для подкраски вводимого текста
	public static Color[] UsedColors = {
		Color.SeaShell, Color.Azure, Color.Honeydew,
		Color.Ivory, Color.Snow, Color.GhostWhite };
	
	private static TextBox textBox;
	
	private static string tipText;
	
	/// <summary>
	/// Maps a form and control name from GetSaveName to a language; this is the content that is
	/// loaded and saved.
	/// </summary>
	private static ListDictionary listInputs = new ListDictionary();
	
	/// <summary>
	/// Set when listInputs gets a new value, so SaveLanguages writes the file only after a change.
	/// </summary>
	private static bool changed;
	
	private static bool UseTextBox
	{
		// Read-only boxes are left alone: they get no colour, tooltip or saved language.
		get { return textBox != null && !textBox.ReadOnly; }
	}
	
	// запоминает язык ввода для текущего поля
	private static void SaveLanguage()
	{
		if ( UseTextBox )
		{
			string name = GetSaveName( textBox );
			
			if ( !Common.IsEmpty( name ) )
			{
				InputLanguage language = InputLanguage.CurrentInputLanguage;
				
				// Stores only a language that differs from the one already kept, so changed stays
				// false when nothing is new.
				if ( !Equals( language, GetInputLanguage( name ) ) )
				{
					listInputs[ name ] = language;
					
					changed = true;
				}
			}
		}
	}

    private static InputLanguage GetInputLanguage(string name) {
	return ( InputLanguage ) Common.GetItem( listInputs, name );
    }
	
	// загружает языки полей из файла
	public static void LoadLanguages( string filePath )
	{
		if ( UseService && AppSettingsBase.LanguageSet && File.Exists( filePath ) )
		{
			TypeReader reader = null;
			
			try
			{
				reader = new TypeReader( filePath );
				Stream stream = reader.BaseStream;
				
				// The file is a sequence of name and language pairs read until the end of the
				// stream. On a read error the pairs read so far are kept.
				while ( stream.Position < stream.Length )
				{
					listInputs[ reader.ReadString() ] =
						Reflected.ReadInputLanguage( reader );
				}
			}
			catch {}
			Common.Dispose( reader );
			
			// The memory now matches the file, so there is nothing to save yet.
			changed = false;
		}
	}
	
	// сохраняет языки полей в файл
	public static void SaveLanguages( string filePath )
	{
		if ( !UseService || !AppSettingsBase.LanguageSet || !changed )
		{
			return;
		}
		TypeWriter writer = null;
		
		try
		{
			writer = new TypeWriter( filePath );
			
			InputLanguage defaultLanguage = InputLanguage.DefaultInputLanguage;
			// When DefaultInput is on, a missing entry already falls back to the default language
			// in Control_GotFocus. Entries that hold the default language are then skipped unless
			// SaveDefault asks to keep them.
			bool useDefault = AppSettingsBase.SaveDefault || !AppSettingsBase.DefaultInput;
			
			IDictionaryEnumerator enumerator = listInputs.GetEnumerator();
			
			while ( enumerator.MoveNext() )
			{
				string name = ( string ) enumerator.Key;
				InputLanguage language = GetInputLanguage( name );
				
				if ( useDefault || language != defaultLanguage )
				{
					writer.Write( name );
					Reflected.WriteInputLanguage( writer, language );
            }
			}
		}
		catch {}
		Common.Dispose( writer );
		
		changed = false;
	}
	
	// возвращает имя для элемента управления
	private static string GetSaveName( Control control )
	{
		string name = null;
		
		if ( control != null )
		{
			Control parent = control.Parent;
			// An unnamed control takes its parent's name. If both are empty and the parent is a
			// LineItem, its NamedName is used. The result is qualified by the form name so that
			// equal control names on different forms stay apart.
			string propName = Common.IfEmpty( control.Name, parent.Name );
			
			if ( Common.IsEmpty( propName ) )
			{
				LineItem lineItem = parent as LineItem;
				
				if ( lineItem != null )
				{
					propName = lineItem.NamedName;
				}
			}
			
			if ( !Common.IsEmpty( propName ) )
			{
				string formName = Common.GetFormName(
					control.FindForm() );
				name = BaseStrings.WholeName( formName, propName );
			}
		}
		return name;
	}

	static InputLanguageService()
	{
		languages = InputLanguage.InstalledInputLanguages;
		Count = languages.Count;
		
		// Fewer than two languages leaves nothing to switch, so the constructor returns early and
		// the lists stay unset.
		UseService = Count >= 2;
		
		SetToOther = Count == 2;
		
		inputLanguages = new InputLanguage[ Count ];
		
		if ( !UseService )
		{
			return;
		}
		listForms =new ArrayList();
		listExcept = new ArrayList();
		
		listNames = new ListDictionary();
		listControls = new ListDictionary();
		
		ArrayList arrayList = new ArrayList();
		
		for ( int i = 0; i < Count; i++ )
		{
			InputLanguage inputLanguage = languages[ i ];
			
			string inputName = GetInputName( inputLanguage );
			
			// If two languages give the same short name, fullNames becomes true and later names
			// use the full English culture name.
			if ( arrayList.Contains( inputName ) )
			{
				fullNames = true;
			}
			if ( inputName == "English" )
			{
				inputEnglish = inputLanguage;
			}
			else if ( SetToOther )
			{
				inputInOther = inputLanguage;
			}
			arrayList.Add( inputName );
		}
		if ( inputEnglish == null )
		{
			// Without an English layout, the language can't be picked from the content.
			AppSettingsBase.FromContent = false;
		}
		languages.CopyTo( inputLanguages, 0 );
		
		ArrayService.Sort( arrayList.ToArray(), inputLanguages );
		
		CollectColors( true );
	}
	
	// записывает цвета
	public static void CollectColors( bool init )
	{
		// Pairs the sorted languages with colours by position up to the shorter of the two
		// lengths: three languages take the first three of six colours. With init false, the
		// colours in listNames are copied back into UsedColors.
		for ( int i = 0, k = 0, j = UsedColors.Length; i < Count && k < j; i++, k++ )
		{
			string inputName = GetInputName( inputLanguages[ i ] );
			
			if ( init )
			{
				listNames[ inputName ] = UsedColors[ k ];
			}
			else
			{
				ref Color color = ref UsedColors[ k ];
				color = ( Color ) listNames[ inputName ];
			}
		}
	}
	
	// исключает элемент из подкраски
	public static void AddToExclude( Control control )
	{
		if ( UseService && !listExcept.Contains( control ) )
		{
			listExcept.Add( control );
		}
	}
	
	// регистрирует элемент управления для управления языком ввода
	public static void AddToService( Control control )
	{
		if ( UseService )
		{
			control.GotFocus +=
				new EventHandler( Control_GotFocus );
			
			control.LostFocus +=
				new EventHandler( Control_LostFocus );
			
			// ListDictionary.Add throws on a key that is already present, so each control must be
			// registered only once.
			listControls.Add( control, null );
		}
	}
	
	// устанавливает язык из содержимого текста
	public static bool SetFromContent( string text )
	{
		if ( UseService && !Common.IsEmpty( text ) )
		{
			bool english = false;
			bool other = false;
			
			InputLanguage language = null;
			
			foreach ( char ch in text )
			{
				if ( Char.IsLetter( ch ) )
				{
					int code = Convert.ToInt32( Char.ToUpper( ch ) );
					
					// After ToUpper, letters A–Z count as English and any other letter counts as
					// another language. The scan stops once both kinds are seen.
					if ( code >= 'A' && code <= 'Z' )
					{
						english = true;
					}
					else
					{
						other = true;
					}
					
					if ( english )
					{
						if ( other )
						{
							break;
						}
					}
				}
			}
			
			// Switches only when the text has exactly one kind of letter. "Hello" selects English.
			// "Привет" selects the other language, but only when exactly two are installed. Mixed
			// text or text with no letters returns false.
			if ( english != other )
			{
				if ( english )
				{
					language = inputEnglish;
				}
				else if ( SetToOther )
				{
					language = inputInOther;
				}
			}
			
			if ( language != null )
			{
				InputLanguage.CurrentInputLanguage = language;
				return true;
			}
		}
		return false;
	}
	
	// обработчики фокуса и смены языка
	private static void Control_GotFocus( object sender, EventArgs ea )
	{
		// The box is tracked only when colouring or language tooltips are on. The language choice
		// below still runs for any sender.
		TextBox box = UseService &&
			( AppSettingsBase.ColoredInput ||
			AppSettingsBase.LanguageTip ) ?
			sender as TextBox : null;
		
		textBox = box;
		
		if ( UseTextBox )
		{
			Form form = box.FindForm();
			
			if ( form != null && !listForms.Contains( form ) )
			{
				form.InputLanguageChanged +=
					new InputLanguageChangedEventHandler( Form_InputLanguageChanged );
				
				listForms.Add( form );
			}
			// Keeps the box's own tooltip so that Control_LostFocus can restore it after the
			// language name has replaced it.
			tipText = AppSettingsBase.LanguageTip ?
				Strings.GetToolTipText( box ) : null;
		}
		
		if ( AppSettingsBase.BoxLanguage )
		{
			if ( !AppSettingsBase.FromContent || box == null || !SetFromContent( box.Text ) )
			{
				// Language last used in this control during the run. It comes before the saved
				// per-name language, and that comes before the system default.
				InputLanguage curLanguage = ( InputLanguage ) listControls[ sender ];
				
				if ( curLanguage == null && AppSettingsBase.LanguageSet )
				{
					curLanguage = GetInputLanguage(
						GetSaveName( sender as Control ) );
				}
				
				if ( curLanguage == null && AppSettingsBase.DefaultInput )
				{
					curLanguage = InputLanguage.DefaultInputLanguage;
				}
				
				if ( curLanguage != null )
				{
					InputLanguage.CurrentInputLanguage = curLanguage;
				}
			}
		}
		SetForControl();
	}
	private static void Control_LostFocus( object sender, EventArgs ea )
	{
		InputLanguage language = InputLanguage.CurrentInputLanguage;
		TextBox box = textBox;
		
		// Records the language for every registered sender, including ones that are not tracked.
		listControls[ sender ] = language;
		
		if ( box != null && box == sender )
		{
			SaveLanguage();
			
			// Removes the language colour that SetForControl set.
			box.BackColor = SystemColors.Window;
			
			if ( !Common.IsEmpty( tipText ) )
			{
				Strings.SetToolTipText( box, tipText );
			}
		}
		textBox = null;
		tipText = null;
	}
	private static void Form_InputLanguageChanged( object sender,
		InputLanguageChangedEventArgs ea )
	{
		if ( AppSettingsBase.ColoredInput || AppSettingsBase.LanguageTip )
		{
			SetForControl();
		}
		// Saves even when neither colouring nor tooltips are on. SaveLanguage itself does nothing
		// unless a box is being tracked.
		SaveLanguage();
	}
	
	// возвращает имя языка ввода
	private static string GetInputName( InputLanguage inputLanguage )
	{
		string cultureName = inputLanguage.Culture.EnglishName;
		
		if ( !fullNames )
		{
			// Short culture names are used unless two installed languages would share one.
			return Common.GetCultureName( cultureName );
		}
		return cultureName;
	}
	private static void SetForControl()
	{
		if ( !UseTextBox )
		{
			return;
		}
		TextBox box = textBox;
		string name = GetInputName( InputLanguage.CurrentInputLanguage );
		
		TextItem textItem = box as TextItem;
		
		bool english = AppSettingsBase.FromContent && textItem != null &&
			textItem.InEnglishOnly;
		
		// A box limited to English switches the layout and stops, so this call sets no tooltip or
		// colour.
		if ( english && name != "English" )
		{
			InputLanguage.CurrentInputLanguage = inputEnglish;
			return;
		}
		
		if ( AppSettingsBase.LanguageTip && !english )
		{
			Strings.SetToolTipText( box, name );
		}
		
		if ( AppSettingsBase.ColoredInput && listNames.Contains( name ) )
		{
			// With ExcludeInfos on, boxes passed to AddToExclude keep their own background.
			if ( !AppSettingsBase.ExcludeInfos || !listExcept.Contains( box ) )
			{
				box.BackColor = ( Color ) listNames[ name ];
			}
		}
	}
}
