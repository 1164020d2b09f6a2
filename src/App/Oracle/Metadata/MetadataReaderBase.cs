/*
 * Shared helpers for the metadata readers. They build a query from a named dictionary query and
 * the connection's schema type, find a column ordinal, create references to schema-level and child
 * objects, and copy source text segments into model properties.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;

namespace App.Oracle.Metadata
{
	
	internal abstract class MetadataReaderBase : ModelLookupBase
	{
	
		public MetadataReaderBase(string query) : base(query)
		{
		}
		
		protected string BuildQuery(string spName, string objectName)
		{
			// GetLocation must return an IServerLocation, or the cast throws.
			return DictionaryQueries.BuildQuotedObjectName(spName, this.GetServerInfo(), ((IServerLocation)this.GetLocation()).Connection.SchemaType, objectName);
		}
		
		protected int FindColumnOrdinal(IDataReader reader, string column)
		{
			// Returns the first column whose name matches ignoring case, or -1 when none does.
			for (int i = 0; i < reader.FieldCount; i++)
			{
				if (string.Compare(reader.GetName(i), column, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return i;
				}
			}
			return -1;
		}
		
		protected IDbObjectReference CreateReference(string schemaName, string name, DbObjectType type, string description = null)
		{
			// The schema name becomes a local reference of type Database, which serves as the
			// parent.
			return new DbObjectReference
			{
Description = description,
Name = name,
Location = this.GetLocation(),
Type = type,
Parent = this.CreateLocalReference(schemaName, DbObjectType.Database, null)
			};
		}
		
		protected IDbObjectReference CreateChildReference(string schemaName, string tableName, string columnName, DbObjectType type, string description)
		{
			// The column reference hangs under a TableSource reference, which in turn hangs under
			// the schema.
			IDbObjectReference parent = this.CreateReference(schemaName, tableName, DbObjectType.TableSource, null);
			return new DbObjectReference
			{
Description = description,
Name = columnName,
Location = this.GetLocation(),
Parent = parent,
Type = type
			};
		}
		
		protected void ApplySourceOffsets(SourceObjectModel model, string definition)
		{
			model.DefinitionText = definition;
			foreach (PropertyOffset propertyOffset in base.Context.SourceHelper.GetSourceOffsets(model.Type, definition))
			{
				// Only spans of positive length are copied. For example, Start 7 and End 12 copy
				// five characters from index 7, while an empty or reversed span is skipped.
				int length = propertyOffset.End - propertyOffset.Start;
				if (length > 0)
				{
					string value = definition.Substring(propertyOffset.Start, length);
					model.Properties.SetProperty<string>(propertyOffset.PropertyKey, value);
				}
			}
		}
	}
}
