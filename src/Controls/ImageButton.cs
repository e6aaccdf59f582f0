using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Allemex.Controls
{
    #region ImageButtonBase

    /// <summary>
    /// Provides a base class for components that act like buttons using images, or drawing.
    /// </summary>
    public class ImageButtonBase : Label
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the image button resizes to match the image it is drawing.
        /// </summary>
        [DefaultValue(false)]
        public Boolean AutoSizeToImage
        {
            get { return m_autoSize; }
            set
            {
                if (m_autoSize == value)
                    return;

                m_autoSize = value;
                if (m_autoSize)
                {
                    if (Image != null)
                    {
                        Size = this.Image.Size;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating what the image button should behave like - CheckBox, RadioButton, or Button when drawing.
        /// </summary>
        [DefaultValue(ImageButtonStyle.Button)]
        public ImageButtonStyle ButtonStyle
        {
            get { return m_buttonStyle; }
            set
            {
                // Assigning the current value returns before RefreshLayout.
                if (m_buttonStyle == value)
                    return;

                m_buttonStyle = value;
                RefreshLayout();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the image button is selected.
        /// </summary>
        public Boolean Selected
        {
            get { return m_selected; }
            set
            {
                // Setting Selected from code redraws at once and raises CheckedChanged for every
                // style, including Button. Writing the same value raises nothing.
                if (m_selected != value)
                {
                    m_selected = value;
                    RefreshLayout();
                    this.Refresh();
                    if (CheckedChanged != null)
                    {
                        CheckedChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the mouse/pointer is hovered over the image button.
        /// </summary>
        protected Boolean Entered
        {
            get { return m_entered; }
        }

        /// <summary>
        /// Gets a value indicating whether the button is currently being pressed.
        /// </summary>
        protected Boolean Pressed
        {
            get { return m_pressed; }
        }
        #endregion

        /// <summary>
        /// Occurs when the control has been toggled on or off.
        /// </summary>
        public event EventHandler CheckedChanged;

        #region Member Variables
        private Boolean m_autoSize;
        private Boolean m_selected;
        private Boolean m_pressed;
        private Boolean m_entered;
        private ImageButtonStyle m_buttonStyle;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageButtonBase"/> class.
        /// </summary>
        public ImageButtonBase()
            : base()
        {
            // StandardClick is turned off so Click comes only from OnMouseUp, after Selected has
            // been updated.
            SetStyle(ControlStyles.StandardClick, false);
            InitializeComponent();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ImageButtonBase"/> and optionally disposes of the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "ImageButtonBase";
        }
        /// <summary>
        /// Overrides base class functionality to handle render behavior
        /// </summary>
        /// <param name="e">Provides cursor tracking.</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            m_entered = true;
            RefreshLayout();
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Overrides base class functionality to handle render behavior
        /// </summary>
        /// <param name="e">Provides cursor tracking.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (e.Button == MouseButtons.Left)
            {
                m_pressed = true;
                RefreshLayout();
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Overrides base class functionality to handle render behavior.
        /// </summary>
        /// <param name="e">Provides cursor tracking.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Entered is re-tested on every move, so dragging the pointer out while pressed
            // switches to the not-entered images.
            Boolean newEnter = (ClientRectangle.Contains(new Point(e.X, e.Y)));
            if (newEnter != m_entered)
            {
                m_entered = newEnter;
                RefreshLayout();
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Overrides base class functionality to handle render behavior
        /// </summary>
        /// <param name="e">Provides cursor tracking.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            m_entered = false;
            RefreshLayout();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Overrides base class functionality to handle render behavior
        /// </summary>
        /// <param name="e">Provides cursor tracking.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            
            // Other mouse buttons go to the base without toggling and without raising
            // CheckedChanged or Click.
            if (e.Button != MouseButtons.Left)
            {
                base.OnMouseUp(e);
                return;
            }

            m_pressed = false;
            // Entered is recomputed from the release point, so a release outside the control
            // raises no Click.
            m_entered = (ClientRectangle.Contains(new Point(e.X, e.Y)));

            Boolean oldValue = m_selected;
            // Button and CheckBox styles toggle on every left release that CanToggle allows,
            // including a release outside the control. A radio button only turns on, only when
            // released inside, and a click never turns it off.
            if (CanToggle && (m_buttonStyle != ImageButtonStyle.RadioButton || (!m_selected && m_entered)))
            {
                m_selected = !m_selected;
            }

            // The image is refreshed before base.OnMouseUp, so MouseUp handlers see the new state.
            RefreshLayout();
            base.OnMouseUp(e);

            // A check box raises CheckedChanged on every release that toggled it, outside the
            // control too. A radio button raises it only when the value actually changed inside.
            // Button style raises nothing here.
            if (m_buttonStyle == ImageButtonStyle.CheckBox)
            {
                if (oldValue != m_selected && CheckedChanged != null)
                {
                    CheckedChanged(this, EventArgs.Empty);
                }
            }
            else if (m_buttonStyle == ImageButtonStyle.RadioButton)
            {
                if (oldValue != m_selected && m_entered && CheckedChanged != null)
                {
                    CheckedChanged(this, EventArgs.Empty);
                }
            }

            // e.Button is always Left at this point, and Click comes after the change events.
            if (m_entered && e.Button == MouseButtons.Left)
            {
                OnClick(e);
            }
        }

        /// <summary>
        /// Gets whether a left release may toggle Selected.
        /// </summary>
        protected virtual Boolean CanToggle
        {
            get { return true; }
        }

        /// <summary>
        /// Refreshes the layout of the image button.
        /// </summary>
        public virtual void RefreshLayout()
        {
        }

        /// <summary>
        /// Overrides base class functionality to handle render behavior when the enabled state changes.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that is not applicable.</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            // The layout is refreshed before the base call, so the disabled image is in place when
            // EnabledChanged handlers run.
            RefreshLayout();
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Overrides base class functionality to handle render behavior when a window handle is created.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that is not applicable.</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // A newly created handle starts out not hovered.
            m_entered = false;
            RefreshLayout();
        }

        #endregion
    }
    #endregion

    #region ImageButton
    /// <summary>
    /// Provides a control that uses images to draw a nice looking button, and can work for vista style buttons64x48 and 32x32 vista style checkboxes.
    /// </summary>
    public class ImageButton : ImageButtonBase
    {
        #region Properties

        /// <summary>
        /// The Offset to draw text when there is a button in the image button.
        /// </summary>
        public Point TextOffset
        {
            get { return m_textOffset; }
            set
            {
                if (m_textOffset == value)
                    return;

                m_textOffset = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ImageButton should handle disabled renders and behaviours
        /// </summary>
		public Boolean HandleDisabled
		{
			// With HandleDisabled on, the control stays Enabled for Windows Forms. ImageEnabled
			// then controls the images and blocks Click.
			get { return m_handleDisabled; }
			set { m_handleDisabled = value; }
		}

        /// <summary>
        /// This image is used when the mouse cursor is hovering over this button.
        /// </summary>
        [DefaultValue(null)]
        public Image NormalHoverImage
        {
            get { return m_normalHoverImage; }
            set
            {
                m_normalHoverImage = value;
                UpdateImageDefaults();
            }
        }

        /// <summary>
        /// This image is used when the mouse button is NOT pressed.
        /// </summary>
        [DefaultValue(null)]
        public Image NormalImage
        {
            get { return m_normalImage; }
            set
            {
                // A null value is refilled right away from NormalHoverImage, if that is set.
                m_normalImage = value;
                UpdateImageDefaults();

                // Sizing happens after the defaults are filled, so a null value may already have
                // been replaced by the hover image.
                if (AutoSizeToImage)
                {
                    if (m_normalImage != null)
                    {
                        Size = m_normalImage.Size;
                    }
                }

                // Only NormalImage redraws immediately. The other image setters take effect on the
                // next RefreshLayout, such as a mouse move or a state change.
                RefreshLayout();
            }
        }

        /// <summary>
        /// This image is used when a control is in a pressed state.
        /// </summary>
        [DefaultValue(null)]
        public Image PressImage
        {
            get { return m_pressImage; }
            set
            {
                m_pressImage = value;
                UpdateImageDefaults();
            }
        }

        /// <summary>
        /// This Image is used when a control is checked, and the cursor is hovering over the image button.
        /// </summary>
        [DefaultValue(null)]
        public Image SelectedEnterImage
        {
            get { return m_selectedEnterImage; }
            set
            {
                m_selectedEnterImage = value;
                UpdateImageDefaults();
            }
        }

        /// <summary>
        /// This Image is used when a control is checked.
        /// </summary>
        [DefaultValue(null)]
        public Image SelectedLeaveImage
        {
            get { return m_selectedLeaveImage; }
            set
            {
                m_selectedLeaveImage = value;
                UpdateImageDefaults();
            }
        }
        
        /// <summary>
        /// This Image is used when the control has been checked and the mouse button is pressed.
        /// </summary>
        [DefaultValue(null)]
        public Image SelectedPressImage
        {
            get { return m_selectedPressImage; }
            set
            {
                m_selectedPressImage = value;
                UpdateImageDefaults();
            }
        }

        /// <summary>
        /// This Image is used when a control is checked, and the control is disabled.
        /// </summary>
        [DefaultValue(null)]
        public Image SelectedDisabledImage
        {
            get { return m_selectedDisabledImage; }
            set
            {
                m_selectedDisabledImage = value;
                UpdateImageDefaults();
            }
        }

        /// <summary>
        /// This image is used when the control is disabled, and the control is not checked
        /// </summary>
        [DefaultValue(null)]
        public Image NormalDisabledImage
        {
            get { return m_normalDisabledImage; }
            set
            {
                m_normalDisabledImage = value;
                UpdateImageDefaults();
            }
        }

        /// <summary>
        /// Gets the Currently Drawn image.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// An <see cref="T:System.Drawing.Image"/> representing what is currently drawn.
        /// </returns>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Image Image
        {
            // This is read-only because RefreshLayout picks the shown image from the state images,
            // so set those instead.
            get { return base.Image; }
        }
        #endregion

        #region Member Variables
        private Boolean m_handleDisabled;
        private Image m_normalHoverImage;
        private Image m_normalImage;
        private Image m_pressImage;
        private Image m_normalDisabledImage;
        private Image m_selectedEnterImage;
        private Image m_selectedLeaveImage;
        private Image m_selectedPressImage;
        private Image m_selectedDisabledImage;
        private Boolean m_internalEnabled = true;
        private Point m_textOffset = new Point(0, 0);
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageButton"/> class.
        /// </summary>
        public ImageButton()
            : base()
        {
            InitializeComponent();
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ImageButton"/> and optionally disposes of the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "ImageButton";
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Clears all the images in the ImageButton.
        /// </summary>
        public void ClearAllImages()
        {
            // The fields are cleared without a refresh, so the image on screen stays until the
            // next RefreshLayout.
            m_normalHoverImage = null;
            m_normalImage = null;
            m_pressImage = null;
            m_normalDisabledImage = null;
            m_selectedEnterImage = null;
            m_selectedLeaveImage = null;
            m_selectedPressImage = null;
            m_selectedDisabledImage = null;
        }

        /// <summary>
        /// Gets or sets a value indicating whether ImageButton is enabled
        /// </summary>
        public Boolean ImageEnabled
        {
            get
            {
                if (m_handleDisabled)
                    return m_internalEnabled;

                return Enabled;
            }
            set
            {
                // Without HandleDisabled, ImageEnabled is just Enabled.
                if (!m_handleDisabled)
                {
                    Enabled = value;
                    return;
                }

                m_internalEnabled = value;
                RefreshLayout();
            }
        }
        /// <summary>
        /// Refreshes the layout.
        /// </summary>        
        public override void RefreshLayout()
        {
            // Either kind of disabled state takes priority over hover and press. In every branch,
            // if no candidate image is set, base.Image keeps whatever it showed before.
            if ((m_handleDisabled && !m_internalEnabled) || !Enabled)
            {
                if (Selected && m_selectedDisabledImage != null)
                {
                    base.Image = m_selectedDisabledImage;
                }
                else if (m_normalDisabledImage != null)
                {
                    base.Image = m_normalDisabledImage;
                }
                else if (NormalImage != null)
                {
                    base.Image = NormalImage;
                }
            }
            else
            {
                if (Entered)
                {
                    if (!Pressed)
                    {
                        if (SelectedEnterImage != null && Selected)
                        {
                            base.Image = SelectedEnterImage;
                        }
                        else if (SelectedLeaveImage != null && Selected)
                        {
                            base.Image = SelectedLeaveImage;
                        }
                        else if (NormalHoverImage != null)
                        {
                            base.Image = NormalHoverImage;
                        }
                        else if (NormalImage != null)
                        {
                            base.Image = NormalImage;
                        }
                    }
                    else
                    {
                        if (SelectedPressImage != null && Selected)
                        {
                            base.Image = SelectedPressImage;
                        }
                        else if (PressImage != null)
                        {
                            base.Image = PressImage;
                        }
                        else if (NormalHoverImage != null)
                        {
                            base.Image = NormalHoverImage;
                        }
                    }
                }
                else
                {
                    // While pressed with the pointer outside, the normal image is shown even when
                    // Selected, so the press looks released.
                    if (Pressed)
                    {
                        if (NormalImage != null)
                        {
                            base.Image = NormalImage;
                        }
                        else if (PressImage != null)
                        {
                            base.Image = PressImage;
                        }
                    }
                    else
                    {
                        if (SelectedLeaveImage != null && Selected)
                        {
                            base.Image = SelectedLeaveImage;
                        }
                        else if (NormalImage != null)
                        {
                            base.Image = NormalImage;
                        }
                    }
                }
            }
            Invalidate();
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Paints the control specific content
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // A TextOffset of (0,0) leaves painting to the base Label. Any other offset switches
            // to drawing the image and the text here.
            if (!m_textOffset.IsEmpty)
            {
                // The image is stretched over the whole client area, and the text is centred on
                // top of it, shifted by TextOffset.
                if (this.Image != null)
                    e.Graphics.DrawImage(this.Image, this.ClientRectangle);
                using (Brush b = new SolidBrush(this.ForeColor))
                {
                    Rectangle renderBounds = this.ClientRectangle;
                    renderBounds.Offset(m_textOffset);
                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString(this.Text, this.Font, b, renderBounds, format);
                    format.Dispose();
                }
            }
            else
                base.OnPaint(e);
        }

		/// <summary>
		/// Handles the situation when this button behaves like an image that is disabled.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClick(EventArgs e)
		{
			// Click is suppressed only in HandleDisabled mode while ImageEnabled is false.
			if (m_handleDisabled && !m_internalEnabled)
			{
				return;
			}

			base.OnClick(e);
		}

		/// <summary>
		/// A button shown disabled in HandleDisabled mode does not toggle either.
		/// </summary>
		protected override Boolean CanToggle
		{
			get { return !(m_handleDisabled && !m_internalEnabled); }
		}
        #endregion

        #region Private Methods

        /// <summary>
        /// Only slots that are still null are filled, so the order of assignment matters. For
        /// example, setting NormalHoverImage first copies it into the normal, press, normal
        /// disabled and selected enter slots, and the other selected slots then copy
        /// SelectedEnterImage. Setting SelectedEnterImage later changes only that slot, because the
        /// other selected slots are already filled.
        /// </summary>
        private void UpdateImageDefaults()
        {
            if (m_normalImage == null)
            {
                m_normalImage = m_normalHoverImage;
            }
            if (m_pressImage == null)
            {
                m_pressImage = m_normalHoverImage;
            }
            if (m_normalDisabledImage == null)
            {
                m_normalDisabledImage = m_normalHoverImage;
            }
            if (m_selectedEnterImage == null)
            {
                m_selectedEnterImage = m_normalHoverImage;
            }
            if (m_selectedLeaveImage == null)
            {
                m_selectedLeaveImage = m_selectedEnterImage;
            }
            if (m_selectedPressImage == null)
            {
                m_selectedPressImage = m_selectedEnterImage;
            }
            if (m_selectedDisabledImage == null)
            {
                m_selectedDisabledImage = m_selectedEnterImage;
            }
        }
        #endregion
    }
    #endregion
}
