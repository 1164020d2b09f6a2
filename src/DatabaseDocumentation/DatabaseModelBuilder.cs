/*
 * Builds the documentation model of a MySQL database, or an empty template of it, as a DocModel
 * holding one group per object type that has objects. Both Build overloads run BuildObjectTypes,
 * each with its own handler. The real handler asks modelBuilderProvider for the builder of each
 * object's type, and the template handler asks a shared MySqlDocModelDirector for each type's
 * empty model. Groups are added in a fixed order: tables, views, procedures, functions, triggers
 * and events. Only when a provider is set does each built model's builder then resolve
 * dependencies against the full map of built models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using BuilderRegistries;

namespace DatabaseDocumentation
{
	internal class DatabaseModelBuilder : IModelBuilder, IEmptyModelBuilder
	{
		#region Fields

		private IModelBuilderProvider modelBuilderProvider;
		private ITextCache textCache;
		/// <summary>
		/// Created lazily by DoEmptyObjectTypesDOMBuildHandler and, being static, kept and shared
		/// by every instance across builds.
		/// </summary>
		private static MySqlDocModelDirector emptyModelBuilderProvider;

		#endregion Fields

		#region Methods

		public DatabaseModelBuilder(IModelBuilderProvider provider, ITextCache cache)
		{
			modelBuilderProvider = provider;
			textCache = cache;
		}

		/// <summary>
		/// Shared signature of the real and the template handler, so BuildObjectTypes can run
		/// either; it returns the models of one object type under the given owner.
		/// </summary>
		private delegate IEnumerable<DocModel> DocModelsFactory(DbObjectType docMemberType, IDbObjectModel ownerObject, IDocModel ownerModel, BuilderContext builderContext, bool excludeSystemObject = false);

		public IDocModel Build(IDocModel ownerModel)
		{
			var model = new DocModel("Database");
			model.Owner = ownerModel;

			model.AddMember(new IncludableProperty("Description", null, PresentationType.Memo, "Description"));

			// A fresh builder with a null provider makes BuildObjectTypes skip the dependency
			// step, which needs a provider. The template handler yields exactly one model per
			// type, so all six groups are added.
			DatabaseModelBuilder modelBuilder = new DatabaseModelBuilder(null, null);
			modelBuilder.BuildObjectTypes(model, null, DoEmptyObjectTypesDOMBuildHandler, null);

			return model;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			// The cast throws InvalidCastException if objectModel is not a MySqlDatabaseModel.
			MySqlDatabaseModel database = (MySqlDatabaseModel)objectModel;
			DocModel model = new DocModel("Database");
			model.Id = database.UID;
			model.Name = database.Name;
			model.ImageId = 1006;
			model.Owner = ownerModel;

			// The list is handed to the Objects section now and filled after BuildObjectTypes, so
			// the section sees the groups through this same reference.
			List<DocModel> groups = new List<DocModel>();

			model.AddMember(new IncludableProperty("Objects", groups, PresentationType.Section, true, DocumenterSR.ObjectTypes));
			model.AddProperty(new IncludableProperty("Collation", database.Collation, PresentationType.Plain, DocumenterSR.PropertyNameCollationName));

			BuildObjectTypes(model, database, DoObjectTypesDOMBuildHandler, builderContext);

			// AddObjectGroup adds each group as a Plain member, so this loop finds groups by that
			// presentation type and casts their values back to DocModelCollection. Any Plain
			// member holding another kind of value would make the cast throw.
			foreach (IProperty property in model.Members)
			{
				if (property.PresentationType == PresentationType.Plain)
				{
					DocModelCollection tmp = (DocModelCollection)property.Value;
					if (tmp.ObjectsCount > 0)
					{
						groups.Add(tmp);
					}
				}
			}

			return model;
		}

		/// <summary>
		/// Does nothing for the database itself; the dependencies of its objects are resolved by
		/// BuildObjectsDependencies during Build.
		/// </summary>
		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}

		private void BuildObjectTypes(DocModel model, MySqlDatabaseModel database, DocModelsFactory handler, BuilderContext builderContext)
		{
			Dictionary<DbObjectType, IEnumerable<IDocModel>> dependens = new Dictionary<DbObjectType, IEnumerable<IDocModel>>();

			// Each handler result is copied into a List so it is enumerated only once; the Count()
			// checks and the dependency step then reuse the same model instances.
			dependens[DbObjectType.Table] = new List<DocModel>(handler(DbObjectType.Table, database, model, builderContext));
			dependens[DbObjectType.View] = new List<DocModel>(handler(DbObjectType.View, database, model, builderContext));
			dependens[DbObjectType.Procedure] = new List<DocModel>(handler(DbObjectType.Procedure, database, model, builderContext));
			dependens[DbObjectType.Function] = new List<DocModel>(handler(DbObjectType.Function, database, model, builderContext));
			dependens[DbObjectType.Trigger] = new List<DocModel>(handler(DbObjectType.Trigger, database, model, builderContext));
			dependens[DbObjectType.Event] = new List<DocModel>(handler(DbObjectType.Event, database, model, builderContext));

			// A type with no objects gets no group. For example, a database with 3 tables and no
			// views gets a Tables group of 3 and no Views group.
			if (dependens[DbObjectType.Table].Count() > 0)
				AddObjectGroup(dependens[DbObjectType.Table], model, "Tables", SytaTorUtils.GetStringResourceByType("Table", true), 828);
			if (dependens[DbObjectType.View].Count() > 0)
				AddObjectGroup(dependens[DbObjectType.View], model, "Views", SytaTorUtils.GetStringResourceByType("View", true), 828);
			if (dependens[DbObjectType.Procedure].Count() > 0)
				AddObjectGroup(dependens[DbObjectType.Procedure], model, "Procedures", SytaTorUtils.GetStringResourceByType("Procedure", true), 828);
			if (dependens[DbObjectType.Function].Count() > 0)
				AddObjectGroup(dependens[DbObjectType.Function], model, "Functions", SytaTorUtils.GetStringResourceByType("Function", true), 828);
			if (dependens[DbObjectType.Trigger].Count() > 0)
				AddObjectGroup(dependens[DbObjectType.Trigger], model, "Triggers", SytaTorUtils.GetStringResourceByType("Trigger", true), 828);
			if (dependens[DbObjectType.Event].Count() > 0)
				AddObjectGroup(dependens[DbObjectType.Event], model, "Events", SytaTorUtils.GetStringResourceByType("Event", true), 828);

			// The template path has a null provider and skips this step.
			if (modelBuilderProvider != null)
			{
				BuildObjectsDependencies(dependens);
			}
		}

		/// <summary>
		/// Each model is handed the whole map, so its builder can link it to models of any type,
		/// not only its own.
		/// </summary>
		private void BuildObjectsDependencies(IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			foreach (DbObjectType type in dependensMap.Keys)
			{
				// One builder is fetched per type and reused for every model of that type.
				IModelBuilder builder = modelBuilderProvider.GetBuilder(type);
				foreach (DocModel model in dependensMap[type])
				{
					builder.BuildDependencies(model, dependensMap);
				}
			}
		}

		private void AddObjectGroup(IEnumerable<IDocModel> members, DocModel model, string name, string displayName, int imageId)
		{
			DocModelCollection group = GetDocModelCollection(members, model, name, displayName, imageId);
			// The group is added as a Plain member; the loop in Build relies on this presentation
			// type to collect it into the Objects section.
			model.AddMember(new IncludableProperty(group.Name, group, PresentationType.Plain, false, name));
		}

		private IEnumerable<DocModel> DoObjectTypesDOMBuildHandler(DbObjectType docMemberType, IDbObjectModel ownerObject, IDocModel ownerModel, BuilderContext builderContext, bool excludeSystemObject = false)
		{
			// Needs modelBuilderProvider to be set; only the real Build path uses this handler.
			IList<IDbObjectModel> objects = ownerObject.Members.GetMembersOfType(docMemberType);
			List<DocModel> members = new List<DocModel>(objects.Count);
			for (int i = 0; i < objects.Count; i++)
			{
				// excludeSystemObject defaults to false and BuildObjectTypes never passes it, so
				// system objects are included on that path.
				if (!excludeSystemObject || !objects[i].IsSystem)
				{
					// Each object is built by the builder for its own type, with ownerModel, the
					// database model, as its owner.
					DocModel member = (DocModel)modelBuilderProvider.GetBuilder(objects[i].Type).Build(objects[i], ownerModel, builderContext);
					members.Add(member);
				}
			}

			return members;
		}

		private static DocModelCollection GetDocModelCollection(IEnumerable<IDocModel> models, DocModel ownerModel, String name, String displayName, int imageId, PresentationType childPresentationType = PresentationType.Object)
		{
			DocModelCollection model = new DocModelCollection();
			model.Name = name;
			model.Owner = ownerModel;
			model.DisplayName = displayName;
			model.ImageId = imageId;
			model.AddObjects(models, DocumenterSR.Objects, childPresentationType, false);

			return model;
		}

		private static IEnumerable<DocModel> DoEmptyObjectTypesDOMBuildHandler(DbObjectType docMemberType, IDbObjectModel ownerObject, IDocModel ownerModel, BuilderContext builderContext, bool excludeSystemObject = false)
		{
			// Lazy creation without a lock; the director is built with a null argument and kept
			// for all later calls.
			if (emptyModelBuilderProvider == null)
			{
				emptyModelBuilderProvider = new MySqlDocModelDirector(null);
			}

			// The builder for each of the six types must implement IEmptyModelBuilder. Otherwise
			// the as cast yields null and the Build call throws NullReferenceException.
			DocModel docModel = (DocModel)(emptyModelBuilderProvider.GetBuilder(docMemberType) as IEmptyModelBuilder).Build(ownerModel);
			// A single-element array, so every group in the template holds exactly one member.
			return new DocModel[] { docModel };
		}

		#endregion Methods
	}
}
