/*
 * Writes a single button element of type button, taking its id, class and caption from the
 * settable members, through an HTML writer wrapped around the given TextWriter.
 */
using System.IO;
using System.Web.UI;
using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
	internal class ButtonElementBuilder : IElementBuilder
	{
		private string _cssClass;
		private string _caption;

		public string Id { get; set; }

		public string GetCssClass()
		{
			return _cssClass;
		}

		public void SetCssClass(string value)
		{
			_cssClass = value;
		}

		public string GetCaption()
		{
			return _caption;
		}

		public void SetCaption(string value)
		{
			_caption = value;
		}

		public void Build(TextWriter writer)
		{
			using (HtmlTextWriter _writer = HtmlWriterExtensions.CreateHtmlWriter(writer))
			{
				_writer.WriteBeginTag("button");
				_writer.WriteAttribute("id", Id);
				// A button of type button does not submit an enclosing form when clicked.
				_writer.WriteAttribute("type", "button");
				_writer.WriteAttribute("class", GetCssClass());
				_writer.Write(HtmlTextWriter.TagRightChar);
				_writer.Write(GetCaption());
				_writer.WriteEndTag("button");
			}
		}
	}
}
