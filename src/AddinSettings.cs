/*
 * The add-in settings: account, server, proxy, folders, sync schedule and the state of the last
 * sync. There is one instance; the forms keep references to it, so it is edited, saved and
 * reloaded in place. It is stored with XmlSerializer in one file in the user folder. Loading never
 * throws and never saves; saving raises ConfigurationSaved and hands the proxy to HttpManager.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using log4net;
using Outlook = Microsoft.Office.Interop.Outlook;
using IXREFEN.ALRAVIA.DomainModel;
using IXREFEN.ALRAVIA.Shared;

namespace IXREFEN.ALRAVIA
{
    /// <summary>
    /// Settings of the add-in, persisted in HHCSettings.xml in the user folder.
    /// </summary>
    public class AddinSettings
    {
        #region Fields

        private const string SETTINGS_FILE_NAME = "HHCSettings.xml";

        private bool m_syncSettingsOK = false;
        private bool m_syncON = true;
        private string m_hhcServer = Constants.HHCServerURL;
        private string m_hhcUserName = "";
        private Password m_hhcPassword = new Password("");
        private ProxySettings m_proxy = new ProxySettings();
        private Config m_configData = new Config();
        private DateTime m_lastTimeSync = DateTime.MinValue;
        private DateTime m_lastTimeConfigSync = DateTime.MinValue;
        private string m_syncStatus = "";
        private string m_syncStatusDescription = "";
        private AccountTypeName m_accTypeName = AccountTypeName.BBPro;
        private string m_storeID = "";
        private int m_contactsSent = 0;
        private int m_calendarSent = 0;
        private int m_tasksSent = 0;
        private int m_contactsReceived = 0;
        private int m_calendarReceived = 0;
        private int m_tasksReceived = 0;
        private string m_newDataCategory = "";
        private bool m_deleteFromOutlook = false;
        private bool m_sendPrivateData = false;
        private bool m_createExtensiveLogFiles = false;
        private string m_logFilesLocation = Connect.HHCUserAppDataPath + "Log";
        private bool m_syncAllData = true;
        private string[] m_contactsSyncFolders = new string[0];
        private string[] m_calendarSyncFolders = new string[0];
        private string[] m_tasksSyncFolders = new string[0];
        private int m_calendarStart = (int)SyncStartBefore.OneWeek;
        private int m_calendarEnd = (int)SyncEndAfter.ThreeMonths;
        private int m_tasksStart = (int)SyncStartBefore.None;
        private int m_tasksDue = (int)SyncEndAfter.None;
        private bool m_syncActiveTasksOnly = true;
        private int m_fileAsFormat = (int)Shared.FileAsFormat.LastFirst;
        private string m_extSeparator = "x";

        private SortedList m_syncSchedulesList;

        private static readonly ILog log = Connect.logAddin;

        #endregion

        /// <summary>
        /// Raised after the settings have been written
        /// </summary>
        public event DelegateConfigurationSaved ConfigurationSaved;

        #region Constructor

        /// <summary>
        /// Settings with their defaults; touches neither Outlook nor the add-in instance.
        /// </summary>
        public AddinSettings()
        {
            // sync intervals in minutes offered for each part of the week
            m_syncSchedulesList = new SortedList();
            m_syncSchedulesList.Add(0, "Never");
            m_syncSchedulesList.Add(60, "Every hour");
            m_syncSchedulesList.Add(360, "Every 6 hours");
            m_syncSchedulesList.Add(720, "Every 12 hours");
        }

        #endregion

        #region Load / Save

        /// <summary>
        /// Reads the settings file into this object; without a file every member gets its default.
        /// A file that cannot be read is logged and leaves the members as they are.
        /// </summary>
        public void LoadAppSettings()
        {
            try
            {
                AddinSettings loaded;
                if (File.Exists(SettingsFileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AddinSettings));
                    using (FileStream fs = new FileStream(SettingsFileName, FileMode.Open, FileAccess.Read))
                    {
                        loaded = (AddinSettings)serializer.Deserialize(fs);
                    }
                }
                else
                {
                    log.Debug("No settings file - defaults are used: " + SettingsFileName);
                    loaded = new AddinSettings();
                }
                copyFrom(loaded);
            }
            catch (Exception ex)
            {
                log.Error("Loading the settings failed: " + ex.Message);
            }

            HttpManager.ProxySetting = this.Proxy;
        }

        /// <summary>
        /// Writes the settings file (creating the user folder) and raises ConfigurationSaved.
        /// A failure is logged.
        /// </summary>
        public void SaveAppSettings()
        {
            try
            {
                string userDir = Connect.HHCUserAppDataPath;
                if (userDir != null && userDir.Length > 0 && !Directory.Exists(userDir))
                {
                    Directory.CreateDirectory(userDir);
                }

                XmlSerializer serializer = new XmlSerializer(typeof(AddinSettings));
                using (FileStream fs = new FileStream(SettingsFileName, FileMode.Create, FileAccess.Write))
                {
                    serializer.Serialize(fs, this);
                }
                HttpManager.ProxySetting = this.Proxy;
            }
            catch (Exception ex)
            {
                log.Error("Saving the settings failed: " + ex.Message);
                return;
            }

            if (ConfigurationSaved != null)
            {
                ConfigurationSaved(this, new ConfigurationSavedArgs(ConfigurationSavedBy.UI, false));
            }
        }

        /// <summary>
        /// Every folder list that is still empty gets Outlook's default folder of its kind;
        /// an empty StoreID gets the store of the first of them.
        /// </summary>
        public void SetDefaultFoldersName()
        {
            try
            {
                Outlook.NameSpace nameSpace = Connect.HHCAddin.OutlookNameSpace;

                if (m_contactsSyncFolders.Length == 0)
                {
                    m_contactsSyncFolders = new string[] { getDefaultFolderPath(nameSpace, Outlook.OlDefaultFolders.olFolderContacts) };
                }
                if (m_calendarSyncFolders.Length == 0)
                {
                    m_calendarSyncFolders = new string[] { getDefaultFolderPath(nameSpace, Outlook.OlDefaultFolders.olFolderCalendar) };
                }
                if (m_tasksSyncFolders.Length == 0)
                {
                    m_tasksSyncFolders = new string[] { getDefaultFolderPath(nameSpace, Outlook.OlDefaultFolders.olFolderTasks) };
                }
            }
            catch (Exception ex)
            {
                log.Warn("SetDefaultFoldersName: " + ex.Message);
            }
        }

        private string getDefaultFolderPath(Outlook.NameSpace nameSpace, Outlook.OlDefaultFolders defaultFolder)
        {
            HHCMAPIFolder folder = new HHCMAPIFolder();
            try
            {
                folder.MAPIFolder = nameSpace.GetDefaultFolder(defaultFolder);
                if (m_storeID.Equals(""))
                {
                    m_storeID = folder.StoreID;
                }
                return folder.FullFolderPath;
            }
            finally
            {
                folder.Dispose();
            }
        }

        /// <summary>
        /// Copies every persisted member of the given settings into this object.
        /// </summary>
        private void copyFrom(AddinSettings other)
        {
            this.SyncSettingsOK = other.SyncSettingsOK;
            this.SyncON = other.SyncON;
            this.HHCServer = other.HHCServer;
            this.HHCUserName = other.HHCUserName;
            this.HHCPassword = other.HHCPassword;
            this.Proxy = other.Proxy;
            this.ConfigData = other.ConfigData;
            this.LastTimeSync = other.LastTimeSync;
            this.LastTimeConfigSync = other.LastTimeConfigSync;
            this.SyncStatus = other.SyncStatus;
            this.SyncStatusDescription = other.SyncStatusDescription;
            this.AccTypeName = other.AccTypeName;
            this.StoreID = other.StoreID;
            this.ContactsSent = other.ContactsSent;
            this.CalendarSent = other.CalendarSent;
            this.TasksSent = other.TasksSent;
            this.ContactsReceived = other.ContactsReceived;
            this.CalendarReceived = other.CalendarReceived;
            this.TasksReceived = other.TasksReceived;
            this.NewDataCategory = other.NewDataCategory;
            this.DeleteFromOutlook = other.DeleteFromOutlook;
            this.SendPrivateData = other.SendPrivateData;
            this.CreateExtensiveLogFiles = other.CreateExtensiveLogFiles;
            this.LogFilesLocation = other.LogFilesLocation;
            this.SyncAllData = other.SyncAllData;
            this.ContactsSyncFolders = other.ContactsSyncFolders;
            this.CalendarSyncFolders = other.CalendarSyncFolders;
            this.TasksSyncFolders = other.TasksSyncFolders;
            this.CalendarStart = other.CalendarStart;
            this.CalendarEnd = other.CalendarEnd;
            this.TasksStart = other.TasksStart;
            this.TasksDue = other.TasksDue;
            this.SyncActiveTasksOnly = other.SyncActiveTasksOnly;
            this.FileAsFormat = other.FileAsFormat;
            this.ExtSeparator = other.ExtSeparator;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Full path of the settings file
        /// </summary>
        [XmlIgnore]
        public string SettingsFileName
        {
            get { return Connect.HHCUserAppDataPath + SETTINGS_FILE_NAME; }
        }

        /// <summary>
        /// True, once account and folders have been set up
        /// </summary>
        public bool SyncSettingsOK
        {
            get { return m_syncSettingsOK; }
            set { m_syncSettingsOK = value; }
        }

        /// <summary>
        /// Automatic synchronization on/off
        /// </summary>
        public bool SyncON
        {
            get { return m_syncON; }
            set { m_syncON = value; }
        }

        /// <summary>
        /// Base URL of the sync server, always ending in '/'
        /// </summary>
        public string HHCServer
        {
            get { return m_hhcServer; }
            set
            {
                m_hhcServer = (value == null) ? "" : value.Trim();
                if (m_hhcServer.Length > 0 && !m_hhcServer.EndsWith("/"))
                {
                    m_hhcServer += "/";
                }
            }
        }

        public string HHCUserName
        {
            get { return m_hhcUserName; }
            set { m_hhcUserName = value; }
        }

        public Password HHCPassword
        {
            get { return m_hhcPassword; }
            set { m_hhcPassword = value; }
        }

        /// <summary>
        /// Proxy settings, never null
        /// </summary>
        public ProxySettings Proxy
        {
            get { return m_proxy; }
            set { m_proxy = (value == null) ? new ProxySettings() : value; }
        }

        /// <summary>
        /// Field map and sync schedule, never null
        /// </summary>
        public Config ConfigData
        {
            get { return m_configData; }
            set { m_configData = (value == null) ? new Config() : value; }
        }

        public DateTime LastTimeSync
        {
            get { return m_lastTimeSync; }
            set { m_lastTimeSync = value; }
        }

        public DateTime LastTimeConfigSync
        {
            get { return m_lastTimeConfigSync; }
            set { m_lastTimeConfigSync = value; }
        }

        public string SyncStatus
        {
            get { return m_syncStatus; }
            set { m_syncStatus = value; }
        }

        public string SyncStatusDescription
        {
            get { return m_syncStatusDescription; }
            set { m_syncStatusDescription = value; }
        }

        public AccountTypeName AccTypeName
        {
            get { return m_accTypeName; }
            set { m_accTypeName = value; }
        }

        /// <summary>
        /// Store of the synchronized folders
        /// </summary>
        public string StoreID
        {
            get { return m_storeID; }
            set { m_storeID = value; }
        }

        public int ContactsSent
        {
            get { return m_contactsSent; }
            set { m_contactsSent = value; }
        }

        public int CalendarSent
        {
            get { return m_calendarSent; }
            set { m_calendarSent = value; }
        }

        public int TasksSent
        {
            get { return m_tasksSent; }
            set { m_tasksSent = value; }
        }

        public int ContactsReceived
        {
            get { return m_contactsReceived; }
            set { m_contactsReceived = value; }
        }

        public int CalendarReceived
        {
            get { return m_calendarReceived; }
            set { m_calendarReceived = value; }
        }

        public int TasksReceived
        {
            get { return m_tasksReceived; }
            set { m_tasksReceived = value; }
        }

        /// <summary>
        /// Category given to items created from the handheld; empty for none
        /// </summary>
        public string NewDataCategory
        {
            get { return m_newDataCategory; }
            set { m_newDataCategory = value; }
        }

        public bool DeleteFromOutlook
        {
            get { return m_deleteFromOutlook; }
            set { m_deleteFromOutlook = value; }
        }

        public bool SendPrivateData
        {
            get { return m_sendPrivateData; }
            set { m_sendPrivateData = value; }
        }

        public bool CreateExtensiveLogFiles
        {
            get { return m_createExtensiveLogFiles; }
            set { m_createExtensiveLogFiles = value; }
        }

        public string LogFilesLocation
        {
            get { return m_logFilesLocation; }
            set { m_logFilesLocation = value; }
        }

        /// <summary>
        /// Sync intervals offered: minutes to text
        /// </summary>
        [XmlIgnore]
        public SortedList SyncSchedulesList
        {
            get { return m_syncSchedulesList; }
        }

        /// <summary>
        /// True: all contacts; false: only the contacts of the sync category
        /// </summary>
        public bool SyncAllData
        {
            get { return m_syncAllData; }
            set { m_syncAllData = value; }
        }

        /// <summary>
        /// Contacts folders as paths 'Store\Folder\Sub', never null
        /// </summary>
        public string[] ContactsSyncFolders
        {
            get { return m_contactsSyncFolders; }
            set { m_contactsSyncFolders = (value == null) ? new string[0] : value; }
        }

        public string[] CalendarSyncFolders
        {
            get { return m_calendarSyncFolders; }
            set { m_calendarSyncFolders = (value == null) ? new string[0] : value; }
        }

        public string[] TasksSyncFolders
        {
            get { return m_tasksSyncFolders; }
            set { m_tasksSyncFolders = (value == null) ? new string[0] : value; }
        }

        /// <summary>
        /// SyncStartBefore value for the calendar
        /// </summary>
        public int CalendarStart
        {
            get { return m_calendarStart; }
            set { m_calendarStart = value; }
        }

        /// <summary>
        /// SyncEndAfter value for the calendar
        /// </summary>
        public int CalendarEnd
        {
            get { return m_calendarEnd; }
            set { m_calendarEnd = value; }
        }

        /// <summary>
        /// SyncStartBefore value for the tasks
        /// </summary>
        public int TasksStart
        {
            get { return m_tasksStart; }
            set { m_tasksStart = value; }
        }

        /// <summary>
        /// SyncEndAfter value for the tasks
        /// </summary>
        public int TasksDue
        {
            get { return m_tasksDue; }
            set { m_tasksDue = value; }
        }

        public bool SyncActiveTasksOnly
        {
            get { return m_syncActiveTasksOnly; }
            set { m_syncActiveTasksOnly = value; }
        }

        /// <summary>
        /// FileAsFormat value used for contacts created from the handheld
        /// </summary>
        public int FileAsFormat
        {
            get { return m_fileAsFormat; }
            set { m_fileAsFormat = value; }
        }

        /// <summary>
        /// Separator between a phone number and its extension
        /// </summary>
        public string ExtSeparator
        {
            get { return m_extSeparator; }
            set { m_extSeparator = value; }
        }

        #endregion
    }
}
