using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// The include and exclude choices that the documentation model is filtered by.
	/// </summary>
	public interface IIncludedSection
	{
		void Add(string uid, bool included);

		bool TryGetValue(string uid, out bool included);
	}

	/// <summary>
	/// Lookups over the documentation model and the application of the include choices.
	/// </summary>
	public static class DocModelExtensions
	{
		/// <summary>
		/// The value of a property; the default when the property is absent or there is no model
		/// (the server of the page above the servers).
		/// </summary>
		public static T GetPropertyValue<T>(this IDocModel model, string name)
		{
			IProperty property = model?.GetProperty(name);
			return property != null && property.Value is T ? (T)property.Value : default(T);
		}

		public static T GetMemberValue<T>(this IDocModel model, string name)
		{
			IProperty member = model.GetMember(name);
			return member != null && member.Value is T ? (T)member.Value : default(T);
		}

		public static bool HasMember(this IDocModel model, string name)
		{
			return model.GetMember(name) != null;
		}

		/// <summary>
		/// The model itself or the nearest owner of the given object type, or null.
		/// </summary>
		public static IDocModel GetOwnerOfType(this IDocModel model, string objectType)
		{
			for (IDocModel current = model; current != null; current = current.Owner)
			{
				if (current.ObjectType == objectType)
				{
					return current;
				}
			}
			return null;
		}

		public static IDocModel GetServer(this IDocModel model)
		{
			return model.GetOwnerOfType("Server");
		}

		public static bool HasObjects(this IDocModelCollection collection)
		{
			return collection.GetIncludedObjects().Any();
		}

		public static IEnumerable<IDocModel> GetIncludedObjects(this IDocModelCollection collection)
		{
			return collection.Objects.Where(IsIncluded);
		}

		/// <summary>
		/// The included member collections that hold included objects, directly or in their own
		/// collections.
		/// </summary>
		public static IEnumerable<IDocModelCollection> GetIncludedCollections(this IDocModel model)
		{
			return model.Members.Select(m => m.Value).OfType<IDocModelCollection>()
				.Where(c => IsIncluded(c) && (c.HasObjects() || c.GetIncludedCollections().Any()));
		}

		/// <summary>
		/// Sets the Included flag of the model and of every model below it from the selection; a
		/// model the selection does not name is included.
		/// </summary>
		public static void ApplyObjectsIncluded(this IDocModel model, IIncludedSection section)
		{
			var includable = model as IIncludable;
			if (includable != null)
			{
				bool included;
				includable.Included = !section.TryGetValue(UidHelper.CreateUid(model), out included) || included;
			}
			foreach (IDocModel child in Children(model))
			{
				child.ApplyObjectsIncluded(section);
			}
		}

		/// <summary>
		/// Sets the Included flag of the server's databases from the selection; a database the
		/// selection does not name is left out until the user includes it.
		/// </summary>
		public static void ApplyDatabaseObjectsIncluded(this IDocModel server, IIncludedSection section)
		{
			foreach (IDocModel database in Children(server).SelectMany(c => c is IDocModelCollection ? Children(c) : new[] { c }))
			{
				var includable = database as IIncludable;
				if (includable != null && database.ObjectType == "Database")
				{
					bool included;
					includable.Included = section.TryGetValue(UidHelper.CreateUid(database), out included) && included;
				}
			}
		}

		/// <summary>
		/// Sets the Included flag of the model's includable properties and sections, and of those of
		/// every model below it, from the selection entries "uid.Properties[name]" of the model or of
		/// the collection that holds it.
		/// </summary>
		public static void ApplyPropertiesIncluded(this IDocModel owner, IDocModel model, IIncludedSection section)
		{
			string uid = UidHelper.CreateUid(model);
			bool included;
			var properties = model.Properties as IIncludable;
			if (properties != null && section.TryGetValue(uid + ".Properties[Properties]", out included))
			{
				properties.Included = included;
			}
			string collectionUid = model.Owner is IDocModelCollection ? UidHelper.CreateUid(model.Owner) : null;
			foreach (IIncludable property in model.Properties.Concat(model.Members).OfType<IIncludable>())
			{
				string key = ".Properties[" + ((IProperty)property).Name + "]";
				if (section.TryGetValue(uid + key, out included) || (collectionUid != null && section.TryGetValue(collectionUid + key, out included)))
				{
					property.Included = included;
				}
			}
			foreach (IDocModel child in Children(model))
			{
				model.ApplyPropertiesIncluded(child, section);
			}
		}

		private static bool IsIncluded(IDocModel model)
		{
			var includable = model as IIncludable;
			return includable == null || includable.Included;
		}

		/// <summary>
		/// The models held by the model's members: a member collection itself, or each model of a
		/// member list.
		/// </summary>
		private static IEnumerable<IDocModel> Children(IDocModel model)
		{
			var collection = model as IDocModelCollection;
			if (collection != null)
			{
				foreach (IDocModel item in collection.Objects)
				{
					yield return item;
				}
			}
			foreach (IProperty member in model.Members)
			{
				var child = member.Value as IDocModel;
				if (child != null)
				{
					yield return child;
				}
			}
		}
	}
}
