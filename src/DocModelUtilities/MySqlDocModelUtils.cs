/*
 * Adjusts the shared documentation model utilities for MySQL, tuning SQL script generation options
 * and choosing a token source from the model's server information when it is present.
 */
namespace DocModelUtilities
{
    using Devart.SytaTor;
    using Devart.SytaTor.Documenter;
    using Devart.SytaTor.LanguageService;
    using Devart.Shell;

    internal class MySqlDocModelUtils : DocModelUtils
    {
        // Methods
        public MySqlDocModelUtils(IIocContainer container) : base(container)
        {
        }

        public override void TuneDocModelSqlScriptOption(ISchemaComparisonOptions options)
        {
            // The base defaults are applied first so that the three MySQL values set below
            // overwrite them rather than being overwritten.
            base.TuneDocModelSqlScriptOption(options);
            options.SetValue("UsePrecedesTrigger", true);
            options.SetValue("IgnoreDefiner", false);
            options.SetValue("IgnoreTableDMLTriggers", true);
        }

        public override ITokenSourceProvider GetTokenSourceProvider(IDocModel model)
        {
            // The property may be missing; a null result falls through to the base implementation
            // instead of asking the language service.
            IServerInformation serverInformation = model.GetPropertyValue<IServerInformation>("ServerInformation");

            if (serverInformation != null)
            {
                return ServiceManager.GetService<ILanguageService>().Resolve<ITokenSourceProvider>(serverInformation);
            }

            return base.GetTokenSourceProvider(model);
        }
    }
}
