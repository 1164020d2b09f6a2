/*
 * Turns each result row describing a cluster's column into an Oracle column model and attaches it
 * to the model named by TABLE_NAME. The column's data type is resolved through the context's type
 * helper from the DATA_TYPE text. When the type resolves to a model, that model gets scale,
 * precision and length from the same row. Byte or character length semantics are recorded only
 * when the server reports support for them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.Shell;

namespace App.Oracle.Metadata
{
	internal class ClusterColumnsReader : CollectionReaderBase
	{
		public ClusterColumnsReader() : base(DbObjectType.Cluster, "Columns of Cluster")
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery("Columns of Cluster", objectName);
		}

		public override void Read(IDataReader dr)
		{
			// Read does not advance the reader, so each call turns the current row into one column
			// model.
			var column = new OracleColumnModel(new ObjectModelName(Context.NameConverter), GetConstraintReferenceCreator());
			string tableName = dr.GetString(dr.GetOrdinal("TABLE_NAME"));
			column.Name = dr.GetString(dr.GetOrdinal("COLUMN_NAME"));

			string nativeArrayTypeName = StripParentheses(dr.GetString(dr.GetOrdinal("DATA_TYPE")));

			// The reference creator ignores the names and span it receives. It always names the
			// reference after the stripped type text and tags it as a DataType reference.
			IDbObjectReference dataTypeReference = Context.TypeHelper.CreateTypeReference(new List<string> { nativeArrayTypeName }, null, null, new ReferenceCreator((names, span, type, description) => new DbObjectReference { Name = nativeArrayTypeName, Description = "DataType", Type = type }));

			// Object can be null when the type text resolves to no model. The column still gets
			// the reference, just without scale, precision or length.
			var columnDataType = (OracleDataTypeModel)dataTypeReference.Object;
			if (columnDataType != null)
			{
				var scaleObj = dr.GetValue(dr.GetOrdinal("DATA_SCALE"));
				if (scaleObj != DBNull.Value)
				{
					columnDataType.Scale = Convert.ToInt32(scaleObj);
				}
				scaleObj = dr.GetValue(dr.GetOrdinal("DATA_PRECISION"));
				if (scaleObj != DBNull.Value)
				{
					columnDataType.Precision = Convert.ToInt32(scaleObj);
				}
				// From server version number 90000 up, string types take their length from
				// CHAR_LENGTH. Other servers and non-string types use DATA_LENGTH.
				if (Context.ServerInfo.ServerVersionNumber >= 90000 && columnDataType.IsString)
				{
					columnDataType.Length = dr.GetInt32(dr.GetOrdinal("CHAR_LENGTH"));
				}
				else
				{
					columnDataType.Length = dr.GetInt32(dr.GetOrdinal("DATA_LENGTH"));
				}
			}
			column.DataType = dataTypeReference;

			if (Context.ServerInfo.IsPropertySupported("SupportsCharLengthSemantics"))
			{
				int charUsedOrdinal = dr.GetOrdinal("CHAR_USED");
				if (charUsedOrdinal != -1)
				{
					string charUsed = dr.GetString(charUsedOrdinal);
					if (!string.IsNullOrEmpty(charUsed))
					{
						// The comparison ignores case, so "B" or "b" gives Byte and any other
						// non-empty value gives Char. An empty value leaves CharUsed unset.
						if (string.Compare(charUsed, "B", true) == 0)
						{
							column.CharUsed = "Byte";
						}
						else
						{
							column.CharUsed = "Char";
						}
					}
				}
			}

			AttachModel(column, tableName);
		}
	}
}
