// Stand-in for the DevExpress.XtraTreeList event arguments, delegates and enums (third-party DevExpress
// WinForms suite, not served by any registry) that the documenter's tree view (Views/TreeView.cs)
// subscribes to or sets. Raised by the TreeList replacement in TreeList.cs.
using System;
using System.Drawing;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    /// <summary>What changed on a node when <see cref="TreeList.NodeChanged"/> is raised.</summary>
    public enum NodeChangeTypeEnum
    {
        Add,
        Expanded,
        CheckedState,
        HasChildren,
        ImageIndex,
        SelectImageIndex,
        StateImageIndex,
        Tag
    }

    /// <summary>How the lines joining parent and child nodes are drawn.</summary>
    public enum LineStyle
    {
        None,
        Percent50,
        Solid
    }

    /// <summary>Whether (and around what) a focus rectangle is drawn for the focused node.</summary>
    public enum DrawFocusRectStyle
    {
        None,
        CellFocus,
        RowFocus
    }

    /// <summary>The part of a tree list under a point (see <see cref="TreeList.CalcHitInfo"/>).</summary>
    public enum HitInfoType
    {
        None,
        Empty,
        Button,
        Check,
        SelectImage,
        StateImage,
        Cell,
        Indent
    }

    public class TreeListHitInfo
    {
        public TreeListHitInfo(TreeListNode node, HitInfoType hitInfoType)
        {
            Node = node;
            HitInfoType = hitInfoType;
        }

        /// <summary>The node whose row is under the point, or null.</summary>
        public TreeListNode Node { get; private set; }

        public HitInfoType HitInfoType { get; private set; }
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; private set; }
    }

    public class NodeChangedEventArgs : NodeEventArgs
    {
        public NodeChangedEventArgs(TreeListNode node, NodeChangeTypeEnum changeType) : base(node)
        {
            ChangeType = changeType;
        }

        public NodeChangeTypeEnum ChangeType { get; private set; }
    }

    public delegate void NodeChangedEventHandler(object sender, NodeChangedEventArgs e);

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node)
        {
            OldNode = oldNode;
        }

        public TreeListNode OldNode { get; private set; }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    /// <summary>Raised before a node expands; setting CanExpand to false keeps it collapsed.</summary>
    public class BeforeExpandEventArgs : NodeEventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node) : base(node)
        {
            CanExpand = true;
        }

        public bool CanExpand { get; set; }
    }

    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

    /// <summary>
    /// Raised for every node while the tree filters. When a handler sets Handled, the node keeps the
    /// Visible value the handler left; otherwise the tree's own find filter decides.
    /// </summary>
    public class FilterNodeEventArgs : NodeEventArgs
    {
        public FilterNodeEventArgs(TreeListNode node) : base(node)
        {
        }

        public bool Handled { get; set; }
    }

    public delegate void FilterNodeEventHandler(object sender, FilterNodeEventArgs e);

    /// <summary>
    /// Raised while a row's images are painted. When a handler sets Handled, the tree draws neither the
    /// select image nor the state image of that row.
    /// </summary>
    public class CustomDrawNodeImagesEventArgs : NodeEventArgs
    {
        public CustomDrawNodeImagesEventArgs(TreeListNode node, Graphics graphics, Point selectImageLocation,
            Point stateImageLocation) : base(node)
        {
            Graphics = graphics;
            SelectImageLocation = selectImageLocation;
            StateImageLocation = stateImageLocation;
        }

        public Graphics Graphics { get; private set; }

        public Point SelectImageLocation { get; private set; }

        public Point StateImageLocation { get; private set; }

        public bool Handled { get; set; }
    }

    public delegate void CustomDrawNodeImagesEventHandler(object sender, CustomDrawNodeImagesEventArgs e);
}
