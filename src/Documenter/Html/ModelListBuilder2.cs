/*
 * Renders a list of items as an HTML ul, or as a muted "no items" note when the list is empty.
 * Items that are doc models with a non-empty resolved link become entries with an icon and either
 * a link or muted text. Anything else falls back to its ToString with an optional icon.
 * FilterIncluded drops models that are not included, and AlwaysLink links models even when they
 * are not included. WriteImage and the entry code both use the image provider and link resolver to
 * turn an object type into an icon URL.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Drawing;
using System.ComponentModel;

using Devart.SytaTor;
using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
    internal class ModelListBuilder2 : IElementBuilder
    {
        private ILinkResolver linkResolver;
        private IHtmlImageProvider imageProvider;
        private bool alwaysLink;
        private bool filterIncluded;
        private IEnumerable<object> list;

        [global::System.Runtime.CompilerServices.SpecialName]
        public ILinkResolver GetLinkResolver() => linkResolver;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetLinkResolver(ILinkResolver value) => this.linkResolver = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public IHtmlImageProvider GetImageProvider() => imageProvider;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetImageProvider(IHtmlImageProvider value) => this.imageProvider = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool GetAlwaysLink() => alwaysLink;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetAlwaysLink(bool value) => this.alwaysLink = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool GetFilterIncluded() => filterIncluded;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetFilterIncluded(bool value) => this.filterIncluded = value;

        /// <summary>
        /// Returns true at once when filtering is off. Otherwise it scans the list for an included
        /// model, so an empty list, or one with none included, returns false. Every item is cast to
        /// DocModel here.
        /// </summary>
        public bool HasIncludedItems()
        {
            if (!GetFilterIncluded()) return true;
            foreach (DocModel model in List)
            {
                if (model.Included)
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerable<object> List
        {
            get { return list; }
            set { list = value; }
        }

        public void Build(TextWriter writer)
        {
            using HtmlTextWriter textWriter = HtmlWriterExtensions.CreateHtmlWriter(writer);
            // Counted once up front because the same flag decides both opening the ul and closing
            // it after the loop.
            bool hasItems = Enumerable.Count(List) > 0;
            if (hasItems)
            {
                HtmlWriterExtensions.WriteOpenTagWithClass(textWriter, "ul", "items-list");
                ++textWriter.Indent;
            }
            else
            {
                textWriter.WriteBeginTag("span");
                textWriter.WriteAttribute("class", "text-muted");
                textWriter.Write('>');
                textWriter.Write(DocumenterSR.ItemsNoFound);
                textWriter.WriteEndTag("span");
            }
            foreach (object item in List)
            {
                // An item takes the linked path only when a resolver is set, the item is an
                // IDocModel and its link resolves to a non-empty string. Otherwise it drops to the
                // plain entry below, even if it is a model.
                if (GetLinkResolver() != null)
                {
                    IDocModel docModel1 = item as IDocModel;
                    if (docModel1 != null)
                    {
                        // Excluded models are skipped only on this path; without a resolver,
                        // FilterIncluded has no effect.
                        if (GetFilterIncluded() && !((IIncludable)docModel1).Included) continue;
                        string link = PageBuilder.ResolveLink(GetLinkResolver(), docModel1);
                        if (!string.IsNullOrEmpty(link))
                        {
                            textWriter.WriteFullBeginTag("li");
                            DocModelCollection modelCollection = item as DocModelCollection;
                            if (modelCollection != null)
                            {
                                textWriter.WriteBeginTag("img");
                                string objectType = docModel1.Name;
                                // A collection's icon uses the ObjectType of its first element,
                                // falling back to the collection's Name when the collection is
                                // empty. This icon sits before the link, unlike single models,
                                // whose icon goes inside it.
                                IDocModel docModel2 = Enumerable.FirstOrDefault<IDocModel>(modelCollection);
                                if (docModel2 != null) objectType = docModel2.ObjectType;
                                textWriter.WriteAttribute("src", PageBuilder.ResolveResource(GetLinkResolver(), ResourceType.Image, GetImageProvider().GetImage(objectType)));
                                textWriter.WriteAttribute("class", "image-small");
                                textWriter.WriteAttribute("title", docModel1.DisplayName);
                                textWriter.WriteLine(" />");
                            }
                            // An included model, or any model when AlwaysLink is set, becomes an
                            // anchor; otherwise its display name is shown muted with no link.
                            if (GetAlwaysLink() || ((IIncludable)docModel1).Included)
                            {
                                textWriter.WriteBeginTag("a");
                                textWriter.WriteAttribute("href", HttpUtility.HtmlEncode(link));
                                textWriter.WriteAttribute("data-mapping-enabled", "true");
                                textWriter.Write('>');
                                if (modelCollection == null) WriteImage(textWriter, docModel1.ObjectType);
                                textWriter.WriteFullBeginTag("span");
                                textWriter.Write(docModel1.DisplayName);
                                textWriter.WriteEndTag("span");
                                textWriter.WriteEndTag("a");
                            }
                            else
                            {
                                if (modelCollection == null) WriteImage(textWriter, docModel1.ObjectType);
                                textWriter.WriteBeginTag("span");
                                textWriter.WriteAttribute("class", "text-muted");
                                textWriter.Write('>');
                                textWriter.Write(docModel1.DisplayName);
                                textWriter.WriteEndTag("span");
                            }
                            textWriter.WriteEndTag("li");
                            textWriter.WriteLine();
                            // Skips the plain fallback entry, which would otherwise write the item
                            // a second time.
                            continue;
                        }
                    }
                }
                textWriter.WriteFullBeginTag("li");
                DocModelIdentifier docModelIdentifier = item as DocModelIdentifier;
                // On the fallback path, only DocModelIdentifier items get an icon.
                if (docModelIdentifier != null) WriteImage(textWriter, docModelIdentifier.ObjectType);
                textWriter.Write(item.ToString());
                textWriter.WriteEndTag("li");
                textWriter.WriteLine();
            }
            // With no items no ul was opened, so there is nothing to close.
            if (!hasItems)
            {
                return;
            }
            --textWriter.Indent;
            textWriter.WriteEndTag("ul");
        }

        /// <summary>
        /// Writes a self-closed small icon for an object type, resolved through the image provider
        /// and then the link resolver.
        /// </summary>
        private void WriteImage(HtmlTextWriter writer, string objectType)
        {
            writer.WriteBeginTag("img");
            writer.WriteAttribute("src", PageBuilder.ResolveResource(GetLinkResolver(), ResourceType.Image, GetImageProvider().GetImage(objectType)));
            writer.WriteAttribute("class", "image-small");
            writer.WriteLine(" />");
        }
    }
}
