/*
 * Holds one loan filter's settings as plain read-write properties with no checks or defaults of
 * its own, so until they are set the strings are null, the numbers zero and the flags false.
 */
namespace LoanFilterControl
{
    /// <summary>
    /// One loan filter from the settings file; a grade, term or type of "*" matches any loan.
    /// </summary>
    public class FilterOptions
    {
        public string Title { get; set; }

        public string Grade { get; set; }

        public string Term { get; set; }

        public string Type { get; set; }

        public double InitialInvestment { get; set; }

        public double PropertySecurity { get; set; }

        public double DeathCoverInvestment { get; set; }

        public int Age { get; set; }

        public double AgeInvestment { get; set; }

        public bool RequirePropertySecurity { get; set; }

        public bool RequireDeathCover { get; set; }

        public string CreditRatingHistory { get; set; }

        public string SpouseCreditRatingHistory { get; set; }

        /// <summary>
        /// IsDisabled, IsDeleted and IsTestMode are independent flags, and nothing in this class
        /// keeps them consistent with one another.
        /// </summary>
        public bool IsDisabled { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsTestMode { get; set; }
    }
}
