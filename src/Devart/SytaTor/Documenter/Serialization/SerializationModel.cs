/*
 * Forms the root object that XmlSerializer writes for a documenter document. It holds the document
 * settings and a flat list of uid/included pairs taken from the document's include selection.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.Serialization
{
	[Serializable]
	public class SerializationModel
	{
		public SerializationModel()
		{
		}

		internal SerializationModel(DocumenterDocument document)
		{
			// Falls back to default settings when the document has no properties or no generation
			// model, so Settings is never null after this constructor.
			Settings = (document.Properties == null || document.GetGenerationModel() == null)
						   ? new SettingsSerializationModel()
						   : new SettingsSerializationModel(document.Properties, document.GetGenerationModel());

			// Each key/value pair of the include selection becomes one Section element, in
			// enumeration order.
			IncludedSection = new List<IncludedSerializationModel>(10);
			foreach (KeyValuePair<string, bool> kvp in document.GetIncludeSelection())
			{
				IncludedSection.Add(new IncludedSerializationModel(kvp.Key, kvp.Value));
			}
		}

		public SettingsSerializationModel Settings
		{
			get;
			set;
		}

		[XmlArrayItem("Section")]
		public List<IncludedSerializationModel> IncludedSection
		{
			get;
			set;
		}
	}
}
