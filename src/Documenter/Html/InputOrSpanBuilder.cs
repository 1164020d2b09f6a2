/*
 * Renders one value either as an editable text input or as a read-only span holding the
 * HTML-encoded text. The flag set through SetIsInput picks the form, and the extra CSS class
 * applies to both forms.
 */
using System.IO;
using System.Web.UI;
using Devart.SytaTor.Documenter;

namespace Documenter.Html {

	internal class InputOrSpanBuilder : IElementBuilder {
		private bool _edit;
		private string _id;
		private string _spanClass;
		private string _text;
		private string _secondaryClass;

		public InputOrSpanBuilder() {
		}

		#region Properties

		public bool GetIsInput() {
			return _edit;
		}

		public void SetIsInput(bool value) {
			_edit = value;
		}

		public string Id {
			get { return _id; }
			set { _id = value; }
		}

		public string GetCssClass() {
			return _spanClass;
		}

		public void SetCssClass(string value) {
			_spanClass = value;
		}

		public string Text {
			get { return _text; }
			set { _text = value; }
		}

		public string GetSecondaryClass() {
			return _secondaryClass;
		}

		public void SetSecondaryClass(string value) {
			_secondaryClass = value;
		}

		#endregion Properties

		public void Build(TextWriter writer) {
			using(var w = HtmlWriterExtensions.CreateHtmlWriter(writer)) {
				if(GetIsInput()) {
					w.WriteBeginTag("input");
					w.WriteAttribute("id", Id);
					w.WriteAttribute("type", "text");
					// The class attribute always starts with "form-control". An extra class is
					// appended after a space, so "wide" gives "form-control wide".
					if(string.IsNullOrEmpty(GetCssClass()))
						w.WriteAttribute("class", "form-control");
					else
						w.WriteAttribute("class", "form-control " + GetCssClass());
					w.WriteAttribute("aria-describedby", "basic-addon1");
					w.Write('>');
				} else {
					w.WriteBeginTag("span");
					// When the class is null or empty, the span gets no class attribute at all.
					if(!string.IsNullOrEmpty(GetCssClass())) w.WriteAttribute("class", GetCssClass());
					w.Write('>');
					// The text is encoded, so "<b>" shows literally instead of becoming markup.
					w.WriteEncodedText(Text);
					w.WriteEndTag("span");
				}
			}
		}
	}
}
