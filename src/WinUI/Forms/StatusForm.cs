/*
 * Shows a dialog summarising the last sync: status and description, last sync time, and sent and
 * received counts per item type, all read from the addin's settings. Load subscribes to the
 * addin's sync-ended event and OnClosed removes that handler. Both activation and sync-ended call
 * initStatusForm, which rewrites the labels, so values refresh whenever the form regains focus or
 * a sync finishes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using log4net;

using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.WinUI.BaseForms;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
	public class StatusForm : BaseDialogForm
	{
		#region Constructors and Destructors

		public StatusForm()
		{
			try
			{
				InitializeComponent();
				hho = Connect.HHCAddin;
				this.addinSettings = this.hho.AddinSettings;
                // The designer hides the appointments caption; these lines show the appointments
                // row, while the task row stays hidden as the designer left it.
                lblAppointmentsSentText.Visible = true;
                lblAppointmentsSent.Visible = true;
                lblAppointmentsReceived.Visible = true;
			}
			catch (Exception e)
			{
				// Failures are only logged at Debug level, so the form can still open with hho or
				// addinSettings left null.
				log.Debug("HHOStatusForm: " + e.Message);
			}
		}

		#endregion

		#region Fields

		private static readonly ILog log = Connect.logAddin;

		private System.Windows.Forms.Label lblLastSuccessCommunication;
		private System.Windows.Forms.Label lblStatus;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label lblContactsSent;
		private System.Windows.Forms.Label lblContactsReceived;
		private System.Windows.Forms.Label lblStatusText;
		private System.Windows.Forms.Label lblLastSuccessText;
		private System.Windows.Forms.Label lblContactsSentText;
		private System.Windows.Forms.TextBox tbStatusDescription;
		private System.Windows.Forms.HelpProvider hpStatusFormHelp;
		/// <summary>
		/// Taken once from the addin in the constructor; initStatusForm reads every shown value
		/// from this object.
		/// </summary>
		private AddinSettings addinSettings;
		private Addin hho;
		private System.Windows.Forms.Label lblAppointmentsSentText;
		private System.Windows.Forms.Label lblAppointmentsSent;
		private System.Windows.Forms.Label lblAppointmentsReceived;
        private System.Windows.Forms.Label lblTasksSentText;
        private System.Windows.Forms.Label lblTasksSent;
        private System.Windows.Forms.Label lblTasksReceived;
        private System.Windows.Forms.GroupBox gbDetails;
        private System.Windows.Forms.Label lblReceived;
        private System.Windows.Forms.Label lblSent;
        // Delegate
		private delegate void SyncNowDelegate();

		#endregion Fields

		#region Protected Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion Protected Methods

		#region Private Methods

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusForm));
            this.lblStatusText = new System.Windows.Forms.Label();
            this.lblLastSuccessText = new System.Windows.Forms.Label();
            this.lblContactsSentText = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblLastSuccessCommunication = new System.Windows.Forms.Label();
            this.lblContactsSent = new System.Windows.Forms.Label();
            this.lblContactsReceived = new System.Windows.Forms.Label();
            this.gbDetails = new System.Windows.Forms.GroupBox();
            this.lblReceived = new System.Windows.Forms.Label();
            this.lblSent = new System.Windows.Forms.Label();
            this.lblTasksReceived = new System.Windows.Forms.Label();
            this.lblTasksSent = new System.Windows.Forms.Label();
            this.lblTasksSentText = new System.Windows.Forms.Label();
            this.lblAppointmentsReceived = new System.Windows.Forms.Label();
            this.lblAppointmentsSent = new System.Windows.Forms.Label();
            this.lblAppointmentsSentText = new System.Windows.Forms.Label();
            this.tbStatusDescription = new System.Windows.Forms.TextBox();
            this.hpStatusFormHelp = new System.Windows.Forms.HelpProvider();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.gbDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 271);
            this.pnlButtons.Size = new System.Drawing.Size(334, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Enabled = true;
            this.btnOKNext.Location = new System.Drawing.Point(130, 5);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(210, 5);
            this.btnCancel.Visible = false;
            // 
            // lblStatusText
            // 
            this.lblStatusText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblStatusText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatusText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblStatusText.Location = new System.Drawing.Point(12, 24);
            this.lblStatusText.Name = "lblStatusText";
            this.hpStatusFormHelp.SetShowHelp(this.lblStatusText, false);
            this.lblStatusText.Size = new System.Drawing.Size(104, 24);
            this.lblStatusText.TabIndex = 0;
            this.lblStatusText.Text = "Last sync summary:";
            this.lblStatusText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblLastSuccessText
            // 
            this.lblLastSuccessText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblLastSuccessText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastSuccessText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblLastSuccessText.Location = new System.Drawing.Point(12, 101);
            this.lblLastSuccessText.Name = "lblLastSuccessText";
            this.hpStatusFormHelp.SetShowHelp(this.lblLastSuccessText, false);
            this.lblLastSuccessText.Size = new System.Drawing.Size(104, 24);
            this.lblLastSuccessText.TabIndex = 6;
            this.lblLastSuccessText.Text = "Last sync time:";
            this.lblLastSuccessText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblContactsSentText
            // 
            this.lblContactsSentText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblContactsSentText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContactsSentText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblContactsSentText.Location = new System.Drawing.Point(24, 48);
            this.lblContactsSentText.Name = "lblContactsSentText";
            this.hpStatusFormHelp.SetShowHelp(this.lblContactsSentText, false);
            this.lblContactsSentText.Size = new System.Drawing.Size(73, 23);
            this.lblContactsSentText.TabIndex = 8;
            this.lblContactsSentText.Text = "Contacts:";
            this.lblContactsSentText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblStatus
            // 
            this.lblStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblStatus.Location = new System.Drawing.Point(132, 24);
            this.lblStatus.Name = "lblStatus";
            this.hpStatusFormHelp.SetShowHelp(this.lblStatus, false);
            this.lblStatus.Size = new System.Drawing.Size(177, 23);
            this.lblStatus.TabIndex = 14;
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblLastSuccessCommunication
            // 
            this.lblLastSuccessCommunication.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblLastSuccessCommunication.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastSuccessCommunication.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblLastSuccessCommunication.Location = new System.Drawing.Point(132, 102);
            this.lblLastSuccessCommunication.Name = "lblLastSuccessCommunication";
            this.hpStatusFormHelp.SetShowHelp(this.lblLastSuccessCommunication, false);
            this.lblLastSuccessCommunication.Size = new System.Drawing.Size(177, 23);
            this.lblLastSuccessCommunication.TabIndex = 17;
            this.lblLastSuccessCommunication.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblContactsSent
            // 
            this.lblContactsSent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblContactsSent.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContactsSent.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblContactsSent.Location = new System.Drawing.Point(117, 48);
            this.lblContactsSent.Name = "lblContactsSent";
            this.hpStatusFormHelp.SetShowHelp(this.lblContactsSent, false);
            this.lblContactsSent.Size = new System.Drawing.Size(50, 23);
            this.lblContactsSent.TabIndex = 18;
            this.lblContactsSent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblContactsReceived
            // 
            this.lblContactsReceived.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblContactsReceived.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContactsReceived.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblContactsReceived.Location = new System.Drawing.Point(201, 48);
            this.lblContactsReceived.Name = "lblContactsReceived";
            this.hpStatusFormHelp.SetShowHelp(this.lblContactsReceived, false);
            this.lblContactsReceived.Size = new System.Drawing.Size(51, 23);
            this.lblContactsReceived.TabIndex = 19;
            this.lblContactsReceived.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbDetails
            // 
            this.gbDetails.Controls.Add(this.lblReceived);
            this.gbDetails.Controls.Add(this.lblSent);
            this.gbDetails.Controls.Add(this.lblTasksReceived);
            this.gbDetails.Controls.Add(this.lblTasksSent);
            this.gbDetails.Controls.Add(this.lblTasksSentText);
            this.gbDetails.Controls.Add(this.lblAppointmentsReceived);
            this.gbDetails.Controls.Add(this.lblAppointmentsSent);
            this.gbDetails.Controls.Add(this.lblAppointmentsSentText);
            this.gbDetails.Controls.Add(this.lblContactsSent);
            this.gbDetails.Controls.Add(this.lblContactsReceived);
            this.gbDetails.Controls.Add(this.lblContactsSentText);
            this.gbDetails.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbDetails.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbDetails.Location = new System.Drawing.Point(15, 141);
            this.gbDetails.Name = "gbDetails";
            this.hpStatusFormHelp.SetShowHelp(this.gbDetails, false);
            this.gbDetails.Size = new System.Drawing.Size(294, 126);
            this.gbDetails.TabIndex = 25;
            this.gbDetails.TabStop = false;
            this.gbDetails.Text = "Last sync details";
            // 
            // lblReceived
            // 
            this.lblReceived.AutoSize = true;
            this.lblReceived.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReceived.Location = new System.Drawing.Point(201, 20);
            this.lblReceived.Name = "lblReceived";
            this.lblReceived.Size = new System.Drawing.Size(51, 13);
            this.lblReceived.TabIndex = 29;
            this.lblReceived.Text = "Received";
            // 
            // lblSent
            // 
            this.lblSent.AutoSize = true;
            this.lblSent.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSent.Location = new System.Drawing.Point(117, 20);
            this.lblSent.Name = "lblSent";
            this.lblSent.Size = new System.Drawing.Size(29, 13);
            this.lblSent.TabIndex = 28;
            this.lblSent.Text = "Sent";
            // 
            // lblTasksReceived
            // 
            this.lblTasksReceived.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTasksReceived.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTasksReceived.Location = new System.Drawing.Point(201, 94);
            this.lblTasksReceived.Name = "lblTasksReceived";
            this.lblTasksReceived.Size = new System.Drawing.Size(51, 23);
            this.lblTasksReceived.TabIndex = 27;
            this.lblTasksReceived.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTasksReceived.Visible = false;
            // 
            // lblTasksSent
            // 
            this.lblTasksSent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTasksSent.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTasksSent.Location = new System.Drawing.Point(117, 94);
            this.lblTasksSent.Name = "lblTasksSent";
            this.lblTasksSent.Size = new System.Drawing.Size(50, 23);
            this.lblTasksSent.TabIndex = 25;
            this.lblTasksSent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTasksSent.Visible = false;
            // 
            // lblTasksSentText
            // 
            this.lblTasksSentText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTasksSentText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTasksSentText.Location = new System.Drawing.Point(7, 94);
            this.lblTasksSentText.Name = "lblTasksSentText";
            this.lblTasksSentText.Size = new System.Drawing.Size(90, 23);
            this.lblTasksSentText.TabIndex = 24;
            this.lblTasksSentText.Text = "Tasks:";
            this.lblTasksSentText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblTasksSentText.Visible = false;
            // 
            // lblAppointmentsReceived
            // 
            this.lblAppointmentsReceived.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblAppointmentsReceived.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAppointmentsReceived.Location = new System.Drawing.Point(201, 71);
            this.lblAppointmentsReceived.Name = "lblAppointmentsReceived";
            this.lblAppointmentsReceived.Size = new System.Drawing.Size(51, 23);
            this.lblAppointmentsReceived.TabIndex = 23;
            this.lblAppointmentsReceived.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAppointmentsSent
            // 
            this.lblAppointmentsSent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblAppointmentsSent.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAppointmentsSent.Location = new System.Drawing.Point(117, 71);
            this.lblAppointmentsSent.Name = "lblAppointmentsSent";
            this.lblAppointmentsSent.Size = new System.Drawing.Size(50, 23);
            this.lblAppointmentsSent.TabIndex = 21;
            this.lblAppointmentsSent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAppointmentsSentText
            // 
            this.lblAppointmentsSentText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblAppointmentsSentText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAppointmentsSentText.Location = new System.Drawing.Point(21, 71);
            this.lblAppointmentsSentText.Name = "lblAppointmentsSentText";
            this.lblAppointmentsSentText.Size = new System.Drawing.Size(76, 23);
            this.lblAppointmentsSentText.TabIndex = 20;
            this.lblAppointmentsSentText.Text = "Appointments:";
            this.lblAppointmentsSentText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblAppointmentsSentText.Visible = false;
            // 
            // tbStatusDescription
            // 
            this.tbStatusDescription.BackColor = System.Drawing.SystemColors.Control;
            this.tbStatusDescription.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbStatusDescription.Location = new System.Drawing.Point(132, 50);
            this.tbStatusDescription.Multiline = true;
            this.tbStatusDescription.Name = "tbStatusDescription";
            this.tbStatusDescription.ReadOnly = true;
            this.tbStatusDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.hpStatusFormHelp.SetShowHelp(this.tbStatusDescription, false);
            this.tbStatusDescription.Size = new System.Drawing.Size(177, 48);
            this.tbStatusDescription.TabIndex = 27;
            // 
            // hpStatusFormHelp
            // 
            this.hpStatusFormHelp.HelpNamespace = "C:\\Documents and Settings\\jdoe\\My Documents\\OutlookPlugIn\\HHC\\HHC_OutlookPlugi" +
                "n\\Help\\HHOHelp.chm";
            // 
            // StatusForm
            // 
            this.ClientSize = new System.Drawing.Size(334, 311);
            this.Controls.Add(this.tbStatusDescription);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblStatusText);
            this.Controls.Add(this.gbDetails);
            this.Controls.Add(this.lblLastSuccessCommunication);
            this.Controls.Add(this.lblLastSuccessText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "StatusForm";
            this.hpStatusFormHelp.SetShowHelp(this, false);
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sync Summary";
            this.Load += new System.EventHandler(this.HHOStatusForm_Load);
            this.Activated += new System.EventHandler(this.HHOStatusForm_Activated);
            this.Controls.SetChildIndex(this.lblLastSuccessText, 0);
            this.Controls.SetChildIndex(this.lblLastSuccessCommunication, 0);
            this.Controls.SetChildIndex(this.gbDetails, 0);
            this.Controls.SetChildIndex(this.lblStatusText, 0);
            this.Controls.SetChildIndex(this.lblStatus, 0);
            this.Controls.SetChildIndex(this.tbStatusDescription, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.gbDetails.ResumeLayout(false);
            this.gbDetails.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void HHOStatusForm_Activated(object sender, System.EventArgs e)
		{
			// Runs on every activation, not just the first, so returning to the form reloads the
			// values.
			this.initStatusForm();
		}

		public void HHOStatusForm_Load(object sender, System.EventArgs e)
		{
			// Replaces the designer's help file path with the one the addin supplies at run time.
			this.hpStatusFormHelp.HelpNamespace = this.hho.HHCHelpFilePath;
			this.btnOKNext.Enabled = true;
			this.btnCancel.Visible = false;
			this.btnCancel.Enabled = false;
			// Paired with the removal in OnClosed; without that removal the addin would keep the
			// closed form referenced and keep calling into it.
			this.hho.OnSyncEndedEvent += new OnSyncEndedEventHandler(this.hhoAddin_OnSyncEndedEvent);
		}

		protected override void OnClosed(EventArgs e)
		{
			this.hho.OnSyncEndedEvent -= new OnSyncEndedEventHandler(this.hhoAddin_OnSyncEndedEvent);
			base.OnClosed(e);
		}

		protected override void UpdateCommandOK(IXREFEN.ALRAVIA.CommandManagement.Command cmd)
		{
			// Nothing to edit: OK only closes.
			this.btnOKNext.Enabled = true;
		}

		private void hhoAddin_OnSyncEndedEvent()
		{
			// raised on the sync thread
			if (this.InvokeRequired)
			{
				// BeginInvoke queues this same method on the UI thread without blocking the
				// calling thread; the return keeps the off-thread call from touching controls.
				this.BeginInvoke(new SyncNowDelegate(this.hhoAddin_OnSyncEndedEvent));
				return;
			}
			this.initStatusForm();
			this.Refresh();
		}

		private void initStatusForm()
		{
			try
			{
                int scheduleIndex = IXREFEN.ALRAVIA.Shared.Util.checkSyncSchedule(DateTime.Now);

                if (scheduleIndex == (int)SyncSchedule.WeekdayDay)
				{
					_ = this.addinSettings.ConfigData.SyncSchedule.WeekdayMorn;
				}
				else if (scheduleIndex == (int)SyncSchedule.WeekdayNight)
				{
					_ = this.addinSettings.ConfigData.SyncSchedule.WeekdayEve;
				}
				else
				{
					_ = this.addinSettings.ConfigData.SyncSchedule.Weekend;
				}

                // A year below 1000, as with an unset DateTime whose year is 1, is treated as no
                // sync yet and shows a blank time.
                if (this.addinSettings.LastTimeSync.Year < 1000)
				{
					this.lblLastSuccessCommunication.Text = "";
				}
				else
				{
					this.lblLastSuccessCommunication.Text = Convert.ToString(this.addinSettings.LastTimeSync);
				}

                // When sync is off only the status label changes; the description box and
                // IsFormDirty keep whatever they held before.
                if (!this.addinSettings.SyncON)
				{
					this.lblStatus.Text = this.hho.getResourceString("msg.sync.status.off");
                } else {
                    this.lblStatus.Text = this.addinSettings.SyncStatus;
                    this.tbStatusDescription.Text = this.addinSettings.SyncStatusDescription;                    
                    this.IsFormDirty = false;
                }

                // Counts are written whatever the sync state, including the task counts whose
                // labels stay hidden.
                this.lblContactsSent.Text = Convert.ToString(this.addinSettings.ContactsSent);
                this.lblContactsReceived.Text = Convert.ToString(addinSettings.ContactsReceived);
                this.lblAppointmentsReceived.Text = Convert.ToString(addinSettings.CalendarReceived);
                this.lblAppointmentsSent.Text = Convert.ToString(addinSettings.CalendarSent);
                this.lblTasksSent.Text = Convert.ToString(addinSettings.TasksSent);
                this.lblTasksReceived.Text = Convert.ToString(addinSettings.TasksReceived);
			}
			catch (Exception e)
			{
				// Errors are logged and swallowed, so labels set before the failure keep their new
				// text and the rest keep older values.
				log.Debug("Error initStatusForm: " + e.Message);
			}
		}
		#endregion Private Methods
	}
}
