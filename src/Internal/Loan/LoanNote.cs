/*
 * Represents one loan listing as Json.NET deserializes it, plus computed values used to display
 * and assess it. Properties keep enum-like values as strings, and JsonProperty attributes map the
 * JSON names that end in "Enum". Derived properties use LoanApplicantType to choose between
 * business and personal fields, and they format the security, the funding percentage and the
 * remaining time. Age is held at 18 or more. The constructor's defaults last only for fields the
 * JSON leaves out, because Json.NET sets properties after construction.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using LCAutoInvestor.Extensions;

namespace LCAutoInvestor.Internal.Loan
{
    public class LoanNote
    {
        /// <summary>
        /// Backs Age. After construction it never holds less than 18, because the setter clamps.
        /// </summary>
        private int _age;

        public int Id { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// These values stay strings and are compared with the string constants of
        /// LoanApplicantType, LoanPurpose, TimeAt and related types, so an unrecognised value falls
        /// to their default cases.
        /// </summary>
        [JsonProperty(PropertyName = "loanApplicantTypeEnum")]
        public string LoanApplicantType { get; set; }

        public string LoanGradeName { get; set; }

        public double LoanAmount { get; set; }

        public double Rate { get; set; }

        [JsonProperty(PropertyName = "loanTermEnum")]
        public string LoanTerm { get; set; }

        public double EstimatedPayment { get; set; }

        public bool LoanRepaymentInsurance { get; set; }

        public bool HasPropertySecurity { get; set; }

        public bool HasVehicleSecurity { get; set; }

        public double FundedAmount { get; set; }

        /// <summary>
        /// Expected as dot-separated integers in the order days.hours.minutes, for example
        /// "2.16.26", which TimeRemaining splits and formats.
        /// </summary>
        public string ListedTimeRemaining { get; set; }

        /// <summary>
        /// CanInvest treats any value within 0.001 of zero as no existing investment, which absorbs
        /// floating-point noise.
        /// </summary>
        public double MyInvestment { get; set; }



        // For personal loan applications:
        [JsonProperty(PropertyName = "personalLoanPurposeEnum")]
        public string PersonalLoanPurpose { get; set; }
        public string PersonalCity { get; set; }
        [JsonProperty(PropertyName = "livingSituationEnum")]
        public string LivingSituation { get; set; }
        [JsonProperty(PropertyName = "monthlyIncomeEnum")]
        public string MonthlyIncome { get; set; }
        public double MonthlyOutgoingsAmount { get; set; }
        [JsonProperty(PropertyName = "timeAtAddressEnum")]
        public string TimeAtAddress { get; set; }
        [JsonProperty(PropertyName = "employmentTypeEnum")]
        public string EmploymentType { get; set; }
        [JsonProperty(PropertyName = "timeAtJobEnum")]
        public string TimeAtJob { get; set; }
        [JsonProperty(PropertyName = "timeAtPreviousJobEnum")]
        public string TimeAtPreviousJob { get; set; }
        [JsonProperty(PropertyName = "creditHistoryEnum")]
        public string CreditHistory { get; set; }
        /// <summary>
        /// These counts are 0 when absent from the JSON and are printed as plain numbers in the
        /// details text.
        /// </summary>
        public int CreditFileAgeYears { get; set; }
        public int CreditEnquiriesLast6Months { get; set; }
        public int CreditDefaultsLast2Years { get; set; }

        public int SpouseAge { get; set; }
        [JsonProperty(PropertyName = "spouseEmploymentTypeEnum")]
        public string SpouseEmploymentType { get; set; }
        [JsonProperty(PropertyName = "spouseTimeAtJobEnum")]
        public string SpouseTimeAtJob { get; set; }
        [JsonProperty(PropertyName = "spouseTimeAtPreviousJobEnum")]
        public string SpouseTimeAtPreviousJob { get; set; }
        [JsonProperty(PropertyName = "spouseCreditHistoryEnum")]
        public string SpouseCreditHistory { get; set; }
        /// <summary>
        /// These are nullable, so absent spouse data stays null. A null prints as empty text,
        /// because ToString on an empty Nullable returns an empty string.
        /// </summary>
        public int? SpouseCreditFileAgeYears { get; set; }
        public int? SpouseCreditEnquiriesLast6Months { get; set; }
        public int? SpouseCreditDefaultsLast2Years { get; set; }

        // For Business loan apps:
        [JsonProperty(PropertyName = "businessLoanPurposeEnum")]
        public string BusinessLoanPurpose { get; set; }
        [JsonProperty(PropertyName = "businessLegalStructureEnum")]
        public string BusinessLegalStructure { get; set; }
        public string BusinessCity { get; set; }
        [JsonProperty(PropertyName = "businessSectorEnum")]
        public string BusinessSector { get; set; }
        [JsonProperty(PropertyName = "businessTimeUnderOwnershipEnum")]
        public string BusinessTimeUnderOwnership { get; set; }
        [JsonProperty(PropertyName = "businessEmployeeCountEnum")]
        public string BusinessEmployeeCount { get; set; }
        [JsonProperty(PropertyName = "businessAnnualRevenueEnum")]
        public string BusinessAnnualRevenue { get; set; }
        [JsonProperty(PropertyName = "businessAnnualProfitEnum")]
        public string BusinessAnnualProfit { get; set; }

        /// <summary>
        /// Both accessors clamp to 18. Setting 5, setting 0 or never receiving an age all read back
        /// as 18, while 42 stays 42.
        /// </summary>
        public int Age
        {
            // Business applications default to 18
            get { return _age >= 18 ? _age : 18; }
            set { _age = value < 18 ? 18 : value; }
        }

        public int Defaults { get; set; }

        public string Type
        {
            get
            {
                // Reduces the four known applicant types to "Business" or "Myself". Any other
                // value, including null, yields null, which IsPersonalLoan counts as personal, so
                // Location and Purpose then read the personal fields.
                switch (LoanApplicantType)
                {
                    case "BusinessWithMyselfAndSpouseAsGuarantors":
                    case "BusinessWithMyselfAsGuarantor":
                        return "Business";
                    case "Myself":
                    case "MyselfAndSpouse":
                        return "Myself";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Presents the loan security details in a standard format,
        /// that is readable.
        /// </summary>
        public string Security
        {
            get
            {
                // Builds the list with a trailing separator and then trims it. Vehicle only gives
                // "Vehicle(s)", both give "Vehicle(s), Property", and neither gives an empty
                // string.
                var securityBuilder = string.Empty;
                if (HasVehicleSecurity)
                {
                    securityBuilder += "Vehicle(s), ";
                }
                if (HasPropertySecurity)
                {
                    securityBuilder += "Property ";
                }
                return securityBuilder.Trim(',', ' ');
            }
        }

        public int Enquiries { get; set; }


        /// <summary>
        /// Loan amount less the funded amount to determine remaining funds.
        /// </summary>
        public double? FundingRemaining =>
            LoanAmount - FundedAmount;

        /// <summary>
        /// Returns non case sensitive string denoting whether the loan is
        /// personal or business purpose.
        /// </summary>
        public string TypeBasic => !IsPersonalLoan ? "Business" : "Personal";

        /// <summary>
        /// Returns loan term length as a simpler string value which can
        /// be easily parsed.
        /// </summary>
        public string TermBasic => LoanTerm == "Months36" ? "36 months" : "60 months";

        /// <summary>
        /// Instructs whether the investment account holder
        /// can invest.
        /// </summary>
        public bool CanInvest => Math.Abs(MyInvestment) < 0.001;

        /// <summary>
        /// Determines the funding percentage based on the funding remaining and funded amount.
        /// </summary>
        public string FundedAsPercentage
        {
            get
            {
                const string format = "{0:0.##}%";
                // FundedAmount plus FundingRemaining equals LoanAmount, so this is the funded
                // amount over the loan amount. For example, 3000 funded of 10000 gives "30%" and
                // 1234 of 10000 gives "12.34%". A zero loan amount gives NaN or infinity instead
                // of a number.
                double? percentage = (FundedAmount / (FundedAmount + FundingRemaining)) * 100;
                return string.Format(format, percentage);
            }
        }

        /// <summary>
        /// Determines whether the loan is a personal or business loan.
        /// </summary>
        private bool IsPersonalLoan => Type != "Business";

        /// <summary>
        /// Selects the location of the loan application, between business and personal
        /// </summary>
        public string Location => !IsPersonalLoan ? BusinessCity : PersonalCity;

        /// <summary>
        /// Selects the loan purpose between business and personal.
        /// </summary>
        public string Purpose => !IsPersonalLoan ? BusinessLoanPurpose : PersonalLoanPurpose;

        public DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// Returns a readable string of time remaining in the following format:
        /// 
        /// 2 days, 16 hours
        /// 16 hours, 26 minutes
        /// </summary>
        public string TimeRemaining
        {
            get
            {
                // Needs at least three dot-separated integer parts; a null string, fewer parts or
                // a non-numeric part throws here.
                var listedParsed = ListedTimeRemaining.Split('.').Select(int.Parse).ToArray();
                var listedTimeRemainingFormatted = string.Empty;
                if (listedParsed[0] > 0)
                {
                    listedTimeRemainingFormatted = listedParsed[0] + " days, ";
                }
                // Hours are always written in the plural, even for 1, while minutes are singular
                // for exactly 1.
                listedTimeRemainingFormatted += listedParsed[1] + " hours";
                var minuteString = " minute" + (listedParsed[2] == 1 ? "" : "s");
                // Minutes show only when there are no days. "0.0.1" gives "1 minute", "0.5.30"
                // gives "5 hours, 30 minutes", "0.5.0" gives "5 hours" and "2.16.26" gives "2
                // days, 16 hours".
                if (listedParsed[0] == 0 && listedParsed[1] == 0)
                {
                    listedTimeRemainingFormatted = listedParsed[2] + minuteString;
                }
                else if (listedParsed[0] == 0 && listedParsed[2] > 0)
                {
                    listedTimeRemainingFormatted += ", " + listedParsed[2] + minuteString;
                }
                return listedTimeRemainingFormatted;
            }
        }

        /// <summary>
        /// Json.NET runs this before it copies the JSON values, so these defaults survive only
        /// where the response omits the field.
        /// </summary>
        public LoanNote()
        {
            // Enforce default
            Age = 18;

            // FormatLoanDetails inserts this value directly for the spouse credit placeholder, so
            // a loan without spouse data shows "-" there.
            SpouseCreditHistory = "-";
        }
    }
}
