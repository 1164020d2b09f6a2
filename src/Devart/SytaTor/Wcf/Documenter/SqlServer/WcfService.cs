/*
 * Implements the SQL Server side of the documenter contract: a documentation call is handed to
 * DocumentationRequest together with this service's provider id, and the parameter overrides
 * convert between integer type codes and SqlParameter.SqlType.
 */
using System;
using System.Data;
using Devart.Data.SqlServer;
using Devart.SytaTor.Data;
using Devart.SytaTor.IPC;

namespace Devart.SytaTor.Wcf.Documenter.SqlServer
{
	public class WcfService : SytaTorWcfService, IWcfDocumenterFeature
	{
		protected override Guid DebuggerId => new Guid("7713B88A-DB8E-48b3-B3D1-B88E68C3AD7F");

		protected override Guid ProviderId => Constants.SqlProviderId;

		protected override Guid EditorFactoryId => DocumentFactories.SqlServerCommonDocumentIdGuid;

		public void GenerateDocumentation(string connectionString, string database) => DocumentationRequest.Open(ProviderId, connectionString, database);

		/// <summary>
		/// The integer type is cast straight to SqlType, so the value must come from that enum, for
		/// example one returned by GetParameterType.
		/// </summary>
		protected override IDataParameter CreateCommandParameter(string name, int type, ParameterDirection dir, object val)
		{
			return new SqlParameter
			{
				ParameterName = name,
				SqlType = (SqlType)type,
				Direction = dir,
				Value = val
			};
		}

		protected override int GetParameterType(System.Data.IDbDataParameter parameter)
		{
			var sqlParameter = parameter as SqlParameter;
			// Parameters that are not SqlParameter fall back to the base mapping.
			if (sqlParameter == null)
				return base.GetParameterType(parameter);

			return (int)sqlParameter.SqlType;
		}

		protected override void Compile(IDbObject dbObject, bool debug)
		{
			throw new NotSupportedException();
		}
	}
}
