/*
 * Subscription half of the window events: hooks the new-window events of the explorers and
 * inspectors collections, the close event of each window and the click event of each menu button.
 * Every subscribed object is kept in the add-in's event sink, so that it stays alive with its
 * subscription and is released when the add-in shuts down.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace IXREFEN.ALRAVIA {
    public partial class Events
    {
        #region Register Explorers/Inspectors

        /// <summary>
        /// Hooks the event raised when a new explorer window opens
        /// </summary>
        public static void registerHHCExplorersEvents(Explorers olExplorers)
        {
            olExplorers.NewExplorer += new ExplorersEvents_NewExplorerEventHandler(onNewExplorer);
            keepEventSink(olExplorers);
        }

        /// <summary>
        /// Hooks the event raised when a new inspector window opens
        /// </summary>
        public static void registerHHCInspectorsEvents(Inspectors olInspectors)
        {
            olInspectors.NewInspector += new InspectorsEvents_NewInspectorEventHandler(onNewInspector);
            keepEventSink(olInspectors);
        }

        /// <summary>
        /// Event sink for when an inspector window is opened: hooks its close event
        /// </summary>
        /// <param name="olInspector">Inspector window that was opened</param>
        public static void onNewInspector(Inspector olInspector)
        {
            try
            {
                ((InspectorEvents_10_Event)olInspector).Close += onInspectorClose;
                keepEventSink(olInspector);
            }
            catch (System.Exception eX)
            {
                log.Error(eX.Message);
            }
        }

        #endregion

        #region Register Explorer/Menu

        /// <summary>
        /// Hooks the close event of an explorer window
        /// </summary>
        private static void registerHHCExplorerEvents(Explorer olExplorer)
        {
            // The cast picks the event: Close is also a method of the explorer.
            ((ExplorerEvents_10_Event)olExplorer).Close += onExplorerClose;
            keepEventSink(olExplorer);
        }

        /// <summary>
        /// Hooks the menu buttons of the add-in to their actions; each button object once.
        /// </summary>
        private static void registerHHCMenuEvents(Explorer currentExplorer)
        {
            registerButtonClick(AddinUI.cmbbtnHHCSettings, new Office._CommandBarButtonEvents_ClickEventHandler(Actions.HHCMenuSettingsClicked));
            registerButtonClick(AddinUI.cmbbtnHHCSync, new Office._CommandBarButtonEvents_ClickEventHandler(Actions.HHCMenuSynchronizeClicked));
            registerButtonClick(AddinUI.cmbbtnHHCSendAllData, new Office._CommandBarButtonEvents_ClickEventHandler(Actions.HHCMenuSendAllDataClicked));
            registerButtonClick(AddinUI.cmbbtnHHCEraseData, new Office._CommandBarButtonEvents_ClickEventHandler(Actions.HHCMenuEraseDataClicked));
            registerButtonClick(AddinUI.cmbbtnHHCSyncOn, new Office._CommandBarButtonEvents_ClickEventHandler(Actions.HHCMenuSyncOnClicked));
            registerButtonClick(AddinUI.cmbbtnHHCPreferences, new Office._CommandBarButtonEvents_ClickEventHandler(Actions.HHCMenuPreferencesClicked));
            registerButtonClick(AddinUI.cmbbtnHHCHelp, new Office._CommandBarButtonEvents_ClickEventHandler(Actions.HHCMenuHelpClicked));
            registerButtonClick(AddinUI.cmbbtnHHCAbout, new Office._CommandBarButtonEvents_ClickEventHandler(Actions.HHCMenuAboutClicked));
        }

        /// <summary>
        /// A button already in the event sink has its handler, so it is skipped.
        /// </summary>
        private static void registerButtonClick(Office.CommandBarButton button, Office._CommandBarButtonEvents_ClickEventHandler handler)
        {
            if (button == null || hhc.eventSink == null || hhc.eventSink.Contains(button))
            {
                return;
            }
            button.Click += handler;
            hhc.eventSink.Add(button);
        }

        /// <summary>
        /// Keeps a subscribed object for the lifetime of the add-in
        /// </summary>
        private static void keepEventSink(object subscribed)
        {
            if (hhc.eventSink != null && !hhc.eventSink.Contains(subscribed))
            {
                hhc.eventSink.Add(subscribed);
            }
        }

        #endregion
    }
}
