// Stand-in for the maker's command-line settings editor framework
// (Devart.SytaTor.UI.CommadLineSettingsEditor): the editor's model, which holds the command's
// parameters and which attributes (options) are switched on, and writes the command text.
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.ConsoleMode;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
	public class CmdEditorBuilderModel
	{
		public CmdEditorBuilderModel(IIocContainer container, BaseCommandLineParameters parameters)
		{
			Guard.ArgumentNotNull(parameters, nameof(parameters));
			Container = container;
			Parameters = parameters;
			// Keys keep the order the attributes were added in (nothing is removed), which is the
			// order they are written in the command text.
			AttributesToEnabledStatus = new Dictionary<string, bool>();
		}

		public IIocContainer Container { get; }

		/// <summary>
		/// The values of the command's options; the converters read and write them.
		/// </summary>
		public BaseCommandLineParameters Parameters { get; }

		/// <summary>
		/// Every attribute of the editor by key, true when it is switched on (written to the
		/// command text).
		/// </summary>
		public IDictionary<string, bool> AttributesToEnabledStatus { get; }

		/// <summary>
		/// The command-line text of the switched-on attributes.
		/// </summary>
		public virtual string GetCmdText()
		{
			var connectable = Parameters as ConnectableCommandLineParameters;
			BaseCommandLineGenerator generator = connectable != null
				? new ConnectableCommandLineGenerator(Container, connectable)
				: new BaseCommandLineGenerator(Container, Parameters);
			return generator.GetCommandLineText(AttributesToEnabledStatus.Where(a => a.Value).Select(a => a.Key).ToList());
		}

		/// <summary>
		/// A short name of the kind of command (the editor uses it to name a saved batch file).
		/// </summary>
		public virtual string GetGeneratorType()
		{
			return string.Empty;
		}
	}
}
