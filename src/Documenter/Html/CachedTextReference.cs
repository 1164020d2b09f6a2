/*
 * Registers an object's text in a text cache when the reference is created, and reads that text
 * back from the cache each time the reference is converted to a string.
 */
using Devart.SytaTor;

namespace Documenter.Html
{
	internal class CachedTextReference
	{
		private ITextCache textCache;

		private object cachedObject;

		public CachedTextReference(ITextCache cache, object obj, string text)
		{
			textCache = cache;
			cachedObject = obj;
			textCache.AddObject(obj, text);
		}

		public static implicit operator string(CachedTextReference reference)
		{
			return reference.ToString();
		}

		public override string ToString()
		{
			return textCache.GetObjectText(cachedObject);
		}
	}
}
