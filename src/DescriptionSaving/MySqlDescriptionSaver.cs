/*
 * Saves a description as the COMMENT of a MySQL table, procedure, function or event by building an
 * ALTER statement and running it on the given connection. Save calls BuildCommentQuery, which
 * resolves the MySQL name converter, qualifies the object name through GetFullName and escapes the
 * description. GetFullName gets the database name from GetDatabaseName, which walks up the model's
 * Owner chain. Any other object type throws InvalidOperationException before any statement is
 * executed.
 */
#pragma warning disable

using System.Runtime.CompilerServices;
namespace DescriptionSaving
{
    using Devart.SytaTor;
    using Devart.SytaTor.Documenter;
    using Devart.SytaTor.Utils;
    using Devart.Shell;

    internal class MySqlDescriptionSaver : IDescriptionSaveController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(IDataConnection connection, IDocModel model, string description)
        {
            var query = BuildCommentQuery(model, description);

            QueryHelper.ExecuteNonQuery(connection.ConnectionSupport, query);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string BuildCommentQuery(IDocModel model, string description)
        {
            var converter =
                ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISchemaObjectNameConverter>();
            var fullName = GetFullName(model, converter);
            // The converted description is placed between single quotes in each statement below,
            // so it must come from DoubleStringQuote and not from the raw description.
            var commentString = converter.DoubleStringQuote(description);

            switch (model.ObjectType)
            {
                case "Table":
                    return "ALTER TABLE " + fullName + " COMMENT '" + commentString + "'";
                case "Procedure":
                    return "ALTER PROCEDURE " + fullName + " COMMENT '" + commentString + "'";
                case "Function":
                    return "ALTER FUNCTION " + fullName + " COMMENT '" + commentString + "'";
                case "Event":
                    return "ALTER EVENT " + fullName + " COMMENT '" + commentString + "'";
                default:
                    throw new System.InvalidOperationException("Not supported the " + model.ObjectType + " type of object.");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFullName(IDocModel model, ISchemaObjectNameConverter converter)
        {
            var dbName = GetDatabaseName(model);

            // With no Database ancestor the name stays unqualified, so MySQL resolves it against
            // the connection's current database.
            if (string.IsNullOrEmpty(dbName))
                return converter.Validate(model.Name);
            else
                return converter.Validate(converter.Build(dbName, model.Name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDatabaseName(IDocModel model)
        {
            // The recursion ends at a model with no owner and yields null, which GetFullName
            // treats like an empty name.
            if (model == null)
                return null;

            // The model itself counts as well, so a Database model yields its own name and any
            // descendant yields the name of its nearest Database ancestor.
            if (model.ObjectType == "Database")
                return model.Name;

            return GetDatabaseName(model.Owner);
        }
    }
}
