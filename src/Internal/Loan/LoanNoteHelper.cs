/*
 * Renders a loan's details as text. It loads a header template from ResourceHelper and replaces
 * its bracketed placeholders with LoanNote values. Those values are formatted by the currency,
 * percentage and Yes/No extensions or by the AsReadableString mappers of the Loan namespace types.
 */
using System;
using LCAutoInvestor.Extensions;
using LCAutoInvestor.Resources;

namespace LCAutoInvestor.Internal.Loan
{
    public class LoanNoteHelper
    {
        /// <summary>
        /// The [ID] placeholder receives userKey, not the loan's Id. An exception from
        /// LoanNote.TimeRemaining, such as one caused by a malformed ListedTimeRemaining, passes
        /// out of this method uncaught.
        /// </summary>
        public static string FormatLoanDetails(LoanNote loanNote, string userKey)
        {
            // Every placeholder is bracket-delimited, so none contains another and the order of
            // the Replace calls does not change the result; "[SPAGE]" is not matched by "[AGE]". A
            // null replacement, such as a missing Location, removes its placeholder. Unknown enum
            // strings become empty through the mappers' default cases. CreditHistory and
            // SpouseCreditHistory are inserted raw, without a mapper.
            return ResourceHelper.GetLoanDetailsHeader().Replace("[ID]", userKey)
                .Replace("[KEY]", loanNote.Key)
                .Replace("[FUNDED]", loanNote.FundedAsPercentage)
                .Replace("[FUNDINGREMAINING]", loanNote.FundingRemaining.AsCurrency())
                .Replace("[TIMEREMAINING]", loanNote.TimeRemaining)
                .Replace("[MYINVESTMENT]", loanNote.MyInvestment.AsCurrency())
                .Replace("[GRADE]", loanNote.LoanGradeName)
                .Replace("[GROSSINTERESTRATE]", loanNote.Rate.AsPercentage())
                .Replace("[TYPE]", LoanApplicantType.AsReadableString(loanNote.LoanApplicantType))
                .Replace("[SECURITY]", loanNote.Security)
                .Replace("[PURPOSE]", LoanPurpose.AsReadableString(loanNote.Purpose))
                .Replace("[MTHPAYMENT]", loanNote.EstimatedPayment.AsCurrency())
                .Replace("[AMOUNT]", loanNote.LoanAmount.AsCurrency())
                .Replace("[DEATHCOVER]", loanNote.LoanRepaymentInsurance.Readable())
                .Replace("[TERM]", loanNote.TermBasic)
                .Replace("[LOCATION]", loanNote.Location)
                .Replace("[HOME]", LivingSituation.AsReadableString(loanNote.LivingSituation))
                .Replace("[TIMEATADDRESS]", TimeAt.AsReadableString(loanNote.TimeAtAddress))
                .Replace("[AGE]", loanNote.Age.ToString())
                .Replace("[EMPLOYMENT]", EmploymentType.AsReadableString(loanNote.EmploymentType))
                .Replace("[TIMEINJOB]", TimeAt.AsReadableString(loanNote.TimeAtJob))
                .Replace("[TIMEINPREVJOB]", TimeAt.AsReadableString(loanNote.TimeAtPreviousJob))
                .Replace("[SPAGE]", loanNote.SpouseAge.ToString())
                .Replace("[SPEMPLOYMENT]", EmploymentType.AsReadableString(loanNote.SpouseEmploymentType))
                .Replace("[SPTIMEINJOB]", TimeAt.AsReadableString(loanNote.SpouseTimeAtJob))
                .Replace("[SPTIMEINPREVJOB]", TimeAt.AsReadableString(loanNote.SpouseTimeAtPreviousJob))
                .Replace("[MTHINCOME]", MonthlyIncome.AsReadableString(loanNote.MonthlyIncome))
                .Replace("[MTHOUTGOINGS]", loanNote.MonthlyOutgoingsAmount.AsCurrency())
                .Replace("[CREDIT]", loanNote.CreditHistory)
                .Replace("[CREDITFILEAGE]", loanNote.CreditFileAgeYears.ToString())
                .Replace("[ENQUIRIES]", loanNote.CreditEnquiriesLast6Months.ToString())
                .Replace("[DEFAULTS]", loanNote.CreditDefaultsLast2Years.ToString())
                .Replace("[SPCREDIT]", loanNote.SpouseCreditHistory)
                .Replace("[SPCREDITFILEAGE]", loanNote.SpouseCreditFileAgeYears.ToString())
                .Replace("[SPENQUIRIES]", loanNote.SpouseCreditEnquiriesLast6Months.ToString())
                .Replace("[SPDEFAULTS]", loanNote.SpouseCreditDefaultsLast2Years.ToString());
        }



    }
}
