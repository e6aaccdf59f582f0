using System;
using System.Runtime.InteropServices;
using Allemex.NativeMethods;

namespace Allemex.Controls
{
    /// <summary>
    /// The shell's system image list of one icon size.
    /// </summary>
    public class SystemImageList
    {
        private IntPtr _handle;
        private SystemImageListSize _imageListSize;

        public SystemImageList(SystemImageListSize size)
        {
            _imageListSize = size;
            // The size values are the shell's SHIL_LARGE, SHIL_SMALL and SHIL_EXTRALARGE.
            Guid imageListId = Shell32.IID_IImageList;
            Marshal.ThrowExceptionForHR(Shell32.SHGetImageList((int)size, ref imageListId, out _handle));
        }

        public IntPtr Handle
        {
            get { return _handle; }
        }

        public SystemImageListSize ImageListSize
        {
            get { return _imageListSize; }
        }
    }
}
