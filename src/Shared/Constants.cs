/*
 * Collects the add-in's fixed strings and numbers: registry paths, command bar image names and
 * tags, tray icon names, server addresses, working folder names, limits, log message prefixes and
 * level names, Outlook object-model class numbers, message classes, property names, MAPI property
 * tags, category names, folder keys and per-tier contact limits. Every member of Constants is
 * static, so it is used without an instance. The enums after the class give named values for
 * element style, sync time span, file-as order, sync log deletion, account status, account kind,
 * device tier and HTTP version.
 */
using System.Security;
using System;

namespace IXREFEN.ALRAVIA.Shared
{
	//Summary description for Constants.
	public class Constants
	{
        #region constants

        #region registry key values
        /// <summary>
        /// Relative subkey paths with no hive prefix, so they must be opened beneath a root key
        /// such as Registry.CurrentUser; backslashes are doubled because these are regular C#
        /// literals.
        /// </summary>
        public const string REG_Outlook_AddIns_Key = "Software\\Microsoft\\Office\\Outlook\\AddIns";
        public const string REG_Microsoft_Office = "Software\\Microsoft\\Office";
        public const string REG_Outlook_Categories = "Outlook\\Categories";
        /// <summary>
        /// MasterList is a value name, not a subkey, so it is read from the Categories key rather
        /// than appended to its path.
        /// </summary>
        public const string REG_Master_Categories_KeyValue = "MasterList";


        /// <summary>
        /// ProductName under this key holds the Windows edition text.
        /// </summary>
        public const string WIN_OS_REGISTRY_KEY = "Software\\Microsoft\\Windows NT\\CurrentVersion";
        public const string WIN_OS_REGISTRY_VALUE_ProductName = "ProductName";

        /// <summary>
        /// Written in the dotted Namespace.Class form that COM ProgIDs use.
        /// </summary>
        public const string REG_HHO_Shim = "ALRAVIAShim.Connect";
        /// <summary>
        /// The AppData value under Shell Folders gives the current user's roaming application data
        /// folder path.
        /// </summary>
        public const string REG_ShellFolders_Key = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders";
        public const string REG_AppData_User_Roaming_KeyValue = "AppData";
        #endregion

        #region buttons names and tags
        /// <summary>
        /// Image names for the settings and sync buttons, followed by masks. Each of the eight Mask
        /// names has a Menu tag below with the same prefix.
        /// </summary>
        public const string HHCSettingsIconName = "HHCSettings";
        public const string HHCSyncIconName = "HHCSync";
        public const string HHCSettingsMaskName = "HHCSettingsMask";
        public const string HHCSyncMaskName = "HHCSyncMask";
        public const string HHCSendAllDataMaskName = "HHCSendAllDataMask";
        public const string HHCEraseDataMaskName = "HHCEraseDataMask";
        public const string HHCSyncOnMaskName = "HHCSyncOnMask";
        public const string HHCHelpMaskName = "HHCHelpMask";
        public const string HHCAboutMaskName = "HHCAboutMask";
        public const string HHCPreferencesMaskName = "HHCPreferencesMask";

        /// <summary>
        /// Tags are compared as exact strings. The settings menu tag's value is HHCSettingMenu,
        /// without the s that appears in its constant name.
        /// </summary>
        public const string HHCSettingsToolbarTag = "HHCSettingsToolbar";
        public const string HHCSyncToolbarTag = "HHCSyncToolbar";
        public const string HHCSettingsMenuTag = "HHCSettingMenu";
        public const string HHCSyncMenuTag = "HHCSyncMenu";
        public const string HHCSendAllDataMenuTag = "HHCSendAllDataMenu";
        public const string HHCEraseDataMenuTag = "HHCEraseDataMenu";
        public const string HHCSyncOnMenuTag = "HHCSyncOnMenu";
        public const string HHCHelpMenuTag = "HHCHelpMenu";
        public const string HHCAboutMenuTag = "HHCAboutMenu";
        public const string HHCPreferencesMenuTag = "HHCPreferencesMenu";

        /// <summary>
        /// Tags for the add-in's own top-level menu and toolbar, as distinct from the per-command
        /// tags above.
        /// </summary>
        public const string ALRAVIAMenuTag = "ALRAVIATag";
        public const string ALRAVIAToolbarTag = "ALRAVIAToolbarTag";
        #endregion

        #region Tray Icons

        /// <summary>
        /// One default tray icon plus three numbered AnimateTrayIcon names, starting at 1.
        /// </summary>
        public const string HHCTrayIconDefault = "DefaultTrayIcon";
        public const string HHCTrayIconAnimated1 = "AnimateTrayIcon1";
        public const string HHCTrayIconAnimated2 = "AnimateTrayIcon2";
        public const string HHCTrayIconAnimated3 = "AnimateTrayIcon3";

        #endregion

        #region server URLs
        /// <summary>
        /// The sync server base address ends with a slash, so relative request paths are appended
        /// without adding one. It uses HTTPS, while the two web page addresses below use plain
        /// HTTP.
        /// </summary>
        public const string HHCServerURL = "https://sync.relayhost.example/HHCOutlook/";
        public const string HHC_REGISTER_ACOUNT_LINK = "http://portal.syncvendor.example/createaccount.php?ut=u";
        public const string HHC_HELP_WEB = "http://portal.syncvendor.example/help";
        #endregion

        #region folder names
        /// <summary>
        /// Each folder name ends with a backslash, so base path + DIR_HHCLog + file name gives a
        /// full path without another separator.
        /// </summary>
        public const string DIR_HHCDownload = "Download\\";
        public const string DIR_HHCUpload = "Upload\\";
        public const string DIR_HHCLog = "Log\\";
        #endregion

        #region constants
        /// <summary>
        /// The .mdb extension is the Microsoft Access database format.
        /// </summary>
        public const string DB_SyncLog = "SyncLog.mdb";
        /// <summary>
        /// There are two kinds of contact limit: MAX_CONTACTS_NO is 3000, while every
        /// HHC_MAX_CONTACTS_TO_SYNC constant further down is 15000.
        /// </summary>
        public const int MAX_CONTACTS_NO = 3000;
        public const int MAX_FIELD_LENGTH = 1000;

        /// <summary>
        /// If items are split by this limit, 120 items fill three files: 50, 50 and 20.
        /// </summary>
        public const int MAX_SyncItemsPerFile = 50;
        public const string ACTIVITY_TYPE = "Meeting";
        public const string TODO_TYPE = "ToDo";
        public const string SYNCLOGDB_ITEMTYPE = "ItemType";
        public const string SYNCLOGDB_ENTRYID = "EntryID";
        /// <summary>
        /// These are human-readable labels containing spaces, unlike the property-name constants
        /// further down.
        /// </summary>
        public const string MAPPING_BB_NAME = "Handheld field";
        public const string MAPPING_OUTLOOK_NAME = "Outlook field name";
        public const string MAPPING_ACT_NAME = "User defined name";
        public const string MAPPING_OUTLOOK_DATA = "Sample Outlook data";
        public const int PLACEHOLDER_ID = -1;
        #endregion

        #region Account type values.
        /// <summary>
        /// Attribute names as the server spells them, matched exactly; accountStatus and
        /// accountExpiration differ from the wording of their constant names.
        /// </summary>
        public const string SERVER_ATTRIBUTE_ACCOUNT_TYPE = "accountType";
        public const string SERVER_ATTRIBUTE_ACCOUNT_TYPE_NAME = "accountTypeName";
        public const string SERVER_ATTRIBUTE_ACCOUNT_TYPE_STATUS = "accountStatus";
        public const string SERVER_ATTRIBUTE_ACCOUNT_TYPE_EXPIRY_DATE = "accountExpiration";
        #endregion

        #region recurring events
        public const string RECURRENCE_EXCEPTIONS_LIST = "ExceptionsValuesList";
        #endregion

        #endregion
        
        #region LOG
        /// <summary>
        /// Each prefix ends with a colon and a space, so exception text can be appended directly:
        /// ERROR_CONNECT + "timeout" gives "Connect.Ctor: Error is: timeout".
        /// </summary>
        public const string ERROR_ON_CONNECTION = "Connect.OnConnection: Error is: ";
        public const string ERROR_CONNECT = "Connect.Ctor: Error is: ";

        public const string ERROR_CREATE_USER_DIRECTORIES = "Connect.CreateUserDirectories: Error creating user directories: ";

        /// <summary>
        /// Unlike the prefixes around it, this is a complete sentence ending in a full stop, with
        /// no trailing space.
        /// </summary>
        public const string ERROR_FIELDS_MAP_CONFIG = "HHCFieldsMap.GetFieldsMapConfig: Fieldmap config file can not be found.";

        public const string ERROR_INSTALL_DIR = "HHCUtil.GetInstallDir: ";

        public const string APPLICATION_NAME = "Handheld Contact for Outlook";

        /// <summary>
        /// These match log4net's level names, running from OFF (nothing logged) to ALL
        /// (everything), with FATAL, ERROR, WARN, INFO and DEBUG in order of decreasing severity in
        /// between.
        /// </summary>
        public const string LOG_LEVEL_OFF = "OFF";
        public const string LOG_LEVEL_FATAL = "FATAL";
        public const string LOG_LEVEL_ERROR = "ERROR";
        public const string LOG_LEVEL_WARN = "WARN";
        public const string LOG_LEVEL_INFO = "INFO";
        public const string LOG_LEVEL_DEBUG = "DEBUG";
        public const string LOG_LEVEL_ALL = "ALL";

        #endregion
        
        #region AGENTS SECTION CONSTANTS

        /// <summary>
        /// Outlook major version numbers, the integer before the first dot of Application.Version;
        /// for example, 11 is the 2003 release.
        /// </summary>
        public const int OL2000Version = 9;
        public const int OL2002Version = 10;
        public const int OL2003Version = 11;
        public const int OL2007Version = 12;
        
        /// <summary>
        /// Values of the Outlook object model's OlObjectClass enumeration, compared with an
        /// object's Class property. They are not consecutive, so they cannot serve as array
        /// indexes.
        /// </summary>
        public const int OF_NamespaceClass = 1;
        public const int OF_FolderClass = 2;
        public const int OF_ContactItemClass = 40;
        public const int OF_TaskItemClass = 48;
        public const int OF_AppointmentItemClass = 26;
        public const int OF_MailItemClass = 43;
        public const int OF_DistributionListClass = 69;

        /// <summary>
        /// Custom forms extend these MessageClass values with a dot and a form name, so an exact
        /// equality test does not match such items.
        /// </summary>
        public const string OF_ContactMessageClass = "IPM.Contact";
        public const string OF_AppointmentMessageClass = "IPM.Appointment";
        public const string OF_TaskMessageClass = "IPM.Task";
        public const string OF_MailMessageClass = "IPM.Note";
        public const string OF_ActivityMessageClass = "IPM.Activity";
        public const string OF_StickyNoteMessageClass = "IPM.StickyNote";
        public const string OF_PostMessageClass = "IPM.Post";
        public const string OF_DistributionListMessageClass = "IPM.DistList";
        /// <summary>
        /// In these format strings, yyyy is a four-digit year, MM the month, mm the minute and HH a
        /// 24-hour hour, so 2:07 PM shows as 14:07.
        /// </summary>
        public const string OF_DateTimeFormat = "yyyy/MM/dd HH:mm";
        public const string OF_DateFormat = "yyyy/MM/dd";

        /// <summary>
        /// Recurrence kind names from None through Yearly, compared as exact text.
        /// </summary>
        public const string RECURRENCE_TYPE_NONE = "None";
        public const string RECURRENCE_TYPE_DAILY = "Daily";
        public const string RECURRENCE_TYPE_WEEKLY = "Weekly";
        public const string RECURRENCE_TYPE_MONTHLY = "Monthly";
        public const string RECURRENCE_TYPE_YEARLY = "Yearly";

        public const string IMPORTANCE_LOW = "Low";
        public const string IMPORTANCE_MEDIUM = "Medium";
        public const string IMPORTANCE_HIGH = "High";

        public const string BUSY_STATUS_FREE = "Free";
        public const string BUSY_STATUS_TENTATIVE = "Tentative";
        public const string BUSY_STATUS_BUSY = "Busy";
        public const string BUSY_STATUS_OUTOFOFFICE = "Out of Office";
        /// <summary>
        /// Task status labels, matched as exact, case-sensitive text.
        /// </summary>
        public const string TASK_STATUS_NOTSTARTED = "Not Started";
        public const string TASK_STATUS_INPROGRESS = "In Progress";
        public const string TASK_STATUS_COMPLETED = "Completed";
        public const string TASK_STATUS_WAITING = "Waiting";
        public const string TASK_STATUS_DEFFERED = "Deffered";
        /// <summary>
        /// Same literal as the one returned by the Config.ACTMyRecordID getter.
        /// </summary>
        public const string GHOST_CONTACT_ID = "000000000000000000000000000000000000000000000001";

        public const int MAPINULL = -2147221233;
        
        /// <summary>
        /// Each property set id is written as 32 hex digits, with no braces or dashes.
        /// </summary>
        public const string PropSetID1 = "0220060000000000C000000000000046";
        public const string PropSetID2 = "0320060000000000C000000000000046";
        public const string PropSetID3 = "0420060000000000C000000000000046";
        public const string PropSetID4 = "0820060000000000C000000000000046";
        public const string PropSetID5 = "2903020000000000C000000000000046";
        public const string PropSetID6 = "0E20060000000000C000000000000046";
        public const string PropSetID7 = "0A20060000000000C000000000000046";

        /// <summary>
        /// MAPI property tags held as int. Every literal here is below 0x80000000, so each fits a
        /// signed int without an unchecked cast.
        /// </summary>
        public const int PR_ENTRYID = 0x0FFF0102;
        public const int PR_LONGTERM_ENTRYID_FROM_TABLE = 0X66700102;
        public const int PR_MESSAGE_CLASS = 0x1A001F;
        public const int PR_LAST_MODIFICATION_TIME = 0x30080040;

        public const int PR_CREATION_TIME = 0x30070040;
        public const int PR_DISPLAY_NAME = 0x3001001E;
        public const int PR_GIVEN_NAME = 0x3A06001F;
        public const int PR_SURNAME = 0x3A11001E;
        public const int PR_COMPANY_NAME = 0x3A16001F;
        public const int PR_DEPARTMENT_NAME = 0x3A18001E;
        public const int PR_TITLE = 0x3A17001F;
        public const int PR_BUSINESS_TELEPHONE_NUMBER = 0x3A08001F;
        public const int PR_SUBJECT = 0x0037001E;
        public const int PR_BODY = 0x1000001F;

        /// <summary>
        /// Outlook item property names, used where properties are accessed by name; EntryID and
        /// LastModificationTime give an item's id and its last change time.
        /// </summary>
        public const string OFN_ID = "EntryID";
        public const string OFN_ETime = "LastModificationTime";
        public const string OFN_CTime = "CreationTime";
        public const string OFN_Public = "Sensitivity";
        public const string OFN_MessageClass = "MessageClass";
        //Contact Fields map
        public const string OFN_FirstName = "FirstName";
        /// <summary>
        /// Constant names do not always match the property names: OFN_Company reads CompanyName,
        /// OFN_Title reads JobTitle, and OFN_Prefix reads the property named Title.
        /// </summary>
        public const string OFN_LastName = "LastName";
        public const string OFN_Company = "CompanyName";
        public const string OFN_Department = "Department";
        public const string OFN_Title = "JobTitle";

        /// <summary>
        /// Address parts come in three groups of five (Home, Business and Other), and each ZIP
        /// constant names a PostalCode property.
        /// </summary>
        public const string OFN_HomeStreet = "HomeAddressStreet";
        public const string OFN_HomeCity = "HomeAddressCity";
        public const string OFN_HomeState = "HomeAddressState";
        public const string OFN_HomeZIP = "HomeAddressPostalCode";
        public const string OFN_HomeCountry = "HomeAddressCountry";

        public const string OFN_BusinessStreet = "BusinessAddressStreet";
        public const string OFN_BusinessCity = "BusinessAddressCity";
        public const string OFN_BusinessState = "BusinessAddressState";
        public const string OFN_BusinessZIP = "BusinessAddressPostalCode";
        public const string OFN_BusinessCountry = "BusinessAddressCountry";

        public const string OFN_OtherStreet = "OtherAddressStreet";
        public const string OFN_OtherCity = "OtherAddressCity";
        public const string OFN_OtherState = "OtherAddressState";
        public const string OFN_OtherZIP = "OtherAddressPostalCode";
        public const string OFN_OtherCountry = "OtherAddressCountry";

        /// <summary>
        /// Each phone constant ends in TelephoneNumber or Number, matching the property name
        /// exactly, except OFN_Pager, which reads PagerNumber.
        /// </summary>
        public const string OFN_BusinessPhone = "BusinessTelephoneNumber";
        public const string OFN_Business2Phone = "Business2TelephoneNumber";
        public const string OFN_Assistant_Phone = "AssistantTelephoneNumber";
        public const string OFN_BusinessFax = "BusinessFaxNumber";
        public const string OFN_HomePhone = "HomeTelephoneNumber";
        public const string OFN_MobilePhone = "MobileTelephoneNumber";
        public const string OFN_OtherPhone = "OtherTelephoneNumber";
        public const string OFN_CompanyPhone = "CompanyMainTelephoneNumber";
        public const string OFN_Pager = "PagerNumber";
        public const string OFN_RadioPhone = "RadioTelephoneNumber";
        public const string OFN_CarPhone = "CarTelephoneNumber";

        public const string OFN_Email1Address = "Email1Address";
        public const string OFN_Email2Address = "Email2Address";
        public const string OFN_Email3Address = "Email3Address";

        public const string OFN_Assistant = "AssistantName";
        public const string OFN_Account = "Account";
        public const string OFN_ManagerName = "ManagerName";
        public const string OFN_Categories = "Categories";
        public const string OFN_Spouse = "Spouse";

        public const string OFN_IMAddress = "IMAddress";
        public const string OFN_Birthday = "Birthday";
        public const string OFN_Anniversary = "Anniversary";
        public const string OFN_GovID = "GovernmentIdNumber";
        public const string OFN_NickName = "Nickname";
        public const string OFN_WebPage = "WebPage";
        public const string OFN_Children = "Children";

        public const string OFN_OfficeLocation = "OfficeLocation";
        public const string OFN_CustID = "CustomerId";
        public const string OFN_Prefix = "Title";

        //Activity

        public const string OFN_StartTime = "Start";
        /// <summary>
        /// Activity names map to appointment properties: OFN_Details reads Body and OFN_Regarding
        /// reads Subject, while Duration and ReminderMinutesBeforeStart are counts of minutes.
        /// </summary>
        public const string OFN_EndTime = "End";
        public const string OFN_AlarmOn = "ReminderSet";
        public const string OFN_Details = "Body";
        public const string OFN_DurationMins = "Duration";
        public const string OFN_LeadTimeMins = "ReminderMinutesBeforeStart";
        public const string OFN_Priority = "Importance"; //this is just for outlook view
        public const string OFN_Recurring = "Recurring";
        /// <summary>
        /// DayOfWeekMask, DayOfMonth and Interval belong to an item's recurrence pattern, not to
        /// the item itself.
        /// </summary>
        public const string OFN_DOW = "DayOfWeekMask";
        public const string OFN_DOM = "DayOfMonth";
        public const string OFN_Frequency = "Interval";
        public const string OFN_Exceptions = "Exceptions";
        public const string OFN_Regarding = "Subject";
        public const string OFN_BillingInformation = "BillingInformation";
        public const string OFN_Mileage = "Mileage";
       
        //Office 2007 adds more properties
        public const string OFN_IsOnlineMeeting = "IsOnlineMeeting";
        public const string OFN_Location = "Location";




        //DateBook field mapping
        public const string OFN_HeaderDetails = "Content"; // Header field name
        public const string OFN_HeaderStartTime = "Date"; // Header field name
        //end DateBook field mapping

        public const string OFN_HeaderStartDate = "Start date"; //Header field name
        /// <summary>
        /// The spaced names are header labels; StartDate and DueDate are the matching property
        /// names.
        /// </summary>
        public const string OFN_HeaderDueDate = "Due date"; //Header field name
        public const string OFN_StartDate = "StartDate";
        public const string OFN_DueDate = "DueDate";
        public const string OFN_Complete = "Complete";

        /// <summary>
        /// Category names; every one except CAT_HHCSync also appears in aCategoryList.
        /// </summary>
        public const string CAT_Business = "Business";
        public const string CAT_Competition = "Competition";
        public const string CAT_Favorites = "Favorites";
        public const string CAT_Gifts = "Gifts";
        public const string CAT_Goals = "Goals/Objectives";
        public const string CAT_Holiday = "Holiday";
        public const string CAT_Holiday_Cards = "Holiday Cards";
        public const string CAT_Hot_Contacts = "Hot Contacts";
        public const string CAT_Ideas = "Ideas";
        public const string CAT_International = "International";
        public const string CAT_Key_Customer = "Key Customer";
        public const string CAT_Miscellaneous = "Miscellaneous";
        public const string CAT_Personal = "Personal";
        public const string CAT_Phone_Calls = "Phone Calls";
        public const string CAT_Status = "Status";
        public const string CAT_Stratiegies = "Strategies";
        public const string CAT_Suppliers = "Suppliers";
        public const string CAT_Time_Expenses = "Time & Expenses";
        public const string CAT_VIP = "VIP";
        public const string CAT_Waiting = "Waiting";
        public const string CAT_HHCSync = "HHCSync";

        /// <summary>
        /// Holds 21 characters: the ten digits plus eleven punctuation marks. The field is
        /// readonly, but the array is not, so writing an element changes it for every reader.
        /// </summary>
        public static readonly char[] RestrictedPhoneSeparatorSymbols = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '(', ')', '+', '-', '!', '?', '.', '[', ']', '{', '}' };

        /// <summary>
        /// Holds 20 category names and leaves out CAT_HHCSync. The field is neither readonly nor
        /// const, so any code can replace the whole array.
        /// </summary>
        public static string[] aCategoryList = new string[] { CAT_Business, CAT_Competition, CAT_Favorites, CAT_Gifts, CAT_Goals,
            CAT_Holiday, CAT_Holiday_Cards,CAT_Hot_Contacts, CAT_Ideas,CAT_International, CAT_Key_Customer, CAT_Miscellaneous,
            CAT_Personal, CAT_Phone_Calls,CAT_Status,CAT_Stratiegies,CAT_Suppliers,CAT_Time_Expenses,CAT_VIP,CAT_Waiting};

        /// <summary>
        /// Folder keys come in two sets, one ending in 2003 (14 keys) and one plain (13 keys); junk
        /// appears only in the 2003 set.
        /// </summary>
        public const string FOLDER_PersonalFolders2003 = "personalfolders2003";
        public const string FOLDER_Calendar2003 = "calendar2003";
        public const string FOLDER_Contacts2003 = "contacts2003";
        public const string FOLDER_Drafts2003 = "drafts2003";
        public const string FOLDER_Journal2003 = "journal2003";
        public const string FOLDER_Notes2003 = "notes2003";
        public const string FOLDER_Outbox2003 = "outbox2003";
        public const string FOLDER_SentItems2003 = "sentitems2003";
        public const string FOLDER_Tasks2003 = "tasks2003";
        public const string FOLDER_Deleted2003 = "deleted2003";
        public const string FOLDER_Inbox2003 = "inbox2003";
        public const string FOLDER_Post2003 = "post2003";
        public const string FOLDER_PublicFolders2003 = "publicfolders2003";
        public const string FOLDER_Junk2003 = "junk2003";

        public const string FOLDER_Post = "post";
        public const string FOLDER_PublicFolders = "publicfolders";
        public const string FOLDER_Calendar = "calendar";
        public const string FOLDER_Contacts = "contacts";
        public const string FOLDER_Deleted = "deleted";
        public const string FOLDER_Drafts = "drafts";
        public const string FOLDER_Inbox = "inbox";
        public const string FOLDER_Journal = "journal";
        public const string FOLDER_Notes = "notes";
        public const string FOLDER_Outbox = "outbox";
        public const string FOLDER_PersonalFolders = "personalfolders";
        public const string FOLDER_SentItems = "sentitems";
        public const string FOLDER_Tasks = "tasks";

        //Paywall
        public const int HHC_MAX_CONTACTS_TO_SYNC = 15000; //for free trial users
        /// <summary>
        /// Every tier limit equals 15000, the same as the trial value above, so as written the
        /// account tier does not change the contact cap.
        /// </summary>
        public const int HHC_MAX_CONTACTS_TO_SYNC_BB_ENTRY = 15000;
        public const int HHC_MAX_CONTACTS_TO_SYNC_BB_BASIC = 15000;
        public const int HHC_MAX_CONTACTS_TO_SYNC_WM_ENTRY = 15000;
        public const int HHC_MAX_CONTACTS_TO_SYNC_WM_BASIC = 15000;
        public const int HHC_MAX_CONTACTS_TO_SYNC_WM_PRO = 15000;
        public const int HHC_MAX_CONTACTS_TO_SYNC_iPHONE_ENTRY = 15000;
        public const int HHC_MAX_CONTACTS_TO_SYNC_iPHONE_BASIC = 15000;
        public const int HHC_MAX_CONTACTS_TO_SYNC_iPHONE_PRO = 15000;


        #endregion
    }

#pragma warning disable 1591

    public enum ElementStyle
    {
        Square = 0,
        Circle = 1
    }

    public enum SyncEndAfter
    {
        /// <summary>
        /// Values are positions, not month counts: TwelveMonths is 7 and EighteenMonths is 8, so a
        /// number of months must be mapped explicitly rather than cast.
        /// </summary>
        None = 0, OneMonth = 1, TwoMonths = 2, ThreeMonths = 3, FourMonths = 4, FiveMonths = 5, SixMonths = 6, TwelveMonths = 7, EighteenMonths = 8
    }

    public enum FileAsFormat
    {
        /// <summary>
        /// Only FirstLast is numbered explicitly; the rest follow as 1 through 4, so
        /// CompanyLastFirst is 4.
        /// </summary>
        FirstLast = 0, LastFirst, Company, LastFirstCompany, CompanyLastFirst
    }    

    public enum DeleteSyncLogMode
    {
        deleteAll,
        updateTypeDeletedOnly
    }



    public enum AccountTypeStatus { Active, Disabled, Expired };

    public enum AccountType { Key, Trial };
    /// <summary>
    /// Type of Config.DeviceApp; the default value 0 is BBEntry, so an unset field of this type
    /// reads as BBEntry.
    /// </summary>
    public enum AccountTypeName { BBEntry, BBBasic, BBPro, WMEntry, WMBasic, WMPro, iPhoneEntry, iPhoneBasic, iPhonePro };

    public enum HttpProtocolVersion { ProtocolVersion10, ProtocolVersion11 }
}
