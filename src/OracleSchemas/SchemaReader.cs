/*
 * Creates one schema model per result row under the server root model. The schema whose name
 * equals the requested location ID becomes the context's root model. GetQuery records that
 * location ID and BeforeFetch caches the server model, so both must run before Read. Every schema
 * is added to the context with a parent reference that carries only the server type.
 */
namespace OracleSchemas
{
	using System;
	using System.Data;
	using System.Text;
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

	internal class SchemaReader : ObjectQueryReaderBase
	{
		private IDbObjectModel serverModel;

		/// <summary>
		/// Location ID captured in GetQuery and compared with each schema name in AddSchema.
		/// </summary>
		private string currentLocationID;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SchemaReader() : base("Schemas")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string locationID)
		{
			this.currentLocationID = locationID;
			return base.BuildQuery("Schema", locationID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.serverModel = base.Context.GetRootModel(DbObjectType.Server);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader dataReader)
		{
			ObjectModelName objectModelName = new ObjectModelName(base.Context.NameConverter);
			// The schema name is taken from the first column by position, not by column name.
			objectModelName.Parts.Add("Name", dataReader.GetString(0));
			objectModelName.RootUID = (objectModelName.ParentUID = this.serverModel.UID);
			OracleSchemaModel schema = new OracleSchemaModel(objectModelName, base.GetCurrentLocation());
			schema.Members.LoadUpMask = DbObjectType.Schema;
			this.AddSchema(schema);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSchema(IDbObjectModel schema)
		{
			// The match is ordinal and case-sensitive. With location ID HR, a row HR becomes the
			// root but a row hr does not, and if no row matches, the root is not changed here.
			if (string.Equals(schema.Name, this.currentLocationID, StringComparison.Ordinal))
			{
				base.Context.SetRootModel(schema);
			}
			// The parent reference carries only its type, with no name or object bound.
			schema.Parent = new DbObjectReference
			{
				Type = DbObjectType.Server
			};
			base.AddModelToContext(schema, null);
		}
	}
}
