// Stand-in for the Outlook program (OUTLOOK.EXE) as an add-in host: reads the mailbox file, opens
// an explorer, loads the add-in by its ProgID and connects it (IDTExtensibility2), runs the
// explorer window and, when it closes, disconnects the add-in and writes the mailbox back.
//
// Usage: OutlookHost.exe <mailbox.xml> [<ALRAVIA.dll>] [--close-after <seconds>]
//   the add-in defaults to ../../../../../src/bin/Debug/net48/ALRAVIA.dll next to the exe (the repo's build);
//   --close-after closes the open windows after that many seconds (dialogs first, one a second, then the
//   explorer), as a user would.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Extensibility;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public static class Program
    {
        public const string AddinProgId = "IXREFEN.ALRAVIA.Connect";

        /// <summary>Set by --close-after when its time has come: the explorer closes as soon as it shows</summary>
        internal static bool CloseRequested;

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
            bool connected = false;
            if (addin != null)
            {
                try
                {
                    addin.OnConnection(application, ext_ConnectMode.ext_cm_Startup, null, ref custom);
                    connected = true;
                    Log("add-in connected");
                }
                catch (System.Exception ex)
                {
                    Log("add-in connection failed: " + ex);
                }
            }

            ExplorerForm form = new ExplorerForm(application, explorer, mailboxPath,
                addin != null ? "add-in: " + addinPath : "no add-in (" + addinPath + " not loaded)");
            // Outlook completes its start-up with the explorer window on screen
            form.StartupComplete += delegate
            {
                if (connected)
                {
                    try
                    {
                        addin.OnStartupComplete(ref custom);
                        Log("add-in start-up complete");
                    }
                    catch (System.Exception ex)
                    {
                        Log("add-in start-up failed: " + ex);
                    }
                }
            };
            if (closeAfter > 0)
            {
                StartCloseTimer(closeAfter);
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

        /// <summary>
        /// --close-after: from then on, once a second, closes the topmost open window as a user would,
        /// answering a message box with its default button; the explorer closes last.
        /// </summary>
        private static void StartCloseTimer(int seconds)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = seconds * 1000;
            timer.Tick += delegate
            {
                timer.Interval = 1000;
                CloseRequested = true;
                System.Windows.Forms.FormCollection open = System.Windows.Forms.Application.OpenForms;
                for (int i = open.Count - 1; i >= 0; i--)
                {
                    System.Windows.Forms.Form window = open[i];
                    if (!window.Visible)
                    {
                        continue;
                    }
                    Log("closing window: " + window.Text);
                    // posted, so that a prompt the closing raises does not block this timer
                    if (window.GetType().Name.Contains("MessageBox") && window.AcceptButton != null)
                    {
                        window.BeginInvoke((System.Windows.Forms.MethodInvoker)window.AcceptButton.PerformClick);
                    }
                    else
                    {
                        window.BeginInvoke((System.Windows.Forms.MethodInvoker)window.Close);
                    }
                    break;
                }
            };
            timer.Start();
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
                // the add-in's own dependencies come from its folder, whatever version they ask for
                // (the add-in's binding redirects, in its .dll.config, do not reach the host)
                string addinDir = Path.GetDirectoryName(addinPath);
                AppDomain.CurrentDomain.AssemblyResolve += delegate (object sender, ResolveEventArgs e)
                {
                    string file = Path.Combine(addinDir, new AssemblyName(e.Name).Name + ".dll");
                    return File.Exists(file) ? Assembly.LoadFrom(file) : null;
                };
                Assembly assembly = Assembly.LoadFrom(addinPath);
                object addin;
                try
                {
                    addin = Microsoft.VisualBasic.Interaction.CreateObject(AddinProgId, "");
                }
                catch (System.Exception)
                {
                    // Mono's CreateObject looks for the [ProgId] class only in the host's folder:
                    // look in the add-in's assembly the same way
                    addin = CreateByProgId(assembly, AddinProgId);
                }
                Log("add-in loaded: " + addinPath);
                return (IDTExtensibility2)addin;
            }
            catch (System.Exception ex)
            {
                Log("add-in not loaded: " + ex);
                return null;
            }
        }

        private static object CreateByProgId(Assembly assembly, string progId)
        {
            foreach (Type type in assembly.GetTypes())
            {
                foreach (ProgIdAttribute attribute in type.GetCustomAttributes(typeof(ProgIdAttribute), false))
                {
                    if (attribute.Value == progId)
                    {
                        return Activator.CreateInstance(type);
                    }
                }
            }
            throw new TypeLoadException("no class with ProgId " + progId + " in " + assembly.Location);
        }

        internal static void Log(string message)
        {
            Console.WriteLine("OutlookHost: " + message);
        }
    }
}
