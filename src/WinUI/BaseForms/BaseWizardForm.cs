/*
 * A step-by-step settings assistant runs on top of a BaseController, which holds the data, the
 * current state and navigation between states. InitializeWizard must run before any button is
 * used. It picks wizard or single-dialog mode, hands the controller's data to InitializeView and
 * shows the view for the current state id. Next validates the current step and then advances. On
 * the last step, or in dialog mode once the view validates, Next finishes and saves GetWizardData
 * through the controller.
 * Subclasses supply the views, validation and data through the virtual methods, while closing
 * decides between asking to abort and saving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.Controllers;


namespace IXREFEN.ALRAVIA.WinUI.BaseForms
{
	/// <summary>
	/// Summary description for BaseWizardForm.
	/// </summary>
    public class BaseWizardForm : BaseDialogForm
    {
        #region Designer variables
        /// <summary>
        /// Set once in InitializeWizard; Next, Back, closing and IsInWizardMode all branch on it.
        /// </summary>
        private WizardFormMode m_formMode;
        /// <summary>
        /// Every button handler and the closing logic dereference this without a null check, so
        /// InitializeWizard must have been called first.
        /// </summary>
        private BaseController m_controller;
        protected Panel pnlWizardBanner;
        protected Label lblWizardStepName;
        private GroupBox gbBottomLine;
        private System.Windows.Forms.PictureBox pbWizardBannerLogo;
        protected Button btnBack;
        private GroupBox gbSeparator;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion Designer variables


        #region Form routine methods
        /// <summary>
        /// The base constructor runs first, so pnlButtons, btnOKNext, btnCancel and the error
        /// provider already exist when the code below repositions them and attaches handlers.
        /// </summary>
        protected BaseWizardForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Disposes of the resources (other than memory) used by the Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseWizardForm));
            this.pnlWizardBanner = new System.Windows.Forms.Panel();
            this.pbWizardBannerLogo = new System.Windows.Forms.PictureBox();
            this.lblWizardStepName = new System.Windows.Forms.Label();
            this.gbBottomLine = new System.Windows.Forms.GroupBox();
            this.btnBack = new System.Windows.Forms.Button();
            this.gbSeparator = new System.Windows.Forms.GroupBox();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.pnlWizardBanner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbWizardBannerLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.gbSeparator);
            this.pnlButtons.Controls.Add(this.btnBack);
            this.pnlButtons.Location = new System.Drawing.Point(0, 392);
            this.pnlButtons.Size = new System.Drawing.Size(570, 40);
            this.pnlButtons.Controls.SetChildIndex(this.btnBack, 0);
            this.pnlButtons.Controls.SetChildIndex(this.gbSeparator, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnOKNext, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnCancel, 0);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(376, 10);
            this.btnOKNext.Text = "&Next >";
            this.btnOKNext.Click += new System.EventHandler(this.btnOKNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(472, 10);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlWizardBanner
            // 
            this.pnlWizardBanner.BackColor = System.Drawing.Color.White;
            this.pnlWizardBanner.Controls.Add(this.pbWizardBannerLogo);
            this.pnlWizardBanner.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlWizardBanner.Location = new System.Drawing.Point(0, 0);
            this.pnlWizardBanner.Name = "pnlWizardBanner";
            this.pnlWizardBanner.Size = new System.Drawing.Size(570, 56);
            this.pnlWizardBanner.TabIndex = 1;
            // 
            // pbWizardBannerLogo
            // 
            this.pbWizardBannerLogo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
            this.pbWizardBannerLogo.Image = ((System.Drawing.Image)(resources.GetObject("pbWizardBannerLogo.Image")));
            this.pbWizardBannerLogo.Location = new System.Drawing.Point(16, 16);
            this.pbWizardBannerLogo.Name = "pbWizardBannerLogo";
            this.pbWizardBannerLogo.Size = new System.Drawing.Size(234, 32);
            this.pbWizardBannerLogo.TabIndex = 1;
            this.pbWizardBannerLogo.TabStop = false;
            // 
            // lblWizardStepName
            // 
            this.lblWizardStepName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(159)))), ((int)(((byte)(0)))));
            this.lblWizardStepName.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblWizardStepName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblWizardStepName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWizardStepName.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblWizardStepName.Location = new System.Drawing.Point(0, 56);
            this.lblWizardStepName.Name = "lblWizardStepName";
            this.lblWizardStepName.Size = new System.Drawing.Size(570, 16);
            this.lblWizardStepName.TabIndex = 2;
            this.lblWizardStepName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbBottomLine
            // 
            this.gbBottomLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbBottomLine.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbBottomLine.Location = new System.Drawing.Point(0, 0);
            this.gbBottomLine.Name = "gbBottomLine";
            this.gbBottomLine.Size = new System.Drawing.Size(368, 2);
            this.gbBottomLine.TabIndex = 3;
            this.gbBottomLine.TabStop = false;
            // 
            // btnBack
            // 
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnBack.Location = new System.Drawing.Point(290, 10);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(75, 23);
            this.btnBack.TabIndex = 2;
            this.btnBack.Text = "< &Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // gbSeparator
            // 
            this.gbSeparator.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(159)))), ((int)(((byte)(0)))));
            this.gbSeparator.Location = new System.Drawing.Point(0, 0);
            this.gbSeparator.Name = "gbSeparator";
            this.gbSeparator.Size = new System.Drawing.Size(570, 4);
            this.gbSeparator.TabIndex = 3;
            this.gbSeparator.TabStop = false;
            // 
            // BaseWizardForm
            // 
            this.ClientSize = new System.Drawing.Size(570, 432);
            this.Controls.Add(this.lblWizardStepName);
            this.Controls.Add(this.pnlWizardBanner);
            this.Name = "BaseWizardForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.pnlWizardBanner, 0);
            this.Controls.SetChildIndex(this.lblWizardStepName, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.pnlWizardBanner.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbWizardBannerLogo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion Form routine methods


        #region Wizard initialization
        /// <summary>
        /// Called once per InitializeWizard with the controller's Data, before the first view is
        /// activated.
        /// </summary>
        protected virtual void InitializeView(Object Data)
        {
        }

        public void InitializeWizard(BaseController controller)
        {
            m_controller = controller;

            // If the controller starts at its first state, the form runs as a wizard with Back
            // visible. If it starts at any other state, it acts as a single-page dialog with Back
            // hidden and disabled, centred on its parent.
            if (m_controller.CurrentState.IsFirst)
            {
                m_formMode = WizardFormMode.Wizard;
                btnBack.Visible = true;
            }
            else
            {
                m_formMode = WizardFormMode.Dialog;
                btnBack.Visible = false;
                btnBack.Enabled = false;
                this.StartPosition = FormStartPosition.CenterParent;
            }

            InitializeView(m_controller.Data);
            ActivateWizardView(controller.CurrentState.ID);
        }
        #endregion Wizard initialization


        #region Wizard routines
        protected virtual void DoFinish()
        {
            // DialogResult is set before Close so that OnForm_Closing takes its OK branch instead
            // of asking whether to abort. In dialog mode invalid data is not saved: the form stays open.
            if (m_formMode.Equals(WizardFormMode.Dialog) && !ValidateCurrentViewData(m_controller.CurrentState.ID)) return;
            m_controller.SaveData(this.GetWizardData());
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected virtual void DoCancel()
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected virtual void DoNext()
        {
            // In dialog mode, Next and Back never change the state.
            if (m_formMode.Equals(WizardFormMode.Wizard))
            {
                m_controller.GotoNextState();
                ActivateWizardView(m_controller.CurrentState.ID);
            }
        }

        protected virtual void DoBack()
        {
            if (m_formMode.Equals(WizardFormMode.Wizard))
            {
                m_controller.GotoPreviousState();
                ActivateWizardView(m_controller.CurrentState.ID);
            }
        }
        #endregion Wizard routines


        #region Virtual methods
        protected virtual void ActivateWizardView(int viewState)
        {
        }

        /// <summary>
        /// The default returns false. A subclass that does not override this cannot move past any
        /// step, and in dialog mode every OK close is cancelled.
        /// </summary>
        protected virtual bool ValidateCurrentViewData(int viewState)
        {
            return false;
        }

        protected virtual object GetWizardData()
        {
            return null;
        }
        #endregion Virtual methods


        #region Protected methods
        /// <summary>
        /// Jumps straight to any state id, with no validation and no check of the form mode.
        /// </summary>
        protected void SetViewState(int viewState)
        {
            m_controller.GotoState(viewState);
            ActivateWizardView(m_controller.CurrentState.ID);
        }
        #endregion Protected methods


        #region Event handlers
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.DoCancel();
        }

        private void btnOKNext_Click(object sender, System.EventArgs e)
        {
            // Finishing skips ValidateCurrentViewData here (DoFinish validates in dialog mode). On
            // any other step, the wizard advances only when the current step validates.
            if (m_controller.CurrentState.IsLast || m_formMode.Equals(WizardFormMode.Dialog))
            {
                this.DoFinish();
                return;
            }

            bool bValid = ValidateCurrentViewData(m_controller.CurrentState.ID);
            if (bValid) this.DoNext();
        }

        private void btnBack_Click(object sender, System.EventArgs e)
        {
            this.DoBack();
        }
        #endregion Event handlers


        #region Screen close
        protected override void OnForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Reached for every close without OK, such as the Cancel button or the window's close
            // box.
            if (this.DialogResult != DialogResult.OK)
            {
                if (m_formMode.Equals(WizardFormMode.Wizard))
                {
                    // Wizard mode always asks. A confirmed answer leaves Cancel false, so the form
                    // closes.
                    e.Cancel = !WizardAbortConfirmed();
                    if(e.Cancel) Connect.HHCAddin.AddinSettings.LoadAppSettings();
                }
                else
                {
                    // Dialog mode asks only when the base form reports unsaved changes. Otherwise
                    // it closes without a prompt.
                    if (IsFormDirty)
                    {
                        e.Cancel = !DialogAbortConfirmed();
                        if (e.Cancel) Connect.HHCAddin.AddinSettings.LoadAppSettings();
                    }
                }
            }
            else
            {
                if (m_formMode.Equals(WizardFormMode.Dialog))
                {
                    // When validation fails, the settings are reloaded and the form stays open.
                    if (ValidateCurrentViewData(m_controller.CurrentState.ID))
                    {
                        this.SaveFormData();
                    }
                    else
                    {
                        Connect.HHCAddin.AddinSettings.LoadAppSettings();
                        e.Cancel = true;
                    }
                }
                else
                {
                    this.SaveFormData();
                }
            }
        }

        protected override void SaveFormData()
        {
            m_controller.SaveData(GetWizardData());
        }

        protected override bool ValidateFormData()
        {
            return true;
        }

        private bool WizardAbortConfirmed()
        {
            DialogResult answer = GlobalUtils.Dialog(
                WizardAbortedWarningMessage,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning
                );

            // Yes is accepted as well as OK, so the check still holds if the dialog helper returns
            // either.
            if ((answer == DialogResult.OK) || (answer == DialogResult.Yes))
            {
                return true;
            }

            return false;
        }
        #endregion Screen close


        #region Public Test Subs
        protected BaseController Controller
        {
            get { return m_controller; }
        }
        #endregion Public Test Subs


        #region Private properties & methods
        /// <summary>
        /// The text is looked up by key in the base form's resource manager. Subclasses can
        /// override it to show a different warning.
        /// </summary>
        protected virtual string WizardAbortedWarningMessage
        {
            get
            {
                return m_ResManager.GetString("warn.wizard.dialog.aborted");
            }
        }

        #endregion Private properties & methods

        public bool IsInWizardMode
        {
            get
            {
                if (m_formMode.Equals (WizardFormMode.Wizard))
                {
                    return true;
                }
                return false;
            }

        }

    }

}
