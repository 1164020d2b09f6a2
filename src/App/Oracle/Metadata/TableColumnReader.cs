/*
 * ReadColumn builds the common column model, and this reader then adds table-column flags and
 * extras before attaching the column to its table by name. Several of these depend on server
 * properties or on optional result columns.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.DbObjects.Oracle;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace App.Oracle.Metadata
{
	internal class TableColumnReader : ColumnSourceBase
	{
		public TableColumnReader() : base(DbObjectType.Table, "Columns of Table")
		{
		}

		public override string GetQuery(string roleName)
		{
			return BuildQuery("Columns of Table", roleName);
		}

		public override void Read(IDataReader reader)
		{
			OracleColumnModel columnModel = ReadColumn(reader);

			// The && keeps USER_GENERATED unread on servers without the property, and IsSystem is
			// then false.
			columnModel.IsSystem = Context.ServerInfo.IsPropertySupported("SupportsSystemColumns")
									&& reader.GetString(reader.GetOrdinal("USER_GENERATED")) == "NO";

			columnModel.IsNestedTable = string.Equals(reader.GetString(reader.GetOrdinal("NESTED")), "YES",
				System.StringComparison.OrdinalIgnoreCase);

			int ordInVlCol = FindColumnOrdinal(reader, "VIRTUAL_COLUMN");

			// When VIRTUAL_COLUMN exists, DATA_DEFAULT is copied into ComputeExpression for every
			// column, virtual or not, with trailing newlines, tabs and spaces removed.
			if (ordInVlCol >= 0)
			{
				columnModel.IsVirtual = string.Equals(reader.GetString(ordInVlCol), "YES",
					System.StringComparison.OrdinalIgnoreCase);
				columnModel.ComputeExpression =
					reader.GetString(reader.GetOrdinal("DATA_DEFAULT")).TrimEnd(new char[]
					{
						'\n',
						'\r',
						'\t',
						' '
					});
			}

			columnModel.IsHidden =
				string.Equals(reader.GetString(reader.GetOrdinal("HIDDEN_COLUMN")), "YES",
					System.StringComparison.OrdinalIgnoreCase);

			// Identity options are built only for identity columns on servers that support them,
			// and they read their settings from the same row.
			if (Context.ServerInfo.IsPropertySupported("SupportsColumnIdentity") &&
				reader.GetString(reader.GetOrdinal("IDENTITY_COLUMN")).Equals("YES",
					System.StringComparison.CurrentCultureIgnoreCase))
			{
				OracleIdentityOptions identityOptions = new OracleIdentityOptions();
				identityOptions.Initialize(reader);
				columnModel.IdentityOptions = identityOptions;
			}

			columnModel.Description = reader.GetString(reader.GetOrdinal("COMMENTS"));

			// XML schema details need an XMLTYPE column, server support and an xmlschema result
			// column; an empty storage_type leaves StorageType as it was.
			if (columnModel.DataType.Name == "XMLTYPE"
				&& Context.ServerInfo.IsPropertySupported("SupportsXmlSchemaForXmlTypeColumns"))
			{
				ordInVlCol = FindColumnOrdinal(reader, "xmlschema");

				if (ordInVlCol > -1)
				{
					columnModel.XmlSchema = reader.GetString(ordInVlCol);
					columnModel.ElementName = reader.GetString(reader.GetOrdinal("element_name"));
					string storageType = reader.GetString(reader.GetOrdinal("storage_type"));

					if (!string.IsNullOrEmpty(storageType))
						columnModel.StorageType = OracleColumnStorageType.GetStorageTypeFromReaderString(storageType);
				}
			}

			string tableName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
			AttachModel(columnModel, tableName);
		}
	}
}
