/*
 * Declares the folder-browse callback delegate: a window handle, a message code and two pointer
 * arguments, returning an int.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Allemex.Utilities;

namespace Allemex.NativeMethods {
    public delegate int BrowseCallBackProc(IntPtr hWnd, int msg, IntPtr lParam, IntPtr wParam);
}
