// Stand-in for DevExpress.XtraTreeList.ViewInfo (third-party DevExpress WinForms suite): the layout of the
// TreeList replacement's rows. The documenter's tree view (Views/TreeView.cs) derives from
// TreeListViewInfo and overrides CalcSelectImageBounds / CalcStateImageBounds to drop empty image slots;
// the rest of the row (state image, text) is placed after whatever those calls leave.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.ViewInfo
{
    /// <summary>Sizes of the tree's images, read from its image lists.</summary>
    public class ResourceInfo
    {
        private readonly TreeList treeList;

        public ResourceInfo(TreeList treeList)
        {
            this.treeList = treeList;
        }

        /// <summary>Size of the images in TreeList.SelectImageList; Size.Empty when it has none.</summary>
        public Size SelectImageSize
        {
            get { return ImageCollectionHelper.GetImageSize(treeList.SelectImageList); }
        }

        /// <summary>Size of the images in TreeList.StateImageList; Size.Empty when it has none.</summary>
        public Size StateImageSize
        {
            get { return ImageCollectionHelper.GetImageSize(treeList.StateImageList); }
        }
    }

    /// <summary>Where the parts of one displayed row are.</summary>
    public class RowInfo
    {
        public RowInfo(TreeListNode node, Rectangle bounds)
        {
            Node = node;
            Bounds = bounds;
            SelectImageIndex = -1;
            StateImageIndex = -1;
        }

        public TreeListNode Node { get; private set; }

        /// <summary>The whole row.</summary>
        public Rectangle Bounds { get; private set; }

        /// <summary>The expand button's slot; empty when the node has no children.</summary>
        public Rectangle ButtonBounds { get; set; }

        /// <summary>The check box's slot; empty when check boxes are off.</summary>
        public Rectangle CheckBounds { get; set; }

        /// <summary>Image shown: the node's SelectImageIndex when it is focused, its ImageIndex otherwise.</summary>
        public int SelectImageIndex { get; set; }

        public Rectangle SelectImageBounds { get; set; }

        public int StateImageIndex { get; set; }

        public Rectangle StateImageBounds { get; set; }

        /// <summary>The text cell, from after the images to the row's right edge.</summary>
        public Rectangle CellBounds { get; set; }

        public string DisplayText { get; set; }
    }

    public class TreeListViewInfo
    {
        /// <summary>Width of one indent level; each level's expand button sits in such a slot.</summary>
        public const int LevelIndent = 18;

        /// <summary>Width of the check box slot.</summary>
        public const int CheckWidth = 18;

        /// <summary>Width of the focused-row indicator strip.</summary>
        public const int IndicatorWidth = 12;

        /// <summary>Gap left after an image.</summary>
        public const int ImageGap = 2;

        private readonly List<RowInfo> rowsInfo = new List<RowInfo>();

        public TreeListViewInfo(TreeList treeList)
        {
            if (treeList == null)
                throw new ArgumentNullException(nameof(treeList));
            TreeList = treeList;
            RC = new ResourceInfo(treeList);
        }

        public TreeList TreeList { get; private set; }

        public ResourceInfo RC { get; private set; }

        /// <summary>The displayed rows, top to bottom.</summary>
        public IList<RowInfo> RowsInfo
        {
            get { return rowsInfo; }
        }

        public int RowHeight { get; private set; }

        /// <summary>The area inside the border and beside the scroll bar.</summary>
        public Rectangle ClientBounds { get; private set; }

        public Rectangle HeaderBounds { get; private set; }

        public Rectangle IndicatorBounds { get; private set; }

        /// <summary>The area the rows are drawn in.</summary>
        public Rectangle RowsBounds { get; private set; }

        /// <summary>How many whole rows fit in RowsBounds (at least 1).</summary>
        public int FullRowCount
        {
            get { return Math.Max(1, RowsBounds.Height / Math.Max(1, RowHeight)); }
        }

        /// <summary>Height of a row: the text or the taller image, plus padding.</summary>
        public virtual int CalcRowHeight()
        {
            int height = TreeList.Font.Height + 4;
            height = Math.Max(height, RC.SelectImageSize.Height + 2);
            height = Math.Max(height, RC.StateImageSize.Height + 2);
            return Math.Max(height, 18);
        }

        /// <summary>Lays out the header, indicator and the rows shown from firstRow on.</summary>
        public virtual void CalcViewInfo(Rectangle clientBounds, IList<TreeListNode> displayedNodes, int firstRow)
        {
            rowsInfo.Clear();
            RowHeight = CalcRowHeight();
            ClientBounds = clientBounds;

            Rectangle rows = clientBounds;
            if (TreeList.OptionsView.ShowColumns)
            {
                HeaderBounds = new Rectangle(rows.X, rows.Y, rows.Width, RowHeight + 2);
                rows = new Rectangle(rows.X, rows.Y + HeaderBounds.Height, rows.Width, Math.Max(0, rows.Height - HeaderBounds.Height));
            }
            else
                HeaderBounds = Rectangle.Empty;

            if (TreeList.OptionsView.ShowIndicator)
            {
                IndicatorBounds = new Rectangle(rows.X, rows.Y, IndicatorWidth, rows.Height);
                rows = new Rectangle(rows.X + IndicatorWidth, rows.Y, Math.Max(0, rows.Width - IndicatorWidth), rows.Height);
            }
            else
                IndicatorBounds = Rectangle.Empty;
            RowsBounds = rows;

            int y = rows.Y;
            for (int i = Math.Max(0, firstRow); i < displayedNodes.Count && y < rows.Bottom; i++)
            {
                RowInfo rowInfo = new RowInfo(displayedNodes[i], new Rectangle(rows.X, y, rows.Width, RowHeight));
                CalcRowInfo(rowInfo);
                rowsInfo.Add(rowInfo);
                y += RowHeight;
            }
        }

        /// <summary>Places the row's parts left to right: indent, expand button, check box, select image, state image, text.</summary>
        protected virtual void CalcRowInfo(RowInfo rowInfo)
        {
            TreeListNode node = rowInfo.Node;
            Rectangle row = rowInfo.Bounds;
            int x = row.X + node.Level * LevelIndent;

            rowInfo.ButtonBounds = node.HasChildren ? new Rectangle(x, row.Y, LevelIndent, row.Height) : Rectangle.Empty;
            x += LevelIndent;

            if (TreeList.OptionsView.ShowCheckBoxes)
            {
                rowInfo.CheckBounds = new Rectangle(x, row.Y, CheckWidth, row.Height);
                x += CheckWidth;
            }
            else
                rowInfo.CheckBounds = Rectangle.Empty;

            rowInfo.SelectImageIndex = node == TreeList.FocusedNode ? node.SelectImageIndex : node.ImageIndex;
            rowInfo.StateImageIndex = node.StateImageIndex;

            CalcSelectImageBounds(rowInfo, new Rectangle(x, row.Y, Math.Max(0, row.Right - x), row.Height));
            if (!rowInfo.SelectImageBounds.IsEmpty)
                x = rowInfo.SelectImageBounds.Right + ImageGap;

            CalcStateImageBounds(rowInfo, new Rectangle(x, row.Y, Math.Max(0, row.Right - x), row.Height));
            if (!rowInfo.StateImageBounds.IsEmpty)
                x = rowInfo.StateImageBounds.Right + ImageGap;

            rowInfo.CellBounds = new Rectangle(x, row.Y, Math.Max(0, row.Right - x), row.Height);
            rowInfo.DisplayText = TreeList.GetNodeDisplayText(node);
        }

        /// <summary>
        /// Reserves a select-image slot at the left of bounds whenever the tree has select images, even for
        /// a row whose index is -1 (so that texts line up); empty when there are no select images.
        /// </summary>
        protected virtual void CalcSelectImageBounds(RowInfo rowInfo, Rectangle bounds)
        {
            rowInfo.SelectImageBounds = ImageSlot(RC.SelectImageSize, bounds);
        }

        /// <summary>Like CalcSelectImageBounds, for the state image.</summary>
        protected virtual void CalcStateImageBounds(RowInfo rowInfo, Rectangle bounds)
        {
            rowInfo.StateImageBounds = ImageSlot(RC.StateImageSize, bounds);
        }

        /// <summary>The row of the node if it is displayed, else null.</summary>
        public RowInfo GetRowInfo(TreeListNode node)
        {
            foreach (RowInfo rowInfo in rowsInfo)
            {
                if (rowInfo.Node == node)
                    return rowInfo;
            }
            return null;
        }

        private static Rectangle ImageSlot(Size imageSize, Rectangle bounds)
        {
            if (imageSize.IsEmpty)
                return Rectangle.Empty;
            return new Rectangle(bounds.X, bounds.Y + (bounds.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
        }
    }
}
