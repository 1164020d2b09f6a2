/*
 * Adds "DependsOn" and "UsedBy" list properties to documentation models. The object model tree is
 * first walked, and objects whose type is in groupNames are turned into database objects. The
 * dependency builder named "Database" then computes their dependencies, and these are stored as a
 * two-way map of type-and-name identifiers. Finally each documentation model found by type and
 * name gets the lists of models, or bare identifiers, that it uses and that use it. Subclasses
 * must fill groupNames; with the base checks, an empty set describes nothing and adds no
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Devart.Data;
using Devart.Shell;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Documenter.Converters;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.Documenter
{
    public abstract class DependeciesBuilder : IDependenciesBuilder
    {
        IIocContainer container;
        IDbObjectTransformer transformer;
        /// <summary>
        /// Keys of the form "ObjectType.FullName" for objects already collected in the current run;
        /// BuildDependsMap clears it each time so repeated Build calls start over.
        /// </summary>
        HashSet<string> descObjects;
        protected HashSet<string> groupNames;
        ISchemaObjectNameConverter fullObjectNameConverter;

        public DependeciesBuilder(IIocContainer container)
        {
            this.container = container;
            transformer = container.Resolve<IDbObjectTransformer>();
            fullObjectNameConverter = this.container.Resolve<ISchemaObjectNameConverter>();
            groupNames = new HashSet<string>();
            descObjects = new HashSet<string>();
        }

        /// <summary>
        /// The dependency map must be complete before any model is annotated, because the UsedBy
        /// lists need every object's dependencies.
        /// </summary>
        public void Build(IDbObjectModel model, IDocModel docModel, string database, IDataConnectionSupport connectionSupport)
        {
            var dependsMap = BuildDependsMap(model, database, connectionSupport);

            IDictionary<string, IList<IDocModel>> collections = new Dictionary<string, IList<IDocModel>>();
            ExtractCollections(collections, docModel);

            // One identifier is reused and overwritten for every item; it is only used for lookups
            // and is never stored as a key.
            var modelId = new DocModelIdentifier();
            foreach (var kv in collections)
            {
                foreach (var item in kv.Value)
                {
                    modelId.ObjectType = item.ObjectType;
                    modelId.Name = item.Name;
                    // The lookup returns the first model with the same type and name, which is
                    // normally the item itself.
                    var targetModel = GetDocModelFromIdentifier(modelId, collections);
                    if (targetModel != null)
                    {
						try
						{
							if (IsSupportedDependsOn(targetModel.ObjectType))
							{
								var dependsOn = dependsMap.DependsOn(modelId);
								targetModel.AddMember(new IncludableProperty("DependsOn", GetListOfDependencies(dependsOn, collections),
									PresentationType.List, true, DocumenterSR.PropertyNameDependsOn));
							}
							if (IsSupportedUsedBy(targetModel.ObjectType))
							{
								var usedBy = dependsMap.UsedBy(modelId);
								targetModel.AddMember(new IncludableProperty("UsedBy", GetListOfDependencies(usedBy, collections),
									PresentationType.List, true, DocumenterSR.PropertyNameUsedBy));
							}
						}
						catch (Exception ex)
						{
							// Failures while annotating are rethrown as DocumenterException
							// carrying the original message.
							throw new DocumenterException(ex.Message);
						}
					}
                }
            }
        }


        protected virtual bool IsSupportedDependsOn(string objectType)
        {
            return groupNames.Contains(objectType);
        }

        protected virtual bool IsSupportedUsedBy(string objectType)
        {
            return groupNames.Contains(objectType);
        }

        /// <summary>
        /// Depth-first walk of the model tree. Children are visited even when their parent's type
        /// is not described.
        /// </summary>
        protected virtual void FillDescribedObjects(IDbObjectModel model,
            IDictionary<string, IList<IDbObject>> describedObjects, IServerInformation serverInformation)
        {
            FillDescribedObject(model, describedObjects, serverInformation);
            foreach(var child in model.Members.GetMembers())
            {
                FillDescribedObjects(child, describedObjects, serverInformation);
            }
        }

        protected virtual void ExtractCollections(IDictionary<string, IList<IDocModel>> collections, IDocModel docModel)
        {
            DocModelUtils.ExtractCollections(collections, docModel);
        }


        /// <summary>
        /// Removes the database prefix so that names match the documentation models. For example,
        /// with prefix "sales." the name "sales.orders" becomes "orders", while an object from
        /// another database keeps its full name.
        /// </summary>
        protected virtual DocModelIdentifier GenerateDocModelIdentifier(string databasePrefix, IDbObject depObject)
        {
            return new DocModelIdentifier
            {
                ObjectType = depObject.ObjectType,
                Name = depObject.FullName.StartsWith(databasePrefix) ? depObject.FullName.Substring(databasePrefix.Length) : depObject.FullName
            };
        }

        protected virtual IDocModel GetDocModelFromIdentifier(DocModelIdentifier identifier, IDictionary<string, IList<IDocModel>> collections)
        {
            IList<IDocModel> docObjects;
			if (collections.TryGetValue(identifier.ObjectType, out docObjects))
            {
                return docObjects.Where(m => string.Equals(identifier.Name, m.Name)).FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Results keep the order of the input, with one entry per identifier.
        /// </summary>
        protected virtual List<object> GetListOfDependencies(IEnumerable<DocModelIdentifier> dependencies, IDictionary<string, IList<IDocModel>> collections)
        {
            List<object> items = new List<object>();
            foreach (var targetIdentifier in dependencies)
            {
                items.Add(GetItemOfDependency(targetIdentifier, collections));
            }
            return items;
        }

        /// <summary>
        /// Returns the matching documentation model if one exists; otherwise it returns the
        /// identifier itself, so the list can mix models and identifiers.
        /// </summary>
        protected static object GetItemOfDependency(DocModelIdentifier identifier, IDictionary<string, IList<IDocModel>> collections)
        {
            IDocModel reference = null;
            IList<IDocModel> docModels;
			if (collections.TryGetValue(identifier.ObjectType, out docModels))
            {
                reference = docModels.Where(m => m.Name.Equals(identifier.Name)).FirstOrDefault();
            }

            if (reference != null)
            {
                return reference;
            }
            return identifier;
        }

        /// <summary>
        /// Adds one model's database object to its type bucket, but only when its type is listed in
        /// groupNames.
        /// </summary>
        protected void FillDescribedObject(IDbObjectModel model,
            IDictionary<string, IList<IDbObject>> describedObjects, IServerInformation serverInformation)
        {
            string objectType = DbObjectType.ToString(model.Type, true);
            if (!IsDescribedObject(model, objectType))
            {
                return;
            }

            IDbObject dbObject = null;
            try
            {
                dbObject = transformer.ToDbObjectFromModel(container, model, serverInformation);
            }
            catch (Exception ex)
            {
                throw new DocumenterException(ex.Message);
            }

            // HashSet.Add returns false for an object already collected, so a second model that
            // resolves to the same type and full name is skipped.
            if (!descObjects.Add(string.Format("{0}.{1}", dbObject.ObjectType, dbObject.FullName)))
            {
                return;
            }

            IList<IDbObject> objects = null;
            // A bucket for each type is created on first use.
            if (!describedObjects.TryGetValue(objectType, out objects))
            {
                objects = new List<IDbObject>();
                describedObjects[objectType] = objects;
            }
            objects.Add(dbObject);
        }

		#region Private methods
        
        private DependencyCollection<DocModelIdentifier> BuildDependsMap(IDbObjectModel model, string database,
			IDataConnectionSupport connectionSupport)
        {
            descObjects.Clear();
            IDictionary<string, IList<IDbObject>> describedObjects = new Dictionary<string, IList<IDbObject>>();
            FillDescribedObjects(model, describedObjects, connectionSupport.ServerInformation);

            IDependencyBuilder dependencyBuilder = container.Resolve<IDependencyBuilder>("Database");
            dependencyBuilder.UpdateStatusBar = false;

			// The builder is scoped to this single database and works from the described objects
			// collected just above.
			dependencyBuilder.Initialize(new[] { database }, describedObjects, connectionSupport, connectionSupport.ServerInformation, null /*Empty connection*/, null);

			IDictionary<IDbObject, IList<DependencyInfo>> dependencies = null;
			try
			{
				dependencies = dependencyBuilder.BuildDependencies();
			}
			catch (Exception ex)
			{
				throw new DocumenterException(ex.Message);
			}
			
			DependencyCollection<DocModelIdentifier> dependsMap = new DependencyCollection<DocModelIdentifier>();
            // The prefix is the database name normalized with InformationSchemaCase, plus a dot,
            // so that it can be compared with object full names.
            string databasePrefix = fullObjectNameConverter.Validate(database, ValidateOptions.InformationSchemaCase) + ".";

            foreach (var dependencyPair in dependencies)
            {
                var sidentifier = GenerateDocModelIdentifier(databasePrefix, dependencyPair.Key);
                {
                    foreach (var dependency in dependencyPair.Value)
                    {
                        var tdoInfo = dependency.DependsOn;
                        var tidentifier = GenerateDocModelIdentifier(databasePrefix, tdoInfo);
                        // The key object depends on the target, so the target is passed as the
                        // source; DependsOn(key) then yields the target, and UsedBy(target) yields
                        // the key.
                        dependsMap.Add(tidentifier, sidentifier);
                    }
                }
            }
            return dependsMap;
        }


        private bool IsDescribedObject(IDbObjectModel model, string objectType)
		{
			return groupNames.Contains(objectType);
        }

        #endregion
    }
}
