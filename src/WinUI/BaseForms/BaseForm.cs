/*
 * Every add-in window derives from this form, which supplies a shared tooltip component and a load
 * handler that stamps the add-in's name and version into the caption.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using IXREFEN.ALRAVIA.Shared;


namespace IXREFEN.ALRAVIA.WinUI.BaseForms
{
	/// <summary>
	/// BaseForm
	/// </summary>
	public class BaseForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Created in InitializeComponent with the components container as its owner, so Dispose
        /// releases it along with the container.
        /// </summary>
        protected System.Windows.Forms.ToolTip ttTooltip;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Constructor
		/// </summary>
        public BaseForm()
        {
            //
            // Required for Windows Form Designer support
            //
            this.AutoScaleMode = AutoScaleMode.Inherit;

            InitializeComponent();
        }

        #region Windows Form Designer generated code
		/// <summary>
		///  Disposes of the resources (other than memory) used by the Form.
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
		/// Required method for Designer support -
		/// do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseForm));
            this.ttTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // ttTooltip
            // 
            // 
            // BaseForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(368, 266);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BaseForm";
            this.Text = "BaseForm";
            this.Load += new System.EventHandler(this.OnForm_Load);
            this.ResumeLayout(false);

		}
		#endregion

        protected void SetFormTitle()
        {
            string strAppName = Connect.HHCAddin.AddinName;
            string strAppVersion = Connect.HHCAddin.AddinVersion;

            // If Text is empty, the caption becomes just "N v.V" for name N and version V; if Text
            // is "Options", it becomes "Options - N v.V". Each call appends to whatever Text holds
            // at that moment.
            if (this.Text.Length == 0)
            {
                this.Text = strAppName + " v." + strAppVersion;
            }
            else
            {
                this.Text = this.Text +" - " + strAppName + " v." + strAppVersion;
            }
        }

        /// <summary>
        /// A subclass that overrides this handler must call the base method, or its caption will
        /// not show the name and version.
        /// </summary>
        protected virtual void OnForm_Load(object sender, System.EventArgs e)
        {
            SetFormTitle();
        }
	}
}
