/*
 * Creates one procedure model per result row and places each one under the current database.
 * BeforeFetch captures the database root model. Read builds a two-part name (Schema and Name),
 * copies the status and dates from the row, and links the model to the database both by reference
 * and directly. The finished model is handed to AddModel, which registers it with the context and
 * files it in this fetch's collection for its type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Data;

namespace OracleProcedures
{
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjectModels;
    using Devart.SytaTor.DbObjects.Oracle;
    using Devart.SytaTor.DbObjectModels.Oracle;
    using Devart.SytaTor.Repository;

    internal class ProcedureReader : ObjectReaderBase
    {
        /// <summary>
        /// Public static and writable; its value when the constructor runs becomes the base
        /// category name.
        /// </summary>
        public static string ProceduresCategory = "Procedures";

        IDbObjectModel db;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProcedureReader()
            : base(ProceduresCategory)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string owner)
        {
            return RGetQuery("Procedure", owner);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void BeforeFetch()
        {
            base.BeforeFetch();
            db = Context.GetRootModel(DbObjectType.Database);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader reader)
        {
            string name = reader.GetString(reader.GetOrdinal("object_name"));

            // The Schema part always comes from the database model, not from a row column, so
            // every procedure is named inside that schema.
            ObjectModelName modelName = new ObjectModelName(base.Context.NameConverter)
            {
                Parts =
				{

				{
					"Schema",
					this.db.Name
				},
				{
					"Name",
					name
				}
				}
            };
            // Root and parent UIDs are both the database's UID, because the database is the only
            // level above a procedure.
            modelName.RootUID = (modelName.ParentUID = this.db.UID);
            // GetDateTime is used on created and last_ddl_time, so these columns are read as dates
            // with no null handling here.
            OracleProcedureModel procedureModel = new OracleProcedureModel(modelName, this.GetLocation())
            {
                Status = reader.GetString(reader.GetOrdinal("status")),
                CreateDate = reader.GetDateTime(reader.GetOrdinal("created")),
                ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_ddl_time")),

                Parent = base.CreateLocalReference(this.db.Name, DbObjectType.Database, null)
            };
            // The reference built above carries only a name; setting Object attaches the already
            // loaded database model to it.
            procedureModel.Parent.Object = this.db;
            // A null extra type means the model is keyed by its own Type alone in the fetch
            // collections.
            base.AddModel(procedureModel, null);
        }
    }
}
