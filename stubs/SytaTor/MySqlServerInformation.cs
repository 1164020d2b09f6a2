// Stand-in for the maker's MySQL server information (Devart.SytaTor.Common.MySql): what a MySQL or
// MariaDB server is (product, version read from the server) and which features it has.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Devart.SytaTor.Common.MySql
{
	/// <summary>
	/// The server product. Maria and MariaDB are two names of the same value.
	/// </summary>
	public enum MySqlServerType
	{
		MySql = 0,
		Maria = 1,
		MariaDB = 1
	}

	/// <summary>
	/// Server information for MySQL and MariaDB, made from the text of SELECT VERSION() (not from the
	/// handshake, where MariaDB announces itself as "5.5.5-10.11.x-MariaDB").
	/// </summary>
	public class MySqlServerInformation : IServerInformation
	{
		private readonly Dictionary<string, Func<MySqlServerInformation, bool>> features;

		public MySqlServerInformation(string versionText)
		{
			VersionText = versionText ?? string.Empty;
			string text = VersionText;
			// A replication-style prefix "5.5.5-" is dropped when a real version follows it.
			Match prefixed = Regex.Match(text, @"^5\.5\.5-(\d+\.\d+\.\d+.*)$");
			if (prefixed.Success)
			{
				text = prefixed.Groups[1].Value;
			}
			Match match = Regex.Match(text, @"^(\d+)\.(\d+)(?:\.(\d+))?");
			if (match.Success)
			{
				Major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
				Minor = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
				Patch = match.Groups[3].Success ? int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
			}
			ServerType = VersionText.IndexOf("MariaDB", StringComparison.OrdinalIgnoreCase) >= 0 ? MySqlServerType.Maria : MySqlServerType.MySql;
			features = CreateFeatures();
		}

		public Guid Provider
		{
			get { return Constants.MySqlProviderId; }
		}

		/// <summary>
		/// The VERSION() text, such as "10.11.6-MariaDB-0+deb12u1".
		/// </summary>
		public string VersionText { get; private set; }

		public string ServerVersion
		{
			get { return Major + "." + Minor + "." + Patch; }
		}

		public int Major { get; private set; }

		public int Minor { get; private set; }

		public int Patch { get; private set; }

		/// <summary>
		/// major*10000+minor*100+patch: 10.11.6 is 101106, 8.0.36 is 80036.
		/// </summary>
		public int ServerVersionNumber
		{
			get { return Major * 10000 + Minor * 100 + Patch; }
		}

		public MySqlServerType ServerType { get; private set; }

		public bool IsMaria
		{
			get { return ServerType == MySqlServerType.Maria; }
		}

		/// <summary>
		/// The account the connection logged in with, when known.
		/// </summary>
		public string CurrentUser { get; set; }

		private static Dictionary<string, Func<MySqlServerInformation, bool>> CreateFeatures()
		{
			var table = new Dictionary<string, Func<MySqlServerInformation, bool>>(StringComparer.OrdinalIgnoreCase);
			// Objects.
			table["SupportsInformationSchema"] = s => s.ServerVersionNumber >= 50000;
			table["View"] = s => s.ServerVersionNumber >= 50001;
			table["Procedure"] = s => s.ServerVersionNumber >= 50000;
			table["Function"] = s => s.ServerVersionNumber >= 50000;
			table["Trigger"] = s => s.ServerVersionNumber >= 50002;
			table["Event"] = s => s.ServerVersionNumber >= 50106;
			table["SupportsPartitioning"] = s => s.ServerVersionNumber >= 50100;
			// Roles: MariaDB 10.0.5 (mysql.user is_role, roles_mapping), MySQL 8.0 (role_edges).
			table["DatabaseRole"] = s => s.IsMaria ? s.ServerVersionNumber >= 100005 : s.ServerVersionNumber >= 80000;
			table["SupportsDefaultRole"] = s => s.IsMaria && s.ServerVersionNumber >= 100100;
			table["SupportsMultipleDefaultRoles"] = s => !s.IsMaria && s.ServerVersionNumber >= 80000;
			table["SupportsMariaEngine"] = s => s.IsMaria;
			// Accounts.
			table["SupportsGrantOptionsMaxUserConnections"] = s => s.ServerVersionNumber >= 50003;
			table["SupportsAuthenticationPlugins"] = s => s.IsMaria ? s.ServerVersionNumber >= 50500 : s.ServerVersionNumber >= 50507;
			// password_lifetime and account_locked columns: MySQL 5.7.6; MariaDB's mysql.user has no
			// password_lifetime column that the accounts query can read.
			table["SupportsPasswordExpired"] = s => !s.IsMaria && s.ServerVersionNumber >= 50706;
			// Columns.
			table["SupportsComputeExpressionFromIS"] = s => s.IsMaria ? s.ServerVersionNumber >= 100205 : s.ServerVersionNumber >= 50707;
			// GEOMETRY_COLUMNS gives NULL SRIDs for other columns; not used.
			table["SupportsGeometryColumnsFromIS"] = s => false;
			table["SupportsCurrentTimestampDefaultValue"] = s => s.IsMaria ? s.ServerVersionNumber >= 100000 : s.ServerVersionNumber >= 50605;
			table["SupportsBitLiteralSyntax"] = s => s.ServerVersionNumber >= 50003;
			table["SupportsDateTimePrecision"] = s => s.IsMaria ? s.ServerVersionNumber >= 100100 : s.ServerVersionNumber >= 50604;
			// Indexes: invisible indexes are MySQL 8 only (MariaDB has IGNORED instead).
			table["SupportsIndexInVisible"] = s => !s.IsMaria && s.ServerVersionNumber >= 80000;
			// Views.
			table["SupportsViewDefinerClause"] = s => s.ServerVersionNumber >= 50016;
			table["SupportsSequences"] = s => s.IsMaria && s.ServerVersionNumber >= 100300;
			table["SupportsCheckConstraints"] = s => s.IsMaria ? s.ServerVersionNumber >= 100201 : s.ServerVersionNumber >= 80016;
			return table;
		}

		public bool IsPropertySupported(string name)
		{
			Func<MySqlServerInformation, bool> feature;
			return name != null && features.TryGetValue(name, out feature) && feature(this);
		}

		/// <summary>
		/// Named values: "MySqlServerType", "ServerVersion" (number), "Version" (text), "ProductName",
		/// "CurrentUser", or any feature name (its bool).
		/// </summary>
		public object GetProperty(string name, params object[] args)
		{
			switch (name)
			{
				case "MySqlServerType":
				case "ServerType":
					return ServerType;
				case "ServerVersion":
				case "ServerVersionNumber":
					return ServerVersionNumber;
				case "Version":
					return VersionText;
				case "ProductName":
					return IsMaria ? "MariaDB" : "MySQL";
				case "CurrentUser":
				case "UserOwner":
					return CurrentUser;
				case "HasDbaPrivileges":
					return false;
			}
			if (name != null && features.ContainsKey(name))
			{
				return IsPropertySupported(name);
			}
			return null;
		}

		public override string ToString()
		{
			return (IsMaria ? "MariaDB " : "MySQL ") + ServerVersion;
		}
	}
}
