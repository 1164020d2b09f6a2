/*
 * Turns each row into a parameter model and attaches it to the routine named by object_name. A row
 * with no argument name is taken as the return value: it gets the shared return parameter name and
 * the ReturnValue direction, which replaces the direction parsed from in_out.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;

namespace App.Oracle.Metadata
{
	internal class ParameterReader : CollectionSourceBase
	{
		public ParameterReader(DbObjectType type) : base("Parameters", new DbObjectType[]
		{
			type
		})
		{
		}

		public override string GetQuery(string roleName)
		{
			return BuildQuery("Parameters", roleName);
		}

		public override void Read(IDataReader reader)
		{
			string objectName = reader.GetString(reader.GetOrdinal("object_name"));
			ParameterModel parameterModel = new ParameterModel(GetExecutionState());
			int argumentNameOrdinal = reader.GetOrdinal("argument_name");
			parameterModel.Name = reader.IsDBNull(argumentNameOrdinal) ? null : reader.GetString(argumentNameOrdinal);
			// in_out is parsed before the return-value check, so an unrecognised value throws even
			// on a row that would then become the return value.
			parameterModel.Direction = ToParameterDirection(reader.GetString(reader.GetOrdinal("in_out")));

			if (string.IsNullOrEmpty(parameterModel.Name))
			{
				parameterModel.Name = DbStringsRes.ReturnParamName;
				parameterModel.Direction = ParameterDirection.ReturnValue;
			}

			parameterModel.DataType = ReadTypeReference(reader, "data_type");
			AttachModel(parameterModel, objectName);
		}

		private ParameterDirection ToParameterDirection(string direction)
		{
			// Matching ignores case, so "IN/OUT" gives InputOutput, and anything unlisted throws
			// ArgumentException.
			switch (direction.ToLowerInvariant())
			{
				case "in":
					return ParameterDirection.Input;
				case "out":
					return ParameterDirection.Output;
				case "in/out":
					return ParameterDirection.InputOutput;
				default:
					throw new ArgumentException("ParameterDirection");
			}
		}
	}
}
