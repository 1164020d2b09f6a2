/*
 * Lets the editor pick the documenter project file with an open-file dialog and stores the chosen
 * path as the ProjFile string on the documenter parameters.
 */
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.Documenter.CommadLineSettingsEditor
{
  public class ProjFileKeyAttributeDialogValueConverter : IAttributeDialogValueConverter, IAttributeValueConverter
  {
    public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
    {
      DocumenterCommandLineParameters parameters = (DocumenterCommandLineParameters) model.Parameters;
      // Produces the filter "(*.ddoc) | *.ddoc". The dialog starts from the current ProjFile
      // value.
      string filter = string.Format("(*{0}) | *{0}", ".ddoc");
      return CmdSettingsEditorUtils.GetOpenFileDialogValue(out newValue, parameters.ProjFile, new object[1]
      {
        filter
      });
    }

    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return ((DocumenterCommandLineParameters) model.Parameters).ProjFile;
    }

    /// <summary>
    /// Because of "as string", a non-string value stores null. An empty or null ProjFile turns
    /// "projfile" off when the builder works out enabled states.
    /// </summary>
    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      ((DocumenterCommandLineParameters) model.Parameters).ProjFile = value as string;
    }
  }
}
