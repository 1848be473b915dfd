/*
 * Checks a settings save-and-load round trip, the HTML loan summary, the mailed error report and
 * the daily application log file. The class derives from StandInTest, so mail sent here lands in
 * the test's own folder, where Mail can find it.
 */
using System;
using System.IO;
using System.Linq;
using LCAutoInvestor.Internal;
using LCAutoInvestor.Internal.Loan;
using LoanFilterControl;
using NLog;
using NUnit.Framework;

namespace LCAutoInvestor.Tests
{
    public class BuildJobTests : StandInTest
    {
        [Test]
        public void Settings_SavedThenLoaded_KeepTheirValues()
        {
            var settings = new AppSettings
            {
                NotificationEmailAddress = "investor@example.com",
                MinimiseToSystemTray = true,
                Filters = { new FilterOptions { Title = "Any A1", Grade = "A1", Term = "*", InitialInvestment = 150 } }
            };

            // overrideIsDirty makes Save write whatever the dirty state is, so the file is there
            // for Load to read.
            settings.Save("roundtrip.json", overrideIsDirty: true);
            var loaded = AppSettings.Load("roundtrip.json");

            Assert.That(loaded.NotificationEmailAddress, Is.EqualTo("investor@example.com"));
            Assert.That(loaded.MinimiseToSystemTray, Is.True);
            Assert.That(loaded.Filters.Single().InitialInvestment, Is.EqualTo(150));
        }

        [Test]
        public void FormatLoanDetails_FillsEveryTokenOfTheEmbeddedPage()
        {
            var loan = new LoanNote
            {
                Key = "LC1", LoanGradeName = "A1", LoanAmount = 10000, FundedAmount = 2500, Rate = 8.5,
                LoanTerm = "Months36", LoanApplicantType = "Myself", ListedTimeRemaining = "2.16.26",
                CreditEnquiriesLast6Months = 3, CreditDefaultsLast2Years = 1, MonthlyIncome = "Between7000And15000"
            };

            var html = LoanNoteHelper.FormatLoanDetails(loan, "IND-7");

            // No bracketed upper-case placeholder may survive, so every token of the page template
            // must be replaced.
            Assert.That(html, Does.Not.Match(@"\[[A-Z]+\]"));
            // 2500 funded of 10000 gives 25%. The listed "2.16.26" reads as 2 days and 16 hours
            // with the minutes dropped, and Months36 becomes 36 months.
            Assert.That(html, Does.Contain("IND-7").And.Contain("25%").And.Contain("2 days, 16 hours").And.Contain("36 months"));
            Assert.That(html, Does.Contain("<td>Enquiries (last 6 months)</td><td>3</td>"));
            Assert.That(html, Does.Contain("<td>Defaults (last 2 years)</td><td>1</td>"));
            Assert.That(html, Does.Contain("<td>Monthly income</td><td>Between $7000 and $15,000</td>"));
        }

        [Test]
        public void LogException_MailsTheErrorReport()
        {
            // Version and InstanceId are static, so these values stay set for later tests in the
            // run unless something changes them.
            AppSettings.Version = "1.2.3";
            AppSettings.InstanceId = 42;

            ErrorReportingAgent.LogException(new InvalidOperationException("Broken", new Exception("Inner cause")));

            // The subject joins the exception's type name and its message. The body also carries
            // the inner exception's message.
            Assert.That(Mail("AutoInvestor-LC: InvalidOperationException, Broken"),
                Does.Contain("Version: 1.2.3").And.Contain("Instance Key: 42").And.Contain("Inner cause"));
        }

        [Test]
        public void ApplicationLogging_WritesTheLogFile_AtTheLogLevel()
        {
            var agent = new LendingCrowdAgent(new AppSettings { ApplicationLogging = true, LogLevel = "Info" }, null);

            agent.UpdateActivityLog(LogLevel.Info, "Logged at Info");
            // At the Info level, this Debug line must be filtered out of the file.
            agent.UpdateActivityLog(LogLevel.Debug, "Logged at Debug");
            // Flushes NLog's targets so that the file holds both calls before it is read.
            LogManager.Flush();

            var log = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Lending Crowd Auto Investor", "logs", $"{DateTime.Now:yyyy-MM-dd}.log"));
            Assert.That(log, Does.Contain("Logged at Info").And.Not.Contain("Logged at Debug"));
        }
    }
}
