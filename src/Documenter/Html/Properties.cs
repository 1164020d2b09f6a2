/*
 * Wraps a document property so the UI can replace its value without changing the original. Value
 * is copied once at construction, and later sets affect only the wrapper and raise "Value".
 * IncludablePropertyWrapper passes Included through to the inner property and raises "Included"
 * only when it actually changes.
 */
using Devart.SytaTor.Documenter;
using Devart.Shell.Common;

namespace Documenter.Html
{
	/// <summary>
	/// Property to store
	/// </summary>
	internal class PropertyWrapper : ViewModelBase, IProperty
	{
		private object _value;
		private IProperty _baseProperty;
		private string _owner;

		public PropertyWrapper(IProperty property, string owner)
		{
			SetInnerProperty(property);
			_value = GetInnerProperty().Value;
			Owner = owner;
		}

		#region Properties

		protected IProperty GetInnerProperty()
		{
			return _baseProperty;
		}

		private void SetInnerProperty(IProperty property)
		{
			_baseProperty = property;
		}

		public bool Visible
		{
			get { return GetInnerProperty().Visible; }
		}

		public string Name
		{
			get { return GetInnerProperty().Name; }
		}

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				// The comparison is by reference, so setting an equal but separate object still
				// raises a change.
				if (_value != value)
				{
					_value = value;
					OnPropertyChanged("Value");
				}
			}
		}

		public string Owner
		{
			get { return _owner; }
			private set { _owner = value; }
		}

		public PresentationType PresentationType
		{
			get { return GetInnerProperty().PresentationType; }
		}

		public string DisplayName
		{
			get { return GetInnerProperty().DisplayName; }
		}

		#endregion
	}

	/// <summary>
	/// Property with "Included" flag
	/// </summary>
	internal class IncludablePropertyWrapper : PropertyWrapper, IIncludable
	{
		public IncludablePropertyWrapper(IProperty property, string owner)
			: base(property, owner)
		{
		}

		public bool Included
		{
			get { return ((IIncludable)GetInnerProperty()).Included; }
			set
			{
				// The inner property must implement IIncludable, or the cast throws.
				IIncludable incl = (IIncludable)GetInnerProperty();
				if (incl != null && incl.Included != value)
				{
					incl.Included = value;
					OnPropertyChanged("Included");
				}
			}
		}
	}
}
