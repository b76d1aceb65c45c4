// Stand-in for OLE DB and the Microsoft Jet engine (System.Data.OleDb with Jet 4.0), whose Mono classes
// throw. Compiled into the add-in's assembly, where it takes the place of System.Data's classes (CS0436).
// Only the members the add-in calls. An Access (.mdb) Data Source is handed on to an SQLite file
// (Mono.Data.Sqlite); an "Excel 8.0" one is read with ExcelDataReader (see JetExcel.cs). It behaves as
// Jet does for what the add-in relies on: parameters are positional (? and @Name alike) and converted to
// their OleDbType, SELECT @@IDENTITY gives the last AutoNumber, whole numbers come back as Int32 and
// Single as Single; a text parameter carries at most Size characters. A drive path such as
// C:\dir\file.mdb is read from $JET_DRIVE_ROOT/C/dir/file.mdb.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType { Integer = 3, Single = 4, Double = 5, Date = 7, VarWChar = 202 }

	public class OleDbException : DbException
	{
		public OleDbException(string message, Exception inner) : base(message, inner) { }
	}

	public class OleDbConnection : IDisposable
	{
		internal SqliteConnection Sqlite;
		internal JetExcel Workbook;

		public OleDbConnection() { }
		public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

		public string ConnectionString { get; set; }
		public ConnectionState State { get; private set; }

		public string DataSource { get { return Property("Data Source"); } }

		private string Property(string name)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = ConnectionString;
			object value;
			return builder.TryGetValue(name, out value) ? (string)value : "";
		}

		/// <summary>The file a Jet Data Source names on this machine.</summary>
		internal static string LocalPath(string dataSource)
		{
			Match drive = Regex.Match(dataSource, @"^([A-Za-z]):[\\/](.*)$");
			string root = Environment.GetEnvironmentVariable("JET_DRIVE_ROOT");
			if (!drive.Success || root == null)
				return dataSource;
			return Path.Combine(root, drive.Groups[1].Value.ToUpper(), drive.Groups[2].Value.Replace('\\', '/'));
		}

		public void Open()
		{
			string path = LocalPath(DataSource);
			if (!File.Exists(path))
				throw new OleDbException("Could not find file '" + DataSource + "'.", null);
			string extended = Property("Extended Properties");
			try
			{
				if (extended.Contains("Excel"))
					Workbook = new JetExcel(path, !Regex.IsMatch(extended, @"HDR\s*=\s*NO", RegexOptions.IgnoreCase));
				else
				{
					Sqlite = new SqliteConnection("Data Source=" + path);
					Sqlite.Open();
				}
			}
			catch (Exception e)
			{
				throw new OleDbException(e.Message, e);
			}
			State = ConnectionState.Open;
		}

		public void Close()
		{
			if (Sqlite != null)
				Sqlite.Close();
			Sqlite = null;
			Workbook = null;
			State = ConnectionState.Closed;
		}

		public void Dispose() { Close(); }
	}

	public class OleDbParameter
	{
		private bool mTyped;
		private OleDbType mType;

		public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }

		public OleDbParameter(string name, OleDbType type) { ParameterName = name; OleDbType = type; }

		/// <summary>
		/// Direction, isNullable, precision and scale are dropped here, unlike System.Data's
		/// OleDbParameter, which keeps them.
		/// </summary>
		public OleDbParameter(string name, OleDbType type, int size, ParameterDirection direction, bool isNullable,
			byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
		{
			ParameterName = name;
			OleDbType = type;
			Size = size;
			SourceColumn = sourceColumn;
			SourceVersion = sourceVersion;
			Value = value;
		}

		public string ParameterName { get; set; }
		public object Value { get; set; }
		public int Size { get; set; }
		public string SourceColumn { get; set; }
		public DataRowVersion SourceVersion { get; set; }

		public OleDbType OleDbType
		{
			get { return mType; }
			set { mType = value; mTyped = true; }
		}

		/// <summary>The value as Jet stores it: converted to the parameter's type.</summary>
		internal object JetValue(object value)
		{
			if (value == null || value == DBNull.Value)
				return DBNull.Value;
			if (!mTyped)
				return value is DateTime ? JetValue(value, OleDbType.Date) : value;
			object jetValue = JetValue(value, mType);
			string text = jetValue as string;
			return mType == OleDbType.VarWChar && Size > 0 && text.Length > Size ? text.Substring(0, Size) : jetValue;
		}

		private static object JetValue(object value, OleDbType type)
		{
			switch (type)
			{
				case OleDbType.Integer: return Convert.ToInt32(value);
				case OleDbType.Single: return (double)Convert.ToSingle(value);
				case OleDbType.Double: return Convert.ToDouble(value);
				case OleDbType.Date: return Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				default: return Convert.ToString(value);
			}
		}
	}

	public class OleDbParameterCollection : IEnumerable
	{
		private List<OleDbParameter> mList = new List<OleDbParameter>();

		public OleDbParameter Add(OleDbParameter parameter) { mList.Add(parameter); return parameter; }
		public OleDbParameter Add(string name, OleDbType type) { return Add(new OleDbParameter(name, type)); }
		/// <summary>
		/// The size argument is ignored, so Size stays 0 and JetValue never shortens the text,
		/// unlike System.Data's Add(name, type, size), which sets Size.
		/// </summary>
		public OleDbParameter Add(string name, OleDbType type, int size) { return Add(new OleDbParameter(name, type)); }
		public OleDbParameter AddWithValue(string name, object value) { return Add(new OleDbParameter(name, value)); }
		public int Count { get { return mList.Count; } }
		public OleDbParameter this[int index] { get { return mList[index]; } }
		public IEnumerator GetEnumerator() { return mList.GetEnumerator(); }
	}

	public class OleDbCommand : IDisposable
	{
		public OleDbCommand() : this(null, null) { }

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
			Parameters = new OleDbParameterCollection();
		}

		public string CommandText { get; set; }
		public OleDbConnection Connection { get; set; }
		public CommandType CommandType { get; set; }
		public UpdateRowSource UpdatedRowSource { get; set; }
		public OleDbParameterCollection Parameters { get; private set; }

		/// <summary>The SQLite command: @@IDENTITY is the last AutoNumber; each parameter binds in order,
		/// from the row's SourceColumn when a row is given.</summary>
		private SqliteCommand SqliteCommand(DataRow row)
		{
			if (Connection.Sqlite == null)
				throw new OleDbException("The connection is not open to a database.", null);
			string sql = Regex.Replace(CommandText, "@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"(?<![@\w])@\w+", "?");
			SqliteCommand command = new SqliteCommand(sql, Connection.Sqlite);
			foreach (OleDbParameter parameter in Parameters)
			{
				object value = row != null && parameter.SourceColumn != null
					? row[parameter.SourceColumn, parameter.SourceVersion] : parameter.Value;
				command.Parameters.Add(new SqliteParameter(DbType.Object, parameter.JetValue(value)));
			}
			return command;
		}

		internal int ExecuteNonQuery(DataRow row)
		{
			try
			{
				return SqliteCommand(row).ExecuteNonQuery();
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		public int ExecuteNonQuery()
		{
			return ExecuteNonQuery(null);
		}

		public object ExecuteScalar()
		{
			DataTable table = ExecuteTable();
			return table.Rows.Count > 0 ? table.Rows[0][0] : null;
		}

		/// <summary>Runs the query; its columns typed as Jet types them.</summary>
		internal DataTable ExecuteTable()
		{
			if (Connection.Workbook != null)
				return Connection.Workbook.Query(CommandText);
			try
			{
				DataTable table = new DataTable();
				using (SqliteDataReader reader = SqliteCommand(null).ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
						table.Columns.Add(reader.GetName(i), JetType(reader.GetDataTypeName(i), reader.GetFieldType(i)));
					while (reader.Read())
					{
						object[] values = new object[reader.FieldCount];
						for (int i = 0; i < values.Length; i++)
							values[i] = reader.IsDBNull(i) ? DBNull.Value
								: Convert.ChangeType(reader.GetValue(i), table.Columns[i].DataType, CultureInfo.InvariantCulture);
						table.Rows.Add(values);
					}
				}
				return table;
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		private static Type JetType(string declared, Type fieldType)
		{
			declared = (declared ?? "").ToUpperInvariant();
			if (declared.StartsWith("INT") || declared.StartsWith("COUNTER") || declared.StartsWith("LONG"))
				return typeof(int);
			if (declared.StartsWith("SINGLE") || declared.StartsWith("REAL"))
				return typeof(float);
			if (declared.StartsWith("DOUBLE") || declared.StartsWith("FLOAT"))
				return typeof(double);
			if (declared.StartsWith("DATE"))
				return typeof(DateTime);
			if (declared.StartsWith("TEXT") || declared.StartsWith("CHAR") || declared.StartsWith("VARCHAR") || declared.StartsWith("MEMO"))
				return typeof(string);
			return fieldType == typeof(long) ? typeof(int) : fieldType;
		}

		public void Dispose() { }
	}

	public class OleDbRowUpdatedEventArgs : EventArgs
	{
		internal OleDbRowUpdatedEventArgs(DataRow row, StatementType statementType)
		{
			Row = row;
			StatementType = statementType;
			Status = UpdateStatus.Continue;
		}

		public DataRow Row { get; private set; }
		public StatementType StatementType { get; private set; }
		public UpdateStatus Status { get; set; }
	}

	public delegate void OleDbRowUpdatedEventHandler(object sender, OleDbRowUpdatedEventArgs e);

	public class OleDbDataAdapter
	{
		public OleDbDataAdapter() { }
		public OleDbDataAdapter(OleDbCommand selectCommand) { SelectCommand = selectCommand; }
		public OleDbDataAdapter(string selectCommandText, OleDbConnection connection) : this(new OleDbCommand(selectCommandText, connection)) { }

		public OleDbCommand SelectCommand { get; set; }
		public OleDbCommand InsertCommand { get; set; }
		public event OleDbRowUpdatedEventHandler RowUpdated;

		public int Fill(DataSet dataSet, string tableName)
		{
			if (!dataSet.Tables.Contains(tableName))
				dataSet.Tables.Add(tableName);
			return Fill(dataSet.Tables[tableName]);
		}

		/// <summary>
		/// The connection must already be open, because this Fill does not open it.
		/// DbDataAdapter.Fill opens a closed connection and closes it again. Here a closed
		/// connection makes ExecuteTable throw.
		/// </summary>
		public int Fill(DataTable table)
		{
			DataTable result = SelectCommand.ExecuteTable();
			AddColumns(result, table);
			foreach (DataRow row in result.Rows)
			{
				DataRow newRow = table.NewRow();
				foreach (DataColumn col in result.Columns)
					newRow[col.ColumnName] = row[col];
				table.Rows.Add(newRow);
				newRow.AcceptChanges();
			}
			return result.Rows.Count;
		}

		/// <summary>
		/// schemaType is ignored and only column names and types are added, with no primary key or
		/// constraints, unlike System.Data's FillSchema.
		/// </summary>
		public DataTable[] FillSchema(DataTable table, SchemaType schemaType)
		{
			AddColumns(SelectCommand.ExecuteTable(), table);
			return new DataTable[] {table};
		}

		private static void AddColumns(DataTable from, DataTable to)
		{
			foreach (DataColumn col in from.Columns)
			{
				if (!to.Columns.Contains(col.ColumnName))
					to.Columns.Add(col.ColumnName, col.DataType);
			}
		}

		/// <summary>Inserts the table's added rows, raising RowUpdated after each.</summary>
		public int Update(DataTable table)
		{
			// Only added rows are sent. Modified and deleted rows are left as they are, and
			// RowUpdating is not raised, unlike DbDataAdapter.Update, which also handles modified
			// and deleted rows.
			DataRow[] added = table.Select(null, null, DataViewRowState.Added);
			foreach (DataRow row in added)
			{
				if (InsertCommand.ExecuteNonQuery(row) == 0)
					throw new DBConcurrencyException("Concurrency violation: the insert affected 0 records.");
				OleDbRowUpdatedEventArgs args = new OleDbRowUpdatedEventArgs(row, StatementType.Insert);
				if (RowUpdated != null)
					RowUpdated(this, args);
				if (row.RowState == DataRowState.Added)
					row.AcceptChanges();
			}
			return added.Length;
		}
	}
}
