/*
 * Turns a bool into the display text "Yes" or "No".
 */
namespace LCAutoInvestor.Extensions
{
    public static class BooleanExtensions
    {
        public static string Readable(this bool value)
        {
            return value ? "Yes" : "No";
        }
    }
}
