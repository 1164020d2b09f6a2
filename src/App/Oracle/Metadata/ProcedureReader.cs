/*
 * Creates an OracleProcedureModel from each row of the procedure query, with the current database
 * model's name as its schema part and that model as parent. BeforeFetch must cache the database
 * model before Read is called. Each row is added through AddModel.
 */
using System;
using System.Data;

namespace App.Oracle.Metadata
{
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.Shell;

	internal class ProcedureReader : MetadataReaderBase
	{
		/// <summary>
		/// Public and static, used as this reader's label.
		/// </summary>
		public static string ProceduresLabel = "Procedures";

		private IDbObjectModel databaseModel;

		public ProcedureReader()
			: base(ProceduresLabel)
		{
		}

		public override string GetQuery(string filter)
		{
			return this.BuildQuery("Procedure", filter);
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.databaseModel = Context.GetRootModel(Devart.SytaTor.DbObjectType.Database);
		}

		public override void Read(IDataReader reader)
		{
			ObjectModelName modelName = new ObjectModelName(Context.NameConverter);
			modelName.Parts.Add("Schema", this.databaseModel.Name);
			modelName.Parts.Add("Name", reader.GetString(reader.GetOrdinal("object_name")));
			ObjectModelName nameRef = modelName;
			// Root and parent UID are both the database model's UID.
			nameRef.RootUID = nameRef.ParentUID = this.databaseModel.UID;
			OracleProcedureModel procedure = new OracleProcedureModel(modelName, this.GetLocation());
			procedure.Status = reader.GetString(reader.GetOrdinal("status"));
			procedure.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
			procedure.ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_ddl_time"));
			// The parent names the database model and points at the same instance.
			procedure.Parent = this.MakeReference(this.databaseModel.Name, DbObjectType.Database, null);
			procedure.Parent.Object = this.databaseModel;
			this.AddModel(procedure, null);
		}
	}
}
