/*
 * Exercises the Allemex utility classes through xUnit facts. These cover natural sorting, hex
 * conversion, path and drive helpers, the volume monitor's window-message handling, settings,
 * registry access, RSA signing, event invocation, XML serialization and a timestamping trace
 * listener. Tests share process-wide state: the static RecordingTraceListener lines, Trace
 * listeners and indent, thread cultures, App.config settings and the current user's registry. For
 * that reason the assembly attribute turns off parallel test runs, and the tests that change a
 * culture, Trace state or the registry put it back in finally blocks. Non-public members such as
 * the Settings type and the monitor's notify id are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Allemex.Diagnostics;
using Microsoft.Win32;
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
            // The expected order needs null first and letters compared without case, so "file1"
            // precedes "File2". Digit runs must compare by value: "file02a" (2) sorts after
            // "File2", and "file10" (10) comes last even though the character '1' sorts before
            // '2'.
            List<string> names = new List<string> { "file10", "File2", "file1", null, "file02a" };
            names.Sort(new NumericComparer());
            Assert.Equal(new[] { null, "file1", "File2", "file02a", "file10" }, names);
        }

        [Fact]
        public void BinaryFromHexStringRefusesOddLengthWithResourceMessage()
        {
            // Three characters cannot form whole bytes. The message is checked with StartsWith
            // because ArgumentException appends the parameter name to its message.
            ArgumentException error = Assert.Throws<ArgumentException>(() => Conversion.BinaryFromHexString("ABC"));
            Assert.Equal("data", error.ParamName);
            Assert.StartsWith("A hexadecimal string must have an even number of characters.", error.Message);
            // With ' ' as the pad, "0A 1" still leaves a lone final digit and must be refused too.
            Assert.Throws<ArgumentException>(() => Conversion.BinaryFromHexString("0A 1", ' '));
        }

        [Fact]
        public void IsChildDirectoryOfIgnoresCase()
        {
            // Parent and child differ only in case here, so the match must ignore case.
            Assert.True(DriveInformation.IsChildDirectoryOf("/Data/Photos/2020", "/data/photos"));
            Assert.False(DriveInformation.IsChildDirectoryOf("/data", "/data/photos"));
            // A path is not its own child, and a parent is not a child of its descendant.
            Assert.False(DriveInformation.IsChildDirectoryOf("/data/photos", "/data/photos"));
            Assert.False(DriveInformation.IsChildDirectoryOf("/other/photos", "/data/photos"));
            // "/data/photos2" shares the parent's text but not a directory boundary, so it must
            // not count as a child.
            Assert.False(DriveInformation.IsChildDirectoryOf("/data/photos2", "/data/photos"));
            // A trailing separator on the parent must not stop the match.
            Assert.True(DriveInformation.IsChildDirectoryOf("/data/photos/2020", "/data/photos/"));
        }

        [Fact]
        public void IsDeviceReadyProbesTheFolder()
        {
            string folder = TestSupport.NewFolder();
            // An existing folder reads as ready, and a path beneath it that was never created
            // reads as not ready.
            Assert.True(DriveInformation.IsDeviceReady(folder));
            Assert.False(DriveInformation.IsDeviceReady(Path.Combine(folder, "missing")));
        }

        [Fact]
        public void ShowFilePropertiesTracesAWarningForAMissingFile()
        {
            // Lines is static and filled by every traced call, so it is cleared first and the
            // assertion only sees this call's output; 2 is the Win32 file-not-found code.
            RecordingTraceListener.Lines.Clear();
            DriveInformation.ShowFileProperties(IntPtr.Zero, Path.Combine(TestSupport.NewFolder(), "missing.txt"));
            Assert.Contains(RecordingTraceListener.Lines, line => line.Contains("ShellExecuteEx error returned (2)"));
        }

        [Fact]
        public void SystemVolumeMonitorRaisesDriveActionForAShellNotice()
        {
            // The monitor listens through the form's window, so Start must run before the notice
            // is sent.
            using (Form form = new Form())
            using (SystemVolumeMonitor monitor = new SystemVolumeMonitor(form))
            {
                SystemVolumeDeviceActionEventArgs seen = null;
                monitor.DriveAction += (sender, e) => seen = e;
                monitor.Start();

                // The notice mimics a shell change message: wParam points to a SHNOTIFYSTRUCT
                // whose dwItem1 holds an ANSI path, and lParam carries the SHCNE_DRIVEADD event
                // code.
                IntPtr path = Marshal.StringToHGlobalAnsi("/media/usb");
                Shell32.SHNOTIFYSTRUCT notice = new Shell32.SHNOTIFYSTRUCT();
                notice.dwItem1 = path;
                IntPtr wParam = Marshal.AllocHGlobal(Marshal.SizeOf(notice));
                try
                {
                    Marshal.StructureToPtr(notice, wParam, false);
                    // Send is synchronous, so the handler has run before it returns, and both
                    // blocks can be freed right after in the finally block.
                    TestSupport.Send(form, (int)Win32.WM.WM_SHNOTIFY, wParam, new IntPtr((int)Shell32.SHCNE.SHCNE_DRIVEADD));
                }
                finally
                {
                    Marshal.FreeHGlobal(wParam);
                    Marshal.FreeHGlobal(path);
                }

                Assert.NotNull(seen);
                // DriveLetter carries the whole path from dwItem1, and a drive-add event sets
                // Inserted.
                Assert.Equal("/media/usb", seen.DriveLetter);
                Assert.True(seen.Inserted);
            }
        }

        /// <summary>
        /// Exposes the protected handle methods so the test can force the form's window to be
        /// destroyed or rebuilt.
        /// </summary>
        private class ParentForm : Form
        {
            public void Recreate() { RecreateHandle(); }
            public void Destroy() { DestroyHandle(); }
        }

        [Fact]
        public void SystemVolumeMonitorRegistersWhileStartedAndNotAfterStopOrDispose()
        {
            // A non-zero m_notifyID means the monitor holds a shell notification registration.
            FieldInfo notifyId = typeof(SystemVolumeMonitor).GetField("m_notifyID", BindingFlags.NonPublic | BindingFlags.Instance);
            using (ParentForm form = new ParentForm())
            {
                SystemVolumeMonitor monitor = new SystemVolumeMonitor(form);
                monitor.Start();
                // Recreating the handle after Start must leave a registration in place on the new
                // window.
                form.Recreate();
                Assert.NotEqual(0u, (uint)notifyId.GetValue(monitor));

                form.Destroy();
                monitor.Start();
                monitor.Stop();
                // Reading Handle creates a fresh window, and the id must still be 0, so Stop's
                // clearing holds even when a handle comes back.
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                Assert.Equal(0u, (uint)notifyId.GetValue(monitor));

                // After Dispose, rebuilding the handle must not register again.
                monitor.Start();
                monitor.Dispose();
                form.Recreate();
                Assert.Equal(0u, (uint)notifyId.GetValue(monitor));
            }
        }

        [Fact]
        public void SettingsValueSetUnderAKeyIsReadBack()
        {
            // Settings is looked up by name and its static methods are called through reflection.
            Type settings = typeof(DriveInformation).Assembly.GetType("Allemex.Settings");
            MethodInfo setValue = settings.GetMethod("SetValue");
            MethodInfo getValue = settings.GetMethod("GetValue");
            setValue.Invoke(null, new object[] { "LastFolder", "/data" });
            // A second SetValue under the same key replaces the first value.
            setValue.Invoke(null, new object[] { "LastFolder", "/data/photos" });
            Assert.Equal("/data/photos", getValue.Invoke(null, new object[] { "LastFolder" }));
            Assert.Null(getValue.Invoke(null, new object[] { "Missing" }));
        }
    
        [Fact]
        public void ApplicationSettingsReadTheConfigFile()
        {
            // These facts depend on App.config appSettings keys; HashColor holds a colour, so the
            // expected true there is just the default passed in.
            Assert.True(ApplicationSettings.GetAppSettingAsBoolean("Flag", false));
            Assert.True(ApplicationSettings.GetAppSettingAsBoolean("HashColor", true));
            Assert.Equal(7, ApplicationSettings.GetAppSettingAsInteger("Missing", 7));
            Assert.Equal("#FFF", ApplicationSettings.GetAppSettingValue("ShortColor", "x"));
            // An empty value comes back as "", not the default; only a key that is absent yields
            // the default.
            Assert.Equal("", ApplicationSettings.GetAppSettingValue("Empty", "x"));
            Assert.Equal("x", ApplicationSettings.GetAppSettingValue("Missing", "x"));
        }

        [Fact]
        public void GetAppSettingAsColorTakesSixHexDigitsWithOrWithoutHash()
        {
            // HashColor and PlainColor differ by a leading '#', and both must parse to an opaque
            // RGB colour.
            Assert.Equal(Color.FromArgb(255, 128, 0), ApplicationSettings.GetAppSettingAsColor("HashColor", Color.Black));
            Assert.Equal(Color.FromArgb(0, 255, 127), ApplicationSettings.GetAppSettingAsColor("PlainColor", Color.Black));
            // A three-digit value or a non-hex value falls back to the given default.
            Assert.Equal(Color.Black, ApplicationSettings.GetAppSettingAsColor("ShortColor", Color.Black));
            Assert.Equal(Color.Black, ApplicationSettings.GetAppSettingAsColor("Flag", Color.Black));
        }

        [Fact]
        public void GetAppSettingAsArrayKeepsEmptyEntriesAndDropsLineBreaks()
        {
            // An empty entry between commas is kept, so the list yields four items.
            Assert.Equal(new[] { "a", "b", "", "c" }, ApplicationSettings.GetAppSettingAsArray("List", ','));
            // Unlike GetAppSettingValue, an empty value yields null here, the same as a missing
            // key.
            Assert.Null(ApplicationSettings.GetAppSettingAsArray("Empty", ','));
            Assert.Null(ApplicationSettings.GetAppSettingAsArray("Missing", ','));
        }

        [Fact]
        public void RegistryValuesAreWrittenAndReadBack()
        {
            // Both values go under HKCU\Software\AllemexTests\Values, and the finally block
            // deletes the whole tree without throwing if it is already gone.
            const string root = @"Software\AllemexTests";
            ApplicationSettings.CreateAndSetRegistryKey(Registry.CurrentUser.CreateSubKey(root), "Values", "Name", "photos");
            ApplicationSettings.CreateAndSetRegistryKey(Registry.CurrentUser.CreateSubKey(root), "Values", "Count", 42);
            try
            {
                Assert.Equal("photos", ApplicationSettings.GetRegistryKeyValue(Registry.CurrentUser, root + @"\Values", "Name"));
                Assert.Null(ApplicationSettings.GetRegistryKeyValue(Registry.CurrentUser, root + @"\Missing", "Name"));
                using (RegistryKey key = ApplicationSettings.OpenRegistryKey(Registry.CurrentUser, root + @"\Values", false))
                {
                    Assert.Equal("photos", ApplicationSettings.GetRegistryStringValue(key, "Name", "none"));
                    // Count is stored as an integer, so a string read of it falls back to the
                    // default "none".
                    Assert.Equal("none", ApplicationSettings.GetRegistryStringValue(key, "Count", "none"));
                    Assert.Equal(42, ApplicationSettings.GetRegistryInt32Value(key, "Count", 0));
                    // The integer 42 must also read back through the 16-bit accessor.
                    Assert.Equal((short)42, ApplicationSettings.GetRegistryInt16Value(key, "Count", 0));
                    // A non-zero integer reads as true, while the string Name gives the default
                    // false.
                    Assert.True(ApplicationSettings.GetRegistryBoolValue(key, "Count", false));
                    Assert.False(ApplicationSettings.GetRegistryBoolValue(key, "Name", false));
                    Assert.Equal(5, ApplicationSettings.GetRegistryInt32Value(key, "Missing", 5));
                }
                // A path that does not exist opens as null rather than throwing.
                Assert.Null(ApplicationSettings.OpenRegistryKey(Registry.CurrentUser, root + @"\Missing", false));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(root, false);
            }
        }

        [Fact]
        public void HexConvertsBothWaysWithAPadCharacter()
        {
            byte[] data = { 0x01, 0xAB, 0x03, 0xFF, 0x10 };
            // With groups of 2 bytes and pad ' ', the five bytes become "01AB", "03FF" and a short
            // last group "10".
            Assert.Equal("01AB 03FF 10", Conversion.BinaryToHexString(data, 2, ' '));
            Assert.Equal(data, Conversion.BinaryFromHexString("01AB 03FF 10", ' '));
            // The overload without a pad must round-trip as well.
            Assert.Equal(data, Conversion.BinaryFromHexString(Conversion.BinaryToHexString(data)));
        }

        [Fact]
        public void BinaryToHexStringPutsNoPadAfterTheLastGroup()
        {
            byte[] data = { 1, 2, 3, 4 };
            // A group size of 0 means no pad at all; with 4 bytes in groups of 2, no pad follows
            // the final group.
            Assert.Equal("01020304", Conversion.BinaryToHexString(data, 0, '-'));
            Assert.Equal("0102-0304", Conversion.BinaryToHexString(data, 2, '-'));
            Assert.Equal("01-02-03-04", Conversion.BinaryToHexString(data, 1, '-'));
        }

        [Fact]
        public void SignedDataVerifiesUntilAByteChanges()
        {
            RSAParameters key;
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            {
                // true exports the private parameters, which signing needs; the same key also
                // verifies.
                key = rsa.ExportParameters(true);
            }
            byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8 };

            byte[] signature = CryptographicUtilities.HashAndSignBytes(data, key, 0, 0);
            Assert.True(CryptographicUtilities.VerifySignedHash(data, signature, key));
            // RSACryptoServiceProvider signatures are deterministic, so the trailing arguments 0,0
            // and 0,100 must give the identical signature for this 8-byte array.
            Assert.Equal(signature, CryptographicUtilities.HashAndSignBytes(data, key, 0, 100));

            // Flipping every bit of one byte must make the old signature fail.
            data[3] ^= 0xFF;
            Assert.False(CryptographicUtilities.VerifySignedHash(data, signature, key));
            // A third argument equal to the length (8) must be rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => CryptographicUtilities.HashAndSignBytes(data, key, data.Length, 0));
        }

        [Fact]
        public void IncrementFileNameSkipsExistingFiles()
        {
            string folder = TestSupport.NewFolder();
            string report = Path.Combine(folder, "report.txt");
            // A name not yet on disk comes back unchanged.
            Assert.Equal(report, DriveInformation.IncrementFileName(report));
            File.WriteAllText(report, "");
            File.WriteAllText(Path.Combine(folder, "report_1.txt"), "");
            // With report.txt and report_1.txt taken, the next free suffix is _2.
            Assert.Equal(Path.Combine(folder, "report_2.txt"), DriveInformation.IncrementFileName(report));
            // A starting number of 7 gives report_7.txt because that name is free.
            Assert.Equal(Path.Combine(folder, "report_7.txt"), DriveInformation.IncrementFileName(report, 7));
        }

        [Fact]
        public void RemoveFileAttributesClearsReadOnly()
        {
            string file = Path.Combine(TestSupport.NewFolder(), "locked.txt");
            // A missing file returns false instead of throwing.
            Assert.False(DriveInformation.RemoveFileAttributes(file, FileAttributes.ReadOnly));
            File.WriteAllText(file, "");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            Assert.True(DriveInformation.RemoveFileAttributes(file, FileAttributes.ReadOnly));
            Assert.Equal(0, (int)(File.GetAttributes(file) & FileAttributes.ReadOnly));
        }

        [Fact]
        public void SpaceAsStringUsesEachUnitsDivisor()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            // The invariant UI culture fixes '.' as the decimal separator in the expected text.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("1023 bytes", DriveInformation.SpaceAsString(1023));
                Assert.Equal(" 1.50 kb", DriveInformation.SpaceAsString(1536));
                // The expected values trace each unit's divisor: 1536/1024 = 1.50, and
                // 2048000/1024000 = 2.00 rather than 1.95 with 1048576.
                Assert.Equal("2.00 MB", DriveInformation.SpaceAsString(2048000));
                // 3000000000/1000000000 = 3.00, whereas 1073741824 would give 2.79.
                Assert.Equal("3.00 GB", DriveInformation.SpaceAsString(3000000000L));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void GetDriveLabelNamesTheDrive()
        {
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetTempPath()));
            // The expected label is the volume label when the drive is ready and has one, and
            // "Local Drive" otherwise.
            string expected = drive.IsReady && drive.VolumeLabel.Length > 0 ? drive.VolumeLabel : "Local Drive";
            Assert.Equal(expected, DriveInformation.GetDriveLabel(drive.Name));
        }

        [Fact]
        public void EventRaisedAsynchronouslyReachesItsHandler()
        {
            ManualResetEvent raised = new ManualResetEvent(false);
            object seenSender = null;
            EventHandler handler = (sender, e) => { seenSender = sender; raised.Set(); };
            EventUtilities.RaiseEventAsynchronously(this, handler, EventArgs.Empty);
            // The handler may run after RaiseEventAsynchronously returns, so the test waits up to
            // 5000 ms for it.
            Assert.True(raised.WaitOne(5000));
            Assert.Same(this, seenSender);
        }

        [Fact]
        public void InvokeEventPassesOnTheHandlersOwnException()
        {
            EventHandler handler = (sender, e) => { throw new InvalidOperationException("handler"); };
            // Assert.Throws needs the exact type, so the handler's exception must come out
            // unwrapped.
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => InvokeUtilities.InvokeEvent(handler, this, EventArgs.Empty));
            Assert.Equal("handler", error.Message);
            // A parameterless Action given one argument must fail with the invocation's own count
            // error.
            Assert.Throws<TargetParameterCountException>(() => InvokeUtilities.InvokeEvent(new Action(() => { }), EventArgs.Empty));
        }

        /// <summary>
        /// XmlSerializer needs a public type with a parameterless constructor and public settable
        /// properties.
        /// </summary>
        public class Album
        {
            public string Title { get; set; }
            public List<string> Files { get; set; }
        }

        [Fact]
        public void XmlSerializeRoundTripsThroughAFileAndAString()
        {
            Album album = new Album { Title = "Summer", Files = new List<string> { "a.png", "b.png" } };
            string file = Path.Combine(TestSupport.NewFolder(), "album.xml");

            XmlSerialize.Serialize(file, album);
            Album fromFile = (Album)XmlSerialize.Deserialize(file, typeof(Album));
            Assert.Equal("Summer", fromFile.Title);
            Assert.Equal(album.Files, fromFile.Files);

            // The string form must leave out the xsi namespace declaration and still deserialize.
            string text = XmlSerialize.Serialize(album, null, true);
            Assert.DoesNotContain("xmlns:xsi", text);
            Album fromString = (Album)XmlSerialize.DeserializeString(text, typeof(Album));
            Assert.Equal(album.Files, fromString.Files);
            Assert.Throws<FileNotFoundException>(() => XmlSerialize.Deserialize(file + ".missing", typeof(Album)));
            // Serializing into a folder that does not exist surfaces DirectoryNotFoundException.
            Assert.Throws<DirectoryNotFoundException>(() => XmlSerialize.Serialize(Path.Combine(file + ".missing", "album.xml"), album));
        }

        [Fact]
        public void TraceListenerTimestampsIndentsAndFiltersByLevel()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture keeps the stamp's digits and separators in the form the regex
            // expects.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            StringWriter writer = new StringWriter();
            TextWriterTraceListenerWithTime listener = new TextWriterTraceListenerWithTime(writer);
            // In Trace.Listeners, as an App.config adds it, the listener's own indent follows Trace's.
            Trace.Listeners.Add(listener);
            int indent = Trace.IndentLevel;
            try
            {
                // Info is dropped and Warning kept under the listener's default filtering.
                listener.WriteLine(TraceLevel.Info, "dropped");
                listener.WriteLine(TraceLevel.Warning, "warned");
                Trace.IndentLevel = 2;
                // Trace.WriteLine reaches the listener through Trace.Listeners and gets two indent
                // levels.
                Trace.WriteLine("indented");
                Assert.Equal(2, Trace.IndentLevel);
            }
            finally
            {
                // The listener is removed before the output is read so that later Trace output
                // cannot reach the writer.
                Trace.Listeners.Remove(listener);
                Trace.IndentLevel = indent;
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // TrimEnd drops the final newline, and the regexes allow a '\r' left by the split.
            string[] lines = writer.ToString().TrimEnd().Split('\n');
            Assert.Equal(2, lines.Length);
            // The stamp is two-digit fields, a four-digit year, and 1 to 3 millisecond digits,
            // followed by " - ".
            string stamp = @"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d:\d{1,3} - ";
            Assert.Matches(stamp + "warned\r?$", lines[0]);
            Assert.Matches(stamp + new string(' ', 2 * Trace.IndentSize) + "indented\r?$", lines[1]);

            listener.AutoFilter = false;
            // With AutoFilter off, a Verbose line written straight to the listener must pass.
            listener.WriteLine(TraceLevel.Verbose, "unfiltered");
            Assert.Contains("unfiltered", writer.ToString());
        }

        [Fact]
        public void RegisteredApplicationTypeCollectsExtensions()
        {
            RegisteredApplicationType type = new RegisteredApplicationType("Viewer", ".png", "viewer,0");
            type.AddExtension(".jpg");
            // The constructor's extension comes first, and added ones follow in order.
            Assert.Equal(new[] { ".png", ".jpg" }, type.Extensions);
            Assert.Equal("Viewer", type.ToString());
        }
    }
}
