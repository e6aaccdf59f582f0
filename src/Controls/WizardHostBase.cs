namespace Allemex.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Host for <see cref="WizardPageBase"/> wizard pages.
    /// </summary>
    /// <exclude />
    public class WizardHostBase : Form
    {
        /// <summary>
        /// Indexed by the int value of WizardHostButton and filled by ConfigureHostButtons, so it
        /// is null until the constructor has run.
        /// </summary>
        private Button[] _buttons;
        private WizardPageBase _currentPage;
        /// <summary>
        /// Holds the indexes of pages left by forward moves, so Back retraces the path actually
        /// taken even when NextPage skips or branches.
        /// </summary>
        private Stack<int> _pageHistory = new Stack<int>();
        private Collection<WizardPageBase> _pages = new Collection<WizardPageBase>();
        private WizardPropertiesDictionary _properties = new WizardPropertiesDictionary();
        private string _defaultTitle = String.Empty;
        
        private CloseButtonType _closeButtonType;
		private string _cancelButtonText;
		private string _closeButtonText;
		private string _finishButtonText;

        private Panel panelPageHost;
        private Button btnCancel;
        private Button btnNext;
        private Button btnPrevious;
        private GroupBox groupBox1;
        private Container components;

        #region Properties
        
        /// <summary>
        /// Gets the Wizard pages.
        /// </summary>
        /// <value>The Wizard pages.</value>
        public Collection<WizardPageBase> Pages
        {
            [DebuggerStepThrough]
            get { return _pages; }
        }

        /// <summary>
        /// Gets the current Wizard page.
        /// </summary>
        /// <value>The current Wizard page.</value>
        public WizardPageBase CurrentPage
        {
            [DebuggerStepThrough]
            get { return _currentPage; }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the page to navigate to when the user cancels; -1 closes the host.
        /// </summary>
        /// <value>The cancel page.</value>
        protected virtual int CancelPage
        {
            // Returning -1 makes cancel close the host. Any other value must be a valid page
            // index, which cancel then jumps to.
            [DebuggerStepThrough]
            get { return -1; }
        }

        /// <summary>
        /// Gets the page to navigate to when the user hits the Next button.
        /// </summary>
        /// <value></value>
        protected virtual int NextPage
        {
            [DebuggerStepThrough]
            get
            {
                // No page is shown yet on the first navigation from OnLoad, so forward starts at
                // page 0.
                if (_currentPage == null) 
                    return 0;

                return (_currentPage.Index + 1);
            }
        }

        /// <summary>
        /// Gets the page to navigate to when the user hits the Previous button.
        /// </summary>
        /// <value></value>
        protected virtual int PreviousPage
        {
            // This getter pops the history, so each read moves one step further back. Read it only
            // once per Back navigation.
            get
            {
                if (_pageHistory.Count > 0)
                    return _pageHistory.Pop();

                return (_currentPage.Index - 1);
            }
        }

        #endregion

        #region Extensibility Properties

        /// <summary>
        /// Gets a collection of properties that is intended to be used by your
        /// WizardHostbase derived class and your WizardPageBase derived classes
        /// to store intermediate Wizard state information.
        /// </summary>
        public WizardPropertiesDictionary Properties
        {
            [DebuggerStepThrough]
            get { return _properties; }
        }

        /// <summary>
        /// Gets or sets the default title.
        /// </summary>
        /// <value>The default title.</value>
        public string DefaultTitle
        {
			[DebuggerStepThrough]
            get { return _defaultTitle; }
			[DebuggerStepThrough]
            set { _defaultTitle = value; }
        }

        /// <summary>
        /// Gets or sets the next button text.
        /// </summary>
        /// <value>The next button text.</value>
        public string NextButtonText
        {
            [DebuggerStepThrough]
            get { return btnNext.Text; }
            [DebuggerStepThrough]
            set { btnNext.Text = value; }
        }

        /// <summary>
        /// Gets or sets the previous button text.
        /// </summary>
        /// <value>The previous button text.</value>
        public string PreviousButtonText
        {
            [DebuggerStepThrough]
            get { return btnPrevious.Text; }
            [DebuggerStepThrough]
            set { btnPrevious.Text = value; }
        }

        /// <summary>
        /// Only stores the text. It reaches btnCancel in OnLoad or when CloseButtonType switches to
        /// Cancel, so a change made while the type is already Cancel is not shown.
        /// </summary>
        public string CancelButtonText
        {
            [DebuggerStepThrough]
            get { return _cancelButtonText; }
            [DebuggerStepThrough]
            set { _cancelButtonText = value; }
        }

        public string CloseButtonText
        {
            [DebuggerStepThrough]
            get { return _closeButtonText; }
            [DebuggerStepThrough]
            set { _closeButtonText = value; }
        }

        public string FinishButtonText
        {
            [DebuggerStepThrough]
            get { return _finishButtonText; }
            [DebuggerStepThrough]
            set { _finishButtonText = value; }
        }

        public CloseButtonType CloseButtonType
        {
            [DebuggerStepThrough]
            get { return _closeButtonType; }
            set
            {
                // Assigning the current type again does nothing, so new button texts set meanwhile
                // are not applied until the type changes.
                if (_closeButtonType == value)
                    return;

                _closeButtonType = value;

                switch (_closeButtonType)
                {
                    case CloseButtonType.Cancel:
                        {
                            // Only the cancel button changes. Cancel yields DialogResult.Cancel,
                            // while Close and Finish both yield OK.
                            btnCancel.Text = _cancelButtonText;
                            btnCancel.DialogResult = DialogResult.Cancel;
                        }
                        break;

                    case CloseButtonType.Close:
                        {
                            btnCancel.Text = _closeButtonText;
                            btnCancel.DialogResult = DialogResult.OK;
                        }
                        break;

                    case CloseButtonType.Finish:
                        {
                            btnCancel.Text = _finishButtonText;
                            btnCancel.DialogResult = DialogResult.OK;
                        }
                        break;

                    default:
                        throw new InvalidEnumArgumentException("type", (int)value, typeof(CloseButtonType));
                }
            }
        }

        #endregion

        #region Lifetime

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardHostBase"/> class.
        /// </summary>
        public WizardHostBase()
        {
            InitializeComponent();

            // This must follow InitializeComponent, because it stores the button references that
            // InitializeComponent creates.
            ConfigureHostButtons();
        }

        /// <summary>
        /// Releases the resources used by the form.
        /// </summary>
        /// <param name="disposing">True to release managed resources as well.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Form Setup

        private void InitializeComponent()
        {
            this.panelPageHost = new Panel();
            this.btnCancel = new Button();
            this.btnNext = new Button();
            this.btnPrevious = new Button();
            this.groupBox1 = new GroupBox();
            this.SuspendLayout();
            // 
            // panelPageHost
            // 
            this.panelPageHost.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelPageHost.BackColor = SystemColors.Control;
            this.panelPageHost.Location = new Point(0, 0);
            this.panelPageHost.Name = "panelPageHost";
            this.panelPageHost.Size = new Size(520, 208);
            this.panelPageHost.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Location = new Point(432, 224);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = String.Empty;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.btnCancel.FlatStyle = FlatStyle.System;
            // 
            // btnNext
            // 
            this.btnNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnNext.Location = new Point(344, 224);
            this.btnNext.Name = "btnNext";
            this.btnNext.TabIndex = 1;
            this.btnNext.Text = String.Empty;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            this.btnNext.FlatStyle = FlatStyle.System;
            // 
            // btnPrevious
            // 
            this.btnPrevious.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnPrevious.Location = new Point(264, 224);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.TabIndex = 1;
            this.btnPrevious.Text = String.Empty;
            this.btnPrevious.Click += new EventHandler(this.btnPrevious_Click);
            this.btnPrevious.FlatStyle = FlatStyle.System;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Location = new Point(8, 208);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(504, 8);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // WizardHostBase
            // 
            this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(520, 251);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.panelPageHost);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnPrevious);
            this.Name = "WizardHostBase";
            this.Text = String.Empty;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Set directly rather than through CloseButtonType, whose setter would return early if
            // the stored type already equals Cancel.
            btnCancel.Text = _cancelButtonText;
            btnCancel.DialogResult = DialogResult.Cancel;

            // The designer neither reads the presets file nor navigates.
            if (!DesignMode)
            {
                // Presets load before the first page is shown, so page 0 can read them in
                // OnNavigatedTo.
                LoadExternalProperties();

                // Pages must be added before Load. With none, NavigateTo throws
                // ArgumentOutOfRangeException.
                Navigate(true);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the specified wizard page.  Page objects are not usable by this
        /// host unless they have been added to it.
        /// </summary>
        /// <param name="page">The wizard page being added.</param>
        public int AddPage(WizardPageBase page)
        {
            if (page == null)
                throw new ArgumentNullException("page");

            // A page belongs to one host only. Adding a page that already has a host throws.
            if (page.ParentHost != null)
			    throw new AllemexException();

            // The page stays hidden until NavigateTo shows it.
            page.Visible = false;
            page.Dock = DockStyle.Fill;
            panelPageHost.Controls.Add(page);
            _pages.Add(page);

            // The returned index is the page's position in Pages, so the third page added gets 2.
            // Navigation uses this number.
            int index = _pages.Count - 1;
            page.SetParentInternal(this, index);

            return index;
        }

        /// <summary>
        /// Sets the enabled/disabled state of a given button.
        /// </summary>
        /// <param name="button">The button to set the state for.</param>
        /// <param name="enabled">The enabled state.</param>
        public void SetButtonEnabledState(WizardHostButton button, bool enabled)
        {
            // Cancel maps to btnCancel, since that one button serves as cancel, close and finish.
            _buttons[(int)button].Enabled = enabled;
        }

        /// <summary>
        /// Enables or disables the next button.
        /// </summary>
        public void EnableNextButton(bool enabled)
        {
            btnNext.Enabled = enabled;
        }

		/// <summary>
		/// Enables or disables the back button.
		/// </summary>
		/// <param name="enabled"></param>
		public void EnableBackButton(bool enabled)
		{
			btnPrevious.Enabled = enabled;
		}

        /// <summary>
        /// Enables or disables the cancel button.
        /// </summary>
        /// <param name="enabled"></param>
        public void EnableCancelButton(bool enabled)
        {
            btnCancel.Enabled = enabled;
        }

        /// <summary>
        /// Causes the Wizard host to navigate forward programmatically if the next button is enabled.
        /// </summary>
        public void NavigateNext()
        {
            // Programmatic forward respects the button state, so it stops on the last page, where
            // btnNext is disabled.
            if (btnNext.Enabled == false)
                return;

            Navigate(true);
        }

		/// <summary>
		/// Causes the current page to remove any personalized data in preparation
		/// for a new installation.
		/// </summary>
        public virtual void ResetDefaults()
        {
        }

        /// <summary>
        /// Causes the Wizard host to navigate backwards programmatically.
        /// </summary>
        public void NavigateBack()
        {
            // Like NavigateNext, this respects the button state, so it stops on the first page.
            if (btnPrevious.Enabled == false)
                return;

            Navigate(false);
        }

        /// <summary>
        /// Clears the navigation history.  Navigating backwards after doing this
        /// can result in unxpected behavior.
        /// </summary>
        public void ClearHistory()
        {
            // With an empty history, Back falls back to the page index just below the current one.
            _pageHistory.Clear();
        }

        #endregion

        #region Event Handling

        private void btnNext_Click(object sender, EventArgs e)
        {
            Navigate(true);
        }

        private void btnPrevious_Click(object sender, EventArgs e)
        {
            Navigate(false);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            CancelInternal();
        }

        #endregion

        #region Navigation
        private void LoadExternalProperties()
        {
            string startupDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            string propFile = Path.Combine(startupDirectory, "installdata.dat");

            if (File.Exists(propFile) == false)
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            // No external resources, such as DTDs or entities, are fetched while the file is
            // parsed.
            doc.XmlResolver = null;

            try
            {
                // A missing, unreadable or malformed file leaves Properties as it was. Only IO,
                // access and XML errors are swallowed here.
                doc.Load(propFile);
            }
            catch (IOException)
            {
                return;
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
            catch (XmlException)
            {
                return;
            }

            // The expected shape is Settings/Properties/Property elements. A missing name or value
            // attribute reads as an empty string.
            XmlNodeList nodes = doc.SelectNodes("Settings/Properties/Property");

            if (nodes != null)
            {
                foreach (XmlElement el in nodes)
                {
                    Properties.SetValue(el.GetAttribute("name"), el.GetAttribute("value"));
                }
            }
        }

        private void CancelInternal()
        {
            // On the last page this button finishes. The page is notified as if moving forward,
            // and neither CanValidate nor OnCanceling is consulted.
            if (_closeButtonType == CloseButtonType.Finish)
            {
                if (_currentPage != null)
                {
                    _currentPage.OnNavigateAway(true);
                }

                DialogResult = btnCancel.DialogResult;

				Close();
            }
            else
            {
                // The host is asked first, then the page, and either one can veto the cancel.
                if (OnCanceling() == false)
                    return;

                if (_currentPage != null && _currentPage.CanCancel() == false)
                    return;

                // Jumping to a cancel page neither calls OnNavigateAway nor records history.
                int pageIndex = CancelPage;

                if (pageIndex == -1)
                {
                    DialogResult = btnCancel.DialogResult;

                    Close();
                }
                else
                    NavigateTo(pageIndex);
            }
        }

        /// <summary>
        /// Allows derived host classes to be informed of a cancel.  If a derived class
        /// does not allow the cancel, return false.
        /// </summary>
        /// <returns>Return true to allow cancel, false to prevent it.</returns>
        protected virtual bool OnCanceling()
        {
            return true;
        }

        /// <summary>
        /// Navigates the Wizard either forward or backwards.
        /// </summary>
        /// <param name="next">True if navigating forward;  false if navigating backwards.</param>
        protected void Navigate(bool next)
        {
            if (_currentPage != null)
            {
                // Only forward moves validate, so Back always leaves a page even when its input is
                // invalid.
                if (next && !_currentPage.CanValidate())
                    return;

                _currentPage.Visible = false;
                _currentPage.OnNavigateAway(next);

                // Only forward moves are pushed, and this happens before NextPage is read. Back
                // pops instead of pushing, so the history always holds the path taken.
                if (next) 
                    _pageHistory.Push(_currentPage.Index);
            }

            int pageIndex;

            if (next)
                pageIndex = NextPage;
            else
                pageIndex = PreviousPage;

            NavigateTo(pageIndex, next);
        }

		private void NavigateTo(int pageIndex)
		{
			if (_currentPage != null && _currentPage.Visible) 
				_currentPage.Visible = false;
			
			NavigateTo(pageIndex, true);
		}

        private void NavigateTo(int pageIndex, bool next)
        {
			// This also catches a NextPage past the last page or a PreviousPage below zero.
			if (pageIndex < 0 || (pageIndex >= _pages.Count))
				throw new ArgumentOutOfRangeException("pageIndex");
            
            _currentPage = _pages[pageIndex];

            // AddPage already placed the page in the panel, so it is re-added only if something
            // removed it.
            if (_currentPage.Parent == null)
            {
                panelPageHost.Controls.Add(_currentPage);
            }

            // This overrides any earlier EnableNextButton or SetButtonEnabledState calls. A page
            // that needs another state must set it in OnNavigatedTo, which runs afterwards.
            btnPrevious.Enabled = (pageIndex > 0);
            btnNext.Enabled = (pageIndex < (_pages.Count - 1));

            // Only the last page turns the cancel button into Finish. Every other page restores
            // Cancel.
            if (pageIndex == _pages.Count - 1)
            {
				// last page
                CloseButtonType = CloseButtonType.Finish;
            }
            else if (_closeButtonType != CloseButtonType.Cancel)
            {
                CloseButtonType = CloseButtonType.Cancel;
            }

            // Have to manually do this to prevent the tab index reordering from focusing 
            // on the wrong control.  This was the only reliable method I could come
            // up with.
            btnNext.Focus();

            // OnNavigatedTo runs before the page becomes visible and after the buttons are set, so
            // the page's own button changes take effect.
            _currentPage.OnNavigatedTo(next);
            _currentPage.Visible = true;

            // A page with an empty title shows DefaultTitle instead.
            if (_currentPage.Title.Length == 0) 
                Text = _defaultTitle;
            else 
                Text = _currentPage.Title;
        }

        #endregion

        #region Host Buttons

        private void ConfigureHostButtons()
        {
			// Size 3 matches the three WizardHostButton values assigned below.
			_buttons = new Button[ 3 ];
            _buttons[(int)WizardHostButton.Next] = btnNext;
            _buttons[(int)WizardHostButton.Back] = btnPrevious;
            _buttons[(int)WizardHostButton.Cancel] = btnCancel;
        }

        #endregion
    }
}
