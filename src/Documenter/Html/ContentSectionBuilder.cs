/*
 * Renders the body of one documentation section as a div of class content, built from an
 * IDocModel. Build writes the member named Description first, then the model's property collection
 * as a collapsible table, then every other visible member. Each member gets a body builder chosen
 * by its PresentationType, and that builder is wrapped in a CollapsiblePanelBuilder. The
 * includable flag selects an editing view that shows members whatever their Included flag is and
 * adds include checkboxes. The resources, image provider and script builder set here are passed to
 * the child builders, and Script members write into the script builder.
 */
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.Shell;

namespace Documenter.Html
{
	internal class ContentSectionBuilder : IElementBuilder
	{
		public ContentSectionBuilder() : this(null)
		{
		}

		/// <summary>
		/// Expandable and script-enabled default to true and includable to false, so a new instance
		/// renders the read-only view with toggles and copy buttons.
		/// </summary>
		public ContentSectionBuilder(IIocContainer container)
		{
			_iocContainer = container;

			SetExpandable(true);
			SetScriptEnabled(true);
		}

		private IIocContainer _iocContainer;

		private ILinkResolver _resources;

		private IHtmlImageProvider _imageProvider;

		private IScriptElementBuilder _scriptBuilder;

		private bool _isIncludable;

		private bool _isExpandable;

		private bool _isScriptEnabled;

		/// <summary>
		/// Must be set before Build, which reads from it the Description member, the Properties
		/// collection and the Members list.
		/// </summary>
		public IDocModel Model { get; set; }

		public ILinkResolver GetResources()
		{
			return _resources;
		}

		public void SetResources(ILinkResolver value)
		{
			_resources = value;
		}

		public IHtmlImageProvider GetImageProvider()
		{
			return _imageProvider;
		}

		public void SetImageProvider(IHtmlImageProvider value)
		{
			_imageProvider = value;
		}

		public IScriptElementBuilder GetScriptBuilder()
		{
			return _scriptBuilder;
		}

		public void SetScriptBuilder(IScriptElementBuilder value)
		{
			_scriptBuilder = value;
		}

		public bool IsIncludable()
		{
			return _isIncludable;
		}

		public void SetIncludable(bool value)
		{
			_isIncludable = value;
		}

		public bool IsExpandable()
		{
			return _isExpandable;
		}

		public void SetExpandable(bool value)
		{
			_isExpandable = value;
		}

		public bool IsScriptEnabled()
		{
			return _isScriptEnabled;
		}

		public void SetScriptEnabled(bool value)
		{
			_isScriptEnabled = value;
		}

		public void Build(TextWriter writer)
		{
			using (HtmlTextWriter _writer = HtmlWriterExtensions.CreateHtmlWriter(writer))
			{
				HtmlWriterExtensions.WriteOpenTagWithClass(_writer, "div", "content");
				_writer.Indent++;

				// Description is rendered ahead of the other members so it sits at the top, and
				// the loop below skips it by name.
				var property = Model.GetMember("Description");

				if (property != null && IsIncluded(property))
				{
					if (property.Visible)
					{
						// Child builders get the underlying TextWriter and wrap it in their own
						// HTML writer.
						GetElementBuilderWithoutDescription(property).Build(writer);
					}
				}

				_writer.WriteLine();

				// IsIncluded is asked of the collection itself, which counts as included when it
				// does not implement IIncludable.
				if (IsIncluded(Model.Properties))
				{
					// This is null when no property is visible, and then only the blank line is
					// written.
					var element = GetElementBuilderProperteis(Model.Properties);
					if (element != null)
					{
						element.Build(writer);
					}

					_writer.WriteLine();
				}

				foreach (var item in Model.Members)
				{
					// A member appears when it is visible, IsIncluded allows it, and it is not the
					// Description already written. Builders that come back null, which happens for
					// empty lists or tables, are skipped.
					if (item.Visible && IsIncluded(item) && item.Name != "Description")
					{
						var builder = GetElementBuilderWithoutDescription(item);
						if (builder != null)
						{
							builder.Build(writer);
							_writer.WriteLine();
						}
					}
				}

				_writer.Indent--;
				_writer.WriteEndTag("div");
			}
		}

		/// <summary>
		/// Wraps a PropertyTableBuilder2 over the collection in a panel titled Properties, or
		/// returns null when the table has no visible properties. With includable on and a
		/// collection that implements IIncludable, the panel gets a checkbox keyed by IncludableKey
		/// and starts collapsed when the collection is excluded.
		/// </summary>
		private IElementBuilder GetElementBuilderProperteis(IEnumerable<IProperty> collection)
		{
			PropertyTableBuilder2 table = new PropertyTableBuilder2(IsIncludable());

			table.SetImageProvider(GetImageProvider());
			table.SetLinkResolver(GetResources());
			table.List = collection;
			table.SetNameHeader(DocumenterSR.NameColumn);
			table.SetValueHeader(DocumenterSR.ValueColumn);
			table.SetCheckHeader(DocumenterSR.IncludeColumn);
			if (!table.HasVisibleProperties())
			{
				return null;
			}

			CollapsiblePanelBuilder header = new CollapsiblePanelBuilder();
			header.SetLinkResolver(GetResources());
			header.SetTitle(DocumenterSR.Properties);
			header.SetShowToggle(IsExpandable());

			IIncludable include = collection as IIncludable;
			if (include != null && IsIncludable())
			{
				header.SetCheckBoxId(DocumentBindingExtensions.IncludableKey(include));
				header.SetChecked(include.Included);
				header.SetCollapsed(!include.Included);
			}

			// The properties panel always shows an empty badge, while member panels show a count.
			header.SetBadgeText(string.Empty);
			header.SetBodyBuilder(table);

			return header;
		}

		/// <summary>
		/// Picks a body builder from the property's PresentationType and wraps it in a collapsible
		/// panel whose id is the property name and whose title is its display name. The list, table
		/// and name-description types return null when they have nothing to show, and
		/// SectionsToInclude returns null outside the editing view. For a type not matched here the
		/// body stays null and the panel is still returned.
		/// </summary>
		private IElementBuilder GetElementBuilderWithoutDescription(IProperty property)
		{
			IElementBuilder builder = null;

			string badgeText = string.Empty;

			if (property.PresentationType == PresentationType.ListOfIncluded || property.PresentationType == PresentationType.List)
			{
				ModelListBuilder2 table = new ModelListBuilder2();

				table.SetImageProvider(GetImageProvider());
				table.SetLinkResolver(GetResources());
				table.SetAlwaysLink(IsIncludable());
				// ListOfIncluded shows only included items and its badge counts only those, while
				// a plain List counts every item.
				table.SetFilterIncluded(property.PresentationType == PresentationType.ListOfIncluded);
				table.List = (IEnumerable<object>)property.Value;

				badgeText = GetBadgeText(table.List, table.GetFilterIncluded());

				builder = table;
				if (!table.HasIncludedItems())
				{
					return null;
				}
			}
			else if (property.PresentationType == PresentationType.PropertyTable)
			{
				PropertyTableBuilder2 table = new PropertyTableBuilder2(IsIncludable());

				table.SetImageProvider(GetImageProvider());
				table.SetLinkResolver(GetResources());
				table.List = (IEnumerable<object>)property.Value;
				table.SetNameHeader(DocumenterSR.NameColumn);
				table.SetValueHeader(DocumenterSR.ValueColumn);
				table.SetCheckHeader(DocumenterSR.IncludeColumn);

				builder = table;
				if (!table.HasVisibleProperties())
				{
					return null;
				}
			}
			else if (property.PresentationType == PresentationType.Script)
			{
				// The script builder is shared, and this sets its text to this property, so its
				// Text holds whichever script member was built last.
				GetScriptBuilder().Text = property.Value.ToString();
				ClipboardElementBuilder sc = new ClipboardElementBuilder(GetScriptBuilder());

				sc.SetShowCopyButton(IsScriptEnabled());
				sc.SetCurrentProperty(property);
				builder = sc;
			}
			else if (property.PresentationType == PresentationType.Table)
			{
				TableBuilder table = new TableBuilder(IsIncludable());
				table.SetImageProvider(GetImageProvider());
				table.SetLinkResolver(GetResources());
				table.List = (IEnumerable<object>)property.Value;
				badgeText = GetBadgeText(table.List, true);

				builder = table;
				if (!table.HasVisibleProperties())
				{
					return null;
				}
			}
			else if (property.PresentationType == PresentationType.TableNameDescription)
			{
				ModelListBuilder tableNameDescription = new ModelListBuilder();

				tableNameDescription.SetIncludeAll(IsIncludable());
				tableNameDescription.SetRenderContext(GetResources());
				tableNameDescription.List = (IEnumerable<object>)property.Value;
				badgeText = GetBadgeText(tableNameDescription.List, true);

				builder = tableNameDescription;
				if (!tableNameDescription.HasItems())
				{
					return null;
				}
			}
			else if (property.PresentationType == PresentationType.SectionsToInclude)
			{
				if (!IsIncludable())
				{
					// не возможно добавить элемент не в модели
					return null;
				}

				PropertyTableBuilder table = new PropertyTableBuilder(IsIncludable());
				table.SetRenderContext(GetResources());
				table.List = (IEnumerable<object>)property.Value;
				builder = table;
			}
			else if (property.PresentationType == PresentationType.Text)
			{
				InlineEditorBuilder editor = new InlineEditorBuilder();

				// In the editing view the text becomes an editable field keyed by PropertyKey,
				// with the display name as its placeholder.
				editor.SetIsEditing(IsIncludable());
				editor.Text = property.Value.ToString();
				editor.Id = DocumentBindingExtensions.PropertyKey(property);
				editor.SetPlaceholder(property.DisplayName);
				builder = editor;
			}
			else if (property.PresentationType == PresentationType.Code)
			{
				builder = new CodeSnippetBuilder() { Text = property.Value.ToString() };
			}

			CollapsiblePanelBuilder panel = new CollapsiblePanelBuilder();
			panel.SetLinkResolver(GetResources());
			panel.SetTitle(property.DisplayName);
			panel.Id = property.Name;
			panel.SetShowToggle(IsExpandable());

			// Only in the editing view, and only for IIncludable properties, does the panel get a
			// checkbox. Unlike the properties panel, it is not collapsed when excluded.
			IIncludable item = property as IIncludable;
			if (item != null && IsIncludable())
			{
				panel.SetCheckBoxId(DocumentBindingExtensions.IncludableKey(item));
				panel.SetChecked(item.Included);
			}
	
			panel.SetBadgeText(badgeText);
			panel.SetBodyBuilder(builder);

			return panel;
		}

		/// <summary>
		/// количество необходимое для отображения в самом заголовке 
		/// </summary>
		/// <param name="collection">Коллекция</param>
		/// <param name="isIncludable">Добавить учитывать ли исключаемые свойства</param>
		/// <returns>Текст для отображения или null</returns>
		private string GetBadgeText(IEnumerable<object> collection, bool isIncludable = true)
		{
			int count = 0;

			foreach (var item in collection)
			{
				if (isIncludable)
				{
					var element = item as IIncludable;
					if (element == null)
					{
						// => считаем все включенным
						++count;
					}
					else
					{
						if (element.Included)
						{
							++count;
						}
					}
				}
				else
				{
					++count;
				}
			}

			// For example, three items where one is IIncludable with Included false give "2". An
			// empty collection, or one with every item excluded, gives null.
			if (count > 0)
			{
				return count.ToString();
			}

			return null;
		}

		/// <summary>
		/// In the editing view every object counts as included so that it can be toggled. Otherwise
		/// only objects that are not IIncludable, or that have Included set, count as included.
		/// </summary>
		private bool IsIncluded(object obj)
		{
			if (IsIncludable())
			{
				return true;
			}

			var includable = obj as IIncludable;

			if (includable == null)
			{
				return true;
			}

			return includable.Included;
		}
	}
}
