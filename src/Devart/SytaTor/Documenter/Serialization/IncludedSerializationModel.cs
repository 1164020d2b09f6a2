/*
 * Pairs an item's uid string with its Included flag; both are written as XML attributes of a
 * single element.
 */
using System;
using System.Xml.Serialization;

namespace Devart.SytaTor.Documenter.Serialization
{
	[Serializable]
	public class IncludedSerializationModel
	{
		internal IncludedSerializationModel()
		{
		}

		internal IncludedSerializationModel(string uid, bool included)
		{
			Uid = uid;
			Included = included;
		}

		[XmlAttribute]
		public string Uid
		{
			get;
			set;
		}

		[XmlAttribute]
		public Boolean Included
		{
			get;
			set;
		}
	}
}
