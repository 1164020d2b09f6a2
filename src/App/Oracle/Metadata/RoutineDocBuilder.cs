/*
 * Creates one "Procedure" or "Function" documentation model for each entry of a package's
 * ProcAndFunc, in order, with the given document as owner. Each model gets a visible name, a type
 * and the overload value of the routine's source model.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.DbObjectModels;
using System.Linq;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Oracle;

namespace App.Oracle.Metadata
{
    internal class RoutineDocBuilder
    {
        /// <summary>
        /// Any routine type other than Procedure is treated as a Function. The package parameter is
        /// not read. The new DocModel must already contain a "Name" property that is a Property.
        /// routine.Object must be a loaded OracleSourceObjectModel, or the cast fails.
        /// </summary>
        public IDocModel CreateRoutineModel(OraclePackageModel package, IDbObjectReference routine, IDocModel owner)
        {
            string routineType = routine.Type == DbObjectType.Procedure ? "Procedure" : "Function";

            DocModel model = new DocModel(routineType);

            var nameProperty = (Property)model.GetProperty("Name");
            nameProperty.Value = routine.Name;
            nameProperty.Visible = true;
            model.Owner = owner;

            model.AddProperty(
                new IncludableProperty(
                    "Type",
                    routineType,
                    PresentationType.Data,
                    DocumenterSR.PropertyNameDataType
                )
            );

            var source = (OracleSourceObjectModel)routine.Object;
            model.AddProperty(
                new IncludableProperty(
                    "Overload",
                    source.Overload,
                    PresentationType.Data,
                    OracleDocumenterSR.PropertyNameOverload
                )
            );

            return model;
        }

        /// <summary>
        /// Only the initial capacity comes from the ProcAndFunc count, so the sequence is
        /// enumerated twice.
        /// </summary>
        public IncludableList<IDocModel> CreateRoutineModels(OraclePackageModel package, IDocModel owner)
        {
            var routines = new IncludableList<IDocModel>(package.ProcAndFunc.Count());

            foreach (var routine in package.ProcAndFunc)
                routines.Add(CreateRoutineModel(package, routine, owner));
            return routines;
        }
    }
}
