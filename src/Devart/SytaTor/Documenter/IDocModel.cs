using System.Collections.Generic;

namespace Devart.SytaTor.Documenter
{
	/// <summary>
	/// A node of the documentation model: an object with properties and member sections.
	/// </summary>
	public interface IDocModel
	{
		string Name { get; }

		string DisplayName { get; }

		int ImageId { get; }

		string ObjectType { get; }

		IDocModel Owner { get; }

		IEnumerable<IProperty> Properties { get; }

		IEnumerable<IProperty> Members { get; }

		void AddProperty(IProperty property);

		void AddMember(IProperty member);

		IProperty GetProperty(string name);

		IProperty GetMember(string name);
	}

	/// <summary>
	/// A documentation model that holds a list of other models.
	/// </summary>
	public interface IDocModelCollection : IDocModel, IEnumerable<IDocModel>
	{
		int ObjectsCount { get; }

		IEnumerable<IDocModel> Objects { get; }
	}

	/// <summary>
	/// A named value of a documentation model and how it is presented.
	/// </summary>
	public interface IProperty
	{
		string Name { get; }

		object Value { get; set; }

		PresentationType PresentationType { get; }

		bool Visible { get; }

		string DisplayName { get; }
	}

	/// <summary>
	/// Something the user can include in or exclude from the documentation.
	/// </summary>
	public interface IIncludable
	{
		bool Included { get; set; }
	}

	/// <summary>
	/// A property that can be included in or excluded from the documentation.
	/// </summary>
	public class IncludableProperty : Property, IIncludable
	{
		public IncludableProperty(string name, object value, PresentationType presentationType, string displayName)
			: base(name, value, presentationType, displayName)
		{
			Included = true;
		}

		public IncludableProperty(string name, object value, PresentationType presentationType, bool visible, string displayName)
			: base(name, value, presentationType, visible, displayName)
		{
			Included = true;
		}

		public bool Included { get; set; }
	}

	/// <summary>
	/// How a property is presented on a documentation page. The providers' builders name the same
	/// presentations under several names: a value cell (Property), a text block (Text), a grid of rows
	/// (Table), a list of links (List, ListOfIncluded) and a script (Script).
	/// </summary>
	public enum PresentationType
	{
		Property,
		Table,
		List,
		ListOfIncluded,
		TableNameDescription,
		Text,
		PropertyTable,
		Script,
		SectionsToInclude,
		Code,
		Textual = Text,
		Memo = Text,
		Details = Text,
		Grid = Table,
		ObjectList = List,
		Section = ListOfIncluded,
		SqlScript = Script,
		Plain = Property,
		Regular = Property,
		Vertical = Property,
		Description = Property,
		AlwaysShow = Property,
		Data = Property,
		BreadCrumbs = Table,
		NameOnly = List,
		Reference = Property,
		Object = TableNameDescription,
	}

	/// <summary>
	/// The output format of the documentation.
	/// </summary>
	public enum FileFormat
	{
		Html,
		Pdf,
		Markdown,
	}
}
