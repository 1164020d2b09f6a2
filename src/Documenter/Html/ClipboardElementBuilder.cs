/*
 * Renders a property's content block with an optional copy-to-clipboard button above it. Build
 * first writes the button div when ShowCopyButton is true, which both constructors set by default.
 * It then writes a content div whose class begins with the current property's Name, and the
 * button's data-clipboard-target selects that same class. The content comes from the wrapped
 * script builder, written one indent level deeper. CurrentProperty must be set before Build,
 * because both divs read its Name.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;

using Devart.SytaTor;
using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
    internal class ClipboardElementBuilder : IElementBuilder
    {
        /// <summary>
        /// Supplies the inner content of the target div; only the constructor that takes it assigns
        /// a value.
        /// </summary>
        private IScriptElementBuilder contentBuilder;
        private IProperty currentProperty;
        private bool showCopyButton;

        public ClipboardElementBuilder()
        {
            SetShowCopyButton(true);
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public IProperty GetCurrentProperty() => currentProperty;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetCurrentProperty(IProperty value) => this.currentProperty = value;

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool GetShowCopyButton() => showCopyButton;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetShowCopyButton(bool value) => this.showCopyButton = value;

        public ClipboardElementBuilder(IScriptElementBuilder contentBuilder)
        {
            SetShowCopyButton(true);
            this.contentBuilder = contentBuilder;
        }

        public void Build(TextWriter textWriter)
        {
            using var source = HtmlWriterExtensions.CreateHtmlWriter(textWriter);
            if (GetShowCopyButton())
            {
                HtmlWriterExtensions.WriteOpenTagWithClass(source, "div", "zero-clipboard");
                ++source.Indent;
                source.WriteBeginTag("span");
                source.WriteAttribute("class", "btn-clipboard btn-default panel-default");
                source.WriteAttribute("data-clipboard-action", "copy");
                // Points the copy action at the content div written below. For example, a property
                // named Script gives the target ".Script" and the div class "Script
                // panel-default".
                source.WriteAttribute("data-clipboard-target", "." + GetCurrentProperty().Name);
                source.WriteAttribute("data-toggle", "tooltip");
                source.WriteAttribute("title", DocumenterSR.CopyToClipboard);
                source.Write('>');
                source.Write(DocumenterSR.Copy);
                source.WriteEndTag("span");
                --source.Indent;
                source.WriteEndTag("div");
            }
            HtmlWriterExtensions.WriteOpenTagWithAttributes(source, "div", new[] { Tuple.Create("class", GetCurrentProperty().Name + "  panel-default"), Tuple.Create("style", "word-wrap: break-word; padding-right:60px") });
            ++source.Indent;
            contentBuilder.Build(source);
            --source.Indent;
            source.WriteEndTag("div");
        }
    }
}
