/*
 * Renders a list of doc models as a bordered table, with one row per model that has a visible
 * property. WriteTable builds the header from the first such model, then writes each row with the
 * same column filter so cells line up with headers. The Description member is pulled out into a
 * last column. The static helpers for table start and end, cells, header cells, value cells and
 * booleans take the writer as a parameter and keep its Indent balanced between start and end.
 * ShowLinks is fixed by the constructor; it both forces model links and puts description editors
 * into editing mode.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Drawing;
using System.ComponentModel;

using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.Model;

namespace Documenter.Html
{
    internal class TableBuilder : IElementBuilder
    {
        private ILinkResolver linkResolver;
        private IHtmlImageProvider imageProvider;
        private string title;
        private bool showLinks;
        private string descriptionColumn;
        private IEnumerable<object> list;

        /// <summary>
        /// printIncluding becomes ShowLinks, whose setter is private, so the link mode cannot
        /// change after construction. The description header defaults to the localized
        /// DescriptionColumn string.
        /// </summary>
        public TableBuilder(bool printIncluding)
        {
            SetShowLinks(printIncluding);
            SetDescriptionColumn(DocumenterSR.DescriptionColumn);
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public ILinkResolver GetLinkResolver() => linkResolver;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetLinkResolver(ILinkResolver value) => this.linkResolver = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public IHtmlImageProvider GetImageProvider() => imageProvider;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetImageProvider(IHtmlImageProvider value) => this.imageProvider = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetTitle() => title;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetTitle(string value) => this.title = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool GetShowLinks() => showLinks;

        [global::System.Runtime.CompilerServices.SpecialName]
        private void SetShowLinks(bool value) => this.showLinks = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetDescriptionColumn() => descriptionColumn;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetDescriptionColumn(string value) => this.descriptionColumn = value;

        public IEnumerable<object> List
        {
            get => list;
            set => list = value;
        }

        /// <summary>
        /// Casts every element to IDocModel and returns true on the first one with a visible
        /// property; an empty list returns false.
        /// </summary>
        public bool HasVisibleProperties()
        {
            foreach (object element in List)
            {
                var doc = (IDocModel)element;
                var properties = doc.Properties;
                if (properties.Any(p => p.Visible))
                    return true;
            }
            return false;
        }

        public void Build(TextWriter textWriter)
        {
            using var source = HtmlWriterExtensions.CreateHtmlWriter(textWriter);
            WriteTable(source);
        }

        /// <summary>
        /// isFirst delays the header until the first model that survives the visibility filter. A
        /// list whose first models have no visible properties still gets a header, taken from a
        /// shown model.
        /// </summary>
        private void WriteTable(HtmlTextWriter writer)
        {
            bool isFirst = true;
            IProperty prop = null;
            var index = 1;
            foreach (object element in List)
            {
                // skip the elements, that has no visible properties
                var doc = (IDocModel)element;
                var properties = doc.Properties;
                if (properties.All(p => !p.Visible))
                    continue;

                // Looked up for each model. When present, it is left out of the regular columns
                // and written as the final column instead.
                prop = doc.GetMember("Description");

                if (isFirst)
                {
                    var visCols = 0;
                    WriteTableStart(writer, "table-bordered table-100");
                    writer.WriteFullBeginTag("tr");
                    writer.WriteLine();
                    ++writer.Indent;
                    foreach (IProperty col in properties)
                    {
                        if (!col.Visible || col.PresentationType != PresentationType.Property || col == prop)
                            continue;

                        WriteHeaderCell(writer, col.DisplayName);
                        visCols++;
                    }
                    // The description header is written whenever the first model has that member,
                    // even if it is not visible. Its width class depends on the number of other
                    // visible columns: 3 columns give column-description-35, and 2 give
                    // column-description-60.
                    if (prop != null)
                        WriteHeaderCell(writer, GetDescriptionColumn(), visCols > 2 ? "column-description-35" : "column-description-60");
                    --writer.Indent;
                    writer.WriteEndTag("tr");
                    writer.WriteLine();
                    isFirst = false;
                }

                writer.WriteFullBeginTag("tr");
                writer.WriteLine();
                ++writer.Indent;
                foreach (IProperty col in properties)
                {
                    // Only Property presentation columns become cells, matching the header
                    // columns.
                    if (!col.Visible || col.PresentationType != PresentationType.Property || col == prop)
                        continue;

                    // Values are rendered by WriteValueCell with this builder's image provider,
                    // link mode and resolver.
                    WriteValueCell(writer, col.Value, GetImageProvider(), GetShowLinks(), GetLinkResolver());
                }

                if (prop != null)
                {
                    // A visible description becomes an inline editor keyed by the model. A hidden
                    // one is still written as a plain value cell, so the row keeps the header's
                    // column count.
                    if (prop.Visible)
                    {
                        // builder to be builded into the cell
                        var cellBuilder = new InlineEditorBuilder();
                        cellBuilder.Id = DocumentBindingExtensions.ModelKey(doc);
                        cellBuilder.SetPlaceholder(prop.DisplayName);
                        cellBuilder.SetIsEditing(GetShowLinks());
                        // Tab indexes start at 1 and rise only for visible description editors, so
                        // consecutive editors get 1, 2, 3 regardless of skipped rows.
                        cellBuilder.SetTabIndex(index++);
                        cellBuilder.Text = prop.Value.ToString();

                        WriteCell(writer, cellBuilder);
                    }
                    else
                        WriteValueCell(writer, prop.Value, GetImageProvider(), GetShowLinks(), GetLinkResolver());

                }

                // row end
                --writer.Indent;
                writer.WriteEndTag("tr");
                writer.WriteLine();
            }

            WriteTableEnd(writer);
        }

        /// <summary>
        /// Undoes the two Indent steps of WriteTableStart, closing tbody and then table.
        /// </summary>
        internal static void WriteTableEnd(HtmlTextWriter writer)
        {
            --writer.Indent;
            writer.WriteEndTag("tbody");
            writer.WriteLine();
            --writer.Indent;
            writer.WriteEndTag("table");
        }

        /// <summary>
        /// An empty extra class yields just "table table-hover"; otherwise it is appended, e.g.
        /// "table table-hover table-bordered table-100" from WriteTable. Indent rises once after
        /// table and once after tbody, and WriteTableEnd lowers it twice.
        /// </summary>
        internal static void WriteTableStart(HtmlTextWriter b, string table_bordered)
        {
            if (string.IsNullOrEmpty(table_bordered))
                HtmlWriterExtensions.WriteOpenTagWithClass(b, "table", "table table-hover");
            else
                HtmlWriterExtensions.WriteOpenTagWithClass(b, "table", "table table-hover " + table_bordered);
            ++b.Indent;
            b.WriteFullBeginTag("tbody");
            b.WriteLine();
            ++b.Indent;
        }

        /// <summary>
        /// Wraps any element builder in a td, giving its output its own indent level and line
        /// breaks before and after.
        /// </summary>
        internal static void WriteCell(HtmlTextWriter b, IElementBuilder a)
        {
            // begin of the table cell
            b.WriteFullBeginTag("td");
            b.WriteLine();
            ++b.Indent;

            // insert cell content
            a.Build(b);
            b.WriteLine();

            // table cell end
            --b.Indent;
            b.WriteEndTag("td");
            b.WriteLine();
        }

        /// <summary>
        /// Chooses the rendering by value type. Booleans become True/False markers and null becomes
        /// an empty cell. Only with a link resolver do DocModel values become links or muted names,
        /// and KeyModelReference values become key icons. Anything else is written as HTML-encoded
        /// ToString text.
        /// </summary>
        internal static void WriteValueCell(HtmlTextWriter writer, object value, IHtmlImageProvider imageProvider, bool showLinks, ILinkResolver linkResolver = null)
        {
            writer.WriteFullBeginTag("td");

            // try to get bool value
            if (value is bool)
            {
                WriteBoolValue(writer, (bool)value);
            }
            else if (value != null)
            {
                // check to model reference
                if (linkResolver != null)
                {
                    var doc = value as DocModel;
                    if (doc != null)
                    {
                        // A model is linked when ShowLinks is set or it is included; otherwise its
                        // name is shown muted without a link.
                        if (showLinks || doc.Included)
                        {
                            writer.WriteBeginTag("a");
                            writer.WriteAttribute("href", PageBuilder.ResolveLink(linkResolver, doc));
                            writer.WriteAttribute("data-mapping-enabled", "true");
                            writer.Write('>');
                            writer.WriteFullBeginTag("span");
                            writer.Write(doc.Name);
                            writer.WriteEndTag("span");
                            writer.WriteEndTag("a");
                        }
                        else
                        {
                            writer.WriteBeginTag("span");
                            writer.WriteAttribute("class", "text-muted");
                            writer.Write('>');
                            writer.Write(doc.Name);
                            writer.WriteEndTag("span");
                        }
                    }
                    else
                    {
                        KeyModelReference reference = value as KeyModelReference;
                        if (reference != null)
                        {
                            // Each key gets its own div with an anchor to "#" plus its KeyMember,
                            // holding an icon whose tooltip is the key's description.
                            foreach (KeyModelInfo info in reference.Keys)
                            {
                                writer.WriteFullBeginTag("div");
                                ++writer.Indent;
                                writer.WriteBeginTag("a");
                                writer.WriteAttribute("class", "anchor-link");
                                writer.WriteAttribute("href", "#" + info.KeyMember);
                                writer.Write('>');

                                writer.WriteBeginTag("img");
                                // Any nonzero KeyCount adds vertical-align-top, but the count
                                // badge below appears only above 1. For example, KeyCount 1 gets
                                // the aligned icon without a badge.
                                if (info.KeyCount == 0)
                                    writer.WriteAttribute("class", "image-small");
                                else
                                    writer.WriteAttribute("class", "image-small vertical-align-top");
                                writer.WriteAttribute("src", PageBuilder.ResolveResource(linkResolver, ResourceType.Image, imageProvider.GetImage(info.ObjectType)));
                                writer.WriteAttribute("data-toggle", "tooltip");

                                writer.WriteAttribute("title", info.Description);
                                writer.WriteLine(" />");

                                // badge with count
                                if (info.KeyCount > 1)
                                {
                                    HtmlWriterExtensions.WriteOpenTagWithClass(writer, "span", "badge badge-small");
                                    writer.Write(info.KeyCount);
                                    writer.WriteEndTag("span");
                                }

                                writer.WriteEndTag("a");
                                --writer.Indent;
                                writer.WriteEndTag("div");
                            }
                        }
                        else
                        {
                            // Values that are neither models nor key references fall back to
                            // encoded text, as they do when no resolver is given.
                            writer.WriteEncodedText(value.ToString());
                        }
                    }
                }
                else
                {
                    writer.WriteEncodedText(value.ToString());
                }
            }

            writer.WriteEndTag("td");
            writer.WriteLine();
        }

        /// <summary>
        /// Writes a p with class value-true or value-false and the literal text True or False.
        /// </summary>
        private static void WriteBoolValue(HtmlTextWriter b, bool value)
        {
            b.WriteBeginTag("p");

            // check if it's bool type, draw value marker
            if (value)
            {
                b.WriteAttribute("class", "value-true");
                b.Write('>');
                b.Write("True");
            }
            else
            {
                b.WriteAttribute("class", "value-false");
                b.Write('>');
                b.Write("False");
            }
            b.WriteEndTag("p");
        }

        /// <summary>
        /// The header text is written without encoding; the class attribute is added only when
        /// columnClass is non-empty.
        /// </summary>
        internal static void WriteHeaderCell(HtmlTextWriter b, string tableHeader, string columnClass = null)
        {
            // table header row data cell
            b.WriteBeginTag("th");
            if (!string.IsNullOrEmpty(columnClass))
                b.WriteAttribute("class", columnClass);
            b.Write('>');
            b.Write(tableHeader);
            b.WriteEndTag("th");
            b.WriteLine();
        }
    }
}
