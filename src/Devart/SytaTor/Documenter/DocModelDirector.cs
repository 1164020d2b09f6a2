using System.Collections.Generic;

namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// Builds the documentation model of one kind of database object.
	/// </summary>
	public interface IModelBuilder
	{
		IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext);

		void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap);
	}

	/// <summary>
	/// Builds the empty template of a documentation model, with no database object behind it.
	/// </summary>
	public interface IEmptyModelBuilder
	{
		IDocModel Build(IDocModel ownerModel);
	}

	/// <summary>
	/// Gives the builder registered for an object type.
	/// </summary>
	public interface IModelBuilderProvider
	{
		IModelBuilder GetBuilder(DbObjectType type);
	}

	/// <summary>
	/// Turns the object repository's models into the documentation model through the builders a
	/// provider registers per object type. A type with no builder of its own gets the builder of
	/// DbObjectType.Unknown.
	/// </summary>
	public abstract class DocModelDirector : IModelBuilderProvider
	{
		private readonly Dictionary<DbObjectType, IModelBuilder> builders = new Dictionary<DbObjectType, IModelBuilder>();

		protected DocModelDirector(ITextCache textCache)
		{
			TextCache = textCache;
		}

		protected ITextCache TextCache { get; private set; }

		public void Register(DbObjectType type, IModelBuilder builder)
		{
			builders[type] = builder;
		}

		public IModelBuilder GetBuilder(DbObjectType type)
		{
			IModelBuilder builder;
			if (type != null && builders.TryGetValue(type, out builder))
			{
				return builder;
			}
			return builders[DbObjectType.Unknown];
		}

		/// <summary>
		/// Builds the root of the documentation: the cover page and the list of servers.
		/// </summary>
		public DocModel Build(List<IDbObjectModel> serverModels)
		{
			var root = new DocModel("Root");
			root.Name = "Project";
			root.AddProperty(new Property("CoverPage", GetBuilder(DbObjectType.Unknown).Build(null, root, null), false));

			var servers = new DocModelCollection();
			servers.Name = "Servers";
			servers.Owner = root;
			var models = new List<IDocModel>(serverModels.Count);
			foreach (IDbObjectModel serverModel in serverModels)
			{
				models.Add(Build(serverModel, servers, null));
			}
			servers.AddObjects(models, "Servers", PresentationType.ListOfIncluded);
			root.AddMember(new Property("Servers", servers, PresentationType.ListOfIncluded, "Servers"));
			return root;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			return GetBuilder(objectModel.Type).Build(objectModel, ownerModel, builderContext);
		}
	}
}
