using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// A documented object whose fixed attributes (Id, Name, Owner, ObjectType) are stored as named
	/// properties looked up by name.
	/// </summary>
	[DebuggerDisplay("{ObjectType}: {Name}")]
	public class DocModel : IDocModel, IIncludable
	{
		private bool _included;
		private string _displayName;
		private int _imageId;
		private List<IProperty> _dobModelMembers = new List<IProperty>(10);
		private IncludableList<IProperty> _docModelProperties = new IncludableList<IProperty>(5);

		/// <summary>
		/// Initializes a new instance of the <see cref="DocModel"/> class.
		/// </summary>
		/// <param name="objectType">Type of the object.</param>
		public DocModel(String objectType)
		{
			AddProperty(new Property("Id", null, PresentationType.Property, false, null));
			AddProperty(new Property("Name", string.Empty, PresentationType.Property, false, DocumenterSR.NameProperty));
			AddProperty(new Property("Owner", null, PresentationType.Property, false, null));
			AddProperty(new Property("ObjectType", objectType, PresentationType.Property, false, null));
			ImageId = 1000;
		}

		/// <summary>
		/// Gets or sets a value indicating whether included.
		/// </summary>
		public bool Included
		{
			get { return _included; }
			set { _included = value; }
		}

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		public string Id
		{
			get { return (string)GetProperty("Id").Value; }
			set { GetProperty("Id").Value = value; }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public String Name
		{
			// Name is stored as an object, and a null value gives a null name.
			get {var name = GetProperty("Name").Value; if (name != null) return name.ToString(); return null; }
			// Setting Name also overwrites DisplayName. Set DisplayName afterwards if it must
			// differ.
			set {GetProperty("Name").Value = value; DisplayName = value; }
		}

		/// <summary>
		/// Gets or sets the owner.
		/// </summary>
		/// <value>The owner.</value>
		public IDocModel Owner
		{
			// A value that is an IDocModel but not a DocModel reads back as null.
			get { return GetProperty("Owner").Value as DocModel; }
			set {GetProperty("Owner").Value = value; }
		}

		/// <summary>
		/// Gets the type of the object.
		/// </summary>
		/// <value>The type of the object.</value>
		public string ObjectType
		{
			// This throws if the ObjectType property was given a null value in the constructor.
			get { return GetProperty("ObjectType").Value.ToString(); }
		}

		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}

		/// <summary>
		/// Gets or sets the image id.
		/// </summary>
		public int ImageId
		{
			get { return _imageId; }
			set { _imageId = value; }
		}

		/// <summary>
		/// Gets the properties.
		/// </summary>
		public IEnumerable<IProperty> Properties
		{
			get { return _docModelProperties; }
		}

		/// <summary>
		/// Gets the members.
		/// </summary>
		public IEnumerable<IProperty> Members
		{
			get { return _dobModelMembers; }
		}

		public void AddProperty(IProperty property)
		{
			_docModelProperties.Add(property);
		}

		public void InsertProperty(int index, IProperty property)
		{
			_docModelProperties.Insert(index, property);
		}

		/// <summary>
		/// A collection added as a member is re-parented to this model.
		/// </summary>
		public void AddMember(IProperty property)
		{
			var collection = property.Value as DocModelCollection;
			if (collection != null)
			{
				collection.Owner = this;
			}
			_dobModelMembers.Add(property);
		}

		public void InsertMember(int index, IProperty property)
		{
			var collection = property.Value as DocModelCollection;
			if (collection != null)
			{
				collection.Owner = this;
			}
			_dobModelMembers.Insert(index, property);
		}

		public IProperty GetProperty(string name)
		{
			// Returns the first property with this name, or null if none has it. Callers that
			// dereference the result assume the property exists.
			return _docModelProperties.FirstOrDefault(p => p.Name == name);
		}

		public IProperty GetMember(string name)
		{
			return _dobModelMembers.FirstOrDefault(p => p.Name == name);
		}

		public override int GetHashCode()
		{
			// Without an Id, the hash falls back to object identity, so setting Id later changes
			// the hash of an object already stored in a hash set.
			if (string.IsNullOrEmpty(Id))
			{
				return base.GetHashCode();
			}

			return Id.GetHashCode();
		}

        /// <summary>
        /// Moves this model's property and member objects into docModel; they are shared, not
        /// cloned. Member collections are re-parented to docModel, so this model no longer owns
        /// them.
        /// </summary>
        internal void CopyTo(DocModel docModel)
		{
			docModel._docModelProperties.Clear();
            docModel._dobModelMembers.Clear();
			
			foreach (var property in this._docModelProperties)
			{
				docModel._docModelProperties.Add(property);
			}
            foreach (var c in this._dobModelMembers)
            {
                var dmc = c.Value as IDocModelCollection;
                if (dmc != null)
                    dmc.GetProperty("Owner").Value = docModel;
                    
                docModel._dobModelMembers.Add(c);
            }
			docModel.DisplayName = this.DisplayName;
			docModel.Included = this.Included;
			docModel.ImageId = this.ImageId;
		}
	}
}
