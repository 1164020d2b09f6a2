/*
 * Creates a schema model under the server for each row, and makes the schema whose name equals the
 * requested name the root model. GetQuery records that name, so it must be called before Read.
 * BeforeFetch supplies the server model used for the UIDs.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class SchemaReader : MetadataReaderBase
	{
	
		public SchemaReader() : base("Schemas")
		{
		}
		
		public override string GetQuery(string objectName)
		{
			this.requestedSchemaName = objectName;
			return this.BuildQuery("Schema", objectName);
		}
		
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.serverModel = base.Context.GetRootModel(DbObjectType.Server);
		}
		
		public override void Read(IDataReader reader)
		{
			ObjectModelName objectModelName = new ObjectModelName(base.Context.NameConverter);
			// The name is read by position, from the first column.
			objectModelName.Parts.Add("Name", reader.GetString(0));
			ObjectModelName objectModelName2 = objectModelName;
			objectModelName2.RootUID = (objectModelName2.ParentUID = this.serverModel.UID);
			OracleSchemaModel oracleSchemaModel = new OracleSchemaModel(objectModelName, this.GetLocation());
			oracleSchemaModel.Members.LoadUpMask = DbObjectType.Schema;
			this.AddSchema(oracleSchemaModel);
		}
		
		private void AddSchema(IDbObjectModel schemaModel)
		{
			// Exact, case-sensitive match. Other schemas are still added, just not set as root.
			if (string.Equals(schemaModel.Name, this.requestedSchemaName, StringComparison.Ordinal))
			{
				this.Context.SetRootModel(schemaModel);
			}
			schemaModel.Parent = new DbObjectReference
			{
Type = DbObjectType.Server
			};
			this.AddModel(schemaModel, null);
		}
		
		private IDbObjectModel serverModel;
		
		private string requestedSchemaName;
	}
}
