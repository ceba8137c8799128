/*
 * Dialog that shows folders below a set of root paths in a tree and lets the user choose one. The
 * constructor turns the paths into folder objects, the load handler fills the tree from them for
 * the requested item type, selecting a node marks the form dirty and enables OK, validation
 * requires a selected node, and saving copies that node's folder into SelectedFolder for the
 * caller to read.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using log4net;	
using IXREFEN.ALRAVIA.DomainModel;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.Shared.Exceptions;
using IXREFEN.ALRAVIA.WinUI.BaseForms;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
	/// <summary>
	/// Summary description for PickFolderForm.
	/// </summary>
	public class PickFolderForm : BaseDialogForm
	{
		private System.ComponentModel.IContainer components;

		private HHCMAPIFolder m_selectedFolder = null;
		private OlItemType m_outlookType;
        private Addin hho = null;

        private System.Windows.Forms.TreeView tvMAPIFolders;
		private HHCMAPIFolder[] m_selectedFolders;
		

        /// <summary>
        /// InitializeComponent is the first step, so a failure while building the root folders
        /// (logged as a warning) leaves the form with its tree, empty.
        /// </summary>
        public PickFolderForm(string[] rootFullFolderPaths, OlItemType outlookType) 
        {
            try 
            {
                // Required for Windows Form Designer support
                InitializeComponent();
                m_selectedFolders = this.GetRootFolders(rootFullFolderPaths);  
                m_outlookType = outlookType;
                hho = Connect.HHCAddin;
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
            }
		}


        /// <summary>
        /// Null entries are skipped, so { "A", null, "B" } gives two folders; the typed ToArray
        /// call turns the ArrayList into an HHCMAPIFolder array. A null array throws on Length.
        /// </summary>
        private HHCMAPIFolder[] GetRootFolders(string[] rootFoldersPaths)
        {
            ArrayList selectedFoldersArray = new ArrayList();
            for (int i = 0; i < rootFoldersPaths.Length; i++)
            {
                if (rootFoldersPaths[i] != null)
                {
                    HHCMAPIFolder selFolder = new HHCMAPIFolder(rootFoldersPaths[i]);
                    selectedFoldersArray.Add(selFolder);
                }
            }

            return (HHCMAPIFolder[])selectedFoldersArray.ToArray(typeof(HHCMAPIFolder));
        }

        #region Form Methods

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            try
            {
                ArrayList folders = new ArrayList();
  
                try 
                {
                    // The tree is filled before the base load runs and the title is set; a fill
                    // error is logged as a warning so the dialog still opens, possibly empty.
                    if (m_selectedFolders != null) 
                    {
                        Util.loadTreeView(m_selectedFolders,tvMAPIFolders,m_outlookType,true);
                    }
                } 
                catch (Exception ex) 
                {
                    log.Warn("Error loading PickFolderForm: " + ex.Message);
                }
                base.OnForm_Load(sender, e);
                this.SetFormTitle();
            }
            catch (Exception ex) 
            {
                log.Debug("Error loading PickFolderForm: " + ex.Message);
            }
        }

        /// <summary>
        /// Save form data.
        /// This method is called from the BaseDialogForm form, when we want to save the form data 
        /// </summary>
        protected override void SaveFormData()
        {
            // The cast needs a selected node whose Tag is an HHCMAPIFolder; IsNodeSelected is the
            // check ValidateFormData makes for the first part.
            this.m_selectedFolder = (HHCMAPIFolder) tvMAPIFolders.SelectedNode.Tag;
        }

        #endregion

        #region Data Binding Methods

        private void OnMAPIFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selecting any node counts as a change and enables OK, which is how the dialog can be
            // confirmed.
            this.IsFormDirty = true;
            this.btnOKNext.Enabled = true;
        }

        #endregion

        #region Properties

        public HHCMAPIFolder SelectedFolder 
        {
            get
            {
                return m_selectedFolder;
            }
            set
            {
                m_selectedFolder = value;
            }
        }

        #endregion

        #region Form Validation Methods

        protected override bool ValidateFormData()
        {
            string errorMsgKey = m_ResManager.GetString("warn.settings.node.notselected");
            FormValidator.ControlValidator ctrlValidator
                = new FormValidator.ControlValidator(FormValidator.IsDataValid);

            // The selection result is put in the tree's Tag just before FieldIsValid is called
            // with the tree, the resolved warning text and the IsDataValid delegate.
            this.tvMAPIFolders.Tag = this.IsNodeSelected();

            return FormValidator.FieldIsValid(this.epDialogErrorProvider, 
                                            this.tvMAPIFolders, errorMsgKey, ctrlValidator);
        }

        private bool IsNodeSelected()
        {
            if (tvMAPIFolders.SelectedNode == null)
                return false;

            return true;
        }

        protected override System.Windows.Forms.Control.ControlCollection EditableControls
        {
            get
            {
                // All of the form's controls are reported as editable.
                return this.Controls;
            }
        }

        #endregion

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickFolderForm));
            this.tvMAPIFolders = new System.Windows.Forms.TreeView();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Size = new System.Drawing.Size(250, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(83, 5);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(163, 5);
            // 
            // tvMAPIFolders
            // 
            this.tvMAPIFolders.Location = new System.Drawing.Point(12, 12);
            this.tvMAPIFolders.Name = "tvMAPIFolders";
            this.tvMAPIFolders.Size = new System.Drawing.Size(226, 208);
            this.tvMAPIFolders.TabIndex = 1;
            this.tvMAPIFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnMAPIFolders_AfterSelect);
            // 
            // PickFolderForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(250, 266);
            this.ControlBox = false;
            this.Controls.Add(this.tvMAPIFolders);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PickFolderForm";
            this.Text = "Select folder";
            this.Controls.SetChildIndex(this.tvMAPIFolders, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        // Log4net logger
        private static readonly ILog log  = Connect.logAddin;
    }
}
