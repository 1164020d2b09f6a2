/*
 * Reads and writes the XML document file through one lazily created, shared XmlSerializer for
 * SerializationModel. On write, two header comments precede the serialized model. On read, any
 * failure is rethrown as XmlSerializationException carrying the reader.
 */
using System.Xml;
using System.Xml.Serialization;
using Devart.SytaTor;
using Devart.SytaTor.Documenter.Serialization;

namespace Documenter.Html
{
	internal class DocumentSerializer
	{
		private XmlSerializer _serializer;
		private static DocumentSerializer _instance;

		private DocumentSerializer()
		{
			// PDF options are registered as an extra type because FormatOptions is declared as
			// object.
			_serializer = new XmlSerializer(typeof(SerializationModel), new [] { typeof(PdfOptionsSerializationModel) });
		}

		public static DocumentSerializer Instance()
		{
			if (_instance == null)
				_instance = new DocumentSerializer();
			return _instance;
		}

		internal void WriteDocument(XmlTextWriter writer, DocumenterDocument item)
		{
			var document = new SerializationModel(item);
 
			writer.WriteStartDocument();
			writer.WriteComment(" Devart (www.devart.example), Documenter document file ");
			writer.WriteComment(" Modifying this generated file will probably render it invalid ");
 			_serializer.Serialize(writer, document);
			writer.WriteEndDocument();
		}

		public SerializationModel ReadDocument(XmlTextReader reader)
		{
			try
			{
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched.
				reader.XmlResolver = null;
				return _serializer.Deserialize(reader) as SerializationModel;
			}
			catch (System.Exception ex)
			{
				throw new XmlSerializationException(ex, reader);
			}
		}
	}
}
