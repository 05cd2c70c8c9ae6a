// Stand-in for the SQLite plug-in's database handle (SQLiteDB), handing on to Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

public class SQLiteDB
{
	internal SqliteConnection connection;

	public void Open(string path)
	{
		connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
		connection.Open();
	}

	public void Close()
	{
		connection.Dispose();
		connection = null;
	}

	public long LastInsertRowId()
	{
		using (SqliteCommand c = connection.CreateCommand())
		{
			c.CommandText = "SELECT last_insert_rowid()";
			return (long)c.ExecuteScalar();
		}
	}
}
