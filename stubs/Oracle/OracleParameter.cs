// Stand-in for Devart.Data.Oracle.OracleParameter and OracleParameterCollection (Devart's ADO.NET
// provider for Oracle): a bound input parameter keeps only the catalog rows whose same-named column
// holds its value (":owner" filters on OWNER); a parameter no row column is named after is ignored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle
{
  public class OracleParameter : DbParameter
  {
    private string parameterName = string.Empty;
    private string sourceColumn = string.Empty;

    public OracleParameter()
    {
      Direction = ParameterDirection.Input;
      DbType = DbType.String;
    }

    public OracleParameter(string parameterName, object value) : this()
    {
      ParameterName = parameterName;
      Value = value;
    }

    /// <summary>
    /// DbType is a plain property here, and setting Value never changes it; the real parameter
    /// infers its type from Value when none was set.
    /// </summary>
    public override DbType DbType { get; set; }

    public override ParameterDirection Direction { get; set; }

    public override bool IsNullable { get; set; }

    public override string ParameterName
    {
      get { return parameterName; }
      set { parameterName = value ?? string.Empty; }
    }

    public override int Size { get; set; }

    public override string SourceColumn
    {
      get { return sourceColumn; }
      set { sourceColumn = value ?? string.Empty; }
    }

    public override bool SourceColumnNullMapping { get; set; }

    public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

    public override object Value { get; set; }

    public override void ResetDbType()
    {
      DbType = DbType.String;
    }
  }

  public class OracleParameterCollection : DbParameterCollection
  {
    private readonly List<OracleParameter> items = new List<OracleParameter>();

    public OracleParameter Add(string parameterName, object value)
    {
      OracleParameter parameter = new OracleParameter(parameterName, value);
      items.Add(parameter);
      return parameter;
    }

    public override int Count { get { return items.Count; } }

    public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }

    public override int Add(object value)
    {
      items.Add((OracleParameter)value);
      return items.Count - 1;
    }

    public override void AddRange(Array values)
    {
      foreach (object value in values)
      {
        Add(value);
      }
    }

    public override void Clear()
    {
      items.Clear();
    }

    public override bool Contains(object value)
    {
      return items.Contains(value as OracleParameter);
    }

    public override bool Contains(string value)
    {
      return IndexOf(value) >= 0;
    }

    public override void CopyTo(Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    public override IEnumerator GetEnumerator()
    {
      return items.GetEnumerator();
    }

    public override int IndexOf(object value)
    {
      return items.IndexOf(value as OracleParameter);
    }

    public override int IndexOf(string parameterName)
    {
      string wanted = (parameterName ?? string.Empty).TrimStart(':', '@');
      return items.FindIndex(p => string.Equals(p.ParameterName.TrimStart(':', '@'), wanted, StringComparison.OrdinalIgnoreCase));
    }

    public override void Insert(int index, object value)
    {
      items.Insert(index, (OracleParameter)value);
    }

    public override void Remove(object value)
    {
      items.Remove(value as OracleParameter);
    }

    public override void RemoveAt(int index)
    {
      items.RemoveAt(index);
    }

    public override void RemoveAt(string parameterName)
    {
      items.RemoveAt(IndexOf(parameterName));
    }

    protected override DbParameter GetParameter(int index)
    {
      return items[index];
    }

    protected override DbParameter GetParameter(string parameterName)
    {
      return items[IndexOf(parameterName)];
    }

    protected override void SetParameter(int index, DbParameter value)
    {
      items[index] = (OracleParameter)value;
    }

    protected override void SetParameter(string parameterName, DbParameter value)
    {
      items[IndexOf(parameterName)] = (OracleParameter)value;
    }
  }
}
