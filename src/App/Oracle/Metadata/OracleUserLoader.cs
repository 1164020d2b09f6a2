/*
 * Turns each row of the "User" query into an OracleUserModel placed directly under the server root
 * model cached by BeforeFetch. Apart from USERNAME and CREATED, columns are looked up with
 * FindColumnOrdinal and may be absent from the result set. When one is absent, its property stays
 * unset.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.DbObjects.Oracle;

namespace App.Oracle.Metadata
{
	internal class OracleUserLoader : MetadataReaderBase
	{
		public static string UserObjectTypeName = "User";

		/// <summary>
		/// Root server model cached by BeforeFetch; Read uses its UID and sets it as the parent.
		/// </summary>
		IDbObjectModel server;

		public OracleUserLoader()
			: base(UserObjectTypeName)
		{
		}

		public override string GetQuery(string header)
		{
			return BuildQuery("User", header);
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();
			server = Context.GetRootModel(DbObjectType.Server);
		}

		public override void Read(IDataReader reader)
		{
			ObjectModelName name = new ObjectModelName(Context.NameConverter)
			{
				Parts =
				{
					{"Name", reader.GetString(reader.GetOrdinal("USERNAME"))},
				},
			};

			name.RootUID = name.ParentUID = server.UID;

			OracleUserModel model = new OracleUserModel(name, GetLocation());

			model.Created = reader.GetDateTime(reader.GetOrdinal("CREATED"));

			int accountStatusOrdinal = FindColumnOrdinal(reader, "ACCOUNT_STATUS");
			if (accountStatusOrdinal != -1)
			{
				model.AccountStatus = reader.GetString(accountStatusOrdinal);
			}

			int passwordOrdinal = FindColumnOrdinal(reader, "PASSWORD");
			// PASSWORD decides Authentication, matched case-sensitively. "EXTERNAL" gives
			// External, and "GLOBAL" gives Global only on servers reporting
			// SupportsUserAuthentication. Any other value gives Password, and a missing column
			// gives None.
			if(passwordOrdinal != -1)
			{
				string pass = reader.GetString(passwordOrdinal);
				if (pass.Equals("EXTERNAL")) 
				{
					model.Authentication = Authentications.External.ToString();
				}
				else if (Context.ServerInfo.IsPropertySupported("SupportsUserAuthentication") && pass.Equals("GLOBAL"))
				{
					model.Authentication = Authentications.Global.ToString();
				}
				else
				{
					model.Authentication = Authentications.Password.ToString();
				}
			}
			else
			{
				model.Authentication = Authentications.None.ToString();
			}

			int defaultTablespaceOrdinal = FindColumnOrdinal(reader, "DEFAULT_TABLESPACE");
			if (defaultTablespaceOrdinal != -1)
			{
				model.DefaultTablespace = reader.GetString(defaultTablespaceOrdinal);
			}

			int externalNameOrdinal = FindColumnOrdinal(reader, "EXTERNAL_NAME");
			if (externalNameOrdinal != -1)
			{
				model.ExternalName = reader.GetString(externalNameOrdinal);
			}

			int profileOrdinal = FindColumnOrdinal(reader, "PROFILE");
			if (profileOrdinal != -1)
			{
				model.Profile = reader.GetString(profileOrdinal);
			}

			int temporaryTablespaceOrdinal = FindColumnOrdinal(reader, "TEMPORARY_TABLESPACE");
			if (temporaryTablespaceOrdinal != -1)
			{
				model.TemporaryTablespace = reader.GetString(temporaryTablespaceOrdinal);
			}

			// The parent reference carries only the server's type and the model object itself,
			// with no name.
			model.Parent = new DbObjectReference { Type = server.Type };
			model.Parent.Object = server;

			RegisterModel(model, null);
		}
	}
}
