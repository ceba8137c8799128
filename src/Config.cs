/*
 * Holds the add-in's sync configuration as an XML-serializable object and decides, for each sync
 * mode, whether a filtered copy of it should be produced. Config owns one HHOSyncSchedule and an
 * ArrayList of HHCFieldInfo entries. Both child types set ETime to the current time when one of
 * their set* methods actually changes a value. configUpdateManager compares each field's ETime
 * with Connect.HHCAddin.AddinSettings.LastTimeConfigSync. getMappedConfigData builds the copy,
 * keeping only fields with a usable Outlook name. Several Config getters ignore stored values and
 * read Connect.HHCAddin or fixed literals, so those values always come from the running add-in.
 */
using System;
using System.Collections;

namespace IXREFEN.ALRAVIA
{
    /// <summary>
    /// XmlSerializer writes this class under the XML type name HHOField, not Config.
    /// </summary>
    [System.Xml.Serialization.XmlType("HHOField")]
    //Summary description for Config.
    public class Config
    {
        /// <summary>
        /// Never null after construction: the constructor creates it, and the SyncSchedule setter
        /// replaces null with a fresh default schedule.
        /// </summary>
        private HHOSyncSchedule m_hhoSyncSchedule;
        /// <summary>
        /// Must hold only HHCFieldInfo objects; configUpdateManager and getMappedConfigData cast
        /// every item to HHCFieldInfo, so any other type throws InvalidCastException there.
        /// </summary>
        private ArrayList m_hhoFieldsInfo;

        private string m_addinName;
        private string m_addinVersion;
        private Shared.AccountTypeName m_DeviceApp;
        private string m_actMyRecordId;
        private string m_actUserId;

        public Config()
        {
            m_hhoSyncSchedule = new HHOSyncSchedule();
            m_hhoFieldsInfo = new ArrayList();
        }

        public string PluginName
        {
            get
            {
                // Every read overwrites the backing field from Connect.HHCAddin, so a value
                // assigned through the setter, including one read back from XML, is lost on the
                // next get. XmlSerializer only handles public properties that have both get and
                // set.
                m_addinName = Connect.HHCAddin.AddinName;
                return m_addinName;
            }
            set
            {
                m_addinName = value;
            }
        }
        public string PluginVersion
        {
            get
            {
                // Follows the same pattern as PluginName: the live add-in version replaces
                // whatever was stored.
                m_addinVersion = Connect.HHCAddin.AddinVersion;
                return m_addinVersion;
            }
            set
            {
                m_addinVersion = value;
            }
        }

        public Shared.AccountTypeName DeviceApp
        {
            get
            {
                // Reads the account type from the add-in settings on every get, so a value
                // assigned to one instance does not survive the next read.
                m_DeviceApp = Connect.HHCAddin.AddinSettings.AccTypeName;
                return m_DeviceApp;
            }
            set
            {
                m_DeviceApp = value;
            }
        }

        public string ACTMyRecordID
        {
            get
            {
                // Always returns this fixed literal, the same text as Constants.GHOST_CONTACT_ID,
                // whatever was assigned before.
                m_actMyRecordId = "000000000000000000000000000000000000000000000001";
                return m_actMyRecordId;
            }
            set
            {
                m_actMyRecordId = value;
            }
        }
        public string ACTUserID
        {
            get
            {
                // Always returns this fixed label; the setter has no lasting effect.
                m_actUserId = "Outlook Contact";
                return m_actUserId;
            }
            set
            {
                m_actUserId = value;
            }
        }

        /// <summary>
        /// With IsNullable = false, XmlSerializer omits the element for a null value instead of
        /// writing xsi:nil; the setter below keeps the value from being null in the first place.
        /// </summary>
        [System.Xml.Serialization.XmlElement(IsNullable = false)]
        public HHOSyncSchedule SyncSchedule
        {
            get
            {
                return m_hhoSyncSchedule;
            }
            set
            {
                // Null is turned into a default schedule (60, 360, 720, ETime now), so
                // SyncSchedule can be read without a null check.
                if (value == null)
                {
                    m_hhoSyncSchedule = new HHOSyncSchedule();
                    return;
                }

                m_hhoSyncSchedule = value;
            }
        }

        /// <summary>
        /// Each list item is written as its own FieldInfo element directly inside the Config
        /// element, with no wrapping element, and is read back as an HHCFieldInfo.
        /// </summary>
        [System.Xml.Serialization.XmlElement("FieldInfo", typeof(HHCFieldInfo))]
        public ArrayList FieldsInfo
        {
            get
            {
                return m_hhoFieldsInfo;
            }
            set
            {
                m_hhoFieldsInfo = value;
            }
        }

        #region ENTRY
        /// <summary>
        /// Returns the Config to send for the given sync mode, or null. Erase and review modes
        /// always give null. sendAllData always gives a filtered copy from getMappedConfigData. Any
        /// other mode gives that copy only when at least one field changed after the last config
        /// sync, and null otherwise. The current instance is never modified.
        /// </summary>
        public Config configUpdateManager(Shared.SyncMode syncMode)
        {
            if (syncMode == Shared.SyncMode.eraseDataOnHandheld || syncMode == Shared.SyncMode.reviewData)
            {
                // Standard sync passes.
                return null;
            }
            else if (syncMode == Shared.SyncMode.sendAllData)
            {
                // Send all data uses normal field mapping configuration(Better not to map rather than do not map)
                return getMappedConfigData(this);
            }
            else
            {
                // Standard sync checks if the user has changed the field mapping.
                Config configData = null;
                // Timestamp of the last config sync; the loop below compares each field's ETime
                // against it.
                DateTime timeLastSync = Connect.HHCAddin.AddinSettings.LastTimeConfigSync;
                HHCFieldInfo fieldInfo;
                bool fieldInfoModified = false;
                for (int i = 0; i < FieldsInfo.Count; i++)
                {
                    fieldInfo = (HHCFieldInfo)FieldsInfo[i];
                    // Only strictly later counts as a change. With the last sync at 10:00:00, a
                    // field stamped 10:00:05 triggers a copy, while one stamped exactly 10:00:00
                    // does not. Within HHCFieldInfo, only the constructors and setOutlookName set
                    // ETime, so a change made through the OutlookName setter is not detected here.
                    if (fieldInfo.ETime.CompareTo(timeLastSync) > 0)
                    {
                        log.Debug("\tFieldInfo updated after sync - " + fieldInfo.BBName + " - proceed with Send all data");
                        fieldInfoModified = true;
                        // One changed field is enough, so the loop stops at the first match.
                        break;
                    }
                }

                // When no field changed, configData stays null and that null is returned.
                if (fieldInfoModified)
                {
                    // Config data - normal field mapping configuration
                    configData = getMappedConfigData(this);
                }

                return configData;
            }
        }

        /// <summary>
        /// Builds a new Config that shares cfg's schedule object and the HHCFieldInfo objects that
        /// pass the filter. Nothing is cloned, so later edits to those objects show through both
        /// instances. PluginName and PluginVersion are not copied, but their getters read the
        /// add-in anyway.
        /// </summary>
        private Config getMappedConfigData(Config cfg)
        {
            Config configData = new Config();

            // Each of these three getters reads the add-in settings or a fixed literal, so the
            // copied values equal what the new instance would report on its own.
            configData.DeviceApp = cfg.DeviceApp;
            configData.ACTMyRecordID = cfg.ACTMyRecordID;
            configData.ACTUserID = cfg.ACTUserID;
            configData.SyncSchedule = cfg.SyncSchedule;

            HHCFieldInfo fieldInfo;

            // Marker string from the add-in; any field whose OutlookName equals it is left out of
            // the copy.
            string doNotMap_Str = Connect.HHCAddin.getDoNotMapString();

            for (int i = 0; i < cfg.FieldsInfo.Count; i++)
            {
                fieldInfo = (HHCFieldInfo)cfg.FieldsInfo[i];

                // Keeps a field only when its OutlookName is neither the marker nor empty. For
                // example, given fields named Email1Address, an empty name and the marker, only
                // Email1Address is added.
                if (!fieldInfo.OutlookName.Equals(doNotMap_Str) && !fieldInfo.OutlookName.Equals("") && fieldInfo != null)
                {
                    configData.FieldsInfo.Add(fieldInfo);
                }

            }
            fieldInfo = null;

            return configData;
        }
        #endregion

        #region log declaration
        /// <summary>
        /// Shared logger taken from Connect.logAddin when the class is first initialized;
        /// configUpdateManager writes one debug line naming the first changed field.
        /// </summary>
        private static readonly log4net.ILog log = Connect.logAddin;
        #endregion
    }

    /// <summary>
    /// Holds three sync intervals plus ETime, the time of the last change made through a set*
    /// method.
    /// </summary>
    public class HHOSyncSchedule
    {
        private int m_WeekdayMorn;
        private int m_WeekdayEve;
        private int m_Weekend;

        /// <summary>
        /// Written as an XML attribute; on reading, the stored ETime replaces the DateTime.Now set
        /// by the constructor.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public DateTime ETime;

        public HHOSyncSchedule()
        {
            ETime = DateTime.Now;
            m_WeekdayMorn = 60;
            m_WeekdayEve = 360;
            m_Weekend = 720;
        }

        /// <summary>
        /// The plain property setters leave ETime alone, so assigning through them, as
        /// XmlSerializer does when reading, does not count as a change.
        /// </summary>
        public int WeekdayMorn
        {
            get
            {
                return m_WeekdayMorn;
            }
            set
            {
                m_WeekdayMorn = value;
            }
        }

        public int WeekdayEve
        {
            get
            {
                return m_WeekdayEve;
            }
            set
            {
                m_WeekdayEve = value;
            }
        }

        public int Weekend
        {
            get
            {
                return m_Weekend;
            }
            set
            {
                m_Weekend = value;
            }
        }

        /// <summary>
        /// Updates ETime only when the value actually changes. With WeekdayMorn at 60,
        /// setWeekdayMorn(60) does nothing, while setWeekdayMorn(30) stores 30 and stamps the
        /// current time.
        /// </summary>
        public void setWeekdayMorn(int interval)
        {
            if (m_WeekdayMorn != interval)
            {
                m_WeekdayMorn = interval;
                ETime = DateTime.Now;
            }
            // else do nothing.
        }

        /// <summary>
        /// Follows the same change-only rule as setWeekdayMorn.
        /// </summary>
        public void setWeekdayEve(int interval)
        {
            if (m_WeekdayEve != interval)
            {
                m_WeekdayEve = interval;
                ETime = DateTime.Now;
            }
            // else do nothing.
        }

        /// <summary>
        /// Follows the same change-only rule; for example, setWeekend(720) on a default schedule
        /// leaves ETime untouched.
        /// </summary>
        public void setWeekend(int interval)
        {
            if (m_Weekend != interval)
            {
                m_Weekend = interval;
                ETime = DateTime.Now;
            }
            // else do nothing.
        }
    }

    /// <summary>
    /// Holds one field mapping entry: four name strings, an Entry_Rules text, and ETime, which
    /// configUpdateManager compares with the last config sync time.
    /// </summary>
    public class HHCFieldInfo
    {
        [System.Xml.Serialization.XmlAttribute]
        public DateTime ETime;

        private string m_OutlookName;
        private string m_BBName;
        private string m_OutlookData;
        private string m_ACTName;

        /// <summary>
        /// The initializer runs first, then both constructors replace its value with None, so every
        /// new instance reads None.
        /// </summary>
        public string Entry_Rules = "";

        public HHCFieldInfo()
        {
            // A new entry counts as changed from the moment it is created, so one made after the
            // last config sync makes configUpdateManager return a copy; when read from XML, a
            // stored ETime attribute replaces this value.
            ETime = DateTime.Now;
            Entry_Rules = "None";
            m_OutlookName = "";
            m_BBName = "";
            m_OutlookData = "";
            m_ACTName = "";
        }

        public HHCFieldInfo(string strOutlookName, string strBBName, string strOutlookData, string strACTName)
        {
            ETime = DateTime.Now;
            Entry_Rules = "None";
            m_OutlookName = strOutlookName;
            m_BBName = strBBName;
            m_OutlookData = strOutlookData;
            m_ACTName = strACTName;
        }

        /// <summary>
        /// Stamps ETime only when the name differs, using ordinal, case-sensitive equality, so
        /// renaming Email1Address to email1address counts as a change. It throws
        /// NullReferenceException when the current name is null, which the four-argument
        /// constructor allows.
        /// </summary>
        public void setOutlookName(string outlookName)
        {
            if (!m_OutlookName.Equals(outlookName))
            {
                m_OutlookName = outlookName;
                ETime = DateTime.Now;
            }
            // else do nothing.
        }

        /// <summary>
        /// Unlike setOutlookName, this setter leaves ETime as it is.
        /// </summary>
        public string OutlookName
        {
            get
            {
                return m_OutlookName;
            }
            set
            {
                m_OutlookName = value;
            }
        }

        /// <summary>
        /// BBName appears in the debug line that configUpdateManager writes for a changed field;
        /// changing it does not alter ETime.
        /// </summary>
        public string BBName
        {
            get
            {
                return m_BBName;
            }
            set
            {
                m_BBName = value;
            }
        }

        public string ACTName
        {
            get
            {
                return m_ACTName;
            }
            set
            {
                m_ACTName = value;
            }
        }
    }
}
