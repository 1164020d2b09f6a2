/*
 * Reads every stored procedure of a schema from information_schema.routines and adds each one as a
 * model under the database root. BeforeFetch has to run before Read, because it stores the
 * database root model that Read uses for the parent UIDs and the parent reference. Each row
 * becomes one procedure model, and its body text goes into the shared cache instead of a plain
 * property.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Metadata.Readers;

namespace MySql.Procedures
{
    internal class MySqlProceduresLoader : ReaderBase
    {
        public static string ProceduresTitle = "Procedures";

        /// <summary>
        /// Cache slot under which a procedure's routine_definition text is stored through
        /// SetCachedString.
        /// </summary>
        private const byte ScriptTextIndex = 2;

        /// <summary>
        /// Database root model captured in BeforeFetch; it stays null until then, so a Read before
        /// BeforeFetch fails with a null reference.
        /// </summary>
        IDbObjectModel  documenter;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public MySqlProceduresLoader() 
            : base(ProceduresTitle)
        {
        }        

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override string GetQuery(string tableSchema)
        {
            // Rows come back ordered by routine name.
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
  FROM information_schema.routines AS p 
  WHERE LOWER(p.routine_schema) = LOWER('{0}') AND routine_type = 'PROCEDURE'
  ORDER BY routine_name;", QuoteSchemaName(tableSchema));
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void BeforeFetch()
        {
            base.BeforeFetch();
            documenter = Context.GetRootModel(DbObjectType.Database);
        }

        /// <summary>
        /// Maps one row to a MySqlProcedureModel and reads every column by name, so the order of
        /// the SELECT list does not matter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void Read(IDataReader reader)
        {
                MySqlProcedureModel procedure = new MySqlProcedureModel(new ObjectModelName(Context.NameConverter), GetServerLocation());
                procedure.Name = reader.GetString(reader.GetOrdinal("routine_name"));
                procedure.SqlAccess = reader.GetString(reader.GetOrdinal("sql_data_access"));
                procedure.IsDeterministic = reader.GetBoolean(reader.GetOrdinal("is_deterministic"));
                procedure.Security = GetSecurity(reader.GetString(reader.GetOrdinal("security_type")));
                procedure.Definer = reader.GetString(reader.GetOrdinal("definer"));
                
                procedure.SqlMode = reader.GetString(reader.GetOrdinal("sql_mode"));
                procedure.Language = reader.GetString(reader.GetOrdinal("external_language"));                
                procedure.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
                procedure.ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_altered"));
                procedure.Description = reader.GetString(reader.GetOrdinal("routine_comment"));

                string routineDefinition = reader.GetString(reader.GetOrdinal("routine_definition"));
                // The definition is stored in the loader's Cache at ScriptTextIndex.
                procedure.SetCachedString(ScriptTextIndex, routineDefinition, Cache);

                // Root and parent are both the database, so procedures sit directly below it; the
                // parent reference is looked up by the database name.
                procedure.RootUID = procedure.ParentUID = documenter.UID;
                procedure.Parent = GetReference(documenter.Name, DbObjectType.Database);
                IntegrateModel(procedure);
        }

        /// <summary>
        /// Compares in lower case: DEFINER or Definer gives Definer, and any other value, including
        /// an unexpected one, gives Invoker.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        private SqlSecurityMode GetSecurity(string security)
        {
             if (string.Equals(security.ToLowerInvariant(), "definer"))
                 return SqlSecurityMode.Definer;             
             return SqlSecurityMode.Invoker;             
        }
    }
}
