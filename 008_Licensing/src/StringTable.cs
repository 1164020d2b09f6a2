// Own code (missing from the first commit): the program's table of hidden strings looked up by number
// (StringTable.Lookup, used by ProductSettings, ExpirationNotifier, LicenseManager, ProductEntry and
// others). The strings are not decoded here: each lookup gives a placeholder key made of the number
// ("#" + id), which keeps distinct ids distinct and carries no real text.
using System.Globalization;

internal static class StringTable
{
	internal static class Lookup
	{
		internal static string Get(int id)
		{
			return "#" + id.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The same lookup under its other name (ProductEntry, StudioPackage, SkinBackgroundProvider).
		/// </summary>
		internal static string aJmUkwYbrL(int id)
		{
			return Get(id);
		}
	}
}
