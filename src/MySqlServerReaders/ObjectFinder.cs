using System;
using System.Data;
using System.Reflection;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Common.MySql;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Repository;

namespace MySqlServerReaders
{
	/// <summary>
	/// The reader base the MySQL readers derive from. Its work is done by ServerReaders.ServerReaderBase;
	/// this class gives that work the short and alternative names the MySQL readers call.
	/// </summary>
	internal abstract class ObjectFinder : ServerReaders.ServerReaderBase
	{
		private MethodInfo readSystemPrivileges;

		protected ObjectFinder(string name)
			: base(name)
		{
		}

		#region Location of the models (the server the repository reads)

		protected IServerLocation GetServer()
		{
			return GetServerLocation();
		}

		protected IServerLocation GetServerLocation()
		{
			return (IServerLocation)GetLocation();
		}

		#endregion

		#region References

		/// <summary>
		/// A reference to an object of the server; objects that live in a database get the database
		/// being read as parent.
		/// </summary>
		protected IDbObjectReference CreateReference(string name, DbObjectType type, string description = null)
		{
			return CreateLocalReference(name, type, description);
		}

		protected IDbObjectReference GetReference(string name, DbObjectType type, string description = null)
		{
			return CreateLocalReference(name, type, description);
		}

		protected IDbObjectReference CreateObjectReference(string name, DbObjectType type, string description)
		{
			return CreateLocalReference(name, type, description);
		}

		#endregion

		#region Handing models to the repository

		/// <summary>
		/// Adds the model to the repository and to this reader's collection keyed by its type,
		/// joined with extraType when given (Column|Table).
		/// </summary>
		protected void IntegrateModel(IDbObjectModel model, DbObjectType extraType = null)
		{
			AddModel(model, extraType);
		}

		#endregion

		#region Server information

		/// <summary>
		/// MariaDB roles (mysql.user.is_role, mysql.roles_mapping): the names the readers use
		/// for it all mean the same as ReaderBase.SupportsRolesForServerTypeOne.
		/// </summary>
		private bool SupportsMariaRoles()
		{
			MySqlServerInformation info = GetServerInfo() as MySqlServerInformation;
			return info != null && info.ServerType == MySqlServerType.Maria && info.IsPropertySupported("DatabaseRole");
		}

		protected bool SupportsRoles()
		{
			return SupportsMariaRoles();
		}

		protected bool ServerSupportsRoles()
		{
			return SupportsMariaRoles();
		}

		/// <summary>
		/// information_schema.PARAMETERS has DATETIME_PRECISION.
		/// </summary>
		protected bool SupportsParameterDateTimePrecision()
		{
			IServerInformation info = GetServerInfo();
			return info != null && info.IsPropertySupported("SupportsInformationSchema") && info.IsPropertySupported("SupportsDateTimePrecision");
		}

		#endregion

		/// <summary>
		/// Copies the global privilege columns of the row onto the account (users and roles): the
		/// privilege readers' ReadSystemPrivileges.
		/// </summary>
		protected void FetchGrantedPermission(IDataReader reader, MySqlPrincipalModel principal)
		{
			ReadSystemPrivileges(reader, principal);
		}

		private void ReadSystemPrivileges(IDataReader reader, MySqlPrincipalModel principal)
		{
			if (readSystemPrivileges == null)
			{
				readSystemPrivileges = GetType().GetMethod("ReadSystemPrivileges", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IDataReader), typeof(MySqlPrincipalModel) }, null);
				if (readSystemPrivileges == null)
				{
					throw new InvalidOperationException("The reader " + Name + " reads no global privileges.");
				}
			}
			try
			{
				readSystemPrivileges.Invoke(this, new object[] { reader, principal });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}
	}
}
