/*
 * Holds application limits and options as static fields, read on demand from a ConfigData.config
 * file in the install directory. Each of the nine contact-limit properties checks its field for
 * the -1 sentinel and, while it is still unset, calls LoadConfigDataValues, which reads every key
 * in one pass through a ConfigFileReader. The typed helpers turn a missing value into
 * ConfigDataValueNotFoundException and a malformed one into ConfigDataValueInvalidException,
 * except that the eight device-specific limits fall back to 15000. KeepFilesNDays, SyncLogType,
 * SyncRtfAsReadOnly and RequestResendAttemptsNo never start a load, so they return their initial
 * values until some load has run.
 */
using System;
using IXREFEN.ALRAVIA.Shared.Exceptions;
using IXREFEN.ALRAVIA.Shared;

namespace IXREFEN.ALRAVIA.Shared
{
    public class ConfigDataValues
    {
        #region Private Fields

        private static int m_maxConfigDataSize = -1;
        /// <summary>
        /// -1 means "not yet loaded" and the getters compare against it, so a limit configured as
        /// -1 makes every read of that property reload the whole file.
        /// </summary>
        private static int m_maxContactsToSyncNo = -1;
        private static int m_maxContactsToSyncNoBBEntry = -1;
        private static int m_maxContactsToSyncNoBBBasic = -1;
        private static int m_maxContactsToSyncNoWMEntry = -1;
        private static int m_maxContactsToSyncNoWMBasic = -1;
        private static int m_maxContactsToSyncNoWMPro = -1;
        private static int m_maxContactsToSyncNoiPhoneEntry = -1;
        private static int m_maxContactsToSyncNoiPhoneBasic = -1;
        private static int m_maxContactsToSyncNoiPhonePro = -1;

        /// <summary>
        /// Their getters do not check these fields, so the initial values here are what callers see
        /// until LoadConfigDataValues has run.
        /// </summary>
        private static int m_keepFilesNDays = -1;
        private static string m_syncLogType = "";

        private static bool m_syncRtfAsRO = true;

        /// <summary>
        /// The default of 3 holds only until a load, which then requires the
        /// requestResendAttemptsNo key.
        /// </summary>
        private static int m_requestResendAttemptsNo = 3;

        /// <summary>
        /// Set at the start of each load so that the not-found messages built by the helpers can
        /// name the file.
        /// </summary>
        private static string m_configFilePath = "";

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Every member is static, and the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private ConfigDataValues()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Max number of contacts which user may select to sync
        /// </summary>
        public static int MaxContactsToSyncNoBBEntry
        {
            get
            {
                // Reading any one unloaded limit reloads all values, so every other field is
                // overwritten as well.
                if (m_maxContactsToSyncNoBBEntry == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoBBEntry;
            }
        }

        /// <summary>
        /// Max number of contacts for Basic version which user may select to sync
        /// </summary>
        public static int MaxContactsToSyncNoBBBasic
        {
            get
            {
                if (m_maxContactsToSyncNoBBBasic == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoBBBasic;
            }
        }

        /// <summary>
        /// Max number of contacts which user may select to sync
        /// </summary>
        public static int MaxContactsToSyncNo
        {
            get
            {
                if (m_maxContactsToSyncNo == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNo;
            }
        }


        /// <summary>
        /// Max number of contacts which user may select to sync
        /// </summary>
        public static int MaxContactsToSyncNoWMEntry
        {
            get
            {
                if (m_maxContactsToSyncNoWMEntry == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoWMEntry;
            }
        }

        /// <summary>
        /// Max number of contacts which user may select to sync
        /// </summary>
        public static int MaxContactsToSyncNoWMBasic
        {
            get
            {
                if (m_maxContactsToSyncNoWMBasic == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoWMBasic;
            }
        }

        /// <summary>
        /// Max number of contacts which user may select to sync
        /// </summary>
        public static int MaxContactsToSyncNoWMPro
        {
            get
            {
                if (m_maxContactsToSyncNoWMPro == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoWMPro;
            }
        }

        /// <summary>
        /// Max number of contacts which user may select to sync
        /// </summary>
        public static int MaxContactsToSyncNoiPhoneEntry
        {
            get
            {
                if (m_maxContactsToSyncNoiPhoneEntry == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoiPhoneEntry;
            }
        }

        /// <summary>
        /// Max number of contacts which user may select to sync
        /// </summary>
        public static int MaxContactsToSyncNoiPhoneBasic
        {
            get
            {
                if (m_maxContactsToSyncNoiPhoneBasic == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoiPhoneBasic;
            }
        }

        /// <summary>
        /// Max number of contacts which user may select to sync
        /// </summary>
        public static int MaxContactsToSyncNoiPhonePro
        {
            get
            {
                if (m_maxContactsToSyncNoiPhonePro == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoiPhonePro;
            }
        }

        /// <summary>
        /// Number of days to keep the resp and req contact files on hhc
        /// </summary>
        public static int KeepFilesNDays
        {
            get
            {
                // No load happens here: this returns -1 until a contact-limit getter or a direct
                // LoadConfigDataValues call has run.
                return m_keepFilesNDays;
            }
        }
        /// <summary>
        /// Where to store the log - outlook or log4net
        /// </summary>
        public static string SyncLogType
        {
            get
            {
                // Returns the empty string before a load; after a load it holds whatever the file
                // has, which may itself be empty.
                return m_syncLogType;
            }
        }

        public static bool SyncRtfAsReadOnly
        {
            get
            {
                // Stays true until a load reads syncRtfAsReadOnly.
                return m_syncRtfAsRO;
            }
        }

        public static int RequestResendAttemptsNo
        {
            get
            {
                return m_requestResendAttemptsNo;
            }            
        }

        #endregion Properties

        #region Public Static Functions

        /// <summary>
        /// Reads the keys in a fixed order; if a required key is missing or invalid, the exception
        /// propagates, leaving the fields assigned before it updated and the later ones unchanged.
        /// </summary>
        public static void LoadConfigDataValues()
        {
            // No separator is inserted, so the file name is appended directly to the string the
            // install directory returns.
            m_configFilePath = Util.getInstallDir() + @"ConfigData.config";
            ConfigFileReader objConfigReader = new ConfigFileReader(m_configFilePath);

            // These five keys have no default; an absent key throws
            // ConfigDataValueNotFoundException, and an invalid one throws
            // ConfigDataValueInvalidException.
            m_maxContactsToSyncNo = GetIntConfigValue(objConfigReader, @"maxContactsToSync");
            m_keepFilesNDays = GetIntConfigValue(objConfigReader, @"keepFilesNDays");
            m_syncLogType = GetStringConfigValue(objConfigReader, @"syncLogType");
            m_syncRtfAsRO = GetBooleanConfigValue(objConfigReader, @"syncRtfAsReadOnly");
            m_requestResendAttemptsNo = GetIntConfigValue(objConfigReader, @"requestResendAttemptsNo");

            // These eight keys fall back to 15000 through GetKey when absent or empty.
            m_maxContactsToSyncNoBBEntry = GetIntConfigValue(objConfigReader, @"maxContactsToSyncBBEntry");            
            m_maxContactsToSyncNoBBBasic = GetIntConfigValue(objConfigReader, @"maxContactsToSyncBBBasic");
            m_maxContactsToSyncNoWMEntry = GetIntConfigValue(objConfigReader, @"maxContactsToSyncWMEntry");
            m_maxContactsToSyncNoWMBasic = GetIntConfigValue(objConfigReader, @"maxContactsToSyncWMBasic");
            m_maxContactsToSyncNoWMPro = GetIntConfigValue(objConfigReader, @"maxContactsToSyncWMPro");
            m_maxContactsToSyncNoiPhoneEntry = GetIntConfigValue(objConfigReader, @"maxContactsToSynciPhoneEntry");
            m_maxContactsToSyncNoiPhoneBasic = GetIntConfigValue(objConfigReader, @"maxContactsToSynciPhoneBasic");
            m_maxContactsToSyncNoiPhonePro = GetIntConfigValue(objConfigReader, @"maxContactsToSynciPhonePro");

        }

        /// <summary>
        /// Returns the parsed number when present; for null or empty input it either supplies a
        /// device-limit default or throws not-found.
        /// </summary>
        private static int GetIntConfigValue(ConfigFileReader cfgReader, String key)
        {
            String value = cfgReader[key];
            Int32 returnVal;

            // Null and empty are both treated as missing.
            if (value != null && value != "")
            {
                try
                {
                    returnVal = Convert.ToInt32(value);
                }
                catch (Exception ex)
                {
                    // Any conversion failure is caught, for example "12a" (FormatException) or
                    // "3000000000" (OverflowException), and rethrown as
                    // ConfigDataValueInvalidException naming the key and value.
                    throw (new ConfigDataValueInvalidException("HHCAppSettings:loadConfigDataValue - invalid value:" + value + " for key: " + key + ". Description of the error is:" + ex.Message));
                }
            }
            else
            {
                // Only the eight device-specific keys get a default: an empty
                // maxContactsToSyncWMPro yields 15000, while an empty maxContactsToSync falls
                // through to the throw below.
                if (key == "maxContactsToSyncBBEntry")
                {
                    return GetKey( cfgReader, "maxContactsToSyncBBEntry", 15000 );
                }
                if (key == "maxContactsToSyncBBBasic")
                {
                    return GetKey(cfgReader, "maxContactsToSyncBBBasic", 15000);
                }
                if (key == "maxContactsToSyncWMEntry")
                {
                    return GetKey(cfgReader, "maxContactsToSyncWMEntry", 15000);
                }
                if (key == "maxContactsToSyncWMBasic")
                {
                    return GetKey(cfgReader, "maxContactsToSyncWMBasic", 15000);
                }
                if (key == "maxContactsToSyncWMPro")
                {
                    return GetKey(cfgReader, "maxContactsToSyncWMPro", 15000);
                }
                if (key == "maxContactsToSynciPhoneEntry")
                {
                    return GetKey(cfgReader, "maxContactsToSynciPhoneEntry", 15000);
                }
                if (key == "maxContactsToSynciPhoneBasic")
                {
                    return GetKey(cfgReader, "maxContactsToSynciPhoneBasic", 15000);
                }
                if (key == "maxContactsToSynciPhonePro")
                {
                    return GetKey(cfgReader, "maxContactsToSynciPhonePro", 15000);
                }
                throw (new ConfigDataValueNotFoundException("HHCAppSettings:loadConfigDataValue - " + key + " key not found in " + m_configFilePath));
            }
            return returnVal;
        }

        /// <summary>
        /// Get member from config file, if does not exist create one with the constant passed in parameter
        /// </summary>
        private static int GetKey( ConfigFileReader cfgReader, String key, int constantKey) 
        {
            // Passes the default as a string to the reader's AddKey, then reads the key back, so
            // the number returned is what the reader now holds rather than the constant itself.
            cfgReader.AddKey( key, constantKey.ToString() );

            String value = cfgReader[key];

            if (value != null && value != "")
            {
            }else
                throw (new ConfigDataValueNotFoundException("HHCAppSettings - loadConfigDataValue - " + key + " key not found in " + m_configFilePath));

            // Not wrapped in a try, so a non-numeric read-back surfaces as the conversion
            // exception itself rather than as ConfigDataValueInvalidException.
            return Convert.ToInt32( value );
        }

        /// <summary>
        /// Only null counts as missing here; an empty string reaches Convert.ToBoolean, which
        /// throws FormatException and is reported as invalid. "True" or "false" in any letter case
        /// parses, while "yes" is invalid.
        /// </summary>
        private static bool GetBooleanConfigValue(ConfigFileReader cfgReader, String key)
        {
            String value = cfgReader[key];
            Boolean returnVal;

            if (value != null)
            {
                try
                {
                    returnVal = Convert.ToBoolean(value);
                }
                catch (System.FormatException ex)
                {
                    throw (new ConfigDataValueInvalidException("HHCAppSettings:loadConfigDataValue - invalid value:" + value + " for key: " + key + ". Description of the error is:" + ex.Message));
                }
            }
            else
            {
                throw (new ConfigDataValueNotFoundException("HHCAppSettings:loadConfigDataValue - " + key + " key not found in " + m_configFilePath));
            }
            return returnVal;
        }

        /// <summary>
        /// Returns an empty string unchanged; only a null lookup throws, so SyncLogType may be
        /// empty after a successful load.
        /// </summary>
        private static String GetStringConfigValue(ConfigFileReader cfgReader, String key)
        {
            String value = cfgReader[key];

            if (value == null)
            {
                throw (new ConfigDataValueNotFoundException("HHCAppSettings:loadConfigDataValue - " + key + " key not found in " + m_configFilePath));
            }
            return value;
        }

        #endregion Public Static Functions
    }
}
