using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using IXREFEN.ALRAVIA.WinUI.BaseForms;
using IXREFEN.ALRAVIA.CommandManagement;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
	/// <summary>
	/// About dialog.
	/// </summary>
	public class AboutForm : IXREFEN.ALRAVIA.WinUI.BaseForms.BaseDialogForm
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblCompany;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblByComp;
		private System.Windows.Forms.Label lblSoftware;
		private System.Windows.Forms.Label lblAllRights;
		private System.Windows.Forms.GroupBox gbSeparator;
		private System.Windows.Forms.LinkLabel llblCompanyWebSite;
		private System.Windows.Forms.PictureBox pbLogo;
 
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        #region AboutForm constructor, destructor and initialization

        /// <summary>
		/// The constructor
		/// </summary>
		public AboutForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean-up any resources being used
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			// Only a call from Dispose() frees the designer components; a finalizer call skips
			// managed objects, and the base is disposed either way.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCompany = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.lblByComp = new System.Windows.Forms.Label();
			this.lblSoftware = new System.Windows.Forms.Label();
			this.lblAllRights = new System.Windows.Forms.Label();
			this.llblCompanyWebSite = new System.Windows.Forms.LinkLabel();
			this.gbSeparator = new System.Windows.Forms.GroupBox();
			this.pbLogo = new System.Windows.Forms.PictureBox();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.BackColor = System.Drawing.SystemColors.Control;
			this.pnlButtons.Location = new System.Drawing.Point(0, 264);
			this.pnlButtons.Size = new System.Drawing.Size(346, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(136, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(248, 8);
			this.btnCancel.Visible = false;
			// 
			// lblTitle
			// 
			this.lblTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTitle.Location = new System.Drawing.Point(88, 80);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(246, 18);
			this.lblTitle.TabIndex = 2;
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblVersion
			// 
			this.lblVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblVersion.Location = new System.Drawing.Point(88, 120);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(248, 18);
			this.lblVersion.TabIndex = 3;
			this.lblVersion.Tag = "";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblCompany
			// 
			this.lblCompany.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCompany.Location = new System.Drawing.Point(88, 144);
			this.lblCompany.Name = "lblCompany";
			this.lblCompany.Size = new System.Drawing.Size(248, 18);
			this.lblCompany.TabIndex = 4;
			this.lblCompany.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblCopyright
			// 
			this.lblCopyright.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCopyright.Location = new System.Drawing.Point(88, 216);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(246, 18);
			this.lblCopyright.TabIndex = 5;
			this.lblCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblByComp
			// 
			this.lblByComp.Location = new System.Drawing.Point(88, 96);
			this.lblByComp.Name = "lblByComp";
			this.lblByComp.Size = new System.Drawing.Size(248, 18);
			this.lblByComp.TabIndex = 6;
			this.lblByComp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblSoftware
			// 
			this.lblSoftware.Location = new System.Drawing.Point(88, 160);
			this.lblSoftware.Name = "lblSoftware";
			this.lblSoftware.Size = new System.Drawing.Size(246, 18);
			this.lblSoftware.TabIndex = 7;
			this.lblSoftware.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblAllRights
			// 
			this.lblAllRights.Location = new System.Drawing.Point(88, 232);
			this.lblAllRights.Name = "lblAllRights";
			this.lblAllRights.Size = new System.Drawing.Size(248, 18);
			this.lblAllRights.TabIndex = 8;
			this.lblAllRights.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// llblCompanyWebSite
			// 
			this.llblCompanyWebSite.Location = new System.Drawing.Point(88, 184);
			this.llblCompanyWebSite.Name = "llblCompanyWebSite";
			this.llblCompanyWebSite.Size = new System.Drawing.Size(235, 18);
			this.llblCompanyWebSite.TabIndex = 9;
			this.llblCompanyWebSite.TabStop = true;
			this.llblCompanyWebSite.Text = "http://www.vendor.example";
			this.llblCompanyWebSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnCompanyWebSite_LinkClicked);
			// 
			// gbSeparator
			// 
			this.gbSeparator.Location = new System.Drawing.Point(0, 256);
			this.gbSeparator.Name = "gbSeparator";
			this.gbSeparator.Size = new System.Drawing.Size(346, 8);
			this.gbSeparator.TabIndex = 10;
			this.gbSeparator.TabStop = false;
			// 
			// pbLogo
			// 
			this.pbLogo.Image = ((System.Drawing.Image)(resources.GetObject("pbLogo.Image")));
			this.pbLogo.Location = new System.Drawing.Point(16, 0);
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.Size = new System.Drawing.Size(320, 80);
			this.pbLogo.TabIndex = 11;
			this.pbLogo.TabStop = false;
			// 
			// AboutForm
			// 
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.btnOKNext;
			this.ClientSize = new System.Drawing.Size(346, 304);
			this.Controls.Add(this.pbLogo);
			this.Controls.Add(this.gbSeparator);
			this.Controls.Add(this.llblCompanyWebSite);
			this.Controls.Add(this.lblAllRights);
			this.Controls.Add(this.lblSoftware);
			this.Controls.Add(this.lblByComp);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.lblCompany);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblTitle);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "AboutForm";
			this.Text = "About";
			this.Controls.SetChildIndex(this.lblTitle, 0);
			this.Controls.SetChildIndex(this.lblVersion, 0);
			this.Controls.SetChildIndex(this.lblCompany, 0);
			this.Controls.SetChildIndex(this.lblCopyright, 0);
			this.Controls.SetChildIndex(this.lblByComp, 0);
			this.Controls.SetChildIndex(this.lblSoftware, 0);
			this.Controls.SetChildIndex(this.lblAllRights, 0);
			this.Controls.SetChildIndex(this.llblCompanyWebSite, 0);
			this.Controls.SetChildIndex(this.gbSeparator, 0);
			this.Controls.SetChildIndex(this.pbLogo, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
			this.ResumeLayout(false);

		}

        /// <summary>
        /// Override this to customize input controls for command targets in descendant forms 
        /// </summary>
        protected override void InitializeCommandManager()
        {
            // instantiate the command
            CommandManager.Commands.Add(new Command("OK", null, new Command.UpdateHandler(this.UpdateCommandOK)));

            // add control references to the AvailableTargets for the command to update
            CommandManager.Commands["OK"].CommandInstances.Add(new Object[] { this.btnOKNext });
        }

        #endregion

        #region Command Update Handlers

        /// <summary>
        /// OK command update
        /// </summary>
        /// <param name="cmd">Reference to the command object that caused the update (this can be null or be an extra before the command is actually instantiated)</param>
        protected override void UpdateCommandOK(Command cmd)
        {
            // The dialog has no input to check, so OK stays enabled whenever the command manager
            // refreshes it.
            this.btnOKNext.Enabled = true;
        }

        #endregion

        /// <summary>
		/// Form_Load event handler
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// A single handler covers all label text, so an error partway through leaves the
			// labels after that point blank, but the form still loads.
			try
			{
				// set the version #
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
				// GetExecutingAssembly is the assembly holding AboutForm. If it lacks one of these
				// attributes, indexing [0] throws IndexOutOfRangeException, which the catch below
				// reports.
				System.Reflection.AssemblyTitleAttribute myApplicationTitle = (System.Reflection.AssemblyTitleAttribute)myAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false)[0];
				System.Reflection.AssemblyCompanyAttribute myCompany = (System.Reflection.AssemblyCompanyAttribute)myAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false)[0];
				System.Reflection.AssemblyCopyrightAttribute myCopyright = (System.Reflection.AssemblyCopyrightAttribute)myAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0];
				System.Reflection.AssemblyTrademarkAttribute myTrademark = (System.Reflection.AssemblyTrademarkAttribute)myAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyTrademarkAttribute), false)[0];
				
				// The version shown comes from the add-in, not from this assembly's version
				// attribute.
				Object myVersion = Connect.HHCAddin.AddinVersion;

				// The application title.
				this.lblTitle.Text = myApplicationTitle.Title;
				// The Byline
				this.lblByComp.Text = "by "+myTrademark.Trademark;
				// The application's version.
				this.lblVersion.Text = "Version: "+ myVersion.ToString();
				// The this assembly's copyright.
				this.lblCompany.Text = "Software components copyright ©";
				// software copyright byline
				this.lblSoftware.Text = "by "+myTrademark.Trademark;
				// software copyright
				this.lblCopyright.Text = myCopyright.Copyright;
				// software rights reserved copyright
				this.lblAllRights.Text = "All rights reserved.";
			}
			catch(Exception error)
			{
                // The failure is shown with an "initAboutTab: " prefix and is not rethrown, so the
                // dialog still opens.
                GlobalUtils.Message("initAboutTab: "+error.Message);
			}

			// The base load runs after the labels are set, and the title is set after the base
			// load.
			base.OnForm_Load(sender, e);

			// set the form title
			this.SetFormTitle();

			// Set last so the OK button ends up enabled whatever the base load or the command
			// updates did before.
			this.btnOKNext.Enabled = true; // force to be enabled
		}

		/// <summary>
		/// Handles clicks on the company web-site link
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
		private void OnCompanyWebSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			GlobalUtils.ProcessStart(this.llblCompanyWebSite.Text);
		}

        /// <summary>
        /// Not needed
        /// </summary>
        protected override void SaveFormData()
        { }

        /// <summary>
        /// Not needed
        /// </summary>
        /// <returns></returns>
        protected override bool ValidateFormData(){ return true;}
	}
}
