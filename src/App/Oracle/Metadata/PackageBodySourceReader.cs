/*
 * Rebuilds package body source by appending each row's TEXT to the body of an already loaded
 * package. BeforeFetch fetches the Package collection and the database model, so packages must be
 * read first. Rows are concatenated in arrival order, so the query must return each body's lines
 * in sequence.
 */
using System.Data;

namespace App.Oracle.Metadata
{
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.DbObjects.Oracle;
	using Devart.SytaTor.Repository;

	internal class PackageBodySourceReader : CollectionReaderBase
	{
		private IDescribeModelCollection packages;

		/// <summary>
		/// Passed by reference to FindModel on each row, carrying its position between rows.
		/// </summary>
		private int lookupIndex;

		private IDbObjectModel databaseModel;

		public PackageBodySourceReader()
			: base(Devart.SytaTor.DbObjectType.ObjectTypeBody, "Package Body Source Text")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.packages = Context.GetCollection(this, DbObjectType.Package);
			this.databaseModel = Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string filter)
		{
			return this.BuildQuery("Package Body Source Text", filter);
		}

		public override void Read(IDataReader reader)
		{
			string name;
			name = reader.GetString(reader.GetOrdinal("NAME"));
			int ownerOrdinal;
			ownerOrdinal = this.FindColumnOrdinal(reader, "OWNER");
			string owner;
			// Without an OWNER column, the current database model's name is used as the owner.
			owner = ownerOrdinal == -1 ? this.databaseModel.Name : reader.GetString(ownerOrdinal);
			OraclePackageModel package = ModelLookupHelper.FindModel(this.packages, owner, name, ref this.lookupIndex) as OraclePackageModel;
			// Rows whose package is not in the collection are ignored.
			if (package != null)
			{
				string definitionText;
				definitionText = package.Body.DefinitionText;
				// The normalized text is appended to the existing definition, then written back
				// through the cache.
				definitionText += OracleSourceObjectUtils.NormalizeSources(reader.GetString(reader.GetOrdinal("TEXT")));
				package.Body.SetCachedString(OracleSourceBodyModel.BindingPropertyType.DefinitionText, definitionText, Cache);
			}
		}
	}
}
