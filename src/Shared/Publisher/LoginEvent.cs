/*
 * Publisher event for login holding only a name, empty by default, and an untyped data payload,
 * both settable after construction.
 */
namespace IXREFEN.ALRAVIA.Shared.Publisher
{
	/// <summary>
	/// Summary description for LoginEvent.
	/// </summary>
	public class LoginEvent : PublisherEvent
	{
		private object m_Data;
		private string m_Name = "";

		public LoginEvent()
		{	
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
	}
}
