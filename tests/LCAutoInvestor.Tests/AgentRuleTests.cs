/*
 * Tests the agent's loan rules without a server: the refusals and amount arithmetic of
 * CheckLoanAgainstFilter, and how ParseLoans records the loans it has seen. Each check starts from
 * a loan and a filter that match on every field and invest 200. It changes only what the case
 * needs and reads the result tuple as (accepted, reason text, amount).
 */
using System;
using System.Collections.Generic;
using LCAutoInvestor.Internal;
using LCAutoInvestor.Internal.Loan;
using LoanFilterControl;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace LCAutoInvestor.Tests
{
    public class AgentRuleTests
    {
        private static LoanNote Loan() => new LoanNote
        {
            Id = 1, Key = "LC1", LoanTerm = "Months36", LoanApplicantType = "Myself", LoanAmount = 10000,
            CreditHistory = "Excellent", SpouseCreditHistory = "Excellent", Age = 30
        };

        private static FilterOptions Filter() => new FilterOptions
        {
            Title = "Any", Grade = "*", Term = "*", Type = "*", InitialInvestment = 200,
            CreditRatingHistory = "All", SpouseCreditRatingHistory = "All"
        };

        /// <summary>
        /// Without settings the agent gets 10000 cash, so cash never limits the amount unless a
        /// test passes its own AppSettings.
        /// </summary>
        private static Tuple<bool, string, decimal> Check(LoanNote loan, FilterOptions filter, AppSettings settings = null) =>
            new LendingCrowdAgent(settings ?? new AppSettings { CashAvailable = 10000 }, null).CheckLoanAgainstFilter(loan, filter);

        private static TestCaseData Refusal(string reason, Action<FilterOptions, LoanNote> change) =>
            new TestCaseData(reason, change).SetName($"CheckLoanAgainstFilter_Refuses({reason})");

        /// <summary>
        /// Each case breaks exactly one condition of the otherwise matching pair, so the expected
        /// reason text identifies the rule that refused.
        /// </summary>
        private static IEnumerable<TestCaseData> Refusals()
        {
            yield return Refusal("is disabled", (filter, loan) => filter.IsDisabled = true);
            yield return Refusal("LoanTerm doesn't meet", (filter, loan) => filter.Term = "Months60");
            yield return Refusal("Type doesn't meet", (filter, loan) => filter.Type = "Business");
            yield return Refusal("Property Security", (filter, loan) => filter.RequirePropertySecurity = true);
            yield return Refusal("Death Cover", (filter, loan) => filter.RequireDeathCover = true);
            yield return Refusal("Credit History doesnt meet", (filter, loan) => { filter.CreditRatingHistory = "Excellent"; loan.CreditHistory = "Good"; });
            yield return Refusal("Spouse Credit Rating", (filter, loan) => { filter.SpouseCreditRatingHistory = "Excellent"; loan.SpouseCreditHistory = "Good"; });
        }

        [TestCaseSource(nameof(Refusals))]
        public void CheckLoanAgainstFilter_Refuses(string reason, Action<FilterOptions, LoanNote> change)
        {
            var (filter, loan) = (Filter(), Loan());
            change(filter, loan);

            var result = Check(loan, filter);

            Assert.That(result.Item1, Is.False);
            Assert.That(result.Item2, Does.Contain(reason));
            // Every refusal case expects an amount of 0.
            Assert.That(result.Item3, Is.EqualTo(0));
        }

        [Test]
        public void CheckLoanAgainstFilter_AddsSecurityDeathCoverAndAge_OnlyWhenTheLoanHasThem()
        {
            var filter = Filter();
            filter.InitialInvestment = 100;
            filter.PropertySecurity = 100;
            filter.DeathCoverInvestment = 50;
            filter.Age = 30;
            filter.AgeInvestment = 50;
            var loan = Loan();
            loan.Age = 31;

            // Only the base 100 applies here. The loan has no property security and no repayment
            // insurance, and at age 31 the age addition of 50 is not given.
            Assert.That(Check(loan, filter).Item3, Is.EqualTo(100));

            loan.HasPropertySecurity = true;
            loan.LoanRepaymentInsurance = true;
            loan.Age = 30;
            // With both covers present and age 30, every addition applies: 100 + 100 + 50 + 50 =
            // 300.
            Assert.That(Check(loan, filter).Item3, Is.EqualTo(300));
        }

        [Test]
        public void CheckLoanAgainstFilter_CapsToFundingRemainingThenCash_AndRoundsDownTo50()
        {
            var filter = Filter();
            filter.PropertySecurity = 100;
            filter.DeathCoverInvestment = 50;
            var loan = Loan();
            loan.HasPropertySecurity = loan.LoanRepaymentInsurance = true;
            loan.FundedAmount = loan.LoanAmount - 320;
            var settings = new AppSettings { CashAvailable = 275, AllocateForFundingRemaining = true, BuyIfFilterExceedsAvailableFunds = true };

            // The filter asks for 200 + 100 + 50 = 350. Funding remaining caps it to 320,
            // available cash caps it to 275, and rounding down to a multiple of 50 gives 250.
            var result = Check(loan, filter, settings);

            Assert.That(result.Item1, Is.True);
            Assert.That(result.Item3, Is.EqualTo(250));
        }

        [Test]
        public void CheckLoanAgainstFilter_RefusesOverFundingRemainingOrCash_UnlessAllowed_AndUnder50()
        {
            var loan = Loan();
            loan.FundedAmount = loan.LoanAmount - 120;
            // Default settings don't allow trimming, so asking for 200 with only 120 of funding
            // left is refused rather than cut.
            Assert.That(Check(loan, Filter()).Item2, Does.Contain("exceeds the remaining Funding Available"));

            loan.FundedAmount = 0;
            Assert.That(Check(loan, Filter(), new AppSettings { CashAvailable = 180 }).Item2, Does.Contain("exceeds available cash"));

            loan.FundedAmount = loan.LoanAmount - 40;
            // With trimming allowed, the amount is cut to the 40 still unfunded. That is under the
            // 50 minimum, so the loan is refused.
            var result = Check(loan, Filter(), new AppSettings { CashAvailable = 1000, AllocateForFundingRemaining = true });
            Assert.That(result.Item1, Is.False);
            Assert.That(result.Item2, Does.Contain("minimum loan note investment of $50"));
        }

        [Test]
        public void ParseLoans_SkipsKnownAndUninvestableLoans_AndRecordsWhatItLearns()
        {
            var agent = new LendingCrowdAgent(new AppSettings(), null);
            agent.AlreadyInvestedTestLoans.Add(1);
            agent.AlreadyInvestedLoans.Add(2);
            agent.IneligibleLoans.Add(4);
            // Builds one listing entry with just an id, a key and the given myInvestment.
            JObject Listed(int id, double myInvestment) => new JObject { ["id"] = id, ["key"] = $"LC{id}", ["myInvestment"] = myInvestment };
            var listing = new JObject
            {
                ["obj"] = new JObject
                {
                    ["list"] = new JArray(Listed(1, 50), Listed(2, 0), Listed(3, 50), Listed(4, -1), Listed(5, -1))
                }
            };

            // Loans 1, 2 and 4 are already in one of the three lists. Loans 3 and 5 are new, with
            // myInvestment 50 and -1.
            Assert.That(agent.ParseLoans(listing), Is.False);

            // Both new loans are appended after 2 to the invested list, in listing order. The
            // known loans stay where they were, and none is added twice.
            Assert.That(agent.AlreadyInvestedLoans, Is.EqualTo(new[] { 2, 3, 5 }));
            Assert.That(agent.AlreadyInvestedTestLoans, Is.EqualTo(new[] { 1 }));
            Assert.That(agent.IneligibleLoans, Is.EqualTo(new[] { 4 }));
        }
    }
}
