/*
 * Writes one self-closing checkbox input whose data attributes (data-toggle, data-style,
 * data-width, data-size, data-on and data-off) configure a toggle switch on the page. Optional
 * attributes are left out when their value is empty or, for width, not positive.
 */
using System.IO;
using System.Web.UI;
using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
	internal class ToggleCheckboxBuilder : IElementBuilder
	{
		private string _extraClass;
		private bool _isMini;
		private string _onLabel;
		private string _offLabel;
		private int _width;

		/// <summary>
		/// New toggles are mini unless SetMini(false) is called.
		/// </summary>
		public ToggleCheckboxBuilder()
		{
			SetMini(true);
		}

		public string GetExtraClass()
		{
			return _extraClass;
		}

		public void SetExtraClass(string value)
		{
			_extraClass = value;
		}

		public string Id { get; set; }

		public bool IsMini()
		{
			return _isMini;
		}

		public void SetMini(bool value)
		{
			_isMini = value;
		}

		public bool Checked { get; set; }

		public string GetOnLabel()
		{
			return _onLabel;
		}

		public void SetOnLabel(string value)
		{
			_onLabel = value;
		}

		public string GetOffLabel()
		{
			return _offLabel;
		}

		public void SetOffLabel(string value)
		{
			_offLabel = value;
		}

		public int GetWidth()
		{
			return _width;
		}

		public void SetWidth(int value)
		{
			_width = value;
		}

		public void Build(TextWriter writer)
		{
			using (HtmlTextWriter _writer = HtmlWriterExtensions.CreateHtmlWriter(writer))
			{
				_writer.WriteBeginTag("input");
				if (!string.IsNullOrEmpty(GetExtraClass()))
				{
					_writer.WriteAttribute("class", GetExtraClass());
				}

				if (!string.IsNullOrEmpty(Id))
				{
					_writer.WriteAttribute("id", Id);
				}

				_writer.WriteAttribute("type", "checkbox");
				_writer.WriteAttribute("data-toggle", "toggle");
				_writer.WriteAttribute("data-style", "android");
				// For example, SetWidth(70) writes data-width="70", while the default of 0 writes
				// nothing.
				if (GetWidth() > 0)
				{
					_writer.WriteAttribute("data-width", GetWidth().ToString());
				}
				if (IsMini())
				{
					_writer.WriteAttribute("data-size", "mini");
				}

				if (!string.IsNullOrEmpty(GetOnLabel()))
				{
					_writer.WriteAttribute("data-on", GetOnLabel());
				}

				if (!string.IsNullOrEmpty(GetOffLabel()))
				{
					_writer.WriteAttribute("data-off", GetOffLabel());
				}

				// Written only when true, as checked="True", because the presence of the attribute
				// is what marks the box as checked.
				if (Checked)
				{
					_writer.WriteAttribute("checked", Checked.ToString());
				}

				_writer.Write(" />");
			}
		}
	}
}
