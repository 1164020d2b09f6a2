/*
 * Presents a documented collection as a view model, reading its child models from the member whose
 * name equals Name. BindModel rebuilds a description editor for each child and registers it with
 * the nested save command under the child's model key. It then binds toggles for the collection
 * member and for the section tree. A save button's parameter carries that key behind a "btnSave_"
 * prefix, so Execute can find the child and publish it with ObjectSelectedEvent. Property changes
 * on children are re-raised on the collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Devart.SytaTor.Documenter.BindingFabric.Helpers;
using Devart.SytaTor.Documenter.SectionToInclude;
using Devart.Shell;
using Devart.Shell.Common;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.ViewModel
{
	public class CollectionViewModel : ObjectViewModel, IDocModelCollection
	{
		private List<ObjectViewModel> foldedViewModels;
		public CollectionViewModel(IDocModel model, IIncludedSection includedSection, IEventAggregator events) : base(model, includedSection, events)
		{
			// foldedViewModels must exist before the save command is built, because the command's
			// constructor reads the list's count. FillSectionsToInclude is virtual, so an override
			// runs here, before any derived constructor body.
			foldedViewModels = new List<ObjectViewModel>(10);
			SaveDescriptionCommand = new DescriptionSaveCommand(this, events);
			FillSectionsToInclude();
		}

		public int ObjectsCount
		{
			get { return Objects.Count(); }
		}

		public IEnumerable<IDocModel> Objects
		{
			get
			{
				// A missing member yields an empty sequence. A member that is present must hold an
				// IEnumerable<IDocModel>, or the cast throws.
				IProperty objectsMember = GetMember(Name);
				if (objectsMember == null)
					return Enumerable.Empty<IDocModel>();
				return (IEnumerable<IDocModel>)objectsMember.Value;
			}
		}

		public IEnumerator<IDocModel> GetEnumerator() => Objects.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// Walks the property tree depth-first. A property whose value is itself a property list
		/// gets a CheckState toggle only when it is IIncludable, and then its children are bound.
		/// Every leaf property gets a toggle. Example: group G, not includable, holding leaves A
		/// and B binds toggles for A and B only.
		/// </summary>
		public static void BindSectionsToInclude(DataBinding binding, IEnumerable<IProperty> sections)
		{
			foreach (IProperty memberInfo in sections)
			{
				IEnumerable<IProperty> nestedSections = memberInfo.Value as IEnumerable<IProperty>;
				if (nestedSections != null)
				{
					if (memberInfo is IIncludable)
						DocumentBindingExtensions.BindToggle(binding, memberInfo, DocumentBindingExtensions.PropertyKey(memberInfo), "CheckState");
					BindSectionsToInclude(binding, nestedSections);
				}
				else
					DocumentBindingExtensions.BindToggle(binding, memberInfo, DocumentBindingExtensions.PropertyKey(memberInfo), "CheckState");
			}
		}

		public override void BindModel(DataBinding binding)
		{
			// Both the child list and the command's key map are emptied first, so binding again
			// does not register a key twice; Dictionary.Add would throw on a duplicate.
			foldedViewModels.Clear();
			IDocModelCollection view = this;
			DescriptionSaveCommand saveCommand = (DescriptionSaveCommand)SaveDescriptionCommand;
			saveCommand.ClearViewModels();
			foreach (IDocModel memberInfo in view.Objects)
			{
				if (memberInfo.GetMember("Description") != null)
				{
					ObjectViewModel subItem = new ObjectViewModel(memberInfo, null, Events);
					subItem.PropertyChanged += OnChildPropertyChanged;
					foldedViewModels.Add(subItem);
					string key = DocumentBindingExtensions.ModelKey(memberInfo);
					saveCommand.RegisterViewModel(key, subItem);
					DocumentBindingExtensions.BindText(binding, subItem, key, "Description");
				}
			}
			BindObjectsMember(binding);
			IProperty sectionsToIncludeMember = view.GetMember("SectionsToInclude");
			if (sectionsToIncludeMember != null)
				BindSectionsToInclude(binding, (IEnumerable<IProperty>)sectionsToIncludeMember.Value);
		}

		internal void SetSectionIncluded(IDocModel doc, string name, bool bElementInSection)
		{
			IncludedSection.Add(CreateUid(doc, name, "Properties"), bElementInSection);
		}

		protected virtual void FillSectionsToInclude()
		{
			IDictionary<IDocModelCollection, Section> collSections = new Dictionary<IDocModelCollection, Section>();
			SectionToIncludeUtils.CreateSectionsToInclude(collSections, this);
			// The sections property is added only when at least one collection produced a section,
			// and its changes raise this view model's PropertyChanged.
			if (collSections.Count > 0)
			{
				Property propertyCollColl = SectionToIncludeUtils.CreateSectionsToIncludeProperty(collSections);
				SectionToIncludeUtils.SubscribeToPropertyChanged(propertyCollColl, OnPropertyChanged);
				AddMember(propertyCollColl);
			}
		}

		protected void BindObjectsMember(DataBinding binding)
		{
			IProperty objectsMember = GetMember(Name);
			IIncludable includableObject = objectsMember as IIncludable;
			// No toggle is bound when the member is absent or is not IIncludable.
			if (includableObject != null)
				DocumentBindingExtensions.BindToggle(binding, objectsMember, DocumentBindingExtensions.IncludableKey(includableObject), "Included");
		}

		private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(e.PropertyName);
		}

		#region DescriptionSaveCommand
		private class DescriptionSaveCommand : ICommand
		{
			private readonly IEventAggregator events;

			private readonly Dictionary<string, ObjectViewModel> keyValues;

			public DescriptionSaveCommand(CollectionViewModel collection, IEventAggregator events)
			{
				this.events = events;
				this.keyValues = new Dictionary<string, ObjectViewModel>(collection.foldedViewModels.Count);
			}


			public void RegisterViewModel(string key, ObjectViewModel viewModel)
			{
				keyValues.Add(key, viewModel);
			}

			public void ClearViewModels()
			{
				keyValues.Clear();
			}

			#region ICommand Members

			public bool CanExecute(object parameter)
			{
				return true;
			}

			public event EventHandler CanExecuteChanged;

			public void Execute(object parameter)
			{
				// Example: parameter "btnSave_K1" becomes key "K1". A non-string parameter fails
				// the cast. A key not registered since the last ClearViewModels throws
				// KeyNotFoundException.
				string dataKey = ((string)parameter).Replace("btnSave_", string.Empty);
				events.GetEvent<ObjectSelectedEvent>().Publish(keyValues[dataKey]);
			}

			#endregion
		}
		#endregion
	}
}
