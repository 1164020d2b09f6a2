/*
 * Writes an object's description back to Oracle as a COMMENT ON statement. Save builds a validated
 * qualified name, doubles the single quotes in the text, fills the template that
 * GetCommentTemplate picks for the object type, and runs the query on the connection.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace App.Oracle.Metadata {

internal class DescriptionSaveController : IDescriptionSaveController {

	public void Save(IDataConnection connection, IDocModel docModel, string description) {
		ISchemaObjectNameConverter iSchemaObjectNameConverter = ServiceManager.GetContainer(Constants.OracleProviderId).Resolve<ISchemaObjectNameConverter>();
		// A column takes a three-part name: the schema from its owner's owner's owner, the table
		// from its owner, then the column. Every other type takes two parts, with the schema
		// coming from its owner's owner.
		string objectName = ((!(docModel.ObjectType == "Column")) ? iSchemaObjectNameConverter.Validate(iSchemaObjectNameConverter.Build(docModel.Owner.Owner.Name, docModel.Name)) : iSchemaObjectNameConverter.Validate(iSchemaObjectNameConverter.Build(docModel.Owner.Owner.Owner.Name, docModel.Owner.Name, docModel.Name)));
		// Doubling the quotes keeps the text inside the '{1}' literal. A null description is
		// formatted by string.Format as an empty literal.
		string escapedDescription = description == null ? null : description.Replace("'", "''");
		string query = string.Format(GetCommentTemplate(docModel), objectName, escapedDescription);
		QueryHelper.ExecuteNonQuery(connection.ConnectionSupport, query);
	}

	private string GetCommentTemplate(IDocModel docModel) {
		switch (docModel.ObjectType) {
			case "Table":
			case "View":
				return "COMMENT ON TABLE {0} IS '{1}'";
			case "MaterializedView":
				return "COMMENT ON MATERIALIZED VIEW {0} IS '{1}'";
			case "Column":
				return "COMMENT ON COLUMN {0} IS '{1}'";
			default:
				// Any other type, such as a procedure, throws here, so Save fails before it runs
				// any SQL.
				throw new NotSupportedException(docModel.ObjectType);
		}
	}

}

}
