/*
 * CallObject is the object that script in a hosted HTML page calls back into the program through
 * COM. ViewState and SelectDataItem are static and so are shared by every instance, while
 * CloseWindow and currentItem belong to one instance. Most members come in pairs: a method working
 * on the current item forwards currentItem to an "Item" method that takes the object explicitly.
 * That method either casts the object to DataItem or reaches its members by name through
 * Reflected. A third group loads an item from Database by group and id and then reuses the
 * object-based methods, so the page must set CurrentItem before using the first group.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// ComVisible(true) exposes the public members of this class to COM clients, which is how the
/// page's script reaches them.
/// </summary>
[ComVisible(true)]
public class CallObject
{
	// текущее состояние web окна для сохранения (должно иметь данные типа типов JScript)
	public static string ViewState = "";

	// callback для выбора отображаемого в списке элемента
	public static StateCallback SelectDataItem = null;

	// callback для закрытия формы
	public EventCallback CloseWindow;

	// текущий элемент группы данных (в экземпляре класса) в настоящий момент для разных отображаемых в HTML вызовов
	private object currentItem;

	// получает состояние web окна
	/// <summary>
	/// Возвращает состояние view для web, работает только для типов JScript
	/// </summary>
	public object GetViewState()
	{
		// Returns the stored string even though the signature says object, so the script gets a
		// string back rather than the value it passed to SetViewState.
		return ViewState;
	}

	// устанавливает состояние web окна
	/// <summary>
	/// Сохраняет состояние view для web, работает только для типов JScript (их и передает). Для
	/// сохранения после закрытия окна
	/// </summary>
	public void SetViewState(object state)
	{
		// The argument must not be null, because ToString() is called on it directly.
		ViewState = state.ToString();
	}

	/// <summary>
	/// Воспроизводит выбранный элемент из трейлеров (id - код для выбора) для видеозаписей
	/// </summary>
	public void PlayVideo(object id)
	{
		// (int)id is an unboxing cast, so id must arrive as a boxed int; a boxed double or a
		// string throws InvalidCastException.
		MainForm.PlayVideo((int)id);
	}

	/// <summary>
	/// Закрывает форму
	/// </summary>
	public void CloseView()
	{
		Common.Callback(CloseWindow);
	}

	/// <summary>
	/// Показывает в окне-подсказке текст
	/// </summary>
	public void ShowInfoText(string text)
	{
		MainBase.ShowInfoText(text);
	}

	/// <summary>
	/// Вызывает в форме, ссылающейся на текущий экземпляр базы с видеозаписями, отслеживание текущего элемента в группе
	/// </summary>
	public void ShowItemInfo()
	{
		MainBase.SetShowCurrent(500);
	}

	#region Административные
	// получает, является ли главная форма активной
	/// <summary>
	/// Известно ли, что главная форма активна
	/// </summary>
	/// <returns>True/False</returns>
	public bool MainIsActive
	{
		get
		{
			// Form.ActiveForm is null when no form of the application is active, so this is false
			// then as well as when another form is active.
			return (Form.ActiveForm == Program.TheForm);
		}
	}

	/// <summary>
	/// Выдает имя группы для текущего элемента (в экземпляре класса)
	/// </summary>
	/// <returns>Имя группы элемента или null</returns>
	public string GroupName
	{
		get
		{
			// Yields null while no current item is set.
			return GetGroupName(currentItem);
		}
	}
	#endregion

	#region Обработка текущего элемента группы данных
	/// <summary>
	/// Устанавливает или возвращает текущий элемент (в экземпляре класса) группы данных
	/// </summary>
	public object CurrentItem
	{
		get
		{
			return currentItem;
		}
		set
		{
			// The value is not type-checked here. An object that is not a DataItem makes the later
			// casts in GetGroupName, ItemShortForm, SetItemValue and SetItemString throw
			// InvalidCastException.
			currentItem = value;
		}
	}

	/// <summary>
	/// Присваивает значение текущему элементу
	/// </summary>
	/// <param name="valueName">Название значения</param>
	/// <param name="valueData">Данные, преобразуемые в значение типа</param>
	public void SetPropertyValue(string valueName, object valueData)
	{
		SetItemValue(currentItem, valueName, valueData);
	}

	/// <summary>
	/// Устанавливает строковое значение текущего элемента
	/// </summary>
	public void SetPropertyString(string valueName, string valueItem)
	{
		SetItemString(currentItem, valueName, valueItem);
	}

	/// <summary>
	/// Выполняет метод для передаваемых данных текущего элемента
	/// </summary>
	public object SetData(string methodName, object valueData)
	{
		// SetData and CallFor resolve the method by its string name at run time, so any public
		// method of the item can be reached from script by name.
		return SetItemData(currentItem, methodName, valueData);
	}

	/// <summary>
	/// Выполняет метод для передаваемого объекта
	/// </summary>
	public object CallFor(string methodName)
	{
		return CallItemFor(currentItem, methodName);
	}

	/// <summary>
	/// Получает значение текущего элемента
	/// </summary>
	/// <param name="valueName">Название значения</param>
	public object GetPropertyValue(string valueName)
	{
		return GetItemValue(currentItem, valueName);
	}

	/// <summary>
	/// Получает строковое значение текущего элемента
	/// </summary>
	public string GetPropertyString(string valueName)
	{
		return GetItemString(currentItem, valueName);
	}

	/// <summary>
	/// Вызывает метод текущего элемента и возвращает результат
	/// </summary>
	/// <param name="names">Список элементов для метода HasOneFrom</param>
	public bool HasOneFrom(string names)
	{
		return ItemHasOneFrom(currentItem, names);
	}

	/// <summary>
	/// Вызывает метод текущего объекта и возвращает результат
	/// </summary>
	/// <param name="names">Список элементов для метода HasAnyFrom</param>
	public bool HasAnyFrom(string names)
	{
		return ItemHasAnyFrom(currentItem, names);
	}

	/// <summary>
	/// Вызывает метод текущего элемента и возвращает результат
	/// </summary>
	/// <param name="item">элемент вызова метода ItemHasIn</param>
	public bool HasInItems(string item)
	{
		return ItemHasInItems(currentItem, item);
	}

	/// <summary>
	/// Вызывает метод текущего элемента и возвращает результат
	/// </summary>
	/// <param name="item">элемент вызова метода HasInFlag</param>
	public bool HasInFlags(string item)
	{
		return ItemHasInFlags(currentItem, item);
	}

	/// <summary>
	/// Вызывает метод текущего элемента и возвращает результат
	/// </summary>
	/// <param name="item">элемент вызова метода HasInList</param>
	public bool HasInLists(string item)
	{
		return ItemHasInLists(currentItem, item);
	}

	/// <summary>
	/// Получает текст короткой формы на основе текущего элемента
	/// </summary>
	/// <param name="name">Название значения</param>
	public string IShortForm(string name)
	{
		return ItemShortForm(currentItem, name);
	}

	/// <summary>
	/// Проверяет наличие помощи для текущего элемента по имени
	/// </summary>
	/// <returns>строка помощи или null</returns>
	public string GetValueHelp(string valueName)
	{
		return GetHelpString(currentItem, valueName);
	}
	#endregion

	/// <summary>
	/// Выдает название элемента в локальном стиле
	/// </summary>
	/// <param name="valueName">название элемента без подчеркивания вначале</param>
	public string GetShownText(string valueName)
	{
		// GetShownText and GetShownHelp differ only in the helpText flag passed to GetValueText.
		return GetValueText(currentItem, valueName, false);
	}

	/// <summary>
	/// Выдает помощь элемента в локальном стиле
	/// </summary>
	/// <param name="valueName">название элемента без подчеркивания вначале</param>
	public string GetShownHelp(string valueName)
	{
		return GetValueText(currentItem, valueName, true);
	}

	/// <summary>
	/// Получает имя с учетом подчеркивания вначале элемента сообразно его локализации
	/// </summary>
	public string GetValueText(object dataItem, string valueName, bool helpText)
	{
		// The item supplies only its group name, so a null item looks the text up with a null
		// group.
		return GetLocalText(GetGroupName(dataItem), valueName, helpText);
	}

	/// <summary>
	/// Получает текст из шаблона-локализации для переданных группы и имени,
	/// префикс '_' или '#' в начале имени пропускается; для помощи код новой строки
	/// заменяется переводом строки, иначе текст преобразуется в HTML
	/// </summary>
	/// <param name="groupName">Имя группы</param>
	/// <param name="valueName">Имя для получения</param>
	/// <param name="helpText">Признак помощи</param>
	public string GetLocalText(string groupName, string valueName, bool helpText)
	{
		// A leading '_' or '#' is dropped before the lookup, so "_Title" and "#Title" both look up
		// "Title", while "Title" is used unchanged.
		string result = ItemTemplate.GetShownName(groupName, (Common.StartsWith(valueName, '_') ||
			Common.StartsWith(valueName, '#')) ? Common.NextString(valueName) : valueName, helpText);
		// для помощи заменяем код новой строки на перевод строки
		if ((helpText) && (result != null))
			result = result.Replace("&#10;", "\r\n");
		// иначе преобразуем в форматированный текст
		else
			Common.TextToHtml(result, -1, ref result);
		// Help text keeps plain line breaks for display as text, whereas shown names are converted
		// by Common.TextToHtml in place through the ref argument.
		return result;
	}

	#region Отображение элемента и его групп по ItemID и Group
	public void ShowItem(object dataItem)
	{
		// A null item is never passed to the selection callback, so ShowDataItem with an unknown
		// id just does nothing here.
		if (dataItem != null)
			Common.Callback(SelectDataItem, dataItem);
	}

	public int GetItemID(object dataItem)
	{
		// 0 stands for "no item"; a non-null object that is not a DataItem throws
		// InvalidCastException.
		return (dataItem != null) ? ((DataItem)dataItem).ItemID : 0;
	}
	#endregion

	#region Работа с элементом группы БД - по его ссылке (объекту)
	public string GetGroupName(object dataItem)
	{
		return (dataItem != null) ? ((DataItem)dataItem).GroupName : null;
	}

	public string ItemShortForm(object dataItem, string valueName)
	{
		return (dataItem != null) ? ((DataItem)dataItem).GetShortText(valueName) : null;
	}

	/// <summary>
	/// Присваивает значение переданному элементу
	/// </summary>
	/// <param name="valueName">Название значения</param>
	/// <param name="valueData">Данные, преобразуемые в значение типа</param>
	public void SetItemValue(object dataItem, string valueName, object valueData)
	{
		if (dataItem != null)
			((DataItem)dataItem).SetItemValue(valueName, valueData);
	}

	/// <summary>
	/// Устанавливает строковое значение переданного элемента
	/// </summary>
	public void SetItemString(object dataItem, string valueName, string valueItem)
	{
		if (dataItem != null)
			((DataItem)dataItem).SetItemString(valueName, valueItem);
	}

	/// <summary>
	/// Выполняет метод для передаваемых данных переданного элемента
	/// </summary>
	public object SetItemData(object dataItem, string methodName, object valueData)
	{
		// Unlike SetItemValue, there is no null check here; whatever the item is goes straight to
		// Reflected.Invoke.
		return Reflected.Invoke(dataItem, methodName, valueData);
	}

	/// <summary>
	/// Выполняет метод для передаваемого объекта
	/// </summary>
	public object CallItemFor(object dataItem, string methodName)
	{
		return Reflected.Invoke(dataItem, methodName);
	}

	/// <summary>
	/// Получает значение переданного элемента
	/// </summary>
	/// <param name="valueName">Название значения</param>
	public object GetItemValue(object dataItem, string valueName)
	{
		return Reflected.GetItemValue(dataItem, valueName);
	}

	/// <summary>
	/// Получает строковое значение переданного элемента
	/// </summary>
	public string GetItemString(object dataItem, string valueName)
	{
		return Reflected.GetItemString(dataItem, valueName);
	}

	/// <summary>
	/// Проверяет наличие и возвращает помощь для текущего элемента
	/// </summary>
	/// <returns>строка помощи или null</returns>
	public string GetHelpString(object dataItem, string valueName)
	{
		string name =  GetItemString(dataItem, valueName);
		// The HTML newline entity "&#10;" is turned into CR LF so that help text shows real line
		// breaks; a null string stays null.
		return name != null ? name.Replace("&#10;", "\r\n") : null;
	}

	/// <summary>
	/// Вызывает метод текущего объекта и возвращает результат
	/// </summary>
	/// <param name="item">элемент вызова метода ItemHasIn</param>
	public bool ItemHasInItems(object dataItem, string item)
	{
		// The method is found by this literal name, so it must match the item's own member name.
		// The returned object is converted with Common.GetBoolean. The next four methods follow
		// the same pattern with "HasInFlag", "HasInList", "HasOneFrom" and "HasAnyFrom".
		return Common.GetBoolean(Reflected.Invoke(dataItem, "ItemHasIn", item));
	}

	/// <summary>
	/// Вызывает метод текущего объекта и возвращает результат
	/// </summary>
	/// <param name="item">элемент вызова метода HasInFlag</param>
	public bool ItemHasInFlags(object dataItem, string item)
	{
		return Common.GetBoolean(Reflected.Invoke(dataItem, "HasInFlag", item));
	}

	/// <summary>
	/// Вызывает метод текущего объекта и возвращает результат
	/// </summary>
	/// <param name="item">элемент вызова метода HasInList</param>
	public bool ItemHasInLists(object dataItem, string item)
	{
		return Common.GetBoolean(Reflected.Invoke(dataItem, "HasInList", item));
	}

	/// <summary>
	/// Вызывает метод переданного объекта и возвращает результат
	/// </summary>
	/// <param name="names">Список элементов для метода HasOneFrom</param>
	public bool ItemHasOneFrom(object dataItem, string names)
	{
		return Common.GetBoolean(Reflected.Invoke(dataItem, "HasOneFrom", names));
	}

	/// <summary>
	/// Вызывает метод текущего переданного элемента и возвращает результат
	/// </summary>
	/// <param name="names">Список элементов для метода HasAnyFrom</param>
	public bool ItemHasAnyFrom(object dataItem, string names)
	{
		return Common.GetBoolean(Reflected.Invoke(dataItem, "HasAnyFrom", names));
	}
	#endregion

	#region Работа с элементом группы БД - по его параметрам (группе и id)
	public object GetDataItem(string itemGroup, int itemID)
	{
		// All the group-and-id methods below begin with this lookup and then go through the same
		// null-checked or Reflected paths as the object-based methods.
		return Database.GetShowItem(itemGroup, itemID);
	}

	/// <summary>
	/// Отображает в списке элемент с параметрами в БД
	/// </summary>
	public void ShowDataItem(string itemGroup, int itemID)
	{
		ShowItem(GetDataItem(itemGroup, itemID));
	}

	/// <summary>
	/// Получает значение с параметрами в БД
	/// </summary>
	/// <param name="valueName">Название значения</param>
	public object GetDataItemValue(string itemGroup, int itemID, string valueName)
	{
		return GetItemValue(GetDataItem(itemGroup, itemID), valueName);
	}

	/// <summary>
	/// Получает строковое значение с параметрами в БД
	/// </summary>
	public string GetDataItemString(string itemGroup, int itemID, string valueName)
	{
		return GetItemString(GetDataItem(itemGroup, itemID), valueName);
	}

	/// <summary>
	/// Присваивает значение с параметрами в БД
	/// </summary>
	/// <param name="valueName">Название значения</param>
	/// <param name="valueData">Данные, преобразуемые в значение типа</param>
	public void SetDataItemValue(string itemGroup, int itemID, string valueName, object valueData)
	{
		SetItemValue(GetDataItem(itemGroup, itemID), valueName, valueData);
	}

	/// <summary>
	/// Устанавливает строковое значение с параметрами в БД
	/// </summary>
	public void SetDataItemString(string itemGroup, int itemID, string valueName, string valueItem)
	{
		SetItemString(GetDataItem(itemGroup, itemID), valueName, valueItem);
	}
	#endregion
}
