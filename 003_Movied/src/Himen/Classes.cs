#region Using directives

using System.Windows.Forms;

#endregion


    #region MoveKey Enumerator

    // keys placed as on the numeric keypad
    public enum MoveKeys
    {
        /// <summary>
        /// Values follow the numeric keypad digits 1–9. The value 5 is unused, so Right is set to
        /// 6.
        /// </summary>
        End = 1, Down, PageDown,
        Left, Right = 6,
        Home, Up, PageUp,
        Next = PageDown, Prior = PageUp
    }

    #endregion


    #region OnScreen Enumerator

    // places placed as on the numeric keypad
    public enum OnScreen
    {
        /// <summary>
        /// Values follow keypad positions, with 7–9 as the top row and 1–3 as the bottom row.
        /// </summary>
        LeftTop = 7, Top, RightTop,
        Left = 4, Center, Right,
        LeftBottom = 1, Bottom, RightBottom
    }

    #endregion


    #region StartInfo Enumerator

    internal enum StartInfo { Auto, Plain, Viewer, Editor }

    #endregion
