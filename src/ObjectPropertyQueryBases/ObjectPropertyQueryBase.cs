using System;
using System.Data;
using Devart.SytaTor;
using PropertyQueryBases;

namespace ObjectPropertyQueryBases
{
    /// <summary>
    /// The extended properties of the objects of one type: a fixed query whose rows name the object
    /// each property belongs to in their "parent" column.
    /// </summary>
    public abstract class ObjectPropertyQueryBase : PropertyQueryBase
    {
        private readonly string query;

        protected ObjectPropertyQueryBase(DbObjectType objectType, string query)
            : base(objectType + " Extended Properties")
        {
            ObjectType = objectType;
            this.query = query;
        }

        public DbObjectType ObjectType { get; private set; }

        public override string GetQuery(string context)
        {
            if (IsSupported())
            {
                return query;
            }
            throw new NotSupportedException();
        }

        public override void Read(IDataReader reader)
        {
            AddProperty(ReadExtendedProperty(reader), reader["parent"]);
        }
    }
}
