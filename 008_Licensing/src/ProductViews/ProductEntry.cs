/*
 * View-model item for a product list holding a name, file path, image, sort position, subtitle and
 * description. Only Image raises a property-change notification; the other values are plain
 * fields, the last three behind get and set methods.
 */
using Devart.Shell.Common;

namespace ProductViews
{
	internal class ProductEntry : ViewModelBase
	{
		private object innerImage;
		private string name;
		private string filePath;
		private int listPosition;
		private string source;
		private string description;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string FilePath
		{
			get { return filePath; }
			set { filePath = value; }
		}

		public object Image
		{
			get { return innerImage; }
			set
			{
				// Reference comparison, so assigning the same object again raises no notification.
				if (innerImage != value)
				{
					innerImage = value;
					OnPropertyChanged(StringTable.Lookup.aJmUkwYbrL(13058));
				}
			}
		}

		public int GetSortOrder()
		{
			return listPosition;
		}

		public void SetSortOrder(int value)
		{
			listPosition = value;
		}

		public string GetSubtitle()
		{
			return source;
		}

		public void SetSubtitle(string value)
		{
			source = value;
		}

		public string GetDescription()
		{
			return description;
		}

		public void SetDescription(string value)
		{
			description = value;
		}

		public System.Windows.Visibility TooltipVisibility
		{
			get {
				// Null or empty FilePath gives Hidden, which in WPF still reserves layout space,
				// unlike Collapsed.
				if(!string.IsNullOrEmpty(FilePath))
				return System.Windows.Visibility.Visible;
				return System.Windows.Visibility.Hidden;
			}	
		}
	}

}
