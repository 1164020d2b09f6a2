/*
 * Maps a documentation object type name to the SVG file name used as its icon in HTML output.
 * Matching is exact and case-sensitive, and several types share an image, such as Database and
 * Schema, or SpatialIndex and Index. Any unlisted type falls back to folder.svg, and so does null,
 * because a switch on a null string goes to default.
 */
using Devart.SytaTor.Documenter;

namespace App.Oracle.Metadata {

internal class HtmlImageProvider : IHtmlImageProvider {

	public string GetImage(string objectType) {
		switch (objectType) {
			case "Database":
			case "Schema":
				return "database.svg";
			case "Table":
				return "table.svg";
			case "View":
				return "view.svg";
			case "Procedure":
				return "procedure.svg";
			case "Trigger":
				return "trigger.svg";
			case "Function":
			case "Functions":
				return "function.svg";
			case "Sequence":
				return "sequence.svg";
			case "Synonym":
				return "synonym.svg";
			case "Cluster":
				return "cluster.svg";
			case "DatabaseLink":
				return "DbLink.svg";
			case "XmlSchema":
				return "xmlschema.svg";
			case "ObjectType":
				return "objecttype.svg";
			case "CollectionType":
				return "arraytype.svg";
			case "UserTableType":
				return "usertabletype.svg";
			case "UniqueKey":
				return "uniquekey.svg";
			// The primary key image is keyed by "Primary", so a type named "PrimaryKey" would get
			// folder.svg.
			case "Primary":
				return "primarykey.svg";
			case "ForeignKey":
				return "foreignkey.svg";
			case "Constraint":
			case "CheckConstraint":
				return "checkconstraint.svg";
			case "SpatialIndex":
			case "Index":
				return "index.svg";
			case "Event":
				return "event.svg";
			case "User":
				return "user.svg";
			case "Roles":
				return "roles.svg";
			case "Role":
				return "role.svg";
			case "Profile":
				return "profile.svg";
			case "Package":
				return "package.svg";
			case "MaterializedView":
				return "mview.svg";
			case "MaterializedViewLog":
				return "mviewlog.svg";
			default:
				return "folder.svg";
		}
	}

}

}
