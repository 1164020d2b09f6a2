/*
 * Lists the views of one MySQL schema and builds a MySqlViewModel for each under the cached
 * database model. GetQuery reads only the names and check options from information_schema. For
 * each row, Read runs SHOW CREATE VIEW on the same connection and parses the script with the MySQL
 * language service. ReadCreateViewScript stores the parsed view in the parsedView field.
 * ExecuteCreateViewQuery copies its algorithm, check option, definer, security and SQL onto the
 * model, then clears the field. BeforeFetch must run first, as every step uses databaseModel.
 */
#pragma warning disable

using System.Runtime.CompilerServices;
namespace MySqlViews
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.MySql;
    using Devart.SytaTor.DbObjects.MySql;
    using Devart.SytaTor.Utils;
    using Devart.Shell;
    using Metadata.Readers;

    internal class ViewListProvider : ReaderBase
    {
        /// <summary>
        /// Property id under which the parsed view SQL is stored with SetCachedString.
        /// </summary>
        private const byte SqlDefinitionPropertyId = 2;

        private IDbObjectModel databaseModel;
        /// <summary>
        /// Handoff slot between the ReadCreateViewScript callback and ExecuteCreateViewQuery; it is
        /// null whenever no parse is in progress.
        /// </summary>
        private MySqlView parsedView;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewListProvider() : base(DefaultNodeName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string schemaName)
        {
            // Both sides are lowered, so the schema matches regardless of case; the name is
            // inserted into the SQL literal through QuoteSchemaName.
            return string.Format(@"SELECT v.table_name
, v.check_option
  FROM information_schema.views AS v 
  WHERE LOWER(table_schema) = LOWER('{0}')
  ORDER BY v.table_name;",
                QuoteSchemaName(schemaName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeFetch()
        {
            base.BeforeFetch();
            databaseModel = Context.GetRootModel(DbObjectType.Database);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            var viewModel =
                new MySqlViewModel(new ObjectModelName(Context.NameConverter), GetServerLocation()) {
                    Name = reader.GetString(reader.GetOrdinal("table_name")),
                    CheckOptionValue = reader.GetString(reader.GetOrdinal("check_option"))
                };
            // Set before the script is parsed so that the model and the parser agree on how double
            // quotes are read.
            viewModel.AnsiQuotes = IsAnsiQuotesMode();
            ExecuteCreateViewQuery(GetServerLocation().Connection, viewModel);
            viewModel.RootUID = viewModel.ParentUID = databaseModel.UID;
            viewModel.Parent = CreateObjectReference(databaseModel.Name, DbObjectType.Database, null);
            AddModel(viewModel, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadCreateViewScript(IDataReader reader)
        {
            if (reader.Read())
            {
                // In the SHOW CREATE VIEW result, column 0 is the view name and column 1 is the
                // CREATE statement.
                var createScript = reader.GetString(1);
                if (string.IsNullOrEmpty(createScript))
                {
                    parsedView = null;
                    return;
                }
                // Parsing needs the connection, server info, owning database and quote mode, all
                // gathered in dbObjectsInfo.
                var languageService = (ILanguageService)ServiceManager.GetService<IDatabaseProviderService>()[Constants.MySqlProviderId].CreateObject("LanguageService");
                var dbObjectsInfo = new DbObjectsInfo();
                dbObjectsInfo.ConnectionSupport = GetServerLocation().Connection;
                dbObjectsInfo.ServerInformation = Context.ServerInfo;
                dbObjectsInfo.Owner = databaseModel.Name;
                dbObjectsInfo.AnsiQuotes = IsAnsiQuotesMode();
                using (StringReader sr = new StringReader(createScript))
                    languageService.GetDatabaseObjects(sr, dbObjectsInfo);
                if (dbObjectsInfo.DbObjects == null || dbObjectsInfo.DbObjects.Count == 0)
                {
                    parsedView = null;
                    return;
                }

                System.Collections.Generic.List<IDbObject> objects;
                // Only the first parsed View object is kept; a script yielding none leaves
                // parsedView null, so the model keeps only its list values.
                if (dbObjectsInfo.DbObjects.TryGetValue("View", out objects) && objects.Count > 0)
                {
                    parsedView = (MySqlView)objects[0];
                }
                else
                {
                    parsedView = null;
                }
            }
            else
            {
                parsedView = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteCreateViewQuery(IDataConnectionSupport connAdapter, MySqlViewModel viewModel)
        {
            // The view is named with its database, so the statement does not depend on the
            // connection's current database.
            QueryHelper.ExecuteReader(connAdapter, string.Format("SHOW CREATE VIEW {0}", 
                Context.NameConverter.Build(SchemaObjectNameFormat.Protective, databaseModel.Name, 
                viewModel.Name)), ReadCreateViewScript);

            if (parsedView != null)
            {
                viewModel.CheckOption = parsedView.CheckOption;
                viewModel.Algorithm = parsedView.Algorithm;

                // Definer and Security are copied only when the server supports a definer clause.
                if (Context.ServerInfo.IsPropertySupported("SupportsViewDefinerClause"))
                {
                    viewModel.Definer = parsedView.Definer;
                    viewModel.Security = parsedView.Security;
                }
                
                viewModel.SetCachedString(SqlDefinitionPropertyId, parsedView.Sql,
                    Cache);
                // Cleared so that a later view whose script fails to parse cannot pick up this
                // view's data.
                parsedView = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAnsiQuotesMode()
        {
            // The test looks for a substring and ignores case, so a sql_mode of
            // "STRICT_TRANS_TABLES,ANSI_QUOTES" gives true, while an empty or null mode gives
            // false.
            var sqlMode = ((MySqlServerModel)databaseModel.Parent.Object).SqlMode;
            return !string.IsNullOrEmpty(sqlMode) 
                && sqlMode.ToLower(CultureInfo.InvariantCulture).IndexOf("ansi_quotes") >= 0;
        }
        
        public static string DefaultNodeName = "Views";
    }
}
