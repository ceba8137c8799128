// Stand-in for the vendor's sync server: the console program. It serves the HHCOutlook servlets the
// add-in calls (HttpManager.cs) on this machine, and keeps the handheld's side as folders.
//
//   mono HHCServer.exe <port> [data folder]
//
// listens on http://127.0.0.1:<port>/HHCOutlook/ (point the add-in's server URL setting there).
// The data folder defaults to "data" beside HHCServer.exe, where the build copies data/accounts.xml:
//   <data>/accounts.xml                     the accounts (see that file)
//   <data>/<user>/inbox/                    documents the add-in sent: <timestamp>-<seq>-config.xml, -update.xml
//   <data>/<user>/outbox/*.xml              documents for the add-in, handed out one at a time, oldest (by name) first
//   <data>/<user>/sent/                     outbox documents already handed out
//   <data>/<user>/password-requests.log     one line per "forgot password" request
// The account folders are made at start and when first used. Stops on Enter or Ctrl+C.
namespace HHCServer
{
    using System;
    using System.IO;
    using System.Threading;

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || args.Length > 2 || !Int32.TryParse(args[0], out port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: HHCServer.exe <port> [data folder]");
                return 2;
            }
            string dataDir = args.Length > 1 ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

            SyncServer server;
            try
            {
                server = new SyncServer(port, Path.GetFullPath(dataDir));
                server.Start();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Cannot start: " + ex.Message);
                return 1;
            }

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                stop.Set();
            };
            Thread input = new Thread(delegate()
            {
                // Enter stops; without console input (end of input at once) only Ctrl+C does
                if (Console.ReadLine() != null)
                {
                    stop.Set();
                }
            });
            input.IsBackground = true;
            input.Start();

            Console.WriteLine("Sync server on " + server.Prefix + ", data in " + server.DataDir + ". Enter or Ctrl+C stops.");
            stop.WaitOne();
            server.Stop();
            Console.WriteLine("Stopped.");
            return 0;
        }
    }
}
