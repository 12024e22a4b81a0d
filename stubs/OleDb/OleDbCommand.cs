// Stand-in for System.Data.OleDb.OleDbCommand over Mono.Data.Sqlite (see OleDbConnection.cs).
// Jet's @@IDENTITY, the key made by the last insert on the connection, is SQLite's last_insert_rowid().
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbCommand
	{
		internal readonly SqliteCommand command = new SqliteCommand();
		OleDbConnection connection;

		public string CommandText { get; set; }

		public OleDbConnection Connection {
			get { return connection; }
			set { connection = value; }
		}

		internal SqliteCommand Prepared() {
			command.CommandText	= CommandText.Replace( "@@IDENTITY", "last_insert_rowid()" );
			command.Connection	= connection.connection;
			return command;
		}

		public object ExecuteScalar() { return Prepared().ExecuteScalar(); }

		public int ExecuteNonQuery() { return Prepared().ExecuteNonQuery(); }
	}
}
