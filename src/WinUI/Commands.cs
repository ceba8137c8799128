/*
 * Gathers the string names of UI commands and subject names as public constants, so callers can
 * compare against one shared spelling. The private constructor prevents instances, so the class
 * works only as a holder for these constants. Each value is an exact string, and changing one
 * changes what any comparison against it matches.
 */
namespace IXREFEN.ALRAVIA.WinUI
{
	public class Commands
	{
		public const string CMD_SAVE = "Save";
		public const string CMD_EXIT = "Exit";
		public const string CMD_SYNC_NOW = "SyncNow";
		public const string CMD_SEND_ALL = "SendAll";
		public const string CMD_ERASE_DATA = "EraseData";
		public const string CMD_AUTO_SYNC = "ConfigureAutoSync";
		/// <summary>
		/// The value is spelled "SyncSchedlue", and any code comparing against this constant
		/// matches that exact spelling.
		/// </summary>
		public const string CMD_SYNC_SCHEDULE = "SyncSchedlue";
		public const string CMD_OPTIONS = "Options";
        public const string CMD_SYNC_DATA_INFO = "SyncDataInfo";
        public const string CMD_QUICK_HELP = "QuickHelp";
        public const string CMD_ABOUT = "About";
        public const string CMD_TEST_HHC_ACCOUNT = "TestHhcAccount";
        public const string CMD_PROXY = "Proxy";

        /// <summary>
        /// This is a separate command name from CMD_SYNC_NOW and carries a different string value.
        /// </summary>
        public const string CMD_USER_SYNCNOW = "UserSyncNow";
        
        public const string CMD_RB_SYNC_ALL_CONTACTS = "SyncAllContacts";
        public const string CMD_RB_SYNC_SELECTED_CONTACTS  = "SyncSelectedContacts";
        public const string CMD_ADVANCED = "Advanced";
        public const string CMD_OK = "OK";
        public const string CMD_PICK_CONTACTS_FOLDER = "PickContactsFolder";
        public const string CMD_PICK_CALENDAR_FOLDER ="PickCalendarFolder";
        public const string CMD_PICK_TASKS_FOLDER = "PickTasksFolder";
        public const string CMD_USE_PROXY = "UseProxy";
        public const string CMD_PROXY_AUTHORIZATION = "ProxyAuthorization";
        public const string CMD_TEST_PROXY = "TestProxy";

        /// <summary>
        /// These subject names are grouped apart from the command names that come before them.
        /// </summary>
        public const string SUBJECT_NAME_WIZARD = "Wizard";
        public const string SUBJECT_NAME_DIALOG = "Dialog";
        public const string SUBJECT_NAME_PREF = "Preferences";

        #region Constructor (private)
        /// <summary>
        /// The private constructor means no instance of Commands can be created; only the constants
        /// are used.
        /// </summary>
        private Commands()
        {
        }
        #endregion
    }
}
