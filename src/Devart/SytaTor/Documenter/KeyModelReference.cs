using System.Collections.Generic;

namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// The keys a column takes part in, shown as icons in the column's row.
	/// </summary>
	public class KeyModelReference
	{
		private readonly List<KeyModelInfo> keys = new List<KeyModelInfo>();

		public IList<KeyModelInfo> Keys
		{
			get { return keys; }
		}

		public override string ToString()
		{
			return string.Join(", ", keys.ConvertAll(k => k.Description));
		}
	}

	/// <summary>
	/// One key of a column: its object type (for the icon), its description, the page member that
	/// lists it and how many keys of that type the column is in.
	/// </summary>
	public class KeyModelInfo
	{
		public string ObjectType { get; set; }

		public string Description { get; set; }

		public string KeyMember { get; set; }

		public int KeyCount { get; set; }
	}
}
