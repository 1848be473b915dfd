/*
 * Holds the values that UpdateAgent deserializes from the downloaded host settings JSON.
 */
namespace LCAutoInvestor.Internal
{
    public class GlobalSettings
    {
        public string Version { get; set; }
        public string ExpiryDate { get; set; }
        public string XLcRvtHeader { get; set; }
    }
}
