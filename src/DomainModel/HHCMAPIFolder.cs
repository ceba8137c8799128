/*
 * Wraps one Outlook MAPIFolder COM object and can resolve it from a slash- or backslash-separated
 * path. Resolution walks down from the namespace's top-level folders one name at a time. It
 * rebuilds the path the other way, by climbing Parent links until the parent is no longer a
 * folder. A static recursive walk collects every wrapper in a subtree whose default message class
 * matches a given class. Equality compares the EntryID and StoreID of the wrapped folders, and
 * both Dispose and the finalizer release the wrapped object through the shared utility. A folder
 * must be set, by path or through the MAPIFolder setter, before StoreID, FullFolderPath or the
 * walk are used.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using Microsoft.Office.Interop.Outlook;
using log4net;
using IXREFEN.ALRAVIA.Shared;
using static IXREFEN.ALRAVIA.Connect;

namespace IXREFEN.ALRAVIA.DomainModel
{
    /// <summary>
    /// The folder class
    /// </summary>
    public class HHCMAPIFolder : IDisposable {

        #region Private Members
        /// <summary>
        /// Private COM Object for the outlook folder
        /// </summary>
        private MAPIFolder m_MAPIFolder = null;

        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public HHCMAPIFolder()
		{
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="folderPath">the folder path as string e.g. '/Postfach/Posteingang'</param>
        public HHCMAPIFolder(string folderPath)
        {
            // A folder that cannot be found is logged and shown to the user inside setMAPIFolder
            // rather than thrown from here.
            setMAPIFolder(folderPath);
        }
        #endregion Constructor

        #region Functions
        /// <summary>
        /// Get from current folder the MAPIFolder - object with the full path to the folder
        /// </summary>
        /// <param name="fullFolderPath">the folder path as string e.g. '/Postfach/Posteingang'</param>
        public void setMAPIFolder(string fullFolderPath) 
        {
            // Splitt (UNIX/WINDOWS)
            string[] strFoldersName = getFolderNamesFromPath(fullFolderPath);
            // An empty path, or one of separators only, releases whatever folder is currently held
            // instead of resolving a new one.
            if (strFoldersName == null || strFoldersName.Length == 0 || fullFolderPath.Equals(""))
            {
                log.Debug("\tEmpty path - dispose COM object MAPIFolder! ");
                IXREFEN.ALRAVIA.Shared.Util.disposeCOMObject(m_MAPIFolder);
                m_MAPIFolder = null;
            }
            else
            {
                try
                {
                    // init first level and get 
                    m_MAPIFolder = HHCAddin.OutlookNameSpace.Folders[strFoldersName[0]];

                    // For '/Postfach/Posteingang' the names are ["Postfach","Posteingang"]: the
                    // first picks the top-level folder and the loop runs once, with i=1. A name
                    // missing at any level makes the Folders indexer throw, which lands in the
                    // catch below.
                    if (m_MAPIFolder != null)
                    {
                        // go through all folders in the path
                        for (int i = 1; i < strFoldersName.Length; i++)
                        {
                            // Each step replaces the field with the child and releases the parent,
                            // so only the deepest folder reached stays referenced.
                            MAPIFolder parentFolder = m_MAPIFolder;
                            m_MAPIFolder = m_MAPIFolder.Folders[strFoldersName[i]];
                            IXREFEN.ALRAVIA.Shared.Util.disposeCOMObject(parentFolder);
                        }
                        
                    }
                }
                catch (System.Exception ex)
                {
                    // The resource text receives the requested path and the exception message as
                    // its format arguments.
                    String sMessage = String.Format(HHCAddin.getResourceString("exception.mapifolder.notfound"), fullFolderPath, ex.Message);
                    log.Error(sMessage);
                    IXREFEN.ALRAVIA.Shared.Util.MessageBox(sMessage, MessageBoxIcon.Warning);
                    // Releases whatever folder the walk had reached before the failure; the wrapper
                    // then holds no folder.
                    IXREFEN.ALRAVIA.Shared.Util.disposeCOMObject(m_MAPIFolder);
                    m_MAPIFolder = null;
                }
            }
        }
        
        /// <summary>
        /// Get the folder names as string[] from path as string. Unix or Windows e.g. '/Postfach/Posteingang' or
        /// '\Postfach\Posteingang'
        /// </summary>
        /// <param name="fullFolderPath">the folder paths as string</param>
        /// <returns></returns>
        private string[] getFolderNamesFromPath(string fullFolderPath) 
        {
            string[] imapFolder;
            ArrayList localImapFolder = new ArrayList();

            // Forward slashes become backslashes, so both separator styles split the same way.
            fullFolderPath = fullFolderPath.Replace("/", "\\");
            string delimiters = @"\";
            char[] IMAP_FOLDER_DELIMITERS = delimiters.ToCharArray();
            imapFolder = fullFolderPath.Split(IMAP_FOLDER_DELIMITERS);

            // Empty pieces from leading, trailing or doubled separators are dropped, so
            // '\Postfach\\Posteingang\' gives ["Postfach","Posteingang"] and a path of only
            // separators gives an empty array.
            for (int i = 0; i < imapFolder.Length; i++)
            {
                if (!imapFolder[i].Equals(""))
                {
                    localImapFolder.Add(imapFolder[i]);
                }
            }
            
            return (string[])localImapFolder.ToArray(typeof(string));
        }


        /// <summary>
        /// Fill a hash table with all custom outlook folders, so we
        /// can store HHC Tasks and link it in Outlook to alredy saved notes...
        /// </summary>
        /// <param name="rootFolder">the folder to start</param>
        /// <param name="olMessageClass">the </param>
        /// <param name="foldersList"></param>
        public static void getHHOSubFoldersList(HHCMAPIFolder rootFolder, string olMessageClass, ArrayList foldersList)
        {
            // An exception is caught at the level where it happens and only logged at debug level.
            // It ends the loop for that folder's remaining children, while the caller's loop
            // carries on with its next sibling.
            try
            {
                //  fie Message class have to be equals to the class type
                if (rootFolder.MAPIFolder.DefaultMessageClass.Equals(olMessageClass))
                {
                    // A folder is added before its children, so the list comes out in pre-order
                    // with the root first when it matches.
                    foldersList.Add(rootFolder);
                }

                // go through options postfach subfolders
                HHCMAPIFolder newSubFolder;
                // Outlook folder collections are indexed from 1, so j runs from 1 to Count
                // inclusive. Each child gets a fresh wrapper filled through the setter rather than
                // by path.
                for (int j = 1; j <= rootFolder.MAPIFolder.Folders.Count; j++)
                {
                    newSubFolder = new HHCMAPIFolder();
                    newSubFolder.MAPIFolder = rootFolder.MAPIFolder.Folders[j];
                    getHHOSubFoldersList(newSubFolder, olMessageClass, foldersList);
                }
            }
            catch (System.Exception ex)
            {
                log.Debug("Error - getSubFoldersList: " + ex.Message);
            }
           
        }

        /// <summary>
        /// Collects the folder's own name and then each ancestor's name while climbing, and joins
        /// them in reverse with backslashes. The loop ends at the top store, whose parent is not a
        /// MAPIFolder. For Posteingang under Postfach, pathArray is ["Posteingang","Postfach"] and
        /// the result is 'Postfach\Posteingang', with no leading separator.
        /// </summary>
        private string getFullFolderPath(MAPIFolder currentFolder)
        {
            string sFullFolderPath = "";

            Object parentAsObject = currentFolder.Parent;
            try
            {
               
                sFullFolderPath = currentFolder.Name;
                ArrayList pathArray = new ArrayList();
                pathArray.Add(sFullFolderPath);
                while (parentAsObject is MAPIFolder)
                {
                    pathArray.Add(((MAPIFolder)parentAsObject).Name);
                    Object ancestorFolder = parentAsObject;
                    parentAsObject = ((MAPIFolder)parentAsObject).Parent;
                    IXREFEN.ALRAVIA.Shared.Util.disposeCOMObject(ancestorFolder);
                }
                StringBuilder sBuf = new StringBuilder();

                for (int i = pathArray.Count - 1; i >= 0; i--)
                {

                    sBuf.Append((string)pathArray[i]);
                    if (i > 0)
                    {
                        sBuf.Append("\\");
                    }
                }

                sFullFolderPath = sBuf.ToString();
              
            }
            catch (System.Exception ex)
            {
                // After a failure while climbing, the returned value is the folder's own name
                // alone; if reading that name failed, it is the empty string.
                log.Warn("FullFolderPath: " + ex.Message);
            }
            finally
            {
                //---- FIX OUTLOOK COM-OBJEKT ERROR ----
                parentAsObject = null;
            }
            return sFullFolderPath;
        }

        #endregion Functions

        #region Properties
        /// <summary>
        /// COM MAPIFolder object from Outlook
        /// </summary>
        public MAPIFolder MAPIFolder
        {
            get
            {
                return this.m_MAPIFolder;
            }
            set
            {
               // The setter only swaps the reference and does not release the folder held before.
               this.m_MAPIFolder = value;
            }
        }
      
        /// <summary>
        /// Outlook internal folder store id
        /// </summary> 
        public string StoreID
        {
            get
            {
                // Together with EntryID, this value is what Equals uses to identify a folder.
                return m_MAPIFolder.StoreID;
            }
        }

        /// <summary>
        /// Returns the full folder path as string
        /// </summary>
        public string FullFolderPath 
        {
            get
            {
                // Recomputed on every read by walking the parent chain, so it reflects the
                // folder's current position.
                return getFullFolderPath(this.m_MAPIFolder);
            }
        }
        #endregion Properties

        #region IDisposable Members
         #region Implementation
            /// <summary>
            /// Dispose
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                // Suppressing finalization stops the finalizer from releasing the same COM object
                // a second time.
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Dispose
            /// </summary>
            /// <param name="disposing"></param>
            protected virtual void Dispose(bool disposing)
            {
                // The disposing flag is ignored, so the explicit and finalizer paths both release
                // the same field.
                IXREFEN.ALRAVIA.Shared.Util.disposeCOMObject(m_MAPIFolder);
            }

            /// <summary>
            /// Destructor. Calls virtual Dispose(false)
            /// </summary>
            ~HHCMAPIFolder()
            {
                Dispose(false);
            }
       #endregion Implementation
        #endregion IDisposable Members

        #region Equality Members
        /// <summary>
        /// Two different wrapper objects for the same Outlook folder compare equal when EntryID and
        /// StoreID both match. An argument that is not an HHCMAPIFolder fails the cast and yields
        /// false through the catch.
        /// </summary>
        public override bool Equals(object folder)
        {
            if (folder == null)
            {
                return false;
            }
            try
            {
                HHCMAPIFolder compareToFolder = (HHCMAPIFolder)folder;
                if (this.MAPIFolder.EntryID.Equals(compareToFolder.MAPIFolder.EntryID)
                    && this.StoreID.Equals(compareToFolder.StoreID))
                {
                    return true;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                log.Warn("Error comparing MAPI folders:" + ex.Message);
                return false;
            }
           
        }

        //by telling the compiler to explicitly use the base type’s implementation, 
        //the compiler will not raise the warning
        public override int GetHashCode() 
        {
            return base.GetHashCode();
        }
        #endregion

        #region members
        /// <summary>
        /// The logger implementation
        /// </summary>
        protected static readonly ILog log = Connect.logAddin;
        #endregion members
    }
}
