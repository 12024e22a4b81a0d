/*
 * Callback types taking a DataPage, or a DataTable to save.
 */
#region Using directives

using System.Data;

#endregion


    #region Data Page

    internal delegate void ForDataPage(DataPage dataPage);

    internal delegate void ForSaveData(DataTable dataTable);

    #endregion
