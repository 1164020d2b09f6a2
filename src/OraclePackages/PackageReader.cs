/*
 * Creates a package model per result row under the database root model. When the row names a body,
 * it also attaches a package body model. BeforeFetch must run first, because it caches the
 * database model that Read uses for UIDs and the parent reference. The package itself is added to
 * the context, while the body is reachable only through the package's Body property.
 */
namespace OraclePackages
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

	internal class PackageReader : ObjectQueryReaderBase
	{
		public static string PackagesCategory = "Packages";

		/// <summary>
		/// Database root model set by BeforeFetch.
		/// </summary>
		private IDbObjectModel databaseModel;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PackageReader() : base(PackageReader.PackagesCategory)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string locationID)
		{
			return base.BuildQuery("Package", locationID);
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
			// Unlike the function reader, this name holds only a Name part, with no Schema part.
			objectModelName.Parts.Add("Name", dataReader.GetString(dataReader.GetOrdinal("object_name")));
			objectModelName.RootUID = (objectModelName.ParentUID = this.databaseModel.UID);
			OraclePackageModel oraclePackageModel = new OraclePackageModel(objectModelName, base.GetCurrentLocation());
			oraclePackageModel.Status = dataReader.GetString(dataReader.GetOrdinal("status"));
			oraclePackageModel.CreateDate = dataReader.GetDateTime(dataReader.GetOrdinal("created"));
			oraclePackageModel.ModifyDate = dataReader.GetDateTime(dataReader.GetOrdinal("last_ddl_time"));
			oraclePackageModel.Parent = base.GetReference(this.databaseModel.Name, DbObjectType.Database, null);
			oraclePackageModel.Parent.Object = this.databaseModel;
			base.AddModelToContext(oraclePackageModel, null);
			// A DBNull or empty body column means the package has no body, and Body is left unset.
			string @string = dataReader.IsDBNull(dataReader.GetOrdinal("body")) ? null : dataReader.GetString(dataReader.GetOrdinal("body"));
			if (!string.IsNullOrEmpty(@string))
			{
				ObjectModelName objectModelName2 = new ObjectModelName(base.Context.NameConverter);
				objectModelName2.Parts.Add("Name", @string);
				// The body's root and parent UIDs point to the package rather than the database,
				// so the body sits one level below the package.
				objectModelName2.RootUID = (objectModelName2.ParentUID = oraclePackageModel.UID);
				OraclePackageBodyModel oraclePackageBodyModel = new OraclePackageBodyModel(objectModelName2, base.GetCurrentLocation());
				oraclePackageBodyModel.Status = dataReader.GetString(dataReader.GetOrdinal("body_status"));
				// Body columns are read only when a body name is present. They carry their own
				// status and timestamps, separate from the package's.
				oraclePackageBodyModel.CreateDate = dataReader.GetDateTime(dataReader.GetOrdinal("body_created"));
				oraclePackageBodyModel.ModifyDate = dataReader.GetDateTime(dataReader.GetOrdinal("body_last_ddl_time"));
				// The body's parent reference is looked up as a Package by the package's name and
				// then bound to the package model just created.
				oraclePackageBodyModel.Parent = base.GetReference(oraclePackageModel.Name, DbObjectType.Package, null);
				oraclePackageBodyModel.Parent.Object = oraclePackageModel;
				oraclePackageModel.Body = oraclePackageBodyModel;
			}
		}
	}
}
