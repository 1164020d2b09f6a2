// Stand-in for the maker's other Studio tools that the program's files import or name but that are
// whole products of their own (Devart.SytaTor.ExceptionReporting, and the MySQL query builder,
// monitor, schema compare, profiler and message center namespaces, Devart.Utils). They are not
// rebuilt here; each namespace holds only what the program's files call.
namespace Devart.SytaTor.ExceptionReporting
{
	/// <summary>
	/// The exception reporter of the MySQL tools: the command the registrar puts on the main menu.
	/// No module of this program registers that command, so the menu entry has no command behind it.
	/// </summary>
	public static class MySqlExceptionReporter
	{
		public const string CommandId = "ExceptionReporter";
	}
}

// The namespaces below are imported by 008's MySqlDocumenterProviderModule and
// StudioCommands.CommandRegistrar; no member of them is called. Each holds one empty class naming the
// tool, so that the namespace exists; the tools themselves are not part of this program.

namespace Devart.SytaTor.MySql.VisualQueryBuilder
{
	/// <summary>
	/// The MySQL query builder (not part of this program).
	/// </summary>
	public static class VisualQueryBuilderTool
	{
	}
}

namespace Devart.SytaTor.MySql.VisualQueryBuilder.Studio
{
	/// <summary>
	/// The query builder's Studio integration (not part of this program).
	/// </summary>
	public static class VisualQueryBuilderStudio
	{
	}
}

namespace Devart.SytaTor.MySql.Monitor
{
	/// <summary>
	/// The MySQL server monitor (not part of this program).
	/// </summary>
	public static class MonitorTool
	{
	}
}

namespace Devart.SytaTor.MySql.SchemaCompare
{
	/// <summary>
	/// The MySQL schema and data compare tools (not part of this program).
	/// </summary>
	public static class SchemaCompareTool
	{
	}
}

namespace Devart.SytaTor.MySql.Profiler.Studio
{
	/// <summary>
	/// The MySQL query profiler's Studio integration (not part of this program).
	/// </summary>
	public static class ProfilerStudio
	{
	}
}

namespace Devart.SytaTor.MySql.MessageCenter
{
	/// <summary>
	/// The MySQL message center (not part of this program).
	/// </summary>
	public static class MessageCenterTool
	{
	}
}

namespace Devart.SytaTor.MySql.Studio.MessageCenter
{
	/// <summary>
	/// The message center's Studio integration (not part of this program).
	/// </summary>
	public static class MessageCenterStudio
	{
	}
}

namespace Devart.SytaTor.MySql.Properties
{
	/// <summary>
	/// The MySQL tools' own resources (not part of this program).
	/// </summary>
	public static class MySqlToolResources
	{
	}
}

namespace Devart.SytaTor.Shell.Actions
{
	/// <summary>
	/// The Studio's shell actions (not part of this program).
	/// </summary>
	public static class StudioActions
	{
	}
}

namespace Devart.Utils
{
	/// <summary>
	/// The maker's general utilities (no member is used by this program).
	/// </summary>
	public static class GeneralUtils
	{
	}
}
