using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IXREFEN.ALRAVIA.Shared;
using IXREFEN.ALRAVIA.WinUI.Forms;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using Xunit;
using static IXREFEN.ALRAVIA.Tests.WindowDriver;

namespace IXREFEN.ALRAVIA.Tests
{
    /// <summary>
    /// The add-in's windows as a user works them: each job opens its window through the add-in's
    /// own entry (menu button, tray menu, Connect) and plays the user's steps on it (WindowDriver).
    /// </summary>
    [Collection("Addin")]
    public class WindowsTests
    {
        private const string User = "jdoe";
        private readonly AddinHost m_host;

        public WindowsTests(AddinHost host)
        {
            m_host = host;
        }

        #region helpers

        /// <summary>A text of the windows' resource set</summary>
        private static string UIText(string key)
        {
            return new System.Resources.ResourceManager("IXREFEN.ALRAVIA.WinUI.UIResources", typeof(Addin).Assembly).GetString(key);
        }

        private static AddinSettings Saved()
        {
            AddinSettings saved = new AddinSettings();
            saved.LoadAppSettings();
            return saved;
        }

        private Outlook.MAPIFolder Contacts
        {
            get { return m_host.Outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts); }
        }

        /// <summary>The menu of the add-in's tray icon: 0 status, 1 synchronize now</summary>
        private Menu.MenuItemCollection TrayMenu
        {
            get { return Get<NotifyIcon>(Get<Form>(m_host.Addin, "trayIconForm"), "iconDefaultTrayIcon").ContextMenu.MenuItems; }
        }

        #endregion

        #region jobs

        [Fact]
        public void FirstStartWizardChecksTheAccountAndSavesTheSettingsOrLeavesNoneWhenCancelled()
        {
            // a first start: no settings file, the toolbar as it shows the defaults; the server is the stand-in
            string file = m_host.Addin.AddinSettings.SettingsFileName;
            File.Delete(file);
            m_host.Addin.AddinSettings.LoadAppSettings();
            m_host.Addin.AddinSettings.HHCServer = m_host.Server.Prefix;
            m_host.MenuButton(4).State = MsoButtonState.msoButtonDown;
            Array custom = new object[0];
            string abort = UIText("warn.wizard.dialog.aborted");

            // Cancel asks once; declined, the wizard stays; confirmed, it leaves no settings
            Drive(() => m_host.Connect.OnStartupComplete(ref custom),
                On<SettingsForm>(f => Click(f, "btnCancel")),
                Box(DialogResult.Cancel, abort),
                On<SettingsForm>(f => Click(f, "btnCancel")),
                Box(DialogResult.OK, abort));
            Assert.False(File.Exists(file));
            Assert.False(m_host.Addin.AddinSettings.SyncSettingsOK);

            m_host.Addin.AddinSettings.HHCServer = m_host.Server.Prefix;
            int inbox = m_host.Inbox(User).Length;
            Drive(() => m_host.Connect.OnStartupComplete(ref custom),
                On<SettingsForm>(f => Click(f, "btnOKNext")),
                On<SettingsForm>(f =>
                {
                    Get<TextBox>(f, "txtUserName").Text = "";
                    Click(f, "btnOKNext");
                    Assert.Equal(m_host.Addin.getResourceString("msg.settings.incomplete"),
                        Get<ErrorProvider>(f, "epDialogErrorProvider").GetError(Get<TextBox>(f, "txtUserName")));
                    Get<TextBox>(f, "txtUserName").Text = User;
                    Get<TextBox>(f, "txtPassword").Text = "wrong";
                    Click(f, "btnOKNext");
                }, f => Get<Panel>(f, "pnlMain").Visible),
                Box(DialogResult.OK, "wrong"),
                On<SettingsForm>(f =>
                {
                    Assert.True(Get<Panel>(f, "pnlMain").Visible);
                    Get<TextBox>(f, "txtPassword").Text = "secret";
                    Click(f, "btnTestAccount");
                }),
                Box(DialogResult.OK, "succeeded"),
                On<SettingsForm>(f => Click(f, "btnOKNext")),
                On<SettingsForm>(f => Click(f, "btnOKNext"), f => Get<Panel>(f, "pnlFinish").Visible),
                Box(DialogResult.No, m_host.Addin.getResourceString("msg.send.all")));

            AddinSettings saved = Saved();
            Assert.Equal(new object[] { true, User, "secret" }, new object[] { saved.SyncSettingsOK, saved.HHCUserName, saved.HHCPassword.getDecryptedText() });
            Assert.EndsWith("\\Contacts", Assert.Single(saved.ContactsSyncFolders));
            Assert.Equal(inbox, m_host.Inbox(User).Length);
        }

        [Fact]
        public void SettingsDialogSavesAChangeOnOkAndDiscardsOneOnCancel()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            // the calendar's end (6: six months ahead, 7: twelve), and a look at the items it covers
            Drive(() => m_host.MenuButton(0).Execute(),
                On<SettingsForm>(f =>
                {
                    Get<ComboBox>(f, "cmbCalendarEnd").SelectedIndex = 6;
                    Click(f, "btnViewCalendar");
                }),
                On<ViewSyncItemsForm>(f =>
                {
                    Assert.NotEmpty(((System.Data.DataTable)Get<DataGrid>(f, "dgOutlookItems").DataSource).Rows);
                    Ok(f);
                }),
                On<SettingsForm>(Ok));
            Assert.Equal((int)SyncEndAfter.SixMonths, Saved().CalendarEnd);

            Drive(() => m_host.MenuButton(0).Execute(),
                On<SettingsForm>(f => Get<ComboBox>(f, "cmbCalendarEnd").SelectedIndex = 7),
                On<SettingsForm>(f => Click(f, "btnCancel")),
                Box(DialogResult.Yes, UIText("warn.dialog.aborted")));
            Assert.Equal((int)SyncEndAfter.SixMonths, settings.CalendarEnd);
            Assert.Equal((int)SyncEndAfter.SixMonths, Saved().CalendarEnd);
        }

        [Fact]
        public void PreferencesShowTheSyncDataDetailsAndSaveTheirSettingsOnOk()
        {
            m_host.Configure(User, "secret");
            int contacts = Contacts.Items.Cast<Outlook.ContactItem>().Count(c => c.Sensitivity != Outlook.OlSensitivity.olPrivate);
            string server = "http://127.0.0.1:1/HHCOutlook/";
            Drive(() => m_host.MenuButton(5).Execute(),
                On<PreferencesForm>(f => Click(f, "btnSyncDataInfo")),
                On<DBDetailsForm>(f =>
                {
                    Assert.Equal(contacts.ToString(), Get<Label>(f, "lblContactsNo").Text);
                    Assert.Equal((contacts + int.Parse(Get<Label>(f, "lblAppNo").Text) + int.Parse(Get<Label>(f, "lblTasksNo").Text)).ToString(),
                        Get<Label>(f, "lblTotalNo").Text);
                    Ok(f);
                }),
                On<PreferencesForm>(f =>
                {
                    Get<TextBox>(f, "tbServerURL").Text = server;
                    Get<ComboBox>(f, "cmbDayTime").SelectedValue = 360;
                    Get<ComboBox>(f, "cmbNightTime").SelectedValue = 0;
                    Get<ComboBox>(f, "cmbWeekends").SelectedValue = 720;
                    Get<CheckBox>(f, "cbDeleteFromOutlook").Checked = true;
                    Get<CheckBox>(f, "cbSyncPrivateData").Checked = true;
                }),
                On<PreferencesForm>(Ok));

            AddinSettings saved = Saved();
            HHOSyncSchedule schedule = saved.ConfigData.SyncSchedule;
            Assert.Equal(new object[] { server, 360, 0, 720, true, true },
                new object[] { saved.HHCServer, schedule.WeekdayMorn, schedule.WeekdayEve, schedule.Weekend, saved.DeleteFromOutlook, saved.SendPrivateData });
        }

        [Fact]
        public void ProxyTestReportsWhetherTheServerAnswers()
        {
            // a request to this machine bypasses any proxy, so the test reaches the stand-in itself
            AddinSettings settings = m_host.Configure(User, "secret");
            Drive(() => m_host.MenuButton(5).Execute(),
                On<PreferencesForm>(f => Click(f, "btnProxySettings")),
                On<ProxySettingsForm>(f =>
                {
                    Get<CheckBox>(f, "chkUserProxyServer").Checked = true;
                    Get<TextBox>(f, "txtAddress").Text = "127.0.0.1";
                    Get<TextBox>(f, "txtPort").Text = "3128";
                    Click(f, "btnTestProxy");
                    Assert.Equal("OK", Get<TextBox>(f, "txtTestStatus").Text);
                    // then the server is gone
                    settings.HHCServer = "http://127.0.0.1:1/HHCOutlook/";
                    Click(f, "btnTestProxy");
                }),
                Box(DialogResult.OK, "Connection refused"),
                On<ProxySettingsForm>(f =>
                {
                    Assert.Contains("Connection refused", Get<TextBox>(f, "txtTestStatus").Text);
                    Click(f, "btnCancel");
                }),
                Box(DialogResult.Yes, "cancel the changes"),
                On<PreferencesForm>(f => Click(f, "btnCancel")));
            Assert.False(settings.Proxy.Enabled);
        }

        [Fact]
        public void ContactSelectorPutsTheContactsCheckedOneByOneOrHighlightedIntoTheSyncCategory()
        {
            m_host.Configure(User, "secret");
            Outlook.ContactItem[] chosen = Contacts.Items.Cast<Outlook.ContactItem>().Where(c => c.FirstName == "Anna" || c.FirstName == "David" || c.FirstName == "Eva").ToArray();
            foreach (Outlook.ContactItem contact in chosen)
            {
                contact.Categories = "";
                contact.Save();
            }
            Func<ContactSelectorForm, string, int> row = (f, name) =>
                ((System.Data.DataTable)f.ContactSelectorGrid.DataSource).Rows.Cast<System.Data.DataRow>().ToList().FindIndex(r => (string)r["FirstName"] == name);
            // a user's click on a row's Sync check box: the pointer there, then the button down and up
            Action<DataGrid, int> click = (grid, r) =>
            {
                Rectangle cell = grid.GetCellBounds(r, 0);
                Point at = new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2);
                Cursor.Position = grid.PointToScreen(at);
                foreach (int message in new[] { 0x201, 0x202 })
                {
                    typeof(Control).GetMethod("WndProc", Members).Invoke(grid,
                        new object[] { Message.Create(grid.Handle, message, (IntPtr)1, (IntPtr)((at.Y << 16) | at.X)) });
                }
            };
            Drive(() => m_host.MenuButton(0).Execute(),
                On<SettingsForm>(f => Get<RadioButton>(f, "rbSyncSelectedContacts").Checked = true),
                On<SettingsForm>(f => Click(f, "btnSelectContacts")),
                On<ContactSelectorForm>(f =>
                {
                    // Space on David's check box; three clicks on Eva's; then Anna highlighted alone, and "Check highlighted"
                    Label selected = Get<Label>(f, "lblNumSelectedContacts");
                    string[] before = selected.Text.Split('/');
                    f.ContactSelectorGrid.CurrentCell = new DataGridCell(row(f, "David"), 0);
                    typeof(Control).GetMethod("OnKeyUp", Members).Invoke(f.ContactSelectorGrid, new object[] { new KeyEventArgs(Keys.Space) });
                    f.ContactSelectorGrid.UnSelect(row(f, "David"));
                    for (int i = 0; i < 3; i++)
                    {
                        click(f.ContactSelectorGrid, row(f, "Eva"));
                    }
                    Assert.Equal((int.Parse(before[0]) + 2) + "/" + before[1], selected.Text);
                    f.ContactSelectorGrid.UnSelect(row(f, "Eva"));
                    f.ContactSelectorGrid.Select(row(f, "Anna"));
                    Get<CheckBox>(f, "cbCheckHighlighted").Checked = true;
                }, f => f.ContactSelectorGrid.DataSource != null && Get<CheckBox>(f, "cbCheckAll").Enabled),
                On<ContactSelectorForm>(Ok, f => Get<CheckBox>(f, "cbCheckAll").Enabled),
                On<SettingsForm>(f =>
                {
                    Assert.EndsWith(" selected", Get<Label>(f, "lblContactsCount").Text);
                    Ok(f);
                }));
            Assert.All(chosen, c => Assert.Contains("HHCSync", c.Categories));
            Assert.False(Saved().SyncAllData);
        }

        [Fact]
        public void StatusWindowFromTheTrayShowsTheFiguresOfTheSyncJustRun()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            Drive(() => TrayMenu[0].PerformClick(),
                On<StatusForm>(f => TrayMenu[1].PerformClick()),
                On<StatusForm>(f =>
                {
                    Assert.Equal(settings.ContactsSent.ToString(), Get<Label>(f, "lblContactsSent").Text);
                    Assert.Equal(settings.CalendarSent.ToString(), Get<Label>(f, "lblAppointmentsSent").Text);
                    Assert.Equal(m_host.Addin.getResourceString("msg.sync.status.off"), Get<Label>(f, "lblStatus").Text);
                    Ok(f);
                }, f => settings.LastTimeSync.Year > 1000 && Get<Label>(f, "lblLastSuccessCommunication").Text == Convert.ToString(settings.LastTimeSync)));
            Assert.Equal("OK", settings.SyncStatus);
            Assert.NotEqual(0, settings.ContactsSent);
        }

        [Fact]
        public void AboutShowsTheAssemblysTitle()
        {
            string title = ((AssemblyTitleAttribute)typeof(Addin).Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0]).Title;
            Drive(() => m_host.MenuButton(7).Execute(), On<AboutForm>(f =>
            {
                Assert.Equal(title, Get<Label>(f, "lblTitle").Text);
                Ok(f);
            }));
        }

        [Fact]
        public void ClosingTheLastExplorerWaitsForTheRunningSyncAndAnOpenItemWindowKeepsTheAddin()
        {
            // the add-in's own shutdown (no window left: unInitHHC) cannot be undone in this
            // process, so an item window stays open here
            Outlook.Inspector item = m_host.Outlook.Inspectors.Add(Contacts.Items[1]);
            Outlook.Explorer explorer = m_host.Outlook.ActiveExplorer();
            m_host.Addin.IsSyncInProcess = true;
            Drive(explorer.Close, On<SyncInProcessForm>(f => m_host.Addin.IsSyncInProcess = false));
            Assert.Null(m_host.Outlook.ActiveExplorer());
            Assert.NotNull(m_host.Addin.eventSink);

            // a new window gets the menu; closing the item window then leaves the add-in running
            m_host.Outlook.Explorers.Add(Contacts);
            item.Close();
            Assert.NotNull(m_host.Addin.eventSink);
            Assert.Equal("Settings...", m_host.MenuButton(0).Caption);
        }

        #endregion

        #region rules

        [Fact]
        public void SyncDataInfoShowsNoDetailsAfterAFailedCalculation()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            settings.ContactsSyncFolders = new[] { "\\No store\\Contacts" };
            Drive(() => m_host.MenuButton(5).Execute(),
                On<PreferencesForm>(f => Click(f, "btnSyncDataInfo")),
                Box(DialogResult.OK, "No store"),
                Box(DialogResult.OK, m_host.Addin.getResourceString("error.review.calculatecontacts")),
                On<PreferencesForm>(f => Click(f, "btnCancel")));
        }

        [Fact]
        public void SettingsDialogWhoseAccountTestFailsOnOkStaysOpenAndKeepsTheSettings()
        {
            // OK tests the account before it writes the form into the live settings
            AddinSettings settings = m_host.Configure(User, "secret");
            Step failed = Box(DialogResult.OK, "wrong");
            Drive(() => m_host.MenuButton(0).Execute(),
                On<SettingsForm>(f => Get<TextBox>(f, "txtPassword").Text = "wrong"),
                On<SettingsForm>(Ok),
                new Step { Is = failed.Is, Act = f => { Assert.Equal("secret", settings.HHCPassword.getDecryptedText()); failed.Act(f); } },
                On<SettingsForm>(f => Click(f, "btnCancel")),
                Box(DialogResult.Yes, UIText("warn.dialog.aborted")));
            Assert.Equal("secret", settings.HHCPassword.getDecryptedText());
            Assert.Equal("secret", Saved().HHCPassword.getDecryptedText());
        }

        [Fact]
        public void ProxyWhoseAuthenticationIsUncheckedIsSavedWithoutIt()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            settings.Proxy = new ProxySettings { Enabled = true, Address = "127.0.0.1", Port = "3128", AuthorizationRequired = true, ProxyUserName = "proxy" };
            Drive(() => m_host.MenuButton(5).Execute(),
                On<PreferencesForm>(f => Click(f, "btnProxySettings")),
                On<ProxySettingsForm>(f =>
                {
                    Get<CheckBox>(f, "chkAuthenticationRequired").Checked = false;
                    Click(f, "btnTestProxy");
                    Ok(f);
                }),
                On<PreferencesForm>(Ok));
            bool required = Saved().Proxy.AuthorizationRequired;
            settings.Proxy = new ProxySettings();
            Assert.False(required);
        }

        [Fact]
        public void ContactSelectorChecksAllContactsOnItsOwnThread()
        {
            // the grid shows the table, so its rows change on the window's thread (this one)
            m_host.Configure(User, "secret").SyncAllData = false;
            int own = System.Threading.Thread.CurrentThread.ManagedThreadId;
            System.Collections.Concurrent.ConcurrentBag<int> changedOn = new System.Collections.Concurrent.ConcurrentBag<int>();
            Drive(() => m_host.MenuButton(0).Execute(),
                On<SettingsForm>(f => Click(f, "btnSelectContacts")),
                On<ContactSelectorForm>(f =>
                {
                    ((System.Data.DataTable)f.ContactSelectorGrid.DataSource).ColumnChanged += (s, e) => changedOn.Add(System.Threading.Thread.CurrentThread.ManagedThreadId);
                    Get<CheckBox>(f, "cbCheckAll").Checked = true;
                }, f => f.ContactSelectorGrid.DataSource != null && Get<CheckBox>(f, "cbCheckAll").Enabled),
                On<ContactSelectorForm>(f => Click(f, "btnCancel"), f => Get<CheckBox>(f, "cbCheckAll").Enabled),
                On<SettingsForm>(f => Click(f, "btnCancel")));
            Assert.NotEmpty(changedOn);
            Assert.All(changedOn, thread => Assert.Equal(own, thread));
        }

        [Fact]
        public void ProgressFormRunningAMethodClosesWhenTheMethodHasRun()
        {
            // RunMethod on the tracked form, not yet shown (a shown one runs on a second window thread,
            // which Mono's X client does not always survive): its dialog closes, else the driver cancels it after 30 s
            ProgressForm tracked = (ProgressForm)Activator.CreateInstance(typeof(ProgressForm), true);
            Drive(() => tracked.RunMethod(new System.Collections.ArrayList(), "TrimToSize", new object[0]));
            Assert.Null(ProgressForm.progressForm);
        }

        #endregion
    }
}
