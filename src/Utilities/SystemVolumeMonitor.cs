using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Allemex.NativeMethods;

namespace Allemex.Utilities
{
    /// <summary>
    /// Use this class to notify you when desired actions occur with our system volumes
    /// </summary>
    /// <remarks>
    /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/shell/reference/functions/shchangenotifyregister.asp
    /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/shell/reference/functions/shchangenotifyderegister.asp
    /// http://www.codeproject.com/useritems/Shell_Notifications.asp
    /// </remarks>
    public class SystemVolumeMonitor : NativeWindow, IDisposable {
        // shell change notification message (WM_USER + 1)
        private const int ShellNotifyMessage = (int)Win32.WM.WM_SHNOTIFY;

        /// <summary>
        /// True once notification is wanted. It can be true while m_notifyID is still 0, until the
        /// parent's handle exists.
        /// </summary>
        bool m_started;
        bool m_disposed;
        uint m_notifyID;
        Control m_parent; // our parent, watch for destruction

        public event EventHandler<SystemVolumeDeviceActionEventArgs> DriveAction;

        
        /// Provide the expected Control that we get initialized with
        public SystemVolumeMonitor(Control parent) {
            // Reading parent.Handle creates the parent's window if it does not exist yet.
            if (parent == null) {
                throw new ArgumentNullException("parent");
            }

            m_parent = parent;
            if (m_parent.Handle != IntPtr.Zero) {
                AssignHandle(m_parent.Handle);
            }

            // Following the parent's handle lets the monitor move to a re-created window.
            m_parent.HandleCreated += new EventHandler(parent_HandleCreated);
            m_parent.HandleDestroyed += new EventHandler(parent_HandleDestroyed);
        }


        ~SystemVolumeMonitor() {
            // Destructors are needed for when the class finalizes
            Dispose(false);
        }


        /// Dispose our handles
        public void Dispose() {
            Dispose(true);
        }


        /// Class cleanup
        /// <param name="disposing">true to clean up managed resources in addition to unmanaged ones, false to clean up only unmanaged ones</param>
        protected virtual void Dispose(bool disposing) {
            // Deregistration runs on both the Dispose and the finalizer path.
            if (!m_disposed) {
                //--- cleanup
                UnregisterChangeNotify();
                m_disposed = true;
                //--- Take this object off of the finalization queue and prevent finalization code 
                //--- for this object from executing a second time.
                if (disposing) {
                    GC.SuppressFinalize(this);
                }
                if (m_parent != null) {
                    m_parent.HandleCreated -= new EventHandler(parent_HandleCreated);
                    m_parent.HandleDestroyed -= new EventHandler(parent_HandleDestroyed);
                }
            }
        }



        /// Manual call to start watching the shell for messages
        public void Start() {
            // With no handle yet, Start only records the request; parent_HandleCreated registers
            // later.
            if (m_started) {
                return;
            }

            // be sure our handle exists
            if (Handle == IntPtr.Zero) {
                // All done. When m_parent's HandleCreated event is raised, 
                // BeginNotification will be called.
                m_started = true;
            } else {
                BeginNotification();
            }
        }


        /// Manual call to cease watching the shell for renames or deletes
        public void Stop() {
            // m_started is cleared unless deregistration fails, also when nothing was registered
            // yet because the handle does not exist.
            UnregisterChangeNotify();
            if (m_notifyID == 0) {
                m_started = false;
            }
        }


        // override window message handler
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m) {
            switch (m.Msg) {
                // Must equal the message passed to SHChangeNotifyRegister as Win32.WM.WM_SHNOTIFY,
                // or notifications never reach this case.
                case ShellNotifyMessage:
                    //--- Shell change notification message
                    HandleChangeNotify(m);
                    break;
            }
            // pass along all messages to the base implementation
            base.WndProc(ref m);
        }


        // register for notify - only call if handle exists
        // helper method
        ulong RegisterChangeNotify(IntPtr hWnd) {

            // Already registered?
            if (m_notifyID != 0) {
                // Returns 0 both here and when registration fails, so callers cannot tell the two
                // apart.
                return 0;
            }

            // Specify which events we need to know about
            Shell32.SHChangeNotifyEntry gi = new Shell32.SHChangeNotifyEntry();

            // SHChangeNotifyRegister returns 0 on failure. m_notifyID then stays 0, and
            // BeginNotification can try again.
            m_notifyID = Shell32.SHChangeNotifyRegister(
                hWnd,
                Shell32.SHCNRF.SHCNRF_ShellLevel,      // Shell messages
                Shell32.SHCNE.SHCNE_DRIVEADD | Shell32.SHCNE.SHCNE_DRIVEREMOVED | Shell32.SHCNE.SHCNE_MEDIAINSERTED | Shell32.SHCNE.SHCNE_MEDIAREMOVED,
                Win32.WM.WM_SHNOTIFY,                  // Messages to be sent
                1,                                     // 1 gi structure
                ref gi);                               // PathNotifyStruct
            return m_notifyID;
        }


        /// Stop watching the shell for messages (only call if not overriding Dispose)
        bool UnregisterChangeNotify() {
            // not registered?
            if (m_notifyID == 0) {
                return false;
            }

            // On failure the id is kept, so a later call can retry.
            if (!Shell32.SHChangeNotifyDeregister(m_notifyID)) {
                return false;
            }

            m_notifyID = 0;
            return true;
        }


        // handle shell notifications here
        void HandleChangeNotify(Message m) {
            // This is the important one: find out what changed
            Shell32.SHCNE lEvent = (Shell32.SHCNE)m.LParam.ToInt32();

            // LParam holds the event code and WParam points to the item PIDLs; only dwItem1 is
            // used.
            switch (lEvent) {
                case Shell32.SHCNE.SHCNE_DRIVEREMOVED:
                case Shell32.SHCNE.SHCNE_DRIVEADD:
                case Shell32.SHCNE.SHCNE_MEDIAINSERTED:
                case Shell32.SHCNE.SHCNE_MEDIAREMOVED:
                    //--- Retrieve the PathNotifyStruct data
                    Shell32.SHNOTIFYSTRUCT shNotify = (Shell32.SHNOTIFYSTRUCT)Marshal.PtrToStructure(m.WParam, typeof(Shell32.SHNOTIFYSTRUCT));
                    string sPath = GetPathFromPidl(shNotify.dwItem1);
                    // Removals of a drive or of media both report Inserted as false.
                    bool bAdded = false;

                    switch (lEvent) {
                        case Shell32.SHCNE.SHCNE_MEDIAINSERTED:
                        case Shell32.SHCNE.SHCNE_DRIVEADD:
                            bAdded = true;
                            break;
                    }

                    if (DriveAction != null) {
                        // DriveLetter receives whatever path SHGetPathFromIDList produced, and is
                        // empty if it could not resolve the PIDL.
                        DriveAction(this, new SystemVolumeDeviceActionEventArgs(sPath, bAdded));
                    }

                    break;
            }
        }


        // get shell to parse pidl - public so can use outside class
        public static string GetPathFromPidl(IntPtr pidl) {
            // 260 is MAX_PATH, the buffer size SHGetPathFromIDList expects.
            StringBuilder stringBuilder = new StringBuilder(260);

            // parse the pidl for the path
            Shell32.SHGetPathFromIDList(pidl, stringBuilder);
            return stringBuilder.ToString();
        }


        void BeginNotification() {
            if (m_notifyID != 0) {
                return;
            }
            RegisterChangeNotify(Handle);
            m_started = true;
        }


        void parent_HandleCreated(object sender, EventArgs e) {
            // The parent may re-create its window, and the new handle must be reassigned before
            // registering against it.
            AssignHandle(((Control)sender).Handle);

            // if started, reregister
            if (m_started && m_notifyID == 0) {
                BeginNotification();
            }
        }


        void parent_HandleDestroyed(object sender, EventArgs e) {
            // Deregister while the window still exists. m_started is kept, so parent_HandleCreated
            // registers again against the re-created window.
            UnregisterChangeNotify();
            ReleaseHandle();
        }
    }

    // helper class to indicate what happened on our volume
    public class SystemVolumeDeviceActionEventArgs : EventArgs {
        string m_driveLetter = string.Empty;
        bool m_inserted = false;


        public bool Inserted {
            get {
                return m_inserted;
            }
        }


        public string DriveLetter {
            get {
                return m_driveLetter;
            }
        }

        /// <summary>
        /// Immutable once built; both values are fixed at construction.
        /// </summary>
        public SystemVolumeDeviceActionEventArgs(string driveLetter, bool inserted) {
            m_driveLetter = driveLetter;
            m_inserted = inserted;
        }
    }
}
