using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Allemex.Controls
{
    /// <summary>
    /// Shows an image of an ImageList under the cursor while items are dragged, through the
    /// common controls' drag image.
    /// </summary>
    public class ImageListDrag
    {
        private ImageList _imageList;

        [DllImport("comctl32.dll")]
        private static extern bool ImageList_BeginDrag(IntPtr himlTrack, int iTrack, int dxHotspot, int dyHotspot);

        [DllImport("comctl32.dll")]
        private static extern bool ImageList_DragEnter(IntPtr hwndLock, int x, int y);

        [DllImport("comctl32.dll")]
        private static extern bool ImageList_DragMove(int x, int y);

        [DllImport("comctl32.dll")]
        private static extern bool ImageList_DragLeave(IntPtr hwndLock);

        [DllImport("comctl32.dll")]
        private static extern void ImageList_EndDrag();

        public ImageList ImageList
        {
            get { return _imageList; }
            set { _imageList = value; }
        }

        /// <summary>
        /// Begins showing the image at imageIndex, with the point (x, y) of the image at the
        /// cursor.
        /// </summary>
        public void StartDrag(int imageIndex, int x, int y)
        {
            ImageList_BeginDrag(_imageList.Handle, imageIndex, x, y);
            Point cursor = Cursor.Position;
            ImageList_DragEnter(IntPtr.Zero, cursor.X, cursor.Y);
        }

        /// <summary>
        /// Moves the image to the cursor.
        /// </summary>
        public void DragDrop()
        {
            Point cursor = Cursor.Position;
            ImageList_DragMove(cursor.X, cursor.Y);
        }

        /// <summary>
        /// Hides the image and ends the drag.
        /// </summary>
        public void CompleteDrag()
        {
            ImageList_DragLeave(IntPtr.Zero);
            ImageList_EndDrag();
        }
    }
}
