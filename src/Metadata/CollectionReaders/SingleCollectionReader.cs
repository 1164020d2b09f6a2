/*
 * Base for readers whose objects all hang off one collection of already-read parent models, chosen
 * by the type given to the constructor. BeforeFetch must run before any lookup, because it opens
 * the cursor over that collection at position 0. Both lookups pass the cursor's Position by
 * reference, so wherever the finder leaves it stays in the field for the next row.
 */
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using System.Runtime.CompilerServices;
using MySqlServerReaders;
using Metadata.ObjectReaders;

namespace Metadata.CollectionReaders
{
  internal abstract class SingleCollectionReader : ObjectReaderBase
  {
    protected ObjectReaderBase.CollectionCursor collectionCursor;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected SingleCollectionReader(DbObjectType parentType, string namespaceName)
      : base(parentType, namespaceName)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void BeforeFetch()
    {
      base.BeforeFetch();
      collectionCursor = new ObjectReaderBase.CollectionCursor(Context.GetCollection(this, objectType), 0);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IDbObjectModel FindParentModel(string typeName)
    {
      return ObjectFinder.FindModelByName(collectionCursor.Collection, typeName, ref collectionCursor.Position);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected IDbObjectModel FindNamedModel(string tableName, string schemaName)
    {
      if (collectionCursor.Collection == null)
        return null;
      else
        return ObjectFinder.FindModelByParent(collectionCursor.Collection, schemaName, tableName, ref collectionCursor.Position);
    }
  }
}
