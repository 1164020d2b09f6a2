/*
 * Builds table models for one schema from information_schema.TABLES joined to the character-set
 * applicability view. Read copies the plain columns first, then tokenizes the CREATE_OPTIONS text
 * with the MySQL token source, so options found there fill the engine-specific properties and can
 * override values already read. For FEDERATED or CONNECT tables it runs an extra SHOW CREATE TABLE
 * per row to recover the connection string. BeforeFetch caches the database root model, which Read
 * and GetConnection use for parent UIDs and name building, so it has to run before any Read.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ScriptSupport.MySql;
using Devart.SytaTor.Utils;

using Devart.SytaTor.DbObjectModels.MySql;

using Devart.Shell;

using Metadata.Readers;

namespace MySqlTableMetadata
{
    internal class MySqlTableLoader : ReaderBase
    {
        /// <summary>
        /// Database root model set by BeforeFetch; null before that.
        /// </summary>
        private IDbObjectModel Database;

        public MySqlTableLoader()
            : base("Tables")
        {
            ;
        }

        public override void BeforeFetch()
        {
            base.BeforeFetch();

            Database = Context.GetRootModel(DbObjectType.Database);
        }

        public override string GetQuery(string schemaName)
        {
            // The comma join acts as an inner join on collation, so a table whose collation has no
            // row in the applicability view is not returned, and rows with NULL create_options are
            // skipped too. The schema name goes through QuoteSchemaName before being placed inside
            // the quotes.
            return string.Format(
            @"SELECT
  t.TABLE_NAME as name,
  t.ENGINE,
  t.AUTO_INCREMENT,
  t.AVG_ROW_LENGTH,
  t.TABLE_COLLATION as collation,
  t.ROW_FORMAT,
  t.CREATE_TIME,
  t.UPDATE_TIME,
  t.TABLE_COMMENT as comment,
  t.CREATE_OPTIONS,
  ccsa.character_set_name
FROM information_schema.TABLES t,
     information_schema.COLLATION_CHARACTER_SET_APPLICABILITY ccsa
WHERE ccsa.collation_name = t.table_collation AND t.table_schema = '{0}' AND t.create_options IS NOT NULL
ORDER BY t.TABLE_NAME;", QuoteSchemaName(schemaName));
        }

        public override void Read(IDataReader reader)
        {
            var tableModel = new MySqlTableModel(new ObjectModelName(Context.NameConverter), GetServer());
            tableModel.Name = reader.GetString(reader.GetOrdinal("name"));
            tableModel.Engine = reader.GetString(reader.GetOrdinal("engine"));
            // 0 is passed as the fallback for a NULL AUTO_INCREMENT.
            tableModel.AutoIncrement = reader.GetNullable<decimal>("auto_increment", 0);
            // May be replaced by an avg_row_length entry found later by ParseOptions.
            tableModel.AverageRowLength = reader.GetDecimal(reader.GetOrdinal("avg_row_length"));
            tableModel.Collation = reader.GetString(reader.GetOrdinal("collation"));
            string rowFormat = reader.GetString(reader.GetOrdinal("ROW_FORMAT"));
            // An empty ROW_FORMAT leaves RowFormat at its default. Otherwise the text is matched
            // case-insensitively to a RowFormatType name, and text naming no member makes
            // Enum.Parse throw. ParseOptions may still override the value.
            if (!string.IsNullOrEmpty(rowFormat))
                tableModel.RowFormat = (RowFormatType)Enum.Parse(typeof(RowFormatType), rowFormat, true);
            // Missing creation or update times become DateTime.MinValue.
            tableModel.CreateDate = reader.GetNullable<DateTime>("CREATE_TIME", DateTime.MinValue);
            tableModel.ModifyDate = reader.GetNullable<DateTime>("UPDATE_TIME", DateTime.MinValue);
            tableModel.Comment = reader.GetString(reader.GetOrdinal("comment"));
            // Runs after the column reads, so option values win where both exist.
            ParseOptions(tableModel, reader.GetString(reader.GetOrdinal("create_options")));
            tableModel.Charset = reader.GetString(reader.GetOrdinal("character_set_name"));
            // Engine names are compared ignoring case; only these two engines cost an extra query
            // per table.
            if (tableModel.Engine.Equals("FEDERATED", StringComparison.InvariantCultureIgnoreCase) || tableModel.Engine.Equals("CONNECT", StringComparison.InvariantCultureIgnoreCase))
                tableModel.Connection = GetConnection(GetServer().Connection, tableModel);

            // Tables hang off the database, so root and parent UIDs both use its UID.
            tableModel.RootUID = tableModel.ParentUID = Database.UID;
            tableModel.Parent = CreateReference(Database.Name, DbObjectType.Database);

            AddModel(tableModel);
        }

        /// <summary>
        /// Walks the option tokens once, treating each recognized keyword as a key whose value is
        /// taken by NextTokenValue. For example, a MaxRows token followed by = and 100 sets MaxRows
        /// to 100. Unrecognized token types are passed over, and because NextTokenValue consumes
        /// the value, the loop resumes at the next option.
        /// </summary>
        private void ParseOptions(MySqlTableModel table, string optList)
        {
            // The token source and the name converter both come from the MySQL provider's
            // container.
            ITokenSourceProvider provider = ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ITokenSourceProvider>();
            ISqlTokenSource ss = provider.GetTokens(optList, true);
            ISchemaObjectNameConverter converter = ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISchemaObjectNameConverter>();
            while (ss.NextToken() && !ss.CurrentToken.IsEof)
            {
                IToken token = ss.CurrentToken;
                // A quoted identifier is unquoted and tokenized again, so an option keyword
                // written in quotes is still recognized. Only the first token of the unquoted text
                // is used, and if there is none the quoted token is kept.
                if (token.Type == (int)SqlTokenType.Identifier && converter.IsQuoted(token.Text))
                {
                    ISqlTokenSource bs = provider.GetTokens(converter.ClearQuotes(token.Text), true);
                    if (bs.NextToken())
                        token = bs.CurrentToken;
                }
                switch (token.Type)
                {
                    case (int)SqlTokenType.Identifier:
                        // Set once "partitioned" appears anywhere; other plain identifiers leave
                        // it as it is.
                        table.IsPartitioned |= string.Equals(token.Text, "partitioned", StringComparison.OrdinalIgnoreCase);
                        break;
                    case (int)SqlTokenType.MinRows:
                        if (NextTokenValue(ss, out token))
                            table.MinRows = Convert.ToUInt64(token.Text, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case (int)SqlTokenType.MaxRows:
                        if (NextTokenValue(ss, out token))
                            table.MaxRows = Convert.ToUInt64(token.Text, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case (int)SqlTokenType.AvgRowLength:
                        if (NextTokenValue(ss, out token))
                            table.AverageRowLength = Convert.ToUInt32(token.Text, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case (int)SqlTokenType.RowFormat:
                        if (NextTokenValue(ss, out token))
                            table.RowFormat = (RowFormatType)Enum.Parse(typeof(RowFormatType), token.Text, true);
                        break;
                    // Flags are true only for exactly "1"; "0", "DEFAULT" or anything else gives
                    // false.
                    case (int)SqlTokenType.PackKeys:
                        if (NextTokenValue(ss, out token))
                            table.IsPackKeys = token.Text == "1";
                        break;
                    // Both checksum spellings set the same flag.
                    case (int)SqlTokenType.Checksum:
                    case (int)SqlTokenType.TableChecksum:
                        if (NextTokenValue(ss, out token))
                            table.IsChecksum = token.Text == "1";
                        break;
                    case (int)SqlTokenType.DelayKeyWrite:
                        if (NextTokenValue(ss, out token))
                            table.IsDelayKeyWrite = token.Text == "1";
                        break;
                    case (int)SqlTokenType.PageChecksum:
                        if (NextTokenValue(ss, out token))
                            table.IsPageChecksum = token.Text == "1";
                        break;
                    case (int)SqlTokenType.Transactional:
                        if (NextTokenValue(ss, out token))
                            table.IsTransactional = token.Text == "1";
                        break;
                    // String quotes are removed from the stored value.
                    case (int)SqlTokenType.PageCompressed:
                        if (NextTokenValue(ss, out token))
                            table.PageCompression = Context.NameConverter.ClearStringQuotes(token.Text);
                        break;
                    case (int)SqlTokenType.Encrypted:
                    case (int)SqlTokenType.TableEncrypted:
                        if (NextTokenValue(ss, out token))
                            table.Encrypted = token.Text;
                        break;
                    case (int)SqlTokenType.EncryptionKeyId:
                        if (NextTokenValue(ss, out token))
                            table.EncryptionKeyId = Convert.ToUInt32(token.Text, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    // Unlike the numeric cases that use Convert, a non-integer value here is
                    // skipped by TryParse and leaves the property unchanged.
                    case (int)SqlTokenType.StatsPersistent:
                        int stat;
                        if (NextTokenValue(ss, out token) && int.TryParse(token.Text, out stat))
                            table.EnablePersistentStatistics = stat == 1;
                        break;
                    case (int)SqlTokenType.StatsAutoRecalc:
                        int auto;
                        if (NextTokenValue(ss, out token) && int.TryParse(token.Text, out auto))
                            table.AutoRecalculateStatistics = auto == 1;
                        break;
                    case (int)SqlTokenType.StatsSamplePages:
                        if (NextTokenValue(ss, out token))
                            table.NumberIndexPagesToSample = Convert.ToInt32(token.Text, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case (int)SqlTokenType.TableType:
                        if (NextTokenValue(ss, out token))
                            table.TableType = token.Text;
                        break;
                    case (int)SqlTokenType.TableName:
                        if (NextTokenValue(ss, out token))
                            table.JdbcTableName = token.Text;
                        break;
                    case (int)SqlTokenType.Json:
                        if (NextTokenValue(ss, out token))
                            table.JsonFileName = token.Text;
                        break;
                    case (int)SqlTokenType.BlockSize:
                        if (NextTokenValue(ss, out token))
                            table.BlockSize = Convert.ToInt32(token.Text, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    // The value is compared lowercased, so "YES" or "Yes" also count as true;
                    // every other value is false.
                    case (int)SqlTokenType.IetfQuotes:
                        if (NextTokenValue(ss, out token))
                            table.IsIetfQuotes = token.Text.ToLowerInvariant() == "yes";
                        break;
                    case (int)SqlTokenType.Compressed:
                        if (NextTokenValue(ss, out token))
                            table.IsZipped = token.Text == "1";
                        break;
                    // Convert.ToByte throws for values outside 0 to 255.
                    case (int)SqlTokenType.Multiple:
                        if (NextTokenValue(ss, out token))
                            table.Multiple = Convert.ToByte(token.Text, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case (int)SqlTokenType.Header:
                        if (NextTokenValue(ss, out token))
                            table.IsHeader = token.Text == "1";
                        break;
                    case (int)SqlTokenType.SepChar:
                        if (NextTokenValue(ss, out token))
                            table.SepChar = token.Text;
                        break;
                    case (int)SqlTokenType.QCHAR:
                        if (NextTokenValue(ss, out token))
                            table.Qchar = token.Text;
                        break;
                    case (int)SqlTokenType.Quoted:
                        if (NextTokenValue(ss, out token))
                            table.Quoted = Convert.ToByte(token.Text, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case (int)SqlTokenType.ReadOnly:
                        if (NextTokenValue(ss, out token))
                            table.IsReadOnly = token.Text == "1";
                        break;
                    case (int)SqlTokenType.OPT_LIST:
                        if (NextTokenValue(ss, out token))
                            table.OptionList = token.Text;
                        break;
                }
            }
        }

        /// <summary>
        /// Advances to the option's value, skipping one optional Assign token, so "pack_keys=1" and
        /// "pack_keys 1" both yield the 1 token. It returns false with a null token when the stream
        /// ends after the key or after the =, and the caller then leaves the property untouched.
        /// </summary>
        private bool NextTokenValue(ISqlTokenSource ss, out IToken token)
        {
            if (ss.NextToken())
            {
                token = ss.CurrentToken;
                if (token.Type == (int)SqlTokenType.Assign)
                {
                    if (ss.NextToken())
                        token = ss.CurrentToken;
                    else
                        token = null;
                }
                return token != null;
            }
            token = null;
            return false;
        }

        /// <summary>
        /// Runs SHOW CREATE TABLE on the given connection, using a name built from the cached
        /// database and the table. It parses the CREATE statement in column 1 with
        /// MySqlTableOptionParser and returns its Connection option. When no row comes back, the
        /// result stays the empty string.
        /// </summary>
        private string GetConnection(IDataConnectionSupport connectionSupport, MySqlTableModel table)
        {
            string connection = string.Empty;
            QueryHelper.ExecuteReader(connectionSupport, string.Format("SHOW CREATE TABLE {0}", Context.NameConverter.Build(SchemaObjectNameFormat.Default, Database.Name, table.Name)),
                showCreateReader =>
                {
                    if (showCreateReader.Read())
                    {
                        TableOptions options = new MySqlTableOptionParser(ServiceManager.GetContainer(connectionSupport.Provider)).ParseOptions(showCreateReader.GetString(1));
                        connection = options.Connection;
                    }
                });
            return connection;
        }
    }
}
