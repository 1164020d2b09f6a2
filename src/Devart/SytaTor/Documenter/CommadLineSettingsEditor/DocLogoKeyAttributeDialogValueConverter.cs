/*
 * Lets the editor pick the document logo through a file dialog as well as read and write it. The
 * picked value goes to the DocLogo string on the documenter parameters.
 */
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.Documenter.CommadLineSettingsEditor
{
  public class DocLogoKeyAttributeDialogValueConverter : IAttributeDialogValueConverter, IAttributeValueConverter
  {
    /// <summary>
    /// Uses a filter with an image group for .jpg, .jpeg and .png and an "All files" fallback. The
    /// result and newValue come straight from CmdSettingsEditorUtils.GetOpenFileDialogValue.
    /// </summary>
    public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
    {
      DocumenterCommandLineParameters parameters = (DocumenterCommandLineParameters) model.Parameters;
      string filter = "Image Files(*.jpg;*.jpeg;*.png)|*.jpg;*.jpeg;*.png|All files (*.*)|*.*";
      return CmdSettingsEditorUtils.GetOpenFileDialogValue(out newValue, parameters.ProjFile, new object[1]
      {
        filter
      });
    }

    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return ((DocumenterCommandLineParameters) model.Parameters).DocLogo;
    }

    /// <summary>
    /// Because of "as string", a non-string value stores null instead of throwing.
    /// </summary>
    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      ((DocumenterCommandLineParameters) model.Parameters).DocLogo = value as string;
    }
  }
}
