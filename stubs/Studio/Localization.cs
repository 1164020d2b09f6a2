// Stand-in for the maker's Studio shell localization (Devart.Shell.Common: Localization.ResourceStrings),
// which ExpirationNotifier asks for texts by resource name. The names it passes are hidden lookups
// (StringTable.Lookup), so nothing here resolves them to a text: a name that is a string property of
// one of the shell's resource classes gives that text; any other name is returned as it is.
using System;

namespace Devart.Shell.Common
{
	public static class Localization
	{
		public static class ResourceStrings
		{
			private static readonly Type[] Resources = { typeof(ShellSR), typeof(ErrorsRes), typeof(GlossaryRes), typeof(StringsRes) };

			public static string GetString(string name)
			{
				if (string.IsNullOrEmpty(name))
				{
					return name;
				}
				foreach (Type resource in Resources)
				{
					string text = Devart.Shell.Resources.ResourceStrings.GetString(resource, name);
					if (text != null)
					{
						return text;
					}
				}
				return name;
			}
		}
	}
}
