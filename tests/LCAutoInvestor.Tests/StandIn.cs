/*
 * Gives every derived test a fresh StandInServer on a free local port, fed from data.json in the
 * test directory, plus a fresh mail folder. It points the program's environment variables at both,
 * and Mail reads the .eml files that the Emailer drops into that folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LendingCrowdServer;
using NUnit.Framework;

namespace LCAutoInvestor.Tests
{
    /// <summary>
    /// Starts the platform stand-in on a free port with the tests' data file, and gives each test
    /// its own mail folder.
    /// </summary>
    public abstract class StandInTest
    {
        protected StandInServer Server;
        protected string Url;
        protected string MailDirectory;

        [SetUp]
        public void StartStandIn()
        {
            // Port 0 lets the operating system choose a free port. The listener is stopped
            // straight away so the server can bind that port.
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            var port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();

            Server = new StandInServer(Path.Combine(TestContext.CurrentContext.TestDirectory, "data.json"), port);
            Server.Start();
            Url = $"http://127.0.0.1:{port}/";

            // A new folder per test stops mail from earlier tests from matching. The folder is
            // only created when the first mail is sent, hence the existence check in Mails.
            MailDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("LC_MAIL_DIR", MailDirectory);
            Environment.SetEnvironmentVariable("LC_HOST_URL", Url);
            Environment.SetEnvironmentVariable("LC_HOST_SETTINGS_URL", Url + "files/hostsettings.json");
            Environment.SetEnvironmentVariable("LC_INSTRUMENTATION_URL", Url + "api/");
        }

        [TearDown]
        public void StopStandIn() => Server.Stop();

        protected string[] Mails() => Directory.Exists(MailDirectory) ? Directory.GetFiles(MailDirectory, "*.eml") : new string[0];

        /// <summary>
        /// Most mail is sent without being awaited.
        /// </summary>
        protected string Mail(string subject)
        {
            // Checks up to 50 times, sleeping 100 ms after each miss, so it gives up after about
            // five seconds and returns null.
            for (var wait = 0; wait < 50; wait++, Thread.Sleep(100))
            {
                var mail = Mails().Select(File.ReadAllText).FirstOrDefault(text => text.Contains("Subject: " + subject));
                if (mail != null) return mail;
            }

            return null;
        }
    }
}
