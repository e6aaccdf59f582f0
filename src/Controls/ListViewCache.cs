using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Allemex.Controls
{
    /// <summary>
    /// ListView whose ListViewCacheItem items keep their image index themselves. That index is
    /// not the ListView's own ImageIndex, so the view draws those items: the image from
    /// LargeImageList at the cached index when it is in range, the check box, the label, the
    /// selection and the focus. Other items, the Details view, or caching off draw by default.
    /// </summary>
    public class ListViewCache : ListView
    {
        private bool _activeCaching = true;

        /// <summary>
        /// Gets or sets whether new items keep their image index themselves. Items take the value
        /// when they are created.
        /// </summary>
        public bool ActiveCaching
        {
            get { return _activeCaching; }
            set { _activeCaching = value; }
        }

        public ListViewCache()
        {
            OwnerDraw = true;
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawSubItem(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            if (!_activeCaching || View == View.Details || !(e.Item is ListViewCacheItem))
            {
                e.DrawDefault = true;
            }
            else
            {
                DrawCachedItem(e);
            }

            base.OnDrawItem(e);
        }

        /// <summary>
        /// Draws the item's image into bounds, which the caller has centred on the icon.
        /// </summary>
        protected virtual void DrawItemImage(Graphics graphics, Rectangle bounds, ListViewItem item, Image image)
        {
            graphics.DrawImage(image, bounds);
        }

        private void DrawCachedItem(DrawListViewItemEventArgs e)
        {
            ListViewCacheItem item = (ListViewCacheItem)e.Item;
            Rectangle iconBounds = GetItemRect(e.ItemIndex, ItemBoundsPortion.Icon);
            Rectangle labelBounds = GetItemRect(e.ItemIndex, ItemBoundsPortion.Label);

            e.DrawBackground();

            if (CheckBoxes)
            {
                CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.Bounds.Left, iconBounds.Top),
                    item.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
            }

            int imageIndex = item.ImageIndex;
            if (LargeImageList != null && imageIndex >= 0 && imageIndex < LargeImageList.Images.Count)
            {
                Size size = LargeImageList.ImageSize;
                Rectangle imageBounds = new Rectangle(iconBounds.Left + (iconBounds.Width - size.Width) / 2,
                    iconBounds.Top + (iconBounds.Height - size.Height) / 2, size.Width, size.Height);
                DrawItemImage(e.Graphics, imageBounds, item, LargeImageList.Images[imageIndex]);
            }

            Color textColor = ForeColor;
            if (item.Selected)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, labelBounds);
                textColor = SystemColors.HighlightText;
            }
            TextRenderer.DrawText(e.Graphics, item.Text, Font, labelBounds, textColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);

            if (item.Focused)
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, labelBounds);
            }
        }
    }
}
