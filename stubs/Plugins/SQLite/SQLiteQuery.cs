// Stand-in for the SQLite plug-in's prepared statement (SQLiteQuery): positional binds, row stepping and column reads by name.
using System.Text;
using Microsoft.Data.Sqlite;

public class SQLiteQuery
{
	readonly SqliteCommand command;
	SqliteDataReader reader;

	public SQLiteQuery(SQLiteDB db, string query)
	{
		command = db.connection.CreateCommand();
		command.CommandText = Number(query);
	}

	// Numbers each "?" outside quotes (?1, ?2, ...) so that the binds can be matched to them by name.
	static string Number(string sql)
	{
		StringBuilder sb = new StringBuilder();
		char quote = '\0';
		int n = 0;
		foreach (char c in sql)
		{
			sb.Append(c);
			if (quote != '\0')
			{
				if (c == quote) quote = '\0';
			}
			else if (c == '\'' || c == '"') quote = c;
			else if (c == '?') sb.Append(++n);
		}
		return sb.ToString();
	}

	// Each Bind fills the next "?" in order, starting again at the first after Reset.
	public void Bind(string value)
	{
		Add(value);
	}

	public void Bind(int value)
	{
		Add(value);
	}

	void Add(object value)
	{
		command.Parameters.Add(new SqliteParameter("?" + (command.Parameters.Count + 1), value));
	}

	// Runs the statement on the first call; each call moves to the next row and says whether there is one.
	public bool Step()
	{
		if (reader == null)
		{
			reader = command.ExecuteReader();
		}
		return reader.Read();
	}

	public int GetInteger(string column)
	{
		return reader.GetInt32(reader.GetOrdinal(column));
	}

	public string GetString(string column)
	{
		return reader.GetString(reader.GetOrdinal(column));
	}

	public bool IsNULL(string column)
	{
		return reader.IsDBNull(reader.GetOrdinal(column));
	}

	public void Reset()
	{
		if (reader != null)
		{
			reader.Dispose();
			reader = null;
		}
		command.Parameters.Clear();
	}
}
