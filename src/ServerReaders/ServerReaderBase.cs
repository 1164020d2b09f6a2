/*
 * Abstract base for server readers that turn query rows into object models. The context is set
 * first. BeforeFetch then starts an empty map of collections keyed by object type, GetQuery
 * supplies the query text, Read is called once per row, and AfterFetch passes the map to the
 * context. Helpers build references that get a database parent when needed, read typed column
 * values with null defaults, and scan collections forward from a cursor that carries over between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Data;
using System.Globalization;

namespace ServerReaders
{
    using Devart.SytaTor;
    using Devart.SytaTor.Repository;
    using Devart.SytaTor.DbObjectModels;

    internal abstract class ServerReaderBase : IServerReader
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServerReaderBase(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Set once by the constructor and read-only from outside.
        /// </summary>
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        private set; }
        public IServerReaderContext Context { [MethodImpl(MethodImplOptions.NoInlining)]
        get; [MethodImpl(MethodImplOptions.NoInlining)]
        set; }
        /// <summary>
        /// Reads through Context without a null check, so Context must be set first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ILocation GetLocation()
        {
            return Context.Parent.Location;
        }

        protected IPropertiesCache Cache { [MethodImpl(MethodImplOptions.NoInlining)]
        get { return Context.PropertiesCache; } }
        /// <summary>
        /// Unlike the other members, this returns null instead of dereferencing a missing Context.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IServerInformation GetServerInfo()
        {
            if (Context == null)
            {
                return null;
            }
            return Context.ServerInfo;
        }

        public abstract string GetQuery(string cmd);
        public abstract void Read(IDataReader reader);
        List<string> m_dependsOn;
        SortedList<DbObjectType, IDescribeModelCollection> _collections;
        /// <summary>
        /// Returns a read-only view over the live list, so dependencies added later show through;
        /// with none added, an empty list is returned instead.
        /// </summary>
        public IList<string> DependsOn { [MethodImpl(MethodImplOptions.NoInlining)]
        get { if (m_dependsOn != null)
            {
                IList<string> res = m_dependsOn.AsReadOnly();
                return res;
            }
            return CollectionUtils.GetEmptyList<string>(); } }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDependency(string name)
        {
            if (m_dependsOn == null)
                m_dependsOn = new List<string>();
            m_dependsOn.Add(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void BeforeFetch()
        {
            // Each fetch starts with a fresh map, dropping models filed earlier; AddModel needs
            // this to have run.
            _collections = new SortedList<DbObjectType, IDescribeModelCollection>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void AfterFetch()
        {
            // Hands over the models filed by AddModel since the last BeforeFetch.
            Context.SetCollection(this, _collections);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AddModel(IDbObjectModel model, DbObjectType type = null)
        {
            Context.AddModel(model);
            DbObjectType key = model.Type;
            if (type != null)
            {
                key |= type;
            }
            IDescribeModelCollection models = null;
            if (!_collections.TryGetValue(key, out models))
            {
                models = new ListModelCollection();
                _collections.Add(key, models);
            }
            models.Add(model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDbObjectReference CreateReference(string name, DbObjectType type, string description, ILocation loc)
        {
            DbObjectReference dbReference = new DbObjectReference
            {
                Description = description,
                Name = name,
                Location = loc,
                Type = type
            };

            // Only types listed as database-level objects get a parent reference naming the
            // context's database.
            if (DbObjectType.DatabaseLevelObjects.Contains(type))
            {
                dbReference.Parent = CreateLocalReference(Context.GetDatabaseName(), DbObjectType.Database);
            }
            return dbReference;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDbObjectReference CreateLocalReference(string name, DbObjectType type, string description = null)
        {
            return CreateReference(name, type, description, GetLocation());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDbObjectReference ReadReference(DbObjectType type, string nameColumn, IDataReader reader, string owNerColumn)
        {
            // The name column supplies the name and the owner column, when it holds a value, the
            // schema the reference resolves in; a null or empty name yields no reference.
            string name = ReadValue(reader, nameColumn, (string)null);
            if (string.IsNullOrEmpty(name))
                return null;
            IDbObjectReference reference = CreateLocalReference(name, type);
            string owner = ReadValue(reader, owNerColumn, (string)null);
            // When an owner is present it replaces any database parent that CreateReference set,
            // so the reference resolves in the owner's schema.
            if (!string.IsNullOrEmpty(owner))
                reference.Parent = CreateLocalReference(owner, DbObjectType.Database);
            return reference;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDbObjectReference AddReference(IDbObjectModel source, string name, DbObjectType type, string description)
        {
            // A missing source is treated as a binding error and throws, rather than being
            // skipped.
            if (source == null)
            {
                throw new BindServerModelsException();
            }

            IDbObjectReference result = CreateReference(name, type, description, source.Location);
            source.AddReference(result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDbObjectReference ReadAndAddReference(IDbObjectModel source, DbObjectType type, string nameColumn, IDataReader reader, string owNerColumn)
        {
            if (source == null)
            {
                throw new BindServerModelsException();
            }
            // With an empty name this is null and nothing is added, and the caller receives null.
            var refModel = ReadReference(type, nameColumn, reader, owNerColumn);
            if (refModel != null)
                source.AddReference(refModel);
            return refModel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static T ReadValue<T>(IDataReader reader, string column, T defVal = default(T))
        {
            int ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal))
            {
                return defVal;
            }
            object value = reader.GetValue(ordinal);
            Type type = typeof(T);
            Type underlyingType = Nullable.GetUnderlyingType(type);
            if (underlyingType != null)
            {
                type = underlyingType;
            }
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static IDbObjectModel FindModel(IDescribeModelCollection models, ref int startIndex, Predicate<IDbObjectModel> predicate)
        {
            for (int i = startIndex; i < models.Count; i++)
            {
                IDbObjectModel item = models.Get<int>(i);
                if (predicate(item))
                {
                    startIndex = i;
                    return item;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static IDbObjectModel FindModelByName(IDescribeModelCollection models, string name, ref int startIndex)
        {
            return FindModel(models, ref startIndex, delegate(IDbObjectModel model)
            {
                return model.Name == name;
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static IDbObjectModel FindModelByParent(IDescribeModelCollection models, string parentName, string name, ref int startIndex)
        {
            return FindModel(models, ref startIndex, delegate(IDbObjectModel model)
            {
                // Uses ordinal, case-sensitive string equality, and needs every scanned model to
                // have a Parent.
                return model.Name == name && model.Parent.Name == parentName;
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static IDbObjectModel FindModelByRoot(IDescribeModelCollection models, string rootName, string parentName, string name, ref int startIndex)
        {
            return FindModel(models, ref startIndex, delegate(IDbObjectModel model)
            {
                // Also matches the grandparent, so each scanned model needs both Parent and
                // Parent.Parent.
                return model.Name == name && model.Parent.Name == parentName && model.Parent.Parent.Name == rootName;
            });
        }
    }
}
