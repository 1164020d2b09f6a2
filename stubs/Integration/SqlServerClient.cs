// Stand-in for the maker's SQL Server ADO.NET provider (Devart.Data.SqlServer): the command parameter
// and its type list, which the documenter's WCF service (WcfService) builds parameters with. No
// SQL Server connection exists here.
using System.Data;

namespace Devart.Data.SqlServer
{
	/// <summary>
	/// The SQL Server types of a parameter.
	/// </summary>
	public enum SqlType
	{
		BigInt,
		Binary,
		Bit,
		Char,
		DateTime,
		Decimal,
		Float,
		Image,
		Int,
		Money,
		NChar,
		NText,
		NVarChar,
		Real,
		UniqueIdentifier,
		SmallDateTime,
		SmallInt,
		SmallMoney,
		Text,
		Timestamp,
		TinyInt,
		VarBinary,
		VarChar,
		Variant,
		Xml,
		Date,
		Time,
		DateTime2,
		DateTimeOffset,
	}

	/// <summary>
	/// A parameter of a SQL Server command.
	/// </summary>
	public class SqlParameter : IDbDataParameter
	{
		public SqlParameter()
		{
			SqlType = SqlType.NVarChar;
			DbType = DbType.String;
			Direction = ParameterDirection.Input;
			SourceVersion = DataRowVersion.Current;
		}

		public SqlType SqlType { get; set; }

		public DbType DbType { get; set; }

		public ParameterDirection Direction { get; set; }

		public bool IsNullable { get; set; }

		public string ParameterName { get; set; }

		public string SourceColumn { get; set; }

		public DataRowVersion SourceVersion { get; set; }

		public object Value { get; set; }

		public byte Precision { get; set; }

		public byte Scale { get; set; }

		public int Size { get; set; }
	}
}
