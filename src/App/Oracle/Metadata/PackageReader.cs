/*
 * Creates an OraclePackageModel from each row of the package query, filed under the database root
 * model, and attaches a body model when the row names one. BeforeFetch must cache the database
 * model before Read. Only the package goes through AddModel; its body lives in the Body property
 * and is later filled with source text by the body source reader.
 */
using System;
using System.Data;

namespace App.Oracle.Metadata
{
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.Shell;

	internal class PackageReader : MetadataReaderBase
	{
		/// <summary>
		/// Public and static, used as this reader's label.
		/// </summary>
		public static string PackagesLabel = "Packages";

		private IDbObjectModel databaseModel;

		public PackageReader()
			: base(PackagesLabel)
		{
		}

		public override string GetQuery(string filter)
		{
			return this.BuildQuery("Package", filter);
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.databaseModel = Context.GetRootModel(Devart.SytaTor.DbObjectType.Database);
		}

		public override void Read(IDataReader reader)
		{
			ObjectModelName modelName = new ObjectModelName(Context.NameConverter);
			modelName.Parts.Add("Name", reader.GetString(reader.GetOrdinal("object_name")));
			ObjectModelName nameRef = modelName;
			// Root and parent UID are both the database model's UID.
			nameRef.RootUID = nameRef.ParentUID = this.databaseModel.UID;
			OraclePackageModel package = new OraclePackageModel(modelName, this.GetLocation());
			package.Status = reader.GetString(reader.GetOrdinal("status"));
			package.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
			package.ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_ddl_time"));
			package.Parent = this.MakeReference(this.databaseModel.Name, DbObjectType.Database, null);
			package.Parent.Object = this.databaseModel;
			// The package is added before its body is built, so a package without a body is still
			// recorded.
			this.AddModel(package, null);
			// A NULL or empty body column leaves Body unset.
			string bodyName = reader.IsDBNull(reader.GetOrdinal("body")) ? null : reader.GetString(reader.GetOrdinal("body"));
			if (!string.IsNullOrEmpty(bodyName))
			{
				ObjectModelName bodyModelName = new ObjectModelName(Context.NameConverter);
				bodyModelName.Parts.Add("Name", bodyName);
				// The body's root and parent UID are the package's UID.
				bodyModelName.RootUID = bodyModelName.ParentUID = package.UID;
				OraclePackageBodyModel body = new OraclePackageBodyModel(bodyModelName, this.GetLocation());
				body.Status = reader.GetString(reader.GetOrdinal("body_status"));
				body.CreateDate = reader.GetDateTime(reader.GetOrdinal("body_created"));
				body.ModifyDate = reader.GetDateTime(reader.GetOrdinal("body_last_ddl_time"));
				body.Parent = this.MakeReference(package.Name, DbObjectType.Package, null);
				body.Parent.Object = package;
				package.Body = body;
			}

		}
	}
}
