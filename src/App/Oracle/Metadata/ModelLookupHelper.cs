using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.Repository;

namespace App.Oracle.Metadata
{
	/// <summary>
	/// The root base of the Oracle readers. Its work is done by the written-out reader base
	/// ServerReaders.ServerReaderBase (which the MySQL readers' ObjectFinder also derives from); this class gives
	/// that work the alternative names the Oracle readers call: aliases of GetLocation,
	/// GetServerInfo, CreateLocalReference, AddModel and AddReference; the three-argument FindModel =
	/// FindModelByName; FindChildModel and the four-argument FindModel = FindModelByParent; GetValue,
	/// GetValueOrDefault and GetField = ReadValue.
	/// </summary>
	internal abstract class ModelLookupHelper : ServerReaders.ServerReaderBase
	{
		protected ModelLookupHelper(string name)
			: base(name)
		{
		}

		/// <summary>
		/// The schema kinds of a connection (Devart.SytaTor.SchemaType), under the name the readers
		/// use. Readers that also import System.Data (which has its own SchemaType) find this one
		/// first, as a member of their base class.
		/// </summary>
		protected static class SchemaType
		{
			public const Devart.SytaTor.SchemaType None = Devart.SytaTor.SchemaType.None;

			public const Devart.SytaTor.SchemaType Current = Devart.SytaTor.SchemaType.Current;

			public const Devart.SytaTor.SchemaType System = Devart.SytaTor.SchemaType.System;
		}

		#region Location of the models (the server the repository reads)

		protected ILocation GetModelContext()
		{
			return GetLocation();
		}

		protected ILocation GetConstraintReferenceCreator()
		{
			return GetLocation();
		}

		protected ILocation GetExecutionState()
		{
			return GetLocation();
		}

		protected ILocation GetCurrentLocation()
		{
			return GetLocation();
		}

		#endregion

		#region Server information

		protected IServerInformation GetConnection()
		{
			return GetServerInfo();
		}

		protected IServerInformation GetCurrentProvider()
		{
			return GetServerInfo();
		}

		#endregion

		#region References

		protected IDbObjectReference MakeReference(string name, DbObjectType type, string description = null)
		{
			return CreateLocalReference(name, type, description);
		}

		protected IDbObjectReference GetParent(string name, DbObjectType type, string description = null)
		{
			return CreateLocalReference(name, type, description);
		}

		protected IDbObjectReference GetServerObject(string name, DbObjectType type, string description = null)
		{
			return CreateLocalReference(name, type, description);
		}

		protected IDbObjectReference RegisterReferenceHelper(string name, DbObjectType type, string description = null)
		{
			return CreateLocalReference(name, type, description);
		}

		protected IDbObjectReference GetParentReference(string name, DbObjectType type, string description = null)
		{
			return CreateLocalReference(name, type, description);
		}

		protected IDbObjectReference GetReference(string name, DbObjectType type, string description = null)
		{
			return CreateLocalReference(name, type, description);
		}

		protected IDbObjectReference CreateReference(string name, DbObjectType type, string description = null)
		{
			return CreateLocalReference(name, type, description);
		}

		protected IDbObjectReference AppendConstraintColumn(IDbObjectModel source, string name, DbObjectType type, string description)
		{
			return AddReference(source, name, type, description);
		}

		protected IDbObjectReference AddTargetReference(IDbObjectModel source, string name, DbObjectType type, string description)
		{
			return AddReference(source, name, type, description);
		}

		protected IDbObjectReference AddTargetColumn(IDbObjectModel source, string name, DbObjectType type, string description)
		{
			return AddReference(source, name, type, description);
		}

		protected IDbObjectReference AddConnectionToObjectModel(IDbObjectModel source, string name, DbObjectType type, string description)
		{
			return AddReference(source, name, type, description);
		}

		protected IDbObjectReference CreateChildReference(IDbObjectModel source, string name, DbObjectType type, string description)
		{
			return AddReference(source, name, type, description);
		}

		#endregion

		#region Handing models to the repository

		protected void RegisterModel(IDbObjectModel model, DbObjectType extraType = null)
		{
			AddModel(model, extraType);
		}

		protected void SetTarget(IDbObjectModel model, DbObjectType extraType = null)
		{
			AddModel(model, extraType);
		}

		protected void AddModelToContext(IDbObjectModel model, DbObjectType extraType = null)
		{
			AddModel(model, extraType);
		}

		protected void AddItem(IDbObjectModel model, DbObjectType extraType = null)
		{
			AddModel(model, extraType);
		}

		#endregion

		#region Finding models read by earlier readers, reading values

		/// <summary>
		/// The first model named name at or after position (which is moved to it).
		/// </summary>
		internal static IDbObjectModel FindModel(IDescribeModelCollection models, string name, ref int position)
		{
			return FindModelByName(models, name, ref position);
		}

		/// <summary>
		/// The first model named name whose parent is named parentName, at or after position.
		/// </summary>
		internal static IDbObjectModel FindModel(IDescribeModelCollection models, string parentName, string name, ref int position)
		{
			return FindModelByParent(models, parentName, name, ref position);
		}

		internal static IDbObjectModel FindChildModel(IDescribeModelCollection models, string parentName, string name, ref int position)
		{
			return FindModelByParent(models, parentName, name, ref position);
		}

		internal static T GetValue<T>(IDataReader reader, string column, T defaultValue)
		{
			return ReadValue(reader, column, defaultValue);
		}

		internal static T GetValueOrDefault<T>(IDataReader reader, string column, T defaultValue)
		{
			return ReadValue(reader, column, defaultValue);
		}

		internal static T GetField<T>(IDataReader reader, string column, T defaultValue)
		{
			return ReadValue(reader, column, defaultValue);
		}

		#endregion
	}

	/// <summary>
	/// The base MetadataReaderBase names; the same reader root.
	/// </summary>
	internal abstract class ModelLookupBase : ModelLookupHelper
	{
		protected ModelLookupBase(string name)
			: base(name)
		{
		}
	}

	internal static class DataReaderColumnExtensions
	{
		/// <summary>
		/// True when the row has a column of that name (any case).
		/// </summary>
		public static bool HasColumn(this IDataReader reader, string name)
		{
			for (int i = 0; i < reader.FieldCount; i++)
			{
				if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
