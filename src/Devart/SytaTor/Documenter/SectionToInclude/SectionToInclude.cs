using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Devart.SytaTor.Documenter.SectionToInclude
{
	/// <summary>
	/// One section (a member such as Columns or Indexes) of the objects of one or more collections,
	/// included or excluded for all of them at once.
	/// </summary>
	public class PropertyHolder : IProperty, IIncludable, INotifyPropertyChanged
	{
		private bool included;

		public PropertyHolder(string name, string displayName, IEnumerable<IDocModelCollection> sourceList)
		{
			Name = name;
			DisplayName = displayName;
			SourceList = sourceList.ToList();
			included = SourceList.SelectMany(c => c.Objects).Select(o => o.GetMember(name)).OfType<IIncludable>().All(m => m.Included);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string Name { get; private set; }

		public string DisplayName { get; private set; }

		public object Value { get; set; }

		public PresentationType PresentationType
		{
			get { return PresentationType.SectionsToInclude; }
		}

		public bool Visible
		{
			get { return true; }
		}

		/// <summary>
		/// The collections whose objects hold the section.
		/// </summary>
		public IList<IDocModelCollection> SourceList { get; private set; }

		/// <summary>
		/// Includes or excludes the section in every object of the source collections.
		/// </summary>
		public bool Included
		{
			get { return included; }
			set
			{
				if (included == value)
				{
					return;
				}
				included = value;
				foreach (IIncludable member in SourceList.SelectMany(c => c.Objects).Select(o => o.GetMember(Name)).OfType<IIncludable>())
				{
					member.Included = value;
				}
				OnPropertyChanged("Included");
				OnPropertyChanged("CheckState");
			}
		}

		/// <summary>
		/// The check box state the preview page binds to.
		/// </summary>
		public bool CheckState
		{
			get { return Included; }
			set { Included = value; }
		}

		private void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}

	/// <summary>
	/// The sections of the objects of one collection.
	/// </summary>
	public class Section : IProperty
	{
		public Section(IDocModelCollection collection, IEnumerable<PropertyHolder> holders)
		{
			Name = collection.Name;
			DisplayName = collection.DisplayName;
			Value = holders.ToList();
		}

		public string Name { get; private set; }

		public string DisplayName { get; private set; }

		public object Value { get; set; }

		public PresentationType PresentationType
		{
			get { return PresentationType.SectionsToInclude; }
		}

		public bool Visible
		{
			get { return true; }
		}
	}

	/// <summary>
	/// Builds the "sections to include" of a collection page.
	/// </summary>
	public static class SectionToIncludeUtils
	{
		/// <summary>
		/// Adds a section list for the collection, and for each of its member collections that holds
		/// objects, naming the includable members its objects have.
		/// </summary>
		public static void CreateSectionsToInclude(IDictionary<IDocModelCollection, Section> sections, IDocModelCollection collection)
		{
			var collections = new List<IDocModelCollection> { collection };
			collections.AddRange(collection.Members.Select(m => m.Value).OfType<IDocModelCollection>());
			foreach (IDocModelCollection source in collections.Where(c => c.ObjectsCount > 0))
			{
				var names = new List<IProperty>();
				foreach (IProperty member in source.Objects.SelectMany(o => o.Members))
				{
					if (member is IIncludable && member.Visible && member.Name != "Description" && names.All(n => n.Name != member.Name))
					{
						names.Add(member);
					}
				}
				if (names.Count > 0)
				{
					sections[source] = new Section(source, names.Select(n => new PropertyHolder(n.Name, n.DisplayName, new[] { source })));
				}
			}
		}

		/// <summary>
		/// The member that holds the sections: the sections of one collection directly, or one list
		/// per collection.
		/// </summary>
		public static Property CreateSectionsToIncludeProperty(IDictionary<IDocModelCollection, Section> sections)
		{
			object value = sections.Count == 1 ? sections.Values.First().Value : sections.Values.Cast<IProperty>().ToList();
			return new Property("SectionsToInclude", value, PresentationType.SectionsToInclude, true, DocumenterSR.ObjectTypes);
		}

		/// <summary>
		/// Subscribes the handler to every section holder below the property.
		/// </summary>
		public static void SubscribeToPropertyChanged(IProperty property, PropertyChangedEventHandler handler)
		{
			foreach (IProperty item in (IEnumerable<IProperty>)property.Value)
			{
				var holder = item as PropertyHolder;
				if (holder != null)
				{
					holder.PropertyChanged += handler;
				}
				else if (item.Value is IEnumerable<IProperty>)
				{
					SubscribeToPropertyChanged(item, handler);
				}
			}
		}
	}
}
