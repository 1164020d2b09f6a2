/*
 * Collects, into a new list, the selection keys that begin with the given prefix, using
 * culture-sensitive string.StartsWith.
 */
using System.Collections.Generic;

namespace Documenter.Html
{
	internal static class IncludeMapExtensions
	{
		public static IEnumerable<string> KeysStartingWith(this IncludeSelection includedSection, string parentKey)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, bool> item in includedSection)
			{
				if (item.Key.StartsWith(parentKey))
					keys.Add(item.Key);
			}
			return keys;
		}
	}
}
