/*
 * Formats doubles, nullable or not, as currency or percentage text; the nullable overloads return
 * fixed zero text for null.
 */
namespace LCAutoInvestor.Extensions
{
    public static class DoubleExtensions
    {
        public static string AsCurrency(this double? value)
        {
            if (value == null) return "$0.00";

            return $"{value:C}";
        }

        public static string AsPercentage(this double? value)
        {
            if (value == null) return "0%";
            // The percent sign is appended literally, not through the P specifier, so 12.5 gives
            // "12.5%" and 7.0 gives "7%".
            return $"{value:0.##}%";
        }

        public static string AsCurrency(this double value)
        {
            return $"{value:C}";
        }

        public static string AsPercentage(this double value)
        {
            return $"{value:0.##}%";
        }
    }
}
