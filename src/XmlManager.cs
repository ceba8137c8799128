/*
 * Builds the XML files sent to a handheld and applies the XML it returns to Outlook. On the way
 * out, createUpdateXmlFile writes filtered contacts and appointments into one update file, with
 * appointments nested in wrapper ContactInfo elements, and splitUpdateXmlFile cuts that file into
 * timestamped .upl chunks. On the way back, MergeReturnXmlFiles assembles the received record
 * lists into the return file. conflictManager matches the return file against the update file by
 * entry ID and edit time, and updateOutlook writes the return nodes into Outlook items.
 * ExceptionsList is filled while return nodes are applied, and is later read by addNewNodes
 * (through conflictManager) and by updateExceptions.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Office.Interop.Outlook;
using Redemption;
using log4net; 
using IXREFEN.ALRAVIA.DomainModel;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.Shared.Exceptions;
using Exception = System.Exception;

namespace IXREFEN.ALRAVIA
{
    /// <summary>
    /// Holds the upload and download paths, which are fixed in the constructor, plus per-run state:
    /// the items appended from the handheld, the pending exception records and the flush flag used
    /// while splitting. Dispose releases the COM helper created in the constructor.
    /// </summary>
    public class XmlManager : IDisposable
    {
        #region variables
        /// <summary>
        /// Static logger shared by every instance; the level flags below cache its enabled state.
        /// </summary>
        private static readonly ILog log = Connect.logXML; 
        /// <summary>
        /// Set in the constructor after the path fields; if an earlier step throws, the flag stays
        /// false and the guarded debug calls stay silent.
        /// </summary>
        private bool isLogDebug = false;
        private bool isLogWarn = false;
        private string m_updateXmlFilePath;
        private string m_configXmlFilePath;
        private string m_returnXmlFilePath;
        /// <summary>
        /// Outlook items created from handheld nodes of type "N" in append mode. It is created on
        /// first use, so it stays null until such a node is applied.
        /// </summary>
        private ArrayList m_appendedFromHHList;
        /// <summary>
        /// DTOUpdateInfo records: parents for new handheld items and children for recurrence
        /// exceptions. It is created lazily and read by addNewNodes, setNewExceptionsParentID and
        /// updateExceptions.
        /// </summary>
        private ArrayList m_exceptionsList;
        private string m_uploadPath;
        private Addin hhc;
        /// <summary>
        /// Store used together with an entry ID to open existing Outlook items and exceptions.
        /// </summary>
        private String storeID;
        /// <summary>
        /// COM helper whose CompareIDs decides whether an update node and a return node refer to
        /// the same item; it is released in Dispose.
        /// </summary>
        private Redemption.MAPIUtils rdmUtils = null;
        /// <summary>
        /// Reset by splitUpdateXmlFile; getFlush sets it on its first call so that only the first
        /// chunk copies the update file's Flush value.
        /// </summary>
        private bool isXMLFlushed = false;
        /// <summary>
        /// Written into every upload and return header, together with the two constants below.
        /// </summary>
        public const string XMLHEADER_TimeZone = "GMT";
        public const string XMLHEADER_DeviceType = "MWare";
        public const string XMLHEADER_Language = "English";
        #endregion
        
        #region constructor
        /// <summary>
        /// Any failure is logged as a warning and not rethrown, so every field assigned after the
        /// failing step keeps its default: null paths, null rdmUtils, false log flags.
        /// </summary>
        public XmlManager()
        {          
            try
            {
                hhc = Connect.HHCAddin;
                storeID = hhc.AddinSettings.StoreID;
                string appDataPath = Connect.HHCUserAppDataPath;
                // The user data path is concatenated without adding a separator, so it must
                // already end in one: "C:\d\" gives "C:\d\Upload\hhc_update.xml".
                m_uploadPath = appDataPath + "Upload\\";
                m_updateXmlFilePath = m_uploadPath + "hhc_update.xml";
                m_configXmlFilePath = m_uploadPath + "hhc_config.xml";
                m_returnXmlFilePath = appDataPath + "Download\\hhc_return.xml";
                m_appendedFromHHList = null;
                m_exceptionsList = null;
                isLogDebug = log.IsDebugEnabled;
                isLogWarn = log.IsWarnEnabled;
                // Creates the COM object by ProgID; if the class is not registered, this throws
                // into the catch below and rdmUtils stays null.
                rdmUtils = (Redemption.MAPIUtils)Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.J2XMAPIUtils");
            }
            catch (Exception ex)
            {
                log.Warn("Error creating HHOXmlManager: " + ex.Message);
            }
        }
        #endregion

        #region properties
        public String UploadPath
        {
            get { return m_uploadPath; }
        }
        public string UpdateXmlFile
        {
            get { return m_updateXmlFilePath; }
        }

        public string ConfigXmlFile
        {
            get { return m_configXmlFilePath; }
        }

        public string ReturnXmlFile
        {
            get { return m_returnXmlFilePath; }
        }

        /// <summary>
        /// Filled by updateOutlook in append mode, so callers read it after that call.
        /// </summary>
        public ArrayList AppendedFromHHList
        {
            get { return m_appendedFromHHList; }
        }

        /// <summary>
        /// Settable so that callers can replace or clear the pending exception records between
        /// runs.
        /// </summary>
        public ArrayList ExceptionsList
        {
            get { return m_exceptionsList; }
            set { m_exceptionsList = value; }
        }
        #endregion

        //***************************************************************************
        //*********************  START CREATE XML FILE METHODS **********************
        //***************************************************************************
        #region create xml methods
        /// <summary>
        /// create Update xlm file
        /// </summary>
        public void createUpdateXmlFile(SyncMode syncMode, DataFilter dataFilter)
        {
            // Kept null until a writer is opened, so the finally block closes only a writer that
            // exists.
            XmlTextWriter xtw = null;
            try
            {
                if (isLogDebug) log.Debug("createUpdateXmlFile");
                //if we need to send the data on the PDA
                if ((syncMode == SyncMode.eraseDataOnHandheld) || (syncMode == SyncMode.sendAllData))
                {
                    // A full send discards the sync log and every pending upload file first, so
                    // that stale chunks are not sent together with the complete data set.
                    dataFilter.deleteSyncLog(DeleteSyncLogMode.deleteAll);
                    Util.removeUploadFiles(this.UploadPath);
                    if (syncMode == SyncMode.eraseDataOnHandheld)
                    {
                        // Erase mode also switches automatic sync off and, when the toolbar button
                        // exists, shows it as released.
                        hhc.AddinSettings.SyncON = false;
                        if (AddinUI.cmbbtnHHCSyncOn != null) AddinUI.cmbbtnHHCSyncOn.State = Microsoft.Office.Core.MsoButtonState.msoButtonUp;
                    }
                }
                // createFilterResult must run before FilterResult is read, because FilterResult is
                // what the rest of this method writes.
                dataFilter.createFilterResult();
                DataFilterResult allFilterResult = dataFilter.FilterResult;

                int appNumber = 0;
                // Tasks are counted here, but only contacts and appointments are written below;
                // this total feeds only the log line and hasFilterDataToTransmit.
                int numItemsToSync = allFilterResult.ContactsNo + allFilterResult.AppointmentsNo + allFilterResult.TasksNo;
                
                // hasFilterDataToTransmit returns true for every input, so the update file is
                // rewritten on each call.
                if (hasFilterDataToTransmit(syncMode, numItemsToSync))
                {
                    log.Debug(String.Format("\topen xtw writer - syncMode:{0} itemsNo:{1}", syncMode, numItemsToSync));
                    xtw = hhcXmlTextWriter(UpdateXmlFile);
                    // The header's Flush value is "False" only for syncNow and "True" for every
                    // other mode; getFlush later copies it into the first split chunk.
                    string flush = "False";
                    if (syncMode != SyncMode.syncNow)
                    {
                        flush = "True";
                    }
                    // Write the Header Section
                    writeUploadHeader(xtw, flush);

                    // The count elements come right after the header and before any item; a null
                    // list is written as a count of 0.
                    int itemsNo = 0;
                    if (allFilterResult.ContactsList != null)
                    {
                        itemsNo = allFilterResult.ContactsList.Count;
                    }
                    else
                    {
                        itemsNo = 0;
                    }
                    writeUploadCountsElement(xtw, "ContactInfo", itemsNo);
                    if (allFilterResult.AppointmentsList != null)
                    {
                        itemsNo = allFilterResult.AppointmentsList.Count;
                    }
                    else
                    {
                        itemsNo = 0;
                    }
                    writeUploadCountsElement(xtw, "Activity", itemsNo);
                    // Write contacts
                    writeUploadXmlFile(xtw, "ContactInfo", allFilterResult.ContactsList);
                    // Write appointments
                    ArrayList appointments = allFilterResult.AppointmentsList;
                    // appNumber is the number of appointments actually written, and it is stored
                    // as CalendarSent below.
                    appNumber = allFilterResult.AppointmentsList.Count;
                    // The batches of wrapped appointments follow the contacts inside the same
                    // hhosync root.
                    writeUploadAppXmlFile(xtw, "Activity", ref appointments);

                    // Closes the hhosync root that writeUploadHeader left open.
                    writeUploadFooter(xtw);
                    xtw.Flush();
                    xtw.Close();
                }

                // Runs even when no file was written, so the sent counters always reflect the
                // latest filter result.
                updateSentItemsCount(allFilterResult, appNumber);
                if (isLogDebug) log.Debug("/createUploadXmlFile");
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                // Callers receive an HHCException that carries the original message text.
                throw new HHCException(e.Message);
            }
            finally
            {
                // Closes the writer if an exception interrupted the normal path before its Close.
                if (xtw != null)
                {
                    xtw.Close();
                }
                xtw = null;
            }
        }

        /// <summary>
        /// Opens a wrapper ContactInfo with the fixed wrapper ID and the current time as ETime and
        /// CTime, and leaves it open so that appointments nest inside it; writeGhostContactEnd must
        /// close it.
        /// </summary>
        private void writeGhostContactStart(XmlTextWriter xtw)
        {
            // Début :
            xtw.WriteStartElement("ContactInfo", "");
            //attributs
            xtw.WriteAttributeString("ID", "U000000000000000000000000000000000000000000000001");
            // The current time is formatted as a string in the current culture and then converted
            // by GlobalUtils.
            xtw.WriteAttributeString("ETime", GlobalUtils.ConvertToMWareDateFormat(System.DateTime.Now.ToString()));
            xtw.WriteAttributeString("CTime", GlobalUtils.ConvertToMWareDateFormat(System.DateTime.Now.ToString()));
        }
        private void writeGhostContactEnd(XmlTextWriter xtw)
        {
            xtw.WriteEndElement();
        }

        /// <summary>
        /// Appended inside each appointment element: a ContactList holding ID "01", followed by
        /// ScheduledFor and ScheduledBy as siblings at the appointment level.
        /// </summary>
        private void writeContactListElement(XmlTextWriter xtw)
        {
            xtw.WriteStartElement("ContactList", "");
            xtw.WriteElementString("ID", "01");
            xtw.WriteEndElement();
            xtw.WriteElementString("ScheduledFor", "01");
            xtw.WriteElementString("ScheduledBy", "01");
        }

        /// <summary>
        /// The writer is UTF-8, indented by four spaces, and has the XML declaration already
        /// written; it replaces any existing file, and the caller must write the root and close the
        /// writer.
        /// </summary>
        private XmlTextWriter hhcXmlTextWriter(string xmlFile)
        {
            XmlTextWriter xtw = new XmlTextWriter(xmlFile, System.Text.Encoding.UTF8);
            xtw.Formatting = Formatting.Indented;
            xtw.Indentation = 4;
            xtw.WriteStartDocument();
            return xtw;
        }

        /// <summary>
        /// Contacts and tasks come from the filter totals, while calendar comes from the number of
        /// appointments actually written.
        /// </summary>
        private void updateSentItemsCount(DataFilterResult filterResult, int appNumber)
        {
            hhc.AddinSettings.ContactsSent = filterResult.ContactsNo;
            hhc.AddinSettings.CalendarSent = appNumber;
            hhc.AddinSettings.TasksSent = filterResult.TasksNo;
        }

        /// <summary>
        /// Writes each item as one elementName element without ContactList data; a null or empty
        /// list writes nothing.
        /// </summary>
        private void writeUploadXmlFile(XmlTextWriter xtw, string elementName, ArrayList syncItemsList)
        {
            int nItems = 0;
            if (syncItemsList != null)
            {
                nItems = syncItemsList.Count;
            }
            if (nItems > 0)
            {
                HHCDataFilterItem hhco;
                for (int i = 0; i < nItems; i++)
                {
                    hhco = (HHCDataFilterItem)syncItemsList[i];
                    writeUploadElements(xtw, elementName, hhco.itemProperties, false);
                }
                hhco = null;
            }
        }

        /// <summary>
        /// Splits the appointments into batches of 50 and wraps each batch in its own wrapper
        /// ContactInfo. For example, 120 appointments give batches of 50, 50 and 20, and so three
        /// wrappers.
        /// </summary>
        private void writeUploadAppXmlFile(XmlTextWriter xtw, string elementName, ref ArrayList syncItemsList)
        {
            // A null or empty list writes no wrapper at all.
            if (((syncItemsList == null)) || (syncItemsList.Count==0))
            {
                return;
            }
            int nItems = syncItemsList.Count;
            HHCDataFilterItem hhco;
            ArrayList tmpAppList = new ArrayList();
            ArrayList bigList = new ArrayList();
            for (int i = 0; i < syncItemsList.Count; i++)
            {
                hhco = (HHCDataFilterItem)syncItemsList[i];
                if (tmpAppList.Count <= 50)
                {
                    tmpAppList.Add(hhco);
                    // When a batch reaches 50 it is stored and a fresh batch is started, so a
                    // stored batch holds 50 items.
                    if (tmpAppList.Count == 50)
                    {
                        bigList.Add(tmpAppList);
                        tmpAppList = new ArrayList();
                    }
                }
            }
            // Stores the last batch, which holds the remainder after the full batches of 50.
            bigList.Add(tmpAppList);
            ArrayList tmpList = new ArrayList();
            for (int il = 0; il < bigList.Count; il++)
            {
                writeGhostContactStart(xtw);

                tmpList = (ArrayList)bigList[il];

                for (int i = 0; i < tmpList.Count; i++)
                {
                    // true adds the ContactList elements that appointments carry.
                    writeUploadElements(xtw, elementName, ((HHCDataFilterItem)tmpList[i]).itemProperties, true);
                }

                writeGhostContactEnd(xtw);
            }

            hhco = null;
        }

        private void writeUploadCountsElement(XmlTextWriter xtw, string elementName, int nItems)
        {
            string countElement;
            if (elementName.Equals("ContactInfo"))
            {
                countElement = "ContactCnt";
            }
            else if (elementName.Equals("Activity"))
            {
                countElement = "ActivityCnt";
            }
            else if (elementName.Equals("TodoInfo"))
            {
                countElement = "TodoCnt";
            }
            else
            {
                log.Warn(String.Format("unknown element name: {0}", elementName));
                return;
            }
            xtw.WriteElementString(countElement, Convert.ToString(nItems));
        }

        /// <summary>
        /// Returns true for every mode and count.
        /// </summary>
        private bool hasFilterDataToTransmit(SyncMode syncMode, int numItemsToSync)
        {
            return true;
        }

        /// <summary>
        /// Opens the hhosync root and leaves it open for the counts and items that follow;
        /// writeUploadFooter closes it. The Flush value comes from the caller as text.
        /// </summary>
        private void writeUploadHeader(XmlTextWriter xtw, string flush)
        {               
            //Header
            xtw.WriteStartElement("hhosync");
            xtw.WriteElementString("TimeZone", XMLHEADER_TimeZone);
            // DatabaseName carries the Outlook version reported by the add-in.
            xtw.WriteElementString("DatabaseName", hhc.GetOutlookVersion().ToString());
            xtw.WriteElementString("PluginName", hhc.AddinName);
            xtw.WriteElementString("PlugInVersion", hhc.AddinVersion);
            xtw.WriteElementString("DesktopOS", hhc.GetOSName());            
            xtw.WriteElementString("DeviceType",XMLHEADER_DeviceType);
            xtw.WriteElementString("Language", XMLHEADER_Language);
            xtw.WriteElementString("Flush", flush);
        }

        /// <summary>
        /// Opens the hhosync root of the return file. With a connection document, credentials,
        /// device data, ContactCnt and SyncRemaining are copied from the first matching tag, in a
        /// fixed order mixed with the local fields, and tags that are missing are skipped. Without
        /// a connection document, only the local fields are written.
        /// </summary>
        private void writeReturnHeader(XmlTextWriter xtw, XmlDocument tmpReturnXml)
        {
            xtw.WriteStartElement("hhosync");
            if (tmpReturnXml != null)
            {
                XmlNodeList head;
                head = tmpReturnXml.GetElementsByTagName("UserName");
                if (head != null && head.Count > 0)
                {
                    xtw.WriteElementString("UserName", head[0].InnerText);
                }
                head = tmpReturnXml.GetElementsByTagName("AccountTypeName");
                if (head != null && head.Count > 0)
                {
                    xtw.WriteElementString("AccountTypeName", head[0].InnerText);
                }
                head = tmpReturnXml.GetElementsByTagName("Password");
                if (head != null && head.Count > 0)
                {
                    xtw.WriteElementString("Password", head[0].InnerText);
                }
                xtw.WriteElementString("TimeZone", XMLHEADER_TimeZone);
                xtw.WriteElementString("DatabaseName", hhc.GetOutlookVersion().ToString());
                xtw.WriteElementString("PluginName", hhc.AddinName);
                xtw.WriteElementString("PlugInVersion", hhc.AddinVersion);
                xtw.WriteElementString("DesktopOS", hhc.GetOSName());
                xtw.WriteElementString("DeviceType", XMLHEADER_DeviceType);
                head = tmpReturnXml.GetElementsByTagName("HHModel");
                if (head != null && head.Count > 0)
                {
                    xtw.WriteElementString("HHModel", head[0].InnerText);
                }
                head = tmpReturnXml.GetElementsByTagName("HHVersion");
                if (head != null && head.Count > 0)
                {
                    xtw.WriteElementString("HHVersion", head[0].InnerText);
                }
                head = tmpReturnXml.GetElementsByTagName("HHPin");
                if (head != null && head.Count > 0)
                {
                    xtw.WriteElementString("HHPin", head[0].InnerText);
                }
                head = tmpReturnXml.GetElementsByTagName("HHOS");
                if (head != null && head.Count > 0)
                {
                    xtw.WriteElementString("HHOS", head[0].InnerText);
                }                
                xtw.WriteElementString("Language", XMLHEADER_Language);
                head = tmpReturnXml.GetElementsByTagName("ContactCnt");
                if (head!=null && head.Count>0)
                {
                    xtw.WriteElementString("ContactCnt", head[0].InnerText);
                }
                head = tmpReturnXml.GetElementsByTagName("SyncRemaining");
                if (head != null && head.Count > 0)
                {
                    // OuterXml is written raw, so SyncRemaining keeps its attributes and children
                    // exactly as received.
                    xtw.WriteRaw(head[0].OuterXml);
                }
            }
            else
            {
                xtw.WriteElementString("TimeZone", XMLHEADER_TimeZone);
                xtw.WriteElementString("DatabaseName", hhc.GetOutlookVersion().ToString());
                xtw.WriteElementString("PluginName", hhc.AddinName);
                xtw.WriteElementString("PlugInVersion", hhc.AddinVersion);
                xtw.WriteElementString("DesktopOS", hhc.GetOSName());                
                xtw.WriteElementString("DeviceType", XMLHEADER_DeviceType);                
                xtw.WriteElementString("Language", XMLHEADER_Language);                
            }
        }
        
        /// <summary>
        /// Ends the innermost open element, which is the hhosync root at each call site.
        /// </summary>
        private void writeUploadFooter(XmlTextWriter xtw)
        {
            xtw.WriteEndElement();
        }
        /// <summary>
        /// Writes one item element: the schema attributes first, then each string property as a
        /// child element, and the Exceptions list as Date children. Hashtable enumeration order
        /// decides the order of the children. Non-string values are logged and skipped, and null
        /// values are skipped silently.
        /// </summary>
        private void writeUploadElements(XmlTextWriter xtw, string elementName, Hashtable elementProperties, bool isCalledFromApp)
        {
            string tmpKey = "";
            // Start Element
            xtw.WriteStartElement(elementName);

            // Attributes
            writeUploadAttributes(xtw, elementProperties);

            // Properties            
            IDictionaryEnumerator myEnumerator = null;
            // The attribute keys have already been removed from the table by
            // writeUploadAttributes, so they are not written a second time as child elements.
            myEnumerator = elementProperties.GetEnumerator();
            while ( myEnumerator.MoveNext() )
            {
                tmpKey = (string) myEnumerator.Key;
                // The Exceptions value must be an ArrayList of strings; any other type throws from
                // the cast.
                if (tmpKey.Equals("Exceptions"))
                {
                    ArrayList tmpList = (ArrayList) myEnumerator.Value;
                    // Write start Element
                    xtw.WriteStartElement(tmpKey, "");
                    for (int i = 0; i < tmpList.Count; i++)
                    {
                        xtw.WriteElementString("Date", GlobalUtils.NormalizeStringForXML((string)tmpList[i]));
                    }
                    // Write end Element
                    xtw.WriteEndElement();
                }
                else if (myEnumerator.Value is string)
                {
                    xtw.WriteElementString(tmpKey, GlobalUtils.NormalizeStringForXML((string)myEnumerator.Value));
                }
                else if (myEnumerator.Value!=null)
                {
                    log.Warn(String.Format("Wrong type for key {0}: {1} in element {2}", 
                        tmpKey, myEnumerator.Value, elementName));
                }
            }

            // Appointments get their ContactList data before the element is closed.
            if (isCalledFromApp)
            {
                writeContactListElement(xtw);
            }
            // End Element
            xtw.WriteEndElement();
        }

        /// <summary>
        /// Moves each value named in FieldsMap.XMLSchema_Attributes from the table into an
        /// attribute, in array order, and casts each value to string. This changes the caller's
        /// hashtable.
        /// </summary>
        private void writeUploadAttributes(XmlTextWriter xtw, System.Collections.Hashtable elementProperties)
        {

            object attrValue;
            for (int i = 0; i < IXREFEN.ALRAVIA.DomainModel.FieldsMap.XMLSchema_Attributes.Length; i++)
            {
                attrValue = elementProperties[FieldsMap.XMLSchema_Attributes[i]];
                if (attrValue != null)
                {
                    xtw.WriteAttributeString(FieldsMap.XMLSchema_Attributes[i], (string)attrValue);
                    // The removal happens before writeUploadElements starts enumerating the table,
                    // so it does not disturb that enumerator.
                    elementProperties.Remove(FieldsMap.XMLSchema_Attributes[i]);
                }
            }
        }

        /// <summary>
        /// Serializes cfg to ConfigXmlFile and replaces its content. A failure surfaces as an
        /// HHCException and not as a false result.
        /// </summary>
        public Boolean createConfigXmlFile(Config cfg)
        {
            Boolean isOk = true;
            StreamWriter sw = null;
            XmlSerializer xmlSer = null;
            try
            {
                xmlSer = new XmlSerializer(typeof(Config));
                // create config XML file
                sw = new StreamWriter(ConfigXmlFile, false);
                // The StreamWriter is closed in the finally block, which flushes the serialized
                // text to the file.
                xmlSer.Serialize(sw, cfg);
            }
            catch (Exception e)
            {
                isOk = false;
                log.Error(e.Message);
                throw new HHCException(e.Message);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
                sw = null;
                xmlSer = null;
            }
            return isOk;
        }
        #endregion
       
        //***************************************************************************
        //********************  START UPDATE OUTLOOK METHODS ************************
        //***************************************************************************

        # region update outlook methods
        //
        /// <summary>
        /// find the conflicts when Fast Synch is done
        /// search in the return XML file all nodes with contacts and / o meetings and search them in the update.xml file.
        /// If the item that is encountered in Pocket Outlook is also found in the update XML file, follow up checks are
        /// done to detect whether there was a modification in the handheld, or in Pocket Outlook. Depending on the case, 
        /// there are changes in the return or in the update XML files.
        /// </summary>
        public void conflictManager()
        {
            // Both files must exist, otherwise the method returns without changes. The documents
            // are loaded, then checkNodesForConflict edits them and saves them back to the same
            // paths, and finally appends new nodes to the update file.
            log.Debug("\tconflictManager");
            string returnXmlPath = ReturnXmlFile;
            string updateXmlPath = UpdateXmlFile;
            if (!File.Exists(returnXmlPath))
            {
                log.Debug(String.Format("ReturnXML file: {0} does not exist", returnXmlPath));
                return;
            }
            if (!File.Exists(updateXmlPath))
            {
                log.Debug(String.Format("UpdateXML file: {0} does not exist", updateXmlPath));
                return;
            }
            XmlDocument returnDoc;
            XmlDocument updateDoc;
            FileStream fs = null;
            try
            {
                returnDoc = new XmlDocument();
                // Each stream is closed right after loading, because the documents are later saved
                // over these same files.
                fs = new FileStream(returnXmlPath, FileMode.Open);
                returnDoc.Load(fs);
                fs.Close();

                updateDoc = new XmlDocument();
                fs = new FileStream(updateXmlPath, FileMode.Open);
                updateDoc.Load(fs);
                fs.Close();

                //checkNodesForConflict
                String nodeName = "ContactInfo";
                if (isLogDebug) log.Debug("\tcheck for conflict:" + nodeName);
                // Only ContactInfo is checked here; checkNodesForConflict recurses into Activity
                // when wrapper contacts are present.
                checkNodesForConflict(updateDoc, returnDoc, nodeName);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                throw new HHCException(e.Message);
            }
            finally
            {
                returnDoc = null;
                updateDoc = null;
                if (fs != null)
                {
                    fs.Close();
                }
                fs = null;
                log.Debug("\t/conflictManager");
                Util.refreshGC(-1);
            }
        }

        /// <summary>
        /// For each ExceptionsList entry whose ItemType matches elementName, appends an element
        /// with ID "U"+EntryID and BBID "N"+BBID to the update document. Afterwards it raises that
        /// type's count element by the number of nodes added and saves the file once.
        /// </summary>
        private void addNewNodes(XmlDocument updateDoc, XmlDocument returnDoc, String elementName)
        {            
            String fromID, toID;
            bool updated = false;
            String updateXmlPath = UpdateXmlFile;
            int nrAdedNodes = 0;  
            try
            {
                XmlNode newNode;

                // Any element name other than ContactInfo or Activity maps to the task type.
                OlItemType itm = getItemType(elementName);
                if (ExceptionsList != null)
                {
                    for (int i = 0; i < ExceptionsList.Count; i++)
                    {
                        DTOUpdateInfo dto = (DTOUpdateInfo)this.ExceptionsList[i];
                        //items of the other type are written by the other call
                        if (dto.ItemType != itm)
                        {
                            continue;
                        }

                        XmlNode appRoot = null;
                        if (dto.ItemType.Equals(OlItemType.olAppointmentItem))
                        {                            
                            // Every appointment entry first gets its own new wrapper ContactInfo
                            // with the fixed wrapper ID, appended as the last child of the root.
                            XmlElement contactRoot = updateDoc.CreateElement("ContactInfo");
                            XmlAttribute attr = updateDoc.CreateAttribute("ID");
                            attr.Value = "U000000000000000000000000000000000000000000000001";
                            contactRoot.Attributes.Append(attr);
                            appRoot = updateDoc.DocumentElement;
                            appRoot.AppendChild(contactRoot);
                        }
                        toID = "U" + dto.getNewItemsID();
                        fromID = "N" + dto.BBID;
                        if (isLogDebug) log.Debug(String.Format("\tadd New Node : {0}", fromID));
                        //create contact or calendar node
                        newNode = updateDoc.CreateElement(elementName);
                        XmlAttribute attID = updateDoc.CreateAttribute("ID");
                        XmlAttribute attBBID = updateDoc.CreateAttribute("BBID");
                        attID.Value = toID;
                        attBBID.Value = fromID;
                        newNode.Attributes.Append(attID);
                        newNode.Attributes.Append(attBBID);

                        XmlNode root = updateDoc.DocumentElement;                        
                        
                        //if Calendar create also new Contact node
                        if (appRoot != null)
                        {
                            // AppendChild moves a node that already has a parent, so after this
                            // loop newNode sits in the last ContactInfo in document order, which
                            // is the wrapper just appended.
                            XmlNodeList tmpList = updateDoc.GetElementsByTagName("ContactInfo");
                            if (tmpList != null)
                            {
                                for (int il = 0; il < tmpList.Count; il++)
                                {
                                    XmlNode contactNode = tmpList[il];
                                    contactNode.AppendChild(newNode);
                                }
                            }
                        }
                        else
                        {
                            root.AppendChild(newNode);
                        }

                        nrAdedNodes++;
                        updated = true;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure ends the loop but keeps the nodes added before it; those nodes are
                // still counted and saved below.
                log.Warn(e.Message);
            }

            if(updated)
            {
                XmlNode itemNum = this.getItemsCntElement(elementName, updateDoc);
                if (itemNum != null)
                {
                    string tmpStr = itemNum.InnerText;
                    // The count text is parsed and increased: an ActivityCnt of "120" with 2 added
                    // nodes becomes "122".
                    string newStr = String.Format("{0}", Convert.ToInt32(tmpStr) + nrAdedNodes);
                    log.Debug(String.Format("element: {0} old count:{1}; new count:{2}", elementName, tmpStr, newStr));
                    itemNum.InnerText = newStr;
                }
                // Keeps Save from re-indenting the document, so the existing layout is kept.
                updateDoc.PreserveWhitespace = true;
                updateDoc.Save(updateXmlPath);
                updated = false;
            }
        }

        private OlItemType getItemType(String elementName)
        {
            if (elementName == "ContactInfo")
            {
                return OlItemType.olContactItem;
            }
            if (elementName == "Activity")
            {
                return OlItemType.olAppointmentItem;
            }
            return OlItemType.olTaskItem;
        }

        /// <summary>
        /// Returns null when the document has no element with the mapped count name; addNewNodes
        /// checks for that.
        /// </summary>
        private XmlNode getItemsCntElement(string elementName, XmlDocument doc)
        {
            string countElement = "";
            if (elementName.Equals("ContactInfo"))
            {
                countElement = "ContactCnt";
            }
            if (elementName.Equals("Activity"))
            {
                countElement = "ActivityCnt";
            }
            if (elementName.Equals("TodoInfo"))
            {
                countElement = "TodoCnt";
            }
            // An unknown element name leaves the tag empty, and indexing an empty node list
            // returns null.
            return doc.GetElementsByTagName(countElement)[0];
        }

        /// <summary>
        /// For each return node, scans the update nodes with the same name and compares their entry
        /// IDs without the one-letter update-type prefix. When a return node with BBID matches, its
        /// BBID and prefix move to the update node; otherwise ETime decides which side is marked
        /// "U". Changed documents are saved after each return node, and new nodes are added at the
        /// end.
        /// </summary>
        private void checkNodesForConflict(XmlDocument updateDoc, XmlDocument returnDoc, String elementName)
        {
            log.Debug("checkNodesForConflict");
            XmlAttribute attr;
            XmlAttributeCollection attrCollection;
            XmlAttributeCollection tmpCollection;
            XmlNode updNode, retNode;
            XmlAttribute attID;
            XmlAttribute attNID;
            XmlNodeList updList = updateDoc.GetElementsByTagName(elementName); //contact
            XmlNodeList retList = returnDoc.GetElementsByTagName(elementName); //app
            IEnumerator updListEnum = updList.GetEnumerator();
            IEnumerator retListEnum = retList.GetEnumerator();
            String updateEntryID, returnEntryID;
            string idName = "ID";
            bool isUpdated = false;
            bool isUpdatedR = false;
            bool hasActivities = false;
            string retFileName = ReturnXmlFile;
            string updFileName = UpdateXmlFile;
            //iterate all contacts
            //return file
            while (retListEnum.MoveNext())
            {
                try
                {
                    retNode = (XmlNode)retListEnum.Current;
                    tmpCollection = retNode.Attributes;
                    // A return node without ID is compared as an empty string.
                    if (tmpCollection[idName] == null)
                    {
                        returnEntryID = "";
                    }
                    else
                    {
                        // getEntryID strips any "=date" suffix and turns IDs containing "BBID"
                        // into "".
                        returnEntryID = DTOUpdateInfo.getEntryID(tmpCollection[idName].Value);
                    }
                    if (isLogDebug) log.Debug(String.Format("\tSearch ReturnXml: {0}", returnEntryID));
                    while (updListEnum.MoveNext())
                    {
                        updNode = (XmlNode)updListEnum.Current;
                        attrCollection = updNode.Attributes;
                        // The first character is the update type: "U0001AB" and "M0001AB" both
                        // compare as "0001AB".
                        updateEntryID = attrCollection[idName].Value;
                        String updEID = updateEntryID.Substring(1);
                        string retEID;
                        if (returnEntryID != "")
                        {
                            retEID = returnEntryID.Substring(1);
                        }
                        else
                        {
                            retEID = returnEntryID;
                        }
                        if (isLogDebug) log.Debug(String.Format("\tupEID: {0}; retEID: {1}", updEID, retEID));
                        // Any exception in this body, such as a missing ID or ETime attribute,
                        // ends the work on the current return node; it is logged below and the
                        // loop moves on.
                        if (rdmUtils.CompareIDs(updEID, retEID))
                        {
                            if (isLogDebug) log.Debug("\tConflict found: ");
                            if (isLogDebug) log.Debug("\tupdateEntryID: " + updateEntryID);
                            if (isLogDebug) log.Debug("\treturnEntryID: " + returnEntryID);

                            // Appending an attribute whose name is already present replaces the
                            // old one, so the update node's BBID and ID are overwritten in place.
                            attr = tmpCollection["BBID"];
                            if (attr != null)
                            {
                                String BBID = tmpCollection["BBID"].Value;
                                XmlAttribute attUpdBBID = updateDoc.CreateAttribute("BBID");
                                attUpdBBID.Value = BBID;

                                XmlAttribute attUpdID = updateDoc.CreateAttribute(idName);
                                // The update node takes the return node's prefix: a return
                                // "M0001AB" turns update "U0001AB" into "M0001AB".
                                attUpdID.Value = returnEntryID.Substring(0, 1) + updEID;
                                updNode.Attributes.Append(attUpdBBID);
                                updNode.Attributes.Append(attUpdID);
                                isUpdated = true;
                                if (isLogDebug) log.Debug("\tupdated updateNode ");
                                // A BBID match ends the scan for this return node; the Reset below
                                // rewinds the update list for the next one.
                                break;
                            }
                            else
                            {
                                string defaultEID = "U000000000000000000000000000000000000000000000001";
                                // Nodes with the fixed wrapper ID are not compared by time.
                                if ((updateEntryID != defaultEID) && (returnEntryID != defaultEID))
                                {
                                    string eTimeName = "ETime";
                                    XmlAttribute attrETimeU = attrCollection[eTimeName];
                                    XmlAttribute attrETimeR = tmpCollection[eTimeName];
                                    string tmpETimeU = attrETimeU.Value;
                                    string tmpETimeR = attrETimeR.Value;

                                    if (isLogDebug) log.Debug(String.Format("\tupdateETime:{0}; returnETime:{1}", tmpETimeU, tmpETimeR));
                                    DateTime dtU = HHCOutlookItem.convertFromACTDateFormat(tmpETimeU);
                                    DateTime dtR = HHCOutlookItem.convertFromACTDateFormat(tmpETimeR);
                                    if (isLogDebug) log.Debug(String.Format("\tupdateETime:{0}; returnETime:{1}", dtU, dtR));
                                    //if the update XML item is newer than the return XML item
                                    //change the return XML item to "Updated"
                                    if (dtU.CompareTo(dtR) > 0)
                                    {
                                        if (isLogDebug) log.Debug("\treturnXml - set updateType to U");
                                        attID = returnDoc.CreateAttribute(idName);
                                        attID.Value = "U" + returnEntryID.Substring(1);
                                        retNode.Attributes.Append(attID);
                                        isUpdatedR = true;
                                    }
                                    //else (if the return XML is newer)
                                    //Change the update XML item to Updated
                                    if (dtU.CompareTo(dtR) < 0)
                                    {
                                        if (isLogDebug) log.Debug("\tupdateXml - set updateType to U");
                                        attNID = updateDoc.CreateAttribute(idName);
                                        attNID.Value = "U" + updateEntryID.Substring(1);
                                        updNode.Attributes.Append(attNID);
                                        isUpdated = true;
                                    }
                                }
                            }
                        }                        
                    }
                    // Rewinds the update list so that the next return node scans it again from the
                    // start.
                    updListEnum.Reset();
                    if (isUpdatedR)
                    {
                        returnDoc.PreserveWhitespace = true;
                        returnDoc.Save(retFileName);
                        isUpdatedR = false;
                    }
                    if (isUpdated) 
                    {
                        updateDoc.PreserveWhitespace = true;
                        updateDoc.Save(updFileName);
                        isUpdated = false;
                    }

                    XmlNodeList childNodes = null;
                    if ((retNode != null) && (retNode.ChildNodes.Count > 0))
                    {
                        childNodes = retNode.ChildNodes;
                    }
                    // A return node whose first child is Activity is a wrapper, so appointment
                    // conflicts are checked once after the loop.
                    if ((childNodes != null) && (childNodes[0].Name == "Activity"))
                    {
                        hasActivities = true;
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e.Message);
                }
            }
            //one pass over the appointments of all ghost contacts, after the loop: the nodes it adds to the update file would end the loop's enumeration
            if (hasActivities)
            {
                checkNodesForConflict(updateDoc, returnDoc, "Activity");
            }
            //update the update.xml file
            addNewNodes(updateDoc, returnDoc, elementName);
            attr = null;
            retList = null;
            retListEnum = null;
            updList = null;
            updListEnum = null;
            updNode = null;
            retNode = null;
            attrCollection = null;
            tmpCollection = null;
            attID = null;
            attNID = null;
            log.Debug("/checkNodesForConflict");
        }
        //end of checkNodeForConflict      

        /// <summary>
        /// Updating Outlook from return.xml file
        /// </summary>
        public void updateOutlook(bool isAppendFromHHMode)
        {
            // Returns when no return file exists. Load and apply errors are logged and not thrown,
            // and in non-append mode the return file is then moved to the log.
            log.Debug(String.Format("\tupdateOutlook - appendFromHH:{0}", isAppendFromHHMode));
            string returnXmlPath = ReturnXmlFile;
            if (!File.Exists(returnXmlPath))
            {
                return;
            }
            
            XmlDocument retDoc;
            FileStream fs = null;
            try
            {
                retDoc = new XmlDocument();
                fs = new FileStream(returnXmlPath, FileMode.Open);
                retDoc.Load(fs);
                // The stream is closed before the nodes are applied, because the file is moved to
                // the log afterwards.
                fs.Close();

                // Selects every ContactInfo in document order, wrappers included; the appointments
                // inside the wrappers are reached by recursion in updateOutlookFromNodes.
                XmlNodeList contList = retDoc.GetElementsByTagName("ContactInfo");
                updateOutlookFromNodes(contList, isAppendFromHHMode, OlItemType.olContactItem, retDoc);
            }
            catch (Exception e)
            {
                log.Error("\tError update Outlook:" + e.Message);
            }
            if (fs != null)
            {
                fs.Close();
            }
            if (!isAppendFromHHMode)
            {
                Util.moveFileToLog(returnXmlPath);
            }
            fs = null;
            retDoc = null;
            log.Debug("\t/updateOutlook");
        }
       
        /// <summary>
        /// Applies each node by update type. In append mode, only "N" nodes become new Outlook
        /// items and parent records. Otherwise, "N" and "U" are left alone, "D" deletes the item
        /// when DeleteFromOutlook is set, and other valid types modify the item and record their
        /// exception dates. A node whose first child is Activity recurses for its appointments.
        /// </summary>
        private void updateOutlookFromNodes(XmlNodeList itemNodes, bool isAppendFromHHMode, OlItemType itemType, XmlDocument returnDoc)
        {
            log.Debug(String.Format("\t\tupdating Outlook from nodes - Outlook ItemType: {0}", itemType));
            bool recordsReceived = false; 
            XmlNode tmpItemNode;
            XmlAttribute attID, attBBID;
            XmlAttributeCollection tmpAttrCollection;
            HHCOutlookItem hhoItem = null;
            string nodeValue = null;
            string nodeValueBBID = null;
            string updateType = null;
            string entryID = null;
            string entryIdBBID = null;
            HHCMAPIFolder newItemsFolder;
            DTOUpdateInfo parentEx = null;
            try
            {
                // The received counters are updated before any node is applied; the appointment
                // recursion adds its own count.
                updateReceivedItemsCount(isAppendFromHHMode, itemNodes, itemType);

                String categoryNewData = hhc.AddinSettings.NewDataCategory;
                String noCategory = hhc.getNoCategoryString();
                string newItemsItemClass = "";
                string tmpFolderPath = "";
                newItemsFolder = new HHCMAPIFolder();
                log.Debug(String.Format("\t\tItemNodes count: {0}", itemNodes.Count));
                //iterate itemNodes.Count for 
                for (int i = 0; i < itemNodes.Count; i++)
                {
                    tmpItemNode = itemNodes[i];
                    // Cleared per node so that values from the previous node do not carry over.
                    updateType = entryID = entryIdBBID = null;
                    try
                    {
                        tmpAttrCollection = tmpItemNode.Attributes;
                        attID = tmpAttrCollection["ID"];
                        attBBID = tmpAttrCollection["BBID"];
                        if (attID != null)
                        {
                            nodeValue = getAttributeValue(attID);
                            // ID "D00AB" gives update type "D" and entry ID "00AB".
                            updateType = nodeValue.Substring(0, 1);
                            entryID = nodeValue.Substring(1);
                            log.Debug("\t\tEntryID: " + entryID);
                        }
                        if (attBBID!=null)
                        {
                            nodeValueBBID = getAttributeValue(attBBID);
                            // When BBID is also present, its prefix replaces the type: BBID "N17"
                            // makes the type "N" and sets entryIdBBID to "17".
                            updateType = nodeValueBBID.Substring(0, 1);
                            entryIdBBID = nodeValueBBID.Substring(1);
                            log.Debug("\t\tBBID: " + entryIdBBID);
                        }
                        // A node with neither attribute leaves updateType null, so this check
                        // throws; the per-node catch then skips the node.
                        if (!isUpdateTypeValid(updateType))
                        {
                            if (isLogDebug) log.Debug("\t\tupdateFromNode - invalid updateType: " + updateType);
                            throw new HHCException(hhc.getResourceString("exception.updatetype.notvalid"));
                        }

                        // check if the node type is element not test( not text comment e.t.c) 
                        if (!tmpItemNode.NodeType.Equals(XmlNodeType.Element))
                        {
                            //the next nodevalue is a node containg text so we must stop here to continue to
                            //itterate throw the next node expecting an element node                            
                            break;
                        }

                        if (isAppendFromHHMode)
                        {
                            log.Debug("\t\tIsAppendFromNode - true. UpdateType: " + updateType);
                            if (updateType.Equals("N"))
                            {
                                log.Debug("\t\tUpdateType - N");
                                newItemsItemClass = HHCOutlookItem.getMessageClass(itemType);
                                tmpFolderPath = HHCOutlookItem.getNewItemsFolderPath(itemType);
                                // The new-items folder depends on the item type, so it is set
                                // again for each new node.
                                newItemsFolder.setMAPIFolder(tmpFolderPath);
                                log.Debug("\t\tParent");

                                //when update type "N", create new Outlook item and read all 
                                hhoItem = HHCOutlookItem.getHHOItem(newItemsFolder.MAPIFolder.Items.Add(newItemsItemClass));
                                hhoItem.getValuesFromNode(tmpItemNode);
                                // The category is applied unless the setting is empty or equals
                                // the add-in's no-category text.
                                if (!categoryNewData.Equals("") && !categoryNewData.Equals(noCategory))
                                {
                                    hhoItem.Categories = categoryNewData;
                                }
                                // when only the contacts of the sync category go, one from the handheld is one of them
                                if (itemType == OlItemType.olContactItem && !hhc.AddinSettings.SyncAllData) ((HHCOutlookContact)hhoItem).IsSyncable = true;
                                hhoItem.setValuesToOutlook(newItemsFolder);

                                if (m_appendedFromHHList == null)
                                {
                                    m_appendedFromHHList = new ArrayList();
                                }
                                this.m_appendedFromHHList.Add(hhoItem); //new handheld item stored nad returned in returnItemCollection object for generating XML return node correctly

                                // The parent record pairs the new Outlook EntryID with the
                                // handheld BBID. setNewExceptionsParentID uses it to point child
                                // exceptions at the new item, and addNewNodes writes the pair into
                                // the update file.
                                parentEx = DTOUpdateInfo.createParent(hhoItem.EntryID, entryIdBBID, itemType, updateType);

                                if (ExceptionsList == null)
                                {
                                    ExceptionsList = new ArrayList();
                                }
                                ExceptionsList.Add(parentEx);
                            }
                        }
                        else  //when receiving data from the PDA when the syncMode!=addFromPDA
                        {
                            log.Debug("\t\tModified item. IsAppendFromNode - false");
                            //Updating existing item
                            if ((!updateType.Equals("N")) && (!updateType.Equals("U")))   //modified Item  
                            {
                                // The "=date" suffix is stripped from entryID before the item is
                                // opened in storeID.
                                hhoItem = HHCOutlookItem.getHHOItem(DTOUpdateInfo.getEntryID(entryID), storeID);
                                hhoItem.getValuesFromNode(tmpItemNode);
                                //delete parent
                                if (updateType.Equals("D"))
                                {
                                    // Without DeleteFromOutlook, the node's values are read but
                                    // nothing is deleted or saved.
                                    if (hhc.AddinSettings.DeleteFromOutlook)
                                    {
                                        log.Debug("\t\tDelete parent");
                                        hhoItem.deleteItem();
                                    }
                                }
                                else //modified exceptions
                                {
                                    log.Debug("\t\tModified exception");
                                    if (tmpItemNode.ChildNodes != null && tmpItemNode.ChildNodes.Count > 0)
                                    {
                                        for (int j = 0; j < tmpItemNode.ChildNodes.Count; j++)
                                        {
                                            XmlNode tmpChildNode = tmpItemNode.ChildNodes[j];
                                            if (tmpChildNode.Name.Equals("Exceptions"))
                                            {
                                                for (int o = 0; o < tmpChildNode.ChildNodes.Count; o++)
                                                {
                                                    string tmpDataString = tmpChildNode.ChildNodes[o].InnerText;
                                                    // Each Date child becomes an exception record with
                                                    // update type "D" and its text as the original date;
                                                    // createException takes the entry ID and parent BBID
                                                    // from the raw entryID.
                                                    parentEx = DTOUpdateInfo.createException(entryID, entryIdBBID, tmpItemNode, itemType, "D", tmpDataString);
                                                    if (ExceptionsList == null)
                                                    {
                                                        ExceptionsList = new ArrayList();
                                                    }
                                                    ExceptionsList.Add(parentEx);//we store the exceptions for future use
                                                }
                                            }
                                        }
                                    }
                                    log.Debug("\t\tModified item is parent");                                    
                                    hhoItem.setValuesToOutlook(newItemsFolder);
                                }
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // The exception is swallowed, and logged only when warn logging is on, so
                        // one bad node does not stop the rest.
                        if (this.isLogWarn)
                        {
                            log.Warn(String.Format("\tupdatingNode:isAppendFromHHMode {0},Exception:{1}", isAppendFromHHMode, e.Message));
                        }
                    }

                    XmlNodeList childNodes = null;
                    if ((tmpItemNode != null) && (tmpItemNode.ChildNodes.Count > 0))
                    {
                        childNodes = tmpItemNode.ChildNodes;
                    }
                    //if ContactInfo {Activity} call updateOutlookFromNodes()
                    if ((childNodes != null) && (childNodes.Item(0).Name == "Activity"))
                    {
                        updateOutlookFromNodes(childNodes, isAppendFromHHMode, OlItemType.olAppointmentItem, returnDoc);
                    }
                }

                //updating the exceptions for contact and calendar return nodes
                setNewExceptionsParentID(isAppendFromHHMode, itemType);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                // Errors outside the per-node handling reach the caller as an HHCException.
                throw new HHCException(e.Message);
            }
            finally
            {
                if (!isAppendFromHHMode)
                {
                    // In non-append mode the return file is moved to the log once this call ends,
                    // whether or not it succeeded.
                    Util.moveFileToLog(ReturnXmlFile);
                }
                tmpItemNode = null;
                itemNodes = null;
                tmpAttrCollection = null;
                attID = null;
                hhoItem = null;
                log.Debug("\t\t/updating Outlook from nodes");
            }
        }

        /// <summary>
        /// performing updates of the complete exceptions list, including new appts added on the handheld
        /// </summary>
        public void updateExceptions()
        {
            log.Debug("updateExceptions");
            if ((ExceptionsList != null) && (ExceptionsList.Count > 0))
            {
                DTOUpdateInfo dto = null;
                for (int i = 0; i < ExceptionsList.Count; i++)
                {
                    dto = (DTOUpdateInfo)ExceptionsList[i];
                    dto.setException(storeID);//to store ID to determine at other context
                }
            }
            else
            {
                log.Debug("\t\tExceptionsList is null or empty");
            }
            log.Debug("/updateExceptions");
        }

        /// <summary>
        /// In append mode for appointments, gives each child record whose ParentBBID matches a new
        /// parent the entry ID "parentEntryID=OriginalDate". For example, parent "00AB" and
        /// original date "X" give "00AB=X", which getEntryID later strips back to "00AB".
        /// </summary>
        private void setNewExceptionsParentID(bool isAppendFromHHMode, OlItemType itemType)
        {
            try
            {
                if (!isAppendFromHHMode || (itemType != OlItemType.olAppointmentItem))
                {
                    return;
                }
                if ((ExceptionsList != null) && (ExceptionsList.Count > 0))
                {
                    DTOUpdateInfo parent;
                    for (int i = 0; i < ExceptionsList.Count; i++)
                    {
                        parent = (DTOUpdateInfo)ExceptionsList[i];
                        if (parent.IsParent && parent.UpdateType == "N")
                        {
                            // Every child is checked against every new parent, so the work grows
                            // with the square of the list size.
                            for (int j = 0; j < ExceptionsList.Count; j++)
                            {
                                DTOUpdateInfo child = (DTOUpdateInfo)ExceptionsList[j];
                                if (!child.IsParent && child.ParentBBID.Equals(parent.ParentBBID))
                                {
                                    child.EntryID = parent.EntryID + "=" + child.OriginalDate;
                                }
                            }
                        }
                    }

                }
                else
                {
                    log.Debug("\tExceptionsList is null or ExceptionsList.Count = 0");
                }
            }
            catch (Exception e)
            {
                log.Warn("\tError: " + e.Message);
            }
            log.Debug("/setNewExceptionsParentID");
        }

        /// <summary>
        /// Outside append mode, the contacts call sets ContactsReceived to the node count minus the
        /// wrappers and resets CalendarReceived, and each appointment call adds its node count. For
        /// example, 5 ContactInfo nodes of which 2 wrap 50 and 20 appointments give 3 contacts and
        /// 70 appointments. In append mode, all three counters are reset to 0.
        /// </summary>
        private void updateReceivedItemsCount(bool isAppendFromHHNode, XmlNodeList itemNodes, OlItemType itemType)
        {
            //if not the calendar nodes (nested in the contacts nodes)
            if (!isAppendFromHHNode)
            {
                if (itemType.Equals(OlItemType.olContactItem))
                {
                    hhc.AddinSettings.ContactsReceived = itemNodes.Count;
                    hhc.AddinSettings.CalendarReceived = 0;
                    foreach (XmlNode contactNode in itemNodes)
                    {
                        // a ghost contact only carries appointments
                        if (contactNode.FirstChild != null && contactNode.FirstChild.Name == "Activity") hhc.AddinSettings.ContactsReceived--;
                    }
                }
                if (itemType.Equals(OlItemType.olAppointmentItem))
                {
                    // the appointments come in one ghost contact or more
                    hhc.AddinSettings.CalendarReceived += itemNodes.Count;
                }
                if (itemType.Equals(OlItemType.olTaskItem))
                {
                    hhc.AddinSettings.TasksReceived = itemNodes.Count;
                }
            }
            else
            {
                hhc.AddinSettings.ContactsReceived = 0;
                hhc.AddinSettings.CalendarReceived = 0;
                hhc.AddinSettings.TasksReceived = 0;
            }
        }

        /// <summary>
        /// Returns the value of the attribute, or throws an HHCException with the localized
        /// not-found text when the attribute is null.
        /// </summary>
        private String getAttributeValue(XmlAttribute attID)
        {
            if (attID != null)
            {
                return attID.Value;
            }
            else
            {
                if (isLogDebug) log.Debug(String.Format("\tattribute: not found", attID.Name));
                throw new HHCException(hhc.getResourceString("exception.attribute.notfound"));
            }
        }

        /// <summary>
        /// Accepts M, N, D or U in either case; a null value throws from ToUpper.
        /// </summary>
        private bool isUpdateTypeValid(string updateType)
        {
            bool ret = false;
            if (updateType.ToUpper().Equals("M") || updateType.ToUpper().Equals("N")
                || updateType.ToUpper().Equals("D") || updateType.ToUpper().Equals("U"))
            {
                if (isLogDebug) log.Debug("\tUpdateType: " + updateType);
                ret = true;
            }
            return ret;
        }
        #endregion
        //***************************************************************************
        //********************  END UPDATE OUTLOOK METHODS **************************
        //***************************************************************************
        
        /// <summary>
        /// splitting the update.xml file to smaller chunks
        /// </summary>
        public void splitUpdateXmlFile(SyncMode syncMode)
        {
            if (isLogDebug) log.Debug("\tsplit UploadXmlFile ");
            string updFileName = UpdateXmlFile;
            isXMLFlushed = false;
            if (!File.Exists(updFileName))
            {
                return;
            }
            XmlDocument updateDoc = new XmlDocument();
            FileStream fs = new FileStream(updFileName, FileMode.Open, FileAccess.Read);
            try
            {
                // The stream is closed in the finally block even if Load throws, so the file can
                // still be moved to the log.
                updateDoc.Load(fs);
            }
            finally
            {
                fs.Close();
            }
            
            // Appointments are inside wrapper ContactInfo elements, so splitting by ContactInfo
            // also carries them, as part of each wrapper's OuterXml.
            writeSplitXmlFiles(syncMode, "ContactCnt", "ContactInfo", updateDoc); 

            //now we just move the updateXmlFile
            Util.moveFileToLog(UpdateXmlFile);

            updateDoc = null;
            fs = null;
            if (isLogDebug) log.Debug("\t/split UploadXmlFile ");
        }

        /// <summary>
        /// Merging the cennection info and the response files info
        /// </summary>
        public void MergeReturnXmlFiles(ArrayList alReceivedXmlFiles, XmlDocument tmpReturnXml)
        {
            XmlNodeList nlRecords;
            XmlTextWriter xtwRet = null;

            try
            {
                // Opening the writer replaces any existing return file.
                xtwRet = hhcXmlTextWriter(ReturnXmlFile);

                writeReturnHeader(xtwRet, tmpReturnXml);

                xtwRet.Flush();

                for (int i = 0; i < alReceivedXmlFiles.Count; i++)
                {
                    nlRecords = (XmlNodeList)alReceivedXmlFiles[i];
                    for (int k = 0; k < nlRecords.Count; k++)
                    {
                        xtwRet.WriteRaw(nlRecords[k].OuterXml);
                    }
                }
                writeUploadFooter(xtwRet);
                xtwRet.Flush();
                xtwRet.Close();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                // Prefers the inner exception's message, when there is one, for the HHCException.
                throw new HHCException(e.InnerException != null ? e.InnerException.Message : e.Message);
            }
            finally
            {
                xtwRet = null;
            }
        }

        /// <summary>
        /// On its first call after a reset, returns the Flush text of the update file's root; later
        /// calls return "false". A root without a Flush child makes this throw.
        /// </summary>
        private string getFlush(XmlDocument updateDoc)
        {
            if (!isXMLFlushed)
            {
                string flush = updateDoc.DocumentElement["Flush"].InnerText;
                isXMLFlushed = true;
                return flush;
            }
            else
            {
                return "false";
            }
        }

        /// <summary>
        /// Walks the items and opens a new .upl file each time next is set. Each file gets a
        /// header, a count element and the raw items. A file is closed when it holds
        /// MAX_SyncItemsPerFile items, at the last item, or when its stream passes 65536 bytes.
        /// With a limit of 100 and 250 items, the files hold 100, 100 and 50.
        /// </summary>
        private void writeSplitXmlFiles(SyncMode syncMode, string elementName, string elementInfo, XmlDocument updateDoc)
        {
            string splitDatestring = "ddMMyy_HHmmssffff";
            log.Debug(String.Format("\twriteSplitXmlFiles: {0}:{1}", 
                elementInfo, DateTime.Now.ToString(splitDatestring)));
            int dataPerLog = Constants.MAX_SyncItemsPerFile;
            int fileLog=1;
            XmlNodeList itemsList;
            XmlTextWriter xtwSplit = null;
            XmlNode tmpItem;
            DateTime now;
            string flush;
            string tmpCountStr;
            int totalCount, tmpCount, x;
            bool next;
            int itemsNo, nrItemsSplit;
            string fileName;
            try
            {
                flush = getFlush(updateDoc);                

                tmpCountStr = updateDoc.DocumentElement[elementName].InnerText;
                // Convert.ToInt16 accepts counts up to 32767; a larger count throws and is
                // rethrown as an HHCException.
                totalCount = Convert.ToInt16(tmpCountStr);
                itemsList = updateDoc.GetElementsByTagName(elementInfo);
                tmpCount = 1;
                nrItemsSplit = 1;
                next = true;
                itemsNo = itemsList.Count;
                // Full-send modes with no items still write one file: itemsList[0] is null, so the
                // file gets only a header and a count of 0, and it is closed at x == 0.
                if ((syncMode == SyncMode.eraseDataOnHandheld) || (syncMode == SyncMode.sendAllData))
                {
                    if (itemsNo == 0)
                    {
                        itemsNo = 1;
                    }
                }
                for (x = 0; x < itemsNo; x++)
                {
                    if (next)
                    {
                        if (fileLog != 1)
                        {
                            // Only the first file keeps the header's Flush value; every later file
                            // says "False".
                            flush = "False";
                        }
                        // the items this chunk holds: up to dataPerLog of those not yet written
                        tmpCount = Math.Min(dataPerLog, itemsList.Count - x);
                        log.Debug(String.Format("\t\tElements per log: {0}", tmpCount));
                        now = DateTime.Now;
                        // The name is a timestamp down to ten-thousandths of a second; the loop
                        // below retries until no file with that name exists.
                        fileName = String.Format("{0}{1}.upl", UploadPath, now.ToString(splitDatestring));
                        while (File.Exists(fileName))
                        {
                            fileName = String.Format("{0}{1}.upl", UploadPath, DateTime.Now.ToString(splitDatestring));
                        }
                        log.Debug("\t\t/" + fileName);
                        xtwSplit = hhcXmlTextWriter(fileName);
                        writeUploadHeader(xtwSplit, flush);

                        writeUploadCountsElement(xtwSplit, elementInfo, tmpCount);
                        next = false;
                    }
                    tmpItem = itemsList[x];
                    if (tmpItem != null)
                    {
                        // Items are copied raw, so attributes and nested appointments stay
                        // unchanged.
                        xtwSplit.WriteRaw(tmpItem.OuterXml);
                    }
                    if ((nrItemsSplit == dataPerLog) || (x==(itemsNo-1)) || xtwSplit.BaseStream.Length>65536)
                    {
                        next = true;
                        fileLog++;
                        nrItemsSplit = 1;
                        // Closing the writer also ends the open hhosync root; the next iteration
                        // opens a fresh file.
                        xtwSplit.Close();
                    }
                    else
                    {
                        nrItemsSplit++;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                throw new HHCException(e.InnerException != null ? e.InnerException.Message : e.Message);
            }
            finally
            {
                tmpItem = null;
                if (xtwSplit != null)
                {
                    // Closes a file left open by an exception.
                    xtwSplit.Close();
                }
                xtwSplit = null;
                itemsList = null;
                log.Debug(String.Format("\t/writeSplitXmlFiles: {0}", DateTime.Now.ToString(splitDatestring)));
            }
        }
        //***************************************************************************
        //********************  START CLEANUP METHODS ********************
        //***************************************************************************
        #region cleanup methods        
        public void Dispose()
        {
            // Drops both lists, then lets the COM helper clean up before its reference is
            // released.
            m_appendedFromHHList = null;
            m_exceptionsList = null;
            if (rdmUtils != null)
            {
                rdmUtils.Cleanup();
            }
            Util.disposeCOMObject(rdmUtils);
        }

        /// <summary>
        /// A pending change for one item. A parent (IsParent) describes an item that was new on the
        /// handheld, with its Outlook EntryID and BBID. A child describes a recurrence exception,
        /// with the parent entry ID, its original date and the node that holds its values.
        /// Instances come only from the two factory methods.
        /// </summary>
        private class DTOUpdateInfo
        {
            #region variables
            private string m_updateType;
            private string m_entryID;
            private string m_parentBBID;
            private System.Xml.XmlNode m_propertiesNode;
            private bool m_isParent;
            private OlItemType m_itemType;
            private string m_originalDate;
            private string m_bbID;
            private static readonly ILog log = Connect.logAddin;
            #endregion

            #region constructor
            /// <summary>
            /// Starts every string at "" so that comparisons and concatenations never meet null.
            /// </summary>
            private DTOUpdateInfo()
            {
                m_updateType = "";
                m_entryID = "";
                m_parentBBID = "";
                m_propertiesNode = null;
                m_originalDate = "";
                m_bbID = "";
            }
            #endregion

            #region properties
            public string UpdateType
            {
                get { return m_updateType; }
                set { m_updateType = value; }
            }

            public string EntryID
            {
                get { return m_entryID; }
                set { m_entryID = value; }
            }            

            public string ParentBBID
            {
                get { return m_parentBBID; }
                set { m_parentBBID = value; }
            }
            public string BBID
            {
                get { return m_bbID; }
                set { m_bbID = value; }
            }
            public XmlNode PropertiesNode
            {
                get { return m_propertiesNode; }
                set { m_propertiesNode = value; }
            }
            public bool IsParent
            {
                get { return m_isParent; }
                set { m_isParent = value; }
            }

            public OlItemType ItemType
            {
                get { return m_itemType; }
                set { m_itemType = value; }
            }

            public string OriginalDate
            {
                get { return m_originalDate; }
                set { m_originalDate = value; }
            } 
            #endregion

            #region methods
            /// <summary>
            /// The BBID is stored both as ParentBBID, which setNewExceptionsParentID matches
            /// children against, and as BBID, which addNewNodes writes out.
            /// </summary>
            public static DTOUpdateInfo createParent(string entryID, string bbID, OlItemType itemType, String updateType)
            {
                DTOUpdateInfo dto = new DTOUpdateInfo();
                dto.EntryID = entryID;
                dto.ParentBBID = bbID;
                dto.BBID = bbID;
                dto.ItemType = itemType;
                dto.IsParent = true;
                dto.UpdateType = updateType;
                log.Debug(String.Format("createParent: IsParent: {0}, EntryID: {1}, ParentBBID: {2}, OriginalDate: {3}", 
                    dto.IsParent, dto.EntryID, dto.ParentBBID, dto.OriginalDate));
                return dto;
            }
            /// <summary>
            /// EntryID and ParentBBID are both derived from the raw exception ID, so an ID
            /// containing "BBID" gets an empty EntryID and a non-empty ParentBBID.
            /// </summary>
            public static DTOUpdateInfo createException(string exceptionEntryID, string bbID, XmlNode propertiesNode,
                OlItemType itemType, string updateType, string originalDateString)
            {
                DTOUpdateInfo dto = new DTOUpdateInfo();
                log.Debug(String.Format("createException: exceptionEntryID: {0}, bbID: {1}", exceptionEntryID, bbID));
                dto.EntryID = getEntryID(exceptionEntryID);
                dto.ParentBBID = dto.getParentBBID(exceptionEntryID);
                dto.OriginalDate = originalDateString;
                dto.PropertiesNode = propertiesNode;
                dto.ItemType = itemType;
                dto.IsParent = false;
                dto.BBID = bbID;
                dto.UpdateType = updateType;
                log.Debug("/createException");
                return dto;
            }

            /// <summary>
            /// Returns "" when there is no "=" or no "BBID"; otherwise returns the text between
            /// index 4 and the last "=". For example, "BBID17=X" gives "17".
            /// </summary>
            private string getParentBBID(string entryID)
            {
                int idx = 0;
                string separator = "=";
                idx = entryID.Trim().LastIndexOf(separator);

                if (idx < 0){
                    return "";
                }
                if (entryID.IndexOf("BBID") >= 0)
                {
                    return entryID.Substring(4, idx-4);
                }
                else
                {
                    return "";
                }
            }
            /// <summary>
            /// Returns the text after the last "=", or "" when "=" is missing or first: "00AB=X"
            /// gives "X".
            /// </summary>
            public static string getOriginalDate(string entryID)
            {
                int idx = 0;
                string separator = "=";
                idx = entryID.Trim().LastIndexOf(separator);

                String origDate = entryID.Substring(idx+1);
                if (idx > 0)
                {
                    return origDate;
                }
                else
                {
                    return "";
                }
            }

            /// <summary>
            /// An ID without "=" is returned unchanged, and any ID containing "BBID" becomes "".
            /// Otherwise the text before the last "=" is kept: "00AB=X" gives "00AB".
            /// </summary>
            public static string getEntryID(string eid)
            {
                int idx=0;
                string separator = "=";
                idx = eid.Trim().LastIndexOf(separator);
                
                if (idx < 0){
                    log.Debug("\tEntryID: " + eid);
                    return eid;
                }
                int bbidIndex = eid.IndexOf("BBID");
                if (bbidIndex >= 0)
                {
                    log.Debug("\tEntryID is empty string ");
                    return "";
                }
                string eidR = eid.Substring(0, idx);
                log.Debug("\tEntryID: " + eidR);
                return eidR;
            }

            public String getNewItemsID()
            {
                return this.EntryID;
            }

            /// <summary>
            /// Parents are ignored. Child records are dispatched by update type N, M or D, and
            /// other types are logged. Errors, including those from opening the item, are logged as
            /// warnings.
            /// </summary>
            public void setException(String storeID)
            {
                log.Debug("setException");
                try
                {
                    if (!this.IsParent)
                    {
                        if (this.UpdateType == "N")
                        {
                            setNewException(storeID);
                        }
                        else if (this.UpdateType == "M")
                        {
                            setModifiedException(storeID);
                        }
                        else if (this.UpdateType == "D")
                        {
                            setDeletedException(storeID);
                        }
                        else
                        {
                            log.Warn("Unsupported Update Type: " + UpdateType);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Warn("\t\tError setting exceptions values: " + e.Message);
                }
                log.Debug("/setException");
            }

            /// <summary>
            /// Opens the parent appointment by its stripped EntryID, takes the occurrence at
            /// OriginalDate, applies the stored node's values and saves it. An occurrence that does
            /// not exist is logged as a warning.
            /// </summary>
            private void setNewException(String storeId)
            {
                log.Debug("\tsetNewException");
                DateTime origDate;
                HHCOutlookAppointment hhoAppointment = null;
                RecurrencePattern rp = null;
                // Errors opening the parent are not caught here and reach setException's catch.
                hhoAppointment = (HHCOutlookAppointment)HHCOutlookItem.getHHOItem(getEntryID(this.EntryID), storeId);
                rp = hhoAppointment.AppointmentItem.GetRecurrencePattern();
                origDate = HHCOutlookItem.convertFromACTDateFormat(this.OriginalDate);
                try
                {
                    log.Debug(String.Format("\t\tGetOccurrence - New exception: {0}", origDate));
                    HHCOutlookAppointment exception = new HHCOutlookAppointment(rp.GetOccurrence(origDate));
                    //get all the exception values
                    exception.getValuesFromNode(this.m_propertiesNode);
                    exception.setValuesToOutlook(null);
                    exception.AppointmentItem.Save();
                }
                catch
                {
                    log.Warn(String.Format("\t\tAppointment on {0} does not exist.", origDate));
                }
                Util.disposeCOMObject(rp);
                log.Debug("\t/setNewException");
            }

            /// <summary>
            /// Opens the parent appointment and deletes its occurrence at OriginalDate; a missing
            /// occurrence, or any other error, is logged as a warning.
            /// </summary>
            private void setDeletedException(String storeId)
            {
                log.Debug("\tdeleteException ");
                try
                {
                    HHCOutlookItem hhoItem = null;
                    HHCOutlookAppointment hhoAppointment = null;
                    RecurrencePattern rp = null;
                    hhoItem = HHCOutlookItem.getHHOItem(this.EntryID, storeId);
                    hhoAppointment = (HHCOutlookAppointment)hhoItem;
                    rp = hhoAppointment.AppointmentItem.GetRecurrencePattern();
                    DateTime origDate = HHCOutlookItem.convertFromACTDateFormat(this.OriginalDate);
                    try
                    {
                        log.Debug(String.Format("\t\tGetOccurrence - Delete exception: {0}", origDate));
                        HHCOutlookAppointment exception = new HHCOutlookAppointment(rp.GetOccurrence(origDate));
                        exception.deleteItem();
                    }
                    catch
                    {
                        log.Warn(String.Format("\t\tAppointment on {0} does not exist.", origDate));
                    }
                    Util.disposeCOMObject(rp);
                }
                catch (Exception e)
                {
                    log.Warn("\t\tError deleting exceptions: " + e.Message);
                }
                log.Debug("\t/deleteException ");
            }

            /// <summary>
            /// Only appointment records are handled. The existing exceptions are scanned for an
            /// exact OriginalDate match, and each match gets the stored node's values and is saved.
            /// </summary>
            private void setModifiedException(String storeId)
            {
                log.Debug("\tsetModifiedException");
                HHCOutlookItem hhoItem=null;
                HHCOutlookAppointment hhoAppointment = null;
                RecurrencePattern rp = null;                
                DateTime origDate = HHCOutlookItem.convertFromACTDateFormat(this.OriginalDate);
                try
                {
                    if (this.ItemType == OlItemType.olAppointmentItem)
                    {
                        hhoItem = HHCOutlookItem.getHHOItem(this.EntryID, storeId);
                        hhoAppointment = (HHCOutlookAppointment)hhoItem;
                        rp = hhoAppointment.AppointmentItem.GetRecurrencePattern();
                        // Outlook's Exceptions collection is indexed from 1, so the loop runs from
                        // 1 through Count.
                        for (int i = 1; i <= rp.Exceptions.Count; i++)
                        {
                            // The comparison is exact DateTime equality against the converted
                            // OriginalDate.
                            if (rp.Exceptions[i].OriginalDate == origDate)
                            {
                                log.Debug(String.Format("\t\tException found: {0}", origDate));
                                HHCOutlookAppointment exception = new HHCOutlookAppointment(rp.Exceptions[i].AppointmentItem);
                                exception.getValuesFromNode(this.m_propertiesNode);
                                exception.setValuesToOutlook(null);
                                exception.AppointmentItem.Save();
                            }
                        }
                        Util.disposeCOMObject(rp);
                    }
                }
                catch(Exception e)
                {
                    log.Debug("\tError updating exception: " + e.Message);
                }
                log.Debug("\t/setModifiedException");
            }
            #endregion
        }
        #endregion
        //***************************************************************************
        //********************  END CLEANUP METHODS **************************
        //***************************************************************************
    }
}
