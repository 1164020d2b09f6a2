/*
 * Builds MySqlColumnModel objects for every column of one schema from information_schema.columns
 * and attaches each to its parent table. GetQuery picks one of four queries depending on whether
 * the server supports generation expressions and geometry SRIDs. Read relies on the same two
 * server properties to know which extra columns are present. For each row, Read parses the type
 * text into a data type model, normalizes the default value into SQL literal form, and decodes the
 * extra column into auto-increment, computed-storage and on-update flags. It then links the column
 * to its table by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.Common.MySql;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using Metadata.CollectionReaders;

namespace MySqlColumns
{
	/// <summary>
	/// Reads the columns of one schema in a single query, one row per column, ordered by table and
	/// ordinal position.
	/// </summary>
	internal class ColumnsLoader : SingleCollectionReader
	{
		private const int CloseBracketId = 1007;

		private const int OpenBracketId = 1008;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ColumnsLoader(DbObjectType c) : base(c, "Columns of " + c)
		{
		}

		/// <summary>
		/// Adds generation_expression when SupportsComputeExpressionFromIS is set and a left join
		/// to GEOMETRY_COLUMNS for SRID when SupportsGeometryColumnsFromIS is set. Read and
		/// SetupExtra only read those fields under the same conditions. The schema name is compared
		/// case-insensitively through LOWER on both sides.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string c)
		{
			if (Context.ServerInfo.IsPropertySupported("SupportsComputeExpressionFromIS") && GetServerInfo().IsPropertySupported("SupportsGeometryColumnsFromIS"))
			{
				return string.Format("SELECT c.table_name\r\n, c.column_name\r\n, c.column_type\r\n, c.DATA_TYPE\r\n, c.COLLATION_NAME\r\n, c.CHARACTER_SET_NAME\r\n, c.is_nullable\r\n, c.column_default\r\n, c.column_key\r\n, c.extra\r\n, c.column_comment\r\n, c.generation_expression\r\n, gc.SRID\r\nFROM information_schema.columns c\r\nLEFT OUTER JOIN information_schema.GEOMETRY_COLUMNS gc ON (c.TABLE_SCHEMA = gc.F_TABLE_SCHEMA AND c.table_name = gc.F_TABLE_NAME AND c.column_name = gc.G_GEOMETRY_COLUMN)\r\nWHERE LOWER(c.table_schema) = LOWER('{0}')\r\nORDER BY c.table_name, c.ORDINAL_POSITION;", QuoteSchemaName(c));
			}
			if (GetServerInfo().IsPropertySupported("SupportsGeometryColumnsFromIS"))
			{
				return string.Format("SELECT c.table_name\r\n, c.column_name\r\n, c.column_type\r\n, c.DATA_TYPE\r\n, c.COLLATION_NAME\r\n, c.CHARACTER_SET_NAME\r\n, c.is_nullable\r\n, c.column_default\r\n, c.column_key\r\n, c.extra\r\n, c.column_comment\r\n, gc.SRID\r\nFROM information_schema.columns c\r\nLEFT OUTER JOIN information_schema.GEOMETRY_COLUMNS gc ON (c.table_name = gc.F_TABLE_NAME AND c.column_name = gc.G_GEOMETRY_COLUMN)\r\nWHERE LOWER(c.table_schema) = LOWER('{0}')\r\nORDER BY c.table_name, c.ORDINAL_POSITION;", QuoteSchemaName(c));
			}
			if (Context.ServerInfo.IsPropertySupported("SupportsComputeExpressionFromIS"))
			{
				return string.Format("SELECT c.table_name\r\n, c.column_name\r\n, c.column_type\r\n, c.DATA_TYPE\r\n, c.COLLATION_NAME\r\n, c.CHARACTER_SET_NAME\r\n, c.is_nullable\r\n, c.column_default\r\n, c.column_key\r\n, c.extra\r\n, c.column_comment\r\n, c.generation_expression\r\n  FROM information_schema.columns c\r\n  WHERE LOWER(c.table_schema) = LOWER('{0}')\r\n  ORDER BY c.table_name, c.ORDINAL_POSITION;", QuoteSchemaName(c));
			}
			return string.Format("SELECT c.table_name\r\n, c.column_name\r\n, c.column_type\r\n, c.DATA_TYPE\r\n, c.COLLATION_NAME\r\n, c.CHARACTER_SET_NAME\r\n, c.is_nullable\r\n, c.column_default\r\n, c.column_key\r\n, c.extra\r\n, c.column_comment\r\n  FROM information_schema.columns c\r\n  WHERE LOWER(c.table_schema) = LOWER('{0}')\r\n  ORDER BY c.table_name, c.ORDINAL_POSITION;", QuoteSchemaName(c));
		}

		/// <summary>
		/// Order matters here. SetupDataType must run before GetDefaultValue, which reads
		/// DataType.Name and Nullable. SetupExtra must run after GetDefaultValue because computed
		/// columns overwrite DefaultValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader c)
		{
			MySqlColumnModel mySqlColumnModel = new MySqlColumnModel(new ObjectModelName(this.Context.NameConverter), GetServerLocation());
			string tableName = c.GetString(c.GetOrdinal("table_name"));
			mySqlColumnModel.Name = c.GetString(c.GetOrdinal("column_name"));
			SetupDataType(mySqlColumnModel, c);
			mySqlColumnModel.Collation = c.IsDBNull(c.GetOrdinal("COLLATION_NAME")) ? null : c.GetString(c.GetOrdinal("COLLATION_NAME"));
			mySqlColumnModel.Charset = c.IsDBNull(c.GetOrdinal("CHARACTER_SET_NAME")) ? null : c.GetString(c.GetOrdinal("CHARACTER_SET_NAME"));
			mySqlColumnModel.Nullable = (c.GetString(c.GetOrdinal("is_nullable")) == "YES");
			mySqlColumnModel.DefaultValue = GetDefaultValue(c, mySqlColumnModel);
			// Only PRI and UNI set a flag; any other key value, such as MUL or an empty string,
			// leaves both IsPrimary and IsUnique false.
			string columnKey = c.GetString(c.GetOrdinal("COLUMN_KEY"));
			mySqlColumnModel.IsPrimary = (columnKey == "PRI");
			mySqlColumnModel.IsUnique = (columnKey == "UNI");
			SetupExtra(mySqlColumnModel, c);
			mySqlColumnModel.Description = c.GetString(c.GetOrdinal("column_comment"));
			if (GetServerInfo().IsPropertySupported("SupportsGeometryColumnsFromIS"))
			{
				// SRID is null from the left join for non-geometry columns, so RefSystemId is left
				// unset for them.
				int ordinal = c.GetOrdinal("SRID");
				if (!c.IsDBNull(ordinal))
				{
					mySqlColumnModel.RefSystemId = c.GetInt32(ordinal);
				}
			}
			LinkToParent(mySqlColumnModel, tableName);
		}

		/// <summary>
		/// When the name resolves to a table-valued function, the column belongs to the object
		/// referenced by the data type of the function's first Parameter member, so that object is
		/// returned instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDbObjectModel FindParentModel(string c)
		{
			IDbObjectModel dbObjectModel = base.FindParentModel(c);
			if (dbObjectModel != null && dbObjectModel.Type == DbObjectType.TableValuedFunction)
			{
				dbObjectModel = ((ParameterModel)dbObjectModel.Members.GetMembersOfType(DbObjectType.Parameter)[0]).DataType.Object;
			}
			return dbObjectModel;
		}

		/// <summary>
		/// Tokenizes the extra text with the MySQL token source and sets flags from the tokens
		/// found. An empty extra leaves all flags at their defaults.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetupExtra(MySqlColumnModel c, IDataReader m)
		{
			string extra = m.GetString(m.GetOrdinal("extra"));
			if (string.IsNullOrEmpty(extra))
			{
				return;
			}
			ISqlTokenSource tokens = ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ITokenSourceProvider>(new object[0]).GetTokens(extra, true);
			while (tokens.NextToken())
			{
				switch (tokens.CurrentToken.Type)
				{
				case (int)SqlTokenType.AutoIncrement:
					c.IsAutoIncrement = true;
					break;
				case (int)SqlTokenType.Virtual:
					c.ComputedValuesStorageType = MySqlComputedValuesStorageType.Virtual;
					break;
				case (int)SqlTokenType.Persistent:
				case (int)SqlTokenType.Stored:
					c.ComputedValuesStorageType = MySqlComputedValuesStorageType.Persistent;
					break;
				// Consumes up to two more tokens. Only the exact sequence ON, UPDATE,
				// CURRENT_TIMESTAMP sets the flag, and a token consumed here is not revisited by
				// the switch.
				case (int)SqlTokenType.On:
					if (tokens.NextToken() && tokens.CurrentToken.Type == (int)SqlTokenType.Update && tokens.NextToken() && tokens.CurrentToken.Type == (int)SqlTokenType.CurrentTimestamp)
					{
						c.OnUpdateCurrentTimestamp = true;
					}
					break;
				}
			}
			// Only VIRTUAL, PERSISTENT or STORED tokens reach past this point. Such a column is
			// marked virtual and has its default cleared. Its expression is read only when the
			// query included generation_expression.
			if (c.ComputedValuesStorageType == MySqlComputedValuesStorageType.None)
			{
				return;
			}
			c.IsVirtual = true;
			c.DefaultValue = string.Empty;
			if (!Context.ServerInfo.IsPropertySupported("SupportsComputeExpressionFromIS"))
			{
				return;
			}
			c.ComputeExpression = m.GetString(m.GetOrdinal("generation_expression"));
		}

		/// <summary>
		/// Turns column_default into SQL text. The result is NULL or empty for missing defaults, a
		/// quoted and escaped literal for string-like and date/time values, a b'...' literal for
		/// bit values, and the raw text otherwise, for example numbers or CURRENT_TIMESTAMP.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetDefaultValue(IDataReader c, MySqlColumnModel m)
		{
			string dataTypeName = m.DataType.Name.ToLower();
			// MariaDB with version number 100200 or higher is treated as returning defaults in
			// literal form: a text NULL and quoted strings, which are handled below.
			bool mariaDbLiteralDefaults = (MySqlServerType)Context.ServerInfo.GetProperty("MySqlServerType", new object[0]) == MySqlServerType.MariaDB && Context.ServerInfo.ServerVersionNumber >= 100200;
			int ordinal = c.GetOrdinal("column_default");
			string defaultValue = c.IsDBNull(ordinal) ? null : c.GetString(ordinal);
			// A missing default yields an empty string for NOT NULL columns and NULL for nullable
			// ones.
			if (c.IsDBNull(ordinal) || (mariaDbLiteralDefaults && string.Compare(defaultValue, "NULL", StringComparison.InvariantCultureIgnoreCase) == 0))
			{
				if (!m.Nullable)
				{
					return string.Empty;
				}
				return "NULL";
			}
			else
			{
				// An empty default on a char, varchar, enum or set column is kept as an explicit
				// empty literal.
				if (string.IsNullOrEmpty(defaultValue) && (IsStringType(dataTypeName) || IsEnumOrSet(dataTypeName)))
				{
					return "''";
				}
				// Quoting applies to strings, binary, enum/set and year columns. It also applies
				// to timestamp unless the default starts with CURRENT_TIMESTAMP, and to
				// datetime/date/time unless the default starts with CURRENT_TIMESTAMP and the
				// server supports SupportsCurrentTimestampDefaultValue.
				if (IsStringType(dataTypeName) || IsBinaryType(dataTypeName) || IsEnumOrSet(dataTypeName) || dataTypeName == "year" || (dataTypeName == "timestamp" && !defaultValue.StartsWith("CURRENT_TIMESTAMP", StringComparison.OrdinalIgnoreCase) && !defaultValue.StartsWith("CURRENT_TIMESTAMP()", StringComparison.OrdinalIgnoreCase)) || ((dataTypeName == "datetime" || dataTypeName == "date" || dataTypeName == "time") && ((!defaultValue.StartsWith("CURRENT_TIMESTAMP", StringComparison.OrdinalIgnoreCase) && !defaultValue.StartsWith("CURRENT_TIMESTAMP()", StringComparison.OrdinalIgnoreCase)) || !Context.ServerInfo.IsPropertySupported("SupportsCurrentTimestampDefaultValue"))))
				{
					if (mariaDbLiteralDefaults)
					{
						// Strips the quotes MariaDB literals carry so they are not doubled when
						// re-quoted below.
						defaultValue = ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISchemaObjectNameConverter>(new object[0]).ClearStringQuotes(defaultValue);
					}
					if (IsBinaryType(dataTypeName))
					{
						// Trailing backslash and '0' characters are trimmed, so a padded value
						// such as ab\0\0 becomes ab. A trailing digit 0 in the data is removed as
						// well.
						defaultValue = defaultValue.TrimEnd(new char[]
						{
							'\\',
							'0'
						});
					}
					return "'" + MiscUtils.EscapeString(defaultValue) + "'";
				}
				// Defaults already written as b'0101' or b'' pass through unchanged; other bit
				// defaults are rebuilt from their bytes.
				if (dataTypeName == "bit" && !Regex.IsMatch(defaultValue, "\\A[bB]'(|[01]+)'\\Z"))
				{
					if (Context.ServerInfo.IsPropertySupported("SupportsBitLiteralSyntax"))
					{
						StringBuilder stringBuilder = new StringBuilder();
						// Each byte becomes eight bits, and leading zeros are then dropped while
						// keeping at least one character. For example, a single byte 5 gives
						// 00000101, then 101, then b'101'.
						foreach (byte valueByte in Encoding.Default.GetBytes(defaultValue))
						{
							stringBuilder.Append(ToBinaryString(valueByte));
						}
						while (stringBuilder.Length > 1 && stringBuilder[0] == '0')
						{
							stringBuilder.Remove(0, 1);
						}
						stringBuilder.Insert(0, "b'");
						stringBuilder.Append("'");
						return stringBuilder.ToString();
					}
					return "'" + defaultValue + "'";
				}
				return defaultValue;
			}
		}

		/// <summary>
		/// Lexes column_type, for example decimal(10,2) unsigned zerofill, to fill precision,
		/// scale, length or enum values on the type model. It also sets the unsigned, zerofill and
		/// binary flags on the column. The type name itself comes from DATA_TYPE, lowercased.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetupDataType(MySqlColumnModel c, IDataReader m)
		{
			ColumnsLoader.DataTypeContext typeContext = new ColumnsLoader.DataTypeContext();
			string dataTypeName = m.GetString(m.GetOrdinal("DATA_TYPE"));
			Lexer lexer = new Lexer(m.GetString(m.GetOrdinal("column_type")), SqlLexem.Symbols, SqlLexem.Keywords, LexerBehavior.LeaveWhitespaces | LexerBehavior.RaiseExceptionOnErrors | LexerBehavior.ProcessLineFeeders | LexerBehavior.SupportsHexNumbers);
			lexer.DecimalSeparator = string.Empty;
			// The first token is the type name; it is skipped because the type is already known
			// from DATA_TYPE.
			Token nextToken = lexer.GetNextToken();
			typeContext.dataType = dataTypeName.ToLower();
			// The ReferenceCreator callback is bound to typeContext, so the created reference gets
			// the lowercased DATA_TYPE name.
			IDbObjectReference description = this.Context.TypeHelper.CreateTypeReference(new List<string>
			{
				typeContext.dataType
			}, null, new List<string>(), new ReferenceCreator(typeContext.CreateReference));
			MySqlDataTypeModel mySqlDataTypeModel = (MySqlDataTypeModel)description.Object;
			nextToken = lexer.GetNextToken();
			if (nextToken.Type != TokenType.EndOfStream)
			{
				if (nextToken.Id == OpenBracketId)
				{
					// For decimal(10,2), Precision is 10. The next token is a comma, not a close
					// bracket, so the token after it gives Scale 2 and nextToken becomes the close
					// bracket. For datetime(6), only Precision 6 is set.
					if (IsNumericType(typeContext.dataType) || IsTimeType(typeContext.dataType))
					{
						mySqlDataTypeModel.Precision = new int?(Convert.ToInt32(lexer.GetNextToken().Value));
						nextToken = lexer.GetNextToken();
						if (nextToken.Id != CloseBracketId)
						{
							mySqlDataTypeModel.Scale = new int?(Convert.ToInt32(lexer.GetNextToken().Value));
							nextToken = lexer.GetNextToken();
						}
					}
					else if (!IsEnumOrSet(typeContext.dataType))
					{
						// Other types with a bracket, such as varchar(255), get Length 255, and
						// nextToken ends on the close bracket.
						mySqlDataTypeModel.Length = new int?(Convert.ToInt32(lexer.GetNextToken().Value));
						nextToken = lexer.GetNextToken();
					}
					else
					{
						mySqlDataTypeModel.EnumValues = new List<string>();
						// For enum('a','b'), each pass reads one value token and then the
						// following comma or close bracket. The loop stops at the close bracket or
						// at end of stream.
						while (nextToken.Id != CloseBracketId && nextToken.Type != TokenType.EndOfStream)
						{
							nextToken = lexer.GetNextToken();
							mySqlDataTypeModel.EnumValues.Add(nextToken.ToString());
							nextToken = lexer.GetNextToken();
						}
					}
				}
				// Walks the remaining tokens. Any token that is not a keyword, including the close
				// bracket, is ignored; only UNSIGNED, ZEROFILL and BINARY set flags.
				while (nextToken.Type != TokenType.EndOfStream)
				{
					if (nextToken.Type == TokenType.Keyword)
					{
						string keyword = nextToken.Value.ToString();
						if (keyword == "UNSIGNED")
						{
							c.IsUnsigned = true;
						}
						else if (keyword == "ZEROFILL")
						{
							c.IsZerofill = true;
						}
						else if (keyword == "BINARY")
						{
							c.IsBinary = true;
						}
					}
					nextToken = lexer.GetNextToken();
				}
			}
			c.DataType = description;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsStringType(string c)
		{
			return c == "varchar" || c == "nvarchar" || c == "nchar" || c == "char";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsNumericType(string c)
		{
			return c == "double" || c == "float" || c == "real" || c == "decimal" || c == "dec" || c == "fixed" || c == "numeric" || c == "int" || c == "integer" || c == "bigint" || c == "mediumint" || c == "smallint" || c == "tinyint" || c == "bit";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsTimeType(string c)
		{
			return c == "time" || c == "datetime" || c == "timestamp";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsBinaryType(string c)
		{
			return c == "binary" || c == "varbinary";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsEnumOrSet(string c)
		{
			return c == "enum" || c == "set";
		}

		/// <summary>
		/// Builds the eight-character bit string of a byte, most significant bit first, for example
		/// 5 gives 00000101. The loop breaks once mask reaches 1, before the shift would make it 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ToBinaryString(byte c)
		{
			string bits = string.Empty;
			for (byte mask = 128;; mask = (byte)(mask >> 1))
			{
				bits += ((c & mask) == mask ? "1" : "0");
				if (mask <= 1)
				{
					break;
				}
			}
			return bits;
		}

		/// <summary>
		/// Carries the lowercased type name into the CreateReference callback passed to
		/// CreateTypeReference.
		/// </summary>
		private sealed class DataTypeContext
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public DataTypeContext()
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal IDbObjectReference CreateReference(IList<string> names, TextSpan span, DbObjectType type, string description)
			{
				return new DbObjectReference
				{
					Name = this.dataType,
					Description = "DataType",
					Type = type
				};
			}

			public string dataType;
		}
	}
}
