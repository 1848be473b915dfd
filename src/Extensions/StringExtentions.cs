/*
 * Checks whether a string is a single bare email address.
 */
namespace LCAutoInvestor.Extensions
{
    public static class StringExtentions
    {
        public static bool IsValidEmailAddress(this string emailAddress)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(emailAddress);
                // Comparing the parsed address with the input rejects forms the parser accepts,
                // such as a display name with the address in angle brackets.
                return addr.Address == emailAddress;
            }
            catch
            {
                // Null, empty or malformed input makes the constructor throw, which is reported as
                // not valid.
                return false;
            }
        }
    }
}
