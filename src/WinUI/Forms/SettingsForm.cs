/*
 * The settings assistant. As a wizard (first start) it shows three pages: Welcome, Main and Finish;
 * as a dialog (Settings menu, tray) it shows the Main page alone with OK. The Main page holds the
 * sync server account (with an account test), the Outlook folders to synchronize (one per kind),
 * the contacts, calendar and tasks filters and, behind Advanced, the field map. The controls are
 * filled from the live AddinSettings in InitializeView and copied back into the same object by
 * GetWizardData, which the controller hands to Actions.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;

using IXREFEN.ALRAVIA.CommandManagement;
using IXREFEN.ALRAVIA.Controllers;
using IXREFEN.ALRAVIA.DomainModel;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.WinUI.BaseForms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

#endregion

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
    /// <summary>
    /// Settings wizard and dialog.
    /// </summary>
    public class SettingsForm : BaseWizardForm
    {
        #region Fields
        private static readonly ILog log = Connect.logAddin;

        private const int VIEW_WELCOME = 0;
        private const int VIEW_MAIN = 1;
        private const int VIEW_FINISH = 2;

        // Height the field map adds to the Main page when Advanced is open.
        private const int ADVANCED_HEIGHT = 200;

        private Addin hho;
        private DTOWizardData m_wizardData;
        private AddinSettings m_settings;

        private int m_currentView = -1;
        private bool m_isAdvancedShown = false;
        private bool m_isMainValidated = false;

        // Account data as the last passed test (or the saved, valid settings) left them.
        private string m_testedUserName = null;
        private string m_testedPassword = null;
        private string m_testedServer = null;
        private AccountTypeName m_accTypeName;
        private string m_storeID = "";

        private HHCOutlookContact m_defaultContact = null;
        private bool m_isDefaultContactRead = false;

        /// <summary>
        /// True once the form has loaded; read by DataGridComboBoxColumn.
        /// </summary>
        internal bool m_isFormInitialized = false;

        /// <summary>
        /// The field map of the account type; its MappedFieldsList is the grid's data source.
        /// </summary>
        internal FieldsMap FieldsMap;
        #endregion

        #region GUI Controls
        private System.Windows.Forms.Panel pnlWelcome;
        private System.Windows.Forms.Label lblWelcomeTitle;
        private System.Windows.Forms.Label lblWelcomeText;
        private System.Windows.Forms.LinkLabel lnkRegister;
        private System.Windows.Forms.Label lblWelcomeNext;

        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.GroupBox gbAccount;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnTestAccount;
        private System.Windows.Forms.LinkLabel lnkForgotPassword;
        private System.Windows.Forms.Label lblAccountStatus;
        private System.Windows.Forms.Button btnOptions;

        private System.Windows.Forms.GroupBox gbContacts;
        private System.Windows.Forms.Label lblContactsFolder;
        private System.Windows.Forms.TextBox txtContactsFolder;
        private System.Windows.Forms.Button btnPickContactsFolder;
        private System.Windows.Forms.RadioButton rbSyncAllContacts;
        private System.Windows.Forms.RadioButton rbSyncSelectedContacts;
        private System.Windows.Forms.Button btnSelectContacts;
        private System.Windows.Forms.Label lblContactsCount;

        private System.Windows.Forms.GroupBox gbCalendar;
        private System.Windows.Forms.Label lblCalendarFolder;
        private System.Windows.Forms.TextBox txtCalendarFolder;
        private System.Windows.Forms.Button btnPickCalendarFolder;
        private System.Windows.Forms.Label lblCalendarStart;
        private System.Windows.Forms.ComboBox cmbCalendarStart;
        private System.Windows.Forms.Label lblCalendarEnd;
        private System.Windows.Forms.ComboBox cmbCalendarEnd;
        private System.Windows.Forms.Button btnViewCalendar;

        private System.Windows.Forms.GroupBox gbTasks;
        private System.Windows.Forms.Label lblTasksFolder;
        private System.Windows.Forms.TextBox txtTasksFolder;
        private System.Windows.Forms.Button btnPickTasksFolder;
        private System.Windows.Forms.Label lblTasksStart;
        private System.Windows.Forms.ComboBox cmbTasksStart;
        private System.Windows.Forms.Label lblTasksDue;
        private System.Windows.Forms.ComboBox cmbTasksDue;
        private System.Windows.Forms.CheckBox chkActiveTasksOnly;
        private System.Windows.Forms.Button btnViewTasks;

        private System.Windows.Forms.Button btnSyncDataInfo;
        private System.Windows.Forms.Button btnAdvanced;
        internal System.Windows.Forms.DataGrid dgFieldMap;

        private System.Windows.Forms.Panel pnlFinish;
        private System.Windows.Forms.Label lblFinishTitle;
        private System.Windows.Forms.Label lblFinishText;
        #endregion

        #region Constructor

        public SettingsForm()
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            // Next must not close the wizard and Cancel must not close it before its own handler
            // asked: both buttons close the form only through DoFinish / DoCancel.
            this.btnOKNext.DialogResult = DialogResult.None;
            this.btnCancel.DialogResult = DialogResult.None;

            this.hho = Connect.HHCAddin;

            hho.ConfigurationUpdated += new DelegateConfigurationUpdated(OnConfigurationUpdated);
        }

        #endregion

        #region Windows Forms Designer generated code
        /// <summary>
        /// Builds the three pages; the base forms supply banner, step label and buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlWelcome = new System.Windows.Forms.Panel();
            this.lblWelcomeTitle = new System.Windows.Forms.Label();
            this.lblWelcomeText = new System.Windows.Forms.Label();
            this.lnkRegister = new System.Windows.Forms.LinkLabel();
            this.lblWelcomeNext = new System.Windows.Forms.Label();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.gbAccount = new System.Windows.Forms.GroupBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnTestAccount = new System.Windows.Forms.Button();
            this.lnkForgotPassword = new System.Windows.Forms.LinkLabel();
            this.lblAccountStatus = new System.Windows.Forms.Label();
            this.btnOptions = new System.Windows.Forms.Button();
            this.gbContacts = new System.Windows.Forms.GroupBox();
            this.lblContactsFolder = new System.Windows.Forms.Label();
            this.txtContactsFolder = new System.Windows.Forms.TextBox();
            this.btnPickContactsFolder = new System.Windows.Forms.Button();
            this.rbSyncAllContacts = new System.Windows.Forms.RadioButton();
            this.rbSyncSelectedContacts = new System.Windows.Forms.RadioButton();
            this.btnSelectContacts = new System.Windows.Forms.Button();
            this.lblContactsCount = new System.Windows.Forms.Label();
            this.gbCalendar = new System.Windows.Forms.GroupBox();
            this.lblCalendarFolder = new System.Windows.Forms.Label();
            this.txtCalendarFolder = new System.Windows.Forms.TextBox();
            this.btnPickCalendarFolder = new System.Windows.Forms.Button();
            this.lblCalendarStart = new System.Windows.Forms.Label();
            this.cmbCalendarStart = new System.Windows.Forms.ComboBox();
            this.lblCalendarEnd = new System.Windows.Forms.Label();
            this.cmbCalendarEnd = new System.Windows.Forms.ComboBox();
            this.btnViewCalendar = new System.Windows.Forms.Button();
            this.gbTasks = new System.Windows.Forms.GroupBox();
            this.lblTasksFolder = new System.Windows.Forms.Label();
            this.txtTasksFolder = new System.Windows.Forms.TextBox();
            this.btnPickTasksFolder = new System.Windows.Forms.Button();
            this.lblTasksStart = new System.Windows.Forms.Label();
            this.cmbTasksStart = new System.Windows.Forms.ComboBox();
            this.lblTasksDue = new System.Windows.Forms.Label();
            this.cmbTasksDue = new System.Windows.Forms.ComboBox();
            this.chkActiveTasksOnly = new System.Windows.Forms.CheckBox();
            this.btnViewTasks = new System.Windows.Forms.Button();
            this.btnSyncDataInfo = new System.Windows.Forms.Button();
            this.btnAdvanced = new System.Windows.Forms.Button();
            this.dgFieldMap = new System.Windows.Forms.DataGrid();
            this.pnlFinish = new System.Windows.Forms.Panel();
            this.lblFinishTitle = new System.Windows.Forms.Label();
            this.lblFinishText = new System.Windows.Forms.Label();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.pnlWelcome.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.gbAccount.SuspendLayout();
            this.gbContacts.SuspendLayout();
            this.gbCalendar.SuspendLayout();
            this.gbTasks.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgFieldMap)).BeginInit();
            this.pnlFinish.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlWelcome
            // 
            this.pnlWelcome.Controls.Add(this.lblWelcomeTitle);
            this.pnlWelcome.Controls.Add(this.lblWelcomeText);
            this.pnlWelcome.Controls.Add(this.lnkRegister);
            this.pnlWelcome.Controls.Add(this.lblWelcomeNext);
            this.pnlWelcome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWelcome.Name = "pnlWelcome";
            this.pnlWelcome.TabIndex = 3;
            this.pnlWelcome.Visible = false;
            // 
            // lblWelcomeTitle
            // 
            this.lblWelcomeTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWelcomeTitle.Location = new System.Drawing.Point(24, 16);
            this.lblWelcomeTitle.Name = "lblWelcomeTitle";
            this.lblWelcomeTitle.Size = new System.Drawing.Size(520, 20);
            this.lblWelcomeTitle.TabIndex = 0;
            this.lblWelcomeTitle.Text = "Welcome";
            // 
            // lblWelcomeText
            // 
            this.lblWelcomeText.Location = new System.Drawing.Point(24, 48);
            this.lblWelcomeText.Name = "lblWelcomeText";
            this.lblWelcomeText.Size = new System.Drawing.Size(520, 112);
            this.lblWelcomeText.TabIndex = 1;
            this.lblWelcomeText.Text = "This assistant sets up the synchronization of your Outlook contacts, appointments " +
                "and tasks with your handheld. The add-in sends your Outlook data to the sync server " +
                "and brings the changes made on the handheld back into Outlook.\r\n\r\n" +
                "You need an account on the sync server to synchronize. If you have none yet, " +
                "create one first.";
            // 
            // lnkRegister
            // 
            this.lnkRegister.Location = new System.Drawing.Point(24, 168);
            this.lnkRegister.Name = "lnkRegister";
            this.lnkRegister.Size = new System.Drawing.Size(300, 18);
            this.lnkRegister.TabIndex = 2;
            this.lnkRegister.TabStop = true;
            this.lnkRegister.Text = "Create an account";
            this.lnkRegister.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnRegister_LinkClicked);
            // 
            // lblWelcomeNext
            // 
            this.lblWelcomeNext.Location = new System.Drawing.Point(24, 280);
            this.lblWelcomeNext.Name = "lblWelcomeNext";
            this.lblWelcomeNext.Size = new System.Drawing.Size(520, 18);
            this.lblWelcomeNext.TabIndex = 3;
            this.lblWelcomeNext.Text = "Click Next to continue.";
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.gbAccount);
            this.pnlMain.Controls.Add(this.gbContacts);
            this.pnlMain.Controls.Add(this.gbCalendar);
            this.pnlMain.Controls.Add(this.gbTasks);
            this.pnlMain.Controls.Add(this.btnSyncDataInfo);
            this.pnlMain.Controls.Add(this.btnAdvanced);
            this.pnlMain.Controls.Add(this.dgFieldMap);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.TabIndex = 4;
            this.pnlMain.Visible = false;
            // 
            // gbAccount
            // 
            this.gbAccount.Controls.Add(this.lblUserName);
            this.gbAccount.Controls.Add(this.txtUserName);
            this.gbAccount.Controls.Add(this.lblPassword);
            this.gbAccount.Controls.Add(this.txtPassword);
            this.gbAccount.Controls.Add(this.btnTestAccount);
            this.gbAccount.Controls.Add(this.lnkForgotPassword);
            this.gbAccount.Controls.Add(this.lblAccountStatus);
            this.gbAccount.Controls.Add(this.btnOptions);
            this.gbAccount.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbAccount.Location = new System.Drawing.Point(8, 4);
            this.gbAccount.Name = "gbAccount";
            this.gbAccount.Size = new System.Drawing.Size(554, 74);
            this.gbAccount.TabIndex = 0;
            this.gbAccount.TabStop = false;
            this.gbAccount.Text = "Sync server account";
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(8, 20);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(80, 20);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "User name:";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(92, 19);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(150, 21);
            this.txtUserName.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(8, 46);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(80, 20);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password:";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(92, 45);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(150, 21);
            this.txtPassword.TabIndex = 3;
            // 
            // btnTestAccount
            // 
            this.btnTestAccount.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTestAccount.Location = new System.Drawing.Point(256, 18);
            this.btnTestAccount.Name = "btnTestAccount";
            this.btnTestAccount.Size = new System.Drawing.Size(100, 23);
            this.btnTestAccount.TabIndex = 4;
            this.btnTestAccount.Text = "&Test account";
            // 
            // lnkForgotPassword
            // 
            this.lnkForgotPassword.Location = new System.Drawing.Point(256, 48);
            this.lnkForgotPassword.Name = "lnkForgotPassword";
            this.lnkForgotPassword.Size = new System.Drawing.Size(110, 18);
            this.lnkForgotPassword.TabIndex = 5;
            this.lnkForgotPassword.TabStop = true;
            this.lnkForgotPassword.Text = "Forgot password?";
            this.lnkForgotPassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnForgotPassword_LinkClicked);
            // 
            // lblAccountStatus
            // 
            this.lblAccountStatus.Location = new System.Drawing.Point(366, 20);
            this.lblAccountStatus.Name = "lblAccountStatus";
            this.lblAccountStatus.Size = new System.Drawing.Size(180, 20);
            this.lblAccountStatus.TabIndex = 6;
            this.lblAccountStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnOptions
            // 
            this.btnOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOptions.Location = new System.Drawing.Point(471, 44);
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new System.Drawing.Size(75, 23);
            this.btnOptions.TabIndex = 7;
            this.btnOptions.Text = "&Options...";
            // 
            // gbContacts
            // 
            this.gbContacts.Controls.Add(this.lblContactsFolder);
            this.gbContacts.Controls.Add(this.txtContactsFolder);
            this.gbContacts.Controls.Add(this.btnPickContactsFolder);
            this.gbContacts.Controls.Add(this.rbSyncAllContacts);
            this.gbContacts.Controls.Add(this.rbSyncSelectedContacts);
            this.gbContacts.Controls.Add(this.btnSelectContacts);
            this.gbContacts.Controls.Add(this.lblContactsCount);
            this.gbContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbContacts.Location = new System.Drawing.Point(8, 80);
            this.gbContacts.Name = "gbContacts";
            this.gbContacts.Size = new System.Drawing.Size(554, 70);
            this.gbContacts.TabIndex = 1;
            this.gbContacts.TabStop = false;
            this.gbContacts.Text = "Contacts";
            // 
            // lblContactsFolder
            // 
            this.lblContactsFolder.Location = new System.Drawing.Point(8, 20);
            this.lblContactsFolder.Name = "lblContactsFolder";
            this.lblContactsFolder.Size = new System.Drawing.Size(60, 20);
            this.lblContactsFolder.TabIndex = 0;
            this.lblContactsFolder.Text = "Folder:";
            this.lblContactsFolder.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtContactsFolder
            // 
            this.txtContactsFolder.Location = new System.Drawing.Point(72, 19);
            this.txtContactsFolder.Name = "txtContactsFolder";
            this.txtContactsFolder.ReadOnly = true;
            this.txtContactsFolder.Size = new System.Drawing.Size(436, 21);
            this.txtContactsFolder.TabIndex = 1;
            // 
            // btnPickContactsFolder
            // 
            this.btnPickContactsFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnPickContactsFolder.Location = new System.Drawing.Point(518, 18);
            this.btnPickContactsFolder.Name = "btnPickContactsFolder";
            this.btnPickContactsFolder.Size = new System.Drawing.Size(28, 23);
            this.btnPickContactsFolder.TabIndex = 2;
            this.btnPickContactsFolder.Text = "...";
            // 
            // rbSyncAllContacts
            // 
            this.rbSyncAllContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbSyncAllContacts.Location = new System.Drawing.Point(72, 45);
            this.rbSyncAllContacts.Name = "rbSyncAllContacts";
            this.rbSyncAllContacts.Size = new System.Drawing.Size(100, 18);
            this.rbSyncAllContacts.TabIndex = 3;
            this.rbSyncAllContacts.Text = "All contacts";
            // 
            // rbSyncSelectedContacts
            // 
            this.rbSyncSelectedContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbSyncSelectedContacts.Location = new System.Drawing.Point(176, 45);
            this.rbSyncSelectedContacts.Name = "rbSyncSelectedContacts";
            this.rbSyncSelectedContacts.Size = new System.Drawing.Size(130, 18);
            this.rbSyncSelectedContacts.TabIndex = 4;
            this.rbSyncSelectedContacts.Text = "Selected contacts";
            // 
            // btnSelectContacts
            // 
            this.btnSelectContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSelectContacts.Location = new System.Drawing.Point(310, 42);
            this.btnSelectContacts.Name = "btnSelectContacts";
            this.btnSelectContacts.Size = new System.Drawing.Size(115, 23);
            this.btnSelectContacts.TabIndex = 5;
            this.btnSelectContacts.Text = "&Select contacts...";
            this.btnSelectContacts.Click += new System.EventHandler(this.OnSelectContacts_Click);
            // 
            // lblContactsCount
            // 
            this.lblContactsCount.Location = new System.Drawing.Point(432, 45);
            this.lblContactsCount.Name = "lblContactsCount";
            this.lblContactsCount.Size = new System.Drawing.Size(114, 18);
            this.lblContactsCount.TabIndex = 6;
            this.lblContactsCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbCalendar
            // 
            this.gbCalendar.Controls.Add(this.lblCalendarFolder);
            this.gbCalendar.Controls.Add(this.txtCalendarFolder);
            this.gbCalendar.Controls.Add(this.btnPickCalendarFolder);
            this.gbCalendar.Controls.Add(this.lblCalendarStart);
            this.gbCalendar.Controls.Add(this.cmbCalendarStart);
            this.gbCalendar.Controls.Add(this.lblCalendarEnd);
            this.gbCalendar.Controls.Add(this.cmbCalendarEnd);
            this.gbCalendar.Controls.Add(this.btnViewCalendar);
            this.gbCalendar.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbCalendar.Location = new System.Drawing.Point(8, 152);
            this.gbCalendar.Name = "gbCalendar";
            this.gbCalendar.Size = new System.Drawing.Size(554, 70);
            this.gbCalendar.TabIndex = 2;
            this.gbCalendar.TabStop = false;
            this.gbCalendar.Text = "Calendar";
            // 
            // lblCalendarFolder
            // 
            this.lblCalendarFolder.Location = new System.Drawing.Point(8, 20);
            this.lblCalendarFolder.Name = "lblCalendarFolder";
            this.lblCalendarFolder.Size = new System.Drawing.Size(60, 20);
            this.lblCalendarFolder.TabIndex = 0;
            this.lblCalendarFolder.Text = "Folder:";
            this.lblCalendarFolder.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCalendarFolder
            // 
            this.txtCalendarFolder.Location = new System.Drawing.Point(72, 19);
            this.txtCalendarFolder.Name = "txtCalendarFolder";
            this.txtCalendarFolder.ReadOnly = true;
            this.txtCalendarFolder.Size = new System.Drawing.Size(436, 21);
            this.txtCalendarFolder.TabIndex = 1;
            // 
            // btnPickCalendarFolder
            // 
            this.btnPickCalendarFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnPickCalendarFolder.Location = new System.Drawing.Point(518, 18);
            this.btnPickCalendarFolder.Name = "btnPickCalendarFolder";
            this.btnPickCalendarFolder.Size = new System.Drawing.Size(28, 23);
            this.btnPickCalendarFolder.TabIndex = 2;
            this.btnPickCalendarFolder.Text = "...";
            // 
            // lblCalendarStart
            // 
            this.lblCalendarStart.Location = new System.Drawing.Point(8, 46);
            this.lblCalendarStart.Name = "lblCalendarStart";
            this.lblCalendarStart.Size = new System.Drawing.Size(60, 20);
            this.lblCalendarStart.TabIndex = 3;
            this.lblCalendarStart.Text = "From:";
            this.lblCalendarStart.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbCalendarStart
            // 
            this.cmbCalendarStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCalendarStart.Location = new System.Drawing.Point(72, 44);
            this.cmbCalendarStart.Name = "cmbCalendarStart";
            this.cmbCalendarStart.Size = new System.Drawing.Size(140, 21);
            this.cmbCalendarStart.TabIndex = 4;
            // 
            // lblCalendarEnd
            // 
            this.lblCalendarEnd.Location = new System.Drawing.Point(216, 46);
            this.lblCalendarEnd.Name = "lblCalendarEnd";
            this.lblCalendarEnd.Size = new System.Drawing.Size(44, 20);
            this.lblCalendarEnd.TabIndex = 5;
            this.lblCalendarEnd.Text = "Until:";
            this.lblCalendarEnd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbCalendarEnd
            // 
            this.cmbCalendarEnd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCalendarEnd.Location = new System.Drawing.Point(264, 44);
            this.cmbCalendarEnd.Name = "cmbCalendarEnd";
            this.cmbCalendarEnd.Size = new System.Drawing.Size(140, 21);
            this.cmbCalendarEnd.TabIndex = 6;
            // 
            // btnViewCalendar
            // 
            this.btnViewCalendar.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnViewCalendar.Location = new System.Drawing.Point(471, 43);
            this.btnViewCalendar.Name = "btnViewCalendar";
            this.btnViewCalendar.Size = new System.Drawing.Size(75, 23);
            this.btnViewCalendar.TabIndex = 7;
            this.btnViewCalendar.Text = "&View...";
            this.btnViewCalendar.Click += new System.EventHandler(this.OnViewCalendar_Click);
            // 
            // gbTasks
            // 
            this.gbTasks.Controls.Add(this.lblTasksFolder);
            this.gbTasks.Controls.Add(this.txtTasksFolder);
            this.gbTasks.Controls.Add(this.btnPickTasksFolder);
            this.gbTasks.Controls.Add(this.lblTasksStart);
            this.gbTasks.Controls.Add(this.cmbTasksStart);
            this.gbTasks.Controls.Add(this.lblTasksDue);
            this.gbTasks.Controls.Add(this.cmbTasksDue);
            this.gbTasks.Controls.Add(this.chkActiveTasksOnly);
            this.gbTasks.Controls.Add(this.btnViewTasks);
            this.gbTasks.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbTasks.Location = new System.Drawing.Point(8, 224);
            this.gbTasks.Name = "gbTasks";
            this.gbTasks.Size = new System.Drawing.Size(554, 70);
            this.gbTasks.TabIndex = 3;
            this.gbTasks.TabStop = false;
            this.gbTasks.Text = "Tasks";
            // 
            // lblTasksFolder
            // 
            this.lblTasksFolder.Location = new System.Drawing.Point(8, 20);
            this.lblTasksFolder.Name = "lblTasksFolder";
            this.lblTasksFolder.Size = new System.Drawing.Size(60, 20);
            this.lblTasksFolder.TabIndex = 0;
            this.lblTasksFolder.Text = "Folder:";
            this.lblTasksFolder.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtTasksFolder
            // 
            this.txtTasksFolder.Location = new System.Drawing.Point(72, 19);
            this.txtTasksFolder.Name = "txtTasksFolder";
            this.txtTasksFolder.ReadOnly = true;
            this.txtTasksFolder.Size = new System.Drawing.Size(436, 21);
            this.txtTasksFolder.TabIndex = 1;
            // 
            // btnPickTasksFolder
            // 
            this.btnPickTasksFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnPickTasksFolder.Location = new System.Drawing.Point(518, 18);
            this.btnPickTasksFolder.Name = "btnPickTasksFolder";
            this.btnPickTasksFolder.Size = new System.Drawing.Size(28, 23);
            this.btnPickTasksFolder.TabIndex = 2;
            this.btnPickTasksFolder.Text = "...";
            // 
            // lblTasksStart
            // 
            this.lblTasksStart.Location = new System.Drawing.Point(8, 46);
            this.lblTasksStart.Name = "lblTasksStart";
            this.lblTasksStart.Size = new System.Drawing.Size(60, 20);
            this.lblTasksStart.TabIndex = 3;
            this.lblTasksStart.Text = "Start:";
            this.lblTasksStart.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbTasksStart
            // 
            this.cmbTasksStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTasksStart.Location = new System.Drawing.Point(72, 44);
            this.cmbTasksStart.Name = "cmbTasksStart";
            this.cmbTasksStart.Size = new System.Drawing.Size(104, 21);
            this.cmbTasksStart.TabIndex = 4;
            // 
            // lblTasksDue
            // 
            this.lblTasksDue.Location = new System.Drawing.Point(178, 46);
            this.lblTasksDue.Name = "lblTasksDue";
            this.lblTasksDue.Size = new System.Drawing.Size(36, 20);
            this.lblTasksDue.TabIndex = 5;
            this.lblTasksDue.Text = "Due:";
            this.lblTasksDue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbTasksDue
            // 
            this.cmbTasksDue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTasksDue.Location = new System.Drawing.Point(216, 44);
            this.cmbTasksDue.Name = "cmbTasksDue";
            this.cmbTasksDue.Size = new System.Drawing.Size(128, 21);
            this.cmbTasksDue.TabIndex = 6;
            // 
            // chkActiveTasksOnly
            // 
            this.chkActiveTasksOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkActiveTasksOnly.Location = new System.Drawing.Point(350, 45);
            this.chkActiveTasksOnly.Name = "chkActiveTasksOnly";
            this.chkActiveTasksOnly.Size = new System.Drawing.Size(118, 18);
            this.chkActiveTasksOnly.TabIndex = 7;
            this.chkActiveTasksOnly.Text = "Active tasks only";
            // 
            // btnViewTasks
            // 
            this.btnViewTasks.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnViewTasks.Location = new System.Drawing.Point(471, 43);
            this.btnViewTasks.Name = "btnViewTasks";
            this.btnViewTasks.Size = new System.Drawing.Size(75, 23);
            this.btnViewTasks.TabIndex = 8;
            this.btnViewTasks.Text = "V&iew...";
            this.btnViewTasks.Click += new System.EventHandler(this.OnViewTasks_Click);
            // 
            // btnSyncDataInfo
            // 
            this.btnSyncDataInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSyncDataInfo.Location = new System.Drawing.Point(8, 296);
            this.btnSyncDataInfo.Name = "btnSyncDataInfo";
            this.btnSyncDataInfo.Size = new System.Drawing.Size(110, 23);
            this.btnSyncDataInfo.TabIndex = 4;
            this.btnSyncDataInfo.Text = "Sync data i&nfo";
            // 
            // btnAdvanced
            // 
            this.btnAdvanced.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAdvanced.Location = new System.Drawing.Point(452, 296);
            this.btnAdvanced.Name = "btnAdvanced";
            this.btnAdvanced.Size = new System.Drawing.Size(110, 23);
            this.btnAdvanced.TabIndex = 5;
            this.btnAdvanced.Text = "&Advanced >>";
            // 
            // dgFieldMap
            // 
            this.dgFieldMap.CaptionVisible = false;
            this.dgFieldMap.DataMember = "";
            this.dgFieldMap.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgFieldMap.Location = new System.Drawing.Point(8, 326);
            this.dgFieldMap.Name = "dgFieldMap";
            this.dgFieldMap.Size = new System.Drawing.Size(554, 186);
            this.dgFieldMap.TabIndex = 6;
            this.dgFieldMap.Visible = false;
            // 
            // pnlFinish
            // 
            this.pnlFinish.Controls.Add(this.lblFinishTitle);
            this.pnlFinish.Controls.Add(this.lblFinishText);
            this.pnlFinish.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFinish.Name = "pnlFinish";
            this.pnlFinish.TabIndex = 5;
            this.pnlFinish.Visible = false;
            // 
            // lblFinishTitle
            // 
            this.lblFinishTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinishTitle.Location = new System.Drawing.Point(24, 16);
            this.lblFinishTitle.Name = "lblFinishTitle";
            this.lblFinishTitle.Size = new System.Drawing.Size(520, 20);
            this.lblFinishTitle.TabIndex = 0;
            this.lblFinishTitle.Text = "Settings complete";
            // 
            // lblFinishText
            // 
            this.lblFinishText.Location = new System.Drawing.Point(24, 48);
            this.lblFinishText.Name = "lblFinishText";
            this.lblFinishText.Size = new System.Drawing.Size(520, 60);
            this.lblFinishText.TabIndex = 1;
            this.lblFinishText.Text = "Click Finish to save your settings; your data is then sent to the handheld.";
            // 
            // SettingsForm
            // 
            this.ClientSize = new System.Drawing.Size(570, 432);
            this.Controls.Add(this.pnlWelcome);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlFinish);
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.Controls.SetChildIndex(this.pnlWelcome, 0);
            this.Controls.SetChildIndex(this.pnlMain, 0);
            this.Controls.SetChildIndex(this.pnlFinish, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.pnlWelcome.ResumeLayout(false);
            this.gbAccount.ResumeLayout(false);
            this.gbAccount.PerformLayout();
            this.gbContacts.ResumeLayout(false);
            this.gbContacts.PerformLayout();
            this.gbCalendar.ResumeLayout(false);
            this.gbCalendar.PerformLayout();
            this.gbTasks.ResumeLayout(false);
            this.gbTasks.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgFieldMap)).EndInit();
            this.pnlMain.ResumeLayout(false);
            this.pnlFinish.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Configuration updated event handler

        private void OnConfigurationUpdated(object sender, ControllerDataUpdatedArgs e)
        {
            log.Debug("SettingsForm: configuration updated by " + e.SubjectName);
        }

        #endregion

        #region Form load

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            base.OnForm_Load(sender, e);

            SetFormTitle();
            m_isFormInitialized = true;
        }

        #endregion

        #region Wizard overrides

        /// <summary>
        /// Fills the controls from the live settings. Runs from InitializeWizard, before Load hooks
        /// the listeners that mark the form dirty.
        /// </summary>
        protected override void InitializeView(object data)
        {
            m_wizardData = (DTOWizardData)data;
            m_settings = m_wizardData.CurrentAddinSettings;

            string password = GetSettingsPassword();
            txtUserName.Text = m_settings.HHCUserName;
            txtPassword.Text = password;
            m_accTypeName = m_settings.AccTypeName;
            m_storeID = m_settings.StoreID;

            // Saved settings that were valid count as a passed account test for the same account.
            if (m_settings.SyncSettingsOK)
            {
                m_testedUserName = Util.returnIfExists(m_settings.HHCUserName).Trim();
                m_testedPassword = password;
                m_testedServer = m_settings.HHCServer;
                lblAccountStatus.Text = "Account type: " + m_accTypeName.ToString();
            }

            txtContactsFolder.Text = GetFirstFolder(m_settings.ContactsSyncFolders);
            txtCalendarFolder.Text = GetFirstFolder(m_settings.CalendarSyncFolders);
            txtTasksFolder.Text = GetFirstFolder(m_settings.TasksSyncFolders);

            rbSyncAllContacts.Checked = m_settings.SyncAllData;
            rbSyncSelectedContacts.Checked = !m_settings.SyncAllData;
            btnSelectContacts.Enabled = !m_settings.SyncAllData;

            FillStartCombo(cmbCalendarStart, m_settings.CalendarStart);
            FillEndCombo(cmbCalendarEnd, m_settings.CalendarEnd);
            FillStartCombo(cmbTasksStart, m_settings.TasksStart);
            FillEndCombo(cmbTasksDue, m_settings.TasksDue);
            chkActiveTasksOnly.Checked = m_settings.SyncActiveTasksOnly;

            LoadFieldMap();
        }

        protected override void ActivateWizardView(int viewState)
        {
            m_currentView = viewState;

            pnlWelcome.Visible = (viewState == VIEW_WELCOME);
            pnlMain.Visible = (viewState == VIEW_MAIN);
            pnlFinish.Visible = (viewState == VIEW_FINISH);

            if (IsInWizardMode)
            {
                switch (viewState)
                {
                    case VIEW_WELCOME:
                        lblWizardStepName.Text = " Step 1 of 3: Welcome";
                        break;
                    case VIEW_MAIN:
                        lblWizardStepName.Text = " Step 2 of 3: Account and data to synchronize";
                        break;
                    default:
                        lblWizardStepName.Text = " Step 3 of 3: Finish";
                        break;
                }
                btnBack.Enabled = (viewState != VIEW_WELCOME);
                btnOKNext.Enabled = true;
                btnOKNext.Text = (viewState == VIEW_FINISH) ? "&Finish" : "&Next >";
            }
            else
            {
                lblWizardStepName.Text = " Account and data to synchronize";
                btnOKNext.Text = "&OK";
            }

            ShowFieldMap();
        }

        /// <summary>
        /// Main is valid with a user name, a passed account test for the entered account and at
        /// least one chosen folder, each of which resolves in Outlook.
        /// </summary>
        protected override bool ValidateCurrentViewData(int viewState)
        {
            if (viewState != VIEW_MAIN)
            {
                return true;
            }

            m_isMainValidated = false;

            if (!IsUserNameValid())
            {
                return false;
            }

            // An account not tested yet (or changed since) is tested now.
            if (!IsAccountTested() && !TestAccount(false))
            {
                return false;
            }

            FormValidator.ControlValidator isDataValid = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            string noFolderMessage = m_ResManager.GetString("warn.settings.node.notselected");

            bool anyFolder = (txtContactsFolder.Text.Length > 0) || (txtCalendarFolder.Text.Length > 0) || (txtTasksFolder.Text.Length > 0);

            txtContactsFolder.Tag = anyFolder && IsFolderResolved(txtContactsFolder.Text);
            txtCalendarFolder.Tag = IsFolderResolved(txtCalendarFolder.Text);
            txtTasksFolder.Tag = IsFolderResolved(txtTasksFolder.Text);

            bool valid =
                FormValidator.FieldIsValid(epDialogErrorProvider, txtContactsFolder, noFolderMessage, isDataValid) &
                FormValidator.FieldIsValid(epDialogErrorProvider, txtCalendarFolder, noFolderMessage, isDataValid) &
                FormValidator.FieldIsValid(epDialogErrorProvider, txtTasksFolder, noFolderMessage, isDataValid);

            m_isMainValidated = valid;
            return valid;
        }

        /// <summary>
        /// Copies the control values into the live settings of the wizard data and returns that
        /// data. Runs two or three times per close, so it only assigns.
        /// </summary>
        protected override object GetWizardData()
        {
            AddinSettings settings = m_wizardData.CurrentAddinSettings;

            settings.HHCUserName = txtUserName.Text.Trim();
            settings.HHCPassword = new Password(txtPassword.Text);
            settings.AccTypeName = m_accTypeName;
            settings.StoreID = m_storeID;

            settings.ContactsSyncFolders = GetFolderArray(txtContactsFolder.Text);
            settings.CalendarSyncFolders = GetFolderArray(txtCalendarFolder.Text);
            settings.TasksSyncFolders = GetFolderArray(txtTasksFolder.Text);

            settings.SyncAllData = rbSyncAllContacts.Checked;
            settings.CalendarStart = GetComboValue(cmbCalendarStart);
            settings.CalendarEnd = GetComboValue(cmbCalendarEnd);
            settings.TasksStart = GetComboValue(cmbTasksStart);
            settings.TasksDue = GetComboValue(cmbTasksDue);
            settings.SyncActiveTasksOnly = chkActiveTasksOnly.Checked;

            if (m_isMainValidated)
            {
                settings.SyncSettingsOK = true;
            }

            WriteFieldsInfo(settings.ConfigData);

            return m_wizardData;
        }

        /// <summary>
        /// Sets the result without a second Close: under Mono setting DialogResult on a modal form
        /// already raises Closing, and a Close after a cancelled Closing would raise it again with
        /// DialogResult None (a second abort prompt, or the discard prompt after a failed OK).
        /// In dialog mode the page is validated first, so a failed OK leaves the live settings as they were.
        /// </summary>
        protected override void DoFinish()
        {
            if (!IsInWizardMode && !ValidateCurrentViewData(Controller.CurrentState.ID)) return;
            Controller.SaveData(this.GetWizardData());
            this.DialogResult = DialogResult.OK;
        }

        protected override void DoCancel()
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region Commands

        protected override void InitializeCommandManager()
        {
            base.InitializeCommandManager();

            // declare commands
            CommandManager.Commands.Add(new Command(Commands.CMD_TEST_HHC_ACCOUNT, new Command.ExecuteHandler(this.OnCommandTestAccount), null));
            CommandManager.Commands.Add(new Command(Commands.CMD_OPTIONS, new Command.ExecuteHandler(this.OnCommandOptions), null));
            CommandManager.Commands.Add(new Command(Commands.CMD_PICK_CONTACTS_FOLDER, new Command.ExecuteHandler(this.OnCommandPickContactsFolder), null));
            CommandManager.Commands.Add(new Command(Commands.CMD_PICK_CALENDAR_FOLDER, new Command.ExecuteHandler(this.OnCommandPickCalendarFolder), null));
            CommandManager.Commands.Add(new Command(Commands.CMD_PICK_TASKS_FOLDER, new Command.ExecuteHandler(this.OnCommandPickTasksFolder), null));
            CommandManager.Commands.Add(new Command(Commands.CMD_RB_SYNC_ALL_CONTACTS, null, null));
            CommandManager.Commands.Add(new Command(Commands.CMD_RB_SYNC_SELECTED_CONTACTS, null, new Command.UpdateHandler(this.UpdateCommandSyncSelectedContacts)));
            CommandManager.Commands.Add(new Command(Commands.CMD_SYNC_DATA_INFO, new Command.ExecuteHandler(this.OnCommandSyncDataInfo), null));
            CommandManager.Commands.Add(new Command(Commands.CMD_ADVANCED, new Command.ExecuteHandler(this.OnCommandAdvanced), null));

            // assign command instances
            CommandManager.Commands[Commands.CMD_TEST_HHC_ACCOUNT].CommandInstances.Add(new Object[] { btnTestAccount });
            CommandManager.Commands[Commands.CMD_OPTIONS].CommandInstances.Add(new Object[] { btnOptions });
            CommandManager.Commands[Commands.CMD_PICK_CONTACTS_FOLDER].CommandInstances.Add(new Object[] { btnPickContactsFolder });
            CommandManager.Commands[Commands.CMD_PICK_CALENDAR_FOLDER].CommandInstances.Add(new Object[] { btnPickCalendarFolder });
            CommandManager.Commands[Commands.CMD_PICK_TASKS_FOLDER].CommandInstances.Add(new Object[] { btnPickTasksFolder });
            CommandManager.Commands[Commands.CMD_RB_SYNC_ALL_CONTACTS].CommandInstances.Add(new Object[] { rbSyncAllContacts });
            CommandManager.Commands[Commands.CMD_RB_SYNC_SELECTED_CONTACTS].CommandInstances.Add(new Object[] { rbSyncSelectedContacts });
            CommandManager.Commands[Commands.CMD_SYNC_DATA_INFO].CommandInstances.Add(new Object[] { btnSyncDataInfo });
            CommandManager.Commands[Commands.CMD_ADVANCED].CommandInstances.Add(new Object[] { btnAdvanced });
        }

        /// <summary>
        /// The wizard's Next is always enabled; the dialog's OK follows the dirty flag.
        /// </summary>
        protected override void UpdateCommandOK(Command cmd)
        {
            if (IsInWizardMode)
            {
                btnOKNext.Enabled = true;
            }
            else
            {
                base.UpdateCommandOK(cmd);
            }
        }

        private void UpdateCommandSyncSelectedContacts(Command cmd)
        {
            btnSelectContacts.Enabled = rbSyncSelectedContacts.Checked;
        }

        private void OnCommandTestAccount(Command cmd)
        {
            if (IsUserNameValid())
            {
                TestAccount(true);
            }
        }

        /// <summary>
        /// Opens the preferences (server URL, proxy, private data) as the Preferences menu does.
        /// </summary>
        private void OnCommandOptions(Command cmd)
        {
            try
            {
                PreferencesForm preferencesForm = new PreferencesForm(hho.AddinSettings);
                if (preferencesForm.ShowDialog() == DialogResult.OK)
                {
                    hho.OnConfigurationUpdated(new ControllerDataUpdatedArgs(Commands.SUBJECT_NAME_PREF));
                }
                preferencesForm.Dispose();
            }
            catch (Exception ex)
            {
                log.Warn("OnCommandOptions error: " + ex.Message);
                Util.MessageBox(ex.Message, MessageBoxIcon.Exclamation);
            }
        }

        private void OnCommandPickContactsFolder(Command cmd)
        {
            PickFolder(txtContactsFolder, Outlook.OlItemType.olContactItem);
        }

        private void OnCommandPickCalendarFolder(Command cmd)
        {
            PickFolder(txtCalendarFolder, Outlook.OlItemType.olAppointmentItem);
        }

        private void OnCommandPickTasksFolder(Command cmd)
        {
            PickFolder(txtTasksFolder, Outlook.OlItemType.olTaskItem);
        }

        private void OnCommandSyncDataInfo(Command cmd)
        {
            PreferencesForm.OnSyncDataInfo_Click(this, EventArgs.Empty);
        }

        private void OnCommandAdvanced(Command cmd)
        {
            m_isAdvancedShown = !m_isAdvancedShown;
            ShowFieldMap();
        }

        #endregion

        #region GUI events

        private void OnRegister_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                GlobalUtils.ProcessStart(Constants.HHC_REGISTER_ACOUNT_LINK);
            }
            catch (Exception ex)
            {
                log.Warn("OnRegister_LinkClicked error: " + ex.Message);
                Util.MessageBox(ex.Message, MessageBoxIcon.Exclamation);
            }
        }

        private void OnForgotPassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!IsUserNameValid())
            {
                return;
            }

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                HttpManager.ProxySetting = m_settings.Proxy;
                HttpManager httpMgr = new HttpManager();
                bool sent = httpMgr.RetrievePasswordRequest(m_settings.HHCServer, txtUserName.Text.Trim());
                Cursor.Current = Cursors.Default;

                if (sent)
                {
                    Util.MessageBox("Your password has been sent to the e-mail address of your account.", MessageBoxIcon.Information);
                }
                else
                {
                    Util.MessageBox("The sync server did not send your password.", MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                log.Warn("RetrievePasswordRequest error: " + ex.Message);
                Util.MessageBox("Your password could not be sent: " + ex.Message, MessageBoxIcon.Warning);
            }
        }

        private void OnSelectContacts_Click(object sender, EventArgs e)
        {
            if (txtContactsFolder.Text.Length == 0)
            {
                epDialogErrorProvider.SetError(txtContactsFolder, m_ResManager.GetString("warn.settings.node.notselected"));
                return;
            }

            try
            {
                ContactSelectorForm selector = new ContactSelectorForm(new string[] { txtContactsFolder.Text }, m_settings.SendPrivateData);
                selector.ShowDialog();
                if (selector.isExitWithOK)
                {
                    lblContactsCount.Text = string.Format("{0}/{1} selected", selector.syncableContactsNumber, selector.totalContactsNumber);
                }
                selector.Dispose();
            }
            catch (Exception ex)
            {
                log.Warn("OnSelectContacts_Click error: " + ex.Message);
                Util.MessageBox(ex.Message, MessageBoxIcon.Exclamation);
            }
        }

        private void OnViewCalendar_Click(object sender, EventArgs e)
        {
            ViewSyncItems(true, txtCalendarFolder, GetComboValue(cmbCalendarStart), GetComboValue(cmbCalendarEnd), false);
        }

        private void OnViewTasks_Click(object sender, EventArgs e)
        {
            ViewSyncItems(false, txtTasksFolder, GetComboValue(cmbTasksStart), GetComboValue(cmbTasksDue), chkActiveTasksOnly.Checked);
        }

        #endregion

        #region Account

        private bool IsUserNameValid()
        {
            FormValidator.ControlValidator hasText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            return FormValidator.FieldIsValid(epDialogErrorProvider, txtUserName, hho.getResourceString("msg.settings.incomplete"), hasText);
        }

        /// <summary>
        /// True when the entered account on the current server passed a test (or was saved valid).
        /// </summary>
        private bool IsAccountTested()
        {
            return txtUserName.Text.Trim().Equals(m_testedUserName)
                && txtPassword.Text.Equals(m_testedPassword)
                && Util.returnIfExists(m_settings.HHCServer).Equals(m_testedServer);
        }

        /// <summary>
        /// Logs in on the sync server and reads the account status. A passed test remembers the
        /// account and its type; an expired or disabled account does not pass.
        /// </summary>
        private bool TestAccount(bool showSuccess)
        {
            string userName = txtUserName.Text.Trim();
            string password = txtPassword.Text;
            string server = m_settings.HHCServer;
            string message = null;
            bool passed = false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                HttpManager.ProxySetting = m_settings.Proxy;
                HttpManager httpMgr = new HttpManager();

                if (httpMgr.TestLoginRequest(server, userName, password))
                {
                    DTOAccountStatusResponse status = httpMgr.AccountStatusRequest(server, userName, password);

                    if (status.HHCAccountTypeStatus == AccountTypeStatus.Expired)
                    {
                        message = "Your account has expired. Renew it to synchronize.";
                    }
                    else if (status.HHCAccountTypeStatus == AccountTypeStatus.Disabled)
                    {
                        message = "Your account is disabled.";
                    }
                    else
                    {
                        SetAccountType(status.HHCAccountTypeName);
                        m_testedUserName = userName;
                        m_testedPassword = password;
                        m_testedServer = server;
                        passed = true;
                        IsFormDirty = true;
                        lblAccountStatus.Text = "Account type: " + m_accTypeName.ToString();
                        if (showSuccess)
                        {
                            message = "The account test succeeded.";
                        }
                    }
                }
                else
                {
                    message = "The sync server did not accept the login.";
                }
            }
            catch (SubscriptionExpiredException see)
            {
                message = "Your subscription has expired: " + see.Message;
            }
            catch (AuthorizationFailedException afe)
            {
                message = "The user name or password is wrong: " + afe.Message;
            }
            catch (ForbiddenException fe)
            {
                message = "Access to the sync server was refused: " + fe.Message;
            }
            catch (HHCCommunicationException ce)
            {
                message = "The sync server could not be reached: " + ce.Message;
            }
            catch (Exception ex)
            {
                message = "The account test failed: " + ex.Message;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            if (!passed)
            {
                log.Warn("Account test failed for " + userName + ": " + message);
                lblAccountStatus.Text = "Account not verified";
            }

            if (message != null)
            {
                Util.MessageBox(message, passed ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            }

            return passed;
        }

        /// <summary>
        /// Keeps the account type; a change between the WM and the other field maps reloads the
        /// field map.
        /// </summary>
        private void SetAccountType(AccountTypeName accTypeName)
        {
            bool isMapChanged = IsWMAccount(accTypeName) != IsWMAccount(m_accTypeName);
            m_accTypeName = accTypeName;
            if (isMapChanged)
            {
                LoadFieldMap();
            }
        }

        private static bool IsWMAccount(AccountTypeName accTypeName)
        {
            return accTypeName.ToString().StartsWith("WM");
        }

        private string GetSettingsPassword()
        {
            try
            {
                if (m_settings.HHCPassword != null)
                {
                    return Util.returnIfExists(m_settings.HHCPassword.getDecryptedText());
                }
            }
            catch (Exception ex)
            {
                log.Warn("SettingsForm: password not readable: " + ex.Message);
            }
            return "";
        }

        #endregion

        #region Folders

        /// <summary>
        /// Names of the top-level Outlook folders (the stores), the roots the folder picker shows.
        /// </summary>
        private string[] GetStoreRootNames()
        {
            ArrayList names = new ArrayList();
            Outlook.Folders stores = hho.OutlookNameSpace.Folders;
            for (int i = 1; i <= stores.Count; i++)
            {
                Outlook.MAPIFolder store = stores[i];
                names.Add(store.Name);
            }
            return (string[])names.ToArray(typeof(string));
        }

        private void PickFolder(TextBox txtFolder, Outlook.OlItemType itemType)
        {
            try
            {
                PickFolderForm pickForm = new PickFolderForm(GetStoreRootNames(), itemType);
                if (pickForm.ShowDialog() == DialogResult.OK && pickForm.SelectedFolder != null)
                {
                    txtFolder.Text = pickForm.SelectedFolder.FullFolderPath;
                    m_storeID = pickForm.SelectedFolder.StoreID;
                    epDialogErrorProvider.SetError(txtFolder, "");
                    if (txtFolder == txtContactsFolder)
                    {
                        lblContactsCount.Text = "";
                    }
                }
                pickForm.Dispose();
            }
            catch (Exception ex)
            {
                log.Warn("PickFolder error: " + ex.Message);
                Util.MessageBox(ex.Message, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// An empty path (kind not synchronized) counts as resolved. HHCMAPIFolder tells the user
        /// itself when a path is not found.
        /// </summary>
        private bool IsFolderResolved(string folderPath)
        {
            if (folderPath.Length == 0)
            {
                return true;
            }

            HHCMAPIFolder folder = null;
            try
            {
                folder = new HHCMAPIFolder(folderPath);
                return folder.MAPIFolder != null
                    && String.Compare(NormalizeFolderPath(folder.FullFolderPath), NormalizeFolderPath(folderPath), true) == 0;
            }
            catch (Exception ex)
            {
                log.Warn("Folder " + folderPath + " not resolved: " + ex.Message);
                return false;
            }
            finally
            {
                if (folder != null)
                {
                    folder.Dispose();
                }
            }
        }

        private static string NormalizeFolderPath(string folderPath)
        {
            return folderPath.Replace("/", "\\").Trim('\\');
        }

        private void ViewSyncItems(bool isCalendarView, TextBox txtFolder, int startMode, int endMode, bool activeTasks)
        {
            if (txtFolder.Text.Length == 0)
            {
                epDialogErrorProvider.SetError(txtFolder, m_ResManager.GetString("warn.settings.node.notselected"));
                return;
            }

            try
            {
                using (ViewSyncItemsForm viewForm = new ViewSyncItemsForm(isCalendarView, new string[] { txtFolder.Text },
                    m_settings.SendPrivateData, startMode, endMode, activeTasks))
                {
                    viewForm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                log.Warn("ViewSyncItems error: " + ex.Message);
                Util.MessageBox(ex.Message, MessageBoxIcon.Exclamation);
            }
        }

        private static string GetFirstFolder(string[] folders)
        {
            if (folders == null || folders.Length == 0 || folders[0] == null)
            {
                return "";
            }
            return folders[0];
        }

        private static string[] GetFolderArray(string folderPath)
        {
            if (folderPath.Length == 0)
            {
                return new string[0];
            }
            return new string[] { folderPath };
        }

        #endregion

        #region Date range combos

        private void FillStartCombo(ComboBox cmb, int value)
        {
            cmb.Items.Clear();
            cmb.Items.Add(new ComboDataSource("No limit", (int)SyncStartBefore.None));
            cmb.Items.Add(new ComboDataSource("1 week back", (int)SyncStartBefore.OneWeek));
            cmb.Items.Add(new ComboDataSource("2 weeks back", (int)SyncStartBefore.TwoWeeks));
            cmb.Items.Add(new ComboDataSource("3 weeks back", (int)SyncStartBefore.ThreeWeeks));
            cmb.Items.Add(new ComboDataSource("4 weeks back", (int)SyncStartBefore.FourWeeks));
            SelectComboValue(cmb, value);
        }

        private void FillEndCombo(ComboBox cmb, int value)
        {
            cmb.Items.Clear();
            cmb.Items.Add(new ComboDataSource("No limit", (int)SyncEndAfter.None));
            cmb.Items.Add(new ComboDataSource("1 month ahead", (int)SyncEndAfter.OneMonth));
            cmb.Items.Add(new ComboDataSource("2 months ahead", (int)SyncEndAfter.TwoMonths));
            cmb.Items.Add(new ComboDataSource("3 months ahead", (int)SyncEndAfter.ThreeMonths));
            cmb.Items.Add(new ComboDataSource("4 months ahead", (int)SyncEndAfter.FourMonths));
            cmb.Items.Add(new ComboDataSource("5 months ahead", (int)SyncEndAfter.FiveMonths));
            cmb.Items.Add(new ComboDataSource("6 months ahead", (int)SyncEndAfter.SixMonths));
            cmb.Items.Add(new ComboDataSource("12 months ahead", (int)SyncEndAfter.TwelveMonths));
            cmb.Items.Add(new ComboDataSource("18 months ahead", (int)SyncEndAfter.EighteenMonths));
            SelectComboValue(cmb, value);
        }

        private static void SelectComboValue(ComboBox cmb, int value)
        {
            cmb.DisplayMember = "Data";
            cmb.SelectedIndex = 0;
            for (int i = 0; i < cmb.Items.Count; i++)
            {
                if (((ComboDataSource)cmb.Items[i]).EnumValue == value)
                {
                    cmb.SelectedIndex = i;
                    break;
                }
            }
        }

        private static int GetComboValue(ComboBox cmb)
        {
            ComboDataSource item = cmb.SelectedItem as ComboDataSource;
            if (item == null)
            {
                return 0;
            }
            return item.EnumValue;
        }

        #endregion

        #region Field map

        /// <summary>
        /// Builds the field map of the account type and binds it to the grid; each row takes the
        /// Outlook name and user name saved in ConfigData.FieldsInfo for its handheld field.
        /// </summary>
        private void LoadFieldMap()
        {
            FieldsMap = new FieldsMap(m_accTypeName);
            ArrayList rows = FieldsMap.MappedFieldsList;
            ArrayList fieldsInfo = m_settings.ConfigData.FieldsInfo;

            for (int i = 0; i < rows.Count; i++)
            {
                DTOFieldInfo row = (DTOFieldInfo)rows[i];
                HHCFieldInfo fieldInfo = FindFieldInfo(fieldsInfo, row.getBBName());
                if (fieldInfo != null)
                {
                    row.OutlookName = fieldInfo.OutlookName;
                    if (fieldInfo.ACTName != null && fieldInfo.ACTName.Length > 0)
                    {
                        row.UserDefinedName = fieldInfo.ACTName;
                    }
                }
                row.OutlookData = GetSampleOutlookData(row.OutlookName);
            }

            DataGridTableStyle ts = new DataGridTableStyle();
            ts.MappingName = "ArrayList";

            DataGridTextBoxColumn colHHName = new DataGridTextBoxColumn();
            colHHName.MappingName = "HHName";
            colHHName.HeaderText = Constants.MAPPING_BB_NAME;
            colHHName.Width = 110;
            colHHName.ReadOnly = true;

            DataGridComboBoxColumn colOutlookName = new DataGridComboBoxColumn(this);
            colOutlookName.MappingName = "OutlookName";
            colOutlookName.HeaderText = Constants.MAPPING_OUTLOOK_NAME;
            colOutlookName.Width = 150;

            DataGridTextBoxColumn colUserName = new DataGridTextBoxColumn();
            colUserName.MappingName = "UserDefinedName";
            colUserName.HeaderText = Constants.MAPPING_ACT_NAME;
            colUserName.Width = 110;

            DataGridTextBoxColumn colOutlookData = new DataGridTextBoxColumn();
            colOutlookData.MappingName = "OutlookData";
            colOutlookData.HeaderText = Constants.MAPPING_OUTLOOK_DATA;
            colOutlookData.Width = 120;
            colOutlookData.ReadOnly = true;

            ts.GridColumnStyles.AddRange(new DataGridColumnStyle[] { colHHName, colOutlookName, colUserName, colOutlookData });

            dgFieldMap.TableStyles.Clear();
            dgFieldMap.TableStyles.Add(ts);
            dgFieldMap.DataSource = rows;
        }

        /// <summary>
        /// Writes the grid rows into the field infos: existing entries get the Outlook name through
        /// setOutlookName (which dates a change for the config upload), missing ones are added.
        /// </summary>
        private void WriteFieldsInfo(Config config)
        {
            if (FieldsMap == null)
            {
                return;
            }

            if (config.FieldsInfo == null)
            {
                config.FieldsInfo = new ArrayList();
            }
            ArrayList fieldsInfo = config.FieldsInfo;
            ArrayList rows = FieldsMap.MappedFieldsList;

            for (int i = 0; i < rows.Count; i++)
            {
                DTOFieldInfo row = (DTOFieldInfo)rows[i];
                string outlookName = Util.returnIfExists(row.OutlookName);
                HHCFieldInfo fieldInfo = FindFieldInfo(fieldsInfo, row.getBBName());
                if (fieldInfo != null)
                {
                    fieldInfo.setOutlookName(outlookName);
                    fieldInfo.ACTName = row.UserDefinedName;
                }
                else
                {
                    fieldsInfo.Add(new HHCFieldInfo(outlookName, row.getBBName(), row.OutlookData, row.UserDefinedName));
                }
            }
        }

        private static HHCFieldInfo FindFieldInfo(ArrayList fieldsInfo, string bbName)
        {
            if (fieldsInfo == null)
            {
                return null;
            }
            for (int i = 0; i < fieldsInfo.Count; i++)
            {
                HHCFieldInfo fieldInfo = fieldsInfo[i] as HHCFieldInfo;
                if (fieldInfo != null && bbName.Equals(fieldInfo.BBName))
                {
                    return fieldInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the field map below the Main page while Advanced is open.
        /// </summary>
        private void ShowFieldMap()
        {
            bool isShown = m_isAdvancedShown && (m_currentView == VIEW_MAIN);

            dgFieldMap.Visible = isShown;
            this.ClientSize = new Size(570, isShown ? 432 + ADVANCED_HEIGHT : 432);
            btnAdvanced.Text = m_isAdvancedShown ? "&Advanced <<" : "&Advanced >>";
        }

        /// <summary>
        /// The first contact of the default contacts folder, for the sample data column; null when
        /// there is none. Read once.
        /// </summary>
        public HHCOutlookContact GetDefaultContact()
        {
            if (!m_isDefaultContactRead)
            {
                m_isDefaultContactRead = true;
                try
                {
                    Outlook.MAPIFolder contactsFolder = hho.OutlookNameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
                    Outlook.Items items = contactsFolder.Items;
                    if (items.Count > 0)
                    {
                        object item = items[1];
                        if (item is Outlook.ContactItem)
                        {
                            m_defaultContact = new HHCOutlookContact((Outlook.ContactItem)item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("GetDefaultContact: " + ex.Message);
                    m_defaultContact = null;
                }
            }
            return m_defaultContact;
        }

        /// <summary>
        /// The default contact's value of an Outlook field, or "".
        /// </summary>
        public string GetSampleOutlookData(string outlookName)
        {
            try
            {
                if (outlookName == null || outlookName.Length == 0 || outlookName.Equals(hho.getDoNotMapString()))
                {
                    return "";
                }

                HHCOutlookContact contact = GetDefaultContact();
                if (contact == null)
                {
                    return "";
                }
                return Util.returnIfExists(contact.getContactProperty(outlookName));
            }
            catch (Exception ex)
            {
                log.Debug("GetSampleOutlookData(" + outlookName + "): " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Called by the field map's combo column when a mapping changed.
        /// </summary>
        public void OnFormUpdated(object sender, EventArgs e)
        {
            IsFormDirty = true;
        }

        #endregion
    }
}
