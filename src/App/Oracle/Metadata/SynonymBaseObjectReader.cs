/*
 * Fills in the base object of each loaded synonym from its row, using the target's owner, name and
 * object type. The type text is recased to an upper first letter and lower rest before
 * DbObjectType.FromString parses it. Rows with an empty TABLE_NAME leave BaseObject unset.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class SynonymBaseObjectReader : CollectionReaderBase
	{
		public SynonymBaseObjectReader()
			: base(DbObjectType.Synonym, "Synonym Base Object Properties")
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery(Name, objectName);
		}

		public override void Read(IDataReader dr)
		{
			string synonymName = dr.GetString(dr.GetOrdinal("SYNONYM_NAME"));
			var synonym = (OracleSynonymModel)FindModel(synonymName);

			if (synonym != null)
			{
				string baseObjectType = dr.GetString(dr.GetOrdinal("OBJECT_TYPE")).ToLowerInvariant();
				if (!string.IsNullOrEmpty(baseObjectType))
				{
					// For example, TABLE becomes "table" and then "Table". An empty type skips
					// this step.
					baseObjectType = char.ToUpper(baseObjectType[0]) + baseObjectType.Substring(1);
				}
				string baseObjectOwner = dr.GetString(dr.GetOrdinal("TABLE_OWNER"));
				string baseObjectName = dr.GetString(dr.GetOrdinal("TABLE_NAME"));

				if (!string.IsNullOrEmpty(baseObjectName))
				{
					synonym.BaseObject = CreateReference(baseObjectOwner, baseObjectName, DbObjectType.FromString(baseObjectType), "TargetObject");
				}
			}
		}
	}
}
