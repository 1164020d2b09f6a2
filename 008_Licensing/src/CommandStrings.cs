// Own code (missing from the first commit): d9GdpAcbjsuEQ7PuOpl.CommandStrings, the hidden strings
// looked up by number that SplashViewModel, LicensingModels.ProductLicense, FeatureRegistry and
// RestoreDocumentsGroup use. They are not decoded here: each lookup gives a placeholder key made of the
// number ("#" + id), which keeps distinct ids distinct and carries no real text.
using System.Globalization;

namespace d9GdpAcbjsuEQ7PuOpl
{
	internal static class CommandStrings
	{
		internal static string GetString(int id)
		{
			return "#" + id.ToString(CultureInfo.InvariantCulture);
		}
	}
}
