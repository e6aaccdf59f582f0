using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Allemex.Tests
{
    /// <summary>
    /// Keeps what the AllemexLibrary trace source writes (App.config adds it there).
    /// </summary>
    public class RecordingTraceListener : TraceListener
    {
        public static readonly List<string> Lines = new List<string>();

        public override void Write(string message)
        {
            lock (Lines) Lines.Add(message);
        }

        public override void WriteLine(string message)
        {
            Write(message);
        }
    }

    internal static class TestSupport
    {
        /// <summary>
        /// Sends a message to the window through the Windows Forms message dispatch (under Mono,
        /// its XplatUI), as the system would deliver it.
        /// </summary>
        public static IntPtr Send(Control control, int msg, IntPtr wParam, IntPtr lParam)
        {
            return (IntPtr)XplatUI("SendMessage", control, msg, wParam, lParam);
        }

        /// <summary>
        /// Queues a message for the window, as input arrives, for the next message loop to take.
        /// </summary>
        public static void Post(Control control, int msg, IntPtr wParam, IntPtr lParam)
        {
            XplatUI("PostMessage", control, msg, wParam, lParam);
        }

        private static object XplatUI(string method, Control control, int msg, IntPtr wParam, IntPtr lParam)
        {
            Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            MethodInfo call = xplat.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null,
                new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
            return call.Invoke(null, new object[] { control.Handle, Enum.ToObject(msgType, msg), wParam, lParam });
        }

        public static IntPtr MakeLParam(int low, int high)
        {
            return new IntPtr((high << 16) | (low & 0xFFFF));
        }

        public static Bitmap Filled(int width, int height, Color color)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(color);
            return bitmap;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "allemex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Runs the message loop until the condition holds or the time is up.
        /// </summary>
        public static bool Pump(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// The colour on screen at a point of the control, once it has repainted.
        /// </summary>
        public static Color ScreenPixel(Control control, Point point)
        {
            control.Refresh();
            Application.DoEvents();
            return ScreenPixel(control.PointToScreen(point));
        }

        /// <summary>
        /// The colour on screen at a point of the screen, as it is shown now.
        /// </summary>
        public static Color ScreenPixel(Point screenPoint)
        {
            using (Bitmap shown = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(shown))
            {
                graphics.CopyFromScreen(screenPoint, Point.Empty, shown.Size);
                return shown.GetPixel(0, 0);
            }
        }
    }
}
