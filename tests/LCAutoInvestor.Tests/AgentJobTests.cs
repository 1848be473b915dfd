/*
 * Runs LendingCrowdAgent.Start end to end against the StandInServer that the base class starts,
 * once buying for real and once in test mode. Each run then checks the loan lists, the cash
 * figures on AppSettings and the mails left in the test's mail folder. Both tests build the same
 * settings: one A1 36-month filter investing 200, with a cash warning threshold of 900. They
 * differ only in RunInTestMode.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using LCAutoInvestor.Internal;
using LoanFilterControl;
using NUnit.Framework;
using RestSharp;

namespace LCAutoInvestor.Tests
{
    public class AgentJobTests : StandInTest
    {
        private static AppSettings Settings(bool runInTestMode) => new AppSettings
        {
            Username = "tester@example.com",
            Password = "secret",
            NotificationEmailAddress = "investor@example.com",
            NotificationToName = "Investor",
            ReceiveAvailableCashNotifications = true,
            AvailableCashNotificationThreshold = 900,
            NotifyOnDisconnect = true,
            DisableSleepPeriod = true,
            RunInTestMode = runInTestMode,
            Filters = { new FilterOptions { Title = "A1 over 36 months", Grade = "A1", Term = "Months36", Type = "*", InitialInvestment = 200 } }
        };

        /// <summary>
        /// NUnit runs the base class's SetUp first, so the server is already up when Version is
        /// set. The tests depend on the "DEBUG" version for Start to return after one pass.
        /// </summary>
        [SetUp]
        public void SinglePass() => AppSettings.Version = "DEBUG";

        [Test]
        public async Task Start_BuysTheMatchingLoan_AndDisposeSignsOut()
        {
            var settings = Settings(false);
            var agent = new LendingCrowdAgent(settings, null);

            await agent.Start(CancellationToken.None);

            Assert.That(agent.AlreadyInvestedLoans, Is.EqualTo(new[] { 1 }));
            Assert.That(agent.IneligibleLoans, Is.EqualTo(new[] { 2 }));
            // Cash starts at 1000 here, as the test-mode run shows. Buying 200 leaves 800, which
            // is under the 900 threshold and matches the cash warning mail expected below.
            Assert.That(settings.CashAvailable, Is.EqualTo(800));
            Assert.That(settings.BuyPrincipalOutstanding, Is.EqualTo(200));
            Assert.That(Mail("Lending Crowd: Auto Investment Complete"), Does.Contain("ID: 1 | Grade: A1 | LoanTerm: 36 months"));
            Assert.That(Mail("Lending Crowd: Available Cash threshold warning"), Is.Not.Null);
            // A single pass ends the loop without a cancellation, which counts as a disconnect.
            Assert.That(Mail("Northwind-LC: Lending Crowd Auto Investor application has unexpectedly disconnected"), Is.Not.Null);

            // Sends the agent's own two session cookies to an endpoint that needs them. It answers
            // OK before Dispose and Unauthorized after, which shows that Dispose ends the session
            // on the server.
            HttpStatusCode ReadAccount() => agent.RestClient.Execute(new RestRequest("/investment/readinvestmentaccount/70")
                .AddCookie(agent.LcCookie.Name, agent.LcCookie.Value)
                .AddCookie(agent.LcAuthCookie.Name, agent.LcAuthCookie.Value)).StatusCode;
            Assert.That(ReadAccount(), Is.EqualTo(HttpStatusCode.OK));
            agent.Dispose();
            Assert.That(ReadAccount(), Is.EqualTo(HttpStatusCode.Unauthorized));
        }

        [Test]
        public async Task Start_InTestMode_RecordsTheLoanWithoutBuying()
        {
            var settings = Settings(true);
            var agent = new LendingCrowdAgent(settings, null);

            await agent.Start(CancellationToken.None);

            Assert.That(agent.AlreadyInvestedTestLoans, Is.EqualTo(new[] { 1 }));
            Assert.That(agent.AlreadyInvestedLoans, Is.Empty);
            Assert.That(settings.CashAvailable, Is.EqualTo(1000));
            Assert.That(settings.BuyPrincipalOutstanding, Is.EqualTo(0));
        }
    }
}
