/*
 * Collects Outlook items that passed a data filter, in three lists by item type (contacts,
 * appointments, tasks), and keeps separate byte-size totals per type. Callers put items in through
 * add, add sizes through updateDBDetails, and then call isMaxLimitWarning, which shows a message
 * box when the contact count is over the limit. The limit is not stored. It is looked up from the
 * add-in's current account type name on every read, so it follows changes to that setting. Counts
 * come straight from the lists, while sizes are independent sums that start at zero.
 */
namespace IXREFEN.ALRAVIA
{
    using System;
    using System.Windows.Forms;
    using System.Collections;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using log4net;
    using IXREFEN.ALRAVIA.DomainModel;
    using IXREFEN.ALRAVIA.Shared;
    
    public class DataFilterResult    
    {
        /// <summary>
        /// The lists hold HHCDataFilterItem objects placed by add. ContactsNo, AppointmentsNo and
        /// TasksNo are simply their Count values.
        /// </summary>
        private ArrayList m_ContactsList;                
        private ArrayList m_AppointmentsList;                
        private ArrayList m_TasksList;
        /// <summary>
        /// Byte totals built only by updateDBDetails or the setters. They are not tied to list
        /// contents, so an item can be counted in a list without its size being added, or the
        /// reverse.
        /// </summary>
        private int m_contactsSize;
        private int m_appointmentsSize;
        private int m_tasksSize;

        /// <summary>
        /// Uses the add-in's shared logger from Connect, so warnings here appear with other add-in
        /// messages.
        /// </summary>
        private static readonly ILog log = Connect.logAddin;

        /// <summary>
        /// Constructor for DataFilterResult
        /// </summary>
        public DataFilterResult()
        {
            m_ContactsList = new ArrayList();
            m_AppointmentsList = new ArrayList();
            m_TasksList = new ArrayList();
        }

        /// <summary>
        /// Return the maximum allowed number of contacts to sync for
        /// the given account type
        /// </summary>
        /// <param name="accTypeName">account type name</param>
        /// <returns>max limit of contacts that can be synced for the current account type</returns>
        private int GetMaxContactsNo(AccountTypeName accTypeName)
        {
            // Maps each account type name to its configured contact limit. BBPro and any name not
            // listed both fall back to the general MaxContactsToSyncNo.
            switch (accTypeName)
            {
                case AccountTypeName.BBEntry: return ConfigDataValues.MaxContactsToSyncNoBBEntry;
                case AccountTypeName.BBBasic: return ConfigDataValues.MaxContactsToSyncNoBBBasic;
                case AccountTypeName.BBPro: return ConfigDataValues.MaxContactsToSyncNo;
                case AccountTypeName.WMEntry: return ConfigDataValues.MaxContactsToSyncNoWMEntry;
                case AccountTypeName.WMBasic: return ConfigDataValues.MaxContactsToSyncNoWMBasic;
                case AccountTypeName.WMPro: return ConfigDataValues.MaxContactsToSyncNoWMPro;
                case AccountTypeName.iPhoneEntry: return ConfigDataValues.MaxContactsToSyncNoiPhoneEntry; 
                case AccountTypeName.iPhoneBasic: return ConfigDataValues.MaxContactsToSyncNoiPhoneBasic; 
                case AccountTypeName.iPhonePro: return ConfigDataValues.MaxContactsToSyncNoiPhonePro;
                default: return ConfigDataValues.MaxContactsToSyncNo;
            } 
        }
                
        public Boolean MaxContactsLimitExceeded
        {
            get
            {
                // The comparison is strict. With a limit of 500, 500 contacts is allowed and 501
                // exceeds it.
                if (ContactsNo > ContactsSyncLimit)
                {
                    return true;
                }
                return false;
            }
        }

        public Boolean MaxLimitExceeded
        {
            get 
            {
                // Only contacts are checked, so appointment and task counts never make this true.
                if (MaxContactsLimitExceeded)
                {
                    return true;
                }
                return false;
            }
        }

        public ArrayList ContactsList{ get { return m_ContactsList; } }
        /// <summary>
        /// Reads Connect.HHCAddin.AddinSettings on each access, so every call to
        /// MaxContactsLimitExceeded and isMaxLimitWarning uses the current account type.
        /// </summary>
        public int ContactsSyncLimit { get { return GetMaxContactsNo(Connect.HHCAddin.AddinSettings.AccTypeName); } }

        public ArrayList AppointmentsList{get{return m_AppointmentsList;}}        
        public ArrayList TasksList{get{return m_TasksList;}}        
        
        public int ContactsNo{ get { return m_ContactsList.Count; } }
        public int ContactsSize { get { return m_contactsSize; } set { m_contactsSize = value; } }

        public int AppointmentsNo{get{return m_AppointmentsList.Count;}}        
        public int AppointmentsSize { get { return m_appointmentsSize; } set { m_appointmentsSize = value; } }

        public int TasksNo { get { return m_TasksList.Count; } }
        public int TasksSize { get { return m_tasksSize; } set { m_tasksSize = value; } }

        public double totalBytes()
        {
            // The three int totals are added in int arithmetic and then widened to double on
            // return.
            return m_contactsSize + m_appointmentsSize + m_tasksSize;
        }

        public void updateDBDetails(HHCOutlookItem hhoOutlookItem)
        {
            try
            {
                // Each type is tested separately. An item of any other Outlook type adds nothing.
                // An exception from reading the item is logged and swallowed, leaving the totals
                // as they were before the failing addition.
                if (hhoOutlookItem.ItemType == Outlook.OlItemType.olContactItem)
                {
                    ContactsSize += hhoOutlookItem.Size;
                }
                if (hhoOutlookItem.ItemType == Outlook.OlItemType.olAppointmentItem)
                {
                    AppointmentsSize += hhoOutlookItem.Size;
                }
                if (hhoOutlookItem.ItemType == Outlook.OlItemType.olTaskItem)
                {
                    TasksSize += hhoOutlookItem.Size;
                } 
            }
            catch(Exception e)
            {
                log.Warn("Error updateDBDetails: " + e.Message);
            }
        }

        public void add(Outlook.OlItemType olItemType, HHCDataFilterItem dfi)
        {
            // The first matching type stores the item and returns. Any other type is only logged
            // and the item is dropped.
            if (olItemType == Outlook.OlItemType.olContactItem)
            {
                ContactsList.Add(dfi);
                return;
            }
            if (olItemType == Outlook.OlItemType.olAppointmentItem)
            {
                AppointmentsList.Add(dfi);
                return;
            }
            if (olItemType == Outlook.OlItemType.olTaskItem)
            {
                TasksList.Add(dfi);
                return;
            }
            log.Warn("UpdateFilterResult - unsupported outlook type");
        }

        /// <summary>
        /// Shows a warning if the maximum number of contacts
        /// allowed for the current account type is exceeded.
        /// </summary>
        public bool isMaxLimitWarning()
        {
            if (MaxLimitExceeded)
            {
                // Every text in the warning comes from the add-in's resource strings, so wording
                // and layout follow the resource file.
                Addin hho = Connect.HHCAddin;                
                string sWarningHeader = hho.getResourceString("dbdetails.maxlimit.exceeded");
                string itemTypeValue = "";
                string warningTitle = hho.getResourceString("warning");
                string warning;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
              
                if (MaxContactsLimitExceeded)
                {
                    itemTypeValue = hho.getResourceString("settings.datatosync.contacts");                   
                    // The header resource is used as a format string: {0} gets the localized
                    // contacts label and {1} the limit. For example, with a limit of 500 the
                    // number 500 is placed at {1}.
                    sb.Append(String.Format(sWarningHeader, itemTypeValue,
                        ContactsSyncLimit));
                }

                // The title is joined straight to the formatted text with no separator, so any
                // spacing must come from the resources.
                warning = warningTitle + sb.ToString();
                Util.MessageBox(warning, MessageBoxIcon.Exclamation);

                // True tells the caller that the limit was exceeded and the warning was shown.
                // False means nothing was shown.
                return true;
            }

            return false;
        }
    }
}
