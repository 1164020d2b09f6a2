// Stand-in for the maker's SQL Server object models (Devart.SytaTor.DbObjectModels.SqlServer) and
// the column contract they share (Devart.SytaTor.DbObjectModels.IColumnModel): plain property bags
// that the SQL Server documenter's view builder (SqlViewModelBuilder) and its grid builders read.
// No SQL Server reader fills them here.
using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels
{
	/// <summary>
	/// A column of a table or view.
	/// </summary>
	public interface IColumnModel : IDbObjectModel
	{
		/// <summary>
		/// The column's collation; empty or null for a type without one.
		/// </summary>
		string Collation { get; }
	}
}

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
	/// <summary>
	/// An extended property (sys.extended_properties) of a database or of an object in it.
	/// </summary>
	public class SqlExtendedPropertyModel
	{
		public string Name { get; set; }

		public object Value { get; set; }

		/// <summary>
		/// The value's SQL type as written in a script: "nvarchar(50)", "decimal(10,2)".
		/// </summary>
		public string TypeName { get; set; }

		/// <summary>
		/// The object the property belongs to, by name; null for the object a query was read for.
		/// </summary>
		public string OwnerName { get; set; }
	}

	public class SqlDatabaseModel : DbObjectModel
	{
		public SqlDatabaseModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Database; }
		}

		public bool IsReadOnly { get; set; }
	}

	public class SqlViewModel : SourceObjectModel
	{
		public SqlViewModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
			ExtendedProperties = new List<SqlExtendedPropertyModel>();
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.View; }
		}

		public IList<IDbObjectModel> Columns
		{
			get { return Members.GetMembersOfType(DbObjectType.Column); }
		}

		public IList<IDbObjectModel> Triggers
		{
			get { return Members.GetMembersOfType(DbObjectType.Trigger); }
		}

		public bool AnsiNulls { get; set; }

		public bool AnsiQuotes { get; set; }

		public bool IsEncrypted { get; set; }

		public bool IsSchemaBound { get; set; }

		public IList<SqlExtendedPropertyModel> ExtendedProperties { get; private set; }
	}

	public class SqlIndexModel : IndexModel
	{
		public SqlIndexModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
			Columns = new List<string>();
		}

		public bool IsClustered { get; set; }

		public bool IsSpatial { get; set; }

		public IList<string> Columns { get; private set; }
	}

	public class SqlStatisticModel : DbObjectModel
	{
		public SqlStatisticModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
			Columns = new List<string>();
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Statistic; }
		}

		public IList<string> Columns { get; private set; }
	}

	public class SqlTriggerModel : TriggerModel
	{
		public SqlTriggerModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		/// <summary>
		/// The statements it fires on: "INSERT, UPDATE".
		/// </summary>
		public string Events { get; set; }

		public bool IsInsteadOf { get; set; }

		public bool IsDisabled { get; set; }
	}

	/// <summary>
	/// A permission granted or denied on an object of a database, a member of the database model.
	/// </summary>
	public class SqlPermissionModel : DbObjectModel
	{
		public SqlPermissionModel(ObjectModelName name, ILocation location)
			: base(name, location)
		{
		}

		public override DbObjectType Type
		{
			get { return DbObjectType.Permission; }
		}

		/// <summary>
		/// The object the permission is on.
		/// </summary>
		public IDbObjectReference Target { get; set; }

		/// <summary>
		/// The user or role it is granted to.
		/// </summary>
		public string Grantee { get; set; }

		/// <summary>
		/// SELECT, INSERT, ...
		/// </summary>
		public string Permission { get; set; }

		/// <summary>
		/// GRANT, DENY or GRANT_WITH_GRANT_OPTION.
		/// </summary>
		public string State { get; set; }
	}
}
