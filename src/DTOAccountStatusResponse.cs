/*
 * Holds one account status answer from the server: account type, type name, status, expiry date
 * and the HTTP status of the call. HttpManager.AccountStatusRequest fills it from response
 * headers.
 */
namespace IXREFEN.ALRAVIA
{
    using System;
    using System.Windows.Forms;
    using System.Net;
    using IXREFEN.ALRAVIA.Shared;

    public class DTOAccountStatusResponse
    {
        AccountType m_hhcAccountType;
        AccountTypeName m_hhcAccountTypeName;
        AccountTypeStatus m_hhcAccountTypeStatus;
        DateTime m_hhcAccountTypeExpiryDate;

        /// <summary>
        /// These defaults stay in place whenever the status request does not return 200, because
        /// AccountStatusRequest overwrites the four properties only in that case.
        /// </summary>
        public  DTOAccountStatusResponse()
        {
            m_hhcAccountType = AccountType.Key;
            m_hhcAccountTypeName = AccountTypeName.BBPro;
            m_hhcAccountTypeStatus = AccountTypeStatus.Active;
            m_hhcAccountTypeExpiryDate = DateTime.Now;
        }

        public AccountType HHCAccountType
        {
            get { return m_hhcAccountType; }
            set { m_hhcAccountType = value; }
        }

        public AccountTypeName HHCAccountTypeName
        {
            get { return m_hhcAccountTypeName; }
            set { m_hhcAccountTypeName = value; }
        }

        public AccountTypeStatus HHCAccountTypeStatus
        {
            get { return m_hhcAccountTypeStatus; }
            set { m_hhcAccountTypeStatus = value; }
        }

        public DateTime HHCAccountTypeExpiryDate
        {
            get { return m_hhcAccountTypeExpiryDate; }
            set { m_hhcAccountTypeExpiryDate = value; }
        }

        /// <summary>
        /// Public field with no initializer. It is set only when the server answered OK, so on any
        /// other answer it keeps the enum's default value.
        /// </summary>
        public HttpStatusCode ResponseStatus;
    }
}
