// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the application, its
// explorer and inspector windows, the namespace with its stores and folders, and the contact,
// appointment and task items with their recurrence, all kept in memory. The stand-in host
// (stubs/OutlookHost) fills it from a mailbox file and writes it back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    #region Enums (the real numeric values)

    public enum OlItemType
    {
        olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3,
        olJournalItem = 4, olNoteItem = 5, olPostItem = 6, olDistributionListItem = 7
    }

    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }

    public enum OlBusyStatus { olFree = 0, olTentative = 1, olBusy = 2, olOutOfOffice = 3, olWorkingElsewhere = 4 }

    public enum OlTaskStatus
    {
        olTaskNotStarted = 0, olTaskInProgress = 1, olTaskComplete = 2, olTaskWaiting = 3, olTaskDeferred = 4
    }

    public enum OlRecurrenceType
    {
        olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3,
        olRecursYearly = 5, olRecursYearNth = 6
    }

    public enum OlRecurrenceState { olApptNotRecurring = 0, olApptMaster = 1, olApptOccurrence = 2, olApptException = 3 }

    public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }

    public enum OlDaysOfWeek
    {
        olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32, olSaturday = 64
    }

    public enum OlMailingAddress { olNone = 0, olHome = 1, olBusiness = 2, olOther = 3 }

    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6,
        olFolderCalendar = 9, olFolderContacts = 10, olFolderJournal = 11, olFolderNotes = 12,
        olFolderTasks = 13, olFolderDrafts = 16
    }

    public enum OlFolderDisplayMode { olFolderDisplayNormal = 0, olFolderDisplayFolderOnly = 1, olFolderDisplayNoNavigation = 2 }

    #endregion

    #region Delegates and event interfaces

    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();

    public interface ExplorersEvents_Event
    {
        event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_CloseEventHandler Close;
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }

    #endregion

    #region Application, NameSpace

    public interface _Application
    {
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        NameSpace Session { get; }
        string Version { get; }
        Explorer ActiveExplorer();
        NameSpace GetNamespace(string Type);
    }

    /// <summary>The application: one session (NameSpace), its explorer and inspector windows.</summary>
    public class Application : _Application
    {
        private readonly NameSpace m_session;
        private readonly Explorers m_explorers;
        private readonly Inspectors m_inspectors;

        public Application()
        {
            m_session = new NameSpace(this);
            m_explorers = new Explorers(this);
            m_inspectors = new Inspectors(this);
        }

        public NameSpace Session { get { return m_session; } }
        public Explorers Explorers { get { return m_explorers; } }
        public Inspectors Inspectors { get { return m_inspectors; } }
        public string Version { get; set; } = "16.0.0.1";

        /// <summary>The most recently activated open explorer, null when none is open</summary>
        public Explorer ActiveExplorer()
        {
            return m_explorers.Active;
        }

        public NameSpace GetNamespace(string Type)
        {
            return m_session;
        }
    }

    /// <summary>The MAPI session: its stores are the top-level folders.</summary>
    public class NameSpace
    {
        private readonly Application m_application;
        private readonly Folders m_stores;

        internal NameSpace(Application application)
        {
            m_application = application;
            m_stores = new Folders(this, null);
        }

        public Application Application { get { return m_application; } }
        public object Parent { get { return m_application; } }

        /// <summary>The stores (their root folders), by name or 1-based index</summary>
        public Folders Folders { get { return m_stores; } }

        /// <summary>The item with that entry ID; throws when there is none</summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            string storeID = EntryIDStore as string;
            if (storeID != null && !HasStore(storeID))
            {
                storeID = null; // an unknown store: look in all
            }
            if (EntryIDItem != null && EntryIDItem.Length > 0)
            {
                foreach (MAPIFolder store in m_stores)
                {
                    if (storeID != null && storeID.Length > 0 && !string.Equals(store.StoreID, storeID, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    OutlookItem item = store.FindItem(EntryIDItem);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            throw new COMException("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
        }

        /// <summary>The first store's folder whose default item class fits the folder type</summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            string messageClass = MAPIFolder.MessageClassOf(FolderType);
            foreach (MAPIFolder store in m_stores)
            {
                MAPIFolder found = store.FindFolderByClass(messageClass);
                if (found != null)
                {
                    return found;
                }
                break;
            }
            throw new COMException("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
        }

        private bool HasStore(string storeID)
        {
            foreach (MAPIFolder store in m_stores)
            {
                if (string.Equals(store.StoreID, storeID, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }

    #endregion

    #region Folders

    /// <summary>The subfolders of a folder, or the stores of a namespace</summary>
    public class Folders : IEnumerable
    {
        private readonly object m_parent;
        private readonly MAPIFolder m_parentFolder;
        internal readonly List<MAPIFolder> m_list = new List<MAPIFolder>();

        internal Folders(object parent, MAPIFolder parentFolder)
        {
            m_parent = parent;
            m_parentFolder = parentFolder;
        }

        public object Parent { get { return m_parent; } }
        public int Count { get { return m_list.Count; } }

        /// <summary>By name (case-insensitive) or 1-based index; throws when absent</summary>
        public MAPIFolder this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    foreach (MAPIFolder f in m_list)
                    {
                        if (string.Equals(f.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
                        {
                            return f;
                        }
                    }
                }
                else if (Index != null && !(Index is System.Reflection.Missing))
                {
                    int i = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
                    if (i >= 1 && i <= m_list.Count)
                    {
                        return m_list[i - 1];
                    }
                }
                throw new COMException("The attempted operation failed. An object could not be found.", unchecked((int)0x8004010F));
            }
        }

        /// <summary>
        /// Adds a folder; Type (an OlDefaultFolders) gives its default item class. Under a namespace
        /// the new folder is a store root with a store ID of its own.
        /// </summary>
        public MAPIFolder Add(string Name, object Type = null)
        {
            string messageClass = "IPM.Note";
            if (Type is OlDefaultFolders || Type is int)
            {
                messageClass = MAPIFolder.MessageClassOf((OlDefaultFolders)Convert.ToInt32(Type));
            }
            else if (Type is string)
            {
                messageClass = (string)Type;
            }
            MAPIFolder folder = new MAPIFolder(Name, messageClass, m_parentFolder == null ? (NameSpace)m_parent : null, m_parentFolder);
            m_list.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<MAPIFolder>(m_list).GetEnumerator();
        }
    }

    /// <summary>A folder: its items, subfolders and default item class</summary>
    public class MAPIFolder
    {
        private readonly NameSpace m_session;
        private readonly MAPIFolder m_parentFolder;
        private readonly Folders m_folders;
        internal readonly List<OutlookItem> m_items = new List<OutlookItem>();

        internal MAPIFolder(string name, string messageClass, NameSpace session, MAPIFolder parentFolder)
        {
            Name = name;
            DefaultMessageClass = messageClass;
            m_session = session != null ? session : parentFolder.Session;
            m_parentFolder = parentFolder;
            m_folders = new Folders(this, this);
            EntryID = Ids.NewEntryID();
            StoreID = parentFolder != null ? parentFolder.StoreID : Ids.NewStoreID();
        }

        public string Name { get; set; }
        public string EntryID { get; internal set; }
        public string StoreID { get; internal set; }
        public string DefaultMessageClass { get; internal set; }

        public NameSpace Session { get { return m_session; } }

        /// <summary>The parent folder; for a store root the NameSpace</summary>
        public object Parent
        {
            get { return m_parentFolder != null ? (object)m_parentFolder : m_session; }
        }

        public Folders Folders { get { return m_folders; } }

        /// <summary>A new Items object over the folder's live list at each get</summary>
        public Items Items { get { return new Items(this, null); } }

        public string FolderPath
        {
            get { return (m_parentFolder != null ? m_parentFolder.FolderPath : "\\") + "\\" + Name; }
        }

        internal static string MessageClassOf(OlDefaultFolders folderType)
        {
            switch (folderType)
            {
                case OlDefaultFolders.olFolderCalendar: return "IPM.Appointment";
                case OlDefaultFolders.olFolderContacts: return "IPM.Contact";
                case OlDefaultFolders.olFolderTasks: return "IPM.Task";
                case OlDefaultFolders.olFolderJournal: return "IPM.Activity";
                case OlDefaultFolders.olFolderNotes: return "IPM.StickyNote";
                default: return "IPM.Note";
            }
        }

        internal OutlookItem FindItem(string entryID)
        {
            foreach (OutlookItem item in m_items)
            {
                if (string.Equals(item.EntryID, entryID, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
            foreach (MAPIFolder sub in m_folders.m_list)
            {
                OutlookItem item = sub.FindItem(entryID);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        internal MAPIFolder FindFolderByClass(string messageClass)
        {
            if (m_parentFolder != null && DefaultMessageClass == messageClass)
            {
                return this;
            }
            foreach (MAPIFolder sub in m_folders.m_list)
            {
                MAPIFolder found = sub.FindFolderByClass(messageClass);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The items kept in this folder (host side: list, add, remove)</summary>
        internal List<OutlookItem> ItemList { get { return m_items; } }

        internal OutlookItem CreateItem(string messageClass)
        {
            OutlookItem item;
            if (messageClass.StartsWith("IPM.Contact", StringComparison.OrdinalIgnoreCase))
            {
                item = new ContactItem();
            }
            else if (messageClass.StartsWith("IPM.Appointment", StringComparison.OrdinalIgnoreCase))
            {
                item = new AppointmentItem();
            }
            else if (messageClass.StartsWith("IPM.Task", StringComparison.OrdinalIgnoreCase))
            {
                item = new TaskItem();
            }
            else
            {
                throw new COMException("Could not complete the operation. One or more parameter values are not valid.", unchecked((int)0x80070057));
            }
            item.m_state.Folder = this;
            return item;
        }
    }

    #endregion

    #region Items

    /// <summary>
    /// The items of a folder: over the folder's live list, or (from Restrict or after Sort) over
    /// a snapshot of it.
    /// </summary>
    public class Items : IEnumerable
    {
        private readonly MAPIFolder m_folder;
        private List<OutlookItem> m_snapshot;

        internal Items(MAPIFolder folder, List<OutlookItem> snapshot)
        {
            m_folder = folder;
            m_snapshot = snapshot;
        }

        private List<OutlookItem> List
        {
            get { return m_snapshot != null ? m_snapshot : m_folder.m_items; }
        }

        public MAPIFolder Parent { get { return m_folder; } }
        public int Count { get { return List.Count; } }
        public bool IncludeRecurrences { get; set; }

        /// <summary>1-based index</summary>
        public object this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    foreach (OutlookItem item in List)
                    {
                        if (string.Equals(item.Subject, (string)Index, StringComparison.OrdinalIgnoreCase))
                        {
                            return item;
                        }
                    }
                }
                else
                {
                    int i = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
                    if (i >= 1 && i <= List.Count)
                    {
                        return List[i - 1];
                    }
                }
                throw new COMException("Array index out of bounds.", unchecked((int)0x8002000B));
            }
        }

        /// <summary>
        /// A new item of that message class ("IPM.Contact", ...) or OlItemType in this folder;
        /// it joins the folder on Save()
        /// </summary>
        public object Add(object Type = null)
        {
            string messageClass;
            if (Type is string)
            {
                messageClass = (string)Type;
            }
            else if (Type is OlItemType || Type is int)
            {
                switch ((OlItemType)Convert.ToInt32(Type))
                {
                    case OlItemType.olContactItem: messageClass = "IPM.Contact"; break;
                    case OlItemType.olAppointmentItem: messageClass = "IPM.Appointment"; break;
                    case OlItemType.olTaskItem: messageClass = "IPM.Task"; break;
                    default: messageClass = "IPM.Note"; break;
                }
            }
            else
            {
                messageClass = m_folder.DefaultMessageClass;
            }
            return m_folder.CreateItem(messageClass);
        }

        /// <summary>The items matching the filter (syntax in Restrict.cs), as a snapshot; "" gives all</summary>
        public Items Restrict(string Filter)
        {
            List<OutlookItem> result = new List<OutlookItem>();
            RestrictFilter filter = RestrictFilter.Parse(Filter);
            foreach (OutlookItem item in List)
            {
                if (filter.Matches(item))
                {
                    result.Add(item);
                }
            }
            return new Items(m_folder, result);
        }

        /// <summary>Sorts this collection by a property, ascending unless Descending is true</summary>
        public void Sort(string Property, object Descending = null)
        {
            string name = Property.Trim().TrimStart('[').TrimEnd(']');
            bool descending = Descending is bool && (bool)Descending;
            List<OutlookItem> sorted = new List<OutlookItem>(List);
            List<KeyValuePair<object, OutlookItem>> keyed = new List<KeyValuePair<object, OutlookItem>>();
            foreach (OutlookItem item in sorted)
            {
                keyed.Add(new KeyValuePair<object, OutlookItem>(RestrictFilter.GetValue(item, name), item));
            }
            // a stable sort, as Outlook keeps the order of equal keys
            List<KeyValuePair<object, OutlookItem>> ordered = new List<KeyValuePair<object, OutlookItem>>();
            foreach (KeyValuePair<object, OutlookItem> pair in keyed)
            {
                int pos = ordered.Count;
                while (pos > 0 && Compare(ordered[pos - 1].Key, pair.Key) * (descending ? -1 : 1) > 0)
                {
                    pos--;
                }
                ordered.Insert(pos, pair);
            }
            m_snapshot = new List<OutlookItem>();
            foreach (KeyValuePair<object, OutlookItem> pair in ordered)
            {
                m_snapshot.Add(pair.Value);
            }
        }

        private static int Compare(object a, object b)
        {
            if (a == null || b == null)
            {
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            }
            if (a is string)
            {
                return string.Compare((string)a, (string)b, StringComparison.OrdinalIgnoreCase);
            }
            return ((IComparable)a).CompareTo(b);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<OutlookItem>(List).GetEnumerator();
        }
    }

    #endregion

    #region Items: common part

    /// <summary>Entry IDs: uppercase hex, unique</summary>
    internal static class Ids
    {
        internal static string NewEntryID()
        {
            return "00000000" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
        }

        internal static string NewStoreID()
        {
            return "0000000038A1BB1005E5101AA1BB08002B2A56C2" + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }
    }

    /// <summary>What one item holds; a Redemption safe item shares it with the item it wraps</summary>
    internal class ItemState
    {
        /// <summary>The properties set on the item, by name (what a mailbox file keeps)</summary>
        internal readonly SortedDictionary<string, object> Values = new SortedDictionary<string, object>(StringComparer.Ordinal);
        internal OutlookItem Owner;
        internal MAPIFolder Folder;
        internal string EntryID = "";
        internal DateTime CreationTime = OutlookItem.NoDate;
        internal DateTime LastModificationTime = OutlookItem.NoDate;
        internal RecurrencePattern Pattern;
        /// <summary>For an occurrence or exception of a recurring appointment: its master and original start</summary>
        internal AppointmentItem Master;
        internal DateTime OriginalDate;
    }

    /// <summary>What the contact, appointment and task items share</summary>
    public abstract class OutlookItem
    {
        /// <summary>Outlook's "none" date</summary>
        public static readonly DateTime NoDate = new DateTime(4501, 1, 1);

        internal ItemState m_state;

        protected OutlookItem()
        {
            m_state = new ItemState();
            m_state.Owner = this;
        }

        protected T Get<T>(string name, T defaultValue)
        {
            object value;
            return m_state.Values.TryGetValue(name, out value) ? (T)value : defaultValue;
        }

        protected void Set(string name, object value)
        {
            m_state.Values[name] = value;
        }

        internal SortedDictionary<string, object> Values { get { return m_state.Values; } }

        public string EntryID { get { return m_state.EntryID; } }
        public DateTime CreationTime { get { return m_state.CreationTime; } }
        public DateTime LastModificationTime { get { return m_state.LastModificationTime; } }
        public object Parent { get { return m_state.Folder; } }
        public abstract OlItemType ItemType { get; }

        public virtual string MessageClass { get { return Get("MessageClass", DefaultMessageClass); } set { Set("MessageClass", value); } }
        internal abstract string DefaultMessageClass { get; }

        public string Subject { get { return Get("Subject", ""); } set { Set("Subject", value); } }
        public string Body { get { return Get("Body", ""); } set { Set("Body", value); } }
        public string Categories { get { return Get("Categories", ""); } set { Set("Categories", value); } }
        public OlSensitivity Sensitivity { get { return Get("Sensitivity", OlSensitivity.olNormal); } set { Set("Sensitivity", value); } }
        public OlImportance Importance { get { return Get("Importance", OlImportance.olImportanceNormal); } set { Set("Importance", value); } }
        public string BillingInformation { get { return Get("BillingInformation", ""); } set { Set("BillingInformation", value); } }
        public string Mileage { get { return Get("Mileage", ""); } set { Set("Mileage", value); } }

        /// <summary>The item's size in bytes, estimated from its properties</summary>
        public int Size
        {
            get
            {
                int size = 512;
                foreach (object value in m_state.Values.Values)
                {
                    size += value is string ? ((string)value).Length * 2 : 8;
                }
                return size;
            }
        }

        /// <summary>Whether the item is stored (has been saved and not deleted)</summary>
        public bool Saved
        {
            get { return m_state.Folder != null && m_state.Folder.m_items.Contains(m_state.Owner); }
        }

        /// <summary>Stores the item in its folder: a new item gets its entry ID and creation time</summary>
        public virtual void Save()
        {
            DateTime now = DateTime.Now;
            if (m_state.EntryID.Length == 0)
            {
                m_state.EntryID = Ids.NewEntryID();
                m_state.CreationTime = now;
            }
            m_state.LastModificationTime = now;
            if (m_state.Folder != null && !m_state.Folder.m_items.Contains(m_state.Owner))
            {
                m_state.Folder.m_items.Add(m_state.Owner);
            }
        }

        /// <summary>Removes the item from its folder</summary>
        public virtual void Delete()
        {
            if (m_state.Folder != null)
            {
                m_state.Folder.m_items.Remove(m_state.Owner);
            }
        }

        public void Close(object SaveMode)
        {
        }

        /// <summary>Host side: sets the stored fields as a mailbox file gives them</summary>
        internal void SetStored(string entryID, DateTime creationTime, DateTime lastModificationTime)
        {
            m_state.EntryID = entryID;
            m_state.CreationTime = creationTime;
            m_state.LastModificationTime = lastModificationTime;
        }

        internal void ShareStateOf(OutlookItem item)
        {
            m_state = item.m_state;
        }
    }

    #endregion

    #region ContactItem

    public class ContactItem : OutlookItem
    {
        public override OlItemType ItemType { get { return OlItemType.olContactItem; } }
        internal override string DefaultMessageClass { get { return "IPM.Contact"; } }

        public string FirstName { get { return Get("FirstName", ""); } set { Set("FirstName", value); } }
        public string MiddleName { get { return Get("MiddleName", ""); } set { Set("MiddleName", value); } }
        public string LastName { get { return Get("LastName", ""); } set { Set("LastName", value); } }
        public string Suffix { get { return Get("Suffix", ""); } set { Set("Suffix", value); } }
        public string Title { get { return Get("Title", ""); } set { Set("Title", value); } }
        public string NickName { get { return Get("NickName", ""); } set { Set("NickName", value); } }
        public string CompanyName { get { return Get("CompanyName", ""); } set { Set("CompanyName", value); } }
        public string JobTitle { get { return Get("JobTitle", ""); } set { Set("JobTitle", value); } }
        public string Department { get { return Get("Department", ""); } set { Set("Department", value); } }
        public string OfficeLocation { get { return Get("OfficeLocation", ""); } set { Set("OfficeLocation", value); } }
        public string Profession { get { return Get("Profession", ""); } set { Set("Profession", value); } }
        public string ManagerName { get { return Get("ManagerName", ""); } set { Set("ManagerName", value); } }
        public string AssistantName { get { return Get("AssistantName", ""); } set { Set("AssistantName", value); } }
        public string Account { get { return Get("Account", ""); } set { Set("Account", value); } }
        public string CustomerID { get { return Get("CustomerID", ""); } set { Set("CustomerID", value); } }
        public string GovernmentIDNumber { get { return Get("GovernmentIDNumber", ""); } set { Set("GovernmentIDNumber", value); } }
        public string Spouse { get { return Get("Spouse", ""); } set { Set("Spouse", value); } }
        public string Children { get { return Get("Children", ""); } set { Set("Children", value); } }
        public string WebPage { get { return Get("WebPage", ""); } set { Set("WebPage", value); } }
        public string Email1Address { get { return Get("Email1Address", ""); } set { Set("Email1Address", value); } }
        public string Email2Address { get { return Get("Email2Address", ""); } set { Set("Email2Address", value); } }
        public string Email3Address { get { return Get("Email3Address", ""); } set { Set("Email3Address", value); } }
        public string IMAddress { get { return Get("IMAddress", ""); } set { Set("IMAddress", value); } }
        public DateTime Birthday { get { return Get("Birthday", NoDate); } set { Set("Birthday", value); } }
        public DateTime Anniversary { get { return Get("Anniversary", NoDate); } set { Set("Anniversary", value); } }

        public string BusinessTelephoneNumber { get { return Get("BusinessTelephoneNumber", ""); } set { Set("BusinessTelephoneNumber", value); } }
        public string Business2TelephoneNumber { get { return Get("Business2TelephoneNumber", ""); } set { Set("Business2TelephoneNumber", value); } }
        public string HomeTelephoneNumber { get { return Get("HomeTelephoneNumber", ""); } set { Set("HomeTelephoneNumber", value); } }
        public string Home2TelephoneNumber { get { return Get("Home2TelephoneNumber", ""); } set { Set("Home2TelephoneNumber", value); } }
        public string MobileTelephoneNumber { get { return Get("MobileTelephoneNumber", ""); } set { Set("MobileTelephoneNumber", value); } }
        public string BusinessFaxNumber { get { return Get("BusinessFaxNumber", ""); } set { Set("BusinessFaxNumber", value); } }
        public string HomeFaxNumber { get { return Get("HomeFaxNumber", ""); } set { Set("HomeFaxNumber", value); } }
        public string CompanyMainTelephoneNumber { get { return Get("CompanyMainTelephoneNumber", ""); } set { Set("CompanyMainTelephoneNumber", value); } }
        public string OtherTelephoneNumber { get { return Get("OtherTelephoneNumber", ""); } set { Set("OtherTelephoneNumber", value); } }
        public string PagerNumber { get { return Get("PagerNumber", ""); } set { Set("PagerNumber", value); } }
        public string RadioTelephoneNumber { get { return Get("RadioTelephoneNumber", ""); } set { Set("RadioTelephoneNumber", value); } }
        public string CarTelephoneNumber { get { return Get("CarTelephoneNumber", ""); } set { Set("CarTelephoneNumber", value); } }
        public string AssistantTelephoneNumber { get { return Get("AssistantTelephoneNumber", ""); } set { Set("AssistantTelephoneNumber", value); } }
        public string PrimaryTelephoneNumber { get { return Get("PrimaryTelephoneNumber", ""); } set { Set("PrimaryTelephoneNumber", value); } }

        public string BusinessAddressStreet { get { return Get("BusinessAddressStreet", ""); } set { Set("BusinessAddressStreet", value); } }
        public string BusinessAddressCity { get { return Get("BusinessAddressCity", ""); } set { Set("BusinessAddressCity", value); } }
        public string BusinessAddressState { get { return Get("BusinessAddressState", ""); } set { Set("BusinessAddressState", value); } }
        public string BusinessAddressPostalCode { get { return Get("BusinessAddressPostalCode", ""); } set { Set("BusinessAddressPostalCode", value); } }
        public string BusinessAddressCountry { get { return Get("BusinessAddressCountry", ""); } set { Set("BusinessAddressCountry", value); } }
        public string HomeAddressStreet { get { return Get("HomeAddressStreet", ""); } set { Set("HomeAddressStreet", value); } }
        public string HomeAddressCity { get { return Get("HomeAddressCity", ""); } set { Set("HomeAddressCity", value); } }
        public string HomeAddressState { get { return Get("HomeAddressState", ""); } set { Set("HomeAddressState", value); } }
        public string HomeAddressPostalCode { get { return Get("HomeAddressPostalCode", ""); } set { Set("HomeAddressPostalCode", value); } }
        public string HomeAddressCountry { get { return Get("HomeAddressCountry", ""); } set { Set("HomeAddressCountry", value); } }
        public string OtherAddressStreet { get { return Get("OtherAddressStreet", ""); } set { Set("OtherAddressStreet", value); } }
        public string OtherAddressCity { get { return Get("OtherAddressCity", ""); } set { Set("OtherAddressCity", value); } }
        public string OtherAddressState { get { return Get("OtherAddressState", ""); } set { Set("OtherAddressState", value); } }
        public string OtherAddressPostalCode { get { return Get("OtherAddressPostalCode", ""); } set { Set("OtherAddressPostalCode", value); } }
        public string OtherAddressCountry { get { return Get("OtherAddressCountry", ""); } set { Set("OtherAddressCountry", value); } }
        public OlMailingAddress SelectedMailingAddress { get { return Get("SelectedMailingAddress", OlMailingAddress.olNone); } set { Set("SelectedMailingAddress", value); } }

        public string BusinessAddress
        {
            get { return Address(BusinessAddressStreet, BusinessAddressPostalCode, BusinessAddressCity, BusinessAddressState, BusinessAddressCountry); }
        }

        public string HomeAddress
        {
            get { return Address(HomeAddressStreet, HomeAddressPostalCode, HomeAddressCity, HomeAddressState, HomeAddressCountry); }
        }

        public string OtherAddress
        {
            get { return Address(OtherAddressStreet, OtherAddressPostalCode, OtherAddressCity, OtherAddressState, OtherAddressCountry); }
        }

        /// <summary>"Last, First" as Outlook forms it</summary>
        public string LastNameAndFirstName
        {
            get
            {
                if (LastName.Length > 0 && FirstName.Length > 0)
                {
                    return LastName + ", " + FirstName;
                }
                return LastName + FirstName;
            }
        }

        public string FullName
        {
            get { return Join(" ", Title, FirstName, MiddleName, LastName, Suffix); }
        }

        /// <summary>Defaults to "Last, First", else the company name</summary>
        public string FileAs
        {
            get
            {
                string fileAs = Get("FileAs", "");
                if (fileAs.Length == 0)
                {
                    fileAs = LastNameAndFirstName.Length > 0 ? LastNameAndFirstName : CompanyName;
                }
                return fileAs;
            }
            set { Set("FileAs", value); }
        }

        private static string Address(string street, string zip, string city, string state, string country)
        {
            string line2 = Join(" ", zip, city, state);
            return Join("\r\n", street, line2, country);
        }

        private static string Join(string separator, params string[] parts)
        {
            List<string> used = new List<string>();
            foreach (string part in parts)
            {
                if (part != null && part.Length > 0)
                {
                    used.Add(part);
                }
            }
            return string.Join(separator, used.ToArray());
        }
    }

    #endregion

    #region AppointmentItem

    public class AppointmentItem : OutlookItem
    {
        public override OlItemType ItemType { get { return OlItemType.olAppointmentItem; } }
        internal override string DefaultMessageClass { get { return "IPM.Appointment"; } }

        private static DateTime DefaultStart
        {
            get
            {
                // the next full hour, as a new appointment in Outlook
                DateTime now = DateTime.Now;
                return now.Date.AddHours(now.Hour + 1);
            }
        }

        /// <summary>Moving the start keeps the duration</summary>
        public DateTime Start
        {
            get { return Get("Start", NoDate); }
            set
            {
                int duration = Duration;
                Set("Start", value);
                Set("End", value.AddMinutes(duration));
            }
        }

        public DateTime End
        {
            get { return Get("End", NoDate); }
            set { Set("End", value); }
        }

        /// <summary>Minutes from Start to End</summary>
        public int Duration
        {
            get
            {
                object start, end;
                if (!m_state.Values.TryGetValue("Start", out start) || !m_state.Values.TryGetValue("End", out end))
                {
                    return 30;
                }
                return (int)Math.Round(((DateTime)end - (DateTime)start).TotalMinutes);
            }
            set { Set("End", Start.AddMinutes(value)); }
        }

        public bool AllDayEvent { get { return Get("AllDayEvent", false); } set { Set("AllDayEvent", value); } }
        public string Location { get { return Get("Location", ""); } set { Set("Location", value); } }
        public bool ReminderSet { get { return Get("ReminderSet", false); } set { Set("ReminderSet", value); } }
        public int ReminderMinutesBeforeStart { get { return Get("ReminderMinutesBeforeStart", 15); } set { Set("ReminderMinutesBeforeStart", value); } }
        public OlBusyStatus BusyStatus { get { return Get("BusyStatus", OlBusyStatus.olBusy); } set { Set("BusyStatus", value); } }
        public bool IsOnlineMeeting { get { return Get("IsOnlineMeeting", false); } set { Set("IsOnlineMeeting", value); } }

        public bool IsRecurring
        {
            get { return m_state.Master != null || m_state.Pattern != null; }
        }

        public OlRecurrenceState RecurrenceState
        {
            get
            {
                if (m_state.Master != null)
                {
                    return m_state.Master.HasException(this) ? OlRecurrenceState.olApptException : OlRecurrenceState.olApptOccurrence;
                }
                return m_state.Pattern != null ? OlRecurrenceState.olApptMaster : OlRecurrenceState.olApptNotRecurring;
            }
        }

        /// <summary>The recurrence; a single appointment becomes a weekly series on its first call</summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (m_state.Master != null)
            {
                return m_state.Master.GetRecurrencePattern();
            }
            if (m_state.Pattern == null)
            {
                DateTime start = m_state.Values.ContainsKey("Start") ? Start : DefaultStart;
                m_state.Pattern = new RecurrencePattern(this, start);
            }
            return m_state.Pattern;
        }

        public void ClearRecurrencePattern()
        {
            m_state.Pattern = null;
        }

        /// <summary>An occurrence saved with changes becomes a changed exception of its series</summary>
        public override void Save()
        {
            if (m_state.Master != null)
            {
                m_state.Master.GetRecurrencePattern().AddException(this, false);
                return;
            }
            base.Save();
        }

        /// <summary>A deleted occurrence becomes a deleted exception of its series</summary>
        public override void Delete()
        {
            if (m_state.Master != null)
            {
                m_state.Master.GetRecurrencePattern().AddException(this, true);
                return;
            }
            base.Delete();
        }

        /// <summary>A copy of the appointment, stored in the same folder</summary>
        public object Copy()
        {
            AppointmentItem copy = new AppointmentItem();
            foreach (KeyValuePair<string, object> pair in m_state.Values)
            {
                copy.m_state.Values[pair.Key] = pair.Value;
            }
            copy.m_state.Folder = m_state.Master != null ? m_state.Master.m_state.Folder : m_state.Folder;
            if (m_state.Pattern != null)
            {
                copy.m_state.Pattern = m_state.Pattern.CloneFor(copy);
            }
            copy.Save();
            return copy;
        }

        internal bool HasException(AppointmentItem occurrence)
        {
            RecurrencePattern pattern = m_state.Pattern;
            return pattern != null && pattern.FindException(occurrence.m_state.OriginalDate) != null
                && !pattern.FindException(occurrence.m_state.OriginalDate).Deleted;
        }

        /// <summary>An occurrence of this series that starts at the given time</summary>
        internal AppointmentItem CreateOccurrence(DateTime start)
        {
            AppointmentItem occurrence = new AppointmentItem();
            foreach (KeyValuePair<string, object> pair in m_state.Values)
            {
                occurrence.m_state.Values[pair.Key] = pair.Value;
            }
            int duration = Duration;
            occurrence.m_state.Values["Start"] = start;
            occurrence.m_state.Values["End"] = start.AddMinutes(duration);
            occurrence.m_state.Master = this;
            occurrence.m_state.OriginalDate = start;
            occurrence.m_state.Folder = m_state.Folder;
            occurrence.m_state.EntryID = m_state.EntryID;
            occurrence.m_state.CreationTime = m_state.CreationTime;
            occurrence.m_state.LastModificationTime = m_state.LastModificationTime;
            return occurrence;
        }

        internal void Touch()
        {
            m_state.LastModificationTime = DateTime.Now;
        }
    }

    #endregion

    #region TaskItem

    public class TaskItem : OutlookItem
    {
        public override OlItemType ItemType { get { return OlItemType.olTaskItem; } }
        internal override string DefaultMessageClass { get { return "IPM.Task"; } }

        /// <summary>Setting it true marks the task done (status, 100 %, completion date)</summary>
        public bool Complete
        {
            get { return Get("Complete", false); }
            set
            {
                Set("Complete", value);
                if (value)
                {
                    Set("Status", OlTaskStatus.olTaskComplete);
                    Set("PercentComplete", 100);
                    if (DateCompleted.Year >= 4500)
                    {
                        Set("DateCompleted", DateTime.Today);
                    }
                }
                else if (Status == OlTaskStatus.olTaskComplete)
                {
                    Set("Status", OlTaskStatus.olTaskNotStarted);
                    Set("PercentComplete", 0);
                    Set("DateCompleted", NoDate);
                }
            }
        }

        public DateTime StartDate { get { return Get("StartDate", NoDate); } set { Set("StartDate", value); } }
        public DateTime DueDate { get { return Get("DueDate", NoDate); } set { Set("DueDate", value); } }
        public DateTime DateCompleted { get { return Get("DateCompleted", NoDate); } set { Set("DateCompleted", value); } }
        public DateTime ReminderTime { get { return Get("ReminderTime", NoDate); } set { Set("ReminderTime", value); } }
        public bool ReminderSet { get { return Get("ReminderSet", false); } set { Set("ReminderSet", value); } }
        public int ActualWork { get { return Get("ActualWork", 0); } set { Set("ActualWork", value); } }
        public int TotalWork { get { return Get("TotalWork", 0); } set { Set("TotalWork", value); } }
        public string Role { get { return Get("Role", ""); } set { Set("Role", value); } }
        public string Owner { get { return Get("Owner", ""); } set { Set("Owner", value); } }

        public int PercentComplete
        {
            get { return Get("PercentComplete", 0); }
            set
            {
                Set("PercentComplete", value);
                if (value >= 100 && !Complete)
                {
                    Complete = true;
                }
            }
        }

        public OlTaskStatus Status
        {
            get { return Get("Status", OlTaskStatus.olTaskNotStarted); }
            set
            {
                Set("Status", value);
                if (value == OlTaskStatus.olTaskComplete && !Complete)
                {
                    Complete = true;
                }
                else if (value != OlTaskStatus.olTaskComplete && Complete)
                {
                    Set("Complete", false);
                    Set("DateCompleted", NoDate);
                }
            }
        }

        public bool IsRecurring { get { return m_state.Pattern != null; } }

        /// <summary>The recurrence; a single task becomes a weekly one on its first call</summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (m_state.Pattern == null)
            {
                DateTime start = StartDate.Year < 4500 ? StartDate : (DueDate.Year < 4500 ? DueDate : DateTime.Today);
                m_state.Pattern = new RecurrencePattern(this, start);
            }
            return m_state.Pattern;
        }

        public void ClearRecurrencePattern()
        {
            m_state.Pattern = null;
        }

        /// <summary>Moves a recurring task on to its next occurrence; false when it has none</summary>
        public bool SkipRecurrence()
        {
            RecurrencePattern pattern = m_state.Pattern;
            if (pattern == null)
            {
                return false;
            }
            DateTime from = DueDate.Year < 4500 ? DueDate : (StartDate.Year < 4500 ? StartDate : pattern.PatternStartDate);
            DateTime next;
            if (!pattern.NextOccurrence(from.Date.AddDays(1), out next))
            {
                return false;
            }
            TimeSpan shift = next - from.Date;
            if (DueDate.Year < 4500)
            {
                DueDate = DueDate.Add(shift);
            }
            if (StartDate.Year < 4500)
            {
                StartDate = StartDate.Add(shift);
            }
            return true;
        }
    }

    #endregion

    #region Recurrence

    public class RecurrencePattern
    {
        private readonly OutlookItem m_parent;
        internal readonly List<Exception> m_exceptions = new List<Exception>();
        private DateTime m_patternEndDate = OutlookItem.NoDate;

        internal RecurrencePattern(OutlookItem parent, DateTime start)
        {
            m_parent = parent;
            RecurrenceType = OlRecurrenceType.olRecursWeekly;
            Interval = 1;
            DayOfWeekMask = (OlDaysOfWeek)(1 << (int)start.DayOfWeek);
            PatternStartDate = start.Date;
        }

        public object Parent { get { return m_parent; } }
        public OlRecurrenceType RecurrenceType { get; set; }
        public int Interval { get; set; }
        public OlDaysOfWeek DayOfWeekMask { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthOfYear { get; set; }
        public int Instance { get; set; }
        public bool Regenerate { get; set; }
        public DateTime PatternStartDate { get; set; }

        /// <summary>Setting an end date ends "no end date"</summary>
        public DateTime PatternEndDate
        {
            get { return m_patternEndDate; }
            set { m_patternEndDate = value; }
        }

        public bool NoEndDate
        {
            get { return m_patternEndDate.Year >= 4500; }
            set
            {
                if (value)
                {
                    m_patternEndDate = OutlookItem.NoDate;
                }
            }
        }

        public Exceptions Exceptions { get { return new Exceptions(this); } }

        /// <summary>The occurrence on that day (the time is ignored); throws when there is none</summary>
        public AppointmentItem GetOccurrence(DateTime StartDate)
        {
            AppointmentItem master = m_parent as AppointmentItem;
            if (master != null)
            {
                Exception exception = FindException(StartDate);
                if (exception != null)
                {
                    if (!exception.Deleted)
                    {
                        return exception.AppointmentItem;
                    }
                }
                else if (OccursOn(StartDate.Date))
                {
                    return master.CreateOccurrence(StartDate.Date + master.Start.TimeOfDay);
                }
            }
            throw new COMException("You changed one of the recurrences of this item, and this instance no longer exists. Close any open items and try again.", unchecked((int)0x80040107));
        }

        internal Exception FindException(DateTime originalDate)
        {
            foreach (Exception exception in m_exceptions)
            {
                if (exception.OriginalDate.Date == originalDate.Date)
                {
                    return exception;
                }
            }
            return null;
        }

        /// <summary>Records a changed or deleted occurrence, in order of original date</summary>
        internal void AddException(AppointmentItem occurrence, bool deleted)
        {
            Exception old = FindException(occurrence.m_state.OriginalDate);
            if (old != null)
            {
                m_exceptions.Remove(old);
            }
            Exception exception = new Exception(occurrence.m_state.OriginalDate, deleted, deleted ? null : occurrence);
            InsertException(exception);
            ((AppointmentItem)m_parent).Touch();
        }

        internal void InsertException(Exception exception)
        {
            int pos = 0;
            while (pos < m_exceptions.Count && m_exceptions[pos].OriginalDate <= exception.OriginalDate)
            {
                pos++;
            }
            m_exceptions.Insert(pos, exception);
        }

        internal RecurrencePattern CloneFor(OutlookItem parent)
        {
            RecurrencePattern copy = (RecurrencePattern)MemberwiseClone();
            copy.GetType().GetField("m_parent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(copy, parent);
            copy.GetType().GetField("m_exceptions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(copy, new List<Exception>());
            return copy;
        }

        /// <summary>Whether the series has an occurrence on that day (before exceptions)</summary>
        public bool OccursOn(DateTime day)
        {
            day = day.Date;
            if (day < PatternStartDate.Date || (!NoEndDate && day > PatternEndDate.Date))
            {
                return false;
            }
            DateTime first = PatternStartDate.Date;
            int interval = Interval < 1 ? 1 : Interval;
            int months = (day.Year - first.Year) * 12 + day.Month - first.Month;
            int dayBit = 1 << (int)day.DayOfWeek;
            switch (RecurrenceType)
            {
                case OlRecurrenceType.olRecursDaily:
                    return (day - first).Days % interval == 0;
                case OlRecurrenceType.olRecursWeekly:
                    {
                        DateTime firstWeek = first.AddDays(-(int)first.DayOfWeek);
                        int weeks = (day - firstWeek).Days / 7;
                        return ((int)DayOfWeekMask & dayBit) != 0 && weeks % interval == 0;
                    }
                case OlRecurrenceType.olRecursMonthly:
                    return months % interval == 0
                        && day.Day == Math.Min(DayOfMonth, DateTime.DaysInMonth(day.Year, day.Month));
                case OlRecurrenceType.olRecursMonthNth:
                    return months % interval == 0 && IsNthWeekday(day);
                case OlRecurrenceType.olRecursYearly:
                    return months % YearInterval() == 0 && day.Month == MonthOfYear
                        && day.Day == Math.Min(DayOfMonth, DateTime.DaysInMonth(day.Year, day.Month));
                case OlRecurrenceType.olRecursYearNth:
                    return months % YearInterval() == 0 && day.Month == MonthOfYear && IsNthWeekday(day);
            }
            return false;
        }

        /// <summary>The first day on or after from with an occurrence</summary>
        internal bool NextOccurrence(DateTime from, out DateTime next)
        {
            for (DateTime day = from.Date; day.Year < 4500 && day <= from.Date.AddYears(30); day = day.AddDays(1))
            {
                if (OccursOn(day))
                {
                    next = day;
                    return true;
                }
            }
            next = DateTime.MinValue;
            return false;
        }

        /// <summary>Yearly intervals count months in Outlook (12 = every year)</summary>
        private int YearInterval()
        {
            if (Interval >= 12 && Interval % 12 == 0)
            {
                return Interval;
            }
            return 12 * (Interval < 1 ? 1 : Interval);
        }

        /// <summary>Day matches Instance (1-4, 5 = last) of the days in DayOfWeekMask in its month</summary>
        private bool IsNthWeekday(DateTime day)
        {
            int mask = (int)DayOfWeekMask;
            if ((mask & (1 << (int)day.DayOfWeek)) == 0)
            {
                return false;
            }
            List<int> days = new List<int>();
            for (int d = 1; d <= DateTime.DaysInMonth(day.Year, day.Month); d++)
            {
                if ((mask & (1 << (int)new DateTime(day.Year, day.Month, d).DayOfWeek)) != 0)
                {
                    days.Add(d);
                }
            }
            int index = Instance >= 5 ? days.Count - 1 : Instance - 1;
            return index >= 0 && index < days.Count && days[index] == day.Day;
        }
    }

    /// <summary>The exceptions of a recurring series, 1-based, in order of original date</summary>
    public class Exceptions : IEnumerable
    {
        private readonly RecurrencePattern m_pattern;

        internal Exceptions(RecurrencePattern pattern)
        {
            m_pattern = pattern;
        }

        public int Count { get { return m_pattern.m_exceptions.Count; } }

        public Exception this[object Index]
        {
            get
            {
                int i = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
                if (i < 1 || i > m_pattern.m_exceptions.Count)
                {
                    throw new COMException("Array index out of bounds.", unchecked((int)0x8002000B));
                }
                return m_pattern.m_exceptions[i - 1];
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Exception>(m_pattern.m_exceptions).GetEnumerator();
        }
    }

    /// <summary>A changed or deleted occurrence of a recurring appointment</summary>
    public class Exception
    {
        private readonly AppointmentItem m_item;

        internal Exception(DateTime originalDate, bool deleted, AppointmentItem item)
        {
            OriginalDate = originalDate;
            Deleted = deleted;
            m_item = item;
        }

        public bool Deleted { get; private set; }
        public DateTime OriginalDate { get; private set; }

        /// <summary>The changed occurrence; throws for a deleted one</summary>
        public AppointmentItem AppointmentItem
        {
            get
            {
                if (Deleted)
                {
                    throw new COMException("You changed one of the recurrences of this item, and this instance no longer exists.", unchecked((int)0x80040107));
                }
                return m_item;
            }
        }
    }

    #endregion

    #region Explorers, Inspectors

    public interface _Explorer
    {
        void Activate();
        void Close();
        CommandBars CommandBars { get; }
        MAPIFolder CurrentFolder { get; set; }
    }

    /// <summary>The open explorer windows</summary>
    public class Explorers : ExplorersEvents_Event, IEnumerable
    {
        private readonly Application m_application;
        internal readonly List<Explorer> m_list = new List<Explorer>();

        internal Explorers(Application application)
        {
            m_application = application;
        }

        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        public Application Application { get { return m_application; } }
        public int Count { get { return m_list.Count; } }

        public Explorer this[object Index]
        {
            get { return m_list[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1]; }
        }

        /// <summary>Opens an explorer on a folder and raises NewExplorer</summary>
        public Explorer Add(object Folder, OlFolderDisplayMode DisplayMode = OlFolderDisplayMode.olFolderDisplayNormal)
        {
            Explorer explorer = new Explorer(this, Folder as MAPIFolder);
            m_list.Add(explorer);
            ExplorersEvents_NewExplorerEventHandler handler = NewExplorer;
            if (handler != null)
            {
                handler(explorer);
            }
            return explorer;
        }

        internal Explorer Active
        {
            get
            {
                Explorer active = null;
                foreach (Explorer explorer in m_list)
                {
                    if (active == null || explorer.m_activation > active.m_activation)
                    {
                        active = explorer;
                    }
                }
                return active;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Explorer>(m_list).GetEnumerator();
        }
    }

    /// <summary>An explorer window: its command bars and current folder</summary>
    public class Explorer : _Explorer, ExplorerEvents_10_Event
    {
        private static int s_activations;
        private readonly Explorers m_explorers;
        private readonly CommandBars m_commandBars = new CommandBars();
        internal int m_activation;
        private ExplorerEvents_10_CloseEventHandler m_close;

        internal Explorer(Explorers explorers, MAPIFolder folder)
        {
            m_explorers = explorers;
            CurrentFolder = folder;
            m_activation = ++s_activations;
        }

        public Application Application { get { return m_explorers.Application; } }
        public CommandBars CommandBars { get { return m_commandBars; } }
        public MAPIFolder CurrentFolder { get; set; }
        public string Caption { get { return CurrentFolder != null ? CurrentFolder.Name + " - Outlook" : "Outlook"; } }

        public void Activate()
        {
            m_activation = ++s_activations;
        }

        /// <summary>Closes the window: raises the Close event, then leaves Explorers</summary>
        public void Close()
        {
            if (!m_explorers.m_list.Contains(this))
            {
                return;
            }
            ExplorerEvents_10_CloseEventHandler handler = m_close;
            m_explorers.m_list.Remove(this);
            if (handler != null)
            {
                handler();
            }
        }

        event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close
        {
            add { m_close += value; }
            remove { m_close -= value; }
        }
    }

    /// <summary>The open inspector (item) windows</summary>
    public class Inspectors : InspectorsEvents_Event, IEnumerable
    {
        private readonly Application m_application;
        internal readonly List<Inspector> m_list = new List<Inspector>();

        internal Inspectors(Application application)
        {
            m_application = application;
        }

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        public Application Application { get { return m_application; } }
        public int Count { get { return m_list.Count; } }

        public Inspector this[object Index]
        {
            get { return m_list[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1]; }
        }

        /// <summary>Opens an inspector on an item and raises NewInspector</summary>
        public Inspector Add(object Item)
        {
            Inspector inspector = new Inspector(this, Item);
            m_list.Add(inspector);
            InspectorsEvents_NewInspectorEventHandler handler = NewInspector;
            if (handler != null)
            {
                handler(inspector);
            }
            return inspector;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Inspector>(m_list).GetEnumerator();
        }
    }

    /// <summary>An inspector window showing one item</summary>
    public class Inspector : InspectorEvents_10_Event
    {
        private readonly Inspectors m_inspectors;
        private readonly object m_item;
        private InspectorEvents_10_CloseEventHandler m_close;

        internal Inspector(Inspectors inspectors, object item)
        {
            m_inspectors = inspectors;
            m_item = item;
        }

        public object CurrentItem { get { return m_item; } }

        public void Activate()
        {
        }

        /// <summary>Closes the window: raises the Close event, then leaves Inspectors</summary>
        public void Close(object SaveMode = null)
        {
            if (!m_inspectors.m_list.Contains(this))
            {
                return;
            }
            InspectorEvents_10_CloseEventHandler handler = m_close;
            m_inspectors.m_list.Remove(this);
            if (handler != null)
            {
                handler();
            }
        }

        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close
        {
            add { m_close += value; }
            remove { m_close -= value; }
        }
    }

    #endregion
}
