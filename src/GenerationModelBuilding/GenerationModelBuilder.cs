using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Resources.MySql;

namespace GenerationModelBuilding
{
	internal class GenerationModelBuilder : IModelBuilder
	{
		#region Methods

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			GenerationModel model = new GenerationModel();
			model.Owner = ownerModel;
			model.EnableBreadcrumbs = true;
			model.ImageId = 154;
			// Day and month are two digits and the year four, with the day first.
			model.CreatedDateFormat = "dd/MM/yyyy";
			model.Copyright = Devart.SytaTor.DocumenterSR.AllRightsReserved;

			return model;
		}

		/// <summary>
		/// This model has no dependencies to resolve.
		/// </summary>
		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}

		#endregion Methods
	}
}
