/*
 * Adds routines to already loaded packages: each row is matched to a package by name, turned into
 * a function or procedure model, and linked to the package by a child reference. Rows whose
 * package cannot be found are dropped. The routine is reached only through that child reference
 * and is never passed to AddModel.
 */
using System.Data;

namespace App.Oracle.Metadata
{
	using Devart.SytaTor;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;

	internal class PackageRoutineReader : CollectionReaderBase
	{
		public PackageRoutineReader()
			: base(Devart.SytaTor.DbObjectType.Package, "Package Routines")
		{
		}

		public override string GetQuery(string filter)
		{
			return this.BuildQuery("Package Routines", filter);
		}

		public override void Read(IDataReader reader)
		{
			string packageName = reader.GetString(reader.GetOrdinal("package_name"));
			// Finds the package by name; a null result ends processing of the row.
			OraclePackageModel package = (OraclePackageModel)this.FindModel(packageName);
			if (package == null)
			{
				return;
			}
			int typeOrdinal = reader.GetOrdinal("OBJECT_TYPE");
			// Only a non-NULL OBJECT_TYPE of 0 makes a function; NULL or any other value gives a
			// procedure.
			bool isFunction = !reader.IsDBNull(typeOrdinal) && reader.GetInt16(typeOrdinal) == 0;
			string routineName;
			routineName = reader.GetString(reader.GetOrdinal("object_name"));
			OracleSourceObjectModel routine;
			ObjectModelName routineModelName = new ObjectModelName(Context.NameConverter);
			routineModelName.Parts.Add("Name", routineName);
			if (isFunction)
			{
				// The routine shares the package's location.
				routine = new OracleFunctionModel(routineModelName, package.Location);
			}
			else
			{
				routine = new OracleProcedureModel(routineModelName, package.Location);
			}
			// Overload is stored as text from the row.
			routine.Overload = reader.GetString(reader.GetOrdinal("overload"));
			// The parent reference is built from the package's name and type, and Object
			// points at the package.
			routine.Parent = base.MakeReference(package.Name, package.Type, null);
			routine.Parent.Object = package;
			// Registers the routine on the package under the "TargetProcedure" role and points the
			// new reference at the routine.
			this.CreateChildReference(package, routine.Name, routine.Type, "TargetProcedure").Object = routine;
		}
	}
}
