/*
 * A property list whose Included flag is stored on a separate IncludableList, which it reads and
 * writes through, raising a change event only when the flag actually changes. The constructor
 * keeps only the reference, so this list's own items start empty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
	internal class IncludablePropertyList : List<IProperty>, IIncludable, INotifyPropertyChanged
	{
		#region Constructors

		public IncludablePropertyList(IncludableList<IProperty> list)
		{
			this._list = list;
		}

		#endregion Constructors

		#region Properties

		public bool Included
		{
			get { return this._list.Included; }
			set
			{
				if (this._list.Included != value)
				{
					this._list.Included = value;
					this.RaisePropertyChanged("Included");
				}
			}
		}

		#endregion Properties

		#region Protected methods
		
		protected void RaisePropertyChanged(string propertyName)
		{
			// Skips raising the event when nothing has subscribed.
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion Protected methods

		#region Fields

		private IncludableList<IProperty> _list;

		#endregion Fields

		#region INotifyPropertyChanged members

			/// <summary>
			/// Occurs when a property value changes.
			/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
