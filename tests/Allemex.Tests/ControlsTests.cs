using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Allemex.Controls;
using Allemex.NativeMethods;
using Xunit;

namespace Allemex.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void ControlButtonRefusesAStateOutOfRange()
        {
            ControlButton button = new ControlButton();
            Assert.Throws<InvalidEnumArgumentException>(() => button.SetStateImage((ControlButtonState)3, new Bitmap(4, 4)));
            Assert.Throws<InvalidEnumArgumentException>(() => button.SetStateImage((ControlButtonState)(-1), new Bitmap(4, 4)));
            button.SetStateImage(ControlButtonState.Hover, new Bitmap(5, 6));
            Assert.Equal(new Size(5, 6), button.Bounds.Size);
        }

        [Fact]
        public void SnapFormSnapsToTheScreenEdgeWhileMoved()
        {
            using (SnapForm form = new SnapForm())
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(6, 100);
                form.Show();
                Application.DoEvents();

                Rectangle bounds = form.Bounds;
                TestSupport.Send(form, (int)Win32.WM.WM_ENTERSIZEMOVE, IntPtr.Zero, IntPtr.Zero);
                IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Win32.RECT)));
                try
                {
                    Marshal.StructureToPtr(Win32.RECT.FromRectangle(bounds), lParam, false);
                    TestSupport.Send(form, (int)Win32.WM.WM_MOVING, IntPtr.Zero, lParam);
                    Win32.RECT moved = (Win32.RECT)Marshal.PtrToStructure(lParam, typeof(Win32.RECT));
                    Assert.Equal(0, moved.left);
                    Assert.Equal(bounds.Width, moved.right);
                }
                finally
                {
                    Marshal.FreeHGlobal(lParam);
                }
            }
        }

        [Fact]
        public void GraphicFormPaintsItsTitleBarAndClosesFromItsCloseButton()
        {
            GraphicForm form = new GraphicForm();
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = new Rectangle(50, 50, 300, 200);
            form.Load += (sender, e) =>
            {
                form.AddImage(GraphicFormImageLocation.TopLeft, TestSupport.Filled(8, 24, Color.Navy));
                form.AddImage(GraphicFormImageLocation.TopMiddle, TestSupport.Filled(16, 24, Color.Blue));
                form.AddImage(GraphicFormImageLocation.TopRight, TestSupport.Filled(8, 24, Color.Navy));
                form.AddImage(GraphicFormImageLocation.SystemControl, TestSupport.Filled(16, 16, Color.White));
                form.AddButtonImages(ControlButtonType.Close, TestSupport.Filled(16, 14, Color.Red), TestSupport.Filled(16, 14, Color.DarkRed), TestSupport.Filled(16, 14, Color.Pink));
            };
            bool closed = false;
            form.FormClosed += (sender, e) => closed = true;

            form.Show();
            Application.DoEvents();
            TestSupport.Send(form, Win32.WM_NCACTIVATE, IntPtr.Zero, IntPtr.Zero);
            TestSupport.Send(form, 0x0085, new IntPtr(1), IntPtr.Zero); // WM_NCPAINT
            Application.DoEvents();
            Assert.False(closed);

            // The close button sits at the right of the caption, its middle half a caption high.
            int x = form.Left + form.Width - SystemInformation.FrameBorderSize.Height - 8;
            int y = form.Top + (SystemInformation.CaptionHeight + SystemInformation.FrameBorderSize.Height) / 2;
            TestSupport.Send(form, Win32.WM_NCLBUTTONDOWN, IntPtr.Zero, TestSupport.MakeLParam(x, y));
            TestSupport.Send(form, Win32.WM_NCLBUTTONUP, IntPtr.Zero, TestSupport.MakeLParam(x, y));
            Application.DoEvents();

            Assert.True(closed);
            Assert.True(form.IsDisposed);
        }
    }
}
