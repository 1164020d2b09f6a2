/*
 * Gives the shared object-property base the symmetric key object type and the SQL for those keys'
 * extended properties. The class adds nothing beyond these two constructor arguments.
 */
using Devart.SytaTor.DbObjectModels.SqlServer;
using ObjectPropertyQueryBases;
using Devart.SytaTor;

namespace SymmetricKeyProperties
{
  internal class SymmetricKeyPropertiesQuery : ObjectPropertyQueryBase
	{
    /// <summary>
    /// Rows are class 24 properties with minor_id 0, named after their key through the left join.
    /// Numeric and decimal values also come back as nvarchar(42) text. The dbcollation column is
    /// filled only when the value carries a collation.
    /// </summary>
    public SymmetricKeyPropertiesQuery()
            : base(DbObjectType.SymmetricKey, "SELECT\r\n  p.class,\r\n  p.name,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  o.name as parent,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.symmetric_keys AS o WITH(NOLOCK)\r\n  ON p.major_id = o.symmetric_key_id\r\nWHERE\r\n  p.class = 24 AND\r\n  p.minor_id = 0\r\nORDER BY\r\n  p.name")
    {
    }
  }
}
