/*
 * Wraps a document model object for the documenter UI. Its properties and members are copied into
 * wrapper objects, nested include lists and table rows are wrapped in turn (rows as child
 * ObjectViewModels), and every wrapper reports changes back here. When an Included flag changes,
 * OnPropertyChanged builds a uid string for the affected item and records it in the shared
 * IIncludedSection, and mirrors the top-level flag to the model. BindModel and BindCommands then
 * map the wrapped items to toggle, text and save-button bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Devart.SytaTor.Documenter.Properties;
using Devart.SytaTor.Documenter.Resources;
using Devart.SytaTor.Documenter.SectionToInclude;
using Devart.Shell;
using Devart.Shell.Common;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.ViewModel
{
	public class ObjectViewModel : ViewModelBase, IDocModel, IBindable
	{
		#region Fields

		private IncludableList<IProperty> _properties;
		private List<IProperty> _members;
		private DocModel _model;

		private ICommand _saveDescriptionCommand;
		private IIncludedSection _includedSection;

		private IEventAggregator _events;

		#endregion

		#region Constructors

		/// <summary>
		/// Events and IncludedSection are set before WrapModel because WrapModel hands both to the
		/// child view models it creates for table rows. The top-level list handler is attached only
		/// after wrapping, so copying the model's Included flag during wrapping is not reported.
		/// </summary>
		public ObjectViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events)
		{
			Events = events;
			SaveDescriptionCommand = new DescriptionCommand(this, events);
			Model = (DocModel)model;
			IncludedSection = includedSection;
			_properties = new IncludableList<IProperty>(10);
			_members = new List<IProperty>(10);
			WrapModel(this, model);
			_properties.PropertyChanged += OnPropertyChanged;
		}

		#endregion

		public string Name
		{
			get { return Model.Name; }
		}

		public string DisplayName
		{
			get { return Model.DisplayName; }
		}

		public int ImageId
		{
			get { return Model.ImageId; }
		}

		public string ObjectType
		{
			get { return Model.ObjectType; }
		}

		public IDocModel Owner
		{
			get { return Model.Owner; }
		}

		public IEnumerable<IProperty> Properties
		{
			get
			{
				return _properties;
			}
		}

		public IEnumerable<IProperty> Members
		{
			get
			{
				return _members;
			}
		}

		public DocModel Model
		{
			get
			{
				return _model;
			}

			private set
			{
				_model = value;
			}
		}

		protected ICommand SaveDescriptionCommand
		{
			get { return _saveDescriptionCommand; }
			set { _saveDescriptionCommand = value; }
		}

		protected IIncludedSection IncludedSection
		{
			get { return _includedSection; }
			private set { _includedSection = value; }
		}

		protected IEventAggregator Events
		{
			get { return _events; }
			set { _events = value; }
		}

		#region Methods

		#region Overridable

		/// <summary>
		/// Adds a toggle for each visible property, keyed by its name. The list itself gets a
		/// toggle only when at least one property is visible.
		/// </summary>
		public virtual void BindModel(DataBinding binding)
		{
			var hasIncluded = false;
			foreach (var property in Properties)
			{
				if (!property.Visible) continue;
				hasIncluded = true;
				DocumentBindingExtensions.BindToggle(binding, property, property.Name, "Included");
			}

			if (hasIncluded)
				DocumentBindingExtensions.BindToggle(binding, Properties, DocumentBindingExtensions.IncludableKey((IIncludable)Properties), "Included");

			BindMembers(binding);
		}

		/// <summary>
		/// A save button is bound for each table row that has a visible Description member, under
		/// "btnSave_" plus the row's model key. A row that is an ObjectViewModel uses its own
		/// command, so the published object is that row and not this one.
		/// </summary>
		public virtual void BindCommands(CommandsBinding binding)
		{
			foreach (var member in Members)
			{
				if (!member.Visible)
					continue;

				if (member.PresentationType == PresentationType.Table || member.PresentationType == PresentationType.TableNameDescription)
				{
					var columns = member.Value as IEnumerable<IDocModel>;
					if (columns == null)
						continue;

					foreach (var col in columns)
					{
						var description = col.GetMember("Description");
						if (description == null || !description.Visible)
							continue;

						var objModel = col as ObjectViewModel;
						binding.Add("btnSave_" + DocumentBindingExtensions.ModelKey(col), objModel == null ? SaveDescriptionCommand : objModel.SaveDescriptionCommand);
					}
				}
				else if (member.PresentationType == PresentationType.Textual && member.Name == "Description" && member.Visible)
					binding.Add("btnSave_" + DocumentBindingExtensions.PropertyKey(member), SaveDescriptionCommand);
			}
		}

		public void AddProperty(IProperty property)
		{
			_properties.Add(property);
		}

		public void AddMember(IProperty member)
		{
			_members.Add(member);
		}

		#endregion

			

		/// <summary>
		/// Returns the first property with that name, or null; with duplicate names the earlier one
		/// wins.
		/// </summary>
		public IProperty GetProperty(string name)
		{
			return _properties.FirstOrDefault(p => p.Name == name);
		}

		public IProperty GetMember(string name)
		{
			return _members.FirstOrDefault(p => p.Name == name);
		}

		#region Helpers

		/// <summary>
		/// Only Table members get per-row description text bindings. TableNameDescription rows are
		/// bound for save commands in BindCommands but get no text binding here. PropertyTable
		/// members are expected to hold an IList&lt;IProperty&gt;.
		/// </summary>
		protected void BindMembers(DataBinding binding)
		{
			foreach (var member in Members)
			{
				if (!member.Visible)
					continue;

				var storable = member as IIncludable;
				if (storable != null)
					DocumentBindingExtensions.BindToggle(binding, member, DocumentBindingExtensions.IncludableKey(storable), "Included");

				if (member.PresentationType == PresentationType.Table)
				{
					var columns = member.Value as IEnumerable<IDocModel>;
					if (columns != null)
					{
						foreach (var col in columns)
						{
							var description = col.GetMember("Description");
							if (description != null)
								DocumentBindingExtensions.BindText(binding, col, DocumentBindingExtensions.ModelKey(col), description.Name);
						}
					}
				}
				else if (member.PresentationType == PresentationType.PropertyTable)
				{
					var properties = member.Value as IList<IProperty>;
					foreach (var prop in properties)
						if (prop.Visible)
							DocumentBindingExtensions.BindToggle(binding, prop, prop.Name, "Included");
				}

				else if (member.PresentationType == PresentationType.Textual)
					DocumentBindingExtensions.BindText(binding, this, DocumentBindingExtensions.PropertyKey(member), member.Name);
			}
		}

		/// <summary>
		/// Properties and members are merged into one list so one loop wraps both, and
		/// firstMemberIndex sends each wrapper back to the right collection. For example, 3
		/// properties and 2 members give indices 0–2 to AddProperty and 3–4 to AddMember.
		/// </summary>
		protected void WrapModel(IDocModel wrapper, IDocModel model)
		{
			((IIncludable)wrapper.Properties).Included = ((IIncludable)model.Properties).Included;

			var propertiesAndMembers = new List<IProperty>(model.Properties);
			var firstMemberIndex = propertiesAndMembers.Count;
			propertiesAndMembers.AddRange(model.Members);

			for (var i = 0; i < propertiesAndMembers.Count; i++)
			{
				var property = propertiesAndMembers[i];
				// Top-level wrappers get a null owner, which OnPropertyChanged turns into the
				// "Properties" owner in the uid.
				IProperty prop = property is IIncludable ? new IncludablePropertyWrapper(property, null) : new PropertyWrapper(property, null);
				var includableList = property.Value as IncludableList<IProperty>;
				if (includableList != null)
				{
					// Child wrappers take the parent property's name as owner, so their uids are
					// grouped under that property rather than "Properties".
					var wrappedList = new IncludablePropertyList(includableList);
					prop.Value = wrappedList;

					wrappedList.PropertyChanged += OnPropertyChanged;
					for (var j = 0; j < includableList.Count; j++)
					{
						var property2 = includableList[j];
						IProperty prop2 = property2 is IIncludable ? new IncludablePropertyWrapper(property2, property.Name) : new PropertyWrapper(property2, property.Name);
						((INotifyPropertyChanged)prop2).PropertyChanged += OnPropertyChanged;
						wrappedList.Add(prop2);
					}
				}

				// Table rows are replaced by child ObjectViewModels that share this
				// IncludedSection and Events, so Included changes in rows reach the same selection
				// map.
				if (property.PresentationType == PresentationType.Table || property.PresentationType == PresentationType.TableNameDescription)
				{
					var columns = property.Value as IList<IDocModel>;
					if (columns != null)
					{
						var col = new List<IDocModel>(columns.Count);
						prop.Value = col;
						foreach (var cl in columns)
							col.Add(new ObjectViewModel(cl, IncludedSection, Events));
					}
				}

				if (i < firstMemberIndex)
					wrapper.AddProperty(prop);
				else
					wrapper.AddMember(prop);
				((INotifyPropertyChanged)prop).PropertyChanged += OnPropertyChanged;
			}
		}


		protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Keeps the model's top-level Included flag in step with the wrapper list whenever the
			// list raises any change.
			if (sender == Properties)
				((IIncludable)Model.Properties).Included = ((IIncludable)Properties).Included;

			if (e.PropertyName == "Included")
			{
				var holder = sender as PropertyHolder;
				// Any sender that raises an "Included" change must implement IIncludable, or this
				// cast throws.
				var included = (IIncludable)sender;
				string uid;
				if (holder != null)
				{
					// A PropertyHolder stands for several models, so one uid entry is written per
					// model in its source list.
					foreach (IDocModelCollection model in holder.SourceList)
						IncludedSection.Add(CreatePropertyUid(model, holder, "Properties"), included.Included);
				}
				else
				{
					var property = sender as PropertyWrapper;
					// IncludablePropertyWrapper derives from PropertyWrapper, so includable
					// properties take this branch. For example, a property named Name with owner
					// Columns yields the uid "<model uid>.Columns[Name]".
					if (property != null)
						uid = CreatePropertyUid(Model, property, string.IsNullOrEmpty(property.Owner) ? "Properties" : property.Owner);
					else
					{
						// In this branch the sender is a wrapped list. It is matched by reference
						// against property and member values to find the property that owns it.
						// The top-level list, or a list with no owner, maps to
						// "Properties[Properties]".
						var listOwner = sender == Properties ? null : _properties.Concat(_members).FirstOrDefault(p => p.Value == sender);
						uid = listOwner == null ? CreateUid(Model, "Properties", "Properties") : CreateUid(Model, listOwner.Name, listOwner.Name);
					}
					IncludedSection.Add(uid, included.Included);
				}
			}

			// Every change, Included or not, is forwarded under its own name to this view model's
			// listeners.
			OnPropertyChanged(e.PropertyName);
		}

		/// <summary>
		/// Builds "&lt;model uid&gt;.&lt;owner&gt;[&lt;propertyName&gt;]"; for example, model uid
		/// U, owner Properties and name Size give "U.Properties[Size]".
		/// </summary>
		protected static string CreateUid(IDocModel model, string propertyName, string owner)
		{
			var stringBuilder = new System.Text.StringBuilder(10);
			stringBuilder.Append(UidHelper.CreateUid(model)).AppendFormat(".{0}[{1}]", owner, propertyName);
			return stringBuilder.ToString();
		}

		private static string CreatePropertyUid(IDocModel model, IProperty property, string owner = "Properties")
		{
			return CreateUid(model, property.Name, owner);
		}
		#endregion

		#endregion

		/// <summary>
		/// The command can always run and ignores its parameter. Execute publishes
		/// ObjectSelectedEvent carrying the owning view model. CanExecuteChanged is never raised.
		/// </summary>
		private class DescriptionCommand : ICommand
		{
			private IEventAggregator _events;
			private ObjectViewModel _owner;

			public DescriptionCommand(ObjectViewModel owner, IEventAggregator events)
			{
				_events = events;
				_owner = owner;
			}

			public event EventHandler CanExecuteChanged;

			public bool CanExecute(object parameter)
			{
				return true;
			}

			public void Execute(object parameter)
			{
				_events.GetEvent<ObjectSelectedEvent>().Publish(_owner);
			}
		}
	}
}
