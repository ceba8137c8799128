/*
 * Gives a form a unique token and a place for the EventChannel it listens on. Whoever wires it up
 * hands over the channel through InitializeSubscriber, and events arrive through EventRaise, which
 * is empty here and overridden by subclasses. Closing the form detaches it from that channel, and
 * the save and validate hooks default to doing nothing and passing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using IXREFEN.ALRAVIA.Shared.Publisher;
using log4net;

namespace IXREFEN.ALRAVIA.WinUI.BaseForms
{
	/// <summary>
	/// Base form for all Subscriber forms
	/// </summary>
	public class SubscriberForm : BaseDialogForm, ISubscriber
	{
		#region Instance variables

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays null until InitializeSubscriber is called, which is why onFormClosed checks for
		/// null.
		/// </summary>
		private EventChannel m_EventChannel;
		// Generate unique token for this subscriber
		private string m_Token = Guid.NewGuid().ToString();

		public SubscriberForm()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}
		#endregion

		#region Instance properties
		/// <summary> EventChannel that form subscribes to </summary>
		public virtual EventChannel EventChannel
		{
			get
			{
				return m_EventChannel;
			}
		}
		/// <summary> Unique identifer </summary>
		public virtual string Token
		{
			// The token is a new Guid made once per instance and never changed, so each form's
			// token differs from every other form's.
			get
			{
				return m_Token;
			}
		}
		#endregion

		#region Implementation of ISubscriber interface
		/// <summary>
		/// Only stores the channel and does not attach the form to it; attaching is left to the
		/// caller, while detaching happens on close.
		/// </summary>
		public virtual void InitializeSubscriber(EventChannel eventChannel)
		{
			m_EventChannel = eventChannel;
		}

		public virtual void EventRaise(PublisherEvent newEvent)
		{
		}
		#endregion

		#region Clean up any resources being used.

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
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Location = new System.Drawing.Point(0, 243);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(292, 43);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(120, 8);
			this.btnOKNext.Name = "btnOKNext";
			this.btnOKNext.Size = new System.Drawing.Size(75, 24);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(200, 8);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			// 
			// SubscriberForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(292, 286);
			this.Name = "SubscriberForm";
			this.Text = "SubscriberForm";
			this.Closed += new System.EventHandler(this.onFormClosed);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Detach self from event channel on close event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onFormClosed(object sender, EventArgs e)
		{
			// A form that was never given a channel closes without detaching from anything.
			if (EventChannel != null)
			{
				EventChannel.DetachSubscriber(this);
			}
		}
		/// <summary>
		/// Base method, override if data is needed to be stored to the form
		/// </summary>
		protected override void SaveFormData () {}
		/// <summary>
		/// Validation always passes by default, so a subscriber form with no override accepts its
		/// data.
		/// </summary>
		protected override bool ValidateFormData() { return true; }
	}
}
