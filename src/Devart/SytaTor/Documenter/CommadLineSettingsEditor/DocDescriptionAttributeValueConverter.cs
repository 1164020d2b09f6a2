/*
 * Links the editor's doc description attribute to the DocDescription string on the documenter
 * parameters, reading and writing it directly.
 */
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.Documenter.CommadLineSettingsEditor
{
  public class DocDescriptionAttributeValueConverter : IAttributeValueConverter
  {
    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return ((DocumenterCommandLineParameters) model.Parameters).DocDescription;
    }

    /// <summary>
    /// A null value clears DocDescription. A non-string value throws InvalidCastException.
    /// </summary>
    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      ((DocumenterCommandLineParameters) model.Parameters).DocDescription = (string) value;
    }
  }
}
