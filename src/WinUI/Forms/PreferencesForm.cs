/*
 * Shows the add-in's preferences and writes them back into the AddinSettings object passed to the
 * constructor. OnForm_Load fills the server URL, logging options, check boxes and the three
 * sync-schedule combo boxes from those settings. Only after that does it set m_isFormInitialized,
 * so the change events raised during filling do not enable OK. Each later edit enables OK, and
 * proxy changes are held in m_proxySettings until saving. ValidateFormData rejects a schedule
 * where nothing syncs and an empty server URL, and SaveFormData copies the control values, the
 * schedule and any new proxy back into the settings.
 */
#region Using directives

using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using IXREFEN.ALRAVIA;
using IXREFEN.ALRAVIA.Shared;
using log4net;

using IXREFEN.ALRAVIA.Controllers;
using IXREFEN.ALRAVIA.WinUI.BaseForms;
#endregion


namespace IXREFEN.ALRAVIA.WinUI.Forms
{
    /// <summary>
    /// Summary description for PreferencesForm.
    /// </summary>
    public class PreferencesForm : BaseDialogForm
    {
		#region Fields
		/// <summary>
		/// Static logger, so the static OnSyncDataInfo_Click can also write to it.
		/// </summary>
		private static readonly ILog log = Connect.logAddin;

        private Addin hho;
		private AddinSettings m_hhoAddinSettings;
		/// <summary>
		/// Stays null unless the proxy dialog returned OK; SaveFormData copies it only when it is
		/// non-null.
		/// </summary>
		private ProxySettings m_proxySettings;
        private Password m_MUPPassword;

        /// <summary>
        /// False while InitPreferences fills the controls, so EnableControls ignores the change
        /// events it triggers; OnForm_Load sets it to true at the end.
        /// </summary>
        private bool m_isFormInitialized = false;
		#endregion

		#region GUI Controls
		private System.Windows.Forms.Label lblURL;
		private System.Windows.Forms.Button btnProxySettings;
        private System.Windows.Forms.GroupBox gbSecureSyncServer;
		private System.Windows.Forms.TextBox tbServerURL;
		private System.Windows.Forms.GroupBox gbExtensiveLogFiles;
		private System.Windows.Forms.Button btnLogFilesLocationBrowse;
		private System.Windows.Forms.TextBox tbLogFilesLocation;
		private System.Windows.Forms.Label lblLocation;
		private System.Windows.Forms.CheckBox cbEnableExtensiveLogFiles;
		private System.Windows.Forms.FolderBrowserDialog fbdLogFilesLocation;
        private System.Windows.Forms.Button btnSyncDataInfo;
		private System.Windows.Forms.GroupBox gbSyncSchedule;
        private System.Windows.Forms.ComboBox cmbWeekends;
        private System.Windows.Forms.ComboBox cmbNightTime;
        private System.Windows.Forms.ComboBox cmbDayTime;
        private System.Windows.Forms.Label lblWeekends;
        private System.Windows.Forms.Label lblWeeknights;
        private System.Windows.Forms.Label lblWeekday;
        private System.Windows.Forms.Label lblWeekendsHours;
        private System.Windows.Forms.Label lblWeeknightsHours;
        private System.Windows.Forms.Label lblWeekdaysHours;
		private System.Windows.Forms.CheckBox cbDeleteFromOutlook;
        private System.Windows.Forms.CheckBox cbSyncPrivateData;
        private System.Windows.Forms.OpenFileDialog ofdLogFile;
		private System.ComponentModel.IContainer components;
        #endregion

		#region Constructor & Destructor

        public PreferencesForm(AddinSettings addinSettings)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

            //
            // Initialize fields
            //
            this.hho = Connect.HHCAddin;
            this.m_hhoAddinSettings = addinSettings;

            // The add-in now holds a reference to this form through the event until Dispose
            // removes the handler.
            hho.ConfigurationUpdated += new DelegateConfigurationUpdated(OnConfigurationUpdated);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (disposing)
			{
				// A new delegate instance still removes the handler, because delegates compare
				// equal when their target and method match.
				hho.ConfigurationUpdated -= new DelegateConfigurationUpdated(OnConfigurationUpdated);
			}
			base.Dispose(disposing);
		}
		#endregion


		#region Windows Forms Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferencesForm));
			this.gbSecureSyncServer = new System.Windows.Forms.GroupBox();
			this.tbServerURL = new System.Windows.Forms.TextBox();
			this.lblURL = new System.Windows.Forms.Label();
			this.btnProxySettings = new System.Windows.Forms.Button();
			this.gbExtensiveLogFiles = new System.Windows.Forms.GroupBox();
			this.btnLogFilesLocationBrowse = new System.Windows.Forms.Button();
			this.tbLogFilesLocation = new System.Windows.Forms.TextBox();
			this.lblLocation = new System.Windows.Forms.Label();
			this.cbEnableExtensiveLogFiles = new System.Windows.Forms.CheckBox();
			this.fbdLogFilesLocation = new System.Windows.Forms.FolderBrowserDialog();
			this.gbSyncSchedule = new System.Windows.Forms.GroupBox();
			this.lblWeekendsHours = new System.Windows.Forms.Label();
			this.lblWeeknightsHours = new System.Windows.Forms.Label();
			this.lblWeekdaysHours = new System.Windows.Forms.Label();
			this.cmbWeekends = new System.Windows.Forms.ComboBox();
			this.cmbNightTime = new System.Windows.Forms.ComboBox();
			this.cmbDayTime = new System.Windows.Forms.ComboBox();
			this.lblWeekends = new System.Windows.Forms.Label();
			this.lblWeeknights = new System.Windows.Forms.Label();
			this.lblWeekday = new System.Windows.Forms.Label();
			this.btnSyncDataInfo = new System.Windows.Forms.Button();
			this.cbDeleteFromOutlook = new System.Windows.Forms.CheckBox();
			this.cbSyncPrivateData = new System.Windows.Forms.CheckBox();
			this.ofdLogFile = new System.Windows.Forms.OpenFileDialog();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.gbSecureSyncServer.SuspendLayout();
			this.gbExtensiveLogFiles.SuspendLayout();
			this.gbSyncSchedule.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnSyncDataInfo);
			this.pnlButtons.Location = new System.Drawing.Point(0, 360);
			this.pnlButtons.Size = new System.Drawing.Size(402, 40);
			this.pnlButtons.Controls.SetChildIndex(this.btnSyncDataInfo, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnOKNext, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnCancel, 0);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(228, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(309, 8);
			// 
			// gbSecureSyncServer
			// 
			this.gbSecureSyncServer.Controls.Add(this.tbServerURL);
			this.gbSecureSyncServer.Controls.Add(this.lblURL);
			this.gbSecureSyncServer.Controls.Add(this.btnProxySettings);
			this.gbSecureSyncServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbSecureSyncServer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gbSecureSyncServer.Location = new System.Drawing.Point(16, 8);
			this.gbSecureSyncServer.Name = "gbSecureSyncServer";
			this.gbSecureSyncServer.Size = new System.Drawing.Size(368, 87);
			this.gbSecureSyncServer.TabIndex = 1;
			this.gbSecureSyncServer.TabStop = false;
			this.gbSecureSyncServer.Text = "Secure sync server";
			// 
			// tbServerURL
			// 
			this.tbServerURL.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbServerURL.Location = new System.Drawing.Point(96, 22);
			this.tbServerURL.Name = "tbServerURL";
			this.tbServerURL.Size = new System.Drawing.Size(256, 21);
			this.tbServerURL.TabIndex = 1;
			this.tbServerURL.TextChanged += new System.EventHandler(this.OnServerURL_TextChanged);
			// 
			// lblURL
			// 
			this.lblURL.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblURL.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblURL.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblURL.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblURL.Location = new System.Drawing.Point(8, 23);
			this.lblURL.Name = "lblURL";
			this.lblURL.Size = new System.Drawing.Size(80, 19);
			this.lblURL.TabIndex = 0;
			this.lblURL.Text = "Server URL:";
			this.lblURL.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnProxySettings
			// 
			this.btnProxySettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnProxySettings.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnProxySettings.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnProxySettings.Location = new System.Drawing.Point(277, 56);
			this.btnProxySettings.Name = "btnProxySettings";
			this.btnProxySettings.Size = new System.Drawing.Size(75, 23);
			this.btnProxySettings.TabIndex = 2;
			this.btnProxySettings.Text = "&Proxy...";
			this.btnProxySettings.Click += new System.EventHandler(this.OnProxySettings_Click);
			// 
			// gbExtensiveLogFiles
			// 
			this.gbExtensiveLogFiles.Controls.Add(this.btnLogFilesLocationBrowse);
			this.gbExtensiveLogFiles.Controls.Add(this.tbLogFilesLocation);
			this.gbExtensiveLogFiles.Controls.Add(this.lblLocation);
			this.gbExtensiveLogFiles.Controls.Add(this.cbEnableExtensiveLogFiles);
			this.gbExtensiveLogFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbExtensiveLogFiles.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.gbExtensiveLogFiles.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gbExtensiveLogFiles.Location = new System.Drawing.Point(16, 101);
			this.gbExtensiveLogFiles.Name = "gbExtensiveLogFiles";
			this.gbExtensiveLogFiles.Size = new System.Drawing.Size(368, 85);
			this.gbExtensiveLogFiles.TabIndex = 2;
			this.gbExtensiveLogFiles.TabStop = false;
			this.gbExtensiveLogFiles.Text = "Log files";
			// 
			// btnLogFilesLocationBrowse
			// 
			this.btnLogFilesLocationBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnLogFilesLocationBrowse.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnLogFilesLocationBrowse.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnLogFilesLocationBrowse.Location = new System.Drawing.Point(328, 47);
			this.btnLogFilesLocationBrowse.Name = "btnLogFilesLocationBrowse";
			this.btnLogFilesLocationBrowse.Size = new System.Drawing.Size(24, 23);
			this.btnLogFilesLocationBrowse.TabIndex = 6;
			this.btnLogFilesLocationBrowse.Text = "...";
			this.btnLogFilesLocationBrowse.Click += new System.EventHandler(this.OnLogFilesLocationBrowse_Click);
			// 
			// tbLogFilesLocation
			// 
			this.tbLogFilesLocation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbLogFilesLocation.Location = new System.Drawing.Point(96, 48);
			this.tbLogFilesLocation.Name = "tbLogFilesLocation";
			this.tbLogFilesLocation.ReadOnly = true;
			this.tbLogFilesLocation.Size = new System.Drawing.Size(224, 21);
			this.tbLogFilesLocation.TabIndex = 5;
			// 
			// lblLocation
			// 
			this.lblLocation.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblLocation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblLocation.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblLocation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblLocation.Location = new System.Drawing.Point(6, 49);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(82, 18);
			this.lblLocation.TabIndex = 4;
			this.lblLocation.Text = "Location:";
			this.lblLocation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbEnableExtensiveLogFiles
			// 
			this.cbEnableExtensiveLogFiles.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbEnableExtensiveLogFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbEnableExtensiveLogFiles.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbEnableExtensiveLogFiles.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cbEnableExtensiveLogFiles.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbEnableExtensiveLogFiles.Location = new System.Drawing.Point(96, 24);
			this.cbEnableExtensiveLogFiles.Name = "cbEnableExtensiveLogFiles";
			this.cbEnableExtensiveLogFiles.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbEnableExtensiveLogFiles.Size = new System.Drawing.Size(243, 18);
			this.cbEnableExtensiveLogFiles.TabIndex = 0;
			this.cbEnableExtensiveLogFiles.Text = "Enable extensive logging";
			this.cbEnableExtensiveLogFiles.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbEnableExtensiveLogFiles.CheckedChanged += new System.EventHandler(this.OnEnableExtensiveLogFiles_CheckedChanged);
			// 
			// fbdLogFilesLocation
			// 
			this.fbdLogFilesLocation.ShowNewFolderButton = false;
			// 
			// gbSyncSchedule
			// 
			this.gbSyncSchedule.Controls.Add(this.lblWeekendsHours);
			this.gbSyncSchedule.Controls.Add(this.lblWeeknightsHours);
			this.gbSyncSchedule.Controls.Add(this.lblWeekdaysHours);
			this.gbSyncSchedule.Controls.Add(this.cmbWeekends);
			this.gbSyncSchedule.Controls.Add(this.cmbNightTime);
			this.gbSyncSchedule.Controls.Add(this.cmbDayTime);
			this.gbSyncSchedule.Controls.Add(this.lblWeekends);
			this.gbSyncSchedule.Controls.Add(this.lblWeeknights);
			this.gbSyncSchedule.Controls.Add(this.lblWeekday);
			this.gbSyncSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbSyncSchedule.Location = new System.Drawing.Point(16, 192);
			this.gbSyncSchedule.Name = "gbSyncSchedule";
			this.gbSyncSchedule.Size = new System.Drawing.Size(368, 100);
			this.gbSyncSchedule.TabIndex = 3;
			this.gbSyncSchedule.TabStop = false;
			this.gbSyncSchedule.Text = "Sync schedule";
			// 
			// lblWeekendsHours
			// 
			this.lblWeekendsHours.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWeekendsHours.Location = new System.Drawing.Point(204, 75);
			this.lblWeekendsHours.Name = "lblWeekendsHours";
			this.lblWeekendsHours.Size = new System.Drawing.Size(142, 18);
			this.lblWeekendsHours.TabIndex = 8;
			this.lblWeekendsHours.Text = "(6:01 PM Fri - 6:59 AM Mon)";
			this.lblWeekendsHours.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblWeeknightsHours
			// 
			this.lblWeeknightsHours.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWeeknightsHours.Location = new System.Drawing.Point(204, 50);
			this.lblWeeknightsHours.Name = "lblWeeknightsHours";
			this.lblWeeknightsHours.Size = new System.Drawing.Size(154, 18);
			this.lblWeeknightsHours.TabIndex = 7;
			this.lblWeeknightsHours.Text = "(6:01 PM - 6:59 AM Mon-Thu)";
			this.lblWeeknightsHours.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblWeekdaysHours
			// 
			this.lblWeekdaysHours.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWeekdaysHours.Location = new System.Drawing.Point(204, 27);
			this.lblWeekdaysHours.Name = "lblWeekdaysHours";
			this.lblWeekdaysHours.Size = new System.Drawing.Size(148, 18);
			this.lblWeekdaysHours.TabIndex = 6;
			this.lblWeekdaysHours.Text = "(7:00 AM - 6:00 PM Mon-Fri)";
			this.lblWeekdaysHours.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbWeekends
			// 
			this.cmbWeekends.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmbWeekends.FormattingEnabled = true;
			this.cmbWeekends.Location = new System.Drawing.Point(77, 73);
			this.cmbWeekends.Name = "cmbWeekends";
			this.cmbWeekends.Size = new System.Drawing.Size(121, 21);
			this.cmbWeekends.TabIndex = 5;
			this.cmbWeekends.SelectedValueChanged += new System.EventHandler(this.OnWeekends_SelectedValueChanged);
			// 
			// cmbNightTime
			// 
			this.cmbNightTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmbNightTime.FormattingEnabled = true;
			this.cmbNightTime.Location = new System.Drawing.Point(77, 48);
			this.cmbNightTime.Name = "cmbNightTime";
			this.cmbNightTime.Size = new System.Drawing.Size(121, 21);
			this.cmbNightTime.TabIndex = 4;
			this.cmbNightTime.SelectedValueChanged += new System.EventHandler(this.OnNightTime_SelectedValueChanged);
			// 
			// cmbDayTime
			// 
			this.cmbDayTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmbDayTime.FormattingEnabled = true;
			this.cmbDayTime.Location = new System.Drawing.Point(77, 25);
			this.cmbDayTime.Name = "cmbDayTime";
			this.cmbDayTime.Size = new System.Drawing.Size(121, 21);
			this.cmbDayTime.TabIndex = 3;
			this.cmbDayTime.SelectedValueChanged += new System.EventHandler(this.OnDayTime_SelectedValueChanged);
			// 
			// lblWeekends
			// 
			this.lblWeekends.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWeekends.Location = new System.Drawing.Point(8, 75);
			this.lblWeekends.Name = "lblWeekends";
			this.lblWeekends.Size = new System.Drawing.Size(68, 18);
			this.lblWeekends.TabIndex = 2;
			this.lblWeekends.Text = "Weekends:";
			this.lblWeekends.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblWeeknights
			// 
			this.lblWeeknights.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWeeknights.Location = new System.Drawing.Point(8, 50);
			this.lblWeeknights.Name = "lblWeeknights";
			this.lblWeeknights.Size = new System.Drawing.Size(68, 18);
			this.lblWeeknights.TabIndex = 1;
			this.lblWeeknights.Text = "Weeknights:";
			this.lblWeeknights.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblWeekday
			// 
			this.lblWeekday.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWeekday.Location = new System.Drawing.Point(8, 27);
			this.lblWeekday.Name = "lblWeekday";
			this.lblWeekday.Size = new System.Drawing.Size(68, 18);
			this.lblWeekday.TabIndex = 0;
			this.lblWeekday.Text = "Weekdays:";
			this.lblWeekday.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnSyncDataInfo
			// 
			this.btnSyncDataInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSyncDataInfo.Location = new System.Drawing.Point(16, 8);
			this.btnSyncDataInfo.Name = "btnSyncDataInfo";
			this.btnSyncDataInfo.Size = new System.Drawing.Size(88, 23);
			this.btnSyncDataInfo.TabIndex = 2;
			this.btnSyncDataInfo.Text = "Sync Data Info";
			this.btnSyncDataInfo.UseVisualStyleBackColor = true;
			this.btnSyncDataInfo.Click += new System.EventHandler(OnSyncDataInfo_Click);
			// 
			// cbDeleteFromOutlook
			// 
			this.cbDeleteFromOutlook.AutoSize = true;
			this.cbDeleteFromOutlook.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDeleteFromOutlook.Location = new System.Drawing.Point(12, 307);
			this.cbDeleteFromOutlook.Name = "cbDeleteFromOutlook";
			this.cbDeleteFromOutlook.Size = new System.Drawing.Size(293, 18);
			this.cbDeleteFromOutlook.TabIndex = 4;
			this.cbDeleteFromOutlook.Text = "DELETE from MS Outlook when deleting from Handheld";
			this.cbDeleteFromOutlook.UseVisualStyleBackColor = true;
			this.cbDeleteFromOutlook.CheckedChanged += new System.EventHandler(this.OnDeleteFromOutlook_CheckedChanged);
			// 
			// cbSyncPrivateData
			// 
			this.cbSyncPrivateData.AutoSize = true;
			this.cbSyncPrivateData.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSyncPrivateData.Location = new System.Drawing.Point(12, 330);
			this.cbSyncPrivateData.Name = "cbSyncPrivateData";
			this.cbSyncPrivateData.Size = new System.Drawing.Size(117, 18);
			this.cbSyncPrivateData.TabIndex = 5;
			this.cbSyncPrivateData.Text = "Sync private data";
			this.cbSyncPrivateData.UseVisualStyleBackColor = true;
			this.cbSyncPrivateData.CheckedChanged += new System.EventHandler(this.OnSyncPrivateData_CheckedChanged);
			// 
			// ofdLogFile
			// 
			this.ofdLogFile.FileName = "openFileDialog1";
			// 
			// PreferencesForm
			// 
			this.ClientSize = new System.Drawing.Size(402, 400);
			this.Controls.Add(this.cbSyncPrivateData);
			this.Controls.Add(this.cbDeleteFromOutlook);
			this.Controls.Add(this.gbSyncSchedule);
			this.Controls.Add(this.gbExtensiveLogFiles);
			this.Controls.Add(this.gbSecureSyncServer);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PreferencesForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Preferences";
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.Controls.SetChildIndex(this.gbSecureSyncServer, 0);
			this.Controls.SetChildIndex(this.gbExtensiveLogFiles, 0);
			this.Controls.SetChildIndex(this.gbSyncSchedule, 0);
			this.Controls.SetChildIndex(this.cbDeleteFromOutlook, 0);
			this.Controls.SetChildIndex(this.cbSyncPrivateData, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.gbSecureSyncServer.ResumeLayout(false);
			this.gbSecureSyncServer.PerformLayout();
			this.gbExtensiveLogFiles.ResumeLayout(false);
			this.gbExtensiveLogFiles.PerformLayout();
			this.gbSyncSchedule.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion
      
        #region Configuration updated event handler
       
        private void OnConfigurationUpdated(object sender, ControllerDataUpdatedArgs e)
        {
        }

        #endregion

        #region Event handlers

        protected override void OnForm_Load(object sender, System.EventArgs e)
        {
            // This runs before the base load and before the initialized flag is set, so filling
            // the controls does not count as an edit.
            InitPreferences();
			base.OnForm_Load (sender, e);

            SetFormTitle();
            m_isFormInitialized = true;
        }
		#endregion


		#region Overridden implementation

        /// <summary>
        /// Returns the form's direct children: the group boxes, the two check boxes and the button
        /// panel, not the controls nested inside the group boxes.
        /// </summary>
        protected override Control.ControlCollection EditableControls
        {
            get 
            {
                return this.Controls;
            }
        }

        protected override string DialogAbortedWarningMessage
        {
            get { return m_ResManager.GetString("warn.changes.discarded"); }
        }
        
        /// <summary>
        /// Does nothing until the form is initialized. It only toggles OK, and every call shown
        /// passes true.
        /// </summary>
        private void EnableControls(bool enabled)
        {
            if (m_isFormInitialized)
            {
                btnOKNext.Enabled = enabled;
            }
        }
        #endregion

		#region Private area
		//
		// 1. Event Handling
		// -----------------
        //

        private void InitPreferences()
        {
            log.Debug( "initAdministrativeOptionsPage" );

            // Controls are filled from m_hhoAddinSettings, the object the caller passed in, which
            // SaveFormData later writes back to.
            tbServerURL.Text = m_hhoAddinSettings.HHCServer;
            cbEnableExtensiveLogFiles.Checked = m_hhoAddinSettings.CreateExtensiveLogFiles;
            tbLogFilesLocation.Text = m_hhoAddinSettings.LogFilesLocation;
			cbDeleteFromOutlook.Checked = m_hhoAddinSettings.DeleteFromOutlook;
            cbSyncPrivateData.Checked = m_hhoAddinSettings.SendPrivateData; 

            InitSyncSchedule();

            log.Debug( "/initAdministrativeOptionsPage" );
        }
		
		#region GUI events
		private void OnProxySettings_Click(object sender, System.EventArgs e)
		{
            try
            {
                // The dialog starts from the proxy in hho.AddinSettings, not from
                // m_hhoAddinSettings or from a proxy chosen earlier in this session.
                ProxySettingsForm proxySettingsForm = new ProxySettingsForm(hho.AddinSettings.Proxy);
                
                if (proxySettingsForm.ShowDialog() == DialogResult.OK)
                {
                    m_proxySettings = proxySettingsForm.ProxySettings;
                    // Marks the form dirty explicitly, because a proxy change alters no control on
                    // this form.
                    IsFormDirty = true;
                    EnableControls(true);
                }

                proxySettingsForm.Dispose();
                
            }
            catch (Exception ex)
            {
                GlobalUtils.Message(ex.Message, MessageBoxIcon.Exclamation);		
            }
		}

		private void OnLogFilesLocationBrowse_Click(object sender, System.EventArgs e)
		{
            // This opens a file picker in the directory of the current log file and shows the
            // chosen file in Notepad. It never changes tbLogFilesLocation.
            ofdLogFile.InitialDirectory = Path.GetDirectoryName(Connect.HHCLogFilePath);
            ofdLogFile.FileName = "alravia.log";
            if (ofdLogFile.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    Process p = new Process();
                    p.EnableRaisingEvents = false;
                    p.StartInfo.FileName = "notepad";
                    p.StartInfo.Arguments = ofdLogFile.FileName;
                    p.Start();
                    // Disposing releases only the Process object; Notepad keeps running.
                    p.Dispose();
                }
                catch (Exception ex)
                {
                    Util.MessageBox(ex.Message, MessageBoxIcon.Exclamation);
                }
            }
		}	
		#endregion


		#region various support routines
		protected override void SaveFormData()
		{
			m_hhoAddinSettings.HHCServer = tbServerURL.Text;
			m_hhoAddinSettings.CreateExtensiveLogFiles = cbEnableExtensiveLogFiles.Checked;
			m_hhoAddinSettings.LogFilesLocation = tbLogFilesLocation.Text;

            Config config = m_hhoAddinSettings.ConfigData;

            // When none of the three combos has a selected value, each interval is resolved from
            // the combo's selected index through SetSyncIntervals.
            if( ( cmbDayTime.SelectedValue == null ) &&
                ( cmbNightTime.SelectedValue == null ) && 
                ( cmbWeekends.SelectedValue == null ) )
            {
                //save all as defaults.
                config.SyncSchedule.setWeekdayMorn( SetSyncIntervals( SyncSchedule.WeekdayDay ) );
                config.SyncSchedule.setWeekdayEve( SetSyncIntervals( SyncSchedule.WeekdayNight ) );
                config.SyncSchedule.setWeekend( SetSyncIntervals( SyncSchedule.Weekend ) );
            }
            else
            {
                // SelectedValue holds the Minutes of the chosen SyncInterval. Convert.ToInt16
                // turns a null value into 0.
                config.SyncSchedule.setWeekdayMorn( Convert.ToInt16( cmbDayTime.SelectedValue ) );
                config.SyncSchedule.setWeekdayEve(Convert.ToInt16( cmbNightTime.SelectedValue )); 
                config.SyncSchedule.setWeekend( Convert.ToInt16( cmbWeekends.SelectedValue ) );
            }

            if( m_proxySettings != null )
            {
                m_hhoAddinSettings.Proxy = m_proxySettings;
            }

            // The Config object read above is assigned back after its SyncSchedule has been
            // changed.
            m_hhoAddinSettings.ConfigData = config;
			m_hhoAddinSettings.DeleteFromOutlook = cbDeleteFromOutlook.Checked;
            m_hhoAddinSettings.SendPrivateData = cbSyncPrivateData.Checked;

            // Called last, after every setting has been copied.
            base.SaveFormData();
		}

        /// <summary>
        /// Maps a combo's selected index to the key at the same index in SyncSchedulesList. It
        /// writes that key back as the combo's SelectedValue and returns it as a number. For
        /// example, with keys 0, 15 and 60 and index 1 selected, the result is 15.
        /// </summary>
        private int SetSyncIntervals( SyncSchedule interval )
        {
            SortedList slist = m_hhoAddinSettings.SyncSchedulesList;
            string key = "";

            if( interval == SyncSchedule.WeekdayDay )
            {
                key = slist.GetKey( cmbDayTime.SelectedIndex ).ToString();
                cmbDayTime.SelectedValue = key;
            }
            else if( interval == SyncSchedule.WeekdayNight )
            {
                key = slist.GetKey( cmbNightTime.SelectedIndex ).ToString();
                cmbNightTime.SelectedValue = key;
            }
            else
            {
                key = slist.GetKey( cmbWeekends.SelectedIndex ).ToString();
                cmbWeekends.SelectedValue = key;
            }
            
            // The key is parsed as a 16-bit integer and widened to int.
            return Convert.ToInt16( key );
        }

		#endregion

		#region Sync Schedule 
		private void InitSyncSchedule()
		{
			FillIntervalsComboBox();
            // Each combo is selected by the stored number of minutes, matched against the items'
            // Minutes value.
            cmbDayTime.SelectedValue = m_hhoAddinSettings.ConfigData.SyncSchedule.WeekdayMorn;
            cmbNightTime.SelectedValue = m_hhoAddinSettings.ConfigData.SyncSchedule.WeekdayEve;
            cmbWeekends.SelectedValue = m_hhoAddinSettings.ConfigData.SyncSchedule.Weekend;
		}
		
		private void FillIntervalsComboBox()
		{
            try
            {
                ArrayList array = new ArrayList();
                SortedList slist = m_hhoAddinSettings.SyncSchedulesList;
                // The value list is in key order, so the items come out sorted by minutes.
                IList syncv = slist.GetValueList();
                int iIndex = 0;

                for (int x = 0; x < syncv.Count; x++)
                {
                    // IndexOfValue returns the first match. With distinct names, item x uses key
                    // index x, which SetSyncIntervals relies on. Two keys with the same name would
                    // both produce the first key.
                    iIndex = slist.IndexOfValue(syncv[x]);
                    array.Add(new SyncInterval(
                        (string)slist.GetByIndex(iIndex),
                        System.Convert.ToInt16(slist.GetKey(iIndex))));
                }
                //weekdays
                cmbDayTime.DataSource = array;
                cmbDayTime.DisplayMember = "Name";
                cmbDayTime.ValueMember = "Minutes";
                // Each combo gets its own list, so they get separate binding managers. Sharing one
                // list would make a selection in one combo move the others too.
                cmbNightTime.DataSource = array.Clone();
                cmbNightTime.DisplayMember = "Name";
                cmbNightTime.ValueMember = "Minutes";
                cmbWeekends.DataSource = array.Clone();
                cmbWeekends.DisplayMember = "Name";
                cmbWeekends.ValueMember = "Minutes";
            }
            catch( Exception e )
            {
                // On failure the combos stay unfilled and the error is only logged.
                log.Warn( "fillIntervals: " + e.Message );
            }
        }
		
		#endregion

		protected override bool ValidateFormData()
		{
			bool 
				rt = false;
			FormValidator.ControlValidator 
				hasText = new FormValidator.ControlValidator( FormValidator.HasTextValidator ),
				isValidURL = new FormValidator.ControlValidator( FormValidator.IsDataValid );

            // If all three intervals are zero, nothing would ever sync, so this is refused with a
            // warning. A null selected value also converts to 0 here.
            if( ( Convert.ToInt32( cmbDayTime.SelectedValue ) == 0 ) &&
                ( Convert.ToInt32( cmbNightTime.SelectedValue ) == 0 ) && 
                ( Convert.ToInt32( cmbWeekends.SelectedValue ) == 0 ) )
            {
                IXREFEN.ALRAVIA.Shared.GlobalUtils.Message( m_ResManager.GetString("warn.settings.nosync"), MessageBoxIcon.Exclamation );
                return false;
            }

			// After the schedule check, the result depends only on whether the server URL box has
			// text.
			rt = FormValidator.FieldIsValid( epDialogErrorProvider, 
				tbServerURL, m_ResManager.GetString("warn.serverurl.empty"), hasText );

			return rt;
		}
		#endregion

        private void OnServerURL_TextChanged(object sender, EventArgs e)
        {
            EnableControls(true);
        }

        private void OnEnableExtensiveLogFiles_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls(true);
        }

        private void OnDayTime_SelectedValueChanged(object sender, EventArgs e)
        {
            EnableControls(true);
        }

        private void OnNightTime_SelectedValueChanged(object sender, EventArgs e)
        {
            EnableControls(true);
        }

        private void OnWeekends_SelectedValueChanged(object sender, EventArgs e)
        {
            EnableControls(true);
        }

        private void OnDeleteFromOutlook_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls(true);
        }

        private void OnSyncPrivateData_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls(true);
        }

        /// <summary>
        /// Shows the review progress form first. The details form opens only if that form closed
        /// with any result other than Cancel.
        /// </summary>
        internal static void OnSyncDataInfo_Click(object sender, EventArgs e)
        {
            try
            {
                bool continueProcess = false;
                DataFilterResult result;

                using (ReviewProgressForm rpForm = new ReviewProgressForm())
                {
                    rpForm.ShowDialog();

                    if (rpForm.DialogResult == DialogResult.Cancel)
                    {
                        // Despite its name, true here means the user cancelled, and the details
                        // form is skipped.
                        continueProcess = true;
                    }
                    else
                    {
                        continueProcess = false;
                    }

                    // The filter result is read while the progress form is still inside its using
                    // block, before it is disposed.
                    result = rpForm.reviewFilter.FilterResult;
                }

                if (!continueProcess)
                {
                    using (DBDetailsForm details = new DBDetailsForm(result))
                    {
                        details.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, with no message to the user.
                log.Warn( "OnSyncDataInfo_Click error: " + ex.Message );
            }
        }

	}
}
