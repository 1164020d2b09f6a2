// Stand-in for DevExpress.XtraTreeList.TreeList (third-party DevExpress WinForms suite, not served by any
// registry): a custom-drawn Windows Forms tree with check boxes, images, a focused node, a find filter and
// the events the documenter's tree view (Views/TreeView.cs) subscribes to. Only the members that
// view and its node view model (ViewModel/TreeNodeViewModel.cs) use, plus what drawing them needs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    public class TreeList : Control, ISupportInitialize
    {
        private readonly TreeListNodes nodes;
        private readonly VScrollBar vScrollBar;
        private readonly List<TreeListNode> displayedNodes = new List<TreeListNode>();
        private TreeListViewInfo viewInfo;
        private TreeListNode focusedNode;
        private bool layoutValid;
        private bool updatingScrollBar;
        private int topRowIndex;
        private int lockCount;
        private string findFilterText = string.Empty;
        private object selectImageList;
        private object stateImageList;
        private BorderStyles borderStyle = BorderStyles.Default;
        private LineStyle treeLineStyle = LineStyle.Percent50;

        public TreeList()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                     | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.ControlText;

            nodes = new TreeListNodes(this, null);
            Columns = new TreeListColumnCollection(this);
            NodesIterator = new TreeListNodesIterator(this);
            Selection = new TreeListMultiSelection(this);

            OptionsBehavior = new TreeListOptionsBehavior();
            OptionsFind = new TreeListOptionsFind();
            OptionsMenu = new TreeListOptionsMenu();
            OptionsSelection = new TreeListOptionsSelection();
            OptionsView = new TreeListOptionsView();
            OptionsBehavior.Changed = LayoutChanged;
            OptionsSelection.Changed = LayoutChanged;
            OptionsView.Changed = LayoutChanged;

            vScrollBar = new VScrollBar { Visible = false, TabStop = false, SmallChange = 1 };
            vScrollBar.ValueChanged += ScrollBarValueChanged;
            Controls.Add(vScrollBar);
        }

        #region Events

        /// <summary>Raised before a node expands (by code, a click on its button, a double click or the keyboard).</summary>
        public event BeforeExpandEventHandler BeforeExpand;

        /// <summary>Raised after the focused node changes, and when clearing the nodes drops the focus.</summary>
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;

        /// <summary>Raised after a node is added or one of its properties changes (check state, expanded, images, Tag ...).</summary>
        public event NodeChangedEventHandler NodeChanged;

        /// <summary>Raised for every node while the find filter is applied.</summary>
        public event FilterNodeEventHandler FilterNode;

        /// <summary>Raised while each row's images are painted.</summary>
        public event CustomDrawNodeImagesEventHandler CustomDrawNodeImages;

        #endregion

        #region Properties

        /// <summary>The root nodes.</summary>
        public TreeListNodes Nodes
        {
            get { return nodes; }
        }

        public TreeListColumnCollection Columns { get; private set; }

        public TreeListNodesIterator NodesIterator { get; private set; }

        /// <summary>The selected nodes: the focused node, when there is one.</summary>
        public TreeListMultiSelection Selection { get; private set; }

        public TreeListOptionsBehavior OptionsBehavior { get; private set; }

        public TreeListOptionsFind OptionsFind { get; private set; }

        public TreeListOptionsMenu OptionsMenu { get; private set; }

        public TreeListOptionsSelection OptionsSelection { get; private set; }

        public TreeListOptionsView OptionsView { get; private set; }

        /// <summary>Images shown before the node text (by ImageIndex / SelectImageIndex): an ImageList or an IList of images.</summary>
        public object SelectImageList
        {
            get { return selectImageList; }
            set { selectImageList = value; LayoutChanged(); }
        }

        /// <summary>Images shown after the select image (by StateImageIndex): an ImageList or an IList of images.</summary>
        public object StateImageList
        {
            get { return stateImageList; }
            set { stateImageList = value; LayoutChanged(); }
        }

        public BorderStyles BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; LayoutChanged(); }
        }

        public LineStyle TreeLineStyle
        {
            get { return treeLineStyle; }
            set { treeLineStyle = value; LayoutChanged(); }
        }

        /// <summary>
        /// The text the find filter searches for in the node texts (case-insensitive). Setting it filters the
        /// nodes at once (see FilterNodes); an empty text shows every node again.
        /// </summary>
        public string FindFilterText
        {
            get { return findFilterText; }
            set
            {
                findFilterText = value ?? string.Empty;
                FilterNodes();
            }
        }

        /// <summary>
        /// The node that has the focus. Setting a node expands its parents, scrolls it into view and raises
        /// FocusedNodeChanged; a node of another tree or one no longer in this tree is ignored.
        /// </summary>
        [Browsable(false)]
        public TreeListNode FocusedNode
        {
            get { return focusedNode; }
            set
            {
                if (value == focusedNode)
                    return;
                if (value != null && !IsInTree(value))
                    return;

                TreeListNode oldNode = focusedNode;
                focusedNode = value;
                if (value != null)
                    MakeNodeVisible(value);
                LayoutChanged();
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(oldNode, value));
            }
        }

        /// <summary>The layout of the displayed rows (computed on demand).</summary>
        [Browsable(false)]
        public TreeListViewInfo ViewInfo
        {
            get
            {
                if (viewInfo == null)
                    viewInfo = CreateViewInfo();
                EnsureLayout();
                return viewInfo;
            }
        }

        #endregion

        #region Nodes

        /// <summary>
        /// Adds a node as the last child of parentNode (a root node when null). nodeData gives the cell
        /// values: an object[] by column index, or one value for the first column, or null.
        /// </summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            if (parentNode != null && parentNode.TreeList != this)
                throw new ArgumentException("The parent node belongs to another tree list.", nameof(parentNode));

            TreeListNode node = new TreeListNode(this, parentNode);
            node.SetValues(nodeData);
            node.SetTag(tag);
            (parentNode == null ? nodes : parentNode.Nodes).Add(node);
            OnNodeChanged(node, NodeChangeTypeEnum.Add);
            LayoutChanged();

            if (lockCount == 0)
            {
                if (IsFilterActive)
                    FilterNodes();
                EnsureFocusedNode();
            }
            return node;
        }

        /// <summary>Removes every node. A focused node is dropped and FocusedNodeChanged is raised.</summary>
        public void ClearNodes()
        {
            nodes.Clear();
            topRowIndex = 0;
            LayoutChanged();
            if (focusedNode != null)
            {
                TreeListNode oldNode = focusedNode;
                focusedNode = null;
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(oldNode, null));
            }
        }

        /// <summary>Starts adding nodes: painting, filtering and the automatic focus wait for EndUnboundLoad.</summary>
        public void BeginUnboundLoad()
        {
            lockCount++;
        }

        /// <summary>Ends BeginUnboundLoad: re-applies the find filter, focuses the first node if none is focused, repaints.</summary>
        public void EndUnboundLoad()
        {
            if (lockCount > 0)
                lockCount--;
            if (lockCount > 0)
                return;

            if (IsFilterActive)
                FilterNodes();
            EnsureFocusedNode();
            LayoutChanged();
        }

        /// <summary>The first node (parents before children) that matches, or null.</summary>
        public TreeListNode FindNode(Predicate<TreeListNode> match)
        {
            if (match == null)
                throw new ArgumentNullException(nameof(match));
            return FindNode(nodes, match);
        }

        /// <summary>Expands the node's parents and scrolls so that its row is shown. Null is ignored.</summary>
        public void MakeNodeVisible(TreeListNode node)
        {
            if (node == null || !IsInTree(node))
                return;

            List<TreeListNode> parents = new List<TreeListNode>();
            for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                parents.Insert(0, parent);
            foreach (TreeListNode parent in parents)
                parent.Expanded = true;

            EnsureLayout();
            int index = displayedNodes.IndexOf(node);
            if (index < 0)
                return;

            int fullRows = viewInfo.FullRowCount;
            if (index < topRowIndex)
                topRowIndex = index;
            else if (index >= topRowIndex + fullRows)
                topRowIndex = index - fullRows + 1;
            LayoutChanged();
        }

        /// <summary>
        /// Sets a node's check state and raises NodeChanged (CheckedState) for every node whose state changes.
        /// With recursive, a checked or unchecked state is also given to all descendants, and each ancestor
        /// becomes Checked, Unchecked or Indeterminate from its children.
        /// </summary>
        public void SetNodeCheckState(TreeListNode node, CheckState state, bool recursive)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));

            List<TreeListNode> changed = new List<TreeListNode>();
            SetCheck(node, state, changed);
            if (recursive)
            {
                if (state != CheckState.Indeterminate)
                {
                    List<TreeListNode> descendants = new List<TreeListNode>();
                    TreeListNodesIterator.Collect(node.Nodes, descendants);
                    foreach (TreeListNode descendant in descendants)
                        SetCheck(descendant, state, changed);
                }
                for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                    SetCheck(parent, StateFromChildren(parent), changed);
            }

            if (changed.Count > 0 && lockCount == 0)
                Invalidate();
            foreach (TreeListNode changedNode in changed)
                OnNodeChanged(changedNode, NodeChangeTypeEnum.CheckedState);
        }

        /// <summary>Repaints the node's row if it is shown.</summary>
        public void RefreshNode(TreeListNode node)
        {
            if (node == null || IsDisposed || lockCount > 0)
                return;
            if (!layoutValid || viewInfo == null)
            {
                Invalidate();
                return;
            }
            RowInfo rowInfo = viewInfo.GetRowInfo(node);
            if (rowInfo != null)
            {
                // The row's text and image slots may have changed, so it is laid out again.
                layoutValid = false;
                Invalidate(rowInfo.Bounds);
            }
        }

        /// <summary>
        /// Applies the find filter: raises FilterNode for every node, then, for each node no handler
        /// handled, shows it when its text contains FindFilterText (any node when the text is empty).
        /// Does nothing when OptionsBehavior.EnableFiltering is off.
        /// </summary>
        public void FilterNodes()
        {
            if (!OptionsBehavior.EnableFiltering)
                return;

            string text = findFilterText.Trim();
            List<TreeListNode> all = new List<TreeListNode>();
            TreeListNodesIterator.Collect(nodes, all);

            lockCount++;
            try
            {
                foreach (TreeListNode node in all)
                {
                    FilterNodeEventArgs args = new FilterNodeEventArgs(node);
                    FilterNode?.Invoke(this, args);
                    if (!args.Handled)
                        node.Visible = text.Length == 0
                                       || GetNodeDisplayText(node).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
                }
            }
            finally
            {
                lockCount--;
            }
            LayoutChanged();
        }

        /// <summary>What is under a point given in client coordinates.</summary>
        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            TreeListViewInfo info = ViewInfo;
            foreach (RowInfo rowInfo in info.RowsInfo)
            {
                if (!rowInfo.Bounds.Contains(pt))
                    continue;

                HitInfoType type;
                if (rowInfo.ButtonBounds.Contains(pt))
                    type = HitInfoType.Button;
                else if (rowInfo.CheckBounds.Contains(pt))
                    type = HitInfoType.Check;
                else if (rowInfo.SelectImageBounds.Contains(pt))
                    type = HitInfoType.SelectImage;
                else if (rowInfo.StateImageBounds.Contains(pt))
                    type = HitInfoType.StateImage;
                else if (pt.X >= rowInfo.CellBounds.Left)
                    type = HitInfoType.Cell;
                else
                    type = HitInfoType.Indent;
                return new TreeListHitInfo(rowInfo.Node, type);
            }
            return new TreeListHitInfo(null, info.RowsBounds.Contains(pt) ? HitInfoType.Empty : HitInfoType.None);
        }

        /// <summary>The node's text: its value in the first shown column (in column 0 when none is shown).</summary>
        internal string GetNodeDisplayText(TreeListNode node)
        {
            TreeListColumn column = Columns.FirstVisibleColumn;
            return column == null ? node.GetDisplayText(0) : node.GetDisplayText(column);
        }

        #endregion

        #region ISupportInitialize

        public void BeginInit()
        {
            lockCount++;
        }

        public void EndInit()
        {
            if (lockCount > 0)
                lockCount--;
            LayoutChanged();
        }

        #endregion

        #region Internal node support

        protected virtual TreeListViewInfo CreateViewInfo()
        {
            return new TreeListViewInfo(this);
        }

        internal void OnNodeChanged(TreeListNode node, NodeChangeTypeEnum changeType)
        {
            NodeChanged?.Invoke(this, new NodeChangedEventArgs(node, changeType));
        }

        /// <summary>Marks the displayed rows as out of date; they are laid out again before the next paint or hit test.</summary>
        internal void LayoutChanged()
        {
            layoutValid = false;
            if (lockCount == 0 && !IsDisposed)
                Invalidate();
        }

        internal void SetNodeExpanded(TreeListNode node, bool value)
        {
            if (node.expanded == value)
                return;

            if (value)
            {
                if (!node.HasChildren)
                    return;
                BeforeExpandEventArgs args = new BeforeExpandEventArgs(node);
                BeforeExpand?.Invoke(this, args);
                if (!args.CanExpand || node.expanded)
                    return;
                node.expanded = true;
                OnNodeChanged(node, NodeChangeTypeEnum.Expanded);
                LayoutChanged();
            }
            else
            {
                node.expanded = false;
                OnNodeChanged(node, NodeChangeTypeEnum.Expanded);
                LayoutChanged();
                // A focused node hidden by the collapse gives the focus to the collapsed node.
                if (focusedNode != null && focusedNode != node && node.Contains(focusedNode))
                    FocusedNode = node;
            }
        }

        private bool IsFilterActive
        {
            get { return findFilterText.Trim().Length > 0; }
        }

        private bool IsInTree(TreeListNode node)
        {
            if (node.TreeList != this)
                return false;
            TreeListNode root = node;
            while (root.ParentNode != null)
                root = root.ParentNode;
            return nodes.IndexOf(root) >= 0;
        }

        private void EnsureFocusedNode()
        {
            if (focusedNode != null && IsInTree(focusedNode))
                return;
            EnsureLayout();
            if (displayedNodes.Count > 0)
                FocusedNode = displayedNodes[0];
        }

        private static TreeListNode FindNode(TreeListNodes list, Predicate<TreeListNode> match)
        {
            foreach (TreeListNode node in list)
            {
                if (match(node))
                    return node;
                TreeListNode found = FindNode(node.Nodes, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static void SetCheck(TreeListNode node, CheckState state, List<TreeListNode> changed)
        {
            if (node.checkState == state)
                return;
            node.checkState = state;
            changed.Add(node);
        }

        private static CheckState StateFromChildren(TreeListNode parent)
        {
            bool anyChecked = false;
            bool anyUnchecked = false;
            foreach (TreeListNode child in parent.Nodes)
            {
                if (child.checkState == CheckState.Indeterminate)
                    return CheckState.Indeterminate;
                if (child.checkState == CheckState.Checked)
                    anyChecked = true;
                else
                    anyUnchecked = true;
            }
            if (anyChecked && anyUnchecked)
                return CheckState.Indeterminate;
            if (anyChecked)
                return CheckState.Checked;
            return anyUnchecked ? CheckState.Unchecked : parent.checkState;
        }

        private void ToggleCheck(TreeListNode node)
        {
            CheckState state = node.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
            SetNodeCheckState(node, state, OptionsBehavior.AllowRecursiveNodeChecking);
        }

        #endregion

        #region Layout and painting

        private void EnsureLayout()
        {
            if (viewInfo == null)
                viewInfo = CreateViewInfo();
            if (layoutValid)
                return;

            displayedNodes.Clear();
            AddDisplayed(nodes);

            Rectangle client = GetInnerBounds();
            // A first pass without a scroll bar tells whether the rows fit.
            viewInfo.CalcViewInfo(client, displayedNodes, 0);
            int fullRows = viewInfo.FullRowCount;
            bool needScroll = displayedNodes.Count > fullRows && client.Width > SystemInformation.VerticalScrollBarWidth;
            if (needScroll)
            {
                client.Width -= SystemInformation.VerticalScrollBarWidth;
                viewInfo.CalcViewInfo(client, displayedNodes, 0);
                fullRows = viewInfo.FullRowCount;
            }

            int maxTop = Math.Max(0, displayedNodes.Count - fullRows);
            topRowIndex = Math.Max(0, Math.Min(topRowIndex, maxTop));
            viewInfo.CalcViewInfo(client, displayedNodes, topRowIndex);
            layoutValid = true;
            UpdateScrollBar(needScroll, client, fullRows);
        }

        private void AddDisplayed(TreeListNodes list)
        {
            foreach (TreeListNode node in list)
            {
                if (!node.visible)
                    continue;
                displayedNodes.Add(node);
                if (node.expanded)
                    AddDisplayed(node.Nodes);
            }
        }

        private Rectangle GetInnerBounds()
        {
            int border = borderStyle == BorderStyles.NoBorder ? 0 : borderStyle == BorderStyles.Style3D ? 2 : 1;
            Rectangle client = ClientRectangle;
            client.Inflate(-border, -border);
            if (client.Width < 0)
                client.Width = 0;
            if (client.Height < 0)
                client.Height = 0;
            return client;
        }

        private void UpdateScrollBar(bool visible, Rectangle client, int fullRows)
        {
            updatingScrollBar = true;
            try
            {
                if (visible)
                {
                    vScrollBar.Bounds = new Rectangle(client.Right, client.Top, SystemInformation.VerticalScrollBarWidth, client.Height);
                    vScrollBar.Minimum = 0;
                    vScrollBar.Maximum = Math.Max(0, displayedNodes.Count - 1);
                    vScrollBar.LargeChange = Math.Max(1, fullRows);
                    vScrollBar.Value = Math.Min(topRowIndex, vScrollBar.Maximum);
                }
                if (vScrollBar.Visible != visible)
                    vScrollBar.Visible = visible;
            }
            finally
            {
                updatingScrollBar = false;
            }
        }

        private void ScrollBarValueChanged(object sender, EventArgs e)
        {
            if (updatingScrollBar)
                return;
            topRowIndex = vScrollBar.Value;
            LayoutChanged();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (Brush back = new SolidBrush(BackColor))
                g.FillRectangle(back, ClientRectangle);

            if (lockCount == 0)
            {
                EnsureLayout();
                PaintHeader(g);
                PaintIndicator(g);
                using (Pen linePen = TreeElementsPainter.CreateLinePen(treeLineStyle == LineStyle.Percent50))
                {
                    foreach (RowInfo rowInfo in viewInfo.RowsInfo)
                        PaintRow(g, rowInfo, linePen);
                }
            }

            if (borderStyle == BorderStyles.Style3D)
                ControlPaint.DrawBorder3D(g, ClientRectangle, Border3DStyle.Sunken);
            else if (borderStyle != BorderStyles.NoBorder)
                ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            base.OnPaint(e);
        }

        private void PaintHeader(Graphics g)
        {
            Rectangle header = viewInfo.HeaderBounds;
            if (header.IsEmpty)
                return;
            g.FillRectangle(SystemBrushes.Control, header);
            g.DrawLine(SystemPens.ControlDark, header.Left, header.Bottom - 1, header.Right, header.Bottom - 1);

            List<TreeListColumn> shown = new List<TreeListColumn>();
            foreach (TreeListColumn column in Columns)
            {
                if (column.Visible)
                    shown.Add(column);
            }
            shown.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));

            int x = header.Left + viewInfo.IndicatorBounds.Width;
            for (int i = 0; i < shown.Count && x < header.Right; i++)
            {
                int width = i == shown.Count - 1 ? header.Right - x : shown[i].Width;
                Rectangle cell = new Rectangle(x, header.Top, width, header.Height - 1);
                TextRenderer.DrawText(g, shown[i].GetCaption(), Font, cell, SystemColors.ControlText,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
                g.DrawLine(SystemPens.ControlDark, cell.Right - 1, cell.Top + 2, cell.Right - 1, cell.Bottom - 2);
                x += width;
            }
        }

        private void PaintIndicator(Graphics g)
        {
            Rectangle indicator = viewInfo.IndicatorBounds;
            if (indicator.IsEmpty)
                return;
            g.FillRectangle(SystemBrushes.Control, indicator);
            RowInfo focused = focusedNode == null ? null : viewInfo.GetRowInfo(focusedNode);
            if (focused == null)
                return;
            int midY = focused.Bounds.Top + focused.Bounds.Height / 2;
            int left = indicator.Left + 3;
            g.FillPolygon(SystemBrushes.ControlText, new[]
            {
                new Point(left, midY - 4), new Point(left + 4, midY), new Point(left, midY + 4)
            });
        }

        private void PaintRow(Graphics g, RowInfo rowInfo, Pen linePen)
        {
            TreeListNode node = rowInfo.Node;
            bool isFocusedRow = node == focusedNode;
            Color textColor = ForeColor;
            if (isFocusedRow)
            {
                Rectangle highlight = OptionsSelection.EnableAppearanceFocusedCell ? rowInfo.CellBounds : rowInfo.Bounds;
                g.FillRectangle(Focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight, highlight);
                if (Focused)
                    textColor = SystemColors.HighlightText;
            }

            if (treeLineStyle != LineStyle.None)
                PaintTreeLines(g, rowInfo, linePen);

            if (node.HasChildren)
            {
                Rectangle slot = new Rectangle(rowInfo.Bounds.X + node.Level * TreeListViewInfo.LevelIndent, rowInfo.Bounds.Y,
                    TreeListViewInfo.LevelIndent, rowInfo.Bounds.Height);
                TreeElementsPainter.DrawExpandButton(g, slot, node.Expanded);
            }

            if (!rowInfo.CheckBounds.IsEmpty)
                TreeElementsPainter.DrawCheckBox(g, rowInfo.CheckBounds, node.CheckState, Enabled);

            CustomDrawNodeImagesEventArgs args = new CustomDrawNodeImagesEventArgs(node, g,
                rowInfo.SelectImageBounds.Location, rowInfo.StateImageBounds.Location);
            CustomDrawNodeImages?.Invoke(this, args);
            if (!args.Handled)
            {
                PaintImage(g, selectImageList, rowInfo.SelectImageIndex, rowInfo.SelectImageBounds);
                PaintImage(g, stateImageList, rowInfo.StateImageIndex, rowInfo.StateImageBounds);
            }

            Rectangle textBounds = rowInfo.CellBounds;
            textBounds.Inflate(-2, 0);
            TextRenderer.DrawText(g, rowInfo.DisplayText, Font, textBounds, Enabled ? textColor : SystemColors.GrayText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);

            if (OptionsView.ShowHorzLines)
                g.DrawLine(SystemPens.ControlLight, rowInfo.Bounds.Left, rowInfo.Bounds.Bottom - 1, rowInfo.Bounds.Right, rowInfo.Bounds.Bottom - 1);
            if (OptionsView.ShowVertLines)
                g.DrawLine(SystemPens.ControlLight, rowInfo.CellBounds.Right - 1, rowInfo.Bounds.Top, rowInfo.CellBounds.Right - 1, rowInfo.Bounds.Bottom);

            if (isFocusedRow && Focused && OptionsView.FocusRectStyle != DrawFocusRectStyle.None)
            {
                Rectangle focusBounds = OptionsView.FocusRectStyle == DrawFocusRectStyle.RowFocus ? rowInfo.Bounds : rowInfo.CellBounds;
                ControlPaint.DrawFocusRectangle(g, focusBounds);
            }
        }

        /// <summary>
        /// Draws the connector of the row's node (up to its parent, on to its next sibling) and the
        /// pass-through lines of ancestors that have further siblings below.
        /// </summary>
        private void PaintTreeLines(Graphics g, RowInfo rowInfo, Pen pen)
        {
            TreeListNode node = rowInfo.Node;
            Rectangle row = rowInfo.Bounds;
            int indent = TreeListViewInfo.LevelIndent;
            int midY = row.Top + row.Height / 2;

            int x = row.X + node.Level * indent + indent / 2;
            bool hasPrevious = node.ParentNode != null || PreviousVisibleSibling(node) != null;
            g.DrawLine(pen, x, hasPrevious ? row.Top : midY, x, NextVisibleSibling(node) != null ? row.Bottom : midY);
            g.DrawLine(pen, x, midY, row.X + (node.Level + 1) * indent, midY);

            for (TreeListNode ancestor = node.ParentNode; ancestor != null; ancestor = ancestor.ParentNode)
            {
                if (NextVisibleSibling(ancestor) == null)
                    continue;
                int ax = row.X + ancestor.Level * indent + indent / 2;
                g.DrawLine(pen, ax, row.Top, ax, row.Bottom);
            }
        }

        private TreeListNode NextVisibleSibling(TreeListNode node)
        {
            TreeListNodes siblings = node.ParentNode == null ? nodes : node.ParentNode.Nodes;
            for (int i = siblings.IndexOf(node) + 1; i < siblings.Count; i++)
            {
                if (siblings[i].visible)
                    return siblings[i];
            }
            return null;
        }

        private TreeListNode PreviousVisibleSibling(TreeListNode node)
        {
            TreeListNodes siblings = node.ParentNode == null ? nodes : node.ParentNode.Nodes;
            for (int i = siblings.IndexOf(node) - 1; i >= 0; i--)
            {
                if (siblings[i].visible)
                    return siblings[i];
            }
            return null;
        }

        private static void PaintImage(Graphics g, object images, int index, Rectangle bounds)
        {
            if (bounds.IsEmpty)
                return;
            Image image = ImageCollectionHelper.GetImage(images, index);
            if (image != null)
                g.DrawImage(image, bounds);
        }

        protected override void OnResize(EventArgs e)
        {
            LayoutChanged();
            base.OnResize(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            LayoutChanged();
            base.OnFontChanged(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        #endregion

        #region Mouse and keyboard

        /// <summary>
        /// Raises MouseDown first (so handlers see the tree as it was), then: a click on an expand button
        /// toggles the node, a click on a check box toggles its check state, any click on a row focuses it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (CanFocus && !Focused)
                Focus();
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;

            TreeListHitInfo hitInfo = CalcHitInfo(e.Location);
            if (hitInfo.Node == null)
                return;
            switch (hitInfo.HitInfoType)
            {
                case HitInfoType.Button:
                    hitInfo.Node.Expanded = !hitInfo.Node.Expanded;
                    break;
                case HitInfoType.Check:
                    FocusedNode = hitInfo.Node;
                    ToggleCheck(hitInfo.Node);
                    break;
                default:
                    FocusedNode = hitInfo.Node;
                    break;
            }
        }

        /// <summary>A double click on a row's image or text expands or collapses it.</summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            TreeListHitInfo hitInfo = CalcHitInfo(e.Location);
            if (hitInfo.Node != null && (hitInfo.HitInfoType == HitInfoType.Cell || hitInfo.HitInfoType == HitInfoType.SelectImage
                                         || hitInfo.HitInfoType == HitInfoType.StateImage))
                hitInfo.Node.Expanded = !hitInfo.Node.Expanded;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            topRowIndex -= e.Delta / 120 * SystemInformation.MouseWheelScrollLines;
            LayoutChanged();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Raises KeyDown first; keys no handler handled move the focus (arrows, Home/End, Page Up/Down),
        /// expand or collapse (Right/Left) or toggle the check box (Space).
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;

            EnsureLayout();
            int index = focusedNode == null ? -1 : displayedNodes.IndexOf(focusedNode);
            int page = viewInfo.FullRowCount;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    MoveFocus(index - 1);
                    break;
                case Keys.Down:
                    MoveFocus(index + 1);
                    break;
                case Keys.PageUp:
                    MoveFocus(index - page);
                    break;
                case Keys.PageDown:
                    MoveFocus(index + page);
                    break;
                case Keys.Home:
                    MoveFocus(0);
                    break;
                case Keys.End:
                    MoveFocus(displayedNodes.Count - 1);
                    break;
                case Keys.Right:
                    if (focusedNode == null)
                        return;
                    if (!focusedNode.Expanded)
                        focusedNode.Expanded = true;
                    else if (focusedNode.Nodes.Count > 0)
                        MoveFocus(index + 1);
                    break;
                case Keys.Left:
                    if (focusedNode == null)
                        return;
                    if (focusedNode.Expanded)
                        focusedNode.Expanded = false;
                    else if (focusedNode.ParentNode != null)
                        FocusedNode = focusedNode.ParentNode;
                    break;
                case Keys.Space:
                    if (focusedNode == null || !OptionsView.ShowCheckBoxes)
                        return;
                    ToggleCheck(focusedNode);
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        private void MoveFocus(int index)
        {
            if (displayedNodes.Count == 0)
                return;
            FocusedNode = displayedNodes[Math.Max(0, Math.Min(index, displayedNodes.Count - 1))];
        }

        #endregion
    }

    /// <summary>The selected nodes of a tree list; in this replacement, its focused node when there is one.</summary>
    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        private readonly TreeList treeList;

        internal TreeListMultiSelection(TreeList treeList)
        {
            this.treeList = treeList;
        }

        /// <summary>
        /// Never more than 1, since the selection here holds only the focused node, unlike
        /// DevExpress, whose selection can hold several nodes when multiple selection is enabled.
        /// </summary>
        public int Count
        {
            get { return treeList.FocusedNode == null ? 0 : 1; }
        }

        public TreeListNode this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException(nameof(index));
                return treeList.FocusedNode;
            }
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            if (treeList.FocusedNode != null)
                yield return treeList.FocusedNode;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
