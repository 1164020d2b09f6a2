// Stand-in for the maker's query helpers (Devart.SytaTor.Utils: QueryHelper and the IDataReader
// extensions): run SQL on a provider connection and read rows through a reader that takes NULLs and
// loosely typed columns the way the metadata readers expect.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Devart.SytaTor.Utils
{
	public static class QueryHelper
	{
		/// <summary>
		/// Runs a query and hands its rows to read. The rows are fetched first and the connection
		/// released, so read may run further queries on the same connection.
		/// </summary>
		public static void ExecuteReader(IDataConnectionSupport connectionSupport, string sql, Action<IDataReader> read)
		{
			using (IDataReader reader = ExecuteBufferedReader(connectionSupport, sql))
			{
				read(reader);
			}
		}

		/// <summary>
		/// Runs a query and returns its rows, fetched, in a NULL- and type-tolerant reader; the query
		/// gets the given parameters (name with its marker, such as "@schema").
		/// </summary>
		public static IDataReader ExecuteBufferedReader(IDataConnectionSupport connectionSupport, string sql, IDictionary<string, object> parameters = null)
		{
			if (connectionSupport == null)
			{
				throw new ArgumentNullException("connectionSupport");
			}
			return Execute(connectionSupport, sql, parameters, command =>
			{
				using (IDataReader reader = command.ExecuteReader())
				{
					return TolerantDataReader.Load(reader, NullStringFor(connectionSupport));
				}
			});
		}

		public static int ExecuteNonQuery(IDataConnectionSupport connectionSupport, string sql)
		{
			return Execute(connectionSupport, sql, null, command => command.ExecuteNonQuery());
		}

		/// <summary>
		/// Runs a command with the SQL and its parameters while holding the connection.
		/// </summary>
		private static T Execute<T>(IDataConnectionSupport connectionSupport, string sql, IDictionary<string, object> parameters, Func<IDbCommand, T> run)
		{
			IDbConnection connection = connectionSupport.LockIDbConnection();
			try
			{
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = sql;
					foreach (KeyValuePair<string, object> value in parameters ?? new Dictionary<string, object>())
					{
						IDbDataParameter parameter = command.CreateParameter();
						parameter.ParameterName = value.Key;
						parameter.Value = value.Value;
						command.Parameters.Add(parameter);
					}
					return run(command);
				}
			}
			finally
			{
				connectionSupport.UnlockIDbConnection(connection, true, true);
			}
		}

		/// <summary>
		/// The result columns a query would return (ColumnName, DataType, ...), without its rows.
		/// </summary>
		public static DataTable GetSchemaTable(IDbCommand command, string text, IServerInformation serverInformation)
		{
			command.CommandText = text;
			using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
			{
				return reader.GetSchemaTable();
			}
		}

		/// <summary>
		/// What GetString gives for NULL: an empty string for MySQL and Oracle (their readers call
		/// string methods on such values: the Oracle readers trim DATA_DEFAULT, upper-case
		/// OBJECT_ID_TYPE ...), null for other providers (their readers test for null).
		/// </summary>
		internal static string NullStringFor(IDataConnectionSupport connectionSupport)
		{
			return connectionSupport != null && (connectionSupport.Provider == Constants.MySqlProviderId || connectionSupport.Provider == Constants.OracleProviderId) ? string.Empty : null;
		}
	}

	public static class DataReaderExtensions
	{
		/// <summary>
		/// The value of a named column, converted to T; defaultValue when the column is absent or NULL.
		/// </summary>
		public static T GetNullable<T>(this IDataReader reader, string name, T defaultValue)
		{
			int ordinal = SafeOrdinal(reader, name);
			if (ordinal < 0 || reader.IsDBNull(ordinal))
			{
				return defaultValue;
			}
			object value = reader.GetValue(ordinal);
			if (value is T)
			{
				return (T)value;
			}
			Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			try
			{
				return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
			{
				return defaultValue;
			}
		}

		public static bool HasColumn(this IDataReader reader, string name)
		{
			return SafeOrdinal(reader, name) >= 0;
		}

		private static int SafeOrdinal(IDataReader reader, string name)
		{
			try
			{
				return reader.GetOrdinal(name);
			}
			catch (IndexOutOfRangeException)
			{
				return -1;
			}
			catch (ArgumentException)
			{
				return -1;
			}
		}
	}

	/// <summary>
	/// A fetched result (all rows in memory) read through IDataReader with the leniency the metadata
	/// readers rely on: GetOrdinal gives -1 for an absent column (a read at -1 throws
	/// IndexOutOfRangeException); GetString gives the null-string value for NULL and converts numbers;
	/// GetBoolean reads Y/N, YES/NO, ON/OFF, TRUE/FALSE and numbers; the number getters convert any
	/// number or numeric text and give 0 for NULL; GetDateTime gives DateTime.MinValue for NULL;
	/// GetChar reads the first character of a text.
	/// </summary>
	public sealed class TolerantDataReader : IDataReader
	{
		private sealed class ResultSet
		{
			public string[] Names;
			public Type[] Types;
			public string[] DataTypeNames;
			public List<object[]> Rows = new List<object[]>();
			public DataTable Schema;
		}

		private readonly List<ResultSet> results;
		private readonly string nullString;
		private int resultIndex;
		private int rowIndex = -1;
		private bool closed;

		private TolerantDataReader(List<ResultSet> results, string nullString)
		{
			this.results = results;
			this.nullString = nullString;
		}

		/// <summary>
		/// Fetches every row of every result of reader.
		/// </summary>
		public static TolerantDataReader Load(IDataReader reader, string nullString)
		{
			List<ResultSet> results = new List<ResultSet>();
			do
			{
				ResultSet result = new ResultSet();
				int count = reader.FieldCount;
				result.Names = new string[count];
				result.Types = new Type[count];
				result.DataTypeNames = new string[count];
				for (int i = 0; i < count; i++)
				{
					result.Names[i] = reader.GetName(i);
					result.Types[i] = reader.GetFieldType(i);
					result.DataTypeNames[i] = reader.GetDataTypeName(i);
				}
				try
				{
					result.Schema = reader.GetSchemaTable();
				}
				catch (Exception)
				{
					result.Schema = null;
				}
				while (reader.Read())
				{
					object[] values = new object[count];
					for (int i = 0; i < count; i++)
					{
						try
						{
							values[i] = reader.GetValue(i);
						}
						catch (Exception e) when (!(e is OutOfMemoryException))
						{
							// A value the driver cannot convert (an invalid date) is read as NULL.
							values[i] = DBNull.Value;
						}
					}
					result.Rows.Add(values);
				}
				results.Add(result);
			}
			while (reader.NextResult());
			return new TolerantDataReader(results, nullString);
		}

		private ResultSet Current
		{
			get { return results[resultIndex]; }
		}

		private object Raw(int i)
		{
			if (closed)
			{
				throw new InvalidOperationException("The reader is closed.");
			}
			if (i < 0 || i >= Current.Names.Length)
			{
				throw new IndexOutOfRangeException("No column with index " + i + ".");
			}
			if (rowIndex < 0 || rowIndex >= Current.Rows.Count)
			{
				throw new InvalidOperationException("No current row.");
			}
			object value = Current.Rows[rowIndex][i];
			return value ?? DBNull.Value;
		}

		public object this[int i]
		{
			get { return GetValue(i); }
		}

		public object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public int Depth
		{
			get { return 0; }
		}

		public bool IsClosed
		{
			get { return closed; }
		}

		public int RecordsAffected
		{
			get { return -1; }
		}

		public int FieldCount
		{
			get { return Current.Names.Length; }
		}

		public void Close()
		{
			closed = true;
		}

		public void Dispose()
		{
			Close();
		}

		public bool NextResult()
		{
			if (resultIndex + 1 >= results.Count)
			{
				return false;
			}
			resultIndex++;
			rowIndex = -1;
			return true;
		}

		public bool Read()
		{
			if (closed || rowIndex >= Current.Rows.Count)
			{
				return false;
			}
			rowIndex++;
			return rowIndex < Current.Rows.Count;
		}

		public DataTable GetSchemaTable()
		{
			if (Current.Schema != null)
			{
				return Current.Schema;
			}
			DataTable table = new DataTable("SchemaTable");
			table.Columns.Add("ColumnName", typeof(string));
			table.Columns.Add("ColumnOrdinal", typeof(int));
			table.Columns.Add("DataType", typeof(Type));
			for (int i = 0; i < Current.Names.Length; i++)
			{
				table.Rows.Add(Current.Names[i], i, Current.Types[i]);
			}
			return table;
		}

		public string GetName(int i)
		{
			if (i < 0 || i >= Current.Names.Length)
			{
				throw new IndexOutOfRangeException("No column with index " + i + ".");
			}
			return Current.Names[i];
		}

		public string GetDataTypeName(int i)
		{
			GetName(i);
			return Current.DataTypeNames[i];
		}

		public Type GetFieldType(int i)
		{
			GetName(i);
			return Current.Types[i];
		}

		/// <summary>
		/// The index of a column by name, ignoring case; -1 when there is none.
		/// </summary>
		public int GetOrdinal(string name)
		{
			string[] names = Current.Names;
			for (int i = 0; i < names.Length; i++)
			{
				if (string.Equals(names[i], name, StringComparison.Ordinal))
				{
					return i;
				}
			}
			for (int i = 0; i < names.Length; i++)
			{
				if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		public object GetValue(int i)
		{
			return Raw(i);
		}

		public int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
			{
				values[i] = Raw(i);
			}
			return count;
		}

		public bool IsDBNull(int i)
		{
			return Raw(i) is DBNull;
		}

		public string GetString(int i)
		{
			object value = Raw(i);
			if (value is DBNull)
			{
				return nullString;
			}
			if (value is string)
			{
				return (string)value;
			}
			if (value is byte[])
			{
				return System.Text.Encoding.UTF8.GetString((byte[])value);
			}
			if (value is DateTime)
			{
				return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			}
			if (value is bool)
			{
				return (bool)value ? "1" : "0";
			}
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		public bool GetBoolean(int i)
		{
			object value = Raw(i);
			if (value is DBNull)
			{
				return false;
			}
			if (value is bool)
			{
				return (bool)value;
			}
			if (value is string || value is char || value is byte[])
			{
				string text = (value is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])value) : value.ToString()).Trim();
				switch (text.ToUpperInvariant())
				{
					case "Y":
					case "YES":
					case "TRUE":
					case "T":
					case "ON":
					case "1":
						return true;
					case "":
					case "N":
					case "NO":
					case "FALSE":
					case "F":
					case "OFF":
					case "0":
						return false;
				}
				decimal number;
				if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
				{
					return number != 0;
				}
				throw new InvalidCastException("Cannot read '" + text + "' as a boolean.");
			}
			return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
		}

		public char GetChar(int i)
		{
			object value = Raw(i);
			if (value is DBNull)
			{
				return '\0';
			}
			if (value is char)
			{
				return (char)value;
			}
			string text = value is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])value) : Convert.ToString(value, CultureInfo.InvariantCulture);
			return string.IsNullOrEmpty(text) ? '\0' : text[0];
		}

		private decimal Number(int i)
		{
			object value = Raw(i);
			if (value is DBNull)
			{
				return 0;
			}
			if (value is bool)
			{
				return (bool)value ? 1 : 0;
			}
			if (value is string)
			{
				string text = ((string)value).Trim();
				if (text.Length == 0)
				{
					return 0;
				}
				return decimal.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture);
			}
			if (value is byte[])
			{
				// BIT columns: big-endian bytes.
				decimal result = 0;
				foreach (byte b in (byte[])value)
				{
					result = result * 256 + b;
				}
				return result;
			}
			return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
		}

		public byte GetByte(int i)
		{
			return (byte)Number(i);
		}

		public short GetInt16(int i)
		{
			return (short)Number(i);
		}

		public int GetInt32(int i)
		{
			return (int)Number(i);
		}

		public long GetInt64(int i)
		{
			return (long)Number(i);
		}

		public float GetFloat(int i)
		{
			object value = Raw(i);
			return value is double || value is float ? Convert.ToSingle(value, CultureInfo.InvariantCulture) : (float)Number(i);
		}

		public double GetDouble(int i)
		{
			object value = Raw(i);
			return value is double || value is float ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : (double)Number(i);
		}

		public decimal GetDecimal(int i)
		{
			return Number(i);
		}

		public DateTime GetDateTime(int i)
		{
			object value = Raw(i);
			if (value is DBNull)
			{
				return DateTime.MinValue;
			}
			if (value is DateTime)
			{
				return (DateTime)value;
			}
			if (value is DateTimeOffset)
			{
				return ((DateTimeOffset)value).DateTime;
			}
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			DateTime result;
			if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
			{
				return result;
			}
			return DateTime.MinValue;
		}

		public Guid GetGuid(int i)
		{
			object value = Raw(i);
			if (value is Guid)
			{
				return (Guid)value;
			}
			if (value is byte[] && ((byte[])value).Length == 16)
			{
				return new Guid((byte[])value);
			}
			return value is DBNull ? Guid.Empty : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			object value = Raw(i);
			byte[] bytes = value as byte[] ?? (value is DBNull ? new byte[0] : System.Text.Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)));
			if (buffer == null)
			{
				return bytes.Length;
			}
			int count = (int)Math.Max(0, Math.Min(length, bytes.Length - fieldOffset));
			Array.Copy(bytes, fieldOffset, buffer, bufferoffset, count);
			return count;
		}

		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			string text = GetString(i) ?? string.Empty;
			if (buffer == null)
			{
				return text.Length;
			}
			int count = (int)Math.Max(0, Math.Min(length, text.Length - fieldoffset));
			text.CopyTo((int)fieldoffset, buffer, bufferoffset, count);
			return count;
		}

		public IDataReader GetData(int i)
		{
			throw new NotSupportedException();
		}
	}
}
