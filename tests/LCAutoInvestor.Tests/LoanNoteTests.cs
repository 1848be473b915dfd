/*
 * Checks the values LoanNote derives from its raw fields: the grouped applicant type, the security
 * list, the funding figures, the term text, whether a stake exists, the age floor and the
 * remaining listing time.
 */
using LCAutoInvestor.Internal.Loan;
using NUnit.Framework;

namespace LCAutoInvestor.Tests
{
    public class LoanNoteTests
    {
        /// <summary>
        /// A guarantor business loan counts as Business, a joint loan with a spouse counts as
        /// Myself, and an unknown type gives null.
        /// </summary>
        [TestCase("BusinessWithMyselfAsGuarantor", "Business")]
        [TestCase("MyselfAndSpouse", "Myself")]
        [TestCase("Unknown", null)]
        public void Type_GroupsTheApplicantTypes(string applicantType, string type)
        {
            Assert.That(new LoanNote { LoanApplicantType = applicantType }.Type, Is.EqualTo(type));
        }

        /// <summary>
        /// Securities are joined with ", " with vehicles first, and no security gives an empty
        /// string.
        /// </summary>
        [TestCase(true, true, "Vehicle(s), Property")]
        [TestCase(true, false, "Vehicle(s)")]
        [TestCase(false, false, "")]
        public void Security_ListsTheSecurities(bool vehicle, bool property, string security)
        {
            Assert.That(new LoanNote { HasVehicleSecurity = vehicle, HasPropertySecurity = property }.Security, Is.EqualTo(security));
        }

        [Test]
        public void FundingRemainingAndFundedAsPercentage_ComeFromTheAmounts()
        {
            var loan = new LoanNote { LoanAmount = 10000, FundedAmount = 2500 };

            // 10000 - 2500 leaves 7500 unfunded, and 2500 of 10000 is 25%.
            Assert.That(loan.FundingRemaining, Is.EqualTo(7500));
            Assert.That(loan.FundedAsPercentage, Is.EqualTo("25%"));
        }

        [TestCase("Months36", "36 months")]
        [TestCase("Months60", "60 months")]
        public void TermBasic_ReadsOnlyMonths36AsThirtySixMonths(string term, string basic)
        {
            Assert.That(new LoanNote { LoanTerm = term }.TermBasic, Is.EqualTo(basic));
        }

        /// <summary>
        /// A tiny myInvestment of 0.0005 still counts as no stake, while 50 blocks investing.
        /// </summary>
        [TestCase(0.0005, true)]
        [TestCase(50, false)]
        public void CanInvest_OnlyWithoutAStake(double myInvestment, bool canInvest)
        {
            Assert.That(new LoanNote { MyInvestment = myInvestment }.CanInvest, Is.EqualTo(canInvest));
        }

        [TestCase(0, 18)]
        [TestCase(40, 40)]
        public void Age_HasAFloorOf18(int age, int read)
        {
            Assert.That(new LoanNote { Age = age }.Age, Is.EqualTo(read));
        }

        /// <summary>
        /// ListedTimeRemaining is days.hours.minutes. Minutes show only when days are 0, and zero
        /// parts are left out.
        /// </summary>
        [TestCase("2.16.26", "2 days, 16 hours")]
        [TestCase("0.16.26", "16 hours, 26 minutes")]
        [TestCase("0.16.0", "16 hours")]
        [TestCase("0.0.1", "1 minute")]
        public void TimeRemaining_ShowsMinutesOnlyOnTheLastDay(string listed, string readable)
        {
            Assert.That(new LoanNote { ListedTimeRemaining = listed }.TimeRemaining, Is.EqualTo(readable));
        }
    }
}
