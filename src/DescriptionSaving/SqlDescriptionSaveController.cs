/*
 * Writes a new MS_Description extended property for a documented object on SQL Server. Save walks
 * the object's owner chain up to its database and turns each level into a level-type/name argument
 * pair. It then builds one script that checks whether the property exists with
 * fn_listextendedproperty and calls either the update or the add procedure. Names and the
 * description are quote-escaped before being spliced into the SQL text.
 */
namespace DescriptionSaving
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;

    using Devart.SytaTor;
    using Devart.SytaTor.Documenter;
    using Devart.SytaTor.Utils;
    using Devart.Shell;

    internal class SqlDescriptionSaveController : IDescriptionSaveController
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(IDataConnection connection, IDocModel docModel, string newDescription)
        {
            IDocModel container = docModel;
            var objectStack = new Stack<IDocModel>();

            // Requires some ancestor whose ObjectType is "Database"; its name qualifies every
            // system call in the script.
            while (container.ObjectType != "Database")
            {
                // Collection nodes only group objects, so they contribute no level to the property
                // path.
                if (!(container is DocModelCollection))
                {
                    objectStack.Push(container);
                }

                container = container.Owner;
            }

            ISchemaObjectNameConverter converter = ServiceManager.GetContainer(Constants.SqlProviderId)
                .Resolve<ISchemaObjectNameConverter>();

            StringBuilder parameters = new StringBuilder(30);
            int effectiveParametersCount = 0;

            // Stack enumeration is last-in-first-out, so levels come out from the database down.
            // For example, column Id under table dbo.Orders yields SCHEMA dbo, TABLE Orders,
            // COLUMN Id.
            foreach (var item in objectStack)
            {
                string schema;
                string name;

                ExtractSchemaAndName(item.Name, out schema, out name);

                if (!String.IsNullOrEmpty(schema))
                {
                    parameters.AppendFormat(", N'SCHEMA', N'{0}'", converter.DoubleStringQuote(schema));
                    effectiveParametersCount++;
                }

                parameters.AppendFormat(", N'{0}', N'{1}'", GetObjectType(item.ObjectType), converter.DoubleStringQuote(name));
                effectiveParametersCount++;
            }

            // Only the existence check gets padding, because fn_listextendedproperty takes exactly
            // three level pairs. The procedures get the unpadded list.
            var emptyParameters = new StringBuilder(parameters.ToString());

            // A table alone counts 2 levels, so one NULL pair is added. The counter is
            // post-incremented, so the loop exits once it reaches 3.
            while (effectiveParametersCount++ < 3)
            {
                emptyParameters.AppendFormat(", NULL, NULL");
            }

            // Placeholders: {0} is the database name, {1} the padded levels, {2} the escaped
            // description and {3} the unpadded levels.
            string sqlCommand = string.Format(this.ScriptUpdateObjectDescription, converter.Validate(container.Name), emptyParameters.ToString(), EscapeString(newDescription), parameters.ToString());

            try
            {
                QueryHelper.ExecuteNonQuery(connection.ConnectionSupport, sqlCommand);
            }
            catch (DbException e)
            {
                // Only DbException is reported to the user. Any other exception propagates to the
                // caller.
                ServiceManager.Messages.ShowError(null, e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string EscapeString(string source)
        {
            // Doubling single quotes keeps the description inside its N'...' literal.
            return Regex.Replace(source, "'", "''");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExtractSchemaAndName(string fullName, out string schema, out string name)
        {
            schema = null;
            name = fullName;
            // Only the first dot separates the schema, so "dbo.a.b" gives schema dbo and name
            // "a.b". A name without a dot gets no schema.
            string[] names = fullName.Split('.');

            if (names.Length > 1)
            {
                schema = names[0];
                name = fullName.Substring(names[0].Length + 1);
            }
        }

        private string ScriptUpdateObjectDescription = "if 1 = (\r\n                              SELECT 1\r\n                              FROM {0}.sys.fn_listextendedproperty(N'MS_Description'{1})\r\n                              )\r\n                              EXEC {0}.sys.sp_updateextendedproperty N'MS_Description', N'{2}'{3};\r\n                              ELSE\r\n                              EXEC {0}.sys.sp_addextendedproperty N'MS_Description', N'{2}'{3};";

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetObjectType(string objectType)
        {
            // Maps model type names to extended-property level type keywords. Unlisted types are
            // simply upper-cased, so "Table" becomes TABLE.
            switch (objectType)
            {
                case "ApplicationRole":
                case "DatabaseRole": return "User".ToUpperInvariant();
                case "ClrType":
                case "TableType":
                case "UserDataType": return "Type".ToUpperInvariant();
                case "AggregateFunction": return "Aggregate".ToUpperInvariant();
                case "ScalarFunction":
                case "TableValuedFunction": return "Function".ToUpperInvariant();
                case "DdlTrigger":
                case "DmlTrigger": return "Trigger".ToUpperInvariant();
                case "XmlSchemaCollection": return "XML SCHEMA COLLECTION";
                case "MessageType": return "MESSAGE TYPE";
                case "RemoteServiceBinding": return "REMOTE SERVICE BINDING";
                case "BrokerPriority": return "BROKER PRIORITY";
                case "EventNotification": return "EVENT NOTIFICATION";
                case "PartitionFunction": return "PARTITION FUNCTION";
                case "PartitionScheme": return "PARTITION SCHEME";
            }

            return objectType.ToUpperInvariant();
        }
    }
}
