// Stand-in for the vendor's sync server: the HHCOutlook servlets over System.Net.HttpListener.
// Every servlet takes a form-urlencoded POST of user, password[, xml] and checks the account first:
// a wrong user or password gets 401, a disabled account 403, an expired one 402 (GetEmailServlet,
// which gets no password, checks the user alone: unknown gets 404). GET on the base URL answers 200.
namespace HHCServer
{
    using System;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Xml;

    public class SyncServer
    {
        private const string BasePath = "/HHCOutlook/";
        private const string DateFormat = "yyyy-M-dT1H-m-s-000";

        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private string m_prefix;
        private string m_dataDir;
        private HttpListener m_listener;
        private Thread m_thread;
        private int m_seq;

        public SyncServer(int port, string dataDir)
        {
            m_prefix = "http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + BasePath;
            m_dataDir = dataDir;
        }

        public string Prefix
        {
            get { return m_prefix; }
        }

        public string DataDir
        {
            get { return m_dataDir; }
        }

        private string AccountsPath
        {
            get { return Path.Combine(m_dataDir, "accounts.xml"); }
        }

        public void Start()
        {
            foreach (string user in Account.Load(AccountsPath).Keys)
            {
                userDir(user, "inbox");
                userDir(user, "outbox");
                userDir(user, "sent");
            }

            m_listener = new HttpListener();
            m_listener.Prefixes.Add(m_prefix);
            m_listener.Start();

            m_thread = new Thread(serve);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            m_thread.Join(5000);
            m_listener.Close();
        }

        /// <summary>
        /// Answers one request after the other.
        /// </summary>
        private void serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    // the listener was stopped
                    break;
                }
                handle(context);
            }
        }

        private void handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string path = request.Url.AbsolutePath;
            string user = "";
            string note = "";
            int status;
            string reason;
            byte[] body = new byte[0];
            string contentType = "text/plain; charset=utf-8";

            try
            {
                // the client asks for ".../HHCOutlook//servlet/GetEmailServlet"
                string servlet = path;
                while (servlet.Contains("//"))
                {
                    servlet = servlet.Replace("//", "/");
                }
                servlet = servlet.StartsWith(BasePath, StringComparison.Ordinal) ? servlet.Substring(BasePath.Length) : null;

                if (servlet == "")
                {
                    if (request.HttpMethod == "GET" || request.HttpMethod == "HEAD")
                    {
                        status = 200;
                        reason = "OK";
                    }
                    else
                    {
                        status = 405;
                        reason = "Method not allowed";
                    }
                }
                else if (servlet != "servlet/ConfigUpdateXMLServlet" && servlet != "servlet/UpdateXMLServlet"
                    && servlet != "servlet/ReturnXMLServlet" && servlet != "servlet/TestLoginServlet"
                    && servlet != "servlet/AccountStatusServlet" && servlet != "servlet/GetEmailServlet")
                {
                    status = 404;
                    reason = "Not found";
                }
                else if (request.HttpMethod != "POST")
                {
                    status = 405;
                    reason = "Method not allowed";
                }
                else
                {
                    string form;
                    using (StreamReader reader = new StreamReader(request.InputStream, Utf8))
                    {
                        form = reader.ReadToEnd();
                    }
                    NameValueCollection fields = HttpUtility.ParseQueryString(form, Utf8);
                    user = fields["user"] ?? "";
                    string password = fields["password"] ?? "";

                    Account account;
                    Account.Load(AccountsPath).TryGetValue(user, out account);
                    bool emailRequest = servlet == "servlet/GetEmailServlet";

                    if (emailRequest && account == null)
                    {
                        status = 404;
                        reason = "Unknown user";
                    }
                    else if (!emailRequest && (account == null || account.Password != password))
                    {
                        status = 401;
                        reason = "Wrong user name or password";
                    }
                    else if (account.IsDisabled)
                    {
                        status = 403;
                        reason = "The account is disabled";
                    }
                    else if (account.IsExpired)
                    {
                        status = 402;
                        reason = "The account expired on " + account.Expiration.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        status = 200;
                        reason = "OK";
                        switch (servlet)
                        {
                            case "servlet/ConfigUpdateXMLServlet":
                            case "servlet/UpdateXMLServlet":
                                if (String.IsNullOrEmpty(fields["xml"]))
                                {
                                    status = 400;
                                    reason = "No xml document posted";
                                }
                                else
                                {
                                    note = keepDocument(account, fields["xml"],
                                        servlet == "servlet/UpdateXMLServlet" ? "update" : "config");
                                }
                                break;
                            case "servlet/ReturnXMLServlet":
                                contentType = "text/xml; charset=utf-8";
                                body = nextReturnDocument(account, out note);
                                break;
                            case "servlet/TestLoginServlet":
                                break;
                            case "servlet/AccountStatusServlet":
                                response.AddHeader("accountType", account.Type);
                                response.AddHeader("accountTypeName", account.TypeName);
                                response.AddHeader("accountStatus", account.Status);
                                response.AddHeader("accountExpiration", account.Expiration.ToString(DateFormat, CultureInfo.InvariantCulture));
                                break;
                            case "servlet/GetEmailServlet":
                                File.AppendAllText(Path.Combine(userDir(account.User, null), "password-requests.log"),
                                    DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) + " "
                                    + account.User + " from " + request.RemoteEndPoint + Environment.NewLine);
                                note = "password request recorded";
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                status = 500;
                reason = ex.Message.Replace('\r', ' ').Replace('\n', ' ');
                body = new byte[0];
                contentType = "text/plain; charset=utf-8";
            }

            if (status != 200)
            {
                body = Utf8.GetBytes(reason);
            }
            try
            {
                response.StatusCode = status;
                response.StatusDescription = reason;
                response.ContentType = contentType;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception ex)
            {
                note += " (answer failed: " + ex.Message + ")";
            }

            Console.WriteLine(String.Format("{0:HH:mm:ss} {1} {2} user={3} {4} {5}{6}",
                DateTime.Now, request.HttpMethod, path, user, status, reason, note == "" ? "" : " - " + note));
        }

        /// <summary>
        /// Keeps a posted document in the account's inbox as &lt;timestamp&gt;-&lt;seq&gt;-&lt;kind&gt;.xml.
        /// </summary>
        private string keepDocument(Account account, string xml, string kind)
        {
            m_seq++;
            string name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + "-"
                + m_seq.ToString("D4", CultureInfo.InvariantCulture) + "-" + kind + ".xml";
            File.WriteAllText(Path.Combine(userDir(account.User, "inbox"), name), xml, Utf8);
            return "kept inbox/" + name;
        }

        /// <summary>
        /// The oldest (by name) outbox document, moved to sent; when none is left, a document
        /// without ContactInfo, which ends the client's asking.
        /// </summary>
        private byte[] nextReturnDocument(Account account, out string note)
        {
            string[] files = Directory.GetFiles(userDir(account.User, "outbox"), "*.xml");
            XmlDocument doc = new XmlDocument();
            if (files.Length == 0)
            {
                XmlElement root = doc.CreateElement("hhosync");
                doc.AppendChild(root);
                root.AppendChild(doc.CreateElement("UserName")).InnerText = account.User;
                root.AppendChild(doc.CreateElement("AccountTypeName")).InnerText = account.TypeName;
                root.AppendChild(doc.CreateElement("ContactCnt")).InnerText = "0";
                note = "outbox empty";
                return serialize(doc);
            }

            Array.Sort(files, StringComparer.Ordinal);
            string file = files[0];
            byte[] body = File.ReadAllBytes(file);

            string sent = Path.Combine(userDir(account.User, "sent"), Path.GetFileName(file));
            if (File.Exists(sent))
            {
                File.Delete(sent);
            }
            File.Move(file, sent);
            note = "handed out " + Path.GetFileName(file) + ", moved to sent";
            return body;
        }

        private static byte[] serialize(XmlDocument doc)
        {
            return Utf8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + doc.OuterXml);
        }

        /// <summary>
        /// &lt;data&gt;/&lt;user&gt;[/&lt;sub&gt;], made when missing.
        /// </summary>
        private string userDir(string user, string sub)
        {
            string dir = Path.Combine(m_dataDir, user);
            if (sub != null)
            {
                dir = Path.Combine(dir, sub);
            }
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
