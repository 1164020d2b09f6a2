/*
 * Rebuilds object type body source by appending each row's TEXT to the body of an already loaded
 * object type. BeforeFetch fetches the ObjectType collection and the database model, so the object
 * type reader must have filled that collection first. Rows are concatenated in the order they
 * arrive, so the query must return each body's lines in order.
 */
using System.Data;

namespace App.Oracle.Metadata
{
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.DbObjects.Oracle;
	using Devart.SytaTor.Repository;

	internal class ObjectTypeBodySourceReader : CollectionReaderBase
	{
		private IDescribeModelCollection objectTypes;

		/// <summary>
		/// Passed by reference to FindModel on every row, so its position carries over from one row
		/// to the next.
		/// </summary>
		private int lookupIndex;

		private IDbObjectModel databaseModel;

		public ObjectTypeBodySourceReader()
			: base(Devart.SytaTor.DbObjectType.ObjectTypeBody, "Object Type Body Source Text")
		{

		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.objectTypes = Context.GetCollection(this, DbObjectType.ObjectType);
			this.databaseModel = Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string filter)
		{
			return this.BuildQuery("Object Type Body Source Text", filter);
		}

		public override void Read(IDataReader reader)
		{
			string name = reader.GetString(reader.GetOrdinal("NAME"));
			int ownerOrdinal = this.FindColumnOrdinal(reader, "OWNER");
			// Without an OWNER column, the current database model's name is used as the owner.
			string owner = ownerOrdinal == -1 ? this.databaseModel.Name : reader.GetString(ownerOrdinal);
			OracleObjectTypeModel objectType = ModelLookupHelper.FindModel(this.objectTypes, owner, name, ref this.lookupIndex) as OracleObjectTypeModel;
			// Rows for an object type not found in the collection are skipped.
			if (objectType != null)
			{
				string definitionText = objectType.Body.DefinitionText;
				// Example: a body holding "A" and a row whose normalized text is "B" ends up as
				// "AB".
				definitionText += OracleSourceObjectUtils.NormalizeSources(reader.GetString(reader.GetOrdinal("TEXT")));
				objectType.Body.SetCachedString(OracleSourceBodyModel.BindingPropertyType.DefinitionText, definitionText, Cache);
			}
		}
	}
}
