/*
 * Emits a collapsible panel: a root div, then a heading row with toggle icons, a title, an
 * optional badge and an optional checkbox, then a collapsible body. All output is configured
 * through the setters before Build runs. The constructor preselects an h2 header, the
 * "check-header" checkbox class and a visible toggle. The body comes either from raw BodyText or
 * from a nested element builder, which receives the same HtmlTextWriter so its output inherits the
 * current indentation. IsCollapsed drives both which toggle icon is visible and the classes of the
 * body container, keeping the two in agreement.
 */
using System.IO;
using System.Web;
using System.Web.UI;

using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
    internal class CollapsiblePanelBuilder : IElementBuilder
    {
        private ILinkResolver linkResolver;
        private string headerTag;
        private string id;
        private string panelClass;
        private string title;
        private string badgeText;
        private string bodyText;
        private IElementBuilder bodyBuilder;
        private bool isChecked;
        private string checkBoxId;
        private string headerCssClass;
        private bool isCollapsed;
        private bool showToggle;

        public CollapsiblePanelBuilder()
        {
            SetHeaderTag("h2");
            SetHeaderCssClass("check-header");
            SetShowToggle(true);
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public ILinkResolver GetLinkResolver() => linkResolver;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetLinkResolver(ILinkResolver value) => this.linkResolver = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetHeaderTag() => headerTag;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetHeaderTag(string value) => this.headerTag = value;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetPanelClass() => panelClass;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetPanelClass(string value) => this.panelClass = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetTitle() => title;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetTitle(string value) => this.title = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetBadgeText() => badgeText;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetBadgeText(string value) => this.badgeText = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetBodyText() => bodyText;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetBodyText(string value) => this.bodyText = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public IElementBuilder GetBodyBuilder() => bodyBuilder;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetBodyBuilder(IElementBuilder value) => this.bodyBuilder = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool IsChecked() => isChecked;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetChecked(bool value) => this.isChecked = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetCheckBoxId() => checkBoxId;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetCheckBoxId(string value) => this.checkBoxId = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetHeaderCssClass() => headerCssClass;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetHeaderCssClass(string value) => this.headerCssClass = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool IsCollapsed() => isCollapsed;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetCollapsed(bool value) => this.isCollapsed = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool GetShowToggle() => showToggle;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetShowToggle(bool value) => this.showToggle = value;

        /// <summary>
        /// Writes four nested levels and raises Indent once per opened div. Each level is lowered
        /// again just before its closing tag, so the writer ends at the indentation it started
        /// with.
        /// </summary>
        public void Build(TextWriter textWriter)
        {
            using HtmlTextWriter writer = HtmlWriterExtensions.CreateHtmlWriter(textWriter);
            writer.WriteBeginTag("div");
            // Id and PanelClass are optional; an empty PanelClass still leaves the fixed "panel
            // panel-default" classes.
            if (!string.IsNullOrEmpty(this.Id))
                writer.WriteAttribute("id", this.Id);
            if (!string.IsNullOrEmpty(GetPanelClass()))
                writer.WriteAttribute("class", "panel panel-default " + GetPanelClass());
            else
                writer.WriteAttribute("class", "panel panel-default");
            writer.WriteLine('>');
            ++writer.Indent;

            // The heading div's contents are indented one level further and are closed before the
            // body container starts.
            HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "panel-heading");
            ++writer.Indent;
            // Both icons are written whenever the toggle is shown, and exactly one carries
            // display:none. The expanded icon is hidden when collapsed and the collapsed icon when
            // expanded, so only the icon for the current state is visible.
            if (GetShowToggle())
            {
                writer.WriteBeginTag("span");
                writer.WriteAttribute("class", "icon-bottom inline-middle expanded icon-small");
                if (IsCollapsed())
                    writer.WriteAttribute("style", "display:none");
                writer.Write('>');
                writer.WriteEndTag("span");
                writer.WriteLine();

                writer.WriteBeginTag("span");
                writer.WriteAttribute("class", "icon-right inline-middle collapsed icon-small");
                if (!IsCollapsed())
                    writer.WriteAttribute("style", "display:none");
                writer.Write('>');
                writer.WriteEndTag("span");
                writer.WriteLine();
            }
            // GetHeaderTag supplies both the opening and the closing tag name, so changing it
            // after construction, e.g. to h3, keeps the pair matched.
            writer.WriteBeginTag(GetHeaderTag());
            writer.WriteAttribute("class", "inline-middle");
            writer.Write('>');
            // The title is HTML-encoded, while the badge text below is written as given.
            writer.WriteEncodedText(GetTitle());
            writer.WriteEndTag(GetHeaderTag());
            writer.WriteLine();

            if (!string.IsNullOrEmpty(GetBadgeText()))
            {
                writer.WriteBeginTag("span");
                writer.WriteAttribute("class", "badge inline-middle");
                writer.Write('>');
                writer.Write(GetBadgeText());
                writer.WriteEndTag("span");
                writer.WriteLine();
            }

            // A checkbox is added only when CheckBoxId is non-empty. Its class combines
            // HeaderCssClass with inline-middle, so the default gives "check-header
            // inline-middle", and its checked state comes from IsChecked.
            if (!string.IsNullOrEmpty(GetCheckBoxId()))
            {
                var checkBox = new ToggleCheckboxBuilder();
                checkBox.SetExtraClass(GetHeaderCssClass() + " inline-middle");
                if (!string.IsNullOrEmpty(GetCheckBoxId()))
                    checkBox.Id = GetCheckBoxId();
                checkBox.Checked = IsChecked();
                checkBox.Build(writer);
                writer.WriteLine();
            }
            --writer.Indent;
            writer.WriteEndTag("div");
            writer.WriteLine();

            writer.WriteBeginTag("div");
            // A collapsed panel gets "panel-collapse collapse"; an expanded one adds "in",
            // matching which toggle icon is visible.
            writer.WriteAttribute("class", "panel-collapse " + (IsCollapsed() ? "collapse" : "collapse in"));
            writer.WriteLine('>');
            ++writer.Indent;
            HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "panel-body");
            ++writer.Indent;

            // BodyText wins over BodyBuilder: a non-empty text is written raw and the builder is
            // ignored. With neither set, the body div stays empty.
            if (!string.IsNullOrEmpty(GetBodyText()))
            {
                writer.WriteLine(GetBodyText());
            }
            else if (GetBodyBuilder() != null)
            {
                // The nested builder writes through this writer, so its markup lands inside
                // panel-body at the current indentation.
                GetBodyBuilder().Build(writer);
                writer.WriteLine();
            }

            --writer.Indent;
            writer.WriteEndTag("div");
            writer.WriteLine();

            // Closes the panel-collapse div opened above the body.
            --writer.Indent;
            writer.WriteEndTag("div");
            writer.WriteLine();

            // ending of the root div for panel
            --writer.Indent;
            writer.WriteEndTag("div");
        }
    }
}
