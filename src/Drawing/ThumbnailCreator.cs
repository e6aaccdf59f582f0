using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Allemex.NativeMethods;

namespace Allemex.Drawing
{
    /// <summary>
    /// Asks the Windows shell (XP and later) for a file's thumbnail through IShellFolder and
    /// IExtractImage.
    /// </summary>
    public class ThumbnailCreator
    {
        private static readonly Size ThumbnailSize = new Size(32, 32);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The shell's thumbnail of the file. Throws when the shell has none for it.
        /// </summary>
        public Image ExtractThumbnail(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // The path is split into folder and file name, which are parsed separately below. A
            // relative path would give a folder name the desktop cannot parse.
            string fullPath = Path.GetFullPath(path);
            Shell32.IShellFolder desktop;
            Marshal.ThrowExceptionForHR(Shell32.SHGetDesktopFolder(out desktop));

            IntPtr folderPidl = IntPtr.Zero;
            IntPtr filePidl = IntPtr.Zero;
            object folderObject = null;
            object extractObject = null;
            try
            {
                uint eaten;
                uint attributes = 0;
                // The desktop parses only the folder. The file name is parsed by that folder, so
                // the file's id is relative to it, as GetUIObjectOf needs.
                desktop.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, Path.GetDirectoryName(fullPath), out eaten, out folderPidl, ref attributes);

                Guid shellFolderId = typeof(Shell32.IShellFolder).GUID;
                desktop.BindToObject(folderPidl, IntPtr.Zero, ref shellFolderId, out folderObject);
                Shell32.IShellFolder folder = (Shell32.IShellFolder)folderObject;

                folder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, Path.GetFileName(fullPath), out eaten, out filePidl, ref attributes);

                Guid extractImageId = typeof(Shell32.IExtractImage).GUID;
                folder.GetUIObjectOf(IntPtr.Zero, 1, new IntPtr[] { filePidl }, ref extractImageId, IntPtr.Zero, out extractObject);
                Shell32.IExtractImage extractImage = (Shell32.IExtractImage)extractObject;

                StringBuilder location = new StringBuilder(260);
                int priority = 0;
                Shell32.SIZE size = new Shell32.SIZE();
                size.cx = ThumbnailSize.Width;
                size.cy = ThumbnailSize.Height;
                // These flags ask for a thumbnail that keeps its proportions within 32 by 32.
                int flags = (int)(EIEIFLAG.IEIFLAG_ASPECT | EIEIFLAG.IEIFLAG_ORIGSIZE);
                // The 32 is the colour depth in bits. IEIFLAG_ASYNC is not asked for, so any
                // failing result here is an error and throws.
                Marshal.ThrowExceptionForHR(extractImage.GetLocation(location, location.Capacity, ref priority, ref size, 32, ref flags));

                IntPtr bitmap;
                extractImage.Extract(out bitmap);
                try
                {
                    // FromHbitmap copies the bitmap, so the handle is deleted in every case,
                    // whether or not the copy succeeds.
                    return Image.FromHbitmap(bitmap);
                }
                finally
                {
                    DeleteObject(bitmap);
                }
            }
            finally
            {
                // The zero and null checks cover an exception thrown before these were set. The
                // desktop is always obtained, so it is released unconditionally.
                if (filePidl != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(filePidl);
                }
                if (folderPidl != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(folderPidl);
                }
                if (extractObject != null)
                {
                    Marshal.ReleaseComObject(extractObject);
                }
                if (folderObject != null)
                {
                    Marshal.ReleaseComObject(folderObject);
                }
                Marshal.ReleaseComObject(desktop);
            }
        }
    }
}
