/// <summary>
/// The button line of the table forms: Save, Undo, Back and Exit with one check box on the left.
/// </summary>
public class TableButtons : LineControl
{
    public TableButtons(string checkName) : base(null, buttonNames, Common.GetArray(checkName))
    {
    }
    private static string[] buttonNames = new string[] {"Save", "Undo", "Back", "Exit"};
}
