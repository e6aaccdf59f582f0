using System;

namespace Allemex.Controls
{
    /// <summary>
    /// Raised by ImageLoader once it has tried to load an item's image.
    /// </summary>
    public class ImageLoadedEventArgs : EventArgs
    {
        private ImageLoadItem _item;

        public ImageLoadItem Item {
            get {
                return _item;
            }
        }

        public ImageLoadedEventArgs(ImageLoadItem item)
        {
            _item = item;
        }
    }
}
