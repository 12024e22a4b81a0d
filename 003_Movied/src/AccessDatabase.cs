/*
 * Wraps one OleDb connection to a data file, plus a DataSet whose tables are read from and saved
 * back to that file. Open formats the path and a second string from Program.GetItem into a
 * connection string. It either keeps the connection for later use or only test-opens a throwaway
 * one. Create writes an empty file and runs a script through the same kind of connection. Reads
 * and saves build a fresh command and adapter per call on the shared connection, opening it first
 * if needed. UpdateTable hooks RowUpdated so inserted rows get their stored key, and records save
 * times in lastUpdates, which GetLastUpdate and CreateDate read back.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Collections;
using System.Data.OleDb;
using System.Collections.Specialized;

//------------------------------------------------------------------------------
class AccessDatabase
{
	/// <summary>
	/// The one connection behind every command from GetDbCommand; it stays open between calls once
	/// OpenConnection has opened it.
	/// </summary>
	OleDbConnection	connection	= new OleDbConnection();

	/// <summary>
	/// Set only after a real Open succeeds, so a failed Open keeps the earlier path; CreateDate
	/// reads this file's creation time.
	/// </summary>
	string dataPath;

	/// <summary>
	/// Must be assigned before FillSchema, ReadTable or UpdateTable, which all fill or save through
	/// it.
	/// </summary>
	public DataSet dataSet;
	public bool NotifyCurrent;
	public DateTime lastUpdate;
	/// <summary>
	/// Table name to the time of its last save that stored rows in this session.
	/// </summary>
	public ListDictionary lastUpdates	= new ListDictionary();
	public NamedCallback ShowUpdated;

	//---------------------------------------------------------------------------
	public bool Open( string path, bool real ) {
		if( Common.IsEmpty( path				) ) return false;

		try {
			string cs = string.Format(
				Program.GetItem( 
					"ЇЌђ‰–›љЌВІ–њЌђЊђ™‹Сµљ‹С°іє»ЅСЛСПД»ћ‹ћЯ¬ђЉЌњљВ„П‚Дµљ‹Я°іє»ЅЕ»ћ‹ћќћЊљЯЇћЊЊ€ђЌ›В„О‚Д"
				), path, Program.GetItem("’ђ‰–љ›С‘љ‡‹Њ‹љЏ")
			);

			if( real ) {
				// The connection is closed first because OleDbConnection refuses a new
				// ConnectionString while open.
				CloseConnection();
				connection.ConnectionString = cs;
				OpenConnection();
				dataPath = path;
			} else {
				OleDbConnection connect = new OleDbConnection( cs );
				connect.Open	();
				connect.Close	();
			}
			return true;
		} catch { }
		return false;
	}

	/// <summary>
	/// Makes a new, empty data file at path with the tables of Movied.sql, which lies beside the
	/// program. False if the file cannot be made.
	/// </summary>
	public static bool Create( string path ) {
		try {
			// Any existing file at path is replaced by zero bytes before it is opened.
			File.WriteAllBytes( path, new byte[0] );
			AccessDatabase database = new AccessDatabase();
			if( database.Open( path, true ) ) {
				// The whole of Movied.sql, read from the program assembly's folder, is sent as a
				// single command.
				database.GetDbCommand( File.ReadAllText( Path.Combine( Path.GetDirectoryName(
					typeof( AccessDatabase ).Assembly.Location ), "Movied.sql" ) ) ).ExecuteNonQuery();
				database.CloseConnection();
				return true;
			}
		} catch { }
		return false;
	}

	//---------------------------------------------------------------------------
	public void OpenConnection() {
		// State is a flag set, so only the Open bit is tested and repeated calls do nothing.
		if( (connection.State & ConnectionState.Open) == 0 ) connection.Open();
	}

	public void CloseConnection() {
		if( (connection.State & ConnectionState.Open) != 0 ) connection.Close();
	}

	//---------------------------------------------------------------------------
	public OleDbCommand GetDbCommand( string commandText ) {
		// The command is not executed here; callers open the connection first, as ExecuteScalar,
		// ReadTable and UpdateTable do.
		OleDbCommand cmd		= new OleDbCommand();
		cmd.CommandText			= commandText;
		cmd.Connection			= connection;
		return cmd;
	}

	public OleDbCommand GetTableCommand( string tableName ) {
		return GetDbCommand( SqlStrings.SelectFromTable( tableName ) );
	}

	public object ExecuteScalar( string commandText ) {
		return ExecuteScalar( GetDbCommand( commandText ) );
	}

	public object ExecuteScalar( OleDbCommand dbCommand ) {
		OpenConnection();
		return dbCommand.ExecuteScalar();
	}

	public OleDbDataAdapter GetTableAdapter( string tableName ) {
		return GetDataAdapter( GetTableCommand( tableName ) );
	}

	public OleDbDataAdapter GetDataAdapter( string selectString ) {
		return GetDataAdapter( GetDbCommand( selectString ) );
	}

	public OleDbDataAdapter GetDataAdapter( OleDbCommand selectCommand ) {
		return new OleDbDataAdapter( selectCommand );
	}

	/// <summary>
	/// Resets each DataSet table and reloads its schema from the file; an error on one table is
	/// swallowed so the others still get theirs.
	/// </summary>
	public void FillSchema() {
		OpenConnection();
		IEnumerator tables = dataSet.Tables.GetEnumerator();
		while( tables.MoveNext() ) {
			DataTable dt = (DataTable)tables.Current;
			try {
				dt.Reset();
				GetTableAdapter( dt.TableName ).FillSchema( dt, SchemaType.Source );
				DataColumn column = DataTables.GetDataColumn( dt, 0 );
				if( column.AutoIncrement ) {
					// Rows added locally get keys -1, -2, -3 and so on until RowUpdated writes the
					// stored key back; ReadOnly is cleared so it may.
					column.AutoIncrementSeed	= -1;
					column.AutoIncrementStep	= -1;
					column.ReadOnly	= false;
				}
			} catch { }
		}
	}

	public int ReadTable( string tableName ) {
		OpenConnection();

		try {
			// Returns the row count Fill reports, or 0 on any error, so 0 does not tell an error
			// from an empty table.
			return GetTableAdapter( tableName ).Fill( dataSet, tableName );
		} catch { }
		return 0;
	}

	public int ReadTable( string tableName, string[] columns ) {
		OpenConnection();

		try {
			return GetDataAdapter(
				SqlStrings.SelectFromTable( tableName, columns )
			).Fill( dataSet, tableName );
		} catch { }
		return 0;
	}

	public int UpdateTable( string tableName ) {
		return UpdateTable(
			tableName, GetTableAdapter( tableName ), null
		);
	}

	public int UpdateTable( string tableName, string selectString ) {
		return UpdateTable( 
			tableName, GetDataAdapter( selectString ), null
		);
	}

	//---------------------------------------------------------------------------
	public int UpdateTable(
		string				tableName , 
		OleDbDataAdapter	data		, 
		OleDbCommandBuilder	used
	) {
		// A null builder means this call owns it: it builds one, hooks RowUpdated and opens the
		// connection; a non-null one marks the single retry below.
		bool dispose;
		if( dispose = (used == null) ) {
			used				= new OleDbCommandBuilder( data );
			data.RowUpdated    += new OleDbRowUpdatedEventHandler( RowUpdated );
			// Brackets quote table and column names in the generated statements.
			used.QuotePrefix	= "[";
			used.QuoteSuffix	= "]";
			OpenConnection();
		}

		int result;
		try {
			result			= data.Update( dataSet, tableName );
		} catch {
			//---------------------------------------------------- failed update
			if( dispose ) {
				// The first failure waits 200 ms and retries once with the same adapter and
				// builder. The retry does its own AcceptChanges and bookkeeping, while this call
				// still returns 0.
				Thread.Sleep( 200 );
				UpdateTable( tableName, data, used );
			}
			result			= 0;
		}

		// Pending changes are accepted only after a save that stored rows, so a failed save
		// leaves them in the DataSet as edits.
		if( result != 0 ) dataSet.Tables[ tableName ].AcceptChanges();

		used.Dispose	();
		data.Dispose	();

		// DBInfo saves are neither recorded nor announced.
		if( result != 0 && tableName != "DBInfo" ) {
			lastUpdates[ tableName ] = lastUpdate = DateTime.Now;
			Common.Callback( ShowUpdated, tableName );
		}
		return			result;
	}

	//---------------------------------------------------------------------------
	void RowUpdated( object sender, OleDbRowUpdatedEventArgs ea ) {
		DataRow		dataRow		= ea.Row;
		DataTable	dataTable	= dataRow.Table;
		StatementType type		= ea.StatementType;

		bool isInserted			= type == StatementType.Insert;
		bool autoIncrErrored	= DataTables.GetDataColumn(
			dataTable, 0
		).AutoIncrement;

		if( isInserted && ea.Status == UpdateStatus.Continue ) {
			//------------------------------------------------ back linking keys
			if( autoIncrErrored ) {
				int autoIncr;
				// On the same connection @@IDENTITY gives the key the insert just made: a row
				// saved with key -1 that the file stores as 57 gets 57 written into its first
				// column.
				object scalar = ExecuteScalar(
					SqlStrings.GetString( "SELECT", "@@IDENTITY" )
				);
				// If the value is null or not an integer, the local key stays.
				if( scalar != null && int.TryParse(
					scalar.ToString(), out autoIncr )
				) {
					dataRow[0]	= autoIncr;
				}
			}
		}

		// Only inserts and updates of tables whose first column auto-increments are passed to
		// Current, never deletes.
		if( NotifyCurrent && autoIncrErrored ) {
			if( isInserted || type == StatementType.Update ) {
				Current.SetValue( 
					dataTable.TableName,
					DataTables.GetItemID( dataRow )
				);
			}
		}
	}

	public DateTime CreateDate {
		//------------------------------------------------------------ read-only
		get {
			return Common.MinDate (
				GetLastUpdate( "DBInfo" ),
				File.GetCreationTime( dataPath )
			);
		}
	}

	public DateTime GetLastUpdate( string tableName ) {
		object val = Common.GetItem( lastUpdates, tableName );
		// MinValue for tables not saved in this session.
		if( val == null ) return DateTime.MinValue;
		return (DateTime)val;
	}
}
