// Stand-in for DevExpress.Utils.Drawing (third-party DevExpress WinForms suite; the documenter's tree view,
// Views/TreeView.cs, imports the namespace): the small painters and image-list look-ups the TreeList
// replacement draws its rows with.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.Utils.Drawing
{
    /// <summary>
    /// Reads images from the image sources a tree list accepts: a WinForms ImageList or any IList of
    /// images (an ImageList.ImageCollection, an Image[] or a List&lt;Image&gt;).
    /// </summary>
    public static class ImageCollectionHelper
    {
        /// <summary>The image at the index, or null when the source, the index or the item is not an image.</summary>
        public static Image GetImage(object images, int index)
        {
            if (images == null || index < 0)
                return null;

            ImageList imageList = images as ImageList;
            if (imageList != null)
                return index < imageList.Images.Count ? imageList.Images[index] : null;

            IList list = images as IList;
            if (list != null)
                return index < list.Count ? list[index] as Image : null;

            return null;
        }

        /// <summary>The size the source's images are drawn at; Size.Empty when there are none.</summary>
        public static Size GetImageSize(object images)
        {
            if (images == null)
                return Size.Empty;

            ImageList imageList = images as ImageList;
            if (imageList != null)
                return imageList.ImageSize;

            IList list = images as IList;
            if (list != null)
            {
                foreach (object item in list)
                {
                    Image image = item as Image;
                    if (image != null)
                        return image.Size;
                }
            }
            return Size.Empty;
        }
    }

    /// <summary>Draws the expand buttons, check boxes and connecting lines of tree rows.</summary>
    public static class TreeElementsPainter
    {
        public const int ButtonSize = 9;
        public const int CheckSize = 13;

        /// <summary>A boxed plus (collapsed) or minus (expanded) centred in the slot.</summary>
        public static void DrawExpandButton(Graphics g, Rectangle slot, bool expanded)
        {
            Rectangle box = Center(slot, ButtonSize);
            g.FillRectangle(SystemBrushes.Window, box);
            g.DrawRectangle(SystemPens.ControlDark, box.X, box.Y, box.Width - 1, box.Height - 1);
            int midY = box.Top + box.Height / 2;
            int midX = box.Left + box.Width / 2;
            g.DrawLine(SystemPens.ControlText, box.Left + 2, midY, box.Right - 3, midY);
            if (!expanded)
                g.DrawLine(SystemPens.ControlText, midX, box.Top + 2, midX, box.Bottom - 3);
        }

        /// <summary>A check box centred in the slot: a tick when checked, a filled square when indeterminate.</summary>
        public static void DrawCheckBox(Graphics g, Rectangle slot, CheckState state, bool enabled)
        {
            Rectangle box = Center(slot, CheckSize);
            g.FillRectangle(enabled ? SystemBrushes.Window : SystemBrushes.Control, box);
            g.DrawRectangle(SystemPens.ControlDarkDark, box.X, box.Y, box.Width - 1, box.Height - 1);
            Color mark = enabled ? SystemColors.ControlText : SystemColors.GrayText;
            if (state == CheckState.Checked)
            {
                SmoothingMode old = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (Pen pen = new Pen(mark, 2f))
                {
                    g.DrawLines(pen, new[]
                    {
                        new Point(box.Left + 3, box.Top + 6),
                        new Point(box.Left + 5, box.Top + 9),
                        new Point(box.Left + 10, box.Top + 3)
                    });
                }
                g.SmoothingMode = old;
            }
            else if (state == CheckState.Indeterminate)
            {
                using (Brush brush = new SolidBrush(mark))
                    g.FillRectangle(brush, box.Left + 3, box.Top + 3, box.Width - 6, box.Height - 6);
            }
        }

        /// <summary>A pen for tree lines: dotted for a 50% style, solid otherwise.</summary>
        public static Pen CreateLinePen(bool dotted)
        {
            Pen pen = new Pen(SystemColors.ControlDark);
            if (dotted)
                pen.DashStyle = DashStyle.Dot;
            return pen;
        }

        private static Rectangle Center(Rectangle slot, int size)
        {
            return new Rectangle(slot.Left + (slot.Width - size) / 2, slot.Top + (slot.Height - size) / 2,
                Math.Min(size, Math.Max(0, slot.Width)), Math.Min(size, Math.Max(0, slot.Height)));
        }
    }
}
