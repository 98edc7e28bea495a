// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which no package registry serves:
// only the members Memo calls, handing on to Microsoft.Data.Sqlite. The database is an SQLite
// file at the connection string's Data Source; its password is kept in that file, in the table
// SqlCePassword, as plain text (SQL Server Compact encrypts the file; this stand-in does not).
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeException : Exception
	{
		public SqlCeException(string message, int nativeError) : base(message)
		{
			NativeError = nativeError;
		}

		public int NativeError { get; }
	}

	/// <summary>
	/// The stand-in has one file format, so nothing raises this exception.
	/// </summary>
	public class SqlCeInvalidDatabaseFormatException : SqlCeException
	{
		SqlCeInvalidDatabaseFormatException() : base(null, 0)
		{
		}
	}

	public class SqlCeConnection
	{
		internal SqliteConnection Sqlite;

		static SqlCeConnection()
		{
			SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
		}

		public SqlCeConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; set; }

		public ConnectionState State
		{
			get { return Sqlite == null ? ConnectionState.Closed : Sqlite.State; }
		}

		public void Open()
		{
			Sqlite = Open(ConnectionString);
		}

		public void Close()
		{
			Sqlite?.Dispose();
		}

		/// <summary>
		/// Opens the file named by "Data Source" or "DataSource" and checks "Password" against the
		/// one kept in it: native error 25028 when the file can't be opened, 25046 when the
		/// password is wrong. Other keys are ignored.
		/// </summary>
		internal static SqliteConnection Open(string connectionString)
		{
			DbConnectionStringBuilder keys = new DbConnectionStringBuilder { ConnectionString = connectionString };
			SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder
			{
				DataSource = Key(keys, "Data Source") ?? Key(keys, "DataSource") ?? string.Empty,
				Mode = SqliteOpenMode.ReadWrite
			}.ToString());
			object password;
			try
			{
				connection.Open();
				password = new SqliteCommand("SELECT Password FROM SqlCePassword", connection).ExecuteScalar();
			}
			catch (SqliteException e)
			{
				connection.Dispose();
				throw new SqlCeException(e.Message, 25028);
			}
			if ((string)password != (Key(keys, "Password") ?? string.Empty))
			{
				connection.Dispose();
				throw new SqlCeException("The password is wrong.", 25046);
			}
			return connection;
		}

		internal static string Key(DbConnectionStringBuilder keys, string key)
		{
			object value;
			return keys.TryGetValue(key, out value) ? (string)value : null;
		}
	}

	public class SqlCeEngine
	{
		string connectionString;

		public SqlCeEngine(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>
		/// Compacts the database in place, after checking its password as Open does. A destination
		/// with a Password gives the database that new password; its Data Source is not read, so
		/// the result always stays in place.
		/// </summary>
		public void Compact(string destination)
		{
			using (SqliteConnection connection = SqlCeConnection.Open(connectionString))
			{
				string password = destination == null ? null
					: SqlCeConnection.Key(new DbConnectionStringBuilder { ConnectionString = destination }, "Password");
				if (password != null)
				{
					SqliteCommand update = new SqliteCommand("UPDATE SqlCePassword SET Password = @Password", connection);
					update.Parameters.AddWithValue("@Password", password);
					update.ExecuteNonQuery();
				}
				new SqliteCommand("VACUUM", connection).ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The stand-in has one file format: there is nothing to convert.
		/// </summary>
		public void Upgrade()
		{
		}
	}

	public class SqlCeParameter
	{
		internal object Value;

		public SqlCeParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public SqlCeParameter(string parameterName, SqlDbType dbType)
		{
			ParameterName = parameterName;
		}

		public string ParameterName { get; set; }
	}

	public class SqlCeCommand
	{
		public SqlCeCommand()
		{
		}

		public SqlCeCommand(string commandText, SqlCeConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public SqlCeConnection Connection { get; set; }

		public string CommandText { get; set; }

		public List<SqlCeParameter> Parameters { get; } = new List<SqlCeParameter>();

		public int ExecuteNonQuery()
		{
			using (SqliteCommand command = ToSqlite())
				return command.ExecuteNonQuery();
		}

		/// <summary>
		/// The command in SQLite's form: SQL Server's concatenation of a string literal with +
		/// becomes ||, and CONVERT(int, x) becomes CAST(x AS INTEGER).
		/// </summary>
		internal SqliteCommand ToSqlite()
		{
			string sql = Regex.Replace(CommandText, @"'\s*\+|\+\s*'", m => m.Value.Replace("+", "||"));
			sql = Regex.Replace(sql, @"CONVERT\(\s*int\s*,\s*((?:[^()]|\([^()]*\))*)\)", "CAST($1 AS INTEGER)", RegexOptions.IgnoreCase);
			SqliteCommand command = new SqliteCommand(sql, Connection.Sqlite);
			foreach (SqlCeParameter parameter in Parameters)
				command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
			return command;
		}
	}

	public class SqlCeDataAdapter
	{
		SqlCeCommand selectCommand;

		public SqlCeDataAdapter(SqlCeCommand selectCommand)
		{
			this.selectCommand = selectCommand;
		}

		/// <summary>
		/// Adds the rows, and any column the table lacks, to the table passed.
		/// </summary>
		public void Fill(DataTable dataTable)
		{
			using (SqliteCommand command = selectCommand.ToSqlite())
			using (SqliteDataReader reader = command.ExecuteReader())
				dataTable.Load(reader);
		}
	}
}
