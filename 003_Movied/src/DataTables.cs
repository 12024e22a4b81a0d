/*
 * Static helpers for reading, finding, comparing and writing DataRow values, and for copying
 * between DataItem objects and rows by matching field names. Reads go through GetItem, which
 * returns the cell of a live row or a fallback: the caller's empty value, or Common.GetEmptyData
 * for the column type. Lookups walk rows in order and compare names with TheSameName, whose mode
 * depends on prefixLength. ExcludeItemID is shared state that GetDataRows reads and then resets.
 * IsRowChanged and DeleteDataRow also report to Current.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections;
using System.Drawing;

//------------------------------------------------------------------------------
abstract class DataTables
{
	/// <summary>
	/// Zero selects the full comparison with AppSettings.StrictCompare; any other value compares
	/// only that many leading characters through Common.SamePrefix.
	/// </summary>
	protected static int prefixLength;

	/// <summary>
	/// Reset to 0 by every GetDataRows call, so it must be set just before the call it is meant
	/// for.
	/// </summary>
	public static int ExcludeItemID;

	public static int[] ToArrayIDs( ArrayList listIDs ) {
		// Every element must be a boxed int, or ToArray throws InvalidCastException.
		return (int[])listIDs.ToArray( typeof( int ) );
	}

	public static bool TheSameName( string source, string target ) {
		return prefixLength == 0 ?
			   Common.TheSameName( source, target, AppSettings.StrictCompare ) :
		       Common.SamePrefix( source, target, prefixLength )
		;
	}

	public static int IndexInTable( DataTable dataTable, string columnName ) {
		return dataTable.Columns.IndexOf( columnName );
	}

	public static int IndexInRow( DataRow dataRow, string columnName ) {
		// A null row gives -1, the same as a missing column.
		return dataRow == null ? -1 : IndexInTable( dataRow.Table, columnName );
	}

	public static DataColumn GetDataColumn( DataTable dataTable, int columnIndex ) {
		return dataTable.Columns[ columnIndex ];
	}

	public static Type GetItemType( DataTable dataTable, int columnIndex ) {
		return GetDataColumn( dataTable, columnIndex ).DataType;
	}

	public static bool HasStuff( DataRow dataRow, string fieldName ) {
		int index = IndexInRow( dataRow, fieldName );
		return index >= 0 && !dataRow.IsNull( index ) &&
			Common.NotEmpty( dataRow[ index ]			,
				GetItemType( dataRow.Table, index )
			)
		;
	}

	public static object GetItem( DataRow dataRow, string fieldName ) {
		return GetItem( dataRow, fieldName, null );
	}

	public static object GetItem( DataRow dataRow, int	fieldIndex ) {
		return GetItem( dataRow, fieldIndex, null );
	}

	public static object GetItem( DataRow dataRow, string fieldName, object empty ) { 
		return GetItem( dataRow, IndexInRow( dataRow, fieldName ), empty );
	}

	public static object GetItem( DataRow dataRow, int	fieldIndex, object empty ) {
		// A live row with a found, non-null cell gives the cell. Otherwise a given empty value is
		// returned. With no empty value, a null row or missing column gives null, and anything
		// else gives Common.GetEmptyData for the column type.
		return IsRowCorrect( dataRow ) && fieldIndex >= 0 && 
			!dataRow.IsNull( fieldIndex ) ? dataRow[ fieldIndex ] :
			empty == null ? dataRow == null || fieldIndex < 0 ? null :
				Common.GetEmptyData( GetItemType( dataRow.Table, fieldIndex ) ) :
			empty
		;
	}

	public static int GetItemID( DataRow dataRow ) {
		return GetInt32( dataRow, 0 );
	}

	public static int GetInt32( DataRow dataRow, int fieldIndex ) {
		// The result is unboxed as int, so the column must hold Int32 values; null, missing or
		// deleted cases give 0.
		return (int)GetItem( dataRow, fieldIndex, 0 );
	}

	public static int GetInt32( DataRow dataRow, string fieldName ) { 
		return (int)GetItem( dataRow, fieldName, 0 );
	}

	public static string GetString( DataRow dataRow	, int		fieldIndex ) {
		return (string)GetItem( dataRow, fieldIndex );
	}

	public static string GetString( DataRow dataRow	, string	fieldName ) {
		return (string)GetItem( dataRow, fieldName );
	}

	public static DateTime GetDateTime( DataRow dataRow, int	fieldIndex ) {
		return (DateTime)GetItem( dataRow, fieldIndex, DateTime.MinValue );
	}

	public static DateTime GetDateTime( DataRow dataRow, string fieldName ) {
		return (DateTime)GetItem( dataRow, fieldName, DateTime.MinValue );
	}

	public static IEnumerator GetEnumerator( DataTable dataTable ) {
		return dataTable.Rows.GetEnumerator();
	}

	public static DataRow GetDataRow( DataTable dataTable, int itemID ) {
		DataRow dataRow			= null;
		// ID 0 is never searched for, matching the 0 that GetItemID gives for a missing row.
		if( itemID != 0 ) {
			IEnumerator rows	= GetEnumerator( dataTable );
			while( rows.MoveNext() ) {
				DataRow row		= (DataRow)rows.Current;

				if( GetItemID( row ) == itemID ) {
					dataRow		= row;
					break;
				}
			}
			Common.Dispose		( rows );
		}
		return				dataRow;
	}

	public static DataRow GetDataRow( DataTable dataTable, int fieldIndex,
		string item
	) {
		DataRow dataRow			= null;
		if( !Common.IsEmpty( item ) ) {
			IEnumerator rows	= GetEnumerator( dataTable );
			while( rows.MoveNext() ) {
				DataRow row		= (DataRow)rows.Current;

				// Returns the first matching row, or null when none matches or the name is empty.
				if( TheSameName( GetString( row, fieldIndex ), item ) ) {
					dataRow		= row;
					break;
				}
			}
			Common.Dispose		( rows );
		}
		return				dataRow;
	}

	public static ArrayList GetDataRows( DataTable dataTable, int fieldIndex,
		object item, bool rows
		//------------------------------------------- false means returning IDs
	) {
		// An int item is matched as an int against the column, and any other item is cast to
		// string, so other types throw InvalidCastException.
		bool theID				= item is int;
		int		theInt			= theID ? (int)item : 0;
		string	theStr			= theID ? null : (string)item;

		ArrayList arrayList		= new ArrayList();
		if( ( theID && theInt != 0 ) || ( !theID && !Common.IsEmpty( theStr ) ) ) {
			IEnumerator enumerator = GetEnumerator( dataTable );
			while( enumerator.MoveNext() ) {
				DataRow dataRow	= (DataRow)enumerator.Current;

				if( theID ? GetInt32( dataRow, fieldIndex ) == theInt :
					TheSameName( GetString( dataRow, fieldIndex ), theStr ) ) {
					// With rows true the rows are collected; otherwise their first-column IDs are.
					// With ExcludeItemID 5 and matches 3, 5 and 8, the result is [3, 8].
					if( rows ) arrayList.Add( dataRow );
					else {
						int itemID		= GetItemID( dataRow );
						if( itemID != ExcludeItemID ) arrayList.Add( itemID );
					}
				}
			}
			Common.Dispose( enumerator );
		}
		// Reset even when no search ran.
		ExcludeItemID			= 0;
		return					arrayList;
	}

	public static string GetTableName( DataRow dataRow ) {
		return dataRow.Table.TableName;
	}

	public static bool IsRowCorrect( DataRow dataRow ) {
		// Detached and Deleted rows fail; Added, Modified and Unchanged rows pass.
		return dataRow != null && (
			dataRow.RowState & (DataRowState.Detached | DataRowState.Deleted)
		) == 0;
	}

	/// <summary>
	/// Returns -1 for a row that is not live, 0 if unchanged, and 4 if added. It returns 2 when
	/// Current has no callback for the table and the table is not DBInfo. Otherwise it returns a
	/// mask: 1 for changed columns with an empty Caption, 2 for captioned ones.
	/// </summary>
	public static int IsRowChanged( DataRow dataRow ) {
		if( !IsRowCorrect( dataRow ) ) return -1;

		if( dataRow.RowState == DataRowState.Unchanged ) return 0;
		if( ( dataRow.RowState & DataRowState.Added	) != 0 ) return 4;

		string tableName		= GetTableName( dataRow );
		//------------------------------------------------ add-only table cannot
		if( !Current.HasCallback( tableName, true ) && tableName != "DBInfo"
		) {	return 2;
		}

		DataColumn dataColumn;

		//---------------------------------------- check for other changed columns
		IEnumerator columns		= dataRow.Table.Columns.GetEnumerator();
		int hasVals				= 0;
		while( columns.MoveNext() ) {
			dataColumn			= (DataColumn)columns.Current;
			// Original values exist here because Added rows returned earlier.
			if
			(	!Common.TheSame
				(
					dataRow[ dataColumn, DataRowVersion.Current ]
				,	dataRow[ dataColumn, DataRowVersion.Original ]
				)
			) {	hasVals		|= Common.IsEmpty( dataColumn.Caption ) ? 1 : 2;
			}
		}

		//---------------------------------------- delete system changes
		if( hasVals <= 1 ) dataRow.AcceptChanges();

		return hasVals;
	}

	public static void DeleteDataRow( DataRow dataRow ) {
		if( IsRowCorrect( dataRow ) ) {
			string tableName				= GetTableName( dataRow );
			// The key is read before Delete because a deleted row's current values can no longer
			// be read.
			object itemID					= dataRow[ 0 ];
			dataRow.Delete();
			Current.SetValue( "DeleteItem", tableName, itemID );
		}
	}

	public static int RowsCount( DataTable dataTable ) {
		// -1 for a null table tells it apart from an empty one.
		return dataTable == null ? -1 : dataTable.Rows.Count;
	}

	public static void RejectChanges( DataTable dataTable ) {
		DataRowCollection rows		= dataTable.Rows;
		// Rejecting an added row removes it, so the rows are walked from the last.
		for( int index = rows.Count; index-- > 0; ) rows[ index ].RejectChanges();
	}

	//---------------------------------------------------------------------------
	public static DataRow FillDataRow( DataItem dataItem, DataRow dataRow	) {
		DataItem_DataRow( dataItem, dataRow, false );
		return dataRow;
	}

	public static DataItem FromDataRow( DataItem dataItem, DataRow dataRow	) {
		DataItem_DataRow( dataItem, dataRow, true );
		return dataItem;
	}

	/// <summary>
	/// With item true the row is copied into the item, otherwise the item into the row. Only fields
	/// named like a column are copied, never Image or byte[] fields, and DataRow is set first.
	/// </summary>
	static void DataItem_DataRow(
		DataItem	dataItem,
		DataRow		dataRow	,
		bool		item
	) {
		if( dataItem != null && dataRow != null ) {
			dataItem.DataRow		= dataRow;
			IEnumerator iter		= Reflected.GetFields( dataItem );
			while( iter.MoveNext() ) {
				FieldInfo fieldInfo	= (FieldInfo)iter.Current;
				Type type			= fieldInfo.FieldType;
				string fieldName	= fieldInfo.Name;

				if( type != typeof( Image ) && type != typeof( byte[] ) &&
					IndexInRow( dataRow, fieldName ) >= 0
				) {
					if( item )
						 Reflected.SetField (
							dataItem	, fieldInfo, GetItem( dataRow, fieldName )
						);
					else SetDataItem (
							dataRow,
							fieldName, Reflected.GetField( dataItem, fieldInfo )
						);
				}
			}
		}
	}

	public static void SetDataItem( DataRow dataRow, string	fieldName,
		object	dataValue
	) {
		DataColumn dataColumn			= dataRow.Table.Columns[ fieldName ];
		// Columns[name] is null for a missing name; null values are not written, and
		// auto-increment keys are never overwritten.
		if( dataColumn != null && dataValue != null && !dataColumn.AutoIncrement
		) {
			dataRow[ dataColumn ]		= dataValue;
		}
	}

	public static void SetDataItem( DataRow dataRow, string fieldName,
		string data
	) {
		// The text is converted to the column's type with Converters.ConvertFrom, and only live
		// rows are written.
		int index						= IndexInRow( dataRow, fieldName );
		if( index >= 0 && IsRowCorrect( dataRow ) ) {
			SetDataItem(
				dataRow, fieldName, Converters.ConvertFrom(
					GetItemType( dataRow.Table, index ), data
				)
			);
		}
	}

	public static string GetFullName( string firstName, string lastName ) {
		return Common.Spaced( Common.Trim( firstName ), Common.Trim( lastName ) );
	}
}
