// Stand-in for Devart.Data.Oracle.OracleDataReader (Devart's ADO.NET provider for Oracle): a
// forward-only reader over the rows the catalog stand-in answered, in catalog order. It behaves as the
// Oracle readers expect: GetOrdinal returns -1 for an absent column (case-insensitive names), GetString
// returns null for NULL, GetValue returns DBNull for NULL; numbers are decimal, dates DateTime, and the
// typed getters convert with the invariant culture.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.Oracle
{
  public class OracleDataReader : DbDataReader
  {
    private readonly OracleResult result;
    private readonly OracleConnection closeWith;
    private int row = -1;
    private bool closed;

    internal OracleDataReader(OracleResult result, OracleConnection closeWith)
    {
      this.result = result;
      this.closeWith = closeWith;
    }

    public override int FieldCount { get { return result.Columns.Count; } }

    public override bool HasRows { get { return result.Rows.Count > 0; } }

    public override bool IsClosed { get { return closed; } }

    public override int RecordsAffected { get { return -1; } }

    public override int Depth { get { return 0; } }

    public override object this[int ordinal] { get { return GetValue(ordinal); } }

    public override object this[string name]
    {
      get
      {
        int ordinal = GetOrdinal(name);
        if (ordinal < 0)
        {
          throw new IndexOutOfRangeException(name);
        }
        return GetValue(ordinal);
      }
    }

    public override bool Read()
    {
      if (closed || row >= result.Rows.Count)
      {
        return false;
      }
      row++;
      return row < result.Rows.Count;
    }

    public override bool NextResult()
    {
      row = result.Rows.Count;
      return false;
    }

    public override void Close()
    {
      if (closed)
      {
        return;
      }
      closed = true;
      if (closeWith != null)
      {
        closeWith.Close();
      }
    }

    public override string GetName(int ordinal)
    {
      return result.Columns[ordinal];
    }

    /// <summary>The column's position, ignoring case; -1 when the result has no such column.</summary>
    public override int GetOrdinal(string name)
    {
      return result.Columns.FindIndex(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
    }

    public override object GetValue(int ordinal)
    {
      if (row < 0 || row >= result.Rows.Count)
      {
        throw new InvalidOperationException("No current row.");
      }
      return result.Rows[row][ordinal];
    }

    public override int GetValues(object[] values)
    {
      int count = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < count; i++)
      {
        values[i] = GetValue(i);
      }
      return count;
    }

    public override bool IsDBNull(int ordinal)
    {
      return GetValue(ordinal) is DBNull;
    }

    public override string GetString(int ordinal)
    {
      object value = GetValue(ordinal);
      return value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public override char GetChar(int ordinal)
    {
      object value = GetValue(ordinal);
      string text = value as string;
      return text != null ? (text.Length == 0 ? '\0' : text[0]) : Convert.ToChar(value, CultureInfo.InvariantCulture);
    }

    public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal), CultureInfo.InvariantCulture); }

    public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal), CultureInfo.InvariantCulture); }

    public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal), CultureInfo.InvariantCulture); }

    public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture); }

    public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture); }

    public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture); }

    public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture); }

    public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture); }

    public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal), CultureInfo.InvariantCulture); }

    public override Guid GetGuid(int ordinal)
    {
      object value = GetValue(ordinal);
      return value is Guid ? (Guid)value : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// This always throws here, while the real reader copies the bytes of RAW and BLOB columns.
    /// </summary>
    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
    {
      throw new NotSupportedException("The Oracle stand-in holds no binary columns.");
    }

    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
    {
      string text = GetString(ordinal) ?? string.Empty;
      if (buffer == null)
      {
        return text.Length;
      }
      int count = (int)Math.Max(0, Math.Min(length, text.Length - dataOffset));
      text.CopyTo((int)dataOffset, buffer, bufferOffset, count);
      return count;
    }

    /// <summary>The type of the column's first non-NULL value; string when every value is NULL.</summary>
    public override Type GetFieldType(int ordinal)
    {
      // Here the type comes from the row values, not from the column definition as in the real
      // reader, so a column that is NULL in every row reports string.
      foreach (object[] values in result.Rows)
      {
        if (!(values[ordinal] is DBNull))
        {
          return values[ordinal].GetType();
        }
      }
      return typeof(string);
    }

    public override string GetDataTypeName(int ordinal)
    {
      Type type = GetFieldType(ordinal);
      return type == typeof(decimal) ? "NUMBER" : type == typeof(DateTime) ? "DATE" : "VARCHAR2";
    }

    /// <summary>One row per column: ColumnName, ColumnOrdinal, ColumnSize, DataType, AllowDBNull, BaseColumnName.</summary>
    public override DataTable GetSchemaTable()
    {
      DataTable table = new DataTable("SchemaTable");
      table.Columns.Add("ColumnName", typeof(string));
      table.Columns.Add("ColumnOrdinal", typeof(int));
      table.Columns.Add("ColumnSize", typeof(int));
      table.Columns.Add("DataType", typeof(Type));
      table.Columns.Add("AllowDBNull", typeof(bool));
      table.Columns.Add("BaseColumnName", typeof(string));
      for (int i = 0; i < FieldCount; i++)
      {
        // ColumnSize is always -1 and AllowDBNull always true here, while the real reader takes
        // both from the column definitions.
        table.Rows.Add(GetName(i), i, -1, GetFieldType(i), true, GetName(i));
      }
      return table;
    }

    public override IEnumerator GetEnumerator()
    {
      return new DbEnumerator(this, closeWith != null);
    }
  }
}
