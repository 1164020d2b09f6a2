using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.Documenter.CommadLineSettingsEditor
{
  public class CopyrightAttributeValueConverter : IAttributeValueConverter
  {
    /// <summary>
    /// The cast assumes the model holds DocumenterCommandLineParameters, and any other parameters
    /// type throws InvalidCastException.
    /// </summary>
    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return ((DocumenterCommandLineParameters) model.Parameters).Copyright;
    }

    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      ((DocumenterCommandLineParameters) model.Parameters).Copyright = (string) value;
    }
  }
}
