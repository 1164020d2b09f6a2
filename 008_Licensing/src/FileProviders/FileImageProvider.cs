/*
 * Supplies one fixed 32 by 32 image, key and caption for file entries. It also turns a path on
 * disk into a loaded FileViewModel, with the file name as its title and the folder as its path.
 */
using System;
using System.Linq;
using System.Windows.Interop;
using System.Windows;
using Devart.Shell.Common;
using Devart.Shell;
using System.IO;
using wb6dPeFbkQl52f3KXJ;
using w2sQpMaZr6hG47gfQJ;
using sMxZRxQsknM9t4r0UX;

namespace FileProviders
{
  internal sealed class FileImageProvider : FileProviderBase
  {
    /// <summary>
    /// The image is always the same one and does not depend on the request or the flag.
    /// </summary>
    public FrameworkElement GetImage(ImageRequest data, bool isValid)
    {
      return (XamlImage.LoadFrameworkElement(ServiceManager.Images.GetXaml(1006, SkinColors.HintColor), 32, 32));
    }
    
    public string GetImageKey(ImageRequest data)
    {
      return (StringTable.Lookup.Get(13582));
    }
    
    public String GetImageCaption(ImageRequest data)
    {
      return (StringTable.Lookup.Get(13600));
    }
    
    public ViewModelBase CreateFileViewModel(string filePath)
    {
      // A missing file gives null instead of a view model, so callers must check the result.
      if (!File.Exists(filePath))
        return null;
      
      FileViewModel data = new FileViewModel();
      data.Load(filePath);
      data.Title = Path.GetFileName(filePath);
      data.Path = Path.GetDirectoryName(filePath);
      return data;
    }
  }
}
