using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Extensibility;
using log4net.Appender;
using log4net.Core;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using IXREFEN.ALRAVIA.DomainModel;
using IXREFEN.ALRAVIA.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXREFEN.ALRAVIA.Tests
{
    /// <summary>
    /// The add-in started once per run as the host starts it: the sample mailbox in the Outlook
    /// stand-in, Connect created and connected. The add-in is a singleton, so every test that
    /// needs it shares this one. Beside it runs the sync server stand-in on a free loopback port
    /// with its own data folder (the sample accounts).
    /// </summary>
    public class AddinHost : IDisposable
    {
        public Application Outlook;
        public Connect Connect;
        public HHCServer.SyncServer Server;

        private SyncEndAppender m_syncEnd = new SyncEndAppender();

        public static string BinDir
        {
            get { return Path.GetDirectoryName(typeof(AddinHost).Assembly.Location) + Path.DirectorySeparatorChar; }
        }

        public AddinHost()
        {
            // a first start: no user folder, so no settings and an empty sync log
            string userDir = Path.Combine(BinDir, "IXREFEN");
            if (Directory.Exists(userDir)) Directory.Delete(userDir, true);

            Outlook = OutlookHost.Mailbox.Load(Path.Combine(BinDir, "sample-mailbox.xml"));
            Outlook.Explorers.Add(Outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts));
            Connect = new Connect();
            Array custom = new object[0];
            Connect.OnConnection(Outlook, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            ((log4net.Repository.Hierarchy.Logger)Connect.logAddin.Logger).AddAppender(m_syncEnd);

            string dataDir = Path.Combine(Path.GetTempPath(), "alravia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            File.Copy(Path.Combine(BinDir, "data", "accounts.xml"), Path.Combine(dataDir, "accounts.xml"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new HHCServer.SyncServer(port, dataDir);
            Server.Start();
        }

        public Addin Addin
        {
            get { return Connect.HHCAddin; }
        }

        /// <summary>
        /// Settings as the completed wizard leaves them (account, server, default folders, no private
        /// data, the field map's defaults, its config already sent), automatic sync off and an empty
        /// sync log: the next Synchronize now sends everything as new.
        /// </summary>
        public AddinSettings Configure(string user, string password)
        {
            AddinSettings settings = Addin.AddinSettings;
            settings.HHCServer = Server.Prefix;
            settings.HHCUserName = user;
            settings.HHCPassword = new Password(password);
            settings.AccTypeName = AccountTypeName.BBPro;
            settings.ContactsSyncFolders = settings.CalendarSyncFolders = settings.TasksSyncFolders = new string[0];
            settings.SetDefaultFoldersName();
            settings.SyncAllData = true;
            settings.DeleteFromOutlook = false;
            settings.SendPrivateData = false;
            if (settings.SyncON)
            {
                MenuButton(4).Execute();
            }
            ArrayList fieldsInfo = new ArrayList();
            foreach (DTOFieldInfo row in new FieldsMap(settings.AccTypeName).MappedFieldsList)
            {
                fieldsInfo.Add(new HHCFieldInfo(Util.returnIfExists(row.OutlookName), row.getBBName(), row.OutlookData, row.UserDefinedName));
            }
            settings.ConfigData.FieldsInfo = fieldsInfo;
            settings.LastTimeConfigSync = DateTime.Now.AddSeconds(1);
            settings.LastTimeSync = DateTime.MinValue;
            settings.SyncSettingsOK = true;
            settings.SaveAppSettings();
            File.Copy(Path.Combine(BinDir, "SyncLog.mdb"), Connect.HHCSyncLogPath, true);
            return settings;
        }

        /// <summary>The add-in's menu button: 0 Settings, 1 Synchronize now, 2 Send all data, 3 Erase, 4 Automatic synchronization</summary>
        public CommandBarButton MenuButton(int index)
        {
            CommandBars bars = Outlook.ActiveExplorer().CommandBars;
            CommandBarPopup popup = (CommandBarPopup)bars.FindControl(Type.Missing, Type.Missing, "ALRAVIATag", Type.Missing);
            return (CommandBarButton)popup.Controls[index + 1];
        }

        public string UserDir(string user, string sub)
        {
            return Path.Combine(Server.DataDir, user, sub);
        }

        /// <summary>The account's inbox documents, oldest first</summary>
        public string[] Inbox(string user)
        {
            string[] files = Directory.GetFiles(UserDir(user, "inbox"), "*.xml");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        /// <summary>
        /// Starts a job and waits until its sync has ended (its last log line), answering each
        /// message box with its default button as a user would. Returns the error the sync
        /// logged, or null.
        /// </summary>
        public string RunSync(System.Action start)
        {
            m_syncEnd.Reset();
            using (new System.Threading.Timer(delegate { AnswerMessageBoxes(); }, null, 200, 200))
            {
                start();
                Assert.True(m_syncEnd.Ended.WaitOne(60000), "the sync did not end");
            }
            return m_syncEnd.Error;
        }

        private static void AnswerMessageBoxes()
        {
            System.Windows.Forms.FormCollection open = System.Windows.Forms.Application.OpenForms;
            for (int i = open.Count - 1; i >= 0; i--)
            {
                try
                {
                    System.Windows.Forms.Form box = open[i];
                    if (box.Visible && box.GetType().Name.Contains("MessageBox") && box.AcceptButton != null)
                    {
                        box.BeginInvoke((System.Windows.Forms.MethodInvoker)box.AcceptButton.PerformClick);
                    }
                }
                catch (System.Exception)
                {
                    // the box closed meanwhile
                }
            }
        }

        public void Dispose()
        {
            Server.Stop();
            try { Directory.Delete(Server.DataDir, true); } catch (System.Exception) { }
        }

        /// <summary>Sees the add-in's log: the end of a sync and the error it logged</summary>
        private class SyncEndAppender : AppenderSkeleton
        {
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);
            public volatile string Error;

            public void Reset()
            {
                Error = null;
                Ended.Reset();
            }

            protected override void Append(LoggingEvent loggingEvent)
            {
                string message = loggingEvent.RenderedMessage;
                if (loggingEvent.Level >= Level.Error && Error == null)
                {
                    Error = message;
                }
                if (message.StartsWith("/Sync Ended", StringComparison.Ordinal))
                {
                    Ended.Set();
                }
            }
        }
    }

    [CollectionDefinition("Addin")]
    public class AddinCollection : ICollectionFixture<AddinHost>
    {
    }
}
