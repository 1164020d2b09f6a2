// Stand-in for the maker's object-type set (Devart.SytaTor.DbObjectType and its base BitSet): a class
// with one static instance per kind of database object, combinable with | into a set, comparable
// (SortedList keys), parsed from and written to text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Devart.SytaTor
{
	/// <summary>
	/// A set of up to 128 bits; DbObjectType is the only kind of set made from it.
	/// </summary>
	public abstract class BitSet : IComparable
	{
		protected readonly ulong low;
		protected readonly ulong high;

		protected BitSet(ulong low, ulong high)
		{
			this.low = low;
			this.high = high;
		}

		public bool IsEmpty
		{
			get { return low == 0 && high == 0; }
		}

		/// <summary>
		/// The single-bit sets this set is made of, lowest bit first.
		/// </summary>
		public IEnumerable<BitSet> Split()
		{
			for (int i = 0; i < 64; i++)
			{
				if ((low & (1UL << i)) != 0)
				{
					yield return Create(1UL << i, 0);
				}
			}
			for (int i = 0; i < 64; i++)
			{
				if ((high & (1UL << i)) != 0)
				{
					yield return Create(0, 1UL << i);
				}
			}
		}

		protected abstract BitSet Create(ulong lowBits, ulong highBits);

		public int CompareTo(object obj)
		{
			BitSet other = obj as BitSet;
			if (other == null)
			{
				return 1;
			}
			int result = high.CompareTo(other.high);
			return result != 0 ? result : low.CompareTo(other.low);
		}

		public override bool Equals(object obj)
		{
			BitSet other = obj as BitSet;
			return other != null && other.low == low && other.high == high;
		}

		public override int GetHashCode()
		{
			return (low ^ (high * 31)).GetHashCode();
		}
	}

	/// <summary>
	/// The kind of a database object, or a set of kinds made with |. Instances compare by value.
	/// </summary>
	[Serializable]
	public sealed class DbObjectType : BitSet, IComparable<DbObjectType>, IEquatable<DbObjectType>
	{
		private static readonly List<KeyValuePair<string, DbObjectType>> named = new List<KeyValuePair<string, DbObjectType>>();
		private static int nextBit;

		private DbObjectType(ulong low, ulong high)
			: base(low, high)
		{
		}

		private static DbObjectType Define(string name)
		{
			int bit = nextBit++;
			DbObjectType type = bit < 64 ? new DbObjectType(1UL << bit, 0) : new DbObjectType(0, 1UL << (bit - 64));
			named.Add(new KeyValuePair<string, DbObjectType>(name, type));
			return type;
		}

		public static readonly DbObjectType Unknown = Define("Unknown");
		public static readonly DbObjectType Server = Define("Server");
		public static readonly DbObjectType Database = Define("Database");
		public static readonly DbObjectType Schema = Define("Schema");
		public static readonly DbObjectType User = Define("User");
		public static readonly DbObjectType DatabaseRole = Define("DatabaseRole");
		public static readonly DbObjectType ServerRole = Define("ServerRole");
		public static readonly DbObjectType Login = Define("Login");
		public static readonly DbObjectType Profile = Define("Profile");
		public static readonly DbObjectType Permission = Define("Permission");
		public static readonly DbObjectType Table = Define("Table");
		public static readonly DbObjectType TableSource = Define("TableSource");
		public static readonly DbObjectType View = Define("View");
		public static readonly DbObjectType MaterializedView = Define("MaterializedView");
		public static readonly DbObjectType MaterializedViewLog = Define("MaterializedViewLog");
		public static readonly DbObjectType Column = Define("Column");
		public static readonly DbObjectType Index = Define("Index");
		public static readonly DbObjectType UniqueKey = Define("UniqueKey");
		public static readonly DbObjectType ForeignKey = Define("ForeignKey");
		public static readonly DbObjectType CheckConstraint = Define("CheckConstraint");
		public static readonly DbObjectType DefaultConstraint = Define("DefaultConstraint");
		public static readonly DbObjectType Statistic = Define("Statistic");
		public static readonly DbObjectType Partition = Define("Partition");
		public static readonly DbObjectType Package = Define("Package");
		public static readonly DbObjectType PackageBody = Define("PackageBody");
		public static readonly DbObjectType Procedure = Define("Procedure");
		public static readonly DbObjectType Function = Define("Function");
		public static readonly DbObjectType TableValuedFunction = Define("TableValuedFunction");
		public static readonly DbObjectType Parameter = Define("Parameter");
		public static readonly DbObjectType Trigger = Define("Trigger");
		public static readonly DbObjectType DmlTrigger = Define("DmlTrigger");
		public static readonly DbObjectType Event = Define("Event");
		public static readonly DbObjectType Type = Define("Type");
		public static readonly DbObjectType DataType = Define("DataType");
		public static readonly DbObjectType ObjectType = Define("ObjectType");
		public static readonly DbObjectType ObjectTypeBody = Define("ObjectTypeBody");
		public static readonly DbObjectType CollectionType = Define("CollectionType");
		public static readonly DbObjectType UserTableType = Define("UserTableType");
		public static readonly DbObjectType Sequence = Define("Sequence");
		public static readonly DbObjectType Synonym = Define("Synonym");
		public static readonly DbObjectType Cluster = Define("Cluster");
		public static readonly DbObjectType DatabaseLink = Define("DatabaseLink");
		public static readonly DbObjectType XmlSchema = Define("XmlSchema");
		public static readonly DbObjectType Assembly = Define("Assembly");
		public static readonly DbObjectType SymmetricKey = Define("SymmetricKey");
		public static readonly DbObjectType AsymmetricKey = Define("AsymmetricKey");
		public static readonly DbObjectType Certificate = Define("Certificate");
		public static readonly DbObjectType FullTextCatalog = Define("FullTextCatalog");
		public static readonly DbObjectType XmlSchemaCollection = Define("XmlSchemaCollection");
		public static readonly DbObjectType Rule = Define("Rule");
		public static readonly DbObjectType Default = Define("Default");
		public static readonly DbObjectType Udf = Define("Udf");

		/// <summary>
		/// Kinds of object that live directly in a database (schema); a reference to one of them gets
		/// the current database as parent.
		/// </summary>
		public static readonly DbObjectType DatabaseLevelObjects =
			Table | TableSource | View | MaterializedView | MaterializedViewLog | Package | PackageBody | Procedure |
			Function | TableValuedFunction | Trigger | DmlTrigger | Event | Type | ObjectType | ObjectTypeBody | CollectionType |
			UserTableType | Sequence | Synonym | Cluster | DatabaseLink | XmlSchema | Assembly | SymmetricKey |
			AsymmetricKey | Certificate | XmlSchemaCollection | Rule | Default;

		protected override BitSet Create(ulong lowBits, ulong highBits)
		{
			return new DbObjectType(lowBits, highBits);
		}

		/// <summary>
		/// True when every kind in type is in this set (and type is not empty).
		/// </summary>
		public bool Contains(DbObjectType type)
		{
			if (type == null || type.IsEmpty)
			{
				return false;
			}
			return (low & type.low) == type.low && (high & type.high) == type.high;
		}

		public static DbObjectType operator |(DbObjectType a, DbObjectType b)
		{
			if (a == null)
			{
				return b;
			}
			if (b == null)
			{
				return a;
			}
			return new DbObjectType(a.low | b.low, a.high | b.high);
		}

		public static bool operator ==(DbObjectType a, DbObjectType b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}
			return a.low == b.low && a.high == b.high;
		}

		public static bool operator !=(DbObjectType a, DbObjectType b)
		{
			return !(a == b);
		}

		public bool Equals(DbObjectType other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return this == (obj as DbObjectType);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public int CompareTo(DbObjectType other)
		{
			return base.CompareTo(other);
		}

		/// <summary>
		/// The kinds this set is made of, in definition order.
		/// </summary>
		public IEnumerable<DbObjectType> GetTypes()
		{
			return Split().Cast<DbObjectType>();
		}

		/// <summary>
		/// The name of the kind ("Table"), or the names of a set joined by "|".
		/// </summary>
		public override string ToString()
		{
			return ToString(this, true);
		}

		/// <summary>
		/// The name of the kind; with readable=false a set is written without separators' spaces
		/// all the same ("Column|Table"). Null gives an empty string.
		/// </summary>
		public static string ToString(DbObjectType type, bool readable)
		{
			if (type == null)
			{
				return string.Empty;
			}
			StringBuilder text = new StringBuilder();
			foreach (DbObjectType part in type.GetTypes())
			{
				string name = named.First(p => p.Value == part).Key;
				if (text.Length > 0)
				{
					text.Append('|');
				}
				text.Append(name);
			}
			return text.ToString();
		}

		/// <summary>
		/// Parses a kind name written in any case, with or without spaces or underscores
		/// ("Table", "PACKAGE BODY", "Package body"); a set may be written as names joined by "|".
		/// An unknown or empty name gives Unknown.
		/// </summary>
		public static DbObjectType FromString(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return Unknown;
			}
			DbObjectType result = null;
			foreach (string part in text.Split('|', ','))
			{
				string key = part.Replace(" ", string.Empty).Replace("_", string.Empty).Trim();
				DbObjectType found = named.Where(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)).Select(p => p.Value).FirstOrDefault();
				if (found == null)
				{
					return Unknown;
				}
				result |= found;
			}
			return result ?? Unknown;
		}

		/// <summary>
		/// Every single kind defined.
		/// </summary>
		public static IEnumerable<DbObjectType> All
		{
			get { return named.Select(p => p.Value); }
		}
	}
}
