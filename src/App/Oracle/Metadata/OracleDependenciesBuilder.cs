/*
 * Adds "DependsOn" and "UsedBy" list properties to the documentation models of Oracle objects.
 * Build first indexes every documented object by type and id. It then gathers edges into one
 * shared collection, first from the object model (foreign keys, clusters, sequences used as column
 * defaults, materialized view clusters, log masters, synonym database links) and then from code
 * dependencies read over the connection. In each edge a referenced item points to a dependent
 * document, and a referenced object that has no document is stored as a type-and-name identifier.
 * Only after all edges are collected does each document whose type is in one of the two static
 * sets get the matching property.
 */
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Oracle;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Oracle.Metadata
{
    internal class OracleDependenciesBuilder : IDependenciesBuilder
    {
        /// <summary>
        /// Resolved once in the constructor and used in two places: FindByReference uses it to
        /// compute ids for references whose object is not loaded, and the code dependency reader
        /// receives it so that both sides produce ids that match the document index.
        /// </summary>
        private IDbObjectUIDGenerator uidGenerator;

        /// <summary>
        /// ObjectType strings of the documents that receive a DependsOn property. Trigger appears
        /// only here, so triggers list what they use but never list their users.
        /// </summary>
        private static HashSet<string> dependsOnTypes;
        /// <summary>
        /// ObjectType strings of the documents that receive a UsedBy property. Sequence and Cluster
        /// appear only here, because the edges built below use them only as referenced objects.
        /// </summary>
        private static HashSet<string> usedByTypes;

        static OracleDependenciesBuilder()
        {
            dependsOnTypes = new HashSet<string>()
            {
                "Database",
                "Table",
                "View",
                "MaterializedView",
                "Procedure",
                "Function",
                "Package",
                "Trigger",
                "User",
                "Synonym",
                "ObjectType",
                "CollectionType",
                "UserTableType"
            };

            usedByTypes = new HashSet<string>()
            {
                "Database",
                "Table",
                "View",
                "MaterializedView",
                "Procedure",
                "Function",
                "Package",
                "User",
                "Synonym",
                "Sequence",
                "ObjectType",
                "CollectionType",
                "UserTableType",
                "Cluster"
            };
        }

        public OracleDependenciesBuilder(IIocContainer container)
        {
            // The container must be able to supply an IDbObjectUIDGenerator, because every UID
            // lookup in this class depends on it.
            uidGenerator = container.Resolve<IDbObjectUIDGenerator>();
        }

        /// <summary>
        /// The context and connection are used only by CodeDependencyReader. In every Add call the
        /// first argument is the referenced side and the second is the dependent document. The
        /// properties are attached at the very end so that DependsOn and UsedBy see every edge from
        /// all sources.
        /// </summary>
        public void Build(IDbObjectModel database, IDocModel root, string context, IDataConnectionSupport connection)
        {
            // Outer key is the object type and inner key is the document id, for example Table ->
            // { id -> table document }. All lookups below go through this index.
            var documents = GetDocumentsByType(root);
            var dependencies = new DependencyCollection<object>();

            // Each section is skipped when no document of that type exists, because no dependent
            // document could be found anyway.
            if (documents.ContainsKey(DbObjectType.Table))
            {
                // The foreach cast requires every Table member to be an OracleTableModel; any
                // other member type throws InvalidCastException.
                foreach (OracleTableModel table in database.Members.GetMembersOfType(DbObjectType.Table))
                {
                    var tableDoc = FindByModel(table, documents);
                    // Tables that exist in the model but not in the documentation produce no
                    // edges.
                    if (tableDoc != null)
                    {
                        foreach (OracleForeignKeyModel foreignKey in table.Constraints.OfType<OracleForeignKeyModel>())
                        {
                            var targetDoc = FindByReference(foreignKey.TargetTable, documents);
                            // When the target table has no document, it is still recorded by its
                            // dotted full name so that it appears in the dependency list.
                            if (targetDoc == null)
                                dependencies.Add(CreateIdentifier(foreignKey.TargetTable), tableDoc);
                            else
                                dependencies.Add(targetDoc, tableDoc);
                        }

                        // Only a cluster that is set and has a non-empty name counts; an empty
                        // name is treated as having no cluster.
                        if (table.Cluster != null && !string.IsNullOrEmpty(table.Cluster.Name))
                        {
                            var clusterDoc = FindByReference(table.Cluster, documents);
                            if (clusterDoc == null)
                                dependencies.Add(CreateIdentifier(table.Cluster), tableDoc);
                            else
                                dependencies.Add(clusterDoc, tableDoc);
                        }

                        // Adds one edge per column whose default comes from a sequence, so two
                        // columns that use the same sequence cause two Add calls.
                        foreach (var sequence in table.Columns.Cast<OracleColumnModel>().Where(column => column.SequenceAsDefaultValue != null).Select(column => column.SequenceAsDefaultValue))
                        {
                            var sequenceDoc = FindByReference(sequence, documents);
                            if (sequenceDoc == null)
                                dependencies.Add(CreateIdentifier(sequence), tableDoc);
                            else
                                dependencies.Add(sequenceDoc, tableDoc);
                        }
                    }
                }
            }
            // Unlike the table section, the cluster check here runs before the document lookup,
            // and clusters are the only edge taken from materialized views.
            if (documents.ContainsKey(DbObjectType.MaterializedView))
            {
                foreach (OracleMaterializedViewModel view in database.Members.GetMembersOfType(DbObjectType.MaterializedView))
                {
                    if (view.Cluster != null && !string.IsNullOrEmpty(view.Cluster.Name))
                    {
                        var viewDoc = FindByModel(view, documents);
                        if (viewDoc != null)
                        {
                            var clusterDoc = FindByReference(view.Cluster, documents);
                            if (clusterDoc == null)
                                dependencies.Add(CreateIdentifier(view.Cluster), viewDoc);
                            else
                                dependencies.Add(clusterDoc, viewDoc);
                        }
                    }
                }
            }
            // log.Master must not be null. The fallback identifier is always typed as Table and
            // carries only the master's short name, not the dotted full name that CreateIdentifier
            // builds.
            if (documents.ContainsKey(DbObjectType.MaterializedViewLog))
            {
                foreach (OracleMaterializedViewLogModel log in database.Members.GetMembersOfType(DbObjectType.MaterializedViewLog))
                {
                    if (!string.IsNullOrEmpty(log.Master.Name))
                    {
                        var logDoc = FindDocument(log.Type, log.UID, documents);
                        if (logDoc != null)
                        {
                            var masterDoc = FindByReference(log.Master, documents);
                            if (masterDoc == null)
                                dependencies.Add(new DocModelIdentifier()
                                {
                                    ObjectType = DbObjectType.ToString(DbObjectType.Table, true),
                                    Name = log.Master.Name
                                }, logDoc);
                            else
                                dependencies.Add(masterDoc, logDoc);
                        }
                    }
                }
            }
            // Synonym edges are built only when the database has at least one database link member
            // and the synonym's DbLink is non-empty. The link is then looked up with the DbLink
            // string used directly as the document id.
            if (documents.ContainsKey(DbObjectType.Synonym) && database.Members.HasMemberOfType(DbObjectType.DatabaseLink))
            {
                foreach (OracleSynonymModel synonym in database.Members.GetMembersOfType(DbObjectType.Synonym))
                {
                    if (!string.IsNullOrEmpty(synonym.DbLink))
                    {
                        var synonymDoc = FindByModel(synonym, documents);
                        if (synonymDoc != null)
                        {
                            var linkDoc = FindDocument(DbObjectType.DatabaseLink, synonym.DbLink, documents);
                            if (linkDoc == null)
                                dependencies.Add(new DocModelIdentifier()
                                {
                                    ObjectType = DbObjectType.ToString(DbObjectType.DatabaseLink, true),
                                    Name = synonym.DbLink
                                }, synonymDoc);
                            else
                                dependencies.Add(linkDoc, synonymDoc);
                        }
                    }
                }
            }


            // Any failure while reading or matching code dependencies is rethrown as a
            // DocumenterException that carries only the message; the original exception type and
            // stack trace are lost.
            try
            {
                var reader = new CodeDependencyReader();
                foreach (var dependency in reader.ReadDependencies(context, connection, uidGenerator))
                {
                    var dependentDoc = FindByEntry(dependency.Dependent, documents);
                    if (dependentDoc != null)
                    {
                        var referencedDoc = FindByEntry(dependency.Referenced, documents);
                        // A referenced object with no document is still recorded as an identifier.
                        // When both sides resolve to the same document the edge is dropped: a
                        // package body that depends on its own specification maps to the Package
                        // document on both sides, so the package does not list itself.
                        if (referencedDoc == null)
                            dependencies.Add(CreateEntryIdentifier(dependency.Referenced), dependentDoc);
                        else if (referencedDoc != dependentDoc)
                            dependencies.Add(referencedDoc, dependentDoc);

                    }
                    
                }
            }
            catch (System.Exception ex)
            {
                throw new DocumenterException(
                    ex.Message
                );
            }

            // Runs only after every edge source above has finished, so each document's lists are
            // complete.
            foreach (var pair in documents)
            {
                foreach (var doc in pair.Value.Values)
                {
                    if (dependsOnTypes.Contains(doc.ObjectType))
                        doc.AddMember(new IncludableProperty("DependsOn", dependencies.DependsOn(doc), PresentationType.ObjectList, true, DocumenterSR.PropertyNameDependsOn));
                    if (usedByTypes.Contains(doc.ObjectType))
                        doc.AddMember(new IncludableProperty("UsedBy", dependencies.UsedBy(doc), PresentationType.ObjectList, true, DocumenterSR.PropertyNameUsedBy));
                }
            }
        }

        /// <summary>
        /// Builds the type-and-id index that Build and the Find methods use.
        /// </summary>
        public static IDictionary<DbObjectType, IDictionary<string, IDocModel>> GetDocumentsByType(IDocModel root)
        {
            var result = new Dictionary<DbObjectType, IDictionary<string, IDocModel>>();
            CollectDocuments(root, result);
            return result;
        }

        /// <summary>
        /// Only DocModelCollection members are examined. A non-empty collection is filed under the
        /// type of its first object and is not searched further, so documents nested inside those
        /// objects are not indexed. An empty collection is treated as a grouping node, and the
        /// method recurses into its own members. Dictionary.Add throws ArgumentException if two
        /// documents of one type share an id.
        /// </summary>
        public static void CollectDocuments(IDocModel model, IDictionary<DbObjectType, IDictionary<string, IDocModel>> result)
        {
            foreach (var member in model.Members)
            {
                var collection = member.Value as DocModelCollection;
                if (collection != null)
                {
                    var first = collection.Objects.FirstOrDefault();
                    if (first != null)
                    {
                        IDictionary<string, IDocModel> documentsOfType = null;
                        // The type of the whole collection is taken from its first object, so all
                        // objects in the collection are assumed to share that type.
                        var objectType = DbObjectType.FromString(first.ObjectType);
                        if (result.ContainsKey(objectType))
                            documentsOfType = result[objectType];
                        else
                        {
                            documentsOfType = new Dictionary<string, IDocModel>();
                            result.Add(objectType, documentsOfType);
                        }
                        foreach (DocModel doc in collection.Objects)
                            documentsOfType.Add(doc.Id, doc);
                    }
                    else
                        CollectDocuments(collection, result);
                }
            }
        }

        /// <summary>
        /// The parts of the full name are joined with dots, so the parts HR and EMPLOYEES give
        /// "HR.EMPLOYEES". The type is stored as its string form.
        /// </summary>
        private DocModelIdentifier CreateIdentifier(IDbObjectReference reference)
        {
            return new DocModelIdentifier()
            {
                ObjectType = DbObjectType.ToString(reference.Type, true),
                Name = string.Join(".", reference.GetFullName())
            };
        }

        private DocModelIdentifier CreateEntryIdentifier(DependencyEntry entry)
        {
            return CreateIdentifier(entry.Reference);
        }

        /// <summary>
        /// Uses the loaded object's UID when there is one; otherwise it generates the id from the
        /// reference. The lookup uses the reference's type, not the loaded object's type.
        /// </summary>
        private IDocModel FindByReference(IDbObjectReference reference, IDictionary<DbObjectType, IDictionary<string, IDocModel>> documents)
        {
            string uid;
            if (reference.Object == null)
                uid = uidGenerator.Generate(reference);
            else
                uid = reference.Object.UID;
            return FindDocument(reference.Type, uid, documents);
        }

        private IDocModel FindByModel(IDbObjectModel model, IDictionary<DbObjectType, IDictionary<string, IDocModel>> documents)
        {
            return FindDocument(model.Type, model.UID, documents);
        }

        /// <summary>
        /// A reference type can split into several types, which are tried in order; the first match
        /// wins. Body types are mapped to their specification types because the body and
        /// specification share one document. The lookup uses the entry's DocumentUID rather than an
        /// id computed from the reference.
        /// </summary>
        private IDocModel FindByEntry(DependencyEntry entry, IDictionary<DbObjectType, IDictionary<string, IDocModel>> documents)
        {
            foreach (DbObjectType type in entry.Reference.Type.Split())
            {
                var objectType = type;

                if (objectType == DbObjectType.ObjectTypeBody)
                    objectType = DbObjectType.ObjectType;
                else if (objectType == DbObjectType.PackageBody)
                    objectType = DbObjectType.Package;

                var doc = FindDocument(objectType, entry.DocumentUID, documents);
                if (doc != null)
                    return doc;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the type was never indexed or the id is absent. A null uid would make
        /// TryGetValue throw ArgumentNullException.
        /// </summary>
        private IDocModel FindDocument(DbObjectType type, string uid, IDictionary<DbObjectType, IDictionary<string, IDocModel>> documents)
        {
            IDictionary<string, IDocModel> documentsOfType;
            if (documents.TryGetValue(type, out documentsOfType))
            {
                IDocModel doc;
                if (documentsOfType.TryGetValue(uid, out doc))
                    return doc;
            }
            return null;
        }
    }
}
