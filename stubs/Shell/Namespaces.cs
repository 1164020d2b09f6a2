// Stand-in for small parts of the maker's Studio shell in the namespaces the program's files
// import: Devart.Shell.Resources (reading strings of resource classes by name), Devart.Shell.Actions
// (the shell's document actions) and Devart.Shell.LanguageService (text positions of spans).
using System;
using System.Reflection;

namespace Devart.Shell.Resources
{
	public static class ResourceStrings
	{
		/// <summary>
		/// The value of a static string property (or field) of a resource class, or null.
		/// </summary>
		public static string GetString(Type resource, string key)
		{
			if (resource == null || key == null)
			{
				return null;
			}
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
			PropertyInfo property = resource.GetProperty(key, flags);
			if (property != null && property.PropertyType == typeof(string))
			{
				return (string)property.GetValue(null);
			}
			FieldInfo field = resource.GetField(key, flags);
			if (field != null && field.FieldType == typeof(string))
			{
				return (string)field.GetValue(null);
			}
			return null;
		}
	}
}

namespace Devart.Shell.Actions
{
	/// <summary>
	/// What the Start Page and the Open command do: open a file, make a new document.
	/// </summary>
	public static class DocumentActions
	{
		public static IDocument Open(string fileName)
		{
			return ((DocumentService)ServiceManager.Documents).OpenDocument(System.IO.Path.GetFullPath(fileName), null, Guid.Empty, true);
		}

		public static IDocument New(IDocumentFactory factory, string extension)
		{
			var documents = (DocumentService)ServiceManager.Documents;
			return documents.NewDocument(factory, documents.GenerateNewMoniker("Documentation", extension));
		}
	}
}

namespace Devart.Shell.LanguageService
{
	/// <summary>
	/// Character offsets of text spans (0-based lines and columns) in a text.
	/// </summary>
	public static class SourceText
	{
		public static int GetOffset(string text, int line, int column)
		{
			int offset = 0;
			for (int current = 0; current < line && offset < text.Length; current++)
			{
				int next = text.IndexOf('\n', offset);
				if (next < 0)
				{
					return text.Length;
				}
				offset = next + 1;
			}
			return Math.Min(text.Length, offset + column);
		}

		public static string GetText(string text, TextSpan span)
		{
			if (span.IsEmpty || text == null)
			{
				return string.Empty;
			}
			int start = GetOffset(text, span.StartLine, span.StartColumn);
			int end = GetOffset(text, span.EndLine, span.EndColumn);
			return end > start ? text.Substring(start, end - start) : string.Empty;
		}
	}
}
