using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Security;
using Allemex;
using static Allemex.Helpers;

namespace Allemex.Controls
{
    /// <summary>
    /// Provides a ListView control which will dynamically size, load, and display images.
    /// </summary>
    public class ListViewImages : ListViewCache
    {
        /// <summary>
        /// Specifies the contents of the label in the view given to the system
        /// </summary>
        public enum LabelStyle
        {
            /// <summary>
            /// No label will be provided for the items in the cache
            /// </summary>
            None,
            /// <summary>
            /// A label will be applied to all the items in the cache, based on the file name
            /// </summary>
            FileName,
            /// <summary>
            /// A label will be applied to all the items in the cache, based on the file name plus it's extension
            /// </summary>
            FileNameWithExtension,
            /// <summary>
            /// A label will be applied to all the items in the cache, based on the full path.
            /// </summary>
            FullPath,
            /// <summary>
            /// A label will be applied to all the items in the cache from a custom list of data.
            /// </summary>
            CustomList
        }

        /// <summary>
        /// Gets or sets a value indicating what the label text will be for locked items in the view.
        /// </summary>
        public String LockedItemText
        {
            get { return _lockedItemText; }
            set { _lockedItemText = value; }
        }

        #region Member Variables

        /// <summary>
        /// These are raw window message codes checked in WndProc. SB_ENDSCROLL is compared against
        /// the low word of wParam.
        /// </summary>
        private const Int32 WM_HSCROLL = 0x0114;
        private const Int32 WM_VSCROLL = 0x0115;
        private const Int32 SB_ENDSCROLL = 8;

        /// <summary>
        /// The image index used for items that have no loaded image yet.
        /// </summary>
        private Int32 m_defaultImageIndex = -1;
        /// <summary>
        /// The image index used for locked items.
        /// </summary>
        private Int32 m_lockedImageIndex = -1;
        /// <summary>
        /// -1 means the invalid image has not been added to LargeImageList yet.
        /// </summary>
        private Int32 m_invalidImageIndex = -1;
        private String _lockedItemText = "Locked File";
        private Container components;
        private ListViewImageSource m_imageSource;

        private Boolean m_useLinkOverlay;
        private Int32 m_curTopItem;
        private ImageLoader m_imageLoader;
        private Boolean m_drawDragImage;
        private Boolean m_doDragDrop;
        private ImageListDrag m_imageListDrag;
        private Image m_invalidImage;
        private Image m_lockedImage;
        private Boolean _inUpdate;
        /// <summary>
        /// AddItem collects items here between BeginUpdate and EndUpdate. They are added in a
        /// single AddRange call when the update ends.
        /// </summary>
        private List<ListViewItem> _cachedItems = new List<ListViewItem>();
        #endregion

        #region Events

        /// <summary>
        /// The OnItemFound event
        /// </summary>
        public event EventHandler<ListViewImageFoundEventArgs> OnItemFound;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that indicates how the ListView will get it's images.
        /// </summary>
        /// <value>The image source.</value>
        public ListViewImageSource ImageSource
        {
            get { return m_imageSource; }
            set { m_imageSource = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a link overlay will be applied to newly loaded images.
        /// </summary>
        /// <value><c>true</c> if [use link overlay]; otherwise, <c>false</c>.</value>
        public Boolean UseLinkOverlay
        {
            get { return m_useLinkOverlay; }
            set { m_useLinkOverlay = value; }
        }

        /// <summary>
        /// Gets or sets an image to be displayed when the requested image fails to load.
        /// </summary>
        /// <value>The invalid image.</value>
        public Image InvalidImage
        {
            get { return m_invalidImage; }
            set { m_invalidImage = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether control implements drag-drop support
        /// </summary>
        /// <value><c>true</c> if [allow drag drop]; otherwise, <c>false</c>.</value>
        public Boolean AllowDragDrop
        {
            get { return m_doDragDrop; }
            set { m_doDragDrop = value; }
        }

        /// <summary>
        /// Gets or sets the default image index.
        /// </summary>
        /// <value>The index of the default image.</value>
        public Int32 DefaultImageIndex
        {
            get { return m_defaultImageIndex; }
            set { m_defaultImageIndex = value; }
        }
        /// <summary>
        /// Gets or sets an image to use for locked items in the view.
        /// </summary>
        /// <value>The locked image.</value>
        public Image LockedImage
        {
            get { return m_lockedImage; }
            set { m_lockedImage = value; }
        }

        /// <summary>
        /// Gets or sets the index of the image to display for items that are locked.
        /// </summary>
        /// <value>The index of the locked image.</value>
        public Int32 LockedImageIndex
        {
            get { return m_lockedImageIndex; }
            set { m_lockedImageIndex = value; }
        }

        /// <summary>
        /// Gets a value indicating whether working threads are still loading images into the view.
        /// </summary>
        /// <value><c>true</c> if [images loading]; otherwise, <c>false</c>.</value>
        public Boolean ImagesLoading
        {
            get { return m_imageLoader.Loading; }
        }

        /// <summary>
        /// Gets the top item index in the view.
        /// </summary>
        /// <value>The index of the first item.</value>
        protected Int32 FirstItemIndex
        {
            // Details view uses the ListView's own TopItem. Other views use the index kept by
            // RecalculateTopItem, where -1 means not yet calculated.
            get
            {
                if (View == View.Details)
                {
                    return TopItem.Index;
                }

                // An uncalculated top is reported as 0 once items exist. With no items, -1 is
                // returned.
                if (m_curTopItem == -1 && Items.Count > 0)
                {
                    m_curTopItem = 0;
                }

                return m_curTopItem;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [draw drag image].
        /// </summary>
        /// <value><c>true</c> if [draw drag image]; otherwise, <c>false</c>.</value>
        public Boolean DrawDragImage
        {
            get { return m_drawDragImage; }
            set { m_drawDragImage = value; }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ListViewImages"/> class.
        /// </summary>
        public ListViewImages()
        {
            this.InitializeComponent();

            this.m_curTopItem = -1;
            this.m_imageLoader = new ImageLoader();
            // This handler can run on a loader thread, and it marshals itself back to the UI
            // thread.
            this.m_imageLoader.ImageLoaded += this.m_imageLoader_ImageLoaded;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ListViewImages"/> and optionally disposes of the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }

        #region Public Methods

        /// <summary>
        /// Adds the Files from Current Directory to the System Image List that has been loaded.
        /// </summary>
        public void LoadImages()
        {
            // With a fixed index there is nothing to load, and items keep the image index they
            // were given when added.
            if (m_imageSource != ListViewImageSource.FixedIndex)
            {
                InitiateImageLoad();
            }
        }

        /// <summary>
        /// Loads an existing directory of images, all filtering, labeling, and sizes will be handled by this object.
        /// </summary>
        /// <param name="directory">Directory containing Images to be loaded.</param>
        public void LoadImages(String directory)
        {
            LoadImages(directory, "*", LabelStyle.None);
        }
        /// <summary>
        /// Loads an existing directory of images, all filtering, labeling, and sizes will be handled by this object.
        /// </summary>
        /// <param name="directory">Directory containing Images to be loaded.</param>
        /// <param name="filter">Holds and handles the filter of any given images contained in the directory.</param>
        public void LoadImages(String directory, String filter)
        {
            LoadImages(directory, filter, LabelStyle.None);
        }
        /// <summary>
        /// Loads an existing directory of images, all filtering, labeling, and sizes will be handled by this object.
        /// </summary>
        /// <param name="directory">Directory containing Images to be loaded.</param>
        /// <param name="filter">Holds and handles the filter of any given images contained in the directory.</param>
        /// <param name="labelStyle">Holds a given label value for the given icon.</param>
        public void LoadImages(String directory, String filter, LabelStyle labelStyle)
        {
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }
            if (!Directory.Exists(directory))
            {
                throw new ArgumentException(Resources.Error_DirectoryNotExist, "directory");
            }
            // An empty filter is treated as matching every file.
            if (filter.Length == 0)
            {
                filter = "*";
            }

            // Several patterns can be joined with '|'. For example, "*.png|*.jpg" runs two
            // GetFiles searches, and a file that matches both patterns is listed twice.
            String[] filters = filter.Split('|');
            ArrayList matchedFiles = new ArrayList();
            foreach (String filt in filters)
            {
                matchedFiles.AddRange(Directory.GetFiles(directory, filt));
            }

            // files stays null when nothing matched. LoadImages_Internal then clears the view and
            // adds nothing.
            String[] files = null;
            if (matchedFiles.Count > 0)
            {
                files = new String[matchedFiles.Count];
                matchedFiles.CopyTo(files);
            }
            LoadImages_Internal(files, null, labelStyle);
        }
        /// <summary>
        /// Loads an existing list of images, all filtering, labeling, and sizes will be handled by this object.
        /// </summary>
        /// <param name="files">embedded list of image files to load</param>
        /// <param name="clearCurrentContents"></param>
        public void LoadImages(String[] files, Boolean clearCurrentContents)
        {
            LoadImages(files, LabelStyle.None, clearCurrentContents);
        }

        /// <summary>
        /// Loads an existing list of images, all filtering, labeling, and sizes will be handled by this object.
        /// </summary>
        /// <param name="files">embedded list of image files to load</param>
        /// <param name="customLabels">custom label to apply to each image</param>
        public void LoadImages(String[] files, String[] customLabels)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }
            if (customLabels == null)
            {
                throw new ArgumentNullException("customLabels");
            }

            LoadImages_Internal(files, customLabels, LabelStyle.CustomList);
        }

        /// <summary>
        /// Loads an existing list of images, all filtering, labeling, and sizes will be handled by this object.
        /// </summary>
        /// <param name="files">embedded list of image files to load</param>
        /// <param name="labelStyle">Holds a given label value for the given icon.</param>
        /// <param name="clearCurrentContents"></param>
        public void LoadImages(String[] files, LabelStyle labelStyle, Boolean clearCurrentContents)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            LoadImages_Internal(files, null, labelStyle, clearCurrentContents);
        }



        /// <summary>
        /// Clears all items from the View.
        /// </summary>
        public void ClearAll()
        {
            if (LargeImageList != null)
            {
                LargeImageList.Images.Clear();
            }
            if (SmallImageList != null)
            {
                SmallImageList.Images.Clear();
            }
            // Items queued during an open update are dropped as well, so a later EndUpdate will
            // not re-add them.
            _cachedItems.Clear();
            Items.Clear();

            // The image lists were emptied above, so every stored index is stale.
            // DefaultImageIndex and LockedImageIndex have to be set again before new items use
            // them.
            m_invalidImageIndex = -1;
            m_defaultImageIndex = -1;
            m_lockedImageIndex = -1;
        }

        /// <summary>
        /// Cancels the image loading.
        /// </summary>
        public void CancelImageLoading()
        {
            m_imageLoader.Cancel();
        }

        /// <summary>
        /// Updates the check boxes to match what the implementor states the list should look like.
        /// </summary>
        public void UpdateCheckBoxes()
        {
            for (Int32 i = 0; i < Items.Count; i++)
            {
                ListViewItem item = Items[i];
                IListViewImagesItem imagesItem = item.Tag as IListViewImagesItem;
                if (imagesItem != null)
                {
                    item.Checked = imagesItem.Selected;
                }
            }
        }

        /// <summary>
        /// Begins accepting updates
        /// </summary>
        public void BeginUpdate()
        {
            // While this flag is set, AddItem queues items in _cachedItems instead of adding them
            // to Items.
            _inUpdate = true;

            base.BeginUpdate();
        }

        /// <summary>
        /// Applies any cached items to the control, and ends the update.
        /// </summary>
        public void EndUpdate()
        {
            // Only an EndUpdate that matches an open BeginUpdate flushes the queue. base.EndUpdate
            // runs either way.
            if (_inUpdate)
            {
                _inUpdate = false;

                if (_cachedItems.Count > 0)
                {
                    Items.AddRange(_cachedItems.ToArray());
                    _cachedItems.Clear();
                }
            }

            base.EndUpdate();
        }

        /// <summary>
        /// Adds the item to the view.
        /// </summary>
        /// <param name="item">The item.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public void AddItem(IListViewImagesItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            String displayData;
            // Locked items show LockedItemText instead of the image name, and they use the locked
            // image index.
            if (item.Locked)
            {
                displayData = _lockedItemText;
            }
            else
            {
                displayData = item.ImageName;
            }

            ListViewCacheItem lvi = new ListViewCacheItem(displayData, ActiveCaching);
            lvi.Checked = item.Selected;
            lvi.Tag = item;
            if (item.Locked)
            {
                lvi.ImageIndex = m_lockedImageIndex;
            }
            else
            {
                // Under AutoLoadImages the index is not set here. InitiateImageLoad only queues
                // items whose index is -1.
                if (m_imageSource == ListViewImageSource.FixedIndex)
                    lvi.ImageIndex = m_defaultImageIndex;
                else if (m_imageSource == ListViewImageSource.SystemIcons)
                    lvi.ImageIndex = -1;
            }
            
            // Inside an update, the item is only queued. It appears in Items and gets an Index
            // after EndUpdate.
            if(_inUpdate)
                _cachedItems.Add(lvi);
            else
                Items.Add(lvi);
        }

        /// <summary>
        /// Updates the item to reflect any meta data changes
        /// since creation
        /// </summary>
        /// <param name="item">item to updat</param>
        public void UpdateItem(ListViewCacheItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IListViewImagesItem imagesItem = item.Tag as IListViewImagesItem;
            // The label is rebuilt from the file name, which replaces any label set from a custom
            // list or a full path. Tag must hold an IListViewImagesItem.
            String displayData = Path.GetFileName(imagesItem.ImageFileName);
            if (imagesItem.Locked)
            {
                displayData = _lockedItemText;
                item.ImageIndex = m_lockedImageIndex;
                // A locked item is always shown unchecked.
                item.Checked = false;
            }
            else
            {
                if (m_imageSource == ListViewImageSource.FixedIndex)
                    item.ImageIndex = m_defaultImageIndex;
                else if (m_imageSource == ListViewImageSource.SystemIcons)
                    item.ImageIndex = -1;
                else
                {
                    // Resetting the index to -1 marks the item for the next InitiateImageLoad
                    // pass. The old image stays in LargeImageList.
                    item.ImageIndex = -1;
                }
            }

            item.Text = displayData;

        }

        /// <summary>
        /// Removes the item mathcing the given full path from the view
        /// </summary>
        /// <param name="fullPath">fullPath of item to remove</param>
        public void RemoveItem(String fullPath)
        {
            // Paths are compared with exact, case-sensitive string equality, and only the first
            // match is removed. Every item's Tag must be an IListViewImagesItem, or the cast
            // throws.
            for(int i = 0; i < Items.Count; i++)
            {
                ListViewCacheItem item = (ListViewCacheItem)Items[i];
                String path = ((IListViewImagesItem)item.Tag).ImageFileName;
                if (path == fullPath)
                {
                    Items.RemoveAt(i);
                    break;
                }
            }
        }
        #endregion

        #region Image Loading
        /// <summary>
        /// Only unlocked FileImage items whose index is still -1 are queued, each keyed by its
        /// current Index. An item that already has an image is skipped, so setting an index back to
        /// -1 is how an item is marked for reload.
        /// </summary>
        private void InitiateImageLoad()
        {
            List<ImageLoadItem> items = new List<ImageLoadItem>();
            foreach (ListViewCacheItem item in Items)
            {
                IListViewImagesItem imagesItem = (IListViewImagesItem)item.Tag;
                if (imagesItem.IconType == PreviewListViewItemIconType.FileImage && !imagesItem.Locked)
                {
                    if (item.ImageIndex == -1)
                    {
                        items.Add(new ImageLoadItem(item.Index, imagesItem.ImageFileName));
                    }
                }
            }

            m_imageLoader.LoadImages(items);
        }

        private void m_imageLoader_ImageLoaded(Object sender, ImageLoadedEventArgs e)
        {
            // Results that arrive after a cancel are discarded.
            if (m_imageLoader.CancelPending)
            {
                return;
            }

            // The loader may raise this on a worker thread, so the call is repeated on the UI
            // thread through Invoke before any list or image state is touched. Invoke blocks the
            // caller until the handler finishes.
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler<ImageLoadedEventArgs>(m_imageLoader_ImageLoaded), new Object[] { sender, e });
                return;
            }

            try
            {
                // The item is looked up by the index recorded when the load was queued, so items
                // must not be removed or reordered while a load is running.
                ListViewCacheItem loadedItem = (ListViewCacheItem)Items[e.Item.Index];
                if (e.Item.Image == null)
                {
                    // The invalid image is added to LargeImageList at most once between ClearAll
                    // calls. With no InvalidImage set, a failed load gets -1 and shows no image.
                    if (m_invalidImage != null && m_invalidImageIndex == -1)
                    {
                        m_invalidImageIndex = LargeImageList.Images.Add(m_invalidImage, Color.Transparent);
                    }
                    loadedItem.ImageIndex = m_invalidImageIndex;
                }
                else
                {
                    // Every loaded image takes a new slot in LargeImageList, and slots are only
                    // freed by ClearAll.
                    loadedItem.ImageIndex = LargeImageList.Images.Add(e.Item.Image, Color.Transparent);
                }

                // The control repaints the loaded item here only when it uses UserPaint.
                if (GetStyle(ControlStyles.UserPaint))
                {
                    Invalidate(this.GetItemRect(loadedItem.Index));
                }
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown. Through Invoke, it reaches the thread
                // that raised ImageLoaded.
                Tracer.TraceEvent(TraceEventType.Error, 0, ex.ToString());
                throw;
            }
        }
        #endregion

        #region Image Helpers
        /// <summary>
        /// Refreshes the image.
        /// </summary>
        /// <param name="item">The item.</param>
        public void RefreshImage(ListViewItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (GetStyle(ControlStyles.UserPaint))
            {
                Invalidate(this.GetItemRect(item.Index));
            }
        }

        /// <summary>
        /// Reloads the image.
        /// </summary>
        /// <param name="item">The item.</param>
        public void ReloadImage(ListViewCacheItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The index of -1 makes this item eligible again. LoadImages then rescans every item,
            // and does nothing when ImageSource is FixedIndex.
            item.ImageIndex = -1;
            LoadImages();
        }
        #endregion

        #region LoadImage Helpers

        private void LoadImages_Internal(String[] files, String[] customLabels, LabelStyle labelStyle)
        {
            LoadImages_Internal(files, customLabels, labelStyle, true);
        }


        private void LoadImages_Internal(String[] files, String[] customLabels, LabelStyle labelStyle, Boolean clearCurrentContents)
        {
            if (clearCurrentContents)
            {
                ClearAll();
            }

            if (files == null)
            {
                return;
            }
            // This check runs after the clear, so a failing call still leaves the view empty.
            // CustomList also needs customLabels to be at least as long as files.
            if (customLabels == null && labelStyle == LabelStyle.CustomList)
            {
                throw new ArgumentException(Resources.Error_ListViewImages_LoadImages_Internal_NullCustomLabel, "customLabels");
            }

            try
            {
                BeginUpdate();
                // With LabelStyle.None the label stays empty for every item.
                String label = "";

                for (int i = 0; i < files.Length; i++)
                {
                    switch (labelStyle)
                    {
                        case LabelStyle.FileName:
                            label = Path.GetFileNameWithoutExtension(files[i]);
                            break;
                        case LabelStyle.FileNameWithExtension:
                            label = Path.GetFileName(files[i]);
                            break;
                        case LabelStyle.FullPath:
                            label = files[i];
                            break;
                        case LabelStyle.CustomList:
                            label = customLabels[i];
                            break;
                        case LabelStyle.None:
                            break;
                    }

                    ListViewCacheItem item = new ListViewCacheItem(label, ActiveCaching);
                    if (m_imageSource == ListViewImageSource.FixedIndex)
                        item.ImageIndex = m_defaultImageIndex;

                    IListViewImagesItem eventItem = null;
                    //attach to event
                    if (OnItemFound != null)
                    {
                        ListViewImageFoundEventArgs args = new ListViewImageFoundEventArgs(files[i]);
                        OnItemFound.Invoke(this, args);
                        if (args.Handled && args.Item != null)
                        {
                            eventItem = args.Item;
                            if (eventItem == null)
                            {
                                eventItem = new ListViewImagesItem(files[i]);
                            }
                            //apply lvi attributes
                            item.Tag = eventItem;
                            item.Checked = args.Checked;
                        }
                    }
                    if (eventItem == null)
                    {
                        eventItem = new ListViewImagesItem(files[i]);
                        // Only auto-load mode marks a built item as FileImage, which is the type
                        // InitiateImageLoad queues. Items supplied by the handler keep the
                        // IconType they were given.
                        if (m_imageSource == ListViewImageSource.AutoLoadImages)
                        {
                            eventItem.IconType = PreviewListViewItemIconType.FileImage;
                        }
                    }
                    item.Tag = eventItem;
                    // Items.Add is used here instead of AddItem, so each item is added at once
                    // even inside the update, and the locked-label handling in AddItem does not
                    // apply.
                    Items.Add(item);
                }
            }
            finally
            {
                // EndUpdate runs even if a label lookup or a handler throws, so the control is
                // never left in update mode.
                EndUpdate();
            }

            //don't start loading until the actual event that the user wants to load has been executed.
            //let the page set up first.  This provides a better user experience, as it won't BLOCK navigation.
            if (ImageSource != ListViewImageSource.FixedIndex)
            {
                // Loading starts after EndUpdate, so every item already has its final Index.
                InitiateImageLoad();
            }
        }
        #endregion

        #region Item Location Calculations
        private void UpdateTopItem()
        {
            if(m_imageLoader.Loading)
                m_imageLoader.CurrentTop = m_curTopItem;
        }

        /// <summary>
        /// Recalculates the top item.
        /// </summary>
        public void RecalculateTopItem()
        {
            //ListView's TopItem property is used in Details mode.
            if (View == View.Details)
            {
                return;
            }

            // For views other than Details, this finds the first visible item in three passes. It
            // walks the first row to learn the row width, binary searches the rows, then steps
            // back row by row. For example, item tops of 0,0,0,0,100 break the first pass at index
            // 4, so each row holds 4 items.
            Rectangle controlBounds = ClientRectangle;
            Int32 itemCount = Items.Count;

            m_curTopItem = -1;
            Int32 previousTop = -1;

            // The first pass returns early if any item in the first row is visible. Otherwise it
            // stops at the first item of the second row, whose index equals the row width.
            while ((++m_curTopItem) < itemCount)
            {
                ListViewItem item = Items[m_curTopItem];
                if (controlBounds.IntersectsWith(item.Bounds))
                {
                    UpdateTopItem();
                    return;
                }
                if (previousTop == -1)
                {
                    previousTop = item.Bounds.Top;
                }
                else if (previousTop < item.Bounds.Top)
                {
                    break;
                }
            }

            // The loop ran past the last item without reaching a second row, so everything sits in
            // one row and none of it is visible. The top falls back to 0.
            if (m_curTopItem >= itemCount)
            {
                m_curTopItem = 0;
                return;
            }

            // Calculate the number of items in one row
            int itemsPerRow = m_curTopItem;

            // Calculate numbers of rows
            int nLeft = 0;
            // This is the last full row. For example, 10 items at 4 per row gives rows 0 to 1, and
            // the partial third row is never probed. The row width is at least 1, because the
            // first pass can only break after it has seen one item.
            int nRight = itemCount / itemsPerRow - 1;

            // Perform a binary search for the first visible item.
            int itemIndex = 0;
            int mid = 0;
            while (nLeft <= nRight)
            {
                // Pick the middle item as a probe.
                mid = (nLeft + nRight) / 2;

                // If we want a row with the item, we are done
                ListViewItem item = Items[mid * itemsPerRow];
                if (controlBounds.IntersectsWith(item.Bounds))
                    break;

                // A row whose bottom is above the view's top lies before the visible area, so the
                // search moves down. If no probed row intersects, mid keeps the last probe.
                if (item.Bounds.Bottom < controlBounds.Top)
                {
                    // The visible row lies further down
                    nLeft = mid + 1;
                }
                else
                {
                    // The visible row lies further up
                    nRight = mid - 1;
                }
            }


            // Convert row index to the first item index.
            mid *= itemsPerRow;

            // Return top item index
            m_curTopItem = mid;

            // Search some more in the linear method to ensure
            // we don't miss the item because of round-offs.
            while ((mid -= itemsPerRow) >= 0)
            {
                // The row found by the search may not be the topmost visible one. Stepping back
                // one row at a time while the row's first item still intersects leaves
                // m_curTopItem at the first item of the topmost visible row.
                ListViewItem item = Items[mid];

                // Fast-exit if the subitem is no longer visible
                if (!controlBounds.IntersectsWith(item.Bounds))
                    break;

                m_curTopItem = mid;
            }

            UpdateTopItem();
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="m">The Windows <see cref="T:System.Windows.Forms.Message"/> to process.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // The top item is only tracked while a load is running, so the loader can be told
            // where the user has scrolled. The message is always passed on to the base afterwards.
            if (ImagesLoading)
            {
                switch (m.Msg)
                {
                    case WM_HSCROLL:
                        RecalculateTopItem();
                        break;
                    case WM_VSCROLL:
                        {
                            // The low word of wParam holds the scroll request code.
                            int scrollCode = NativeMethods.Win32.Loword(m.WParam);
                            RecalculateTopItem();
                            // The whole control is repainted once, when the user stops scrolling.
                            if (scrollCode == SB_ENDSCROLL)
                                Invalidate();
                            break;
                        }
                    default:
                        break;
                }
            }

            base.WndProc(ref m);
        }


        /// <summary>
        /// Provides the ability to do something by initiating a drag n drop event.
        /// </summary>
        /// <param name="gfbevent">The Event Args.</param>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
        {
            base.OnGiveFeedback(gfbevent);
            // m_imageListDrag is set only during a drag that OnItemDrag started with DrawDragImage
            // on.
            if (m_imageListDrag != null && m_drawDragImage)
            {
                m_imageListDrag.DragDrop();
            }
        }

        /// <summary>
        /// Provides the ability to do something by initiating a drag n drop event.
        /// </summary>
        /// <param name="e">The Event Args.</param>
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            base.OnItemDrag(e);

            if (!m_doDragDrop)
            {
                return;
            }

            ListViewItem[] data;
            // With check boxes on, the checked items are dragged rather than the selection. The
            // grabbed item does not have to be one of them.
            if (CheckBoxes)
            {
                if (CheckedItems.Count == 0)
                {
                    return;
                }
                data = new ListViewItem[CheckedItems.Count];
                for (int i = 0; i < CheckedItems.Count; i++)
                {
                    data[i] = CheckedItems[i];
                }
            }
            else
            {
                if (SelectedItems.Count == 0)
                {
                    return;
                }
                data = new ListViewItem[SelectedItems.Count];
                for (int i = 0; i < SelectedItems.Count; i++)
                {
                    data[i] = SelectedItems[i];
                }
            }

            ListViewItem dragItem = (ListViewItem)e.Item;
            // The drag image is the first dragged item's image; a cached item keeps its index in
            // its own ImageIndex. p is the cursor's offset inside the grabbed item, so the image
            // stays under the pointer at the same spot.
            ListViewCacheItem cacheItem = data[0] as ListViewCacheItem;
            Int32 dragImageIndex = cacheItem != null ? cacheItem.ImageIndex : data[0].ImageIndex;
            if (m_drawDragImage && dragImageIndex >= 0)
            {
                Point p = PointToClient(Cursor.Position);
                p.X = p.X - dragItem.Bounds.Left;
                p.Y = p.Y - dragItem.Bounds.Top;

                m_imageListDrag = new ImageListDrag();
                m_imageListDrag.ImageList = LargeImageList;
                m_imageListDrag.StartDrag(dragImageIndex, p.X, p.Y);
            }
            
            // DoDragDrop blocks until the drop ends, so the drag image is completed and cleared
            // only afterwards.
            DoDragDrop(data, DragDropEffects.Move);

            if (m_imageListDrag != null)
            {
                m_imageListDrag.CompleteDrag();
                m_imageListDrag = null;
            }
        }

        /// <summary>
        /// Provides the ability to do something when DragOver event is fired.
        /// </summary>
        /// <param name="drgevent">The Event Args.</param>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            if (drgevent == null)
            {
                throw new ArgumentNullException("drgevent");
            }
            base.OnDragOver(drgevent);
            // The only payload accepted is a ListViewItem[] like the one OnItemDrag produces, and
            // only while it is over an existing item.
            if (!drgevent.Data.GetDataPresent(typeof(ListViewItem[])))
            {
                drgevent.Effect = DragDropEffects.None;
                return;
            }

            // Drag coordinates arrive in screen space.
            Point cp = this.PointToClient(new Point(drgevent.X, drgevent.Y));

            ListViewItem dragToItem = this.GetItemAt(cp.X, cp.Y);
            if (dragToItem == null)
            {
                drgevent.Effect = DragDropEffects.None;
                return;
            }

            drgevent.Effect = DragDropEffects.Move;
        }
        #endregion
    }
}
