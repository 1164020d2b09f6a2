// Own code (missing from the first commit): the product's feature registration under the name
// StudioPackage.InitializeFeatures calls it by (FeatureRegistry.Instance.glfOysYWHZ(container)).
// It is the registration FeatureRegistration.FeatureRegistry.RegisterFeatures holds (the edition's
// list, whose names are hidden lookups and stay hidden), joined with the features that this
// program's own parts name in plain text and cannot work without:
//  - "Provider": the MySQL provider module (Devart.SytaTor.MySql.Studio.MySqlDocumenterProviderModule);
//  - "Documenter": the documenter modules and document factories of MySQL (003) and Oracle (004);
//  - "DocumenterCmd": the documenter's command-line provider (/document, 003);
//  - "GenerateDDL", "GenerateScriptAs", "SchemaTools": the options of Oracle scripts (006): the options
//    page "PageDdlOptions" and the generate-script-as, project and schema-export option groups.
// MainShell.InitializeFeatures calls it after the Studio's own features.
using Devart.Shell;

namespace StudioIntegration
{
	internal sealed class FeatureRegistry
	{
		internal static readonly FeatureRegistry Instance = new FeatureRegistry();

		private FeatureRegistry()
		{
		}

		internal void glfOysYWHZ(IFeaturesContainer container)
		{
			FeatureRegistration.FeatureRegistry.RegisterFeatures(container);
			container.AddFeature("Provider");
			container.AddFeature("Documenter");
			container.AddFeature("DocumenterCmd");
			container.AddFeature("GenerateDDL");
			container.AddFeature("GenerateScriptAs");
			container.AddFeature("SchemaTools");
		}
	}
}
