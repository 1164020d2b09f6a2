using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.ParentReaders;
using Metadata.Readers;

namespace MySqlRepositoryReaders
{
	/// <summary>
	/// The stored functions of the database (information_schema.ROUTINES), with their RETURNS type,
	/// in the way MySqlProceduresLoader reads procedures.
	/// </summary>
	internal class FunctionContainerReader : ReaderBase
	{
		/// <summary>
		/// Set in BeforeFetch. Read takes its UID and Name, so Read must not run before
		/// BeforeFetch.
		/// </summary>
		private IDbObjectModel database;

		public FunctionContainerReader()
			: base("Functions")
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			database = Context.GetRootModel(DbObjectType.Database);
		}

		public override string GetQuery(string schemaName)
		{
			// The schema is matched ignoring case on both sides. The datetime_precision column is
			// added only when SupportsDateTimePrecision is true, so nothing else may expect that
			// column otherwise.
			return string.Format(@"SELECT p.routine_name
, p.sql_data_access
, p.is_deterministic
, p.security_type
, p.definer
, p.sql_mode
, p.external_language
, p.created
, p.last_altered
, p.routine_comment
, p.routine_definition
, p.data_type
, p.character_maximum_length
, p.numeric_precision
, p.numeric_scale{0}
, p.dtd_identifier
  FROM information_schema.routines AS p
  WHERE LOWER(p.routine_schema) = LOWER(@schema) AND routine_type = 'FUNCTION'
  ORDER BY routine_name;", SupportsDateTimePrecision() ? Environment.NewLine + ", p.datetime_precision" : string.Empty);
		}

		public override void Read(IDataReader reader)
		{
			MySqlFunctionModel function = new MySqlFunctionModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
			function.Name = reader.GetString(reader.GetOrdinal("routine_name"));
			function.SqlAccess = reader.GetString(reader.GetOrdinal("sql_data_access"));
			function.IsDeterministic = reader.GetBoolean(reader.GetOrdinal("is_deterministic"));
			// Any security_type other than DEFINER, in any case, becomes Invoker, and that
			// includes an unexpected value.
			function.Security = string.Equals(reader.GetString(reader.GetOrdinal("security_type")), "DEFINER", StringComparison.OrdinalIgnoreCase) ? SqlSecurityMode.Definer : SqlSecurityMode.Invoker;
			function.Definer = reader.GetString(reader.GetOrdinal("definer"));
			function.SqlMode = reader.GetString(reader.GetOrdinal("sql_mode"));
			function.Language = reader.GetString(reader.GetOrdinal("external_language"));
			function.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
			function.ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_altered"));
			function.Description = reader.GetString(reader.GetOrdinal("routine_comment"));
			// The definition text is stored through the cache, not through a plain property.
			function.SetCachedString(DbObjectModelPropertyID.DefinitionText, reader.GetString(reader.GetOrdinal("routine_definition")), Cache);
			function.ReturnType = CreateDataTypeReference(reader, "data_type");
			// Functions hang directly under the database, so root and parent share the database
			// UID.
			function.RootUID = function.ParentUID = database.UID;
			function.Parent = GetReference(database.Name, DbObjectType.Database);
			IntegrateModel(function);
		}
	}

	/// <summary>
	/// The parameters of the functions read by FunctionContainerReader, and their return value
	/// (the PARAMETERS row without a name), in declaration order.
	/// </summary>
	internal class FunctionDetailsReader : MultiCollectionReader
	{
		public FunctionDetailsReader()
			: base("Function Parameters", DbObjectType.Function)
		{
		}

		public override string GetQuery(string schemaName)
		{
			return string.Format(@"SELECT p.specific_name
, p.parameter_name
, p.data_type
, p.parameter_mode
, p.character_maximum_length
, p.numeric_scale
, p.numeric_precision{0}
, p.dtd_identifier
  FROM information_schema.PARAMETERS p
  WHERE LOWER(p.SPECIFIC_SCHEMA) = LOWER(@schema) AND p.routine_type = 'FUNCTION'
  ORDER BY p.specific_name, p.ordinal_position;", SupportsDateTimePrecision() ? Environment.NewLine + ", p.datetime_precision" : string.Empty);
		}

		public override void Read(IDataReader reader)
		{
			ParameterModel parameter = new ParameterModel(GetServerLocation());
			parameter.Name = reader.GetString(reader.GetOrdinal("parameter_name"));
			// The return value row has no parameter name. An empty name is treated the same as a
			// missing one.
			if (string.IsNullOrEmpty(parameter.Name))
			{
				parameter.Name = DbStringsRes.ReturnParamName;
				parameter.Direction = ParameterDirection.ReturnValue;
			}
			else
			{
				// Function parameters are IN only.
				parameter.Direction = ParameterDirection.Input;
			}
			parameter.DataType = CreateDataTypeReference(reader, "data_type");
			// Attaches to the function of that specific_name read by the Functions reader. Rows
			// are sorted by specific_name and ordinal position.
			LinkToParent(parameter, reader.GetString(reader.GetOrdinal("specific_name")));
		}
	}
}
