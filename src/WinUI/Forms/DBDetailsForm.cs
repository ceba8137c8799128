// created on 2.4.2005 at 13:40

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
	using System;
	using System.Windows.Forms;
	using IXREFEN.ALRAVIA.WinUI.BaseForms;

	/// <summary>
	/// Dialog that shows the count, size in KB and share of total bytes for contacts, appointments
	/// and tasks from a DataFilterResult, plus a running total row and pie chart slices weighted by
	/// item count.
	/// </summary>
	public class DBDetailsForm : BaseDialogForm
	{
		private static readonly log4net.ILog log = Connect.logAddin;

		private System.Windows.Forms.Label lblDBDetailsDescription;
		
		private System.Windows.Forms.Label lblCount;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.Label lblTotalPercent;

		private System.Windows.Forms.Label lblContacts;
		private System.Windows.Forms.Label lblContactsNo;
    	private System.Windows.Forms.Label lblContactsSize;
		private System.Windows.Forms.Label lblContactsTotal;

		private System.Windows.Forms.Label lblAppointments;
    	private System.Windows.Forms.Label lblAppNo;
		private System.Windows.Forms.Label lblAppSize;
		private System.Windows.Forms.Label lblAppTotal;

		private System.Windows.Forms.Label lblTasks;
    	private System.Windows.Forms.Label lblTasksNo;
		private System.Windows.Forms.Label lblTasksSize;
		private System.Windows.Forms.Label lblTasksTotal;	

        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Running totals shared by the three display methods: the contacts method sets them and
		/// the appointments and tasks methods add to them, so they are only correct when called in
		/// that order.
		/// </summary>
		private double dbTotalNo;
		private double dbTotalSize;
		private double dbGrandTotal;

		private System.Windows.Forms.Label lblTotal;
		private System.Windows.Forms.Label lblTotalSize;
		private System.Windows.Forms.Label lblTotalNo;
		private System.Windows.Forms.Label lblGrandTotal;

		private IXREFEN.ALRAVIA.WinUI.UserControls.PieChart pieChartSyncData;

		/// <summary>
		/// Controls must exist before displayItemsDetails writes to them, so InitializeComponent
		/// comes first; any exception is logged and the form is still built, possibly with empty
		/// labels.
		/// </summary>
		public DBDetailsForm(DataFilterResult dfResult)
		{
			try
			{
				InitializeComponent();
				displayItemsDetails(dfResult);
			}
			catch (Exception dde) { log.Error(dde.Message); }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only release the designer container on an explicit Dispose, not during finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBDetailsForm));
			this.lblDBDetailsDescription = new System.Windows.Forms.Label();
			this.lblCount = new System.Windows.Forms.Label();
			this.lblSize = new System.Windows.Forms.Label();
			this.lblTotalPercent = new System.Windows.Forms.Label();
			this.lblContacts = new System.Windows.Forms.Label();
			this.lblContactsNo = new System.Windows.Forms.Label();
			this.lblContactsSize = new System.Windows.Forms.Label();
			this.lblContactsTotal = new System.Windows.Forms.Label();
			this.lblAppointments = new System.Windows.Forms.Label();
			this.lblAppNo = new System.Windows.Forms.Label();
			this.lblAppSize = new System.Windows.Forms.Label();
			this.lblAppTotal = new System.Windows.Forms.Label();
			this.lblTasks = new System.Windows.Forms.Label();
			this.lblTasksNo = new System.Windows.Forms.Label();
			this.lblTasksSize = new System.Windows.Forms.Label();
			this.lblTasksTotal = new System.Windows.Forms.Label();
			this.lblTotal = new System.Windows.Forms.Label();
			this.lblTotalSize = new System.Windows.Forms.Label();
			this.lblTotalNo = new System.Windows.Forms.Label();
			this.lblGrandTotal = new System.Windows.Forms.Label();
			this.pieChartSyncData = new IXREFEN.ALRAVIA.WinUI.UserControls.PieChart();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Location = new System.Drawing.Point(0, 240);
			this.pnlButtons.Size = new System.Drawing.Size(474, 43);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Enabled = true;
			this.btnOKNext.Location = new System.Drawing.Point(190, 7);
			this.btnOKNext.Size = new System.Drawing.Size(75, 24);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(271, 7);
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.Visible = false;
			// 
			// lblDBDetailsDescription
			// 
			this.lblDBDetailsDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDBDetailsDescription.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDBDetailsDescription.Location = new System.Drawing.Point(12, 17);
			this.lblDBDetailsDescription.Name = "lblDBDetailsDescription";
			this.lblDBDetailsDescription.Size = new System.Drawing.Size(424, 47);
			this.lblDBDetailsDescription.TabIndex = 0;
			this.lblDBDetailsDescription.Text = "The screen allows you to estimate the size of the data you have selected to sync t" +
				"o your handheld. This estimate is based on options you have selected in settings" +
				" form.";
			// 
			// lblCount
			// 
			this.lblCount.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCount.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCount.Location = new System.Drawing.Point(152, 64);
			this.lblCount.Name = "lblCount";
			this.lblCount.Size = new System.Drawing.Size(60, 23);
			this.lblCount.TabIndex = 2;
			this.lblCount.Text = "Count:";
			this.lblCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblSize
			// 
			this.lblSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSize.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSize.Location = new System.Drawing.Point(232, 64);
			this.lblSize.Name = "lblSize";
			this.lblSize.Size = new System.Drawing.Size(60, 23);
			this.lblSize.TabIndex = 3;
			this.lblSize.Text = "Size (KB)";
			this.lblSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTotalPercent
			// 
			this.lblTotalPercent.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTotalPercent.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTotalPercent.Location = new System.Drawing.Point(314, 64);
			this.lblTotalPercent.Name = "lblTotalPercent";
			this.lblTotalPercent.Size = new System.Drawing.Size(60, 23);
			this.lblTotalPercent.TabIndex = 4;
			this.lblTotalPercent.Text = "Total (%)";
			this.lblTotalPercent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblContacts
			// 
			this.lblContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblContacts.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblContacts.Location = new System.Drawing.Point(46, 97);
			this.lblContacts.Name = "lblContacts";
			this.lblContacts.Size = new System.Drawing.Size(93, 23);
			this.lblContacts.TabIndex = 5;
			this.lblContacts.Text = "Contacts:";
			this.lblContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblContactsNo
			// 
			this.lblContactsNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblContactsNo.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblContactsNo.Location = new System.Drawing.Point(152, 97);
			this.lblContactsNo.Name = "lblContactsNo";
			this.lblContactsNo.Size = new System.Drawing.Size(60, 23);
			this.lblContactsNo.TabIndex = 6;
			this.lblContactsNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblContactsSize
			// 
			this.lblContactsSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblContactsSize.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblContactsSize.Location = new System.Drawing.Point(218, 97);
			this.lblContactsSize.Name = "lblContactsSize";
			this.lblContactsSize.Size = new System.Drawing.Size(74, 23);
			this.lblContactsSize.TabIndex = 7;
			this.lblContactsSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblContactsTotal
			// 
			this.lblContactsTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblContactsTotal.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblContactsTotal.Location = new System.Drawing.Point(314, 97);
			this.lblContactsTotal.Name = "lblContactsTotal";
			this.lblContactsTotal.Size = new System.Drawing.Size(60, 23);
			this.lblContactsTotal.TabIndex = 8;
			this.lblContactsTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblAppointments
			// 
			this.lblAppointments.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblAppointments.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblAppointments.Location = new System.Drawing.Point(43, 135);
			this.lblAppointments.Name = "lblAppointments";
			this.lblAppointments.Size = new System.Drawing.Size(96, 23);
			this.lblAppointments.TabIndex = 9;
			this.lblAppointments.Text = "Appointments:";
			this.lblAppointments.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblAppNo
			// 
			this.lblAppNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblAppNo.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblAppNo.Location = new System.Drawing.Point(152, 135);
			this.lblAppNo.Name = "lblAppNo";
			this.lblAppNo.Size = new System.Drawing.Size(60, 23);
			this.lblAppNo.TabIndex = 10;
			this.lblAppNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblAppSize
			// 
			this.lblAppSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblAppSize.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblAppSize.Location = new System.Drawing.Point(221, 135);
			this.lblAppSize.Name = "lblAppSize";
			this.lblAppSize.Size = new System.Drawing.Size(71, 23);
			this.lblAppSize.TabIndex = 11;
			this.lblAppSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblAppTotal
			// 
			this.lblAppTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblAppTotal.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblAppTotal.Location = new System.Drawing.Point(314, 135);
			this.lblAppTotal.Name = "lblAppTotal";
			this.lblAppTotal.Size = new System.Drawing.Size(60, 23);
			this.lblAppTotal.TabIndex = 12;
			this.lblAppTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTasks
			// 
			this.lblTasks.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTasks.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTasks.Location = new System.Drawing.Point(49, 173);
			this.lblTasks.Name = "lblTasks";
			this.lblTasks.Size = new System.Drawing.Size(90, 23);
			this.lblTasks.TabIndex = 13;
			this.lblTasks.Text = "Tasks:";
			this.lblTasks.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblTasks.Visible = false;
			// 
			// lblTasksNo
			// 
			this.lblTasksNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTasksNo.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTasksNo.Location = new System.Drawing.Point(152, 173);
			this.lblTasksNo.Name = "lblTasksNo";
			this.lblTasksNo.Size = new System.Drawing.Size(60, 23);
			this.lblTasksNo.TabIndex = 14;
			this.lblTasksNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblTasksNo.Visible = false;
			// 
			// lblTasksSize
			// 
			this.lblTasksSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTasksSize.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTasksSize.Location = new System.Drawing.Point(221, 173);
			this.lblTasksSize.Name = "lblTasksSize";
			this.lblTasksSize.Size = new System.Drawing.Size(71, 23);
			this.lblTasksSize.TabIndex = 15;
			this.lblTasksSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblTasksSize.Visible = false;
			// 
			// lblTasksTotal
			// 
			this.lblTasksTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTasksTotal.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTasksTotal.Location = new System.Drawing.Point(314, 173);
			this.lblTasksTotal.Name = "lblTasksTotal";
			this.lblTasksTotal.Size = new System.Drawing.Size(60, 23);
			this.lblTasksTotal.TabIndex = 16;
			this.lblTasksTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblTasksTotal.Visible = false;
			// 
			// lblTotal
			// 
			this.lblTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTotal.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTotal.Location = new System.Drawing.Point(52, 196);
			this.lblTotal.Name = "lblTotal";
			this.lblTotal.Size = new System.Drawing.Size(87, 23);
			this.lblTotal.TabIndex = 18;
			this.lblTotal.Text = "Total:";
			this.lblTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTotalSize
			// 
			this.lblTotalSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTotalSize.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTotalSize.Location = new System.Drawing.Point(218, 196);
			this.lblTotalSize.Name = "lblTotalSize";
			this.lblTotalSize.Size = new System.Drawing.Size(74, 23);
			this.lblTotalSize.TabIndex = 20;
			this.lblTotalSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTotalNo
			// 
			this.lblTotalNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTotalNo.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTotalNo.Location = new System.Drawing.Point(152, 196);
			this.lblTotalNo.Name = "lblTotalNo";
			this.lblTotalNo.Size = new System.Drawing.Size(60, 23);
			this.lblTotalNo.TabIndex = 19;
			this.lblTotalNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblGrandTotal
			// 
			this.lblGrandTotal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblGrandTotal.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblGrandTotal.Location = new System.Drawing.Point(314, 196);
			this.lblGrandTotal.Name = "lblGrandTotal";
			this.lblGrandTotal.Size = new System.Drawing.Size(60, 23);
			this.lblGrandTotal.TabIndex = 21;
			this.lblGrandTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pieChartSyncData
			// 
			this.pieChartSyncData.Location = new System.Drawing.Point(15, 21);
			this.pieChartSyncData.Name = "pieChartSyncData";
			this.pieChartSyncData.SetArray = null;
			this.pieChartSyncData.Size = new System.Drawing.Size(421, 219);
			this.pieChartSyncData.TabIndex = 22;
			this.pieChartSyncData.Visible = false;
			// 
			// DBDetailsForm
			// 
			this.ClientSize = new System.Drawing.Size(491, 282);
			this.Controls.Add(this.lblDBDetailsDescription);
			this.Controls.Add(this.lblSize);
			this.Controls.Add(this.pieChartSyncData);
			this.Controls.Add(this.lblContactsTotal);
			this.Controls.Add(this.lblCount);
			this.Controls.Add(this.lblContactsNo);
			this.Controls.Add(this.lblTasksNo);
			this.Controls.Add(this.lblTotalNo);
			this.Controls.Add(this.lblTasksTotal);
			this.Controls.Add(this.lblTotal);
			this.Controls.Add(this.lblGrandTotal);
			this.Controls.Add(this.lblTasks);
			this.Controls.Add(this.lblAppNo);
			this.Controls.Add(this.lblTotalSize);
			this.Controls.Add(this.lblTasksSize);
			this.Controls.Add(this.lblContactsSize);
			this.Controls.Add(this.lblContacts);
			this.Controls.Add(this.lblAppointments);
			this.Controls.Add(this.lblAppTotal);
			this.Controls.Add(this.lblTotalPercent);
			this.Controls.Add(this.lblAppSize);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DBDetailsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Sync Data Info";
			this.Controls.SetChildIndex(this.lblAppSize, 0);
			this.Controls.SetChildIndex(this.lblTotalPercent, 0);
			this.Controls.SetChildIndex(this.lblAppTotal, 0);
			this.Controls.SetChildIndex(this.lblAppointments, 0);
			this.Controls.SetChildIndex(this.lblContacts, 0);
			this.Controls.SetChildIndex(this.lblContactsSize, 0);
			this.Controls.SetChildIndex(this.lblTasksSize, 0);
			this.Controls.SetChildIndex(this.lblTotalSize, 0);
			this.Controls.SetChildIndex(this.lblAppNo, 0);
			this.Controls.SetChildIndex(this.lblTasks, 0);
			this.Controls.SetChildIndex(this.lblGrandTotal, 0);
			this.Controls.SetChildIndex(this.lblTotal, 0);
			this.Controls.SetChildIndex(this.lblTasksTotal, 0);
			this.Controls.SetChildIndex(this.lblTotalNo, 0);
			this.Controls.SetChildIndex(this.lblTasksNo, 0);
			this.Controls.SetChildIndex(this.lblContactsNo, 0);
			this.Controls.SetChildIndex(this.lblCount, 0);
			this.Controls.SetChildIndex(this.lblContactsTotal, 0);
			this.Controls.SetChildIndex(this.pieChartSyncData, 0);
			this.Controls.SetChildIndex(this.lblSize, 0);
			this.Controls.SetChildIndex(this.lblDBDetailsDescription, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion	
		
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		protected override void UpdateCommandOK(IXREFEN.ALRAVIA.CommandManagement.Command cmd)
		{
			// Nothing to edit: OK only closes.
			this.btnOKNext.Enabled = true;
		}

		#region Method definitions

		/// <summary>
		/// Each section method catches its own exceptions, so a failure in one is logged and the
		/// later sections still run, though the totals then omit the failed section.
		/// </summary>
		private void displayItemsDetails(DataFilterResult dfResult)
		{
			try
			{
				Addin hhcAddin = Connect.HHCAddin;
			
				//Contacts
				displayContactsDetails(dfResult);

				//Appointments
				displayAppointmentsDetails(dfResult);

				//Tasks
				displayTasksDetails(dfResult);

				//display warning Image
				displayWarningImage(dfResult);

			}
			catch (Exception dide) { log.Debug("Error displaying DBItemsDetails: " + dide.Message); }
		}

		private void displayContactsDetails(DataFilterResult dfResult)
		{
			try
			{
				lblContactsNo.Text = dfResult.ContactsNo.ToString();
					
				// Converts bytes with a divisor of 1000, not 1024: 1234567 bytes gives 1234.567,
				// shown as "1,234.57".
				double kbSize = dfResult.ContactsSize / 1000d;
				lblContactsSize.Text = String.Format("{0:#,##0.00}", kbSize);

				double percent = 0;
				// A zero byte total leaves the share at 0 instead of dividing by zero.
				if (dfResult.totalBytes() != 0)
				{
					percent = (dfResult.ContactsSize / dfResult.totalBytes()) * 100;
				}
				lblContactsTotal.Text = String.Format("{0:#,##0.00}", percent) + " %";

				//Display the total amounts
				dbTotalNo	  = dfResult.ContactsNo;
				// Plain assignment, not +=, so this call resets any earlier totals and starts the
				// accumulation.
				dbTotalSize   = kbSize;
				dbGrandTotal  = percent;
			
				// Only the percent total is shown here; the count and size totals are first
				// written by the appointments method.
				lblGrandTotal.Text = String.Format("{0:#,##0.00}", dbGrandTotal) + " %";

				//display the Pie Chart
				this.pieChartSyncData.AddSlice(new IXREFEN.ALRAVIA.WinUI.UserControls.Slice("Contacts (" + dfResult.ContactsNo + ") - " + kbSize + "KB", dfResult.ContactsNo, System.Drawing.Color.FromArgb(255, 128, 128)));
			}
			catch (Exception dce) { log.Warn(dce.Message); }
		}

		private void displayAppointmentsDetails(DataFilterResult dfResult)
		{
			try
			{
				lblAppNo.Text = dfResult.AppointmentsNo.ToString();
					
				double kbSize = dfResult.AppointmentsSize / 1000d;
				lblAppSize.Text = String.Format("{0:#,##0.00}", kbSize);

				double percent = 0;
				if (dfResult.totalBytes() != 0)
				{
					percent = (dfResult.AppointmentsSize / dfResult.totalBytes()) * 100;
				}
				lblAppTotal.Text = String.Format("{0:#,##0.00}", percent) + " %";

				//Display the total amounts	
				dbTotalNo		+= dfResult.AppointmentsNo;
				dbTotalSize		+= kbSize;

				// Both total labels are rewritten after each addition, so they show the sum of
				// every section processed so far.
				lblTotalNo.Text		= dbTotalNo.ToString();
				lblTotalSize.Text	= String.Format("{0:#,##0.00}", dbTotalSize);				
				
				dbGrandTotal += percent;
				lblGrandTotal.Text = String.Format("{0:#,##0.00}", dbGrandTotal) + " %";
				
				//display the Pie Chart
				this.pieChartSyncData.AddSlice(new IXREFEN.ALRAVIA.WinUI.UserControls.Slice("Appointments (" + dfResult.AppointmentsNo + ") - " + kbSize + "KB", dfResult.AppointmentsNo, System.Drawing.Color.FromArgb(128, 255, 128)));

			}
			catch (Exception dae) { log.Debug(dae.Message); }
		}

		private void displayTasksDetails(DataFilterResult dfResult)
		{
			try
			{
				// The task labels are hidden in the designer, but task values still go into the
				// visible total row; no pie slice is added for tasks.
				lblTasksNo.Text = dfResult.TasksNo.ToString();
					
				double kbSize = dfResult.TasksSize / 1000d;
				lblTasksSize.Text = String.Format("{0:#,##0.00}", kbSize);

				double percent = 0;
				if (dfResult.totalBytes() != 0)
				{
					percent = (dfResult.TasksSize / dfResult.totalBytes()) * 100;
				}
				lblTasksTotal.Text = String.Format("{0:#,##0.00}", percent) + " %";
			
				//Display the total amounts			
				dbTotalNo		+= dfResult.TasksNo;
				dbTotalSize		+= kbSize;

				lblTotalNo.Text		= dbTotalNo.ToString();
				lblTotalSize.Text	= String.Format("{0:#,##0.00}", dbTotalSize);				
				
				dbGrandTotal += percent;
				// Once all three sections have run, the grand total is the sum of the three
				// rounded-before-display shares, so it can differ slightly from 100 %.
				lblGrandTotal.Text = String.Format("{0:#,##0.00}", dbGrandTotal) + " %";
			}
			catch (Exception dte) { log.Debug(dte.Message); }
		}

		private void displayWarningImage(DataFilterResult dfResult)
		{
			try
			{
				// Both flags must be set before the contacts count turns red; the other labels
				// keep their color.
				if ((dfResult.MaxLimitExceeded) && (dfResult.MaxContactsLimitExceeded)) 
				{ lblContactsNo.ForeColor = System.Drawing.Color.Red; }
			}
			catch (Exception dwie) { log.Debug(dwie.Message);}
		}
        #endregion
	}
}
