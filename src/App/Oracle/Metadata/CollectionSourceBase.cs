/*
 * Base for readers whose rows attach data to models that other readers already loaded. BeforeFetch
 * gathers the collection for each parent type given to the constructor, and the lookup methods
 * search those collections by name, optionally within a schema. Each collection keeps a saved
 * position that is passed to the lookup helper and updated after a hit. ReadTypeReference turns a
 * row's type name and its scale, precision and length columns into a data type reference.
 * BeforeFetch has to run before any lookup, because lookupStates is created there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace App.Oracle.Metadata
{
	
	internal abstract class CollectionSourceBase : ModelReaderBase
	{
	
		protected CollectionSourceBase(string query, params DbObjectType[] parentTypes) : base(null, query)
		{
			this.parentTypes = parentTypes;
		}
		
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Rebuilt on every fetch, so positions saved in an earlier fetch do not carry over. A
			// type whose collection comes back null is left out, and FindByType then returns null
			// for it. A type listed twice in parentTypes makes SortedList.Add throw.
			this.lookupStates = new SortedList <DbObjectType, LookupState>();
			foreach (DbObjectType dbObjectType in this.parentTypes)
			{
				IDescribeModelCollection collection = base.Context.GetCollection(this, dbObjectType);
				if (collection != null)
				{
					this.lookupStates.Add(dbObjectType, new LookupState(collection, 0));
				}
			}
		}
		
		protected override IDbObjectModel FindModel(string parentName)
		{
			// A null schema makes TryFindInState match by name alone.
			return this.FindInAnyCollection(null, parentName);
		}
		
		protected IDbObjectModel FindByType(DbObjectType parentType, string schemaName, string parentName)
		{
			IDbObjectModel result;
			// Null when the type has no collection or the name is not found in it.
			if (!this.lookupStates.ContainsKey(parentType) || !this.TryFindInState(this.lookupStates[parentType], schemaName, parentName, out result))
			{
				return null;
			}
			return result;
		}
		
		protected IDbObjectModel FindInAnyCollection(string schemaName, string parentName)
		{
			// SortedList enumerates in key order. When a name exists under several parent types,
			// the one with the lowest DbObjectType wins, not the one listed first in the
			// constructor.
			foreach (KeyValuePair<DbObjectType, LookupState> keyValuePair in this.lookupStates)
			{
				IDbObjectModel result;
				if (this.TryFindInState(keyValuePair.Value, schemaName, parentName, out result))
				{
					return result;
				}
			}
			return null;
		}
		
		private bool TryFindInState(LookupState pos, string schemaName, string parentName, out IDbObjectModel fromList)
		{
			// The saved position goes to the helper by ref and is written back only on a hit, so a
			// miss leaves it where the last successful lookup put it.
			int index = pos.currentIndex;
			fromList = ((schemaName == null) ? ModelLookupHelper.FindModelByName(pos.collection, parentName, ref index) : ModelLookupHelper.FindModelByParent(pos.collection, schemaName, parentName, ref index));
			if (fromList != null)
			{
				pos.currentIndex = index;
				return true;
			}
			return false;
		}
		
		protected IDbObjectReference ReadTypeReference(IDataReader reader, string columnName)
		{
			// The context carries the type name into the ReferenceCreator callback. The callback
			// ignores the names list it receives and builds a reference with that name and the
			// requested type.
			CollectionSourceBase.DataTypeReferenceContext context = new CollectionSourceBase.DataTypeReferenceContext();
			context.typeName = reader.GetString(reader.GetOrdinal(columnName));
			IDbObjectReference dbObjectReference = base.Context.TypeHelper.CreateTypeReference(new List <string>
			{
context.typeName
			}, null, null, new ReferenceCreator(context.CreateReference));
			// Scale, precision and length are set only when the reference resolved to a data type
			// model; a DBNull column leaves the matching property unset.
			OracleDataTypeModel oracleDataTypeModel = (OracleDataTypeModel)dbObjectReference.Object;
			if (oracleDataTypeModel != null)
			{
				object value = reader.GetValue(reader.GetOrdinal("DATA_SCALE"));
				if (!Convert.IsDBNull(value))
				{
					oracleDataTypeModel.Scale = new int?(Convert.ToInt32(value));
				}
				value = reader.GetValue(reader.GetOrdinal("DATA_PRECISION"));
				if (!Convert.IsDBNull(value))
				{
					oracleDataTypeModel.Precision = new int?(Convert.ToInt32(value));
				}
				// At server version number 90000 or higher, a string type takes its length from
				// CHAR_LENGTH; if that column is DBNull the length stays unset and DATA_LENGTH is
				// not tried. Every other case uses DATA_LENGTH.
				if (base.Context.ServerInfo.ServerVersionNumber >= 90000 && oracleDataTypeModel.IsString)
				{
					value = reader.GetValue(reader.GetOrdinal("CHAR_LENGTH"));
					if (!Convert.IsDBNull(value))
					{
						oracleDataTypeModel.Length = new int?(reader.GetInt32(reader.GetOrdinal("CHAR_LENGTH")));
						return dbObjectReference;
					}
				}
				else
				{
					value = reader.GetValue(reader.GetOrdinal("DATA_LENGTH"));
					if (!Convert.IsDBNull(value))
					{
						oracleDataTypeModel.Length = new int?(reader.GetInt32(reader.GetOrdinal("DATA_LENGTH")));
					}
				}
			}
			return dbObjectReference;
		}
		
		private readonly DbObjectType[] parentTypes;
		
		/// <summary>
		/// Maps each parent type that had a collection to that collection and its saved lookup
		/// position; null until BeforeFetch runs.
		/// </summary>
		private SortedList <DbObjectType, LookupState> lookupStates;
		private sealed class DataTypeReferenceContext
		{
			public DataTypeReferenceContext()
			{
			}
			
			internal IDbObjectReference CreateReference(IList<string> names, TextSpan span, DbObjectType type, string description)
			{
				return new DbObjectReference
				{
Name = this.typeName,
Description = "DataType",
Type = type
				};
			}
			
			public string typeName;
		}
	}
}
