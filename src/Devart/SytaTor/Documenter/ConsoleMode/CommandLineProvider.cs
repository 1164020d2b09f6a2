/*
 * Parses the documenter's console options into private fields, then runs one generation through
 * ConsoleDocumenter. ReadOption fills the fields one option at a time. BeforeDoWork and
 * CheckForRequiredOptions demand a connection string or a project file. DoWorkInternal loads the
 * project and/or connects, picks target databases, copies the stored options onto the model with
 * InitializeOptions, and generates the document, mapping failures to exit codes. ConsoleDocumenter
 * calls back into ReportError and CreateProgress for error and progress output.
 */
using Devart.SytaTor;
using Devart.SytaTor.Db;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.Documenter.Core;
using Devart.SytaTor.Resources;
using Devart.Shell;
using Devart.Shell.Common;
using Documenter.Html;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Devart.SytaTor.Documenter.ConsoleMode
{
	public abstract class CommandLineProvider : ConnectableCommandLineProvider
	{
		/// <summary>
		/// Raw option values kept between ReadOption and DoWorkInternal; a null string means the
		/// option was not given, while documentFormat and breadcrumbs hold their defaults instead.
		/// </summary>
		private string projectFile;
		private string databaseNames;
		private FileFormat documentFormat;
		private string author;
		private string copyright;
		private string created;
		private string docLogo;
		private string docTitle;
		private string docDescription;
		private string outputFile;
		private bool breadcrumbs;
		
		public CommandLineProvider(Guid provider) : base(provider)
		{
			// Html is the format used when no documentformat option is given.
			documentFormat = FileFormat.Html;
		}

		/// <summary>
		/// Overridable progress title, shown with each database name appended while that database
		/// is described.
		/// </summary>
		public virtual string DatabaseLoading
		{
			get
			{
				return DocumenterSR.DatabaseCommandLineProgressTitle;
			}
		}

		public virtual string DatabaseDescription
		{
			get
			{
				return DocumenterSR.DatabaseCommandLineParameterDescription;
			}
		}
		
		public override IDictionary<string, string> GetArgumentsDescription()
		{
			return new Dictionary<string, string>
			{
				{
					"document",
					DocumenterSR.DocumenterArgumentCommandLineParameterDescription
				}
			};
		}

		public override IDictionary<string, string> GetOptionsDescription(string argument, CommandLineOutputFormatType formatType)
		{
			// The base provider's option descriptions are extended, not replaced, so its
			// connection options stay listed alongside these.
			IDictionary<string, string> descriptions = base.GetOptionsDescription(argument, formatType);
			descriptions.Add("projfile", DocumenterSR.ProjfileCommandLineParameterDescription);
			descriptions.Add("database", DatabaseDescription);
			descriptions.Add("documentformat", DocumenterSR.DocumentFormatCommandLineParameterDescription);
			descriptions.Add("author", DocumenterSR.AuthorCommandLineParameterDescription);
			descriptions.Add("copyright", DocumenterSR.CopyrightCommandLineParameterDescription);
			descriptions.Add("created", DocumenterSR.CreatedCommandLineParameterDescription);
			descriptions.Add("doclogo", DocumenterSR.DocLogoCommandLineParameterDescription);
			descriptions.Add("doctitle", DocumenterSR.DocTitleCommandLineParameterDescription);
			descriptions.Add("docdescription", DocumenterSR.DocDescriptionCommandLineParameterDescription);
			descriptions.Add("breadcrumbs", DocumenterSR.BreadcrumbsCommandLineParameterDescription);
			descriptions.Add("outputfile", DocumenterSR.OutpuFileCommandLineParameterDescription);
			return descriptions;
		}

		public override void ReadOption(string argument, ICommandLineOption option)
		{
			// Names are matched in lower case, so Author and AUTHOR both reach the author case;
			// base validation runs first, before any field changes.
			string optionName = option.Name.ToLowerInvariant();
			base.ValidateOption(argument, optionName);
			switch (optionName)
			{
			case "outputfile":
				outputFile = option.Value;
				break;
			case "created":
				created = option.Value;
				break;
			case "documentformat":
			{
				// Format names compare case-insensitively against the enum names: PDF becomes pdf
				// and equals FileFormat.Pdf lowercased. Any value other than pdf, html or markdown
				// fails with exit code 15.
				string pdfCandidate = option.Value.ToLower();
				if (string.Compare(pdfCandidate, FileFormat.Pdf.ToString().ToLower()) == 0)
				{
					documentFormat = FileFormat.Pdf;
				}
				else
				{
					string htmlCandidate = option.Value.ToLower();
					if (string.Compare(htmlCandidate, FileFormat.Html.ToString().ToLower()) == 0)
					{
						documentFormat = FileFormat.Html;
					}
					else
					{
						string markdownCandidate = option.Value.ToLower();
						if (string.Compare(markdownCandidate, FileFormat.Markdown.ToString().ToLower()) == 0)
						{
							documentFormat = FileFormat.Markdown;
						}
						else
						{
							throw new CommandLineException(15, string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, option.Name));
						}
					}
				}
				break;
			}
			case "author":
				author = option.Value;
				break;
			case "breadcrumbs":
			{
				// ConvertToBool returns null for text it cannot read as a boolean, which is
				// reported as exit code 15 rather than leaving the default false.
				bool? value = BaseCommandLineProvider.ConvertToBool(option.Value);
				if (value == null)
				{
					throw new CommandLineException(15, string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, option.Name));
				}
				breadcrumbs = value.Value;
				break;
			}
			case "doclogo":
				docLogo = option.Value;
				break;
			case "doctitle":
				docTitle = option.Value;
				break;
			case "database":
				databaseNames = option.Value;
				break;
			case "copyright":
				copyright = option.Value;
				break;
			case "docdescription":
				docDescription = option.Value;
				break;
			case "projfile":
				projectFile = option.Value;
				break;
			// Options not handled here, such as connection options, go to the base provider.
			default:
				base.ReadOption(argument, option);
				break;
			}
		}

		/// <summary>
		/// Traces the full exception but prints only its message; ConsoleDocumenter routes
		/// describer errors here.
		/// </summary>
		internal void ReportError(Exception exception)
		{
			Tracer.WriteException(exception);
			base.Output.WriteError(exception.Message);
		}

		/// <summary>
		/// Builds a console progress whose title is the kind's resource text with the name appended
		/// directly, e.g. the database title followed by a database name; Generate passes no name.
		/// Any other kind throws.
		/// </summary>
		internal ConsoleProgress CreateProgress(ProgressKind kind, string name = null)
		{
			switch (kind)
			{
			case ProgressKind.Generate:
				return new ConsoleProgress(DocumenterSR.GenerateCommandLineProgressTitle + name, base.Output);
			case ProgressKind.Server:
				return new ConsoleProgress(DocumenterSR.ServerCommandLineProgressTitle + name, base.Output);
			case ProgressKind.Database:
				return new ConsoleProgress(DatabaseLoading + name, base.Output);
			}
			throw new Exception("Bad ConsoleProgressTypes value");
		}

		protected override void PrepareConnections()
		{
			// When no connection string is set, base connection preparation is skipped, so
			// connections come only from a loaded project file.
			if (string.IsNullOrEmpty(base.ConnectionString) && !string.IsNullOrEmpty("projfile"))
			{
				return;
			}
			base.PrepareConnections();
		}

		protected override void BeforeDoWork(ICommandLine commandLine)
		{
			base.BeforeDoWork(commandLine);
			// With neither source there is nothing to document, so the run stops with exit code
			// 12.
			if (string.IsNullOrEmpty(projectFile) && string.IsNullOrEmpty(base.ConnectionString))
			{
				throw new CommandLineException(12, string.Format(DocumenterSR.CommandLineCheckOptionsErrorMessageTemplate, "connection", "projfile"));
			}
		}

		protected override int DoWorkInternal(ICommandLine commandLine)
		{
			// Steps run in a fixed order: project, connection, database selection, options,
			// generation; selection needs the model built by the first two.
			ConsoleDocumenter documenter = new ConsoleDocumenter(base.ProviderId, this);
			if (!string.IsNullOrEmpty(projectFile))
			{
				// A missing project file is reported as exit code 105 before any load attempt;
				// load failures keep the exit code LoadProject attached to them.
				if (!File.Exists(projectFile))
				{
					throw new CommandLineException(105, string.Format(ErrorsRes.FileNotExists, projectFile));
				}
				try
				{
					documenter.LoadProject(projectFile);
				}
				catch (CommandLineException ex)
				{
					base.Output.WriteError(ex.Message);
					return ex.ExitCode;
				}
			}
			if (!string.IsNullOrEmpty(base.ConnectionString))
			{
				try
				{
					// Database errors while connecting end the run with exit code 40 and a printed
					// message, not a thrown exception.
					documenter.ConnectToDatabase(base.ConnectionString);
				}
				catch (DbException ex2)
				{
					base.Output.WriteError(ex2.Message);
					return 40;
				}
				// With a connection string and no database option, only the connection's own
				// database is selected.
				if (string.IsNullOrEmpty(databaseNames))
				{
					databaseNames = documenter.GetDatabaseName();
				}
			}
			if (string.IsNullOrEmpty(databaseNames))
			{
				// No names at all keeps the databases already marked included, such as a project's
				// saved selection.
				documenter.SelectDatabases(null);
			}
			else
			{
				// Names are comma-separated and trimmed: "Sales, HR" becomes Sales and HR.
				// ALLDATABASES must be the whole option value, in exactly this case, to select
				// every database regardless of inclusion.
				string[] databases = Array.ConvertAll(databaseNames.Split(new char[]{ ',' }), d => d.Trim());
				if (string.Equals(databaseNames, "ALLDATABASES", StringComparison.Ordinal))
				{
					documenter.SelectAllDatabases();
				}
				else
				{
					documenter.SelectDatabases(databases);
				}
			}
			// An empty selection ends the run with exit code 108 before any options are applied.
			if (documenter.GetTargetDatabases() == null || documenter.GetTargetDatabases().Length == 0)
			{
				throw new CommandLineException(108, ConsoleSR.ErrorCodesNoObject);
			}
			// Options are applied after selection and before generation, so command-line values
			// override those loaded from the project.
			InitializeOptions(documenter.GetGenerationOptions(), documenter.GetCoverPageModel(), documenter.GetTargetDatabases());
			try
			{
				documenter.GenerateDocumentation();
			}
			catch (AggregateException ex3)
			{
				// Task.Wait wraps generation failures in AggregateException; a DocumenterException
				// inside gives exit code 2, anything else is rethrown.
				if (ex3.InnerException is DocumenterException)
				{
					return 2;
				}
				throw;
			}
			return 0;
		}

		/// <summary>
		/// Returns the name of the missing option, "connection", when no connection string, project
		/// connection string or project file is present; null means the requirement is met.
		/// </summary>
		protected override string CheckForRequiredOptions(string argument)
		{
			if (string.IsNullOrEmpty(base.ConnectionString) && string.IsNullOrEmpty(base.ProjectConnectionString) && string.IsNullOrEmpty(projectFile))
			{
				return "connection";
			}
			return null;
		}

		protected virtual void InitializeOptions(Devart.SytaTor.Documenter.Model.GenerationOptions generationOptions, GenerationModel generationModel, DocModel[] targetDatabases)
		{
			// File name, format and breadcrumbs are always assigned, even when their options were
			// absent; the cover-page texts and logo change only for non-empty values, so project
			// values otherwise stay.
			generationOptions.FileName = outputFile;
			generationOptions.FileFormat = documentFormat;
			if (!string.IsNullOrEmpty(author))
			{
				generationModel.Author = author;
			}
			if (!string.IsNullOrEmpty(docTitle))
			{
				generationModel.Title = docTitle;
			}
			if (!string.IsNullOrEmpty(docDescription))
			{
				generationModel.Description = docDescription;
			}
			if (!string.IsNullOrEmpty(copyright))
			{
				generationModel.Copyright = copyright;
			}
			if (!string.IsNullOrEmpty(created))
			{
				generationModel.CreatedDateFormat = created;
			}
			if (!string.IsNullOrEmpty(docLogo))
			{
				generationModel.TitleImage = docLogo;
			}
			generationModel.EnableBreadcrumbs = breadcrumbs;
		}

		/// <summary>
		/// Sets Included on the member named memberName at this level, then recurses into every
		/// item of a collection and every member whose value is a DocModel, so the whole subtree
		/// gets the same flag.
		/// </summary>
		protected void SetIncludableRecurcive(DocModel docModel, string memberName, bool include)
		{
			IProperty property = docModel.GetMember(memberName);
			if (property != null)
			{
				((IIncludable)property).Included = include;
			}
			DocModelCollection docModelCollection = docModel as DocModelCollection;
			if (docModelCollection != null)
			{
				foreach (IDocModel docModel2 in docModelCollection)
				{
					SetIncludableRecurcive((DocModel)docModel2, memberName, include);
				}
			}
			foreach (IProperty property2 in docModel.Members)
			{
				DocModel docModel3 = property2.Value as DocModel;
				if (docModel3 != null)
				{
					SetIncludableRecurcive(docModel3, memberName, include);
				}
			}
		}
	}
}
