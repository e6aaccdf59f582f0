/// <summary>
/// Provides a graphic form for displaying colored tiles to provide rounded corners and other features.
/// </summary>
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Allemex.NativeMethods;
using System.Diagnostics;


#endregion


namespace Allemex.Controls
{
    /// <summary>
    /// Form that paints its own non-client area (title bar, frame strips and control buttons) from
    /// images registered through AddImage and AddButtonImages, in place of the system caption.
    /// </summary>
    public class GraphicForm : Form
    {
        #region Constants

        private const int WM_SIZE = 0x0005;
        private const int WM_SETCURSOR = 0x0020;
        private const int WM_NCPAINT = 0x0085;
        private const int WM_NCUAHDRAWCAPTION = 0x00AE;
        private const int WM_SYSCOMMAND = 0x0112;

        #endregion


        #region Fields

        /// <summary>
        /// Cached once in the constructor; several messages trigger an extra title bar redraw only
        /// when this is set.
        /// </summary>
        private bool m_isWindows2000;
        private ControlButton m_controlButtonPressed; // used to find which control button event needs to be sent to.
        private Dictionary<ControlButtonType, ControlButton> m_controlButtons = new Dictionary<ControlButtonType, ControlButton>();
        private Dictionary<GraphicFormImageLocation, Image> m_titlebarImages = new Dictionary<GraphicFormImageLocation, Image>();
        /// <summary>
        /// Starts true so the first non-client mouse move redraws. WM_SETCURSOR over a sizing
        /// border sets it again, and the move handler clears it after one redraw.
        /// </summary>
        private bool m_redrawOnNextNCMouseMove = true; // used as a mouse move only redraws the toolbar once.
        /// <summary>
        /// Starts as Maximized, so the first non-minimized size change to Normal toggles the
        /// restore and maximize buttons.
        /// </summary>
        private FormWindowState m_lastWindowState = FormWindowState.Maximized;

        #endregion


        #region Constructor

        /// <summary>
        /// Sole constructor.
        /// </summary>
        public GraphicForm()
        {
            //caches whether the OS is Win2000 or not
            m_isWindows2000 = Utilities.Platform.OnWin2k;

        }

        #endregion


        #region Overridden Methods

        /// <summary>
        /// Loads the form and creates the buttons.
        /// </summary>
        /// <param name="e">Event argument for the form's Load event.</param>
        protected override void OnLoad(EventArgs e)
        {
            Helpers.Tracer.TraceEvent(TraceEventType.Start, 400, "GraphicForm: OnLoad");
            // ConfigureTitlebar adds the four buttons with Dictionary.Add, so it throws if
            // AddButtonImages already created a button of any of those types before load.
            ConfigureTitlebar();
            CalculateLocations();
            base.OnLoad(e);
            Helpers.Tracer.TraceEvent(TraceEventType.Stop, 400, "GraphicForm: OnLoad");
        }

        /// <summary>
        /// Intercepts Windows messages and handles the relevant ones at the class level.
        /// </summary>
        /// <param name="m">The windows message being passed to the form.</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // Deal with the window not having a handle assigned yet.
            if (!this.IsHandleCreated)
            {
                // Before a handle exists there is no window to paint, so every message goes
                // straight to the base form.
                base.WndProc(ref m);
                return;
            }

            switch (m.Msg)
            {
                case WM_SIZE:
                    if (m_isWindows2000)
                    {
                        // Needed otherwise display sometimes does not update when minimizing the application.
                        DrawTitleBar(m.HWnd);
                    }
                    break;

                // Returning without calling base keeps the system from painting its caption over
                // the custom one.
                case WM_NCUAHDRAWCAPTION:
                    // Suppress the default caption drawing.
                    return;

                case Win32.WM_NCLBUTTONDOWN:
                    {
                        if (m_isWindows2000)
                        {
                            DrawTitleBar(m.HWnd);
                        }

                        // LParam holds screen coordinates; subtracting the form's location gives
                        // the window-relative point that the buttons test against.
                        Point point = Win32.GetPoint(m.LParam);
                        point.Offset(-Location.X, -Location.Y);

                        // Check if any control buttons are being pressed
                        foreach (ControlButton button in m_controlButtons.Values)
                        {
                            // If button other than the one currently being pressed set the state.
                            if (button.MouseDown(point) && button != m_controlButtonPressed)
                            {
                                // Window Graphics for repainting the two affected buttons;
                                // disposed below before returning.
                                Graphics g = Graphics.FromHwnd(m.HWnd);
                                // Set down (select) state of button.
                                button.State = ControlButtonState.Down;
                                button.Invalidate(g);

                                if (m_controlButtonPressed != null)
                                {
                                    // Needs to be replaced to the Up state.
                                    m_controlButtonPressed.State = ControlButtonState.Up;
                                    m_controlButtonPressed.Invalidate(g);
                                }
                                g.Dispose();
                                // Remembered so the matching WM_NCLBUTTONUP is routed to this
                                // button.
                                m_controlButtonPressed = button;
                                // Returning skips base handling, so the default non-client
                                // processing of the press does not run for a button press.
                                return;
                            }
                        }
                    }
                    break;

                case WM_SETCURSOR:
                    if (!m_isWindows2000)
                    {
                        break;
                    }

                    // For WM_SETCURSOR the low word of LParam carries the hit-test code.
                    Win32.HitTest hittest = (Win32.HitTest)Win32.Loword(m.LParam);

                    // The cursor is over a sizing border, so the title bar is redrawn on the next mouse move.
                    if (hittest >= Win32.HitTest.HTSIZEFIRST && hittest <= Win32.HitTest.HTSIZELAST)
                    {
                        m_redrawOnNextNCMouseMove = true;
                    }
                    break;

                case Win32.WM_NCLBUTTONUP:
                    //Check if any control button were pressed.
                    if (m_controlButtonPressed != null)
                    {
                        Point point = Win32.GetPoint(m.LParam);
                        point.Offset(-Location.X, -Location.Y);

                        // MouseUp gets the release point whether or not it is still over the
                        // pressed button.
                        m_controlButtonPressed.MouseUp(point);
                        // Cleared so a later release with no pending press falls through to base
                        // handling.
                        m_controlButtonPressed = null;
                        return;
                    }
                    break;

                // Base is never called for this message, so the system never draws its own active
                // or inactive caption.
                case Win32.WM_NCACTIVATE:
                    {
                        DrawTitleBar(m.HWnd);
                        // A zero WParam means the window is being deactivated.
                        if (m.WParam == IntPtr.Zero)
                        {
                            // Allow the window to be deactivated by returning 1.
                            m.Result = new IntPtr(1);
                        }
                        return;
                    }

                // All non-client painting is replaced; base is not called, so the system frame is
                // never drawn.
                case WM_NCPAINT:
                    DrawTitleBar(m.HWnd);
                    return;

                case Win32.WM_NCMOUSEMOVE:
                    // Limits the Windows 2000 redraw to one per approach to a sizing border.
                    if (m_isWindows2000 && m_redrawOnNextNCMouseMove)
                    {
                        DrawTitleBar(m.HWnd);
                        m_redrawOnNextNCMouseMove = false;
                    }
                    break;

                case WM_SYSCOMMAND:
                    if (m_isWindows2000)
                    {
                        DrawTitleBar(m.HWnd);
                    }
                    break;

                default:
                    break;
            }
            // Every case that does not return above reaches the base handler here.
            base.WndProc(ref m);
        }

         /// <summary>
        /// Handles changes in the window being displayed.
        /// </summary>
        /// <param name="e">Event arguments relating to the form state change.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // We only need to respond to a state switch between
            // Normal and Maximized, so ignore the minimized state.
            base.OnSizeChanged(e);
            // Minimized is skipped so that on restore the state is compared with the last Normal
            // or Maximized state.
            if (WindowState != FormWindowState.Minimized)
            {
                // Check whether the state has changed.
                if (WindowState != m_lastWindowState)
                {
                    // The toggle only runs when a Restore button exists; the Maximize button is
                    // then assumed present and is used without a null check.
                    ControlButton restoreButton = GetButton(ControlButtonType.Restore);
                    if (restoreButton != null)
                    {
                        // Turn on and off buttons according to whether we're 
                        // switching to Normal or Maximised state. This allows the user to
                        // see the restore button when the window isn't maximized
                        // and hides it when it is maximised, and vice versa.
                        restoreButton.Visible = (WindowState == FormWindowState.Normal);
                        GetButton(ControlButtonType.Maximize).Visible = (WindowState == FormWindowState.Maximized);
                    }
                    // Updated even without a Restore button, so the next comparison uses the
                    // current state.
                    m_lastWindowState = WindowState;
                }

                // Only recalculate buttons if the form isn't minimized.
                CalculateLocations();
            }
        }

        #endregion


        #region Callbacks

        /// <summary>
        /// Callback for close button press.
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="args">Arguments for the event.</param>
        private void CloseApp(Object sender, EventArgs args)
        {
            Close();
        }

        /// <summary>
        /// Callback for minimize button press.
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="args">Arguments for the event.</param>
        private void MinimizeApp(Object sender, EventArgs args)
        {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Callback for maximize and restore button press.
        /// </summary>
        /// <param name="sender">object that sent the event</param>
        /// <param name="args">Arguments for the event.</param>
        private void MaximizeApp(Object sender, EventArgs args)
        {
            if (WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Normal;
            }
            else
            {
                WindowState = FormWindowState.Maximized;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Replaces an existing image at the specified location or adds a new image at that location.
        /// </summary>
        /// <param name="location">The location for the image.</param>
        /// <param name="image">The image to be used.</param>
        public void AddImage(GraphicFormImageLocation location, Image image)
        {
            // The replaced image is disposed here, so the caller must not keep using it; the
            // dictionary now owns the new image.
            if (m_titlebarImages.ContainsKey(location))
            {
                m_titlebarImages[location].Dispose();
                m_titlebarImages.Remove(location);
            }
            m_titlebarImages.Add(location, image);
        }

        /// <summary>
        /// Adds an image to a button.
        /// </summary>
        /// <param name="type">The type of button (minimize, maximize, close).</param>
        /// <param name="upImage">The up graphic.</param>
        /// <param name="downImage">The down graphic.</param>
        /// <param name="hoverImage">The hover image.</param>
        public void AddButtonImages(ControlButtonType type, Image upImage, Image downImage, Image hoverImage)
        {
            // Only the down image is checked; the up and hover images are stored as given.
            if (downImage == null)
                throw new ArgumentNullException("downImage");
            ControlButton button;
            // Reuses the button that ConfigureTitlebar created, so its click handler is kept.
            if (!m_controlButtons.ContainsKey(type))
            {
                button = new ControlButton();
                m_controlButtons.Add(type, button);
            }
            else
            {
                button = m_controlButtons[type];
            }
            button.SetStateImage(ControlButtonState.Up, upImage);
            button.SetStateImage(ControlButtonState.Down, downImage);
            button.SetStateImage(ControlButtonState.Hover, hoverImage);
            // Button positions are recomputed after every image change.
            CalculateLocations();
        }

        #endregion


        #region Helper Methods

        /// <summary>
        /// Gets the image according to the location passed.
        /// </summary>
        /// <param name="location">The area for the image.</param>
        /// <returns>requested image</returns>
        private Image GetGraphic(GraphicFormImageLocation location)
        {
            // Get the requested image or null for that location
            if (m_titlebarImages.ContainsKey(location))
            {
                return m_titlebarImages[location];
            }
            return null;
        }

        /// <summary>
        /// Draws the title bar.
        /// </summary>
        /// <param name="handle">Handle to the window whose title bar is drawn.</param>
        private void DrawTitleBar(IntPtr handle)
        {
            // The window DC covers the non-client area as well; it is released with ReleaseDC at
            // the end.
            IntPtr hdc = Win32.GetWindowDC(handle);
            Graphics graphics = Graphics.FromHdc(hdc);

            // Calculate sizes and client area size using graphical elements from external files.
            Image image = GetGraphic(GraphicFormImageLocation.TopMiddle);
            Image rightImage = GetGraphic(GraphicFormImageLocation.TopRight);
            Image leftImage = GetGraphic(GraphicFormImageLocation.TopLeft);

            //only draw a form if it has all the external graphical elements
            if (image != null && rightImage != null && leftImage != null)
            {
                Rectangle destination = new Rectangle(0, 0, this.Width, image.Height);
                // The middle image is stretched across the full width, with its last column left
                // out of the source. Example: a 10-pixel-wide image on an 800-wide form maps
                // columns 0 to 8 onto 0 to 799.
                Rectangle source = new Rectangle(0, 0, image.Width - 1, image.Height);

                // Caption height plus one frame border; a 23-pixel caption with a 4-pixel border
                // gives a 27-pixel area.
                Rectangle surroundArea = new Rectangle(0, 0, this.Width, SystemInformation.CaptionHeight + SystemInformation.FrameBorderSize.Height);

                // Draw the titlebar colour everywhere in the client drawing area.
                Brush backgroundBrush = new SolidBrush(this.BackColor);
                graphics.FillRectangle(backgroundBrush, surroundArea);
                // Left, right and bottom frame strips, each FrameBorderSize.Height thick; the
                // vertical border size is also used as the side width.
                graphics.FillRectangle(backgroundBrush, 0, surroundArea.Bottom, SystemInformation.FrameBorderSize.Height, this.Height - surroundArea.Bottom);
                graphics.FillRectangle(backgroundBrush, this.Width - SystemInformation.FrameBorderSize.Height, surroundArea.Bottom, SystemInformation.FrameBorderSize.Height, this.Height - surroundArea.Bottom);
                graphics.FillRectangle(backgroundBrush, 0, this.Height - SystemInformation.FrameBorderSize.Height, this.Width, SystemInformation.FrameBorderSize.Height);
                backgroundBrush.Dispose();

                // Draw the titlebar background and buttons
                graphics.DrawImage(image, destination, source, GraphicsUnit.Pixel);
                // The corner images are drawn after the stretched middle so they cover its ends.
                graphics.DrawImage(leftImage, 0, 0);
                graphics.DrawImage(rightImage, this.Width - rightImage.Width, 0);

                // Check whether we need to draw the an icon for the application
                if (m_titlebarImages.ContainsKey(GraphicFormImageLocation.SystemControl))
                {
                    Image systemImage = m_titlebarImages[GraphicFormImageLocation.SystemControl];
                    // Determine the alignment of the icon
                    if (WindowState == FormWindowState.Maximized)
                    {
                        // When maximized the icon is inset 3 pixels and centred in the caption
                        // area: a 27-pixel area and a 16-pixel icon give y = 13 - 8 = 5.
                        graphics.DrawImage(systemImage, 3, surroundArea.Height / 2 - systemImage.Height / 2);
                    }
                    else
                    {
                        graphics.DrawImage(systemImage, 0, 0);
                    }
                }

                // Draw the buttons now.
                foreach (ControlButton button in m_controlButtons.Values)
                {
                    // Buttons are drawn last so they sit on top of the title bar images.
                    button.Invalidate(graphics);
                }
            }
            // Disposed and released on every path, including when a title image is missing and
            // nothing is drawn.
            graphics.Dispose();
            Win32.ReleaseDC(handle, hdc);
        }

        /// <summary>
        /// Gets the button of the specified type or returns null if not present.
        /// </summary>
        /// <param name="type">The type of button to get.</param>
        /// <returns>The control button of the relevant type.</returns>
        private ControlButton GetButton(ControlButtonType type)
        {
            if (m_controlButtons.ContainsKey(type))
            {
                return m_controlButtons[type];
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Calculates the location of each control button and adjusts the size of the close button.
        /// It's assumed that all non title buttons will have the same height and width as the close button
        /// as defined by the standard .NET caption button sizse.
        /// </summary>
        private void CalculateLocations()
        {
            // Once any button exists, all four types must be present, since each is looked up and
            // dereferenced without a null check.
            if (m_controlButtons.Count == 0)
            {
                return;
            }

            // The Close button's height sets the vertical position of every button.
            int buttonHeight = GetButton(ControlButtonType.Close).Height;

            // If we're using the standard baby frame, then we need to position the 
            // button a little higher.
            int captionBoundary = SystemInformation.CaptionHeight + SystemInformation.FrameBorderSize.Height;
            // Centres the button in the caption plus border: a 27-pixel boundary and an 18-pixel
            // button give 13 - 9 = 4 with integer division.
            int vPos = captionBoundary / 2 - buttonHeight / 2;

            // Need to allow for an 2 pixel border on the top and right hand side
            int rlPos = this.Width - SystemInformation.FrameBorderSize.Height;			// start at right. Restore and close are the same size

            // Right hand side, the order is close, maximize, minimize, restore
            // Close buttons are the same size for all forms, but defined once to be used.
            rlPos -= GetButton(ControlButtonType.Close).Width;
            // Buttons are laid out leftward from the right edge: Close, then Maximize, then
            // Minimize.
            GetButton(ControlButtonType.Close).Location = new Point(rlPos, vPos);

            // If maximized.
            rlPos -= GetButton(ControlButtonType.Maximize).Width;
            GetButton(ControlButtonType.Maximize).Location = new Point(rlPos, vPos);

            // If Minimized.
            rlPos -= GetButton(ControlButtonType.Minimize).Width;
            GetButton(ControlButtonType.Minimize).Location = new Point(rlPos, vPos);


            // If the app is maximized and a restore button has been set, 
            // then share the same location as the maximize button.
            ControlButton maxButton = GetButton(ControlButtonType.Maximize);
            ControlButton restoreButton = GetButton(ControlButtonType.Restore);
            // Restore shares the Maximize slot; CreateButtons and OnSizeChanged keep at most one
            // of the two visible.
            restoreButton.Location = maxButton.Location;

        }

        /// <summary>
        /// Runs through a setup script to create all the buttons and position them.
        /// </summary>
        private void ConfigureTitlebar()
        {
            //Create the standard close buttons and assign their function
            //assign the icons for both the minimized windows application and when it's maximized in the taskbar
            CreateButtons();

            //Calculate the location for each of the buttons relative to their corner
            CalculateLocations();
        }

        /// <summary>
        /// Creates the buttons and assigns the relevant method to each.
        /// </summary>
        private void CreateButtons()
        {
            // Dictionary.Add throws on an existing key, so this runs only once per form.
            ControlButton btn = new ControlButton();
            btn.OnClick += new EventHandler(CloseApp);
            m_controlButtons.Add(ControlButtonType.Close, btn);

            btn = new ControlButton();
            btn.OnClick += new EventHandler(MaximizeApp);
            // Maximize is shown only when maximized and Restore only when Normal, matching the
            // toggle in OnSizeChanged; both are hidden when minimized.
            btn.Visible = WindowState == FormWindowState.Maximized;
            m_controlButtons.Add(ControlButtonType.Maximize, btn);

            btn = new ControlButton();
            btn.OnClick += new EventHandler(MinimizeApp);
            m_controlButtons.Add(ControlButtonType.Minimize, btn);

            btn = new ControlButton();
            // Restore uses the same toggle handler as Maximize.
            btn.OnClick += new EventHandler(MaximizeApp);
            btn.Visible = WindowState == FormWindowState.Normal;
            m_controlButtons.Add(ControlButtonType.Restore, btn);
        }

        #endregion
    }
}
