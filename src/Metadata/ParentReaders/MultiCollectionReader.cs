/*
 * Variant of the parent-linking reader that looks for parents across several collections, one per
 * parent type given to the constructor. BeforeFetch must run first, because it builds a fresh
 * sorted map of cursors. Lookups only see the types present in that map.
 */
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MySqlServerReaders;
using Metadata.ObjectReaders;

namespace Metadata.ParentReaders
{
  internal abstract class MultiCollectionReader : ObjectReaderBase
  {
    private DbObjectType[] parentTypes;
    private SortedList<DbObjectType, ObjectReaderBase.CollectionCursor> cursors;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected MultiCollectionReader(string namespaceName, params DbObjectType[] parentTypes)
      : base(null, namespaceName)
    {
      this.parentTypes = parentTypes;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void BeforeFetch()
    {
      base.BeforeFetch();
      // Types whose collection comes back null are left out, so lookups for them return null. A
      // type listed twice makes SortedList.Add throw.
      cursors = new SortedList<DbObjectType, ObjectReaderBase.CollectionCursor>();
      foreach (DbObjectType parentType in parentTypes)
      {
        IDescribeModelCollection collection = Context.GetCollection(this, parentType);
        if (collection != null)
          cursors.Add(parentType, new ObjectReaderBase.CollectionCursor(collection, 0));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IDbObjectModel FindParentModel(string typeName)
    {
      // Looks up the parent by name only: the null schema makes TryFindModel use the name search
      // in every collection.
      return FindModelInAllCollections(null, typeName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected IDbObjectModel FindModelByParentType(DbObjectType parentType, string typeName, string schemaName)
    {
      IDbObjectModel model;
      if (!cursors.ContainsKey(parentType) || !TryFindModel(cursors[parentType], schemaName, typeName, out model))
        return null;
      else
        return model;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected IDbObjectModel FindModelInAllCollections(string schemaName, string typeName)
    {
      // SortedList enumerates in key order, so when several collections hold a match, the one with
      // the lowest parent type wins.
      foreach (KeyValuePair<DbObjectType, ObjectReaderBase.CollectionCursor> keyValuePair in cursors)
      {
        IDbObjectModel model;
        if (TryFindModel(keyValuePair.Value, schemaName, typeName, out model))
          return model;
      }
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool TryFindModel(ObjectReaderBase.CollectionCursor modelCollection, string schemaName, string typeName, out IDbObjectModel model)
    {
      // The search starts at the cursor's stored position. On a hit, the position the finder
      // reached is written back to the cursor that was passed in.
      int index = modelCollection.Position;
      model = schemaName == null ? ObjectFinder.FindModelByName(modelCollection.Collection, typeName, ref index) : ObjectFinder.FindModelByParent(modelCollection.Collection, typeName, schemaName, ref index);
      if (model != null)
      {
        modelCollection.Position = index;
        return true;
      }
      return false;
    }
  }
}
