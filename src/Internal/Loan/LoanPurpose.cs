/*
 * Defines string constants for the enum-like values found in loan JSON, grouped by field: purpose,
 * business legal structure, employment, time periods, living situation, applicant type and monthly
 * income. Each group has a static AsReadableString that switches over its own constants to produce
 * display text. Any other input, including null, returns an empty string, so an unrecognised value
 * prints as nothing instead of throwing.
 */
namespace LCAutoInvestor.Internal.Loan
{
    /// <summary>
    /// One set serves both personal and business purposes. LoanNote.Purpose chooses which field to
    /// read, and both kinds go through this mapper.
    /// </summary>
    public class LoanPurpose
    {
        public const string Other = "Other";
        public const string DebtConsolidation = "DebtConsolidation";
        public const string Personal = "Personal";
        public const string VehiclePurchase = "VehiclePurchase";
        public const string Home = "Home";
        public const string WorkingCapital = "WorkingCapital";
        public const string AssetPurchase = "AssetPurchase";
        public const string InventoryPurchase = "InventoryPurchase";

        /// <summary>
        /// Multi-word values gain spaces and lower case, so "DebtConsolidation" becomes "Debt
        /// consolidation"; Other, Personal and Home map to themselves.
        /// </summary>
        public static string AsReadableString(string value)
        {
            switch (value)
            {
                case Other:
                    return Other;
                case DebtConsolidation:
                    return "Debt consolidation";
                case Personal:
                    return Personal;
                case VehiclePurchase:
                    return "Vehicle purchase";
                case Home:
                    return Home;
                case WorkingCapital:
                    return "Working capital";
                case AssetPurchase:
                    return "Asset purchase";
                case InventoryPurchase:
                    return "Inventory purchase";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Company maps to itself and SoleProprietorship to "Sole proprietorship"; the struct holds
    /// only constants and a static method, so no instance state is involved.
    /// </summary>
    public struct BusinessLegalStructure
    {
        public const string Company = "Company";
        public const string SoleProprietorship = "SoleProprietorship";

        public static string AsReadableString(string value)
        {
            switch (value)
            {
                case Company:
                    return Company;
                case SoleProprietorship:
                    return "Sole proprietorship";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Used for both applicant and spouse employment in the details text; Homemaker and Other map
    /// to themselves.
    /// </summary>
    public struct EmploymentType
    {
        public const string SalariedEmployee = "SalariedEmployee";
        public const string SelfEmployed = "SelfEmployed";
        public const string NotWorking = "NotWorking";
        public const string Homemaker = "Homemaker";
        public const string Other = "Other";

        public static string AsReadableString(string value)
        {
            switch (value)
            {
                case SalariedEmployee:
                    return "Salaried employee";
                case SelfEmployed:
                    return "Self employed";
                case NotWorking:
                    return "Not working";
                case Homemaker:
                    return Homemaker;
                case Other:
                    return Other;
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Shared by time at address, current job and previous job, for both the applicant and the
    /// spouse. NotApplicable gets its own text, "Not applicable", which is distinct from the empty
    /// string returned for unknown values.
    /// </summary>
    public class TimeAt
    {
        public const string NotApplicable = "NotApplicable";
        public const string LessThan1Year = "LessThan1Year";
        public const string Between1And2Years = "Between1And2Years";
        public const string Between2And5Years = "Between2And5Years";
        public const string Between5And10Years = "Between5And10Years";
        public const string Over10Years = "Over10Years";

        public static string AsReadableString(string value)
        {
            switch (value)
            {
                case NotApplicable:
                    return "Not applicable";
                case LessThan1Year:
                    return "Less than 1 year";
                case Between1And2Years:
                    return "Between 1 and 2 years";
                case Between2And5Years:
                    return "Between 2 and 5 years";
                case Between5And10Years:
                    return "Between 5 and 10 years";
                case Over10Years:
                    return "Over 10 years";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Rent and Board become "Renting" and "Boarding", and RentOwnElsewhere becomes "Renting and
    /// own elsewhere"; Other maps to itself.
    /// </summary>
    public class LivingSituation
    {
        public const string Board = "Board";
        public const string LivingWithParents = "LivingWithParents";
        public const string OwnHomeFreehold = "OwnHomeFreehold";
        public const string OwnHomeWithAMortgage = "OwnHomeWithAMortgage";
        public const string Other = "Other";
        public const string Rent = "Rent";
        public const string RentOwnElsewhere = "RentOwnElsewhere";

        public static string AsReadableString(string value)
        {
            switch (value)
            {
                case Board:
                    return "Boarding";
                case LivingWithParents:
                    return "Living with parents";
                case OwnHomeFreehold:
                    return "Own home freehold";
                case OwnHomeWithAMortgage:
                    return "Own home with mortgage";
                case Rent:
                    return "Renting";
                case RentOwnElsewhere:
                    return "Renting and own elsewhere";
                case Other:
                    return Other;
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Holds the same four values that LoanNote.Type switches on, but maps them more finely. The
    /// spouse variants read "Joint business" and "Joint personal", where Type reduces them to
    /// "Business" and "Myself".
    /// </summary>
    public struct LoanApplicantType
    {
        public const string BusinessWithMyselfAndSpouseAsGuarantors = "BusinessWithMyselfAndSpouseAsGuarantors";
        public const string BusinessWithMyselfAsGuarantor = "BusinessWithMyselfAsGuarantor";
        public const string Myself = "Myself";
        public const string MyselfAndSpouse = "MyselfAndSpouse";


        public static string AsReadableString(string value)
        {
            switch (value)
            {
                case BusinessWithMyselfAndSpouseAsGuarantors:
                    return "Joint business";
                case BusinessWithMyselfAsGuarantor:
                    return "Business";
                case Myself:
                    return "Personal";
                case MyselfAndSpouse:
                    return "Joint personal";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Only these four bands are recognised, and any other string prints empty. The display text
    /// adds dollar signs, with a thousands separator only in the two bands that mention 15,000.
    /// </summary>
    public class MonthlyIncome
    {
        public const string Between2000And4000 = "Between2000And4000";
        public const string Between4000And7000 = "Between4000And7000";
        public const string Between7000And15000 = "Between7000And15000";
        public const string Over15000 = "Over15000";

        public static string AsReadableString(string value)
        {
            switch (value)
            {
                case Between2000And4000:
                    return "Between $2000 and $4000";
                case Between4000And7000:
                    return "Between $4000 and $7000";
                case Between7000And15000:
                    return "Between $7000 and $15,000";
                case Over15000:
                    return "Over $15,000";
                default:
                    return string.Empty;
            }
        }
    }
}
