/*
 * Shared base for readers that turn query result rows into database object models. It resolves
 * query text for the current provider, schema type and location, and finds optional columns by
 * name. It also builds reference chains that link an object to its parents, and copies slices of
 * source text into model properties. Subclasses call these helpers from their own query and
 * row-reading overrides, and every helper relies on the current location and context held by the
 * base class.
 */
namespace ObjectQueryBases
{
	using System;
	using System.Data;
	using Devart.SytaTor;
	using Devart.SytaTor.Data.Interfaces;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.Documenter;
	using Devart.SytaTor.Utils;
	using System.Runtime.CompilerServices;

	internal abstract class ObjectQueryReaderBase : NamedQueryBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectQueryReaderBase(string name) : base(name)
		{
		}

		/// <summary>
		/// Passes the query name, the current provider, the schema type of the current location's
		/// connection and the location ID to QueryBuilder. The current location must be an
		/// IServerLocation, or the cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected string BuildQuery(string queryName, string locationID)
		{
			return QueryBuilder.GetQueryText(queryName, base.GetCurrentProvider(), ((IServerLocation)base.GetCurrentLocation()).Connection.SchemaType, locationID);
		}

		/// <summary>
		/// Scans the columns in order and returns the first whose name matches ignoring case, or -1
		/// if none does. Callers can use it to probe optional columns instead of GetOrdinal, which
		/// throws for a missing name. Example: with columns INDEX_NAME and logging, a search for
		/// LOGGING returns 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected int FindColumnIndex(IDataReader dataReader, string columnName)
		{
			for (int i = 0; i < dataReader.FieldCount; i++)
			{
				if (string.Compare(dataReader.GetName(i), columnName, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Builds a two-level chain. The reference for objName gets a parent reference of type
		/// Database named container, and both are tied to the current location.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IDbObjectReference CreateObjectReference(string container, string objName, DbObjectType objType, string description = null)
		{
			return new DbObjectReference
			{
				Description = description,
				Name = objName,
				Location = base.GetCurrentLocation(),
				Type = objType,
				Parent = base.GetReference(container, DbObjectType.Database, null)
			};
		}

		/// <summary>
		/// Builds a three-level chain: container as Database, then schemaName as TableSource, then
		/// objName. It reuses CreateObjectReference for the middle link, and only the innermost
		/// reference gets the description.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IDbObjectReference CreateChildReference(string container, string schemaName, string objName, DbObjectType objType, string description)
		{
			IDbObjectReference parent = this.CreateObjectReference(container, schemaName, DbObjectType.TableSource, null);
			return new DbObjectReference
			{
				Description = description,
				Name = objName,
				Location = base.GetCurrentLocation(),
				Parent = parent,
				Type = objType
			};
		}

		/// <summary>
		/// Stores the whole text as DefinitionText. Then, for each offset span the source helper
		/// returns for this model type, it copies the slice from Start to End into the property
		/// named by the span's key. Spans whose End is not greater than Start are skipped, and the
		/// others must lie inside the text or Substring throws. Example: Start 7 and End 12 store 5
		/// characters starting at index 7.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void ApplySourceOffsets(SourceObjectModel sourceModel, string sourceProperty)
		{
			sourceModel.DefinitionText = sourceProperty;
			foreach (PropertyOffset propertyOffset in base.Context.SourceHelper.GetSourceOffsets(sourceModel.Type, sourceProperty))
			{
				int num = propertyOffset.End - propertyOffset.Start;
				if (num > 0)
				{
					string value = sourceProperty.Substring(propertyOffset.Start, num);
					sourceModel.Properties.SetProperty<string>(propertyOffset.PropertyKey, value);
				}
			}
		}
	}
}
