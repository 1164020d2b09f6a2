// Stand-in for the DevExpress.XtraTreeList option groups (third-party DevExpress WinForms suite) that the
// documenter's tree view (Views/TreeView.cs) sets. Options the TreeList replacement acts on say so;
// the others only keep their value (the replacement has no find panel, context menu or cell editor).
using System;
using DevExpress.Data;

namespace DevExpress.XtraTreeList
{
    /// <summary>Lets the owning tree repaint when an option changes.</summary>
    public abstract class TreeListOptionsBase
    {
        internal Action Changed;

        protected void Set<T>(ref T field, T value)
        {
            if (Equals(field, value))
                return;
            field = value;
            Changed?.Invoke();
        }
    }

    public class TreeListOptionsBehavior : TreeListOptionsBase
    {
        private bool allowRecursiveNodeChecking;
        private bool editable = true;
        private bool enableFiltering;

        /// <summary>A check box click also sets the node's descendants and updates its ancestors.</summary>
        public bool AllowRecursiveNodeChecking
        {
            get { return allowRecursiveNodeChecking; }
            set { Set(ref allowRecursiveNodeChecking, value); }
        }

        /// <summary>Kept only: the replacement has no in-place cell editor, its cells are always read-only.</summary>
        public bool Editable
        {
            get { return editable; }
            set { Set(ref editable, value); }
        }

        /// <summary>When false, FindFilterText and FilterNodes leave node visibility alone.</summary>
        public bool EnableFiltering
        {
            get { return enableFiltering; }
            set { Set(ref enableFiltering, value); }
        }
    }

    /// <summary>Kept only: the replacement has no find panel; setting FindFilterText filters at once.</summary>
    public class TreeListOptionsFind : TreeListOptionsBase
    {
        public FindMode FindMode { get; set; }

        public bool ShowClearButton { get; set; }

        public bool ShowCloseButton { get; set; }

        public bool ShowFindButton { get; set; }
    }

    /// <summary>Kept only: the replacement has no column context menu.</summary>
    public class TreeListOptionsMenu : TreeListOptionsBase
    {
        public bool ShowAutoFilterRowItem { get; set; }
    }

    public class TreeListOptionsSelection : TreeListOptionsBase
    {
        private bool enableAppearanceFocusedCell = true;

        /// <summary>When true only the focused row's text cell gets the selection colours; when false the whole row does.</summary>
        public bool EnableAppearanceFocusedCell
        {
            get { return enableAppearanceFocusedCell; }
            set { Set(ref enableAppearanceFocusedCell, value); }
        }
    }

    public class TreeListOptionsView : TreeListOptionsBase
    {
        private DrawFocusRectStyle focusRectStyle = DrawFocusRectStyle.CellFocus;
        private bool showCheckBoxes;
        private bool showColumns = true;
        private bool showHorzLines = true;
        private bool showIndicator = true;
        private bool showVertLines = true;

        /// <summary>Around what a dotted focus rectangle is drawn while the tree has the keyboard focus.</summary>
        public DrawFocusRectStyle FocusRectStyle
        {
            get { return focusRectStyle; }
            set { Set(ref focusRectStyle, value); }
        }

        /// <summary>Shows a check box in every row; clicking it or pressing Space toggles the node.</summary>
        public bool ShowCheckBoxes
        {
            get { return showCheckBoxes; }
            set { Set(ref showCheckBoxes, value); }
        }

        /// <summary>Shows a header row with the column captions.</summary>
        public bool ShowColumns
        {
            get { return showColumns; }
            set { Set(ref showColumns, value); }
        }

        /// <summary>Draws a line under every row.</summary>
        public bool ShowHorzLines
        {
            get { return showHorzLines; }
            set { Set(ref showHorzLines, value); }
        }

        /// <summary>Shows a narrow strip on the left that marks the focused row.</summary>
        public bool ShowIndicator
        {
            get { return showIndicator; }
            set { Set(ref showIndicator, value); }
        }

        /// <summary>Draws a line at the right edge of the text cell.</summary>
        public bool ShowVertLines
        {
            get { return showVertLines; }
            set { Set(ref showVertLines, value); }
        }
    }
}
