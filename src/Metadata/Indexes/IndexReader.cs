/*
 * Reads the MySQL index definitions of a schema from information_schema and attaches each one to
 * its table. Beside every index that the constraint join marks as PRIMARY KEY, it also adds a
 * primary key model. GetQuery and Read branch on the same server property, so the is_visible
 * column is requested and read only together.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.MySql;
using Devart.Shell;
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Metadata.CollectionReaders;

namespace Metadata.Indexes
{
  internal class IndexReader : SingleCollectionReader
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IndexReader()
      : base(DbObjectType.Table, "Table Indexes")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string namespaceName)
    {
      // information_schema.statistics holds one row per indexed column, and the GROUP BY folds
      // those into one row per index. The LEFT JOIN leaves constraint_type NULL for indexes that
      // back no constraint.
      if (GetServerInfo().IsPropertySupported("SupportsIndexInVisible"))
        return string.Format("SELECT s.table_name\r\n  , s.index_name\r\n  , s.non_unique\r\n  , s.index_type\r\n  , t.constraint_type\r\n  , s.is_visible\r\nFROM information_schema.statistics s LEFT JOIN information_schema.table_constraints t ON s.index_name = t.constraint_name \r\n  AND s.table_schema = t.table_schema \r\n  AND s.table_name = t.table_name\r\nWHERE LOWER(s.table_schema) = LOWER('{0}')\r\nGROUP BY index_name, table_name, s.non_unique, s.index_type, t.constraint_type, s.is_visible\r\nORDER BY table_name, index_name;", QuoteSchemaName(namespaceName));
      else
        return string.Format("SELECT s.table_name\r\n  , s.index_name\r\n  , s.non_unique\r\n  , s.index_type\r\n  , t.constraint_type\r\nFROM information_schema.statistics s LEFT JOIN information_schema.table_constraints t ON s.index_name = t.constraint_name \r\n  AND s.table_schema = t.table_schema \r\n  AND s.table_name = t.table_name\r\nWHERE LOWER(s.table_schema) = LOWER('{0}')\r\nGROUP BY index_name, table_name, s.non_unique, s.index_type, t.constraint_type\r\nORDER BY table_name, index_name;", QuoteSchemaName(namespaceName));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      MySqlIndexModel indexModel = new MySqlIndexModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
      string tableName = reader.GetString(reader.GetOrdinal("table_name"));
      indexModel.Name = reader.GetString(reader.GetOrdinal("index_name"));
      indexModel.IndexType = reader.GetString(reader.GetOrdinal("index_type"));
      // non_unique comes back as text: "0" means unique, and any other value means not unique.
      indexModel.IsUnique = reader.GetString(reader.GetOrdinal("non_unique")) == "0";
      if (GetServerInfo().IsPropertySupported("SupportsIndexInVisible"))
        indexModel.IsVisible = reader.GetBoolean(reader.GetOrdinal("is_visible"));
      // GetValue with "as string" turns a NULL constraint_type into null, so such rows fail the
      // match. For a row of orders / PRIMARY / non_unique "0" / PRIMARY KEY, the key model is
      // linked to orders first and the index after it.
      if (indexModel.IsUnique && string.Equals(reader.GetValue(reader.GetOrdinal("constraint_type")) as string, "PRIMARY KEY", StringComparison.OrdinalIgnoreCase))
        LinkToParent(CreatePrimaryKey(indexModel), tableName);
      LinkToParent(indexModel, tableName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private MySqlUniqueKeyModel CreatePrimaryKey(IIndexModel indexModel)
    {
      // Builds the primary key under the index's own name and links the two models both ways:
      // index to key as Index_RelatedKey, and key to index as Key_RelatedIndex.
      MySqlUniqueKeyModel uniqueKeyModel = new MySqlUniqueKeyModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
      uniqueKeyModel.IsPrimary = true;
      uniqueKeyModel.Name = indexModel.Name;
      AddReference(indexModel, uniqueKeyModel.Name, uniqueKeyModel.Type, "Index_RelatedKey");
      AddReference(uniqueKeyModel, indexModel.Name, indexModel.Type, "Key_RelatedIndex");
      return uniqueKeyModel;
    }
  }
}
