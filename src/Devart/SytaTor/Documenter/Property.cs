using System.Diagnostics;
using System;

namespace Devart.SytaTor.Documenter
{
    [DebuggerDisplay("{Name}: {Value} ({PresentationType})")]
	public class Property : IProperty
	{
		private bool _visible;
		private string _name;
		private object _value;
		private PresentationType _presentationType;
		private string _displayName;

		/// <summary>
		/// Initializes a new instance of the <see cref="Property"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		/// <param name="presentationType">Type of the presentation.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		public Property(String name, Object value, PresentationType presentationType, Boolean visible, String displayName)
		{
			// The name is set only here and cannot change afterwards.
			Name = name;
			Value = value;
			Visible = visible;
			PresentationType = presentationType;
			DisplayName = displayName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Property"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		/// <param name="presentationType">Type of the presentation.</param>
		public Property(String name, Object value, PresentationType presentationType, String displayName)
			: this(name, value, presentationType, true, displayName)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Property"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		public Property(String name, Object value, Boolean visible)
			: this(name, value, PresentationType.Property, visible, string.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Property"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public Property(String name, Object value)
			: this(name, value, PresentationType.Property, true, string.Empty)
		{
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		public string Name
		{
			get { return _name; }
			private set { _name = value; }
		}

		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public PresentationType PresentationType
		{
			get { return _presentationType; }
			set { _presentationType = value; }
		}

		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}
	}
}
