/*
 * One sync folder for a DataFilter: the folder path, the message class of the items it syncs and
 * the Items.Restrict string (DataFilterConfig) for them. The folder is resolved from its path the
 * first time it is asked for, so a config built for a sync that reads no folder (erase) touches
 * no folder.
 */
using IXREFEN.ALRAVIA.DomainModel;

namespace IXREFEN.ALRAVIA
{
    /// <summary>
    /// Sync folder, message class and restriction for a DataFilter
    /// </summary>
    public class HHCDataFilterConfigItem
    {
        #region Private Members
        private string m_folderPath;
        private string m_defaultMessageClass;
        private string m_restrict;
        private HHCMAPIFolder m_syncFolder = null;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="folderPath">the folder path as string e.g. 'Postfach\Kontakte'</param>
        /// <param name="defaultMessageClass">message class of the synced items e.g. 'IPM.Contact'</param>
        /// <param name="restrict">Items.Restrict string, "" for none</param>
        public HHCDataFilterConfigItem(string folderPath, string defaultMessageClass, string restrict)
        {
            m_folderPath = folderPath;
            m_defaultMessageClass = defaultMessageClass;
            m_restrict = (restrict != null) ? restrict : "";
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// The sync folder, resolved from the path on first use
        /// </summary>
        public HHCMAPIFolder SyncFolder
        {
            get
            {
                if (m_syncFolder == null)
                {
                    m_syncFolder = new HHCMAPIFolder(m_folderPath);
                }
                return m_syncFolder;
            }
        }

        /// <summary>
        /// Message class of the synced items
        /// </summary>
        public string DefaultMessageClass
        {
            get { return m_defaultMessageClass; }
        }

        /// <summary>
        /// Items.Restrict string, never null ("" for none)
        /// </summary>
        public string Restrict
        {
            get { return m_restrict; }
        }
        #endregion Properties
    }
}
