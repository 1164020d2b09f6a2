// Stand-in for the maker's shared resource-string classes (Devart.SytaTor ConsoleSR, DbStringsRes,
// DbErrorsRes, UISR, ControlsSR, UtilsSR) and help keywords (DbHelpKeywords), with plain English
// texts for the names the program's files use. ErrorsRes and GlossaryRes are in stubs/Shell.
namespace Devart.SytaTor
{
	/// <summary>
	/// Texts of the command-line host.
	/// </summary>
	public static class ConsoleSR
	{
		public static string CommandLineProvider_DocumenterOperationDescription
		{
			get { return "Generates documentation of databases (HTML, PDF or Markdown)."; }
		}

		/// <summary>
		/// Exit code 108: nothing to work on.
		/// </summary>
		public static string ErrorCodesNoObject
		{
			get { return "No object to process was found: none of the given databases exists on the server."; }
		}
	}

	/// <summary>
	/// Texts about connections and database objects.
	/// </summary>
	public static partial class DbStringsRes
	{
		public static string ChooseExistingConnectionButton
		{
			get { return "Choose Existing"; }
		}

		public static string ConnectionNotFound
		{
			get { return "Connection not found"; }
		}

		/// <summary>
		/// {0} the document, {1} the connection string, {2} extra text (may be empty).
		/// </summary>
		public static string ConnectionNotFoundText
		{
			get { return "The document '{0}' uses a connection that was not found:\n{1}\n{2}\nCreate a new connection or choose an existing one?"; }
		}

		public static string CreateNewConnectionButton
		{
			get { return "Create New"; }
		}

		/// <summary>
		/// {0} the number of rows.
		/// </summary>
		public static string DataOption_InsertCommit
		{
			get { return "Commit after every {0} rows"; }
		}

		public static string DataOption_InsertCommitAfter
		{
			get { return "Commit after rows"; }
		}

		public static string ReturnParamName
		{
			get { return "RETURN"; }
		}
	}

	/// <summary>
	/// Error texts about documents and database objects.
	/// </summary>
	public static class DbErrorsRes
	{
		/// <summary>
		/// {0} the product title.
		/// </summary>
		public static string DocumentUnknownProvider
		{
			get { return "The document was created for another database provider and cannot be opened in {0}."; }
		}

		public static string InvalidQueryText
		{
			get { return "The query text is not valid."; }
		}

		public static string UnableToExtractColumns
		{
			get { return "Unable to extract the columns."; }
		}
	}

	/// <summary>
	/// Texts of the shared dialogs.
	/// </summary>
	public static class UISR
	{
		public static string Documentation
		{
			get { return "Documentation"; }
		}
	}

	/// <summary>
	/// Texts of the shared controls.
	/// </summary>
	public static class ControlsSR
	{
		public static string CollapseAll
		{
			get { return "Collapse All"; }
		}

		public static string Loading
		{
			get { return "Loading..."; }
		}
	}

	/// <summary>
	/// Texts of the shared file utilities.
	/// </summary>
	public static class UtilsSR
	{
		/// <summary>
		/// {0} the file name.
		/// </summary>
		public static string ConfirmFileReplace
		{
			get { return "The file '{0}' already exists. Do you want to replace it?"; }
		}

		/// <summary>
		/// {0} the folder name.
		/// </summary>
		public static string ConfirmReplaceExistingFolder
		{
			get { return "The folder '{0}' already exists. Do you want to replace its contents?"; }
		}
	}

	/// <summary>
	/// Help topic keywords of the database tools.
	/// </summary>
	public static class DbHelpKeywords
	{
		public const string IndexManagerCommandLine = "IndexManagerCommandLine";
	}
}
