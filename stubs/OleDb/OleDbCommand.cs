// Stand-in for System.Data.OleDb.OleDbCommand over Mono.Data.Sqlite (see OleDbConnection.cs).
// Jet's @@IDENTITY, the key made by the last insert on the connection, is SQLite's last_insert_rowid().
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbCommand
	{
		readonly SqliteCommand command = new SqliteCommand();

		public string CommandText { get; set; }

		public OleDbConnection Connection { get; set; }

		internal SqliteCommand Prepared() {
			command.CommandText	= CommandText.Replace( "@@IDENTITY", "last_insert_rowid()" );
			command.Connection	= Connection.connection;
			return command;
		}

		public object ExecuteScalar() { return Prepared().ExecuteScalar(); }

		public int ExecuteNonQuery() { return Prepared().ExecuteNonQuery(); }
	}
}
