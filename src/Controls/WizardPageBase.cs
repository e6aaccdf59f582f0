using System;
using System.Windows.Forms;

namespace Allemex.Controls
{
	/// <summary>
	/// Base class for a page hosted in a wizard.
	/// </summary>
	public class WizardPageBase : UserControl
	{
		/// <summary>
		/// Index stays -1, and ParentHost and Properties stay null, until the host calls
		/// SetParentInternal.
		/// </summary>
		private int _index = -1;
		private WizardHostBase _parentHost;
		private WizardPropertiesDictionary _properties;
		private string _title = String.Empty;
		private bool _displayPageDescription = true;
		private string _description = String.Empty;
		private System.Windows.Forms.Label lblPageDescription;
		private System.Windows.Forms.GroupBox grpLabelUnderline;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Gets the parent host for this page.
		/// </summary>
		/// <remarks>
		/// Allows the page to retrieve information about the wizard, including the properties list of the
		/// wizard, and also the value of the current page. Can also inform the wizard about some state-change,
		/// for example, the change of the value property.
		/// </remarks>
		public WizardHostBase ParentHost
		{
			get{ return _parentHost; }
		}

		/// <summary>
		/// Gets or sets the page title.
		/// </summary>
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
			}
		}

		/// <summary>
		/// Gets the set of properties for the wizard.
		/// </summary>
		protected WizardPropertiesDictionary Properties
		{
			get{ return _properties; }
		}

		/// <summary>
		/// Gets or sets whether or not the description of this wizard page should be displayed.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if the description should be displayed; otherwise, <c>false</c>.
		/// </value>
		public bool DisplayDescription
		{
			get
			{
				return _displayPageDescription;
			}
			set
			{
				// Unchanged values return early without touching the controls. The initial true
				// matches the designer, where both controls start visible.
				if (_displayPageDescription == value)
				{
					return;
				}
				_displayPageDescription = value;
				UpdateControlSettings();
			}
		}


		/// <summary>
		/// Gets the index of the current page in the wizard.
		/// </summary>
		public int Index
		{
			get
			{
				return _index;
			}
		}

		/// <summary>
		/// Gets or sets the page description
		/// </summary>
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
				// The label is written directly, so this setter needs InitializeComponent to have
				// run. OnLoad writes the same text again.
				lblPageDescription.Text = _description;
			}
		}

		// Must be parameterless for design-time support
		/// <summary>
		/// Default constructor.
		/// </summary>
		public WizardPageBase()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Overloaded constuructor.
		/// </summary>
		/// <param name="title">The title of the page.</param>
		public WizardPageBase(string title)
		{
			this._title = title;
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblPageDescription = new System.Windows.Forms.Label();
			this.grpLabelUnderline = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// lblPageDescription
			// 
			this.lblPageDescription.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblPageDescription.BackColor = System.Drawing.SystemColors.Control;
			this.lblPageDescription.Location = new System.Drawing.Point(8, 8);
			this.lblPageDescription.Name = "lblPageDescription";
			this.lblPageDescription.Size = new System.Drawing.Size(480, 32);
			this.lblPageDescription.TabIndex = 0;
			// 
			// grpLabelUnderline
			// 
			this.grpLabelUnderline.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.grpLabelUnderline.Location = new System.Drawing.Point(8, 40);
			this.grpLabelUnderline.Name = "grpLabelUnderline";
			this.grpLabelUnderline.Size = new System.Drawing.Size(480, 8);
			this.grpLabelUnderline.TabIndex = 1;
			this.grpLabelUnderline.TabStop = false;
			// 
			// WizardPageBase
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.grpLabelUnderline);
			this.Controls.Add(this.lblPageDescription);
			this.Name = "WizardPageBase";
			this.Size = new System.Drawing.Size(496, 296);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Handles the <see cref="UserControl.OnLoad"/> event of this page.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnLoad( EventArgs e )
		{
			// The description is written before base OnLoad raises Load, so Load handlers see the
			// final text.
			if ( e == null )
			{
				throw new ArgumentNullException( "e" );
			}
			lblPageDescription.Text = _description;
			base.OnLoad( e );
		}

		/// <summary>
		/// Updates the description and label ungerline controls visible state
		/// based on the current <see cref="DisplayDescription"/> value.
		/// </summary>
		private void UpdateControlSettings()
		{
			// The underline box belongs with the label, so both are always shown or hidden
			// together.
			lblPageDescription.Visible = _displayPageDescription;
			grpLabelUnderline.Visible = _displayPageDescription;
		}

		#region Internal Helpers
		internal void SetParentInternal( WizardHostBase parentHost, int index )
		{
			_parentHost = parentHost;
			// parentHost must not be null, since its Properties are read here. The page keeps this
			// dictionary reference for later use.
			_properties = parentHost.Properties;
			_index = index;
		}
		#endregion

		#region Functions that can be overridden to control the wizard page class
		/// <summary>
		/// This function is called by the Wizard class when a user clicks on the cancel button on a wizard
		/// page. If this function returns false then the wizard will not cancel, otherwise it will call
		/// <see cref="WizardHostBase.OnCancelClick"/>, which will fire
        /// <see cref="WizardHostBase.Cancel"/>
		/// </summary>
		/// <returns><c>true</c> to allow the cancel operation; otherwise, <c>false</c>.</returns>
		public virtual bool CanCancel()
		{
			// The default lets every cancel through. Override and return false to keep the wizard
			// open.
			return true;
		}

		/// <summary>
		/// This function is called by the Wizard when the user navigates away from a wizard page, to
		/// let the page validate its contents. A wizard page should perform any necessary validation
		/// checks in this function.
		/// </summary>
		/// <returns><c>true</c> if the page is valid; otherwise, <c>false</c>.</returns>
		public virtual bool CanValidate()
		{
			// The default accepts the page, so a page without an override raises no validation
			// objection.
			return true;
		}

		/// <summary>
		/// This function is called by the Wizard class when the user clicks on the next or back buttons
		/// (on page 2 onwards), along with the wizard calling a <see cref="CanValidate"/> on this page.
		/// If <see cref="CanValidate"/> returns true on each page, or the user has chosen to finish the
		/// wizard, then the wizard will call <see cref="OnNavigateAway"/> on each wizard after all the
		/// <see cref="CanValidate"/> functions have been called.
		/// </summary>
		/// <param name="next"><c>true</c> if the user heading to the next page; <c>false</c> if the user is 
		/// heading to back.</param>
		public virtual void OnNavigateAway( bool next )
		{
		}

		/// <summary>
		/// This function is called by the Wizard method when the user clicks on the next or back buttons
		/// (on page 2 onwards) and each page has already had <see cref="CanValidate"/> and
		/// <see cref="OnNavigateAway"/> called. This function is then called on the page that is
		/// navigated to.
		/// </summary>
		/// <param name="next"><c>true</c> if the user heading to the next page; <c>false</c> if the user is 
		/// heading to back.</param>
		public virtual void OnNavigatedTo( bool next )
		{
		}
		#endregion
	}
}
