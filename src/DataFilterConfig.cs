/*
 * What a DataFilter reads from Outlook: whether all contacts or only those in the sync category
 * go, whether private items go, and one HHCDataFilterConfigItem per sync folder, each with the
 * Items.Restrict string of its kind. The static builders make those strings in the Jet syntax
 * of Items.Restrict: [Property] op value, ops = <> < > <= >=, joined by AND, OR,
 * NOT and parentheses; strings and dates in single quotes, dates as 'MM/dd/yyyy HH:mm' (local
 * time, invariant culture); True/False; bare integers. "" means no restriction. The helpers for
 * MAPI table cells turn a binary entry id into its hex text and a categories array into text.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using log4net;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.DomainModel;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace IXREFEN.ALRAVIA
{
    /// <summary>
    /// Configuration of a DataFilter
    /// </summary>
    public class DataFilterConfig
    {
        #region Constants
        /// <summary>
        /// Date format inside restrict strings (local time, invariant culture)
        /// </summary>
        private const string RESTRICT_DATE_FORMAT = "MM/dd/yyyy HH:mm";

        /// <summary>
        /// From this date on Outlook means "none" (it stores 1/1/4501)
        /// </summary>
        private static readonly DateTime OUTLOOK_NO_DATE = new DateTime(4500, 1, 1);
        #endregion Constants

        #region Private Members
        private bool m_isSyncAllData;
        private bool m_isSendPrivateData;
        private ArrayList m_selectedCategories;
        private ArrayList m_configList;

        /// <summary>
        /// The logger implementation
        /// </summary>
        private static readonly ILog log = Connect.logAddin;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Constructor: from the add-in settings, one config item per sync folder in the order
        /// contacts, appointments, tasks (as ReviewProgressForm builds its list)
        /// </summary>
        public DataFilterConfig()
        {
            AddinSettings settings = Connect.HHCAddin.AddinSettings;
            m_isSyncAllData = settings.SyncAllData;
            m_isSendPrivateData = settings.SendPrivateData;
            m_selectedCategories = new ArrayList();
            m_configList = new ArrayList();
            try
            {
                string contactRestriction = getContactRestrict(settings.SendPrivateData);
                addConfigItems(settings.ContactsSyncFolders, Outlook.OlItemType.olContactItem, contactRestriction);

                string appointmentRestriction =
                    getAppointmentsRestrict(settings.CalendarStart, settings.CalendarEnd, settings.SendPrivateData);
                addConfigItems(settings.CalendarSyncFolders, Outlook.OlItemType.olAppointmentItem, appointmentRestriction);

                string taskRestriction =
                    getTasksRestrict(settings.TasksStart, settings.TasksDue, settings.SyncActiveTasksOnly, settings.SendPrivateData);
                addConfigItems(settings.TasksSyncFolders, Outlook.OlItemType.olTaskItem, taskRestriction);
            }
            catch (System.Exception ex)
            {
                // the items added before the failure stay in the list
                log.Warn("DataFilterConfig: " + ex.Message);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="syncAll">all contacts, or only those in the sync category</param>
        /// <param name="sendPrivate">send private items too</param>
        /// <param name="categories">selected categories (may be null)</param>
        /// <param name="configList">HHCDataFilterConfigItem per sync folder (may be null)</param>
        public DataFilterConfig(bool syncAll, bool sendPrivate, ArrayList categories, ArrayList configList)
        {
            m_isSyncAllData = syncAll;
            m_isSendPrivateData = sendPrivate;
            m_selectedCategories = (categories != null) ? categories : new ArrayList();
            m_configList = (configList != null) ? configList : new ArrayList();
        }
        #endregion Constructor

        #region Functions
        /// <summary>
        /// Adds a config item for each folder path
        /// </summary>
        private void addConfigItems(string[] folderPaths, Outlook.OlItemType itemType, string restrict)
        {
            if (folderPaths == null)
            {
                return;
            }
            string messageClass = HHCOutlookItem.getMessageClass(itemType);
            for (int i = 0; i < folderPaths.Length; i++)
            {
                m_configList.Add(new HHCDataFilterConfigItem(folderPaths[i], messageClass, restrict));
            }
        }

        /// <summary>
        /// Restriction of the contacts: none when private data is sent, else no private contact
        /// </summary>
        public static string getContactRestrict(bool sendPrivate)
        {
            ArrayList conditions = new ArrayList();
            addSensitivityCondition(conditions, sendPrivate);
            return joinConditions(conditions, "AND");
        }

        /// <summary>
        /// Restriction of the appointments: those that overlap the window from startBefore weeks
        /// back to endAfter months ahead, and every recurring master; no private ones unless
        /// private data is sent. 0 leaves that side of the window open.
        /// </summary>
        /// <param name="startBefore">Shared.SyncStartBefore (weeks back)</param>
        /// <param name="endAfter">Shared.SyncEndAfter (months ahead)</param>
        /// <param name="sendPrivate">send private items too</param>
        /// <returns>e.g. "(([End] &gt;= '03/01/2024 00:00' AND [Start] &lt; '06/16/2024 00:00') OR [IsRecurring] = True) AND [Sensitivity] &lt;&gt; 2"</returns>
        public static string getAppointmentsRestrict(int startBefore, int endAfter, bool sendPrivate)
        {
            ArrayList conditions = new ArrayList();
            ArrayList window = new ArrayList();
            int weeksBack = getWeeksBack(startBefore);
            int monthsAhead = getMonthsAhead(endAfter);
            if (weeksBack > 0)
            {
                window.Add("[End] >= " + formatDate(getWindowStart(weeksBack)));
            }
            if (monthsAhead > 0)
            {
                window.Add("[Start] < " + formatDate(getWindowEnd(monthsAhead)));
            }
            if (window.Count > 0)
            {
                // the table sees recurring masters only, whose own dates are the first occurrence's
                string windowCondition = joinConditions(window, "AND");
                if (window.Count > 1)
                {
                    windowCondition = "(" + windowCondition + ")";
                }
                conditions.Add("(" + windowCondition + " OR [IsRecurring] = True)");
            }
            addSensitivityCondition(conditions, sendPrivate);
            return joinConditions(conditions, "AND");
        }

        /// <summary>
        /// Restriction of the tasks: only open ones when activeOnly; those not due before
        /// startBefore weeks back and not starting after endAfter months ahead (a task without
        /// dates is kept); no private ones unless private data is sent. 0 leaves that side open.
        /// </summary>
        /// <param name="startBefore">Shared.SyncStartBefore (weeks back)</param>
        /// <param name="dueAfter">Shared.SyncEndAfter (months ahead)</param>
        /// <param name="activeOnly">only tasks not completed</param>
        /// <param name="sendPrivate">send private items too</param>
        /// <returns>e.g. "[Complete] = False AND [DueDate] &gt;= '03/01/2024 00:00' AND ([StartDate] &lt; '06/16/2024 00:00' OR [StartDate] &gt;= '01/01/4500 00:00')"</returns>
        public static string getTasksRestrict(int startBefore, int dueAfter, bool activeOnly, bool sendPrivate)
        {
            ArrayList conditions = new ArrayList();
            int weeksBack = getWeeksBack(startBefore);
            int monthsAhead = getMonthsAhead(dueAfter);
            if (activeOnly)
            {
                conditions.Add("[Complete] = False");
            }
            if (weeksBack > 0)
            {
                // no due date is stored as 1/1/4501 and passes
                conditions.Add("[DueDate] >= " + formatDate(getWindowStart(weeksBack)));
            }
            if (monthsAhead > 0)
            {
                conditions.Add("([StartDate] < " + formatDate(getWindowEnd(monthsAhead))
                    + " OR [StartDate] >= " + formatDate(OUTLOOK_NO_DATE) + ")");
            }
            addSensitivityCondition(conditions, sendPrivate);
            return joinConditions(conditions, "AND");
        }

        /// <summary>
        /// Excludes private items unless private data is sent
        /// </summary>
        private static void addSensitivityCondition(ArrayList conditions, bool sendPrivate)
        {
            if (!sendPrivate)
            {
                conditions.Add("[Sensitivity] <> " + (int)Outlook.OlSensitivity.olPrivate);
            }
        }

        /// <summary>
        /// Joins conditions with the operator; one condition stays as it is, "" when there is none
        /// </summary>
        private static string joinConditions(ArrayList conditions, string op)
        {
            if (conditions.Count == 0)
            {
                return "";
            }
            if (conditions.Count == 1)
            {
                return (string)conditions[0];
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < conditions.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(" ").Append(op).Append(" ");
                }
                sb.Append((string)conditions[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Date as quoted restrict value
        /// </summary>
        private static string formatDate(DateTime date)
        {
            return "'" + date.ToString(RESTRICT_DATE_FORMAT, CultureInfo.InvariantCulture) + "'";
        }

        /// <summary>
        /// Start of the window: midnight today, the weeks back
        /// </summary>
        private static DateTime getWindowStart(int weeksBack)
        {
            return DateTime.Today.AddDays(-7 * weeksBack);
        }

        /// <summary>
        /// End of the window (exclusive): midnight after the day the months ahead
        /// </summary>
        private static DateTime getWindowEnd(int monthsAhead)
        {
            return DateTime.Today.AddMonths(monthsAhead).AddDays(1);
        }

        /// <summary>
        /// Weeks of a SyncStartBefore value (None = 0 = open)
        /// </summary>
        private static int getWeeksBack(int startBefore)
        {
            return (startBefore > 0) ? startBefore : 0;
        }

        /// <summary>
        /// Months of a SyncEndAfter value (None = 0 = open)
        /// </summary>
        private static int getMonthsAhead(int endAfter)
        {
            switch ((SyncEndAfter)endAfter)
            {
                case SyncEndAfter.TwelveMonths:
                    return 12;
                case SyncEndAfter.EighteenMonths:
                    return 18;
                default:
                    return (endAfter > 0) ? endAfter : 0;
            }
        }

        /// <summary>
        /// Entry id of a binary MAPI table cell as uppercase hex (as Item.EntryID); "" for a null,
        /// empty, all-zero or non-binary cell
        /// </summary>
        public static string getEntryIDFromMAPI(object cell)
        {
            byte[] bytes = cell as byte[];
            if (bytes == null || bytes.Length == 0)
            {
                return "";
            }
            bool isAllZero = true;
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != 0)
                {
                    isAllZero = false;
                }
                sb.Append(bytes[i].ToString("X2", CultureInfo.InvariantCulture));
            }
            return isAllZero ? "" : sb.ToString();
        }

        /// <summary>
        /// Categories of a MAPI table cell (multi-valued string) joined with ", "; "" for null
        /// </summary>
        public static string getCategoriesAsStringFromMAPI(object cell)
        {
            if (cell == null)
            {
                return "";
            }
            if (cell is string)
            {
                return (string)cell;
            }
            Array categories = cell as Array;
            if (categories == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            foreach (object category in categories)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(Convert.ToString(category, CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }
        #endregion Functions

        #region Properties
        /// <summary>
        /// All contacts (true) or only those in the sync category
        /// </summary>
        public bool IsSyncAllData
        {
            get { return m_isSyncAllData; }
        }

        /// <summary>
        /// Private items are sent too
        /// </summary>
        public bool IsSendPrivateData
        {
            get { return m_isSendPrivateData; }
        }

        /// <summary>
        /// Selected categories, never null
        /// </summary>
        public ArrayList SelectedCategories
        {
            get { return m_selectedCategories; }
        }

        /// <summary>
        /// HHCDataFilterConfigItem per sync folder, never null
        /// </summary>
        public ArrayList ConfigList
        {
            get { return m_configList; }
        }
        #endregion Properties
    }
}
