using System;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Core;
using Xunit;

namespace IXREFEN.ALRAVIA.Tests
{
    [Collection("Addin")]
    public class AddinStartTests
    {
        private readonly AddinHost m_host;

        public AddinStartTests(AddinHost host)
        {
            m_host = host;
        }

        [Fact]
        public void ConnectAddsTheMenuWhoseButtonsReachTheirHandlers()
        {
            CommandBars bars = m_host.Outlook.ActiveExplorer().CommandBars;
            CommandBarPopup popup = (CommandBarPopup)bars.FindControl(Type.Missing, Type.Missing, "ALRAVIATag", Type.Missing);
            Assert.NotNull(popup);
            Assert.Equal("Handheld Contact", popup.Caption);

            string[] expected = { "Settings", "Synchronize", "SendAllData", "EraseData", "SyncOn", "Preferences", "Help", "About" };
            CommandBarButton[] buttons = popup.Controls.Cast<CommandBarButton>().ToArray();
            Assert.Equal(expected.Length, buttons.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                Delegate click = (Delegate)typeof(CommandBarButton)
                    .GetField("Click", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(buttons[i]);
                Assert.Equal("HHCMenu" + expected[i] + "Clicked", Assert.Single(click.GetInvocationList()).Method.Name);
            }

            // Automatic synchronization is switched by its button and saved at once
            AddinSettings settings = m_host.Addin.AddinSettings;
            bool syncOn = settings.SyncON;
            buttons[4].Execute();
            Assert.Equal(!syncOn, settings.SyncON);
            settings.LoadAppSettings();
            Assert.Equal(!syncOn, settings.SyncON);
            buttons[4].Execute();
            Assert.Equal(syncOn, settings.SyncON);

            // the main controller's configuration update has no subscriber; it marks the data dirty
            Connect.MainController.OnConfigurationUpdated(new IXREFEN.ALRAVIA.Controllers.ControllerDataUpdatedArgs("Wizard"));
            Assert.True(Connect.MainController.IsDataDirty);
        }
    }
}
