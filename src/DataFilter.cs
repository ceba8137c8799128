/*
 * Builds the set of Outlook items to send to a handheld and keeps a local SyncLog table in step
 * with it. A DataFilter is built from a sync mode and a filter config. Outside review mode,
 * setSyncLogDBConnection must run first: it opens the Jet database, starts one transaction and
 * marks every SyncLog row 'D'. createFilterResult then walks each configured folder and its
 * subfolders through a MAPI table. For each row, updateFilterResult calls checkSyncLog to insert
 * the entry as 'N' or re-mark it 'M' or 'U', and adds every item except 'U' ones to the
 * DataFilterResult; rows still at 'D' afterwards are added as deletions. resetSyncLogDBConnection
 * commits the log changes and rollbackSyncLog discards them, while the static counting methods
 * read folders without touching the log.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Text;
using System.Security.Principal;
using System.Windows.Forms;
using System.Security;

using Microsoft.Win32;

using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;

using log4net;
using log4net.Core;
using log4net.Appender;
using log4net.Layout;

using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.DomainModel;
using IXREFEN.ALRAVIA.Shared.Exceptions;

namespace IXREFEN.ALRAVIA {
    /// <summary>
    /// Raised once per processed row in review mode with the fraction done (itemCount / totalItems)
    /// and a status text formatted with the folder name.
    /// </summary>
    public delegate void ItemsPercentCalculatedEventHandler(double percent, string statusMsg);
    /// <summary>
    /// Raised once by createFilterResult after all folders are walked, before deleted SyncLog rows
    /// are added to the same result object.
    /// </summary>
    public delegate void DatabaseSizeCalculatedEventHandler(DataFilterResult dfResult);

    /// <summary>
    /// Pair of counters filled per folder config by the two static counting methods; Total and
    /// Syncable are summed over every matching subfolder.
    /// </summary>
    public struct ItemsCount {
        public int Syncable;
        public int Total;

        public ItemsCount(int syncable, int total) {
            this.Syncable = syncable;
            this.Total = total;
        }
    }

    /// <summary>
    /// Holds one sync pass: the filter settings taken from the constructor, the result of the last
    /// createFilterResult call, and the SyncLog connection, transaction and prepared commands
    /// shared by the private log methods.
    /// </summary>
    public class DataFilter {
        /// <summary>
        /// Shared logger taken from Connect, so its debug and warn switches apply to all DataFilter
        /// instances.
        /// </summary>
        private static readonly ILog log = Connect.logSQL;

        public event ItemsPercentCalculatedEventHandler ItemsPercentCalculatedEvent;
        public event DatabaseSizeCalculatedEventHandler DatabaseSizeCalculatedEvent;

        /// <summary>
        /// Cached once in the constructor so the row loops skip building debug strings when debug
        /// logging is off.
        /// </summary>
        private bool isLogDebug;
        private bool isLogWarn;
        /// <summary>
        /// The three columns read from each MAPI table row; createFilterResult reads them by
        /// position: 0 short-term entry ID, 1 long-term entry ID, 2 last modification time.
        /// </summary>
        private object[] MAPIColumns;
        /// <summary>
        /// Add-in instance supplying the last sync time and resource strings.
        /// </summary>
        private Addin hho;

        private Shared.SyncMode syncMode;

        private bool isSyncAllData;
        private bool isSendPrivateData;
        private System.Collections.ArrayList filterConfigList;
        private System.Collections.ArrayList selectedCategoriesList;

        /// <summary>
        /// Replaced with a new empty result at the start of every createFilterResult call and
        /// returned by FilterResult.
        /// </summary>
        private DataFilterResult m_dfResult;

        /// <summary>
        /// Opened by setSyncLogDBConnection and used by all prepared commands; it stays null in
        /// review mode, which addDeletedItemsToFilter checks.
        /// </summary>
        private OleDbConnection conSyncLog;
        private OleDbCommand cmdSelectEntryID;
        private OleDbCommand cmdInsertToSyncLog;
        private OleDbCommand cmdUpdateUpdateType;
        private OleDbCommand cmdSelectUpdateType;
        /// <summary>
        /// The single transaction holding every SyncLog write of a pass, including the initial
        /// mark-all-'D' step; it is ended by resetSyncLogDBConnection (commit) or rollbackSyncLog.
        /// </summary>
        private OleDbTransaction syncTransaction;

        /// <summary>
        /// datafiler to filter items from MAPI datafile for synchronisation
        /// </summary>
        /// <param name="syncMode">reviewData, overwriteOnHandheld, overwriteInOutlook, synchronize</param>
        /// <param name="dfConfig"></param>
        public DataFilter(Shared.SyncMode syncMode, DataFilterConfig dfConfig) { 
            // A failure anywhere in this block is only logged at debug level, so the object is
            // still returned with the fields set before the failure.
            try {
                hho = Connect.HHCAddin;
                this.syncMode = syncMode;
                this.isSyncAllData = dfConfig.IsSyncAllData;
                this.isSendPrivateData = dfConfig.IsSendPrivateData;
                this.selectedCategoriesList = dfConfig.SelectedCategories;
                this.filterConfigList = dfConfig.ConfigList;
                
                // set filter
                this.MAPIColumns = new object[] { 
                    Constants.PR_ENTRYID,    // ID for entryID
                    Constants.PR_LONGTERM_ENTRYID_FROM_TABLE,    // ID for long-term entryID
                    Constants.PR_LAST_MODIFICATION_TIME     // ID for last modification time
                };

                this.isLogDebug = log.IsDebugEnabled;
                this.isLogWarn = log.IsWarnEnabled;
            
            } catch (Exception ex) {
                log.Debug(ex.Message);
            }
        }

        public DataFilterResult FilterResult {
            get { return this.m_dfResult; }
        }

        /// <summary>
        /// Counts contacts per folder config. Total is the unrestricted item count, and Syncable is
        /// either the restricted row count (syncAll) or the number of restricted rows whose
        /// categories pass HHCOutlookContact.isSyncable.
        /// </summary>
        public static ItemsCount countSyncableContactsFromMAPI(HHCDataFilterConfigItem dfCI, bool syncAll) {
            log.Debug("\tgetSyncableItemsCount");
            
            HHCMAPIFolder hhcMFolder = new HHCMAPIFolder();
            HHCOutlookContact ocContact = null;

            MAPITable mapiTable = (MAPITable)Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.J2XMAPITable");

            object[] mapiRow;
            object[] columns = null;

            int nbKeywords;
            ArrayList folderListArray = new ArrayList();
            String sDefaultMessageClass = dfCI.DefaultMessageClass;
            ItemsCount itemscount = new ItemsCount();
            // Fills folderListArray with the sync folder and its subfolders for the given message
            // class.
            HHCMAPIFolder.getHHOSubFoldersList(dfCI.SyncFolder, sDefaultMessageClass, folderListArray);
            int contactnotcontact = 0;

            for (int i = 0; i < folderListArray.Count; i++) {
                hhcMFolder = (HHCMAPIFolder)folderListArray[i];
                // Empty folders and folders of another default message class are skipped and add
                // nothing to either count.
                if (hhcMFolder.MAPIFolder.Items.Count > 0 && hhcMFolder.MAPIFolder.DefaultMessageClass.Equals(dfCI.DefaultMessageClass)) {
                    // The column set is built once, from the first folder whose first item is a
                    // ContactItem, and then reused for later folders.
                    if (ocContact == null){
                        if (hhcMFolder.MAPIFolder.Items[1] is Outlook.ContactItem) {
                            ocContact = new HHCOutlookContact((Outlook.ContactItem)hhcMFolder.MAPIFolder.Items[1]);
                            // The categories column tag is the named-property ID of "Keywords",
                            // resolved on a real contact and offset by a fixed constant; the third
                            // column then returns the categories read below as mapiRow[2].
                            nbKeywords = ocContact.SafeContact.GetIDsFromNames("{00020329-0000-0000-C000-000000000046}", "Keywords") + 0x101E;
                            columns = new object[] { 
                                Constants.PR_ENTRYID,     // ID for entryID
                                Constants.PR_LONGTERM_ENTRYID_FROM_TABLE,     // ID for long-term entryID
                                nbKeywords      // ID for categories
                            };
                        }
                        else {
                            // Counted only while no contact has been found yet; it is subtracted
                            // from this folder's Total below and then reset, so a 10-item folder
                            // whose first item is not a contact adds 9.
                            contactnotcontact ++;
                        }
                    }

                    // set restriction
                    if (dfCI.Restrict.Equals("") == false) {
                        mapiTable.Item = hhcMFolder.MAPIFolder.Items.Restrict(dfCI.Restrict);
                    }
                    else {
                        mapiTable.Item = hhcMFolder.MAPIFolder.Items;
                    }
                    // Until a contact has been seen, columns stays null and the table keeps its
                    // default columns.
                    if (columns != null) {
                        mapiTable.Columns = columns;
                    }

                    itemscount.Total += hhcMFolder.MAPIFolder.Items.Count - contactnotcontact;
                    contactnotcontact = 0;
                    if (syncAll) {
                        // With syncAll, every row that passes the restriction counts as syncable,
                        // without reading categories.
                        itemscount.Syncable += mapiTable.RowCount;
                    }
                    else {
                        string categories;
                        mapiTable.GoToFirst();

                        while ((mapiRow = (object[])mapiTable.GetRow()) != null) {
                            // A row whose categories cannot be read is logged and not counted;
                            // counting continues with the next row.
                            try{
                                categories = DataFilterConfig.getCategoriesAsStringFromMAPI(mapiRow[2]);
                                if (HHCOutlookContact.isSyncable(categories)){
                                    itemscount.Syncable++;                                    
                                }
                            }
                            catch(Exception ex){
                                log.Warn("\t\tunable to get categories:" + ex.Message);
                            }
                        }
                    }
                }
            }

            log.Debug(String.Format("\t/syncableItemsCount:{0}/{1}", itemscount.Syncable, itemscount.Total));
            return itemscount;
        }

        	
        /// <summary>
        /// Counts for any item class. Total adds each matching folder's full item count, and
        /// Syncable adds the row count after applying the config's Restrict filter, if one is set.
        /// </summary>
        public static ItemsCount countSyncableItems(HHCDataFilterConfigItem dfCI){
            log.Debug("\tSyncableItemsCount");

            HHCMAPIFolder hhcMFolder = new HHCMAPIFolder();

            MAPITable mapiTable = (MAPITable)Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.J2XMAPITable");

            ArrayList folderListArray = new ArrayList();
            String sDefaultMessageClass = dfCI.DefaultMessageClass;

            ItemsCount itemscount = new ItemsCount();
            HHCMAPIFolder.getHHOSubFoldersList(dfCI.SyncFolder, sDefaultMessageClass, folderListArray);
            for (int i = 0; i < folderListArray.Count; i++) {
                hhcMFolder = (HHCMAPIFolder)folderListArray[i];
                if (hhcMFolder.MAPIFolder.Items.Count > 0 && hhcMFolder.MAPIFolder.DefaultMessageClass.Equals(dfCI.DefaultMessageClass)) {
                    // Appointments are sorted by Start before IncludeRecurrences is set, the order
                    // Outlook needs for recurring appointments to be expanded into occurrences
                    // when the items are enumerated.
                    if (hhcMFolder.MAPIFolder.DefaultMessageClass.Equals("IPM.Appointment")) {
                        hhcMFolder.MAPIFolder.Items.Sort("Start", false);
                        hhcMFolder.MAPIFolder.Items.IncludeRecurrences = true;
                        log.Debug("mf.MAPIFolder.Items.IncludeRecurrences: " + hhcMFolder.MAPIFolder.Items.IncludeRecurrences.ToString());
                    }

                    itemscount.Total += hhcMFolder.MAPIFolder.Items.Count;

                    // set restriction
                    if (dfCI.Restrict.Equals("") == false) {
                        mapiTable.Item = hhcMFolder.MAPIFolder.Items.Restrict(dfCI.Restrict);
                    }
                    else {
                        mapiTable.Item = hhcMFolder.MAPIFolder.Items;
                    }

                    itemscount.Syncable += mapiTable.RowCount;
                }
            }

            log.Debug(String.Format("\t/syncableItemsCount:{0}/{1}", itemscount.Syncable, itemscount.Total));
            return itemscount;
        }

        /// <summary>
        /// Must follow setSyncLogDBConnection in any mode except reviewData and
        /// eraseDataOnHandheld, because updateFilterResult writes through the prepared SyncLog
        /// commands. Any failure is logged and rethrown as HHCException with the same message.
        /// </summary>
        public void createFilterResult() {
            if(isLogDebug){
                log.Debug("createFilterResult");
            }
            m_dfResult = new DataFilterResult();
            // Erase mode returns the new empty result without reading any folder.
            if(syncMode == Shared.SyncMode.eraseDataOnHandheld){                
                return;
            }

            HHCMAPIFolder hhoOLFolder = null;
            HHCOutlookItem hhoOutlookItem = null;
            MAPITable mapiTable = null;

            // The last sync time is converted to UTC once and passed to every checkSyncLog call
            // for the M/U decision.
            DateTime lastTimeSync = hho.AddinSettings.LastTimeSync;
            DateTime lastTimeSyncUTC = lastTimeSync.ToUniversalTime();

            try {
                // Starts at 1 so the first progress event already reports one item done; with 200
                // items the fractions run 0.005, 0.010 up to 1.0.
                int itemCount = 1;
                string progressFormat = hho.getResourceString("msg.progress.status");
                if (isLogDebug) {
                    log.Debug("\t\tProcessing folders list");
                }

                hhoOLFolder = new HHCMAPIFolder();
                
                mapiTable = (MAPITable)Microsoft.VisualBasic.Interaction.CreateObject("IXREFENRedemption.J2XMAPITable");
                double totalItems = 0F;

                // The progress denominator is needed only in review mode, the only mode that
                // raises ItemsPercentCalculatedEvent; it sums the unrestricted Total of each
                // config.
                if (syncMode == Shared.SyncMode.reviewData) {
                    //get total count of items in filterconfigs
                    for (int i = 0; i < filterConfigList.Count; i++) {
                        HHCDataFilterConfigItem item = (HHCDataFilterConfigItem)filterConfigList[i];
                        totalItems += countSyncableItems(item).Total;
                    }
                }

                string restrict = "";
                bool calculateDBDetails = true;
                for (int i = 0; i < filterConfigList.Count; i++) {
                    HHCDataFilterConfigItem item = (HHCDataFilterConfigItem)filterConfigList[i];

                    string defaultMessageClass = item.DefaultMessageClass;
                    restrict = item.Restrict;
                    // The store ID of the configured root folder is used to open items from all of
                    // its subfolders.
                    string syncFolderStoreID = item.SyncFolder.StoreID;

                    ArrayList folderListArray = new ArrayList();
                    HHCMAPIFolder.getHHOSubFoldersList(item.SyncFolder, defaultMessageClass, folderListArray);

                    for (int j = 0; j < folderListArray.Count; j++) {
                        hhoOLFolder = (HHCMAPIFolder)folderListArray[j];
                        // Subfolders of a different default message class are skipped.
                        if (hhoOLFolder.MAPIFolder.DefaultMessageClass.Equals(defaultMessageClass)) {
                            if (isLogDebug) {
                                log.Debug(String.Format("\tFolder: {0} - items:{1}", hhoOLFolder.MAPIFolder.Name, hhoOLFolder.MAPIFolder.Items.Count));
                            }
                            if (hhoOLFolder.MAPIFolder.DefaultMessageClass.Equals("IPM.Appointment")) {
                                hhoOLFolder.MAPIFolder.Items.Sort("Start", false);
                                hhoOLFolder.MAPIFolder.Items.IncludeRecurrences = true;
                                log.Debug("mf.MAPIFolder.Items.IncludeRecurrences: " + hhoOLFolder.MAPIFolder.Items.IncludeRecurrences.ToString());
                            }
                            if (isLogDebug) {
                                log.Debug("\t\tRestrict: " + restrict);
                            }

                            // set restriction
                            if (restrict.Equals("") == false) {
                                mapiTable.Item = hhoOLFolder.MAPIFolder.Items.Restrict(restrict);
                            } else {
                                mapiTable.Item = hhoOLFolder.MAPIFolder.Items;
                            }

                            // set the columns
                            mapiTable.Columns = this.MAPIColumns;

                            double total = mapiTable.RowCount;

                            if (isLogDebug) {
                                log.Debug(string.Format("\t\tMAPITable processing rows: {0}", total));
                            }

                            // loop for each item in the folder to get MAPIColumns
                            mapiTable.GoToFirst();
                            object[] arrRow;
                            int rows = 0;
                            while ((arrRow = (object[])mapiTable.GetRow()) != null) {
                                try {
                                    // The long-term entry ID is preferred, and the short-term one
                                    // is used when it comes back empty.
                                    string entryID = DataFilterConfig.getEntryIDFromMAPI(arrRow[1]);
                                    if (entryID.Equals("")) {
                                        entryID = DataFilterConfig.getEntryIDFromMAPI(arrRow[0]);
                                    }
                                    // A row whose modification time is not a DateTime throws here
                                    // and is handled by the catch below.
                                    DateTime modificationTime = (DateTime)arrRow[2];
                                   
                                    hhoOutlookItem = HHCOutlookItem.getHHOItem(entryID, syncFolderStoreID);

                                    if (hhoOutlookItem.ItemType == Outlook.OlItemType.olAppointmentItem) {
                                        int recExceptionsCount = HHCOutlookAppointment.RecExceptions.Count;
                                    }

                                    // Only contacts are filtered by category, and only when not
                                    // syncing all data; every other item type always goes to
                                    // updateFilterResult.
                                    if (! isSyncAllData && hhoOutlookItem.ItemType == Outlook.OlItemType.olContactItem) {
                                        if (((HHCOutlookContact)hhoOutlookItem).IsSyncable) {
                                            updateFilterResult(hhoOutlookItem, modificationTime, lastTimeSyncUTC, hhoOLFolder);
                                        }
                                    } else {
                                        // add to datafilter results
                                        updateFilterResult(hhoOutlookItem, modificationTime, lastTimeSyncUTC, hhoOLFolder);
                                    }

                                    // Review mode also accumulates database-size details and
                                    // reports progress per row, whether or not the item was added.
                                    if (syncMode == Shared.SyncMode.reviewData) {
                                        if (calculateDBDetails) {
                                            m_dfResult.updateDBDetails(hhoOutlookItem);
                                        }
                                        if (ItemsPercentCalculatedEvent != null) {
                                            ItemsPercentCalculatedEvent(itemCount/ totalItems,
                                                String.Format(progressFormat, hhoOLFolder.MAPIFolder.Name));
                                        }
                                        itemCount++;
                                    }
                                    calculateDBDetails = true;
                                } catch (HHCExceptionMaxLimitExceeded ex) {
                                    // item limits reached! don't create result
                                    log.Debug("Max limit exceeded");
                                    // Rethrown as a new exception so that it leaves the row loop
                                    // instead of being swallowed by the general catch below; the
                                    // outer catch then rewraps it as HHCException.
                                    throw new HHCExceptionMaxLimitExceeded(ex.Message);
                                } catch (Exception ex) {
                                    log.Warn("\tProcessing items: " + ex.Message);
                                    // in a sync an item left out keeps its SyncLog row at 'D' and goes to the handheld as
                                    // deleted: the sync fails instead; only items of a kind that is not synced are skipped
                                    if (syncMode != Shared.SyncMode.reviewData && !(ex is UnsupportedOutlookTypeException)) {
                                        throw;
                                    }
                                }
                                // The returned counter is passed back in on every row, and -1 is
                                // passed after each folder and at the end.
                                rows = Util.refreshGC(rows);
                            }

                            if (isLogDebug) {
                                log.Debug("\t/Folder: " + hhoOLFolder.MAPIFolder.Name);
                            }

                            Util.refreshGC(-1);

                        }
                    } //for folderListArray
                }

                // In sync modes this fires before deletions are added, so subscribers see the
                // result without the 'D' entries.
                if (DatabaseSizeCalculatedEvent != null) {
                    DatabaseSizeCalculatedEvent(m_dfResult);
                }

                if (isLogDebug) {
                    log.Debug("\t/Processing folders list");
                }

                // Only sync passes read the log for deletions, since review mode never opens it.
                if (syncMode != Shared.SyncMode.reviewData) {
                    if (isLogDebug) {
                        log.Debug("\tUpdate filter result for Deleted items");
                    }

                    addDeletedItemsToFilter();

                    if (isLogDebug) {
                        log.Debug("\t/Update filter result for Deleted items");
                    }
                }
            }
            catch (Exception ex) {
                log.Error(ex.Message);
                throw new HHCException(ex.Message);
            }
            finally {
                // Runs on success and failure, and releases the MAPI table and whichever folder
                // and item the variables last held.
                Util.disposeCOMObject(mapiTable);
                mapiTable = null;
                if (hhoOLFolder != null) {
                    hhoOLFolder.Dispose();
                }
                hhoOLFolder = null;
                if (hhoOutlookItem != null) {
                    hhoOutlookItem.Dispose();
                }
                hhoOutlookItem = null;
                Util.refreshGC(-1);
            }

            if (isLogDebug) {
                log.Debug("/createFilterResult: " + System.DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Every command is bound to the current connection and transaction, so it must be created
        /// after setSyncLogDBConnection has begun the transaction; ADO.NET rejects a command
        /// without the pending transaction on that connection.
        /// </summary>
        private OleDbCommand createOLECommand(string sqlCommand) {
            OleDbCommand oleCommand = new OleDbCommand(sqlCommand, conSyncLog);
            oleCommand.CommandType = CommandType.Text;
            oleCommand.Transaction = syncTransaction;

            return oleCommand;
        }

        /// <summary>
        /// create sqlcommands to insert, update, select
        /// </summary>
        public void setSyncLogDBConnection() {
            // In review mode nothing is opened, and all command fields stay null.
            if (syncMode != Shared.SyncMode.reviewData) {
                try {
                    // Fixed size for every entry ID parameter below.
                    int SQLDBEntryIDLength = 140;
                    string pwd = "<sync-log-password>";
                    string connString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data source=" + Connect.HHCSyncLogPath + ";Jet OLEDB:Database Password=" + pwd;
                    conSyncLog = new OleDbConnection();
                    conSyncLog.ConnectionString = connString;
                    conSyncLog.Open();
                    syncTransaction = conSyncLog.BeginTransaction();

                    // Runs inside the new transaction before any item is checked: after the walk,
                    // any row not touched by checkSyncLog or inserted stays 'D' and is reported as
                    // deleted.
                    updateTypeAsDeleted();

                    // select the item matching the given entryID
                    string selectSQL = "SELECT EntryID " +
                                "FROM SyncLog " +
                                "WHERE EntryID =?";
                    cmdSelectEntryID = createOLECommand(selectSQL);
                    cmdSelectEntryID.Parameters.Add(new OleDbParameter("id", OleDbType.Char));
                    cmdSelectEntryID.Parameters[0].Size = SQLDBEntryIDLength;
                    cmdSelectEntryID.Prepare();

                    // insert a new row into the SyncLog table
                    string insertSQL = "INSERT INTO SyncLog( " +
                                    "EntryID," +
                                    "UpdateType, " +
                                    "ItemType " +
                                    ") VALUES (?, 'N', ?)";
                    // New rows are always written with UpdateType 'N'; only the entry ID and the
                    // numeric Outlook item type are parameters.
                    cmdInsertToSyncLog = createOLECommand(insertSQL);
                    cmdInsertToSyncLog.Parameters.Add(new OleDbParameter("id", OleDbType.Char));
                    cmdInsertToSyncLog.Parameters.Add(new OleDbParameter("itemType", OleDbType.SmallInt));
                    cmdInsertToSyncLog.Parameters[0].Size = SQLDBEntryIDLength;
                    cmdInsertToSyncLog.Parameters[1].Size = 1;
                    cmdInsertToSyncLog.Prepare();


                    // update the UpdateType field of the record matching the given EntryID
                    string updateSQL = "UPDATE SyncLog " +
                                    "SET UpdateType = ? " +
                                    "WHERE EntryID = ?";
                    cmdUpdateUpdateType = createOLECommand(updateSQL);
                    cmdUpdateUpdateType.Parameters.Add(new OleDbParameter("type", OleDbType.Char));
                    cmdUpdateUpdateType.Parameters.Add(new OleDbParameter("id", OleDbType.Char));
                    cmdUpdateUpdateType.Parameters[0].Size = 1;
                    cmdUpdateUpdateType.Parameters[1].Size = SQLDBEntryIDLength;
                    cmdUpdateUpdateType.Prepare();


                    // select from SyncLog where UpdateType = ?
                    string selectUpdateTypeSQL = "SELECT EntryID, UpdateType, ItemType " +
                                "FROM SyncLog " +
                                "WHERE UpdateType = ?";
                    cmdSelectUpdateType = createOLECommand(selectUpdateTypeSQL);
                    cmdSelectUpdateType.Parameters.Add(new OleDbParameter("type", OleDbType.Char));
                    cmdSelectUpdateType.Parameters[0].Size = 1;
                    cmdSelectUpdateType.Prepare();
                }
                catch (Exception ex) {
                    log.Error(ex.Message);
                    throw new HHCException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Commits every SyncLog change of the pass and closes the connection; it needs the
        /// transaction and connection opened by setSyncLogDBConnection.
        /// </summary>
        public void resetSyncLogDBConnection() {
            //set command objects to null
            cmdSelectEntryID = null;
            cmdInsertToSyncLog = null;
            cmdUpdateUpdateType = null;
            cmdSelectUpdateType = null;

            // Commit the transaction.
            syncTransaction.Commit();
            syncTransaction = null;

            // Close the connection.
            conSyncLog.Close();
            conSyncLog = null;
        }

        public void rollbackSyncLog() {
            // after commitSyncLog (or when the connection never opened) there is nothing to roll back
            if (syncTransaction == null || conSyncLog == null) return;
            try {
                // Rollback is only attempted while the connection is open; the finally block
                // closes the connection in every case.
                if( syncTransaction.Connection.State != ConnectionState.Closed) {
                    syncTransaction.Rollback();
                }
            } catch (OleDbException ex) {
                if (syncTransaction.Connection != null) {
                    log.Error("Exception: " + ex.GetType() +
                        " was encountered while attempting to roll back the transaction.");
                }
            } finally {
                conSyncLog.Close();
            }
        }

        /// <summary>
        /// Resets the whole table to 'D', with no WHERE clause; a failure aborts the pass as
        /// HHCException.
        /// </summary>
        private void updateTypeAsDeleted() {
            // Mark all records in the client table as needing to be deleted on hand held (UpdateType='D')
            String sqlCommand = "UPDATE SyncLog SET UpdateType = 'D'";
                 
            OleDbCommand command = createOLECommand(sqlCommand);
            log.Debug("\tset updateType as deleted: " + sqlCommand);

            int updateCount = 0;
            try {
                updateCount = command.ExecuteNonQuery();
                log.Debug("\t\tSet updateType as deleted: " + Convert.ToString(updateCount));
            }
            catch (Exception ex) {
                log.Error(ex.Message);
                throw new HHCException("\tUpdating UpdateType failed !!!");
            }
            finally {
                command = null;
            }
            
            log.Debug("\t/set updateType as deleted");
        }

        /// <summary>
        /// insert entryID in the table
        /// </summary>
        /// <param name="hhoOLItem"></param>
        private void insertToSyncLog(HHCOutlookItem hhoOLItem) {
            cmdInsertToSyncLog.Parameters[0].Value = hhoOLItem.EntryID;
            cmdInsertToSyncLog.Parameters[1].Value = (int)hhoOLItem.ItemType;
            cmdInsertToSyncLog.ExecuteNonQuery();
        }

        /// <summary>
        /// Adds one 'N' row per item in the given list; a null list adds nothing.
        /// </summary>
        public void insertNewItemsToSyncLogDB(System.Collections.ArrayList alAppendFromHHList) {
            if (alAppendFromHHList != null) {
                for (int i = 0; i < alAppendFromHHList.Count; i++) {
                    insertToSyncLog((HHCOutlookItem)alAppendFromHHList[i]);
                }
            }
        }

        /// <summary>
        /// Deletes the local outlook sync log table
        /// </summary>
        /// <param name="deleteMode">see constants</param>
        public void deleteSyncLog(DeleteSyncLogMode deleteMode){
            log.Debug("\tdelete SyncLog");
            StringBuilder sqlCommand = new StringBuilder();
            sqlCommand.Append("DELETE FROM SyncLog ");

            // updateTypeDeletedOnly removes only rows still marked 'D'; any other mode empties the
            // table.
            if (deleteMode == DeleteSyncLogMode.updateTypeDeletedOnly) {
                sqlCommand.Append("WHERE UpdateType='D'");
            }

            string command = sqlCommand.ToString();
            OleDbCommand cmdSyncLog = createOLECommand(command);

            try {
                int updateCount = cmdSyncLog.ExecuteNonQuery();
                log.Debug("\t/delete SyncLog - " + command + " : " + Convert.ToString(updateCount));
            }
            catch (Exception ex) {
                log.Error(ex.Message);
                throw new HHCException("Deleting SyncLog failed!!!");
            }
            finally{
                cmdSyncLog = null;
            }            
        }

        /// <summary>
        /// Returns "N" for an entry not yet in the log (and inserts it). For a known entry it
        /// returns "M" when modified at or after the last sync, otherwise "U", and writes that
        /// value over the row's 'D'. Example: last sync 10:00 UTC, modified 10:05 gives "M",
        /// modified 09:00 gives "U".
        /// </summary>
        private string checkSyncLog(HHCOutlookItem hhoOutlookItem, DateTime eTime, DateTime lastTimeSyncUTC) {
            string contactNewModifiedUpdated;
            string result = "N";
            try {
                //find out what row does the entryid exist
                //null will be returned if entry does not exist
                cmdSelectEntryID.Parameters[0].Value = hhoOutlookItem.EntryID;
                // ExecuteScalar gives null when no row matches, which is read as a new entry.
                contactNewModifiedUpdated = (string)cmdSelectEntryID.ExecuteScalar();

                //save entryid if it does not exist and
                if (contactNewModifiedUpdated == null || !contactNewModifiedUpdated.Equals(hhoOutlookItem.EntryID)) {
                    insertToSyncLog(hhoOutlookItem);
                }
                else {
                    //determine updatetype
                    if(eTime.CompareTo(lastTimeSyncUTC) >= 0){
                        result = "M";
                    } else {
                        result = "U";
                    }

                    //update updatetype
                    cmdUpdateUpdateType.Parameters[0].Value = result;
                    cmdUpdateUpdateType.Parameters[1].Value = hhoOutlookItem.EntryID;
                    cmdUpdateUpdateType.ExecuteNonQuery();
                }
            } catch (Exception ex) {
                log.Error(ex.Message);
                throw new HHCException("Updating SyncLog failed!\n" + ex.Message );
            }

            return result;
        }

        /// <summary>
        /// Reads every row still at 'D' after the folder walk and adds each one to the result under
        /// its stored item type, with an item that carries only the ID property; with no open
        /// connection it adds nothing.
        /// </summary>
        private void addDeletedItemsToFilter() {
            OleDbDataReader drReader = null;
            try {
                if (conSyncLog != null) {
                    // Filter SyncLog by UpdateType = 'D' and select EntryID and ItemType column
                    string updateType = "D";
                    cmdSelectUpdateType.Parameters[0].Value = updateType;
                    drReader = cmdSelectUpdateType.ExecuteReader();

                    int ordItemType = drReader.GetOrdinal("ItemType");
                    int ordEntryID = drReader.GetOrdinal("EntryID");

                    while (drReader.Read()) {
                        // ItemType was stored as the integer value of OlItemType by
                        // insertToSyncLog, so it casts straight back.
                        int itemType = drReader.GetInt16(ordItemType);
                        string contactEntryID = drReader.GetString(ordEntryID);
                        FilterResult.add((Outlook.OlItemType)itemType, new HHCDataFilterItem(contactEntryID, updateType));
                    }
                    drReader.Close();                    
                }
            } catch (Exception ex) {
                log.Warn("Error adding deleted items to the filter. Error is: " + ex.Message);
                // the sync would drop the 'D' rows without telling the handheld: it fails instead
                throw new HHCException(ex.Message);
            } finally {
                if (drReader != null) {
                    drReader.Close();
                }
            }
        }

        /// <summary>
        /// update filter result
        /// </summary>
        /// <param name="hhoOutlookItem"></param>
        private void updateFilterResult(HHCOutlookItem hhoOutlookItem, DateTime eTime, DateTime lastTimeSyncUTC, HHCMAPIFolder mf) {

            HHCDataFilterItem hhcDFI1 = null;
            string entryID = hhoOutlookItem.EntryID;
            Outlook.OlItemType itemType = hhoOutlookItem.ItemType;
            string updateType;

            // Compare modificationtime with last sync time if it is not in review data mode
            if (syncMode == Shared.SyncMode.reviewData) {
                updateType = "N";
            } else {
                // determine if the item has to be modified in the database
                updateType = checkSyncLog(hhoOutlookItem, eTime, lastTimeSyncUTC);
            }

            // "U" means unchanged since the last sync: the log row already moved off 'D', so the
            // item is neither sent nor reported as deleted.
            if (updateType != "U") {
                // add the recordupdate to filterresult
                Hashtable itemProperties = hhoOutlookItem.getValuesFromOutlook(false, mf);
                HHCOutlookItem.addUpdateType(updateType, itemProperties);

                // Recurring appointments carry a list of per-exception property tables; other
                // items have none.
                ArrayList el = (ArrayList)itemProperties["ExceptionsValuesList"];
                
                string recurExUpdateType = "";

                if (el != null) {
                    Hashtable rvl = null;
                    for (int j = 0; j < el.Count; j++) {
                        rvl = (Hashtable)el[j];
                        recurExUpdateType = updateType;
                        // A deleted occurrence is sent as "D"; its marker key is removed so it
                        // does not go out as a property.
                        if (rvl["exceptionDeleted"] != null) {
                            recurExUpdateType = "D";
                            rvl.Remove("exceptionDeleted");
                        }
                        HHCOutlookItem.addUpdateType(recurExUpdateType, rvl);
                        // Exception tables left empty produce no filter item.
                        if (rvl.Count > 0) {
                            // add for each recurring exception a new HHCDataFilterItem
                            hhcDFI1 = new HHCDataFilterItem(entryID, recurExUpdateType, rvl);
                            // Exception items are added only in sync modes, while the main item
                            // below is added in every mode.
                            if (!syncMode.Equals(Shared.SyncMode.reviewData)) {
                                FilterResult.add(itemType, hhcDFI1);
                            }
                        }
                        // Removed so the main item's properties do not also carry the exception
                        // list.
                        itemProperties.Remove("ExceptionsValuesList");
                    }
                    object isException = rvl["IsException"];
                }

                // add recordupdate with recurring exceptions to SyncMailResult
                hhcDFI1 = new HHCDataFilterItem(entryID, updateType, itemProperties);
                FilterResult.add(itemType, hhcDFI1);
            }

            // Checked after every item, so a pass stops at the first item that pushes the result
            // over its limit.
            if (syncMode != Shared.SyncMode.reviewData && FilterResult.isMaxLimitWarning()) {
                log.Debug("Max limit exceeded");
                throw new HHCExceptionMaxLimitExceeded(hho.getResourceString("exception.maxlimit.exceeded"));
            }            
        }
    }

    /// <summary>
    /// One entry of a DataFilterResult: an entry ID, its update type and the property table sent
    /// for it.
    /// </summary>
    public class HHCDataFilterItem {
        public string entryID;
        public string updateType;
        public Hashtable itemProperties;

        /// <summary>
        /// Used for deleted rows: the only property is "ID", made of the update type followed by
        /// the entry ID, for example "D" plus the entry ID.
        /// </summary>
        public HHCDataFilterItem(string entryID, string updateType) {
            this.entryID = entryID;
            this.updateType = updateType;
            this.itemProperties = new Hashtable();
            this.itemProperties.Add("ID", updateType + entryID);
        }

        /// <summary>
        /// Keeps the given table itself as the property set, so later changes to that table show in
        /// this item.
        /// </summary>
        public HHCDataFilterItem(string entryID, string updateType, Hashtable ht) {
            this.entryID = entryID;
            this.updateType = updateType;
            this.itemProperties = ht;
        }
    }
}
