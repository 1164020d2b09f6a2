/*
 * Lets the editor pick the output location and store it as the OutputFile string. The dialog type
 * depends on the current DocumentFormat. PDF output is picked as a single .pdf file, while any
 * other format is picked as a folder. DocumentFormatAttributeEnumerableValueConverter keeps the
 * same path in step when the format changes.
 */
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;

namespace Devart.SytaTor.Documenter.CommadLineSettingsEditor
{
  public class OutputFileAttributeDialogValueConverter : IAttributeDialogValueConverter, IAttributeValueConverter
  {
    public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
    {
      DocumenterCommandLineParameters parameters = (DocumenterCommandLineParameters) model.Parameters;
      // The format is read when the dialog opens, so the format should be set before the output
      // location is chosen.
      if (parameters.DocumentFormat == FileFormat.Pdf)
      {
        // Produces the filter "(*.pdf) | *.pdf".
        string filter = string.Format("(*.{0}) | *.{0}", "pdf");
        return CmdSettingsEditorUtils.GetOpenFileDialogValue(out newValue, parameters.OutputFile, new object[1]
        {
          filter
        });
      }
      // Other formats get a folder browser, which starts from the current OutputFile.
      return CmdSettingsEditorUtils.GetFolderBrowserDialogValue(out newValue, parameters.OutputFile);
    }

    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return ((DocumenterCommandLineParameters) model.Parameters).OutputFile;
    }

    /// <summary>
    /// Because of "as string", a non-string value stores null instead of throwing.
    /// </summary>
    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      ((DocumenterCommandLineParameters) model.Parameters).OutputFile = value as string;
    }
  }
}
