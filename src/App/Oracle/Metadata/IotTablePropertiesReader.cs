/*
 * Adds IOT table settings from each row to the table model found by TABLE_NAME: threshold,
 * included column, overflow or mapping flag, tablespace and physical options. A row is skipped
 * when its name finds no model, or finds one that is not an OracleBaseTableModel.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class IotTablePropertiesReader : CollectionReaderBase
	{
	
		public IotTablePropertiesReader(DbObjectType type) : base(type, "Table IOT Properties")
		{
		}
		
		public override string GetQuery(string nameSpace)
		{
			return this.BuildQuery(Name, nameSpace);
		}
		
		public override void Read(IDataReader reader)
		{
			string name = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
			OracleBaseTableModel oracleBaseTableModel = this.FindModel(name) as OracleBaseTableModel;
			if (oracleBaseTableModel != null)
			{
				oracleBaseTableModel.Threshold = reader.GetInt32(reader.GetOrdinal("PCT_THRESHOLD"));
				// Stored one lower than the column value, so 3 becomes 2 and 0 becomes -1.
				oracleBaseTableModel.IncludeColumnIndex = reader.GetInt32(reader.GetOrdinal("INCLUDE_COLUMN")) - 1;
				string iotType = reader.GetString(reader.GetOrdinal("IOT_TYPE"));
				if (!string.IsNullOrEmpty(iotType))
				{
					// IOT_OVERFLOW sets UseOverflow, any other non-empty type sets Mapping, and an
					// empty type sets neither.
					if (iotType == "IOT_OVERFLOW")
					{
						oracleBaseTableModel.UseOverflow = true;
					}
					else
					{
						oracleBaseTableModel.Mapping = true;
					}
				}
				oracleBaseTableModel.TablespaceName = reader.GetString(reader.GetOrdinal("TABLESPACE_NAME"));
				PhysicalOptions physicalOptions = new PhysicalOptions(true);
				// The physical options are read from the same row, with the server version number
				// passed in.
				physicalOptions.Initialize(reader, oracleBaseTableModel, this.GetServerInfo().ServerVersionNumber);
				oracleBaseTableModel.PhysicalOptions = physicalOptions;
			}
		}
	}
}
