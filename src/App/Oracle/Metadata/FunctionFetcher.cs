/*
 * Builds one function model per row of the "Function" query and places it under the database root
 * model cached by BeforeFetch, which must therefore run before Read. The name combines the
 * database model's name as the "Schema" part with object_name.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class FunctionFetcher : MetadataReaderBase
	{
		/// <summary>
		/// Category name handed to the base constructor.
		/// </summary>
		public static string CategoryName = "Functions";

		private IDbObjectModel databaseModel;

		public FunctionFetcher() : base(CategoryName)
		{
		}

		public override string GetQuery(string safeUser)
		{
			return BuildQuery("Function", safeUser);
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			databaseModel = base.Context.GetRootModel(DbObjectType.Database);
		}

		public override void Read(IDataReader reader)
		{
			ObjectModelName objectModelName = new ObjectModelName(base.Context.NameConverter)
			{
				Parts = 
				{
					{ "Schema", databaseModel.Name },
					{
						"Name",
						reader.GetString(reader.GetOrdinal("object_name"))
					}
				}
			};
			objectModelName.RootUID = (objectModelName.ParentUID = databaseModel.UID);
			OracleFunctionModel oracleFunctionModel = new OracleFunctionModel(objectModelName, GetModelContext());
			oracleFunctionModel.Status = reader.GetString(reader.GetOrdinal("status"));
			// created and last_ddl_time are read directly with GetDateTime, with no DBNull
			// handling.
			oracleFunctionModel.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
			oracleFunctionModel.ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_ddl_time"));
			oracleFunctionModel.Parent = CreateReference(databaseModel.Name, DbObjectType.Database);
			oracleFunctionModel.Parent.Object = databaseModel;
			AddModel(oracleFunctionModel);
		}
	}
}
