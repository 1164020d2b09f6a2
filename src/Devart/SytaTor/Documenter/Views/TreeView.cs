/*
 * Shows a checkable tree of documentation nodes, with a search box and a collapse-all button above
 * it. Show(TreeViewModel) builds the native nodes from the view models, and each model gets linked
 * to its node. A container whose children are not loaded yet still gets an expand arrow. Expanding
 * it asks the controller to load it asynchronously and records the node in disposableNodes, and
 * Show(TreeNodeViewModel) later fills that node in. Check-state and focus changes are forwarded to
 * the controller. Search text is filtered by the tree list first, then by ApplyFilter, which hides
 * containers that have no visible leaves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.Documenter.Common;
using Devart.SytaTor.Documenter.ViewModel;
using Devart.Shell;
using Devart.Shell.Controls;
using Documenter.Html;
using DevExpress.Data;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.ViewInfo;

namespace Devart.SytaTor.Documenter.Views
{
    public class TreeView : ScalableControl
    {
        /// <summary>
        /// Native nodes expanded for lazy loading whose children have not arrived yet;
        /// Show(TreeNodeViewModel) removes an entry once it is filled, and Dispose disposes the Tag
        /// of any entry still left.
        /// </summary>
        private readonly List<TreeListNode> disposableNodes;
        private FilterControl filterControl;

        private EditorButton collapseButton;
        private TreeController controller;
        private IContainer components;
        private TreeList treeList;
        private TableLayoutPanel tableLayoutPanel;
        private TreeListColumn columnName;
        private BorderControl border;

        /// <summary>
        /// The layout panel has three rows: row 0 gets the search box here, row 1 is a one-pixel
        /// border, and row 2 holds the tree.
        /// </summary>
        public TreeView()
        {
            InitializeComponent();
            filterControl = CreateFilterControl();

            tableLayoutPanel.Controls.Add(filterControl, 0, 0);
            treeList.SelectImageList = ServiceManager.Images.ImageList;
            treeList.MouseDown += TreeListOnMouseDown;
            treeList.KeyDown += TreeListOnKeyDown;
            BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.FormTabActivePage);
            disposableNodes = new List<TreeListNode>();
            tableLayoutPanel.BackColor = ServiceManager.VisualStyle.GetColor(SkinColors.Separator);
        }

        /// <summary>
        /// Right and Left expand or collapse the first selected node. A key whose converted name is
        /// one letter or digit is passed to the search box, lowercased unless Shift is held; for
        /// example, A without Shift becomes "a". Handled stays false so the tree still sees the
        /// key.
        /// </summary>
        private void TreeListOnKeyDown(object sender, KeyEventArgs e)
        {
            if (treeList.Selection.Count == 0)
                return;
            
            if (e.KeyCode == Keys.Right)
            {
                treeList.Selection[0].Expanded = true;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Left)
            {
                treeList.Selection[0].Expanded = false;
                e.Handled = true;
            }
            else
            {
                KeysConverter converter = new KeysConverter();
                string keyCode = converter.ConvertToString(e.KeyCode);
                if (keyCode.Length == 1 && Char.IsLetterOrDigit(keyCode[0]))
                {
                    if (!e.Shift)
                        keyCode = keyCode.ToLower();
                    filterControl.SetTextAndActivate(keyCode);
                    e.Handled = false;
                }
            }
        }

        internal TreeController Controller
        {
            get { return controller; }
            set { controller = value; }
        }

        /// <summary>
        /// Null when nothing is focused or the focused node's Tag is not a TreeNodeViewModel.
        /// </summary>
        public TreeNodeViewModel SelectedNode
        {
            get { return treeList.FocusedNode == null ? null : treeList.FocusedNode.Tag as TreeNodeViewModel; }
        }

        public bool NavigateToNode(string uid)
        {
            // The cast means every node searched must carry a TreeNodeViewModel Tag; with no
            // match, focus is left unchanged and false is returned.
            TreeListNode node = treeList.FindNode(p => ((TreeNodeViewModel)p.Tag).Uid == uid);
            if (node != null)
                treeList.FocusedNode = node;

            return node != null;
        }

        /// <summary>
        /// Handlers are detached while rebuilding so that appending and checking nodes does not
        /// queue refreshes or publish selections; both are reattached at the end.
        /// </summary>
        public void Show(TreeViewModel model)
        {
            treeList.NodeChanged -= TreeListNodeChanged;
            treeList.FocusedNodeChanged -= TreeListFocusedNodeChanged;

            disposableNodes.Clear();
            treeList.BeginUnboundLoad();
            treeList.ClearNodes();
            treeList.Tag = model;
            TreeListNode parentNode = null;
            TreeListNode previewNode = null;
            try
            {
                // With no servers the tree stays empty, and the collapse button below is disabled.
                if (model.Servers != null)
                {
                    var coverPage = model.CoverPage;
                    // A null parent makes the cover page a root node; the view model becomes the
                    // node's Tag, and SetNativeNode links it back to the node.
                    previewNode = treeList.AppendNode(null, null, coverPage);
                    coverPage.SetNativeNode(previewNode);
                    previewNode.Checked = coverPage.Checked;

                    TreeListNode node = previewNode;

                    var serversPage = model.ServersPage;
                    // The servers page is a second root, and each server becomes its child.
                    parentNode = treeList.AppendNode(null, null, serversPage);
                    serversPage.SetNativeNode(parentNode);
                    parentNode.Checked = serversPage.Checked;

                    foreach (TreeNodeViewModel server in model.Servers)
                    {
                        node = treeList.AppendNode(null, parentNode, server);
                        server.SetNativeNode(node);
                        AddChildNodes(node, server);
                    }
                }
            }
            finally
            {
                treeList.EndUnboundLoad();
            }

            // The find filter already ran during loading; this pass also hides containers that
            // ended up with no visible leaves.
            if (!string.IsNullOrEmpty(treeList.FindFilterText))
                ApplyFilter();

            collapseButton.Enabled = treeList.Nodes.Count > 0;

            treeList.NodeChanged += TreeListNodeChanged;
            treeList.FocusedNodeChanged += TreeListFocusedNodeChanged;

            // Focus events were detached while the cover page got focus, so the handler is called
            // directly to make the controller publish it.
            if (previewNode != null)
                TreeListFocusedNodeChanged(treeList, new FocusedNodeChangedEventArgs(previewNode, previewNode));
        }

        /// <summary>
        /// Precondition: the model must have been recorded by TreeListBeforeExpand; otherwise
        /// FindIndex returns -1 and the indexer throws.
        /// </summary>
        public void Show(TreeNodeViewModel model)
        {
            treeList.NodeChanged -= TreeListNodeChanged;
            treeList.BeginUnboundLoad();
            try
            {
                int index = disposableNodes.FindIndex(n => n.Tag == model);
                TreeListNode node = disposableNodes[index];
                disposableNodes.RemoveAt(index);
                AddChildNodes(node, model);
            }
            finally
            {
                treeList.EndUnboundLoad();
                treeList.NodeChanged += TreeListNodeChanged;
            }
        }

        public string FindFilterText
        {
            get { return treeList.FindFilterText; }
            // After filtering, everything loaded is expanded so matches show, and the focused node
            // is scrolled into view.
            set
            {
                treeList.FindFilterText = value;
                if (!string.IsNullOrEmpty(treeList.FindFilterText))
                    ApplyFilter();

                Expand();
                treeList.MakeNodeVisible(treeList.FocusedNode);
            }
        }

        public void Expand()
        {
            ExpandAllNodes(this, EventArgs.Empty);
        }

        internal void ClearTree()
        {
            treeList.BeginUnboundLoad();
            treeList.ClearNodes();
            treeList.EndUnboundLoad();
        }

        internal void SetStateImageList(object list)
        {
            treeList.StateImageList = list;
        }

        /// <summary>
        /// Recursive. A child starts checked if its model is checked or its DocModel is included. A
        /// model without nodes copies its Checked flag. If it can have nodes, HasChildren still
        /// shows an expand arrow so that TreeListBeforeExpand can load it later.
        /// </summary>
        private void AddChildNodes(TreeListNode parentNode, TreeNodeViewModel parentModel)
        {
            if (parentModel.HasNodes)
            {
                parentNode.HasChildren = true;
                for (int i = 0; i < parentModel.Nodes.Count; i++)
                {
                    TreeNodeViewModel model = parentModel.Nodes[i];
                    TreeListNode childNode = treeList.AppendNode(null, parentNode, model);
                    treeList.SetNodeCheckState(childNode, model.Checked || model.DocModel.Included ? CheckState.Checked : CheckState.Unchecked, true);
                    model.SetNativeNode(childNode);
                    AddChildNodes(childNode, model);
                }
            }
            else
            {
                parentNode.Checked = parentModel.Checked;
                if (parentModel.CanHaveNodes)
                    parentNode.HasChildren = true;
            }
        }

        /// <summary>
        /// Only roots that are still visible and allow filtering are examined; each is hidden
        /// unless its subtree still holds a visible leaf.
        /// </summary>
        private void ApplyFilter()
        {
            //First, apply filter to top-level nodes
            foreach (TreeListNode node in treeList.Nodes)
            {
                TreeNodeViewModel viewModel = (TreeNodeViewModel)node.Tag;

                if (node.Visible && viewModel.AllowFilter)
                {
                    node.Visible = ApplyFilter(node);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as a direct child leaf is visible. A leaf here is a node that
        /// cannot have nodes or has none loaded. Containers among the children are checked
        /// recursively. The early return leaves later sibling containers as the find filter set
        /// them.
        /// </summary>
        private bool ApplyFilter(TreeListNode parentNode)
        {
            //Then recursively apply filter to child nodes
            foreach (TreeListNode node in parentNode.Nodes)
            {
                TreeNodeViewModel viewModel = (TreeNodeViewModel)node.Tag;

                if (viewModel.CanHaveNodes && viewModel.Nodes.Count > 0)
                {
                    if (node.Visible)
                        node.Visible = ApplyFilter(node);
                }
                else
                {
                    if (node.Visible)
                        return true; // Show nodes parent nodes containing at least one searched visible node 
                }
            }

            //At the end if there are at least one searched node show current parent node 
            foreach (TreeListNode node in parentNode.Nodes)
            {
                if(node.Visible)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The glyph button doubles as collapse-all. Search text typed into the box reaches the
        /// tree through FindFilterText.
        /// </summary>
        private FilterControl CreateFilterControl()
        {
            FilterControl filter = new FilterControl
            {
                Size = new Size(220, 24),
                EditorBorderStyle = BorderStyles.Default,
                Margin = new Padding(4, 0, 0, 0),
                ShowCount = false,
                Anchor = AnchorStyles.Left | AnchorStyles.Right
            };

            this.collapseButton = new EditorButton
            {
                Kind = ButtonPredefines.Glyph,
                Image = ServiceManager.Images.GetImage(67, SkinColors.Separator),
                ToolTip = ControlsSR.CollapseAll
            };

            filter.AddButton(collapseButton);

            filter.ApplyFilter += OnApplyFilter;
            filter.ButtonClick += OnCollapseAllButtonClick;

            return filter;
        }

        private void TreeListFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            Controller.PublishSelection();
        }

        /// <summary>
        /// Only check-state changes matter; the controller queues a refresh of the changed node's
        /// model.
        /// </summary>
        private void TreeListNodeChanged(object sender, NodeChangedEventArgs e)
        {
            if (e.ChangeType == NodeChangeTypeEnum.CheckedState)
            {
                TreeNodeViewModel viewModel = (TreeNodeViewModel)e.Node.Tag;
                Controller.QueueNodeRefresh(viewModel);
            }
        }

        /// <summary>
        /// Validation runs first. A valid container with no loaded nodes is recorded and loaded
        /// asynchronously. A container that already has nodes simply expands. A failed validation
        /// shows its message, if there is one.
        /// </summary>
        private void TreeListBeforeExpand(object sender, BeforeExpandEventArgs e)
        {
            TreeNodeViewModel viewModel = (TreeNodeViewModel)e.Node.Tag;
            string error;
            if (Controller.TryValidate(viewModel, out error) && viewModel.CanHaveNodes && viewModel.Nodes.Count == 0)
            {
                disposableNodes.Add(e.Node);
                Controller.LoadNodeAsync(viewModel);
            }
            else
            {
                if (!string.IsNullOrEmpty(error))
                    ServiceManager.Messages.ShowError(null, error);
            }
        }

        private void ExpandAllNodes(object sender, EventArgs e)
        {
            // ExpandAllOperation skips containers with no loaded children, so expanding all does
            // not pass them through TreeListBeforeExpand.
            treeList.NodesIterator.DoOperation(new ExpandAllOperation());
        }

        /// <summary>
        /// Filterable leaves and empty containers are left to the tree list's own text match. Nodes
        /// that cannot be filtered, and containers with loaded children, are forced visible here,
        /// and ApplyFilter later decides on those containers.
        /// </summary>
        private void TreeListFilterNode(object sender, FilterNodeEventArgs e)
        {
            TreeNodeViewModel viewModel = (TreeNodeViewModel)e.Node.Tag;

            if (viewModel.AllowFilter && !(viewModel.CanHaveNodes && viewModel.HasNodes)) 
                return;

            e.Node.Visible = true;
            e.Handled = true;
        }

        private void TreeListOnMouseDown(object sender, MouseEventArgs e)
        {
            // Any mouse button on a row moves focus to that row, which in turn publishes the
            // selection.
            TreeListHitInfo hitInfo = treeList.CalcHitInfo(e.Location);
            if (hitInfo.Node != null)
                treeList.FocusedNode = hitInfo.Node;
        }

        private void OnCollapseAllButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (e.Button.Kind == ButtonPredefines.Glyph)
            {
                // Level 0 holds the cover page and the servers page. With two or more servers,
                // every node deeper than level 0 collapses, so the servers themselves fold up.
                // With a single server, level 1 stays expanded, so only that server's children
                // collapse.
                var model = (TreeViewModel)treeList.Tag;
                CollapseToLevelOperation operation = new CollapseToLevelOperation();
                if (model.Servers.Count() >= 2)
                    operation.SetLevel(0);
                else
                    operation.SetLevel(1);
                treeList.NodesIterator.DoOperation(operation);
            }
        }

        private void OnApplyFilter(object sender, ApplyFilterEventArgs e)
        {
            FindFilterText = e.Value;
        }

        /// <summary>
        /// While a model has a loading image, it is drawn where the select image goes, and default
        /// drawing is suppressed.
        /// </summary>
        private void TreeListCustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs e)
        {
            TreeNodeViewModel viewModel = (TreeNodeViewModel)e.Node.Tag;
            if (viewModel.LoadingImage != null)
            {
                e.Graphics.DrawImage(viewModel.LoadingImage, e.SelectImageLocation);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Models still waiting for lazy loading are disposed through TryDispose, and their Tags
        /// are cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (disposableNodes != null)
                {
                    for (int i = 0; i < disposableNodes.Count; i++)
                    {
                        if (disposableNodes[i] != null && disposableNodes[i].Tag != null)
                        {
                            disposableNodes[i].Tag.TryDispose();
                            disposableNodes[i].Tag = null;
                        }
                    }
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeList = new FilterableTreeList();
            this.columnName = new TreeListColumn();
            this.tableLayoutPanel = new TableLayoutPanel();
            this.border = new BorderControl();
            ((ISupportInitialize)(this.treeList)).BeginInit();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeList
            // 
            this.treeList.BorderStyle = BorderStyles.Default;
            this.treeList.Columns.AddRange(new TreeListColumn[] { this.columnName });
            this.treeList.Dock = DockStyle.Fill;
            this.treeList.Location = new Point(0, 1);
            this.treeList.Margin = new Padding(0);
            this.treeList.Name = "treeList";
            this.treeList.OptionsBehavior.AllowRecursiveNodeChecking = true;
            this.treeList.OptionsBehavior.Editable = false;
            this.treeList.OptionsBehavior.EnableFiltering = true;
            this.treeList.OptionsFind.FindMode = FindMode.Always;
            this.treeList.OptionsFind.ShowClearButton = false;
            this.treeList.OptionsFind.ShowCloseButton = false;
            this.treeList.OptionsFind.ShowFindButton = false;
            this.treeList.OptionsMenu.ShowAutoFilterRowItem = false;
            this.treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeList.OptionsView.FocusRectStyle = DrawFocusRectStyle.None;
            this.treeList.OptionsView.ShowCheckBoxes = true;
            this.treeList.OptionsView.ShowColumns = false;
            this.treeList.OptionsView.ShowHorzLines = false;
            this.treeList.OptionsView.ShowIndicator = false;
            this.treeList.OptionsView.ShowVertLines = false;
            this.treeList.Size = new Size(300, 299);
            this.treeList.TabIndex = 4;
            this.treeList.TreeLineStyle = LineStyle.Percent50;
            this.treeList.BeforeExpand += new BeforeExpandEventHandler(this.TreeListBeforeExpand);
            this.treeList.NodeChanged += new NodeChangedEventHandler(this.TreeListNodeChanged);
            this.treeList.CustomDrawNodeImages += new CustomDrawNodeImagesEventHandler(this.TreeListCustomDrawNodeImages);
            this.treeList.FilterNode += new FilterNodeEventHandler(this.TreeListFilterNode);
            // 
            // columnName
            // 
            this.columnName.AllowIncrementalSearch = false;
            this.columnName.FieldName = "Name";
            this.columnName.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;
            this.columnName.MinWidth = 32;
            this.columnName.Name = "columnName";
            this.columnName.OptionsColumn.AllowEdit = false;
            this.columnName.OptionsColumn.AllowMove = false;
            this.columnName.OptionsColumn.AllowSort = false;
            this.columnName.Visible = true;
            this.columnName.VisibleIndex = 0;
            this.columnName.Width = 91;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel.Controls.Add(this.treeList, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.border, 0, 1);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Margin = new Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 1F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new Size(300, 300);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // border
            // 
            this.border.Dock = DockStyle.Fill;
            this.border.Location = new Point(0, 0);
            this.border.Margin = new Padding(0);
            this.border.Name = "border";
            this.border.Size = new Size(300, 1);
            this.border.TabIndex = 5;
            // 
            // TreeView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "TreeView";
            this.Size = new Size(300, 300);
            ((ISupportInitialize)(this.treeList)).EndInit();
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Swaps in a view info that reserves no space for missing images.
        /// </summary>
        private class FilterableTreeList : DevExpress.XtraTreeList.TreeList
        {
            protected override TreeListViewInfo CreateViewInfo()
            {
                return new TreeListCustomViewInfo(this);
            }
        }

        private class TreeListCustomViewInfo : TreeListViewInfo
        {
            public TreeListCustomViewInfo(FilterableTreeList treeList) : base(treeList) { }

            protected override void CalcSelectImageBounds(RowInfo rowInfo, Rectangle bounds)
            {
                base.CalcSelectImageBounds(rowInfo, bounds);
                // With no select image index, the image area is emptied so the text moves left
                // instead of leaving a gap.
                if (rowInfo.SelectImageIndex == -1)
                    rowInfo.SelectImageBounds = Rectangle.Empty;
            }

            protected override void CalcStateImageBounds(RowInfo rowInfo, Rectangle bounds)
            {
                base.CalcStateImageBounds(rowInfo, bounds);
                // The state image area is dropped only when select images have a size and this row
                // has no state image.
                if (Size.Empty != RC.SelectImageSize && rowInfo.StateImageIndex == -1)
                    rowInfo.StateImageBounds = Rectangle.Empty;
            }
        }
        

        private class ExpandAllOperation : TreeListOperation
        {
            public override void Execute(TreeListNode node)
            {
                TreeNodeViewModel nodeModel = (TreeNodeViewModel)node.Tag;
                // Expands leaves and containers with loaded nodes; unloaded containers are left
                // collapsed.
                if (!nodeModel.CanHaveNodes || nodeModel.Nodes.Count != 0)
                    node.Expanded = true;
            }
        }

        private class CollapseToLevelOperation : TreeListOperation
        {
            private int level;

            public override void Execute(TreeListNode node)
            {
                // Level counts from 0 at the roots, so nodes at the chosen level or above keep
                // their expanded state.
                if (node.Level > GetLevel())
                    node.Expanded = false;
            }

            public int GetLevel()
            {
                return level;
            }

            public void SetLevel(int value)
            {
                level = value;
            }
        }
    }
}
