// Stand-in for System.Data.OleDb.OleDbDataAdapter, OleDbCommandBuilder and the RowUpdated event
// over Mono.Data.Sqlite (see OleDbConnection.cs). The column types come from the declared types in
// Movied.sql, except the INTEGER PRIMARY KEY keys, which SQLite gives as Int64: they become Int32.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public delegate void OleDbRowUpdatedEventHandler( object sender, OleDbRowUpdatedEventArgs e );

	public class OleDbRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public OleDbRowUpdatedEventArgs( RowUpdatedEventArgs e )
			: base( e.Row, e.Command, e.StatementType, e.TableMapping ) {
			Status = e.Status;
		}
	}

	public class OleDbDataAdapter : IDisposable
	{
		internal readonly SqliteDataAdapter adapter;

		public event OleDbRowUpdatedEventHandler RowUpdated;

		public OleDbDataAdapter( OleDbCommand selectCommand ) {
			adapter = new SqliteDataAdapter( selectCommand.Prepared() );
			adapter.RowUpdated += delegate( object sender, RowUpdatedEventArgs e ) {
				if( RowUpdated == null ) return;
				OleDbRowUpdatedEventArgs ea = new OleDbRowUpdatedEventArgs( e );
				RowUpdated( this, ea );
				e.Status = ea.Status;
			};
		}

		public int Fill( DataSet dataSet, string srcTable ) { return adapter.Fill( dataSet, srcTable ); }

		public DataTable FillSchema( DataTable dataTable, SchemaType schemaType ) {
			adapter.FillSchema( dataTable, schemaType );
			foreach( DataColumn column in dataTable.Columns ) {
				if( column.DataType == typeof( long ) ) column.DataType = typeof( int );
			}
			return dataTable;
		}

		public int Update( DataSet dataSet, string srcTable ) { return adapter.Update( dataSet, srcTable ); }

		public void Dispose() { adapter.Dispose(); }
	}

	public class OleDbCommandBuilder : IDisposable
	{
		readonly SqliteCommandBuilder builder;

		public OleDbCommandBuilder( OleDbDataAdapter adapter ) {
			builder = new SqliteCommandBuilder( adapter.adapter );
			// Jet's builder leaves OLE object and memo columns out of the WHERE of an update, and
			// the image tables are read without their bytes: here the key alone finds the row.
			builder.ConflictOption = ConflictOption.OverwriteChanges;
		}

		public string QuotePrefix { set { builder.QuotePrefix = value; } }

		public string QuoteSuffix { set { builder.QuoteSuffix = value; } }

		public void Dispose() { builder.Dispose(); }
	}
}
