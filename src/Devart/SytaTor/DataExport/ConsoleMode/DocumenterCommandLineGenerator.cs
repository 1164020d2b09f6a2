/*
 * Builds the command line for the documenter's console mode. AppendAttributeText maps each
 * documenter attribute name to its value in DocumenterCommandLineParameters and passes any other
 * name to the base generator. GetFileAttributeValue supplies the paths for the two names that are
 * routed to AppendFileAttributeText.
 */
namespace Devart.SytaTor.DataExport.ConsoleMode
{
    using System.Text;

    using Devart.SytaTor.ConsoleMode;
    using Devart.Shell;
    using Devart.SytaTor.Documenter.ConsoleMode;

    public class DocumenterCommandLineGenerator : ConnectableCommandLineGenerator
    {
        /// <summary>
        /// Breadcrumbs is a bool, and it is written as one of these two letters, not as True or
        /// False.
        /// </summary>
        protected const string YesConst = "Y";
        protected const string NoConst = "N";

        /// <summary>
        /// The constructor accepts only DocumenterCommandLineParameters, and both overrides rely on
        /// this when they cast Parameters to that type.
        /// </summary>
        public DocumenterCommandLineGenerator(IIocContainer container, DocumenterCommandLineParameters parameters)
            : base(container, parameters)
        {
        }

		protected override void AppendAttributeText(System.Text.StringBuilder sb, string attributeName)
		{
			var parameters = (DocumenterCommandLineParameters)Parameters;
			switch (attributeName)
			{
				case "document":
					// "document" is appended with a null value, so it goes out without one from
					// the parameters.
					AppendFormatedAttributeText(sb, attributeName, null);
					break;
				case "projfile":
					AppendFileAttributeText(sb, attributeName);
					break;
				case "database":
					AppendFormatedAttributeText(sb, attributeName, parameters.Databases);
					break;
				case "documentformat":
					AppendFormatedAttributeText(sb, attributeName, parameters.DocumentFormat.ToString());
					break;
				case "created":
					AppendFormatedAttributeText(sb, attributeName, parameters.Created, true);
					break;
				case "author":
					AppendFormatedAttributeText(sb, attributeName, parameters.Author, true);
					break;
				case "copyright":
					AppendFormatedAttributeText(sb, attributeName, parameters.Copyright, true);
					break;
				case "doclogo":
					AppendFileAttributeText(sb, attributeName);
					break;
				case "doctitle":
					AppendFormatedAttributeText(sb, attributeName, parameters.DocTitle, true);
					break;
				case "docdescription":
					AppendFormatedAttributeText(sb, attributeName, parameters.DocDescription, true);
					break;
				case "breadcrumbs":
					AppendFormatedAttributeText(sb, attributeName, parameters.Breadcrumbs ? DocumenterCommandLineGenerator.YesConst : DocumenterCommandLineGenerator.NoConst);
					break;
				default:
					// Names not matched above fall through to the base generator, which handles
					// the attributes shared with the other connectable commands.
					base.AppendAttributeText(sb, attributeName);
					break;
			}
		}

		protected override string GetFileAttributeValue(string optionName)
		{
			var parameters = (DocumenterCommandLineParameters)Parameters;
			switch (optionName)
			{
				case "doclogo":
					return parameters.DocLogo;
				case "projfile":
					return parameters.ProjFile;
			}

			// Names other than the two file options here are resolved by the base class.
			return base.GetFileAttributeValue(optionName);
		}
	}
}
