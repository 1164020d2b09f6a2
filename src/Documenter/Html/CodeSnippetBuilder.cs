/*
 * Renders signature text as colored HTML in two parts: a div holding a "Copy" span whose
 * data-clipboard-target is the codescript class, then the codescript div holding the rendered
 * signatures. InnerBuild parses Text with CodeSignatures.FromString. If no exception messages come
 * back, it writes the using lines and then each type with its base list, methods and properties;
 * otherwise it writes only the messages, in red. Line breaks and indentation are written as <br>
 * and &nbsp;. Every name goes through WritePackageName, and every colored run goes through
 * WriteColorTextPart, which writes a font element.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.Documenter;
using System.IO;
using System.Web.UI;
using System.Drawing;

namespace Documenter.Html {
	/// <summary>
	/// Builds code signatures with highlighting
	/// </summary>
	class CodeSnippetBuilder: IElementBuilder {
		/// <summary>
		/// Blue marks keywords, type kinds and accessors; the RGB(43,145,175) color marks the last
		/// segment of a dotted name.
		/// </summary>
		private Color defaultSignatureColor;
		private Color methodNameColor; 

		public CodeSnippetBuilder() {
			defaultSignatureColor = Color.Blue;
			methodNameColor = Color.FromArgb(43, 145, 175);
		}

		/// <summary>
		/// Reused by every Split call in this class.
		/// </summary>
		char[] dotSeparator = {'.'};
		char[] commaSeparator = {','};

		/// <summary>
		/// Gets or sets signature
		/// </summary>
		private string text;
		public string Text {
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// Constructs method signature
		/// </summary>
		/// <param name="outWriter">Output stream</param>
		public void Build(TextWriter outWriter) {
			using (HtmlTextWriter writer = HtmlWriterExtensions.CreateHtmlWriter(outWriter)) {
				HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "zero-clipboard");
				writer.Indent++;

				writer.WriteBeginTag("span");
				writer.WriteAttribute("class", "btn-clipboard btn-default panel-default");
				writer.WriteAttribute("data-clipboard-action", "copy");
				writer.WriteAttribute("data-clipboard-target", ".codescript");
				writer.WriteAttribute("data-toggle", "tooltip");
				writer.WriteAttribute("title", "Copy to clipboard");
				writer.Write('>');
				writer.Write("Copy");                                               
				writer.WriteEndTag("span");

				writer.Indent--;
				writer.WriteEndTag("div");

				HtmlWriterExtensions.WriteOpenTagWithClass(writer, "div", "codescript panel-default");
				writer.Indent++;

				InnerBuild(writer);

				writer.Indent--;
				writer.WriteEndTag("div");
			}
		}

		private void InnerBuild(HtmlTextWriter writer) {
			CodeSignatures codeSignatures = CodeSignatures.FromString(Text);

			// A null or empty message list counts as success; otherwise the messages are joined by
			// <br> and no signatures are written.
			if (codeSignatures.ExceptionMessages == null || codeSignatures.ExceptionMessages.Count == 0) {
				foreach (string referenceAssemblie in codeSignatures.ReferenceAssemblies) {
					WriteColorTextPart(writer, "using ", Color.Blue);
					WritePackageName(writer, referenceAssemblie);
					writer.Write(";<br>");
				}
				foreach (TypeSignature typeSignature in codeSignatures.TypeSignatureList) {
					writer.Write("<br>");
					WriteColorTextPart(writer, typeSignature.TypeName, defaultSignatureColor);
					writer.Write(" ");
					WritePackageName(writer, typeSignature.Name);

					// Interfaces are listed before base objects.
					var inherits = new List<string>();
					inherits.AddRange(typeSignature.InheritInterfaces);
					inherits.AddRange(typeSignature.InheritObjects);

					bool isFirst = true;
					foreach (string inherit in inherits) {
						if (isFirst) {
							isFirst = false;
							writer.Write(" : ");
						} else {
							// Continuation lines line up under the first base: one &nbsp; per
							// TypeName character minus two, plus one more before ", ". For
							// example, TypeName "class" (5 characters) gives 3 + 1 = 4 spaces.
							// Each base ends with <br>, so " {" follows the last base on a new
							// line, or follows the name directly when there are no bases.
							for (int j = 0; j < typeSignature.TypeName.Length - 2; j++)
								writer.Write("&nbsp;");
							writer.Write("&nbsp;, ");
						}
						WritePackageName(writer, inherit);
						writer.Write("<br>");
					}
					writer.Write(" {<br>");

					foreach (string method in typeSignature.Methods)
						WriteMethodLine(writer, method);
					// A blank line separates methods from properties only when both lists are
					// non-empty.
					if (typeSignature.Methods.Count > 0 && typeSignature.Properties.Count > 0)
						writer.Write("<br>");

					foreach (string property in typeSignature.Properties)
						WritePropertLine(writer, property);

					writer.Write("}<br>");
				}
			} else {
				List<string> message = codeSignatures.ExceptionMessages;
				WriteColorTextPart(writer, message[0], Color.Red);
				for (int i = 1; i < message.Count; i++) {
					writer.Write("<br>");
					WriteColorTextPart(writer, message[i], Color.Red);
				}
			}
		}

		/// <summary>
		/// Builds method for long signature
		/// </summary>
		/// <param name="writer">Output stream</param>
		/// <param name="methodLine">Line that contains method</param>
		private void WriteMethodLine(HtmlTextWriter writer, string methodLine) {
			writer.Write("&nbsp;&nbsp;");

			// Filling modifiers and retunType
			int index = methodLine.IndexOf(' ');
			// methodLine must contain a space, a '(' after it and a ')'. The text before the first
			// space goes through WritePackageName.
			WritePackageName(writer, methodLine.Substring(0, index));

			int startBracket = methodLine.IndexOf('(', index);
			int endBracket = methodLine.LastIndexOf(')');

			// For "public void Run(int a)", "public" was written above and " void Run(" is written
			// here, encoded and uncolored. The parameter "int a" then goes through
			// WritePackageName, which colors "int" as a name and " a" blue.
			writer.WriteEncodedText(methodLine.Substring(index, startBracket - index + 1));
			// The text between that '(' and the last ')' is split on commas. An empty parameter
			// list yields one empty string, which writes nothing.
			string[] parameters = methodLine.Substring(startBracket + 1, endBracket - startBracket - 1).Split(commaSeparator);

			bool first = true;
			foreach (string parameter in parameters) {
				if (!first) writer.Write(", ");

				if (!string.IsNullOrEmpty(parameter))
					WritePackageName(writer, parameter);

				first = false;
			}
			writer.Write(");<br>");
		}

		/// <summary>
		/// Builds method for property signature
		/// </summary>
		/// <param name="writer">Output stream</param>
		/// <param name="methodLine">Line that contains property</param>
		private void WritePropertLine(HtmlTextWriter writer, string methodLine) {
			writer.Write("&nbsp;&nbsp;");

			// Filling modifiers and retunType
			int index = methodLine.IndexOf(' ');
			WritePackageName(writer, methodLine.Substring(0, index));

			// methodLine must contain a '{' after its first space.
			int curlyBracket = methodLine.IndexOf('{', index);

			writer.WriteEncodedText(methodLine.Substring(index, curlyBracket - index));
			writer.Write(" { ");

			string propertyAccessors = methodLine.Substring(curlyBracket);
			// propertyAccessors starts with '{' at index 0, so a result above 0 means "get" (or
			// "set" below) appears somewhere after the brace. Accessors are always written in
			// get-then-set order.
			if (propertyAccessors.IndexOf("get") > 0) {
				WriteColorTextPart(writer, " get", defaultSignatureColor);
				writer.Write(";");
			}
			if (propertyAccessors.IndexOf("set") > 0) {
				WriteColorTextPart(writer, " set", defaultSignatureColor);
				writer.Write(";");
			}
			writer.Write(" }<br>");
		}

		/// <summary>
		/// Builds method for package signature
		/// </summary>
		/// <param name="writer">Output stream</param>
		/// <param name="packageLine">Line that contains method</param> 
		private void WritePackageName(HtmlTextWriter writer, string packageLine) {

			// Each segment except the last is written plain and followed by a dot. The last
			// segment is split at its first space. For example, "System.Collections.IList list"
			// writes "System." and "Collections.", then "IList" in the name color and " list" in
			// blue.
			string[] packages = packageLine.Trim().Split(dotSeparator);
			int i = 0;
			while (i < packages.Length - 1) {
				writer.WriteEncodedText(packages[i++]);
				writer.Write(".");
			}

			string packageType = packages[packages.Length - 1];
			int index = packageType.IndexOf(' ');

			if (index < 0) {
				WriteColorTextPart(writer, packageType, methodNameColor);
				return;
			}
			WriteColorTextPart(writer, packageType.Substring(0, index), methodNameColor);
			WriteColorTextPart(writer, packageType.Substring(index), defaultSignatureColor);
		}

		private void WriteColorTextPart(HtmlTextWriter writer, string text, Color color) {
			// AddAttribute must precede RenderBeginTag so the color lands on this font tag. ToHtml
			// gives "Blue" for Color.Blue and "#2B91AF" for RGB(43,145,175).
			writer.AddAttribute("color", ColorTranslator.ToHtml(color));
			writer.RenderBeginTag("font");
			writer.WriteEncodedText(text);
			writer.RenderEndTag();
		}
	}
}
