/*
 * Fills limit properties on profile models from rows that give a profile name, a resource name and
 * limit text. Each row sets at most one property, chosen by an exact, case-sensitive match on the
 * resource name. Rows for unknown profiles or unlisted resources change nothing, and password
 * resources are considered only when the server supports user authentication.
 */
using System.Data;
using App.Oracle.Metadata;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.DbObjects.Oracle;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.Documenter.Oracle
{
	internal class ProfileResourcesReader : CollectionReaderBase
	{
		public ProfileResourcesReader() : base(DbObjectType.Profile, "Profile Resources")
		{
		}

		public override string GetQuery(string roleName)
		{
			return BuildQuery("Profile Resources", roleName);
		}

		public override void Read(IDataReader reader)
		{
			string profileName = reader.GetString(reader.GetOrdinal("PROFILE"));
			// FindModel searches the Profile collection loaded in
			// CollectionReaderBase.BeforeFetch, and a null result skips the row.
			OracleProfileModel oracleProfileModel = (OracleProfileModel)FindModel(profileName);

			if (oracleProfileModel != null)
			{
				string resourceName = reader.GetString(reader.GetOrdinal("resource_name"));
				string limit = reader.GetString(reader.GetOrdinal("limit"));
				// Each match returns at once, so the checks act like a switch over the resource
				// name.
				if (resourceName.Equals("CPU_PER_SESSION"))
				{
					oracleProfileModel.CpuPerSession = limit;
					return;
				}

				if (resourceName.Equals("CPU_PER_CALL"))
				{
					oracleProfileModel.CpuPerCall = limit;
					return;
				}

				if (resourceName.Equals("CONNECT_TIME"))
				{
					oracleProfileModel.ConnectTime = limit;
					return;
				}

				if (resourceName.Equals("IDLE_TIME"))
				{
					oracleProfileModel.IdleTime = limit;
					return;
				}

				if (resourceName.Equals("SESSIONS_PER_USER"))
				{
					oracleProfileModel.SessionPerUser = limit;
					return;
				}

				if (resourceName.Equals("LOGICAL_READS_PER_SESSION"))
				{
					oracleProfileModel.LocalReadsPerSession = limit;
					return;
				}

				if (resourceName.Equals("LOGICAL_READS_PER_CALL"))
				{
					oracleProfileModel.LocalReadsPerCall = limit;
					return;
				}

				if (resourceName.Equals("PRIVATE_SGA"))
				{
					oracleProfileModel.PrivateSga = limit;
					return;
				}

				if (resourceName.Equals("COMPOSITE_LIMIT"))
				{
					oracleProfileModel.CompositeLimit = limit;
					return;
				}

				// On servers without this property, password rows fall through and are ignored.
				if (Context.ServerInfo.IsPropertySupported("SupportsUserAuthentication"))
				{
					if (resourceName.Equals("PASSWORD_LIFE_TIME"))
					{
						// The time-valued password limits go through GetCorrectPasswordValue with
						// the server info, while PASSWORD_REUSE_MAX, PASSWORD_VERIFY_FUNCTION and
						// FAILED_LOGIN_ATTEMPTS are stored as read.
						oracleProfileModel.PasswordLifeTime = OracleProfile.GetCorrectPasswordValue(Context.ServerInfo, limit);
						return;
					}

					if (resourceName.Equals("PASSWORD_GRACE_TIME"))
					{
						oracleProfileModel.PasswordGraceTime = OracleProfile.GetCorrectPasswordValue(Context.ServerInfo, limit);
						return;
					}

					if (resourceName.Equals("PASSWORD_REUSE_MAX"))
					{
						oracleProfileModel.PasswordReuseMax = limit;
						return;
					}

					if (resourceName.Equals("PASSWORD_REUSE_TIME"))
					{
						oracleProfileModel.PasswordReuseTime = OracleProfile.GetCorrectPasswordValue(Context.ServerInfo, limit);
						return;
					}

					if (resourceName.Equals("PASSWORD_VERIFY_FUNCTION"))
					{
						oracleProfileModel.PasswordVerifyFunction = limit;
						return;
					}

					if (resourceName.Equals("FAILED_LOGIN_ATTEMPTS"))
					{
						oracleProfileModel.FailedLoginAttempts = limit;
						return;
					}

					if (resourceName.Equals("PASSWORD_LOCK_TIME"))
					{
						oracleProfileModel.PasswordLockTime = OracleProfile.GetCorrectPasswordValue(Context.ServerInfo, limit);
					}
				}
			}
		}
	}
}
