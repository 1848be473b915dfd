/*
 * Enumerates the states Offline, Unknown, Online and Error; Offline is the zero default.
 */
namespace LCAutoInvestor.Internal
{
    public enum Status
    {
        Offline,
        Unknown,
        Online,
        Error
    }
}
