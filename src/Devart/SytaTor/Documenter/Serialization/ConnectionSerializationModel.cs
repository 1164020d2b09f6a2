/*
 * Captures one data connection's provider, display connection string, name and category id as a
 * plain serializable object, so that saving a document can write its server list.
 */
using System;
using Devart.SytaTor.Documenter.ViewModel.Data;

namespace Devart.SytaTor.Documenter.Serialization
{
	[Serializable]
	public class ConnectionSerializationModel
	{
		#region Constructors

		public ConnectionSerializationModel()
		{
		}

		internal ConnectionSerializationModel(IDataConnection connection)
		{
			Provider = connection.Provider;
			ConnectionString = connection.DisplayConnectionString;
			ConnectionName = connection.Name;
			CategoryId = connection.CategoryId;
		}


		#endregion


		#region Properties

		public Guid Provider
		{
			get;
			set;
		}

		public string ConnectionString
		{
			get;
			set;
		}

		public string ConnectionName
		{
			get;
			set;
		}

		public Guid CategoryId
		{
			get;
			set;
		}
		#endregion
	}
}
