using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Utils;

namespace App.Oracle.Metadata
{
	/// <summary>
	/// Reads the code dependencies of one schema (the dictionary's *_dependencies view, through the
	/// "Dependencies" query of DictionaryQueries) for OracleDependenciesBuilder: which object
	/// (view, routine, package, trigger, type ...) refers to which.
	/// </summary>
	internal class CodeDependencyReader
	{
		/// <summary>
		/// One row: Dependent depends on Referenced.
		/// </summary>
		internal sealed class Dependency
		{
			public DependencyEntry Dependent;

			public DependencyEntry Referenced;
		}

		/// <summary>
		/// The dependencies of the objects of schema context (and, with the all_/dba_ views, of the
		/// objects of other schemas on it), read through connection.
		/// </summary>
		public IEnumerable<Dependency> ReadDependencies(string context, IDataConnectionSupport connection, IDbObjectUIDGenerator uidGenerator)
		{
			List<Dependency> result = new List<Dependency>();
			IServerInformation serverInformation = connection.ServerInformation;
			if (serverInformation == null)
			{
				connection.Open();
				serverInformation = connection.ServerInformation;
			}
			string query = DictionaryQueries.BuildQuotedObjectName("Dependencies", serverInformation, connection.SchemaType, context);
			if (string.IsNullOrEmpty(query))
			{
				return result;
			}
			// The chain server / schema / object gives references the UIDs the repository gives
			// its models (the server model is named after the connection).
			DbObjectReference server = new DbObjectReference
			{
				Name = connection.DataConnection == null ? null : connection.DataConnection.Name,
				Type = DbObjectType.Server
			};
			QueryHelper.ExecuteReader(connection, query, reader =>
			{
				while (reader.Read())
				{
					DependencyEntry dependent = CreateEntry(server, Text(reader, "OWNER"), Text(reader, "NAME"), Text(reader, "TYPE"), null, uidGenerator);
					DependencyEntry referenced = CreateEntry(server, Text(reader, "REFERENCED_OWNER"), Text(reader, "REFERENCED_NAME"), Text(reader, "REFERENCED_TYPE"), Text(reader, "TYPECODE"), uidGenerator);
					if (dependent != null && referenced != null)
					{
						result.Add(new Dependency { Dependent = dependent, Referenced = referenced });
					}
				}
			});
			return result;
		}

		private static string Text(IDataReader reader, string column)
		{
			int ordinal = -1;
			for (int i = 0; i < reader.FieldCount; i++)
			{
				if (string.Equals(reader.GetName(i), column, StringComparison.OrdinalIgnoreCase))
				{
					ordinal = i;
					break;
				}
			}
			if (ordinal < 0 || reader.IsDBNull(ordinal))
			{
				return null;
			}
			return reader.GetString(ordinal);
		}

		/// <summary>
		/// The kind of a dictionary object type; a TYPE is an object type or, with TYPECODE
		/// COLLECTION, a VARRAY or nested table type.
		/// </summary>
		private static DbObjectType GetObjectType(string type, string typeCode)
		{
			string normalizedType = (type ?? string.Empty).Trim().ToUpperInvariant();
			switch (normalizedType)
			{
				case "TYPE":
					return string.Equals(typeCode, "COLLECTION", StringComparison.OrdinalIgnoreCase) ? DbObjectType.CollectionType | DbObjectType.UserTableType : DbObjectType.ObjectType;
				case "TYPE BODY":
					return DbObjectType.ObjectTypeBody;
				default:
					return DbObjectType.FromString(normalizedType);
			}
		}

		/// <summary>
		/// The type of the page a dependency entry is shown on: a body is documented with its
		/// specification.
		/// </summary>
		private static DbObjectType GetDocumentType(DbObjectType type)
		{
			if (type == DbObjectType.PackageBody)
			{
				return DbObjectType.Package;
			}
			if (type == DbObjectType.ObjectTypeBody)
			{
				return DbObjectType.ObjectType;
			}
			if (type.Contains(DbObjectType.CollectionType))
			{
				return DbObjectType.CollectionType;
			}
			return type;
		}

		private static DependencyEntry CreateEntry(DbObjectReference server, string owner, string name, string type, string typeCode, IDbObjectUIDGenerator uidGenerator)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			DbObjectType objectType = GetObjectType(type, typeCode);
			DbObjectReference schema = new DbObjectReference { Name = owner, Type = DbObjectType.Database, Parent = server };
			DbObjectReference reference = new DbObjectReference { Name = name, Type = objectType, Parent = schema };
			DbObjectReference document = new DbObjectReference { Name = name, Type = GetDocumentType(objectType), Parent = schema };
			return new DependencyEntry
			{
				Reference = reference,
				DocumentUID = uidGenerator == null ? null : uidGenerator.Generate(document)
			};
		}
	}

	/// <summary>
	/// One end of a code dependency: the object (Reference) and the UID of the page it is
	/// documented on (DocumentUID; a body's is its specification's).
	/// </summary>
	internal sealed class DependencyEntry
	{
		public IDbObjectReference Reference;

		public string DocumentUID;
	}
}
