// Stand-in for the Outlook program (OUTLOOK.EXE) as an add-in host: reads the mailbox file, opens
// an explorer, loads the add-in by its ProgID and connects it (IDTExtensibility2), runs the
// explorer window and, when it closes, disconnects the add-in and writes the mailbox back.
//
// Usage: OutlookHost.exe <mailbox.xml> [<ALRAVIA.dll>] [--close-after <seconds>]
//   the add-in defaults to ../../../../../src/bin/Debug/net48/ALRAVIA.dll next to the exe (the repo's build);
//   --close-after closes the explorer window after that many seconds, as a user would.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Extensibility;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public static class Program
    {
        public const string AddinProgId = "IXREFEN.ALRAVIA.Connect";

        [STAThread]
        public static int Main(string[] args)
        {
            string mailboxPath = null;
            string addinPath = null;
            int closeAfter = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--close-after" && i + 1 < args.Length)
                {
                    closeAfter = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (mailboxPath == null)
                {
                    mailboxPath = args[i];
                }
                else if (addinPath == null)
                {
                    addinPath = args[i];
                }
            }
            if (mailboxPath == null)
            {
                Console.Error.WriteLine("usage: OutlookHost.exe <mailbox.xml> [<ALRAVIA.dll>] [--close-after <seconds>]");
                return 2;
            }
            mailboxPath = Path.GetFullPath(mailboxPath);
            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (addinPath == null)
            {
                addinPath = Path.Combine(exeDir, "../../../../../src/bin/Debug/net48/ALRAVIA.dll");
            }
            addinPath = Path.GetFullPath(addinPath);

            Application application = Mailbox.Load(mailboxPath);
            Log("mailbox loaded: " + mailboxPath);
            Explorer explorer = application.Explorers.Add(StartFolder(application));

            System.Windows.Forms.Application.EnableVisualStyles();
            IDTExtensibility2 addin = LoadAddin(addinPath);
            Array custom = new object[0];
            if (addin != null)
            {
                try
                {
                    addin.OnConnection(application, ext_ConnectMode.ext_cm_Startup, null, ref custom);
                    addin.OnStartupComplete(ref custom);
                    Log("add-in connected");
                }
                catch (System.Exception ex)
                {
                    Log("add-in connection failed: " + ex);
                }
            }

            ExplorerForm form = new ExplorerForm(application, explorer, mailboxPath,
                addin != null ? "add-in: " + addinPath : "no add-in (" + addinPath + " not loaded)");
            if (closeAfter > 0)
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = closeAfter * 1000;
                timer.Tick += delegate { timer.Stop(); form.Close(); };
                timer.Start();
            }
            System.Windows.Forms.Application.Run(form);

            // the window is gone: Outlook raises Close, then shuts the add-ins down
            explorer.Close();
            if (addin != null)
            {
                try
                {
                    addin.OnBeginShutdown(ref custom);
                    addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
                    Log("add-in disconnected");
                }
                catch (System.Exception ex)
                {
                    Log("add-in disconnection failed: " + ex);
                }
            }
            Mailbox.Save(application, mailboxPath);
            Log("mailbox saved: " + mailboxPath);
            // the add-in's timers and tray must not keep the process alive
            Environment.Exit(0);
            return 0;
        }

        /// <summary>The folder the explorer opens on: the contacts, else the first store</summary>
        private static MAPIFolder StartFolder(Application application)
        {
            try
            {
                return application.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            }
            catch (System.Exception)
            {
                return application.Session.Folders.Count > 0 ? application.Session.Folders[1] : null;
            }
        }

        /// <summary>Loads the add-in's assembly and creates its Connect object by ProgID; null when that fails</summary>
        private static IDTExtensibility2 LoadAddin(string addinPath)
        {
            if (!File.Exists(addinPath))
            {
                Log("add-in not found: " + addinPath);
                return null;
            }
            try
            {
                Assembly.LoadFrom(addinPath);
                object addin = Microsoft.VisualBasic.Interaction.CreateObject(AddinProgId, "");
                Log("add-in loaded: " + addinPath);
                return (IDTExtensibility2)addin;
            }
            catch (System.Exception ex)
            {
                Log("add-in not loaded: " + ex);
                return null;
            }
        }

        internal static void Log(string message)
        {
            Console.WriteLine("OutlookHost: " + message);
        }
    }
}
