/*
 * Loads small images for a list of files on a BackgroundWorker and reports each one through the
 * ImageLoaded event, raised on the worker's thread. Each pass starts at CurrentTop, which the
 * caller can move while loading runs. The scan then wraps around the list until every item counts
 * as loaded or the run is cancelled. A new LoadImages call during a run cancels that run, and the
 * completion handler starts the waiting list. Items keep their Loaded flag, so a later run over
 * the same list skips the finished ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Allemex.Drawing;
using Allemex.Utilities;

namespace Allemex.Controls
{
    /// <summary>
    /// Pairs a file with its position in the caller's list and the image produced for it. Loaded
    /// survives between runs.
    /// </summary>
    public class ImageLoadItem
    {
        private string _filename;
        private System.Drawing.Image _image;
        private int _index;
        private bool _loaded;

        public string Filename {
            get {
                return _filename;
            }
            set {
                _filename = value;
            }
        }

        public Image Image {
            get {
                return _image;
            }
            set {
                _image = value;
            }
        }

        public int Index {
            get {
                return _index;
            }
            set {
                _index = value;
            }
        }

        public bool Loaded {
            get {
                return _loaded;
            }
            set {
                _loaded = value;
            }
        }

        public ImageLoadItem(int index, string filename)
        {
            _index = index;
            _filename = filename;
        }
    }

    public class ImageLoader : IDisposable
    {

        private bool _disposed;
        /// <summary>
        /// Read by the worker thread on every loop pass. A new value restarts the scan from that
        /// index.
        /// </summary>
        private int _currentTop;
        public event EventHandler<ImageLoadedEventArgs> ImageLoaded;
        private bool _pendingLoad;
        private List<ImageLoadItem> _pendingList;

        public int CurrentTop {
            get {
                return _currentTop;
            }
            set {
                _currentTop = value;
            }
        }

        public bool Loading {
            get {
                return _worker.IsBusy;
            }
        }

        public bool CancelPending {
            get {
                return _worker.CancellationPending;
            }
        }

        private System.ComponentModel.BackgroundWorker _worker;

        public ImageLoader()
        {
            _worker = new System.ComponentModel.BackgroundWorker();
            //add methods
            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            _worker.WorkerSupportsCancellation = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed) {
                if (_worker != null) {
                    _worker.Dispose();
                }
                _disposed = true;

                if (disposing) {
                    // get rid of managed resources
                    GC.SuppressFinalize(this);
                }
            }
        }

        ~ImageLoader()
        {
            Dispose(false);
        }

        public void LoadImages(List<ImageLoadItem> list)
        {
            // A running worker cannot take a second list. The newest list is parked and the run is
            // cancelled, and the completion handler then starts it. Several calls during one run
            // keep only the last list.
            if (_worker.IsBusy) {
                _pendingLoad = true;
                _pendingList = list;
                _worker.CancelAsync();
                return;
            }

            // Each fresh run scans from the first item.
            _currentTop = 0;
            _worker.RunWorkerAsync(list);
        }

        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Here the worker has already finished, so LoadImages starts a new run with the parked
            // list instead of parking it again.
            if (_pendingLoad) {
                _pendingLoad = false;
                LoadImages(_pendingList);
                _pendingList = null;
            }
        }

        public void Cancel()
        {
            if (_worker.IsBusy && !_worker.CancellationPending) {
                _worker.CancelAsync();
            }
        }

        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            List<ImageLoadItem> list = e.Argument as List<ImageLoadItem>;

            // Counts the items seen as done. The loop below stops when it reaches the list length.
            int loadedCount = 0;
            int index = 0;
            int lastTop = -1;

            // Items loaded by an earlier run are done already.
            foreach (ImageLoadItem loadedItem in list) {
                if (loadedItem.Loaded) {
                    loadedCount++;
                }
            }

            // An empty list or one with every item already loaded ends the run at once.
            while (loadedCount < list.Count) {

                // When CurrentTop changes, for example from 0 to 40 on a 100-item list, the scan
                // jumps to item 40. It then runs to 99, wraps to 0 and goes on.
                if (lastTop != _currentTop) {
                    lastTop = _currentTop;
                    index = lastTop;
                }

                if (worker.CancellationPending) {
                    break;
                }

                ImageLoadItem item = list[index];
                if (!item.Loaded) {
                    if (LoadItemImage(item)) {
                        if (ImageLoaded != null) {
                            // Raised on the worker's thread, not the thread that called
                            // LoadImages.
                            ImageLoaded(this, new ImageLoadedEventArgs(item));
                        }

                        loadedCount++;
                    }
                }

                index++;
                // Wrapping lets items before the current top load after those from it onward.
                if (index >= list.Count) {
                    index = 0;
                }
            }
        }

        private static bool LoadItemImage(ImageLoadItem item)
        {
            string filename = item.Filename;
            // A missing file counts as done for this run but keeps Loaded false, so a later run
            // tries it again. The event still fires with no image.
            if (!File.Exists(filename)) {
                return true;
            }

            ThumbnailCreator tc;
            Image bm, n;

            if (General.IsXPOrAbove) {
                tc = new ThumbnailCreator();
                try {
                    bm = tc.ExtractThumbnail(filename);
                    // The extracted image is copied and the original is disposed, so the item owns
                    // an image separate from the extractor's.
                    item.Image = (Image)bm.Clone();
                    bm.Dispose();
                } catch (Exception ex) {
                    Helpers.Tracer.TraceEvent(TraceEventType.Error, 0, "Failed to get thumbnail: {0}{1}", System.Environment.NewLine, ex);
                }

                // consider this file done
                item.Loaded = true;
            }

            else {
                n = null;
                try {
                    // Read errors, invalid images and out-of-memory are traced. The item is then
                    // marked loaded with no image.
                    n = Image.FromFile(filename);
                } catch (IOException ex) {
                    Helpers.Tracer.TraceEvent(TraceEventType.Error, 0, ex.ToString());
                } catch (ExternalException ex) {
                    Helpers.Tracer.TraceEvent(TraceEventType.Error, 0, ex.ToString());
                } catch (System.OutOfMemoryException) {
                    Helpers.Tracer.TraceEvent(TraceEventType.Error, 0, "Image corrupt or system out of memory: {0}", filename);
                }

                // create a thumbnail from the image if valid?
                if (n != null) {
                    // our thumb list
                    item.Image = ExtendedGraphics.CreateAspectProperImage(n, new Size(32, 32));
                    // The 32 by 32 copy is kept and the full-size image is released.
                    n.Dispose();
                }
                // done here
                item.Loaded = true;
            }

            // The result is always true, so the caller counts every visited unloaded item as
            // loaded.
            return true;
        }
    }
}
