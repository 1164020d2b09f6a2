/*
 * Creates one function model per result row and registers it under the database root model.
 * BeforeFetch must run before Read, because Read takes the schema name, the UIDs and the parent
 * from the database model cached there. Each model also gets its status and its creation and
 * last-DDL timestamps from the row.
 */
namespace OracleFunctions
{
	using System;
	using System.Data;
	using Devart.SytaTor;
	using Devart.SytaTor.Common.Oracle;
	using Devart.SytaTor.Data.Interfaces;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.Documenter;
	using Devart.SytaTor.Resources;
	using Devart.SytaTor.Resources.Oracle;
	using Devart.SytaTor.Utils;
	using System.Runtime.CompilerServices;
	using ObjectQueryBases;

	internal class FunctionReader : ObjectQueryReaderBase
	{
		public static string FunctionsCategory = "Functions";

		/// <summary>
		/// Database root model cached by BeforeFetch; it stays null until then.
		/// </summary>
		private IDbObjectModel databaseModel;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FunctionReader() : base(FunctionReader.FunctionsCategory)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string locationID)
		{
			return base.BuildQuery("Function", locationID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.databaseModel = base.Context.GetRootModel(DbObjectType.Database);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader dataReader)
		{
			ObjectModelName objectModelName = new ObjectModelName(base.Context.NameConverter);
			// The name has a Schema part set to the database model's name and a Name part from
			// object_name. Its root and parent UIDs both point to the database model.
			objectModelName.Parts.Add("Schema", this.databaseModel.Name);
			objectModelName.Parts.Add("Name", dataReader.GetString(dataReader.GetOrdinal("object_name")));
			objectModelName.RootUID = (objectModelName.ParentUID = this.databaseModel.UID);
			OracleFunctionModel oracleFunctionModel = new OracleFunctionModel(objectModelName, base.GetCurrentLocation());
			oracleFunctionModel.Status = dataReader.GetString(dataReader.GetOrdinal("status"));
			oracleFunctionModel.CreateDate = dataReader.GetDateTime(dataReader.GetOrdinal("created"));
			oracleFunctionModel.ModifyDate = dataReader.GetDateTime(dataReader.GetOrdinal("last_ddl_time"));
			// The parent reference is looked up by database name and then bound directly to the
			// cached model object.
			oracleFunctionModel.Parent = base.GetReference(this.databaseModel.Name, DbObjectType.Database, null);
			oracleFunctionModel.Parent.Object = this.databaseModel;
			base.AddModelToContext(oracleFunctionModel, null);
		}
	}
}
