/*
 * Common base of the wrappers around one Outlook contact, appointment or task. It holds the
 * field values read from a handheld XML node, picks the right wrapper for an Outlook item,
 * converts dates between Outlook's local time and the UTC timestamp pattern of the sync server,
 * and reads or writes contact fields late-bound by name. Dispose and the finalizer follow the
 * pattern of HHCMAPIFolder; each subclass releases its own COM objects and then calls the base.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using log4net;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.Shared.Exceptions;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace IXREFEN.ALRAVIA.DomainModel
{
    /// <summary>
    /// Base class of the Outlook item wrappers (contact, appointment, task)
    /// </summary>
    public abstract class HHCOutlookItem : IDisposable
    {
        #region Constants
        /// <summary>
        /// Outlook stores "no date" as 1/1/4501; every year from here on counts as not set
        /// </summary>
        private const int OUTLOOK_NO_DATE_YEAR = 4500;

        /// <summary>
        /// Child nodes of an item node that are no field values
        /// </summary>
        private static readonly string[] NODES_NOT_VALUES = new string[] { "Exceptions", "ContactList", "ScheduledFor", "ScheduledBy" };
        #endregion Constants

        #region Private Members
        /// <summary>
        /// Field name -> value as read from the handheld node
        /// </summary>
        private Hashtable m_syncedFieldsValues = null;
        #endregion Private Members

        #region Protected Members
        /// <summary>
        /// The logger implementation
        /// </summary>
        protected static readonly ILog log = Connect.logAddin;
        protected bool isLogDebug;
        protected bool isLogWarn;
        #endregion Protected Members

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public HHCOutlookItem()
        {
            isLogDebug = log.IsDebugEnabled;
            isLogWarn = log.IsWarnEnabled;
        }
        #endregion Constructor

        #region Abstract Members
        /// <summary>
        /// Reads the item's values from Outlook, keyed by handheld field name
        /// </summary>
        /// <param name="isException">true for an occurrence of a recurring appointment</param>
        /// <param name="mf">the folder the item was found in</param>
        public abstract Hashtable getValuesFromOutlook(bool isException, HHCMAPIFolder mf);

        /// <summary>
        /// Writes SyncedFieldsValues to the Outlook item and saves it
        /// </summary>
        /// <param name="mf">the folder of the item</param>
        public abstract void setValuesToOutlook(HHCMAPIFolder mf);

        /// <summary>
        /// Deletes the item in Outlook
        /// </summary>
        public abstract void deleteItem();

        /// <summary>
        /// Outlook entry id of the item
        /// </summary>
        public abstract string EntryID { get; }

        /// <summary>
        /// Outlook categories of the item
        /// </summary>
        public abstract string Categories { get; set; }

        /// <summary>
        /// Size of the item in bytes
        /// </summary>
        public abstract int Size { get; }

        /// <summary>
        /// Outlook item type of the wrapped item
        /// </summary>
        public abstract Outlook.OlItemType ItemType { get; }
        #endregion Abstract Members

        #region Functions
        /// <summary>
        /// Reads each attribute and each leaf child element of the node as name -> text into
        /// SyncedFieldsValues. The exception dates and the contact links of an activity are left
        /// out; the caller handles them.
        /// </summary>
        /// <param name="itemNode">a ContactInfo or Activity node of the return XML</param>
        public void getValuesFromNode(XmlNode itemNode)
        {
            Hashtable values = new Hashtable();
            if (itemNode.Attributes != null)
            {
                foreach (XmlAttribute attribute in itemNode.Attributes)
                {
                    values[attribute.Name] = attribute.Value;
                }
            }
            foreach (XmlNode childNode in itemNode.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element
                    || Array.IndexOf(NODES_NOT_VALUES, childNode.Name) != -1
                    || !isLeafNode(childNode))
                {
                    continue;
                }
                values[childNode.Name] = childNode.InnerText;
            }
            SyncedFieldsValues = values;
        }

        /// <summary>
        /// True when the node holds no child element (an Activity inside a ghost contact does)
        /// </summary>
        private static bool isLeafNode(XmlNode node)
        {
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Wraps an Outlook item in the wrapper of its type
        /// </summary>
        /// <param name="outlookItem">ContactItem, AppointmentItem or TaskItem</param>
        /// <returns>the wrapper</returns>
        /// <exception cref="UnsupportedOutlookTypeException">any other object</exception>
        public static HHCOutlookItem getHHOItem(object outlookItem)
        {
            if (outlookItem is Outlook.ContactItem)
            {
                return new HHCOutlookContact((Outlook.ContactItem)outlookItem);
            }
            if (outlookItem is Outlook.AppointmentItem)
            {
                return new HHCOutlookAppointment((Outlook.AppointmentItem)outlookItem);
            }
            if (outlookItem is Outlook.TaskItem)
            {
                return new HHCOutlookTask((Outlook.TaskItem)outlookItem);
            }
            string typeName = (outlookItem == null) ? "null" : outlookItem.GetType().FullName;
            throw new UnsupportedOutlookTypeException("Unsupported Outlook item type: " + typeName);
        }

        /// <summary>
        /// Opens the Outlook item with the given ids and wraps it in the wrapper of its type
        /// </summary>
        /// <param name="entryID">entry id of the item</param>
        /// <param name="storeID">store id of the item's store</param>
        /// <returns>the wrapper</returns>
        public static HHCOutlookItem getHHOItem(string entryID, string storeID)
        {
            object outlookItem = Connect.HHCAddin.OutlookNameSpace.GetItemFromID(entryID, storeID);
            return getHHOItem(outlookItem);
        }

        /// <summary>
        /// Message class of new items of the given type
        /// </summary>
        public static string getMessageClass(Outlook.OlItemType itemType)
        {
            switch (itemType)
            {
                case Outlook.OlItemType.olContactItem:
                    return "IPM.Contact";
                case Outlook.OlItemType.olAppointmentItem:
                    return "IPM.Appointment";
                case Outlook.OlItemType.olTaskItem:
                    return "IPM.Task";
                default:
                    throw new UnsupportedOutlookTypeException("Unsupported Outlook item type: " + itemType);
            }
        }

        /// <summary>
        /// Folder path for items created from the handheld: the first sync folder of the type,
        /// "" when none is set
        /// </summary>
        public static string getNewItemsFolderPath(Outlook.OlItemType itemType)
        {
            string[] syncFolders;
            switch (itemType)
            {
                case Outlook.OlItemType.olContactItem:
                    syncFolders = Connect.HHCAddin.AddinSettings.ContactsSyncFolders;
                    break;
                case Outlook.OlItemType.olAppointmentItem:
                    syncFolders = Connect.HHCAddin.AddinSettings.CalendarSyncFolders;
                    break;
                case Outlook.OlItemType.olTaskItem:
                    syncFolders = Connect.HHCAddin.AddinSettings.TasksSyncFolders;
                    break;
                default:
                    throw new UnsupportedOutlookTypeException("Unsupported Outlook item type: " + itemType);
            }
            if (syncFolders == null || syncFolders.Length == 0 || syncFolders[0] == null)
            {
                log.Warn("No sync folder set for new items of type " + itemType);
                return "";
            }
            return syncFolders[0];
        }

        /// <summary>
        /// Puts the update type (N, M, U, D) in front of the item's ID
        /// </summary>
        public static void addUpdateType(string updateType, Hashtable itemProperties)
        {
            if (itemProperties != null && itemProperties["ID"] != null)
            {
                itemProperties["ID"] = updateType + itemProperties["ID"];
            }
        }

        /// <summary>
        /// Local time -> UTC timestamp of the sync server, as GlobalUtils.ConvertToMWareDateFormat
        /// does for a parsed string
        /// </summary>
        public static string convertToACTDateFormat(DateTime localDateTime)
        {
            return TimeZone.CurrentTimeZone.ToUniversalTime(localDateTime).ToString(FieldsMap.CF_DateTimeFormat);
        }

        /// <summary>
        /// UTC timestamp of the sync server -> local time; throws on bad input
        /// </summary>
        public static DateTime convertFromACTDateFormat(string actDateTime)
        {
            return GlobalUtils.ConvertFromACTDateFormat(actDateTime);
        }

        /// <summary>
        /// The date as timestamp of the sync server, "" when Outlook has no date
        /// </summary>
        public static string getOutlookDate(DateTime outlookDate)
        {
            if (!isOutlookDateSet(outlookDate))
            {
                return "";
            }
            return convertToACTDateFormat(outlookDate);
        }

        /// <summary>
        /// The date, DateTime.MinValue when Outlook has no date
        /// </summary>
        protected static DateTime getOutlookDateAsDate(DateTime outlookDate)
        {
            if (!isOutlookDateSet(outlookDate))
            {
                return DateTime.MinValue;
            }
            return outlookDate;
        }

        /// <summary>
        /// False for Outlook's "none" date (1/1/4501) and for DateTime.MinValue
        /// </summary>
        protected static bool isOutlookDateSet(DateTime outlookDate)
        {
            return outlookDate != DateTime.MinValue && outlookDate.Year < OUTLOOK_NO_DATE_YEAR;
        }

        /// <summary>
        /// Reads a property by name, late-bound. Names match case-insensitively, so the field
        /// map's spellings GovernmentIdNumber, Nickname and CustomerId (Constants.OFN_GovID,
        /// OFN_NickName, OFN_CustID) find GovernmentIDNumber, NickName and CustomerID.
        /// </summary>
        /// <param name="item">the item (e.g. the SafeContactItem)</param>
        /// <param name="propertyName">the Outlook property name</param>
        /// <returns>the value, null when the property is absent or cannot be read</returns>
        protected object getPropertyValue(object item, string propertyName)
        {
            if (item == null || propertyName == null || propertyName.Length == 0)
            {
                return null;
            }
            try
            {
                PropertyInfo property = findProperty(item, propertyName);
                if (property != null)
                {
                    return property.CanRead ? property.GetValue(item, null) : null;
                }
                if (Marshal.IsComObject(item))
                {
                    // a COM object without metadata: IDispatch resolves the name
                    return item.GetType().InvokeMember(propertyName,
                        BindingFlags.GetProperty | BindingFlags.IgnoreCase, null, item, null);
                }
                if (isLogDebug)
                {
                    log.Debug("getPropertyValue - property not found: " + propertyName);
                }
            }
            catch (System.Exception ex)
            {
                if (isLogDebug)
                {
                    log.Debug(string.Format("getPropertyValue - {0}: {1}", propertyName, innerMessage(ex)));
                }
            }
            return null;
        }

        /// <summary>
        /// Writes a property by name, late-bound (names as getPropertyValue), converting the value
        /// to the property's type. A failure is logged, not thrown, so the other fields still go in.
        /// </summary>
        /// <param name="item">the item (e.g. the SafeContactItem)</param>
        /// <param name="propertyName">the Outlook property name</param>
        /// <param name="value">the value, mostly the text from the handheld</param>
        protected void setPropertyValue(object item, string propertyName, object value)
        {
            if (item == null || propertyName == null || propertyName.Length == 0)
            {
                return;
            }
            try
            {
                PropertyInfo property = findProperty(item, propertyName);
                if (property != null)
                {
                    if (!property.CanWrite)
                    {
                        if (isLogWarn)
                        {
                            log.Warn(logMessage(propertyName, value, "property is read-only"));
                        }
                        return;
                    }
                    property.SetValue(item, convertValue(value, property.PropertyType), null);
                }
                else if (Marshal.IsComObject(item))
                {
                    // a COM object without metadata: IDispatch resolves the name and coerces the value
                    item.GetType().InvokeMember(propertyName,
                        BindingFlags.SetProperty | BindingFlags.IgnoreCase, null, item, new object[] { value });
                }
                else if (isLogWarn)
                {
                    log.Warn(logMessage(propertyName, value, "property not found"));
                }
            }
            catch (System.Exception ex)
            {
                if (isLogWarn)
                {
                    log.Warn(logMessage(propertyName, value, innerMessage(ex)));
                }
            }
        }

        /// <summary>
        /// The public non-indexed property of that name, an exact match before a case-insensitive one
        /// </summary>
        private static PropertyInfo findProperty(object item, string propertyName)
        {
            PropertyInfo found = null;
            foreach (PropertyInfo property in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                if (property.Name.Equals(propertyName))
                {
                    return property;
                }
                if (found == null && string.Compare(property.Name, propertyName, true, CultureInfo.InvariantCulture) == 0)
                {
                    found = property;
                }
            }
            return found;
        }

        /// <summary>
        /// Converts a value (mostly text) to the type of a property
        /// </summary>
        private static object convertValue(object value, Type targetType)
        {
            if (value == null || targetType == typeof(object) || targetType.IsInstanceOfType(value))
            {
                return value;
            }
            string text = value as string;
            if (targetType.IsEnum)
            {
                if (text != null)
                {
                    int number;
                    text = text.Trim();
                    if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    {
                        return Enum.ToObject(targetType, number);
                    }
                    return Enum.Parse(targetType, text, true);
                }
                return Enum.ToObject(targetType, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            }
            if (targetType == typeof(DateTime) && text != null)
            {
                // dates come from the handheld as sync server timestamps; other text as a local date
                try
                {
                    return convertFromACTDateFormat(text.Trim());
                }
                catch (System.Exception)
                {
                    return Convert.ToDateTime(text, CultureInfo.CurrentCulture);
                }
            }
            if (text != null)
            {
                text = text.Trim();
                if (targetType == typeof(bool))
                {
                    return Convert.ToBoolean(text, CultureInfo.InvariantCulture);
                }
                return Convert.ChangeType(text, targetType, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Message of the exception thrown inside a reflection call
        /// </summary>
        private static string innerMessage(System.Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null)
            {
                return ex.InnerException.Message;
            }
            return ex.Message;
        }

        /// <summary>
        /// Public (handheld) flag from Outlook's sensitivity: public unless private
        /// </summary>
        protected bool getSensitivityBool(Outlook.OlSensitivity sensitivity)
        {
            return sensitivity != Outlook.OlSensitivity.olPrivate;
        }

        /// <summary>
        /// Outlook's sensitivity from the public (handheld) flag
        /// </summary>
        protected Outlook.OlSensitivity getSensitivity(bool isPublic)
        {
            return isPublic ? Outlook.OlSensitivity.olNormal : Outlook.OlSensitivity.olPrivate;
        }

        /// <summary>
        /// Priority text of the handheld for Outlook's importance
        /// </summary>
        protected string getImportanceString(Outlook.OlImportance importance)
        {
            if (importance == Outlook.OlImportance.olImportanceLow)
            {
                return "Low";
            }
            if (importance == Outlook.OlImportance.olImportanceHigh)
            {
                return "High";
            }
            return "Medium";
        }

        /// <summary>
        /// Warning text for a field that could not be set
        /// </summary>
        protected string logMessage(string field, object value, string error)
        {
            return string.Format("\t\tError setting {0} to '{1}': {2}", field, value, error);
        }
        #endregion Functions

        #region Properties
        /// <summary>
        /// Field name -> value read from the handheld node by getValuesFromNode
        /// </summary>
        protected Hashtable SyncedFieldsValues
        {
            get
            {
                return m_syncedFieldsValues;
            }
            set
            {
                m_syncedFieldsValues = value;
            }
        }
        #endregion Properties

        #region IDisposable Members
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization stops the finalizer from releasing the same COM objects
            // a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose; subclasses release their COM objects and then call this
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_syncedFieldsValues = null;
            }
        }

        /// <summary>
        /// Destructor. Calls virtual Dispose(false)
        /// </summary>
        ~HHCOutlookItem()
        {
            Dispose(false);
        }
        #endregion IDisposable Members
    }
}
