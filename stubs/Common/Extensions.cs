// Stand-in for the maker's collection and object helpers (Devart.Shell extension methods).
using System;
using System.Collections.Generic;

namespace Devart.Shell
{
	public static class CollectionExtensions
	{
		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			foreach (T item in items)
			{
				collection.Add(item);
			}
		}

		/// <summary>
		/// Disposes the object when it is disposable.
		/// </summary>
		public static void TryDispose(this object value)
		{
			(value as IDisposable)?.Dispose();
		}
	}
}
