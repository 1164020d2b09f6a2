// Stand-in for DevExpress.XtraGrid.ColumnFilterMode (third-party DevExpress WinForms suite): whether a
// column filters on its values or on their display text. The TreeList replacement compares text in both
// cases (its cell values are shown with ToString()).
namespace DevExpress.XtraGrid
{
    public enum ColumnFilterMode
    {
        Value,
        DisplayText
    }
}
