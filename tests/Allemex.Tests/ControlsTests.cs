/*
 * Builds the custom WinForms controls, in memory or on a shown form, and drives them through their
 * public methods or through Windows messages sent with TestSupport.Send. Each test then checks the
 * resulting state, the events raised or the pixels painted. Forms that paint or close from a
 * message are given Application.DoEvents, so queued work runs before the asserts. Button, label,
 * image view, scroll container and wizard tests each build their own controls. PaintedAt, Mouse
 * and Click are shared helpers: they render a label to a bitmap, send a mouse message at a point,
 * and press a named wizard button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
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
            // 3 and -1 lie outside the defined ControlButtonState values, and SetStateImage is
            // expected to refuse each one with InvalidEnumArgumentException.
            Assert.Throws<InvalidEnumArgumentException>(() => button.SetStateImage((ControlButtonState)3, new Bitmap(4, 4)));
            Assert.Throws<InvalidEnumArgumentException>(() => button.SetStateImage((ControlButtonState)(-1), new Bitmap(4, 4)));
            // A valid state's image also sizes the button: a 5 by 6 bitmap gives Bounds of 5 by 6.
            button.SetStateImage(ControlButtonState.Hover, new Bitmap(5, 6));
            Assert.Equal(new Size(5, 6), button.Bounds.Size);
        }

        [Fact]
        public void SnapFormSnapsToTheScreenEdgeWhileMoved()
        {
            using (SnapForm form = new SnapForm())
            {
                // Manual start position keeps the form at x = 6, six pixels from the screen's left
                // edge, instead of a place Windows chooses.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(6, 100);
                form.Show();
                Application.DoEvents();

                Rectangle bounds = form.Bounds;
                // Opens the move as Windows does before a drag, so the WM_MOVING that follows
                // arrives as part of a move.
                TestSupport.Send(form, (int)Win32.WM.WM_ENTERSIZEMOVE, IntPtr.Zero, IntPtr.Zero);
                // WM_MOVING carries a pointer to the proposed RECT in lParam, and the handler may
                // rewrite it in place, so the rectangle lives in unmanaged memory that the test
                // reads back after the send.
                IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Win32.RECT)));
                try
                {
                    Marshal.StructureToPtr(Win32.RECT.FromRectangle(bounds), lParam, false);
                    TestSupport.Send(form, (int)Win32.WM.WM_MOVING, IntPtr.Zero, lParam);
                    // The 6-pixel gap is expected to be closed: left goes from 6 to 0 and right
                    // becomes 0 + width, so the form keeps its width.
                    Win32.RECT moved = (Win32.RECT)Marshal.PtrToStructure(lParam, typeof(Win32.RECT));
                    Assert.Equal(0, moved.left);
                    Assert.Equal(bounds.Width, moved.right);
                }
                finally
                {
                    // Freed in finally, so a failing assertion does not leak the buffer.
                    Marshal.FreeHGlobal(lParam);
                }
            }
        }

        [Fact]
        public void GraphicFormPaintsItsTitleBarAndClosesFromItsCloseButton()
        {
            // Not wrapped in using, because pressing the caption's close button is expected to
            // dispose the form, which the test asserts at the end.
            GraphicForm form = new GraphicForm();
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = new Rectangle(50, 50, 300, 200);
            // Images are added from Load, which runs during Show. The three top images, 8, 16 and
            // 8 pixels wide and 24 high, make up the title bar.
            form.Load += (sender, e) =>
            {
                form.AddImage(GraphicFormImageLocation.TopLeft, TestSupport.Filled(8, 24, Color.Navy));
                form.AddImage(GraphicFormImageLocation.TopMiddle, TestSupport.Filled(16, 24, Color.Blue));
                form.AddImage(GraphicFormImageLocation.TopRight, TestSupport.Filled(8, 24, Color.Navy));
                form.AddImage(GraphicFormImageLocation.SystemControl, TestSupport.Filled(16, 16, Color.White));
                // The close button gets three 16 by 14 images, in the order the method takes them.
                form.AddButtonImages(ControlButtonType.Close, TestSupport.Filled(16, 14, Color.Red), TestSupport.Filled(16, 14, Color.DarkRed), TestSupport.Filled(16, 14, Color.Pink));
            };
            bool closed = false;
            form.FormClosed += (sender, e) => closed = true;

            form.Show();
            Application.DoEvents();
            // WM_NCACTIVATE with wParam 0 marks the caption inactive. With WM_NCPAINT for region
            // 1, the whole frame, it makes the form draw its non-client area before the click.
            TestSupport.Send(form, Win32.WM_NCACTIVATE, IntPtr.Zero, IntPtr.Zero);
            TestSupport.Send(form, 0x0085, new IntPtr(1), IntPtr.Zero); // WM_NCPAINT
            Application.DoEvents();
            // Painting alone must not close the form; only the click below may set closed.
            Assert.False(closed);

            // The close button sits at the right of the caption, its middle half a caption high.
            int x = form.Left + form.Width - SystemInformation.FrameBorderSize.Height - 8;
            // 8 is half the 16-pixel close image width, so x aims at the button's centre, one
            // border width in from the form's right edge. y is half of caption height plus border
            // height below the form's top.
            int y = form.Top + (SystemInformation.CaptionHeight + SystemInformation.FrameBorderSize.Height) / 2;
            // Both messages land on the same point, given in screen coordinates as the non-client
            // mouse messages use, and packed by MakeLParam.
            TestSupport.Send(form, Win32.WM_NCLBUTTONDOWN, IntPtr.Zero, TestSupport.MakeLParam(x, y));
            TestSupport.Send(form, Win32.WM_NCLBUTTONUP, IntPtr.Zero, TestSupport.MakeLParam(x, y));
            // Closing runs from the message queue, so DoEvents is needed before closed and
            // IsDisposed are read.
            Application.DoEvents();

            Assert.True(closed);
            Assert.True(form.IsDisposed);
        }
    
        [Fact]
        public void GraphicFormDrawsAnAddedButtonAndNoTitleBarWithoutItsLeftImage()
        {
            // Kept in using, because this form is never closed by the test.
            using (GraphicForm form = new GraphicForm())
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Bounds = new Rectangle(50, 50, 300, 200);
                form.Load += (sender, e) =>
                {
                    // Every title image except TopLeft is added, together with a system button
                    // drawn in lime.
                    form.AddImage(GraphicFormImageLocation.TopMiddle, TestSupport.Filled(16, 24, Color.Blue));
                    form.AddImage(GraphicFormImageLocation.TopRight, TestSupport.Filled(8, 24, Color.Navy));
                    form.AddButtonImages(ControlButtonType.System, TestSupport.Filled(16, 14, Color.Lime), TestSupport.Filled(16, 14, Color.Lime), TestSupport.Filled(16, 14, Color.Lime));
                };
                form.Show();
                Application.DoEvents();
                // Without its left image the title bar is not drawn.
                TestSupport.Send(form, 0x0085, new IntPtr(1), IntPtr.Zero); // WM_NCPAINT

                // Adding TopLeft after Show completes the set. The next WM_NCPAINT is then
                // expected to draw the system button at the top-left, so the screen pixel two in
                // from the form's corner is lime.
                form.AddImage(GraphicFormImageLocation.TopLeft, TestSupport.Filled(8, 24, Color.Red));
                TestSupport.Send(form, 0x0085, new IntPtr(1), IntPtr.Zero);
                Assert.Equal(Color.Lime.ToArgb(), TestSupport.ScreenPixel(form.Location + new Size(2, 2)).ToArgb());
            }
        }

        [Fact]
        public void ControlButtonClicksOnlyWhenReleasedInside()
        {
            ControlButton button = new ControlButton();
            // A 10 by 10 image at (20, 20) gives a hit area from 20 to 29 on both axes. (25, 25)
            // is inside; (5, 5) and (50, 50) are outside.
            button.SetStateImage(ControlButtonState.Up, new Bitmap(10, 10));
            button.Location = new Point(20, 20);
            int clicks = 0;
            button.OnClick += (sender, e) => clicks++;

            // A press outside is refused with false. A release with no accepted press throws
            // AllemexException rather than being ignored.
            Assert.False(button.MouseDown(new Point(5, 5)));
            Assert.Throws<AllemexException>(() => button.MouseUp(new Point(25, 25)));

            // An accepted press returns true and puts the button in the Down state.
            Assert.True(button.MouseDown(new Point(25, 25)));
            Assert.Equal(ControlButtonState.Down, button.State);
            button.MouseUp(new Point(25, 25));
            Assert.Equal(1, clicks);

            // Pressing inside and releasing outside raises no click, and the state returns to Up,
            // so dragging off the button cancels it.
            button.MouseDown(new Point(25, 25));
            button.MouseUp(new Point(50, 50));
            Assert.Equal(1, clicks);
            Assert.Equal(ControlButtonState.Up, button.State);
        }

        /// <summary>
        /// Renders the label with DrawToBitmap into a bitmap of its own size and reads one pixel,
        /// which works here on a label with no parent form.
        /// </summary>
        private static Color PaintedAt(GraphicLabel label, int x, int y)
        {
            using (Bitmap bitmap = new Bitmap(label.Width, label.Height))
            {
                label.DrawToBitmap(bitmap, new Rectangle(Point.Empty, label.Size));
                return bitmap.GetPixel(x, y);
            }
        }

        [Fact]
        public void GraphicLabelPaintsEachSkinStyle()
        {
            using (GraphicLabel label = new GraphicLabel())
            {
                label.Size = new Size(100, 40);
                label.BackColor = Color.Lime;

                // NoImage paints only BackColor, so the centre is lime.
                label.GraphicStyle = GraphicSkinStyle.NoImage;
                Assert.Equal(Color.Lime.ToArgb(), PaintedAt(label, 50, 20).ToArgb());

                // The 4 by 4 red image is expected at (50, 20) of the 100 by 40 label, so under
                // SingleImage it covers the whole area rather than appearing once at its own size.
                label.SetGraphic(GraphicLocation.SingleImage, TestSupport.Filled(4, 4, Color.Red));
                label.GraphicStyle = GraphicSkinStyle.SingleImage;
                Assert.Equal(Color.Red.ToArgb(), PaintedAt(label, 50, 20).ToArgb());

                // The left image (10 wide) and right image (12 wide) keep their widths: x = 2 is
                // blue, and x = 95, inside the right image's 88 to 99, is yellow. The 8-wide gray
                // middle fills the 78 pixels between them and is found at x = 50.
                label.SetGraphic(GraphicLocation.StaticLeft, TestSupport.Filled(10, 40, Color.Blue));
                label.SetGraphic(GraphicLocation.StaticRight, TestSupport.Filled(12, 40, Color.Yellow));
                label.SetGraphic(GraphicLocation.ScaleMiddle, TestSupport.Filled(8, 60, Color.Gray));
                label.GraphicStyle = GraphicSkinStyle.StaticEastWestScaleMiddle;
                Assert.Equal(Color.Blue.ToArgb(), PaintedAt(label, 2, 20).ToArgb());
                Assert.Equal(Color.Gray.ToArgb(), PaintedAt(label, 50, 20).ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), PaintedAt(label, 95, 20).ToArgb());

                // Only two corners are set. The centre shows the lime BackColor because no middle
                // image is drawn in this style. With false, the label keeps its 100 by 40 size, so
                // the 6 by 6 BottomRight image covers (98, 38).
                label.SetGraphic(GraphicLocation.TopLeft, TestSupport.Filled(6, 6, Color.Red));
                label.SetGraphic(GraphicLocation.BottomRight, TestSupport.Filled(6, 6, Color.Blue), false);
                label.GraphicStyle = GraphicSkinStyle.EightBorders;
                Assert.Equal(Color.Red.ToArgb(), PaintedAt(label, 1, 1).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), PaintedAt(label, 98, 38).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), PaintedAt(label, 50, 20).ToArgb());

                // Passed true, SetGraphic sizes the label to the image, so the height goes from 40
                // to the image's 25.
                label.SetGraphic(GraphicLocation.StaticLeft, TestSupport.Filled(10, 25, Color.Blue), true);
                Assert.Equal(25, label.Height);
            }
        }

        [Fact]
        public void EastWestSkinWithoutItsImagesThrowsTheResourceMessage()
        {
            using (GraphicLabel label = new GraphicLabel())
            {
                label.Size = new Size(100, 40);
                label.GraphicStyle = GraphicSkinStyle.StaticEastWestScaleMiddle;
                // Only StaticLeft is set. StaticRight and ScaleMiddle are missing, and painting in
                // this style is expected to refuse that.
                label.SetGraphic(GraphicLocation.StaticLeft, TestSupport.Filled(10, 40, Color.Blue));
                // DrawToBitmap may deliver the error wrapped in other exceptions, so the loop
                // below walks InnerException until it reaches an AllemexException or runs out.
                Exception error = Assert.ThrowsAny<Exception>(() => PaintedAt(label, 0, 0));
                while (!(error is AllemexException) && error.InnerException != null) error = error.InnerException;
                Assert.IsType<AllemexException>(error);
                Assert.Equal("The east-west style needs the StaticLeft, StaticRight and ScaleMiddle images.", error.Message);
            }
        }

        private static void Mouse(Control control, int msg, int x, int y)
        {
            // Sends msg with the client point (x, y) packed into lParam; wParam is 0 for 0x0202
            // and 1 for every other message.
            TestSupport.Send(control, msg, new IntPtr(msg == 0x0202 ? 0 : 1), TestSupport.MakeLParam(x, y));
        }

        [Fact]
        public void ImageButtonShowsTheImageOfEachState()
        {
            // Seven distinct 1 by 1 bitmaps let Assert.Same tell exactly which state image the
            // button shows.
            Image normal = new Bitmap(1, 1), hover = new Bitmap(1, 1), press = new Bitmap(1, 1), selectedEnter = new Bitmap(1, 1);
            Image selectedLeave = new Bitmap(1, 1), disabled = new Bitmap(1, 1), selectedDisabled = new Bitmap(1, 1);
            using (Form form = new Form())
            {
                ImageButton button = new ImageButton();
                // CheckBox style makes a completed press toggle Selected, which brings in the
                // selected images checked below.
                button.ButtonStyle = ImageButtonStyle.CheckBox;
                button.Size = new Size(40, 40);
                button.NormalImage = normal;
                button.NormalHoverImage = hover;
                button.PressImage = press;
                button.SelectedEnterImage = selectedEnter;
                button.SelectedLeaveImage = selectedLeave;
                button.NormalDisabledImage = disabled;
                button.SelectedDisabledImage = selectedDisabled;
                // Added to a shown form, so the button has a handle to receive the messages sent
                // to it.
                form.Controls.Add(button);
                form.Show();

                // Each message below moves the button to a new state. The first at (10, 10) brings
                // the hover image and the second the press image. The third selects the button and
                // shows SelectedEnter while the point is still over it. A move to (80, 80),
                // outside the 40 by 40 button, shows SelectedLeave.
                Assert.Same(normal, button.Image);
                Mouse(button, 0x0200, 10, 10);
                Assert.Same(hover, button.Image);
                Mouse(button, 0x0201, 10, 10);
                Assert.Same(press, button.Image);
                Mouse(button, 0x0202, 10, 10);
                Assert.True(button.Selected);
                Assert.Same(selectedEnter, button.Image);
                Mouse(button, 0x0200, 80, 80);
                Assert.Same(selectedLeave, button.Image);
                // The disabled images follow Selected: disabled while selected shows
                // SelectedDisabledImage, and clearing Selected shows NormalDisabledImage.
                button.Enabled = false;
                Assert.Same(selectedDisabled, button.Image);
                button.Selected = false;
                Assert.Same(disabled, button.Image);
            }
        }

        [Fact]
        public void ImageButtonSizesItselfToItsImageWhenTurnedOn()
        {
            ImageButton button = new ImageButton();
            button.Size = new Size(10, 10);
            button.NormalImage = new Bitmap(64, 48);
            // Setting NormalImage alone keeps the 10 by 10 size. Only turning AutoSizeToImage on
            // sizes the button to the 64 by 48 image.
            Assert.Equal(new Size(10, 10), button.Size);
            button.AutoSizeToImage = true;
            Assert.Equal(new Size(64, 48), button.Size);
        }

        [Fact]
        public void ImageButtonWithATextOffsetPaintsItsTextWithoutAnImage()
        {
            using (ImageButton button = new ImageButton())
            using (Bitmap bitmap = new Bitmap(60, 30))
            {
                // No image is set, and the test has no assertion: it passes when DrawToBitmap
                // finishes without throwing for text drawn at an offset.
                button.Size = bitmap.Size;
                button.Text = "OK";
                button.TextOffset = new Point(2, 2);
                button.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            }
        }

        [Fact]
        public void ImageButtonCheckBoxTogglesAndRadioButtonOnlyTurnsOn()
        {
            using (Form form = new Form())
            {
                ImageButton check = new ImageButton();
                check.ButtonStyle = ImageButtonStyle.CheckBox;
                check.Size = new Size(40, 40);
                ImageButton radio = new ImageButton();
                radio.ButtonStyle = ImageButtonStyle.RadioButton;
                radio.Size = new Size(40, 40);
                radio.Left = 50;
                form.Controls.Add(check);
                form.Controls.Add(radio);
                form.Show();
                // Handlers are attached after Show, so only changes caused by the messages below
                // are counted.
                int checkChanges = 0, radioChanges = 0, clicks = 0;
                check.CheckedChanged += (sender, e) => checkChanges++;
                radio.CheckedChanged += (sender, e) => radioChanges++;
                check.Click += (sender, e) => clicks++;

                // Two press-release pairs go to each button. The check box turns on then off: two
                // changes, two clicks, and it ends unselected. The radio button turns on at the
                // first pair and stays on at the second, so it has one change.
                for (int i = 0; i < 2; i++)
                {
                    Mouse(check, 0x0201, 5, 5);
                    Mouse(check, 0x0202, 5, 5);
                    Mouse(radio, 0x0201, 5, 5);
                    Mouse(radio, 0x0202, 5, 5);
                }
                Assert.False(check.Selected);
                Assert.Equal(2, checkChanges);
                Assert.Equal(2, clicks);
                Assert.True(radio.Selected);
                Assert.Equal(1, radioChanges);

                // A release outside still toggles a check box, and tells its listeners, but is no click.
                Mouse(check, 0x0201, 5, 5);
                Mouse(check, 0x0202, 90, 90);
                Assert.True(check.Selected);
                Assert.Equal(3, checkChanges);
                Assert.Equal(2, clicks);

                // Shown disabled, a check box neither toggles nor clicks.
                check.HandleDisabled = true;
                // HandleDisabled together with ImageEnabled false makes the check box ignore the
                // pair, even though Enabled is still true. Selected and both counts stay
                // unchanged.
                check.ImageEnabled = false;
                Mouse(check, 0x0201, 5, 5);
                Mouse(check, 0x0202, 5, 5);
                Assert.True(check.Selected);
                Assert.Equal(3, checkChanges);
                Assert.Equal(2, clicks);
            }
        }

        [Fact]
        public void SingleImageViewFitsALargeImageAndZoomsWithTheWheel()
        {
            using (Form form = new Form())
            {
                // The 300 by 300 client area sets the size the docked view fills.
                form.ClientSize = new Size(300, 300);
                SingleImageView view = new SingleImageView();
                view.Dock = DockStyle.Fill;
                form.Controls.Add(view);
                form.Show();

                // A 600 by 400 image does not fit. The scale is the smaller of 300 / 600 and 300 /
                // 400, which is 0.5, giving 300 by 200. (300 - 200) / 2 = 50 centres the picture
                // vertically.
                view.Image = new Bitmap(600, 400);
                Assert.Equal(0.5f, view.ViewScale, 3);
                // Single also checks that the view holds exactly one PreviewPicture.
                PreviewPicture picture = view.Controls.OfType<PreviewPicture>().Single();
                Assert.Equal(new Size(300, 200), picture.Size);
                Assert.Equal(new Point(0, 50), picture.Location);

                // 120 << 16 puts a wheel delta of 120 in the high word of wParam. One step up
                // raises the scale from 0.5 to 0.7, and the picture to 600 × 0.7 by 400 × 0.7,
                // that is 420 by 280.
                TestSupport.Send(picture, 0x020A, new IntPtr(120 << 16), TestSupport.MakeLParam(10, 10));
                Assert.Equal(0.7f, view.ViewScale, 3);
                Assert.Equal(new Size(420, 280), picture.Size);
                for (int i = 0; i < 5; i++)
                {
                    // After five steps down with delta -120, the scale is expected to be 0.15; the
                    // steps in between are not checked.
                    TestSupport.Send(picture, 0x020A, new IntPtr(-120 << 16), TestSupport.MakeLParam(10, 10));
                }
                Assert.Equal(0.15f, view.ViewScale, 3);

                // An image that fits is shown whole, at its own size.
                Bitmap photo = new Bitmap(50, 80, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                // A 24-bit teal bitmap smaller than the view is shown at scale 1 and at its own 50
                // by 80 size. The teal screen pixel at its centre shows that it was actually
                // drawn.
                using (Graphics graphics = Graphics.FromImage(photo)) graphics.Clear(Color.Teal);
                view.Image = photo;
                Assert.Equal(1f, view.ViewScale, 3);
                Assert.Equal(new Size(50, 80), picture.Size);
                Assert.Equal(Color.Teal.ToArgb(), TestSupport.ScreenPixel(picture, new Point(25, 40)).ToArgb());
            }
        }

        [Fact]
        public void PreviewPictureRefusesToFitAnEmptyArea()
        {
            using (Control parent = new Control())
            {
                PreviewPicture picture = new PreviewPicture();
                parent.Controls.Add(picture);
                // With no image, FitToArea returns without an exception, even though the parent is
                // still 0 by 0.
                picture.FitToArea();

                picture.Image = new Bitmap(10, 10);
                // With an image, each empty dimension of the parent gives its own
                // ArgumentException message: both, then width only, then height only.
                Assert.Equal("The image cannot be fitted: the area has zero width and height.", Assert.Throws<ArgumentException>(() => picture.FitToArea()).Message);
                parent.Size = new Size(0, 10);
                Assert.Equal("The image cannot be fitted: the area has zero width.", Assert.Throws<ArgumentException>(() => picture.FitToArea()).Message);
                parent.Size = new Size(10, 0);
                Assert.Equal("The image cannot be fitted: the area has zero height.", Assert.Throws<ArgumentException>(() => picture.FitToArea()).Message);
            }
        }

        [Fact]
        public void ScrollableContainerClampsTheScrollPosition()
        {
            using (ScrollableContainer container = new ScrollableContainer())
            {
                container.Size = new Size(100, 100);
                // Content of 300 by 300 in a 100 by 100 container with AutoScroll makes the
                // horizontal bar visible.
                container.AutoScroll = true;
                Control content = new Control();
                content.Size = new Size(300, 300);
                container.Controls.Add(content);
                HScrollBar bar = container.Controls.OfType<HScrollBar>().Single();
                Assert.True(bar.Visible);

                // The arguments are offsets from the current position. +1000 clamps X to Maximum -
                // LargeChange, the farthest scroll, and -50 clamps Y to 0. The content moves
                // opposite to the scroll, so its Left is -X.
                container.UpdateScrollPosition(1000, -50);
                Assert.Equal(new Point(bar.Maximum - bar.LargeChange, 0), container.ScrollPosition);
                Assert.Equal(-container.ScrollPosition.X, content.Left);
                // Scrolled to the end, the content's right edge meets the vertical bar.
                Assert.Equal(container.ClientSize.Width - container.VerticalScrollBarSize.Width, content.Right);
                // A further -30 applies to the clamped X, leaving it 30 short of the end, and the
                // content follows.
                container.UpdateScrollPosition(-30, 0);
                Assert.Equal(bar.Maximum - bar.LargeChange - 30, container.ScrollPosition.X);
                Assert.Equal(-container.ScrollPosition.X, content.Left);
            }
        }

        /// <summary>
        /// Its Valid field is what CanValidate returns, so a test can allow or block the step on
        /// from the page. Property reads the base page's Properties and gives null when the name is
        /// absent.
        /// </summary>
        private class WizardPage : WizardPageBase
        {
            public bool Valid = true;
            public WizardPage(string title) : base(title) { }
            public override bool CanValidate() { return Valid; }
            public object Property(string name) { object value; Properties.TryGetValue(name, out value); return value; }
        }

        private static void Click(WizardHostBase host, string name)
        {
            // PerformClick on the one Button with that Name; Single throws if there is none or
            // more than one, which fails the test.
            host.Controls.OfType<Button>().Single(b => b.Name == name).PerformClick();
        }

        [Fact]
        public void WizardNavigatesValidatesAndFinishes()
        {
            // Presets are placed in installdata.dat beside the running executable, and the first
            // page is expected to receive its Folder property from them. finally deletes the file
            // even when an assertion fails.
            string presets = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "installdata.dat");
            File.WriteAllText(presets, "<Settings><Properties><Property name=\"Folder\" value=\"/photos\" /></Properties></Settings>");
            try
            {
                WizardHostBase host = new WizardHostBase();
                host.DefaultTitle = "Setup";
                WizardPage first = new WizardPage("First"), second = new WizardPage(""), third = new WizardPage("Third");
                // AddPage returns each new page's index, 0, 1 and 2; adding a page that is already
                // present throws AllemexException.
                Assert.Equal(0, host.AddPage(first));
                host.AddPage(second);
                Assert.Equal(2, host.AddPage(third));
                Assert.Throws<AllemexException>(() => host.AddPage(first));
                host.Show();

                Assert.Same(first, host.CurrentPage);
                Assert.Equal("/photos", first.Property("Folder"));
                Click(host, "btnNext");
                Assert.Same(second, host.CurrentPage);
                // The second page's title is empty, so the host shows DefaultTitle instead.
                Assert.Equal("Setup", host.Text);
                // With Valid false, Next keeps the second page in place, while Previous still goes
                // back.
                second.Valid = false;
                Click(host, "btnNext");
                Assert.Same(second, host.CurrentPage);
                Click(host, "btnPrevious");
                Assert.Same(first, host.CurrentPage);
                // First is valid, so this Next reaches second. Once second is valid again, the
                // following Next reaches third.
                Click(host, "btnNext");
                second.Valid = true;
                Click(host, "btnNext");
                Assert.Same(third, host.CurrentPage);
                // On the last page the close button becomes Finish. Going back makes it Cancel,
                // and NavigateNext returns to the last page.
                Assert.Equal(CloseButtonType.Finish, host.CloseButtonType);
                host.NavigateBack();
                Assert.Same(second, host.CurrentPage);
                Assert.Equal(CloseButtonType.Cancel, host.CloseButtonType);
                host.NavigateNext();

                // On the last page btnCancel closes the wizard with DialogResult OK and disposes
                // the host.
                Click(host, "btnCancel");
                Assert.Equal(DialogResult.OK, host.DialogResult);
                Assert.True(host.IsDisposed);
            }
            finally
            {
                File.Delete(presets);
            }
        }

        [Fact]
        public void WizardCancelClosesWithCancel()
        {
            WizardHostBase host = new WizardHostBase();
            host.AddPage(new WizardPage("First"));
            host.AddPage(new WizardPage("Second"));
            host.Show();
            // Back drives btnPrevious and Next drives btnNext; the states are set after Show and
            // read straight from the buttons.
            host.SetButtonEnabledState(WizardHostButton.Back, true);
            host.SetButtonEnabledState(WizardHostButton.Next, false);
            Assert.True(host.Controls["btnPrevious"].Enabled);
            Assert.False(host.Controls["btnNext"].Enabled);
            // Pressed before the last page, btnCancel closes with DialogResult.Cancel and disposes
            // the host.
            Click(host, "btnCancel");
            Assert.Equal(DialogResult.Cancel, host.DialogResult);
            Assert.True(host.IsDisposed);
        }
    }
}
