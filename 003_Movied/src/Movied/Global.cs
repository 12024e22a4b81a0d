
	/// <summary>
	/// A name-to-string callback, and screen positions numbered like a numeric keypad.
	/// </summary>
	public delegate string LocalCallback(string name);

	public enum ScreenPosition
	{
		Top = 8, Left = 4, Right = 6, Bottom = 2,
		LeftTop = 7, RightTop = 9,
		LeftBottom = 1, RightBottom = 3,

		Center = 5
	}
