using System.IO;
using System.Threading.Tasks;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Repository;

namespace Documenter.Html
{
	/// <summary>
	/// Writes one piece of a documentation page.
	/// </summary>
	internal interface IElementBuilder
	{
		void Build(TextWriter writer);
	}

	/// <summary>
	/// Writes an SQL script block; the script text is set before each build.
	/// </summary>
	internal interface IScriptElementBuilder : IElementBuilder
	{
		string Text { get; set; }
	}

	/// <summary>
	/// The kinds of files a page links to.
	/// </summary>
	internal enum ResourceType
	{
		Ref,
		Script,
		Style,
		Image,
	}

	/// <summary>
	/// Writes the documentation of a model in one output format.
	/// </summary>
	internal interface DocumentFormatBase
	{
		Task GenerateAsync(IDocModel documenterModel, IProgress progress);

		void Finish();
	}
}
