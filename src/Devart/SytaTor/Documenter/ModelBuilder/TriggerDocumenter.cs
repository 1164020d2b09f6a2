using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.Documenter.ModelBuilder
{
	/// <summary>
	/// Builds the rows of a SQL Server table's or view's DML Triggers grid: each trigger with the
	/// statements it fires on, whether it fires instead of them, and whether it is enabled.
	/// </summary>
	public class TriggerDocumenter
	{
		public IncludableList<DocModel> BuildModel(IList<IDbObjectModel> triggers, DocModel owner)
		{
			IncludableList<DocModel> rows = new IncludableList<DocModel>(triggers == null ? 0 : triggers.Count);
			if (triggers == null)
			{
				return rows;
			}
			foreach (SqlTriggerModel trigger in triggers.OfType<SqlTriggerModel>())
			{
				DocModel row = new DocModel("DmlTrigger");
				row.Id = trigger.UID;
				row.Name = trigger.Name;
				row.Owner = owner;
				((Property)row.GetProperty("Name")).Visible = true;
				row.AddProperty(new IncludableProperty("Events", trigger.Events ?? string.Empty, PresentationType.Property, SqlDocumenterSR.ColumnEvents));
				row.AddProperty(new IncludableProperty("InsteadOf", trigger.IsInsteadOf, PresentationType.Property, SqlDocumenterSR.ColumnInsteadOf));
				row.AddProperty(new IncludableProperty("Enabled", !trigger.IsDisabled, PresentationType.Property, SqlDocumenterSR.ColumnEnabled));
				rows.Add(row);
			}
			return rows;
		}
	}
}
