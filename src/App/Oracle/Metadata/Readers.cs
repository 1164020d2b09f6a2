/*
 * ModelReaderBase stores the object type and attaches each model to the owner that FindModel
 * returns. CollectionReaderBase implements FindModel over the collection of that type, which it
 * fetches into its lookup state in BeforeFetch, so BeforeFetch must run before any lookup.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;

namespace App.Oracle.Metadata
{
	internal abstract class ModelReaderBase : MetadataReaderBase
	{
		protected readonly DbObjectType objectType;

		protected ModelReaderBase(DbObjectType type, string readerName) : base(readerName)
		{
			this.objectType = type;
		}

		/// <summary>
		/// When no owner is found, the model is neither parented nor passed to SetTarget, and the
		/// row is dropped. Otherwise it shares the owner's root and has the owner as parent.
		/// </summary>
		protected void AttachModel(Devart.SytaTor.IDbObjectModel model, string tableName)
		{
			Devart.SytaTor.IDbObjectModel target = FindModel(tableName);
			if (target != null)
			{
				model.RootUID = target.RootUID;
				model.ParentUID = target.UID;
				model.Parent = GetParent(tableName, target.Type, null);
				SetTarget(model, objectType);
			}
		}

		protected abstract Devart.SytaTor.IDbObjectModel FindModel(string tableName);

		/// <summary>
		/// Pairs a collection with a position; the position goes by ref to the lookup helper, so
		/// whatever it stores survives between rows.
		/// </summary>
		protected struct LookupState
		{
			public LookupState(Devart.SytaTor.Repository.IDescribeModelCollection collection, int index = 0)
			{
				this.collection = collection;
				this.currentIndex = index;
			}
			
			public Devart.SytaTor.Repository.IDescribeModelCollection collection;
			public int currentIndex;
		}
	}

	internal abstract class CollectionReaderBase : ModelReaderBase
	{
		protected CollectionReaderBase(DbObjectType type, string readerName) : base(type, readerName)
		{
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			// Each fetch starts again at position 0.
			lookup = new ModelReaderBase.LookupState(Context.GetCollection(this, this.objectType), 0);
		}

		protected override Devart.SytaTor.IDbObjectModel FindModel(string tableName)
		{
			return ModelLookupHelper.FindModel(lookup.collection, tableName, ref lookup.currentIndex);
		}

		protected Devart.SytaTor.IDbObjectModel FindModelByName(string indexName, string tableName)
		{
			return ModelLookupHelper.FindChildModel(lookup.collection, tableName, indexName, ref lookup.currentIndex);
		}

		protected static string StripParentheses(string value)
		{
			string result = string.Empty;
			// Keeps the pieces at even indexes, which lie outside brackets when pairs are not
			// nested; "NUMBER(10)" splits into "NUMBER", "10", "" and returns "NUMBER".
			string[] parts = value.Split(new char[]
			{
				'(',
				')'
			});

			for (int i = 0; i < parts.Length; i += 2)
			{
				result += parts[i];
			}

			return result;
		}

		protected ModelReaderBase.LookupState lookup;
	}
}
