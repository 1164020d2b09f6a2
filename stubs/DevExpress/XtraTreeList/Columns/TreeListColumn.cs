// Stand-in for DevExpress.XtraTreeList.Columns (third-party DevExpress WinForms suite): the column of the
// TreeList replacement whose cell text each row shows and the find filter searches, with the members the
// documenter's tree view (Views/TreeView.cs) sets.
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraGrid;

namespace DevExpress.XtraTreeList.Columns
{
    /// <summary>Kept only: the replacement neither edits, moves nor sorts columns.</summary>
    public class TreeListOptionsColumn
    {
        public TreeListOptionsColumn()
        {
            AllowEdit = true;
            AllowMove = true;
            AllowSort = true;
        }

        public bool AllowEdit { get; set; }

        public bool AllowMove { get; set; }

        public bool AllowSort { get; set; }
    }

    public class TreeListColumn
    {
        private int width = 75;
        private int minWidth = 20;
        private int visibleIndex = -1;

        public TreeListColumn()
        {
            AbsoluteIndex = -1;
            Name = string.Empty;
            FieldName = string.Empty;
            Caption = string.Empty;
            OptionsColumn = new TreeListOptionsColumn();
            AllowIncrementalSearch = true;
        }

        /// <summary>The tree the column was added to, or null.</summary>
        public TreeList TreeList { get; internal set; }

        /// <summary>Position in TreeList.Columns; a node's cell values are stored by it.</summary>
        public int AbsoluteIndex { get; internal set; }

        public string Name { get; set; }

        public string FieldName { get; set; }

        /// <summary>Header text; the FieldName is shown when it is empty.</summary>
        public string Caption { get; set; }

        /// <summary>Kept only: typing in the tree does not search (the documenter sends keys to its filter box).</summary>
        public bool AllowIncrementalSearch { get; set; }

        public ColumnFilterMode FilterMode { get; set; }

        public TreeListOptionsColumn OptionsColumn { get; private set; }

        public int MinWidth
        {
            get { return minWidth; }
            set
            {
                minWidth = Math.Max(0, value);
                if (width < minWidth)
                    width = minWidth;
            }
        }

        /// <summary>Width of the column header; never below MinWidth. Rows give the text the rest of the row.</summary>
        public int Width
        {
            get { return width; }
            set
            {
                width = Math.Max(minWidth, value);
                if (TreeList != null)
                    TreeList.LayoutChanged();
            }
        }

        /// <summary>Position among the shown columns; -1 hides the column.</summary>
        public int VisibleIndex
        {
            get { return visibleIndex; }
            set
            {
                visibleIndex = value < 0 ? -1 : value;
                if (TreeList != null)
                    TreeList.LayoutChanged();
            }
        }

        /// <summary>Same as VisibleIndex &gt;= 0; setting true puts the column after the shown ones.</summary>
        public bool Visible
        {
            get { return visibleIndex >= 0; }
            set
            {
                if (value == Visible)
                    return;
                if (!value)
                    VisibleIndex = -1;
                else
                {
                    int next = 0;
                    if (TreeList != null)
                    {
                        foreach (TreeListColumn column in TreeList.Columns)
                        {
                            if (column.Visible)
                                next = Math.Max(next, column.VisibleIndex + 1);
                        }
                    }
                    VisibleIndex = next;
                }
            }
        }

        /// <summary>Text of the column's header.</summary>
        public string GetCaption()
        {
            return string.IsNullOrEmpty(Caption) ? FieldName : Caption;
        }
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        private readonly List<TreeListColumn> list = new List<TreeListColumn>();
        private readonly TreeList treeList;

        internal TreeListColumnCollection(TreeList treeList)
        {
            this.treeList = treeList;
        }

        public void AddRange(TreeListColumn[] columns)
        {
            foreach (TreeListColumn column in columns)
            {
                if (column.TreeList != null)
                    throw new ArgumentException("The column already belongs to a tree list.");
                column.TreeList = treeList;
                column.AbsoluteIndex = list.Count;
                list.Add(column);
            }
            treeList.LayoutChanged();
        }

        /// <summary>
        /// The first shown column by VisibleIndex, whose cell text the rows show; null when no column is shown.
        /// </summary>
        public TreeListColumn FirstVisibleColumn
        {
            get
            {
                TreeListColumn result = null;
                foreach (TreeListColumn column in list)
                {
                    if (column.Visible && (result == null || column.VisibleIndex < result.VisibleIndex))
                        result = column;
                }
                return result;
            }
        }

        /// <summary>Maps a column id (index, FieldName or Name, or column) to the index node values are stored by.</summary>
        internal int ResolveIndex(object columnID)
        {
            if (columnID is int)
            {
                int index = (int)columnID;
                if (index < 0)
                    throw new ArgumentOutOfRangeException(nameof(columnID));
                return index;
            }

            TreeListColumn column = columnID as TreeListColumn;
            if (column == null)
            {
                string name = columnID as string;
                if (name != null)
                    column = list.Find(c => c.FieldName == name) ?? list.Find(c => c.Name == name);
            }
            if (column == null || column.TreeList != treeList)
                throw new ArgumentException("No such column in this tree list: " + columnID, nameof(columnID));
            return column.AbsoluteIndex;
        }

        public IEnumerator<TreeListColumn> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
