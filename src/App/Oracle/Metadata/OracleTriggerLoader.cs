/*
 * Builds an OracleTriggerModel for each trigger row and registers it under the cached database
 * model. Read sets the target reference from BASE_OBJECT_TYPE and splits TRIGGER_TYPE into timing
 * parts. It then hands the DESCRIPTION text to ProcessDescription, which tokenizes it and scans
 * for UPDATE OF column lists and FOLLOWS trigger lists. The constructor resolves the token numbers
 * once, so the scan compares integer token types. Read needs BeforeFetch first, because both the
 * name and the parent use the cached database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace App.Oracle.Metadata
{
	internal class OracleTriggerLoader : MetadataReaderBase
	{
		public static string TriggerObjectTypeName = "Trigger";

		/// <summary>
		/// Token type numbers from the syntax schema, compared with IToken.Type while scanning the
		/// description.
		/// </summary>
		private readonly int triggerUpdateX;
		private readonly int ofX;
		private readonly int followsX;
		private readonly int dotX;
		private readonly int commaX;
		private IDbObjectModel database;
		private ITokenSourceProvider _tokenSourceProvider;
		private ISyntaxSchema _syntaxSchema;

		public OracleTriggerLoader()
			: base(TriggerObjectTypeName)
		{
			var container = ServiceManager.GetContainer(Constants.OracleProviderId);
			_tokenSourceProvider = container.Resolve<ITokenSourceProvider>();
			_syntaxSchema = container.Resolve<ISyntaxSchema>();

			triggerUpdateX = _syntaxSchema.GetTokenNumber("UPDATE", 0);
			ofX = _syntaxSchema.GetTokenNumber("OF", 0);
			followsX = _syntaxSchema.GetTokenNumber("FOLLOWS", 0);
			dotX = _syntaxSchema.GetTokenNumber(".", 0);
			commaX = _syntaxSchema.GetTokenNumber(",", 0);
		}

		public override string GetQuery(string header)
		{
			return BuildQuery("Trigger", header);
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			database = Context.GetRootModel(DbObjectType.Database);
		}

		public override void Read(IDataReader reader)
		{
			ObjectModelName name = new ObjectModelName(Context.NameConverter)
			{
				Parts =
				{
					{"Schema", GetTriggerOwner(reader)},
					{"Name", reader.GetString(reader.GetOrdinal("TRIGGER_NAME"))},
				},
			};

			// Root and parent UIDs come from the database even when the schema part is another
			// owner taken from the OWNER column.
			name.ParentUID = name.RootUID = database.UID;

			OracleTriggerModel model = new OracleTriggerModel(name, GetLocation());

			model.Name = reader.GetString(reader.GetOrdinal("TRIGGER_NAME"));
			model.DefinitionText = reader.GetString(reader.GetOrdinal("TRIGGER_BODY"));
			model.TriggerOn = reader.GetString(reader.GetOrdinal("BASE_OBJECT_TYPE")).Trim();

			string owner = reader.GetString(reader.GetOrdinal("TABLE_OWNER"));
			string objectName = reader.GetString(reader.GetOrdinal("TABLE_NAME"));

			// Lower-casing makes the match case-insensitive. A schema trigger targets a Database
			// reference named by the owner. A database trigger targets the server root model
			// directly. Any other base type throws.
			switch(model.TriggerOn.ToLowerInvariant())
			{
				case "table":
					model.Target = CreateReference(owner, objectName, DbObjectType.Table, "TargetObject");
					break;

				case "view":
					model.Target = CreateReference(owner, objectName, DbObjectType.View, "TargetObject");
					break;

				case "schema":
					model.Target = new DbObjectReference
					{
						Description = "TargetObject",
						Name = owner,
						Location = GetLocation(),
						Type = DbObjectType.Database,
					};
					break;

				case "database":
					model.Target = new DbObjectReference
					{
						Description = "TargetObject",
						Location = GetLocation(),
						Type = DbObjectType.Server,
						Object = Context.GetRootModel(DbObjectType.Server),
					};
					break;

				default:
					throw new InvalidOperationException();
			}

			string evnt = reader.GetString(reader.GetOrdinal("TRIGGERING_EVENT")).Trim();
			// Each "ERROR" in the upper-cased event becomes "SERVERERROR", so "ERROR" gives
			// "SERVERERROR".
			model.Event = evnt.ToUpper().Replace("ERROR", "SERVERERROR");

			string type = reader.GetString(reader.GetOrdinal("TRIGGER_TYPE"));

			// The first run of non-space characters is the timing, and the rest after one optional
			// space is the object. For example, "BEFORE EACH ROW" gives "BEFORE" and "EACH ROW".
			// An empty or all-blank string does not match and leaves both unset.
			Match m = System.Text.RegularExpressions.Regex.Match(type, @"(?<timing>\S+)\s?(?<last>.*)");

			if (m.Success)
			{
				model.Timing = m.Groups["timing"].Value;
				model.TimingObject = m.Groups["last"].Value;
			}

			model.Status = reader.GetString(reader.GetOrdinal("status"));
			// The comparison is case-sensitive, so only "ENABLED" sets Enabled.
			model.Enabled = model.Status == "ENABLED";

			model.ReferencingName = reader.GetString(reader.GetOrdinal("REFERENCING_NAMES"));
			model.WhenClause = reader.GetString(reader.GetOrdinal("WHEN_CLAUSE"));
			model.ActionType = reader.GetString(reader.GetOrdinal("ACTION_TYPE"));
			ProcessDescription(reader.GetString(reader.GetOrdinal("DESCRIPTION")), model);
			model.Created = reader.GetDateTime(reader.GetOrdinal("created"));
			model.LastModified = reader.GetDateTime(reader.GetOrdinal("last_ddl_time"));
			model.Parent = RegisterReferenceHelper(database.Name, DbObjectType.Database, null);
			model.Parent.Object = database;

			RegisterModel(model, null);
		}

		private string GetTriggerOwner(IDataReader reader)
		{
			// When the query has no OWNER column, the trigger is named under the cached database.
			int ordinal = FindColumnOrdinal(reader, "OWNER");
			if (ordinal < 0)
			{
				return database.Name;
			}
			return reader.GetString(ordinal);
		}

		/// <summary>
		/// Walks the description's tokens once. For "T BEFORE UPDATE OF A, B ON X" it reads UPDATE,
		/// sees OF, collects [A, B] and resumes at ON.
		/// </summary>
		private void ProcessDescription(string description, OracleTriggerModel model)
		{
			ISqlTokenSource tokenSource = _tokenSourceProvider.GetTokens(description, true);

			while (tokenSource.NextToken())
			{
				IToken token = tokenSource.CurrentToken;

				if (token.Type == triggerUpdateX)
				{
					if (tokenSource.NextToken())
					{
						token = tokenSource.CurrentToken;
						if (token.Type == ofX)
						{
							model.UpdateColumns = ReadUpdateColumns(tokenSource);
							// The column reader leaves the source on the token after the list.
							// Refreshing token lets that same token be tested for FOLLOWS before
							// the loop advances past it.
							token = tokenSource.CurrentToken;
						}
					}
				}

				// FOLLOWS lists are read only when the server reports SupportsTriggerFollows.
				if (token.Type == followsX && Context.ServerInfo.IsPropertySupported("SupportsTriggerFollows"))
				{
					model.FollowTriggers = ReadTriggerNames(tokenSource);
					token = tokenSource.CurrentToken;
				}
			}
		}

		/// <summary>
		/// Reads the first token after OF, then one more name after each comma; every name goes
		/// through NameConverter.Validate. The source ends on the first token after the list that
		/// is not a comma. If the source ends right after OF, no first name is added.
		/// </summary>
		private List<string> ReadUpdateColumns(ISqlTokenSource tokens)
		{
			List<string> columns = new List<string>();

			if (tokens.NextToken() && !tokens.CurrentToken.IsEof)
			{
				columns.Add(Context.NameConverter.Validate(tokens.CurrentToken.Text, ValidateOptions.Default));
				tokens.NextToken();
			}

			for (; tokens.CurrentToken.Type == commaX && tokens.NextToken(); )
			{
				columns.Add(Context.NameConverter.Validate(tokens.CurrentToken.Text, ValidateOptions.Default));
				tokens.NextToken();
			}

			return columns;
		}

		/// <summary>
		/// Uses the same comma loop as ReadUpdateColumns, but each item may be owner-qualified. A
		/// dot followed by another token joins both validated parts, so "FOLLOWS S.T1, T2" yields
		/// "S.T1" and "T2".
		/// </summary>
		private List<string> ReadTriggerNames(ISqlTokenSource tokens)
		{
			List<string> triggers = new List<string>();

			if (tokens.NextToken() && !tokens.CurrentToken.IsEof)
			{
				var tokenName = Context.NameConverter.Validate(tokens.CurrentToken.Text, ValidateOptions.Default);
				tokens.NextToken();

				if (tokens.CurrentToken.Type == dotX && tokens.NextToken())
				{
					triggers.Add(tokenName + "." + Context.NameConverter.Validate(tokens.CurrentToken.Text, ValidateOptions.Default));
					tokens.NextToken();
				}
				else
				{
					triggers.Add(tokenName);
				}
			}

			for (; tokens.CurrentToken.Type == commaX && tokens.NextToken(); )
			{
				var tokenName = Context.NameConverter.Validate(tokens.CurrentToken.Text, ValidateOptions.Default);
				tokens.NextToken();

				if (tokens.CurrentToken.Type == dotX && tokens.NextToken())
				{
					triggers.Add(tokenName + "." + Context.NameConverter.Validate(tokens.CurrentToken.Text, ValidateOptions.Default));
					tokens.NextToken();
				}
				else
				{
					triggers.Add(tokenName);
				}
			}

			return triggers;
		}
	}
}
