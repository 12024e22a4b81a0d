// Stand-in for System.Data.OleDb.OleDbConnection (the Access/Jet provider, which Mono does not have):
// the members that AccessDatabase calls, over Mono.Data.Sqlite. Of the connection string that the
// program builds, only the Data Source pair (the data file's path) is used; the file must exist.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal readonly SqliteConnection connection = new SqliteConnection();

		public OleDbConnection() { }

		public OleDbConnection( string connectionString ) { ConnectionString = connectionString; }

		public string ConnectionString { get; set; }

		public ConnectionState State { get { return connection.State; } }

		public void Open() {
			DbConnectionStringBuilder pairs = new DbConnectionStringBuilder();
			pairs.ConnectionString = ConnectionString;
			object path;
			pairs.TryGetValue( "Data Source", out path );
			connection.ConnectionString = "Data Source=" + path + ";FailIfMissing=True";
			connection.Open();
			// SQLite reads the file only when asked: a file that is not a database fails here.
			try {
				new SqliteCommand( "SELECT count(*) FROM sqlite_master", connection ).ExecuteScalar();
			} catch {
				connection.Close();
				throw;
			}
		}

		public void Close() { connection.Close(); }
	}
}
