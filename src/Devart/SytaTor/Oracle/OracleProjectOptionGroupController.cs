/*
 * Serves the option editor for the Oracle project option group. Values and defaults pass straight
 * through to the group, and no option has a custom editor, description, display text or name. The
 * only dependency it reports is that IncludeTablespaces is enabled just while the group's
 * IncludePhysicalAttributesClause is true.
 */
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Oracle
{
  /// <include file='Doc.xml' path="OracleProjectOptionGroupController/OracleProjectOptionGroupController[@name='Class']/member[@name='Class']/*"/>
  internal class OracleProjectOptionGroupController : IOptionGroupController
  {
    #region IOptionGroupController Members

    public bool Edit(object context, IOptionGroup group, string name, IList<string> optionsToRefresh)
    {
      // Returns false for every name because no option here has a special editor; optionsToRefresh
      // is not touched.
      return false;
    }

    public object GetDefaultValue(object context, IOptionGroup group, string name)
    {
      return group.GetDefaultValue(name);
    }

    public string GetDescription(object context, IOptionGroup group, string name)
    {
      // Null is returned here and in GetDisplayText and GetName for every option.
      return null;
    }

    public string GetDisplayText(object context, IOptionGroup group, string name)
    {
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
      return false;
    }

    public bool IsEnabled(object context, IOptionGroup group, string name)
    {
      // The cast assumes the group is an OracleProjectOptionGroup; any other type throws
      // InvalidCastException before the name is checked.
      OracleProjectOptionGroup optionGroup = (OracleProjectOptionGroup)group;
      // Only IncludeTablespaces depends on another option. With IncludePhysicalAttributesClause
      // false it reads as disabled, and with it true it reads as enabled.
      if (name == "IncludeTablespaces")
        return optionGroup.IncludePhysicalAttributesClause;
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
      // Writes go to the group unchecked, and no dependent names are queued in optionsToRefresh.
      group.SetValue(name, value);
      return true;
    }

    #endregion
  }
}
