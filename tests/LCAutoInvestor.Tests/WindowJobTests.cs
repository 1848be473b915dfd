/*
 * Tests drive the desktop app's main window, credential storage, startup registry entry,
 * instrumentation logging and global-settings download, using the host and `Server` inherited from
 * the base class. Each test sets up state through the real agents, calls them, then checks what
 * came out: form control values, the Run key value, lines written to the console, or the returned
 * settings. Two tests call `Server.Stop()` so that later requests go unanswered.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LCAutoInvestor.Internal;
using LCAutoInvestor.Internal.Instrumentation;
using Microsoft.Win32;
using NUnit.Framework;

namespace LCAutoInvestor.Tests
{
    public class WindowJobTests : StandInTest
    {
        [Test, Apartment(ApartmentState.STA)]
        public void MainForm_FillsInTheSavedCredentialsOnceLoaded()
        {
            // The setting and password are stored before the form exists, because the form reads
            // them while loading; the checkbox assertion below depends on this.
            new AppSettings { SaveCredentials = true }.Save(overrideIsDirty: true);
            new SecurityAgent().SavePassword("investor@example.com", "Password1");
            // Nothing answers the host settings, so no update dialog waits for a click.
            Server.Stop();

            using (var form = new MainForm())
            {
                form.Show();
                // This pumps pending window messages so the load handlers run before the controls
                // are read.
                Application.DoEvents();

                // Passing true to `Find` searches nested containers, and `[0]` throws if the
                // control is missing.
                Assert.That(form.Controls.Find("txtUsername", true)[0].Text, Is.EqualTo("investor@example.com"));
                Assert.That(form.Controls.Find("txtPassword", true)[0].Text, Is.EqualTo("Password1"));
                Assert.That(((CheckBox)form.Controls.Find("chkSaveCredentials", true)[0]).Checked, Is.True);
                form.Close();
            }
        }

        [Test]
        public void SecurityAgent_ReadsBackTheSavedCredential()
        {
            new SecurityAgent().SavePassword("investor@example.com", "secret");

            // A fresh agent reads the credential back, so the result cannot come from the first
            // instance's state. `Item1` holds the user name and `Item2` the password.
            var credential = new SecurityAgent().GetPassword();

            Assert.That(credential.Item1, Is.EqualTo("investor@example.com"));
            Assert.That(credential.Item2, Is.EqualTo("secret"));
        }

        [Test]
        public void RegistryAgent_AddsFindsAndRemovesTheRunEntry()
        {
            // Windows always has the Run key.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").Dispose();

            RegistryAgent.AddApplicationToStartup("/opt/lc/LCAutoInvestor.exe");
            Assert.That(RegistryAgent.CheckIsInRegistry(), Is.True);
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                Assert.That(key.GetValue("Lending Crowd Auto Investor"), Is.EqualTo("\"/opt/lc/LCAutoInvestor.exe\" --autoConnect true"));

            RegistryAgent.RemoveApplicationFromStartup();
            Assert.That(RegistryAgent.CheckIsInRegistry(), Is.False);
        }

        [Test]
        public async Task LogStartup_ReachesTheInstrumentationStandIn()
        {
            AppSettings.InstanceId = 42;
            var output = new StringWriter();
            // The original writer is kept so the `finally` block can restore it, even if logging
            // throws.
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                // More events than the host's two connections, which each must give back.
                for (var sent = 0; sent < 3; sent++) await InstrumentationAgent.LogStartup();
            }
            finally
            {
                System.Console.SetOut(console);
            }

            // Each event is one line. `RemoveEmptyEntries` drops the empty piece after the final
            // newline, so exactly three entries remain.
            var events = output.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // The `PartitionKey` carries `InstanceId` 42 as a string.
            Assert.That(events, Has.Length.EqualTo(3).And.All.StartWith("startup {\"PartitionKey\":\"42\""));
        }

        [Test]
        public async Task DownloadGlobalSettings_ReadsTheHostVersion_OrGivesNullWhenNothingAnswers()
        {
            Assert.That((await new UpdateAgent().DownloadGlobalSettings()).Version, Is.EqualTo("9.9.0.0"));

            Server.Stop();

            // With the server stopped, the same call returns null instead of throwing.
            Assert.That(await new UpdateAgent().DownloadGlobalSettings(), Is.Null);
        }
    }
}
