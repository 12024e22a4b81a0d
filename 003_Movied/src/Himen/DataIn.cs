/*
 * Names the three folders where data can be kept: parent, program, AppData.
 */
#region Using directives

using System.Windows.Forms;

#endregion


    #region Enumerator Data In Folder

    public enum DataIn { Parent, Program, AppData }

    #endregion
