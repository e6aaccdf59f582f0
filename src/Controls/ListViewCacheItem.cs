/// <summary>
/// Provides an image caching method for List View items.
/// </summary>
#region Using Directives

using System;
using System.Windows.Forms;

using System.Runtime.Serialization;

#endregion

namespace Allemex.Controls
{

    /// <summary>
    /// List item that can keep its own image index in place of the base one; with caching off,
    /// every access goes to the base ImageIndex.
    /// </summary>
    [Serializable]
    public class ListViewCacheItem : ListViewItem, ISerializable
    {
        #region Private Fields

        private bool _activeCaching = true;
        private int _imageIndex = -1;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the image index of the item.
        /// </summary>
        public new int ImageIndex
        {
            get
            {
                // Fixed at construction; the deserialization constructor leaves it at true.
                if (!_activeCaching)
                {
                    return base.ImageIndex;
                }
                return _imageIndex;
            }
            set
            {
                if (!_activeCaching)
                {
                    base.ImageIndex = value;
                    return;
                }

                // An unchanged value returns early, so no invalidation happens.
                if (_imageIndex == value)
                    return;

                // -1 is accepted and means no image.
                if (value < -1)
                    throw new ArgumentOutOfRangeException("value");

                ListViewCache view = this.ListView as ListViewCache;

                // An index above the image count is clamped to the last image: with 5 images, 7
                // becomes 4.
                if (view != null && value > view.LargeImageList.Images.Count)
                {
                    // Ensure that index is valid - when images are removed item's index will not updated
                    _imageIndex = this.ListView.LargeImageList.Images.Count - 1;
                }
                else
                {
                    _imageIndex = value;
                }

                // Invalidate the item when the image index has changed.
                if (view != null)
                {
                    // Redraws only this item's bounds.
                    view.Invalidate(this.Bounds);
                }
            }

        }

        #endregion

        #region Constructors

        /// <summary>
        /// Sole constructor using active caching as default
        /// </summary>
        /// <param name="label">Item label</param>
        public ListViewCacheItem(string label) : this(label, true) { }

        /// <summary>
        /// Constructor that sets the caching method.
        /// </summary>
        /// <param name="label">Item label</param>
        /// <param name="activeCaching">Set to true to avoid always picking up value from ImageList.</param>
        public ListViewCacheItem(string label, bool activeCaching)
            : base(label)
        {
            _activeCaching = activeCaching;
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected ListViewCacheItem(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // The key must match the one GetObjectData writes.
            _imageIndex = info.GetInt32("cache_ImageIndex");
        }

        #endregion

        #region Public and Internal Methods

        /// <summary>
        /// Resets the image index to -1.
        /// </summary>
        internal void ResetImageIndex()
        {
            // Bypasses the setter, so there is no range check and no invalidation.
            _imageIndex = -1;
        }

        /// <summary>
        /// Adds the cached image index to the serialization data.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            // The base item's data first, which the deserialization constructor reads back.
            Serialize(info, context);
            info.AddValue("cache_ImageIndex", _imageIndex);
        }

        #endregion

    }
}
