/*
 * Loads the parameters of stored procedures in one schema and attaches each parameter to its
 * procedure by specific name. GetQuery picks one of three queries by server capability:
 * information_schema.PARAMETERS with or without datetime_precision, or the mysql.proc table, where
 * all of a procedure's parameters sit in one param_list blob. Read either turns each row into one
 * ParameterModel or decodes and parses the blob into several. Data types come from
 * CreateDataTypeReference on the data_type column or from GetDataTypeReference, which splits a
 * type string such as decimal(10,2) into a name and arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.MySql;
using Metadata.ParentReaders;

namespace MySql.ProcedureParameters
{
    internal class MySqlProcedureParametersLoader : MultiCollectionReader
    {
        /// <summary>
        /// Title handed to the base reader; it is a mutable static field, so changing it affects
        /// loaders constructed afterwards.
        /// </summary>
        public static string ProcedureParametersTitle = "Procedure Parameters";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public MySqlProcedureParametersLoader()
            : base(ProcedureParametersTitle, new DbObjectType[] { DbObjectType.Procedure })
        {
        }

        /// <summary>
        /// The schema name goes through QuoteSchemaName into a literal, and both sides are
        /// lowercased, so the schema match ignores case. The checks run in a fixed order: datetime
        /// precision first, then plain information_schema, then mysql.proc.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override string GetQuery(string tableSchema)
        {
            if (SupportsParameterDateTimePrecision())
            {
                return string.Format(@"SELECT p.specific_name
, p.parameter_name
, p.data_type
, p.parameter_mode
, p.character_maximum_length
, p.numeric_scale
, p.numeric_precision
, p.datetime_precision
, p.dtd_identifier
  FROM information_schema.PARAMETERS p
  WHERE LOWER(p.SPECIFIC_SCHEMA) = LOWER('{0}') AND p.routine_type = 'PROCEDURE';", QuoteSchemaName(tableSchema));
            }
            if (SupportsInformationSchema())
            {
                return string.Format(@"SELECT p.specific_name
, p.parameter_name
, p.data_type
, p.parameter_mode
, p.character_maximum_length
, p.numeric_scale
, p.numeric_precision
, p.dtd_identifier
  FROM information_schema.PARAMETERS p
  WHERE LOWER(p.SPECIFIC_SCHEMA) = LOWER('{0}') AND p.routine_type = 'PROCEDURE';", QuoteSchemaName(tableSchema));
            }
            // The name column is aliased to specific_name so Read can fetch the owning procedure's
            // name the same way whichever query ran.
            return string.Format(@"SELECT p.name as specific_name
, p.param_list 
  FROM mysql.proc p
  WHERE LOWER(p.db) = LOWER('{0}') AND p.type = 'PROCEDURE'", QuoteSchemaName(tableSchema));
        }


        /// <summary>
        /// Handles one row. Both branches link models through LinkToParent with the row's
        /// specific_name, so parameters of one procedure end up under the same parent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public override void Read(IDataReader reader)
        {
            string specificName = reader.GetString(reader.GetOrdinal("specific_name"));

            if (SupportsInformationSchema())
            {
                ParameterModel paramModel = new ParameterModel(GetServerLocation());
                paramModel.Name = reader.GetString(reader.GetOrdinal("parameter_name"));
                // A row without a parameter name stands for the routine's return value, so it gets
                // the shared return-parameter name and the ReturnValue direction instead of a mode
                // lookup.
                if (string.IsNullOrEmpty(paramModel.Name))
                {
                    paramModel.Name = DbStringsRes.ReturnParamName;
                    paramModel.Direction = ParameterDirection.ReturnValue;
                }
                else
                {
                    // The mode is compared in lower case; a mode other than in, out or inout
                    // leaves Direction at whatever a new ParameterModel starts with.
                    switch (reader.GetString(reader.GetOrdinal("parameter_mode")).ToLowerInvariant())
                    {
                        case "in":
                            paramModel.Direction = ParameterDirection.Input;
                            break;
                        case "out":
                            paramModel.Direction = ParameterDirection.Output;
                            break;
                        case "inout":
                            paramModel.Direction = ParameterDirection.InputOutput;
                            break;
                    }
                }
                paramModel.DataType = CreateDataTypeReference(reader, "data_type");
                LinkToParent(paramModel, specificName);
            }
            else
            {
                // Here one row holds all parameters of one procedure, and a NULL param_list yields
                // none. The blob is decoded as UTF-8, and ParseParamList fills paramsList with
                // DbParameter objects; each becomes a ParameterModel with name and type but no
                // direction.
                ArrayList paramsList = new ArrayList();
                int ordinal = reader.GetOrdinal("param_list");
                if (reader.GetValue(ordinal) != DBNull.Value)
                {
                    byte[] bytes = (byte[])reader.GetValue(ordinal);

                    MySqlProcedure.ParseParamList(null, null, Encoding.UTF8.GetString(bytes), paramsList, null);
                    foreach (DbParameter dbParam in paramsList)
                    {
                        ParameterModel paramModel = new ParameterModel(GetServerLocation());
                        paramModel.Name = dbParam.Name;
                        paramModel.DataType = GetDataTypeReference(dbParam.DataType);
                        LinkToParent(paramModel, specificName);
                    }
                }
            }
        }

        /// <summary>
        /// Splits a type string on parentheses, commas and spaces: the first piece is the type name
        /// and every later non-empty piece is an argument. For decimal(10,2) the split gives
        /// decimal, 10, 2 and an empty trailing piece, so the name is decimal and the arguments are
        /// 10 and 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        private IDbObjectReference GetDataTypeReference(string dataType)
        {
            string[] parts = dataType.Split('(', ')', ',', ' ');

            string dataTypeName = parts[0];

            List<string> args = new List<string>(1);
            for (int i = 1; i < parts.Length; i++)
            {
                if (!string.IsNullOrEmpty(parts[i])) args.Add(parts[i]);
            }

            // The factory delegate ignores the names and span it receives and builds a reference
            // named after the parsed type name, using the type the helper passes in.
            return Context.TypeHelper.CreateTypeReference(
                new List<string>(1) { dataTypeName },
                args,
                null,
                delegate(IList<string> names, Devart.Shell.TextSpan span, DbObjectType type, string description)
                {
                    return new Devart.SytaTor.DbObjectModels.DbObjectReference()
                    {
                        Name = dataTypeName,
                        Description = "DataType",
                        Type = type
                    };
                });
        }
    }
}
