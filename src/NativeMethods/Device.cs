/*
 * Declares managed mirrors of the Windows device-change broadcast structures and their constants,
 * for reading the data that comes with a WM_DEVICECHANGE notification. Sequential layout keeps the
 * fields in native order. A received pointer can therefore be read as BroadcastHeader, checked by
 * Type, and then read as Volume when Type is DBT_DEVTYP_VOLUME.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Security.Permissions;



namespace Allemex.NativeMethods
{
    public class Device
    {
        #region Structs
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]        
        public struct BroadcastHeader 
        {			
            /// <summary>
            /// Byte size of the whole structure, as filled in by the sender.
            /// </summary>
            public int Size;
            public DeviceType Type;
            int Reserved;
        }

        /// <summary>
        /// Starts with the same three fields as BroadcastHeader, so the header can be read first
        /// and the volume fields after.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)] 
        public struct Volume
        {
            public int Size;
            public DeviceType Type;
            int Reserved;
            /// <summary>
            /// Bit n set means the nth drive letter counting from A, so 0x4 is drive C.
            /// </summary>
            public int Mask;
            /// <summary>
            /// Holds VolumeFlags bits: Media for a media change, Net for a network volume.
            /// </summary>
            public int Flags;
        }
        #endregion

        #region Enums

        /// <summary>
        /// Event codes carried in the wParam of WM_DEVICECHANGE.
        /// </summary>
        public enum DeviceEvent : int
        {
            DBT_CONFIGCHANGECANCELED = 0x0019,
            DBT_CONFIGCHANGED = 0x0018,
            DBT_DEVICEARRIVAL = 0x8000,
            DBT_DEVICEQUERYREMOVE = 0x8001,
            DBT_DEVICEQUERYREMOVEFAILED = 0x8002,
            DBT_DEVICEREMOVEPENDING = 0x8003,
            DBT_DEVICEREMOVECOMPLETE = 0x8004,
            DBT_DEVICETYPESPECIFIC = 0x8005,
            DBT_CUSTOMEVENT = 0x8006,
            DBT_DEVNODES_CHANGED = 0x0007,
            DBT_QUERYCHANGECONFIG = 0x0017,
            DBT_USERDEFINED = 0xFFFF,
        }

        public enum DeviceType : int
        {
            DBT_DEVTYP_OEM = 0,
            DBT_DEVTYP_DEVNODE = 1,
            DBT_DEVTYP_VOLUME = 2,
            DBT_DEVTYP_PORT = 3,
            DBT_DEVTYP_NET = 4,
            DBT_DEVTYP_DEVICEINTERFACE = 5,
            DBT_DEVTYP_HANDLE = 6,
        }

        public enum VolumeFlags : int
        {
            Media = 0x0001,
            Net = 0x0002,
        }
        #endregion
    }
}
