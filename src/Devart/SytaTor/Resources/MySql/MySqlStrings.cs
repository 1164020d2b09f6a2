// The MySQL documenter's resource texts that MySqlDocumenterSR hands out, in plain English.
namespace Devart.SytaTor.Resources.MySql
{
	/// <summary>
	/// Plain constants, so each caller gets the text compiled in; a changed text needs those
	/// callers rebuilt.
	/// </summary>
	internal static class MySqlStrings
	{
		public const string RolePrivileges = "Role Privileges";
		public const string UserMembers = "User Members";
		public const string AnsiQuotes = "ANSI Quotes";
		public const string Definer = "Definer";
		public const string Deterministic = "Deterministic";
		public const string Event = "Event";
		public const string GlobalPermissions = "Global Permissions";
		public const string Language = "Language";
		public const string Security = "Security";
		public const string SqlAccess = "SQL Access";
		public const string SqlMode = "SQL Mode";
		public const string WithAdminOption = "With Admin Option";
		public const string WithCheckOption = "With Check Option";
	}
}
