#region Using Directives



using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using IXREFEN.ALRAVIA.CommandManagement;
using IXREFEN.ALRAVIA.Shared;


#endregion

namespace IXREFEN.ALRAVIA.WinUI.BaseForms {
    
    public class BaseDialogForm : BaseForm {


        #region Private Fields
        
        private CommandManager m_cmdMgr;
        
        #endregion

        /// <summary>
        /// Handler of the add-in's ConfigurationUpdated event (Addin.ConfigurationUpdated)
        /// </summary>
        public delegate void DelegateConfigurationUpdated(object sender, IXREFEN.ALRAVIA.Controllers.ControllerDataUpdatedArgs e);

        #region Constructor and Destructor
        
        public BaseDialogForm() {
            InitializeComponent();

            m_cmdMgr = new CommandManager();
            m_ResManager = new ResourceManager("IXREFEN.ALRAVIA.WinUI.UIResources", System.Reflection.Assembly.GetExecutingAssembly());
        }
        
        #endregion
        
        #region Protected Methods
        
        protected bool DialogAbortConfirmed() {
            DialogResult dr = GlobalUtils.Dialog(DialogAbortedWarningMessage, 
                                                                                    MessageBoxButtons.YesNo, 
                                                                                    MessageBoxIcon.Exclamation);
            switch (dr) {
                case DialogResult.OK:
                case DialogResult.Yes:
                    return true;
                default:
                    return false;
            }
        }
        
        protected virtual void InitializeCommandManager() {
            // Create and add in command manager the OK button command.
            CommandManager.Commands.Add(new Command("OK", 
                new Command.ExecuteHandler(OnCommandOK), 
                new Command.UpdateHandler(this.UpdateCommandOK)
            ));
            CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
        }        

        protected virtual void OnCommandOK(Command cmd) {
            // To be implemented by inheritor.
        }
        
        protected virtual void UpdateCommandOK(Command cmd) {
            btnOKNext.Enabled = IsFormDirty;
        }
        
        protected void EnableFormUpdatingListeners(Control.ControlCollection controlColl) {
            for (int i = 0; i < controlColl.Count; i++) {
                Control ctrl = controlColl[i];
                if (ctrl.Controls.Count > 0) {
                    this.EnableFormUpdatingListeners(ctrl.Controls);
                } else {
                    if (ctrl is TextBox) {
                        ctrl.TextChanged += new EventHandler(this.onFormUpdated);
                    } else if (ctrl is ComboBox || ctrl is ListBox || ctrl is CheckedListBox) {
                        ((ListControl)ctrl).SelectedValueChanged += new EventHandler(onFormUpdated);
                    } else if (ctrl is CheckBox) {
                        ((CheckBox)ctrl).CheckedChanged += new EventHandler(onFormUpdated);
                    } else if (ctrl is RadioButton) {
                        ((RadioButton)ctrl).CheckedChanged += new EventHandler(onFormUpdated);
                    } else if (ctrl is DateTimePicker) {
                        ((DateTimePicker)ctrl).ValueChanged += new EventHandler(onFormUpdated);
                    }
                }
            }
        }
        
        protected void DisableFormUpdatingListeners(Control.ControlCollection controlColl) {
            for (int i = 0; i < controlColl.Count; i++) {
                Control ctrl = controlColl[i];
                if (ctrl is TextBox) {
                    ctrl.TextChanged -= new EventHandler(this.onFormUpdated);
                } else if (ctrl is ComboBox || ctrl is ListBox || ctrl is CheckedListBox) {
                    ((ListControl)ctrl).SelectedValueChanged -= new EventHandler(onFormUpdated);
                } else if (ctrl is CheckBox) {
                    ((CheckBox)ctrl).CheckedChanged -= new EventHandler(onFormUpdated);
                } else if (ctrl is RadioButton) {
                    ((RadioButton)ctrl).CheckedChanged -= new EventHandler(onFormUpdated);
                } else if (ctrl is DateTimePicker) {
                    ((DateTimePicker)ctrl).ValueChanged -= new EventHandler(onFormUpdated);
                } else {
                    this.DisableFormUpdatingListeners(ctrl.Controls);
                }
            }
        }
        
        private void onFormUpdated(object sender, EventArgs e) {
            IsFormDirty = true;
        }

        #endregion

        #region Virtual Methods
        
        protected virtual string DialogAbortedWarningMessage {
            get { return(m_ResManager.GetString("warn.dialog.aborted")); }
        }
        
        protected virtual Control.ControlCollection EditableControls {
            get { return(this.Controls); }
        }

        /// <summary>
        /// Gets the command manager of this form.
        /// </summary>
        protected CommandManager CommandManager {
            get { return(m_cmdMgr); }
        }
        
        protected override void OnForm_Load(object sender, EventArgs e) {
            InitializeCommandManager();
            EnableFormUpdatingListeners(EditableControls);
        }

        protected virtual void OnForm_Closing(object sender, CancelEventArgs e) {
            if (this.DialogResult == DialogResult.OK) {
                if (ValidateFormData()) {
                    SaveFormData();
                } else {
                    e.Cancel = true;
                }
            } else {
                if (IsFormDirty && !DialogAbortConfirmed()) {
                    // Restore setings from application.
                    Connect.HHCAddin.AddinSettings.LoadAppSettings();
                    e.Cancel = true;
                }
            }
        }
        
        protected virtual void SaveFormData() {
            // To be implemented by inheritors.
        }

        protected virtual bool ValidateFormData() {
            // To be implemented by inheritors.
            // Validating user input data.
            return(true);
        }

        #endregion
        

        #region Designer generated code - Form Initialization
        
        protected System.Windows.Forms.Panel pnlButtons;
        protected System.Windows.Forms.Button btnCancel;
        protected System.Windows.Forms.Button btnOKNext;
        protected System.Windows.Forms.ErrorProvider epDialogErrorProvider;
        private IContainer components;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing ) {
	            if(components != null) {
		            components.Dispose();
	            }
            }
            base.Dispose( disposing );
        }
        protected System.Resources.ResourceManager m_ResManager;
        protected bool IsFormDirty = false;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOKNext = new System.Windows.Forms.Button();
            this.epDialogErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOKNext);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 226);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(368, 40);
            this.pnlButtons.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(272, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            // 
            // btnOKNext
            // 
            this.btnOKNext.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOKNext.Enabled = false;
            this.btnOKNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOKNext.Location = new System.Drawing.Point(192, 8);
            this.btnOKNext.Name = "btnOKNext";
            this.btnOKNext.Size = new System.Drawing.Size(75, 23);
            this.btnOKNext.TabIndex = 0;
            this.btnOKNext.Text = "&OK";
            // 
            // epDialogErrorProvider
            // 
            this.epDialogErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
            this.epDialogErrorProvider.ContainerControl = this;
            // 
            // BaseDialogForm
            // 
            this.AcceptButton = this.btnOKNext;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(368, 266);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseDialogForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BaseForm -  v.1.0.0.0";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnForm_Closing);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
