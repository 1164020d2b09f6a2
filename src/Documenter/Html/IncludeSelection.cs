using System.Collections;
using System.Collections.Generic;
using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
	/// <summary>
	/// The user's include and exclude choices, by model or property uid. Adding a uid again
	/// replaces its earlier choice.
	/// </summary>
	internal class IncludeSelection : IIncludedSection, IEnumerable<KeyValuePair<string, bool>>
	{
		private readonly Dictionary<string, bool> items = new Dictionary<string, bool>();

		public void Add(string uid, bool included)
		{
			items[uid] = included;
		}

		public bool Remove(string uid)
		{
			return items.Remove(uid);
		}

		public void Clear()
		{
			items.Clear();
		}

		public bool TryGetValue(string uid, out bool included)
		{
			return items.TryGetValue(uid, out included);
		}

		public IEnumerator<KeyValuePair<string, bool>> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
