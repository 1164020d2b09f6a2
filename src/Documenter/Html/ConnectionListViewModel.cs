/*
 * Keeps the bindable list of connection rows for one provider's container and derives the Select
 * and Edit button states from it. Rows are built from the global data connection service, filtered
 * to the container's provider, with Included preset from a given array. Each list change
 * recomputes the buttons. A change to a row's Included asks the connection picker form to
 * revalidate, so SetDocumentController must be called before any listed row changes Included.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.Documenter.ViewModel;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;

namespace Documenter.Html
{
	internal class ConnectionListViewModel : ViewModelBase
	{
		#region Fields

		private IIocContainer _container;
		private bool _isselectbuttonenabled;
		private bool _iseditbuttonenabled;
		private ConnectionPickerForm _documentController;
		private BindingList<DataConnectionViewModel> _connections;

		#endregion

		#region Constructor

		public ConnectionListViewModel(IIocContainer container)
		{
			_container = container;
			Connections = new BindingList<DataConnectionViewModel>();
			// Subscribing here means every later Add, Clear and row change notification reaches
			// the handler.
			Connections.ListChanged += Connections_ListChanged;
		}

		#endregion

		#region Properties

		public bool SelectButtonEnabled
		{
			get
			{
				return _isselectbuttonenabled;
			}
			set
			{
				if (_isselectbuttonenabled != value)
				{
					_isselectbuttonenabled = value;
					OnPropertyChanged("SelectButtonEnabled");
				}
			}
		}

		public bool EditButtonEnabled
		{
			get
			{
				return _iseditbuttonenabled;
			}
			set
			{
				if (_iseditbuttonenabled != value)
				{
					_iseditbuttonenabled = value;
					this.OnPropertyChanged("EditButtonEnabled");
				}
			}
		}

		internal ConnectionPickerForm GetDocumentController()
		{
			return _documentController;
		}

		internal void SetDocumentController(ConnectionPickerForm controller)
		{
			_documentController = controller;
		}

		public BindingList<DataConnectionViewModel> Connections
		{
			get { return _connections; }
			private set { _connections = value; }
		}

		public IEnumerable<IDataConnection> GetIncludedConnections()
		{
			// The query is lazy and reads Included when it is enumerated, not when this method
			// returns.
			return Connections.Where(c => c.Included).Select(c => c.Connection);
		}

		public static ConnectionListViewModel Create(IIocContainer container, IDataConnection[] connections = null)
		{
			ConnectionListViewModel model = new ConnectionListViewModel(container);
			model.AddConnectionsToConnectionViewModel(connections);
			return model;
		}

		public void Reload()
		{
			// ToArray snapshots the included connections before Clear. A lazy query would run
			// after Clear, find nothing, and every rebuilt row would come back excluded.
			IDataConnection[] selectedConnections = Connections.Where(c => c.Included).Select(c => c.Connection).ToArray();
			Connections.Clear();
			AddConnectionsToConnectionViewModel(selectedConnections);
		}

		/// <summary>
		/// Builds one row per connection in the service of the container's provider; a null array
		/// leaves every row's Included at its default.
		/// </summary>
		private void AddConnectionsToConnectionViewModel(IDataConnection[] connections)
		{
			IDataConnectionService service = ServiceManager.GetService<IDataConnectionService>();

			for (int i = 0; i < service.Count; i++)
			{
				if (service[i].Provider != _container.Id)
					continue;
				var model = DataConnectionViewModel.FromDataConnection(service[i]);
				if(connections != null)
					model.Included = connections.Contains(service[i]);
				Connections.Add(model);
			}
		}

		void Connections_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemChanged)
			{
				if (e.PropertyDescriptor.DisplayName == "Included")
				{
					GetDocumentController().ValidateInputsAsync();
				}
			}

			// Select is enabled only while some included connection is actually open; every list
			// change re-checks every row, and after Clear the list is empty and Any() yields false.
			SelectButtonEnabled = Connections.Any(e1 => e1.Included && e1.Connection.IsOpen);

			// Edit only needs some row to exist, whatever its state.
			EditButtonEnabled = Connections.Any();

		}

		#endregion

	}
}
