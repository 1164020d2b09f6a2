// Stand-in for the maker's object-dependency contracts (Devart.SytaTor.Compare: IDependencyBuilder,
// DependencyInfo; Devart.SytaTor.DbObjects: IDbObjectTransformer and the DDL text of a script
// object), as the documenter's DependeciesBuilder and the providers' model builders call them.
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Compare
{
	/// <summary>
	/// Finds which of the described objects depend on which (resolved by the name "Database").
	/// </summary>
	public interface IDependencyBuilder
	{
		/// <summary>
		/// Whether the analysis reports its steps in the shell's status bar.
		/// </summary>
		bool UpdateStatusBar { get; set; }

		/// <summary>
		/// databases: the databases the objects belong to; describedObjects: the objects by kind name
		/// ("Table", "View" ...); targetConnection and options are for comparing two servers and
		/// may be null.
		/// </summary>
		void Initialize(string[] databases, IDictionary<string, IList<IDbObject>> describedObjects, IDataConnectionSupport connectionSupport, IServerInformation serverInformation, IDataConnectionSupport targetConnection, object options);

		/// <summary>
		/// Each described object with the objects it depends on.
		/// </summary>
		IDictionary<IDbObject, IList<DependencyInfo>> BuildDependencies();
	}

	/// <summary>
	/// One dependency of an object: the object it depends on, and why.
	/// </summary>
	public class DependencyInfo
	{
		public DependencyInfo(IDbObject dependsOn, string reason)
		{
			DependsOn = dependsOn;
			Reason = reason;
		}

		public IDbObject DependsOn { get; private set; }

		/// <summary>
		/// "Source" (named in the object's SQL text), "ForeignKey" or "Target" (a trigger's table).
		/// </summary>
		public string Reason { get; private set; }

		public override string ToString()
		{
			return (DependsOn == null ? string.Empty : DependsOn.FullName) + " (" + Reason + ")";
		}
	}
}

namespace Devart.SytaTor.DbObjects
{
	/// <summary>
	/// Turns an object model read from a server into a script object.
	/// </summary>
	public interface IDbObjectTransformer
	{
		IDbObject ToDbObjectFromModel(IIocContainer container, IDbObjectModel model, IServerInformation serverInformation);
	}

	/// <summary>
	/// A script object that can write its CREATE statement.
	/// </summary>
	public interface IDdlSource
	{
		string GetDdlText(IOptionGroup options);
	}

	public static class DbObjectExtensions
	{
		/// <summary>
		/// The CREATE statement of the object; empty when the object cannot write one.
		/// </summary>
		public static string GetDdlText(this IDbObject dbObject, IOptionGroup options)
		{
			IDdlSource source = dbObject as IDdlSource;
			return source == null ? string.Empty : source.GetDdlText(options) ?? string.Empty;
		}
	}
}
