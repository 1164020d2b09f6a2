/*
 * Lets the editor show the document format as a drop-down of every FileFormat value and store the
 * choice on the documenter parameters. Storing a format also edits the output path so that only
 * PDF output carries a ".pdf" extension. OutputFileAttributeDialogValueConverter reads the same
 * DocumentFormat to choose between a file dialog and a folder dialog.
 */
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace Devart.SytaTor.Documenter.CommadLineSettingsEditor
{
  public class DocumentFormatAttributeEnumerableValueConverter : IAttributeEnumerableValueConverter, IAttributeValueConverter
  {
    /// <summary>
    /// Builds a new collection on every call, so the model argument has no effect on the items.
    /// </summary>
    public ObservableCollection<SourceItem> GetEnumerableSource(
      CmdEditorBuilderModel model)
    {
      return this.PrepareCollection();
    }

    public object GetValueFromModel(CmdEditorBuilderModel model)
    {
      return ((DocumenterCommandLineParameters) model.Parameters).DocumentFormat;
    }

    public void SetValueToModel(CmdEditorBuilderModel model, object value)
    {
      DocumenterCommandLineParameters parameters = (DocumenterCommandLineParameters) model.Parameters;
      // The value must be a boxed FileFormat, or the unboxing cast throws.
      parameters.DocumentFormat = (FileFormat) value;
      // The extension is taken before either rewrite below, so both checks see the original path.
      string extension = Path.GetExtension(parameters.OutputFile);
      // Leaving PDF drops the ".pdf" text from the path through Replace, so "out\report.pdf"
      // becomes "out\report". The comparison is case-sensitive, so ".PDF" does not match here.
      if (extension == ".pdf" && parameters.DocumentFormat != FileFormat.Pdf)
        parameters.OutputFile = parameters.OutputFile.Replace(".pdf", "");
      // Returns unless the old extension was not ".pdf" and the new format is Pdf. For example,
      // "out\report" with Pdf continues below and becomes "out\report.pdf".
      if (!(extension != ".pdf") || parameters.DocumentFormat != FileFormat.Pdf)
        return;
      parameters.OutputFile = Path.ChangeExtension(parameters.OutputFile, ".pdf");
    }

    /// <summary>
    /// Each item's Key is the enum value and its Value is the upper-cased name, for example Pdf
    /// becomes "PDF". Items follow the order of Enum.GetValues.
    /// </summary>
    private ObservableCollection<SourceItem> PrepareCollection()
    {
      ObservableCollection<SourceItem> observableCollection = new ObservableCollection<SourceItem>();
      foreach (object value in Enum.GetValues(typeof (FileFormat)))
      {
        FileFormat fileFormat = (FileFormat) value;
        observableCollection.Add(new SourceItem()
        {
          Key = fileFormat,
          Value = fileFormat.ToString().ToUpper()
        });
      }
      return observableCollection;
    }
  }
}
