// Stand-in for System.Data.OleDb and the Jet (Access) provider, which do not exist here. It hands the add-in's SQL on,
// as written, to SQLite through Mono.Data.Sqlite, in the file that the connection string's Data Source names (a
// backslash read as the path separator). Compiled into the add-in: in an assembly of its own it would clash with
// System.Data's types of the same names.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public delegate void OleDbInfoMessageEventHandler(object sender, OleDbInfoMessageEventArgs e);

	public class OleDbInfoMessageEventArgs : EventArgs { }

	public class OleDbConnection
	{
		internal SqliteConnection connection;

		//SQLite sends no informational messages
		public event OleDbInfoMessageEventHandler InfoMessage { add { } remove { } }

		public OleDbConnection(string connectionString)
		{
			// Keys match only in exactly this case and spacing, unlike OLE DB's. Every other key,
			// the provider too, is ignored. With no Data Source, Open throws
			// NullReferenceException.
			foreach (string part in connectionString.Split(';'))
				if (part.StartsWith("Data Source=")) connection = new SqliteConnection("Data Source=" + part.Substring(12).Replace('\\', '/'));
		}

		public ConnectionState State { get { return connection.State; } }
		public void Open() { connection.Open(); }
		public void Close() { connection.Close(); }
	}

	public class OleDbCommand
	{
		public string CommandText { get; set; }
		public OleDbConnection Connection { get; set; }

		public OleDbCommand(string cmdText, OleDbConnection connection)
		{
			CommandText = cmdText;
			Connection = connection;
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand command = new SqliteCommand(CommandText, Connection.connection)) return command.ExecuteNonQuery();
		}

		public OleDbDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }

		public OleDbDataReader ExecuteReader(CommandBehavior behavior)
		{
			//SQLite gives a statement the columns of the schema it last read, which another user may have altered since:
			//a query of the schema reads it again, so that the columns are the database's own, as Jet's are
			using (SqliteCommand schema = new SqliteCommand("SELECT count(*) FROM sqlite_master", Connection.connection)) schema.ExecuteScalar();
			SqliteCommand command = new SqliteCommand(CommandText, Connection.connection);
			return new OleDbDataReader(command, command.ExecuteReader(behavior));
		}
	}

	public class OleDbDataReader
	{
		private SqliteCommand command;
		private SqliteDataReader reader;

		internal OleDbDataReader(SqliteCommand command, SqliteDataReader reader)
		{
			this.command = command;
			this.reader = reader;
		}

		public bool Read() { return reader.Read(); }
		public object this[string name] { get { return reader[name]; } }
		public int FieldCount { get { return reader.FieldCount; } }
		public string GetName(int i) { return reader.GetName(i); }
		public bool IsClosed { get { return reader.IsClosed; } }
		//its statement goes with it, as the connection's file is released on Close only when no statement is left
		public void Close()
		{
			reader.Close();
			command.Dispose();
		}
	}
}
