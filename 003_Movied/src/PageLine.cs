using System.Drawing.Drawing2D;
using System.Windows.Forms;


/**
 * Line of letter buttons for the alphabetic page groups
 */

internal class PageLine: CheckLine
{
	/**
	 * Constructor
	 */
	public PageLine()
	{
		// Letter pages show up to 30 letters before splitting main and other letters.
		maxInSet = 30;
		lettersBox = true;
		plusChecks = true;

		if (Program.LargeFonts)
		{
			// Width range for large fonts.
			minWidth = 14;
			maxWidth = 21;
		}
		else
		{
			minWidth = 12;
			maxWidth = 19;
		}
		// Gives letter lines their "other letters" toggle and its tooltip key.
		otherName = "OtherChecks";

	}
}
