using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Mono.Data.Sqlite;
using IXREFEN.ALRAVIA.Shared;
using Xunit;

namespace IXREFEN.ALRAVIA.Tests
{
    /// <summary>
    /// The sync jobs as the user runs them from the add-in's menu, against the sync server stand-in:
    /// what reaches the server's inbox, what a return file in its outbox does to Outlook, and the
    /// figures the status window shows.
    /// </summary>
    [Collection("Addin")]
    public class SyncTests
    {
        private const string User = "jdoe";
        private const string Ghost = "U000000000000000000000000000000000000000000000001";
        private readonly AddinHost m_host;

        public SyncTests(AddinHost host)
        {
            m_host = host;
        }

        #region helpers

        private XmlDocument[] Uploads(int inboxBefore)
        {
            return m_host.Inbox(User).Skip(inboxBefore).Select(f => { XmlDocument d = new XmlDocument(); d.Load(f); return d; }).ToArray();
        }

        private static string[] Ids(XmlDocument doc, string xpath)
        {
            return doc.SelectNodes(xpath).Cast<XmlAttribute>().Select(a => a.Value).OrderBy(v => v).ToArray();
        }

        private void PutReturn(string name, string contactInfos)
        {
            File.WriteAllText(Path.Combine(m_host.UserDir(User, "outbox"), name),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><hhosync><UserName>jdoe</UserName><AccountTypeName>BBPro</AccountTypeName>"
                + contactInfos + "</hhosync>");
        }

        private MAPIFolder Folder(OlDefaultFolders folder)
        {
            return m_host.Outlook.Session.GetDefaultFolder(folder);
        }

        /// <summary>IDs the add-in sends for the contacts now in Outlook: not private, in the sync category unless all go</summary>
        private string[] ContactIds(string updateType, bool syncAll)
        {
            return Folder(OlDefaultFolders.olFolderContacts).Items.Cast<ContactItem>()
                .Where(c => c.Sensitivity != OlSensitivity.olPrivate && (syncAll || c.Categories.Contains("HHCSync")))
                .Select(c => updateType + c.EntryID).OrderBy(v => v).ToArray();
        }

        private ContactItem AddContact(string firstName)
        {
            ContactItem contact = (ContactItem)Folder(OlDefaultFolders.olFolderContacts).Items.Add(OlItemType.olContactItem);
            contact.FirstName = firstName;
            contact.LastName = "Test";
            contact.Save();
            return contact;
        }

        private void TimerElapsed()
        {
            typeof(SyncTimer).GetMethod("timer_Elapsed", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(m_host.Addin.SyncTimer, new object[] { null, null });
        }

        private bool TimerEnabled()
        {
            object timer = typeof(SyncTimer).GetField("syncTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_host.Addin.SyncTimer);
            return ((System.Timers.Timer)timer).Enabled;
        }

        #endregion

        #region jobs

        [Fact]
        public void SynchronizeNowSendsTheSyncCategoryAndCalendarAndAppliesTheReturn()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            settings.SyncAllData = false;
            PutReturn("sync-now.xml", "<ContactCnt>2</ContactCnt>"
                + "<ContactInfo BBID=\"N5001\" ETime=\"2026-12-17T118-15-0-000\" CTime=\"2026-12-17T118-15-0-000\"><FirstName>Carla</FirstName><LastName>Diaz</LastName><Company>Globex</Company><Phone>555 0199</Phone></ContactInfo>"
                + "<ContactInfo ID=\"" + Ghost + "\"><Activity BBID=\"N5002\" ETime=\"2026-12-17T118-15-0-000\" CTime=\"2026-12-17T118-15-0-000\" StartTime=\"2026-12-21T117-0-0-000\" DurationMins=\"45\" Timeless=\"False\">"
                + "<Regarding>Call Carla</Regarding><Location>Office</Location><Recurring>None</Recurring></Activity></ContactInfo>");
            string[] contacts = ContactIds("N", false);
            int before = m_host.Inbox(User).Length;

            Assert.Null(m_host.RunSync(() => m_host.MenuButton(1).Execute()));

            XmlDocument upload = Assert.Single(Uploads(before));
            Assert.Equal("False", upload.DocumentElement["Flush"].InnerText);
            Assert.Equal(contacts, Ids(upload, "/hhosync/ContactInfo[starts-with(@ID,'N')]/@ID"));
            string[] activities = Ids(upload, "/hhosync/ContactInfo[@ID='" + Ghost + "']/Activity[starts-with(@ID,'N')]/@ID");
            Assert.Contains("N00000000A0A1000000000001", activities);
            Assert.DoesNotContain("N00000000A0A1000000000002", activities);   // private

            // the items the handheld created are in Outlook, and the handheld learns their ids
            string contactId = upload.SelectSingleNode("/hhosync/ContactInfo[@BBID='N5001']/@ID").Value.Substring(1);
            ContactItem carla = (ContactItem)m_host.Outlook.Session.GetItemFromID(contactId);
            Assert.Equal("Globex", carla.CompanyName);
            Assert.Equal("555 0199", carla.BusinessTelephoneNumber);
            Assert.Equal("HHCSync", carla.Categories);
            string appointmentId = upload.SelectSingleNode("//Activity[@BBID='N5002']/@ID").Value.Substring(1);
            AppointmentItem call = (AppointmentItem)m_host.Outlook.Session.GetItemFromID(appointmentId);
            Assert.Equal("Call Carla", call.Subject);
            Assert.Equal(new DateTime(2026, 12, 21, 17, 0, 0, DateTimeKind.Utc).ToLocalTime(), call.Start);
            Assert.Equal(45, call.Duration);
            Assert.False(call.IsRecurring);

            // the figures of the status window
            Assert.Equal("OK", settings.SyncStatus);
            Assert.Equal(contacts.Length, settings.ContactsSent);
            Assert.Equal(upload.SelectNodes("//Activity[not(starts-with(@ID,'U'))]").Count, settings.CalendarSent);
            Assert.Equal(1, settings.ContactsReceived);
            Assert.Equal(1, settings.CalendarReceived);
            Assert.True(DateTime.Now - settings.LastTimeSync < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void SendAllDataSendsTheConfigAndEverythingToReplaceTheHandheldsData()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            string[] contacts = ContactIds("N", true);
            int before = m_host.Inbox(User).Length;

            // the confirmation is answered Yes
            Assert.Null(m_host.RunSync(() => m_host.MenuButton(2).Execute()));

            XmlDocument[] uploads = Uploads(before);
            Assert.Equal(2, uploads.Length);
            Assert.Equal("HHOField", uploads[0].DocumentElement.Name);
            Assert.Equal(settings.ConfigData.FieldsInfo.Cast<HHCFieldInfo>().Count(f => f.OutlookName != "" && f.OutlookName != m_host.Addin.getDoNotMapString()),
                uploads[0].SelectNodes("/HHOField/FieldInfo").Count);
            Assert.Equal("True", uploads[1].DocumentElement["Flush"].InnerText);
            Assert.Equal(contacts, Ids(uploads[1], "/hhosync/ContactInfo[starts-with(@ID,'N')]/@ID"));
            Assert.Equal("OK", settings.SyncStatus);
        }

        [Fact]
        public void EraseDataSendsAnEmptyFlushAndTurnsAutomaticSynchronizationOff()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            m_host.MenuButton(4).Execute();
            Assert.True(settings.SyncON);
            int before = m_host.Inbox(User).Length;

            Assert.Null(m_host.RunSync(() => m_host.MenuButton(3).Execute()));

            XmlDocument upload = Assert.Single(Uploads(before));
            Assert.Equal("True", upload.DocumentElement["Flush"].InnerText);
            Assert.Empty(upload.SelectNodes("//ContactInfo"));
            Assert.False(settings.SyncON);
            Assert.Equal(MsoButtonState.msoButtonUp, m_host.MenuButton(4).State);
            Assert.False(TimerEnabled());
            settings.LoadAppSettings();
            Assert.False(settings.SyncON);
        }

        [Fact]
        public void TheTimerSynchronizesWhenTheIntervalOfTheCurrentTimeSlotHasPassed()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            m_host.MenuButton(4).Execute();
            Assert.True(settings.SyncON);
            Assert.True(TimerEnabled());
            // 30 minutes in the current part of the week, 5 in the others
            int slot = Util.checkSyncSchedule(DateTime.Now);
            settings.ConfigData.SyncSchedule.WeekdayMorn = slot == 0 ? 30 : 5;
            settings.ConfigData.SyncSchedule.WeekdayEve = slot == 1 ? 30 : 5;
            settings.ConfigData.SyncSchedule.Weekend = slot == 2 ? 30 : 5;
            int before = m_host.Inbox(User).Length;

            settings.LastTimeSync = DateTime.Now.AddMinutes(-20);
            TimerElapsed();
            Assert.Equal(before, m_host.Inbox(User).Length);

            settings.LastTimeSync = DateTime.Now.AddMinutes(-31);
            Assert.Null(m_host.RunSync(TimerElapsed));
            Assert.Single(Uploads(before));
            Assert.True(DateTime.Now - settings.LastTimeSync < TimeSpan.FromMinutes(1));
            Assert.True(TimerEnabled());

            // switched off, the timer syncs no more
            m_host.MenuButton(4).Execute();
            Assert.False(TimerEnabled());
            settings.LastTimeSync = DateTime.Now.AddMinutes(-31);
            TimerElapsed();
            Assert.Single(Uploads(before));
        }

        [Fact]
        public void SendAllDataOfMoreThanFiftyContactsSendsChunksThatEachCountTheirOwnTheFlushOneFirst()
        {
            m_host.Configure(User, "secret");
            ContactItem[] added = Enumerable.Range(1, 55).Select(i => AddContact("Bulk" + i)).ToArray();
            try
            {
                int before = m_host.Inbox(User).Length;

                Assert.Null(m_host.RunSync(() => m_host.MenuButton(2).Execute()));

                XmlDocument[] chunks = Uploads(before).Skip(1).ToArray();   // after the config
                Assert.Equal(new[] { "True", "False" }, chunks.Select(c => c.DocumentElement["Flush"].InnerText));
                foreach (XmlDocument chunk in chunks)
                {
                    Assert.Equal(chunk.SelectNodes("/hhosync/ContactInfo").Count.ToString(), chunk.DocumentElement["ContactCnt"].InnerText);
                }
            }
            finally
            {
                foreach (ContactItem contact in added) contact.Delete();
            }
        }

        #endregion

        #region rules and error paths

        [Fact]
        public void ASecondSyncSendsOnlyTheChangesAndAppliesTheHandheldsChangesAndDeletions()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            settings.DeleteFromOutlook = true;
            ContactItem editedHere = AddContact("EditedHere"), deletedHere = AddContact("DeletedHere");
            ContactItem editedThere = AddContact("EditedThere"), deletedThere = AddContact("DeletedThere");
            Assert.Null(m_host.RunSync(() => m_host.MenuButton(1).Execute()));

            editedHere.JobTitle = "Buyer";
            editedHere.Save();
            string deletedHereId = deletedHere.EntryID;
            deletedHere.Delete();
            PutReturn("changes.xml", "<ContactCnt>2</ContactCnt>"
                + "<ContactInfo ID=\"M" + editedThere.EntryID + "\" ETime=\"2026-12-18T18-0-0-000\"><FirstName>EditedThere</FirstName><LastName>Test</LastName><Company>New Co</Company></ContactInfo>"
                + "<ContactInfo ID=\"D" + deletedThere.EntryID + "\" />");
            int before = m_host.Inbox(User).Length;

            Assert.Null(m_host.RunSync(() => m_host.MenuButton(1).Execute()));

            XmlDocument upload = Assert.Single(Uploads(before));
            Assert.Equal(new[] { "D" + deletedHereId, "M" + editedHere.EntryID }.OrderBy(v => v),
                Ids(upload, "/hhosync/ContactInfo[@ID!='" + Ghost + "']/@ID"));
            Assert.Equal("New Co", editedThere.CompanyName);
            Assert.False(deletedThere.Saved);
            Assert.Equal(2, settings.ContactsReceived);
        }

        [Fact]
        public void ReadingARecurringAppointmentKeepsItsChangedOccurrenceAndAddsNoItem()
        {
            m_host.Configure(User, "secret");
            MAPIFolder calendar = Folder(OlDefaultFolders.olFolderCalendar);
            AppointmentItem series = (AppointmentItem)calendar.Items.Add(OlItemType.olAppointmentItem);
            series.Subject = "Standup";
            series.Start = DateTime.Today.AddHours(9);
            series.GetRecurrencePattern().RecurrenceType = OlRecurrenceType.olRecursDaily;
            series.Save();
            AppointmentItem moved = series.GetRecurrencePattern().GetOccurrence(DateTime.Today.AddDays(1));
            moved.Start = moved.Start.AddHours(2);
            moved.Save();
            int items = calendar.Items.Count;

            Assert.Null(m_host.RunSync(() => m_host.MenuButton(1).Execute()));

            Assert.False(series.GetRecurrencePattern().Exceptions[1].Deleted);
            Assert.Equal(items, calendar.Items.Count);
        }

        [Fact]
        public void ANumberFromAnotherFieldMappedToTheSecondBusinessPhoneIsSaved()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            settings.ConfigData.FieldsInfo.Cast<HHCFieldInfo>().Single(f => f.BBName == "HomePhone").OutlookName = "Business2TelephoneNumber";
            PutReturn("business2.xml", "<ContactCnt>1</ContactCnt><ContactInfo BBID=\"N5101\" ETime=\"2026-12-17T118-15-0-000\"><FirstName>Dora</FirstName><LastName>Test</LastName><HomePhone>555 0123</HomePhone></ContactInfo>");
            int before = m_host.Inbox(User).Length;

            Assert.Null(m_host.RunSync(() => m_host.MenuButton(1).Execute()));

            string id = Assert.Single(Uploads(before)).SelectSingleNode("/hhosync/ContactInfo[@BBID='N5101']/@ID").Value.Substring(1);
            Assert.Equal("555 0123", ((ContactItem)m_host.Outlook.Session.GetItemFromID(id)).Business2TelephoneNumber);
        }

        [Fact]
        public void AppointmentsInSeveralGhostContactsAreCountedAndTheContactsAfterThemStillCheckedForConflicts()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            ContactItem both = AddContact("EditedOnBoth");
            Assert.Null(m_host.RunSync(() => m_host.MenuButton(1).Execute()));

            // edited here after an older edit on the handheld: Outlook's edit wins
            both.JobTitle = "Buyer";
            both.Save();
            PutReturn("ghosts-first.xml", "<ContactCnt>3</ContactCnt>"
                + "<ContactInfo ID=\"" + Ghost + "\"><Activity BBID=\"N8001\" StartTime=\"2026-12-21T117-0-0-000\" DurationMins=\"30\" Timeless=\"False\"><Regarding>First</Regarding></Activity></ContactInfo>"
                + "<ContactInfo ID=\"" + Ghost + "\"><Activity BBID=\"N8002\" StartTime=\"2026-12-22T117-0-0-000\" DurationMins=\"30\" Timeless=\"False\"><Regarding>Second</Regarding></Activity></ContactInfo>"
                + "<ContactInfo ID=\"M" + both.EntryID + "\" ETime=\"2020-1-1T112-0-0-000\"><FirstName>EditedOnBoth</FirstName><LastName>Test</LastName><Company>Old Co</Company></ContactInfo>");
            int before = m_host.Inbox(User).Length;

            Assert.Null(m_host.RunSync(() => m_host.MenuButton(1).Execute()));

            Assert.Equal(new[] { "N8001", "N8002" }, Ids(Assert.Single(Uploads(before)), "//Activity/@BBID"));
            Assert.Equal(2, settings.CalendarReceived);
            Assert.NotEqual("Old Co", both.CompanyName);
        }

        [Fact]
        public void AnItemWhoseSyncLogUpdateFailsFailsTheSyncInsteadOfBeingDeletedOnTheHandheld()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            Assert.Null(m_host.RunSync(() => m_host.MenuButton(1).Execute()));
            // the database refuses to update one item's row
            using (SqliteConnection db = new SqliteConnection("Data Source=" + Connect.HHCSyncLogPath.Replace('\\', Path.DirectorySeparatorChar)))
            {
                db.Open();
                new SqliteCommand("CREATE TRIGGER fail BEFORE UPDATE ON SyncLog WHEN NEW.UpdateType <> 'D' AND OLD.EntryID = '00000000C0A1000000000001'"
                    + " BEGIN SELECT RAISE(ABORT, 'disk I/O error'); END", db).ExecuteNonQuery();
            }
            int before = m_host.Inbox(User).Length;

            string error = m_host.RunSync(() => m_host.MenuButton(1).Execute());

            Assert.Contains("Updating SyncLog failed", error);
            Assert.Equal(m_host.Addin.getResourceString("msg.sync.status.failed"), settings.SyncStatus);
            Assert.Empty(Uploads(before));
        }

        [Fact]
        public void AFailedSyncEndsWithItsMessageAndTheNextOneStillSendsEverything()
        {
            AddinSettings settings = m_host.Configure(User, "secret");
            string[] contacts = ContactIds("N", true);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string stoppedServer = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/HHCOutlook/";
            probe.Stop();

            string[][] failures =
            {
                new[] { User, "wrong", m_host.Server.Prefix, "Wrong user name or password" },
                new[] { "expired", "secret", m_host.Server.Prefix, "The account expired" },
                new[] { User, "secret", stoppedServer, "Connection failed for user jdoe" },
            };
            foreach (string[] failure in failures)
            {
                settings.HHCUserName = failure[0];
                settings.HHCPassword = new Password(failure[1]);
                settings.HHCServer = failure[2];
                string error = m_host.RunSync(() => m_host.MenuButton(1).Execute());
                Assert.StartsWith(string.Format(m_host.Addin.getResourceString("msg.sync.error"), ""), error);
                Assert.Contains(failure[3], error);
                Assert.Equal(m_host.Addin.getResourceString("msg.sync.status.failed"), settings.SyncStatus);
                Assert.False(m_host.Addin.IsSyncInProcess);
            }

            // the failed syncs left the sync log as it was: everything is still new
            settings.HHCUserName = User;
            settings.HHCPassword = new Password("secret");
            settings.HHCServer = m_host.Server.Prefix;
            int before = m_host.Inbox(User).Length;
            Assert.Null(m_host.RunSync(() => m_host.MenuButton(1).Execute()));
            Assert.Equal(contacts, Ids(Assert.Single(Uploads(before)), "/hhosync/ContactInfo[starts-with(@ID,'N')]/@ID"));
            Assert.Equal("OK", settings.SyncStatus);
        }

        #endregion
    }
}
