/*
 * Shows a wait dialog while a review-mode DataFilter works out, on a worker thread, which items in
 * the chosen contacts, calendar and tasks folders fall under the sync filter. The constructor
 * builds the filter from one config item per chosen folder, and the Load handler starts the worker
 * that runs createFilterResult. The filter's percent events arrive on the worker thread and are
 * posted to the UI thread with BeginInvoke to move the progress bar and status panel. A normal
 * finish posts closeForm, leaving DialogResult OK, while the Cancel button sets DialogResult
 * Cancel, aborts the worker and closes the form.
 */
using System;
namespace IXREFEN.ALRAVIA.WinUI.Forms {
    using System.Windows.Forms;
    using System.Threading;

    public class ReviewProgressForm : System.Windows.Forms.Form {
        System.Windows.Forms.ProgressBar pbarReviewProgress;
        System.Windows.Forms.Button btnCancelReviewProgress;
        private SettingsForm settingsForm;
        /// <summary>
        /// Public so the filter and its computed result stay reachable through the form; it is
        /// filled by createFilterResult on the worker thread.
        /// </summary>
        public DataFilter reviewFilter;
        private Addin hho;
        private DataFilterConfig dfConfig;
        private StatusBar sbReviewContacts;
        private Label lblReviewProgressWait;
        private StatusBarPanel sbPanelStatus;
        private static readonly log4net.ILog log = Connect.logAddin;
        private System.ComponentModel.Container components;


        public ReviewProgressForm() {
            //
            // Erforderlich für die Windows Form-Designerunterstützung
            //
            try {
                InitializeComponent();
                this.hho = Connect.HHCAddin;
                System.Collections.ArrayList config = getCustomConfigList();
                dfConfig = new DataFilterConfig(hho.AddinSettings.SyncAllData, hho.AddinSettings.SendPrivateData, null, config);
                reviewFilter = new DataFilter(IXREFEN.ALRAVIA.Shared.SyncMode.reviewData, dfConfig);
                // Subscribed in the constructor, before Load starts the worker, so no progress
                // report is raised without a listener.
                reviewFilter.ItemsPercentCalculatedEvent += new ItemsPercentCalculatedEventHandler(hhoReviewFilter_ItemsPercentCalculatedEvent);
            }
            catch (System.Exception ex) {
                // Constructor failures are only logged, so the dialog may still open with hho,
                // dfConfig or reviewFilter left null.
                log.Debug("error creating progress form" + ex.Message);
            }
        }

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReviewProgressForm));
            this.btnCancelReviewProgress = new System.Windows.Forms.Button();
            this.pbarReviewProgress = new System.Windows.Forms.ProgressBar();
            this.sbReviewContacts = new System.Windows.Forms.StatusBar();
            this.sbPanelStatus = new System.Windows.Forms.StatusBarPanel();
            this.lblReviewProgressWait = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.sbPanelStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancelReviewProgress
            // 
            resources.ApplyResources(this.btnCancelReviewProgress, "btnCancelReviewProgress");
            this.btnCancelReviewProgress.Name = "btnCancelReviewProgress";
            this.btnCancelReviewProgress.Click += new System.EventHandler(this.btnCancelReviewProgress_Click);
            // 
            // pbarReviewProgress
            // 
            resources.ApplyResources(this.pbarReviewProgress, "pbarReviewProgress");
            this.pbarReviewProgress.Name = "pbarReviewProgress";
            this.pbarReviewProgress.Step = 1;
            // 
            // sbReviewContacts
            // 
            resources.ApplyResources(this.sbReviewContacts, "sbReviewContacts");
            this.sbReviewContacts.Name = "sbReviewContacts";
            this.sbReviewContacts.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbPanelStatus});
            this.sbReviewContacts.ShowPanels = true;
            this.sbReviewContacts.SizingGrip = false;
            // 
            // sbPanelStatus
            // 
            this.sbPanelStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            resources.ApplyResources(this.sbPanelStatus, "sbPanelStatus");
            // 
            // lblReviewProgressWait
            // 
            this.lblReviewProgressWait.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblReviewProgressWait, "lblReviewProgressWait");
            this.lblReviewProgressWait.Name = "lblReviewProgressWait";
            // 
            // ReviewProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.lblReviewProgressWait);
            this.Controls.Add(this.sbReviewContacts);
            this.Controls.Add(this.pbarReviewProgress);
            this.Controls.Add(this.btnCancelReviewProgress);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReviewProgressForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ReviewProgressForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.sbPanelStatus)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private Thread tReviewProgressThread;

        /// <summary>
        /// The calculation starts on Load rather than in the constructor, so the dialog is on
        /// screen before the work begins; if starting the thread throws, the form closes at once.
        /// </summary>
        private void ReviewProgressForm_Load(object sender, System.EventArgs e) {
            try {
                log.Debug("ReviewProgressForm_Load");
                showStatus(hho.getResourceString("msg.progress.calculate"));
                tReviewProgressThread = new Thread(new ThreadStart(calculateReviewContacts));
                tReviewProgressThread.Start();
            }
            catch (Exception ex) {
                log.Debug("Thread state:" + ex.Message);
                this.Close();
            }
            log.Debug("/ReviewProgressForm_Load");
        }

        /// <summary>
        /// Set by the Cancel click before it aborts the worker, so the worker's catch block, which
        /// also receives the ThreadAbortException, skips the error message box and the close.
        /// </summary>
        private bool bIsCalledByCancel;
        private delegate void CloseFormDelegate();
        private delegate void ShowProgressDelegate(double percent, string statusMsg);
        private delegate void ShowStatusDelegate(string msg);

        /// <summary>
        /// Runs on the worker thread; form methods are reached through BeginInvoke so that they run
        /// on the UI thread.
        /// </summary>
        private void calculateReviewContacts() {
            try {
                this.reviewFilter.createFilterResult();

                showStatus(hho.getResourceString("msg.progress.close"));
                CloseFormDelegate closeDelegate = new CloseFormDelegate(this.closeForm);
                // BeginInvoke only queues closeForm, so the worker ends without waiting for the
                // form to close.
                this.BeginInvoke(closeDelegate);
            }
            catch (Exception ex) {
                log.Error("Error calculating review contacts:" + ex.Message);
                if (!bIsCalledByCancel) {
                    string msg = hho.getResourceString("error.review.calculatecontacts");
                    IXREFEN.ALRAVIA.Shared.Util.MessageBox(msg + ex.Message, MessageBoxIcon.Hand);
                    // closed on the form's own thread; after Cancel the click has closed it already
                    this.BeginInvoke(new CloseFormDelegate(this.Close));
                }
                try {
                    // thread will abort only if running
                    if (tReviewProgressThread.IsAlive) {
                        tReviewProgressThread.Abort();
                    }
                }
                catch (ThreadAbortException tEx) {
                    log.Debug("Error aborting thread:" + tEx.Message);
                }
                finally {
                    log.Debug(String.Format("Thread state - finally 1: {0}", tReviewProgressThread.ThreadState));
                    // Clearing the field drops the form's reference to the worker thread.
                    tReviewProgressThread = null;
                }
            }
        }

        private void closeForm() {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void showProgress(double percent, string statusMsg) {
            // percent is a fraction, so 0.37 becomes a Value of 37; the setter throws if the
            // result lies outside the bar's Minimum to Maximum range.
            this.pbarReviewProgress.Value = (int)(percent * 100.0F);
            this.sbPanelStatus.Text = statusMsg;
        }
        private void showStatus(string msg) {
            if (this.InvokeRequired) {
                this.BeginInvoke(new ShowStatusDelegate(this.showStatus), new object[] { msg });
                return;
            }
            this.sbPanelStatus.Text = msg;
        }

        // Events and DelegateCode
        private void hhoReviewFilter_ItemsPercentCalculatedEvent(double percent, string statusMsg)  {
            ShowProgressDelegate showDelegate = new ShowProgressDelegate(this.showProgress);
            this.BeginInvoke(showDelegate, new object[] { (double)percent, (string)statusMsg });
        }


        private void btnCancelReviewProgress_Click(object sender, System.EventArgs e) {
            try {
                bIsCalledByCancel = true;
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                // Abort raises a ThreadAbortException inside calculateReviewContacts, which the
                // bIsCalledByCancel flag keeps silent.
                this.tReviewProgressThread.Abort();
                this.Close();
            }
            catch (Exception ex) {
                log.Warn(ex.Message);
            }
        }
        /// <summary>
        /// Adds one config item per folder, in the order contacts, appointments, tasks, each with
        /// its message class; an empty folder array adds nothing for that kind.
        /// </summary>
        private System.Collections.ArrayList getCustomConfigList() {
            System.Collections.ArrayList config = new System.Collections.ArrayList();
            try {
                // Each restriction string is built once and shared by every folder of its kind.
                string contactRestriction = DataFilterConfig.getContactRestrict(hho.AddinSettings.SendPrivateData);
                for (int i = 0; i < hho.AddinSettings.ContactsSyncFolders.Length; i++) {
                    config.Add(new
                        HHCDataFilterConfigItem(hho.AddinSettings.ContactsSyncFolders[i], "IPM.Contact", contactRestriction));
                }
                string appointmentRestriction =
                    DataFilterConfig.getAppointmentsRestrict(hho.AddinSettings.CalendarStart, hho.AddinSettings.CalendarEnd, hho.AddinSettings.SendPrivateData);

                for (int i = 0; i < hho.AddinSettings.CalendarSyncFolders.Length; i++) {
                    config.Add(new
                        HHCDataFilterConfigItem(hho.AddinSettings.CalendarSyncFolders[i], "IPM.Appointment", appointmentRestriction));
                }
                string taskRestriction =
                    DataFilterConfig.getTasksRestrict(hho.AddinSettings.TasksStart, hho.AddinSettings.TasksDue, hho.AddinSettings.SyncActiveTasksOnly, hho.AddinSettings.SendPrivateData);
                for (int i = 0; i < hho.AddinSettings.TasksSyncFolders.Length; i++) {
                    config.Add(new
                        HHCDataFilterConfigItem(hho.AddinSettings.TasksSyncFolders[i], "IPM.Task", taskRestriction));
                }
            }
            catch (Exception ex) {
                // An exception ends the loops early, and the items added before it are still
                // returned.
                log.Debug(ex.Message);
            }
            return config;
        }
    }
}
