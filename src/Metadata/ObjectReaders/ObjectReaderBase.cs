/*
 * Shared base that attaches each newly read model to a parent that was already read, found by
 * name. The lookup itself is left to subclasses.
 */
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using System;
using System.Runtime.CompilerServices;
using Metadata.Readers;

namespace Metadata.ObjectReaders
{
  internal abstract class ObjectReaderBase : ReaderBase
  {
    /// <summary>
    /// Type handed to AddModel for every linked model; the single-collection readers also open
    /// their parent collection with it.
    /// </summary>
    protected readonly DbObjectType objectType;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected ObjectReaderBase(DbObjectType parentType, string namespaceName)
      : base(namespaceName)
    {
      objectType = parentType;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void LinkToParent(IDbObjectModel subType, string typeName)
    {
      IDbObjectModel supertype = FindParentModel(typeName);
      // A model whose parent is not found is dropped without being added.
      if (supertype == null)
        return;
      subType.RootUID = supertype.RootUID;
      subType.ParentUID = supertype.UID;
      subType.Parent = CreateReference(typeName, supertype.Type, null);
      AddModel(subType, objectType);
    }

    protected abstract IDbObjectModel FindParentModel(string typeName);

    /// <summary>
    /// Parent collection plus the position the finders search from. Because it is a struct, it is
    /// copied on assignment and whenever it is passed by value.
    /// </summary>
    protected struct CollectionCursor
    {
      public int Position;
      public IDescribeModelCollection Collection;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public CollectionCursor(IDescribeModelCollection modelCollection, int index = 0)
      {
        Collection = modelCollection;
        Position = index;
      }
    }
  }
}
