/*
 * Builds a query for nine named global server variables once, in the static constructor. Every
 * call then returns that same cached string.
 */
namespace ServerVariables
{
	static class ServerVariablesLoader
	{
		static string _variablesQuery;

		static ServerVariablesLoader()
		{
			// Each name fills a quoted IN-list slot, so '{0}' becomes 'HOSTNAME'.
			_variablesQuery = string.Format(
				@"SELECT gv.VARIABLE_NAME , gv.VARIABLE_VALUE 
        FROM information_schema.GLOBAL_VARIABLES gv
        WHERE gv.VARIABLE_NAME IN ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}');", "HOSTNAME", "PORT", "COLLATION_SERVER", "BASEDIR", "VERSION", "VERSION_COMMENT", "VERSION_COMPILE_MACHINE", "VERSION_COMPILE_OS", "SQL_MODE");
		}

		public static string GetVariablesQuery()
		{
			return _variablesQuery;
		}
	}
}
