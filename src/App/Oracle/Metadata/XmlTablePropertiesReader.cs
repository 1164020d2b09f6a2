/*
 * Marks the table named in each row as an XMLType table and copies its XML schema, schema owner,
 * element name and storage type onto the table model.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class XmlTablePropertiesReader : CollectionReaderBase
	{
	
		public XmlTablePropertiesReader() : base(DbObjectType.Table, "Table Xml Properties")
		{
		}
		
		public override string GetQuery(string nameSpace)
		{
			return this.BuildQuery(Name, nameSpace);
		}
		
		public override void Read(IDataReader reader)
		{
			string name = reader.GetString(reader.GetOrdinal("table_name"));
			OracleTableModel oracleTableModel = (OracleTableModel)this.FindModel(name);
			oracleTableModel.IsXmlTypeTable = true;
			// The xmlschema column goes to ObjectName and schema_owner goes to ObjectOwnerName.
			oracleTableModel.ObjectName = reader.GetString(reader.GetOrdinal("xmlschema"));
			oracleTableModel.ObjectOwnerName = reader.GetString(reader.GetOrdinal("schema_owner"));
			oracleTableModel.ElementName = reader.GetString(reader.GetOrdinal("element_name"));
			oracleTableModel.StorageType = reader.GetString(reader.GetOrdinal("storage_type"));
		}
	}
}
