// Stand-in for DevExpress.XtraTreeList.Nodes.TreeListNode and TreeListNodes (third-party DevExpress
// WinForms suite, not served by any registry): a node of the TreeList replacement, with the members the
// documenter's tree view and its node view model (Views/TreeView.cs, ViewModel/TreeNodeViewModel.cs) use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private readonly List<object> values = new List<object>();
        private object tag;
        private bool hasChildren;
        private int imageIndex = -1;
        private int selectImageIndex = -1;
        private int stateImageIndex = -1;

        internal bool expanded;
        internal bool visible = true;
        internal CheckState checkState = CheckState.Unchecked;

        internal TreeListNode(TreeList treeList, TreeListNode parentNode)
        {
            TreeList = treeList;
            ParentNode = parentNode;
            Nodes = new TreeListNodes(treeList, this);
        }

        /// <summary>The tree the node was created by; kept after the node is cleared from it.</summary>
        public TreeList TreeList { get; private set; }

        public TreeListNode ParentNode { get; private set; }

        public TreeListNodes Nodes { get; private set; }

        /// <summary>0 for a root node, 1 for its children, and so on.</summary>
        public int Level
        {
            get { return ParentNode == null ? 0 : ParentNode.Level + 1; }
        }

        public object Tag
        {
            get { return tag; }
            set
            {
                tag = value;
                TreeList.OnNodeChanged(this, NodeChangeTypeEnum.Tag);
            }
        }

        /// <summary>
        /// True when the node has child nodes or was marked as having some (it then shows an expand
        /// button so that expanding it can load them).
        /// </summary>
        public bool HasChildren
        {
            get { return Nodes.Count > 0 || hasChildren; }
            set
            {
                if (hasChildren == value)
                    return;
                hasChildren = value;
                TreeList.OnNodeChanged(this, NodeChangeTypeEnum.HasChildren);
                TreeList.LayoutChanged();
            }
        }

        /// <summary>Setting true raises TreeList.BeforeExpand first; a node without children does not expand.</summary>
        public bool Expanded
        {
            get { return expanded; }
            set { TreeList.SetNodeExpanded(this, value); }
        }

        /// <summary>A hidden node is not shown, nor are its descendants.</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                    return;
                visible = value;
                TreeList.LayoutChanged();
            }
        }

        /// <summary>Sets only this node's state; TreeList.SetNodeCheckState can also set its descendants and ancestors.</summary>
        public CheckState CheckState
        {
            get { return checkState; }
            set { TreeList.SetNodeCheckState(this, value, false); }
        }

        /// <summary>True when the node is checked or indeterminate.</summary>
        public bool Checked
        {
            get { return checkState != CheckState.Unchecked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        /// <summary>Index of the image in TreeList.SelectImageList shown while the node is not focused.</summary>
        public int ImageIndex
        {
            get { return imageIndex; }
            set
            {
                if (imageIndex == value)
                    return;
                imageIndex = value;
                TreeList.OnNodeChanged(this, NodeChangeTypeEnum.ImageIndex);
                TreeList.RefreshNode(this);
            }
        }

        /// <summary>Index of the image in TreeList.SelectImageList shown while the node is focused.</summary>
        public int SelectImageIndex
        {
            get { return selectImageIndex; }
            set
            {
                if (selectImageIndex == value)
                    return;
                selectImageIndex = value;
                TreeList.OnNodeChanged(this, NodeChangeTypeEnum.SelectImageIndex);
                TreeList.RefreshNode(this);
            }
        }

        /// <summary>Index of the image in TreeList.StateImageList shown after the select image.</summary>
        public int StateImageIndex
        {
            get { return stateImageIndex; }
            set
            {
                if (stateImageIndex == value)
                    return;
                stateImageIndex = value;
                TreeList.OnNodeChanged(this, NodeChangeTypeEnum.StateImageIndex);
                TreeList.RefreshNode(this);
            }
        }

        /// <summary>
        /// Sets the value of a cell. The column is named by its index (int), its FieldName or Name (string),
        /// or the column itself.
        /// </summary>
        public void SetValue(object columnID, object value)
        {
            int index = TreeList.Columns.ResolveIndex(columnID);
            while (values.Count <= index)
                values.Add(null);
            values[index] = value;
            TreeList.RefreshNode(this);
        }

        public object GetValue(object columnID)
        {
            int index = TreeList.Columns.ResolveIndex(columnID);
            return index < values.Count ? values[index] : null;
        }

        /// <summary>The cell's value as text ("" for null).</summary>
        public string GetDisplayText(object columnID)
        {
            object value = GetValue(columnID);
            return value == null ? string.Empty : Convert.ToString(value);
        }

        internal void SetValues(object nodeData)
        {
            values.Clear();
            if (nodeData == null)
                return;
            object[] array = nodeData as object[];
            if (array != null)
                values.AddRange(array);
            else
                values.Add(nodeData);
        }

        internal void SetTag(object value)
        {
            tag = value;
        }

        /// <summary>True when the node is this node or one of its descendants.</summary>
        internal bool Contains(TreeListNode node)
        {
            for (TreeListNode n = node; n != null; n = n.ParentNode)
            {
                if (n == this)
                    return true;
            }
            return false;
        }

        public override string ToString()
        {
            return GetDisplayText(0);
        }
    }

    /// <summary>The child nodes of a node, or the root nodes of a tree.</summary>
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> list = new List<TreeListNode>();

        internal TreeListNodes(TreeList treeList, TreeListNode parentNode)
        {
            TreeList = treeList;
            ParentNode = parentNode;
        }

        public TreeList TreeList { get; private set; }

        /// <summary>The node owning this collection; null for the tree's root nodes.</summary>
        public TreeListNode ParentNode { get; private set; }

        public int Count
        {
            get { return list.Count; }
        }

        public TreeListNode this[int index]
        {
            get { return list[index]; }
        }

        public int IndexOf(TreeListNode node)
        {
            return list.IndexOf(node);
        }

        internal void Add(TreeListNode node)
        {
            list.Add(node);
        }

        internal void Clear()
        {
            list.Clear();
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
