/*
 * Reads Oracle views from a metadata query into OracleViewModel objects placed under the current
 * database model. BeforeFetch must run before Read, because it stores the database root model that
 * each row's name, parent and schema switch depend on. For each row, Read copies the status,
 * dates, comment and type columns. It moves a trailing WITH CHECK OPTION or WITH READ ONLY clause
 * out of the view text into a Restrictions label and caches the formatted definition. It then
 * attaches an optional check constraint and, for valid views, asks the server for the query's
 * result columns.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.DbObjects.Oracle;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace App.Oracle.Metadata {

internal class OracleViewBuilder : MetadataReaderBase {

	public static string ViewsCategory = "Views";

	/// <summary>
	/// Set in BeforeFetch and null until then, so Read and ExtractColumnNames depend on that call.
	/// </summary>
	private IDbObjectModel databaseModel;

	public OracleViewBuilder() : base(ViewsCategory) {
	}

	public override string GetQuery(string condition) {
		return this.BuildQuery("View", condition);
	}

	public override void BeforeFetch() {
		base.BeforeFetch();
		databaseModel = Context.GetRootModel(DbObjectType.Database);
	}

	public override void Read(IDataReader reader) {
		ObjectModelName name = new ObjectModelName(Context.NameConverter);
		name.Parts.Add("Schema", databaseModel.Name);
		name.Parts.Add("Name", reader.GetString(reader.GetOrdinal("object_name")));
		ObjectModelName objectModelName = name;
		objectModelName.RootUID = objectModelName.ParentUID = databaseModel.UID;
		OracleViewModel oracleViewModel = new OracleViewModel(name, GetLocation());
		oracleViewModel.Status = reader.GetString(reader.GetOrdinal("status"));
		// DateTime.MinValue is passed as the fallback for these date lookups.
		oracleViewModel.CreateDate = ModelLookupHelper.GetValue(reader, "CREATED", DateTime.MinValue);
		oracleViewModel.ModifyDate = ModelLookupHelper.GetValue(reader, "LAST_DDL_TIME", DateTime.MinValue);
		oracleViewModel.Description = reader.GetString(reader.GetOrdinal("COMMENTS"));
		// EDITIONING_VIEW is read only when the server reports editioning support; otherwise
		// IsEditioning keeps its default.
		if (Context.ServerInfo.IsPropertySupported("SupportsEditioning")) {
			oracleViewModel.IsEditioning = reader.GetString(reader.GetOrdinal("EDITIONING_VIEW")) == "Y";
		}

		oracleViewModel.OidText = reader.GetString(reader.GetOrdinal("OID_TEXT"));
		oracleViewModel.TypeText = reader.GetString(reader.GetOrdinal("TYPE_TEXT"));
		oracleViewModel.ViewType = reader.GetString(reader.GetOrdinal("VIEW_TYPE"));
		oracleViewModel.ViewTypeOwner = reader.GetString(reader.GetOrdinal("VIEW_TYPE_OWNER"));
		string input = reader.GetString(reader.GetOrdinal("TEXT"));
		input = OracleSourceObjectUtils.NormalizeSources(input);
		// Parsing runs after normalization and before formatting. When a clause is confirmed, the
		// cached definition no longer contains it.
		oracleViewModel.Restrictions = ParseRestrictions(ref input);
		ICodeFormatter codeFormatter = ServiceManager.GetContainer(Context.ServerInfo.Provider).Resolve<ICodeFormatter>();
		oracleViewModel.SetCachedString(DbObjectModelPropertyID.DefinitionText, codeFormatter.FormatText(input), Cache);
		// The constraint_name column may be absent from the result set. FindColumnOrdinal then
		// gives -1 and no constraint is attached.
		int ordinal = FindColumnOrdinal(reader, "constraint_name");
		if (ordinal > -1) {
			OracleCheckConstraintModel oracleCheckConstraintModel = new OracleCheckConstraintModel(new ObjectModelName(Context.NameConverter), oracleViewModel.Location);
			oracleCheckConstraintModel.Name = reader.GetString(ordinal);
			oracleCheckConstraintModel.Generated = reader.GetString(reader.GetOrdinal("generated"));
			oracleViewModel.Constraint = oracleCheckConstraintModel;
		}

		// Column extraction sends the definition to the server, so it runs only for views whose
		// status is exactly "VALID", compared case-sensitively.
		if (string.Equals(oracleViewModel.Status, "VALID")) {
			// ExtractColumnNames reads the view's DefinitionText, so this call comes after the
			// definition is cached above.
			ExtractColumnNames(((IServerLocation)GetLocation()).Connection, oracleViewModel);
		}

		oracleViewModel.Parent = GetParentReference(databaseModel.Name, DbObjectType.Database);
		oracleViewModel.Parent.Object = databaseModel;
		AddModel(oracleViewModel);
	}

	/// <summary>
	/// Finds a WITH CHECK clause, or failing that WITH READ, confirms it with the Oracle lexer, and
	/// returns "Read Only", "With Check Option" or an empty string. Example: in "SELECT a FROM t
	/// WITH READ ONLY", the clause starts at index 16, so lexing begins at "WITH READ ONLY". Once
	/// that is confirmed, textSql becomes "SELECT a FROM t ".
	/// </summary>
	private string ParseRestrictions(ref string textSql) {
		bool hasCheckOption = false;
		bool isReadOnly = false;
		string text = textSql.ToUpper();
		// The search runs on an upper-cased copy, but clauseStart is then used as an index into textSql,
		// so the two strings must keep the same length.
		int clauseStart = text.IndexOf("WITH CHECK", 0);
		// WITH CHECK is searched first and WITH READ only when it is absent. If neither is found,
		// the label is empty and textSql is left unchanged.
		if (clauseStart == -1) {
			clauseStart = text.IndexOf("WITH READ", 0);
			if (clauseStart == -1 || clauseStart > textSql.Length) {
				return string.Empty;
			}
		}
		text = textSql.Substring(clauseStart, textSql.Length - clauseStart);
		Devart.Common.Lexer lexer = new Devart.Common.Lexer(text, OracleLexerTables.Keywords, OracleLexerTables.Symbols, Devart.Common.LexerBehavior.IgnoreComments | Devart.Common.LexerBehavior.IgnoreExtendedKeywordsCase | Devart.Common.LexerBehavior.IgnoreSpaces | Devart.Common.LexerBehavior.IdentifyDefault);
		Devart.Common.Token nextToken = lexer.GetNextToken();
		while (nextToken.Type != Devart.Common.TokenType.EOF) {
			// Only a token with id 3010 starts a check. The next token must be CHECK, or READ
			// followed by ONLY.
			if (nextToken.Id == 3010) {
				nextToken = lexer.GetNextToken();
				if (nextToken.ToString() == "CHECK") {
					hasCheckOption = true;
				} else if (nextToken.ToString() == "READ") {
					nextToken = lexer.GetNextToken();
					if (nextToken.ToString() == "ONLY") {
						isReadOnly = true;
					}
				}
				// The first confirmed option cuts textSql at clauseStart and stops the scan, so at
				// most one of the two flags ends up set.
				if ((isReadOnly | hasCheckOption)) {
					textSql = textSql.Substring(0, clauseStart);
					break;
				}
			}
			nextToken = lexer.GetNextToken();
		}

		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		if (isReadOnly) {
			stringBuilder.Append("Read Only");
		}

		if (hasCheckOption) {
			if (stringBuilder.Length > 0) {
				stringBuilder.Append(", ");
			}

			stringBuilder.Append("With Check Option");
		}

		return stringBuilder.ToString();
	}

	/// <summary>
	/// Gets the view's result columns by asking the server for the schema table of its definition
	/// query, then appends each ColumnName to OriginalColumnNames. The locked connection is
	/// switched to the view's schema when it differs from the current one, and switched back
	/// afterwards.
	/// </summary>
	private void ExtractColumnNames(IDataConnectionSupport connection, OracleViewModel viewModel) {
		string query = viewModel.DefinitionText;
		if (!string.IsNullOrEmpty(query)) {
			// Trailing whitespace and semicolons are trimmed because the text is run as a query. A
			// definition that is only ";" becomes empty and is skipped.
			query = query.TrimEnd().TrimEnd(';').TrimEnd();
		}

		if (!string.IsNullOrEmpty(query)) {
			DataTable schemaTable = null;
			Devart.SytaTor.Data.IDbConnectionExtension dbConnectionExtension = connection.LockIDbConnection();
			Devart.SytaTor.Data.IDbCommandExtension dbCommandExtension = connection.CreateCommand();
			dbCommandExtension.Connection = dbConnectionExtension;
			string database = connection.Database;
			try {
				if (databaseModel.Name != database) {
					// A connection without schema support returns with no columns; the finally
					// block still unlocks the connection.
					if (connection.SchemaType == SchemaType.None) {
						return;
					}

					connection.ChangeDatabase(dbConnectionExtension, databaseModel.Name);
				}

				schemaTable = QueryHelper.GetSchemaTable(dbCommandExtension, query, connection.ServerInformation);
			} catch (System.Data.Common.DbException ex) {
				ServiceManager.TraceException(this, new MessageException(DbErrorsRes.UnableToExtractColumns + " " + DbErrorsRes.InvalidQueryText, ex));
			} finally {
				// Switches back only when the connection is still open, the original name is
				// known, and the view's schema differed from it.
				if (dbConnectionExtension.State == ConnectionState.Open && !string.IsNullOrEmpty(database) && databaseModel.Name != database) {
					connection.ChangeDatabase(dbConnectionExtension, database);
				}

				connection.UnlockIDbConnection(dbConnectionExtension, true, false);
			}

			if (schemaTable != null) {
				foreach (DataRow row in schemaTable.Rows) {
					viewModel.OriginalColumnNames.Add(row["ColumnName"].ToString());
				}
			}
		}
	}

}

}
