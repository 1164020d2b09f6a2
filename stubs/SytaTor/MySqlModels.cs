// Stand-in for the maker's MySQL object models (Devart.SytaTor.DbObjectModels.MySql): what the MySQL readers'
// readers fill and its model builders read, for MySQL and MariaDB servers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.DbObjectModels.MySql
{
	/// <summary>
	/// ROW_FORMAT of a table (Aria tables report Page).
	/// </summary>
	public enum RowFormatType
	{
		Default,
		Dynamic,
		Fixed,
		Compressed,
		Redundant,
		Compact,
		Page
	}

	/// <summary>
	/// REQUIRE clause of an account (mysql.user ssl_type).
	/// </summary>
	public enum AuthenticationsMode
	{
		None,
		Any,
		X509,
		Specified
	}

	/// <summary>
	/// PASSWORD EXPIRE clause of an account.
	/// </summary>
	public enum ExpireMode
	{
		Never,
		Default,
		Interval,
		Expire
	}

	/// <summary>
	/// SQL SECURITY of a view or routine.
	/// </summary>
	public enum SqlSecurityMode
	{
		Definer,
		Invoker
	}

	/// <summary>
	/// How a generated column is kept: not generated, computed on read, or stored.
	/// </summary>
	public enum MySqlComputedValuesStorageType
	{
		None,
		Virtual,
		Persistent
	}

	/// <summary>
	/// WITH [CASCADED|LOCAL] CHECK OPTION of a view.
	/// </summary>
	public enum ViewCheckOption
	{
		None,
		Cascaded,
		Local
	}

	/// <summary>
	/// ALGORITHM of a view.
	/// </summary>
	public enum ViewAlgorithm
	{
		Undefined,
		Merge,
		TempTable
	}

	public class MySqlServerModel : DbObjectModel
	{
		public MySqlServerModel(ILocation location)
			: base(new ObjectModelName(null), location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Server; }
		}

		/// <summary>
		/// Version number, major*10000+minor*100+patch.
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

		public string Hostname { get; set; }

		public int Port { get; set; }

		/// <summary>
		/// The VERSION variable, such as "10.11.6-MariaDB-0+deb12u1".
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// "MariaDB" or "MySQL".
		/// </summary>
		public string ProductName { get; set; }

		public string VersionCompileMachine { get; set; }

		public string Platform { get; set; }

		public string VersionComment { get; set; }

		public string RootDirectory { get; set; }

		public string SqlMode { get; set; }

		public string CollationName { get; set; }

		public IList<IDbObjectModel> Databases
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
	}

	public class MySqlDatabaseModel : DbObjectModel
	{
		public MySqlDatabaseModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Database; }
		}

		public string CharacterSet { get; set; }

		public string Collation { get; set; }
	}

	public class MySqlTableModel : DbObjectModel
	{
		public MySqlTableModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
			RowFormat = RowFormatType.Default;
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Table; }
		}

		public string Engine { get; set; }

		public decimal AutoIncrement { get; set; }

		public decimal AverageRowLength { get; set; }

		public string Collation { get; set; }

		public string Charset { get; set; }

		public RowFormatType RowFormat { get; set; }

		public DateTime CreateDate { get; set; }

		public DateTime ModifyDate { get; set; }

		public string Comment
		{
			get { return Description; }
			set { Description = value; }
		}

		/// <summary>
		/// CONNECTION string of a FEDERATED or CONNECT table.
		/// </summary>
		public string Connection { get; set; }

		public bool IsPartitioned { get; set; }

		public ulong MinRows { get; set; }

		public ulong MaxRows { get; set; }

		public bool IsPackKeys { get; set; }

		public bool IsChecksum { get; set; }

		public bool IsDelayKeyWrite { get; set; }

		public bool IsPageChecksum { get; set; }

		public bool IsTransactional { get; set; }

		public string PageCompression { get; set; }

		public string Encrypted { get; set; }

		public uint EncryptionKeyId { get; set; }

		public bool? EnablePersistentStatistics { get; set; }

		public bool? AutoRecalculateStatistics { get; set; }

		public int NumberIndexPagesToSample { get; set; }

		// CONNECT engine options.
		public string TableType { get; set; }

		public string JdbcTableName { get; set; }

		public string JsonFileName { get; set; }

		public int BlockSize { get; set; }

		public bool IsIetfQuotes { get; set; }

		public bool IsZipped { get; set; }

		public byte Multiple { get; set; }

		public bool IsHeader { get; set; }

		public string SepChar { get; set; }

		public string Qchar { get; set; }

		public byte Quoted { get; set; }

		public bool IsReadOnly { get; set; }

		public string OptionList { get; set; }

		public IList<IDbObjectModel> Columns
		{
			get { return Members.GetMembersOfType(DbObjectType.Column); }
		}

		public IList<IDbObjectModel> Partitions
		{
			get { return Members.GetMembersOfType(DbObjectType.Partition); }
		}
	}

	public class MySqlDataTypeModel : DataTypeModel
	{
		public MySqlDataTypeModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		/// <summary>
		/// The values of an enum or set type, quoted as written ('a').
		/// </summary>
		public List<string> EnumValues { get; set; }

		public override string GetFullTypeName()
		{
			if (EnumValues != null)
			{
				return Name + "(" + string.Join(",", EnumValues) + ")";
			}
			string lower = (Name ?? string.Empty).ToLowerInvariant();
			if (Precision.HasValue && (lower.EndsWith("int", StringComparison.Ordinal) || lower == "integer" || lower == "bit" || lower == "year"))
			{
				return Name + "(" + Precision.Value + ")";
			}
			return base.GetFullTypeName();
		}
	}

	public class MySqlColumnModel : ColumnModel
	{
		public MySqlColumnModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public string Collation { get; set; }

		public string Charset { get; set; }

		/// <summary>
		/// SRID of a geometry column.
		/// </summary>
		public int RefSystemId { get; set; }

		public MySqlComputedValuesStorageType ComputedValuesStorageType { get; set; }

		public bool OnUpdateCurrentTimestamp { get; set; }

		public bool IsVirtual { get; set; }

		public string ComputeExpression { get; set; }

		public bool IsUnsigned { get; set; }

		public bool IsZerofill { get; set; }

		public bool IsBinary { get; set; }

		/// <summary>
		/// The column type as written in a script: "int(11) unsigned".
		/// </summary>
		public string GetDataTypeText()
		{
			string text = DataType == null ? string.Empty : (DataType.Object is DataTypeModel ? ((DataTypeModel)DataType.Object).GetFullTypeName() : DataType.Name);
			if (IsUnsigned)
			{
				text += " unsigned";
			}
			if (IsZerofill)
			{
				text += " zerofill";
			}
			return text;
		}
	}

	public class MySqlIndexModel : IndexModel
	{
		public MySqlIndexModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
			IsVisible = true;
		}

		/// <summary>
		/// BTREE, HASH, FULLTEXT, SPATIAL.
		/// </summary>
		public string IndexType { get; set; }

		public bool IsVisible { get; set; }

		/// <summary>
		/// The indexed columns in index order (a prefix length is written "name(10)").
		/// </summary>
		public List<string> Columns { get; } = new List<string>();
	}

	public class MySqlUniqueKeyModel : UniqueKeyModel
	{
		public MySqlUniqueKeyModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		/// <summary>
		/// The key's columns in key order.
		/// </summary>
		public List<string> Columns { get; } = new List<string>();
	}

	/// <summary>
	/// A FOREIGN KEY constraint of a table.
	/// </summary>
	public class MySqlForeignKeyModel : DbObjectModel
	{
		public MySqlForeignKeyModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.ForeignKey; }
		}

		/// <summary>
		/// The referencing columns in key order.
		/// </summary>
		public List<string> Columns { get; } = new List<string>();

		/// <summary>
		/// The referenced table (its parent reference names its database).
		/// </summary>
		public IDbObjectReference ReferencedTable { get; set; }

		/// <summary>
		/// The referenced columns, in the order of Columns.
		/// </summary>
		public List<string> ReferencedColumns { get; } = new List<string>();

		/// <summary>
		/// ON UPDATE rule: RESTRICT, CASCADE, SET NULL, NO ACTION, SET DEFAULT.
		/// </summary>
		public string UpdateRule { get; set; }

		/// <summary>
		/// ON DELETE rule.
		/// </summary>
		public string DeleteRule { get; set; }

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (ReferencedTable != null)
			{
				yield return ReferencedTable;
			}
		}
	}

	/// <summary>
	/// A CHECK constraint of a table (MariaDB also keeps a column's CHECK as a constraint named after
	/// the column).
	/// </summary>
	public class MySqlCheckConstraintModel : DbObjectModel
	{
		public MySqlCheckConstraintModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.CheckConstraint; }
		}

		/// <summary>
		/// The condition as the server shows it: `price` &gt; 0.
		/// </summary>
		public string Expression { get; set; }
	}

	public class MySqlPartitionModel : DbObjectModel
	{
		public MySqlPartitionModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Partition; }
		}

		/// <summary>
		/// RANGE, LIST, HASH, KEY ...
		/// </summary>
		public string PartitionType { get; set; }

		public string PartitionExpression { get; set; }

		/// <summary>
		/// VALUES LESS THAN / IN value; empty for HASH and KEY.
		/// </summary>
		public string PartitionValue { get; set; }

		public IList<IDbObjectModel> Subpartitions
		{
			get { return Members.GetMembersOfType(DbObjectType.Partition); }
		}
	}

	public class MySqlViewModel : SourceObjectModel
	{
		public MySqlViewModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.View; }
		}

		/// <summary>
		/// information_schema.VIEWS.CHECK_OPTION: NONE, CASCADED or LOCAL.
		/// </summary>
		public string CheckOptionValue { get; set; }

		public ViewCheckOption CheckOption { get; set; }

		public ViewAlgorithm Algorithm { get; set; }

		public string Definer { get; set; }

		public SqlSecurityMode Security { get; set; }

		/// <summary>
		/// The server ran with ANSI_QUOTES, so the text quotes names with ".
		/// </summary>
		public bool AnsiQuotes { get; set; }

		public IList<IDbObjectModel> Columns
		{
			get { return Members.GetMembersOfType(DbObjectType.Column); }
		}
	}

	/// <summary>
	/// A stored procedure or function.
	/// </summary>
	public abstract class MySqlRoutineModel : SourceObjectModel
	{
		protected MySqlRoutineModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		/// <summary>
		/// CONTAINS SQL, NO SQL, READS SQL DATA, MODIFIES SQL DATA.
		/// </summary>
		public string SqlAccess { get; set; }

		public bool IsDeterministic { get; set; }

		public SqlSecurityMode Security { get; set; }

		public string Definer { get; set; }

		public string SqlMode { get; set; }

		public string Language { get; set; }
	}

	public class MySqlProcedureModel : MySqlRoutineModel
	{
		public MySqlProcedureModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Procedure; }
		}
	}

	public class MySqlFunctionModel : MySqlRoutineModel
	{
		public MySqlFunctionModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Function; }
		}

		/// <summary>
		/// The RETURNS type.
		/// </summary>
		public IDbObjectReference ReturnType { get; set; }

		public override IEnumerable<IDbObjectReference> GetAllReferences()
		{
			foreach (IDbObjectReference reference in base.GetAllReferences())
			{
				yield return reference;
			}
			if (ReturnType != null)
			{
				yield return ReturnType;
			}
		}
	}

	public class MySqlTriggerModel : TriggerModel
	{
		public MySqlTriggerModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public string Definer { get; set; }

		public string SqlMode { get; set; }

		/// <summary>
		/// INSERT, UPDATE or DELETE.
		/// </summary>
		public string Event { get; set; }

		/// <summary>
		/// BEFORE or AFTER.
		/// </summary>
		public string Timing { get; set; }

		/// <summary>
		/// The trigger that fires next for the same table, event and timing (empty if none).
		/// </summary>
		public string Precedes { get; set; }

		/// <summary>
		/// The trigger that fires before this one for the same table, event and timing.
		/// </summary>
		public string Follows { get; set; }
	}

	public class MySqlEventModel : SourceObjectModel
	{
		public MySqlEventModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Event; }
		}

		public string Definer { get; set; }

		public string TimeZone { get; set; }

		/// <summary>
		/// ONE TIME or RECURRING.
		/// </summary>
		public string EventType { get; set; }

		public DateTime? ExecuteAt { get; set; }

		public string IntervalValue { get; set; }

		public string IntervalField { get; set; }

		public DateTime? Starts { get; set; }

		public DateTime? Ends { get; set; }

		/// <summary>
		/// ENABLED, DISABLED or SLAVESIDE_DISABLED.
		/// </summary>
		public string Status { get; set; }

		/// <summary>
		/// PRESERVE or NOT PRESERVE.
		/// </summary>
		public string OnCompletion { get; set; }

		public string SqlMode { get; set; }

		public DateTime? LastExecuted { get; set; }
	}

	public class MySqlPermissionModel : DbObjectModel
	{
		public MySqlPermissionModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Permission; }
		}

		/// <summary>
		/// The privilege (SELECT, EXECUTE ...), or for a role grant the role.
		/// </summary>
		public string PermissionType { get; set; }

		/// <summary>
		/// What the privilege is on (database, table, column, routine, role).
		/// </summary>
		public IDbObjectReference Target { get; set; }

		/// <summary>
		/// Who holds it: a user ("name@host") or a role.
		/// </summary>
		public IDbObjectReference Owner { get; set; }

		public bool WithAdminOption { get; set; }

		public override string GetUidName()
		{
			return (Owner == null ? string.Empty : Owner.Name) + ":" + PermissionType + ":" + (Target == null ? string.Empty : string.Join(".", Target.GetFullName()));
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
			if (Owner != null)
			{
				yield return Owner;
			}
		}
	}

	/// <summary>
	/// An account or role, with its global privileges; its object privileges and role grants are
	/// the server's permission models that it owns.
	/// </summary>
	public abstract class MySqlPrincipalModel : DbObjectModel
	{
		private readonly List<string> systemPrivileges = new List<string>();

		protected MySqlPrincipalModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public string Host { get; set; }

		/// <summary>
		/// "name@host", or the name alone when there is no host.
		/// </summary>
		public string FullName
		{
			get { return string.IsNullOrEmpty(Host) ? Name : Name + "@" + Host; }
		}

		public IEnumerable<string> SystemPrivileges
		{
			get { return systemPrivileges; }
		}

		public void AddSystemPrivilege(string privilege)
		{
			if (!string.IsNullOrEmpty(privilege) && !systemPrivileges.Contains(privilege))
			{
				systemPrivileges.Add(privilege);
			}
		}

		/// <summary>
		/// Privileges on objects held by this principal (role grants excluded).
		/// </summary>
		public IEnumerable<IDbObjectModel> Permissions
		{
			get { return GetOwnedPermissions().Where(p => p.Target == null || p.Target.Type != DbObjectType.DatabaseRole).Cast<IDbObjectModel>().ToList(); }
		}

		/// <summary>
		/// Roles granted to this principal.
		/// </summary>
		public IEnumerable<IDbObjectModel> RolePrivileges
		{
			get { return GetOwnedPermissions().Where(p => p.Target != null && p.Target.Type == DbObjectType.DatabaseRole).Cast<IDbObjectModel>().ToList(); }
		}

		/// <summary>
		/// Default roles recorded for the account.
		/// </summary>
		public IEnumerable<IDbObjectReference> DefaultRoles
		{
			get { return References.Where(r => r.Type == DbObjectType.DatabaseRole && !string.IsNullOrEmpty(r.Name)); }
		}

		private IEnumerable<MySqlPermissionModel> GetOwnedPermissions()
		{
			IDbObjectModel server = Parent == null ? null : Parent.Object;
			if (server == null)
			{
				return Enumerable.Empty<MySqlPermissionModel>();
			}
			return server.Members.GetMembersOfType(DbObjectType.Permission).OfType<MySqlPermissionModel>().Where(IsOwner);
		}

		private bool IsOwner(MySqlPermissionModel permission)
		{
			if (permission.Owner == null)
			{
				return false;
			}
			IDbObjectModel owner = permission.Owner.Object;
			if (owner != null)
			{
				return ReferenceEquals(owner, this);
			}
			return permission.Owner.Type != null && permission.Owner.Type.Contains(Type) && MatchesReferenceName(permission.Owner.Name);
		}

		public override string GetUidName()
		{
			return FullName;
		}

		public override bool MatchesReferenceName(string name)
		{
			return string.Equals(Name, name, StringComparison.Ordinal) || string.Equals(FullName, name, StringComparison.Ordinal);
		}
	}

	public class MySqlUserModel : MySqlPrincipalModel
	{
		public MySqlUserModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
			ExpireMode = ExpireMode.Default;
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.User; }
		}

		public AuthenticationsMode Authentication { get; set; }

		public string AuthenticationString { get; set; }

		public string AuthenticationPlugin { get; set; }

		public long MaxConnections { get; set; }

		public long MaxQueries { get; set; }

		public long MaxUpdates { get; set; }

		public long MaxUserConnections { get; set; }

		public int ExpireInterval { get; set; }

		public ExpireMode ExpireMode { get; set; }

		public bool AccountLock { get; set; }

		/// <summary>
		/// A user reference names the account as "name@host" only; a bare name means a role.
		/// </summary>
		public override bool MatchesReferenceName(string name)
		{
			return string.Equals(FullName, name, StringComparison.Ordinal) || (string.IsNullOrEmpty(Host) && string.Equals(Name, name, StringComparison.Ordinal));
		}
	}

	public class MySqlRoleModel : MySqlPrincipalModel
	{
		public MySqlRoleModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.DatabaseRole; }
		}

		/// <summary>
		/// The accounts this role is granted to ("name@host" references).
		/// </summary>
		public IEnumerable<IDbObjectReference> Users
		{
			get { return References.Where(r => r.Type == DbObjectType.User); }
		}
	}
}
