/*
 * Shows one image in a PreviewPicture child over a gradient canvas, and relies on
 * ScrollableContainer to move that child when the scroll bars change. Setting Image, becoming
 * visible or a parent resize runs UpdateDisplay, which fits the picture, places it and then
 * recomputes the bars from the child's bounds. The mouse wheel changes ViewScale in steps of 0.2
 * with a floor of 0.15, and after zooming only the axes with a centering offset are moved. When
 * AllowGrabDragging is set, cursor movement between mouse down and mouse up is turned into scroll
 * changes.
 */
namespace Allemex.Controls
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// Displays a single image on a gradient canvas, with wheel zooming and grab dragging.
    /// </summary>
    public class SingleImageView : ScrollableContainer
    {
        /// <summary>
        /// Set only if AllowGrabDragging was true at mouse down, so turning dragging off later does
        /// not end a drag that has already started.
        /// </summary>
        private bool _isMouseDown;
        /// <summary>
        /// Kept in screen coordinates from Cursor.Position, so it stays valid while the picture
        /// moves under the cursor during scrolling.
        /// </summary>
        private Point _mouseAnchor;
        private bool _centerImage = true;
        private Color ImageCanvasPanelTopColor = Color.FromArgb(223, 223, 223);
        private Color ImageCanvasPanelBottomColor = Color.FromArgb(157, 157, 157);

        private PreviewPicture pictPreviewCentralView;
        /// <summary>
        /// Holds the parent whose Resize event is hooked, so the handler can be removed again when
        /// the view gets a new parent.
        /// </summary>
        private Control _resizeParent;

        #region Properties

        /// <summary>
        /// Gets or sets a boolean indicating that the image should be centered in the editing area
        /// if it's smaller than the Client Rectangle of the control.
        /// </summary>
        public bool CenterImage
        {
            get { return _centerImage; }
            set
            {
                if (_centerImage == value) 
                    return;
                
                _centerImage = value;
                // Only the location is recomputed here; the scroll bars are not refreshed.
                UpdateImageLocation();
            }
        }

        /// <summary>
        /// Gets or sets a float representing the current scale of the image.
        /// </summary>
        public float ViewScale
        {
            get { return pictPreviewCentralView.ViewScale; }
            set
            {
                pictPreviewCentralView.ViewScale = value;
                // Zooming uses UpdateZoomedImageLocation, so an axis without a centering offset
                // keeps its scrolled position.
                UpdateZoomedImageLocation();
            }
        }

        /// <summary>
        /// Gets or sets the image currently active in this view.
        /// </summary>
        public Image Image
        {
            get { return pictPreviewCentralView.Image; }
            set
            {
                pictPreviewCentralView.Image = value;

                // A hidden view only stores the image; layout happens in OnVisibleChanged when it
                // is shown again.
                if (Visible) 
                {
                    // The picture is collapsed to 1x1 before it is refit, which is the same size
                    // it gets when the view is hidden.
                    pictPreviewCentralView.Size = new Size(1, 1);
                    UpdateDisplay();
                }
            }
        }

        #endregion

		#region Construction/Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="SingleImageView"/> class.
		/// </summary>
        public SingleImageView()
        {
            // Adding the picture to Controls goes through OnControlAdded, which hooks its
            // SizeChanged event so later resizes recompute the bars.
            InitializeComponent();

            // Setting this to true runs UpdateScrollSituation once with the picture already in
            // place.
            AutoScroll = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the cursor used by the preview picture.
        /// </summary>
        /// <param name="cursor"></param>
        public void SetCursor(Cursor cursor)
        {
            pictPreviewCentralView.Cursor = cursor;
        }

        #endregion

        #region Event Handling
        protected override void OnPaint(PaintEventArgs e)
		{
			if (e == null)
                throw new ArgumentNullException("e");

            // The base constructor sets the Opaque style, so the whole client area must be filled
            // here. The gradient runs diagonally from the top-left corner to the bottom-right
            // corner.
            LinearGradientBrush gradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(Width, Height), ImageCanvasPanelTopColor, ImageCanvasPanelBottomColor);
            e.Graphics.FillRectangle(gradientBrush, 0, 0, Width, Height);
            gradientBrush.Dispose();
            base.OnPaint(e);
		}

        private void InitializeComponent()
        {
            this.pictPreviewCentralView = new PreviewPicture();
            this.SuspendLayout();
            // 
            // pictPreviewCentralView
            // 
            this.pictPreviewCentralView.Image = null;
            this.pictPreviewCentralView.Location = new Point(0, 0);
            this.pictPreviewCentralView.Name = "pictPreviewCentralView";
            this.pictPreviewCentralView.TabIndex = 6;
            this.pictPreviewCentralView.TabStop = true;
            this.pictPreviewCentralView.Click += new System.EventHandler(this.pictPreviewCentralView_Click);
            this.pictPreviewCentralView.MouseDown += new MouseEventHandler(this.pictPreviewCentralView_MouseDown);
            this.pictPreviewCentralView.MouseUp += new MouseEventHandler(this.pictPreviewCentralView_MouseUp);
            this.pictPreviewCentralView.MouseMove += new MouseEventHandler(this.pictPreviewCentralView_MouseMove);
            this.pictPreviewCentralView.MouseWheel += new MouseEventHandler(this.pictPreviewCentralView_MouseWheel);
            this.Controls.Add(this.pictPreviewCentralView);

            this.ParentChanged += new EventHandler(this.SingleImageView_ParentChanged);

            this.ResumeLayout(false);
        }

        private void pictPreviewCentralView_MouseWheel(object sender, MouseEventArgs e)
        {
            // A delta of zero counts as zoom in.
            if (e.Delta < 0)
            {
                ZoomOut();                
            }
            else
            {
                ZoomIn();
            }
        }

        private void ZoomIn()
        {
            ViewScale += 0.2f;
        }

        private void ZoomOut()
        {
            // For example, 0.3 - 0.2 gives 0.1, which is raised to 0.15, so repeated zoom-outs
            // stop at that scale.
            ViewScale = Math.Max(ViewScale - 0.2f, 0.15f);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                UpdateDisplay();
            }
            else
            {
                // Shrinking the picture keeps its old size out of the content bounds until the
                // view is refit.
                pictPreviewCentralView.Size = new Size(1, 1);
            }

            base.OnVisibleChanged(e);
        }

        private void pictPreviewCentralView_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown == true) 
            {
				Point p = System.Windows.Forms.Cursor.Position;
				
				// Dragging the cursor 10 px to the right gives dx = -10. The bar value then drops
				// by 10 and ScrollControlsX moves the picture 10 px right, so it follows the
				// cursor.
				int dx = _mouseAnchor.X - p.X;
				int dy = _mouseAnchor.Y - p.Y;
				
				UpdateScrollPosition(dx, dy);
				
				// The anchor moves with every step, so each pixel of motion is applied only once.
				_mouseAnchor = p;
			}
        }

        private void pictPreviewCentralView_MouseUp(object sender, MouseEventArgs e)
        {
            if (_isMouseDown)
            {
                _isMouseDown = false;
            }
        }

        private void pictPreviewCentralView_MouseDown(object sender, MouseEventArgs e)
        {
            if(AllowGrabDragging == true)
            {
                _isMouseDown = true;
                _mouseAnchor = System.Windows.Forms.Cursor.Position;
            }
        }

        private void SingleImageView_ParentChanged(object sender, EventArgs e)
        {
            // The handler moves with the view: the parent it leaves no longer refits it.
            if (_resizeParent != null) 
                _resizeParent.Resize -= new EventHandler(this.Parent_Resize);
            // This is recorded even when the new parent is null, so a later change does not unhook
            // from a stale parent.
            _resizeParent = Parent;
            if (Parent == null) 
                return;

            Parent.Resize += new EventHandler(this.Parent_Resize);
        }

        private void Parent_Resize(object sender, EventArgs e)
        {
            // Hidden views are skipped here because OnVisibleChanged refits them when they are
            // shown.
            if (Visible) UpdateDisplay();
        }

        #endregion

        private void UpdateDisplay()
        {
            // The order matters: the location needs the fitted size, and the bars need the final
            // bounds.
            pictPreviewCentralView.FitToArea();
            UpdateImageLocation();
            UpdateScrollBars();
        }

        private void UpdateImageLocation()
        {
            int left = 0;
            int top = 0;

            // if the image's width is less than the editing area, display it centered (if the user
            // wants to) instead of top-left justified.
            if (_centerImage == true)
            {
                if (pictPreviewCentralView.Width < Width)
                {
                    // For example, a width of 400 with a 300 px picture gives 200 - 150 = 50.
                    left = (Width / 2) - (pictPreviewCentralView.Width / 2);
                    left = Math.Max(0, left);
                }

                if (pictPreviewCentralView.Height < Height)
                {
                    top = (Height / 2) - (pictPreviewCentralView.Height / 2);
                    top = Math.Max(0, top);
                }
            }

            // A picture that is not centered is placed at the origin on both axes.
            pictPreviewCentralView.Location = new Point(left, top);
        }

        private void UpdateZoomedImageLocation()
        {
            int left = 0;
            int top = 0;

            // if the image's width is less than the editing area, display it centered (if the user
            // wants to) instead of top-left justified.
            if (_centerImage == true)
            {
                if (pictPreviewCentralView.Width < Width)
                {
                    left = (Width / 2) - (pictPreviewCentralView.Width / 2);
                    left = Math.Max(0, left);
                }

                if (pictPreviewCentralView.Height < Height)
                {
                    top = (Height / 2) - (pictPreviewCentralView.Height / 2);
                    top = Math.Max(0, top);
                }
            }

            // An axis with no centering offset keeps its current, possibly scrolled, coordinate;
            // if both offsets are zero, the picture does not move.
            if (left > 0)
            {
                if (top > 0)
                {
                    pictPreviewCentralView.Location = new Point(left, top);
                }
                else
                {
                    pictPreviewCentralView.Left = left;
                }
            }
            else
            {
                if (top > 0)
                {
                    pictPreviewCentralView.Top = top;
                }
            }
        }

        private void pictPreviewCentralView_Click(object sender, EventArgs e)
        {
	        // Clicks on the picture are raised as the view's own Click event.
	        OnClick(e);        
        }
    }
}
