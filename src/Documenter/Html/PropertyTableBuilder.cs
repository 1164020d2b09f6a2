/*
 * Renders a list of IProperty objects as a two-column bordered table, one row per property. A
 * property whose value is itself a sequence of IProperty fills its row with a single full-width
 * cell. That cell holds a collapsed panel whose body is a new PropertyTableBuilder, so nesting
 * recurses to any depth. Every other property gets a name cell and a toggle-checkbox cell whose id
 * comes from PropertyKey. The nested flag and the render context pass down unchanged to each inner
 * table.
 */
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using Devart.SytaTor.Documenter;
using Tuple = System.Tuple<string, string>;

namespace Documenter.Html {
	internal class PropertyTableBuilder : IElementBuilder {

		#region Properties

		private bool isNested;
		private ILinkResolver renderContext;
		private IHtmlImageProvider imageProvider;
		private string tableClass;

		private IEnumerable<object> _list = null;

		public bool GetIsNested() {
			return isNested;
		}

		private void SetIsNested(bool value) {
			isNested = value;
		}

		public ILinkResolver GetRenderContext() {
			return renderContext;
		}

		public void SetRenderContext(ILinkResolver value) {
			renderContext = value;
		}

		public IHtmlImageProvider GetImageProvider() {
			return imageProvider;
		}

		public void SetImageProvider(IHtmlImageProvider value) {
			imageProvider = value;
		}

		public string GetTableClass() {
			return tableClass;
		}

		public void SetTableClass(string value) {
			tableClass = value;
		}

		public IEnumerable<object> List {
			get {
				return _list;
			}
			set {
				_list = value;
			}
		}

		#endregion Properties

		#region ctor

		/// <summary>
		/// The default table class can be replaced through SetTableClass before Build; nested
		/// tables use that to add "table-bordered-nested".
		/// </summary>
		public PropertyTableBuilder(bool nested) {
			SetIsNested(nested);
			SetTableClass("table-bordered table-100");
		}

		#endregion ctor

		#region Build

		public void Build (TextWriter writer) {
			using(var w = HtmlWriterExtensions.CreateHtmlWriter(writer)) {
				WriteProperties(w);
			}
		}

		#endregion Build

		private void WriteProperties (HtmlTextWriter w) {
			TableBuilder.WriteTableStart(w, GetTableClass());

			foreach (IProperty p in List) {
				w.WriteFullBeginTag("tr");
				w.WriteLine();

				w.Indent++;

				// This is how a nested group is detected: only values that are sequences of
				// IProperty take the panel branch.
				var plista = p.Value as IEnumerable<IProperty>;

				if (plista != null) {
					// colspan 2 spans both the name and checkbox columns. Zero padding lets the
					// nested panel fill the cell edge to edge.
					w.WriteOpenTagWithAttributes("td", new Tuple("colspan", "2"), new Tuple("style", "padding: 0px"));
					w.Indent++;

					WriteNestedPanel(w, plista, p);
					w.WriteLine();

					w.Indent--;
					w.WriteEndTag("td");
					w.WriteLine();
				}
				else {
					TableBuilder.WriteValueCell(w, p.DisplayName, GetImageProvider(), GetIsNested(), null);

					w.WriteBeginTag("td");
					w.WriteAttribute("class", "check-column");
					w.Write('>');

					var checkbox = new ToggleCheckboxBuilder();
					checkbox.SetExtraClass(null);
					// The checkbox id is derived from the property, which ties the rendered toggle
					// to that property.
					checkbox.Id = DocumentBindingExtensions.PropertyKey(p);

					checkbox.Build(w);

					w.WriteEndTag("td");
					w.WriteLine();
				}

				w.Indent--;

				w.WriteEndTag("tr");
				w.WriteLine();
			}

			TableBuilder.WriteTableEnd(w);
		}

		private void WriteNestedPanel(HtmlTextWriter writer, IEnumerable<IProperty> properties, IProperty p) {

			var panel = new CollapsiblePanelBuilder();

			panel.SetTitle(p.DisplayName);
			panel.SetHeaderTag("h4");
			panel.SetPanelClass("panel-nested");
			panel.SetCollapsed(true);

			// Only includable properties get a checkbox in the panel header. Other groups show
			// just the title.
			if(p is IIncludable) { panel.SetCheckBoxId(DocumentBindingExtensions.PropertyKey(p)); }

			panel.SetLinkResolver(GetRenderContext());

			// The inner table keeps the outer nested flag and render context, so deeper levels
			// render the same way.
			var propertiesTable = new PropertyTableBuilder(GetIsNested());
			propertiesTable.SetTableClass("table-bordered table-bordered-nested table-100");
			propertiesTable.List = properties;
			propertiesTable.SetRenderContext(GetRenderContext());

			panel.SetBodyBuilder(propertiesTable);

			panel.Build(writer);
		}
	}
}
