using Extensibility;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using log4net;
using log4net.Config;
using log4net.Layout;
using log4net.Appender;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;
using System.IO;
using System.Data.OleDb;
using System.Data;
using System;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.Shared.Exceptions;
using System.Diagnostics;
using System.Text;
using IXREFEN.ALRAVIA.Controllers;

namespace IXREFEN.ALRAVIA
{
    /// <summary>
    /// The object for implementing an Add-in.
    /// The namespace MUST be the same ProgID for Outlook to auto install add-ins brought down from Online Exchange.
    /// </summary>
    [GuidAttribute("C790555D-328F-4104-A0B9-E2221F2A7D42"), ProgId("IXREFEN.ALRAVIA.Connect")]
    public class Connect : Extensibility.IDTExtensibility2
	{
		private static Addin m_hhcAddin;
		private static string m_hhcUserAppDataPath;
        private static string m_installDir;
        private static MainController m_mainController;
        public static readonly ILog logAddin = LogManager.GetLogger("hhc.add-in");
        public static readonly ILog logXML = LogManager.GetLogger("hhc.xml");
        public static readonly ILog logHTTP = LogManager.GetLogger("hhc.http");
        public static readonly ILog logSQL = LogManager.GetLogger("hhc.sql");
        private string m_hhcVersion;

		/// <summary>
		/// Implements the constructor for the Add-in object.
		/// Place your initialization code within this method.
		/// </summary>
		public Connect()
		{
            try
            {
                m_installDir = Util.getInstallDir();
                String logConfigFile = m_installDir + "logger.config";
                XmlConfigurator.ConfigureAndWatch(new FileInfo(logConfigFile));
                Logger rep = (Logger)LogManager.GetRepository().GetLogger("hhc.add-in");
                RollingFileAppender rfap = (RollingFileAppender)rep.GetAppender("RollingFileAppender");

                setHHOUserAppDataPath();
                createUserDirectories();
                rfap.File = HHCLogFilePath;
                rfap.ActivateOptions();
            }
            catch(System.Exception ex)
            {
                String err = "Connect Error! Error is: " + ex.Message; 
                displayConnectError(err);
            }
		}

        /// <summary>
        ///     Implements the OnConnection method of the IDTExtensibility2 interface.
        ///     Receives notification that the Add-in is being loaded.
        /// </summary>
        /// <param term='application'>        Root object of the host application.</param>
	    /// <param term='connectMode'>        Describes how the Add-in is being loaded.</param>
	    /// <param term='addInInst'>        Object representing this Add-in.</param>
	    /// <param term='custom'>        Array of parameters that are host application specific.</param>
		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			// Get the title of this add-in.
			Assembly asm = Assembly.GetExecutingAssembly();
			object[] attrs = asm.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
			AssemblyTitleAttribute title = (AssemblyTitleAttribute)attrs[0];
			
            try
			{

                if (isDBSyncLogCreated())
                {
                    if (((_Application)application).Explorers.Count > 0)
                    {
                        System.Windows.Forms.Application.EnableVisualStyles();
                        m_mainController = MainController.GetInstance();
                        m_hhcAddin = m_mainController.HHCAddin;
                        m_hhcAddin.OutlookApplication = (Microsoft.Office.Interop.Outlook.Application)application;
                        m_hhcAddin.AddinVersion = m_hhcVersion;
                        m_hhcAddin.HHCStart();
                        m_hhcAddin.AddinSettings.SetDefaultFoldersName();
                    }
                    else
                        throw new HHCException("No explorers found! HHO Addin is not created !!! "); 
                }// END if isDBSynch
			}//try

			catch(System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			logAddin.Debug ("/HHO connecting");
		}

        /// <summary>
        ///     Implements the OnDisconnection method of the IDTExtensibility2 interface.
        ///     Receives notification that the Add-in is being unloaded.
        /// </summary>
        /// <param term='disconnectMode'>        Describes how the Add-in is being unloaded.</param>
        /// <param term='custom'>        Array of parameters that are host application specific.</param>
		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
			logAddin.Debug ("onDisconnection");
			if (disconnectMode != ext_DisconnectMode.ext_dm_HostShutdown)
			{
				OnBeginShutdown( ref custom );
			}
			logAddin.Debug ("/onDisconnection");
		}

        /// <summary>
        ///     Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
        ///     Receives notification when the collection of Add-ins has changed.
        /// </summary>
        /// <param term='custom'>        Array of parameters that are host application specific.</param>
        public void OnAddInsUpdate(ref System.Array custom)
		{
		}

        /// <summary>
        ///     Implements the OnStartupComplete method of the IDTExtensibility2 interface.
        ///     Receives notification that the host application has completed loading.
        /// </summary>
        /// <param term='custom'>        Array of parameters that are host application specific.</param>
        public void OnStartupComplete(ref System.Array custom)
		{
			try
			{
				logAddin.Debug ("onStartupComplete");
				
				if(m_hhcAddin != null)
				{
					// Check if to run wizard:
                    string settingsFileName = m_hhcAddin.AddinSettings.SettingsFileName;  
                    bool syncSettingsOK = m_hhcAddin.AddinSettings.SyncSettingsOK;
					if(!(File.Exists(settingsFileName) && syncSettingsOK))
					{
                        // run wizard:
                        DTOWizardData wizData = new DTOWizardData(m_hhcAddin.AddinSettings);
                        m_hhcAddin.AddinSettings = Actions.RunWizard(wizData, m_mainController);
                        if (m_hhcAddin.AddinSettings == null)
                        {
                            m_hhcAddin.AddinSettings = new AddinSettings();
                            // Get the settings:
                            m_hhcAddin.AddinSettings.LoadAppSettings();
                            // Force HandiSynchro to use the agenda folder name as standard ...
                            m_hhcAddin.AddinSettings.SetDefaultFoldersName();
                            return;
                        }
                        // Fire the "settings-updated-event":
                        m_hhcAddin.OnConfigurationUpdated(new ControllerDataUpdatedArgs("Wizard"));

						m_hhcAddin.SortedFieldsMap = m_hhcAddin.getSortedFieldsMapFromSettings();
						Actions.SendAll(true);
					}//END Check if to run wizard
				}//END if(m_hhcAddin != null)
				
				else
				{
					logAddin.Fatal("HHOPlugin is not created. Addin not started !!!");
					throw new HHCException("HHCAddin is not created. Plugin not started");
				}
			}//END try
            
            catch(System.Exception ex)
			{
				logAddin.Error(ex.Message);
			}//END catch
			
			logAddin.Debug ("/onStartupComplete");
		}//END onStartupComplete

		///<summary>
        /// Invoked when the environment is unloaded. Application is ready to shut down.
	    /// Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
        /// Receives notification that the host application is being unloaded.
        /// </summary>
        /// <param term='custom'>        Array of parameters that are host application specific.</param>
        public void OnBeginShutdown(ref System.Array custom)
		{
			logAddin.Debug ("onBeginShutDown");
			if (m_hhcAddin != null)
				m_hhcAddin.unInitHHC();
			m_hhcAddin = null;
			logAddin.Debug ("/onBeginShutDown");
		}


		private string getUserAppDataPath()
		{
			RegistryKey rk=null;
			RegistryKey sk1 = null;
            String appDataDir = "";
            String installDir = m_installDir;

			try
			{
                rk = Registry.CurrentUser;
                sk1 = rk.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders");
                if (sk1 != null)
                    appDataDir = (String)sk1.GetValue("AppData", installDir);               
			}
            finally
            {
                if (appDataDir.Equals("") || appDataDir.Equals(installDir))
                {
                    appDataDir = installDir;
                    logAddin.Warn("Failed to locate Shell Folders key from registry! Path is:" + installDir);
                }
                rk = null;
                if (sk1 != null)
                    sk1.Close();
                sk1 = null;
            }
            
			return(appDataDir);
		}

        private void setHHOUserAppDataPath()
        {
            Assembly asm = null;
            AssemblyCompanyAttribute attrsComp;
            AssemblyProductAttribute attrsProd;
            StringBuilder sbPath = null;

            try
            {               
                asm = Assembly.GetExecutingAssembly();
                attrsComp = (AssemblyCompanyAttribute)asm.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0];
                attrsProd = (AssemblyProductAttribute)asm.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
                
                m_hhcVersion = "";
                String appDataDir = getUserAppDataPath();
                sbPath = new StringBuilder();
                sbPath.Append(appDataDir);
                if (!appDataDir.EndsWith("\\"))
                    sbPath.Append("\\");
                sbPath.Append(attrsComp.Company + "\\" + attrsProd.Product + "\\" + m_hhcVersion + "\\");
                m_hhcUserAppDataPath = sbPath.ToString();                
            }
            catch (System.Exception ex)
            {
                logAddin.Error(ex.Message);
                m_hhcUserAppDataPath = "c:\\";
            }
            finally
            {
                sbPath = null;
                asm = null;
                attrsComp = null;
                attrsProd = null;                
            }
        }

        private void createUserDirectories()
        {
            String appPath = HHCUserAppDataPath;
            FileInfo uploadFile = new FileInfo(appPath + "Upload\\");
            FileInfo downloadFile = new FileInfo(appPath + "Download\\");
            FileInfo logFile = new FileInfo(appPath + "Log\\");
            DirectoryInfo uploadDir;
            DirectoryInfo downloadDir;
            DirectoryInfo logDir;

            try
            {
                uploadDir = uploadFile.Directory;
                if (!uploadDir.Exists)
                    uploadDir.Create();
                downloadDir = downloadFile.Directory;
                if (!downloadDir.Exists)
                    downloadDir.Create();
                logDir = logFile.Directory;
                if (!logDir.Exists)
                    logDir.Create();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Connect.CreateUserDirectories: Error creating user directories: " + ex.Message, "Handheld Contact for Outlook",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);                
            }
            finally
            {
                downloadDir = null;
                uploadDir = null;
                logDir = null;
                downloadFile = null;
                uploadFile = null;
                logFile = null;
            }
        }

        private bool isDBSyncLogCreated()
        {
            try
            {
                if (!File.Exists(HHCSyncLogPath))
                {
                    logAddin.Debug("SyncLog not found in: " + HHCSyncLogPath);
                    // Copy the template
                    String installPath = m_installDir + "SyncLog.mdb";
                    logAddin.Debug(String.Format("\t copy template: {0} to user dir:{1}", installPath, HHCUserAppDataPath));
                    File.Copy(installPath, HHCSyncLogPath);
                }
                return true;
            }
            catch (System.Exception ex)
            {
                logAddin.Fatal(ex.Message);
                // the add-in reference is set only after this check, so take the instance itself
                String message = Addin.GetInstance().getResourceString("error.dbsynclog.create");
                Util.MessageBox(message + ex.Message, MessageBoxIcon.Error);
                return false;
            }
        }

        private void displayConnectError(String errMsg)
        {
            MessageBox.Show(null, errMsg,
                       "Handheld Contact for Outlook", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static Addin HHCAddin
        {
            get { return m_hhcAddin; }
            set { m_hhcAddin = value; }
        }

        public static MainController MainController
        {
            get { return m_mainController; }
            set { m_mainController = value; }
        }

        public static String HHCInstallDir
        {
            get { return m_installDir; }
        }

        public static String HHCUserAppDataPath
        {
            get { return m_hhcUserAppDataPath; }
        }

        public static String HHCLogFilePath
        {
            get { return HHCUserAppDataPath + "Log\\" + "alravia.log"; }
        }

        public static String HHCUploadFilesPath
        {
            get { return HHCUserAppDataPath + "Upload\\"; }
        }

        public static String HHCDownloadFilesPath
        {
            get { return HHCUserAppDataPath + "Download\\"; }
        }

        public static String HHCSyncLogPath
        {
            get { return HHCUserAppDataPath + "SyncLog.mdb"; }
        }
    }
}
