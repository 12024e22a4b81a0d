/*
 * Base for dialogs that edit one DataRow of the table named in tableName. Assigning DataRow sets
 * NewItem when the row is null, and ShowForItem takes the row from a DataItem before running
 * RequestValues. Subclasses call SetDataRow before writing fields and UpdateTable after.
 * UpdateTable either saves the table of an existing row or adds the new row and records its
 * ItemID.
 */
using System;
using System.Data;
using System.Windows.Forms;

abstract class SetDataForm: SetItemForm
{
    internal int ItemID;
    protected DataRow dataRow;
    internal DataItem dataItem;
    protected string tableName;

    public DataRow DataRow
    { get { return dataRow; } set { NewItem = (dataRow = value) == null; } }

    public bool ShowForItem(DataItem dataItem)
    {
        this.dataItem = dataItem; DataRow = dataItem.DataRow;

        return RequestValues();
    }

    protected SetDataForm(string name): base(name) {}

    protected DataRow SetDataRow()
    {
        // For an existing row the ID is read from it. For a new one a fresh row of tableName is
        // built with NewRow, which does not add it to the table, so UpdateTable must follow.
        if (!NewItem) ItemID = DataTables.GetItemID(dataRow);
        else dataRow = LayoutForm.database.GetDataTable(tableName).NewRow();
        return dataRow;
    }

    protected void UpdateTable()
    {
        string tableName = this.tableName; VideoDatabase db = Database.VDatabase;
        // Existing rows are saved by updating the whole table. New rows go through UpdateDataRow,
        // whose result becomes ItemID for callers such as SetInfoForm.
        if (!NewItem) { db.UpdateTable(tableName); return; }
        ItemID = db.UpdateDataRow(tableName, dataRow);
    }

    public override void ApplyLanguage()
    {
        // The caption is taken from the DataItem, so ShowForItem must have set it before the
        // language is applied.
        Strings.SetCaption(this, dataItem); base.ApplyLanguage();
    }

    protected int GetInt32(string fieldName)
    { return DataTables.GetInt32(dataRow, fieldName); }

    protected string GetString(string fieldName)
    { return DataTables.GetString(dataRow, fieldName); }

    protected string GetString(int fieldIndex)
    { return DataTables.GetString(dataRow, fieldIndex); }

    protected DateTime GetDateTime(string fieldName)
    { return DataTables.GetDateTime(dataRow, fieldName); }
}
