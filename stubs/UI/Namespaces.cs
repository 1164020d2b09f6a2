// Stand-in for two namespaces of the maker's framework that a program file imports without using
// a type from them (Devart.SytaTor.Db and Devart.SytaTor.Resources, imported by
// src/Devart/SytaTor/Documenter/ConsoleMode/CommandLineProvider.cs). A namespace exists in an assembly only
// through a type, and none of the called types belongs there (their other callers do not import
// these namespaces), so each holds one empty marker class and nothing else.
namespace Devart.SytaTor.Db
{
	/// <summary>
	/// Placeholder: keeps the namespace Devart.SytaTor.Db in the stubs assembly. No member.
	/// </summary>
	public static class DbNamespaceMarker
	{
	}
}

namespace Devart.SytaTor.Resources
{
	/// <summary>
	/// Placeholder: keeps the namespace Devart.SytaTor.Resources in the stubs assembly. No member.
	/// </summary>
	public static class ResourcesNamespaceMarker
	{
	}
}
