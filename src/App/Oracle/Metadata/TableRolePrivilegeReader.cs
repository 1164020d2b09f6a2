/*
 * Turns each row into a standalone GRANT permission model under the server, instead of attaching
 * it to an existing role. Its owner references the role, its target references the table, and the
 * table's parent references the owning schema as a Database. BeforeFetch must run before Read to
 * supply the server UID.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	
	internal class TableRolePrivilegeReader : MetadataReaderBase
	{
	
		public TableRolePrivilegeReader() : base("Table Role Privileges")
		{
		}
		
		public override string GetQuery(string nameSpace)
		{
			return this.BuildQuery("Table Role Privileges", nameSpace);
		}
		
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.serverModel = base.Context.GetRootModel(DbObjectType.Server);
		}
		
		public override void Read(IDataReader reader)
		{
			OraclePermissionModel oraclePermissionModel = new OraclePermissionModel(new ObjectModelName(base.Context.NameConverter), this.GetLocation());
			oraclePermissionModel.PermissionType = "GRANT";
			oraclePermissionModel.Action = reader.GetString(reader.GetOrdinal("PRIVILEGE"));
			string roleName = reader.GetString(reader.GetOrdinal("ROLE"));
			oraclePermissionModel.Owner = base.CreateLocalReference(roleName, DbObjectType.DatabaseRole, null);
			string tableName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
			oraclePermissionModel.Target = base.CreateLocalReference(tableName, DbObjectType.Table, null);
			string tableOwner = reader.GetString(reader.GetOrdinal("OWNER"));
			// The owner is attached as parent of the target reference, so the target names both
			// the schema and the table.
			oraclePermissionModel.Target.Parent = this.CreateLocalReference(tableOwner, DbObjectType.Database, null);
			// Root and parent UIDs both point at the server, matching the Server-typed parent
			// reference below.
			oraclePermissionModel.RootUID = (oraclePermissionModel.ParentUID = this.serverModel.UID);
			oraclePermissionModel.Parent = new DbObjectReference
			{
Type = DbObjectType.Server
			};
			this.AddModel(oraclePermissionModel, null);
		}
		
		private IDbObjectModel serverModel;
	}
}
