/*
 * Writes a bordered table of property rows, one per displayed property, with name, value and
 * optionally an inclusion toggle column. Items in List are treated as IProperty, and as
 * IIncludable when the toggle column is on. IsHidden decides which rows appear, and the header row
 * is written lazily together with the first row shown.
 */
using Devart.SytaTor.Documenter;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;

namespace Documenter.Html {
    internal class PropertyTableBuilder2 : IElementBuilder {

        private ILinkResolver linkResolver;
        
        private IHtmlImageProvider imageProvider;
        
        /// <summary>
        /// Fixed at construction because the setter is private; it adds the toggle column and also
        /// changes which rows IsHidden drops.
        /// </summary>
        private bool showInclusion;
        
        private string nameHeader;
        
        private string valueHeader;
        
        private string checkHeader;
        
        /// <summary>
        /// Every item must be an IProperty, since Build and HasVisibleProperties cast each one.
        /// </summary>
        private IEnumerable<object> list;

        public PropertyTableBuilder2(bool showInclusion) {
            SetShowInclusion(showInclusion);
        }

        public ILinkResolver GetLinkResolver() {
            return linkResolver;
        }

        public void SetLinkResolver(ILinkResolver value) {
            linkResolver = value;
        }

        public IHtmlImageProvider GetImageProvider() {
            return imageProvider;
        }

        public void SetImageProvider(IHtmlImageProvider value) {
            imageProvider = value;
        }

        public bool GetShowInclusion() {
            return showInclusion;
        }

        private void SetShowInclusion(bool value) {
            showInclusion = value;
        }

        public string GetNameHeader() {
            return nameHeader;
        }

        public void SetNameHeader(string value) {
            nameHeader = value;
        }

        public string GetValueHeader() {
            return valueHeader;
        }

        public void SetValueHeader(string value) {
            valueHeader = value;
        }

        public string GetCheckHeader() {
            return checkHeader;
        }

        public void SetCheckHeader(string value) {
            checkHeader = value;
        }

        public IEnumerable<object> List {
            get {
                return list;
            }
            set {
                list = value;
            }
        }
        
        /// <summary>
        /// Checks Visible only; unlike IsHidden it ignores inclusion, so it answers whether any
        /// property could be shown at all.
        /// </summary>
        public bool HasVisibleProperties() {
            return List.Cast<IProperty>().Any(p => p.Visible);
        }

        public void Build(TextWriter writer) {
            using(HtmlTextWriter htmlWriter = HtmlWriterExtensions.CreateHtmlWriter(writer)) {
                WriteTable(htmlWriter);
            }
        }

        private void WriteTable(HtmlTextWriter writer) {
            // The table start and header row are written only on reaching the first shown
            // property; first then turns false so they are not repeated.
            bool first = true;
            foreach(IProperty property in List) {
                if (IsHidden(property)) {
                    continue;
                }
                if (first) {
                    TableBuilder.WriteTableStart(writer, "table-bordered");
                    writer.WriteFullBeginTag("tr");
                    writer.WriteLine();
                    writer.Indent++;
                    TableBuilder.WriteHeaderCell(writer, GetNameHeader(), null);
                    TableBuilder.WriteHeaderCell(writer, GetValueHeader(), null);
                    if (GetShowInclusion()) {
                        TableBuilder.WriteHeaderCell(writer, GetCheckHeader(), null);
                    }
                    writer.Indent--;
                    writer.WriteEndTag("tr");
                    writer.WriteLine();
                    first = false;
                }
                writer.WriteFullBeginTag("tr");
                writer.WriteLine();
                writer.Indent++;
                // Only the value cell is given the link resolver; the name cell gets null.
                TableBuilder.WriteValueCell(writer, property.DisplayName, GetImageProvider(), GetShowInclusion(), null);
                TableBuilder.WriteValueCell(writer, property.Value, GetImageProvider(), GetShowInclusion(), GetLinkResolver());
                if (GetShowInclusion()) {
                    // With the toggle column on, each shown property must also implement
                    // IIncludable or this cast throws.
                    IIncludable includable = (IIncludable)property;
                    writer.WriteBeginTag("td");
                    writer.WriteAttribute("class", "check-column");
                    writer.Write('>');
                    ToggleCheckboxBuilder toggle = new ToggleCheckboxBuilder();
                    toggle.SetExtraClass(null);
                    // The toggle id is the property's Name, so names must be distinct for the ids
                    // to be unique.
                    toggle.Id = property.Name;
                    toggle.Checked = includable.Included;
                    toggle.Build(writer);
                    writer.WriteEndTag("td");
                    writer.WriteLine();
                }
                writer.Indent--;
                writer.WriteEndTag("tr");
                writer.WriteLine();
            }
            TableBuilder.WriteTableEnd(writer);
        }

        /// <summary>
        /// Example: an invisible property is always hidden; a visible IIncludable with Included
        /// false is hidden when the toggle column is off but shown when it is on; a visible
        /// property that is not IIncludable is always shown.
        /// </summary>
        private bool IsHidden(IProperty property) {
            if (!property.Visible) {
                return true;
            }
            if (!GetShowInclusion()) {
                IIncludable includable = property as IIncludable;
                if (includable != null) {
                    return !includable.Included;
                }
            }
            return false;
        }
    }
}
