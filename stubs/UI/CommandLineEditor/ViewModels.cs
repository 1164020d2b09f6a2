// Stand-in for the maker's command-line settings editor framework
// (Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels): one view model per attribute (option)
// of the command, and value view models that edit its value as text, through a dialog or from a
// list, each through its converter.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	/// <summary>
	/// An item of a value list: Key is written to the model, Value is shown.
	/// </summary>
	public class SourceItem
	{
		public object Key { get; set; }

		public object Value { get; set; }

		public override string ToString()
		{
			return Convert.ToString(Value ?? Key, CultureInfo.CurrentCulture) ?? string.Empty;
		}
	}

	/// <summary>
	/// Edits one attribute's value through its converter; the value is shown and typed as text.
	/// </summary>
	public class CmdAttributeValueViewModel : INotifyPropertyChanged
	{
		public CmdAttributeValueViewModel(CmdEditorBuilderModel model, IAttributeValueConverter converter)
		{
			Model = model ?? throw new ArgumentNullException(nameof(model));
			Converter = converter ?? throw new ArgumentNullException(nameof(converter));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public CmdEditorBuilderModel Model { get; }

		public IAttributeValueConverter Converter { get; }

		/// <summary>
		/// The value as the parameters hold it now.
		/// </summary>
		public object Value
		{
			get { return Converter.GetValueFromModel(Model); }
			set
			{
				Converter.SetValueToModel(Model, value);
				OnPropertyChanged("Value");
				OnPropertyChanged("Text");
			}
		}

		/// <summary>
		/// The value as text; setting it writes the text to the parameters.
		/// </summary>
		public virtual string Text
		{
			get { return Convert.ToString(Value, CultureInfo.CurrentCulture) ?? string.Empty; }
			set { Value = value; }
		}

		/// <summary>
		/// True when the value may be changed only through the dialog or the list, not typed.
		/// </summary>
		public bool IsReadOnly { get; set; }

		/// <summary>
		/// True when the converter holds a secret (the password), to be shown masked.
		/// </summary>
		public bool IsSecret
		{
			get { return Converter is PasswordAttributeValueConverter; }
		}

		/// <summary>
		/// Tells listeners that the value may have changed in the parameters (another attribute's
		/// converter can change it).
		/// </summary>
		public void Refresh()
		{
			OnPropertyChanged("Value");
			OnPropertyChanged("Text");
		}

		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}

	/// <summary>
	/// A value picked in a dialog (a "..." button beside the text).
	/// </summary>
	public class CmdAttributeDialogValueViewModel : CmdAttributeValueViewModel
	{
		public CmdAttributeDialogValueViewModel(CmdEditorBuilderModel model, IAttributeDialogValueConverter converter)
			: base(model, converter)
		{
			DialogConverter = converter;
		}

		public IAttributeDialogValueConverter DialogConverter { get; }

		/// <summary>
		/// Shows the converter's dialog and takes the picked value; false when cancelled.
		/// </summary>
		public bool ShowDialog()
		{
			object newValue;
			if (!DialogConverter.GetDialogValue(out newValue, Model))
			{
				return false;
			}
			Value = newValue;
			return true;
		}
	}

	/// <summary>
	/// A value picked from the converter's list.
	/// </summary>
	public class CmdAttributeEnumerableValueViewModel : CmdAttributeValueViewModel
	{
		private ObservableCollection<SourceItem> source;

		public CmdAttributeEnumerableValueViewModel(CmdEditorBuilderModel model, IAttributeEnumerableValueConverter converter)
			: base(model, converter)
		{
			EnumerableConverter = converter;
			IsReadOnly = true;
		}

		public IAttributeEnumerableValueConverter EnumerableConverter { get; }

		public ObservableCollection<SourceItem> Source
		{
			get { return source ?? (source = EnumerableConverter.GetEnumerableSource(Model) ?? new ObservableCollection<SourceItem>()); }
		}

		/// <summary>
		/// The item whose Key is the current value; setting it writes the item's Key.
		/// </summary>
		public SourceItem SelectedItem
		{
			get
			{
				object value = Value;
				return Source.FirstOrDefault(item => Equals(item.Key, value));
			}
			set
			{
				if (value != null)
				{
					Value = value.Key;
					OnPropertyChanged("SelectedItem");
				}
			}
		}

		public override string Text
		{
			get
			{
				SourceItem item = SelectedItem;
				return item != null ? item.ToString() : base.Text;
			}
			set
			{
				SourceItem item = Source.FirstOrDefault(i => string.Equals(i.ToString(), value, StringComparison.CurrentCultureIgnoreCase));
				if (item != null)
				{
					SelectedItem = item;
				}
			}
		}
	}

	/// <summary>
	/// One attribute (option) of the command: its name, whether it is switched on, and the view
	/// model of its value (null for a switch without a value).
	/// </summary>
	public class CmdAttributeViewModel : INotifyPropertyChanged
	{
		public CmdAttributeViewModel(CmdEditorBuilderModel model, string key, string name, CmdAttributeValueViewModel value,
			CmdAttributeViewModel parent, bool isRequired, bool isVisible, AttributeDependebcyCheker dependencyChecker)
		{
			Model = model ?? throw new ArgumentNullException(nameof(model));
			Key = key ?? throw new ArgumentNullException(nameof(key));
			Name = string.IsNullOrEmpty(name) ? key : name;
			ValueViewModel = value;
			Parent = parent;
			IsRequired = isRequired;
			IsVisible = isVisible;
			DependencyChecker = dependencyChecker;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public CmdEditorBuilderModel Model { get; }

		/// <summary>
		/// The option name on the command line.
		/// </summary>
		public string Key { get; }

		/// <summary>
		/// The name shown in the editor.
		/// </summary>
		public string Name { get; }

		public CmdAttributeValueViewModel ValueViewModel { get; }

		public CmdAttributeViewModel Parent { get; }

		/// <summary>
		/// Always switched on; the user cannot switch it off.
		/// </summary>
		public bool IsRequired { get; }

		public bool IsVisible { get; }

		public AttributeDependebcyCheker DependencyChecker { get; }

		/// <summary>
		/// Switched on: written to the command text (kept in the model's AttributesToEnabledStatus).
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				bool enabled;
				return Model.AttributesToEnabledStatus.TryGetValue(Key, out enabled) && enabled;
			}
			set
			{
				if (IsRequired)
				{
					value = true;
				}
				if (IsEnabled == value && Model.AttributesToEnabledStatus.ContainsKey(Key))
				{
					return;
				}
				Model.AttributesToEnabledStatus[Key] = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabled"));
			}
		}

		/// <summary>
		/// Whether the user may switch it on or off now: never when required; an attribute that is
		/// off may be switched on only while its parent (if any) is on and its dependency checker
		/// (if any) allows it.
		/// </summary>
		public bool CanChange
		{
			get
			{
				if (IsRequired)
				{
					return false;
				}
				if (IsEnabled)
				{
					return true;
				}
				if (Parent != null && !Parent.IsEnabled)
				{
					return false;
				}
				return DependencyChecker == null || DependencyChecker.IsSatisfied(Model);
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
