using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Converters;

namespace DependencyBuilding
{
	/// <summary>
	/// Adds the DependsOn and UsedBy lists to the pages of a described MySQL database: tables,
	/// views, procedures, functions, triggers and events. Triggers and events are used by nothing,
	/// so they get no UsedBy list.
	/// </summary>
	internal class MySqlDependenciesBuilder : DependeciesBuilder
	{
		public MySqlDependenciesBuilder(IIocContainer container)
			: base(container)
		{
			groupNames.Add("Table");
			groupNames.Add("View");
			groupNames.Add("Procedure");
			groupNames.Add("Function");
			groupNames.Add("Trigger");
			groupNames.Add("Event");
		}

		protected override bool IsSupportedUsedBy(string objectType)
		{
			return objectType != "Trigger" && objectType != "Event" && base.IsSupportedUsedBy(objectType);
		}

		/// <summary>
		/// The page an object of the analysis is documented on: its kind and its name without the
		/// database (compared ignoring case, as MySQL does on most systems).
		/// </summary>
		protected override DocModelIdentifier GenerateDocModelIdentifier(string databasePrefix, IDbObject depObject)
		{
			return DocModelIdentifierConverter.FromDbObject(depObject, databasePrefix);
		}
	}
}
