using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Model;

namespace Documenter.Html {
	/// <summary>
	/// Builds fields table
	/// </summary>
	class MarkdownTableBuilder: IElementBuilder {
		private string nameColumnLabel = DocumenterSR.DescriptionColumn;
		private IUrlProvider urlProvider;
		private IHtmlImageProvider imageProvider;

		/// <summary>
		/// Gets url provider
		/// </summary>
		public IUrlProvider GetLinkResolver() {
			return urlProvider;
		}

		/// <summary>
		/// Sets url provider
		/// </summary>
		public void SetLinkResolver(IUrlProvider value) {
			urlProvider = value;
		}

		/// <summary>
		/// Gets image provider
		/// </summary>
		public IHtmlImageProvider GetImageProvider() {
			return imageProvider;
		}

		/// <summary>
		/// Sets image provider
		/// </summary>
		public void SetImageProvider(IHtmlImageProvider value) {
			imageProvider = value;
		}

		/// <summary>
		/// Gets description column label
		/// </summary>
		public string GetDescriptionColumn() {
			return nameColumnLabel;
		}

		/// <summary>
		/// Sets description column label
		/// </summary>
		public void SetDescriptionColumn(string value) {
			nameColumnLabel = value;
		}

		public IEnumerable<object> List {get;set;}

		/// <summary>
		/// Is table nor empty
		/// </summary>
		/// <returns></returns>
		public bool HasVisibleProperties() {
			// Throws InvalidCastException if List holds anything that is not an IDocModel; a null
			// List throws as well.
			foreach (IDocModel model in List) {
				if (model.Properties.Any(p => p.Visible)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Generates fields table
		/// </summary>
		/// <param name="outStream">Output stream</param>
		public void Build(TextWriter outStream) {
			// An empty list writes nothing at all, not even a header row.
			if (!List.Any())
				return;

			// The header layout comes only from the first model, so every model in List is assumed
			// to expose the same visible properties in the same order.
			IDocModel first = (IDocModel)List.First();
			IProperty description = first.GetMember("Description");

			// Building table header using first IDocModel object in list
			int colCount = 0;
			foreach (IProperty property in first.Properties) {
				if (property.Visible && property.PresentationType == PresentationType.Property && property != description) {
					DrawTableHeader(outStream, property.DisplayName);
					colCount++;
				}
			}
			// Adding the description column
			if (description != null) {
				DrawTableHeader(outStream, GetDescriptionColumn());
				colCount++;
			}
			// End of header
			if (colCount > 0) {
				outStream.WriteLine("|");
				// When the first model has a key-reference property, the first column is centred
				// (":---:"), which assumes the key icons are in the first column.
				if (first.Properties.FirstOrDefault(p => p.Value is KeyModelReference) == null) { 
					// No Links in the Fields
					for (int i = 0; i < colCount; i++) {
						DrawTableHeader(outStream, "---");
					}
				} else {
					DrawTableHeader(outStream, ":---:");
					for (int i = 1; i < colCount; i++) {
						DrawTableHeader(outStream, "---");
					}
				}

				outStream.Write("|");

				// Building table body
				foreach (IDocModel model in List) {
					// The header separator row ends without a newline, so each body row starts
					// with one; the final newline is written after the loop.
					outStream.WriteLine();

					description = model.GetMember("Description");

					foreach (IProperty property in model.Properties) {
						if (property.Visible) {
							// Visible properties that are not PresentationType.Property write no
							// cell; the header skips them as well.
							if (property.PresentationType == PresentationType.Property)
								if (property != description) {
									// A null value still writes a separator, keeping an empty cell
									// so the columns stay aligned.
									if (property.Value == null)
										outStream.Write("|");
									else {
										var name = property.Value as DocModel;
										if (name != null) {
											DrawTColumn(outStream, name);
										}
										else {
											var keyRefenenses = property.Value as KeyModelReference;
											if (keyRefenenses != null) {
												DrawTColumn(outStream, keyRefenenses);
											}
											else {
												DrawTableHeader(outStream, property.Value.ToString());
											}
										}
									}
								}
						}
					}

					// Adding description column
					if (description != null) {
						// A null Value writes an empty cell.
						DrawTableHeader(outStream, description.Value == null ? string.Empty : description.Value.ToString());
					}

					outStream.Write("|");
				}
				outStream.WriteLine();
			}
		}

		/// <summary>
		/// Creates table header cell
		/// </summary>
		/// <param name="outStream">Output stream</param>
		/// <param name="text">Cell text</param>
		private void DrawTableHeader(TextWriter outStream, string text) {
			outStream.Write("|");
			outStream.Write(text);

			// A cell ending in a backslash would escape the next "|" in Markdown, so a second
			// backslash is added. For example, "C:\" is written as "C:\\".
			if  (text.EndsWith("\\"))
				outStream.Write("\\");
		}

		/// <summary>
		/// Builds column
		/// </summary>
		/// <param name="outStream">Output stream</param>
		/// <param name="model">The model</param>
		private void DrawTColumn(TextWriter outStream, DocModel model) {

			var url = GetLinkResolver().GetUrl(model, true);
			// Without a URL the name is written as plain text instead of a Markdown link.
			if (url == null) {
				DrawTableHeader(outStream, model.DisplayName);
				return;
			}

			DrawTableHeader(outStream, string.Format("[{0}]({1})", model.DisplayName, url));
		}

		/// <summary>
		/// Builds column
		/// </summary>
		/// <param name="outStream">Output stream</param>
		/// <param name="value">Field value</param>
		private void DrawTColumn(TextWriter outStream, KeyModelReference value) {
			// Referenced keys
			outStream.Write("|");
			foreach (var key in value.Keys) {
				var imageUrl = GetLinkResolver().GetUrl(GetImageProvider().GetImage(key.ObjectType));
				// Each key becomes an image link to the anchor "#KeyMember". Newlines are removed
				// from the alt text because a line break would split the table row.
				outStream.Write(string.Format("[![{0}]({1})]({2})", key.Description.Replace(Environment.NewLine, string.Empty), imageUrl, "#" + key.KeyMember));
			}
		}
	}
}
