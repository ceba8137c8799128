/*
 * Shown when a window is closed while a synchronization runs: asks the user to wait until it has
 * finished. The user closes it with OK; it also closes itself once the add-in reports that no
 * synchronization is in process any more.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using log4net;

using IXREFEN.ALRAVIA.WinUI.BaseForms;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
	public class SyncInProcessForm : BaseForm
	{
		#region Constructors and Destructors

		public SyncInProcessForm()
		{
			InitializeComponent();
			hho = Connect.HHCAddin;
		}

		#endregion

		#region Fields

		private static readonly ILog log = Connect.logAddin;

		private Addin hho;
		private System.Windows.Forms.Label lblSyncInProcess;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Timer tmrSyncEnded;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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
			this.components = new System.ComponentModel.Container();
			this.lblSyncInProcess = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.tmrSyncEnded = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// lblSyncInProcess
			// 
			this.lblSyncInProcess.Location = new System.Drawing.Point(16, 16);
			this.lblSyncInProcess.Name = "lblSyncInProcess";
			this.lblSyncInProcess.Size = new System.Drawing.Size(304, 40);
			this.lblSyncInProcess.TabIndex = 0;
			this.lblSyncInProcess.Text = "A synchronization is in progress; please wait until it has finished.";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(245, 64);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "&OK";
			// 
			// tmrSyncEnded
			// 
			this.tmrSyncEnded.Interval = 1000;
			this.tmrSyncEnded.Tick += new System.EventHandler(this.OnSyncEnded_Tick);
			// 
			// SyncInProcessForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.AutoScroll = false;
			this.ClientSize = new System.Drawing.Size(336, 100);
			this.Controls.Add(this.lblSyncInProcess);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SyncInProcessForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Synchronization";
			this.ResumeLayout(false);
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			base.OnForm_Load(sender, e);
			tmrSyncEnded.Start();
		}

		/// <summary>
		/// Closes the form once the synchronization has ended
		/// </summary>
		private void OnSyncEnded_Tick(object sender, EventArgs e)
		{
			try
			{
				if (hho == null || !hho.IsSyncInProcess)
				{
					tmrSyncEnded.Stop();
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}
			catch (Exception ex)
			{
				log.Debug("SyncInProcessForm: " + ex.Message);
			}
		}

		#endregion Private Methods
	}
}
