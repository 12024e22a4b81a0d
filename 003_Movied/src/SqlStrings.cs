/*
 * Builds SQL statement text from parts: identifiers are enclosed through Common.SetInSquare and
 * the parts are joined with spaces, giving for example SELECT [Title] FROM [Table] WHERE [ID] = 7.
 */
using System.Text;

internal static class SqlStrings
{
    /// <returns>[name]</returns>
    private static string EncloseName(string item)
    {
        return Common.SetInSquare(item);
    }

    public static string GetString(string item_1, string item_2)
    {
        // Any call with exactly two parts, such as WhereString or AddFilterString, comes here and
        // uses Common.Spaced instead of a plain join.
        return Common.Spaced(item_1, item_2);
    }

    public static string GetString(params string[] items)
    {
        // Three or more parts are joined with one space each, with no trimming or escaping.
        return string.Join(" ", items);
    }

    /// <returns>[name_1], [name_2]</returns>
    public static string ValueList(params string[] names)
    {
        StringBuilder result = new StringBuilder();
        foreach (string name in names)
        {
            if (result.Length != 0)
            {
                result.Append(", ");
            }
            result.Append(EncloseName(name));
        }
        return result.ToString();
    }

    public static string FilterString(string fieldName, int itemID)
    {
        // There are three parts, so the space join applies: field MovieID with 5 gives [MovieID] =
        // 5. Only integer values are ever written.
        return GetString(EncloseName(fieldName), "=", itemID.ToString());
    }

    // return filter for and
    public static string AddFilterString(string filter, string fieldName, int fieldValue)
    {
        // A non-empty filter gets AND appended before the new condition; an empty one is passed to
        // Common.Spaced unchanged.
        if (!Common.IsEmpty(filter))
        {
            filter = GetString(filter, "AND");
        }
        return GetString(filter, FilterString(fieldName, fieldValue));
    }

    public static string WhereString(string fieldName, int itemID)
    {
        return GetString("WHERE", FilterString(fieldName, itemID));
    }

    // return: SELECT * FROM [theTable]
    public static string SelectFromTable(string tableName)
    {
        return GetString("SELECT", "*", "FROM", EncloseName(tableName));
    }

    // return: SELECT [columns...] FROM [theTable]
    public static string SelectFromTable(string tableName, string[] columns)
    {
        return GetString("SELECT", ValueList(columns), "FROM", EncloseName(tableName));
    }

    // return: SELECT [objField] FROM [tableName] WHERE [idName] = idValue
    public static string GetTableObject(string tableName, string objField, string idField, int itemID)
    {
        return GetString("SELECT", EncloseName(objField), "FROM", EncloseName(tableName), WhereString(idField, itemID));
    }
}
