using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.Markdown
{
	/// <summary>
	/// Writes the content of one object's Markdown page, as ContentSectionBuilder does for HTML:
	/// the description first, then the properties table, then each other visible member in model
	/// order, by its presentation type.
	/// </summary>
	internal class MarkdownPage : IElementBuilder
	{
		private IIocContainer m_container;
		private ImageCopier m_imageProvider;
		private PageRegistry m_linkManager;

		public MarkdownPage(IIocContainer container)
		{
			m_container = container;
		}

		public IDocModel Model { get; set; }

		/// <summary>
		/// Sets the image copier that gives (and copies) the icons of the lists and tables.
		/// </summary>
		/// <param name="imageProvider">The image copier</param>
		public void SetImageProvider(ImageCopier imageProvider)
		{
			m_imageProvider = imageProvider;
		}

		/// <summary>
		/// Sets the page registry that links to other pages and images are resolved through.
		/// </summary>
		/// <param name="linkManager">The page registry</param>
		public void SetLinkManager(PageRegistry linkManager)
		{
			m_linkManager = linkManager;
		}

		/// <summary>
		/// Writes the content; each section ends with a blank line.
		/// </summary>
		/// <param name="writer">Output stream</param>
		public void Build(TextWriter writer)
		{
			IProperty description = Model.GetMember("Description");

			// Description is written first on its own, and skipped by name in the member loop.
			if (description != null && description.Visible && IsIncluded(description))
				WriteSection(writer, description);

			if (IsIncluded(Model.Properties))
				WriteProperties(writer, DocumenterSR.Properties, Model.Properties);

			foreach (IProperty member in Model.Members)
			{
				if (member.Visible && IsIncluded(member) && member.Name != "Description")
					WriteSection(writer, member);
			}
		}

		/// <summary>
		/// Writes one member as a titled section. As on the HTML page, lists, tables and property
		/// tables with nothing to show are left out, and a presentation type that has no writer
		/// gives a title with no body.
		/// </summary>
		private void WriteSection(TextWriter writer, IProperty property)
		{
			PresentationType type = property.PresentationType;

			if (type == PresentationType.List || type == PresentationType.ListOfIncluded)
			{
				List<object> items = ToList(property.Value);
				// ListOfIncluded shows and counts only included items; a plain List counts all.
				bool filterIncluded = type == PresentationType.ListOfIncluded;
				if (filterIncluded && !items.Any(IsIncluded))
					return;

				MarkdownText.WriteHeading(writer, property.DisplayName, GetCount(items, filterIncluded));
				WriteModelList(writer, items, filterIncluded);
			}
			else if (type == PresentationType.PropertyTable)
			{
				WriteProperties(writer, property.DisplayName, ToList(property.Value).Cast<IProperty>());
			}
			else if (type == PresentationType.Script)
			{
				MarkdownText.WriteHeading(writer, property.DisplayName, null);
				MarkdownText.WriteCode(writer, ToText(property.Value), "sql");
			}
			else if (type == PresentationType.Table)
			{
				List<object> items = ToList(property.Value);
				MarkdownTableBuilder table = CreateTable(items);
				if (!table.HasVisibleProperties())
					return;

				MarkdownText.WriteHeading(writer, property.DisplayName, GetCount(items, true));
				table.Build(writer);
				writer.WriteLine();
			}
			else if (type == PresentationType.TableNameDescription)
			{
				List<object> items = ToList(property.Value);
				if (items.FirstOrDefault() == null)
					return;

				MarkdownText.WriteHeading(writer, property.DisplayName, GetCount(items, true));
				WriteNameDescriptionTable(writer, items);
			}
			else if (type == PresentationType.SectionsToInclude)
			{
				// Sections to include are an editing aid of the preview; static pages leave them
				// out.
				return;
			}
			else if (type == PresentationType.Text)
			{
				MarkdownText.WriteHeading(writer, property.DisplayName, null);
				MarkdownText.WriteParagraph(writer, ToText(property.Value));
			}
			else if (type == PresentationType.Code)
			{
				MarkdownText.WriteHeading(writer, property.DisplayName, null);
				MarkdownText.WriteCode(writer, ToText(property.Value), null);
			}
			else
			{
				MarkdownText.WriteHeading(writer, property.DisplayName, null);
			}
		}

		/// <summary>
		/// Writes a Name/Value table of the visible, included properties under a title; nothing
		/// when none is shown.
		/// </summary>
		private void WriteProperties(TextWriter writer, string title, IEnumerable<IProperty> properties)
		{
			List<IProperty> shown = properties.Where(p => p.Visible && IsIncluded(p)).ToList();
			if (shown.Count == 0)
				return;

			MarkdownText.WriteHeading(writer, title, null);
			writer.WriteLine("| " + MarkdownText.Cell(DocumenterSR.NameColumn) + " | " + MarkdownText.Cell(DocumenterSR.ValueColumn) + " |");
			writer.WriteLine("|---|---|");
			foreach (IProperty property in shown)
				writer.WriteLine("| " + MarkdownText.Cell(property.DisplayName) + " | " + GetValueCell(property.Value) + " |");
			writer.WriteLine();
		}

		/// <summary>
		/// The text of a value cell: True or False for a boolean, a link to a model's page when it
		/// is included and has one, the value's text otherwise; empty for null.
		/// </summary>
		private string GetValueCell(object value)
		{
			if (value == null)
				return string.Empty;
			if (value is bool)
				return (bool)value ? "True" : "False";

			IDocModel model = value as IDocModel;
			if (model != null)
			{
				string url = IsIncluded(model) ? m_linkManager.GetUrl(model, true) : null;
				return MarkdownText.Link(model.Name, url);
			}
			return MarkdownText.Cell(value.ToString());
		}

		/// <summary>
		/// Writes a bulleted list of models: each with its icon, linked to its page when it is
		/// included and has one. Items that are not models are written as their text.
		/// </summary>
		private void WriteModelList(TextWriter writer, List<object> items, bool filterIncluded)
		{
			if (items.Count == 0)
			{
				writer.WriteLine("*" + MarkdownText.Escape(DocumenterSR.ItemsNoFound) + "*");
				writer.WriteLine();
				return;
			}

			foreach (object item in items)
			{
				IDocModel model = item as IDocModel;
				if (model != null)
				{
					// Excluded models are dropped when filtering, otherwise shown without a link.
					if (filterIncluded && !IsIncluded(model))
						continue;

					// A collection shows the icon of its first object; an empty one uses its own
					// name as the object type.
					string objectType = model.ObjectType;
					IDocModelCollection collection = model as IDocModelCollection;
					if (collection != null)
					{
						IDocModel first = collection.Objects.FirstOrDefault();
						objectType = first != null ? first.ObjectType : model.Name;
					}

					string url = IsIncluded(model) ? m_linkManager.GetUrl(model, true) : null;
					writer.WriteLine("- " + GetIcon(objectType) + MarkdownText.Link(model.DisplayName, url));
					continue;
				}

				DocModelIdentifier identifier = item as DocModelIdentifier;
				if (identifier != null)
					writer.WriteLine("- " + GetIcon(identifier.ObjectType) + MarkdownText.Escape(identifier.ToString()));
				else
					writer.WriteLine("- " + MarkdownText.Escape(item == null ? string.Empty : item.ToString()));
			}
			writer.WriteLine();
		}

		/// <summary>
		/// Writes a Name/Description table of the included models, with names linked to their
		/// pages, through MarkdownTableBuilder as ModelListBuilder does through TableBuilder.
		/// </summary>
		private void WriteNameDescriptionTable(TextWriter writer, List<object> items)
		{
			List<DocModel> models = items.OfType<DocModel>().Where(m => m.Included).ToList();
			bool hasDescription = models.Any(m => m.GetMember("Description") != null);

			List<object> rows = new List<object>(models.Count);
			foreach (DocModel model in models)
			{
				// Each row is a light model whose only visible property is the model itself, so
				// the table writer links it; every row gets a description so the cells line up.
				DocModel row = new DocModel(model.ObjectType);
				row.Name = model.Name;
				row.AddProperty(new Property("Model", model, PresentationType.Property, true, DocumenterSR.NameProperty));
				if (hasDescription)
				{
					IProperty description = model.GetMember("Description");
					string descriptionText = description != null && description.Value != null ? description.Value.ToString() : string.Empty;
					row.AddMember(new Property("Description", MarkdownText.Cell(descriptionText), PresentationType.Text, DocumenterSR.DescriptionColumn));
				}
				rows.Add(row);
			}

			if (rows.Count == 0)
			{
				writer.WriteLine("*" + MarkdownText.Escape(DocumenterSR.ItemsNoFound) + "*");
				writer.WriteLine();
				return;
			}

			CreateTable(rows).Build(writer);
			writer.WriteLine();
		}

		private MarkdownTableBuilder CreateTable(IEnumerable<object> items)
		{
			MarkdownTableBuilder table = new MarkdownTableBuilder();
			table.SetLinkResolver(m_linkManager);
			table.SetImageProvider(m_imageProvider);
			table.List = items;
			return table;
		}

		/// <summary>
		/// The icon of an object type followed by a space, or an empty string when it has none.
		/// </summary>
		private string GetIcon(string objectType)
		{
			if (m_imageProvider == null)
				return string.Empty;
			string image = MarkdownText.Image(objectType, m_linkManager.GetUrl(m_imageProvider.GetImage(objectType)));
			return image.Length == 0 ? string.Empty : image + " ";
		}

		/// <summary>
		/// The number of items, or of included items, as the title's count; null for none.
		/// </summary>
		private static string GetCount(IEnumerable<object> items, bool onlyIncluded)
		{
			int count = onlyIncluded ? items.Count(IsIncluded) : items.Count();
			return count > 0 ? count.ToString() : null;
		}

		private static List<object> ToList(object value)
		{
			IEnumerable<object> items = value as IEnumerable<object>;
			return items == null ? new List<object>() : items.ToList();
		}

		private static string ToText(object value)
		{
			return value == null ? string.Empty : value.ToString();
		}

		/// <summary>
		/// Objects that are not IIncludable count as included.
		/// </summary>
		private static bool IsIncluded(object obj)
		{
			IIncludable includable = obj as IIncludable;
			return includable == null || includable.Included;
		}
	}
}
