public class OKCancelButtons : LineControl
{
    public OKCancelButtons(string[] checkNames) : base(null, buttonNames, checkNames)
    {
    }
    /// <summary>
    /// Set up before any instance, as static fields are, so the base constructor receives the
    /// names.
    /// </summary>
    private static string[] buttonNames = new string[] {"OK", "Cancel"};
}
