using System.Data;
using App.Oracle.Metadata;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.DbObjects.Oracle;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Devart.SytaTor.Documenter.Oracle
{
	/// <summary>
	/// Maps one catalogue row per resource limit onto properties of an already-read profile; rows
	/// for profiles not found are skipped.
	/// </summary>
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
			string text = reader.GetString(reader.GetOrdinal("PROFILE"));
			// FindModel advances a shared cursor, so rows are expected in the same profile order
			// as the collection.
			OracleProfileModel oracleProfileModel = (OracleProfileModel)FindModel(text);

			if (oracleProfileModel != null)
			{
				string @string = reader.GetString(reader.GetOrdinal("resource_name"));
				string string2 = reader.GetString(reader.GetOrdinal("limit"));
				// Resource names are compared case-sensitively; an unrecognised name leaves the
				// profile unchanged.
				if (@string.Equals("CPU_PER_SESSION"))
				{
					oracleProfileModel.CpuPerSession = string2;
					return;
				}

				if (@string.Equals("CPU_PER_CALL"))
				{
					oracleProfileModel.CpuPerCall = string2;
					return;
				}

				if (@string.Equals("CONNECT_TIME"))
				{
					oracleProfileModel.ConnectTime = string2;
					return;
				}

				if (@string.Equals("IDLE_TIME"))
				{
					oracleProfileModel.IdleTime = string2;
					return;
				}

				if (@string.Equals("SESSIONS_PER_USER"))
				{
					oracleProfileModel.SessionPerUser = string2;
					return;
				}

				if (@string.Equals("LOGICAL_READS_PER_SESSION"))
				{
					oracleProfileModel.LocalReadsPerSession = string2;
					return;
				}

				if (@string.Equals("LOGICAL_READS_PER_CALL"))
				{
					oracleProfileModel.LocalReadsPerCall = string2;
					return;
				}

				if (@string.Equals("PRIVATE_SGA"))
				{
					oracleProfileModel.PrivateSga = string2;
					return;
				}

				if (@string.Equals("COMPOSITE_LIMIT"))
				{
					oracleProfileModel.CompositeLimit = string2;
					return;
				}

				// Password limits are applied only when the server reports user-authentication
				// support; otherwise these rows are ignored.
				if (Context.ServerInfo.IsPropertySupported("SupportsUserAuthentication"))
				{
					if (@string.Equals("PASSWORD_LIFE_TIME"))
					{
						// Time-based password limits pass through GetCorrectPasswordValue with the
						// server info, while counts and the verify function are stored as read.
						oracleProfileModel.PasswordLifeTime = OracleProfile.GetCorrectPasswordValue(Context.ServerInfo, string2);
						return;
					}

					if (@string.Equals("PASSWORD_GRACE_TIME"))
					{
						oracleProfileModel.PasswordGraceTime = OracleProfile.GetCorrectPasswordValue(Context.ServerInfo, string2);
						return;
					}

					if (@string.Equals("PASSWORD_REUSE_MAX"))
					{
						oracleProfileModel.PasswordReuseMax = string2;
						return;
					}

					if (@string.Equals("PASSWORD_REUSE_TIME"))
					{
						oracleProfileModel.PasswordReuseTime = OracleProfile.GetCorrectPasswordValue(Context.ServerInfo, string2);
						return;
					}

					if (@string.Equals("PASSWORD_VERIFY_FUNCTION"))
					{
						oracleProfileModel.PasswordVerifyFunction = string2;
						return;
					}

					if (@string.Equals("FAILED_LOGIN_ATTEMPTS"))
					{
						oracleProfileModel.FailedLoginAttempts = string2;
						return;
					}

					if (@string.Equals("PASSWORD_LOCK_TIME"))
					{
						oracleProfileModel.PasswordLockTime = OracleProfile.GetCorrectPasswordValue(Context.ServerInfo, string2);
					}
				}
			}
		}
	}
}
