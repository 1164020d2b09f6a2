/*
 * Turns one row of a column query into an OracleColumnModel for derived readers. ReadColumn first
 * resolves the DATA_TYPE text through the type helper and fills the dimensions that fit the kind
 * of type. It then sets the type owner, byte or char semantics, nullability, the default value and
 * the REF and default-on-null flags. A default ending in NEXTVAL or CURRVAL is also turned into a
 * sequence reference by SetSequenceDefault.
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
	
	internal abstract class ColumnSourceBase : CollectionReaderBase
	{
	
		protected ColumnSourceBase(DbObjectType type, string query) : base(type, query)
		{
		}
		
		protected OracleColumnModel ReadColumn(IDataReader reader)
		{
			ColumnSourceBase.ColumnDataTypeContext context = new ColumnSourceBase.ColumnDataTypeContext();
			OracleColumnModel oracleColumnModel = new OracleColumnModel(new ObjectModelName(base.Context.NameConverter), this.GetLocation());
			oracleColumnModel.Name = reader.GetString(reader.GetOrdinal("COLUMN_NAME"));
			context.dataTypeName = CollectionReaderBase.StripParentheses(reader.GetString(reader.GetOrdinal("DATA_TYPE")));
			// The callback context makes the reference carry the stripped type name, whatever
			// names list the helper passes.
			IDbObjectReference dbObjectReference = base.Context.TypeHelper.CreateTypeReference(new List <string>
			{
context.dataTypeName
			}, null, null, new ReferenceCreator(context.CreateDataTypeReference));
			OracleDataTypeModel oracleDataTypeModel = (OracleDataTypeModel)dbObjectReference.Object;
			if (oracleDataTypeModel != null)
			{
				// Float types take scale and precision, each only when not DBNull.
				if (oracleDataTypeModel.IsFloat)
				{
					object value = reader.GetValue(reader.GetOrdinal("DATA_SCALE"));
					if (value != DBNull.Value)
					{
						oracleDataTypeModel.Scale = new int?(Convert.ToInt32(value));
					}
					value = reader.GetValue(reader.GetOrdinal("DATA_PRECISION"));
					if (value != DBNull.Value)
					{
						oracleDataTypeModel.Precision = new int?(Convert.ToInt32(value));
					}
				}
				else if (oracleDataTypeModel.IsTimeStamp || oracleDataTypeModel.IsInterval)
				{
					object precision = reader.GetValue(reader.GetOrdinal("DATA_PRECISION"));
					if (precision != DBNull.Value)
					{
						oracleDataTypeModel.Precision = new int?(Convert.ToInt32(precision));
					}
					// Scale is read only for timestamps and for INTERVAL DAY TO SECOND, matched by
					// exact case-sensitive name; other interval types keep just the precision.
					if (oracleDataTypeModel.IsTimeStamp || string.Equals(oracleDataTypeModel.Name, "INTERVAL DAY TO SECOND", StringComparison.Ordinal))
					{
						oracleDataTypeModel.Scale = new int?(reader.GetInt32(reader.GetOrdinal("DATA_SCALE")));
					}
				}
				else if (!oracleDataTypeModel.IsNonDimentional)
				{
					// Reached only for types not flagged IsNonDimentional, which get no dimension
					// at all. At server version number 90000 or higher string types use
					// CHAR_LENGTH, and all others use DATA_LENGTH.
					if (base.Context.ServerInfo.ServerVersionNumber >= 90000 && oracleDataTypeModel.IsString)
					{
						oracleDataTypeModel.Length = new int?(reader.GetInt32(reader.GetOrdinal("CHAR_LENGTH")));
					}
					else
					{
						oracleDataTypeModel.Length = new int?(reader.GetInt32(reader.GetOrdinal("DATA_LENGTH")));
					}
				}
			}
			oracleColumnModel.DataType = dbObjectReference;
			// XMLTYPE columns are left without a DataTypeOwner.
			if (context.dataTypeName != "XMLTYPE")
			{
				oracleColumnModel.DataTypeOwner = reader.GetString(reader.GetOrdinal("DATA_TYPE_OWNER"));
			}
			if (base.Context.ServerInfo.IsPropertySupported("SupportsCharLengthSemantics"))
			{
				int ordinal = reader.GetOrdinal("CHAR_USED");
				if (ordinal != -1)
				{
					string charUsed = reader.GetString(ordinal);
					if (!string.IsNullOrEmpty(charUsed))
					{
						// The comparison ignores case, so "B" or "b" gives Byte. Any other
						// non-empty value gives Char, and an empty value leaves CharUsed unset.
						if (string.Compare(charUsed, "B", true) == 0)
						{
							oracleColumnModel.CharUsed = "Byte";
						}
						else
						{
							oracleColumnModel.CharUsed = "Char";
						}
					}
				}
			}
			oracleColumnModel.Nullable = (reader.GetString(reader.GetOrdinal("NULLABLE")) == "Y");
			// Trailing newlines, carriage returns, tabs and spaces are trimmed, so the sequence
			// check below sees the real end of the text.
			oracleColumnModel.DefaultValue = reader.GetString(reader.GetOrdinal("DATA_DEFAULT")).TrimEnd(new char[]
			{
'\n',
'\r',
'\t',
' '
			});
			// When the default names a sequence, CharUsed, nullability and the default text are
			// already set; SetSequenceDefault adds the sequence reference alongside them.
			if (ColumnSourceBase.IsSequenceDefault(oracleColumnModel.DefaultValue))
			{
				this.SetSequenceDefault(oracleColumnModel);
			}
			string dataTypeMod = reader.GetString(reader.GetOrdinal("DATA_TYPE_MOD"));
			// Only the exact value REF marks the column as a reference.
			oracleColumnModel.IsReference = (dataTypeMod == "REF");
			if (base.Context.ServerInfo.IsPropertySupported("SupportsColumnDefaultOnNull"))
			{
				// Left null when the server lacks the property; otherwise true only for YES, in
				// any case.
				oracleColumnModel.IsDefaultOnNulls = new bool?(string.Equals(reader.GetString(reader.GetOrdinal("DEFAULT_ON_NULL")), "YES", StringComparison.OrdinalIgnoreCase));
			}
			return oracleColumnModel;
		}
		
		private static bool IsSequenceDefault(string defaultValue)
		{
			// Case-sensitive suffix test: "EMP_SEQ.NEXTVAL" matches and "emp_seq.nextval" does
			// not. A null or empty value never matches.
			return !string.IsNullOrEmpty(defaultValue) && (defaultValue.EndsWith("NEXTVAL", StringComparison.Ordinal) || defaultValue.EndsWith("CURRVAL", StringComparison.Ordinal));
		}
		
		private void SetSequenceDefault(OracleColumnModel column)
		{
			string[] nameParts = base.Context.NameConverter.Split(column.DefaultValue, true, true);
			// With fewer than three parts, such as EMP_SEQ and NEXTVAL, the first part is the
			// sequence and no schema is set. With three, such as HR, EMP_SEQ and NEXTVAL, the
			// first is the schema and the second the sequence.
			if (nameParts.Length < 3)
			{
				column.SequenceAsDefaultValue = this.CreateReference(null, base.Context.NameConverter.Validate(nameParts[0], ValidateOptions.Optimal), DbObjectType.Sequence, null);
				return;
			}
			column.SequenceAsDefaultValue = this.CreateReference(nameParts[0], base.Context.NameConverter.Validate(nameParts[1], ValidateOptions.Optimal), DbObjectType.Sequence, null);
		}
		private sealed class ColumnDataTypeContext
		{
			public ColumnDataTypeContext()
			{
			}
			
			internal IDbObjectReference CreateDataTypeReference(IList<string> names, TextSpan span, DbObjectType type, string description)
			{
				return new DbObjectReference
				{
Name = this.dataTypeName,
Description = "DataType",
Type = type
				};
			}
			
			public string dataTypeName;
		}
	}
}
