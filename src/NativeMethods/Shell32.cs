using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Allemex.NativeMethods
{
    /// <summary>
    /// shell32 calls: shell execute, change notices, item id lists, the system image list and
    /// the shell's thumbnail extraction.
    /// </summary>
    public static class Shell32
    {
        /// <summary>
        /// Set cbSize to Marshal.SizeOf of this struct before calling. Fields follow the native
        /// layout, so none may be reordered. CharSet.Auto matches ShellExecuteEx, so strings and
        /// function agree in width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SHChangeNotifyEntry
        {
            public IntPtr pIdl;
            /// <summary>
            /// A bool marshals as a 4-byte BOOL, the size of the native field.
            /// </summary>
            public bool Recursively;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SHNOTIFYSTRUCT
        {
            public IntPtr dwItem1;
            public IntPtr dwItem2;
        }

        public enum SHCNRF
        {
            SHCNRF_ShellLevel = 0x2
        }

        /// <summary>
        /// The values combine: SHCNE_MEDIAINSERTED | SHCNE_MEDIAREMOVED is 0x60.
        /// </summary>
        [Flags]
        public enum SHCNE
        {
            SHCNE_MEDIAINSERTED = 0x20,
            SHCNE_MEDIAREMOVED = 0x40,
            SHCNE_DRIVEREMOVED = 0x80,
            SHCNE_DRIVEADD = 0x100
        }

        /// <summary>
        /// With SetLastError, a false result's reason can be read through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        /// <summary>
        /// This returns the registration id to pass to SHChangeNotifyDeregister; 0 means
        /// registration failed.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern uint SHChangeNotifyRegister(IntPtr hwnd, SHCNRF fSources, SHCNE fEvents, Win32.WM wMsg, int cEntries, ref SHChangeNotifyEntry pfsne);

        [DllImport("shell32.dll")]
        public static extern bool SHChangeNotifyDeregister(uint ulID);

        /// <summary>
        /// The function writes without a length, so pszPath needs a capacity of at least 260
        /// characters.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

        /// <summary>
        /// IID_IImageList, asked of SHGetImageList.
        /// </summary>
        public static readonly Guid IID_IImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");

        /// <summary>
        /// iImageList is SHIL_LARGE (0), SHIL_SMALL (1) or SHIL_EXTRALARGE (2). The returned list
        /// pointer serves as an HIMAGELIST.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetImageList(int iImageList, ref Guid riid, out IntPtr ppv);

        /// <summary>
        /// The HRESULT is returned rather than thrown; callers hand it to
        /// Marshal.ThrowExceptionForHR.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder(out IShellFolder ppshf);

        /// <summary>
        /// The methods are declared in vtable order. Inserting or reordering one shifts every call
        /// after it onto the wrong slot.
        /// </summary>
        [ComImport]
        [Guid("000214E6-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellFolder
        {
            /// <summary>
            /// Without PreserveSig, a failing HRESULT from these methods becomes an exception.
            /// </summary>
            void ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, out uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);
            void EnumObjects(IntPtr hwnd, int grfFlags, out IntPtr ppenumIDList);
            void BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);
            void BindToStorage(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);
            /// <summary>
            /// PreserveSig is kept because the comparison result is carried in the returned code
            /// itself.
            /// </summary>
            [PreserveSig]
            int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);
            void CreateViewObject(IntPtr hwndOwner, ref Guid riid, out IntPtr ppv);
            void GetAttributesOf(uint cidl, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, ref uint rgfInOut);
            void GetUIObjectOf(IntPtr hwndOwner, uint cidl, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, ref Guid riid, IntPtr rgfReserved, [MarshalAs(UnmanagedType.Interface)] out object ppv);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SIZE
        {
            public int cx;
            public int cy;
        }

        /// <summary>
        /// The two methods are declared in vtable order, which must not change.
        /// </summary>
        [ComImport]
        [Guid("BB2E617C-0920-11D1-9A0B-00C04FC2D6C1")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IExtractImage
        {
            /// <summary>
            /// May return E_PENDING when IEIFLAG_ASYNC is asked for; otherwise S_OK.
            /// </summary>
            [PreserveSig]
            int GetLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszPathBuffer, int cch, ref int pdwPriority, ref SIZE prgSize, int dwRecClrDepth, ref int pdwFlags);
            /// <summary>
            /// The returned HBITMAP belongs to the caller, who must free it with DeleteObject.
            /// </summary>
            void Extract(out IntPtr phBmpThumbnail);
        }
    }
}
