using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Allemex.NativeMethods;
using Allemex.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Allemex.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void NumericComparerSortsNaturally()
        {
            List<string> names = new List<string> { "file10", "File2", "file1", null, "file02a" };
            names.Sort(new NumericComparer());
            Assert.Equal(new[] { null, "file1", "File2", "file02a", "file10" }, names);
        }

        [Fact]
        public void BinaryFromHexStringRefusesOddLengthWithResourceMessage()
        {
            ArgumentException error = Assert.Throws<ArgumentException>(() => Conversion.BinaryFromHexString("ABC"));
            Assert.Equal("data", error.ParamName);
            Assert.StartsWith("A hexadecimal string must have an even number of characters.", error.Message);
            Assert.Throws<ArgumentException>(() => Conversion.BinaryFromHexString("0A 1", ' '));
        }

        [Fact]
        public void IsChildDirectoryOfIgnoresCase()
        {
            Assert.True(DriveInformation.IsChildDirectoryOf("/Data/Photos/2020", "/data/photos"));
            Assert.False(DriveInformation.IsChildDirectoryOf("/data", "/data/photos"));
            Assert.False(DriveInformation.IsChildDirectoryOf("/other/photos", "/data/photos"));
        }

        [Fact]
        public void IsDeviceReadyProbesTheFolder()
        {
            string folder = TestSupport.NewFolder();
            Assert.True(DriveInformation.IsDeviceReady(folder));
            Assert.False(DriveInformation.IsDeviceReady(Path.Combine(folder, "missing")));
        }

        [Fact]
        public void ShowFilePropertiesTracesAWarningForAMissingFile()
        {
            RecordingTraceListener.Lines.Clear();
            DriveInformation.ShowFileProperties(IntPtr.Zero, Path.Combine(TestSupport.NewFolder(), "missing.txt"));
            Assert.Contains(RecordingTraceListener.Lines, line => line.Contains("ShellExecuteEx error returned (2)"));
        }

        [Fact]
        public void SystemVolumeMonitorRaisesDriveActionForAShellNotice()
        {
            using (Form form = new Form())
            using (SystemVolumeMonitor monitor = new SystemVolumeMonitor(form))
            {
                SystemVolumeDeviceActionEventArgs seen = null;
                monitor.DriveAction += (sender, e) => seen = e;
                monitor.Start();

                IntPtr path = Marshal.StringToHGlobalAnsi("/media/usb");
                Shell32.SHNOTIFYSTRUCT notice = new Shell32.SHNOTIFYSTRUCT();
                notice.dwItem1 = path;
                IntPtr wParam = Marshal.AllocHGlobal(Marshal.SizeOf(notice));
                try
                {
                    Marshal.StructureToPtr(notice, wParam, false);
                    TestSupport.Send(form, (int)Win32.WM.WM_SHNOTIFY, wParam, new IntPtr((int)Shell32.SHCNE.SHCNE_DRIVEADD));
                }
                finally
                {
                    Marshal.FreeHGlobal(wParam);
                    Marshal.FreeHGlobal(path);
                }

                Assert.NotNull(seen);
                Assert.Equal("/media/usb", seen.DriveLetter);
                Assert.True(seen.Inserted);
            }
        }
    }
}
