/*
 * Marks tables as XML type tables and copies their XML schema, schema owner, element name and
 * storage type from each result row. Each row's table_name must resolve to a table model that is
 * already loaded, because the lookup result is cast and used directly.
 */
namespace OracleTableXmlProperties
{
	using System.Data;
	using System.Runtime.CompilerServices;
	using Devart.SytaTor;
	using Devart.SytaTor.Common.Oracle;
	using Devart.SytaTor.Data.Interfaces;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.Documenter;
	using Devart.SytaTor.Resources;
	using Devart.SytaTor.Resources.Oracle;
	using Devart.SytaTor.Utils;

	internal class TableXmlPropertiesReader : ObjectReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TableXmlPropertiesReader() : base(DbObjectType.Table, "Table Xml Properties")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string locationID)
		{
			// The query key is this reader's Name rather than a literal string.
			return base.BuildQuery(Name, locationID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader dataReader)
		{
			string key = dataReader.GetString(dataReader.GetOrdinal("table_name"));
			OracleTableModel oracleTableModel = (OracleTableModel)base.FindModelOf(key);
			// Only tables returned by the query are marked; all other tables keep their existing
			// flag.
			oracleTableModel.IsXmlTypeTable = true;
			oracleTableModel.ObjectName = dataReader.GetString(dataReader.GetOrdinal("xmlschema"));
			oracleTableModel.ObjectOwnerName = dataReader.GetString(dataReader.GetOrdinal("schema_owner"));
			oracleTableModel.ElementName = dataReader.GetString(dataReader.GetOrdinal("element_name"));
			oracleTableModel.StorageType = dataReader.GetString(dataReader.GetOrdinal("storage_type"));
		}
	}
}
