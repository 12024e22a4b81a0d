using System.Windows.Forms;
using System.Collections.Specialized;

class BaseTemplate : Settings
{
	public static readonly string[] RepeatedNames = new string[]{
		"LShots", "EShots", "LPhotos", "EPhotos", "LFilms", "LActors", "LOthers",
		"LComposer", "LScenario", "LDirector", "LProducer", "LOperator",
		"ISNames", "ISPaths", "ISNexts", "LVNames", "LVSpans", "LVPaths", "LVItems"
	};
	public bool ShowBoolean = true,		// show values as text
				NameBoolean;			// with name if show as text
	public bool RemoveEmpty = true,		// IS empty values with '' and remove lines with empty values
				TrimAnyLine = true;		// lines with any text trim when RemoveEmpty
	public string BooleanName, BooleanShow, BooleanHide,	// both names in boolean as text
				  WrittenBase,		// template section
				  NamePrefix, NameSuffix, ValuePrefix, ValueSuffix;
	/// <summary>
	/// Holds one value for each entry of RepeatedNames, in the same order.
	/// </summary>
	public string[] RepeatedValues = new string[19];

	public BaseTemplate(string path) : base(path, "Template") {
		GetOptions("Options");
		StringCollection strings = GetPairs("Options");
		// A missing key leaves whatever GetString returns for it in that slot.
		for (int d = 0; d < RepeatedNames.Length; d++)
			RepeatedValues[d] = GetString(strings, RepeatedNames[d]);
	}

	public string GetFullName( string name, bool forValue ) {
		return ( forValue ? ValuePrefix : NamePrefix ) + name + ( forValue ? ValueSuffix : NameSuffix );
	}

	public string GetWriteName(string itemsName, string name) {
		string test = GetString(GetPairs(WrittenBase), name);
		// Looks in the WrittenBase section first, then falls back to the section named from
		// WrittenBase and itemsName when that value is empty.
		return Common.IsEmpty(test) ? GetString(GetPairs(BaseStrings.WholeName(WrittenBase, itemsName)), name) : test;
	}
}
