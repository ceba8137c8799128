/*
 * Talks to the sync server through form-encoded HTTP POST requests to servlet paths under a base
 * URL. Each request carries the user name and password and, when a file is given, the XML file's
 * contents. The public request methods append a servlet path and call HttpPostRequest. That method
 * builds the body, applies the static proxy settings and hands off to RequestWrapper, which
 * resends on WebException up to a configured count. HttpPostRequest turns HTTP 401, 402 and 403
 * replies into authorization, subscription and forbidden exceptions, and every other failure into
 * HHCCommunicationException. Callers then rethrow the first two and wrap the rest.
 */
namespace IXREFEN.ALRAVIA
{
    using System;
    using System.IO;    
    using System.Net;
    using System.Text;            
    using System.Web;
    using System.Xml;         
    using IXREFEN.ALRAVIA.DomainModel;
    using IXREFEN.ALRAVIA.Shared;
    using IXREFEN.ALRAVIA.Shared.Exceptions;
    using log4net;

    public class HttpManager
    {
        /// <summary>
        /// Relative servlet paths are concatenated directly onto the caller's url with no separator
        /// added, so the base URL must already end with a slash.
        /// </summary>
        private string updateServlet;
        private string returnServlet;
        private string configServlet;
        private string testLoginServlet;
        private string accountStatusServlet;

        /// <summary>
        /// Static, so one proxy configuration is shared by every HttpManager. Null or disabled
        /// means requests go direct.
        /// </summary>
        private static ProxySettings m_proxySettings = null;

        /// <summary>
        /// Used only for resource strings in error messages.
        /// </summary>
        private Addin hho;
        private static readonly ILog log = Connect.logHTTP;        

        public static ProxySettings ProxySetting
        {
            get { return m_proxySettings; }
            set 
            {                
                m_proxySettings = value; 
            }
        }

        /// <summary>
        /// Constructor for HttpManager
        /// </summary>
        public HttpManager()
        {
            initHttpManager();
        }

        public HttpManager(string user, string pwd, string url)
        {
            initHttpManager();
        }
                
        /// <summary>
        /// hho is read once here, so an instance keeps whatever Connect.HHCAddin was at
        /// construction time.
        /// </summary>
        private void initHttpManager()
        {
            this.updateServlet = "servlet/UpdateXMLServlet";
            this.returnServlet = "servlet/ReturnXMLServlet";
            this.configServlet = "servlet/ConfigUpdateXMLServlet";
            this.testLoginServlet = "servlet/TestLoginServlet";
            this.accountStatusServlet = "servlet/AccountStatusServlet";            
            this.hho = Connect.HHCAddin;

        }

        public void updateXmlRequest(string path, string searchPattern, string url, string userName, string pwd)
        {
            log.Debug("\tupdateXmlRequest");
            // fileIndex advances only after a successful upload, so a failed file is sent again on
            // the next pass of the loop.
            int fileIndex = 0;
            // With attemptNo starting at 1 and the check attemptNo >= resendNo, the first failure
            // raises attemptNo to 2 and the file is retried. The second failure raises it to 3 and
            // the method throws. So each file gets at most two uploads, and each of them already
            // includes RequestWrapper's own resends.
            int resendNo = 3;
            string[] filesFrom = Directory.GetFiles(path, searchPattern);
            // the chunks go in the order their names were written in: the first one carries Flush
            Array.Sort(filesFrom, StringComparer.Ordinal);

            int attemptNo = 1;
            string filePath = "";

            // There is no increment clause. Progress depends entirely on the fileIndex++ in the
            // success path.
            for (fileIndex = 0; fileIndex < filesFrom.Length; )
            {
                try
                {
                    filePath = filesFrom[fileIndex];
                    HttpWebResponse response = this.HttpPostRequest(url + updateServlet, userName, pwd, filePath);
                    
                    response.Close();
                    response = null;

                    //mark the file as uploaded
                    Util.deleteFileFromLog(filePath);
                    // Files handled before a later failure have already been passed to
                    // Util.deleteFileFromLog, so a repeated call picks up only what remains
                    // matching searchPattern.
                    fileIndex++;

                    log.Debug(String.Format("\t\tFile number: {0}", fileIndex));
                    // Resetting the counter gives each file its own two attempts, so failures on
                    // one file don't count against the next.
                    attemptNo = 1;                
                }
                catch (IXREFEN.ALRAVIA.Shared.AuthorizationFailedException afe)
                {
                    // Authorization and subscription failures are rethrown as new exceptions with
                    // the same message. These catch clauses come before the general one, so such
                    // failures end the whole upload without any retry.
                    throw new AuthorizationFailedException(afe.Message);
                }
                catch (IXREFEN.ALRAVIA.Shared.SubscriptionExpiredException see)
                {
                    throw new SubscriptionExpiredException(see.Message);
                }
                catch (Exception e)
                {
                    log.Warn(String.Format("Upload attempt {0} of file: {1} failed! Error is: {2}", 
                        attemptNo, Path.GetFileName(filePath), e.Message));

                    attemptNo++;
                    if (attemptNo >= resendNo)
                    {
                        // After the last allowed attempt the upload stops and no later files are
                        // sent.
                        throw new HHCException(e.Message);
                    }
                }
            }
            log.Debug("\t/updateXmlRequest");
        }

        public void returnXmlRequest(string returnXmlFile, string url, string userName, string pwd)
        {
            log.Debug("\treturnXmlRequest");

            HttpWebResponse response = null;
            Stream respStream = null;
            StreamReader respStreamReader = null;
            StreamWriter respStreamWriter = null;            

            try
            {
                // An empty file name makes HttpPostRequest send only credentials. The server's
                // answer body is the XML to save.
                response = this.HttpPostRequest(url + returnServlet, userName, pwd, "");

                // HttpPostRequest never returns null on success, and GetResponse throws for error
                // statuses. So the else branches are reached only by other non-error statuses such
                // as 204, which are logged and leave returnXmlFile untouched.
                if (response != null &&
                    response.StatusCode.Equals(HttpStatusCode.OK))
                {
                    respStream = response.GetResponseStream();
                    respStreamReader = new StreamReader(respStream, 
                        System.Text.Encoding.GetEncoding("utf-8"));
                    // StreamWriter(path) creates or overwrites the file, and it writes UTF-8 text.
                    respStreamWriter = new StreamWriter(returnXmlFile);
                    respStreamWriter.Write(respStreamReader.ReadToEnd());

                    respStreamWriter.Close();
                    respStreamReader.Close();
                    respStream.Close();
                }
                else if (response == null)
                {
                    log.Debug("Server response is null.");
                }
                else
                {
                    log.Debug("Server response is not OK: " + response.StatusDescription);
                }
            }
            catch (IXREFEN.ALRAVIA.Shared.AuthorizationFailedException afe)
            {
                throw new AuthorizationFailedException(afe.Message);
            }
            catch (IXREFEN.ALRAVIA.Shared.SubscriptionExpiredException see)
            {
                throw new SubscriptionExpiredException(see.Message);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                // The resource string is a format with {0} receiving the original error message.
                throw new HHCException(
                    String.Format(Connect.HHCAddin.getResourceString("exception.returnxml.request.failed"),
                    e.Message));
            }
            finally
            {
                if (response != null)
                {
                    response.Close();                    
                }
                response = null;
                respStream = null;
                respStreamReader = null;
                respStreamWriter = null;
            }
            log.Debug("\t/returnXmlRequest");
        }

        /// <summary>
        /// Posts the config XML file when it exists and does nothing otherwise. After a successful
        /// post the file is handed to Util.moveFileToLog, so the same file is not sent twice.
        /// </summary>
        public void configXmlRequest(string configXmlFile, string url, string userName, string pwd)
        {
            try
            {
                log.Debug("\tconfigXmlRequest");
                if (File.Exists(configXmlFile))
                {
                    HttpWebResponse response = this.HttpPostRequest(url + configServlet, userName, pwd, configXmlFile);
                    response.Close();
                    response = null;
                    Util.moveFileToLog(configXmlFile);
                }
            }
            catch (IXREFEN.ALRAVIA.Shared.AuthorizationFailedException afe)
            {
                throw new AuthorizationFailedException(afe.Message);
            }
            catch (IXREFEN.ALRAVIA.Shared.SubscriptionExpiredException see)
            {
                throw new SubscriptionExpiredException(see.Message);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                throw new HHCException(
                    String.Format(hho.getResourceString("exception.configupdate.request.failed"),
                    e.Message));
            }
            log.Debug("\t/configXmlRequest");
        }

        /// <summary>
        /// Returns true only for a 200 reply. Other non-error statuses give false, and failures
        /// surface as exceptions rather than false.
        /// </summary>
        public bool TestLoginRequest(string url, string userName, string userPassword)
        {
            string sRequestUrl = "";
            bool ret = false;
            HttpWebResponse response = null;
            try
            {
                sRequestUrl = url + testLoginServlet;

                response = this.HttpPostRequest(sRequestUrl, userName, userPassword, "");

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    ret = true;
                }
            }
            catch (AuthorizationFailedException afe)
            {
                throw afe;
            }
            catch (SubscriptionExpiredException see)
            {
                throw see;
            }
            catch (Exception ex)
            {
                string sMessage = String.Format("HHC server connection failed for the user: {0}. Server returned : {1} ",
                    userName,  ex.Message);
                throw new Exception(sMessage);
            }
            finally 
            {
                if (response != null)
                {
                    response.Close();
                }
                response = null;
            }

            return ret;
        }


        /// <summary>
        /// On a 200 reply the four account fields are parsed from response headers. On any other
        /// non-error reply the defaults from the DTOAccountStatusResponse constructor are returned.
        /// Every failure, including authorization and subscription ones, is rethrown as a plain
        /// Exception carrying only the message, so callers cannot tell the failure kinds apart by
        /// type.
        /// </summary>
        public DTOAccountStatusResponse AccountStatusRequest(string url, string userName, string userPassword)
        {
            HttpWebResponse response = null; 
            DTOAccountStatusResponse statResponse = new DTOAccountStatusResponse();
            string sRequestUrl = "";

            try
            {
                sRequestUrl = url + accountStatusServlet;

                response = this.HttpPostRequest(sRequestUrl, userName, userPassword, "");

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {                    
                    statResponse.ResponseStatus = HttpStatusCode.OK;
                    // The GlobalUtils converters receive GetResponseHeader's result for each
                    // header name, so the parsing of missing or malformed headers is up to them.
                    statResponse.HHCAccountType = GlobalUtils.GetAccountType(response.GetResponseHeader("accountType"));
                    statResponse.HHCAccountTypeName = GlobalUtils.GetAccountTypeName(response.GetResponseHeader("accountTypeName"));
                    statResponse.HHCAccountTypeStatus = GlobalUtils.GetAccountTypeStatus(response.GetResponseHeader("accountStatus"));
                    statResponse.HHCAccountTypeExpiryDate = GlobalUtils.ConvertFromACTDateFormat(response.GetResponseHeader("accountExpiration"));                                                    
                }

                return statResponse;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
                response = null;
            }

        }

        /// <summary>
        /// Makes a http post request to a url and returns the server response
        /// </summary>
        /// <param name="url">request url</param>
        /// <param name="userName">user name</param>
        /// <param name="userPassword">user password</param>
        /// <param name="xmlFileName">xml file to post, or empty</param>
        private HttpWebResponse HttpPostRequest(string url, string userName, 
            string userPassword, string xmlFileName)
        {
            // response is the successful reply returned to the caller, who must close it.
            // copyResponse is the error reply taken from a WebException, closed in finally below.
            HttpWebResponse response = null;
            HttpWebResponse copyResponse = null;
            StringBuilder postData;
            WebProxy proxy = null;

            try
            {
                //if proxy exists init and set proxy too
                if (HttpManager.ProxySetting != null && HttpManager.ProxySetting.Enabled)
                {
                    // Convert.ToInt16 limits the port to 32767. A larger value throws
                    // OverflowException, which the general catch below reports as a connection
                    // failure.
                    proxy = new WebProxy(HttpManager.ProxySetting.Address,
                        Convert.ToInt16(HttpManager.ProxySetting.Port));

                    if (HttpManager.ProxySetting.AuthorizationRequired)
                    {
                        proxy.Credentials = new NetworkCredential(HttpManager.ProxySetting.ProxyUserName,
                            HttpManager.ProxySetting.ProxyPassword.getDecryptedText());
                    }
                }

                byte[] bytePostData;
                string xmlString = "";

                // The file is parsed and re-serialized through OuterXml, so malformed XML throws
                // before anything is sent. XmlDocument also drops insignificant whitespace by
                // default.
                if (xmlFileName != null && !xmlFileName.Equals(""))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(xmlFileName);
                    xmlString = xmlDoc.OuterXml;
                    xmlDoc = null;
                }

                postData = new StringBuilder();
                // Each value is URL-encoded. For example, user "a b" and password "x&y" give the
                // body user=a+b&password=x%26y.
                postData.Append("user=" + HttpUtility.UrlEncode(userName));
                postData.Append("&password=" + HttpUtility.UrlEncode(userPassword));

                // The xml parameter is added only when a file was loaded, so credential-only calls
                // send exactly two fields.
                if (!xmlString.Equals(""))
                {
                    postData.Append("&xml=" + HttpUtility.UrlEncode(xmlString));
                }

                // Encoded as UTF-8 to match the charset declared in RequestWrapper's Content-Type.
                bytePostData = (new UTF8Encoding()).GetBytes(postData.ToString());

                //send request to server
                response = RequestWrapper(url, proxy, bytePostData);
            }
            catch (WebException we)
            {
                // This WebException arrives after RequestWrapper has used up its resends. Its
                // Response is the server's error reply, or null when no reply came back at all, as
                // with a refused connection or a timeout.
                copyResponse = (HttpWebResponse)we.Response;

                if (copyResponse == null)
                {
                    string warnMessage = string.Format(hho.getResourceString("http.connection.failed"),
                        userName, we.Message);

                    throw new HHCCommunicationException(warnMessage);
                }

                if (copyResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    string msg = ((HttpWebResponse)we.Response).StatusDescription;
                    throw new AuthorizationFailedException(msg);
                }

                if (copyResponse.StatusCode == HttpStatusCode.PaymentRequired)
                {
                    string msg;
                    // Left empty, so SubscriptionExpiredException always gets an empty error
                    // number from here.
                    string errorNumber = "";

                    msg = ((HttpWebResponse)we.Response).StatusDescription;
                    throw new SubscriptionExpiredException(msg, userName, errorNumber);
                }

                if (copyResponse.StatusCode == HttpStatusCode.Forbidden)
                {
                    string msg = ((HttpWebResponse)we.Response).StatusDescription;
                    throw new IXREFEN.ALRAVIA.Shared.ForbiddenException(msg);
                }

                // Any other HTTP error status, such as 500, becomes a generic communication
                // failure.
                string failedMessage = string.Format(hho.getResourceString("http.connection.failed"),
                        userName, we.Message);
                throw new HHCCommunicationException(failedMessage); 
            }
            catch (Exception e)
            {
                string failedMessage = string.Format(hho.getResourceString("http.connection.failed"),
                    userName, e.Message); 
                log.Debug("HHCHttpManager:HttpPostRequest: " + e.Message);
                throw new HHCCommunicationException(failedMessage);
            }
            finally
            {
                // Closing the error reply frees its connection. The success reply is not touched
                // here, because it is returned open.
                if (copyResponse != null)
                {
                    copyResponse.Close();
                }
            }

            return response;
        }


        /// <summary>
        /// Posts the user name with an empty password and returns true on a 200 reply. Any
        /// exception from HttpPostRequest is rethrown to the caller.
        /// </summary>
        public bool RetrievePasswordRequest(string url, string userName)
        {
            HttpWebResponse response = null; 
            string sRequestUrl = "";
            bool ret = false;
            // Unlike the servlet fields, this path starts with a slash and is joined to the base
            // URL as given.
            sRequestUrl = url + "/servlet/GetEmailServlet";

            try
            {
                response = this.HttpPostRequest(sRequestUrl, userName, "", "");

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
                response = null;
            }

            return ret;
        }

      

        /// <summary>
        /// Builds a fresh HttpWebRequest for every attempt, because a request object cannot be sent
        /// twice. Only WebException triggers a resend, and there is no delay between attempts. With
        /// RequestResendAttemptsNo of 2 there are up to 3 sends in total. With 0 or a negative
        /// value there is exactly one. Error replies such as 401 are also WebExceptions here, so
        /// they are resent before HttpPostRequest maps them.
        /// </summary>
        private HttpWebResponse RequestWrapper(string url, WebProxy proxy, byte[] bytePostData) 
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;

            int retryAttemptsNo = 0;
            // Read once per call, so a configuration change takes effect on the next request, not
            // mid-loop.
            int retryConfigValue = ConfigDataValues.RequestResendAttemptsNo;
            bool requestFinishedOk = false;

            while (!requestFinishedOk)
            {
                try
                {
                    request = (HttpWebRequest)WebRequest.Create(url);

                    if (proxy != null)
                    {
                        request.Proxy = proxy;
                        // Requests through a proxy are sent as HTTP/1.0.
                        request.ProtocolVersion = HttpVersion.Version10; 
                    }

                    request.Method = "POST";
                    // ContentLength must be set before GetRequestStream, and it is the byte count
                    // of the UTF-8 body, not its character count.
                    request.ContentLength = bytePostData.Length;
                    request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
                    request.Accept = "*/*";

                    Stream reqStream = request.GetRequestStream();
                    reqStream.Write(bytePostData, 0, bytePostData.Length);
                    reqStream.Flush();
                    reqStream.Close();
                    log.Debug(String.Format("\tRequestWrapper - sent at:{0}", DateTime.Now.ToLongTimeString()));

                    // For error statuses GetResponse throws a WebException instead of returning,
                    // so reaching the next lines means a non-error reply.
                    response = (HttpWebResponse)request.GetResponse();
                    log.Debug(String.Format("\t/RequestWrapper - finished at:{0}", DateTime.Now.ToLongTimeString()));

                    requestFinishedOk = true;
                }
                catch (WebException we)
                {
                    log.Warn(String.Format("\tRequestWrapper - failed at:{0}! Error is:{1}", 
                        DateTime.Now.ToLongTimeString(), we.Message));

                    if (retryAttemptsNo < retryConfigValue)
                    {
                        // an error answer holds its pooled connection until it is closed
                        if (we.Response != null)
                        {
                            we.Response.Close();
                        }
                        retryAttemptsNo++;
                        log.Warn("\tResending ...");  
                    }
                    else
                    {
                        // After the last allowed resend, the exception goes to HttpPostRequest,
                        // which inspects its Response to choose the exception type.
                        throw we; 
                    }                    
                }
            }

            return response;
        }
    }
}
