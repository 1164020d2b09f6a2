/*
 * Creates an OracleObjectTypeModel from each row of the object type query, filed under the
 * database root model, and attaches a body model when the row names one. BeforeFetch must cache
 * the database model before Read runs. Only the object type goes through AddModel; the body is
 * reachable solely through the type's Body property.
 */
using System;
using System.Data;

namespace App.Oracle.Metadata
{
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.Shell;

	internal class ObjectTypeReader : MetadataReaderBase
	{
		/// <summary>
		/// Public and static, used as this reader's label.
		/// </summary>
		public static string ObjectTypesLabel = "Object Types";

		private IDbObjectModel databaseModel;

		public ObjectTypeReader()
			: base(ObjectTypesLabel)
		{
		}

		public override string GetQuery(string filter)
		{
			return this.BuildQuery("ObjectType", filter);
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.databaseModel = Context.GetRootModel(Devart.SytaTor.DbObjectType.Database);
		}

		public override void Read(IDataReader reader)
		{
			ObjectModelName modelName = new ObjectModelName(Context.NameConverter);
			modelName.Parts.Add("Name", reader.GetString(reader.GetOrdinal("type_name")));
			ObjectModelName nameRef = modelName;
			// Root and parent UID are both the database model's UID.
			nameRef.RootUID = nameRef.ParentUID = this.databaseModel.UID;
			OracleObjectTypeModel objectType = new OracleObjectTypeModel(modelName, this.GetLocation());
			objectType.Status = reader.GetString(reader.GetOrdinal("status"));
			objectType.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
			objectType.ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_ddl_time"));
			objectType.Parent = this.MakeReference(this.databaseModel.Name, DbObjectType.Database, null);
			objectType.Parent.Object = this.databaseModel;
			this.AddModel(objectType, null);
			// An empty body column means the type has no body, and Body is left unset.
			string bodyName = reader.GetString(reader.GetOrdinal("body"));
			if (!string.IsNullOrEmpty(bodyName))
			{
				ObjectModelName bodyModelName = new ObjectModelName(Context.NameConverter);
				bodyModelName.Parts.Add("Name", bodyName);
				// The body's root and parent UID are its object type's UID rather than the
				// database's.
				bodyModelName.RootUID = bodyModelName.ParentUID = objectType.UID;
				OracleTypeBodyModel body = new OracleTypeBodyModel(bodyModelName, this.GetLocation());
				body.Status = reader.GetString(reader.GetOrdinal("body_status"));
				body.CreateDate = reader.GetDateTime(reader.GetOrdinal("body_created"));
				body.ModifyDate = reader.GetDateTime(reader.GetOrdinal("body_last_ddl_time"));
				// The body's parent reference names the object type and points at it; the body
				// itself is not added as a separate model.
				body.Parent = this.MakeReference(objectType.Name, DbObjectType.ObjectType, null);
				body.Parent.Object = objectType;
				objectType.Body = body;
			}
		}
	}
}
