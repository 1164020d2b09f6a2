/*
 * Builds string keys for models, properties and includables from their hash codes. It also adds
 * DataBinding entries that pair a data source with a change event and an update function name, for
 * toggles, text and images.
 */
namespace Documenter.Html
{
  using Devart.SytaTor.Documenter;

  /// <summary>
  /// Provides extentions to the PageElementBinding.
  /// </summary>
  internal static class DocumentBindingExtensions
  {
    internal static string ModelKey(IDocModel page)
    {
      // Objects with equal hash codes share a key; for DocModelCollection, that means collections
      // with the same Name.
      return $"Model_{page.GetHashCode()}";
    }

    internal static string PropertyKey(IProperty prop)
    {
      return $"Property_{prop.Name}{prop.GetHashCode()}";
    }

    internal static string IncludableKey(IIncludable incl)
    {
      return $"Property_Includable{incl.GetHashCode()}";
    }

    internal static void BindToggle(this DataBinding bind, object model, string dataSource, string commandName)
    {
      bind.Add(dataSource, "toggleChanged", "updateToggle", model, commandName);
    }

    internal static void BindText(this DataBinding bind, object model, string dataSource, string commandName)
    {
      bind.Add(dataSource, "textChanged", "updateText", model, commandName);
    }

    internal static void BindImage(this DataBinding bind, object model, string dataSource, string commandName)
    {
      bind.Add(dataSource, "imageChanged", "updateImage", model, commandName);
    }
  }
}
