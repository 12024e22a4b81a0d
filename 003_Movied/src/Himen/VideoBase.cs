/*
 * Shared declarations: an interface exposing a Color property, callback delegate types that take
 * names, entries or senders, the comparison operators a filter can use, and two kinds of film
 * title choice.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

#endregion


    #region Color Interface

    public interface IColor
    {
        System.Drawing.Color Color { get; set; }
    }

    #endregion


    #region History Callback

    public delegate void NamedCallback(string name);

    public delegate void EventCallback();

    public delegate void StateCallback(System.Object send);

    public delegate void EntryCallback(int entry);

    public delegate bool ProveCallback(System.Object send);

    public delegate string ValueCallback(System.Object send);

    public delegate object ResetCallback(System.Object send);

    public delegate string NamesCallback(string name);

    public delegate bool ApplyCallback(object send, string text);

    /// <summary>
    /// Takes a target folder, an image name, the image bytes and an overwrite flag, and returns a
    /// string.
    /// </summary>
    internal delegate string SaveAsImage
    (string folder, string imageName, byte[] bytes, bool overwrite);

    #endregion


    #region Main Database

    internal enum ForFilter
    {
        FA_LT,      // less than
        FA_GT,      // greater than
        FA_LE,      // less than or with
        FA_GE,      // greater than or with
        FA_NE,      // not equal with
        FA_EQ,      // equal with
        FA_SW,      // start with
        FA_HI,      // contains
        FA_EW       // end with
    }


    /// <summary>
    /// VideoFilm and FilmTitle are separate selectors. VideoFilm adds Title and Other to the three
    /// named titles, while FilmTitle adds Research instead.
    /// </summary>
    internal enum VideoFilm { Title, Other, Local, Original, Alternative }

    #endregion


    #region Film Title

    internal enum FilmTitle { Local, Original, Alternative, Research }

    #endregion
