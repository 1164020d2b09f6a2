/*
 * Appends object type body source text to object type models that were loaded earlier. BeforeFetch
 * picks up the ObjectType collection and the database root model. Each Read call then finds the
 * type that matches the row's owner and name and appends the row's TEXT to that type's body. A
 * body spread over several rows is therefore rebuilt in the order the rows arrive.
 */
using System;
using System.Runtime.CompilerServices;
using System.Data;

namespace OracleObjectTypeBodies
{
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjectModels.Oracle;
    using Devart.SytaTor.DbObjects.Oracle;
    using Devart.SytaTor.Repository;

    internal class ObjectTypeBodyReader : SourceReaderBase
    {
        IDescribeModelCollection types;
        /// <summary>
        /// Search cursor that persists across Read calls and is passed by ref to FindModelByParent,
        /// so a search starts where the last match was found; rows must come in the same order as
        /// the types collection or earlier types are missed.
        /// </summary>
        int typesIndex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectTypeBodyReader()
            : base(DbObjectType.ObjectTypeBody, "Object Type Body Source Text")
        {

        }

        IDbObjectModel dbModel;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeFetch()
        {
            base.BeforeFetch();
            // Read depends on both fields set here, so BeforeFetch must run before any row is
            // read.
            types = Context.GetCollection(this, DbObjectType.ObjectType);
            dbModel = Context.GetRootModel(DbObjectType.Database);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string owner)
        {
            return RGetQuery("Object Type Body Source Text", owner);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            string name = reader.GetString(reader.GetOrdinal("NAME"));
            int ownerIndex = GetOrdinalIfExists(reader, "OWNER");
            // When the query has no OWNER column (ordinal -1), the database model's name is used
            // as the owner.
            string owner = ownerIndex == -1 ? dbModel.Name : reader.GetString(ownerIndex);
            // A row with no matching type yields null and is dropped, and the cursor stays where
            // it was.
            OracleObjectTypeModel bodyHolder = FindModelByParent(types, owner, name, ref typesIndex) as OracleObjectTypeModel;
            if (bodyHolder != null)
            {
                string text = bodyHolder.Body.DefinitionText;
                text += reader.GetString(reader.GetOrdinal("TEXT")).NormalizeSources();
                // The accumulated text is stored through the reader's shared properties cache.
                bodyHolder.Body.SetCachedString((byte)2, text, Cache);
            }
        }
    }
}
