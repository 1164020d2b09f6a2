/*
 * Controls editing of OracleSchemaExportOptionGroup. Values are read and written straight through
 * the group. InsertCommit gets a dialog editor and display text built from InsertCommitAfter.
 * IsEnabled ties IncludeTablespaces to IncludePhysicalAttributesClause and
 * WritePasswordForConnectCommand to IncludeConnectCommand. SetValue follows writes to IncludeDrop
 * and IncludeConnectCommand with changes to other options, and names the changed option in
 * optionsToRefresh where it does so.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.SytaTor.SchemaTools;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Oracle {
  internal class OracleSchemaExportOptionGroupController : IOptionGroupController
  {
    #region IOptionGroupController Members

    public bool Edit(object context, IOptionGroup group, string name, IList<string> optionsToRefresh)
    {
      if (name == "InsertCommit")
      {
        // The dialog opens on the current InsertCommitAfter value, and the using block disposes it
        // whether or not the user confirms.
        using (CustomValueEditor dlg = new CustomValueEditor(GetValue(context, group, "InsertCommitAfter"), DbStringsRes.DataOption_InsertCommitAfter))
        {
          // A zero count is not accepted by the dialog.
          dlg.AllowZeroValue = false;
          if (dlg.ShowDialog(ServiceManager.Windows.DialogOwner) == DialogResult.OK)
          {
            // Both values are written straight to the group, bypassing this controller's SetValue,
            // and true reports the edit as applied.
            group.SetValue("InsertCommit", true);
            group.SetValue("InsertCommitAfter", dlg.Result);
            return true;
          }
        }
      }
      // Returned for a cancelled dialog and for any other name, with nothing written.
      return false;
    }

    public object GetDefaultValue(object context, IOptionGroup group, string name)
    {
      return group.GetDefaultValue(name);
    }

    public string GetDescription(object context, IOptionGroup group, string name)
    {
      return null;
    }

    public string GetDisplayText(object context, IOptionGroup group, string name)
    {
      if (name == "InsertCommit")
        return string.Format(DbStringsRes.DataOption_InsertCommit, GetValue(context, group, "InsertCommitAfter"));
      return null;
    }

    public string GetName(object context, IOptionGroup group, string name)
    {
      return null;
    }

    public object GetValue(object context, IOptionGroup group, string name)
    {
      return group.GetValue(name);
    }

    public bool HasSpecialEditor(object context, IOptionGroup group, string name)
    {
      return name == "InsertCommit";
    }

    public bool IsEnabled(object context, IOptionGroup group, string name)
    {
      // The cast throws InvalidCastException for any group that is not an
      // OracleSchemaExportOptionGroup.
      OracleSchemaExportOptionGroup optionGroup = (OracleSchemaExportOptionGroup) group;
      if (name == "IncludeTablespaces")
        return optionGroup.IncludePhysicalAttributesClause;
      if (name == "WritePasswordForConnectCommand")
        return optionGroup.IncludeConnectCommand;
      return true;
    }

    public bool IsVisible(object context, IOptionGroup group, string name)
    {
      return true;
    }

    public bool OnValueChanging(object context, IOptionGroup group, string name, object newValue, IList<string> optionsToRefresh)
    {
      return true;
    }

    public bool SetValue(object context, IOptionGroup group, string name, object value, IList<string> optionsToRefresh)
    {
      // The value is stored before the switch. The (bool) casts below expect boxed bools for these
      // two names, and null or another type throws after the write.
      group.SetValue(name, value);
      OracleSchemaExportOptionGroup optionsGroup = (OracleSchemaExportOptionGroup)group;
      switch (name)
      {
        case "IncludeDrop":
          if ((bool)value)
            optionsGroup.GeneateScriptType = GeneateScriptType.ExportSchema;
          else
            optionsGroup.GeneateScriptType = GeneateScriptType.ScriptCreateOnly;
          break;
        case "IncludeConnectCommand":
          // Only switching the connect command off has a side effect. Switching it back on leaves
          // the password flag false until it is set again.
          if (!(bool)value)
          {
            optionsGroup.WritePasswordForConnectCommand = false;
            // optionsToRefresh must be non-null on this path, or Add throws.
            optionsToRefresh.Add("WritePasswordForConnectCommand");
          }
          break;
      }
      return true;
    }

    #endregion
  }
}
