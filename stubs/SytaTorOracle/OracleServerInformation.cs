// Stand-in for the maker's Oracle server information (Devart.SytaTor.Common.Oracle): the version of
// an Oracle server (as the connection reports it, for the stand-in the catalog's "serverVersion"),
// the features the Oracle readers ask about by name, and the session facts read when the connection
// opens (current user, DBA role, container id).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Devart.SytaTor.Common.Oracle
{
	public class OracleServerInformation : IServerInformation
	{
		private static readonly Dictionary<string, int> Features = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			// Accounts and profiles.
			{ "SupportsUserAuthentication", 80000 },
			// Tables.
			{ "SupportsIot", 80000 },
			{ "NestedTables", 80000 },
			{ "SupportsCompression", 92000 },
			{ "SupportsXmlTables", 92000 },
			{ "SupportsXmlSchemas", 92000 },
			{ "SupportsXmlSchemaForXmlTypeColumns", 100000 },
			{ "SupportsSystemColumns", 100000 },
			{ "SupportsReadonlyTableProperty", 111000 },
			{ "SupportsTableFlashbackArchive", 111000 },
			{ "SupportsResultCacheTableProperty", 112000 },
			{ "SupportsAttributeClustered", 121020 },
			// Columns.
			{ "SupportsCharLengthSemantics", 90000 },
			{ "SupportsColumnIdentity", 120000 },
			{ "SupportsColumnDefaultOnNull", 120000 },
			// Indexes, views, triggers, sequences.
			{ "SupportsIndexVisibility", 110000 },
			{ "SupportsEditioning", 111000 },
			{ "SupportsTriggerFollows", 111000 },
			{ "SupportsSequenceKeepAndSession", 120000 },
			// Materialized views and their logs.
			{ "SupportsMViewLogAdvancedOptions", 90000 },
			{ "SupportsMViewStaleSince", 101000 },
			{ "SupportsMViewIndex", 101000 },
			{ "SupportsMViewLogCreateSequence", 101000 },
			{ "SupportsMViewLogPurge", 112000 },
			{ "SupportsMViewLogForRefresh", 120000 },
			{ "SupportsOnQueryComputation", 122000 },
			// Multitenant: the container the session is in.
			{ "ContainerId", 121020 }
		};

		/// <summary>
		/// versionText: the server's version, such as "12.1.0.2.0" or "Oracle Database 19c ...
		/// Version 19.3.0.0.0".
		/// </summary>
		public OracleServerInformation(string versionText)
		{
			VersionText = versionText ?? string.Empty;
			Match match = Regex.Match(VersionText, @"(\d+)\.(\d+)(?:\.(\d+))?(?:\.(\d+))?(?:\.(\d+))?");
			int[] parts = new int[5];
			if (match.Success)
			{
				for (int i = 0; i < 5; i++)
				{
					if (match.Groups[i + 1].Success)
					{
						parts[i] = int.Parse(match.Groups[i + 1].Value, CultureInfo.InvariantCulture);
					}
				}
			}
			Major = parts[0];
			Minor = parts[1];
			// 12.1.0.2.0 is 121020 and 9.2.0.6 is 92060: major, minor, then one digit for each of
			// the next three parts (a part above 9 counts as 9).
			ServerVersionNumber = parts[0] * 10000 + Math.Min(parts[1], 9) * 1000 + Math.Min(parts[2], 9) * 100 + Math.Min(parts[3], 9) * 10 + Math.Min(parts[4], 9);
			ServerVersion = match.Success ? match.Value : "0.0";
		}

		public Guid Provider
		{
			get { return Constants.OracleProviderId; }
		}

		public string VersionText { get; private set; }

		public string ServerVersion { get; private set; }

		public int Major { get; private set; }

		public int Minor { get; private set; }

		/// <summary>
		/// The number the Oracle readers' queries compare with: 12.1.0.2 is 121020, 11.2.0.4 is 112040.
		/// </summary>
		public int ServerVersionNumber { get; private set; }

		/// <summary>
		/// The account the session runs as (upper case unless created quoted).
		/// </summary>
		public string CurrentUser { get; set; }

		/// <summary>
		/// The session has the DBA role: the readers use the dba_* views and read roles and profiles.
		/// </summary>
		public bool HasDbaPrivileges { get; set; }

		/// <summary>
		/// The container (CON_ID) of the session; 0 when not known.
		/// </summary>
		public int ContainerId { get; set; }

		/// <summary>
		/// The connection's name.
		/// </summary>
		public string Name { get; set; }

		public bool IsPropertySupported(string name)
		{
			int version;
			return name != null && Features.TryGetValue(name, out version) && ServerVersionNumber >= version;
		}

		/// <summary>
		/// "HasDbaPrivileges" (bool), "ContainerId" (int), "UserOwner" and "CurrentUser" (the
		/// session's account), "Name" (the connection's name), "ServerVersion" (number), "Version"
		/// (text), or a feature name (its bool).
		/// </summary>
		public object GetProperty(string name, params object[] args)
		{
			switch (name)
			{
				case "HasDbaPrivileges":
					return HasDbaPrivileges;
				case "ContainerId":
					return ContainerId;
				case "UserOwner":
				case "CurrentUser":
					return CurrentUser;
				case "Name":
					return Name;
				case "ServerVersion":
				case "ServerVersionNumber":
					return ServerVersionNumber;
				case "Version":
					return VersionText;
				case "ProductName":
					return "Oracle";
			}
			if (name != null && Features.ContainsKey(name))
			{
				return IsPropertySupported(name);
			}
			return null;
		}

		public override string ToString()
		{
			return "Oracle " + ServerVersion;
		}
	}
}
