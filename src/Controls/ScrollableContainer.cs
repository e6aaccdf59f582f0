namespace Allemex.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// This class represents a control panel with attached vertical and horizontal
    /// scroll bars.
    /// </summary>
    public class ScrollableContainer : Control
    {
        private bool _autoScroll;
        private bool _allowGrabDragging;
        /// <summary>
        /// These hold the last applied bar values. The ValueChanged handlers shift children by the
        /// difference from them, so they must track the bars exactly.
        /// </summary>
        private int _previousHorizontal;
        private int _previousVertical;
        private ScrollBar _horizontalScrollbar;
        private ScrollBar _verticalScrollbar;

        #region Properties

        /// <summary>
        /// Gets or sets a boolean indicating whether the user can grab and
        /// drag the control to scroll it.
        /// </summary>
        /// <value></value>
        public bool AllowGrabDragging
        {
            get { return _allowGrabDragging; }
            set { _allowGrabDragging = value; }
        }

        /// <summary>
        /// Gets or sets a boolean indicating that this panel shows
        /// scroll bars when its contents are larger than its viewable
        /// surface.
        /// </summary>
        public bool AutoScroll
        {
            get { return _autoScroll; }
            set
            {
                if (_autoScroll == value)
                    return;

                _autoScroll = value;
                UpdateScrollSituation();
            }
        }

        /// <summary>
        /// Gets the scroll position.
        /// </summary>
        /// <value>The scroll position.</value>
        public Point ScrollPosition
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return new Point(_previousHorizontal, _previousVertical); }
        }

        /// <summary>
        /// Gets the size of the vertical scroll bar.
        /// </summary>
        /// <value>The size of the vertical scroll bar.</value>
        public Size VerticalScrollBarSize
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                if (_verticalScrollbar.Visible) 
                    return _verticalScrollbar.Size;
                
                return Size.Empty;
            }
        }

        /// <summary>
        /// Gets the size of the horizontal scroll bar
        /// </summary>
        /// <value>The size of the horizontal scroll bar</value>
        public Size HorizontalScrollBarSize
        {
            [System.Diagnostics.DebuggerStepThrough]
            get 
            {
                if (_horizontalScrollbar.Visible) 
                    return _horizontalScrollbar.Size;
                
                return Size.Empty;
            }
        }

        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollableContainer"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        public ScrollableContainer(IContainer container)
        {
            if (container != null) 
                container.Add(this);

            // Only the parameterless constructor sets the Opaque and ResizeRedraw styles.
            PostInitialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollableContainer"/> class.
        /// </summary>
        public ScrollableContainer()
        {
            PostInitialize();

            // With Opaque set no background is erased, so OnPaint must cover the whole area.
            // ResizeRedraw repaints on every resize.
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the scroll position.
        /// </summary>
        /// <param name="changeX">The change X.</param>
        /// <param name="changeY">The change Y.</param>
        public void UpdateScrollPosition(int changeX, int changeY)
        {
            UpdateScrollPosition(_horizontalScrollbar, changeX);
            UpdateScrollPosition(_verticalScrollbar, changeY);
        }

        /// <summary>
        /// Updates the visibility state and internal values of the scroll bars.
        /// </summary>
        public void UpdateScrollBars()
        {
            UpdateScrollSituation();
        }

        #endregion

        #region Private Methods

        private static void UpdateScrollPosition(ScrollBar scrollBar, int change)
        {
            // A hidden bar means the content fits in that direction, so the requested change is
            // ignored.
            if (!scrollBar.Visible) 
                return;

            change = scrollBar.Value + change;

            if (change < scrollBar.Minimum) 
                change = scrollBar.Minimum;

            // The top reachable value is Maximum - LargeChange. With Maximum 800 and LargeChange
            // 300, Value is clamped to 500.
            if (change > (scrollBar.Maximum - scrollBar.LargeChange)) 
                change =  scrollBar.Maximum - scrollBar.LargeChange;

            scrollBar.Value = change;
        }

        private void PostInitialize()
        {
            _horizontalScrollbar = new HScrollBar();
            _verticalScrollbar = new VScrollBar();

            _horizontalScrollbar.Dock = DockStyle.Bottom;
            _horizontalScrollbar.Visible = false;

            _verticalScrollbar.Dock = DockStyle.Right;
            _verticalScrollbar.Visible = false;

            Controls.Add(_horizontalScrollbar);
            Controls.Add(_verticalScrollbar);

            _horizontalScrollbar.ValueChanged += new EventHandler(_horizontalScrollbar_ValueChanged);
            _verticalScrollbar.ValueChanged += new EventHandler(_verticalScrollbar_ValueChanged);
        }

        private void UpdateScrollSituation()
        {
            // This is the fraction of travel, kept so a resize preserves the relative position. At
            // 250 of 500 it is 0.5, and after the range grows to 700 it becomes 350.
            float currentHorizontalFraction = (float)_horizontalScrollbar.Value / (_horizontalScrollbar.Maximum - _horizontalScrollbar.LargeChange);
            float currentVerticalFraction = (float)_verticalScrollbar.Value / (_verticalScrollbar.Maximum - _verticalScrollbar.LargeChange);
            // Starting at the origin makes the union run from (0,0) to the furthest child edge, so
            // leading empty space counts as content.
            Rectangle masterBounds = new Rectangle(0, 0, 0, 0);

            foreach (Control c in Controls)
            {
                if (c != _horizontalScrollbar && c != _verticalScrollbar) 
                    masterBounds = Rectangle.Union(masterBounds, c.Bounds);
            }

            if (_autoScroll && masterBounds.Width > ClientRectangle.Width)
            {
                // A bar that is already shown takes height from the view, so its height is added
                // to the content height before the vertical test below.
                if (_horizontalScrollbar.Visible) 
                    masterBounds.Height += _horizontalScrollbar.Height;
                
                // A vertical bar that is already shown covers the right of the view, so its width is
                // added to the content width before the range is set.
                if (_verticalScrollbar.Visible) 
                    masterBounds.Width += _verticalScrollbar.Width;

                _horizontalScrollbar.Visible = true;
                _horizontalScrollbar.Minimum = 0;
                // LargeChange is the visible width and Maximum the content width. With content 800
                // and client 300, Value ranges from 0 to 500.
                _horizontalScrollbar.LargeChange = ClientRectangle.Width;
                _horizontalScrollbar.Maximum = masterBounds.Width;
                _horizontalScrollbar.SmallChange = 24;

                // The relative position is restored only when the view was scrolled past the
                // start.
                if (currentHorizontalFraction > 0) 
                    _horizontalScrollbar.Value = (int)((_horizontalScrollbar.Maximum - _horizontalScrollbar.LargeChange) * currentHorizontalFraction);
            }
            else
            {
                // Value is reset before hiding, so ValueChanged moves the children back to their
                // unscrolled places.
                _horizontalScrollbar.Value = 0;
                _horizontalScrollbar.Visible = false;
            }

            if (_autoScroll && masterBounds.Height > ClientRectangle.Height)
            {
                _verticalScrollbar.Visible = true;
                _verticalScrollbar.Minimum = 0;
                _verticalScrollbar.LargeChange = ClientRectangle.Height;
                _verticalScrollbar.Maximum = masterBounds.Height;
                _verticalScrollbar.SmallChange = 24;

                if (currentVerticalFraction > 0) 
                    _verticalScrollbar.Value = (int)((_verticalScrollbar.Maximum - _verticalScrollbar.LargeChange) * currentVerticalFraction);
            }
            else
            {
                _verticalScrollbar.Value = 0;
                _verticalScrollbar.Visible = false;
            }
        }

        /// <summary>
        /// Scrolling moves the child controls themselves. A positive amount shifts them left.
        /// </summary>
        private void ScrollControlsX(int amount)
        {
            foreach (Control control in Controls)
            {
                if (control != _horizontalScrollbar && control != _verticalScrollbar) 
                    control.Left -= amount;
            }
        }

        private void ScrollControlsY(int amount)
        {
            foreach (Control control in Controls)
            {
                if (control != _horizontalScrollbar && control != _verticalScrollbar) 
                    control.Top -= amount;
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ControlCollection.ControlAdded"></see> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.ControlEventArgs"></see> that contains the event data.</param>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            base.OnControlAdded(e);

            // Every child, the scroll bars included, gets this handler, so any child resize
            // recomputes the bars.
            e.Control.SizeChanged += new EventHandler(Control_SizeChanged);
            UpdateScrollSituation();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.ControlCollection.ControlRemoved"></see> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.ControlEventArgs"></see> that contains the event data.</param>
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            base.OnControlRemoved(e);
            
            e.Control.SizeChanged -= new EventHandler(Control_SizeChanged);
            UpdateScrollSituation();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.SizeChanged"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs">EventArgs</see> that contains the event data.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            // The bars are recomputed before base raises SizeChanged, so subscribers already see
            // updated bars.
            UpdateScrollSituation();
            base.OnSizeChanged(e);
        }

        private void Control_SizeChanged(object sender, EventArgs e)
        {
            UpdateScrollSituation();
        }

        private void _horizontalScrollbar_ValueChanged(object sender, EventArgs e)
        {
            // Only the change since the last applied value is moved, so children never shift twice
            // for one step. The value is recorded before the move, because moving a child can
            // recompute the bars and change the value again from inside this handler.
            int amount = _horizontalScrollbar.Value - _previousHorizontal;
            _previousHorizontal = _horizontalScrollbar.Value;
            ScrollControlsX(amount);
        }

        private void _verticalScrollbar_ValueChanged(object sender, EventArgs e)
        {
            int amount = _verticalScrollbar.Value - _previousVertical;
            _previousVertical = _verticalScrollbar.Value;
            ScrollControlsY(amount);
        }

        #endregion
    }
}
