/*
 * Renders a text value either as a read-only span or, when editing is on, as an empty single-row
 * textarea followed by a hidden panel of Save and Cancel buttons. Callers configure it through the
 * setters and properties, then call Build once per output. The button ids are built from Id, so Id
 * should be set before Build.
 */
using Devart.SytaTor.Documenter;
using System.IO;
using System.Web.UI;

namespace Documenter.Html {
    internal class InlineEditorBuilder : IElementBuilder {
        
        /// <summary>
        /// Chooses which markup Build writes: the textarea with buttons when true, the encoded span
        /// otherwise.
        /// </summary>
        private bool isEditing;
        
        private string id;
        
        private string text;
        
        private string saveText;
        
        private string cancelText;
        
        private string placeholder;
        
        private int tabIndex;

        /// <summary>
        /// Defaults give English button captions and tabindex -1, which keeps the textarea out of
        /// keyboard tab order unless a caller sets another index.
        /// </summary>
        public InlineEditorBuilder() {
            SetSaveText("Save");
            SetCancelText("Cancel");
            SetTabIndex(-1);
        }

        public bool GetIsEditing() {
            return isEditing;
        }

        public void SetIsEditing(bool value) {
            isEditing = value;
        }

        public string Id {
            get {
                return id;
            }
            set {
                id = value;
            }
        }
        
        public string Text {
            get {
                return text;
            }
            set {
                text = value;
            }
        }
        
        public string GetSaveText() {
            return saveText;
        }
        
        public void SetSaveText(string value) {
            saveText = value;
        }
        
        public string GetCancelText() {
            return cancelText;
        }
        
        public void SetCancelText(string value) {
            cancelText = value;
        }
        
        public string GetPlaceholder() {
            return placeholder;
        }
        
        public void SetPlaceholder(string value) {
            placeholder = value;
        }
        
        public int GetTabIndex() {
            return tabIndex;
        }
        
        public void SetTabIndex(int value) {
            tabIndex = value;
        }

        /// <summary>
        /// Wraps the caller's writer in an HtmlTextWriter for this call; the early return in the
        /// editing branch still leaves through the using block, so the wrapper is disposed on both
        /// paths.
        /// </summary>
        public void Build(TextWriter writer) {
            using (HtmlTextWriter htmlWriter = HtmlWriterExtensions.CreateHtmlWriter(writer)) {
                if (GetIsEditing()) {
                    // Text is not written here: the textarea is emitted empty and only the
                    // placeholder attribute carries visible content.
                    htmlWriter.WriteBeginTag("textarea");
                    htmlWriter.WriteAttribute("class", "form-control");
                    htmlWriter.WriteAttribute("rows", "1");
                    htmlWriter.WriteAttribute("id", this.Id);
                    htmlWriter.WriteAttribute("tabindex", GetTabIndex().ToString());
                    htmlWriter.WriteAttribute("placeholder", GetPlaceholder());
                    htmlWriter.Write('>');
                    htmlWriter.WriteEndTag("textarea");
                    htmlWriter.WriteLine();
                    // The button panel starts hidden with display:none; the save button id is
                    // btnSave_ followed by Id, for example btnSave_note1 for Id note1.
                    htmlWriter.WriteBeginTag("div");
                    htmlWriter.WriteAttribute("class", "buttons-panel");
                    htmlWriter.WriteAttribute("style", "display:none");
                    htmlWriter.WriteLine('>');
                    htmlWriter.Indent++;
                    ButtonElementBuilder saveButton = new ButtonElementBuilder();
                    saveButton.Id = "btnSave_" + this.Id;
                    saveButton.SetCssClass("btn btn-primary btn-xs");
                    saveButton.SetCaption(GetSaveText());
                    saveButton.Build(htmlWriter);
                    htmlWriter.WriteLine();
                    ButtonElementBuilder cancelButton = new ButtonElementBuilder();
                    cancelButton.Id = "btnCancel" + this.Id;
                    cancelButton.SetCssClass("btn btn-default btn-xs");
                    cancelButton.SetCaption(GetCancelText());
                    cancelButton.Build(htmlWriter);
                    htmlWriter.WriteLine();
                    htmlWriter.Indent--;
                    htmlWriter.WriteEndTag("div");
                    return;
                }
                // Read-only mode HTML-encodes Text, so markup characters in it show as literal
                // text.
                htmlWriter.WriteBeginTag("span");
                htmlWriter.Write('>');
                htmlWriter.WriteEncodedText(this.Text);
                htmlWriter.WriteEndTag("span");
            }
        }
    }
}
