/*
 * A dialog that edits a ProxySettings value handed in by the caller. On load the settings fill the
 * check boxes and text fields, and only the fields that apply are enabled; SaveFormData writes the
 * fields back. Every edit marks the form dirty and recomputes the OK button. With a proxy on, the
 * rule keeps OK disabled until a test request through the entered proxy has succeeded with no
 * edits since. The test builds a WebProxy from the validated fields and requests the add-in's
 * server through it; ValidateFormData runs the same test again when the proxy is on.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using IXREFEN.ALRAVIA.CommandManagement;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.WinUI.BaseForms;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
	public class ProxySettingsForm : BaseDialogForm
	{
		/// <summary>
		/// Read by LoadProxySettings to fill the controls and assigned by SaveFormData; it is set
		/// once in the constructor.
		/// </summary>
		public ProxySettings ProxySettings;
		/// <summary>
		/// Becomes true after a test gets a response and is never reset here. OK still needs a
		/// fresh test after each edit, because every edit sets IsFormDirty again.
		/// </summary>
		private bool m_isTestMessageSent;
		private Addin hho;
		private AddinSettings addinSettings;
		/// <summary>
		/// Set only at the end of OnForm_Load, so change events raised while LoadProxySettings
		/// fills the controls do not recompute OK in EnableControls.
		/// </summary>
		private bool m_isFormInitialized;
		private TextBox txtTestStatus;
		private TextBox txtPassword;
		private TextBox txtUserName;
		private Button btnTestProxy;
		private Label lblPassword;
		private Label lblUserName;
		private CheckBox chkUserProxyServer;
		private Label lblAddress;
		private Label lblPort;
		private TextBox txtAddress;
		private TextBox txtPort;
		private ToolTip toolTipProxy;
		private CheckBox chkAuthenticationRequired;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The add-in comes from the static Connect.HHCAddin; its settings supply the server URL
		/// that TestProxy requests.
		/// </summary>
		public ProxySettingsForm(ProxySettings proxySettings)
		{
			InitializeComponent();
			ProxySettings = proxySettings;
			hho = Connect.HHCAddin;
			addinSettings = hho.AddinSettings;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProxySettingsForm));
			this.txtTestStatus = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.btnTestProxy = new System.Windows.Forms.Button();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUserName = new System.Windows.Forms.Label();
			this.chkUserProxyServer = new System.Windows.Forms.CheckBox();
			this.lblAddress = new System.Windows.Forms.Label();
			this.lblPort = new System.Windows.Forms.Label();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.chkAuthenticationRequired = new System.Windows.Forms.CheckBox();
			this.toolTipProxy = new System.Windows.Forms.ToolTip(this.components);
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			resources.ApplyResources(this.pnlButtons, "pnlButtons");
			// 
			// btnOKNext
			// 
			resources.ApplyResources(this.btnOKNext, "btnOKNext");
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			// 
			// txtTestStatus
			// 
			resources.ApplyResources(this.txtTestStatus, "txtTestStatus");
			this.txtTestStatus.Name = "txtTestStatus";
			this.txtTestStatus.ReadOnly = true;
			this.toolTipProxy.SetToolTip(this.txtTestStatus, resources.GetString("txtTestStatus.ToolTip"));
			this.ttTooltip.SetToolTip(this.txtTestStatus, resources.GetString("txtTestStatus.ToolTip1"));
			// 
			// txtPassword
			// 
			resources.ApplyResources(this.txtPassword, "txtPassword");
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			// 
			// txtUserName
			// 
			resources.ApplyResources(this.txtUserName, "txtUserName");
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.TextChanged += new System.EventHandler(this.txtUserName_TextChanged);
			// 
			// btnTestProxy
			// 
			resources.ApplyResources(this.btnTestProxy, "btnTestProxy");
			this.btnTestProxy.Name = "btnTestProxy";
			// 
			// lblPassword
			// 
			this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lblPassword, "lblPassword");
			this.lblPassword.Name = "lblPassword";
			// 
			// lblUserName
			// 
			this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lblUserName, "lblUserName");
			this.lblUserName.Name = "lblUserName";
			// 
			// chkUserProxyServer
			// 
			resources.ApplyResources(this.chkUserProxyServer, "chkUserProxyServer");
			this.chkUserProxyServer.Name = "chkUserProxyServer";
			this.chkUserProxyServer.CheckedChanged += new System.EventHandler(this.chkUserProxyServer_CheckedChanged);
			// 
			// lblAddress
			// 
			this.lblAddress.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lblAddress, "lblAddress");
			this.lblAddress.Name = "lblAddress";
			// 
			// lblPort
			// 
			this.lblPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lblPort, "lblPort");
			this.lblPort.Name = "lblPort";
			// 
			// txtAddress
			// 
			resources.ApplyResources(this.txtAddress, "txtAddress");
			this.txtAddress.Name = "txtAddress";
			this.txtAddress.TextChanged += new System.EventHandler(this.txtAddress_TextChanged);
			// 
			// txtPort
			// 
			resources.ApplyResources(this.txtPort, "txtPort");
			this.txtPort.Name = "txtPort";
			this.txtPort.TextChanged += new System.EventHandler(this.txtPort_TextChanged);
			// 
			// chkAuthenticationRequired
			// 
			resources.ApplyResources(this.chkAuthenticationRequired, "chkAuthenticationRequired");
			this.chkAuthenticationRequired.Name = "chkAuthenticationRequired";
			this.chkAuthenticationRequired.CheckedChanged += new System.EventHandler(this.chkAuthenticationRequired_CheckedChanged);
			// 
			// ProxySettingsForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.chkAuthenticationRequired);
			this.Controls.Add(this.txtPort);
			this.Controls.Add(this.txtAddress);
			this.Controls.Add(this.txtTestStatus);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.txtUserName);
			this.Controls.Add(this.lblPort);
			this.Controls.Add(this.lblAddress);
			this.Controls.Add(this.chkUserProxyServer);
			this.Controls.Add(this.btnTestProxy);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.lblUserName);
			this.Name = "ProxySettingsForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Controls.SetChildIndex(this.lblUserName, 0);
			this.Controls.SetChildIndex(this.lblPassword, 0);
			this.Controls.SetChildIndex(this.btnTestProxy, 0);
			this.Controls.SetChildIndex(this.chkUserProxyServer, 0);
			this.Controls.SetChildIndex(this.lblAddress, 0);
			this.Controls.SetChildIndex(this.lblPort, 0);
			this.Controls.SetChildIndex(this.txtUserName, 0);
			this.Controls.SetChildIndex(this.txtPassword, 0);
			this.Controls.SetChildIndex(this.txtTestStatus, 0);
			this.Controls.SetChildIndex(this.txtAddress, 0);
			this.Controls.SetChildIndex(this.txtPort, 0);
			this.Controls.SetChildIndex(this.chkAuthenticationRequired, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// The controls are filled before the base load runs and before the initialized flag is
		/// set, so filling them leaves the OK state alone.
		/// </summary>
		protected override void OnForm_Load(object sender, EventArgs e)
		{
			this.LoadProxySettings();

			base.OnForm_Load(sender, e);
			this.SetFormTitle();

			this.m_isFormInitialized = true;
		}

		/// <summary>
		/// With the proxy off, only the address and port are cleared; AuthorizationRequired and the
		/// stored credentials stay as they were. With authentication off, the user name and
		/// password are likewise kept.
		/// </summary>
		protected override void SaveFormData()
		{
			if (chkUserProxyServer.Checked) 
			{
				this.ProxySettings.Enabled = true;
				this.ProxySettings.Address = this.txtAddress.Text;
				this.ProxySettings.Port = this.txtPort.Text;

				if (chkAuthenticationRequired.Checked) 
				{
					this.ProxySettings.AuthorizationRequired = true;
					this.ProxySettings.ProxyUserName = this.txtUserName.Text;
					this.ProxySettings.ProxyPassword = new Shared.Password(this.txtPassword.Text);
				}
				else
				{
					this.ProxySettings.AuthorizationRequired = false;
				}
			}
			else
			{
				this.ProxySettings.Enabled = false;
				this.ProxySettings.Address = "";
				this.ProxySettings.Port = "";
			}
		}

		protected override string DialogAbortedWarningMessage
		{
			get{ return "Are you sure you want to cancel the changes on the Proxy Settings?"; }
		}
		#endregion

		#region Custom Methods
		/// <summary>
		/// Fields are only disabled here, never re-enabled, so this relies on the controls starting
		/// enabled. The stored password is decrypted into the text box.
		/// </summary>
		private void LoadProxySettings()
		{
			if (this.ProxySettings.Enabled) {
				this.chkUserProxyServer.Checked = true;
				this.txtAddress.Text = this.ProxySettings.Address;
				this.txtPort.Text = this.ProxySettings.Port;

				if (this.ProxySettings.AuthorizationRequired) 
				{
					this.chkAuthenticationRequired.Checked = true;
					this.txtUserName.Text = this.ProxySettings.ProxyUserName;
					this.txtPassword.Text = this.ProxySettings.ProxyPassword.getDecryptedText();
				}
				else 
				{
					this.txtUserName.Enabled = false;
					this.lblUserName.Enabled = false;
					this.txtPassword.Enabled = false;
					this.lblPassword.Enabled = false;
				}

				this.btnTestProxy.Enabled = true;
			} 
			else 
			{
				this.txtAddress.Enabled = false;
				this.lblAddress.Enabled = false;
				this.txtPort.Enabled = false;
				this.lblPort.Enabled = false;
				this.chkAuthenticationRequired.Enabled = false;
				this.txtUserName.Enabled = false;
				this.lblUserName.Enabled = false;
				this.txtPassword.Enabled = false;
				this.lblPassword.Enabled = false;
				this.btnTestProxy.Enabled = false;
			}		
		}

		/// <summary>
		/// Returns false without sending anything when the proxy box is unchecked or a field fails
		/// validation. Any exception, including a port that Convert.ToInt32 cannot turn into an
		/// int, is shown to the user and written to the status box.
		/// </summary>
		private bool TestProxy()
		{
			Cursor.Current = Cursors.WaitCursor;
			bool testOK = false;

			try 
			{
				if (chkUserProxyServer.Checked) 
				{
					WebProxy proxy;

					if (ValidateProxyAddressData()) 
					{
						proxy = new WebProxy(this.txtAddress.Text, Convert.ToInt32(this.txtPort.Text));
						if (chkAuthenticationRequired.Checked ) 
						{
							if (ValidateProxyAuthorizationData()) 
							{
								proxy.Credentials = new NetworkCredential(txtUserName.Text, txtPassword.Text);
							} 
							else 
							{
								return false;
							}
						}
					} 
					else 
					{
						return false;
					}

					// HttpWebRequest.GetResponse throws for error status codes, so the status box
					// shows a code only on success; failures end in the catch.
					HttpWebRequest webReq = (HttpWebRequest) WebRequest.Create(this.addinSettings.HHCServer);
							
					webReq.Proxy = proxy;
					HttpWebResponse webResp = (HttpWebResponse) webReq.GetResponse();

					this.txtTestStatus.Text = webResp.StatusCode.ToString();
					webResp.Close();

					// Clearing the dirty flag and marking the test as sent is what lets the OK
					// rule below enable the button.
					this.IsFormDirty = false;
					testOK = true;

					this.m_isTestMessageSent = true;
				}
			} 
				
			catch (Exception ex)
			{
				GlobalUtils.Message(ex.Message, MessageBoxIcon.Error);
				this.txtTestStatus.Text  = ex.Message;
			}

			if (testOK)
			{
				if (chkUserProxyServer.Checked )
				{
					this.btnOKNext.Enabled = !IsFormDirty && m_isTestMessageSent;
				}
				else
				{
					this.btnOKNext.Enabled = IsFormDirty ;
				}
			}

			Cursor.Current = Cursors.Default;
			return testOK;
		}
		#endregion

		#region Commands
		#region Command Updates
		/// <summary>
		/// Four commands are registered, each bound to one control. TestProxy has only an execute
		/// handler, and that is how btnTestProxy runs the test, since the designer wires no Click
		/// handler for it. The other three have only update handlers.
		/// </summary>
		protected override void InitializeCommandManager()
		{
			// declare commands
			Command cmdUseProxy = new Command("UseProxy", null, new Command.UpdateHandler(this.UpdateCommandUseProxy));
			Command cmdUseAuthorization = new Command("ProxyAuthorization", null, new Command.UpdateHandler(this.UpdateCommandProxyAuthorization));
			Command cmdOk = new Command("OK", null, new Command.UpdateHandler(this.UpdateCommandOK));

			// implement commands
			CommandManager.Commands.Add(cmdUseProxy);
			CommandManager.Commands.Add(cmdUseAuthorization);
			CommandManager.Commands.Add(cmdOk);
			CommandManager.Commands.Add(
				new Command("TestProxy", new Command.ExecuteHandler(this.OnCommandTestProxy), null));
            
			// assign command instances
			CommandManager.Commands["UseProxy"].CommandInstances.Add(new Object[]{chkUserProxyServer});
			CommandManager.Commands["ProxyAuthorization"].CommandInstances.Add(new Object[]{chkAuthenticationRequired});
			CommandManager.Commands["OK"].CommandInstances.Add(new Object[]{btnOKNext});
			CommandManager.Commands["TestProxy"].CommandInstances.Add(new Object[]{btnTestProxy});
		}
		#endregion

		#region Command Handlers
		private void OnCommandTestProxy(Command cmd)
		{
			TestProxy();
		}

		/// <summary>
		/// The user name and password fields are left to UpdateCommandProxyAuthorization, which
		/// also takes the proxy box into account.
		/// </summary>
		private void UpdateCommandUseProxy (Command cmd)
		{
			this.txtAddress.Enabled = chkUserProxyServer.Checked;
			this.lblAddress.Enabled = chkUserProxyServer.Checked;
			this.txtPort.Enabled = chkUserProxyServer.Checked;
			this.lblPort.Enabled = chkUserProxyServer.Checked;
			this.chkAuthenticationRequired.Enabled = chkUserProxyServer.Checked;
			this.btnTestProxy.Enabled = chkUserProxyServer.Checked;
		}

		private void UpdateCommandProxyAuthorization(Command cmd)
		{
			if (chkUserProxyServer.Checked ) 
			{
				this.txtUserName.Enabled = chkAuthenticationRequired.Checked;
				this.txtPassword.Enabled = chkAuthenticationRequired.Checked;
				this.lblUserName.Enabled = chkAuthenticationRequired.Checked;
				this.lblPassword.Enabled = chkAuthenticationRequired.Checked;
			}
			else
			{
				this.txtUserName.Enabled = false;
				this.txtPassword.Enabled = false;
				this.lblUserName.Enabled = false;
				this.lblPassword.Enabled = false;
			}
		}

		/// <summary>
		/// With the proxy on, OK needs a successful test and no edits since (IsFormDirty false,
		/// test flag true). With the proxy off, OK is enabled as soon as anything has changed.
		/// </summary>
		protected override void UpdateCommandOK(Command cmd)
		{
			if (chkUserProxyServer.Checked ) 
			{
				this.btnOKNext.Enabled = !IsFormDirty && m_isTestMessageSent;
			}
			else
			{
				this.btnOKNext.Enabled = IsFormDirty;
			}
		}
		#endregion
		#endregion

		#region Validation
		/// <summary>
		/// An empty port fails, and so does any text that GlobalUtils.isNumeric rejects.
		/// </summary>
		private bool IsPortDataValid()
		{
			if (txtPort.Text.Equals(""))
			{
				return false;
			}
			if (!GlobalUtils.isNumeric(txtPort.Text))
			{
				return false;
			}

			return true;
		}

		private bool ValidateProxyAddressData()
		{
			FormValidator.ControlValidator hasText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
			FormValidator.ControlValidator isDataValid = new FormValidator.ControlValidator(FormValidator.IsDataValid);

			// The port result goes into txtPort.Tag before the field checks below run against
			// txtPort.
			txtPort.Tag = IsPortDataValid();
			bool blnIsValid = true;
			if (chkUserProxyServer.Checked)
			{
				// The single & makes both checks run even if the address fails, so both fields get
				// their error marker at once.
				blnIsValid =
					FormValidator.FieldIsValid(epDialogErrorProvider, this.txtAddress, hho.getResourceString("msg.proxy.address.data.invalid"), hasText) &
					FormValidator.FieldIsValid(epDialogErrorProvider, this.txtPort, hho.getResourceString("msg.proxy.port.data.invalid"), isDataValid);
			}

			return blnIsValid;
		}

		private bool ValidateProxyAuthorizationData()
		{
			FormValidator.ControlValidator hasText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

			bool blnIsValid = true;
			if (chkAuthenticationRequired.Checked) 
			{
				// Both fields share one message, and the non-short-circuit & flags each empty
				// field.
				blnIsValid =
					FormValidator.FieldIsValid(epDialogErrorProvider, this.txtUserName, hho.getResourceString("msg.proxy.authorization.data.invalid"), hasText) &
					FormValidator.FieldIsValid(epDialogErrorProvider, this.txtPassword, hho.getResourceString("msg.proxy.authorization.data.invalid"), hasText);
			}

			return blnIsValid;
		}
		#endregion

		/// <summary>
		/// With the proxy off, the form is always valid. With it on, saving depends on a live test
		/// request succeeding.
		/// </summary>
		protected override bool ValidateFormData()
		{
			return chkUserProxyServer.Checked ? TestProxy() : true;
		}

		/// <summary>
		/// Applies the same OK rule as UpdateCommandOK, but only once loading has finished.
		/// </summary>
		private void EnableControls(bool enabled)
		{
			if (m_isFormInitialized)
			{
				if (chkUserProxyServer.Checked ) 
				{
					this.btnOKNext.Enabled = !IsFormDirty && m_isTestMessageSent;
				}
				else
				{
					this.btnOKNext.Enabled = IsFormDirty;
				}
			}
		}

		#region GUI Control Event-Handlers
		/// <summary>
		/// Besides marking the form dirty, the proxy box refreshes the dependent fields directly
		/// instead of waiting for a command update.
		/// </summary>
		private void chkUserProxyServer_CheckedChanged(object sender, EventArgs e)
		{
			IsFormDirty = true;
			this.EnableControls(true);
			UpdateCommandUseProxy(null);
		}

		private void txtAddress_TextChanged(object sender, EventArgs e)
		{
			IsFormDirty = true;
			this.EnableControls(true);
		}

		private void txtPort_TextChanged(object sender, EventArgs e)
		{
			IsFormDirty = true;
			this.EnableControls(true);
		}

		/// <summary>
		/// Enables or disables the credential fields at once, so the choice is visible as soon as
		/// the box changes.
		/// </summary>
		private void chkAuthenticationRequired_CheckedChanged(object sender, EventArgs e)
		{
			IsFormDirty = true;
			this.EnableControls(true);
			UpdateCommandProxyAuthorization(null);
		}

		private void txtUserName_TextChanged(object sender, EventArgs e)
		{
			IsFormDirty = true;
			this.EnableControls(true);
		}

		private void txtPassword_TextChanged(object sender, EventArgs e)
		{
			IsFormDirty = true;
			this.EnableControls(true);
		}
		#endregion
	}
}
