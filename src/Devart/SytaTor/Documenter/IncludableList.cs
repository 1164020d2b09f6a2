using System.Collections.Generic;
using System.ComponentModel;

namespace Devart.SytaTor.Documenter
{
	public class IncludableList<T> : List<T>, IIncludable , INotifyPropertyChanged
	{
		private bool _included;

		/// <summary>
		/// Initializes a new instance of the <see cref="List&lt;T&gt;"/> class that is empty and has the specified initial capacity.
		/// </summary>
		/// <param name="capacity">The number of elements that the new list can initially store.</param>
		public IncludableList(int capacity)
			: base(capacity)
		{
			Included = true;
		}

		/// <summary>
		/// Gets or sets a value indicating whether included.
		/// </summary>
		/// <value><c>true</c> if included; otherwise, <c>false</c>.</value>
		public bool Included
		{
			get { return _included; }
			set
			{
				if (_included != value)
				{
					_included = value;
					OnPropertyCahnged("Included");
				}
			}
        }

        /// <summary>
        /// Raised only when the value actually changes.
        /// </summary>
        protected void OnPropertyCahnged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
	}
}
