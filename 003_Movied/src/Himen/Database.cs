#region Using directives

using System.Data;

#endregion


namespace Himen
{
    #region Data Page

    internal delegate void ForDataPage(DataPage dataPage);

    internal delegate void ForSaveData(DataTable dataTable);

    #endregion
}
