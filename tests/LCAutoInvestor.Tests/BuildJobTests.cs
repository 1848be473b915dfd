using System;
using System.IO;
using System.Linq;
using System.Threading;
using LCAutoInvestor.Internal;
using LCAutoInvestor.Internal.Loan;
using LoanFilterControl;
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
                CreditEnquiriesLast6Months = 3, CreditDefaultsLast2Years = 1
            };

            var html = LoanNoteHelper.FormatLoanDetails(loan, "IND-7");

            Assert.That(html, Does.Not.Match(@"\[[A-Z]+\]"));
            Assert.That(html, Does.Contain("IND-7").And.Contain("25%").And.Contain("2 days, 16 hours").And.Contain("36 months"));
            Assert.That(html, Does.Contain("<td>Enquiries (last 6 months)</td><td>3</td>"));
            Assert.That(html, Does.Contain("<td>Defaults (last 2 years)</td><td>1</td>"));
        }

        [Test]
        public void LogException_MailsTheErrorReport()
        {
            AppSettings.Version = "1.2.3";
            AppSettings.InstanceId = 42;

            ErrorReportingAgent.LogException(new InvalidOperationException("Broken", new Exception("Inner cause")));

            // The report is sent without being awaited.
            for (var wait = 0; wait < 50 && Mails().Length == 0; wait++) Thread.Sleep(100);
            var mail = File.ReadAllText(Mails().Single());
            Assert.That(mail, Does.Contain("Subject: AutoInvestor-LC: InvalidOperationException, Broken"));
            Assert.That(mail, Does.Contain("Version: 1.2.3").And.Contain("Instance Key: 42").And.Contain("Inner cause"));
        }
    }
}
