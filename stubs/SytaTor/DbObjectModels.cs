// Stand-in for the maker's object-model base classes (Devart.SytaTor.DbObjectModels): the model
// every reader fills, names, references, members, numbered properties and cached strings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor.DbObjectModels
{
	/// <summary>
	/// Ids of the numbered model properties shared by all providers.
	/// </summary>
	public static class DbObjectModelPropertyID
	{
		public const byte Name = 0;
		public const byte Comment = 1;
		/// <summary>
		/// The source text of a view, routine, trigger or event.
		/// </summary>
		public const byte DefinitionText = 2;
		public const byte Description = 3;
		public const byte CreateDate = 4;
		public const byte ModifyDate = 5;
		public const byte Owner = 6;
		/// <summary>
		/// On a server model: the account the repository connected with. Readers of accounts and
		/// grants run only when it is known.
		/// </summary>
		public const byte ConnectedUser = 7;
	}

	/// <summary>
	/// Ids of numbered properties that only some kinds of object carry.
	/// </summary>
	public static class ObjectModelPropertyID
	{
		public const byte Encrypted = 20;
		public const byte IsWrapped = 21;
	}

	/// <summary>
	/// Builds a reference for a type name found in a script: (names, position, kind, description).
	/// </summary>
	public delegate IDbObjectReference ReferenceCreator(IList<string> names, TextSpan span, DbObjectType type, string description);

	/// <summary>
	/// A part of a source text that fills one numbered property.
	/// </summary>
	public struct PropertyOffset
	{
		public PropertyOffset(byte propertyKey, int start, int end)
		{
			PropertyKey = propertyKey;
			Start = start;
			End = end;
		}

		public byte PropertyKey;
		public int Start;
		public int End;
	}

	public static class CollectionUtils
	{
		public static IList<T> GetEmptyList<T>()
		{
			return EmptyList<T>.Instance;
		}

		private static class EmptyList<T>
		{
			public static readonly IList<T> Instance = new List<T>().AsReadOnly();
		}
	}

	/// <summary>
	/// The name of a model, as named parts ("Name", and for some providers "Schema"), with the UIDs
	/// of its root and parent.
	/// </summary>
	public class ObjectModelName
	{
		private readonly ISchemaObjectNameConverter converter;

		public ObjectModelName(ISchemaObjectNameConverter converter)
		{
			this.converter = converter;
			Parts = new Dictionary<string, string>();
		}

		public Dictionary<string, string> Parts { get; private set; }

		public string Name
		{
			get
			{
				string name;
				return Parts.TryGetValue("Name", out name) ? name : null;
			}
			set { Parts["Name"] = value; }
		}

		/// <summary>
		/// The name with its schema ("dbo.Orders") when the model has a "Schema" part (SQL Server);
		/// the name alone otherwise.
		/// </summary>
		public string FullName
		{
			get
			{
				string schema;
				return Parts.TryGetValue("Schema", out schema) && !string.IsNullOrEmpty(schema) ? schema + "." + Name : Name;
			}
		}

		/// <summary>
		/// The name as the server stores it (unquoted), for matching names typed by the user.
		/// </summary>
		public string ValidName
		{
			get
			{
				string name = Name;
				if (name == null || converter == null)
				{
					return name;
				}
				return converter.Validate(name, ValidateOptions.InformationSchemaCase);
			}
		}

		public string RootUID { get; set; }

		public string ParentUID { get; set; }

		public override string ToString()
		{
			return Name ?? string.Empty;
		}
	}

	/// <summary>
	/// Numbered values of a model.
	/// </summary>
	public class ModelProperties : IModelProperties
	{
		private readonly Dictionary<byte, object> values = new Dictionary<byte, object>();

		public T GetProperty<T>(byte key)
		{
			object value;
			if (!values.TryGetValue(key, out value) || value == null)
			{
				return default(T);
			}
			if (value is T)
			{
				return (T)value;
			}
			return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}

		public void SetProperty<T>(byte key, T value)
		{
			values[key] = value;
		}
	}

	/// <summary>
	/// The child models of a model, in the order they were added.
	/// </summary>
	public class ModelMembers : IModelMembers
	{
		private readonly List<IDbObjectModel> members = new List<IDbObjectModel>();

		public DbObjectType LoadUpMask { get; set; }

		public IList<IDbObjectModel> GetMembers()
		{
			return members.ToList();
		}

		/// <summary>
		/// Members whose kind is in type (a set such as Table|View matches both).
		/// </summary>
		public IList<IDbObjectModel> GetMembersOfType(DbObjectType type)
		{
			return members.Where(m => type != null && type.Contains(m.Type)).ToList();
		}

		public bool HasMemberOfType(DbObjectType type)
		{
			return members.Any(m => type != null && type.Contains(m.Type));
		}

		public void Add(IDbObjectModel member)
		{
			if (member != null && !members.Contains(member))
			{
				members.Add(member);
			}
		}

		public void Clear()
		{
			members.Clear();
		}

		public IEnumerator<IDbObjectModel> GetEnumerator()
		{
			return members.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// A reference by kind and name. Object is set by the reader or found by the repository that
	/// owns Location (see IReferenceResolver).
	/// </summary>
	public class DbObjectReference : IDbObjectReference
	{
		private IDbObjectModel target;

		public string Name { get; set; }

		public DbObjectType Type { get; set; }

		public string Description { get; set; }

		public ILocation Location { get; set; }

		public IDbObjectReference Parent { get; set; }

		public IDbObjectModel Object
		{
			get
			{
				if (target == null)
				{
					IReferenceResolver resolver = Location as IReferenceResolver;
					if (resolver != null)
					{
						target = resolver.Resolve(this);
					}
				}
				return target;
			}
			set { target = value; }
		}

		public IList<string> GetFullName()
		{
			List<string> names = new List<string>();
			for (IDbObjectReference reference = this; reference != null; reference = reference.Parent)
			{
				if (!string.IsNullOrEmpty(reference.Name))
				{
					names.Insert(0, reference.Name);
				}
			}
			return names;
		}

		public override string ToString()
		{
			return string.Join(".", GetFullName()) + " (" + Type + ")";
		}
	}

	/// <summary>
	/// Finds the model a reference names; implemented by the repository's locations.
	/// </summary>
	public interface IReferenceResolver
	{
		IDbObjectModel Resolve(IDbObjectReference reference);
	}

	/// <summary>
	/// Base of every model.
	/// </summary>
	public abstract class DbObjectModel : IDbObjectModel
	{
		private readonly ModelMembers members = new ModelMembers();
		private readonly ModelProperties properties = new ModelProperties();
		private readonly List<IDbObjectReference> references = new List<IDbObjectReference>();
		private readonly Dictionary<byte, string> cachedStrings = new Dictionary<byte, string>();

		protected DbObjectModel(ObjectModelName name, ILocation location)
		{
			ModelName = name ?? new ObjectModelName(null);
			Location = location;
		}

		public string UID { get; set; }

		public string RootUID
		{
			get { return ModelName.RootUID; }
			set { ModelName.RootUID = value; }
		}

		public string ParentUID
		{
			get { return ModelName.ParentUID; }
			set { ModelName.ParentUID = value; }
		}

		public IDbObjectReference Parent { get; set; }

		public virtual string Name
		{
			get { return ModelName.Name; }
			set { ModelName.Name = value; }
		}

		public abstract DbObjectType Type { get; }

		public bool IsSystem { get; set; }

		public ILocation Location { get; protected set; }

		public ObjectModelName ModelName { get; private set; }

		public IModelMembers Members
		{
			get { return members; }
		}

		public IModelProperties Properties
		{
			get { return properties; }
		}

		public IList<IDbObjectReference> References
		{
			get { return references; }
		}

		public string Description
		{
			get { return GetCachedString(DbObjectModelPropertyID.Description); }
			set { cachedStrings[DbObjectModelPropertyID.Description] = value; }
		}

		public void AddReference(IDbObjectReference reference)
		{
			if (reference != null)
			{
				references.Add(reference);
			}
		}

		/// <summary>
		/// Keeps a long text (source, comment) by key; equal texts share one instance through the
		/// repository's intern pool.
		/// </summary>
		public void SetCachedString(byte key, string value, IPropertiesCache cache)
		{
			InternPool pool = cache as InternPool;
			cachedStrings[key] = pool != null ? pool.Intern(value) : value;
		}

		public string GetCachedString(byte key)
		{
			string value;
			return cachedStrings.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// The name used in the model's UID; accounts add their host.
		/// </summary>
		public virtual string GetUidName()
		{
			return Name;
		}

		/// <summary>
		/// True when a reference written with this name means this model (accounts also answer
		/// to "name@host").
		/// </summary>
		public virtual bool MatchesReferenceName(string name)
		{
			return string.Equals(Name, name, StringComparison.Ordinal);
		}

		/// <summary>
		/// References held in properties of the model (targets, owners, data types), for the
		/// repository to resolve; the base returns References and Parent.
		/// </summary>
		public virtual IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in references)
			{
				yield return reference;
			}
		}

		public override string ToString()
		{
			return Type + " " + Name;
		}
	}

	/// <summary>
	/// A model with source text (view, routine, trigger, event).
	/// </summary>
	public abstract class SourceObjectModel : DbObjectModel
	{
		protected SourceObjectModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public string DefinitionText
		{
			get { return GetCachedString(DbObjectModelPropertyID.DefinitionText); }
			set { SetCachedString(DbObjectModelPropertyID.DefinitionText, value, null); }
		}

		public DateTime CreateDate { get; set; }

		public DateTime ModifyDate { get; set; }
	}

	/// <summary>
	/// A data type, referred to by columns and parameters.
	/// </summary>
	public class DataTypeModel : DbObjectModel
	{
		public DataTypeModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.DataType; }
		}

		public int? Precision { get; set; }

		public int? Scale { get; set; }

		public int? Length { get; set; }

		/// <summary>
		/// The type as written in a script: "decimal(10,2)", "varchar(40)".
		/// </summary>
		public virtual string GetFullTypeName()
		{
			if (Length.HasValue)
			{
				return Name + "(" + Length.Value + ")";
			}
			if (Precision.HasValue && Scale.HasValue)
			{
				return Name + "(" + Precision.Value + "," + Scale.Value + ")";
			}
			if (Precision.HasValue)
			{
				return Name + "(" + Precision.Value + ")";
			}
			return Name;
		}

		public override string ToString()
		{
			return GetFullTypeName();
		}
	}

	public abstract class ColumnModel : DbObjectModel
	{
		protected ColumnModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Column; }
		}

		public IDbObjectReference DataType { get; set; }

		public bool Nullable { get; set; }

		public string DefaultValue { get; set; }

		public bool IsPrimary { get; set; }

		public bool IsUnique { get; set; }

		public bool IsAutoIncrement { get; set; }

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (DataType != null)
			{
				yield return DataType;
			}
		}
	}

	public interface IIndexModel : IDbObjectModel
	{
		bool IsUnique { get; set; }
	}

	public abstract class IndexModel : DbObjectModel, IIndexModel
	{
		protected IndexModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Index; }
		}

		public bool IsUnique { get; set; }

		/// <summary>
		/// References added with description "Index_RelatedKey": the key this index serves.
		/// </summary>
		public IEnumerable<IDbObjectReference> RelatedKeys
		{
			get { return References.Where(r => r.Type == DbObjectType.UniqueKey); }
		}
	}

	public abstract class UniqueKeyModel : DbObjectModel
	{
		protected UniqueKeyModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.UniqueKey; }
		}

		public bool IsPrimary { get; set; }
	}

	public abstract class TriggerModel : SourceObjectModel
	{
		/// <summary>
		/// Cached-string keys of a trigger.
		/// </summary>
		public enum CachedIndex : byte
		{
			Body = DbObjectModelPropertyID.DefinitionText
		}

		protected TriggerModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Trigger; }
		}

		/// <summary>
		/// The table (or view) the trigger fires on.
		/// </summary>
		public IDbObjectReference Target { get; set; }

		public string Body
		{
			get { return GetCachedString((byte)CachedIndex.Body); }
		}

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (Target != null)
			{
				yield return Target;
			}
		}
	}

	/// <summary>
	/// A routine parameter (or its return value).
	/// </summary>
	public class ParameterModel : DbObjectModel
	{
		public ParameterModel(ILocation location)
			: base(new ObjectModelName(null), location)
		{
			Direction = ParameterDirection.Input;
		}

		public ParameterModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
			Direction = ParameterDirection.Input;
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Parameter; }
		}

		public ParameterDirection Direction { get; set; }

		public IDbObjectReference DataType { get; set; }

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (DataType != null)
			{
				yield return DataType;
			}
		}
	}
}
