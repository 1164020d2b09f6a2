// Stand-in for the maker's text cache (Devart.SytaTor.ITextCache/TextCache): keeps the long texts of
// the documentation model (scripts) apart from the model, keyed by the object they belong to.
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
	public interface ITextCache
	{
		void AddObject(object key, string text);

		string GetObjectText(object key);

		void Clear();
	}

	public class TextCache : ITextCache
	{
		private readonly Dictionary<object, string> texts = new Dictionary<object, string>();

		public TextCache(IProductInfo productInfo)
		{
			ProductInfo = productInfo;
		}

		public IProductInfo ProductInfo { get; }

		public void AddObject(object key, string text)
		{
			lock (texts)
			{
				texts[key] = text;
			}
		}

		public string GetObjectText(object key)
		{
			lock (texts)
			{
				string text;
				return texts.TryGetValue(key, out text) ? text : string.Empty;
			}
		}

		public void Clear()
		{
			lock (texts)
			{
				texts.Clear();
			}
		}
	}
}
