using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.Documenter.Model;

namespace Documenter.Html
{
	/// <summary>
	/// The connections a documentation project documents and its generation options.
	/// </summary>
	internal class DocumentOptions
	{
		public DocumentOptions(IEnumerable<IDataConnection> connections, GenerationOptions options)
		{
			Connections = connections.ToArray();
			GenerationOptions = options ?? new GenerationOptions();
		}

		public IDataConnection[] Connections { get; private set; }

		public GenerationOptions GenerationOptions { get; private set; }
	}

	/// <summary>
	/// What a progress line reports.
	/// </summary>
	internal enum ProgressKind
	{
		Server,
		Database,
		Generate,
	}

	/// <summary>
	/// The state of a documentation project's window.
	/// </summary>
	internal enum StartupState
	{
		Ready,
		NoConnections,
		Loading,
		Describing,
		Generating,
		Cancelling,
	}
}
