/*
 * Holds two lowercase string constants that name kinds of investor.
 */
namespace LCAutoInvestor.Internal
{
    public class InvestorType
    {
        public const string IndividualInvestor = "individual";
        public const string InstitutionalInvestor = "institutionalinvestor";
    }
}
