/*
 * Loads subpartitions of partitioned tables and places each one under its parent partition model.
 * The query returns only rows that have both a partition and a subpartition name, ordered by
 * table, partition and subpartition. For each row, Read builds a partition model and looks for the
 * parent among the partitions already in the collection, matching both partition name and table
 * name. Rows whose parent is not found are dropped.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.CollectionReaders;

namespace MySql.Subpartitions
{
    internal class MySqlSubpartitionsLoader : SingleCollectionReader
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public MySqlSubpartitionsLoader()
            : base(DbObjectType.Partition | DbObjectType.Table, "Subpartitions")
        {   
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override string GetQuery(string tableSchema)
        {
            // partition_description is aliased as subpartition_value, and Read accepts a NULL
            // there.
            return string.Format(@"SELECT partition_name
, table_name
, subpartition_name
, subpartition_method
, subpartition_expression
, partition_description AS subpartition_value
  FROM information_schema.partitions AS p
  WHERE LOWER(table_schema) = LOWER('{0}') AND partition_name IS NOT NULL AND subpartition_name IS NOT NULL
  ORDER BY table_name, partition_ordinal_position, subpartition_ordinal_position;", QuoteSchemaName(tableSchema));
        }        

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void Read(IDataReader reader)
        {
            MySqlPartitionModel model = new MySqlPartitionModel(new ObjectModelName(Context.NameConverter), GetServerLocation());

            string partitionName = reader.GetString(reader.GetOrdinal("partition_name"));
            string tableName = reader.GetString(reader.GetOrdinal("table_name"));

            model.Name = reader.GetString(reader.GetOrdinal("subpartition_name"));
            model.PartitionType = reader.GetString(reader.GetOrdinal("subpartition_method"));
            // Quotes are trimmed before whitespace, so `id` becomes id. A leading space stops the
            // quote trim at the front: " `id`" loses only its trailing backtick and then the
            // space, leaving `id.
            model.PartitionExpression = reader.GetString(reader.GetOrdinal("subpartition_expression")).Trim('`', '"').Trim();
            int valueOrdinal = reader.GetOrdinal("subpartition_value");
            model.PartitionValue = reader.IsDBNull(valueOrdinal) ? null : reader.GetString(valueOrdinal);
            // The result is the parent partition model; its RootUID becomes the subpartition's
            // root, and its UID becomes the parent UID.
            IDbObjectModel tableModel = FindTableModel(tableName, partitionName);
            if (tableModel != null)
            {
                model.RootUID = tableModel.RootUID;
                model.ParentUID = tableModel.UID;
                model.Parent = GetReference(partitionName, tableModel.Type);

                IntegrateModel(model, objectType);                
            }
        }

        /// <summary>
        /// Scans the collection linearly and returns the first model whose name equals the
        /// partition name and whose parent's name equals the table name, or null when none matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        private IDbObjectModel FindTableModel(string tableName, string partitionName)
        {
            // we must first find the table name then find the partition because the partitions can belong to different tables but have the same name
            for (int i = 0; i < collectionCursor.Collection.Count; i++)
            {
                IDbObjectModel model = collectionCursor.Collection.Get<int>(i);
                if (model.Name == partitionName && model.Parent.Name == tableName)
                {
                    return model;
                }
            }
            return null;
        }
    }
}
