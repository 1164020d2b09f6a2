/*
 * Reads the partitions of every table in a schema from information_schema.partitions and links
 * each one to its table. Partitions whose table is not among the already-read tables are dropped.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.MySql;
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using Metadata.CollectionReaders;

namespace Metadata.Partitions
{
  internal class PartitionReader : SingleCollectionReader
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PartitionReader()
      : base(DbObjectType.Table, "Partitions")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string namespaceName)
    {
      // Unpartitioned tables appear with a NULL partition_name and are filtered out. Ordering by
      // partition_ordinal_position keeps each table's partitions in definition order.
      return string.Format("SELECT table_name\r\n, partition_name\r\n, partition_method\r\n, partition_expression\r\n, partition_description AS partition_value\r\n, partition_comment\r\n  FROM information_schema.partitions AS p\r\n  WHERE LOWER(table_schema) = LOWER('{0}') AND partition_name IS NOT NULL \r\n  GROUP BY table_name, partition_ordinal_position, partition_name, partition_expression, partition_method, partition_value, partition_comment\r\n  ORDER BY table_name, partition_ordinal_position;", QuoteSchemaName(namespaceName));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      MySqlPartitionModel model = new MySqlPartitionModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
      string tableName = reader.GetString(reader.GetOrdinal("table_name"));
      model.Name = reader.GetString(reader.GetOrdinal("partition_name"));
      model.PartitionType = reader.GetString(reader.GetOrdinal("partition_method"));
      // Strips backticks and double quotes from both ends, then whitespace, so `created_at`
      // becomes created_at.
      model.PartitionExpression = reader.GetString(reader.GetOrdinal("partition_expression")).Trim(new char[2]{ '`', '"' }).Trim();
      int valueOrdinal = reader.GetOrdinal("partition_value");
      // partition_value, which is the description column, can be NULL, so it is checked before
      // GetString and stored as null.
      model.PartitionValue = reader.IsDBNull(valueOrdinal) ? null : reader.GetString(valueOrdinal);
      model.Description = reader.GetString(reader.GetOrdinal("partition_comment"));
      LinkToParent(model, tableName);
    }
  }
}
