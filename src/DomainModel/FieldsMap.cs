/*
 * Reads an XML field-map configuration and turns it into two lookups that other code reads through
 * its properties: an ordered list of DTOFieldInfo entries, one per accepted "field" element, and a
 * table from each field's bbname to the choices it offers. The constructor does all the work by
 * calling readFieldsMapConfig once, so both collections are complete, or empty after a failure, as
 * soon as the object exists. Any entry with the same bbname as an earlier one is rejected before
 * it reaches either collection. DTOFieldInfo applies the display-name and default-value fallbacks
 * to each entry as it is built. The public string constants give element and attribute names
 * shared with other code.
 */
using System;
using System.Xml;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using log4net;
using IXREFEN.ALRAVIA.Shared;

namespace IXREFEN.ALRAVIA.DomainModel 
{
    /// <summary>
    /// read FieldMap config file and create the ArrayList with mapped field objects.
    /// </summary>
    public class FieldsMap 
    {
        /// <summary>
        /// Shared add-in logger. Every failure in this class is logged rather than thrown, except
        /// the missing-file case, which also shows a message box.
        /// </summary>
        private static readonly log4net.ILog log = Connect.logAddin;

        /// <summary>
        /// Groups nine of the mapped field names below. The constants are compile-time values, so
        /// this static array can refer to constants declared after it.
        /// </summary>
        public static string[] XMLSchema_Attributes = new string[] { AFN_ID, AFN_BBID, AFN_ETime, AFN_CTime, AFN_Folder, AFN_StartTime, AFN_DurationMins, AFN_Timeless, AFN_IsException };

        public const string CF_StartElement = "hhosync";
        public const string CF_TimeZone = "TimeZone";
        public const string CF_PluginName = "PluginName";
        public const string CF_PluginVersion = "PlugInVersion";
        public const string CF_Language = "Language";
        public const string CF_Flush = "Flush";
        public const string CF_ContactCnt = "ContactCnt";
        public const string CF_ActivityCnt = "ActivityCnt";
        public const string CF_TodoCnt = "TodoCnt";
        public const string CF_DatabaseName = "DatabaseName";
        public const string CF_DesktopOS = "DesktopOS";
        public const string CF_DeviceType = "DeviceType";
        public const string CF_AccTypeName = "AccountTypeName";
        public const string CF_UserName = "UserName";
        public const string CF_Password = "Password";
        public const string CF_HHModel = "HHModel";
        public const string CF_HHVersion = "HHVersion";
        public const string CF_HHPin = "HHPin";
        public const string CF_HHOS = "HHOS";
        public const string CF_SyncRemaining = "SyncRemaining";
        public const string CF_ContactInfo = "ContactInfo";
        public const string CF_ActivityInfo = "Activity";
        public const string CF_TodoInfo = "TodoInfo";

        public const string CF_DateTimeFormat = "yyyy-M-dT1H-m-s-000";

        /// <summary>
        /// mapped field names 
        /// </summary>
        public const string AFN_ID = "ID";
        public const string AFN_BBID = "BBID";
        public const string AFN_ETime = "ETime";
        public const string AFN_CTime = "CTime";
        public const string AFN_Folder = "Folder";
        public const string AFN_StartTime = "StartTime";
        public const string AFN_Timeless = "Timeless";
        public const string AFN_IsException = "IsException";
        public const string AFN_Phone = "Phone";
        public const string AFN_Phone_Ext = "Ext";
        public const string AFN_Type = "Type";
        public const string AFN_AlarmOn = "AlarmOn";
        public const string AFN_Details = "Details";
        public const string AFN_Priority = "Priority";
        public const string AFN_Regarding = "Regarding";
        public const string AFN_Public = "Public";
        public const string AFN_Recurring = "Recurring";
        public const string AFN_DOW = "DOW";
        public const string AFN_DOM = "DOM";
        public const string AFN_WOM = "WOM";
        public const string AFN_MOY = "MOY";
        public const string AFN_Frequency = "Frequency";
        public const string AFN_Exceptions = "Exceptions";
        public const string AFN_Date = "Date";
        public const string AFN_BillingInformation = "BillingInformation";
        public const string AFN_Mileage = "Mileage";
        public const string AFN_BusyStatus = "BusyStatus";
        public const string AFN_DurationMins = "DurationMins";
        public const string AFN_LeadTimeMins = "LeadTimeMins";
        public const string AFN_EndTime = "EndTime";
        public const string AFN_Location = "Location";
        public const string AFN_Status = "Status";
        public const string AFN_Cleared = "Cleared";
        public const string AFN_ReminderTime = "ReminderTime";
        public const string AFN_ActualWork = "ActualWork";
        public const string AFN_DateCompleted = "DateCompleted";
        public const string AFN_DueDate = "DueDate";
        public const string AFN_Role = "Role";
        public const string AFN_PercentComplete = "PercentComplete";
        public const string AFN_TotalWork = "TotalWork";

        /// <summary>
        /// DTOFieldInfo entries in the order their "field" elements appear in the file, with RecNo
        /// counting from 1.
        /// </summary>
        private ArrayList m_alMappedFieldsList;
        /// <summary>
        /// Maps each bbname to an ArrayList of choice strings. A name can appear only once because
        /// Hashtable.Add rejects duplicates.
        /// </summary>
        private Hashtable m_htFieldsOptions;
        /// <summary>
        /// Add-in object, used here only to get the placeholder string for fields that list no
        /// choices.
        /// </summary>
        private Addin hho;
        /// <summary>
        /// Replaced in the constructor. Its enum name decides which config file is read.
        /// </summary>
        private AccountTypeName m_accTypeName = AccountTypeName.BBPro;

        /// <summary>
        /// FieldsMap constructor
        /// </summary>
        /// <param name="accTypeName"></param>
        public FieldsMap(AccountTypeName accTypeName) 
        {
            // Any exception escaping setup or reading is logged as a warning, so a caller always
            // gets an object, possibly with empty collections.
            try
            {
                // Both collections are created before reading so the properties never return null,
                // even when the config file is missing.
                m_alMappedFieldsList = new ArrayList();
                m_htFieldsOptions = new Hashtable();
                hho = Connect.HHCAddin;
                m_accTypeName = accTypeName;

                // Must run after hho is assigned, because reading asks it for the placeholder
                // string.
                readFieldsMapConfig();
            }
            catch (System.Exception e)
            {
                log.Warn(e.Message);

            }
        }
        #region Public Methods
        /// <summary>
        /// reads the field map configuration file for the account type
        /// </summary>
        private void readFieldsMapConfig()
        {
            log.Debug("reading fieldMap configuration...");

            string configFilePath = "";

            // Enum names beginning with "WM" select the separate wmfieldmap.config. Every other
            // account type uses fieldmap.config, and both are looked up in the install directory.
            if (((object)m_accTypeName).ToString().StartsWith("WM"))
            {
                configFilePath = Connect.HHCInstallDir + "wmfieldmap.config";
            }
            else
            {
                configFilePath = Connect.HHCInstallDir + "fieldmap.config";
            }

            // When the file is missing, the method returns early and leaves both collections
            // empty.
            if (!System.IO.File.Exists(configFilePath))
            {
                log.Warn("Error reading field map configuration. File: " + configFilePath + " was not found!");
                MessageBox.Show("HHCFieldsMap.GetFieldsMapConfig: Fieldmap config file can not be found.", "Handheld Contact for Outlook", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            XmlDocument xmlDoc = null;
            System.IO.FileStream fs = null;
            XmlNodeList mappedFieldNodeList = null;
            XmlNodeList tmpNodeList = null;
            ArrayList tempULStringList = null;

            try
            {
                xmlDoc = new XmlDocument();
                // With no resolver, loading does not fetch external resources such as DTDs or
                // entities named in the file.
                xmlDoc.XmlResolver = null;
                fs = new System.IO.FileStream(configFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                // Load config settings in Xml
                xmlDoc.Load(fs);
                // Closed as soon as the document is in memory. The finally block closes it again
                // to cover a Load failure. A second Close on a FileStream has no effect.
                fs.Close();

                mappedFieldNodeList = xmlDoc.GetElementsByTagName("field");
                // The root element must have an "options" child. If it is absent, this line
                // throws, the outer catch logs it, and no fields are read at all.
                XmlNodeList fieldOptionsNL = xmlDoc.DocumentElement["options"].ChildNodes;
                IEnumerator ienum = mappedFieldNodeList.GetEnumerator();
                XmlNode xnode;
                XmlAttributeCollection attrib;
                XmlAttributeCollection attribOptions;
                string bbFieldName;
                string defaultUserName = "";
                string defaultOlFieldName = "";
                string fldValue;
                // Used as the single choice for any field element that has no child nodes.
                string DoNotMapString = hho.getDoNotMapString();
                DTOFieldInfo fieldInfo;
                // Counts only the fields that were stored, so skipped or rejected elements leave
                // no gaps in RecNo.
                int recNo = 0;

                while (ienum.MoveNext())
                {
                    // The per-field catch lets one bad element be logged and skipped while the
                    // loop carries on with the rest.
                    try
                    {
                        xnode = (XmlNode)ienum.Current;

                        attrib = xnode.Attributes;// get the attributes of this node
                        // A missing bbname attribute makes this line throw, so that element is
                        // skipped through the inner catch.
                        bbFieldName = attrib["bbname"].Value;//field name which will be set on HHC master or client
                        // Reset for each field so a default from an earlier field does not carry
                        // over.
                        defaultOlFieldName = "";

                        if (bbFieldName != null)
                        {
                            if (attrib["defaultUserName"] != null)
                            {
                                defaultUserName = attrib["defaultUserName"].Value;
                            }
                            else
                            {
                                defaultUserName = "";
                            }

                            tmpNodeList = xnode.ChildNodes;
                            tempULStringList = new ArrayList();

                            // Example: a field element with no children gets the list holding only
                            // the placeholder string, and its default value stays empty.
                            if (tmpNodeList.Count == 0)
                            {
                                tempULStringList.Add(DoNotMapString);
                            }
                            else
                            {
                                for (int i = 0; i < tmpNodeList.Count; i++)
                                {
                                    fldValue = tmpNodeList[i].InnerText;
                                    attribOptions = tmpNodeList[i].Attributes;
                                    // If more than one child is marked default="true", the last
                                    // one wins.
                                    if (attribOptions["default"] != null && attribOptions["default"].Value.Equals("true"))
                                    {
                                        defaultOlFieldName = fldValue;
                                    }
                                    // Replace options values in field map comboOptions in field values
                                    if (fldValue.Equals("options"))
                                    {

                                        for (int j = 0; j < fieldOptionsNL.Count; j++)
                                        {
                                            tempULStringList.Add(fieldOptionsNL[j].InnerText);
                                        }
                                    }
                                    else
                                    {
                                        tempULStringList.Add(fldValue);
                                    }
                                }
                            }
                            // Added before the DTOFieldInfo is created. A duplicate bbname throws
                            // here, so the duplicate never reaches MappedFieldsList and recNo does
                            // not advance.
                            m_htFieldsOptions.Add(bbFieldName, tempULStringList);

                            recNo = recNo + 1;
                            fieldInfo = new DTOFieldInfo(bbFieldName, defaultUserName, defaultOlFieldName, recNo);
                            // Save the config settings in array list
                            m_alMappedFieldsList.Add(fieldInfo);
                        }
                        else
                        {
                            log.Warn("Invalid value for bbname attribute in" + configFilePath);
                        }
                    }
                    catch (System.Exception mse)
                    {
                        log.Error(mse.Message);
                    }
                }// while loop
            }
            catch (System.Exception e)
            {
                log.Error(e.Message);

            }
            finally
            {
                // Free-up resources
                xmlDoc = null;
                if (fs != null)
                {
                    fs.Close();
                }
                fs = null;
                mappedFieldNodeList = null;
                tmpNodeList = null;
                tempULStringList = null;
            }
            log.Debug("/reading fieldMap");
        }

        /// <summary>
        /// return the mapped fields array list 
        /// </summary>
        /// <returns></returns>
        public ArrayList MappedFieldsList
        {
            // Returns the live list itself, so changes a caller makes are seen by every other
            // holder of this FieldsMap.
            get { return m_alMappedFieldsList; }
        }
        /// <summary>
        /// return the map options used for drop-down elements
        /// </summary>
        /// <returns></returns>
        public Hashtable MapOptions
        {
            // Also returned as the live table. Its values are ArrayLists of strings keyed by
            // bbname.
            get { return m_htFieldsOptions; }
        }
        #endregion
    }

    /// <summary>
    /// One mapped field: its bbname, the name shown on the handheld, the user-defined name, the
    /// Outlook field it maps to, and its position in the file.
    /// </summary>
    public class DTOFieldInfo 
    {
        /// <summary>
        /// The 1-based position set from recNo, exposed as RecNo.
        /// </summary>
        private int m_DatagridNo;
        private string m_BBName = "";
        private string m_HHName = "";
        private string m_OutlookName = "";
        private string m_UserDefinedName = "";
        /// <summary>
        /// Not set by the constructor. It stays empty until a caller sets OutlookData.
        /// </summary>
        private string m_OutlookData = "";
        private string m_defaultValue = "";

        /// <summary>
        /// UDN is the defaultUserName attribute, or empty when it is absent. defaultValue is the
        /// child text marked default="true", or empty.
        /// </summary>
        public DTOFieldInfo(string bbName, string UDN, string defaultValue, int recNo)
        {
            m_BBName = bbName;
            m_UserDefinedName = UDN;
            m_defaultValue = defaultValue;
            m_DatagridNo = recNo;
            m_HHName = m_BBName;
            // A non-empty user-defined name replaces bbName as the handheld name. Example: bbName
            // "Phone" with UDN "Mobile" gives HHName "Mobile", while an empty UDN leaves HHName as
            // "Phone".
            if (m_UserDefinedName != null && !m_UserDefinedName.Equals(""))
            {//if user defined name is present then use it for HH display
                m_HHName = m_UserDefinedName;
            }
            // An empty user-defined name falls back to bbName, so UserDefinedName is never left
            // empty when bbName has text.
            if (m_UserDefinedName.Equals(""))
            {
                m_UserDefinedName = m_BBName;
            }
            // With no default, OutlookName stays empty, meaning the field starts out not mapped to
            // any Outlook field.
            if (m_defaultValue != null && !m_defaultValue.Equals(""))
            {
                m_OutlookName = m_defaultValue;
            }
        }//DTOFieldInfo

        public int RecNo
        {
            get { return m_DatagridNo; }
            set { m_DatagridNo = value; }
        }
        public string HHName
        {
            get { return m_HHName; }
            set { m_HHName = value; }
        }
        public string OutlookName
        {
            get { return m_OutlookName; }
            set { m_OutlookName = value; }
        }
        public string OutlookData
        {
            get { return m_OutlookData; }
            set { m_OutlookData = value; }
        }
        public string UserDefinedName
        {
            get { return m_UserDefinedName; }
            set { m_UserDefinedName = value; }
        }
        /// <summary>
        /// The bbname is read through a method and has no setter, so it cannot change after
        /// construction, unlike the other values.
        /// </summary>
        public string getBBName()
        {
            return m_BBName;
        }
    }//DTOFieldInfo
}
