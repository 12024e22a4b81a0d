/**
 * View features: radio boxes for categories navigation
 */

internal class ViewLine: CheckLine
{
	/**
	 * Constructor
	*/
	public ViewLine()
	{
		// Only two views fit in one set; more bring up the "other" toggle.
		maxInSet = 2;
		// No maxWidth, so views stretch to fill the line.
		minWidth = 50;
	}
}
