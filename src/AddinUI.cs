/*
 * Builds and removes the add-in's command-bar menu in an Outlook Explorer. CreateHHOUI loads the
 * toolbar icon resources and creates a temporary top command bar with a tagged popup. It then
 * fills the popup with buttons: each one is looked up by its tag first and is only created and
 * configured if it is not found. setButtonProperties sets caption, tooltip, tag and checked state,
 * and on Outlook versions above Constants.OL2000Version it gives the Settings and Sync buttons an
 * icon and a mask from a shared image list. The popup, the buttons, the resource manager and the
 * image list are held in static fields, and deleteHHCUI deletes the controls through those stored
 * references.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using Outlook = Microsoft.Office.Interop.Outlook;
using log4net;

using IXREFEN.ALRAVIA.Shared;


namespace IXREFEN.ALRAVIA
{
    /// <summary>
    /// All members are static, so there is one shared set of menu references per process. A later
    /// CreateHHOUI call overwrites the references stored by an earlier one.
    /// </summary>
    public class AddinUI
    {
        /// <summary>
        /// Read once when the type is first initialized, so Connect.HHCAddin must already be set by
        /// then. Resource strings, add-in settings and the Outlook version are all read through
        /// this reference.
        /// </summary>
        private static Addin hho = Connect.HHCAddin;

        /// <summary>
        /// The menu-building and deleting methods catch their exceptions and log them as warnings
        /// here instead of rethrowing them.
        /// </summary>
        private static readonly ILog log = Connect.logAddin;
        /// <summary>
        /// Holds the icons added by setButtonProperties. The Settings icon is read back from index
        /// 0 and the Sync icon from index 1, so these positions hold only when the Settings icon is
        /// added before the Sync icon, as happens when AddButtonsToHHOMenu creates both buttons.
        /// The list is never cleared, so later additions append after the first two.
        /// </summary>
        private static ImageList newImageList = new ImageList();

        /// <summary>
        /// The top command bar created in AddHHOMenu, which holds the popup. It is assigned only
        /// there.
        /// </summary>
        static Microsoft.Office.Core.CommandBar cmdbarHHC;
        /// <summary>
        /// The popup that holds every button. It is set when created, reassigned through
        /// findHHOMenu at the start of AddButtonsToHHOMenu, and deleted last in deleteHHCUI.
        /// </summary>
        static Microsoft.Office.Core.CommandBarPopup cbpHHC;
        /// <summary>
        /// These button references are public and keep their values after deleteHHCUI deletes the
        /// controls, so a non-null reference does not by itself mean the control still exists.
        /// </summary>
        public static Microsoft.Office.Core.CommandBarButton cmbbtnHHCSettings;
        public static Microsoft.Office.Core.CommandBarButton cmbbtnHHCSync;
        public static Microsoft.Office.Core.CommandBarButton cmbbtnHHCSendAllData;
        public static Microsoft.Office.Core.CommandBarButton cmbbtnHHCEraseData;
        public static Microsoft.Office.Core.CommandBarButton cmbbtnHHCSyncOn;
        public static Microsoft.Office.Core.CommandBarButton cmbbtnHHCPreferences;
        public static Microsoft.Office.Core.CommandBarButton cmbbtnHHCHelp;
        public static Microsoft.Office.Core.CommandBarButton cmbbtnHHCAbout;
        public static Microsoft.Office.Core.CommandBarButton cmbbtnHHCTest;
        
        /// <summary>
        /// Resource manager over the embedded ToolbarIcons resources. It is non-null only while
        /// CreateHHOUI runs, so setButtonProperties can load icons and masks only during that call.
        /// </summary>
        private static System.Resources.ResourceManager rm;

        #region UI Methods
        /// <summary>
        /// Erstellt die Benutzeroberflächenobjekte (Kommandoleisten, etc.)
        /// des ALRAVIA-Plug-Ins
        /// </summary>
        public static void CreateHHOUI(Microsoft.Office.Interop.Outlook.Explorer currentExplorer)
        {
            // An exception from menu or button creation is logged and swallowed, and any controls
            // already created stay in place.
            try
            {
                // Must be set before AddButtonsToHHOMenu runs, because setButtonProperties reads
                // the Settings and Sync icons and their masks through rm.
                rm = new System.Resources.ResourceManager(
                    "IXREFEN.ALRAVIA.Resources.ToolbarIcons", System.Reflection.Assembly.GetExecutingAssembly());


                // Untermenü im ALRAVIA definieren
                AddHHOMenu(currentExplorer);
                // Buttons zum ALRAVIA Menü hinzufügen
                AddButtonsToHHOMenu(currentExplorer);                     
                
                // Reached only when no exception escapes, so after a failure rm keeps the loaded
                // manager.
                rm = null;
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not its type or stack trace.
                log.Warn(e.Message);
            }
        }

        /// <summary>
        /// Erstellt ein Untermenü in der Symbolleiste
        /// </summary>
        private static void AddHHOMenu(Microsoft.Office.Interop.Outlook.Explorer currentExplorer)
        {
			// CommandBars.Add takes name, position, menu-bar flag and the Temporary flag. The bar
			// is placed at the top, the menu-bar flag is left unspecified, and Temporary true
			// means Office does not keep the bar after the application closes.
			cmdbarHHC = currentExplorer.CommandBars.Add(
                hho.getResourceString("hho.menu.name"),
                Microsoft.Office.Core.MsoBarPosition.msoBarTop,
                System.Type.Missing, true);

            // Controls.Add takes type, id, parameter, before and temporary. The popup gets id 1,
            // an empty parameter, is appended at the end and is temporary; findHHOMenu later
            // searches for id 1 together with the tag set next.
            cbpHHC = (Microsoft.Office.Core.CommandBarPopup)cmdbarHHC.Controls.Add(
                Microsoft.Office.Core.MsoControlType.msoControlPopup,
                1, "", System.Type.Missing, true);
			
			//Set the properties that you want Microsoft Office Outlook to set for this command bar popup.
            cbpHHC.Tag = "ALRAVIATag";
            // Draws a group separator before the popup.
            cbpHHC.BeginGroup = true;
            // The popup and the bar share the caption from resource key hho.menu.name.
            cbpHHC.Caption = hho.getResourceString("hho.menu.name");

            // A command bar added through CommandBars.Add is hidden until Visible is set.
            cmdbarHHC.Visible = true;
        }

        /// <summary>
        /// Fügt die Buttons zur HHO-Symbolleiste hinzu
        /// </summary>
        private static void AddButtonsToHHOMenu(Microsoft.Office.Interop.Outlook.Explorer currentExplorer)
        {
			// One try covers every button, so an exception on one button skips all the buttons
			// after it, while the ones already added remain.
			try
			{
                // Type.Missing fills the optional COM arguments that are left unspecified.
                object missing = System.Type.Missing;
                string iconName = "";
              
                // The popup is looked up again by id 1 and tag ALRAVIATag instead of reusing the
                // reference from AddHHOMenu. If nothing matches, cbpHHC becomes null, the first
                // FindControl below throws, and the catch at the end logs it.
                IXREFEN.ALRAVIA.AddinUI.cbpHHC = AddinUI.findHHOMenu(currentExplorer);

                // HHC Werkzeug control
                IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSettings = (Microsoft.Office.Core.CommandBarButton)
                    IXREFEN.ALRAVIA.AddinUI.cbpHHC.CommandBar.FindControl(
                    Microsoft.Office.Core.MsoControlType.msoControlButton,
                    missing,
                    "HHCSettingMenu",
                    true, true);
                // Hier wird der Button ggf neu erzeugt
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSettings == null)
                {
                    // Reached only when FindControl, searching the popup's command bar recursively
                    // for a visible button tagged HHCSettingMenu, found none. The tag set by
                    // setButtonProperties is what lets a later run find this button instead of
                    // adding a second one.
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSettings = (Microsoft.Office.Core.CommandBarButton)
                        AddinUI.cbpHHC.Controls.Add(
                        Microsoft.Office.Core.MsoControlType.msoControlButton,
                        missing, missing, missing, true);

                    // Create the image for the button.
                    iconName= getSettingsIconName();

                    // Configure the button
                    AddinUI.setButtonProperties(
                        AddinUI.cmbbtnHHCSettings,
                        iconName,
                        hho.getResourceString("hho.menu.settings"),
                        hho.getResourceString("hho.menu.settings.tooltip"),
                        "HHCSettingMenu",
                        "HHCSettingsMask",
                        false); // ist nicht gesetzt

                    // Die Gruppentrennung im Untermenü
                    AddinUI.cmbbtnHHCSettings.BeginGroup = true;
                }

                // HHC Erinnerung control
                IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSync = (Microsoft.Office.Core.CommandBarButton)
                    IXREFEN.ALRAVIA.AddinUI.cbpHHC.CommandBar.FindControl(
                    Microsoft.Office.Core.MsoControlType.msoControlButton,
                    missing,
                    "HHCSyncMenu",
                    true, true);
                // Hier wird der Button ggf neu erzeugt
                if ( IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSync == null )
                {
                    // Created after Settings, so when both buttons are new the Sync icon lands at
                    // index 1 of newImageList, where setButtonProperties reads it.
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSync = (Microsoft.Office.Core.CommandBarButton)
                        AddinUI.cbpHHC.Controls.Add(
                        Microsoft.Office.Core.MsoControlType.msoControlButton,
                        missing, missing, missing, true);
                    
                    // Create the image for the button.
                    iconName = getSyncIconName();
                    
                    // Configure the button
                    AddinUI.setButtonProperties(
                        AddinUI.cmbbtnHHCSync,
                        iconName,
                        hho.getResourceString("hho.menu.sync"),
                        hho.getResourceString("hho.menu.sync.tooltip"),
                        "HHCSyncMenu",
                        "HHCSyncMask",
                        false); // ist nicht gesetzt

                    // Die Gruppentrennung im Untermenü
                    AddinUI.cmbbtnHHCSync.BeginGroup = true;
                }
   

                // Sende alle Daten control
                IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSendAllData = (Microsoft.Office.Core.CommandBarButton)
                    IXREFEN.ALRAVIA.AddinUI.cbpHHC.CommandBar.FindControl(
                    Microsoft.Office.Core.MsoControlType.msoControlButton,
                    missing,
                    "HHCSendAllDataMenu",
                    true, true);
                // Hier wird der Button ggf neu erzeugt
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSendAllData == null)
                {
                    // Empty icon name and tooltip: setButtonProperties adds no image here, and the
                    // mask name is never read for buttons without an icon.
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSendAllData = (Microsoft.Office.Core.CommandBarButton)
                        AddinUI.cbpHHC.Controls.Add(
                        Microsoft.Office.Core.MsoControlType.msoControlButton,
                        missing, missing, missing, true);

                    // Configure the button
                    AddinUI.setButtonProperties(
                        AddinUI.cmbbtnHHCSendAllData,
                        "",
                        hho.getResourceString("hho.menu.sendalldata"),
                        "",
                        "HHCSendAllDataMenu",
                        "HHCSendAllDataMask",
                        false); // ist nicht gesetzt

                }

                // Lösche Sync Daten control
                IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCEraseData = (Microsoft.Office.Core.CommandBarButton)
                    IXREFEN.ALRAVIA.AddinUI.cbpHHC.CommandBar.FindControl(
                    Microsoft.Office.Core.MsoControlType.msoControlButton,
                    missing,
                    "HHCEraseDataMenu",
                    true, true);
                // Hier wird der Button ggf neu erzeugt
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCEraseData == null)
                {
                    // Like the other buttons without an icon, this one gets no picture, so the
                    // mask name passed for it is not read.
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCEraseData = (Microsoft.Office.Core.CommandBarButton)
                        AddinUI.cbpHHC.Controls.Add(
                        Microsoft.Office.Core.MsoControlType.msoControlButton,
                        missing, missing, missing, true);

                    // Configure the button
                    AddinUI.setButtonProperties(
                        AddinUI.cmbbtnHHCEraseData,
                        "",
                        hho.getResourceString("hho.menu.erasedata"),
                        "",
                        "HHCEraseDataMenu",
                        "HHCHelpMask",
                        false); // ist nicht gesetzt
                }

                // Synchronisation ein control
                IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSyncOn = (Microsoft.Office.Core.CommandBarButton)
                    IXREFEN.ALRAVIA.AddinUI.cbpHHC.CommandBar.FindControl(
                    Microsoft.Office.Core.MsoControlType.msoControlButton,
                    missing,
                    "HHCSyncOnMenu",
                    true, true);
                // Hier wird der Button ggf neu erzeugt
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSyncOn == null)
                {
                    // The checked state comes from hho.AddinSettings.SyncON only when the button
                    // is created. A button already found by FindControl keeps the state it had.
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSyncOn = (Microsoft.Office.Core.CommandBarButton)
                        AddinUI.cbpHHC.Controls.Add(
                        Microsoft.Office.Core.MsoControlType.msoControlButton,
                        missing, missing, missing, true);

                    // Configure the button
                    AddinUI.setButtonProperties(
                        AddinUI.cmbbtnHHCSyncOn,
                        "",
                        hho.getResourceString("hho.menu.syncon"),
                        "",
                        "HHCSyncOnMenu",
                        "HHCSyncOnMask",
                        hho.AddinSettings.SyncON);

                    // Die Gruppentrennung im Untermenü
                    AddinUI.cmbbtnHHCSyncOn.BeginGroup = true;

                }


                // HHC Einstellungen control
                IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCPreferences = (Microsoft.Office.Core.CommandBarButton)
                    IXREFEN.ALRAVIA.AddinUI.cbpHHC.CommandBar.FindControl(
                    Microsoft.Office.Core.MsoControlType.msoControlButton,
                    missing,
                    "HHCPreferencesMenu",
                    true, true);
                // Hier wird der Button ggf neu erzeugt
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCPreferences == null)
                {
                    // A caption-only entry with no separator, so it sits in the same group as the
                    // Sync-on button above it.
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCPreferences = (Microsoft.Office.Core.CommandBarButton)
                        AddinUI.cbpHHC.Controls.Add(
                        Microsoft.Office.Core.MsoControlType.msoControlButton,
                        missing, missing, missing, true);

                    // Configure the button
                    AddinUI.setButtonProperties(
                        AddinUI.cmbbtnHHCPreferences,
                        "",
                        hho.getResourceString("hho.menu.preferences"),
                        "",
                        "HHCPreferencesMenu",
                        "HHCPreferencesMask",
                        false); // ist nicht gesetzt
                }


                // Hilfe zu HHO control
                IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCHelp = (Microsoft.Office.Core.CommandBarButton)
                    IXREFEN.ALRAVIA.AddinUI.cbpHHC.CommandBar.FindControl(
                    Microsoft.Office.Core.MsoControlType.msoControlButton,
                    missing,
                    "HHCHelpMenu",
                    true, true);
                // Hier wird der Button ggf neu erzeugt
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCHelp == null)
                {
                    // Help and About each set BeginGroup, so the menu is split into groups:
                    // Settings; Sync with Send all data and Erase data; Sync on with Preferences;
                    // Help; About.
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCHelp = (Microsoft.Office.Core.CommandBarButton)
                        AddinUI.cbpHHC.Controls.Add(
                        Microsoft.Office.Core.MsoControlType.msoControlButton,
                        missing, missing, missing, true);

                    // Configure the button
                    AddinUI.setButtonProperties(
                        AddinUI.cmbbtnHHCHelp,
                        "",
                        hho.getResourceString("hho.menu.help"),
                        "",
                        "HHCHelpMenu",
                        "HHCHelpMask",
                        false); // ist nicht gesetzt

                    // Die Gruppentrennung im Untermenü
                    AddinUI.cmbbtnHHCHelp.BeginGroup = true;
                }


                // Über HHO control
                IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCAbout = (Microsoft.Office.Core.CommandBarButton)
                    IXREFEN.ALRAVIA.AddinUI.cbpHHC.CommandBar.FindControl(
                    Microsoft.Office.Core.MsoControlType.msoControlButton,
                    missing,
                    "HHCAboutMenu",
                    true, true);
                // Hier wird der Button ggf neu erzeugt
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCAbout == null)
                {
                    // The last button added, so it appears at the bottom of the popup.
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCAbout = (Microsoft.Office.Core.CommandBarButton)
                        AddinUI.cbpHHC.Controls.Add(
                        Microsoft.Office.Core.MsoControlType.msoControlButton,
                        missing, missing, missing, true);

                    // Configure the button
                    AddinUI.setButtonProperties(
                        AddinUI.cmbbtnHHCAbout,
                        "",
                        hho.getResourceString("hho.menu.about"),
                        "",
                        "HHCAboutMenu",
                        "HHCAboutMask",
                        false); // ist nicht gesetzt

                    // Die Gruppentrennung im Untermenü
                    AddinUI.cmbbtnHHCAbout.BeginGroup = true;
                }


			}
			catch (Exception e)
			{
				// Logs only the message; buttons created before the failure stay in the menu.
				log.Warn(e.Message);
			}
        }

        /// <summary>
        /// This method sets up the look and function of a menu button.
        /// </summary>
        /// <param name="btn"></param>
        private static void setButtonProperties(
            Microsoft.Office.Core.CommandBarButton btn,
            string iconName,
            string buttonCaption,
            string buttonTooltip,
            string buttonTag,
            string maskName,
            bool isButtonChecked)
        {
            // The outer catch covers the whole setup. The inner catch further down handles only
            // image failures, so that a bad image still leaves a working text button.
            try
            {
                // Paired with the closing debug line in finally, so each call is bracketed in the
                // log.
                log.Debug("setButtonProperties: " + buttonCaption);

                // Einstellungsbutton
                if (iconName != null && iconName == "HHCSettings")
                {
                    // Runs before style, caption and tag are set, so an exception here, for
                    // instance while rm is null, leaves the button without caption or tag.
                    newImageList.Images.Add((System.Drawing.Icon)rm.GetObject(iconName));
                }

                // HHC Synchronisation/Uhr
                if (iconName != null && iconName == "HHCSync")
                {
                    // Appended after the Settings icon, giving index 1 when both are new.
                    newImageList.Images.Add((System.Drawing.Icon)rm.GetObject(iconName));
                }

                // Set up the button look. If you are using Microsoft Office 97 
                //  or Microsoft Office 2000, the style must be msoButtonCaption
                //  because bitmap and button styles are not available.
                //  If you are using Microsoft Office XP or later, the
                //  style must be msoButtonIconAndCaption because the mask
                //  will not work without a bitmap.
                btn.Style = Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption;

                btn.Caption = buttonCaption;
                btn.TooltipText = buttonTooltip;
                // The tag is what FindControl in AddButtonsToHHOMenu searches for, so it must
                // equal the tag string used in that lookup.
                btn.Tag = buttonTag;

                // A checked button is shown pressed (msoButtonDown); every other button is
                // explicitly reset to the up state.
                if (isButtonChecked)
                {
                    btn.State = Microsoft.Office.Core.MsoButtonState.msoButtonDown;
                }
                else
                {
                    btn.State = Microsoft.Office.Core.MsoButtonState.msoButtonUp;
                }

                // Check if this container (that is, Outlook 9.0 or later) supports images
                // If so, set up image. If not, keep the caption only.
	            int outlookVersion = Util.getOutlookVersion(
                    hho.OutlookApplication.Version);
                
                // Util.getOutlookVersion turns the application's Version string into a number. At
                // or below Constants.OL2000Version no picture is assigned, though the style stays
                // msoButtonIconAndCaption.
                if (outlookVersion <= Constants.OL2000Version)
                {
                    // do nothing. No images
                }
                else
                {
                    // Only the two icon names get a picture and mask; any other name, including
                    // the empty string, leaves the button text-only.
                    try
                    {
                        // Menübutton anpassen
                        if (iconName != null && iconName == "HHCSettings")
                        {
                            // Convert the icon into a stdole.IPictureDisp object, which is what the Picture property expects.
                            btn.Picture = HHCImageToPictureConverter.Convert(
                                        newImageList.Images[0]);

                            // Convert the mask into a stdole.IPictureDisp object, which is what the Mask property expects.
                            System.Drawing.Image image = 
                                (System.Drawing.Image)rm.GetObject(maskName);

                            // Picture and Mask both take stdole.IPictureDisp, so the icon and the
                            // mask image loaded by maskName through rm are converted by
                            // HHCImageToPictureConverter.
                            btn.Mask = HHCImageToPictureConverter.Convert(image);
                        }

                        // Synchronisationsbutton anpassen
                        if (iconName != null && iconName == "HHCSync")
                        {
                            // Convert the icon into a stdole.IPictureDisp object, which is what the Picture property expects.
                            btn.Picture = HHCImageToPictureConverter.Convert(
                                            newImageList.Images[1]);

                            // Convert the mask into a stdole.IPictureDisp object, which is what the Mask property expects.
                            System.Drawing.Image image =
                                    (System.Drawing.Image)rm.GetObject(maskName);

                            // Same conversion as for Settings, using the icon at index 1.
                            btn.Mask = HHCImageToPictureConverter.Convert(image);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Falls back to caption-only style, so the button still shows its text
                        // when the image cannot be set.
                        log.Warn("Setting up button image failed for OL_XP or higher. " +
                            "Exception is:" + exception.Message);

                        //default to Office 2000-era button styles
                        btn.Style = Microsoft.Office.Core.MsoButtonStyle.msoButtonCaption;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any other failure, including one before the caption is set, ends here and is
                // only logged.
                log.Warn("Error: " + exception.Message);
            }
            finally
            {
                // Runs on success and failure alike, closing the bracket opened by the first debug
                // line.
                log.Debug("/setButtonProperties");
            }
        }
       
        /// <summary>
        /// Holt das Tools-Menü
        /// </summary>
        public static Microsoft.Office.Core.CommandBarPopup findToolsMenu(Microsoft.Office.Interop.Outlook.Explorer currentExplorer)
        {
            // FindControl searches all command bars with type and tag left unspecified, so it
            // matches on the fixed id alone and returns the first match, cast to a popup.
            return (Microsoft.Office.Core.CommandBarPopup)
                currentExplorer.CommandBars.FindControl(
                System.Type.Missing,
                30007, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
        }

        /// <summary>
        /// Holt das HHO-Untermenü
        /// </summary>
        public static Microsoft.Office.Core.CommandBarPopup findHHOMenu(Microsoft.Office.Interop.Outlook.Explorer currentExplorer)
        {
            // Matches the id 1 and tag ALRAVIATag given to the popup in AddHHOMenu, and returns
            // the first matching control across all command bars.
            return (Microsoft.Office.Core.CommandBarPopup)
                currentExplorer.CommandBars.FindControl(
                System.Type.Missing,
                1, "ALRAVIATag", System.Reflection.Missing.Value);
        }
        #endregion

        #region Delete UI Methods
        /// <summary>
        /// Entfernt die Benutzeroberflächenobjekte im Kontext, die das ALRAVIA-Plug-In generiert hat
        /// </summary>
        public static void deleteHHCUI()
        {
            // One try covers every deletion, so if one Delete throws, the rest of the buttons and
            // the popup are skipped.
            try
            {
                log.Debug("deleteHHOUI");

                #region Unterpunktmenü und seine Buttons löschen
                // Einstellungen-Button löschen
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSettings != null)
                {
                    log.Debug("\tcmbbtnHHOSettings");
                    // The null checks skip buttons that were never created or found. Buttons are
                    // deleted with the Temporary argument false.
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSettings.Delete(false);
                }

                // Synchronisation-Button löschen
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSync != null)
                {
                    log.Debug("\tcmbbtnHHOSync");
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSync.Delete(false);
                }

                // SendAllData-Button löschen
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSendAllData != null)
                {
                    log.Debug("\tcmbbtnHHOSendAllData");
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSendAllData.Delete(false);
                }

                // EraseData-Button löschen
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCEraseData != null)
                {
                    log.Debug("\tcmbbtnHHOEraseData");
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCEraseData.Delete(false);
                }

                // SyncOn-Button löschen
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSyncOn != null)
                {
                    log.Debug("\tcmbbtnHHOSyncOn");
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCSyncOn.Delete(false);
                }

                // Einstellungen-Button löschen
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCPreferences != null)
                {
                    log.Debug("\tcmbbtnHHOPreferences");
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCPreferences.Delete(false);
                }

                // Über-Button löschen
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCAbout != null)
                {
                    log.Debug("\tcmbbtnHHOAbout");
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCAbout.Delete(false);
                }

                // Hilfe-Button löschen
                if (IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCHelp != null)
                {
                    log.Debug("\tcmbbtnHHOHelp");
                    IXREFEN.ALRAVIA.AddinUI.cmbbtnHHCHelp.Delete(false);
                }
                #endregion

                #region HHO-Menü löschen
                // The popup is deleted after its buttons, with the Temporary argument true.
                if (IXREFEN.ALRAVIA.AddinUI.cbpHHC != null)
                {
                    log.Debug("\tcbpHHO");
                    IXREFEN.ALRAVIA.AddinUI.cbpHHC.Delete(true);
                }
                #endregion 
            }
            catch (Exception exception)
            {
                // Only the message is logged; controls not yet deleted remain.
                log.Warn(exception.Message);
            }
        }
        #endregion

        #region Extensions
        private static string getSettingsIconName()
        {
            // This key must match both the comparison in setButtonProperties and a resource name
            // in ToolbarIcons, or no icon is loaded.
            return "HHCSettings";
        }

        private static string getSyncIconName()
        {
            // Same rule as the Settings key: it must match the check in setButtonProperties and a
            // ToolbarIcons resource name.
            return "HHCSync";
        }

        #endregion 
    }//class
}
