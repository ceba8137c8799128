using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using log4net;
using log4net.Config;
using d = System.Diagnostics;
using System.Reflection;
using IXREFEN.ALRAVIA.Controllers;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.DomainModel;
using System.Runtime.InteropServices.ComTypes;


namespace IXREFEN.ALRAVIA
{
    // Take the opportunity to simplify the behavior of the Singleton pattern in the .Net environment
    // with the unique characteristics of C#
    public class Addin
    {
        #region OS Version Info Helpers

        [StructLayout(LayoutKind.Sequential)]
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        const int VER_NT_WORKSTATION = 1;
        const int VER_NT_DOMAIN_CONTROLLER = 2;
        const int VER_NT_SERVER = 3;

        const int VER_SUITE_SMALLBUSINESS = 1;
        const int VER_SUITE_ENTERPRISE = 2;
        const int VER_SUITE_TERMINAL = 16;
        const int VER_SUITE_DATACENTER = 128;
        const int VER_SUITE_SINGLEUSERTS = 256;
        const int VER_SUITE_PERSONAL = 512;
        const int VER_SUITE_BLADE = 1024;

        [DllImport("kernel32.dll")]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        #endregion OS Version Info Helpers


        // Outlook application (proxy)
        private Outlook.Application m_olApp;

        /// <summary>
        /// OL Explorers Collection 
        /// </summary>
        private Outlook.Explorers m_olExplorers;

        /// <summary>
        /// OL Inspectors Collection
        /// </summary>
        private Outlook.Inspectors m_olInspectors;

        private Outlook.NameSpace m_olNameSpace;

        // variables
        private AddinSettings m_addinSettings = null;
        private SyncTimer m_SyncTimer = null;

		/// <summary>
		/// Tray icon form for context menu
		/// </summary>
		private IXREFEN.ALRAVIA.WinUI.Forms.HHOTrayForm trayIconForm;

        // true, if HHC addin is active
        private bool isPluginActive = false;

        // for better perfromance of isDebugEnabled for caller scope
        private bool isLogDebug = false;
        private bool isLogWarn = false;

        // refresh timer 
        System.Threading.Timer animateTimer;

        // for language support inside dll
        ResourceManager rm = null;

        private DateTime				 m_NextSyncSchedule;

        // HHC version - get from about dialog
        private string m_HHCVersion;

        // Flag to indicate uninit method is running
        private bool isHHCUninitRun = false;

		public event IXREFEN.ALRAVIA.OnSyncEndedEventHandler OnSyncEndedEvent;

		// Event PendingConfigurationSaved from ConfigurationForm
		public event IXREFEN.ALRAVIA.WinUI.Forms.SettingsForm.DelegateConfigurationUpdated ConfigurationUpdated;

        public ArrayList eventSink = new ArrayList();

        private ArrayList m_refreshLastTimeModifiedList = null;

        private System.Collections.SortedList	m_sortedFieldsMap = null;

        public bool				SettingsFormOpen		= false;
        public bool				StatusFormOpen			= false;
        private	bool			m_isReviewInProcess		= false;		// allow one open review at a time

        private bool m_isSyncInProcess = false;

        private bool m_isDataDirty = false;


        private int oldHHCMode = -1;

        private static Addin hhcSingleInstance = null;
        private static readonly object padlock = new object();

        private static readonly ILog log = Connect.logAddin;



        //  private constructor
        private Addin()
        {
            try
            {
                log.Debug("create HHCAddin");

                // set loglevel for better preformance with expensive
                // log message build in debug mode
                isPluginActive = false;
                isLogDebug = log.IsDebugEnabled;
                isLogWarn = log.IsWarnEnabled;

                // load language DLLs
                rm = new ResourceManager("IXREFEN.ALRAVIA.Resources.Resources", Assembly.GetExecutingAssembly());

                m_addinSettings = new AddinSettings();
                m_addinSettings.LoadAppSettings();

                setNextSyncSchedule();

                m_isSyncInProcess = false;
            }
            catch (Exception e)
            {
                log.Error("Creation of HHCAddin failed! Exception is: " + e.Message);
            }

            log.Debug("/create HHCAddin");
        }

        // public static method returning the single instance, guarded by a lock
        public static Addin GetInstance()
        {
            lock ( padlock )
            {
                if (hhcSingleInstance == null)
                {
                    hhcSingleInstance = new Addin();
                }
                return hhcSingleInstance;
            }
        }

       

        /// <summary>
        /// Sets whether a sync is in process
        /// </summary>
        /// <param name="inProcess"></param>
        public void SetSyncInProcess(bool inProcess)
        {
            m_isSyncInProcess = inProcess;
        }

        /// <summary>
        /// Sets flag indicating review (SettingsForm) is open.
        /// </summary>
        /// <param name="inProcess"></param>
        public void SetReviewInProcess( bool inProcess )
        {
            m_isReviewInProcess = inProcess;
        }

        /// <summary>
        /// Handles event when configuration data has changed
        /// Sets IsDataDirty flag
        /// </summary>
        /// <param name="e"></param>
        public void OnConfigurationUpdated(ControllerDataUpdatedArgs e)
        {
            ConfigurationUpdated(this, e);
            m_isDataDirty = true;
            m_addinSettings.SaveAppSettings();
        }

        public void HHCStart()
        {
            string errorMessage;
            try
            {
                log.Debug("Starting HHC ...");

                m_olNameSpace = OutlookApplication.Session;
                m_olExplorers = OutlookApplication.Explorers;
                m_olInspectors = OutlookApplication.Inspectors;

                Events.registerHHCExplorersEvents(m_olExplorers);
                Events.registerHHCInspectorsEvents(m_olInspectors);

                foreach (Outlook.Explorer olExplorer in m_olExplorers)
                {
                    Events.onNewExplorer(olExplorer);
                }

                foreach (Outlook.Inspector olInspector in m_olInspectors)
                {
                    Events.onNewInspector(olInspector);
                }

                m_SyncTimer = new SyncTimer();
                initHHC(this.AddinSettings.SyncON);

                trayIconForm = new IXREFEN.ALRAVIA.WinUI.Forms.HHOTrayForm();
            }
            catch (Exception ex)
            {
                errorMessage = getResourceString("error.starting.hho") + ex.Message;
                log.Fatal(errorMessage);

                Util.MessageBox(errorMessage, MessageBoxIcon.Error);
            }
            log.Debug("/Starting HHC ...");
        }

        public void initHHC(bool isEnabled)
        {
            enablePlugin(isEnabled);
            isPluginActive = isEnabled;
        }

        private void startTimerThread()
        {
			if (this.SyncTimer != null)
			{
				this.SyncTimer.startSyncTimer();
			}
        }

        private void killTimerThread()
        {
			if (this.SyncTimer != null)
			{
				this.SyncTimer.stopSyncTimer();
			}
        }

        public void syncNowThread()
        {
            Thread t = new Thread(new ThreadStart(syncNOW));
            t.Start();
        }

        public void sendAllThread()
        {
            Thread t = new Thread(new ThreadStart(sendAllData));
            t.Start();
        }

        public void eraseDataOnHandheldThread()
        {
            Thread t = new Thread(new ThreadStart(eraseDataOnHandHeld));
            t.Start();
        }

        public void syncNOW()
        {
            log.Debug("syncNOW");
            syncExecute(SyncMode.syncNow);
            if (OnSyncEndedEvent != null)
            {
                OnSyncEndedEvent();
            }
        }

        private void sendAllData()
        {
            log.Debug("sendAllData");
            syncExecute(SyncMode.sendAllData);
        }

        private void eraseDataOnHandHeld()
        {
            log.Debug("eraseDataOnHandHeld");
            syncExecute(SyncMode.eraseDataOnHandheld);
        }
        /// <summary>
        /// Maintains the single point of entry for sync tasks
        /// Called from context menu, System tray, and scheduled sync
        /// </summary>
        /// <param name="syncMode"></param>
        private void syncExecute(SyncMode syncMode)
        {
            // Get the current sorted field map
            SortedFieldsMap = getSortedFieldsMapFromSettings();

            if (!AddinSettings.SyncSettingsOK)
            {
                log.Warn(getResourceString("msg.settings.incomplete"));
                return;
            }

			SyncMode currentSyncMode = syncMode;

            // Sync already in process - abort

			lock (padlock)
			{
				if (IsSyncInProcess)
				{
	                log.Warn(string.Format("Attempting sync in mode:{0}. Sync already in process - abort", syncMode));
					return;
				}
				IsSyncInProcess = true;
			}

			string errorMessage = null;
			XmlManager xmlMgr;
			HttpManager httpMgr;

            DataFilter filter = null;
            DataFilterConfig filterConfig = null;

			try
			{
				log.Debug(string.Format("Sync mode {0} started", currentSyncMode));

                // Turn off the sync timer
                this.SyncTimer.stopSyncTimer();

                // As we change timestamp of the outlook tasks during the sync,
                // the datefilter will pick these items also up to sync (and 
                // the result will be a deferred task)
                // To avoid this, we keep track of these items in a list
                // and set the last modified time back to the original
                // last modified time again at the end of the sync
                m_refreshLastTimeModifiedList = null;

                xmlMgr = new XmlManager();
				httpMgr = new HttpManager();

				trayIconForm.setTraySyncText(true);
				animateTimer = new System.Threading.Timer(new TimerCallback(trayIconForm.animateTrayIcon), null, 100, 300);

                currentSyncMode = (SyncMode)configManager(currentSyncMode, xmlMgr, httpMgr);

                filterConfig = new DataFilterConfig();
                filter = new DataFilter(syncMode, filterConfig);

                filter.setSyncLogDBConnection();

                    xmlMgr.createUpdateXmlFile(currentSyncMode, filter);

                    // Start filename naming with a fixed name to avoid hhc deleting return-files
                    // hhc_return<re di id>.xml
                    string downloadFilePath = Connect.HHCUserAppDataPath + "Download" + System.IO.Path.DirectorySeparatorChar + "hhc_return";
                    XmlDocument xmlReturnFile = null;
                    bool getNextXmlFile = true;
                    System.Collections.ArrayList xmlNodeList = new ArrayList();
                    System.IO.FileStream xmlStreamReturnFile;
                    XmlNodeList xmlContactInfoList;

                    int j = 0;

                    // Retrieve first file containing changes the hanheld made
                    httpMgr.returnXmlRequest(downloadFilePath + "0.xml", m_addinSettings.HHCServer, m_addinSettings.HHCUserName, m_addinSettings.HHCPassword.getDecryptedText());

                    // Check if the hanhelt tell us to get more datain the file that was retrieved
                    while (getNextXmlFile)
                    {
                        // Now scan the file for ContactInfo nodes that indicate that we should get another file
                        xmlReturnFile = new XmlDocument();
                        xmlStreamReturnFile = new System.IO.FileStream(downloadFilePath + j.ToString() + ".xml", System.IO.FileMode.Open);
                        try
                        {
                            xmlReturnFile.Load(xmlStreamReturnFile);
                        }
                        finally
                        {
                            xmlStreamReturnFile.Close();
                        }

                        // Are there any more file to retrieve?
                        xmlContactInfoList = xmlReturnFile.GetElementsByTagName("ContactInfo");
                        if (xmlContactInfoList == null || (xmlContactInfoList != null && xmlContactInfoList.Count == 0))
                        {
                            // No more data to retrieve
                            getNextXmlFile = false;
                            Util.deleteFileFromLog(downloadFilePath + j.ToString() + ".xml");
                        }
                        else
                        {
                            Util.deleteFileFromLog(downloadFilePath + j.ToString() + ".xml");
                            j++;
                            // Retireve another file containing changes the hands made
                            httpMgr.returnXmlRequest(downloadFilePath + j.ToString() + ".xml", m_addinSettings.HHCServer, m_addinSettings.HHCUserName, m_addinSettings.HHCPassword.getDecryptedText());
                        }

                        xmlNodeList.Add(xmlContactInfoList);
                    }

                    xmlMgr.MergeReturnXmlFiles(xmlNodeList, xmlReturnFile);

                    // Update outlook before sending changes to handheld
                    xmlMgr.updateOutlook(true);

                // All new items to the handheld will have been added to the xmlMgr.AppendedFromHHList
                // We need to put these in the sync log to be able to compare any changes done to them in
                // Outlook. Changes that will be delivered to an Outlook item will generate a c (change)
                // changetype, changes where the item will be dropped will not!
                filter.insertNewItemsToSyncLogDB(xmlMgr.AppendedFromHHList);

                    // If syncNow then look for conflicts
                    if (currentSyncMode == SyncMode.syncNow)
                    {
                        xmlMgr.conflictManager();
                        xmlMgr.updateOutlook(false);
                        xmlMgr.updateExceptions();
                    }

                xmlMgr.splitUpdateXmlFile(currentSyncMode);

                // Delete handles all the syncmodes needed
                filter.deleteSyncLog(DeleteSyncLogMode.updateTypeDeletedOnly);

                filter.resetSyncLogDBConnection();

                    httpMgr.updateXmlRequest(xmlMgr.UploadPath, "*.upl", m_addinSettings.HHCServer, m_addinSettings.HHCUserName, m_addinSettings.HHCPassword.getDecryptedText());

                setNextSyncSchedule();

				this.AddinSettings.SyncStatus = getResourceString("msg.sync.status.ok");
				this.AddinSettings.SyncStatusDescription = getResourceString("msg.sync.status.description.ok");
            }
			catch (Exception e)
			{
				errorMessage = string.Format(getResourceString("msg.sync.error"), e.Message);
				log.Error(errorMessage);
                this.AddinSettings.SyncStatus = getResourceString("msg.sync.status.failed");

                // If something goes wrong recover the orginal database to reflect the state at the start of the sync process
                if (filter != null)
                {
                    filter.rollbackSyncLog();
                }

				string statusDescription = string.Format(getResourceString("msg.status.description.error"), e.Message);
				this.AddinSettings.SyncStatusDescription = statusDescription; 
			}
			finally
			{
				this.AddinSettings.LastTimeSync = DateTime.Now;
                log.Debug("LastTimeSync:" + this.AddinSettings.LastTimeSync.ToString());

                IsSyncInProcess = false;

				xmlMgr = null;
				httpMgr = null;

                filter = null;
                filterConfig = null;

				if (animateTimer != null)
				{
					animateTimer.Dispose();
				}
				animateTimer = null;
				trayIconForm.setTraySyncText(false);

                this.AddinSettings.SaveAppSettings();

                refreshTasksLastTimeModified();

				if (errorMessage != null)
				{
					Util.MessageBox(errorMessage, MessageBoxIcon.Error);
				}

				// an open settings dialog has paused the timer and resumes it when it closes
				if (this.AddinSettings.SyncON && !SettingsFormOpen)
				{
					this.SyncTimer.startSyncTimer();
				}

                removeUploadFiles();
                removeDownloadFiles();
                removeLogFiles();

                // Ensure that COM objects is released
				Util.refreshGC(-1);
				log.Debug("/Sync Ended: " + DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Set stored tasks back to LastTimeModified
        /// The sync operation changes the last modified time for Outlook tasks
        /// As a result, a newly sent task may appear as just modified and may 
        /// be sent to the handheld in an "ifModExc" scenario
        /// </summary>
        private void refreshTasksLastTimeModified()
        {
            try
            {
                ArrayList list = m_refreshLastTimeModifiedList;

                if (list == null)
                    return;

                HHCOutlookTask olTask;
                string subject;

                for (int i = 0; i < list.Count; i++)
                {
                    olTask = (HHCOutlookTask)list[i];
                    subject = olTask.TaskItem.Subject;
                    olTask.TaskItem.Subject = subject;
                    olTask.TaskItem.Save();

                } // end for

                list = null;
            }
            catch (Exception ex)
            {
                log.Warn("Failed to refresh LastTimeModifiedList: " + ex.Message);
            }
        }

        private int configManager(SyncMode syncMode, XmlManager xmlMgr, HttpManager httpMgr)
        {
            SyncMode currentSyncMode = syncMode;

			if (isLogDebug)
			{
				log.Debug("\tconfigManager");
			}

			Config filteredConfig = this.AddinSettings.ConfigData.configUpdateManager(syncMode);
			
			// If new config data to show on handheld then update config-xml-file
			// and post them
			if (filteredConfig != null)
			{
				currentSyncMode = SyncMode.sendAllData;
				xmlMgr.createConfigXmlFile(filteredConfig);
                httpMgr.configXmlRequest(xmlMgr.ConfigXmlFile, m_addinSettings.HHCServer, m_addinSettings.HHCUserName, m_addinSettings.HHCPassword.getDecryptedText());

				// indicate sync of config has been sent
				this.AddinSettings.LastTimeConfigSync = DateTime.Now;
			}

			filteredConfig = null;

			if (isLogDebug)
			{
				log.Debug(string.Format("\t/ConfigManager - syncMode:{0}", currentSyncMode));
			}

            return (int)currentSyncMode;
        }

        private void enablePlugin(bool toggle)
        {
			log.Debug(string.Format("enable Plugin: {0}", toggle));

            if (toggle)
            {
                startTimerThread();
            }
            else
            {
                killTimerThread();
            }

			log.Debug("/enablePlugin");
        }

        public string getResourceString(string key)
        {
            return Util.returnIfExists(rm.GetString(key));
        }

        public System.Drawing.Icon getResourceIcon(string key)
        {
            return ((System.Drawing.Icon)(rm.GetObject(key)));
        }

        public System.Drawing.Image getResourceImage(string key)
        {
            return ((System.Drawing.Image)(rm.GetObject(key)));
        }

        /// <summary>
        /// Set up the schedule for the next sync based on 
        /// Sync rate settings, lastTimeSync and current time
        /// </summary>
        public void setNextSyncSchedule()
        {
			try
			{
                // period the current DateTime falls into
                int currentMode = Util.checkSyncSchedule(DateTime.Now);
                int minutes;

                if (currentMode == (int)SyncSchedule.WeekdayDay) { minutes = this.AddinSettings.ConfigData.SyncSchedule.WeekdayMorn; }
                else if (currentMode == (int)SyncSchedule.WeekdayNight) { minutes = this.AddinSettings.ConfigData.SyncSchedule.WeekdayEve; }
                else { minutes = this.AddinSettings.ConfigData.SyncSchedule.Weekend; } 

				// only define if sync is active, run these lines outside the timer
				if (this.AddinSettings.SyncON)
				{
					DateTime lateDateTime = DateTime.Now.AddMinutes(-1 * minutes);

					// if last Sync in the retrieval period assume next sync at last + period
					if (this.AddinSettings.LastTimeSync >= lateDateTime)
					{
						NextSyncSchedule = this.AddinSettings.LastTimeSync.AddMinutes(minutes);
					}
					else
					{
						// if this is not the case we assume, we missed sync and start asap - now + period
						NextSyncSchedule = DateTime.Now.AddMinutes(minutes);
					}
				}
			}
			catch (Exception ex)
			{
				log.Debug("Error setting NextSyncSchedule: " + ex.Message);
			}

        }


        public string getNextSyncSchedule()
        {
            try
            {
                return Convert.ToString(m_NextSyncSchedule);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return "";
            }
        }

        private void removeUploadFiles()
        {
            string uploadFilesPath = Connect.HHCUploadFilesPath;

            GlobalUtils.RemoveFilesOlderThenNDays(uploadFilesPath, "*.xml");

        }

        private void removeDownloadFiles()
        {
            string downloadFilesPath = Connect.HHCDownloadFilesPath;

            GlobalUtils.RemoveFilesOlderThenNDays(downloadFilesPath, "*.xml");

        }

        private void removeLogFiles()
        {
            string logFilesPath = System.IO.Path.GetDirectoryName(Connect.HHCLogFilePath);

            GlobalUtils.RemoveFilesOlderThenNDays(logFilesPath, "*.*");

        }

        /// <summary>
        /// Clean up on uninstall
        /// </summary>
        public void unInitHHC()
        {
            try
            {
                // bugfix to avoid multiple runs
                if (isHHCUninitRun)
                {
                    return;
                }
                isHHCUninitRun = true;

                log.Debug("unInitHHO");

                // delete HHC CommandBars
                AddinUI.deleteHHCUI();

                if (trayIconForm != null)
                {
                    trayIconForm.Close();
                    trayIconForm.Dispose();
                }

                // close ressource handle
                if (rm != null)
                {
                    rm.ReleaseAllResources();
                }

                log.Debug(string.Format("eventSink count:{0}", eventSink.Count));
                for (int k = 0; k < eventSink.Count; k++)
                {
                    Util.disposeCOMObject(eventSink[k]);
                }

                Util.disposeCOMObject(m_olInspectors);
                Util.disposeCOMObject(m_olExplorers);
                Util.disposeCOMObject(m_olNameSpace);

                // cleanup event list
                eventSink.Clear();
                eventSink = null;

                Util.disposeCOMObject(m_olApp);

                // do some clean up
                GC.WaitForPendingFinalizers();
                GC.Collect();

                log.Debug("/unInitHHO");
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }

        }

        public System.Collections.SortedList getSortedFieldsMapFromSettings()
        {
            try
            {
				log.Debug("getSortedFieldsMapFromSettigns");


                HHCFieldInfo fieldInfo;

                System.Collections.SortedList fieldList = new System.Collections.SortedList();

                System.Collections.ArrayList fieldsList = this.AddinSettings.ConfigData.FieldsInfo;


                string doNotMapString = getDoNotMapString();

                    for (int n = 0; n < fieldsList.Count; n++)
                    {
                        fieldInfo = (HHCFieldInfo)fieldsList[n];
                        if (
                            !fieldInfo.OutlookName.Equals(doNotMapString) && !fieldInfo.OutlookName.Equals("") &&
                            fieldInfo != null
                            )
                        {
                            fieldList.Add(fieldInfo.BBName, fieldInfo.OutlookName);
                        }
                    }    // end for

				log.Debug("/getSortedFieldsMapFromSettigns");

                return fieldList;
            }
            catch ( Exception e )
            {
                log.Warn( e.Message );
                throw new Exception( e.Message );
            }
        }

        public string getDoNotMapString()
        {
            return getResourceString("map.donotmap");
        }

        public string getNoCategoryString()
        {
            return getResourceString("map.nocategory");
        }

        // read-only property
        public bool IsReviewInProcess
        {
            get { return m_isReviewInProcess; }
        }

        // property with read and write access
        public bool IsSyncInProcess
        {
            get { return m_isSyncInProcess; }
            set { m_isSyncInProcess = value; }
        }

        // read-only property
        public bool IsDataDirty
        {
            get { return m_isDataDirty; }
        }

        // resets IsDataDirty after config data has been saved
        private void OnConfigurationSaved(object sender)
        {
            m_isDataDirty = false;
        }

        /// <summary>
        /// Allow other classes to clear IsDataDirty Indicator
        /// </summary>
        public void SetDataSaved()
        {
            m_isDataDirty = false;
        }

        public Outlook.Application OutlookApplication
        {
            get { return m_olApp; }
            set { m_olApp = value; }
        }

        public Outlook.NameSpace OutlookNameSpace
        {
            get { return m_olNameSpace; }
        }
        
        public AddinSettings AddinSettings
        {
            get { return m_addinSettings; }
            set { m_addinSettings = value; }
        }

        public DateTime NextSyncSchedule
        {
            get { return m_NextSyncSchedule; }
            set { m_NextSyncSchedule = value; }
        }
        public SyncTimer SyncTimer
        {
            get { return m_SyncTimer; }
            set { m_SyncTimer = value; }
        }

        public string HHCHelpFilePath
        {
            get
            {
                return Connect.HHCInstallDir + @"Help\HHOHelp.chm";
            }
        }

        public string AddinName
        {
            get { return GetAddinName() ; }
        }

        public string AddinVersion
        {
            get { return GetAddinVersion(); }
            set { m_HHCVersion = value; }
        }

        public ArrayList RefreshLastTimeModifiedList
        {
            get { return m_refreshLastTimeModifiedList; }
            set { m_refreshLastTimeModifiedList = value; }
        }

        private string GetAddinName()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            AssemblyTitleAttribute asmTitle = (AssemblyTitleAttribute)asm.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0];
            return asmTitle.Title;
        }

        private string GetAddinVersion()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            return asm.GetName().Version.ToString();
        }

        public string GetOutlookVersion()
        {
            RegistryKey clsidKey = null;
            try
            {
                clsidKey = Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CurVer", false);
                if (clsidKey != null)
                {
                    string oVersion = clsidKey.GetValue("", "Outlook.Application.9").ToString();
                    clsidKey.Close();
                    return oVersion;
                }
            }
            catch (Exception)
            {
                if (clsidKey != null)
                {
                    clsidKey.Close();
                }
                log.Warn("Unable to determine Outlook version.");
            }

            return "Outlook.Application.Unknown";
        }

        public string GetOSName()
        {
            System.OperatingSystem osInfo = System.Environment.OSVersion;

            string OSName = "UNKNOWN";


            // OSVERSION_INFO_EX as defined in winnt.h to specify what wSuiteMask to expect
            OSVERSIONINFOEX osVersionInfo;
            osVersionInfo = new OSVERSIONINFOEX();

            switch (osInfo.Platform)
            {
                case PlatformID.Win32Windows:

                    // 4.10.1998 is win98, 4.90.3000 is ME

                    int minorVersion = osInfo.Version.Minor;

                    switch (minorVersion)
                    {
                        case 0:

                            OSName = "Windows 95";

                            break;
                        case 10:

                            int revision = osInfo.Version.Revision;

                            // get "A", if on 98 First Edition
                            if (revision.ToString() == "2222A")
                            {
                                OSName = "Windows 98 Second Edition";
                            }
                            else
                            {
                                OSName = "Windows 98";
                            }
                            break;

                        case 90:
                            OSName = "Windows Me";

                            break;
                    }

                    break;

                case PlatformID.Win32NT:

                    switch (osInfo.Version.Major)
                    {
                        case 3:

                            OSName = "Windows NT 3.51";

                            break;

                        case 4:

                            OSName = "Windows NT 4.0";

                            break;

                        case 5:

                            if (osInfo.Version.Minor == 0)
                            {
                                OSName = "Windows 2000";
                            }
                            else if (osInfo.Version.Minor == 1)
                            {
                                OSName = "Windows XP";
                            }
                            else if (osInfo.Version.Minor == 2)
                            {
                                OSName = "Windows Server 2003";
                            }
                            break;
                        case 6:
                            try
                            {
                                OSName = (string)Util.getLMRegistryValue(@"Software\Microsoft\Windows NT\CurrentVersion", "ProductName");
                                if (OSName == null || OSName == "UNKNOWN" || OSName == "")
                                {
                                    if (osInfo.Version.Minor == 0)
                                    {
                                        if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                                        {
                                            OSName = "Windows Vista";
                                        }
                                        else
                                        {
                                            OSName = "Windows Server 2008";
                                        }
                                    }
                                    else if (osInfo.Version.Minor == 1)
                                    {
                                        if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                                        {
                                            OSName = "Windows 7";
                                        }
                                        else
                                        {
                                            OSName = "Windows Server 2008 R2";
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            break;
                    }
                    break;
            }
            return OSName;
        } // end getOSName
        public System.Collections.SortedList SortedFieldsMap
        {
            get
            {
                if (m_sortedFieldsMap == null)
                {
                    m_sortedFieldsMap = getSortedFieldsMapFromSettings();
                }
                return m_sortedFieldsMap;
            }
            set
            {
                if ( value == null )
                {
                    m_sortedFieldsMap = new SortedList();
                    return;
                }
                    
                m_sortedFieldsMap = new SortedList( value );
            }
        }

    }  // end class
} // namespace
