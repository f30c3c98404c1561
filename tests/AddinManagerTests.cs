/*
 * Tests of the add-in's jobs through AddinManager.HandleRequest, as the host calls it, with the
 * real agents and DisplaySettingsAgent. The agents are process-wide singletons, so all tests are
 * in this one class, which xunit runs one test at a time, and each sets the state it needs.
 * Settings go to a fresh temporary folder, so that no run sees another's.
 */
using Lenovo.VantageService.Utilities.Addin;
using Lenovo.VantageService.Utilities.Contract;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Stubs;
using ThinkSpectrumAddin.ContractHandlers.Agents;
using ThinkSpectrumAddin.Entry.Manager;
using ThinkSpectrumAddinBusiness;
using Xunit;

namespace ThinkSpectrumAddin.Tests
{
    public class AddinManagerTests
    {
        private readonly AddinManager m_Manager;

        static AddinManagerTests()
        {
            // .NET reads the local application data folder from XDG_DATA_HOME on Linux.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        public AddinManagerTests()
        {
            m_Manager = new AddinManager();
            new DisplaySettingsAgent().ApplySetting("Brightness", "");
        }

        private bool Send(string command, string payload = "")
        {
            return m_Manager.HandleRequest(new Request { Command = command, Payload = payload }).IsSuccess;
        }

        [Fact]
        public void SetCommandKeepsAliveWhileASettingIsApplied()
        {
            Assert.True(Send("Set-DisplaySetting", "Brightness=70"));
            Assert.True(AddinEnvironment.IsKeepAliveRequested);
            Assert.Equal("70", DisplayPanel.Applied["Brightness"]);

            Assert.True(Send("Set-DisplaySetting", "Brightness="));
            Assert.False(AddinEnvironment.IsKeepAliveRequested);
            Assert.False(new DisplaySettingsAgent().IsAnySettingsApplied());

            Assert.False(Send("Set-DisplaySetting", "Brightness"));
            Assert.False(new DisplaySettingsAgent().IsAnySettingsApplied());
            Assert.False(AddinEnvironment.IsKeepAliveRequested);

            // A panel that needs PSR keeps the add-in alive with no setting left; the agent caches
            // that answer when it is built, so it is built again around this case.
            try
            {
                Environment.SetEnvironmentVariable("DISPLAY_PANEL_PSR", "1");
                ResetMonitorAgent();
                Assert.True(Send("Set-DisplaySetting", "Brightness=70"));
                Assert.True(Send("Set-DisplaySetting", "Brightness="));
                Assert.True(AddinEnvironment.IsKeepAliveRequested);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DISPLAY_PANEL_PSR", null);
                ResetMonitorAgent();
            }
        }

        private static void ResetMonitorAgent()
        {
            typeof(MonitorMgmtAgent).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void CapabilityQueryKeepsAliveAndStartsTheMonitor()
        {
            Assert.True(Send("Set-DisplaySetting", "Brightness=70"));
            LifeCycleMgmtAgent.Instance.CancelKeepAlive();

            Assert.True(Send("Get-Capability"));
            Assert.True(AddinEnvironment.IsKeepAliveRequested);

            // The monitor starts on a background task: change the display until it answers.
            Stopwatch watch = Stopwatch.StartNew();
            string value = null;
            while (value == null && watch.Elapsed < TimeSpan.FromSeconds(5))
            {
                DisplayPanel.ChangeDisplay();
                DisplayPanel.Applied.TryGetValue("Brightness", out value);
                Thread.Sleep(50);
            }
            Assert.Equal("70", value);
        }

        [Fact]
        public void SessionLogonFollowsWhetherAnySettingIsApplied()
        {
            LifeCycleMgmtAgent.Instance.RequestKeepAlive();
            Assert.True(Send("SessionLogon"));
            Assert.False(AddinEnvironment.IsKeepAliveRequested);

            new DisplaySettingsAgent().ApplySetting("Brightness", "70");
            Assert.True(Send("SessionLogon"));
            Assert.True(AddinEnvironment.IsKeepAliveRequested);
        }

        [Fact]
        public void UnknownCommandFails()
        {
            Assert.False(Send("Bogus"));
        }
    }
}
