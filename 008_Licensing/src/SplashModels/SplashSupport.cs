// Own code (missing from the first commit): the two helpers SplashViewModel.Initialize calls.
// - cfjtn0wByyD661p0vuC.LogoXaml: the product logo as XAML, a hidden resource of the program that the
//   first commit does not have. It is not made up here: the logo is an empty canvas.
// - IsGRpNTaL5uF1e7wmU.EditionColorMap: the colour of an edition, which is App.Branding.ProductBranding's
//   edition colour (Pro, Std, Ent and the others).
using System.Drawing;

namespace cfjtn0wByyD661p0vuC
{
	internal static class LogoXaml
	{
		internal const string EmptyLogo = "<Canvas xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" />";

		internal static string GetXaml()
		{
			return EmptyLogo;
		}
	}
}

namespace IsGRpNTaL5uF1e7wmU
{
	internal static class EditionColorMap
	{
		internal static Color GetColor(string edition)
		{
			return App.Branding.ProductBranding.GetColorForEdition(edition);
		}
	}
}
