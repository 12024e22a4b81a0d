///<summary>
///<para>Represents all tabs of the options dialog</para>
///<para>Содержит все вкладки диалога опций</para>
///</summary>
internal class CommonPages: ItemPages
{
	///<summary>
	///<para>Creating controls</para>
	///<para>Создание элементов управления</para>
	///</summary>
	public CommonPages() : base("Common")
	{
	}

	/// <summary>
	/// Creates the pages.
	/// </summary>
	public override void CreatePages()
	{
		// Tab order follows this array.
		tabPages = new ItemsPage[] {new CommonPage(), new ValuesPage(), 
		new WebSetPage(), new OthersPage(), new InListPage()};
	}
}
