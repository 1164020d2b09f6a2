/*
 * Writes a complete HTML page: a head with script and stylesheet links, a page-wrap block holding
 * a header with breadcrumbs, title and actions menu, the content builder's output, an optional
 * footer, then the closing body and html tags. Callers set the properties, link resolver, document
 * model path and content, then call Build, which picks resource lists by edit mode and runs
 * WriteDocumentStart, WriteHeader, WriteContent, WriteFooter and WriteDocumentEnd in that order.
 * The static Resolve helpers fall back to the raw name when no resolver or provider is supplied,
 * so a page can be produced without one. WriteDocumentStart and WriteDocumentEnd are paired: one
 * raises the writer's indent after opening body and the other lowers it before closing body.
 */
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.Shell;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;

namespace Documenter.Html {
    internal class PageBuilder : IElementBuilder {
        
        /// <summary>
        /// When null, links and resources are written as plain model names and file names through
        /// the Resolve helpers.
        /// </summary>
        private ILinkResolver linkResolver;
        
        /// <summary>
        /// Edit mode switches to a fixed set of design scripts and styles, always links the root
        /// breadcrumb, and can add include and exclude actions.
        /// </summary>
        private bool isEditMode;
        
        private string titleImage;
        
        private string title;
        
        private string autor;
        
        private string copyright;
        
        private string footerText;
        
        private bool enableBreadcrumbs;
        
        private string header;
        
        private List<string> styles;
        
        private string baseStyle;
        
        private IElementBuilder content;
        
        /// <summary>
        /// Breadcrumb path: element 0 is the root, the last element is the current page, and the
        /// ones between become links.
        /// </summary>
        private IDocModel[] docModels;
        
        private bool showFooter;
        
        private bool showActions;

        /// <summary>
        /// Footer and actions menu are on by default, and Styles starts with main.css, which
        /// non-edit pages link after the base style.
        /// </summary>
        public PageBuilder() {
            SetShowFooter(true);
            SetShowActions(true);
            Styles = new List<string>();
            Styles.Add("main.css");
        }

        public ILinkResolver GetLinkResolver() {
            return linkResolver;
        }

        public void SetLinkResolver(ILinkResolver value) {
            linkResolver = value;
        }

        public bool GetIsEditMode() {
            return isEditMode;
        }

        public void SetIsEditMode(bool value) {
            isEditMode = value;
        }

        public string TitleImage {
            get {
                return titleImage;
            }
            set {
                titleImage = value;
            }
        }
        
        public string Title {
            get {
                return title;
            }
            set {
                title = value;
            }
        }
        
        public string Autor {
            get {
                return autor;
            }
            set {
                autor = value;
            }
        }
        
        public string Copyright {
            get {
                return copyright;
            }
            set {
                copyright = value;
            }
        }
        
        public string GetFooterText() {
            return footerText;
        }
        
        public void SetFooterText(string value) {
            footerText = value;
        }
        
        public bool EnableBreadcrumbs {
            get {
                return enableBreadcrumbs;
            }
            set {
                enableBreadcrumbs = value;
            }
        }
        
        public string Header {
            get {
                return header;
            }
            set {
                header = value;
            }
        }
        
        /// <summary>
        /// Used only outside edit mode; edit mode writes its own fixed stylesheet list instead.
        /// </summary>
        public List<string> Styles {
            get {
                return styles;
            }
            set {
                styles = value;
            }
        }
        
        public string GetBaseStyle() {
            return baseStyle;
        }
        
        public void SetBaseStyle(string value) {
            baseStyle = value;
        }

        public IElementBuilder GetContent() {
            return content;
        }

        public void SetContent(IElementBuilder value) {
            content = value;
        }
        
        public IDocModel[] GetDocModels() {
            return docModels;
        }
        
        public void SetDocModels(IDocModel[] value) {
            docModels = value;
        }
        
        public bool GetShowFooter() {
            return showFooter;
        }
        
        public void SetShowFooter(bool value) {
            showFooter = value;
        }
        
        public bool GetShowActions() {
            return showActions;
        }
        
        public void SetShowActions(bool value) {
            showActions = value;
        }

        /// <summary>
        /// Without a provider the image name is returned unchanged.
        /// </summary>
        public static string ResolveImage(IHtmlImageProvider provider, string image) {
            if (provider != null) {
                return provider.GetImage(image);
            }
            return image;
        }

        public static string ResolveResource(ILinkResolver resolver, ResourceType type, string name) {
            if (resolver != null) {
                return resolver.GetResourcePath(type, name);
            }
            return name;
        }

        /// <summary>
        /// Without a resolver the href is the model's Name, not a computed path.
        /// </summary>
        public static string ResolveLink(ILinkResolver resolver, IDocModel model) {
            if (resolver != null) {
                return resolver.GetModelPath(model);
            }
            return model.Name;
        }

        /// <summary>
        /// Edit mode ignores Styles and links four fixed stylesheets plus extra editing scripts;
        /// otherwise Styles is linked with the four base scripts. In both lists jQuery comes first
        /// because scripts load in list order and Bootstrap's script depends on jQuery.
        /// </summary>
        public void Build(TextWriter writer) {
            using (HtmlTextWriter htmlWriter = HtmlWriterExtensions.CreateHtmlWriter(writer)) {
                string[] styleFiles = null;
                string[] scriptFiles = null;
                if (GetIsEditMode()) {
                    styleFiles = new string[]{
                        "main.css",
                        "design.css",
                        "icons.css",
                        "bootstrap-toggle.css"
                         };
                    scriptFiles = new string[]{
                        "jquery-1.12.0.min.js",
                        "bootstrap.min.js",
                        "clipboard.min.js",
                        "main.js",
                        "binding.js",
                        "objectpage.js",
                        "bootstrap-toggle.js",
                        "mutate.events.js",
                        "mutate.min.js" 
                         };
                }
                else {
                    styleFiles = Styles.ToArray();
                    scriptFiles = new string[]{
                        "jquery-1.12.0.min.js",
                        "bootstrap.min.js",
                        "clipboard.min.js",
                        "main.js" 
                         };
                }
                WriteDocumentStart(htmlWriter, Title, GetBaseStyle(), GetLinkResolver(), scriptFiles, styleFiles);
                // The page-wrap div encloses header and content only; the footer is written after
                // it closes.
                HtmlWriterExtensions.WriteOpenTagWithClass(htmlWriter, "div", "page-wrap");
                htmlWriter.Indent++;
                WriteHeader(htmlWriter);
                WriteContent(htmlWriter);
                htmlWriter.WriteLine();
                htmlWriter.Indent--;
                htmlWriter.WriteEndTag("div");
                htmlWriter.WriteLine();
                if (GetShowFooter()) {
                    WriteFooter(htmlWriter);
                }
                WriteDocumentEnd(htmlWriter);
            }
        }

        /// <summary>
        /// Must be the last write for a page; it closes the body and html elements opened by
        /// WriteDocumentStart.
        /// </summary>
        public static void WriteDocumentEnd(HtmlTextWriter writer) {
            writer.Indent--;
            writer.WriteEndTag("body");
            writer.WriteLine();
            writer.WriteEndTag("html");
        }

        /// <summary>
        /// Writes the doctype, an English html element and a head with a UTF-8 content type, the
        /// encoded title, scripts and then stylesheets, and opens body, leaving it open for the
        /// caller.
        /// </summary>
        public static void WriteDocumentStart(HtmlTextWriter writer, string title, string baseStyle, ILinkResolver resolver, string[] scripts, string[] styles) {
            writer.WriteLineNoTabs("<!DOCTYPE HTML>");
            HtmlWriterExtensions.WriteOpenTagWithAttribute(writer, "html", "lang", "en");
            writer.WriteFullBeginTag("head");
            writer.WriteLine();
            writer.WriteBeginTag("meta");
            writer.WriteAttribute("http-equiv", "content-type");
            writer.WriteAttribute("content", "text/html;charset=utf-8");
            writer.WriteLine(" />");
            writer.WriteFullBeginTag("title");
            writer.WriteEncodedText(title);
            writer.WriteEndTag("title");
            writer.WriteLine();
            WriteScripts(writer, resolver, scripts);
            WriteStyles(writer, baseStyle, resolver, styles);
            writer.WriteEndTag("head");
            writer.WriteLine();
            // When the product reports a trial, body gets the watermark class; otherwise it is
            // written with no attributes.
            if (ServiceManager.Shell.ProductInfo.IsTrial()) {
                HtmlWriterExtensions.WriteOpenTagWithClass(writer, "body", "watermark");
            }
            else {
                writer.WriteFullBeginTag("body");
            }
            writer.WriteLine();
            writer.Indent++;
        }

        /// <summary>
        /// Writes a header div with two rows: the first holds breadcrumbs and the header text, the
        /// second the title image, title and actions menu. Every block opened here is also closed
        /// here, so the indent level on exit equals the level on entry.
        /// </summary>
        private void WriteHeader(HtmlTextWriter writer) {
            HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "header");
            writer.Indent++;
            HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "row");
            writer.Indent++;
            if (EnableBreadcrumbs) {
                // Breadcrumbs take the full row width when there is no Header text, and two thirds
                // of it when the Header column is also shown.
                HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", string.IsNullOrEmpty(Header) ? "col-xs-12" : "col-xs-8");
                writer.Indent++;
                HtmlWriterExtensions.WriteOpenTagWithClass(writer, "ol", "breadcrumb");
                writer.Indent++;
                // Worked cases: with models A, B, C, D this writes A as the root, B and C as links
                // from the loop, and D as the active item; with one model only the root is
                // written; with two, the root then the active last; with none, an empty list.
                if (GetDocModels().Length != 0) {
                    IDocModel root = GetDocModels()[0];
                    // Outside edit mode the root is a link only when its CoverPage property is
                    // included; otherwise it is written as muted text with no link.
                    if (GetIsEditMode() || root.GetPropertyValue<IIncludable>("CoverPage").Included) {
                        writer.WriteFullBeginTag("li");
                        writer.WriteBeginTag("a");
                        writer.WriteAttribute("href", ResolveLink(GetLinkResolver(), root));
                        writer.WriteAttribute("data-mapping-enabled", "true");
                        writer.Write('>');
                        writer.WriteEncodedText(root.DisplayName);
                        writer.WriteEndTag("a");
                    }
                    else {
                        writer.WriteBeginTag("li");
                        writer.WriteAttribute("class", "text-muted");
                        writer.Write('>');
                        writer.WriteEncodedText(root.DisplayName);
                    }
                    writer.WriteEndTag("li");
                    writer.WriteLine();
                }
                // Runs from the second to the next-to-last element, so the root and the last
                // element are never repeated here.
                for (int index = 1; index < (GetDocModels().Length - 1); index++) {
                    writer.WriteFullBeginTag("li");
                    writer.WriteBeginTag("a");
                    writer.WriteAttribute("href", ResolveLink(GetLinkResolver(), GetDocModels()[index]));
                    writer.WriteAttribute("data-mapping-enabled", "true");
                    writer.Write('>');
                    writer.WriteEncodedText(GetDocModels()[index].DisplayName);
                    writer.WriteEndTag("a");
                    writer.WriteEndTag("li");
                    writer.WriteLine();
                }
                if (GetDocModels().Length > 1) {
                    writer.WriteBeginTag("li");
                    writer.WriteAttribute("class", "active");
                    writer.Write('>');
                    writer.WriteEncodedText(GetDocModels().Last().DisplayName);
                    writer.WriteEndTag("li");
                    writer.WriteLine();
                }
                writer.Indent--;
                writer.WriteEndTag("ol");
                writer.WriteLine();
                writer.Indent--;
                writer.WriteEndTag("div");
                writer.WriteLine();
            }
            // Header column cases: breadcrumbs with Header give a right-aligned four-column cell;
            // breadcrumbs without Header give none; no breadcrumbs give a centered full-width
            // cell, which holds a figure space entity when Header is empty.
            if (!string.IsNullOrEmpty(Header) || !EnableBreadcrumbs) {
                writer.WriteBeginTag("div");
                writer.WriteAttribute("class", EnableBreadcrumbs ? "align-right col-xs-4" : "align-center col-xs-12");
                writer.Write('>');
                if (!EnableBreadcrumbs && string.IsNullOrEmpty(Header)) {
                    writer.Write("&#8199;");
                }
                else {
                    // Header is written without encoding, so any markup in it reaches the page as
                    // HTML.
                    writer.Write(Header);
                }
                writer.WriteEndTag("div");
                writer.WriteLine();
            }
            writer.Indent--;
            writer.WriteEndTag("div");
            writer.WriteLine();
            HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "row");
            writer.Indent++;
            HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "title col-xs-12");
            writer.Indent++;
            // Opens the unclassed wrapper for image, heading and actions; it is the first of the
            // four divs closed at the end of this method.
            writer.WriteFullBeginTag("div");
            writer.Indent++;
            writer.WriteBeginTag("img");
            writer.WriteAttribute("class", "inline-middle image-large");
            // TitleImage is resolved as an image resource, and Title is used both as the image
            // title attribute and as the h1 text.
            writer.WriteAttribute("src", ResolveResource(GetLinkResolver(), ResourceType.Image, TitleImage));
            writer.WriteAttribute("title", Title);
            writer.WriteLine(" />");
            writer.WriteBeginTag("h1");
            writer.WriteAttribute("class", "inline-middle");
            writer.Write('>');
            writer.WriteEncodedText(Title);
            writer.WriteEndTag("h1");
            writer.WriteLine();
            if (GetShowActions()) {
                HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "dropdown actions-btn-wrap");
                writer.Indent++;
                writer.WriteBeginTag("button");
                writer.WriteAttribute("type", "button");
                writer.WriteAttribute("class", "btn btn-default actions-btn");
                writer.WriteAttribute("data-toggle", "dropdown");
                writer.Write('>');
                writer.WriteBeginTag("span");
                writer.WriteAttribute("class", "icon-actions icon-small actions-btn-span");
                writer.Write('>');
                writer.WriteEndTag("span");
                writer.WriteEndTag("button");
                writer.WriteLine();
                HtmlWriterExtensions.WriteOpenTagWithClass(writer, "ul", "dropdown-menu dropdown-menu-right");
                writer.Indent++;
                // Each action is an anchor with a fixed id and href #; Collapse All and Expand All
                // appear on every page that shows the menu.
                WriteActionItem(writer, "CollapseAll", DocumenterSR.CollapseAll);
                WriteActionItem(writer, "ExpandAll", DocumenterSR.ExpandAll);
                if (GetIsEditMode()) {
                    // Include All and Exclude All, after a divider, are offered only in edit mode
                    // and only when the content is a ContentSectionBuilder whose model is not a
                    // collection.
                    ContentSectionBuilder section = GetContent() as ContentSectionBuilder;
                    if (section != null && !(section.Model is IDocModelCollection)) {
                        writer.WriteBeginTag("li");
                        writer.WriteAttribute("class", "divider");
                        writer.Write('>');
                        writer.WriteEndTag("li");
                        writer.WriteLine();
                        WriteActionItem(writer, "IncludeAll", DocumenterSR.IncludeAll);
                        WriteActionItem(writer, "ExcludeAll", DocumenterSR.ExcludeAll);
                    }
                }
                writer.Indent--;
                writer.WriteEndTag("ul");
                writer.WriteLine();
                writer.Indent--;
                writer.WriteEndTag("div");
                writer.WriteLine();
            }
            // Closes, in order, the unclassed wrapper, the title column, the second row and the
            // header div.
            writer.Indent--;
            writer.WriteEndTag("div");
            writer.WriteLine();
            writer.Indent--;
            writer.WriteEndTag("div");
            writer.WriteLine();
            writer.Indent--;
            writer.WriteEndTag("div");
            writer.WriteLine();
            writer.Indent--;
            writer.WriteEndTag("div");
            writer.WriteLine();
        }

        /// <summary>
        /// A page with no content still gets its header and footer; a null content builder writes
        /// nothing.
        /// </summary>
        private void WriteContent(HtmlTextWriter writer) {
            if (GetContent() != null) {
                GetContent().Build(writer);
            }
        }

        private void WriteFooter(HtmlTextWriter writer) {
            FooterBuilder footer = new FooterBuilder();
            footer.Autor = Autor;
            footer.Copyright = Copyright;
            footer.SetCreated(GetFooterText());
            footer.Build(writer);
        }

        private static void WriteScripts(HtmlTextWriter writer, ILinkResolver resolver, string[] scripts) {
            foreach (string script in scripts) {
                string path = ResolveResource(resolver, ResourceType.Script, script);
                HtmlWriterExtensions.WriteScriptReference(writer, path);
            }
        }

        /// <summary>
        /// The base style is linked before every entry of the styles list, so list entries come
        /// later in the cascade and win on equal specificity.
        /// </summary>
        private static void WriteStyles(HtmlTextWriter writer, string baseStyle, ILinkResolver resolver, string[] styles) {
            HtmlWriterExtensions.WriteStylesheetReference(writer, ResolveResource(resolver, ResourceType.Style, baseStyle));
            string[] styleList = styles;
            foreach (string style in styleList) {
                HtmlWriterExtensions.WriteStylesheetReference(writer, ResolveResource(resolver, ResourceType.Style, style));
            }
        }

        /// <summary>
        /// Writes one dropdown item whose anchor has the given id and the encoded caption.
        /// </summary>
        private static void WriteActionItem(HtmlTextWriter writer, string id, string caption) {
            writer.WriteBeginTag("li");
            writer.Write('>');
            writer.WriteBeginTag("a");
            writer.WriteAttribute("id", id);
            writer.WriteAttribute("href", "#");
            writer.Write('>');
            writer.WriteEncodedText(caption);
            writer.WriteEndTag("a");
            writer.WriteEndTag("li");
            writer.WriteLine();
        }
    }
}
