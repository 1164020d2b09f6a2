/*
 * Registers a fixed list of feature names with a features container, each name fetched from the
 * CommandStrings table by its numeric key.
 */
using d9GdpAcbjsuEQ7PuOpl;
using Devart.Shell;

namespace FeatureRegistration
{
  class FeatureRegistry
  {
    /// <summary>
    /// Adds twenty-three features in call order, from the first key to the last. Each name is
    /// looked up through CommandStrings.GetString at call time, so the names come from that table
    /// rather than from literals here. What the container does with a repeated name is up to its
    /// own implementation.
    /// </summary>
    public static void RegisterFeatures(IFeaturesContainer container)
    {
      container.AddFeature(CommandStrings.GetString(16648));
      container.AddFeature(CommandStrings.GetString(16674));
      container.AddFeature(CommandStrings.GetString(16728));
      container.AddFeature(CommandStrings.GetString(16770));
      container.AddFeature(CommandStrings.GetString(1288));
      container.AddFeature(CommandStrings.GetString(16814));
      container.AddFeature(CommandStrings.GetString(16872));
      container.AddFeature(CommandStrings.GetString(16918));
      container.AddFeature(CommandStrings.GetString(16972));
      container.AddFeature(CommandStrings.GetString(1114));
      container.AddFeature(CommandStrings.GetString(17008));
      container.AddFeature(CommandStrings.GetString(1378));
      container.AddFeature(CommandStrings.GetString(17028));
      container.AddFeature(CommandStrings.GetString(8008));
      container.AddFeature(CommandStrings.GetString(17058));
      container.AddFeature(CommandStrings.GetString(17084));
      container.AddFeature(CommandStrings.GetString(17136));
      container.AddFeature(CommandStrings.GetString(17198));
      container.AddFeature(CommandStrings.GetString(17244));
      container.AddFeature(CommandStrings.GetString(17296));
      container.AddFeature(CommandStrings.GetString(4828));
      container.AddFeature(CommandStrings.GetString(17336));
      container.AddFeature(CommandStrings.GetString(17388));
    }
  }
}
