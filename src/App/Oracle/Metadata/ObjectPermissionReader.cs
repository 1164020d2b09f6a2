/*
 * Builds GRANT permission models from object-privilege rows for either users or roles, filed under
 * the server root model. The constructor fixes the grantee type and the reader's label,
 * BeforeFetch caches the Server root model, and Read is then called once per row. Column grants
 * produce a three-level target chain, column, table and grantor schema, while grants on whole
 * objects produce a two-level chain whose object type comes from GetObjectType.
 */
using System;
using System.Data;

namespace App.Oracle.Metadata
{
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;

	internal class ObjectPermissionReader : MetadataReaderBase
	{
		/// <summary>
		/// Type given to each grantee reference; any value other than DbObjectType.User is labelled
		/// as role permissions.
		/// </summary>
		private DbObjectType ownerType;

		/// <summary>
		/// Server root model, set in BeforeFetch; Read uses its UID for every permission.
		/// </summary>
		private IDbObjectModel serverModel;

		public ObjectPermissionReader(DbObjectType ownerType)
			: base(ownerType == DbObjectType.User ? "User Object Permissions" : "Role Object Permissions")
		{
			this.ownerType = ownerType;
		}

		public override string GetQuery(string filter)
		{
			// The query key is this reader's Name, so user and role readers each fetch their own
			// query.
			return this.BuildQuery(this.Name, filter);
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.serverModel = Context.GetRootModel(DbObjectType.Server);
		}

		public override void Read(IDataReader reader)
		{
			OraclePermissionModel permission = new OraclePermissionModel(new ObjectModelName(Context.NameConverter), this.GetLocation());
			permission.PermissionType = "GRANT";

			permission.Action = reader.GetString(reader.GetOrdinal("privilege"));

			// Only a "YES" grantable value, in any case, sets AdminOption.
			permission.AdminOption = reader.GetString(reader.GetOrdinal("grantable")).Equals("YES", StringComparison.OrdinalIgnoreCase);

			string grantee;
			grantee = reader.GetString(reader.GetOrdinal("grantee"));
			permission.Owner = this.MakeReference(grantee, this.ownerType, "Parent");
			string objectType;
			objectType = reader.GetString(reader.GetOrdinal("object_type"));
			// For column grants, TABLE_NAME becomes the column's parent with type Unknown, and the
			// grantor is taken as the owning database of that table.
			if (objectType.Equals("column", StringComparison.OrdinalIgnoreCase))
			{
				string columnName;
				columnName = reader.GetString(reader.GetOrdinal("COLUMN_NAME"));
				permission.Target = this.MakeReference(columnName, DbObjectType.Column, null);
				string tableName;
				tableName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
				permission.Target.Parent = this.MakeReference(tableName, DbObjectType.Unknown, null);
				string grantor;
				grantor = reader.GetString(reader.GetOrdinal("grantor"));
				permission.Target.Parent.Parent = this.MakeReference(grantor, DbObjectType.Database, null);
			}
			else
			{
				string objectName;
				objectName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));
				// For non-column grants, the grantor is likewise used as the target's owning
				// database name.
				permission.Target = this.MakeReference(objectName, this.GetObjectType(objectType), null);
				string objectGrantor;
				objectGrantor = reader.GetString(reader.GetOrdinal("grantor"));
				permission.Target.Parent = this.MakeReference(objectGrantor, DbObjectType.Database, null);
			}
			// Every permission shares the server's UID as root and parent.
			permission.RootUID = permission.ParentUID = this.serverModel.UID;
			// The parent reference carries only the Server type, with no name.
			permission.Parent = new DbObjectReference() { Type = DbObjectType.Server };
			this.AddModel(permission, null);
		}

		/// <summary>
		/// Maps a privilege's object type text to DbObjectType by case-insensitive comparison,
		/// returning Unknown for any text not listed.
		/// </summary>
		private DbObjectType GetObjectType(string typeName)
		{
			if (string.Equals(typeName, "Table", StringComparison.OrdinalIgnoreCase))
			{
				return DbObjectType.Table;
			}
			if (string.Equals(typeName, "View", StringComparison.OrdinalIgnoreCase))
			{
				return DbObjectType.View;
			}
			if (string.Equals(typeName, "Package", StringComparison.OrdinalIgnoreCase))
			{
				return DbObjectType.Package;
			}
			if (string.Equals(typeName, "Function", StringComparison.OrdinalIgnoreCase))
			{
				return DbObjectType.Function;
			}
			if (string.Equals(typeName, "Procedure", StringComparison.OrdinalIgnoreCase))
			{
				return DbObjectType.Procedure;
			}
			if (string.Equals(typeName, "Sequence", StringComparison.OrdinalIgnoreCase))
			{
				return DbObjectType.Sequence;
			}
			// Spaces are removed first, so "MATERIALIZED VIEW" and "MaterializedView" both match.
			if (string.Equals(typeName.Replace(" ", string.Empty), "MaterializedView", StringComparison.OrdinalIgnoreCase))
			{
				return DbObjectType.MaterializedView;
			}
			if (string.Equals(typeName, "Type", StringComparison.OrdinalIgnoreCase))
			{
				return DbObjectType.Type;
			}
			if (string.Equals(typeName, "Synonym", StringComparison.OrdinalIgnoreCase))
			{
				return DbObjectType.Synonym;
			}
			return DbObjectType.Unknown;
		}
	}
}
