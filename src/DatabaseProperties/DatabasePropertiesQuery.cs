/*
 * Supplies the SQL that lists database-level extended properties and turns each returned row into
 * a property through the base class helpers. Read expects rows shaped by the query that GetQuery
 * returns.
 */
using System;
using System.Data;
using Devart.SytaTor.DbObjectModels.SqlServer;
using PropertyQueryBases;

namespace DatabaseProperties
{
    internal class DatabasePropertiesQuery : PropertyQueryBase
    {
        #region Methods
        public DatabasePropertiesQuery()
            : base("Database Extended Properties")
        {
        }

        #region PropertyQueryBase Members
        public override string GetQuery(string context)
        {
            if (IsSupported())
            {
                // Class 0 selects properties set on the database itself, and each value comes with
                // its sql_variant base type, precision, scale, collation and max length.
                return "SELECT\r\n  p.name,\r\n  p.class,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nWHERE\r\n  p.class = 0\r\nORDER BY\r\n  p.name";
            }
            // Reached only when IsSupported reports false, so callers get an exception rather than
            // query text.
            throw new NotSupportedException();
        }

        public override void Read(IDataReader reader)
        {
            // Each row becomes one property, added with a null second argument.
            AddProperty(ReadExtendedProperty(reader), null);
        }
        #endregion
        #endregion
    }
}
