/*
 * Publisher event that carries a progress form state and two notification labels next to the usual
 * name and data, so a subscriber can update progress text; the form state is set at construction,
 * the labels only through their properties.
 */
using System.Windows.Forms;

namespace IXREFEN.ALRAVIA.Shared.Publisher
{
	/// <summary>
	/// Summary description for ProgressEvent.
	/// </summary>
	public class ProgressEvent : PublisherEvent
	{
		/// <summary>
		/// Data starts null and Name empty until set.
		/// </summary>
		private object m_Data;
		private string m_Name = "";

		private ProgressFormState m_FormState;
		private Label m_lblNotification1;
		private Label m_lblNotification2;

		public ProgressEvent(ProgressFormState formState)
		{
			this.m_FormState = formState;
		}

		public override string Name 
		{
			get
			{
				return this.m_Name;
			}
			set 
			{
				this.m_Name = value;
			}
		}
		public override object Data 
		{
			get
			{
				return this.m_Data;
			}
			set
			{
				this.m_Data = value;
			}
		}

		public ProgressFormState FormState
		{
			get 
			{
				return m_FormState;
			}
			set 
			{
				m_FormState = value;
			}
		}

		public Label LabelNotification1
		{
			get
			{
				return m_lblNotification1;
			}
			set
			{
				m_lblNotification1 = value;
			}
		}

		public Label LabelNotification2
		{
			get
			{
				return m_lblNotification2;
			}
			set
			{
				m_lblNotification2 = value;
			}
		}
	}
}
