/*
 * Registers the "document" command-line operation, gated by the DocumenterCmd feature, and
 * supplies its localized description.
 */
namespace DocumenterConsole
{
	using System.Runtime.CompilerServices;
	using Devart.SytaTor;
	using Devart.SytaTor.Documenter.ConsoleMode;
	using Devart.Shell;

	[CommandLineProvider("document", Feature = "DocumenterCmd")]
	internal class DocumenterCommandLineProvider : CommandLineProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DocumenterCommandLineProvider() : base(Constants.MySqlProviderId)
		{
		}

		public override string OperationDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ConsoleSR.CommandLineProvider_DocumenterOperationDescription;
			}
		}
    }
}
