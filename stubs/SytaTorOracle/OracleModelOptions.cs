// Stand-in for the maker's Oracle model option classes (Devart.SytaTor.DbObjectModels.Oracle):
// the storage clause of a segment (PhysicalOptions), the options of an identity column and the
// storage of an XMLType column, read from the dictionary rows the Oracle readers hand them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Devart.SytaTor.DbObjectModels.Oracle
{
	/// <summary>
	/// The physical attributes and STORAGE clause of a table, index, cluster or materialized view
	/// (log): PCTFREE, PCTUSED, INITRANS, MAXTRANS, INITIAL, NEXT, MINEXTENTS, MAXEXTENTS, PCTINCREASE,
	/// FREELISTS, FREELIST GROUPS, BUFFER_POOL. A value the row does not carry (absent column or
	/// NULL) stays null.
	/// </summary>
	public class PhysicalOptions
	{
		/// <summary>
		/// isIndex: the segment is an index (an index has no PCTUSED).
		/// </summary>
		public PhysicalOptions(bool isIndex)
		{
			IsIndex = isIndex;
		}

		public bool IsIndex { get; private set; }

		public long? PctFree { get; set; }

		public long? PctUsed { get; set; }

		public long? IniTrans { get; set; }

		public long? MaxTrans { get; set; }

		public long? InitialExtent { get; set; }

		public long? NextExtent { get; set; }

		public long? MinExtents { get; set; }

		public long? MaxExtents { get; set; }

		public long? PctIncrease { get; set; }

		public long? FreeLists { get; set; }

		public long? FreeListGroups { get; set; }

		public string BufferPool { get; set; }

		/// <summary>
		/// Reads the storage columns of the current row. serverVersion is the server's version
		/// number (12.1.0.2 is 121020); MAXTRANS is fixed at 255 from 10g on and not kept.
		/// </summary>
		public void Initialize(IDataReader reader, IDbObjectModel model, long serverVersion)
		{
			PctFree = ReadNumber(reader, "PCT_FREE");
			PctUsed = IsIndex ? null : ReadNumber(reader, "PCT_USED");
			IniTrans = ReadNumber(reader, "INI_TRANS");
			MaxTrans = serverVersion >= 100000 ? null : ReadNumber(reader, "MAX_TRANS");
			InitialExtent = ReadNumber(reader, "INITIAL_EXTENT");
			NextExtent = ReadNumber(reader, "NEXT_EXTENT");
			MinExtents = ReadNumber(reader, "MIN_EXTENTS");
			MaxExtents = ReadNumber(reader, "MAX_EXTENTS");
			PctIncrease = ReadNumber(reader, "PCT_INCREASE");
			FreeLists = ReadNumber(reader, "FREELISTS");
			FreeListGroups = ReadNumber(reader, "FREELIST_GROUPS");
			int ordinal = Ordinal(reader, "BUFFER_POOL");
			BufferPool = ordinal < 0 || reader.IsDBNull(ordinal) ? null : Convert.ToString(reader.GetValue(ordinal), CultureInfo.InvariantCulture).Trim();
		}

		/// <summary>
		/// True when any attribute was read.
		/// </summary>
		public bool HasValues
		{
			get
			{
				return PctFree.HasValue || PctUsed.HasValue || IniTrans.HasValue || MaxTrans.HasValue || InitialExtent.HasValue || NextExtent.HasValue
					|| MinExtents.HasValue || MaxExtents.HasValue || PctIncrease.HasValue || FreeLists.HasValue || FreeListGroups.HasValue || !string.IsNullOrEmpty(BufferPool);
			}
		}

		/// <summary>
		/// The clause as written in a script: "PCTFREE 10 INITRANS 1 STORAGE (INITIAL 65536 ...)".
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			Append(text, "PCTFREE", PctFree);
			Append(text, "PCTUSED", PctUsed);
			Append(text, "INITRANS", IniTrans);
			Append(text, "MAXTRANS", MaxTrans);
			StringBuilder storage = new StringBuilder();
			Append(storage, "INITIAL", InitialExtent);
			Append(storage, "NEXT", NextExtent);
			Append(storage, "MINEXTENTS", MinExtents);
			if (MaxExtents.HasValue)
			{
				Append(storage, "MAXEXTENTS", MaxExtents.Value >= int.MaxValue ? (object)"UNLIMITED" : MaxExtents.Value);
			}
			Append(storage, "PCTINCREASE", PctIncrease);
			Append(storage, "FREELISTS", FreeLists);
			Append(storage, "FREELIST GROUPS", FreeListGroups);
			if (!string.IsNullOrEmpty(BufferPool))
			{
				Append(storage, "BUFFER_POOL", BufferPool);
			}
			if (storage.Length > 0)
			{
				Append(text, "STORAGE", "(" + storage + ")");
			}
			return text.ToString();
		}

		private static void Append(StringBuilder text, string name, object value)
		{
			if (value == null)
			{
				return;
			}
			if (text.Length > 0)
			{
				text.Append(' ');
			}
			text.Append(name).Append(' ').Append(Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		internal static int Ordinal(IDataReader reader, string column)
		{
			for (int i = 0; i < reader.FieldCount; i++)
			{
				if (string.Equals(reader.GetName(i), column, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		internal static long? ReadNumber(IDataReader reader, string column)
		{
			int ordinal = Ordinal(reader, column);
			if (ordinal < 0 || reader.IsDBNull(ordinal))
			{
				return null;
			}
			object value = reader.GetValue(ordinal);
			decimal number;
			if (value is string)
			{
				return decimal.TryParse((string)value, NumberStyles.Any, CultureInfo.InvariantCulture, out number) ? (long?)decimal.ToInt64(decimal.Truncate(number)) : null;
			}
			try
			{
				number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
			{
				return null;
			}
			return number > long.MaxValue ? long.MaxValue : decimal.ToInt64(decimal.Truncate(number));
		}
	}

	/// <summary>
	/// GENERATED ALWAYS | BY DEFAULT [ON NULL] AS IDENTITY (options) of a 12c identity column, read
	/// from GENERATION_TYPE and IDENTITY_OPTIONS ("START WITH: 1, INCREMENT BY: 1, MAX_VALUE: ...").
	/// </summary>
	public class OracleIdentityOptions
	{
		/// <summary>
		/// ALWAYS or BY DEFAULT.
		/// </summary>
		public string GenerationType { get; set; }

		public decimal? StartWith { get; set; }

		public decimal? IncrementBy { get; set; }

		public decimal? MaxValue { get; set; }

		public decimal? MinValue { get; set; }

		public bool IsCycle { get; set; }

		public bool IsOrder { get; set; }

		public decimal? CacheSize { get; set; }

		/// <summary>
		/// Reads the identity columns of the current row; absent columns leave the options empty.
		/// </summary>
		public void Initialize(IDataReader reader)
		{
			int ordinal = PhysicalOptions.Ordinal(reader, "GENERATION_TYPE");
			GenerationType = ordinal < 0 || reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
			ordinal = PhysicalOptions.Ordinal(reader, "IDENTITY_OPTIONS");
			string text = ordinal < 0 || reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (Match match in Regex.Matches(text, @"([A-Z_ ]+?)\s*:\s*([^,]*)"))
			{
				values[match.Groups[1].Value.Trim().Replace(' ', '_')] = match.Groups[2].Value.Trim();
			}
			StartWith = Number(values, "START_WITH");
			IncrementBy = Number(values, "INCREMENT_BY");
			MaxValue = Number(values, "MAX_VALUE");
			MinValue = Number(values, "MIN_VALUE");
			CacheSize = Number(values, "CACHE_SIZE");
			string flag;
			IsCycle = values.TryGetValue("CYCLE_FLAG", out flag) && flag == "Y";
			IsOrder = values.TryGetValue("ORDER_FLAG", out flag) && flag == "Y";
		}

		private static decimal? Number(Dictionary<string, string> values, string name)
		{
			string text;
			decimal number;
			if (values.TryGetValue(name, out text) && decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
			{
				return number;
			}
			return null;
		}

		/// <summary>
		/// GENERATED ALWAYS AS IDENTITY (START WITH 1 INCREMENT BY 1 ...).
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder("GENERATED " + (string.IsNullOrEmpty(GenerationType) ? "ALWAYS" : GenerationType) + " AS IDENTITY");
			List<string> options = new List<string>();
			if (StartWith.HasValue)
			{
				options.Add("START WITH " + StartWith.Value.ToString(CultureInfo.InvariantCulture));
			}
			if (IncrementBy.HasValue)
			{
				options.Add("INCREMENT BY " + IncrementBy.Value.ToString(CultureInfo.InvariantCulture));
			}
			if (MaxValue.HasValue)
			{
				options.Add("MAXVALUE " + MaxValue.Value.ToString(CultureInfo.InvariantCulture));
			}
			if (MinValue.HasValue)
			{
				options.Add("MINVALUE " + MinValue.Value.ToString(CultureInfo.InvariantCulture));
			}
			options.Add(IsCycle ? "CYCLE" : "NOCYCLE");
			if (CacheSize.HasValue)
			{
				options.Add(CacheSize.Value == 0 ? "NOCACHE" : "CACHE " + CacheSize.Value.ToString(CultureInfo.InvariantCulture));
			}
			options.Add(IsOrder ? "ORDER" : "NOORDER");
			text.Append(" (").Append(string.Join(" ", options)).Append(')');
			return text.ToString();
		}
	}

	/// <summary>
	/// The storage of an XMLType column (STORE AS CLOB | OBJECT RELATIONAL | BINARY XML).
	/// </summary>
	public sealed class OracleColumnStorageType
	{
		public static readonly OracleColumnStorageType Clob = new OracleColumnStorageType("CLOB", "CLOB");
		public static readonly OracleColumnStorageType ObjectRelational = new OracleColumnStorageType("OBJECT-RELATIONAL", "OBJECT RELATIONAL");
		public static readonly OracleColumnStorageType Binary = new OracleColumnStorageType("BINARY", "BINARY XML");

		private OracleColumnStorageType(string dictionaryName, string clause)
		{
			DictionaryName = dictionaryName;
			Clause = clause;
		}

		/// <summary>
		/// The STORAGE_TYPE value of the dictionary.
		/// </summary>
		public string DictionaryName { get; private set; }

		/// <summary>
		/// The words after STORE AS.
		/// </summary>
		public string Clause { get; private set; }

		/// <summary>
		/// The storage a STORAGE_TYPE value names; an unknown value gives a storage of that name.
		/// </summary>
		public static OracleColumnStorageType GetStorageTypeFromReaderString(string value)
		{
			string text = (value ?? string.Empty).Trim();
			foreach (OracleColumnStorageType known in new[] { Clob, ObjectRelational, Binary })
			{
				if (string.Equals(known.DictionaryName, text, StringComparison.OrdinalIgnoreCase) || string.Equals(known.Clause, text, StringComparison.OrdinalIgnoreCase))
				{
					return known;
				}
			}
			return new OracleColumnStorageType(text, text);
		}

		public override string ToString()
		{
			return Clause;
		}
	}
}
