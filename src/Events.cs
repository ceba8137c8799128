/*
 * Handles the mail client's window events. When an explorer window opens, it activates the window,
 * hooks that window's events, builds the add-in UI and then wires the menu handlers. When explorer
 * or inspector windows close, it warns if a sync is running and shuts the add-in down once no
 * window remains. The logger and add-in instance are shared statics taken from Connect.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using log4net;
using IXREFEN.ALRAVIA.Shared;

namespace IXREFEN.ALRAVIA {
    public partial class Events
    {
        #region Constructor

        public Events() {
        }

        #endregion

        /// <summary>
        /// Both statics are read once, when the class is first used, so they keep whatever Connect
        /// held at that moment.
        /// </summary>
        private static readonly ILog log = Connect.logAddin;

        private static Addin hhc = Connect.HHCAddin;
              
        public static void registerHHCUIEvents(Explorer currentExplorer) {                     
            Util.refreshGC(-1);           
            registerHHCMenuEvents(currentExplorer);
        }

        #region On New Explorer/Inspector/Item

        /// <summary>
        /// Event sink for when a new view Explorer window is opened
        /// </summary>
        /// <param name="olExplorer">Explorer window that was opened</param>
        public static void onNewExplorer(Explorer olExplorer)
        {
                log.Debug("New Explorer");
            try
            {
                ((_Explorer)olExplorer).Activate();

                registerHHCExplorerEvents(olExplorer);
                // Menu handlers are hooked only after CreateHHOUI has built this window's UI.
                AddinUI.CreateHHOUI(olExplorer);
                registerHHCUIEvents(olExplorer);                               

            }
            catch (System.Exception eX)
            {
                // Any failure is logged and swallowed, so the steps after the failing one are
                // skipped for this window only.
                log.Error(eX.Message);
            }

            log.Debug("/New Explorer");
        }

        /// <summary>
        /// This event is fired after an Explorer window is closed
        /// </summary>
        private static void onExplorerClose() {
            try {
                log.Debug(String.Format("Explorer close - count:{0}", hhc.OutlookApplication.Explorers.Count));

                if (hhc.IsSyncInProcess) {
                    WinUI.Forms.SyncInProcessForm frmSyncInProcess = new WinUI.Forms.SyncInProcessForm();
                    frmSyncInProcess.ShowDialog();
                    frmSyncInProcess.Dispose();
                    frmSyncInProcess = null;
                }

                // Shuts down only when no explorer is active and no inspector is open; closing the
                // last explorer while a message window stays open keeps the add-in running.
                if (hhc.OutlookApplication.ActiveExplorer() == null && hhc.OutlookApplication.Inspectors.Count == 0) {
                    hhc.unInitHHC();                    
                }

                log.Debug("/Explorer close");

            } catch (System.Exception eX) {
                log.Warn("Explorer_Close Exception: " + eX.Message);
            }
        }

        private static void onInspectorClose() {
            try {                 
                // This checks the explorer count, not the active explorer, so shutdown happens
                // only when no explorer exists at all.
                if (hhc.OutlookApplication.Explorers.Count == 0 && hhc.OutlookApplication.Inspectors.Count < 1) {                   
                    hhc.unInitHHC();                     
                }
            } catch (System.Exception eX) {
                log.Warn("Inspector_Close Exception: " + eX.Message);
            }
        }

        #endregion
    }
}
