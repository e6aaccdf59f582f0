using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Allemex.Controls {
    [Obfuscation(Exclude = true)]
    public enum PreviewListViewItemIconType {
        /// <summary>
        /// Undefined is 0, so it is the default of an unset IconType and is distinct from None.
        /// </summary>
        Undefined,

        None,

        /// <summary>
        /// This is from the SmallIcons (GetIconIndex())
        /// </summary>
        SystemIcons,

        /// <summary>
        /// From a file on the drive.
        /// </summary>
        FileImage
    }

    /// <summary>
    /// Every member is read-only except IconType, which the consumer may assign.
    /// </summary>
    public interface IListViewImagesItem {
        string ImageName { get; }
        string ImageFileName { get; }
        bool Selected { get; }
        bool Locked { get; }
        PreviewListViewItemIconType IconType { get; set; }

    }

    /// <summary>
    /// ListViewImages that draws a selected item's image highlighted, unless RenderSelectedImage
    /// is turned off.
    /// </summary>
    public class PreviewListView : ListViewImages {
        private bool _renderSelectedImage = true;

        /// <summary>
        /// Gets or sets whether a selected item's image is drawn highlighted.
        /// </summary>
        public bool RenderSelectedImage {
            get { return _renderSelectedImage; }
            set { _renderSelectedImage = value; }
        }

        protected override void DrawItemImage(Graphics graphics, Rectangle bounds, ListViewItem item, Image image) {
            base.DrawItemImage(graphics, bounds, item, image);
            if (_renderSelectedImage && item.Selected) {
                using (Brush highlight = new SolidBrush(Color.FromArgb(96, SystemColors.Highlight))) {
                    graphics.FillRectangle(highlight, bounds);
                }
            }
        }
    }
}
