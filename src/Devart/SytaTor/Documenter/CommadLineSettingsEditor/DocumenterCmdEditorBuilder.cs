/*
 * Defines the "document" command for the command-line settings editor. For each attribute key it
 * supplies a display name, a value editor, an enabled state, no dependency checker, and an input
 * state of false. BuildAttributesViewModel lists the thirteen keys. GetAttributeViewModel then
 * combines the per-key overrides below, so a new attribute needs a matching case in each switch.
 * InitializeModel builds a DocumenterCmdEditorBuilderModel over the same parameters, and the value
 * converters later read and write through it. Enabled states come from whether each parameter
 * already has a value, so a loaded command shows its used attributes as switched on.
 */
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.Shell;
using System.Collections.Generic;

namespace Devart.SytaTor.Documenter.CommadLineSettingsEditor
{
  public class DocumenterCmdEditorBuilder : CmdEditorBuilder
  {
    public DocumenterCmdEditorBuilder(IIocContainer container, DocumenterCommandLineParameters parameters)
      : base(container, parameters)
    {
    }

    /// <summary>
    /// The command verb. DocumenterCmdEditorBuilderModel.GetCmdText also starts its command with
    /// the literal "document".
    /// </summary>
    public override string MainAttributeName => "document";

    /// <summary>
    /// The keys are added in this fixed order. Every key here must also appear in GetAttributeName,
    /// or it falls back to the base name.
    /// </summary>
    protected override IList<CmdAttributeViewModel> BuildAttributesViewModel()
    {
      List<CmdAttributeViewModel> attributes = new List<CmdAttributeViewModel>();
      attributes.Add(this.GetAttributeViewModel("projfile", null, false, true));
      attributes.Add(this.GetAttributeViewModel("connection", null, false, true));
      attributes.Add(this.GetAttributeViewModel("database", null, false, true));
      attributes.Add(this.GetAttributeViewModel("password", null, false, true));
      attributes.Add(this.GetAttributeViewModel("documentformat", null, false, true));
      attributes.Add(this.GetAttributeViewModel("outputfile", null, false, true));
      attributes.Add(this.GetAttributeViewModel("author", null, false, true));
      attributes.Add(this.GetAttributeViewModel("copyright", null, false, true));
      attributes.Add(this.GetAttributeViewModel("created", null, false, true));
      attributes.Add(this.GetAttributeViewModel("doctitle", null, false, true));
      attributes.Add(this.GetAttributeViewModel("doclogo", null, false, true));
      attributes.Add(this.GetAttributeViewModel("docdescription", null, false, true));
      attributes.Add(this.GetAttributeViewModel("breadcrumbs", null, false, true));
      return attributes;
    }

    /// <summary>
    /// Returning null for every key gives the attributes no dependency checks on one another.
    /// </summary>
    protected override AttributeDependebcyCheker GetAttributeDependencyCheker(string attributeKey)
    {
      return (AttributeDependebcyCheker) null;
    }

    /// <summary>
    /// Every attribute reports an input state of false, whatever the key.
    /// </summary>
    protected override bool GetAttributeInputState(string attributeKey)
    {
      return false;
    }

    /// <summary>
    /// Maps each known key to its localized caption from DocumenterSR. Unknown keys fall through to
    /// the base class.
    /// </summary>
    protected override string GetAttributeName(string attributeKey)
    {
      switch (attributeKey)
      {
        case "projfile":
          return DocumenterSR.DocumenterCmdEditor_Project;
        case "connection":
          return DocumenterSR.DocumenterCmdEditor_Connection;
        case "database":
          return DocumenterSR.DocumenterCmdEditor_Database;
        case "password":
          return DocumenterSR.DocumenterCmdEditor_Password;
        case "documentformat":
          return DocumenterSR.DocumenterCmdEditor_DocumentFormat;
        case "outputfile":
          return DocumenterSR.DocumenterCmdEditor_OutputFile;
        case "author":
          return DocumenterSR.DocumenterCmdEditor_Author;
        case "copyright":
          return DocumenterSR.DocumenterCmdEditor_Copyright;
        case "created":
          return DocumenterSR.DocumenterCmdEditor_Created;
        case "doctitle":
          return DocumenterSR.DocumenterCmdEditor_DocTitle;
        case "doclogo":
          return DocumenterSR.DocumenterCmdEditor_DocLogo;
        case "docdescription":
          return DocumenterSR.DocumenterCmdEditor_DocDescription;
        case "breadcrumbs":
          return DocumenterSR.DocumenterCmdEditor_Breadcrumbs;
      }
      return base.GetAttributeName(attributeKey);
    }

    /// <summary>
    /// Chooses the editor kind per key. Dialog view models are used for the project file,
    /// connection, output file and logo, an enumerable view model for the format, and plain text
    /// view models for the rest. "breadcrumbs" has no case, so it gets null and carries no value,
    /// only its enabled state.
    /// </summary>
    protected override CmdAttributeValueViewModel GetAttributeValueViewModel(string attributeKey)
    {
      switch (attributeKey)
      {
        case "projfile":
          return (CmdAttributeValueViewModel) new CmdAttributeDialogValueViewModel(this.Model, (IAttributeDialogValueConverter) new ProjFileKeyAttributeDialogValueConverter());
        case "connection":
          return (CmdAttributeValueViewModel) new CmdAttributeDialogValueViewModel(this.Model, (IAttributeDialogValueConverter) new ConnectionAttributeDialogValueConverter());
        case "database":
          return new CmdAttributeValueViewModel(this.Model, (IAttributeValueConverter) new DatabaseAttributeValueConverter());
        case "password":
          // Password uses the shared converter from the UI namespace, which is fully qualified
          // here.
          return new CmdAttributeValueViewModel(this.Model, (IAttributeValueConverter) new Devart.SytaTor.UI.CommadLineSettingsEditor.PasswordAttributeValueConverter());
        case "documentformat":
          return (CmdAttributeValueViewModel) new CmdAttributeEnumerableValueViewModel(this.Model, (IAttributeEnumerableValueConverter) new DocumentFormatAttributeEnumerableValueConverter());
        case "outputfile":
          return (CmdAttributeValueViewModel) new CmdAttributeDialogValueViewModel(this.Model, (IAttributeDialogValueConverter) new OutputFileAttributeDialogValueConverter());
        case "author":
          return new CmdAttributeValueViewModel(this.Model, (IAttributeValueConverter) new AuthorAttributeValueConverter());
        case "copyright":
          return new CmdAttributeValueViewModel(this.Model, (IAttributeValueConverter) new CopyrightAttributeValueConverter());
        case "created":
          return new CmdAttributeValueViewModel(this.Model, (IAttributeValueConverter) new CreatedAttributeValueConverter());
        case "doctitle":
          return new CmdAttributeValueViewModel(this.Model, (IAttributeValueConverter) new DocTitleAttributeValueConverter());
        case "doclogo":
          return (CmdAttributeValueViewModel) new CmdAttributeDialogValueViewModel(this.Model, (IAttributeDialogValueConverter) new DocLogoKeyAttributeDialogValueConverter());
        case "docdescription":
          return new CmdAttributeValueViewModel(this.Model, (IAttributeValueConverter) new DocDescriptionAttributeValueConverter());
      }
      // Any key without a case, including "breadcrumbs", ends here.
      return (CmdAttributeValueViewModel) null;
    }

    protected override void InitializeModel(BaseCommandLineParameters parameters)
    {
      // The parameters must be DocumenterCommandLineParameters, or the cast throws
      // InvalidCastException.
      this.Model = (CmdEditorBuilderModel) new DocumenterCmdEditorBuilderModel(this.Container, (DocumenterCommandLineParameters) parameters);
    }

    /// <summary>
    /// Each key starts enabled when its parameter has a value. For example, an empty Author leaves
    /// "author" off, while "Jane" turns it on. Connection only needs to be non-null.
    /// </summary>
    protected override bool GetAttributeEnabledStatus(string attributeKey)
    {
      DocumenterCommandLineParameters parameters = (DocumenterCommandLineParameters) this.Model.Parameters;
      switch (attributeKey)
      {
        case "projfile":
          return !string.IsNullOrEmpty(parameters.ProjFile);
        case "connection":
          return parameters.Connection != null;
        case "database":
          return !string.IsNullOrEmpty(parameters.Databases);
        case "password":
          return !string.IsNullOrEmpty(parameters.Password);
        case "documentformat":
          // The format is always enabled, so a document format is always part of the generated
          // command.
          return true;
        case "author":
          return !string.IsNullOrEmpty(parameters.Author);
        case "copyright":
          return !string.IsNullOrEmpty(parameters.Copyright);
        case "created":
          return !string.IsNullOrEmpty(parameters.Created);
        case "doclogo":
          return !string.IsNullOrEmpty(parameters.DocLogo);
        case "doctitle":
          return !string.IsNullOrEmpty(parameters.DocTitle);
        case "docdescription":
          return !string.IsNullOrEmpty(parameters.DocDescription);
        case "outputfile":
          return !string.IsNullOrEmpty(parameters.OutputFile);
        case "breadcrumbs":
          // Breadcrumbs also starts enabled. Its enabled flag is later copied into
          // Parameters.Breadcrumbs by the model.
          return true;
      }
      return base.GetAttributeEnabledStatus(attributeKey);
    }
  }
}
