// Stand-in for the maker's Oracle object models (Devart.SytaTor.DbObjectModels.Oracle): the models
// the Oracle readers fill (server, schema, users, roles, profiles, permissions, tables, views,
// columns, keys, indexes, routines, packages, types, triggers, sequences, materialized views and
// logs, synonyms, clusters, database links, XML schemas) with the members the readers set and the
// documenter's Oracle builders read. Child lists (columns, keys, indexes) are the model's members.
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor.DbObjectModels.Oracle
{
	/// <summary>
	/// How an account or role proves who it is.
	/// </summary>
	public enum Authentications
	{
		None,
		Password,
		External,
		Global
	}

	/// <summary>
	/// The Oracle server: the root of the server pass.
	/// </summary>
	public class OracleServerModel : DbObjectModel
	{
		public OracleServerModel(ILocation location)
			: base(new ObjectModelName(null), location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Server; }
		}

		/// <summary>
		/// Version number as the readers compare it: 12.1.0.2 is 121020.
		/// </summary>
		public int ServerVersion { get; set; }

		/// <summary>
		/// The connection's name.
		/// </summary>
		public string ServerName
		{
			get { return Name; }
			set { Name = value; }
		}

		/// <summary>
		/// The account the session runs as (SELECT USER FROM dual).
		/// </summary>
		public string CurrentUser { get; set; }

		/// <summary>
		/// The schemas (Oracle's databases).
		/// </summary>
		public IList<IDbObjectModel> Schemas
		{
			get { return Members.GetMembersOfType(DbObjectType.Database); }
		}

		public IList<IDbObjectModel> Users
		{
			get { return Members.GetMembersOfType(DbObjectType.User); }
		}

		public IList<IDbObjectModel> Roles
		{
			get { return Members.GetMembersOfType(DbObjectType.DatabaseRole); }
		}

		public IList<IDbObjectModel> Profiles
		{
			get { return Members.GetMembersOfType(DbObjectType.Profile); }
		}
	}

	/// <summary>
	/// A schema: what the documenter calls a database. Its members are the schema's objects.
	/// </summary>
	public class OracleSchemaModel : DbObjectModel
	{
		public OracleSchemaModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Database; }
		}
	}

	/// <summary>
	/// A grant: a system privilege (Action), a role (Action is the role) or a privilege on an object
	/// (Target) given to Owner.
	/// </summary>
	public class OraclePermissionModel : DbObjectModel
	{
		public OraclePermissionModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Permission; }
		}

		/// <summary>
		/// GRANT.
		/// </summary>
		public string PermissionType { get; set; }

		/// <summary>
		/// The privilege (CREATE SESSION, SELECT ...) or the granted role.
		/// </summary>
		public string Action { get; set; }

		/// <summary>
		/// WITH ADMIN OPTION (system privileges and roles) or WITH GRANT OPTION (object privileges).
		/// </summary>
		public bool AdminOption { get; set; }

		/// <summary>
		/// A granted role that is enabled by default.
		/// </summary>
		public bool DefaultOption { get; set; }

		/// <summary>
		/// The grantee (user or role).
		/// </summary>
		public IDbObjectReference Owner { get; set; }

		/// <summary>
		/// The object the privilege is on (a column has its table, the table its schema as parent).
		/// </summary>
		public IDbObjectReference Target { get; set; }

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (Owner != null)
			{
				yield return Owner;
			}
			if (Target != null)
			{
				yield return Target;
			}
		}

		public override string ToString()
		{
			return PermissionType + " " + Action + (Target != null ? " ON " + string.Join(".", Target.GetFullName()) : string.Empty) + (Owner != null ? " TO " + Owner.Name : string.Empty);
		}
	}

	/// <summary>
	/// A user or a role: its system privileges, the roles granted to it and, through the server,
	/// its object privileges.
	/// </summary>
	public abstract class OraclePrincipalModel : DbObjectModel
	{
		private readonly List<OraclePermissionModel> systemPermissions = new List<OraclePermissionModel>();
		private readonly List<OraclePermissionModel> rolesPermissions = new List<OraclePermissionModel>();

		protected OraclePrincipalModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		/// <summary>
		/// An Authentications name (None, Password, External, Global).
		/// </summary>
		public string Authentication { get; set; }

		public void AddSystemPermission(OraclePermissionModel permission)
		{
			if (permission != null)
			{
				permission.Owner = permission.Owner ?? new DbObjectReference { Name = Name, Type = Type, Location = Location };
				systemPermissions.Add(permission);
			}
		}

		public void AddRolesPermission(OraclePermissionModel permission)
		{
			if (permission != null)
			{
				permission.Owner = permission.Owner ?? new DbObjectReference { Name = Name, Type = Type, Location = Location };
				rolesPermissions.Add(permission);
			}
		}

		/// <summary>
		/// System privileges granted to this principal.
		/// </summary>
		public IEnumerable<OraclePermissionModel> SystemPrivileges
		{
			get { return systemPermissions; }
		}

		/// <summary>
		/// Roles granted to this principal (Action is the role).
		/// </summary>
		public IEnumerable<OraclePermissionModel> RolesPrivileges
		{
			get { return rolesPermissions; }
		}

		/// <summary>
		/// Privileges on objects granted to this principal: the server's permission models whose
		/// grantee is this principal.
		/// </summary>
		public IEnumerable<OraclePermissionModel> ObjectPrivileges
		{
			get
			{
				IDbObjectModel server = Parent != null ? Parent.Object : null;
				if (server == null)
				{
					return Enumerable.Empty<OraclePermissionModel>();
				}
				return server.Members.GetMembersOfType(DbObjectType.Permission).OfType<OraclePermissionModel>()
					.Where(p => p.Owner != null && p.Owner.Type == Type && string.Equals(p.Owner.Name, Name, StringComparison.Ordinal))
					.ToList();
			}
		}
	}

	public class OracleUserModel : OraclePrincipalModel
	{
		public OracleUserModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.User; }
		}

		public DateTime Created { get; set; }

		/// <summary>
		/// OPEN, LOCKED, EXPIRED ...
		/// </summary>
		public string AccountStatus { get; set; }

		public string DefaultTablespace { get; set; }

		public string TemporaryTablespace { get; set; }

		public string ExternalName { get; set; }

		/// <summary>
		/// The profile's name.
		/// </summary>
		public string Profile { get; set; }
	}

	public class OracleRoleModel : OraclePrincipalModel
	{
		public OracleRoleModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.DatabaseRole; }
		}

		/// <summary>
		/// NO, YES, EXTERNAL or GLOBAL as the dictionary says.
		/// </summary>
		public string PasswordRequired { get; set; }

		/// <summary>
		/// Users this role is granted to (references added by the role user privilege reader).
		/// </summary>
		public IEnumerable<IDbObjectReference> GrantedToUsers
		{
			get { return References.Where(r => r.Type == DbObjectType.User); }
		}
	}

	/// <summary>
	/// A profile: resource and password limits as the dictionary writes them (UNLIMITED, DEFAULT,
	/// a number).
	/// </summary>
	public class OracleProfileModel : DbObjectModel
	{
		public OracleProfileModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Profile; }
		}

		public string CpuPerSession { get; set; }

		public string CpuPerCall { get; set; }

		public string ConnectTime { get; set; }

		public string IdleTime { get; set; }

		public string SessionPerUser { get; set; }

		public string LocalReadsPerSession { get; set; }

		public string LocalReadsPerCall { get; set; }

		public string PrivateSga { get; set; }

		public string CompositeLimit { get; set; }

		public string PasswordLifeTime { get; set; }

		public string PasswordGraceTime { get; set; }

		public string PasswordReuseMax { get; set; }

		public string PasswordReuseTime { get; set; }

		public string PasswordVerifyFunction { get; set; }

		public string FailedLoginAttempts { get; set; }

		public string PasswordLockTime { get; set; }
	}

	/// <summary>
	/// A data type of a column, parameter or collection element, with the size read from the
	/// dictionary. The kind (string, number, date-time ...) follows from the name.
	/// </summary>
	public class OracleDataTypeModel : DataTypeModel
	{
		private static readonly HashSet<string> Strings = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"CHAR", "NCHAR", "VARCHAR", "VARCHAR2", "NVARCHAR2", "CHARACTER", "CHARACTER VARYING", "NATIONAL CHARACTER", "NATIONAL CHAR"
		};

		private static readonly HashSet<string> Floats = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"NUMBER", "FLOAT", "DECIMAL", "NUMERIC", "DEC"
		};

		private static readonly HashSet<string> Sized = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"RAW", "UROWID"
		};

		public OracleDataTypeModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		private string TypeName
		{
			get { return (Name ?? string.Empty).Trim(); }
		}

		/// <summary>
		/// Character types sized in characters or bytes (VARCHAR2, CHAR, NCHAR ...).
		/// </summary>
		public bool IsString
		{
			get { return Strings.Contains(TypeName); }
		}

		/// <summary>
		/// Numbers with precision and scale (NUMBER, FLOAT, DECIMAL).
		/// </summary>
		public bool IsFloat
		{
			get { return Floats.Contains(TypeName); }
		}

		/// <summary>
		/// TIMESTAMP, with or without a time zone (its precision is the fractional seconds).
		/// </summary>
		public bool IsTimeStamp
		{
			get { return TypeName.StartsWith("TIMESTAMP", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>
		/// INTERVAL YEAR TO MONTH or INTERVAL DAY TO SECOND.
		/// </summary>
		public bool IsInterval
		{
			get { return TypeName.StartsWith("INTERVAL", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>
		/// Types written without a size: DATE, LOBs, LONG, ROWID, BINARY_FLOAT, XMLTYPE and
		/// user-defined types.
		/// </summary>
		public bool IsNonDimentional
		{
			get { return !(IsString || IsFloat || IsTimeStamp || IsInterval || Sized.Contains(TypeName)); }
		}

		/// <summary>
		/// BYTE or CHAR length semantics of a string type, when known ("Byte", "Char").
		/// </summary>
		public string CharUsed { get; set; }

		/// <summary>
		/// The type as written in a script: NUMBER(10,2), VARCHAR2(40), TIMESTAMP(6) WITH TIME ZONE,
		/// INTERVAL DAY(2) TO SECOND(6).
		/// </summary>
		public override string GetFullTypeName()
		{
			string name = TypeName;
			if (IsInterval)
			{
				string upper = name.ToUpperInvariant();
				if (upper.StartsWith("INTERVAL DAY", StringComparison.Ordinal))
				{
					return "INTERVAL DAY" + (Precision.HasValue ? "(" + Precision.Value + ")" : string.Empty) + " TO SECOND" + (Scale.HasValue ? "(" + Scale.Value + ")" : string.Empty);
				}
				return "INTERVAL YEAR" + (Precision.HasValue ? "(" + Precision.Value + ")" : string.Empty) + " TO MONTH";
			}
			if (IsTimeStamp)
			{
				// TIMESTAMP(p) [WITH [LOCAL] TIME ZONE]: the fractional precision is the scale.
				int? fraction = Scale ?? Precision;
				string rest = name.Length > "TIMESTAMP".Length ? name.Substring("TIMESTAMP".Length) : string.Empty;
				return "TIMESTAMP" + (fraction.HasValue ? "(" + fraction.Value + ")" : string.Empty) + rest;
			}
			if (IsFloat)
			{
				if (!Precision.HasValue)
				{
					return name;
				}
				if (Scale.HasValue && Scale.Value != 0 && !string.Equals(name, "FLOAT", StringComparison.OrdinalIgnoreCase))
				{
					return name + "(" + Precision.Value + "," + Scale.Value + ")";
				}
				return name + "(" + Precision.Value + ")";
			}
			if (IsString || Sized.Contains(name))
			{
				// Arguments of routines have no length (the dictionary gives 0).
				if (!Length.HasValue || Length.Value <= 0)
				{
					return name;
				}
				string semantics = IsString && string.Equals(CharUsed, "Char", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("N", StringComparison.OrdinalIgnoreCase) ? " CHAR" : string.Empty;
				return name + "(" + Length.Value + semantics + ")";
			}
			return name;
		}
	}

	/// <summary>
	/// A column of a table, view, materialized view (log) or cluster.
	/// </summary>
	public class OracleColumnModel : ColumnModel
	{
		/// <summary>
		/// A column is nullable until the reader says otherwise (view columns are not asked).
		/// </summary>
		public OracleColumnModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
			Nullable = true;
		}

		/// <summary>
		/// The owner of a user-defined data type.
		/// </summary>
		public string DataTypeOwner { get; set; }

		/// <summary>
		/// "Byte" or "Char" length semantics (empty when not given).
		/// </summary>
		public string CharUsed { get; set; }

		/// <summary>
		/// The sequence a DEFAULT seq.NEXTVAL names.
		/// </summary>
		public IDbObjectReference SequenceAsDefaultValue { get; set; }

		/// <summary>
		/// A REF column.
		/// </summary>
		public bool IsReference { get; set; }

		/// <summary>
		/// DEFAULT ON NULL (12c); null when the server does not have it.
		/// </summary>
		public bool? IsDefaultOnNulls { get; set; }

		public bool IsVirtual { get; set; }

		/// <summary>
		/// The expression of a virtual column.
		/// </summary>
		public string ComputeExpression { get; set; }

		public bool IsHidden { get; set; }

		/// <summary>
		/// A GENERATED ... AS IDENTITY column's options; null for other columns.
		/// </summary>
		public OracleIdentityOptions IdentityOptions { get; set; }

		public bool IsNestedTable { get; set; }

		/// <summary>
		/// The storage table of a nested table column.
		/// </summary>
		public string NestedTableName { get; set; }

		public string NestedTableStorageSpec { get; set; }

		public string NestedTableReturnAs { get; set; }

		/// <summary>
		/// XMLTYPE columns: the XML schema, its element and the storage.
		/// </summary>
		public string XmlSchema { get; set; }

		public string ElementName { get; set; }

		public OracleColumnStorageType StorageType { get; set; }

		/// <summary>
		/// The data type as written in a script (VARCHAR2(40 CHAR), NUMBER(10,2)).
		/// </summary>
		public string GetFullTypeName()
		{
			if (DataType == null)
			{
				return string.Empty;
			}
			OracleDataTypeModel type = DataType.Object as OracleDataTypeModel;
			if (type != null)
			{
				type.CharUsed = CharUsed;
				return type.GetFullTypeName();
			}
			DataTypeModel plain = DataType.Object as DataTypeModel;
			return plain != null ? plain.GetFullTypeName() : DataType.Name;
		}

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (SequenceAsDefaultValue != null)
			{
				yield return SequenceAsDefaultValue;
			}
		}
	}

	/// <summary>
	/// What a table, materialized view and cluster share: storage, parallelism, temporary and
	/// index-organized settings, and the columns, keys and indexes among its members.
	/// </summary>
	public abstract class OracleBaseTableModel : DbObjectModel
	{
		private readonly List<string> clusteredColumns = new List<string>();

		protected OracleBaseTableModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public string Status { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime ModifyDate { get; set; }

		public string TablespaceName { get; set; }

		public PhysicalOptions PhysicalOptions { get; set; }

		/// <summary>
		/// Index-organized; null when the server does not say.
		/// </summary>
		public bool? IsIndexOrganized { get; set; }

		/// <summary>
		/// Index-organized tables: PCTTHRESHOLD, the INCLUDING column (0-based, -1 none), and
		/// whether an overflow segment or a mapping table exists.
		/// </summary>
		public int Threshold { get; set; }

		public int IncludeColumnIndex { get; set; }

		public bool UseOverflow { get; set; }

		public bool Mapping { get; set; }

		public bool IsTemporary { get; set; }

		/// <summary>
		/// ON COMMIT PRESERVE ROWS (session) rather than DELETE ROWS (transaction).
		/// </summary>
		public bool IsTemporarySession { get; set; }

		/// <summary>
		/// The cluster the table is stored in.
		/// </summary>
		public IDbObjectReference Cluster { get; set; }

		/// <summary>
		/// The table's columns that map to the cluster key.
		/// </summary>
		public IList<string> ClusteredColumnsOfTable
		{
			get { return clusteredColumns; }
		}

		public string Degree { get; set; }

		public string Instances { get; set; }

		public string Caching { get; set; }

		public string Logging { get; set; }

		public bool IsPartitioned { get; set; }

		public bool? IsReadOnly { get; set; }

		public bool? IsRowMovement { get; set; }

		public IList<IDbObjectModel> Columns
		{
			get { return Members.GetMembersOfType(DbObjectType.Column); }
		}

		/// <summary>
		/// Primary, unique, check and foreign keys.
		/// </summary>
		public IList<IDbObjectModel> Constraints
		{
			get { return Members.GetMembersOfType(DbObjectType.UniqueKey | DbObjectType.CheckConstraint | DbObjectType.ForeignKey); }
		}

		public IList<IDbObjectModel> Indexes
		{
			get { return Members.GetMembersOfType(DbObjectType.Index); }
		}

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (Cluster != null)
			{
				yield return Cluster;
			}
		}
	}

	/// <summary>
	/// CLUSTERING BY ... of a table (12.1.0.2 attribute clustering).
	/// </summary>
	public class OracleAttributeClusteredClause
	{
		/// <summary>
		/// LINEAR or INTERLEAVED.
		/// </summary>
		public string AttributeClusteredType { get; set; }

		public bool IsLoad { get; set; }

		public bool IsDatamovement { get; set; }

		public bool IsWithZonemap { get; set; }

		/// <summary>
		/// BY ... ORDER column groups, by group id.
		/// </summary>
		public Dictionary<int, List<OracleAttributeClusteredOrderOptions>> AttributeClusteredOrders { get; set; }

		/// <summary>
		/// JOIN dimension ON ... column pairs, by dimension.
		/// </summary>
		public Dictionary<int, List<OracleAttributeClusteredJoinOptions>> AttributeClusteredJoins { get; set; }
	}

	public class OracleAttributeClusteredOrderOptions
	{
		public int Position { get; set; }

		/// <summary>
		/// The column (its parent the table, the table's the schema).
		/// </summary>
		public IDbObjectReference DetailColumn { get; set; }
	}

	public class OracleAttributeClusteredJoinOptions
	{
		public IDbObjectReference Dimension { get; set; }

		public IDbObjectReference LeftColumn { get; set; }

		public IDbObjectReference RightColumn { get; set; }
	}

	public class OracleTableModel : OracleBaseTableModel
	{
		private readonly OracleAttributeClusteredClause attributeClustered = new OracleAttributeClusteredClause();

		public OracleTableModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Table; }
		}

		/// <summary>
		/// An object table (OF type): the type, or for an XMLType table its XML schema.
		/// </summary>
		public bool IsObjectBased { get; set; }

		public string ObjectName { get; set; }

		public string ObjectOwnerName { get; set; }

		/// <summary>
		/// OBJECT IDENTIFIER IS PRIMARY KEY.
		/// </summary>
		public bool ObjectIdentifierIsPrimaryKey { get; set; }

		public bool IsXmlTypeTable { get; set; }

		public string ElementName { get; set; }

		/// <summary>
		/// XMLType storage (OBJECT-RELATIONAL, CLOB, BINARY).
		/// </summary>
		public string StorageType { get; set; }

		/// <summary>
		/// The storage table of the nested table column, when the table has one.
		/// </summary>
		public string NestedTableName { get; set; }

		public bool IsCompression { get; set; }

		public bool IsBackedUp { get; set; }

		public string FlashbackArchiveName { get; set; }

		/// <summary>
		/// RESULT_CACHE mode (DEFAULT, FORCE).
		/// </summary>
		public string ResultCache { get; set; }

		public bool IsAttributeClustered { get; set; }

		public OracleAttributeClusteredClause AttributeClusteredClause
		{
			get { return attributeClustered; }
		}
	}

	public class OracleMaterializedViewModel : OracleBaseTableModel
	{
		/// <summary>
		/// Keys of the cached texts of a materialized view.
		/// </summary>
		public static class BindingPropertyType
		{
			/// <summary>
			/// The defining query.
			/// </summary>
			public const byte DefinitionText = DbObjectModelPropertyID.DefinitionText;
		}

		public OracleMaterializedViewModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.MaterializedView; }
		}

		/// <summary>
		/// The defining query.
		/// </summary>
		public string DefinitionText
		{
			get { return GetCachedString(BindingPropertyType.DefinitionText); }
		}

		/// <summary>
		/// IMMEDIATE, DEFERRED or PREBUILT.
		/// </summary>
		public string BuildMode { get; set; }

		public string Compression { get; set; }

		public int Error { get; set; }

		public string FastRefreshable { get; set; }

		public DateTime LastRefreshDate { get; set; }

		public string LastRefreshType { get; set; }

		public string MasterRollbackSegment { get; set; }

		/// <summary>
		/// The NEXT date expression of the refresh (empty when none).
		/// </summary>
		public string Next { get; set; }

		/// <summary>
		/// START WITH of the refresh; DateTime.MinValue when none.
		/// </summary>
		public DateTime StartWith { get; set; }

		/// <summary>
		/// Built on a prebuilt table whose state is unknown; null before 10g.
		/// </summary>
		public bool? IsRebuilt { get; set; }

		/// <summary>
		/// COMPLETE, FAST, FORCE, NEVER (the REFRESH_METHOD column).
		/// </summary>
		public string RefreshMethod { get; set; }

		/// <summary>
		/// DEMAND, COMMIT, NEVER.
		/// </summary>
		public string RefreshMode { get; set; }

		public string RefreshType { get; set; }

		public string RewriteCapability { get; set; }

		public bool RewriteEnabled { get; set; }

		public bool OnQueryComputation { get; set; }

		public DateTime StaleSince { get; set; }

		public string Staleness { get; set; }

		public bool IsUpdatable { get; set; }

		public string UpdateLog { get; set; }

		/// <summary>
		/// USING INDEX (true) or USING NO INDEX.
		/// </summary>
		public bool IsUseIndex { get; set; }
	}

	/// <summary>
	/// A view; its text (without the WITH CHECK OPTION / READ ONLY clause) is DefinitionText.
	/// </summary>
	public class OracleViewModel : SourceObjectModel
	{
		private readonly List<string> originalColumnNames = new List<string>();

		public OracleViewModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.View; }
		}

		public string Status { get; set; }

		public bool IsEditioning { get; set; }

		/// <summary>
		/// Object views: WITH OBJECT IDENTIFIER text, the type and its owner.
		/// </summary>
		public string OidText { get; set; }

		public string TypeText { get; set; }

		public string ViewType { get; set; }

		public string ViewTypeOwner { get; set; }

		/// <summary>
		/// "Read Only", "With Check Option", both joined by ", ", or empty.
		/// </summary>
		public string Restrictions { get; set; }

		/// <summary>
		/// The named WITH CHECK OPTION / READ ONLY constraint, when the query gives one.
		/// </summary>
		public OracleCheckConstraintModel Constraint { get; set; }

		/// <summary>
		/// The result column names of the view's query, as the server describes them.
		/// </summary>
		public IList<string> OriginalColumnNames
		{
			get { return originalColumnNames; }
		}

		public IList<IDbObjectModel> Columns
		{
			get { return Members.GetMembersOfType(DbObjectType.Column); }
		}
	}

	/// <summary>
	/// Primary and unique keys.
	/// </summary>
	public class OracleUniqueKeyModel : UniqueKeyModel
	{
		public OracleUniqueKeyModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public bool IsEnabled { get; set; }

		public bool IsValidate { get; set; }

		public bool IsRely { get; set; }

		/// <summary>
		/// DEFERRABLE or NOT DEFERRABLE.
		/// </summary>
		public string Deferrable { get; set; }

		/// <summary>
		/// IMMEDIATE or DEFERRED.
		/// </summary>
		public string Deferred { get; set; }

		public bool IsBad { get; set; }

		/// <summary>
		/// USER NAME or GENERATED NAME.
		/// </summary>
		public string Generated { get; set; }

		public DateTime Modified { get; set; }

		/// <summary>
		/// Key column names (references with description TargetColumns).
		/// </summary>
		public IEnumerable<string> ColumnNames
		{
			get { return References.Where(r => r.Description == "TargetColumns").Select(r => r.Name); }
		}
	}

	public class OracleCheckConstraintModel : DbObjectModel
	{
		public OracleCheckConstraintModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.CheckConstraint; }
		}

		/// <summary>
		/// The condition (SEARCH_CONDITION).
		/// </summary>
		public string LogicalExpression { get; set; }

		public bool IsEnabled { get; set; }

		public bool IsValidate { get; set; }

		public bool IsRely { get; set; }

		public string Deferrable { get; set; }

		public string Deferred { get; set; }

		public bool IsBad { get; set; }

		public string Generated { get; set; }

		public DateTime Modified { get; set; }
	}

	public class OracleForeignKeyModel : DbObjectModel
	{
		public OracleForeignKeyModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.ForeignKey; }
		}

		/// <summary>
		/// The referenced table (its parent the referenced schema).
		/// </summary>
		public IDbObjectReference TargetTable { get; set; }

		/// <summary>
		/// The referenced key's name.
		/// </summary>
		public string ReferencedConstraintName { get; set; }

		/// <summary>
		/// CASCADE, SET NULL or NO ACTION.
		/// </summary>
		public string DeleteRule { get; set; }

		public bool IsEnabled { get; set; }

		public bool IsValidate { get; set; }

		public bool IsRely { get; set; }

		public string Deferrable { get; set; }

		public string Deferred { get; set; }

		public bool IsBad { get; set; }

		public string Generated { get; set; }

		public DateTime Modified { get; set; }

		/// <summary>
		/// The key's own columns (references with description FK_OwnColumn).
		/// </summary>
		public IEnumerable<string> ColumnNames
		{
			get { return References.Where(r => r.Description == "FK_OwnColumn").Select(r => r.Name); }
		}

		/// <summary>
		/// The referenced columns (references with description FK_ReferencesColumn).
		/// </summary>
		public IEnumerable<string> ReferencedColumnNames
		{
			get { return References.Where(r => r.Description == "FK_ReferencesColumn").Select(r => r.Name); }
		}

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (TargetTable != null)
			{
				yield return TargetTable;
			}
		}
	}

	public enum IndexTypes
	{
		Normal,
		Bitmap,
		FunctionBasedNormal,
		FunctionBasedBitmap,
		Domain,
		IotTop,
		Lob,
		FunctionNormal = FunctionBasedNormal,
		FunctionBitmap = FunctionBasedBitmap
	}

	public enum SortDirection
	{
		Ascending,
		Descending,
		Asc = Ascending,
		Desc = Descending
	}

	/// <summary>
	/// Index columns in key order with their direction; a column may appear more than once.
	/// </summary>
	public class IndexSortOrders : List<KeyValuePair<string, SortDirection>>
	{
		public void Add(string column, SortDirection direction)
		{
			Add(new KeyValuePair<string, SortDirection>(column, direction));
		}
	}

	public class OracleIndexModel : IndexModel
	{
		private readonly IndexSortOrders sortOrders = new IndexSortOrders();

		public OracleIndexModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public IndexTypes IndexType { get; set; }

		public bool IsBitmap { get; set; }

		public bool IsReverse { get; set; }

		public bool IsGenerated { get; set; }

		public bool? IsVisible { get; set; }

		public string TablespaceName { get; set; }

		public string Logging { get; set; }

		public string Degree { get; set; }

		public string Instances { get; set; }

		public bool IsPartitioned { get; set; }

		public string Status { get; set; }

		/// <summary>
		/// ENABLED or DISABLED; Compress is the prefix length when enabled.
		/// </summary>
		public string CompressionState { get; set; }

		public int Compress { get; set; }

		/// <summary>
		/// Domain indexes: the indextype, its owner and PARAMETERS.
		/// </summary>
		public string IndexTypeOwner { get; set; }

		public string IndexTypeName { get; set; }

		public string Parameters { get; set; }

		public bool IsJsonSearch { get; set; }

		public PhysicalOptions PhysicalOptions { get; set; }

		/// <summary>
		/// Indexed columns (validated names) in key order with their direction.
		/// </summary>
		public IndexSortOrders SortOrders
		{
			get { return sortOrders; }
		}
	}

	/// <summary>
	/// A stored program unit with a status: procedures, functions, packages, types and their bodies.
	/// Routines declared in a package carry their overload number.
	/// </summary>
	public abstract class OracleSourceObjectModel : SourceObjectModel, IDbObjectModel
	{
		protected OracleSourceObjectModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public string Status { get; set; }

		/// <summary>
		/// The overload number of a packaged routine (empty when not overloaded).
		/// </summary>
		public string Overload { get; set; }

		/// <summary>
		/// True when the source is wrapped (obfuscated by the server).
		/// </summary>
		public bool Encrypted
		{
			get { return Properties.GetProperty<bool>(ObjectModelPropertyID.Encrypted); }
		}

		/// <summary>
		/// The source readers keep a program unit's text under the key
		/// DbObjectModelPropertyID.Description (the maker's key for an object's text); here that
		/// text is the definition, so it is kept as DefinitionText.
		/// </summary>
		void IDbObjectModel.SetCachedString(byte key, string value, IPropertiesCache cache)
		{
			SetCachedString(key == DbObjectModelPropertyID.Description ? DbObjectModelPropertyID.DefinitionText : key, value, cache);
		}
	}

	public class OracleProcedureModel : OracleSourceObjectModel
	{
		public OracleProcedureModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Procedure; }
		}
	}

	public class OracleFunctionModel : OracleSourceObjectModel
	{
		public OracleFunctionModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Function; }
		}
	}

	/// <summary>
	/// A specification with an optional body: packages and object types.
	/// </summary>
	public abstract class OracleSourceModel : OracleSourceObjectModel
	{
		protected OracleSourceModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		/// <summary>
		/// The body, or null when there is none.
		/// </summary>
		public abstract OracleSourceBodyModel SourceBody { get; }
	}

	/// <summary>
	/// A package body or type body; its source is DefinitionText.
	/// </summary>
	public abstract class OracleSourceBodyModel : OracleSourceObjectModel
	{
		/// <summary>
		/// Keys of the cached texts of a body.
		/// </summary>
		public static class BindingPropertyType
		{
			public const byte DefinitionText = DbObjectModelPropertyID.DefinitionText;
		}

		protected OracleSourceBodyModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}
	}

	public class OraclePackageBodyModel : OracleSourceBodyModel
	{
		public OraclePackageBodyModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.PackageBody; }
		}
	}

	public class OraclePackageModel : OracleSourceModel
	{
		public OraclePackageModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Package; }
		}

		public OraclePackageBodyModel Body { get; set; }

		public override OracleSourceBodyModel SourceBody
		{
			get { return Body; }
		}

		/// <summary>
		/// The procedures and functions the package declares (references with description
		/// TargetProcedure; Object is the routine's model).
		/// </summary>
		public IEnumerable<IDbObjectReference> ProcAndFunc
		{
			get { return References.Where(r => r.Description == "TargetProcedure"); }
		}
	}

	public class OracleTypeBodyModel : OracleSourceBodyModel
	{
		public OracleTypeBodyModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.ObjectTypeBody; }
		}
	}

	/// <summary>
	/// CREATE TYPE ... AS OBJECT, with its body when it has one.
	/// </summary>
	public class OracleObjectTypeModel : OracleSourceModel
	{
		public OracleObjectTypeModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.ObjectType; }
		}

		public OracleTypeBodyModel Body { get; set; }

		public override OracleSourceBodyModel SourceBody
		{
			get { return Body; }
		}
	}

	/// <summary>
	/// A collection type: VARRAY (OracleArrayTypeModel) or nested TABLE (OracleTableTypeModel) of
	/// an element type.
	/// </summary>
	public abstract class OracleTypeModel : DbObjectModel
	{
		protected OracleTypeModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public string Status { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime ModifyDate { get; set; }

		/// <summary>
		/// A user-defined element type's name and owner (empty for built-in element types).
		/// </summary>
		public string TypeName { get; set; }

		public string TypeOwner { get; set; }

		/// <summary>
		/// REF or POINTER when the elements are references.
		/// </summary>
		public string TypeModification { get; set; }

		/// <summary>
		/// The VARRAY limit (0 for a nested table type).
		/// </summary>
		public int ArraySize { get; set; }

		/// <summary>
		/// The element type.
		/// </summary>
		public IDbObjectReference DataType { get; set; }

		/// <summary>
		/// The element type as written in a script (owner-qualified for user-defined types).
		/// </summary>
		public string GetElementTypeName()
		{
			if (!string.IsNullOrEmpty(TypeOwner) && !string.IsNullOrEmpty(TypeName))
			{
				return (string.IsNullOrEmpty(TypeModification) ? string.Empty : TypeModification + " ") + TypeOwner + "." + TypeName;
			}
			if (DataType == null)
			{
				return string.Empty;
			}
			DataTypeModel type = DataType.Object as DataTypeModel;
			return type != null ? type.GetFullTypeName() : DataType.Name;
		}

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

	public class OracleArrayTypeModel : OracleTypeModel
	{
		public OracleArrayTypeModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.CollectionType; }
		}
	}

	public class OracleTableTypeModel : OracleTypeModel
	{
		public OracleTableTypeModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.UserTableType; }
		}
	}

	public class OracleTriggerModel : TriggerModel
	{
		public OracleTriggerModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		/// <summary>
		/// TABLE, VIEW, SCHEMA or DATABASE (BASE_OBJECT_TYPE).
		/// </summary>
		public string TriggerOn { get; set; }

		/// <summary>
		/// INSERT OR UPDATE ..., or a system event (LOGON, SERVERERROR ...).
		/// </summary>
		public string Event { get; set; }

		/// <summary>
		/// BEFORE, AFTER, INSTEAD OF, COMPOUND.
		/// </summary>
		public string Timing { get; set; }

		/// <summary>
		/// EACH ROW, STATEMENT, EVENT ...
		/// </summary>
		public string TimingObject { get; set; }

		public string Status { get; set; }

		public bool Enabled { get; set; }

		public string ReferencingName { get; set; }

		public string WhenClause { get; set; }

		/// <summary>
		/// PL/SQL or CALL.
		/// </summary>
		public string ActionType { get; set; }

		/// <summary>
		/// The columns of UPDATE OF.
		/// </summary>
		public List<string> UpdateColumns { get; set; }

		/// <summary>
		/// The triggers of FOLLOWS.
		/// </summary>
		public List<string> FollowTriggers { get; set; }

		public DateTime Created { get; set; }

		public DateTime LastModified { get; set; }
	}

	/// <summary>
	/// Numbers of a sequence.
	/// </summary>
	public class OracleSequenceBaseInfo
	{
		public decimal IncrementBy { get; set; }

		public decimal MinValue { get; set; }

		public decimal MaxValue { get; set; }

		public decimal CacheSize { get; set; }

		/// <summary>
		/// The next number the sequence hands out (LAST_NUMBER).
		/// </summary>
		public decimal Initial { get; set; }

		public bool IsCycle { get; set; }

		public bool IsOrder { get; set; }
	}

	public class OracleSequenceModel : DbObjectModel
	{
		private readonly OracleSequenceBaseInfo sequenceBaseInfo = new OracleSequenceBaseInfo();

		public OracleSequenceModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Sequence; }
		}

		public string Status { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime ModifyDate { get; set; }

		public OracleSequenceBaseInfo SequenceBaseInfo
		{
			get { return sequenceBaseInfo; }
		}

		/// <summary>
		/// SESSION (12c); null when the server does not have it.
		/// </summary>
		public bool? IsSession { get; set; }

		/// <summary>
		/// KEEP (12c); null when the server does not have it.
		/// </summary>
		public bool? IsKeepValues { get; set; }
	}

	public class OracleMaterializedViewLogModel : DbObjectModel
	{
		public OracleMaterializedViewLogModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.MaterializedViewLog; }
		}

		/// <summary>
		/// The master table the log records.
		/// </summary>
		public IDbObjectReference Master { get; set; }

		public string Status { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime ModifyDate { get; set; }

		public string TablespaceName { get; set; }

		public PhysicalOptions PhysicalOptions { get; set; }

		public string Logging { get; set; }

		public bool IsCache { get; set; }

		public bool IsPartitioned { get; set; }

		public string Degree { get; set; }

		public string Instances { get; set; }

		public bool IsFilterColumns { get; set; }

		public bool IsIncludeNewValues { get; set; }

		public bool IsWithObjectId { get; set; }

		public bool IsWithRowId { get; set; }

		public bool IsWithPrimaryKey { get; set; }

		public bool IsWithSequence { get; set; }

		public bool IsCommitScn { get; set; }

		public bool IsPurgeAsynchronous { get; set; }

		public DateTime PurgeStart { get; set; }

		/// <summary>
		/// None, Next or Repeat; PurgeInterval the NEXT expression or the repeat interval.
		/// </summary>
		public string PurgeIntervalType { get; set; }

		public string PurgeInterval { get; set; }

		/// <summary>
		/// The log table when the log is a staging log (FOR SYNCHRONOUS REFRESH).
		/// </summary>
		public string StagingLogName { get; set; }

		public IList<IDbObjectModel> Columns
		{
			get { return Members.GetMembersOfType(DbObjectType.Column); }
		}

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (Master != null)
			{
				yield return Master;
			}
		}
	}

	public class OracleSynonymModel : DbObjectModel
	{
		public OracleSynonymModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Synonym; }
		}

		/// <summary>
		/// The object the synonym stands for (its parent the object's schema).
		/// </summary>
		public IDbObjectReference BaseObject { get; set; }

		/// <summary>
		/// The database link of a remote object (empty for a local one).
		/// </summary>
		public string DbLink { get; set; }

		public string Status { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime ModifyDate { get; set; }

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (BaseObject != null)
			{
				yield return BaseObject;
			}
		}
	}

	public class OracleClusterModel : DbObjectModel
	{
		public OracleClusterModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Cluster; }
		}

		/// <summary>
		/// INDEX or HASH.
		/// </summary>
		public string ClusterType { get; set; }

		/// <summary>
		/// HASHKEYS (0 for an index cluster).
		/// </summary>
		public long HashKey { get; set; }

		/// <summary>
		/// The HASH IS expression (empty when the default hash function is used).
		/// </summary>
		public string HashFunction { get; set; }

		public bool IsSingleTable { get; set; }

		/// <summary>
		/// SIZE in bytes.
		/// </summary>
		public long Size { get; set; }

		public string Status { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime ModifyDate { get; set; }

		public string TablespaceName { get; set; }

		public PhysicalOptions PhysicalOptions { get; set; }

		public string Degree { get; set; }

		public string Instances { get; set; }

		public string Caching { get; set; }

		/// <summary>
		/// ROWDEPENDENCIES: ENABLED or DISABLED.
		/// </summary>
		public string RowDependencies { get; set; }

		public bool IsTemporary { get; set; }

		public bool IsTemporarySession { get; set; }

		public string RowMovement { get; set; }

		public bool ReadOnly { get; set; }

		public bool IsObjectBased { get; set; }

		public string ObjectName { get; set; }

		public string ObjectOwner { get; set; }

		public bool ObjectIdentifierIsPrimaryKey { get; set; }

		public string Compression { get; set; }

		/// <summary>
		/// The cluster index (index clusters).
		/// </summary>
		public string IndexName { get; set; }

		public IList<IDbObjectModel> Columns
		{
			get { return Members.GetMembersOfType(DbObjectType.Column); }
		}

		public IList<IDbObjectModel> Indexes
		{
			get { return Members.GetMembersOfType(DbObjectType.Index); }
		}
	}

	public class OracleDatabaseLinkModel : DbObjectModel
	{
		public OracleDatabaseLinkModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.DatabaseLink; }
		}

		/// <summary>
		/// CONNECTED_USER, CURRENT_USER or the fixed user name.
		/// </summary>
		public string ConnectTo { get; set; }

		/// <summary>
		/// The USING connect string (HOST).
		/// </summary>
		public string ServiceName { get; set; }

		public DateTime CreateDate { get; set; }
	}

	public class OracleXmlSchemaModel : DbObjectModel
	{
		/// <summary>
		/// The cached-string key of the schema document.
		/// </summary>
		public const byte SchemaTextKey = 134;

		public OracleXmlSchemaModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.XmlSchema; }
		}

		/// <summary>
		/// The qualified schema URL.
		/// </summary>
		public string SchemaUrl { get; set; }

		public bool IsLocal { get; set; }

		/// <summary>
		/// The XML schema document.
		/// </summary>
		public string SchemaText
		{
			get { return GetCachedString(SchemaTextKey); }
		}
	}
}
