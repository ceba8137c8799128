/*
 * Shows a progress window with an animated bar and up to two message lines on its own background
 * STA thread, while other threads update, cancel or close it through static members.
 * DisplayProgressForm stores the display settings in static fields, starts the UI thread and waits
 * until DisplayForm has assigned the static progressForm. Later updates go through UpdateForm,
 * which moves the call onto that thread with Invoke. The cancel button, or a Cancel event from the
 * channel, can ask for confirmation, then raises CancelButtonPushed and closes the form. Because
 * the instance, the update delegate and the settings are static, only one progress window is
 * tracked at a time.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.Runtime.CompilerServices;

using IXREFEN.ALRAVIA.WinUI.BaseForms;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.Shared.Publisher;
using log4net;

namespace IXREFEN.ALRAVIA.WinUI.Forms
{
	/// <summary>
	/// Progress form. Displays a progress bar while a target method is run in a separate thread
	/// </summary>
	public class ProgressForm : SubscriberForm
	{
		#region Instance variables

		private System.Windows.Forms.Label lbNotification1;
		private System.Windows.Forms.Label lbNotification2;
        /// <summary>
        /// Static, so it applies to whichever form loads next; OnForm_Load and
        /// UpdateControlPositions both read it.
        /// </summary>
        private static bool m_cancelBtVisible = false;
		/// <summary>
		/// An empty string means CancelForm cancels without showing a confirmation prompt.
		/// </summary>
		private static string m_warningMessage = "";
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The single tracked window: the constructors set it, and CloseForm or the end of
		/// DisplayForm clears it.
		/// </summary>
		public static ProgressForm progressForm = null;
		/// <summary>
		/// Set to true just before the window is shown, and set back to false when DisplayForm or
		/// CloseForm closes it.
		/// </summary>
		public static bool UpdateControls = false;

		private object m_target;
		private object[] m_args;
		private static string m_title;
		private static LayoutType m_layoutType;
		private static string m_defaultMessage;
		private string m_methodName;
		private TimelessProgressBar timelessProgressBar;
		private Thread executeMethodThread;
		private static Thread displayProgressFormThread = null;

		/// <summary>
		/// Points at the newest instance's UpdateProgressForm; UpdateForm invokes it on the form's
		/// own thread.
		/// </summary>
		public static UpdateProgressFormDelegate UpdateFormDel = null;
		#endregion
        /// <summary>
        /// Backing delegate for CancelButtonPushed; its add and remove accessors are Synchronized,
        /// so they lock on the instance and concurrent subscriptions cannot lose a handler.
        /// </summary>
        private CancelButtonPushedEventHandler h;

        public event CancelButtonPushedEventHandler CancelButtonPushed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                h = (CancelButtonPushedEventHandler)Delegate.Combine(
                    h, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                h = (CancelButtonPushedEventHandler)Delegate.Remove(
                    h, value);
            }
        }
        /// <summary>
        /// Both constructors leave this true, so DisplayForm takes the ShowDialog branch.
        /// </summary>
        public bool m_displayModal = true;
        private ProgressForm()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			progressForm = this;
			UpdateControlPositions(LayoutType.TwoLabels);
			UpdateFormDel = new UpdateProgressFormDelegate(UpdateProgressForm);
		}

		private ProgressForm(string title, LayoutType layoutType, string defaultMessage, string warningMessage)
		{
			InitializeComponent();
			progressForm = this;
			this.m_displayModal = true; 
			this.lbNotification1.Text = defaultMessage;
			m_warningMessage = warningMessage;
			this.Text = title;
			UpdateControlPositions(layoutType);
			UpdateFormDel = new UpdateProgressFormDelegate(UpdateProgressForm);
		}

		protected override void OnForm_Load(object sender, System.EventArgs e)
		{
			// The cancel panel's visibility is fixed at load from the static flag passed to
			// DisplayProgressForm.
			if (m_cancelBtVisible)
			{   
				this.pnlButtons.Visible = true;
			}
			else
			{
				this.pnlButtons.Visible = false;
			}
		}

		public static void DisplayProgressForm(string title, LayoutType layoutType, string defaultMessage, bool cancelBtVisible, string warningMessage)
		{
			m_title = title;
			m_layoutType = layoutType;
			m_cancelBtVisible = cancelBtVisible;
			m_defaultMessage = defaultMessage;
			m_warningMessage = warningMessage;
			DisplayProgressFormThread();
			// Blocks in 5 ms steps until the display thread has constructed the form, so
			// progressForm is set when this returns.
			while (progressForm == null)
			{
				Thread.Sleep(5);
			}
		}

		#region Clean up any resources being used.

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				executeMethodThread = null;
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
            this.lbNotification1 = new System.Windows.Forms.Label();
            this.lbNotification2 = new System.Windows.Forms.Label();
            this.timelessProgressBar = new IXREFEN.ALRAVIA.Shared.TimelessProgressBar();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlButtons.Location = new System.Drawing.Point(0, 93);
            this.pnlButtons.Size = new System.Drawing.Size(330, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(232, 8);
            this.btnCancel.Click += new System.EventHandler(this.onCancelClick);
            // 
            // lbNotification1
            // 
            this.lbNotification1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbNotification1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNotification1.Location = new System.Drawing.Point(24, 48);
            this.lbNotification1.Name = "lbNotification1";
            this.lbNotification1.Size = new System.Drawing.Size(280, 18);
            this.lbNotification1.TabIndex = 1;
            // 
            // lbNotification2
            // 
            this.lbNotification2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lbNotification2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNotification2.Location = new System.Drawing.Point(24, 72);
            this.lbNotification2.Name = "lbNotification2";
            this.lbNotification2.Size = new System.Drawing.Size(280, 18);
            this.lbNotification2.TabIndex = 3;
            // 
            // timelessProgressBar
            // 
            this.timelessProgressBar.BorderStyle = System.Windows.Forms.Border3DStyle.Adjust;
            this.timelessProgressBar.CycleSpeed = 2000;
            this.timelessProgressBar.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timelessProgressBar.ForeColor = System.Drawing.Color.SteelBlue;
            this.timelessProgressBar.Location = new System.Drawing.Point(8, 16);
            this.timelessProgressBar.Name = "timelessProgressBar";
            this.timelessProgressBar.ShapeSize = 7;
            this.timelessProgressBar.ShapeSpacing = 20;
            this.timelessProgressBar.ShapeToDraw = IXREFEN.ALRAVIA.Shared.ElementStyle.Circle;
            this.timelessProgressBar.Size = new System.Drawing.Size(320, 23);
            this.timelessProgressBar.TabIndex = 4;
            this.timelessProgressBar.Text = "timelessProgressBar";
            // 
            // ProgressForm
            // 
            this.ClientSize = new System.Drawing.Size(330, 133);
            this.ControlBox = false;
            this.Controls.Add(this.timelessProgressBar);
            this.Controls.Add(this.lbNotification2);
            this.Controls.Add(this.lbNotification1);
            this.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Progress Indicator";
            this.TopMost = true;
            this.Controls.SetChildIndex(this.lbNotification1, 0);
            this.Controls.SetChildIndex(this.lbNotification2, 0);
            this.Controls.SetChildIndex(this.timelessProgressBar, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		#region Public methods
		public void RunMethod(object target, string methodName, object[] args)
		{
			m_target = target;
			m_methodName = methodName;
			m_args = args;
			RunMethodThread();
		}

		private void RunMethodThread()
		{
			// The target runs on a named worker thread, while DisplayForm builds a progress form
			// and shows it on the calling thread, blocking until that form closes.
			executeMethodThread = new Thread(new ThreadStart(ExecuteMethod));
			executeMethodThread.Name = "Execute target method";	
			executeMethodThread.Start();
			DisplayForm();
		}

		private static void DisplayProgressFormThread()
		{
			displayProgressFormThread = new Thread(new ThreadStart(DisplayForm));
			// Marked as a background thread so it does not keep the process alive; it uses STA
			// because Windows Forms windows and dialogs need a single-threaded apartment.
			displayProgressFormThread.IsBackground = true;
			displayProgressFormThread.SetApartmentState(ApartmentState.STA);
			displayProgressFormThread.Name = "Display progress form";	
			displayProgressFormThread.Start();
		}

		private static void DisplayForm()
		{
			try
			{
				// Built from the static settings stored by DisplayProgressForm; the constructor
				// also assigns progressForm itself.
				progressForm = new ProgressForm(m_title, m_layoutType, m_defaultMessage, m_warningMessage);
				UpdateControls = true;
				if (progressForm.m_displayModal)
				{
					// ShowDialog runs this thread's message loop until the form closes, so the
					// thread lives as long as the window; a closed dialog is disposed.
					ProgressForm shown = progressForm;
					shown.ShowDialog();
					shown.Dispose();
				}
				else
				{
					progressForm.Show();
				}
                   
			}
			catch(ThreadInterruptedException)
			{
			}
			catch(ThreadAbortException)
			{
				// ResetAbort stops the abort from being raised again at the end of this catch, so
				// the thread ends normally after the cleanup below.
				Thread.ResetAbort();
			}
			catch(Exception)
			{
				//continue
			}
			finally
			{
				// Only clears the shared fields if CloseForm has not already cleared them.
				if (progressForm != null)
				{
					progressForm.Close();
					progressForm = null;
					UpdateControls = false;
				}
			}
		}

		public static void CloseForm()
		{
			if (progressForm == null)
			{
				return;
			}
			try
			{
				// Invoke needs a window handle, so this waits in 50 ms steps until the display
				// thread has created one.
				while (!progressForm.IsHandleCreated)
				{
					Thread.Sleep(50);
				}
				// Close runs on the form's own thread through Invoke, which waits until it is
				// done; that ends ShowDialog on the display thread.
				progressForm.Invoke(new MethodInvoker(progressForm.Close));
			}
			catch (Exception)
			{
				// thead shut down before form loaded
				// nothing to do
			}
			finally
			{
				// The shared fields are cleared even when Invoke fails, so the next
				// DisplayProgressForm starts from a clean state.
				progressForm = null;
				displayProgressFormThread = null;
				UpdateControls = false;
			}
		}

		private void ExecuteMethod()
		{
			// Whether the target returns, throws or is interrupted, the finally block closes the
			// dialog that RunMethodThread shows, once DisplayForm has built it (it is then the
			// tracked form in place of this instance), and then this instance if it is shown; each
			// on its own thread.
			try
			{
				CallMethod();
			}
			catch (ThreadInterruptedException)
			{
				return;
			}
			finally
			{
				while (progressForm == this)
				{
					Thread.Sleep(5);
				}
				CloseForm();
				if (IsHandleCreated)
				{
					BeginInvoke(new MethodInvoker(Close));
				}
			}

		}

		private void CallMethod()
		{
			try
			{
				Type type = m_target.GetType();
				// The method is looked up by name among public methods only, and nothing is called
				// if none matches. An ambiguous overload makes GetMethod throw, and the general
				// catch below swallows that.
				MethodInfo methodInfo = type.GetMethod(m_methodName);
				if (methodInfo != null)
				{
					type.InvokeMember(m_methodName, BindingFlags.InvokeMethod, null, m_target, m_args);
				}
			}
			catch (ThreadInterruptedException exception)
			{
				// Rethrown so that ExecuteMethod can stop early, while all other errors from the
				// target are ignored.
				throw exception;
			}
			catch (Exception)
			{
				//continue, not much can be done here.
			}
		}

		public static void UpdateForm(string[] args)
		{
			object[] o;
			// The string array is wrapped in an object array so that Invoke passes it as one
			// argument instead of spreading the strings as separate parameters.
			o = new object[]{args};
			while (!progressForm.IsHandleCreated)
			{
				Thread.Sleep(50);
			}
			progressForm.Invoke(UpdateFormDel, o);
		}

		public void UpdateProgressForm(string[] args)
		{
			if (progressForm == null)
			{
				return;
			}
			// Null or empty input hides the second line, one string replaces the first line, and
			// two replace both; three or more are ignored. For example, {"12", "Contacts"} sets
			// line one to 12 and line two to Contacts.
			if (args == null || args.Length == 0)
			{
				progressForm.UpdateControlPositions(LayoutType.OneLabel);
			}
			else if (args.Length == 1)
			{
				progressForm.lbNotification1.Text = args[0];
			}
			else if (args.Length == 2)
			{
				progressForm.lbNotification1.Text = args[0];
				progressForm.lbNotification2.Text = args[1];
			}
		}
		#endregion

		#region Instance methods

		private void UpdateControlPositions(LayoutType layoutType)
		{
			// Hiding the second label shrinks the window to 320x112, and showing it sets 320x128,
			// but only when the cancel panel is hidden; when the panel is shown the size is left
			// as it is.
			if (layoutType == LayoutType.OneLabel)
			{
				lbNotification2.Visible = false;
				if (!m_cancelBtVisible)
				{
					this.Size = new Size(320, 112);
				}
			}
			if (layoutType == LayoutType.TwoLabels)
			{
				lbNotification2.Visible = true;
				if (!m_cancelBtVisible)
				{
					this.Size = new Size(320, 128);
				}
			}
		}

		private void onCancelClick(Object sender, EventArgs e)
		{
			CancelForm();
           
		}

		#endregion 

		#region Public utility methods

		public override void EventRaise(PublisherEvent newEvent)
		{
			// Handle only ProgressEvent type
			if (newEvent is ProgressEvent)
			{
				ProgressEvent progressEvent = (ProgressEvent)newEvent;
				// An Update event shows the event's Data as text on line one and its Name on line
				// two; it goes through UpdateForm, so it works from any thread.
				if (progressEvent.FormState.Equals(ProgressFormState.Update))
				{
					// Update
					string[] args = new String[2];
					args[0] = Convert.ToString(newEvent.Data);
					args[1] = newEvent.Name;
					UpdateForm(args);
				}
				else if (progressEvent.FormState.Equals(ProgressFormState.Cancel))
				{
					// Cancel
					CancelForm();
				}
				else if (progressEvent.FormState.Equals(ProgressFormState.Close))
				{
					// Close
					CloseForm();
				}
				else if (progressEvent.FormState.Equals(ProgressFormState.Notify))
				{
					// Notify - process is idle
				}
			}
		}
		private void CancelForm()
		{
			DialogResult result = DialogResult.Yes;
			// With no warning text the answer defaults to Yes, so cancelling goes ahead without a
			// prompt; a No answer leaves the form open and raises nothing.
			if (m_warningMessage != "")
			{
				result = MessageBox.Show(m_warningMessage, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			}
			if (result == DialogResult.Yes)
			{
				// Subscribers are told about the cancel before the form is closed.
				if (h != null)
				{
					h(this, new System.EventArgs());
				}
				CloseForm();
			}
		}
        #endregion

    }
}
