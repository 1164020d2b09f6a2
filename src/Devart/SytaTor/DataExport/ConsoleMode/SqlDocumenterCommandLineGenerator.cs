namespace Devart.SytaTor.DataExport.ConsoleMode
{
    using System.Text;

    using Devart.Shell;
    using Devart.SytaTor.Documenter.ConsoleMode;

    /// <summary>
    /// Builds the command line of an unattended SQL Server documenter run: the documenter's options
    /// and the permissions switch.
    /// </summary>
    public class SqlDocumenterCommandLineGenerator : DocumenterCommandLineGenerator
    {
        public SqlDocumenterCommandLineGenerator(IIocContainer container, SqlDocumenterCommandLineParameters parameters)
            : base(container, parameters)
        {
        }

		protected override void AppendAttributeText(StringBuilder sb, string attributeName)
		{
			if (attributeName == "permissions")
			{
				// Written as "Y" or "N", like breadcrumbs; the provider reads both back.
				AppendFormatedAttributeText(sb, attributeName, ((SqlDocumenterCommandLineParameters)Parameters).Permissions ? YesConst : NoConst);
				return;
			}

			base.AppendAttributeText(sb, attributeName);
		}
	}
}
