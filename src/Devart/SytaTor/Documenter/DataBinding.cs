using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Devart.Cef;

namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// A view model that binds its values and commands to the elements of the preview page.
	/// </summary>
	public interface IBindable
	{
		void BindModel(DataBinding binding);

		void BindCommands(CommandsBinding binding);
	}

	/// <summary>
	/// Two-way binding between model properties and elements of the preview page: a page event
	/// (changeEvent, with the element id and the new value) sets the property, and a property change
	/// calls the page function (updateFn) with the element id and the value. Once a page has loaded,
	/// it gets the current value of every binding (a section toggle is written without its state).
	/// </summary>
	public class DataBinding : IDisposable
	{
		private readonly WebBrowser _browser;
		private readonly List<Entry> _entries = new List<Entry>();
		private readonly List<string> _handlers = new List<string>();
		private bool _updating;

		public DataBinding(WebBrowser browser)
		{
			_browser = browser;
			_browser.LoadEnd += OnBrowserLoadEnd;
		}

		public event EventHandler Started;

		public event EventHandler Finished;

		public void Add(string dataSource, string changeEvent, string updateFn, object model, string propertyName)
		{
			var entry = new Entry { DataSource = dataSource, ChangeEvent = changeEvent, UpdateFn = updateFn, Model = model, PropertyName = propertyName };
			_entries.Add(entry);
			var notifier = model as INotifyPropertyChanged;
			if (notifier != null)
			{
				entry.Handler = (s, e) => OnModelChanged(entry, e.PropertyName);
				notifier.PropertyChanged += entry.Handler;
			}
			if (!_handlers.Contains(changeEvent))
			{
				_handlers.Add(changeEvent);
				_browser.AddEventHandler(changeEvent, OnBrowserEvent);
			}
		}

		public void Clear()
		{
			foreach (Entry entry in _entries)
			{
				if (entry.Handler != null)
				{
					((INotifyPropertyChanged)entry.Model).PropertyChanged -= entry.Handler;
				}
			}
			foreach (string handler in _handlers)
			{
				_browser.RemoveEventHandler(handler);
			}
			_entries.Clear();
			_handlers.Clear();
		}

		public void Dispose()
		{
			_browser.LoadEnd -= OnBrowserLoadEnd;
			Clear();
		}

		private void OnBrowserLoadEnd(object sender, LoadEndEventArgs e)
		{
			foreach (Entry entry in _entries.ToList())
			{
				Update(entry);
			}
		}

		private void OnBrowserEvent(object sender, HandlerEventArgs e)
		{
			if (e.Parameters == null || e.Parameters.Length < 2)
			{
				return;
			}
			Entry entry = _entries.FirstOrDefault(p => p.ChangeEvent == e.Name && p.DataSource == e.Parameters[0]);
			if (entry == null)
			{
				return;
			}
			Started?.Invoke(this, EventArgs.Empty);
			_updating = true;
			try
			{
				PropertyInfo property = entry.Model.GetType().GetProperty(entry.PropertyName);
				if (property != null)
				{
					property.SetValue(entry.Model, Convert.ChangeType(e.Parameters[1], property.PropertyType, CultureInfo.InvariantCulture));
				}
				else
				{
					GetModelProperty(entry).Value = e.Parameters[1];
				}
			}
			finally
			{
				_updating = false;
				Finished?.Invoke(this, EventArgs.Empty);
			}
		}

		private void OnModelChanged(Entry entry, string propertyName)
		{
			if (!_updating && propertyName == entry.PropertyName)
			{
				Update(entry);
			}
		}

		private void Update(Entry entry)
		{
			PropertyInfo property = entry.Model.GetType().GetProperty(entry.PropertyName);
			object value = property != null ? property.GetValue(entry.Model) : GetModelProperty(entry)?.Value;
			string valueText = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
			_browser.ExecuteJavaScript(string.Format("{0}('{1}', '{2}');", entry.UpdateFn, Escape(entry.DataSource), Escape(valueText)));
		}

		/// <summary>
		/// A name that is no property of the model's class names a member (or property) of the
		/// documented object, such as the Description of a table.
		/// </summary>
		private static IProperty GetModelProperty(Entry entry)
		{
			var model = (IDocModel)entry.Model;
			return model.GetMember(entry.PropertyName) ?? model.GetProperty(entry.PropertyName);
		}

		private static string Escape(string value)
		{
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		private sealed class Entry
		{
			public string DataSource;
			public string ChangeEvent;
			public string UpdateFn;
			public object Model;
			public string PropertyName;
			public PropertyChangedEventHandler Handler;
		}
	}
}
