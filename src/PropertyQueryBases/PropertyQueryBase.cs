using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace PropertyQueryBases
{
    /// <summary>
    /// A named query of SQL Server extended properties (sys.extended_properties): GetQuery gives its
    /// text and Read takes one row of its result, usually as one property through
    /// ReadExtendedProperty and AddProperty. The SQL Server reader that would run such queries is not
    /// in the repository.
    /// </summary>
    public abstract class PropertyQueryBase
    {
        private readonly List<SqlExtendedPropertyModel> properties = new List<SqlExtendedPropertyModel>();

        protected PropertyQueryBase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The version of the server the query runs on; null when it is not known.
        /// </summary>
        public Version ServerVersion { get; set; }

        public abstract string GetQuery(string context);

        public abstract void Read(IDataReader reader);

        /// <summary>
        /// sys.extended_properties exists from SQL Server 2005 (version 9) on.
        /// </summary>
        protected bool IsSupported()
        {
            return ServerVersion == null || ServerVersion.Major >= 9;
        }

        /// <summary>
        /// Keeps the property; owner names the object it belongs to (null or DBNull: the object the
        /// query is read for).
        /// </summary>
        protected void AddProperty(SqlExtendedPropertyModel property, object owner)
        {
            property.OwnerName = owner == null || owner is DBNull ? null : Convert.ToString(owner, CultureInfo.InvariantCulture);
            properties.Add(property);
        }

        /// <summary>
        /// A property from a row with the columns name, property_value, basetype, precision, scale
        /// and maxlength, and optionally string_value (the text of a numeric or decimal value, which
        /// then stands for the value).
        /// </summary>
        protected static SqlExtendedPropertyModel ReadExtendedProperty(IDataReader reader)
        {
            object stringValue = GetValue(reader, "string_value");
            string baseType = Convert.ToString(GetValue(reader, "basetype"), CultureInfo.InvariantCulture);
            return new SqlExtendedPropertyModel
            {
                Name = Convert.ToString(GetValue(reader, "name"), CultureInfo.InvariantCulture),
                Value = stringValue ?? GetValue(reader, "property_value"),
                TypeName = GetTypeName(baseType, GetValue(reader, "precision"), GetValue(reader, "scale"), GetValue(reader, "maxlength")),
            };
        }

        /// <summary>
        /// The value's type as written in a script: nvarchar(50) (maxlength counts bytes, two per
        /// character of an n-type), decimal(10,2), or the base type alone.
        /// </summary>
        private static string GetTypeName(string baseType, object precision, object scale, object maxLength)
        {
            if (string.IsNullOrEmpty(baseType))
            {
                return null;
            }
            switch (baseType.ToLowerInvariant())
            {
                case "decimal":
                case "numeric":
                    return string.Format(CultureInfo.InvariantCulture, "{0}({1},{2})", baseType, precision, scale);
                case "char":
                case "varchar":
                case "binary":
                case "varbinary":
                    return string.Format(CultureInfo.InvariantCulture, "{0}({1})", baseType, maxLength);
                case "nchar":
                case "nvarchar":
                    return maxLength == null ? baseType : string.Format(CultureInfo.InvariantCulture, "{0}({1})", baseType, Convert.ToInt32(maxLength, CultureInfo.InvariantCulture) / 2);
                default:
                    return baseType;
            }
        }

        /// <summary>
        /// The column's value; null when it is DBNull or the row has no such column.
        /// </summary>
        private static object GetValue(IDataReader reader, string column)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), column, StringComparison.OrdinalIgnoreCase))
                {
                    return reader.IsDBNull(i) ? null : reader.GetValue(i);
                }
            }
            return null;
        }
    }
}
