/*
 * Renders a text value either as an editable textarea or as a read-only span. The span keeps the
 * text's line breaks as <br> elements. The row count defaults to 1, and the CSS class and
 * placeholder are optional.
 */
using System.IO;
using System.Web.UI;
using Devart.SytaTor.Documenter;

namespace Documenter.Html {

	internal class TextAreaOrSpanBuilder : IElementBuilder {
		private bool _multiline;
		private int _rows;
		private string _id;
		private string _text;
		private string _cssClass;
		private string _placeholder;

		public TextAreaOrSpanBuilder() {
			SetRowCount(1);
		}

		#region Properties

		public bool GetIsTextArea() {
			return _multiline;
		}

		public void SetIsTextArea(bool value) {
			_multiline = value;
		}

		public string Id {
			get { return _id; }
			set { _id = value; }
		}

		public string Text {
			get { return _text; }
			set { _text = value; }
		}

		public int GetRowCount() {
			return _rows;
		}

		public void SetRowCount(int value) {
			_rows = value;
		}

		public string GetCssClass() {
			return _cssClass;
		}

		public void SetCssClass(string value) {
			_cssClass = value;
		}

		public string GetPlaceholderText() {
			return _placeholder;
		}

		public void SetPlaceholderText(string value) {
			_placeholder = value;
		}

		#endregion Properties

		public void Build(TextWriter writer) {
			using(var w = HtmlWriterExtensions.CreateHtmlWriter(writer)) {
				if(GetIsTextArea()) {
					w.WriteBeginTag("textarea");
					if(string.IsNullOrEmpty(GetCssClass()))
						w.WriteAttribute("class", "form-control");
					else
						w.WriteAttribute("class", "form-control " + GetCssClass());

					// With the constructor default, the textarea is one row high unless
					// SetRowCount is called.
					w.WriteAttribute("rows", GetRowCount().ToString());
					w.WriteAttribute("id", Id);
					w.WriteAttribute("placeholder", GetPlaceholderText());

					// With a placeholder, focusing the box clears the hint and leaving it writes
					// the same text back.
					if(!string.IsNullOrEmpty(GetPlaceholderText())) {
						w.WriteAttribute("onfocus", "this.placeholder=''");
						w.WriteAttribute("onblur", string.Format("this.placeholder='{0}'", GetPlaceholderText()));
					}
					w.Write('>');

					w.WriteEndTag("textarea");
				} else {
					w.WriteBeginTag("span");
					w.WriteAttribute("class", GetCssClass());
					w.Write('>');

					// Reading stops at the end of the text, so empty lines are kept as line breaks;
					// Text must not be null, or the StringReader constructor throws.
					using(var rdr = new StringReader(this.Text)) {
						// Despite its name, isFirst becomes true after the first line is written.
						// <br> therefore goes only between lines: "a\nb" gives "a<br>b", with no
						// leading or trailing break.
						var isFirst = false;
						while(true) {
							var line = rdr.ReadLine();
							if(line == null)
								break;

							if(isFirst)
								w.WriteFullBeginTag("br");

							// Each line is HTML-encoded separately, so markup in the text is
							// shown, not interpreted.
							w.WriteEncodedText(line);
							isFirst = true;
						}
					}

					w.WriteEndTag("span");
				}
			}
		}
	}
}
