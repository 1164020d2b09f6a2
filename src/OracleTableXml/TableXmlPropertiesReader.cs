/*
 * Marks tables as XMLType tables and copies the XML schema, schema owner, element name and storage
 * type from each row onto the table model named by table_name.
 */
using System.Data;
using System.Runtime.CompilerServices;

namespace OracleTableXml
{
    using Devart.SytaTor;
    using Devart.SytaTor.Repository;
    using Devart.SytaTor.DbObjectModels.Oracle;

    internal class TableXmlPropertiesReader : SourceReaderBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableXmlPropertiesReader()
            : base(DbObjectType.Table, "Table Xml Properties")
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schemaName)
        {
            // The query is looked up by this reader's Name rather than by a literal string.
            return RGetQuery(Name, schemaName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            string tableName = reader.GetString(reader.GetOrdinal("table_name"));
            OracleTableModel model = (OracleTableModel)FindModel(tableName);
            // The flag is set for every row returned, so the query's rows alone decide which
            // tables count as XMLType tables.
            model.IsXmlTypeTable = true;
            // ObjectName is filled from the xmlschema column, not from a column holding a name.
            model.ObjectName = reader.GetString(reader.GetOrdinal("xmlschema"));
            model.ObjectOwnerName = reader.GetString(reader.GetOrdinal("schema_owner"));
            model.ElementName = reader.GetString(reader.GetOrdinal("element_name"));
            model.StorageType = reader.GetString(reader.GetOrdinal("storage_type"));
        }
    }
}
