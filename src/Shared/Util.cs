/*
 * Static helpers of the add-in: install folder, message boxes with the application name, safe
 * string conversion, release of COM objects and garbage collection, the part of the week a time
 * falls into, moving processed files to the Log folder, registry and Outlook version look-ups,
 * the folder tree of the folder picker, and the recurrence masks exchanged with the handheld.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using log4net;
using Outlook = Microsoft.Office.Interop.Outlook;
using IXREFEN.ALRAVIA.DomainModel;

namespace IXREFEN.ALRAVIA.Shared
{
    /// <summary>
    /// Utility methods of the add-in.
    /// </summary>
    public static class Util
    {
        #region Fields

        /// <summary>
        /// refreshGC collects once per this many calls
        /// </summary>
        private const int GC_REFRESH_INTERVAL = 150;

        private static readonly ILog log = Connect.logAddin;

        #endregion

        #region Install folder, messages, conversion

        /// <summary>
        /// Folder of the add-in assembly, with a trailing separator
        /// </summary>
        public static string getInstallDir()
        {
            string installDir = Path.GetDirectoryName(typeof(Util).Assembly.Location);
            return installDir + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// OK message box captioned with the application name
        /// </summary>
        public static void MessageBox(string message, MessageBoxIcon icon)
        {
            System.Windows.Forms.MessageBox.Show(message, GlobalUtils.GetHHCApplicationName(), MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// "" for null and DBNull, else the value as string
        /// </summary>
        public static string returnIfExists(object value)
        {
            if (value == null || value is DBNull)
            {
                return "";
            }
            return value.ToString();
        }

        #endregion

        #region COM objects and garbage collection

        /// <summary>
        /// Releases a COM object; null and managed objects are ignored, errors are logged.
        /// </summary>
        public static void disposeCOMObject(object comObject)
        {
            try
            {
                if (comObject != null && Marshal.IsComObject(comObject))
                {
                    Marshal.ReleaseComObject(comObject);
                }
            }
            catch (Exception ex)
            {
                log.Debug("disposeCOMObject: " + ex.Message);
            }
        }

        /// <summary>
        /// -1 collects at once; any other count is counted up and every GC_REFRESH_INTERVAL calls
        /// a collection runs and the count starts again.
        /// </summary>
        /// <returns>the new count</returns>
        public static int refreshGC(int count)
        {
            if (count != -1)
            {
                count++;
                if (count < GC_REFRESH_INTERVAL)
                {
                    return count;
                }
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
            return 0;
        }

        #endregion

        #region Sync schedule

        /// <summary>
        /// Part of the week a time falls into:
        /// 0 = Mon-Fri 07:00-18:00, 1 = Mon-Thu 18:01-23:59 and Tue-Fri 00:00-06:59,
        /// 2 = Fri 18:01 to Mon 06:59.
        /// </summary>
        public static int checkSyncSchedule(DateTime time)
        {
            int minuteOfDay = time.Hour * 60 + time.Minute;
            bool isMorning = minuteOfDay < 7 * 60;
            bool isEvening = minuteOfDay > 18 * 60;

            switch (time.DayOfWeek)
            {
                case DayOfWeek.Saturday:
                case DayOfWeek.Sunday:
                    return 2;
                case DayOfWeek.Monday:
                    if (isMorning) return 2;
                    return isEvening ? 1 : 0;
                case DayOfWeek.Friday:
                    if (isEvening) return 2;
                    return isMorning ? 1 : 0;
                default:
                    return (isMorning || isEvening) ? 1 : 0;
            }
        }

        #endregion

        #region Files

        /// <summary>
        /// Moves a processed file to the Log folder under a unique name; if that fails the file is
        /// deleted. Nothing happens when the file does not exist.
        /// </summary>
        public static void moveFileToLog(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return;
                }
                File.Move(filePath, getUniqueLogFileName(filePath));
            }
            catch (Exception ex)
            {
                log.Warn(String.Format("Moving {0} to the log folder failed: {1}", filePath, ex.Message));
                deleteFile(filePath);
            }
        }

        /// <summary>
        /// Deletes a processed file; with extensive log files on, a copy goes to the Log folder first.
        /// </summary>
        public static void deleteFileFromLog(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }

            try
            {
                Addin hhc = Connect.HHCAddin;
                if (hhc != null && hhc.AddinSettings != null && hhc.AddinSettings.CreateExtensiveLogFiles)
                {
                    File.Copy(filePath, getUniqueLogFileName(filePath));
                }
            }
            catch (Exception ex)
            {
                log.Warn(String.Format("Copying {0} to the log folder failed: {1}", filePath, ex.Message));
            }

            deleteFile(filePath);
        }

        /// <summary>
        /// Deletes the pending upload files (*.upl) of a folder
        /// </summary>
        public static void removeUploadFiles(string uploadDir)
        {
            try
            {
                if (!Directory.Exists(uploadDir))
                {
                    return;
                }
                foreach (string filePath in Directory.GetFiles(uploadDir, "*.upl"))
                {
                    deleteFile(filePath);
                }
            }
            catch (Exception ex)
            {
                log.Warn("removeUploadFiles: " + ex.Message);
            }
        }

        private static void deleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                log.Warn(String.Format("Deleting {0} failed: {1}", filePath, ex.Message));
            }
        }

        /// <summary>
        /// Path in the Log folder for a copy of the file: name, time stamp and, if needed, a number.
        /// </summary>
        private static string getUniqueLogFileName(string filePath)
        {
            string logDir = Connect.HHCUserAppDataPath + "Log\\";
            string name = Path.GetFileNameWithoutExtension(filePath) + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff");
            string extension = Path.GetExtension(filePath);

            string logFilePath = logDir + name + extension;
            for (int i = 1; File.Exists(logFilePath); i++)
            {
                logFilePath = logDir + name + "_" + i.ToString() + extension;
            }
            return logFilePath;
        }

        #endregion

        #region Registry and Outlook version

        /// <summary>
        /// Value of a HKEY_LOCAL_MACHINE key, or null
        /// </summary>
        public static object getLMRegistryValue(string keyName, string valueName)
        {
            RegistryKey key = null;
            try
            {
                key = Registry.LocalMachine.OpenSubKey(keyName, false);
                if (key == null)
                {
                    return null;
                }
                return key.GetValue(valueName);
            }
            catch (Exception ex)
            {
                log.Debug("getLMRegistryValue: " + ex.Message);
                return null;
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
        }

        /// <summary>
        /// Major number of an Outlook version string: "16.0.0.1" gives 16; 0 if there is none.
        /// </summary>
        public static int getOutlookVersion(string version)
        {
            if (version == null)
            {
                return 0;
            }
            string major = version.Split('.')[0].Trim();
            int majorVersion;
            if (!Int32.TryParse(major, out majorVersion))
            {
                return 0;
            }
            return majorVersion;
        }

        #endregion

        #region Folder tree

        /// <summary>
        /// Fills a tree with the given root folders and their subfolders; each node is tagged with
        /// its HHCMAPIFolder. With onlyItemType set, a subfolder is shown only if it or one of its
        /// subfolders holds items of the given type.
        /// </summary>
        public static void loadTreeView(HHCMAPIFolder[] rootFolders, TreeView treeView, Outlook.OlItemType itemType, bool onlyItemType)
        {
            string messageClass = HHCOutlookItem.getMessageClass(itemType);

            treeView.BeginUpdate();
            try
            {
                treeView.Nodes.Clear();
                for (int i = 0; i < rootFolders.Length; i++)
                {
                    HHCMAPIFolder rootFolder = rootFolders[i];
                    if (rootFolder == null || rootFolder.MAPIFolder == null)
                    {
                        continue;
                    }

                    TreeNode rootNode = new TreeNode(rootFolder.MAPIFolder.Name);
                    rootNode.Tag = rootFolder;
                    addSubFolderNodes(rootFolder, rootNode, messageClass, onlyItemType);
                    treeView.Nodes.Add(rootNode);
                    rootNode.Expand();
                }
            }
            finally
            {
                treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Adds the subfolders of a folder to its node
        /// </summary>
        /// <returns>true, if a node was added</returns>
        private static bool addSubFolderNodes(HHCMAPIFolder folder, TreeNode folderNode, string messageClass, bool onlyItemType)
        {
            bool nodeAdded = false;
            Outlook.Folders subFolders = folder.MAPIFolder.Folders;

            // Outlook collections are 1-based
            for (int j = 1; j <= subFolders.Count; j++)
            {
                HHCMAPIFolder subFolder = new HHCMAPIFolder();
                subFolder.MAPIFolder = subFolders[j];

                TreeNode subFolderNode = new TreeNode(subFolder.MAPIFolder.Name);
                subFolderNode.Tag = subFolder;
                bool hasSubFolderNodes = addSubFolderNodes(subFolder, subFolderNode, messageClass, onlyItemType);

                if (!onlyItemType || hasSubFolderNodes || messageClass.Equals(subFolder.MAPIFolder.DefaultMessageClass))
                {
                    folderNode.Nodes.Add(subFolderNode);
                    nodeAdded = true;
                }
                else
                {
                    subFolder.Dispose();
                }
            }
            return nodeAdded;
        }

        #endregion

        #region Recurrence masks

        /// <summary>
        /// Day of month or week of month (1-based) as hex bit mask: "1" gives "1", "5" gives "10".
        /// </summary>
        public static string getMask(string number)
        {
            int n = Convert.ToInt32(number);
            if (n < 1)
            {
                return "";
            }
            return Convert.ToString(1L << (n - 1), 16);
        }

        /// <summary>
        /// Inverse of getMask: the 1-based index of the lowest bit set in the hex mask; 0 for none.
        /// </summary>
        public static int setMask(object mask)
        {
            long value = Convert.ToInt64(mask.ToString().Trim(), 16);
            if (value <= 0)
            {
                return 0;
            }

            int index = 1;
            while ((value & 1L) == 0)
            {
                value >>= 1;
                index++;
            }
            return index;
        }

        /// <summary>
        /// Days of week as decimal OlDaysOfWeek mask (62 = Mon-Fri)
        /// </summary>
        public static long setDaysOfWeek(object daysOfWeek)
        {
            return Convert.ToInt64(daysOfWeek.ToString().Trim());
        }

        #endregion
    }
}
