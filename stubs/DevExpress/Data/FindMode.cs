// Stand-in for DevExpress.Data.FindMode (third-party DevExpress WinForms suite, not served by any registry):
// when a find panel applies its filter. Only stored by the TreeList replacement (it has no find panel;
// setting TreeList.FindFilterText always filters at once).
namespace DevExpress.Data
{
    public enum FindMode
    {
        Default,
        Always,
        FindClick
    }
}
