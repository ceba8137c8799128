/*
 * Exception types for server communication. Each one derives from HHCCommunicationException, so a
 * single catch of that type also catches authorization, forbidden and subscription errors.
 */
using System;

namespace IXREFEN.ALRAVIA.Shared
{
	//Summary description for HHCCommunicationException.
	
    // Generic Exception
	public class HHCCommunicationException : ApplicationException
	{
		public HHCCommunicationException(string msg) : base(msg)
		{
		}
	}
	
    // Server errors
    public class AuthorizationFailedException : HHCCommunicationException
	{
		public AuthorizationFailedException(string msg) : base(msg)
		{
		}
	}

    public class ForbiddenException : HHCCommunicationException
    {
        public ForbiddenException(string msg) : base(msg)
        {
        }
    }

    // Paywall Exception
    public class SubscriptionExpiredException : HHCCommunicationException
    {
        /// <summary>
        /// Both fields stay empty strings unless the three-argument constructor is used, so
        /// handlers need no null check after the one-argument form.
        /// </summary>
        public string UserName = "";
        public string BuyUrl = "";
        public SubscriptionExpiredException(string msg) : base(msg)
        {
        }
        public SubscriptionExpiredException(string msg,string userName, string buyUrl) : base(msg)
        {
            this.UserName = userName;
            this.BuyUrl = buyUrl;
        }
    }
}
