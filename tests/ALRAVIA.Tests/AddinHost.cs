using System;
using System.IO;
using Extensibility;
using Microsoft.Office.Interop.Outlook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXREFEN.ALRAVIA.Tests
{
    /// <summary>
    /// The add-in started once per run as the host starts it: the sample mailbox in the Outlook
    /// stand-in, Connect created and connected. The add-in is a singleton, so every test that
    /// needs it shares this one.
    /// </summary>
    public class AddinHost
    {
        public Application Outlook;
        public Connect Connect;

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
        }

        public Addin Addin
        {
            get { return Connect.HHCAddin; }
        }
    }

    [CollectionDefinition("Addin")]
    public class AddinCollection : ICollectionFixture<AddinHost>
    {
    }
}
