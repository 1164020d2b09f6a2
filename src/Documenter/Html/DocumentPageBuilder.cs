/*
 * Writes a complete HTML cover page: the document start with its scripts and styles, a page-wrap
 * div holding the header row and the cover content, an optional footer, and the document end. The
 * interactive flag switches between a read-only page and an editable one. In the editable page
 * spans become inputs or text areas, and the page gains logo buttons, a breadcrumbs toggle and a
 * date-format dropdown whose element ids are fixed strings. Most helpers open a div, raise Indent,
 * and rely on a matching close that lowers it, so every opening and closing must stay paired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
	internal class DocumentPageBuilder : IElementBuilder
	{
		private string _author;
		private string _subtitle;
		private ILinkResolver _resources;
		private bool _isInteractive;
		private bool _isFooterShown;

		/// <summary>
		/// The footer is shown by default and the Styles list starts with main.css. The list is
		/// only used for the non-interactive page.
		/// </summary>
		public DocumentPageBuilder()
		{
			SetFooterShown(true);
			Styles = new List<string>();
			Styles.Add("main.css");
		}

		public string Title { get; set; }

		public string Description { get; set; }

		public string TitleImage { get; set; }

		public string GetAuthor()
		{
			return _author;
		}

		public void SetAuthor(string value)
		{
			_author = value;
		}

		public string Copyright { get; set; }

		/// <summary>
		/// This is passed to DateTime.ToString when the footer is written, and a null or empty
		/// value gives the general date and time format.
		/// </summary>
		public string CreatedDateFormat { get; set; }

		public string Header { get; set; }

		public List<string> Styles { get; set; }

		public string GetSubtitle()
		{
			return _subtitle;
		}

		public void SetSubtitle(string value)
		{
			_subtitle = value;
		}

		public ILinkResolver GetResources()
		{
			return _resources;
		}

		public void SetResources(ILinkResolver value)
		{
			_resources = value;
		}

		public bool IsInteractive()
		{
			return _isInteractive;
		}

		public void SetInteractive(bool value)
		{
			_isInteractive = value;
		}

		public bool IsFooterShown()
		{
			return _isFooterShown;
		}

		public void SetFooterShown(bool value)
		{
			_isFooterShown = value;
		}

		public void Build(TextWriter writer)
		{
			using (HtmlTextWriter _writer = HtmlWriterExtensions.CreateHtmlWriter(writer))
			{
				string[] scripts = null;
				string[] styles = null;

				// The interactive page uses its own fixed script and style lists and ignores
				// Styles. The static page takes Styles and adds main.js to its scripts.
				if (IsInteractive())
				{
					scripts = new[] { "jquery-1.12.0.min.js", "bootstrap.min.js", "bootstrap-toggle.js", "startpage.js", "binding.js" };
					styles = new[] { "main.css", "design.css", "bootstrap-toggle.css" };
				}
				else
				{
					styles = Styles.ToArray();
					scripts = new[] { "jquery-1.12.0.min.js", "bootstrap.min.js", "main.js" };
				}

				PageBuilder.WriteDocumentStart(_writer, Title, GetSubtitle(), GetResources(), scripts, styles);

				HtmlWriterExtensions.WriteOpenTagWithClass(_writer, "div", "page-wrap");
				_writer.Indent++;
				{
					BuildHeader(_writer);
					BuildContent(_writer);
				}
				_writer.Indent--;
				_writer.WriteEndTag("div");
				_writer.WriteLine();

				if (IsFooterShown())
				{
					BuildFooter(_writer);
				}

				PageBuilder.WriteDocumentEnd(_writer);
			}
		}

		/// <summary>
		/// Emits the cover as nested content-cover-page, project-title and logo-area divs, followed
		/// by a title-area div with the title and description. Each block raises Indent when it
		/// opens and lowers it when it closes.
		/// </summary>
		private void BuildContent(HtmlTextWriter writer)
		{
			HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "content-cover-page");
			writer.Indent++;
			{
				HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "project-title");
				writer.Indent++;
				{
					HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "logo-area");
					writer.Indent++;
					{
						HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "title-image panel");
						writer.Indent++;
						if (IsInteractive())
						{
							HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "title-image-buttons title-image-buttons-top");
							writer.Indent++;
							writer.WriteBeginTag("span");
							writer.WriteAttribute("id", "ButtonClear");
							writer.WriteAttribute("class", "btn btn-danger btn-xs btn-close");
							writer.WriteAttribute("role", "button");
							writer.Write(HtmlTextWriter.TagRightChar);
							writer.Write("×");
							writer.WriteEndTag("span");
							writer.WriteLine();
							writer.Indent--;
							writer.WriteEndTag("div");
							writer.WriteLine();
						}

						// Interactive pages always emit the logo img with id TitleImage and the
						// raw TitleImage as its src. Static pages omit the image when TitleImage
						// equals the default project logo, and otherwise resolve its path through
						// the link resolver.
						if (IsInteractive())
						{
							writer.WriteBeginTag("img");
							writer.WriteAttribute("id", "TitleImage");
							writer.WriteAttribute("class", "image-logo");
							writer.WriteAttribute("src", TitleImage);
							writer.WriteLine(HtmlTextWriter.TagRightChar);
						}
						else if (TitleImage != GenerationModel.ProjectLogoDefault)
						{
							writer.WriteBeginTag("img");
							writer.WriteAttribute("class", "image-logo");
							writer.WriteAttribute("src", PageBuilder.ResolveResource(GetResources(), ResourceType.Image, TitleImage));
							writer.WriteLine(HtmlTextWriter.TagRightChar);
						}

						if (IsInteractive())
						{
							HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "title-image-buttons title-image-buttons-bottom");
							writer.Indent++;
							writer.WriteBeginTag("span");
							writer.WriteAttribute("id", "ButtonBrowse");
							writer.WriteAttribute("class", "btn btn-primary btn-browse");
							writer.WriteAttribute("role", "button");
							writer.Write(HtmlTextWriter.TagRightChar);
							writer.Write(DocumenterSR.Browse);
							writer.WriteEndTag("span");
							writer.WriteLine();
							writer.Indent--;
							writer.WriteEndTag("div");
							writer.WriteLine();
						}
						writer.Indent--;
						writer.WriteEndTag("div");
						writer.WriteLine();
					}
					writer.Indent--;
					writer.WriteEndTag("div");
					writer.WriteLine();
					// Setting spellcheck to false turns off browser spell checking inside the
					// title area.
					HtmlWriterExtensions.WriteOpenTagWithAttributes(writer, "div", new[] { Tuple.Create("class", "title-area"), Tuple.Create("spellcheck", "false") });
					writer.Indent++;
					{
						// The title and description render as text areas when interactive and as
						// spans otherwise, and the ids Title and Description name the fields.
						TextAreaOrSpanBuilder title = new TextAreaOrSpanBuilder();
						title.SetIsTextArea(IsInteractive());
						title.Id = "Title";
						title.SetCssClass("title-main");

						title.SetPlaceholderText(DocumenterSR.Title);
						title.Text = Title;
						title.Build(writer);
						writer.WriteLine();

						TextAreaOrSpanBuilder description = new TextAreaOrSpanBuilder();
						description.SetIsTextArea(IsInteractive());
						description.Id = "Description";
						description.SetRowCount(4);
						description.SetCssClass("title-description");
						description.SetPlaceholderText(DocumenterSR.ProjectDescription);
						description.Text = Description;
						description.Build(writer);
						writer.WriteLine();
					}
					writer.Indent--;
					writer.WriteEndTag("div");
					writer.WriteLine();
				}
				writer.Indent--;
				writer.WriteEndTag("div");
				writer.WriteLine();
			}
			writer.Indent--;
			writer.WriteEndTag("div");
			writer.WriteLine();
		}

		/// <summary>
		/// Builds a header row of three col-xs-4 columns. The left column holds the breadcrumbs
		/// label and toggle, which appear only when interactive, the middle column is empty, and
		/// the right column holds the Header field.
		/// </summary>
		private void BuildHeader(HtmlTextWriter writer)
		{
			HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "header");
			writer.Indent++;
			HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "row");
			writer.Indent++;

			BeginDiv(writer, "col-xs-4");
			{
				if (IsInteractive())
				{
					BuildSpan(writer, DocumenterSR.Breadcrumbs);

					ToggleCheckboxBuilder ctrlEnable = new ToggleCheckboxBuilder();
					ctrlEnable.Id = "EnableBreadcrumbs";
					ctrlEnable.SetOnLabel(DocumenterSR.On);
					ctrlEnable.SetOffLabel(DocumenterSR.Off);
					ctrlEnable.SetMini(false);
					ctrlEnable.SetWidth(70);
					ctrlEnable.Build(writer);
					writer.WriteLine();
				}

				// Closes what BeginDiv opened: both divs when interactive, and only the column div
				// otherwise.
				BuildHtmlDivEnd(writer);
			}

			HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "col-xs-4");
			writer.WriteEndTag("div");
			writer.WriteLine();

			BeginDiv(writer, "col-xs-4 align-right");
			{
				if (IsInteractive())
				{
					BuildSpan(writer, DocumenterSR.Header);
				}

				BuildInput(writer, "Header", Header);

				BuildHtmlDivEnd(writer);
			}

			writer.Indent--;
			writer.WriteEndTag("div");
			writer.WriteLine();
			writer.Indent--;
			writer.WriteEndTag("div");
			writer.WriteLine();
		}

		private void BuildFooter(HtmlTextWriter writer)
		{
			HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "footer");
			writer.Indent++;
			{
				HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "row");
				writer.Indent++;
				{
					BeginDiv(writer, "col-xs-4");
					{
						BuildSpan(writer, DocumenterSR.Author);
						BuildInput(writer, "Autor", GetAuthor());
						BuildHtmlDivEnd(writer);
					}

					BeginDiv(writer, "col-xs-4 align-center");
					{
						BuildSpan(writer, "&copy;");
						BuildInput(writer, "Copyright", Copyright);
						BuildHtmlDivEnd(writer);
					}

					BeginDiv(writer, "col-xs-4 align-right", "dropup");
					{
						BuildSpan(writer, DocumenterSR.Created);
						BuildInput(writer, "CreatedDateFormat", DateTime.Now.ToString(CreatedDateFormat));

						if (IsInteractive())
						{
							HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "input-group-btn");
							writer.Indent++;
							{
								writer.WriteBeginTag("button");
								writer.WriteAttribute("type", "button");
								writer.WriteAttribute("id", "dropDownCreated");
								writer.WriteAttribute("class", "btn btn-default dropdown-toggle");
								writer.WriteAttribute("data-toggle", "dropdown");
								writer.WriteAttribute("aria-haspopup", "true");
								writer.WriteAttribute("aria-expanded", "false");
								writer.Write(HtmlTextWriter.TagRightChar);
								// The &zwnj; entity gives the button a text node in front of the
								// caret.
								writer.Write("&zwnj;");
								writer.WriteBeginTag("span");
								writer.WriteAttribute("class", "caret");
								writer.Write(HtmlTextWriter.TagRightChar);
								writer.WriteEndTag("span");
								writer.WriteEndTag("button");
								writer.WriteLine();

								HtmlWriterExtensions.WriteOpenTagWithIdAndClass(writer, "ul", "CreatedDateFormatComboBox", "dropdown-menu dropdown-menu-right");
								writer.Indent++;
								{
									// Each item shows the format string itself as its link text.
									WriteItemCreatedDateFormat(writer, "dd MMMM yyyy HH:mm");
									WriteItemCreatedDateFormat(writer, "dd MMMM yyyy");
									WriteItemCreatedDateFormat(writer, "dd MMMM");
									WriteItemCreatedDateFormat(writer, "yyyy/MM/dd");
									WriteItemCreatedDateFormat(writer, "dd/MM/yyyy");
									WriteItemCreatedDateFormat(writer, "MM/dd/yyyy");
								}
								writer.Indent--;
								writer.WriteEndTag("ul");
								writer.WriteLine();
							}
							writer.Indent--;
							writer.WriteEndTag("div");
							writer.WriteLine();
						}

						BuildHtmlDivEnd(writer);
					}
				}
				writer.Indent--;
				writer.WriteEndTag("div");
				writer.WriteLine();
			}
			writer.Indent--;
			writer.WriteEndTag("div");
			writer.WriteLine();
		}

		/// <summary>
		/// Writes a label span, and only interactive pages give it the input-group-addon class that
		/// attaches it to the neighbouring input.
		/// </summary>
		private void BuildSpan(HtmlTextWriter writer, string text)
		{
			writer.WriteBeginTag("span");
			if (IsInteractive())
			{
				writer.WriteAttribute("class", "input-group-addon");
			}
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.Write(text);
			writer.WriteEndTag("span");
			writer.WriteLine();
		}

		/// <summary>
		/// Renders the text under the given id, as an input when interactive and as a span
		/// otherwise, followed by a line break.
		/// </summary>
		private void BuildInput(HtmlTextWriter writer, string id, string text)
		{
			InputOrSpanBuilder builder = new InputOrSpanBuilder();
			builder.Id = id;
			builder.Text = text;
			builder.SetIsInput(IsInteractive());
			builder.Build(writer);
			writer.WriteLine();
		}

		private static void WriteItemCreatedDateFormat(HtmlTextWriter writer, string format)
		{
			writer.WriteBeginTag("li");
			writer.WriteAttribute("class", "item-created-format");
			writer.Write(HtmlTextWriter.TagRightChar);

			writer.WriteBeginTag("a");
			writer.WriteAttribute("href", "#");
			writer.Write(HtmlTextWriter.TagRightChar);
			writer.Write(format);
			writer.WriteEndTag("a");
			writer.WriteEndTag("li");
			writer.WriteLine();
		}

		/// <summary>
		/// Must follow a BeginDiv made while IsInteractive returned the same value, or the divs and
		/// Indent fall out of step.
		/// </summary>
		private void BuildHtmlDivEnd(HtmlTextWriter writer)
		{
			if (IsInteractive())
			{
				writer.Indent--;
				writer.WriteEndTag("div");
				writer.WriteLine();
			}

			writer.Indent--;
			writer.WriteEndTag("div");
			writer.WriteLine();
		}

		/// <summary>
		/// Opens the column div and, when interactive, an inner input-group div, raising Indent
		/// once for each div. For example, class "col-xs-4 align-right" with group "dropup" gives
		/// an inner div of class "input-group dropup".
		/// </summary>
		private void BeginDiv(HtmlTextWriter writer, string divClassName, string divGroupClassName = null)
		{
			HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", divClassName);
			writer.Indent++;
			if (IsInteractive())
			{
				if (string.IsNullOrEmpty(divGroupClassName))
				{
					HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "input-group");
				}
				else
				{
					HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "input-group " + divGroupClassName);
				}
				writer.Indent++;
			}
		}
	}
}
