using System;
using Devart.SytaTor;

namespace Devart.SytaTor.Documenter.Converters
{
	/// <summary>
	/// Turns the objects of a dependency analysis into the identifiers of the documentation pages
	/// (object type name and name within the described database).
	/// </summary>
	public static class DocModelIdentifierConverter
	{
		/// <summary>
		/// The kind as a page's object type ("Table") and the full name without the database prefix
		/// ("shop." is dropped from "shop.orders", in any case); an object of another database keeps
		/// its full name.
		/// </summary>
		public static DocModelIdentifier FromDbObject(IDbObject dbObject, string databasePrefix)
		{
			string fullName = dbObject.FullName ?? string.Empty;
			string name = !string.IsNullOrEmpty(databasePrefix) && fullName.StartsWith(databasePrefix, StringComparison.OrdinalIgnoreCase) ? fullName.Substring(databasePrefix.Length) : fullName;
			return new DocModelIdentifier { ObjectType = dbObject.ObjectType, Name = name };
		}
	}
}
