/*
 * Runs the add-in's menu and toolbar actions: each CommandBarButton click handler forwards to a
 * static helper that works on the shared add-in object taken from Connect. Settings changes go
 * through a three-state wizard. CreateWizardNavigator builds it, a WizardController wraps it, and
 * SettingsFormShow shows it modally, pausing the sync timer while the dialog is up. Sync, send-all
 * and erase each call isSyncInProcess first, and stop when a sync is already running; send-all and
 * erase also ask for Yes/No confirmation before starting the add-in's worker. The
 * hhc.SettingsFormOpen flag and the static frm field are shared state that stop a second settings
 * dialog from opening. The utility region bulk-creates test contacts or appointments in the
 * current Outlook folder.
 */
using System;
using System.Windows.Forms;

using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.WinUI.Forms;
using IXREFEN.ALRAVIA.Controllers;

namespace IXREFEN.ALRAVIA {
    /// <summary>
    /// Encapsulation of actions performed by buttons and menus.
    /// </summary>
    public class Actions
    {
        /// <summary>
        /// These three are read from Connect once, when the class is first used, so later changes
        /// to Connect's members are not seen here.
        /// </summary>
        private static ILog log = Connect.logAddin;
        private static Addin hhc = Connect.HHCAddin;
        private static MainController m_mainController = Connect.MainController;

        /// <summary>
        /// Holds the most recent settings dialog so isSettingsFormOpen can bring it forward while
        /// SettingsFormOpen is set.
        /// </summary>
        private static SettingsForm frm;

        public Actions()
        {
        }


        /// <summary>
        /// update the settings from the configuration dialog.
        /// </summary>
        /// <param name="controller"></param>
        public static AddinSettings SettingsFormShow(WizardController controller)
        {
            // Declared outside the try so the catch block can restart the timer, but only if it
            // had already been fetched.
            SyncTimer timer = null;
            try
            {
                // An already open dialog gives null, the same result as a cancelled one, so
                // callers cannot tell the two apart.
                if (isSettingsFormOpen(false))
                    return null;

                // Set before the dialog is shown and cleared on every exit path (cancel, success
                // and exception), so it stays true exactly while this method owns the dialog.
                hhc.SettingsFormOpen = true;

                // Pause Timer
                timer = hhc.SyncTimer;
                timer.stopSyncTimer();


                frm = new SettingsForm();
                frm.InitializeWizard(controller);
                // ShowDialog blocks until the user closes the form; the result is kept before the
                // form is disposed.
                DialogResult result = frm.ShowDialog();
                frm.Dispose();
                // Any result other than OK, including closing the window, discards the wizard's
                // changes and returns null.
                if (result != DialogResult.OK)
                {
                    if (hhc.AddinSettings.SyncON)
                        timer.startSyncTimer();
                    hhc.SettingsFormOpen = false;
                    return null;
                }

                // Resume Timer
                AddinSettings newAddinSettings = controller.GetNewSettings();
                // The restart decision reads SyncON from the add-in's current settings, not from
                // the new settings object just obtained.
                if (hhc.AddinSettings.SyncON)
                    timer.startSyncTimer();
                timer = null;

                hhc.SettingsFormOpen = false;
                // Listeners are told the configuration changed, tagged "Dialog"; the preferences
                // path uses the tag "Preferences".
                hhc.OnConfigurationUpdated(new ControllerDataUpdatedArgs("Dialog"));

                return newAddinSettings;

            }
            catch (Exception e)
            {
                // On any failure the error is logged and shown. The timer is restarted only if it
                // was fetched and sync is on, the open flag is cleared, and null is returned.
                Connect.logAddin.Error("PluginSettingsForm: " + e.Message);
                GlobalUtils.Message("Error loading Settings form: " + e.Message);
                // Resume Timer
                if (timer != null && hhc.AddinSettings.SyncON)
                    timer.startSyncTimer();
                hhc.SettingsFormOpen = false;
                return null;
            }
        }

        /// <summary>
        /// The result depends only on hhc.SettingsFormOpen; when it is true the stored dialog is
        /// brought to the front.
        /// </summary>
        private static bool isSettingsFormOpen(bool checkSettingsFormOpen)
        {
            string caption;
            if (checkSettingsFormOpen)
                caption = hhc.getResourceString("msg.form.close");
            else
                caption = hhc.getResourceString("msg.form.open");
            if (hhc.SettingsFormOpen)
            {
                frm.BringToFront();
                return true;
            }
            return false;
        }

        /// <summary>
        /// HHCMenu:Settings.. event
        /// </summary>
        public static void HHCMenuSettingsClicked(CommandBarButton cmb, ref bool action)
        {
            // Show Wizard for Settings ...
            DTOWizardData dtoData = CreateDTOData(hhc.AddinSettings);
            // State id 1 opens the wizard directly on the "Main" state instead of "Welcome".
            RunWizardAsDialog(dtoData, 1, m_mainController);
        }

        public static DTOWizardData CreateDTOData(AddinSettings settings)
        {
            return DTOWizardDataFactory.GetDTOWizardData(settings);
        }

        /// <summary>
        /// HHCMenu:Synchronize ... event
        /// </summary>
        public static void HHCMenuSynchronizeClicked(CommandBarButton cmb, ref bool action)
        {
            StartSyncNow(true);
        }

        /// <summary>
        /// HHCMenu:Send all data ... event
        /// </summary>
        public static void HHCMenuSendAllDataClicked(CommandBarButton cmb, ref bool action)
        {
            SendAll(false);
        }

        /// <summary>
        /// HHCMenu:Erase all data from device ... event
        /// </summary>
        public static void HHCMenuEraseDataClicked(CommandBarButton cmb, ref bool action)
        {
            EraseData();
        }

        /// <summary>
        /// HHCMenu:Synchronize on/off ... event
        /// </summary>
        public static void HHCMenuSyncOnClicked(CommandBarButton cmb, ref bool action)
        {
            // The button's down state stands for sync on: the button state and SyncON are flipped
            // together. For example, a down button becomes up and SyncON becomes false.
            if (cmb.State.Equals(MsoButtonState.msoButtonDown))
            {
                cmb.State = MsoButtonState.msoButtonUp;
                hhc.AddinSettings.SyncON = false;
            }
            else
            {
                cmb.State = MsoButtonState.msoButtonDown;
                hhc.AddinSettings.SyncON = true;
            }

            // The new value is saved first, then the add-in is reinitialised with it.
            hhc.AddinSettings.SaveAppSettings();
            hhc.initHHC(hhc.AddinSettings.SyncON);
        }


        /// <summary>
        /// Handle the click event of the preferences menu.
        /// </summary>
        /// <param name="cmb">The command bar button object.</param>
        /// <param name="action">A value indicating if the custom action should be canceled.</param>
        public static void HHCMenuPreferencesClicked(CommandBarButton cmb, ref bool action)
        {
            PreferencesForm preferencesForm = new PreferencesForm(hhc.AddinSettings);
            // Listeners are notified only when the user confirms with OK; the form is disposed
            // either way.
            if(preferencesForm.ShowDialog() == DialogResult.OK)
            {
                
                hhc.OnConfigurationUpdated(new ControllerDataUpdatedArgs("Preferences"));
                
            }
            preferencesForm.Dispose();
        }

        /// <summary>
        /// HHCMenu:Help on ... event
        /// </summary>
        public static void HHCMenuHelpClicked(CommandBarButton cmb, ref bool action)
        {
            GlobalUtils.ProcessStart("http://docs.example/help");
        }

        /// <summary>
        /// HHCMenu:About ... event
        /// </summary>
        public static void HHCMenuAboutClicked(CommandBarButton cmb, ref bool action)
        {
            AboutForm about = new AboutForm();
            about.ShowDialog();
            about.Dispose();
        }

        /// <summary>
        /// Called by Actions:HHCMenuSynchronizeClicked
        /// </summary>
        /// <param name="checkSettingsFormOpen"></param>
        public static void StartSyncNow(bool checkSettingsFormOpen)
        {
            // Checks run in order: a running sync, then an open settings dialog (only when
            // checkSettingsFormOpen is true), then settings validity. Invalid settings are only
            // logged as a warning, and any exception is logged and swallowed.
            try
            {
                log.Debug("startSyncNow");
                // is thread/sync already underway?
                if (isSyncInProcess())
                {
                    return;
                }

                // If menu or toolbar button clicked and form already open, don't do sync...
                if (checkSettingsFormOpen && isSettingsFormOpen(checkSettingsFormOpen))
                {
                    return;
                }

                if (isSettingsDataValid())
                {
                    hhc.syncNowThread();
                }
                else
                {
                    string msg = hhc.getResourceString("msg.settings.incomplete");
                    log.Warn(msg);
                }
            }
            catch (Exception e)
            {
                log.Error("startSyncNow: " + e.Message);
            }
            log.Debug("/startSyncNow");
        }

        /// <summary>
        /// Called by Actions:HHCMenuSendAllDataClicked
        /// </summary>
        public static bool SendAll(bool isWizardEnabled)
        {
            // Returns false when a sync is already running or an exception occurs. Otherwise it
            // returns true, even if the user answers No and nothing is sent.
            try
            {
                log.Debug("sendAll");
                // is thread/sync already underway?
                if (isSyncInProcess())
                {
                    return false;
                }

                string question = hhc.getResourceString("msg.send.all");
                string caption = hhc.getResourceString("hho.application.name");
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                // The send worker starts only on an explicit Yes.
                DialogResult result = MessageBox.Show(question, caption, buttons, MessageBoxIcon.Exclamation);
                if (result == DialogResult.Yes)
                {
                    hhc.sendAllThread();
                }
            }
            catch (Exception e)
            {
                log.Error("sendAll: " + e.Message);
                return false;
            }

            log.Debug("/sendAll");
            return true;
        }

        /// <summary>
        /// Called by Actions:HHCMenuEraseDataClicked
        /// </summary>
        public static void EraseData()
        {
            // Same guard and confirmation pattern as SendAll, but errors are only logged and
            // nothing is returned.
            try
            {
                log.Debug("eraseData");
                // is thread/sync already underway?
                if (isSyncInProcess())
                {
                    return;
                }

                string question = hhc.getResourceString("msg.erase.handheld");
                string caption = hhc.getResourceString("hho.application.name");
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(question, caption, buttons, MessageBoxIcon.Exclamation);
                if (result == DialogResult.Yes)
                {
                    hhc.eraseDataOnHandheldThread();
                }
            }
            catch (Exception e)
            {
                log.Error("eraseData: " + e.Message);
            }
            log.Debug("/eraseData");
        }
        /// <summary>
        /// test to see that the sync settings are marked as valid.
        /// </summary>
        public static bool isSettingsDataValid()
        {
            // Reads the SyncSettingsOK flag kept on the add-in settings; StartSyncNow refuses to
            // sync while it is false.
            return hhc.AddinSettings.SyncSettingsOK;
        }


        /// <summary>
        /// Checks whether a sync is already underway and, if so, informs the user.
        /// </summary>
        public static bool isSyncInProcess()
        {
            // Besides answering the question, this shows a message box whenever a sync is running,
            // so every caller that checks it also informs the user.
            string msg = hhc.getResourceString("msg.sync.inprocess");

            if (hhc.IsSyncInProcess)
            {
                Util.MessageBox(msg, MessageBoxIcon.Asterisk);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Uses the WizardController constructor without a start state id, so the starting state is
        /// left to that class.
        /// </summary>
        public static AddinSettings RunWizard(DTOWizardData data, MainController mainController)
        {
            Navigator navigator = CreateWizardNavigator();
            WizardController wizardController = new WizardController(data, navigator, mainController);
            return SettingsFormShow(wizardController);
        }

        public static AddinSettings RunWizardAsDialog(DTOWizardData data, int stateId, MainController mainController)
        {
            Navigator navigator = CreateWizardNavigator();

            WizardController wizardController = new WizardController(data, navigator, stateId, mainController);

            // Starting at the welcome state sets its PreviousStateId to -2 instead of the -1 given
            // in CreateWizardNavigator.
            if (stateId == 0)
                wizardController.CurrentState.PreviousStateId = -2;

            return SettingsFormShow(wizardController);
        }

        /// <summary>
        /// Each state's last two numbers point at the ids before and after it, forming the chain 0,
        /// 1, 2 with -1 at each end.
        /// </summary>
        private static Navigator CreateWizardNavigator()
        {
            // Create state
            State startingState = new State(0, "Welcome", -1, 1);
            State settingsState = new State(1, "Main", 0, 2);
            State finishState = new State(2, "Finish", 1, -1);

            // Create the navigator
            Navigator navigator = new Navigator();
            navigator.AddState(startingState);
            navigator.AddState(settingsState);
            navigator.AddState(finishState);
            return navigator;
        }

        #region low level utility calls

        /// <summary>
        /// Creates count contacts in the folder shown by the active explorer. For zero or a
        /// negative count the loop does not run and only the start and end times are logged.
        /// </summary>
        public static void createNewContacts(int count)
        {
            MAPIFolder myFolder = hhc.OutlookApplication.ActiveExplorer().CurrentFolder;
            DateTime start = System.DateTime.Now;
            log.Debug("start:" + start.ToString());
            try
            {
                int i = 0;
                int gcs = 1;
                for (int x = 0; x < count; x++)
                {
                    // Each contact's first name is the index plus "_Test3", its last name is the
                    // folder name, and its business phone is the index.
                    ContactItem item = (ContactItem)myFolder.Items.Add(OlItemType.olContactItem);
                    item.FirstName = Convert.ToString(x).Trim() + "_Test3";
                    item.LastName = myFolder.Name;
                    item.BusinessAddressStreet = "Test Business Street";
                    item.BusinessTelephoneNumber = Convert.ToString(x);
                    item.SelectedMailingAddress = OlMailingAddress.olBusiness;
                    item.Email1Address = "test@ixrefen.example";
                    item.CompanyName = "TEST IXREFEN";
                    item.Save();
                    item = null;
                    i++;
                    // i is incremented before the test, so a forced collection happens after every
                    // 151 items. With count 400, collections run after items 151 and 302, and gcs
                    // ends at 3.
                    if (i > 150)
                    {
                        log.Debug("\tGC Called: " + Convert.ToString(gcs));
                        log.Debug("\t\tMemory used before collection: " + Convert.ToString(GC.GetTotalMemory(false)));
                        GC.Collect();
                        // GetTotalMemory(true) waits for collection to finish before measuring, so
                        // this figure reflects memory after the collection.
                        log.Debug("\t\tMemory used after full collection: " + Convert.ToString(GC.GetTotalMemory(true)));
                        i = 0;
                        gcs++;
                    }

                }
            }
            catch (Exception ex)
            {
                // Items saved before the error remain in the folder; the error time and message
                // appear in two separate boxes.
                MessageBox.Show("Error at:" + DateTime.Now.ToString());
                MessageBox.Show("Error is:" + ex.Message);
            }
            finally
            {
                // The end time is logged whether the loop finished or failed.
                DateTime end = System.DateTime.Now;
                log.Debug("end:" + end.ToString());
            }
        }

        /// <summary>
        /// Works like createNewContacts with the same 151-item collection rhythm, but creates
        /// appointments instead.
        /// </summary>
        public static void createNewAppointments(int count)
        {
            MAPIFolder myFolder = hhc.OutlookApplication.ActiveExplorer().CurrentFolder;
            DateTime start = System.DateTime.Now;
            log.Debug("start:" + start.ToString());
            try
            {
                int i = 0;
                int gcs = 1;
                for (int x = 0; x < count; x++)
                {
                    AppointmentItem appt = (AppointmentItem)myFolder.Items.Add(OlItemType.olAppointmentItem);
                    appt.Subject = Convert.ToString(x).Trim() + "_Test1";
                    appt.Location = "Location" + Convert.ToString(x);
                    // Start and End are both set to the current time, so each test appointment has
                    // no length; its subject is the index plus "_Test1".
                    appt.Start = System.DateTime.Now;
                    appt.End = System.DateTime.Now;
                    appt.Save();
                    appt = null;
                    i++;
                    if (i > 150)
                    {
                        log.Debug("\tGC Called: " + Convert.ToString(gcs));
                        log.Debug("\t\tMemory used before collection: " + Convert.ToString(GC.GetTotalMemory(false)));
                        GC.Collect();
                        log.Debug("\t\tMemory used after full collection: " + Convert.ToString(GC.GetTotalMemory(true)));
                        i = 0;
                        gcs++;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at:" + DateTime.Now.ToString());
                MessageBox.Show("Error is:" + ex.Message);

            }
            finally
            {
                DateTime end = System.DateTime.Now;
                log.Debug("end:" + end.ToString());
            }
        }

        #endregion
    }
}
