/*
 * Maps an object type name to the SVG file name used as its icon in HTML output, falling back to a
 * folder icon.
 */
using System;

namespace ImageProviding
{
    using Devart.SytaTor.Documenter;

    internal class HtmlImageProvider : IHtmlImageProvider
    {
        // Methods
        public string GetImage(string objectType)
        {
            string result;

            // String switch matching is exact and case-sensitive, so "table" does not match
            // "Table"; a null objectType also reaches the default branch.
            switch (objectType)
            {
                case "Database":
                    result = "database.svg";
                    break;

                case "Table":
                    result = "table.svg";
                    break;

                case "View":
                    result = "view.svg";
                    break;

                case "Procedure":
                    result = "procedure.svg";
                    break;

                case "Trigger":
                    result = "trigger.svg";
                    break;

                // Several spellings share one icon, including the "Functions" collection name.
                case "Function":
                case "Udf":
                case "UdfFull":
                case "Functions": // Collections
                    result = "function.svg";
                    break;

                case "UniqueKey":
                    result = "uniquekey.svg";
                    break;

                case "Primary":
                    result = "primarykey.svg";
                    break;

                case "ForeignKey":
                    result = "foreignkey.svg";
                    break;

                case "Constraint":
                case "CheckConstraint":
                    result = "checkconstraint.svg";
                    break;

                case "Index":
                case "SpatialIndex":
                    result = "index.svg";
                    break;

                case "Event":
                    result = "event.svg";
                    break;

                case "User":
                    result = "user.svg";
                    break;

                // The plural "Roles" and the singular "Role" have different icons, unlike
                // "Functions", which shares the function icon.
                case "Roles":
                    result = "roles.svg";
                    break;

                case "Role":
                    result = "role.svg";
                    break;

                // Every unmatched name lands here, for example "Tables" returns "folder.svg".
                default:
                    result = "folder.svg";
                    break;
            }

            return result;
        }
    }
}
