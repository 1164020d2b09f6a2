/*
 * Registers, at construction, one documentation model builder for each MySQL object type with the
 * base director. The server and database builders also receive the director itself, while every
 * other builder gets only the text cache.
 */
namespace BuilderRegistries
{
    using Devart.SytaTor;
    using Devart.SytaTor.Documenter;
    using DatabaseDocumentation;
    using EventDocumentation;
    using GenerationModelBuilding;
    using MySqlViewDocumentation;
    using ProcedureDocumenter;
    using RoleDocumenter;
    using RoutineDocumenter;
    using ServerDocumentation;
    using TableDocumentation;
    using TriggerDocumentation;
    using UserDocumentation;

    internal class MySqlDocModelDirector : DocModelDirector
    {
        // Methods
        public MySqlDocModelDirector(ITextCache textCache)
            : base(textCache)
        {
            // Objects of unknown type get a GenerationModelBuilder, the one registration made
            // without the text cache.
            base.Register(DbObjectType.Unknown, new GenerationModelBuilder());
            base.Register(DbObjectType.Server, new ServerModelBuilder(this, textCache));
            base.Register(DbObjectType.Database, new DatabaseModelBuilder(this, textCache));
            base.Register(DbObjectType.Table, new TableModelBuilder(textCache));
            base.Register(DbObjectType.View, new ViewModelBuilder(textCache));
            base.Register(DbObjectType.Procedure, new ProcedureModelBuilder(textCache));
            // Functions are handled by RoutineModelBuilder, separately from procedures.
            base.Register(DbObjectType.Function, new RoutineModelBuilder(textCache));
            base.Register(DbObjectType.Trigger, new TriggerModelBuilder(textCache));
            base.Register(DbObjectType.Event, new EventModelBuilder(textCache));
            base.Register(DbObjectType.User, new UserModelBuilder(textCache));
            base.Register(DbObjectType.DatabaseRole, new RoleModelBuilder(textCache));
        }
    }
}
