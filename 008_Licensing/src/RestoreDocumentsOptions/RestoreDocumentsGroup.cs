/*
 * Option group named RestoreDocuments whose constructor replaces three inherited defaults with two
 * boolean values and one text value.
 */
using d9GdpAcbjsuEQ7PuOpl;
using Devart.Shell;

namespace RestoreDocumentsOptions
{
  [OptionGroup(Name = "RestoreDocuments")]
  class RestoreDocumentsGroup : RestoreDocumentsOptionGroup
  {
    public RestoreDocumentsGroup()
    {
      ChangeDefaultValue(CommandStrings.GetString(13870), true);
      ChangeDefaultValue(CommandStrings.GetString(13914), false);
      ChangeDefaultValue(CommandStrings.GetString(13966), CommandStrings.GetString(14008));
    }
  }
}
