/*
 * Turns the editor's enabled attributes into command-line text for the documenter. GetCmdText
 * starts with "document", copies the breadcrumbs check state into the parameters, then appends
 * every enabled key. DocumenterCommandLineGenerator renders the final string from those keys and
 * the same parameters object. The generator is built once in the constructor through the virtual
 * CreateGenerator.
 */
using Devart.SytaTor.DataExport.ConsoleMode;
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.Documenter.CommadLineSettingsEditor
{
  public class DocumenterCmdEditorBuilderModel : CmdEditorBuilderModel
  {
    /// <summary>
    /// Built once from the constructor's parameters, so it holds the same parameters object the
    /// editor changes.
    /// </summary>
    private DocumenterCommandLineGenerator generator;

    public DocumenterCmdEditorBuilderModel(IIocContainer container, DocumenterCommandLineParameters parameters)
      : base(container, parameters)
    {
      // CreateGenerator is virtual and runs from this constructor. An override therefore runs
      // before a subclass's own constructor body and its field initializers.
      this.generator = this.CreateGenerator(container, parameters);
    }

    public override string GetCmdText()
    {
      List<string> commandParts = new List<string>()
      {
        "document"
      };
      // Must run before the keys are passed on, so the generator sees the current breadcrumbs
      // setting in the parameters.
      this.UpdateParams();
      // Keeps the enabled keys in AttributesToEnabledStatus order, and always includes
      // "breadcrumbs" even when it is switched off.
      commandParts.AddRange(this.AttributesToEnabledStatus.Where<KeyValuePair<string, bool>>(new Func<KeyValuePair<string, bool>, bool>(this.GetAttributesEnableStatus)).Select<KeyValuePair<string, bool>, string>(el => el.Key));
      return this.generator.GetCommandLineText(commandParts);
    }

    public override string GetGeneratorType() => "Documenter";

    protected virtual DocumenterCommandLineGenerator CreateGenerator(
      IIocContainer container,
      DocumenterCommandLineParameters parameters)
    {
      return new DocumenterCommandLineGenerator(container, parameters);
    }

    protected virtual void UpdateParams()
    {
      DocumenterCommandLineParameters parameters = this.Parameters as DocumenterCommandLineParameters;
      // Reads the "breadcrumbs" entry by indexer, so AttributesToEnabledStatus must contain that
      // key. The cast uses "as", so a parameters object of another type gives null and fails on
      // this assignment.
      parameters.Breadcrumbs = this.AttributesToEnabledStatus["breadcrumbs"];
    }

    /// <summary>
    /// "breadcrumbs" always passes this filter, so its on/off state travels through
    /// Parameters.Breadcrumbs rather than through whether the key is present.
    /// </summary>
    protected virtual bool GetAttributesEnableStatus(KeyValuePair<string, bool> element)
    {
      return element.Value || element.Key == "breadcrumbs";
    }
  }
}
