// Own code (missing from the first commit): yIhJRHq0kRnUUMKjhiS.vcVjh1qu8o4EWWVnVMX, the table of
// hidden strings looked up by number that 009's TraceLogger (and 009's ShellOptionGroup) use. The
// strings are not decoded here: each lookup gives a placeholder key made of the number ("#" + id),
// which keeps distinct ids distinct and carries no real text.
using System.Globalization;

namespace yIhJRHq0kRnUUMKjhiS
{
	internal static class vcVjh1qu8o4EWWVnVMX
	{
		internal static string fNtR7HIxZ9(int id)
		{
			return "#" + id.ToString(CultureInfo.InvariantCulture);
		}
	}
}
